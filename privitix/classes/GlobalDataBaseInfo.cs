/*
 * Holds fixed lists of table names and SQL fragments that describe which tables are transferred
 * and archived, plus an enum of connection kinds. Every property builds a new array on each read,
 * so a caller can change what it gets without affecting later reads.
 */
using System;

namespace privitix.classes
{
    static class GlobalDataBaseInfo
    {
        public enum ConnType
        {
            Kassa = 0,
            Kassenarchiv = 1,
            ZentraleDB = 2,
            zentraleArchivDB = 3
        }

        public static string[] TransferTables
        {
            get { return new string[] { "tContactAmount" }; }
        }

        /// <summary>
        /// Two rows aligned by column: row 0 is a table name and row 1 is the key column for that
        /// table, so [0,2] tContactSupport pairs with [1,2] ID_Invoice.
        /// </summary>
        public static string[,] InvoiceTransferTables
        {
            get { return new string[,] { { "tBuffetMenueSold", "tInvoiceContactPayments","tContactSupport", "tInvoiceContactRequestNrs", "tInvoiceContact" }, { "ID_Invoice", "ID_InvoiceContact", "ID_Invoice", "ID_InvoiceContact", "ID_InvoiceContact" } }; }
        }

        /// <summary>
        /// The name from TransferTables followed by row 0 of InvoiceTransferTables, in the same
        /// order.
        /// </summary>
        public static string[] AllTransferTables
        {
            get { return new string[] { "tContactAmount", "tBuffetMenueSold", "tInvoiceContactPayments","tContactSupport", "tInvoiceContactRequestNrs", "tInvoiceContact" }; }
        }

        public static string[] AllTables
        {
            get { return new string[] { "tCashBook", "tCashierClose", "tCashierCloseHeader", "tContactAmount", "tBuffetMenueSold", "tInvoiceContactPayments", "tContactSupport", "tInvoiceContactRequestNrs", "tInvoiceContact" }; }
        }

        /// <summary>
        /// Five rows by six columns, read by column index: table, WHERE condition, LEFT JOIN to
        /// tInvoiceContact, an extra ON condition that starts with AND so it continues that join,
        /// and the ID column.
        /// </summary>
        public static string[,] ArchiveTables
        {
            get
            {
                // The cutoff is today minus 30 days and is recomputed on every read.
                string sDate = Utils.SQLDate(DateTime.Today.AddDays(-30));
                return new string[,] { 
                    {"tContactAmount", "tInvoiceContact", "tBuffetMenueSold", "tInvoiceContactPayments", "tContactSupport", "tInvoiceContactRequestNrs"}, 
                    {"cDate<" + sDate+" AND NOT ID_ONLINE IS NULL", "InvoiceDate<" + sDate+ " AND NOT ID_ONLINE IS NULL", "solddate<" + sDate + " AND tInvoiceContact.ID_InvoiceContact IS NULL", "tInvoiceContact.ID_InvoiceContact IS NULL","SupportDate<" + sDate + " AND tInvoiceContact.ID_InvoiceContact IS NULL", "tInvoiceContact.ID_InvoiceContact IS NULL"},
                    {"", "", " LEFT JOIN tInvoiceContact ON tInvoiceContact.ID_Invoice=tBuffetMenueSold.ID_Invoice", " LEFT JOIN tInvoiceContact ON tInvoiceContact.ID_InvoiceContact=tInvoiceContactPayments.ID_InvoiceContact" , " LEFT JOIN tInvoiceContact ON tInvoiceContact.ID_Invoice=tContactSupport.ID_Invoice", " LEFT JOIN tInvoiceContact ON tInvoiceContact.ID_InvoiceContact=tInvoiceContactRequestNrs.ID_InvoiceContact"},
                    {"", "", " AND tInvoiceContact.OPOSNR=tBuffetMenueSold.OPOSNR", " AND tInvoiceContact.OPOSNR=tInvoiceContactPayments.OPOSNR", " AND tInvoiceContact.OPOSNR=tContactSupport.OPOSNR", " AND tInvoiceContact.OPOSNR=tInvoiceContactRequestNrs.OPOSNR"},
                    {"ID_ContactAmount", "ID_InvoiceContact", "ID_BuffetSold", "ID_InvoiceContactPayment", "ID_ContactSupport", "ID_InvoiceContact"}
                };
            }
        }

    }
}
