/*
 * File menu handlers for the editor form. The two export commands build their text through Export2
 * from the form's data, the current language index and the register list, then ask for a target
 * file and write the text to it. A third handler opens the main pages editor as a window owned by
 * this form. Export exceptions end in an error message box rather than leaving the handler.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using PrivoMex.XML;

namespace PrivoMex
{
  #region CtrlEditorForm Class

  /// <summary>
  /// Summary description for CtrlEditorForm.
  /// </summary>	
  public partial class CtrlEditorForm : System.Windows.Forms.Form
  {
    private void exportToTxtToolStripMenuItem_Click(object sender, EventArgs e)
    {
      
      try
      {
        SaveFileDialog SaveFileDialog1 = new SaveFileDialog();
        // The text is built before the dialog opens, so an Export2 exception shows the error box
        // and no save dialog appears.
        string sData = Export2.ExportHMI(data, comboBoxCurrentLang.SelectedIndex, registersList);
        SaveFileDialog1.Filter = "Text Files(*.txt)|*.txt";
        SaveFileDialog1.InitialDirectory = System.Environment.CurrentDirectory;
        if (SaveFileDialog1.ShowDialog(this) == DialogResult.OK)
        {
          StreamWriter sw = new StreamWriter(SaveFileDialog1.FileName);
          sw.Write(sData);
          sw.Close();
        }
      }
      catch (Exception exp)
      {        
        MessageBox.Show(this, exp.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void exportVariablesToCSVToolStripMenuItem_Click(object sender, EventArgs e)
    {
      BACnetConf bacnetData = new BACnetConf();
      try
      {
        // The folder is joined by plain concatenation, so it must end with a path separator for
        // the file to be found.
        bacnetData.ReadXml(Project.ProjectFolder + "BACnetConf.xml");
      }
      catch (Exception)
      {        
      }
      try
      {
        SaveFileDialog SaveFileDialog1 = new SaveFileDialog();
        string sData = Export2.ExportVariables(data, bacnetData, comboBoxCurrentLang.SelectedIndex, registersList);
        SaveFileDialog1.Filter = "CSV Files(*.csv)|*.csv";
        SaveFileDialog1.InitialDirectory = System.Environment.CurrentDirectory;
        if (SaveFileDialog1.ShowDialog(this) == DialogResult.OK)
        {
          StreamWriter sw = new StreamWriter(SaveFileDialog1.FileName);
          sw.Write(sData);
          sw.Close();
        }
      }
      catch (Exception exp)
      {
        MessageBox.Show(this, exp.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void mainPagesEditorToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Each click replaces the mpef field with a new editor form.
      mpef = new MainPagesEditorForm(mpfilename, data.MenuItem, data.Register, registersList, data.Languages, comboBoxCurrentLang.SelectedIndex);
      // The form is shown only if the constructor did not leave it disposed.
      if (!mpef.Disposing && !mpef.IsDisposed)
      {
        mpef.Show(this);
      }      
    }

  }
  #endregion

}
