/*
 * Holds the stock state of one product at one stock place, built from a database row that carries
 * both numbers and ready-made display texts. Columns read with Convert throw when they are missing
 * or DBNull. The exceptions are MinStock, the correction item id, the correction price and the
 * optional correction amount, which stay null. StockItemCorrection reads the counter, amount,
 * divisor and correction fields to build correction bookings.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;


namespace privitix.classes.entity
{
    public class StockItem : ProductToOrder
    {
        /// <summary>
        /// Names a column that may be absent from the row's table; the constructor checks the
        /// table's columns before reading it.
        /// </summary>
        private const string C_AmountForCorrection = "AmountForCorrection";
        private const string C_Amount = "Amount";
        private const string C_Corr = "Corr";
        private const string C_Counter = "Counter";
        private const string C_Divisor = "Divisor";
        private const string C_CorrectionAmountForDisplay = "CorrectionAmount";
        public DateTime LastStockTaking { get; set; }
        public int StockPlaceId { get; set; }
        public string StockPlaceDescription { get; set; }
        public bool HasCounter { get; set; }
        public bool IsChecked { get; set; }
        public decimal? MinStockAmount { get; set; }
        public decimal PreviousStock { get; set; }
        public decimal PreviousCounter { get; set; }
        public decimal DeliveredAmount { get; set; }
        public decimal SoldAmount { get; set; }
        public decimal Amount { get; set; }
        public decimal Counter { get; set; }
        public decimal AmountPerUnit { get; set; }
        public string AmountToString { get; set; }
        public string PreviousAmountToString { get; set; }
        public string DeliveredAmountToString { get; set; }
        public string SoldAmountToString { get; set; }
        /// <summary>
        /// The start value of 1 holds only for the parameterless constructor, because the row
        /// constructor overwrites it. SetCorrectionAmount divides by it, so a 0 throws there.
        /// </summary>
        public decimal Divisor { get; set; } = 1;
        public string DivisorDescription { get; set; }
        public int? CorrectionItemId { get; set; }
        public decimal? CorrectionPrice { get; set; }
        public decimal? CorrectionAmount { get; set; }
        /// <summary>
        /// Neither constructor fills this. SetCorrectionAmount reads it, and for items without a
        /// counter a null value throws there.
        /// </summary>
        public decimal? ValueBeforeCorrection { get; set; }
        /// <summary>
        /// Written by SetCorrectionAmount at the end of each correction pass in
        /// StockItemCorrection.
        /// </summary>
        public decimal? DisplayCorrectionAmount { get; set; }

        public StockItem()
        { }
        public StockItem ( DataRow Data )
        {
            LastStockTaking = Convert . ToDateTime ( Data [ "LastStockTaking" ] );
            StockPlaceId = Convert . ToInt32 ( Data [ "ID_StockPlace" ] );
            ProductCategoryId = Convert . ToInt32 ( Data [ "ID_ProductCategory" ] );
            // Text columns go through ToString, so a DBNull there becomes an empty string instead
            // of throwing.
            ProductCategoryDescription = Data [ "ProductCategoryDesc" ] . ToString ( );
            ProductId = Convert . ToInt32 ( Data [ "ID_Product" ] );
            ProductDescription = Data [ "ProductDesc" ] . ToString ( );
            // Only the exact value 1 means true; 0, 2 or any other number gives false, and DBNull
            // throws.
            HasCounter = Convert . ToInt32 ( Data [ "HasCounter" ] ) == 1;
            IsChecked = Convert . ToInt32 ( Data [ "ck" ] ) == 1;
            StockPlaceDescription = Data [ "StockPlaceDesc" ] . ToString ( );
            // A DBNull minimum leaves MinStockAmount null, so no minimum is set.
            if ( !Convert . IsDBNull ( Data [ "MinStock" ] ) )
            {
                MinStockAmount = Convert . ToDecimal ( Data [ "MinStock" ] );
            }
            PreviousStock = Convert . ToDecimal ( Data [ "PrevStock" ] );
            PreviousCounter = Convert . ToDecimal ( Data [ "PrevCounter" ] );
            DeliveredAmount = Convert . ToDecimal ( Data [ "AmountIn" ] );
            SoldAmount = Convert . ToDecimal ( Data [ "SoldAmount" ] );
            OrderAmount = Convert . ToDecimal ( Data [ "OrderAmount" ] );
            OrderUnit = Data [ "ID_UnitOrder" ] . ToString ( );
            Amount = Convert . ToDecimal ( Data [ C_Amount ] );
            Counter = Convert . ToDecimal ( Data [ C_Counter ] );
            CalcUnit = Data [ "cUnit" ] . ToString ( );
            CalcAmount = Convert . ToDecimal ( Data [ "cAmount" ] );
            AmountPerUnit = Convert . ToDecimal ( Data [ "amount_unit" ] );
            AmountToString = Data [ "TotalDesc" ] . ToString ( );
            PreviousAmountToString = Data [ "PrevTotalDesc" ] . ToString ( );
            DeliveredAmountToString = Data [ "AmountInDesc" ] . ToString ( );
            SoldAmountToString = Data [ "AmountOutDesc" ] . ToString ( );
            Divisor = Convert . ToDecimal ( Data [ C_Divisor ] );
            DivisorDescription = Data [ "DivisorDesc" ] . ToString ( );
            // This id becomes the ID_Sell of generated cart lines. StockItemCorrection casts it to
            // int, so a null id throws once a booking is created for this item.
            if ( !Convert . IsDBNull ( Data [ "ID_BuffetMenueForCorrection" ] ) )
            {
                CorrectionItemId = Convert . ToInt32 ( Data [ "ID_BuffetMenueForCorrection" ] );
            }
            if ( !Convert . IsDBNull ( Data [ "CorrPrice" ] ) )
            {
                CorrectionPrice = Convert . ToDecimal ( Data [ "CorrPrice" ] );
            }
            // The column is optional in the result set. A DBNull value leaves CorrectionAmount null.
            if ( Data . Table . Columns . Contains ( C_AmountForCorrection ) && !Convert . IsDBNull ( Data [ C_AmountForCorrection ] ) )
            {
                CorrectionAmount = Convert . ToDecimal ( Data [ C_AmountForCorrection ] );
            }
        }
    }

}
