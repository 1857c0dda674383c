using System.Windows.Forms;

namespace ELDEVEX.core.gui
{
    /// <summary>
    /// The control SFML renders into; it paints nothing itself, so nothing flickers over SFML's frame.
    /// </summary>
    public class DrawingSurface : Control
    {
        protected override void OnPaint(PaintEventArgs e)
        {
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }
    }
}
