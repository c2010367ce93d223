// Stand-in for the Infragistics WinForms controls: UltraGrid, shown on a DataGridView (band 0 of
// the data) with a footer strip for the summaries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinCalcManager;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Only band 0 of the data is shown in this stub; child bands get no rows, unlike Infragistics,
    /// which shows hierarchical data.
    /// </summary>
    public class UltraGrid : UltraGridBase, ISupportInitialize
    {
        private readonly GridView m_view;
        private readonly Panel m_footer;
        private int m_activeRowIndex = -1;
        private bool m_rowChanged;
        private bool m_initializingRow;
        private bool m_binding;

        public UltraGrid()
        {
            m_view = new GridView(this) { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
            m_footer = new Panel { Dock = DockStyle.Bottom, Visible = false };
            m_footer.Paint += Footer_Paint;
            Controls.Add(m_view);
            Controls.Add(m_footer);
            Rows = new RowsCollection(this);

            m_view.DataBindingComplete += (s, e) => { if (!m_binding) InitializeRows(); };
            m_view.RowsAdded += (s, e) => { if (!m_binding) InitializeRows(); };
            // a value that a drop-down list lacks shows as it is, with no message box for each cell
            m_view.DataError += (s, e) => e.ThrowException = false;
            m_view.CurrentCellChanged += View_CurrentCellChanged;
            m_view.CellClick += (s, e) => { if (IsDataRow(e.RowIndex) && e.ColumnIndex >= 0) ClickCell?.Invoke(this, new ClickCellEventArgs(GetCell(e.RowIndex, e.ColumnIndex))); };
            m_view.CellContentClick += View_CellContentClick;
            m_view.CellDoubleClick += (s, e) => { if (IsDataRow(e.RowIndex) && e.ColumnIndex >= 0) DoubleClickCell?.Invoke(this, new DoubleClickCellEventArgs(GetCell(e.RowIndex, e.ColumnIndex))); };
            m_view.CellBeginEdit += (s, e) => e.Cancel = !GetCell(e.RowIndex, e.ColumnIndex).CanEdit;
            m_view.CellValidating += View_CellValidating;
            m_view.CellValueChanged += View_CellValueChanged;
            m_view.CurrentCellDirtyStateChanged += (s, e) => { if (m_view.IsCurrentCellDirty && ActiveCell != null) CellChange?.Invoke(this, new CellEventArgs(ActiveCell)); };
            m_view.RowValidated += (s, e) => RowUpdated(e.RowIndex);
            m_view.CellFormatting += View_CellFormatting;
            m_view.CellPainting += View_CellPainting;
            m_view.Click += (s, e) => OnClick(e);
            m_view.DoubleClick += (s, e) => OnDoubleClick(e);
            m_view.KeyUp += (s, e) => OnKeyUp(e);
            m_view.MouseDown += (s, e) => OnMouseDown(e);
        }

        #region Events
        public event InitializeRowEventHandler InitializeRow;
        public event ClickCellEventHandler ClickCell;
        public event CellEventHandler ClickCellButton;
        public event DoubleClickCellEventHandler DoubleClickCell;
        public event CellEventHandler CellChange;
        public event BeforeCellUpdateEventHandler BeforeCellUpdate;
        public event CellEventHandler AfterCellUpdate;
        public event RowEventHandler AfterRowUpdate;
        public event EventHandler AfterRowActivate;
        public event InitializePrintEventHandler InitializePrint;
        public event InitializePrintPreviewEventHandler InitializePrintPreview;
        #endregion

        public RowsCollection Rows { get; }
        /// <summary>
        /// CalcManager, UseAppStyling and UseOsThemes are only stored in this stub; the grid draws
        /// the same whatever they hold, unlike Infragistics, where they change formulas and
        /// styling.
        /// </summary>
        public UltraCalcManager CalcManager { get; set; }
        public UpdateMode UpdateMode { get; set; }
        public bool UseAppStyling { get; set; }
        public DefaultableBoolean UseOsThemes { get; set; }

        internal DataGridView View { get { return m_view; } }

        public UltraGridRow ActiveRow
        {
            get { return m_view.CurrentCell == null ? null : GetRow(m_view.CurrentCell.RowIndex); }
            set
            {
                ApplyLayout();
                DataGridViewColumn first = m_view.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).FirstOrDefault();
                m_view.CurrentCell = value == null || first == null ? null : m_view.Rows[value.Index].Cells[first.Index];
            }
        }

        public UltraGridCell ActiveCell
        {
            get { return m_view.CurrentCell == null ? null : GetCell(m_view.CurrentCell.RowIndex, m_view.CurrentCell.ColumnIndex); }
            set { m_view.CurrentCell = value == null ? null : ViewCell(value); }
        }

        public void PerformAction(UltraGridAction action)
        {
            // Every action other than EnterEditMode only ends editing in this stub; Infragistics
            // carries out each action (moving between rows and cells, exiting edit mode, toggling
            // and so on).
            if (action == UltraGridAction.EnterEditMode)
                m_view.BeginEdit(true);
            else
                m_view.EndEdit();
        }

        /// <summary>Binds the view to the data, raises InitializeLayout (the rows are there, not yet initialized), then InitializeRow.</summary>
        public override void DataBind()
        {
            (m_view.DataSource as FilteredList)?.Detach();
            bool bound = ReadBands();
            m_binding = true;
            try
            {
                Rebind(null, "");
                if (bound)
                    Rebind(DataSource, BoundMember);
            }
            finally
            {
                m_binding = false;
            }
            if (!bound)
                return;
            OnInitializeLayout();
            ApplyLayout();
            ApplyFilters();
            InitializeRows();
        }

        public override void ResetDisplayLayout()
        {
            base.ResetDisplayLayout();
            (m_view.DataSource as FilteredList)?.Detach();
            Rebind(null, "");
            m_view.Columns.Clear();
        }

        /// <summary>Prints the rows to the default printer; InitializePrint sets up the pages first.</summary>
        public void Print()
        {
            using (UltraGridPrintDocument document = new UltraGridPrintDocument { Grid = this })
            {
                CancelablePrintEventArgs e = new CancelablePrintEventArgs(document);
                InitializePrint?.Invoke(this, e);
                if (!e.Cancel)
                    document.Print();
            }
        }

        internal bool OnInitializePrintPreview(UltraGridPrintDocument document)
        {
            CancelablePrintPreviewEventArgs e = new CancelablePrintPreviewEventArgs(document);
            InitializePrintPreview?.Invoke(this, e);
            return !e.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                (m_view.DataSource as FilteredList)?.Detach();
            base.Dispose(disposing);
        }

        void ISupportInitialize.BeginInit()
        {
            ((ISupportInitialize)m_view).BeginInit();
        }

        void ISupportInitialize.EndInit()
        {
            ((ISupportInitialize)m_view).EndInit();
        }

        #region Rows and cells
        /// <summary>The row object of a view row; made (and InitializeRow raised) on first use after binding.
        /// The view's row for a new entry gets a passing one, until it holds data.</summary>
        internal UltraGridRow GetRow(int index)
        {
            DataGridViewRow viewRow = m_view.Rows[index];
            if (viewRow.Tag is UltraGridRow row)
                return row;
            row = new UltraGridRow(this, viewRow);
            if (m_binding || !IsDataRow(index))
                return row;
            viewRow.Tag = row;
            RaiseInitializeRow(row);
            return row;
        }

        internal int RowCount
        {
            get { return m_view.AllowUserToAddRows ? m_view.Rows.Count - 1 : m_view.Rows.Count; }
        }

        /// <summary>False for headers and for the view's row for new entries, which has no data yet.</summary>
        private bool IsDataRow(int index)
        {
            return index >= 0 && index < RowCount;
        }

        private UltraGridCell GetCell(int rowIndex, int columnIndex)
        {
            return GetRow(rowIndex).Cells[m_view.Columns[columnIndex].Name];
        }

        internal DataGridViewCell ViewCell(UltraGridCell cell)
        {
            if (!m_view.Columns.Contains(cell.Column.Key))
                ApplyLayout();
            return m_view.Rows[cell.Row.Index].Cells[cell.Column.Key];
        }

        private void RaiseInitializeRow(UltraGridRow row)
        {
            if (m_initializingRow)
                return;
            m_initializingRow = true;
            try
            {
                InitializeRow?.Invoke(this, new InitializeRowEventArgs(row));
            }
            finally
            {
                m_initializingRow = false;
            }
        }

        private void InitializeRows()
        {
            for (int i = 0; i < RowCount; i++)
                GetRow(i);
        }

        /// <summary>Binds the view anew: the current cell goes first, as its column may go with the old binding; the member
        /// follows the source (Mono's view makes no columns when the member comes first).</summary>
        private void Rebind(object dataSource, string dataMember)
        {
            m_view.CurrentCell = null;
            m_view.DataSource = null;
            m_view.DataMember = "";
            m_view.DataSource = dataSource;
            m_view.DataMember = dataMember;
        }

        /// <summary>The list of the data as the view got it (before filtering).</summary>
        internal IList SourceList
        {
            get
            {
                if (m_view.DataSource is FilteredList filtered)
                    return filtered.Source;
                return m_view.BindingContext != null && m_view.DataSource != null ? ((CurrencyManager)m_view.BindingContext[m_view.DataSource, m_view.DataMember]).List : List;
            }
        }

        /// <summary>
        /// While column filters are set, the view shows a list of the items that pass them (a bound
        /// view can't hide the row at its currency position); without filters it shows the data itself.
        /// </summary>
        internal void ApplyFilters()
        {
            // Filtering here swaps the view's data source for a list of the passing items, so Rows
            // and its Count hold only the rows that pass; Infragistics keeps filtered-out rows in
            // Rows, hidden, with IsFilteredOut set.
            if (DisplayLayout.Bands.Count == 0 || m_view.DataSource == null)
                return;
            ColumnFiltersCollection filters = DisplayLayout.Bands[0].ColumnFilters;
            FilteredList filtered = m_view.DataSource as FilteredList;
            if (!filters.Active)
            {
                if (filtered != null)
                {
                    filtered.Detach();
                    Rebind(DataSource, BoundMember);
                }
            }
            else if (filtered != null)
                filtered.Fill();
            else
                Rebind(new FilteredList(SourceList, filters.Matches), "");
            m_footer.Invalidate();
        }

        /// <summary>Sorts the list behind band 0 by its sorted columns, where the list can sort.</summary>
        internal void ApplySort(UltraGridBand band)
        {
            IBindingList list = SourceList as IBindingList;
            // Sorting here reorders the bound list itself, and only when that list supports
            // sorting; Infragistics sorts its own rows and leaves the order of the data source
            // alone.
            if (band.Index != 0 || list == null || !list.SupportsSorting)
                return;
            List<ListSortDescription> sorts = band.SortedColumns.Where(c => c.Property != null)
                .Select(c => new ListSortDescription(c.Property, c.SortIndicator == SortIndicator.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending)).ToList();
            if (sorts.Count == 0)
            {
                if (list.IsSorted)
                    list.RemoveSort();
            }
            else if (list is IBindingListView view && view.SupportsAdvancedSorting)
                view.ApplySort(new ListSortDescriptionCollection(sorts.ToArray()));
            else
                list.ApplySort(sorts[0].PropertyDescriptor, sorts[0].SortDirection);
        }

        internal void RowUpdated(int index)
        {
            if (!m_rowChanged || !IsDataRow(index))
                return;
            m_rowChanged = false;
            AfterRowUpdate?.Invoke(this, new RowEventArgs(GetRow(index)));
        }

        internal object ContextFromPoint(Point point, Type type)
        {
            DataGridView.HitTestInfo hit = m_view.HitTest(point.X, point.Y);
            if (type == typeof(UltraGridColumn) && hit.ColumnIndex >= 0)
                return DisplayLayout.Bands[0].Columns[m_view.Columns[hit.ColumnIndex].Name];
            if (type == typeof(UltraGridRow) && IsDataRow(hit.RowIndex))
                return GetRow(hit.RowIndex);
            if (type == typeof(UltraGridCell) && IsDataRow(hit.RowIndex) && hit.ColumnIndex >= 0)
                return GetCell(hit.RowIndex, hit.ColumnIndex);
            return null;
        }

        internal int MeasureColumn(UltraGridColumn column, PerformAutoSizeType type, AutoResizeColumnWidthOptions options)
        {
            if (column.Band.Index != 0 || !m_view.Columns.Contains(column.Key))
                return column.Width;
            // Any type other than VisibleRows measures the header alone, and the options argument
            // is ignored; with AllRowsInBand Infragistics measures the cells of every row in the
            // band.
            DataGridViewAutoSizeColumnMode mode = type == PerformAutoSizeType.VisibleRows ? DataGridViewAutoSizeColumnMode.DisplayedCells : DataGridViewAutoSizeColumnMode.ColumnHeader;
            return m_view.Columns[column.Key].GetPreferredWidth(mode, true);
        }
        #endregion

        #region View events
        private void View_CurrentCellChanged(object sender, EventArgs e)
        {
            int index = m_view.CurrentCell == null ? -1 : m_view.CurrentCell.RowIndex;
            if (index == m_activeRowIndex)
                return;
            m_activeRowIndex = index;
            if (index >= 0)
                AfterRowActivate?.Invoke(this, EventArgs.Empty);
        }

        private void View_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (IsDataRow(e.RowIndex) && e.ColumnIndex >= 0 && m_view.Columns[e.ColumnIndex] is DataGridViewButtonColumn)
                ClickCellButton?.Invoke(this, new CellEventArgs(GetCell(e.RowIndex, e.ColumnIndex)));
        }

        private void View_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (BeforeCellUpdate == null || !m_view.IsCurrentCellDirty || !IsDataRow(e.RowIndex))
                return;
            UltraGridCell cell = GetCell(e.RowIndex, e.ColumnIndex);
            object newValue = e.FormattedValue;
            try
            {
                newValue = Convert.ChangeType(e.FormattedValue, Nullable.GetUnderlyingType(cell.Column.DataType) ?? cell.Column.DataType);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                // the view reports the wrong input through its DataError event
            }
            BeforeCellUpdateEventArgs args = new BeforeCellUpdateEventArgs(cell, newValue);
            BeforeCellUpdate(this, args);
            if (args.Cancel)
            {
                e.Cancel = true;
                m_view.CancelEdit();
            }
        }

        private void View_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!IsDataRow(e.RowIndex) || e.ColumnIndex < 0)
                return;
            m_rowChanged = true;
            UltraGridCell cell = GetCell(e.RowIndex, e.ColumnIndex);
            AfterCellUpdate?.Invoke(this, new CellEventArgs(cell));
            RaiseInitializeRow(cell.Row);
            if (UpdateMode == UpdateMode.OnCellChangeOrLostFocus)
                RowUpdated(e.RowIndex);
            m_footer.Invalidate();
        }

        /// <summary>Applies the appearances (layout, override, alternate rows, column, row, cell), formats and value lists.</summary>
        private void View_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (!IsDataRow(e.RowIndex) || e.ColumnIndex < 0)
                return;
            UltraGridCell cell = GetCell(e.RowIndex, e.ColumnIndex);
            UltraGridOverride o = DisplayLayout.Override;
            bool disabled = cell.Activation == Activation.Disabled || cell.Row.Activation == Activation.Disabled || cell.Column.CellActivation == Activation.Disabled;
            Apply(e.CellStyle, DisplayLayout.Appearance, false, disabled);
            Apply(e.CellStyle, e.RowIndex % 2 == 1 && o.RowAlternateAppearance.BackColor != Color.Empty ? o.RowAlternateAppearance : o.RowAppearance, false, disabled);
            Apply(e.CellStyle, o.CellAppearance, false, disabled);
            Apply(e.CellStyle, cell.Column.CellAppearance, false, disabled);
            Apply(e.CellStyle, cell.Row.Appearance, false, disabled);
            Apply(e.CellStyle, cell.Appearance, false, disabled);
            Apply(e.CellStyle, o.ActiveRowAppearance, true);
            string text = cell.Column.ValueList != null ? cell.Column.ValueList.ValueListItems.Find(i => Convert.ToString(i.DataValue) == Convert.ToString(e.Value))?.DisplayText
                : cell.Column.EditorComponent?.DisplayText(e.Value);
            if (text != null)
            {
                e.Value = text;
                e.FormattingApplied = true;
            }
        }

        /// <summary>Lays an appearance over a cell style: colours (of a disabled cell, or of the selection), font, alignment.</summary>
        internal static void Apply(DataGridViewCellStyle style, AppearanceBase appearance, bool selection, bool disabled = false)
        {
            if (appearance == null)
                return;
            Color back = disabled && appearance.BackColorDisabled != Color.Empty ? appearance.BackColorDisabled : appearance.BackColor;
            Color fore = disabled && appearance.ForeColorDisabled != Color.Empty ? appearance.ForeColorDisabled : appearance.ForeColor;
            if (back != Color.Empty)
            {
                if (selection)
                    style.SelectionBackColor = back;
                else
                    style.BackColor = back;
            }
            if (fore != Color.Empty)
            {
                if (selection)
                    style.SelectionForeColor = fore;
                else
                    style.ForeColor = fore;
            }
            if (selection)
                return;
            if (style.Font != null)
                style.Font = appearance.FontData.Apply(style.Font);
            if (appearance.TextHAlign != HAlign.Default || appearance.TextVAlign != VAlign.Default)
                style.Alignment = Alignment(appearance.TextHAlign, appearance.TextVAlign, style.Alignment);
        }

        private static DataGridViewContentAlignment Alignment(HAlign h, VAlign v, DataGridViewContentAlignment current)
        {
            string text = current == DataGridViewContentAlignment.NotSet ? "MiddleLeft" : current.ToString();
            string vertical = v == VAlign.Default ? (text.StartsWith("Top") ? "Top" : text.StartsWith("Bottom") ? "Bottom" : "Middle") : v == VAlign.Middle ? "Middle" : v.ToString();
            string horizontal = h == HAlign.Default ? (text.EndsWith("Center") ? "Center" : text.EndsWith("Right") ? "Right" : "Left") : h.ToString();
            return (DataGridViewContentAlignment)Enum.Parse(typeof(DataGridViewContentAlignment), vertical + horizontal);
        }

        /// <summary>Hidden cells stay empty; cell buttons show the image of their column's button appearance.</summary>
        private void View_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (!IsDataRow(e.RowIndex) || e.ColumnIndex < 0)
                return;
            UltraGridCell cell = GetCell(e.RowIndex, e.ColumnIndex);
            if (cell.Hidden)
            {
                e.PaintBackground(e.ClipBounds, false);
                e.Handled = true;
            }
            else if (m_view.Columns[e.ColumnIndex] is DataGridViewButtonColumn && cell.Column.CellButtonAppearance.Image is Image image)
            {
                e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
                e.Graphics.DrawImage(image, e.CellBounds.X + (e.CellBounds.Width - image.Width) / 2, e.CellBounds.Y + (e.CellBounds.Height - image.Height) / 2);
                e.Handled = true;
            }
        }
        #endregion

        #region Layout
        /// <summary>Brings the view in line with the layout: columns (kind, order, caption, width, format) and grid settings.</summary>
        internal void ApplyLayout()
        {
            if (DisplayLayout.Bands.Count == 0)
                return;
            UltraGridOverride o = DisplayLayout.Override;
            bool rowSelectors = o.RowSelectors != DefaultableBoolean.False;
            if (m_view.RowHeadersVisible != rowSelectors)
                m_view.RowHeadersVisible = rowSelectors;
            // The view's row for new entries always sits at the bottom, so FixedAddRowOnTop gives
            // no row on top here, unlike Infragistics.
            bool addNew = o.AllowAddNew == AllowAddNew.Yes || o.AllowAddNew == AllowAddNew.FixedAddRowOnTop;
            if (m_view.AllowUserToAddRows != addNew)
                m_view.AllowUserToAddRows = addNew;
            if (m_view.AllowUserToDeleteRows != (o.AllowDelete == DefaultableBoolean.True))
                m_view.AllowUserToDeleteRows = o.AllowDelete == DefaultableBoolean.True;
            DataGridViewSelectionMode selectionMode = o.CellClickAction == CellClickAction.RowSelect ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.CellSelect;
            if (m_view.SelectionMode != selectionMode)
                m_view.SelectionMode = selectionMode;
            DataGridViewEditMode editMode = o.CellClickAction == CellClickAction.RowSelect ? DataGridViewEditMode.EditProgrammatically : DataGridViewEditMode.EditOnEnter;
            if (m_view.EditMode != editMode)
                m_view.EditMode = editMode;
            bool multiSelect = o.SelectTypeCell != SelectType.None;
            if (m_view.MultiSelect != multiSelect)
                m_view.MultiSelect = multiSelect;
            // Only ResizeAllColumns has an effect in this stub; ExtendLastColumn leaves the
            // columns as they are, while Infragistics stretches the last column to fill the grid.
            DataGridViewAutoSizeColumnsMode fit = DisplayLayout.AutoFitStyle == AutoFitStyle.ResizeAllColumns ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            if (m_view.AutoSizeColumnsMode != fit)
                m_view.AutoSizeColumnsMode = fit;
            // Horizontal maps to both scroll bars in this stub, where Infragistics shows only the
            // horizontal one.
            ScrollBars scrollBars = DisplayLayout.Scrollbars == Scrollbars.None ? ScrollBars.None : DisplayLayout.Scrollbars == Scrollbars.Vertical ? ScrollBars.Vertical : ScrollBars.Both;
            if (m_view.ScrollBars != scrollBars)
                m_view.ScrollBars = scrollBars;
            if (DisplayLayout.Appearance.BackColor != Color.Empty && m_view.BackgroundColor != DisplayLayout.Appearance.BackColor)
                m_view.BackgroundColor = DisplayLayout.Appearance.BackColor;
            if (o.DefaultRowHeight > 0 && m_view.RowTemplate.Height != o.DefaultRowHeight)
            {
                m_view.RowTemplate.Height = o.DefaultRowHeight;
                foreach (DataGridViewRow row in m_view.Rows)
                    row.Height = o.DefaultRowHeight;
            }
            if (m_view.ColumnHeadersDefaultCellStyle.Font != null)
            {
                DataGridViewCellStyle header = new DataGridViewCellStyle(m_view.ColumnHeadersDefaultCellStyle);
                Apply(header, o.HeaderAppearance, false);
                if (!header.Equals(m_view.ColumnHeadersDefaultCellStyle))
                {
                    m_view.EnableHeadersVisualStyles = false;
                    m_view.ColumnHeadersDefaultCellStyle = header;
                }
            }

            UltraGridBand band = DisplayLayout.Bands[0];
            if (m_view.ColumnHeadersVisible != band.ColHeadersVisible)
                m_view.ColumnHeadersVisible = band.ColHeadersVisible;
            foreach (DataGridViewColumn stale in m_view.Columns.Cast<DataGridViewColumn>().Where(c => !band.Columns.Exists(c.Name)).ToList())
                m_view.Columns.Remove(stale);
            foreach (UltraGridColumn column in band.Columns)
                ApplyColumn(column, o);
            int position = 0;
            foreach (UltraGridColumn column in band.Columns.OrderBy(c => c.Header.VisiblePosition >= 0 ? c.Header.VisiblePosition : 10000 + c.Index).ToList())
            {
                DataGridViewColumn viewColumn = ViewColumn(column.Key);
                if (viewColumn != null && viewColumn.DisplayIndex != position)
                    viewColumn.DisplayIndex = position;
                position++;
            }

            // The footer is a separate strip below the view rather than summary rows inside the
            // grid, and it shows the summaries of band 0 only.
            int lines = band.Summaries.Count == 0 ? 0 : band.Summaries.GroupBy(s => s.SummaryPositionColumn).Max(g => g.Count()) + (FooterCaption(band) == null ? 0 : 1);
            int height = lines * (Font.Height + 4);
            if (m_footer.Visible != lines > 0)
                m_footer.Visible = lines > 0;
            if (lines > 0 && m_footer.Height != height)
                m_footer.Height = height;
        }

        private DataGridViewColumn ViewColumn(string key)
        {
            return m_view.Columns.Contains(key) ? m_view.Columns[key] : null;
        }

        private void ApplyColumn(UltraGridColumn column, UltraGridOverride o)
        {
            Type kind = column.Style == ColumnStyle.Button ? typeof(DataGridViewButtonColumn)
                : column.ValueList != null || column.EditorComponent != null ? typeof(DataGridViewComboBoxColumn)
                : column.Style == ColumnStyle.CheckBox || column.DataType == typeof(bool) ? typeof(DataGridViewCheckBoxColumn)
                : typeof(DataGridViewTextBoxColumn);
            DataGridViewColumn viewColumn = ViewColumn(column.Key);
            if (viewColumn == null && column.IsBound)
                return;
            if (viewColumn == null || viewColumn.GetType() != kind && !(kind == typeof(DataGridViewTextBoxColumn) && viewColumn is DataGridViewImageColumn))
            {
                DataGridViewColumn replacement = (DataGridViewColumn)Activator.CreateInstance(kind);
                replacement.Name = column.Key;
                replacement.DataPropertyName = column.IsBound ? column.Key : "";
                replacement.HeaderText = column.Header.Caption;
                if (replacement is DataGridViewComboBoxColumn combo)
                {
                    combo.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                    if (column.ValueList != null)
                    {
                        combo.DataSource = column.ValueList.ValueListItems.ToList();
                        combo.ValueMember = "DataValue";
                        combo.DisplayMember = "DisplayText";
                    }
                    else
                    {
                        combo.DataSource = column.EditorComponent.List;
                        combo.ValueMember = column.EditorComponent.ValueMember;
                        combo.DisplayMember = column.EditorComponent.DisplayMember;
                    }
                }
                int index = viewColumn == null ? m_view.Columns.Count : viewColumn.Index;
                if (viewColumn != null)
                    m_view.Columns.Remove(viewColumn);
                m_view.Columns.Insert(index, replacement);
                viewColumn = replacement;
            }
            if (viewColumn.Visible == column.Hidden)
                viewColumn.Visible = !column.Hidden;
            if (viewColumn.HeaderText != column.Header.Caption)
                viewColumn.HeaderText = column.Header.Caption;
            int minWidth = Math.Max(column.MinWidth, 2);
            if (viewColumn.MinimumWidth != minWidth)
                viewColumn.MinimumWidth = minWidth;
            int width = column.Width;
            if (column.MaxWidth > 0 && (width <= 0 || width > column.MaxWidth))
                width = column.MaxWidth;
            if (width > 0 && viewColumn.Width != Math.Max(width, minWidth))
                viewColumn.Width = Math.Max(width, minWidth);
            if (viewColumn.DefaultCellStyle.Format != (column.Format ?? ""))
                viewColumn.DefaultCellStyle.Format = column.Format ?? "";
            string nullText = column.NullText ?? o.NullText;
            if (nullText != null && !Equals(viewColumn.DefaultCellStyle.NullValue, nullText))
                viewColumn.DefaultCellStyle.NullValue = nullText;
            DataGridViewColumnSortMode sortMode = o.HeaderClickAction == HeaderClickAction.Select || !column.IsBound ? DataGridViewColumnSortMode.NotSortable : DataGridViewColumnSortMode.Automatic;
            if (viewColumn.SortMode != sortMode && !(viewColumn is DataGridViewButtonColumn && sortMode == DataGridViewColumnSortMode.Automatic))
                viewColumn.SortMode = sortMode;
        }

        private string FooterCaption(UltraGridBand band)
        {
            return string.IsNullOrEmpty(band.SummaryFooterCaption) || DisplayLayout.Override.SummaryFooterCaptionVisible == DefaultableBoolean.False ? null : band.SummaryFooterCaption;
        }

        /// <summary>Draws the summaries of band 0 below their columns, the footer caption in the first line.</summary>
        private void Footer_Paint(object sender, PaintEventArgs e)
        {
            if (DisplayLayout.Bands.Count == 0)
                return;
            UltraGridBand band = DisplayLayout.Bands[0];
            List<UltraGridRow> rows = Rows.ToList();
            int lineHeight = Font.Height + 4;
            int top = 0;
            if (FooterCaption(band) != null)
            {
                TextRenderer.DrawText(e.Graphics, FooterCaption(band), Font, new Point(2, 2), ForeColor);
                top = lineHeight;
            }
            foreach (IGrouping<UltraGridColumn, SummarySettings> group in band.Summaries.GroupBy(s => s.SummaryPositionColumn))
            {
                if (group.Key == null || !m_view.Columns.Contains(group.Key.Key) || !m_view.Columns[group.Key.Key].Visible)
                    continue;
                Rectangle column = m_view.GetColumnDisplayRectangle(m_view.Columns[group.Key.Key].Index, false);
                int y = top;
                foreach (SummarySettings summary in group)
                {
                    DataGridViewCellStyle style = new DataGridViewCellStyle { Font = Font, ForeColor = ForeColor, Alignment = DataGridViewContentAlignment.MiddleRight };
                    Apply(style, DisplayLayout.Override.SummaryValueAppearance, false);
                    Apply(style, summary.Appearance, false);
                    TextFormatFlags flags = style.Alignment.ToString().EndsWith("Left") ? TextFormatFlags.Left : style.Alignment.ToString().EndsWith("Center") ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Right;
                    // The values come from the rows in Rows, so while column filters are active
                    // only the rows that pass them are summed.
                    TextRenderer.DrawText(e.Graphics, summary.GetText(rows), style.Font, new Rectangle(column.X, y, column.Width, lineHeight), style.ForeColor, flags | TextFormatFlags.VerticalCenter);
                    y += lineHeight;
                }
            }
        }
        #endregion

        /// <summary>The items of a list that pass the column filters, in the list's order; refilled when items come or go.</summary>
        private class FilteredList : BindingList<object>, ITypedList
        {
            private readonly Func<object, bool> m_passes;

            public FilteredList(IList source, Func<object, bool> passes)
            {
                Source = source;
                m_passes = passes;
                AllowNew = false;
                Fill();
                if (source is IBindingList changing)
                    changing.ListChanged += Source_ListChanged;
            }

            public IList Source { get; }

            public void Fill()
            {
                RaiseListChangedEvents = false;
                Clear();
                foreach (object item in Source)
                    if (m_passes(item))
                        Add(item);
                RaiseListChangedEvents = true;
                ResetBindings();
            }

            public void Detach()
            {
                if (Source is IBindingList changing)
                    changing.ListChanged -= Source_ListChanged;
            }

            private void Source_ListChanged(object sender, ListChangedEventArgs e)
            {
                if (e.ListChangedType != ListChangedType.ItemChanged)
                    Fill();
            }

            public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
            {
                return ListBindingHelper.GetListItemProperties(Source, listAccessors);
            }

            public string GetListName(PropertyDescriptor[] listAccessors)
            {
                return ListBindingHelper.GetListName(Source, listAccessors);
            }
        }

        /// <summary>The DataGridView that shows the grid; it brings itself in line with the layout before it paints.</summary>
        private class GridView : DataGridView
        {
            private readonly UltraGrid m_owner;

            public GridView(UltraGrid owner)
            {
                m_owner = owner;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                m_owner.ApplyLayout();
                base.OnPaint(e);
                m_owner.m_footer.Invalidate();
            }

            /// <summary>After its list is reset, Mono's view may leave a current cell without a column; leaving that cell has nothing to do.</summary>
            protected override void OnCellLeave(DataGridViewCellEventArgs e)
            {
                if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && e.RowIndex < Rows.Count)
                    base.OnCellLeave(e);
            }
        }
    }
}
