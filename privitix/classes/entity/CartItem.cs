/*
 * Represents one line of a point-of-sale cart or open table: quantity, prices, tax, weighing, side
 * dishes and printing target. Instances are built in one of three ways: from open-table database
 * rows, from price-list items, or from mobile and table orders. For those orders, the code looks
 * up the price-list item, overrides quantity, course and texts, and recurses into side dishes.
 * Total and NetTotal are derived from GrossPrice, Pieces and Weight unless a fixed total was
 * stored by the row constructor or SetGrossTotal. The SQL builders turn MovePieces into statement
 * batches against tOpenTables that split, transfer, invite, rebate or cancel that many pieces.
 * Several of them advance the global Billing.SaleCounter and append an optional history backup.
 */
using System;
using System.Collections.Generic;
using System.Linq; 
using System.Text;
using System.ComponentModel;
using System.Xml.Serialization;
using vallania.api;
using privitix.classes.mobile;
namespace privitix.classes.entity
{
    /// <summary>
    /// Raises PropertyChanged only from the ProductionInfo, CourseNr and Pieces setters; every
    /// other property changes silently, so bound views refresh only for those three.
    /// </summary>
    public class CartItem : INotifyPropertyChanged
    {
        [Grid(Hidden = true)]
        [Newtonsoft.Json.JsonIgnore]
        public string SellType { get; set; } = "BM"; //Sql Typ B für Buffetartikel, M=Minutenartikel

        /// <summary>
        /// Read back through the SoldCategory cast. The SQL builders copy the stored
        /// ID_SoldCategory column instead, except the invitation builder, which writes a fixed
        /// value.
        /// </summary>
        [Grid(Hidden = true)]
        public int SoldCategoryId { get; set; } = 1; //mit 1 wird normale MwSt ausgegeben 

        [Grid(Hidden = true)]
        [Newtonsoft.Json.JsonIgnore]
        public bool Supporting { get; set; } //Ermässigt besteuert Kultur oder Sport

        [Grid(Hidden = true)]
        [Newtonsoft.Json.JsonIgnore]
        public decimal AddSupport { get; set; } //Beitrag zur Vermittlung von Kultur und Sport

        [Grid(Hidden = true)]
        [Newtonsoft.Json.JsonIgnore]
        public decimal Support { get; set; } //Berechnete Subvention

        [Grid(Hidden = true)]
        [Newtonsoft.Json.JsonIgnore]
        public decimal TaxSupport { get; set; }

        [Grid(Hidden = true)]
        [Newtonsoft.Json.JsonIgnore]
        public int IsPrinted { get; set; }

        /// <summary>
        /// The SQL builders do not use this value; they write the global Billing.SaleCounter into
        /// the rows they insert.
        /// </summary>
        [Grid(Hidden = true)]
        public long SaleCounter { get; set; }

        /// <summary>
        /// Null marks a main item. The transfer, invitation and rebate builders test it to decide
        /// whether to advance the global sale counter and whether the new row gets NULL or the
        /// current counter in IsSideDishFrom.
        /// </summary>
        [Grid(Hidden = true)]
        public long? IsSideDishFrom { get; set; }

        /// <summary>
        /// Filled by the ConvertToCartItem overloads. When non-empty it overrides the stored
        /// SideDishCount. Clone copies only the reference, so a clone shares this list with its
        /// source.
        /// </summary>
        public List<CartItem> SideDishItems = new List<CartItem>();

        /// <summary>
        /// Hauptartikel einer Beilage; not serialized, the main item lists its side dishes itself
        /// </summary>
        [Grid(Hidden = true)]
        [Newtonsoft.Json.JsonIgnore]
        public CartItem ParentItem { get; set; }

        /// <summary>
        /// A plain cast of SoldCategoryId, so an id with no matching enum member still comes
        /// through as a numeric enum value.
        /// </summary>
        [Grid(Hidden = true)]
        [Newtonsoft.Json.JsonIgnore]
        public Billing.SoldCategory SoldCategory { get { return (Billing.SoldCategory)SoldCategoryId; } }

        [Grid(Hidden = true)]
        public int PrintSeparatorLine { get; set; } //Trennlinie nach dem Artikel
        
        [Grid(Hidden = true)]
        public string TextEntered { get; set; }
        
        [Grid(Hidden = true)]
        public bool EnterWeight { get; set; }

        /// <summary>
        /// Multiplies into Total when set; null counts as a factor of 1.
        /// </summary>
        [Grid(Hidden = true)]
        public decimal? Weight { get; set; }

        [Grid(Hidden = true)]
        public decimal? Tare { get; set; }

        /// <summary>
        /// Treated as a fraction, not a percent: the row constructor multiplies the weighed price
        /// by (1 - value), and GetItemKey scales it by 10000.
        /// </summary>
        [Grid(Hidden = true)]
        public decimal GivenRebatePercentage { get; set; }

        [Grid(Hidden = true)]
        public int MinSideDish { get; set; }

        [Grid(Hidden = true)]
        public int MaxSideDish { get; set; }

        [Grid(Hidden = true)]
        public string UserName { get; set; }

        [Grid(Hidden = true)]
        public decimal VoucherTotal { get; set; }

        [Grid(Hidden = true)]
        public int? PersonId { get; set; }

        [Grid(Hidden = true)]
        public int? SaleId { get; set; }

        [Grid(Hidden = true)]
        public int? TableOpenedId { get; set; }

        [Grid(Hidden = true)]
        public int? PersonOpenedId { get; set; }

        [Grid(Hidden = true)]
        public string ProductJson { get; set; }

        [Grid(Hidden = true)]
        public string Note { get; set; }

        [Grid(Hidden = true)]
        public string HashKey { get; set; }

        /// <summary>
        /// Exposes the backing list itself. The price-list constructor can replace that list with
        /// the price-list item's own list object.
        /// </summary>
        [Grid(Hidden = true)]
        public List<string> ProductionInfoQuery { get { return _productionInfoQuery ; } }
        private List<string> _productionInfoQuery = new List<string>();

