/*
 * Maps one cashbook row to a record with a signed amount, a tax value and a balance that chains
 * from the previous record.
 */
using System;
using System.Data;

namespace privitix.classes.entity
{
    public class CashbookRecord
    {
        public int Id { get; set; }
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public string Note { get; set; }
        public decimal? AmountIn { get; set; }
        public decimal? AmountOut { get; set; }
        public decimal Amount { get; set; }
        public decimal Balance { get; set; }
        public decimal? Tax { get; set; }
        public string User { get; set; }

        public bool IsDirty { get; set; }
        public bool AllowUpdate { get; set; }

        public CashbookRecord() { }
        public CashbookRecord(DataRow Data, CashbookRecord PreviousRecord)
        {
            Id = Convert.ToInt32(Data["ID_CashBook"]);
            Number = Convert.ToInt32(Data["recordNr"]);
            Date = Convert.ToDateTime(Data["RecordDate"]);
            Note = Data["RecordDesc"].ToString();

            // AmountIn wins when both columns hold values. Deposits count positive and withdrawals
            // negative. When both columns are null, Amount stays 0.
            if (!Convert.IsDBNull(Data["AmountIn"]))
            {
                AmountIn = Convert.ToDecimal(Data["AmountIn"]);
                Amount = AmountIn.Value;
            }
            else if (!Convert.IsDBNull(Data["AmountOut"]))
            {
                AmountOut = Convert.ToDecimal(Data["AmountOut"]);
                Amount = -AmountOut.Value;
            }
            // Balance is the previous balance plus this amount, so records must be built in order.
            // With no predecessor it is just Amount; for example, AmountOut 5 gives -5.
            if(PreviousRecord != null)
            {
                Balance = Amount + PreviousRecord.Balance;
            }
            else
            {
                Balance = Amount;
            }
           
            if (!Convert.IsDBNull(Data["Tax"]))
            {
                Tax = Convert.ToDecimal(Data["Tax"]);
            }
            else
            {
                // A null tax becomes 0 rather than staying null, so Tax always has a value after
                // this constructor.
                Tax = new decimal();
            }

            User = Data["cUser"].ToString();
        }
    }
}
