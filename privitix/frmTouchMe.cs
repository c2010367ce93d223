/*
 * Declares the state of a touch-screen Windows Forms window. That state includes its grids, touch
 * button panels, payment and cashless controls, print documents, timers, background workers,
 * lock-file streams, and the flags and ids that track the selling, payment and kiosk screens.
 * Construction runs in a fixed order: logging is set up, then a preload dialog is shown modally
 * and blocks. Only after that dialog closes does InitializeComponent build the form's controls.
 * The Dispose override releases the components container before handing off to the base Form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.ComponentModel;
using System.Net.Http;
using System.Threading;
using System.Web;
using System.Data;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;
using System.Diagnostics;
using System.ServiceProcess;
using System.Drawing.Drawing2D;
using System.Linq.Expressions;
using System.Data.Common;
using System.Reflection.Emit;
using System.Web.UI;
using System.Web.Hosting;
using System.ComponentModel.Design;
using System.Drawing.Printing;
using System.Security.Policy;
using privitix.classes;
using privitix.classes.entity;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;

namespace privitix
{
    public partial class frmTouchMe : Form
    {
        private touchme.uctouchme uctmCategories;
        private touchme.uctouchme ucButtons;
        private touchme.uctouchme uctmPayment;
        private touchme.uctouchme ucEGRebate;
        /// <summary>
        /// wmove and hmove both start at 0, and nothing in the constructor changes them.
        /// </summary>
        private int wmove = 0;
        private int hmove = 0;
        private Panel pnlCustomer;
        private TextBox txtPcs;
        private TextBox txtFinalSum;
        private TextBox txtSFilter;
        private Label lblCustomer;
        private Label lblSupporting;
        private Label lblSum;
        private Label lblHeader;
        private Label lblDescr;
        private Label lblDisplay;
        private Label lblToPay;
        private PrintDocument prntAmount;
        private PrintDocument prntCash;
        private System.ComponentModel.IContainer components;
        private Infragistics.Win.UltraWinGrid.UltraGrid ugPayments;
        private Infragistics.Win.UltraWinGrid.UltraGrid ugtSell;

        private System.Windows.Forms.Timer timTransfer;
        /// <summary>
        /// Two timer kinds are mixed here. The Windows Forms timers raise Tick on the UI thread,
        /// while System.Timers timers such as timCED raise Elapsed on a thread-pool thread unless a
        /// SynchronizingObject is assigned. Handlers of the latter cannot touch controls without
        /// marshalling.
        /// </summary>
        private System.Timers.Timer timCED;
        private System.Timers.Timer timClearDisplay;
        private System.Windows.Forms.Timer timCheckHC150;
        /// <summary>
        /// proc, apiFunctions, barCodeScan and the button lists are created by field initializers,
        /// which run before the constructor body, so they already exist while the preload dialog is
        /// open.
        /// </summary>
        private Process proc = new Process();
        private mapi apiFunctions = new mapi();
        private touchme.uctouchme uctmMenue;
        private bool bSellIsExpanded = false;
        private bool mainCategoryCreated = false;
        private string sLastFocusedControl = "";
        private bool bFirstNumberClick = true;
        private DataSet dsAoC;
        private int CurrentRotationId = 0;
        private List<touchme.TouchButton> categoryButtonList = new List<touchme.TouchButton>();
        private List<touchme.TouchButton> categoryLevel3ButtonList = new List<touchme.TouchButton>();
        /// <summary>
        /// Both category ids start at -1 rather than 0, so they cannot coincide with an id of zero
        /// before a category is assigned.
        /// </summary>
        private int intidCategory = -1;
        private int currentMainCategoryId = -1;
        private bool blnBillDisplay = true;
        private string[] strLocs;
        private string strIDNR = "";
        
        /// <summary>
        /// lastDisplay and DataLoadTime capture the clock when the form object is created, while
        /// dtClose holds today's date at midnight with no time part.
        /// </summary>
        private DateTime lastDisplay = System.DateTime.Now;
        private DateTime DataLoadTime = System.DateTime.Now;
        private DateTime dtClose = System.DateTime.Today;
        private Panel pnlPayments;
        private Panel pnlCat;
        private Button btnCancelPayment;
        private System.ComponentModel.BackgroundWorker wrkStock;
        private Button btnToggelugtSell;
        private touchme.uctouchme ucTMTextBlock;
        private touchme.uctouchme ucNumbers;
        private touchme.uctouchme uctmCategoriesLevel3;
        private touchme.uctouchme uctmBillingButtons;
        private bool bCashBookStarted = false;
        private Panel pnlBilling;
        private Button btnBill;
        private TextBox txtPMTip;
        private Label lblPMTipCaption;
        private Label lblPMToPay;
        private Label lblPMToPayCaption;
        private Label lblPMReturn;
        private Label lblPMReturnCaption;
        private Button btnPrintBill;
        private Label lblPMTipValue;
        private Label lblPMTipValueCaption;
        private TextBox txtPMGiven;
        private Label lblPMGiven;
        private Button btnPMCancelPayment;
        private BindingSource bindingSource1;
        private System.Windows.Forms.Timer timMobile;
        private PictureBox pbPMCash;
        private Label lblCustomerInfo;
        private touchme.uctouchme ucDefaultPaymentAmounts;
        /// <summary>
        /// The length 20 equals the character count of DISPENSING_SYSTEM_IN_RUNNING: 6 for
        /// "Schank", 7 for "anlagen" and 7 for "betrieb".
        /// </summary>
        private const int DISPENSING_SYSTEM_IN_RUNNING_LENGTH = 20;
        /// <summary>
        /// DefaultMenuControl starts at this value of -2.
        /// </summary>
        private const int FAVORITE_MENU_CONTROL = -2;
        private const string DISPENSING_SYSTEM_IN_RUNNING = "Schankanlagenbetrieb";
        private const string LOCK_FILE_CT = "CT_LOCK_FILE";
        private Button btnToggleMenuPayments;

        private privitix.classes.EProtokoll m_eprotokoll = null;

        // Search-Control bereits angelegt?
        private bool searchControlCreated = false;
        private Stream mobileLockFile;
        private Stream ctLockFile;
        private bool _paymentErrorMessageDisplayed;
        private frmLock lockForm = null;
        private bool _isLoaded;
        private bool _firstReturnCashClicked = false;
        private const string SEARCH_RESULTCONTROL = "uctmMenue_Search";
        /// <summary>
        /// SEARCH_RESULTCONTROL begins with this prefix, so a starts-with test on
        /// CATEGORY_RESULTCONTROL also matches the search control name. Only an exact comparison
        /// tells the two apart.
        /// </summary>
        private const string CATEGORY_RESULTCONTROL = "uctmMenue_";
        private bool _paymentMode;
        private int iControlMenueLeft = 0;
        private int iControlCategoryLeft = 0;
        private int iControlPaymentLeft = 0;
        private int defaultSellGridHeight;
        private int defaultSellGridTop;
        private int iControlMenueWidth = 0;
        private int iControlCategoryWidth = 0;
        private int iControlPaymentWidth = 0;
        private cardsandkeys.ucCardsAndKeys ucCardsAndKeys1;
        private privitix.classes.entity.ItemCategoryContainer _currentItemCategoryContainer;
        private cardsandkeys.ucCardsAndKeys ucCashlessPayment;
        private System.Drawing.Printing.PrintDocument prntDayClose;
        private System.Windows.Forms.Timer timTourDownLoad;
        private System.ComponentModel.BackgroundWorker wrkTourData;
        private System.Windows.Forms.Timer timLock;
        private Button btnRequest;
        private const string LOCK_FILE = "MOBILE_LOCK_FILE";
        private const string RESTART_APP = "PriviTixRestarter.exe";
        private TextBox txtPax;
        private Label lblPax;
        private cardsandkeys.ucCardsAndKeys ucCashlessPayment2;
        private touchme.uctouchme uctmFilterButtons;
        private privitix.classes.MobileOrder mobileOrder;
        private int DefaultMenuControl = FAVORITE_MENU_CONTROL;
        private cardsandkeys.ucCardsAndKeys _currentPaymentControl;
        private string sCurrent = "";
        private List<string> lstMenuControls = new List<string>();
        private Infragistics.Win.UltraWinGrid.UltraGrid ugMobileLog;
        private System.Windows.Forms.Timer timStartSelectTable;
        private BarCodeScan barCodeScan = new BarCodeScan();
        private bool _cardPaymentIsRunning;
        private Panel pnlKioskStart;
        private PictureBox pbKioskStart;
        private Button btnKioskStart;
        private System.Timers.Timer timKioskLogin;
        private Panel pnlKioskBooking;
        private PictureBox pbKioskBooking;
        private string sLastMenuControl = "";
        private touchme.uctouchme ucKeyBoard;
        private string _endOfDayText = string.Empty;
        private string _keyboardCustomerID = string.Empty;
        /// <summary>
        /// Starts at DateTime.MinValue, earlier than any real time stamp, so until it is assigned
        /// it always lies in the past.
        /// </summary>
        private DateTime _keyboardCustomerReadUntil = DateTime.MinValue;
        private System.Timers.Timer timKioskBooking;
        /// <summary>
        /// Starts as a fresh TerminalPayment instance rather than null.
        /// </summary>
        private TerminalPayment _lastSuccessFullTerminalPayment = new TerminalPayment();
        private bool _avoidToggleGrid;

        #region Konstruktor
        public frmTouchMe()
        {
            // Logging is set up before anything else, so it is in place while the preload dialog
            // runs and while InitializeComponent builds the form.
            Log.Setup();
            frmPreLoad f = new frmPreLoad();
            // ShowDialog is modal and returns only once the preload form closes, so the
            // constructor waits here.
            f.ShowDialog();

            // Creates the designer-built controls, which do not exist before this line, so nothing
            // earlier in the constructor can use them.
            InitializeComponent();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // components is null when the designer added no container-owned components. disposing
            // is false when the call comes from a finalizer, in which case managed objects must
            // not be touched.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base Form dispose runs last, after the owned components have been released.
            base.Dispose(disposing);
        }

    }
}