        [Grid(Hidden = true, Caption = "Info Produktion")]
        public string ProductionInfo { get { return _productionInfo; } set { _productionInfo = value; NotifyPropertyChanged(); } }
        private string _productionInfo = "";

        [Grid(Hidden = true)]
        public bool IsAddition { get; set; }
        
        [Grid(Hidden = true)]
        public bool SaleCalculated { get; set; }

        [Grid(Hidden = true)]
        public int AdditionCount { get { return _additionCount; } set { _additionCount = value; } }
        private int _additionCount; // Anzahl der Sonderpreise

        [Grid(Hidden = true)]
        public bool PermitEnterPrice { get { return _permitEnterPrice; } set { _permitEnterPrice = value; } }
        private bool _permitEnterPrice = false;

        [Grid(Hidden = true)]
        public bool PermitEnterText { get { return _permitEnterText; } set { _permitEnterText = value; } }
        private bool _permitEnterText = false;

        /// <summary>
        /// Number of pieces the SQL builders act on. With zero, each builder returns an empty
        /// string before it touches the sale counter.
        /// </summary>
        [Grid(Hidden = true)]
        public decimal MovePieces { get; set; }

        public bool TextPriceSet { get; set; }

        [Grid(Hidden = true)]
        public int ChairNumber { get; set; }

        [Grid(Hidden = true)]
        public int SideDishCount
        {
            // With side dishes attached, the count is their summed Pieces truncated to int; for
            // example, 1 and 0.5 give 1. Otherwise the value last assigned is returned.
            get { return SideDishItems.Count > 0 ? (int)SideDishItems.Sum(q => q.Pieces) : _sideDishCount; }
            set { _sideDishCount = value; }
        }
        private int _sideDishCount;

        /// <summary>
        /// When set, Total returns this value unchanged, and later changes to GrossPrice, Pieces or
        /// Weight no longer affect it.
        /// </summary>
        private decimal? _savedTotal;
        public bool HasSavedTotal { get { return _savedTotal.HasValue; } }

        /// <summary>
        /// Stays null until ListPrice is assigned; until then, ListPrice mirrors GrossPrice.
        /// </summary>
        private decimal? _listPrice;

        public CartItem()
		{
            
		}

        /// <summary>
        /// Builds a summary line from an aggregated row. The unit price is recovered as Total /
        /// Cnt; for example, Total 12 and Cnt 3 give a GrossPrice of 4. Tax, support and ids are
        /// reset, and IsPrinted is set to 1.
        /// </summary>
        public CartItem(System.Data.DataRow CartItemData, bool IsSummary)
        {
            CourseNr = null;
            Pieces = Convert.ToDecimal(CartItemData["Cnt"]);
            Description = CartItemData["MenueDesc"].ToString();
            // A zero count would divide by zero, so the price is forced to 0 instead.
            if (Pieces == 0) 
                GrossPrice = 0;
            else                
               GrossPrice = Convert.ToDecimal(CartItemData["Total"])/ Pieces;

            ID_Sell = Convert.ToInt32(CartItemData["ID_BuffetMenue"]);
            SellType = "BM";
            Supporting = false;
            Tax = 0;
            AddSupport = 0;
            Support = 0;
            TaxSupport = 0;
            OrderDate = DateTime.Now;
            IsPrinted = 1;
            SaleCounter = 0;

            IsSideDishFrom = Convert.ToInt32(CartItemData["IsSideDishFrom"]);
            SoldCategoryId = 1;
            PrintSeparatorLine = 0;
            VoucherTotal = 0;
            PersonId = null;
            SaleId = null;
            TableOpenedId = null;
            PersonOpenedId = null;
            Unit = "";
            SmallUnit = "";
        }

