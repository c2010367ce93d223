/*
 * Runs the point-of-sale form's button and grid-cell handlers: cart row edits, payments, the
 * piece-count box, card re-reading and the command buttons along the bottom of the main dialog.
 * Every path changes the shared GlobalVars state (Billing, Customer, Setting, DataBase,
 * WebTransfer, Locking) and then calls CalculateTotal, which recomputes the bill and rewrites the
 * sum, to-pay, tip and return labels. Payment changes go through AddPayment or DeletePayment,
 * which both end in CalculateTotal, so the labels match the Billing totals after each change. The
 * bottom-button handler either stores a request number (self-service) or dispatches on the button
 * ID, then restores the last menu control and refreshes button visibility unless the application
 * is closing.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using cardsandkeys;
using privitix.classes;
using privitix.classes.entity;
using Privitix.Languages;
using DataSetHelper;
using Infragistics.Win;
using Infragistics.Win.Printing;
using Infragistics.Win.UltraWinGrid;
using Newtonsoft.Json;
using touchme;
using Z.Expressions;
using static privitix.classes.GlobalVars;
using Action = System.Action;
using Color = System.Drawing.Color;
using FastMember;
using Font = System.Drawing.Font;
using TouchMe = privitix.classes.Messages.TouchMe;

namespace privitix
{
    public partial class frmTouchMe : Form
    {
        #region GUI
        /// <summary>
        /// summe: artikel + zuschläge
        /// </summary>
        /// <returns></returns>
        private decimal CalculateTotal()
        {
            // Asks Billing to recompute its totals, copies the results into the sum, support,
            // to-pay, final, tip and return labels, starts payment setup when anything is owed,
            // and returns Billing.Total; any exception is logged and 0 is returned, so
            // TrackEventEnd is skipped in that case.
            try
            {
                Log.LogInfo("Total", this.Name);
                Log.TrackEventStart("CalculateTotal");
                
                //get Sumvalue
                GlobalVars.Billing.CalculateTotal();
                // The sum label gets the literal prefix shown followed by the formatted total; the
                // support label shows SupportTotal with its sign flipped, so a support of 5 reads
                // as -5.00.
                lblSum.Text = "lblSUM" + GlobalVars.Billing.Total.ToString("#,##0.00");
                lblSupporting.Text = (-GlobalVars.Billing.SupportTotal).ToString("#,##0.00");
                // The amount due is Total minus SupportTotal; with a repeated bill it gets a count
                // prefix, e.g. Total 20, SupportTotal 5, BillRepeater 3 shows "3x15.00"
                // (separators follow the current culture), while BillRepeater 1 shows just
                // "15.00".
                if(GlobalVars.Billing.BillRepeater > 1)
                {
                    lblToPay.Text = GlobalVars.Billing.BillRepeater.ToString() + "x" + (GlobalVars.Billing.Total - GlobalVars.Billing.SupportTotal).ToString("#,##0.00");
                    lblPMToPay.Text = GlobalVars.Billing.BillRepeater.ToString() + "x" + (GlobalVars.Billing.Total - GlobalVars.Billing.SupportTotal).ToString("#,##0.00");
                }
                else
                {
                    lblToPay.Text = (GlobalVars.Billing.Total - GlobalVars.Billing.SupportTotal).ToString("#,##0.00");
                    lblPMToPay.Text = (GlobalVars.Billing.Total - GlobalVars.Billing.SupportTotal).ToString("#,##0.00");
                }
                txtFinalSum.Text = GlobalVars.Billing.FinalTotal.ToString("#,##0.00");
                lblPMTipValue.Text = GlobalVars.Billing.Tip.ToString("#,##0.00");
                // Return amount is Tip + CashPayment - CashGiven; for example tip 1, cash payment
                // 19 and cash given 20 gives 0.00.
                lblPMReturn.Text = (GlobalVars.Billing.Tip + GlobalVars.Billing.CashPayment - GlobalVars.Billing.CashGiven).ToString("#,##0.00");

                // In self-service mode with a logged-in customer the final-sum box is overwritten
                // with a fixed zero text, whatever FinalTotal held above.
                if(GlobalVars.Setting.SelfService && GlobalVars.Customer.Exists)
                {
                    txtFinalSum.Text = "0,00";
                }

                // Payment setup runs only when there is something on the bill; with both totals at
                // zero the payment controls are left as they are.
                if (GlobalVars.Billing.Total != 0 || GlobalVars.Billing.FinalTotal != 0)
                {
                    InitPayment();
                }

                SetButtonsVisibleState();
                // The toggle button shows the sale record count, a slash and the sum label's text
                // exactly as set above, prefix included.
                btnToggleMenuPayments.Text = GlobalVars.DataBase.SaleDataCount.ToString() + "/" + lblSum.Text;

                Log.TrackEventEnd("CalculateTotal");

                return GlobalVars.Billing.Total;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".CalculateTotal", true);
                // Callers use this 0 as the total when the calculation failed; the error has
                // already been logged.
                return 0;
            }
        }

        /// <summary>
        /// Records a payment of the given amount in the given payment category, recalculates the
        /// totals, refreshes the payment grid and cash box, and resets the lock timer; on failure
        /// it logs the error and shows a message box instead of throwing.
        /// </summary>
        private void AddPayment(int IdPaymentCategory, decimal PaymentAmount)
        {
            Log.LogInfo("AddPayment", this.Name);
            try
            {
                GlobalVars.Action();
                Cursor.Current = Cursors.WaitCursor;

                // The payment is added to Billing before CalculateTotal so that the new payment is
                // part of the recomputed FinalTotal and return amount.
                GlobalVars.Billing.AddPayment(IdPaymentCategory, PaymentAmount, true, null, null);

                // CalculateTotal sets lblSum itself; this line then replaces that text with the
                // plain formatted total it returned.
                lblSum.Text = CalculateTotal().ToString("#,##0.00");
                ugPayments.Refresh();
                txtPMGiven.Text = GlobalVars.Billing.CashPayment.ToString("#,##0.00");

                Cursor.Current = Cursors.Default;
                GlobalVars.Locking.ResetLockTimer();
                pcsFocus();
                // Cleared after each added payment so the next return-cash click starts from its
                // first-click state.
                _firstReturnCashClicked = false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.AddPayment", true);
                // The user sees the exception text; the bill keeps whatever state Billing reached
                // before the exception.
                MessageBox.Show(ex.Message,Resources.Error_Message + " Zahlung konnte nicht durchgeführt werden");
            }
        }

        /// <summary>
        /// Removes the payment with the given category ID from the bill and refreshes the cash box
        /// and totals; nothing happens while a bill is running, and errors are only logged.
        /// </summary>
        private void DeletePayment(int IdPaymentCategory)
        {
            Log.LogInfo("DeletePayment", this.Name);
            try
            {
                // Payments are left untouched while RunningBill is set; this guard also covers
                // callers such as the payment grid handler.
                if (!GlobalVars.Billing.RunningBill)
                {
                    GlobalVars.Action();
                    Cursor.Current = Cursors.WaitCursor;

                    GlobalVars.Billing.DeletePayment(IdPaymentCategory);

                    txtPMGiven.Text = GlobalVars.Billing.CashPayment.ToString("#,##0.00");
                    lblSum.Text = CalculateTotal().ToString("#,##0.00");
                    Cursor.Current = Cursors.Default;
                    pcsFocus();
                    // Reset after the payment is removed, as the pieces handler does on invalid
                    // input.
                    bFirstNumberClick = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".DeletePayment", true);
            }
        }

        #endregion

        

        /// <summary>
        /// Checks on every edit that the piece-count box still parses as a decimal in the
        /// application's culture; a valid value only resets the lock timer.
        /// </summary>
        private void txtPcs_TextChanged(object sender, EventArgs e)
        {
            Log.LogInfo("txtPcs_TextChanged", this.Name);
            try
            {
                var nF = Convert.ToDecimal(txtPcs.Text, Utils.Culture);
                GlobalVars.Locking.ResetLockTimer();
            }
            catch
            {
                MessageBox.Show("Sie müssen eine Zahl größer  0 eingeben.",Resources.Error_Message + " txtPcs_TextChanged");
                bFirstNumberClick = true;
                // Writing "1" raises TextChanged again, and that second call parses successfully,
                // so the reset does not loop.
                txtPcs.Text = "1";
            }
        }

        /// <summary>
        /// Before looking up the customer, clears a stored employee card if the same card ID is
        /// presented again after the configured timeout, so the lookup then reads it afresh.
        /// </summary>
        private void btnGetID_Click(object sender, EventArgs e)
        {
            Log.LogInfo("btnGetID_Click", this.Name);
            if(ucCardsAndKeys1.type == CardType.EMPLOYEE)
            {
                if (strIDNR == ucCardsAndKeys1.IDNR)
                {
                    // For example, with CardTimeOut 30 and a last change at 10:00:00, a click at
                    // 10:00:31 clears the card data and a click at 10:00:20 keeps it.
                    if (DateTime.Now > ucCardsAndKeys1.LastChange.AddSeconds(GlobalVars.Setting.CardTimeOut))
                    {
                        ucCardsAndKeys1.ClearAll();
                    }
                }
            }
            // Always called, whether or not the card data was cleared above.
            GetCustomer();
        }

        /// <summary>
        /// Handles the cart grid's cell buttons by column key: delete row, course down/up, pieces
        /// down/up and side dish. Each path works on the CartItem bound to the clicked row, and
        /// every handled click ends by backing up the cart data in the background.
        /// </summary>
        private void ugtSell_ClickCellButton(object sender, CellEventArgs e)
        {
            int quantity = 1;
            Log.LogInfo("ugtSell_ClickCellButton", this.Name);
            try
            {
                if (e.Cell.Column.Key == "btnDel")
                {
                    // Rows cannot be deleted while a bill is running; the other buttons have no
                    // such guard.
                    if (!GlobalVars.Billing.RunningBill)
                    {
                        var _cartItem = (CartItem)e.Cell.Row.ListObject;
                        GlobalVars.Billing.DeleteItem(_cartItem);

                        // Menu control counters are refreshed on a worker task, so the handler
                        // returns before they are updated.
                        Task.Run(() => SetCounterOnMenuControls());
                    }
                }
                else
                {
                    if (e.Cell.Column.Key == "btnCourseDown")
                    {
                        var _cartItem = (CartItem)e.Cell.Row.ListObject;
                        // A missing course or a course of 1 or less becomes 1, so stepping down
                        // stops at course 1; for example course 3 becomes 2 and course 1 stays 1.
                        if (_cartItem.CourseNr == null || _cartItem.CourseNr <= 1)
                        {
                            GlobalVars.Billing.CurrentCart.SetCourse(_cartItem.SaleCounter, 1);

                        }
                        else
                        {
                            GlobalVars.Billing.CurrentCart.SetCourse(_cartItem.SaleCounter, _cartItem.CourseNr.Value-1);
                        }
                    }
                    else if (e.Cell.Column.Key == "btnCourseUp")
                    {
                        var _cartItem = (CartItem)e.Cell.Row.ListObject;
                        // A row without a course starts at course 1; otherwise the course goes up
                        // by one with no upper bound in this code.
                        if (_cartItem.CourseNr == null)
                        {
                            GlobalVars.Billing.CurrentCart.SetCourse(_cartItem.SaleCounter, 1);
                        }
                        else
                        {
                            GlobalVars.Billing.CurrentCart.SetCourse(_cartItem.SaleCounter, _cartItem.CourseNr.Value+1);
                        }
                    }
                    else if (e.Cell.Column.Key == "btnPiecesDown")
                    {
                        var _cartItem = (CartItem) e.Cell.Row.ListObject;
                        // One cancelled-order record per cart item with the same SaleCounter, each
                        // written for the clicked row with quantity 1; with a customer the person
                        // ID and table "0" are passed, otherwise no person and the current table
                        // ID.
                        foreach (CartItem item in GlobalVars.Billing.CurrentCart.Items.Where(q => q.SaleCounter == _cartItem.SaleCounter).ToList())
                        {
                            if (GlobalVars.Customer.Exists)
                            {
                                GlobalVars.SQLCommand.SaveCancelledOrder(_cartItem, GlobalVars.Customer.ID_Person.ToString(),"0", GlobalVars.Billing.Loss, quantity);
                            }
                            else
                            {
                                GlobalVars.SQLCommand.SaveCancelledOrder(_cartItem, null, GlobalVars.Billing.TableId.ToString(), GlobalVars.Billing.Loss, quantity);
                            }
                        }
                  
                        // A row with one piece is removed instead of dropping to zero; larger
                        // counts go down by one, e.g. 3 becomes 2.
                        if (_cartItem.Pieces == 1)
                        {
                            GlobalVars.Billing.DeleteItem(_cartItem);

                        }
                        else
                        {
                            GlobalVars.Billing.CurrentCart.IncreasePieces(_cartItem.SaleCounter, -1);
                        }
                        CalculateTotal();
                        Task.Run(() => SetCounterOnMenuControls()); 
                        // The sale calculation runs on a worker task after CalculateTotal has
                        // already updated the labels on this thread.
                        Task.Run(() => GlobalVars.Billing.CalculateSale(Sale.SaleCategory.Item));
                    }
                    else if (e.Cell.Column.Key == "btnPiecesUp")
                    {
                        var _cartItem = (CartItem) e.Cell.Row.ListObject;
                        // For negative rows the plus button counts toward zero: a row at -1 is
                        // removed instead of reaching 0, and e.g. -3 becomes -2.
                        if (_cartItem.Pieces == -1)
                        {
                            GlobalVars.Billing.DeleteItem(_cartItem);
                        }
                        else
                        {
                            GlobalVars.Billing.CurrentCart.IncreasePieces(_cartItem.SaleCounter, 1);
                        }
                        CalculateTotal();
                        Task.Run(() => SetCounterOnMenuControls());
                        Task.Run(() => GlobalVars.Billing.CalculateSale(Sale.SaleCategory.Item));
                    }
                    else if (e.Cell.Column.Key == "btnSideDish")
                    {
                        // The row's SaleCounter identifies the cart line the side dish belongs to;
                        // after Billing adds it the totals are recalculated.
                        long SaleCounter = Convert.ToInt64(e.Cell.Row.Cells["SaleCounter"].Value);
                        GlobalVars.Billing.GetSideDish(SaleCounter);
                        CalculateTotal();

                        // The band's sort is rebuilt as SaleCounter only, ascending (the second
                        // argument is the descending flag), so rows appear in the order they were
                        // added.
                        ugtSell.DisplayLayout.Bands[0].SortedColumns.Clear();
                        ugtSell.DisplayLayout.Bands[0].SortedColumns.Add("SaleCounter", false);
                    }
                }

                // Runs after every handled cell button, including clicks on unknown columns and
                // guarded deletes that changed nothing.
                Task.Run(() => GlobalVars.Billing.BackupCartData());
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.ugtSell_Click", true);
                MessageBox.Show(ex.Message,Resources.Error_Message + " ugtSell_ClickCellButton");
            }
        }

        /// <summary>
        /// Any button cell in the payment grid deletes that row's payment, identified by the row's
        /// Id cell value.
        /// </summary>
        private void ugPayments_ClickCellButton(object sender, CellEventArgs e)
        {
            Log.LogInfo("ugPayments_ClickCellButton", this.Name);
            try
            {
                if (!GlobalVars.Billing.RunningBill)
                {
                    // DeletePayment checks RunningBill again, so this outer check only skips the
                    // call.
                    DeletePayment(Convert.ToInt32(e.Cell.Row.Cells["Id"].Value));
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.ugPayments_ClickCellButton", true);
                MessageBox.Show(ex.Message,Resources.Error_Message + " ugPayments_ClickCellButton");
            }
        }

        /// <summary>
        /// Paymen method, select and pay
        /// </summary>
        private void uctmPayment_Clicked(object sender, ClickedEventArgs e)
        {
            Log.LogInfo("uctmPayment_Clicked", this.Name);
            try
            {
                // Selecting a payment method pays the whole current FinalTotal in the clicked
                // payment category; AddPayment handles its own errors, so this catch only sees
                // failures outside it.
                AddPayment(e.IDClicked, GlobalVars.Billing.FinalTotal);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.uctmPayment_Clicked", true);
            }
        }

        #region ucButtons_Clicked
        /// <summary>
        /// Buttons on the bottom of the main dialog
        /// </summary>
        private void ucButtons_Clicked(object sender, ClickedEventArgs e)
        {
            // Dispatches the bottom buttons by their ID after counting the action and resetting
            // the lock timer. In self-service mode the ID selects a request number; otherwise a
            // switch runs the command. Most cases fall through to the trailing block, which
            // restores the last menu control and refreshes buttons; some cases return first.
            Log.LogInfo("ucButtons_Clicked", this.Name);
            int id = e.IDClicked;
            GlobalVars.Action();
            GlobalVars.Locking.ResetLockTimer();

            // The button bar is hidden on every click; nothing later in this handler makes it
            // visible again.
            ucButtons.Visible = false;

            

            // In self-service mode the button IDs from 1000 upward pick a request location; no
            // other command runs in this mode.
            if (GlobalVars.Setting.SelfService)
            {
                if (!GlobalVars.Customer.Exists)
                {
                    MessageBox.Show("Bitte melden Sie sich zuerst an!");
                }
                else
                {
                    // The ID is mapped to an index by subtracting 1000, e.g. ID 1000 uses
                    // strLocs[0] and ID 1003 uses strLocs[3].
                    GlobalVars.Billing.RequestNumber = strLocs[e.IDClicked - 1000];
                    lblCustomer.Text = GlobalVars.Customer.EmployeeData["ContactCode"].ToString() + " (" + GlobalVars.Billing.RequestNumber + ")";
                    // The billing button is shown only when no bill is running, nothing remains to
                    // pay and the cart grid has rows.
                    if (!GlobalVars.Billing.RunningBill && GlobalVars.Billing.FinalTotal == 0 && ugtSell.Rows.Count > 0)
                    {
                        uctmBillingButtons.ButtonVisible(1002, true);
                    }
                }
            }
            else
            {
                // The wait cursor is set for all commands; only some cases set it back to Default
                // themselves.
                Cursor.Current = Cursors.WaitCursor;
                switch (id)
                {
                    #region Exit
                    case 0: //Exit  
                        // Before exiting, the open cart is saved as a cancelled order if there are
                        // sale records, with the customer's contact ID when a customer is logged
                        // in.
                        if (GlobalVars.DataBase.SaleDataCount > 0)
                        {
                            if (GlobalVars.Customer.Exists)
                            {
                                GlobalVars.SQLCommand.SaveCancelledOrder(GlobalVars.Billing.CurrentCart, 
                                    GlobalVars.Customer.EmployeeData["ID_Contact"].ToString(), GlobalVars.Billing.Loss);
                            }
                            else
                            {
                                GlobalVars.SQLCommand.SaveCancelledOrder(GlobalVars.Billing.CurrentCart, null, GlobalVars.Billing.Loss);
                            }
                           
                        }
                        // Exits with true and returns directly, so the trailing menu and button
                        // refresh is skipped.
                        ExitPriviTix(true);
                        return;
                    #endregion

                    #region ligsit
                    case 1: //Aufladen
                        IncreaseAmountOnCard();
                        break;
                    #endregion
                    #region ligsit
                    case 2: // Wertherhalt / Bondruck
                        try
                        {
                            // The print dialog is given the card amount table from the shared data
                            // set before it opens.
                            frmPrintSelect form = new frmPrintSelect();
                            form.dtCardAmount = GlobalVars.DataBase.Data.Tables["tmpCardAmount"];
                            form.ShowDialog();
                            if (!form.IsDisposed)
                                form.Dispose();
                            this.Focus();
                            Cursor.Current = Cursors.Default;
                        }
                        catch (Exception ex)
                        {
                            Log.LogError(ex, "frmTouchMe.ucButtons_Clicked2", true);
                            MessageBox.Show(ex.Message,"Fehler beim Drucken");
                        }
                        break;
                    #endregion

                    #region Tausch
                    case 6: // Tausch
                        DeleteAmountOnCard();
                        break;
                    #endregion

                    #region nummerneingabe
                    case 3: //Open number dialog
                        try
                        {
                            frmNumber NumberDialog = new frmNumber();
                            this.Text = "PLU-Eingabe";
                            NumberDialog.ShowDialog();
                            if (!NumberDialog.IsDisposed)
                            {
                                // The entered number chooses the lookup mode passed to AddMenue:
                                // 1000 or more uses "BM", below that "M", e.g. 1234 gives "BM" and
                                // 42 gives "M".
                                if (NumberDialog.Number >= 1000)
                                {
                                    // The piece count is converted with Convert.ToInt32, so a
                                    // non-integer text such as "1.5" throws and ends up in the
                                    // catch below with its message box.
                                    GlobalVars.Billing.AddMenue((int)NumberDialog.Number, Convert.ToInt32(txtPcs.Text), "MenueNr", "BM");
                                }
                                else
                                {
                                    GlobalVars.Billing.AddMenue((int)NumberDialog.Number, Convert.ToInt32(txtPcs.Text), "MenueNr", "M");
                                }
                                // After an item is added the tare weight returns to 0 and button
                                // 1013 gets its default text back, so a tare applies to one item
                                // only.
                                GlobalVars.Billing.TareWeight = 0;
                                uctmBillingButtons.ButtonText(1013, "Tara");

                                NumberDialog.Dispose();
                                SetupControlsAfterAddMenue();
                            }
                            this.Focus();
                            Cursor.Current = Cursors.Default;
                        }
                        catch (Exception ex)
                        {
                            Log.LogError(ex, "frmTouchMe.ucButtons_Clicked3", true);
                            MessageBox.Show(ex.Message, "Fehler in PLU-Eingabe");
                        }
                        break;
                    #endregion

                    #region lgisit
                    case 4: //Tagesende
                        DayClose(Utils.DatabaseTime(), false);
                        break;
                    #endregion

                    #region lgisit
                    case 8: //Storno
                        frmRKSV rksv_form = new frmRKSV();
                        rksv_form.ShowDialog();
                        if (!rksv_form.IsDisposed) rksv_form.Dispose();
                        break;
                    #endregion
                    #region lgisit
                    case 1006: //Geldeinheiten
                        LoadCoinsNotes();
                        break;
                    #endregion

                    #region lgisit
                    case 1007:
                        LoadCashTransfer();
                        break;
                    #endregion

                    #region lgisit
                    //Statistik
                    case 1005: //Meine Verkäufe
                        MySales();
                        break;
                    #endregion

                    #region lgisit
                    case 108:
                        OpenBookingHistory();
                        break;
                    #endregion

                    #region lgsit
                    case 55:
                        LogOut();
                        break;
                    #endregion

                    #region ligsit
                    case 5:
                        ExitPriviTix(false);
                        break;
                    #endregion

                    #region lgisit
                    case 54:
                        OpenSettings();
                        break;
                    #endregion

                    #region lgisit
                    case 56:
                        UpdateApplication();
                        break;
                    #endregion
                    
                    #region lgisit
                    case 7://Vorbestellungen
                        // Preorders are loaded first; the preorder form opens only if that left a
                        // preorder table in DataBase.
                        getPreorder(false);
                        if (GlobalVars.DataBase.Preorder != null)
                        {
                            frmPreorder fPreo = new frmPreorder();
                            fPreo.ShowDialog();
                        }
                        else { MessageBox.Show("Vorbestellungen wurden noch nicht geladen!"); }
                        break;
                    #endregion

                    #region lgisit
                    // IDs 80 to 88 switch loss booking; the guard compares the same value twice
                    // because @case and e.IDClicked are equal.
                    case var @case when @case >= 80 && e.IDClicked < 89:
                        if (GlobalVars.Billing.Total == 0 && !GlobalVars.Billing.Loss)
                        {
                            GlobalVars.Billing.Loss = true;
                            GlobalVars.Billing.Cancellation = false;
                            // The sold category is derived from the ID as (ID - 80) * 10, e.g. ID
                            // 83 gives category value 30. Loss mode is entered only on an empty
                            // bill; any click while in loss mode, or with a non-zero total,
                            // returns to normal sale.
                            GlobalVars.Billing.CurrentSoldCategory = (classes.Billing.SoldCategory)((e.IDClicked - 80) * 10);
                            SetSoldCategoryColor(GlobalVars.Billing.CurrentSoldCategory);
                        }
                        else
                        {
                            GlobalVars.Billing.Loss = false;
                            GlobalVars.Billing.Cancellation = false;
                            GlobalVars.Billing.CurrentSoldCategory = classes.Billing.SoldCategory.Verkauf;
                            SetSoldCategoryColor(GlobalVars.Billing.CurrentSoldCategory);
                        }
                        break;
                    #endregion

                    #region lgisit
                    case 89: //Storniert                     
                        // Cancellation mode uses the same formula, so ID 89 gives category value
                        // 90; like loss mode it is entered only on an empty bill and any later
                        // click returns to normal sale.
                        if (GlobalVars.Billing.Total == 0 && !GlobalVars.Billing.Cancellation)
                        {
                            GlobalVars.Billing.Loss = false;
                            GlobalVars.Billing.Cancellation = true;
                            GlobalVars.Billing.CurrentSoldCategory = (classes.Billing.SoldCategory)((e.IDClicked - 80) * 10);
                            SetSoldCategoryColor(GlobalVars.Billing.CurrentSoldCategory);
                        }
                        else
                        {
                            GlobalVars.Billing.Loss = false;
                            GlobalVars.Billing.Cancellation = false;
                            GlobalVars.Billing.CurrentSoldCategory = classes.Billing.SoldCategory.Verkauf;
                            // Leaving cancellation mode also puts the normal invoice caption back
                            // on billing button 1002.
                            uctmBillingButtons.ButtonText(1002, GlobalVars.ControlSetting.ButtonDescription(ButtonActions.Rechnung));
                            SetSoldCategoryColor(GlobalVars.Billing.CurrentSoldCategory);
                        }
                        break;
                    #endregion

                    #region lgisit
                    case 9: //Tischauswahl                                            
                        GetOpenTables(0, 0, false, 0, false);
                        break;
                    #endregion

                    #region lgisit
                    case 10:
                        try
                        {
                            // Pending data is sent before the cash book opens; bCashBookStarted is
                            // true only while the dialog is shown, and the catch clears it too.
                            GlobalVars.SetInactive();
                            if (GlobalVars.Setting.Transfer)
                            {
                                GlobalVars.WebTransfer.DataToTransfer = true;
                            }
                            GlobalVars.WebTransfer.SendData();
                        
                            bCashBookStarted = true;
                            frmCashBook frm = new frmCashBook();
                            frm.ShowDialog();
                            bCashBookStarted = false;
                        }
                        catch (Exception ex)
                        {
                            bCashBookStarted = false;
                            MessageBox.Show(ex.Message, "Fehler beim öffnen des Kassabuchs");
                        }
                        break;
                    #endregion
                    #region ligsit
                    case 11: //Import HC 150
                        importHC150(true);
                        break;
                    #endregion

                    #region lgisit
                    case 12: //Schublade öffnen
                        GlobalVars.Billing.OpenDrawer();
                        break;
                    #endregion
                    #region ligsit
                    case 13: //InternDatenVerbuchen
                        // Archiving runs with argument 0 every time and again with 2 when transfer
                        // is enabled.
                        GlobalVars.WebTransfer.ArchiveData(0);
                        if (GlobalVars.Setting.Transfer)
                        {
                            GlobalVars.WebTransfer.ArchiveData(2);
                        }
                        break;
                    #endregion

                    #region lgisit
                    case 22: //offene Rechnungen

                        // Open invoices are shown only after pending data has been sent, and the
                        // current bill is deleted once the list dialog closes.
                        GlobalVars.SetInactive();
                        if (GlobalVars.Setting.Transfer)
                        {
                            GlobalVars.WebTransfer.DataToTransfer = true;
                        }
                        GlobalVars.WebTransfer.SendData();

                        frmInvoiceList Form = new frmInvoiceList();
                        Form.ShowDialog();
                        DeleteBill();
                        break;
                    #endregion

                    case 90: //Rechnungsstorno
                        CancelPreviousInvoice();
                        break;

                    #region lgisit
                    case 23: //offene Zahlungskategorien
                        GlobalVars.SetInactive();
                        if (GlobalVars.Setting.Transfer)
                        {
                            GlobalVars.WebTransfer.DataToTransfer = true;
                        }
                        GlobalVars.WebTransfer.SendData();

                        frmInvoiceList PaymentForm = new frmInvoiceList();
                        // Same flow as case 22, with the list dialog switched to payment
                        // categories.
                        PaymentForm.Action = ButtonActions.PaymentCategory;
                        PaymentForm.ShowDialog();
                        DeleteBill();
                        break;
                    #endregion

                    #region lgisit
                    case 24: // Beleg wiederholen
                        BillRepeater();
                        break;
                    #endregion

                    #region lgisit
                    case 25: // Kartenabrechnung wiederholen
                        RepeatTerminalReceipt();
                        break;
                    #endregion

                    #region lgisit
                    case 101: //Einstellungen von der Webseite holen
                        GetDataFromWeb(true);
                        // Returns directly, so the lock timer reset and trailing refresh below are
                        // skipped.
                        return;
                    #endregion
                    #region lgsit
                    case 102: //Datenbank mit Daten von Webseite füllen
                        GlobalVars.SetInactive();
                        // Controls are cleared before the web data and stock data are fetched,
                        // then rebuilt by LoadData and payment setup.
                        ClearControls();
                        GlobalVars.WebTransfer.GetData(true);
                        GlobalVars.WebTransfer.GetStockData(true);
                        LoadData();
                        InitPayment();
                        break;
                    #endregion

                    #region lgsit
                    case 103: //Datenupload -> Verkaufsdaten, Artikeländerungen zur Webseite senden
                        GlobalVars.SetInactive();
                        if (GlobalVars.Setting.Transfer)
                        {
                            GlobalVars.WebTransfer.DataToTransfer = true;
                        }
                        GlobalVars.WebTransfer.SendData();
                        break;
                    #endregion

                    #region lgsit
                    case 105: //Sonderfunktionen (manuelle Datei holen)
                        GlobalVars.SetInactive();
                        GlobalVars.WebTransfer.GetExportData();
                        break;
                    #endregion

                    #region lgsit
                    case 104: //Setupdaten holen
                        // Menu controls are disposed before the settings are reimported, and the
                        // program exits afterwards, returning without the trailing refresh.
                        DisposeMenueControls();
                        GlobalVars.SetInactive();
                        GlobalVars.DataBase.ImportSettings();
                        GlobalVars.WebTransfer.GetPrintSettings(0);
                        LoadSettings();
                        ExitPriviTix(true);
                        return;
                    #endregion

                    #region lgisit
                    case 106://Submenu öffnen
                        GlobalVars.SetInactive();
                        GlobalVars.WebTransfer.GetWebShopRoute(true);
                        break;
                    #endregion
                    #region lgisit
                    case 107://Betriebsmodus umschalten
                        // Switching between online and offline mode needs a Yes in the
                        // confirmation box; it simply toggles RunOffline.
                        if (MessageBox.Show(TouchMe.OfflineWarning, "",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            GlobalVars.SetInactive();
                            GlobalVars.WebTransfer.RunOffline = !GlobalVars.WebTransfer.RunOffline;
                        }
                        break;
                    #endregion
                    #region lgisit
                    case 109://Gruppenbuttons
                        // IDs 110 and 1000 both build button set 1; ID 109 builds set 2.
                        CreateButtons(2);
                        break;
                    #endregion
                    #region lgisit
                    case 110://Standardbuttons
                        CreateButtons(1);
                        break;
                    #endregion
                    #region lgisit
                    case 1000:
                        CreateButtons(1);
                        break;
                    #endregion
                    #region lgisit
                    case 201: //#Neu -> DiagnosticsForm NFC-Reader
                        try
                        {                            
                            ucCardsAndKeys1.Diagnostics();
                        }
                        catch (Exception ex)
                        {
                            Log.LogError(ex, "NFC Diagnostics", true);
                        }
                        break;
                    #endregion
                    #region lgsit
                    case 1053:
                        GlobalVars.Billing.OpenDrawer();
                        break;
                    #endregion
                    #region lgisit
                    case 301:
                        try
                        {
                            OpenOrder(10);
                        }
                        catch (Exception ex)
                        {
                            Log.LogError(ex, "Wareneingang", true);
                        }
                        break;
                    #endregion
                    #region lgisit
                    case 303:
                        try
                        {
                            OpenOrder(100);
                        }
                        catch (Exception ex)
                        {
                            Log.LogError(ex, "Warentransfer ", true);
                        }
                        break;
                    #endregion
                    #region lgisit
                    case 302:
                        try
                        {
                            OpenStock();
                        }
                        catch (Exception ex)
                        {
                            Log.LogError(ex, "NFC Diagnostics", true);
                        }
                        break;
                    #endregion
                    #region lgisit
                    // Opening the sales form needs the bit with value 8 in UserAuthorization, e.g.
                    // 12 (8+4) passes and 7 fails.
                    case 1003:
                        //Sales Manager
                        if (((GlobalVars.Setting.UserAuthorization & 8L) > 0))
                        {
                            frmSale saleForm = new frmSale();
                            saleForm.ShowDialog();
                        }
                        else
                        {
                            MessageBox.Show("nicht berechtigt", "Berechtigung", MessageBoxButtons.OK);
                        }
                        break;
                    #endregion
                    #region lgisit
                    case 1004:
                        try
                        {
                            string OpenDayClose = GlobalVars.WebTransfer.OpenDayClose;
                            frmDateSelect DateSelect = new frmDateSelect();
                            //Startdatum ermitteln
                            Object objJournalStart;
                            // The journal start date comes from the local database for the open
                            // day close; a null, DBNull or empty result falls back to a fixed
                            // early start date.
                            objJournalStart = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.JournalStartDate(OpenDayClose),
                                classes.DataBase.DatabaseType.LocaleDatabase);

                            if (objJournalStart == null || Convert.IsDBNull(objJournalStart) || objJournalStart.ToString() == "")
                                DateSelect.StartDate = new DateTime(1900, 01, 01);
                            else
                                DateSelect.StartDate = Convert.ToDateTime(objJournalStart);


                            DateSelect.ShowDialog();
                            if (!DateSelect.IsDisposed)
                            {
                                // The journal runs with the chosen range only if the date dialog
                                // was not disposed when it closed.
                                GlobalVars.WebTransfer.Journal(DateSelect.StartDate, DateSelect.EndDate, OpenDayClose);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.LogError(ex, "frmTouchMe.ucButtons.Jounral", true);
                        }
                        break; 
                        #endregion
                }
            // This reset and the block below are skipped once the application has started closing,
            // e.g. after an exit command.
            if(!GlobalVars.IsClosing)
                GlobalVars.Locking.ResetLockTimer();
            }
            if(!GlobalVars.IsClosing)
            {
                try
                {
                    // Restores the menu control that was visible last, looked up by name; if the
                    // name no longer matches a control the exception is swallowed.
                    if (sLastMenuControl.Length > 0)
                    {
                        this.Controls[sLastMenuControl].Visible = true;
                    }
                }
                catch { }

                // Button visibility is recomputed and focus returns to the piece-count input after
                // each command that reaches this point.
                SetButtonsVisibleState();
                pcsFocus();
            }
        }
        #endregion
    }
}
