/*
 * Drives the billing button bar and payment panel of the touch till form. A single click handler
 * dispatches each button action ID to table, customer, bill, card, voucher and payment routines,
 * and most of these read and change shared state on classes.GlobalVars (Billing, Customer,
 * DataBase, Setting). SelectTable and SelectCustomer park the current sale on a table or customer
 * and clear the bill when booking empties it, restarting table selection when TableFirst is set.
 * PaymentBilling recalculates the sale and opens the payment panel, whose tip and given boxes
 * write back into Billing until CancelPayment closes it. Key presses feed a customer card capture
 * or a barcode scan, and a timer polls the mobile order queue behind an exclusive lock file.
 */
using privitix.classes;
using cardsandkeys;
using Infragistics.Win.UltraWinGrid;
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using touchme;
using Classes = privitix.classes;

namespace privitix
{
    public partial class frmTouchMe : Form
    {
        #region Filterbuttons

        /// <summary>
        /// Compares e.IDClicked against each ButtonActions value cast to int, and an ID that
        /// matches no branch does nothing. Any exception raised by a branch is logged and not
        /// rethrown, so a failing action leaves the form running.
        /// </summary>
        private void uctmBillingButtons_Clicked(object sender, ClickedEventArgs e)
        {
            try
            {
                // Hides the third category level on every click, whichever button was pressed.
                uctmCategoriesLevel3.Visible = false;
                Classes.Log.LogInfo("uctmBillingButtons_Clicked", this.Name);
                if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.Tisch)
                {
                    // Clears the customer before choosing a table, so the table alone becomes the
                    // booking target.
                    ClearCustomer();
                    SelectTable();
                    SetButtonsVisibleState();
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.OffeneTische)
                {
                    GetOpenTables(0, 0, false, 0, false);
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.Kunden)
                {
                    SelectCustomer();
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.Pause)
                {
                    // Pause clears the bill; with TableFirst set, table selection then starts
                    // again straight away.
                    DeleteBill();
                    if (classes.GlobalVars.Setting.TableFirst)
                    {
                        SelectTable();
                    }
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.Nachricht)
                {
                    OpenMessageForm();
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.Trara)
                {
                    SetTare();
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.Serco)
                {
                    GetRequestInformation();
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.Weiteres)
                {
                    ShowButtons();
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.Ende)
                {
                    // In Quick payment mode or on a loss booking the bill is created without the
                    // payment panel; otherwise PaymentBilling(true) opens the panel and first
                    // checks for products parked on the table or customer.
                    if (classes.GlobalVars.Setting.PaymentMode == classes.Settings.PaymentModes.Quick || classes.GlobalVars.Billing.Loss)
                        CreateBill();
                    else
                        PaymentBilling(true);
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.Lieferschein)
                {
                    CreateDeliveryNote();
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.CardZuBuchen)
                {
                    IncreaseAmountOnCard();
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.CardArtikel)
                {
                    DeleteAmountOnCard();
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.Gutschein)
                {
                    CreateVoucher();
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.Gutscheinkarte)
                {
                    GetVoucherInfo();
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.RebateVoucherCode)
                {
                    CreateRebateByCode();
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.BestellungAbbrechen)
                {
                    // Acts only when sale rows exist: they are booked to the default table first,
                    // and only then is the bill cleared.
                    if (classes.GlobalVars.DataBase.SaleDataCount > 0) { classes.GlobalVars.Billing.DefaultTableBook(); DeleteBill(); }
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.TischAbbuchen)
                {
                    // Refuses while the cart still holds items, and below while a loss or
                    // cancellation booking is active; each refusal shows an error box and returns
                    // before BillTable runs.
                    if (classes.GlobalVars.Billing.CurrentCart.ItemCount > 0)
                    {
                        MessageBox.Show("Bitte zuerst die Buchung abschließen!", null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    if (classes.GlobalVars.Billing.Loss || classes.GlobalVars.Billing.Cancellation)
                    {
                        MessageBox.Show(classes.GlobalVars.ControlSetting.MessageGetTableOnLoss, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    // Loads the default table's booking with chair 0 and the cash payment
                    // category.
                    classes.GlobalVars.Billing.BillTable(classes.GlobalVars.Setting.DefaultTable, 0, classes.GlobalVars.Setting.CashPaymentCategory);
                    SetButtonsVisibleState();
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.PrintSeparatorLine)
                {
                    classes.GlobalVars.Billing.SetPrintSeparatorLine();
                    // The spacing of the last grid row follows its PrintSeparatorLine cell: a
                    // value of 1 gives 10 pixels after the row and any other value gives 0. The
                    // caption then appends the current course number, for example "(2)".
                    UltraGridRow row = ugtSell.Rows[ugtSell.Rows.Count - 1];
                    if (Convert.ToInt32(row.Cells["PrintSeparatorLine"].Value) == 1) row.RowSpacingAfter = 10; else row.RowSpacingAfter = 0;
                    uctmBillingButtons.ButtonText((int)classes.GlobalVars.ButtonActions.PrintSeparatorLine, classes.GlobalVars.ControlSetting.ButtonDescription(classes.GlobalVars.ButtonActions.PrintSeparatorLine) + " (" + classes.GlobalVars.Billing.CurrentCourseNumber.ToString() + ")");
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.PayImmediately)
                {
                    // The warning runs when the invoice number is a multiple of the interval: with
                    // an interval of 50, invoices 50, 100 and 150 trigger it. An interval of 0 or
                    // less skips the check entirely.
                    if (classes.GlobalVars.Setting.WarningBeforeBillInterval > 0)
                        if (classes.GlobalVars.Billing.CurrentInvoiceNumber % classes.GlobalVars.Setting.WarningBeforeBillInterval == 0)
                            RunWarning();
                    // The drawer opens and the bill is cleared only when the express payment
                    // reports success.
                    if (classes.GlobalVars.Billing.DoExpressPayment())
                    {
                        OpenDrawer(classes.GlobalVars.Setting.ExpressPaymentCategory);
                        DeleteBill();
                    }
                }
                else if (e.IDClicked == (int)classes.GlobalVars.ButtonActions.Restart)
                {
                    ExitPriviTix(false);
                }
            }
            catch (Exception ex)
            {
                Classes.Log.LogError(ex, this.Name + ".uctmBillingButtons_Clicked", true);
            }
        }

        /// <summary>
        /// Has two paths. With sale rows present, TableBook(false) parks them; if that succeeds and
        /// no rows remain, the bill is cleared and the caption reset. With no sale rows,
        /// Billing.SelectTable opens the picker and the branch chosen depends on Billing.Action
        /// afterwards.
        /// </summary>
        public void SelectTable()
        {
            Classes.Log.LogInfo("SelectTable", this.Name);
            try
            {
                if (classes.GlobalVars.DataBase.SaleDataCount > 0)
                {
                    // SaleDataCount is read again after TableBook, so the bill is cleared only
                    // when the booking moved every row.
                    if (classes.GlobalVars.Billing.TableBook(false) && classes.GlobalVars.DataBase.SaleDataCount == 0)
                    {
                        DeleteBill();
                        uctmBillingButtons.ButtonText((int)classes.GlobalVars.ButtonActions.Tisch, classes.GlobalVars.ControlSetting.ButtonDescription(classes.GlobalVars.ButtonActions.Tisch));
                        if (classes.GlobalVars.Setting.TableFirst)
                        {
                            StartSelectTable();
                            return;
                        }
                    }
                }
                else
                {
                    // Empty sale path: hides the extra buttons, resets the caption and returns to
                    // the default menu before the picker opens.
                    ucButtons.Visible = false;
                    uctmBillingButtons.ButtonText((int)classes.GlobalVars.ButtonActions.Tisch, classes.GlobalVars.ControlSetting.ButtonDescription(classes.GlobalVars.ButtonActions.Tisch));
                    ShowMenuControl(DefaultMenuControl);
                    classes.GlobalVars.Billing.SelectTable();
                    // The picker may change the sold category, so its color is refreshed right
                    // after.
                    SetSoldCategoryColor(classes.GlobalVars.Billing.CurrentSoldCategory);

                    // A table was chosen: the caption shows its description in parentheses and
                    // takes the important back color. An empty description leaves the caption
                    // plain.
                    if (classes.GlobalVars.Billing.Action == classes.GlobalVars.ButtonActions.Tisch && classes.GlobalVars.Billing.TableDescription.Length > 0)
                    {
                        uctmBillingButtons.ButtonText((int)classes.GlobalVars.ButtonActions.Tisch, classes.GlobalVars.ControlSetting.ButtonDescription(classes.GlobalVars.ButtonActions.Tisch) + " (" + classes.GlobalVars.Billing.TableDescription + ")");
                        uctmBillingButtons.ButtonBackColor((int)classes.GlobalVars.ButtonActions.Tisch, classes.GlobalVars.Setting.HTMLButtonImportantBackColor);
                    }
                    else if (classes.GlobalVars.Billing.Action == classes.GlobalVars.ButtonActions.Kunden)
                    {
                        if (classes.GlobalVars.Customer.Exists)
                            SetCustomer();
                        else
                            GetCustomer();
                    }
                    else if (classes.GlobalVars.Billing.Action == classes.GlobalVars.ButtonActions.OffeneTische)
                    {
                        // ID_Person.Value is read only when a customer exists; otherwise 0 is
                        // passed as the person ID.
                        if (classes.GlobalVars.Customer.Exists)
                            GetOpenTables(classes.GlobalVars.Billing.TableId, classes.GlobalVars.Billing.ChairNr, false, classes.GlobalVars.Customer.ID_Person.Value, false);
                        else
                            GetOpenTables(classes.GlobalVars.Billing.TableId, classes.GlobalVars.Billing.ChairNr, false, 0, false);
                    }
                    else if (classes.GlobalVars.Billing.Action == classes.GlobalVars.ButtonActions.Rechnung)
                    {
                        if (classes.GlobalVars.Customer.Exists)
                        {
                            SetCustomer();
                            // Unlike the open tables branch, the third argument here is true.
                            GetOpenTables(classes.GlobalVars.Billing.TableId, classes.GlobalVars.Billing.ChairNr, true, classes.GlobalVars.Customer.ID_Person.Value, false);
                        }
                        else
                            GetOpenTables(classes.GlobalVars.Billing.TableId, classes.GlobalVars.Billing.ChairNr, true, 0, false);
                        // With the info form enabled, a blank line is added and then the cart
                        // summary is refreshed.
                        if (classes.GlobalVars.Setting.UseInfoForm)
                        {
                            classes.GlobalVars.InfoForm.AddLine(string.Empty);
                            classes.GlobalVars.InfoForm.UpdateSaleInfo(classes.GlobalVars.Billing.CurrentCart);
                        }
                    }
                    else if (classes.GlobalVars.Billing.Action == classes.GlobalVars.ButtonActions.Weiteres)
                        ShowButtons();
                    else if (classes.GlobalVars.Billing.Action == classes.GlobalVars.ButtonActions.Nachricht)
                        OpenMessageForm();
                    else if (classes.GlobalVars.Billing.Action == classes.GlobalVars.ButtonActions.Abmelden)
                    {
                        // Logging off clears any previous lock form content before locking; with
                        // TableFirst set, table selection restarts once the form is unlocked.
                        if (lockForm != null)
                            lockForm.Clear();
                        this.Lock();
                        if (classes.GlobalVars.Setting.TableFirst)
                        {
                            StartSelectTable();
                            return;
                        }
                    }
                    else if (classes.GlobalVars.Billing.Action == classes.GlobalVars.ButtonActions.Restart)
                    {
                        this.ExitPriviTix(true);
                    }
                }
            }
            catch (Exception ex)
            {
                Classes.Log.LogError(ex, "SelectTable", true);
            }
        }
        #endregion
        
        /// <summary>
        /// The steps run in a fixed order: flag a pending transfer, dispose the menu controls, go
        /// inactive and clear the controls, pull master, stock and sale data (each passed allData),
        /// clean up the database, then restart. If any step throws, the error is logged and the
        /// restart is skipped.
        /// </summary>
        public void GetDataFromWeb(bool allData)
        {
            try
            {
                if (classes.GlobalVars.Setting.Transfer) classes.GlobalVars.WebTransfer.DataToTransfer = true;
                DisposeMenueControls();
                classes.GlobalVars.SetInactive();
                this.ClearControls();
                classes.GlobalVars.WebTransfer.GetData(allData);
                classes.GlobalVars.WebTransfer.GetStockData(allData);
                classes.GlobalVars.WebTransfer.GetSaleData(allData);
                classes.GlobalVars.DataBase.CleanUp();
                ExitPriviTix(true);
            }
            catch (Exception ex)
            {
                Classes.Log.LogError(ex, this.Name + ".GetDataFromWeb", true);
            }
        }

        /// <summary>
        /// Resets the billing table and the table button caption, but leaves the customer
        /// untouched.
        /// </summary>
        void ClearTable()
        {
            Classes.Log.LogInfo("ClearTable", this.Name);
            classes.GlobalVars.Billing.ClearTable();
            uctmBillingButtons.ButtonText((int)classes.GlobalVars.ButtonActions.Tisch, classes.GlobalVars.ControlSetting.ButtonDescription(classes.GlobalVars.ButtonActions.Tisch));
        }

        /// <summary>
        /// Clears the table first so the customer becomes the booking target. With sale rows, a
        /// known customer and table booking enabled, the rows are booked at once; otherwise
        /// GetCustomer runs the picker and the same booking follows only if a customer exists
        /// afterwards. A successful booking clears the bill.
        /// </summary>
        void SelectCustomer()
        {
            Classes.Log.LogInfo("SelectCustomer", this.Name);
            this.ClearTable();
            this.SetButtonsVisibleState();
            if (classes.GlobalVars.DataBase.SaleDataCount > 0 && classes.GlobalVars.Customer.Exists && classes.GlobalVars.Setting.TableBooking)
            {
                if (classes.GlobalVars.Billing.TableBook(true))
                {
                    DeleteBill();
                    if (classes.GlobalVars.Setting.TableFirst)
                    {
                        StartSelectTable();
                        return;
                    }
                }
            }
            else
            {
                GetCustomer();
                if (classes.GlobalVars.DataBase.SaleDataCount > 0 && classes.GlobalVars.Setting.TableBooking)
                {
                    // Customer.Exists comes first, so TableBook is not called when the picker
                    // closed without a customer.
                    if (classes.GlobalVars.Customer.Exists && classes.GlobalVars.Billing.TableBook(true))
                    {
                        DeleteBill();
                        if (classes.GlobalVars.Setting.TableFirst)
                        {
                            StartSelectTable();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns to the anonymous state: clears the customer, resets the customer caption and
        /// sets the label to "anonym".
        /// </summary>
        void ClearCustomer()
        {
            Classes.Log.LogInfo("ClearCustomer", this.Name);
            classes.GlobalVars.Customer.Clear();
            uctmBillingButtons.ButtonText((int)classes.GlobalVars.ButtonActions.Kunden, classes.GlobalVars.ControlSetting.ButtonDescription(classes.GlobalVars.ButtonActions.Kunden));
            lblCustomer.Text = "anonym";
        }

        /// <summary>
        /// Prepares and shows the payment panel: it offers to take over parked products, applies
        /// any prepaid amount, runs two sale calculations, lays out the controls and sets
        /// _paymentMode to true only at the very end. Any exception logs the error and sets
        /// _paymentMode to false.
        /// </summary>
        void PaymentBilling(bool CheckForOtherProducts)
        {
            Classes.Log.LogInfo("PaymentBilling", this.Name);
            try
            {
                // Checked only when requested and a table or customer is set. If the count query
                // finds parked products and the user answers Yes, they are loaded with both flags
                // true, and a null ID_Person becomes 0.
                if (CheckForOtherProducts && (classes.GlobalVars.Billing.TableId > 0 || classes.GlobalVars.Customer.Exists))
                {
                    if (Convert.ToInt32(classes.GlobalVars.DataBase.ExecuteScalar(classes.GlobalVars.SQLCommand.OpenTableProductCount(classes.GlobalVars.Billing.TableId, classes.GlobalVars.Billing.ChairNr, classes.GlobalVars.Customer.ID_Person), classes.DataBase.DatabaseType.LocaleDatabase)) > 0)
                        if (MessageBox.Show("Auf dem Tisch/Kunden sind noch weitere Produkte geparkt.\nWollen Sie diese übernehmen?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                            GetOpenTables(classes.GlobalVars.Billing.TableId, classes.GlobalVars.Billing.ChairNr, true, classes.GlobalVars.Customer.ID_Person == null ? 0 : Convert.ToInt32(classes.GlobalVars.Customer.ID_Person), true);
                }
                // Any payment under the prepaid ID is deleted first, and the prepaid amount found
                // on the table is then added under that ID. A zero amount leaves the payments
                // untouched.
                if (classes.GlobalVars.Setting.PrepaidPaymentId>0 && classes.GlobalVars.Customer.Exists)
                {
                    decimal p = Convert.ToDecimal(classes.GlobalVars.DataBase.ExecuteScalar(
                        classes.GlobalVars.SQLCommand.GetPrepaidOnTable(classes.GlobalVars.Billing.TableId, (int)classes.GlobalVars.Customer.ID_Person), classes.DataBase.DatabaseType.LocaleDatabase));
                    if (p != 0)
                    {
                        DeletePayment(classes.GlobalVars.Setting.PrepaidPaymentId);
                        AddPayment(classes.GlobalVars.Setting.PrepaidPaymentId, p);
                    }
                }

                // Each calculation runs on the thread pool while the UI thread polls
                // CalculationTaskIsRunning every 10 ms for up to 3 seconds. The Order calculation
                // runs first, then Invoice; after 3 seconds the code moves on even if a
                // calculation is still running.
                System.Threading.Tasks.Task.Run(() => classes.GlobalVars.Billing.CalculateSale(classes.entity.Sale.SaleCategory.Order));
                DateTime st = DateTime.Now;
                while (classes.GlobalVars.Billing.CurrentSale.CalculationTaskIsRunning && st.AddSeconds(3) > DateTime.Now) { Thread.Sleep(10); }
                System.Threading.Tasks.Task.Run(() => classes.GlobalVars.Billing.CalculateSale(classes.entity.Sale.SaleCategory.Invoice));
                st = DateTime.Now;
                while (classes.GlobalVars.Billing.CurrentSale.CalculationTaskIsRunning && st.AddSeconds(3) > DateTime.Now) { Thread.Sleep(10); }
                // Outside the kiosk layout the keypad is placed so that its right edge meets the
                // print bill button's left edge and its bottom meets that button's top.
                if (!classes.GlobalVars.Setting.IsKioskLayout)
                {
                    ucNumbers.Left = btnPrintBill.Left - ucNumbers.Width;
                    ucNumbers.Top = btnPrintBill.Top - ucNumbers.Height;
                    ucNumbers.Visible = true;
                }
                uctmFilterButtons.Visible = false;
                lblCustomerInfo.Visible = classes.GlobalVars.Customer.Exists;
                lblCustomerInfo.Text = lblCustomer.Text;
                pnlBilling.Visible = true;
                btnPMCancelPayment.Visible = true;
                pnlBilling.BringToFront();
                // The tip box starts at the total, which means no tip, and the given box starts at
                // the cash payment amount.
                lblPMToPay.Text = classes.GlobalVars.Billing.Total.ToString("#,##0.00");
                txtPMTip.Text = classes.GlobalVars.Billing.Total.ToString("#,##0.00");
                txtPMGiven.Text = classes.GlobalVars.Billing.CashPayment.ToString("#,##0.00");
                lblPMReturn.Text = "0,00";
                // The keypad first targets the pax field when pax is recorded, otherwise the given
                // amount field.
                if (classes.GlobalVars.Setting.RecordPax)
                    sLastFocusedControl = txtPax.Name;
                else
                    sLastFocusedControl = txtPMGiven.Name;
                DisplayNumberControl(sLastFocusedControl, null);
                uctmFilterButtons.Visible = false;

                // The default amounts panel sits level with the keypad, to its left, separated by
                // MinButtonGap.
                if (classes.GlobalVars.Setting.DefaultPaymentAmountExists || classes.GlobalVars.Setting.CashGivenNotes || classes.GlobalVars.Setting.CashGivenCoins)
                {
                    ucDefaultPaymentAmounts.Top = ucNumbers.Top;
                    ucDefaultPaymentAmounts.Left = ucNumbers.Left - ucDefaultPaymentAmounts.Width - (int)classes.GlobalVars.MinButtonGap;
                    ucDefaultPaymentAmounts.Visible = true;
                    ucDefaultPaymentAmounts.BringToFront();
                }

                if (classes.GlobalVars.Setting.ShowButtonRequest)
                {
                    // The request button moves under the keypad, inset by the gap on both sides,
                    // only if it then still ends above the form's bottom minus the gap. If it does
                    // not fit, it keeps its old position but is still shown.
                    if (ucNumbers.Top + ucNumbers.Height + btnRequest.Height < this.Height - classes.GlobalVars.MinButtonGap)
                    {
                        btnRequest.Top = ucNumbers.Top + ucNumbers.Height;
                        btnRequest.Left = ucNumbers.Left + (int)classes.GlobalVars.MinButtonGap;
                        btnRequest.Width = ucNumbers.Width - 2 * (int)classes.GlobalVars.MinButtonGap;
                    }
                    btnRequest.Visible = true;
                    btnRequest.BringToFront();
                }
                _paymentMode = true;
            }
            catch (Exception ex)
            {
                Classes.Log.LogError(ex, this.Name + ".PaymentBilling", true);
                _paymentMode = false;
            }
        }

        /// <summary>
        /// Creates the bill; any error is logged so the click cannot crash the form.
        /// </summary>
        private void btnBill_Click(object sender, EventArgs e)
        {
            try
            {
                Classes.Log.LogInfo("btnBill_Click", this.Name);
                CreateBill();
            }
            catch (Exception ex)
            {
                Classes.Log.LogError(ex, this.Name + ".btnBill_Click", true);
            }
        }

        /// <summary>
        /// The print flag is set before CreateBill. Table selection restarts only when CreateBill
        /// returns true and TableFirst is set.
        /// </summary>
        private void btnPrintBill_Click(object sender, EventArgs e)
        {
            Classes.Log.LogInfo("btnPrintBill_Click", this.Name);
            classes.GlobalVars.Billing.Print = true;
            if (CreateBill() && classes.GlobalVars.Setting.TableFirst)
            {
                StartSelectTable();
                return;
            }
        }

        private void txtPMTip_Click(object sender, EventArgs e)
        {
            Classes.Log.LogInfo("txtPMTip_Click", this.Name);
            sLastFocusedControl = "txtPMTip";
            DisplayNumberControl(txtPMTip.Name, null);
        }

        /// <summary>
        /// The tip box holds the total including the tip, so the tip is the entered value minus
        /// Total and CashGiven equals the entered value. Example: total 18,50 and entry 20,00 give
        /// a tip of 1,50 and CashGiven 20,00. Empty text is replaced by "0,00", which raises this
        /// event again. Unparsable text resets the box to "0,00" and the tip to 0, then shows a
        /// message.
        /// </summary>
        private void txtPMTip_TextChanged(object sender, EventArgs e)
        {
            Classes.Log.LogInfo("txtPMTip_TextChanged", this.Name);
            try
            {
                if (txtPMTip.Text.Length == 0)
                {
                    txtPMTip.Text = "0,00";
                    classes.GlobalVars.Billing.Tip = 0;
                    bFirstNumberClick = true;
                }
                // Convert.ToDecimal parses with the current culture, so the decimal separator must
                // match it, as in the comma used by "0,00".
                classes.GlobalVars.Billing.Tip = Convert.ToDecimal(txtPMTip.Text) - classes.GlobalVars.Billing.Total;
                classes.GlobalVars.Billing.CashGiven = classes.GlobalVars.Billing.Tip + classes.GlobalVars.Billing.Total;
                // Setting the given box's text also raises its TextChanged handler, which parses
                // CashGiven again from that text.
                txtPMGiven.Text = classes.GlobalVars.Billing.CashGiven.ToString("#,##0.00");
                lblToPay.Text = CalculateTotal().ToString("#,##0.00");
            }
            catch
            {
                txtPMTip.Text = "0,00";
                classes.GlobalVars.Billing.Tip = 0;
                bFirstNumberClick = true;
                MessageBox.Show("Sie müssen eine Zahl eingeben");
            }
        }

        private void txtPMGiven_Click(object sender, EventArgs e)
        {
            Classes.Log.LogInfo("txtPMGiven_Click", this.Name);
            sLastFocusedControl = "txtPMGiven";
            DisplayNumberControl(txtPMGiven.Name, null);
        }

        /// <summary>
        /// Parses the given amount into CashGiven and refreshes the to-pay label through
        /// CalculateTotal. Empty or invalid text is handled the same way as in the tip box.
        /// </summary>
        private void txtPMGiven_TextChanged(object sender, EventArgs e)
        {
            Classes.Log.LogInfo("txtPMGiven_TextChanged", this.Name);
            try
            {
                if (txtPMGiven.Text.Length == 0)
                {
                    txtPMGiven.Text = "0,00";
                    classes.GlobalVars.Billing.CashGiven = 0;
                    bFirstNumberClick = true;
                }
                classes.GlobalVars.Billing.CashGiven = Convert.ToDecimal(txtPMGiven.Text);
                lblToPay.Text = CalculateTotal().ToString("#,##0.00");
            }
            catch
            {
                txtPMGiven.Text = "0,00";
                classes.GlobalVars.Billing.CashGiven = 0;
                bFirstNumberClick = true;
                MessageBox.Show("Sie müssen eine Zahl eingeben");
            }
        }

        private void btnPMCancelPayment_Click(object sender, EventArgs e)
        {
            CancelPayment();
        }

        private void ugPayments_CellChange(object sender, CellEventArgs e)
        {

        }

        #region Barcode Scanner


        /// <summary>
        /// Runs two capture modes. When the card control is set to Kunden, the prefix character
        /// opens a capture window; characters typed inside it are collected, and the suffix, a
        /// newline or a carriage return hands the collected ID to IDNR. Keys outside the window
        /// pass through unhandled. In any other card mode, the EAN prefix starts a barcode scan.
        /// </summary>
        private void frmTouchMe_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (ucCardsAndKeys1.type == CardType.Kunden)  // Wenn beim Tippen ein Starttriggerkey das erste Zeichen ist, dann zum Einlesen bis Endtriggerkey bzw kein Key in Zeitlänge bereit
            {
                if (e.KeyChar.ToString() == ucCardsAndKeys1.Prefix)
                {
                    _keyboardCustomerID = string.Empty;
                    // The window is fixed when the prefix arrives and is not extended by later
                    // keys. A suffix 900 ms after the prefix completes the ID; at 1100 ms it falls
                    // through as an ordinary key.
                    _keyboardCustomerReadUntil = DateTime.Now.AddMilliseconds(1000);
                    e.Handled = true;
                }
                else if (_keyboardCustomerReadUntil > DateTime.Now && (e.KeyChar.ToString() == ucCardsAndKeys1.Suffix || e.KeyChar.ToString() == "\n" || e.KeyChar.ToString() == "\r"))
                {
                    ucCardsAndKeys1.IDNR = _keyboardCustomerID;
                    // MinValue closes the window, so the following keys are no longer collected.
                    _keyboardCustomerReadUntil = DateTime.MinValue;
                    e.Handled = true;
                }
                else if (_keyboardCustomerReadUntil > DateTime.Now)
                {
                    _keyboardCustomerID = _keyboardCustomerID + e.KeyChar.ToString();
                    e.Handled = true;
                }
            }
            else if (e.KeyChar == Classes.GlobalVars.Setting.EANPrefix)
                barCodeScan.SetScanStarted();
            // These checks run for every key in both modes. While a scan is active, each character
            // goes to the scanner and is swallowed.
            if (barCodeScan.IsBarCodeEntry)
            {
                e.Handled = true;
                barCodeScan.AddCharToBarCode(e.KeyChar);
            }
            if (barCodeScan.BarCodeIsValid)
            {
                try
                {
                    // Without PLU mode the full barcode is added with the quantity from txtPcs,
                    // parsed with Utils.Culture. In PLU mode the PLU and the weight are both taken
                    // from the barcode. The scan is marked finished only after AddMenue succeeds;
                    // an exception is logged instead.
                    if (!barCodeScan.UseItemByPlu)
                        Classes.GlobalVars.Billing.AddMenue(barCodeScan.BarCode, Convert.ToDecimal(txtPcs.Text, Utils.Culture));
                    else
                        Classes.GlobalVars.Billing.AddMenue(
                            barCodeScan.GetPluFromBarcode(),
                            barCodeScan.GetWeightFromBarcode());
                    barCodeScan.SetScanFinished();
                    SetupControlsAfterAddMenue();
                }
                catch (Exception ex)
                {
                    Classes.Log.LogError(ex, "frmTouchMe.frmTouchMe_KeyPress.BarCodeScan", true);
                }
            }
        }
        void SetTmpCusomerId(string Key)
        {
        }
        #endregion // Barcode Scanner
        private void CancelPayment()
        {
            Classes.Log.LogInfo("CancelPayment", this.Name);
            try
            {
                classes.GlobalVars.Action();
                // When request data is present, the user must confirm its removal. Cancel leaves
                // the payment panel open; OK clears the number and note and resets the date to
                // today.
                if (!string.IsNullOrEmpty(classes.GlobalVars.Billing.RequestNumber) || !string.IsNullOrEmpty(classes.GlobalVars.Billing.RequestNote))
                {
                    if (Utils.ShowMessage("Auftragsdaten werden\nbeim Parken der Rechnung gelöscht!", "", MessageBoxButtons.OKCancel, true) == DialogResult.Cancel)
                        return;
                    classes.GlobalVars.Billing.RequestNumber = string.Empty;
                    classes.GlobalVars.Billing.RequestNote = string.Empty;
                    classes.GlobalVars.Billing.RequestDate = DateTime.Today;
                }

                // Tisch freigeben wenn nur dieser gebucht wurde
                if (classes.GlobalVars.Billing.CurrentBillingMode == Billing.BillingMode.FromTableBooking && this.TableBook(classes.GlobalVars.Billing.TableId == 0, true))
                {
                    // When the last table booking is later than the start of yesterday, a query
                    // confirming that action as cancelled is queued and the booking markers are
                    // reset.
                    if (classes.GlobalVars.Billing.LastTableDoBooking > DateTime.Today.AddDays(-1))
                    {
                        classes.GlobalVars.DataBase.AddTmpQuery(classes.GlobalVars.SQLCommand.ConfirmLastTableActionAsCancelled);
                        classes.GlobalVars.Billing.LastTableDoBooking = DateTime.MinValue;
                        classes.GlobalVars.Billing.LastTableDoBookingInvoiceNumber = 0;
                    }
                    // The queued temporary queries run together against the local database inside
                    // a generated try/catch block tagged with the database error type, and the
                    // bill is cleared afterwards.
                    classes.GlobalVars.DataBase.ExecuteNonQuery(classes.GlobalVars.SQLCommand.CreateTryCatchBlock(classes.GlobalVars.DataBase.TmpSQLQuery, (int)classes.GlobalVars.ErrorTypes.DatabaseError), classes.DataBase.DatabaseType.LocaleDatabase);
                    DeleteBill();
                }
                // Runs whether or not the table branch ran: the panel closes, all payments are
                // dropped, the mode returns to Menu and the sale grid is enabled again.
                pnlBilling.Visible = false;
                ucNumbers.Visible = false;
                btnRequest.Visible = false;
                ucDefaultPaymentAmounts.Visible = false;
                classes.GlobalVars.Billing.DeleteAllPayments();
                classes.GlobalVars.Billing.CurrentBillingMode = Billing.BillingMode.Menu;
                ugtSell.Enabled = true;
                classes.GlobalVars.Action();
            }
            catch (Exception ex)
            {
                Classes.Log.LogError(ex, "frmTouchMe.CancelPayment", true);
            }
        }

        /// <summary>
        /// Skips the poll while the application is closing or a bill is being processed.
        /// </summary>
        private void timMobile_Tick(object sender, EventArgs e)
        {
            if (classes.GlobalVars.IsClosing || classes.GlobalVars.Billing.RunningBill)
                return;
            RunMobileQueue();
        }

        /// <summary>
        /// At most once a minute it marks a task as pending even without any other trigger. The
        /// queue is processed only on the mobile host with a pending task, no open sale rows and
        /// the lock file held. With a queue port above 0 the flag is cleared before the queue is
        /// read; with port 0 it stays set, so every tick queries the queue.
        /// </summary>
        public void RunMobileQueue()
        {
            try
            {
                if (mobileOrder.LastExecute.AddMinutes(1) < DateTime.Now)
                {
                    mobileOrder.TaskExists = true;
                    mobileOrder.LastExecute = DateTime.Now;
                }
                if (classes.GlobalVars.Setting.IsMobileHost && mobileOrder.TaskExists && classes.GlobalVars.DataBase.SaleDataCount == 0 && CheckMobileIsNotLocked())
                {
                    if(classes.GlobalVars.Setting.MobileQueuePort >0)
                    {
                        mobileOrder.TaskExists = false;
                    }
                    if (Convert.ToInt32(classes.GlobalVars.DataBase.ExecuteScalar(classes.GlobalVars.SQLCommand.GetMobileQueueCount, classes.DataBase.DatabaseType.LocaleDatabase)) > 0)
                    {
                        // While orders are processed, the form shows the warning color and is
                        // disabled and the timer is stopped so ticks cannot re-enter. Afterwards
                        // the color and state are restored, and the finally block re-enables the
                        // timer whatever happens.
                        BackColor = System.Drawing.ColorTranslator.FromHtml(classes.GlobalVars.ControlSetting.WarningColor);
                        this.Enabled = false;
                        if (mobileOrder == null) mobileOrder = new classes.MobileOrder();
                        timMobile.Enabled = false;
                        mobileOrder.AddToTable();
                        mobileOrder.ExecuteTableCommands();
                        timMobile.Enabled = true;
                        this.Enabled = true;
                        BackColor = classes.GlobalVars.Setting.BackColor;
                        ugMobileLog.BringToFront();
                    }
                }
            }
            catch (Exception ex)
            {
                Classes.Log.LogError(ex, "frmTocume.RunMobile", true);
                timMobile.Enabled = true;
            }
            finally
            {
                timMobile.Enabled = true;
            }
        }

        /// <summary>
        /// On the first call, creates the lock file under the application data folder if it is
        /// missing, then opens it with FileShare.None and keeps the handle in mobileLockFile, so
        /// another process's open fails. That failure turns off mobile hosting, shows a message,
        /// exits the application and returns false. Once the handle is held, later calls return
        /// true at once.
        /// </summary>
        bool CheckMobileIsNotLocked()
        {
            if (mobileLockFile == null)
            {
                try
                {
                    string sLockFilename = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\MOBILE_LOCK_FILE";
                    if (!File.Exists(sLockFilename))
                    {
                        // File.Create returns an open stream, which is closed at once so the
                        // exclusive open below can succeed in this same process.
                        mobileLockFile = File.Create(sLockFilename);
                        mobileLockFile.Close();
                        mobileLockFile = null;
                    }
                    mobileLockFile = File.Open(sLockFilename, FileMode.Open, FileAccess.Read, FileShare.None);
                    return true;
                }
                catch
                {
                    classes.GlobalVars.Setting.IsMobileHost = false; MessageBox.Show("MOBILER SERVER KANN NICHT 2 x gestartet werden");
                    Application.Exit();
                    return false;
                }
            }
            else
                return true;
        }
    }
}