        /// <summary>
        /// Loads an open-table row. Total is stored as a fixed value, so Total reports the database
        /// amount. Tax, EnterWeight and Weight are read before GrossPrice because the weighed-price
        /// formula needs them.
        /// </summary>
        public CartItem(System.Data.DataRow CartItemData)
        {
            // ID_OpenTable and ChairNumber are read only when the result set carries ID_OpenTable.
            // Otherwise OpenTableId stays null and ChairNumber stays 0.
            if (CartItemData.Table.Columns.Contains("ID_OpenTable"))
            {
                OpenTableId = Convert.IsDBNull(CartItemData["ID_OpenTable"]) ? (int?)null : Convert.ToInt32(CartItemData["ID_OpenTable"]);
                ChairNumber = Convert.IsDBNull(CartItemData["ChairNumber"]) ?0: Convert.ToInt32(CartItemData["ChairNumber"]);
            }
            CourseNr = Convert.IsDBNull(CartItemData["CourseNr"]) ? (int?)null : Convert.ToInt32(CartItemData["CourseNr"]);

            PLU = Convert.ToInt32(CartItemData["PLU"]);
            Pieces = Convert.ToDecimal(CartItemData["Cnt"]);
            Description = CartItemData["MenueDesc"].ToString();

            GivenRebatePercentage = Convert.ToDecimal(CartItemData["GivenRebatePercentage"]);
            Tax = Convert.ToDecimal(CartItemData["Tax"]);

            EnterWeight = Convert.ToInt32(CartItemData["EnterWeight"])!=0;
            // A weight is taken only for weighed articles with a non-null Weight column, which in
            // turn selects the price branch below.
            if (EnterWeight && !Convert.IsDBNull(CartItemData["Weight"]))
                Weight = Convert.ToDecimal(CartItemData["Weight"]);
            Unit = CartItemData["Unit"].ToString();


            // Fixing the total here means the later GrossPrice assignment changes unit-price
            // displays and keys but not Total.
            _savedTotal = Convert.ToDecimal(CartItemData["Total"]);
            // Weighed price: the net Price plus tax, rounded to DecimalPlaces, then reduced by the
            // rebate fraction. For example, Price 10, Tax 7, two decimals and a rebate of 0.1 give
            // 10.70 × 0.9 = 9.63.
            if ((EnterWeight && Weight != null))
                GrossPrice = Math.Round(Convert.ToDecimal(CartItemData["Price"]) * (1 + Tax / 100), GlobalVars.Setting.DecimalPlaces) * (1 - GivenRebatePercentage);
            else 
            GrossPrice = Convert.ToDecimal(CartItemData["GrossPrice"]);

            ID_Sell = Convert.ToInt32(CartItemData["ID_Sell"]);
            SellType = CartItemData["SellType"].ToString();
            Supporting = false;
            AddSupport = 0;
            Support = 0;
            TaxSupport = 0;
            PrintTo = Convert.IsDBNull(CartItemData["PrintTo"]) ? null : CartItemData["PrintTo"].ToString();
            DispensingSystemCode = Convert.IsDBNull(CartItemData["DispensingSystemCode"]) ? null : CartItemData["DispensingSystemCode"].ToString();
            ProductionInfo = CartItemData["ProductionInfo"].ToString();

            Tare = Convert.IsDBNull(CartItemData["Tare"]) ? null : (decimal?)Convert.ToDecimal(CartItemData["Tare"]);

            OrderDate = Convert.IsDBNull(CartItemData["OrderDate"]) ? DateTime.Now : Convert.ToDateTime(CartItemData["OrderDate"]);
            IsPrinted = Convert.ToInt32(CartItemData["IsPrinted"]);
            SaleCounter = Convert.ToInt64(CartItemData["SaleCounter"]);
            IsSideDishFrom = Convert.IsDBNull(CartItemData["IsSideDishFrom"]) ? (long?)null : Convert.ToInt64(CartItemData["IsSideDishFrom"]);

            SoldCategoryId = Convert.ToInt32((CartItemData["ID_SoldCategory"]));

            PrintSeparatorLine = Convert.IsDBNull(CartItemData["PrintSeparatorLine"]) ? 0 : Convert.ToInt32(CartItemData["PrintSeparatorLine"]);

            TextEntered = CartItemData["TextEntered"].ToString();
            if (!Convert.IsDBNull(CartItemData["MinSideDish"]))
                MinSideDish = Convert.ToInt32(CartItemData["MinSideDish"]);

            if (!Convert.IsDBNull(CartItemData["MaxSideDish"]))
                MaxSideDish = Convert.ToInt32(CartItemData["MaxSideDish"]);

            UserName = CartItemData["UserName"].ToString();

            VoucherTotal = Convert.IsDBNull(CartItemData["vouchertotal"]) ? 0 : Convert.ToDecimal(CartItemData["vouchertotal"]);
            PersonId = Convert.IsDBNull(CartItemData["ID_Person"]) ? (int?)null : Convert.ToInt32(CartItemData["ID_Person"]);
            SaleId = Convert.IsDBNull(CartItemData["ID_Sale"]) ? (int?)null : Convert.ToInt32(CartItemData["ID_Sale"]);
            // Ids of 0 or below become null here, while the next line nulls PersonOpenedId only
            // below 0, so a PersonOpenedId of 0 is kept.
            TableOpenedId = Convert.IsDBNull(CartItemData["ID_TableOpened"])|| Convert.ToInt32(CartItemData["ID_TableOpened"])<=0 ? (int?)null : Convert.ToInt32(CartItemData["ID_TableOpened"]);
            PersonOpenedId = Convert.IsDBNull(CartItemData["ID_PersonOpened"])|| Convert.ToInt32(CartItemData["ID_PersonOpened"])<0 ? (int?)null : Convert.ToInt32(CartItemData["ID_PersonOpened"]);
            // A DBNull column counts as false.
            UseAreaPrinter = !Convert.IsDBNull(CartItemData["UseAreaPrinter"]) && Convert.ToBoolean(CartItemData["UseAreaPrinter"]);
            ProductJson = CartItemData["ProductJson"].ToString();

            PrintDescription = CartItemData["PrintMenueDesc"].ToString();
        }

        /// <summary>
        /// Starts a one-piece cart line from a price-list entry, with no rebate and OrderDate set
        /// to now. SaleCounter, Weight and Tare keep their defaults.
        /// </summary>
        public CartItem(PriceListItem priceListItem)
        {
            CourseNr = priceListItem.DefaultCourseNr;
            Pieces = 1;
            Description = priceListItem.Description;
            PrintDescription = priceListItem.PrintDescription;
            GrossPrice = priceListItem.GrossPrice;
            // Records the catalogue price separately, so it survives when GrossPrice is later
            // overwritten by an entered price.
            ListPrice = priceListItem.GrossPrice;
            ID_Sell = priceListItem.Id;
            PLU = priceListItem.PLU;
            SellType = "BM";
            Supporting = priceListItem.Supporting;
            Tax = priceListItem.Tax;
            Support = 0;
            TaxSupport = 0;
            PrintTo = priceListItem.Printers;
            DispensingSystemCode = priceListItem.DispensingSystemCode;
               
            OrderDate = DateTime.Now;
            EnterWeight = priceListItem.EnterWeight;
            GivenRebatePercentage = 0;
            MinSideDish = priceListItem.MinSideDish;
            MaxSideDish = priceListItem.MaxSideDish;
            UseAreaPrinter = priceListItem.UseAreaPrinter;
            ProductJson = priceListItem.ProductJson;
            PermitEnterPrice = priceListItem.PermitEnterPrice;
            PermitEnterText = priceListItem.PermitEnterText;
            AddSupport = priceListItem.AddSupport;
            Unit = priceListItem.Unit;
            SmallUnit = priceListItem.SmallUnit;
            SmallUnitDescription = priceListItem.SmallUnitDescription;
            AmountPerUnit = priceListItem.AmountPerUnit;
            AdditionCount = priceListItem.AdditionCount;
            // Uses the price-list item's list object directly rather than a copy, so changes
            // through either object show in both.
            if (priceListItem.ProductionInfoQuery != null)
                _productionInfoQuery = priceListItem.ProductionInfoQuery;
        }

