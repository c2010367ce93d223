/*
 * Runs the payment side of the sales form. InitPayment lays out one button per payment category
 * while an amount is still open. CreateBill checks pax and the cart, locks the entry controls and
 * hands over to DoPayments. DoPayments books each unpaid payment item through a terminal control,
 * a stored-value card or directly, then ends in RunPaymentSucceed or RunPaymentFailed, and both of
 * those finish in CreateBillFinished, which restores the screen. DeleteBill resets the cart, the
 * customer and every displayed total. These methods share _currentPaymentControl,
 * _paymentErrorMessageDisplayed and GlobalVars.Billing.RunningBill, so the order in which they set
 * and clear these fields matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Web.Services.Description;
using System.Windows.Forms;
using System.Xml.Serialization;
using cardsandkeys;
using privitix.classes;
using privitix.classes.entity;
using privitix.forms;
using DataSetHelper;
using drawer;
using epsondisplay;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using Newtonsoft.Json;
using touchme;
using Utils = privitix.classes.Utils;

namespace privitix
{
    public partial class frmTouchMe : Form
    {
		/// <summary>
		/// Rebuilds the payment-button grid. The old buttons are always destroyed first, so when
		/// nothing is left to pay the grid stays empty.
		/// </summary>
		private void InitPayment()
		{
			try
			{
				Log.LogInfo("InitPayment", Name);
				Log.TrackEventStart("InitPayment");
				uctmPayment.DestroyButtons();
				// Open amount is Total minus SupportTotal minus PaymentTotal. For example, 30.00 -
				// 5.00 - 25.00 = 0, so no buttons are created.
				if (GlobalVars.Billing.Total - GlobalVars.Billing.SupportTotal - GlobalVars.Billing.PaymentTotal != 0m)
				{
					_ = GlobalVars.Billing.AvailableAmountOnCard;
					List<TouchButton> payList = new List<TouchButton>();
					payList = GlobalVars.DataBase.GetPaymentButtons();
					int pColumns = GlobalVars.Setting.PayColumns;
					// With PayColumns 4 and 3 buttons, the grid is 3 columns and 1 row. With 10
					// buttons it is 4 columns and Ceiling(10/4) = 3 rows, the last row holding 2
					// buttons.
					if (pColumns > payList.Count)
					{
						uctmPayment.Columns = (short)payList.Count;
						uctmPayment.Rows = 1;
					}
					else
					{
						uctmPayment.Columns = (short)pColumns;
						uctmPayment.Rows = (short)Math.Ceiling((decimal)payList.Count / (decimal)pColumns);
					}
					uctmPayment.CreateButtons(payList);
				}
                Log.TrackEventEnd("InitPayment");
            }
			catch (Exception ex2)
			{
				// Failures are logged, and the grid may then be left partly built or empty.
				Log.LogError(ex2, Name + ".InitPayment", true);
            }
		}
        /// <summary>
        /// Passes the time-check flag unchanged to the web transfer's preorder request.
        /// </summary>
        private void getPreorder(bool bCheckTime)
        {
            Log.LogInfo("getPreorder", Name);
            GlobalVars.WebTransfer.GetPreorder(bCheckTime);
        }

        /// <summary>
        /// Loads aoc.xml from the folder that holds the database file into dsAoC, but only when the
        /// file exists and was written after midnight seven days ago. Otherwise dsAoC keeps
        /// whatever it held before.
        /// </summary>
        private void getCardData()
        {
            Log.LogInfo("getCardData", Name);
            FileInfo fi = new FileInfo(GlobalVars.Setting.DatabaseFullPath);
            fi = new FileInfo(fi.Directory.ToString() + "\\aoc.xml");
            if (fi.Exists)
            {
                if (fi.LastWriteTime > DateTime.Today.AddDays(-7))
                {
                    dsAoC = null;
                    dsAoC = new DataSet();
                    // The schema is read into an empty table first so the column types can still
                    // be changed. Setting DataType after rows exist would not be possible, and
                    // then mDate and Amount would load as their schema types rather than DateTime
                    // and Decimal.
                    dsAoC.ReadXmlSchema(fi.FullName);
                    dsAoC.Tables[0].Columns["mDate"].DataType = System.Type.GetType("System.DateTime");
                    dsAoC.Tables[0].Columns["Amount"].DataType = System.Type.GetType("System.Decimal");
                    dsAoC.ReadXml(fi.FullName);
                }
            }
        }

        /// <summary>
        /// Sets how many times the next bill is repeated. A confirmed count above 1 is stored, a
        /// count of 1, a declined prompt or a disposed dialog gives 1, and a count above
        /// MaxBillRepeats only shows a message and leaves BillRepeater unchanged.
        /// </summary>
        private void BillRepeater()
        {
            try
            {
                frmNumber numEntry = new frmNumber();
                numEntry.ProductText = null;
                numEntry.HasPrice = false;
                numEntry.ShowDialog();
                if (!numEntry.IsDisposed)
                {
                    int pieces = (int)numEntry.Pieces;
                    // With MaxBillRepeats 10, an entry of 12 is refused here, and an entry of 3
                    // leads to a yes/no prompt.
                    if (pieces > GlobalVars.Setting.MaxBillRepeats)
                    {
                        MessageBox.Show("Es können nicht mehr als\n<pieces/> Rechnungen wiederholt werden".Replace("<pieces/>", GlobalVars.Setting.MaxBillRepeats.ToString()));
                    }
                    else if (pieces > 1 && MessageBox.Show("Wollen Sie die nächste Rechnung\n<pieces/> mal erstellen?".Replace("<pieces/>", pieces.ToString()), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        GlobalVars.Billing.BillRepeater = (int)numEntry.Pieces;
                    }
                    else
                    {
                        GlobalVars.Billing.BillRepeater = 1;
                    }
                }
                else
                {
                    GlobalVars.Billing.BillRepeater = 1;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.BillRepeater", true);
            }
        }
        /// <summary>
        /// Asks each configured terminal control to print its last receipt again. The two controls
        /// are checked separately, so one or both may print.
        /// </summary>
        private void RepeatTerminalReceipt()
        {
            try
            {
                if (ucCashlessPayment != null && ucCashlessPayment.RepeatSupported)
                {
                    ucCashlessPayment.RepeatReceipt();
                }
                if (ucCashlessPayment2 != null && ucCashlessPayment2.RepeatSupported)
                {
                    ucCashlessPayment2.RepeatReceipt();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".RepeatTerminalReceipt", true);
            }
        }
        /// <summary>
        /// Validates and starts booking the current bill. It returns false when pax or the cart
        /// check fails, or on an exception. Once DoPayments has been called it returns true
        /// whatever DoPayments returned, so true means payment processing ran, not that the bill
        /// was booked.
        /// </summary>
        private bool CreateBill()
        {
            _paymentErrorMessageDisplayed = false;
            Log.LogInfo("CreateBill", Name);
            Log.TrackEventStart("CreateBill");
            try
            {
                lblDescr.Text = "Die Rechnung wird verbucht. Bitte warten Sie einen Augenblick";
                lblDescr.Visible = true;
                lblDescr.BringToFront();
                this.Refresh();
                // Totals are recalculated before any check, so the invoice-number test and the
                // payment loop see current values.
                GlobalVars.Billing.CalculateTotal();
                // With an interval of 50, the warning runs for invoice numbers 50, 100, 150 and so
                // on. An interval of 0 or less turns the warning off.
                if (GlobalVars.Setting.WarningBeforeBillInterval > 0 && GlobalVars.Billing.CurrentInvoiceNumber % GlobalVars.Setting.WarningBeforeBillInterval == 0L)
                {
                    RunWarning();
                }
                if (GlobalVars.Setting.RecordPax && GlobalVars.Billing.CurrentSoldCategory == Billing.SoldCategory.Verkauf)
                {
                    int pax = 0;
                    // Empty or non-numeric text makes TryParse give 0, which is refused just like
                    // an explicit 0.
                    int.TryParse(txtPax.Text, out pax);
                    if(pax == 0)
                    {
                        Utils.ShowMessage("Sie müssen mindestens einen Kunden/Pax eintragen!");
                        // Points the on-screen number pad back at the pax field so the user can
                        // enter a value straight away.
                        sLastFocusedControl = "txtPax";
                        bFirstNumberClick = true;
                        txtPax.Text = "0";
                        return false;
                    }
                    GlobalVars.Billing.Pax = pax;
                }
                if (!GlobalVars.Billing.CurrentCart.CreateBillCheck)
                {
                    Utils.ShowMessage(GlobalVars.ControlSetting.MessageNoBilling, GlobalVars.ControlSetting.MessageTitle);
                    return false;
                }
                // The description label is stretched over the whole form as a busy overlay, and
                // the entry controls are hidden so the cart cannot change while payments run.
                lblDescr.Width = Width;
                lblDescr.Height = Height;
                ucNumbers.Visible = false;
                uctmFilterButtons.Visible = false;
                btnRequest.Visible = false;
                uctmBillingButtons.ButtonVisible(1002, false);
                btnBill.Visible = false;
                ugPayments.Enabled = false;
                btnPrintBill.Visible = false;
                uctmBillingButtons.Refresh();
                this.Refresh();
                DoPayments();
                // Re-enabled here because DoPayments can return early without reaching
                // CreateBillFinished, for example after starting a terminal payment or on an
                // unknown payment category.
                ugPayments.Enabled = true;
                return true;

            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchme.CreateBill", true);
                return false;
            }
            finally
            {
                Log.TrackEventEnd("CreateBill");

            }


        }
        /// <summary>
        /// Books the bill after every payment item has succeeded. It clears the bill on success,
        /// reports and logs the cart on failure, and runs CreateBillFinished in both cases.
        /// </summary>
        private void RunPaymentSucceed()
        {
            if (GlobalVars.Setting.UseInfoForm)
            {
                GlobalVars.InfoForm.CashGiven = GlobalVars.Billing.CashGiven;
                // For example, a tip of 3.00, a cash payment of 42.00 and 50.00 given gives 3 + 42
                // - 50 = -5.00 as ReturnMoney.
                GlobalVars.InfoForm.ReturnMoney = GlobalVars.Billing.Tip + GlobalVars.Billing.CashPayment - GlobalVars.Billing.CashGiven;
            }
            // The clear-display timer stays stopped while the bill is booked and is started again
            // in CreateBillFinished.
            timClearDisplay.Stop();
            _ = GlobalVars.Billing.CurrentSoldCategory;
            // The current stored-value card balance is passed along with the bill.
            if (GlobalVars.Billing.CreateBill(ucCardsAndKeys1.Amount, true, false, null, false))
            {
                DeleteBill();
                ucCardsAndKeys1.ClearAll();
                pnlBilling.Visible = false;
                btnRequest.Visible = false;
                CreateBillFinished();
                if (GlobalVars.Setting.TableFirst)
                {
                    StartSelectTable();
                }
            }
            else
            {
                privitix.classes.Utils.ShowMessage(GlobalVars.ControlSetting.MessageBillingError);
                Log.LogError("Rechnung konnte nicht verbucht werden:XMLDATA:" + GlobalVars.Billing.CurrentCart.ToString(), "frmTouchme.CreateBill.First", true);
                ugPayments.Enabled = true;
                CreateBillFinished();
            }
            // Cleared on both outcomes so no later payment reuses this control.
            _currentPaymentControl = null;
        }
        /// <summary>
        /// Handles any payment that did not complete. It shows the billing error unless DoPayments
        /// already showed its own red error overlay or the host is mobile, logs the cart, the total
        /// and the sale-row count, and restores the screen.
        /// </summary>
        private void RunPaymentFailed()
        {
            _currentPaymentControl = null;
            if (!_paymentErrorMessageDisplayed && !GlobalVars.Setting.IsMobileHost)
            {
                Utils.ShowMessage(GlobalVars.ControlSetting.MessageBillingError);
            }
            Log.LogError("Rechnung konnte nicht verbucht werden:XMLDATA:\n" + GlobalVars.Billing.CurrentCart.ToString() + "\n" + GlobalVars.Billing.Total.ToString() + "\nSaleCount:" + ugtSell.Rows.Count.ToString(), "frmTouchme.CreateBill.Second", true);
            ugPayments.Enabled = true;
            CreateBillFinished();
        }
        /// <summary>
        /// Returns the form to its editable state after a booking attempt. The label text is reset
        /// but the label is hidden, and its width goes back to the main form width minus the
        /// customer panel.
        /// </summary>
        private void CreateBillFinished()
        {
            lblDescr.Text = "Die Rechnung wird verbucht. Bitte warten Sie einen Augenblick";
            lblDescr.Visible = false;
            lblDescr.Width = GlobalVars.MainFormWidth - pnlCustomer.Width;
            btnCancelPayment.Visible = false;
            // Clearing RunningBill marks the end of the booking that DoPayments flagged as
            // running.
            GlobalVars.Billing.RunningBill = false;
            // When payments cover the whole bill (FinalTotal 0) but the bill itself is not empty,
            // the bill button (1002) is shown again.
            if (GlobalVars.Billing.FinalTotal == 0m && GlobalVars.Billing.Total != 0)
            {
                uctmBillingButtons.ButtonVisible(1002, blnVisible: true);
            }
            GlobalVars.Locking.ResetLockTimer();
            pcsFocus();
            SetButtonsVisibleState();
            ugtSell.Enabled = true;
            timClearDisplay.Start();
        }

        /// <summary>
        /// Books the cart as a delivery note instead of taking payments. DoPayments is not
        /// involved. On success the bill and the card display are cleared. On failure the cart is
        /// logged as JSON and false is returned.
        /// </summary>
        private bool CreateDeliveryNote()
        {
            Log.LogInfo("CreateDeliveryNote", Name);
            try
            {
                lblDescr.Visible = true;
                lblDescr.Text = "Lieferschein wird erstellt";
                lblDescr.BringToFront();
                Refresh();
                GlobalVars.Billing.CalculateTotal();
                lblDescr.Width = Width;
                lblDescr.Height = Height;
                ucNumbers.Visible = false;
                uctmFilterButtons.Visible = false;
                btnRequest.Visible = false;
                // Stopped here and started again in the finally block.
                timClearDisplay.Stop();
                if (GlobalVars.DeliveryNote.CreateDeliveryNote())
                {
                    DeleteBill();
                    ucCardsAndKeys1.ClearAll();
                    pnlBilling.Visible = false;
                    btnRequest.Visible = false;
                }
                else
                {
                    MessageBox.Show(GlobalVars.ControlSetting.MessageDeliveryError);
                    Log.LogError("Lieferschein konnte nicht verbucht werden:\n============JSON============\n" + GlobalVars.Billing.CurrentCart.ToJson() + "\n============JSON END============\n", "frmTouchme.CreateDeliveryNote.First", true);
                    ugPayments.Enabled = true;
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchme.CreateBill", true);
                return false;
            }
            finally
            {
                // These steps repeat CreateBillFinished and run on every exit: success, refusal or
                // exception.
                lblDescr.Text = "Die Rechnung wird verbucht. Bitte warten Sie einen Augenblick";
                lblDescr.Visible = false;
                lblDescr.Width = GlobalVars.MainFormWidth - pnlCustomer.Width;
                btnCancelPayment.Visible = false;
                GlobalVars.Billing.RunningBill = false;
                if (GlobalVars.Billing.FinalTotal == 0m && GlobalVars.Billing.Total != 0)
                {
                    uctmBillingButtons.ButtonVisible(1002, blnVisible: true);
                }
                GlobalVars.Locking.ResetLockTimer();
                pcsFocus();
                SetButtonsVisibleState();
                ugtSell.Enabled = true;
                timClearDisplay.Start();
            }
        }

        /// <summary>
        /// Shows the cancel-invoice dialog. The current bill is cleared, and the table selection
        /// reopened if TableFirst is set, only when the dialog is still undisposed after closing. A
        /// dialog that was disposed leaves the current bill as it was.
        /// </summary>
        private void CancelPreviousInvoice()
        {
            frmCancelInvoice frm;
            try
            {
                frm = new frmCancelInvoice();
                frm.ShowDialog();
                if (!frm.IsDisposed)
                {
                    frm.Dispose();
                    DeleteBill();
                    if (GlobalVars.Setting.TableFirst)
                    {
                        StartSelectTable();
                    }
                }
                Focus();
                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex2)
            {
                Log.LogError(ex2, "frmTouchme.CancelPreviousInvoice", true);
            }
        }
        /// <summary>
        /// Resets the form to an empty bill: it clears billing data, the customer (except with NFC
        /// cards), every displayed total, payment state and button captions, then turns the timers
        /// back on and starts kiosk mode.
        /// </summary>
        public void DeleteBill()
        {
            Log.LogInfo("DeleteBill", Name);
            _paymentErrorMessageDisplayed = false;
            GlobalVars.Billing.DeleteBill(true);
            // Menu counters are cleared on a thread-pool task, so this runs alongside the rest of
            // the reset and is not awaited.
            Task.Run(() => ClearCounterOnMenuControls());
            if (GlobalVars.Setting.CardType.ToLower() != "nfc")
            {
                // With card types other than NFC the customer is forgotten along with the bill.
                // With NFC the customer stays and only the balance is refreshed.
                strIDNR = "";
                lblCustomer.Text = "";
                GlobalVars.Customer.Clear();
                GlobalVars.Billing.AvailableAmountOnCard = 0m;
                GlobalVars.Billing.AvailableAmountOnCardBeforePaying = 0m;
            }
            else
            {
                // The balance is read from the card control before ClearAll is called below. Doing
                // it the other way round would read the cleared value.
                GlobalVars.Billing.AvailableAmountOnCard = ucCardsAndKeys1.Amount;
                GlobalVars.Billing.AvailableAmountOnCardBeforePaying = GlobalVars.Billing.AvailableAmountOnCard;
                // The customer is reloaded only when support calculation is on and a customer
                // exists.
                if(GlobalVars.Setting.CalculateSupport && GlobalVars.Customer.Exists == true)
                {
                    GetCustomer();
                }
            }
            ucCardsAndKeys1.ClearAll();
            uctmBillingButtons.ButtonVisible(1002, blnVisible: false);
            if (GlobalVars.Setting.MonthSupport && !GlobalVars.Setting.MonthSupportShots)
            {
                lblDisplay.Text = "";
            }
            blnBillDisplay = false;
            // Every displayed amount goes back to the zero text "0,00", and the toggle button
            // shows zero items and a zero sum as "0/0,00".
            lblToPay.Text = "0,00";
            lblSupporting.Text = "0,00";
            lblSum.Text = "0,00";
            txtPMTip.Text = "0,00";
            txtPMGiven.Text = "0,00";
            lblPMTipValue.Text = "0,00";
            btnToggleMenuPayments.Text = "0/0,00";
            txtPax.Text = "0";
            // Leaving payment mode and clearing _firstReturnCashClicked means the next bill starts
            // its payment flow from the beginning.
            _paymentMode = false;
            GlobalVars.Billing.Loss = false;
            _firstReturnCashClicked = false;
            SetSoldCategoryColor(GlobalVars.Billing.CurrentSoldCategory);
            GlobalVars.Billing.TareWeight = 0m;
            GlobalVars.Billing.ForceBilling = false;
            uctmBillingButtons.ButtonText(1013, "Tara");
            uctmBillingButtons.ButtonText(1051, GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.PrintSeparatorLine));
            CreateRebateButtons();
            _currentPaymentControl = null;
            ucCardsAndKeys1.Line1 = GlobalVars.Setting.Line1;
            ucCardsAndKeys1.Line2 = GlobalVars.Setting.Line2;
            uctmBillingButtons.ButtonText(1011, GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.Kunden));
            uctmBillingButtons.ButtonText(1002, GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.Rechnung));
            SetButtonsVisibleState();
            ucDefaultPaymentAmounts.Visible = false;
            // In quick payment mode, the number pad and the filter buttons stay hidden between
            // bills.
            if (GlobalVars.Setting.PaymentMode == classes.Settings.PaymentModes.Quick)
            {
                ucNumbers.Visible = false;
                uctmFilterButtons.Visible = false;
            }
            // Layout 4 shows the menu-payment area, plus the default menu control when favorites
            // are configured.
            if (GlobalVars.Setting.LayoutID == 4)
            {
                ToggleMenuePaymentsVisibility(true);
                if (GlobalVars.Setting.HasFavorites)
                {
                    ShowMenuControl(DefaultMenuControl);
                }
            }
            SetAllTimerState(true);
            StartKioskMode();
        }
        public void SetDisplayText(string DisplayText)
        {
            lblDisplay.Text = DisplayText;
        }
        /// <summary>
        /// Books every payment item in the cart that has not yet succeeded, in list order. Items
        /// already marked PaymentSucceed are skipped, so calling this again after a partial run
        /// does not charge them twice. It returns true only when every item has succeeded by the
        /// end of the loop.
        /// </summary>
        public bool DoPayments()
        {
            Log.LogInfo("DoPayments", Name);
            Log.TrackEventStart("DoPayments");
            // Wraps the next invoice number within MaxInvoiceNumber. For example, with a maximum
            // of 100000 and a last saved number of 99999, the result is 0.
            ucCardsAndKeys1.InvoiceNr = Convert.ToInt32((GlobalVars.Billing.LastSavedInvoiceNr + 1) % GlobalVars.Setting.MaxInvoiceNumber);
            bool res = true;
            for (int i = 0; i < GlobalVars.Billing.CurrentCart.Payments.Count; i++)
            {
                PaymentItem pi = GlobalVars.Billing.CurrentCart.Payments[i];
                if (pi.PaymentSucceed)
                {
                    continue;
                }
                PaymentCategory pc = GlobalVars.DataBase.PaymentCategoryList.Find((PaymentCategory p) => p.Id == pi.Id);
                // A payment item whose category is missing ends the run at once, without
                // RunPaymentFailed or any message.
                if (pc == null)
                {
                    Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", "failed" } });
                    return false;
                }
                // The drawer is opened for each unpaid item's category before it is booked.
                OpenDrawer(pc);
                // Terminal branch: the category's card type matches one of the two configured
                // terminal card types.
                if ((!string.IsNullOrEmpty(GlobalVars.Setting.PaymentCardType) && pc.CardType == GlobalVars.Setting.PaymentCardType) || (!string.IsNullOrEmpty(GlobalVars.Setting.PaymentCardType2) && pc.CardType == GlobalVars.Setting.PaymentCardType2))
                {
                    // Every path in this block returns or continues, so terminal items never reach
                    // the stored-value code below. A matching category that does not require
                    // booking falls through and is simply marked as paid.
                    if (pc.RequiresBook)
                    {
                        try
                        {
                            // The first configured card type selects the first terminal control.
                            // Any other match selects the second.
                            _currentPaymentControl = ((pc.CardType == GlobalVars.Setting.PaymentCardType) ? ucCashlessPayment : ucCashlessPayment2);
                            if (_currentPaymentControl.type == CardType.Paybox)
                            {
                                // Mobile hosts cannot show the code dialog, so the run stops here.
                                // _currentPaymentControl stays set and RunPaymentFailed is not
                                // called.
                                if (GlobalVars.Setting.IsMobileHost)
                                {
                                    return false;
                                }
                                _currentPaymentControl.BarCode = "";
                                frmNumber frm = new frmNumber();
                                frm.SetBackColor(ColorTranslator.FromHtml("#004899"));
                                frm.HasPrice = false;
                                frm.HasPieces = false;
                                // The number dialog closes by itself once the entered text reaches
                                // 20 characters.
                                frm.AutoCloseOnTextLength = 20;
                                // A negative amount is treated as a refund and asks for the
                                // original transaction number. A positive amount asks for the
                                // customer's code.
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
                                // A dialog that has been disposed after closing is taken as a
                                // cancel, and the whole run fails.
                                if (frm.IsDisposed)
                                {
                                    res = false;
                                    GlobalVars.Billing.RunningBill = false;
                                    RunPaymentFailed();
                                    Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", "failed" } });
                                    return false;
                                }
                                _currentPaymentControl.BarCode = frm.ProductText;
                                frm.Dispose();
                            }
                            else if (_currentPaymentControl.type == CardType.CryptoPay)
                            {
                                if (GlobalVars.Setting.IsMobileHost)
                                {
                                    return false;
                                }
                                // The user picks a currency from the rates the control returns. A
                                // null rate list, or closing the dialog without a choice, fails
                                // the run; the second case is logged as canceled.
                                forms.frmCryptoPayRates frm2 = new forms.frmCryptoPayRates();
                                frm2.PayRates = _currentPaymentControl.GetRates();
                                if (frm2.PayRates == null)
                                {
                                    res = false;
                                    GlobalVars.Billing.RunningBill = false;
                                    RunPaymentFailed();
                                    Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", "failed" } });
                                    return false;
                                }
                                frm2.CryptoId = null;
                                frm2.ShowDialog();
                                if (frm2.IsDisposed || string.IsNullOrEmpty(frm2.CryptoId))
                                {
                                    res = false;
                                    GlobalVars.Billing.RunningBill = false;
                                    RunPaymentFailed();
                                    Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", "canceled" } });
                                    return false;
                                }
                                _currentPaymentControl.BarCode = frm2.CryptoId;
                                frm2.Dispose();
                            }
                            // From here the bill counts as running, and all timers stay off until
                            // the result comes back.
                            GlobalVars.Billing.RunningBill = true;
                            SetAllTimerState(false);
                            lblDescr.Text = "Transaktion am Terminal gestartet\nBitte warten...";
                            lblDescr.Refresh();
                            // The amount is rounded to cents before the duplicate check. For
                            // example, 19.999 becomes 20.00.
                            decimal amount = Math.Round(pi.Amount, 2);

                            // The terminal gets LastSavedInvoiceNr + 1 without the
                            // MaxInvoiceNumber wrap used for the card control above.
                            _currentPaymentControl.InvoiceNr = GlobalVars.Billing.LastSavedInvoiceNr + 1;
                            // Duplicate guard: if the last successful terminal payment was less
                            // than 15 minutes ago, for the same rounded amount and invoice number,
                            // the item is marked paid without charging again.
                            if (_lastSuccessFullTerminalPayment.TransactionDate > DateTime.Now.AddMinutes(-15) && _lastSuccessFullTerminalPayment.Amount == amount && _lastSuccessFullTerminalPayment.InvoiceNr == _currentPaymentControl.InvoiceNr && !pi.PaymentSucceed)
                            {
                                pi.PaymentSucceed = true;
                                continue;
                            }
                            // A mobile host waits for the terminal here. It keeps the UI
                            // responsive with DoEvents every 100 ms until _cardPaymentIsRunning is
                            // cleared, then takes the result from the item and moves on to the
                            // next one.
                            if (GlobalVars.Setting.IsMobileHost)
                            {
                                _cardPaymentIsRunning = true;
                                DoCardPaymentAsync(_currentPaymentControl, pi, false).ConfigureAwait(continueOnCapturedContext: true);
                                while (_cardPaymentIsRunning)
                                {
                                    Application.DoEvents();
                                    Thread.Sleep(100);
                                }
                                res = pi.PaymentSucceed;
                                continue;
                            }
                            // On a desktop host the terminal payment is started without waiting,
                            // and DoPayments returns false right away without RunPaymentSucceed or
                            // RunPaymentFailed. The item and true are passed to
                            // DoCardPaymentAsync, and any items after this one are not processed
                            // in this call.
                            DoCardPaymentAsync(_currentPaymentControl, pi, true).ConfigureAwait(continueOnCapturedContext: true);
                            res = false;
                            Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", "by card" } });
                            return res;
                        }
                        catch (Exception ex)
                        {
                            // The red overlay blocks the UI thread for PaymentErrorTimeout
                            // milliseconds. _paymentErrorMessageDisplayed then stops
                            // RunPaymentFailed from showing a second message.
                            lblDescr.Text = ex.Message;
                            lblDescr.BringToFront();
                            res = false;
                            lblDisplay.Left = Left + 50;
                            lblDisplay.Top = Top + 50;
                            lblDescr.Text += "\nTRANSAKTION FEHLGESCHLAGEN";
                            lblDescr.ForeColor = Color.White;
                            lblDescr.BackColor = Color.DarkRed;
                            lblDescr.Visible = true;
                            lblDescr.Refresh();
                            Thread.Sleep(GlobalVars.Setting.PaymentErrorTimeout);
                            lblDescr.BackColor = GlobalVars.Setting.BackColor;
                            lblDescr.ForeColor = GlobalVars.Setting.DefaultForeColor;
                            _paymentErrorMessageDisplayed = true;
                            GlobalVars.Billing.RunningBill = false;
                            Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", "failed" } });
                            return false;
                        }
                    }
                }
                // Stored-value card branch: the category requires booking and has no card type.
                if (pc.RequiresBook && string.IsNullOrEmpty(pc.CardType))
                {
                    // With DBAmount the balance is kept in GlobalVars.Billing, not read from the
                    // card. For example, 20.00 available, a minimum of 0 and 15.00 to pay leaves
                    // 5.00.
                    if (GlobalVars.Setting.DBAmount)
                    {
                        GlobalVars.Billing.RunningBill = true;
                        _currentPaymentControl = ucCardsAndKeys1;
                        // When the balance is too low the whole run fails, even if earlier items
                        // already succeeded. RunningBill is set back to false.
                        if (GlobalVars.Billing.AvailableAmountOnCard - ucCardsAndKeys1.minAmount >= pi.Amount)
                        {
                            GlobalVars.Billing.AvailableAmountOnCard -= pi.Amount;
                            ucCardsAndKeys1.Amount = GlobalVars.Billing.AvailableAmountOnCard;
                            pi.PaymentSucceed = true;
                            DisplayCustomerCredit();
                        }
                        else
                        {
                            GlobalVars.Billing.RunningBill = false;
                            RunPaymentFailed();
                            Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", "failed" } });
                            return false;
                        }
                    }
                    else
                    {
                        GlobalVars.Billing.RunningBill = true;
                        string strHelp = "";
                        // The card is read again for every item except with "quickinformacr",
                        // where the stored IDNR is used as is. For that type the identity test
                        // below always matches.
                        if (GlobalVars.Setting.CardType != "quickinformacr")
                        {
                            ucCardsAndKeys1.ReadCard();
                            strHelp = ucCardsAndKeys1.IDNR;
                            GlobalVars.Billing.AvailableAmountOnCard = ucCardsAndKeys1.Amount;
                            GlobalVars.Billing.AvailableAmountOnCardBeforePaying = GlobalVars.Billing.AvailableAmountOnCard;
                        }
                        else
                        {
                            strHelp = strIDNR;
                        }
                        decimal amount2 = Math.Round(pi.Amount, 2);
                        // The card just read must belong to the customer already on the bill, and
                        // its balance minus minAmount must cover the item.
                        if (strIDNR == strHelp && GlobalVars.Billing.AvailableAmountOnCard - ucCardsAndKeys1.minAmount >= pi.Amount)
                        {
                            if (GlobalVars.Setting.CardType.ToLower() == "nfc")
                            {
                                try
                                {
                                    GlobalVars.Display.EpsonDisplay.ClearDisplay();
                                }
                                catch
                                {
                                }
                                GlobalVars.Display.DisplayLine("bitte Karte");
                                GlobalVars.Display.DisplayLine("auflegen!");
                                apiFunctions.RunUserBeep();
                            }
                            ucCardsAndKeys1.Line1 = "Buchung erfolgt";
                            btnCancelPayment.Visible = true;
                            btnCancelPayment.BringToFront();
                            // The card is debited in cents. For example, 12.34 becomes 1234.
                            ucCardsAndKeys1.decrease(Convert.ToInt32(amount2 * 100m));
                            ucCardsAndKeys1.Line2 = "Saldo: " + ucCardsAndKeys1.Amount.ToString("#,##0.00");
                            res = true;
                            pi.PaymentSucceed = true;
                            // ForceBilling is set after a card debit.
                            GlobalVars.Billing.ForceBilling = true;
                            if (GlobalVars.Setting.CardType.ToLower() != "nfc")
                            {
                                DisplayCustomerCredit();
                                apiFunctions.RunUserBeep();
                            }
                            else
                            {
                                try
                                {
                                    GlobalVars.Display.EpsonDisplay.ClearDisplay();
                                }
                                catch
                                {
                                }
                                try
                                {
                                    GlobalVars.Billing.TransactionNr = ucCardsAndKeys1.LastReturnMessage;
                                    GlobalVars.Billing.RequestDate = DateTime.Now;
                                    GlobalVars.Billing.RequestNumber = "TransaktionsNr";
                                    // Keeps only letters, digits, spaces and hyphens from the
                                    // terminal's reply, cut to at most 100 characters, as the
                                    // request note. Failures here are ignored so the payment still
                                    // counts.
                                    Regex rgx = new Regex("[^a-zA-Z0-9 -]");
                                    GlobalVars.Billing.RequestNote = rgx.Replace(GlobalVars.Billing.TransactionNr, "");
                                    if (GlobalVars.Billing.RequestNote.Length > 100)
                                    {
                                        GlobalVars.Billing.RequestNote = GlobalVars.Billing.RequestNote.Substring(0, 100);
                                    }
                                    rgx = null;
                                }
                                catch
                                {
                                }
                                GlobalVars.Display.DisplayLine("Danke!");
                                GlobalVars.Display.DisplayLine("kontaktlos paybox");
                            }
                        }
                        else
                        {
                            GlobalVars.Billing.RunningBill = false;
                            RunPaymentFailed();
                            Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", "failed" } });
                            return false;
                        }
                    }
                }
                else if (pc.RequiresBook)
                {
                    Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", "failed" } });
                    return false;
                }
                // Categories that need no booking, such as the ones in neither branch above, are
                // accepted as paid straight away.
                pi.PaymentSucceed = true;
            }
            IEnumerable<PaymentItem> source = GlobalVars.Billing.CurrentCart.Payments;
            Func<PaymentItem, bool> predicate = (PaymentItem p) => !p.PaymentSucceed;
            // Success is judged again over all items, so items already paid in earlier runs count
            // too. On a mobile host a full success returns true without calling RunPaymentSucceed.
            if (source.Count(predicate) == 0)
            {
                res = true;
                if (!GlobalVars.Setting.IsMobileHost)
                {
                    RunPaymentSucceed();
                }
            }
            else
            {
                res = false;
                RunPaymentFailed();
            }
            Log.TrackEventEnd("DoPayments", new Dictionary<string, string> { { "Payment", res.ToString() } });
            return res;
        }
    }
}
