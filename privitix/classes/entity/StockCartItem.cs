/*
 * Cart line for stock bookings that adds a product and an amount to CartItem.
 */
using System.Windows;
using static privitix.classes.Billing;

namespace privitix.classes.entity
{
    public class StockCartItem : CartItem
    {
        public int ProductId { get; set; }
        public decimal ProductAmount { get; set; }
        public string SoldCategoryDescription
        {
            // Shows the SoldCategory name; an undefined id shows as its number.
            get { return ( ( SoldCategory ) SoldCategoryId ) . ToString ( ); }
        }

        public StockCartItem()
        { }

    }
}
