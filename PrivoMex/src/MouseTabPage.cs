/*
 * A tab page whose empty OnMouseWheel override skips the base handling, so its MouseWheel event is
 * never raised.
 */
using System.Windows.Forms;
using System.Xml.Serialization;

namespace PrivoMex
{
    public class MouseTabPage : TabPage
    {
        public MouseTabPage()
        {
        }

        public MouseTabPage(string name)
            : base(name)
        { 

        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
        }
    }
}
