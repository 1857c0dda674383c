// Stand-in for SFML.Net's SFML.System namespace (the SFML binding is not served here): the vector
// the program uses, laid out as CSFML's sfVector2f.
using System.Runtime.InteropServices;

namespace SFML.System
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector2f
    {
        public float X;
        public float Y;

        public Vector2f(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}
