/*
 * Hosts the till's web interface in a WebView2 control and connects it to the billing engine
 * reached through GlobalVars. Load subscribes billing and system events to handlers that send
 * serialized cart data or script calls to the page, either directly through ExecuteJavaScript or
 * through the WebTouchInterop object. InitAsync starts the WebView2 core, checks the site URL over
 * HTTP and navigates to it. Every completed navigation runs a version check, registers the interop
 * object with the page, waits for the page to report ready and, once data is loaded, builds the
 * screens. Closing the window or ending the session is blocked while sale data is open; otherwise
 * it is routed to ExitPriviTixAsync.
 */
using Privitix.Languages;
using cardsandkeys;
using privitix.classes;
using privitix.classes.entity;
using privitix.classes.interop;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace privitix.forms
{
    public partial class frmWebTouch : Form
    {
        /// <summary>
        /// Timeout passed to OpenErrorMessageDialog whenever the billing engine reports an error.
        /// </summary>
        private const int ERROR_MESSAGE_TIMEOUT = 5000;


        /// <summary>
        /// Delegate types that ExecuteJavaScript and WebSiteNotReady use to call themselves again
        /// through Invoke when they are reached from a thread other than the UI thread.
        /// </summary>
        private delegate void ExecuteJavaScriptCallback(string JavaScriptAction);
        private delegate void WebSiteNotReadyCallback();

        /// <summary>
        /// One interop instance serves both directions. Its events send script text back into the
        /// view, and after each navigation it is registered with the page under the host object
        /// name "wbv".
        /// </summary>
        private WebTouchInterop _webTouchInterop = new WebTouchInterop();
        /// <summary>
        /// Stays false until NavigationCompleted has finished the full setup. SessionEnding sets it
        /// back to false.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// Counts page reloads made while the page's version function returns null.
        /// NavigationCompleted caps it at 10, and nothing in this class resets it.
        /// </summary>
        private int _connectTryCount = 0;
        /// <summary>
        /// Makes all JSON sent to the page use camel-case property names, so a property ItemCount
        /// arrives in the script as itemCount.
        /// </summary>
        private JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        public frmWebTouch()
        {
            InitializeComponent();
        }

        private void frmWebTouch_Load(object sender, EventArgs e)
        {
            try
            {
                // The training marker is prepended with no separator, and the remaining setting
                // values are joined with fixed labels.
                this.Text = (GlobalVars.Setting.TrainingModeIsActive ? "!!!TRAINING!!!" : "") + GlobalVars.Setting.RestaurantDesc + " " + GlobalVars.Setting.Header + " KassaNr:" + GlobalVars.Setting.POSNR + " POS: " + GlobalVars.Setting.POSDescriptions;
                picLoading.Image = Resources.cloud_database;
                // Sizes and places the window on the chosen monitor before any events are wired.
                // Resize runs the same step again later.
                SetupLayout();
                // Handlers that build script themselves send it through ExecuteJavaScript, which
                // moves the call onto the UI thread when needed.
                _webTouchInterop.InteropFinished += _webTouchInterop_InteropFinished;
                _webTouchInterop.RunJavaScriptOnWebView += _webTouchInterop_RunJavaScriptOnWebView;
                GlobalVars.Billing.Display += Billing_Display;
                GlobalVars.Billing.CurrentSale.CartChanged += CurrentSale_CartChanged;
                GlobalVars.Billing.BillingErrorOccurred += Billing_BillingErrorOccurred;
                GlobalVars.Billing.BillingMessageOccurred += Billing_BillingMessageOccurred;
                // Only one of these two is subscribed. A mobile host receives push events that run
                // the mobile queue, and any other till receives refresh events.
                if (GlobalVars.Setting.IsMobileHost == false)
                {
                    GlobalVars.Billing.RefreshOccurred += Billing_RefreshOccurred;
                }
                else
                {
                    GlobalVars.Billing.MobilePushOccurred += Billing_MobilePushOccurred;
                }

                GlobalVars.Billing.DataReloaded += Billing_DataReloaded;
                GlobalVars.Billing.PaymentChangedOccurred += Billing_PaymentChangedOccurred;
                GlobalVars.Billing.CartChangedOccurred += Billing_CartChangedOccurred;
                // The tip handler exists only when the customer tip screen is configured, so tip
                // events are ignored otherwise.
                if (GlobalVars.Setting.ShowCustomerTipScreen)
                {
                    GlobalVars.Billing.TipGivenOccurred += Billing_TipGivenOccurred;
                }

                if (GlobalVars.Setting.IsMobileHost)
                {
                    GlobalVars.Billing.MobilePaymentRequest += Billing_MobilePaymentRequest;
                }

                // Power resume and session unlock restart the service only when the restart
                // setting is on. SessionEnding is subscribed in every case so that a logoff can be
                // refused while sales are open.
                if (GlobalVars.Setting.FiskalTrustRestart == true)
                {
                    SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
                    SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
                }

                SystemEvents.SessionEnding += SystemEvents_SessionEnding;
                // Not awaited, so Load returns while WebView2 starts. InitAsync catches and logs
                // its own failures.
                InitAsync();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".frmWebTouch_Load", true);
            }
        }

        /// <summary>
        /// Uses async void because it is an event handler. The exception is logged here, since
        /// nothing would observe it once it escaped.
        /// </summary>
        private async void Billing_MobilePushOccurred(object sender, EventArgs e)
        {
            try
            {
                await _webTouchInterop.RunMobileQueueAsync(true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmWebTouch.Billing_MobilePushOccurred", true);
            }
        }

        private void Billing_PaymentChangedOccurred(object sender, EventArgs e)
        {
            // The serialized cart is inserted into the call as a JavaScript object literal, for
            // example renderPaymentCart({"itemCount":2,...}).
            var cartJson = JsonConvert.SerializeObject(GlobalVars.Billing.CurrentCart, _jsonSerializerSettings);
            this.ExecuteJavaScript($"renderPaymentCart({cartJson});");
            _webTouchInterop.GetPaymentCategories();
        }

        private void Billing_CartChangedOccurred(object sender, EventArgs e)
        {
            var cartJson = JsonConvert.SerializeObject(GlobalVars.Billing.CurrentCart, _jsonSerializerSettings);
            this.ExecuteJavaScript($"setCurrentCart({cartJson});");
        }

        private void Billing_TipGivenOccurred(object sender, EventArgs e)
        {
            var cartJson = JsonConvert.SerializeObject(GlobalVars.Billing.CurrentCart, _jsonSerializerSettings);
            this.ExecuteJavaScript($"renderPaymentCart({cartJson});");
            _webTouchInterop.GetPaymentCategories();
            // createBill is sent last, after the cart that now contains the tip and the payment
            // categories have been requested.
            this.ExecuteJavaScript($"createBill();");
        }

        /// <summary>
        /// Navigates when the configured URL differs from the current source and reloads otherwise;
        /// both paths end in NavigationCompleted, which redoes the setup. After a retry has set the
        /// source to the URL plus "/?ticks", the URLs differ, so this navigates back to the plain
        /// URL.
        /// </summary>
        private void LoadWebApp()
        {
            try
            {
                if (webTouch.Source != new Uri(GlobalVars.Setting.WebTouchUrl))
                {
                    webTouch.Source = new Uri(GlobalVars.Setting.WebTouchUrl);
                }
                else
                {
                    webTouch.Reload();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".LoadWebApp", true);
            }
        }

        private async Task InitAsync()
        {
            try
            {
                // Creating the core raises CoreWebView2InitializationCompleted, which sets up the
                // image host mappings before any navigation happens.
                await webTouch.EnsureCoreWebView2Async(null);
                // A failed check turns the loading panel into the error screen and stops here, so
                // the interop is never initialized and no navigation takes place.
                if (!await CheckWebTouchSiteAsync())
                {
                    WebSiteNotReady();
                    return;
                }

                // The interop's Init calls and the mobile lock all run before the first navigation
                // starts.
                _webTouchInterop.InitLogin();
                _webTouchInterop.InitCustomerCard();
                _webTouchInterop.InitTimer();
                _webTouchInterop.InitPaymentControll();
                if (GlobalVars.Setting.IsMobileHost)
                {
                    LockForMobile();
                }

                LoadWebApp();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".InitAsync", true);
                webTouch.Visible = false; // a WebView2 that failed to start can't paint itself (and throws painting under Mono); the loading panel stays
            }
        }

        private void WebSiteNotReady()
        {
            if (this.InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread has run this same method.
                this.Invoke(new WebSiteNotReadyCallback(this.WebSiteNotReady));
            }
            else
            {
                    pnlLoading.BackColor = Color.Red;
                    lblLoading.BackColor = Color.Red;
                    lblLoading.ForeColor = Color.White;
                    // The error text, the URL in parentheses and the settings hint appear on three
                    // lines. The two buttons shown next are hidden in the designer.
                    lblLoading.Text = Resources.Error_SiteNotReady + "\r\n(" + GlobalVars.Setting.WebTouchUrl + ")\r\n" + Resources.Msg_LoadSettings;
                    btnEnd.Visible = true;
                    btnLoadSetting.Visible = true;
            }
        }

        private void Billing_RefreshOccurred(object sender, EventArgs e)
        {
            _webTouchInterop.Refresh();
        }

        private void Billing_BillingErrorOccurred(object sender, MessageEventArgs e)
        {
            try
            {
                _webTouchInterop.OpenErrorMessageDialog(e.Message, "Fehler in Anwendung", ERROR_MESSAGE_TIMEOUT);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmWebTouch.Billing_BillingErrorOccurred", true);
            }
       }

        private void Billing_BillingMessageOccurred(object sender, MessageEventArgs e)
        {
            try
            {
                // Screen-switch messages have the form "<CHANGESCREEN/>_3", and the part after the
                // underscore is parsed as the screen number. Text that is not a number throws, and
                // the catch below logs it.
                if (e.Message.StartsWith("<CHANGESCREEN/>_"))
                {
                    var screen = Convert.ToInt32(e.Message.Split('_')[1]);
                    // For example, "<CHANGESCREEN/>_-1" selects the default screen: Table when
                    // table booking and table-first are both set, otherwise Cart. Any other number
                    // is cast directly to MainScreens.
                    if (screen == -1)
                    {
                        if (GlobalVars.Setting.TableBooking && GlobalVars.Setting.TableFirst)
                        {
                            _webTouchInterop.ChangeScreen(WebTouchInterop.MainScreens.Table);
                        }
                        else
                        {
                            _webTouchInterop.ChangeScreen(WebTouchInterop.MainScreens.Cart);
                        }

                    }
                    else
                    {
                        _webTouchInterop.ChangeScreen((WebTouchInterop.MainScreens)screen);
                    }
                }
                else
                {
                    // Any other message is shown as info text, and the view switches to the
                    // Messages screen.
                    _webTouchInterop.SetMessageLabelText(e.Message, "alert-info");
                    _webTouchInterop.ChangeScreen(WebTouchInterop.MainScreens.Messages);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmWebTouch.Billing_BillingMessageOccurred", true);
            }
        }

        private void CurrentSale_CartChanged(object sender, EventArgs e)
        {
            try
            {
                _webTouchInterop.RenderCart();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmWebTouch.CurrentSale_CartChanged", true);
            }
        }

        private void Billing_Display(object sender, DisplayEventArgs e)
        {
            try
            {
                // Replace removes every "[CRD]" in the text, so "[CRD]Insert card" is shown on the
                // card reader display as "Insert card".
                if (e.Text.StartsWith("[CRD]"))
                {
                    _webTouchInterop.SetMessageCardReaderDisplayText(e.Text.Replace("[CRD]", ""));
                }
                else
                {
                    _webTouchInterop.SetMessageLabelText(e.Text, "alert-info");
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmWebTouch.Billing_Display", true);
            }
        }

        private async void Billing_DataReloaded(object sender, EventArgs e)
        {
            try
            {
                // Runs only when the current cart is empty and ignores the event when the cart
                // holds items. LoadWebApp then triggers the full NavigationCompleted setup with
                // the reloaded data.
                if (GlobalVars.Billing.CurrentCart.ItemCount == 0)
                {
                    await GlobalVars.DataBase.LoadDataSetAsync();
                    this.LoadWebApp();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".Billing_DataReloaded", true);
            }
        }

        private void Billing_MobilePaymentRequest(object sender, EventArgs e)
        {
            try
            {
                _webTouchInterop.DoPayments();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".Billing_DataReloaded", true);
            }
       }

        /// <summary>
        /// Both interop events only forward their script text to ExecuteJavaScript.
        /// </summary>
        private void _webTouchInterop_RunJavaScriptOnWebView(object sender, InteropEventArgs e)
        {
            ExecuteJavaScript(e.JavaScriptAction);
        }

        private void _webTouchInterop_InteropFinished(object sender, InteropEventArgs e)
        {
            ExecuteJavaScript(e.JavaScriptAction);
        }

        private void ExecuteJavaScript(string JavaScriptAction)
        {
            // Invoke blocks the caller until the UI thread has started the script.
            // ExecuteScriptAsync is not awaited, so the script's result and any script errors are
            // not seen here.
            if (this.webTouch.InvokeRequired)
            {
                var d = new ExecuteJavaScriptCallback(ExecuteJavaScript);
                this.webTouch.Invoke(d, new object[] { JavaScriptAction });
            }
            else
            {
                webTouch.ExecuteScriptAsync(JavaScriptAction);
            }
        }

        /// <summary>
        /// The web app reports its required till version through getRequiredPriviTixVersion().
        /// ExecuteScriptAsync returns the result as JSON, so a string arrives wrapped in quotes and
        /// a JavaScript null arrives as the text "null". Assigning Source or calling Reload raises
        /// this handler again, so the branches below act as a loop.
        /// </summary>
        private async void webTouch_NavigationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
        {
            try
            {
                var versionInfo = await this.webTouch.ExecuteScriptAsync("getRequiredPriviTixVersion();");
                // Removing every quote turns "\"6.4\"" into 6.4. A null result becomes the four
                // characters null.
                versionInfo = versionInfo.Replace("\"", "");
                // For example, a required 6.4 while CURRENT_VERSION is 6.3 starts the updater and
                // exits the till.
                if (!string.IsNullOrEmpty(versionInfo) && versionInfo.StartsWith("6.") && !versionInfo.Equals(GlobalVars.CURRENT_VERSION))
                {
                    RunUpdate();
                    _webTouchInterop.ExitPriviTixAsync(false);
                    return;
                }

                // A null result triggers a reload after one second, up to 10 times. The tick count
                // gives each retry a different URL.
                if (!string.IsNullOrEmpty(versionInfo) && versionInfo.StartsWith("null") && _connectTryCount < 10)
                {
                    await Task.Delay(1000);
                    _connectTryCount++;
                    this.webTouch.Source = new Uri(GlobalVars.Setting.WebTouchUrl + "/?" + DateTime.Now.Ticks);
                    return;
                }

                // Any other non-empty value that does not start with "6." ends the process. This
                // includes "null" once the ten retries are used up.
                if (!string.IsNullOrEmpty(versionInfo) && versionInfo.StartsWith("6.") == false)
                {
                    System.Environment.Exit(System.Environment.ExitCode);
                    return;
                }

                // Registered again on every navigation, before any page functions that use the
                // host object are called.
                this.webTouch.CoreWebView2.AddHostObjectToScript("wbv", _webTouchInterop);
                await this.webTouch.ExecuteScriptAsync("removeTestDiv();");
                _webTouchInterop.ClearTmpVars();
                // Polls up to 30 more times, one second apart. ExecuteScriptAsync returns JSON, so
                // only the literal text true ends the loop early. After the last try, setup
                // continues either way.
                var isReady = await this.webTouch.ExecuteScriptAsync("getDocumentReadyFinished();");
                int _checkFishedRuns = 0;
                while (isReady != "true" && _checkFishedRuns < 30)
                {
                    _checkFishedRuns++;
                    await Task.Delay(1000);
                    isReady = await this.webTouch.ExecuteScriptAsync("getDocumentReadyFinished();");
                }
                if (GlobalVars.DataLoaded == true)
                {
                    // Setup order: settings, then categories (which run initInterop and
                    // initControls first), auto day close, default screen, layout, items, buttons,
                    // tables and cart.
                    _webTouchInterop.GetSettings();
                    await LoadCategoriesAsync();
                    _webTouchInterop.DoAutoDayClose();
                    if (GlobalVars.Setting.TableBooking && GlobalVars.Setting.TableFirst)
                    {
                        await SetDefaultScreen(WebTouchInterop.MainScreens.Table);
                    }
                    else if (GlobalVars.Setting.IsKioskLayout)
                    {
                        await SetDefaultScreen(WebTouchInterop.MainScreens.Kiosk);
                    }
                    else if (GlobalVars.Setting.IsMobileHost)
                    {
                        await SetDefaultScreen(WebTouchInterop.MainScreens.Mobile);
                        _webTouchInterop.AddMobileLog("start");
                    }
                    else
                    {
                        await SetDefaultScreen(WebTouchInterop.MainScreens.Cart);
                    }

                    _webTouchInterop.SetupLayout();
                    GetFirstCategoryItems();
                    CreateButtons();
                    GetTableAreas();
                    _webTouchInterop.RenderCart();
                    // With a cashier lock, the unlock buttons are loaded and the user is cleared
                    // instead of changing to the default screen.
                    if (GlobalVars.Setting.lock_cashier)
                    {
                        _webTouchInterop.LoadEasyUnlockButtons();
                        _webTouchInterop.ClearUser();
                    }
                    else
                    {
                        _webTouchInterop.ChangeToDefaultScreen();
                    }

                    _webTouchInterop.SetOpenTableButtonsCaption();
                    // _isLoaded is set only here, after the full UI setup. FormClosing relies on
                    // it to decide whether a close is blocked or passed to ExitPriviTixAsync.
                    _isLoaded = true;
                    GlobalVars.StartInfoForm();
                }
                else
                {
                    // Without loaded data, a loading message is shown and the page reloads after
                    // one second. This runs the handler again, so the check repeats until
                    // GlobalVars.DataLoaded is true.
                    await webTouch.ExecuteScriptAsync("initInterop();initControls();");
                    _webTouchInterop.SetMessageLabelText(Resources.tloadingData, null);
                    _webTouchInterop.ShowMessageScreen();
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    LoadWebApp();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".webTouch_NavigationCompleted", true);
            }
        }

        /// <summary>
        /// Each script is awaited in turn, so initInterop and initControls finish before the data
        /// setters run, and renderItemCategories draws the data those setters stored.
        /// </summary>
        private async Task LoadCategoriesAsync()
        {
            var _itemCategoryJson = JsonConvert.SerializeObject(GlobalVars.DataBase.StartItemCategory, _jsonSerializerSettings);
            var _paymentCategoryJson = JsonConvert.SerializeObject(GlobalVars.DataBase.PaymentCategoryList, _jsonSerializerSettings);
            await this.webTouch.ExecuteScriptAsync("initInterop();initControls();");
            await this.webTouch.ExecuteScriptAsync($"setStartItemCategory({_itemCategoryJson});");
            await this.webTouch.ExecuteScriptAsync($"setPaymentCategoryList({_paymentCategoryJson});");
            await this.webTouch.ExecuteScriptAsync($"renderItemCategories();");
        }

        private void GetFirstCategoryItems()
        {
            // Only the items of the first subcategory are requested. The count check keeps the [0]
            // index from failing on a category with no subcategories.
            if (GlobalVars.DataBase.StartItemCategory.SubCategories.Count() > 0)
            {
                _webTouchInterop.GetItems(GlobalVars.DataBase.StartItemCategory.SubCategories[0].Id);
            }
        }

        private void GetTableAreas()
        {
            if (GlobalVars.Setting.TableBooking)
            {
                _webTouchInterop.GetAreas(false);
            }
        }

        private void CreateButtons()
        {
            _webTouchInterop.CreateBillingButtons();
            _webTouchInterop.CreateRebateButtons();
        }

        private async Task SetDefaultScreen(WebTouchInterop.MainScreens defaultScreen)
        {
            // The enum is passed as its integer value, for example setDefaultScreen(2) for a
            // member whose value is 2.
            await webTouch.ExecuteScriptAsync($"setDefaultScreen({(int)defaultScreen});");
        }

        private async Task RunJavaScriptAction(string JavaScript)
        {
            await webTouch.ExecuteScriptAsync(JavaScript);
        }

        private void SetupLayout()
        {
            try
            {
                SetupMainScreen();
                // The web view is stretched to the client area after the monitor has been chosen.
                this.webTouch.Height = ClientSize.Height;
                this.webTouch.Width = ClientSize.Width;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmWebTouch.SetupLayout", true);
            }
        }

        private async void webTouch_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            try
            {
                // Maps the local image folders to these host names so the page can load item and
                // area images from them.
                this.webTouch.CoreWebView2.SetVirtualHostNameToFolderMapping("webappimages.items", GlobalVars.Setting.MenuImageFolder, CoreWebView2HostResourceAccessKind.Allow);
                this.webTouch.CoreWebView2.SetVirtualHostNameToFolderMapping("webappimages.areas", GlobalVars.Setting.AreaImagePath, CoreWebView2HostResourceAccessKind.Allow);
                this.webTouch.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = GlobalVars.Setting.BrowserAcceleratorKeysEnabled;
                // When accelerator keys are enabled, the browser's log entries are also forwarded
                // to standard output through the DevTools Log domain.
                if (GlobalVars.Setting.BrowserAcceleratorKeysEnabled == true)
                {
                    this.webTouch.CoreWebView2.GetDevToolsProtocolEventReceiver("Log.entryAdded").DevToolsProtocolEventReceived += FrmWebTouch_DevToolsProtocolEventReceived;
                    await this.webTouch.CoreWebView2.CallDevToolsProtocolMethodAsync("Log.enable", "{}");
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".webTouch_CoreWebView2InitializationCompleted", true);

            }
        }

        private void FrmWebTouch_DevToolsProtocolEventReceived(object sender, CoreWebView2DevToolsProtocolEventReceivedEventArgs e)
        {
            if(e != null && e.ParameterObjectAsJson != null)
            {
                // Prints the raw JSON parameters of each log entry with a fixed prefix.
                Console.WriteLine("WebView2:" + e.ParameterObjectAsJson);
            }
        }

        private void SetupMainScreen()
        {
            Log.LogInfo("SetupMainScreen", this.Name);
            var primaryScreenindex = 0;
            var screenFound = false;
            foreach (Screen s in Screen.AllScreens)
            {
                var screenNumber = Regex.Replace(s.DeviceName, "[^.0-9]", "");

                // MonitorIndex is updated for each screen as the loop runs, so when a match breaks
                // the loop it holds the index of the matching screen.
                GlobalVars.MonitorIndex = Array.IndexOf(Screen.AllScreens, s);
                if (s.Primary == true)
                {
                    primaryScreenindex = Array.IndexOf(Screen.AllScreens, s);
                }

                // MainScreenNr matches either the end of the device name or a working-area width.
                // A value of 2 matches a name ending in DISPLAY2, and also one ending in
                // DISPLAY12. A value of 1920 matches a screen whose working area is 1920 wide.
                if (s.DeviceName.EndsWith(GlobalVars.Setting.MainScreenNr.ToString()) || s.WorkingArea.Width == GlobalVars.Setting.MainScreenNr)
                {
                    screenFound = true;
                    break;
                }
            }

            if (screenFound == false)
            {
                // With no match, the primary screen is used, or index 0 if no screen reports
                // itself as primary.
                GlobalVars.MonitorIndex = primaryScreenindex;
            }

            // The gap is subtracted on both sides. For example, a working area 1920 wide with a
            // gap of 5 gives 1910. The height also loses the title height.
            GlobalVars.MainFormWidth = Screen.AllScreens[GlobalVars.MonitorIndex].WorkingArea.Width - GlobalVars.Setting.ButtonGap * 2;
            GlobalVars.MainFormHeight = Screen.AllScreens[GlobalVars.MonitorIndex].WorkingArea.Height - GlobalVars.Setting.ButtonGap * 2 - GlobalVars.FORM_TITLE_HEIGHT;
            Location = Screen.AllScreens[GlobalVars.MonitorIndex].Bounds.Location;
            this.Left = Screen.AllScreens[GlobalVars.MonitorIndex].Bounds.Left;
            this.Top = Screen.AllScreens[GlobalVars.MonitorIndex].Bounds.Top;
            this.Width = GlobalVars.RealMainFormWidth;
            this.Height = GlobalVars.RealMainFormHeight;
            GlobalVars.MainFormTop = this.Top;
            GlobalVars.MainFormLeft = this.Left;
            if (Screen.AllScreens[GlobalVars.MonitorIndex].WorkingArea.Height < 800)
            {
                // This gap change comes after the sizes above have been computed, so it affects
                // only later runs, such as the next SetupLayout triggered by Resize.
                GlobalVars.Setting.ButtonGap = 2;
            }

            WindowState = FormWindowState.Maximized;
            // Setting the minimum and maximum to the current size keeps the window from being
            // resized.
            MinimumSize = Size;
            MaximumSize = Size;
            // Stores the form's DPI in the globals for other code to read.
            Graphics g = CreateGraphics();
            GlobalVars.DPIX = g.DpiX;
            GlobalVars.DPIY = g.DpiY;
            g.Dispose();
        }


        private void frmWebTouch_Resize(object sender, EventArgs e)
        {
            // Every resize runs the whole monitor selection and sizing again.
            SetupLayout();
        }


        /// <summary>
        /// If GlobalVars.IsClosing is set, the close goes through. Once loaded, open sale data
        /// cancels the close silently. Without open sales, the close is still cancelled and handed
        /// to ExitPriviTixAsync. Before loading finishes, the close proceeds and FormClosed ends
        /// the process.
        /// </summary>
        private void frmWebTouch_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (GlobalVars.IsClosing == true)
            {
                return;
            }
            if (_isLoaded == true && GlobalVars.DataBase.SaleDataCount > 0)
            {
                e.Cancel = true;
                return;
            }
            else if (_isLoaded == true)
            {
                e.Cancel = true;
                _webTouchInterop.ExitPriviTixAsync(false);
            }
        }


        private void frmWebTouch_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // Ends the whole process with the current exit code as soon as the main form has
                // closed. If that throws, the error is shown and the exit is tried once more.
                System.Environment.Exit(System.Environment.ExitCode);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.Error_Message + "frmWebTouch_FormClosed");
                System.Environment.Exit(System.Environment.ExitCode);
            }
        }

        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            // Refuses a logoff or shutdown while sale data is open.
            if (GlobalVars.DataBase.SaleDataCount > 0)
            {
                e.Cancel = true;
                return;
            }

            // Clearing _isLoaded lets the FormClosing that follows proceed instead of being
            // cancelled.
            _isLoaded = false;
            _webTouchInterop.ExitPriviTixAsync(false);
        }

        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            try
            {
                // Restarts the service only when the session is unlocked. This handler is
                // subscribed only when the restart setting is on.
                if (e.Reason == SessionSwitchReason.SessionUnlock)
                {
                    FiskalTrust.RestartService();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".SystemEvents_SessionSwitch", true);
            }

        }

        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            try
            {
                // Restarts the service only on resume. This handler is subscribed only when the
                // restart setting is on.
                if (e.Mode == PowerModes.Resume)
                {
                    FiskalTrust.RestartService();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".SystemEvents_PowerModeChanged", true);
            }
        }

        private static void RunUpdate()
        {
            try
            {
                // The updater is looked up in the current working directory. If it is missing,
                // nothing happens. The process is started without waiting, and the caller exits
                // right after.
                if (System.IO.File.Exists(Environment.CurrentDirectory + "\\cashtouchupdater.exe"))
                {
                    var process = new System.Diagnostics.Process
                    {
                        StartInfo =
                        {
                            FileName = Environment.CurrentDirectory + "\\cashtouchupdater.exe",
                            Arguments = "-r -s"
                        }
                    };
                    process.Start();
                }
            }

            catch (Exception ex)
            {
                Log.LogError(ex, $"frmWebTouch.RunUpdate", true);
            }
        }

        private async Task<bool> CheckWebTouchSiteAsync()
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                // Any non-success status or any exception counts as not ready. This runs before
                // navigation, on the UI thread, so hiding the panel below is done on the UI
                // thread.
                var response = await httpClient.GetAsync(GlobalVars.Setting.WebTouchUrl);
                if (response.IsSuccessStatusCode == false)
                {
                    return false;
                }

                this.pnlLoading.Visible = false;
                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, $"frmWebTouch.CheckWebTouchSiteAsync", true);
                return false;
            }
        }

        private void LockForMobile()
        {
            // Checks IsMobileHost again even though InitAsync already checked it, and also
            // requires the till-lock setting.
            if (GlobalVars.Setting.IsMobileHost && GlobalVars.Setting.MobileLockTill == true)
            {
                _webTouchInterop.ChangeScreen(WebTouchInterop.MainScreens.Mobile);
            }
        }

        private void btnEnd_Click(object sender, EventArgs e)
        {
            // This button and the reload button are shown only on the error screen built by
            // WebSiteNotReady.
            _webTouchInterop.ExitPriviTixAsync(false);
        }

        private void btnLoadSetting_Click(object sender, EventArgs e)
        {
            _webTouchInterop.GetPosSettings();
        }
    }
}
