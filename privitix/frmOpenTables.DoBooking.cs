/*
 * Books the lines a user picked on an open table into one of several outcomes: cancellation,
 * percentage rebate, sale-code rebate, invitation, full bill, split bill, or transfer to another
 * table or customer. For the active CurrentBook value the method builds a single SQL batch row by
 * row. For each row it can copy the affected tOpenTables row into tOpenTablesInvoices, add any
 * replacement row, lower pieces and spprice on the original, and finally delete every tOpenTables
 * row left at zero pieces. The batch is wrapped by CreateTryCatchBlock and run once against the
 * local database, and a failure there is only logged. Afterwards dsTables is reshaped so the
 * TMPSELL_TABLENAME table holds what the next step works on, the DoBilling and DoCancelling flags
 * are set, and the form is hidden or, for transfers, disposed.
 */
using System;
using System.Data;
using System.Windows.Forms;
using privitix.classes;

namespace privitix
{
    public partial class frmOpenTables : Form
    {
        public void DoBooking()
        {
            // Restarts the shared lock timer before any database work begins.
            classes.GlobalVars.Locking.ResetLockTimer();
            // vDt only matters in the Transfer branch, where it is overwritten for each row with
            // that row's OrderDate.
            DateTime vDt = DateTime.Now;
            DataRow vRow;
            // Every batch except GetAll starts with this declaration of @TmpId. GetAll resets vSQL
            // to empty and so sends no declaration. Statements appended from SQLCommand helpers
            // share the batch and therefore share its variable scope.
            string vSQL = "Declare @TmpId int;\n";
            // RemoveSummary runs before the branch, so it has already taken effect even when the
            // RebateCode branch later returns early.
            RemoveSummary();
            try
            {
                // Invoice number, timestamp and category are captured once into GlobalVars.Billing
                // before branching. As a result, every history row written by this call carries
                // the same ID_Invoice, InvoiceDate and ErrorCode values.
                GlobalVars.Billing.LastTableDoBookingInvoiceNumber = GlobalVars.Billing.NextInvoiceNumber;
                GlobalVars.Billing.LastTableDoBooking = DateTime.Now;
                GlobalVars.Billing.LastTableDoBookingCategory = CurrentBook;
                //stornieren
                if (CurrentBook == privitix.classes.Billing.BookCategory.Cancel)
                {
                    // This first pass only builds SQL: for each selected row it adds an optional
                    // history copy and a decrement of the original position.
                    for (int i = 0; i < dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count; i++)
                    {
                        vRow = dsTables.Tables[TMPSELECTION_TABLENAME].Rows[i];
                        // The history copy must come before the UPDATE and DELETE in the batch,
                        // because it reads the row's columns from tOpenTables by ID_OpenTable, and
                        // a fully booked row is gone after the DELETE.
                        if (GlobalVars.Setting.BackupOpenTableHistory)
                        {
                            // Columns are copied from the live row except the last five. pieces
                            // and spprice come from the selection's cnt and total, ErrorCode is
                            // the negated booking category, and ID_Invoice and InvoiceDate come
                            // from the values captured at the start.
                            vSQL += "\nINSERT INTO tOpenTablesInvoices ([ID_OpenTable], [ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], [pieces], [spprice], [ErrorCode], [ID_Invoice], [InvoiceDate])";
                            vSQL+= "\nSELECT " + vRow["ID_OpenTable"].ToString() + ",[ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened],";
                            vSQL += "\n" + vRow["cnt"].ToString() + ",";
                            vSQL+= "\n" + Utils.SQLNumber(Convert.ToDecimal(vRow["total"])) + ",";
                            // ErrorCode stores the booking category negated, so history rows
                            // record which kind of booking removed them.
                            vSQL+=  (-(int)GlobalVars.Billing.LastTableDoBookingCategory).ToString() + ",";
                            vSQL+= GlobalVars.Billing.LastTableDoBookingInvoiceNumber.ToString() + ",";
                            vSQL+= Utils.SQLDate(GlobalVars.Billing.LastTableDoBooking);
                            vSQL+= "\nFROM tOpenTables  WHERE ID_OpenTable=" + vRow["ID_OpenTable"].ToString() + ";";
                        }
                        // Removes only the booked share from the position. Example: a row with
                        // pieces 3 and spprice 30.00, booked with cnt 1 and total 10.00, ends at 2
                        // and 20.00.
                        vSQL += "UPDATE tOpenTables SET pieces=pieces - ";
                        vSQL += vRow["cnt"].ToString();
                        vSQL += ",spprice=spprice - ";
                        vSQL += Utils.SQLNumber(Convert.ToDecimal(vRow["total"]));
                        vSQL += " WHERE ID_OpenTable=" + vRow["ID_OpenTable"].ToString() + ";\n";
                    }
                    // Clears every tOpenTables row whose pieces have reached 0. In the example
                    // above, a booking with cnt 3 would delete the row rather than keep an empty
                    // position.
                    vSQL += "DELETE tOpenTables WHERE pieces=0;\n";

                    // The count is taken before the loop because ImportRow appends to the very
                    // table being walked. Reading Rows.Count in the loop condition would keep
                    // reaching the newly appended copies.
                    int vCnt = dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count;
                    for (int vI = 0; vI < vCnt; vI++)
                    {
                        vRow = dsTables.Tables[TMPSELECTION_TABLENAME].Rows[vI];
                        // Appends a copy of the selected row at the end of the same table. The
                        // negation steps below address that copy through Rows.Count - 1.
                        dsTables.Tables[TMPSELECTION_TABLENAME].ImportRow(vRow);
                        dsTables.Tables[TMPSELL_TABLENAME].Select("ID_OpenTable=" + vRow["ID_OpenTable"].ToString());
                        try
                        {
                            // Reloads OrderDate for the source row from the local database via
                            // OpenTableOrderDate. If the query or the conversion throws, the error
                            // is logged and the row keeps its previous date.
                            vRow["OrderDate"] = Convert.ToDateTime(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.OpenTableOrderDate(Convert.ToInt32(vRow["ID_OpenTable"].ToString())), DataBase.DatabaseType.LocaleDatabase));
                        }
                        catch (Exception vE)
                        {
                            Log.LogError(vE, "frmOpenTables.DoBooking.Cancel.OrderDateMissing", true);
                        }
                        // Negates cnt and total on the appended copy, so the table ends with the
                        // original lines first and their counter-entries after them in the same
                        // order. Example: cnt 2 and total 21.60 become cnt -2 and total -21.60.
                        dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["cnt"] = -1 * Convert.ToInt32(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["cnt"]);
                        dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["total"] = -1 * Convert.ToDecimal(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["total"]);
                        // Weight is negated only when present; a DBNull weight stays DBNull, since
                        // Convert.ToDecimal is never applied to it.
                        if (!Convert.IsDBNull(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["weight"]))
                        {
                            dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["weight"] = -1 * Convert.ToDecimal(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["weight"]);
                        }
                        // Marks the counter-entry with StornoVonTisch, which separates table
                        // cancellations from the rebate and invitation variants below.
                        dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["ID_SoldCategory"] = (int)Billing.SoldCategory.StornoVonTisch;
                    }
                    // Commits the added rows and edits in the DataSet so they carry an unchanged
                    // row state before the table swap.
                    dsTables.AcceptChanges();
                    try
                    {
                        // The whole batch goes out in one ExecuteNonQuery on the local database.
                        // Any exception is logged, and the in-memory steps below still run.
                        string sqlWithinTransaction = GlobalVars.SQLCommand.CreateTryCatchBlock(vSQL,5);
                        GlobalVars.DataBase.ExecuteNonQuery(sqlWithinTransaction, DataBase.DatabaseType.LocaleDatabase);
                    }
                    catch (Exception vE)
                    {
                        Log.LogError(vE, "frmOpenTables.DoBooking.Cancel", true);
                    }
                    // Swaps tables: the previous TMPSELL table is dropped, and the selection, now
                    // holding the original lines and their counter-entries, takes over the
                    // TMPSELL_TABLENAME name.
                    dsTables.Tables.Remove(TMPSELL_TABLENAME);
                    dsTables.Tables[TMPSELECTION_TABLENAME].TableName = TMPSELL_TABLENAME;
                    dsTables.AcceptChanges();
                    // The form is hidden, not disposed, so these flags, CurrentSoldCategory and
                    // the renamed table stay readable on the instance.
                    this.DoBilling = false;
                    this.DoCancelling = true;
                    GlobalVars.Billing.CurrentSoldCategory = Billing.SoldCategory.StornoVonTisch;
                    Hide();

                }
                //rabtt
                if (CurrentBook == privitix.classes.Billing.BookCategory.Rebate)
                {
                    for (int i = 0; i < dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count; i++)
                    {
                        vRow = dsTables.Tables[TMPSELECTION_TABLENAME].Rows[i];
                        // The history copy matches the cancellation branch and is written before
                        // the rebated row exists.
                        if (GlobalVars.Setting.BackupOpenTableHistory)
                        {
                            vSQL += "\nINSERT INTO tOpenTablesInvoices ([ID_OpenTable], [ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], [pieces], [spprice], [ErrorCode], [ID_Invoice], [InvoiceDate])";
                            vSQL += "\nSELECT " + vRow["ID_OpenTable"].ToString() + ",[ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened],";
                            vSQL += "\n" + vRow["cnt"].ToString() + ",";
                            vSQL += "\n" + Utils.SQLNumber(Convert.ToDecimal(vRow["total"])) + ",";
                            vSQL += (-(int)GlobalVars.Billing.LastTableDoBookingCategory).ToString() + ",";
                            vSQL += GlobalVars.Billing.LastTableDoBookingInvoiceNumber.ToString() + ",";
                            vSQL += Utils.SQLDate(GlobalVars.Billing.LastTableDoBooking);
                            vSQL += "\nFROM tOpenTables  WHERE ID_OpenTable=" + vRow["ID_OpenTable"].ToString() + ";";
                        }

                        // Inserts the rebated share as a new tOpenTables row that copies every
                        // listed column of the original, including its ID_SoldCategory and
                        // GivenRebatePercentage, and takes pieces from cnt. It runs before the
                        // decrement, so it still finds the original even when that row is about to
                        // reach zero.
                        vSQL += "\nINSERT INTO tOpenTables ( [ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight],[Tare], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], [pieces], [spprice])";
                        vSQL += "\nSELECT tOpenTables.[ID_Area], tOpenTables.[ID_Table], tOpenTables.[ChairNumber], tOpenTables.[ID_Contact], tOpenTables.[ID_BuffetMenue], tOpenTables.[orderdate], tOpenTables.[SoldType], tOpenTables.[GUID], tOpenTables.[PrintCount], tOpenTables.[CourseNr], tOpenTables.[UserName], tOpenTables.[SaleCounter], tOpenTables.[IsSideDishFrom], tOpenTables.[ID_SoldCategory], tOpenTables.[IsCancel], tOpenTables.[ProductionInfo], tOpenTables.[Weight],tOpenTables.[Tare], tOpenTables.[TextEntered], tOpenTables.[GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened],";
                        vSQL += "\n" + vRow["cnt"].ToString() + ",";
                        // spprice is the gross menu price times the quantity, reduced by rebate
                        // and rounded to 2 places. Example: Price 10.00, Tax 20, cnt 2 and rebate
                        // 0.1 give 10.00 * 1.20 * 2 * 0.9 = 21.60.
                        vSQL += "\nROUND(tBuffetMenue.Price*(1.00+CONVERT(money,tBuffetMenue.Tax)/100)*" + vRow["cnt"].ToString() + "*(1-" + Utils.SQLNumber(rebate) + "),2)";
                        vSQL += "\nFROM tOpenTables INNER JOIN dbo.tBuffetMenue ON tOpenTables.ID_BuffetMenue=tBuffetMenue.ID_BuffetMenue WHERE tOpenTables.ID_OpenTable=" + vRow["ID_OpenTable"].ToString() + ";";
                        // TableTransferToDoBoard returns SQL built from the position id and
                        // SaleCounter, which joins the same batch as the insert and the decrement.
                        vSQL += GlobalVars.SQLCommand.TableTransferToDoBoard(Convert.ToInt32(vRow["ID_OpenTable"]), Convert.ToInt64(vRow["SaleCounter"]));
                        vSQL += "UPDATE tOpenTables SET pieces=pieces - ";
                        vSQL += vRow["cnt"].ToString();
                        vSQL += ",spprice=spprice - ";
                        vSQL += Utils.SQLNumber(Convert.ToDecimal(vRow["total"]));
                        vSQL += " WHERE ID_OpenTable=" + vRow["ID_OpenTable"].ToString() + ";\n";
                    }
                    vSQL += "DELETE tOpenTables WHERE pieces=0;\n";

                    // Same dataset pass as in the cancellation branch; only the sold category
                    // written to the counter-entries differs.
                    int vCnt = dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count;
                    for (int vI = 0; vI < vCnt; vI++)
                    {
                        vRow = dsTables.Tables[TMPSELECTION_TABLENAME].Rows[vI];
                        dsTables.Tables[TMPSELECTION_TABLENAME].ImportRow(vRow);
                        dsTables.Tables[TMPSELL_TABLENAME].Select("ID_OpenTable=" + vRow["ID_OpenTable"].ToString());
                        try
                        {
                            vRow["OrderDate"] = Convert.ToDateTime(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.OpenTableOrderDate(Convert.ToInt32(vRow["ID_OpenTable"].ToString())), DataBase.DatabaseType.LocaleDatabase));
                        }
                        catch (Exception vE)
                        {
                            Log.LogError(vE, "frmOpenTables.DoBooking.Cancel.OrderDateMissing", true);
                        }
                        dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["cnt"] = -1 * Convert.ToInt32(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["cnt"]);
                        dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["total"] = -1 * Convert.ToDecimal(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["total"]);
                        if (!Convert.IsDBNull(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["weight"]))
                        {
                            dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["weight"] = -1 * Convert.ToDecimal(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["weight"]);
                        }
                        // Rebate counter-entries use StornoRabatt, the same category the
                        // RebateCode branch writes.
                        dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["ID_SoldCategory"] = (int)Billing.SoldCategory.StornoRabatt;
                    }
                    dsTables.AcceptChanges();
                    try
                    {
                        string sqlWithinTransaction = GlobalVars.SQLCommand.CreateTryCatchBlock(vSQL,5);
                        GlobalVars.DataBase.ExecuteNonQuery(sqlWithinTransaction, DataBase.DatabaseType.LocaleDatabase);
                    }
                    catch (Exception vE)
                    {
                        Log.LogError(vE, "frmOpenTables.DoBooking.Cancel", true);
                    }
                    // Same table swap as in the cancellation branch, so TMPSELL_TABLENAME now
                    // names the selection with its negated copies.
                    dsTables.Tables.Remove(TMPSELL_TABLENAME);
                    dsTables.Tables[TMPSELECTION_TABLENAME].TableName = TMPSELL_TABLENAME;
                    dsTables.AcceptChanges();
                    this.DoBilling = false;
                    this.DoCancelling = true;
                    GlobalVars.Billing.CurrentSoldCategory = Billing.SoldCategory.StornoRabatt;
                    Hide();
                }