        /// <summary>
        /// Builds a cart line from a mobile order. The product is looked up by id, the price-list
        /// constructor supplies the defaults, and quantity, course, date, rebate, text and user are
        /// then overridden from the order. Side dishes are converted recursively.
        /// </summary>
        public static CartItem ConvertToCartItem(OrderItem MobileOrderItem)
        {
           var product = GlobalVars.DataBase.GetPriceListItem(MobileOrderItem.product.productId, "ID_BuffetMenue", true, "BM");
            // An unknown product yields null instead of an item.
            if (product == null)
                return null;

            CartItem CartItem = new CartItem(product);
            CartItem.Pieces = MobileOrderItem.pieces;
            CartItem.ProductionInfo = MobileOrderItem.productionInfo;
            CartItem.CourseNr = MobileOrderItem.courseNr;
            CartItem.OrderDate = MobileOrderItem.orderDate;
            CartItem.GivenRebatePercentage = MobileOrderItem.rebateGiven;
            CartItem.TextEntered = MobileOrderItem.textEntered;
            CartItem.UserName = MobileOrderItem.userName;
            
            // Weighed articles take the ordered weight with a tare of 0.
            if (CartItem.EnterWeight)
            {
                CartItem.Tare = 0;
                CartItem.Weight = MobileOrderItem.weight;
            }

            // The order's price is accepted only for articles that permit price entry; otherwise
            // the price-list GrossPrice stays.
            if (CartItem.PermitEnterPrice)
            {
                CartItem.GrossPrice = MobileOrderItem.price;
            }

            // The parent's course number is pushed into each side dish before converting it. A
            // side dish whose product is not found adds a null entry to SideDishItems.
            if (MobileOrderItem.sideDishes != null)
            {
                foreach (var sideDish in MobileOrderItem.sideDishes)
                {
                    // Jede Beilage bekommt die Gangnummer und den Verkaufszähler zugewiesen
                    sideDish.courseNr = CartItem.CourseNr;
                    sideDish.saleCounter = CartItem.SaleCounter;
                    sideDish.isSideDish = true;

                    CartItem.SideDishItems.Add(ConvertToCartItem(sideDish));
                }
            }

            return CartItem;
        }

        /// <summary>
        /// Builds a cart line from a table order. The rebate is always 0, and the gross total is
        /// fixed through SetGrossTotal, so Total no longer follows GrossPrice. For example, a price
        /// of 4.50, 2 pieces and a weight of 0.3 give 2.70.
        /// </summary>
        public static CartItem ConvertToCartItem(TableOrder.OrderItem TableOrderItem)
        {
            var product = GlobalVars.DataBase.GetPriceListItem(TableOrderItem.itemId, "ID_BuffetMenue", true, "BM");
            if (product == null)
                return null;

            CartItem CartItem = new CartItem(product)
            {
                Pieces = TableOrderItem.pieces,
                ProductionInfo = TableOrderItem.productionInfo,
                CourseNr = TableOrderItem.courseNr,
                OrderDate = TableOrderItem.orderDate,
                GivenRebatePercentage = 0,
                TextEntered = TableOrderItem.textEntered,
            };

            // The total is fixed from the price-list price times the ordered pieces and, for
            // weighed articles, the ordered weight.
            CartItem.SetGrossTotal(product.GrossPrice * TableOrderItem.pieces * (CartItem.EnterWeight ? (TableOrderItem.weight ?? 1) : 1));

            // An order without a user name is booked under the literal name "KUNDE".
            if (String.IsNullOrEmpty(TableOrderItem.userName))
                CartItem.UserName = "KUNDE";
            else
                CartItem.UserName = TableOrderItem.userName;

            if (CartItem.EnterWeight)
            {
                CartItem.Tare = 0;
                CartItem.Weight = TableOrderItem.weight;
            }

            // Side dishes are converted with the same overload, so each repeats the product lookup
            // and the fixed-total calculation for its own line.
            if (TableOrderItem.sideDishes != null)
            {
                // Jede Beilage bekommt die Gangnummer zugewiesen
                foreach (var sideDish in TableOrderItem.sideDishes)
                {
                    sideDish.courseNr = CartItem.CourseNr;
                    sideDish.isSideDish = true;

                    CartItem.SideDishItems.Add(ConvertToCartItem(sideDish));
                }
            }

            return CartItem;
        }

        /// <summary>
        /// Uses the fixed total if present. Otherwise it computes price × pieces × weight, rounded
        /// to 4 places when CalculateNetTotal is on, else to DecimalPlaces. For example, 2.35 × 3 ×
        /// 0.25 = 1.7625 becomes 1.76 with two places, because Math.Round rounds a midpoint to the
        /// even digit.
        /// </summary>
        [Grid(Hidden = false, Caption = "€", Format = "#,##0.00")]
        public decimal Total
        {
            get
            {
                if (_savedTotal != null)
                    return _savedTotal.Value;
                else if (GlobalVars.Setting.CalculateNetTotal)
                    return Math.Round(GrossPrice * Pieces * (Weight == null ? 1 : Weight.Value), 4);
                else
                    return Math.Round(GrossPrice * Pieces * (Weight == null ? 1 : Weight.Value), GlobalVars.Setting.DecimalPlaces);
            }
        }
        /// <summary>
        /// Not rounded; for example, a Total of 11.90 at 19 % tax gives 10.00.
        /// </summary>
        [Grid(Hidden = true)]
        public decimal NetTotal { get { return Total / (1 + Tax / 100); } }

        /// <summary>
        /// Fixes Total at the given amount. Nothing in this class clears it again.
        /// </summary>
        public void SetGrossTotal(decimal grossTotal)
        {
            _savedTotal = grossTotal;
        }
        
        /// <summary>
        /// An empty area printer, or an item not flagged for area printing, keeps the current
        /// PrintTo.
        /// </summary>
        public void SetPrinter(string AreaPrinter)
        {
            if (UseAreaPrinter == true && !String.IsNullOrEmpty(AreaPrinter))
                PrintTo = AreaPrinter;
        }

