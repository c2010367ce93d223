/*
 * Pushes locally recorded data to the data exchange web service and runs the housekeeping tied to
 * day closes. SendData is the main entry. It is guarded by an in-process semaphore and by a
 * timestamp lock stored in the database, runs the individual senders in a fixed order, and clears
 * m_datatotransfer only when all of them report complete success. Most senders select rows without
 * ID_Online, package them as XML documents through CreateDocuments, call the service and store the
 * returned online ids through MarkTransferred, so a row is sent again until it has an id. The
 * public wrappers check CanTransfer and log exceptions instead of throwing. The remaining methods
 * move route stock back after a day close, back up the DEP export, archive old data and export the
 * journal as CSV.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using privitix.WSDataExchange;

namespace privitix.classes
{
    public partial class WebTransfer
    {
        #region Konstanten Senden
        /// <summary>
        /// Art der Details für SendTransferDetails; Tischbon und mobiler Tischbon wie
        /// Log.EventType.PrintTableInfo und MobileTableInfo.
        /// </summary>
        private enum TransferDetailType { TablePrint = 1, MobileTablePrint = 2, OpenTables = 4, Totals = 5 }

        /// <summary>
        /// Settings key that holds the highest delivery note id the service has returned. Delivery
        /// notes have no ID_Online here and are tracked only through this value.
        /// </summary>
        private const string LAST_DELIVERYNOTE_KEY = "LastDeliveryNoteTransfer";
        /// <summary>
        /// Appended directly after the company folder name, which is why it starts with a
        /// backslash. The trailing backslash lets a file name be appended by plain concatenation.
        /// </summary>
        private const string RKSV_FOLDER = "\\KASSA\\RKSV\\";
        private const string RKSV_FILE_PREFIX = "DEP7_";
        private const string JOURNAL_FOLDER = "\\KASSA\\Journal\\";
        /// <summary>
        /// Assigned to the journal result sets by position; any result set beyond these four keeps
        /// its own TableName.
        /// </summary>
        private static readonly string[] JOURNAL_TABLES = { "Rechnungen", "Zahlungen", "Artikel", "Sofortstorno" };
        #endregion

        #region Variablen Senden
        /// <summary>
        /// Allows one SendData at a time per instance. Wait(0) never blocks, so an overlapping call
        /// returns at once.
        /// </summary>
        private readonly SemaphoreSlim m_sendlock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Makes SendInvoices from SendData and from SendInvoicesAsync run one after the other, so
        /// both never work on the same unsent invoices at the same time.
        /// </summary>
        private readonly object m_invoicelock = new object();
        #endregion

        #region Daten senden
        /// <summary>
        /// Sendet alles, was lokal noch nicht übertragen ist: Rechnungen, Guthabenaufladungen,
        /// Kassabuch, Tagesabschlüsse, Bestellungen, Inventuren und Lieferscheine. Läuft schon ein
        /// Senden (auch einer anderen Kasse auf derselben Datenbank, gesperrt über
        /// GlobalVars.SEND_LOCK_KEY), wird nichts getan.
        /// </summary>
        public void SendData()
        {
            // This return happens before the try block, so Release in the finally block only runs
            // after the semaphore was actually taken.
            if (!m_sendlock.Wait(0))
                return;
            // Records whether this call wrote the database lock, so the finally block clears only
            // a lock it set itself.
            bool locked = false;
            try
            {
                if (!CanTransfer())
                    return;

                DateTime lockTime;
                // A lock stamp younger than TransferTimeout milliseconds means another sender is
                // active. Example: stamp 10:00:00 and timeout 300000 ms: this call returns until
                // 10:05:00, after which the stamp counts as stale and is overwritten. An empty or
                // unparsable value counts as no lock.
                if (DateTime.TryParseExact(GlobalVars.Setting.GetSettingFromDatabase(GlobalVars.SEND_LOCK_KEY, "-"), DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out lockTime)
                    && lockTime.AddMilliseconds(GlobalVars.Setting.TransferTimeout) > DateTime.Now)
                    return;
                // Writes the lock stamp in the same DATE_FORMAT and culture that the check above
                // parses.
                GlobalVars.Setting.UpdateSettingInDatabase(GlobalVars.SEND_LOCK_KEY, DateTime.Now.ToString(DATE_FORMAT, CultureInfo.InvariantCulture), "-");
                locked = true;
                GlobalVars.Setting.LastDataSendStarted = DateTime.Now;

                // Invoices go first because SendDayCloses only picks day closes whose invoices all
                // carry an online id. The &= operator does not short-circuit, so every sender
                // still runs after an earlier one has failed.
                bool succeeded = SendInvoices(0);
                succeeded &= SendContactAmounts();
                succeeded &= SendCashBook();
                succeeded &= SendDayCloses();
                succeeded &= SendOrderData();
                succeeded &= SendStockTakingData();
                succeeded &= SendDeliveryNotes();
                // If any sender is incomplete, m_datatotransfer stays set until a later run
                // succeeds completely.
                if (succeeded)
                    m_datatotransfer = false;
            }
            catch (Exception ex)
            {
                // An exception ends the run: the remaining senders are skipped and the flag is
                // left unchanged.
                Log.LogError(ex, "WebTransfer.SendData", true);
            }
            finally
            {
                // An empty stamp makes the next TryParseExact fail, which the check treats as
                // unlocked.
                if (locked)
                    GlobalVars.Setting.UpdateSettingInDatabase(GlobalVars.SEND_LOCK_KEY, string.Empty, "-");
                m_sendlock.Release();
            }
        }

        public async Task SendDataAsync()
        {
            // SendData catches and logs its own errors, so awaiting this task does not surface
            // send failures.
            await Task.Run(() => SendData());
        }

        /// <summary>
        /// Sendet eine Rechnung (InvoiceId) oder mit 0 alle noch nicht übertragenen Rechnungen.
        /// </summary>
        public async Task SendInvoicesAsync(long InvoiceId)
        {
            await Task.Run(() =>
            {
                try
                {
                    // The boolean result of SendInvoices is dropped, so the caller gets no signal
                    // about partial success.
                    if (CanTransfer())
                        SendInvoices(InvoiceId);
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "WebTransfer.SendInvoicesAsync", true);
                }
            });
        }

        /// <summary>
        /// Sendet Rechnungen ohne ID_Online in Paketen von MaxTransferRows, jede als XML mit ihren
        /// Zeilen aus GlobalDataBaseInfo.InvoiceTransferTables und ihrer Signatur, und speichert die
        /// Online-Id, die der Webservice je Rechnung zurückgibt.
        /// </summary>
        private bool SendInvoices(long InvoiceId)
        {
            lock (m_invoicelock)
            {
                // Builds (table, key column) pairs from the two-row InvoiceTransferTables array,
                // where row 0 holds table names and row 1 the column each table is read by. The
                // signature table is appended last and keyed by ID_Invoice.
                List<string[]> tables = new List<string[]>();
                string[,] invoiceTables = GlobalDataBaseInfo.InvoiceTransferTables;
                for (int i = 0; i < invoiceTables.GetLength(1); i++)
                    tables.Add(new string[] { invoiceTables[0, i], invoiceTables[1, i] });
                tables.Add(new string[] { "tInvoiceContactSigned", "ID_Invoice" });

                dataexchange service = CreateService();
                using (SqlConnection connection = OpenLocalConnection())
                {
                    while (true)
                    {
                        // With InvoiceId 0, a batch of at most MaxTransferRows unsent invoices is
                        // taken in ascending id order, and ID_Invoice>0 keeps zero and negative
                        // ids out. Otherwise only the given invoice is taken, and only while it
                        // still has no ID_Online.
                        DataTable keys = InvoiceId == 0
                            ? GetTable(connection, null, "SELECT TOP (@p0) ID_Invoice,ID_InvoiceContact FROM tInvoiceContact WHERE ID_Online IS NULL AND ID_Invoice>0 ORDER BY ID_Invoice", GlobalVars.Setting.MaxTransferRows)
                            : GetTable(connection, null, "SELECT ID_Invoice,ID_InvoiceContact FROM tInvoiceContact WHERE ID_Online IS NULL AND ID_Invoice=@p0", InvoiceId);
                        // Nothing left to send counts as success, and so does a single invoice
                        // that was already sent.
                        if (keys.Rows.Count == 0)
                            return true;

                        // CreateDocuments reads every listed table through its key column value
                        // from keys, so each key column must be ID_Invoice or ID_InvoiceContact.
                        DataTable documents = CreateDocuments(connection, "XMLInvoice", "ID_Invoice", keys, tables);
                        DataTable result = service.SendInvoices(Location, PosNr, PosKey, DBUser, DBPassword, documents);
                        // Only returned rows that carry an ID_Online and update a local row are
                        // counted.
                        int marked = MarkTransferred(connection, "tInvoiceContact", "ID_Invoice", result);
                        // Nimmt der Webservice nicht alle an, wird nicht endlos wiederholt.
                        if (InvoiceId != 0 || marked < keys.Rows.Count)
                            return marked == keys.Rows.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Guthabenaufladungen (tContactAmount) ohne ID_Online einzeln senden.
        /// </summary>
        private bool SendContactAmounts()
        {
            // Amounts are sent one at a time. The first rejection (online id 0 or less) returns
            // false and leaves that amount and all later ones for the next run.
            dataexchange service = CreateService();
            using (SqlConnection connection = OpenLocalConnection())
            {
                DataTable amounts = GetTable(connection, null, "SELECT ID_ContactAmount,ID_Contact,amount,cDate,cUser,IncreaseType FROM tContactAmount WHERE ID_Online IS NULL ORDER BY ID_ContactAmount");
                foreach (DataRow row in amounts.Rows)
                {
                    // A missing cDate is sent as the current time.
                    int onlineId = service.SendContactAmount(Location, PosNr, PosKey, Convert.ToInt32(row["ID_ContactAmount"]), Convert.ToInt32(row["ID_Contact"]),
                        Convert.ToDecimal(row["amount"]), Convert.IsDBNull(row["cDate"]) ? DateTime.Now : Convert.ToDateTime(row["cDate"]),
                        TextValue(row["cUser"]), DBUser, DBPassword, TextValue(row["IncreaseType"]));
                    if (onlineId <= 0)
                        return false;
                    // The id is saved right after each accepted call, so a later failure does not
                    // cause already accepted amounts to be sent again.
                    CreateCommand(connection, null, "UPDATE tContactAmount SET ID_Online=@p0 WHERE ID_ContactAmount=@p1", onlineId, row["ID_ContactAmount"]).ExecuteNonQuery();
                }
            }
            return true;
        }

        /// <summary>
        /// Lokale Kassabucheinträge ohne ID_Online senden.
        /// </summary>
        public void SendCashBookData()
        {
            try
            {
                if (CanTransfer())
                    SendCashBook();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.SendCashBookData", true);
            }
        }

        private bool SendCashBook()
        {
            using (SqlConnection connection = OpenLocalConnection())
            {
                DataSet cashBook = new DataSet("CashBook");
                // The table keeps the name tCashBook, and the service receives it under that name
                // inside the CashBook data set.
                cashBook.Tables.Add(GetTable(connection, "tCashBook", "SELECT * FROM tCashBook WHERE ID_Online IS NULL"));
                if (cashBook.Tables[0].Rows.Count == 0)
                    return true;

                DataSet result = CreateService().SendCashData(Location, DBUser, DBPassword, cashBook);
                // A null or empty response marks nothing, so all rows are sent again on the next
                // run.
                if (result == null || result.Tables.Count == 0)
                    return false;
                // Success requires every sent cash book row to have received an online id.
                return MarkTransferred(connection, "tCashBook", "ID_CashBook", result.Tables[0]) == cashBook.Tables[0].Rows.Count;
            }
        }

        /// <summary>
        /// Tagesabschlüsse ohne ID_Online senden, deren Rechnungen alle übertragen sind.
        /// </summary>
        private bool SendDayCloses()
        {
            dataexchange service = CreateService();
            using (SqlConnection connection = OpenLocalConnection())
            {
                // The NOT EXISTS filter holds back a day close while any of its invoices still
                // lacks ID_Online, so it is only sent after SendInvoices has delivered all of
                // them.
                DataTable dayCloses = GetTable(connection, null, @"SELECT ID_DayClose,DayCloseDate,cUser FROM tDayClose WHERE ID_Online IS NULL
AND NOT EXISTS (SELECT * FROM tDayCloseInvoices INNER JOIN tInvoiceContact ON tInvoiceContact.ID_Invoice=tDayCloseInvoices.ID_Invoice WHERE tDayCloseInvoices.ID_DayClose=tDayClose.ID_DayClose AND tInvoiceContact.ID_Online IS NULL)
ORDER BY ID_DayClose");
                foreach (DataRow row in dayCloses.Rows)
                {
                    int dayCloseId = Convert.ToInt32(row["ID_DayClose"]);
                    DataTable invoices = GetTable(connection, null, "SELECT ID_Invoice FROM tDayCloseInvoices WHERE ID_DayClose=@p0 ORDER BY ID_Invoice", dayCloseId);
                    // Example: invoices 101, 102 and 105 become "101,102,105". Invariant
                    // formatting keeps group separators out.
                    string invoiceList = string.Join(",", invoices.Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["ID_Invoice"]).ToString(CultureInfo.InvariantCulture)));
                    // The last argument joins Location, PosNr and the local day-close id with
                    // hyphens, for example "L-3-42" for PosNr 3 and id 42.
                    int onlineId = service.SendDayClose(Location, PosNr, PosKey, dayCloseId, TextValue(row["cUser"]), Convert.ToDateTime(row["DayCloseDate"]), invoiceList,
                        DBUser, DBPassword, Location + "-" + PosNr + "-" + dayCloseId);
                    // Stops at the first rejected day close, so later ones wait and are still sent
                    // in ascending order.
                    if (onlineId <= 0)
                        return false;
                    CreateCommand(connection, null, "UPDATE tDayClose SET ID_Online=@p0 WHERE ID_DayClose=@p1", onlineId, dayCloseId).ExecuteNonQuery();
                }
            }
            return true;
        }

        /// <summary>
        /// Bestellungen und Umbuchungen (negative ID_Order) ohne ID_Online senden.
        /// </summary>
        public void SendOrders()
        {
            try
            {
                if (CanTransfer())
                    SendOrderData();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.SendOrders", true);
            }
        }

        private bool SendOrderData()
        {
            using (SqlConnection connection = OpenLocalConnection())
            {
                // Only orders with negative ids are picked, in descending order: ids -3, -1 and -2
                // are sent as -1, -2, -3.
                DataTable keys = GetTable(connection, null, "SELECT ID_Order FROM tOrder WHERE ID_Order<0 AND ID_Online IS NULL ORDER BY ID_Order DESC");
                if (keys.Rows.Count == 0)
                    return true;
                DataTable documents = CreateDocuments(connection, "XMLOrder", "ID_Order", keys, new List<string[]> { new[] { "tOrder", "ID_Order" }, new[] { "tProductOrder", "ID_Order" } });
                DataTable result = CreateService().SendOrders(Location, PosNr, PosKey, DBUser, DBPassword, documents);
                // There is no batch limit: all pending orders go in one call, and partial
                // acceptance returns false.
                return MarkTransferred(connection, "tOrder", "ID_Order", result) == keys.Rows.Count;
            }
        }

        /// <summary>
        /// Inventuren (negative ID_StockTaking) ohne ID_Online senden.
        /// </summary>
        public void SendStockTakings()
        {
            try
            {
                if (CanTransfer())
                    SendStockTakingData();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.SendStockTakings", true);
            }
        }

        public async Task SendStockTakingsAsync()
        {
            await Task.Run(() => SendStockTakings());
        }

        private bool SendStockTakingData()
        {
            using (SqlConnection connection = OpenLocalConnection())
            {
                // Works like SendOrderData: only negative ids, sent in descending order, all in
                // one call.
                DataTable keys = GetTable(connection, null, "SELECT ID_StockTaking FROM tStockTaking WHERE ID_StockTaking<0 AND ID_Online IS NULL ORDER BY ID_StockTaking DESC");
                if (keys.Rows.Count == 0)
                    return true;
                DataTable documents = CreateDocuments(connection, "XMLStockTaking", "ID_StockTaking", keys, new List<string[]> { new[] { "tStockTaking", "ID_StockTaking" }, new[] { "tProductStocktaking", "ID_StockTaking" } });
                DataTable result = CreateService().SendStockTakings(Location, PosNr, PosKey, DBUser, DBPassword, documents);
                return MarkTransferred(connection, "tStockTaking", "ID_StockTaking", result) == keys.Rows.Count;
            }
        }

        /// <summary>
        /// Lieferscheine nach dem zuletzt übertragenen senden; die höchste übertragene Nummer steht
        /// in den Einstellungen (LastDeliveryNoteTransfer).
        /// </summary>
        private bool SendDeliveryNotes()
        {
            long lastDeliveryNote = 0;
            // A missing or unparsable setting leaves 0, so every delivery note with a positive id
            // is sent.
            long.TryParse(GlobalVars.Setting.GetSettingFromDatabase(LAST_DELIVERYNOTE_KEY, "-"), out lastDeliveryNote);
            using (SqlConnection connection = OpenLocalConnection())
            {
                // Selection depends only on the stored highest id; nothing is marked in
                // tDeliveryNote itself.
                DataTable keys = GetTable(connection, null, "SELECT ID_DeliveryNote FROM tDeliveryNote WHERE ID_DeliveryNote>@p0 ORDER BY ID_DeliveryNote", lastDeliveryNote);
                if (keys.Rows.Count == 0)
                    return true;
                DataTable documents = CreateDocuments(connection, "XMLDeliveryNote", "ID_DeliveryNote", keys, new List<string[]> { new[] { "tDeliveryNote", "ID_DeliveryNote" }, new[] { "tBuffetMenueDeliveryNote", "ID_DeliveryNote" } });
                DataTable result = CreateService().SendDeliveryNote(Location, PosNr, PosKey, DBUser, DBPassword, documents);
                if (result == null || result.Rows.Count == 0)
                    return false;
                // The stored value becomes the highest ID_DeliveryNote in the response. Example:
                // notes 11 to 15 are sent and all returned, so 15 is stored and the next run
                // starts above it.
                long sent = result.Rows.Cast<DataRow>().Max(r => Convert.ToInt64(r["ID_DeliveryNote"]));
                GlobalVars.Setting.UpdateSettingInDatabase(LAST_DELIVERYNOTE_KEY, sent.ToString(CultureInfo.InvariantCulture), "-");
                // True only when the service returned as many rows as were sent.
                return result.Rows.Count == keys.Rows.Count;
            }
        }

        /// <summary>
        /// Baut die Tabelle für die Sendeoperationen: je Beleg eine Zeile mit seinem Schlüssel und
        /// dem Beleg als XML (mit Schema), das die Zeilen aller angegebenen Tabellen enthält. Jede
        /// Tabelle wird über ihre Schlüsselspalte gelesen, deren Wert aus Keys kommt.
        /// </summary>
        private DataTable CreateDocuments(SqlConnection Connection, string DocumentName, string KeyColumn, DataTable Keys, List<string[]> Tables)
        {
            // Shape the service methods receive: the key as a long plus one string column named
            // like the document.
            DataTable documents = new DataTable(DocumentName);
            documents.Columns.Add(KeyColumn, typeof(long));
            documents.Columns.Add(DocumentName, typeof(string));
            foreach (DataRow key in Keys.Rows)
            {
                DataSet document = new DataSet(DocumentName);
                foreach (string[] table in Tables)
                    document.Tables.Add(GetTable(Connection, table[0], "SELECT * FROM " + QuoteIdentifier(table[0]) + " WHERE " + QuoteIdentifier(table[1]) + "=@p0", key[table[1]]));

                using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
                {
                    // WriteSchema embeds the XSD so the receiver can rebuild typed tables from the
                    // string.
                    document.WriteXml(writer, XmlWriteMode.WriteSchema);
                    // Example: invoice key 1001 yields the row (1001,
                    // "<XMLInvoice>…</XMLInvoice>"), because the DataSet name becomes the XML
                    // root.
                    documents.Rows.Add(Convert.ToInt64(key[KeyColumn]), writer.ToString());
                }
            }
            return documents;
        }

        /// <summary>
        /// Speichert die zurückgegebenen Online-Ids (Spalten KeyColumn und ID_Online) und liefert
        /// die Zahl der markierten Zeilen.
        /// </summary>
        private int MarkTransferred(SqlConnection Connection, string TableName, string KeyColumn, DataTable Result)
        {
            int marked = 0;
            // A null response marks nothing, which every caller treats as failure by comparing
            // against its row count.
            if (Result == null)
                return marked;
            foreach (DataRow row in Result.Rows)
            {
                // Returned rows without an online id are skipped and stay pending.
                if (Convert.IsDBNull(row["ID_Online"]))
                    continue;
                // A returned row counts once if it updated at least one local row. Result must
                // contain both KeyColumn and ID_Online.
                marked += CreateCommand(Connection, null, "UPDATE " + QuoteIdentifier(TableName) + " SET ID_Online=@p0 WHERE " + QuoteIdentifier(KeyColumn) + "=@p1", row["ID_Online"], row[KeyColumn]).ExecuteNonQuery() > 0 ? 1 : 0;
            }
            return marked;
        }

        /// <summary>
        /// Zählungsdaten (Münzen und Scheine) zu einem Kassabucheintrag senden.
        /// </summary>
        public bool SendBankTransferData(int CashBookId, string EWSNumber, string CoinsXML, string UserName, DateTime RecordDate)
        {
            try
            {
                if (!CanTransfer())
                    return false;
                // CashBookId is sent as an invariant string. The service's boolean result is
                // passed through, and any exception turns into false.
                return CreateService().SendBankTransfer(Location, CashBookId.ToString(CultureInfo.InvariantCulture), CoinsXML, EWSNumber, RecordDate, UserName, DBUser, DBPassword);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.SendBankTransferData", true);
                return false;
            }
        }

        /// <summary>
        /// Umsätze des Tages und offene Tische (SQLCommands.TotalMessage) an den Webservice.
        /// </summary>
        public async Task SendTotalsAsync()
        {
            await Task.Run(() =>
            {
                try
                {
                    if (!CanTransfer())
                        return;
                    DataSet totals = GlobalVars.DataBase.ExecuteGetDataSet(GlobalVars.SQLCommand.TotalMessage(), DataBase.DatabaseType.LocaleDatabase);
                    // Renaming makes Totals the XML root element of the serialized details.
                    totals.DataSetName = "Totals";
                    SendDetails(TransferDetailType.Totals, totals);
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "WebTransfer.SendTotalsAsync", true);
                }
            });
        }

        /// <summary>
        /// Alle offenen Tischbuchungen (SQLCommands.OpenTableTransfer) an den Webservice.
        /// </summary>
        public async Task SendOpenTablesAsync()
        {
            await Task.Run(() =>
            {
                try
                {
                    if (!CanTransfer())
                        return;
                    DataSet openTables = new DataSet("OpenTables");
                    // Copy returns a table that belongs to no DataSet, which Tables.Add requires.
                    DataTable table = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.OpenTableTransfer, DataBase.DatabaseType.LocaleDatabase).Copy();
                    table.TableName = "tOpenTables";
                    openTables.Tables.Add(table);
                    SendDetails(TransferDetailType.OpenTables, openTables);
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "WebTransfer.SendOpenTablesAsync", true);
                }
            });
        }

        /// <summary>
        /// Gedruckter Tischbon (von der Kasse oder vom mobilen Gerät) an den Webservice.
        /// </summary>
        public async Task SendTablePrintAsync(DataTable TableItems, bool Mobile)
        {
            await Task.Run(() =>
            {
                try
                {
                    if (TableItems == null || !CanTransfer())
                        return;
                    DataSet tablePrint = new DataSet("TablePrint");
                    // The caller's TableItems is never changed; only the copy may be renamed.
                    DataTable table = TableItems.Copy();
                    if (string.IsNullOrEmpty(table.TableName))
                        table.TableName = "TableItems";
                    tablePrint.Tables.Add(table);
                    // A mobile print is sent as detail type 2, any other print as 1.
                    SendDetails(Mobile ? TransferDetailType.MobileTablePrint : TransferDetailType.TablePrint, tablePrint);
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "WebTransfer.SendTablePrintAsync", true);
                }
            });
        }

        private void SendDetails(TransferDetailType DetailType, DataSet Details)
        {
            using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                // The set is serialized with its schema, like CreateDocuments does, and the detail
                // type is sent as its int value.
                Details.WriteXml(writer, XmlWriteMode.WriteSchema);
                CreateService().SendTransferDetails(Location, PosNr, PosKey, DBUser, DBPassword, (int)DetailType, writer.ToString());
            }
        }
        #endregion

        #region Tagesabschluss
        /// <summary>
        /// Nach dem Tagesabschluss den Restbestand des Tourenlagers (TargetStockIdForRoute) als
        /// Umbuchung in das Quelllager (SourceStockIdForRoute) zurückbuchen und senden.
        /// </summary>
        public void CreateTransferAfterDayClose()
        {
            try
            {
                int targetStock = GlobalVars.Setting.TargetStockIdForRoute;
                int sourceStock = GlobalVars.Setting.SourceStockIdForRoute;
                // Nothing happens unless the option is on and both store ids are set; 0 means no
                // store is configured.
                if (!GlobalVars.Setting.TransferTargetStockOnDayClose || targetStock == 0 || sourceStock == 0)
                    return;

                DataTable stock = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.CurrentStock(), DataBase.DatabaseType.LocaleDatabase);
                StringBuilder order = new StringBuilder("<order>\n\t");
                int lines = 0;
                foreach (DataRow row in stock.Rows)
                {
                    // Only rows of the route store with a positive amount are moved; zero,
                    // negative and null amounts stay where they are.
                    if (Convert.ToInt32(row["ID_StockPlace"]) != targetStock || Convert.IsDBNull(row["amount"]) || Convert.ToDecimal(row["amount"]) <= 0)
                        continue;
                    // SaveOrder rechnet die Menge mit camount/amount_unit in Lagereinheiten um.
                    decimal amount = Convert.ToDecimal(row["amount"]) * Convert.ToDecimal(row["amount_unit"]) / Convert.ToDecimal(row["camount"]);
                    // The XML is assembled as text, with amounts formatted by Utils.SQLNumber and
                    // ids formatted invariantly. The route store is the source and the configured
                    // source store is the target, so stock moves back.
                    order.Append("<details><ID_Product>" + Convert.ToInt32(row["ID_Product"]).ToString(CultureInfo.InvariantCulture) + "</ID_Product><amount>" + Utils.SQLNumber(amount) + "</amount>");
                    order.Append("<ID_FromStockPlace>" + targetStock.ToString(CultureInfo.InvariantCulture) + "</ID_FromStockPlace>");
                    order.Append("<ID_StockPlace>" + sourceStock.ToString(CultureInfo.InvariantCulture) + "</ID_StockPlace></details>");
                    lines++;
                }
                order.Append("</order>");
                // Without any positive stock, no empty order is saved and nothing is sent.
                if (lines == 0)
                    return;

                string sql = GlobalVars.SQLCommand.SaveOrder(null, DateTime.Now, (int)GlobalVars.OrderCategory.Transfer, "", order.ToString());
                // The order statement from SaveOrder is wrapped by CreateTryCatchBlock and run
                // against the local database with 30 as the timeout argument.
                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.CreateTryCatchBlock(sql, 3), DataBase.DatabaseType.LocaleDatabase, 30);
                // Started without waiting: SendOrders logs its own errors, and this method returns
                // at once.
                Task.Run(() => SendOrders());
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.CreateTransferAfterDayClose", true);
            }
        }

        /// <summary>
        /// Datenerfassungsprotokoll (RKSV-DEP) des Zeitraums vom Fiskaltrust-Dienst als Datei sichern
        /// und an den Webservice hochladen. Liefert den Dateinamen, ohne Export null.
        /// </summary>
        public string BackupRKSVJson(DateTime StartDate, DateTime EndDate)
        {
            try
            {
                FiskalTrust fiskalTrust = new FiskalTrust();
                fiskalTrust.Connect(int.MaxValue);
                byte[] content = fiskalTrust.RKSVDEPExport(StartDate, EndDate);
                // A null export leaves nothing to save, and the method returns null.
                if (content == null)
                    return null;

                string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + GlobalVars.APP_COMPANY + RKSV_FOLDER;
                Directory.CreateDirectory(folder);
                // Pattern: DEP7_<PosNr>_<start yyyyMMdd>_<end yyyyMMdd>_<now yyyyMMddHHmmss>.json.
                // The timestamp keeps exports of the same period made in different seconds from
                // overwriting each other.
                string fileName = folder + RKSV_FILE_PREFIX + PosNr + "_" + StartDate.ToString("yyyyMMdd") + "_" + EndDate.ToString("yyyyMMdd") + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".json";
                // The file is saved before the upload, so it exists even when the upload is
                // skipped or throws. If the upload throws, the catch block returns null although
                // the file was written.
                File.WriteAllBytes(fileName, content);

                if (CanTransfer())
                    CreateService().UploadRKSVJson(Location, Path.GetFileName(fileName), content, DBUser, DBPassword);
                return fileName;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.BackupRKSVJson", true);
                return null;
            }
        }

        /// <summary>
        /// Sicherung nach dem Tagesabschluss: mit Fiskaltrust das ganze Datenerfassungsprotokoll,
        /// wenn die letzte Sicherung älter als DEP7BackupInterval Tage ist.
        /// </summary>
        public void BackupRKSVJson(int DayCloseId)
        {
            try
            {
                if (!GlobalVars.Setting.RunFiskaltrust)
                    return;

                DirectoryInfo folder = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + GlobalVars.APP_COMPANY + RKSV_FOLDER);
                // Skips when any DEP7_*.json in the folder, including files written by the other
                // overload, is newer than DEP7BackupInterval days. Example: interval 7 and newest
                // file 3 days old means nothing happens; at 8 days old a new full export runs.
                if (folder.Exists && folder.GetFiles(RKSV_FILE_PREFIX + "*.json").Any(f => f.LastWriteTime > DateTime.Now.AddDays(-GlobalVars.Setting.DEP7BackupInterval)))
                    return;

                Log.LogInfo("RKSV-DEP Sicherung nach Tagesabschluss " + DayCloseId, "WebTransfer.BackupRKSVJson");
                // Gesamter Zeitraum wie im RKSV-Export der Kasse
                BackupRKSVJson(new DateTime(2016, 1, 1), DateTime.Today.AddDays(1));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.BackupRKSVJson", true);
            }
        }

        public async Task BackupRKSVJsonAsync()
        {
            // The id is read before Task.Run, so the value current at call time is used.
            int dayCloseId = GlobalVars.CurrentDayClose;
            await Task.Run(() => BackupRKSVJson(dayCloseId));
        }

        /// <summary>
        /// Bereinigt übertragene Daten: 0 (Kassa) löscht lokal Rechnungen übertragener
        /// Tagesabschlüsse, die älter als ArchiveDays sind, sowie übertragene Bestellungen und
        /// Inventuren vor der letzten Inventur davor; 2 (Zentrale) verschiebt die Zeilen der
        /// GlobalDataBaseInfo.ArchiveTables aus der zentralen Datenbank in ihr Archiv.
        /// </summary>
        public void ArchiveData(int ArchiveType)
        {
            try
            {
                // Any other ArchiveType does nothing.
                if (ArchiveType == (int)GlobalDataBaseInfo.ConnType.Kassa)
                    ArchiveLocalData();
                else if (ArchiveType == (int)GlobalDataBaseInfo.ConnType.ZentraleDB)
                    ArchiveCentralData();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.ArchiveData", true);
            }
        }

        private void ArchiveLocalData()
        {
            // Example: ArchiveDays 30 makes keyDate 30 days before today at midnight; only
            // transferred day closes strictly before it qualify.
            DateTime keyDate = DateTime.Today.AddDays(-GlobalVars.Setting.ArchiveDays);
            DataTable dayCloses;
            object lastStockTaking;
            // The connection is closed before the cleanup statements run, because those go through
            // GlobalVars.DataBase.
            using (SqlConnection connection = OpenLocalConnection())
            {
                dayCloses = GetTable(connection, null, "SELECT ID_DayClose FROM tDayClose WHERE NOT ID_Online IS NULL AND DayCloseDate<@p0 ORDER BY ID_DayClose", keyDate);
                // Finds the latest stock taking before keyDate; orders and stock takings are
                // cleaned up relative to it rather than to keyDate.
                lastStockTaking = CreateCommand(connection, null, "SELECT MAX(StockTakingDate) FROM tStockTaking WHERE StockTakingDate<@p0", keyDate).ExecuteScalar();
            }
            foreach (DataRow row in dayCloses.Rows)
                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.InvoiceCleanUp(Convert.ToInt32(row["ID_DayClose"]), keyDate), DataBase.DatabaseType.LocaleDatabase, GlobalVars.Setting.SQLTransferTimeOut);

            // MAX over no rows returns DBNull, so without an earlier stock taking no order or
            // stock-taking cleanup runs.
            if (lastStockTaking != null && !Convert.IsDBNull(lastStockTaking))
            {
                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.OrderCleanUp(Convert.ToDateTime(lastStockTaking)), DataBase.DatabaseType.LocaleDatabase, GlobalVars.Setting.SQLTransferTimeOut);
                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.StockTakingCleanUp(Convert.ToDateTime(lastStockTaking)), DataBase.DatabaseType.LocaleDatabase, GlobalVars.Setting.SQLTransferTimeOut);
            }
        }

        /// <summary>
        /// Kopiert je Archivtabelle die ausgewählten Zeilen in die Archivdatenbank und löscht sie
        /// danach (Schlüssel und Kassennummer OPOSNR) in der zentralen Datenbank.
        /// </summary>
        private void ArchiveCentralData()
        {
            // ArchiveTables rows: 0 holds the table name, 1 the WHERE condition, 2 and 3 text
            // appended after the table name in FROM, and 4 the key column used for deleting.
            string[,] tables = GlobalDataBaseInfo.ArchiveTables;
            using (OleDbConnection central = new OleDbConnection(GlobalVars.Setting.CentralConnectionString))
            using (OleDbConnection archive = new OleDbConnection(GlobalVars.Setting.CentralConnectionStringArchive))
            {
                central.Open();
                archive.Open();
                for (int i = 0; i < tables.GetLength(1); i++)
                {
                    string table = tables[0, i];
                    DataTable rows = new DataTable(table);
                    // Selecting table.* keeps only the archived table's columns even when the
                    // extra FROM text brings in other tables.
                    using (OleDbDataAdapter source = new OleDbDataAdapter("SELECT " + table + ".* FROM " + table + tables[2, i] + tables[3, i] + " WHERE " + tables[1, i], central))
                    {
                        source.Fill(rows);
                    }
                    if (rows.Rows.Count == 0)
                        continue;

                    // WHERE 1=0 loads only the schema, so the command builder can generate an
                    // INSERT for the archive table.
                    using (OleDbDataAdapter target = new OleDbDataAdapter("SELECT * FROM " + table + " WHERE 1=0", archive))
                    using (OleDbCommandBuilder builder = new OleDbCommandBuilder(target))
                    {
                        // Rows filled from the adapter are Unchanged; SetAdded makes Update insert
                        // each of them.
                        foreach (DataRow row in rows.Rows)
                            row.SetAdded();
                        // The insert runs before any delete, so a failing insert throws before
                        // central rows are removed.
                        target.Update(rows);
                    }

                    string key = tables[4, i];
                    foreach (DataRow row in rows.Rows)
                    {
                        // OLE DB binds ? placeholders by position in the order the parameters are
                        // added, so their names have no effect. Each row is deleted by its key
                        // together with OPOSNR.
                        using (OleDbCommand delete = new OleDbCommand("DELETE FROM " + table + " WHERE " + key + "=? AND OPOSNR=?", central))
                        {
                            delete.Parameters.AddWithValue("@Key", row[key]);
                            delete.Parameters.AddWithValue("@OPOSNR", row["OPOSNR"]);
                            delete.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Journal (Rechnungen, Zahlungen, Artikel, Sofortstorno) des Zeitraums als CSV-Dateien in
        /// den Exportpfad, ohne Exportpfad in den Journalordner der Kasse.
        /// </summary>
        public void Journal(DateTime StartDate, DateTime EndDate, string OpenDayClose)
        {
            try
            {
                DataSet journal = GlobalVars.DataBase.ExecuteGetDataSet(GlobalVars.SQLCommand.JournalData(StartDate, EndDate, OpenDayClose), DataBase.DatabaseType.LocaleDatabase);
                string folder = GlobalVars.Setting.ExportPath;
                if (string.IsNullOrEmpty(folder))
                    folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + GlobalVars.APP_COMPANY + JOURNAL_FOLDER;
                Directory.CreateDirectory(folder);

                for (int i = 0; i < journal.Tables.Count; i++)
                {
                    DataTable table = journal.Tables[i];
                    string name = i < JOURNAL_TABLES.Length ? JOURNAL_TABLES[i] : table.TableName;
                    // Example: PosNr 3 and result set 0 give Journal_3_<start yyyyMMddHHmm>_<end
                    // yyyyMMddHHmm>_Rechnungen.csv. An existing file with the same name is
                    // overwritten.
                    string fileName = Path.Combine(folder, "Journal_" + PosNr + "_" + StartDate.ToString("yyyyMMddHHmm") + "_" + EndDate.ToString("yyyyMMddHHmm") + "_" + name + ".csv");
                    // Encoding.UTF8 makes the writer emit a byte order mark at the start of the
                    // file.
                    using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8))
                    {
                        writer.WriteLine(string.Join(";", table.Columns.Cast<DataColumn>().Select(c => CsvValue(c.ColumnName))));
                        foreach (DataRow row in table.Rows)
                            writer.WriteLine(string.Join(";", row.ItemArray.Select(v => CsvValue(v is IFormattable ? ((IFormattable)v).ToString(null, Utils.Culture) : Convert.ToString(v)))));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.Journal", true);
            }
        }

        private static string CsvValue(string Value)
        {
            // Only values containing a semicolon, quote or line break are quoted, and inner quotes
            // are doubled. Example: a"b;c becomes "a""b;c".
            if (Value.IndexOfAny(new[] { ';', '"', '\n', '\r' }) < 0)
                return Value;
            return "\"" + Value.Replace("\"", "\"\"") + "\"";
        }
        #endregion
    }
}
