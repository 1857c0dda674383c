/*
 * An SFML sprite carrying a Hide flag that views set per image.
 */
using SFML.Graphics;

namespace ELDEVEX
{
    public class ELDEVEXImage : Sprite
    {
        public ELDEVEXImage(Texture texture) : base(texture)
        {
        }

        public bool Hide { get; set; }
    }
}
