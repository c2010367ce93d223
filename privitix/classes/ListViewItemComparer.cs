/*
 * Orders ListView rows by the text of one sub-item column, using the culture-sensitive
 * string.Compare, and reverses that order when the sort order is Descending.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace privitix.classes
{
    class ListViewItemComparer : IComparer
    {
        private int col;
        private SortOrder order;
        
        public ListViewItemComparer()
        {
            col = 0;
            order = SortOrder.Ascending;
        }
        public ListViewItemComparer(int column, SortOrder order)
        {
            col = column;
            this.order = order;
        }
        public int Compare(object x, object y)
        {
            int returnVal = -1;
            // Both arguments are cast to ListViewItem, and col must be a valid sub-item index in
            // each row, or the cast or the indexer throws.
            returnVal = string.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);
            if (order == SortOrder.Descending)
            {
                // Invert the value returned by String.Compare.
                returnVal *= -1;
            }
            return returnVal;
        }
    }
}
