/*
 * Talks to a remote service over HTTP form posts. Login stores the raw session reply, and the
 * getters, stocktaking calls, logout and uploads then send the unwrapped Session value with each
 * request. Every text request goes through UtfHttpPost, which also builds the shared proxy that
 * the multipart upload later reuses, so a posted request should come before Upload when a proxy is
 * configured. CreateExportFile writes sales rows from the local database into one
 * semicolon-separated journal file per day, and PostExportFiles zips, uploads and archives those
 * files, counting accepted uploads in FileExportCount. The stocktaking, export and timestamp calls
 * log and swallow their own exceptions, while login, logout, definitions and upload do not catch.
 */
using privitix.classes;
using privitix.classes.entity;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Serialization;
using privitix.Properties;

namespace privitix.classes
{
    internal class NectaWebInterface
    {
        #region Constants
        /// <summary>
        /// Exact reply that ResetStocktakingList requires; ResultSuccess is looser and accepts any
        /// reply that starts and ends with @.
        /// </summary>
        public const string SUCCESS_VALUE = "@OK@";
        private const string SESSION_URL = "/session";
        private const string INTERFACES_URL = "/interfaces";
        private const string FILE_URL = "/upload";
        /// <summary>
        /// Both folders are appended to the roaming application-data path plus a fixed subfolder,
        /// so the backup folder sits inside the export folder; PostExportFiles lists only top-level
        /// files, so archived files are not uploaded again.
        /// </summary>
        private const string EXPORT_FOLDER = "\\KASSA\\necta\\";
        private const string BACKUP_FOLDER = "\\KASSA\\necta\\backup\\";
        /// <summary>
        /// Template whose yyyyMMdd part is replaced by the row's day, giving one journal file per
        /// day.
        /// </summary>
        private const string FILE_NAME = "journal_yyyyMMdd.txt";
        /// <summary>
        /// Column names expected in the table returned by the day-close export query;
        /// CreateExportFile reads each row by these names.
        /// </summary>
        private const string DATE_COLUMNNAME = "Datum";
        private const string SALECATEGORY_COLUMNNAME = "ID_Soldcategory";
        private const string PLU_COLUMNNAME = "PLU";
        private const string PIECES_COLUMNNAME = "Pieces";
        private const string PRICE_COLUMNNAME = "Price";
        private const string TAX_COLUMNNAME = "Tax";
        private const string SALE_COLUMNNAME = "Umsatz";
        private const string SEPERATOR = ";";
        #endregion

        #region Proxy & webrequest helpers
        /// <summary>
        /// Built by InitNectaWebInterface during a text post; once set it stays, and UploadFileEx
        /// reuses it without building it itself.
        /// </summary>
        private WebProxy m_proxy;
        /// <summary>
        /// Shared field that each UtfHttpPost call overwrites before sending.
        /// </summary>
        private WebRequest webRequest;
        #endregion

        /// <summary>
        /// Counts uploads the server accepted in PostExportFiles; nothing in this class resets it,
        /// so it accumulates until a caller sets it.
        /// </summary>
        private int _fileExportCount;
        public int FileExportCount
        {
            get { return _fileExportCount; }
            set { _fileExportCount = value; }
        }

        #region ExportFormat
        /// <summary>
        /// Maps the local sold-category id to the code written in the journal: 0, 1, 10, 20, 30 and
        /// 40 pass through as their own digits, and any other id, for example 5, is written as 1.
        /// </summary>
        private string ExportSoldCategory(int iD_SoldCategory)
        {
            switch (iD_SoldCategory)
            {
                case 1: //BAR
                    return "1";

                case 0: //Normal
                    return "0";

                case 10: //Gratis
                    return "10";

                case 20: //SKontrol
                    return "20";

                case 30: //Personal
                    return "30";

                case 40: //Voucher
                    return "40";

                default:
                    return "1";
            }
        }
        #endregion

