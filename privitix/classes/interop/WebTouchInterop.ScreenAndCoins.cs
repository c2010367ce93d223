/*
 * Drives the point-of-sale web page from C#. Many public methods build a JavaScript call and pass
 * it through the RunJavaScriptOnWebView event, and three timer handlers do background work:
 * clearing the customer display, polling the kiosk card reader and triggering zero bills. Data
 * transfer methods switch the page to the Messages screen, show a status text and then start a
 * WebTransfer call, some of them without waiting. Coin and note counts arrive from the page as
 * JSON; they are printed, booked to the cashbook, written as XML under the application data folder
 * and sent as bank transfer data. Files whose send fails stay in that folder for SendCashCoinData
 * to retry. The user settings dialog is filled from the price list and the local database, and
 * each selection list defaults to every entry when the user has none.
 */
using cardsandkeys;
using privitix.classes.entity;
using Privitix.Languages;
using drawer;
using epsondisplay;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Windows.Forms;
using touchme;
using static privitix.classes.DataBase;

namespace privitix.classes.interop
{
    public partial class WebTouchInterop
    {
        private void ClearDisplay_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Nothing is touched during shutdown or while a bill is running, so the display and
            // the zero bill logic never interfere with an open sale.
            if (GlobalVars.IsClosing || GlobalVars.Billing.RunningBill)
                return;
            if (!_billDisplay)
            {
                // The display is cleared only once the last output is more than three seconds old.
                // For example, with _lastDisplay at 10:00:00, ticks up to 10:00:03 leave it alone.
                if (_lastDisplay.AddSeconds(3) < DateTime.Now)
                {
                    try
                    {
                        Log.LogInfo("timClearDisplay_Elapsed", "WebTouchInterop");

                        // Any failure while clearing the Epson display or setting the card lines
                        // is swallowed, so one bad display write does not stop the later steps of
                        // this tick.
                        GlobalVars.Display.EpsonDisplay.ClearDisplay();
                        ucCustomerCard.Line1 = GlobalVars.Setting.Line1;
                        ucCustomerCard.Line2 = GlobalVars.Setting.Line2;
                    }
                    catch { }
                    // Set even when clearing failed, so later ticks skip the clear while the flag
                    // stays true.
                    _billDisplay = true;

                }
            }
            if (GlobalVars.Setting.PreventSleep)
                Utils.PreventSleep();
            // A zero bill is only considered when no sale data is pending and the interval setting
            // is positive; a value of 0 switches the feature off.
            if (GlobalVars.DataBase.SaleDataCount == 0
                && GlobalVars.Setting.FiskalTrustZeroBillIntervall > 0)
            {

                // The interval is in minutes. With an interval of 60 and the last bill at 10:00,
                // the first tick after 11:00 creates a zero bill.
                if (GlobalVars.Billing.LastBill.AddMinutes(GlobalVars.Setting.FiskalTrustZeroBillIntervall) < DateTime.Now)
                {
                    // ZeroBillRequired is set before CreateZeroBill runs, which is the order the
                    // zero bill creation receives.
                    GlobalVars.Billing.ZeroBillRequired = 64L;
                    GlobalVars.Billing.CreateZeroBill(Billing.ReceiptCase.Null);

                }
            }
        }

        private void KioskTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (GlobalVars.IsClosing || GlobalVars.Billing.RunningBill)
                return;
            try
            {
                if (!GlobalVars.IsClosing)
                {
                    // Polls the card reader on every tick, then compares the read identity number
                    // with the last one seen.
                    ucCustomerCard.ReadCard();
                    var identityNrString = ucCustomerCard.IDNR.ToString();
                    // An empty read or the same card as last time does nothing, so a card left on
                    // the reader starts the shopping flow only once.
                    if (identityNrString.Length > 0 && !_identityNr.Equals(identityNrString))
                    {

                        _identityNr = identityNrString;
                        GlobalVars.Customer.IdentityNr = _identityNr;
                        // Only a known customer stops the login timer and opens kiosk shopping.
                        // The credit is displayed for any new identity number, known or not.
                        if (GlobalVars.Customer.Exists)
                        {
                            _timKioskLogin.Enabled = false;
                            StartKioskShopping();
                        }
                        DisplayCustomerCredit();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.KioskTimer_Elapsed");
            }
        }
        /// <summary>
        /// Like the other timers, it waits while a bill runs or the program closes, then lets
        /// AutoClearKiosk decide whether the kiosk is reset.
        /// </summary>
        private void KioskBookingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (GlobalVars.IsClosing || GlobalVars.Billing.RunningBill)
                return;
            AutoClearKiosk();
        }
        private void timLock_Tick(object sender, EventArgs e)
        {
            if (!GlobalVars.IsClosing)
            {
                if (!GlobalVars.Billing.RunningBill)
                {
                }
            }
        }
        /// <summary>
        /// Switches the background timers on or off together. The login reader timer is only
        /// touched when cashier locking is enabled; otherwise its state is left as it was.
        /// </summary>
        private void SetAllTimerState(bool Running)
        {
            _timCED.Enabled = Running;
            _timTransfer.Enabled = Running;
            if (GlobalVars.Setting.lock_cashier)
                _timLoginRead.Enabled = Running;
        }

