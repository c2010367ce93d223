/*
 * Loads one cashbook period from the web transfer service: an opening balance, the period's rows
 * and the newest record date. The rows become CashbookRecord objects that carry a running balance.
 * StartDate and EndDate must be set before GetData runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace privitix.classes.entity
{
    public class Cashbook
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime LastRecordDate { get; set; }
        public decimal StartBalance { get; set; }
        public decimal EndBalance {
            get
            {
                return StartBalance + Records.Sum(q => q.Amount);
            }
        }
        public List<CashbookRecord> Records { get; set; } = new List<CashbookRecord>();

        public void GetData()
        {
            // Get Data
            StartBalance = GlobalVars.WebTransfer.CashBookBalance(StartDate, null, 0);
            DataSet ds = GlobalVars.WebTransfer.CashBook(StartDate, EndDate, null, 0);
            LastRecordDate = GlobalVars.WebTransfer.CashBookLastRecordDate();
            ds.Tables[0].TableName = "CashBook";

            CashbookRecord LastRecord = null;
            // Rows are sorted by date, then record number, because each record's balance chains
            // from the one before it. Rows are appended to Records.
            foreach (System.Data.DataRow dr in ds.Tables[0].Select(null, "Recorddate,RecordNr"))
            {
                CashbookRecord Record = new CashbookRecord(dr, LastRecord);

                if (LastRecord == null)
                {
                    // The constructor chains balances from zero, so the first record adds
                    // StartBalance here and later ones inherit it. StartBalance 100 with amounts
                    // +20 and -5 gives balances 120 and 115.
                    Record.Balance = StartBalance + Record.Amount;
                }

                Records.Add(Record);
                LastRecord = Record;
            }
        }

        public int GetMaxRecordNr()
        {
            if (Records.Count > 0)
            {
                return Records.Max(q => q.Number);
            }
            return -1;
        }
    }
}
