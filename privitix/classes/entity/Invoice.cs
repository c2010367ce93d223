/*
 * Maps an invoice row into a list entry with date, customer, table, user, payment categories and
 * gross total. The constructor accepts rows from differently shaped queries. Only the id, date and
 * contact code columns are required; the others are read only when present.
 */
using Privitix.Languages;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;

namespace privitix.classes.entity
{
    public class Invoice
    {
        [JsonProperty("invoiceId")]
        public Int64 ID_Invoice { get; set; }
        public DateTime InvoiceDate { get; set; }
        public string Customer { get; set; }

        public string Table { get; set; }

        public string UserName { get; set; }

        public string PaymentCategories { get; set; }

        public decimal GrossTotal { get; set; }

        public bool IsTable { get; set; } = false;

        public string InvoiceDateToString
        {
            get
            {
                if (InvoiceDate.Year == DateTime.Now.Year)
                {
                    return InvoiceDate.ToString("dd.MM HH:mm");
                }
                return InvoiceDate.ToString("dd.MM.yy HH:mm");
            }

        }


        public Invoice() { }

        public Invoice(DataRow Data)
        {
            // The direct casts need the columns to hold exactly Int64 and DateTime values; any
            // other type throws InvalidCastException.
            ID_Invoice = (Int64)Data["ID_Invoice"];
            InvoiceDate = (DateTime)Data["InvoiceDate"];

            // Customer stays null when the contact code matches Resources.tunknown, ignoring case.
            if (!Convert.IsDBNull(Data["ContactCode"].ToString()) && !Data["ContactCode"].ToString().Equals(Resources.tunknown, StringComparison.OrdinalIgnoreCase))
            {
                Customer = Data["ContactCode"].ToString();
            }
            if (Data.Table.Columns.Contains("TableDesc"))
            {
                Table = Data["TableDesc"].ToString();
 
                // Table receives the text even for a null TableDesc, but IsTable becomes true only
                // when the column holds a real value.
                if (!Convert.IsDBNull(Data["TableDesc"]))
                {
                    IsTable = true;
                }
            }
            
            if (Data.Table.Columns.Contains("UserName"))
            {
                UserName = Data["UserName"].ToString();
            }
            // GrossTotal takes precedence; Amount is the fallback for queries that lack it.
            if (Data.Table.Columns.Contains("GrossTotal"))
            {
                GrossTotal = Convert.ToDecimal(Data["GrossTotal"]);
            }
            else if (Data.Table.Columns.Contains("Amount"))
            {
                GrossTotal = Convert.ToDecimal(Data["Amount"]);
            }
            if (Data.Table.Columns.Contains("PaymentCategories"))
            {
                PaymentCategories = Data["PaymentCategories"].ToString();
            }
        }

    }
}
