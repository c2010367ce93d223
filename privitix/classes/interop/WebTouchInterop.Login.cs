/*
 * Handles cashier login by card reader, by per-user buttons or by name and password, and also
 * covers the customer-card credit display, preorder booking, the kiosk timers and the mobile order
 * queue. All three login paths end in SetLoggedInUser, and ClearUser undoes it. They share the
 * fields _currentidnr, _lastidnr, _manualLogin and _manualLoginTime with the once-per-second
 * reader timer, which extends, renews or ends the login. Output to the page goes out as JavaScript
 * strings through RunJavaScriptOnWebView. InitLogin must run before any card event can arrive.
 */
using cardsandkeys;
using privitix.classes.entity;
using privitix.classes.mobile;
using Privitix.Languages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using touchme;

namespace privitix.classes.interop
{
    public partial class WebTouchInterop
    {
        #region InteropEvents
        /// <summary>
        /// Beide Ereignisse tragen eine JavaScript-Anweisung, die frmWebTouch auf der Seite ausführt.
        /// </summary>
        public event InteropFinishedEventHandler InteropFinished;

        /// <summary>
        /// The render methods below raise this event without a null check, so frmWebTouch must
        /// attach a handler before any of them runs.
        /// </summary>
        public event RunJavaScriptOnWebViewEventHandler RunJavaScriptOnWebView;
        #endregion

        #region Login
        /// <summary>
        /// Bei Kassiersperre wird der Kartenleser für die Anmeldung aus den lock_-Einstellungen
        /// eingerichtet und jede Sekunde abgefragt. Mit EasyUnlock meldet man sich über die
        /// Benutzer-Buttons an, der Leser bleibt aus.
        /// </summary>
        public void InitLogin()
        {
            try
            {
                // The _loginInitDone guard keeps a second call from attaching the IDNRChanged and
                // Elapsed handlers again, which would make every card read log in twice.
                if (!GlobalVars.Setting.lock_cashier || _loginInitDone)
                    return;

                // With EasyUnlock the flag is still set at the end, so the reader and timer stay
                // off for good.
                if (!GlobalVars.Setting.EasyUnlock)
                {
                    _ucLogin.Header = GlobalVars.Setting.lock_cardHeader;
                    // Convert.ToInt16 throws on a non-numeric setting. The catch then logs it, and
                    // because _loginInitDone is still false, a later call tries the whole setup
                    // again.
                    _ucLogin.ComPort = Convert.ToInt16(GlobalVars.Setting.lock_cardPort);
                    _ucLogin.Setting = GlobalVars.Setting.lock_cardSetting;
                    _ucLogin.type = _ucLogin.TypeFromString(GlobalVars.Setting.lock_cardtype);
                    _ucLogin.StartString = Convert.ToInt16(GlobalVars.Setting.lock_StartString);
                    _ucLogin.LengthString = Convert.ToInt16(GlobalVars.Setting.lock_LengthString);
                    _ucLogin.PassWord = GlobalVars.Setting.lock_cardPassword;
                    _ucLogin.WaitMS = Convert.ToInt16(GlobalVars.Setting.lock_cardWait);
                    _ucLogin.CardName = GlobalVars.Setting.lock_cardName;
                    _ucLogin.IDNRChanged += UcLogin_IDNRChanged;
                    _ucLogin.Running = true;

                    // The handler takes System.Timers arguments, so a tick can run on a thread
                    // other than the UI thread.
                    _timLoginRead.Interval = 1000;
                    _timLoginRead.Elapsed += LoginRead_Elapsed;
                    _timLoginRead.Enabled = true;
                }
                _loginInitDone = true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.InitLogin", true);
            }
        }