                //rabttCode
                if (CurrentBook == privitix.classes.Billing.BookCategory.RebateCode)
                {
                    // Without a sale there is nothing to price with, so the method shows an error
                    // and returns before any SQL or dataset change. The globals set at the top
                    // have already been written.
                    if(_sale==null)
                    {
                        Utils.ShowMessage(Privitix.Languages.Resources.Error_NoSaleFound, "", MessageBoxButtons.OK, true, 0);
                        return;
                    }

                    // Each selected row gets the same optional history copy as the other branches,
                    // followed by its priced replacement row and the decrement.
                    for (int i = 0; i < dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count; i++)
                    {
                        vRow = dsTables.Tables[TMPSELECTION_TABLENAME].Rows[i];
                        if (GlobalVars.Setting.BackupOpenTableHistory)
                        {
                            vSQL += "\nINSERT INTO tOpenTablesInvoices ([ID_OpenTable], [ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], [pieces], [spprice], [ErrorCode], [ID_Invoice], [InvoiceDate])";
                            vSQL += "\nSELECT " + vRow["ID_OpenTable"].ToString() + ",[ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened],";
                            vSQL += "\n" + vRow["cnt"].ToString() + ",";
                            vSQL += "\n" + Utils.SQLNumber(Convert.ToDecimal(vRow["total"])) + ",";
                            vSQL += (-(int)GlobalVars.Billing.LastTableDoBookingCategory).ToString() + ",";
                            vSQL += GlobalVars.Billing.LastTableDoBookingInvoiceNumber.ToString() + ",";
                            vSQL += Utils.SQLDate(GlobalVars.Billing.LastTableDoBooking);
                            vSQL += "\nFROM tOpenTables  WHERE ID_OpenTable=" + vRow["ID_OpenTable"].ToString() + ";";
                        }

                        // The column list ends with pieces, spprice, GivenRebatePercentage and
                        // ID_Sale in that order, matching the four computed values appended after
                        // the copied columns. Reordering either list would put values into the
                        // wrong columns.
                        vSQL += "\nINSERT INTO tOpenTables ( [ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight],[Tare], [TextEntered],[ID_TableOpened],[ID_PersonOpened], [pieces], [spprice], [GivenRebatePercentage],[ID_Sale])";
                        vSQL += "\nSELECT tOpenTables.[ID_Area], tOpenTables.[ID_Table], tOpenTables.[ChairNumber], tOpenTables.[ID_Contact], tOpenTables.[ID_BuffetMenue], tOpenTables.[orderdate], tOpenTables.[SoldType], tOpenTables.[GUID], tOpenTables.[PrintCount], tOpenTables.[CourseNr], tOpenTables.[UserName], tOpenTables.[SaleCounter], tOpenTables.[IsSideDishFrom], tOpenTables.[ID_SoldCategory], tOpenTables.[IsCancel], tOpenTables.[ProductionInfo], tOpenTables.[Weight],tOpenTables.[Tare], tOpenTables.[TextEntered], [ID_TableOpened],[ID_PersonOpened],";
                        vSQL += "\n" + vRow["cnt"].ToString() + ",";
                        string sqlRebateSaveLine = "";
                        // sqlRebate is the undiscounted gross amount for the share: price plus
                        // tax, times cnt. It is kept as a SQL expression evaluated from
                        // tBuffetMenue for the joined row.
                        string sqlRebate = "(tBuffetMenue.Price * (1.00 + CONVERT(money, tBuffetMenue.Tax) / 100) * " + Utils.SQLNumber(Convert.ToDecimal(vRow["cnt"])) + ")";
                        // A fixed price replaces the calculation, so spprice is FixPrice times
                        // cnt. Example: FixPrice 5.00 and cnt 2 give 10.00.
                        if (_sale.FixPrice.HasValue)
                        {
                            sqlRebateSaveLine = "(" + Utils.SQLNumber(_sale.FixPrice.Value) + "*" + Utils.SQLNumber(Convert.ToDecimal(vRow["cnt"])) + ")";
                        }
                        else
                        {
                            // Otherwise the percentage applies to the gross amount and the
                            // absolute amount is taken once per piece. Example: gross 24.00 for
                            // cnt 2, RebatePercentage 0.25 and RebateAbsoluteAmount 1.00 give
                            // 24.00 * 0.75 - 2.00 = 16.00.
                            sqlRebateSaveLine = sqlRebateSaveLine + "(" + sqlRebate + "*(1-" + Utils.SQLNumber(_sale.RebatePercentage) + ")-" + Utils.SQLNumber(Convert.ToDecimal(vRow["cnt"]) * _sale.RebateAbsoluteAmount) + ")";
                        }
                        // spprice is rounded to the configured DecimalPlaces setting rather than
                        // to a fixed 2 places.
                        vSQL += "\nROUND(" + sqlRebateSaveLine + "," + GlobalVars.Setting.DecimalPlaces.ToString() + "),";
                        // GivenRebatePercentage is derived backwards as 1 minus the discounted
                        // amount over the gross amount, rounded to 2 places. Example: 16.00 over
                        // 24.00 gives 0.33; the fixed-price case of 10.00 over 24.00 gives 0.58.
                        vSQL += "\nROUND(1-" + sqlRebateSaveLine + "/" + sqlRebate + ",2),";
                        // The sale's Id fills ID_Sale, tying the new position to the sale that
                        // priced it.
                        vSQL += "\n" + _sale.Id.ToString();
                        vSQL += "\nFROM tOpenTables INNER JOIN dbo.tBuffetMenue ON tOpenTables.ID_BuffetMenue=tBuffetMenue.ID_BuffetMenue WHERE tOpenTables.ID_OpenTable=" + vRow["ID_OpenTable"].ToString() + ";";
                        vSQL += GlobalVars.SQLCommand.TableTransferToDoBoard(Convert.ToInt32(vRow["ID_OpenTable"]), Convert.ToInt64(vRow["SaleCounter"]));
                        vSQL += "UPDATE tOpenTables SET pieces=pieces - ";
                        vSQL += vRow["cnt"].ToString();
                        vSQL += ",spprice=spprice - ";
                        vSQL += Utils.SQLNumber(Convert.ToDecimal(vRow["total"]));
                        vSQL += " WHERE ID_OpenTable=" + vRow["ID_OpenTable"].ToString() + ";\n";
                    }
                    vSQL += "DELETE tOpenTables WHERE pieces=0;\n";
                    // The dataset pass matches the other branches, and its counter-entries again
                    // get StornoRabatt.
                    int vCnt = dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count;
                    for (int vI = 0; vI < vCnt; vI++)
                    {
                        vRow = dsTables.Tables[TMPSELECTION_TABLENAME].Rows[vI];
                        dsTables.Tables[TMPSELECTION_TABLENAME].ImportRow(vRow);
                        dsTables.Tables[TMPSELL_TABLENAME].Select("ID_OpenTable=" + vRow["ID_OpenTable"].ToString());
                        try
                        {
                            vRow["OrderDate"] = Convert.ToDateTime(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.OpenTableOrderDate(Convert.ToInt32(vRow["ID_OpenTable"].ToString())), DataBase.DatabaseType.LocaleDatabase));
                        }
                        catch (Exception vE)
                        {
                            Log.LogError(vE, "frmOpenTables.DoBooking.Cancel.OrderDateMissing", true);
                        }
                        dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["cnt"] = -1 * Convert.ToInt32(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["cnt"]);
                        dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["total"] = -1 * Convert.ToDecimal(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["total"]);
                        if (!Convert.IsDBNull(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["weight"]))
                        {
                            dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["weight"] = -1 * Convert.ToDecimal(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["weight"]);
                        }
                        dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["ID_SoldCategory"] = (int)Billing.SoldCategory.StornoRabatt;
                    }
                    dsTables.AcceptChanges();
                    try
                    {
                        string sqlWithinTransaction = GlobalVars.SQLCommand.CreateTryCatchBlock(vSQL,5);
                        GlobalVars.DataBase.ExecuteNonQuery(sqlWithinTransaction, DataBase.DatabaseType.LocaleDatabase);
                    }
                    catch (Exception vE)
                    {
                        Log.LogError(vE, "frmOpenTables.DoBooking.Cancel", true);
                    }
                    dsTables.Tables.Remove(TMPSELL_TABLENAME);
                    dsTables.Tables[TMPSELECTION_TABLENAME].TableName = TMPSELL_TABLENAME;
                    dsTables.AcceptChanges();
                    this.DoBilling = false;
                    this.DoCancelling = true;
                    GlobalVars.Billing.CurrentSoldCategory = Billing.SoldCategory.StornoRabatt;
                    Hide();
                }

