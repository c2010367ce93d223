/*
 * Supplies point-of-sale configuration as lazily cached properties of the partial Settings class.
 * Most values are read by key through GetSettingFromDatabase, and a few come from direct SQL
 * queries on GlobalVars.DataBase.WBVSQLConnection. Each getter checks its backing field (a
 * nullable value, or a string where null means not yet loaded). On first access it loads and
 * converts the stored text, uses a built-in default when the text is empty or too short, and from
 * then on returns the cached value. The caches belong to the Settings instance and are never
 * refreshed here, except that assigning IsLoaded clears its own two fields. The database
 * connection must be usable before the first read of any property that queries it.
 */
using System;
using System.Linq;
using System.Text;

namespace privitix.classes
{
    public partial class Settings
    {
        #region isloaded

        /// <summary>
        /// Reports whether tOfflinePOSSettings holds more than 100 rows for this computer's name.
        /// The count runs once and is cached in m_settingsloaded. Example: 100 matching rows give
        /// false and 101 give true.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                // Only the first read after construction or after an assignment to IsLoaded
                // touches the database. Later reads return the cached flag, so rows added
                // meanwhile are not noticed.
                if (!this.m_settingsloaded.HasValue)
                {
                    string SQLQuery = "SELECT COUNT(*) AS CNT FROM tOfflinePOSSettings WHERE ComputerName=@ComputerName";
                    var sMessage = string.Empty;
                    try
                    {
                        System.Data.SqlClient.SqlCommand SQLCmd = new System.Data.SqlClient.SqlCommand(SQLQuery, GlobalVars.DataBase.WBVSQLConnection);
                        // A null ComputerName is replaced by an empty string so the parameter
                        // always carries a value. In that case only rows stored with an empty
                        // ComputerName are counted.
                        SQLCmd.Parameters.AddWithValue("@ComputerName", (object)GlobalVars.Setting.ComputerName ?? string.Empty);
                        object ANmbr = SQLCmd.ExecuteScalar();
                        // COUNT(*) returns a number, and the DBNull check still guards the
                        // conversion before the threshold of 100 is applied.
                        if ((!System.Convert.IsDBNull(ANmbr)) && System.Convert.ToInt32(ANmbr) > 100)
                            this.m_settingsloaded = true;
                        else
                            this.m_settingsloaded = false;
                    }
                    catch (Exception ex)
                    {
                        // Any query failure is swallowed and caches false. A failed check is
                        // therefore not retried until IsLoaded is assigned again.
                        sMessage = ex.Message;
                        this.m_settingsloaded = false;
                    }
                }
                return this.m_settingsloaded.Value;
            }
            // The assigned value is ignored. Assigning true or false both clear the cached flag
            // and m_lastsettingupdate, so the next read runs the count again.
            set
            {
                this.m_settingsloaded = null;
                this.m_lastsettingupdate = null;
            }
        }

        /// <summary>
        /// Runs the command text held in GlobalVars.SQLCommand.RemoveSettings against the local
        /// database. It does not clear the IsLoaded cache, so a caller that needs a fresh IsLoaded
        /// result must assign IsLoaded afterwards.
        /// </summary>
        public void RemoveSettings()
        {
            GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.RemoveSettings, DataBase.DatabaseType.LocaleDatabase, 30);
        }
        #endregion

        #region steplog
        /// <summary>
        /// True only when the stored LogSteps text is exactly "true". The comparison is
        /// case-sensitive, so "True" gives false.
        /// </summary>
        public bool LogInfo
        {
            get
            {
                if (!this.m_steplog.HasValue)
                {
                    // Returns false without caching while no database object exists, so a later
                    // read can still load the real setting.
                    if (GlobalVars.DataBase == null)
                        return false;
                    if ((GetSettingFromDatabase("LogSteps", null) == "true"))
                        this.m_steplog = true;
                    else
                        this.m_steplog = false;
                }
                return this.m_steplog.Value;
            }
        }

        #endregion



        /// <summary>
        /// Same exact, case-sensitive "true" comparison as LogInfo. A missing or differently cased
        /// value caches false.
        /// </summary>
        public bool ApplicationInsight
        {
            get
            {
                if (!m_applicationinsight.HasValue)
                {
                    if ((GetSettingFromDatabase("ApplicationInsight", null) == "true"))
                        this.m_applicationinsight = true;
                    else
                        this.m_applicationinsight = false;
                }
                return this.m_applicationinsight.Value;
            }
        }

        /// <summary>
        /// Returns the stored text unchanged, with no default. The null check is the only load
        /// marker.
        /// </summary>
        public string ApplicationInsightInstrumentationKey
        {
            get
            {
                if ((this.m_applicationinsightInstrumentationKey == null))
                {
                    this.m_applicationinsightInstrumentationKey = GetSettingFromDatabase("ApplInsightInstrumentationKey", null);
                }
                return this.m_applicationinsightInstrumentationKey;
            }
        }



        #region onstartbatch onclosebatc
        /// <summary>
        /// Returns the stored OnStartBatch text as is. Any non-null result is cached after the
        /// first read.
        /// </summary>
        public string OnStartBatch
        {
            get
            {
                if ((this.m_onstartbatch == null))
                {
                    string StartValue = GetSettingFromDatabase("OnStartBatch", null);
                    this.m_onstartbatch = StartValue;

                }

                return this.m_onstartbatch;
            }
        }

        /// <summary>
        /// Mirrors OnStartBatch for the OnCloseBatch key.
        /// </summary>
        public string OnCloseBatch
        {
            get
            {
                if ((this.m_onclosebatch == null))
                {

                    string CloseValue = GetSettingFromDatabase("OnCloseBatch", null);
                    this.m_onclosebatch = CloseValue;
                }

                return this.m_onclosebatch;
            }
        }
        #endregion

        #region selecttablemanual
        /// <summary>
        /// Only the exact text "true" enables manual table selection; anything else caches false.
        /// </summary>
        public bool SelectTableManual
        {
            get
            {
                if (!m_selecttablemanual.HasValue)
                {
                    if ((GetSettingFromDatabase("SelectTableManual", null) == "true"))
                        this.m_selecttablemanual = true;
                    else
                        this.m_selecttablemanual = false;

                }

                return this.m_selecttablemanual.Value;

            }
        }
        #endregion



        #region Right Mouse

        /// <summary>
        /// Parses the stored text with Convert.ToInt32 and uses 1000 when it is empty. Non-numeric
        /// text throws FormatException, which is not caught here. The field then stays unset, so
        /// the next read tries again.
        /// </summary>
        public int RightMouseDuration
        {
            get
            {
                if (!m_rightmouseduration.HasValue)
                {
                    var sDur = GetSettingFromDatabase("RightMouseDuration", null);
                    if (sDur.Length > 0)
                        this.m_rightmouseduration = Convert.ToInt32(sDur);
                    else
                        this.m_rightmouseduration = 1000;
                }

                return this.m_rightmouseduration.Value;

            }
        }
        #endregion

        #region Default Area

        /// <summary>
        /// Uses the stored DefaultArea number when present. Otherwise it falls back to the lowest
        /// ID_Area in tAreas, for example 3 when the areas are 3, 5 and 9.
        /// </summary>
        public int DefaultArea
        {
            get
            {
                if (!m_defaultarea.HasValue)
                {
                    var defArea = GetSettingFromDatabase("DefaultArea", null);
                    if (defArea.Length > 0)
                        this.m_defaultarea = Convert.ToInt32(defArea);
                    else
                    {
                        // ISNULL turns MIN over an empty tAreas into 0, so an empty table gives
                        // area 0 instead of DBNull. A failing query is not caught and reaches the
                        // caller.
                        System.Data.SqlClient.SqlCommand SQLCmd = new System.Data.SqlClient.SqlCommand("SELECT ISNULL(MIN(ID_Area),0) FROM tAreas", GlobalVars.DataBase.WBVSQLConnection);
                        this.m_defaultarea = Convert.ToInt32(SQLCmd.ExecuteScalar());
                    }
                }

                return this.m_defaultarea.Value;

            }
        }
        #endregion

        #region PasswortSalutng

        /// <summary>
        /// Uses the stored PassWordSalt, or a fixed built-in salt when the stored text is empty.
        /// Because the value is cached, a changed salt in the database is not seen until
        /// m_passwordsalt is cleared.
        /// </summary>
        public string PassWordSalt
        {
            get
            {
                if ((this.m_passwordsalt == null))
                {
                    string sPassword = GetSettingFromDatabase("PassWordSalt", null);
                    this.m_passwordsalt = (sPassword == string.Empty) ? "SYNOVIASalzung" : sPassword;

                }
                return this.m_passwordsalt;
            }
        }
        #endregion

        #region transfer adinistrativ

        /// <summary>
        /// Counts tStockTaking rows whose ID_StockTaking is below zero. Any exception returns 0, so
        /// a failed query looks the same as nothing pending.
        /// </summary>
        public int GetStockTakingsToTransfer()
        {
            System.Data.SqlClient.SqlCommand SQLCmd = new System.Data.SqlClient.SqlCommand("SELECT COUNT(*) AS OpenSTockTakings FROM tStockTaking WHERE ID_StockTaking<0 ", GlobalVars.DataBase.WBVSQLConnection);
            try
            {
                return Convert.ToInt32(SQLCmd.ExecuteScalar());
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Same pattern for tOrder rows with a negative ID_Order. Errors also yield 0.
        /// </summary>
        public int GetOrdersToTransfer()
        {
            System.Data.SqlClient.SqlCommand SQLCmd = new System.Data.SqlClient.SqlCommand("SELECT COUNT(*) AS OpenOrders FROM tOrder WHERE ID_Order<0 ", GlobalVars.DataBase.WBVSQLConnection);
            try
            {
                return Convert.ToInt32(SQLCmd.ExecuteScalar());
            }
            catch
            {
                return 0;
            }
        }

        #endregion

        #region stock on day close

        /// <summary>
        /// True when at least one tProductStockPlace row has CheckOnDayClose greater than zero. The
        /// result is cached after the first successful or failed query.
        /// </summary>
        public bool CheckStockOnDayClose
        {
            get
            {
                if (!(m_checkstockondayclose.HasValue))
                {
                    string SQLQuery = "SELECT COUNT(*) AS DayClose FROM tProductStockPlace WHERE CheckOnDayClose>0";
                    var sMessage = string.Empty;
                    string Value = string.Empty;

                    try
                    {
                        System.Data.SqlClient.SqlCommand SQLCmd = new System.Data.SqlClient.SqlCommand(SQLQuery, GlobalVars.DataBase.WBVSQLConnection);
                        System.Data.SqlClient.SqlDataReader SQLReader = SQLCmd.ExecuteReader();
                        // COUNT(*) returns a single row, so the loop reads exactly one value into
                        // Value.
                        while (SQLReader.Read())
                        {
                            Value = SQLReader["DayClose"].ToString();
                        }
                        SQLReader.Close();
                        // The count text is converted and compared with zero. Example: "3" gives
                        // true and "0" gives false.
                        this.m_checkstockondayclose = (Convert.ToInt32(Value) > 0);
                    }
                    catch (Exception ex)
                    {
                        // Any error, including a conversion failure, caches false for the rest of
                        // the instance's life.
                        sMessage = ex.Message;
                        this.m_checkstockondayclose = false;
                    }
                }
                return this.m_checkstockondayclose.Value;
            }
        }
        #endregion

        #region DefaultStockPlace

        /// <summary>
        /// Returns the ID_StockPlace of a row whose IsDefault is non-zero, or 0.
        /// </summary>
        public int DefaultStockPlace
        {
            get
            {
                if (!(this.m_defaultstockplace.HasValue))
                {
                    string SQLQuery = "SELECT TOP 1 ID_StockPlace FROM tStockPlace WHERE IsDefault<>0";
                    var sMessage = string.Empty;
                    string Value = string.Empty;
                    try
                    {
                        System.Data.SqlClient.SqlCommand SQLCmd = new System.Data.SqlClient.SqlCommand(SQLQuery, GlobalVars.DataBase.WBVSQLConnection);
                        System.Data.SqlClient.SqlDataReader SQLReader = SQLCmd.ExecuteReader();
                        this.m_defaultstockplace = 0;
                        while (SQLReader.Read())
                        {
                            Value = SQLReader["ID_StockPlace"].ToString();
                        }

                        SQLReader.Close();
                        // When no row matches, Value stays empty and Convert.ToInt32 throws
                        // FormatException. The catch block then caches 0, so 0 means either no
                        // default place or a failed query.
                        this.m_defaultstockplace = Convert.ToInt32(Value);
                    }
                    catch (Exception ex)
                    {
                        sMessage = ex.Message;
                        this.m_defaultstockplace = 0;
                    }
                }
                return this.m_defaultstockplace.Value;
            }
        }
        #endregion

        #region ShowPosOnDayClose

        /// <summary>
        /// An empty stored value means true. Other text goes through Convert.ToBoolean, which
        /// accepts "true" or "false" in any case and throws on text such as "1". That exception is
        /// not caught, and the field stays unset.
        /// </summary>
        public bool ShowPosOnDayClose
        {
            get
            {
                if (!(m_showposondayclose.HasValue))
                {
                    var sShow = GetSettingFromDatabase("ShowPosOnDayClose", null);
                    if (sShow != string.Empty)
                    {
                        this.m_showposondayclose = Convert.ToBoolean(sShow);
                    }

                    else
                    {
                        this.m_showposondayclose = true;
                    }
                }

                return (this.m_showposondayclose.Value);

            }
        }
        #endregion

        #region ShowUserOnDayClose

        /// <summary>
        /// Same rule as ShowPosOnDayClose: empty gives true, otherwise Convert.ToBoolean.
        /// </summary>
        public bool ShowUserOnDayClose
        {
            get
            {
                if (!(m_showuserondayclose.HasValue))
                {
                    var sShow = GetSettingFromDatabase("ShowUserOnDayClose", null);
                    if (sShow != string.Empty)
                    {
                        this.m_showuserondayclose = Convert.ToBoolean(sShow);
                    }

                    else
                    {
                        this.m_showuserondayclose = true;
                    }
                }

                return (this.m_showuserondayclose.Value);

            }
        }
        #endregion

        #region ShowPaymentCategoryOnDayClose

        /// <summary>
        /// Same rule as ShowPosOnDayClose, with true as the default.
        /// </summary>
        public bool ShowPaymentCategoryOnDayClose
        {
            get
            {
                if (!(m_showpaymentcategoryondayclose.HasValue))
                {
                    var sShow = GetSettingFromDatabase("ShowPaymentCategoryOnDayClose", null);
                    if (sShow != string.Empty)
                    {
                        m_showpaymentcategoryondayclose = Convert.ToBoolean(sShow);
                    }

                    else
                    {
                        m_showpaymentcategoryondayclose = true;
                    }
                }

                return m_showpaymentcategoryondayclose.Value;

            }
        }
        #endregion

        #region ShowPaymentCounterOnDayClose

        /// <summary>
        /// Same rule as ShowPosOnDayClose, with true as the default.
        /// </summary>
        public bool ShowPaymentCounterOnDayClose
        {
            get
            {
                if (!m_showPaymentCounterOnDayClose.HasValue)
                {
                    var sShow = GetSettingFromDatabase("ShowPaymentCounterOnDayClose", null);
                    if (sShow != string.Empty)
                    {
                        m_showPaymentCounterOnDayClose = Convert.ToBoolean(sShow);
                    }

                    else
                    {
                        m_showPaymentCounterOnDayClose = true;
                    }
                }

                return m_showPaymentCounterOnDayClose.Value;

            }
        }
        #endregion

        #region DaysForMySales

        /// <summary>
        /// Empty text gives 0. Other text is parsed with Convert.ToInt32, and non-numeric text
        /// throws without being cached.
        /// </summary>
        public int DaysForMySales
        {
            get
            {
                if (!m_daysformysales.HasValue)
                {
                    var sDays = GetSettingFromDatabase("DaysForMySales", null);
                    if (sDays != string.Empty)
                    {
                        m_daysformysales = Convert.ToInt32(sDays);
                    }

                    else
                    {
                        m_daysformysales = 0;
                    }
                }

                return m_daysformysales.Value;

            }
        }
        #endregion

        #region MySalesOnDayClose

        /// <summary>
        /// Empty text gives true; otherwise the text must be a boolean literal for
        /// Convert.ToBoolean.
        /// </summary>
        public bool MySalesOnDayClose
        {
            get
            {
                if (!m_mySalesOnDayClose.HasValue)
                {
                    var sShow = GetSettingFromDatabase("MySalesOnDayClose", null);
                    if (sShow != string.Empty)
                    {
                        m_mySalesOnDayClose = Convert.ToBoolean(sShow);
                    }

                    else
                    {
                        m_mySalesOnDayClose = true;
                    }
                }

                return m_mySalesOnDayClose.Value;

            }
        }
        #endregion

        #region DayCloseToCashBook

        /// <summary>
        /// Unlike the display flags above, this one defaults to false when the key is empty.
        /// </summary>
        public bool DayCloseToCashBook
        {
            get
            {
                if (!m_dayCloseToCashBook.HasValue)
                {
                    var sDayCloseToCashBook = GetSettingFromDatabase("DayCloseToCashBook", null);
                    if (sDayCloseToCashBook != string.Empty)
                    {
                        m_dayCloseToCashBook = Convert.ToBoolean(sDayCloseToCashBook);
                    }

                    else
                    {
                        m_dayCloseToCashBook = false;
                    }
                }

                return m_dayCloseToCashBook.Value;
            }
        }
        #endregion

        #region DayCloseToCashBookWithUser

        /// <summary>
        /// Defaults to true when empty and otherwise follows Convert.ToBoolean. It is read
        /// independently of DayCloseToCashBook.
        /// </summary>
        public bool DayCloseToCashBookWithUser
        {
            get
            {
                if (!m_dayCloseToCashBookWithUser.HasValue)
                {
                    var sDayCloseToCashBookWithUser = GetSettingFromDatabase("DayCloseToCashBookWithUser", null);
                    if (sDayCloseToCashBookWithUser != string.Empty)
                    {
                        m_dayCloseToCashBookWithUser = Convert.ToBoolean(sDayCloseToCashBookWithUser);
                    }

                    else
                    {
                        m_dayCloseToCashBookWithUser = true;
                    }
                }

                return m_dayCloseToCashBookWithUser.Value;
            }
        }
        #endregion

        #region DayCloseToCashBookPayments

        /// <summary>
        /// Returns the stored text unparsed and without a default. Any interpretation of its
        /// content happens in the callers.
        /// </summary>
        public string DayCloseToCashBookPayments
        {
            get
            {
                if (m_dayCloseToCashBookPayments == null)
                {
                    m_dayCloseToCashBookPayments = GetSettingFromDatabase("DayCloseToCashBookPayments", null);
                }

                return m_dayCloseToCashBookPayments;
            }
        }
        #endregion

        #region RefreshSaleMinutes

        /// <summary>
        /// Empty text gives 15. Other text is parsed as an integer, and no range is enforced, so 0
        /// or negative values pass through.
        /// </summary>
        public int RefreshSaleMinutes
        {
            get
            {
                if (!m_refreshsaleminutes.HasValue)
                {
                    var sMinutes = GetSettingFromDatabase("RefreshSaleMinutes", null);
                    if (sMinutes != string.Empty)
                    {
                        m_refreshsaleminutes = Convert.ToInt32(sMinutes);
                    }

                    else
                    {
                        m_refreshsaleminutes = 15;
                    }
                }

                return m_refreshsaleminutes.Value;

            }
        }

        #endregion

        #region MaxBillRepeats

        /// <summary>
        /// Empty text gives 20. Other text is parsed with Convert.ToInt32 and not range-checked.
        /// </summary>
        public int MaxBillRepeats
        {
            get
            {
                if (!m_max_billRepeats.HasValue)
                {
                    var sBillRepeats = GetSettingFromDatabase("MaxBillRepeats", null);
                    if (sBillRepeats != string.Empty)
                    {
                        m_max_billRepeats = Convert.ToInt32(sBillRepeats);
                    }
                    else
                    {
                        m_max_billRepeats = 20;
                    }
                }
                
                return m_max_billRepeats.Value;
            }
        }
        #endregion

        #region EMail

        /// <summary>
        /// Empty stored text falls back to a built-in SMTP host name.
        /// </summary>
        public string SmtpServerName
        {
            get
            {
                if ((this.m_smtpserver == null))
                {
                    string sSmtpServer = GetSettingFromDatabase("SmtpServer", null);
                    m_smtpserver = (sSmtpServer == string.Empty) ? "smtp.sendgrid.net" : sSmtpServer;
                }
                return this.m_smtpserver;
            }
        }

        /// <summary>
        /// Empty stored text falls back to a built-in user name.
        /// </summary>
        public string SmtpUser
        {
            get
            {
                if ((this.m_smtpuser == null))
                {
                    string sSmtpUser = GetSettingFromDatabase("SmtpUser", null);
                    m_smtpuser = (sSmtpUser == string.Empty) ? "apikey" : sSmtpUser;
                }
                return this.m_smtpuser;
            }
        }

        /// <summary>
        /// Empty stored text falls back to a built-in value.
        /// </summary>
        public string SmtpPassword
        {
            get
            {
                if ((this.m_smtppassword == null))
                {
                    string sSmtpPassword = GetSettingFromDatabase("SmtpPassword", null);
                    m_smtppassword = (sSmtpPassword == string.Empty) ? "<SMTP_API_KEY>" : sSmtpPassword;
                }
                return this.m_smtppassword;
            }
        }

        /// <summary>
        /// IsNullOrEmpty covers both null and empty, giving port 587. Other text is parsed with
        /// Convert.ToInt32.
        /// </summary>
        public int SmtpPort
        {
            get
            {
                if (!m_smptPort.HasValue)
                {
                    var sPort = GetSettingFromDatabase("SmtpPort", null);
                    if (string.IsNullOrEmpty(sPort))
                    {
                        this.m_smptPort = 587;
                    }
                    else
                    {
                        this.m_smptPort = Convert.ToInt32(sPort);
                    }
                }
                return m_smptPort.Value;
            }
        }

        /// <summary>
        /// Null or empty gives true. Otherwise Convert.ToBoolean decides, and text other than
        /// "true" or "false" throws.
        /// </summary>
        public bool SmtpEncrypted
        {
            get
            {
                if (!m_smptEncrypted.HasValue)
                {
                    var sSmtpEncrpt = GetSettingFromDatabase("SmtpEncrypted", null);
                    if (string.IsNullOrEmpty(sSmtpEncrpt))
                    {
                        m_smptEncrypted = true;
                    }
                    else
                    {
                        m_smptEncrypted = Convert.ToBoolean(sSmtpEncrpt);
                    }
                }

                return m_smptEncrypted.Value;
            }
        }

        /// <summary>
        /// Empty stored text falls back to a built-in sender address.
        /// </summary>
        public string SmtpFromAddress
        {
            get
            {
                if ((this.m_smtpfromaddress == null))
                {
                    string sFromAddress = GetSettingFromDatabase("SmtpFromAddress", null);
                    m_smtpfromaddress = (sFromAddress == string.Empty) ? "ihrerechnung@mail.example" : sFromAddress;
                }
                return this.m_smtpfromaddress;
            }
        }
        #endregion

        #region Messagebroker

        public double MessageBrokerTimeToLiveSendDayClose
        {
            get
            {
                if (!(this.m_MBTimeToLiveSendDayClose.HasValue))
                {
                    var sParam = GetSettingFromDatabase("MBTimeToLiveSendDayClose", null);
                    if (sParam == string.Empty)
                    {
                        this.m_MBTimeToLiveSendDayClose = (double)1440;
                    }
                    else
                    {
                        try
                        {
                            this.m_MBTimeToLiveSendDayClose = Convert.ToDouble(sParam);
                        }
                        catch
                        {
                            this.m_MBTimeToLiveSendDayClose = (double)1440;
                        }
                    }
                }
                return (double)this.m_MBTimeToLiveSendDayClose.Value;
            }
        }

        /// <summary>
        /// Both empty and unparseable text give 240. Parsing is culture-dependent, as with the
        /// day-close value.
        /// </summary>
        public double MessageBrokerTimeToLiveSendApplicationStart
        {
            get
            {
                if (!(m_MBTimeToLiveSendAppStart.HasValue))
                {
                    var sParam = GetSettingFromDatabase("MBTimeToLiveSendAppStart", null);
                    if (sParam == string.Empty)
                    {
                        m_MBTimeToLiveSendAppStart = 240;
                    }
                    else
                    {
                        try
                        {
                            m_MBTimeToLiveSendAppStart = Convert.ToDouble(sParam);
                        }
                        catch
                        {
                            m_MBTimeToLiveSendAppStart = 240;
                        }
                    }
                }
                return m_MBTimeToLiveSendAppStart.Value;
            }
        }

        public double MessageBrokerTimeToLiveSendApplicationClose
        {
            get
            {
                if (!(m_MBTimeToLiveSendAppClose.HasValue))
                {
                    // Both fallbacks are read as written here.
                    var sParam = GetSettingFromDatabase("MBTimeToLiveSendAppClose", null);
                    if (sParam == string.Empty)
                    {
                        m_MBTimeToLiveSendAppClose = 240;
                    }
                    else
                    {
                        try
                        {
                            m_MBTimeToLiveSendAppClose = Convert.ToDouble(sParam);
                        }
                        catch
                        {
                            m_MBTimeToLiveSendAppClose = (double)5;
                        }
                    }
                }
                return m_MBTimeToLiveSendAppClose.Value;
            }
        }

        /// <summary>
        /// Both empty and unparseable text give 5.
        /// </summary>
        public double MessageBrokerTimeToLiveSendInvoice
        {
            get
            {
                if (!(m_MBTimeToLiveSendInvoice.HasValue))
                {
                    var sParam = GetSettingFromDatabase("MBTimeToLiveSendInvoice", null);
                    if (sParam == string.Empty)
                    {
                        m_MBTimeToLiveSendInvoice = (double)5;
                    }
                    else
                    {
                        try
                        {
                            m_MBTimeToLiveSendInvoice = Convert.ToDouble(sParam);
                        }
                        catch
                        {
                            m_MBTimeToLiveSendInvoice = (double)5;
                        }
                    }
                }
                return m_MBTimeToLiveSendInvoice.Value;
            }
        }

        /// <summary>
        /// Empty or non-integer text gives 0, and negative values are kept.
        /// </summary>
        public int MessageBrokerTimerToRead
        {
            get
            {
                if (!(m_MBTimerToRead.HasValue))
                {
                    var sParam = GetSettingFromDatabase("MBTimerToRead", null);
                    if (sParam == string.Empty)
                    {
                        m_MBTimerToRead = 0;
                    }
                    else
                    {
                        try
                        {
                            m_MBTimerToRead = Convert.ToInt32(sParam);
                        }
                        catch
                        {
                            m_MBTimerToRead= 0;
                        }
                    }
                    // On a mobile host with table ordering, a 0 result, whether stored explicitly
                    // or defaulted, becomes 15. Example: stored "0" returns 15 there and 0
                    // elsewhere. Both flags are read only on this first load, so later changes to
                    // them do not alter the cached value.
                    if (IsMobileHost && TableOrder)
                    {
                        if (m_MBTimerToRead == 0)
                        {
                            //force update
                            m_MBTimerToRead = 15;
                        }
                    }
                }
                return m_MBTimerToRead.Value;
            }
        }

        /// <summary>
        /// Empty text gives false. Other text must be a boolean literal for Convert.ToBoolean.
        /// </summary>
        public bool MBDisableAll
        {
            get
            {
                if (!(m_MBDisableAll.HasValue))
                {
                    var sDayClose = GetSettingFromDatabase("MBDisableAll", null);
                    if (sDayClose != string.Empty)
                    {
                        m_MBDisableAll = Convert.ToBoolean(sDayClose);
                    }
                    else
                    {
                        m_MBDisableAll = false;
                    }
                }
                return m_MBDisableAll.Value;
            }
        }
        #endregion

        #region Dispensingsystem

        /// <summary>
        /// True when DispensingSystem has at least two characters and is not the special value
        /// tested by UseDispensingSystemIn. The two properties can therefore never both be true.
        /// Example: an empty or one-character value gives false.
        /// </summary>
        public bool UseDispensingSystem
        {
            get
            {
                if (!(m_usedispensingsystem.HasValue))
                {
                    // use in = WMF-IN
                    if ((this.DispensingSystem.Length > 1) && (this.DispensingSystem!="WMF-IN"))
                        this.m_usedispensingsystem = true;
                    else
                        this.m_usedispensingsystem = false;
                }
                return this.m_usedispensingsystem.Value;
            }
        }

        
        /// <summary>
        /// Special Case for Wmf
        /// </summary>
        public bool UseDispensingSystemIn=> DispensingSystem=="WMF-IN";
        

        /// <summary>
        /// Returns the stored DispensingSystem text unchanged. UseDispensingSystem,
        /// UseDispensingSystemIn and the checks above all depend on it.
        /// </summary>
        public string DispensingSystem
        {
            get
            {
                if ((this.m_dispensingsystem == null))
                {
                    m_dispensingsystem = GetSettingFromDatabase("DispensingSystem", null);

                }
                return this.m_dispensingsystem;
            }
        }

        /// <summary>
        /// Empty text gives 1. Other text must be an integer.
        /// </summary>
        public int DispensingSystemSerialPort
        {
            get
            {
                if (!(this.m_dispensingsystemserialport.HasValue))
                {
                    string serialport = GetSettingFromDatabase("DispensingSystemSerialPort", null);
                    if (serialport != string.Empty)
                        this.m_dispensingsystemserialport = Convert.ToInt32(serialport);
                    else
                        this.m_dispensingsystemserialport = 1;
                }
                return this.m_dispensingsystemserialport.Value;
            }
        }

        /// <summary>
        /// Empty text gives 1000. Other text must be an integer and is not range-checked.
        /// </summary>
        public int DispensingSystemPollIntervall
        {
            get
            {
                if (!this.m_dispensingsystempollintervall.HasValue)
                {
                    string poolValue = GetSettingFromDatabase("DispensingSystemPollIntervall", null);

                    if (poolValue != string.Empty)
                        this.m_dispensingsystempollintervall = Convert.ToInt32(poolValue);
                    else
                        this.m_dispensingsystempollintervall = 1000;
                }
                return this.m_dispensingsystempollintervall.Value;
            }
        }

        /// <summary>
        /// Returns the stored text without a default or validation.
        /// </summary>
        public string DispensingSystemSerialSetting
        {
            get
            {
                if ((this.m_dispensingsystemserialsetting == null))
                {
                    this.m_dispensingsystemserialsetting = GetSettingFromDatabase("DispensingSystemSerialSetting", null);
                }
                return this.m_dispensingsystemserialsetting;
            }
        }

        /// <summary>
        /// Null or empty stored text is replaced by a built-in poll string before caching.
        /// </summary>
        public string DispensingSystemPollString
        {
            get
            {
                if ((this.m_dispensingsystempollstring == null))
                {
                    m_dispensingsystempollstring = GetSettingFromDatabase("DispensingSystemPollString", null);
                    if (string.IsNullOrEmpty(this.m_dispensingsystempollstring))
                        this.m_dispensingsystempollstring = "E0000000000R";
                }
                return this.m_dispensingsystempollstring;
            }
        }

        //ServerIP
        public string DispensingSystemServerIP
        {
            get
            {
                if ((m_dispensingsystemserverip == null))
                {
                    var sParam = GetSettingFromDatabase("DispensingSystemServerIP", null);
                    if (sParam.Length > 1)
                        this.m_dispensingsystemserverip = sParam;
                    else
                        this.m_dispensingsystemserverip = "127.0.0.1";
                }
                return this.m_dispensingsystemserverip;
            }
            // Overrides the cached address for this instance only; nothing is written back to the
            // database. Assigning null makes the next read load the stored value again.
            // DefaultDispensingSystemServerIP is not affected.
            set
            {
                this.m_dispensingsystemserverip = value;
            }
        }

        /// <summary>
        /// Reads the same DispensingSystemServerIP key into a separate cache. It therefore keeps
        /// reporting the stored address after DispensingSystemServerIP has been overridden through
        /// its setter.
        /// </summary>
        public string DefaultDispensingSystemServerIP
        {
            get
            {
                if ((this.m_defaultDispensingsystemserverip == null))
                {
                    var sParam = GetSettingFromDatabase("DispensingSystemServerIP", null);
                    if (sParam.Length > 1)
                        this.m_defaultDispensingsystemserverip = sParam;
                    else
                        this.m_defaultDispensingsystemserverip = "127.0.0.1";
                }
                return this.m_defaultDispensingsystemserverip;
            }
        }

        /// <summary>
        /// The length test is greater than one, so a one-digit port such as "8" still falls back to
        /// 7172.
        /// </summary>
        public int DispensingSystemServerPort
        {
            get
            {
                if (!(this.m_dispensingsystemserverport.HasValue))
                {
                    var sParam = GetSettingFromDatabase("DispensingSystemServerPort", null);
                    if (sParam.Length > 1)
                        this.m_dispensingsystemserverport = Convert.ToInt32(sParam);
                    else
                        this.m_dispensingsystemserverport = 7172;
                }
                return this.m_dispensingsystemserverport.Value;
            }
        }
        #endregion

        #region Scaling
        /// <summary>
        /// Text of two or more characters is compared case-insensitively with "true", so "TRUE"
        /// gives true and "no" gives false. Empty or one-character text such as "0" leaves scaling
        /// enabled.
        /// </summary>
        public bool Scaling
        {
            get
            {
                if (!(m_scaling.HasValue))
                {
                    var sParam = GetSettingFromDatabase("Scaling", null);
                    if (sParam.Length > 1)
                        this.m_scaling = (sParam.ToLower() == "true");
                    else
                        this.m_scaling = true;
                }
                return this.m_scaling.Value;
            }
        }

        //ServerIP
        public string ScalingServerIP
        {
            // Values shorter than two characters fall back to 127.0.0.1.
            get
            {
                if ((m_scalingsystemserverip == null))
                {
                    var sParam = GetSettingFromDatabase("ScalingServerIP", null);
                    if (sParam.Length > 1)
                        this.m_scalingsystemserverip = sParam;
                    else
                        this.m_scalingsystemserverip = "127.0.0.1";
                }
                return this.m_scalingsystemserverip;
            }
        }

        /// <summary>
        /// Values shorter than two characters give 7175. Longer text must be an integer.
        /// </summary>
        public int ScalingServerPort
        {
            get
            {
                if (!(this.m_scalingserverport.HasValue))
                {
                    var sParam = GetSettingFromDatabase("ScalingServerPort", null);
                    if (sParam.Length > 1)
                        this.m_scalingserverport = Convert.ToInt32(sParam);
                    else
                        this.m_scalingserverport = 7175;
                }
                return this.m_scalingserverport.Value;
            }
        }

        /// <summary>
        /// Any non-empty text is parsed as an integer; empty text gives 3.
        /// </summary>
        public int MinScalingDisplaySeconds
        {
            get
            {
                if (!this.m_minScalingDisplaySeconds.HasValue)
                {
                    var sDays = GetSettingFromDatabase("MinScalingDisplaySeconds", null);
                    if (sDays.Length > 0)
                        this.m_minScalingDisplaySeconds = Convert.ToInt32(sDays);
                    else
                        this.m_minScalingDisplaySeconds = 3;
                }

                return this.m_minScalingDisplaySeconds.Value;

            }
        }

        /// <summary>
        /// Any non-empty text is parsed as an integer; empty text gives 10.
        /// </summary>
        public int MaxScalingDisplaySeconds
        {
            get
            {
                if (!this.m_maxScalingDisplaySeconds.HasValue)
                {
                    var sDays = GetSettingFromDatabase("MaxScalingDisplaySeconds", null);
                    if (sDays.Length > 0)
                        this.m_maxScalingDisplaySeconds = Convert.ToInt32(sDays);
                    else
                        this.m_maxScalingDisplaySeconds = 10;
                }

                return this.m_maxScalingDisplaySeconds.Value;

            }
        }


        #endregion

        #region Dispensingsystem CMD
                
        /// <summary>
        /// Stored text of two or more characters is upper-cased before caching; shorter text gives
        /// "[PPP]". DispensingSystemPluFormat is derived from this value.
        /// </summary>
        public string DispensingSystemCMDSetup
        {
            get
            {
                if ((this.m_dispensingsystemcmdsetup == null))
                {
                    var sParam = GetSettingFromDatabase("DispensingSystemCMDSetup", null);
                    if (sParam.Length > 1)
                        this.m_dispensingsystemcmdsetup = sParam.ToUpper();
                    else
                        this.m_dispensingsystemcmdsetup = "[PPP]";
                }
                return this.m_dispensingsystemcmdsetup;
            }
        }

        /// <summary>
        /// Builds one '0' per 'P' in DispensingSystemCMDSetup. The default "[PPP]" gives "000", and
        /// "[PPPPP]" gives "00000". Because the setup is upper-cased, a lowercase p in the stored
        /// text also counts. A setup without P yields an empty string, which is still cached.
        /// </summary>
        public string DispensingSystemPluFormat
        {
            get
            {
                if ((this.m_dispensingsystempluformat == null))
                {
                    m_dispensingsystempluformat = new string('0',DispensingSystemCMDSetup.Count(x => x == 'P'));
                }
                return this.m_dispensingsystempluformat;
            }
        }

        /// <summary>
        /// Text shorter than two characters gives false. Longer text must be a boolean literal for
        /// Convert.ToBoolean.
        /// </summary>
        public bool CancelDispensingSystemOnErrror
        {
            get
            {
                if (!(this.m_canceldispensingsystemonerrror.HasValue))
                {
                    var sParam = GetSettingFromDatabase("CancelDispensingSystemOnErrror", null);
                    if (sParam.Length > 1)
                        this.m_canceldispensingsystemonerrror = Convert.ToBoolean(sParam);
                    else
                        this.m_canceldispensingsystemonerrror = false;
                }
                return this.m_canceldispensingsystemonerrror.Value;
            }
        }

        #endregion 

        #region Fiscal Settings
        /// <summary>
        /// Forces the key to exactly 32 characters. Shorter text is left-padded with '0', so "ABC"
        /// becomes 29 zeros followed by "ABC". Longer text keeps only its first 32 characters. Text
        /// under two characters uses a built-in 32-character value.
        /// </summary>
        public string SignatureKey
        {
            get
            {
                if ((this.m_signaturekey == null))
                {
                    var sParam = GetSettingFromDatabase("SignatureKey", null);
                    if (sParam.Length > 1)
                        this.m_signaturekey = sParam.PadLeft(32, '0').Substring(0, 32);
                    else
                        this.m_signaturekey = "12345678901234567890123456789012";
                }
                return this.m_signaturekey;
            }
        }

        /// <summary>
        /// Encodes SignatureKey as UTF-8 once. An empty array in the field marks the bytes as not
        /// yet built. A pure ASCII key gives 32 bytes, while non-ASCII characters take more than
        /// one byte each.
        /// </summary>
        public byte[] SignatureKeyBytes
        {
            get
            {
                if ((this.m_signaturekeybytes.Length == 0))
                {
                    this.m_signaturekeybytes = System.Text.Encoding.UTF8.GetBytes(this.SignatureKey);
                }
                return this.m_signaturekeybytes;
            }
        }

        #region Fiskalsignatur/QR Code

        /// <summary>
        /// Text shorter than two characters gives false. Longer text is converted with
        /// Convert.ToBoolean.
        /// </summary>
        public bool PrintQR
        {
            get
            {
                if (!(m_printqr.HasValue))
                {
                    var sParam = GetSettingFromDatabase("PrintQR", null);
                    if (sParam.Length > 1)
                        this.m_printqr = Convert.ToBoolean(sParam);
                    else
                        this.m_printqr = false;
                }
                return this.m_printqr.Value;
            }
        }

        #region FiskalTrust
        /// <summary>
        /// Defaults to true, so this stays enabled unless a boolean literal of two or more
        /// characters such as "false" is stored.
        /// </summary>
        public bool RunFiskaltrust
        {
            get
            {
                if (!this.m_runFiskalTrust.HasValue)
                {
                    var sParam = GetSettingFromDatabase("RunFiskaltrust", null);
                    if (sParam.Length > 1)
                        this.m_runFiskalTrust = Convert.ToBoolean(sParam);
                    else
                        this.m_runFiskalTrust = true;
                }
                return this.m_runFiskalTrust.Value;
            }
        }

        public double QRWitdh
        {
            get
            {
                if (!(m_qrwidth.HasValue))
                {
                    var sParam = GetSettingFromDatabase("QRWidth", null);
                    if (sParam.Length > 0)
                        this.m_qrwidth = Convert.ToDouble(sParam) / 100;
                    else
                        this.m_qrwidth = 0.75;
                }
                return this.m_qrwidth.Value;
            }
        }

        /// <summary>
        /// Text shorter than two characters gives "00000000"; otherwise the stored text is used
        /// unchanged.
        /// </summary>
        public string PosIdentificationNr
        {
            get
            {
                if ((this.m_posidentificationnr == null))
                {
                    var sParam = GetSettingFromDatabase("PosIdentificationNr", null);
                    if (sParam.Length > 1)
                        this.m_posidentificationnr = sParam;
                    else
                        this.m_posidentificationnr = "00000000";
                }
                return this.m_posidentificationnr;
            }
        }

        /// <summary>
        /// Same rule as PosIdentificationNr: under two characters gives "00000000".
        /// </summary>
        public string SerialNumberOfSignature
        {
            get
            {
                if ((this.m_serialnumberofsignature == null))
                {
                    var sParam = GetSettingFromDatabase("SerialNumberOfSignature", null);
                    if (sParam.Length > 1)
                        this.m_serialnumberofsignature = sParam;
                    else
                        this.m_serialnumberofsignature = "00000000";
                }
                return this.m_serialnumberofsignature;
            }
        }

        //Fiskaltrust Data
        public string FiskalTrustAccountID
        {
            // Text shorter than two characters gives "-". That placeholder is cached like a real
            // value.
            get
            {
                if ((this.m_ft_AccountID == null))
                {
                    var sParam = GetSettingFromDatabase("FT_AccountID", null);
                    if (sParam.Length > 1)
                        this.m_ft_AccountID = sParam;
                    else
                        this.m_ft_AccountID = "-";
                }
                return this.m_ft_AccountID;
            }
        }

        /// <summary>
        /// Falls back to "-" under the same two-character rule as FiskalTrustAccountID.
        /// </summary>
        public string FiskalTrustAccessToken
        {
            get
            {
                if ((this.m_ft_AccessToken == null))
                {
                    var sParam = GetSettingFromDatabase("FT_AccessToken", null);
                    if (sParam.Length > 1)
                        this.m_ft_AccessToken = sParam;
                    else
                        this.m_ft_AccessToken = "-";
                }
                return this.m_ft_AccessToken;
            }
        }

        /// <summary>
        /// Falls back to "-" under the same two-character rule.
        /// </summary>
        public string FiskalTrustCashboxId
        {
            get
            {
                if ((this.m_ft_CashboxId == null))
                {
                    var sParam = GetSettingFromDatabase("FT_CashboxId", null);
                    if (sParam.Length > 1)
                        this.m_ft_CashboxId = sParam;
                    else
                        this.m_ft_CashboxId = "-";
                }
                return this.m_ft_CashboxId;
            }
        }

        /// <summary>
        /// Falls back to "-" under the same two-character rule.
        /// </summary>
        public string FiskalTrustCashboxAccessToken
        {
            get
            {
                if ((this.m_ft_CashboxAccessToken == null))
                {
                    var sParam = GetSettingFromDatabase("FT_CashboxAccessToken", null);
                    if (sParam.Length > 1)
                        this.m_ft_CashboxAccessToken = sParam;
                    else
                        this.m_ft_CashboxAccessToken = "-";
                }
                return this.m_ft_CashboxAccessToken;
            }
        }

        /// <summary>
        /// Falls back to "-" under the same two-character rule; the stored text is not checked for
        /// URL form.
        /// </summary>
        public string FiskalTrustCashboxUrl
        {
            get
            {
                if ((this.m_ft_CashboxUrl == null))
                {
                    var sParam = GetSettingFromDatabase("FT_CashboxUrl", null);
                    if (sParam.Length > 1)
                        this.m_ft_CashboxUrl = sParam;
                    else
                        this.m_ft_CashboxUrl = "-";
                }
                return this.m_ft_CashboxUrl;
            }
        }

        /// <summary>
        /// Unlike the neighbouring keys with an FT_ prefix, this one reads
        /// "FiskalTrustRetrySignIntervall". Empty text gives 0, and other text must be an integer.
        /// </summary>
        public int FiskalTrustRetrySignIntervall
        {
            get
            {
                if (!(this.m_ft_RetrySignIntervall.HasValue))
                {
                    var sParam = GetSettingFromDatabase("FiskalTrustRetrySignIntervall", null);
                    if (sParam.Length > 0)
                        this.m_ft_RetrySignIntervall = Convert.ToInt32(sParam);
                    else
                        this.m_ft_RetrySignIntervall = 0;
                }
                return this.m_ft_RetrySignIntervall.Value;
            }
        }

        /// <summary>
        /// Reads FT_ZeroBillIntervall. Empty text gives 0, and other text must be an integer.
        /// </summary>
        public int FiskalTrustZeroBillIntervall
        {
            get
            {
                if (!(this.m_ft_ZeroBillIntervall.HasValue))
                {
                    var sParam = GetSettingFromDatabase("FT_ZeroBillIntervall", null);
                    if (sParam.Length > 0)
                        this.m_ft_ZeroBillIntervall = Convert.ToInt32(sParam);
                    else
                        this.m_ft_ZeroBillIntervall = 0;
                }
                return this.m_ft_ZeroBillIntervall.Value;
            }
        }

        /// <summary>
        /// Any non-empty text is parsed with Convert.ToInt32, so "14" gives 14. Non-numeric text
        /// throws without caching.
        /// </summary>
        public int DEP7BackupInterval
        {
            get
            {
                if (!m_dEP7BackupInterval.HasValue)
                {
                    var sDays = GetSettingFromDatabase("DEP7BackupInterval", null);
                    if (sDays.Length > 0)
                        this.m_dEP7BackupInterval = Convert.ToInt32(sDays);
                    else
                        this.m_dEP7BackupInterval = 7; //default after every week
                }

                return this.m_dEP7BackupInterval.Value;
            }
        }
        #endregion

        #endregion
        #endregion
        
    }
}
