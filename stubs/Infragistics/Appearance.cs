// Stand-in for the Infragistics WinForms controls: appearances, value lists and the shared enums.
// Plain settings that the grid stand-in (UltraGrid.cs) maps onto the DataGridView cell styles.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Infragistics.Shared
{
    /// <summary>Object that a collection finds by its key (bands, columns, summaries).</summary>
    public abstract class KeyedSubObjectBase
    {
        public string Key { get; set; }
    }
}

namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }
    public enum HAlign { Default, Left, Center, Right }
    public enum VAlign { Default, Middle }
    public enum GradientStyle { Default, Vertical, Horizontal, Elliptical }
    public enum GradientAlignment { Default, Element }
    public enum TextTrimming { Default, EllipsisCharacter }
    public enum UIElementBorderStyle { Default, None, Solid, Dotted }
    public enum HeaderStyle { Default, WindowsXPCommand }

    /// <summary>Look of a grid part; null/Empty/Default values take the look of the part below.</summary>
    public abstract class AppearanceBase
    {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color BackColorDisabled { get; set; }
        public Color BackColorDisabled2 { get; set; }
        public GradientStyle BackGradientStyle { get; set; }
        public GradientAlignment BackGradientAlignment { get; set; }
        public Color BorderColor { get; set; }
        public Color ForeColor { get; set; }
        public Color ForeColorDisabled { get; set; }
        public FontData FontData { get; private set; } = new FontData();
        public object Image { get; set; }
        public HAlign ImageHAlign { get; set; }
        public VAlign ImageVAlign { get; set; }
        public HAlign TextHAlign { get; set; }
        public VAlign TextVAlign { get; set; }
        public TextTrimming TextTrimming { get; set; }

        public string TextHAlignAsString
        {
            get { return TextHAlign.ToString(); }
            set { TextHAlign = (HAlign)Enum.Parse(typeof(HAlign), value, true); }
        }

        /// <summary>Sets every property back to unset, so the look below shows again.</summary>
        public void Reset()
        {
            BackColor = BackColor2 = BackColorDisabled = BackColorDisabled2 = BorderColor = ForeColor = ForeColorDisabled = Color.Empty;
            BackGradientStyle = GradientStyle.Default;
            BackGradientAlignment = GradientAlignment.Default;
            FontData = new FontData();
            Image = null;
            ImageHAlign = TextHAlign = HAlign.Default;
            ImageVAlign = TextVAlign = VAlign.Default;
            TextTrimming = TextTrimming.Default;
        }
    }

    /// <summary>Hit test of a grid: ElementFromPoint(p).GetContext(typeof(UltraGridColumn/UltraGridRow/UltraGridCell)).</summary>
    public class UIElement
    {
        private readonly UltraWinGrid.UltraGrid m_grid;
        private readonly Point m_point;

        internal UIElement(UltraWinGrid.UltraGrid grid, Point point)
        {
            m_grid = grid;
            m_point = point;
        }

        public UIElement ElementFromPoint(Point point)
        {
            return new UIElement(m_grid, point);
        }

        public object GetContext(Type type)
        {
            return m_grid.ContextFromPoint(m_point, type);
        }
    }

    public class Appearance : AppearanceBase
    {
    }

    public class FontData
    {
        public DefaultableBoolean Bold { get; set; }
        public DefaultableBoolean Italic { get; set; }
        public string Name { get; set; }
        public float SizeInPoints { get; set; }

        private Font m_from;
        private Font m_made;
        private string m_madeOf;

        /// <summary>The font that these settings make of the given font (kept, as cells ask for it on every paint).</summary>
        internal Font Apply(Font font)
        {
            if (Bold == DefaultableBoolean.Default && Italic == DefaultableBoolean.Default && string.IsNullOrEmpty(Name) && SizeInPoints <= 0)
                return font;
            FontStyle style = font.Style;
            if (Bold != DefaultableBoolean.Default)
                style = Bold == DefaultableBoolean.True ? style | FontStyle.Bold : style & ~FontStyle.Bold;
            if (Italic != DefaultableBoolean.Default)
                style = Italic == DefaultableBoolean.True ? style | FontStyle.Italic : style & ~FontStyle.Italic;
            string name = string.IsNullOrEmpty(Name) ? font.FontFamily.Name : Name;
            float size = SizeInPoints > 0 ? SizeInPoints : font.SizeInPoints;
            string madeOf = name + "|" + size + "|" + style;
            if (m_made == null || m_from != font || m_madeOf != madeOf)
            {
                m_from = font;
                m_madeOf = madeOf;
                m_made = new Font(name, size, style);
            }
            return m_made;
        }
    }

    /// <summary>Choices of a grid column: the data value and the text shown for it.</summary>
    public class ValueList
    {
        internal ValueList(string key)
        {
            Key = key;
        }
        internal string Key { get; }
        public ValueListItemsCollection ValueListItems { get; } = new ValueListItemsCollection();
    }

    public class ValueListItem
    {
        public object DataValue { get; set; }
        public string DisplayText { get; set; }
    }

    public class ValueListItemsCollection : List<ValueListItem>
    {
        public ValueListItem Add(object dataValue)
        {
            return Add(dataValue, Convert.ToString(dataValue));
        }
        public ValueListItem Add(object dataValue, string displayText)
        {
            ValueListItem item = new ValueListItem { DataValue = dataValue, DisplayText = displayText };
            base.Add(item);
            return item;
        }
    }

    public class ValueListsCollection : List<ValueList>
    {
        public ValueList this[string key]
        {
            // A key that is not in the list gives null in this stub, whereas the Infragistics
            // keyed collections throw for an unknown key.
            get { return Find(v => v.Key == key); }
        }
        public ValueList Add(string key)
        {
            if (Exists(key))
                throw new ArgumentException("Key already exists: " + key);
            ValueList list = new ValueList(key);
            Add(list);
            return list;
        }
        public bool Exists(string key)
        {
            return this[key] != null;
        }
    }
}