        [Grid(Hidden = true)]
        public int PLU { get; set; }
        /// <summary>
        /// Divides the gross unit price by (1 + Tax / 100) and rounds the result; for example,
        /// 11.90 at 19 % gives 10.00.
        /// </summary>
        [Grid(Hidden = true)]
        public decimal NetPrice
        {
            get
            {
                // Rounded to the configured display decimals.
                return Math.Round(GrossPrice / (1 + Tax / 100), GlobalVars.Setting.DecimalPlaces);
            }
        }

        [Grid(Hidden = true)]
        public decimal GrossPrice { get; set; }
        [Grid(Hidden = true)]
        public decimal ListPrice { get { return _listPrice == null ? GrossPrice : _listPrice.Value; } set { _listPrice = value; } }

        /// <summary>
        /// Serialized to JSON under the name "itemId"; Id below returns the same value.
        /// </summary>
        [Grid(Hidden = true)]
        [Newtonsoft.Json.JsonProperty("itemId")]
        public int ID_Sell { get; set; }
        [Grid(Hidden = true)]
        public int? OpenTableId { get; set; }
        [Grid(Hidden = true)]
        public int Id { get { return ID_Sell; } }
        [Grid(Hidden = true)]
        public decimal Tax { get; set; } //Gesetzliche Mehrwertsteuer von Buffetmenü
        [Grid(Hidden = true)]
        public string PrintTo { get; set; }
        [Grid(Hidden = true)]
        public bool UseAreaPrinter { get; set; }
        [Grid(Hidden = true)]
        public string DispensingSystemCode { get; set; }
        [Grid(Hidden = true)]
        public DateTime OrderDate { get; set; }
        /// <summary>
        /// Lines ordered before today's midnight plus DayCloseDelay minutes show day and month as
        /// well. For example, with a delay of 240, an order at 02:30 today still shows the date,
        /// while one at 05:00 shows the time only.
        /// </summary>
        [Grid(Hidden = true)]
        public string OrderDateToString
        {
            get
            {
                return OrderDate < DateTime.Today.AddMinutes(GlobalVars.Setting.DayCloseDelay) ? OrderDate.ToString("dd.MM HH:mm") : OrderDate.ToString("HH:mm");
            }
        }

        /// <summary>
        /// A new GUID is generated for each constructed instance, but Clone copies the field, so a
        /// clone carries the same Uid.
        /// </summary>
        [Grid(Hidden = true)]
        public string Uid { get; set; } = System.Guid.NewGuid().ToString();

        [Grid(Hidden = true)]
        public string Unit { get; set; } = "Stk";

        [Grid(Hidden = true)]
        public string SmallUnit { get; set; } = "Stk";

        [Grid(Hidden = true)]
        public string SmallUnitDescription { get; set; } = "Stück";

        [Grid(Hidden = true)]
        public decimal AmountPerUnit { get; set; } = 1;        

        /// <summary>
        /// Builds a semicolon-separated key from id, course, weight, price, production info, text,
        /// sale, category and rebate. Decimals are scaled by 10000 and printed without decimals.
        /// Null and empty text give the same segment. For example, id 5 at price 3.5 with category
        /// 1 and nothing else set gives "5;;;35000;;;;1;0;".
        /// </summary>
        public string GetItemKey()
        {
            return Id.ToString() + ";" + (CourseNr==null ? ";" : CourseNr.ToString() + ";") + (Weight==null ? ";" : (Weight.Value*10000).ToString("0") + ";") +
                (GrossPrice * 10000).ToString("0") + ";" + (ProductionInfo == null ? ";" : ProductionInfo + ";") + (TextEntered == null ? ";" : TextEntered + ";") + (SaleId == null ? ";" : SaleId.ToString() + ";")
                + SoldCategoryId.ToString() + ";" + (GivenRebatePercentage * 10000).ToString("0") + ";";
        }

        /// <summary>
        /// Removes MovePieces from the open-table row in place, with no counterpart row, then
        /// appends the optional history backup.
        /// </summary>
        public string SQLUpdateForSplit()
        {
            if (MovePieces == 0)
                return String.Empty;

            StringBuilder SQL = new StringBuilder();
            SQL.Append("\nUPDATE tOpenTables SET Pieces=Pieces - ");
            SQL.Append(Utils.SQLNumber(MovePieces));
            SQL.Append(",spprice=spprice - ");
            SQL.Append(Utils.SQLNumber(GrossPrice * MovePieces));
            SQL.Append(",Weight=Weight- ");
            // The weight taken off is Weight × MovePieces / (MovePieces + Pieces), using this
            // object's in-memory values; for example, Weight 2, MovePieces 1 and Pieces 3 subtract
            // 0.5.
            SQL.Append(Utils.SQLNumber((Weight*MovePieces)/(MovePieces + Pieces)));

            // The Pieces >= MovePieces condition leaves the row untouched when it no longer holds
            // enough pieces.
            SQL.Append(" WHERE ID_OpenTable=" + OpenTableId.ToString() + " AND Pieces>=" + Utils.SQLNumber(MovePieces));

            // Appended after the UPDATE, so the backup reads the row in its reduced state for the
            // columns it copies.
            SQL.Append(SQLBackupHistory());
            return SQL.ToString();
        }