        /// <summary>
        /// Zeigt für jeden Benutzer einen Button (3 Spalten); ein Klick meldet über EasyUnlock an.
        /// </summary>
        public void LoadEasyUnlockButtons()
        {
            try
            {
                if (!GlobalVars.Setting.EasyUnlock)
                    return;

                // Position follows list order (0, 1, 2, …), and ID carries the user Id that
                // EasyUnlock looks up.
                List<TouchButton> buttons = new List<TouchButton>();
                foreach (User user in GlobalVars.UserDataList.UserDataList)
                {
                    buttons.Add(new TouchButton
                    {
                        ID = user.Id,
                        Key = user.UserName,
                        Description = user.UserName,
                        Tag = user.UserName,
                        BackColor = GlobalVars.Setting.HTMLButtonImportantBackColor,
                        CurrentColor = GlobalVars.Setting.HTMLButtonImportantBackColor,
                        LeaveColor = GlobalVars.Setting.HTMLButtonImportantBackColor,
                        Position = buttons.Count
                    });
                }

                // Rows uses decimal division so it rounds up: 7 users give 7 / 3M = 2.33, so 3
                // rows. With plain integer division that would be 2 and the seventh button would
                // have no row. An empty user list gives 0 rows.
                string jsonString = JsonConvert.SerializeObject(new TouchButtonContainer
                {
                    Id = "easyUnlockButtons",
                    Columns = 3,
                    Rows = (int)Math.Ceiling(buttons.Count / 3M),
                    Triangle = GlobalVars.Setting.ButtonTriangle,
                    Gap = GlobalVars.Setting.ButtonGap,
                    OnClick = "easyUnlock({id});",
                    BackColor = GlobalVars.Setting.HTMLBackColor,
                    Buttons = buttons
                }, _jsonSerializerSettings);
                RunJavaScriptOnWebView(this, new InteropEventArgs(string.Format("renderTouchButtonContainer({0});", jsonString)));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.LoadEasyUnlockButtons", true);
            }
        }

        /// <summary>
        /// Meldet den Benutzer ab und zeigt die Anmeldung.
        /// </summary>
        public void ClearUser()
        {
            // Both the current and the last IDNR are emptied, so the next card on the reader
            // counts as a new login.
            _usernr = 0;
            _iduser = 0;
            _userName = string.Empty;
            _currentidnr = string.Empty;
            _lastidnr = string.Empty;
            _manualLogin = false;
            GlobalVars.CurrentUser = null;
            ChangeScreen(MainScreens.Login);
        }

        /// <summary>
        /// EasyUnlock-Button: ohne EasyUnlockPassword ist der Benutzer sofort angemeldet, sonst
        /// fragt die Seite das Passwort ab (LoginUser).
        /// </summary>
        public void EasyUnlock(int UserId)
        {
            try
            {
                // An unknown id, or an id used while EasyUnlockPassword is on, changes nothing and
                // shows no message.
                User user = GlobalVars.UserDataList.GetUserById(UserId);
                if (user != null && !GlobalVars.Setting.EasyUnlockPassword)
                {
                    SetLoggedInUser(user);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.EasyUnlock", true);
            }
        }

        /// <summary>
        /// Anmeldung mit Benutzer und Passwort. Sie gilt lock_seconds (plus 30 Sekunden), dann
        /// meldet der Lese-Timer wieder ab.
        /// </summary>
        public bool LoginUser(string UserName, string PassWord)
        {
            try
            {
                // An unknown name or a wrong password also clears any user who was already logged
                // in.
                User user = GlobalVars.UserDataList.GetUser(UserName, PassWord);
                if (user == null)
                {
                    GlobalVars.CurrentUser = null;
                    OpenErrorMessageDialog("Benutzer unbekannt", "Anmeldung", 3000);
                    return false;
                }
                // The user's IdentityNr goes into the reader state, so the timer's Contains check
                // matches this user and keeps extending the login.
                _currentidnr = user.IdentityNr;
                _lastidnr = _currentidnr;
                // The timer ends a manual login once _manualLoginTime plus lock_seconds has
                // passed. For example, lock_seconds = 60 means a logout about 90 s after the
                // password login.
                _manualLoginTime = DateTime.Now.AddSeconds(30);
                _manualLogin = true;
                user.ManualLogin = true;
                SetLoggedInUser(user);
                // This overwrites the LastLoginTime that SetLoggedInUser just set to now, so it
                // carries the same 30-second lead.
                user.LastLoginTime = _manualLoginTime;
                user.LastActionTime = DateTime.Now;
                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.LoginUser", true);
                return false;
            }
        }

        /// <summary>
        /// This is the common end point for card, button and password logins. A null UserNr becomes
        /// 0, and the optional time-tracking SQL runs on the local database after CurrentUser is
        /// set. The lock timer is reset before the screen switches.
        /// </summary>
        private void SetLoggedInUser(User user)
        {
            _iduser = user.Id;
            _userName = user.UserName;
            _usernr = user.UserNr == null ? 0 : (int)user.UserNr;
            user.LastLoginTime = DateTime.Now;
            GlobalVars.CurrentUser = user;
            if (GlobalVars.Setting.UseTimeTracker)
            {
                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.TrackUserTime, DataBase.DatabaseType.LocaleDatabase);
            }
            GlobalVars.Locking.ResetLockTimer();
            ChangeToDefaultScreen();
        }

