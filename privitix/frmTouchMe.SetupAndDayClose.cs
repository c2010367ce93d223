/*
 * Sets up the main touch form's layout, monitors and control styling, and runs its shutdown,
 * background transfer and day-close workflows. The setup methods read GlobalVars.Setting to size
 * the filter button grid, place the main form and the info form on screens, and apply colors and
 * fonts. The transfer timer and CleanUp both call DoAutoDayClose, which chooses between a full
 * DayClose and a payment-control close only, using a threshold of today plus DayCloseDelay
 * minutes. DayClose sets Billing.RunningBill while it works, which makes timTransfer_Tick skip its
 * run. RunningBill is cleared again in a finally block.
 */
using Privitix.Languages;
using DataSetHelper;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Drawing;
using System.IO.Pipes;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Services;
using System.Windows.Forms;
using System.Xml.XPath;
using privitix.classes;
using privitix.classes.entity;
using Newtonsoft.Json;
using touchme;
using System.Web;

namespace privitix
{
    public partial class frmTouchMe : Form
    {
        /// <summary>
        /// Builds one single-cell button per semicolon-separated entry in FilterButtons, and does
        /// nothing when ShowFilterButtons is off. Each entry's text is used as both the button's
        /// tag and its caption.
        /// </summary>
        private void SetupFilterButtons()
        {
            if (GlobalVars.Setting.ShowFilterButtons)
            {
                uctmFilterButtons.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;
                uctmFilterButtons.ButtonFont = GlobalVars.Setting.ButtonFont;
                uctmFilterButtons.Gap = GlobalVars.Setting.ButtonGap;
                uctmFilterButtons.Triangle = GlobalVars.Setting.ButtonTriangle;
                uctmFilterButtons.Width = ucNumbers.Width;
                // An empty setting still yields one empty entry, and a trailing semicolon adds an
                // empty last button, because Split keeps empty parts.
                string[] array = GlobalVars.Setting.FilterButtons.Split(';');
                int num2 = 0;
                uctmFilterButtons.Columns = GlobalVars.Setting.FilterColumns;
                // Rounds up so a partly filled last row still gets space, e.g. 7 buttons in 3
                // columns gives 7/3 = 2 plus 1 for the remainder, so 3 rows. FilterColumns must be
                // non-zero here, or the division throws.
                uctmFilterButtons.Rows = (short)(array.Length / GlobalVars.Setting.FilterColumns + ((array.Length % GlobalVars.Setting.FilterColumns != 0) ? 1 : 0));
                // The control height grows in whole rows of MinButtonHeight, so 3 rows at 60 gives
                // 180.
                uctmFilterButtons.Height = Convert.ToInt32(uctmFilterButtons.Rows * GlobalVars.MinButtonHeight);
                List<TouchButton> list = new List<TouchButton>();
                string[] array2 = array;
                foreach (string item in array2)
                {
                    TouchButton touchButton = new TouchButton();
                    // ID and Position both follow the entry's index, so buttons are laid out in
                    // setting order starting at 0.
                    touchButton.ID = num2;
                    touchButton.Tag = item;
                    touchButton.Description = item;
                    touchButton.Rows = 1;
                    touchButton.Columns = 1;
                    touchButton.Position = num2;
                    touchButton.BackColor = GlobalVars.Setting.HTMLButtonImportantBackColor;
                    touchButton.LeaveColor = GlobalVars.Setting.HTMLButtonImportantBackColor;
                    touchButton.CurrentColor = GlobalVars.Setting.HTMLButtonImportantBackColor;
                    num2++;
                    list.Add(touchButton);
                }
                uctmFilterButtons.CreateButtons(list);
            }
        }

        /// <summary>
        /// Shows a fixed top-left caption in lblDescr and calls Refresh so it paints at once,
        /// without waiting for the message loop.
        /// </summary>
        private void SetupLayoutForDispensingSystemCreditor()
        {
            Log.LogInfo("SetupLayoutForDispensingSystemCreditor", Name);
            lblDescr.Visible = true;
            lblDescr.Text = "Schankanlagenbetrieb\n";
            lblDescr.BringToFront();
            lblDescr.TextAlign = ContentAlignment.TopLeft;
            Refresh();
        }

