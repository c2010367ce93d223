/*
 * Maps one orderable product from a DataRow, keeping the order unit and a calculation amount.
 * CalcAmount is forced to at least 1 so derived items such as GoodsOrderItem can divide by it.
 */
using System.Data;

namespace privitix.classes.entity
{
    public class ProductToOrder
    {
        public int ProductId { get; set; }
        public string ProductDescription { get; set; }
        public string Number { get; set; }
        public int ProductCategoryId { get; set; }
        public string ProductCategoryDescription { get; set; }
        public decimal OrderAmount { get; set; }
        public string OrderUnit { get; set; }
        public string CalcUnit { get; set; }
        public string EAN { get; set; }
        /// <summary>
        /// The default of 1 keeps Pieces = Amount / CalcAmount defined for objects built without a
        /// DataRow.
        /// </summary>
        public decimal CalcAmount { get; set; } = 1;

        public ProductToOrder() { }

        public ProductToOrder(DataRow Data)
        {
            ProductCategoryId = System.Convert.ToInt32(Data["ID_ProductCategory"]);
            ProductCategoryDescription = Data["ProductCategoryDesc"].ToString();
            ProductId = System.Convert.ToInt32(Data["ID_Product"]);
            ProductDescription = Data["ProductDesc"].ToString();
            // The order amount comes from column "amount_unit", while the order unit is the text
            // of ID_UnitOrder.
            OrderAmount = System.Convert.ToDecimal(Data["amount_unit"]);
            OrderUnit = Data["ID_UnitOrder"].ToString();
            CalcUnit = Data["cUnit"].ToString();
            CalcAmount = System.Convert.ToDecimal(Data["cAmount"]);
            // A calculation amount of zero is replaced by 1, so dividing by it cannot throw
            // DivideByZeroException. Negative values are kept as read.
            if (CalcAmount == 0)
            {
                CalcAmount = 1;
            }
        }
    }
}
