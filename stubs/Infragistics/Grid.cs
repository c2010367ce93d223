// Stand-in for the Infragistics WinForms controls: the grid (UltraGrid) and the drop-down grid
// (UltraCombo). UltraGrid shows band 0 of its data on a DataGridView and maps the layout onto it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinGrid
{
    public enum UltraGridAction { EnterEditMode, ExitEditMode }
    public enum UpdateMode { OnRowChangeOrLostFocus, OnCellChangeOrLostFocus, OnUpdate }

    public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);
    public delegate void InitializeRowEventHandler(object sender, InitializeRowEventArgs e);
    public delegate void CellEventHandler(object sender, CellEventArgs e);
    public delegate void ClickCellEventHandler(object sender, ClickCellEventArgs e);
    public delegate void DoubleClickCellEventHandler(object sender, DoubleClickCellEventArgs e);
    public delegate void BeforeCellUpdateEventHandler(object sender, BeforeCellUpdateEventArgs e);
    public delegate void RowEventHandler(object sender, RowEventArgs e);
    public delegate void InitializePrintEventHandler(object sender, CancelablePrintEventArgs e);
    public delegate void InitializePrintPreviewEventHandler(object sender, CancelablePrintPreviewEventArgs e);

    public class InitializeLayoutEventArgs : EventArgs
    {
        public InitializeLayoutEventArgs(UltraGridLayout layout) { Layout = layout; }
        public UltraGridLayout Layout { get; }
    }

    public class InitializeRowEventArgs : EventArgs
    {
        public InitializeRowEventArgs(UltraGridRow row) { Row = row; }
        public UltraGridRow Row { get; }
    }

    public class CellEventArgs : EventArgs
    {
        public CellEventArgs(UltraGridCell cell) { Cell = cell; }
        public UltraGridCell Cell { get; }
    }

    public class ClickCellEventArgs : CellEventArgs
    {
        public ClickCellEventArgs(UltraGridCell cell) : base(cell) { }
    }

    public class DoubleClickCellEventArgs : CellEventArgs
    {
        public DoubleClickCellEventArgs(UltraGridCell cell) : base(cell) { }
    }

    public class BeforeCellUpdateEventArgs : CancelEventArgs
    {
        public BeforeCellUpdateEventArgs(UltraGridCell cell, object newValue) { Cell = cell; NewValue = newValue; }
        public UltraGridCell Cell { get; }
        public object NewValue { get; }
    }

    public class RowEventArgs : EventArgs
    {
        public RowEventArgs(UltraGridRow row) { Row = row; }
        public UltraGridRow Row { get; }
    }

    /// <summary>Binding and layout that the grid and the drop-down grid share.</summary>
    public abstract class UltraGridBase : UserControl
    {
        private object m_dataSource;
        private string m_dataMember = "";

        protected UltraGridBase()
        {
            DisplayLayout = new UltraGridLayout(this);
        }

        public event InitializeLayoutEventHandler InitializeLayout;

        public UltraGridLayout DisplayLayout { get; private set; }

        public object DataSource
        {
            get { return m_dataSource; }
            set { m_dataSource = value; DataBind(); }
        }

        public string DataMember
        {
            get { return m_dataMember; }
            set { m_dataMember = value ?? ""; DataBind(); }
        }

        /// <summary>The member that the grid shows: a DataSet without a data member shows its first table.</summary>
        internal string BoundMember
        {
            get { return m_dataMember.Length == 0 && m_dataSource is DataSet set && set.Tables.Count > 0 ? set.Tables[0].TableName : m_dataMember; }
        }

        /// <summary>The list that the grid shows, or null while the source and member don't fit.</summary>
        internal IList List
        {
            get
            {
                try
                {
                    return m_dataSource == null ? null : ListBindingHelper.GetList(m_dataSource, BoundMember) as IList;
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }
        }

        /// <summary>Reads the fields of the data into the bands and raises InitializeLayout.</summary>
        public virtual void DataBind()
        {
            if (ReadBands())
                OnInitializeLayout();
        }

        protected void OnInitializeLayout()
        {
            InitializeLayout?.Invoke(this, new InitializeLayoutEventArgs(DisplayLayout));
        }

        /// <summary>Reads the fields of the data into the bands (child relations become child bands); false while there is no data.</summary>
        protected bool ReadBands()
        {
            IList list = List;
            if (list == null)
                return false;
            if (DisplayLayout.Bands.Count == 0)
                DisplayLayout.Bands.Add(new UltraGridBand("", -1));
            UltraGridBand band = DisplayLayout.Bands[0];
            band.Key = BoundMember.Length > 0 ? BoundMember : ListBindingHelper.GetListName(list, null);
            ReadBand(band, list, new List<PropertyDescriptor>());
            return true;
        }

        private void ReadBand(UltraGridBand band, IList list, List<PropertyDescriptor> path)
        {
            foreach (PropertyDescriptor property in ListBindingHelper.GetListItemProperties(list, path.ToArray()))
            {
                if (typeof(IList).IsAssignableFrom(property.PropertyType))
                {
                    UltraGridBand child = DisplayLayout.Bands[property.Name];
                    if (child == null)
                        DisplayLayout.Bands.Add(child = new UltraGridBand(property.Name, band.Index));
                    if (path.Count < 4)
                        ReadBand(child, list, new List<PropertyDescriptor>(path) { property });
                }
                else if (band.Columns.Exists(property.Name))
                    band.Columns[property.Name].Property = property;
                else
                    band.Columns.AddBound(property);
            }
        }

        /// <summary>Drops the bands, columns and settings of the layout; the next binding builds them anew.</summary>
        public virtual void ResetDisplayLayout()
        {
            DisplayLayout = new UltraGridLayout(this);
        }
    }

    /// <summary>A drop-down list of a grid column: its first column is the value, its first visible column the text.</summary>
    public class UltraCombo : UltraGridBase
    {
        internal string ValueMember { get { return DisplayLayout.Bands[0].Columns[0].Key; } }
        internal string DisplayMember
        {
            get { return DisplayLayout.Bands[0].Columns.FirstOrDefault(c => !c.Hidden)?.Key ?? ValueMember; }
        }

        /// <summary>The text of the list item with the given value, or null when no item has it.</summary>
        internal string DisplayText(object value)
        {
            IList list = List;
            if (list == null || DisplayLayout.Bands.Count == 0)
                return null;
            PropertyDescriptorCollection properties = ListBindingHelper.GetListItemProperties(list);
            PropertyDescriptor valueProperty = properties[ValueMember];
            PropertyDescriptor displayProperty = properties[DisplayMember];
            foreach (object item in list)
                if (Convert.ToString(valueProperty.GetValue(item)) == Convert.ToString(value))
                    return Convert.ToString(displayProperty.GetValue(item));
            return null;
        }
    }
}
