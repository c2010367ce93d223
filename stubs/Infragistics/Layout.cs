// Stand-in for the Infragistics WinForms controls: the layout of a grid (bands, columns, headers,
// overrides, summaries, filters, sorting). UltraGrid (Grid.cs) shows it on a DataGridView.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Infragistics.Shared;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinGrid
{
    public enum ViewStyle { Default, SingleBand, MultiBand }
    public enum ViewStyleBand { Default, OutlookGroupBy }
    public enum ScrollStyle { Default, Immediate }
    public enum ScrollBounds { Default, ScrollToFill }
    public enum Scrollbars { Default, None, Vertical, Both }
    public enum AutoFitStyle { None, ResizeAllColumns }
    public enum AllowAddNew { Default, No, Yes, FixedAddRowOnTop }
    public enum HeaderClickAction { Default, Select, SortMulti }
    public enum CellClickAction { Default, RowSelect, EditAndSelectText }
    public enum SelectType { Default, None }
    public enum RowSizing { Default, Fixed, AutoFree }
    public enum Activation { AllowEdit, ActivateOnly, NoEdit, Disabled }
    public enum ColumnStyle { Default, CheckBox, DropDownList, Button }
    public enum ButtonDisplayStyle { Default, Always }
    public enum SortIndicator { None, Ascending, Descending }
    public enum SummaryType { Sum, Formula }
    public enum SummaryPosition { Default, UseSummaryPositionColumn }
    public enum SummaryDisplayAreas { Default, BottomFixed }
    public enum FilterUIType { Default, HeaderIcons, FilterRow }
    public enum FilterComparisionOperator { Equals, Contains, StartsWith }
    public enum PerformAutoSizeType { None, VisibleRows }
    public enum AutoResizeColumnWidthOptions { All }

    /// <summary>Layout of a grid: its bands and the settings that all bands share.</summary>
    public class UltraGridLayout
    {
        internal UltraGridLayout(UltraGridBase grid)
        {
            Grid = grid;
            Bands = new BandsCollection(this);
        }

        internal UltraGridBase Grid { get; }
        public BandsCollection Bands { get; }
        /// <summary>Bands as the designer writes them; the first one takes the settings of band 0.</summary>
        public BandsCollection BandsSerializer { get { return Bands; } }
        public UltraGridOverride Override { get; } = new UltraGridOverride();
        public GroupByBox GroupByBox { get; } = new GroupByBox();
        public GroupByBox AddNewBox { get; } = new GroupByBox();
        public UIElement UIElement { get { return new UIElement(Grid as UltraGrid, Point.Empty); } }
        public ValueListsCollection ValueLists { get; } = new ValueListsCollection();
        public AppearanceBase Appearance { get; set; } = new Appearance();
        public AppearanceBase CaptionAppearance { get; set; } = new Appearance();
        public DefaultableBoolean CaptionVisible { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
        public ViewStyle ViewStyle { get; set; }
        public ViewStyleBand ViewStyleBand { get; set; }
        public ScrollStyle ScrollStyle { get; set; }
        public ScrollBounds ScrollBounds { get; set; }
        public Scrollbars Scrollbars { get; set; }
        public AutoFitStyle AutoFitStyle { get; set; }
        public int MaxColScrollRegions { get; set; }
        public int MaxRowScrollRegions { get; set; }
        public int InterBandSpacing { get; set; }

        public UltraGridRow ActiveRow { get { return (Grid as UltraGrid)?.ActiveRow; } }
        public RowsCollection Rows { get { return (Grid as UltraGrid)?.Rows; } }

        public void PerformAutoResizeColumns(bool sizeHiddenColumns, PerformAutoSizeType type)
        {
            foreach (UltraGridBand band in Bands)
                foreach (UltraGridColumn column in band.Columns)
                    if (sizeHiddenColumns || !column.Hidden)
                        column.PerformAutoResize(type, AutoResizeColumnWidthOptions.All);
        }
    }

    /// <summary>Settings that apply to all bands unless a band or column sets its own.</summary>
    public class UltraGridOverride
    {
        public AppearanceBase ActiveCellAppearance { get; set; } = new Appearance();
        public AppearanceBase ActiveRowAppearance { get; set; } = new Appearance();
        public AppearanceBase CardAreaAppearance { get; set; } = new Appearance();
        public AppearanceBase CellAppearance { get; set; } = new Appearance();
        public AppearanceBase GroupByRowAppearance { get; set; } = new Appearance();
        public AppearanceBase HeaderAppearance { get; set; } = new Appearance();
        public AppearanceBase RowAppearance { get; set; } = new Appearance();
        public AppearanceBase RowAlternateAppearance { get; set; } = new Appearance();
        public AppearanceBase SelectedRowAppearance { get; set; } = new Appearance();
        public AppearanceBase SummaryValueAppearance { get; set; } = new Appearance();
        public AppearanceBase TemplateAddRowAppearance { get; set; } = new Appearance();
        public UIElementBorderStyle BorderStyleCell { get; set; }
        public UIElementBorderStyle BorderStyleRow { get; set; }
        public UIElementBorderStyle BorderStyleSummaryValue { get; set; }
        public HeaderStyle HeaderStyle { get; set; }
        public HeaderClickAction HeaderClickAction { get; set; }
        public CellClickAction CellClickAction { get; set; }
        public DefaultableBoolean RowSelectors { get; set; }
        public DefaultableBoolean AllowUpdate { get; set; }
        public AllowAddNew AllowAddNew { get; set; }
        public SelectType SelectTypeCell { get; set; }
        public SelectType SelectTypeCol { get; set; }
        public RowSizing RowSizing { get; set; }
        public int DefaultRowHeight { get; set; }
        public int CellPadding { get; set; }
        public int CellSpacing { get; set; }
        public int RowSpacingAfter { get; set; }
        public string NullText { get; set; }
        public DefaultableBoolean AllowDelete { get; set; }
        public DefaultableBoolean AllowRowFiltering { get; set; }
        public FilterUIType FilterUIType { get; set; }
        public DefaultableBoolean SummaryFooterCaptionVisible { get; set; }
        public UIElementBorderStyle BorderStyleSummaryFooter { get; set; }
    }

    public class GroupByBox
    {
        public AppearanceBase Appearance { get; set; } = new Appearance();
        public AppearanceBase BandLabelAppearance { get; set; } = new Appearance();
        public AppearanceBase PromptAppearance { get; set; } = new Appearance();
        public UIElementBorderStyle BorderStyle { get; set; }
        public bool Hidden { get; set; }
        public string Prompt { get; set; }
    }

    public class BandsCollection : List<UltraGridBand>
    {
        private readonly UltraGridLayout m_layout;

        internal BandsCollection(UltraGridLayout layout)
        {
            m_layout = layout;
        }

        internal UltraGridBand this[string key]
        {
            get { return Find(b => b.Key == key); }
        }

        public new void Add(UltraGridBand band)
        {
            band.Layout = m_layout;
            base.Add(band);
        }
    }

    /// <summary>One level of the data: the columns of one list (band 0) or of a child relation.</summary>
    public class UltraGridBand : KeyedSubObjectBase
    {
        /// <summary>
        /// The parentIndex argument is ignored, so the band gets no parent band, whereas
        /// Infragistics uses it to link the band under its parent.
        /// </summary>
        public UltraGridBand(string key, int parentIndex)
        {
            Key = key;
            Columns = new ColumnsCollection(this);
            Summaries = new SummariesCollection(this);
            ColumnFilters = new ColumnFiltersCollection(this);
            SortedColumns = new SortedColumnsCollection(this);
        }

        internal UltraGridLayout Layout { get; set; }
        internal int Index { get { return Layout == null ? -1 : Layout.Bands.IndexOf(this); } }
        public ColumnsCollection Columns { get; }
        public SummariesCollection Summaries { get; }
        public ColumnFiltersCollection ColumnFilters { get; }
        public SortedColumnsCollection SortedColumns { get; }
        public BandHeader Header { get; } = new BandHeader();
        public bool HeaderVisible { get; set; }
        public bool ColHeadersVisible { get; set; } = true;
        public bool GroupHeadersVisible { get; set; } = true;
        public string SummaryFooterCaption { get; set; }
        public UltraGridOverride Override { get; } = new UltraGridOverride();
    }

    public class BandHeader
    {
        public AppearanceBase Appearance { get; set; } = new Appearance();
    }

    public class ColumnHeader
    {
        private readonly UltraGridColumn m_column;
        private string m_caption;

        internal ColumnHeader(UltraGridColumn column)
        {
            m_column = column;
        }

        public string Caption
        {
            get { return m_caption ?? m_column.Key; }
            set { m_caption = value; }
        }
        public int VisiblePosition { get; set; } = -1;
    }

    public class ColumnsCollection : List<UltraGridColumn>
    {
        private readonly UltraGridBand m_band;

        internal ColumnsCollection(UltraGridBand band)
        {
            m_band = band;
        }

        public UltraGridColumn this[string key]
        {
            get
            {
                UltraGridColumn column = Find(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase));
                if (column == null)
                    throw new ArgumentException("Key not found: " + key, nameof(key));
                return column;
            }
        }

        public bool Exists(string key)
        {
            return Find(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase)) != null;
        }

        public void Remove(string key)
        {
            RemoveAll(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        public void Remove(int index)
        {
            RemoveAt(index);
        }

        /// <summary>Adds an unbound column (no field of the data behind it).</summary>
        public UltraGridColumn Add(string key)
        {
            return Add(key, key);
        }

        public UltraGridColumn Add(string key, string caption)
        {
            UltraGridColumn column = new UltraGridColumn(m_band, key, null);
            column.Header.Caption = caption;
            Add(column);
            return column;
        }

        internal UltraGridColumn AddBound(PropertyDescriptor property)
        {
            UltraGridColumn column = new UltraGridColumn(m_band, property.Name, property);
            Add(column);
            return column;
        }
    }

    public class UltraGridColumn : KeyedSubObjectBase
    {
        internal UltraGridColumn(UltraGridBand band, string key, PropertyDescriptor property)
        {
            Band = band;
            Key = key;
            Property = property;
            Header = new ColumnHeader(this);
        }

        /// <summary>The field of the data behind the column; null for an unbound column.</summary>
        internal PropertyDescriptor Property { get; set; }
        public UltraGridBand Band { get; }
        internal int Index { get { return Band.Columns.IndexOf(this); } }
        internal bool IsBound { get { return Property != null; } }
        public Type DataType { get { return Property == null ? typeof(string) : Property.PropertyType; } }
        public ColumnHeader Header { get; }
        public bool Hidden { get; set; }
        public int Width { get; set; }
        public int MinWidth { get; set; }
        public int MaxWidth { get; set; }
        public string Format { get; set; }
        public string NullText { get; set; }
        public string MaskInput { get; set; }
        public string Formula { get; set; }
        public int ColSpan { get; set; } = 1;
        public object DefaultCellValue { get; set; }
        public DefaultableBoolean CellMultiLine { get; set; }
        public Activation CellActivation { get; set; }
        public ColumnStyle Style { get; set; }
        public ButtonDisplayStyle ButtonDisplayStyle { get; set; }
        public SortIndicator SortIndicator { get; set; }
        public AppearanceBase CellAppearance { get; set; } = new Appearance();
        public AppearanceBase CellButtonAppearance { get; set; } = new Appearance();
        public ValueList ValueList { get; set; }
        /// <summary>A drop-down grid whose first column is the value and whose first visible column is the text.</summary>
        public UltraCombo EditorComponent { get; set; }

        /// <summary>Sets the width to fit the header and the cells' texts.</summary>
        public void PerformAutoResize(PerformAutoSizeType type, AutoResizeColumnWidthOptions options)
        {
            UltraGrid grid = Band.Layout?.Grid as UltraGrid;
            if (grid != null)
                Width = grid.MeasureColumn(this, type, options);
        }
    }

    public class SummariesCollection : List<SummarySettings>
    {
        private readonly UltraGridBand m_band;

        internal SummariesCollection(UltraGridBand band)
        {
            m_band = band;
        }

        public SummarySettings this[string key]
        {
            // An unknown key gives null here, whereas the Infragistics keyed collections throw for
            // an unknown key.
            get { return Find(s => s.Key == key); }
        }

        public bool Exists(string key)
        {
            return this[key] != null;
        }

        public SummarySettings Add(string key, SummaryType type, UltraGridColumn sourceColumn)
        {
            return Add(new SummarySettings(key) { SummaryType = type, SummaryPositionColumn = sourceColumn });
        }

        /// <summary>
        /// The position argument is ignored and the summary always shows under positionColumn,
        /// whereas Infragistics places the summary according to position.
        /// </summary>
        public SummarySettings Add(string key, string formula, SummaryPosition position, UltraGridColumn positionColumn)
        {
            return Add(new SummarySettings(key) { SummaryType = SummaryType.Formula, Formula = formula, SummaryPositionColumn = positionColumn });
        }

        private new SummarySettings Add(SummarySettings summary)
        {
            if (Exists(summary.Key))
                throw new ArgumentException("Key already exists: " + summary.Key);
            base.Add(summary);
            return summary;
        }
    }

    /// <summary>A value computed over the rows of a band and shown below them.</summary>
    public class SummarySettings : KeyedSubObjectBase
    {
        internal SummarySettings(string key)
        {
            Key = key;
        }

        internal SummaryType SummaryType { get; set; }
        /// <summary>The column that the summary sums (SummaryType.Sum) and shows below.</summary>
        internal UltraGridColumn SummaryPositionColumn { get; set; }
        public string Formula { get; set; }
        public string DisplayFormat { get; set; } = "{0}";
        public AppearanceBase Appearance { get; set; } = new Appearance();
        public SummaryDisplayAreas SummaryDisplayArea { get; set; }
        public string ToolTipText { get; set; }

        /// <summary>The text that the summary shows for the given rows.</summary>
        internal string GetText(IList<UltraGridRow> rows)
        {
            object value = SummaryType == SummaryType.Formula ? new FormulaParser(Formula, rows).Evaluate() : Sum(rows, SummaryPositionColumn.Key);
            return string.Format(DisplayFormat ?? "{0}", value);
        }

        internal static decimal Sum(IList<UltraGridRow> rows, string key)
        {
            return rows.Select(r => r.Cells[key].Value).Where(v => v != null && v != DBNull.Value).Sum(v => Convert.ToDecimal(v));
        }
    }

    /// <summary>Reads the summary formulas that the screens use: numbers, 'texts', + - * /, brackets and sum( [column] ).</summary>
    internal class FormulaParser
    {
        private readonly string m_text;
        private readonly IList<UltraGridRow> m_rows;
        private int m_pos;

        internal FormulaParser(string text, IList<UltraGridRow> rows)
        {
            m_text = text ?? "";
            m_rows = rows;
        }

        internal object Evaluate()
        {
            object value = Sum();
            Skip();
            if (m_pos < m_text.Length)
                throw new FormatException("Unexpected '" + m_text.Substring(m_pos) + "' in formula " + m_text);
            return value;
        }

        private object Sum()
        {
            object value = Product();
            while (Accept('+') || Accept('-'))
            {
                char op = m_text[m_pos - 1];
                decimal right = Convert.ToDecimal(Product());
                value = op == '+' ? Convert.ToDecimal(value) + right : Convert.ToDecimal(value) - right;
            }
            return value;
        }

        private object Product()
        {
            object value = Factor();
            while (Accept('*') || Accept('/'))
            {
                char op = m_text[m_pos - 1];
                decimal right = Convert.ToDecimal(Factor());
                value = op == '*' ? Convert.ToDecimal(value) * right : Convert.ToDecimal(value) / right;
            }
            return value;
        }

        private object Factor()
        {
            Skip();
            if (Accept('('))
            {
                object value = Sum();
                Expect(')');
                return value;
            }
            if (Accept('-'))
                return -Convert.ToDecimal(Factor());
            if (Accept('\''))
            {
                int end = m_text.IndexOf('\'', m_pos);
                string s = m_text.Substring(m_pos, end - m_pos);
                m_pos = end + 1;
                return s;
            }
            int start = m_pos;
            if (m_pos < m_text.Length && (char.IsDigit(m_text[m_pos]) || m_text[m_pos] == '.'))
            {
                while (m_pos < m_text.Length && (char.IsDigit(m_text[m_pos]) || m_text[m_pos] == '.'))
                    m_pos++;
                return decimal.Parse(m_text.Substring(start, m_pos - start), System.Globalization.CultureInfo.InvariantCulture);
            }
            while (m_pos < m_text.Length && char.IsLetter(m_text[m_pos]))
                m_pos++;
            string name = m_text.Substring(start, m_pos - start);
            // Only sum is understood, and any other function name throws a FormatException,
            // whereas the Infragistics formula engine offers many functions.
            if (!name.Equals("sum", StringComparison.OrdinalIgnoreCase))
                throw new FormatException("Unknown function '" + name + "' in formula " + m_text);
            Expect('(');
            Expect('[');
            int close = m_text.IndexOf(']', m_pos);
            string key = m_text.Substring(m_pos, close - m_pos).Trim();
            m_pos = close + 1;
            Expect(')');
            return SummarySettings.Sum(m_rows, key);
        }

        private void Skip()
        {
            while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
                m_pos++;
        }

        private bool Accept(char c)
        {
            Skip();
            if (m_pos < m_text.Length && m_text[m_pos] == c)
            {
                m_pos++;
                return true;
            }
            return false;
        }

        private void Expect(char c)
        {
            if (!Accept(c))
                throw new FormatException("'" + c + "' expected in formula " + m_text);
        }
    }

    public class ColumnFiltersCollection
    {
        private readonly UltraGridBand m_band;
        private readonly Dictionary<UltraGridColumn, ColumnFilter> m_filters = new Dictionary<UltraGridColumn, ColumnFilter>();

        internal ColumnFiltersCollection(UltraGridBand band)
        {
            m_band = band;
        }

        public ColumnFilter this[string key]
        {
            get { return this[m_band.Columns[key]]; }
        }

        public ColumnFilter this[UltraGridColumn column]
        {
            get
            {
                ColumnFilter filter;
                if (!m_filters.TryGetValue(column, out filter))
                    m_filters[column] = filter = new ColumnFilter(column);
                return filter;
            }
        }

        internal bool Active
        {
            get { return m_filters.Values.Any(f => f.FilterConditions.Count > 0); }
        }

        /// <summary>True when the item of the data meets the conditions of every column.</summary>
        internal bool Matches(object item)
        {
            return m_filters.Values.All(f => f.Matches(item));
        }
    }

    public class ColumnFilter
    {
        internal ColumnFilter(UltraGridColumn column)
        {
            Column = column;
            FilterConditions = new FilterConditionsCollection(this);
        }

        internal UltraGridColumn Column { get; }
        public FilterConditionsCollection FilterConditions { get; }

        public void ClearFilterConditions()
        {
            FilterConditions.Clear();
        }

        /// <summary>An item passes when any condition holds for its value (texts compared without case).</summary>
        internal bool Matches(object item)
        {
            if (FilterConditions.Count == 0 || Column.Property == null)
                return true;
            string text = Convert.ToString(Column.Property.GetValue(item));
            return FilterConditions.Any(c => c.Matches(text));
        }

        internal void Changed()
        {
            (Column.Band.Layout?.Grid as UltraGrid)?.ApplyFilters();
        }
    }

    public class FilterCondition
    {
        private readonly FilterComparisionOperator m_operator;
        private readonly string m_value;

        internal FilterCondition(FilterComparisionOperator comparisionOperator, object compareValue)
        {
            m_operator = comparisionOperator;
            m_value = Convert.ToString(compareValue);
        }

        internal bool Matches(string text)
        {
            switch (m_operator)
            {
                case FilterComparisionOperator.Equals: return string.Equals(text, m_value, StringComparison.OrdinalIgnoreCase);
                case FilterComparisionOperator.StartsWith: return text.StartsWith(m_value, StringComparison.OrdinalIgnoreCase);
                default: return text.IndexOf(m_value, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }
    }

    public class FilterConditionsCollection : List<FilterCondition>
    {
        private readonly ColumnFilter m_filter;

        internal FilterConditionsCollection(ColumnFilter filter)
        {
            m_filter = filter;
        }

        public FilterCondition Add(FilterComparisionOperator comparisionOperator, object compareValue)
        {
            FilterCondition condition = new FilterCondition(comparisionOperator, compareValue);
            base.Add(condition);
            m_filter.Changed();
            return condition;
        }

        public new void Clear()
        {
            base.Clear();
            m_filter.Changed();
        }
    }

    /// <summary>The columns that the rows of a band are sorted by, in order.</summary>
    public class SortedColumnsCollection : List<UltraGridColumn>
    {
        private readonly UltraGridBand m_band;

        internal SortedColumnsCollection(UltraGridBand band)
        {
            m_band = band;
        }

        public UltraGridColumn Add(string key, bool descending)
        {
            return Add(key, descending, false);
        }

        /// <summary>
        /// The groupBy argument is ignored, so the rows are only sorted and never grouped, whereas
        /// Infragistics groups the rows by the column when groupBy is true.
        /// </summary>
        public UltraGridColumn Add(string key, bool descending, bool groupBy)
        {
            UltraGridColumn column = m_band.Columns[key];
            Remove(column);
            column.SortIndicator = descending ? SortIndicator.Descending : SortIndicator.Ascending;
            base.Add(column);
            RefreshSort(false);
            return column;
        }

        public new void Clear()
        {
            foreach (UltraGridColumn column in this)
                column.SortIndicator = SortIndicator.None;
            base.Clear();
            RefreshSort(false);
        }

        /// <summary>
        /// The sortAllGroups argument is ignored, and the band is sorted again through the grid
        /// every time this is called.
        /// </summary>
        public void RefreshSort(bool sortAllGroups)
        {
            (m_band.Layout?.Grid as UltraGrid)?.ApplySort(m_band);
        }
    }
}
