using SFML.Graphics;
using SFML.Window;
using System;

namespace ELDEVEXMain.core.gui
{
    public class TouchScreen
    {
        /// <summary>
        /// Logs the touch point; a touch changes nothing on screen.
        /// </summary>
        public static void Run(RenderWindow window, TouchEventArgs e)
        {
            Console.WriteLine(String.Format("TOUCH POINT {0} | Y: {1}", e.X, e.Y));
        }
    }
}
