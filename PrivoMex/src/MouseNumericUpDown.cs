/*
 * A NumericUpDown that ignores mouse-wheel input unless GenerateOnMouseWheel is called explicitly.
 */
using System.Windows.Forms;

namespace PrivoMex
{
    public class MouseNumericUpDown : NumericUpDown
    {
        public MouseNumericUpDown() { }
        protected override void OnMouseWheel(MouseEventArgs e) { }

        public void GenerateOnMouseWheel(MouseEventArgs e) { base.OnMouseWheel(e); }
    }
}
