/*
 * Builds and keeps per-group totals for the two item tables of dsTables (table 0, the sell table,
 * and table 1, the selection table), and arranges the grid buttons that move items between them.
 * DataSummary groups each item table by order date, menu entry, chair and user into summary tables
 * and links each summary to its item table with a DataRelation. The Update*Summary methods add a
 * moved quantity and amount to the destination side's summary row and subtract them from the
 * source side's row, and RemoveZeroSummary deletes summary rows whose count has reached zero.
 * CalculateSum stores the sell table's totals in PiecesOnTable and TotalOnTable, and
 * CheckTotalsAndPieces later compares those stored values with sell plus selection. SetGridButtons
 * sizes the panels from CurrentBook and puts the move buttons on the band that holds item rows for
 * CurrentView.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using privitix.classes;
using static privitix.classes.Billing;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;

namespace privitix
{
    public partial class frmOpenTables : Form
    {
        #region "summary and calculation methods"

        /// <summary>
        /// Builds every summary table and relation in one pass. Each helper below catches and logs
        /// its own errors, so one failed summary does not stop the others. AcceptChanges then marks
        /// all rows as unchanged, so later edits and deletes are tracked from this point.
        /// </summary>
        private void DataSummary()
        {
            try
            {
                // Are there data
                if (dsTables.Tables.Count > 0)
                {
                    // The helpers assume Tables[0] is the sell item table and Tables[1] the
                    // selection item table, because they group by index but relate by
                    // TMPSELL_TABLENAME and TMPSELECTION_TABLENAME.
                    OrderDateSummary();
                    MenueDescSummary();
                    ChairSummary();
                    UserSummary();
                    dsTables.AcceptChanges();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.DataSummary", true);
            }
        }

        /// <summary>
        /// Stores the current sell-table totals as the reference that CheckTotalsAndPieces compares
        /// against. It has to run before any pieces are moved for that comparison to mean anything.
        /// </summary>
        private void CalculateSum()
        {
            // Compute over an empty table returns DBNull, and Convert would throw on it, so an
            // empty or missing data set sets both totals to zero instead.
            if (dsTables.Tables.Count > 0 && dsTables.Tables[TMPSELL_TABLENAME].Rows.Count > 0)
            {
                PiecesOnTable = Convert.ToInt32(dsTables.Tables[TMPSELL_TABLENAME].Compute("Sum(cnt)", ""));
                TotalOnTable = Convert.ToDecimal(dsTables.Tables[TMPSELL_TABLENAME].Compute("Sum(total)", ""));
            }
            else
            {
                PiecesOnTable = 0;
                TotalOnTable = 0;
            }
        }

        /// <summary>
        /// Returns true only when no pieces or money were lost or gained, that is, when the stored
        /// totals still equal sell plus selection. Example: PiecesOnTable 10 and TotalOnTable
        /// 50.00, with the sell table at 6 pieces and 30.00 and the selection at 4 pieces and
        /// 20.00, gives true.
        /// </summary>
        private bool CheckTotalsAndPieces()
        {
            int Pieces = 0;
            int SelPieces = 0;
            decimal Total = 0;
            decimal SelTotal = 0;

            // Each side counts as zero when it has no rows, which keeps the DBNull from Compute
            // away from Convert.
            if (dsTables.Tables[TMPSELL_TABLENAME].Rows.Count > 0)
            {
                Pieces = Convert.ToInt32(dsTables.Tables[TMPSELL_TABLENAME].Compute("Sum(cnt)", ""));
                Total = Convert.ToDecimal(dsTables.Tables[TMPSELL_TABLENAME].Compute("Sum(total)", ""));
            }

            if (dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count > 0)
            {
                SelPieces = Convert.ToInt32(dsTables.Tables[TMPSELECTION_TABLENAME].Compute("Sum(cnt)", ""));
                SelTotal = Convert.ToDecimal(dsTables.Tables[TMPSELECTION_TABLENAME].Compute("Sum(total)", ""));
            }

            return (PiecesOnTable == (Pieces + SelPieces) && TotalOnTable == (Total + SelTotal));
        }


        /// <summary>
        /// Creates one summary row per ChairNumber for each item table and relates it to that
        /// table's rows. Grouping makes ChairNumber unique in the summary, which the relation
        /// requires of its parent column.
        /// </summary>
        private void ChairSummary()
        {
            try
            {
                // A new helper is built over dsTables for each block, and the summary table is
                // created and filled inside dsTables itself.
                dsHelper = new DataSetHelper.DataSetHelper(ref dsTables);
                dsHelper.CreateGroupByTable(TBLSELL_CHAIRSUMMARY, dsTables.Tables[0], "ChairNumber,sum(cnt) cnt,sum(total) total");
                dsHelper.InsertGroupByInto(dsTables.Tables[TBLSELL_CHAIRSUMMARY], dsTables.Tables[0], "ChairNumber,sum(cnt) cnt,sum(total) total", "", "ChairNumber");

                DataColumn MasterColumn = dsTables.Tables[TMPSELL_TABLENAME].Columns["ChairNumber"];
                DataColumn DetailColumn = dsTables.Tables[TBLSELL_CHAIRSUMMARY].Columns["ChairNumber"];
                // Relations.Add takes the parent column first, so the summary column is the parent
                // and the item table's column is the child. With the default constraints, each
                // child value must have a matching summary row, and the summary values must be
                // unique.
                dsTables.Relations.Add(DetailColumn, MasterColumn);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.DataSummary.Chair1", true);
            }

            // The selection block runs in its own try, so a failure on the sell side does not stop
            // the selection summary from being built.
            try
            {
                dsHelper = new DataSetHelper.DataSetHelper(ref dsTables);
                dsHelper.CreateGroupByTable(TBLSELECTION_CHAIRSUMMARY, dsTables.Tables[1], "ChairNumber,sum(cnt) cnt,sum(total) total");
                dsHelper.InsertGroupByInto(dsTables.Tables[TBLSELECTION_CHAIRSUMMARY], dsTables.Tables[1], "ChairNumber,sum(cnt) cnt,sum(total) total", "", "ChairNumber");

                DataColumn MasterColumn = dsTables.Tables[TMPSELECTION_TABLENAME].Columns["ChairNumber"];
                DataColumn DetailColumn = dsTables.Tables[TBLSELECTION_CHAIRSUMMARY].Columns["ChairNumber"];
                dsTables.Relations.Add(DetailColumn, MasterColumn);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.DataSummary.Chair2", true);
            }
       }

        /// <summary>
        /// Same pattern as ChairSummary, with UserName as the grouping and relation key for both
        /// item tables.
        /// </summary>
        private void UserSummary()
        {
            try
            {
                dsHelper = new DataSetHelper.DataSetHelper(ref dsTables);
                dsHelper.CreateGroupByTable(TBLSELL_USERSUMMARY, dsTables.Tables[0], "UserName,sum(cnt) cnt,sum(total) total");
                dsHelper.InsertGroupByInto(dsTables.Tables[TBLSELL_USERSUMMARY], dsTables.Tables[0], "UserName,sum(cnt) cnt,sum(total) total", "", "UserName");

                DataColumn MasterColumn = dsTables.Tables[TMPSELL_TABLENAME].Columns["UserName"];
                DataColumn DetailColumn = dsTables.Tables[TBLSELL_USERSUMMARY].Columns["UserName"];
                dsTables.Relations.Add(DetailColumn, MasterColumn);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.DataSummary.User1", true);
            }

            try
            {
                dsHelper = new DataSetHelper.DataSetHelper(ref dsTables);
                dsHelper.CreateGroupByTable(TBLSELECTION_USERSUMMARY, dsTables.Tables[1], "UserName,sum(cnt) cnt,sum(total) total");
                dsHelper.InsertGroupByInto(dsTables.Tables[TBLSELECTION_USERSUMMARY], dsTables.Tables[1], "UserName,sum(cnt) cnt,sum(total) total", "", "UserName");

                DataColumn MasterColumn = dsTables.Tables[TMPSELECTION_TABLENAME].Columns["UserName"];
                DataColumn DetailColumn = dsTables.Tables[TBLSELECTION_USERSUMMARY].Columns["UserName"];
                dsTables.Relations.Add(DetailColumn, MasterColumn);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.DataSummary.User2", true);
            }
        }

        /// <summary>
        /// Groups by ID_BuffetMenue, BuffetCategorySorter and MenueDesc, but relates on
        /// ID_BuffetMenue and MenueDesc only. That pair therefore has to be unique in the summary,
        /// or the relation fails and the error is caught and logged.
        /// </summary>
        private void MenueDescSummary()
        {
            try
            {
                dsHelper = new DataSetHelper.DataSetHelper(ref dsTables);
                dsHelper.CreateGroupByTable(TBLSELL_MENUESUMMARY, dsTables.Tables[0], "ID_BuffetMenue,BuffetCategorySorter,MenueDesc,sum(cnt) cnt,sum(total) total");
                dsHelper.InsertGroupByInto(dsTables.Tables[TBLSELL_MENUESUMMARY], dsTables.Tables[0], "ID_BuffetMenue,BuffetCategorySorter, MenueDesc,sum(cnt) cnt,sum(total) total", "", "ID_BuffetMenue,BuffetCategorySorter,MenueDesc");

                DataColumn MasterColumn1 = dsTables.Tables[TMPSELL_TABLENAME].Columns["ID_BuffetMenue"];
                DataColumn DetailColumn1 = dsTables.Tables[TBLSELL_MENUESUMMARY].Columns["ID_BuffetMenue"];
                DataColumn[] DetailColumns = new DataColumn[] { DetailColumn1, dsTables.Tables[TBLSELL_MENUESUMMARY].Columns["MenueDesc"] };
                DataColumn[] MasterColumns = new DataColumn[] { MasterColumn1, dsTables.Tables[TMPSELL_TABLENAME].Columns["MenueDesc"] };
                // A two-column relation, so an item row belongs to the summary row whose menu id
                // and description both match.
                dsTables.Relations.Add(DetailColumns, MasterColumns);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.DataSummary.MenueDescSummary", true);
            }

            try
            {
                dsHelper = new DataSetHelper.DataSetHelper(ref dsTables);
                // Unlike the other selection blocks, this one addresses the selection item table
                // by name rather than by index 1.
                dsHelper.CreateGroupByTable(TBLSELECTION_MENUESUMMARY, dsTables.Tables[TMPSELECTION_TABLENAME], "ID_BuffetMenue,BuffetCategorySorter,MenueDesc,sum(cnt) cnt,sum(total) total");
                dsHelper.InsertGroupByInto(dsTables.Tables[TBLSELECTION_MENUESUMMARY], dsTables.Tables[TMPSELECTION_TABLENAME], "ID_BuffetMenue,BuffetCategorySorter,MenueDesc,sum(cnt) cnt,sum(total) total", "", "ID_BuffetMenue,BuffetCategorySorter,MenueDesc");

                DataColumn MasterColumn1 = dsTables.Tables[TMPSELECTION_TABLENAME].Columns["ID_BuffetMenue"];
                DataColumn DetailColumn1 = dsTables.Tables[TBLSELECTION_MENUESUMMARY].Columns["ID_BuffetMenue"];
                DataColumn[] DetailColumns = new DataColumn[] { DetailColumn1, dsTables.Tables[TBLSELECTION_MENUESUMMARY].Columns["MenueDesc"] };
                DataColumn[] MasterColumns = new DataColumn[] { MasterColumn1, dsTables.Tables[TMPSELECTION_TABLENAME].Columns["MenueDesc"] };
                dsTables.Relations.Add(DetailColumns, MasterColumns);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.DataSummary.Menue2", true);
            }
		}

        /// <summary>
        /// Same pattern as ChairSummary, keyed on OrderDate, giving one summary row per distinct
        /// order timestamp.
        /// </summary>
        private void OrderDateSummary()
        {
            try
            {
                dsHelper = new DataSetHelper.DataSetHelper(ref dsTables);
                dsHelper.CreateGroupByTable(TBLSELL_ORDERDATESUMMARY, dsTables.Tables[0], "OrderDate,sum(cnt) cnt,sum(total) total");
                dsHelper.InsertGroupByInto(dsTables.Tables[TBLSELL_ORDERDATESUMMARY], dsTables.Tables[0], "OrderDate,sum(cnt) cnt,sum(total) total", "", "OrderDate");

                DataColumn MasterColumn = dsTables.Tables[TMPSELL_TABLENAME].Columns["OrderDate"];
                DataColumn DetailColumn = dsTables.Tables[TBLSELL_ORDERDATESUMMARY].Columns["OrderDate"];
                dsTables.Relations.Add(DetailColumn, MasterColumn);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.DataSummary.OrderDateSummary1", true);
            }

            try
            {                
                dsHelper = new DataSetHelper.DataSetHelper(ref dsTables);
                dsHelper.CreateGroupByTable(TBLSELECTION_ORDERDATESUMMARY, dsTables.Tables[1], "OrderDate,sum(cnt) cnt,sum(total) total");
                dsHelper.InsertGroupByInto(dsTables.Tables[TBLSELECTION_ORDERDATESUMMARY], dsTables.Tables[1], "OrderDate,sum(cnt) cnt,sum(total) total", "", "OrderDate");

                DataColumn MasterColumn = dsTables.Tables[TMPSELECTION_TABLENAME].Columns["OrderDate"];
                DataColumn DetailColumn = dsTables.Tables[TBLSELECTION_ORDERDATESUMMARY].Columns["OrderDate"];
                dsTables.Relations.Add(DetailColumn, MasterColumn);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.DataSummary.OrderDateSummary2", true);
            }
        }

        /// <summary>
        /// Moves a quantity and an amount between the sell and selection order-date summaries. The
        /// destination row is increased, or created if missing, and the source row is decreased if
        /// it exists. A source count that reaches zero is left in place for RemoveZeroSummary.
        /// </summary>
        private void UpdateOrderDateSummary(DateTime orderDate, Direction inOrOut, int pieces, decimal total)
        {
            try
            {
                // If no Summary available, nothing to calculate
                if (!SummaryExists())
                {
                    // When SummaryExists() is false, nothing is changed.
                    return;
                }

                string DestTableName;
                string SourceTableName;

                // Direction.Out adds to the selection side and takes from the sell side, and any
                // other direction reverses that. The selection summary is found by putting "Sel"
                // in front of the sell summary's table name, so the table names must follow that
                // pattern.
                if (inOrOut == Direction.Out)
                {
                    DestTableName = "Sel";
                    SourceTableName = "";
                }
                else
                {
                    DestTableName = "";
                    SourceTableName = "Sel";
                }

                // Define filter for summary table
                string strFilter = "OrderDate='" + orderDate.ToString("dd.MM.yyyy HH:mm:ss.fff") + "'";

                // for destination
                DataRow[] rows = dsTables.Tables[DestTableName + TBLSELL_ORDERDATESUMMARY].Select(strFilter);
                // The filter includes milliseconds, so only a summary row with exactly the same
                // order time matches. Any other value creates a separate summary row.
                DataRow r;
                
                // if summary does not exist for this date, insert new
                if (rows.Length == 0)
                {
                    // INSERT NEW ROW
                    r = dsTables.Tables[DestTableName + TBLSELL_ORDERDATESUMMARY].NewRow();
                    // A new summary row starts with exactly the moved quantity and amount.
                    // Example: moving 2 pieces worth 7.00 into an empty selection summary creates
                    // a row with cnt 2 and total 7.00.
                    r["OrderDate"] = orderDate;
                    r["cnt"] = pieces;
                    r["Total"] = total;
                    dsTables.Tables[DestTableName + TBLSELL_ORDERDATESUMMARY].Rows.Add(r);
                }
                else
                {
                    // UPDATE ROW
                    r = rows[0];
                    // An existing row is incremented. Example: a selection row at cnt 3 and total
                    // 10.50, receiving 2 pieces worth 7.00, becomes cnt 5 and total 17.50.
                    r["cnt"] = Convert.ToInt32(r["cnt"]) + pieces;
                    r["total"] = Convert.ToDecimal(r["total"]) + total;
                }

                rows = null;
                r = null;

                // for source
                rows = dsTables.Tables[SourceTableName + TBLSELL_ORDERDATESUMMARY].Select(strFilter);
                // A missing source row is skipped, so the move then only adds to the destination.
                if (rows.Length != 0)
                {
                    r = rows[0];
                    // Subtracting can bring cnt to zero or, if the summaries are out of step,
                    // below it. Only rows at exactly zero are removed later by RemoveZeroSummary.
                    r["cnt"] = Convert.ToInt32(r["cnt"]) - pieces;
                    r["total"] = Convert.ToDecimal(r["total"]) - total;
                }

                rows = null;
                r = null;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".UpdateOrderDateSummary", true);
            }
        }

        /// <summary>
        /// Same flow as UpdateOrderDateSummary, matching summary rows on both ID_BuffetMenue and
        /// MenueDesc to fit the two-column relation built in MenueDescSummary.
        /// </summary>
        private void UpdateMenueSummary(int idBuffetMenue, string menueDesc, Direction inOrOut, int pieces, decimal total)
        {
            try
            {
                // If no Summary available, nothing to calculate
                if (!SummaryExists())
                {
                    return;
                }

                string DestTableName;
                string SourceTableName;

                // Out adds to the selection side and takes from the sell side, and any other
                // direction reverses it.
                if (inOrOut == Direction.Out)
                {
                    DestTableName = "Sel";
                    SourceTableName = "";
                }
                else
                {
                    DestTableName = "";
                    SourceTableName = "Sel";
                }

                // Define filter for summary table
                string strFilter = "ID_BuffetMenue=" + idBuffetMenue.ToString() + " AND MenueDesc=" + Utils.SQLText(menueDesc);

                // for destination
                DataRow[] rows = dsTables.Tables[DestTableName + TBLSELL_MENUESUMMARY].Select(strFilter);
                // The description is passed through Utils.SQLText before it is joined into the
                // Select filter.
                DataRow r;

                // if summary does not exist, insert new
                if (rows.Length == 0)
                {
                    // INSERT NEW ROW
                    r = dsTables.Tables[DestTableName + TBLSELL_MENUESUMMARY].NewRow();
                    // Only the id, description, count and total are set, so BuffetCategorySorter
                    // stays at the column's default value on a row created here.
                    r["ID_BuffetMenue"] = idBuffetMenue;
                    r["MenueDesc"] = menueDesc;
                    r["cnt"] = pieces;
                    r["Total"] = total;
                    dsTables.Tables[DestTableName + TBLSELL_MENUESUMMARY].Rows.Add(r);
                }
                else
                {
                    // UPDATE ROW
                    r = rows[0];
                    r["cnt"] = Convert.ToInt32(r["cnt"]) + pieces;
                    r["total"] = Convert.ToDecimal(r["total"]) + total;
                }

                rows = null;
                r = null;

                // for source
                rows = dsTables.Tables[SourceTableName + TBLSELL_MENUESUMMARY].Select(strFilter);
                // Decrements the source menu row if one matches. A row that reaches zero stays
                // until RemoveZeroSummary runs.
                if (rows.Length != 0)
                {
                    r = rows[0];
                    r["cnt"] = Convert.ToInt32(r["cnt"]) - pieces;
                    r["total"] = Convert.ToDecimal(r["total"]) - total;
                }

                rows = null;
                r = null;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".UpdateMenueSummary", true);
            }
        }

        /// <summary>
        /// Same flow as UpdateOrderDateSummary, keyed on UserName, with the name passed through
        /// Utils.SQLText into the filter.
        /// </summary>
        private void UpdateUserSummary(string userName, Direction inOrOut, int pieces, decimal total)
        {
            try
            {
                // If no Summary available, nothing to calculate
                if (!SummaryExists())
                {
                    return;
                }

                string DestTableName;
                string SourceTableName;

                if (inOrOut == Direction.Out)
                {
                    DestTableName = "Sel";
                    SourceTableName = "";
                }
                else
                {
                    DestTableName = "";
                    SourceTableName = "Sel";
                }

                // Define filter for summary table
                string strFilter = "UserName=" + Utils.SQLText(userName);

                // for destination
                DataRow[] rows = dsTables.Tables[DestTableName + TBLSELL_USERSUMMARY].Select(strFilter);
                DataRow r;

                // if summary does not exist, insert new
                if (rows.Length == 0)
                {
                    // INSERT NEW ROW
                    r = dsTables.Tables[DestTableName + TBLSELL_USERSUMMARY].NewRow();
                    // A user with no summary row on the destination side gets one holding just the
                    // moved pieces and total.
                    r["UserName"] = userName;
                    r["cnt"] = pieces;
                    r["Total"] = total;
                    dsTables.Tables[DestTableName + TBLSELL_USERSUMMARY].Rows.Add(r);
                }
                else
                {
                    // UPDATE ROW
                    r = rows[0];
                    r["cnt"] = Convert.ToInt32(r["cnt"]) + pieces;
                    r["total"] = Convert.ToDecimal(r["total"]) + total;
                }

                rows = null;
                r = null;

                // for source
                rows = dsTables.Tables[SourceTableName + TBLSELL_USERSUMMARY].Select(strFilter);
                if (rows.Length != 0)
                {
                    r = rows[0];
                    r["cnt"] = Convert.ToInt32(r["cnt"]) - pieces;
                    r["total"] = Convert.ToDecimal(r["total"]) - total;
                }

                rows = null;
                r = null;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".UpdateUserSummary", true);
            }
        }

        /// <summary>
        /// Same flow as UpdateOrderDateSummary, keyed on the chair number, which goes into the
        /// filter as a plain number.
        /// </summary>
        private void UpdateChairSummary(int chairNumber, Direction inOrOut, int pieces, decimal total)
        {
            try
            {
                // If no Summary available, nothing to calculate
                if (!SummaryExists())
                {
                    return;
                }

                string DestTableName;
                string SourceTableName;

                if (inOrOut == Direction.Out)
                {
                    DestTableName = "Sel";
                    SourceTableName = "";
                }
                else
                {
                    DestTableName = "";
                    SourceTableName = "Sel";
                }

                // Define filter for summary table
                string strFilter = "ChairNumber=" + chairNumber.ToString();

                // for destination
                DataRow[] rows = dsTables.Tables[DestTableName + TBLSELL_CHAIRSUMMARY].Select(strFilter);
                DataRow r;

                // if summary does not exist, insert new
                if (rows.Length == 0)
                {
                    // INSERT NEW ROW
                    r = dsTables.Tables[DestTableName + TBLSELL_CHAIRSUMMARY].NewRow();
                    r["ChairNumber"] = chairNumber;
                    r["cnt"] = pieces;
                    r["Total"] = total;
                    dsTables.Tables[DestTableName + TBLSELL_CHAIRSUMMARY].Rows.Add(r);
                }
                else
                {
                    // UPDATE ROW
                    r = rows[0];
                    r["cnt"] = Convert.ToInt32(r["cnt"]) + pieces;
                    r["total"] = Convert.ToDecimal(r["total"]) + total;
                }

                rows = null;
                r = null;

                // for source
                rows = dsTables.Tables[SourceTableName + TBLSELL_CHAIRSUMMARY].Select(strFilter);
                if (rows.Length != 0)
                {
                    r = rows[0];
                    // Unlike the other update methods, rows and r are not cleared afterwards,
                    // since both go out of scope at the end of the method anyway.
                    r["cnt"] = Convert.ToInt32(r["cnt"]) - pieces;
                    r["total"] = Convert.ToDecimal(r["total"]) - total;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".UpdateChairSummary", true);
            }
        }

        /// <summary>
        /// Starts at index 2, so the two item tables are never touched and only the tables after
        /// them are filtered. Every one of those tables must have a cnt column for the Select to
        /// succeed.
        /// </summary>
        private void RemoveZeroSummary()
        {
            for (int i = 2; i < dsTables.Tables.Count; i++)
            {
                // Select returns a separate array, so deleting rows inside the loop does not
                // disturb the iteration.
                foreach (DataRow r in dsTables.Tables[i].Select("cnt=0"))
                {
                    // After AcceptChanges an existing row is only marked Deleted, while a row
                    // added since then is removed outright.
                    r.Delete();
                }
            }
        }

        #endregion

        #region "GridButtons"

        private void SetGridButtons()
        {
            Infragistics.Win.Appearance appBtn = new Infragistics.Win.Appearance();

            // FirstLevel is the grid band that holds item rows: band 0 in the Single view, and
            // band 1 in grouped views, where band 0 shows the summary rows.
            try
            {
                // set first level view
                int FirstLevel = CurrentView == ViewCategory.Single ? 0 : 1;

                // hide or show selection grid and set width of grid panels
                if (CurrentBook == BookCategory.GetAll)
                {
                    // With no book selected only the sell grid is shown, at full form width, and
                    // the selection panel is hidden.
                    pnlCurrent.Width = this.Width;
                    pnlSelection.Visible = false;
                }
                else
                {
                    // Otherwise the form is split between the two panels. Example: a width of 1001
                    // gives the sell panel 500 and the selection panel, starting at 500, 501.
                    pnlCurrent.Width = this.Width / 2;
                    pnlSelection.Left = pnlCurrent.Width;
                    pnlSelection.Top = pnlCurrent.Top;
                    pnlSelection.Width = this.Width - pnlSelection.Left;
                    pnlSelection.Visible = true;
                    ugtSelect.Width = pnlSelection.Width;
                }

                // remove piece buttons from summary tables
                if (FirstLevel == 1 && ugtSell.DisplayLayout.Bands[0].Columns.Exists(BTN_PIECES))
                {
                    // In grouped views band 0 holds summary rows, so the per-item buttons are
                    // removed from it in both grids before being added to band 1 below.
                    ugtSell.DisplayLayout.Bands[0].Columns.Remove(BTN_PIECES);
                }
                if (FirstLevel == 1 && ugtSell.DisplayLayout.Bands[0].Columns.Exists(BTN_ALLPIECES))
                {
                    ugtSell.DisplayLayout.Bands[0].Columns.Remove(BTN_ALLPIECES);
                }
                if (FirstLevel == 1 && ugtSelect.DisplayLayout.Bands[0].Columns.Exists(BTN_PIECES))
                {
                    ugtSelect.DisplayLayout.Bands[0].Columns.Remove(BTN_PIECES);
                }
                if (FirstLevel == 1 && ugtSelect.DisplayLayout.Bands[0].Columns.Exists(BTN_ALLPIECES))
                {
                    ugtSelect.DisplayLayout.Bands[0].Columns.Remove(BTN_ALLPIECES);
                }

                // if no books selected, clear button columns
                if (CurrentBook == BookCategory.GetAll)
                {                    
                    // Removes every column whose key starts with "btnMove" from each band up to
                    // FirstLevel in both grids.
                    for (int i = 0; i <= FirstLevel; i++)
                    {
                        for (int c = 0; c < ugtSell.DisplayLayout.Bands[i].Columns.Count; c++)
                        {
                            if (ugtSell.DisplayLayout.Bands[i].Columns[c].Key.StartsWith("btnMove"))
                            {
                                ugtSell.DisplayLayout.Bands[i].Columns.Remove(c);
                                // Removing column c shifts the next one into index c, so the index
                                // is stepped back to check that column too.
                                c--;
                            }
                        }

                        for (int c = 0; c < ugtSelect.DisplayLayout.Bands[i].Columns.Count; c++)
                        {
                            if (ugtSelect.DisplayLayout.Bands[i].Columns[c].Key.StartsWith("btnMove"))
                            {
                                ugtSelect.DisplayLayout.Bands[i].Columns.Remove(c);
                                c--;
                            }
                        }                        
                    }
                }
                else
                {                    
                    // create grid buttons
                    CreateGridButton(BTN_PIECES, ">", ugtSell.DisplayLayout.Bands[FirstLevel]);
                    // CreateGridButton skips keys that already exist, so calling SetGridButtons
                    // again does not duplicate the buttons.
                    CreateGridButton(BTN_ALLPIECES, ">>>", ugtSell.DisplayLayout.Bands[FirstLevel]);

                    // The selection grid adds the all-pieces button before the single-piece one,
                    // the reverse order of the sell grid.
                    CreateGridButton(BTN_ALLPIECES, "<<<", ugtSelect.DisplayLayout.Bands[FirstLevel]);
                    CreateGridButton(BTN_PIECES, "<", ugtSelect.DisplayLayout.Bands[FirstLevel]);

                    // remove summary grid buttons
                    RemoveSummaryGridButtons();

                    // create summary grid buttons
                    if (CurrentView == ViewCategory.OrderDate)
                    {
                        // Each grouped view gets one "move whole group" button on band 0 of both
                        // grids. The Single view gets none, because RemoveSummaryGridButtons has
                        // just removed all four kinds.
                        CreateGridButton(BTN_ALLORDERPIECES, ">>>", ugtSell.DisplayLayout.Bands[0]);
                        CreateGridButton(BTN_ALLORDERPIECES, "<<<", ugtSelect.DisplayLayout.Bands[0]);
                    }
                    else if (CurrentView == ViewCategory.MenueDesc)
                    {
                        CreateGridButton(BTN_ALLMENUEPIECES, ">>>", ugtSell.DisplayLayout.Bands[0]);
                        CreateGridButton(BTN_ALLMENUEPIECES, "<<<", ugtSelect.DisplayLayout.Bands[0]);
                    }
                    else if (CurrentView == ViewCategory.UserName)
                    {
                        CreateGridButton(BTN_ALLUSERPIECES, ">>>", ugtSell.DisplayLayout.Bands[0]);
                        CreateGridButton(BTN_ALLUSERPIECES, "<<<", ugtSelect.DisplayLayout.Bands[0]);
                    }
                    else if (CurrentView == ViewCategory.Chair)
                    {
                        CreateGridButton(BTN_ALLCHAIRPIECES, ">>>", ugtSell.DisplayLayout.Bands[0]);
                        CreateGridButton(BTN_ALLCHAIRPIECES, "<<<", ugtSelect.DisplayLayout.Bands[0]);
                    }
                }

                // set button width
                this.GridButtonWidth = 100;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTable SetGridButtons()", true);
            }
        }

        /// <summary>
        /// Adds an unbound button column with a fixed 75-pixel width and an empty header. The four
        /// arrow texts are shown as images, and any other text is shown as the column's null text.
        /// </summary>
        private void CreateGridButton(string buttonKey, string buttonText, Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand)
        {
            // An existing column is left unchanged, so a second call with the same key does not
            // update its text or image.
            if (!ultraGridBand.Columns.Exists(buttonKey))
            {
                Infragistics.Win.Appearance appBtn = new Infragistics.Win.Appearance();

                ultraGridBand.Columns.Add(buttonKey);
                ultraGridBand.Columns[buttonKey].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Button;
                ultraGridBand.Columns[buttonKey].ButtonDisplayStyle = Infragistics.Win.UltraWinGrid.ButtonDisplayStyle.Always;
                ultraGridBand.Columns[buttonKey].MinWidth = 75;
                ultraGridBand.Columns[buttonKey].MaxWidth = 75;
                ultraGridBand.Columns[buttonKey].Header.Caption = "";
                                
                // convert button text to image
                if (buttonText == ">")
                {
                    appBtn.Image = Privitix.Languages.Resources.imgForward;
                }
                else if (buttonText == ">>>")
                {
                    appBtn.Image = Privitix.Languages.Resources.imgDoubleForward;
                }
                else if (buttonText == "<")
                {
                    appBtn.Image = Privitix.Languages.Resources.imgBackward;
                }
                else if (buttonText == "<<<")
                {
                    appBtn.Image = Privitix.Languages.Resources.imgDoubleBackward;
                }
                else
                {
                    // The new unbound column's cells hold no value, so NullText is what appears on
                    // the button face.
                    ultraGridBand.Columns[buttonKey].NullText = buttonText;
                }
                    
                appBtn.ImageHAlign = Infragistics.Win.HAlign.Center;
                appBtn.ImageVAlign = Infragistics.Win.VAlign.Middle;
                appBtn.ForeColor = GlobalVars.Setting.GridForeColor;
                appBtn.BackColor = GlobalVars.Setting.ButtonBackColor;
                // Colours come from GlobalVars.Setting when the column is created, so a later
                // setting change does not reach existing button columns.
                ultraGridBand.Columns[buttonKey].CellButtonAppearance = appBtn;
            }
        }

        /// <summary>
        /// Only band 0 of each grid is checked, and the group button that belongs to the current
        /// view is kept. In the Single view, all four kinds are removed.
        /// </summary>
        private void RemoveSummaryGridButtons()
        {
            // remove summary buttons if view is not set to summary
            if (CurrentView != ViewCategory.MenueDesc)
            {
                if (ugtSell.DisplayLayout.Bands[0].Columns.Exists(BTN_ALLMENUEPIECES))
                {
                    ugtSell.DisplayLayout.Bands[0].Columns.Remove(BTN_ALLMENUEPIECES);
                }
                if (ugtSelect.DisplayLayout.Bands[0].Columns.Exists(BTN_ALLMENUEPIECES))
                {
                    ugtSelect.DisplayLayout.Bands[0].Columns.Remove(BTN_ALLMENUEPIECES);
                }
            }
            if (CurrentView != ViewCategory.OrderDate)
            {
                if (ugtSell.DisplayLayout.Bands[0].Columns.Exists(BTN_ALLORDERPIECES))
                {
                    ugtSell.DisplayLayout.Bands[0].Columns.Remove(BTN_ALLORDERPIECES);
                }
                if (ugtSelect.DisplayLayout.Bands[0].Columns.Exists(BTN_ALLORDERPIECES))
                {
                    ugtSelect.DisplayLayout.Bands[0].Columns.Remove(BTN_ALLORDERPIECES);
                }
            }
            if (CurrentView != ViewCategory.UserName)
            {
                if (ugtSell.DisplayLayout.Bands[0].Columns.Exists(BTN_ALLUSERPIECES))
                {
                    ugtSell.DisplayLayout.Bands[0].Columns.Remove(BTN_ALLUSERPIECES);
                }
                if (ugtSelect.DisplayLayout.Bands[0].Columns.Exists(BTN_ALLUSERPIECES))
                {
                    ugtSelect.DisplayLayout.Bands[0].Columns.Remove(BTN_ALLUSERPIECES);
                }
            }
            if (CurrentView != ViewCategory.Chair)
            {
                if (ugtSell.DisplayLayout.Bands[0].Columns.Exists(BTN_ALLCHAIRPIECES))
                {
                    ugtSell.DisplayLayout.Bands[0].Columns.Remove(BTN_ALLCHAIRPIECES);
                }
                if (ugtSelect.DisplayLayout.Bands[0].Columns.Exists(BTN_ALLCHAIRPIECES))
                {
                    ugtSelect.DisplayLayout.Bands[0].Columns.Remove(BTN_ALLCHAIRPIECES);
                }
            }            
        }
        #endregion		
    }
}
