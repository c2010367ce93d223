/*
 * Holds a voucher code with its original and remaining value; the code-only constructor fetches
 * the value through WebTransfer and starts with all of it remaining.
 */
using System;
using System.Data.SqlClient;

namespace privitix.classes.entity
{
    public class Voucher
    {
        public String Code {get;set;}
        public Decimal Value { get; set; }
        public Decimal CurrentValue { get; set; }
        public Voucher()
        { }

        /// <summary>
        /// Calls GetVoucherValue while the object is being built.
        /// </summary>
        public Voucher(String VoucherCode)
        {
            this . Code = VoucherCode;
            this . Value = GlobalVars . WebTransfer . GetVoucherValue ( VoucherCode );
            this . CurrentValue = this . Value;
        }

        public Voucher(String VCode, Decimal VValue, Decimal VCurrentValue)
        {
            this . Code = VCode;
            this . Value = VValue;
            this . CurrentValue = VCurrentValue;
        }
    }
}
