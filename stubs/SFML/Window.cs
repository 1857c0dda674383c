// Stand-in for SFML.Net's SFML.Window namespace (the SFML binding is not served here): the event
// arguments the program reads, filled from CSFML's sfEvent.
using System;

namespace SFML.Window
{
    public static class Keyboard
    {
        /// <summary>The letter keys, numbered as CSFML's sfKeyCode; any other key is Unknown.</summary>
        public enum Key
        {
            Unknown = -1,
            A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
        }
    }

    public class KeyEventArgs : EventArgs
    {
        public Keyboard.Key Code { get; set; }
    }

    public class MouseButtonEventArgs : EventArgs
    {
        public int X { get; set; }
        public int Y { get; set; }
    }

    public class TouchEventArgs : EventArgs
    {
        public int X { get; set; }
        public int Y { get; set; }
    }
}
