/*
 * Carries one terminal payment's amount, invoice number and transaction date; MinValue marks an
 * unset number or date.
 */
using System;

namespace privitix.classes.entity
{
    internal class TerminalPayment
    {
        public Decimal Amount { get; set; }
        public long InvoiceNr { get; set; } = long.MinValue;
        public DateTime TransactionDate { get; set; } = DateTime.MinValue;

        public TerminalPayment()
        { }
    }
}
