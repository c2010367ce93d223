/*
 * Holds one price-list entry that is filled column by column from a database row and exchanged as
 * JSON, with several properties renamed and the printer and production fields kept out. Most
 * properties only wrap a private field, but a few compute their value on each read: the gross
 * price from the net price and tax, and the smaller unit and its name from the unit. The row
 * constructor turns integer flags into booleans and nullable columns into null, then builds the
 * keypad search key last from the description, EAN and PLU already set. The number of decimal
 * places is read from the global settings on every gross-price read, while the search settings
 * count only at the moment the key is built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using privitix.classes;
using privitix.classes.entity;
using Newtonsoft.Json;

namespace privitix.classes.entity
{
    /// <summary>
    /// A price-list entry as loaded from the database and sent as JSON; prices are stored net and
    /// gross is derived from Tax.
    /// </summary>
    public class PriceListItem
    {
        private int _id;
        private string _description;
        private string _printDescription;
        private int _plu;
        /// <summary>
        /// Only the net price is stored; NetPrice and the read-only Price both return this field,
        /// and gross is never kept.
        /// </summary>
        private decimal _netPrice;
        private int _idMenue;

        private bool _supporting;

        /// <summary>
        /// A percentage, so 19 means 19 %; GrossPrice divides it by 100.
        /// </summary>
        private decimal _tax;
        private int _idBuffetCategory;
        private decimal _addSupport;
        private string _sellType; //artikeltyp
        /// <summary>
        /// Exposed as Position and in JSON as "position"; null when the SortCode column is DBNull.
        /// </summary>
        private int? _sortCode;
        private string _printers;

        private string _backColor;
        private int _columns;
        private int _rows;
        private string _productionInfo;
        /// <summary>
        /// Null until ProductionInfo is given a non-empty value, and rebuilt only from the
        /// ProductionInfo setter.
        /// </summary>
        private List<string> _productionInfoQuery;
        private int? _defaultCourseNr; //Zwangszuordnung eines Menüs zu einem gang
        private string _smsShortKey;
        private int _minSideDish; //min Nummer der Beilagen pro item
        private int _maxSideDish; //max Nummer der Beilagen pro item
        private int? _favoritePosition;
        private string _ean;
        private string _dispensingSystemCode;
        private string _buffetCategorySorter;
        private string _aggregationDesc;
        private bool _permitEnterText;
        private bool _permitEnterPrice;
        private bool _showOnTill;
        private bool _enterWeight;
        private string _unit;
        private decimal _amountPerUnit;
        private int _additionCount;
        private string _productJson;
        private bool _useAreaPrinter;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string PrintDescription
        {
            get { return _printDescription; }
            set { _printDescription = value; }
        }


        /// <summary>
        /// Serialized under the JSON name "categoryid" instead of the property name.
        /// </summary>
        [JsonProperty("categoryid")]
        public int ID_BuffetCategory
        {
            get { return _idBuffetCategory; }
            set { _idBuffetCategory = value; }
        }
        /// <summary>
        /// Serialized under the JSON name "productId".
        /// </summary>
        [JsonProperty("productId")]
        public int ID_Menue
        {
            get { return _idMenue; }
            set { _idMenue = value; }
        }

        [JsonProperty("plu")]
        public int PLU
        {
            get { return _plu; }
            set { _plu = value; }
        }

        /// <summary>
        /// Returns the net price, the same as NetPrice, so a caller wanting the customer price has
        /// to use GrossPrice.
        /// </summary>
        [Obsolete]
        public decimal Price
        {
            get { return _netPrice; }
        }
        public decimal NetPrice
        {
            get { return _netPrice; }
            set { _netPrice = value; }
        }

        public decimal GrossPrice
        {
            // Recomputed on every read, so a change to NetPrice, Tax or the decimal-places setting
            // shows at once. Math.Round on a decimal rounds a midpoint to the even digit, so a raw
            // 2.345 at two places gives 2.34.
            get
            {
                // Tax is a percentage: net 10.00 at 19 gives 11.90, rounded to the configured
                // number of decimal places.
                return Math.Round(_netPrice * (1 + _tax / 100), GlobalVars.Setting.DecimalPlaces);
            }
        }

        public decimal Tax
        {
            get { return _tax; }
            set { _tax = value; }
        }

        public string SellType
        {
            get { return _sellType; }
            set { _sellType = value; }
        }

        public bool Supporting
        {
            get { return _supporting; }
            set { _supporting = value; }
        }

        public decimal AddSupport
        {
            get { return _addSupport; }
            set { _addSupport = value; }
        }

        public int AdditionCount
        {
            get { return _additionCount; }
            set { _additionCount = value; }
        }

        public decimal AmountPerUnit
        {
            get { return _amountPerUnit; }
            set { _amountPerUnit = value; }
        }

        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        /// <summary>
        /// Maps a unit to its smaller unit for weight entry, case-insensitively; unknown units are
        /// returned unchanged.
        /// </summary>
        public string SmallUnit
        {
            get
            {
                if (_unit == null)
                {
                    return null;
                }
                switch (_unit.ToLower())
                {
                    case "kg": return "g";
                    case "l": return "ml";
                    case "m": return "mm";
                    case "g": return "mg";
                    default: return _unit;
                }
            }
        }

        /// <summary>
        /// Same mapping as SmallUnit but with the German display name.
        /// </summary>
        public string SmallUnitDescription
        {
            get
            {
                if (_unit == null)
                {
                    return null;
                }
                switch (_unit.ToLower())
                {
                    case "kg": return "Gramm";
                    case "l": return "Milliliter";
                    case "m": return "Millimeter";
                    case "g": return "Milligramm";
                    default: return _unit;
                }
            }
        }

        public bool EnterWeight
        {
            get { return _enterWeight; }
            set { _enterWeight = value; }
        }

        public bool ShowOnTill
        {
            get { return _showOnTill; }
            set { _showOnTill = value; }
        }

        public bool PermitEnterPrice
        {
            get { return _permitEnterPrice; }
            set { _permitEnterPrice = value; }
        }

        public bool PermitEnterText
        {
            get { return _permitEnterText; }
            set { _permitEnterText = value; }
        }

        public string AggregationDesc
        {
            get { return _aggregationDesc; }
            set { _aggregationDesc = value; }
        }

        public string BuffetCategorySorter
        {
            get { return _buffetCategorySorter; }
            set { _buffetCategorySorter = value; }
        }

        public string DispensingSystemCode
        {
            get { return _dispensingSystemCode; }
            set { _dispensingSystemCode = value; }
        }

        [JsonProperty("ean")]
        public string EAN
        {
            get { return _ean; }
            set { _ean = value; }
        }

        public int? FavoritePosition
        {
            get { return _favoritePosition; }
            set { _favoritePosition = value; }
        }

        public int MaxSideDish
        {
            get { return _maxSideDish; }
            set { _maxSideDish = value; }
        }

        public int MinSideDish
        {
            get { return _minSideDish; }
            set { _minSideDish = value; }
        }

        public string SMSShortKey
        {
            get { return _smsShortKey; }
            set { _smsShortKey = value; }
        }

        [JsonIgnore]
        public string ProductionInfo
        {
            get { return _productionInfo; }
            set
            {
                // Commas are treated as separators like semicolons, so "a,b;c" splits into three
                // entries. A null value throws here.
                _productionInfo = value.Replace(",", ";");
                // On empty input the previous query list is kept, not cleared.
                if (!string.IsNullOrEmpty(_productionInfo))
                {
                    // Split keeps empty pieces, so "a;;b" gives three entries with an empty middle
                    // one, and a trailing separator adds a trailing empty entry.
                    _productionInfoQuery = _productionInfo.Split(';').ToList();
                }
            }
        }

        /// <summary>
        /// Has no JsonIgnore, so the split list goes into JSON even though the raw ProductionInfo
        /// text does not.
        /// </summary>
        public List<string> ProductionInfoQuery { get { return _productionInfoQuery; } }


        public int? DefaultCourseNr
        {
            get { return _defaultCourseNr; }
            set { _defaultCourseNr = value; }
        }

        public int Rows
        {
            get { return _rows; }
            set { _rows = value; }
        }

        public int Columns
        {
            get { return _columns; }
            set { _columns = value; }
        }

        public string BackColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }

        [JsonIgnore]
        public string Printers
        {
            // Holds the raw text of the Printers column; it is kept out of JSON.
            get { return _printers; }
            set { _printers = value; }
        }

        [JsonProperty("position")]
        public int? Position
        {
            get { return _sortCode; }
            set { _sortCode = value; }
        }
        public string ProductJson
        {
            get { return _productJson; }
            set { _productJson = value; }
        }

        /// <summary>
        /// Not set by the row constructor, so it stays null unless a caller assigns it.
        /// </summary>
        public string ImageUrl { get; set; }

        /// <summary>
        /// Read-only alias of Id under its database column name.
        /// </summary>
        [JsonIgnore]
        public int ID_BuffetMenue
        {
            get { return _id; }
        }

        [JsonIgnore]
        public bool UseAreaPrinter
        {
            get
            {
                return _useAreaPrinter;
            }

            set
            {
                _useAreaPrinter = value;
            }
        }

        /// <summary>
        /// Runs no derivation: SMSShortKey stays unset and ProductionInfoQuery stays null until
        /// their setters are called.
        /// </summary>
        public PriceListItem()
        {

        }
        /// <summary>
        /// Builds the item from a row that must carry all the named columns; nullable columns are
        /// checked for DBNull, the others are converted directly and throw on DBNull.
        /// </summary>
        public PriceListItem(DataRow Data)
        {
            Id = Convert.ToInt32(Data["ID_BuffetMenue"]);
            // DBNull.ToString gives an empty string, so text columns read this way end up as ""
            // rather than null.
            Description = Data["MenueDesc"].ToString();
            PrintDescription = Data["PrintMenueDesc"].ToString();
            PLU = Convert.ToInt32(Data["MenueNr"]);
            NetPrice = Convert.ToDecimal(Data["Price"]);
            ID_Menue = Convert.ToInt32(Data["ID_Menue"]);
            // Any non-zero value counts as true, so a stored 2 gives true here.
            Supporting = Convert.ToInt32(Data["Supporting"]) != 0;
            Tax = Convert.ToDecimal(Data["Tax"]);
            ID_BuffetCategory = Convert.ToInt32(Data["ID_BuffetCategory"]);
            AddSupport = Convert.ToDecimal(Data["AddSupport"]);
            SellType = Data["SellType"].ToString();
            if (Convert.IsDBNull(Data["SortCode"]))
            {
                Position = null;
            }
            else
            {
                Position = Convert.ToInt32(Data["SortCode"]);
            }
            Printers = Data["Printers"].ToString();
            // Unlike the other flags, this one needs exactly 1, so a stored 2 gives false.
            UseAreaPrinter = Convert.ToInt32(Data["UseAreaPrinter"]) == 1;
            BackColor = Data["BackColor"].ToString();
            Columns = Convert.ToInt32(Data["Columns"]);
            Rows = Convert.ToInt32(Data["Rows"]);
            // Passing through ToString means a DBNull column arrives as "", so the setter gets no
            // null, and the query list stays null.
            ProductionInfo = Data["ProductionInfo"].ToString();
            if (Convert.IsDBNull(Data["DefaultCourseNr"]))
            {
                DefaultCourseNr = null;
            }
            else
            {
                DefaultCourseNr = Convert.ToInt32(Data["DefaultCourseNr"]);
            }
            // An empty or DBNull column gives "", which makes SetSMSShortKey generate a key
            // further down.
            SMSShortKey = Data["SMSShort"].ToString();
            MinSideDish = Convert.ToInt32(Data["MinSideDish"]);
            MaxSideDish = Convert.ToInt32(Data["MaxSideDish"]);
            if (Convert.IsDBNull(Data["FavoritePos"]))
            {
                FavoritePosition = null;
            }
            else
            {
                FavoritePosition = Convert.ToInt32(Data["FavoritePos"]);
            }
            // A DBNull EAN becomes "", which SetSMSShortKey treats as missing and does not append.
            EAN = Data["EAN"].ToString();
            // An empty code is stored as null so callers can test for null alone.
            DispensingSystemCode = string.IsNullOrEmpty(Data["DispensingSystemCode"].ToString()) ? null : Data["DispensingSystemCode"].ToString();
            BuffetCategorySorter = Data["BuffetCategorySorter"].ToString();
            AggregationDesc = Data["AggregationDesc"].ToString();
            PermitEnterText = Convert.ToInt32(Data["PermitEnterText"]) != 0;
            PermitEnterPrice = Convert.ToInt32(Data["PermitEnterPrice"]) != 0;
            ShowOnTill = Convert.ToInt32(Data["ShowOnTill"]) != 0;
            EnterWeight = Convert.ToInt32(Data["EnterWeight"]) != 0;
            // The unit is taken as text from the ID_Unit column; SmallUnit and
            // SmallUnitDescription map it on read.
            Unit = Data["ID_Unit"].ToString();
            AmountPerUnit = Convert.ToDecimal(Data["AmountPerUnit"]);
            AdditionCount = Convert.ToInt32(Data["AdditionCount"]);
            ProductJson = Data["ProductJson"].ToString();
            // Must run last, after Description, EAN, PLU and SMSShortKey are set, because the key
            // is derived from them.
            SetSMSShortKey();
        }

        /// <summary>
        /// Builds a phone-keypad search key when none is stored: letters map to keypad digits, e.g.
        /// "Tee" becomes "833".
        /// </summary>
        private void SetSMSShortKey()
        {
            // A stored key is kept exactly as loaded; the mapping below applies only to generated
            // keys.
            if (string.IsNullOrEmpty(SMSShortKey))
            {
                // The key starts from the lower-cased description, which the row constructor has
                // already set to at least "".
                string shortKey = Description.ToLower();
                if (GlobalVars.Setting.SearchEAN && !string.IsNullOrEmpty(EAN))
                {
                    // EAN and PLU are appended only when the matching search settings are on, so
                    // the key also matches those numbers.
                    shortKey += EAN.ToLower();
                }
                if (GlobalVars.Setting.SearchPLU)
                {
                    // The PLU digits pass through the later replacements unchanged, e.g. PLU 42
                    // adds "42" to the key.
                    shortKey += PLU.ToString();
                }
                // Umlauts and ß are folded to plain letters first so they get a keypad digit.
                shortKey = shortKey.Replace("ß", "s").Replace("ä", "a").Replace("ö", "o").Replace("ü", "u");
                // Every run of other characters, such as spaces, becomes a single 1, acting as a
                // word separator.
                shortKey = Regex.Replace(shortKey, "[^0-9a-z]+", "1");
                // The separator step leaves only digits and a-z, and these letter replacements
                // never touch digits, so their order makes no difference. For example, "Cola Zero"
                // becomes "cola1zero" and then "265219376".
                shortKey = Regex.Replace(shortKey, "[a-c]", "2");
                shortKey = Regex.Replace(shortKey, "[d-f]", "3");
                shortKey = Regex.Replace(shortKey, "[g-i]", "4");
                shortKey = Regex.Replace(shortKey, "[j-l]", "5");
                shortKey = Regex.Replace(shortKey, "[m-o]", "6");
                shortKey = Regex.Replace(shortKey, "[p-s]", "7");
                shortKey = Regex.Replace(shortKey, "[t-v]", "8");
                // A digit 1 in the text and a separator both end up as 1: "Cola 0.5" becomes
                // "cola1015" and then "26521015", and "Café" becomes "caf1", because é is not
                // folded.
                shortKey = Regex.Replace(shortKey, "[w-z]", "9");
                // Storing the key here means a later call finds it non-empty and leaves it as it
                // is.
                SMSShortKey = shortKey;
            }
        }
    }
}
