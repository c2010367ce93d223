namespace privitix.classes
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Text.RegularExpressions;

    public partial class Settings
    {
        /// <summary>
        /// Reads the setting once and caches it. Any exception from the read or the conversion,
        /// such as an empty or non-numeric string, is swallowed and 5 is cached instead, while a
        /// null string converts to 0 without an exception. Because the fallback is cached too, a
        /// later change in the database is not picked up by this getter.
        /// </summary>
        public int CustomersPerRow
        {
            get
            {
                if (!m_customersperrow.HasValue)
                {
                    try
                    {
                        m_customersperrow = Convert.ToInt32(GetSettingFromDatabase("CustomersPerRow"));
                    }
                    catch
                    {
                        m_customersperrow = 5;
                    }
                }
                return m_customersperrow.Value;
            }
        }

        /// <summary>
        /// Same read-once pattern as CustomersPerRow; a failed read or conversion caches 10.
        /// </summary>
        public int CustomersPerColumn
        {
            get
            {
                if (!m_customerspercolumn.HasValue)
                {
                    try
                    {
                        m_customerspercolumn = Convert.ToInt32(GetSettingFromDatabase("CustomersPerColumn"));
                    }
                    catch
                    {
                        m_customerspercolumn = 10;
                    }
                }
                return m_customerspercolumn.Value;
            }
        }

        /// <summary>
        /// A failed read or conversion caches 100; a number above Int32.MaxValue also ends here,
        /// because the OverflowException is caught like any other.
        /// </summary>
        public int MaxCustomerButtons
        {
            get
            {
                if (!m_maxcustomerbuttons.HasValue)
                {
                    try
                    {
                        m_maxcustomerbuttons = Convert.ToInt32(GetSettingFromDatabase("MaxCustomerButtons"));
                    }
                    catch
                    {
                        m_maxcustomerbuttons = 100;
                    }
                }
                return m_maxcustomerbuttons.Value;
            }
        }

        /// <summary>
        /// Only the exact lowercase string "true" enables this; "True", "TRUE", "1", an empty
        /// string or null all cache false. This is stricter than the properties below that use
        /// Convert.ToBoolean, which ignore case.
        /// </summary>
        public bool ShowAddressInListView
        {
            get
            {
                if (!m_showAddressInListView.HasValue)
                {
                    string s = GetSettingFromDatabase("ShowAddressInListView");
                    m_showAddressInListView = s == "true";
                }
                return m_showAddressInListView.Value;
            }
        }

        /// <summary>
        /// Same exact-match rule as ShowAddressInListView: only "true" gives true.
        /// </summary>
        public bool ShowAddressInButton
        {
            get
            {
                if (!m_showAddressInButton.HasValue)
                {
                    string s = GetSettingFromDatabase("ShowAddressInButton");
                    m_showAddressInButton = s == "true";
                }
                return m_showAddressInButton.Value;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on "true"; every other value caches false.
        /// </summary>
        public bool ShowTelefonInListView
        {
            get
            {
                if (!m_showTelefonInListView.HasValue)
                {
                    string s = GetSettingFromDatabase("ShowTelefonInListView");
                    m_showTelefonInListView = s == "true";
                }
                return m_showTelefonInListView.Value;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on "true", as for the other Show flags.
        /// </summary>
        public bool ShowTelefonInButton
        {
            get
            {
                if (!m_showTelefonInButton.HasValue)
                {
                    string s = GetSettingFromDatabase("ShowTelefonInButton");
                    m_showTelefonInButton = s == "true";
                }
                return m_showTelefonInButton.Value;
            }
        }

        public int DefaultTable
        {
            get
            {
                if (!m_defaulttable.HasValue)
                {
                    // The setting string comes from DefaultTableDescription, so both properties
                    // share one read of the DefaultTable setting.
                    string tableNr = DefaultTableDescription;
                    // An empty setting means no default table and caches 0 without running a
                    // query.
                    if (tableNr == String.Empty)
                    {
                        m_defaulttable = 0;
                    }
                    else
                    {
                        try
                        {
                            // The setting is passed to GlobalVars.SQLCommand.DefaultTable to build
                            // a query for the local database, and its scalar result is converted
                            // to an int.
                            m_defaulttable = Convert.ToInt32(
                                GlobalVars.DataBase.ExecuteScalar(
                                    GlobalVars.SQLCommand.DefaultTable(tableNr),
                                    DataBase.DatabaseType.LocaleDatabase));
                        }
                        catch
                        {
                            // A failing query or an unconvertible result also caches 0, so callers
                            // cannot tell it apart from an empty setting, and the query is not
                            // retried.
                            m_defaulttable = 0;
                        }
                    }
                }
                return m_defaulttable.Value;
            }
        }

        /// <summary>
        /// Caches the DefaultTable setting string as read; both branches store the same text, so an
        /// empty setting is cached as String.Empty and not read again.
        /// </summary>
        public string DefaultTableDescription
        {
            get
            {
                if (m_defaulttabledesc == null)
                {
                    string tableNr = GetSettingFromDatabase("DefaultTable");
                    if (tableNr == String.Empty)
                    {
                        m_defaulttabledesc = String.Empty;
                    }
                    else
                    {
                        m_defaulttabledesc = tableNr;
                    }
                }
                return m_defaulttabledesc;
            }
        }

        /// <summary>
        /// An empty setting caches 0. There is no exception handler, so a non-numeric value throws
        /// FormatException, nothing is cached, and the next read queries the database again.
        /// </summary>
        public int TableColumns
        {
            get
            {
                if (!m_tablecolumns.HasValue)
                {
                    string columns = GetSettingFromDatabase("TableColumns");
                    if (columns == String.Empty)
                    {
                        m_tablecolumns = 0;
                    }
                    else
                    {
                        m_tablecolumns = Convert.ToInt32(columns);
                    }
                }
                return m_tablecolumns.Value;
            }
        }

        public Color TableNoOrderColor
        {
            get
            {
                if (!m_tablenoordercolor.HasValue)
                {
                    string colorString = GetSettingFromDatabase("TableNoOrderColor");
                    // The pattern accepts a '#' followed by exactly three or six hex digits in
                    // either case, such as "#abc" or "#A1B2C3". Values like "abc", "#abcd", a
                    // named colour such as "red", or an empty string fail, and the default is
                    // used.
                    Regex validHexColorString = new Regex("^#(?:[0-9a-fA-F]{3}){1,2}$");
                    if (colorString == String.Empty || !validHexColorString.IsMatch(colorString))
                    {
                        colorString = "#60A917";
                    }
                    // ColorTranslator.FromHtml reads the three-digit form by doubling each digit,
                    // so "#abc" becomes R=0xAA, G=0xBB, B=0xCC. Since colorString is either a
                    // regex match or the constant default, this call only sees hex strings.
                    m_tablenoordercolor = ColorTranslator.FromHtml(colorString);
                }
                return m_tablenoordercolor.Value;
            }
        }

        /// <summary>
        /// Same validation and fallback as TableNoOrderColor, with its own default.
        /// </summary>
        public Color TableWithOrderColor
        {
            get
            {
                if (!m_tablewithordercolor.HasValue)
                {
                    string colorString = GetSettingFromDatabase("TableWithOrderColor");
                    Regex validHexColorString = new Regex("^#(?:[0-9a-fA-F]{3}){1,2}$");
                    if (colorString == String.Empty || !validHexColorString.IsMatch(colorString))
                    {
                        colorString = "#FA6800";
                    }
                    m_tablewithordercolor = ColorTranslator.FromHtml(colorString);
                }
                return m_tablewithordercolor.Value;
            }
        }

        /// <summary>
        /// Same validation and fallback as TableNoOrderColor, with its own default.
        /// </summary>
        public Color TableOrderWarningColor
        {
            get
            {
                if (!m_tableorderwarningcolor.HasValue)
                {
                    string colorString = GetSettingFromDatabase("TableOrderWarningColor");
                    Regex validHexColorString = new Regex("^#(?:[0-9a-fA-F]{3}){1,2}$");
                    if (colorString == String.Empty || !validHexColorString.IsMatch(colorString))
                    {
                        colorString = "#E51400";
                    }
                    m_tableorderwarningcolor = ColorTranslator.FromHtml(colorString);
                }
                return m_tableorderwarningcolor.Value;
            }
        }

        /// <summary>
        /// Formats the cached colour as "#RRGGBB" with two uppercase hex digits per channel and no
        /// alpha; for R=10, G=255, B=0 the result is "#0AFF00". A setting of "#abc" comes back as
        /// "#AABBCC", so this string may differ in form from the stored setting.
        /// </summary>
        public string TableNoOrderColorHtml
        {
            get
            {
                if (m_tablenoordercolorHtml == null)
                {
                    m_tablenoordercolorHtml = "#" + this.TableNoOrderColor.R.ToString("X2") + this.TableNoOrderColor.G.ToString("X2") + this.TableNoOrderColor.B.ToString("X2");
                }
                return m_tablenoordercolorHtml;
            }
        }

        /// <summary>
        /// Same "#RRGGBB" formatting as TableNoOrderColorHtml, built from TableWithOrderColor and
        /// cached.
        /// </summary>
        public string TableWithOrderColorHtml
        {
            get
            {
                if (m_tablewithordercolorHtml == null)
                {
                    m_tablewithordercolorHtml = "#" + this.TableWithOrderColor.R.ToString("X2") + this.TableWithOrderColor.G.ToString("X2") + this.TableWithOrderColor.B.ToString("X2");
                }
                return m_tablewithordercolorHtml;
            }
        }

        /// <summary>
        /// Same "#RRGGBB" formatting, built from TableOrderWarningColor and cached.
        /// </summary>
        public string TableOrderWarningColorHtml
        {
            get
            {
                if (m_tableorderwarningcolorHtml == null)
                {
                    m_tableorderwarningcolorHtml = "#" + this.TableOrderWarningColor.R.ToString("X2") + this.TableOrderWarningColor.G.ToString("X2") + this.TableOrderWarningColor.B.ToString("X2");
                }
                return m_tableorderwarningcolorHtml;
            }
        }

        /// <summary>
        /// Caches the raw setting with no default; InvoiceCancelTableId uses it as the key for its
        /// lookup.
        /// </summary>
        public string InvoiceCancelTableNr
        {
            get
            {
                if (m_invoiceCancelTableNr == null)
                {
                    string tableNr = GetSettingFromDatabase("InvoiceCancelTableNr");
                    m_invoiceCancelTableNr = tableNr;
                }
                return m_invoiceCancelTableNr;
            }
        }

        public int InvoiceCancelTableId
        {
            get
            {
                if (!m_invoiceCancelTableId.HasValue)
                {
                    // An empty or null table number caches 0 without a query.
                    if (String.IsNullOrEmpty(InvoiceCancelTableNr))
                    {
                        m_invoiceCancelTableId = 0;
                    }
                    else
                    {
                        // The lookup runs against the local database with no exception handler, so
                        // a failing query reaches the caller and leaves the field unset for a
                        // retry. A null result converts to 0.
                        string strId =
                            GlobalVars.DataBase.ExecuteScalar(
                                GlobalVars.SQLCommand.InvoiceCancelTableId(InvoiceCancelTableNr),
                                DataBase.DatabaseType.LocaleDatabase);
                        m_invoiceCancelTableId = Convert.ToInt32(strId);
                    }
                }
                return m_invoiceCancelTableId.Value;
            }
        }

        /// <summary>
        /// Caches the raw setting string; no default is applied.
        /// </summary>
        public string PrinterNextCourse
        {
            get
            {
                if (m_printerNextCourse == null)
                {
                    string printer = GetSettingFromDatabase("PrinterNextCourse");
                    m_printerNextCourse = printer;
                }
                return m_printerNextCourse;
            }
        }

        /// <summary>
        /// Only the exact string "true" makes this a mobile host; every other value, including
        /// "True", caches false.
        /// </summary>
        public bool IsMobileHost
        {
            get
            {
                if (!m_ismobilehost.HasValue)
                {
                    string mobilehost = GetSettingFromDatabase("IsMobileHost");
                    if (mobilehost == String.Empty || mobilehost != "true")
                    {
                        m_ismobilehost = false;
                    }
                    else
                    {
                        m_ismobilehost = true;
                    }
                }
                return m_ismobilehost.Value;
            }

            // The setter replaces the cached value, so later reads skip the database. PrinterName
            // reads this property only when it first resolves, so a change made after PrinterName
            // is cached does not alter the printer choice.
            set
            {
                this.m_ismobilehost = value;
            }
        }

        /// <summary>
        /// The default is the reverse of IsMobileHost: anything other than the exact string
        /// "false", including an empty value or "False", caches true.
        /// </summary>
        public bool IsMainMobileHost
        {
            get
            {
                if (!m_ismainmobilehost.HasValue)
                {
                    string mobilehost = GetSettingFromDatabase("IsMainMobileHost");
                    if (mobilehost == String.Empty || mobilehost != "false")
                    {
                        m_ismainmobilehost = true;
                    }
                    else
                    {
                        m_ismainmobilehost = false;
                    }
                }
                return m_ismainmobilehost.Value;
            }

            // Replaces the cached value in memory; later reads return it without a database call.
            set
            {
                this.m_ismainmobilehost = value;
            }
        }

        public int MobileBookingTimeOut
        {
            get
            {
                if (!m_mobileBookingTimeOut.HasValue)
                {
                    string strBookingTimeOut = GetSettingFromDatabase("MobileBookingTimeOut");
                    if (strBookingTimeOut == String.Empty)
                    {
                        // With an empty setting the default is 15 × 60 × 1000 = 900000 ms.
                        m_mobileBookingTimeOut = 15 * 60 * 1000; // ms
                    }
                    else
                    {
                        // A stored value is used as is, with no conversion to the millisecond unit
                        // of the default. A non-numeric value throws FormatException and is not
                        // cached.
                        m_mobileBookingTimeOut = Convert.ToInt32(strBookingTimeOut);
                    }
                }
                return m_mobileBookingTimeOut.Value;
            }
        }

        public int MobileQueueInterval
        {
            get
            {
                if (!m_mobileQueueInterval.HasValue)
                {
                    string strQueueInterval = GetSettingFromDatabase("MobileQueueInterval");
                    if (strQueueInterval == String.Empty)
                    {
                        m_mobileQueueInterval = 10000; // 10 seconds
                    }
                    else
                    {
                        // A stored value is used unchanged; non-numeric text throws
                        // FormatException, and the next read tries again.
                        m_mobileQueueInterval = Convert.ToInt32(strQueueInterval);
                    }
                }
                return m_mobileQueueInterval.Value;
            }
        }

        public int MobileQueuePort
        {
            get
            {
                if (!m_mobileQueuePort.HasValue)
                {
                    string strQueuePort = GetSettingFromDatabase("MobileQueuePort");
                    if (strQueuePort == String.Empty)
                    {
                        // An empty setting falls back to port 7181; a stored value is used without
                        // any range check.
                        m_mobileQueuePort = 7181;
                    }
                    else
                    {
                        m_mobileQueuePort = Convert.ToInt32(strQueuePort);
                    }
                }
                return m_mobileQueuePort.Value;
            }
        }

        public bool MobileLockTill
        {
            get
            {
                if (!m_mobileLockTill.HasValue)
                {
                    string strMobileLockTill = GetSettingFromDatabase("MobileLockTill");
                    // Exact match on "true" only; "True" or any other text caches false.
                    if (strMobileLockTill == String.Empty || strMobileLockTill != "true")
                    {
                        m_mobileLockTill = false;
                    }
                    else
                    {
                        m_mobileLockTill = true;
                    }
                }
                return m_mobileLockTill.Value;
            }
        }

        public string MobileUseAreas
        {
            get
            {
                if (m_mobileuseareas == null)
                {
                    string mobileuseareas = GetSettingFromDatabase("MobileUseAreas");
                    // An empty setting becomes "0".
                    if (mobileuseareas == String.Empty)
                    {
                        m_mobileuseareas = "0";
                    }
                    else
                    {
                        // Semicolon-separated entries become a comma-separated list, e.g. "1;4;9"
                        // becomes "1,4,9". MobileValidTableList passes this string to
                        // GlobalVars.SQLCommand.TableList.
                        m_mobileuseareas = mobileuseareas.Replace(";", ",");
                    }
                }
                return m_mobileuseareas;
            }
        }

        public List<int> MobileValidTableList
        {
            get
            {
                if (m_mobileValidTableList == null)
                {
                    m_mobileValidTableList = new List<int>();
                    // The table list is read from the local database once, using MobileUseAreas,
                    // and cached for all later reads.
                    DataTable tbl =
                        GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.TableList(MobileUseAreas), DataBase.DatabaseType.LocaleDatabase);
                    foreach (DataRow row in tbl.Rows)
                    {
                        // Each row's ID_Table column is converted to int; a DBNull value there
                        // would throw InvalidCastException.
                        m_mobileValidTableList.Add(
                            Convert.ToInt32(row["ID_Table"]));
                    }
                    // The DataTable is disposed once its IDs are copied, since only the int list
                    // is kept.
                    tbl.Dispose();
                }
                // The same List instance is returned on every read, so a caller that modifies it
                // changes it for all callers.
                return m_mobileValidTableList;
            }
        }

        public bool OpenWindowsKeyboard
        {
            get
            {
                if (!m_openwindowskeyboard.HasValue)
                {
                    // Convert.ToBoolean accepts "true" or "false" in any case and maps null to
                    // false. An empty or other string throws FormatException, which is not caught,
                    // so nothing is cached.
                    m_openwindowskeyboard = Convert.ToBoolean(GetSettingFromDatabase("OpenWindowsKeyboard"));
                }
                return m_openwindowskeyboard.Value;
            }
        }

        public char EANPrefix
        {
            get
            {
                if (!m_eanprefix.HasValue)
                {
                    string mail = GetSettingFromDatabase("EANPrefix");
                    // A null or empty setting caches '$'.
                    if (mail == null || mail.Length == 0)
                    {
                        m_eanprefix = '$';
                    }
                    else
                    {
                        // Convert.ToChar needs a string of exactly one character, so "#" works,
                        // while "##" throws FormatException and leaves the prefix uncached.
                        m_eanprefix = Convert.ToChar(mail);
                    }
                }
                return m_eanprefix.Value;
            }
        }

        public string EANSuffix
        {
            get
            {
                if (m_eansuffix == null)
                {
                    string mail = GetSettingFromDatabase("EANSuffix");
                    if (mail == null || mail.Length == 0)
                    {
                        // The default suffix is a single line-feed character.
                        m_eansuffix = "\n";
                    }
                    else
                    {
                        m_eansuffix = mail;
                    }
                }
                return m_eansuffix;
            }
        }

        public string CustomerPrefix
        {
            get
            {
                if (m_customerPrefix == null)
                {
                    m_customerPrefix = GetSettingFromDatabase("CustomerPrefix");
                }

                // This check sits outside the null test, so an empty value read from the database
                // is replaced by "[C". The replacement is non-null and stays cached, so the
                // database is not read again.
                if (String.IsNullOrEmpty(m_customerPrefix))
                    m_customerPrefix = "[C"; 

                return m_customerPrefix;
            }
        }

        public string CustomerSuffix
        {
            get
            {
                if (m_customerSuffix == null)
                {
                    m_customerSuffix = GetSettingFromDatabase("CustomerSuffix");
                }

                // Same as CustomerPrefix, with "]" as the replacement.
                if (String.IsNullOrEmpty(m_customerSuffix))
                    m_customerSuffix = "]";

                return m_customerSuffix;
            }
        }

        public bool CustomerViewAdminOnly
        {
            get
            {
                if (!m_customerViewAdminOnly.HasValue)
                {
                    string s = GetSettingFromDatabase("CustomerViewAdminOnly");
                    // An empty or null setting caches false; otherwise the comparison is exact and
                    // case-sensitive, so "True" also caches false.
                    if (String.IsNullOrEmpty(s))
                        m_customerViewAdminOnly = false;
                    else
                        m_customerViewAdminOnly = s.Equals("true");
                }

                return m_customerViewAdminOnly.Value;
            }
        }

        public bool EanToPlu
        {
            get
            {
                if (!m_eanToPlu.HasValue)
                {
                    string mail = GetSettingFromDatabase("EanToPlu");
                    // As with IsMainMobileHost, an empty or null value turns this on.
                    if (mail == null || mail.Length == 0)
                    {
                        m_eanToPlu = true;
                    }
                    else
                    {
                        // Any other value goes through Convert.ToBoolean, so text other than
                        // "true" or "false" (in any case) throws FormatException.
                        m_eanToPlu = Convert.ToBoolean(mail);
                    }
                }
                return m_eanToPlu.Value;
            }
        }

        public int TablePrint
        {
            get
            {
                if (!m_tableprint.HasValue)
                {
                    // No guard: a null setting converts to 0, while an empty or non-numeric one
                    // throws FormatException and stays uncached.
                    m_tableprint = Convert.ToInt32(GetSettingFromDatabase("tableprint"));
                }
                return m_tableprint.Value;
            }
        }

        public string SupportAmountFilePath
        {
            get
            {
                if (m_supportamountfilepath == null)
                {
                    // Caches the raw path string with no default.
                    m_supportamountfilepath = GetSettingFromDatabase("SupportAmountFilePath");
                }
                return m_supportamountfilepath;
            }
        }

        public bool MonthSupport
        {
            get
            {
                if(!m_monthsupport.HasValue)
                {
                    string s = GetSettingFromDatabase("MonthSupport");
                    // An empty or null setting caches false. Other text is parsed by
                    // Convert.ToBoolean and throws unless it is "true" or "false" in any case.
                    if (string.IsNullOrEmpty(s))
                        m_monthsupport = false;
                    else
                        m_monthsupport = Convert.ToBoolean(s);
                }

                return m_monthsupport.Value;
            }
        }

        public int[] MonthSupportEmployeeGroups
        {
            get
            {
                if (m_monthsupportemployeegroups == null)
                {
                    string s = GetSettingFromDatabase("MonthSupportEmployeeGroups");
                    if (s == null || s.Length == 0)
                    {
                        // An empty or null setting returns a fresh empty array that is not cached.
                        // Each such call reads the setting again, and each caller gets its own
                        // array.
                        return new int[] { };
                    }
                    else
                    {
                        string[] eg = s.Split(new char[] { ',' });

                        // Entries that fail to parse become 0, because TryParse sets its out value
                        // to 0; TryParse also allows surrounding spaces. For "3, 5,x" the result
                        // is {3, 5, 0}, and "3,,5" gives {3, 0, 5}.
                        m_monthsupportemployeegroups =
                            Array.ConvertAll(eg, new Converter<string, int>(p => { int id; Int32.TryParse(p, out id); return id; }));

                        return m_monthsupportemployeegroups;
                    }
                }
                else
                {
                    // Once cached, the same array instance is returned each time, so a caller that
                    // changes its elements changes them for all later callers.
                    return m_monthsupportemployeegroups;
                }
            }
        }

        public bool MonthSupportShots
        {
            get
            {
                if (!m_monthsupportshots.HasValue)
                {
                    // Parsed with Convert.ToBoolean without a guard: null caches false, while an
                    // empty or invalid string throws.
                    m_monthsupportshots = Convert.ToBoolean(GetSettingFromDatabase("MonthSupportShots"));
                }
                return m_monthsupportshots.Value;
            }

            // Replaces the cached flag in memory; later reads return it without a database call.
            set
            {
                this.m_monthsupportshots = value;
            }
        }

        public bool MonthCreditPersists
        {
            get
            {
                if (!m_monthcreditpersists.HasValue)
                {
                    // Same unguarded Convert.ToBoolean parsing as MonthSupportShots.
                    m_monthcreditpersists = Convert.ToBoolean(GetSettingFromDatabase("MonthCreditPersists"));
                }
                return m_monthcreditpersists.Value;
            }
        }

        public DateTime FirstMonthSupport
        {
            get
            {
                if (!m_firstmonthsupport.HasValue)
                {
                    string s = null;
                    s = GetSettingFromDatabase("FirstMonthSupport");
                    // Only a null or empty result triggers the default. Any other string is parsed by
                    // Convert.ToDateTime using the current culture.
                    if (String.IsNullOrEmpty(s))
                    {
                        // The default is the first day of the current month: on day 17,
                        // Today.AddDays(-17 + 1) = AddDays(-16) gives day 1. It is computed at the
                        // first read and cached, so it stays on that month even if the process
                        // keeps running into the next one.
                        m_firstmonthsupport = DateTime.Today.AddDays(-DateTime.Today.Day + 1);
                    }
                    else
                    {
                        m_firstmonthsupport = Convert.ToDateTime(s);
                    }
                }
                return m_firstmonthsupport.Value;
            }
        }

        public bool ShowMeal
        {
            get
            {
                if (!m_showmeal.HasValue)
                {
                    // Unguarded Convert.ToBoolean: null gives false, while an empty or invalid
                    // string throws and is not cached.
                    m_showmeal = Convert.ToBoolean(GetSettingFromDatabase("ShowMeal"));
                }
                return m_showmeal.Value;
            }
        }

        /// <summary>
        /// A non-numeric setting throws FormatException from Convert.ToInt32 and leaves the port
        /// uncached.
        /// </summary>
        public int DisplayPort
        {
            get
            {
                if (!m_displayport.HasValue)
                {
                    string setting = GetSettingFromDatabase("displayPort");
                    // An empty setting means display port 0 (no pole display).
                    if (String.IsNullOrEmpty(setting))
                        m_displayport = 0;
                    else
                        m_displayport = Convert.ToInt32(setting);
                }
                return m_displayport.Value;
            }
        }

        public string DisplaySetting
        {
            get
            {
                if (m_displaysetting == null)
                {
                    // Caches the raw setting string; no default is applied.
                    m_displaysetting = GetSettingFromDatabase("displaySetting");
                }
                return m_displaysetting;
            }
        }

        public short DisplayWait
        {
            get
            {
                if (!m_displaywait.HasValue)
                {
                    // Convert.ToInt16 limits the value to -32768 through 32767. A larger number
                    // throws OverflowException, an empty string throws FormatException, and a null
                    // string gives 0.
                    m_displaywait = Convert.ToInt16(GetSettingFromDatabase("displayWait"));
                }
                return m_displaywait.Value;
            }
        }

        public int DrawerPort
        {
            get
            {
                if (!m_drawerport.HasValue)
                {
                    string setting = GetSettingFromDatabase("drawerPort");
                    // An empty or null setting caches 0, the same rule as DisplayPort.
                    if (String.IsNullOrEmpty(setting))
                        m_drawerport = 0;
                    else
                        m_drawerport = Convert.ToInt32(setting);
                }
                return m_drawerport.Value;
            }
        }

        public string DrawerSetting
        {
            get
            {
                if (m_drawersetting == null)
                {
                    // Caches the raw setting string; no default is applied.
                    m_drawersetting = GetSettingFromDatabase("drawerSetting");
                }
                return m_drawersetting;
            }
        }

        public int DrawerOpenEvent
        {
            get
            {
                if (!m_draweropenevent.HasValue)
                {
                    string setting = GetSettingFromDatabase("DrawerOpenEvent");
                    // Only String.Empty is tested; a null result skips the test, but
                    // Convert.ToInt32 still turns it into 0.
                    if (setting == String.Empty)
                    {
                        m_draweropenevent = 0;
                    }
                    else
                    {
                        m_draweropenevent = Convert.ToInt32(setting);
                    }
                }
                return m_draweropenevent.Value;
            }
        }

        public int InvoicePrint
        {
            get
            {
                if (!m_invoiceprint.HasValue)
                {
                    // No guard: null gives 0, while an empty or non-numeric setting throws
                    // FormatException.
                    m_invoiceprint = Convert.ToInt32(GetSettingFromDatabase("invoiceprint"));
                }
                return m_invoiceprint.Value;
            }
        }

        public int MaxInvoiceDay
        {
            get
            {
                if (!m_maxinvoicedayprint.HasValue)
                {
                    string maxDays = GetSettingFromDatabase("MaxInvoiceDay");
                    // A null result is not equal to String.Empty, so it goes to Convert.ToInt32
                    // and yields 0 instead of the default 7.
                    if (maxDays != String.Empty)
                    {
                        m_maxinvoicedayprint = Convert.ToInt32(maxDays);
                    }
                    else
                    {
                        m_maxinvoicedayprint = 7; // 7 days default
                    }
                }
                return m_maxinvoicedayprint.Value;
            }
        }

        public int TopInvoicePrint
        {
            get
            {
                if (!m_topinvoiceprint.HasValue)
                {
                    string top = GetSettingFromDatabase("TopInvoicePrint");
                    // As with MaxInvoiceDay, only an empty string gets the default 500; a null
                    // result converts to 0.
                    if (top != String.Empty)
                    {
                        m_topinvoiceprint = Convert.ToInt32(top);
                    }
                    else
                    {
                        m_topinvoiceprint = 500; // default
                    }
                }
                return m_topinvoiceprint.Value;
            }
        }

        public int MenueColumns
        {
            get
            {
                if (!m_menuecolumns.HasValue)
                {
                    // Parsed without any fallback: a null setting gives 0, while an empty or
                    // non-numeric one throws FormatException and leaves the value uncached.
                    m_menuecolumns = Convert.ToInt32(GetSettingFromDatabase("MenueColumns"));
                }
                return m_menuecolumns.Value;
            }
        }


        public int MenueRows
        {
            get
            {
                if (!m_menuerows.HasValue)
                {
                    // Same unguarded parsing as MenueColumns.
                    m_menuerows = Convert.ToInt32(GetSettingFromDatabase("MenueRows"));
                }
                return m_menuerows.Value;
            }
        }

        public int PayColumns
        {
            get
            {
                if (!m_paycolumns.HasValue)
                {
                    string setting = GetSettingFromDatabase("PayColumns");
                    // An empty or null setting caches 2; PayRows uses the same default.
                    if (String.IsNullOrEmpty(setting))
                        m_paycolumns = 2;
                    else
                        m_paycolumns = Convert.ToInt32(setting);
                }
                return m_paycolumns.Value;
            }
        }

        public int PayRows
        {
            get
            {
                if (!m_payrows.HasValue)
                {
                    string setting = GetSettingFromDatabase("PayRows");
                    // An empty or null setting caches 2, matching PayColumns.
                    if (String.IsNullOrEmpty(setting))
                        m_payrows = 2;
                    else
                        m_payrows = Convert.ToInt32(setting);
                }
                return m_payrows.Value;
            }
        }

        public bool RecordPax
        {
            get
            {
                if (!m_recordPax.HasValue)
                {
                    string setting = GetSettingFromDatabase("RecordPax");
                    // An empty or null setting caches false; any other text must be "true" or
                    // "false" (in any case) for Convert.ToBoolean.
                    if (String.IsNullOrEmpty(setting))
                        m_recordPax = false;
                    else
                        m_recordPax = Convert.ToBoolean(setting);
                }
                return m_recordPax.Value;
            }
        }

        public bool PaymentBookOnTable
        {
            get
            {
                if (!m_paymentBookOnTable.HasValue)
                {
                    string setting = GetSettingFromDatabase("PaymentBookOnTable");
                    // Same empty-means-false rule and Convert.ToBoolean parsing as RecordPax.
                    if (String.IsNullOrEmpty(setting))
                        m_paymentBookOnTable = false;
                    else
                        m_paymentBookOnTable = Convert.ToBoolean(setting);
                }
                return m_paymentBookOnTable.Value;
            }
        }

        /// <summary>
        /// Each of the five ProcessNameN and ProcessFileNameN properties caches its own raw setting
        /// with no default; they are reached by index through ProcessName and ProcessFileName.
        /// </summary>
        public string ProcessName1
        {
            get
            {
                if (m_processname1 == null)
                {
                    m_processname1 = GetSettingFromDatabase("ProcessName1");
                }
                return m_processname1;
            }
        }

        public string ProcessFileName1
        {
            get
            {
                if (m_processfilename1 == null)
                {
                    m_processfilename1 = GetSettingFromDatabase("ProcessFileName1");
                }
                return m_processfilename1;
            }
        }

        public string ProcessName2
        {
            get
            {
                if (m_processname2 == null)
                {
                    m_processname2 = GetSettingFromDatabase("ProcessName2");
                }
                return m_processname2;
            }
        }

        public string ProcessFileName2
        {
            get
            {
                if (m_processfilename2 == null)
                {
                    m_processfilename2 = GetSettingFromDatabase("ProcessFileName2");
                }
                return m_processfilename2;
            }
        }

        public string ProcessName3
        {
            get
            {
                if (m_processname3 == null)
                {
                    m_processname3 = GetSettingFromDatabase("ProcessName3");
                }
                return m_processname3;
            }
        }

        public string ProcessFileName3
        {
            get
            {
                if (m_processfilename3 == null)
                {
                    m_processfilename3 = GetSettingFromDatabase("ProcessFileName3");
                }
                return m_processfilename3;
            }
        }

        public string ProcessName4
        {
            get
            {
                if (m_processname4 == null)
                {
                    m_processname4 = GetSettingFromDatabase("ProcessName4");
                }
                return m_processname4;
            }
        }

        public string ProcessFileName4
        {
            get
            {
                if (m_processfilename4 == null)
                {
                    m_processfilename4 = GetSettingFromDatabase("ProcessFileName4");
                }
                return m_processfilename4;
            }
        }

        public string ProcessName5
        {
            get
            {
                if (m_processname5 == null)
                {
                    m_processname5 = GetSettingFromDatabase("ProcessName5");
                }
                return m_processname5;
            }
        }

        public string ProcessFileName5
        {
            get
            {
                if (m_processfilename5 == null)
                {
                    m_processfilename5 = GetSettingFromDatabase("ProcessFileName5");
                }
                return m_processfilename5;
            }
        }

        /// <summary>
        /// Maps an index from 1 to 5 to the matching ProcessFileNameN property; any other index,
        /// such as 0 or 6, returns null without touching the database.
        /// </summary>
        public string ProcessFileName(int i)
        {
            if (i == 1) return ProcessFileName1;
            else if (i == 2) return ProcessFileName2;
            else if (i == 3) return ProcessFileName3;
            else if (i == 4) return ProcessFileName4;
            else if (i == 5) return ProcessFileName5;
            else return null;
        }

        /// <summary>
        /// Same index mapping as ProcessFileName, for the ProcessNameN properties.
        /// </summary>
        public string ProcessName(int i)
        {
            if (i == 1) return ProcessName1;
            else if (i == 2) return ProcessName2;
            else if (i == 3) return ProcessName3;
            else if (i == 4) return ProcessName4;
            else if (i == 5) return ProcessName5;
            else return null;
        }

        public string PrinterName
        {
            get
            {
                if (m_printername == null)
                {
                    // A mobile host always takes the PrinterName database setting and ignores the
                    // user's default printer.
                    if (this.IsMobileHost)
                    {
                        m_printername = GetSettingFromDatabase("PrinterName");
                    }
                    else
                    {
                        // On other hosts a non-empty UserSettings.DefaultPrinter wins over the
                        // database setting; an empty or null one falls back to the database.
                        if (String.IsNullOrEmpty(UserSettings.DefaultPrinter))
                        {
                            m_printername = GetSettingFromDatabase("PrinterName");
                        }
                        else
                        {
                            m_printername = UserSettings.DefaultPrinter;
                        }
                    }
                }

                return m_printername;
            }
            // Assigning a value replaces the cached choice. Assigning null makes the next read
            // resolve the printer again from IsMobileHost, UserSettings and the database.
            set
            {
                m_printername = value;
            }
        }

        public string PrintFontName
        {
            get
            {
                if (m_printfontname == null)
                {
                    m_printfontname = GetSettingFromDatabase("PrintFontName");

                    // If Utils.FontExists reports the stored name as unavailable, "Arial" is
                    // cached instead, so PrintFont, PrintStatFont and PrintHeaderFont all share
                    // the same checked name.
                    if (!Utils.FontExists(m_printfontname)) m_printfontname = "Arial";
                }
                return m_printfontname;
            }
        }

        public int PrintFontSize
        {
            get
            {
                if (!m_printFontSize.HasValue)
                {
                    string size = GetSettingFromDatabase("PrintFontSize");
                    // An empty or null setting gives 8; other text must be numeric or
                    // Convert.ToInt32 throws.
                    if (!String.IsNullOrEmpty(size))
                    {
                        m_printFontSize = Convert.ToInt32(size);
                    }
                    else
                    {
                        m_printFontSize = 8;
                    }
                }
                return m_printFontSize.Value;
            }
        }

        public int PrintStatFontSize
        {
            get
            {
                if (!m_printStatFontSize.HasValue)
                {
                    string size = GetSettingFromDatabase("PrintStatFontSize");
                    // Same rule as PrintFontSize, also defaulting to 8.
                    if (!String.IsNullOrEmpty(size))
                    {
                        m_printStatFontSize = Convert.ToInt32(size);
                    }
                    else
                    {
                        m_printStatFontSize = 8;
                    }
                }
                return m_printStatFontSize.Value;
            }
        }

        /// <summary>
        /// Creates a new Font on each read, sized in points. Font is IDisposable, so each caller
        /// owns the instance it receives.
        /// </summary>
        public Font PrintFont
        {
            get
            {
                return new Font(PrintFontName, this.PrintFontSize, FontStyle.Regular);
            }
        }

        /// <summary>
        /// Same as PrintFont, but sized by PrintStatFontSize.
        /// </summary>
        public Font PrintStatFont
        {
            get
            {
                return new Font(PrintFontName, this.PrintStatFontSize, FontStyle.Regular);
            }
        }

        /// <summary>
        /// Bold font sized by HeaderFontSize, which has no fallback. A null HeaderFontSize setting
        /// gives size 0, and the Font constructor rejects a size of 0 or less with
        /// ArgumentException.
        /// </summary>
        public Font PrintHeaderFont
        {
            get
            {
                return new Font(PrintFontName, this.HeaderFontSize, FontStyle.Bold);
            }
        }

        public int HeaderFontSize
        {
            get
            {
                if (!m_headerfontsize.HasValue)
                {
                    // Unguarded: null converts to 0, while an empty or non-numeric string throws
                    // FormatException and stays uncached.
                    m_headerfontsize = Convert.ToInt32(GetSettingFromDatabase("HeaderFontSize"));
                }
                return m_headerfontsize.Value;
            }
        }

        public string FontName
        {
            get
            {
                if (m_fontname == null)
                {
                    // Caches the raw setting; unlike PrintFontName, it is not checked with
                    // Utils.FontExists and has no default.
                    m_fontname = GetSettingFromDatabase("FontName");
                }
                return m_fontname;
            }
        }

        public int FontSize
        {
            get
            {
                if (!m_fontsize.HasValue)
                {
                    try
                    {
                        m_fontsize = Convert.ToInt32(GetSettingFromDatabase("FontSize"));
                    }
                    catch
                    {
                        // Any failure in reading or converting falls back to
                        // GlobalVars.DefaultFontSize, cast to int, and caches that.
                        m_fontsize = (int)GlobalVars.DefaultFontSize;
                    }
                }
                return m_fontsize.Value;
            }
        }

        public int WebTouchFontSizeIncrease
        {
            get
            {
                if (!m_webTouchFontSizeIncrease.HasValue)
                {
                    try
                    {
                        m_webTouchFontSizeIncrease = Convert.ToInt32(GetSettingFromDatabase("WebTouchFontSizeIncrease"));
                    }
                    catch
                    {
                        // A failing read or conversion caches 0, so nothing is added.
                        m_webTouchFontSizeIncrease = 0;
                    }
                }
                return m_webTouchFontSizeIncrease.Value;
            }
        }

        public int WebTouchButtonFontSizeIncrease
        {
            get
            {
                if (!m_webTouchButtonFontSizeIncrease.HasValue)
                {
                    try
                    {
                        m_webTouchButtonFontSizeIncrease = Convert.ToInt32(GetSettingFromDatabase("WebTouchButtonFontSizeIncrease"));
                    }
                    catch
                    {
                        // A failing read or conversion caches 0, as for WebTouchFontSizeIncrease.
                        m_webTouchButtonFontSizeIncrease = 0;
                    }
                }
                return m_webTouchButtonFontSizeIncrease.Value;
            }
        }

        public string WebTouchFontFamily
        {
            get
            {
                if (m_webTouchFontFamily == null)
                {
                    try
                    {
                        m_webTouchFontFamily = GetSettingFromDatabase("WebTouchFontFamily");
                    }
                    catch
                    {
                        // If the read throws, an empty string is cached; a successful read is
                        // stored as is, even when empty.
                        m_webTouchFontFamily = String.Empty;
                    }
                }
                return m_webTouchFontFamily;
            }
        }

        public int LineSpace
        {
            get
            {
                if (!m_linespace.HasValue)
                {
                    // Unguarded: null gives 0, while an empty or non-numeric value throws
                    // FormatException.
                    m_linespace = Convert.ToInt32(GetSettingFromDatabase("LineSpace"));
                }
                return m_linespace.Value;
            }
        }

        public int PrintTop
        {
            get
            {
                if (!m_printtop.HasValue)
                {
                    // An empty setting means a margin of 0 (so on a first start, before the settings
                    // are imported, the documents of Billing's printings are still made).
                    string setting = GetSettingFromDatabase("PrintTop");
                    m_printtop = String.IsNullOrEmpty(setting) ? 0 : Convert.ToInt32(setting);
                }
                return m_printtop.Value;
            }
        }

        public int PrintLeft
        {
            get
            {
                if (!m_printleft.HasValue)
                {
                    // An empty setting means a margin of 0 (so on a first start, before the settings
                    // are imported, the documents of Billing's printings are still made).
                    string setting = GetSettingFromDatabase("PrintLeft");
                    m_printleft = String.IsNullOrEmpty(setting) ? 0 : Convert.ToInt32(setting);
                }
                return m_printleft.Value;
            }
            // Replaces the cached margin in memory without writing to the database; the next read
            // returns it as is.
            set
            {
                m_printleft = value;
            }
        }

        public int PrintBottom
        {
            get
            {
                if (!m_printBottom.HasValue)
                {
                    string setting = GetSettingFromDatabase("PrintBottom");

                    // An empty or null setting caches 0, like PrintTop and PrintLeft.
                    if (String.IsNullOrEmpty(setting))
                        m_printBottom = 0;
                    else
                        m_printBottom = Convert.ToInt32(setting);
                }
                return m_printBottom.Value;
            }
        }

        public int PrinterWaitTime
        {
            get
            {
                if (!m_printerWaitTime.HasValue)
                {
                    string waitTime = GetSettingFromDatabase("PrinterWaitTime");
                    // An empty or null setting caches 100; a stored value is used unchanged.
                    if (!String.IsNullOrEmpty(waitTime))
                    {
                        m_printerWaitTime = Convert.ToInt32(waitTime);
                    }
                    else
                    {
                        m_printerWaitTime = 100;
                    }
                }
                return m_printerWaitTime.Value;
            }
        }
    }
}
