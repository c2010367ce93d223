/*
 * Prepares the local SQL Server database at start-up: the constructor runs CheckDB, which writes a
 * default user.config with a probed local instance when none exists and then calls CheckDataBase.
 * CheckDataBase creates the database from the web service's schema when it cannot connect. When
 * the service answers with a schema version above the DBVersion stored in the database,
 * UpdateSQLDatabase adds missing tables, columns and indexes. Both paths load the schema into
 * m_databasesetup, which the SQL builders read, and bUpdated tells CheckDataBase whether to store
 * the new version.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using privitix.WSDataExchange;
using privitix.Properties;
using System.Net;

namespace privitix.classes
{
    public class DatabaseSetup
    {
		#region Constants
		/// <summary>
		/// Instance names that TestConnections tries in order. The empty entry between the commas
		/// stands for the default instance, so the list gives four probes: LOCALHOST\SQLEXPRESS,
		/// LOCALHOST, LOCALHOST\KASSA and LOCALHOST\WBVKASSA.
		/// </summary>
		private const string	SQL_SERVER_INSANCES_TO_CHECK	= "SQLEXPRESS,,KASSA,WBVKASSA";	
		private const string	SQL_SERVER_DEFAULT_DB_NAME		= "WBVKASSA";
		private const string	APP_COMPANY						= "SYNOVIA";
		private const string	APP_SETTING_FOLDER				= "KASSA";	
		#endregion

		#region Variablen
		/// <summary>
		/// Schema description fetched from the web service, with the tables Tables, Indexes and
		/// Columns. UpdateSQLDatabase and CreateNewSQLDatabase load it, and SQLCreateTable and
		/// SQLAlterTable read it, so it must be loaded before either builder runs.
		/// </summary>
		private DataSet         m_databasesetup;
        /// <summary>
        /// Connection to the local database from UserSettings.Connection. CheckDataBase opens it
        /// before the version check, and ColumnExists runs its queries on it, so it has to be open
        /// while UpdateSQLDatabase builds ALTER statements.
        /// </summary>
        private SqlConnection   m_sqlconnection;
        /// <summary>
        /// Read only by IsConnected, where a non-null value becomes the probe request's proxy.
        /// </summary>
        private WebProxy        m_proxy;
		/// <summary>
		/// Set to true by UpdateSQLDatabase only when its whole pass finished without an exception;
		/// CheckDataBase stores the new DBVersion only when it is true.
		/// </summary>
		private bool			bUpdated;
        /// <summary>
        /// Reported through IsValid; becomes true once a connection to the local database opens.
        /// </summary>
        private bool            m_isValid;
        /// <summary>
        /// In milliseconds, so 15 seconds, used for the web service client and for the HTTP probe
        /// in IsConnected.
        /// </summary>
        private const int       CINT_TIMEOUT = 15000;

        /// <summary>
        /// Folder under the user's roaming application data that holds user.config; CheckDB creates
        /// it when missing.
        /// </summary>
        private string PriviTixAppPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + APP_COMPANY + "\\" + APP_SETTING_FOLDER;
        private string PriviTixUserConfig = "user.config";
        /// <summary>
        /// Used only when CheckDB writes the default user.config; its Settings table becomes the
        /// file's content.
        /// </summary>
        private DataSet dsSetting = new DataSet("PriviTixSettings");
        dataexchange m_dataexchange = new dataexchange();
        #endregion

		#region Konstruktur

		/// <summary>
		/// All checks run in the constructor, so IsValid is already final once the object exists.
		/// </summary>
		public DatabaseSetup()
		{
            CheckDB();
        }
        #endregion

        /// <summary>
        /// Überprüft die Datenbank und führt ggf. Updates des Schemas durch
        /// </summary>
        public void CheckDB()
        {
            try
            {
                // Applies the timeout before any web service call made through m_dataexchange in
                // this pass.
                m_dataexchange.Timeout = CINT_TIMEOUT;
                // While the offline mode set by command lasts beyond the current time, the config
                // file and the web service URL are left alone and only the database check runs.
                if (Utils.OfflineModeSetByCommand() > DateTime.Now)
                {
                    CheckDataBase();

                    return;
                }
       
                if (!System.IO.Directory.Exists(PriviTixAppPath))
                    System.IO.Directory.CreateDirectory(PriviTixAppPath);

                // Default settings are written only when user.config is absent; an existing file
                // is never overwritten here.
                if (!System.IO.File.Exists(PriviTixAppPath + "\\" + PriviTixUserConfig))
                {
                    //PriviTix NEU
  
                    string SqlServer = TestConnections();
                    // Name/Value pairs; the proxy entries get rows without a value, which stay
                    // DBNull in the table.
                    DataTable ConfigTable = new DataTable("Settings");
                    ConfigTable.Columns.Add("Name", Type.GetType("System.String"));
                    ConfigTable.Columns.Add("Value", Type.GetType("System.String"));

                    DataRow ConfigRow = ConfigTable.NewRow();
                    ConfigRow["Name"] = "OfflineData";
                    ConfigRow["Value"] = "%USERDATA%\\synovia\\kassa";
                    ConfigTable.Rows.Add(ConfigRow);
                    ConfigRow = ConfigTable.NewRow();
                    ConfigRow["Name"] = "Proxy";
                    ConfigTable.Rows.Add(ConfigRow);
                    ConfigRow = ConfigTable.NewRow();
                    ConfigRow["Name"] = "ProxyUser";
                    ConfigTable.Rows.Add(ConfigRow);
                    ConfigRow = ConfigTable.NewRow();
                    ConfigRow["Name"] = "ProxyPassword";
                    ConfigTable.Rows.Add(ConfigRow);
                    ConfigRow = ConfigTable.NewRow();
                    ConfigRow["Name"] = "ProxyDomainName";
                    ConfigTable.Rows.Add(ConfigRow);
                    ConfigRow = ConfigTable.NewRow();
                    ConfigRow["Name"] = "Connection";
                    // The probed instance suffix is appended to LOCALHOST: \SQLEXPRESS gives Data
                    // Source=LOCALHOST\SQLEXPRESS, and an empty suffix addresses the default
                    // instance.
                    ConfigRow["Value"] = "Data Source=LOCALHOST" + SqlServer + ";Initial Catalog=WBVKASSA;Integrated Security=SSPI;Application Name=SYNOVIA-Kassa;MultipleActiveResultSets=True;";
                    ConfigTable.Rows.Add(ConfigRow);
                    ConfigRow = ConfigTable.NewRow();
                    ConfigRow["Name"] = "WebServiceUrl";
                    ConfigRow["Value"] = Properties.Settings.Default.privitix_WSDataExchange_dataexchange;
                    ConfigTable.Rows.Add(ConfigRow);

                    dsSetting.Tables.Add(ConfigTable);
                    // The file is written even when no instance answered, so the user can edit the
                    // Connection entry afterwards, as the message below asks.
                    dsSetting.WriteXml(PriviTixAppPath + "\\" + PriviTixUserConfig);

                    // With no instance found, the written connection string holds the literal
                    // <NOTFOUND> after LOCALHOST. The method stops here with IsValid false and
                    // skips the database check.
                    if (SqlServer == "<NOTFOUND>")
                    {
                        Utils.ShowMessage("Es wurde kein SQL Server gefunden!\nBitte ändern Sie die user.config der Applikation entsprechend.");
                        m_isValid = false;
                        return;
                    }
                }
                
                // From here on the web service address comes from the user settings, which
                // CheckDataBase and IsConnected rely on.
                m_dataexchange.Url = UserSettings.WebServiceUrl;
                CheckDataBase();
                 
            }
            catch (Exception exp)
            {
                // Any exception in the pass is only logged, so IsValid keeps whatever value it had
                // reached.
                Log.LogError(exp, "Program.CheckDB");
            }

        }


        /// <summary>
        /// Returns the backslash-prefixed name of the first instance that accepts a connection to
        /// master within 5 seconds, an empty string for the default instance, or &lt;NOTFOUND&gt;
        /// if all four fail. Example: SQLEXPRESS refuses and the default instance opens, so the
        /// loop breaks with sPath empty.
        /// </summary>
        private string TestConnections()
        {
            string sPath = "";
            string[] sSqlServerList = SQL_SERVER_INSANCES_TO_CHECK.Split(',');
            for (int iIndex = 0; iIndex < sSqlServerList.Length; iIndex++)
            {
                sPath = sSqlServerList[iIndex].Length > 0 ? @"\" + sSqlServerList[iIndex] : "";
                using (SqlConnection TestConnection = new SqlConnection("Data Source=LOCALHOST" + sPath + ";Initial Catalog=master;Integrated Security=SSPI;Application Name=SYNOVIA-Kassa;MultipleActiveResultSets=True;Connection Timeout=5"))
                {
                    try
                    {
                        TestConnection.Open();
                        break;
                    }
                    catch
                    {
                        // A failure only marks the result and the next iteration overwrites it, so
                        // <NOTFOUND> survives only when the last candidate also fails.
                        sPath = "<NOTFOUND>";
                    }
                }
            }
            
            return sPath;
        }

        /// <summary>
        /// Prüft die Datenbank und ggf. ihre Version und führt ebenfalls evtl. nötige Updates aus.
        /// </summary>
        private bool CheckDataBase()
		{
            // Schema version from the web service; stays 0 when the service is unreachable.
            int DBVersion = 0;
            
			try
			{	//Check Database
				// Open-and-close probe: a SqlException here is taken to mean the database does not
				// exist yet.
				if (UserSettings.Connection != null)
				{
					m_sqlconnection = new SqlConnection(UserSettings.Connection);
					m_sqlconnection.Open();
					m_sqlconnection.Close();
					m_isValid = true;
				}
			}
			catch (SqlException)
			{
				try
				{	//Crete Database
					// Creation needs the web service for the schema. m_isValid is set afterwards
					// by one of the branches below, which reopen m_sqlconnection, assigned before
					// the failed Open.
					CreateNewSQLDatabase(GlobalDataBaseInfo.ConnType.Kassa);
				}
				catch (SqlException sqlex)
				{	//Crete Database error
					MessageBox.Show(sqlex.Message);
				}
			}
			
			// IsConnected decides whether the web service can be asked for its schema version;
			// without it only the local connection is checked.
			if (IsConnected())
			{	//Check Version
				try
				{
					if (m_sqlconnection.State != ConnectionState.Open)
						m_sqlconnection.Open();

                    DBVersion = m_dataexchange.Version(Properties.Settings.Default.dbUser, Properties.Settings.Default.dbPW);
                    // GetSettingFromDatabase returns an empty string on any error as well as when
                    // no row exists, so both cases fall back to version 0.
                    string tDBVersion = GetSettingFromDatabase("DBVersion");
                    if (tDBVersion == null || tDBVersion == string.Empty)
                        tDBVersion = "0";

                    // Example: the service reports 12 and the database holds "10", so the update
                    // runs. A fresh database with no setting updates whenever the service reports
                    // more than 0.
                    if (DBVersion > Convert.ToInt32(tDBVersion))
                        UpdateSQLDatabase(GlobalDataBaseInfo.ConnType.Kassa);

                    m_isValid = true;
				}
				catch
				{
					// A failure of the open, the version call or the update resets bUpdated and
					// returns the current m_isValid, so no version is stored.
					bUpdated = false;
					return m_isValid;
				}
				
				// The service version is stored only after a successful update pass. After a
				// failed update the stored version stays lower, so the update is tried again at
				// the next start.
				if (bUpdated)
					UpdateSettingInDatabase("DBVersion", DBVersion.ToString());

				return m_isValid;
			}
			else
			{	
				// Without the web service no schema check is possible, so reaching the local
				// database is enough for IsValid; m_sqlconnection stays open.
				try
				{
					if (m_sqlconnection.State != ConnectionState.Open)
						m_sqlconnection.Open();
					m_isValid = true;
				}
				catch
				{
					bUpdated = false;
					return m_isValid;
				}
				return m_isValid;
			}
		}
		
		#region public properties-----------------------------------------------
		/// <value>Wahr, falls die Datenbank auf dem neusten Stand ist.</value>
		public bool IsValid
		{
			get
			{
				return m_isValid;
			}
		}
		#endregion

		
		/// <summary>
		/// Prüft, welche Tabellen fehlen und legt sie ggf. neu an.
		/// </summary>
		private void UpdateSQLDatabase(GlobalDataBaseInfo.ConnType iType)
		{
			string	TableName;
			string	IndexName;
			string	IndexColumns;
			string	CommandText;
			string	Unique;
			string	PrimaryKey = "";

			try 
			{
				if (IsConnected())
				{	//Hole Setup von WebService
                    // Fetches the schema fresh from the web service on every update pass.
                    m_databasesetup = m_dataexchange.DataBaseSetup(Properties.Settings.Default.dbUser, Properties.Settings.Default.dbPW);
					SqlConnection tConnection;
					// Only the Kassa type gets a connection string. Statements run on this
					// separate connection, while ColumnExists uses m_sqlconnection.
					if (iType == GlobalDataBaseInfo.ConnType.Kassa)
						tConnection = new SqlConnection(UserSettings.Connection);
					else
						tConnection = new SqlConnection();

					if (tConnection.State != ConnectionState.Open)
						tConnection.Open();


					//Prüfe die Tableneinträge
					for (int i = 0; i < m_databasesetup.Tables["Tables"].Rows.Count; i++)
					{
						TableName = m_databasesetup.Tables["Tables"].Rows[i]["TableName"].ToString();
						
						// sysobjects is searched by name only, so any object with the table's name
						// counts as the table existing.
						CommandText = "SELECT COUNT(*) AS CNT FROM sysobjects WHERE name=@TableName";
						SqlCommand tDBCommand = new SqlCommand(CommandText, tConnection);
						tDBCommand.Parameters.AddWithValue("@TableName", TableName);
						// A missing table gets a full CREATE TABLE; an existing one gets an ALTER
						// TABLE with only its missing columns.
						if (Convert.ToInt32(tDBCommand.ExecuteScalar()) == 0)
							CommandText = SQLCreateTable(TableName, iType);
						else
							CommandText = SQLAlterTable(TableName, iType);

						// SQLAlterTable returns an empty string when every column already exists,
						// and then no statement is sent.
						if (CommandText.Length > 0)
						{
							tDBCommand = new SqlCommand(CommandText, tConnection);
							tDBCommand.ExecuteNonQuery();
							CommandText = "";
						}
					}
					//Prüfe die Index
					for (int i = 0; i < m_databasesetup.Tables["Indexes"].Rows.Count; i++)
					{
						TableName = m_databasesetup.Tables["Indexes"].Rows[i]["TableName"].ToString();
						IndexName = m_databasesetup.Tables["Indexes"].Rows[i]["IndexName"].ToString();
						// Index existence is checked by index name alone across all tables, so a
						// name already used anywhere skips the index.
						CommandText = "SELECT COUNT(*) AS CNT FROM sysindexes WHERE name=@IndexName";
						SqlCommand tDBCommand = new SqlCommand(CommandText, tConnection);
						tDBCommand.Parameters.AddWithValue("@IndexName", IndexName);
						if (Convert.ToInt32(tDBCommand.ExecuteScalar()) == 0)
						{
							IndexColumns = m_databasesetup.Tables["Indexes"].Rows[i]["IndexColumns"].ToString();
							// isUnique "0" gives a plain index; any other value, including an
							// empty one, gives UNIQUE.
							Unique = m_databasesetup.Tables["Indexes"].Rows[i]["isUnique"].ToString() == "0" ? "" : "UNIQUE";

							// A row named PrimaryKey is not a real index name. It becomes a
							// primary key constraint named PK_<table>, added only when the table
							// has no primary key yet.
							if (IndexName == "PrimaryKey")
							{
								//prüfe ob schon ein primarykey existiert
                                CommandText = @"SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS " +
                                               "WHERE CONSTRAINT_TYPE = 'PRIMARY KEY' AND TABLE_NAME = @TableName";

                                tDBCommand = new SqlCommand(CommandText, tConnection);
                                tDBCommand.Parameters.AddWithValue("@TableName", TableName);
                                if (Convert.ToInt32(tDBCommand.ExecuteScalar()) == 0)
                                {
                                    // PrimaryKey is still empty in this method, so the key
                                    // consists of IndexColumns alone, inserted as given without
                                    // quoting.
                                    CommandText = "ALTER TABLE " + QuoteIdentifier(TableName) + " ADD CONSTRAINT " + QuoteIdentifier("PK_" + TableName) + " PRIMARY KEY (" + IndexColumns + PrimaryKey + ")";
                                    tDBCommand = new SqlCommand(CommandText, tConnection);
                                    tDBCommand.ExecuteNonQuery();
                                }
							}
							else
							{
								// Example: IndexName IX_A, table T, columns "A,B" and isUnique 1
								// give CREATE UNIQUE INDEX [IX_A] ON [T] (A,B).
								CommandText = "CREATE " + Unique + " INDEX " + QuoteIdentifier(IndexName) + " ON " + QuoteIdentifier(TableName) + " (" + IndexColumns + ")";
								tDBCommand = new SqlCommand(CommandText, tConnection);
								tDBCommand.ExecuteNonQuery();
							}
						}
					}

					if (tConnection.State == ConnectionState.Open)
						tConnection.Close();


					// Set only after the update ran, which lets CheckDataBase store the new
					// version.
					bUpdated = true;
				}
				else
					bUpdated = false;
			}
			catch (Exception ex)
			{
				// Any exception ends the pass and leaves bUpdated false; statements that already
				// ran stay applied.
				bUpdated = false;
				Log.LogError(ex, "frmPreload UpdateSQLDataBase", false);
			}
		}
		
		#region Agent Funktion für UpdateSQLDataBase()
		/// <summary>
		/// Probes the web service URL with a plain HTTP GET, using CINT_TIMEOUT for connect and
		/// read, and returns true only for status 200. HttpWebRequest throws a WebException for
		/// error statuses, so those reach the catch and also give false.
		/// </summary>
		private bool IsConnected()
		{
			HttpWebRequest  CentralSqlRequest = null;
			HttpWebResponse CentralSqlResponse = null;

			try
			{
				CentralSqlRequest = (HttpWebRequest)WebRequest.Create(m_dataexchange.Url);
                CentralSqlRequest.Timeout = CINT_TIMEOUT;
                CentralSqlRequest.ReadWriteTimeout = CINT_TIMEOUT;

				if (m_proxy != null)
					CentralSqlRequest.Proxy = m_proxy;
				CentralSqlResponse = (HttpWebResponse)CentralSqlRequest.GetResponse();
				if (CentralSqlResponse.StatusCode == HttpStatusCode.OK)
				{
					CentralSqlResponse.Close();
					CentralSqlResponse = null;
					CentralSqlRequest = null;
					return true;
				}
				else
				{
					CentralSqlResponse.Close();
					CentralSqlResponse = null;
					CentralSqlRequest = null;
					return false;
				}
			}
			catch
			{
				// The response is closed on every path to release the connection.
				if (CentralSqlResponse != null)
					CentralSqlResponse.Close();
				if (CentralSqlRequest != null)
					CentralSqlRequest = null;

				return false;
			}
		}
		#endregion

		/// <summary>
		/// Legt die Datenbank an und erstellt die Tabellen und Indizes
		/// </summary>
        private void CreateNewSQLDatabase(GlobalDataBaseInfo.ConnType iType)
        {
            string  TableName;
			string	IndexName;
			string	IndexColumns;
			string	CommandText;
			string	Unique;
			string	PrimaryKey = "";

			try 
			{
				// Without the web service there is no schema, so nothing is created and the method
				// returns silently.
				if (IsConnected())
				{
                    m_databasesetup = m_dataexchange.DataBaseSetup(Properties.Settings.Default.dbUser, Properties.Settings.Default.dbPW);
					SqlConnection tConnectionSrv;
					bool DbCreated = false;

					if (iType == GlobalDataBaseInfo.ConnType.Kassa)
					{
						// Takes the database name from the Kassa connection string: the text after
						// "Initial Catalog=" (16 characters) up to the next semicolon. Example:
						// "...;Initial Catalog=WBVKASSA;Integrated Security=SSPI;..." gives
						// WBVKASSA. The string CheckDB writes always has a semicolon after the
						// name.
						string DBName = UserSettings.Connection.Substring(UserSettings.Connection.IndexOf("Initial Catalog=") + 16);
						DBName = DBName.Substring(0, DBName.IndexOf(";"));
						// Connects to master on the same server, since the target database does
						// not exist yet.
						tConnectionSrv = new SqlConnection(UserSettings.Connection.Replace("Initial Catalog=" + DBName, "Initial Catalog=master"));
						try
						{
							tConnectionSrv.Open();
							SqlCommand DBCommand = new SqlCommand("CREATE DATABASE " + DBName, tConnectionSrv);
							DBCommand.ExecuteNonQuery();
							tConnectionSrv.Close();
							// Lets the UI process messages, then waits 10 seconds after CREATE
							// DATABASE before connecting to the new database.
							Application.DoEvents();
							System.Threading.Thread.Sleep(10 * 1000);

							tConnectionSrv.ConnectionString = UserSettings.Connection;
							tConnectionSrv.Open();
							DbCreated = true;
						}
						catch (SqlException)
						{
							DbCreated = false;
							// A failure to create or open the Kassa database ends the whole
							// process here.
							MessageBox.Show("Die Datenbank kann nicht geladen werden.\nDie Anwednung wird beendet!", "Fehler beim Laden", MessageBoxButtons.OK, MessageBoxIcon.Hand);
							Environment.Exit(Environment.ExitCode);
							return;
						}
					}
					else if (iType == GlobalDataBaseInfo.ConnType.ZentraleDB)
					{
						// For the central database, the master connection comes from the central
						// connection string with its catalog name swapped. A creation error is
						// only logged and leaves DbCreated false.
						tConnectionSrv = new SqlConnection(GlobalVars.Setting.CentralConnectionString.Replace("Initial Catalog=" + GlobalVars.Setting.CentralDBName, "Initial Catalog=master"));
						try
						{
							tConnectionSrv.Open();
							SqlCommand DBCommand = new SqlCommand("CREATE DATABASE " + GlobalVars.Setting.DBName, tConnectionSrv);
							DBCommand.ExecuteNonQuery();
							tConnectionSrv.Close();

							tConnectionSrv.ConnectionString = GlobalVars.Setting.ConnectionString;
							tConnectionSrv.Open();
							DbCreated = true;
						}
						catch (SqlException ex)
						{
							Log.LogError(ex, "CREATE CENTRAL DATABASE");
							DbCreated = false;
						}
						tConnectionSrv = new SqlConnection(GlobalVars.Setting.CentralConnectionString);
						//Bei der Zentrale wird die PosNr in den Primärschlüssel aufgenommen.
						PrimaryKey = ",OPOSNR";
					}
					else
						tConnectionSrv = new SqlConnection();

					// Tables and indexes are created only when the database was created and opened
					// in this call. Every schema table gets a CREATE TABLE without an existence
					// check.
					if (DbCreated)
					{
						//Prüfe die Tables
						for (int i = 0; i < m_databasesetup.Tables["Tables"].Rows.Count; i++)
						{
							TableName = m_databasesetup.Tables["Tables"].Rows[i]["TableName"].ToString();
							CommandText = SQLCreateTable(TableName, iType);
							SqlCommand DBCommand = new SqlCommand(CommandText, tConnectionSrv);
							DBCommand.ExecuteNonQuery();
						}
						//Prüfe die Index
						for (int i = 0; i < m_databasesetup.Tables["Indexes"].Rows.Count; i++)
						{
							TableName = m_databasesetup.Tables["Indexes"].Rows[i]["TableName"].ToString();
							IndexName = m_databasesetup.Tables["Indexes"].Rows[i]["IndexName"].ToString();
							IndexColumns = m_databasesetup.Tables["Indexes"].Rows[i]["IndexColumns"].ToString();
							Unique = m_databasesetup.Tables["Indexes"].Rows[i]["isUnique"].ToString() == "0" ? "" : "UNIQUE";
							// The primary key is added here without a constraint name, and
							// PrimaryKey extends the column list: for the central database
							// IndexColumns "ID" becomes "ID,OPOSNR", for Kassa it stays "ID".
							if (IndexName == "PrimaryKey")
								CommandText = "ALTER TABLE " + QuoteIdentifier(TableName) + " ADD PRIMARY KEY (" + IndexColumns + PrimaryKey + ")";
							else
								CommandText = "CREATE " + Unique + " INDEX " + QuoteIdentifier(IndexName) + " ON " + QuoteIdentifier(TableName) + " (" + IndexColumns + ")";

							SqlCommand DBCommand = new SqlCommand(CommandText, tConnectionSrv);
							DBCommand.ExecuteNonQuery();
						}
						tConnectionSrv.Close();
					}
				}
			}
			catch(Exception ex)
			{
				// The first failing statement stops the remaining tables and indexes, and the
				// error is only logged.
				Log.LogError(ex, "frmPreload CreateNewSQLDataBase", false);
			}
       }

		#region Agent Funktion für CreateNewSQLDatabase
		/// <summary>
		/// Erzeugt die SQL-Anweisung zum Erstellen einer Tabelle
		/// </summary>
		private string SQLCreateTable(string sTableName, GlobalDataBaseInfo.ConnType iType)
		{
			// Builds one CREATE TABLE from the Columns rows whose TableName matches, in the order
			// Select returns them. Example for Kassa: ID (int, IsIdentity 1, AllowNull 0) and Name
			// (nvarchar, length 50, AllowNull 1, default x) give CREATE TABLE [T] ([ID] INT
			// IDENTITY (1,1) NOT NULL ,[Name] NVARCHAR(50) DEFAULT 'x').
			string ColumnType	= "";
			string CommandText	= "CREATE TABLE " + QuoteIdentifier(sTableName) + " (";

			// Single quotes in the table name are doubled so the name stays one literal inside the
			// DataTable.Select filter.
			DataRow[] tDataRows = m_databasesetup.Tables["Columns"].Select("TableName='" + sTableName.Replace("'", "''") + "'");
			for (int i = 0; i < tDataRows.Length; i++)
			{
				ColumnType = tDataRows[i]["ColumnType"].ToString().ToUpper();
				// This is a substring test, so CHAR, NCHAR, VARCHAR and NVARCHAR all get a length.
				// ColumnLength -1 means MAX, as in NVARCHAR(MAX).
				if (ColumnType.IndexOf("CHAR") > -1)
				{	//Nur bei Spalten, die Char oder NChar nachfolgend brauchen wir die Länge.
					if (tDataRows[i]["ColumnLength"].ToString() == "-1")
					{
						ColumnType = ColumnType + "(MAX)";
					}
					else
					{
						ColumnType = ColumnType + "(" + tDataRows[i]["ColumnLength"].ToString() + ")";
					}
				}
				else if (tDataRows[i]["IsIdentity"].ToString() != "0")
				{	//Bei Transferable kommt der Identity Typ nicht vom Webservice.
                    // Identity is checked only for non-character columns. It is added for the
                    // Kassa type, or for tables not listed in AllTransferTables.
                    if (iType == GlobalDataBaseInfo.ConnType.Kassa || Array.LastIndexOf(GlobalDataBaseInfo.AllTransferTables, sTableName) < 0)
						ColumnType += " IDENTITY (1,1)";
				}

				// A comma goes before every column but the first, after the trailing space left by
				// the previous column.
				if (i > 0)
					CommandText += ",";

				CommandText = CommandText + QuoteIdentifier(tDataRows[i]["ColumnName"].ToString()) + " ";
				CommandText = CommandText + ColumnType + " ";
				
				// Any AllowNull value other than "1" makes the column NOT NULL.
				if (tDataRows[i]["AllowNull"].ToString() != "1")
					CommandText += "NOT NULL ";
				// Character defaults are quoted as SQL literals; other defaults are inserted as
				// written in the schema, such as 0.
				if (tDataRows[i]["DefaultValue"].ToString().Length > 0)
				{
					if (ColumnType.IndexOf("CHAR") > -1)
						CommandText = CommandText + "DEFAULT " + QuoteLiteral(tDataRows[i]["DefaultValue"].ToString());
					else
						CommandText = CommandText + "DEFAULT " + tDataRows[i]["DefaultValue"].ToString();
				}
			}

			// For connection types whose numeric value is above 1, every table gets an extra
			// mandatory OPOSNR integer column.
			if ((int)iType > 1)
				//Bei andere DBs wird der PosNr mitgesichert.
				CommandText += ",[OPOSNR] INTEGER NOT NULL";

			CommandText += ")";
			return CommandText;
		}
		/// <summary>
		/// Erzeugt die SQL-Anweisung zum Erstellen folgender Tabellenfelder falls nicht vorhanden
		/// </summary>
		private string SQLAlterTable(string sTableName, GlobalDataBaseInfo.ConnType iType)
		{
			// Builds one ALTER TABLE ... ADD for just the schema columns ColumnExists does not
			// find, with the same type, identity, NULL and default rules as SQLCreateTable. It
			// returns an empty string when none are missing. Example: only Name missing gives
			// ALTER TABLE [T] ADD [Name] NVARCHAR(50) DEFAULT 'x'.
			string	ColumnType  = "";
			string	CommandText = "";
			// True until the first missing column, which opens the statement; later missing
			// columns are joined with commas.
			bool	Writeone    = true;

			DataRow[] tDataRows = m_databasesetup.Tables["Columns"].Select("TableName='" + sTableName.Replace("'", "''") +"'");
			for (int i = 0; i < tDataRows.Length; i++)
			{
				// Runs one query per schema column on m_sqlconnection, which must be open at this
				// point.
				if (!ColumnExists(sTableName, tDataRows[i]["ColumnName"].ToString(), iType ))
				{
					ColumnType = tDataRows[i]["ColumnType"].ToString().ToUpper();
					if (ColumnType.IndexOf("CHAR") > -1)
					{	//Nur bei Spalten, die Char oder NChar nachfolgend brauchen wir die Länge.
						if (tDataRows[i]["ColumnLength"].ToString() == "-1")
						{
							ColumnType = ColumnType + "(MAX)";
						}
						else
						{
							ColumnType = ColumnType + "(" + tDataRows[i]["ColumnLength"].ToString() + ")";
						}
					}
					else if (tDataRows[i]["IsIdentity"].ToString() != "0")
					{	//Bei Transferable kommt der Identity Typ nicht vom Webservice.
						if (iType == GlobalDataBaseInfo.ConnType.Kassa || Array.LastIndexOf(GlobalDataBaseInfo.AllTransferTables, sTableName) < 0)
							ColumnType += " IDENTITY (1,1)";
					}

					if (Writeone)
					{
						Writeone = false;
						CommandText = "ALTER TABLE " + QuoteIdentifier(sTableName) + " ADD ";
					}
					else
						CommandText += ",";

					CommandText = CommandText + QuoteIdentifier(tDataRows[i]["ColumnName"].ToString()) + " ";
					CommandText = CommandText + ColumnType + " ";
				
					if (tDataRows[i]["AllowNull"].ToString() != "1")
						CommandText += "NOT NULL ";
					if (tDataRows[i]["DefaultValue"].ToString().Length > 0)
					{
						if (ColumnType.IndexOf("CHAR") > -1)
							CommandText = CommandText + "DEFAULT " + QuoteLiteral(tDataRows[i]["DefaultValue"].ToString());
						else
							CommandText = CommandText + "DEFAULT " + tDataRows[i]["DefaultValue"].ToString();
					}
				}
			}

			return CommandText;
		}
		/// <summary>
		/// Prüft ob eine Tabellenfeld schon vorhanden ist.
		/// </summary>
		private bool ColumnExists(string TableName, string ColumnName, GlobalDataBaseInfo.ConnType iType)
		{
			// Counts columns named ColumnName in objects named TableName; only a count of exactly
			// 1 counts as existing.
			string		CommandText = "SELECT COUNT(*) AS CNT FROM syscolumns as cols INNER JOIN sysobjects as o On o.id=cols.id WHERE o.name=@TableName AND cols.name=@ColumnName";
			SqlCommand	DBCommand;

			// For Kassa the query runs on the shared m_sqlconnection.
			if (iType == GlobalDataBaseInfo.ConnType.Kassa)
				DBCommand = new SqlCommand(CommandText, m_sqlconnection);
			else
				DBCommand = new SqlCommand();

			// Null names become empty strings, so the parameters always carry a value.
			DBCommand.Parameters.AddWithValue("@TableName", TableName ?? string.Empty);
			DBCommand.Parameters.AddWithValue("@ColumnName", ColumnName ?? string.Empty);

 			return (Convert.ToInt32(DBCommand.ExecuteScalar())==1);
		}
		/// <summary>
		/// Setzt einen Bezeichner in eckige Klammern.
		/// </summary>
		private static string QuoteIdentifier(string name)
		{
			// Closing brackets are doubled so the name stays one identifier: a]b becomes [a]]b],
			// and null becomes [].
			return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
		}
		/// <summary>
		/// Setzt einen Text als SQL-Zeichenkette in Hochkommas.
		/// </summary>
		private static string QuoteLiteral(string value)
		{
			// Single quotes are doubled: O'Neil becomes 'O''Neil', and null becomes ''.
			return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
		}
		#endregion

		//----------------------------
		//PriviTixSetting per SetupDB
		//----------------------------
		#region Referenzen auf Settingwerte, die vorher noch nicht gesetzt waren
		private string ComputerName
		{
			get 
			{
				// Reads the ComputerName entry through UserSettings.Setting, with the Windows
				// machine name passed as the second argument. Used to pick per-computer rows in
				// tOfflinePOSSettings.
				return UserSettings.Setting("ComputerName", SystemInformation.ComputerName.ToString());
			}
		}
		#endregion

		/// <summary>
		/// Ermittelt einen Einstellungswert der Kasse aus der Datenbank
		/// </summary>
		private string GetSettingFromDatabase(string SettingKey)
		{
			// Matches rows for this computer and rows with ComputerName '-', which apply to every
			// computer.
			string CommandText = 
				"SELECT SettingValue FROM tOfflinePOSSettings WHERE OfflineSettingKey=@SettingKey  AND (ComputerName=@ComputerName OR ComputerName='-')";
			string Result = string.Empty;

			try 
			{
				SqlConnection sqlConn = new SqlConnection(UserSettings.Connection);
				sqlConn.Open();
				SqlCommand sqlComm = new SqlCommand(CommandText, sqlConn);
				sqlComm.Parameters.AddWithValue("@SettingKey", SettingKey ?? string.Empty);
				sqlComm.Parameters.AddWithValue("@ComputerName", ComputerName ?? string.Empty);
				SqlDataReader sqlReader = sqlComm.ExecuteReader();
				// If several rows match, the last one read wins; the query has no ORDER BY, so the
				// server decides which one that is.
				while( sqlReader.Read())
				{
					Result = sqlReader["SettingValue"].ToString();
				}
				sqlReader.Close();
				sqlConn.Close();

			}
			catch(Exception ex)
			{
				// Any error gives an empty string, the same as a missing setting; CheckDataBase
				// reads both as version 0.
				string error = ex.Message;
				Result = string.Empty;
			}
			return Result;
					
		}
		/// <summary>
		/// Aktualisiert einen Einstellungswert der Kasse in der Datenbank
		/// </summary>
		private void UpdateSettingInDatabase(string SettingKey, string SettingValue)
		{
			// Counts matching rows for this computer or '-', then either updates them all or
			// inserts a new row for this computer.
			string CommandText = "SELECT Count(*) AS C FROM tOfflinePOSSettings WHERE OfflineSettingKey=@SettingKey AND (ComputerName=@ComputerName OR ComputerName='-')";
			try 
			{
				SqlConnection sqlConn = new SqlConnection(UserSettings.Connection);
				sqlConn.Open();
				SqlCommand sqlComm = new SqlCommand(CommandText, sqlConn);
				sqlComm.Parameters.AddWithValue("@SettingKey", SettingKey ?? string.Empty);
				sqlComm.Parameters.AddWithValue("@ComputerName", ComputerName ?? string.Empty);
				// All three parameters are added up front because the same command object is
				// reused for the UPDATE or INSERT below; the count query ignores @SettingValue.
				sqlComm.Parameters.AddWithValue("@SettingValue", SettingValue ?? string.Empty);
				if (Convert.ToInt32(sqlComm.ExecuteScalar()) > 0)
				{
					// Updates every matching row, so a shared '-' row changes as well as this
					// computer's row.
					CommandText = "UPDATE tOfflinePOSSettings SET SettingValue=@SettingValue WHERE OfflineSettingKey=@SettingKey AND (ComputerName=@ComputerName OR ComputerName='-')";
					sqlComm.CommandText = CommandText;
					sqlComm.ExecuteNonQuery();
					sqlComm.Dispose();
				}
				else
				{
					// The inserted row is tied to this computer's name, not to '-'.
					CommandText = "INSERT INTO tOfflinePOSSettings (OfflineSettingKey,SettingValue,ComputerName) SELECT @SettingKey,@SettingValue,@ComputerName";
					sqlComm.CommandText = CommandText;
					sqlComm.ExecuteNonQuery();
					sqlComm.Dispose();
				}

				sqlConn.Close();
			}
			catch(Exception ex)
			{
				// Errors are swallowed and the caller gets no sign of them. An unstored DBVersion
				// means the next start sees the old version and updates again.
				string error = ex.Message;
			}
		}


        #region Datenbankinformationen ausgeben
        //-------------------------
		//Datenbankinformationen
		//-------------------------
        private string RemovePrimaryKey(string TableName, bool RebuildDB)
		{
			// Returns a T-SQL batch, without running it, that drops TableName's primary key
			// constraint. It starts from "ALTER TABLE [T]  DROP CONSTRAINT ", appends the name
			// found in sys.key_constraints, selects the statement and executes it dynamically. The
			// leading IF tests that the table has no column named PosNr.
			string Command = "IF (SELECT COUNT(*) " +
				"FROM sys.columns " +
				"INNER JOIN sys.objects On columns.object_id=objects.object_id " +
				"WHERE columns.name='PosNr' " +
				"AND objects.name=" + QuoteLiteral(TableName) + ")=0\n" +
				"DECLARE @SQL_STATEMENT AS nvarchar(max)=" + QuoteLiteral("ALTER TABLE " + QuoteIdentifier(TableName) 
				+ " " + " DROP CONSTRAINT ") + "\n" +
				"SELECT @SQL_STATEMENT=@SQL_STATEMENT + key_constraints.name " +
				"FROM sys.key_constraints " +
				"INNER JOIN sys.objects ON key_constraints.parent_object_id=objects.object_id\n" +
				"WHERE key_constraints.TYPE='PK' AND objects.name=" + QuoteLiteral(TableName) + "\n" +
				"SELECT @SQL_STATEMENT\n" +
				"EXEC (@SQL_STATEMENT)";
			// With RebuildDB the stored DBVersion is reset to 0, so CheckDataBase runs
			// UpdateSQLDatabase at the next check whenever the web service reports a version above
			// 0.
			if (RebuildDB)
				Command = Command + "\nUPDATE dbo.tOfflinePOSSettings SET SettingValue='0' WHERE OfflineSettingKey='DBVersion'";
			return Command;
		}
        #endregion
	}
}
