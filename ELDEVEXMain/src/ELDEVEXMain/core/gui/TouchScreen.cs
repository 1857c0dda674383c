using SFML.Graphics;
using SFML.Window;
using System;

namespace ELDEVEXMain.core.gui
{
    public class TouchScreen
    {
        /// <summary>
        /// Logs the touch point; the two vectors built here are never read, so a touch changes
        /// nothing on screen.
        /// </summary>
        public static void Run(RenderWindow window, TouchEventArgs e)
        {
            Console.WriteLine(String.Format("TOUCH POINT {0} | Y: {1}", e.X, e.Y));
            SFML.System.Vector2f center_window = new SFML.System.Vector2f(135, 20);
            SFML.System.Vector2f size_btn_ok = new SFML.System.Vector2f(70, 70);
        }
    }
}
