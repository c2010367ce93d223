/*
 * Reads and writes per-computer point-of-sale settings kept as key/value rows in
 * tOfflinePOSSettings, and exposes them as typed, lazily cached properties. GetSettingFromDatabase
 * serves the current computer from a dictionary that LoadPrivateSettings fills on first use; other
 * lookups, and keys missing from that dictionary, query the table for the computer's own row or a
 * shared row whose ComputerName is '-'. Keys listed in ValuesToEncrypt are decrypted on the way
 * out and encrypted by UpdateSettingInDatabase on the way in. Each property reads its key once,
 * turns the text into a value or a default, and keeps it in a backing field for the rest of the
 * object's life. All queries run on GlobalVars.DataBase.WBVSQLConnection, which these commands
 * never open, so it must already be open.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace privitix.classes
{
    public partial class Settings
    {

        #region private vars

        /// <summary>
        /// The %USERDATA% placeholder in the configured path is replaced with the current user's
        /// Documents folder (SpecialFolder.Personal) once, when the object is created.
        /// </summary>
        private string m_databasepath = UserSettings.OfflineData.Replace("%USERDATA%", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
        private string m_databasefilename = "offline20.mdb";
        private string m_centraldatabasefilename = "transfer_be30.mdb";

        private ControlSettings m_controlsettings = new ControlSettings();

        private DateTime m_lastSuccessfullLogin = DateTime.MinValue;

        private Dictionary<int, string> m_printerChangePaymentList = new Dictionary<int, string>();
        private Dictionary<int, int> m_PaymentPosNrRedirectList = new Dictionary<int, int>();

        private double[] m_layoutworkspace = new double[3];
        private int[] m_layoutworkspacesale = new int[4];
        private int[] m_layoutorderworkspace = new int[3];
        private int[] m_sellcolumnwitdths = new int[3];
        private byte[] m_signaturekeybytes = new byte[0];

        #endregion

        /// <summary>
        /// There is nothing to set up here: the field initializers supply the starting state, and
        /// each setting is read only on the first access to its property.
        /// </summary>
        public Settings()
        {
        }

        #region private_functions

        /// <summary>
        /// Returns the setting's text, or an empty string when the key has no row or anything
        /// fails, so callers can test Length without a null check. Listed keys come back decrypted.
        /// The current computer is answered from PrivateSettings; any other computer, and any key
        /// missing from that dictionary, goes to the table.
        /// </summary>
        public string GetSettingFromDatabase(string SettingKey, string SComputerName = null)
        {
            string rtn = string.Empty;
            try
            {
                // The cache is filled on the first lookup of any key, so it can only be used after
                // this call.
                if (PrivateSettings == null)
                    LoadPrivateSettings();

                if (SComputerName == null)
                    SComputerName = ComputerName;

                // This shortcut applies only when the lookup is for this machine. A key missing
                // from the cache, such as one stored only under '-', still falls through to the
                // query below.
                if (SComputerName == ComputerName && PrivateSettings.TryGetValue(SettingKey, out string pval) && pval != null)
                    return pval;

                // The query also matches rows stored under '-', so a value shared by all computers
                // is found when the computer has no row of its own.
                SqlCommand command = new SqlCommand("SELECT SettingValue FROM tOfflinePOSSettings WHERE OfflineSettingKey=@key AND (ComputerName=@computer OR ComputerName='-')", GlobalVars.DataBase.WBVSQLConnection);
                command.Parameters.AddWithValue("@key", SettingKey ?? string.Empty);
                command.Parameters.AddWithValue("@computer", SComputerName ?? string.Empty);
                SqlDataReader Sqlreader = command.ExecuteReader();

                // If both a computer row and a '-' row match, the loop keeps the value of the last
                // row read, because the query sets no order.
                while (Sqlreader.Read())
                {
                    rtn = Sqlreader["SettingValue"].ToString();
                }

                Sqlreader.Close();

                // If decryption throws, the empty catch leaves rtn as the stored text, so the raw
                // value is returned.
                if (ValuesToEncrypt.Contains(SettingKey))
                {
                    try
                    {
                        rtn = UtilCrypt.Decrypt(rtn, ENCRYPT_PASSPHRASE);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception)
            {
                // Connection, query or reader failures all end here, and the caller receives an
                // empty string, exactly as for a missing key.
                rtn = string.Empty;
            }

            return rtn;
        }
        /// <summary>
        /// Fills PrivateSettings with every row stored under this computer's name, decrypting
        /// listed keys, so most lookups need no further query. Errors are logged and not rethrown.
        /// </summary>
        private void LoadPrivateSettings()
        {
            try
            {
                // The dictionary is assigned before the query runs. A failed load therefore leaves
                // it empty but non-null, so GetSettingFromDatabase does not reload it and falls
                // back to a query per key.
                PrivateSettings = new Dictionary<string, string>();
                // Only rows stored under this exact computer name are loaded. Shared '-' rows are
                // left out and are reached through the per-key query.
                SqlCommand command = new SqlCommand("SELECT OfflineSettingKey,SettingValue FROM tOfflinePOSSettings WHERE ComputerName=@computer", GlobalVars.DataBase.WBVSQLConnection);
                command.Parameters.AddWithValue("@computer", ComputerName ?? string.Empty);

                SqlDataReader Sqlreader = command.ExecuteReader();

                while (Sqlreader.Read())
                {
                    var key = Sqlreader["OfflineSettingKey"].ToString();
                    var val = Sqlreader["SettingValue"].ToString();

                    // Values are stored in the dictionary already decrypted, which is why the
                    // cached path in GetSettingFromDatabase returns them without decrypting again.
                    if (ValuesToEncrypt.Contains(key))
                    {
                        try
                        {
                            val = UtilCrypt.Decrypt(val, ENCRYPT_PASSPHRASE);
                        }
                        catch
                        {
                        }
                    }

                    // Add throws if a key appears twice for this computer. The catch then logs the
                    // error, and the dictionary keeps only the rows read before the duplicate.
                    PrivateSettings.Add(key, val);
                }
                Sqlreader.Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Settings.LoadPrivateSettings", true);
            }
        }
        /// <summary>
        /// Writes a value for a key under the given computer, or under this machine when none is
        /// given. An existing row is updated and a missing one is inserted. PrivateSettings and the
        /// cached property fields are not touched, so values already read in this process stay as
        /// they were.
        /// </summary>
        public void UpdateSettingInDatabase(string SettingKey, string SettingValue, string SComputerName = null)
        {

            if (SComputerName == null)
                SComputerName = ComputerName;

            string strSQL = "SELECT Count(*) AS C FROM tOfflinePOSSettings WHERE OfflineSettingKey=@key AND (ComputerName=@computer OR ComputerName='-')";
            try
            {

                // Listed keys are encrypted before they are written, so GetSettingFromDatabase can
                // decrypt them when they are read. If encryption throws, the empty catch lets the
                // plain text be stored.
                if (ValuesToEncrypt.Contains(SettingKey))
                {
                    try
                    {
                        SettingValue = UtilCrypt.Encrypt(SettingValue, ENCRYPT_PASSPHRASE);
                    }
                    catch
                    {
                    }
                }


                SqlCommand command = new SqlCommand(strSQL, GlobalVars.DataBase.WBVSQLConnection);
                command.Parameters.AddWithValue("@key", SettingKey ?? string.Empty);
                command.Parameters.AddWithValue("@computer", SComputerName ?? string.Empty);
                command.Parameters.AddWithValue("@value", SettingValue ?? string.Empty);
                // The count uses the same match as the read, computer name or '-', to choose
                // between UPDATE and INSERT. The extra @value parameter lets one command object
                // serve both statements.
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                {
                    // Every matching row is updated, the shared '-' row included. A setting stored
                    // only as shared is therefore changed for all computers, and no
                    // computer-specific row is created.
                    strSQL = "UPDATE tOfflinePOSSettings SET SettingValue=@value WHERE OfflineSettingKey=@key AND (ComputerName=@computer OR ComputerName='-')";
                    command.CommandText = strSQL;
                    command.ExecuteNonQuery();
                    command.Dispose();
                }
                else
                {
                    // The new row is stored under the computer name, never under '-', so it
                    // applies only to that computer.
                    strSQL = "INSERT INTO tOfflinePOSSettings (OfflineSettingKey,SettingValue,ComputerName) SELECT @key,@value,@computer";
                    command.CommandText = strSQL;
                    command.ExecuteNonQuery();
                    command.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any database error is swallowed, and the caller gets no sign that the write
                // failed.
                ex.Message.ToString();
            }

        }

        /// <summary>
        /// Keys whose stored values are encrypted. Both the read path and the write path check this
        /// list with List.Contains, which compares case-sensitively, so a key must be spelled
        /// exactly as written here to be encrypted or decrypted.
        /// </summary>
        public static List<string> ValuesToEncrypt = new List<string>()
        {
            "CTRL:ERechnung-WSPW",
            "CTRL:FON-Password",
            "NectaPassword",
            "EinkaufsberaterAuth",
            "PaymentPassword",
            "PaymentPassword2",
            "ApplInsightInstrumentationKey",
            "SmtpPassword",
            "CTRL:CloudBedClientSecret",
            "CTRL:CloudBedRefreshToken",
            "CTRL:CloudBedApiKey"

        };
        #endregion


        /// <summary>
        /// The values are byte-sized. 20 and 21 are not assigned, and unknown stands apart at 100.
        /// </summary>
        public enum CardTypes : byte
        {
            file = 0,
            com = 1,
            mifare = 2,
            gantner = 3,
            asco = 4,
            legic = 5,
            manual = 6,
            quick = 7,
            braincon = 8,
            mifaresection = 9,
            omnikey = 10,
            kaufmann = 11,
            interflex = 12,
            diva = 13,
            barcodescanner = 14,
            mprotocol = 15,
            gatwriter = 16,
            kt2 = 17,
            nfc = 18,
            quickinformacr = 19,
            eps42 = 22,
            unknown = 100
        }
        public enum EmailInvoiceType
        {
            JustPrint = 0,
            JustMail = 1,
            MailAndPrint = 2,
            // Mail not used: the same value as JustPrint
            NotUsed = 0
        }
        public enum PaymentModes
        {
            Quick = 0,
            Retourgeld = 1
        }

        #region FiskalTrust

        /// <summary>
        /// This getter sets the pattern that most properties below follow. A nullable or null
        /// backing field means the setting has not been read yet. The first get reads the setting,
        /// converts it, and stores the result, and every later get returns the stored value without
        /// touching the database again.
        /// </summary>
        public bool FiskalTrustRestart
        {
            get
            {
                if (!m_ft_Restart.HasValue)
                {
                    string sval = GetSettingFromDatabase("FT_Restart");

                    // Only the text "true", in any letter case, gives true. Empty text, "1", "yes"
                    // or anything else gives false.
                    if (sval.Length > 0 && sval.ToLower() == "true")
                    {
                        m_ft_Restart = true;
                    }
                    else
                    {
                        m_ft_Restart = false;
                    }
                }

                return m_ft_Restart.Value;
            }
        }

        /// <summary>
        /// Unlike the other flags, this one is true when nothing is stored. Only a stored value
        /// other than "true" turns it off.
        /// </summary>
        public bool FiskalTrustPrintBold
        {
            get
            {
                if (!m_ft_PrintBold.HasValue)
                {
                    string sval = GetSettingFromDatabase("FT_PrintBold");

                    if (string.IsNullOrEmpty(sval) || sval.ToLower() == "true")
                    {
                        m_ft_PrintBold = true;
                    }
                    else
                    {
                        m_ft_PrintBold = false;
                    }
                }

                return m_ft_PrintBold.Value;
            }
        }

        #endregion

        #region Tax and FON

        /// <summary>
        /// The flag is true only when the stored text is "true" in any case, and false otherwise.
        /// </summary>
        public bool ZeroBillOnDayClose
        {
            get
            {
                if (!m_zeroBillOnDayClose.HasValue)
                {
                    string sval = GetSettingFromDatabase("ZeroBillOnDayClose");

                    if (sval.Length > 0 && sval.ToLower() == "true")
                    {
                        m_zeroBillOnDayClose = true;
                    }
                    else
                    {
                        m_zeroBillOnDayClose = false;
                    }
                }

                return m_zeroBillOnDayClose.Value;
            }
        }

        /// <summary>
        /// The backing field may already have been set by AutoCheckMonthlyZeroBill. In that case
        /// the stored value for this key is never read.
        /// </summary>
        public bool AutoCheckYearlyZeroBill
        {
            get
            {
                if (!m_autoCheckYearlyZeroBill.HasValue)
                {
                    string sval = GetSettingFromDatabase("AutoCheckYearlyZeroBill");

                    if (sval.Length > 0 && sval.ToLower() == "true")
                    {
                        m_autoCheckYearlyZeroBill = true;
                    }
                    else
                    {
                        m_autoCheckYearlyZeroBill = false;
                    }
                }

                return m_autoCheckYearlyZeroBill.Value;
            }
        }

        /// <summary>
        /// The flag is true only when the stored text is "true" in any case, and false otherwise.
        /// </summary>
        public bool AutoCheckMonthlyZeroBill
        {
            get
            {
                if (!m_autoCheckMonthlyZeroBill.HasValue)
                {
                    string sval = GetSettingFromDatabase("AutoCheckMonthlyZeroBill");

                    if (sval.Length > 0 && sval.ToLower() == "true")
                    {
                        // Turning on the monthly check also caches the yearly check as on. If this
                        // getter runs first and returns true, AutoCheckYearlyZeroBill returns true
                        // even when its own setting is "false". If the yearly getter ran first,
                        // its cached value stays.
                        m_autoCheckMonthlyZeroBill = true;
                        m_autoCheckYearlyZeroBill = true;
                    }
                    else
                    {
                        m_autoCheckMonthlyZeroBill = false;
                    }
                }

                return m_autoCheckMonthlyZeroBill.Value;
            }
        }

        /// <summary>
        /// Returns the stored rate, or 20 when the value is empty. A comma is read as a dot and
        /// Convert.ToDecimal uses the invariant culture, so "20.5" and "20,5" both give 20.5
        /// whatever the machine's locale. Text it cannot parse throws out of the getter instead of
        /// falling back to the default.
        /// </summary>
        public decimal TaxDefaultRate
        {
            get
            {
                int DefVal = 20;
                if (!m_taxdefaultrate.HasValue)
                {
                    string sval = GetSettingFromDatabase("TaxDefaultRate");

                    if (sval.Length > 0)
                    {
                        m_taxdefaultrate = System.Convert.ToDecimal(sval.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        m_taxdefaultrate = DefVal;
                    }
                }

                return m_taxdefaultrate.Value;
            }
        }
        /// <summary>
        /// Parsed the same way as TaxDefaultRate, with 10 when nothing is stored. For example,
        /// "9,5" becomes "9.5" and gives 9.5. Text that cannot be parsed throws out of the getter
        /// and leaves the field unset, so the next get tries again.
        /// </summary>
        public decimal TaxReduced1Rate
        {
            get
            {
                int DefVal = 10;
                if (!m_taxreduced1rate.HasValue)
                {
                    string sval = GetSettingFromDatabase("TaxReduced1Rate");

                    if (sval.Length > 0)
                    {
                        m_taxreduced1rate = System.Convert.ToDecimal(sval.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        m_taxreduced1rate = DefVal;
                    }
                }

                return m_taxreduced1rate.Value;
            }
        }
        /// <summary>
        /// The same parsing as the other rates, with 13 when nothing is stored.
        /// </summary>
        public decimal TaxReduced2Rate
        {
            get
            {
                int DefVal = 13;
                if (!m_taxreduced2rate.HasValue)
                {
                    string sval = GetSettingFromDatabase("TaxReduced2Rate");

                    if (sval.Length > 0)
                    {
                        m_taxreduced2rate = System.Convert.ToDecimal(sval.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        m_taxreduced2rate = DefVal;
                    }
                }

                return m_taxreduced2rate.Value;
            }
        }

        #region FON
        /// <summary>
        /// Returns "-" when nothing usable is stored. FONCheck relies on that one-character marker
        /// to tell that no id is configured.
        /// </summary>
        public string FONTId
        {
            get
            {
                if (m_fon_Tid == null)
                {
                    string sval = GetSettingFromDatabase("CTRL:FON-Tid");

                    // A value must be at least two characters long to count. A single stored
                    // character is treated as missing and replaced by "-".
                    if (sval.Length > 1)
                    {
                        m_fon_Tid = sval;
                    }
                    else
                    {
                        m_fon_Tid = "-";
                    }
                }

                return m_fon_Tid;
            }
        }
        public string FONUserId
        {
            get
            {
                if (m_fon_UserId == null)
                {
                    string sval = GetSettingFromDatabase("CTRL:FON-Userid");

                    if (sval.Length > 1)
                    {
                        m_fon_UserId = sval;
                    }
                    else
                    {
                        m_fon_UserId = "-";
                    }
                }

                return m_fon_UserId;
            }
        }
        /// <summary>
        /// This key is in ValuesToEncrypt, so the text arrives already decrypted. As with the other
        /// FON strings, a stored value shorter than two characters is replaced by "-".
        /// </summary>
        public string FONPassword
        {
            get
            {
                if (m_fon_Password == null)
                {
                    string sval = GetSettingFromDatabase("CTRL:FON-Password");

                    if (sval.Length > 1)
                    {
                        m_fon_Password = sval;
                    }
                    else
                    {
                        m_fon_Password = "-";
                    }
                }

                return m_fon_Password;
            }
        }
        public string FONVatUid
        {
            get
            {
                if (m_fon_vatuid == null)
                {
                    string sval = GetSettingFromDatabase("CTRL:FON-VATUID");

                    if (sval.Length > 1)
                    {
                        m_fon_vatuid = sval;
                    }
                    else
                    {
                        m_fon_vatuid = "-";
                    }
                }

                return m_fon_vatuid;
            }
        }
        /// <summary>
        /// True only for the text "true" in any case.
        /// </summary>
        public bool FONTest
        {
            get
            {
                if (!m_fon_Test.HasValue)
                {
                    string sval = GetSettingFromDatabase("CTRL:FON-Test");

                    if (sval.Length > 0 && sval.ToLower() == "true")
                    {
                        m_fon_Test = true;
                    }
                    else
                    {
                        m_fon_Test = false;
                    }
                }

                return m_fon_Test.Value;
            }
        }
        /// <summary>
        /// True only when a real id of two or more characters is stored. The "-" fallback has
        /// length 1, so a missing id gives false.
        /// </summary>
        public bool FONCheck => FONTId.Length > 1;
        /// <summary>
        /// Adresse des FinanzOnline-Sessiondienstes; ohne Einstellung die öffentliche Adresse der
        /// Anwendungseinstellungen.
        /// </summary>
        public string FONSessionUrl
        {
            get
            {
                if (m_fon_SessionUrl == null)
                {
                    string sval = GetSettingFromDatabase("CTRL:FON-SessionUrl");

                    if (sval.Length > 1)
                    {
                        m_fon_SessionUrl = sval;
                    }
                    else
                    {
                        m_fon_SessionUrl = global::privitix.Properties.Settings.Default.privitix_FON_sessionService_sessionService;
                    }
                }

                return m_fon_SessionUrl;
            }
        }
        /// <summary>
        /// Adresse des FinanzOnline-Registrierkassendienstes (rkdb); ohne Einstellung die
        /// öffentliche Adresse der Anwendungseinstellungen.
        /// </summary>
        public string FONRkdbUrl
        {
            get
            {
                if (m_fon_RkdbUrl == null)
                {
                    string sval = GetSettingFromDatabase("CTRL:FON-RkdbUrl");

                    if (sval.Length > 1)
                    {
                        m_fon_RkdbUrl = sval;
                    }
                    else
                    {
                        m_fon_RkdbUrl = global::privitix.Properties.Settings.Default.privitix_FON_rksv_rkdbService;
                    }
                }

                return m_fon_RkdbUrl;
            }
        }
        #endregion

        #endregion

        #region API

        /// <summary>
        /// A missing setting, or one only one character long, becomes an empty string. Callers test
        /// for "" rather than null.
        /// </summary>
        public string InvoicePDFUrl
        {
            get
            {
                if (m_invoicePDFUrl == null)
                {
                    string sval = GetSettingFromDatabase("InvoicePDFUrl");

                    if (sval.Length > 1)
                    {
                        m_invoicePDFUrl = sval;
                    }
                    else
                    {
                        m_invoicePDFUrl = "";
                    }
                }

                return m_invoicePDFUrl;
            }
        }

        /// <summary>
        /// Falls back to InvoicePDFUrl, and so to an empty string when neither setting is stored.
        /// </summary>
        public string AppInvoicePDFUrl
        {
            get
            {
                if (m_appinvoicePDFUrl == null)
                {
                    string sval = GetSettingFromDatabase("AppInvoicePDFUrl");

                    if (sval.Length > 1)
                    {
                        m_appinvoicePDFUrl = sval;
                    }
                    else
                    {
                        m_appinvoicePDFUrl = InvoicePDFUrl;
                    }
                }

                return m_appinvoicePDFUrl;
            }
        }

        /// <summary>
        /// Like InvoicePDFUrl, anything shorter than two characters gives an empty string.
        /// </summary>
        public string BlobImageUrl
        {
            get
            {
                if (m_blobImageUrl == null)
                {
                    string sval = GetSettingFromDatabase("BlobImageUrl");

                    if (sval.Length > 1)
                    {
                        m_blobImageUrl = sval;
                    }
                    else
                    {
                        m_blobImageUrl = "";
                    }
                }

                return m_blobImageUrl;
            }
        }

        /// <summary>
        /// A value of two or more characters overrides the built-in default address.
        /// </summary>
        public string ApiUrl
        {
            get
            {
                if (m_apiUrl == null)
                {
                    string sval = GetSettingFromDatabase("ApiUrl");

                    if (sval.Length > 1)
                    {
                        m_apiUrl = sval;
                    }
                    else
                    {
                        m_apiUrl = "https://api.possoftware.example";
                    }
                }

                return m_apiUrl;
            }
        }

        /// <summary>
        /// No default is applied. A missing key caches an empty string, and because that is
        /// non-null the database is not asked again.
        /// </summary>
        public string ApiKey
        {
            get
            {
                if (m_apiKey == null)
                    m_apiKey = GetSettingFromDatabase("ApiKey");

                return m_apiKey;
            }
        }

        #region WebShop
        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any case and with surrounding spaces. Text it
        /// rejects leaves bRet false, so a malformed value turns the feature off instead of
        /// throwing.
        /// </summary>
        public bool GetWebShopRoute
        {
            get
            {
                if (!m_getWebShopRoute.HasValue)
                {
                    string sval = GetSettingFromDatabase("GetWebShopRoute");
                    if (string.IsNullOrEmpty(sval))
                    {
                        m_getWebShopRoute = false;
                    }
                    else
                    {
                        //Boolscher wert im string
                        bool bRet = false;
                        bool.TryParse(sval, out bRet);
                        m_getWebShopRoute = bRet;
                    }
                }

                return m_getWebShopRoute.Value;
            }
        }

        /// <summary>
        /// An empty setting gives 0, and text that int.TryParse rejects also gives 0, because the
        /// out value is 0 on failure.
        /// </summary>
        public int TargetStockIdForRoute
        {
            get
            {
                if (!m_targetStockIdForRoute.HasValue)
                {
                    string sval = GetSettingFromDatabase("TargetStockIdForRoute");

                    if (string.IsNullOrEmpty(sval))
                    {
                        m_targetStockIdForRoute = 0;
                    }
                    else
                    {
                        int iret = 0;
                        int.TryParse(sval, out iret);
                        m_targetStockIdForRoute = iret;
                    }
                }

                return m_targetStockIdForRoute.Value;
            }
        }

        /// <summary>
        /// The same lenient parse as GetWebShopRoute: anything bool.TryParse rejects gives false.
        /// </summary>
        public bool TransferTargetStockOnDayClose
        {
            get
            {
                if (!m_transferTargetStockOnDayClose.HasValue)
                {
                    string sval = GetSettingFromDatabase("TransferTargetStockOnDayClose");
                    if (string.IsNullOrEmpty(sval))
                    {
                        m_transferTargetStockOnDayClose = false;
                    }
                    else
                    {
                        //Boolscher wert im string
                        bool bRet = false;
                        bool.TryParse(sval, out bRet);
                        m_transferTargetStockOnDayClose = bRet;
                    }
                }

                return m_transferTargetStockOnDayClose.Value;
            }
        }

        /// <summary>
        /// Parsed like TargetStockIdForRoute, so an empty or non-numeric setting gives 0.
        /// </summary>
        public int SourceStockIdForRoute
        {
            get
            {
                if (!m_sourceStockIdForRoute.HasValue)
                {
                    string sval = GetSettingFromDatabase("SourceStockIdForRoute");

                    if (string.IsNullOrEmpty(sval))
                    {
                        m_sourceStockIdForRoute = 0;
                    }
                    else
                    {
                        int iret = 0;
                        int.TryParse(sval, out iret);
                        m_sourceStockIdForRoute = iret;
                    }
                }

                return m_sourceStockIdForRoute.Value;
            }
        }
        /// <summary>
        /// An empty setting gives 0.
        /// </summary>
        public int GetWebShopRouteIntervall
        {
            get
            {
                if (!m_getWebShopRouteIntervall.HasValue)
                {

                    string sval = GetSettingFromDatabase("GetWebShopRouteIntervall");
                    if (sval.Length > 0)
                    {
                        // Convert.ToInt32 throws on text that is not a number. The exception
                        // leaves the getter before the field is set, so the next get tries again.
                        m_getWebShopRouteIntervall = Convert.ToInt32(sval);
                    }
                    else
                    {
                        m_getWebShopRouteIntervall = 0;
                    }
                }

                return m_getWebShopRouteIntervall.Value;
            }
        }
        /// <summary>
        /// Returns the stored text unchanged, or an empty string when nothing is stored.
        /// </summary>
        public string WebShopPreLoadURL
        {
            get
            {
                if (m_webShopPreLoadURl == null)
                    m_webShopPreLoadURl = GetSettingFromDatabase("WebShopPreLoadURL");

                return m_webShopPreLoadURl;
            }
        }
        public string PrintWebShopProductionTo
        {
            get
            {
                // Commas are turned into semicolons, so both separators work. For example, "A,B;C"
                // becomes "A;B;C".
                if (m_printWebShopProductionTo == null)
                    m_printWebShopProductionTo = GetSettingFromDatabase("PrintWebShopProductionTo").Replace(",", ";");

                return m_printWebShopProductionTo;
            }
        }
        /// <summary>
        /// Built once from PrintWebShopProductionTo. The same list instance is returned on every
        /// call, so changes a caller makes to it are seen by every later caller.
        /// </summary>
        public List<string> PrintWebShopProductionToList
        {
            get
            {
                if (m_printWebShopProductionToList == null)
                {
                    m_printWebShopProductionToList = new List<string>();
                    // Split keeps empty parts, so an empty setting gives a list holding one empty
                    // string, and "A;;B" gives three entries.
                    foreach (string str in PrintWebShopProductionTo.Split(';'))
                    {
                        m_printWebShopProductionToList.Add(str);
                    }
                }
                return m_printWebShopProductionToList;
            }
        }
        #endregion

        #region Vouchers
        /// <summary>
        /// 8 when nothing is stored. Text that int.TryParse rejects gives 0, not 8.
        /// </summary>
        public int VoucherCodeLength
        {
            get
            {
                if (!m_voucherCodeLength.HasValue)
                {

                    string sval = GetSettingFromDatabase("CTRL:VoucherCodeLength");
                    if (string.IsNullOrEmpty(sval))
                    {
                        m_voucherCodeLength = 8;
                    }
                    else
                    {
                        int iret = 0;
                        int.TryParse(sval, out iret);
                        m_voucherCodeLength = iret;
                    }
                }

                return m_voucherCodeLength.Value;
            }
        }
        /// <summary>
        /// The stored setting is a PLU number. The result is the ID_BuffetMenue of the item found
        /// for it in the local database, or -1 when no setting is stored or no item matches.
        /// </summary>
        public int VoucherProductId
        {
            get
            {
                if (!m_voucherProductId.HasValue)
                {

                    string sval = GetSettingFromDatabase("CTRL:VoucherProductNr");
                    if (string.IsNullOrEmpty(sval))
                    {
                        m_voucherProductId = -1;
                    }
                    else
                    {
                        try
                        {
                            // Text that cannot be parsed leaves po at 0, so the lookup runs for
                            // PLU 0 and not for -1.
                            int po = -1;
                            int.TryParse(sval, out po);
                            m_voucherProductId = po;

                            string SQL = GlobalVars.SQLCommand.GetItemByPLU(po, true, POS, true);

                            System.Data.DataTable dt = GlobalVars.DataBase.ExecuteGetDataTable(SQL, DataBase.DatabaseType.LocaleDatabase);

                            if (dt.Rows.Count > 0)
                            {
                                // Only the first returned row is used.
                                m_voucherProductId = Convert.ToInt32(dt.Rows[0]["ID_BuffetMenue"]);
                            }
                            else
                            {
                                m_voucherProductId = -1;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The field is reset to null so the next get repeats the lookup, while
                            // this call returns -1.
                            m_voucherProductId = null;
                            Log.LogError(ex, "Settings.VoucherProductId", true);
                            return -1;
                        }
                    }
                }

                return m_voucherProductId.Value;
            }
        }
        /// <summary>
        /// Taken from the in-memory PaymentCategory table, not from the settings table. Sorting on
        /// isStandard DESC puts the category marked standard first when several are flagged
        /// IsVoucher.
        /// </summary>
        public int VoucherPaymentCategory
        {
            get
            {
                if (!m_voucherpaymentcategory.HasValue)
                {
                    var rows = GlobalVars.DataBase.Data.Tables["PaymentCategory"].Select("IsVoucher=1", "isStandard DESC");
                    if (rows.Length > 0)
                    {
                        m_voucherpaymentcategory = Convert.ToInt32(rows[0]["ID_ContactPaymentCategory"]); ;
                    }
                    else
                    {
                        // int.MinValue is cached when no voucher category exists, so callers
                        // compare against it and the table is not searched again.
                        m_voucherpaymentcategory = int.MinValue;
                    }
                }

                return m_voucherpaymentcategory.Value;
            }
        }

        /// <summary>
        /// The flag is true only for the text "true" in any case.
        /// </summary>
        public bool VoucherAdmin
        {
            get
            {
                if (!m_voucherAdmin.HasValue)
                {

                    // ToLower is safe here because GetSettingFromDatabase returns an empty string
                    // rather than null.
                    string sval = GetSettingFromDatabase("CTRL:VoucherAdmin").ToLower();
                    if (string.IsNullOrEmpty(sval))
                    {
                        m_voucherAdmin = false;
                    }
                    else
                    {
                        m_voucherAdmin = sval == "true";
                    }
                }

                return m_voucherAdmin.Value;
            }
        }

        /// <summary>
        /// The same rule as VoucherAdmin: only "true" in any case gives true.
        /// </summary>
        public bool CreateVoucher
        {
            get
            {
                if (!m_createVoucher.HasValue)
                {

                    string sval = GetSettingFromDatabase("CreateVoucher").ToLower();
                    if (string.IsNullOrEmpty(sval))
                    {
                        m_createVoucher = false;
                    }
                    else
                    {
                        m_createVoucher = sval == "true";
                    }
                }

                return m_createVoucher.Value;
            }
        }

        /// <summary>
        /// The stored text as it is, or an empty string.
        /// </summary>
        public string VoucherPrintFormat
        {
            get
            {
                if (m_voucherPrintFormat == null)
                    m_voucherPrintFormat = GetSettingFromDatabase("VoucherPrintFormat");

                return m_voucherPrintFormat;
            }
        }

        /// <summary>
        /// Only "true" in any case enables this.
        /// </summary>
        public bool RebateByCode
        {
            get
            {
                if (!m_rebateByCode.HasValue)
                {
                    string sval = GetSettingFromDatabase("RebateByCode").ToLower();
                    if (string.IsNullOrEmpty(sval))
                    {
                        m_rebateByCode = false;
                    }
                    else
                    {
                        m_rebateByCode = sval == "true";
                    }
                }

                return m_rebateByCode.Value;
            }
        }
        #endregion

        #region Training Mode
        /// <summary>
        /// Parsed with the exact pattern "dd.MM.yyyy HH:mm" in the invariant culture. A missing
        /// value or one that cannot be parsed gives DateTime.MaxValue, so training never starts.
        /// </summary>
        public DateTime TrainingStartDate
        {
            get
            {
                if (!m_trainingstartdate.HasValue)
                {
                    string FormatDate = "dd.MM.yyyy HH:mm";
                    DateTime tDate;

                    string sval = GetSettingFromDatabase("TrainingStartDate");
                    // The text must be longer than 10 characters. A date without a time, which is
                    // exactly 10 characters, is rejected before parsing and gives MaxValue.
                    if (sval.Length > 10)
                    {
                        if (DateTime.TryParseExact(sval, FormatDate, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out tDate))
                        {
                            m_trainingstartdate = tDate;
                        }
                        else
                        {
                            m_trainingstartdate = DateTime.MaxValue;
                        }
                    }
                    else
                    {
                        m_trainingstartdate = DateTime.MaxValue;
                    }
                }

                return m_trainingstartdate.Value;
            }
        }

        /// <summary>
        /// Uses the same format as TrainingStartDate, but the fallback is DateTime.MinValue, so a
        /// missing or invalid end date means training has already ended.
        /// </summary>
        public DateTime TrainingEndDate
        {
            get
            {
                if (!m_trainingenddate.HasValue)
                {
                    string FormatDate = "dd.MM.yyyy HH:mm";
                    DateTime tDate;

                    string sval = GetSettingFromDatabase("TrainingEndDate");
                    if (sval.Length > 10)
                    {
                        if (DateTime.TryParseExact(sval, FormatDate, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out tDate))
                        {
                            m_trainingenddate = tDate;
                        }
                        else
                        {
                            m_trainingenddate = DateTime.MinValue;
                        }
                    }
                    else
                    {
                        m_trainingenddate = DateTime.MinValue;
                    }
                }

                return m_trainingenddate.Value;
            }
        }

        /// <summary>
        /// Both dates must be valid for training mode to be on. The start is inclusive and the end
        /// exclusive, and the two reads of DateTime.Now may differ by a few ticks.
        /// </summary>
        public bool TrainingModeIsActive => TrainingStartDate <= DateTime.Now && TrainingEndDate > DateTime.Now;
        #endregion

        #endregion

        #region Necta

        /// <summary>
        /// This string and the similar ones below cache the stored text, or an empty string, on
        /// first read, with no validation.
        /// </summary>
        public string NectaUrl
        {
            get
            {
                if (m_nectaUrl == null)
                    m_nectaUrl = GetSettingFromDatabase("NectaUrl");

                return m_nectaUrl;
            }
        }
        public string NectaUser
        {
            get
            {
                if (m_nectaUser == null)
                    m_nectaUser = GetSettingFromDatabase("NectaUser");

                return m_nectaUser;
            }
        }
        /// <summary>
        /// This key is in ValuesToEncrypt, so the text arrives decrypted, or as stored if
        /// decryption failed.
        /// </summary>
        public string NectaPassword
        {
            get
            {
                if (m_nectaPassword == null)
                    m_nectaPassword = GetSettingFromDatabase("NectaPassword");

                return m_nectaPassword;
            }
        }
        public string NectaClient
        {
            get
            {
                if (m_nectaClient == null)
                    m_nectaClient = GetSettingFromDatabase("NectaClient");

                return m_nectaClient;
            }
        }
        /// <summary>
        /// Uses the stored number when there is one. An empty setting, or text Convert.ToInt32
        /// cannot turn into an int, falls back to RestaurantId.
        /// </summary>
        public int NectaCashierId
        {
            get
            {
                if (!m_nectaCashierId.HasValue)
                {
                    string sval = GetSettingFromDatabase("NectaCashierId");
                    if (string.IsNullOrEmpty(sval))
                    {
                        m_nectaCashierId = RestaurantId;
                    }
                    else
                    {
                        try
                        {
                            m_nectaCashierId = Convert.ToInt32(sval);
                        }
                        catch
                        {
                            // Format and overflow errors both end here, so a bad value never
                            // throws out of the getter.
                            m_nectaCashierId = RestaurantId;
                        }
                    }
                }

                return m_nectaCashierId.Value;
            }
        }
        public string NectaStockId
        {
            get
            {
                if (m_nectaStockId == null)
                    m_nectaStockId = GetSettingFromDatabase("NectaStockId");
                return m_nectaStockId;
            }
            // The setter changes only the cached value and does not write to the database. Setting
            // it to null makes the next get read the stored value again.
            set
            {
                m_nectaStockId = value;
            }
        }
        /// <summary>
        /// Behaves like NectaStockId: the value is read lazily and the setter overrides only the
        /// in-memory copy.
        /// </summary>
        public string NectaStockClassification
        {
            get
            {
                if (m_nectaStockClassification == null)
                    m_nectaStockClassification = GetSettingFromDatabase("NectaStockClassification");
                return m_nectaStockClassification;
            }
            set
            {
                m_nectaStockClassification = value;
            }
        }

        public string NectaLanguage
        {
            get
            {
                if (m_nectaLanguage == null)
                    m_nectaLanguage = GetSettingFromDatabase("NectaLanguage");

                return m_nectaLanguage;
            }
        }

        public bool UseNectaInterface
        {
            get
            {
                if (!m_useNectaInterface.HasValue)
                {
                    string sval = GetSettingFromDatabase("UseNectaInterface");

                    if (sval.Length > 1)
                    {
                        // Convert.ToBoolean accepts only "true" or "false" in any case. Other text
                        // of two or more characters, such as "yes", throws out of the getter and
                        // leaves the field unset. A single character gives false.
                        m_useNectaInterface = Convert.ToBoolean(sval);
                    }
                    else
                    {
                        m_useNectaInterface = false;
                    }
                }

                return m_useNectaInterface.Value;
            }
        }

        /// <summary>
        /// Parsed the same way as UseNectaInterface.
        /// </summary>
        public bool NectaStockUpdate
        {
            get
            {
                if (!m_nectaStockUpdate.HasValue)
                {

                    string sval = GetSettingFromDatabase("NectaStockUpdate");

                    if (sval.Length > 1)
                    {
                        m_nectaStockUpdate = Convert.ToBoolean(sval);
                    }
                    else
                    {
                        m_nectaStockUpdate = false;
                    }
                }

                return m_nectaStockUpdate.Value;
            }
        }

        /// <summary>
        /// 9000 when nothing is stored. Non-numeric text throws from Convert.ToInt32, and the field
        /// stays unset.
        /// </summary>
        public int NectaMaxTransferSeconds
        {
            get
            {
                if (!m_nectaMaxTransferSeconds.HasValue)
                {
                    string sval = GetSettingFromDatabase("NectaMaxTransferSeconds");

                    if (string.IsNullOrEmpty(sval))
                    {
                        m_nectaMaxTransferSeconds = 9000;
                    }
                    else
                    {
                        m_nectaMaxTransferSeconds = Convert.ToInt32(sval);
                    }
                }

                return m_nectaMaxTransferSeconds.Value;
            }
        }


        #endregion

        #region Einkaufsberater

        public bool UseEinkaufsberaterInterface
        {
            get
            {
                if (!m_useEinkaufsberaterInterface.HasValue)
                {
                    // The stored key is "UseEinkaufsberater", not the property's name. The value
                    // is parsed with Convert.ToBoolean, as in UseNectaInterface.
                    string sval = GetSettingFromDatabase("UseEinkaufsberater");

                    if (sval.Length > 1)
                    {
                        m_useEinkaufsberaterInterface = Convert.ToBoolean(sval);
                    }
                    else
                    {
                        m_useEinkaufsberaterInterface = false;
                    }
                }

                return m_useEinkaufsberaterInterface.Value;
            }
        }

        /// <summary>
        /// The stored URL text, or an empty string.
        /// </summary>
        public string EinkaufsberaterUrl
        {
            get
            {
                if (m_EinkaufsberaterUrl == null)
                    m_EinkaufsberaterUrl = GetSettingFromDatabase("EinkaufsberaterUrl");

                return m_EinkaufsberaterUrl;
            }
        }

        /// <summary>
        /// Reads the key "EinkaufsberaterAuth", which is in ValuesToEncrypt, so the value comes
        /// back decrypted.
        /// </summary>
        public string EinkaufsberaterAuthentication
        {
            get
            {
                if (m_EinkaufsberaterAuthentication == null)
                    m_EinkaufsberaterAuthentication = GetSettingFromDatabase("EinkaufsberaterAuth");

                return m_EinkaufsberaterAuthentication;
            }
        }

        #endregion

        #region FiskalTrust
        /// <summary>
        /// The stored address, or an empty string; no default is applied.
        /// </summary>
        public string FiskalTrustServiceUrl
        {
            get
            {
                if (m_fiskalTrustServiceUrl == null)
                    m_fiskalTrustServiceUrl = GetSettingFromDatabase("FiskalTrustServiceUrl");

                return m_fiskalTrustServiceUrl;
            }
        }
        #endregion

        #region Warnung

        /// <summary>
        /// Text of two or more characters goes through Convert.ToBoolean, so only "true" or "false"
        /// is accepted without an exception. Anything shorter gives false.
        /// </summary>
        public bool WarningOnStart
        {
            get
            {
                if (!m_warningOnStart.HasValue)
                {
                    string sval = GetSettingFromDatabase("WarningOnStart");

                    if (sval.Length > 1)
                    {
                        m_warningOnStart = Convert.ToBoolean(sval);
                    }
                    else
                    {
                        m_warningOnStart = false;
                    }
                }

                return m_warningOnStart.Value;
            }
        }

        /// <summary>
        /// The message text as stored, or an empty string.
        /// </summary>
        public string WarningMessage
        {
            get
            {
                if (m_warningMessage == null)
                    m_warningMessage = GetSettingFromDatabase("WarningMessage");

                return m_warningMessage;
            }
        }

        /// <summary>
        /// Empty gives 0. Non-numeric text throws from Convert.ToInt32 and leaves the field unset.
        /// </summary>
        public int WarningBeforeBillInterval
        {
            get
            {
                if (!m_warningBeforeBillInterval.HasValue)
                {

                    string sval = GetSettingFromDatabase("WarningBeforeBillInterval");

                    if (sval.Length > 0)
                    {
                        m_warningBeforeBillInterval = Convert.ToInt32(sval);
                    }
                    else
                    {
                        m_warningBeforeBillInterval = 0;
                    }
                }

                return m_warningBeforeBillInterval.Value;
            }
        }

        /// <summary>
        /// Parsed like WarningBeforeBillInterval, with 0 when nothing is stored.
        /// </summary>
        public int MinWarningDuration
        {
            get
            {
                if (!m_minWarningDuration.HasValue)
                {

                    string sval = GetSettingFromDatabase("MinWarningDuration");

                    if (sval.Length > 0)
                    {
                        m_minWarningDuration = Convert.ToInt32(sval);
                    }
                    else
                    {
                        m_minWarningDuration = 0;
                    }
                }

                return m_minWarningDuration.Value;
            }
        }

        #endregion

        #region GSA
        /// <summary>
        /// The stored number text, kept as a string, or an empty string.
        /// </summary>
        public string GSACustomerNumber
        {
            get
            {
                if (m_gSACustomerNumber == null)
                    m_gSACustomerNumber = GetSettingFromDatabase("GSACustomerNumber");

                return m_gSACustomerNumber;
            }
        }
        #endregion

        #region Cloudbed
        /// <summary>
        /// Any non-empty value goes to Convert.ToBoolean. Even a single character such as "1" is
        /// parsed, and it throws because only "true" or "false" is accepted.
        /// </summary>
        public bool CloudBedApi
        {
            get
            {
                if (!m_cloudBedApi.HasValue)
                {
                    string sval = GetSettingFromDatabase("CTRL:CloudBedApi");

                    if (!string.IsNullOrEmpty(sval))
                    {
                        m_cloudBedApi = Convert.ToBoolean(sval);
                    }
                    else
                    {
                        m_cloudBedApi = false;
                    }
                }
                return m_cloudBedApi.Value;
            }
        }
        /// <summary>
        /// The key is in ValuesToEncrypt, so the text arrives decrypted.
        /// </summary>
        public string CloudBedApiKey
        {
            get
            {
                if (m_cloudBedApiKey == null)
                    m_cloudBedApiKey = GetSettingFromDatabase("CTRL:CloudBedApiKey");

                return m_cloudBedApiKey;
            }
        }
        /// <summary>
        /// The hotel system's API address; without a setting its public address.
        /// </summary>
        public string CloudBedApiUrl
        {
            get
            {
                if (m_cloudBedApiUrl == null)
                {
                    m_cloudBedApiUrl = GetSettingFromDatabase("CTRL:CloudBedApiUrl");
                    if (string.IsNullOrEmpty(m_cloudBedApiUrl))
                        m_cloudBedApiUrl = vallania.classes.cloudbed.CloudbedApi.CLOUDBED_API_URL;
                }
                return m_cloudBedApiUrl;
            }
        }
        /// <summary>
        /// Empty gives 0, which CloudBedPaymentDesc uses as the id to look up. Non-numeric text
        /// throws from Convert.ToInt32.
        /// </summary>
        public int CloudBedPaymentId
        {
            get
            {
                if (!m_cloudBedPaymentId.HasValue)
                {

                    string sval = GetSettingFromDatabase("CTRL:CloudBedPaymentId");

                    if (!string.IsNullOrEmpty(sval))
                    {
                        m_cloudBedPaymentId = Convert.ToInt32(sval);
                    }
                    else
                    {
                        m_cloudBedPaymentId = 0;
                    }
                }

                return m_cloudBedPaymentId.Value;
            }
        }
        /// <summary>
        /// The description of the payment category whose Id equals CloudBedPaymentId, taken from
        /// PaymentCategoryList.
        /// </summary>
        public string CloudBedPaymentDesc
        {
            get
            {
                if (m_cloudBedPaymentDesc == null)
                {
                    var pc = GlobalVars.DataBase.PaymentCategoryList.FirstOrDefault(q => q.Id == CloudBedPaymentId);
                    // When no category matches, the field stays null. The getter then returns null
                    // and repeats the search on every call.
                    if (pc != null)
                        m_cloudBedPaymentDesc = pc.Description;
                }

                return m_cloudBedPaymentDesc;
            }
        }
        #endregion

    }
}
