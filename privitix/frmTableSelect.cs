/*
 * Reads all selectable tables of the user's areas once into m_tables when the form loads, builds
 * the area buttons from a second query, and redraws the table buttons from that cached set
 * whenever AreaId changes. Each table button carries its row index in m_tables as its Tag, so a
 * click finds the row again and keeps it in m_selected. PickTable copies that row into the
 * read-only result properties and ends the dialog with OK. In SelectMode a table with chairs first
 * shows the chair strip, and the chair click finishes the pick with that number. Colours, fonts
 * and grid sizes come from GlobalVars.Setting and are applied on Load before any button is built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using privitix.classes;

using touchme;

namespace privitix
{
    /// <summary>
    /// Picks a table (or with ShowCustomer an open customer tab, area "Kunden") of the user's
    /// areas: area buttons on top, the tables of the chosen area below, open ones in the important
    /// colour. In SelectMode a table with chairs then offers its chairs (0 = the whole table).
    /// After a pick the form hides and the caller reads TableId, ChairNr, TableDesc,
    /// OpenedByUser and IsCustomer; abbrechen disposes it.
    /// </summary>
    public partial class frmTableSelect : Form
    {
        /// <summary>
        /// Filled only in Load; switching areas filters these rows again without a new query, so
        /// item counts and colours stay as they were when the form opened.
        /// </summary>
        private DataTable m_tables;
        /// <summary>
        /// Set by ucTables_Clicked and read by PickTable, so a chair click always refers to the
        /// table clicked last.
        /// </summary>
        private DataRow m_selected;

        public frmTableSelect()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The area shown first; Load replaces it with the first listed area if the user cannot see
        /// it, and area clicks overwrite it.
        /// </summary>
        public int AreaId { get; set; }
        /// <summary>
        /// Anything the caller sets here is overwritten by PickTable from the picked row.
        /// </summary>
        public bool IsCustomer { get; set; }
        public bool ShowCustomer { get; set; } = true;
        public bool SelectMode { get; set; }
        public int TableId { get; private set; }
        public int ChairNr { get; private set; }
        public string TableDesc { get; private set; } = "";
        public string OpenedByUser { get; private set; } = "";

        private void frmTableSelect_Load(object sender, EventArgs e)
        {
            try
            {
                this.BackColor = GlobalVars.Setting.BackColor;
                foreach (uctouchme uc in new[] { ucAreas, ucTables, ucChairs })
                {
                    uc.BackColor = GlobalVars.Setting.BackColor;
                    uc.ButtonFont = GlobalVars.Setting.ButtonFont;
                    uc.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;
                    uc.Gap = GlobalVars.Setting.ButtonGap;
                    uc.Triangle = GlobalVars.Setting.ButtonTriangle;
                }
                ucTables.Columns = (short)GlobalVars.Setting.TableColumns;
                ucTables.Rows = (short)GlobalVars.Setting.TableRows;

                m_tables = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.SelectableTables(GlobalVars.Setting.UserSettingAreas, false), DataBase.DatabaseType.LocaleDatabase);

                List<TouchButton> areas = new List<TouchButton>();
                foreach (DataRow row in GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.SelectableAreas(GlobalVars.Setting.UserSettingAreas), DataBase.DatabaseType.LocaleDatabase).Rows)
                {
                    // Area 0 is the tab of the open customers.
                    if (Convert.ToInt32(row["IsCustomer"]) != 0 && !ShowCustomer)
                    {
                        continue;
                    }
                    string color = row["BackgroundColor"] == DBNull.Value ? GlobalVars.Setting.HTMLButtonBackColor : row["BackgroundColor"].ToString();
                    areas.Add(new TouchButton { ID = Convert.ToInt32(row["ID_Area"]), Description = row["AreaDesc"].ToString(), Tag = "", Position = areas.Count, BackColor = color, LeaveColor = color });
                }
                // Math.Max keeps at least one column when the user has no areas; then no area
                // buttons appear and AreaId stays unchanged.
                ucAreas.Columns = (short)Math.Max(1, areas.Count);
                ucAreas.CreateButtons(areas);
                // Without the asked area among the user's areas the first one is shown.
                if (areas.Count > 0 && !areas.Exists(a => a.ID == AreaId))
                {
                    AreaId = areas[0].ID;
                }
                // Needs m_tables loaded above, since ShowTables only filters the cached rows.
                ShowTables();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTableSelect.Load", true);
            }
        }

        private void ShowTables()
        {
            List<TouchButton> tables = new List<TouchButton>();
            foreach (DataRow row in m_tables.Rows)
            {
                // Customers come with area 0; a table may come once per open entry.
                if (Convert.ToInt32(row["Id_Area"]) != AreaId || tables.Exists(t => t.ID == Convert.ToInt32(row["ID_Table"])))
                {
                    continue;
                }
                string color = Convert.ToInt32(row["ItemCount"]) > 0 ? GlobalVars.Setting.HTMLButtonImportantBackColor : GlobalVars.Setting.HTMLButtonBackColor;
                // The Tag is the index into m_tables.Rows, so m_tables must not change between
                // building the buttons and the click.
                tables.Add(new TouchButton { ID = Convert.ToInt32(row["ID_Table"]), Description = row["TableDesc"].ToString(), Tag = m_tables.Rows.IndexOf(row).ToString(), Position = tables.Count, BackColor = color, LeaveColor = color });
            }
            // Hides the chairs of a table picked in the previous area.
            ucChairs.Visible = false;
            ucTables.CreateButtons(tables);
        }

        private void ucAreas_Clicked(object sender, ClickedEventArgs e)
        {
            try
            {
                AreaId = e.IDClicked;
                ShowTables();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTableSelect.ucAreas_Clicked", true);
            }
        }

        private void ucTables_Clicked(object sender, ClickedEventArgs e)
        {
            try
            {
                m_selected = m_tables.Rows[Convert.ToInt32(e.CurrentTag)];
                int chairs = 0;
                // A missing (DBNull) side counts as 0; sides 2, 1, 2, 1 give 6 chairs.
                foreach (string column in new[] { "pChairsTop", "pChairsRight", "pChairsBottom", "pChairsLeft" })
                {
                    chairs += m_selected[column] == DBNull.Value ? 0 : Convert.ToInt32(m_selected[column]);
                }
                // A plain pick with no chair strip happens outside SelectMode, for a table without
                // chairs, and for a customer tab, and it always means chair 0.
                if (!SelectMode || chairs == 0 || Convert.ToInt32(m_selected["IsCustomer"]) != 0)
                {
                    PickTable(0);
                    return;
                }
                // With 6 chairs this gives 7 buttons: ID 0 for the whole table, then IDs 1 to 6,
                // which become ChairNr.
                List<TouchButton> buttons = new List<TouchButton> { new TouchButton { ID = 0, Description = m_selected["TableDesc"].ToString(), Tag = "", Position = 0 } };
                for (int i = 1; i <= chairs; i++)
                {
                    buttons.Add(new TouchButton { ID = i, Description = "Stuhl " + i, Tag = "", Position = i });
                }
                // One column per button keeps all chairs in a single row.
                ucChairs.Columns = (short)buttons.Count;
                ucChairs.Visible = true;
                ucChairs.CreateButtons(buttons);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTableSelect.ucTables_Clicked", true);
            }
        }

        private void ucChairs_Clicked(object sender, ClickedEventArgs e)
        {
            PickTable(e.IDClicked);
        }

        private void PickTable(int chairNr)
        {
            TableId = Convert.ToInt32(m_selected["ID_Table"]);
            ChairNr = chairNr;
            TableDesc = m_selected["TableDesc"].ToString();
            OpenedByUser = m_selected["OpenedByUser"].ToString();
            IsCustomer = Convert.ToInt32(m_selected["IsCustomer"]) != 0;
            // Setting DialogResult ends ShowDialog with OK; the properties above must be set
            // before this line.
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Abbrechen sets no DialogResult; the instance is disposed and cannot be shown again.
            this.Dispose();
        }
    }
}
