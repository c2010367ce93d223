/*
 * Handles the screen that shows open tables and their booked items. The button-bar click handler
 * switches the booking mode stored in CurrentBook: transfer to a table or customer, split, cancel,
 * rebate, invitation or a rebate by code. It also prints or books the current table and toggles
 * between the open-table overview and a single table. After each mode switch it reapplies the grid
 * buttons and the layouts of the two grids ugtSell and ugtSelect, and it hides the buttons that
 * pick a mode. View buttons 11 to 15 rebind both grids to a summary table. Rebate buttons carry
 * the percentage times 100 as their ID, and the rebate click handler divides that ID by 10000 to
 * get a fraction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Data.SqlClient;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using privitix.classes;
using privitix.classes.entity;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using System.Xml.Serialization;
using touchme;
using Privitix.Languages;
using static privitix.classes.Billing;

namespace privitix
{
	public partial class frmOpenTables : Form
    {

        /// <summary>
        /// Direction passed to GetAll and MoveMenue; AddRebateByCode moves items with Out.
        /// </summary>
        private enum Direction
        {
            In = 1,
            Out = 2
        }

        /// <summary>
        /// The values 1 to 5 are chosen so that view buttons 11 to 15 map onto them by subtracting
        /// 10 in ucButtons_Clicked. Renumbering a member changes which button selects it.
        /// </summary>
        private enum ViewCategory
        {
            Single = 1,
            OrderDate = 2,
            MenueDesc = 3,
            UserName = 4,
            Chair = 5
        }

        /// <summary>
        /// Central dispatcher for the button bar, keyed on the clicked button ID. Any exception is
        /// logged rather than rethrown, so a failing action leaves the form open in whatever state
        /// it had reached.
        /// </summary>
        private void ucButtons_Clicked(object sender, ClickedEventArgs e)
        {
            try
            {
                // Every button press counts as activity and restarts the lock timer, whichever
                // action follows.
                GlobalVars.Locking.ResetLockTimer();
                // The rebate button strip is hidden on every click. Only case 34 shows it again,
                // so any other action closes it.
                ucEGRebate.Visible = false;
                switch (e.IDClicked)
                {
                    // Button 0 closes the form without booking.
                    case 0:
                        Dispose();
                        break;
                    case 1:
                        // Button 1 prints the current table and then closes the form.
                        m_tableprint.ID_Table = CurrentTableNr;
                        m_tableprint.TableDescription = TableDescription;
                        // In split mode the selection grid's table is printed, otherwise the sell
                        // table. Copy() hands the printer a separate DataTable, so the form's data
                        // can be released by the Dispose that follows.
                        if (CurrentBook == classes.Billing.BookCategory.Split)
                        {
                            m_tableprint.DetailData = dsTables.Tables[TMPSELECTION_TABLENAME].Copy();
                        }
                        else
                        {
                            m_tableprint.DetailData = dsTables.Tables[TMPSELL_TABLENAME].Copy();
                        }

                        // The setting chooses between asynchronous and blocking printing. Both use
                        // the configured printer name.
                        if (GlobalVars.Setting.PrintAsynch)
                        {
                            m_tableprint.PrintTableAsynchronous(GlobalVars.Setting.PrinterName);
                        }
                        else
                        {
                            m_tableprint.PrintTable(GlobalVars.Setting.PrinterName);
                        }
                        Log.LogEvent(Log.EventType.PrintTableInfo, Resources.tPrintTableInfo, GlobalVars.Setting.DatabaseUser);

                        Dispose();
                        break;
                    case 2:

                        DoBooking();
                        break;
                    case 3:
                    case 32:
                        // Buttons 3 and 32 share this branch, and the customer selection state
                        // decides which dialog opens. Button 3 with a customer selected, or button
                        // 32 without one, opens the customer dialog. The other two combinations
                        // open the table picker.
                        if ((CustomerSelected && e.IDClicked == 3) || (!CustomerSelected && e.IDClicked == 32))
                        {
                                frmCustomer frm = new frmCustomer();
                                frm.ShowDialog();
                                if (!frm.IsDisposed)
                                {

                                    // An empty identity number means the dialog returned nothing,
                                    // and the mode stays unchanged.
                                    if (frm.IDNR.Length > 0)
                                    {
                                        //test, ob es sich wirklich um den Kunden handelt
                                        var employee = new Employee();
                                        employee.IdentityNr = frm.IDNR;
                                        // The entered number only becomes the transfer target if a
                                        // matching person exists. The table and chair targets are
                                        // cleared to 0 so that the booking goes to the customer.
                                        if (employee.Exists)
                                        {
                                            TransferCustomerId = employee.ID_Person.Value;
                                            TransferTableNr = 0;
                                            TransferChairNr = 0;
                                            TransferDescription = employee.ContactCode;
                                            lblSelected.BackColor = Color.LightBlue;
                                            lblSelected.ForeColor = Color.DarkGray;
                                            lblSelected.Text = "buchen auf Kunde: " + TransferDescription;
                                            CurrentBook = classes.Billing.BookCategory.Transfer;
                                            // In transfer mode the current-table panel shrinks to
                                            // half the form width, and the sell grid and its label
                                            // follow, leaving room for the target side.
                                            pnlCurrent.Width = Width / 2;
                                            ugtSell.Width = pnlCurrent.Width;
                                            lblCurrentTable.Width = pnlCurrent.Width;
                                        }
                                    }
                                frm.Dispose();
                                }
                        }
                        else
                        {
                            // The table picker opens in select mode with customers hidden, so only
                            // a table (and possibly a chair) can be chosen as the transfer target.
                            frmTableSelect frm = new frmTableSelect();
                            frm.Width = GlobalVars.MainFormWidth;
                            frm.Height = GlobalVars.MainFormHeight - 100;
                            frm.Top = 100;
                            frm.AreaId = GlobalVars.Setting.DefaultArea;
                            frm.IsCustomer = false;
                            frm.ShowCustomer = false;
                            frm.SelectMode = true;
                            frm.ShowDialog();
                            if (!frm.IsDisposed)
                            {
                                TransferTableNr =Convert.ToInt32( frm.TableId);
                                TransferChairNr = frm.ChairNr;
                                // Chair 0 stands for the whole table. Otherwise the chair is
                                // appended, e.g. table "12" chair 3 gives "12/3".
                                if (TransferChairNr == 0)
                                {
                                    TransferDescription = frm.TableDesc;
                                }
                                else
                                {
                                    TransferDescription = frm.TableDesc + "/" + TransferChairNr.ToString();
                                }


                                lblSelected.BackColor = Color.LightBlue;
                                lblSelected.ForeColor = Color.DarkGray;
                                lblSelected.Text = "buchen auf Tisch: " + TransferDescription;
                                CurrentBook = classes.Billing.BookCategory.Transfer;
                                pnlCurrent.Width = Width / 2;
                                ugtSell.Width = pnlCurrent.Width;
                                lblCurrentTable.Width = pnlCurrent.Width;
                                frm.Dispose();
                            }

                        }
                        // Whichever dialog ran, the grids and buttons are rebuilt for the new
                        // mode, even if the dialog was cancelled.
                        SetGridButtons();
                        SetGridLayout(ugtSell);
                        SetGridLayout(ugtSelect);
                        CreateButtons();
                        HideActionButtons();
                        break;
                    // Button 35 assigns a customer to the current table instead of starting a
                    // transfer. The change is written straight to the local database and is not
                    // deferred to DoBooking.
                    case 35:
                            frmCustomer frm1 = new frmCustomer();
                            frm1.ShowDialog();
                            if (!frm1.IsDisposed)
                            {
                                if (frm1.IDNR.Length > 0)
                                {
                                    var employee = new Employee();
                                    employee.IdentityNr = frm1.IDNR;
                                    if (employee.Exists)
                                    {
                                        //in Tisch speichern
                                        TransferCustomerId = employee.ID_Person.Value;
                                        // The opener is set first and the customer is shared
                                        // second. Both statements use the same table number and
                                        // customer ID.
                                        GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetTableOpener(CurrentTableNr, TransferCustomerId, 0, null, null), DataBase.DatabaseType.LocaleDatabase);

                                        GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.ShareTableCustomer(CurrentTableNr, TransferCustomerId), DataBase.DatabaseType.LocaleDatabase);

                                        //Anzeige abändern
                                        var customer = new Employee();
                                        customer.ID_Person = TransferCustomerId;
                                        if (customer.Exists)
                                        {
                                            lblCurrentTable.Text = "Tisch: " + TableDescription + " (" + customer.ContactCode + ")";
                                        }
                                    }
                                }


                            frm1.Dispose();
                            }


                        break;
                    case 4:
                        //Split
                        CurrentBook = classes.Billing.BookCategory.Split;
                        SetGridButtons();
                        SetGridLayout(ugtSell);
                        SetGridLayout(ugtSelect);
                        lblSelected.BackColor = Color.Green;
                        lblSelected.ForeColor = Color.White;
                        lblSelected.Text = "Buchung splitten";
                        HideActionButtons();

                        break;
                    case 5:
                        //Storno
                        CurrentBook = classes.Billing.BookCategory.Cancel;
                        SetGridButtons();
                        SetGridLayout(ugtSell);
                        SetGridLayout(ugtSelect);
                        lblSelected.BackColor = Color.Red;
                        lblSelected.ForeColor = Color.White;
                        lblSelected.Text = "Storno";
                        CreateButtons();
                        HideActionButtons();
                        break;
                    case 34:
                        //Rabatt
                        CurrentBook = classes.Billing.BookCategory.Rebate;
                        SetGridButtons();
                        SetGridLayout(ugtSell);
                        SetGridLayout(ugtSelect);
                        lblSelected.BackColor = Color.Red;
                        lblSelected.ForeColor = Color.White;
                        lblSelected.Text = "Rabatt";
                        CreateButtons();
                        HideActionButtons();
                        // Only the rebate mode shows the percentage strip. BringToFront keeps it
                        // above the grids it overlaps.
                        ucEGRebate.Visible = true;
                        ucEGRebate.BringToFront();
                        break;
                    case 37:
                        //Rabatt über Internet starten
                        AddRebateByCode();
                        break;
                    case 36:
                        //Einladung
                        CurrentBook = classes.Billing.BookCategory.Invitation;
                        SetGridButtons();
                        SetGridLayout(ugtSell);
                        SetGridLayout(ugtSelect);
                        lblSelected.BackColor = Color.Red;
                        lblSelected.ForeColor = Color.White;
                        lblSelected.Text = Resources.tInvitation;
                        CreateButtons();
                        HideActionButtons();
                        ucEGRebate.Visible = false;
                        break;
                    case 6:
                        //Tisch-Ansicht toggeln

                        //Titleoverride entfernen
                        lblHeader.Visible = true;
                        // Toggling discards the loaded table data and the current table number
                        // before either branch runs, so nothing from the previous table is carried
                        // over.
                        dsTables = new DataSet();
                        CurrentTableNr = 0;
                        // If a table is shown, the overview of open tables is rebuilt from the
                        // database and shown instead. Otherwise the table picker opens and
                        // SelectTable loads the chosen table.
                        if (pnlCurrent.Visible)
                        {
                            pnlCurrent.Visible = false;
                            pnlSelection.Visible = false;
                            ucOpenTables.CreateButtons(GlobalVars.DataBase.OpenTables());
                            ucOpenTables.Visible = true;
                        }
                        else
                        {
                            //offene Tische anzeigen
                            frmTableSelect frm = new frmTableSelect();
                            frm.Width = GlobalVars.MainFormWidth;
                            frm.Height = GlobalVars.MainFormHeight - 100;
                            frm.Top = 100;
                            frm.AreaId = GlobalVars.Setting.DefaultArea;
                            frm.ShowDialog();
                            // If the picker was disposed, the table number stays 0 from the reset
                            // above, and SelectTable is still called.
                            if (!frm.IsDisposed)
                            {
                                CurrentTableNr = Convert.ToInt32(frm.TableId);
                                CurrentChairNr = frm.ChairNr;
                                TableDescription = frm.TableDesc;
                                TableOpener = frm.OpenedByUser;
                            }
                            frm.Dispose();
                            SelectTable();
                        }
                        CreateButtons();
                        break;
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                        // Example: button 13 gives 13 - 10 = 3, which is ViewCategory.MenueDesc.
                        CurrentView = (ViewCategory)(e.IDClicked-10);
                        DisplayChange(CurrentView);
                        break;
                    case 16:
                        GetAll(Direction.Out);
                        break;
                    default: break;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Opentables.ucButtons_Clicked");
            }
        }

        /// <summary>
        /// Hides the buttons that start transfer (3 and 32), split (4), cancel (5) and rebate (34)
        /// once a mode has been chosen. Button 35 and the invitation and code buttons are not
        /// hidden.
        /// </summary>
        private void HideActionButtons()
        {
            ucButtons.ButtonVisible(3, false);
            ucButtons.ButtonVisible(4, false);            
            ucButtons.ButtonVisible(5, false);
            ucButtons.ButtonVisible(32, false);
            ucButtons.ButtonVisible(34, false);
        }

        /// <summary>
        /// Applies the colours and fonts from settings. Only direct children of the form are
        /// walked, so controls nested inside panels keep their designer styling unless they are set
        /// explicitly below.
        /// </summary>
        private void SetupControls()
        {
            try
            {
                //Formcontrols
                BackColor = GlobalVars.Setting.BackColor;
                foreach (Control c in Controls)
                {
                    if (c is Button)
                    {
                        Button b = (Button)c;
                        b.ForeColor = GlobalVars.Setting.ButtonForeColor;
                        b.BackColor = GlobalVars.Setting.ButtonBackColor;
                        b.Font = GlobalVars.Setting.ButtonFont;
                        b.FlatStyle = FlatStyle.Flat;
                    }
                    else if ((c is Label) || (c is TextBox))
                    {
                        c.ForeColor = GlobalVars.Setting.DefaultForeColor;
                        // Labels and text boxes get a new Font at twice the configured font size,
                        // built from the default font family.
                        c.Font = new Font(GlobalVars.Setting.DefaultFormFont.FontFamily,GlobalVars.Setting.FontSize*2);
                        c.BackColor = GlobalVars.Setting.BackColor;
                    }
                    else
                    {
                        c.BackColor = GlobalVars.Setting.BackColor;
                        c.ForeColor = GlobalVars.Setting.DefaultForeColor;
                    }
                }
                lblCurrentTable.Font = new Font(GlobalVars.Setting.DefaultFormFont.FontFamily, GlobalVars.Setting.FontSize * 2);

                //dynamische Controls
                lblHeader.Font = new Font(GlobalVars.Setting.DefaultFormFont.FontFamily, GlobalVars.Setting.FontSize * 2);
                lblProcess.Font = new Font(GlobalVars.Setting.DefaultFormFont.FontFamily, GlobalVars.Setting.FontSize * 2);
                lblSelected.Font = new Font(GlobalVars.Setting.DefaultFormFont.FontFamily, GlobalVars.Setting.FontSize * 2);

                //Button-User-Control
                ucButtons.MouseUpColor = GlobalVars.Setting.ButtonBackColor;
                ucButtons.MouseDownColor = GlobalVars.Setting.ButtonClickColor;
                ucButtons.MouseLeaveColor = GlobalVars.Setting.ButtonBackColor;
                ucButtons.BackColor = GlobalVars.Setting.ButtonBackColor;
                ucButtons.ForeColor = GlobalVars.Setting.ButtonForeColor;
                ucButtons.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;
                ucButtons.Gap = GlobalVars.Setting.ButtonGap;
                ucButtons.Triangle = GlobalVars.Setting.ButtonTriangle;
                ucButtons.ButtonFont = GlobalVars.Setting.ButtonFont;

                //Tischauswahl
                ucOpenTables.MouseUpColor = GlobalVars.Setting.ButtonBackColor;
                ucOpenTables.MouseDownColor = GlobalVars.Setting.ButtonClickColor;
                ucOpenTables.MouseLeaveColor = GlobalVars.Setting.ButtonBackColor;
                ucOpenTables.BackColor = GlobalVars.Setting.ButtonBackColor;
                ucOpenTables.ForeColor = GlobalVars.Setting.ButtonForeColor;
                ucOpenTables.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;
                ucOpenTables.ButtonFont = GlobalVars.Setting.ButtonFont;
                // A configured column count takes priority. Otherwise as many columns fit into
                // half the button bar's width as minimum-width buttons plus gaps allow, using
                // integer division. For example, width 1000, minimum 90 and gap 10 give 500 / 100
                // = 5 columns.
                if (GlobalVars.Setting.TableColumns > 0)
                {
                    ucOpenTables.Columns = (short)GlobalVars.Setting.TableColumns;
                }
                else
                {
                    ucOpenTables.Columns = (short)(ucButtons.Width / 2 / (GlobalVars.MinButtonWidth + GlobalVars.Setting.ButtonGap));
                }
                // The row count is found the same way from the full height. For example, height
                // 400, minimum 60 and gap 10 give 400 / 70 = 5 rows, with the remainder dropped.
                if (GlobalVars.Setting.TableRows > 0)
                {
                    ucOpenTables.Rows = (short)GlobalVars.Setting.TableRows;
                }
                else
                {
                    ucOpenTables.Rows = (short)(ucButtons.Height / (GlobalVars.MinButtonHeight + GlobalVars.Setting.ButtonGap));
                }
                ucOpenTables.Gap = GlobalVars.Setting.ButtonGap;
                ucOpenTables.Triangle = GlobalVars.Setting.ButtonTriangle;

                //Anzeige-Panel
                pnlProgress.Visible = false;
                // The progress panel starts hidden and is centred on the form's size at setup
                // time. It is not re-centred if the form is resized later.
                pnlProgress.Left = (Width - pnlProgress.Width) / 2;
                pnlProgress.Top = (Height - pnlProgress.Height) / 2;
            }
            catch (Exception ex)
            {
                Log.LogError(ex,"frmOpenTables.SetupControls");
            }
        }

        /// <summary>
        /// Rebinds both grids to the pair of tables that matches the view. Single uses the flat
        /// detail tables in one band, and every other view uses a summary table shown in several
        /// bands.
        /// </summary>
        private void DisplayChange(ViewCategory vC)
        {
            try
            {
                switch (vC)
                {
                    case ViewCategory.Single:
                        ugtSell.DataMember = TMPSELL_TABLENAME;
                        ugtSelect.DataMember = TMPSELECTION_TABLENAME;
                        ugtSell.DisplayLayout.ViewStyle = ViewStyle.SingleBand;
                        ugtSelect.DisplayLayout.ViewStyle = ViewStyle.SingleBand;
                        break;
                    case ViewCategory.MenueDesc:
                        ugtSell.DataMember = TBLSELL_MENUESUMMARY;
                        ugtSelect.DataMember = TBLSELECTION_MENUESUMMARY;
                        ugtSell.DisplayLayout.ViewStyle = ViewStyle.MultiBand;
                        ugtSelect.DisplayLayout.ViewStyle = ViewStyle.MultiBand;
                        break;
                    case ViewCategory.OrderDate:
                        ugtSell.DataMember = TBLSELL_ORDERDATESUMMARY;
                        ugtSelect.DataMember = TBLSELECTION_ORDERDATESUMMARY;
                        ugtSell.DisplayLayout.ViewStyle = ViewStyle.MultiBand;
                        ugtSelect.DisplayLayout.ViewStyle = ViewStyle.MultiBand;
                        break;
                    case ViewCategory.UserName:
                        ugtSell.DataMember = TBLSELL_USERSUMMARY;
                        ugtSelect.DataMember = TBLSELECTION_USERSUMMARY;
                        ugtSell.DisplayLayout.ViewStyle = ViewStyle.MultiBand;
                        ugtSelect.DisplayLayout.ViewStyle = ViewStyle.MultiBand;
                        break;
                    case ViewCategory.Chair:
                        ugtSell.DataMember = TBLSELL_CHAIRSUMMARY;
                        ugtSelect.DataMember = TBLSELECTION_CHAIRSUMMARY;
                        ugtSell.DisplayLayout.ViewStyle = ViewStyle.MultiBand;
                        ugtSelect.DisplayLayout.ViewStyle = ViewStyle.MultiBand;
                        break;
                }

                // The menu summary view keeps the grid's default expansion. All other grouped
                // views open with every group expanded.
                if (vC != ViewCategory.MenueDesc)
                {
                    ugtSell.Rows.ExpandAll(false);
                    ugtSelect.Rows.ExpandAll(false);
                }
                // Changing DataMember rebuilds the bands, so the button columns and layouts have
                // to be applied again afterwards.
                SetGridButtons();
                SetGridLayout(ugtSell);
                SetGridLayout(ugtSelect);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.DisplayChange");
            }
        }

        /// <summary>
        /// A row whose IsSideDishFrom is not DBNull is drawn as a side dish. Its description gets
        /// disabled-state colours and its piece-selection cells are hidden. Each column is checked
        /// with Exists first because summary bands lack some columns and the indexer would throw
        /// there.
        /// </summary>
        private void ugtSell_InitializeRow(object sender, InitializeRowEventArgs e)
        {
            try
            {
                if (e.Row.Cells.Exists("IsSideDishFrom"))
                {
                    if (!Convert.IsDBNull(e.Row.Cells["IsSideDishFrom"].Value))
                    {
                        if (e.Row.Cells.Exists("MenueDesc"))
                        {
                            UltraGridCell cd = e.Row.Cells["MenueDesc"];
                            cd.Appearance.BackColorDisabled = Color.DarkGray;
                            cd.Appearance.ForeColorDisabled = Color.White;
                        }

                        if (e.Row.Cells.Exists(BTN_ALLPIECES))
                        {
                            e.Row.Cells[BTN_ALLPIECES].Hidden = true;
                        }
                        if (e.Row.Cells.Exists("pcsSelected"))
                        {
                            e.Row.Cells["pcsSelected"].Hidden = true;
                        }
                        if (e.Row.Cells.Exists(BTN_PIECES))
                        {
                            e.Row.Cells[BTN_PIECES].Hidden = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.ugtSell_InitializeRow");
            }
        }

        /// <summary>
        /// Mirrors ugtSell_InitializeRow for the selection grid. A change to side-dish handling
        /// must be made in both handlers.
        /// </summary>
        private void ugtSelect_InitializeRow(object sender, InitializeRowEventArgs e)
        {
            try
            {
                if (e.Row.Cells.Exists("IsSideDishFrom"))
                {
                    if (!Convert.IsDBNull(e.Row.Cells["IsSideDishFrom"].Value))
                    {
                        if (e.Row.Cells.Exists("MenueDesc"))
                        {
                            UltraGridCell cd = e.Row.Cells["MenueDesc"];
                            cd.Appearance.BackColorDisabled = Color.DarkGray;
                            cd.Appearance.ForeColorDisabled = Color.White;
                        }

                        if (e.Row.Cells.Exists(BTN_ALLPIECES))
                        {
                            e.Row.Cells[BTN_ALLPIECES].Hidden = true;
                        }
                        if (e.Row.Cells.Exists("pcsSelected"))
                        {
                            e.Row.Cells["pcsSelected"].Hidden = true;
                        }
                        if (e.Row.Cells.Exists(BTN_PIECES))
                        {
                            e.Row.Cells[BTN_PIECES].Hidden = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.ugtSelect_InitializeRow");
            }
        }

        /// <summary>
        /// With exactly two bands, a click works like an accordion: every row collapses and only
        /// the clicked row toggles. The target state is read before CollapseAll, because collapsing
        /// first would always make the toggle expand.
        /// </summary>
        private void ugtSell_ClickCell(object sender, ClickCellEventArgs e)
        {
            try
            {
                bool Expanded;

                Expanded = !e.Cell.Row.Expanded;
                GlobalVars.Locking.ResetLockTimer();

                if (ugtSell.DisplayLayout.Bands.Count == 2)
                {
                    ugtSell.Rows.CollapseAll(false);
                    e.Cell.Row.Expanded = Expanded;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.ugtSell_ClickCell");
            }
        }

        /// <summary>
        /// Same accordion behaviour as ugtSell_ClickCell, applied to the selection grid.
        /// </summary>
        private void ugtSelect_ClickCell(object sender, ClickCellEventArgs e)
        {
            try
            {
                bool Expanded;

                Expanded = !e.Cell.Row.Expanded;
                GlobalVars.Locking.ResetLockTimer();

                if (ugtSelect.DisplayLayout.Bands.Count == 2)
                {
                    //Subband öffnen/schließen
                    ugtSelect.Rows.CollapseAll(false);
                    e.Cell.Row.Expanded = Expanded;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.ugtSelect_ClickCell");
            }
        }

        private TouchButton RebateButton(decimal rebate, int position)
        {
            // The ID encodes the percentage times 100 so that ucEGRebate_Clicked can recover the
            // fraction from the ID alone. The percentage is scaled before the conversion, so
            // a rebate of 12.5 becomes ID 1250 (12.5%), while Tag keeps the exact value as text.
            return new TouchButton
            {
                ID = Convert.ToInt32(rebate * 100),
                Description = rebate.ToString("0.##") + "%",
                Tag = rebate.ToString(),
                Position = position,
                ImageFileName = String.Empty,
                BackColor = GlobalVars.Setting.HTMLButtonBackColor,
                LeaveColor = GlobalVars.Setting.HTMLButtonBackColor,
                CurrentColor = GlobalVars.Setting.HTMLButtonImportantBackColor
            };
        }

        /// <summary>
        /// Does nothing unless rebates exist. It builds a row of rebate buttons that starts with a
        /// 0% button, which clears the rebate.
        /// </summary>
        private void CreateRebateButtons()
        {
            Log.LogInfo("CreateRebateButtons", Name);
            if (GlobalVars.Billing.RebateExists)
            {
                int customerGroupId = 0;
                List<TouchButton> list = new List<TouchButton>();
                list.Add(RebateButton(0, 0));
                // With no customer loaded the group stays 0, so only rebates for group 0 are
                // offered. With a customer, that customer's group rebates are added as well.
                if (GlobalVars.Customer.Exists)
                { customerGroupId = Convert.ToInt32(GlobalVars.Customer.EmployeeData["ID_EmployeeGroup"]); }
                int i = 0;
                // Percentages are deduplicated and sorted in ascending order, so a rate defined
                // for both group 0 and the customer's group appears once. Positions start at 1
                // after the zero button.
                foreach (decimal rebates in (from c in GlobalVars.DataBase.CustomerRebateList
                                            where c.CustomerGroupId == 0 || c.CustomerGroupId == customerGroupId
                                            select c.Rebate).Distinct().OrderBy(x => x))
                {
                    i++;
                    list.Add(RebateButton(rebates, i));
                }
                // Old buttons are destroyed before new ones are created. The column count equals
                // the number of buttons, so they all sit in a single row.
                ucEGRebate.DestroyButtons();
                ucEGRebate.MouseEvents = true;
                ucEGRebate.Columns = Convert.ToInt16(list.Count());
                ucEGRebate.CreateButtons(list);
            }
        }

        private void lblHeader_Click(object sender, EventArgs e)
        {
        }

        private void ucEGRebate_Clicked(object sender, ClickedEventArgs e)
        {
            // Reverses the encoding in RebateButton: an ID of 1250 gives 1250 / 10000 = 0.125. The
            // cast to decimal happens before the division, so the fraction is not lost to integer
            // division.
            rebate =(decimal)e.IDClicked / 10000;
        }

        /// <summary>
        /// Reads a code, looks up the matching sale through the web transfer, and asks the local
        /// database which items of the current table and chair that sale covers. If the web lookup
        /// returns no rows, the method does nothing and shows no message.
        /// </summary>
        private void AddRebateByCode()
        {
            try
            {
                frmCode frm = new frmCode();
                frm.ShowDialog();
                if (!frm.IsDisposed)
                {
                    var code = frm.Code;
                    var result = GlobalVars.WebTransfer.GetSaleDataByCode(code);
                    if (result.Rows.Count > 0)
                    {
                        // The query result is expected to hold two tables. Table 0 lists the
                        // open-table item rows and their piece counts, and table 1 holds the sale
                        // record.
                        var message = GlobalVars.DataBase.ExecuteGetDataSet(GlobalVars.SQLCommand.SaleProductOnTable(Convert.ToInt32(result.Rows[0]["ID_Sale"]), CurrentTableNr, CurrentChairNr, CurrentCustomer), DataBase.DatabaseType.LocaleDatabase);
                        // Booking needs both parts. If either table is empty the user is told that
                        // there are no products for the sale, and nothing is moved.
                        if (message.Tables[0].Rows.Count > 0 && message.Tables[1].Rows.Count > 0)
                        {
                            foreach (DataRow row in message.Tables[0].Rows)
                            {
                                // Each matched item is moved in its listed quantity with
                                // Direction.Out before booking.
                                MoveMenue(Convert.ToInt32(row["ID_OpenTable"]), Convert.ToInt32(row["Pieces"]), Direction.Out, true);
                            }
                            // The sale and its code are stored in _sale, and the mode switches to
                            // RebateCode before DoBooking so that the booking runs for this mode.
                            _sale = new Sale(message.Tables[1].Rows[0]) { Code = code };
                            CurrentBook = classes.Billing.BookCategory.RebateCode;
                            DoBooking();
                        }
                        else
                        {
                            Utils.ShowMessage(Resources.Error_NoProductsToSale);
                        }
                    }
                    frm.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".AddRebateByCode");
            }
        }
    }
}
