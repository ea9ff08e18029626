using System.Windows.Forms;

namespace BACnetIntegrator
{
    /// <summary>The log window of SETUP NETWORK, which writes to it from the UI thread.</summary>
    public class LogInfo : Form
    {
        readonly TextBox textBox = new TextBox();

        public LogInfo()
        {
            Text = "Setup network";
            ShowIcon = false;
            ClientSize = new System.Drawing.Size(460, 300);
            textBox.Multiline = true;
            textBox.ReadOnly = true;
            textBox.ScrollBars = ScrollBars.Vertical;
            textBox.Dock = DockStyle.Fill;
            Controls.Add(textBox);
        }

        public void AddText(string text)
        {
            textBox.AppendText(text);
            textBox.Update();
        }
    }
}