        #region Webservice implementation
        /// <summary>
        /// A proxy is created only when the configured proxy string is longer than seven
        /// characters, and then it always gets the configured user, password and domain; a shorter
        /// setting leaves m_proxy as it was.
        /// </summary>
        private void InitNectaWebInterface()
        {
            if (UserSettings.Proxy.Length > 7)
            {
                m_proxy = new WebProxy(UserSettings.Proxy);
                if (UserSettings.Proxy.Length >= 1)
                {
                    m_proxy.Credentials = new NetworkCredential(UserSettings.ProxyUser, UserSettings.ProxyPassword, UserSettings.ProxyDomainName);
                }
            }
        }

        /// <summary>
        /// Raw reply of the last Login, markers included; Session and HasValidSession both read it.
        /// </summary>
        private string m_session = "";

        /// <summary>
        /// authenticate user and aquire new session id
        /// </summary>
        /// <param name="client">client id</param>
        /// <param name="user">user id</param>
        /// <param name="passwordEncrypted">encrypted password</param>
        /// <param name="language">language id</param>
        public string Login(string client, string user, string passwordEncrypted, string language)
        {
            // Each value is URL-encoded separately so characters such as & or = in the password
            // cannot split the form body.
            string parameters = "action=" + HttpUtility.UrlEncode("login_ncdi") +
                "&client=" + HttpUtility.UrlEncode(client) +
                "&user=" + HttpUtility.UrlEncode(user) +
                "&pwd=" + HttpUtility.UrlEncode(passwordEncrypted) +
                "&lang=" + HttpUtility.UrlEncode(language);
            // Whatever the post returns is stored, including error text or an empty string, so
            // callers must check HasValidSession rather than the returned value alone.
            m_session = UtfHttpPost(GlobalVars.Setting.NectaUrl + SESSION_URL, UserSettings.Proxy, UserSettings.ProxyUser, UserSettings.ProxyPassword, parameters);

            return m_session;
        }

        /// <summary>
        /// current session id of authenticated user
        /// </summary>
        public string Session
        {
            get
            {
                // Null until a login has stored a non-empty reply.
                if (string.IsNullOrEmpty(m_session)) return null;
                // Strips the first and last character of the stored reply, so a reply of @abc@
                // yields abc; the reply needs at least two characters for this to work.
                return m_session.Substring(1, m_session.Length - 2);
            }
        }

        /// <summary>
        /// returns true if current session id is valid
        /// </summary>
        public bool HasValidSession()
        {
            // Validity is only the marker check on the stored reply; no server round trip is made.
            return ResultSuccess(m_session);
        }

