/*
 * Links one sale to one item, whose id comes from the ID_BuffetMenue column. SaleProductInfo holds
 * the pieces, price and text of a product.
 */
using System;
using System.Data;

namespace privitix.classes.entity
{
public class SaleItem
{
    #region Properties

    public int SaleId { get; set; }
    public int ItemId { get; set; }


    #endregion Properties

    #region Constructors

    public SaleItem()
    {
    }

    public SaleItem(DataRow drSaleProduct)
    {
        SaleId = Convert.ToInt32(drSaleProduct["ID_Sale"]);
        ItemId = Convert.ToInt32(drSaleProduct["ID_BuffetMenue"]);
    }

    #endregion Constructors
}

internal class SaleProductInfo
{
    public decimal Pieces { get; set; }
    public decimal Price { get; set; }
    public string ProductText { get; set; }
}
}
