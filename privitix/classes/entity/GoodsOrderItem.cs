/*
 * Builds a goods order line either from a stock item or from a product with a piece count. Amount
 * holds the quantity in calculation units, and Pieces divides it back by CalcAmount.
 */
using System;

namespace privitix.classes.entity
{
    public class GoodsOrderItem : ProductToOrder
    {
        public int StockPlaceId { get; set; }
        public int FromStockPlaceId { get; set; }
        public string StockPlaceDescription { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
        public int DetailNumber { get; set; }

        /// <summary>
        /// Example: Amount 18 with CalcAmount 6 gives 3 pieces. CalcAmount is never zero when it
        /// comes from the base defaults or its DataRow constructor.
        /// </summary>
        public decimal Pieces { get { return Amount / CalcAmount; } }

        public GoodsOrderItem() { }

        /// <summary>
        /// CalcAmount is not copied here, so it keeps the base default of 1 and Pieces equals
        /// Amount.
        /// </summary>
        public GoodsOrderItem(StockItem stockItem, int detailNumber)
        {
            ProductId = stockItem.ProductId;
            ProductDescription = stockItem.ProductDescription;
            StockPlaceId = stockItem.StockPlaceId;
            StockPlaceDescription = stockItem.StockPlaceDescription;
            if (stockItem.CorrectionAmount.HasValue)
            {
                Amount = stockItem.CorrectionAmount.Value;
            }
            else if (stockItem.Amount >= 0)
            {
                Amount = stockItem.AmountPerUnit;
            }
            else
            {
                // Negative stock orders the shortfall rounded up. Example: OrderAmount -1.5 with
                // AmountPerUnit 3 gives 4.5, which becomes 5.
                Amount = Math.Ceiling(Math.Abs(stockItem.OrderAmount) * stockItem.AmountPerUnit);
            }

            OrderUnit = stockItem.OrderUnit;
            DetailNumber = detailNumber;
        }

        public GoodsOrderItem(ProductToOrder product, decimal Pieces, int detailNumber, int stockPlaceId)
        {
            ProductId = product.ProductId;
            ProductDescription = product.ProductDescription;
            StockPlaceId = stockPlaceId;
            // The parameter Pieces hides the property. For 3 pieces with CalcAmount 6, Amount is
            // 18, and because CalcAmount is copied too, the Pieces property reads back 3.
            Amount = Pieces * product.CalcAmount;
            OrderUnit = product.OrderUnit;
            DetailNumber = detailNumber;
            CalcAmount = product.CalcAmount;
            CalcUnit = product.CalcUnit;
            EAN = product.EAN;
            Number = product.Number;
            OrderAmount = product.OrderAmount;
        }

    }
}
