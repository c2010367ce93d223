/*
 * Loads bookings from the local database into the left grid, using the text box as the filter, and
 * shows the items of the selected row in the right grid. Form load, search and restore all go
 * through LoadHistory, which rebinds the list and then calls LoadDetails, so the details and the
 * restore button always match the current row. Restore asks for confirmation, runs one command and
 * then reloads. Every handler logs its exceptions through Log.LogError instead of letting them
 * escape.
 */
using System;
using System.Data;
using System.Windows.Forms;

using privitix.classes;

namespace privitix
{
    /// <summary>
    /// Table bookings that were never confirmed (tOpenTablesInvoices with a negative ErrorCode):
    /// lists them, filtered by table, customer or item, shows the items of the chosen booking and
    /// puts a booking back onto its table.
    /// </summary>
    public partial class frmBookingHistory : Form
    {
        public frmBookingHistory()
        {
            InitializeComponent();
        }

        private void frmBookingHistory_Load(object sender, EventArgs e)
        {
            try
            {
                this.BackColor = GlobalVars.Setting.BackColor;
                // The form fills the whole screen chosen by MonitorIndex. An index outside
                // AllScreens throws, and the error is logged.
                this.Bounds = Screen.AllScreens[GlobalVars.MonitorIndex].Bounds;
                LoadHistory();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmBookingHistory.Load", true);
            }
        }

        private void LoadHistory()
        {
            // LoadDetails is called directly, not left to a selection event, so the details always
            // follow the freshly bound list.
            dgvHistory.DataSource = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.TableBookingHistoryWithErrors(txtFilter.Text), DataBase.DatabaseType.LocaleDatabase);
            LoadDetails();
        }

        private DataRow CurrentBooking
        {
            get
            {
                // CurrentRow is null when the grid is empty. The cast gives a DataRowView only
                // when the rows come from a DataTable, and otherwise yields null.
                DataRowView view = dgvHistory.CurrentRow == null ? null : dgvHistory.CurrentRow.DataBoundItem as DataRowView;
                return view == null ? null : view.Row;
            }
        }

        private void LoadDetails()
        {
            DataRow row = CurrentBooking;
            // Restore stays disabled, and the details grid is cleared, while no booking is
            // selected.
            btnRestore.Enabled = row != null;
            // InvoiceDate together with ID_Invoice picks the booking, and restore uses the same
            // pair.
            dgvDetails.DataSource = row == null ? null : GlobalVars.DataBase.ExecuteGetDataTable(
                GlobalVars.SQLCommand.TableBookingHistoryDetails(Convert.ToDateTime(row["InvoiceDate"]), Convert.ToInt64(row["ID_Invoice"])), DataBase.DatabaseType.LocaleDatabase);
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                LoadHistory();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmBookingHistory.btnSearch_Click", true);
            }
        }

        private void dgvHistory_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                LoadDetails();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmBookingHistory.dgvHistory_SelectionChanged", true);
            }
        }

        private void btnRestore_Click(object sender, EventArgs e)
        {
            try
            {
                DataRow row = CurrentBooking;
                if (row == null)
                {
                    return;
                }
                // Only an explicit Yes goes on. No, or closing the box, leaves the booking
                // untouched.
                if (MessageBox.Show("Buchung auf " + row["TableCustomerDesc"] + " wiederherstellen?", "Buchungsverlauf", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }
                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.RestoreTableBookingHistory(Convert.ToDateTime(row["InvoiceDate"]), Convert.ToInt64(row["ID_Invoice"])), DataBase.DatabaseType.LocaleDatabase);
                // Reloading makes the list and details show the database state after the restore.
                LoadHistory();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmBookingHistory.btnRestore_Click", true);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