        private void UcLogin_IDNRChanged(object sender, IDNRChangedEventArgs e)
        {
            try
            {
                // The IDNR is lowercased, so GetUser(_currentidnr) is always queried in lower
                // case. This runs in whatever context the reader raises its event.
                _currentidnr = e.IDNR.ToLower();
                LoginByKey();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.UcLogin_IDNRChanged", true);
            }
        }

        /// <summary>
        /// Eine bekannte Karte meldet ihren Benutzer an; eine entfernte Karte meldet ab.
        /// </summary>
        private void LoginByKey()
        {
            // A non-empty IDNR from an unknown card clears CurrentUser and _lastidnr but leaves
            // the screen as it is. An empty IDNR logs out only when someone is logged in.
            if (_currentidnr.Length > 0)
            {
                _lastidnr = _currentidnr;
                User user = GlobalVars.UserDataList.GetUser(_currentidnr);
                if (user != null)
                {
                    SetLoggedInUser(user);
                }
                else
                {
                    GlobalVars.CurrentUser = null;
                    _lastidnr = "";
                }
            }
            else if (GlobalVars.CurrentUser != null)
            {
                ClearUser();
            }
        }

        /// <summary>
        /// Liest die Anmeldekarte, aber nicht während ein Verkauf oder eine Zahlung offen ist.
        /// Eine manuelle Anmeldung läuft nach lock_seconds ab.
        /// </summary>
        private void LoginRead_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // While the app is closing, a payment is in the cart or sale data is open, no card
                // is read and no manual login expires. An open sale therefore stays with the user
                // who started it.
                if (GlobalVars.IsClosing || GlobalVars.Billing.CurrentCart.Payments.Count > 0 || GlobalVars.DataBase.SaleDataCount > 0)
                    return;
                if (_manualLogin)
                {
                    // An empty DatabaseUser ends a manual login at the very next tick, whatever
                    // lock_seconds says.
                    if (GlobalVars.Setting.DatabaseUser == string.Empty || _manualLoginTime.AddSeconds(GlobalVars.Setting.lock_seconds) < DateTime.Now)
                    {
                        ClearUser();
                    }
                }
                // The timer is off during ReadCard so a slow read cannot overlap the next Elapsed.
                // The catch turns it back on if the read throws.
                _timLoginRead.Enabled = false;
                _ucLogin.ReadCard();
                _timLoginRead.Enabled = true;

