/*
 * Builds a JSON export of receipts with their line items and payments from the local database,
 * then marks those invoices through a commit command. LoadData runs one query that returns two
 * tables, item rows and payment rows. It groups the item rows into Receipt objects by invoice id
 * and attaches each invoice's payments. ToString serializes the result with Newtonsoft.Json, and
 * CommitTransfer sends the gathered invoice ids back. Numbers are written as strings in a fixed US
 * culture, so the decimal separator is a dot whatever the machine's culture.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Web.Script.Serialization;

namespace privitix.classes.entity
{
    public class EinkaufsberaterV2
    {

        /// <summary>
        /// All nested types share this culture for number formatting, so 2.5 is written as "2.5"
        /// even on a machine that uses a comma decimal separator.
        /// </summary>
        public static CultureInfo EXPORT_CULTURE = CultureInfo.CreateSpecificCulture("en-US");

        [JsonProperty("receipts")]
        public List<Receipt> Receipts = new List<Receipt>();

        /// <summary>
        /// Kept out of the JSON; it only feeds CommitTransfer.
        /// </summary>
        [JsonIgnore]
        public List<long> InvoiceIdList { get; set; } = new List<long>();

        public EinkaufsberaterV2()
        {
            Receipts = new List<Receipt>();
        }

        public override string ToString()
        {

            // Returns null for an empty export rather than an empty receipts array.
            if (Receipts.Count == 0)
            {
                return null;
            }

            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        public void LoadData()
        {
            DataSet receiptsAndPayments = GlobalVars.DataBase.ExecuteGetDataSet(GlobalVars.SQLCommand.EinkaufsberaterV2Export(), DataBase.DatabaseType.LocaleDatabase);
            DataTable dtReceipts = receiptsAndPayments.Tables[0];
            DataTable dtPayments = receiptsAndPayments.Tables[1];

            // id tracks the invoice currently being built. Item rows must arrive grouped by
            // ID_Invoice, because a change of id closes the current receipt and opens a new one.
            long id = 0;
            int itemNumber = 0;
            Receipt ereceipt = null;

            foreach (DataRow drItem in dtReceipts.Rows)
            {
                // Bondaten zusammenfassen
                if (id != Convert.ToInt64(drItem["ID_Invoice"]))
                {
                    id = Convert.ToInt64(drItem["ID_Invoice"]);
                    if (ereceipt != null)
                    {
                        Receipts.Add(ereceipt);
                        ereceipt = null;
                    }

                    // Line numbers restart at 1 for each receipt. Rows for invoices 5, 5, 7 give
                    // receipt 5 with items 1 and 2, and receipt 7 with item 1.
                    itemNumber = 0;

                    ereceipt = new Receipt(drItem);

                    // Each id is added once per invoice, not once per row.
                    InvoiceIdList.Add(Convert.ToInt64(drItem["ID_Invoice"]));

                    // Payments are matched by filtering the payments table with an expression
                    // built from the receipt number, which holds the invoice id.
                    DataRow[] resultPayments = dtPayments.Select("ID_Invoice=" + ereceipt.ReceiptNumber);
                    decimal totalReceiptAmount = 0;
                    foreach (DataRow dr in resultPayments)
                    {
                        ereceipt.Payments.Add(new Payment(dr));
                        totalReceiptAmount += Convert.ToDecimal(dr["Amount"]);

                    }

                    // The receipt total is the sum of its payments, not of its line items; for
                    // example, payments of 20.00 and 3.80 give "23.80".
                    ereceipt.TotalReceiptAmount = totalReceiptAmount.ToString(EXPORT_CULTURE);

                }

                itemNumber++;
                ereceipt.LineItems.Add(new LineItem(drItem, itemNumber));
            }

            // The loop stores a receipt only when the next one starts, so the last receipt is
            // added here.
            if (ereceipt != null)
            {
                Receipts.Add(ereceipt);
                ereceipt = null;
            }
        }

        public async System.Threading.Tasks.Task CommitTransfer()
        {
            await GlobalVars.DataBase.ExecuteNonQueryAsync(GlobalVars.SQLCommand.EinkaufsberaterCommitTransfer(InvoiceIdList), DataBase.DatabaseType.LocaleDatabase);
        }

        public class Receipt
        {
            [JsonProperty("client_identifier")]
            public String ClientIdentifier { get; set; }

            [JsonProperty("receipt_number")]
            public String ReceiptNumber { get; set; }

            /// <summary>
            /// Holds an ISO-style local time with milliseconds and UTC offset; sales_date repeats
            /// the same value.
            /// </summary>
            [JsonProperty("receipt_issued_at")]
            public string ReceiptIssuedAt { get; set; }

            [JsonProperty("sales_date")]
            public string SalesDate
            {
                get { return ReceiptIssuedAt; }
            }

            [JsonProperty("table_identifier")]
            public String TableIdentifier { get; set; }

            [JsonProperty("total_receipt_amount")]
            public String TotalReceiptAmount { get; set; }

            [JsonProperty("cash_register_identifier")]
            public String CashRegisterIdentifier { get; set; }

            [JsonProperty("revenue")]
            public bool Revenue { get; set; } = true;

            [JsonProperty("line_items")]
            public List<LineItem> LineItems { get; set; } = new List<LineItem>();

            [JsonProperty("payments")]
            public List<Payment> Payments { get; set; } = new List<Payment>();


            public Receipt()
            {

            }

            public Receipt(DataRow drItem)
            {

                ReceiptNumber = drItem["ID_Invoice"].ToString();
                ReceiptIssuedAt = Convert.ToDateTime(drItem["SoldDate"]).ToString("yyyy-MM-ddTHH:mm:ss.fffzzz");
                TableIdentifier = drItem["TableDesc"].ToString();
                // Sold category 1, or any category from 90 upward, counts as revenue; category 2,
                // for example, sets Revenue to false.
                if (Convert.ToInt32(drItem["ID_SoldCategory"]) == 1 || Convert.ToInt32(drItem["ID_SoldCategory"]) >= 90)
                {
                    Revenue = true;
                }
                else
                {
                    Revenue = false;
                }
                CashRegisterIdentifier = drItem["PosNr"].ToString();
                ClientIdentifier = GlobalVars.Setting.RestaurantId.ToString();
            }

        }


        public class LineItem
        {
            [JsonProperty("line_item_number")]
            public String LineItemNumber { get; set; }

            [JsonProperty("created_at")]
            public string CreatedAt { get; set; }

            [JsonProperty("plu")]
            public String Plu { get; set; }

            /// <summary>
            /// The decimal stays out of the JSON, and the string form below is serialized instead,
            /// formatted with the export culture. NetPrice follows the same pattern.
            /// </summary>
            [JsonIgnore]
            public decimal Quantity { get; set; }
            [JsonProperty("quantity")]
            public string quantity
            {
                get { return Quantity.ToString(EXPORT_CULTURE); }
            }

            [JsonIgnore]
            public decimal NetPrice { get; set; }
            [JsonProperty("net_price_each")]
            public string netPrice
            {
                get { return NetPrice.ToString(EXPORT_CULTURE); }
            }

            [JsonProperty("name")]
            public String Name { get; set; }

            [JsonProperty("tax_percentage")]
            public String TaxPercentage { get; set; }

            [JsonProperty("major_group_identifier")]
            public String MajorGroupIdentifier { get; set; }

            [JsonProperty("major_group_name")]
            public String MajorGroupName { get; set; }

            [JsonProperty("product_group_identifier")]
            public String ProductGroupIdentifier { get; set; }

            [JsonProperty("product_group_name")]
            public String ProductGroupName { get; set; }

            /// <summary>
            /// ordered_at mirrors created_at; both come from the row's order date.
            /// </summary>
            [JsonProperty("ordered_at")]
            public string OrderedAt
            {
                get{ return CreatedAt; }
            }


            public LineItem(DataRow drLineItem, int itemNumber)
            {
                LineItemNumber = itemNumber.ToString();
                CreatedAt = Convert.ToDateTime(drLineItem["OrderDate"]).ToString("yyyy-MM-ddTHH:mm:ss.fffzzz");
                Plu = drLineItem["PLU"].ToString();
                Quantity = Convert.ToDecimal(drLineItem["Quantity"]);
                // NetTotal is the line total, so the unit price is the total divided by the
                // quantity, e.g. 10.00 / 4 = 2.5. With quantity 0 the total is kept, which avoids
                // dividing by zero.
                if (Quantity != 0)
                {
                    NetPrice = Convert.ToDecimal(drLineItem["NetTotal"]) / Quantity;
                }
                else
                {
                    NetPrice = Convert.ToDecimal(drLineItem["NetTotal"]);
                }
                Name = drLineItem["MenueDesc"].ToString();
                // Passing the export culture keeps a dot decimal separator in rates such as 7.5.
                TaxPercentage = Convert.ToString(drLineItem["Tax"], EXPORT_CULTURE);
                MajorGroupIdentifier = drLineItem["ID_MainCategory"].ToString();
                MajorGroupName = drLineItem["MainCategoryDesc"].ToString();
                ProductGroupIdentifier = drLineItem["ID_BuffetCategory"].ToString();
                ProductGroupName = drLineItem["BuffetCategoryDesc"].ToString();
            }
        }

        public class Payment
        {
            [JsonProperty("payment_method_identifier")]
            public string PaymentMethodIdentifier { get; set; }

            [JsonProperty("payment_method_name")]
            public string PaymentMethodName { get; set; }

            [JsonProperty("amount")]
            public string Amount { get; set; }

            [JsonProperty("revenue")]
            public bool Revenue { get; set; }

            public Payment(DataRow drPayment)
            {
                PaymentMethodIdentifier = drPayment["ID_ContactPaymentCategory"].ToString();
                PaymentMethodName = drPayment["PaymentCategoryDesc"].ToString();
                Amount = Convert.ToDecimal(drPayment["Amount"]).ToString(EXPORT_CULTURE);

                // A payment counts as revenue unless its amount is exactly zero.
                Revenue = Convert.ToDecimal(drPayment["Amount"]) == 0 ? false : true;
            }

        }
    }

}
