using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrivoMex
{
    /// <summary>
    /// The frame the small dialogs share: their controls, OK and Cancel beside it, a fixed border.
    /// </summary>
    internal static class DialogLayout
    {
        /// <summary>Adds to parent a label whose text stands level with a box at x, y.</summary>
        public static Label Label(Control parent, string text, int x, int y)
        {
            Label l = new Label();
            l.Text = text;
            l.AutoSize = true;
            l.Location = new Point(x, y + 3);
            parent.Controls.Add(l);
            return l;
        }

        /// <summary>
        /// Makes form a fixed dialog with the given title and size holding controls, OK at okAt
        /// (its Click handled by ok) and Cancel to its right; returns the OK button.
        /// </summary>
        public static Button Finish(Form form, string text, Size clientSize, Point okAt, EventHandler ok, params Control[] controls)
        {
            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.Location = okAt;
            okButton.Click += ok;
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(okAt.X + 81, okAt.Y);
            form.Controls.AddRange(controls);
            form.Controls.AddRange(new Control[] { okButton, cancel });
            form.CancelButton = cancel;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = form.MinimizeBox = false;
            form.ClientSize = clientSize;
            form.StartPosition = FormStartPosition.CenterParent;
            form.Text = text;
            return okButton;
        }

        /// <summary>Runs accept and closes form with OK; when accept throws, shows why and keeps form open.</summary>
        public static void Accept(Form form, Action accept)
        {
            try
            {
                accept();
                form.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(form, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
