/*
 * Loads the open items of one table, chair or customer into dsTables and shows them on the form.
 * The loaded rows go into the sell table, and an empty copy with the same columns becomes the
 * selection table; the grids bind to both by name. SelectTable runs the whole sequence: reset the
 * layout, load the data, set the header label, calculate sums, bind the grids and create buttons.
 * RemoveSummary and RemoveConstraints take relations and constraints off the first two tables, and
 * RemoveSummary also drops any summary tables added after them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using privitix.classes;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.OleDb;
using static privitix.classes.Billing;
using touchme;
using Infragistics.Win.UltraWinGrid;

namespace privitix
{
    public partial class frmOpenTables : System.Windows.Forms.Form
    {
        private void SelectTable()
        {
            try
            {
                GlobalVars.Locking.ResetLockTimer();
                // A fresh DataSet is needed each time because GetData adds the selection table by
                // name, and adding it twice to the same set would fail.
                dsTables = new DataSet();
                pnlCurrent.Left = 0;
                ugtSell.Left = 0;
                pnlCurrent.Width = this.Width;
                pnlSelection.Visible = false;
                ugtSell.Width = this.Width;
                CurrentBook = BookCategory.GetAll;
                lblSelected.Text = "";
                lblSelected.BackColor = BackColor;
                lblHeader.Visible = false;
                GetData();
                if (!CustomerSelected)
                {
                    lblCurrentTable.Text = "Tisch: " + TableDescription;
                    // Chair 0 means the whole table, so the label gets a "/chair" suffix only for
                    // a specific chair. Example: table "12", chair 3 gives "Tisch: 12/3".
                    if (CurrentChairNr != 0)
                    {
                        lblCurrentTable.Text += "/" + CurrentChairNr.ToString();
                    }
                    if (GlobalVars.Setting.AllowTableCustomerSharing)
                    {
                        // Convert.ToInt32 turns a null scalar into 0, so a table without a
                        // customer gets no contact code.
                        int customerOnTableID = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetCustomerOnTable(CurrentTableNr),
                              classes.DataBase.DatabaseType.LocaleDatabase));
                        if (customerOnTableID > 0)
                        {
                            Employee employee = new Employee();
                            employee.ID_Person = customerOnTableID;
                            if (employee.Exists)
                            {
                                lblCurrentTable.Text += " (" + employee.ContactCode + ")";
                            }
                            employee = null;
                        }
                    }
                }
                else
                {
                    lblCurrentTable.Text = "Kunde: " + TableDescription;
                }
                // The sums and the summary must be built after GetData has filled the sell table,
                // and before the grids are bound to it.
                CalculateSum();
                DataSummary();
                SetupGridDataAndLayout();
                pnlCurrent.Visible = true;
                CreateButtons();
                ucOpenTables.Visible = false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.SelectTable", true);
            }
        }

        /// <summary>
        /// Datenquellen zuweisen
        /// </summary>
        private void SetupGridDataAndLayout()
        {
            // The layouts are reset before the grids are rebound, so column settings from the
            // previously shown table do not carry over to the new data set.
            this.ugtSell.ResetDisplayLayout();
            this.ugtSell.DataMember = TMPSELL_TABLENAME;
            this.ugtSell.DataSource = dsTables;
            this.ugtSelect.ResetDisplayLayout();
            this.ugtSelect.DataMember = TMPSELECTION_TABLENAME;
            this.ugtSelect.DataSource = dsTables;
            SetGridButtons();
            SetGridLayout(this.ugtSell);
            SetGridLayout(this.ugtSelect);
        }

        /// <summary>
        /// Alle Summenfelder in den DataTables löschen, damit Daten verschmolzen werden
        /// </summary>
        private void RemoveSummary()
        {
            try
            {
                // Relations are cleared first so that the constraints backing them can be removed
                // without an error.
                dsTables.Relations.Clear();
                while (dsTables.Tables[0].Constraints.Count > 0)
                {
                    dsTables.Tables[0].Constraints.Remove(dsTables.Tables[0].Constraints[dsTables.Tables[0].Constraints.Count - 1]);
                }
                while (dsTables.Tables[1].Constraints.Count > 0)
                {
                    dsTables.Tables[1].Constraints.Remove(dsTables.Tables[1].Constraints[dsTables.Tables[1].Constraints.Count - 1]);
                }
                while (dsTables.Relations.Count > 0)
                {
                    dsTables.Relations.Remove(dsTables.Relations[dsTables.Relations.Count - 1]);
                }
                // Tables 0 and 1 are the sell and selection tables, in the order GetData adds
                // them; every later table is a summary and is removed from the end.
                while (dsTables.Tables.Count > 2)
                {
                    dsTables.Tables.Remove(dsTables.Tables[dsTables.Tables.Count - 1]);
                }
                // The remaining rows are marked as unchanged, so the later merge sees no pending
                // edits.
                dsTables.AcceptChanges();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.RemoveSummary", true);
            }
        }

        /// <summary>
        /// gibt es mehr als die beiden Verkaufs- und Auswahlgrids
        /// </summary>
        private bool SummaryExists()
        {
            // True as soon as any table beyond the sell and selection tables has been added.
            return (dsTables.Tables.Count > 2);
        }

        private void RemoveConstraints()
        {
            try
            {
                // The loops count down so that removing an item does not shift the indexes still
                // to be visited; unlike RemoveSummary, all tables stay in place.
                for (int ti = dsTables.Tables[0].Constraints.Count - 1; ti >= 0; ti--)
                {
                    dsTables.Tables[0].Constraints.Remove(dsTables.Tables[0].Constraints[ti]);
                }
                for (int ti = dsTables.Tables[1].Constraints.Count - 1; ti >= 0; ti--)
                {
                    dsTables.Tables[1].Constraints.Remove(dsTables.Tables[1].Constraints[ti]);
                }
                for (int ti = dsTables.Relations.Count - 1; ti >= 0; ti--)
                {
                    dsTables.Relations.Remove(dsTables.Relations[ti]);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.RemoveConstraints", true);
            }
        }

        public void GetData()
        {
            try
            {
                string vSQL = "";
                // A customer takes priority over a table number; when neither is set, vSQL stays
                // empty.
                if (CustomerSelected)
                {
                    vSQL = GlobalVars.SQLCommand.OpenTableItems(0, 0, CurrentCustomer, false);
                    if (TableDescription == null || TableDescription.Length == 0)
                    {
                        TableDescription = GlobalVars.Billing.TableDescription;
                    }
                }
                else if (CurrentTableNr != 0)
                {
                    try
                    {
                        // If the opener cannot be read, the error is logged and an empty opener is
                        // used, so loading the items still goes ahead.
                        TableOpener = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetTableOpener(CurrentTableNr), classes.DataBase.DatabaseType.LocaleDatabase);
                    }
                    catch (Exception exTo)
                    {
                        TableOpener = "";
                        Log.LogError(exTo, "frmOpenTables.GetData.NoTableOpener", true);
                    }
                    // Only an empty description falls back to the billing description here, while
                    // the customer branch also covers null.
                    if (TableDescription == string.Empty)
                    {
                        TableDescription = GlobalVars.Billing.TableDescription;
                    }
                    // The last argument of OpenTableItems is false in both branches; the customer
                    // argument is null for a table query.
                    vSQL = GlobalVars.SQLCommand.OpenTableItems(CurrentTableNr, CurrentChairNr, null, false);
                }

                SqlDataAdapter adapter = new SqlDataAdapter(vSQL, GlobalVars.DataBase.WBVSQLConnection);
                adapter.Fill(this.dsTables, TMPSELL_TABLENAME);
                // Clone copies only the schema and no rows, so the selection table starts empty
                // with exactly the sell table's columns.
                System.Data.DataTable tmp = dsTables.Tables[TMPSELL_TABLENAME].Clone();
                tmp.TableName = TMPSELECTION_TABLENAME;
                dsTables.Tables.Add(tmp);
                tmp = null;                
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.GetData()", true);
            }
        }

    }
}
