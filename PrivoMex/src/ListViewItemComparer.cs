using System;
using System.Collections;
using System.Windows.Forms;

namespace PrivoMex
{
    /// <summary>
    /// Sorts list view rows by the text of one column, as numbers where both are numbers.
    /// </summary>
    public class ListViewItemComparer : IComparer
    {
        private int column;
        private SortOrder order;

        public ListViewItemComparer(int col, SortOrder so)
        {
            column = col;
            order = so;
        }

        public int Compare(object x, object y)
        {
            string a = ((ListViewItem)x).SubItems.Count > column ? ((ListViewItem)x).SubItems[column].Text : "";
            string b = ((ListViewItem)y).SubItems.Count > column ? ((ListViewItem)y).SubItems[column].Text : "";
            int ia, ib;
            int r = (int.TryParse(a, out ia) && int.TryParse(b, out ib)) ? ia.CompareTo(ib) : String.Compare(a, b);
            return order == SortOrder.Descending ? -r : r;
        }
    }
}
