/*
 * Turns key/value rows from the settings table into typed properties for data transfer, the info
 * display, search, menus and payment handling. Most getters read one key through
 * GetSettingFromDatabase on first use, convert it, keep it in a nullable m_ field and fall back to
 * a fixed default when the text is empty. After that, later reads return the cached value. The
 * exceptions are the full-transfer start properties, the button lookups and HasFavorites, which
 * query again on each read, and LastDataSendStarted, TransferStartTime and TransferEndTime, which
 * refresh or re-anchor their cached values by date. Setters that persist go through
 * UpdateSettingInDatabase. The payment-category properties take their values from
 * GlobalVars.DataBase.PaymentCategoryList rather than from a settings key.
 */
using privitix.classes.entity;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace privitix.classes
{
    public partial class Settings
    {
        /// <summary>
        /// Attribut Gesamtübermittlung gestartet
        /// </summary>
        public DateTime FullTransferStarted
        {
            // Has no cache field, so every read goes to the database and reflects the latest
            // stored value. An empty result gives 1 January 2000.
            get
            {
                string starttime = GetSettingFromDatabase("FullTransferStarted", "-");
                if (starttime != string.Empty)
                {
                    // Convert.ToDateTime parses with the current culture, so stored text in a form
                    // that culture cannot read throws out of the getter.
                    return Convert.ToDateTime(starttime);
                }
                else
                {
                    return new DateTime(2000, 1, 1);
                }
            }
            // The assigned value is not used: each assignment stores the current local time as
            // text in the form yyyy-MM-dd HH:mm:ss, with the same "-" argument the getter reads
            // with.
            set
            {
                //Speichere den Wert in der Datenbank
                UpdateSettingInDatabase("FullTransferStarted", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "-");
            }
        }

        /// <summary>
        /// Attribut, welcher Arbeitsplatz einen Restart durchführt
        /// </summary>
        public int FullTransferStartedBy
        {
            // Like FullTransferStarted, this reads the database on every access with no caching.
            // An empty result gives 0.
            get
            {
                string strfullTransferStartedBy = GetSettingFromDatabase("FullTransferStartedBy", "-");
                if (strfullTransferStartedBy != string.Empty)
                {
                    // Text that is not a whole number makes Convert.ToInt32 throw out of the
                    // getter.
                    return Convert.ToInt32(strfullTransferStartedBy);
                }
                else
                {
                    return 0;
                }
            }
            // Stores the plain decimal text of the value; for example, 12 is stored as "12".
            set
            {
                //Speichere den Wert in der Datenbank
                UpdateSettingInDatabase("FullTransferStartedBy", value.ToString(), null);
            }
        }

        /// <summary>
        /// Attribut LetzteBestandsgesamtübertragung
        /// </summary>
        public DateTime LastStockFullTransfer
        {
            // Loaded once per instance. Later changes to the stored row are only seen after the
            // cache field is cleared or a new Settings instance is created.
            get
            {
                if (m_laststockfulltransfer == null)
                {
                    //Hole den Wert aus der Datenbank
                    string laststockfulltransfer = GetSettingFromDatabase("LastStockFullTransfer", null);
                    if (laststockfulltransfer != string.Empty)
                    {
                        m_laststockfulltransfer = Convert.ToDateTime(laststockfulltransfer);
                    }
                    else
                    {
                        //wenn nichts gefunden wurde, gebe 1.1.2000 zurück
                        m_laststockfulltransfer = new DateTime(2000, 1, 1);
                    }
                }
                // The branch above always fills the field, so the cast to DateTime always finds a
                // value.
                return (DateTime)m_laststockfulltransfer;
            }
            // The cache keeps the full assigned DateTime, but only the date part is written. A
            // value of 14:25 on some day is therefore read back as midnight of that day by the
            // next instance.
            set
            {
                m_laststockfulltransfer = value;
                UpdateSettingInDatabase("LastStockFullTransfer", m_laststockfulltransfer.Value.ToString("yyyy-MM-dd"), null);
            }
        }

        /// <summary>
        /// Attribut LetzteUmsatzgesamtübertragung
        /// </summary>
        public DateTime LastSaleFullTransfer
        {
            // Same load-once pattern as LastStockFullTransfer, with its own key and cache field.
            get
            {
                if (m_lastsalefulltransfer == null)
                {
                    //Hole den Wert aus der Datenbank
                    string lastsalefulltransfer = GetSettingFromDatabase("LastSaleFullTransfer", null);
                    if (lastsalefulltransfer != string.Empty)
                    {
                        m_lastsalefulltransfer = Convert.ToDateTime(lastsalefulltransfer);
                    }
                    else
                    {
                        //wenn nichts gefunden wurde, gebe 1.1.2000 zurück
                        m_lastsalefulltransfer = new DateTime(2000, 1, 1);
                    }
                }
                return (DateTime)m_lastsalefulltransfer;
            }
            // As with the stock value, the stored text keeps only yyyy-MM-dd, while the cache
            // keeps the assigned time until the instance goes away.
            set
            {
                m_lastsalefulltransfer = value;
                UpdateSettingInDatabase("LastSaleFullTransfer", ((DateTime)m_lastsalefulltransfer).ToString("yyyy-MM-dd"), null);
            }
        }

        /// <summary>
        /// Attribut LetzteDatenSendung
        /// </summary>
        public DateTime LastDataSendStarted
        {
            // Unlike the load-once getters, this can go back to the database while a value is
            // cached, depending on the age test below.
            get
            {
                // Reuses the cache only while midnight of the cached value's date plus
                // InactiveTimeOut minutes is still later than now. With a null cache,
                // DateTime.MinValue is used and a read always happens. Example: the cache holds
                // 10:30 today and InactiveTimeOut is 1, so the limit is 00:01 today; that is
                // already past, and the value is read again.
                if ((m_lastdatasend != null ? ((DateTime)m_lastdatasend).Date.AddMinutes(InactiveTimeOut) : DateTime.MinValue) < DateTime.Now)
                {
                    //Hole den Wert aus der Datenbank
                    string muffertransfersendstart = GetSettingFromDatabase("LastDataSend", "-");
                    if (muffertransfersendstart != string.Empty)
                    {
                        m_lastdatasend = Convert.ToDateTime(muffertransfersendstart);
                    }
                    else
                    {
                        //wenn nichts gefunden wurde, gebe 1.1.2000 zurück
                        m_lastdatasend = new DateTime(2000, 1, 1);
                    }
                }
                // Both branches above, or an earlier set, leave the field non-null when it is
                // reached here.
                return (DateTime)m_lastdatasend;
            }
            // Writes with seconds precision (yyyy-MM-dd HH:mm:ss), unlike the date-only stock and
            // sale setters. It also refreshes the cache, although the age test in the getter can
            // still trigger a reread.
            set
            {
                m_lastdatasend = value;
                UpdateSettingInDatabase("LastDataSend", ((DateTime)m_lastdatasend).ToString("yyyy-MM-dd HH:mm:ss"), "-");
            }
        }

    
    
        /// <summary>
        /// Methode ButtonColor
        /// holt die Farbe eines Buttons
        /// </summary>
        /// <param name="ButtonType">1 oder 2 (Button1 oder Button2)</param>
        /// <param name="ColorType">background oder fontsize</param>
        /// <param name="ButtonID">Fortlaufende Nummer des Buttons beginnend mit 1</param>
        /// <param name="DefaultColor">Default Farboption</param>
        /// <returns></returns>
        public string ButtonColor(string ButtonType, string ColorType, string ButtonID, string DefaultColor)
        {
            // Builds the key from the three parts; for example, ButtonType "1", ColorType
            // "background" and ButtonID "3" give "btn1_background_3". The result is not cached, so
            // each call queries the database.
            string ButtonColor = GetSettingFromDatabase("btn" + ButtonType + "_" + ColorType + "_" + ButtonID,null);
            if (ButtonColor != string.Empty)
            {
                return ButtonColor;
            }
            else
            {
                return DefaultColor;
            }
        }
        /// <summary>
        /// Methode ButtonDesc
        /// holt die Beschreibung eines Buttons
        /// </summary>
        /// <param name="ButtonType">1 oder 2 (Button1 oder Button2)</param>
        /// <param name="DescType">text oder fontsize</param>
        /// <param name="ButtonID">Fortlaufende Nummer des Buttons beginnend mit 1</param>
        /// <param name="DefaultDesc">Default Beschreibung</param>
        /// <returns></returns>
        public string ButtonDesc(string ButtonType, string DescType, string ButtonID, string DefaultDesc)
        {
            // Uses the same key pattern as ButtonColor. A DescType equal to a ColorType value,
            // such as "fontsize", which appears in both parameter descriptions, therefore
            // addresses the same stored setting.
            string ButtonDesc = GetSettingFromDatabase("btn" + ButtonType + "_" + DescType + "_" + ButtonID, null);
            if (ButtonDesc != string.Empty)
            {
                return ButtonDesc;
            }
            else
            {
                return DefaultDesc;
            }
        }

        /// <summary>
        /// Attribute auf welchem Screen wird gelesen
        /// </summary>
        public int MainScreenNr
        {
            // Read-only and loaded once. It falls back to screen 1 when empty.
            get
            {
                if (m_mainscreen == null)
                {
                    //Hole den Wert aus der Datenbank
                    string mainscreen = GetSettingFromDatabase("MainScreenNr", null);
                    //Wandle den Wert um
                    if (mainscreen != string.Empty)
                    {
                        m_mainscreen = Convert.ToInt32(mainscreen);
                    }
                    else
                    {
                        m_mainscreen = 1;
                    }
                }
                return (int)m_mainscreen;
            }
        }


        /// <summary>
        /// Attribute auf welchem Screen wird das Info Form gestartet
        /// </summary>
        public int InfoFormScreenNr
        {
            // Reads the key "InfoScreenNr", not the property name, and falls back to screen 1.
            get
            {
                if (m_infoscreen == null)
                {
                    //Hole den Wert aus der Datenbank
                    string infoscreen = GetSettingFromDatabase("InfoScreenNr", null);
                    //Wandle den Wert um
                    if (infoscreen != string.Empty)
                    {
                        m_infoscreen = Convert.ToInt32(infoscreen);
                    }
                    else
                    {
                        m_infoscreen = 1;
                    }

                }
                return (int)m_infoscreen;
            }
            // Changes only the in-memory cache; nothing is written to the database, so the stored
            // value comes back with a new instance.
            set
            {
                m_infoscreen = value;
            }
        }


        /// <summary>
        /// Derived entirely from InfoFormScreenNr: screen number 0 means the info form is off, and
        /// any other number means it is on.
        /// </summary>
        public bool UseInfoForm
        {
            get
            {
                return InfoFormScreenNr != 0;
            }
            set
            {
                // Only false has an effect, by setting the screen number to 0. Assigning true
                // leaves the number as it is, so once it is switched off it stays off for this
                // instance.
                if (!value) InfoFormScreenNr = 0;
            }
        }


        public bool UseWebInfoForm
        {
            get
            {
                // Defaults to true both when the text is empty and when Convert.ToBoolean cannot
                // parse it. Only text that parses as false, such as "False" in any letter case,
                // turns the web info form off.
                if (m_webInfoscreen == null)
                {
                    //Hole den Wert aus der Datenbank
                    string usewebinfoform = GetSettingFromDatabase("UseWebInfoForm", null);
                    //Wandle den Wert um
                    if (usewebinfoform == string.Empty)
                    {
                        m_webInfoscreen = true;
                    }
                    else
                    {
                        try
                        {
                            m_webInfoscreen = Convert.ToBoolean(usewebinfoform);
                        }
                        catch
                        {
                            m_webInfoscreen = true;
                        }

                    }

                }
                return (bool)m_webInfoscreen;
            }
        }


        /// <summary>
        /// Kept in memory only, with no database read or write; it is whatever the last assignment
        /// set, or the field's initial value.
        /// </summary>
        public bool InfoFormFound
        {
            get { return m_infoFormFound; }
            set { m_infoFormFound = value; }
        }

        /// <summary>
        /// Attribute InfoFormFontSize
        /// </summary>
        public int InfoFormFontSize
        {
            // Loaded once and falls back to 12 when empty. It feeds InfoFormControlHeight together
            // with the font family.
            get
            {
                if (m_infoformfontsize == null)
                {
                    //Hole den Wert aus der Datenbank
                    string infoformfontsize = GetSettingFromDatabase("InfoFormFontSize", null);
                    //Wandle den Wert um
                    if (infoformfontsize != string.Empty)
                    {
                        m_infoformfontsize = Convert.ToInt32(infoformfontsize);
                    }
                    else
                    {
                        m_infoformfontsize = 12;
                    }
                }
                return (int)m_infoformfontsize;
            }
        }

        /// <summary>
        /// Attribute xInfoFormFontFamily
        /// </summary>
        public string InfoFormFontFamily
        {
            // Loaded once and falls back to "Courier New" when empty.
            get
            {
                if (m_infoformfontfamily == null)
                {
                    //Hole den Wert aus der Datenbank
                    string infoformfontfamily = GetSettingFromDatabase("InfoFormFontFamily", null);
                    //Wandle den Wert um
                    if (infoformfontfamily != string.Empty)
                    {
                        m_infoformfontfamily = infoformfontfamily;
                    }
                    else
                    {
                        m_infoformfontfamily = "Courier New";
                    }
                }
                return m_infoformfontfamily;
            }
        }

        /// <summary>
        /// Attribute InfoFormControlHeight 
        /// </summary>
        public int InfoFormControlHeight
        {
            get
            {
                // Computed once, from the family and size getters above, as the line spacing that
                // Font.GetHeight reports, truncated to int. A change to either setting after the
                // first read does not change this value.
                if (m_infoformcontrolheight == null)
                {
                    //Hole die Font
                    m_infoformcontrolheight = (int)new System.Drawing.Font(InfoFormFontFamily, InfoFormFontSize).GetHeight();
                }
                return (int)m_infoformcontrolheight;
            }
        }

        /// <summary>
        /// Attribute InfoFormBackColor 
        /// </summary>
        public Color InfoFormBackColor
        {
            get
            {
                // ColorTranslator.FromHtml takes forms such as "#RRGGBB" or a named colour. Text
                // it rejects falls back to gray through the catch, just as empty text does.
                if (m_infoFormBackColor == null)
                {
                    //Holt die Hintergrundfarbe
                    string colval = GetSettingFromDatabase("InfoFormBackColor", null);
                    if (!string.IsNullOrEmpty(colval))
                    {
                        try
                        {
                            m_infoFormBackColor = ColorTranslator.FromHtml(colval);
                        }
                        catch
                        {
                            m_infoFormBackColor = Color.Gray;
                        }
                    }
                    else
                    {
                        m_infoFormBackColor = Color.Gray;
                    }

                }
                return (Color)m_infoFormBackColor;
            }
        }


        /// <summary>
        /// Attribute InfoFormControlBackColor 
        /// </summary>
        public Color InfoFormControlBackColor
        {
            get
            {
                // If set, the stored colour is made partly transparent. If empty, the form's own
                // background colour is used unchanged.
                if (m_infoFormControlBackColor == null)
                {
                    //Holt die Hintergrundfarbe
                    string colval = GetSettingFromDatabase("InfoFormControlBackColor", null);
                    if (!string.IsNullOrEmpty(colval))
                    {
                        try
                        {
                            // Replaces the alpha channel with 200 out of 255; for example,
                            // "#FF0000" becomes ARGB (200, 255, 0, 0).
                            m_infoFormControlBackColor = Color.FromArgb(200, ColorTranslator.FromHtml(colval));
                        }
                        catch
                        {
                            m_infoFormControlBackColor = Color.FromArgb(200, Color.Gray);
                        }
                    }
                    else
                    {
                        // This fallback keeps InfoFormBackColor's alpha as it is, so with no
                        // setting, controls get exactly the form's background colour, not the
                        // 200-alpha version.
                        m_infoFormControlBackColor = InfoFormBackColor;
                    }

                }

                return (Color)m_infoFormControlBackColor;
            }
        }


        /// <summary>
        /// Attribute InfoFormForeColor 
        /// </summary>
        public Color InfoFormForeColor
        {
            get
            {
                // The default is gray here too, so with neither colour set the foreground and
                // background colours are both gray.
                if (m_infoFormForeColor == null)
                {
                    //Holt die Vordergrundfarbe
                    string colval = GetSettingFromDatabase("InfoFormForeColor", null);
                    if (!string.IsNullOrEmpty(colval))
                    {
                        try
                        {
                            m_infoFormForeColor = ColorTranslator.FromHtml(colval);
                        }
                        catch
                        {
                            m_infoFormForeColor = Color.Gray;
                        }
                    }
                    else
                    {
                        m_infoFormForeColor = Color.Gray;
                    }

                }
                return (Color)m_infoFormForeColor;
            }
        }


        /// <summary>
        /// Attribute ClearDisplayTime
        /// </summary>
        public int ClearDisplayTime
        {
            get
            {
                // The stored setting is in seconds and the cached value is in milliseconds; for
                // example, "7" becomes 7000. The default of 5000 therefore matches a stored value
                // of "5".
                if (m_cleardisplaytime == null)
                {
                    //Hole den Wert aus der Datenbank
                    string cleardisplaytime = GetSettingFromDatabase("ClearDisplayTime", null);
                    //Wandle den Wert um
                    if (cleardisplaytime != string.Empty)
                    {
                        //Millisek. reicht vollkommen aus...
                        m_cleardisplaytime = Convert.ToInt32(cleardisplaytime) * 1000;
                    }
                    else
                    {
                        m_cleardisplaytime = 5000;
                    }
                }
                return (int)m_cleardisplaytime;
            }
        }

        /// <summary>
        /// Attribute InfoFormLines
        /// </summary>
        public int InfoFormLines
        {
            get
            {
                // Loaded once and falls back to 20 lines when empty.
                if (m_infoformlines == null)
                {
                    //Hole den Wert aus der Datenbank
                    string infoformlines = GetSettingFromDatabase("InfoFormLines", null);
                    //Wandle den Wert um
                    if (infoformlines != string.Empty)
                    {
                        m_infoformlines = Convert.ToInt32(infoformlines);
                    }
                    else
                    {
                        m_infoformlines = 20;
                    }
                }
                return (int)m_infoformlines;
            }
        }

        /// <summary>
        /// Attribute BackgroundImagePath
        /// </summary>
        public string BackgroundImagePath
        {
            get
            {
                // If empty, the folder InfoImages under DatabasePath is used, joined with a
                // backslash.
                if (m_backgroundimagespath == null)
                {
                    //Hole den Wert aus der Datenbank
                    string backgroundimagepath = GetSettingFromDatabase("BackgroundImagePath", null);
                    //Wandle den Wert um
                    if (backgroundimagepath != string.Empty)
                    {
                        m_backgroundimagespath = backgroundimagepath;
                    }
                    else
                    {
                        m_backgroundimagespath = DatabasePath + "\\InfoImages";
                    }
                }
                return m_backgroundimagespath;
            }
        }

        /// <summary>
        /// Attribute BackgroundImageTimer
        /// </summary>
        public int BackgroundImageTimer
        {
            get
            {
                // Loaded once and falls back to 30 when empty.
                if (m_backgroundimagetimer == null)
                {
                    //Hole den Wert aus der Datenbank
                    string backgroundimagetimer = GetSettingFromDatabase("BackgroundImageTimer", null);
                    //Wandle den Wert um
                    if (backgroundimagetimer != string.Empty)
                    {
                        m_backgroundimagetimer = Convert.ToInt32(backgroundimagetimer);
                    }
                    else
                    {
                        m_backgroundimagetimer = 30;
                    }
                }
                return (int)m_backgroundimagetimer;
            }
        }


        /// <summary>
        /// Attribute TransferStartTime
        /// </summary>
        public DateTime TransferStartTime
        {
            get
            {
                // Only the hour and minute of the stored text are kept, moved onto today's date.
                // With no setting, the start is midnight today.
                if (m_transferstarttime == null)
                {
                    //Hole den Wert aus der Datenbank
                    string transferstarttime = GetSettingFromDatabase("TransferStartTime", null);
                    //Wandle den Wert um
                    if (transferstarttime != string.Empty)
                    {
                        // For example, stored "06:30:45" parses to a DateTime whose 06:30 is moved
                        // onto today; the seconds are dropped.
                        m_transferstarttime = Convert.ToDateTime(transferstarttime);
                        //setze darauf für diesen Tag auf die Uhrzeit
                        m_transferstarttime = DateTime.Today.AddHours(((DateTime)m_transferstarttime).Hour).AddMinutes(((DateTime)m_transferstarttime).Minute);
                    }
                    else
                    {
                        m_transferstarttime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 0, 0, 0);
                    }
                }
                else
                {
                    // Called again after midnight, the cached value from an earlier day is earlier
                    // than DateTime.Today, so its hour and minute are moved onto the new day; for
                    // example, yesterday 06:30 becomes today 06:30.
                    if (m_transferstarttime < DateTime.Today)
                    {
                        m_transferstarttime = DateTime.Today.AddHours(((DateTime)m_transferstarttime).Hour).AddMinutes(((DateTime)m_transferstarttime).Minute);
                    }
                }
                return (DateTime)m_transferstarttime;
            }
        }

        /// <summary>
        /// Attribute TransferEndTime
        /// </summary>
        public DateTime TransferEndTime
        {
            get
            {
                // Works the same way as TransferStartTime, but the default is 23:59:59 today, so
                // with neither setting the window covers the whole day.
                if (m_transferendtime == null)
                {
                    //Hole den Wert aus der Datenbank
                    string transferendtime = GetSettingFromDatabase("TransferEndTime", null);
                    //Wandle den Wert um
                    if (transferendtime != string.Empty)
                    {
                        // Seconds are dropped here as well, so stored "23:59:59" is read as 23:59,
                        // not 23:59:59 like the default.
                        m_transferendtime = Convert.ToDateTime(transferendtime);
                        //setze darauf für diesen Tag auf die Uhrzeit
                        m_transferendtime = DateTime.Today.AddHours(((DateTime)m_transferendtime).Hour).AddMinutes(((DateTime)m_transferendtime).Minute);
                    }
                    else
                    {
                        m_transferendtime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 23, 59, 59);
                    }
                }
                else
                {
                    // A value from an earlier day is moved onto today in the same way as the start
                    // time.
                    if (m_transferendtime < DateTime.Today)
                    {
                        m_transferendtime = DateTime.Today.AddHours(((DateTime)m_transferendtime).Hour).AddMinutes(((DateTime)m_transferendtime).Minute);
                    }
                }
                return (DateTime)m_transferendtime;
            }
        }


        /// <summary>
        /// Attribute ConnectionCheckTime
        /// </summary>
        public int ConnectionCheckTime
        {
            get
            {
                // Loaded once and falls back to 30000 when empty.
                if (m_connectionCheckTime == null)
                {
                    //Hole den Wert aus der Datenbank
                    string connectioncheck = GetSettingFromDatabase("ConnectionCheckTime", null);
                    //Wandle den Wert um
                    if (connectioncheck != string.Empty)
                    {
                        m_connectionCheckTime = Convert.ToInt32(connectioncheck);
                    }
                    else
                    {
                        m_connectionCheckTime = 30000;
                    }
                }
                return (int)m_connectionCheckTime;
            }
        }


        /// <summary>
        /// Attribute MessageNoSendAfterErrorTime
        /// </summary>
        public int MessageNoSendAfterErrorTime
        {
            get
            {
                // Loaded once. The fallback of 900000 is the 15 minutes noted below, counted in
                // milliseconds.
                if (m_messageNoSendAfterErrorTime == null)
                {
                    //Hole den Wert aus der Datenbank
                    string noerr = GetSettingFromDatabase("MessageNoSendAfterErrorTime", null);
                    //Wandle den Wert um
                    if (noerr != string.Empty)
                    {
                        m_messageNoSendAfterErrorTime = Convert.ToInt32(noerr);
                    }
                    else
                    {
                        //15 Minuten
                        m_messageNoSendAfterErrorTime = 900000;
                    }
                }
                return (int)m_messageNoSendAfterErrorTime;
            }
        }


        /// <summary>
        /// Attribute ConnectionTimeout
        /// </summary>
        public int ConnectionTimeout
        {
            get
            {
                // The try also covers the database read and the conversion, so any exception there
                // leaves the value at 10000, the same as the empty-text default.
                try
                {
                    if (m_connectionTimeout == null)
                    {
                        //Hole den Wert aus der Datenbank
                        string conTo = GetSettingFromDatabase("ConnectionTimeout", null);
                        //Wandle den Wert um
                        if (conTo != string.Empty)
                        {
                            m_connectionTimeout = Convert.ToInt32(conTo);
                        }
                        else
                        {
                            m_connectionTimeout = 10000;
                        }
                    }
                }
                catch
                {
                    m_connectionTimeout = 10000;
                }
                return (int)m_connectionTimeout;
            }
        }


        /// <summary>
        /// Attribute TransferTimeout - Timeout für den Transfer (10min = 600000)
        /// </summary>
        public int TransferTimeout
        {
            get
            {
                // Loaded once. The fallback of 300000 is half of the 600000 given as the example
                // in the summary.
                if (m_transferTimeout == null)
                {
                    //Hole den Wert aus der Datenbank
                    string traTo = GetSettingFromDatabase("TransferTimeout", null);
                    //Wandle den Wert um
                    if (traTo != string.Empty)
                    {
                        m_transferTimeout = Convert.ToInt32(traTo);
                    }
                    else
                    {
                        m_transferTimeout = 300000;
                    }
                }
                return (int)m_transferTimeout;
            }
        }


        /// <summary>
        /// Attribute InactiveTimeOut
        /// </summary>
        public int InactiveTimeOut
        {
            get
            {
                // Loaded once and falls back to 1. LastDataSendStarted adds this value as minutes
                // when it decides whether to reread.
                if (m_inactivetimeout == null)
                {
                    //Hole den Wert aus der Datenbank
                    string intimeout = GetSettingFromDatabase("InactiveTimeOut", null);
                    //Wandle den wert um
                    if (intimeout != string.Empty)
                    {
                        m_inactivetimeout = Convert.ToInt32(intimeout);
                    }
                    else
                    {
                        m_inactivetimeout = 1;
                    }
                }
                return (int)m_inactivetimeout;
            }
        }

        /// <summary>
        /// Attribute MaxTransferRows
        /// </summary>
        public int MaxTransferRows
        {
            get
            {
                // Loaded once and falls back to 100 rows when empty.
                if (m_maxtransferrows == null)
                {
                    //Hole den Wert aus der Datenbank
                    string rows = GetSettingFromDatabase("MaxTransferRows", null);
                    //Wandle den wert um
                    if (rows != string.Empty)
                    {
                        m_maxtransferrows = Convert.ToInt32(rows);
                    }
                    else
                    {
                        m_maxtransferrows = 100;
                    }
                }
                return (int)m_maxtransferrows;
            }
        }

        /// <summary>
        /// Loaded once and falls back to 7 when empty.
        /// </summary>
        public int FullTransferDays
        {
            get
            {
                if (m_fulltransferdays == null)
                {
                    //Hole den Wert aus der Datenbank
                    string rows = GetSettingFromDatabase("FullTransferDays", null);
                    //Wandle den wert um
                    if (rows != string.Empty)
                    {
                        m_fulltransferdays = Convert.ToInt32(rows);
                    }
                    else
                    {
                        m_fulltransferdays = 7;
                    }
                }
                return (int)m_fulltransferdays;
            }
        }


        /// <summary>
        /// Attribute SQLTransferTimeOut
        /// </summary>
        public int SQLTransferTimeOut
        {
            get
            {
                // Loaded once and falls back to 300 when empty.
                if (m_sqltransfertimeout == null)
                {
                    //Hole den Wert aus der Datenbank
                    string sqltransfertimeout = GetSettingFromDatabase("SQLTransferTimeOut", null);
                    //Wandle den wert um
                    if (sqltransfertimeout != string.Empty)
                    {
                        m_sqltransfertimeout = Convert.ToInt32(sqltransfertimeout);
                    }
                    else
                    {
                        m_sqltransfertimeout = 300;
                    }
                }
                return (int)m_sqltransfertimeout;
            }
        }

        /// <summary>
        /// Attribute MenueFavorites
        /// Welche Gerichte sollen im Menüschnellauswahlbereich sein
        /// </summary>
        public string MenueFavorites
        {
            get
            {
                // An empty setting is cached as the literal text "NULL", which HasFavorites
                // compares against, so callers see "NULL" instead of an empty string.
                if (m_menuefavorites == null)
                {
                    //Hole den Wert aus der Datenbank
                    string menuefavorites = GetSettingFromDatabase("MenueFavorites", null);
                    //Wandle den Wert um
                    if (menuefavorites != string.Empty)
                    {
                        m_menuefavorites = menuefavorites;
                    }
                    else
                    {
                        m_menuefavorites = "NULL";
                    }
                }
                return m_menuefavorites;
            }
        }

        /// <summary>
        /// Attribute SearchStartChars
        /// </summary>
        public int SearchStartChars
        {
            get
            {
                // Loaded once and falls back to 3 when empty.
                if (m_searchstartchars == null)
                {
                    //Hole den Wert aus der Datenbank
                    string searchstartchars = GetSettingFromDatabase("SearchStartChars", null);
                    //Wandle den wert um
                    if (searchstartchars != string.Empty)
                    {
                        m_searchstartchars = Convert.ToInt32(searchstartchars);
                    }
                    else
                    {
                        m_searchstartchars = 3;
                    }
                }
                return (int)m_searchstartchars;
            }
        }

        /// <summary>
        /// Attribute SearchScreens
        /// </summary>
        public int SearchScreens
        {
            get
            {
                // Loaded once and falls back to 1 when empty.
                if (m_searchScreens == null)
                {
                    //Hole den Wert aus der Datenbank
                    string searchscreenssettings = GetSettingFromDatabase("SearchScreens", null);
                    //Wandle den wert um
                    if (searchscreenssettings != string.Empty)
                    {
                        m_searchScreens = Convert.ToInt32(searchscreenssettings);
                    }
                    else
                    {
                        m_searchScreens = 1;
                    }
                }
                return (int)m_searchScreens;
            }
        }

        /// <summary>
        /// Attribute SearchPLU
        /// </summary>
        public bool SearchPLU
        {
            get
            {
                // Convert.ToBoolean accepts "True" or "False" in any letter case and throws on
                // other text. Empty text gives false.
                if (m_searchPLU == null)
                {
                    //Hole den Wert aus der Datenbank
                    string searchPLU = GetSettingFromDatabase("SearchPLU", null);
                    //Wandle den wert um
                    if (searchPLU != string.Empty)
                    {
                        m_searchPLU = Convert.ToBoolean(searchPLU);
                    }
                    else
                    {
                        m_searchPLU = false;
                    }
                }
                return (bool)m_searchPLU;
            }
        }

        /// <summary>
        /// Attribute SearchEAN
        /// </summary>
        public bool SearchEAN
        {
            get
            {
                // Same parsing rules as SearchPLU: any-case "true"/"false", an exception on other
                // text, and false when empty.
                if (m_searchEAN == null)
                {
                    //Hole den Wert aus der Datenbank
                    string searchEAN = GetSettingFromDatabase("SearchEAN", null);
                    //Wandle den wert um
                    if (searchEAN != string.Empty)
                    {
                        m_searchEAN = Convert.ToBoolean(searchEAN);
                    }
                    else
                    {
                        m_searchEAN = false;
                    }
                }
                return (bool)m_searchEAN;
            }
        }


        /// <summary>
        /// Attribute TopMenue
        /// Für welches Menü (1 oder 2) sollen die ersten zwei Sektionen dargestellt werden
        /// </summary>
        public int TopMenue
        {
            get
            {
                // The stored key is "TopMenu", not the property name. An empty value gives 0,
                // which HasFavorites treats as no top menu.
                if (m_topmenue == null)
                {
                    //Hole den Wert aus der Datenbank
                    string topmenue = GetSettingFromDatabase("TopMenu", null);
                    //Wandle den Wert um
                    if (topmenue != string.Empty)
                    {
                        m_topmenue = Convert.ToInt32(topmenue);
                    }
                    else
                    {
                        m_topmenue = 0;
                    }
                }
                return (int)m_topmenue;
            }
        }

        /// <summary>
        /// Attribute HasFavorites
        /// </summary>
        public bool HasFavorites
        {
            // Runs again on every read; the field is overwritten each time and never used as a
            // cache.
            get
            {
                try
                {
                    // Checks in order and stops at the first hit, so the database query runs only
                    // when both top-menu numbers are 0 and MenueFavorites is still "NULL".
                    if (TopMenue > 0) m_hasfavorites = true;
                    else if (EmployeeTopMenue > 0) m_hasfavorites = true;
                    else if (MenueFavorites != "NULL") m_hasfavorites = true;
                    else
                    {
                        // Counts buffet menus that have started, have no end date or one still in
                        // the future, and have a FavoritePos. A count above zero means favorites
                        // exist.
                        var command = new SqlCommand("SELECT COUNT(*) FROM dbo.tBuffetMenue WHERE STartDate<=GETDATE() AND ISNULL(ENdDate,GETDATE()+1)>GETDATE() AND NOT FavoritePos IS NULL", GlobalVars.DataBase.WBVSQLConnection);
                        m_hasfavorites = Convert.ToInt32(command.ExecuteScalar()) > 0;
                    }
                }
                catch { m_hasfavorites = true; }
                // Any exception in the chain, including in the SQL query, ends up as true, so the
                // favorites area is shown when the check fails.
                return m_hasfavorites.Value;
            }
        }

        /// <summary>
        /// Attribute EmployeeTopMenue
        /// Für welches Menü (1 oder 2) sollen die ersten zwei Sektionen dargestellt werden falls ein Mitarbeiter angemeldet ist.
        /// </summary>
        public int EmployeeTopMenue
        {
            get
            {
                // Reads the key "EmployeeTopMenu". An empty value gives 0, meaning no top menu for
                // a logged-in employee.
                if (m_employeetopmenue == null)
                {
                    //Hole den Wert aus der Datenbank
                    string topmenue = GetSettingFromDatabase("EmployeeTopMenu", null);
                    //Wandle den Wert um
                    if (topmenue != string.Empty)
                    {
                        m_employeetopmenue = Convert.ToInt32(topmenue);
                    }
                    else
                    {
                        m_employeetopmenue = 0;
                    }
                }
                return (int)m_employeetopmenue;
            }
        }

        /// <summary>
        /// Attribute CashPaymentCategory
        /// </summary>
        public int CashPaymentCategory
        {
            get
            {
                // Derived from the loaded payment category list rather than a settings key, and
                // computed once per instance.
                if (m_cashpaymentcategory == null)
                {
                    //Checke ob nur eine Zahlung mit Kategorie=IstBar verfügbar ist
                    List<PaymentCategory> paymentcategory = GlobalVars.DataBase.PaymentCategoryList.Where(q => q.RequiresBook == false && q.IsCash == true && q.RequiresId == false && q.RequiresCashless == false).OrderByDescending(q => q.IsDefault == true).ToList();
                    if (paymentcategory.Count > 0)
                    {
                        //dann ist das Default Zahlungsziel die erste Zahlung
                        m_cashpaymentcategory = paymentcategory[0].Id;
                    }
                    else
                    {
                        // int.MinValue marks that no matching cash category exists; callers have
                        // to compare against it instead of against 0.
                        m_cashpaymentcategory = int.MinValue;
                    }
                }
                return (int)m_cashpaymentcategory;
            }
        }

        /// <summary>
        /// Attribute TipPaymentCategory
        /// </summary>
        public int TipPaymentCategory
        {
            get
            {
                // Matches the description "TIP" in any letter case plus the same four cash
                // conditions. There is no ordering, so the first match in list order wins; no
                // match gives int.MinValue.
                if (m_tippaymentcategory == null)
                {
                    //Checke ob eine Zahlung mit Beschreibung=TIP verfügbar ist
                    List<PaymentCategory> paymentcategory = GlobalVars.DataBase.PaymentCategoryList.Where(q => q.Description.Equals("TIP", StringComparison.OrdinalIgnoreCase) && q.RequiresBook == false && q.IsCash == true && q.RequiresId == false && q.RequiresCashless == false).ToList();
                    if (paymentcategory.Count > 0)
                    {
                        //dann ist das Trinkgeldzahlungsziel die erste Zahlung
                        m_tippaymentcategory = paymentcategory[0].Id;
                    }
                    else
                    {
                        m_tippaymentcategory = int.MinValue;
                    }
                }
                return (int)m_tippaymentcategory;
            }
        }


        public bool ShowCustomerTipScreen
        {
            get {

                // Empty text gives false. Other text goes through Convert.ToBoolean, which throws
                // on anything other than "true" or "false" in any letter case.
                if (m_showCustomerTipScreen == null)
                {
                    string showCustomerTipScreen = GetSettingFromDatabase("ShowCustomerTipScreen", null);
                    if (showCustomerTipScreen.Length == 0)
                    {
                        m_showCustomerTipScreen = false;
                    }
                    else
                    {
                        m_showCustomerTipScreen = Convert.ToBoolean(showCustomerTipScreen);
                    }
                }

                return (bool)m_showCustomerTipScreen;
            }
        }

        /// <summary>
        /// Attribute DefaultPaymentGategory
        /// </summary>
        public int DefaultPaymentCategory
        {
            get
            {
                // Looser filter than CashPaymentCategory: the IsCash and RequiresId conditions are
                // not applied. Default entries come first, and int.MinValue means there is no
                // usable category.
                if (m_defaultpaymentcategory == null)
                {
                    //Checke ob nur eine Zahlung mit der Restriktion Buchungsnummer verfügbar ist
                    List<PaymentCategory> paymentcategory = GlobalVars.DataBase.PaymentCategoryList.Where(q => q.RequiresBook == false && q.RequiresCashless == false).OrderByDescending(q => q.IsDefault == true).ToList();
                    if (paymentcategory.Count > 0)
                    {
                        //dann ist das Default Zahlungsziel die erste Zahlung
                        m_defaultpaymentcategory = paymentcategory[0].Id;
                    }
                    else
                    {
                        m_defaultpaymentcategory = int.MinValue;
                    }
                }
                return (int)m_defaultpaymentcategory;
            }
        }

        /// <summary>
        /// Attribute PaymentCategoriesToPrintTwice
        /// </summary>
        public string PaymentCategoriesToPrintTwice
        {
            get
            {
                // Caches the raw text with no default, as the source for
                // PaymentCategoriesToPrintTwiceList.
                if (m_paymentCategoriesToPrintTwice == null)
                {
                    m_paymentCategoriesToPrintTwice = GetSettingFromDatabase("PaymentCategoriesToPrintTwice", null);
                }
                return m_paymentCategoriesToPrintTwice;
            }
        }

        /// <summary>
        /// Attribute PrinterChangePayment
        /// </summary>
        public Dictionary<int, string> PrinterChangePaymentList
        {
            get
            {
                // The raw text is cached before parsing, so the parse runs at most once per
                // instance, even if it fails partway.
                if (m_printerChangePayments == null)
                {
                    m_printerChangePayments = GetSettingFromDatabase("PrinterChangePayments", null);
                    try
                    {
                        if (!string.IsNullOrEmpty(m_printerChangePayments))
                        {
                            // Expects entries like "3,PrinterA;5,PrinterB", giving {3: "PrinterA",
                            // 5: "PrinterB"}. Each entry splits on a comma into an integer key and
                            // a text value.
                            foreach (string Line in m_printerChangePayments.Split(';'))
                            {
                                var items = Line.Split(',');
                                // Dictionary.Add throws on a repeated key, and Convert.ToInt32 or
                                // items[1] throw on a malformed entry. Either way control goes to
                                // the catch, and entries added before the bad one stay in the
                                // dictionary.
                                m_printerChangePaymentList.Add(Convert.ToInt32(items[0]), items[1]);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and not rethrown, so callers get whatever was parsed
                        // up to that point.
                        Log.LogError(ex, "Settings.PrinterChangePaymentList", true);
                    }
                }
                return m_printerChangePaymentList;
            }

        }

        /// <summary>
        /// Attribut m_PaymentPosNrRedirect
        /// </summary>
        public Dictionary<int, int> PaymentPosNrRedirect
        {
            get
            {
                // Same pattern as PrinterChangePaymentList: the raw text is cached first, then
                // parsed once into the separate dictionary field.
                if (m_paymentPosNrRedirect == null)
                {
                    m_paymentPosNrRedirect = GetSettingFromDatabase("PaymentPosNrRedirect", null);
                    try
                    {
                        if (!string.IsNullOrEmpty(m_paymentPosNrRedirect))
                        {
                            foreach (string Line in m_paymentPosNrRedirect.Split(';'))
                            {
                                string[] items = Line.Split(',');
                                // Both parts must be integers; for example, "7,2;9,2" maps 7 to 2
                                // and 9 to 2. A duplicate key or bad number stops the loop in the
                                // catch, and earlier pairs are kept.
                                m_PaymentPosNrRedirectList.Add(Convert.ToInt32(items[0]), Convert.ToInt32(items[1]));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.LogError(ex, "Settings.PaymentPosNrRedirect", true);
                    }
                }
                return m_PaymentPosNrRedirectList;
            }

        }

        /// <summary>
        /// Attribut m_paymentCategoriesToPrintTwiceList
        /// </summary>
        public List<int> PaymentCategoriesToPrintTwiceList
        {
            get
            {
                // The list is assigned before parsing, so it is built only once per instance.
                if (m_paymentCategoriesToPrintTwiceList == null)
                {
                    m_paymentCategoriesToPrintTwiceList = new List<int>();
                    if (!string.IsNullOrEmpty(PaymentCategoriesToPrintTwice))
                    {
                        foreach (string Line in PaymentCategoriesToPrintTwice.Split(';'))
                        {
                            // Each semicolon-separated element must be a whole number; for
                            // example, "1;4" gives [1, 4]. An element Convert.ToInt32 cannot read
                            // throws out of this getter, which has no catch.
                            m_paymentCategoriesToPrintTwiceList.Add(Convert.ToInt32(Line));
                        }
                    }
                }
                return m_paymentCategoriesToPrintTwiceList;
            }

        }

        /// <summary>
        /// Attribute DefaultPaymentAmounts 
        /// </summary>
        public decimal[] DefaultPaymentAmounts
        {
            get
            {
                // Loaded and parsed once per instance into an array of amounts.
                if (m_defaultpaymentyamounts == null)
                {
                    //Hole den Wert aus der Datenbank
                    string defaultpaymentamounts = GetSettingFromDatabase("DefaultPaymentAmounts", null);
                    // An empty or missing setting gives an empty array, so the zero-length branch
                    // below is taken.
                    string[] defaultpaymentamount_array = string.IsNullOrEmpty(defaultpaymentamounts) ? new string[0] : defaultpaymentamounts.Split(';');
                    if (defaultpaymentamount_array.Length == 0)
                    {
                        m_defaultpaymentyamounts = new decimal[0];
                    }
                    else
                    {
                        m_defaultpaymentyamounts = new decimal[defaultpaymentamount_array.Length];
                        for (int i = 0; i < defaultpaymentamount_array.Length; i++)
                        {
                            // Parses with German culture, where a comma is the decimal separator;
                            // for example, "5,50;10" gives 5.50 and 10. A bad element throws out
                            // of the getter.
                            m_defaultpaymentyamounts[i] = Convert.ToDecimal(defaultpaymentamount_array[i], System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"));
                        }
                    }

                }
                return m_defaultpaymentyamounts;
            }
        }

        /// <summary>
        /// Attribute DefaultPaymentAmountExists 
        /// </summary>
        public bool DefaultPaymentAmountExists
        {
            get
            {
                // Reads the same key as DefaultPaymentAmounts but caches its own flag: it is true
                // when the raw text is non-empty, without parsing the amounts.
                if (m_defaultpaymentyamountexists == null)
                {
                    string defaultpaymentamounts = GetSettingFromDatabase("DefaultPaymentAmounts", null);
                    if (defaultpaymentamounts.Length == 0)
                    {
                        m_defaultpaymentyamountexists = false;
                    }
                    else
                    {
                        m_defaultpaymentyamountexists = true;
                    }

                }
                return (bool)m_defaultpaymentyamountexists;
            }
        }

        /// <summary>
        /// Attribute CashGivenNotes 
        /// </summary>
        public bool CashGivenNotes
        {
            get
            {
                if (m_cashGivenNotes == null)
                {
                    //Hole den Wert aus der Datenbank
                    string cashGivenNotes = GetSettingFromDatabase("CashGivenNotes", null);
                    // Empty text gives false. Other text goes through Convert.ToBoolean, so
                    // any-case "true" or "false" is accepted and other text throws.
                    if (cashGivenNotes.Length == 0)
                    {
                        m_cashGivenNotes = false;
                    }
                    else
                    {
                        m_cashGivenNotes = Convert.ToBoolean(cashGivenNotes);
                    }
                }
                return (bool)m_cashGivenNotes;
            }
        }

        /// <summary>
        /// Attribute CashGivenCoins 
        /// </summary>
        public bool CashGivenCoins
        {
            get
            {
                if (m_cashGivenCoins == null)
                {
                    //Hole den Wert aus der Datenbank
                    string cashGivenCoins = GetSettingFromDatabase("CashGivenCoins", null);
                    // Same rules as CashGivenNotes, applied to the CashGivenCoins key.
                    if (cashGivenCoins.Length == 0)
                    {
                        m_cashGivenCoins = false;
                    }
                    else
                    {
                        m_cashGivenCoins = Convert.ToBoolean(cashGivenCoins);
                    }
                }
                return (bool)m_cashGivenCoins;
            }
        }

        /// <summary>
        /// Attribute OpenSideDishNoMin
        /// </summary>
        public bool OpenSideDishNoMin
        {
            get
            {
                if (m_openSideDishNoMin == null)
                {
                    // An exact, case-sensitive comparison: only lowercase "true" turns this on, so
                    // "True" or "1" read as false. This differs from the Convert.ToBoolean
                    // getters.
                    if (GetSettingFromDatabase("OpenSideDishNoMin", null) == "true")
                        m_openSideDishNoMin = true;
                    else
                        m_openSideDishNoMin = false;
                }
                return (bool)m_openSideDishNoMin;
            }
        }

        /// <summary>
        /// Attribute NotificationBar
        /// </summary>
        public bool NotificationBar
        {
            get
            {
                if (m_notificationbar == null)
                {
                    // Same exact lowercase "true" test as OpenSideDishNoMin; any other text,
                    // including empty, gives false.
                    if (GetSettingFromDatabase("NotificationBar", null) == "true")
                        m_notificationbar = true;
                    else
                        m_notificationbar = false;
                }
                return (bool)m_notificationbar;
            }

        }


        /// <summary>
        /// Attribute OpenTwice
        /// </summary>
        public bool OpenTwice
        {
            get
            {
                if (m_opentwice == null)
                {
                    // Same exact lowercase "true" test; other text gives false.
                    if (GetSettingFromDatabase("OpenTwice", null) == "true")
                        m_opentwice = true;
                    else
                        m_opentwice = false;
                }
                return (bool)m_opentwice;
            }
        }

        /// <summary>
        /// Attribute ForceUpdate
        /// </summary>
        public string ForceUpdate
        {
            get
            {
                // Caches the raw text with no default or conversion, so callers get exactly what
                // the read returned.
                if (m_forceUpdate == null)
                {
                    m_forceUpdate = GetSettingFromDatabase("ForceUpdate", null);                 
                }
                return m_forceUpdate;
            }
        }


    }
}
