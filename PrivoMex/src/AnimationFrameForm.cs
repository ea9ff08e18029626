/*
 * Dialog that fills a five-column grid from existing AnimationFrame objects and, on OK, rebuilds
 * the frame list from the grid rows. Every row is parsed before any frame is built, so one bad row
 * shows an error and leaves the previous result of GetFrames in place. The layout and buttons come
 * from DialogLayout.Finish, which is handed buttonOK_Click.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace PrivoMex
{
    /// <summary>
    /// Edits the frames of an animation: image file (in the project folder), position, time
    /// and the index of the frame shown next. The frames are made only when OK is pressed.
    /// </summary>
    internal class AnimationFrameForm : Form
    {
        private DataGridView grid;
        private int parentId;
        /// <summary>
        /// Null until OK succeeds; callers read it through GetFrames.
        /// </summary>
        private ArrayList frames;

        public AnimationFrameForm(ArrayList animationFrames, int parent_id)
        {
            parentId = parent_id;
            InitializeComponent();
            foreach (AnimationFrame f in animationFrames)
                grid.Rows.Add(f.Name, f.X.ToString(), f.Y.ToString(), f.Time.ToString(), f.NextFrame.ToString());
        }

        public ArrayList GetFrames()
        {
            return frames;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            ArrayList values = new ArrayList();
            foreach (DataGridViewRow r in grid.Rows)
            {
                // Skips the grid's blank row for new entries.
                if (r.IsNewRow)
                    continue;
                short x, y, time;
                int next;
                // X, Y and time must fit a short (-32768 to 32767) and next an int; an empty cell
                // converts to "" and fails here.
                if (!short.TryParse(Convert.ToString(r.Cells[1].Value), out x) || !short.TryParse(Convert.ToString(r.Cells[2].Value), out y)
                    || !short.TryParse(Convert.ToString(r.Cells[3].Value), out time) || !int.TryParse(Convert.ToString(r.Cells[4].Value), out next))
                {
                    MessageBox.Show(this, "Frame " + (r.Index + 1) + " needs whole numbers for X, Y, time and next frame.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // The image name is not checked; an empty cell gives "".
                values.Add(new object[] { Convert.ToString(r.Cells[0].Value), x, y, time, next });
            }
            frames = new ArrayList();
            // Runs only after every row has parsed.
            foreach (object[] v in values)
                frames.Add(new AnimationFrame((short)v[1], (short)v[2], (string)v[0], (short)v[3], (int)v[4], parentId));
            // For a dialog shown with ShowDialog, this closes it with OK.
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            grid = new DataGridView();
            grid.ColumnCount = 5;
            string[] h = { "Image", "X", "Y", "Time", "Next" };
            for (int i = 0; i < 5; i++)
                grid.Columns[i].HeaderText = h[i];
            grid.Location = new Point(8, 8);
            grid.Size = new Size(480, 220);
            DialogLayout.Finish(this, "Animation Frames", new Size(496, 268), new Point(332, 236), buttonOK_Click, grid);
        }
    }
}