                // Ist der Benutzer noch angemeldet, wird seine Anmeldezeit verlängert.
                if (GlobalVars.CurrentUser != null && GlobalVars.CurrentUser.IdentityNr.Contains(_currentidnr))
                {
                    GlobalVars.CurrentUser.LastLoginTime = DateTime.Now;
                }
                else if (GlobalVars.CurrentUser == null && !string.IsNullOrEmpty(_currentidnr))
                {
                    LoginByKey();
                }
            }
            catch (Exception ex)
            {
                // Any error while reading logs the user out. _errorcount only ever grows here.
                GlobalVars.CurrentUser = null;
                _lastidnr = "";
                // Nur der erste Fehler wird gemeldet.
                Log.LogError(ex, "WebTouchInterop.LoginRead_Elapsed", _errorcount == 0);
                _errorcount++;
                _timLoginRead.Enabled = true;
            }
        }
        #endregion

        #region Kunde
        /// <summary>
        /// Zeigt das Kartenguthaben am Kundendisplay und merkt es für die Rechnung.
        /// </summary>
        private void DisplayCustomerCredit()
        {
            // Ein gesperrter mobiler Server zeigt kein Guthaben.
            if (GlobalVars.Setting.IsMobileHost && GlobalVars.Setting.MobileLockTill) return;

            Log.LogInfo("DisplayCustomerCredit", "WebTouchInterop");
            if (GlobalVars.Setting.DisplayAvailableAmount)
            {
                // _lastDisplay is stamped only when the display is actually written. Write errors
                // on the display are swallowed.
                _lastDisplay = DateTime.Now;
                try
                {
                    GlobalVars.Display.EpsonDisplay.TransmitLine("Betrag auf Karte".PadLeft(20, ' '));
                    // Both lines are right-aligned to 20 characters. An amount of 1234.5 shows as
                    // "1,234.50" padded on the left, with separators that depend on the current
                    // culture.
                    GlobalVars.Display.EpsonDisplay.TransmitLine(ucCustomerCard.Amount.ToString("#,##0.00").PadLeft(20, ' '));
                }
                catch { }
            }
            // Die Rechnung liest das Guthaben, auch wenn es nicht angezeigt wird.
            GlobalVars.Billing.AvailableAmountOnCard = ucCustomerCard.Amount;
            // The info form update is started but not awaited.
            Task.Run(() => GlobalVars.UpdateInfoFormAsync());

            if (GlobalVars.Setting.checkOnIncrease)
            {
                // Ein Guthaben außerhalb der Kartengrenzen wird nur gemeldet.
                if (GlobalVars.Billing.AvailableAmountOnCard < (decimal)ucCustomerCard.minAmount || GlobalVars.Billing.AvailableAmountOnCard > (decimal)ucCustomerCard.maxAmount)
                    GlobalVars.Billing.ThrowBillingError(Resources.Error_invalidAmountOnCard);
            }
        }

        /// <summary>
        /// Der Kundenbildschirm zeigt den gewählten Kunden.
        /// </summary>
        private void DisplayCustomerSelected()
        {
            Log.LogInfo("DisplayCustomerSelected", "WebTouchInterop");
            Task.Run(() => GlobalVars.UpdateInfoFormAsync());
        }

        /// <summary>
        /// Bucht die Vorbestellungen des Kunden (IdentityNr) in den Warenkorb. Mit PickUpRange und
        /// PickUpRangeStart nur die, deren Abholzeit im Fenster um jetzt liegt.
        /// </summary>
        private void AddPreorder(string IdentityNR)
        {
            Log.LogInfo("AddPreorder", "WebTouchInterop");
            try
            {
                // Without loaded preorder data, nothing is booked.
                if (GlobalVars.DataBase.Preorder != null)
                {
                    // Single quotes are doubled for the DataTable.Select string literal, so a'b
                    // becomes a''b. A null IdentityNR turns into the empty literal ''.
                    string identityFilter = IdentityNR == null ? null : IdentityNR.Replace("'", "''");
                    DataRow[] preorderRows;
                    if (GlobalVars.Setting.PickUpRange > 0 && GlobalVars.Setting.PickUpRangeStart > 0)
                    {
                        // Only the time of day is compared, against the fixed date 01/01/1900. At
                        // 11:50 with PickUpRange 30 and PickUpRangeStart 15, rotationtime must lie
                        // between 11:20 and 12:05.
                        DateTime rangeEnd = DateTime.Now.AddMinutes((double)GlobalVars.Setting.PickUpRangeStart);
                        DateTime rangeStart = DateTime.Now.AddMinutes((double)(-GlobalVars.Setting.PickUpRange));
                        preorderRows = GlobalVars.DataBase.Preorder.Select("IdentityNr='" + identityFilter + "' AND rotationtime<='01/01/1900 " + rangeEnd.ToString("HH:mm") + "' AND rotationtime>='01/01/1900 " + rangeStart.ToString("HH:mm") + "'");
                    }
                    else
                        preorderRows = GlobalVars.DataBase.Preorder.Select("IdentityNr='" + identityFilter + "'");

                    // With no matching rows, the tare and the cart stay as they are.
                    if (preorderRows.Length == 0)
                        return;

                    // Vorbestellungen setzen die Tara zurück.
                    GlobalVars.Billing.TareWeight = 0;
                    SetBillingButtonText(1013, Resources.tTare);
                    foreach (DataRow row in preorderRows)
                    {
                        // Each preorder row adds one unit of menu IDM, with BM as its text. The
                        // cart is rendered once, after all rows are added.
                        GlobalVars.Billing.AddMenue(Convert.ToInt32(row["IDM"]), 1, "ID_BuffetMenue", row["BM"].ToString());
                    }
                    RenderCart();
                    SetButtonsVisibleState();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.AddPreorder", true);
            }
        }
        #endregion

        #region Kiosk
        /// <summary>
        /// Kiosk-Startbildschirm: wartet auf eine Kundenkarte (Kiosk-Timer).
        /// </summary>
        private void StartKioskMode()
        {
            try
            {
                // Outside the kiosk layout this method does nothing.
                if (GlobalVars.Setting.IsKioskLayout)
                {
                    GlobalVars.Action();
                    ChangeScreen(MainScreens.Kiosk);
                    // Both kiosk timers may be missing, so they are only touched through
                    // null-conditional calls.
                    _timKioskLogin?.Start();
                    _timKioskBooking?.Stop();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.StartKioskMode", true);
            }
        }

        /// <summary>
        /// Startet den Einkauf am Kiosk, nach einer Kundenkarte oder vom Start-Button der Seite
        /// (den die Seite bei KioskCustomerOnly nicht zeigt).
        /// </summary>
        public void StartKioskShopping()
        {
            try
            {
                if (!GlobalVars.IsClosing)
                {
                    GlobalVars.Action();
                    _timKioskLogin?.Stop();
                    // The waiting-for-card timer is swapped for the booking timer, which drives
                    // the inactivity checks during shopping.
                    _timKioskBooking?.Start();
                    if (GlobalVars.Customer.Exists)
                    {
                        // When a customer is known, their contact code becomes the text of the
                        // customer button.
                        SetBillingButtonText((int)GlobalVars.ButtonActions.Kunden, GlobalVars.Customer.ContactCode);
                    }
                    ChangeScreen(MainScreens.Cart);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.StartKioskShopping", true);
            }
        }

        /// <summary>
        /// Nach KioskAutoCloseDelay Sekunden ohne Aktion wird ein leerer Einkauf verworfen; ein
        /// gefüllter erst nach Rückfrage, die nach KioskAutoCloseDelayNotEmpty mit OK endet.
        /// </summary>
        private void AutoClearKiosk()
        {
            try
            {
                if (GlobalVars.IsClosing || !GlobalVars.Setting.IsKioskLayout)
                    return;
                // With KioskAutoCloseDelay 60 and the last action at 10:00:00, the cart can be
                // discarded from just after 10:01:00.
                if (GlobalVars.LastAction.AddSeconds(GlobalVars.Setting.KioskAutoCloseDelay) >= DateTime.Now)
                    return;

                if (GlobalVars.Billing.CurrentCart.ItemCount == 0)
                {
                    DeleteBill();
                }
                else
                {
                    // The booking timer is paused while the question is open. Cancel counts as a
                    // new action and restarts it.
                    _timKioskBooking.Stop();
                    // If nobody answers, the dialog returns OK after KioskAutoCloseDelayNotEmpty
                    // and the cart is discarded.
                    if (Utils.ShowMessage(Resources.tKioskWarnOnClose, string.Empty, MessageBoxButtons.OKCancel, true, 0, GlobalVars.Setting.KioskAutoCloseDelayNotEmpty, DialogResult.OK) == DialogResult.OK)
                    {
                        DeleteBill();
                    }
                    else
                    {
                        GlobalVars.Action();
                        _timKioskBooking.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.AutoClearKiosk", true);
            }
        }
        #endregion

        #region Mobile
        /// <summary>
        /// Bucht die mobilen Bestellungen, Tischbestellungen und Tischbefehle aus der Queue, solange
        /// an dieser Kasse kein Verkauf offen ist. Push meldet neue Aufträge; ohne Push wird die
        /// Queue mindestens jede Minute geprüft.
        /// </summary>
        public async Task RunMobileQueueAsync(bool Push)
        {
            // The re-entry flag makes a call that overlaps a running one return at once. The
            // finally block clears the flag.
            if (mobileQueueTaskRunning)
                return;
            mobileQueueTaskRunning = true;
            try
            {
                if (mobileOrder == null)
                    mobileOrder = new MobileOrder();
                // Without a push, the queue is flagged at most once a minute. If LastExecute is
                // 10:00:00, a call at 10:00:30 sets nothing, while one at 10:01:01 does.
                if (Push || mobileOrder.LastExecute.AddMinutes(1) < DateTime.Now)
                {
                    mobileOrder.TaskExists = true;
                    mobileOrder.LastExecute = DateTime.Now;
                }
                // CheckMobileIsNotLocked is evaluated last, so the lock file is only taken when
                // all the other conditions already hold.
                if (GlobalVars.Setting.IsMobileHost && mobileOrder.TaskExists && GlobalVars.DataBase.SaleDataCount == 0 && CheckMobileIsNotLocked())
                {
                    // Mit Queue-Port setzt erst der nächste Push die Aufgabe wieder.
                    if (GlobalVars.Setting.MobileQueuePort > 0)
                    {
                        // Without a queue port, TaskExists stays true and every call that passes
                        // the other checks looks at the queue again.
                        mobileOrder.TaskExists = false;
                    }
                    if (Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetMobileQueueCount, DataBase.DatabaseType.LocaleDatabase)) > 0)
                    {
                        // The mobile timer is off while the queue is processed. The finally block
                        // re-enables it on every exit, whether or not it was on before.
                        if (_timMobile != null) _timMobile.Enabled = false;
                        // Mobile orders, table orders and then table commands are processed one
                        // after another, and the log is rendered once at the end.
                        await mobileOrder.AddToTable();
                        await mobileOrder.AddToTableFromTableOrder();
                        await mobileOrder.ExecuteTableCommands();
                        RenderMobileLog();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.RunMobileQueueAsync", true);
            }
            finally
            {
                if (_timMobile != null) _timMobile.Enabled = true;
                mobileQueueTaskRunning = false;
            }
        }

        /// <summary>
        /// Schreibt eine Zeile in das Protokoll des mobilen Servers und zeigt es an.
        /// </summary>
        public void AddMobileLog(string LogText)
        {
            try
            {
                // The MobileOrder is created lazily here, the same way RunMobileQueueAsync creates
                // it. RenderMobileLog relies on it being non-null.
                if (mobileOrder == null)
                    mobileOrder = new MobileOrder();
                mobileOrder.MobileLogItems.Add(new MobileLogItem
                {
                    Description = LogText,
                    User = GlobalVars.Setting.DatabaseUser
                });
                RenderMobileLog();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.AddMobileLog", true);
            }
        }

        private void RenderMobileLog()
        {
            // Neueste Einträge zuerst.
            var json = JsonConvert.SerializeObject(mobileOrder.MobileLogItems.AsEnumerable().Reverse().ToList(), _jsonSerializerSettings);
            RunJavaScriptOnWebView(this, new InteropEventArgs("renderMobileLog(" + json + ");"));
        }

        /// <summary>
        /// Die Sperrdatei bleibt exklusiv offen, solange der mobile Server läuft; ein zweiter
        /// mobiler Server auf demselben Rechner beendet sich.
        /// </summary>
        private bool CheckMobileIsNotLocked()
        {
            // Once opened, the stream stays in mobileLockFile, and later checks return true
            // without touching the disk.
            if (mobileLockFile != null)
                return true;
            try
            {
                string lockFileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\" + LOCK_FILE;
                if (!File.Exists(lockFileName))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV");
                    // The file is created and closed first so the following exclusive File.Open
                    // has something to open.
                    File.Create(lockFileName).Close();
                }
                // FileShare.None makes the same File.Open in a second process throw, which leads
                // to the catch below.
                mobileLockFile = File.Open(lockFileName, FileMode.Open, FileAccess.Read, FileShare.None);
                return true;
            }
            catch
            {
                // Any failure here, including a missing folder permission, is treated as a second
                // instance. Mobile hosting is switched off, a message is shown and shutdown is
                // started without being awaited.
                GlobalVars.Setting.IsMobileHost = false;
                Utils.ShowMessage("MOBILER SERVER KANN NICHT 2 x gestartet werden");
                _ = ExitPriviTixAsync(false);
                return false;
            }
        }
        #endregion
    }
}
