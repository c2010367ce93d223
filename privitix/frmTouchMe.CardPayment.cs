/*
 * Runs card and terminal payments for the touch till form, and handles the card, display,
 * preorder, printing and import work around them. DoCardPaymentAsync charges or refunds the item
 * amount through the card control on a worker task. For CoinwayPay it polls the payment state
 * while a web window is open. It then either records the receipts and the last successful terminal
 * payment, or shows the failure and calls RunPaymentFailed. Card events feed
 * DisplayCustomerCredit, which stores the card balance in GlobalVars.Billing and stamps
 * lastDisplay; the clear-display timer reads lastDisplay and blnBillDisplay to blank the pole
 * display three seconds later. Most members share state through GlobalVars Setting, Billing and
 * Customer rather than through parameters.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Windows.Forms;
using System.Linq.Expressions;

using cardsandkeys;

using privitix.classes;
using privitix.classes.entity;
using drawer;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using Microsoft.Web.WebView2.Core;
#endregion

namespace privitix
{
    public partial class frmTouchMe : Form
    {
        /// <summary>
        /// Success and failure both end here: each path clears _cardPaymentIsRunning, shows a
        /// coloured result on lblDescr for a configured pause, and logs the end event with
        /// "success" or "failed". Any exception thrown inside, including the CoinwayPay aborts, is
        /// turned into the failure display rather than passed to the caller.
        /// </summary>
        private async Task DoCardPaymentAsync(ucCardsAndKeys CardControl, PaymentItem CardPaymentItem, bool ContinuePaymentsOnSuccess)
        {
            try
            {
                Log.TrackEventStart("DoCardPayment");
                this.lblDescr.Text = "Zahlungvorgang gestartet...";

                // Terminal address and the Running flag are set only with auto close, and only
                // when the control has the same type as ucCashlessPayment. The same condition
                // closes the control again at the end of both the success and the failure path.
                if (GlobalVars.Setting.PaymentAutoClose)
                    if (CardControl.type == this.ucCashlessPayment.type)
                    {
                        CardControl.TerminalIP = GlobalVars.Setting.PaymentTerminalIP;
                        CardControl.TerminalPort = GlobalVars.Setting.PaymentTerminalPort;
                        CardControl.Running = true;
                    }
                CardControl.PaymentResult = CardPaymentItem.PaymentResult;

                // Amount selects the direction: a positive amount is charged with decrease, a
                // negative one is refunded with increase. An amount of exactly zero touches
                // neither and goes straight on to the success path, unless the control is
                // CoinwayPay.
                if (CardPaymentItem.Amount > 0)
                {
                    // The card call runs on a pool thread and is awaited, so the UI thread is not
                    // held while the terminal works. Amounts are passed in cents: 12.34 becomes
                    // 1234, and Convert.ToInt32 rounds rather than truncates.
                    var UpdateCardTask = Task.Run(() =>
                    {
                        return CardControl.decrease(Convert.ToInt32(CardPaymentItem.Amount * 100));
                    });

                    await UpdateCardTask;
                }
                else if (CardPaymentItem.Amount < 0)
                {
                    // A refund carries the billing request number as its referenced invoice, but
                    // only when one has been entered; both null and empty are skipped.
                    if (GlobalVars.Billing.RequestNumber != String.Empty && GlobalVars.Billing.RequestNumber != null)
                        CardControl.ReferencingInvoiceNumber = GlobalVars.Billing.RequestNumber;

                    // yn29 refunds need the date of the original transaction. The dialog opens
                    // with today's date. If the dialog has already disposed itself on close, today
                    // is used instead of its value.
                    if (CardControl.type == cardsandkeys.CardType.yn29)
                    {
                        frmDate frm = new frmDate();
                        frm.Date = System.DateTime.Today;
                        frm.ShowDialog();
                        if (!frm.IsDisposed)
                        {
                            CardControl.OriginalTrxDate = frm.Date;
                            frm.Dispose();
                        }
                        else
                            CardControl.OriginalTrxDate = System.DateTime.Today;
                    }
                    var UpdateCardTask = Task.Run(() =>
                    {
                        // The amount is negated so increase gets a positive cent value; for
                        // example -5.50 becomes 550.
                        return CardControl.increase(Convert.ToInt32(-CardPaymentItem.Amount * 100));
                    });

                    await UpdateCardTask;
                }

                // For CoinwayPay the card call above only starts the payment. The result comes
                // from the response's redirect page and from polling GetPaymentState until a final
                // state is known.
                if (CardControl.type == CardType.CoinwayPay)
                {
                    CoinwayPayPaymentResponse res = CardControl.GetPaymentResponse();

                    frmWeb frm = new frmWeb();
                    frm.Url = res.RedirectUrl;
                    if (!Debugger.IsAttached)
                        frm.TopMost = true;
                    // A negative InfoMonitorIndex means no separate info monitor is set, so the
                    // web window opens on the main monitor index.
                    frm.MonitorIndex = ((GlobalVars.InfoMonitorIndex < 0) ? GlobalVars.MonitorIndex : GlobalVars.InfoMonitorIndex);
                    frm.Show();

                    bool paymentStateKnown = false;
                    // Unrecognised states keep the loop polling. Only "Received" ends it normally;
                    // every other listed state disposes the window and throws, with the message
                    // shown on the failure path.
                    while (!paymentStateKnown)
                    {
                        if (frm.IsDisposed || frm.CancelButtonClicked)
                        {
                            //the user closed the WebBrowser manually
                            paymentStateKnown = true;
                            // If the window was closed without the cancel button, the state is
                            // queried once, and only a received payment continues down the
                            // success path. Every other case raises the abort.
                            if (!frm.CancelButtonClicked && CardControl.GetPaymentState().PaymentResult().State == "Received") break;
                            frm.Dispose();

                            throw new Exception("Zahlung abgebrochen");
                        }

                        // DoEvents keeps the web window and the form responsive between polls.
                        // Each pass then waits two seconds before asking for the state again.
                        Application.DoEvents();
                        Thread.Sleep(2000);

                        CoinwayPayStateResponse stateRes = CardControl.GetPaymentState();
                        if (stateRes.PaymentResult().State == "Received")
                        {
                            paymentStateKnown = true;
                        }
                        else if (stateRes.PaymentResult().State == "Cancelled")
                        {
                            paymentStateKnown = true;
                            frm.Dispose();

                            throw new Exception("Zahlung abgebrochen");
                        }
                        else if (stateRes.PaymentResult().State == "Timeout")
                        {
                            paymentStateKnown = true;
                            frm.Dispose();

                            throw new Exception("Zahlung abgebrochen Timeout");
                        }
                        else if (stateRes.PaymentResult().State == "InvalidAmount")
                        {
                            paymentStateKnown = true;
                            frm.Dispose();

                            throw new Exception("Zahlung abgebrochen\nBetrag ungültig");
                        }
                        else if (stateRes.PaymentResult().State == "ExceedDailyLimit")
                        {
                            paymentStateKnown = true;
                            frm.Dispose();

                            throw new Exception("Zahlung abgebrochen\nTageslimit überschritten");
                        }
                        else if (stateRes.PaymentResult().State == "ExceedSessionLimit")
                        {
                            paymentStateKnown = true;
                            frm.Dispose();

                            throw new Exception("Zahlung abgebrochen\nSessionlimit überschritten");
                        }
                    }

                    // Reached after "Received", either from polling or from the break above when
                    // the user closed the window after paying.
                    frm.Dispose();
                }

                // Kept so the last successful terminal payment (invoice number, amount, time) can
                // be read after this method returns.
                _lastSuccessFullTerminalPayment.InvoiceNr = CardControl.InvoiceNr;
                _lastSuccessFullTerminalPayment.Amount = CardPaymentItem.Amount;
                _lastSuccessFullTerminalPayment.TransactionDate = DateTime.Now;

                // Receipts are appended, so several card payments on one bill accumulate both
                // receipt texts. Transaction id and terminal signature are overwritten by the
                // latest payment.
                GlobalVars.Billing.MerchantReceipt += CardControl.MerchantReceipt;
                GlobalVars.Billing.CustomerReceipt += CardControl.CustomerReceipt;
                GlobalVars.Billing.TransactionId = CardControl.TransactionId;
                GlobalVars.Billing.TerminalSignature = CardControl.TerminalSignature;
                // The new card balance is shown on the control's second line in #,##0.00 format,
                // for example 1234.5 as "1,234.50" under an invariant-style culture.
                CardControl.Line2 = "Saldo: " + CardControl.Amount.ToString("#,##0.00");

                lblDisplay.Left = this.Left + 50;
                lblDisplay.Top = this.Top + 50;

                this.lblDescr.Text += "\nTRANSAKTION ERFOLGREICH";
                this.lblDescr.ForeColor = Color.White;
                this.lblDescr.BackColor = Color.Green;
                this.lblDescr.Visible = true;
                // Refresh paints the green label before the sleep, which keeps it on screen for
                // PaymentSuccessTimeout milliseconds before the default colours return.
                this.lblDescr.Refresh();
                System.Threading.Thread.Sleep(GlobalVars.Setting.PaymentSuccessTimeout);
                this.lblDescr.BackColor = GlobalVars.Setting.BackColor;
                this.lblDescr.ForeColor = GlobalVars.Setting.DefaultForeColor;
                GlobalVars.Billing.ForceBilling = true;
                CardPaymentItem.PaymentSucceed = true;
                if (GlobalVars.Setting.PaymentAutoClose)
                    if (CardControl.type == this.ucCashlessPayment.type)
                        CardControl.Close();

                // DoPayments is called only when the caller asks to continue after success.
                // _cardPaymentIsRunning is cleared only after it returns.
                if (ContinuePaymentsOnSuccess)
                    DoPayments();
                _cardPaymentIsRunning = false;

                Log.TrackEventEnd("DoCardPayment", new Dictionary<string, string> { { "CardPayment", "success" } });
            }
            catch (Exception ex)
            {
                // The exception message becomes the first line of the failure text, for example
                // "Zahlung abgebrochen Timeout", followed by the failed marker.
                lblDescr.Text = ex.Message;
                lblDescr.BringToFront();

                lblDisplay.Left = this.Left + 50;
                lblDisplay.Top = this.Top + 50;

                this.lblDescr.Text += "\nTRANSAKTION FEHLGESCHLAGEN";
                this.lblDescr.ForeColor = Color.White;
                this.lblDescr.BackColor = Color.DarkRed;
                this.lblDescr.Visible = true;
                this.lblDescr.Refresh();
                System.Threading.Thread.Sleep(GlobalVars.Setting.PaymentErrorTimeout);
                this.lblDescr.BackColor = GlobalVars.Setting.BackColor;
                this.lblDescr.ForeColor = GlobalVars.Setting.DefaultForeColor;
                // Marks that an error was already shown and stops the running bill before
                // RunPaymentFailed handles the rest.
                _paymentErrorMessageDisplayed = true;
                GlobalVars.Billing.RunningBill = false;
                this.RunPaymentFailed();

                _cardPaymentIsRunning = false;
                if (GlobalVars.Setting.PaymentAutoClose)
                    if (CardControl.type == this.ucCashlessPayment.type)
                        CardControl.Close();
                Log.TrackEventEnd("DoCardPayment", new Dictionary<string, string> { { "CardPayment", "failed" } });
            }
        }
        /// <summary>
        /// Opens the cash drawer only when the drawer event setting is 1 and the payment category
        /// asks for it. Errors are logged and not passed on, so a drawer failure does not interrupt
        /// payment handling.
        /// </summary>
        private void OpenDrawer(PaymentCategory PaymentCategoryItem)
        {
            try
            {
                if (privitix.classes.GlobalVars.Setting.DrawerOpenEvent == 1)
                    if (PaymentCategoryItem.OpenDrawer)
                        GlobalVars.Billing.OpenDrawer();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".OpenDrawer");
            }
        }

        /// <summary>
        /// Starts the program that the settings configure for index i, in a minimised window. The
        /// proc field is reused, and EnableRaisingEvents false means no Exited event is raised for
        /// it.
        /// </summary>
        private void procstart(Int16 i)
        {

            Log.LogInfo("procstart", this.Name);
            proc.EnableRaisingEvents = false;
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
            proc.StartInfo.FileName = privitix.classes.GlobalVars.Setting.ProcessFileName(i);
            proc.Start();

        }
        #region Kundenguthaben ausgeben
        /// <summary>
        /// Returns early on a mobile host with a locked till. Otherwise the card balance is always
        /// copied to Billing.AvailableAmountOnCard, even when the amount display itself is turned
        /// off.
        /// </summary>
        private void DisplayCustomerCredit()
        {
            if (GlobalVars.Setting.IsMobileHost && GlobalVars.Setting.MobileLockTill) return;

            Log.LogInfo("DisplayCustomerCredit", this.Name);

            if (privitix.classes.GlobalVars.Setting.DisplayAvailableAmount)
            {
                if (privitix.classes.GlobalVars.Setting.UseInfoForm)
                    GlobalVars.InfoForm.AmountOnCard = ucCardsAndKeys1.Amount;
                // The timestamp is read by timClearDisplay_Elapsed, which clears the displays once
                // three seconds have passed since this point.
                this.lastDisplay = System.DateTime.Now;
                this.lblCustomer.Text = GlobalVars.Customer.ContactCode + "\nGuthaben: " + ucCardsAndKeys1.Amount.ToString("#,##0.00");
                try
                {
                    // Both pole display lines are padded on the left to 20 characters, which
                    // right-aligns the text. Display errors are swallowed so a missing display
                    // does not stop the balance update.
                    GlobalVars.Display.EpsonDisplay.TransmitLine("Betrag auf Karte".PadLeft(20, ' '));
                    GlobalVars.Display.EpsonDisplay.TransmitLine(ucCardsAndKeys1.Amount.ToString("#,##0.00").PadLeft(20, ' '));
                }
                catch { }
            }
            GlobalVars.Billing.AvailableAmountOnCard = ucCardsAndKeys1.Amount;

            // When checkOnIncrease is set, a balance outside the control's minAmount to maxAmount
            // range only raises an information message; nothing else is blocked or changed.
            if (privitix.classes.GlobalVars.Setting.checkOnIncrease)
            {
                if (GlobalVars.Billing.AvailableAmountOnCard < (decimal)ucCardsAndKeys1.minAmount || GlobalVars.Billing.AvailableAmountOnCard > (decimal)ucCardsAndKeys1.maxAmount)
                    MessageBox.Show("Ungültiger Betrag auf Karte.\nBitte leeren Sie die Karte, und kassieren Sie den Fehlbetrag.", "Betrag prüfen", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #endregion
        /// <summary>
        /// With the info form in use, a known customer is shown as ContactCode followed by
        /// IdentityNr, and no customer clears the person text.
        /// </summary>
        private void DisplayLogin()
        {
            Log.LogInfo("DisplayLogin", this.Name);

            if (GlobalVars.Setting.UseInfoForm)
            {
                if (GlobalVars.Customer.Exists)
                    privitix.classes.GlobalVars.InfoForm.Person = privitix.classes.GlobalVars.Customer.EmployeeData["ContactCode"].ToString() + " " + privitix.classes.GlobalVars.Customer.IdentityNr;
                else privitix.classes.GlobalVars.InfoForm.Person = "";
            }
        }

        /// <summary>
        /// Adds every preorder of the given identity number as a menu with quantity 1. Errors are
        /// logged and do not reach the caller.
        /// </summary>
        private void AddPreorder(string IdentityNR)
        {
            Log.LogInfo("AddPreorder", this.Name);

            try
            {
                if (GlobalVars.DataBase.Preorder != null)
                {
                    // Single quotes are doubled because the value is embedded in a
                    // DataTable.Select filter string. A null identity turns into an empty string
                    // in the concatenation and matches IdentityNr=''.
                    string identityFilter = IdentityNR == null ? null : IdentityNR.Replace("'", "''");
                    DataRow[] preorderRows;
                    // With both pickup settings above zero, only preorders whose rotation time
                    // lies in a window around now are taken. Otherwise all of the identity's
                    // preorders are taken. Example: at 12:00 with PickUpRange 30 and
                    // PickUpRangeStart 15, rows from 11:30 to 12:15 match.
                    if (GlobalVars.Setting.PickUpRange > 0 && GlobalVars.Setting.PickUpRangeStart > 0)
                    {
                        DateTime rangeEnd = DateTime.Now.AddMinutes((double)GlobalVars.Setting.PickUpRangeStart);
                        DateTime rangeStart = DateTime.Now.AddMinutes((double)(-GlobalVars.Setting.PickUpRange));
                        // Both bounds carry the date 01/01/1900, so only the time of day in
                        // rotationtime is compared.
                        preorderRows = GlobalVars.DataBase.Preorder.Select("IdentityNr='" + identityFilter + "' AND rotationtime<='01/01/1900 " + rangeEnd.ToString("HH:mm") + "' AND rotationtime>='01/01/1900 " + rangeStart.ToString("HH:mm") + "'");
                    }
                    else
                        preorderRows = GlobalVars.DataBase.Preorder.Select("IdentityNr='" + identityFilter + "'");

                    // Tare is reset and the tare button relabelled before the menus are added.
                    // SetupControlsAfterAddMenue runs even when no row matched.
                    GlobalVars.Billing.TareWeight = 0;
                    uctmBillingButtons.ButtonText(1013, "Tara");
                    for (int i = 0; i < preorderRows.Length; i++)
                    {
                        int idMenue = Convert.ToInt32(preorderRows[i]["IDM"]);
                        string menueName = preorderRows[i]["BM"].ToString();
                        GlobalVars.Billing.AddMenue(idMenue, 1, "ID_BuffetMenue", menueName, false, null, false, null, false, null, 0, null, null, false, false);
                    }
                    SetupControlsAfterAddMenue();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".AddPreorder");
            }
        }

        #region Bonbuchung
        /// <summary>
        /// Kassenbuchung durchführen, ohne Rückfrage
        /// </summary>
        private bool TableBook(bool bIsCustomer = false, bool addToTemporaryQuery = false)
        {
            Log.LogInfo("TableBook", this.Name);

            try
            {
                // Books the current bill with status Classic. The bill is deleted only when it is
                // not being added to the temporary query, so that case keeps it. A false result or
                // any exception returns false, and the cursor is reset in both the success and the
                // error case.
                if (GlobalVars.Billing.TableBook(bIsCustomer, Billing.BookingStatus.Classic, addToTemporaryQuery))
                {
                    if (!addToTemporaryQuery)
                        DeleteBill();
                    this.Focus();

                    Cursor.Current = Cursors.Default;
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                Cursor.Current = Cursors.Default;
                Log.LogError(ex, "frmTouchMe TableBook");
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Acts only for the "quick" card type. An IDNR longer than one character counts as a card
        /// present and loads its balance, including the before-paying snapshot. Anything shorter
        /// resets both amounts to zero and shows the ready text. Both cases then rebuild payment
        /// state and rebate buttons.
        /// </summary>
        private void ucCardsAndKeys1_IDNRChanged(object sender, cardsandkeys.IDNRChangedEventArgs e)
        {
            Log.LogInfo("ucCardsAndKeys1_IDNRChanged", this.Name);
            if (GlobalVars.Setting.CardType == "quick")
            {
                if (e.IDNR.Length > 1)
                {
                    lblCustomer.Text = "QUICK KARTE";
                    GlobalVars.Billing.AvailableAmountOnCard = ucCardsAndKeys1.Amount;
                    GlobalVars.Billing.AvailableAmountOnCardBeforePaying = GlobalVars.Billing.AvailableAmountOnCard;
                    strIDNR = ucCardsAndKeys1.IDNR;
                    DisplayCustomerCredit();
                }
                else
                {
                    GlobalVars.Billing.AvailableAmountOnCard = 0;
                    GlobalVars.Billing.AvailableAmountOnCardBeforePaying = 0;
                    strIDNR = ucCardsAndKeys1.IDNR;
                    lblCustomer.Text = "";
                    lblDisplay.Text = "Betriebsbereit";
                }
                InitPayment();
                CreateRebateButtons();
            }
        }

        private void timClearDisplay_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Nothing is done while the program is closing or a bill is running, so an open bill's
            // display is never cleared by this timer.
            if (GlobalVars.IsClosing || GlobalVars.Billing.RunningBill)
                return;

            // Clears the displays once the last output is more than three seconds old. Setting
            // blnBillDisplay then stops this block from repeating until other code resets the
            // flag.
            if (!blnBillDisplay && lastDisplay.AddSeconds(3) < DateTime.Now)
            {
                try
                {
                    Log.LogInfo("timClearDisplay_Elapsed", this.Name);
                    GlobalVars.Display.EpsonDisplay.ClearDisplay();
                    ucCardsAndKeys1.Line1 = GlobalVars.Setting.Line1;
                    ucCardsAndKeys1.Line2 = GlobalVars.Setting.Line2;
                }
                catch { }

                if (GlobalVars.Setting.UseInfoForm)
                    GlobalVars.InfoForm.ClearDisplay();

                blnBillDisplay = true;
            }

            // The info screen is set up again when it was not found, or when this form sits at the
            // same left position as the info form.
            if (GlobalVars.Setting.UseInfoForm)
                if (!GlobalVars.Setting.InfoFormFound || this.Left == GlobalVars.InfoForm.Left)
                {
                    SetupInfoScreen();
                }

            if (GlobalVars.Setting.PreventSleep)
                Utils.PreventSleep();

            #region LogDatei abgleich FiskalTrust
            // With no sale data pending and a positive interval, a zero bill is created once
            // LastBill is older than the interval. Example: interval 60 and last bill at 10:00
            // trigger at the first tick after 11:00.
            if (GlobalVars.DataBase.SaleDataCount == 0)
            {
                if (GlobalVars.Setting.FiskalTrustZeroBillIntervall > 0)
                {
                    if (GlobalVars.Billing.LastBill.AddMinutes(GlobalVars.Setting.FiskalTrustZeroBillIntervall) < DateTime.Now)
                    {
                        GlobalVars.Billing.ZeroBillRequired = 64;
                        GlobalVars.Billing.CreateZeroBill(Billing.ReceiptCase.Null);
                    }
                }
            }
            #endregion LogDatei abgleich FiskalTrust
        }

        /// <summary>
        /// Prints a single card top-up slip: the configured header, the booking time, the customer
        /// or anonymous card number, and the card amount before and after the booking. HasMorePages
        /// is never set, so printing ends after this page.
        /// </summary>
        private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)
        {
            int colpieces = GlobalVars.Setting.colspieces;
            int colmenuedesc = GlobalVars.Setting.colsmenuedesc;
            int colprice = GlobalVars.Setting.colsprice;


            // The column header line is built from the configured captions and widths only to
            // measure a line width with the regular font.
            string MenueLine = GlobalVars.Setting.descrpieces.PadLeft(colpieces, ' ') + "  "
                                         + GlobalVars.Setting.descrmenuedesc.PadRight(colmenuedesc, ' ')
                                         + GlobalVars.Setting.descrprice.PadLeft(colprice, ' ');


            Font font1 = new Font(GlobalVars.Setting.PrintFontName, GlobalVars.Setting.HeaderFontSize, FontStyle.Bold);
            Font font = new Font(GlobalVars.Setting.FontName, GlobalVars.Setting.FontSize);
            Font font2 = new Font(GlobalVars.Setting.FontName, GlobalVars.Setting.FontSize, FontStyle.Bold);

            SizeF bsize = e.Graphics.MeasureString(MenueLine, font);
            int nLeft = e.MarginBounds.Left;
            int nTop = e.MarginBounds.Top;
            // Nutze Genutzte Zeilenbreite , da alle Zeilen gleich breit
            int nWidth = (int)bsize.Width;

            int nYPos = nTop;
            int nLineSpace = GlobalVars.Setting.LineSpace;


            string strHeader = GlobalVars.Setting.InvPrintOutHeader;

            e.Graphics.DrawString(strHeader, font1, System.Drawing.Brushes.Black, nLeft, nYPos);
            // Every printed line moves the y position down by the header font's height plus the
            // configured LineSpace.
            nYPos += (int)(font1.GetHeight()) + nLineSpace;

            strHeader = "Kartenaufbuchung: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            e.Graphics.DrawString(strHeader, font1, System.Drawing.Brushes.Black, nLeft, nYPos);
            nYPos += (int)(font1.GetHeight()) + nLineSpace;

            // A known customer prints name and ID number from the employee data. Without one, the
            // raw card IDNR is printed only when anonymous payment is enabled.
            if (GlobalVars.Customer.Exists)
            {
                strHeader = "Name: " + GlobalVars.Customer.EmployeeData["ContactCode"].ToString();
                e.Graphics.DrawString(strHeader, font1, System.Drawing.Brushes.Black, nLeft, nYPos);
                nYPos += (int)(font1.GetHeight()) + nLineSpace;

                strHeader = "AusweisNr: " + GlobalVars.Customer.EmployeeData["IdentityNr"].ToString();
                e.Graphics.DrawString(strHeader, font1, System.Drawing.Brushes.Black, nLeft, nYPos);
                nYPos += (int)(font1.GetHeight()) + nLineSpace;
            }
            else if (GlobalVars.Setting.anonymous_payment)
            {
                strHeader = "AusweisNr: " + ucCardsAndKeys1.IDNR;
                e.Graphics.DrawString(strHeader, font1, System.Drawing.Brushes.Black, nLeft, nYPos);
                nYPos += (int)(font1.GetHeight()) + nLineSpace;
            }

            strHeader = "Betrag vor Buchung: " + GlobalVars.Billing.PreviousAmountOnCard.ToString("#,##0.00") + " €";
            e.Graphics.DrawString(strHeader, font1, System.Drawing.Brushes.Black, nLeft, nYPos);
            nYPos += (int)(font1.GetHeight()) + nLineSpace;

            strHeader = "Betrag nach Buchung: " + GlobalVars.Billing.AvailableAmountOnCard.ToString("#,##0.00") + " €";
            e.Graphics.DrawString(strHeader, font1, System.Drawing.Brushes.Black, nLeft, nYPos);
            nYPos += (int)(font1.GetHeight()) + nLineSpace;
        }

        #region ucCardsAndKeys1_Display
        /// <summary>
        /// Mirrors the text reported by the card control onto lblDisplay.
        /// </summary>
        private void ucCardsAndKeys1_Display(object sender, cardsandkeys.DisplayEventArgs e)
        {
            Log.LogInfo("ucCardsAndKeys1_Display", this.Name);
            this.lblDisplay.Text = e.Text;
        }
        #endregion
        #region GetRequestInformation
        /// <summary>
        /// Opens the request dialog prefilled with the current request number, date and note. The
        /// values are copied back and the number is appended to lblCustomer only when the dialog
        /// has not disposed itself; errors are logged.
        /// </summary>
        private void GetRequestInformation()
        {
            try
            {
                Log.LogInfo("GetRequestInformation", this.Name);

                GlobalVars.Action();

                frmRequestNumber frm = new frmRequestNumber();
                frm.RequestNumber = privitix.classes.GlobalVars.Billing.RequestNumber;
                frm.RequestDate = privitix.classes.GlobalVars.Billing.RequestDate;
                frm.RequestNote = privitix.classes.GlobalVars.Billing.RequestNote;
                frm.ShowDialog();
                if (!frm.IsDisposed)
                {
                    GlobalVars.Billing.RequestNumber = frm.RequestNumber;
                    GlobalVars.Billing.RequestDate = frm.RequestDate;
                    GlobalVars.Billing.RequestNote = frm.RequestNote;
                    this.lblCustomer.Text += " (" + privitix.classes.GlobalVars.Billing.RequestNumber + ")";
                    frm.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.GetRequestInformation");
            }
        }
        #endregion
        /// <summary>
        /// Imports the files through hc150 for the configured database user and restaurant. A
        /// failure count above zero always shows an error box. The success message is shown only
        /// when Message is true, so the timer's silent call stays quiet unless a file fails.
        /// </summary>
        private void importHC150(bool Message)
        {
            Log.LogInfo("importHC150", this.Name);

            hc150 hc150 = new hc150();
            hc150.DBUser = privitix.classes.GlobalVars.Setting.DatabaseUser;
            hc150.ID_Restaurant = GlobalVars.Setting.RestaurantId;
            hc150.ImportFiles();
            string strMessage = "Es wurden " + hc150.CountImported.ToString() + " Dateien importiert.";
            if (hc150.CountNotImported > 0)
            {
                strMessage += "\nEs konnten " + hc150.CountNotImported.ToString() + " Dateien nicht importiert werden.";
                MessageBox.Show(strMessage, "Fehler beim Automatenimport", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                if (Message == true)
                    MessageBox.Show(strMessage, "Automatenimport", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            hc150 = null;
        }
        /// <summary>
        /// The periodic import is skipped while a bill is running.
        /// </summary>
        private void timCheckHC150_Tick(object sender, EventArgs e)
        {
            if (!GlobalVars.Billing.RunningBill)
            {
                Log.LogInfo("timCheckHC150_Tick", this.Name);
                importHC150(false);
            }
        }

        private void ucEGRebate_Clicked(object sender, touchme.ClickedEventArgs e)
        {
            Log.LogInfo("ucEGRebate_Clicked", this.Name);

            try
            {
                // The clicked button id is scaled down by 10000, so an id of 1500 gives a rebate
                // of 0.15.
                GlobalVars.Billing.Rebate = (Convert.ToDecimal(e.IDClicked) / 10000) + 0;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".ucEGRebate_Clicked");
            }
        }
        /// <summary>
        /// Focuses and selects the pieces box when it is visible, unless the program is closing or
        /// the card type is a barcode scanner. In either of those cases focus goes to the card
        /// control instead.
        /// </summary>
        private void pcsFocus()
        {
            Log.LogInfo("pcsFocus", this.Name);
            if (GlobalVars.IsClosing == false && GlobalVars.Setting.CardType.ToLower() != "barcodescanner")
            {

                try // Wenn dieser Try bleibt, sind Fehler nicht mehr nachvollziehbar, bei Eingabe der PCs nach Chipkarte obwohl Setting keine Eingabe zulässt bzw Scanner Eingabe
                {
                    if (txtPcs.Visible == true)
                    {
                        txtPcs.Focus();
                        txtPcs.SelectAll();
                    }
                }
                catch { }
            }
            else
            {
                ucCardsAndKeys1.setFocus();
            }
        }
    }
}
