/*
 * A Panel that paints itself fully in WM_PAINT with optimized double buffering, for
 * flicker-reduced redraws.
 */
using System.Windows.Forms;

namespace PrivoMex
{
    public class PanelEx : Panel
    {
        public PanelEx()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
            ControlStyles.OptimizedDoubleBuffer, true);
        }
    }
}
