/*
 * A modal form that derived dialogs fill with rows of label and text box through AddField, growing
 * its height by one row each time. OK runs the derived Accept, which must throw on bad input. Only
 * when Accept returns does DialogResult become OK, which closes the dialog.
 */
using System;
using System.Windows.Forms;

namespace BACnetIntegrator
{
    /// <summary>
    /// A small dialog of labelled text fields with OK and Cancel. OK closes it only when Accept
    /// takes the values; otherwise the error is shown and the dialog stays open.
    /// </summary>
    public abstract class EditDialog : Form
    {
        readonly TableLayoutPanel table = new TableLayoutPanel();
        protected readonly Button buttonOK = new Button();

        protected EditDialog(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // The starting height of 50 holds the button strip and the padding. AddField adds 28
            // per field, so a dialog with two fields is 106 high.
            ClientSize = new System.Drawing.Size(330, 50);
            table.ColumnCount = 2;
            table.Dock = DockStyle.Fill;
            table.Padding = new Padding(8);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            // Cancel closes through its DialogResult without calling Accept, so the fields of the
            // derived dialog keep the values they had before.
            Button buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttonOK.Text = "OK";
            // buttonOK has no DialogResult of its own, so clicking it closes the form only through
            // buttonOK_Click.
            buttonOK.Click += new EventHandler(buttonOK_Click);
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonOK);
            Controls.Add(table);
            Controls.Add(buttons);
            // Enter clicks OK and runs the same Accept path; Escape acts as Cancel.
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        protected TextBox AddField(string label, object value)
        {
            TextBox textBox = new TextBox { Text = value.ToString(), Width = 130 };
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(textBox);
            ClientSize = new System.Drawing.Size(ClientSize.Width, ClientSize.Height + 28);
            return textBox;
        }

        /// <summary>Takes the values from the fields; throws when one is not valid.</summary>
        protected abstract void Accept();

        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                Accept();
                // This is reached only when Accept did not throw. Setting DialogResult on a modal
                // form closes it.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // A parse error, such as FormatException or OverflowException from Accept, shows
                // here, and the dialog stays open for correction.
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
