/*
 * Handles closing, restarting and updating the point of sale, loads orders from open tables into
 * the current cart, and runs the on-screen number pad. ExitPriviTix checks for open tables and
 * starts the data transfer on a worker thread. It then runs the configured batch lines, waits for
 * the transfer, closes global state and can relaunch the program. GetOpenTables copies the
 * unbooked rows that frmOpenTables returns into GlobalVars.Billing, then continues with cancelling
 * or payment. The number-pad handler and the cell/filter click handlers share sLastFocusedControl,
 * sCurrent and bFirstNumberClick. SetTare reads a tare weight from the scale and falls back to
 * manual entry in grams.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using System.Web;

using privitix.classes;
using privitix.classes.entity;
using privitix.forms;

using touchme;

using System.Drawing.Printing;
using System.Security.Cryptography;

namespace privitix
{
    public partial class frmTouchMe : Form
    {
        /// <summary>
        /// Asks for confirmation first. On No nothing happens; on Yes the updater next to the
        /// executable is started through the proc field, and then the application exits.
        /// </summary>
        void UpdateApplication()
        {
            if (MessageBox.Show("Wollen Sie das aktuelle Update abrufen?\nDie Anwendung wird beendet.", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // With EnableRaisingEvents off, no Exited event is raised for the updater process;
                // this application quits right after starting it.
                proc.EnableRaisingEvents = false;
                proc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                proc.StartInfo.FileName = Application.StartupPath + "\\PriviTixUpdater.exe";
                proc.Start();
                Application.Exit();
            }

        }
        /// <summary>
        /// Shows the user settings modally. If the POS setting was changed there, the whole
        /// application is closed and restarted through ExitPriviTix(true) before the dialog is
        /// disposed.
        /// </summary>
        void OpenSettings()
        {
            try
            {
                frmUserSetting f = new frmUserSetting();
                f.ShowDialog();
                if (!f.IsDisposed)
                {
                    // ExitPriviTix(true) closes this form, so the restart begins while the
                    // settings dialog object still exists; Dispose is called afterwards.
                    if (f.PosChanged)
                        ExitPriviTix(true);
                    f.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the main form stays open.
                Log.LogError(ex, Name + ".OpenSettings", true);
            }

        }

        /// <summary>
        /// The shutdown order matters: guard check, confirmation, status label, transfer started,
        /// batch lines, wait for the transfer, CleanUp, GlobalVars.Close, optional restart, and
        /// Close. A return before the status label leaves everything running.
        /// </summary>
        public void ExitPriviTix(bool Restart)
        {
            try
            {
                // Closing is blocked only when table booking is on and closing with open tables is
                // not allowed. Any open table then returns at once and nothing has been shut down
                // yet.
                if (GlobalVars.Setting.TableBooking && !GlobalVars.Setting.AllowClosingOnOpenTables)
                {
                    if (GlobalVars.Billing.GetOpenTableCount(true) > 0)
                    {
                        Utils.ShowMessage("Es gibt noch offene Tische. Die Kassa kann nicht geschlossen werden, bzw. kann kein Kassaabaschluss durchgeführt werden. Bitte rechnen Sie jene ab.", "Anweisungsabbruch", MessageBoxButtons.OK, true, 0);
                        return;
                    }
                }
                // A restart (for example from OpenSettings) skips the mobile-server confirmation.
                // On a plain exit, Cancel returns before any state is touched.
                if (!Restart)
                {
                    if (GlobalVars.Setting.IsMobileHost)
                    {
                        if (Utils.ShowMessage("Wollen Sie den MOBILER SERVER wirklich beenden!", "", MessageBoxButtons.OKCancel, true, 0) == DialogResult.Cancel)
                            return;
                    }
                }

                lblDescr.Visible = true;
                lblDescr.Text = "Daten werden übertragen...";
                lblDescr.BringToFront();
                // Refresh repaints the label now, because the following work blocks the UI thread
                // and the label would otherwise not appear.
                Refresh();
                // Sending data is started on a worker thread and is waited for before global
                // state is closed, so the batch lines below run while the transfer is going on.
                Task t = System.Threading.Tasks.Task.Run(() => { GlobalVars.WebTransfer.SendData(); });

                try
                {
                    // OnCloseBatch holds one command per line. Splitting on \n and removing \r
                    // accepts both \n and \r\n endings. The first line that fails to start ends
                    // the loop; the error is only logged and shutdown continues.
                    if (GlobalVars.Setting.OnCloseBatch != string.Empty)
                    {
                        foreach (string b in GlobalVars.Setting.OnCloseBatch.Split('\n'))
                            System.Diagnostics.Process.Start(b.Replace("\r", ""));
                    }
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "ExitPriviTix.Batch", true);
                }


                _isLoaded = false;
                lblDescr.Visible = true;
                lblDescr.Text = "Die Kassa wird beendet...\nRechnen Sie mit dem Besten...";
                lblDescr.BackColor = ColorTranslator.FromHtml("#98AB2C");
                lblDescr.ForeColor = Color.White;
                lblDescr.BringToFront();
                Refresh();
                // Wait blocks until SendData ends. An exception thrown in SendData comes out here
                // as an AggregateException and goes to the outer catch, so CleanUp,
                // GlobalVars.Close and Close are then skipped.
                t.Wait();
                CleanUp();
                GlobalVars.Close();

                // For a restart, the current process id and executable path are passed to
                // PriviTixRestarter in the same folder. For example, pid 4312 and
                // C:\Pos\privitix.exe give the arguments "4312 C:\Pos\privitix.exe". If the helper
                // file is missing, Application.Restart is used instead.
                if (Restart)
                {
                    System.Diagnostics.Process currentProc = System.Diagnostics.Process.GetCurrentProcess();
                    string pid = currentProc.Id.ToString();
                    string fname = currentProc.MainModule.FileName;
                    string AppPath = new System.IO.FileInfo(fname).DirectoryName + "\\PriviTixRestarter.exe";

                    if (System.IO.File.Exists(AppPath))
                        System.Diagnostics.Process.Start(AppPath, pid + " " + fname);
                    else
                        Application.Restart();
                }
                // Close runs for both exit and restart, after global state has been closed.
                Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.ucButtons_Clicked5", true);
                // The error is shown to the user as well as logged, so a failed shutdown is
                // visible.
                MessageBox.Show(ex.Message, Privitix.Languages.Resources.Error_Message + " Fehler beim Beenden");
            }
        }

        /// <summary>
        /// Gets the open tables list.
        /// </summary>
        /// <param name="TableId">The table id.</param>
        /// <param name="ChairNr">The chair nr.</param>
        /// <param name="GoToPayment">if set to <c>true</c> [go to payment].</param>
        /// <param name="CustomerId">The customer id.</param>
        /// <param name="AddToCurrent">if set to <c>true</c> [add to current].</param>
        void GetOpenTables(int TableId = 0, int ChairNr = 0, bool GoToPayment = false, int CustomerId = 0, bool AddToCurrent = false)
        {
            // Flow: refuse if a sale is in progress or loss/cancel mode is active, show or
            // silently run frmOpenTables, copy its unbooked tmpSell rows into the cart, then
            // either cancel the table, go to payment, or restore the idle buttons.
            Log.LogInfo("GetOpenTables", Name);
            try
            {
                // uPrice is only recalculated for rows whose quantity is not zero; nCnt holds the
                // quantity of the current row.
                decimal uPrice = 0;
                decimal nCnt = 1;
                bool doCancelling = false;

                // A non-empty cart blocks loading unless AddToCurrent is set, so table items are
                // not mixed into an unrelated sale. Loss or cancellation mode also blocks, with
                // the configured message.
                if (GlobalVars.DataBase.SaleDataCount > 0 && !AddToCurrent)
                {
                    MessageBox.Show("Bitte zuerst die Buchung abschließen!", null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                else if (GlobalVars.Billing.Loss || GlobalVars.Billing.Cancellation)
                {
                    MessageBox.Show(GlobalVars.ControlSetting.MessageGetTableOnLoss, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                frmOpenTables f = new frmOpenTables();
                // Customer mode is used only when no table is given and the customer id is
                // positive. Otherwise the table and chair numbers are passed on, and zero is
                // allowed for both.
                if (TableId == 0 && CustomerId > 0)
                {
                    f.CurrentCustomer = CustomerId;
                    f.CustomerSelected = true;
                }
                else
                {
                    f.CurrentTableNr = TableId;
                    f.CurrentChairNr = ChairNr;
                }

                // GoToPayment skips the dialog: the data is loaded and everything is booked at
                // once with BookCategory.GetAll, as if the user had chosen all items.
                if (!GoToPayment)
                    f.ShowDialog();
                else
                {
                    f.GetData();
                    f.CurrentBook = Billing.BookCategory.GetAll;
                    f.DoBooking();
                }
                // The dialog may have disposed itself; its result properties are read only while
                // it is still alive.
                if (!f.IsDisposed)
                {
                    if (f.DoBilling || f.DoCancelling)
                    {
                        doCancelling = f.DoCancelling;

                        // Nothing is loaded unless the dataset has tables and tmpSell has at least
                        // one row.
                        if (f.dsTables.Tables.Count > 0 && f.dsTables.Tables["tmpSell"].Rows.Count > 0)
                        {
                            // For an invitation, a copy of the rows is printed as a loss receipt
                            // under category Einladung. Rows with a negative count are removed and
                            // every remaining total is set to 0, so the slip shows items without
                            // prices.
                            if (f.CurrentBook == Billing.BookCategory.Invitation)
                            {
                                Printing p = new Printing();
                                p.DetailData = f.dsTables.Tables["tmpSell"].Copy();
                                DataRow[] res = p.DetailData.Select("cnt<0");
                                for (int i = 0; i < res.Length; i++)
                                    p.DetailData.Rows.Remove(res[i]);

                                p.DetailData.AcceptChanges();
                                foreach (DataRow dr in p.DetailData.Rows)
                                    dr["total"] = 0;

                                p.AddStringToKnow("SoldCategory", Billing.SoldCategory.Einladung.ToString());
                                p.AddStringToKnow("Action", Billing.SoldCategory.Einladung.ToString());
                                p.PrintLoss(GlobalVars.Setting.PrinterName);
                            }

                            // The billing mode is marked as coming from table booking, and the
                            // sale grid is disabled while items are added.
                            GlobalVars.Billing.CurrentBillingMode = Billing.BillingMode.FromTableBooking;
                            ugtSell.Enabled = false;
                            // The chosen customer or table/chair is stored in global billing so
                            // that later booking or cancelling targets the same place.
                            if (f.CustomerSelected)
                            {
                                GlobalVars.Customer.ID_Person = f.CurrentCustomer;
                                SetCustomer();
                            }
                            else
                            {
                                GlobalVars.Billing.TableId = f.CurrentTableNr;
                                GlobalVars.Billing.ChairNr = f.CurrentChairNr;
                            }

                            DataTable dtItems = f.dsTables.Tables["tmpSell"];
                            for (int i = 0; i < dtItems.Rows.Count; i++)
                            {
                                DataRow dr = dtItems.Rows[i];
                                // Only rows with booking status 0 are copied into the cart; rows
                                // with any other status are skipped.
                                if (Convert.ToInt32(dr["ID_BookingStatus"]) == 0)
                                {
                                    long? IsSideDishFrom = null;
                                    if (!Convert.IsDBNull(dr["IsSideDishFrom"]))
                                        IsSideDishFrom = Convert.ToInt64(dr["IsSideDishFrom"]);

                                    DateTime n = Convert.ToDateTime(dr["orderdate"]);
                                    // Weight items use the weight as quantity, other items use
                                    // cnt. The unit price is total divided by quantity, rounded to
                                    // 4 places. For example, total 7.50 and cnt 3 give 2.5000;
                                    // total 5.00 and weight 0.333 give 15.0150.
                                    if (Convert.ToInt32(dr["EnterWeight"]) == 1)
                                        nCnt = Convert.ToDecimal(dr["weight"]);
                                    else
                                        nCnt = Convert.ToDecimal(dr["cnt"]);

                                    if (nCnt != 0)
                                        uPrice = Math.Round(Convert.ToDecimal(dr["total"]) / nCnt, 4);
                                    string desc = dr["SellType"].ToString();
                                    int ArtNr = Convert.ToInt32(dr["ID_BuffetMenue"]);

                                    decimal? givenRebatePercentage = null;
                                    if (!Convert.IsDBNull(dr["GivenRebatePercentage"]))
                                        givenRebatePercentage = Convert.ToDecimal(dr["GivenRebatePercentage"]);

                                    // Nullable columns become null when they hold DBNull, and a
                                    // missing SaleCounter becomes 0.
                                    GlobalVars.Billing.AddMenueByOpenTables(ArtNr, desc, nCnt, uPrice, n, Convert.IsDBNull(dr["SaleCounter"]) ? 0 : Convert.ToInt64(dr["SaleCounter"]), IsSideDishFrom, Convert.ToInt32(dr["ID_SoldCategory"]), dr["ProductionInfo"].ToString(), dr["TextEntered"].ToString(), givenRebatePercentage, dr["UserName"].ToString(),
                                                                            Convert.IsDBNull(dr["ID_Sale"]) ? (int?)null : Convert.ToInt32(dr["ID_Sale"]),
                                                                            Convert.IsDBNull(dr["ID_TableOpened"]) ? (int?)null : Convert.ToInt32(dr["ID_TableOpened"]),
                                                                            Convert.IsDBNull(dr["ID_PersonOpened"]) ? (int?)null : Convert.ToInt32(dr["ID_PersonOpened"]),
                                                                            Convert.IsDBNull(dr["Tare"]) ? (decimal?)null : Convert.ToDecimal(dr["Tare"]));

                                }
                            }


                            // If no row was added (for example, all were already booked), the bill
                            // is discarded and table selection opens again.
                            if (GlobalVars.DataBase.SaleDataCount == 0)
                            {
                                DeleteBill();
                                SelectTable();
                                return;
                            }

                            // Table info is loaded, then the cart backup runs on a worker thread
                            // while the UI continues.
                            GlobalVars.Billing.GetTableInfo();

                            var backuptask = Task.Run(() => GlobalVars.Billing.BackupCartData());

                            // Info Form
                            if (GlobalVars.Setting.UseInfoForm)
                                GlobalVars.InfoForm.UpdateSaleInfo(GlobalVars.Billing.CurrentCart);
                        }
                        f.Dispose();
                        // The pieces field is reset to 1 and the last sale row is made active
                        // after loading.
                        txtPcs.Text = "1";
                        pcsFocus();

                        lblSum.Text = CalculateTotal().ToString("#,##0.00");
                        if (!ugtSell.Visible)
                            ugtSell.Visible = true;

                        ugtSell.ActiveRow = ugtSell.Rows[ugtSell.Rows.Count - 1];

                        // For a cancellation, CreateBill is tried first. If it fails or items are
                        // still left, cancel-type items are removed from the cart and the
                        // remaining items are booked back to the table as a normal sale. TableBook
                        // gets true when no table id is set.
                        if (doCancelling)
                        {
                            if (!CreateBill() || GlobalVars.DataBase.SaleDataCount > 0)
                            {
                                if (GlobalVars.DataBase.SaleDataCount > 0)
                                {
                                    // The loop runs backwards so that removing an item does not
                                    // shift the indexes still to be checked.
                                    for (int i = GlobalVars.Billing.CurrentCart.Items.Count() - 1; i >= 0; i--)
                                    {
                                        if (GlobalVars.Billing.CurrentCart.Items[i].SoldCategoryId == (int)Billing.SoldCategory.StornoVonTisch || GlobalVars.Billing.CurrentCart.Items[i].SoldCategoryId == (int)Billing.SoldCategory.StornoEinladung || GlobalVars.Billing.CurrentCart.Items[i].SoldCategoryId == (int)Billing.SoldCategory.StornoRabatt)
                                            GlobalVars.Billing.CurrentCart.Items.Remove(GlobalVars.Billing.CurrentCart.Items[i]);
                                    }
                                    GlobalVars.Billing.CurrentSoldCategory = Billing.SoldCategory.Verkauf;
                                    TableBook(GlobalVars.Billing.TableId == 0, false);

                                }
                            }

                            doCancelling = false;
                        }
                        else if (GlobalVars.Setting.PaymentMode != 0 && !GlobalVars.Billing.Loss)
                            PaymentBilling(false);
                    }
                    else
                    {
                        // Nothing was taken over, so the buttons are restored and, with
                        // TableFirst, table selection opens again.
                        SetButtonsVisibleState();
                        if (GlobalVars.Setting.TableFirst)
                            StartSelectTable();
                    }
                }
                else
                {
                    SetButtonsVisibleState();
                    if (GlobalVars.Setting.TableFirst)
                        StartSelectTable();
                }
                Focus();
                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.GetOpenTables", true);
            }
        }

        /// <summary>
        /// Pad codes: 0 and up are digits, -1 is backspace, -2 is the decimal comma, -3 is clear,
        /// -4 is close. The target is chosen by sLastFocusedControl: a text box, the active sale
        /// row's pieces, or the active payment amount.
        /// </summary>
        private void ucNumbers_Clicked(object sender, ClickedEventArgs e)
        {
            Log.LogInfo("ucNumbers_Clicked", Name);
            try
            {
                // Close is handled before the target is looked up; it hides the pad and the filter
                // buttons and returns focus to the pieces field.
                if (e.IDClicked == -4)
                {
                    ucNumbers.Visible = false;
                    uctmFilterButtons.Visible = false;
                    if (txtPcs.Visible)
                        txtPcs.Focus();

                    return;
                }

                // The control named in sLastFocusedControl is searched for recursively among child
                // controls. Grids are not TextBoxes, so they fall through to the name checks
                // below.
                Control c = Controls.Find(sLastFocusedControl, true)[0];

                if (c is TextBox)
                {
                    if (e.IDClicked >= 0)
                    {
                        // The first digit after opening or clearing replaces the text (a preset
                        // "1" becomes "5"); later digits are appended.
                        if (bFirstNumberClick)
                        {
                            c.Text = e.IDClicked.ToString();
                            bFirstNumberClick = false;
                        }
                        else
                            c.Text += e.IDClicked.ToString();
                    }
                    else if (e.IDClicked == -1 && c.Text.Length > 0)
                        c.Text = c.Text.Substring(0, c.Text.Length - 1);
                    else if (e.IDClicked == -2 && c.Text.Length > 0)
                        c.Text += ",";
                    else if (e.IDClicked == -3 && c.Text.Length > 0)
                    {
                        c.Text = "";
                        bFirstNumberClick = true;
                    }
                    else if (e.IDClicked == -4)
                    {
                        ucNumbers.Visible = false;
                        uctmFilterButtons.Visible = false;
                        sLastFocusedControl = "";
                    }
                }
                else if (sLastFocusedControl == ugtSell.Name)
                {
                    // Edit mode is left first so the grid does not hold a pending edit while the
                    // cart is changed underneath it.
                    if (ugtSell.DisplayLayout.ActiveRow != null)
                    {
                        ugtSell.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.ExitEditMode);

                        if (e.IDClicked >= 0)
                        {
                            if (bFirstNumberClick)
                            {
                                // In cancellation mode quantities are negative: a first click of 3
                                // gives "-3".
                                sCurrent = e.IDClicked.ToString();
                                if (GlobalVars.Billing.Cancellation)
                                    sCurrent = "-" + sCurrent;

                                bFirstNumberClick = false;
                            }
                            else
                                sCurrent += e.IDClicked.ToString();

                        }
                        else if (e.IDClicked == -1 && sCurrent.Length > 1)
                        {
                            sCurrent = sCurrent.Substring(0, sCurrent.Length - 1);
                        }
                        else if (e.IDClicked == -1 && sCurrent.Length == 1)
                        {
                            if (GlobalVars.Billing.Cancellation)
                                sCurrent = "-1";
                            else
                                sCurrent = "1";
                        }
                        else if (e.IDClicked == -3 && sCurrent.Length > 0)
                        {
                            if (GlobalVars.Billing.Cancellation)
                                sCurrent = "-1";
                            else
                                sCurrent = "1";

                            bFirstNumberClick = true;
                        }
                        else if (e.IDClicked == -2)
                        {
                            // A decimal comma is allowed only for weight items. An empty entry
                            // first becomes "0" (or "-0"), so "0," follows; integer items get a
                            // message instead.
                            if (Convert.ToInt32(ugtSell.DisplayLayout.ActiveRow.Cells["EnterWeight"].Value) == 1)
                            {
                                if (sCurrent.Length == 0)
                                    if (GlobalVars.Billing.Cancellation)
                                        sCurrent = "-0";
                                    else
                                        sCurrent = "0";

                                sCurrent += ",";
                            }
                            else
                                MessageBox.Show(Privitix.Languages.Resources.Msg_OnlyIntegerNumbers);
                        }
                        else if (e.IDClicked == -4)
                        {
                            ucNumbers.Visible = false;
                            uctmFilterButtons.Visible = false;
                            sLastFocusedControl = "";
                        }

                        // The new pieces value is written to every cart item whose SaleCounter
                        // matches the item of the active row.
                        var _sel = (from CartItem q in GlobalVars.Billing.CurrentCart.Items where q.SaleCounter == ((CartItem)ugtSell.ActiveRow.ListObject).SaleCounter select q).ToList();
                        decimal _pieces = 1;
                        // TryParse uses the current culture, so "0,5" reads as 0.5 only where the
                        // comma is the decimal separator.
                        decimal.TryParse(sCurrent, out _pieces);
                        foreach (CartItem ci in _sel)
                            ci.Pieces = _pieces;

                        ugtSell.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.ExitEditMode);

                        GlobalVars.Display.UpdateSaleInfo();
                        lblSum.Text = CalculateTotal().ToString("#,##0.00");

                    }
                }
                else if (sLastFocusedControl == "ugPayments")
                {
                    if (ugPayments.DisplayLayout.ActiveRow != null)
                    {
                        int Id = Convert.ToInt32(ugPayments.DisplayLayout.ActiveRow.Cells["Id"].Value);
                        // When VoucherRedeemTotal is 0, the voucher payment row cannot be edited,
                        // and the handler returns before sCurrent is changed.
                        if (Id == GlobalVars.Setting.VoucherPaymentCategory && GlobalVars.Billing.VoucherRedeemTotal == 0)
                        {
                            Utils.ShowMessage(Privitix.Languages.Resources.Error_VoucherpaymentCanNotBeChanged, "", MessageBoxButtons.OK, true, 2);
                            return;
                        }

                        if (e.IDClicked >= 0)
                        {
                            if (bFirstNumberClick)
                            {
                                sCurrent = e.IDClicked.ToString();
                                bFirstNumberClick = false;
                            }
                            else
                                sCurrent += e.IDClicked.ToString();

                        }
                        else if (e.IDClicked == -2)
                        {
                            sCurrent += ",";
                        }
                        else if (e.IDClicked == -1 && sCurrent.Length > 0)
                        {
                            sCurrent = sCurrent.Substring(0, sCurrent.Length - 1);
                        }
                        else if (e.IDClicked == -3 && sCurrent.Length > 0)
                            sCurrent = "0";
                        else if (e.IDClicked == -4)
                        {
                            ucNumbers.Visible = false;
                            uctmFilterButtons.Visible = false;
                            sLastFocusedControl = "";
                        }

                        // The payment is changed in billing first, then the cell shows the same
                        // value formatted with two decimals, and the total and customer display
                        // are refreshed.
                        GlobalVars.Billing.ChangePayment(Id, Convert.ToDecimal(sCurrent));

                        ugPayments.DisplayLayout.ActiveRow.Cells["Amount"].Value = Convert.ToDecimal(sCurrent).ToString("#,##0.00");
                        ugPayments.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.ExitEditMode);
                        lblSum.Text = CalculateTotal().ToString("#,##0.00");

                        GlobalVars.Display.UpdateSaleInfo();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "ucNumbers_Clicked", true);
            }
        }

        private void ucNumbers_Leave(object sender, EventArgs e)
        {
            Log.LogInfo("ucNumbers_Leave", Name);
            // Leaving the pad hides it; sLastFocusedControl keeps its value.
            ucNumbers.Visible = false;
        }

        private void txtSFilter_Click(object sender, EventArgs e)
        {
            Log.LogInfo("txtSFilter_Click", Name);
            // Only the first click on the placeholder text clears it and opens input. The number
            // pad is shown outside kiosk layout, the on-screen keyboard in kiosk layout.
            if (txtSFilter.Text == Privitix.Languages.Resources.tSearchField)
            {
                txtSFilter.Text = "";
                if (!GlobalVars.Setting.IsKioskLayout)
                {
                    sLastFocusedControl = txtSFilter.Name;
                    DisplayNumberControl(sLastFocusedControl, null);
                }
                else
                {
                    ucKeyBoard.Visible = true;
                    ucKeyBoard.BringToFront();
                }
            }
        }

        private void ugPayments_ClickCell(object sender, Infragistics.Win.UltraWinGrid.ClickCellEventArgs e)
        {
            Log.LogInfo("ugPayments_ClickCell", Name);
            // Only the Amount column opens the pad, and only outside kiosk layout.
            // bFirstNumberClick is set so the first digit replaces the amount instead of appending
            // to it.
            if (e.Cell.Column.Key == "Amount")
            {
                if (!GlobalVars.Setting.IsKioskLayout)
                {
                    bFirstNumberClick = true;
                    DisplayNumberControl(ugPayments.Name, "Amount");
                }
            }
        }

        /// <summary>
        /// Called after an item is added: resets pieces to 1, shows the grid, updates the sum and
        /// selects the newest row.
        /// </summary>
        void SetupControlsAfterAddMenue()
        {
            Log.LogInfo("SetupControlsAfterAddMenue", Name);
            try
            {
                txtPcs.Text = "1";
                pcsFocus();

                if (!ugtSell.Visible)
                    ugtSell.Visible = true;

                lblSum.Text = CalculateTotal().ToString("#,##0.00");

                if (ugtSell.Rows.Count > 0)
                {
                    ugtSell.ActiveRow = ugtSell.Rows[ugtSell.Rows.Count - 1];
                    // A weight item with no scaling item opens the pad on Pieces so the weight can
                    // be typed by hand; otherwise the pad is hidden.
                    if (ugtSell.ActiveRow.Cells["EnterWeight"].Value.ToString() == "1" && GlobalVars.Billing.ScalingItem == null)
                        DisplayNumberControl(ugtSell.Name, "Pieces");
                    else
                        ucNumbers.Visible = false;
                    // This line runs after either branch of the if/else above; it is not part of
                    // the else.
                    uctmFilterButtons.Visible = false;
                }
                else
                {
                    ucNumbers.Visible = false;
                    uctmFilterButtons.Visible = false;
                }

                // With CloseSubCategoryOnOrder set, the third-level category buttons close after
                // each order.
                if (GlobalVars.Setting.CloseSubCategoryOnOrder)
                    uctmCategoriesLevel3.Visible = false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".SetupControlsAfterAddMenue", true);
            }
        }

        void OpenMessageForm()
        {
            Log.LogInfo("OpenMessageForm", Name);

            frmMessage f = new frmMessage();
            // The existing message is shown in the form only when the cart has items and a message
            // is set.
            if (GlobalVars.Billing.CurrentCart.Items.Count > 0 && !String.IsNullOrEmpty(GlobalVars.Billing.Message))
                f.Message = GlobalVars.Billing.Message;

            f.ShowDialog();
            if (!f.IsDisposed)
                f.Dispose();
        }

        /// <summary>
        /// The tare is read first from the scale, using an item with Id 0. If the scale cannot be
        /// read, or it returns 0, a number dialog asks for the weight in grams.
        /// </summary>
        void SetTare()
        {
            try
            {
                ScalingItem _i = new ScalingItem();
                _i.Id = 0;
                _i.Description = "Tare";
                _i.PosNr = GlobalVars.Setting.POSNR;
                GlobalVars.Billing.TareWeight = Scaling.GetWeight(_i).Weight;
                // ManualWeight with the scale enabled means the scale did not answer, so the user
                // is warned and the tare is reset to 0 to force manual entry.
                if (Scaling.ManualWeight && GlobalVars.Setting.Scaling)
                {
                    MessageBox.Show("Die Waage konnte nicht abgefragt werden.\nBitte tragen Sie das Gewicht manuell ein\noder versuchen Sie es noch einmal!", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    GlobalVars.Billing.TareWeight = 0;
                }


                if (GlobalVars.Billing.TareWeight == 0)
                {
                    frmNumber f = new frmNumber();
                    f.HasPrice = false;
                    f.ShowDialog();
                    if (!f.IsDisposed)
                    {
                        // The dialog value is in grams and is stored in kilograms: 250 becomes
                        // 0.250.
                        GlobalVars.Billing.TareWeight = f.Pieces / (decimal)1000;
                    }
                }

                // Button 1013 shows the tare with three decimals, for example "PT: 0.250kg",
                // formatted in the current culture.
                uctmBillingButtons.ButtonText(1013, "PT: " + GlobalVars.Billing.TareWeight.ToString("0.000") + "kg");
            }
            catch (Exception ex)
            {
                // Any error leaves the tare at 0 and logs it.
                GlobalVars.Billing.TareWeight = 0;
                Log.LogError(ex, Name + ".SetTare", true);
            }
        }

    }
}
