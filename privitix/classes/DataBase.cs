/*
 * Acts as the register's data hub: it hands out open database connections, runs SQL, caches master
 * data and builds touch-button lists from that data. SQL Server connections are kept per thread,
 * while the OLE DB connections are shared fields guarded by m_lock. One-off statements get their
 * own short-lived connection, and DatabaseType picks which connection string they use. LoadDataSet
 * builds the data set, price lists, payment, contact and tax lists and the category tree into
 * locals, then swaps them into the fields together under m_lock; it also resets TableList so the
 * next access reloads the tables. The lookup and button methods read these cached lists, while the
 * category, stock, area and search-by-category methods query the database on every call.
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
using privitix.classes.entity;
using privitix.WSDataExchange;
using touchme;

namespace privitix.classes
{
    /// <summary>
    /// Zugriff auf die lokale Datenbank der Kasse: Verbindungen, Ausführen von SQL, die geladenen
    /// Stammdaten (Preisliste, Kategorien, Zahlungsarten, Tische, Kunden, Steuersätze) und die
    /// daraus gebauten Listen und Tasten.
    /// </summary>
    public class DataBase
    {
        #region Enums
        /// <summary>
        /// LocaleDatabase ist die Datenbank der Kasse; TransferDatabase die zentrale Datenbank,
        /// falls eine eingestellt ist, sonst ebenfalls die der Kasse.
        /// </summary>
        public enum DatabaseType
        {
            LocaleDatabase = 0,
            TransferDatabase = 2
        }
        #endregion

        #region Konstanten
        /// <summary>
        /// Command timeout in seconds for the execute and fill methods when the caller passes none;
        /// CleanUp passes 300 for its deletes, and 0 would let a command wait without limit.
        /// </summary>
        private const int DEFAULT_TIMEOUT = 30;
        /// <summary>
        /// Compared with the IdField argument of GetPriceListItem: only this exact string switches
        /// the match to ID_Menue, and any other value, including a misspelled one, matches on Id.
        /// </summary>
        private const string ID_FIELD_MENUE = "ID_Menue";
        /// <summary>
        /// Template for all three OLE DB connections; the connection properties replace the
        /// &lt;PATH/&gt; placeholder with a file path, which then sits inside the double quotes.
        /// </summary>
        private const string JET_CONNECTION = "Jet OLEDB:Database Locking Mode=1;Data Source=\"<PATH/>\";Jet OLEDB:Engine Type=5;Provider=Microsoft.Jet.OLEDB.4.0;Mode=16;";
        #endregion

        #region Variablen
        // Je Thread eine eigene Verbindung: ein SqlConnection-Objekt darf nicht von mehreren
        // Threads zugleich benutzt werden (Timer, Tasks und UI lesen gleichzeitig).
        private ThreadLocal<SqlConnection> m_wbvsqlconnection = new ThreadLocal<SqlConnection>(true);
        /// <summary>
        /// Same per-thread scheme as m_wbvsqlconnection; the constructor argument true tracks every
        /// thread's value, which lets CloseConnections enumerate Values and close the connections
        /// of all threads, not just the caller's.
        /// </summary>
        private ThreadLocal<SqlConnection> m_wbvsqlsendconnection = new ThreadLocal<SqlConnection>(true);
        /// <summary>
        /// Unlike the SQL connections, these OLE DB connections are single objects shared by all
        /// threads; their getters and CloseConnections reach them only inside m_lock.
        /// </summary>
        private OleDbConnection m_connection;
        private OleDbConnection m_sendconnection;
        private OleDbConnection m_centraldbconnection;

        /// <summary>
        /// Starts as an empty named set, so Data can be read before the first LoadDataSet; until
        /// then Customer returns null because there is no Employee table.
        /// </summary>
        private DataSet m_data = new DataSet("Data");
        /// <summary>
        /// Created on the first read of OrderData and kept for the life of the instance.
        /// </summary>
        private DataSet m_orderdata;
        /// <summary>
        /// LoadDataSet replaces this price list, and m_fullpricelist below, as whole objects; they
        /// are never modified in place after being published.
        /// </summary>
        private Menu m_currentpricelist = new Menu();
        private Menu m_fullpricelist = new Menu();
        private List<PaymentCategory> m_paymentcategorylist = new List<PaymentCategory>();
        private List<Contact> m_contactlist = new List<Contact>();
        /// <summary>
        /// Null means not loaded: TableList fills it on demand, and LoadDataSet sets it back to
        /// null so the next access reloads the tables and area scales.
        /// </summary>
        private List<Table> m_tablelist;
        private List<CountryTax> m_countrytaxlist = new List<CountryTax>();
        private List<CustomerRebate> m_customerrebatelist = new List<CustomerRebate>();
        /// <summary>
        /// Stays null when the start-category query returns no row; CategoryPos then reports 0.
        /// </summary>
        private ItemCategory m_startitemcategory;
        /// <summary>
        /// Set only when LoadWebTableBooking is on during LoadDataSet; otherwise it keeps the
        /// instance from an earlier load, or null if none was ever made.
        /// </summary>
        private TableBookings m_tablebookings;
        /// <summary>
        /// Collects the statements passed to AddTmpQuery, one per line, until ClearTmpQuery;
        /// callers read the batch through TmpSQLQuery.
        /// </summary>
        private StringBuilder m_tmpsqlquery = new StringBuilder();
        /// <summary>
        /// Serializes the OLE DB connection getters, CloseConnections, the publishing of freshly
        /// loaded data in LoadDataSet and the Employee table swap in LoadCustomersAsync.
        /// </summary>
        private readonly object m_lock = new object();
        #endregion

        /// <summary>
        /// All state comes from the field initializers; nothing is loaded until LoadDataSet or
        /// LoadDataSetAsync is called.
        /// </summary>
        public DataBase()
        {
        }

        #region Verbindungen
        /// <summary>
        /// Geöffnete Verbindung des aufrufenden Threads zur lokalen SQL-Datenbank; eine
        /// geschlossene wird neu geöffnet.
        /// </summary>
        public SqlConnection WBVSQLConnection
        {
            get
            {
                // The result has to be written back: OpenSqlConnection returns a new object when
                // this thread had none or its connection was broken, and the ThreadLocal must hold
                // that replacement.
                m_wbvsqlconnection.Value = OpenSqlConnection(m_wbvsqlconnection.Value, GlobalVars.Setting.ConnectionString);
                return m_wbvsqlconnection.Value;
            }
        }

        /// <summary>
        /// Zweite geöffnete Verbindung zur lokalen SQL-Datenbank, für Kassenbuch und Bestellungen.
        /// </summary>
        public SqlConnection WBVSQLSendConnection
        {
            get
            {
                // A separate per-thread connection object from WBVSQLConnection;
                // CloseConnections(1) and CloseConnections(2) close one kind and leave the other
                // open.
                m_wbvsqlsendconnection.Value = OpenSqlConnection(m_wbvsqlsendconnection.Value, GlobalVars.Setting.ConnectionString);
                return m_wbvsqlsendconnection.Value;
            }
        }

        /// <summary>
        /// Geöffnete OLE DB-Verbindung zur Offline-Datenbank (Access) der älteren Masken.
        /// </summary>
        public OleDbConnection Connection
        {
            get
            {
                lock (m_lock)
                {
                    // The path is read on every access but used only when a new connection is
                    // created; a changed DatabaseFullPath takes effect only after the field is
                    // null or the connection is broken, because a merely closed connection reopens
                    // with its old string.
                    m_connection = OpenOleDbConnection(m_connection, JET_CONNECTION.Replace("<PATH/>", GlobalVars.Setting.DatabaseFullPath));
                    return m_connection;
                }
            }
        }

        public OleDbConnection SendConnection
        {
            get
            {
                lock (m_lock)
                {
                    // Opens the same database file as Connection, but as its own object, so the
                    // two can be closed independently through CloseConnections.
                    m_sendconnection = OpenOleDbConnection(m_sendconnection, JET_CONNECTION.Replace("<PATH/>", GlobalVars.Setting.DatabaseFullPath));
                    return m_sendconnection;
                }
            }
        }

        /// <summary>
        /// Geöffnete OLE DB-Verbindung zur zentralen Datenbank (Access) unter MainDBPath.
        /// </summary>
        public OleDbConnection CentralDBConnection
        {
            get
            {
                lock (m_lock)
                {
                    // Uses CentralDatabaseFullPath instead of DatabaseFullPath; there is no send
                    // counterpart, and CloseConnections closes it together with the main
                    // connections.
                    m_centraldbconnection = OpenOleDbConnection(m_centraldbconnection, JET_CONNECTION.Replace("<PATH/>", GlobalVars.Setting.CentralDatabaseFullPath));
                    return m_centraldbconnection;
                }
            }
        }

        /// <summary>
        /// Returns an open connection and reuses the given object where possible: null or Broken is
        /// disposed and replaced, Closed is reopened, and Open passes through unchanged. Other
        /// states such as Connecting are returned as they are. The connection string matters only
        /// when a new object is created, and an exception from Open reaches the caller.
        /// </summary>
        private static SqlConnection OpenSqlConnection(SqlConnection Connection, string ConnectionString)
        {
            if (Connection == null || Connection.State == ConnectionState.Broken)
            {
                // The null-conditional call covers the first access on a thread, when there is no
                // connection yet.
                Connection?.Dispose();
                Connection = new SqlConnection(ConnectionString);
            }
            // This also reopens connections that CloseConnections closed, since closing keeps the
            // objects in their fields.
            if (Connection.State == ConnectionState.Closed)
                Connection.Open();
            return Connection;
        }

        /// <summary>
        /// Same rules as OpenSqlConnection, but for OLE DB; every caller in this class invokes it
        /// inside m_lock before assigning the result back to the shared field.
        /// </summary>
        private static OleDbConnection OpenOleDbConnection(OleDbConnection Connection, string ConnectionString)
        {
            if (Connection == null || Connection.State == ConnectionState.Broken)
            {
                Connection?.Dispose();
                Connection = new OleDbConnection(ConnectionString);
            }
            if (Connection.State == ConnectionState.Closed)
                Connection.Open();
            return Connection;
        }

        /// <summary>
        /// Wahr, wenn sich die lokale Datenbank öffnen lässt.
        /// </summary>
        public bool ConnectionIsValid()
        {
            try
            {
                // Goes through WBVSQLConnection, so the check also opens or recreates the calling
                // thread's connection; if opening throws, the error is logged and the method
                // returns false.
                return WBVSQLConnection.State == ConnectionState.Open;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "DataBase.ConnectionIsValid", true);
                return false;
            }
        }

        /// <summary>
        /// Schließt die offenen Verbindungen: 0 alle, 1 die Hauptverbindungen, 2 die
        /// Sendeverbindungen. Der nächste Zugriff öffnet sie wieder.
        /// </summary>
        public void CloseConnections(int ConnectionType = 0)
        {
            // Holding m_lock keeps a close from interleaving with an OLE DB getter that reopens
            // the same field; the SQL connections are closed for every thread the ThreadLocal has
            // recorded.
            lock (m_lock)
            {
                try
                {
                    // Value 1 covers the per-thread SQL connections, the offline OLE DB connection
                    // and the central one; value 2 covers the send connections. Any value other
                    // than 0, 1 or 2 closes nothing.
                    if (ConnectionType == 0 || ConnectionType == 1)
                    {
                        // Closing leaves the objects in the ThreadLocal; the next read of the
                        // property reopens them through OpenSqlConnection.
                        foreach (SqlConnection connection in m_wbvsqlconnection.Values)
                            connection?.Close();
                        m_connection?.Close();
                        m_centraldbconnection?.Close();
                    }
                    if (ConnectionType == 0 || ConnectionType == 2)
                    {
                        foreach (SqlConnection connection in m_wbvsqlsendconnection.Values)
                            connection?.Close();
                        m_sendconnection?.Close();
                    }
                }
                catch (Exception ex)
                {
                    // An exception from one Close skips all closes after it in this call; it is
                    // logged, not rethrown.
                    Log.LogError(ex, "DataBase.CloseConnections", true);
                }
            }
        }

        /// <summary>
        /// Example: with CentralConnectionString empty, TransferDatabase resolves to the local
        /// ConnectionString, so transfer statements run against the local database.
        /// </summary>
        private static string ConnectionString(DatabaseType Type)
        {
            if (Type == DatabaseType.TransferDatabase && !string.IsNullOrEmpty(GlobalVars.Setting.CentralConnectionString))
                return GlobalVars.Setting.CentralConnectionString;
            return GlobalVars.Setting.ConnectionString;
        }
        #endregion

        #region SQL ausführen
        /// <summary>
        /// Erster Wert des Ergebnisses als Text; ohne Ergebnis oder bei NULL null.
        /// </summary>
        public string ExecuteScalar(string SQLCommandText, DatabaseType Type = DatabaseType.LocaleDatabase, int Timeout = DEFAULT_TIMEOUT)
        {
            // Unlike the connection properties, each call opens and disposes its own connection,
            // so these methods do not depend on the calling thread or on CloseConnections; ADO.NET
            // connection pooling keeps the repeated open cheap.
            using (SqlConnection connection = new SqlConnection(ConnectionString(Type)))
            using (SqlCommand command = new SqlCommand(SQLCommandText, connection))
            {
                command.CommandTimeout = Timeout;
                connection.Open();
                object value = command.ExecuteScalar();
                // An empty result (null) and a SQL NULL (DBNull) both become null; any other value
                // is formatted with the current culture, so a decimal 1.5 reads "1,5" under a
                // German culture.
                return value == null || Convert.IsDBNull(value) ? null : Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Returns the row count reported by ExecuteNonQuery; errors from opening or executing
        /// reach the caller without being logged here.
        /// </summary>
        public int ExecuteNonQuery(string SQLCommandText, DatabaseType Type = DatabaseType.LocaleDatabase, int Timeout = DEFAULT_TIMEOUT)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString(Type)))
            using (SqlCommand command = new SqlCommand(SQLCommandText, connection))
            {
                command.CommandTimeout = Timeout;
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        public async Task<int> ExecuteNonQueryAsync(string SQLCommandText, DatabaseType Type = DatabaseType.LocaleDatabase, int Timeout = DEFAULT_TIMEOUT)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString(Type)))
            using (SqlCommand command = new SqlCommand(SQLCommandText, connection))
            {
                command.CommandTimeout = Timeout;
                // ConfigureAwait(false) lets the continuations run on a pool thread instead of the
                // caller's synchronization context, so a UI thread that blocks on the returned
                // task does not deadlock.
                await connection.OpenAsync().ConfigureAwait(false);
                return await command.ExecuteNonQueryAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Das erste Ergebnis der Abfrage als Tabelle.
        /// </summary>
        public DataTable ExecuteGetDataTable(string SQLCommandText, DatabaseType Type = DatabaseType.LocaleDatabase, int Timeout = DEFAULT_TIMEOUT)
        {
            DataTable table = new DataTable();
            using (SqlConnection connection = new SqlConnection(ConnectionString(Type)))
            using (SqlDataAdapter adapter = new SqlDataAdapter(SQLCommandText, connection))
            {
                adapter.SelectCommand.CommandTimeout = Timeout;
                // Fill opens the closed connection itself and closes it afterwards; only the first
                // result set goes into the table, and any later ones are ignored.
                adapter.Fill(table);
            }
            return table;
        }

        /// <summary>
        /// Alle Ergebnisse der Abfrage, je eines als Tabelle (Table, Table1, ...).
        /// </summary>
        public DataSet ExecuteGetDataSet(string SQLCommandText, DatabaseType Type = DatabaseType.LocaleDatabase, int Timeout = DEFAULT_TIMEOUT)
        {
            DataSet data = new DataSet();
            using (SqlConnection connection = new SqlConnection(ConnectionString(Type)))
            using (SqlDataAdapter adapter = new SqlDataAdapter(SQLCommandText, connection))
            {
                adapter.SelectCommand.CommandTimeout = Timeout;
                // Each result set becomes its own table, named Table, Table1, … in order, so
                // callers address them by index or by these default names.
                adapter.Fill(data);
            }
            return data;
        }

        #region gesammelte Anweisungen
        public string TmpSQLQuery
        {
            // Returns the collected statements as one text, each followed by a line break.
            get { return m_tmpsqlquery.ToString(); }
        }

        public void AddTmpQuery(string SQLCommandText)
        {
            // AppendLine adds the statement and a line break; a null statement adds only the line
            // break.
            m_tmpsqlquery.AppendLine(SQLCommandText);
        }

        public void ClearTmpQuery()
        {
            // After this call TmpSQLQuery returns an empty string.
            m_tmpsqlquery.Clear();
        }
        #endregion
        #endregion

        #region Einstellungen importieren
        /// <summary>
        /// Holt die Einstellungen der Kasse vom zentralen Webservice und schreibt sie in
        /// tOfflinePOSSettings; LastUpdate hält den Zeitpunkt des Imports fest.
        /// </summary>
        public void ImportSettings()
        {
            // Any failure, including the web service call, is logged and swallowed; settings
            // already written stay written, and LastUpdate and ResetSettings are then skipped.
            try
            {
                dataexchange service = new dataexchange();
                service.Url = UserSettings.WebServiceUrl;
                // The request names this register by restaurant id, register number and hardware
                // id, and sends the database user and password from the application settings.
                DataSet settings = service.POSSetting(GlobalVars.Setting.RestaurantId, GlobalVars.Setting.POSNR, GlobalVars.Setting.HardWareID,
                    Properties.Settings.Default.dbUser, Properties.Settings.Default.dbPW);
                // A null or empty reply leaves all settings and LastUpdate unchanged.
                if (settings == null || settings.Tables.Count == 0)
                {
                    Log.LogInfo("Keine Einstellungen erhalten", "DataBase.ImportSettings");
                    return;
                }

                DataTable table = settings.Tables[0];
                // Checked once per reply, so rows from a reply without a ComputerName column fall
                // back to this register's name.
                bool hasComputerName = table.Columns.Contains("ComputerName");
                foreach (DataRow row in table.Rows)
                {
                    // Example: a row whose ComputerName is NULL, or a reply without that column,
                    // stores the setting for GlobalVars.Setting.ComputerName; a non-null value
                    // stores it for the computer it names.
                    string computerName = hasComputerName && !Convert.IsDBNull(row["ComputerName"]) ? row["ComputerName"].ToString() : GlobalVars.Setting.ComputerName;
                    // Only the first table is read; OfflineSettingKey and SettingValue must exist,
                    // otherwise the indexer throws and the remaining rows are not imported.
                    GlobalVars.Setting.UpdateSettingInDatabase(row["OfflineSettingKey"].ToString(), row["SettingValue"].ToString(), computerName);
                }
                // Written after all rows, so it keeps the previous time when a row fails; the
                // timestamp is text in the current culture's format.
                GlobalVars.Setting.UpdateSettingInDatabase("LastUpdate", DateTime.Now.ToString());
                // die importierten Einstellungen gelten ab jetzt, nicht erst beim nächsten Start
                GlobalVars.ResetSettings();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "DataBase.ImportSettings", true);
            }
        }
        #endregion

        #region Daten laden
        /// <summary>
        /// Geladene Stammdaten: PaymentCategory, Employee (Kunden), BuffetMenue (aktuelle
        /// Preisliste) und tmpCardAmount (Kartenbeträge der Rechnungen dieser Sitzung).
        /// </summary>
        public DataSet Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// Lädt die Stammdaten aus der lokalen Datenbank neu.
        /// </summary>
        public void LoadDataSet()
        {
            // Everything is built in locals first, so a failing query throws before any field
            // changes and the previous data stays in use.
            DataSet data = new DataSet("Data");
            AddTable(data, "PaymentCategory", GlobalVars.SQLCommand.PaymentCategories);
            AddTable(data, "Employee", GlobalVars.SQLCommand.Customer);
            // BuffetMenue is the source of the current price list; the full price list is queried
            // separately below and is not kept in the DataSet.
            AddTable(data, "BuffetMenue", GlobalVars.SQLCommand.AllItems(true, true, GlobalVars.Setting.UserPOS));

            // Created empty with a fixed schema; every reload replaces the table, which drops the
            // rows collected so far.
            DataTable cardAmount = data.Tables.Add("tmpCardAmount");
            cardAmount.Columns.Add("ID_Invoice", typeof(long));
            cardAmount.Columns.Add("cardamount", typeof(decimal));
            cardAmount.Columns.Add("payedamount", typeof(decimal));
            cardAmount.Columns.Add("prevamount", typeof(decimal));

            // Queried once and added to both price lists, so the current and the full list carry
            // the same extra items.
            DataTable itemsToAdd = ExecuteGetDataTable(GlobalVars.SQLCommand.MenuesToAdd);
            Menu currentPriceList = new Menu(data.Tables["BuffetMenue"]);
            currentPriceList.AddMenuItemsToAdd(itemsToAdd);
            Menu fullPriceList = new Menu(ExecuteGetDataTable(GlobalVars.SQLCommand.AllItems(true, false, "0", false)));
            fullPriceList.AddMenuItemsToAdd(itemsToAdd);

            // Each row of the tax query becomes one CountryTax, with no filtering here.
            List<CountryTax> countryTaxList = ExecuteGetDataTable(GlobalVars.SQLCommand.CountryTaxList).Rows.Cast<DataRow>().Select(r => new CountryTax(r)).ToList();

            ItemCategory startItemCategory = null;
            DataTable startCategory = ExecuteGetDataTable(GlobalVars.SQLCommand.StartBuffetCategory());
            // With no row the start category stays null; with several rows only the first is used.
            // AddSubcategories runs before publishing, so the tree is complete when readers see
            // it.
            if (startCategory.Rows.Count > 0)
            {
                startItemCategory = new ItemCategory(startCategory.Rows[0]);
                startItemCategory.AddSubcategories();
            }

            // All fields are replaced together under m_lock, so code that takes the lock never
            // sees a mix of old and new data; a list already handed out stays intact because
            // nothing is changed in place.
            lock (m_lock)
            {
                m_data = data;
                m_currentpricelist = currentPriceList;
                m_fullpricelist = fullPriceList;
                // Built from the same table that Data exposes, so PaymentCategoryList and
                // Data.Tables["PaymentCategory"] agree after each load.
                m_paymentcategorylist = data.Tables["PaymentCategory"].Rows.Cast<DataRow>().Select(r => new PaymentCategory(r)).ToList();
                m_contactlist = ContactsFromTable(data.Tables["Employee"]);
                m_countrytaxlist = countryTaxList;
                m_startitemcategory = startItemCategory;
                // Makes TableList query tables and area scales again on its next access.
                m_tablelist = null;
            }

            // Runs outside the lock after the swap; when the setting is off, the previous
            // TableBookings instance, if any, stays in place.
            if (GlobalVars.Setting.LoadWebTableBooking)
                m_tablebookings = new TableBookings();
        }

        public Task LoadDataSetAsync()
        {
            // Runs the whole load on a pool thread; its exceptions surface when the task is
            // awaited.
            return Task.Run(() => LoadDataSet());
        }

        /// <summary>
        /// The table is renamed so Data.Tables can be indexed by name; Tables.Add throws if the set
        /// already holds a table with that name.
        /// </summary>
        private void AddTable(DataSet Data, string TableName, string SQLCommandText)
        {
            DataTable table = ExecuteGetDataTable(SQLCommandText);
            table.TableName = TableName;
            Data.Tables.Add(table);
        }

        /// <summary>
        /// Liest die Kunden neu (Tabelle Employee und ContactList).
        /// </summary>
        public Task LoadCustomersAsync()
        {
            return Task.Run(() =>
            {
                // The query runs before the lock is taken, so the database round trip does not
                // hold up other users of m_lock.
                DataTable customers = ExecuteGetDataTable(GlobalVars.SQLCommand.Customer);
                customers.TableName = "Employee";
                lock (m_lock)
                {
                    // Remove then Add keeps exactly one Employee table in Data, and Customer
                    // returns the new table afterwards.
                    if (m_data.Tables.Contains("Employee"))
                        m_data.Tables.Remove("Employee");
                    m_data.Tables.Add(customers);
                    m_contactlist = ContactsFromTable(customers);
                }
            });
        }

        /// <summary>
        /// Every listed column must exist; ID_Person and ID_EmployeeGroup must not be NULL, because
        /// Convert.ToInt32 throws on DBNull, while NULL text columns become empty strings through
        /// ToString.
        /// </summary>
        private static List<Contact> ContactsFromTable(DataTable Customers)
        {
            List<Contact> list = new List<Contact>();
            foreach (DataRow row in Customers.Rows)
            {
                list.Add(new Contact
                {
                    ID = Convert.ToInt32(row["ID_Person"]),
                    ContactCode = row["ContactCode"].ToString(),
                    IdentyNr = row["IdentityNr"].ToString(),
                    PersonalNr = row["PersonalNr"].ToString(),
                    CompanyName = row["CompanyName"].ToString(),
                    FirstName = row["FirstName"].ToString(),
                    LastName = row["LastName"].ToString(),
                    Street = row["Street"].ToString(),
                    PostalCode = row["PostalCode"].ToString(),
                    City = row["City"].ToString(),
                    Country = row["Country"].ToString(),
                    Email = row["Email"].ToString(),
                    Telefon = row["Telefon"].ToString(),
                    Mobile = row["Mobile"].ToString(),
                    ContactGroup = Convert.ToInt32(row["ID_EmployeeGroup"]),
                    TelefonSearch = row["TelefonSearch"].ToString(),
                    AddressSearch = row["AddressSearch"].ToString(),
                    SearchCode = row["SearchField"].ToString()
                });
            }
            return list;
        }

        /// <summary>
        /// Löscht Rechnungen, Bestellungen und Inventuren, die älter als ArchiveDays Tage sind,
        /// aus den schon online übertragenen Tagesabschlüssen.
        /// </summary>
        public void CleanUp()
        {
            try
            {
                // The cut-off is today at midnight minus ArchiveDays days; for example,
                // ArchiveDays 30 gives the date thirty days ago at 00:00.
                DateTime keyDate = DateTime.Today.AddDays(-GlobalVars.Setting.ArchiveDays);
                // Invoices are cleaned once per day close that OpenDayClose returns, while orders
                // and stock takings are cleaned once by date; each delete gets 300 seconds, and a
                // failure stops the deletes after it and is logged.
                foreach (DataRow row in ExecuteGetDataTable(GlobalVars.SQLCommand.OpenDayClose).Rows)
                {
                    ExecuteNonQuery(GlobalVars.SQLCommand.InvoiceCleanUp(Convert.ToInt32(row["ID_DayClose"]), keyDate), DatabaseType.LocaleDatabase, 300);
                }
                ExecuteNonQuery(GlobalVars.SQLCommand.OrderCleanUp(keyDate), DatabaseType.LocaleDatabase, 300);
                ExecuteNonQuery(GlobalVars.SQLCommand.StockTakingCleanUp(keyDate), DatabaseType.LocaleDatabase, 300);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "DataBase.CleanUp", true);
            }
        }
        #endregion

        #region Listen
        /// <summary>
        /// Anzahl der Artikel im aktuellen Verkauf.
        /// </summary>
        public int SaleDataCount
        {
            // Reads the cart of the sale in progress, not any loaded table.
            get { return GlobalVars.Billing.CurrentCart.Items.Count; }
        }

        public List<PaymentCategory> PaymentCategoryList
        {
            // Returns the current list object; LoadDataSet publishes a new list instead of
            // changing this one.
            get { return m_paymentcategorylist; }
        }

        public PaymentCategory GetPaymentCategoryByDescription(string Description)
        {
            // Only the search text is trimmed, not the stored descriptions, and the comparison
            // ignores case. The first match in load order wins, and the result is null when
            // nothing matches.
            return m_paymentcategorylist.FirstOrDefault(p => string.Equals(p.Description, Description?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public List<Contact> ContactList
        {
            get { return m_contactlist; }
        }

        /// <summary>
        /// Die Kunden als Tabelle (für die Kundenliste).
        /// </summary>
        public DataTable Customer
        {
            // Null before the first LoadDataSet, because the initial DataSet has no Employee
            // table.
            get { return m_data.Tables["Employee"]; }
        }

        public List<CountryTax> CountryTaxList
        {
            get { return m_countrytaxlist; }
        }

        public List<CustomerRebate> CustomerRebateList
        {
            get { return m_customerrebatelist; }
        }

        /// <summary>
        /// Liest die Rabatte aus der Einstellung EmployeeRebates: Einträge getrennt durch ';' oder
        /// ',', jeder "Kundengruppe:Rabatt" oder nur "Rabatt" (für alle Kundengruppen), z.B.
        /// "5;3:10" gibt 5 % für alle und 10 % für Kundengruppe 3.
        /// </summary>
        public void LoadCustomerRebateList()
        {
            List<CustomerRebate> list = new List<CustomerRebate>();
            try
            {
                string rebates = GlobalVars.Setting.EmployeeRebates ?? string.Empty;
                // Both separators are accepted and empty entries are skipped, so "5;;3:10," yields
                // the same list as "5;3:10".
                foreach (string entry in rebates.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] parts = entry.Split(':');
                    // A single part means every group (group 0); with more than one colon the
                    // first part is the group, the last part is the rebate, and any parts between
                    // them are ignored.
                    int group = parts.Length > 1 ? Convert.ToInt32(parts[0].Trim()) : 0;
                    // Parsed with the invariant culture, so decimals need a point: "7.5" gives
                    // 7.5, whereas "7,5" has already been split at the comma into the entries "7"
                    // and "5".
                    decimal rebate = Convert.ToDecimal(parts[parts.Length - 1].Trim(), CultureInfo.InvariantCulture);
                    // Zero rebates are dropped; RebateButtons adds its own 0 % button anyway.
                    if (rebate != 0)
                        list.Add(new CustomerRebate(group, rebate));
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "DataBase.LoadCustomerRebateList", true);
            }
            // Assigned after the catch, so a malformed entry stops parsing but the entries parsed
            // before it are still published; for example, "5;x;3:10" yields only the 5 % rebate.
            m_customerrebatelist = list;
        }

        /// <summary>
        /// Alle Tische aller Bereiche mit Lage, Größe und Stühlen; einmal geladen bis zum nächsten
        /// LoadDataSet.
        /// </summary>
        public List<Table> TableList
        {
            get
            {
                if (m_tablelist == null)
                {
                    // Area scales by area id, from the area query with filter "0"; a table whose
                    // area has no row here gets scale 1.
                    Dictionary<int, double> scales = new Dictionary<int, double>();
                    foreach (DataRow area in ExecuteGetDataTable(GlobalVars.SQLCommand.SelectableAreas("0")).Rows)
                        scales[Convert.ToInt32(area["ID_Area"])] = Convert.ToDouble(area["Scale"]);

                    List<Table> list = new List<Table>();
                    foreach (DataRow row in ExecuteGetDataTable(GlobalVars.SQLCommand.SelectableTables("0", false)).Rows)
                    {
                        // Rows with a non-zero IsCustomer are skipped, so the list holds only rows
                        // with IsCustomer 0.
                        if (Convert.ToInt32(row["IsCustomer"]) != 0)
                            continue;
                        int areaId = Convert.ToInt32(row["Id_Area"]);
                        list.Add(new Table(new System.Drawing.PointF(ToFloat(row["pLeft"]), ToFloat(row["pTop"])),
                            ToDouble(row["pWidth"]), ToDouble(row["pHeight"]), ToDouble(row["pAngle"]),
                            scales.ContainsKey(areaId) ? scales[areaId] : 1d, areaId, Convert.ToInt32(row["ID_Table"]),
                            row["TableDesc"].ToString(), row["AreaDesc"].ToString(),
                            ToInt(row["pChairsTop"]), ToInt(row["pChairsRight"]), ToInt(row["pChairsBottom"]), ToInt(row["pChairsLeft"]),
                            row["ProductionPrinter"].ToString()));
                    }
                    // Assigned only after the whole list is built, so an exception leaves the
                    // field null and the next access tries again.
                    m_tablelist = list;
                }
                return m_tablelist;
            }
        }

        /// <summary>
        /// Die Bereiche des Benutzers; ohne AreaInfoOnly mit ihren Tischen.
        /// </summary>
        public List<TableArea> TableAreas(bool AreaInfoOnly)
        {
            List<TableArea> areas = new List<TableArea>();
            // Queried on every call and filtered by the user's area setting, not by "0" as in
            // TableList.
            foreach (DataRow row in ExecuteGetDataTable(GlobalVars.SQLCommand.SelectableAreas(GlobalVars.Setting.UserSettingAreas)).Rows)
            {
                TableArea area = new TableArea(row);
                // With AreaInfoOnly only the area rows are read; otherwise each area loads its own
                // tables.
                if (!AreaInfoOnly)
                    area.GetTables();
                areas.Add(area);
            }
            return areas;
        }

        public TableBookings TableBookings
        {
            get { return m_tablebookings; }
        }

        /// <summary>
        /// Vorbestellungen, vom Webservice geladen; null, solange keine geladen wurden.
        /// </summary>
        public DataTable Preorder { get; set; }

        /// <summary>
        /// Bestandsliste aus den Inventuren, Lieferungen und Verkäufen.
        /// </summary>
        public DataTable CurrentStockTable(bool CheckForDayClose)
        {
            // Runs a fresh query on every call; nothing is cached.
            return ExecuteGetDataTable(GlobalVars.SQLCommand.CurrentStock(CheckForDayClose));
        }

        public List<StockItem> CurrentStock(bool CheckForDayClose)
        {
            // Same query as CurrentStockTable, with each row wrapped in a StockItem.
            return CurrentStockTable(CheckForDayClose).Rows.Cast<DataRow>().Select(r => new StockItem(r)).ToList();
        }

        /// <summary>
        /// Tabellen für Bestellungen und Lieferungen: tmpProductOrder (die erfassten Positionen)
        /// und tProducts (von der Bestellmaske gefüllt).
        /// </summary>
        public DataSet OrderData
        {
            get
            {
                // Built once with a fixed schema; the same set and its rows stay in use for every
                // later read until callers clear them.
                if (m_orderdata == null)
                {
                    DataSet orderData = new DataSet("OrderData");
                    DataTable order = orderData.Tables.Add("tmpProductOrder");
                    order.Columns.Add("OrderDetailNumber", typeof(int));
                    order.Columns.Add("ID_Product", typeof(int));
                    order.Columns.Add("ProductDesc", typeof(string));
                    order.Columns.Add("amount", typeof(decimal));
                    order.Columns.Add("price", typeof(decimal));
                    order.Columns.Add("ID_Unit", typeof(string));
                    order.Columns.Add("ID_StockPlace", typeof(int));
                    order.Columns.Add("StockPlaceDesc", typeof(string));
                    order.Columns.Add("ID_FromStockPlace", typeof(int));
                    order.Columns.Add("FromStockPlaceDesc", typeof(string));
                    m_orderdata = orderData;
                }
                return m_orderdata;
            }
        }
        #endregion

        #region Preisliste und Kategorien
        /// <summary>
        /// Die heute gültigen Artikel der Kassen des Benutzers.
        /// </summary>
        public Menu CurrentPriceList
        {
            get { return m_currentpricelist; }
        }

        /// <summary>
        /// Alle Artikel des Standorts, auch nicht mehr oder noch nicht gültige und die anderer Kassen.
        /// </summary>
        public Menu FullPriceList
        {
            get { return m_fullpricelist; }
        }

        /// <summary>
        /// Sucht einen Artikel nach Id (IdField "ID_BuffetMenue") oder Menü-Id (IdField "ID_Menue")
        /// und Verkaufsart; mit FromFullPriceList auch unter den nicht aktuellen Artikeln.
        /// </summary>
        public PriceListItem GetPriceListItem(int Id, string IdField = "ID_BuffetMenue", bool FromFullPriceList = false, string SellType = "BM")
        {
            // Searches the chosen list in order; the first item whose id and SellType both match
            // wins, and null means no match. Example: Id 12 with IdField "ID_Menue" compares
            // p.ID_Menue, while any other IdField compares p.Id.
            Menu priceList = FromFullPriceList ? m_fullpricelist : m_currentpricelist;
            return priceList.ItemList.FirstOrDefault(p => (IdField == ID_FIELD_MENUE ? p.ID_Menue : p.Id) == Id && p.SellType == SellType);
        }

        public PriceListItem GetPriceListItemByEAN(string EAN, bool FromFullPriceList = false)
        {
            Menu priceList = FromFullPriceList ? m_fullpricelist : m_currentpricelist;
            // Items without an EAN never match, so an empty search code returns null instead of
            // the first item that has no code.
            return priceList.ItemList.FirstOrDefault(p => !string.IsNullOrEmpty(p.EAN) && p.EAN == EAN);
        }

        public PriceListItem GetPriceListItemByPLU(int PLU, bool FromFullPriceList = false)
        {
            Menu priceList = FromFullPriceList ? m_fullpricelist : m_currentpricelist;
            // Exact PLU match; if several items share a PLU, the first in list order wins.
            return priceList.ItemList.FirstOrDefault(p => p.PLU == PLU);
        }

        public PriceListItem GetPriceListItemByName(string Name, bool FromFullPriceList = false)
        {
            Menu priceList = FromFullPriceList ? m_fullpricelist : m_currentpricelist;
            // Matches either the description or the print description, ignoring case; only the
            // input is trimmed.
            return priceList.ItemList.FirstOrDefault(p => string.Equals(p.Description, Name?.Trim(), StringComparison.OrdinalIgnoreCase)
                || string.Equals(p.PrintDescription, Name?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Die Artikel einer Kategorie und ihrer Unterkategorien, samt der dort einsortierten.
        /// </summary>
        public List<PriceListItem> PriceListByCategory(int CategoryId)
        {
            // Queries the database on every call instead of filtering the cached list, using the
            // same two flags and the user's register as the BuffetMenue load.
            return ExecuteGetDataTable(GlobalVars.SQLCommand.AllItemsByCategory(CategoryId, true, true, GlobalVars.Setting.UserPOS))
                .Rows.Cast<DataRow>().Select(r => new PriceListItem(r)).ToList();
        }

        /// <summary>
        /// Artikel, deren Bezeichnung den Filter enthält oder deren PLU oder EAN ihm gleicht,
        /// höchstens MaxItems.
        /// </summary>
        public List<PriceListItem> PriceListItemsBySearch(string Filter, int MaxItems)
        {
            // Null becomes an empty filter, and IndexOf finds an empty string at position 0, so
            // every item shown on the till matches and the result is simply the first MaxItems.
            // PLU is compared as decimal text, so "42" finds PLU 42 but "042" does not.
            string filter = (Filter ?? string.Empty).Trim();
            return m_currentpricelist.ItemList
                .Where(p => p.ShowOnTill && (p.Description.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0
                    || p.PLU.ToString() == filter || (!string.IsNullOrEmpty(p.EAN) && p.EAN == filter)))
                .Take(MaxItems).ToList();
        }

        /// <summary>
        /// Setzt die Bildadresse der Artikel, für die im Bildordner ein Bild "Id.jpg" oder "Id.png" liegt.
        /// </summary>
        public void SetImageUrl(List<PriceListItem> Items)
        {
            string folder = GlobalVars.Setting.MenuImageFolder;
            // With no folder configured or no such folder on disk, no image URL is set and the
            // items keep their previous values.
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;

            // Keys ignore case, so "12.JPG" matches item 12; if both 12.jpg and 12.png exist,
            // whichever file is enumerated last wins.
            Dictionary<string, string> images = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string file in Directory.GetFiles(folder))
            {
                // The extension is lower-cased, so .JPG and .PNG files count too.
                string extension = Path.GetExtension(file).ToLower();
                if (extension == ".jpg" || extension == ".png")
                    images[Path.GetFileNameWithoutExtension(file)] = Path.GetFileName(file);
            }
            foreach (PriceListItem item in Items)
            {
                string fileName;
                // The item id as text is the key; items without an image keep their current
                // ImageUrl. The URL joins the fixed host from WebTouchInterop with the file name
                // only, never the local folder path.
                if (images.TryGetValue(item.Id.ToString(), out fileName))
                    item.ImageUrl = "https://" + interop.WebTouchInterop.IMAGE_URL + "/" + fileName;
            }
        }

        /// <summary>
        /// Die Wurzel der Artikelkategorien mit allen Unterkategorien.
        /// </summary>
        public ItemCategory StartItemCategory
        {
            get { return m_startitemcategory; }
        }

        /// <summary>
        /// Anzahl der Kategorien der ersten Ebene.
        /// </summary>
        public int CategoryPos
        {
            // Counts only the direct children of the root; 0 when no start category was loaded.
            get { return m_startitemcategory == null ? 0 : m_startitemcategory.SubCategories.Count; }
        }

        /// <summary>
        /// Die Kategorien der ersten Ebene und, für eine gewählte Kategorie, ihre Vorfahren,
        /// Geschwister und Kinder.
        /// </summary>
        public ItemCategoryContainer GetItemCategoryList(int CategoryId)
        {
            ItemCategoryContainer container = new ItemCategoryContainer();
            container.Id = CategoryId;
            // One query returns every category visible for this id and the user's register, and
            // rows are added in query order.
            foreach (DataRow row in ExecuteGetDataTable(GlobalVars.SQLCommand.BuffetCategoryHierarchy(GlobalVars.Setting.UserPOS, CategoryId)).Rows)
                container.ItemCategoryList.Add(new ItemCategory(row));
            return container;
        }
        #endregion

        #region Tasten
        /// <summary>
        /// Leere Tastentabelle mit den Spalten, die die Tastenfelder lesen.
        /// </summary>
        public DataTable EmptyButtons()
        {
            // Returns a table with no rows.
            DataTable table = new DataTable("Buttons");
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("Description", typeof(string));
            table.Columns.Add("Tag", typeof(string));
            table.Columns.Add("Position", typeof(int));
            table.Columns.Add("ImagePath", typeof(string));
            table.Columns.Add("BackColor", typeof(string));
            table.Columns.Add("LeaveColor", typeof(string));
            table.Columns.Add("Columns", typeof(int));
            table.Columns.Add("Rows", typeof(int));
            return table;
        }

        /// <summary>
        /// Back and leave color start equal: the given color or, when it is null, the default
        /// button color from settings. Every button spans one row and one column.
        /// </summary>
        private static TouchButton Button(int Id, string Description, string Tag, int Position, string BackColor = null)
        {
            return new TouchButton
            {
                ID = Id,
                Description = Description,
                Tag = Tag,
                Position = Position,
                Rows = 1,
                Columns = 1,
                BackColor = BackColor ?? GlobalVars.Setting.HTMLButtonBackColor,
                LeaveColor = BackColor ?? GlobalVars.Setting.HTMLButtonBackColor
            };
        }

        private static TouchButton ActionButton(GlobalVars.ButtonActions Action, string Description, int Position)
        {
            // A label configured for the action overrides the passed text, and an empty or null
            // label falls back to it; the Tag is the enum name and the Id its numeric value.
            string description = GlobalVars.ControlSetting.ButtonDescription(Action);
            return Button((int)Action, string.IsNullOrEmpty(description) ? Description : description, Action.ToString(), Position);
        }

        /// <summary>
        /// Ziffernblock: Ziffern (Id = Ziffer), -1 Zeichen löschen, -2 Komma, -3 leeren,
        /// -4 schließen, -5 Vorzeichen wechseln.
        /// </summary>
        public List<TouchButton> NumberControl(bool JustNumber, bool ShowMinus, bool ShowHide)
        {
            List<TouchButton> buttons = new List<TouchButton>();
            // Digits are laid out 7-8-9, 4-5-6, 1-2-3, 0 like a keypad, and Position is the
            // running list index, so each optional key shifts the ones after it. Example:
            // JustNumber false, ShowMinus false, ShowHide true gives 14 keys, with OK at position
            // 13.
            foreach (int digit in new[] { 7, 8, 9, 4, 5, 6, 1, 2, 3, 0 })
                buttons.Add(Button(digit, digit.ToString(), digit.ToString(), buttons.Count));
            if (!JustNumber)
                buttons.Add(Button(-2, ",", ",", buttons.Count));
            buttons.Add(Button(-1, "<", "<", buttons.Count));
            buttons.Add(Button(-3, "C", "C", buttons.Count));
            if (ShowMinus)
                buttons.Add(Button(-5, "+/-", "+/-", buttons.Count));
            // The close key comes last and is the only one here with the highlight color.
            if (ShowHide)
                buttons.Add(Button(-4, "OK", "OK", buttons.Count, GlobalVars.Setting.HTMLButtonImportantBackColor));
            return buttons;
        }

        /// <summary>
        /// Tasten unter den Zahlungsarten, je nach Einstellungen der Kasse.
        /// </summary>
        public List<TouchButton> GetBillingButtons()
        {
            // List order is button order, and each optional action depends on one setting;
            // Weiteres, Abbruch and Rechnung always appear, with Rechnung always last.
            List<GlobalVars.ButtonActions> actions = new List<GlobalVars.ButtonActions>();
            if (GlobalVars.Setting.TableBooking)
            {
                actions.Add(GlobalVars.ButtonActions.Tisch);
                actions.Add(GlobalVars.ButtonActions.OffeneTische);
            }
            if (GlobalVars.Setting.DefaultTable != 0)
                actions.Add(GlobalVars.ButtonActions.StandardTisch);
            if (GlobalVars.Setting.ShowButtonCustomers)
                actions.Add(GlobalVars.ButtonActions.Kunden);
            if (GlobalVars.Setting.ShowButtonMessages)
                actions.Add(GlobalVars.ButtonActions.Nachricht);
            if (GlobalVars.Setting.ShowButtonRequest)
                actions.Add(GlobalVars.ButtonActions.Request);
            if (GlobalVars.Setting.PrintSeparatorLine)
                actions.Add(GlobalVars.ButtonActions.PrintSeparatorLine);
            if (GlobalVars.Setting.RebateByCode)
                actions.Add(GlobalVars.ButtonActions.RebateByCode);
            // The two voucher buttons appear together, and only when a voucher product id greater
            // than 0 is set.
            if (GlobalVars.Setting.VoucherProductId > 0)
            {
                actions.Add(GlobalVars.ButtonActions.CreateVoucher);
                actions.Add(GlobalVars.ButtonActions.GetVoucherInfo);
            }
            if (GlobalVars.Setting.Scaling)
                actions.Add(GlobalVars.ButtonActions.Tara);
            actions.Add(GlobalVars.ButtonActions.Weiteres);
            actions.Add(GlobalVars.ButtonActions.Abbruch);
            if (GlobalVars.Setting.HasExpressPayment)
                actions.Add(GlobalVars.ButtonActions.ExpressPayment);
            actions.Add(GlobalVars.ButtonActions.Rechnung);

            List<TouchButton> buttons = new List<TouchButton>();
            foreach (GlobalVars.ButtonActions action in actions)
                buttons.Add(ActionButton(action, action.ToString(), buttons.Count));
            return buttons;
        }

        /// <summary>
        /// Tasten des Menüs "Weiteres", höchstens MaxButtons; Einstellungen, Update und RKSV nur
        /// mit AdminButtons oder für Administratoren.
        /// </summary>
        public List<TouchButton> GetMoreButtons(int MaxButtons, bool AdminButtons)
        {
            // The six fixed entries come first, the optional ones follow, and abmelden and beenden
            // are appended last.
            List<Tuple<GlobalVars.ButtonActions, string>> actions = new List<Tuple<GlobalVars.ButtonActions, string>>
            {
                Tuple.Create(GlobalVars.ButtonActions.PrintInvoice, "Rechnungen"),
                Tuple.Create(GlobalVars.ButtonActions.DayClose, "Tagesabschluss"),
                Tuple.Create(GlobalVars.ButtonActions.UserDayClose, "Benutzerabschluss"),
                Tuple.Create(GlobalVars.ButtonActions.MyTotal, "Mein Umsatz"),
                Tuple.Create(GlobalVars.ButtonActions.CashTransfer, "Kassentransfer"),
                Tuple.Create(GlobalVars.ButtonActions.BankTransfer, "Bankeinzahlung")
            };
            if (GlobalVars.Setting.HasPreorder)
                actions.Add(Tuple.Create(GlobalVars.ButtonActions.Vorbestellung, "Vorbestellung"));
            if (GlobalVars.Setting.TableBooking)
                actions.Add(Tuple.Create(GlobalVars.ButtonActions.TableCustomerHistory, "Buchungslog"));
            // AdminButtons true adds the admin entries even for users who are not administrators.
            if (AdminButtons || GlobalVars.GetIsAdmin())
            {
                actions.Add(Tuple.Create(GlobalVars.ButtonActions.RKSV, "RKSV"));
                actions.Add(Tuple.Create(GlobalVars.ButtonActions.Settings, "Einstellungen"));
                actions.Add(Tuple.Create(GlobalVars.ButtonActions.Update, "Update"));
            }
            actions.Add(Tuple.Create(GlobalVars.ButtonActions.Abmelden, "abmelden"));
            actions.Add(Tuple.Create(GlobalVars.ButtonActions.Ende, "beenden"));

            List<TouchButton> buttons = new List<TouchButton>();
            // Take cuts from the end, so a small MaxButtons drops the exit buttons first; for
            // example, MaxButtons 6 keeps only the six fixed entries, without abmelden and
            // beenden.
            foreach (var action in actions.Take(MaxButtons))
                buttons.Add(ActionButton(action.Item1, action.Item2, buttons.Count));
            return buttons;
        }

        /// <summary>
        /// Rabatt-Tasten: 0 % und die Rabatte der Kundengruppe des aktuellen Kunden und aller
        /// Kunden; die Id ist der Rabatt in Zehntausendsteln (15 % = 1500).
        /// </summary>
        public List<TouchButton> RebateButtons()
        {
            // Without a current customer the group stays 0, so only rebates for all groups apply;
            // when a customer exists, ID_EmployeeGroup must not be NULL.
            int customerGroupId = 0;
            if (GlobalVars.Customer.Exists)
                customerGroupId = Convert.ToInt32(GlobalVars.Customer.EmployeeData["ID_EmployeeGroup"]);

            List<TouchButton> buttons = new List<TouchButton>();
            // 0 is always present, Distinct drops repeats such as 10 % listed both for all groups
            // and for the customer's group, and the result is sorted ascending. Example: setting
            // "5;3:10" with customer group 3 gives 0, 5 and 10.
            IEnumerable<decimal> rebates = new[] { 0m }.Concat(m_customerrebatelist
                .Where(c => c.CustomerGroupId == 0 || c.CustomerGroupId == customerGroupId)
                .Select(c => c.Rebate)).Distinct().OrderBy(r => r);
            foreach (decimal rebate in rebates)
            {
                // Example: 12.5 gives Id 1250, the label "12.5%" or "12,5%" depending on the
                // current culture, and the Tag "12.5" in the invariant culture; Convert.ToInt32
                // rounds, so rebate steps below 0.01 % are lost in the Id.
                TouchButton button = Button(Convert.ToInt32(rebate * 100), rebate.ToString("0.##") + "%", rebate.ToString(CultureInfo.InvariantCulture), buttons.Count);
                // CurrentColor is set on top of the back and leave colors from Button, which stay
                // at the default.
                button.CurrentColor = GlobalVars.Setting.HTMLButtonImportantBackColor;
                buttons.Add(button);
            }
            return buttons;
        }

        /// <summary>
        /// Textbausteine für die Produktionsinfo eines Artikels (Einstellung TextBox und die
        /// Textbausteine seiner Kategorien).
        /// </summary>
        public List<TouchButton> GetProductionInfoTextBlocks(int ItemId)
        {
            List<TouchButton> buttons = new List<TouchButton>();
            // The scalar is a comma-separated text; each entry becomes a button whose Id and
            // Position are its index and whose text and tag are the trimmed entry. For example,
            // "ohne Zwiebel, extra scharf" gives buttons 0 and 1.
            string texts = ExecuteScalar(GlobalVars.SQLCommand.MenueTextBox(ItemId, "BM"));
            foreach (string text in texts.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                buttons.Add(Button(buttons.Count, text.Trim(), text.Trim(), buttons.Count));
            return buttons;
        }

        /// <summary>
        /// Tasten im Tischmenü, je nach Zustand des Tisches.
        /// </summary>
        public List<TouchButton> TableContextButtons(int TableId, bool IsCustomer, string TableOpener, bool DirectBilling, int ItemCount, int BookingCount, Billing.BookingStatus BookingStatus)
        {
            // The user may change the table when it has no opener, when they opened it themselves,
            // or when bit 0x000040 is set in their authorization mask.
            bool mayChange = string.IsNullOrEmpty(TableOpener) || TableOpener == GlobalVars.Setting.DatabaseUser || (GlobalVars.Setting.UserAuthorization & 0x000040) > 0;
            List<Tuple<GlobalVars.TableButtonActions, string>> actions = new List<Tuple<GlobalVars.TableButtonActions, string>>();
            // zurück always comes first; the other buttons follow in this fixed order.
            actions.Add(Tuple.Create(GlobalVars.TableButtonActions.Abbrechen, "zurück"));
            // Depends on the sale in progress, not on the ItemCount argument.
            if (GlobalVars.Billing.CurrentCart.ItemCount > 0)
                actions.Add(Tuple.Create(GlobalVars.TableButtonActions.AufDenTisch, IsCustomer ? "Auf den Kunden" : "Auf den Tisch"));
            if (ItemCount > 0)
            {
                actions.Add(Tuple.Create(GlobalVars.TableButtonActions.Drucken, "Drucken"));
                actions.Add(Tuple.Create(GlobalVars.TableButtonActions.WeiterMitTisch, "Weiter mit"));
                if (mayChange)
                    actions.Add(Tuple.Create(GlobalVars.TableButtonActions.Liste, "Liste"));
                // Abrechnen needs the change permission, DirectBilling and the Classic booking
                // status together; Liste needs only the permission.
                if (mayChange && DirectBilling && BookingStatus == Billing.BookingStatus.Classic)
                    actions.Add(Tuple.Create(GlobalVars.TableButtonActions.AuswahlBuchen, "Abrechnen"));
            }
            if (BookingCount > 0)
                actions.Add(Tuple.Create(GlobalVars.TableButtonActions.Reservierungen, "Reservierungen"));
            // Tisch-Code appears only for a real table: not for a customer and not for id 0.
            if (!IsCustomer && TableId != 0)
                actions.Add(Tuple.Create(GlobalVars.TableButtonActions.GetTableIdentifier, "Tisch-Code"));

            List<TouchButton> buttons = new List<TouchButton>();
            foreach (var action in actions)
                buttons.Add(Button((int)action.Item1, action.Item2, action.Item1.ToString(), buttons.Count));
            return buttons;
        }

        public List<TouchButton> GetPaymentButtons()
        {
            List<TouchButton> buttons = new List<TouchButton>();
            // One button per loaded payment category, in load order; the Tag carries the id as
            // text, and an empty BackColor becomes null so the default color applies.
            foreach (PaymentCategory payment in m_paymentcategorylist)
                buttons.Add(Button(payment.Id, payment.Description, payment.Id.ToString(), buttons.Count,
                    string.IsNullOrEmpty(payment.BackColor) ? null : payment.BackColor));
            return buttons;
        }

        /// <summary>
        /// Tasten der offenen Tische und Kunden der Bereiche des Benutzers.
        /// </summary>
        public List<TouchButton> OpenTables()
        {
            List<TouchButton> buttons = new List<TouchButton>();
            // Queried with the user's areas and the flag true, unlike TableList; the Tag holds the
            // row's IsCustomer value as text.
            foreach (DataRow row in ExecuteGetDataTable(GlobalVars.SQLCommand.SelectableTables(GlobalVars.Setting.UserSettingAreas, true)).Rows)
                buttons.Add(Button(Convert.ToInt32(row["ID_Table"]), row["TableDesc"].ToString(), row["IsCustomer"].ToString(), buttons.Count));
            return buttons;
        }

        public List<TouchButton> ItemButtonsByCategory(int CategoryId)
        {
            // Always goes to the database through PriceListByCategory, not to the cached price
            // list.
            return ItemButtons(PriceListByCategory(CategoryId));
        }

        public List<TouchButton> MenueTouchItemsBySearch(string Filter, int MaxItems)
        {
            // Searches only the cached current price list.
            return ItemButtons(PriceListItemsBySearch(Filter, MaxItems));
        }

        private static List<TouchButton> ItemButtons(List<PriceListItem> Items)
        {
            List<TouchButton> buttons = new List<TouchButton>();
            foreach (PriceListItem item in Items)
            {
                // The Tag is the item's SellType, which GetPriceListItem matches together with the
                // id; unlike the other buttons, the size comes from the item's Rows and Columns.
                TouchButton button = Button(item.Id, item.Description, item.SellType, buttons.Count,
                    string.IsNullOrEmpty(item.BackColor) ? null : item.BackColor);
                button.Rows = item.Rows;
                button.Columns = item.Columns;
                buttons.Add(button);
            }
            return buttons;
        }
        #endregion

        #region Hilfsfunktionen
        private static int ToInt(object Value)
        {
            // DBNull becomes 0; everything else goes to Convert, which also gives 0 for null and
            // throws on text that is not a number.
            return Convert.IsDBNull(Value) ? 0 : Convert.ToInt32(Value);
        }

        private static double ToDouble(object Value)
        {
            return Convert.IsDBNull(Value) ? 0d : Convert.ToDouble(Value);
        }

        private static float ToFloat(object Value)
        {
            // Narrowing to float rounds values to float precision, for example 0.1 as a double
            // becomes the nearest float.
            return (float)ToDouble(Value);
        }
        #endregion
    }
}
