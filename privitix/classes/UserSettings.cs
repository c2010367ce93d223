/*
 * Reads and writes per-user workstation settings, which are kept as a name/value table in an XML
 * file under the user's application data folder. Every read and write goes through FindRow while
 * holding one shared lock. FindRow reloads the whole file whenever its last-write time differs
 * from the cached one, so a change made by another writer appears on the next access. Typed
 * properties wrap Setting with defaults and parse comma-separated lists. Setters go through
 * SetSetting, which updates the row, rewrites the whole file and records the new write time so the
 * process does not reread its own write.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace privitix.classes
{
    /// <summary>
    /// Die Einstellungen dieses Arbeitsplatzes aus %APPDATA%\SYNOVIA\KASSA\user.config, die
    /// DatabaseSetup beim ersten Start schreibt: ein DataSet "PriviTixSettings" mit der Tabelle
    /// "Settings" (Spalten Name und Value).
    /// </summary>
    public static class UserSettings
    {
        #region Konstanten
        private const string APP_COMPANY = "SYNOVIA";
        private const string APP_SETTING_FOLDER = "KASSA";
        private const string USER_CONFIG = "user.config";
        private const string SETTINGS_TABLE = "Settings";
        #endregion

        #region Variablen
        /// <summary>
        /// Guards m_dssetting and m_filetime. Setting and SetSetting hold it across their call to
        /// FindRow, which takes no lock itself and must only run under it.
        /// </summary>
        private static readonly object m_lock = new object();
        /// <summary>
        /// Cached settings, null until the first FindRow call. A reload replaces the whole set, so
        /// a row obtained before a reload belongs to the old set.
        /// </summary>
        private static DataSet m_dssetting;
        /// <summary>
        /// UTC write time of the file when it was last read or written. MinValue stands for a
        /// missing file, which is also what FindRow computes for a missing file, so a file that
        /// stays missing is not reloaded on every access.
        /// </summary>
        private static DateTime m_filetime = DateTime.MinValue;
        #endregion

        #region Pfade
        /// <summary>
        /// Ordner der Kasse unter den Anwendungsdaten des Benutzers.
        /// </summary>
        public static string PriviTixAppPath
        {
            get
            {
                // The path is built with backslash concatenation, so it uses Windows separators.
                // The folder is not created here; only SetSetting creates it, just before writing.
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + APP_COMPANY + "\\" + APP_SETTING_FOLDER;
            }
        }

        public static string AppDataPath
        {
            get { return PriviTixAppPath; }
        }

        private static string UserConfigFile
        {
            get { return PriviTixAppPath + "\\" + USER_CONFIG; }
        }
        #endregion

        #region Werte aus der user.config
        public static string Connection
        {
            // There is no default, so without an entry the caller gets null rather than an empty
            // string.
            get { return Setting("Connection", null); }
        }

        public static string OfflineData
        {
            // The default keeps the %USERDATA% placeholder as text; nothing here expands it.
            get { return Setting("OfflineData", "%USERDATA%\\synovia\\kassa"); }
        }

        public static string Proxy
        {
            get { return Setting("Proxy", string.Empty); }
        }

        public static string ProxyUser
        {
            get { return Setting("ProxyUser", string.Empty); }
        }

        public static string ProxyPassword
        {
            get { return Setting("ProxyPassword", string.Empty); }
        }

        public static string ProxyDomainName
        {
            get { return Setting("ProxyDomainName", string.Empty); }
        }

        public static string WebServiceUrl
        {
            // Without an entry in the file, the value from the application's Properties.Settings
            // is used.
            get { return Setting("WebServiceUrl", Properties.Settings.Default.privitix_WSDataExchange_dataexchange); }
        }

        /// <summary>
        /// Adresse des Webportals; ohne eigenen Eintrag der Server des Webservice.
        /// </summary>
        public static string WebPortalUrl
        {
            get
            {
                string sDefault = string.Empty;
                Uri uri;
                if (Uri.TryCreate(WebServiceUrl, UriKind.Absolute, out uri))
                    sDefault = uri.GetLeftPart(UriPartial.Authority);
                return Setting("WebPortalUrl", sDefault);
            }
        }

        public static string DefaultPrinter
        {
            get { return Setting("DefaultPrinter", string.Empty); }
            set { SetSetting("DefaultPrinter", value); }
        }

        public static List<string> ProductionPrinters
        {
            // Example: a stored value of ",A,,B" yields [A, B], because empty pieces are dropped.
            // Pieces are not trimmed here, unlike in IntList, so " B" keeps its leading space.
            get { return Setting("ProductionPrinters", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList(); }
            // Stored comma-joined, so a printer name must not contain a comma if it is to read
            // back as one entry.
            set { SetSetting("ProductionPrinters", string.Join(",", value)); }
        }

        public static List<int> PointOfSales
        {
            get { return IntList("PointOfSales"); }
            // Each int is written with its default ToString and joined with commas; IntList reads
            // the same format back.
            set { SetSetting("PointOfSales", string.Join(",", value)); }
        }

        public static List<int> Areas
        {
            get { return IntList("Areas"); }
            set { SetSetting("Areas", string.Join(",", value)); }
        }

        public static List<int> AreaSortList
        {
            get { return IntList("AreaSortList"); }
            set { SetSetting("AreaSortList", string.Join(",", value)); }
        }
        #endregion

        #region Lesen und Schreiben
        /// <summary>
        /// Liefert den Wert zu Name aus der user.config, oder DefaultValue, wenn es keinen Eintrag
        /// mit Wert gibt.
        /// </summary>
        public static string Setting(string Name, string DefaultValue)
        {
            lock (m_lock)
            {
                DataRow row = FindRow(Name);
                // A row whose value is DBNull counts as absent. A row holding an empty string
                // returns that empty string, not the default.
                if (row == null || Convert.IsDBNull(row["Value"]))
                    return DefaultValue;
                return row["Value"].ToString();
            }
        }

        private static List<int> IntList(string Name)
        {
            // Example: "3, 7,,12" becomes [3, 7, 12]. Pieces are trimmed before parsing. A piece
            // that is not an integer makes Convert.ToInt32 throw, and the exception reaches the
            // caller of the property.
            return Setting(Name, string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToInt32(s.Trim())).ToList();
        }

        private static void SetSetting(string Name, string Value)
        {
            // The whole read-modify-write, including the file write, runs under the lock, so
            // concurrent setters never interleave their WriteXml calls.
            lock (m_lock)
            {
                // FindRow first reloads the file if it changed on disk, so the edit is applied to
                // the latest content before that content is written back.
                DataRow row = FindRow(Name);
                if (row == null)
                {
                    // m_dssetting cannot be null here, because the FindRow call above always
                    // initializes it.
                    row = m_dssetting.Tables[SETTINGS_TABLE].NewRow();
                    row["Name"] = Name;
                    m_dssetting.Tables[SETTINGS_TABLE].Rows.Add(row);
                }
                row["Value"] = Value;

                if (!Directory.Exists(PriviTixAppPath))
                    Directory.CreateDirectory(PriviTixAppPath);
                // Writes the complete DataSet and replaces the file; the DataSet name
                // PriviTixSettings becomes the XML root element.
                m_dssetting.WriteXml(UserConfigFile);
                // Storing the write time right after this write keeps the next FindRow from
                // treating it as an outside change and reloading.
                m_filetime = File.GetLastWriteTimeUtc(UserConfigFile);
            }
        }

        private static DataRow FindRow(string Name)
        {
            // Die Datei wird neu gelesen, sobald sie sich geändert hat (z.B. beim ersten Start, wenn
            // DatabaseSetup sie schreibt); fehlt sie, beginnt eine leere Tabelle.
            DateTime fileTime = File.Exists(UserConfigFile) ? File.GetLastWriteTimeUtc(UserConfigFile) : DateTime.MinValue;
            // Reloads on first use or whenever the timestamp differs in either direction. This
            // includes a deleted file: fileTime is then MinValue and an empty set replaces the
            // cache.
            if (m_dssetting == null || fileTime != m_filetime)
            {
                DataSet ds = new DataSet("PriviTixSettings");
                if (fileTime != DateTime.MinValue)
                {
                    using (FileStream stream = File.OpenRead(UserConfigFile))
                        ds.ReadXml(stream);
                }
                // A file that lacks the table or either column still produces a usable table, so
                // the lookup below and SetSetting can rely on Name and Value existing.
                if (!ds.Tables.Contains(SETTINGS_TABLE))
                    ds.Tables.Add(SETTINGS_TABLE);
                DataTable table = ds.Tables[SETTINGS_TABLE];
                if (!table.Columns.Contains("Name"))
                    table.Columns.Add("Name", typeof(string));
                if (!table.Columns.Contains("Value"))
                    table.Columns.Add("Value", typeof(string));
                m_dssetting = ds;
                m_filetime = fileTime;
            }
            // Linear scan with an exact, case-sensitive comparison, and the first matching row
            // wins when a name is duplicated. A DBNull Name turns into an empty string, so it
            // matches a lookup for an empty name.
            return m_dssetting.Tables[SETTINGS_TABLE].Rows.Cast<DataRow>().FirstOrDefault(r => r["Name"].ToString() == Name);
        }
        #endregion
    }
}
