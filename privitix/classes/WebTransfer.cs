/*
 * Connects the till to the central dataexchange web service in both directions. The Get methods
 * pull master data, stock, sales, print layouts, preorders, tours and booking items, and write
 * them into the local SQL Server database through WriteDataSet and WriteTable. The query methods
 * hand the service's answers straight back to their callers. Almost every call first passes
 * CanTransfer, which combines the offline switch with a cached HTTP reachability check, so nothing
 * reaches the service while the till is offline or the service is unreachable. The periodic pulls
 * are guarded by one lock per kind of data, taken with Monitor.TryEnter, and each pull stores its
 * start time as the change date for the next incremental pull.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using privitix.WSDataExchange;
using privitix.classes.entity;
using AppSettings = privitix.Properties.Settings;

namespace privitix.classes
{
    /// <summary>
    /// Datenaustausch der Kasse mit dem zentralen Webservice (dataexchange): Stammdaten, Bestand,
    /// Aktionen und Einstellungen werden in die lokale Datenbank geschrieben, Rechnungen, Kassabuch,
    /// Tagesabschlüsse, Bestellungen und Ereignisse werden gesendet. Im Offlinebetrieb oder ohne
    /// Verbindung geht kein Aufruf an den Webservice.
    /// </summary>
    public partial class WebTransfer
    {
        #region Konstanten
        /// <summary>
        /// Fixed invariant format for the stored last-transfer timestamps. LastTransfer parses with
        /// exactly this pattern, so if it changed, stored values would no longer parse and would
        /// fall back to the default date.
        /// </summary>
        private const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Setting keys under which GetData, GetStockData and GetSaleData each keep their own last
        /// start time, so each kind of data is pulled incrementally on its own.
        /// </summary>
        private const string LAST_TRANSFER_KEY = "LastTransfer";
        private const string LAST_STOCK_TRANSFER_KEY = "LastStockTransfer";
        private const string LAST_SALE_TRANSFER_KEY = "LastSaleTransfer";
        /// <summary>
        /// The updater is fetched from the API base URL plus UPDATER_URL and saved under this file
        /// name.
        /// </summary>
        private const string UPDATER_FILE_NAME = "cashtouchupdater.exe";
        private const string UPDATER_URL = "/update/" + UPDATER_FILE_NAME;
        /// <summary>
        /// Zustand, mit dem eine übernommene Tour an den Webservice zurückgemeldet wird.
        /// </summary>
        private const int TOURSTATE_RECEIVED = 1;
        #endregion

        #region Variablen
        /// <summary>
        /// Manual offline switch, combined with m_offlinemodetime in the RunOffline getter.
        /// </summary>
        private bool m_runoffline = false;
        /// <summary>
        /// Offline-until time set by SetOffineModeTime. MinValue means no time limit is active,
        /// because it is never later than now.
        /// </summary>
        private DateTime m_offlinemodetime = DateTime.MinValue;
        /// <summary>
        /// Cached result of the last reachability check. It stays valid for ConnectionCheckTime
        /// milliseconds after m_lastconnectioncheck.
        /// </summary>
        private bool m_isconnected = false;
        /// <summary>
        /// Time of the last real check. MinValue forces the next IsConnected call to send a
        /// request, because MinValue plus the cache time always lies in the past.
        /// </summary>
        private DateTime m_lastconnectioncheck = DateTime.MinValue;
        /// <summary>
        /// Sticky flag: once it is true it stays true until a caller assigns false. The getter only
        /// queries the database while the flag is false.
        /// </summary>
        private bool m_datatotransfer = false;
        /// <summary>
        /// One lock per kind of pull. Because each is taken with TryEnter, a second concurrent pull
        /// of the same kind is skipped, while different kinds can still run in parallel.
        /// </summary>
        private readonly object m_getdatalock = new object();
        private readonly object m_getstocklock = new object();
        private readonly object m_getsalelock = new object();
        private readonly object m_routelock = new object();
        #endregion

        #region Eigenschaften
        /// <summary>
        /// Offlinebetrieb: von Hand umgeschaltet oder per Startparameter bis zu einer Uhrzeit gesetzt.
        /// Das Umschalten auf online hebt auch die Offlinezeit auf.
        /// </summary>
        public bool RunOffline
        {
            get
            {
                // Offline while switched manually or while the offline-until time is still in the
                // future. For example, a time of 14:00 keeps the till offline at 13:59 and lets it
                // go online at 14:00 without any further call.
                return m_runoffline || m_offlinemodetime > DateTime.Now;
            }
            set
            {
                m_runoffline = value;
                // Switching online also clears an offline time set by start parameter; otherwise a
                // remaining m_offlinemodetime would keep the getter true.
                if (!value)
                    m_offlinemodetime = DateTime.MinValue;
                // Die nächste Verbindungsprüfung fragt wieder nach.
                m_lastconnectioncheck = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Wahr, wenn Daten zu senden sind: gesetzt von den Aufrufern nach einer Buchung, sonst aus
        /// der Zahl der noch nicht übertragenen Rechnungen ermittelt. Ein vollständiges Senden setzt
        /// es zurück.
        /// </summary>
        public bool DataToTransfer
        {
            get
            {
                if (!m_datatotransfer)
                {
                    try
                    {
                        // Counts the untransferred invoices in the local database. Any count above
                        // zero sets the flag, which then stays set until something assigns false.
                        m_datatotransfer = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.InvoicesToTransferCount, DataBase.DatabaseType.LocaleDatabase)) > 0;
                    }
                    catch (Exception ex)
                    {
                        // A failing count is only logged. The flag stays false, so the getter
                        // reports nothing to send.
                        Log.LogError(ex, "WebTransfer.DataToTransfer", true);
                    }
                }
                return m_datatotransfer;
            }
            set
            {
                m_datatotransfer = value;
            }
        }

        /// <summary>
        /// Kommagetrennte Online-Ids der Tagesabschlüsse, die zentral noch offen sind. Ohne
        /// Verbindung gelten die lokal übertragenen Tagesabschlüsse, die noch Rechnungen haben.
        /// </summary>
        public string OpenDayClose
        {
            get
            {
                try
                {
                    // When online, the service's answer is used and a null answer becomes an empty
                    // string.
                    if (CanTransfer())
                        return CreateService().OpenDayClose(Location, PosNr, PosKey, DBUser, DBPassword) ?? string.Empty;

                    // Offline fallback: the local rows' ID_Online values are joined with commas in
                    // invariant format. For example, rows 12 and 15 give "12,15", and no rows give
                    // an empty string.
                    DataTable dayCloses = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.OpenDayClose, DataBase.DatabaseType.LocaleDatabase);
                    return string.Join(",", dayCloses.Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["ID_Online"]).ToString(CultureInfo.InvariantCulture)));
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "WebTransfer.OpenDayClose", true);
                    // Any failure, including one from the service call, yields an empty list
                    // instead of an exception.
                    return string.Empty;
                }
            }
        }
        #endregion

        #region Werte für den Webservice
        /// <summary>
        /// These values are read from the settings on every access, so changed settings reach the
        /// next service call without rebuilding anything.
        /// </summary>
        private int Location
        {
            get { return GlobalVars.Setting.RestaurantId; }
        }

        private int PosNr
        {
            get { return GlobalVars.Setting.POSNR; }
        }

        /// <summary>
        /// Kennung der Kasse beim Webservice ("Pos Id" in den Meldungen der Kasse).
        /// </summary>
        private string PosKey
        {
            get { return GlobalVars.Setting.HardWareID; }
        }

        /// <summary>
        /// Kassenidentifikationsnummer (RKSV) für die Gutschein- und Kundenabfragen.
        /// </summary>
        private string PosIdentifier
        {
            get { return GlobalVars.Setting.PosIdentificationNr; }
        }

        private string DBUser
        {
            get { return AppSettings.Default.dbUser; }
        }

        private string DBPassword
        {
            get { return AppSettings.Default.dbPW; }
        }

        /// <summary>
        /// Webservice wie in DatabaseSetup: Adresse aus der user.config, Zeitlimit der Übertragung,
        /// Proxy aus der user.config, wenn einer eingetragen ist.
        /// </summary>
        private dataexchange CreateService()
        {
            // A new proxy is created on every call. Methods that make several calls in a row
            // (GetData, GetExportData, GetWebShopRoute, GetBookingItems) keep one local instance
            // for all of them.
            dataexchange service = new dataexchange();
            service.Url = UserSettings.WebServiceUrl;
            // TransferTimeout applies to each web service call. ConnectionTimeout is used only by
            // the reachability probe in IsConnected.
            service.Timeout = GlobalVars.Setting.TransferTimeout;
            WebProxy proxy = CreateProxy();
            if (proxy != null)
                service.Proxy = proxy;
            return service;
        }

        private WebProxy CreateProxy()
        {
            // A proxy entry counts only when it is longer than seven characters. Shorter or empty
            // entries return null, and the caller then keeps its default proxy.
            if (UserSettings.Proxy.Length > 7)
            {
                WebProxy proxy = new WebProxy(UserSettings.Proxy);
                proxy.Credentials = new NetworkCredential(UserSettings.ProxyUser, UserSettings.ProxyPassword, UserSettings.ProxyDomainName);
                return proxy;
            }
            return null;
        }

        /// <summary>
        /// Nur online und mit erreichbarem Webservice wird übertragen.
        /// </summary>
        private bool CanTransfer()
        {
            // RunOffline is checked first, and IsConnected also returns false when offline, so no
            // HTTP request is ever made in offline mode.
            return !RunOffline && IsConnected();
        }
        #endregion

        #region Verbindung und Kassenstatus
        /// <summary>
        /// Prüft mit einer HTTP-Anfrage, ob der Webservice (oder die Testadresse TestWebConnection)
        /// erreichbar ist. Ohne ForceCheck gilt das letzte Ergebnis ConnectionCheckTime ms lang.
        /// Im Offlinebetrieb immer falsch.
        /// </summary>
        public bool IsConnected(bool ForceCheck = false)
        {
            if (RunOffline)
                return false;

            // Within ConnectionCheckTime ms of the last check, the stored result is returned. For
            // example, with 30000 ms a check at 10:00:00 answers every call until 10:00:30 without
            // a new request; ForceCheck skips this shortcut.
            if (!ForceCheck && m_lastconnectioncheck.AddMilliseconds(GlobalVars.Setting.ConnectionCheckTime) > DateTime.Now)
                return m_isconnected;

            HttpWebResponse response = null;
            try
            {
                // An empty TestWebConnection falls back to probing the web service URL itself.
                string url = GlobalVars.Setting.TestWebConnection;
                if (string.IsNullOrEmpty(url))
                    url = UserSettings.WebServiceUrl;

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // Both timeouts are set, so neither connecting nor reading the response can block
                // longer than ConnectionTimeout.
                request.Timeout = GlobalVars.Setting.ConnectionTimeout;
                request.ReadWriteTimeout = GlobalVars.Setting.ConnectionTimeout;
                WebProxy proxy = CreateProxy();
                if (proxy != null)
                    request.Proxy = proxy;
                response = (HttpWebResponse)request.GetResponse();
                // Only status OK counts as connected. Error statuses make GetResponse throw, and
                // the catch below then also sets false.
                m_isconnected = response.StatusCode == HttpStatusCode.OK;
            }
            catch
            {
                // Any failure (timeout, name resolution, HTTP error) counts as not connected, and
                // the exception is not logged.
                m_isconnected = false;
            }
            finally
            {
                // Closing the response releases the underlying connection, on success as well as
                // after an exception that occurred once the response existed.
                if (response != null)
                    response.Close();
            }
            // The timestamp is set after failures too, so a failed check is also cached for
            // ConnectionCheckTime.
            m_lastconnectioncheck = DateTime.Now;
            return m_isconnected;
        }

        /// <summary>
        /// Bis zu dieser Zeit arbeitet die Kasse offline (Startparameter).
        /// </summary>
        public void SetOffineModeTime(DateTime OfflineUntil)
        {
            // Only the time is set and m_runoffline is left untouched, so the till goes back
            // online by itself once the time has passed, unless it was also switched offline by
            // hand.
            m_offlinemodetime = OfflineUntil;
        }

        /// <summary>
        /// Aktivierung der Kasse: die Antwort des Webservice. Kann er nicht gefragt werden, ist die
        /// Kasse nicht aktiv.
        /// </summary>
        public bool IsActive()
        {
            try
            {
                // Not gated by CanTransfer: the service is asked even in offline mode, and any
                // failure, including an unreachable service, reads as inactive.
                return CreateService().IsActive(Location, PosNr, PosKey, DBUser, DBPassword);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.IsActive", true);
                return false;
            }
        }

        public async Task SetPosStarted()
        {
            try
            {
                if (!CanTransfer())
                    return;
                // The blocking service call runs on a pool thread so the caller is not held up.
                // Exceptions from the task surface at the await and are logged.
                await Task.Run(() => CreateService().SetPosStarted(Location, PosNr, PosKey, GlobalVars.Setting.DBVersion, GlobalVars.CURRENT_VERSION, DateTime.Now, DBUser, DBPassword));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.SetPosStarted", true);
            }
        }

        public void SetPosClosed()
        {
            try
            {
                if (!CanTransfer())
                    return;
                // Runs synchronously, unlike SetPosStarted, so the report has finished or failed
                // before the method returns.
                CreateService().SetPosClosed(Location, PosNr, PosKey, GlobalVars.Setting.DBVersion, GlobalVars.CURRENT_VERSION, DateTime.Now, DBUser, DBPassword);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.SetPosClosed", true);
            }
        }

        /// <summary>
        /// Meldet dem Webservice, dass die verlangte Version installiert ist.
        /// </summary>
        public void UpdateDone()
        {
            try
            {
                if (!CanTransfer())
                    return;
                // Sends the running version, which tells the service which version is now
                // installed.
                CreateService().UpdateDone(Location, PosNr, PosKey, GlobalVars.CURRENT_VERSION, DBUser, DBPassword);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.UpdateDone", true);
            }
        }

        /// <summary>
        /// Lädt das Updateprogramm über die API der Kasse in das Programmverzeichnis, damit ein
        /// verlangtes Update gestartet werden kann. Läuft im Hintergrund.
        /// </summary>
        public void DownloadUpdater()
        {
            // Fire and forget: the task is not returned, so callers cannot wait for it, and every
            // error is only logged inside.
            Task.Run(async () =>
            {
                try
                {
                    if (!CanTransfer())
                        return;

                    using (HttpClient httpClient = new HttpClient())
                    {
                        // Sends the API key with an "api" prefix and the location id as headers.
                        // TryAddWithoutValidation adds the authorization value without HttpClient
                        // parsing it first.
                        httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "api " + GlobalVars.Setting.ApiKey);
                        httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Location-Id", GlobalVars.Setting.RestaurantId.ToString());
                        HttpResponseMessage result = await httpClient.GetAsync(new Uri(GlobalVars.Setting.ApiUrl + UPDATER_URL));
                        // Any status other than OK leaves the existing updater file in place.
                        if (result.StatusCode != HttpStatusCode.OK)
                            return;

                        byte[] content = await result.Content.ReadAsByteArrayAsync();
                        // The target path is the process's current working directory plus the
                        // fixed updater name.
                        string fileName = Path.Combine(Environment.CurrentDirectory, UPDATER_FILE_NAME);
                        // Erst vollständig in eine Zwischendatei, dann ersetzen.
                        File.WriteAllBytes(fileName + ".download", content);
                        // File.Move fails when the target exists, so the old file is deleted
                        // first. If the delete fails, the new copy stays beside it under the
                        // .download name.
                        if (File.Exists(fileName))
                            File.Delete(fileName);
                        File.Move(fileName + ".download", fileName);
                    }
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "WebTransfer.DownloadUpdater", true);
                }
            });
        }

        /// <summary>
        /// Ereignis an den Webservice. Fehler werden nur protokolliert, nicht wieder gesendet,
        /// weil Log.LogError selbst hierher sendet.
        /// </summary>
        public async Task SendEvent(string Subject, string Note, int Category, DateTime EventDateTime)
        {
            try
            {
                if (!CanTransfer())
                    return;
                // Only the location identifies the till here; PosNr and PosKey are not passed to
                // this call.
                await Task.Run(() => CreateService().SendEvent(Location, Subject, Note, Category, EventDateTime, DBUser, DBPassword));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.SendEvent", false);
            }
        }
        #endregion

        #region Daten abrufen
        /// <summary>
        /// Stammdaten (Restaurant, Kunden, Bilder) holen: alles oder die Änderungen seit dem
        /// letzten Abruf.
        /// </summary>
        public void GetData(bool TransferAll)
        {
            // TryEnter without a timeout: if another GetData is running, this call returns at once
            // and does nothing, rather than waiting in a queue.
            if (!Monitor.TryEnter(m_getdatalock))
                return;
            try
            {
                if (!CanTransfer())
                    return;

                // The start time, not the end time, becomes the next change date. Changes made on
                // the service while this pull runs are therefore fetched again next time instead
                // of being missed.
                DateTime started = DateTime.Now;
                if (TransferAll)
                {
                    // A full pull records when it started and which till started it, before any
                    // data is fetched.
                    GlobalVars.Setting.FullTransferStarted = started;
                    GlobalVars.Setting.FullTransferStartedBy = PosNr;
                }
                // All three requests share the same change date. With no stored timestamp, it is 1
                // January 2000.
                DateTime minChangeDate = LastTransfer(LAST_TRANSFER_KEY);
                dataexchange service = CreateService();
                // Each result is written before the next request. If a later one fails, the
                // earlier tables stay written, the timestamp is not advanced, and the next pull
                // repeats from the old date.
                WriteDataSet(service.RestaurantData(Location, PosNr, PosKey, TransferAll, minChangeDate, DBUser, DBPassword, GlobalVars.Setting.DBVersion), TransferAll);
                WriteDataSet(service.CustomerData(Location, PosNr, PosKey, TransferAll, minChangeDate, DBUser, DBPassword, GlobalVars.Setting.DBVersion), TransferAll);
                WriteDataSet(service.ImageData(Location, PosNr, PosKey, TransferAll, minChangeDate, DBUser, DBPassword, GlobalVars.Setting.DBVersion), TransferAll);

                // Saved under the "-" marker that LastTransfer reads back. This line is reached
                // only when all three writes succeeded.
                GlobalVars.Setting.UpdateSettingInDatabase(LAST_TRANSFER_KEY, started.ToString(DATE_FORMAT, CultureInfo.InvariantCulture), "-");
                // LastFullTransfer is advanced only by full pulls; incremental pulls update only
                // the change-date timestamp.
                if (TransferAll)
                    GlobalVars.Setting.LastFullTransfer = started;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.GetData", true);
            }
            finally
            {
                Monitor.Exit(m_getdatalock);
            }
        }

        public async Task GetDataAsync(bool TransferAll)
        {
            // Runs the synchronous pull on a pool thread. If a pull of the same kind is already
            // running, the lock inside makes the task finish at once.
            await Task.Run(() => GetData(TransferAll));
        }

        /// <summary>
        /// Bestandsdaten holen.
        /// </summary>
        public void GetStockData(bool TransferAll)
        {
            if (!Monitor.TryEnter(m_getstocklock))
                return;
            try
            {
                if (!CanTransfer())
                    return;

                DateTime started = DateTime.Now;
                // Stock uses its own change-date key and lock, independent of GetData, and records
                // the start time the same way.
                WriteDataSet(CreateService().StockData(Location, PosNr, PosKey, TransferAll, LastTransfer(LAST_STOCK_TRANSFER_KEY), DBUser, DBPassword), TransferAll);

                GlobalVars.Setting.UpdateSettingInDatabase(LAST_STOCK_TRANSFER_KEY, started.ToString(DATE_FORMAT, CultureInfo.InvariantCulture), "-");
                if (TransferAll)
                    GlobalVars.Setting.LastStockFullTransfer = started;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.GetStockData", true);
            }
            finally
            {
                Monitor.Exit(m_getstocklock);
            }
        }

        public async Task GetStockDataAsync(bool TransferAll)
        {
            await Task.Run(() => GetStockData(TransferAll));
        }

        /// <summary>
        /// Aktionen (Sales) holen.
        /// </summary>
        public void GetSaleData(bool TransferAll)
        {
            if (!Monitor.TryEnter(m_getsalelock))
                return;
            try
            {
                if (!CanTransfer())
                    return;

                DateTime started = DateTime.Now;
                // Same pattern as GetStockData, with its own key and lock, and it additionally
                // passes the database version as the master-data requests do.
                WriteDataSet(CreateService().SaleData(Location, PosNr, PosKey, TransferAll, LastTransfer(LAST_SALE_TRANSFER_KEY), DBUser, DBPassword, GlobalVars.Setting.DBVersion), TransferAll);

                GlobalVars.Setting.UpdateSettingInDatabase(LAST_SALE_TRANSFER_KEY, started.ToString(DATE_FORMAT, CultureInfo.InvariantCulture), "-");
                if (TransferAll)
                    GlobalVars.Setting.LastSaleFullTransfer = started;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.GetSaleData", true);
            }
            finally
            {
                Monitor.Exit(m_getsalelock);
            }
        }

        public async Task GetSaleDataAsync(bool TransferAll)
        {
            await Task.Run(() => GetSaleData(TransferAll));
        }

        /// <summary>
        /// Exportdaten der Tagesabschlüsse holen, je Tabelle als XML-Datei in den Exportpfad
        /// schreiben und die Tagesabschlüsse als exportiert melden.
        /// </summary>
        public void GetExportData()
        {
            try
            {
                // Without an export path nothing is requested at all, so no day close is reported
                // as exported.
                if (string.IsNullOrEmpty(GlobalVars.Setting.ExportPath) || !CanTransfer())
                    return;

                dataexchange service = CreateService();
                DataSet exportData = service.ExportData(Location, PosNr, PosKey, DBUser, DBPassword);
                if (exportData == null)
                    return;

                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(GlobalVars.Setting.ExportPath);
                HashSet<int> dayCloses = new HashSet<int>();
                foreach (DataTable table in exportData.Tables)
                {
                    // Empty tables produce no file and contribute no day close ids.
                    if (table.Rows.Count == 0)
                        continue;
                    // File name: table name, till number and local time to the second, run through
                    // Utils.VaildFileName before being combined with the export path.
                    string fileName = Path.Combine(GlobalVars.Setting.ExportPath, Utils.VaildFileName(table.TableName + "_" + PosNr + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml"));
                    // WriteSchema embeds the table schema in the file, so it can be read back with
                    // its column types.
                    table.WriteXml(fileName, XmlWriteMode.WriteSchema);
                    // Day close ids are collected from every table that has the column. The
                    // HashSet keeps each id once even when several tables carry it, and null ids
                    // are skipped.
                    if (table.Columns.Contains("ID_DayClose"))
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            if (!Convert.IsDBNull(row["ID_DayClose"]))
                                dayCloses.Add(Convert.ToInt32(row["ID_DayClose"]));
                        }
                    }
                }
                // Day closes are reported only after all files are written. An exception before
                // this point leaves every day close unreported, so the next run exports it again.
                foreach (int dayCloseId in dayCloses)
                    service.SetExportSucceed(Location, PosNr, PosKey, dayCloseId, DBUser, DBPassword);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.GetExportData", true);
            }
        }

        public async Task GetExportDataAsync()
        {
            await Task.Run(() => GetExportData());
        }

        /// <summary>
        /// Drucklayouts holen: PosNr 0 holt die Layouts aller Kassen des Standorts. Jedes gelieferte
        /// Layout (Kasse und Drucktyp) ersetzt das lokale.
        /// </summary>
        public void GetPrintSettings(int PosNr = 0)
        {
            try
            {
                if (!CanTransfer())
                    return;

                // The parameter, not the PosNr property, is sent here, so the default 0 reaches
                // the service as it is.
                DataSet printSettings = CreateService().POSPrintSetting(Location, PosNr, PosKey, DBUser, DBPassword);
                if (printSettings == null || printSettings.Tables.Count == 0)
                    return;

                System.Text.StringBuilder sql = new System.Text.StringBuilder();
                HashSet<string> layouts = new HashSet<string>();
                // Only the first table of the answer is read.
                foreach (DataRow row in printSettings.Tables[0].Rows)
                {
                    int posNr = Convert.ToInt32(row["PosNr"]);
                    int printType = Convert.ToInt32(row["ID_PrintType"]);
                    // The delete for a till and print type is added once, before that layout's
                    // first insert, so every delivered row of the layout survives. For example,
                    // three rows for till 1 and type 2 give one delete followed by three inserts;
                    // layouts absent from the answer stay unchanged.
                    if (layouts.Add(posNr + "/" + printType))
                        sql.AppendLine(GlobalVars.SQLCommand.DeletePrintSetting(posNr, printType) + ";");

                    // Null values become null text or 0 numbers through TextValue and DoubleValue,
                    // and a null FontBold becomes 0.
                    sql.AppendLine(GlobalVars.SQLCommand.InsertPrintSetting(posNr, printType,
                        Convert.ToInt32(row["ID_PrintSection"]), Convert.ToInt32(row["LineNumber"]), Convert.ToInt32(row["ColumnNumber"]),
                        TextValue(row["ID_PrintContentType"]), TextValue(row["PrintContent"]),
                        DoubleValue(row["FontSize"]), Convert.IsDBNull(row["FontBold"]) ? 0 : Convert.ToInt32(row["FontBold"]), DoubleValue(row["ContentWidth"]),
                        TextValue(row["ID_PrintAlign"]), TextValue(row["ForeColor"]), TextValue(row["BackColor"]), TextValue(row["FontFamily"])) + ";");
                }
                // The whole batch runs as one statement wrapped by CreateTryCatchBlock. Without
                // rows nothing is executed and the local layouts stay as they were.
                if (sql.Length > 0)
                    GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.CreateTryCatchBlock(sql.ToString(), 3), DataBase.DatabaseType.LocaleDatabase, GlobalVars.Setting.SQLTransferTimeOut);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.GetPrintSettings", true);
            }
        }

        /// <summary>
        /// Vorbestellungen holen; mit bCheckTime nur zur eingestellten Uhrzeit (Preorder.updHour/
        /// Preorder.updMin), sonst sofort.
        /// </summary>
        public void GetPreorder(bool bCheckTime)
        {
            try
            {
                // The settings checks come before CanTransfer, so a disabled or off-schedule call
                // never triggers a reachability request.
                if (!GlobalVars.Setting.HasPreorder)
                    return;
                // With bCheckTime the call proceeds only in the single minute that matches the
                // configured hour and minute. For example, 6 and 30 allow it from 06:30:00 to
                // 06:30:59, so a timer must fire at least once in that minute, and every call
                // within the minute fetches again.
                if (bCheckTime && (DateTime.Now.Hour != GlobalVars.Setting.PreorderupdHour || DateTime.Now.Minute != GlobalVars.Setting.PreorderupdMin))
                    return;
                if (!CanTransfer())
                    return;

                DataSet preorders = CreateService().Preorder(Location, DBUser, DBPassword);
                // ReplaceAll is true: each returned table replaces its local contents completely.
                // A null answer writes nothing.
                WriteDataSet(preorders, true);
                // The first table is also handed to the database object in memory.
                if (preorders != null && preorders.Tables.Count > 0)
                    GlobalVars.DataBase.Preorder = preorders.Tables[0];
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.GetPreorder", true);
            }
        }

        /// <summary>
        /// Aktuelle Kartenguthaben aller Mitarbeiter holen (tContactCurrentAmount).
        /// </summary>
        public void GetCashAmount()
        {
            try
            {
                if (!CanTransfer())
                    return;

                DataSet amounts = CreateService().GetAmountAllEmployee(Location, DBUser, DBPassword);
                if (amounts == null || amounts.Tables.Count == 0)
                    return;
                // Renamed so that WriteTable targets tContactCurrentAmount whatever name the
                // service gave the table, and the table is replaced entirely.
                amounts.Tables[0].TableName = "tContactCurrentAmount";
                using (SqlConnection connection = OpenLocalConnection())
                {
                    WriteTable(connection, amounts.Tables[0], true);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.GetCashAmount", true);
            }
        }

        /// <summary>
        /// Touren des Webshops für heute holen und als offene Tische anlegen. Vom Timer nur, wenn
        /// GetWebShopRoute eingestellt ist, von Hand (Manual) immer. Bestellungen, die schon als
        /// offener Tisch da sind, werden nicht noch einmal angelegt; übernommene Touren werden
        /// zurückgemeldet.
        /// </summary>
        public void GetWebShopRoute(bool Manual)
        {
            // Its own lock keeps a timer call and a manual call from creating the same open tables
            // twice in parallel.
            if (!Monitor.TryEnter(m_routelock))
                return;
            try
            {
                if (!Manual && !GlobalVars.Setting.GetWebShopRoute)
                    return;
                if (!CanTransfer())
                    return;

                dataexchange service = CreateService();
                // Only tours for today's date are requested.
                DataSet tours = service.TourData(Location, PosNr, PosKey, DateTime.Today, DBUser, DBPassword);
                if (tours == null || tours.Tables.Count == 0)
                    return;

                DataTable items = tours.Tables[0];
                HashSet<string> ordersPresent = new HashSet<string>();
                using (SqlConnection connection = OpenLocalConnection())
                {
                    // Each distinct, non-null order number is looked up once among the open
                    // tables, using a GUID built from the number.
                    foreach (string orderNumber in items.Rows.Cast<DataRow>().Where(r => !Convert.IsDBNull(r["OrderNumber"])).Select(r => r["OrderNumber"].ToString()).Distinct())
                    {
                        long order = 0;
                        // A non-numeric order number leaves order at 0. For example, order 4711
                        // gives the GUID 00000000-0000-0000-0000-000000004711.
                        long.TryParse(orderNumber, out order);
                        if (Convert.ToInt32(CreateCommand(connection, null, "SELECT COUNT(*) FROM tOpenTables WHERE GUID=@p0", "00000000-0000-0000-0000-" + order.ToString("000000000000")).ExecuteScalar()) > 0)
                            ordersPresent.Add(orderNumber);
                    }
                }

                System.Text.StringBuilder sql = new System.Text.StringBuilder();
                foreach (DataRow item in items.Rows)
                {
                    // Rows without an order number are always inserted; every row of an order
                    // already present is skipped.
                    if (!Convert.IsDBNull(item["OrderNumber"]) && ordersPresent.Contains(item["OrderNumber"].ToString()))
                        continue;
                    sql.Append(GlobalVars.SQLCommand.InsertWebShopToOpenTable(item));
                }
                // All inserts go to the database in one batch through CreateTryCatchBlock, and
                // nothing is executed when every row was skipped.
                if (sql.Length > 0)
                    GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.CreateTryCatchBlock(sql.ToString(), 3), DataBase.DatabaseType.LocaleDatabase, GlobalVars.Setting.SQLTransferTimeOut);

                // Tours are reported back only when the answer has a TourId column, each distinct
                // non-null id once, after the insert batch has run. This includes tours whose
                // orders were skipped as already present.
                if (items.Columns.Contains("TourId"))
                {
                    foreach (int tourId in items.Rows.Cast<DataRow>().Where(r => !Convert.IsDBNull(r["TourId"])).Select(r => Convert.ToInt32(r["TourId"])).Distinct())
                        service.SetTourState(Location, tourId, TOURSTATE_RECEIVED, PosNr, PosKey, DateTime.Today, DBUser, DBPassword);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.GetWebShopRoute", true);
            }
            finally
            {
                Monitor.Exit(m_routelock);
            }
        }

        public async Task GetWebShopRouteAsync(bool Manual = false)
        {
            await Task.Run(() => GetWebShopRoute(Manual));
        }

        /// <summary>
        /// Tischreservierungen beim Webservice; null ohne Verbindung.
        /// </summary>
        public DataSet GetBookingData()
        {
            try
            {
                // Returns null both offline and on error, so callers must handle null.
                if (CanTransfer())
                    return CreateService().TableBookings(Location, PosNr, PosKey, DBUser, DBPassword);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.GetBookingData", true);
            }
            return null;
        }

        /// <summary>
        /// Vorbestellte Artikel der Tischreservierungen holen, je Reservierung auf ihren Tisch buchen
        /// und die Reservierung als übernommen melden.
        /// </summary>
        public void GetBookingItems()
        {
            try
            {
                if (!CanTransfer())
                    return;

                dataexchange service = CreateService();
                DataSet bookingItems = service.TableBookingOrderItems(Location, PosNr, PosKey, DBUser, DBPassword);
                if (bookingItems == null || bookingItems.Tables.Count == 0)
                    return;

                // Items are grouped by booking, and each booking gets its own batch and is
                // reported right after it. A failure stops only the remaining bookings; earlier
                // ones are already posted and reported.
                foreach (IGrouping<int, DataRow> booking in bookingItems.Tables[0].Rows.Cast<DataRow>().GroupBy(r => Convert.ToInt32(r["ID_TableBooking"])))
                {
                    System.Text.StringBuilder sql = new System.Text.StringBuilder();
                    foreach (DataRow item in booking)
                        sql.Append(GlobalVars.SQLCommand.InsertTableBookingWebShopToOpenTable(Convert.ToInt32(item["ID_Table"]), Convert.ToDateTime(item["OrderDate"]), item));
                    GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.CreateTryCatchBlock(sql.ToString(), 3), DataBase.DatabaseType.LocaleDatabase, GlobalVars.Setting.SQLTransferTimeOut);
                    service.SetTableBookingOrderItemRecieved(Location, booking.Key, PosNr, PosKey, DBUser, DBPassword);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.GetBookingItems", true);
            }
        }
        #endregion

        #region Abfragen beim Webservice
        /// <summary>
        /// Aktion zu einem Aktionscode; ohne Verbindung oder Treffer eine leere Tabelle.
        /// </summary>
        public DataTable GetSaleDataByCode(string Code)
        {
            try
            {
                if (CanTransfer())
                    return CreateService().SaleDataByCode(Location, PosNr, PosKey, Code, DBUser, DBPassword) ?? new DataTable();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.GetSaleDataByCode", true);
            }
            return new DataTable();
        }

        /// <summary>
        /// Same as GetSaleDataByCode, but the sale is looked up by its id.
        /// </summary>
        public DataTable GetSaleDataById(int SaleId)
        {
            try
            {
                if (CanTransfer())
                    return CreateService().SaleDataById(Location, PosNr, PosKey, SaleId, DBUser, DBPassword) ?? new DataTable();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.GetSaleDataById", true);
            }
            return new DataTable();
        }

        /// <summary>
        /// Neuer Code für eine (Folge-)Aktion; ohne Verbindung leer.
        /// </summary>
        public string CreateSaleCode(int SaleId)
        {
            try
            {
                // The service's answer is returned unchanged, which may be null; only offline mode
                // or an error gives an empty string.
                if (CanTransfer())
                    return CreateService().CreateSaleCode(Location, PosNr, PosKey, SaleId, DBUser, DBPassword);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.CreateSaleCode", true);
            }
            return string.Empty;
        }

        /// <summary>
        /// Höchste beim Webservice gespeicherte Rechnungsnummer einer Kasse; ohne Antwort
        /// Int64.MinValue.
        /// </summary>
        public long MaxInvoiceNumber(int PosNr)
        {
            try
            {
                // long.MinValue marks "no answer", which no real invoice number, not even 0, can
                // be confused with.
                if (CanTransfer())
                    return CreateService().MaxInvoiceNumber(Location, PosNr, PosKey, DBUser, DBPassword);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.MaxInvoiceNumber", true);
            }
            return long.MinValue;
        }

        /// <summary>
        /// Rechnungen eines Kunden und einer Zahlungsart im Zeitraum (EndDate ausgeschlossen).
        /// </summary>
        public DataSet InvoiceList(int CustomerId, int PaymentCategoryId, DateTime StartDate, DateTime EndDate)
        {
            try
            {
                // Argument order differs from most calls: the filter values come first, then the
                // location and till values.
                if (CanTransfer())
                    return CreateService().InvoiceList(CustomerId, PaymentCategoryId, StartDate, EndDate, Location, PosNr, PosKey, DBUser, DBPassword);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.InvoiceList", true);
            }
            return null;
        }

        /// <summary>
        /// Guthaben eines Kunden beim Webservice; null ohne Verbindung oder Eintrag.
        /// </summary>
        public CustomerBalance GetCustomerBalance(int CustomerId)
        {
            try
            {
                if (!CanTransfer())
                    return null;
                // Besides PosKey, the RKSV identification number is also passed.
                DataSet balance = CreateService().GetCustomerBalance(Location, CustomerId, PosKey, PosIdentifier, DBUser, DBPassword);
                if (balance == null || balance.Tables.Count == 0 || balance.Tables[0].Rows.Count == 0)
                    return null;
                DataRow row = balance.Tables[0].Rows[0];
                // Only the first row is used. A null Balance becomes 0 and a null LastTransaction
                // becomes DateTime.MinValue.
                return new CustomerBalance
                {
                    Id = CustomerId,
                    Balance = Convert.IsDBNull(row["Balance"]) ? 0m : Convert.ToDecimal(row["Balance"]),
                    LastTransaction = Convert.IsDBNull(row["LastTransaction"]) ? DateTime.MinValue : Convert.ToDateTime(row["LastTransaction"])
                };
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.GetCustomerBalance", true);
                return null;
            }
        }

        /// <summary>
        /// Restwert eines Gutscheins; 0 ohne Verbindung.
        /// </summary>
        public decimal GetVoucherValue(string VoucherCode)
        {
            try
            {
                // 0 is returned offline and on error as well as when the service reports 0, so
                // callers cannot tell these cases apart.
                if (CanTransfer())
                    return CreateService().GetVoucherValue(Location, VoucherCode, PosKey, PosIdentifier, DBUser, DBPassword);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.GetVoucherValue", true);
            }
            return 0m;
        }

        /// <summary>
        /// Gutschein zur Rechnung anlegen; liefert den Gutscheincode. Fehler gehen an den
        /// Aufrufer, damit die Rechnung nicht ohne Code gebucht wird.
        /// </summary>
        public string CreateVoucher(long InvoiceId, decimal VoucherValue)
        {
            // There is no CanTransfer check: offline, the service call itself fails and its
            // exception reaches the caller.
            return CreateService().CreateVoucher(Location, InvoiceId, VoucherValue, PosKey, PosIdentifier, DBUser, DBPassword);
        }

        /// <summary>
        /// Gutschein um den eingelösten Betrag vermindern; liefert den Restwert.
        /// </summary>
        public decimal DecreaseVoucher(long InvoiceId, string VoucherCode, decimal DecreaseValue)
        {
            try
            {
                // There is no CanTransfer check here either, but errors are caught. The returned 0
                // then matches what a fully used voucher would report.
                return CreateService().DecreaseVoucher(Location, VoucherCode, InvoiceId, DecreaseValue, PosKey, PosIdentifier, DBUser, DBPassword);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.DecreaseVoucher", true);
                return 0m;
            }
        }
        #endregion

        #region Kassabuch online
        /// <summary>
        /// Saldo des Onlinekassabuchs zum Stichtag. Fehler gehen an den Aufrufer.
        /// </summary>
        public decimal CashBookBalance(DateTime KeyDate, string UserName, int PaymentCategory)
        {
            // There is no offline check or error handling here, so the caller must expect
            // exceptions when the service cannot be reached.
            return CreateService().GetCashBookBalance(Location, KeyDate, UserName, PaymentCategory, PosNr, PosKey, DBUser, DBPassword);
        }

        /// <summary>
        /// Einträge des Onlinekassabuchs im Zeitraum. Fehler gehen an den Aufrufer.
        /// </summary>
        public DataSet CashBook(DateTime StartDate, DateTime EndDate, string UserName, int PaymentCategory)
        {
            return CreateService().GetCashBookData(Location, StartDate, EndDate, UserName, PaymentCategory, PosNr, PosKey, DBUser, DBPassword);
        }

        /// <summary>
        /// Datum des letzten Eintrags im Onlinekassabuch. Fehler gehen an den Aufrufer.
        /// </summary>
        public DateTime CashBookLastRecordDate()
        {
            return CreateService().GetCashBookLastRecordDate(Location, PosNr, PosKey, DBUser, DBPassword);
        }

        /// <summary>
        /// Eintrag im Onlinekassabuch anlegen (Id 0) oder ändern; gebucht wird Eingang minus
        /// Ausgang. Liefert die Id des Eintrags, bei Fehler 0.
        /// </summary>
        public int UpdateCashBook(int ID_CashBook, DateTime RecordDate, string RecordDesc, decimal AmountIn, decimal AmountOut, decimal Tax, string UserName, int? ID_ContactPaymentCategory = null, bool CalcDayDiff = false)
        {
            try
            {
                // The service receives one signed amount. For example, 100 in and 30 out give 70,
                // and 0 in and 50 out give -50; a null payment category is sent as 0.
                return CreateService().UpdateCashBookData(ID_CashBook, Location, RecordDate, RecordDesc, AmountIn - AmountOut, Tax, ID_ContactPaymentCategory ?? 0, UserName, CalcDayDiff, PosNr, PosKey, DBUser, DBPassword);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTransfer.UpdateCashBook", true);
                // 0 signals failure, the same value that requests a new entry when passed as
                // ID_CashBook.
                return 0;
            }
        }
        #endregion

        #region Lokale Datenbank
        /// <summary>
        /// Eigene Verbindung zur lokalen Datenbank, damit Übertragungen im Hintergrund mit eigener
        /// Transaktion laufen und die Verbindung der Oberfläche nicht belegen.
        /// </summary>
        private SqlConnection OpenLocalConnection()
        {
            // The returned connection is already open and belongs to the caller, who must dispose
            // of it; every caller here wraps it in using.
            SqlConnection connection = new SqlConnection(UserSettings.Connection);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Befehl mit den Werten als Parameter @p0, @p1, ...
        /// </summary>
        private SqlCommand CreateCommand(SqlConnection Connection, SqlTransaction Transaction, string CommandText, params object[] Values)
        {
            SqlCommand command = new SqlCommand(CommandText, Connection, Transaction);
            // Every command built here uses the transfer SQL timeout instead of the default.
            command.CommandTimeout = GlobalVars.Setting.SQLTransferTimeOut;
            // Values map by position: the first becomes @p0, the second @p1. A null becomes
            // DBNull, so it is sent as SQL NULL.
            for (int i = 0; i < Values.Length; i++)
                command.Parameters.AddWithValue("@p" + i.ToString(CultureInfo.InvariantCulture), Values[i] ?? DBNull.Value);
            return command;
        }

        /// <summary>
        /// Fills a new table named TableName with the query result over the given connection,
        /// without a transaction.
        /// </summary>
        private DataTable GetTable(SqlConnection Connection, string TableName, string CommandText, params object[] Values)
        {
            DataTable table = new DataTable(TableName);
            using (SqlDataAdapter adapter = new SqlDataAdapter(CreateCommand(Connection, null, CommandText, Values)))
            {
                adapter.Fill(table);
            }
            return table;
        }

        private static string QuoteIdentifier(string Name)
        {
            // Wraps the name in brackets and doubles any closing bracket inside it, so a]b becomes
            // [a]]b]. A null name becomes [].
            return "[" + (Name ?? string.Empty).Replace("]", "]]") + "]";
        }

        private static string TextValue(object Value)
        {
            // DBNull becomes null; any other value becomes its ToString text.
            return Convert.IsDBNull(Value) ? null : Value.ToString();
        }

        private static double DoubleValue(object Value)
        {
            return Convert.IsDBNull(Value) ? 0d : Convert.ToDouble(Value);
        }

        /// <summary>
        /// Zeitpunkt des letzten erfolgreichen Abrufs; ohne Eintrag der 1.1.2000. Gespeichert unter
        /// "-", damit er immer aus der Datenbank und nicht aus dem Zwischenspeicher gelesen wird.
        /// </summary>
        private DateTime LastTransfer(string SettingKey)
        {
            DateTime lastTransfer;
            // Exact parse with the same invariant format used for writing. A missing or malformed
            // entry fails the parse and falls back to the default.
            if (DateTime.TryParseExact(GlobalVars.Setting.GetSettingFromDatabase(SettingKey, "-"), DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastTransfer))
                return lastTransfer;
            return new DateTime(2000, 1, 1);
        }

        /// <summary>
        /// Schreibt jede Tabelle des Webservice in die gleichnamige lokale Tabelle.
        /// </summary>
        private void WriteDataSet(DataSet Data, bool ReplaceAll)
        {
            // A null DataSet, as a service may return when it has nothing, writes nothing.
            if (Data == null)
                return;
            // One connection serves all tables, but each table commits in its own transaction.
            // Tables already written stay written when a later one fails.
            using (SqlConnection connection = OpenLocalConnection())
            {
                foreach (DataTable table in Data.Tables)
                    WriteTable(connection, table, ReplaceAll);
            }
        }

        /// <summary>
        /// Schreibt die Zeilen in die lokale Tabelle: mit ReplaceAll ersetzt sie den ganzen Inhalt,
        /// sonst ersetzt jede Zeile die lokale Zeile mit demselben Schlüssel (Primärschlüssel der
        /// gelieferten Tabelle, sonst ihre erste Spalte). Nur Spalten, die es lokal gibt, werden
        /// geschrieben; Identitätswerte bleiben die des Webservice. Eine Tabelle, die es lokal
        /// nicht gibt, wird übergangen.
        /// </summary>
        private void WriteTable(SqlConnection Connection, DataTable Table, bool ReplaceAll)
        {
            // The table name comes from the service data and is bracket-quoted before it is placed
            // into the SQL text.
            string tableName = QuoteIdentifier(Table.TableName);
            List<string> localColumns = new List<string>();
            string identityColumn = null;
            try
            {
                // TOP 0 returns only the schema. A SqlException here is taken to mean the table
                // does not exist locally.
                using (SqlDataReader reader = CreateCommand(Connection, null, "SELECT TOP 0 * FROM " + tableName).ExecuteReader())
                {
                    foreach (DataRow column in reader.GetSchemaTable().Rows)
                    {
                        localColumns.Add(column["ColumnName"].ToString());
                        // Remembers the auto-increment column; SQL Server allows at most one
                        // identity column per table.
                        if (column["IsAutoIncrement"] is bool && (bool)column["IsAutoIncrement"])
                            identityColumn = column["ColumnName"].ToString();
                    }
                }
            }
            catch (SqlException)
            {
                Log.LogInfo("Tabelle " + Table.TableName + " gibt es lokal nicht", "WebTransfer.WriteTable");
                return;
            }

            // Column names are matched case-insensitively, and service columns missing in the
            // local table are dropped.
            List<DataColumn> columns = Table.Columns.Cast<DataColumn>().Where(c => localColumns.Contains(c.ColumnName, StringComparer.OrdinalIgnoreCase)).ToList();
            if (columns.Count == 0)
                return;
            // The key is the DataTable's primary key if it has one, otherwise the first column
            // that also exists locally. For example, columns ID_Article and Name with no key
            // delete by ID_Article.
            DataColumn[] keys = Table.PrimaryKey.Length > 0 ? Table.PrimaryKey : new DataColumn[] { columns[0] };

            // Die Identitätswerte des Webservice werden übernommen.
            bool identityInsert = identityColumn != null && columns.Any(c => string.Equals(c.ColumnName, identityColumn, StringComparison.OrdinalIgnoreCase));
            // IDENTITY_INSERT is switched on only when the identity column is among the written
            // columns; otherwise SQL Server generates the identity values itself.
            if (identityInsert)
                CreateCommand(Connection, null, "SET IDENTITY_INSERT " + tableName + " ON").ExecuteNonQuery();

            try
            {
                // Parameters are numbered by column position, matching the value array built for
                // each row below.
                string insert = "INSERT INTO " + tableName + " (" + string.Join(",", columns.Select(c => QuoteIdentifier(c.ColumnName))) + ") VALUES ("
                    + string.Join(",", columns.Select((c, i) => "@p" + i.ToString(CultureInfo.InvariantCulture))) + ")";
                // The delete numbers its key parameters from @p0 independently, because it runs as
                // a separate command.
                string delete = "DELETE FROM " + tableName + " WHERE " + string.Join(" AND ", keys.Select((c, i) => QuoteIdentifier(c.ColumnName) + "=@p" + i.ToString(CultureInfo.InvariantCulture)));

                using (SqlTransaction transaction = Connection.BeginTransaction())
                {
                    // A full replacement empties the table inside the same transaction, so a
                    // failure rolls the table back to its old contents.
                    if (ReplaceAll)
                        CreateCommand(Connection, transaction, "DELETE FROM " + tableName).ExecuteNonQuery();

                    foreach (DataRow row in Table.Rows)
                    {
                        // Rows marked Deleted have no current values to read, so they are skipped.
                        if (row.RowState == DataRowState.Deleted)
                            continue;
                        // Incremental mode deletes the local row with the same key, then inserts.
                        // A row that did not exist locally is simply inserted.
                        if (!ReplaceAll)
                            CreateCommand(Connection, transaction, delete, keys.Select(c => row[c]).ToArray()).ExecuteNonQuery();
                        SqlCommand command = CreateCommand(Connection, transaction, insert, columns.Select(c => row[c]).ToArray());
                        // NULL in Binärspalten braucht den Binärtyp, sonst lehnt der Server die Umwandlung ab.
                        for (int i = 0; i < columns.Count; i++)
                        {
                            // Parameter index i matches column i, because the values were added in
                            // column order.
                            if (columns[i].DataType == typeof(byte[]))
                                command.Parameters[i].SqlDbType = SqlDbType.VarBinary;
                        }
                        command.ExecuteNonQuery();
                    }
                    // The commit happens only when every row succeeded. An exception disposes the
                    // transaction uncommitted, which rolls it back.
                    transaction.Commit();
                }
            }
            finally
            {
                // IDENTITY_INSERT is switched off even after a failure, because a session can have
                // it on for only one table at a time and the same connection goes on to the next
                // table.
                if (identityInsert)
                    CreateCommand(Connection, null, "SET IDENTITY_INSERT " + tableName + " OFF").ExecuteNonQuery();
            }
        }
        #endregion
    }
}
