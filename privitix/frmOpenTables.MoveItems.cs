/*
 * Moves pieces of order lines between two in-memory tables of dsTables: the current bill
 * (TMPSELL_TABLENAME) and the selection (TMPSELECTION_TABLENAME). It also builds the form's action
 * button bar. The two grid cell-button handlers read the clicked column key and derive a piece
 * count, a row ID and a filter. MoveProductByButtonClick then moves the single row, every row
 * matching the filter, or both, by calling MoveMenue. MoveMenue merges pieces into a destination
 * row with the same ID_OpenTable, updates the four summaries, shrinks or deletes the source row
 * and then moves that row's side dishes through MoveSideDishes. GetAll moves rows one at a time,
 * and CreateButtons fills a button DataTable from panel visibility, settings and permission bits
 * before handing it to ucButtons.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Infragistics.Win.UltraWinGrid;
using privitix.classes;

namespace privitix
{
    /// <summary>
    /// Dialog zum Öffnen von Tischrechnungsvorgängen
    /// </summary>
    public partial class frmOpenTables : System.Windows.Forms.Form
    {
        /// <summary>
        /// Erstellt den Filter-Ausdruck für den geklickten Button
        /// </summary>
        /// <param name="buttonKey">Taste des geklickten Buttons</param>
        /// <param name="clickedCells">Zellen der geklickten Row</param>
        /// <returns>Filter-Ausdruck</returns>
        private string FilterByButtonClick(string buttonKey, Infragistics.Win.UltraWinGrid.CellsCollection clickedCells)
        {
            // Maps each group button to a DataTable.Select expression over the source table.
            // String values have single quotes doubled, so a menu text O'Neil becomes 'O''Neil' in
            // the expression. Every filter excludes rows with IsSideDishFrom set, because side
            // dishes move together with their main item in MoveMenue.
            switch (buttonKey)
            {
                case BTN_ALLORDERPIECES:
                    // The order time is written with milliseconds, so the filter matches only
                    // pieces booked at exactly the same timestamp as the clicked row.
                    return "OrderDate='" + Convert.ToDateTime(clickedCells["OrderDate"].Value).ToString("dd.MM.yyyy HH:mm:ss.fff") + "'  AND IsSideDishFrom IS NULL";
                case BTN_ALLMENUEPIECES:
                    return "MenueDesc='" + clickedCells["MenueDesc"].Value.ToString().Replace("'", "''") + "' AND IsSideDishFrom IS NULL";
                case BTN_ALLUSERPIECES:
                    return "UserName='" + clickedCells["UserName"].Value.ToString().Replace("'", "''") + "' AND IsSideDishFrom IS NULL";
                case BTN_ALLCHAIRPIECES:
                    // ChairNumber is numeric, so it is inserted without quotes.
                    return "ChairNumber=" + clickedCells["ChairNumber"].Value.ToString() + "  AND IsSideDishFrom IS NULL";
                default:
                    // Any key not listed above yields an empty filter, and
                    // MoveProductByButtonClick then skips its group-move pass.
                    return "";
            }

        }

        /// <summary>
        /// Behandlung des Buttons "alle Artikel"
        /// </summary>
        /// <param name="buttonKey">Taste des geklickten Buttons</param>
        /// <param name="iDOpenTable">Datensatzschlüssel des Artikel - OffenerTisch</param>
        /// <param name="pieces">Anzahl</param>
        /// <param name="filter">Filterausdruck</param>
        /// <param name="direction">Richtung In oder Out</param>
        private void MoveProductByButtonClick(string buttonKey,
                                                        int iDOpenTable,
                                                        int pieces,
                                                        string filter,
                                                        Direction direction)
        {
            // Direction.Out reads from the bill table and In reads from the selection, matching
            // the source choice in MoveMenue.
            string sourceTableName; // Quelltabelle

            if (direction == Direction.Out)
                sourceTableName = TMPSELL_TABLENAME;
            else
                sourceTableName = TMPSELECTION_TABLENAME;

            try
            {
                DataRow[] results = null;

                // The row-level buttons move the clicked row by its ID first. A failed move throws
                // into the catch below, so the filter pass is not reached.
                if (buttonKey == BTN_PIECES || buttonKey == BTN_ALLPIECES)
                {
                    if (!MoveMenue(iDOpenTable, pieces, direction))
                        throw new Exception("error on MoveProductByButtonClick (" + buttonKey + ")");
                }
                // Select returns a fixed array of matching rows before any of them is moved. The
                // loop therefore works on that snapshot while MoveMenue deletes or changes source
                // rows.
                if (filter.Length > 0)
                {

                    results = dsTables.Tables[sourceTableName].Select(filter);
                    progressMove.Value = 0;
                    // The progress maximum is the number of main rows matched. Side dishes moved
                    // inside MoveMenue do not advance the bar.
                    progressMove.Maximum = results.Length;
                    int i = 0;

                    pnlProgress.Visible = true;
                    pnlProgress.BringToFront();
                    // Repaints now so the progress panel is visible before the synchronous loop
                    // keeps the UI thread busy.
                    this.Refresh();

                    if (results != null)
                    {
                        foreach (DataRow dr in results)
                        {

                            // Each matched row is moved with its whole cnt. For example, a user
                            // filter that matches three rows with cnt 2, 1 and 4 moves all seven
                            // pieces in three MoveMenue calls.
                            if (!MoveMenue(Convert.ToInt32(dr["ID_OpenTable"]), Convert.ToInt32(dr["cnt"]), direction))
                                throw new Exception("error on MoveProductByButtonClick (" + buttonKey + ") (" + filter + ")");
                            i++;
                            progressMove.Value = i;
                        }
                    }
                    this.Refresh();
                }
            }
            catch (Exception exc)
            {
                // A failure stops the remaining moves. Rows already moved stay in the destination
                // table.
                Log.LogError(exc, "frmOpenTables.MoveProductByButtonClick", true);
            }
            finally
            {
                // Runs on success and on failure, so the progress panel is hidden and both grid
                // panels are shown again.
                pnlProgress.Visible = false;
                pnlCurrent.Visible = true;
                pnlSelection.Visible = true;
            }

        }
        /// <summary>
        /// Behandlung des Buttons "alle Artikel"
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void ugtSell_ClickCellButton(object sender, Infragistics.Win.UltraWinGrid.CellEventArgs e)
        {
            try
            {
                // The column key of the clicked cell identifies which button was pressed.
                string buttonKey = ((Infragistics.Shared.KeyedSubObjectBase)e.Cell.Column).Key;

                string Filter = FilterByButtonClick(buttonKey, e.Cell.Row.Cells);
                int ID_OpenTable = 0;
                int Pieces = 1;
                // The row's cnt is the upper limit for any piece count taken from this row.
                int maxPieces = Convert.ToInt32(e.Cell.Row.Cells["cnt"].Value);

                // Only the row-level buttons need the row ID. Group buttons leave it at 0 and rely
                // on the filter instead.
                if (buttonKey == BTN_ALLPIECES | buttonKey == BTN_PIECES)
                    ID_OpenTable = Convert.ToInt32(e.Cell.Row.Cells["ID_OpenTable"].Value);

                if (buttonKey == BTN_PIECES)
                {
                    // An empty PcsSelected cell keeps the default of one piece.
                    if (!Convert.IsDBNull(e.Cell.Row.Cells["PcsSelected"].Value))
                        Pieces = Convert.ToInt32(e.Cell.Row.Cells["PcsSelected"].Value);
                }

                // Clamps the count to the row's cnt. For example, with cnt 3, PcsSelected 5
                // becomes 3, and the all-pieces button always takes all 3.
                if (Pieces > maxPieces || buttonKey == BTN_ALLPIECES)
                    Pieces = maxPieces;

                // Out moves from the bill grid into the selection grid.
                MoveProductByButtonClick(buttonKey, ID_OpenTable, Pieces, Filter, Direction.Out);
            }
            catch (Exception exc)
            {
                Log.LogError(exc, "Opentables.ugtSell_ClickCellButton", true);
            }

        }

        /// <summary>
        /// Behandlung des Buttons "alle Artikel"
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void ugtSelect_ClickCellButton(object sender, Infragistics.Win.UltraWinGrid.CellEventArgs e)
        {
            try
            {
                // Same steps as ugtSell_ClickCellButton, applied to the selection grid.
                string buttonKey = ((Infragistics.Shared.KeyedSubObjectBase)e.Cell.Column).Key; // wichtiger Button

                string Filter = FilterByButtonClick(buttonKey, e.Cell.Row.Cells);

                int ID_OpenTable = 0;
                int Pieces = 1;
                int maxPieces = Convert.ToInt32(e.Cell.Row.Cells["cnt"].Value);

                if (buttonKey == BTN_ALLPIECES || buttonKey == BTN_PIECES)
                    ID_OpenTable = Convert.ToInt32(e.Cell.Row.Cells["ID_OpenTable"].Value);

                // Combines the button check and the DBNull check in one condition. An empty
                // PcsSelected cell again leaves Pieces at 1.
                if (buttonKey == BTN_PIECES && !Convert.IsDBNull(e.Cell.Row.Cells["PcsSelected"].Value))
                    Pieces = Convert.ToInt32(e.Cell.Row.Cells["PcsSelected"].Value);

                if (Pieces > maxPieces || buttonKey == BTN_ALLPIECES)
                    Pieces = maxPieces;

                // In returns rows from the selection to the bill table.
                MoveProductByButtonClick(buttonKey, ID_OpenTable, Pieces, Filter, Direction.In);
            }
            catch (Exception exc)
            {
                Log.LogError(exc, "Opentables.ugtSelelct_ClickCellButton", true);
            }

        }


        /// <summary>
        /// Verschiebt die angeklickte "Zeile" in die andere Tabelle
        /// </summary>
        /// <param name="ID_OpenTable">zu verschiebende ID des Artikels</param>
        /// <param name="pieces">Anzahl</param>
        /// <param name="InOrOut">In oder Out</param>
        /// <param name="ReCalculate">ob neu gerechnet wird. bei grossen Movements wird immer am Schluss gerechnet</param>
        private bool MoveMenue(int ID_OpenTable, int pieces, Direction InOrOut, bool ReCalculate = true)
        {
            // Any exception inside, including a missing source row, is caught and turned into a
            // false return, which callers convert into their own exception.
            try
            {
                string sourceTableName; // Quelltabelle
                string destinationTableName; // Zieltabelle

                if (InOrOut == Direction.Out)
                {
                    sourceTableName = TMPSELL_TABLENAME;
                    destinationTableName = TMPSELECTION_TABLENAME;
                }
                else
                {
                    sourceTableName = TMPSELECTION_TABLENAME;
                    destinationTableName = TMPSELL_TABLENAME;
                }

                DataRow[] foundRows;

                // Suche den Artikel in der Zieltabelle
                foundRows = dsTables.Tables[destinationTableName].Select("ID_OpenTable=" + ID_OpenTable.ToString());

                // Indexing [0] requires the ID to exist in the source table. If it does not, an
                // IndexOutOfRangeException reaches the catch and the method returns false.
                DataRow sourceRow = dsTables.Tables[sourceTableName].Select("ID_OpenTable=" + ID_OpenTable.ToString())[0];
                // Quelldatensatz
                string sourceRow_SaleCounter = sourceRow["SaleCounter"].ToString(); // wenn Nebengericht existiert, muss dieses verschoben werden

                decimal unitPrice = Convert.ToDecimal(sourceRow["GrossPrice"]);
                // This is the value of the moved pieces only, used for the summaries. For example,
                // 2 pieces at 4.50 give 9.00.
                decimal sourceRow_Total = unitPrice * (decimal)pieces;
                int sourceRow_cnt = Convert.ToInt32(sourceRow["cnt"]);

                // Decides below whether the source row is deleted or only reduced.
                bool fullPieces = pieces == sourceRow_cnt; // wenn voller Rows verschieben

                DateTime OrderDate = Convert.ToDateTime(sourceRow["OrderDate"]);
                int ID_BuffetMenue = Convert.ToInt32(sourceRow["ID_BuffetMenue"]);
                string MenueDesc = sourceRow["MenueDesc"].ToString();
                string UserName = sourceRow["UserName"].ToString();
                int ChairNumber = Convert.ToInt32(sourceRow["ChairNumber"]);
                // A row with IsSideDishFrom set is itself a side dish. It does not start a further
                // side-dish move, which keeps the recursion one level deep.
                bool sideDish = !Convert.IsDBNull(sourceRow["IsSideDishFrom"]); // ein Nebengericht, nicht extra bewegen

                // Summaries aktualisieren
                if (ReCalculate)
                {
                    // The four summaries are adjusted by the moved pieces and their value before
                    // the rows change.
                    UpdateOrderDateSummary(OrderDate, InOrOut, pieces, sourceRow_Total);
                    UpdateMenueSummary(ID_BuffetMenue, MenueDesc, InOrOut, pieces, sourceRow_Total);
                    UpdateUserSummary(UserName, InOrOut, pieces, sourceRow_Total);
                    UpdateChairSummary(ChairNumber, InOrOut, pieces, sourceRow_Total);
                }



                // wenn Zeile nicht gefunden wurde
                //     kopiere Zeile in die Zieltabelle
                //     count aktualisieren
                if (foundRows.Length == 0)
                {
                    // ImportRow copies the source row with its current cnt. The copy is then found
                    // again by ID so its cnt can be set to the moved pieces, and AcceptChanges
                    // commits it. For example, moving 2 of 5 creates a destination row with cnt 2.
                    dsTables.Tables[destinationTableName].ImportRow(sourceRow);
                    foundRows = dsTables.Tables[destinationTableName].Select("ID_OpenTable=" + ID_OpenTable.ToString());
                    foundRows[0]["cnt"] = pieces;
                    dsTables.Tables[destinationTableName].AcceptChanges();
                    // After a new row arrives, both grids are expanded again, except in the
                    // MenueDesc view.
                    if (CurrentView != ViewCategory.MenueDesc)
                    {
                        this.ugtSell.Rows.ExpandAll(false);
                        this.ugtSelect.Rows.ExpandAll(false);
                    }
                }
                else
                    // wenn Zeile gefunden wurde, Menge hinzufügen
                    foundRows[0]["cnt"] = Convert.ToInt32(foundRows[0]["cnt"]) + pieces;

                // summieren
                foundRows[0]["total"] = Math.Round((decimal)Convert.ToInt32(foundRows[0]["cnt"]) * unitPrice, 2);

                // Quelldatensatz reduzieren
                if (fullPieces)
                    sourceRow.Delete(); // Zeile löschen
                else
                {
                    sourceRow["cnt"] = sourceRow_cnt - pieces;
                    sourceRow["total"] = Math.Round((decimal)(sourceRow_cnt - pieces) * unitPrice, 2);
                }
                // AcceptChanges after removing zero summaries commits the deletion, so a deleted
                // source row leaves the table. GetAll depends on this.
                RemoveZeroSummary(); // Summenzeile entfernen, falls diese 0 ist
                dsTables.AcceptChanges();

                // wenn dieser Artikel Nebengerichte hat -> verschieben
                if (!sideDish)
                    MoveSideDishes(sourceTableName, sourceRow_SaleCounter, pieces, InOrOut, ReCalculate);

                if (ReCalculate)
                {
                    // Both grids are re-sorted so moved or merged rows take their sorted place.
                    this.ugtSelect.DisplayLayout.Bands[0].SortedColumns.RefreshSort(true);
                    this.ugtSell.DisplayLayout.Bands[0].SortedColumns.RefreshSort(true);
                }

                // Without recalculation the final totals check is skipped and the move counts as
                // successful.
                if (!ReCalculate)
                    return true;

                // The method's result on the normal path is whatever CheckTotalsAndPieces reports
                // after the move.
                return CheckTotalsAndPieces();
            }

            catch (Exception exc)
            {
                // Logs the error and reports failure to the caller.
                Log.LogError(exc, "frmOpenTables.MoveMenue", true);
                return false;
            }
        }


        /// <summary>
        /// Verschiebt die Nebengerichte wenn vorhanden
        /// </summary>
        /// <param name="sourceTableName">Quelltabelle</param>
        /// <param name="sourceSaleCounter">SaleCounter des Hauptartikels</param>
        /// <param name="pieces">Anzahl</param>
        /// <param name="inOrOut">Richtung In oder Out</param>
        /// <param name="ReCalcuate">neu berechnen</param>
        private void MoveSideDishes(string sourceTableName, string sourceSaleCounter, int pieces, Direction inOrOut, bool ReCalcuate)
        {
            try
            {
                // Side-dish rows carry their main row's SaleCounter in IsSideDishFrom, inserted
                // here unquoted. Each match is moved by the main item's piece count, so moving 2
                // of a main item also moves 2 of each attached side dish.
                foreach (DataRow sourceRow in dsTables.Tables[sourceTableName].Select("IsSideDishFrom=" + sourceSaleCounter))
                {
                    if (!MoveMenue(Convert.ToInt32(sourceRow["ID_OpenTable"]), pieces, inOrOut, ReCalcuate))
                        throw new Exception("error on MoveSideDishes (IsSideDishFrom=" + sourceSaleCounter + ")");
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and not rethrown, so MoveMenue continues and returns its own
                // result for the main row.
                Log.LogError(exc, this.Name + ".MoveSideDishes", true);
            }
        }

        /// <summary>
        /// Verschiebt alle Zeilen in die andere Tabelle
        /// </summary>
        /// <param name="InOrOut">von 'Gewaehlte Tabelle' nach 'Tischrechnung' oder umgekehrt</param>
        private void GetAll(Direction InOrOut)
        {
            try
            {
                pnlProgress.Visible = true;
                pnlProgress.BringToFront();
                this.Refresh();

                progressMove.Value = 0;
                // The maximum is the bill table's row count at the start.
                progressMove.Maximum = dsTables.Tables[TMPSELL_TABLENAME].Rows.Count;

                // Each pass takes the first row of the bill table and moves its full cnt. A full
                // move deletes that row, so the next pass sees the following row.
                while (dsTables.Tables[TMPSELL_TABLENAME].Rows.Count > 0) // Zeilen aus der Quelltabelle abarbeiten
                {
                    DataRow sourceRow = dsTables.Tables[TMPSELL_TABLENAME].Rows[0]; // die erste row, bis sie verschoben wird
                    if (!MoveMenue(Convert.ToInt32(sourceRow["ID_OpenTable"]), Convert.ToInt32(sourceRow["cnt"]), InOrOut, true))
                        throw new Exception("error on GetAll ()");
                    // Progress is computed from the rows remaining rather than incremented. Moving
                    // a main item also removes its side-dish rows, so one pass can clear several
                    // rows.
                    progressMove.Value = progressMove.Maximum - dsTables.Tables[TMPSELL_TABLENAME].Rows.Count;
                    progressMove.Refresh();
                }
            }
            catch (Exception exc)
            {
                Log.LogError(exc, this.Name + ".GetAll", true);
            }
            finally
            {
                pnlProgress.Visible = false;
            }
        }

        /// <summary>
        /// Erstellen der Buttons im Panel
        /// </summary>
        private void CreateButtons()
        {
            try
            {
                // Passes the customer number when a customer is current and the table number
                // otherwise, with a flag telling which one is meant. The result gates every table
                // action button below.
                bool canDoActions = GlobalVars.Billing.TableActionPermitted((CurrentCustomer > 0 ? CurrentCustomer : CurrentTableNr), (CurrentCustomer > 0));

                // Provides an empty table with the button columns that each block below fills.
                DataTable dtButtons = GlobalVars.DataBase.EmptyButtons();

                DataRow dr;
                // Each added button takes the next slot. The final value becomes the column count
                // of the button bar.
                int position = 0;
                string pText;

                // The view buttons (list, time, item, user, chair) are added only while the
                // current bill panel is shown.
                if (pnlCurrent.Visible) // aktuelle Tischrechnung
                {
                    // Übersichten
                    pText = "Liste";
                    dr = dtButtons.NewRow();
                    dr["ID"] = 11;
                    dr["Description"] = pText;
                    dr["Tag"] = pText;
                    dr["Position"] = position;
                    dr["ImagePath"] = "OT_" + pText;
                    dr["BackColor"] = GlobalVars.ControlSetting.ViewColor;
                    dr["LeaveColor"] = GlobalVars.ControlSetting.ViewColor;
                    dr["Columns"] = 1;
                    dr["Rows"] = 1;
                    dtButtons.Rows.Add(dr);
                    position++;

                    pText = "Zeit";
                    dr = dtButtons.NewRow();
                    dr["ID"] = 12;
                    dr["Description"] = pText;
                    dr["Tag"] = pText;
                    dr["Position"] = position;
                    dr["ImagePath"] = "OT_" + pText;
                    dr["BackColor"] = GlobalVars.ControlSetting.ViewColor;
                    dr["LeaveColor"] = GlobalVars.ControlSetting.ViewColor;
                    dr["Columns"] = 1;
                    dr["Rows"] = 1;
                    dtButtons.Rows.Add(dr);
                    position++;

                    pText = "Artikel";
                    dr = dtButtons.NewRow();
                    dr["ID"] = 13;
                    dr["Description"] = pText;
                    dr["Tag"] = pText;
                    dr["Position"] = position;
                    dr["ImagePath"] = "OT_" + pText;
                    dr["BackColor"] = GlobalVars.ControlSetting.ViewColor;
                    dr["LeaveColor"] = GlobalVars.ControlSetting.ViewColor;
                    dr["Columns"] = 1;
                    dr["Rows"] = 1;
                    dtButtons.Rows.Add(dr);
                    position++;

                    pText = "User";
                    dr = dtButtons.NewRow();
                    dr["ID"] = 14;
                    dr["Description"] = pText;
                    dr["Tag"] = pText;
                    dr["Position"] = position;
                    dr["ImagePath"] = "OT_" + pText;
                    dr["BackColor"] = GlobalVars.ControlSetting.ViewColor;
                    dr["LeaveColor"] = GlobalVars.ControlSetting.ViewColor;
                    dr["Columns"] = 1;
                    dr["Rows"] = 1;
                    dtButtons.Rows.Add(dr);
                    position++;

                    // The chair view needs the ShowChairs setting and is hidden when a customer
                    // account is selected.
                    if (GlobalVars.Setting.ShowChairs && !CustomerSelected)
                    {
                        pText = "Sessel";
                        dr = dtButtons.NewRow();
                        dr["ID"] = 15;
                        dr["Description"] = pText;
                        dr["Tag"] = pText;
                        dr["Position"] = position;
                        dr["ImagePath"] = "OT_" + pText;
                        dr["BackColor"] = GlobalVars.ControlSetting.ViewColor;
                        dr["LeaveColor"] = GlobalVars.ControlSetting.ViewColor;
                        dr["Columns"] = 1;
                        dr["Rows"] = 1;
                        dtButtons.Rows.Add(dr);
                        position++;
                    }

                }
                // offene Tische
                pText = "offene\nTische";
                // The open-tables button is added in every case.
                dr = dtButtons.NewRow();
                dr["ID"] = 6;
                dr["Description"] = pText;
                dr["Tag"] = pText;
                dr["Position"] = position;
                // The line break is stripped for the image name, so "offene\nTische" becomes
                // "OT_offeneTische".
                dr["ImagePath"] = "OT_" + pText.Replace("\n", "");
                dr["BackColor"] = GlobalVars.ControlSetting.OpenTableColor;
                dr["LeaveColor"] = GlobalVars.ControlSetting.OpenTableColor;
                dr["Columns"] = 1;
                dr["Rows"] = 1;
                dtButtons.Rows.Add(dr);
                position++;

                if (pnlCurrent.Visible) // aktuelle Tischrechnung
                {
                    if ((GlobalVars.Setting.UserAuthorization & 0x400000) > 0) // Permission - Precalculation-Printing
                    {
                        pText = "Zwischensumme\ndrucken";
                        dr = dtButtons.NewRow();
                        dr["ID"] = 1;
                        dr["Description"] = pText;
                        dr["Tag"] = pText;
                        dr["Position"] = position;
                        dr["ImagePath"] = "OT_" + pText.Replace("\n", "");
                        dr["BackColor"] = GlobalVars.ControlSetting.PrintColor;
                        dr["LeaveColor"] = GlobalVars.ControlSetting.PrintColor;
                        dr["Columns"] = 1;
                        dr["Rows"] = 1;
                        dtButtons.Rows.Add(dr);
                        position++;
                    }


                    // Transfer also requires canDoActions and an opener check. The table must have
                    // no opener, be opened by the current database user, or the user must hold the
                    // supervisor bit.
                    if ((GlobalVars.Setting.UserAuthorization & 0x800000) > 0 & canDoActions) // Permission - Transfer
                    {
                        if (TableOpener == string.Empty || TableOpener == GlobalVars.Setting.DatabaseUser || (GlobalVars.Setting.UserAuthorization & 0x000040) > 0)  // PERM_SUPERVISOR
                        {
                            pText = "umbuchen";
                            dr = dtButtons.NewRow();
                            dr["ID"] = 3;
                            dr["Description"] = pText;
                            dr["Tag"] = pText;
                            dr["Position"] = position;
                            dr["ImagePath"] = "OT_" + pText;
                            dr["BackColor"] = GlobalVars.ControlSetting.TableActionColor;
                            dr["LeaveColor"] = GlobalVars.ControlSetting.TableActionColor;
                            dr["Columns"] = 1;
                            dr["Rows"] = 1;
                            dtButtons.Rows.Add(dr);

                        }
                    }
                    // The slot is consumed even when the transfer button is skipped, so an empty
                    // column remains in its place.
                    position++;

                    if (GlobalVars.Setting.ShowButtonCustomers && canDoActions)
                    {
                        if (TableOpener == string.Empty || TableOpener == GlobalVars.Setting.DatabaseUser || (GlobalVars.Setting.UserAuthorization & 0x000040) > 0)  // PERM_SUPERVISOR
                        {
                            // Tisch<->Kunde -> Konto-Nr: 32
                            pText = CustomerSelected ? "Kunde-Tisch" : "Tisch-Kunde";
                            dr = dtButtons.NewRow();
                            dr["ID"] = 32;
                            dr["Description"] = pText;
                            dr["Tag"] = pText;
                            dr["Position"] = position;
                            dr["ImagePath"] = "OT_" + pText;
                            dr["BackColor"] = GlobalVars.ControlSetting.TableActionColor;
                            dr["LeaveColor"] = GlobalVars.ControlSetting.TableActionColor;
                            dr["Columns"] = 1;
                            dr["Rows"] = 1;
                            dtButtons.Rows.Add(dr);
                            position++;

                        }
                    }
                    if (canDoActions)
                    {
                        // Split uses the same opener check but accepts bit 0x000080 in place of
                        // the supervisor bit.
                        if (TableOpener == string.Empty || TableOpener == GlobalVars.Setting.DatabaseUser || (GlobalVars.Setting.UserAuthorization & 0x000080) > 0)
                        {
                            pText = "splitten";
                            dr = dtButtons.NewRow();
                            dr["ID"] = 4;
                            dr["Description"] = pText;
                            dr["Tag"] = pText;
                            dr["Position"] = position;
                            dr["ImagePath"] = "OT_" + pText;
                            dr["BackColor"] = GlobalVars.ControlSetting.TableActionColor;
                            dr["LeaveColor"] = GlobalVars.ControlSetting.TableActionColor;
                            dr["Columns"] = 1;
                            dr["Rows"] = 1;
                            dtButtons.Rows.Add(dr);
                        }
                    }
                    // As with transfer, the split slot stays reserved when its button is not
                    // added.
                    position++;

                 
                    if (canDoActions)
                    {
                        if (TableOpener == string.Empty || TableOpener == GlobalVars.Setting.DatabaseUser || (GlobalVars.Setting.UserAuthorization & 0x000040) > 0)  // PERM_SUPERVISOR
                        {
                            // This one permission check adds cancel, rebate, the optional
                            // rebate-code button and the invitation button together.
                            if ((GlobalVars.Setting.UserAuthorization & 0x000010) > 0) // Permission - Cancellation
                            {

                                pText = "stornieren";
                                dr = dtButtons.NewRow();
                                dr["ID"] = 5;
                                dr["Description"] = pText;
                                dr["Tag"] = pText;
                                dr["Position"] = position;
                                dr["ImagePath"] = "OT_" + pText;
                                dr["BackColor"] = GlobalVars.ControlSetting.TableActionColor;
                                dr["LeaveColor"] = GlobalVars.ControlSetting.TableActionColor;
                                dr["Columns"] = 1;
                                dr["Rows"] = 1;
                                dtButtons.Rows.Add(dr);
                                position++;

                                pText = ("Rabatt");
                                dr = dtButtons.NewRow();
                                dr["ID"] = 34;
                                dr["Description"] = pText;
                                dr["Tag"] = pText;
                                dr["Position"] = position;
                                dr["ImagePath"] = "OT_" + pText;
                                dr["BackColor"] = GlobalVars.ControlSetting.TableActionColor;
                                dr["LeaveColor"] = GlobalVars.ControlSetting.TableActionColor;
                                dr["Columns"] = 1;
                                dr["Rows"] = 1;
                                dtButtons.Rows.Add(dr);
                                position++;
                                if (GlobalVars.Setting.RebateByCode)
                                {
                                    pText = ("Rabatt- Code");
                                    dr = dtButtons.NewRow();
                                    dr["ID"] = 37;
                                    dr["Description"] = pText;
                                    dr["Tag"] = pText;
                                    dr["Position"] = position;
                                    dr["ImagePath"] = "OT_" + pText;
                                    dr["BackColor"] = GlobalVars.ControlSetting.TableActionColor;
                                    dr["LeaveColor"] = GlobalVars.ControlSetting.TableActionColor;
                                    dr["Columns"] = 1;
                                    dr["Rows"] = 1;
                                    dtButtons.Rows.Add(dr);
                                    position++;
                                }

                                // The invitation label comes from language resources, so its image
                                // name "OT_" plus label also changes with the language.
                                pText = Privitix.Languages.Resources.tInvitation;
                                dr = dtButtons.NewRow();
                                dr["ID"] = 36;
                                dr["Description"] = pText;
                                dr["Tag"] = pText;
                                dr["Position"] = position;
                                dr["ImagePath"] = "OT_" + pText;
                                dr["BackColor"] = GlobalVars.ControlSetting.TableActionColor;
                                dr["LeaveColor"] = GlobalVars.ControlSetting.TableActionColor;
                                dr["Columns"] = 1;
                                dr["Rows"] = 1;
                                dtButtons.Rows.Add(dr);
                                position++;
                            }
                        }
                    }

                    // Linking a customer is offered only on a table bill, not when a customer is
                    // selected.
                    if (GlobalVars.Setting.AllowTableCustomerSharing & canDoActions & !CustomerSelected) { // tableCustomerLink enabled and in table 
                        pText = "Kunde verknüpfen";
                        dr = dtButtons.NewRow();
                        dr["ID"] = 35;
                        dr["Description"] = pText;
                        dr["Tag"] = pText;
                        dr["Position"] = position;
                        dr["ImagePath"] = "OT_" + pText;
                        dr["BackColor"] = GlobalVars.ControlSetting.TableActionColor;
                        dr["LeaveColor"] = GlobalVars.ControlSetting.TableActionColor;
                        dr["Columns"] = 1;
                        dr["Rows"] = 1;
                        dtButtons.Rows.Add(dr);
                        position++;
                    }

                }
                // abbrechen
                pText = "abbrechen";
                // The cancel button is always added, after the open-tables button and any action
                // buttons.
                dr = dtButtons.NewRow();
                dr["ID"] = 0;
                dr["Description"] = pText;
                dr["Tag"] = pText;
                dr["Position"] = position;
                dr["ImagePath"] = "OT_" + pText;
                dr["BackColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["LeaveColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["Columns"] = 1;
                dr["Rows"] = 1;
                dtButtons.Rows.Add(dr);
                position++;

                if (pnlCurrent.Visible) // aktuelle Tischrechnung
                {
                    if (canDoActions)
                    {
                        // Transfer bookings skip the opener check. Otherwise the table must have
                        // no opener, be opened by the current user, or the user must hold bit
                        // 0x000080.
                        if (CurrentBook == Billing.BookCategory.Transfer || TableOpener == string.Empty || TableOpener == GlobalVars.Setting.DatabaseUser || (GlobalVars.Setting.UserAuthorization & 0x000080) > 0)
                        {

                            // Take-all is offered only for transfer bookings.
                            if (CurrentBook == Billing.BookCategory.Transfer)
                            {
                                // alles
                                pText = "alles übernehmen";
                                dr = dtButtons.NewRow();
                                dr["ID"] = 16;
                                dr["Description"] = pText;
                                dr["Tag"] = pText;
                                dr["Position"] = position;
                                dr["ImagePath"] = "OT_" + pText;
                                dr["BackColor"] = GlobalVars.Setting.HTMLButtonImportantBackColor;
                                dr["LeaveColor"] = GlobalVars.Setting.HTMLButtonBackColor;
                                dr["Columns"] = 1;
                                dr["Rows"] = 1;
                                dtButtons.Rows.Add(dr);
                                position++;
                            }

                            pText = "Auswahl buchen";
                            dr = dtButtons.NewRow();
                            dr["ID"] = 2;
                            dr["Description"] = pText;
                            dr["Tag"] = pText;
                            dr["Position"] = position;
                            dr["ImagePath"] = "OT_" + pText;
                            dr["BackColor"] = GlobalVars.Setting.HTMLButtonImportantBackColor;
                            dr["LeaveColor"] = GlobalVars.Setting.HTMLButtonBackColor;
                            // This button spans two columns, so position advances twice below.
                            dr["Columns"] = 2;
                            dr["Rows"] = 1;
                            dtButtons.Rows.Add(dr);
                            position++;
                            position++;

                        }
                    }

                }

                ucButtons.BackColor = GlobalVars.Setting.BackColor;
                ucButtons.Gap = GlobalVars.Setting.ButtonGap;
                ucButtons.Triangle = 0; // kein Balken
                ucButtons.ImageFolder = Application.StartupPath + "\\Images";
                // The column count equals the slots used. For example, with the bill panel hidden
                // only open tables and cancel are added, which gives 2 columns.
                ucButtons.Columns = (short)position;

                // The control builds its buttons from the filled table after its appearance
                // settings are applied.
                ucButtons.CreateButtons(dtButtons); // CreateButtons
            }
            catch (Exception exc)
            {
                // Logs the error, so the form keeps whatever button bar it had before.
                Log.LogError(exc, "frmOpenTables.CreateButtons", true);
            }
        }

    }
}