        /// <summary>
        /// Copies MovePieces into a new row on the target table and chair, records a to-do board
        /// entry and a transfer record, and then reduces the source row. No history backup is
        /// appended here.
        /// </summary>
        public string SQLUpdateForTransfer(int fromId, int chairNr, int tableTransferId, int chairTransferNr, int customerTransferId)
        {
            if (MovePieces == 0)
                return String.Empty;

            // Only main items advance the counter. A side dish reuses the counter from the last
            // main item handled, so a main item must be processed before its side dishes for the
            // link to point to it.
            if(IsSideDishFrom == null)
                GlobalVars.Billing.SaleCounter++;

            StringBuilder SQL = new StringBuilder();
            // The INSERT must come before the UPDATE because it reads the source row's original
            // Pieces, Weight and spprice to take a proportional share.
            SQL.Append("\nINSERT INTO tOpenTables(ID_Table,ID_BuffetMenue,Pieces,Weight,spprice,SoldType,orderdate,UserName,SaleCounter,IsSideDishFrom,CourseNr,ProductionInfo,TextEntered,ChairNumber,ID_Contact,GivenRebatePercentage,ID_SoldCategory,ID_TableOpened,ID_PersonOpened,ID_Sale)");
            SQL.Append(" SELECT ");
            SQL.Append(tableTransferId.ToString()+",ID_BuffetMenue,");
            SQL.Append(Utils.SQLNumber(MovePieces)+",");
            // Weight and spprice are split in proportion to the moved pieces; for example, spprice
            // 12 over 3 pieces, moving 1, gives 4.
            SQL.Append("Weight* " + Utils.SQLNumber(MovePieces) + "/Pieces,");
            SQL.Append("spprice* " + Utils.SQLNumber(MovePieces) + "/Pieces,");
            SQL.Append("SoldType,");                
            SQL.Append("orderdate,UserName,");
            SQL.Append(GlobalVars.Billing.SaleCounter.ToString()+",");
            if (IsSideDishFrom == null)
                SQL.Append("NULL,");
            else
                SQL.Append(GlobalVars.Billing.SaleCounter.ToString() + ",");
            SQL.Append("CourseNr,ProductionInfo,TextEntered,");
            SQL.Append(chairTransferNr.ToString()+",");
            // A positive customer id is written as ID_Contact of the new row; otherwise the
            // contact is NULL.
            if (customerTransferId > 0)
                SQL.Append(customerTransferId.ToString() + ",");
            else
                SQL.Append("NULL,");
            SQL.Append("GivenRebatePercentage,ID_SoldCategory,");
            SQL.Append("ID_TableOpened,ID_PersonOpened,ID_Sale FROM tOpenTables WHERE ID_OpenTable="+OpenTableId.ToString());
            SQL.Append(" AND Pieces>=" + Utils.SQLNumber(MovePieces)+";\n");
            // Convert.ToInt32 on a null OpenTableId yields 0.
            SQL.Append(GlobalVars.SQLCommand.TableTransferToDoBoard(Convert.ToInt32(OpenTableId), GlobalVars.Billing.SaleCounter));
            // The from-id is passed in the first id slot when customerTransferId is non-zero, and
            // in the second slot otherwise, with "0" in the other.
            SQL.Append("\n"+GlobalVars.SQLCommand.SaveTableTransfer(this,customerTransferId!=0? fromId.ToString():"0",customerTransferId!=0?"0":fromId.ToString(),customerTransferId.ToString(),tableTransferId.ToString()));

            SQL.Append("\nUPDATE tOpenTables SET Pieces=Pieces - ");
            SQL.Append(Utils.SQLNumber(MovePieces));
            SQL.Append(",spprice=spprice - ");
            SQL.Append(Utils.SQLNumber(GrossPrice * MovePieces));
            SQL.Append(",Weight=Weight- ");
            SQL.Append(Utils.SQLNumber((Weight * MovePieces) / (MovePieces + Pieces)));

            SQL.Append(" WHERE ID_OpenTable=" + OpenTableId.ToString() + " AND Pieces>=" + Utils.SQLNumber(MovePieces));
            return SQL.ToString();
        }
        
        /// <summary>
        /// Moves MovePieces into a new row on the same table and chair with price 0 and rebate 0,
        /// then reduces the original row and appends the optional backup.
        /// </summary>
        public string SQLUpdateForInvitation()
        {
            if (MovePieces == 0)
                return String.Empty;

            if (IsSideDishFrom == null)
                GlobalVars.Billing.SaleCounter++;

            StringBuilder SQL = new StringBuilder();
            SQL.Append("\nINSERT INTO tOpenTables(ID_Table,ID_BuffetMenue,Pieces,Weight,spprice,SoldType,orderdate,UserName,SaleCounter,IsSideDishFrom,CourseNr,ProductionInfo,TextEntered,ChairNumber,ID_Contact,GivenRebatePercentage,ID_SoldCategory,ID_TableOpened,ID_PersonOpened,ID_Sale)");
            SQL.Append(" SELECT ");
            SQL.Append("ID_Table,ID_BuffetMenue,");
            SQL.Append(Utils.SQLNumber(MovePieces) + ",");
            SQL.Append("Weight* " + Utils.SQLNumber(MovePieces) + "/Pieces,");
            SQL.Append("0,");
            SQL.Append("SoldType,");
            SQL.Append("orderdate,UserName,");
            SQL.Append(GlobalVars.Billing.SaleCounter.ToString() + ",");
            if (IsSideDishFrom == null)
                SQL.Append("NULL,");
            else
                SQL.Append(GlobalVars.Billing.SaleCounter.ToString() + ",");
            SQL.Append("CourseNr,ProductionInfo,TextEntered,ChairNumber,ID_Contact,");
            SQL.Append("0,");
            // The new row's ID_SoldCategory is the fixed value 30, not the copied category.
            SQL.Append("30,");
            SQL.Append("ID_TableOpened,ID_PersonOpened,ID_Sale FROM tOpenTables WHERE ID_OpenTable=" + OpenTableId.ToString());
            SQL.Append(" AND Pieces>=" + Utils.SQLNumber(MovePieces) + ";\n");

            SQL.Append("\nUPDATE tOpenTables SET Pieces=Pieces - ");
            SQL.Append(Utils.SQLNumber(MovePieces));
            SQL.Append(",spprice=spprice - ");
            SQL.Append(Utils.SQLNumber(GrossPrice * MovePieces));
            SQL.Append(",Weight=Weight- ");
            SQL.Append(Utils.SQLNumber((Weight * MovePieces) / (MovePieces + Pieces)));

            SQL.Append(" WHERE ID_OpenTable=" + OpenTableId.ToString() + " AND Pieces>=" + Utils.SQLNumber(MovePieces));

            SQL.Append(SQLBackupHistory());
            return SQL.ToString();
        }

