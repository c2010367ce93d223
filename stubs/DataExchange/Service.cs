// Stands in for the central web service (dataexchange): the operations that the till calls. What
// the till reads comes from the restaurant's data file; what it sends is kept, one file per call in
// the folder for received calls, and replayed from there on start, so online ids, vouchers, the
// online cash book and the sent invoices and day closes outlast a restart.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace DataExchangeStub
{
    /// <summary>
    /// Routes each call by operation name to a handler in a lookup table; Answer runs the handler
    /// under a lock and, only for operations that change state, writes the request under a
    /// six-digit running number so the constructor can feed those files back through the same
    /// handlers in name order. One counter hands out every online id, voucher code, sale code and
    /// cash book id, so replaying in the original order gives back the same numbers. A document,
    /// cash entry, top-up or day close sent again by the same till gets its earlier id, not a new
    /// one.
    /// </summary>
    public class Service
    {
        private class DayClose
        {
            public int OnlineId, PosNr, LocalId;
            public string User, Invoices;
            public DateTime Date;
            public bool Exported;
        }

        private readonly Restaurant m_data;
        private readonly string m_folder;
        private readonly Dictionary<string, Func<Call, object>> m_operations;
        /// <summary>Operations without result (void in the proxy).</summary>
        private readonly HashSet<string> m_void = new HashSet<string> { "SetPosStarted", "SetPosClosed", "UpdateDone", "SetTourState" };
        /// <summary>Operations whose calls change what the service holds; they are kept and replayed.</summary>
        private readonly HashSet<string> m_kept = new HashSet<string> { "SendInvoices", "SendOrders", "SendStockTakings", "SendDeliveryNote", "SendCashData",
            "SendBankTransfer", "SendDayClose", "SetExportSucceed", "SendContactAmount", "SendTransferDetails", "SendEvent", "SetPosStarted", "SetPosClosed",
            "UpdateDone", "UploadRKSVJson", "SetTableBookingOrderItemRecieved", "SetTourState", "CreateSaleCode", "CreateVoucher", "DecreaseVoucher",
            "UpdateCashBookData" };
        private int m_calls;
        private int m_lastId;
        /// <summary>Online id of a record already received (operation, till and local key).</summary>
        private readonly Dictionary<string, int> m_received = new Dictionary<string, int>();
        private readonly List<DataSet> m_invoices = new List<DataSet>();
        private readonly List<int> m_invoicePos = new List<int>();
        private readonly List<DayClose> m_dayCloses = new List<DayClose>();
        private readonly List<Tuple<int, decimal, DateTime>> m_contactAmounts = new List<Tuple<int, decimal, DateTime>>();
        private readonly Dictionary<string, decimal> m_vouchers = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int> m_saleCodes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly DataTable m_cashBook = new DataTable("CashBook");

        public Service(Restaurant Data, string Folder)
        {
            m_data = Data;
            m_folder = Folder;
            m_cashBook.Columns.Add("ID_CashBook", typeof(int));
            m_cashBook.Columns.Add("RecordNr", typeof(int));
            m_cashBook.Columns.Add("RecordDate", typeof(DateTime));
            m_cashBook.Columns.Add("RecordDesc", typeof(string));
            m_cashBook.Columns.Add("AmountIn", typeof(decimal));
            m_cashBook.Columns.Add("AmountOut", typeof(decimal));
            m_cashBook.Columns.Add("Tax", typeof(decimal));
            m_cashBook.Columns.Add("cUser", typeof(string));
            m_cashBook.Columns.Add("ID_ContactPaymentCategory", typeof(int));
            m_cashBook.Columns.Add("PosNr", typeof(int));
            m_cashBook.Columns.Add("CalcDayDiff", typeof(bool));

            m_operations = new Dictionary<string, Func<Call, object>>
            {
                { "Version", c => m_data.Version },
                { "DataBaseSetup", c => m_data.Schema() },
                { "IsActive", c => false },
                { "POSSetting", c => c.I("LocationId") == 0 || c.I("LocationId") == m_data.Id ? Delivered("POSSetting", true) : new DataSet("POSSetting") },
                { "POSPrintSetting", POSPrintSetting },
                { "RestaurantData", Changes },
                { "CustomerData", Changes },
                { "ImageData", Changes },
                { "SaleData", Changes },
                { "StockData", Changes },
                { "Preorder", c => Delivered(c, "Location") },
                { "TableBookings", c => Delivered(c, "Location") },
                { "TableBookingOrderItems", c => Delivered(c, "Location") },
                { "TourData", c => Delivered(c, "Location") },
                { "GetAmountAllEmployee", GetAmountAllEmployee },
                { "GetCustomerBalance", GetCustomerBalance },
                { "SaleDataById", c => Sale(c.I("SaleId")) },
                { "SaleDataByCode", c => Sale(m_saleCodes.TryGetValue(c.S("Code") ?? string.Empty, out int saleId) ? saleId : 0) },
                { "CreateSaleCode", CreateSaleCode },
                { "MaxInvoiceNumber", MaxInvoiceNumber },
                { "InvoiceList", InvoiceList },
                { "SendInvoices", c => Documents(c, "XMLInvoice", true) },
                { "SendOrders", c => Documents(c, "XMLOrder", false) },
                { "SendStockTakings", c => Documents(c, "XMLStockTaking", false) },
                { "SendDeliveryNote", c => Documents(c, "XMLDeliveryNote", false) },
                { "SendCashData", SendCashData },
                { "SendContactAmount", SendContactAmount },
                { "SendDayClose", SendDayClose },
                { "OpenDayClose", c => string.Join(",", m_dayCloses.Where(d => !d.Exported && d.PosNr == c.I("POSNr")).Select(d => d.OnlineId)) },
                { "ExportData", ExportData },
                { "SetExportSucceed", SetExportSucceed },
                { "SendTransferDetails", c => ++m_lastId },
                { "SendEvent", c => ++m_lastId },
                { "SendBankTransfer", c => true },
                { "UploadRKSVJson", c => true },
                { "SetPosStarted", c => null },
                { "SetPosClosed", c => null },
                { "UpdateDone", c => null },
                { "SetTourState", c => null },
                { "SetTableBookingOrderItemRecieved", c => new DataSet("SetTableBookingOrderItemRecieved") },
                { "CreateVoucher", CreateVoucher },
                { "GetVoucherValue", c => m_vouchers.TryGetValue(c.S("VoucherCode") ?? string.Empty, out decimal value) ? value : 0m },
                { "DecreaseVoucher", DecreaseVoucher },
                { "GetCashBookBalance", GetCashBookBalance },
                { "GetCashBookData", GetCashBookData },
                { "GetCashBookLastRecordDate", c => m_cashBook.Rows.Count == 0 ? DateTime.MinValue : m_cashBook.Rows.Cast<DataRow>().Max(r => (DateTime)r["RecordDate"]) },
                { "UpdateCashBookData", UpdateCashBookData },
            };

            Directory.CreateDirectory(m_folder);
            foreach (string file in Directory.GetFiles(m_folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
            {
                Call call = Call.Parse(File.ReadAllText(file));
                m_operations[call.Operation](call);
                m_calls++;
            }
        }

        public IEnumerable<string> Operations
        {
            get { return m_operations.Keys; }
        }

        /// <summary>Answers one call; a call that changes what the service holds is kept first.</summary>
        public string Answer(Call Call)
        {
            Func<Call, object> operation;
            if (!m_operations.TryGetValue(Call.Operation, out operation))
                throw new SoapFault("soap:Client", "Server did not recognize the value of HTTP Header SOAPAction: " + Call.SERVICE_NS + Call.Operation + ".");
            lock (this)
            {
                object result = operation(Call);
                if (m_kept.Contains(Call.Operation))
                {
                    m_calls++;
                    File.WriteAllText(Path.Combine(m_folder, m_calls.ToString("000000", CultureInfo.InvariantCulture) + "_" + Call.Operation + ".xml"), Call.Element.OuterXml, new UTF8Encoding(false));
                }
                return Call.Response(result, m_void.Contains(Call.Operation));
            }
        }

        #region Daten des Restaurants
        private bool IsHere(Call Call, string Parameter)
        {
            return Call.I(Parameter) == m_data.Id;
        }

        /// <summary>The tables that the data file gives to the operation, with or without rows.</summary>
        private DataSet Delivered(string Operation, bool WithRows)
        {
            DataSet data = new DataSet(Operation);
            foreach (Restaurant.Table table in m_data.Tables.Where(t => t.Operation == Operation))
                data.Tables.Add(m_data.ToDataTable(table, WithRows));
            data.AcceptChanges();
            return data;
        }

        private DataSet Delivered(Call Call, string LocationParameter)
        {
            return IsHere(Call, LocationParameter) ? Delivered(Call.Operation, true) : new DataSet(Call.Operation);
        }

        /// <summary>
        /// Master data: all rows with TransferAll, otherwise the rows changed since MinChangeDate,
        /// which are all of them when the data file changed since then and none otherwise.
        /// </summary>
        private object Changes(Call Call)
        {
            if (!IsHere(Call, "Location"))
                return new DataSet(Call.Operation);
            return Delivered(Call.Operation, Call.B("TransferAll") || m_data.Changed > Call.T("MinChangeDate"));
        }

        /// <summary>Print layouts of one till, or of all tills of the location with PosNr 0.</summary>
        private object POSPrintSetting(Call Call)
        {
            DataSet data = Delivered(Call, "LocationId");
            int posNr = Call.I("PosNr");
            foreach (DataTable table in data.Tables)
            {
                if (posNr != 0 && table.Columns.Contains("PosNr"))
                {
                    foreach (DataRow row in table.Select("PosNr<>" + posNr.ToString(CultureInfo.InvariantCulture)))
                        row.Delete();
                }
            }
            data.AcceptChanges();
            return data;
        }

        /// <summary>Card balance of each customer: the data file's amount and what was topped up since.</summary>
        private DataTable CurrentAmounts()
        {
            DataTable amounts = m_data.ToDataTable(m_data.Find("tContactCurrentAmount"), true);
            foreach (Tuple<int, decimal, DateTime> topUp in m_contactAmounts)
            {
                DataRow row = amounts.Rows.Find(topUp.Item1);
                if (row == null)
                    row = amounts.Rows.Add(topUp.Item1, 0m, topUp.Item3);
                row["amount"] = (decimal)row["amount"] + topUp.Item2;
                if (Convert.IsDBNull(row["cDate"]) || (DateTime)row["cDate"] < topUp.Item3)
                    row["cDate"] = topUp.Item3;
            }
            amounts.AcceptChanges();
            return amounts;
        }

        private object GetAmountAllEmployee(Call Call)
        {
            DataSet data = new DataSet("GetAmountAllEmployee");
            if (IsHere(Call, "Location"))
                data.Tables.Add(CurrentAmounts());
            return data;
        }

        private object GetCustomerBalance(Call Call)
        {
            DataSet data = new DataSet("CustomerBalance");
            DataTable balance = data.Tables.Add("Balance");
            balance.Columns.Add("Balance", typeof(decimal));
            balance.Columns.Add("LastTransaction", typeof(DateTime));
            DataRow amount = CurrentAmounts().Rows.Find(Call.I("CustomerId"));
            if (IsHere(Call, "Location") && amount != null)
                balance.Rows.Add(amount["amount"], amount["cDate"]);
            data.AcceptChanges();
            return data;
        }

        private DataTable Sale(int SaleId)
        {
            DataTable sales = m_data.ToDataTable(m_data.Find("tSales"), true);
            foreach (DataRow row in sales.Select("ID_Sale<>" + SaleId.ToString(CultureInfo.InvariantCulture)))
                row.Delete();
            sales.AcceptChanges();
            return sales;
        }

        private object CreateSaleCode(Call Call)
        {
            string code = "S" + (++m_lastId).ToString("00000000", CultureInfo.InvariantCulture);
            m_saleCodes[code] = Call.I("SaleId");
            return code;
        }
        #endregion

        #region Von der Kasse gesendet
        /// <summary>
        /// Documents sent as a table of key and XML (invoices, orders, stock takings, delivery
        /// notes): each gets an online id, a document sent again keeps its id. The answer holds
        /// the key column and ID_Online.
        /// </summary>
        private object Documents(Call Call, string Parameter, bool IsInvoice)
        {
            DataTable documents = Call.Table(Parameter);
            string key = documents.Columns[0].ColumnName;
            DataTable result = new DataTable(Parameter);
            result.Columns.Add(key, typeof(long));
            result.Columns.Add("ID_Online", typeof(int));
            int posNr = Call.I("POSNr");
            foreach (DataRow row in documents.Rows)
            {
                string received = Call.Operation + "/" + posNr + "/" + row[key];
                int onlineId;
                if (!m_received.TryGetValue(received, out onlineId))
                {
                    onlineId = ++m_lastId;
                    m_received[received] = onlineId;
                    if (IsInvoice)
                    {
                        DataSet document = new DataSet();
                        document.ReadXml(new StringReader(row[Parameter].ToString()), XmlReadMode.ReadSchema);
                        m_invoices.Add(document);
                        m_invoicePos.Add(posNr);
                    }
                }
                result.Rows.Add(row[key], onlineId);
            }
            result.AcceptChanges();
            return result;
        }

        private object SendCashData(Call Call)
        {
            DataSet sent = Call.Set("dsOD");
            DataSet data = new DataSet("CashData");
            DataTable result = data.Tables.Add("tCashBook");
            result.Columns.Add("ID_CashBook", typeof(int));
            result.Columns.Add("ID_Online", typeof(int));
            if (sent != null && sent.Tables.Count > 0)
            {
                foreach (DataRow row in sent.Tables[0].Rows)
                {
                    string received = "SendCashData/" + Call.I("Location") + "/" + row["ID_CashBook"];
                    int onlineId;
                    if (!m_received.TryGetValue(received, out onlineId))
                        m_received[received] = onlineId = ++m_lastId;
                    result.Rows.Add(row["ID_CashBook"], onlineId);
                }
            }
            data.AcceptChanges();
            return data;
        }

        private object SendContactAmount(Call Call)
        {
            string received = "SendContactAmount/" + Call.I("POSNr") + "/" + Call.I("ID_ContactAmount");
            int onlineId;
            if (!m_received.TryGetValue(received, out onlineId))
            {
                m_received[received] = onlineId = ++m_lastId;
                m_contactAmounts.Add(Tuple.Create(Call.I("ID_Person"), Call.D("amount"), Call.T("cDate")));
            }
            return onlineId;
        }

        private object SendDayClose(Call Call)
        {
            DayClose dayClose = m_dayCloses.FirstOrDefault(d => d.PosNr == Call.I("POSNr") && d.LocalId == Call.I("ID_DayClose"));
            if (dayClose == null)
            {
                dayClose = new DayClose { OnlineId = ++m_lastId, PosNr = Call.I("POSNr"), LocalId = Call.I("ID_DayClose"), User = Call.S("DayCloseUser"), Date = Call.T("DayCloseDate"), Invoices = Call.S("DayCloseInvoices") };
                m_dayCloses.Add(dayClose);
            }
            return dayClose.OnlineId;
        }

        /// <summary>Day closes of the till that are not exported yet.</summary>
        private object ExportData(Call Call)
        {
            DataSet data = new DataSet("ExportData");
            DataTable dayCloses = data.Tables.Add("tDayClose");
            dayCloses.Columns.Add("ID_DayClose", typeof(int));
            dayCloses.Columns.Add("POSNR", typeof(int));
            dayCloses.Columns.Add("DayCloseDate", typeof(DateTime));
            dayCloses.Columns.Add("cUser", typeof(string));
            dayCloses.Columns.Add("Invoices", typeof(string));
            if (IsHere(Call, "Location"))
            {
                foreach (DayClose dayClose in m_dayCloses.Where(d => !d.Exported && d.PosNr == Call.I("POSNr")))
                    dayCloses.Rows.Add(dayClose.OnlineId, dayClose.PosNr, dayClose.Date, dayClose.User, dayClose.Invoices);
            }
            data.AcceptChanges();
            return data;
        }

        private object SetExportSucceed(Call Call)
        {
            DayClose dayClose = m_dayCloses.FirstOrDefault(d => d.OnlineId == Call.I("DayCloseId"));
            if (dayClose == null)
                return false;
            dayClose.Exported = true;
            return true;
        }

        private object MaxInvoiceNumber(Call Call)
        {
            long max = 0;
            for (int i = 0; i < m_invoices.Count; i++)
            {
                DataTable invoice = m_invoices[i].Tables["tInvoiceContact"];
                if (m_invoicePos[i] == Call.I("POSNr") && invoice != null)
                    max = Math.Max(max, invoice.Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["ID_Invoice"])).DefaultIfEmpty(0).Max());
            }
            return max;
        }

        /// <summary>
        /// Sent invoices of a customer paid (partly) with a payment category in [StartDate, EndDate):
        /// the invoices, their items and their payments.
        /// </summary>
        private object InvoiceList(Call Call)
        {
            DataSet data = new DataSet("InvoiceList");
            DataTable invoices = data.Tables.Add("tInvoiceContact");
            invoices.Columns.Add("ID_Invoice", typeof(long));
            invoices.Columns.Add("ID_Person", typeof(int));
            invoices.Columns.Add("InvoiceDate", typeof(DateTime));
            invoices.Columns.Add("ContactCode", typeof(string));
            invoices.Columns.Add("TableDesc", typeof(string));
            invoices.Columns.Add("UserName", typeof(string));
            invoices.Columns.Add("GrossTotal", typeof(decimal));
            invoices.Columns.Add("PaymentCategories", typeof(string));
            DataTable items = data.Tables.Add("tBuffetMenueSold");
            items.Columns.Add("ID_Invoice", typeof(long));
            items.Columns.Add("ID_BuffetMenue", typeof(int));
            items.Columns.Add("ID_Menue", typeof(int));
            items.Columns.Add("SoldType", typeof(string));
            items.Columns.Add("TextEntered", typeof(string));
            items.Columns.Add("MenueDesc", typeof(string));
            items.Columns.Add("Tax", typeof(decimal));
            items.Columns.Add("spprice", typeof(decimal));
            items.Columns.Add("Pieces", typeof(decimal));
            items.Columns.Add("Weight", typeof(decimal));
            DataTable payments = data.Tables.Add("tInvoiceContactPayments");
            payments.Columns.Add("ID_Invoice", typeof(long));
            payments.Columns.Add("ID_ContactPaymentCategory", typeof(int));
            payments.Columns.Add("PaymentCategoryDesc", typeof(string));
            payments.Columns.Add("Amount", typeof(decimal));
            payments.Columns.Add("IsVoucher", typeof(int));
            if (!IsHere(Call, "LocationId"))
                return data;

            DataTable menus = m_data.ToDataTable(m_data.Find("tBuffetMenue"), true);
            DataTable categories = m_data.ToDataTable(m_data.Find("tContactPaymentCategory"), true);
            DataTable customers = m_data.ToDataTable(m_data.Find("tContactEmployeeGroup"), true);
            DataTable tables = m_data.ToDataTable(m_data.Find("tTables"), true);
            DateTime start = Call.T("StartDate"), end = Call.T("EndDate");
            foreach (DataSet document in m_invoices)
            {
                DataTable header = document.Tables["tInvoiceContact"];
                DataTable paid = document.Tables["tInvoiceContactPayments"];
                if (header == null || header.Rows.Count == 0 || paid == null)
                    continue;
                DataRow invoice = header.Rows[0];
                DateTime date = Convert.ToDateTime(invoice["InvoiceDate"]);
                // ID_Contact of an invoice is the restaurant, ID_Person the customer.
                if (Convert.IsDBNull(invoice["ID_Person"]) || Convert.ToInt32(invoice["ID_Person"]) != Call.I("CustomerId") || date < start || date >= end
                    || !paid.Rows.Cast<DataRow>().Any(p => Convert.ToInt32(p["ID_ContactPaymentCategory"]) == Call.I("PaymentCategoryId")))
                    continue;

                long id = Convert.ToInt64(invoice["ID_Invoice"]);
                List<string> names = new List<string>();
                foreach (DataRow payment in paid.Rows)
                {
                    DataRow category = categories.Rows.Find(payment["ID_ContactPaymentCategory"]);
                    string name = category == null ? null : category["PaymentCategoryDesc"].ToString();
                    names.Add(name);
                    payments.Rows.Add(id, payment["ID_ContactPaymentCategory"], name, payment["Amount"], category != null && Equals(category["IsVoucher"], true) ? 1 : 0);
                }
                if (document.Tables["tBuffetMenueSold"] != null)
                {
                    foreach (DataRow item in document.Tables["tBuffetMenueSold"].Rows)
                    {
                        DataRow menu = menus.Rows.Find(item["ID_BuffetMenue"]);
                        items.Rows.Add(id, item["ID_BuffetMenue"], menu?["ID_Menue"], item["SoldType"], item["TextEntered"], menu?["MenueDesc"], menu?["Tax"], item["spprice"], item["pieces"], item.Table.Columns.Contains("weight") ? item["weight"] : DBNull.Value);
                    }
                }
                DataRow customer = customers.Rows.Find(invoice["ID_Person"]);
                DataRow table = Convert.IsDBNull(invoice["ID_Table"]) ? null : tables.Rows.Find(invoice["ID_Table"]);
                invoices.Rows.Add(id, invoice["ID_Person"], date, customer?["ContactCode"], table?["TableDesc"], invoice["cUser"],
                    paid.Rows.Cast<DataRow>().Sum(p => Convert.ToDecimal(p["Amount"])), string.Join(", ", names.Where(n => n != null)));
            }
            data.AcceptChanges();
            return data;
        }
        #endregion

        #region Rechnungen für die REST-API
        /// <summary>The headers (tInvoiceContact) of the invoices that the tills sent.</summary>
        private IEnumerable<DataRow> InvoiceHeaders()
        {
            return m_invoices.Select(d => d.Tables["tInvoiceContact"]).Where(t => t != null && t.Rows.Count > 0).Select(t => t.Rows[0]);
        }

        /// <summary>Whether a till sent the invoice with this number and unique id (InvoiceUID).</summary>
        public bool HasInvoice(long InvoiceId, string Guid)
        {
            lock (this)
                return InvoiceHeaders().Any(h => Convert.ToInt64(h["ID_Invoice"]) == InvoiceId && h.Table.Columns.Contains("InvoiceUID")
                    && string.Equals(h["InvoiceUID"].ToString(), Guid, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>How many invoices of the customer (ID_Person) the tills sent.</summary>
        public int InvoiceCount(int CustomerId)
        {
            lock (this)
                return InvoiceHeaders().Count(h => !Convert.IsDBNull(h["ID_Person"]) && Convert.ToInt32(h["ID_Person"]) == CustomerId);
        }
        #endregion

        #region Gutscheine
        private object CreateVoucher(Call Call)
        {
            string code = "G" + (++m_lastId).ToString("00000000", CultureInfo.InvariantCulture);
            m_vouchers[code] = Call.D("VoucherValue");
            return code;
        }

        /// <summary>Takes the redeemed amount off the voucher (not below zero) and answers what is left.</summary>
        private object DecreaseVoucher(Call Call)
        {
            string code = Call.S("VoucherCode") ?? string.Empty;
            decimal value;
            if (!m_vouchers.TryGetValue(code, out value))
                throw new SoapFault("soap:Server", "Gutschein " + code + " ist unbekannt");
            m_vouchers[code] = Math.Max(0m, value - Call.D("DecreaseValue"));
            return m_vouchers[code];
        }
        #endregion

        #region Kassabuch online
        private IEnumerable<DataRow> CashBookRows(Call Call)
        {
            string user = Call.S("UserName");
            int category = Call.I("PaymentCategory");
            return m_cashBook.Rows.Cast<DataRow>().Where(r => (string.IsNullOrEmpty(user) || user.Equals(r["cUser"].ToString(), StringComparison.OrdinalIgnoreCase))
                && (category == 0 || (int)r["ID_ContactPaymentCategory"] == category));
        }

        /// <summary>Balance of the entries before KeyDate.</summary>
        private object GetCashBookBalance(Call Call)
        {
            DateTime keyDate = Call.T("KeyDate");
            return CashBookRows(Call).Where(r => (DateTime)r["RecordDate"] < keyDate).Sum(r => r.Field<decimal?>("AmountIn") ?? -r.Field<decimal>("AmountOut"));
        }

        /// <summary>Entries in [StartDate, EndDate].</summary>
        private object GetCashBookData(Call Call)
        {
            DateTime start = Call.T("StartDate"), end = Call.T("EndDate");
            DataSet data = new DataSet("CashBook");
            DataTable entries = m_cashBook.Clone();
            foreach (DataRow row in CashBookRows(Call).Where(r => (DateTime)r["RecordDate"] >= start && (DateTime)r["RecordDate"] <= end))
                entries.ImportRow(row);
            data.Tables.Add(entries);
            data.AcceptChanges();
            return data;
        }

        /// <summary>Id 0 adds an entry (next record number), another id changes that entry; answers the entry's id.</summary>
        private object UpdateCashBookData(Call Call)
        {
            DataRow row = m_cashBook.Rows.Cast<DataRow>().FirstOrDefault(r => (int)r["ID_CashBook"] == Call.I("Id"));
            if (row == null)
            {
                row = m_cashBook.NewRow();
                row["ID_CashBook"] = ++m_lastId;
                row["RecordNr"] = m_cashBook.Rows.Cast<DataRow>().Select(r => (int)r["RecordNr"]).DefaultIfEmpty(0).Max() + 1;
                m_cashBook.Rows.Add(row);
            }
            decimal amount = Call.D("Amount");
            row["RecordDate"] = Call.T("RecordDate");
            row["RecordDesc"] = Call.S("RecordDesc");
            // one side per entry, the other NULL (the till takes AmountIn where it is set)
            row["AmountIn"] = amount >= 0 ? (object)amount : DBNull.Value;
            row["AmountOut"] = amount < 0 ? (object)(-amount) : DBNull.Value;
            row["Tax"] = Call.D("Tax");
            row["cUser"] = Call.S("UserName");
            row["ID_ContactPaymentCategory"] = Call.I("PaymentCategory");
            row["PosNr"] = Call.I("PosNr");
            row["CalcDayDiff"] = Call.B("CalcDayDiff");
            return row["ID_CashBook"];
        }
        #endregion
    }
}
