/*
 * Holds process-wide static state: one shared instance each of the settings, database, SQL
 * command, transfer, billing, locking, display and user-list objects, plus window geometry,
 * colours, constants and action enums. CurrentUser, Action and IsActiv together track who is
 * signed in and when they last did something, so that inactivity can be detected. Wrappers around
 * the info form check IsClosing, the UseInfoForm setting and whether the form still exists before
 * they forward a call, and they log errors instead of throwing them. Close sets the closing flag
 * first and then drops the shared instances, so guarded members return early instead of reaching
 * nulled fields. The file also deletes aged backup files, starts and stops the on-screen keyboard,
 * and defines a grid-column attribute and a small error type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Media;
using System.Net.NetworkInformation;
using System.Resources;
using System.Reflection;
using System.Configuration;
using System.ServiceModel;
using System.ServiceProcess;
using System.IO;
using System.Diagnostics;
using System.Management;
using System.Net.Http;
using System.Drawing;
using privitix.Properties;
using System.Threading.Tasks;
using privitix.classes.entity;

namespace privitix.classes
{
    public static partial class GlobalVars
    {
        public const String SEND_LOCK_KEY = "TRANSFER_SEND_LOCK";

        #region private Variables

        /// <summary>
        /// The info window. Every wrapper below checks it for null and IsDisposed before use, and
        /// StartInfoForm, SetupInfoScreen and CloseInfoForm may replace it or clear it.
        /// </summary>
        [Obsolete]
        private static frmInfo m_finfo = null;

        /// <summary>
        /// These shared service objects are created once, when the class initialises. Close sets
        /// most of them to null, and ResetSettings replaces m_setting.
        /// </summary>
        private static Settings m_setting = new Settings();
        private static ControlSettings m_controlsetting = new ControlSettings();
        private static SQLCommands m_sqlcommands = new SQLCommands();
        private static DataBase m_database = new DataBase();
        private static WebTransfer m_webtransfer = new WebTransfer();
        private static Billing m_billing = new Billing();
        /// <summary>
        /// Time of the last activity. Action refreshes it, and IsActiv compares it with the
        /// configured timeout.
        /// </summary>
        private static DateTime m_lastaction = DateTime.Now;

        [Obsolete]
        private static Employee m_employee = new Employee();
        private static UserList m_userlist = new UserList();
        
        /// <summary>
        /// Action reads this field directly, so it never triggers the lazy load in the CurrentUser
        /// getter.
        /// </summary>
        private static privitix.classes.entity.User m_currentUser = null;

        private static Locking m_locking = new Locking();
        private static Display m_display = new Display();
        private static DeliveryNote m_deliveryNote = new DeliveryNote();

        /// <summary>
        /// Only Close sets this flag, and nothing here resets it.
        /// </summary>
        private static bool m_closing = false;
        private static bool m_newuser = false;
        /// <summary>
        /// These stay 0 until they are assigned from outside. The button-size helpers multiply by
        /// m_dpiY, so they yield 0 before it is set.
        /// </summary>
        private static float m_dpiX = 0;
        private static float m_dpiY = 0;

        private static int m_mainformwidth = 1024;
        private static int m_mainformheight = 768;
        private static int m_mainformtop = 0;
        private static int m_mainformleft = 0;
        /// <summary>
        /// Fractions of an inch. Multiplied by DPIY they give the gap and the button height in
        /// pixels, e.g. 96 * 0.125 = 12 and 96 * 0.75 = 72.
        /// </summary>
        private static float m_optgap = 0.125F;
        private static float m_optheight = 0.75F;

        #region Daten

        /// <summary>
        /// Day-close progress starts at NotStarted and the day-close number at 0 until they are set
        /// from outside.
        /// </summary>
        private static GlobalVars.DayCloseStatus m_dayclosestatus = DayCloseStatus.NotStarted;
        private static int m_dayclose = 0;

        #endregion
        #region Tischplan
        /// <summary>
        /// These lists are returned by reference through Chairs and Tables, so callers change them
        /// in place.
        /// </summary>
        private static List<Chair> m_chairs = new List<Chair>();
        private static List<Table> m_tables = new List<Table>();
        #endregion

        private static List<SearchItemLog> m_searchItemLogs = new List<SearchItemLog>();

        private static Boolean m_applicationLocked = false;

        private static bool m_dataLoaded = false;


        #endregion

        public static List<Task> TaskList { get; set; } = new List<Task>();

        private static Process m_scalingProcess = null;
        
        #region public Variables
        /// <summary>
        /// A single tray icon that NotifyMessage reuses; its icon stays as it was last set.
        /// </summary>
        public static NotifyIcon Notify = new NotifyIcon();

        private static int m_monitorindex = 0;

        /// <summary>
        /// -1 means that no screen has been matched for the info form yet. SetupInfoScreen stores
        /// the matched index into Screen.AllScreens here.
        /// </summary>
        private static int m_infoMonitorindex = -1;

        public static String CURRENT_VERSION = "6.0.43";

        private static DateTime lastLockCheck = DateTime.MinValue;

        public const String IMAGEPATH = "\\Image\\";

        public const String LOGO_FILENAME = "logo_partner.png";

        public const int CURRENT_MIN_DB_VERSION = 6037;

        public const int NOTIFY_TIMEOUT = 3000;

        public const String LINE2_CARDAMOUNT = "Saldo: ";

        public const String APP_COMPANY = "SYNOVIA";

        public const String APP_SETTING_FOLDER = "KASSA";

        /// <summary>
        /// Column names and separators for text export: fields are split by a semicolon and lines
        /// by CRLF.
        /// </summary>
        public const String EXPORT_TABLE_DATE_COLUMN = "Tagesabschluss";
        public const String EXPORT_TABLE_ID_COLUMN = "IDTagesabschluss";
        public const String EXPORT_TABLE_SEPERATOR = ";";
        public const String EXPORT_TABLE_LINE_SEPERATOR = "\r\n";

        public const String SEND_INVOICE_PDF = "PDF+Email";

        public const int FORM_HEIGHT_DIFF = 110;
        /// <summary>
        /// Added into RealMainFormHeight.
        /// </summary>
        public const int FORM_TITLE_HEIGHT = 20;

        public const String MSG_BROKER_DIVIDER_SYMBOL = "&#10132;";

        public const String BTN_DEL_KEY = "btnDel";
        public const String BTN_SIDESIH_KEY = "btnSideDish";
        public const String BTN_COURSE_DOWN = "btnCourseDown";
        public const String BTN_COURSE_UP = "btnCourseUp";
        public const String BTN_PIECES_DOWN = "btnPiecesDown";
        public const String BTN_PIECES_UP = "btnPiecesUp";

        public const String CMD_CHANGE_SCREEN = "<CHANGESCREEN/>_";

        #endregion

        #region enums

        /// <summary>
        /// Reads through CurrentUser, so it may trigger that getter's lazy load. It returns false
        /// while closing or when no user is available.
        /// </summary>
        public static bool GetIsAdmin()
        {
            if (GlobalVars.CurrentUser == null)
                return false;
            return GlobalVars.CurrentUser.IsAdmin;
        }

        /// <summary>
        /// Each right is a distinct bit, so a set of rights is their bitwise OR, e.g. Cashier |
        /// Storno = 1 + 16 = 17. Bits 8 to 14 are not assigned. The fallback user in CurrentUser
        /// relies on this when it sums every value.
        /// </summary>
        [Flags]
        public enum BinaryUserRight
        {
            Cashier = 1 << 0,
            Stock = 1 << 1,
            DayClose = 1 << 2,
            Sale = 1 << 3,
            Storno = 1 << 4,
            FremdTischZubuchen = 1 << 5,
            FremdTischUmbuchenStornieren = 1 << 6,
            FremdTischAbschliessen = 1 << 7,
            Umlagern = 1 << 15,
            Wareneingang = 1 << 16,
            Intern = 1 << 17,
            Bruch = 1 << 18,
            Mitarbeiter = 1 << 19,
            Einladung = 1 << 20,
            Chef = 1 << 21,
            TischbonDrucken = 1 << 22,
            Umbuchen = 1 << 23,
            Administrator = 1 << 24
        }

        public enum Layout
        {
            Classic = 0,
            Right = 1,
            Modern = 2,
            SmallCategory = 3,
            Portrait = 4,
            Kiosk = 5
        }

        /// <summary>
        /// Returns null while closing. When no user is held and lock_cashier is off, it loads the
        /// user named by the dbUser database setting. With cashier locking on, it stays null until
        /// something assigns a user.
        /// </summary>
        public static privitix.classes.entity.User CurrentUser
        {
            get
            {
                if (IsClosing)
                    return null;

                if (m_currentUser == null && !Setting.lock_cashier)
                {
                    m_currentUser = UserDataList.GetUserByUserName(Setting.GetSettingFromDatabase("dbUser", null));

                    // No stored user has that name, so a fallback with Id 1 and every right is
                    // built in memory only.
                    if (m_currentUser == null)
                    {
                        m_currentUser = new privitix.classes.entity.User()
                        {
                            Id = 1,
                            UserName = Setting.GetSettingFromDatabase("dbUser", null),
                            IdentityNr = "-",
                            UserNr = 1,
                            OfflinePOSAuthorizationType = 0,
                            LastLoginTime = DateTime.Now
                        };

                        // Summing distinct bit values equals OR-ing them. Bits 0 to 7 give 255 and
                        // bits 15 to 24 give 33521664, so the fallback ends with 33521919. A new
                        // right that reused an existing bit would make this sum wrong.
                        foreach (GlobalVars.BinaryUserRight right in (GlobalVars.BinaryUserRight[])Enum.GetValues(typeof(GlobalVars.BinaryUserRight)))
                        {
                            m_currentUser.OfflinePOSAuthorizationType += (int)right;
                        }
                    }
                }

                return m_currentUser;
            }
            // Assigning a user stamps LastLoginTime and calls Action, which marks activity for the
            // application and for that user. Assigning null does neither, and the next read may
            // load the fallback user again.
            set
            {
                m_currentUser = value;
                if (m_currentUser != null)
                {
                    m_currentUser.LastLoginTime = DateTime.Now;
                    Action();
                }
            }
        }

        public static int MainFormWidth
        {
            get { return GlobalVars.m_mainformwidth;}
            set { GlobalVars.m_mainformwidth = value;}
        }

        /// <summary>
        /// The width plus one ButtonGap on each side, e.g. 1024 + 2 * 5 = 1034.
        /// </summary>
        public static int RealMainFormWidth
        {
            get { return GlobalVars.m_mainformwidth + GlobalVars.Setting.ButtonGap * 2; }
        }

        public static int MinFormWidth
        {
            get { return 1024; }
        }

        public static int MainFormHeight
        {
            get { return GlobalVars.m_mainformheight; }
            set { GlobalVars.m_mainformheight = value; }
        }

        public static int MainFormLeft
        {
            get { return GlobalVars.m_mainformleft; }
            set { GlobalVars.m_mainformleft = value; }
        }

        public static int MainFormTop
        {
            get { return GlobalVars.m_mainformtop; }
            set { GlobalVars.m_mainformtop = value; }
        }

        /// <summary>
        /// Adds the gap on both sides plus FORM_TITLE_HEIGHT, e.g. 768 + 2 * 5 + 20 = 798.
        /// </summary>
        public static int RealMainFormHeight
        {
            get {return GlobalVars.m_mainformheight + GlobalVars.Setting.ButtonGap * 2 + GlobalVars.FORM_TITLE_HEIGHT;}
        }

        public static int MonitorIndex
        {
            get { return GlobalVars.m_monitorindex; }
            set { GlobalVars.m_monitorindex = value; }
        }

        public static int InfoMonitorIndex
        {
            get { return GlobalVars.m_infoMonitorindex; }
            set { GlobalVars.m_infoMonitorindex = value; }
        }

        public static String DefaultFontFamily
        {
            get { return "Verdana"; }
        }

        public static float DefaultFontSize
        {
            get { return 8F; }
        }

        public static float DefaultBigFontSize
        {
            get { return 16F; }
        }

        public static String DefaultFontStyle
        {
            //Regular, Bold, Italic, Underline, Strikeout
            get { return "Regular"; }
        }

        public static String DefaultButtonFontStyle
        {
            //Regular, Bold, Italic, Underline, Strikeout
            get { return "Bold"; }
        }
        public static Color ButtonForeColor
        {
            get { return Color.White; }
        }
        public static Color ButtonBackColor
        {
            get {return Color.FromArgb(255, 128, 0);}
        }
        public static Color DefaultForeColor
        {
            get { return Color.Black; }
        }
        public static Color BackColor
        {
            get { return ColorTranslator.FromHtml("#C0C2C3"); }
        }
        public static Color LeaveColor
        {
            get { return ColorTranslator.FromHtml("#880088"); }
        }
        public static String DEFAULT_SEARCH_TEXT
        {
            get { return "suche..."; }
        }
        public static int INFOFORM_CONTROLOPACITY
        {
            get { return 30; }
        }

        [Obsolete]
        public static frmStartUp StartForm
        {
            get { return GlobalVars.m_frmstartup; }
        }

        public static Settings Setting
        {
            get { return m_setting; }
        }

        public static ControlSettings ControlSetting
        {
            get { return m_controlsetting; }
        }

        public static DataBase DataBase
        {
            get { return m_database; }
        }

        public static Locking Locking
        {
            get { return m_locking; }
        }

        public static WebTransfer WebTransfer
        {
            get { return m_webtransfer; }
        }

        public static Billing Billing
        {
            get { return m_billing; }
        }

        public static DeliveryNote DeliveryNote
        {
            get { return m_deliveryNote; }
        }

        public static SQLCommands SQLCommand
        {
            get { return m_sqlcommands; }
        }

        [Obsolete]
        public static Employee Employee
        {
            get { return m_employee; }
        }

        /// <summary>
        /// Returns the same object as Employee. Both read m_employee, which Close sets to null.
        /// </summary>
        public static Employee Customer
        {
            get { return m_employee; }
        }

        public static UserList UserDataList
        {
            get { return m_userlist; }
        }

        public static List<SearchItemLog> SearchItemLogList
        {
            get { return m_searchItemLogs; }
        }

        public static Display Display
        {
            get { return m_display; }
        }

        #region Tisch
        public static List<Chair> Chairs
        {
            get { return m_chairs; }
        }

        public static List<Table> Tables
        {
            get { return m_tables; }
        }
        #endregion

        public static DateTime LastAction
        {
            get { return m_lastaction; }
            set { m_lastaction = value; }
        }

        public static float DPIY
        {
            get { return m_dpiY; }
            set { m_dpiY = value; }
        }

        public static float DPIX
        {
            get { return m_dpiX; }
            set { m_dpiX = value; }
        }

        public static Boolean ApplicationIsLocked
        {
            get { return m_applicationLocked; }
            set { m_applicationLocked = value; }
        }

        public static Boolean DataLoaded
        {
            get { return m_dataLoaded; }
            set { m_dataLoaded = value; }
        }
        #region Helper Funtions 
        /// <summary>
        /// The value is computed once and cached in Setting.MinButtonHeight. While that stays 0,
        /// for example because DPIY is still 0, it is recomputed on every read. Windows taller than
        /// 800 get the full height and others get half: at 96 DPI, 96 * 0.75 = 72, which becomes 36
        /// when MainFormHeight is 800 or less. The halving is integer division after the int cast,
        /// so 73 would become 36.
        /// </summary>
        public static float MinButtonHeight
        {
            get 
            {
                if (GlobalVars.Setting.MinButtonHeight == 0)
                {
                    if (MainFormHeight > 800)
                        GlobalVars.Setting.MinButtonHeight = (int)(GlobalVars.m_dpiY * GlobalVars.m_optheight);
                    else
                        GlobalVars.Setting.MinButtonHeight = (int)(GlobalVars.m_dpiY * GlobalVars.m_optheight) / 2;
                }
                return GlobalVars.Setting.MinButtonHeight; 
            }
        }

        /// <summary>
        /// The first read that finds 0 writes 72 into the settings. A configured non-zero width is
        /// returned unchanged.
        /// </summary>
        public static float MinButtonWidth
        {
            get
            {
                if (GlobalVars.Setting.MinButtonWidth == 0)
                {
                    GlobalVars.Setting.MinButtonWidth = 72;
                }
                return GlobalVars.Setting.MinButtonWidth;
            }
        }

        /// <summary>
        /// Not cached: it is always DPIY * 0.125, so it is 0 before DPIY is set and 12 at 96 DPI.
        /// </summary>
        public static float MinButtonGap
        {
            get { return GlobalVars.m_dpiY * GlobalVars.m_optgap; }
        }

        #endregion

        #region Buttons

        /// <summary>
        /// Values are explicit and spread over separate ranges. Any int still casts to this type
        /// without error, even one that matches no member.
        /// </summary>
        public enum ButtonActions
        {
            NeuLaden = 0,
            Aufbuchen = 1,
            PrintInvoice = 2,
            DayClose = 4,
            Ende = 5,
            KarteLeeren = 6,
            Vorbestellung = 7,
            RKSV = 8,
            OpenTables = 9,
            Cashbook = 10,
            KassenLade = 12,
            Archiv = 13,

            AssignTableAdmin = 14,

            Settings = 54,
            Abmelden = 55,
            Update = 56,

            Restart = 57,

            SammelRechnung = 22,
            PaymentCategory = 23,

            BillRepeater = 24,
            RepeatTerminalReceipt = 25,

            Intern = 80,
            Bruch = 81,
            Mitarbeiter = 82,
            Einladung = 83,
            Chef = 84,

            Korrektur = 89,
            StornoAufTisch = 90,

            DatenSynchronisieren = 101,
            GetAllData = 102,
            SendData = 103,
            EinstellungenLaden = 104,
            DatenSenden = 103,
            Export = 105,
            GetWebShopRoute = 106,
            SetOffline = 107,
            TableCustomerHistory = 108,

            GetCloudbedTransaction = 109,

            WarenEingang = 301,
            Stock = 302,
            WarenTransfer = 303,
            UserDayClose = 304,

            Tisch = 1001,
            Rechnung = 1002,
            Umsatz = 1003,
            Journal = 1004,
            MyTotal = 1005,
            BankTransfer = 1006,
            CashTransfer = 1007,

            Kunden = 1011,
            Nachricht = 1012,
            Tara = 1013,

            OffeneTische = 1021,
            Weiteres = 1022,
            Request = 1023,

            Abbruch = 1031,

            StandardTisch = 1032,
            StandardTischAbrechnen = 1033,
            ExpressPayment = 1034,


            Info = 1035,

            GuthabenLaden = 1041,
            GuthabenLeeren = 1042,
            CreateVoucher = 1043,
            DeliveryNote = 1044,
            GetVoucherInfo = 1045,
            GetVoucherPayout = 1046,
            
            PrintSeparatorLine = 1051,

            RebateByCode = 1052,
            OpenDrawer = 1053,

            Storno = 2002,

            // Aktionen der alten Oberfläche (frmTouchMe)
            Adjust = 3001,
            BestellungAbbrechen = 3002,
            Cancel = 3003,
            CancelBill = 3004,
            CardArtikel = 3005,
            CardTest = 3006,
            CardZuBuchen = 3007,
            CashBook = 3008,
            CashOut = 3009,
            CompleteDataSync = 3010,
            CyclUser = 3011,
            EOD = 3012,
            GoodsIn = 3013,
            Gutschein = 3014,
            Gutscheinkarte = 3015,
            Lieferschein = 3016,
            Logout = 3017,
            Loss = 3018,
            LossBruch = 3019,
            LossChef = 3020,
            LossEmployee = 3021,
            LossInvite = 3022,
            MyReport = 3023,
            Pause = 3024,
            PayImmediately = 3025,
            PosExport = 3026,
            PreOrder = 3027,
            RebateVoucherCode = 3028,
            RefreshData = 3029,
            Report = 3030,
            Serco = 3031,
            StockTransport = 3032,
            SyncData = 3033,
            TischAbbuchen = 3034,
            Trara = 3035
        }

        public enum TableButtonActions
        {
            Abbrechen = 0,
            Drucken = 1,
            AuswahlBuchen = 2,
            Umbuchen = 3,
            Splitten = 4,
            Storno = 5,

            OffeneTische=6,

            Liste = 11,
            Zeit = 12,
            Artikel = 13,

             User=14,
            Chair=15,

             GetAll=16,
             AufDenTisch=17,

            UmbuchenTischKunde = 32,
            
            WeiterMitTisch=33,
            RabattAufTisch=34,
            CustomerShare=35,
            Invitation=36,
            RabattCode=37,
            Reservierungen=41,
            GetTableIdentifier=42
        }

        public enum OrderCategory
        {
            GoodsIn = 10,
            Fresh = 20,
            Transfer = 100
        }

        #endregion

        #endregion

        #region Daten

        public static DayCloseStatus CurrentDayCloseStatus
        {
            get { return m_dayclosestatus; }
            set { m_dayclosestatus = value; }
        }

        public static int CurrentDayClose
        {
            get { return m_dayclose; }
            set { m_dayclose = value; }
        }

        /// <summary>
        /// Returns false while closing, or once LastAction plus InactiveTimeOut minutes lies in the
        /// past. For example, a last action at 10:00 with a 15-minute timeout counts as active
        /// until 10:15.
        /// </summary>
        public static Boolean IsActiv
        {
            get 
            {
                if (IsClosing)
                    return false;

                if (GlobalVars.m_lastaction.AddMinutes(GlobalVars.Setting.InactiveTimeOut) < DateTime.Now)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Sets LastAction back to DateTime.MinValue, so IsActiv reports false until Action or the
        /// CurrentUser setter runs again.
        /// </summary>
        public static void SetInactive()
        {
            m_lastaction = DateTime.MinValue;
        }

        /// <summary>
        /// Runs the SetLastTableAction statement against the local database. Any error is logged
        /// and not rethrown, so the caller carries on.
        /// </summary>
        public static void SetLastTableAction()
        {
            try
            {
                m_database.ExecuteNonQuery(m_sqlcommands.SetLastTableAction, DataBase.DatabaseType.LocaleDatabase, 30);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.SetLastTableAction", true);
            }
        }

        /// <summary>
        /// The numeric values do not follow the declared order (Succeed = 100 lies between Started
        /// and Gegenbuchen), so compare members by name and not by size.
        /// </summary>
        public enum DayCloseStatus 
        {
            None = -30,
            NotStarted = -20,
            StockMustBeCorrected = -10,
            Started = 0,
            Gegenbuchen = 110,
            Nachbuchen = 120,
            Succeed = 100
        }

        #endregion

        #region Archiv
        /// <summary>
        /// Null until something assigns it.
        /// </summary>
        public static DateTime? LastArchive
        {
            get { return m_lastarchive; }
            set { m_lastarchive = value; }
        }

        public static bool IsClosing
        {
            get { return m_closing; }
        }

        /// <summary>
        /// Shutdown. The closing flag is set before anything is cleared, so CurrentUser, IsActiv,
        /// NotifyMessage and the info-form wrappers that check IsClosing return early instead of
        /// reaching the nulled fields.
        /// </summary>
        public static void Close()
        {
            m_closing = true;

            m_controlsetting = null;
            m_webtransfer = null;
            m_sqlcommands = null;
            m_database = null;
            m_billing = null;
            // The info form is closed while m_setting still exists, because this step writes
            // Setting.InfoFormScreenNr.
            if (m_finfo != null && !m_finfo.IsDisposed)
            {
                Setting.InfoFormScreenNr = 0;
                m_finfo.Close();
                m_finfo.Dispose();
            }
            m_setting = null;
            m_employee = null;
            m_userlist = null;
            m_locking = null;
            m_display = null;
            m_deliveryNote = null;
            m_frmstartup = null;

        }

        /// <summary>
        /// Read at runtime from the file version of the executing assembly, independent of the
        /// CURRENT_VERSION constant.
        /// </summary>
        public static String GetVersion()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
        }

        #endregion

        #region Resume
        private static frmStartUp m_frmstartup = null;

        private static DateTime? m_lastarchive = null;
        #endregion

        #region Info-Form

        [Obsolete]
        public static frmInfo InfoForm
        {
            get { return m_finfo; }
            set { m_finfo = value; }
        }

        /// <summary>
        /// Forwards the call only when the info form is enabled and still open. Errors are logged
        /// with the method name.
        /// </summary>
        public static async Task UpdateInfoFormAsync()
        {
            try
            {
                if (IsClosing)
                    return;

                if (GlobalVars.Setting.UseInfoForm && m_finfo != null && !m_finfo.IsDisposed)
                {
                    await m_finfo.UpdateInfosAsync();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.UpdateInfoFormAsync", true);
            }
        }

        /// <summary>
        /// The form call runs in a thread-pool task that is awaited.
        /// </summary>
        public static async Task ClearInfoFormAsync()
        {
            try
            {
                if (IsClosing)
                    return;

                if (GlobalVars.Setting.UseInfoForm && m_finfo != null && !m_finfo.IsDisposed)
                {
                    await Task.Run(() => {
                        m_finfo.ClearDisplay();
                    });
                    
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.ClearInfoFormAsync", true);
            }
        }

        /// <summary>
        /// First passes Billing.CurrentCart to the form, then refreshes the remaining info,
        /// awaiting each step in turn.
        /// </summary>
        public static async Task UpdateSaleInfoAsync()
        {
            try
            {
                if (IsClosing)
                    return;

                if (GlobalVars.Setting.UseInfoForm && m_finfo != null && !m_finfo.IsDisposed)
                {
                    await m_finfo.UpdateSaleInfoAsync(GlobalVars.Billing.CurrentCart);
                    await m_finfo.UpdateInfosAsync();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.UpdateSaleInfoAsync", true);
            }
        }

        /// <summary>
        /// Makes the same two calls as UpdateSaleInfoAsync, but starts them without awaiting, so
        /// this method may return before they finish.
        /// </summary>
        [Obsolete]
        public static void AddInfoLine(String InfoLine, Decimal? Amount = null, bool Bold = false)
        {
            try
            {
                if (IsClosing)
                    return;

                if (GlobalVars.Setting.UseInfoForm && m_finfo != null && !m_finfo.IsDisposed)
                {
                    m_finfo.UpdateSaleInfoAsync(GlobalVars.Billing.CurrentCart);
                    m_finfo.UpdateInfosAsync();
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.AddInfoLine", true);
            }
        }

        /// <summary>
        /// Like ClearInfoFormAsync, this runs the form call in an awaited thread-pool task.
        /// </summary>
        public static async Task ShowInfoTipAsync()
        {
            try
            {
                if (IsClosing)
                    return;

                if (GlobalVars.Setting.UseInfoForm && m_finfo != null && !m_finfo.IsDisposed)
                {
                    await Task.Run(() => {
                        m_finfo.DisplayTip();
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.ShowInfoTipAsync", true);
            }
        }

        public static async Task ShowInfoTipDoneAsync()
        {
            try
            {
                if (IsClosing)
                    return;

                if (GlobalVars.Setting.UseInfoForm && m_finfo != null && !m_finfo.IsDisposed)
                {
                    await Task.Run(() => {
                        m_finfo.DisplayTipDone();
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.ShowInfoTipDoneAsync", true);
            }
        }

        /// <summary>
        /// Passes both strings to the form unchanged.
        /// </summary>
        public static async Task ShowPaymentProviderAsync(String sourcePage, String Base64Image)
        {
            try
            {
                if (IsClosing)
                    return;

                if (GlobalVars.Setting.UseInfoForm && m_finfo != null && !m_finfo.IsDisposed)
                {
                    await Task.Run(() => {
                        m_finfo.ShowPaymentProvider(sourcePage, Base64Image);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.ShowPaymentProviderAsync", true);
            }
        }

        /// <summary>
        /// Shows the info screen, then starts UpdateSaleInfoAsync without awaiting it. That method
        /// has its own guards and logging.
        /// </summary>
        public static async Task DisplayInfoScreenAsync()
        {
            try
            {
                if (IsClosing)
                    return;

                if (GlobalVars.Setting.UseInfoForm && m_finfo != null && !m_finfo.IsDisposed)
                {
                    await Task.Run(() => {
                        m_finfo.DisplayInfoScreen();
                    });

                    UpdateSaleInfoAsync();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.DisplayInfoScreenAsync", true);
            }
        }

        public static Process ScalingProcess
        {
            get { return m_scalingProcess; }
            set { m_scalingProcess = value; }
        }

        /// <summary>
        /// Passes the scaling item to the form in an awaited thread-pool task. Errors are logged
        /// under the AddInfoLine label.
        /// </summary>
        public static async Task AddScalingInfo(ScalingItem scalingItem)
        {
            try
            {
                if (IsClosing)
                    return;

                if (GlobalVars.Setting.UseInfoForm && m_finfo != null && !m_finfo.IsDisposed)
                {
                    await Task.Run(() => {
                        m_finfo.AddScalingInfo(scalingItem);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.AddInfoLine", true);
            }
        }

        /// <summary>
        /// Sets the form property directly on the calling thread, behind the same guards.
        /// </summary>
        [Obsolete]
        public static void InfoCashGiven(Decimal CashGiven)
        {
            try
            {
                if (IsClosing)
                    return;

                if (GlobalVars.Setting.UseInfoForm && m_finfo != null && !m_finfo.IsDisposed)
                    m_finfo.CashGiven = CashGiven;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.InfoCashGiven", true);
            }
        }

        [Obsolete]
        public static void InfoReturnMoney(Decimal ReturnMoney)
        {
            try
            {
                if (IsClosing)
                    return;

                if (GlobalVars.Setting.UseInfoForm && m_finfo != null && !m_finfo.IsDisposed)
                    m_finfo.ReturnMoney = ReturnMoney;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.InfoReturnMoney", true);
            }
        }

        /// <summary>
        /// Assigns the value straight to the form property. Errors are logged under the
        /// InfoReturnMoney label, as in InfoPerson.
        /// </summary>
        public static void InfoAmountOnCard(Decimal AmountOnCard)
        {
            try
            {
                if (IsClosing)
                    return;

                if (GlobalVars.Setting.UseInfoForm && m_finfo != null && !m_finfo.IsDisposed)
                    m_finfo.AmountOnCard = AmountOnCard;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.InfoReturnMoney", true);
            }
        }

        public static void InfoPerson(String PersonInfo)
        {
            try
            {
                if (IsClosing)
                    return;

                if (GlobalVars.Setting.UseInfoForm && m_finfo != null && !m_finfo.IsDisposed)
                    m_finfo.Person = PersonInfo;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.InfoReturnMoney", true);
            }
        }

        /// <summary>
        /// Terminates the form and turns UseInfoForm off, so every guarded wrapper and
        /// StartInfoForm do nothing until the setting is enabled again.
        /// </summary>
        public static void CloseInfoForm()
        {
            try
            {
                if (GlobalVars.Setting.UseInfoForm && m_finfo != null && !m_finfo.IsDisposed)
                {
                    m_finfo.Terminate();
                    m_finfo = null;
                    GlobalVars.Setting.UseInfoForm = false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.CloseInfoForm", true);
            }
        }

        /// <summary>
        /// Creates a form only when none exists or the old one is disposed, then places it through
        /// SetupInfoScreen. A form that is already open is left as it is.
        /// </summary>
        public static void StartInfoForm()
        {
            try
            {
                if (GlobalVars.Setting.UseInfoForm)
                {
                    if (m_finfo == null || m_finfo.IsDisposed)
                    {
                        m_finfo = new frmInfo();
                        SetupInfoScreen();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.StartInfoForm", true);
            }
        }

        /// <summary>
        /// Expects m_finfo to be assigned, as StartInfoForm ensures, and replaces a disposed form.
        /// An InfoFormScreenNr below 0 means choose a screen automatically, 0 means leave the form
        /// unplaced and hidden, and above 0 identifies a screen.
        /// </summary>
        public static void SetupInfoScreen()
        {
            try
            {
                if (GlobalVars.Setting.UseInfoForm && !GlobalVars.IsClosing)
                {
                    if (m_finfo.IsDisposed)
                    {
                        m_finfo = new frmInfo();
                    }

                    Log.LogInfo("SetupInfoScreen", "GlobalVars");

                    Screen[] screens = Screen.AllScreens;
                    int primaryIndex = -1;

                    // Automatic choice takes the first non-primary screen and keeps only the
                    // digits of its device name, e.g. \\.\DISPLAY2 becomes 2, which is saved to
                    // the setting. With only one screen nothing is found and the setting stays
                    // negative. A device name without digits makes Convert.ToInt32 throw, and that
                    // error is logged.
                    if (GlobalVars.Setting.InfoFormScreenNr < 0)
                    {
                        for (int i = 0; i < screens.Length; i++)
                        {
                            if (!screens[i].Primary)
                            {
                                primaryIndex = i;

                                string resultString = System.Text.RegularExpressions.Regex.Replace(screens[primaryIndex].DeviceName, "[^0-9]", "");

                                GlobalVars.Setting.InfoFormScreenNr = Convert.ToInt32(resultString);

                                break;
                            }
                        }
                    }

                    if (GlobalVars.Setting.InfoFormScreenNr > 0)
                    {
                        for (int i = 0; i < screens.Length; i++)
                        {
                            // A screen matches when its device name ends with the stored number or
                            // its working-area width equals it, so the setting may also hold a
                            // width such as 1920. The first match gets the form: Location is set
                            // before maximising so the window maximises on that screen, then
                            // InfoMonitorIndex and InfoFormFound record the match.
                            if (screens[i].DeviceName.EndsWith(GlobalVars.Setting.InfoFormScreenNr.ToString())
                                || screens[i].WorkingArea.Width == GlobalVars.Setting.InfoFormScreenNr)
                            {
                                m_finfo.Location = screens[i].Bounds.Location;
                                m_finfo.WindowState = FormWindowState.Maximized;
                                m_finfo.Show();
                                m_finfo.SetControls();

                                InfoMonitorIndex = i;

                                GlobalVars.Setting.InfoFormFound = true;

                                break;
                            }
                            else if (primaryIndex < 0 && !screens[i].Primary)
                            {
                                primaryIndex = i;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GlobalVars.SetupInfoScreen", true);
            }
        }

        #endregion

        /// <summary>
        /// Marks activity now for the application and, if a user is held, for that user. It reads
        /// the field, so no fallback user is loaded.
        /// </summary>
        public static void Action()
        {
            m_lastaction = DateTime.Now;

            if (m_currentUser != null)
            {
                m_currentUser.LastActionTime = DateTime.Now;
            }
        }

        public static Boolean NewUser
        {
            get { return m_newuser; }
        }

        /// <summary>
        /// Replaces the Settings object. References obtained earlier through Setting keep pointing
        /// at the old one.
        /// </summary>
        public static void ResetSettings()
        {
            m_setting = new Settings();
        }

        /// <summary>
        /// An information balloon shown for NOTIFY_TIMEOUT milliseconds.
        /// </summary>
        public static void NotifyMessage(String Message)
        {
            NotifyMessage(Message, 0, NOTIFY_TIMEOUT);
        }

        /// <summary>
        /// Shows a balloon only while not closing and while the NotificationBar setting is on.
        /// IsClosing is checked first, so Setting is not read after Close. MessageType 0 uses the
        /// information icon, 99 uses the error icon, and any other value keeps whatever icon was
        /// set last.
        /// </summary>
        public static void NotifyMessage(String Message, int MessageType, int TimeOut)
        {
            if (!IsClosing && GlobalVars.Setting.NotificationBar)
            {
                if ((MessageType == 0))
                {
                    Notify.Icon = SystemIcons.Information;
                    Notify.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
                }
                else if ((MessageType == 99))
                {
                    Notify.Icon = SystemIcons.Error;
                    Notify.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Error;
                }

                Notify.BalloonTipText = Message;
                Notify.Visible = true;
                Notify.ShowBalloonTip(TimeOut);
            }
        }

        #region BackUpper

        /// <summary>
        /// Deletes backups older than KeepBackupDays by comparing yyyyMMdd integers, which sort in
        /// the same order as the dates they encode. Returns true also when the directory does not
        /// exist, and false after any error.
        /// </summary>
        public static bool DeleteOldBackups(String sDirectory)
        {
            try
            {
                DirectoryInfo dirinfo = new DirectoryInfo(sDirectory);

                int keepDate = 0;

                DateTime kdate = DateTime.Today;
                kdate = kdate.AddDays(-GlobalVars.Setting.KeepBackupDays);

                keepDate = Convert.ToInt32(kdate.ToString("yyyyMMdd"));

                if (dirinfo.Exists)
                {
                    foreach (FileInfo fi in dirinfo.GetFiles("*_BACKUP_*.mdb"))
                    {

                        var s = fi.Name;

                        // Takes the 8 characters before the 4-character .mdb extension, so names
                        // must end in an 8-digit yyyyMMdd stamp. A name that does not parse
                        // throws, which stops the loop, leaves the remaining files in place and
                        // returns false.
                        if (Convert.ToInt32(fi.Name.Substring(s.Length - 12, 8)) < keepDate)
                        {
                            System.IO.File.Delete(fi.FullName);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "DeleteOldBackups", true);
                return false;
            }
        }
        #endregion

        #region Keyboard

        /// <summary>
        /// Starts the Windows on-screen keyboard and ignores any failure.
        /// </summary>
        public static void OpenOSKeyboard()
        {
            try
            {
                System.Diagnostics.Process.Start("osk.exe");
            }
            catch { }
        }

        /// <summary>
        /// Kills only the first process named osk, if there is one, and ignores errors.
        /// </summary>
        public static void CloseOSKeyboard()
        {
            try
            {
                System.Diagnostics.Process[] osk = System.Diagnostics.Process.GetProcessesByName("osk");
                if (osk.Length > 0)
                    osk[0].Kill();
            }
            catch
            {
                
            }
        }

        #endregion
    }

    /// <summary>
    /// Per-member grid column settings. Position, Width and CellActivation start at -1, HAlign at
    /// 0, Hidden at false and the strings at null.
    /// </summary>
    public class GridAttribute : Attribute
    {
        private int _position = -1;
        private bool _hidden;
        private string _caption;
        private int _width = -1;
        private string _format;
        private int _halign;
        private int _cellActivation = -1;

        public bool Hidden
        {
            get { return _hidden; }
            set { _hidden = value; }
        }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public string Format
        {
            get { return _format; }
            set { _format = value; }
        }

        public int Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public int HAlign
        {
            get { return _halign; }
            set { _halign = value; }
        }

        public int CellActivation
        {
            get { return _cellActivation; }
            set { _cellActivation = value; }
        }
    }

    public class FONError
    {
        public String Code { get; set; }
        public String Message { get; set; }
        public bool IsFatal { get; set; }

        /// <summary>
        /// Returns only Message, so formatting an error as a string shows neither Code nor IsFatal.
        /// </summary>
        public override string ToString()
        {
            return Message;
        }
    }
}
