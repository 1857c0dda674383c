/*
 * Writes the click coordinates of a mouse button press to the console and does nothing else.
 */
using SFML.Graphics;
using SFML.Window;
using System;

namespace ELDEVEXMain.core.gui
{
    class MouseButton
    {
        public static void Run(RenderWindow window, MouseButtonEventArgs e)
        {
            Console.WriteLine(String.Format("X: {0} | Y: {1}", e.X, e.Y));
        }
    }
}
