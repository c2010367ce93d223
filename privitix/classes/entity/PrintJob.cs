/*
 * Bundles print settings with header, item and payment tables for one print job, which can be sent
 * as JSON. Each table setter renames the table to a fixed name and adds it to one shared DataSet.
 * GetInvoicePaymentTotal sums the payment rows.
 */
using System;
using System.Data;
using Newtonsoft.Json;


namespace privitix.classes.entity
{

    public class PrintData
    {
        DataSet _printData;

        const string HEADER_DATATABLE_NAME = "header";
        const string ITEM_DATATABLE_NAME = "items";
        const string PAYMENT_DATATABLE_NAME = "payments";

        /// <summary>
        /// The header and item tables start as empty tables outside the DataSet. The payment table
        /// starts null, which GetInvoicePaymentTotal relies on to return 0.
        /// </summary>
        DataTable _headerDataTable = new DataTable();
        DataTable _itemDataTable = new DataTable();
        DataTable _paymentDataTable;

        public PrintData()
        {
            _printData = new DataSet();
        }

        public DataTable HeaderDataTable
        {
            get { return _headerDataTable; }
            // The table is renamed and added to the shared DataSet. A DataTable can belong to only
            // one DataSet, and a second table named "header" in the same set throws. Setting null
            // clears only the field; the earlier table stays in the set.
            set
            {
                if (value != null)
                {
                    value.TableName = HEADER_DATATABLE_NAME;
                    _printData.Tables.Add(value);
                    _headerDataTable = _printData.Tables[HEADER_DATATABLE_NAME];
                }
                else
                {
                    _headerDataTable = null;
                }
            }
        }

        public DataTable ItemDataTable
        {
            get
            {
                return _itemDataTable;
            }

            // Same rules as HeaderDataTable, under the fixed name "items".
            set
            {
                if (value != null)
                {
                    value.TableName = ITEM_DATATABLE_NAME;
                    _printData.Tables.Add(value);
                    _itemDataTable = _printData.Tables[ITEM_DATATABLE_NAME];
                }
                else
                {
                    _itemDataTable = null;
                }
            }
        }

        public DataTable PaymentDataTable
        {
            get { return _paymentDataTable; }
            // Same rules as HeaderDataTable, under the fixed name "payments".
            set
            {
                if (value != null)
                {
                    value.TableName = PAYMENT_DATATABLE_NAME;
                    _printData.Tables.Add(value);
                    _paymentDataTable = _printData.Tables[PAYMENT_DATATABLE_NAME];
                }
                else
                {
                    _paymentDataTable = null;
                }

            }
        }
    }

    public class PrintJob
    {
        public PrintJobSettings Settings { get; set; }
        public PrintData Data { get; set; }

        public PrintJob()
        {
            Settings = new PrintJobSettings();
            Data = new PrintData();
        }

        /// <summary>
        /// Only the public Settings and Data members are serialized, so the private DataSet is left
        /// out and the tables appear through Data's public properties.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

        /// <summary>
        /// Returns 0 when there is no data or no payment table. Otherwise it adds up the Amount
        /// column, which must not be DBNull in any row.
        /// </summary>
        public decimal GetInvoicePaymentTotal()
        {
            decimal InvoicePaymentTotal;
            InvoicePaymentTotal = 0;
            if (Data == null || Data.PaymentDataTable == null)
            {
                return 0;
            }

            foreach (DataRow Row in Data.PaymentDataTable.Rows)
            {
                InvoicePaymentTotal += Convert.ToDecimal(Row["Amount"]);
            }
            return InvoicePaymentTotal;
        }
    }
}
