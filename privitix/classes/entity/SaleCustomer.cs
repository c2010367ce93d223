/*
 * Links one sale to one customer contact, read from the ID_Sale and ID_Contact columns of a row or
 * set directly.
 */
using System;
using System.Data;

namespace privitix.classes.entity
{
public class SaleCustomer
{
    #region Constructors

    public SaleCustomer()
    {
    }

    public SaleCustomer(DataRow drSaleCustomer)
    {
        SaleId = Convert.ToInt32(drSaleCustomer["ID_Sale"]);
        CustomerId = Convert.ToInt32(drSaleCustomer["ID_Contact"]);
    }

    #endregion Constructors

    #region Properties

    public int SaleId { get; set; }
    public int CustomerId { get; set; }

    #endregion Properties
}
}
