/*
 * Lets the touch cash desk pick, show and clear the current customer, and keeps the billing
 * buttons in the web page in line with the bill's state. All methods share state held in
 * GlobalVars (Billing, Customer, Setting, DataBase) and in instance fields of this partial class,
 * and they drive the page by raising RunJavaScriptOnWebView (DeleteBill uses InteropFinished) with
 * script text. The usual path is: a customer is found by card, ID, number or list click;
 * GlobalVars.Customer is loaded; Exists is checked; and SetCustomer fills the card display and
 * billing. CreateRebateButtons and SetButtonsVisibleState then refresh the page. DeleteBill resets
 * the per-bill fields and the global bill. FilterCustomer keeps its narrowed contact list between
 * calls, so typing more letters only searches the previous result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using cardsandkeys;
using privitix.classes.entity;
using privitix.classes;
using privitix;
using touchme;
using Printing = privitix.classes.Printing;
using Newtonsoft.Json;
using Privitix.Languages;
using System.Data;
using System.Net.Http;
using drawer;
using System.Security.Cryptography;
using System.Xml.Serialization;
using privitix.classes.webtouchinterop;

namespace privitix.classes.interop
{
    public partial class WebTouchInterop
    {
        #region public methods
        /// <summary>
        /// Druckt eine Nachricht oder hängt sie an den aktuellen Bon an
        /// </summary>
        public void PrintMessage(String PrinterName, String Message)
        {
            Printing Printmessage;
            try
            {
                // A null Message throws here and ends in the catch below, so it is logged rather
                // than shown as the empty-message dialog.
                if (Message.Length > 0)
                {
                    // While the cart holds items, the text is only stored on Billing.Message and
                    // nothing is printed now; with an empty cart it is printed on its own.
                    if (GlobalVars.Billing.CurrentCart.Items.Count() > 0)
                    {
                        GlobalVars.Billing.Message = Message;
                    }
                    else
                    {
                        Printmessage = new Printing();
                        // The print runs on a thread-pool task that is not awaited, so this method
                        // returns before printing ends, and exceptions inside PrintMessageAsync do
                        // not reach the catch below.
                        Task.Run(() => Printmessage.PrintMessageAsync(Message, PrinterName));
                    }
                }
                else
                {
                    Utils.ShowMessage("Nachricht darf nicht leer sein", "", MessageBoxButtons.OK, true, 0);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.SetRequestInfo", true);
            }
        }

        #endregion

        #region private methods
        

        /// <summary>
        /// Resets the customer in GlobalVars, on the customer button, on the card display and in
        /// the page. It does not change the screen; callers such as GetCustomer(int) switch screens
        /// afterwards.
        /// </summary>
        private void ClearCustomer()
        {
            Log.LogInfo("ClearCustomer", "WebTouchInteropCashDesk");
            GlobalVars.Customer.Clear();
            SetBillingButtonBackColor(WebTouchDataClass.WebTouchButtons.CustomerButton.ToInt(), GlobalVars.Setting.HTMLButtonBackColor);
            // With anonymous payment the bill falls back to the amount the card reader holds, and
            // the before-paying snapshot is set to the same value, so both start equal.
            if(GlobalVars.Setting.anonymous_payment)
            {
                GlobalVars.Billing.AvailableAmountOnCard = ucCustomerCard.Amount;
                GlobalVars.Billing.AvailableAmountOnCardBeforePaying = GlobalVars.Billing.AvailableAmountOnCard;
            }
            SetBillingButtonText(WebTouchDataClass.WebTouchButtons.CustomerButton.ToInt(),
                GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.Kunden));
            // Only Line1 is reset; Line2 keeps whatever balance text it last showed.
            ucCustomerCard.Line1 = "kein Kunde";
            RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("clearCustomer();"));
        }

        /// <summary>
        /// Löscht die Tischinforamtionen
        /// </summary>
        private void ClearTable()
        {
            Log.LogInfo("ClearTable", "WebTouchInteropCashDesk");
            // Only the page's table info is cleared; GlobalVars.Billing.TableId and ChairNr are
            // left as they are.
            RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("clearTable();"));
        }
        /// <summary>
        /// Ordert den aktuellen Korb für den gewählten Tisch/Stuhl
        /// </summary>
        private async Task SelectTableAsync()
        {
            // Booking needs both items in the cart and a chosen table. Without either, the else
            // branch just opens the table screen so a table can be picked.
            if (GlobalVars.Billing.CurrentCart.ItemCount > 0 && GlobalVars.Billing.TableId != 0)
            {
                ShowMessageScreen();
                SetMessageLabelText(Resources.Msg_TableBookStarted);
                // Passing false here, unlike the true in SelectCustomerAsync and CustomerClicked,
                // books to the table. The bill is only reset when the booking succeeds and also
                // left the cart empty. Otherwise the message screen stays up and nothing else
                // happens.
                if (await GlobalVars.Billing.TableBookAsync(false) && GlobalVars.Billing.CurrentCart.ItemCount == 0)
                {
                    DeleteBill();
                    // The cart was just found empty, so the recursive call fails the ItemCount
                    // check at the top and lands in the else branch, which shows the table screen.
                    if (GlobalVars.Setting.TableFirst)
                        await SelectTableAsync();
                    else
                        ChangeToDefaultScreen();
                }
            }
            else
            {
                // MainScreens values are passed to the page as plain integers through
                // changeScreen.
                RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(string.Format("changeScreen({0});", (int)MainScreens.Table)));
                SetButtonsVisibleState();
            }
        }

        /// <summary>
        /// Rebuilds visibility, captions and colours of the billing buttons from the current bill,
        /// customer and settings. Later blocks override earlier ones for the same button, so order
        /// matters: PrintOpenOrder shown above is hidden again for a non-sale category, and
        /// CardButton shown at the card check is hidden again whenever SaleDataCount &gt; 0.
        /// </summary>
        public void SetButtonsVisibleState()
        {
            try
            {
                Log.LogInfo("SetButtonsVisibleState", "WebTouchInterop");
                // Self-service shows invoice and open-order buttons only for a fresh bill: a
                // request number is set, no running bill, final total 0 and at least one cart
                // item.
                if (GlobalVars.Setting.SelfService & !String.IsNullOrEmpty(GlobalVars.Billing.RequestNumber) && !GlobalVars.Billing.RunningBill && GlobalVars.Billing.FinalTotal == 0 && GlobalVars.Billing.CurrentCart.ItemCount > 0)
                {
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.InvoiceButton.ToInt(), true);
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.PrintOpenOrder.ToInt(), true);
                }
                else if (!GlobalVars.Setting.SelfService && !GlobalVars.Billing.RunningBill && GlobalVars.Billing.FinalTotal == 0 && GlobalVars.DataBase.SaleDataCount > 0 && !GlobalVars.Billing.Loss)
                {
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.InvoiceButton.ToInt(), true);
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.PrintOpenOrder.ToInt(), true);
                }
                else if (!GlobalVars.Setting.SelfService && !GlobalVars.Billing.RunningBill && GlobalVars.DataBase.SaleDataCount > 0)
                {
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.InvoiceButton.ToInt(), true);
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.PrintOpenOrder.ToInt(), true);
                }
                else
                {
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.InvoiceButton.ToInt(), false);
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.PrintOpenOrder.ToInt(), false);
                }

                // Open orders are printable only in the Verkauf category, whatever the branches
                // above decided.
                if (GlobalVars.Billing.CurrentSoldCategory != Billing.SoldCategory.Verkauf)
                {
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.PrintOpenOrder.ToInt(), false);
                }

                // Card and gift-card booking need CardBook and a customer or anonymous payment.
                // The three reader types named here are excluded, compared in lower case, so "NFC"
                // counts the same as "nfc".
                if (GlobalVars.Setting.CardType.ToLower() != "quick" && GlobalVars.Setting.CardType.ToLower() != "quickinformacr" && GlobalVars.Setting.CardType.ToLower() != "nfc" && GlobalVars.Setting.CardBook && (GlobalVars.Customer.Exists || GlobalVars.Setting.anonymous_payment))
                {
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.CardButton.ToInt(), true);
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.GiftCardButton.ToInt(), true);
                }
                else
                {
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.CardButton.ToInt(), false);
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.GiftCardButton.ToInt(), false);
                }

                // Once sale data exists, splitting, discounts and card payments are hidden. With
                // none, the discount button is also reset to its default colour and "Weiteres"
                // caption, and the open-table captions are refreshed.
                if (GlobalVars.DataBase.SaleDataCount > 0)
                {
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.SplitSaleButton.ToInt(), false);
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.DiscountButton.ToInt(), false);
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.CardButton.ToInt(), false);
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.GiftCardButton.ToInt(), false);
                }
                else
                {
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.SplitSaleButton.ToInt(), true);
                    SetOpenTableButtonsCaption();
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.DiscountButton.ToInt(), true);
                    SetBillingButtonBackColor(WebTouchDataClass.WebTouchButtons.DiscountButton.ToInt(), GlobalVars.Setting.HTMLButtonBackColor);
                    SetBillingButtonText(WebTouchDataClass.WebTouchButtons.DiscountButton.ToInt(), GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.Weiteres));
                }

                GlobalVars.UpdateInfoFormAsync();

                // A loaded customer or a chosen table is marked with the important colour so the
                // cashier sees it is set.
                if (GlobalVars.Customer.Exists)
                {
                    SetBillingButtonBackColor(WebTouchDataClass.WebTouchButtons.CustomerButton.ToInt(), GlobalVars.Setting.HTMLButtonImportantBackColor);
                }
                else
                {
                    SetBillingButtonBackColor(WebTouchDataClass.WebTouchButtons.CustomerButton.ToInt(), GlobalVars.Setting.HTMLButtonBackColor);
                }
                if (GlobalVars.Billing.TableId > 0)
                {
                    SetBillingButtonBackColor(WebTouchDataClass.WebTouchButtons.TableButton.ToInt(), GlobalVars.Setting.HTMLButtonImportantBackColor);
                }
                else
                {
                    SetBillingButtonBackColor(WebTouchDataClass.WebTouchButtons.TableButton.ToInt(), GlobalVars.Setting.HTMLButtonBackColor);
                }

                // Paying from the customer's money needs booked sale data, a loaded customer and
                // no payment yet on the cart. As soon as one payment is added, the button
                // disappears.
                if (GlobalVars.DataBase.SaleDataCount > 0 && GlobalVars.Billing.CurrentCart.Payments.Count == 0 && GlobalVars.Customer.Exists)
                {
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.SubstractCustomerMoney.ToInt(), true);
                }
                else
                {
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.SubstractCustomerMoney.ToInt(), false);
                }

                // A non-zero voucher total or a Storno sale locks the table and customer choice.
                // When ShowButtonCustomers is false, the customer button keeps whatever visibility
                // it had before this call.
                if (GlobalVars.Billing.VoucherTotal != 0)
                {
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.TableButton.ToInt(), false);
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.CustomerButton.ToInt(), false);
                }
                else if (GlobalVars.Billing.CurrentSoldCategory == Billing.SoldCategory.Storno)
                {
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.TableButton.ToInt(), false);
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.CustomerButton.ToInt(), false);
                }
                else
                {
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.TableButton.ToInt(), true);
                    if (GlobalVars.Setting.ShowButtonCustomers)
                    {
                        SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.CustomerButton.ToInt(), true);
                    }
                }

                // This runs last, so it overrides the block above. Non-admins lose the customer
                // button when the setting is on, but a customer who is already loaded keeps it
                // visible so it can still be seen.
                if (GlobalVars.Setting.CustomerViewAdminOnly && !GlobalVars.GetIsAdmin() && !GlobalVars.Customer.Exists)
                    SetBillingButtonVisibility(WebTouchDataClass.WebTouchButtons.CustomerButton.ToInt(), false);
            }
            catch (Exception ex)
            {
                // Buttons set before an exception keep their new state; the rest keep their old
                // one.
                Log.LogError(ex, "WebTouchInterop.SetButtonsVisibleState", true);
            }
        }


        /// <summary>
        /// Searches the whole category tree from StartItemCategory after flattening it, and returns
        /// null when no category has that Id.
        /// </summary>
        private ItemCategory GetItemCategory(int categoryId)
        {
            GlobalVars.Action();
            return GlobalVars.DataBase.StartItemCategory.FlattenedCategoryList().FirstOrDefault(q => q.Id == categoryId);
        }

        private void RunWarning()
        {
            // The configured warning text is shown with MinWarningDuration as the minimum time it
            // stays up.
            Utils.ShowMessage(GlobalVars.Setting.WarningMessage, null, MessageBoxButtons.OK, true, GlobalVars.Setting.MinWarningDuration);
        }

        private void OpenDrawer(PaymentCategory PaymentCategoryItem)
        {
            try
            {
                // The drawer opens only when DrawerOpenEvent is exactly 1 and the chosen payment
                // category asks for it. A null PaymentCategoryItem throws and is logged.
                if ((GlobalVars.Setting.DrawerOpenEvent == 1) && (PaymentCategoryItem.OpenDrawer == true)) GlobalVars.Billing.OpenDrawer();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.OpenDrawer", true);
            }
        }

        /// <summary>
        /// Löscht die Warendaten, Kundendaten und Zahlungsdaten
        /// </summary>
        private void DeleteBill()
        {
            try
            {
                GlobalVars.Action();
                _currentAreaId = 0;
                _currentTransferTableId = 0;
                _currentTransferChairNr = 0;
                _currentTransferCustomerId = 0;
                _billDisplay = false;
                _currentTableInfo = null;
                _directBillingByTableContext = false;
                _dialogFormOpen = false;
                _identityNr = String.Empty;
                _tmpSaleForRebateCode = null;
                // SetCurrentCart follows Billing.DeleteBill, so it works with the cart the reset
                // left behind.
                GlobalVars.Billing.DeleteBill(true);
                SetCurrentCart();
                SetBillingButtonText(WebTouchDataClass.WebTouchButtons.CustomerButton.ToInt(),
                    GlobalVars.ControlSetting.
                                ButtonDescription(GlobalVars.ButtonActions.
                                                        Kunden));
                // The invoice caption is reset as well, because other code may have changed it
                // during the bill.
                SetBillingButtonText(WebTouchDataClass.WebTouchButtons.InvoiceButton.ToInt(),
                    GlobalVars.ControlSetting.
                                ButtonDescription(GlobalVars.ButtonActions.
                                                        Rechnung));

                // This goes through InteropFinished, not RunJavaScriptOnWebView; renderCart(null)
                // draws an empty cart in the page.
                InteropFinished.Invoke(this, new InteropEventArgs("deleteBill();renderCart(null);"));
                SetAllTimerState(true);
                StartKioskMode();

            }

            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.DeleteBill", true);
            }
        }

        /// <summary>
        /// Drops every temporary result held on this instance, so any later reader finds null.
        /// </summary>
        public void ClearTmpVars()
        {
            tmpCurrentStock = null;
            tmpInvoiceList = null;
            tmpOrderData = null;
            tmpTotalButtons = null;
            tmpFilter = null;
            tmpStatResult = null;
            tmpDayClose = null;
            tmpDayCloseData = null;
        }

        #endregion

        #region html communication

        /// <summary>
        /// Übergibt die Websettings als JSON Objekt an die Oberfläche
        /// </summary>
        public void GetSettings()
        {
            // A fresh WebTouchSettings is serialized with the shared serializer settings and
            // passed as a JavaScript object literal to setSettings.
            string jsonSettings = JsonConvert.SerializeObject(new WebTouchSettings(), this._jsonSerializerSettings);
            RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("setSettings(" + jsonSettings + ");"));
        }

        /// <summary>
        /// legt das Layout fest
        /// </summary>
        public void SetupLayout()
        {
            string jsonSettings = JsonConvert.SerializeObject(new WebTouchSettings(), this._jsonSerializerSettings);
            // The page is only told to run setupLayout(); no data is passed.
            RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("setupLayout();"));
        }

        /// <summary>
        /// Initialisiert die CustomerCards
        /// </summary>
        public void InitCustomerCard()
        {
            // Copies the reader configuration from GlobalVars.Setting into the card control.
            // maxErrors is cast to byte, so it must lie in 0..255.
            ucCustomerCard.MaxErrorCount = (byte)GlobalVars.Setting.maxErrors;
            ucCustomerCard.maxAmount = GlobalVars.Setting.MaxCardAmount;
            ucCustomerCard.minAmount = GlobalVars.Setting.MinCardAmount;
            ucCustomerCard.ConvertHexToDecimal = GlobalVars.Setting.HexToDec;
            ucCustomerCard.Header = GlobalVars.Setting.CardHeader;
            ucCustomerCard.CardName = GlobalVars.Setting.CardName;
            ucCustomerCard.Section = GlobalVars.Setting.Section;
            ucCustomerCard.ComPort = GlobalVars.Setting.CardPort;
            ucCustomerCard.Setting = GlobalVars.Setting.CardSetting;
            ucCustomerCard.type = ucCustomerCard.TypeFromString(GlobalVars.Setting.CardType);
            ucCustomerCard.StartString = GlobalVars.Setting.StartString;
            ucCustomerCard.LengthString = GlobalVars.Setting.LengthString;
            ucCustomerCard.TimeOut = GlobalVars.Setting.CardTimeOut;
            ucCustomerCard.Prefix = GlobalVars.Setting.Prefix;
            ucCustomerCard.Suffix = GlobalVars.Setting.Suffix;
            ucCustomerCard.PassWord = GlobalVars.Setting.CardPassword;
            ucCustomerCard.WaitMS = GlobalVars.Setting.CardWait;
            ucCustomerCard.Line1 = GlobalVars.Setting.Line1;
            ucCustomerCard.Line2 = GlobalVars.Setting.Line2;
            ucCustomerCard.ReadSerial = GlobalVars.Setting.ReadSerial;
            ucCustomerCard.ReverseSerial = GlobalVars.Setting.ReverseSerial;
            ucCustomerCard.AllowDayClose = GlobalVars.Setting.AllowDayClose;
            // Each card type gets its own log folder under AppDataPath\LOG, for example
            // ...\LOG\nfc\ when CardType is "nfc".
            ucCustomerCard.LogPath = UserSettings.AppDataPath + @"\LOG\" + GlobalVars.Setting.CardType + @"\";

            try
            {
                // Running is set only after every parameter above, so the reader starts with the
                // full configuration. A failure to start is logged and the method returns
                // normally.
                ucCustomerCard.Running = true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "LoadSettings/Start Leser", true);
            }
        }

        /// <summary>
        /// Wählt den letzten Chipkartenkunden auf einem Tisch aus oder ließt eine neue Karte ein.
        /// </summary>
        public async Task SelectCustomerAsync()
        {
            Log.LogInfo( "SelectCustomerAsync", "WebTouchInterop");
            ClearTable();
            if(GlobalVars.DataBase.SaleDataCount > 0 && GlobalVars.Customer.Exists &&GlobalVars.Setting.TableBooking)
            {
                ShowMessageScreen();
                SetMessageLabelText(Resources.Msg_TableBookStarted);
                // true books to the customer rather than the table. If the booking fails, the
                // method still returns, the message screen stays shown and no card is read.
                if(await GlobalVars.Billing.TableBookAsync(true))
                {
                    DeleteBill();
                    if(GlobalVars.Setting.TableFirst)
                        await SelectTableAsync();
                    else
                        ChangeToDefaultScreen();
                }
                return;
            }
            GetCustomer();
        }

        private void GetCustomer()
        {
            Log.LogInfo( "GetCustomer", "WebTouchInterop");
            try
            {
                // The display, card amounts and request number are reset before the read, so a
                // failed or empty read leaves zeros behind, not the previous customer's values.
                ucCustomerCard.Line1 = "lese Daten";
                ucCustomerCard.Line2 = "";
                GlobalVars.Billing.AvailableAmountOnCard = 0;
                GlobalVars.Billing.AvailableAmountOnCardBeforePaying = 0;
                GlobalVars.Billing.RequestNumber = "";
                Cursor.Current = Cursors.WaitCursor;

                
                // The manual type skips the reader entirely and offers the customer list screen
                // instead.
                if(GlobalVars.Setting.CardType == "manual")
                {
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(string.Format("changeScreen({0});", (int) MainScreens.Customer)));
                    LoadCustomerData(false);
                    return;
                }

                ucCustomerCard.ReadCard();
                _identityNr = ucCustomerCard.IDNR.ToString();

                // An IDNR of 0, or an empty string, means no card was read, so the list is shown
                // for a manual choice.
                if (String.IsNullOrEmpty(_identityNr) || _identityNr == "0")
                {
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(string.Format("changeScreen({0});", (int) MainScreens.Customer)));
                    LoadCustomerData(false);
                    return;
                }
                
                // Setting IdentityNr drives the lookup. SetCustomer runs only for a known
                // customer, but the table-customer sale is fetched in either case.
                GlobalVars.Customer.IdentityNr = _identityNr;
                if(GlobalVars.Customer.Exists)
                    SetCustomer();

                GlobalVars.Billing.GetSaleOnTableCustomer();

                if(GlobalVars.Billing.CurrentCart.ItemCount > 0)
                {
                    // The sale calculation runs on the thread pool without being awaited, so
                    // payment categories and buttons below may be built before it finishes.
                    Task.Run(() => GlobalVars.Billing.CurrentSale.CalculateSaleOnCart(GlobalVars.Billing.CurrentCart, GlobalVars.Customer.ID_Person, Sale.SaleCategory.Item));
                }

                GetPaymentCategories();
                CreateRebateButtons();
                SetButtonsVisibleState();
                GlobalVars.Locking.ResetLockTimer();

            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GetCustomer", true);

            }
            finally
            {
                // The finally block also runs after the early returns at the manual and no-card
                // branches, so the connection is closed and the cursor restored on every path.
                if (GlobalVars.DataBase.Connection.State == System.Data.ConnectionState.Open)
                {
                    GlobalVars.DataBase.Connection.Close();
                }

                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Gibt die Kundendaten aufgrund der ID an
        /// </summary>
        /// <param name="ContactId">Die ID des Kunden</param>
        public void GetCustomer(int ContactId)
        {
            // The current booking mode decides what a picked ID means: a transfer target, a
            // customer to share the table with, or the customer for the bill.
            try
            {
                if(_currentBook == Billing.BookCategory.Transfer)
                {
                    // Zeroing table and chair leaves the customer as the only transfer target.
                    _currentTransferTableId = 0;
                    _currentTransferChairNr = 0;
                    _currentTransferCustomerId = ContactId;
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("CloseModalDialog();setOnTableColumnVisibility();"));
                    return;
                }
                if(_currentBook == Billing.BookCategory.CustomerShare)
                {
                    ShareCustomer(ContactId);
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(string.Format("changeScreen({0});", (int) MainScreens.Table)));
                    return;
                }
                // Setting ID_Person loads the customer. An unknown ID clears any current customer
                // instead of keeping it.
                GlobalVars.Customer.ID_Person = ContactId;
                if (GlobalVars.Customer.Exists)
                {
                    SetCustomer();
                    ChangeScreen(MainScreens.Cart);
                }
                else
                {
                    ClearCustomer();
                    ChangeToDefaultScreen();
                }
                CreateRebateButtons();
                Cursor.Current = Cursors.Default;
                SetButtonsVisibleState();
                GlobalVars.Locking.ResetLockTimer();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.GetCustomer", true);
            }
        }
        /// <summary>
        /// Gibt die Kundendaten aufgrund der ID nummer an
        /// </summary>
        /// <param name="CustomerNr">Die Nummer des Kunden</param>
        public void GetCustomerByNr(string CustomerNr)
        {
            try
            {
                // Same flow as GetCustomer(int), but the lookup uses PersonalNr and there is no
                // Transfer or CustomerShare handling.
                GlobalVars.Customer.PersonalNr = CustomerNr;
                if (GlobalVars.Customer.Exists)
                {
                    SetCustomer();
                    ChangeScreen(MainScreens.Cart);
                }
                else
                {
                    ClearCustomer();
                    ChangeToDefaultScreen();
                }
                CreateRebateButtons();
                Cursor.Current = Cursors.Default;
                SetButtonsVisibleState();
                GlobalVars.Locking.ResetLockTimer();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.GetCustomerByNr", true);
            }
        }

        /// <summary>
        /// Behanldet die Zuordnung Kunde zu Tisch/Stuhl
        /// </summary>
        /// <param name="CustomerId">Die ID des Kunden</param>
        public void CustomerClicked(int CustomerId)
        {
            try
            {
                // Handles a click in the customer list. Transfer and CustomerShare modes behave as
                // in GetCustomer(int), except that Transfer opens the transfer screen instead of
                // closing a dialog.
                _directBillingByTableContext = false;

                if(_currentBook == Billing.BookCategory.Transfer)
                {
                    _currentTransferTableId = 0;
                    _currentTransferChairNr = 0;
                    _currentTransferCustomerId = CustomerId;
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(string.Format("changeScreen({0});", (int) MainScreens.Transfer)));
                    return;
                }
                if(_currentBook == Billing.BookCategory.CustomerShare)
                {
                    ShareCustomer(CustomerId);
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(string.Format("changeScreen({0});", (int) MainScreens.Table)));
                    return;
                }

                // Table and chair are cleared first so the bill targets the customer. An unknown
                // ID then returns silently with them already cleared.
                GlobalVars.Billing.TableId = 0;
                GlobalVars.Billing.ChairNr = 0;
                GlobalVars.Customer.ID_Person = CustomerId;

                if (!GlobalVars.Customer.Exists)
                    return;

                try
                {
                    // The table opener for this customer comes from the local database; when the
                    // lookup throws, it becomes "" and the flow goes on.
                    _currentTableOpener = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetCustomerOpener((int)GlobalVars.Customer.ID_Person), DataBase.DatabaseType.LocaleDatabase);
                }
                catch (Exception ex)
                {
                    _currentTableOpener = "";
                    Log.LogError(ex, "WebTouchInterop.CustomerClicked.NoTableOpener", true);
                }

                GlobalVars.Action();

                // With items in the cart, they are booked to the customer and the method returns
                // at once. The continuation runs DeleteBill on a thread-pool thread once the
                // booking reports success.
                if (GlobalVars.Billing.CurrentCart.ItemCount > 0)
                {
                    GlobalVars.Billing.TableBookAsync(true).ContinueWith(task =>
                    {
                        if(task.Result)
                            DeleteBill();
                    });
                    return;
                }

                // _currentTableInfo is null when no area info is cached or no customer entry has
                // this Id.
                _currentTableInfo = _currentAreaOnTableCustomerInfos?.FirstOrDefault(q => q.Id == CustomerId && q.IsCustomer == true);

                // The summary for the customer (table 0, chair 0) is loaded here but used only by
                // ShowTableCustomerContext below.
                var ds = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.OpenTableMenuesSummary(0,0, GlobalVars.Customer.ID_Person), DataBase.DatabaseType.LocaleDatabase);

                // With nothing booked for the customer, the cart is shown directly. A null
                // _currentTableInfo is serialized as null and passed to setTableInfo that way.
                if (_currentTableInfo == null || (_currentTableInfo.ItemCount == 0 && _currentTableInfo.BookingCount == 0))
                {
                    string jsonTableInfo = JsonConvert.SerializeObject(_currentTableInfo, _jsonSerializerSettings);
                    string jsonCart = JsonConvert.SerializeObject(GlobalVars.Billing.CurrentCart, _jsonSerializerSettings);

                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(string.Format("changeScreen({0});", (int)MainScreens.Cart)));
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("renderCart(" + jsonCart + ");"));
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("setTableInfo(" + jsonTableInfo + ");"));
                    return;
                }

                ShowTableCustomerContext(ds);

            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.CustomerClicked", true);
            }

        }

        /// <summary>
        /// Shares the current table with the given person: the person becomes table opener and is
        /// linked to the table. DeleteBill runs whether or not the person exists.
        /// </summary>
        private void ShareCustomer(int TransferCustomerId)
        {
            try
            {
                Employee customer = new Employee { ID_Person = TransferCustomerId };
                if (customer.Exists)
                {
                    GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetTableOpener(GlobalVars.Billing.TableId, TransferCustomerId, 0), DataBase.DatabaseType.LocaleDatabase, 30);
                    GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.ShareTableCustomer(GlobalVars.Billing.TableId, TransferCustomerId), DataBase.DatabaseType.LocaleDatabase, 30);
                }
                DeleteBill();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.ShareCustomer", true);
            }
        }

        /// <summary>
        /// Initialisert alle Kundendaten, die für den aktuellen Verkauf wichtig sind.
        /// </summary>
        private void SetCustomer()
        {
            // Loads the customer into the button, card display and bill. The button shows the
            // ContactCode on a second line through the HTML line break.
            Log.LogInfo("SetCustomer", "WebTouchInterop");
            SetBillingButtonText(WebTouchDataClass.WebTouchButtons.CustomerButton.ToInt(),
                GlobalVars.ControlSetting.
                ButtonDescription(GlobalVars.ButtonActions.
                                        Kunden) + "<br/>" + GlobalVars.Customer.EmployeeData["ContactCode"].ToString());
            // With DBAmount the balance comes from the database; otherwise the amount last read
            // from the card is kept.
            if (GlobalVars.Setting.DBAmount == true)
            {
                ucCustomerCard.Amount = GlobalVars.Customer.GetCurrentCardAmount();
            }
            // The code is padded and cut to exactly 16 characters: "Miller" gets 10 trailing
            // spaces, and a 20-character code keeps its first 16.
            ucCustomerCard.Line1 = GlobalVars.Customer.EmployeeData["ContactCode"].ToString().PadRight(16, ' ').Substring(0, 16);
            // The #,##0.00 format follows the current culture, e.g. 1234.5 becomes 1,234.50 under
            // an English culture.
            ucCustomerCard.Line2 = "Saldo: " + ucCustomerCard.Amount.ToString("#,##0.00");
            DisplayCustomerCredit();
            DisplayCustomerSelected();
            GlobalVars.Billing.SetCustomer(ucCustomerCard.Amount);
            // Preorders are added for the identity number from the last card read, except when the
            // database user is "buffet".
            if (GlobalVars.Setting.DatabaseUser != "buffet")
                AddPreorder(_identityNr);
            SetBillingButtonBackColor(WebTouchDataClass.WebTouchButtons.CustomerButton.ToInt(), GlobalVars.Setting.HTMLButtonImportantBackColor);
            
            // Callers such as GetCustomer(int) switch to the cart again afterwards, so this screen
            // change can happen twice.
            ChangeScreen(MainScreens.Cart);
        }

        public void LoadCustomerData(bool IsDialog)
        {
            // The list is cut to MaxCustomerButtons entries. The cached list that FilterCustomer
            // narrows is cleared, so the next search starts from the full contact list.
            var contactList = GlobalVars.DataBase.ContactList.Take(GlobalVars.Setting.MaxCustomerButtons).ToList();
            _contactList = null;

            string jsonCustomerList = JsonConvert.SerializeObject(contactList, this._jsonSerializerSettings);

            string jsCustomerList = "setCustomerList(" + jsonCustomerList + ");";

            // The same list is drawn either on the customer screen or inside a dialog, depending
            // on IsDialog.
            if(!IsDialog)
            {
                jsCustomerList += "renderCustomers();";
            }
            else
            {
                jsCustomerList += "renderDialogCustomers();";
            }

            RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(jsCustomerList));
        }

        /// <summary>
        /// The four filters are joined into one string. When it still starts with the previous
        /// string, the cached list is narrowed further; otherwise, or when it is empty, the search
        /// starts again from the full contact list.
        /// </summary>
        public void FilterCustomer(string ToFilter, string AddressFilter = null, string PhoneFilter = null, string NumberFilter = null, string CallbackScript = "")
        {
            var strCombineFilter = ToFilter + AddressFilter + PhoneFilter + NumberFilter;
            // Example: previous "mu", now "mue" gives IndexOf 0, so only the earlier hits are
            // searched. Now "m" gives -1 for "mu", so the search restarts from the full list.
            if (string.IsNullOrEmpty(strCombineFilter) || strCombineFilter.IndexOf(_prevFilter) != 0)
            {
                _contactList = null;
            }

            _prevFilter = strCombineFilter;

            if(_contactList == null)
            {
                // Matching is case-insensitive substring search. An empty ToFilter matches every
                // contact, because IndexOf("") is 0, while null or empty address, phone and number
                // filters are ignored.
                _contactList =
                    GlobalVars.DataBase.ContactList.Where(q =>
                                                           (
                                                                q.ContactCode.ToLower().IndexOf(ToFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                                || q.SearchCode.IndexOf(ToFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                                || q.CompanyName.IndexOf(ToFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                                || q.LastName.IndexOf(ToFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                                || q.FirstName.IndexOf(ToFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                            )                                                            
                                                            && (
                                                                string.IsNullOrEmpty(AddressFilter)
                                                                || q.AddressSearch.IndexOf(AddressFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                               )
                                                            && (
                                                                string.IsNullOrEmpty(PhoneFilter)
                                                                || q.TelefonSearch.IndexOf(PhoneFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                               )
                                                            && (
                                                                string.IsNullOrEmpty(NumberFilter) 
                                                                || q.PersonalNr.IndexOf(NumberFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                                )                                                                
                                                       ).OrderBy(q => q.ContactCode).ToList();

            }
            else
            {
                // Same test as above, applied only to the previous result. This is valid because
                // any contact matching the longer filter also matched the shorter one it extends.
                _contactList =
                   _contactList.Where(q =>
                                                           (
                                                                q.ContactCode.ToLower().IndexOf(ToFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                                || q.SearchCode.IndexOf(ToFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                                || q.CompanyName.IndexOf(ToFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                                || q.LastName.IndexOf(ToFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                                || q.FirstName.IndexOf(ToFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                            )
                                                            && (
                                                                string.IsNullOrEmpty(AddressFilter)
                                                                || q.AddressSearch.IndexOf(AddressFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                               )
                                                            && (
                                                                string.IsNullOrEmpty(PhoneFilter)
                                                                || q.TelefonSearch.IndexOf(PhoneFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                               )
                                                            && (
                                                                string.IsNullOrEmpty(NumberFilter)
                                                                || q.PersonalNr.IndexOf(NumberFilter, StringComparison.OrdinalIgnoreCase) >= 0
                                                                )
                                                       ).OrderBy(q => q.ContactCode).ToList();
            }
            // Unlike LoadCustomerData, the result is not cut to MaxCustomerButtons, and it is
            // sorted by ContactCode.
            string jsonCustomerList = JsonConvert.SerializeObject(_contactList, this._jsonSerializerSettings);
            // CallbackScript is appended after setCustomerList, so it runs once the new list is
            // set in the page.
            string js = "setCustomerList(" + jsonCustomerList + ");" + CallbackScript;
            RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(js));
        }

        public async Task ReloadCustomerAsync()
        {
            try
            {
                // The local customer load starts only after the web transfer finishes. The page is
                // then asked to run its filter again so the shown list uses the new data.
                await GlobalVars.WebTransfer.GetDataAsync(false);
                await GlobalVars.DataBase.LoadCustomersAsync();
                RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("filterCustomer();"));

            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.ReloadCustomerAsync", true);
            }
        }


        /// <summary>
        /// Opens the web portal's customer form: ID 0 opens the new-customer URL, any other ID the
        /// edit URL. Both templates get the ID and the POS connection password put in place of
        /// their placeholders.
        /// </summary>
        public void EditCustomer(int CustomerId)
        {
            if(CustomerId != 0)
            {
                // The URL goes into the script inside single quotes, so a quote in the portal URL
                // or password would end the JavaScript string early.
                RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("openCustomerByUrl('" + UserSettings.WebPortalUrl + CUSTOMER_EDIT_URL.Replace(CUSTOMER_ID_REPLACER, CustomerId.ToString()).Replace(POS_PW_REPLACER, GlobalVars.Setting.POSConnectionPassword) + "');"));
            }
            else
            {
                RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("openCustomerByUrl('" + UserSettings.WebPortalUrl + CUSTOMER_NEW_URL.Replace(CUSTOMER_ID_REPLACER, CustomerId.ToString()).Replace(POS_PW_REPLACER, GlobalVars.Setting.POSConnectionPassword) + "');"));
            }
        }

        #endregion

    }
}