        /// <summary>
        /// Moves MovePieces into a new row whose price is recalculated from the menu's current net
        /// price and tax, then reduces the original row and appends the optional backup.
        /// </summary>
        public string SQLUpdateForRebate(decimal Rebate)
        {
            if (MovePieces == 0)
                return String.Empty;


            if (IsSideDishFrom == null)
                GlobalVars.Billing.SaleCounter++;


            StringBuilder SQL = new StringBuilder();
            SQL.Append("\nINSERT INTO tOpenTables(ID_Area,ID_Table,ID_BuffetMenue,Pieces,Weight,spprice,SoldType,orderdate,UserName,SaleCounter,IsSideDishFrom,CourseNr,ProductionInfo,TextEntered,ChairNumber,ID_Contact,GivenRebatePercentage,ID_SoldCategory,ID_TableOpened,ID_PersonOpened,ID_Sale)");
            SQL.Append(" SELECT ");
            SQL.Append("tOpenTables.ID_Area,tOpenTables.ID_Table,tOpenTables.ID_BuffetMenue,");
            SQL.Append(Utils.SQLNumber(MovePieces) + ",");
            SQL.Append("tOpenTables.Weight* " + Utils.SQLNumber(MovePieces) + "/Pieces,");
            // The quantity is the moved weight share, or MovePieces when Weight is NULL. For
            // example, price 10, tax 10, 2 pieces and Rebate 0.2 give ROUND(10 × 1.1 × 2 × 0.8, 2)
            // = 17.60.
            SQL.Append("ROUND(tBuffetMenue.Price * (1.00 + CONVERT(money, tBuffetMenue.Tax) / 100) * ISNULL(tOpenTables.Weight* " + Utils.SQLNumber(MovePieces) + "/tOpenTables.Pieces," + Utils.SQLNumber(MovePieces) + ") * (1 - " + Utils.SQLNumber(Rebate) + "), 2),");
            SQL.Append("tOpenTables.SoldType,");
            SQL.Append("tOpenTables.orderdate,tOpenTables.UserName,");
            SQL.Append(GlobalVars.Billing.SaleCounter.ToString() + ",");
            if (IsSideDishFrom == null)
                SQL.Append("NULL,");
            else
                SQL.Append(GlobalVars.Billing.SaleCounter.ToString() + ",");
            SQL.Append("tOpenTables.CourseNr,tOpenTables.ProductionInfo,tOpenTables.TextEntered,tOpenTables.ChairNumber,tOpenTables.ID_Contact,");
            // The rebate lives in the recalculated spprice, so the new row's GivenRebatePercentage
            // column is 0.
            SQL.Append("0,");
            SQL.Append("tOpenTables.ID_SoldCategory,");
            SQL.Append("tOpenTables.ID_TableOpened,tOpenTables.ID_PersonOpened,tOpenTables.ID_Sale FROM tOpenTables INNER JOIN tBuffetMenue ON tBuffetMenue.ID_BuffetMenue=tOpenTables.ID_BuffetMenue WHERE ID_OpenTable=" + OpenTableId.ToString());
            SQL.Append(" AND tOpenTables.Pieces>=" + Utils.SQLNumber(MovePieces) + ";\n");

            SQL.Append("\nUPDATE tOpenTables SET Pieces=Pieces - ");
            SQL.Append(Utils.SQLNumber(MovePieces));
            SQL.Append(",spprice=spprice - ");
            SQL.Append(Utils.SQLNumber(GrossPrice * MovePieces));
            SQL.Append(",Weight=Weight- ");
            SQL.Append(Utils.SQLNumber((Weight * MovePieces) / (MovePieces + Pieces)));

            SQL.Append(" WHERE ID_OpenTable=" + OpenTableId.ToString() + " AND Pieces>=" + Utils.SQLNumber(MovePieces));

            SQL.Append(SQLBackupHistory());
            return SQL.ToString();
        }