        /// <summary>
        /// Picks the monitor for the main form, then pins the form to that monitor's size by
        /// setting MinimumSize and MaximumSize to the current Size.
        /// </summary>
        private void SetupMainScreen()
        {
            Log.LogInfo("SetupMainScreen", Name);
            int num = 0;
            bool flag = false;
            Screen[] allScreens = Screen.AllScreens;
            for (int i = 0; i < allScreens.Length; i++)
            {
                Regex.Replace(allScreens[i].DeviceName, "[^.0-9]", "");
                // MonitorIndex is overwritten on every pass, so after a break it holds the
                // matching screen's index.
                GlobalVars.MonitorIndex = i;
                if (allScreens[i].Primary)
                {
                    num = i;
                }

                // A screen matches if its device name ends with MainScreenNr's digits, or if its
                // working-area width equals MainScreenNr. Screens that match neither are skipped,
                // and the first match in array order wins.
                if (!(allScreens[i].DeviceName.EndsWith(GlobalVars.Setting.MainScreenNr.ToString())) &&
                    allScreens[i].WorkingArea.Width != GlobalVars.Setting.MainScreenNr)
                {
                    continue;
                }

                flag = true;
                break;
            }

            if (!flag)
            {
                // With no match, the primary screen is used. If no screen reports Primary, num
                // stays 0 and the first screen is used.
                GlobalVars.MonitorIndex = num;
            }

            // Leaves a gap on both sides, e.g. a 1920 px working area with ButtonGap 5 gives 1910.
            // The height also subtracts FORM_TITLE_HEIGHT.
            GlobalVars.MainFormWidth = allScreens[GlobalVars.MonitorIndex].WorkingArea.Width - GlobalVars.Setting.ButtonGap * 2;
            GlobalVars.MainFormHeight = allScreens[GlobalVars.MonitorIndex].WorkingArea.Height - GlobalVars.Setting.ButtonGap * 2 -
                                        GlobalVars.FORM_TITLE_HEIGHT;
            Location = allScreens[GlobalVars.MonitorIndex].Bounds.Location;
            Left = allScreens[GlobalVars.MonitorIndex].Bounds.Left;
            Top = allScreens[GlobalVars.MonitorIndex].Bounds.Top;
            Width = GlobalVars.RealMainFormWidth;
            Height = GlobalVars.RealMainFormHeight;
            // The smaller gap is set after the main form sizes above are computed, so it affects
            // only layout done later.
            if (allScreens[GlobalVars.MonitorIndex].WorkingArea.Height < 800)
            {
                GlobalVars.Setting.ButtonGap = 2;
            }

            WindowState = FormWindowState.Maximized;
            MinimumSize = Size;
            MaximumSize = Size;
        }

