/*
 * Lazily loads display, layout and machine-identity settings, caching each one in a nullable or
 * array field the first time its getter runs. Most getters follow one pattern: if the cache is
 * unset, fetch a string by key through GetSettingFromDatabase, parse it, and fall back to a fixed
 * or GlobalVars default when the string is empty. Several values are derived from others rather
 * than stored, such as the HTML colour strings, the dark-mode check and the twelve-unit column
 * counts built on LayoutWorkSpace. The form, grid and action-text fonts share one family field,
 * each filled from the same FontFamily key or the same GlobalVars default. A few setters override
 * cached values, and only LastFullTransfer writes back to the database.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Net.NetworkInformation;

namespace privitix.classes
{    
    public partial class Settings
    {        
        // General Design
        //----------------------------
        public Color BackColor
        { 
            // The first read decides the colour. While TrainingModeIsActive is true, the database
            // is not consulted and DarkOrchid is cached. Because the result stays cached, changing
            // the training flag later does not change the colour this instance returns.
            get
            {
                if (m_backcolor == null)
                {
                    if (TrainingModeIsActive == true)
                    {
                        m_backcolor = Color.DarkOrchid;
                    }
                    else
                    {                        
                        string tmpstr = GetSettingFromDatabase("BackColor");
                        if (tmpstr != string.Empty)
                        {
                            // ColorTranslator.FromHtml accepts forms such as "#RRGGBB" or a colour
                            // name. A string it cannot parse throws out of the getter and leaves
                            // the cache null, so the next read tries again.
                            m_backcolor = ColorTranslator.FromHtml(tmpstr);
                        }
                        else
                        {
                            m_backcolor = GlobalVars.BackColor;
                        }
                    }
                }
                return (Color)m_backcolor;
            }
        }
        public bool IsDarkMode
        {
            get
            {
                // Only the red channel is tested. The training colour DarkOrchid has red 153, so
                // it counts as light even though its green is 50, while a pure blue background
                // (red 0) counts as dark.
                return BackColor.R < 128; // Heuristisch: dunkler Hintergrund
            }
        }
        public Color GridRowColor
        {
            get
            {
                if (m_gridrowcolor == null)
                {
                    string tmpstr = GetSettingFromDatabase("GridRowColor");
                    if (tmpstr != string.Empty)
                    {
                        m_gridrowcolor = ColorTranslator.FromHtml(tmpstr);
                    }
                    else
                    {
                        // Without stored values, the row and alternate-row colours both fall back
                        // to the same GlobalVars.BackColor, so alternate rows look the same until
                        // one of the two keys is set.
                        m_gridrowcolor = GlobalVars.BackColor;
                    }
                }
                return (Color)m_gridrowcolor;
            }
        }

        public Color GridAlternateRowColor
        {
            get
            {
                if (m_gridalternaterowcolor == null)
                {
                    string tmpstr = GetSettingFromDatabase("GridAlternateRowColor");
                    if (tmpstr != string.Empty)
                    {
                        m_gridalternaterowcolor = ColorTranslator.FromHtml(tmpstr);
                    }
                    else
                    {
                        m_gridalternaterowcolor = GlobalVars.BackColor;
                    }
                }
                return (Color)m_gridalternaterowcolor;
            }
        }

        public Color GridActiveRowColor
        {
            get
            {
                if (m_gridactiverowcolor == null)
                {
                    string tmpstr = GetSettingFromDatabase("GridActiveRowColor");
                    if (tmpstr != string.Empty)
                    {
                        m_gridactiverowcolor = ColorTranslator.FromHtml(tmpstr);
                    }
                    else
                    {
                        // Unlike the other grid colours, the active row falls back to a fixed
                        // LightBlue rather than a GlobalVars value.
                        m_gridactiverowcolor = Color.LightBlue;
                    }
                }
                return (Color)m_gridactiverowcolor;
            }
        }

        public Color GridForeColor
        {
            get
            {
                if (m_gridforecolor == null)
                {
                    string tmpstr = GetSettingFromDatabase("GridForeColor");
                    if (tmpstr != string.Empty)
                    {
                        m_gridforecolor = ColorTranslator.FromHtml(tmpstr);
                    }
                    else
                    {
                        m_gridforecolor = GlobalVars.DefaultForeColor;
                    }
                }
                return (Color)m_gridforecolor;
            }
        }

        public int GridRowHeight
        {
            get
            {
                if (m_gridrowheight == null)
                {
                    string tmpstr = GetSettingFromDatabase("GridRowHeight");
                    if (tmpstr != string.Empty)
                    {
                        // Convert.ToInt32 throws on a non-numeric or out-of-range stored string.
                        // The exception leaves the cache null, so each later read queries and
                        // fails again; the same holds for the other integer settings below.
                        m_gridrowheight = Convert.ToInt32(tmpstr);
                    }
                    else
                    {
                        // A row height of 30 is used when no value is stored.
                        m_gridrowheight = 30;
                    }
                }
                return (int)m_gridrowheight;
            }
        }
        public bool ShowButtonMessages
        {
            get
            {
                if (m_showbuttonmessages == null)
                {
                    // Only the exact, lowercase string "true" enables the button; "True", "1" or
                    // an empty value all give false, and a false result is cached just like a true
                    // one.
                    if (GetSettingFromDatabase("ShowButtonMessages") == "true")
                    {
                        m_showbuttonmessages = true;
                    }
                    else
                    {
                        m_showbuttonmessages = false;
                    }
                }
                return (bool)m_showbuttonmessages;
            }
        }
        public bool ShowButtonCustomers
        {
            get
            {
                if (m_showbuttoncustomers == null)
                {
                    if (GetSettingFromDatabase("ShowButtonCustomers") == "true")
                    {
                        m_showbuttoncustomers = true;
                    }
                    else
                    {
                        m_showbuttoncustomers = false;
                    }
                }
                return (bool)m_showbuttoncustomers;
            }
        }
        public bool ShowButtonRequest
        {
            get
            {
                if (m_showbuttonrequest == null)
                {
                    if (GetSettingFromDatabase("ShowButtonRequest") == "true")
                    {
                        m_showbuttonrequest = true;
                    }
                    else
                    {
                        m_showbuttonrequest = false;
                    }
                }
                return (bool)m_showbuttonrequest;
            }
        }
        
        /// <summary>
        /// The same exact-"true" rule as the button flags above applies here.
        /// </summary>
        public bool CancelButtonAlwaysVisible
        {
            get
            {
                if (m_cancelButtonAlwaysVisible == null)
                {
                    if (GetSettingFromDatabase("CancelButtonAlwaysVisible") == "true")
                    {
                        m_cancelButtonAlwaysVisible = true;
                    }
                    else
                    {
                        m_cancelButtonAlwaysVisible = false;
                    }
                }
                return (bool)m_cancelButtonAlwaysVisible;
            }
        }
        public bool TouchCounter
        {
            get
            {
                if (m_touchCounter == null)
                {
                    if (GetSettingFromDatabase("TouchCounter") == "true")
                    {
                        m_touchCounter = true;
                    }
                    else
                    {
                        m_touchCounter = false;
                    }
                }
                return (bool)m_touchCounter;
            }
        }
        public Font ButtonFont
        {
            get
            {
                // The cache is keyed on the family field alone. Size and style are filled in the
                // same pass, so once the family is set, all three parts are available for the
                // casts on return.
                if (m_buttonfontfamily == null)
                {
                    string tmpstr = GetSettingFromDatabase("ButtonFontFamily");
                    if ((tmpstr != string.Empty) && (Utils.FontExists(tmpstr)))
                    {
                        m_buttonfontfamily = new FontFamily(tmpstr);
                        // The size and style keys are read only when a usable family was found. If
                        // the family is missing or rejected by Utils.FontExists, any stored size
                        // and style are ignored, and all three parts come from GlobalVars.
                        tmpstr = GetSettingFromDatabase("ButtonFontSize");
                        if (tmpstr != string.Empty)
                        {
                            m_buttonfontsize = Convert.ToSingle(tmpstr);
                        }
                        else
                        {
                            m_buttonfontsize = GlobalVars.DefaultFontSize;
                        }
                        tmpstr = GetSettingFromDatabase("ButtonFontStyle");
                        // An empty style counts as Bold, so only a stored value other than "Bold",
                        // such as "Regular", makes the button font regular.
                        if ((tmpstr == string.Empty) || (tmpstr == "Bold"))
                        {
                            m_buttonfontstyle = FontStyle.Bold;
                        }
                        else
                        {
                            m_buttonfontstyle = FontStyle.Regular;
                        }
                    }
                    else
                    {
                        m_buttonfontfamily = new FontFamily(GlobalVars.DefaultFontFamily);
                        m_buttonfontsize = GlobalVars.DefaultFontSize;
                        if (GlobalVars.DefaultButtonFontStyle == "Bold")
                        {
                            m_buttonfontstyle = FontStyle.Bold;
                        }
                        else
                        {
                            m_buttonfontstyle = FontStyle.Regular;
                        }
                    }
                }
                // A new Font is built on every read from the cached parts, so the database lookup
                // happens only once. Font holds a GDI+ handle and is disposable, so each caller
                // owns the instance it receives.
                return new Font(m_buttonfontfamily, (float)m_buttonfontsize, (FontStyle)m_buttonfontstyle);
            }
        }

        public Color ButtonForeColor
        {
            get
            {
                if (m_buttonforecolor == null)
                {
                    string tmpstr = GetSettingFromDatabase("ButtonForeColor");
                    if (tmpstr != string.Empty)
                    {
                        m_buttonforecolor = ColorTranslator.FromHtml(tmpstr);
                    }
                    else
                    {
                        m_buttonforecolor = GlobalVars.ButtonForeColor;
                    }
                }
                return (Color)m_buttonforecolor;
            }
        }
        public string HTMLBackColor
        {
            get
            {
                // ToHtml returns the name for named colours, so a BackColor that came from a
                // colour name or a named GlobalVars value yields text such as "DarkOrchid". One
                // parsed from "#RRGGBB" yields the hex form.
                return ColorTranslator.ToHtml(this.BackColor);
            }
        }
        public string HTMLButtonBackColor
        {
            get
            {
                return ColorTranslator.ToHtml(this.ButtonBackColor);
            }
        }
        public string HTMLButtonCancelColor
        {
            get
            {
                // The cancel colour is fixed; no database key is read for it.
                return ColorTranslator.ToHtml(Color.DarkRed);
            }
        }
        public Color ButtonBackColor
        {
            get
            {
                if (m_buttonbackcolor == null)
                {
                    string tmpstr = GetSettingFromDatabase("ButtonBackColor");
                    if (tmpstr != string.Empty)
                    {
                        m_buttonbackcolor = ColorTranslator.FromHtml(tmpstr);
                    }
                    else
                    {
                        m_buttonbackcolor = GlobalVars.ButtonBackColor;
                    }
                }
                return (Color)m_buttonbackcolor;
            }
        }
        public Color ButtonImportantBackColor
        {
            get
            {
                if (m_buttonimportantbackcolor == null)
                {
                    string tmpstr = GetSettingFromDatabase("ButtonImportantBackColor");
                    if (tmpstr != string.Empty)
                    {
                        m_buttonimportantbackcolor = ColorTranslator.FromHtml(tmpstr);
                    }
                    else
                    {
                        // When unset, the important button colour falls back to
                        // GlobalVars.ButtonBackColor, not to the ButtonBackColor property. A
                        // stored ButtonBackColor therefore does not carry over to important
                        // buttons.
                        m_buttonimportantbackcolor = GlobalVars.ButtonBackColor;
                    }
                }
                return (Color)m_buttonimportantbackcolor;
            }            
        }
        public string HTMLButtonImportantBackColor
        {
            get
            {
                return ColorTranslator.ToHtml(this.ButtonImportantBackColor);
            }
        }
        public Color ButtonClickColor
        {
            get
            {
                if (m_buttonclickcolor == null)
                {
                    string tmpstr = GetSettingFromDatabase("ButtonClickColor");
                    if (tmpstr != string.Empty)
                    {
                        m_buttonclickcolor = ColorTranslator.FromHtml(tmpstr);
                    }
                    else
                    {
                        // This falls back through the ButtonBackColor property, so a stored
                        // ButtonBackColor is used here, and that property's own lookup runs first
                        // if it is not yet cached.
                        m_buttonclickcolor = ButtonBackColor;
                    }
                }
                return (Color)m_buttonclickcolor;
            }
        }
        public string TableButtonDesc
        {
            get
            {
                if (m_tableButtonDesc == null)
                {
                    string tmpstr = GetSettingFromDatabase("TableButtonDesc");
                    // IsNullOrEmpty also covers a null result from the lookup, whereas the colour
                    // getters compare only against the empty string.
                    if (string.IsNullOrEmpty(tmpstr))
                    {
                        m_tableButtonDesc = "Tisch";
                    } else
                    {
                        m_tableButtonDesc = tmpstr;
                    }                    
                }
                return m_tableButtonDesc;
            }
        }
        public string OpenTableButtonDesc
        {
            get
            {
                if (m_openTableButtonDesc == null)
                {
                    string tmpstr = GetSettingFromDatabase("OpenTableButtonDesc");
                    if (string.IsNullOrEmpty(tmpstr))
                    {
                        m_openTableButtonDesc = "offen";
                    }
                    else
                    {
                        m_openTableButtonDesc = tmpstr;
                    }
                }
                return m_openTableButtonDesc;
            }
        }
        public bool ShowSaleOnOpenTableButton
        {
            get
            {
                if (m_showSaleOnOpenTableButton == null)
                {
                    string tmpstr = GetSettingFromDatabase("ShowSaleOnOpenTableButton");
                    // Any stored value other than empty or the exact "false" turns this on. This
                    // is the reverse of the button flags, which need an exact "true".
                    if (string.IsNullOrEmpty(tmpstr) || tmpstr == "false")
                    {
                        m_showSaleOnOpenTableButton = false;
                    }
                    else
                    {
                        m_showSaleOnOpenTableButton = true;
                    }
                }
                return (bool)m_showSaleOnOpenTableButton;
            }
        }
        public string FilterButtons
        {
            get
            {
                if(m_filterButtons == null)
                {
                    // The raw string is cached as returned. An empty string is not null, so it is
                    // cached too and not read again.
                    m_filterButtons = GetSettingFromDatabase("FilterButtons");
                }
                return m_filterButtons;
            }
        }
        public short FilterColumns
        {
            get
            {
                if (m_filterColumns == null)
                {
                    string tmpstr = GetSettingFromDatabase("FilterColumns");
                    if (string.IsNullOrEmpty(tmpstr))
                    {
                        m_filterColumns = 3;
                    }
                    else
                    {
                        // Convert.ToInt16 accepts only values from -32768 to 32767. A larger
                        // number throws OverflowException and leaves the cache unset.
                        m_filterColumns = Convert.ToInt16(tmpstr);
                    }
                }
                return (short)m_filterColumns;
            }
        }
        public bool ShowFilterButtons
        {
            get
            {
                // This is derived on each read from FilterButtons: any non-empty value, even a
                // single space, shows the filter buttons.
                return !string.IsNullOrEmpty(FilterButtons);
            }
        }

        public Color DefaultForeColor
        {
            get
            {
                if (m_forecolor == null)
                {
                    string tmpstr = GetSettingFromDatabase("DefaultForeColor");
                    if (tmpstr != string.Empty)
                    {
                        m_forecolor = ColorTranslator.FromHtml(tmpstr);
                    }
                    else
                    {
                        m_forecolor = GlobalVars.DefaultForeColor;
                    }
                }
                return (Color)m_forecolor;
            }
        }
        public Font DefaultFormFont
        {
            get
            {
                // All three cached parts are checked because the grid and action-text getters also
                // set the family field. Checking the family alone could skip this load and leave a
                // null size or style, and the casts on return would then throw.
                if ((m_formfontfamily == null) || (m_formfontsize == null) || (m_formfontstyle == null))
                {
                    string tmpstr = GetSettingFromDatabase("FontFamily");
                    if ((tmpstr != string.Empty) && (Utils.FontExists(tmpstr)))
                    {
                        m_formfontfamily = new FontFamily(tmpstr);
                        tmpstr = GetSettingFromDatabase("FontSize");
                        if (tmpstr != string.Empty)
                        {
                            m_formfontsize = Convert.ToSingle(tmpstr);
                        }
                        else
                        {
                            m_formfontsize = GlobalVars.DefaultFontSize;
                        }
                        tmpstr = GetSettingFromDatabase("FontStyle");
                        // As with the button font, an empty FontStyle value gives Bold.
                        if ((tmpstr == string.Empty) || (tmpstr == "Bold"))
                        {
                            m_formfontstyle = FontStyle.Bold;
                        }
                        else
                        {
                            m_formfontstyle = FontStyle.Regular;
                        }
                    }
                    else
                    {
                        m_formfontfamily = new FontFamily(GlobalVars.DefaultFontFamily);
                        m_formfontsize = GlobalVars.DefaultFontSize;
                        // The fallback style comes from GlobalVars.DefaultFontStyle, not the
                        // DefaultButtonFontStyle that the button font uses.
                        if (GlobalVars.DefaultFontStyle == "Bold")
                        {
                            m_formfontstyle = FontStyle.Bold;
                        }
                        else
                        {
                            m_formfontstyle = FontStyle.Regular;
                        }
                    }
                }
                return new Font(m_formfontfamily, (float)m_formfontsize, (FontStyle)m_formfontstyle);
            }
        }
        public Font DefaultBigFormFont
        {
            get
            {
                // Only the big size is cached here. The family is taken from DefaultFormFont on
                // every read, which builds a whole Font just to take its family, and the style is
                // always Bold.
                if (m_bigformfontsize == null)
                {
                    string tmpstr = GetSettingFromDatabase("BigFontSize");
                    if (tmpstr != string.Empty)
                    {
                        m_bigformfontsize = Convert.ToSingle(tmpstr);
                    }
                    else
                    {
                        m_bigformfontsize = GlobalVars.DefaultBigFontSize;
                    }                    
                }
                return new Font(DefaultFormFont.FontFamily, (float)m_bigformfontsize, FontStyle.Bold);
            }
        }
        public Font DefaultGridFont
        {
            get
            {
                if (m_gridfontsize == null)
                {
                    // This writes to the shared form-font family field. The grid, action and form
                    // getters all set the family, and the form-font getter still loads its own
                    // size and style if they are not yet set.
                    string tmpstr = GetSettingFromDatabase("FontFamily");
                    if ((tmpstr != string.Empty) && (Utils.FontExists(tmpstr)))
                    {
                        m_formfontfamily = new FontFamily(tmpstr);
                        tmpstr = GetSettingFromDatabase("GridFontSize");
                        if (tmpstr != string.Empty)
                        {
                            m_gridfontsize = Convert.ToSingle(tmpstr);
                        }
                        else
                        {
                            m_gridfontsize = GlobalVars.DefaultFontSize;
                        }
                        tmpstr = GetSettingFromDatabase("GridFontStyle");
                        // Unlike the form and button fonts, an empty GridFontStyle gives Regular;
                        // only the exact "Bold" gives a bold grid font.
                        if (tmpstr == "Bold")
                        {
                            m_gridfontstyle = FontStyle.Bold;
                        }
                        else
                        {
                            m_gridfontstyle = FontStyle.Regular;
                        }
                    }
                    else
                    {
                        m_formfontfamily = new FontFamily(GlobalVars.DefaultFontFamily);
                        m_gridfontsize = GlobalVars.DefaultFontSize;
                        // The fallback style follows DefaultFontStyle, the same GlobalVars value
                        // the form font uses.
                        if (GlobalVars.DefaultFontStyle == "Bold")
                        {
                            m_gridfontstyle = FontStyle.Bold;
                        }
                        else
                        {
                            m_gridfontstyle = FontStyle.Regular;
                        }
                    }
                }
                // Each read returns a new Font. The family is the shared field, which the form or
                // action-text getter may have set since, always from the same FontFamily key or
                // GlobalVars default.
                return new Font(m_formfontfamily, (float)m_gridfontsize, (FontStyle)m_gridfontstyle);
            }
        }
        public Font ActionTextFont //Diese Schrift wird bei Checkboxen und Radiogroup verwendet; als Defaultwert eigentlich DefaultFormFont aber oft sind hier kleinere Schriften nötig
        {
            get
            {
                // Only the size is looked up here. There is no style key, and the returned font is
                // always Regular.
                if (m_actionfontsize == null)
                {
                    string tmpstr = GetSettingFromDatabase("FontFamily");
                    if ((tmpstr != string.Empty) && (Utils.FontExists(tmpstr)))
                    {
                        m_formfontfamily = new FontFamily(tmpstr);
                        tmpstr = GetSettingFromDatabase("ActionTextFontSize");
                        if (tmpstr != string.Empty)
                        {
                            m_actionfontsize = Convert.ToSingle(tmpstr);
                        }
                        else
                        {
                            m_actionfontsize = GlobalVars.DefaultFontSize;
                        }                        
                    }
                    else
                    {
                        m_formfontfamily = new FontFamily(GlobalVars.DefaultFontFamily);
                        m_actionfontsize = GlobalVars.DefaultFontSize;                        
                    }                    
                }
                return new Font(m_formfontfamily, (float)m_actionfontsize, FontStyle.Regular);
            }
        }

        public int ButtonGap
        {
            get
            {
                if (m_buttongap == null)
                {
                    string tmpstr = GetSettingFromDatabase("ButtonGap");
                    if (tmpstr != string.Empty)
                    {
                        m_buttongap = Convert.ToInt32(tmpstr);
                    }
                    else
                    {
                        m_buttongap = 2; // 2 px
                    }
                }
                return (int)m_buttongap;
            }
            // The setter replaces only the cached value. Nothing is written to the database, and
            // the stored ButtonGap is not read again while the field is set.
            set
            {
                m_buttongap = value;
            }
        }
        public int BillingButtonCols
        {
            get
            {
                if (m_billingButtonCols == null)
                {
                    string tmpstr = GetSettingFromDatabase("BillingButtonCols");
                    if (tmpstr != string.Empty)
                    {
                        m_billingButtonCols = Convert.ToInt32(tmpstr);
                    }
                    else
                    {
                        m_billingButtonCols = 2;
                    }
                }
                return (int)m_billingButtonCols;
            }
        }
        public int MinButtonWidth
        {
            get
            {
                if (m_minbuttonwidth == null)
                {
                    string tmpstr = GetSettingFromDatabase("MinButtonWidth");
                    if (tmpstr != string.Empty)
                    {
                        m_minbuttonwidth = Convert.ToInt32(tmpstr);
                    }
                    else
                    {
                        m_minbuttonwidth = 72;
                    }
                }
                return (int)m_minbuttonwidth;
            }
            // This is the same in-memory override as the ButtonGap setter.
            set
            {
                m_minbuttonwidth = value;
            }
        }
        public int MinButtonHeight
        {
            get
            {
                if (m_minbuttonheight == null)
                {
                    string tmpstr = GetSettingFromDatabase("MinButtonHeight");
                    if (tmpstr != string.Empty)
                    {
                        m_minbuttonheight = Convert.ToInt32(tmpstr);
                    }
                    else
                    {
                        m_minbuttonheight = 0; // 0 px = off
                    }
                }
                return (int)m_minbuttonheight;
            }
            // This is the same in-memory override as the ButtonGap setter; a value of 0 turns the
            // minimum height off.
            set
            {
                m_minbuttonheight = value;
            }
        }
        public int ButtonTriangle
        {
            get
            {
                if (m_buttontriangle == null)
                {
                    string tmpstr = GetSettingFromDatabase("ButtonTriangle");
                    if (tmpstr != string.Empty)
                    {
                        m_buttontriangle = Convert.ToInt32(tmpstr);
                    }
                    else
                    {
                        m_buttontriangle = 10; // 10%
                    }
                }
                return (int)m_buttontriangle;
            }
        }
        public int BuffetCategoryWidth
        {
            get
            {
                if (m_buffetcategorywidth == null)
                {
                    string tmpstr = GetSettingFromDatabase("BuffetCategoryWidth");
                    if (tmpstr != string.Empty)
                    {
                        m_buffetcategorywidth = Convert.ToInt32(tmpstr);
                    }
                    else
                    {
                        m_buffetcategorywidth = 150; // default value
                    }
                }
                return (int)m_buffetcategorywidth;
            }
        }

        public int BuffetCategoryDisplayType
        {
            get
            {
                if (m_buffetCategoryDisplayType == null)
                {
                    string tmpstr = GetSettingFromDatabase("BuffetCategoryDisplayType");
                    if (tmpstr != string.Empty)
                    {
                        m_buffetCategoryDisplayType = Convert.ToInt32(tmpstr);
                    }
                    else
                    {
                        m_buffetCategoryDisplayType = 2; // 0 =default Kategoriegröße, 1 komplett ausgeblendet, 2 geschmälert
                    }
                }
                return (int)m_buffetCategoryDisplayType;
            }
        }

        public bool CloseSubCategoryOnOrder
        {
            get
            {
                if (m_closeSubCategoryOnOrder == null)
                {
                    string tmpstr = GetSettingFromDatabase("CloseSubCategoryOnOrder");
                    // The string is lowercased before the compare, so "False" and "FALSE" also
                    // turn this off, while any other non-empty text, such as "yes", turns it on.
                    if (string.IsNullOrEmpty(tmpstr) || tmpstr.ToLower()=="false")
                    {
                        m_closeSubCategoryOnOrder = false;
                    }
                    else
                    {
                        m_closeSubCategoryOnOrder = true;
                    }
                }
                return (Boolean)m_closeSubCategoryOnOrder;
            }
        }

        public int SubCategoryMargin
        {
            get
            {
                if (m_subCategoryMargin == null)
                {
                    string tmpstr = GetSettingFromDatabase("SubCategoryMargin");
                    if (tmpstr != string.Empty)
                    {
                        m_subCategoryMargin = Convert.ToInt32(tmpstr);
                    }
                    else
                    {
                        m_subCategoryMargin = 2; // 2 px
                    }
                }
                return (int)m_subCategoryMargin;
            }
        }
        public int SubCategoryButtonSize
        {
            get
            {
                if (m_subCategoryButtonSize == null)
                {
                    string tmpstr = GetSettingFromDatabase("SubCategoryButtonSize");
                    if (tmpstr != string.Empty)
                    {
                        m_subCategoryButtonSize = Convert.ToInt32(tmpstr);
                    }
                    else
                    {
                        m_subCategoryButtonSize = 72;
                    }
                }
                return (int)m_subCategoryButtonSize;
            }
        }
        public int[] SellColumnWitdths
        {
            get
            {
                // The array counts as unloaded while its first entry is 0. A loaded list whose
                // first width is 0 is therefore read and parsed again on every call.
                if (m_sellcolumnwitdths[0] == 0)
                {
                    string tmpstr = GetSettingFromDatabase("SellColumnWitdths");
                    if (tmpstr == string.Empty)
                    {
                        m_sellcolumnwitdths = new int[3];
                        m_sellcolumnwitdths[0] = 15;
                        m_sellcolumnwitdths[1] = 70;
                        m_sellcolumnwitdths[2] = 15;
                    }
                    else
                    {
                        try
                        {
                            // The stored form is comma-separated integers, for example "20,60,20".
                            // Int32.Parse allows surrounding spaces, so "20, 60, 20" also parses.
                            m_sellcolumnwitdths = Array.ConvertAll<string, int>(tmpstr.Split(','), delegate (string s) { return Int32.Parse(s); });
                        }
                        catch
                        {
                            // Any parse failure, such as a non-numeric part or the empty part in
                            // "15,,70", falls back to the fixed 15/70/15 split.
                            m_sellcolumnwitdths = new int[3];
                            m_sellcolumnwitdths[0] = 15;
                            m_sellcolumnwitdths[1] = 70;
                            m_sellcolumnwitdths[2] = 15;
                        }
                        finally
                        {
                            // The finally block runs after either the parse or the fallback and
                            // rejects lists of the wrong length. For example, "30,70" gives two
                            // entries and is replaced by the defaults, and four entries are
                            // replaced the same way.
                            if (m_sellcolumnwitdths.Length != 3)
                            {
                                m_sellcolumnwitdths = new int[3];
                                m_sellcolumnwitdths[0] = 15;
                                m_sellcolumnwitdths[1] = 70;
                                m_sellcolumnwitdths[2] = 15;
                            }
                        }
                    }
                }
                return m_sellcolumnwitdths;
            }
        }
        public double[] LayoutWorkSpace//'Order','Categories','Calculator'
        {
            get
            {
                // As with the sell widths, a zero first entry marks this cache as unloaded.
                if (m_layoutworkspace[0] == 0)
                {
                    string tmpstr = GetSettingFromDatabase("LayoutWorkSpace");
                    if (tmpstr == string.Empty)
                    {
                        m_layoutworkspace = new double[3];
                        m_layoutworkspace[0] = 70; //text width
                        m_layoutworkspace[1] = 15; //categories width
                        m_layoutworkspace[2] = 15; //calc width
                    }
                    else
                    {                        
                        try
                        {
                            // Stored values are relative weights and need not sum to 100; they are
                            // rescaled to percentages. For "2,1,1" the sum is 4, giving 50 and 25,
                            // and the last entry is computed as 100 - 50 - 25 = 25, so the three
                            // add to 100 despite floating-point rounding.
                            m_layoutworkspace = Array.ConvertAll<string, double>(tmpstr.Split(','), delegate (string s) { return double.Parse(s); });
                            double sum = m_layoutworkspace.ToList().Sum();
                            // With fewer than three parsed values, writing entry [1] or [2]
                            // throws, and the catch restores the defaults. With more than three,
                            // the extra values still enter the sum, but the finally check then
                            // replaces the whole array with the defaults.
                            m_layoutworkspace[0] = (m_layoutworkspace[0] / sum) * 100;
                            m_layoutworkspace[1] = (m_layoutworkspace[1] / sum) * 100;
                            m_layoutworkspace[2] = 100 - m_layoutworkspace[0] - m_layoutworkspace[1];
                        }
                        catch
                        {
                            m_layoutworkspace = new double[3];
                            m_layoutworkspace[0] = 70;
                            m_layoutworkspace[1] = 15;
                            m_layoutworkspace[2] = 15;
                        }
                        finally
                        {
                            if (m_layoutworkspace.Length != 3)
                            {
                                m_layoutworkspace = new double[3];
                                m_layoutworkspace[0] = 70;
                                m_layoutworkspace[1] = 15;
                                m_layoutworkspace[2] = 15;
                            }
                        }
                    }
                }
                return m_layoutworkspace;
            }
        }
        public int CalculatorCols
        {
            get
            {
                // The workspace is mapped onto twelve units. With the default 15% calculator
                // share, 12 * 15 / 100 = 1.8 rounds to 2 columns. Math.Round without a mode rounds
                // halves to even, so a 12.5% share (1.5) gives 2 and a 37.5% share (4.5) gives 4.
                return (int)Math.Round(((double)(12 * LayoutWorkSpace[2]) / 100), 0);
            }
        }
        public int CategoryCols
        {
            get
            {
                return (int)Math.Round(((double)(12 * LayoutWorkSpace[1]) / 100), 0);
            }
        }
        public int ProductCols
        {
            get
            {
                // The product area takes whatever the other two leave, so the three counts sum to
                // 12. With the defaults that is 12 - 2 - 2 = 8.
                return 12 - CalculatorCols - CategoryCols;
            }
        }
        public string LayoutCalculatorPosition
        {
            get
            {
                if (m_layoutCalculatorPosition == null)
                {
                    // The raw lookup is stored first and replaced by "right" when it is null or
                    // empty, so this cache does not keep an empty value.
                    m_layoutCalculatorPosition = GetSettingFromDatabase("LayoutCalculatorPosition");
                    if (string.IsNullOrEmpty(m_layoutCalculatorPosition))
                    {
                        m_layoutCalculatorPosition = "right";
                    }
                }
                return m_layoutCalculatorPosition;
            }
        }
        public string LayoutCategoryPosition
        {
            get
            {
                if (m_layoutCategoryPosition == null)
                {
                    m_layoutCategoryPosition = GetSettingFromDatabase("LayoutCategoryPosition");
                    if (string.IsNullOrEmpty(m_layoutCategoryPosition))
                    {
                        m_layoutCategoryPosition = "right";
                    }
                }
                return m_layoutCategoryPosition;
            }
        }
        public int[] LayoutWorkSpaceSale //'Categoriesleft, Order, Categoriesright','Calculator top'
        {
            get
            {
                // The unloaded marker here is a zero at index 2, which holds 80 in the default
                // 10/0/80/10 split. Zeros in other slots, like the default 0 at index 1, do not
                // trigger a reload. Note that the database key is "LayoutSaleWorkSpace", which
                // differs in word order from the property name.
                if (m_layoutworkspacesale[2] == 0)
                {
                    string tmpstr = GetSettingFromDatabase("LayoutSaleWorkSpace");
                    if (tmpstr == string.Empty)
                    {
                        m_layoutworkspacesale = new int[4];
                        m_layoutworkspacesale[0] = 10;
                        m_layoutworkspacesale[1] = 0;
                        m_layoutworkspacesale[2] = 80;
                        m_layoutworkspacesale[3] = 10; //calc width
                    }
                    else
                    {
                        try
                        {
                            // Unlike LayoutWorkSpace, these values are kept as parsed and not
                            // rescaled, so "10,0,80,10" is used as written, and a list that does
                            // not sum to 100 stays that way.
                            m_layoutworkspacesale = Array.ConvertAll<string, int>(tmpstr.Split(','), delegate (string s) { return Int32.Parse(s); });
                        }
                        catch
                        {
                            m_layoutworkspacesale = new int[4];
                            m_layoutworkspacesale[0] = 10;
                            m_layoutworkspacesale[1] = 0;
                            m_layoutworkspacesale[2] = 80;
                            m_layoutworkspacesale[3] = 10; //calc width
                        }
                        finally
                        {
                            // Exactly four values are required. Three values such as "60,15,25"
                            // pass parsing but are replaced by the defaults here.
                            if (m_layoutworkspacesale.Length != 4)
                            {
                                m_layoutworkspacesale = new int[4];
                                m_layoutworkspacesale[0] = 10;
                                m_layoutworkspacesale[1] = 0;
                                m_layoutworkspacesale[2] = 80;
                                m_layoutworkspacesale[3] = 10; //calc width
                            }
                        }

                    }
                }
                return m_layoutworkspacesale;
            }
        }
        public int[] LayoutOrderWorkSpace //'Order','ImportantButtons','Numbers'
        {
            get
            {
                // A zero at index 2 marks this array as unloaded too. Values are used as parsed
                // without rescaling, only a list of exactly three entries is kept, and the
                // 60/15/25 split is the fallback.
                if (m_layoutorderworkspace[2] == 0)
                {
                    string tmpstr = GetSettingFromDatabase("LayoutOrderWorkSpace");
                    if (tmpstr == string.Empty)
                    {
                        m_layoutorderworkspace = new int[3];
                        m_layoutorderworkspace[0] = 60;
                        m_layoutorderworkspace[1] = 15;
                        m_layoutorderworkspace[2] = 25;
                    }
                    else
                    {
                        try
                        {
                            m_layoutorderworkspace = Array.ConvertAll<string, int>(tmpstr.Split(','), delegate (string s) { return Int32.Parse(s); });
                        }
                        catch
                        {
                            m_layoutorderworkspace = new int[3];
                            m_layoutorderworkspace[0] = 60;
                            m_layoutorderworkspace[1] = 15;
                            m_layoutorderworkspace[2] = 25;
                        }
                        finally
                        {
                            if (m_layoutorderworkspace.Length != 3)
                            {
                                m_layoutorderworkspace = new int[3];
                                m_layoutorderworkspace[0] = 60;
                                m_layoutorderworkspace[1] = 15;
                                m_layoutorderworkspace[2] = 25;
                            }
                        }

                    }
                }
                return m_layoutorderworkspace;
            }
        }
        // Technical
        //----------------------------
        public string MacAdress
        {
            get
            {
                if (m_macadress == null)
                {
                    // Adapters are checked in the order GetAllNetworkInterfaces returns them. The
                    // first one that is up, is not loopback and has an address string longer than
                    // five characters is used.
                    NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

                    for (int i = 0; i < adapters.Length; i++)
                    {
                        if ((adapters[i].OperationalStatus == OperationalStatus.Up) && (adapters[i].NetworkInterfaceType != NetworkInterfaceType.Loopback) && (adapters[i].GetPhysicalAddress().ToString().Length > 5))
                        {
                            // PhysicalAddress.ToString gives hex digits with no separators. The
                            // loop adds a dash after each of the first five byte pairs, so
                            // "001A2B3C4D5E" becomes "00-1A-2B-3C-4D-5E". The field starts as
                            // null, and concatenating null with a string yields just that string,
                            // so no prefix appears.
                            string tmpmac = adapters[i].GetPhysicalAddress().ToString();
                            for (int j = 0; j < 5; j++)
                            {
                                m_macadress = m_macadress + tmpmac.Substring(j * 2, 2) + "-";
                            }
                            m_macadress = m_macadress + tmpmac.Substring(10, 2);
                            break;
                        }
                    }
                }
                // If no adapter matches, the field stays null, null is returned, and the adapter
                // scan repeats on the next read.
                return m_macadress;
            }
        }
        public string ComputerName
        {
            get
            {
                if (m_computername == null)
                {
                    // The second argument passed is the machine name from SystemInformation. The
                    // result is cached, so a later change to the UserSettings value is not seen by
                    // this instance.
                    m_computername = UserSettings.Setting("ComputerName", SystemInformation.ComputerName.ToString());
                }
                return m_computername;
            }
        }
        public string HardWareID
        {
            get
            {
                if (m_hardwareid == null)
                {
                    // The same "ComputerName" key is read again, with the ComputerName property as
                    // the second argument, and prefixed with RestaurantId and a slash, giving for
                    // example "12/PC1" for restaurant 12.
                    m_hardwareid = UserSettings.Setting("ComputerName", this.ComputerName);
                    m_hardwareid = this.RestaurantId + "/" + m_hardwareid;
                }
                return m_hardwareid;
            }
            set
            {
                // Assigning a value replaces the composed ID, and assigning null makes the next
                // read compose it again.
                m_hardwareid = value;
            }
        }

        public string ServiceBusEndpoint
        {
            get
            {
                if (m_serviceBusEndPoint == null)
                {                    
                    // An empty result is cached like any other string and is not looked up again.
                    m_serviceBusEndPoint = GetSettingFromDatabase("ServiceBusEndpoint");
                }
                return m_serviceBusEndPoint;
            }
        }
        public DateTime? LastSettingUpdate
        {
            get
            {
                if (m_lastsettingupdate == null)
                {
                    // When the stored value is empty, nothing is cached and null is returned, so
                    // the lookup repeats on every read until a value is stored or assigned.
                    string tmpstr = GetSettingFromDatabase("LastUpdate");
                    if (tmpstr != string.Empty)
                    {
                        // Convert.ToDateTime parses with the current culture, and an unparsable
                        // string throws out of the getter.
                        m_lastsettingupdate = Convert.ToDateTime(tmpstr);
                    }
                }
                return m_lastsettingupdate;
            }
            set
            {
                m_lastsettingupdate = value;
            }
        }
        public DateTime LastFullTransfer
        {
            get
            {
                // The cache lasts only for the current day: a value whose date is before today is
                // read from the database again. The fixed early fallback date is itself before
                // today, so with nothing stored, the database is queried on every read.
                if ((m_lastfulltransfer == null) || (((DateTime)m_lastfulltransfer).Date < DateTime.Today))
                {
                    // This passes the same "-" extra argument as the setter's write.
                    string tmpstr = GetSettingFromDatabase("LastFullTransfer", "-");
                    if (tmpstr != string.Empty)
                    {
                        m_lastfulltransfer = Convert.ToDateTime(tmpstr);
                    }
                    else
                    {
                        m_lastfulltransfer = new DateTime(2000, 1, 1);
                    }
                }
                return (DateTime)m_lastfulltransfer;
            }
            set
            {
                m_lastfulltransfer = value;
                // The value is cached and written at once in the "yyyy-MM-dd HH:mm:ss" form, which
                // Convert.ToDateTime reads back. Fractional seconds are dropped in that string, so
                // a value re-read on a later day has whole seconds only.
                UpdateSettingInDatabase("LastFullTransfer", ((DateTime)m_lastfulltransfer).ToString("yyyy-MM-dd HH:mm:ss"), "-");
            }
        }
    }
}
