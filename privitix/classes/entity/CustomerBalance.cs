/*
 * Plain holder of a customer's balance and the time of the customer's last transaction.
 */
using System;

namespace privitix.classes.entity
{
    public class CustomerBalance
    {
        public int Id { get; set; }
        public DateTime LastTransaction { get; set; }
        public decimal Balance { get; set; }


        public CustomerBalance() { }
    }
}