                //Einladung
                if (CurrentBook == privitix.classes.Billing.BookCategory.Invitation)
                {
                    for (int i = 0; i < dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count; i++)
                    {
                        vRow = dsTables.Tables[TMPSELECTION_TABLENAME].Rows[i];
                        // History copy as in the other branches, still showing the share's
                        // original total before it is re-inserted at no charge.
                        if (GlobalVars.Setting.BackupOpenTableHistory)
                        {
                            vSQL += "\nINSERT INTO tOpenTablesInvoices ([ID_OpenTable], [ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], [pieces], [spprice], [ErrorCode], [ID_Invoice], [InvoiceDate])";
                            vSQL += "\nSELECT " + vRow["ID_OpenTable"].ToString() + ",[ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened],";
                            vSQL += "\n" + vRow["cnt"].ToString() + ",";
                            vSQL += "\n" + Utils.SQLNumber(Convert.ToDecimal(vRow["total"])) + ",";
                            vSQL += (-(int)GlobalVars.Billing.LastTableDoBookingCategory).ToString() + ",";
                            vSQL += GlobalVars.Billing.LastTableDoBookingInvoiceNumber.ToString() + ",";
                            vSQL += Utils.SQLDate(GlobalVars.Billing.LastTableDoBooking);
                            vSQL += "\nFROM tOpenTables  WHERE ID_OpenTable=" + vRow["ID_OpenTable"].ToString() + ";";
                        }

                        vSQL += "\nINSERT INTO tOpenTables ( [ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight],[Tare], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], [pieces], [spprice])";
                        vSQL += "\nSELECT tOpenTables.[ID_Area], tOpenTables.[ID_Table], tOpenTables.[ChairNumber], tOpenTables.[ID_Contact], tOpenTables.[ID_BuffetMenue], tOpenTables.[orderdate], tOpenTables.[SoldType], tOpenTables.[GUID], tOpenTables.[PrintCount], tOpenTables.[CourseNr], tOpenTables.[UserName], tOpenTables.[SaleCounter], tOpenTables.[IsSideDishFrom],";
                        // The sold category is written as a literal here instead of copied; it is
                        // the only copied column this insert replaces.
                        vSQL += (int)Billing.SoldCategory.Invitation + ",";
                        vSQL += "tOpenTables.[IsCancel], tOpenTables.[ProductionInfo], tOpenTables.[Weight], tOpenTables.[Tare], tOpenTables.[TextEntered], tOpenTables.[GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened],";
                        vSQL += "\n" + vRow["cnt"].ToString() + ",";
                        // spprice of the invited share is 0, while the history copy records what
                        // the share cost.
                        vSQL += "\n0";
                        vSQL += "\nFROM tOpenTables INNER JOIN dbo.tBuffetMenue ON tOpenTables.ID_BuffetMenue=tBuffetMenue.ID_BuffetMenue WHERE tOpenTables.ID_OpenTable=" + vRow["ID_OpenTable"].ToString() + ";";
                        vSQL += GlobalVars.SQLCommand.TableTransferToDoBoard(Convert.ToInt32(vRow["ID_OpenTable"]), Convert.ToInt64(vRow["SaleCounter"]));
                        vSQL += "UPDATE tOpenTables SET pieces=pieces - ";
                        vSQL += vRow["cnt"].ToString();
                        vSQL += ",spprice=spprice - ";
                        vSQL += Utils.SQLNumber(Convert.ToDecimal(vRow["total"]));
                        vSQL += " WHERE ID_OpenTable=" + vRow["ID_OpenTable"].ToString() + ";\n";
                    }
                    vSQL += "DELETE tOpenTables WHERE pieces=0;\n";

                    int vCnt = dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count;
                    for (int vI = 0; vI < vCnt; vI++)
                    {
                        vRow = dsTables.Tables[TMPSELECTION_TABLENAME].Rows[vI];
                        dsTables.Tables[TMPSELECTION_TABLENAME].ImportRow(vRow);
                        dsTables.Tables[TMPSELL_TABLENAME].Select("ID_OpenTable=" + vRow["ID_OpenTable"].ToString());
                        try
                        {
                            vRow["OrderDate"] = Convert.ToDateTime(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.OpenTableOrderDate(Convert.ToInt32(vRow["ID_OpenTable"].ToString())), DataBase.DatabaseType.LocaleDatabase));
                        }
                        catch (Exception vE)
                        {
                            Log.LogError(vE, "frmOpenTables.DoBooking.Cancel.OrderDateMissing", true);
                        }
                        dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["cnt"] = -1 * Convert.ToInt32(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["cnt"]);
                        dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["total"] = -1 * Convert.ToDecimal(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["total"]);
                        if (!Convert.IsDBNull(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["weight"]))
                        {
                            dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["weight"] = -1 * Convert.ToDecimal(dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["weight"]);
                        }
                        // Counter-entries of an invitation are marked StornoEinladung.
                        dsTables.Tables[TMPSELECTION_TABLENAME].Rows[dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count - 1]["ID_SoldCategory"] = (int)Billing.SoldCategory.StornoEinladung;
                    }
                    dsTables.AcceptChanges();
                    try
                    {
                        string sqlWithinTransaction = GlobalVars.SQLCommand.CreateTryCatchBlock(vSQL,5);
                        GlobalVars.DataBase.ExecuteNonQuery(sqlWithinTransaction, DataBase.DatabaseType.LocaleDatabase);
                    }
                    catch (Exception vE)
                    {
                        Log.LogError(vE, "frmOpenTables.DoBooking.Cancel", true);
                    }
                    dsTables.Tables.Remove(TMPSELL_TABLENAME);
                    dsTables.Tables[TMPSELECTION_TABLENAME].TableName = TMPSELL_TABLENAME;
                    dsTables.AcceptChanges();
                    this.DoBilling = false;
                    this.DoCancelling = true;
                    GlobalVars.Billing.CurrentSoldCategory = Billing.SoldCategory.StornoRabatt;
                    Hide();
                }
                //rechung
                else if (CurrentBook == privitix.classes.Billing.BookCategory.GetAll)
                {
                    dsTables.Tables.Remove(TMPSELECTION_TABLENAME);
                    // vSQL is reset here, dropping the @TmpId declaration started at the top.
                    vSQL = "";
                    // Walks every row of the TMPSELL table.
                    for (int i = 0; i < dsTables.Tables[TMPSELL_TABLENAME].Rows.Count; i++)
                    {
                        vRow = dsTables.Tables[TMPSELL_TABLENAME].Rows[i];
                        if (GlobalVars.Setting.BackupOpenTableHistory)
                        {
                            vSQL += "\nINSERT INTO tOpenTablesInvoices ([ID_OpenTable], [ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], [pieces], [spprice], [ErrorCode], [ID_Invoice], [InvoiceDate])";
                            vSQL += "\nSELECT " + vRow["ID_OpenTable"].ToString() + ",[ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], ";
                            vSQL += "\n" + vRow["cnt"].ToString() + ",";
                            vSQL += "\n" + Utils.SQLNumber(Convert.ToDecimal(vRow["total"])) + ",";
                            vSQL += (-(int)GlobalVars.Billing.LastTableDoBookingCategory).ToString() + ",";
                            vSQL += GlobalVars.Billing.LastTableDoBookingInvoiceNumber.ToString() + ",";
                            vSQL += Utils.SQLDate(GlobalVars.Billing.LastTableDoBooking);
                            // In this branch only rows with ID_BookingStatus 0 are copied to
                            // history; the decrement below carries no such condition.
                            vSQL += "\nFROM tOpenTables  WHERE ID_OpenTable=" + vRow["ID_OpenTable"].ToString() + " AND ID_BookingStatus=0;";
                        }
                        // Consecutive statements here are separated by newlines only, which T-SQL
                        // accepts without semicolons.
                        vSQL += "\nUPDATE tOpenTables SET pieces=pieces - ";
                        vSQL += vRow["cnt"].ToString();
                        vSQL += ",spprice=spprice - ";
                        vSQL += Utils.SQLNumber(Convert.ToDecimal(vRow["total"]));
                        vSQL += " WHERE ID_OpenTable=" + vRow["ID_OpenTable"].ToString();
                    }
                    vSQL += "\nDELETE tOpenTables WHERE pieces=0;";
                    try
                    {
                        string sqlWithinTransaction = GlobalVars.SQLCommand.CreateTryCatchBlock(vSQL,5);
                        GlobalVars.DataBase.ExecuteNonQuery(sqlWithinTransaction, DataBase.DatabaseType.LocaleDatabase);
                    }
                    catch (Exception vE)
                    {
                        Log.LogError(vE, "frmOpenTables.DoBooking.GetAll", true);
                    }

                    // DoBilling is set with the full TMPSELL table left in place, and hiding keeps
                    // that state on the form.
                    DoBilling = true;
                    Hide();

                }
                else if (CurrentBook == privitix.classes.Billing.BookCategory.Split)
                {
                    for (int i = 0; i < dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count; i++)
                    {
                        vRow = dsTables.Tables[TMPSELECTION_TABLENAME].Rows[i];
                        // History copy per selected row, written before the decrement so the
                        // source row still exists.
                        if (GlobalVars.Setting.BackupOpenTableHistory)
                        {
                            vSQL += "\nINSERT INTO tOpenTablesInvoices ([ID_OpenTable], [ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], [pieces], [spprice], [ErrorCode], [ID_Invoice], [InvoiceDate])";
                            vSQL += "\nSELECT " + vRow["ID_OpenTable"].ToString() + ",[ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], ";
                            vSQL += "\n" + vRow["cnt"].ToString() + ",";
                            vSQL += "\n" + Utils.SQLNumber(Convert.ToDecimal(vRow["total"])) + ",";
                            vSQL += (-(int)GlobalVars.Billing.LastTableDoBookingCategory).ToString() + ",";
                            vSQL += GlobalVars.Billing.LastTableDoBookingInvoiceNumber.ToString() + ",";
                            vSQL += Utils.SQLDate(GlobalVars.Billing.LastTableDoBooking);
                            vSQL += "\nFROM tOpenTables  WHERE ID_OpenTable=" + vRow["ID_OpenTable"].ToString() + ";";
                        }
                        vSQL += "\nUPDATE tOpenTables SET pieces=pieces - ";
                        vSQL += vRow["cnt"].ToString();
                        vSQL += ",spprice=spprice - ";
                        vSQL += Utils.SQLNumber(Convert.ToDecimal(vRow["total"]));
                        vSQL += " WHERE ID_OpenTable=" + vRow["ID_OpenTable"].ToString()+";";
                    }
                    // Rows the split emptied are deleted after all decrements have run.
                    vSQL += "\nDELETE tOpenTables WHERE pieces=0;";
                    try
                    {
                        string sqlWithinTransaction = GlobalVars.SQLCommand.CreateTryCatchBlock(vSQL,5);
                        GlobalVars.DataBase.ExecuteNonQuery(sqlWithinTransaction, DataBase.DatabaseType.LocaleDatabase);
                    }
                    catch (Exception vE)
                    {
                        Log.LogError(vE, "frmOpenTables.DoBooking.Split", true);
                    }
                    // The header label takes over the selected-table text with the literal prefix
                    // "Tisch: ", and the selection label is cleared.
                    lblCurrentTable.Text = "Tisch: " + lblSelected.Text;
                    lblSelected.Text = "";
                    // Unlike the cancellation branches, no AcceptChanges follows this swap, so
                    // pending row states in the selection remain as they were.
                    dsTables.Tables.Remove(TMPSELL_TABLENAME);
                    dsTables.Tables[TMPSELECTION_TABLENAME].TableName = TMPSELL_TABLENAME;
                    DoBilling = true;
                    Hide();
                }
                else if (CurrentBook == privitix.classes.Billing.BookCategory.Transfer)
                {
                    // Holds the customer found on the target table when table customer sharing is
                    // on; 0 means none was found.
                    int vOpenTableCustomer=0;
                    for (int i = 0; i < dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count; i++)
                    {
                        vRow = dsTables.Tables[TMPSELECTION_TABLENAME].Rows[i];
                        // The new position keeps the source line's order date rather than the time
                        // of the transfer.
                        vDt = Convert.ToDateTime(vRow["OrderDate"]);
                        // The 21 columns listed here must match, in order, the 21 values appended
                        // below. Values come from the DataRow, and DBNull is written as SQL NULL.
                        vSQL += "\nINSERT INTO tOpenTables(ID_Table,ID_BuffetMenue,pieces,weight,Tare,spprice,SoldType,orderdate,UserName,SaleCounter,IsSideDishFrom,CourseNr,ProductionInfo,TextEntered,ChairNumber,ID_Contact,GivenRebatePercentage,ID_SoldCategory,[ID_Sale],[ID_TableOpened],[ID_PersonOpened])";
                        // A SELECT without FROM yields one row of literal values for the INSERT.
                        vSQL += " SELECT ";
                        // A transfer to a customer writes table 0 and puts the customer id into
                        // ID_Contact further on; otherwise the target table number is used.
                        if (TransferCustomerId > 0)
                        {
                            vSQL += "0,";
                        }
                        else
                        {
                            vSQL += TransferTableNr.ToString() + ",";
                        }
                        vSQL += vRow["ID_BuffetMenue"].ToString() + ",";
                        vSQL += Convert.ToInt32(vRow["cnt"]).ToString() + ",";

                        // Weight and Tare are optional: DBNull becomes NULL, otherwise the decimal
                        // goes through SQLNumber.
                        if (Convert.IsDBNull(vRow["weight"]))
                        {
                            vSQL += "NULL,";
                        }
                        else
                        {
                            vSQL += Utils.SQLNumber(Convert.ToDecimal(vRow["weight"])) + ",";
                        }
                        if (Convert.IsDBNull(vRow["Tare"]))
                        {
                            vSQL += "NULL,";
                        }
                        else
                        {
                            vSQL += Utils.SQLNumber(Convert.ToDecimal(vRow["Tare"])) + ",";
                        }
                        vSQL += Utils.SQLNumber(Convert.ToDecimal(vRow["total"])) + ",";
                        // The row's SellType value fills the SoldType column.
                        vSQL += Utils.SQLText(vRow["SellType"].ToString()) + ",";
                        vSQL += Utils.SQLDate(vDt) + ",";
                        if (Convert.IsDBNull(vRow["UserName"]))
                        {
                            vSQL += "NULL,";
                        }
                        else
                        {
                            vSQL += Utils.SQLText(vRow["UserName"].ToString()) + ",";
                        }
                        vSQL += vRow["SaleCounter"].ToString() + ",";

                        if (Convert.IsDBNull(vRow["IsSideDishFrom"]))
                        {
                            vSQL += "NULL,";
                        }
                        else
                        {
                            vSQL += vRow["IsSideDishFrom"].ToString() + ",";
                        }

                        // CourseNr is converted to decimal and written through SQLNumber.
                        if (Convert.IsDBNull(vRow["CourseNr"]))
                        {
                            vSQL += "NULL,";
                        }
                        else
                        {
                            vSQL += Utils.SQLNumber(Convert.ToDecimal(vRow["CourseNr"])) + ",";
                        }

                        if (Convert.IsDBNull(vRow["ProductionInfo"]))
                        {
                            vSQL += "NULL,";
                        }
                        else
                        {
                            vSQL += Utils.SQLText(vRow["ProductionInfo"].ToString()) + ",";
                        }

                        if (Convert.IsDBNull(vRow["TextEntered"]))
                        {
                            vSQL += "NULL,";
                        }
                        else
                        {
                            vSQL += Utils.SQLText(vRow["TextEntered"].ToString()) + ",";
                        }
                        // Every transferred line lands on the single TransferChairNr chair.
                        vSQL += TransferChairNr.ToString() + ",";

                        // ID_Contact is chosen in priority order. First the explicit target
                        // customer; next, with table customer sharing on, the customer already on
                        // the target table; next NULL when the row has no contact or a target
                        // table is set; otherwise the row's own contact.
                        if (TransferCustomerId > 0)
                        {
                            vSQL += TransferCustomerId.ToString() + ",";
                        }
                        else    if (GlobalVars.Setting.AllowTableCustomerSharing)
                        {
                            // This lookup runs immediately for each row, before the batch
                            // executes, so it sees the target table as it was before this
                            // transfer.
                            vOpenTableCustomer = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetCustomerOnTable(TransferTableNr), DataBase.DatabaseType.LocaleDatabase));
                            if (vOpenTableCustomer > 0)
                                vSQL += Utils.SQLNumber(vOpenTableCustomer) + ",";
                            else
                                vSQL += "NULL,";
                        }
                        else if (Convert.IsDBNull(vRow["ID_Contact"]) || TransferTableNr > 0)
                        {
                            vSQL += "NULL,";
                        }
                        else
                        {
                            vSQL += Utils.SQLNumber(Convert.ToDecimal(vRow["ID_Contact"])) + ",";
                        }

                        if (Convert.IsDBNull(vRow["GivenRebatePercentage"]))
                        {
                            vSQL += "NULL,";
                        }
                        else
                        {
                            // GivenRebatePercentage is passed through SQLText, the helper used for
                            // the text fields here, rather than SQLNumber.
                            vSQL += Utils.SQLText(vRow["GivenRebatePercentage"].ToString()) + ",";
                        }
                        // ID_SoldCategory is copied as is, so a transferred line keeps its
                        // category. No separator follows, because each of the three columns below
                        // adds its own leading comma.
                        vSQL += vRow["ID_SoldCategory"].ToString();
                        //Sale Info

                        if (Convert.IsDBNull(vRow["ID_Sale"]))
                        {
                            vSQL += ",NULL";
                        }
                        else
                        {
                            vSQL += "," + vRow["ID_Sale"]?.ToString();
                        }

                        if (Convert.IsDBNull(vRow["ID_TableOpened"]))
                        {
                            vSQL += ",NULL";
                        }
                        else
                        {
                            vSQL += "," + vRow["ID_TableOpened"]?.ToString();
                        }


                        if (Convert.IsDBNull(vRow["ID_PersonOpened"]))
                        {
                            vSQL += ",NULL";
                        }
                        else
                        {
                            vSQL += "," + vRow["ID_PersonOpened"]?.ToString();
                        }


                        // Closes the insert for this row before the helper statements are
                        // appended.
                        vSQL += ";\n";

                        // TableTransferToDoBoard adds its statements for the source position and
                        // SaleCounter to the same batch.
                        vSQL += GlobalVars.SQLCommand.TableTransferToDoBoard(Convert.ToInt32(vRow["ID_OpenTable"]), Convert.ToInt64(vRow["SaleCounter"]));
                        // SaveTableTransfer adds statements built from the row plus the source and
                        // target customer and table numbers, all passed as strings.
                        vSQL += GlobalVars.SQLCommand.SaveTableTransfer(vRow, CurrentCustomer.ToString(), CurrentTableNr.ToString(), TransferCustomerId.ToString(), TransferTableNr.ToString());
                    }
                    // All inserts and helper statements come first; the source positions are
                    // reduced only afterwards, later in the same batch.
                    for (int i = 0; i < dsTables.Tables[TMPSELECTION_TABLENAME].Rows.Count; i++)
                    {
                        vRow = dsTables.Tables[TMPSELECTION_TABLENAME].Rows[i];
                        vSQL += "\nUPDATE tOpenTables SET pieces=pieces - ";
                        vSQL += vRow["cnt"].ToString();
                        vSQL += ",spprice=spprice - ";
                        vSQL += Utils.SQLNumber(Convert.ToDecimal(vRow["total"]));
                        vSQL += " WHERE ID_OpenTable=" + vRow["ID_OpenTable"].ToString();
                    }
                    // Deletes emptied positions, then appends SetLastTableAction as the final
                    // statement of the batch.
                    vSQL += "\nDELETE tOpenTables WHERE  pieces=0";
                    vSQL += "\n" + GlobalVars.SQLCommand.SetLastTableAction + ";";
                    try
                    {
                        string sqlWithinTransaction = GlobalVars.SQLCommand.CreateTryCatchBlock(vSQL,5);
                        GlobalVars.DataBase.ExecuteNonQuery(sqlWithinTransaction, DataBase.DatabaseType.LocaleDatabase);
                    }
                    catch (Exception vE)
                    {
                        Log.LogError(vE, "frmOpenTables.DoBooking.Transfer", true);
                    }
                    // When the target is a table, TableId points at it for the two calls below and
                    // is then set to 0, not restored to its earlier value.
                    if (TransferTableNr > 0)
                    {
                        GlobalVars.Billing.TableId = TransferTableNr;
                        GlobalVars.Billing.SetTableOpener(false);
                        GlobalVars.Billing.SetTableClosed(-1);
                        GlobalVars.Billing.TableId = 0;
                    }
                    // The transfer branch disposes the form and, unlike the other branches, sets
                    // neither DoBilling nor DoCancelling.
                    Dispose();
                }
            }
            catch (Exception vE)
            {
                // An exception not caught inside a branch, such as a failed conversion while
                // building SQL, is logged here. The rest of that branch, including Hide or
                // Dispose, is then skipped.
                Log.LogError(vE, "frmOpenTables.DoBooking", true);
            }
        }
    }
}
