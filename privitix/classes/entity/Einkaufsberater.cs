/*
 * Builds a JSON export of sold line items from the local database and then marks the exported
 * invoices through a commit command. LoadData fills line_items and InvoiceIdList from one query.
 * ToString serializes the whole object with JavaScriptSerializer. CommitTransfer sends the
 * collected invoice ids back to the local database, so it covers only what LoadData gathered. The
 * class is flagged obsolete with a warning, not an error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Script.Serialization;

namespace privitix.classes.entity
{

    [Obsolete("This class is not used any more", false)]
    public class Einkaufsberater
    {
        public List<LineItem> line_items { get; set; }

        public List<long> InvoiceIdList { get; set; } = new List<long>();

        public Einkaufsberater()
        {
            line_items = new List<LineItem>();
        }

        public override string ToString()
        {

            // With no items there is nothing to send, so null is returned instead of JSON.
            // Otherwise every public readable property is serialized, InvoiceIdList included.
            if (line_items.Count == 0)
            {
                return null;
            }

            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(this);
        }

        public void LoadData()
        {
            DataTable dtLineItems = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.EinkaufsberaterExport(), DataBase.DatabaseType.LocaleDatabase);

            DataRow[] drItems = dtLineItems.Select();

            foreach (DataRow drItem in drItems)
            {
                line_items.Add(new LineItem(drItem));
                // One id is added per row, so an invoice with several items appears several times
                // in the list.
                InvoiceIdList.Add(Convert.ToInt64(drItem["ID_Invoice"]));
            }
        }

        public async System.Threading.Tasks.Task CommitTransfer()
        {
            await GlobalVars.DataBase.ExecuteNonQueryAsync(GlobalVars.SQLCommand.EinkaufsberaterCommitTransfer(InvoiceIdList), DataBase.DatabaseType.LocaleDatabase);
        }

        public class LineItem
        {
            private DateTime _receipt_Date;

            public long receipt_id { get; set; }
            /// <summary>
            /// The property is write-only, so the serializer skips it and the date reaches JSON
            /// only through the formatted receipt_date.
            /// </summary>
            public DateTime receipt_InputDate
            {
                set
                {
                    _receipt_Date = value;
                }
            }

            public string receipt_date
            {
                get { return _receipt_Date.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz"); }
            }

            public string plu { get; set; }
            public decimal net_price { get; set; }
            public decimal tax_amount { get; set; }
            public decimal quantity { get; set; }
            public string item_name { get; set; }

            public string organization_xref
            {
                get
                {
                    return GlobalVars.Setting.RestaurantId.ToString();
                }
            }

            public string costcenter_xref
            {
                get
                {
                    return GlobalVars.Setting.POSNR.ToString();
                }
            }

            public LineItem(DataRow drLineItem)
            {
                receipt_id = Convert.ToInt64(drLineItem["ID_Invoice"]);
                _receipt_Date = Convert.ToDateTime(drLineItem["solddate"]);
                plu = drLineItem["PLU"].ToString();
                quantity = Convert.ToDecimal(drLineItem["pieces"]);
                // NetTotal is a line total, so dividing by quantity gives a unit price; for
                // example, 10.00 over 4 pieces is 2.50. With zero pieces the total is kept, which
                // avoids dividing by zero.
                if (quantity != 0)
                {
                    net_price = Convert.ToDecimal(drLineItem["NetTotal"]) / quantity;
                }
                else
                {
                    net_price = Convert.ToDecimal(drLineItem["NetTotal"]);
                }
                // Tax is derived as gross minus net, e.g. 11.90 - 10.00 = 1.90.
                tax_amount = Convert.ToDecimal(drLineItem["GrossTotal"]) - Convert.ToDecimal(drLineItem["NetTotal"]);
                item_name = drLineItem["MenueDesc"].ToString();

            }
        }
    }

}
