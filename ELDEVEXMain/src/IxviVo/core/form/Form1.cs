using System.Windows.Forms;

namespace IxviVo.core.form
{
    /// <summary>
    /// The main window; Program sizes it and puts the drawing surface in it.
    /// </summary>
    public class Form1 : Form
    {
        public Form1()
        {
            Text = "IxviVo";
        }
    }
}
