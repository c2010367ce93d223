// Stand-in for the Infragistics WinForms controls: rows and cells of a grid, kept on the rows of
// the DataGridView that shows them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinGrid
{
    public class RowsCollection : IEnumerable<UltraGridRow>
    {
        private readonly UltraGrid m_grid;

        internal RowsCollection(UltraGrid grid)
        {
            m_grid = grid;
        }

        public int Count { get { return m_grid.RowCount; } }
        public UltraGridRow this[int index] { get { return m_grid.GetRow(index); } }
        public UltraGridBand Band { get { return m_grid.DisplayLayout.Bands.Count == 0 ? null : m_grid.DisplayLayout.Bands[0]; } }

        /// <summary>
        /// The recursive argument is ignored; Expanded only sets a flag that this stub never reads,
        /// so no child rows appear, unlike Infragistics, which expands child rows (and with
        /// recursive, their descendants).
        /// </summary>
        public void ExpandAll(bool recursive)
        {
            foreach (UltraGridRow row in this)
                row.Expanded = true;
        }

        public void CollapseAll(bool recursive)
        {
            foreach (UltraGridRow row in this)
                row.Expanded = false;
        }

        /// <summary>The rows that the column filters let through.</summary>
        public UltraGridRow[] GetFilteredInNonGroupByRows()
        {
            return this.Where(r => !r.IsFilteredOut).ToArray();
        }

        public IEnumerator<UltraGridRow> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class UltraGridRow
    {
        private readonly UltraGrid m_grid;
        private readonly DataGridViewRow m_row;

        internal UltraGridRow(UltraGrid grid, DataGridViewRow row)
        {
            m_grid = grid;
            m_row = row;
            Cells = new CellsCollection(this);
        }

        internal UltraGrid Grid { get { return m_grid; } }
        /// <summary>
        /// Every row here belongs to band 0, where Infragistics gives child rows the band of their
        /// own level.
        /// </summary>
        internal UltraGridBand Band { get { return m_grid.DisplayLayout.Bands[0]; } }
        public CellsCollection Cells { get; }
        public int Index { get { return m_row.Index; } }
        /// <summary>The row's index in the list of the data (before filtering).</summary>
        public int ListIndex { get { return m_grid.SourceList.IndexOf(ListObject); } }
        public object ListObject { get { return m_row.DataBoundItem; } }
        public AppearanceBase Appearance { get; set; } = new Appearance();
        public Activation Activation { get; set; }
        public bool Expanded { get; set; }
        /// <summary>
        /// Only stored in this stub; no space is drawn above the row, unlike Infragistics.
        /// </summary>
        public int RowSpacingBefore { get; set; }
        public bool IsFilteredOut { get { return !Band.ColumnFilters.Matches(ListObject); } }

        public int Height
        {
            get { return m_row.Height; }
            set { m_row.Height = value; }
        }

        /// <summary>Space below the row (the view row's divider).</summary>
        public int RowSpacingAfter
        {
            get { return m_row.DividerHeight; }
            set { m_row.DividerHeight = value; }
        }

        public bool Selected
        {
            get { return m_row.Selected; }
            set { m_row.Selected = value; }
        }

        public void Activate()
        {
            m_grid.ActiveRow = this;
        }

        /// <summary>Writes the row's pending changes to the data.</summary>
        public bool Update()
        {
            m_grid.View.EndEdit();
            (ListObject as IEditableObject)?.EndEdit();
            m_grid.RowUpdated(Index);
            // Always reports success in this stub, while Infragistics returns false when the
            // update fails.
            return true;
        }
    }

    public class CellsCollection : IEnumerable<UltraGridCell>
    {
        private readonly UltraGridRow m_row;
        private readonly Dictionary<UltraGridColumn, UltraGridCell> m_cells = new Dictionary<UltraGridColumn, UltraGridCell>();

        internal CellsCollection(UltraGridRow row)
        {
            m_row = row;
        }

        public int Count { get { return m_row.Band.Columns.Count; } }
        public UltraGridCell this[string key] { get { return this[m_row.Band.Columns[key]]; } }
        public UltraGridCell this[int index] { get { return this[m_row.Band.Columns[index]]; } }

        public bool Exists(string key)
        {
            return m_row.Band.Columns.Exists(key);
        }

        public bool Contains(string key)
        {
            return Exists(key);
        }

        internal UltraGridCell this[UltraGridColumn column]
        {
            get
            {
                UltraGridCell cell;
                if (!m_cells.TryGetValue(column, out cell))
                    m_cells[column] = cell = new UltraGridCell(m_row, column);
                return cell;
            }
        }

        public IEnumerator<UltraGridCell> GetEnumerator()
        {
            return m_row.Band.Columns.Select(c => this[c]).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class UltraGridCell
    {
        internal UltraGridCell(UltraGridRow row, UltraGridColumn column)
        {
            Row = row;
            Column = column;
        }

        public UltraGridRow Row { get; }
        public UltraGridColumn Column { get; }
        public AppearanceBase Appearance { get; set; } = new Appearance();
        public Activation Activation { get; set; }
        public bool Hidden { get; set; }

        public object Value
        {
            get { return Row.Grid.ViewCell(this).Value; }
            set { Row.Grid.ViewCell(this).Value = value; }
        }

        /// <summary>The value as the grid shows it (column format, value list).</summary>
        public string Text
        {
            get { return Convert.ToString(Row.Grid.ViewCell(this).FormattedValue); }
        }

        /// <summary>False when the cell, its row or its column, or the grid allow no editing.</summary>
        internal bool CanEdit
        {
            get
            {
                return !Hidden && Activation == Activation.AllowEdit && Row.Activation == Activation.AllowEdit && Column.CellActivation == Activation.AllowEdit
                    && Row.Grid.DisplayLayout.Override.AllowUpdate != DefaultableBoolean.False;
            }
        }
    }
}
