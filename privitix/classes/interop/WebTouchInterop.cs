/*
 * Connects a web-based touch user interface to the native point-of-sale logic. The class is marked
 * COM-visible, so page script can call its public methods and properties. MoreButtonClicked sends
 * menu buttons either to local handlers, to changes of the shared GlobalVars billing and settings
 * state, or back to the page as script calls through RunJavaScriptOnWebView. The item and cart
 * methods look up price list data in GlobalVars.DataBase, change GlobalVars.Billing, serialize the
 * result with Newtonsoft JSON and invoke InteropFinished with a render call such as renderCart.
 * Most entry points call GlobalVars.Action first, and the properties mostly read or write
 * GlobalVars state directly rather than keeping their own copies.
 */
using cardsandkeys;
using Privitix.Languages;
using privitix.classes.entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using touchme;
using Log = privitix.classes.Log;
using Utils = privitix.classes.Utils;
using vallania.classes.cloudbed;

namespace privitix.classes.interop
{

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class WebTouchInterop
    {
        #region MoreButtons

        /// <summary>
        /// Handles one menu button action. Each case runs a handler of this class, switches the
        /// shared billing mode, or asks the page to open a dialog by sending a script call. Only
        /// the cases that use await (Cashbook, SammelRechnung, DatenSynchronisieren, GetAllData,
        /// SendData, Export, GetWebShopRoute) suspend the method. A value with no matching case
        /// does nothing.
        /// </summary>
        public async Task MoreButtonClicked(GlobalVars.ButtonActions buttonId)
        {
            switch (buttonId)
            {
                case GlobalVars.ButtonActions.NeuLaden: // AbmeldenBtn
                    {
                        // A cart holding at least one item is saved as a cancelled order before
                        // the reload exit, so its contents are not silently dropped. With an empty
                        // cart nothing is saved.
                        if (GlobalVars.Billing.CurrentCart.ItemCount > 0)
                        {
                            // With an existing customer, the ID_Contact value from EmployeeData is
                            // stored with the cancelled order; otherwise null is passed in its
                            // place. The current Loss flag is passed in both cases.
                            if (GlobalVars.Customer.Exists)
                            {
                                GlobalVars.SQLCommand.SaveCancelledOrder(GlobalVars.Billing.CurrentCart, GlobalVars.Customer.EmployeeData["ID_Contact"].ToString(), GlobalVars.Billing.Loss);
                            }
                            else
                            {
                                GlobalVars.SQLCommand.SaveCancelledOrder(GlobalVars.Billing.CurrentCart, null, GlobalVars.Billing.Loss);
                            }
                        }

                        // The argument true sets this exit apart from the Ende case further down,
                        // which calls the same method with false.
                        ExitPriviTixAsync(true);
                        break;
                    }
                case GlobalVars.ButtonActions.PrintInvoice:
                    {
                        try
                        {
                            // The print dialog belongs to the page, so the native side only
                            // triggers it. A failure is logged and shown to the user in a message
                            // box instead of leaving the handler.
                            RunJavaScriptOnWebView(this, new InteropEventArgs("openInvoicePrintDialog();"));
                        }
                        catch (Exception ex)
                        {
                            Log.LogError(ex, "frmTouchMe.ucButtons_Clicked2", true);
                            Utils.ShowMessage(ex.Message, "Fehler beim Drucken");
                        }

                        break;
                    }
                case GlobalVars.ButtonActions.DayClose:
                    {
                        DayCloseAsync(Utils.DatabaseTime(), false);
                        break;
                    }
                case GlobalVars.ButtonActions.UserDayClose:
                    {
                        GlobalVars.Action();

                        GetUserOpenDayCloseData();

                        break;
                    }
                case GlobalVars.ButtonActions.RKSV:
                    {
                        RunJavaScriptOnWebView(this, new InteropEventArgs("openRKSV();"));
                        break;
                    }
                case GlobalVars.ButtonActions.BankTransfer:
                    {
                        LoadCoinsNotes();
                        break;
                    }
                case GlobalVars.ButtonActions.CashTransfer:
                    {
                        LoadCashTransfer();
                        break;
                    }
                case GlobalVars.ButtonActions.MyTotal:
                    {
                        LoadMySales();
                        break;
                    }
                case GlobalVars.ButtonActions.TableCustomerHistory:
                    {
                        LoadBookingHistory();
                        break;
                    }
                case GlobalVars.ButtonActions.Abmelden:
                    {
                        LogOut();
                        break;
                    }
                case GlobalVars.ButtonActions.Ende:
                    {
                        ExitPriviTixAsync(false);
                        break;
                    }
                case GlobalVars.ButtonActions.Settings:
                    {
                        LoadUserSettings();
                        break;
                    }
                case GlobalVars.ButtonActions.Update:
                    {
                        UpdateApplication();
                        break;
                    }
                case GlobalVars.ButtonActions.Vorbestellung:
                    {
                        // The null check runs directly after GetPreorder returns, so the message
                        // appears whenever Preorder is still unset at that moment.
                        GetPreorder(false);

                        if (GlobalVars.DataBase.Preorder == null)
                            Utils.ShowMessage("Vorbestellungen wurden noch nicht geladen!", "", MessageBoxButtons.OK, false);

                        break;
                    }
                // All of these buttons, including the raw values 85 to 88 that have no enum name,
                // share one toggle. On a cart with Total 0 and Loss not yet set, they switch into
                // loss booking. In every other situation they switch back to normal sale
                // (Verkauf).
                case GlobalVars.ButtonActions.Intern:
                case GlobalVars.ButtonActions.Bruch:
                case GlobalVars.ButtonActions.Mitarbeiter:
                case GlobalVars.ButtonActions.Einladung:
                case GlobalVars.ButtonActions.Chef:
                case (GlobalVars.ButtonActions)85:
                case (GlobalVars.ButtonActions)86:
                case (GlobalVars.ButtonActions)87:
                case (GlobalVars.ButtonActions)88:
                    {
                        // Pressing the button a second time while Loss is already set, or pressing
                        // it after items gave the cart a non-zero total, takes the else branch.
                        // Either way the mode resets to Verkauf.
                        if (GlobalVars.Billing.Total == 0 && !GlobalVars.Billing.Loss)
                        {
                            GlobalVars.Billing.Loss = true;
                            GlobalVars.Billing.Cancellation = false;
                            // The sold category is taken from the button value as (value - 80) *
                            // 10. For example, the raw value 85 gives 50 and 88 gives 80. The
                            // named buttons in this group are mapped the same way from their own
                            // enum values.
                            GlobalVars.Billing.CurrentSoldCategory = (Billing.SoldCategory)(((int)buttonId - 80) * 10);
                            SetSoldCategoryColor(GlobalVars.Billing.CurrentSoldCategory);
                        }
                        else
                        {
                            GlobalVars.Billing.Loss = false;
                            GlobalVars.Billing.Cancellation = false;
                            GlobalVars.Billing.CurrentSoldCategory = Billing.SoldCategory.Verkauf;
                            SetSoldCategoryColor(GlobalVars.Billing.CurrentSoldCategory);
                        }
                        // Both branches end on the cart screen, so the user always sees the cart
                        // in its new mode.
                        ChangeScreen(MainScreens.Cart);
                        break;
                    }
                // Korrektur toggles cancellation mode with the same pattern as the loss buttons.
                // Here Cancellation is set and Loss is cleared.
                case GlobalVars.ButtonActions.Korrektur:
                    {
                        if (GlobalVars.Billing.Total == 0 && !GlobalVars.Billing.Cancellation)
                        {
                            GlobalVars.Billing.Loss = false;
                            GlobalVars.Billing.Cancellation = true;
                            // Uses the same (value - 80) * 10 mapping as the loss buttons to reach
                            // the sold category.
                            GlobalVars.Billing.CurrentSoldCategory = (Billing.SoldCategory)(((int)buttonId - 80) * 10);
                            SetSoldCategoryColor(GlobalVars.Billing.CurrentSoldCategory);
                        }
                        else
                        {
                            GlobalVars.Billing.Loss = false;
                            GlobalVars.Billing.Cancellation = false;
                            GlobalVars.Billing.CurrentSoldCategory = Billing.SoldCategory.Verkauf;
                            // Only the branch that leaves cancellation mode sets billing button
                            // 1002 back to the Rechnung description from ControlSetting.
                            SetBillingButtonText(1002, GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.Rechnung));
                            SetSoldCategoryColor(GlobalVars.Billing.CurrentSoldCategory);
                        }
                        ChangeScreen(MainScreens.Cart);
                        break;
                    }
                case GlobalVars.ButtonActions.OpenTables:
                    {
                        System.Windows.Forms.MessageBox.Show("Not implemented GetOpenTables();");
                        break;
                    }
                case GlobalVars.ButtonActions.Cashbook:
                    {
                        try
                        {
                            // The client is marked inactive before the network send. When
                            // Setting.Transfer is on, DataToTransfer is forced to true before
                            // SendDataAsync runs.
                            GlobalVars.SetInactive();
                            if (GlobalVars.Setting.Transfer)
                                GlobalVars.WebTransfer.DataToTransfer = true;

                            // The cashbook opens only after the send has finished. An exception
                            // from either step skips the opening and shows its message instead.
                            await GlobalVars.WebTransfer.SendDataAsync();

                            RunJavaScriptOnWebView(this, new InteropEventArgs("openCashbook();"));
                        }
                        catch (Exception ex)
                        {
                            Utils.ShowMessage(ex.Message, $"Fehler beim öffnen des Kassabuchs");
                        }

                        break;
                    }
                case GlobalVars.ButtonActions.KassenLade:
                    {
                        GlobalVars.Billing.OpenDrawer();
                        break;
                    }
                case GlobalVars.ButtonActions.Archiv:
                    {
                        // Archiving always runs with argument 0, and runs again with 2 when
                        // Transfer is enabled.
                        GlobalVars.WebTransfer.ArchiveData(0);

                        if (GlobalVars.Setting.Transfer)
                            GlobalVars.WebTransfer.ArchiveData(2);
                        break;
                    }
                case GlobalVars.ButtonActions.SammelRechnung:
                    {
                        // Data is sent before the dialog opens. The dialog mode reaches the page
                        // as the integer value of InvoicePaymentDialog.GetOpeningTables.
                        await GlobalVars.WebTransfer.SendDataAsync();
                        RunJavaScriptOnWebView(this, new InteropEventArgs($"openInvoicePaymentDialog({(int)InvoicePaymentDialog.GetOpeningTables});"));
                        break;
                    }
                case GlobalVars.ButtonActions.StornoAufTisch:
                    {
                        RunJavaScriptOnWebView(this, new InteropEventArgs("openInvoiceCancelDialog();"));
                        break;
                    }
                case GlobalVars.ButtonActions.PaymentCategory:
                    {
                        // Opens the same page dialog as SammelRechnung, but in AverageSales mode
                        // and without sending data first.
                        RunJavaScriptOnWebView(this, new InteropEventArgs($"openInvoicePaymentDialog({(int)InvoicePaymentDialog.AverageSales});"));
                        break;
                    }
                case GlobalVars.ButtonActions.GetVoucherPayout:
                    {
                        RunJavaScriptOnWebView(this, new InteropEventArgs("openVoucherPayout();"));
                        break;
                    }
                // Switches to the Messages screen with the loading text before the await, so the
                // text stays visible while the data is fetched.
                case GlobalVars.ButtonActions.DatenSynchronisieren:
                    ChangeScreen(MainScreens.Messages);
                    SetMessageLabelText(Resources.Msg_GetData, ALERT_INFO_CLASS);
                    await GetDataFromWebAsync(true);
                    break;
                // Unlike DatenSynchronisieren, this case fetches general data and then stock data
                // directly through WebTransfer, one after the other, before restoring the default
                // screen.
                case GlobalVars.ButtonActions.GetAllData:
                    {
                        GlobalVars.SetInactive();
                        ChangeScreen(MainScreens.Messages);
                        SetMessageLabelText(Resources.Msg_GetData, ALERT_INFO_CLASS);

                        await GlobalVars.WebTransfer.GetDataAsync(true);
                        await GlobalVars.WebTransfer.GetStockDataAsync(true);


                        ChangeToDefaultScreen();

                        // ChangeToDefaultScreen runs first. On a mobile host the Mobile screen
                        // then replaces it, and the step is written to the mobile log.
                        if (GlobalVars.Setting.IsMobileHost)
                        {
                            ChangeScreen(MainScreens.Mobile);
                            AddMobileLog("daten geladen");
                        }

                        break;
                    }
                case GlobalVars.ButtonActions.SendData:
                    GlobalVars.SetInactive();
                    await GlobalVars.WebTransfer.SendDataAsync();

                    ChangeToDefaultScreen();

                    if (GlobalVars.Setting.IsMobileHost)
                    {
                        ChangeScreen(MainScreens.Mobile);
                        AddMobileLog("umsatz gesendet");
                    }

                    break;
                case GlobalVars.ButtonActions.Export: // Klick auf Export Daten
                    GlobalVars.SetInactive();
                    await GlobalVars.WebTransfer.GetExportDataAsync();

                    ChangeToDefaultScreen();
                    break;
                case GlobalVars.ButtonActions.EinstellungenLaden: // EinstellungenLadenBtn
                    GetPosSettings();
                    break;
                case GlobalVars.ButtonActions.GetWebShopRoute:
                    ChangeScreen(MainScreens.Messages);
                    SetMessageLabelText(Resources.Msg_RecievingWebShopData, ALERT_INFO_CLASS);

                    GlobalVars.SetInactive();
                    await GlobalVars.WebTransfer.GetWebShopRouteAsync(true);

                    ChangeToDefaultScreen();
                    break;
                // RunOffline is toggled rather than set, so the same button also switches back
                // online. If the prompt is declined, the flag is left as it was. The default
                // screen is shown in both cases.
                case GlobalVars.ButtonActions.SetOffline:
                    if (MessageBox.Show(Messages.TouchMe.OfflineWarning, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        GlobalVars.SetInactive();
                        GlobalVars.WebTransfer.RunOffline = !GlobalVars.WebTransfer.RunOffline;
                    }

                    ChangeToDefaultScreen();
                    break;

                case GlobalVars.ButtonActions.OpenDrawer:
                    GlobalVars.Billing.OpenDrawer();
                    ChangeToDefaultScreen();
                    break;
                case GlobalVars.ButtonActions.BillRepeater:
                    BillRepeater();
                    break;
                case GlobalVars.ButtonActions.RepeatTerminalReceipt:
                    RepeatTerminalReceipt();
                    break;
                #region Lager
                // The three stock cases catch their own exceptions and log them, with true as the
                // third argument, instead of letting them leave the async handler.
                case GlobalVars.ButtonActions.WarenEingang:
                    try
                    {
                        OpenOrder(GlobalVars.OrderCategory.GoodsIn);
                    }
                    catch (Exception ex)
                    {
                        Log.LogError(ex, "Wareneingang", true);
                    }
                    break;
                case GlobalVars.ButtonActions.WarenTransfer:
                    try
                    {
                        OpenOrder(GlobalVars.OrderCategory.Transfer);
                    }
                    catch (Exception ex)
                    {
                        Log.LogError(ex, "Warentransfer ", true);
                    }
                    break;
                case GlobalVars.ButtonActions.Stock: // Lagerbuchung
                    try
                    {
                        LoadStock();
                    }
                    catch (Exception ex)
                    {
                        Log.LogError(ex, $"{GetType().Name}.LoadStock", true);
                    }
                    break;
                #endregion Lager
                case GlobalVars.ButtonActions.Umsatz:
                    // Totals load only when the bit with value 8 is set in UserAuthorization.
                    // Otherwise a permission message is shown and nothing loads.
                    if ((GlobalVars.Setting.UserAuthorization & 8) > 0)
                        LoadTotals();
                    else
                        Utils.ShowMessage("nicht berechtigt", "Berechtigung");
                    break;
                case GlobalVars.ButtonActions.Journal: //Journal
                    try
                    {
                        LoadJournal();
                    }
                    catch (Exception ex)
                    {
                        Log.LogError(ex, "frmTouchMe.ucButtons.Journal", true);
                    }
                    break;
                case GlobalVars.ButtonActions.GetCloudbedTransaction:

                    try
                    {
                        OpenCloudBedCheckOuts();
                    }
                    catch (Exception ex)
                    {
                        Log.LogError(ex, "frmTouchMe.ucButtons.GetCloudbedTransaction", true);
                    }
                    break;
                // The table view is set to Assign before the screen switch, so the table screen
                // opens in assign mode. The script then replaces the text of the page's cancel
                // button with the tAssignTableAdmin message.
                case GlobalVars.ButtonActions.AssignTableAdmin: // von Tisch auswahl Seite
                    _currentTableView = TableView.Assign;
                    ChangeScreen(MainScreens.Table, true);
                    RunJavaScriptOnWebView(this, new InteropEventArgs($"$(CANCEL_CAPTION_ONTABLE_SELECT_BUTTON_ID).html(globalMessages.tAssignTableAdmin+'&nbsp;');"));
                    break;
            }
        }

        #endregion

        #region VARIABLES

        #region Control Events
        /// <summary>
        /// Backing field of DialogOpen. Writes through the property also call GlobalVars.Action.
        /// </summary>
        private bool _dialogFormOpen;
        #endregion Control Events
        /// <summary>
        /// Backing field of CurrentScreen. Its setter keeps the open-table refresh timer and
        /// _screenChanged in step with the screen.
        /// </summary>
        private MainScreens _currentScreen;
        /// <summary>
        /// Set to true by CurrentScreen for every screen except Messages. It is reset only through
        /// the ScreenChanged property.
        /// </summary>
        private bool _screenChanged;


        /// <summary>
        /// relative Pfad WebAppImages im Datenverzeichnis
        /// </summary>
        public const string IMAGE_URL = "webappimages.items";
        /// <summary>
        /// relative Pfad zum Info Bild im Datenverzeichnis
        /// </summary>
        public const string INFO_IMAGE_URL = "webappimages.info";
        /// <summary>
        /// relativer Pfad CategorieImages im Datenverzeichnis
        /// </summary>
        public const string CATEGORY_IMAGE_URL = "webappimages.items/categories";
        /// <summary>
        /// relative Pfad zum Bereichbilder im Datenverzeichnis
        /// </summary>
        public const string AREA_URL = "webappimages.areas";
        /// <summary>
        /// relativer Pfad zu Screen-Bildern im Datenverzeichnis
        /// </summary>
        public const string SCREEN_URL = "webappimages.areas";

        /// <summary>
        /// Farbe erfolgreich/Primary
        /// </summary>
        public const string ALERT_SUCCESS_CLASS = "alert-success";

        /// <summary>
        /// Farbe warnung/Warning
        /// </summary>
        public const string ALERT_WARNING_CLASS = "alert-warning";

        /// <summary>
        /// Farbe gefahr/Secondary
        /// </summary>
        public const string ALERT_DANGER_CLASS = "alert-danger";

        /// <summary>
        /// Farbe Infobereich/Info
        /// </summary>
        public const string ALERT_INFO_CLASS = "alert-info";

        /// <summary>
        /// css class für Tischsperre
        /// </summary>
        public const string LOCK_TABLE = "table-lock";

        private bool _paymentErrorMessageDisplayed;

        private List<Contact> _contactList;
        /// <summary>
        /// These placeholder tokens appear verbatim in the URL templates below. CUSTOMER_NEW_URL
        /// contains only the POS_PW token and has a fixed id of 0.
        /// </summary>
        private const string CUSTOMER_ID_REPLACER = "{CUSTOMER_ID}";
        private const string POS_PW_REPLACER = "{POS_PW}";
        private const string CUSTOMER_EDIT_URL = @"/administration/properties/properties.aspx?HideHeader=1&v=6000&id={CUSTOMER_ID}&posuid={POS_PW}";
        private const string CUSTOMER_NEW_URL = @"/administration/customer/customermodify.aspx?HideHeader=1&Mode=1&v=6000&id=0&posuid={POS_PW}";
        #region Login
        private bool _manualLogin;
        private bool _loginInitDone;
        #endregion Login
        private int _usernr;
        private int _errorcount;
        private int _iduser;
        #region Mobile

        private MobileOrder mobileOrder;
        private System.IO.Stream mobileLockFile;
        private bool mobileQueueTaskRunning;
        #endregion Mobile

        #region Card Processing

        private ucCardsAndKeys ucCashlessPayment;
        private ucCardsAndKeys ucCashlessPayment2;
        private ucCardsAndKeys _currentPaymentControl;

        private bool _cardPaymentIsRunning;
        private PaymentItem _currentCardPaymentItem;
        #endregion Card Processing

        #region CloudBed
        private CloudbedApi _cloudbedApi;
        private string _cloudBedReservationId;
        private List<CartItem> _cloudbedCustomCartitems;

        #endregion CloudBed
        private List<TableArea> _tableAreas;
        #region Tisch
        private List<OnTableCustomerInfo> _currentAreaOnTableCustomerInfos;

        private List<OnChairInfo> _currentChairInfos;
        private int _currentAreaId;
        private int _currentTransferTableId;
        private int _currentTransferChairNr;
        private int _currentTransferCustomerId;

        #endregion Tisch

        #region QR-Code
        private OnTableCustomerInfo _currentTableInfo;
        private bool _directBillingByTableContext;
        #endregion QR-Code

        private bool _bookingDisplay;

        #region Rebate
        private Sale _tmpSaleForRebateCode;
        #endregion Rebate

        #region PrintTableAssignTicket
        private Printing _openTablePrint;
        #endregion PrintTableAssignTicket

        #region Timer

        /// <summary>
        /// These are System.Timers timers, so their Elapsed handlers run on thread pool threads
        /// rather than on the UI thread.
        /// </summary>
        private System.Timers.Timer _timTransfer;
        private System.Timers.Timer _timCED;
        private System.Timers.Timer _timClearDisplay;
        private System.Timers.Timer _timKioskLogin;
        private System.Timers.Timer _timKioskBooking;
        private System.Timers.Timer _timMessageReader;
        private System.Timers.Timer _timTourDownLoad;
        private System.Timers.Timer _timRefreshBooking;
        /// <summary>
        /// The CurrentScreen setter starts and stops this timer.
        /// </summary>
        private System.Timers.Timer _timRefreshOpenTableInfo;
        private System.Timers.Timer _timMobile;
        #endregion Timer

        private bool _billDisplay;

        private const string LOCK_FILE = "MOBILE_LOCK_FILE";
        private const string RESTART_APP = "PriviTixRestarter.exe";

        private const string LBL_FISKALTRUSTSTATE = "lblFiskalTrustState";
        private const string LBL_FISKALTRUSTLASTRESULT = "lblFiskalTrustLastResult";
        private const string LBL_FONSTATEPOSRESULT = "lblFONStatePOSResult";
        private const string LBL_FONSTATESERESULT = "lblFONStateSEResult";
        private const string LBL_FONLASTCHECKRESULT = "lblFONLastCheckResult";
        private const string EXPORT_FOLDER = @"\KASSA\coinsnotes\";
        private const string BACKUP_FOLDER = @"\KASSA\coinsnotes\backup\";
        private const string FILE_NAME = @"id~yyyyMMdd~HHmm~EWS.xml";

        private bool _isLoaded;

        #region Coins Notes
        private DataSet tmpInvoiceList;
        #endregion Coins Notes
        #region Stock
        private OnStock tmpCurrentStock;
        private GoodsOrder tmpOrderData;

        #endregion Stock
        #region DayClose
        private DayClose tmpDayClose;
        private DataSet tmpDayCloseData;
        private DataTable tmpStatResult;
        private TouchButtonContainer tmpTotalButtons;
        private Dictionary<string, string> tmpFilter;
        #endregion DayClose
        #region WizardSettings
        private bool _posChanged;
        private bool _userAreasChanged;
        private List<int> _currentPOS;
        private List<int> _currentAreas;
        private List<string> _currentPrinters;
        private string _currentDefaultPrinter;
        #endregion WizardSettings
        #region Stockkorrektur
        private List<StockCartItem> _correctionBookings;
        private StockItemCorrection _stockItemCorrectionDone;
        private bool _checkForDayClose;
        private bool _bStockChecked;
        #endregion Stockkorrektur

        #region Salesview
        private bool _showUserSales;
        #endregion Salesview

        #endregion VARIABLES

        #region INTERACTION

        public void SetOpenTableButtonsCaption()
        {
            // The caption is built from open table count, pieces and sale amount, for example
            // "Tische (3)&nbsp;12 Stk. 45,50". It is passed inside single quotes, so a quote in
            // the OpenTables text would end the script string.
            string caption = GlobalVars.ControlSetting.OpenTables + " (" + GlobalVars.Billing.GetOpenTableCount(true).ToString() + ")&nbsp;" + GlobalVars.Billing.OpenTablePieces.ToString("#,##0") + " Stk. " + GlobalVars.Billing.OpenTableSale.ToString("#,##0.00");

            // When there are zero open pieces, the page receives null instead of the built
            // caption, even if open tables are counted.
            if (GlobalVars.Billing.OpenTablePieces == 0)
            {
                RunJavaScriptOnWebView(this, new InteropEventArgs("setOpenTableButtonsCaption(null);"));
                return;
            }

            RunJavaScriptOnWebView(this, new InteropEventArgs("setOpenTableButtonsCaption('" + caption + "');"));
        }

        /// <summary>
        /// Setting this value also counts as user activity through GlobalVars.Action. Reading it
        /// has no side effect.
        /// </summary>
        public bool DialogOpen
        {
            get { return _dialogFormOpen; }
            set
            {
                _dialogFormOpen = value;
                GlobalVars.Action();
            }
        }

        /// <summary>
        /// CurrentTableId and CurrentChairNr have no storage of their own. They read and write
        /// GlobalVars.Billing directly, so every other user of Billing sees the change at once.
        /// </summary>
        public int CurrentTableId
        {
            get { return GlobalVars.Billing.TableId; }
            set { GlobalVars.Billing.TableId = value; }
        }

        public int CurrentChairNr
        {
            get { return GlobalVars.Billing.ChairNr; }
            set { GlobalVars.Billing.ChairNr = value; }
        }

        /// <summary>
        /// A missing ID_Person reads as 0. Writing 0 clears the customer and then stores 0 in
        /// ID_Person. Any other value is stored without clearing the rest of the customer data.
        /// </summary>
        public int CurrentCustomerId
        {
            get
            {
                if (!GlobalVars.Customer.ID_Person.HasValue)
                    return 0;

                return GlobalVars.Customer.ID_Person.Value;
            }
            set
            {
                if (value == 0)
                    GlobalVars.Customer.Clear();

                GlobalVars.Customer.ID_Person = value;
            }
        }

        public int CurrentTransferTableId
        {
            get { return _currentTransferTableId; }
            set { _currentTransferTableId = value; }
        }

        public int CurrentTransferChairNr
        {
            get { return _currentTransferChairNr; }
            set { _currentTransferChairNr = value; }
        }

        public int CurrentTransferCustomerId
        {
            get { return _currentTransferCustomerId; }
            set { _currentTransferCustomerId = value; }
        }

        /// <summary>
        /// The table takes precedence. If a transfer table ID is set and found, the result is its
        /// TableDesc plus "/chair" when the chair is non-zero; for example, TableDesc "T5" with
        /// chair 2 gives "T5/2". A table ID with no matching table falls through to the customer,
        /// whose ContactCode is returned. If neither is found, the result is an empty string.
        /// </summary>
        public string CurrentTransferDescription
        {
            get
            {
                if (_currentTransferTableId != 0)
                {
                    var table = GlobalVars.DataBase.TableList.FirstOrDefault(q => q.ID_Table == _currentTransferTableId);

                    if (table != null)
                        return table.TableDesc + (_currentTransferChairNr == 0 ? "" : "/" + _currentTransferChairNr.ToString());
                }

                if (_currentTransferCustomerId != 0)
                {
                    var contact = GlobalVars.DataBase.ContactList.FirstOrDefault(q => q.ID == _currentTransferCustomerId);

                    if (contact != null)
                        return contact.ContactCode;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Returned as an int so that script code gets the numeric enum value.
        /// SoldCategoryDescription returns the enum name for the same value.
        /// </summary>
        public int SoldCategory
        {
            get { return (int)GlobalVars.Billing.CurrentSoldCategory; }
        }

        public string SoldCategoryDescription
        {
            get { return GlobalVars.Billing.CurrentSoldCategory.ToString(); }
        }

        public int CurrentScreen
        {
            get { return (int)_currentScreen; }
            set
            {
                // While the application is closing, screen changes are ignored, and the timer is
                // not touched either.
                if (GlobalVars.IsClosing)
                    return;

                _currentScreen = (MainScreens)value;

                // Entering the Table screen starts the open-table refresh timer. Leaving it stops
                // the timer only when TableBooking is enabled and the timer exists.
                if (_currentScreen == MainScreens.Table)
                    _timRefreshOpenTableInfo.Start();
                else if (GlobalVars.Setting.TableBooking && _timRefreshOpenTableInfo != null)
                    _timRefreshOpenTableInfo.Stop();

                // Switching to Messages does not count as a screen change, so progress messages
                // shown during loads leave _screenChanged unchanged.
                if (_currentScreen != MainScreens.Messages)
                    _screenChanged = true;
            }
        }

        public bool ScreenChanged
        {
            get { return _screenChanged; }
            set { _screenChanged = value; }
        }

        public int Pax
        {
            get { return GlobalVars.Billing.Pax; }
        }

        /// <summary>
        /// The Billing value is cast to double for the script side.
        /// </summary>
        public double TareWeight
        {
            get { return (double)GlobalVars.Billing.TareWeight; }
        }

        /// <summary>
        /// Lets the page report user activity on its own. Most interop methods in this class also
        /// call GlobalVars.Action before they do their work.
        /// </summary>
        public void Action()
        {
            GlobalVars.Action();
        }

        /// <summary>
        /// The category's items are given grid positions from its Columns and Rows and get their
        /// image URLs before serialization. The page then renders them under the category ID.
        /// </summary>
        public void GetItems(int categoryId)
        {
            GlobalVars.Action();

            var items = GlobalVars.DataBase.PriceListByCategory(categoryId);
            var category = GetItemCategory(categoryId);

            SetItemPositions(items, category.Columns, category.Rows);
            GlobalVars.DataBase.SetImageUrl(items);

            string json = JsonConvert.SerializeObject(items, _jsonSerializerSettings);
            InteropFinished.Invoke(this, new InteropEventArgs($"renderItems({categoryId},{json});"));
        }

        public void SearchItems(string filter)
        {
            GlobalVars.Action();
            // The search is logged as a search-field search before it runs.
            GlobalVars.Billing.LogSearchItem(SearchItemLog.Type.SearchField);

            // The result count is limited to MenueRows * MenueColumns * SearchScreens. For
            // example, 5 rows, 6 columns and 2 screens allow up to 60 items.
            var items = GlobalVars.DataBase.PriceListItemsBySearch(filter, GlobalVars.Setting.MenueRows * GlobalVars.Setting.MenueColumns * GlobalVars.Setting.SearchScreens);
            GlobalVars.Locking.ResetLockTimer();

            string json = JsonConvert.SerializeObject(items, _jsonSerializerSettings);
            InteropFinished.Invoke(this, new InteropEventArgs("renderFoundItems(" + json + ");"));
        }

        /// <summary>
        /// Returns the JSON of a new CartItem built from the price list item. It returns null when
        /// no item matches or when any exception occurs; exceptions are logged, not passed on to
        /// the script.
        /// </summary>
        public string GetCartItemJson(int ItemId)
        {
            GlobalVars.Action();

            try
            {
                var item = GlobalVars.DataBase.GetPriceListItem(ItemId, "ID_BuffetMenue", false, "BM");

                if (item != null)
                    return JsonConvert.SerializeObject(new CartItem(item), _jsonSerializerSettings);

                return null;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, $"{GetType().Name}.GetCartItemJson", true);
                return null;
            }
        }

        /// <summary>
        /// A scan that BarCodeScan marks with UseItemByPlu goes to GetCartItemByPluJson. All other
        /// scans are looked up by the full EAN.
        /// </summary>
        public string GetCartItemByEanJson(string EAN)
        {
            GlobalVars.Action();

            try
            {
                PriceListItem item = null;
                var barCodeScan = new BarCodeScan(EAN);

                if (!barCodeScan.UseItemByPlu)
                    item = GlobalVars.DataBase.GetPriceListItemByEAN(EAN, false);
                else
                    return GetCartItemByPluJson(barCodeScan);

                if (item != null)
                    return JsonConvert.SerializeObject(new CartItem(item), _jsonSerializerSettings);

                // A miss is reported through Billing.ThrowBillingError. The method returns null in
                // that case, and also when an exception is caught.
                GlobalVars.Billing.ThrowBillingError(Resources.Error_EanNotFound);
                return null;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, $"{GetType().Name}.GetCartItemByEanJson", true);
                return null;
            }
        }

        /// <summary>
        /// Only one quantity is taken from the barcode, in this order: weight, then total price,
        /// then pieces. A value of 0 counts as not present and moves on to the next. For example, a
        /// label with weight 0 and total 3.50 sets GrossPrice to 3.50 and TextPriceSet to true, and
        /// leaves the item's pieces unchanged.
        /// </summary>
        public string GetCartItemByPluJson(BarCodeScan BarCodeScanned)
        {
            GlobalVars.Action();

            try
            {
                var item = GlobalVars.DataBase.GetPriceListItemByPLU(BarCodeScanned.GetPluFromBarcode(), false);

                if (item != null)
                {
                    var cartItem = new CartItem(item);

                    decimal weight = BarCodeScanned.GetWeightFromBarcode();
                    if (weight != 0)
                    {
                        cartItem.Weight = weight;
                    }
                    else
                    {
                        decimal total = BarCodeScanned.GetTotalFromBarcode();
                        if (total != 0)
                        {
                            cartItem.GrossPrice = total;
                            cartItem.TextPriceSet = true;
                        }
                        else
                        {
                            decimal pieces = BarCodeScanned.GetPiecesFromBarcode();
                            if (pieces != 0)
                                cartItem.Pieces = pieces;
                        }
                    }

                    return JsonConvert.SerializeObject(cartItem, _jsonSerializerSettings);
                }

                GlobalVars.Billing.ThrowBillingError(Resources.Error_EanNotFound);
                return null;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, $"{GetType().Name}.GetCartItemByEanJson", true);
                return null;
            }
        }

        /// <summary>
        /// The cart is sent back to the page even when the item ID is unknown, so the page renders
        /// the unchanged cart. Pieces arrive as double and are cast to decimal.
        /// </summary>
        public void AddItemToCartById(int ItemId, double Pieces, bool IsSideDish)
        {
            GlobalVars.Action();

            var item = GlobalVars.DataBase.GetPriceListItem(ItemId, "ID_BuffetMenue", false, "BM");

            if (item != null)
            {
                var cartItem = new CartItem(item);
                cartItem.Pieces = (decimal)Pieces;
                GlobalVars.Billing.AddItemToCart(cartItem, IsSideDish);
            }

            string json = JsonConvert.SerializeObject(GlobalVars.Billing.CurrentCart, _jsonSerializerSettings);
            InteropFinished.Invoke(this, new InteropEventArgs("renderCart(" + json + ");"));
        }

        /// <summary>
        /// The page passes a whole cart item as JSON. After it is added, the cart is rendered,
        /// button states and the caption of button 1013 (set to the tTare text) are refreshed, and
        /// the scaling hint is updated. Table context buttons are redrawn only in direct billing by
        /// table context.
        /// </summary>
        public void AddItemToCart(string SelectedCartItemJson, bool IsSideDish)
        {
            try
            {
                GlobalVars.Action();

                var cartItem = JsonConvert.DeserializeObject<CartItem>(SelectedCartItemJson);
                GlobalVars.Billing.AddItemToCart(cartItem, IsSideDish);

                string json = JsonConvert.SerializeObject(GlobalVars.Billing.CurrentCart, _jsonSerializerSettings);
                InteropFinished.Invoke(this, new InteropEventArgs("renderCart(" + json + ");"));

                SetButtonsVisibleState();
                SetBillingButtonText(1013, Resources.tTare);
                SetScalingInfo();

                if (_directBillingByTableContext)
                    RenderTableContextButtons();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, $"{GetType().Name}.AddItemToCart", true);
            }
        }

