/*
 * Handles the stored-value card and customer side of the touch sales form: configuring the card
 * reader control, identifying the customer, clearing a card balance and refreshing which billing
 * buttons show. LoadSettings copies GlobalVars.Setting into ucCardsAndKeys1 and starts the reader.
 * GetCustomer reads an ID from the card or a dialog, stores it in the form field strIDNR and in
 * GlobalVars.Customer.IdentityNr, then calls SetCustomer when a customer matches.
 * DeleteAmountOnCard and the cash-return handler change GlobalVars.Billing and then rely on
 * SetButtonsVisibleState, which derives every visibility from that shared billing, customer and
 * sales state.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using privitix.classes;

namespace privitix
{
    public partial class frmTouchMe : System.Windows.Forms.Form
    {
        /// <summary>
        /// Empties the balance in one of two ways. With DBAmount it books a decreasing payment for
        /// the balance. Otherwise it writes 0 to the physical card and logs the removal in
        /// tContactAmount. Either way it refreshes credit display, transfer flags and the payment
        /// area.
        /// </summary>
        private void DeleteAmountOnCard()
        {
            classes.Log.LogInfo("DeleteAmountOnCard", this.Name);
            try
            {
                GlobalVars.Action();

                // Only these card types, or any setup with DBAmount, allow clearing; every other
                // configuration stops here with a message.
                if (GlobalVars.Setting.CardType != "kaufmann" && GlobalVars.Setting.CardType != "mifare" && GlobalVars.Setting.CardType != "diva" && GlobalVars.Setting.CardType != "mprotocol" && GlobalVars.Setting.CardType != "gatwriter" && !(GlobalVars.Setting.DBAmount))
                {
                    MessageBox.Show("Für diese Karte nicht zulässig");
                    return;
                }

                // Requires a non-zero balance and either a known customer or anonymous payment.
                // Any other case falls through to the explanatory messages in the else branch.
                if (ucCardsAndKeys1.Amount != decimal.Zero && (GlobalVars.Customer.Exists || GlobalVars.Setting.anonymous_payment))
                {
                    if (MessageBox.Show("Der Betrag auf der Karte wird gelöscht.", "Löschvorgang bestätigen", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                    {
                        // The balance is kept as PreviousAmountOnCard before anything changes, so
                        // later display or printing can still show what was on the card.
                        GlobalVars.Billing.PreviousAmountOnCard = GlobalVars.Billing.AvailableAmountOnCard;
                        // Converts to negative hundredths: a balance of 12.50 gives decAmount =
                        // -1250. The database branch turns it back with -decAmount / 100 = 12.50,
                        // and the card branch stores -1250 as the logged amount.
                        decimal decAmount = ucCardsAndKeys1.Amount * -100;
                        if (GlobalVars.Setting.DBAmount)
                        {
                            // Books the full balance as a payment of the configured decrease
                            // category. Total is then recalculated from the changed payments
                            // before PaymentBilling and the button refresh run.
                            GlobalVars.Billing.AddPayment(GlobalVars.Setting.DBPaymentAmountDecrease, -decAmount / 100, true, null, null);
                            GlobalVars.Billing.Total = CalculateTotal();//Aktuellen Betrag aktualisieren
                            PaymentBilling(false);
                            SetButtonsVisibleState();
                        }
                        else
                        {
                            // Reads the card again before writing, so a card swapped or pulled
                            // since the customer was identified is caught. A mismatching IDNR with
                            // no anonymous payment aborts without writing or logging anything.
                            ucCardsAndKeys1.ReadCard();
                            if (GlobalVars.Customer.Exists == true && ucCardsAndKeys1.IDNR == GlobalVars.Customer.EmployeeData["IdentityNr"].ToString())
                                ucCardsAndKeys1.writevalue(0);
                            else if (GlobalVars.Setting.anonymous_payment)
                                ucCardsAndKeys1.writevalue(0);
                            else
                            {
                                MessageBox.Show("Die Karte wurde geändert oder entfernt!");

                                return;
                            }
                            // Logs the clearing with the fixed type 'Karte leeren'. OleDb
                            // parameters are positional, so the three AddWithValue calls must stay
                            // in the order of the question marks.
                            string strSql = "INSERT INTO tContactAmount (ID_Contact,amount,cUser,IncreaseType) VALUES (?, ?, ?, 'Karte leeren')";
                            OleDbCommand cmdAmount = new OleDbCommand(strSql, GlobalVars.DataBase.Connection);
                            // Anonymous card holders have no ID_Person, so the restaurant id is
                            // recorded as the contact instead.
                            if (GlobalVars.Customer.Exists)
                                cmdAmount.Parameters.AddWithValue("@ID_Contact", GlobalVars.Customer.EmployeeData["ID_Person"]);
                            else
                                cmdAmount.Parameters.AddWithValue("@ID_Contact", GlobalVars.Setting.RestaurantId);
                            cmdAmount.Parameters.AddWithValue("@amount", decAmount);
                            // A null database user is stored as an empty string rather than
                            // DBNull.
                            cmdAmount.Parameters.AddWithValue("@cUser", GlobalVars.Setting.DatabaseUser ?? "");
                            cmdAmount.ExecuteNonQuery();
                            GlobalVars.InfoForm.AddLine("Betrag auf Karte wurde gelöscht");
                            // A receipt is printed only on request, using the configured left and
                            // top margins on prntAmount.
                            if (MessageBox.Show("Soll ein Beleg gedruckt werden?", "Drucken", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                prntAmount.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                                prntAmount.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                                prntAmount.Print();
                            }
                        }
                        DisplayCustomerCredit();
                        // Marks pending data for the web transfer once; the flag is only raised
                        // here, never cleared.
                        if (GlobalVars.Setting.Transfer && GlobalVars.WebTransfer.DataToTransfer == false)
                        {
                            GlobalVars.WebTransfer.DataToTransfer = true;
                        }
                        // With transfer and database balances together, connections are closed and
                        // Action is called again after the booking.
                        if (GlobalVars.Setting.Transfer && GlobalVars.Setting.DBAmount)
                        {
                            GlobalVars.DataBase.CloseConnections();
                            GlobalVars.Action();
                        }
                    }
                    // Runs even when the confirmation was cancelled, so the payment area and the
                    // balance line are rebuilt either way.
                    InitPayment();
                    ucCardsAndKeys1.Line2 = "Saldo: " + ucCardsAndKeys1.Amount.ToString("#,##0.00");
                }
                else
                {
                    // A zero balance is reported first. The second message appears only for a
                    // non-zero balance with no known customer, which here also means anonymous
                    // payment is off.
                    if (ucCardsAndKeys1.Amount == decimal.Zero)
                    {
                        MessageBox.Show("Der Betrag ist bereits 0");
                    }
                    else if (GlobalVars.Customer.Exists == false)
                    {
                        MessageBox.Show("Keine gültige Karte. Die Karte kann keiner Person zugeordnet werden!");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failing card read or insert, ends in a message box and
                // is not logged.
                MessageBox.Show(ex.Message, "Fehler in ucButtons_Clicked6");
            }
        }
        /// <summary>
        /// Asks billing to create a voucher, then calls CalculateTotal.
        /// </summary>
        private void CreateVoucher()
        {
            GlobalVars.Billing.CreateVoucher();
            CalculateTotal();
        }
        private void GetVoucherInfo()
        {
            GlobalVars.Billing.GetVoucher();
        }
        private void CreateRebateByCode()
        {
            GlobalVars.Billing.CreatRebateByCode(null, false);
        }
        /// <summary>
        /// Resets settings and, unless the web touch mode is used, pushes every card-reader setting
        /// into ucCardsAndKeys1. Only after that does it start the reader. It then adjusts the
        /// layout for rebates, payment columns and card-type specific controls.
        /// </summary>
        private void LoadSettings()
        {
            classes.Log.LogInfo("LoadSettings", this.Name);
            GlobalVars.ResetSettings();
            if (GlobalVars.Setting.UseWebTouch == false)
            {
                // maxErrors is narrowed to byte, so only values from 0 to 255 keep their meaning.
                ucCardsAndKeys1.MaxErrorCount = (byte)GlobalVars.Setting.maxErrors;
                ucCardsAndKeys1.maxAmount = GlobalVars.Setting.MaxCardAmount;
                ucCardsAndKeys1.minAmount = GlobalVars.Setting.MinCardAmount;
                ucCardsAndKeys1.ConvertHexToDecimal = GlobalVars.Setting.HexToDec;
                ucCardsAndKeys1.Header = GlobalVars.Setting.CardHeader;
                ucCardsAndKeys1.CardName = GlobalVars.Setting.CardName;
                ucCardsAndKeys1.Section = GlobalVars.Setting.Section;
                ucCardsAndKeys1.ComPort = GlobalVars.Setting.CardPort;
                ucCardsAndKeys1.Setting = GlobalVars.Setting.CardSetting;
                ucCardsAndKeys1.type = ucCardsAndKeys1.TypeFromString(GlobalVars.Setting.CardType);
                ucCardsAndKeys1.StartString = GlobalVars.Setting.StartString;
                ucCardsAndKeys1.LengthString = GlobalVars.Setting.LengthString;
                ucCardsAndKeys1.TimeOut = GlobalVars.Setting.CardTimeOut;
                ucCardsAndKeys1.Prefix = GlobalVars.Setting.Prefix;
                ucCardsAndKeys1.Suffix = GlobalVars.Setting.Suffix;
                ucCardsAndKeys1.PassWord = GlobalVars.Setting.CardPassword;
                ucCardsAndKeys1.WaitMS = GlobalVars.Setting.CardWait;
                ucCardsAndKeys1.Line1 = GlobalVars.Setting.Line1;
                ucCardsAndKeys1.Line2 = GlobalVars.Setting.Line2;
                ucCardsAndKeys1.ReadSerial = GlobalVars.Setting.ReadSerial;
                ucCardsAndKeys1.ReverseSerial = GlobalVars.Setting.ReverseSerial;
                ucCardsAndKeys1.AllowDayClose = GlobalVars.Setting.AllowDayClose;
                if (GlobalVars.Setting.LogInfo)
                {
                    // Logging goes to a LOG folder under the database path. For eps42 the next
                    // statement replaces this with a folder under the application path, so that
                    // order matters.
                    ucCardsAndKeys1.LogPath = GlobalVars.Setting.DatabasePath + "\\LOG\\";
                }

                if (GlobalVars.Setting.CardType == "eps42")
                    ucCardsAndKeys1.LogPath = UserSettings.PriviTixAppPath + "\\LOG\\EPS42";

                try
                {
                    // Starting the reader is isolated so a failure is logged and the rest of the
                    // layout setup still runs.
                    ucCardsAndKeys1.Running = true;
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "LoadSettings/Start Leser");
                }
                InitPaymentControll();
                // The rebate strip only appears when employee rebates are configured and billing
                // reports a rebate exists.
                if ((GlobalVars.Setting.EmployeeRebates != null) && GlobalVars.Setting.EmployeeRebates.Length > 0)
                {
                    if (GlobalVars.Billing.RebateExists)
                    {
                        // Makes room for the rebate strip: with a strip height of 40, the sales
                        // grid moves down by 40 and shrinks by 40, so its bottom edge stays put.
                        ugtSell.Top = ugtSell.Top + ucEGRebate.Height;
                        ugtSell.Height = ugtSell.Height - ucEGRebate.Height;
                        ucEGRebate.Visible = true;
                    }
                    else
                        ucEGRebate.Visible = false;
                }
                uctmPayment.Columns = (short)GlobalVars.Setting.PayColumns;
                // "com" readers get an immediate read at startup. "quick" shows the display label.
                if (GlobalVars.Setting.CardType == "com")
                {
                    ucCardsAndKeys1.ReadCard();

                }
                else if (GlobalVars.Setting.CardType == "quick")
                {
                    lblDisplay.Visible = true;
                }
                else if (GlobalVars.Setting.CardType == "quickinformacr" || GlobalVars.Setting.CardType == "eps42")
                {
                    uctmBillingButtons.ButtonVisible(1041, false);
                    uctmBillingButtons.ButtonVisible(1042, false);
                    // For these card types the balance is preset to the configured maximum, and
                    // the two billing buttons hidden here are hidden again later by
                    // SetButtonsVisibleState.
                    ucCardsAndKeys1.Amount = (decimal)ucCardsAndKeys1.maxAmount;
                }
                // Monthly support with shots reuses lblDisplay with a fixed width and a larger
                // bold font.
                if (GlobalVars.Setting.MonthSupport && GlobalVars.Setting.MonthSupportShots)
                {
                    lblDisplay.Visible = true;
                    lblDisplay.Width = 135;
                    lblDisplay.Font = new System.Drawing.Font("Verdana", 12, FontStyle.Bold);
                }
            }
        }

        private void btnIncrease_Click(object sender, EventArgs e)
        {
            classes.Log.LogInfo("btnIncrease_Click", this.Name);
            IncreaseAmountOnCard();
        }
        /// <summary>
        /// Asks for the cash given in a number dialog. Only when that exceeds the amount due is the
        /// due amount booked as cash and the change shown. Example: 50.00 given against 32.40 books
        /// 32.40 and shows Retourgeld as -50.00 + 32.40 = -17.60.
        /// </summary>
        private void btnReturnCash_Click(object sender, EventArgs e)
        {
            classes.Log.LogInfo("btnReturnCash_Click", this.Name);
            frmNumber frm = new frmNumber();
            frm.ShowDialog();
            decimal decAmount = 0;
            // The entered number is read only while the dialog is not disposed; otherwise
            // decAmount stays 0.
            if (!(frm.IsDisposed))
            {
                decAmount = frm.Number;
                frm.Dispose();
                this.Focus();
                if (txtPcs.Visible)
                {
                    txtPcs.Focus();

                }
            }
            if (decAmount > GlobalVars.Billing.FinalTotal)
            {
                GlobalVars.Billing.AddPayment(GlobalVars.Setting.CashPaymentCategory, GlobalVars.Billing.FinalTotal);
                GlobalVars.Display.InfoLine("Gegeben:", decAmount);
                GlobalVars.Display.InfoLine("Retourgeld:", -decAmount + GlobalVars.Billing.FinalTotal);
                GlobalVars.Billing.Total = CalculateTotal(); //Aktuellen Betrag aktualisieren
            }
            this.Focus();
            if (txtPcs.Visible)
            {
                txtPcs.Focus();

            }
        }

        /// <summary>
        /// Recomputes button and panel visibility from billing, customer and sales state. Later
        /// statements override earlier ones for the same button, so changes to the order alter what
        /// the user sees.
        /// </summary>
        private void SetButtonsVisibleState()
        {
            try
            {
                classes.Log.LogInfo("SetButtonsVisibleState", this.Name);
                if (GlobalVars.Setting.SelfService)
                {
                    // In self service the two closing buttons need a request number, no running
                    // bill, nothing left to pay and at least one row in the sales grid.
                    if (GlobalVars.Billing.RequestNumber.Length > 0 &&
                        !(GlobalVars.Billing.RunningBill) && (GlobalVars.Billing.FinalTotal == decimal.Zero)
                        && (ugtSell.Rows.Count > 0))
                    {
                        uctmBillingButtons.ButtonVisible(1002, true);
                        uctmBillingButtons.ButtonVisible(1034, true);
                    }
                    else
                    {
                        uctmBillingButtons.ButtonVisible(1002, false);
                        uctmBillingButtons.ButtonVisible(1034, false);
                    }
                }
                else if (!(GlobalVars.Setting.SelfService) && !(GlobalVars.Billing.RunningBill) &&
                    (GlobalVars.Billing.FinalTotal == decimal.Zero) && GlobalVars.DataBase.SaleDataCount > 0 && !(GlobalVars.Billing.Loss))
                {
                    uctmBillingButtons.ButtonVisible(1002, true);
                    uctmBillingButtons.ButtonVisible(1034, true);
                }
                else if (!(GlobalVars.Setting.SelfService) && !(GlobalVars.Billing.RunningBill) && GlobalVars.DataBase.SaleDataCount > 0 &&
                    GlobalVars.Setting.PaymentMode == classes.Settings.PaymentModes.Retourgeld)
                {
                    uctmBillingButtons.ButtonVisible(1002, true);
                    uctmBillingButtons.ButtonVisible(1034, true);
                }
                else
                {
                    uctmBillingButtons.ButtonVisible(1002, false);
                    uctmBillingButtons.ButtonVisible(1034, false);
                }

                // The payment selector shows only while something is left to pay after support and
                // payments. Example: total 10, support 3 and payments 7 leave 0, so it is hidden.
                if (GlobalVars.Billing.Total - GlobalVars.Billing.SupportTotal - GlobalVars.Billing.PaymentTotal != decimal.Zero)
                    uctmPayment.Visible = true;
                else
                    uctmPayment.Visible = false;
                // Bill and print need payments matching the total exactly, at least one sale or
                // payment, a tip that is not negative and enough cash handed over to cover the
                // cash payment.
                if (GlobalVars.Billing.Total == GlobalVars.Billing.PaymentTotal &&
                    (GlobalVars.DataBase.SaleDataCount > 0 || GlobalVars.Billing.CurrentCart.Payments.Count > 0) &&
                    GlobalVars.Billing.Tip >= decimal.Zero && GlobalVars.Billing.CashGiven >= GlobalVars.Billing.CashPayment)
                {
                    btnBill.Visible = true;
                    btnPrintBill.Visible = true;
                }
                else
                {
                    btnBill.Visible = false;
                    btnPrintBill.Visible = false;
                }
                // Card-type names are compared in lower case here, unlike the exact comparisons
                // elsewhere in this form.
                if (GlobalVars.Setting.CardType.ToLower() != "quick" && GlobalVars.Setting.CardType.ToLower() != "quickinformacr" &&
                    GlobalVars.Setting.CardType.ToLower() != "nfc" && GlobalVars.Setting.CardBook && (GlobalVars.Customer.Exists || GlobalVars.Setting.anonymous_payment))
                {
                    uctmBillingButtons.ButtonVisible(1041, true);
                    uctmBillingButtons.ButtonVisible(1042, true);
                }
                else
                {
                    uctmBillingButtons.ButtonVisible(1041, false);
                    uctmBillingButtons.ButtonVisible(1042, false);
                }
                // Once sales exist, the open-table and further-actions buttons and the two card
                // buttons just enabled above are hidden again, so this block overrides the
                // card-type check.
                if (GlobalVars.DataBase.SaleDataCount > 0)
                {
                    uctmBillingButtons.ButtonVisible(1021, false);
                    ucButtons.Visible = false;
                    uctmBillingButtons.ButtonVisible(1022, false);
                    uctmBillingButtons.ButtonVisible(1041, false);
                    uctmBillingButtons.ButtonVisible(1042, false);
                }
                else
                {
                    uctmBillingButtons.ButtonVisible(1021, true);
                    // The caption lists the open-table count, then on a new line the pieces with
                    // no decimals and the sales value with two decimals.
                    uctmBillingButtons.ButtonText(1021, GlobalVars.ControlSetting.OpenTables + " (" +
                        GlobalVars.Billing.GetOpenTableCount(true).ToString() + ")\n" + GlobalVars.Billing.OpenTablePieces.ToString("#,##0") + " Stk. " +
                        GlobalVars.Billing.OpenTableSale.ToString("#,##0.00"));

                    uctmBillingButtons.ButtonVisible(1022, true);
                    uctmBillingButtons.ButtonBackColor(1022, GlobalVars.Setting.HTMLButtonBackColor);
                    uctmBillingButtons.ButtonText(1022, GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.Weiteres));
                }
                // Keypad and filter buttons are adjusted only when the sales grid is neither
                // expanded nor the last focused control.
                if (bSellIsExpanded == false && sLastFocusedControl != ugtSell.Name)
                {
                    if (GlobalVars.Setting.PaymentMode != classes.Settings.PaymentModes.Retourgeld && pnlBilling.Visible == false)
                    {
                        ucNumbers.Visible = false;
                        uctmFilterButtons.Visible = false;
                    }
                    else if (GlobalVars.Setting.PaymentMode == classes.Settings.PaymentModes.Retourgeld && pnlBilling.Visible == true)
                    {
                        // In change mode with the billing panel open, the keypad is shown unless
                        // the kiosk layout is used.
                        ucNumbers.Visible = GlobalVars.Setting.IsKioskLayout == false;
                        uctmFilterButtons.Visible = false;
                    }
                }
                if (GlobalVars.Setting.UseInfoForm)
                {
                    // The info form mirrors the amount due, support, card balance and invoice sum.
                    // Its person line is the contact code followed by the identity number, or
                    // empty with no customer.
                    GlobalVars.InfoForm.ToPay = GlobalVars.Billing.FinalTotal;
                    GlobalVars.InfoForm.Support = GlobalVars.Billing.SupportTotal;
                    GlobalVars.InfoForm.AmountOnCard = ucCardsAndKeys1.Amount;
                    GlobalVars.InfoForm.InvoiceSum = GlobalVars.Billing.Total;
                    if (GlobalVars.Customer.Exists)
                    {
                        GlobalVars.InfoForm.Person = GlobalVars.Customer.EmployeeData["ContactCode"].ToString() + " " + GlobalVars.Customer.IdentityNr;
                    }
                    else
                    {
                        GlobalVars.InfoForm.Person = "";
                    }
                }
                // Customer and table buttons are highlighted while a customer is set or a table is
                // open (TableId above 0).
                if (GlobalVars.Customer.Exists)
                {
                    uctmBillingButtons.ButtonBackColor(1011, GlobalVars.Setting.HTMLButtonImportantBackColor);
                }
                else
                {
                    uctmBillingButtons.ButtonBackColor(1011, GlobalVars.Setting.HTMLButtonBackColor);
                }
                if (GlobalVars.Billing.TableId > 0)
                {
                    uctmBillingButtons.ButtonBackColor(1001, GlobalVars.Setting.HTMLButtonImportantBackColor);
                }
                else
                {
                    uctmBillingButtons.ButtonBackColor(1001, GlobalVars.Setting.HTMLButtonBackColor);
                }
                // This button appears only with sales in the cart, no payments yet and a known
                // customer.
                if (GlobalVars.DataBase.SaleDataCount > 0 && GlobalVars.Billing.CurrentCart.Payments.Count == 0 && GlobalVars.Customer.Exists)
                {
                    uctmBillingButtons.ButtonVisible(1044, true);
                }
                else
                {
                    uctmBillingButtons.ButtonVisible(1044, false);
                }
                setKioskBooking();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".SetButtonsVisibleState");
            }
        }

        /// <summary>
        /// Entering the search field behaves like clicking it.
        /// </summary>
        private void txtSFilter_Enter(object sender, EventArgs e)
        {
            classes.Log.LogInfo("txtSFilter_Enter", this.Name);
            txtSFilter_Click(sender, e);
        }

        /// <summary>
        /// Leaving the search field puts back the localized placeholder text and hides the keypad
        /// and filter buttons.
        /// </summary>
        private void txtSFilter_Leave(object sender, EventArgs e)
        {
            classes.Log.LogInfo("txtSFilter_Leave", this.Name);
            txtSFilter.Text = Privitix.Languages.Resources.tSearchField;
            ucNumbers.Visible = false;
            uctmFilterButtons.Visible = false;
        }

        private void btnDelAmount_Click(object sender, EventArgs e)
        {
            classes.Log.LogInfo("btnDelAmount_Click", this.Name);
            DeleteAmountOnCard();
        }

        /// <summary>
        /// Clears the balance state, obtains an identity number and assigns it to the customer. It
        /// then either fills customer data or falls back to the no-customer or anonymous view, and
        /// finally recalculates support, totals, payment, rebates and buttons.
        /// </summary>
        private void GetCustomer()
        {
            classes.Log.LogInfo("GetCustomer", this.Name);
            try
            {
                ucCardsAndKeys1.Line1 = "lese Daten";
                ucCardsAndKeys1.Line2 = "";
                // Balances and the request number are reset first, so a failed or cancelled lookup
                // never keeps the previous customer's amounts.
                GlobalVars.Billing.AvailableAmountOnCard = 0;
                GlobalVars.Billing.AvailableAmountOnCardBeforePaying = 0;
                GlobalVars.Billing.RequestNumber = "";
                Cursor.Current = Cursors.WaitCursor;
                // Types without a readable card take the ID from the reader control when
                // QuickGetID is set and an ID is present. Otherwise they ask in the customer
                // dialog.
                if (GlobalVars.Setting.CardType == "manual" || GlobalVars.Setting.CardType == "quick"
                    || GlobalVars.Setting.CardType == "quickinformacr" || GlobalVars.Setting.CardType == "eps42")
                {
                    if (GlobalVars.Setting.QuickGetID && ucCardsAndKeys1.IDNR.Length > 0)
                    {
                        strIDNR = ucCardsAndKeys1.IDNR.ToString();
                    }
                    else
                    {
                        frmCustomer frm = new frmCustomer();
                        frm.ShowDialog();
                        if (!(frm.IsDisposed))
                        {
                            strIDNR = frm.IDNR;
                        }
                        else
                        {
                            // A dialog closed by disposing clears both the identity number and
                            // ID_Person.
                            strIDNR = "";
                            GlobalVars.Customer.ID_Person = null;
                        }
                    }
                    if (GlobalVars.Setting.CardType == "quickinformacr" || GlobalVars.Setting.CardType == "eps42")
                    {
                        ucCardsAndKeys1.Amount = (decimal)ucCardsAndKeys1.maxAmount;
                    }
                }
                else
                {
                    ucCardsAndKeys1.ReadCard();
                    strIDNR = ucCardsAndKeys1.IDNR.ToString();
                    // Cards that return no ID or "0" fall back to manual entry in the customer
                    // dialog.
                    if (strIDNR == "" || strIDNR == "0")
                    {
                        frmCustomer frm = new frmCustomer();
                        frm.ShowDialog();
                        if (!(frm.IsDisposed))
                            strIDNR = frm.IDNR;
                        else
                        {
                            strIDNR = "";
                            GlobalVars.Customer.ID_Person = null;
                        }
                    }
                }
                // Customer.Exists is read only after IdentityNr has been set from strIDNR.
                GlobalVars.Customer.IdentityNr = strIDNR;
                if (GlobalVars.Customer.Exists)
                {
                    SetCustomer();
                }
                else
                {
                    uctmBillingButtons.ButtonBackColor(1011, GlobalVars.Setting.HTMLButtonBackColor);
                    if (GlobalVars.Setting.anonymous_payment)
                    {
                        // Anonymous payment takes the balance straight from the card and also
                        // keeps it as the before-paying amount.
                        GlobalVars.Billing.AvailableAmountOnCard = ucCardsAndKeys1.Amount;
                        GlobalVars.Billing.AvailableAmountOnCardBeforePaying = GlobalVars.Billing.AvailableAmountOnCard;
                        apiFunctions.RunUserBeep();

                    }
                    lblCustomer.Text = "kein Kunde";
                    uctmBillingButtons.ButtonText(1011, GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.Kunden));
                    ucCardsAndKeys1.Line1 = "kein Kunde";
                    GlobalVars.Billing.SupportedToday = 0;
                }
                if (GlobalVars.Setting.CalculateSupport)
                {
                    // Menu support is recalculated for the current rotation before the total is
                    // computed, so lblSum includes the new support.
                    CurrentRotationId = GlobalVars.Billing.CurrentRotationID;
                    ReCalculateMenueSupport();
                }
                lblSum.Text = CalculateTotal().ToString("#,##0.00");
                InitPayment();
                CreateRebateButtons();
                Cursor.Current = Cursors.Default;
                SetButtonsVisibleState();
                GlobalVars.Locking.ResetLockTimer();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "GetCustomer");
            }
            finally
            {
                // Focus is restored and an open database connection is closed even when the lookup
                // threw.
                pcsFocus();
                this.Focus();
                if (GlobalVars.DataBase.Connection.State == ConnectionState.Open)
                {
                    GlobalVars.DataBase.Connection.Close();
                }
            }
        }
        /// <summary>
        /// Fills labels, button caption and card display from the customer record. It loads the
        /// database balance when balances live in the database, then hands the balance to billing
        /// and adds preorders except for the buffet database user.
        /// </summary>
        private void SetCustomer()
        {
            classes.Log.LogInfo("SetCustomer", this.Name);
            lblCustomer.Text = GlobalVars.Customer.EmployeeData["ContactCode"].ToString();
            uctmBillingButtons.ButtonText(1011, GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.Kunden) +
                "\n" + lblCustomer.Text);
            if (GlobalVars.Setting.DBAmount)
            {
                ucCardsAndKeys1.Amount = GlobalVars.Customer.GetCurrentCardAmount();
            }
            // The first display line is always exactly 16 characters: "MEIER" is padded with 11
            // spaces, and a 20-character code is cut after 16.
            ucCardsAndKeys1.Line1 = GlobalVars.Customer.EmployeeData["ContactCode"].ToString().PadRight(16, ' ').Substring(0, 16);
            ucCardsAndKeys1.Line2 = "Saldo: " + ucCardsAndKeys1.Amount.ToString("#,##0.00");

            // Monthly support figures are fetched before the credit display and before billing
            // receives the balance.
            GetMonthlySupportByMaxAmount();
            GetMonthlySupport();
            DisplayCustomerCredit();
            DisplayLogin();
            GlobalVars.Billing.SetCustomer(ucCardsAndKeys1.Amount);
            if (GlobalVars.Setting.DatabaseUser != "buffet")
                AddPreorder(strIDNR);
            uctmBillingButtons.ButtonBackColor(1011, GlobalVars.Setting.HTMLButtonImportantBackColor);
            apiFunctions.RunUserBeep();
        }
    }
}
