/*
 * Runs checkout for the cart. InitPaymentControll sets up up to two payment terminals from the
 * settings, GetPaymentCategories sends the allowed payment types to the page, and AddPaymentToCart
 * records a chosen payment. CreateBill checks the cart and calls DoPayments, which works through
 * the unpaid payment items. Each item is marked paid directly, debited from the customer card or
 * the database balance, or sent to a terminal through DoCardPaymentAsync, which re-enters
 * DoPayments after success. Every run ends in RunPaymentSucceed or RunPaymentFailed and then
 * CreateBillFinished. These steps share _currentPaymentControl, _paymentErrorMessageDisplayed,
 * _cardPaymentIsRunning, _lastSuccessFullTerminalPayment and GlobalVars.Billing.RunningBill.
 */
using cardsandkeys;
using privitix.classes.entity;
using Privitix.Languages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace privitix.classes.interop
{
    public partial class WebTouchInterop
    {
        #region Zahlung
        /// <summary>
        /// Richtet die Zahlungsterminals aus den Einstellungen ein (PaymentCardType und
        /// PaymentCardType2; ohne Kartentyp kein Terminal). Das erste Terminal wird gestartet,
        /// das zweite mit Init() vorbereitet.
        /// </summary>
        public void InitPaymentControll()
        {
            try
            {
                // An exception while setting up the first terminal skips the second one entirely,
                // because both share one try block.
                if (GlobalVars.Setting.PaymentCardType.Length > 0)
                {
                    ucCashlessPayment = new ucCardsAndKeys();
                    ucCashlessPayment.type = ucCashlessPayment.TypeFromString(GlobalVars.Setting.PaymentCardType);
                    ucCashlessPayment.ComPort = GlobalVars.Setting.PaymentCardPort;
                    ucCashlessPayment.Setting = GlobalVars.Setting.PaymentCardSetting;
                    ucCashlessPayment.maxAmount = GlobalVars.Setting.MaxCardAmount;
                    // Each card type logs into its own folder, AppDataPath\LOG\<PaymentCardType>\.
                    ucCashlessPayment.LogPath = UserSettings.AppDataPath + @"\LOG\" + GlobalVars.Setting.PaymentCardType + @"\";
                    ucCashlessPayment.TerminalIP = GlobalVars.Setting.PaymentTerminalIP;
                    ucCashlessPayment.TerminalPort = GlobalVars.Setting.PaymentTerminalPort;
                    ucCashlessPayment.QuickMode = GlobalVars.Setting.PaymentQuickMode;
                    // Both terminals use the same three handlers, so those handlers serve
                    // whichever terminal raised the event.
                    ucCashlessPayment.Display += UcCashlessPayment_Display;
                    ucCashlessPayment.StateChange += UcCashlessPayment_StateChange;
                    ucCashlessPayment.TransactionStateChanged += UcCashlessPayment_TransactionStateChanged;
                    ucCashlessPayment.PepperShop = GlobalVars.Setting.PaymentPepperShop;
                    ucCashlessPayment.PepperCompany = GlobalVars.Setting.PaymentPepperCompany;
                    ucCashlessPayment.PepperLanguage = GlobalVars.Setting.PaymentPepperLanguage;
                    ucCashlessPayment.PepperReceiptFormat = GlobalVars.Setting.PaymentPepperRecieptFormat;
                    ucCashlessPayment.PepperCashRegisterNumber = GlobalVars.Setting.PaymentPepperCashRegisterNumber;
                    ucCashlessPayment.PepperTerminalType = GlobalVars.Setting.PaymentPepperTerminalType;
                    ucCashlessPayment.Header = GlobalVars.Setting.PaymentHeader;
                    ucCashlessPayment.PassWord = GlobalVars.Setting.PaymentPassword;
                    ucCashlessPayment.CheckAmount = false;
                    if (ucCashlessPayment.type == CardType.DispoPrepaid)
                    {
                        // For DispoPrepaid cards, the restaurant id is used as the prefix.
                        ucCashlessPayment.Prefix = GlobalVars.Setting.idRestaurant.ToString();
                    }
                    ucCashlessPayment.Running = true;

                    // Mit PaymentAutoClose wird das Terminal nur für die Zahlung geöffnet.
                    if (GlobalVars.Setting.PaymentAutoClose)
                        ucCashlessPayment.Close(false);
                }

                if (GlobalVars.Setting.PaymentCardType2.Length > 0)
                {
                    ucCashlessPayment2 = new ucCardsAndKeys();
                    ucCashlessPayment2.type = ucCashlessPayment2.TypeFromString(GlobalVars.Setting.PaymentCardType2);
                    ucCashlessPayment2.ComPort = GlobalVars.Setting.PaymentCardPort2;
                    ucCashlessPayment2.Setting = GlobalVars.Setting.PaymentCardSetting2;
                    ucCashlessPayment2.maxAmount = GlobalVars.Setting.MaxCardAmount;
                    ucCashlessPayment2.LogPath = UserSettings.AppDataPath + @"\LOG\" + GlobalVars.Setting.PaymentCardType2 + @"\";
                    ucCashlessPayment2.TerminalIP = GlobalVars.Setting.PaymentTerminalIP2;
                    ucCashlessPayment2.TerminalPort = GlobalVars.Setting.PaymentTerminalPort2;
                    ucCashlessPayment2.QuickMode = GlobalVars.Setting.PaymentQuickMode2;
                    ucCashlessPayment2.Display += UcCashlessPayment_Display;
                    ucCashlessPayment2.StateChange += UcCashlessPayment_StateChange;
                    ucCashlessPayment2.TransactionStateChanged += UcCashlessPayment_TransactionStateChanged;
                    ucCashlessPayment2.PepperShop = GlobalVars.Setting.PaymentPepperShop2;
                    ucCashlessPayment2.PepperCompany = GlobalVars.Setting.PaymentPepperCompany2;
                    ucCashlessPayment2.PepperLanguage = GlobalVars.Setting.PaymentPepperLanguage2;
                    ucCashlessPayment2.PepperReceiptFormat = GlobalVars.Setting.PaymentPepperRecieptFormat2;
                    ucCashlessPayment2.PepperCashRegisterNumber = GlobalVars.Setting.PaymentPepperCashRegisterNumber2;
                    ucCashlessPayment2.PepperTerminalType = GlobalVars.Setting.PaymentPepperTerminalType2;
                    ucCashlessPayment2.Header = GlobalVars.Setting.PaymentHeader2;
                    ucCashlessPayment2.PassWord = GlobalVars.Setting.PaymentPassword2;
                    ucCashlessPayment2.CheckAmount = false;
                    if (ucCashlessPayment2.type == CardType.DispoPrepaid)
                    {
                        ucCashlessPayment2.Prefix = GlobalVars.Setting.idRestaurant.ToString();
                    }
                    // The second terminal is only initialized here; Running is never set for it in
                    // this file.
                    ucCashlessPayment2.Init();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.InitPaymentControll", true);
            }
        }

        /// <summary>
        /// Übergibt der Seite die Zahlungsarten, die für den offenen Betrag gelten
        /// (PaymentCategory.IsValid: Betragsgrenzen, Kunde, Karte, Guthaben, Rechte des Benutzers).
        /// Ist nichts mehr offen, ist die Liste leer.
        /// </summary>
        public void GetPaymentCategories()
        {
            try
            {
                List<PaymentCategory> paymentCategories = new List<PaymentCategory>();
                // A FinalTotal of 0 sends an empty array, so the page shows no payment types.
                if (GlobalVars.Billing.FinalTotal != 0m)
                {
                    // Bargeldlos zahlt nur ein Kunde, dessen Karte gelesen wurde.
                    bool isCashless = !string.IsNullOrEmpty(_identityNr);
                    // isCashless and the card balance go into IsValid, so card-balance payments
                    // appear only after a customer card has been read.
                    paymentCategories = GlobalVars.DataBase.PaymentCategoryList
                        .Where(p => p.IsValid(GlobalVars.Billing.FinalTotal, GlobalVars.Customer.Exists, isCashless, GlobalVars.Billing.AvailableAmountOnCard, null, GlobalVars.CurrentUser))
                        .ToList();
                }
                string jsonString = JsonConvert.SerializeObject(paymentCategories, _jsonSerializerSettings);
                // The list is sent as a JSON array argument of renderPaymentCategories.
                RunJavaScriptOnWebView(this, new InteropEventArgs("renderPaymentCategories(" + jsonString + ");"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.GetPaymentCategories", true);
            }
        }

        /// <summary>
        /// Bucht eine Zahlung in den Warenkorb. Billing meldet die Änderung
        /// (PaymentChangedOccurred), darauf zeichnet die Seite Zahlungen und Zahlungsarten neu.
        /// Die Hotelzahlung (CloudBedPaymentId) zeigt zuerst die Reservierungen; RoomReservationClicked
        /// bucht den Warenkorb auf das Zimmer und trägt dann erst diese Zahlung ein.
        /// </summary>
        public void AddPaymentToCart(int PaymentCategoryId, double Amount)
        {
            Log.LogInfo("AddPaymentToCart", "WebTouchInterop");
            try
            {
                GlobalVars.Action();
                // The reservation dialog appears only while Billing.TransactionId is empty. Once a
                // terminal payment has set it, this category is booked like any other.
                if (GlobalVars.Setting.CloudBedApi && PaymentCategoryId == GlobalVars.Setting.CloudBedPaymentId && string.IsNullOrEmpty(GlobalVars.Billing.TransactionId))
                {
                    OpenCloudBedReservations();
                    return;
                }
                // Amount arrives from the page as a double and is converted to decimal here.
                GlobalVars.Billing.AddPayment(PaymentCategoryId, (decimal)Amount, true, null, null);
                GlobalVars.Locking.ResetLockTimer();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.AddPaymentToCart", true);
            }
        }

        /// <summary>
        /// Prüft den Warenkorb (Pax, CreateBillCheck) und führt die Zahlungen aus; die Rechnung
        /// wird nach erfolgreichen Zahlungen erstellt.
        /// </summary>
        public bool CreateBill()
        {
            // Clearing the flag lets RunPaymentFailed show its message, unless an error screen in
            // this run has already shown one.
            _paymentErrorMessageDisplayed = false;
            Log.LogInfo("CreateBill", "WebTouchInterop");
            Log.TrackEventStart("CreateBill");
            try
            {
                GlobalVars.Action();
                // The total is recalculated before the invoice-number and Pax checks read billing
                // state.
                GlobalVars.Billing.CalculateTotal();
                // Jede WarningBeforeBillInterval-te Rechnung bringt eine Warnung; 0 schaltet ab.
                if (GlobalVars.Setting.WarningBeforeBillInterval > 0 && GlobalVars.Billing.CurrentInvoiceNumber % GlobalVars.Setting.WarningBeforeBillInterval == 0L)
                {
                    RunWarning();
                }
                // The Pax requirement applies only to the Verkauf sold category.
                if (GlobalVars.Setting.RecordPax && GlobalVars.Billing.CurrentSoldCategory == Billing.SoldCategory.Verkauf && GlobalVars.Billing.Pax == 0)
                {
                    Utils.ShowMessage("Sie müssen mindestens einen Kunden/Pax eintragen!");
                    return false;
                }
                if (!GlobalVars.Billing.CurrentCart.CreateBillCheck)
                {
                    Utils.ShowMessage(GlobalVars.ControlSetting.MessageNoBilling, GlobalVars.ControlSetting.MessageTitle);
                    return false;
                }
                // The bill button is hidden before payments start. CreateBillFinished shows it
                // again only when FinalTotal is 0 and Total is not.
                SetBillingButtonVisibility((int)GlobalVars.ButtonActions.Rechnung, false);
                // The result of DoPayments is ignored. True means the checks passed and payment
                // started, not that every payment succeeded; a terminal payment may still be
                // running.
                DoPayments();
                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.CreateBill", true);
                return false;
            }
            finally
            {
                Log.TrackEventEnd("CreateBill");
            }
        }

        /// <summary>
        /// Führt die offenen Zahlungen aus: Terminalzahlungen über ucCashlessPayment(2),
        /// Guthabenzahlungen von der Kundenkarte oder aus der Datenbank (DBAmount). Schon
        /// erfolgreiche Zahlungen werden übersprungen. Eine Terminalzahlung läuft asynchron weiter
        /// und setzt die übrigen Zahlungen danach fort (auf dem mobilen Server wird gewartet).
        /// </summary>
        public bool DoPayments()
        {
            Log.LogInfo("DoPayments", "WebTouchInterop");
            Log.TrackEventStart("DoPayments");
            // The customer-card invoice number wraps at MaxInvoiceNumber. With LastSavedInvoiceNr
            // 9999 and a maximum of 10000 it becomes 0. The terminal number at the InvoiceNr
            // assignment below uses +1 without wrapping.
            ucCustomerCard.InvoiceNr = Convert.ToInt32((GlobalVars.Billing.LastSavedInvoiceNr + 1) % GlobalVars.Setting.MaxInvoiceNumber);
            // The loop walks the live payment list by index and skips items already paid, so a
            // re-entry from DoCardPaymentAsync resumes at the first unpaid item.
            for (int i = 0; i < GlobalVars.Billing.CurrentCart.Payments.Count; i++)
            {
                PaymentItem pi = GlobalVars.Billing.CurrentCart.Payments[i];
                if (pi.PaymentSucceed)
                {
                    continue;
                }
                // A payment whose category is no longer in the list ends the run with false, and
                // later items are not tried.
                PaymentCategory pc = GlobalVars.DataBase.PaymentCategoryList.Find(p => p.Id == pi.Id);
                if (pc == null)
                {
                    Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", "failed" } });
                    return false;
                }
                // OpenDrawer is called for every unpaid item, before its payment step.
                OpenDrawer(pc);
                // A category goes to a terminal when its CardType equals one of the two configured
                // terminal types. If both types are equal, the first terminal is chosen on the
                // next lines.
                if ((!string.IsNullOrEmpty(GlobalVars.Setting.PaymentCardType) && pc.CardType == GlobalVars.Setting.PaymentCardType) || (!string.IsNullOrEmpty(GlobalVars.Setting.PaymentCardType2) && pc.CardType == GlobalVars.Setting.PaymentCardType2))
                {
                    // Terminal categories that do not require booking fall through to the end of
                    // the loop and are simply marked paid.
                    if (pc.RequiresBook)
                    {
                        try
                        {
                            _currentPaymentControl = pc.CardType == GlobalVars.Setting.PaymentCardType ? ucCashlessPayment : ucCashlessPayment2;
                            // These two card types need a code from a dialog before the terminal
                            // call.
                            if (_currentPaymentControl.type == CardType.Paybox || _currentPaymentControl.type == CardType.CryptoPay)
                            {
                                // Code-Eingabe über einen Dialog, den es auf dem mobilen Server nicht gibt.
                                if (GlobalVars.Setting.IsMobileHost)
                                {
                                    return false;
                                }
                                if (!ReadPaymentCode(pi))
                                {
                                    GlobalVars.Billing.RunningBill = false;
                                    RunPaymentFailed();
                                    Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", "canceled" } });
                                    return false;
                                }
                            }
                            // RunningBill, the stopped timers and the message screen stay in place
                            // until the asynchronous payment or RunPaymentFailed ends the run.
                            GlobalVars.Billing.RunningBill = true;
                            SetAllTimerState(false);
                            SetMessageLabelText("Transaktion am Terminal gestartet\nBitte warten...", ALERT_INFO_CLASS);
                            ShowMessageScreen();
                            // Math.Round uses banker's rounding, so 12.345 becomes 12.34.
                            decimal amount = Math.Round(pi.Amount, 2);
                            _currentPaymentControl.InvoiceNr = GlobalVars.Billing.LastSavedInvoiceNr + 1;
                            // Derselbe Betrag für dieselbe Rechnung wurde in den letzten 15 Minuten
                            // schon bezahlt: nicht noch einmal abbuchen.
                            if (_lastSuccessFullTerminalPayment.TransactionDate > DateTime.Now.AddMinutes(-15) && _lastSuccessFullTerminalPayment.Amount == amount && _lastSuccessFullTerminalPayment.InvoiceNr == _currentPaymentControl.InvoiceNr)
                            {
                                // A payment matched as a duplicate is only marked paid; the
                                // terminal is not called for it.
                                pi.PaymentSucceed = true;
                                continue;
                            }
                            if (GlobalVars.Setting.IsMobileHost)
                            {
                                // On the mobile server, this loop pumps messages every 100 ms
                                // until DoCardPaymentAsync clears _cardPaymentIsRunning on success
                                // or failure. The loop then goes on with the next item.
                                _cardPaymentIsRunning = true;
                                _ = DoCardPaymentAsync(_currentPaymentControl, pi, false);
                                while (_cardPaymentIsRunning)
                                {
                                    Application.DoEvents();
                                    Thread.Sleep(100);
                                }
                                continue;
                            }
                            // On a desktop till, the payment continues without being awaited and
                            // re-enters DoPayments once it succeeds. The false returned here only
                            // means the run was handed over.
                            _ = DoCardPaymentAsync(_currentPaymentControl, pi, true);
                            Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", "by card" } });
                            return false;
                        }
                        catch (Exception ex)
                        {
                            SetMessageLabelText(ex.Message + "\nTRANSAKTION FEHLGESCHLAGEN", ALERT_DANGER_CLASS);
                            ShowMessageScreen();
                            // Thread.Sleep holds the calling thread for PaymentErrorTimeout while
                            // the error stays on screen. The flag then stops RunPaymentFailed from
                            // showing a second message.
                            Thread.Sleep(GlobalVars.Setting.PaymentErrorTimeout);
                            _paymentErrorMessageDisplayed = true;
                            GlobalVars.Billing.RunningBill = false;
                            HideMessageScreen();
                            Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", "failed" } });
                            return false;
                        }
                    }
                }
                // Buchungspflichtige Zahlungsarten ohne Kartentyp zahlen vom Kundenguthaben.
                if (pc.RequiresBook && string.IsNullOrEmpty(pc.CardType))
                {
                    // RunningBill is reset here, because PayFromCustomerCredit sets it to true and
                    // returns false on every refusal.
                    if (!PayFromCustomerCredit(pi))
                    {
                        GlobalVars.Billing.RunningBill = false;
                        RunPaymentFailed();
                        Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", "failed" } });
                        return false;
                    }
                }
                else if (pc.RequiresBook)
                {
                    Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", "failed" } });
                    return false;
                }
                // This line is reached by non-booking categories such as cash, by terminal
                // categories that do not require booking, and by successful credit payments.
                pi.PaymentSucceed = true;
            }

            // The run counts as a success only when every item in the cart is paid. On the mobile
            // server a successful run does not call RunPaymentSucceed here.
            bool res = GlobalVars.Billing.CurrentCart.Payments.Count(p => !p.PaymentSucceed) == 0;
            if (res)
            {
                if (!GlobalVars.Setting.IsMobileHost)
                {
                    RunPaymentSucceed();
                }
            }
            else
            {
                RunPaymentFailed();
            }
            Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", res.ToString() } });
            return res;
        }

        /// <summary>
        /// Paybox braucht den BlueCode (bei Rückzahlung die TransaktionsNr), CryptoPay die gewählte
        /// Kryptowährung. False, wenn der Dialog abgebrochen wurde.
        /// </summary>
        private bool ReadPaymentCode(PaymentItem pi)
        {
            // For a negative amount (a refund), the dialog asks for the transaction number instead
            // of the code. The dialog closes itself once 20 characters are entered.
            if (_currentPaymentControl.type == CardType.Paybox)
            {
                _currentPaymentControl.BarCode = "";
                frmNumber frm = new frmNumber();
                frm.SetBackColor(System.Drawing.ColorTranslator.FromHtml("#004899"));
                frm.HasPrice = false;
                frm.HasPieces = false;
                frm.AutoCloseOnTextLength = 20;
                if (pi.Amount < 0m)
                {
                    frm.SetLabelCaption("lblProductText", "TRID");
                    frm.ProductText = "TransaktionsNr";
                }
                else
                {
                    frm.SetLabelCaption("lblProductText", "Code");
                    frm.ProductText = "BlueCode";
                }
                frm.ShowDialog();
                // A form that was disposed during ShowDialog counts as a cancel. Otherwise its
                // text is taken and the form is disposed here.
                if (frm.IsDisposed)
                {
                    return false;
                }
                _currentPaymentControl.BarCode = frm.ProductText;
                frm.Dispose();
                return true;
            }

            forms.frmCryptoPayRates frmRates = new forms.frmCryptoPayRates();
            frmRates.PayRates = _currentPaymentControl.GetRates();
            // If no rates can be fetched, the method returns false without showing the dialog.
            if (frmRates.PayRates == null)
            {
                return false;
            }
            // CryptoId is cleared first, so closing the dialog without a choice counts as a
            // cancel.
            frmRates.CryptoId = null;
            frmRates.ShowDialog();
            if (frmRates.IsDisposed || string.IsNullOrEmpty(frmRates.CryptoId))
            {
                return false;
            }
            _currentPaymentControl.BarCode = frmRates.CryptoId;
            frmRates.Dispose();
            return true;
        }

        /// <summary>
        /// Zahlt vom Kundenguthaben. Mit DBAmount wird nur das Guthaben in der Datenbank
        /// verringert; sonst muss dieselbe Karte aufliegen, von der in Cent abgebucht wird. Auf
        /// der Karte muss minAmount bleiben.
        /// </summary>
        private bool PayFromCustomerCredit(PaymentItem pi)
        {
            // RunningBill is set before any check, so the caller resets it whenever this returns
            // false.
            GlobalVars.Billing.RunningBill = true;
            _currentPaymentControl = ucCustomerCard;
            if (GlobalVars.Setting.DBAmount)
            {
                // The minimum stays on the balance. With 20.00 available and minAmount 5, an
                // amount of 16 is refused, while 15 is accepted and leaves 5.00.
                if (GlobalVars.Billing.AvailableAmountOnCard - ucCustomerCard.minAmount < pi.Amount)
                {
                    return false;
                }
                // In DBAmount mode no card is written; only the balance in Billing and the card
                // control changes.
                GlobalVars.Billing.AvailableAmountOnCard -= pi.Amount;
                ucCustomerCard.Amount = GlobalVars.Billing.AvailableAmountOnCard;
                pi.PaymentSucceed = true;
                DisplayCustomerCredit();
                return true;
            }

            string cardIdentityNr;
            // quickinformacr wird nicht neu gelesen, es gilt die Karte der Kundenauswahl.
            if (GlobalVars.Setting.CardType != "quickinformacr")
            {
                // Reading the card again refreshes both the available balance and the balance
                // before paying.
                ucCustomerCard.ReadCard();
                cardIdentityNr = ucCustomerCard.IDNR;
                GlobalVars.Billing.AvailableAmountOnCard = ucCustomerCard.Amount;
                GlobalVars.Billing.AvailableAmountOnCardBeforePaying = GlobalVars.Billing.AvailableAmountOnCard;
            }
            else
            {
                cardIdentityNr = _identityNr;
            }
            // The card must carry the same IDNR that was read for the customer selection. A
            // different card, or too little credit, refuses the payment.
            if (_identityNr != cardIdentityNr || GlobalVars.Billing.AvailableAmountOnCard - ucCustomerCard.minAmount < pi.Amount)
            {
                return false;
            }

            // For NFC cards the display asks the customer to place the card, and a beep sounds
            // before the debit. Display and beep errors are swallowed.
            bool isNfc = GlobalVars.Setting.CardType.ToLower() == "nfc";
            if (isNfc)
            {
                try
                {
                    GlobalVars.Display.EpsonDisplay.ClearDisplay();
                }
                catch { }
                GlobalVars.Display.DisplayLine("bitte Karte");
                GlobalVars.Display.DisplayLine("auflegen!");
                try
                {
                    _apiFunctions.RunUserBeep();
                }
                catch { }
            }
            ucCustomerCard.Line1 = "Buchung erfolgt";
            // Abgebucht wird in Cent: 12,35 wird 1235.
            ucCustomerCard.decrease(Convert.ToInt32(Math.Round(pi.Amount, 2) * 100m));
            ucCustomerCard.Line2 = "Saldo: " + ucCustomerCard.Amount.ToString("#,##0.00");
            pi.PaymentSucceed = true;
            // Das Geld ist von der Karte abgebucht, die Rechnung muss erstellt werden.
            GlobalVars.Billing.ForceBilling = true;
            // Non-NFC cards are done at this point. The NFC path below also records the card's
            // last reply as transaction data.
            if (!isNfc)
            {
                DisplayCustomerCredit();
                // Der Signalton (Win32) fehlt außerhalb von Windows; die Zahlung ist schon gebucht.
                try
                {
                    _apiFunctions.RunUserBeep();
                }
                catch { }
                return true;
            }

            try
            {
                GlobalVars.Display.EpsonDisplay.ClearDisplay();
            }
            catch { }
            try
            {
                // Errors while copying the transaction data are swallowed, because the card has
                // already been debited.
                GlobalVars.Billing.TransactionNr = ucCustomerCard.LastReturnMessage;
                GlobalVars.Billing.RequestDate = DateTime.Now;
                GlobalVars.Billing.RequestNumber = "TransaktionsNr";
                // Nur Buchstaben, Ziffern, Leerzeichen und Bindestriche, höchstens 100 Zeichen.
                string note = new Regex("[^a-zA-Z0-9 -]").Replace(GlobalVars.Billing.TransactionNr, "");
                GlobalVars.Billing.RequestNote = note.Length > 100 ? note.Substring(0, 100) : note;
            }
            catch { }
            GlobalVars.Display.DisplayLine("Danke!");
            GlobalVars.Display.DisplayLine("kontaktlos paybox");
            return true;
        }

        /// <summary>
        /// Eine Terminalzahlung: positiver Betrag abbuchen, negativer gutschreiben (in Cent).
        /// CoinwayPay wird im Web-Fenster bezahlt und bis zu einem Endzustand abgefragt. Bei Erfolg
        /// werden Belege und TransaktionsId übernommen und (ContinuePaymentsOnSuccess) die übrigen
        /// Zahlungen fortgesetzt; ein Fehler endet in RunPaymentFailed.
        /// </summary>
        private async Task DoCardPaymentAsync(ucCardsAndKeys CardControl, PaymentItem CardPaymentItem, bool ContinuePaymentsOnSuccess)
        {
            // Auto-close covers only terminals of the same type as ucCashlessPayment; a control of
            // another type stays open.
            bool autoClose = GlobalVars.Setting.PaymentAutoClose && ucCashlessPayment != null && CardControl.type == ucCashlessPayment.type;
            try
            {
                Log.TrackEventStart("DoCardPayment");
                // _currentCardPaymentItem points at the running item until the finally block
                // clears it.
                _currentCardPaymentItem = CardPaymentItem;
                SetMessageLabelText("Zahlungvorgang gestartet...", ALERT_INFO_CLASS);
                if (autoClose)
                {
                    CardControl.TerminalIP = GlobalVars.Setting.PaymentTerminalIP;
                    CardControl.TerminalPort = GlobalVars.Setting.PaymentTerminalPort;
                    CardControl.Running = true;
                }
                CardControl.PaymentResult = CardPaymentItem.PaymentResult;

                if (CardPaymentItem.Amount > 0)
                {
                    // The terminal call runs on the thread pool. Convert.ToInt32 rounds the cents
                    // to the nearest even value, and 12.35 is sent as 1235.
                    await Task.Run(() => CardControl.decrease(Convert.ToInt32(CardPaymentItem.Amount * 100)));
                }
                else if (CardPaymentItem.Amount < 0)
                {
                    // Eine Gutschrift bezieht sich auf die eingegebene Rechnungsnummer.
                    if (!string.IsNullOrEmpty(GlobalVars.Billing.RequestNumber))
                        CardControl.ReferencingInvoiceNumber = GlobalVars.Billing.RequestNumber;

                    // For yn29 refunds a date dialog asks for the original transaction date.
                    // Closing the dialog falls back to today.
                    if (CardControl.type == CardType.yn29)
                    {
                        frmDate frm = new frmDate();
                        frm.Date = DateTime.Today;
                        frm.ShowDialog();
                        if (!frm.IsDisposed)
                        {
                            CardControl.OriginalTrxDate = frm.Date;
                            frm.Dispose();
                        }
                        else
                            CardControl.OriginalTrxDate = DateTime.Today;
                    }
                    // A refund is sent as a positive credit: -5.00 becomes 500. An amount of 0
                    // calls neither decrease nor increase and is still recorded as a success.
                    await Task.Run(() => CardControl.increase(Convert.ToInt32(-CardPaymentItem.Amount * 100)));
                }

                if (CardControl.type == CardType.CoinwayPay)
                {
                    // Any failure state from the wallet throws here, which skips the success steps
                    // and goes to the catch.
                    await WaitForCoinwayPayAsync(CardControl);
                }

                // These values feed the 15-minute duplicate check in DoPayments.
                _lastSuccessFullTerminalPayment.InvoiceNr = CardControl.InvoiceNr;
                _lastSuccessFullTerminalPayment.Amount = CardPaymentItem.Amount;
                _lastSuccessFullTerminalPayment.TransactionDate = DateTime.Now;

                // Die Belege mehrerer Kartenzahlungen einer Rechnung werden angehängt.
                GlobalVars.Billing.MerchantReceipt += CardControl.MerchantReceipt;
                GlobalVars.Billing.CustomerReceipt += CardControl.CustomerReceipt;
                // TransactionId and TerminalSignature keep only the last terminal payment's
                // values. A non-empty TransactionId also stops AddPaymentToCart from opening the
                // reservation dialog.
                GlobalVars.Billing.TransactionId = CardControl.TransactionId;
                GlobalVars.Billing.TerminalSignature = CardControl.TerminalSignature;
                CardControl.Line2 = "Saldo: " + CardControl.Amount.ToString("#,##0.00");

                AddMessageLabelText("<br/>TRANSAKTION ERFOLGREICH", ALERT_SUCCESS_CLASS);
                // The success message stays on screen for PaymentSuccessTimeout before the item is
                // marked paid.
                await Task.Delay(GlobalVars.Setting.PaymentSuccessTimeout);
                GlobalVars.Billing.ForceBilling = true;
                CardPaymentItem.PaymentSucceed = true;
                if (autoClose)
                    CardControl.Close();

                // DoPayments runs again before _cardPaymentIsRunning is cleared. The mobile path
                // passes false and lets its waiting loop continue instead.
                if (ContinuePaymentsOnSuccess)
                    DoPayments();
                _cardPaymentIsRunning = false;
                Log.TrackEventEnd("DoCardPayment", new Dictionary<string, string> { { "CardPayment", "success" } });
            }
            catch (Exception ex)
            {
                // The error stays on screen for PaymentErrorTimeout. The flag then keeps
                // RunPaymentFailed from showing a second message.
                SetMessageLabelText(ex.Message + "<br/>TRANSAKTION FEHLGESCHLAGEN", ALERT_DANGER_CLASS);
                await Task.Delay(GlobalVars.Setting.PaymentErrorTimeout);
                _paymentErrorMessageDisplayed = true;
                GlobalVars.Billing.RunningBill = false;
                RunPaymentFailed();
                _cardPaymentIsRunning = false;
                if (autoClose)
                    CardControl.Close();
                Log.TrackEventEnd("DoCardPayment", new Dictionary<string, string> { { "CardPayment", "failed" } });
            }
            finally
            {
                _currentCardPaymentItem = null;
            }
        }

        /// <summary>
        /// CoinwayPay: die Zahlung läuft im Web-Fenster; alle 2 Sekunden wird der Zustand
        /// abgefragt. Nur "Received" ist Erfolg; Abbruch, Timeout und Limits werfen. Wird das
        /// Fenster ohne Abbruch-Button geschlossen, wird der Zustand noch einmal abgefragt.
        /// </summary>
        private async Task WaitForCoinwayPayAsync(ucCardsAndKeys CardControl)
        {
            // The redirect URL opens in a web window on the info monitor when one is set (index of
            // 0 or more), otherwise on the main monitor. The window stays on top except under a
            // debugger.
            CoinwayPayPaymentResponse response = CardControl.GetPaymentResponse();
            frmWeb frm = new frmWeb();
            frm.Url = response.RedirectUrl;
            if (!Debugger.IsAttached)
                frm.TopMost = true;
            frm.MonitorIndex = GlobalVars.InfoMonitorIndex < 0 ? GlobalVars.MonitorIndex : GlobalVars.InfoMonitorIndex;
            frm.Show();
            try
            {
                while (true)
                {
                    // When the window is closed without the cancel button, the state is asked once
                    // more, and only Received counts as paid.
                    if (frm.IsDisposed || frm.CancelButtonClicked)
                    {
                        if (!frm.CancelButtonClicked && CardControl.GetPaymentState().PaymentResult().State == "Received") return;
                        throw new Exception("Zahlung abgebrochen");
                    }
                    // Any state other than those listed keeps the loop polling every 2 s. The loop
                    // ends only through a final state or the window.
                    await Task.Delay(2000);
                    switch (CardControl.GetPaymentState().PaymentResult().State)
                    {
                        case "Received":
                            return;
                        case "Cancelled":
                            throw new Exception("Zahlung abgebrochen");
                        case "Timeout":
                            throw new Exception("Zahlung abgebrochen Timeout");
                        case "InvalidAmount":
                            throw new Exception("Zahlung abgebrochen\nBetrag ungültig");
                        case "ExceedDailyLimit":
                            throw new Exception("Zahlung abgebrochen\nTageslimit überschritten");
                        case "ExceedSessionLimit":
                            throw new Exception("Zahlung abgebrochen\nSessionlimit überschritten");
                    }
                }
            }
            finally
            {
                // The window is disposed on every exit, including the exceptions thrown above.
                if (!frm.IsDisposed) frm.Dispose();
            }
        }

        /// <summary>
        /// Alle Zahlungen erfolgreich: die Rechnung wird mit dem Kartenguthaben erstellt und der
        /// Warenkorb geleert; misslingt sie, bleibt der Warenkorb für einen neuen Versuch.
        /// </summary>
        private void RunPaymentSucceed()
        {
            // The clear-display timer is stopped while the bill is created, and CreateBillFinished
            // starts it again.
            _timClearDisplay?.Stop();
            // The bill is created with the balance now on the customer card. Only on success are
            // the cart deleted and the card control cleared.
            if (GlobalVars.Billing.CreateBill(ucCustomerCard.Amount, true, false, null, false))
            {
                DeleteBill();
                ucCustomerCard.ClearAll();
                CreateBillFinished();
            }
            else
            {
                // On failure the cart is kept for another try, and its XML is written to the log.
                Utils.ShowMessage(GlobalVars.ControlSetting.MessageBillingError);
                Log.LogError("Rechnung konnte nicht verbucht werden:XMLDATA:" + GlobalVars.Billing.CurrentCart.ToString(), "WebTouchInterop.CreateBill.First", true);
                CreateBillFinished();
            }
            _currentPaymentControl = null;
        }

        private void RunPaymentFailed()
        {
            _currentPaymentControl = null;
            // The message is skipped when an error screen has already been shown, and always on
            // the mobile server. The cart and total are always logged.
            if (!_paymentErrorMessageDisplayed && !GlobalVars.Setting.IsMobileHost)
            {
                Utils.ShowMessage(GlobalVars.ControlSetting.MessageBillingError);
            }
            Log.LogError("Rechnung konnte nicht verbucht werden:XMLDATA:\n" + GlobalVars.Billing.CurrentCart.ToString() + "\n" + GlobalVars.Billing.Total.ToString(), "WebTouchInterop.CreateBill.Second", true);
            CreateBillFinished();
        }

        /// <summary>
        /// Beendet den Rechnungslauf: der Rechnungsbutton kommt wieder, solange noch etwas zu
        /// zahlen ist; ein leerer Warenkorb führt zum Standardbildschirm.
        /// </summary>
        private void CreateBillFinished()
        {
            // RunningBill is reset on every path, because both RunPaymentSucceed and
            // RunPaymentFailed end here.
            GlobalVars.Billing.RunningBill = false;
            if (GlobalVars.Billing.FinalTotal == 0m && GlobalVars.Billing.Total != 0)
            {
                SetBillingButtonVisibility((int)GlobalVars.ButtonActions.Rechnung, true);
            }
            GlobalVars.Locking.ResetLockTimer();
            SetButtonsVisibleState();
            _timClearDisplay?.Start();
            HideMessageScreen();
            // Only an empty cart returns to the default screen; a cart with items stays visible.
            if (GlobalVars.Billing.CurrentCart.ItemCount == 0)
            {
                ChangeToDefaultScreen();
            }
        }
        #endregion
    }
}