        public bool ResultSuccess(string _result)
        {
            // True when the first character and the last character are both @. For an empty string
            // the first test fails and short-circuits, so the second IndexOf with start -1 is
            // never evaluated; a null argument throws.
            if (_result.IndexOf("@") == 0 && _result.IndexOf("@", _result.Length - 1) == _result.Length - 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// destroy current session id and returns session state of logoff
        /// </summary>
        public string Logout()
        {
            // Sends the unwrapped session; m_session is not cleared here, so HasValidSession keeps
            // its earlier result after logout.
            string parameters = "action=" + HttpUtility.UrlEncode("logout") +
                "&session=" + HttpUtility.UrlEncode(Session);
            return UtfHttpPost(GlobalVars.Setting.NectaUrl + SESSION_URL, UserSettings.Proxy, UserSettings.ProxyUser, UserSettings.ProxyPassword, parameters);
        }

        #region Generice interface
        #region Getter
        /// <summary>
        /// aquire definitions with item structure, tax rates and description table
        /// </summary>
        public NectaDefinitions GetDefinitions()
        {
            string parameters = "action=" + HttpUtility.UrlEncode("get_definitions") +
                "&session=" + HttpUtility.UrlEncode(Session);

            // The reply is deserialized as it is; if the post returned error text or an empty
            // string, Deserialize throws and, with no catch here, the exception reaches the
            // caller.
            XmlSerializer sr = new XmlSerializer(typeof(NectaDefinitions));
            string xml = UtfHttpPost(GlobalVars.Setting.NectaUrl + INTERFACES_URL, UserSettings.Proxy, UserSettings.ProxyUser, UserSettings.ProxyPassword, parameters);
            return (NectaDefinitions)sr.Deserialize(new StringReader(xml));
        }

        /// <summary>
        /// aquire the stocktake list of items from stockid
        /// </summary>
        /// <param name="StockId">stocktake id</param>
        /// <param name="StockClassification">stocktake classification id = rayon</param>
        public NectaStockList GetStockTakingList(string StockId, string StockClassification)
        {
            try
            {
                // The date sent is now minus DayCloseDelay minutes, so with a delay of 120 minutes
                // a call at 01:30 still reports the previous business day; mode is always 0.
                string parameters = "action=" + HttpUtility.UrlEncode("get_stocktaking_list") +
                                    "&session=" + HttpUtility.UrlEncode(Session) +
                                    "&stock=" + HttpUtility.UrlEncode(StockId) +
                                    "&date=" + HttpUtility.UrlEncode(DateTime.Now.AddMinutes(-GlobalVars.Setting.DayCloseDelay).ToString("yyyy-MM-dd")) +
                                    "&mode=" + HttpUtility.UrlEncode("0");
                // The classification parameter is left out entirely when empty, instead of being
                // sent blank.
                if (!string.IsNullOrEmpty(StockClassification))
                { parameters += "&classification=" + HttpUtility.UrlEncode(StockClassification); }

                XmlSerializer sr = new XmlSerializer(typeof(NectaStockList));
                string xml = UtfHttpPost(GlobalVars.Setting.NectaUrl + INTERFACES_URL, UserSettings.Proxy, UserSettings.ProxyUser, UserSettings.ProxyPassword, parameters);
                return (NectaStockList)sr.Deserialize(new StringReader(xml));
            }
            catch (Exception ex)
            {
                // Any failure, including a non-XML reply, is logged and turned into an empty list,
                // so an error and a stock with no items look the same to callers.
                Log.LogError(ex, "NectaWebInterface.SaveStocktaking", true);
                return new NectaStockList();
            }
        }
        /// <summary>
        /// aquire the stocktake list of correctable items from stockid
        /// </summary>
        /// <param name="StockId">stocktake id</param>
        public NectaStockCorrection GetStockTakingCorrection(string StockId)
        {
            try
            {
                // Same date rule as GetStockTakingList, but no mode or classification is sent.
                string parameters = "action=" + HttpUtility.UrlEncode("get_stocktaking_corr") +
                                    "&session=" + HttpUtility.UrlEncode(Session) +
                                    "&stock=" + HttpUtility.UrlEncode(StockId) +
                                    "&date=" + HttpUtility.UrlEncode(DateTime.Now.AddMinutes(-GlobalVars.Setting.DayCloseDelay).ToString("yyyy-MM-dd"));

                XmlSerializer sr = new XmlSerializer(typeof(NectaStockCorrection));
                string xml = UtfHttpPost(GlobalVars.Setting.NectaUrl + INTERFACES_URL, UserSettings.Proxy, UserSettings.ProxyUser, UserSettings.ProxyPassword, parameters);
                return (NectaStockCorrection)sr.Deserialize(new StringReader(xml));
            }
            catch (Exception ex)
            {
                // Errors are logged and replaced by an empty correction object.
                Log.LogError(ex, "NectaWebInterface.SaveStocktaking", true);
                return new NectaStockCorrection();
            }
        }
        /// <summary>
        /// save the stocktake list
        /// </summary>
        /// <param name="StockId">stocktake id</param>
        /// <param name="StockTakingXML">the stocktake list as an XML string</param>
        public void SaveStocktaking(string StockId, string StockTakingXML)
        {
            try
            {
                string parameters = "action=" + HttpUtility.UrlEncode("save_stocktaking_list") +
                                    "&session=" + HttpUtility.UrlEncode(Session) +
                                    "&stock=" + HttpUtility.UrlEncode(StockId) +
                                    "&date=" + HttpUtility.UrlEncode(DateTime.Now.AddMinutes(-GlobalVars.Setting.DayCloseDelay).ToString("yyyy-MM-dd"));
                // The XML is URL-encoded into the form body, so its angle brackets and ampersands
                // survive the form encoding.
                parameters += "&xml=" + HttpUtility.UrlEncode(StockTakingXML);

                // The reply is discarded, so the caller cannot see whether the save was accepted;
                // only exceptions are logged.
                UtfHttpPost(GlobalVars.Setting.NectaUrl + INTERFACES_URL, UserSettings.Proxy, UserSettings.ProxyUser, UserSettings.ProxyPassword, parameters);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "NectaWebInterface.SaveStocktaking", true);
            }
        }

        /// <summary>
        /// reset the stocktake list
        /// </summary>
        /// <param name="StockId">stocktake id</param>
        public bool ResetStocktakingList(string StockId)
        {
            try
            {
                string parameters = "action=" + HttpUtility.UrlEncode("reset_stocktaking_list") +
                                    "&session=" + HttpUtility.UrlEncode(Session) +
                                    "&stock=" + HttpUtility.UrlEncode(StockId) +
                                    "&date=" + HttpUtility.UrlEncode(DateTime.Now.AddMinutes(-GlobalVars.Setting.DayCloseDelay).ToString("yyyy-MM-dd"));

                string res = UtfHttpPost(GlobalVars.Setting.NectaUrl + INTERFACES_URL, UserSettings.Proxy, UserSettings.ProxyUser, UserSettings.ProxyPassword, parameters);
                // Only the exact reply @OK@ counts; error text from UtfHttpPost or any other
                // @-wrapped reply returns false.
                return res == SUCCESS_VALUE;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "NectaWebInterface.ResetStocktakingList", true);
                return false;
            }
        }