        /// <summary>
        /// With scaling on, a cart item that needs a weight entry triggers setScalingInfo, and
        /// otherwise setSoldCategory is sent. With scaling off, the page receives neither call.
        /// </summary>
        private void SetScalingInfo()
        {
            try
            {
                if (GlobalVars.Setting.Scaling && GlobalVars.Billing.CurrentCart.Items.Any(q => q.EnterWeight))
                    RunJavaScriptOnWebView(this, new InteropEventArgs("setScalingInfo();"));
                else if (GlobalVars.Setting.Scaling)
                    RunJavaScriptOnWebView(this, new InteropEventArgs("setSoldCategory();"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, $"{GetType().Name}.SetScalingInfo", true);
            }
        }

        public void RenderCart()
        {
            try
            {
                GlobalVars.Action();

                string json = JsonConvert.SerializeObject(GlobalVars.Billing.CurrentCart, _jsonSerializerSettings);
                InteropFinished.Invoke(this, new InteropEventArgs("renderCart(" + json + ");"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, $"{GetType().Name}.RenderCart", true);
            }
        }

        /// <summary>
        /// An empty or null JSON argument weighs against a placeholder item with PLU 0 and zero
        /// price and tax. A failure returns 0, the same value as an empty result.
        /// </summary>
        public double GetWeight(string SelectedCartItemJson)
        {
            try
            {
                GlobalVars.Action();

                CartItem cartItem;

                if (string.IsNullOrEmpty(SelectedCartItemJson))
                    cartItem = new CartItem { PLU = 0, Description = "Gewichtsabfrage", GrossPrice = 0, Tax = 0 };
                else
                    cartItem = JsonConvert.DeserializeObject<CartItem>(SelectedCartItemJson);

                return (double)GlobalVars.Billing.GetNetWeight(cartItem);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, $"{GetType().Name}.GetWeight", true);
                return 0;
            }
        }

        public void ResetWeight()
        {
            GlobalVars.Billing.ResetScalingItem();
        }

        /// <summary>
        /// The cart item is found by its Uid. An unknown Uid changes nothing, but the cart is still
        /// rendered and the button states refreshed. A null Total is passed on as null.
        /// </summary>
        public void UpdateItemFromCart(string uid, double Pieces, double? Total)
        {
            try
            {
                GlobalVars.Action();

                var cartItem = GlobalVars.Billing.CurrentCart.Items.FirstOrDefault(q => q.Uid == uid);

                if (cartItem != null)
                    GlobalVars.Billing.UpdateItem(cartItem, (decimal)Pieces, (decimal?)Total);

                string json = JsonConvert.SerializeObject(GlobalVars.Billing.CurrentCart, _jsonSerializerSettings);
                InteropFinished.Invoke(this, new InteropEventArgs("renderCart(" + json + ");"));

                SetButtonsVisibleState();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, $"{GetType().Name}.UpdateItemFromCart", true);
            }
        }

        #endregion INTERACTION
    }
}
