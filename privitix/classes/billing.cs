/*
 * Billing holds the state of the sale in progress at one point-of-sale terminal: the cart, totals,
 * payments, vouchers, table and card data. It also hands out invoice numbers from per-terminal
 * ranges stored in the SQL Server database. The constructor prepares the local backup folder, the
 * sale counter, the cash drawer, an optional polling timer and an optional fiscal connection, all
 * read from GlobalVars.Setting, so those settings must be loaded before an instance is built. Most
 * properties are plain holders, but the invoice and rotation properties query the database on
 * every read, and the zero-bill properties cache a result until it is replaced. CalculateTotal
 * derives the total, payment total and final total from the cart, and GetNetWeight asks the scale
 * for a weight and keeps the result in ScalingItem until ResetScalingItem clears it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using cardsandkeys.classes;
using privitix.classes.entity;
using drawer;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace privitix.classes
{
    /// <summary>
    /// Class for Billing
    /// </summary>
    public partial class Billing
    {
        #region Constructor

        /// <summary>
        /// Connection object used by the constructor when RunFiskaltrust is set: it is connected if
        /// needed, and its QueueAT result is logged.
        /// </summary>
        private FiskalTrust _ftE131 = new FiskalTrust();
        /// <summary>
        /// Created only when a watch directory is configured; it stays null otherwise, so code that
        /// touches it must allow for that.
        /// </summary>
        private Timer directoryWatcherTimer;
        private bool _fiskalTrustErrorWarningShown = false;
        private DateTime _fiskalTrustRetriedToSignAt = DateTime.MinValue;
        private bool _fiskalTrustTryZeroBill;
        private SearchItemLog _searchItemLog;
        private string _refreshAlertJson = null;

        /// <summary>
        /// contructor
        /// </summary>
        public Billing()
        {
            // Any exception in this block is logged and swallowed, so the object is still
            // constructed but every step after the failing one is skipped.
            try
            {
                // Field initializers run before this body, so BACKUP_TMP_SALE_DIRECTORY already
                // holds its AppData path here. CreateDirectory also creates the missing parent
                // folders.
                if (!Directory.Exists(BACKUP_TMP_SALE_DIRECTORY))
                {
                    Directory.CreateDirectory(BACKUP_TMP_SALE_DIRECTORY);
                }

                // The counter starts one past the last stored sale, so a last counter of 41 gives
                // 42 for the first sale of this session.
                m_salecounter = this.LastSaleCounter + 1;
                // The drawer port setting is narrowed to short. A value outside the short range
                // would be truncated by the unchecked cast.
                CashDrawer.ComPort = (short)(GlobalVars.Setting.DrawerPort);
                CashDrawer.Setting = GlobalVars.Setting.DrawerSetting;
                if (!String.IsNullOrEmpty(GlobalVars.Setting.WatchERPDirectory))
                {
                    // A Windows Forms timer raises Tick on the UI thread. Its Interval is in
                    // milliseconds and must be positive, or setting it throws, which ends the
                    // constructor at this point through the catch.
                    directoryWatcherTimer = new Timer();
                    directoryWatcherTimer.Interval = GlobalVars.Setting.WatchERPDirectoryTimer;
                    directoryWatcherTimer.Enabled = true;
                    // The handler is attached after Enabled is set. That is harmless because a
                    // Windows Forms timer can only raise Tick once the message loop processes it.
                    directoryWatcherTimer.Tick += DirectoryWatcherTimerAsync_Tick;
                }

                if (GlobalVars.Setting.RunFiskaltrust)
                {
                    // Connect is only attempted when the connection is not already open. The
                    // second check below then decides whether the queue information can be logged.
                    if (!_ftE131.Connected)
                    {
                        _ftE131.Connect(65536);
                    }

                    if (_ftE131.Connected)
                    {
                        Log.LogInfo(_ftE131.QueueAT(), "Billing");
                    }

                    // Get FiskalTrust Last Good
                    var FiskalTrustLastGood = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.FiskaltrustLastGood, DataBase.DatabaseType.LocaleDatabase);
                    // ExecuteScalar yields null when the query returns no row and DBNull when the
                    // column is NULL. Both leave _fiskaltrustLastGood at DateTime.MinValue.
                    if (FiskalTrustLastGood != null && !Convert.IsDBNull(FiskalTrustLastGood))
                    {
                        _fiskaltrustLastGood = Convert.ToDateTime(FiskalTrustLastGood);
                    }
                }
                
                // Rebates are enabled for any non-empty setting other than the literal "0". For
                // example, "5" enables them, while "" or "0" do not.
                m_blnrebate = !String.IsNullOrEmpty(GlobalVars.Setting.EmployeeRebates) && GlobalVars.Setting.EmployeeRebates != "0";
                // Reads the stored bon number as the last step, after the settings it depends on
                // are in place.
                this.ReadLastBonNrAsync();
            
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing", true);
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// String with Open Tables SQL
        /// </summary>
        private string _openTableSQL = String.Empty;
        /// <summary>
        /// The camel-case resolver makes Newtonsoft.Json write property names with a lowercase
        /// first letter when these settings are used.
        /// </summary>
        private JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings()
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
        };
        /// <summary>
        /// Set when the instance is created, so it starts at construction time rather than at
        /// MinValue.
        /// </summary>
        private DateTime _lastRefreshTime = DateTime.Now;

        private BlueCodeReceipt _blueCodeReceipt;
        private string _messageBrokerText;
        private long m_lastbonnr;
        private long? m_currentinvoicenr;
        private long m_lastsavedinvoicenr;
        private long m_salecounter;
        private int m_rotationid;
        private BillingMode m_billingmode;
        private DateTime? m_currentrotationtime;
        private DateTime? m_nexttrotationtime;
        private bool m_runningbill;
        private bool m_printTwice;
        private decimal m_total;
        private decimal m_supporttotal;
        private decimal m_taxsupport;
        private decimal m_finaltotal;
        private decimal m_paymenttotal;
        private decimal m_lastpaymentamount;
        private decimal m_supportedtoday;
        private decimal m_rebate;
        private decimal m_availableamountoncard;
        private decimal m_previousamountoncard;
        private decimal m_tip;
        private decimal m_availableamountoncardbeforepaying;
        private bool m_blnrebate;
        private int m_tableid;
        private int m_chairnr;
        private int m_maxopentableid;
        private bool m_loss;
        private int m_pax;
        private bool m_cancellation;
        private long? m_zeroBillRequired;
        private int m_opentables;
        private int m_opentable_pieces;
        private decimal m_tareWeight;
        private decimal m_opentable_sale;
        private MonthlySupport m_support;
        private DateTime? m_nextmonthlyzerobill;
        private bool m_terminalSignature;
        private bool m_forceBilling;
        private string m_productionPrinterList;
        private ScalingItem m_scalingItem;

        /// <summary>
        /// File holding the last bon number of this POS
        /// </summary>
        private string BON_FILE_NAME = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA\\KASSA\\BON_NR_" + GlobalVars.Setting.POSNR.ToString();
        /// <summary>
        /// The single cart instance for the sale. CurrentCart, CashGiven, CashPayment and
        /// CalculateTotal all read this same object.
        /// </summary>
        private Cart _cart = new Cart();
        private int FISKALTRUST_ERROR_REMINDER = 10;
        /// <summary>
        /// Stays at MinValue until the constructor loads a stored value from the local database.
        /// </summary>
        private DateTime _fiskaltrustLastGood = DateTime.MinValue;
        private DateTime _cartBackupRequestStart = DateTime.MinValue;
        private DateTime m_lastBillingAction = DateTime.MinValue;
        private SoldCategory m_soldcategory = SoldCategory.Verkauf;
        /// <summary>
        /// Exposed read-only through CurrentSale. The reference never changes within this class.
        /// </summary>
        private UtilSaleCalculation m_sale = new UtilSaleCalculation();
        private GlobalVars.ButtonActions m_buttonaction = GlobalVars.ButtonActions.Tisch;
        private string m_transactionnr = "";
        private string m_requestnumber = "";
        private DateTime m_requestdate = DateTime.Today;
        private string m_requestnote = "";
        private string m_message = String.Empty;
        private string m_tabledesc = "";
        private int m_currentcourse = 1;
        private int m_billrepeater = 1;
        /// <summary>
        /// Exposed read-only through FirstPaymentWithId and starts as true.
        /// </summary>
        private bool m_firstpaymentwithid = true;
        /// <summary>
        /// Public field configured in the constructor with the COM port and drawer setting from
        /// GlobalVars.Setting.
        /// </summary>
        public ucDrawer CashDrawer = new ucDrawer();
        /// <summary>
        /// Both timestamps start at construction time. Only LastBill is exposed, and it is
        /// read-only.
        /// </summary>
        private DateTime m_lastBill = DateTime.Now;
        private DateTime m_lastCleared = DateTime.Now;
        private string m_customerReceipt = String.Empty;
        private string m_merchantReceipt = String.Empty;
        private string m_transactionId = String.Empty;
        private string m_changePrinterByPayment = "";
        private List<Voucher> _voucherRedeemedList = new List<Voucher>();
        private List<Voucher> _voucherHandOutList = new List<Voucher>();
        /// <summary>
        /// Separate Printing instances for invoices, losses, production and tables, so settings on
        /// one do not carry over to another.
        /// </summary>
        private Printing m_invoiceprint = new Printing();
        private Printing m_lossprint = new Printing();
        private Printing m_productionPrint = new Printing();
        private Printing m_tableprint = new Printing();

        /// <summary>
        /// Directory for temporary sale backups
        /// </summary>
        private string BACKUP_TMP_SALE_DIRECTORY = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA\\KASSA\\tmp";
        /// <summary>
        /// File for temporary sale backup
        /// </summary>
        private string BACKUP_TMP_SALE_FILE = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA\\KASSA\\tmp\\tmp_" + GlobalVars.Setting.RestaurantId.ToString() + "_" + GlobalVars.Setting.POSNR.ToString() + "_sold.tmp";

        #endregion

        #region Properties

        /// <summary>
        /// Property to manage the book category of the last table booking
        /// </summary>
        public BookCategory LastTableDoBookingCategory { get; set; } = BookCategory.GetAll;

        /// <summary>
        /// Property to manage the time of the last table booking
        /// </summary>
        public DateTime LastTableDoBooking { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Property to manage the invoice number of the last table booking
        /// </summary>
        public long LastTableDoBookingInvoiceNumber { get; set; }

        /// <summary>
        /// Property to manage opent table SQL
        /// </summary>
        public string OpenTableSQL
        {
            // Write-only: the stored SQL can only be read from inside the class through
            // _openTableSQL.
            set
            {
                _openTableSQL = value;
            }
        }

        /// <summary>
        /// Property to get information if running bill, or repeating bill
        /// </summary>
        public bool RunningBill
        {
            get
            {
                return m_runningbill;
            }
            set
            {
                m_runningbill = value;
            }
        }

        /// <summary>
        /// Property to inform about printing
        /// </summary>
        public bool Print
        {
            // Exposes m_printTwice under the name Print. Both refer to the same flag.
            get
            {
                return m_printTwice;
            }
            set
            {
                m_printTwice = value;
            }
        }

        /// <summary>
        /// Property to inform about loss printing
        /// </summary>
        public bool Loss
        {
            get
            {
                return m_loss;
            }
            set
            {
                m_loss = value;
            }
        }
        public int Pax
        {
            get
            {
                return m_pax;
            }
            set
            {
                m_pax = value;
            }

        }

        /// <summary>
        /// Property to inform about cancelation
        /// </summary>
        public bool Cancellation
        {
            get
            {
                return m_cancellation;
            }
            set
            {
                m_cancellation = value;
            }
        }
                
        /// <summary>
        /// Property to inform about Rebate allowance
        /// </summary>
        public bool RebateExists
        {
            get
            {
                return m_blnrebate;
            }
            set
            {
                m_blnrebate = value;
            }
        }

        /// <summary>
        /// Property to manage Rebate
        /// </summary>
        public decimal Rebate
        {
            get
            {
                return m_rebate;
            }
            // The new rebate is stored first, then possibly reapplied to items already in the
            // cart.
            set
            {
                m_rebate = value;
                // When ResetRebateOnItemBook is set, a zero rebate is stored without touching
                // existing items or asking the user.
                if (GlobalVars.Setting.ResetRebateOnItemBook && m_rebate == 0)
                {
                    return;
                }
                // The dialog only appears when RebateAfterwards is set and sale data exists. The
                // short-circuit order means no dialog is shown otherwise.
                if(GlobalVars.Setting.RebateAfterwards && GlobalVars.DataBase.SaleDataCount > 0 && MessageBox.Show("Rabatt nachträglich anwenden?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    foreach (var item in _cart.Items)
                    {
                        // Removes the rebate already given and applies the new one. For example,
                        // 9.00 at a given 0.10 becomes 9.00 / 0.9 = 10.00, then 10.00 * (1 - 0.20)
                        // = 8.00 for a new rebate of 0.20. Rebates are fractions, not percentages.
                        item.GrossPrice = item.GrossPrice / (1 - item.GivenRebatePercentage) * (1 - m_rebate);
                        // Storing the new fraction lets a later change undo this one with the same
                        // formula.
                        item.GivenRebatePercentage = m_rebate;
                    }
                }
            }
        }

        /// <summary>
        /// Property for current sale
        /// </summary>
        public UtilSaleCalculation CurrentSale
        {
            get
            {
                return this.m_sale;
            }
        }

        /// <summary>
        /// Property to manage last bon number
        /// </summary> 
        public long LastBonNumber {
            get
            {
                return m_lastbonnr;
            }
            set
            {
                // Every assignment also saves the number through SaveLastBonNrAsync, so setting
                // the same value twice writes twice.
                m_lastbonnr = value;
                this.SaveLastBonNrAsync();
            }
        }

        /// <summary>
        /// Property to manage last saved invoice number
        /// </summary>
        public long LastSavedInvoiceNr
        {
            get
            {
                // Zero means "not loaded yet", so the value is fetched from the database. If the
                // database also yields 0, every read queries again.
                if (m_lastsavedinvoicenr == 0)
                {
                    // LastInvoiceNumber also overwrites m_currentinvoicenr as a side effect, which
                    // changes what CurrentInvoiceNumber returns.
                    m_lastsavedinvoicenr = this.LastInvoiceNumber;
                }

                return m_lastsavedinvoicenr;
            }
            set
            {
                m_lastsavedinvoicenr = value;
            }
        }

        /// <summary>
        /// Property to manage last billing action date
        /// </summary>
        public DateTime LastBillingAction
        {
            get
            {
                return m_lastBillingAction;
            }
            set
            {
                m_lastBillingAction = value;
            }
        }

        /// <summary>
        /// Property to manage last bon number
        /// </summary>
        public long SaleCounter
        {
            get
            {
                return m_salecounter;
            }
            set
            {
                m_salecounter = value;
            }
        }

        /// <summary>
        /// Property to manage current sold category
        /// </summary>
        public SoldCategory CurrentSoldCategory
        {
            get
            {
                return m_soldcategory;
            }
            set
            {
                m_soldcategory = value;
            }
        }

        
        /// <summary>
        /// Property to manage supported amount on current day
        /// </summary>
        public decimal SupportedToday
        {
            get
            {
                return m_supportedtoday;
            }
            set
            {
                m_supportedtoday = value;
            }
        }

        /// <summary>
        /// Property to manage the current table; sets the table description as well
        /// </summary>
        public int TableId
        {
            get
            {
                return m_tableid;
            }
            set
            {
                // Zero means "no table" and clears the description. Any other id is looked up in
                // GlobalVars.DataBase.TableList.
                m_tableid = value;
                if (m_tableid == 0)
                {
                    m_tabledesc = String.Empty;
                    return;
                }
                Table table = GlobalVars.DataBase.TableList.FirstOrDefault(q => q.ID_Table == m_tableid);
                // When no table has this id, the previous description is kept unchanged.
                if (table != null)
                {
                    m_tabledesc = table.TableDesc;
                }
            }
        }

        /// <summary>
        /// Property to manage chair number
        /// </summary>
        public int ChairNr
        {
            get
            {
                return m_chairnr;
            }
            set
            {
                m_chairnr = value;
            }
        }

        /// <summary>
        /// Property to manage table description
        /// </summary>
        public string TableDescription
        {
            get
            {
                return m_tabledesc;
            }
            set
            {
                m_tabledesc = value;
            }
        }

        /// <summary>
        /// Property to manage current course number
        /// </summary>
        public int CurrentCourseNumber
        {
            get
            {
                return m_currentcourse;
            }
            set
            {
                m_currentcourse = value;
            }
        }

        /// <summary>
        /// Property to manage bill repeater
        /// </summary>
        public int BillRepeater
        {
            get
            {
                return m_billrepeater;
            }
            set
            {
                m_billrepeater = value;
            }
        }

        /// <summary>
        /// Property to manage the list of redeemed vouchers
        /// </summary>
        public List<Voucher> VoucherRedeemList
        {
            get
            {
                return _voucherRedeemedList;
            }
            set
            {
                _voucherRedeemedList = value;
            }
        }

        /// <summary>
        /// Property for the current search item log
        /// </summary>
        public SearchItemLog CurrentSearchItemLog
        {
            get
            {
                return _searchItemLog;
            }
        }

        /// <summary>
        /// property for merchant receipt
        /// automatically readable once an ecr card payment has been performed
        /// </summary>
        public string MerchantReceipt
        {
            // Holds whatever receipt text the payment code stores here. This class never fills it
            // itself.
            get { return m_merchantReceipt; }
            set { m_merchantReceipt = value; }
        }

        /// <summary>
        /// property for customer receipt
        /// automatically readable once an ecr card payment has been performed
        /// </summary>
        public string CustomerReceipt
        {
            get { return m_customerReceipt; }
            set { m_customerReceipt = value; }
        }

        /// <summary>
        /// property for transaction id where ecr cards have been used
        /// </summary>
        public string TransactionId
        {
            get { return m_transactionId; }
            set { m_transactionId = value; }
        }

        /// <summary>
        /// property for terminal signature printing status
        /// </summary>
        public bool TerminalSignature
        {
            get { return m_terminalSignature; }
            set { m_terminalSignature = value; }
        }

        /// <summary>
        /// property for force billing status
        /// sometimes we need to overwrite global settings for displaying the questions
        /// </summary>
        public bool ForceBilling
        {
            get { return m_forceBilling; }
            set { m_forceBilling = value; }
        }

        /// <summary>
        /// Property to manage tare weight
        /// </summary>
        public decimal TareWeight
        {
            get
            {
                return m_tareWeight;
            }
            set
            {
                m_tareWeight = value;
            }
        }

        /// <summary>
        /// Property to manage scaling file details
        /// </summary>
        public ScalingItem ScalingItem
        {
            // Filled by GetNetWeight when scaling is enabled, and null again after
            // ResetScalingItem.
            get
            {
                return m_scalingItem;
            }
        }

        /// <summary>
        /// Property to reature last system invoice number
        /// </summary>
        public long LastInvoiceNumber
        {
            get
            {
                // Each read runs a query and is never cached. The same read also sets
                // m_currentinvoicenr.
                object val = null;
                string sql = "SELECT MAX(ID_Invoice) AS MAXNR FROM tInvoiceContact " +
                    "WHERE ID_Invoice>@minNr" +
                    " AND ID_Invoice<@maxNr";
                SqlCommand cmd = new SqlCommand(sql, GlobalVars.DataBase.WBVSQLConnection);
                // Each POS owns the block of numbers between POSNR * MaxInvoiceNumber and (POSNR +
                // 1) * MaxInvoiceNumber, both bounds excluded. For POSNR 3 and MaxInvoiceNumber
                // 100000, only 300001 to 399999 are searched.
                cmd.Parameters.AddWithValue("@minNr", GlobalVars.Setting.POSNR * GlobalVars.Setting.MaxInvoiceNumber);
                cmd.Parameters.AddWithValue("@maxNr", (GlobalVars.Setting.POSNR + 1) * GlobalVars.Setting.MaxInvoiceNumber);
                val = cmd.ExecuteScalar();
                // MAX over no rows returns one row holding NULL, which arrives as DBNull. That
                // case and a result of 0 both report 0.
                if (!Convert.IsDBNull(val) && Convert.ToInt64(val) != 0)
                {
                    m_currentinvoicenr = Convert.ToInt64(val);
                }
                else
                {
                    m_currentinvoicenr = 0;
                }
                return m_currentinvoicenr.Value;
            }
        }

        /// <summary>
        /// Property to feature next invoice number
        /// </summary>
        public long NextInvoiceNumber
        {
            get
            {
                // Searches the inclusive range FirstInvoiceNumber to LastInvoiceNumber from
                // settings and returns the number after the highest one found.
                object val = null;
                string sql = "SELECT MAX(ID_Invoice) AS MAXNR FROM dbo.tInvoiceContact " +
                    "WHERE ID_Invoice>=@firstNr" +
                    " AND ID_Invoice<=@lastNr";
                val = null;
                SqlCommand cmd = new SqlCommand(sql, GlobalVars.DataBase.WBVSQLConnection);
                cmd.Parameters.AddWithValue("@firstNr", GlobalVars.Setting.FirstInvoiceNumber);
                cmd.Parameters.AddWithValue("@lastNr", GlobalVars.Setting.LastInvoiceNumber);
                val = cmd.ExecuteScalar();
                if (!Convert.IsDBNull(val) && Convert.ToInt64(val) != 0)
                {
                    m_currentinvoicenr = Convert.ToInt64(val) + 1;
                }
                else
                {
                    // With no invoice in the range yet, numbering starts at FirstInvoiceNumber
                    // itself.
                    m_currentinvoicenr = GlobalVars.Setting.FirstInvoiceNumber;
                }
                // The result is raised above the CurrentInvoiceNumber setting. For example, with
                // First 100, Last 199, a stored maximum of 150 and a setting of 160, the query
                // gives 151, which becomes 161.
                if (m_currentinvoicenr <= GlobalVars.Setting.CurrentInvoiceNumber)
                {
                    m_currentinvoicenr = GlobalVars.Setting.CurrentInvoiceNumber + 1;
                }
                // Once the range is used up the field becomes null, so the .Value below throws
                // InvalidOperationException and the caller receives an exception instead of a
                // number.
                if (m_currentinvoicenr > GlobalVars.Setting.LastInvoiceNumber)
                {
                    m_currentinvoicenr = null;
                }
                return m_currentinvoicenr.Value;
            }
        }

        /// <summary>
        /// property to return the next invoice number by PCC by posnr
        /// </summary>
        public long NextInvoiceNumberByPosNr(int PosNr)
        {
            // Works like LastInvoiceNumber's per-POS block, but for any given PosNr, and returns
            // the next free number.
            string sql = "SELECT MAX(ID_Invoice) AS MAXNR FROM dbo.tInvoiceContact " +
                 "WHERE ID_Invoice>=@minNr" +
                 " AND ID_Invoice<=@maxNr";
            long ret = 0;
            object val = null;
            SqlCommand cmd = new SqlCommand(sql, GlobalVars.DataBase.WBVSQLConnection);
            // The bounds are inclusive here. The +1 makes the lower bound equal the exclusive
            // bound used by LastInvoiceNumber. For PosNr 2 and MaxInvoiceNumber 100000 the range
            // is 200001 to 300000.
            cmd.Parameters.AddWithValue("@minNr", PosNr * GlobalVars.Setting.MaxInvoiceNumber + 1);
            cmd.Parameters.AddWithValue("@maxNr", (PosNr + 1) * GlobalVars.Setting.MaxInvoiceNumber);
            val = cmd.ExecuteScalar();
            if (!Convert.IsDBNull(val) && Convert.ToInt64(val) != 0)
            {
                ret = Convert.ToInt64(val) + 1;
            }
            else
            {
                // An empty block starts at its first number, for example 200001 for PosNr 2.
                ret = PosNr * GlobalVars.Setting.MaxInvoiceNumber + 1;
            }
            // Numbers at or below the highest number known to MaxOnlineInvoiceNumbers for this POS
            // are skipped. For example, a candidate of 200051 with a known maximum of 200080
            // becomes 200081.
            if (ret <= MaxOnlineInvoiceNumbers.GetMaxInvoiceNmber(PosNr))
            {
                ret = MaxOnlineInvoiceNumbers.GetMaxInvoiceNmber(PosNr) + 1;
            }
            // Going past the end of the block throws instead of spilling into the next POS's
            // numbers.
            if (ret > (PosNr + 1) * GlobalVars.Setting.MaxInvoiceNumber)
            {
                throw new Exception("no invoice number available");
            }
            return ret;
        }

        /// <summary>
        /// Property to showcase current invoice number 
        /// </summary>
        public long CurrentInvoiceNumber
        {
            get
            {
                // Only valid after LastInvoiceNumber or NextInvoiceNumber has set the field.
                // Before that, or after NextInvoiceNumber ran out of numbers, .Value throws
                // InvalidOperationException.
                return m_currentinvoicenr.Value;
            }
        }

        /// <summary>
        /// Property to feature next weekly rotation id 
        /// </summary>
        public int CurrentRotationID
        {
            get
            {
             
                // Prefers the latest rotation that has already started today. Before the first one
                // of the day it falls back to the next upcoming rotation. Reading this property
                // runs up to three queries.
                DateTime? rotationTime = CurrentRotationTime ?? NextRotationTime;

                if (rotationTime == null)
                {
                    return 0;
                }

                // SET DATEFIRST 1 makes Monday day 1, so DATEPART(w, ...) gives 1 to 7 from Monday
                // to Sunday. Rows with weekday 0 match on every day.
                SqlCommand cmd = new SqlCommand(
                                                "SET DATEFIRST 1" + "\n"
                                                + "SELECT tRotation.ID_Rotation, tRotation.rotationtime FROM tRotation " +
                                                "WHERE ((tRotation.active)=1) AND ((tRotation.weekday)=DATEPART(w,GETDATE()) Or (tRotation.weekday)=0) " +
                                                "AND ((tRotation.rotationtime)=@rotationtime);", 
                                                GlobalVars.DataBase.WBVSQLConnection);
                cmd.Parameters.AddWithValue("@rotationtime", rotationTime.Value);
                object val = cmd.ExecuteScalar();
                // ExecuteScalar returns null when no row matches. Convert.IsDBNull(null) is false
                // and Convert.ToInt32(null) gives 0, so that case also yields 0.
                if (!Convert.IsDBNull(val))
                {
                    m_rotationid = Convert.ToInt32(val);
                }
                else
                {
                    m_rotationid = 0;
                }
                return m_rotationid;
            }
        }

        /// <summary>
        /// Property to feature last weekly rotation id 
        /// </summary>
        public DateTime? CurrentRotationTime
        {
            get
            {
                // The current time of day is converted to a DATETIME, which compares it against
                // stored times on the base date. MAX picks the latest active rotation at or before
                // now.
                object tijd = new SqlCommand("SET DATEFIRST 1" + "\n"
                                                + "SELECT Max(tRotation.rotationtime) AS RT FROM tRotation " +
                                                "WHERE ((tRotation.active)=1) AND ((tRotation.weekday)=DATEPART(w,GETDATE()) Or (tRotation.weekday)=0) " +
                                                "AND (tRotation.rotationtime<=CONVERT(DATETIME,CONVERT(TIME,GETDATE())));", GlobalVars.DataBase.WBVSQLConnection).ExecuteScalar();
                // MAX with no qualifying row gives DBNull, which is reported as null, meaning no
                // rotation has started yet today.
                if (Convert.IsDBNull(tijd))
                {
                    m_currentrotationtime = null;
                }
                else
                {
                    m_currentrotationtime = Convert.ToDateTime(tijd);
                }
                return m_currentrotationtime;
            }
        }

        /// <summary>
        /// Property to feature next weekly rotation id 
        /// </summary>
        public DateTime? NextRotationTime
        {
            get
            {
                // Same filter as CurrentRotationTime, but MIN over times at or after now gives the
                // earliest rotation still to come today.
                object tijd = new SqlCommand("SET DATEFIRST 1" + "\n"
                                                + "SELECT Min(tRotation.rotationtime) AS RT " +
                                                "FROM tRotation " +
                                                "WHERE ((tRotation.active)=1) AND ((tRotation.weekday)=DATEPART(w,GETDATE()) Or (tRotation.weekday)=0) " +
                                                "AND (tRotation.rotationtime>=CONVERT(DATETIME,CONVERT(TIME,GETDATE())));", GlobalVars.DataBase.WBVSQLConnection).ExecuteScalar();
                // DBNull here means no rotation remains today, so null is returned.
                if (Convert.IsDBNull(tijd))
                {
                    m_nexttrotationtime = null;
                }
                else
                {
                    m_nexttrotationtime = Convert.ToDateTime(tijd);
                }
                return m_nexttrotationtime;
            }
        }


        /// <summary>
        /// Property that manages the information for last action done
        /// </summary>
        public DateTime LastBill
        {
            get
            {
                return m_lastBill;
            }
        }

        /// <summary>
        /// Property to manage next monthly zero bill time
        /// </summary>
        public DateTime NextMonthlyZeroBill
        {
            get
            {
                // The cached value is reused until it is null or has passed, then recomputed from
                // the local database.
                if ((m_nextmonthlyzerobill == null || m_nextmonthlyzerobill <= DateTime.Now))
                {
                    // A positive count schedules the first day of next month. Otherwise it
                    // schedules the first day of the current month. Either way DayCloseDelay
                    // minutes are added, so a delay of 30 gives 00:30 on that day.
                    if (Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.NextMonthlyZeroBill, DataBase.DatabaseType.LocaleDatabase)) > 0)
                    {
                        m_nextmonthlyzerobill = (new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1)).AddMonths(1).AddMinutes(GlobalVars.Setting.DayCloseDelay);
                    }
                    else
                    {
                        // This result is normally already in the past, so the next read recomputes
                        // it again and reruns the query until the count turns positive.
                        m_nextmonthlyzerobill = (new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1)).AddMinutes(GlobalVars.Setting.DayCloseDelay);
                    }
                }
                return m_nextmonthlyzerobill.Value;
            }
            set
            {
                m_nextmonthlyzerobill = value;
            }
        }

        /// <summary>
        /// Property to manage ZeroBillRequired flag
        /// </summary>
        public long ZeroBillRequired
        {
            get
            {
                // Loaded once from the local database on first read. Later reads return the cached
                // value until the setter replaces it.
                if (m_zeroBillRequired == null)
                {
                    m_zeroBillRequired = Convert.ToInt64(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.LastFiskalttrustState, DataBase.DatabaseType.LocaleDatabase));
                }

                return m_zeroBillRequired.Value;
            }
            set
            {
                m_zeroBillRequired = value;
            }
        }
  

        /// <summary>
        /// Property to manage last DallasTag Transaction
        /// </summary>
        public string TransactionNr
        {
            get
            {
                return m_transactionnr;
            }
            set
            {
                m_transactionnr = value;
                // Only applies to NFC card types and to values of at least 32 characters. Shorter
                // values are stored unchanged.
                if (GlobalVars.Setting.CardType.ToLower() == "nfc" && m_transactionnr.Length >= 32)
                {
                    m_transactionnr = m_transactionnr.Substring(0, 32);
                    // Inserting at 24, then 16, then 8 keeps the earlier positions valid, because
                    // each insertion only shifts characters after it. Thirty-two characters become
                    // four groups of eight joined by dashes, 35 characters in all.
                    for (int i = 3; i > 0; i--)
                    {
                        m_transactionnr = m_transactionnr.Insert(i * 8, "-");
                    }
                }
            }
        }

        /// <summary>
        /// Property to manage request number for tip printing
        /// </summary>
        public string RequestNumber
        {
            get
            {
                return m_requestnumber;
            }
            set
            {
                m_requestnumber = value;
            }
        }

        /// <summary>
        /// Property to manage request date for tip printing
        /// </summary>
        public DateTime RequestDate
        {
            get
            {
                return m_requestdate;
            }
            set
            {
                m_requestdate = value;
            }
        }

        /// <summary>
        /// Property to manage request notes for tip printing
        /// </summary>
        public string RequestNote
        {
            get
            {
                return m_requestnote;
            }
            set
            {
                m_requestnote = value;
            }
        }

        /// <summary>
        /// Property to manage current action (Table, OpenTable, Direct Sale, Cafeteria)
        /// </summary>
        public GlobalVars.ButtonActions Action
        {
            get
            {
                return m_buttonaction;
            }
            set
            {
                m_buttonaction = value;
            }
        }

        /// <summary>
        /// Property to manage Billing Mode (Receipt, Bill, VAT Report, Sales Report)
        /// </summary>
        public BillingMode CurrentBillingMode
        {
            get
            {
                return m_billingmode;
            }
            set
            {
                m_billingmode = value;
            }
        }
        public decimal VoucherTotal
        {
            get
            {
                // Sums Value over the handed-out vouchers. The early return gives the same 0 the
                // loop would for an empty list.
                if (_voucherHandOutList.Count == 0) return 0;

                decimal nVoucherTotalOut = 0;
                foreach (Voucher item in _voucherHandOutList)
                    nVoucherTotalOut += item.Value;

                return nVoucherTotalOut;
            }
        }

        public decimal VoucherRedeemTotal
        {
            get
            {
                // Same summation as VoucherTotal, but over the redeemed vouchers in
                // VoucherRedeemList.
                if (_voucherRedeemedList.Count == 0)
                    return 0;

                decimal nVoucherTotalOut = 0;
                foreach (Voucher item in _voucherRedeemedList)
                    nVoucherTotalOut += item.Value;

                return nVoucherTotalOut;
            }
        }

        /// <summary>
        /// Property to manage Total amount
        /// </summary>
        public decimal Total
        {
            get
            {
                return m_total;
            }
            set
            {
                m_total = value;
            }
        }

        /// <summary>
        /// Property to manage Final total amount
        /// </summary>
        public decimal FinalTotal
        {
            get
            {
                return m_finaltotal;
            }
            set
            {
                m_finaltotal = value;
            }
        }

        /// <summary>
        /// Property to manage Support Total amount
        /// </summary>
        public decimal SupportTotal
        {
            get
            {
                return m_supporttotal;
            }
            set
            {
                m_supporttotal = value;
            }
        }

        /// <summary>
        /// Property to manage Tax Support Total amount
        /// </summary>
        public decimal TaxSupportTotal
        {
            get
            {
                return m_taxsupport;
            }
            set
            {
                m_taxsupport = value;
            }
        }

        /// <summary>
        /// Property to manage Payment Total amount
        /// </summary>
        public decimal PaymentTotal
        {
            get
            {
                return m_paymenttotal;
            }
            set
            {
                m_paymenttotal = value;
            }
        }

        /// <summary>
        /// Property which returns a cart object
        /// </summary>
        public Cart CurrentCart
        {
            get
            {
                return _cart;
            }
        }

        /// <summary>
        /// Property to manage global message (important info)
        /// </summary>

        public string Message
        {
            get
            {
                return m_message;
            }
            set
            {
                m_message = value;
            }
        }

        public decimal CashPayment
        {
            get
            {
                // Only the first payment whose Id equals the configured cash category is counted.
                // 0 is returned when the cart holds none.
                PaymentItem cashPayment = _cart.Payments.FirstOrDefault(p => p.Id == GlobalVars.Setting.CashPaymentCategory);
                if (cashPayment == null)
                    return 0;
                return cashPayment.Amount;
            }
        }


        /// <summary>
        /// Property to manage last payment amount
        /// </summary>
        public decimal LastPaymentAmount
        {
            get
            {
                return m_lastpaymentamount;
            }
            set
            {
                m_lastpaymentamount = value;
            }
        }

        /// <summary>
        /// Property to expose BlueCodeReceipt Tyep
        /// </summary>
        public BlueCodeReceipt BlueCodeReceipt
        {
            get
            {
                return _blueCodeReceipt;
            }
        }

        /// <summary>
        /// Property to manage Tip Amount
        /// </summary>
        public decimal Tip
        {
            get
            {
                return m_tip;
            }
            set
            {
                m_tip = value;
            }
        }

        /// <summary>
        /// Property to manage amount given by customer
        /// </summary>
        public decimal CashGiven
        {
            get
            {
                return _cart.CashGiven;
            }
            set
            {
                // The amount is stored on the cart, not in a Billing field, so it follows the cart
                // it belongs to. Each assignment then calls GlobalVars.UpdateSaleInfoAsync.
                _cart.CashGiven = value;
                GlobalVars.UpdateSaleInfoAsync();
            }
        }

        /// <summary>
        /// Property to manage available amount on card
        /// </summary>
        public decimal AvailableAmountOnCard
        {
            get
            {
                return m_availableamountoncard;
            }
            set
            {
                m_availableamountoncard = value;
            }
        }
        /// <summary>
        /// Property to get available amount on card before paying - added for BlueCodeService
        /// </summary>
        public decimal AvailableAmountOnCardBeforePaying
        {
            get { return m_availableamountoncardbeforepaying; }
            set { m_availableamountoncardbeforepaying = value; }
        }

        /// <summary>
        /// Property to manage previous amount on card
        /// </summary>
        public decimal PreviousAmountOnCard
        {
            get
            {
                return m_previousamountoncard;
            }
            set
            {
                m_previousamountoncard = value;
            }
        }

        public bool FirstPaymentWithId
        {
            get { return m_firstpaymentwithid; }
        }

        /// <summary>
        /// Property to manage production printer list
        /// </summary>
        public string ProductionPrinterList
        {
            get
            {
                return m_productionPrinterList;
            }
            set
            {
                // The name list is stored in upper case. ToUpper is called on the value, so it
                // must not be null.
                m_productionPrinterList = value.ToUpper();
            }
        }

        #endregion

        #region Constants

        /// <summary>
        /// constant that complies the application setting folder
        /// </summary>
        private const string APP_COMPANY = "SYNOVIA";
        /// <summary>
        /// constant that complies the application setting folder
        /// </summary>
        private const string APP_SETTING_FOLDER = "KASSA";
        /// <summary>
        /// Temporary SELL Table name
        /// </summary>
        private const string TMPSELL_TABLENAME = "tmpSell";

        /// <summary>
        /// Tag System Code column in DataView
        /// </summary>
        public const string DISPENSING_SYSTEM_CODE_FIELD = "DispensingSystemCode";

        /// <summary>
        /// Pricelist Id column in DataTable
        /// </summary>
        public const string PRICELIST_ID_FIELD = "ID_BuffetMenue";

        /// <summary>
        /// Product id column in DataTable
        /// </summary>
        public const string PRICELIST_PRODUCTID_FIELD = "ID_Menue";

        /// <summary>
        /// Pricelist PLU column in DataTable
        /// </summary>
        public const string PRICELIST_PLU_FIELD = "MenueNr";

        /// <summary>
        /// Pricelist EAN column in DataTable
        /// </summary>
        public const string PRICELIST_EAN_FIELD = "EAN";

        public const string DEFAULT_SELL_TYPE = "BM";
        /// <summary>
        /// Display key name for card
        /// </summary>
        public const string CARD_READER_DISPLAY_KEY = "[CRD]";


        #endregion

        #region Methods

        /// <summary>
        /// method to log a search for an item
        /// </summary>
        public void LogSearchItem(SearchItemLog.Type LogType)
        {
            // The first call creates the log with the given type and does not count a click. Later
            // calls increment ClickCounts and refresh LastSearchTime, and ignore the type passed
            // in.
            if (_searchItemLog == null)
            {
                _searchItemLog = new SearchItemLog() { SearchType = LogType };
                return;
            }
            _searchItemLog.ClickCounts++;
            _searchItemLog.LastSearchTime = DateTime.Now;
        }

        /// <summary>
        /// method to set the customer
        /// </summary>
        public void SetCustomer(decimal AmountOnCard)
        {
            // Support is read first, then the card amount. The before-paying amount is copied from
            // GlobalVars.Billing, which equals the amount just set only when this instance is the
            // one held there.
            GetEmployeeSupport();
            this.AvailableAmountOnCard = AmountOnCard;
            this.AvailableAmountOnCardBeforePaying = GlobalVars.Billing.AvailableAmountOnCard;
        }

        public void GetEmployeeSupport()
        {
            // Daily support is used when CalculateSupport is on and MonthSupport is off. When
            // neither branch applies, SupportedToday keeps its previous value.
            if (GlobalVars.Setting.CalculateSupport && !GlobalVars.Setting.MonthSupport)
            {
                this.SupportedToday = GlobalVars.Customer.SupportedToDay();
            }
            else if (GlobalVars.Setting.MonthSupport && !GlobalVars.Setting.MonthSupportShots)
            {
                // Needs the customer's EmployeeData to contain ID_Person, ID_EmployeeGroup and
                // MaxAmount. SupportedToday ends up holding m_support's ConsumatedSupportAmount
                // after this calculation runs.
                SupportedToday = m_support.CalcAvailableSupportAmount(
                    Convert.ToInt32(GlobalVars.Customer.EmployeeData["ID_Person"]),
                    Convert.ToInt32(GlobalVars.Customer.EmployeeData["ID_EmployeeGroup"]),
                    Convert.ToDecimal(GlobalVars.Customer.EmployeeData["MaxAmount"]));
                SupportedToday = m_support.ConsumatedSupportAmount;
            }
        }


        /// <summary>
        /// method to calculate total
        /// </summary>
        public decimal CalculateTotal()
        {
            try
            {
                // The totals are zeroed first, so a failure part-way leaves zeros or partial
                // values rather than those of the previous calculation.
                m_total = 0;
                m_supporttotal = 0;
                m_taxsupport = 0;
                m_paymenttotal = 0;
                // Runs before the cart totals are read, so voucher values are in place when
                // ItemTotal and PaymentTotal are taken.
                this.SetVoucherValue();
                // Math.Round on decimal rounds midpoints to even, so 2.345 becomes 2.34 and 2.355
                // becomes 2.36.
                m_total = Math.Round(_cart.ItemTotal, 2);
                m_paymenttotal = _cart.PaymentTotal;
                // m_supporttotal was reset above and is not recomputed in this method, so here the
                // final total is total minus payments. For example, 20.00 total and 5.00 paid
                // leave 15.00 to pay.
                m_finaltotal = Math.Round(m_total - m_supporttotal - m_paymenttotal, 2);
                // At a self-service terminal with a known customer, nothing is left to pay: the
                // payment total is set to the whole total and the final total to 0.
                if(GlobalVars.Setting.SelfService && GlobalVars.Customer.Exists)
                {
                    m_finaltotal = 0;
                    m_paymenttotal = m_total - m_supporttotal;
                }
                return m_total;
            }
            catch (Exception exp)
            {
                // Errors are logged and 0 is returned. The totals fields may then hold partial
                // values.
                Log.LogError(exp, "Billing.CalculateTotal", true);
                return 0;
            }
        }
        /// <summary>
        /// method to get net weight
        /// </summary>
        public decimal GetNetWeight(CartItem SelectedCartItem)
        {
            try
            {
                // Without the Scaling setting no scale is asked and 0 is returned, leaving
                // ScalingItem unchanged.
                if (GlobalVars.Setting.Scaling)
                {
                    m_scalingItem = new ScalingItem();
                    m_scalingItem.PosNr = GlobalVars.Setting.POSNR;
                    m_scalingItem.Tare = m_tareWeight;
                    m_scalingItem.Id = SelectedCartItem.PLU;
                    m_scalingItem.Description = SelectedCartItem.Description;
                    // The item's gross price is sent as the price per kilo, rounded to the
                    // configured number of decimal places.
                    m_scalingItem.PricePerKilo = Math.Round(SelectedCartItem.GrossPrice, GlobalVars.Setting.DecimalPlaces);
                    // The item returned by Scaling.GetWeight replaces the one built here, so
                    // ScalingItem exposes the scale's result afterwards.
                    m_scalingItem = Scaling.GetWeight(m_scalingItem);
                    return m_scalingItem.NetWeight;
                }
                return 0;
            }
            catch (Exception exp)
            {
                // On failure 0 is returned. m_scalingItem may still hold the item built before the
                // failure.
                Log.LogError(exp, "Billing.GetNetWeight", true);
                return 0;
            }
        }
        /// <summary>
        /// method to reset scaling Item
        /// </summary>
        public void ResetScalingItem()
        {
            // Clears the last weighing, so ScalingItem returns null until GetNetWeight runs again
            // with scaling enabled.
            m_scalingItem = null;
        }

        
        #endregion
    }
}