        /// <summary>
        /// creates one export file per day, with serial data from the beginning of balance.
        /// </summary>
        public void CreateExportFile()
        {
            try
            {
                string exportFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA" + EXPORT_FOLDER;
                string backupFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA" + BACKUP_FOLDER;
                string exportFileName = FILE_NAME;
                string fileDateValue = "";
                string line = "";

                #region create dirs
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(exportFolder);
                Directory.CreateDirectory(backupFolder);
                #endregion

                // Rows come from the local database's day-close export query; an empty table
                // writes nothing.
                DataTable dtExport = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.NectadayCloseExport(), DataBase.DatabaseType.LocaleDatabase);
                if (dtExport.Rows.Count > 0)
                {
                    StreamWriter writer = null;
                    foreach (DataRow row in dtExport.Rows)
                    {
                        // A new file is opened whenever the row's day differs from the previous
                        // row's, so rows are expected grouped by date; if a day reappears later,
                        // its file is reopened and appended to.
                        if (writer == null || fileDateValue != Convert.ToDateTime(row[DATE_COLUMNNAME]).ToString("yyyyMMdd"))
                        {
                            // Close the previous day's file before switching, so its buffered
                            // lines are flushed.
                            if (writer != null) writer.Close();

                            fileDateValue = Convert.ToDateTime(row[DATE_COLUMNNAME]).ToString("yyyyMMdd");
                            exportFileName = FILE_NAME.Replace("yyyyMMdd", fileDateValue);

                            // Append mode means a second run for the same day adds lines to the
                            // existing file rather than replacing it.
                            writer = new StreamWriter(exportFolder + exportFileName, true);
                        }

                        // Line layout: day;cashier id;category code;PLU;pieces;Umsatz;price;tax.
                        line = Convert.ToDateTime(row[DATE_COLUMNNAME]).ToString("yyyyMMdd");
                        line += SEPERATOR + GlobalVars.Setting.NectaCashierId;
                        line += SEPERATOR + ExportSoldCategory(Convert.ToInt32(row[SALECATEGORY_COLUMNNAME]));
                        line += SEPERATOR + row[PLU_COLUMNNAME];
                        // Pieces keep five decimals and the other amounts two, with any dot turned
                        // into a comma: 1.5 pieces becomes 1,50000 and a sale of 12.3 becomes
                        // 12,30. Under a culture that already uses a comma, the Replace changes
                        // nothing.
                        line += SEPERATOR + Convert.ToDecimal(row[PIECES_COLUMNNAME]).ToString("0.00000").Replace(".", ",");
                        line += SEPERATOR + Convert.ToDecimal(row[SALE_COLUMNNAME]).ToString("0.00").Replace(".", ",");
                        line += SEPERATOR + Convert.ToDecimal(row[PRICE_COLUMNNAME]).ToString("0.00").Replace(".", ",");
                        line += SEPERATOR + Convert.ToDecimal(row[TAX_COLUMNNAME]).ToString("0.00").Replace(".", ",");

                        writer.WriteLine(line);
                    }

                    if (writer != null)
                    {
                        writer.Close();
                        writer.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one in the middle of the row loop, is logged and
                // swallowed.
                Log.LogError(ex, "NectaWebInterface.CreateExportFIle", true);
            }
        }


        /// <summary>
        /// returns true if a export file exists
        /// </summary>
        public bool ExportFileExists
        {
            get
            {
                string exportFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA" + EXPORT_FOLDER;
                // Directory.GetFiles throws if the folder does not exist, so this relies on
                // CreateExportFile having created it; only top-level files count, so archived
                // files in the backup subfolder do not make this true.
                return Directory.GetFiles(exportFolder).Length != 0;
            }
        }


        /// <summary>
        /// post all local files (files in SYNOVIA\KASSA\necta) to necta host and move them in archivDir (SYNOVIA\KASSA\necta\backup).
        /// </summary>
        public void PostExportFiles()
        {
            try
            {
                string exportFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA" + EXPORT_FOLDER;
                string backupFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA" + BACKUP_FOLDER;

                DirectoryInfo dir = new DirectoryInfo(exportFolder);
                foreach (FileInfo file in dir.GetFiles())
                {
                    // The zip is written next to the journal with the extension swapped, then
                    // sent, and deleted straight after whether or not the upload succeeded.
                    string zipFile = file.FullName.Replace(file.Extension, ".zip");
                    Utils.DoZipFile(file.FullName, zipFile);
                    // Upload reuses m_proxy, which only exists after an earlier text post built
                    // it.
                    string res = Upload(Session, zipFile);
                    File.Delete(zipFile);

                    // A file whose upload is not accepted stays in the export folder and is sent
                    // again on the next call.
                    if (ResultSuccess(res))
                    {
                        _fileExportCount++;
                        // A time-of-day suffix keeps repeated archives of the same day's file
                        // apart: journal_X.txt sent at 14:05:09 becomes journal_X_140509.txt in
                        // the backup folder.
                        string newFileName = file.Name.Replace(file.Extension, "_" + DateTime.Now.ToString("HHmmss") + ".txt");
                        File.Move(file.FullName, backupFolder + newFileName);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, so the remaining files wait for the next call.
                Log.LogError(ex, "NectaWebInterface.PostExportFiles", true);
            }
        }

        /// <summary>
        /// returns datetime of last banking
        /// </summary>
        public DateTime GetLastCashImportTimestamp()
        {
            try
            {
                string parameters = "action=" + HttpUtility.UrlEncode("get_last_cash_import_timestamp") +
                    "&session=" + HttpUtility.UrlEncode(Session);
                // The reply is parsed with the current culture; error text or an empty reply makes
                // Parse throw, and the catch below turns that into DateTime.MinValue.
                return DateTime.Parse(UtfHttpPost(GlobalVars.Setting.NectaUrl + INTERFACES_URL, UserSettings.Proxy, UserSettings.ProxyUser, UserSettings.ProxyPassword, parameters));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "NectaWebInterface.GetLastCashImportTimestamp", true);
                return DateTime.MinValue;
            }
        }
        #endregion
        #endregion

        #region Webservice implementation

        #region HttpPOST
        #region UTF-8 character set
        /// <summary>
        /// handle http post engine
        /// </summary>
        /// <param name="uri">url param</param>
        /// <param name="proxyServer">proxy server with port</param>
        /// <param name="proxyUser">proxy server user</param>
        /// <param name="proxyPassword">proxy server password</param>
        /// <param name="parameters">key value pairs as param like "key=value&key2=value2"</param>
        private string UtfHttpPost(string uri, string proxyServer, string proxyUser, string proxyPassword, string parameters)
        {
            // Stays empty if reading the response fails, and that empty string is what callers
            // receive then.
            string retVal = "";
            // The proxy is rebuilt from UserSettings on every post, before the request is created.
            InitNectaWebInterface();
            // Create a new HttpWebRequest object.
            webRequest = WebRequest.Create(uri);
            // The timeout setting is parsed as milliseconds on each call; a non-numeric setting
            // throws here, outside any catch.
            webRequest.Timeout = Int32.Parse(Properties.Settings.Default.HttpTimeout);
            if (m_proxy != null)
            {
                webRequest.Proxy = m_proxy;
            }

            // Set the ContentType property of the WebRequest.
            webRequest.ContentType = "application/x-www-form-urlencoded";
            // Set the method
            webRequest.Method = "POST";

            // Convert the POST data to a byte array.
            byte[] bytes = Encoding.UTF8.GetBytes(parameters);

            // Declared outside the try so the finally block can close it.
            Stream os = null;
            try
            {
                // Set the ContentLength property of the WebRequest.
                webRequest.ContentLength = bytes.Length;
                // Get the request stream
                os = webRequest.GetRequestStream();
                // Write the data
                os.Write(bytes, 0, bytes.Length);
            }
            catch (WebException ex)
            {
                // A send failure returns this descriptive text instead of throwing; it does not
                // start with @, so it fails ResultSuccess, but Login and GetDefinitions receive it
                // as if it were a reply.
                return "HttpPost: Request error: " + ex.Message;
            }
            finally
            {
                // Closing the request stream completes the body before GetResponse is called.
                if (os != null)
                {
                    os.Close();
                }
            }

            // Code page 65001 is UTF-8, so the reply is decoded as UTF-8; Trim removes surrounding
            // whitespace so the marker checks see @ at both ends.
            try
            {
                // Send POST to server, gather response
                retVal = new StreamReader(webRequest.GetResponse().GetResponseStream(), Encoding.GetEncoding(65001)).ReadToEnd().Trim();
            }
            catch (WebException ex)
            {
                // Response failures, including HTTP error statuses, are only traced, and the empty
                // retVal is returned.
                Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + ": HttpPost: Response error: " + ex.Message);
            }
            catch (IOException)
            {
            }

            // return answer from server
            return retVal;
        }
        #endregion
        #endregion

        #region Multi-Part POST
        /// <summary>
        /// Uploads a file via HTTP-POST
        /// </summary>
        /// <param name="session">session id</param>
        /// <param name="file">Full path of file to upload</param>
        public string Upload(string session, string file)
        {
            // Values are URL-encoded here because UploadFileEx pastes them into the query string
            // as they are.
            NameValueCollection qscoll = new NameValueCollection();
            qscoll.Add("sessionId", HttpUtility.UrlEncode(session));
            qscoll.Add("businessLogic", HttpUtility.UrlEncode("0"));
            // A new cookie container per call means no cookies carry over between uploads; the zip
            // travels in the form field uploadFormElement.
            return UploadFileEx(file, GlobalVars.Setting.NectaUrl + FILE_URL, UserSettings.Proxy, UserSettings.ProxyUser, UserSettings.ProxyPassword, "uploadFormElement", "application/x-zip-compressed", qscoll, new CookieContainer());
        }

        /// <summary>
        /// Uploads a file via HTTP-POST
        /// </summary>
        /// <param name="uploadfile">Full path of file to upload</param>
        /// <param name="url">URL to Web service</param>
        /// <param name="proxyServer">proxy server</param>
        /// <param name="proxyUser">proxy server user</param>
        /// <param name="proxyPassword">proxy server password</param>
        /// <param name="fileFormName">filename Formname</param>
        /// <param name="contenttype">file contenttype</param>
        /// <param name="querystring">querystring collection</param>
        /// <param name="cookies">cookiecollection</param>
        private string UploadFileEx(string uploadfile, string url, string proxyServer, string proxyUser, string proxyPassword, string fileFormName, string contenttype, NameValueCollection querystring, CookieContainer cookies)
        {
            // Empty form name or content type fall back to generic defaults.
            if (string.IsNullOrEmpty(fileFormName))
                fileFormName = "file";
            if (string.IsNullOrEmpty(contenttype))
                contenttype = "application/octet-stream";


            // Builds ?key=value&key2=value2& with a trailing ampersand, so the session travels in
            // the URL, not in the multipart body.
            string postdata = "?";
            if (querystring != null)
            {
                foreach (string key in querystring.Keys)
                {
                    postdata += key + "=" + querystring.Get(key) + "&";
                }
            }
            Uri uri = new Uri(url + postdata);
            // The boundary is made from the current tick count in hex, for example ticks 255 give
            // ----------ff; it must not occur inside the file bytes.
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(uri);
            // The proxy is applied only when a proxy setting exists and an earlier UtfHttpPost has
            // built m_proxy; this method does not build it.
            if (proxyServer.Length > 0)
            {
                if (m_proxy != null)
                {
                    webrequest.Proxy = m_proxy;
                }
            }
            webrequest.CookieContainer = cookies;
            webrequest.ContentType = "multipart/form-data; boundary=" + boundary;
            webrequest.Method = "POST";


            // Build up the post message header
            StringBuilder sb = new StringBuilder();
            // Part header: boundary line, Content-Disposition with the form field and bare file
            // name, Content-Type, then a blank line before the file bytes.
            sb.Append("--");
            sb.Append(boundary);
            sb.Append("\r\n");
            sb.Append("Content-Disposition: form-data; name=\"");
            sb.Append(fileFormName);
            sb.Append("\"; filename=\"");
            sb.Append(Path.GetFileName(uploadfile));
            sb.Append("\"");
            sb.Append("\r\n");
            sb.Append("Content-Type: ");
            sb.Append(contenttype);
            sb.Append("\r\n");
            sb.Append("\r\n");

            string postHeader = sb.ToString();
            byte[] postHeaderBytes = Encoding.UTF8.GetBytes(postHeader);

            // Build the trailing boundary string as a byte array
            // ensuring the boundary appears on a line by itself
            byte[] boundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");


            FileStream fileStream = new FileStream(uploadfile,
            FileMode.Open, FileAccess.Read);
            // ContentLength must equal exactly the bytes written below, header plus file plus
            // trailer; the header is counted after UTF-8 encoding, so a non-ASCII file name still
            // adds up.
            long length = postHeaderBytes.Length + fileStream.Length +
            boundaryBytes.Length;
            webrequest.ContentLength = length;

            Stream requestStream = webrequest.GetRequestStream();

            // Write out our post header
            requestStream.Write(postHeaderBytes, 0, postHeaderBytes.Length);

            // Write out the file contents
            byte[] buffer = new Byte[checked((uint)Math.Min(4096,
            (int)fileStream.Length))];
            // Copies the file in chunks of at most 4096 bytes; for an empty file the buffer has
            // length 0, Read returns 0 at once, and only header and trailer are sent.
            int bytesRead = 0;
            while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                requestStream.Write(buffer, 0, bytesRead);

            // Write out the trailing boundary
            requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);

            // Closed only after the whole body, trailer included, has been written.
            fileStream.Close();

            // The reply text is returned unchecked, and PostExportFiles decides success through
            // ResultSuccess; unlike UtfHttpPost, network errors here throw to the caller.
            WebResponse response = webrequest.GetResponse();
            Stream s = response.GetResponseStream();
            StreamReader sr = new StreamReader(s);

            return sr.ReadToEnd();
        }
        #endregion
        #endregion

        #endregion
    }
}