        /// <summary>
        /// Pushes the whole current cart to the page as JSON, using the shared serializer settings
        /// so the page gets the same shape every time.
        /// </summary>
        public void SetCurrentCart()
        {
            try
            {
                var json = JsonConvert.SerializeObject(GlobalVars.Billing.CurrentCart, _jsonSerializerSettings);
                // The sale info update runs on the thread pool and is not awaited, so the page
                // update below does not wait for it.
                Task.Run(() => GlobalVars.UpdateSaleInfoAsync());
                this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("setCurrentCart(" + json + ");"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.SetCurrentCart");
            }
        }
        /// <summary>
        /// JSON serialization turns the text into a quoted, escaped JavaScript string literal. Line
        /// breaks become &lt;br/&gt; first, so multi-line messages render in HTML.
        /// </summary>
        public void SetMessageLabelText(string Message, string CssClassName = null)
        {
            if (this.RunJavaScriptOnWebView == null)
                return;
            var json = JsonConvert.SerializeObject(Message.Replace("\n", "<br/>"));
            this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("setMessageText(" + json + ");"));
            // The CSS class is added after the text, in a second call, only when the caller passes
            // one.
            if (CssClassName != null)
            {
                var json2 = JsonConvert.SerializeObject(CssClassName);
                this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("addMessageClass(" + json2 + ");"));
            }
        }
        /// <summary>
        /// Shows the message dialog with the danger alert classes. A TimeOut of 0 is passed through
        /// unchanged to the page.
        /// </summary>
        public void OpenErrorMessageDialog(string Message, string Title, int TimeOut = 0)
        {
            OpenMessageDialog(Message, Title, "alert alert-danger", TimeOut);
        }
        /// <summary>
        /// Unlike the label methods, this places the texts inside single-quoted JavaScript
        /// literals. JavaScriptStringEncode escapes quotes and backslashes for that.
        /// </summary>
        public void OpenMessageDialog(string Message, string Title, string Classes, int TimeOut = 0)
        {
            // Newlines become <br/> before carriage returns are removed, so a Windows "\r\n" ends
            // up as a single <br/>.
            var quotedMessage = HttpUtility.JavaScriptStringEncode(Message.Replace("\n", "<br/>").Replace("\r", ""));
            var quotedTitle = HttpUtility.JavaScriptStringEncode(Title);
            // Classes and TimeOut are inserted as they are, so Classes must not contain a single
            // quote and TimeOut is a plain number.
            this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(
                $"OpenModalMessageDialog('{quotedTitle}', '{quotedMessage}','{Classes}',{TimeOut});"));
        }
        /// <summary>
        /// Unlike SetMessageLabelText, the text is appended and no newlines are converted to
        /// &lt;br/&gt;.
        /// </summary>
        public void AddMessageLabelText(string Message, string CssClassName = null)
        {
            if (this.RunJavaScriptOnWebView == null)
                return;
            var json = JsonConvert.SerializeObject(Message);
            this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("addMessageText(" + json + ");"));
            if (CssClassName != null)
            {
                var json2 = JsonConvert.SerializeObject(CssClassName);
                this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("addMessageClass(" + json2 + ");"));
            }
        }
        public void SetMessageCardReaderDisplayText(string Message)
        {
            if (GlobalVars.IsClosing)
                return;
            if (this.RunJavaScriptOnWebView == null)
                return;
            // The tip line is only prefixed to a non-empty message when a positive tip exists and
            // the tip screen setting is on. With a tip of 1234.5 the text starts with the tip
            // label, then "1,234.50" under a culture with comma grouping and a dot decimal, then a
            // horizontal rule.
            if (!string.IsNullOrEmpty(Message) && GlobalVars.Billing.Tip > 0.0m && GlobalVars.Setting.ShowCustomerTipScreen)
            {
                Message =
                    Privitix.Languages.Resources.tTip + ": " + GlobalVars.Billing.Tip.ToString("#,##0.00")
                    + "<hr/>" + Message;
            }
            var json = JsonConvert.SerializeObject(Message);
            this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("setCardReaderDisplayText(" + json + ");"));
        }
        public void AddMessageCardReaderDisplayText(string Message)
        {
            if (GlobalVars.IsClosing)
                return;
            if (this.RunJavaScriptOnWebView == null)
                return;
            var json = JsonConvert.SerializeObject(Message);
            this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("addCardReaderDisplayText(" + json + ");"));
        }
        /// <summary>
        /// After hiding the message screen, a locked cashier setup with nobody logged in is logged
        /// out, so the page returns to the login state.
        /// </summary>
        public void HideMessageScreen()
        {
            if (!GlobalVars.IsClosing)
            {
                this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("hideMessageScreen();"));
                if (GlobalVars.Setting.lock_cashier && GlobalVars.CurrentUser == null)
                {
                    LogOut();
                }
            }
        }
        public void ShowMessageScreen()
        {
            this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("showMessageScreen();"));
        }
        /// <summary>
        /// The billing button helpers all target the billingButtonContainer element on the page.
        /// </summary>
        public void SetBillingButtonText(int ButtonId, string Text)
        {
            SetButtonText("billingButtonContainer", ButtonId, Text);
        }
        public void SetBillingButtonVisibility(int ButtonId, bool Visible)
        {
            SetButtonVisibility("billingButtonContainer", ButtonId, Visible);
        }

        public void SetBillingButtonBackColor(int ButtonId, string HtmlColor)
        {
            SetButtonBackColor("billingButtonContainer", ButtonId, HtmlColor);
        }

        /// <summary>
        /// The button selector is built in JavaScript from the container's own id. For a container
        /// whose id is "billing" and ButtonId 3, the page looks up "#billing_3".
        /// </summary>
        public void SetButtonText(string ButtonContainer, int ButtonId, string Text)
        {
            var js = "setButtonText($" + ButtonContainer + ",'#' + $" + ButtonContainer + ".attr('id') + '_' + '" + ButtonId.ToString() + "', '" + HttpUtility.JavaScriptStringEncode(Text) + "');";
            this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(js));
        }

        public void SetButtonVisibility(string ButtonContainer, int ButtonId, bool Visible)
        {
            // bool.ToString gives "True" or "False"; lowering it yields the JavaScript literals
            // true and false.
            var js = "setButtonVisibility($" + ButtonContainer + ",'#' + $" + ButtonContainer + ".attr('id') + '_' + '" + ButtonId.ToString() + "', " + Visible.ToString().ToLower() + ");";
            this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(js));
        }
        public void SetButtonBackColor(string ButtonContainer, int ButtonId, string HtmlColor)
        {
            // HtmlColor is inserted without quotes, so the caller must pass a JavaScript
            // expression such as a quoted colour string.
            var js = "setButtonBackColor($" + ButtonContainer + ",'#' + $" + ButtonContainer + ".attr('id') + '_' + '" + ButtonId.ToString() + "', " + HtmlColor + ");";
            this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(js));
        }
        /// <summary>
        /// The screen is sent as the enum's integer value. Without setPrevious the page gets the
        /// one-argument call; with it, a second argument of true or false.
        /// </summary>
        public void ChangeScreen(MainScreens MainScreen, bool? setPrevious = null)
        {
            if (this.RunJavaScriptOnWebView != null)
            {
                if (!setPrevious.HasValue)
                {
                    this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(
                        $"changeScreen({(int)MainScreen});"));
                }
                else
                {
                    this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(
                        $"changeScreen({(int)MainScreen},{setPrevious.ToString().ToLower()});"));
                }
            }
        }
        public void ChangeToDefaultScreen()
        {
            // globalSettings.defaultScreen is resolved inside the page, not in C#. The open table
            // button captions are refreshed afterwards.
            this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(
                $"changeScreen(globalSettings.defaultScreen);"));
            SetOpenTableButtonsCaption();
        }
        /// <summary>
        /// A timeOut of 0 switches back at once. Any other value is a delay in milliseconds for
        /// window.setTimeout; for example, 2000 waits two seconds.
        /// </summary>
        public void ChangeToPreviousScreen(int timeOut = 0)
        {
            if (timeOut == 0)
            {
                this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(
                    $"changeScreen(previousScreen);"));
            }
            else
            {
                this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(
                    $"window.setTimeout('changeScreen(previousScreen);',{timeOut});"));
            }
        }
        public void SetPax(int Pax)
        {
            GlobalVars.Billing.Pax = Pax;
        }

        public void DisplayErrorMessage(string ErrorMessage)
        {
            GlobalVars.Billing.ThrowBillingError(ErrorMessage);
        }
        /// <summary>
        /// Reloading data is refused while the cart holds items, because a reload would run under a
        /// non-empty sale.
        /// </summary>
        public void GetData(bool All)
        {
            try
            {
                if (GlobalVars.Billing.CurrentCart.Items.Count > 0)
                {
                    GlobalVars.Billing.ThrowBillingError(Privitix.Languages.Resources.Error_CartNotEmpty);
                    return;
                }
                this.ChangeScreen(MainScreens.Messages);
                SetMessageLabelText(Privitix.Languages.Resources.Msg_LoadingData);
                // The load is started without awaiting, so GetData returns while the page still
                // shows the loading message. Errors inside the load are logged by GetDataAsync
                // itself.
                GetDataAsync(All);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.GetData");
            }
        }
        public async Task GetDataAsync(bool All)
        {
            try
            {
                // DataLoaded stays false for the whole load. If the transfer throws, it remains
                // false and SetDataReloaded is not called.
                GlobalVars.DataLoaded = false;
                GlobalVars.SetInactive();
                await GlobalVars.WebTransfer.GetDataAsync(All);
                GlobalVars.DataLoaded = true;
                GlobalVars.Billing.SetDataReloaded();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.GetDataAsync");
            }
        }
        public void SendData()
        {
            try
            {
                // Sending is allowed only from TransferStartTime up to but not including
                // TransferEndTime. With 06:00 and 22:00, a request at exactly 22:00 is refused.
                if (GlobalVars.Setting.TransferStartTime > DateTime.Now || GlobalVars.Setting.TransferEndTime <= DateTime.Now)
                {
                    GlobalVars.Billing.ThrowBillingError(Privitix.Languages.Resources.Error_TransferNotAllowedCurrently);
                    return;
                }
                this.ChangeScreen(MainScreens.Messages);
                SetMessageLabelText(Privitix.Languages.Resources.Msg_SendingData);
                // The page goes back to the previous screen right after the message, or to the
                // Mobile screen on a mobile host. The send itself runs in the background and is
                // not awaited.
                ChangeToPreviousScreen();
                if (GlobalVars.Setting.IsMobileHost)
                    ChangeScreen(MainScreens.Mobile);
                GlobalVars.SetInactive();
                GlobalVars.WebTransfer.SendDataAsync();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.SendData");
            }
        }
        /// <summary>
        /// Imports settings and print settings, marks the data as loaded and then calls
        /// ExitPriviTixAsync(true) without awaiting it.
        /// </summary>
        public void GetPosSettings()
        {
            try
            {
                this.ChangeScreen(MainScreens.Messages);
                SetMessageLabelText(Privitix.Languages.Resources.Msg_LoadingSettings);
                GlobalVars.SetInactive();
                GlobalVars.DataBase.ImportSettings();
                GlobalVars.WebTransfer.GetPrintSettings(0);
                GlobalVars.DataLoaded = true;
                GlobalVars.Billing.SetDataReloaded();
                ExitPriviTixAsync(true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.GetPosSettings");
            }
        }
        public void GetDBCredits()
        {
            try
            {
                this.ChangeScreen(MainScreens.Messages);
                SetMessageLabelText(Privitix.Languages.Resources.Msg_LoadingData);
                // The cash amount is fetched before the page returns to the previous screen.
                GlobalVars.WebTransfer.GetCashAmount();
                ChangeToPreviousScreen();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.GetDBCredits");
            }
        }

        /// <summary>
        /// Assigns grid cell numbers to price list buttons in a grid of containerColumns per row,
        /// numbering cells row by row from 0. Each item keeps its own Position as a lower bound,
        /// and spanning buttons reserve every cell they cover in _positionsUsed.
        /// </summary>
        private void SetItemPositions(List<PriceListItem> buttonList, int containerColumns, int containerRows)
        {
            _positionsUsed = new List<int>();
            _containerColumns = containerColumns;
            _containerRows = containerRows;
            int currentPosition = 0;
            foreach (PriceListItem item in buttonList)
            {
                // default : one button = height 1 and 1 button = width 1
                int width = 1;
                int height = 1;
                int addedPos = 0;
                // A stored position only moves the search forward, never back. An item at position
                // 2 after the cursor reached 5 is placed from 5 onward.
                if (currentPosition < (item.Position ?? 0))
                    currentPosition = item.Position ?? 0;
                // if button has height or width bigger than 1
                width = item.Columns;
                height = item.Rows;
                // find the next free position based on the width + height
                currentPosition = GetNextFreePos(currentPosition, width, height);
                item.Position = currentPosition;
                _positionsUsed.Add(currentPosition);
                addedPos = currentPosition;
                // add all used positions to a list. 
                if (width > 1 || height > 1)
                {
                    // For a 2 by 2 button at cell 6 in a six-column grid, this marks 6 and 7, then
                    // skips 6 - 2 = 4 to reach 12 and marks 12 and 13. The start cell appears
                    // twice in the list, which Contains tolerates.
                    for (int i = 1; i <= height; i++)
                    {
                        for (int j = 1; j <= width; j++)
                        {
                            _positionsUsed.Add(addedPos);
                            addedPos++;
                        }
                        // add remaining increment from container columns to go to the next line.
                        addedPos += _containerColumns - width;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first cell at or after CurrentPosition where a Columns by Rows block fits
        /// without touching used cells. _containerColumns must be non-zero or the modulo throws.
        /// </summary>
        private int GetNextFreePos(int CurrentPosition, int Columns, int Rows)
        {
            // A block that would run past the row end starts on the next row. With 6 columns, a
            // 3-wide button at cell 4 gives 4 + 3 = 7 > 6, so it moves to 4 + 6 - 4 = 6.
            if (CurrentPosition % _containerColumns + Columns > _containerColumns)
            {
                CurrentPosition += _containerColumns - (CurrentPosition % _containerColumns);
            }
            for (var i = 0; i < Rows; i++)
            {
                for (var j = 0; j < Columns; j++)
                {
                    // On any occupied covered cell, the search restarts one cell further on. The
                    // recursion returns the next fitting start, which the remaining loop checks
                    // continue from.
                    if (_positionsUsed.Contains(CurrentPosition + j + i * _containerColumns))
                    {
                        CurrentPosition = GetNextFreePos(CurrentPosition + 1, Columns, Rows);
                    }
                }

            }
            return CurrentPosition;
        }
        /// <summary>
        /// Pending coin files are retried first, then a fresh CoinsNotes data set is sent to the
        /// page to open the counting screen.
        /// </summary>
        public void LoadCoinsNotes()
        {
            SendCashCoinData();
            CoinsNotes cn = new CoinsNotes();
            var json = JsonConvert.SerializeObject(cn.CoinsNotesData, _jsonSerializerSettings);
            this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("openCoinsNotes(" + json + ");"));
        }
        public void PrintCoinsNotes(String ews, String _dataJson)
        {
            try
            {
                // The page's JSON list is loaded into a new CoinsNotes table through SetAmount. A
                // malformed JSON string throws and is logged below.
                List<CoinNote> coins = JsonConvert.DeserializeObject<List<CoinNote>>(_dataJson, _jsonSerializerSettings);
                CoinsNotes cn = new CoinsNotes();
                cn.AddCols();
                foreach (CoinNote cn1 in coins)
                    cn.SetAmount(cn1);
                Printing p = new Printing();
                p.AddStringToKnow("EWS", ews);
                // The QR code is built from today's date, the EWS text and the full table, before
                // the printed copy is filtered.
                p.AddStringToKnow("QR", cn.GSAQR(DateTime.Today, ews, cn.GetDataTable()));
                // The filter works on a copy, so the table used for the QR code keeps all rows.
                var dt = cn.GetDataTable().Copy();
                // Rows are deleted from the end backwards so deleting does not shift the rows
                // still to be visited. AcceptChanges then drops the rows marked as deleted.
                for (int i = dt.Rows.Count - 1; i >= 0; i--)
                {
                    var row = dt.Rows[i];
                    // Only rows flagged for bank transfer are printed. A DBNull flag makes
                    // Convert.ToBoolean throw, which ends the print through the catch.
                    if (!Convert.ToBoolean(row["BankTransfer"]))
                        row.Delete();
                }
                dt.AcceptChanges();
                p.DetailData = dt;
                p.PrintCoins(GlobalVars.Setting.PrinterName);
                p = null;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.PrintCoinsNotes");
            }
        }
        /// <summary>
        /// Prints every denomination row, with no QR code and no bank transfer filter.
        /// </summary>
        public void PrintAllCoinsNotes(String ews, String _dataJson)
        {
            try
            {
                List<CoinNote> coins = JsonConvert.DeserializeObject<List<CoinNote>>(_dataJson, _jsonSerializerSettings);
                CoinsNotes cn = new CoinsNotes();
                cn.AddCols();
                foreach (CoinNote cn1 in coins)
                    cn.SetAmount(cn1);

                Printing p = new Printing();
                p.AddStringToKnow("EWS", ews);
                p.DetailData = cn.GetDataTable();
                p.PrintCoins(GlobalVars.Setting.PrinterName);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.PrintAllCoinsNotes");
            }
        }
        /// <summary>
        /// Prints the bank transfer slip, books the total as a negative cashbook entry, writes the
        /// counts to an XML file and sends it. Only an exception returns false; a failed send still
        /// returns true and leaves the file for a later retry.
        /// </summary>
        public bool SaveCashCoinData(String ews, String _dataJson)
        {
            try
            {
                PrintCoinsNotes(ews, _dataJson);
                List<CoinNote> coins = JsonConvert.DeserializeObject<List<CoinNote>>(_dataJson, _jsonSerializerSettings);
                Decimal amount = 0;
                CoinsNotes cn = new CoinsNotes();
                cn.AddCols();
                foreach (CoinNote cn1 in coins)
                {
                    cn.SetAmount(cn1);
                    // Value is in the currency unit, as in the config file and the QR code: 3
                    // pieces at Value 2 add 6.00 to the total.
                    amount += cn1.Amount * cn1.Value;
                }
                // The amount is negated, so the bank transfer appears as money leaving the cash. A
                // total of 6.00 is booked as -6.00.
                SaveCashbook(0, DateTime.Today.ToString("yyyy-MM-dd"), "Banktransfer EWS: " + ews, (double)(-amount), 0);
                Cashbook dummy = new Cashbook()
                {
                    StartDate = DateTime.Today,
                    EndDate = DateTime.Today,
                };
                // Reads today's cashbook and takes the highest record number as the id in the file
                // name, so the file is tied to the entry just saved.
                dummy.GetData();
                var id = dummy.GetMaxRecordNr();
                String dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\KASSA\coinsnotes\";
                String dirTransfered = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\KASSA\coinsnotes\backup\";
                // The file name is built by replacing the date, time, id and EWS tokens in
                // FILE_NAME. SendCashCoinData later reads these fields back by splitting the name
                // on '~'.
                String file = FILE_NAME.Replace("yyyyMMdd", DateTime.Now.ToString("yyyyMMdd")).Replace("HHmm", DateTime.Now.ToString("HHmm")).Replace("id", id.ToString()).Replace("EWS", ews);
                file = Utils.VaildFileName(file);
                System.IO.Directory.CreateDirectory(dir);
                System.IO.Directory.CreateDirectory(dirTransfered);
                var dt = cn.GetDataTable().Copy();
                for (int i = dt.Rows.Count - 1; i >= 0; i--)
                {
                    var row = dt.Rows[i];
                    if (Convert.IsDBNull(row["Amount"]) || Convert.ToDecimal(row["Amount"]) == 0)
                        row.Delete();
                }
                dt.AcceptChanges();
                // The file is written in the main coins folder first and moves to backup only
                // after a successful send.
                cn.GetDataTable().WriteXml(dir + file);

                System.IO.StreamReader sr1 = new System.IO.StreamReader(dir + file);
                String data = sr1.ReadToEnd();
                sr1.Close();
                sr1.Dispose();
                GlobalVars.WebTransfer.SendCashBookData();
                if (GlobalVars.WebTransfer.SendBankTransferData(id, ews, data, GlobalVars.Setting.DatabaseUser, DateTime.Now))
                {

                    // File.Move throws if the backup already holds a file of that name; the catch
                    // then logs it and returns false.
                    System.IO.File.Move(dir + file, dirTransfered + file);
                }
                // Retries every file still in the main folder, including this one if its send just
                // failed.
                SendCashCoinData();
                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.SaveData()");
                return false;
            }
        }
        /// <summary>
        /// Resends every file left in the coins folder. The name is read as id, date, time and EWS
        /// at split positions 0 to 3, and each sent file moves to backup.
        /// </summary>
        private void SendCashCoinData()
        {
            try
            {
                String dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\KASSA\coinsnotes\";
                String dirTransfered = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\KASSA\coinsnotes\backup\";
                System.IO.Directory.CreateDirectory(dir);
                System.IO.Directory.CreateDirectory(dirTransfered);
                System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(dir);
                foreach (System.IO.FileInfo fi in d.GetFiles())
                {
                    System.IO.StreamReader sr1 = new System.IO.StreamReader(fi.FullName);
                    var data = sr1.ReadToEnd();
                    sr1.Close();
                    sr1.Dispose();
                    String[] parts = fi.Name.Split('~');
                    // A name that is not in this '~' form throws here. The outer catch then ends
                    // the loop, so the remaining files wait for the next call.
                    var id = Convert.ToInt32(parts[0]);
                    var ews = parts[3];
                    var datetimestr = parts[1] + parts[2];
                    DateTime datetimeDate = DateTime.Now;
                    DateTime.TryParseExact(datetimestr, "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out datetimeDate);
                    if (GlobalVars.WebTransfer.SendBankTransferData(id, ews, data, GlobalVars.Setting.DatabaseUser, datetimeDate))
                    {
                        System.IO.File.Move(fi.FullName, dirTransfered + fi.Name);
                    }

                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.SendCashCoinData");
            }
        }

        public void LoadCashTransfer()
        {
        }
        /// <summary>
        /// Sets the user sales flag before closing any open modal and opening the totals view on
        /// the page.
        /// </summary>
        public void LoadMySales()
        {
            try
            {
                Log.LogInfo("LoadMySales", "Utils");
                _showUserSales = true;
                this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(
                    $"CloseModalDialog();"));
                this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(
                    $"openMyTotals();"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.LoadMySales");
            }
        }
        public void LoadBookingHistory()
        {
            Log.LogInfo("LoadBookingHistory", "Utils");
        }
        public void GetPreorder(bool bCheckTime)
        {
            Log.LogInfo("GetPreorder", "Utils");
            GlobalVars.WebTransfer.GetPreorder(bCheckTime);
        }

        /// <summary>
        /// Copies the user's current POS, area, printer and default printer selections into fields,
        /// opens the settings dialog and then renders the three selection button groups.
        /// </summary>
        public void LoadUserSettings()
        {
            Log.LogInfo("LoadUserSettings", "WebTouchInterop");
            try
            {
                _currentPOS = UserSettings.PointOfSales;
                _currentAreas = UserSettings.Areas;
                _currentPrinters = UserSettings.ProductionPrinters;
                _currentDefaultPrinter = UserSettings.DefaultPrinter;
                this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(
                    $"openUserSetting();"));

                LoadPrintersPermitted();
                LoadPosPermitted();
                LoadAreasPermitted();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.LoadUserSettings");
            }
        }

        private void LoadPrintersPermitted()
        {
            try
            {
                // Collects distinct printer names across all price list items, upper-cased, so
                // "bar;Kitchen" and "BAR" give BAR and KITCHEN. A trailing ';' adds an empty name.
                _posPrinters.Clear();
                foreach (var item in GlobalVars.DataBase.CurrentPriceList.ItemList)
                {
                    if (!string.IsNullOrEmpty(item.Printers))
                    {
                        foreach (var printer in item.Printers.Split(';'))
                        {
                            if (!_posPrinters.Contains(printer.ToUpper()))
                                _posPrinters.Add(printer.ToUpper());
                        }
                    }
                }
                _posPrinters = _posPrinters.OrderBy(q => q).ToList();
                // A user with no production printers selected gets every printer found in the
                // price list.
                if (UserSettings.ProductionPrinters.Count == 0)
                    UserSettings.ProductionPrinters = _posPrinters;
                DrawPrinterButtons(_posPrinters);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.LoadPrintersPermitted");
            }
        }

        /// <summary>
        /// Button ids are the printers' positions in the sorted list, starting at 0. The click
        /// handler receives that index, not the name.
        /// </summary>
        private void DrawPrinterButtons(List<string> posPrinters)
        {
            try
            {
                var buttons = new List<TouchButton>();
                int buttonIdCounter = 0;
                foreach (var printer in posPrinters)
                {
                    TouchButton button = new TouchButton();
                    button.ID = buttonIdCounter;
                    button.Description = printer;
                    button.Tag = printer;
                    button.Rows = 1;
                    button.Columns = 1;
                    // Membership is checked case-sensitively against upper-cased names, so a saved
                    // selection only turns green when it is stored in upper case.
                    if (UserSettings.ProductionPrinters.Contains(printer))
                    {
                        button.BackColor = "#00aa00";
                        button.LeaveColor = "#00aa00";
                    }
                    else
                    {
                        button.BackColor = "#aa0000";
                        button.LeaveColor = "#aa0000";
                    }
                    buttons.Add(button);
                    buttonIdCounter++;
                }
                // Rows of 0 and 6 columns describe the container layout passed to the page, and
                // the page fills {id} in the OnClick template with each button's ID.
                var json = JsonConvert.SerializeObject(new TouchButtonContainer()
                {
                    Id = "userSettingProductionPrinters",
                    Rows = 0,
                    Columns = 6,
                    Triangle = GlobalVars.Setting.ButtonTriangle,
                    Gap = GlobalVars.Setting.ButtonGap,
                    OnClick = "userSettingProductionPrintersClicked({id});",
                    BackColor = GlobalVars.Setting.HTMLBackColor,
                    Buttons = buttons
                }, _jsonSerializerSettings);
                this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(
                    "renderTouchButtonContainer(" + json + ");"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.DrawPrinterButtons");
            }
        }


        private void LoadPosPermitted()
        {
            try
            {
                _pointOfSales.Clear();
                // Every point of sale row from the local database becomes a PointOfSale. An empty
                // user selection defaults to all of their ids.
                foreach (DataRow posListRow in GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.PosList, DatabaseType.LocaleDatabase).Rows)
                {
                    _pointOfSales.Add(new PointOfSale(posListRow));
                }
                if (UserSettings.PointOfSales.Count == 0)
                    UserSettings.PointOfSales = _pointOfSales.Select(x => x.Id).ToList();
                DrawPOSButtons(_pointOfSales);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.LoadPosPermitted");
            }
        }

        /// <summary>
        /// Orders areas by their index in the user's saved sort list, with unlisted areas last by
        /// Id. With a sort list of [5, 2] and areas 2, 3, 5, 7, the order is 5, 2, 3, 7.
        /// </summary>
        private void LoadAreasPermitted()
        {
            try
            {
                _areas.Clear();
                var areaData = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.SelectableAreas(GlobalVars.Setting.UseAreas), DatabaseType.LocaleDatabase);
                var areaSortList = UserSettings.AreaSortList;
                foreach (DataRow areaRow in areaData.Rows)
                {
                    var area = new Area(areaRow);
                    if (areaSortList.IndexOf(area.Id) >= 0)
                    {
                        area.SortCode = areaSortList.IndexOf(area.Id);
                    }
                    else
                    {
                        // int.MaxValue puts every unlisted area after all listed ones. ThenBy(Id)
                        // orders them among themselves.
                        area.SortCode = int.MaxValue;
                    }
                    _areas.Add(area);
                }
                _areas = _areas.OrderBy(q => q.SortCode).ThenBy(q => q.Id).ToList();
                // A user with no area selection gets every selectable area, using the sorted
                // order.
                if (UserSettings.Areas.Count == 0)
                    UserSettings.Areas = _areas.Select(x => x.Id).ToList();
                DrawAreaButtons(_areas);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.LoadAreasPermitted");
            }
        }

        /// <summary>
        /// Unlike the printer buttons, each button's ID is the point of sale's own Id, so the click
        /// handler receives that Id directly.
        /// </summary>
        private void DrawPOSButtons(List<PointOfSale> pointOfSales)
        {
            try
            {
                var buttons = new List<TouchButton>();
                foreach (var pos in pointOfSales)
                {
                    TouchButton button = new TouchButton();
                    button.ID = pos.Id;
                    button.Description = pos.Description;
                    button.Tag = pos.Description;
                    button.Rows = 1;
                    button.Columns = 1;
                    if (UserSettings.PointOfSales.Contains(pos.Id))
                    {
                        button.BackColor = "#00aa00";
                        button.LeaveColor = "#00aa00";
                    }
                    else
                    {
                        button.BackColor = "#aa0000";
                        button.LeaveColor = "#aa0000";
                    }
                    buttons.Add(button);
                }
                var json = JsonConvert.SerializeObject(new TouchButtonContainer()
                {
                    Id = "userSettingPos",
                    Rows = 0,
                    Columns = 6,
                    Triangle = GlobalVars.Setting.ButtonTriangle,
                    Gap = GlobalVars.Setting.ButtonGap,
                    OnClick = "userSettingPosClicked({id});",
                    BackColor = GlobalVars.Setting.HTMLBackColor,
                    Buttons = buttons
                }, _jsonSerializerSettings);
                this.RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(
                    "renderTouchButtonContainer(" + json + ");"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.DrawPOSButtons");
            }
        }
    }
}
