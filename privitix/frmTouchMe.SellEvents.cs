/*
 * Handles the keyboard shortcuts, grid clicks and button events of the touch sales form. Alt-key
 * combinations ask for confirmation and then fetch data, send sales, import settings, archive or
 * fetch card balances through GlobalVars.WebTransfer; most of them are allowed only while
 * SaleDataCount is zero. The sale grid ugtSell switches between a compact and an expanded layout
 * through ToggleSellLayout. ugtSell_MouseDown sets _avoidToggleGrid so that a click on the btnDel
 * column does not expand the grid in ugtSell_Click. The number pad ucNumbers and the filter
 * buttons are placed next to the control that took focus, and ucTMTextBlock offers text buttons
 * that append production info to the active cart item.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using System.Data;
using System.Drawing;
using System.Timers;
using Privitix.Languages;
using privitix.classes;
using log4net;
using Infragistics.Win;
using privitix.classes.entity;
using static privitix.classes.Utils;


namespace privitix
{
    public partial class frmTouchMe : Form
    {
        /// <summary>
        /// Every branch needs Alt. T, A, S, E and L also need SaleDataCount to be zero, H has no
        /// further condition, and K needs DBAmount. Only the first matching branch runs, and any
        /// exception is logged with the key code.
        /// </summary>
        private void frmTouchMe_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {

                if (e.Alt && e.KeyCode == Keys.T && GlobalVars.DataBase.SaleDataCount == 0) //Database Transfer
                {
                    if (MessageBox.Show("Wollen Sie aktuelle Daten abrufen?", "Datentransfer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        GlobalVars.SetInactive();
                        GlobalVars.WebTransfer.GetData(false);
                        // Control leaves through ExitPriviTix(true) once the data has been
                        // fetched, so the form does not go on with the state it had before the
                        // import.
                        ExitPriviTix(true);
                    }
                }
                else if (e.Alt && e.KeyCode == Keys.A && GlobalVars.DataBase.SaleDataCount == 0) //Database Transfer FULL
                {
                    if (MessageBox.Show("Wollen Sie alle Daten abrufen?", "Datentransfer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // Both last-full-transfer dates are set to an early fixed date. Any date
                        // older than FullTransferDays counts as overdue in wrkStock_DoWork, so the
                        // next background run also asks GetStockData and GetSaleData for full
                        // transfers.
                        GlobalVars.Setting.LastStockFullTransfer = new DateTime(1900, 1, 1);
                        GlobalVars.Setting.LastSaleFullTransfer = new DateTime(1900, 1, 1);
                        GlobalVars.SetInactive();
                        ClearControls();
                        GlobalVars.WebTransfer.GetData(true);
                        ExitPriviTix(true);
                    }
                }
                else if (e.Alt && e.KeyCode == Keys.S && GlobalVars.DataBase.SaleDataCount == 0) //Sale Transfer
                {
                    // Keeps the label text so that it can be restored once the sending is done,
                    // whether it succeeded or failed.
                    string sMemory = lblDescr.Text;

                    // Sending is allowed only when TransferStartTime <= now < TransferEndTime.
                    // With a window from 08:00 to 20:00, a request at exactly 20:00 is rejected
                    // because the end check uses <=.
                    if (GlobalVars.Setting.TransferStartTime > DateTime.Now || GlobalVars.Setting.TransferEndTime <= DateTime.Now)
                    {
                        MessageBox.Show("Zur Zeit ist kein Rechnungstransfer erlaubt.");
                    }
                    else if (MessageBox.Show("Wollen Sie die Daten senden?", "Datentransfer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        lblDescr.Text = "Daten werden gesendet.\nBitte warten Sie.";
                        lblDescr.Visible = true;
                        // Refresh repaints the form now, so the waiting text is visible before
                        // TransferData runs inside this handler.
                        Refresh();

                        try
                        {
                            GlobalVars.SetInactive();

                            // DataToTransfer is only ever set to true here, and only when the
                            // Transfer setting is on; otherwise it keeps whatever value it already
                            // had.
                            if (GlobalVars.Setting.Transfer)
                            {
                                GlobalVars.WebTransfer.DataToTransfer = true;
                            }

                            TransferData();
                        }
                        catch (Exception ex)
                        {
                            // This inner catch lets the label restore below run even when the
                            // transfer throws.
                            Log.LogError(ex, "ucButtonsClicked.Transfer", true);
                        }

                        lblDescr.Text = sMemory;
                        lblDescr.Visible = false;
                    }
                }
                else if (e.Alt && e.KeyCode == Keys.E && GlobalVars.DataBase.SaleDataCount == 0)
                {
                    if (MessageBox.Show("Wollen Sie die Einstellungen abrufen?", "Datentransfer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        GlobalVars.SetInactive();
                        // Imports the settings into the database first, then fetches the print
                        // settings with argument 0, before the program exits.
                        GlobalVars.DataBase.ImportSettings();
                        GlobalVars.WebTransfer.GetPrintSettings(0);
                        ExitPriviTix(true);
                    }
                }
                else if (e.Alt && e.KeyCode == Keys.H)
                {
                    // Archiving does not depend on SaleDataCount. ArchiveData(0) always runs, and
                    // ArchiveData(2) runs in addition only when Transfer is enabled.
                    if (MessageBox.Show("Wollen Sie die Datenbank archivieren?", "Archiv", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        GlobalVars.WebTransfer.ArchiveData(0);
                        if (GlobalVars.Setting.Transfer) { GlobalVars.WebTransfer.ArchiveData(2); }
                    }
                }
                else if (e.Alt && e.KeyCode == Keys.K && GlobalVars.Setting.DBAmount)
                {//Kartenguthaaben aktualisieren
                    // This branch is gated by the DBAmount setting rather than by open sale data.
                    if (MessageBox.Show("Wollen Sie die aktuellen Kartenguthaben abrufen?", "Datentransfer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        GlobalVars.WebTransfer.GetCashAmount();
                    }
                }
                else if (e.Alt && e.KeyCode == Keys.L && GlobalVars.DataBase.SaleDataCount == 0) //Transfer
                {
                    // Unlike T, this reload does not exit. It fetches incremental data and then
                    // calls LoadData to refresh the running form.
                    if (MessageBox.Show("Daten neu laden?", "Datentransfer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        GlobalVars.WebTransfer.GetData(false);
                        LoadData();
                    }
                }
            }
            catch (Exception ex)
            {
                // The key code is put in front of the context text, so the log shows which
                // shortcut failed.
                Log.LogError(ex, e.KeyCode + "Form KeyDown", true);
            }
        }

        /// <summary>
        /// Cancels the payment on the payment control currently in use, and falls back to
        /// ucCardsAndKeys1 when _currentPaymentControl is null.
        /// </summary>
        private void btnCancelPayment_Click(object sender, EventArgs e)
        {
            Log.LogInfo("btnCancelPayment_Click", this.Name);
            try
            {
                GlobalVars.Action(); // Wird benutzt um das Idle-Off der POS-Software zu deaktivieren

                if (_currentPaymentControl != null)
                {
                    _currentPaymentControl.CancelPayment();
                }
                else
                {
                    this.ucCardsAndKeys1.CancelPayment();
                }
            }
            catch (Exception ex)
            {
                // The error is shown to the user and logged, but it is not passed on to the
                // caller.
                MessageBox.Show(ex.Message, "QUICK INFROMATION", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Log.LogError(ex, "CancelPayment", false);
            }
        }

        /// <summary>
        /// Runs as the BackgroundWorker DoWork handler, away from the UI thread. Stock data and
        /// sale data each decide on their own between a full and an incremental fetch. For example,
        /// with FullTransferDays 7, a last full transfer nine days ago is older than now minus 7
        /// days, so GetStockData(true) runs. Export data is always fetched afterwards.
        /// </summary>
        private void wrkStock_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Log.LogInfo("wrkStock_DoWork", this.Name);
            try
            {
                //Database Transfer
                if (GlobalVars.Setting.LastStockFullTransfer < DateTime.Now.AddDays(-GlobalVars.Setting.FullTransferDays))
                {
                    GlobalVars.WebTransfer.GetStockData(true);
                }
                else
                {
                    GlobalVars.WebTransfer.GetStockData(false);
                }

                if (GlobalVars.Setting.LastSaleFullTransfer < DateTime.Now.AddDays(-GlobalVars.Setting.FullTransferDays))
                {
                    GlobalVars.WebTransfer.GetSaleData(true);
                }
                else
                {
                    GlobalVars.WebTransfer.GetSaleData(false);
                }
                GlobalVars.WebTransfer.GetExportData();
            }
            catch (Exception ex)
            {
                // The exception is caught and logged here, so it does not reach the worker's
                // completion as an error.
                Log.LogError(ex, "wrkStock_DoWork", true);
            }
        }


        #region Transfer

        /// <summary>
        /// Opens the order dialog modally for the given category and returns only after it closes.
        /// </summary>
        private void OpenOrder(int OrderCategory)
        {
            Log.LogInfo("OpenOrder", this.Name);
            var of = new frmOrder();
            of.OrderCategory = OrderCategory;
            of.ShowDialog();
        }

        private void OpenStock()
        {
            Log.LogInfo("OpenStock", this.Name);
            // The read-only Necta stocktaking form is used only when both UseNectaInterface and
            // NectaStockUpdate are set; in every other case the plain stock form opens.
            if (GlobalVars.Setting.UseNectaInterface && GlobalVars.Setting.NectaStockUpdate)
            {
                var f = new frmNectaStocktaking();
                f.ReadOnly = true;
                f.ShowDialog();
            }
            else
            {
                var f = new frmStock();
                f.ShowDialog();
            }
        }
        #endregion

        /// <summary>
        /// Leaving the grid always collapses it back to the compact layout.
        /// </summary>
        private void ugtSell_Leave(object sender, EventArgs e)
        {
            Log.LogInfo("ugtSell_Leave", this.Name);
            try
            {
                ToggleSellLayout(false);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.ugtSell_Leave", true);
            }
        }

        /// <summary>
        /// IsVisible false collapses the grid back to its default place, and true expands it to the
        /// full form width below ucTMTextBlock. Layout 5 leaves the grid untouched. Both paths end
        /// by setting column visibility from bSellIsExpanded and hiding the number pad and filter
        /// buttons.
        /// </summary>
        private void ToggleSellLayout(bool IsVisible)
        {
            Log.LogInfo("ToggleSellLayout", this.Name);
            try
            {
                if (GlobalVars.Setting.LayoutID == 5)
                {
                    return; // do nothing
                }

                if (!IsVisible)
                {
                    ugtSell.DisplayLayout.Bands[0].SortedColumns.Clear();
                    ugtSell.DisplayLayout.Bands[0].SortedColumns.Add("SaleCounter", false);
                    ugtSell.DisplayLayout.Bands[0].SortedColumns.Add("IsSideDishFrom", false);
                    ugtSell.DisplayLayout.Bands[0].SortedColumns.Clear();

                    // The collapse restores the stored default height and top. Left and width then
                    // follow pnlCat for layout 3 and pnlCustomer for the other layouts.
                    ugtSell.Height = defaultSellGridHeight;
                    ugtSell.Top = defaultSellGridTop;

                    if (GlobalVars.Setting.LayoutID == 3)
                    {
                        ugtSell.Left = pnlCat.Left;
                        ugtSell.Width = pnlCat.Width;
                    }
                    else if (GlobalVars.Setting.LayoutID == 5)
                    {
                        ugtSell.Left = 0;
                        ugtSell.Width = GlobalVars.MainFormWidth - pnlCat.Left;
                    }
                    else
                    {
                        ugtSell.Left = pnlCustomer.Left;
                        ugtSell.Width = pnlCustomer.Width;
                    }

                    // In layout 4 the Description column takes all the width left after Pieces and
                    // Total, and the grid grows down to the top of pnlPayments.
                    if (GlobalVars.Setting.LayoutID == 4)
                    {
                        this.ugtSell.DisplayLayout.Bands[0].Columns["Description"].Width = ugtSell.Width - this.ugtSell.DisplayLayout.Bands[0].Columns["Pieces"].Width - this.ugtSell.DisplayLayout.Bands[0].Columns["Total"].Width;
                        ugtSell.Height = pnlPayments.Top - ugtSell.Top;
                    }

                    bSellIsExpanded = false;
                    pcsFocus();
                    this.ucTMTextBlock.Visible = false;

                    // Clearing the format undoes the three-decimal format that the expand path
                    // sets for weighed products.
                    this.ugtSell.DisplayLayout.Bands[0].Columns["Pieces"].Format = "";
                }
                else
                {
                    // The grid is moved down only if it would overlap the text block, so a grid
                    // that is already lower keeps its position.
                    if (ugtSell.Top < ucTMTextBlock.Top + ucTMTextBlock.Height)
                    {
                        ugtSell.Top = ucTMTextBlock.Top + ucTMTextBlock.Height;
                    }

                    ugtSell.Left = 0;
                    ugtSell.Width = GlobalVars.MainFormWidth;
                    bSellIsExpanded = true;
                    this.ugtSell.BringToFront();
                    ugtSell.Height = GlobalVars.MainFormHeight - ugtSell.Top;

                    // ProductionInfo gets the width left over after ten button gaps, the fixed
                    // columns, and six times the btnDel width, which stands for the six button
                    // columns shown when expanded. For example, 1024 - 5*10 - 60 - 300 - 40 - 100
                    // - 6*50 = 174.
                    if (GlobalVars.Setting.LayoutID != 4)
                    {
                        this.ugtSell.DisplayLayout.Bands[0].Columns["ProductionInfo"].Width = ugtSell.Width
                                         - GlobalVars.Setting.ButtonGap * 10
                                         - this.ugtSell.DisplayLayout.Bands[0].Columns["Pieces"].Width
                                         - this.ugtSell.DisplayLayout.Bands[0].Columns["Description"].Width
                                         - this.ugtSell.DisplayLayout.Bands[0].Columns["CourseNr"].Width
                                         - this.ugtSell.DisplayLayout.Bands[0].Columns["Total"].Width
                                         - 6 * this.ugtSell.DisplayLayout.Bands[0].Columns["btnDel"].Width;
                    }

                    else
                    {
                        this.ugtSell.DisplayLayout.Bands[0].Columns["Description"].Width = ugtSell.Width
                                          - this.ugtSell.DisplayLayout.Bands[0].Columns["Pieces"].Width
                                          - this.ugtSell.DisplayLayout.Bands[0].Columns["Total"].Width
                                          - this.ugtSell.DisplayLayout.Bands[0].Columns["btnDel"].Width
                                          - this.ugtSell.DisplayLayout.Bands[0].Columns["btnSideDish"].Width;
                    }

                    // The close button fills the strip above the grid, to the right of the text
                    // block, so it covers the area the expanded grid leaves free.
                    btnToggelugtSell.Height = ugtSell.Top;
                    btnToggelugtSell.Width = GlobalVars.MainFormWidth - ucTMTextBlock.Width;
                    btnToggelugtSell.Left = ucTMTextBlock.Width;
                    btnToggelugtSell.Top = 0;
                    btnToggelugtSell.Image = global::Privitix.Languages.Resources.imgClose;
                    btnToggelugtSell.BackColor = Color.White;
                    btnToggelugtSell.Text = string.Empty;

                    ucTMTextBlock.Visible = true;
                    this.ucTMTextBlock.BringToFront();

                    // When the cart holds a weighed product, the Pieces column shows three
                    // decimals, for example 0.250, instead of whole numbers.
                    if (GlobalVars.Billing.CurrentCart.WeighedProductExists())
                    {
                        this.ugtSell.DisplayLayout.Bands[0].Columns["Pieces"].Format = "0.000";
                    }
                }
                // Layout 4 never changes the course, pieces and production columns, so they keep
                // whatever visibility they already had.
                if (GlobalVars.Setting.LayoutID != 4)
                {
                    this.ugtSell.DisplayLayout.Bands[0].Columns["ProductionInfo"].Hidden = !bSellIsExpanded;
                    this.ugtSell.DisplayLayout.Bands[0].Columns["btnCourseUp"].Hidden = !bSellIsExpanded;
                    this.ugtSell.DisplayLayout.Bands[0].Columns["btnCourseDown"].Hidden = !bSellIsExpanded;
                    this.ugtSell.DisplayLayout.Bands[0].Columns["btnPiecesUp"].Hidden = !bSellIsExpanded;
                    this.ugtSell.DisplayLayout.Bands[0].Columns["btnPiecesDown"].Hidden = !bSellIsExpanded;
                    this.ugtSell.DisplayLayout.Bands[0].Columns["CourseNr"].Hidden = !bSellIsExpanded;
                }

                // btnDel stays visible in the compact grid when CancelButtonAlwaysVisible is set;
                // btnSideDish appears only when the grid is expanded.
                this.ugtSell.DisplayLayout.Bands[0].Columns["btnDel"].Hidden = !bSellIsExpanded && !GlobalVars.Setting.CancelButtonAlwaysVisible;
                this.ugtSell.DisplayLayout.Bands[0].Columns["btnSideDish"].Hidden = !bSellIsExpanded;
                this.ugtSell.DisplayLayout.Bands[0].ColHeadersVisible = bSellIsExpanded;

                btnToggelugtSell.Visible = bSellIsExpanded;
                if (btnToggelugtSell.Visible) { btnToggelugtSell.BringToFront(); }

                this.ucNumbers.Visible = false;

                this.uctmFilterButtons.Visible = false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".ToggleSellLayout", true);
            }
        }

        /// <summary>
        /// Toggles the ucButtons panel, but refuses while the bill comes from a table booking.
        /// Showing the panel hides the visible category result controls and turns button 1022 into
        /// a cancel button. Hiding the panel brings back the remembered control and restores the
        /// button.
        /// </summary>
        private void ShowButtons()
        {
            Log.LogInfo("ShowButtons", this.Name);
            if (GlobalVars.Billing.CurrentBillingMode == Billing.BillingMode.FromTableBooking)
            {
                MessageBox.Show("Bitte zuerst den Tisch abschließen!", null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (!ucButtons.Visible)
            {
                // Each visible control whose name starts with CATEGORY_RESULTCONTROL is hidden. If
                // more than one is visible, sLastMenuControl keeps the last one in Controls order.
                foreach (Control c in Controls)
                {
                    if (c.Name.StartsWith(CATEGORY_RESULTCONTROL) && c.Visible)
                    {
                        sLastMenuControl = c.Name;
                        c.Visible = false;
                    }
                }
                this.ucButtons.Visible = true;
                this.ucButtons.BringToFront();
                uctmBillingButtons.ButtonBackColor(1022, GlobalVars.ControlSetting.CancelColor);
                uctmBillingButtons.ButtonText(1022, GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.Abbruch));
            }
            else
            {
                // An empty sLastMenuControl means no menu control was hidden, so none is restored.
                // A non-empty one is looked up by name among the form's direct controls.
                if(sLastMenuControl.Length > 0)
                {
                    Controls[sLastMenuControl].Visible = true;
                }
                this.ucButtons.Visible = false;
                uctmBillingButtons.ButtonBackColor(1022, GlobalVars.Setting.HTMLButtonBackColor);
                uctmBillingButtons.ButtonText(1022, GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.Weiteres));
            }
        }

        /// <summary>
        /// Records txtPcs as the focused control and opens the number pad below it.
        /// </summary>
        private void txtPcs_Click(object sender, EventArgs e)
        {

            Log.LogInfo("txtPcs_Click", this.Name);
            try
            {
                sLastFocusedControl = this.txtPcs.Name;
                DisplayNumberControl(sLastFocusedControl);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Privitix.Languages.Resources.Error_Message + "btnPcs_Click");
            }
        }

        /// <summary>
        /// Places the number pad next to the focused control, sets bFirstNumberClick to true, and
        /// shows the pad. When sCell is null, the pad goes below the control and is clamped inside
        /// the form. For example, with form width 1024, pad width 300 and gap 5, any left beyond
        /// 719 becomes 719.
        /// </summary>
        private void DisplayNumberControl(string sFocusedControl, string sCell = null)
        {
            Log.LogInfo("DisplayNumberControl", this.Name);
            sLastFocusedControl = sFocusedControl;
            
            // Find searches the child controls recursively, and the first match is the one used
            // for positioning.
            var focusedControl = this.Controls.Find(sFocusedControl, true)[0];
            

            if (sCell == null)
            {
                if (focusedControl.Parent != null)
                {
                    // For a control inside pnlBilling the pad keeps its previous position. For
                    // other parents, the parent's offset is added once to turn the control's
                    // position into form coordinates.
                    if (focusedControl.Parent != pnlBilling)
                    {
                        this.ucNumbers.Left = Math.Min(focusedControl.Parent.Left + focusedControl.Left, GlobalVars.MainFormWidth - this.ucNumbers.Width - GlobalVars.Setting.ButtonGap);
                        this.ucNumbers.Top = Math.Min(focusedControl.Parent.Top + focusedControl.Top + focusedControl.Height, GlobalVars.MainFormHeight - this.ucNumbers.Height - GlobalVars.Setting.ButtonGap);
                    }
                }
                else
                {
                    this.ucNumbers.Left = Math.Min(focusedControl.Left, GlobalVars.MainFormWidth - this.ucNumbers.Width - GlobalVars.Setting.ButtonGap);
                    this.ucNumbers.Top = Math.Min(focusedControl.Top + focusedControl.Height, GlobalVars.MainFormHeight - this.ucNumbers.Height - GlobalVars.Setting.ButtonGap);

                    if (GlobalVars.Setting.ShowFilterButtons && this.sLastFocusedControl == this.txtSFilter.Name)
                    {
                        this.DisplayFilterButtons();
                    }
                }
            }
            else if (sFocusedControl == "ugtSell")
            {
                if (this.ugtSell.Left - this.ucNumbers.Width > 0)
                {
                    this.ucNumbers.Left = this.ugtSell.Left - this.ucNumbers.Width - GlobalVars.Setting.ButtonGap;
                }
                else
                {
                    this.ucNumbers.Left = this.ugtSell.Left + this.ugtSell.Width + GlobalVars.Setting.ButtonGap;
                }
                this.ucNumbers.Top = this.ugtSell.Top;
            }
            else if (sFocusedControl == "ugPayments" && GlobalVars.Setting.PaymentMode == classes.Settings.PaymentModes.Quick)
            {
                // In quick payment mode the pad sits left of pnlPayments, one grid row height
                // below the cursor, and is again clamped to the form edges.
                this.ucNumbers.Left = Math.Min(pnlPayments.Left - this.ucNumbers.Width, GlobalVars.MainFormWidth - this.ucNumbers.Width - GlobalVars.Setting.ButtonGap);
                this.ucNumbers.Top = Math.Min(Cursor.Position.Y + this.ugtSell.DisplayLayout.Rows[0].Height, GlobalVars.MainFormHeight - this.ucNumbers.Height - GlobalVars.Setting.ButtonGap);
            }
            bFirstNumberClick = true;

            
            this.ucNumbers.BringToFront();
            this.ucNumbers.Visible = true;

            // When the filter text box has focus and filter buttons are enabled, they are placed
            // directly under the pad.
            if (GlobalVars.Setting.ShowFilterButtons && this.sLastFocusedControl == this.txtSFilter.Name)
            {
                this.DisplayFilterButtons();
            }
        }

        private void DisplayFilterButtons()
        {
            // Filter buttons stay hidden while _paymentMode is set. The method relies on ucNumbers
            // already having its final position.
            if (GlobalVars.Setting.ShowFilterButtons && !this._paymentMode)
            {
                this.uctmFilterButtons.Left = this.ucNumbers.Left;
                this.uctmFilterButtons.Top = this.ucNumbers.Top + this.ucNumbers.Height;
                this.uctmFilterButtons.Visible = true;
                this.uctmFilterButtons.BringToFront();
            }
        }

        #region uc-Events
        private void ugtSell_ClickCell(object sender, ClickCellEventArgs e)
        {
            Log.LogInfo("ugtSell_ClickCell", this.Name);
            // A click on ProductionInfo builds text buttons from the database. The scalar result
            // for the row's ID_Sell and "BM" is split on commas, and duplicates are dropped in
            // first-seen order, so "hot,cold,hot" gives the buttons hot and cold.
            if (e.Cell.Column.Key == "ProductionInfo")
            {
                this.ucNumbers.Visible = false;

                this.uctmFilterButtons.Visible = false;

                
                var ProdInfo = new System.Data.SqlClient.SqlCommand(GlobalVars.SQLCommand.MenueTextBox(Convert.ToInt32(e.Cell.Row.Cells["ID_Sell"].Value), "BM"), GlobalVars.DataBase.WBVSQLConnection).ExecuteScalar().ToString().Split(',');

                DataRow row;
                int i = 0;

                List<string> list = new List<string>();

                foreach (string s in ProdInfo)
                {
                    list.Add(s);
                }

                List<string> tempList = new List<string>();
                tempList.AddRange(list.Distinct());

                DataTable dtButtons = GlobalVars.DataBase.EmptyButtons();
                foreach (var listitem in tempList)
                {
                    // Each text becomes one button: ID and Position are its index, and Description
                    // and Tag both hold the text, so a click passes that text back as CurrentTag.
                    row = dtButtons.NewRow();
                    row["ID"] = i;
                    row["Description"] = listitem;
                    row["Tag"] = listitem;
                    row["Position"] = i;
                    row["ImagePath"] = "00000";
                    row["BackColor"] = GlobalVars.Setting.HTMLButtonBackColor;
                    row["LeaveColor"] = GlobalVars.Setting.HTMLButtonBackColor;
                    dtButtons.Rows.Add(row);
                    i = i + 1;
                }
                // The optional keyboard button goes last, with the tag <KB>, which
                // ucTMTextBlock_Clicked checks for to open the OS keyboard.
                if (GlobalVars.Setting.OpenWindowsKeyboard)
                {
                    row = dtButtons.NewRow();
                    row["ID"] = i;
                    row["Description"] = "Tastatur";
                    row["Tag"] = "<KB>";
                    row["Position"] = i;
                    row["ImagePath"] = "00000";
                    row["BackColor"] = GlobalVars.Setting.HTMLButtonBackColor;
                    row["LeaveColor"] = GlobalVars.Setting.HTMLButtonBackColor;
                    dtButtons.Rows.Add(row);
                    i = i + 1;
                }
                // i counts the buttons that were created; with none, the text block is hidden
                // instead of being shown empty.
                if (i > 0)
                {
                    this.ucTMTextBlock.Rows = (short)GlobalVars.Setting.TextBlockRows;
                    this.ucTMTextBlock.Columns = (short)GlobalVars.Setting.TextBlockColumns;
                    this.ucTMTextBlock.CreateButtons(dtButtons);
                    this.ucTMTextBlock.Visible = true;
                    this.ucTMTextBlock.BringToFront();
                }
                else
                {
                    this.ucTMTextBlock.Visible = false;
                }
            }
            else if (e.Cell.Column.Key.Equals("Pieces"))
            {
                // Keeps the clicked quantity in sCurrent and opens the pad beside the grid through
                // the ugtSell branch of DisplayNumberControl.
                this.sCurrent = e.Cell.Value.ToString();
                this.DisplayNumberControl("ugtSell", "Pieces");
            }
            else
            {
                this.ucNumbers.Visible = false;

                this.uctmFilterButtons.Visible = false;
            }
        }

        /// <summary>
        /// Closes the expanded grid: pcsFocus runs first, then the layout collapses.
        /// </summary>
        private void btnToggelugtSell_Click(object sender, EventArgs e)
        {
            Log.LogInfo("btnToggelugtSell_Click", this.Name);

            this.pcsFocus();
            this.ToggleSellLayout(false);
        }

        /// <summary>
        /// MouseDown comes before Click in WinForms, so this hit test marks a press on the btnDel
        /// column before ugtSell_Click decides whether to expand. GetContext gives null when no
        /// column lies under the pointer.
        /// </summary>
        private void ugtSell_MouseDown(object sender, MouseEventArgs e)
        {
            UltraGridColumn c = (UltraGridColumn)this.ugtSell.DisplayLayout.UIElement.ElementFromPoint(new Point(e.X, e.Y)).GetContext(typeof(UltraGridColumn));
            if (c != null && c.Key == "btnDel")
            {
                this._avoidToggleGrid = true;
            }
        }

        /// <summary>
        /// A click expands the grid unless _avoidToggleGrid was set by a delete-column press, and
        /// never in table-booking mode. The flag is cleared after every click, so it affects only
        /// one click.
        /// </summary>
        private void ugtSell_Click(object sender, EventArgs e)
        {
            try
            {
                if (!_avoidToggleGrid)
                {
                    this.uctmCategoriesLevel3.Visible = false;
                    Log.LogInfo("ugtSell_Click", this.Name);
                    if (GlobalVars.Billing.CurrentBillingMode != Billing.BillingMode.FromTableBooking)
                    {
                        ToggleSellLayout(true);
                    }
                }

                this._avoidToggleGrid = false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".ugtSell_Click", true);
            }
        }

        /// <summary>
        /// The &lt;KB&gt; tag opens the OS keyboard. Any other tag is appended to the
        /// ProductionInfo of the active row's CartItem, and nothing happens when there is no active
        /// row.
        /// </summary>
        private void ucTMTextBlock_Clicked(object sender, touchme.ClickedEventArgs e)
        {
            Log.LogInfo("ucTMTextBlock_Clicked", this.Name);
            try
            {
                if (e.CurrentTag == "<KB>")
                {
                    GlobalVars.OpenOSKeyboard();
                }
                else if (this.ugtSell.ActiveRow != null)
                {
                    string current = string.Empty;
                    CartItem item = ((CartItem)this.ugtSell.ActiveRow.ListObject);
                    if (item.ProductionInfo != null)
                    {
                        current += item.ProductionInfo;
                    }
                    // A space separates the new text unless the current text is empty or already
                    // ends with a space. For example, "no salt" plus "extra" becomes "no salt
                    // extra", and an empty value becomes just "extra".
                    current += (current.Length == 0 || current.EndsWith(" ") ? "" : " ") + e.CurrentTag;
                    item.ProductionInfo = current;

                    // Update writes the changed row back to the bound CartItem.
                    this.ugtSell.DisplayLayout.ActiveRow.Update();
                    // Workaround: Aus irgendeinem Grund wird nur der erste Buchstabe in der Zelle gespeichert. Hier wird die Zelle ausgelesen 
                    //und auf die CartItem-Items übertragen 
                    if (this.ugtSell.ActiveCell.Column.Key == "ProductionInfo")
                    {
                        this.ugtSell.ActiveCell = this.ugtSell.ActiveRow.Cells["Pieces"];
                        this.ugtSell.ActiveCell = this.ugtSell.ActiveRow.Cells["ProductionInfo"];
                    }
                    // Edit mode is entered on the active cell, so the user can keep typing after
                    // the appended text.
                    this.ugtSell.PerformAction(UltraGridAction.EnterEditMode);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".ucTMTextBlock_Clicked", true);
            }
        }
        #endregion
    }
}