        /// <summary>
        /// Like SQLUpdateForRebate, but the discount comes from the sale code and the new row is
        /// linked to that sale through ID_Sale.
        /// </summary>
        public string SQLUpdateForRebateCode(Sale SaleWithCode)
        {
            if (MovePieces == 0)
                return String.Empty;


            if (IsSideDishFrom == null)
                GlobalVars.Billing.SaleCounter++;


            StringBuilder SQL = new StringBuilder();
            SQL.Append("\nINSERT INTO tOpenTables(ID_Area,ID_Table,ID_BuffetMenue,Pieces,Weight,spprice,SoldType,orderdate,UserName,SaleCounter,IsSideDishFrom,CourseNr,ProductionInfo,TextEntered,ChairNumber,ID_Contact,GivenRebatePercentage,ID_SoldCategory,ID_TableOpened,ID_PersonOpened,ID_Sale)");
            SQL.Append(" SELECT ");
            SQL.Append("tOpenTables.ID_Area,tOpenTables.ID_Table,tOpenTables.ID_BuffetMenue,");
            SQL.Append(Utils.SQLNumber(MovePieces) + ",");
            SQL.Append("tOpenTables.Weight* " + Utils.SQLNumber(MovePieces) + "/Pieces,");
            // With a FixPrice, the gross amount is multiplied by it directly; for example, price
            // 10, tax 10, 2 pieces and FixPrice 0.5 give 11.00.
            if(SaleWithCode.FixPrice!=null)
                SQL.Append("ROUND(tBuffetMenue.Price * (1.00 + CONVERT(money, tBuffetMenue.Tax) / 100) * ISNULL(tOpenTables.Weight* " + Utils.SQLNumber(MovePieces) + "/tOpenTables.Pieces," + Utils.SQLNumber(MovePieces) + ") * (" + Utils.SQLNumber(SaleWithCode.FixPrice) + "), 2),");
            else
                SQL.Append("ROUND(tBuffetMenue.Price * (1.00 + CONVERT(money, tBuffetMenue.Tax) / 100) * ISNULL(tOpenTables.Weight* " + Utils.SQLNumber(MovePieces) + "/tOpenTables.Pieces," + Utils.SQLNumber(MovePieces) + ") * (1 - " + Utils.SQLNumber(SaleWithCode.RebatePercentage) + ")-(ISNULL(tOpenTables.Weight * " + Utils.SQLNumber(MovePieces) + " / tOpenTables.Pieces, " + Utils.SQLNumber(MovePieces) + ") * " + Utils.SQLNumber(SaleWithCode.RebateAbsoluteAmount) + "), 2),");
            SQL.Append("tOpenTables.SoldType,");
            SQL.Append("tOpenTables.orderdate,tOpenTables.UserName,");
            SQL.Append(GlobalVars.Billing.SaleCounter.ToString() + ",");
            if (IsSideDishFrom == null)
                SQL.Append("NULL,");
            else
                SQL.Append(GlobalVars.Billing.SaleCounter.ToString() + ",");
            SQL.Append("tOpenTables.CourseNr,tOpenTables.ProductionInfo,tOpenTables.TextEntered,tOpenTables.ChairNumber,tOpenTables.ID_Contact,");
            SQL.Append("0,");
            SQL.Append("tOpenTables.ID_SoldCategory,");
            SQL.Append("tOpenTables.ID_TableOpened,tOpenTables.ID_PersonOpened,");
            // Overrides the copied ID_Sale with the code's sale id.
            SQL.Append(SaleWithCode.Id);
            SQL.Append(" \nFROM tOpenTables \nINNER JOIN tBuffetMenue ON tBuffetMenue.ID_BuffetMenue=tOpenTables.ID_BuffetMenue \nWHERE ID_OpenTable=" + OpenTableId.ToString());
            SQL.Append("\n AND tOpenTables.Pieces>=" + Utils.SQLNumber(MovePieces) + ";\n");

            SQL.Append("\nUPDATE tOpenTables SET Pieces=Pieces - ");
            SQL.Append(Utils.SQLNumber(MovePieces));
            SQL.Append(",spprice=spprice - ");
            SQL.Append(Utils.SQLNumber(GrossPrice * MovePieces));
            SQL.Append(",Weight=Weight- ");
            SQL.Append(Utils.SQLNumber((Weight * MovePieces) / (MovePieces + Pieces)));

            SQL.Append(" WHERE ID_OpenTable=" + OpenTableId.ToString() + " AND Pieces>=" + Utils.SQLNumber(MovePieces));

            SQL.Append(SQLBackupHistory());
            return SQL.ToString();
        }

        /// <summary>
        /// Only reduces the row by MovePieces, creating no new row, and appends the optional
        /// backup.
        /// </summary>
        public string SQLUpdateForCancel()
        {
            if (MovePieces == 0)
                return String.Empty;

            StringBuilder SQL = new StringBuilder();
            SQL.Append("\nUPDATE tOpenTables SET Pieces=Pieces - ");
            SQL.Append(Utils.SQLNumber(MovePieces));
            SQL.Append(",spprice=spprice - ");
            SQL.Append(Utils.SQLNumber(GrossPrice * MovePieces));
            SQL.Append(",Weight=Weight- ");
            SQL.Append(Utils.SQLNumber((Weight * MovePieces) / (MovePieces + Pieces)));

            SQL.Append(" WHERE ID_OpenTable=" + OpenTableId.ToString() + " AND Pieces>=" + Utils.SQLNumber(MovePieces));

            SQL.Append(SQLBackupHistory());
            return SQL.ToString();
        }

        /// <summary>
        /// MemberwiseClone is shallow: SideDishItems, ProductionInfoQuery, ParentItem, Uid and the
        /// PropertyChanged subscribers are shared with the original.
        /// </summary>
        public CartItem Clone()
        {
            return (CartItem)this.MemberwiseClone();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters pass no argument.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [Grid(Hidden = true, Position = 0, Caption = "Gang")]
        public int? CourseNr { get { return _courseNr; } set { _courseNr = value; NotifyPropertyChanged(); } }
        private int? _courseNr;

        [Grid(Hidden = false, Position = 1, Caption = "Menge")]
        public decimal Pieces { get { return _Pieces; } set { _Pieces = value; NotifyPropertyChanged(); } }
        private decimal _Pieces;

        [Grid(Hidden = false, Position = 2, Caption = "Artikel")]
        public string Description { get; set; }
        [Grid(Hidden = true)]
        public string PrintDescription { get; set; }

        /// <summary>
        /// Only when BackupOpenTableHistory is on, copies the current open-table row into
        /// tOpenTablesInvoices. Pieces and spprice come from MovePieces and GrossPrice, and the
        /// booking fields come from the last recorded booking. When the setting is off, it returns
        /// an empty string.
        /// </summary>
        private string SQLBackupHistory()
        {
            StringBuilder SQL = new StringBuilder();
            if (GlobalVars.Setting.BackupOpenTableHistory)
            {
                SQL.Append("\nINSERT INTO tOpenTablesInvoices ([ID_OpenTable], [ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], [Pieces], [spprice], [ErrorCode], [ID_Invoice], [InvoiceDate])");
                SQL.Append("\nSELECT " + OpenTableId.ToString() + ",[ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], ");
                SQL.Append("\n" + Utils.SQLNumber(MovePieces) + ",");
                SQL.Append("\n" + Utils.SQLNumber(GrossPrice * MovePieces) + ",");
                // ErrorCode stores the negated booking category; for example, category 3 is
                // written as -3.
                SQL.Append((-(int)GlobalVars.Billing.LastTableDoBookingCategory).ToString() + ",");
                SQL.Append(GlobalVars.Billing.LastTableDoBookingInvoiceNumber.ToString() + ",");
                SQL.Append(Utils.SQLDate(GlobalVars.Billing.LastTableDoBooking) );
                SQL.Append("\nFROM tOpenTables  WHERE ID_OpenTable=" + OpenTableId.ToString() + ";");
            }
            return SQL.ToString();
        }
    }
	
}
