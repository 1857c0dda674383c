using ELDEVEXMain.views;
using SFML.Graphics;
using SFML.Window;
using System;
using System.Threading.Tasks;
using ZenbeRix.Copy;

namespace ELDEVEXMain.core.gui
{
    /// <summary>
    /// Keys are echoed to the console; R also builds the manual report on a worker task.
    /// </summary>
    class KeyBoard
    {
        public static void RunPress(RenderWindow window, KeyEventArgs e, ELDEVEXView view)
        {
            Console.WriteLine(String.Format("KEY PRESSED: {0}", e.Code));
            if (e.Code == Keyboard.Key.R)
                Task.Factory.StartNew(() => new CopyService().CreateManualReport());
        }

        public static void RunRelease(RenderWindow window, KeyEventArgs e, ELDEVEXView view)
        {
            Console.WriteLine(String.Format("KEY RELEASED: {0}", e.Code));
        }
    }
}