        /// <summary>
        /// Shows the customer info form maximized on a secondary monitor, unless web touch is used,
        /// the info form is disabled, or the app is closing.
        /// </summary>
        private void SetupInfoScreen()
        {
            try
            {
                if (GlobalVars.Setting.UseWebTouch)
                {
                    return;
                }

                if (GlobalVars.Setting.UseInfoForm && !GlobalVars.IsClosing)
                {
                    Log.LogInfo("SetupInfoScreen", Name);
                    Screen[] allScreens = Screen.AllScreens;
                    int num = -1;
                    // A negative screen number means auto-detect. The first non-primary screen is
                    // chosen, and the digits of its device name become the screen number, e.g. a
                    // name ending in DISPLAY2 gives 2. A name without digits makes Convert.ToInt32
                    // throw, which lands in the catch below.
                    if (GlobalVars.Setting.InfoFormScreenNr < 0)
                    {
                        for (int i = 0; i < allScreens.Length; i++)
                        {
                            if (allScreens[i].Primary)
                            {
                                continue;
                            }

                            num = i;
                            string input = Regex.Replace(allScreens[num].DeviceName, "[^0-9]", "");
                            GlobalVars.Setting.InfoFormScreenNr = Convert.ToInt32(input);
                            break;
                        }
                    }

                    // A value of 0, or a negative value left after auto-detect found no secondary
                    // screen, skips placement, so the info form is not shown.
                    if (GlobalVars.Setting.InfoFormScreenNr > 0)
                    {
                        for (int j = 0; j < allScreens.Length; j++)
                        {
                            // The same name-suffix-or-width rule as SetupMainScreen applies, and
                            // the first screen in array order that matches gets the form.
                            if (allScreens[j].DeviceName.EndsWith(GlobalVars.Setting.InfoFormScreenNr.ToString()) ||
                                allScreens[j].WorkingArea.Width == GlobalVars.Setting.InfoFormScreenNr)
                            {
                                // The location is set before maximizing, so the form maximizes on
                                // the screen it was moved to.
                                GlobalVars.InfoForm.Location = allScreens[j].Bounds.Location;
                                GlobalVars.InfoForm.WindowState = FormWindowState.Maximized;
                                GlobalVars.InfoForm.Show();
                                GlobalVars.InfoForm.SetControls();
                                GlobalVars.InfoMonitorIndex = j;
                                // InfoFormFound is set only here. If no screen matches, it keeps
                                // its earlier value and the form stays hidden.
                                GlobalVars.Setting.InfoFormFound = true;
                                break;
                            }

                            if (num < 0)
                            {
                                if (!allScreens[j].Primary)
                                {
                                    num = j;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".SetupInfoScreen", true);
            }
        }

        /// <summary>
        /// Applies the configured colors and fonts to one control according to its type. A font is
        /// only applied if Utils.FontExists confirms its name, so a missing font leaves the
        /// control's current font.
        /// </summary>
        private void SetupControls(Control ctl)
        {
            Log.LogInfo("SetupControls", Name);
            try
            {
                if (ctl is Button)
                {
                    Button button = (Button)ctl;
                    button.ForeColor = GlobalVars.Setting.ButtonForeColor;
                    button.BackColor = GlobalVars.Setting.ButtonBackColor;
                    if (Utils.FontExists(GlobalVars.Setting.ButtonFont.Name))
                    {
                        button.Font = GlobalVars.Setting.ButtonFont;
                    }

                    button.FlatStyle = FlatStyle.Flat;
                    button.FlatAppearance.BorderSize = 0;
                }
                else if (ctl is Label && ctl.Name != "lblHeader" || ctl is TextBox)
                {
                    ctl.ForeColor = GlobalVars.Setting.DefaultForeColor;
                    if (Utils.FontExists(GlobalVars.Setting.DefaultFormFont.Name))
                    {
                        // The quantity and search boxes get the default font 4 points larger, e.g.
                        // 12 becomes 16.
                        if (ctl == txtPcs || ctl == txtSFilter)
                        {
                            ctl.Font = new Font(GlobalVars.Setting.DefaultFormFont.Name,
                                GlobalVars.Setting.DefaultFormFont.Size + 4f, GlobalVars.Setting.DefaultFormFont.Style);
                        }
                        else
                        {
                            ctl.Font = GlobalVars.Setting.DefaultFormFont;
                        }
                    }

                    ctl.BackColor = GlobalVars.Setting.BackColor;
                }
                else if (ctl is UltraGrid)
                {
                    ((UltraGrid)ctl).ForeColor = GlobalVars.Setting.GridForeColor;
                    ctl.BackColor = GlobalVars.Setting.BackColor;
                }
                else
                {
                    ctl.BackColor = GlobalVars.Setting.BackColor;
                    ctl.ForeColor = GlobalVars.Setting.DefaultForeColor;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.SetupControls", true);
            }
        }

        /// <summary>
        /// Turns the background timers on or off together. The HC150 and lock timers are only
        /// touched when their feature is configured, so with the feature off this method neither
        /// starts nor stops them.
        /// </summary>
        private void SetAllTimerState(bool Running)
        {
            timCED.Enabled = Running;
            timTransfer.Enabled = Running;
            if (GlobalVars.Setting.HC150ImportInterval > 0)
            {
                timCheckHC150.Enabled = Running;
            }

            if (GlobalVars.Setting.lock_cashier)
            {
                timLock.Enabled = Running;
            }
        }

        /// <summary>
        /// Disposes the info form and every control listed in lstMenuControls that is still
        /// present, then starts a fresh list. Disposing a control also removes it from Controls.
        /// </summary>
        private void ClearControls()
        {
            if (GlobalVars.InfoForm != null)
            {
                GlobalVars.InfoForm.Dispose();
            }

            foreach (string lstMenuControl in lstMenuControls)
            {
                if (Controls.ContainsKey(lstMenuControl) && Controls[lstMenuControl] != null)
                {
                    Controls[lstMenuControl].Dispose();
                }
            }

            lstMenuControls = new List<string>();
        }

        /// <summary>
        /// Shuts the POS down in a fixed order: clear local tables, mark the POS closed, stop
        /// timers, try an automatic day close, close child windows and billing, notify, and save
        /// any pending cart. An exception in any step is logged, and the later steps are skipped.
        /// </summary>
        private void CleanUp()
        {
            try
            {
                _isLoaded = false;
                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.ClearTableBookingHistory,
                    DataBase.DatabaseType.LocaleDatabase);
                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.ClearTableOpens,
                    DataBase.DatabaseType.LocaleDatabase);
                GlobalVars.WebTransfer.SetPosClosed();
                GlobalVars.InfoForm.Dispose();
                // The timers are stopped before DoAutoDayClose, so no tick handler starts another
                // transfer or day close while shutdown runs.
                timCED.Stop();
                timClearDisplay.Stop();
                timTransfer.Stop();
                timCheckHC150.Stop();
                timLock.Stop();
                DoAutoDayClose();
                ClosePaymentControll();
                if (mobileOrder != null)
                {
                    mobileOrder.Close();
                }

                if (lockForm != null)
                {
                    lockForm.Close();
                }

                GlobalVars.Billing.SetTableClosed(-1);
                GlobalVars.Billing.Close();
                if (ctLockFile != null)
                {
                    ctLockFile.Close();
                }

                // The notice is sent on a thread-pool task and is not awaited, so shutdown does
                // not wait for the message broker.
                Task.Run(() =>
                    MessageBroker.SendMessage(
                        "synovia kassa 6.0.19  wird beendet.\n" + "KassaNr.: " + classes.GlobalVars.Setting.POSNR + " " +
                        GlobalVars.Setting.RestaurantDesc,
                        GlobalVars.Setting.MessageBrokerTimeToLiveSendApplicationClose));
                GlobalVars.SetInactive();
                if (GlobalVars.Setting.Transfer)
                {
                    GlobalVars.WebTransfer.DataToTransfer = true;
                }

                // A cart that still holds items is stored as a cancelled order. The customer's
                // ID_Contact is used when a customer is selected, and null otherwise.
                if (GlobalVars.Billing.CurrentCart != null && GlobalVars.Billing.CurrentCart.ItemCount > 0)
                {
                    if (GlobalVars.Customer.Exists)
                    {
                        GlobalVars.SQLCommand.SaveCancelledOrder(GlobalVars.Billing.CurrentCart,
                            GlobalVars.Customer.EmployeeData["ID_Contact"].ToString(), GlobalVars.Billing.Loss);
                    }
                    else
                    {
                        GlobalVars.SQLCommand.SaveCancelledOrder(GlobalVars.Billing.CurrentCart, null,
                            GlobalVars.Billing.Loss);
                    }
                }

                // The log is flushed before the forced collection, so pending entries are written
                // even if the process ends right after.
                Log.Flush();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".CleanUp", true);
            }
        }

        /// <summary>
        /// Skips work while closing or while a bill or day close has RunningBill set. Otherwise it
        /// runs the automatic day-close check and a data transfer when the POS is inactive, or when
        /// both DBAmount and Transfer are enabled.
        /// </summary>
        private void timTransfer_Tick(object sender, EventArgs e)
        {
            if (GlobalVars.IsClosing || GlobalVars.Billing.RunningBill)
            {
                return;
            }

            Log.LogInfo("timTransfer_Tick", Name);
            try
            {
                if (!GlobalVars.IsActiv ||
                    (GlobalVars.Setting.DBAmount && GlobalVars.Setting.Transfer))
                {
                    DoAutoDayClose();
                    TransferData();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "timTransfer_Tick", true);
            }
        }

        /// <summary>
        /// Starts WebTransfer.SendData on a thread-pool task unless a cash book session is running.
        /// The catch only covers starting the task, not failures inside SendData.
        /// </summary>
        private void TransferData()
        {
            Log.LogInfo("TransferData", Name);
            try
            {
                if (!bCashBookStarted)
                {
                    Task.Run(delegate { GlobalVars.WebTransfer.SendData(); });
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "wrkTransfer_DoWork", true);
            }
        }

        /// <summary>
        /// Lets the close go ahead while already closing or in web-touch mode. Once loaded, it
        /// cancels the close outright if unsent sale data exists, and otherwise cancels it and
        /// hands over to ExitPriviTix.
        /// </summary>
        private void frmTouchMe_Closing(object sender, CancelEventArgs e)
        {
            if (GlobalVars.IsClosing || GlobalVars.Setting.UseWebTouch)
            {
                return;
            }

            if (_isLoaded && GlobalVars.DataBase.SaleDataCount > 0)
            {
                e.Cancel = true;
                return;
            }

            if (_isLoaded)
            {
                // The close is cancelled here and handed over to ExitPriviTix instead.
                e.Cancel = true;
                ExitPriviTix(false);
            }

            // This shutdown caption is shown whether or not the close was cancelled above.
            lblDescr.BackColor = ColorTranslator.FromHtml("#98AB2C");
            lblDescr.ForeColor = Color.White;
            lblDescr.Text = "Die Kassa wird beendet...\nRechnen Sie mit dem Besten...";
            lblDescr.BringToFront();
            Refresh();
        }

        /// <summary>
        /// Searches items as the user types, ignoring text produced by a barcode scan, empty text
        /// and the placeholder text.
        /// </summary>
        private void txtSFilter_TextChanged(object sender, EventArgs e)
        {
            Log.LogInfo("txtSFilter_TextChanged", Name);
            if (!barCodeScan.IsBarCodeEntry &&
                txtSFilter.Text.Length > 0 && txtSFilter.Text != GlobalVars.DEFAULT_SEARCH_TEXT)
            {
                try
                {
                    GlobalVars.Billing.LogSearchItem(SearchItemLog.Type.SearchField);
                    // If no control named SEARCH_RESULTCONTROL exists, the lookup returns null and
                    // the next call throws, which the catch logs.
                    uctmMenue = (uctouchme)Controls[SEARCH_RESULTCONTROL];
                    uctmMenue.CreateButtons(GlobalVars.DataBase.MenueTouchItemsBySearch(txtSFilter.Text,
                        uctmMenue.Rows * uctmMenue.Columns * GlobalVars.Setting.SearchScreens));
                    uctmMenue.Visible = true;
                    uctmMenue.BringToFront();
                    GlobalVars.Locking.ResetLockTimer();
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "uctmCategories_Clicked", true);
                }
            }
        }

        /// <summary>
        /// Tops up the selected customer's card, or an anonymous card if allowed, by the amount
        /// chosen in frmIncrease. With DBAmount the top-up is booked as a payment. Otherwise it is
        /// written to the card and logged in tContactAmount.
        /// </summary>
        private void IncreaseAmountOnCard()
        {
            Log.LogInfo("IncreaseAmountOnCard", Name);

            try
            {
                GlobalVars.Action();
                if (!GlobalVars.Customer.Exists && !GlobalVars.Setting.anonymous_payment)
                {
                    MessageBox.Show("Es ist keine Person ausgewählt!");
                    return;
                }

                // With checkOnIncrease set, a card balance outside the reader's minAmount to
                // maxAmount range blocks the top-up.
                if (GlobalVars.Setting.checkOnIncrease &&
                    (GlobalVars.Billing.AvailableAmountOnCard < (decimal)ucCardsAndKeys1.minAmount ||
                     GlobalVars.Billing.AvailableAmountOnCard > (decimal)ucCardsAndKeys1.maxAmount))
                {
                    MessageBox.Show("Ungültiger Betrag auf Karte.\n" +
                                    "Bitte leeren Sie die Karte, und kassieren Sie den Fehlbetrag.", "Betrag prüfen",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // The balance before the top-up is kept while the dialog is open and set back to
                // zero once the top-up is done.
                GlobalVars.Billing.PreviousAmountOnCard = GlobalVars.Billing.AvailableAmountOnCard;
                frmIncrease frmIncrease = new frmIncrease();
                frmIncrease.ShowDialog();
                // A dialog that disposed itself on closing counts as cancelled, so nothing is
                // booked.
                if (frmIncrease.IsDisposed)
                {
                    return;
                }

                // The amount is converted to cents, e.g. 12.34 becomes 1234. Convert.ToInt32
                // rounds half to even, so 12.345 becomes 1234.
                int num = Convert.ToInt32(frmIncrease.Amount * 100m);
                string increaseType = frmIncrease.IncreaseType;
                if (num > 0)
                {
                    if (GlobalVars.Setting.DBAmount)
                    {
                        // The top-up is recorded as a negative payment in euros, e.g. 1234 cents
                        // gives -12.34. The total and payment view are then recalculated.
                        GlobalVars.Billing.AddPayment(GlobalVars.Setting.DBPaymentAmountDecrease,
                            -(decimal)num / 100m, true);
                        GlobalVars.Billing.Total = CalculateTotal();
                        PaymentBilling(false);
                        SetButtonsVisibleState();
                    }
                    else
                    {
                        ucCardsAndKeys1.increase(num);
                        string text =
                            "INSERT INTO tContactAmount (ID_Contact,amount,cUser,IncreaseType) SELECT ?, ?, ?, ?";
                        // OleDb binds the question-mark placeholders by position, so the
                        // AddWithValue calls must stay in column order. Their names are only
                        // labels.
                        OleDbCommand oleDbCommand = new OleDbCommand(text, GlobalVars.DataBase.Connection);
                        // ID_Person is used for a selected customer, and the restaurant id for
                        // anonymous top-ups.
                        oleDbCommand.Parameters.AddWithValue("@ID_Contact", GlobalVars.Customer.Exists
                            ? GlobalVars.Customer.EmployeeData["ID_Person"]
                            : (object)GlobalVars.Setting.RestaurantId);
                        oleDbCommand.Parameters.AddWithValue("@amount", num);
                        oleDbCommand.Parameters.AddWithValue("@cUser",
                            (object)GlobalVars.Setting.DatabaseUser ?? string.Empty);
                        // An empty increase type is stored as NULL rather than an empty string.
                        oleDbCommand.Parameters.AddWithValue("@IncreaseType",
                            increaseType.Length == 0 ? (object)DBNull.Value : increaseType);
                        oleDbCommand.ExecuteNonQuery();
                        if (GlobalVars.Setting.Transfer && !GlobalVars.WebTransfer.DataToTransfer)
                        {
                            GlobalVars.WebTransfer.DataToTransfer = true;
                        }

                        if (GlobalVars.Setting is { Transfer: true, DBAmount: true })
                        {
                            GlobalVars.DataBase.CloseConnections();
                            GlobalVars.Action();
                        }
                    }

                    DisplayCustomerCredit();
                    InitPayment();
                    GlobalVars.Billing.PreviousAmountOnCard = decimal.Zero;
                    // The saldo uses the current culture's group and decimal separators, e.g.
                    // 1234.5 shows as 1,234.50 in English formatting.
                    ucCardsAndKeys1.Line2 =
                        "Saldo: " + ucCardsAndKeys1.Amount.ToString("#,##0.00");
                }
                else
                {
                    // Reached when the dialog returns an amount of zero or less.
                    MessageBox.Show("Bitte holen Sie zuerst die Daten der Karten. Klicken Sie dazu links oben auf holen",
                        "Holen Sie die Kartendaten", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }

                frmIncrease.Dispose();
                Focus();
                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.Error_Message + " ucButtons_Clicked");
            }
        }

        /// <summary>
        /// Opens the day-close info dialog in user-sales mode. DateTime.MinValue is passed as the
        /// date, not a real day-close date.
        /// </summary>
        private void MySales()
        {
            Log.LogInfo("MySales", Name);
            frmDayCloseInfo frmDayCloseInfo =
                new frmDayCloseInfo { DayCloseDate = DateTime.MinValue, ShowUserSales = true };
            frmDayCloseInfo.ShowDialog();
        }

        private void OpenBookingHistory()
        {
            Log.LogInfo("OpenBookingHistory", Name);
            frmBookingHistory frmBookingHistory = new frmBookingHistory();
            frmBookingHistory.ShowDialog();
        }

        /// <summary>
        /// The threshold is midnight today plus DayCloseDelay minutes, e.g. 240 gives 04:00. Once
        /// it has passed, a full close runs only if none ran since the threshold, the stock check
        /// is off, and invoices exist. Otherwise only a payment-control close runs, if none has run
        /// since the threshold.
        /// </summary>
        private void DoAutoDayClose()
        {
            DateTime t = DateTime.Today.AddMinutes(GlobalVars.Setting.DayCloseDelay);
            if (GlobalVars.Setting.AutoDayClose && DateTime.Now >= t && GlobalVars.Setting.LastDayClose < t &&
                !GlobalVars.Setting.CheckStockOnDayClose && GlobalVars.SQLCommand.DayCloseInvoiceCount(t) > 0)
            {
                DayClose(t, true);
            }
            else if (GlobalVars.Setting.AutoDayClose && DateTime.Now >= t && GlobalVars.Setting.LastPaymentControllDayClose < t)
            {
                PaymentControllDayClose();
            }
        }

        /// <summary>
        /// Runs a manual or automatic day close. It checks rights and open tables, asks to confirm,
        /// optionally runs a stock count, and records the day close in SQL Server. It then sends
        /// the results to the cash book, backup, payment control, transfer and message broker.
        /// </summary>
        private void DayClose(DateTime DayCloseDate, bool IsAutoDayClose = false)
        {
            Log.LogInfo("DayClose", Name);
            try
            {
                var lastSavedInvoiceNr = GlobalVars.Billing.LastSavedInvoiceNr;

                // Manual closes need the bit with value 4 in UserAuthorization, e.g. 6 passes and
                // 3 fails. Automatic closes skip this check.
                if ((GlobalVars.Setting.UserAuthorization & 4L) == 0L && !IsAutoDayClose)
                {
                    MessageBox.Show("Nicht berechtigt!");
                    return;
                }

                if (GlobalVars.Setting.TableBooking &&
                    GlobalVars.Billing.GetOpenTableCount(!GlobalVars.Setting.DayCloseWithOpenCustomer) > 0)
                {
                    if (!IsAutoDayClose)
                    {
                        MessageBox.Show(Resources.Msg_NoDayCloseBecauseOfOpenTable, "Anweisungsabbruch",
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    else
                    {
                        Log.LogError("Automatischer Tagesabschluss nicht möglich. Da offene Tische existieren.",
                            "AutoDayClose.OpenTables", true);
                    }

                    return;
                }

                // frmStock is created even when it is never shown, because its CorrectionBookings
                // and StockItemCorrectionDone are read later.
                frmStock frmStock = new frmStock();
                string text = lblDescr.Text;
                // Without invoices no day close is recorded, but the payment-control close still
                // runs.
                if (GlobalVars.SQLCommand.DayCloseInvoiceCount(DayCloseDate) == 0)
                {
                    if (!IsAutoDayClose)
                    {
                        MessageBox.Show(Resources.Error_NoInvoicesForDayClose);
                    }

                    PaymentControllDayClose();
                    return;
                }

                bool flag = false;
                if (IsAutoDayClose ||
                    Utils.ShowMessage(Resources.Msg_DoDayClose, "", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    ExportToNecta();
                    GlobalVars.CurrentDayClose = -1;
                    if (GlobalVars.Setting.CheckStockOnDayClose && !IsAutoDayClose)
                    {
                        frmStock.CheckStockForDayClose = true;
                        frmStock.ShowDialog();
                        // The stock count counts as done only if the dialog did not dispose
                        // itself. The close then also requires CurrentDayCloseStatus to be
                        // Succeed, which this method sets only on the path without a stock check.
                        if (!frmStock.IsDisposed)
                        {
                            flag = true;
                            frmStock.Dispose();
                        }
                    }
                    else
                    {
                        flag = true;
                        GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.Succeed;
                    }

                    Thread.Sleep(100);
                    // Manual closes use the database clock, and automatic closes use the
                    // DoAutoDayClose threshold, so repeated automatic runs get the same date.
                    DayCloseDate = !IsAutoDayClose ? Utils.DatabaseTime() : DateTime.Today.AddMinutes(GlobalVars.Setting.DayCloseDelay);
                }

                // This block also runs when the user cancelled, so deactivation and the data send
                // below happen either way.
                try
                {
                    if (flag && GlobalVars.CurrentDayCloseStatus == GlobalVars.DayCloseStatus.Succeed)
                    {
                        lblDescr.Visible = true;
                        lblDescr.BringToFront();
                        Refresh();
                        uctmBillingButtons.ButtonVisible(TouchButton.ImportantFunctions.RECEIPT, false);
                        if (frmStock.CorrectionBookings != null &&
                            frmStock.CorrectionBookings.Count() > 0)
                        {
                            List<CartItem> list = new List<CartItem>();
                            foreach (StockCartItem stockCartItem in frmStock.CorrectionBookings)
                            {
                                list.Add(stockCartItem);
                            }

                            // Stock corrections become their own bill, and the close date is read
                            // again afterwards so the day close covers that bill.
                            GlobalVars.Billing.CreateBillFromStockCorrection(list);
                            Thread.Sleep(100);
                            DayCloseDate = Utils.DatabaseTime();
                        }

                        ucCardsAndKeys1.ClearAll();
                        lblDescr.Visible = false;
                        btnCancelPayment.Visible = false;
                        // The receipt button comes back only when the bill has a non-zero total
                        // but nothing is left to pay.
                        if (GlobalVars.Billing.FinalTotal == decimal.Zero &&
                            GlobalVars.Billing.Total != decimal.Zero)
                        {
                            uctmBillingButtons.ButtonVisible(TouchButton.ImportantFunctions.RECEIPT, true);
                        }

                        GlobalVars.Locking.ResetLockTimer();
                        pcsFocus();
                        SetButtonsVisibleState();
                        ugtSell.Enabled = true;
                        if (GlobalVars.Setting.ZeroBillOnDayClose)
                        {
                            // ZeroBillRequired is set before CreateZeroBill.
                            GlobalVars.Billing.ZeroBillRequired = 4707387510509010946L;
                            GlobalVars.Billing.CreateZeroBill(Billing.ReceiptCase.Null);
                        }

                        // The SQL command returns the new day-close id, which later steps pass on.
                        // A null result makes Convert.ToInt32 throw, and the inner catch logs it.
                        GlobalVars.CurrentDayClose = Convert.ToInt32(
                            new SqlCommand(GlobalVars.SQLCommand.CreateDayClose(DayCloseDate,
                                frmStock.StockItemCorrectionDone), GlobalVars.DataBase.WBVSQLConnection).ExecuteScalar());
                        // Setting RunningBill makes timTransfer_Tick skip while the close is
                        // processed. The finally block clears it.
                        GlobalVars.Billing.RunningBill = true;
                        lblDescr.Text = "Tagesabschluss wird verarbeitet...";
                        lblDescr.Visible = true;
                        lblDescr.BringToFront();
                        Task.Run(delegate { GlobalVars.WebTransfer.SendStockTakings(); });
                        ucCardsAndKeys1.DayClose();
                        if (!IsAutoDayClose)
                        {
                            frmDayCloseInfo frmDayCloseInfo =
                                new frmDayCloseInfo { DayCloseDate = dtClose, ShowUserSales = false };
                            frmDayCloseInfo.ShowDialog();
                        }

                        SaveDayCloseToCashbookOnline(GlobalVars.CurrentDayClose);
                        Task.Run(() => GlobalVars.WebTransfer.BackupRKSVJson(GlobalVars.CurrentDayClose));

                        PaymentControllDayClose();
                        GlobalVars.WebTransfer.CreateTransferAfterDayClose();
                        // The message embeds an HTML numeric character reference, and the time
                        // uses day.month hour:minute, e.g. 05.03 14:30.
                        string sMessage = classes.GlobalVars.Setting.DatabaseUser + "&#10132;Tagesabschluss auf KassaNr.:" +
                                          GlobalVars.Setting.POSNR + " um " +
                                          DateTime.Now.ToString("dd.MM HH:mm");
                        Task.Run(() => MessageBroker.SendMessage(sMessage, GlobalVars.Setting.MessageBrokerTimeToLiveSendDayClose));
                    }

                    GlobalVars.SetInactive();
                    Task.Run(delegate { GlobalVars.WebTransfer.SendData(); });
                }
                catch (Exception ex11)
                {
                    Log.LogError(ex11, "DayClose", true);
                }
                finally
                {
                    lblDescr.Visible = false;
                    // The caption saved before the close is restored, and RunningBill is cleared,
                    // even after an error.
                    lblDescr.Text = text;
                    GlobalVars.Billing.RunningBill = false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.DayClose", true);
            }
        }

        /// <summary>
        /// Posts each day-close row from the local database to the online cash book, when both
        /// CashBookOnline and DayCloseToCashBook are on. Ids of zero or less, such as the -1 reset
        /// value, are skipped.
        /// </summary>
        private void SaveDayCloseToCashbookOnline(int DayCloseId)
        {
            if (DayCloseId > 0)
            {
                try
                {
                    if (GlobalVars.Setting.CashBookOnline && GlobalVars.Setting.DayCloseToCashBook)
                    {
                        foreach (DataRow dataRow in GlobalVars.DataBase.ExecuteGetDataTable(
                                     GlobalVars.SQLCommand.DayCloseToOnlineCashBook(DayCloseId),
                                     DataBase.DatabaseType.LocaleDatabase).Rows)
                        {
                            // Each row is sent with 0 as the first argument and zero for both
                            // extra amounts. The row's date, description, amount, user and payment
                            // category are passed as they are.
                            GlobalVars.WebTransfer.UpdateCashBook(0,
                                Convert.ToDateTime(dataRow["RecordDate"]),
                                dataRow["RecordDesc"].ToString(),
                                Convert.ToDecimal(dataRow["Amount"]), decimal.Zero, decimal.Zero,
                                dataRow["cUser"].ToString(),
                                Convert.ToInt32(dataRow["ID_ContactPaymentCategory"]));
                        }
                    }
                }
                catch (Exception ex) //Allow DayClose even if CashBookDayClose fails
                {
                    Log.LogError(ex, Name + ".SaveDayCloseToCashbookOnline", true);
                }
            }
        }

        /// <summary>
        /// Opens the coins and notes form modally, so the call blocks until that form closes.
        /// </summary>
        private void LoadCoinsNotes()
        {
            frmCoinsNotes frmCoinsNotes = new frmCoinsNotes();
            frmCoinsNotes.ShowDialog();
        }

        /// <summary>
        /// Opens the cash transfer form modally, so the call blocks until that form closes.
        /// </summary>
        private void LoadCashTransfer()
        {
            frmCashTransfer frmCashTransfer = new frmCashTransfer();
            frmCashTransfer.ShowDialog();
        }
    }
}
