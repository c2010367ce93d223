/*
 * Sets up the columns of every order grid on the open-tables form through one method,
 * SetGridLayout, which takes the grid and reads its DataMember. The grid must already be bound,
 * because each step looks up bands and columns by name. Shared appearance and sizing come first.
 * Then one branch shapes either a flat list or a two-band view whose group rows sit above detail
 * rows. A sum footer and width bounds follow and are applied the same way for every grid. The
 * form's CurrentBook decides whether piece-selection controls are shown and placed, and
 * GlobalVars.MainFormWidth decides the width bounds.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using static privitix.classes.Billing;
using privitix.classes;
using Infragistics.Win;

namespace privitix
{
    public partial class frmOpenTables : Form
    {
        /// <summary>
        /// Sets captions, order, alignment, formats, read-only cells, widths and the sum row on one
        /// order grid. The branch taken depends on its DataMember: a flat list, or a two-band
        /// group-and-detail view by order time, item, waiter or seat. Any failure is logged and the
        /// grid keeps whatever layout it had reached.
        /// </summary>
        private void SetGridLayout(UltraGrid uG)
        {
            // Each band and column below is looked up by its name. The first name the bound data
            // lacks throws, and every step after it is skipped, including the sum row and the
            // width bounds at the end.
            try
            {
                // Positions 0 to 2 stay free for the piece buttons on every grid except the sell
                // table and the three selection summaries. For example, with iindex 3 the columns
                // "cnt", "MenueDesc", "OrderDate", "UserName" and "total" land at 3 to 7.
                int iindex = (uG.DataMember == TMPSELL_TABLENAME || uG.DataMember == TBLSELECTION_ORDERDATESUMMARY || uG.DataMember == TBLSELECTION_MENUESUMMARY || uG.DataMember == TBLSELECTION_USERSUMMARY) ? 0 : 3;
                // The three appearance objects come from GlobalVars.Setting, so every grid set up
                // here shares one look. The grouped branches later override the rows of band 0
                // with the header appearance, which works only because these shared values are set
                // first.
                uG.DisplayLayout.Appearance = GlobalVars.Setting.GridAppereance;
                uG.DisplayLayout.Override.RowAppearance = GlobalVars.Setting.GridRowAppereance;
                uG.DisplayLayout.Override.RowAlternateAppearance = GlobalVars.Setting.GridAlternateRowAppereance;
                // Every row starts at the configured height. The AutoFree sizing set just below
                // lets a single row grow to fit its content, for example a long item text, without
                // resizing the other rows.
                uG.DisplayLayout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;
                // With row selectors off, no selector strip sits at the left edge. Visible
                // position 0 is then the first data or button column the user sees.
                uG.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
                // SingleBand is the starting point for every grid. Only the four grouped branches
                // switch to MultiBand, so a flat grid shows no child rows even if its data source
                // has relations.
                uG.DisplayLayout.ViewStyle = ViewStyle.SingleBand;
                // ResizeAllColumns stretches or shrinks the columns to fill the grid's width. The
                // minimum and maximum widths set at the end of the method limit how far each
                // column may go.
                uG.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
                uG.DisplayLayout.Override.RowSizing = RowSizing.AutoFree;

                // The flat list is used for both the sell grid and the selection grid and shows
                // one band.
                if (uG.DataMember == TMPSELL_TABLENAME || uG.DataMember == TMPSELECTION_TABLENAME)
                {
                    uG.DisplayLayout.ViewStyle = ViewStyle.SingleBand;
                    // Band 0 of the flat list holds the raw order rows. Keys, price internals,
                    // course, seat, sale and booking fields are hidden, so only count, item, time,
                    // waiter, total and the piece controls stay in view.
                    uG.DisplayLayout.Bands[0].Columns["ID_OpenTable"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["ID_Buffetmenue"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["SellType"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["GrossPrice"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["SaleCounter"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["IsSideDishFrom"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["ProductionInfo"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["ID_BookingStatus"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["CourseNr"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["ChairNumber"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["ID_SoldCategory"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["TextEntered"].Hidden = true;


                    // wheigen & tare
                    uG.DisplayLayout.Bands[0].Columns["Weight"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["Tare"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["EnterWeight"].Hidden = true;



                    // The rebate percentage and the sale, opening and person keys are stored on
                    // each row but not shown, just as in the detail bands of the grouped views.
                    uG.DisplayLayout.Bands[0].Columns["GivenRebatePercentage"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["ID_Sale"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["ID_TableOpened"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["ID_PersonOpened"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["ID_BookingStatus"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["BuffetCategorySorter"].Hidden = true;
                    // AggregationDesc stays hidden even though it is the first sort key below. The
                    // rows keep that grouping order without its text being displayed.
                    uG.DisplayLayout.Bands[0].Columns["AggregationDesc"].Hidden = true;

                    uG.DisplayLayout.Bands[0].SortedColumns.Clear();
                    // Rows are sorted ascending by "AggregationDesc" and then by "ID_OpenTable".
                    // The sort list is cleared first so repeated calls do not add the same keys
                    // twice.
                    uG.DisplayLayout.Bands[0].SortedColumns.Add("AggregationDesc", false);
                    uG.DisplayLayout.Bands[0].SortedColumns.Add("ID_OpenTable", false);

                    #region HeaderCaption and header sorting

                    // Contact and table keys are hidden too. The table is already known from the
                    // form, so a visible key column would repeat the same value on every row.
                    uG.DisplayLayout.Bands[0].Columns["ID_Contact"].Hidden = true;

                    uG.DisplayLayout.Bands[0].Columns["ID_Table"].Hidden = true;
                    // The captions are fixed texts, and every branch repeats the same ones:
                    // "Stk.", "Artikel", "Wer", "Zeit" and "gesamt". A change of wording therefore
                    // has to be made in each branch.
                    uG.DisplayLayout.Bands[0].Columns["cnt"].Header.Caption = "Stk.";
                    uG.DisplayLayout.Bands[0].Columns["UserName"].Header.Caption = "Wer";
                    uG.DisplayLayout.Bands[0].Columns["OrderDate"].Header.Caption = "Zeit";
                    uG.DisplayLayout.Bands[0].Columns["MenueDesc"].Header.Caption = "Artikel";
                    uG.DisplayLayout.Bands[0].Columns["total"].Header.Caption = "gesamt";
                    // The pieces field gets an empty caption because it sits between the two piece
                    // buttons, at positions 0 to 2. Together the three read as one control, and no
                    // header text is needed.
                    uG.DisplayLayout.Bands[0].Columns["pcsSelected"].Header.Caption = "";

                    // The piece buttons go in front only when the grid is shifted by iindex and
                    // the booking is not for all pieces. Otherwise those columns keep their own
                    // positions.
                    if (iindex > 0 && CurrentBook != BookCategory.GetAll)
                    {
                        // Trace for the selection list with a partial booking: iindex is 3, so the
                        // all-pieces button, the pieces field and the pieces button take 0, 1 and
                        // 2. For the sell list iindex is 0, this block is skipped, and the data
                        // columns begin at 0.
                        uG.DisplayLayout.Bands[0].Columns[BTN_ALLPIECES].Header.VisiblePosition = 0;
                        uG.DisplayLayout.Bands[0].Columns["pcsSelected"].Header.VisiblePosition = 1;
                        uG.DisplayLayout.Bands[0].Columns[BTN_PIECES].Header.VisiblePosition = 2;
                    }

                    // Each data column is placed at a fixed offset from iindex, so the five always
                    // keep the order count, item, time, waiter, total. Only their starting slot
                    // moves.
                    uG.DisplayLayout.Bands[0].Columns["cnt"].Header.VisiblePosition = iindex;
                    uG.DisplayLayout.Bands[0].Columns["MenueDesc"].Header.VisiblePosition = 1 + iindex;
                    uG.DisplayLayout.Bands[0].Columns["OrderDate"].Header.VisiblePosition = 2 + iindex;
                    uG.DisplayLayout.Bands[0].Columns["UserName"].Header.VisiblePosition = 3 + iindex;
                    uG.DisplayLayout.Bands[0].Columns["total"].Header.VisiblePosition = 4 + iindex;

                    #endregion

                    #region CellAppearance

                    // Numbers are aligned right and text left, so counts and totals line up by
                    // their last digit. OrderDate gets no alignment here and keeps the grid's
                    // default.
                    uG.DisplayLayout.Bands[0].Columns["cnt"].CellAppearance.TextHAlign = HAlign.Right;
                    uG.DisplayLayout.Bands[0].Columns["MenueDesc"].CellAppearance.TextHAlign = HAlign.Left;
                    uG.DisplayLayout.Bands[0].Columns["UserName"].CellAppearance.TextHAlign = HAlign.Left;
                    uG.DisplayLayout.Bands[0].Columns["total"].CellAppearance.TextHAlign = HAlign.Right;

                    #endregion

                    #region Format

                    // "#,##0.00" shows the total with digit grouping and two decimals, so 1234.5
                    // appears as 1,234.50 in an English culture. "HH:mm" on the next line shows
                    // only the 24-hour time of the order, for example 14:05, and drops the date.
                    uG.DisplayLayout.Bands[0].Columns["total"].Format = "#,##0.00";
                    uG.DisplayLayout.Bands[0].Columns["OrderDate"].Format = "HH:mm";

                    #endregion

                    #region Cell Activation

                    // NoEdit lets these cells be clicked and selected but not typed into. The
                    // pieces field and the button columns get no activation setting here, so they
                    // keep the grid's default behaviour.
                    uG.DisplayLayout.Bands[0].Columns["cnt"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[0].Columns["MenueDesc"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[0].Columns["total"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[0].Columns["OrderDate"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[0].Columns["UserName"].CellActivation = Activation.NoEdit;
                    // The pieces field is shown only when single pieces can be picked, that is,
                    // when the booking is not for all pieces.
                    uG.DisplayLayout.Bands[0].Columns["pcsSelected"].Hidden = CurrentBook == BookCategory.GetAll;
                    #endregion
                }
                else if (uG.DataMember == TBLSELL_ORDERDATESUMMARY || uG.DataMember == TBLSELECTION_ORDERDATESUMMARY)
                {
                    #region Group
                    // Group rows share one header style with no alternation, so they stand apart
                    // from the detail rows in band 1.
                    uG.DisplayLayout.Bands[0].Override.RowAppearance = GlobalVars.Setting.GridHeaderAppereance;
                    uG.DisplayLayout.Bands[0].Override.RowAlternateAppearance = GlobalVars.Setting.GridHeaderAppereance;
                    // MultiBand is needed here so the detail rows in band 1 show under each group
                    // row. The shared setup above set SingleBand.
                    uG.DisplayLayout.ViewStyle = ViewStyle.MultiBand;

                    // OrderDate is the group key of this view. It is set to "HH:mm", captioned
                    // "Zeit" and centered, so each group row reads as one order time with its
                    // count and total beside it.
                    uG.DisplayLayout.Bands[0].Columns["OrderDate"].Header.VisiblePosition = 0;
                    uG.DisplayLayout.Bands[0].Columns["OrderDate"].Format = "HH:mm";
                    uG.DisplayLayout.Bands[0].Columns["OrderDate"].Header.Caption = "Zeit";
                    uG.DisplayLayout.Bands[0].Columns["OrderDate"].CellAppearance.TextHAlign = HAlign.Center;

                    // The group row's count and total get the same captions, alignment and number
                    // format as the flat list, so the figures in both views look alike.
                    uG.DisplayLayout.Bands[0].Columns["cnt"].Header.Caption = "Stk.";
                    uG.DisplayLayout.Bands[0].Columns["cnt"].CellAppearance.TextHAlign = HAlign.Right;

                    uG.DisplayLayout.Bands[0].Columns["total"].Header.Caption = "gesamt";
                    uG.DisplayLayout.Bands[0].Columns["total"].CellAppearance.TextHAlign = HAlign.Right;
                    uG.DisplayLayout.Bands[0].Columns["total"].Format = "#,##0.00";


                    uG.DisplayLayout.Bands[0].Columns["OrderDate"].Header.VisiblePosition = 0;
                    // The time spans two cells, so the group row lines up over the wider detail
                    // layout below.
                    uG.DisplayLayout.Bands[0].Columns["OrderDate"].ColSpan = 2;

                    // Count and total follow the two-cell time at 1 and 2. Slot 3 is left for the
                    // group button on the sell grid.
                    uG.DisplayLayout.Bands[0].Columns["cnt"].Header.VisiblePosition = 1;
                    uG.DisplayLayout.Bands[0].Columns["total"].Header.VisiblePosition = 2;

                    #region Cell Activation

                    uG.DisplayLayout.Bands[0].Columns["cnt"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[0].Columns["OrderDate"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[0].Columns["total"].CellActivation = Activation.NoEdit;

                    #endregion

                    // With a GetAll booking the group button is not moved and keeps its default
                    // position. Only a partial booking places it next to the group figures.
                    if (CurrentBook != BookCategory.GetAll)
                    {
                        // On the sell grid the group button goes after the totals. On the
                        // selection grid it goes first.
                        if (uG.DataMember == TBLSELL_ORDERDATESUMMARY)
                        {
                            uG.DisplayLayout.Bands[0].Columns[BTN_ALLORDERPIECES].Header.VisiblePosition = 3;
                        }
                        else
                        {
                            uG.DisplayLayout.Bands[0].Columns[BTN_ALLORDERPIECES].Header.VisiblePosition = 0;
                        }
                    }

                    #endregion
                    #region Details
                    // Band 1 gets the normal alternating row appearance explicitly. Detail rows
                    // then look like the flat list, while the group rows in band 0 keep the header
                    // style set above.
                    uG.DisplayLayout.Bands[1].Override.RowAppearance = GlobalVars.Setting.GridRowAppereance;
                    uG.DisplayLayout.Bands[1].Override.RowAlternateAppearance = GlobalVars.Setting.GridAlternateRowAppereance;

                    uG.DisplayLayout.Bands[1].Columns["UserName"].Header.Caption = "Wer";

                    // The detail band holds the same raw order columns as the flat list, so the
                    // same set of internal fields is hidden. That leaves item, waiter, count,
                    // total and the piece controls.
                    uG.DisplayLayout.Bands[1].Columns["ID_OpenTable"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["GrossPrice"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_Buffetmenue"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["SellType"].Hidden = true;
                    // The order time is already shown in the group row, so it is hidden in the
                    // details.
                    uG.DisplayLayout.Bands[1].Columns["OrderDate"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["SaleCounter"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["IsSideDishFrom"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ProductionInfo"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["CourseNr"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ChairNumber"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_SoldCategory"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["BuffetCategorySorter"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_Contact"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["AggregationDesc"].Hidden = true;

                    uG.DisplayLayout.Bands[1].Columns["TextEntered"].Hidden = true;

                    // wheigen & tare
                    uG.DisplayLayout.Bands[1].Columns["Weight"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["Tare"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["EnterWeight"].Hidden = true;


                    uG.DisplayLayout.Bands[1].Columns["GivenRebatePercentage"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_Sale"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_TableOpened"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_PersonOpened"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_BookingStatus"].Hidden = true;

                    uG.DisplayLayout.Bands[1].Columns["ID_Table"].Hidden = true;
                    // Band 1 gets no "Zeit" caption in this view because its OrderDate column is
                    // hidden. Only item, count and total are captioned here, and the waiter
                    // caption was set at the top of the block.
                    uG.DisplayLayout.Bands[1].Columns["cnt"].Header.Caption = "Stk.";
                    uG.DisplayLayout.Bands[1].Columns["MenueDesc"].Header.Caption = "Artikel";
                    uG.DisplayLayout.Bands[1].Columns["total"].Header.Caption = "gesamt";

                    // The detail rows use the same right and left alignment as the group row, so a
                    // detail's count sits under the group's count.
                    uG.DisplayLayout.Bands[1].Columns["cnt"].CellAppearance.TextHAlign = HAlign.Right;
                    uG.DisplayLayout.Bands[1].Columns["MenueDesc"].CellAppearance.TextHAlign = HAlign.Left;
                    uG.DisplayLayout.Bands[1].Columns["total"].CellAppearance.TextHAlign = HAlign.Right;

                    uG.DisplayLayout.Bands[1].Columns["total"].Format = "#,##0.00";

                    #region Cell Activation

                    uG.DisplayLayout.Bands[1].Columns["cnt"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["MenueDesc"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["total"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["OrderDate"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["UserName"].CellActivation = Activation.NoEdit;

                    #endregion

                    // Details under an order-time group read item, waiter, count, total at 0 to 3.
                    // With a partial booking on the sell grid the piece controls follow at 4 to 6.
                    uG.DisplayLayout.Bands[1].Columns["MenueDesc"].Header.VisiblePosition = 0;
                    uG.DisplayLayout.Bands[1].Columns["UserName"].Header.VisiblePosition = 1;
                    uG.DisplayLayout.Bands[1].Columns["cnt"].Header.VisiblePosition = 2;
                    uG.DisplayLayout.Bands[1].Columns["total"].Header.VisiblePosition = 3;

                    uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Header.Caption = "";
                    // The mask allows a single digit in the pieces field.
                    uG.DisplayLayout.Bands[1].Columns["pcsSelected"].MaskInput = "#";
                    uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Hidden = CurrentBook == BookCategory.GetAll;

                    if (CurrentBook != BookCategory.GetAll)
                    {
                        // The sell grid puts the piece buttons after "total"; the selection grid
                        // puts them first, ahead of the item.
                        if (uG.DataMember == TBLSELL_ORDERDATESUMMARY)
                        {
                            // Trace for a sell grid with a partial booking: a detail row reads
                            // item, waiter, count, total, all-pieces button, pieces field, pieces
                            // button, that is, positions 0 to 6 in that order.
                            uG.DisplayLayout.Bands[1].Columns[BTN_ALLPIECES].Header.VisiblePosition = 4;
                            uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Header.VisiblePosition = 5;
                            uG.DisplayLayout.Bands[1].Columns[BTN_PIECES].Header.VisiblePosition = 6;
                        }
                        else
                        {
                            // On the selection grid the piece controls are given slots 0 to 2,
                            // ahead of the data columns that were assigned from 0 above. The
                            // controls sit at the left, as they do in the selection flat list.
                            uG.DisplayLayout.Bands[1].Columns[BTN_ALLPIECES].Header.VisiblePosition = 0;
                            uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Header.VisiblePosition = 1;
                            uG.DisplayLayout.Bands[1].Columns[BTN_PIECES].Header.VisiblePosition = 2;

                        }
                    }
                    #endregion
                }
                else if (uG.DataMember == TBLSELL_MENUESUMMARY || uG.DataMember == TBLSELECTION_MENUESUMMARY)
                {
                    #region Group
                    // The item view's group row carries one row per item with its count and total.
                    // As in the order-time view, band 0 takes the header appearance and the grid
                    // switches to MultiBand.
                    uG.DisplayLayout.Bands[0].Override.RowAppearance = GlobalVars.Setting.GridHeaderAppereance;
                    uG.DisplayLayout.Bands[0].Override.RowAlternateAppearance = GlobalVars.Setting.GridHeaderAppereance;
                    uG.DisplayLayout.ViewStyle = ViewStyle.MultiBand;

                    // Both fields are hidden in the group row. BuffetCategorySorter is still used
                    // below as the sort key, so groups come out in category order without the key
                    // being shown.
                    uG.DisplayLayout.Bands[0].Columns["BuffetCategorySorter"].Hidden = true;
                    uG.DisplayLayout.Bands[0].Columns["ID_BuffetMenue"].Hidden = true;

                    // MenueDesc is the group key here. It gets the "Artikel" caption and left
                    // alignment like an item in the flat list, and its four-cell span is set at
                    // the end of this branch.
                    uG.DisplayLayout.Bands[0].Columns["MenueDesc"].Header.VisiblePosition = 0;
                    uG.DisplayLayout.Bands[0].Columns["MenueDesc"].Header.Caption = "Artikel";
                    uG.DisplayLayout.Bands[0].Columns["MenueDesc"].CellAppearance.TextHAlign = HAlign.Left;

                    uG.DisplayLayout.Bands[0].Columns["cnt"].Header.Caption = "Stk.";
                    uG.DisplayLayout.Bands[0].Columns["cnt"].CellAppearance.TextHAlign = HAlign.Right;

                    uG.DisplayLayout.Bands[0].Columns["total"].Header.Caption = "gesamt";
                    uG.DisplayLayout.Bands[0].Columns["total"].CellAppearance.TextHAlign = HAlign.Right;
                    uG.DisplayLayout.Bands[0].Columns["total"].Format = "#,##0.00";

                    // Group row order: item, count, total at 0 to 2. Slot 3 is left for the item
                    // group button on the sell grid.
                    uG.DisplayLayout.Bands[0].Columns["MenueDesc"].Header.VisiblePosition = 0;
                    uG.DisplayLayout.Bands[0].Columns["cnt"].Header.VisiblePosition = 1;
                    uG.DisplayLayout.Bands[0].Columns["total"].Header.VisiblePosition = 2;

                    // Details under an item group read time, waiter, count, total at 0 to 3. These
                    // positions are set before the rest of band 1 is configured.
                    uG.DisplayLayout.Bands[1].Columns["OrderDate"].Header.VisiblePosition = 0;
                    uG.DisplayLayout.Bands[1].Columns["UserName"].Header.VisiblePosition = 1;
                    uG.DisplayLayout.Bands[1].Columns["cnt"].Header.VisiblePosition = 2;
                    uG.DisplayLayout.Bands[1].Columns["total"].Header.VisiblePosition = 3;

                    #region Cell Activation

                    // Only the three visible group columns are made read-only. The hidden key and
                    // sorter columns are not touched.
                    uG.DisplayLayout.Bands[0].Columns["cnt"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[0].Columns["MenueDesc"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[0].Columns["total"].CellActivation = Activation.NoEdit;


                    #endregion

                    // Clearing first leaves BuffetCategorySorter as the only sort key of band 0.
                    // The false argument makes the sort ascending.
                    uG.DisplayLayout.Bands[0].SortedColumns.Clear();
                    // Groups are ordered by the buffet category sort key, which is hidden in this
                    // band.
                    uG.DisplayLayout.Bands[0].SortedColumns.Add("BuffetCategorySorter", false);

                    // The item group button BTN_ALLMENUEPIECES follows the same placement rule as
                    // in the order-time view, with its own column name.
                    if (CurrentBook != BookCategory.GetAll)
                    {
                        if (uG.DataMember == TBLSELL_MENUESUMMARY)
                        {
                            uG.DisplayLayout.Bands[0].Columns[BTN_ALLMENUEPIECES].Header.VisiblePosition = 3;
                        }
                        else
                        {
                            uG.DisplayLayout.Bands[0].Columns[BTN_ALLMENUEPIECES].Header.VisiblePosition = 0;
                        }
                    }

                    #endregion
                    #region Details

                    // Band 1 returns to the normal alternating row look, so the detail rows differ
                    // from the header-styled item rows above them.
                    uG.DisplayLayout.Bands[1].Override.RowAppearance = GlobalVars.Setting.GridRowAppereance;
                    uG.DisplayLayout.Bands[1].Override.RowAlternateAppearance = GlobalVars.Setting.GridAlternateRowAppereance;

                    uG.DisplayLayout.Bands[1].Columns["UserName"].Header.Caption = "Wer";

                    // The same internal fields as in the other detail bands are hidden. The item
                    // hide that follows is the only one that differs from the order-time view.
                    uG.DisplayLayout.Bands[1].Columns["ID_OpenTable"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["GrossPrice"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_Buffetmenue"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["SellType"].Hidden = true;
                    // The item is already shown in the group row, so it is hidden in the details.
                    uG.DisplayLayout.Bands[1].Columns["MenueDesc"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["SaleCounter"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["IsSideDishFrom"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ProductionInfo"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["CourseNr"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ChairNumber"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_SoldCategory"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["BuffetCategorySorter"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_Contact"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["AggregationDesc"].Hidden = true;

                    uG.DisplayLayout.Bands[1].Columns["TextEntered"].Hidden = true;

                    // wheigen & tare
                    uG.DisplayLayout.Bands[1].Columns["Weight"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["Tare"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["EnterWeight"].Hidden = true;


                    uG.DisplayLayout.Bands[1].Columns["GivenRebatePercentage"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_Sale"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_TableOpened"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_PersonOpened"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_BookingStatus"].Hidden = true;

                    uG.DisplayLayout.Bands[1].Columns["ID_Table"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["cnt"].Header.Caption = "Stk.";
                    // "Zeit" is captioned here because OrderDate stays visible in these details
                    // and is their first column, unlike in the order-time view.
                    uG.DisplayLayout.Bands[1].Columns["OrderDate"].Header.Caption = "Zeit";
                    uG.DisplayLayout.Bands[1].Columns["total"].Header.Caption = "gesamt";

                    uG.DisplayLayout.Bands[1].Columns["cnt"].CellAppearance.TextHAlign = HAlign.Right;
                    uG.DisplayLayout.Bands[1].Columns["MenueDesc"].CellAppearance.TextHAlign = HAlign.Left;
                    uG.DisplayLayout.Bands[1].Columns["total"].CellAppearance.TextHAlign = HAlign.Right;

                    uG.DisplayLayout.Bands[1].Columns["total"].Format = "#,##0.00";
                    // Detail times use "HH:mm", the same as in the flat list, so an order placed
                    // at 9:05 shows as 09:05.
                    uG.DisplayLayout.Bands[1].Columns["OrderDate"].Format = "HH:mm";

                    #region Cell Activation

                    // MenueDesc is set to NoEdit even though it is hidden in this band. The
                    // read-only set stays the same across all detail bands.
                    uG.DisplayLayout.Bands[1].Columns["cnt"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["MenueDesc"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["total"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["OrderDate"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["UserName"].CellActivation = Activation.NoEdit;

                    #endregion

                    uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Header.Caption = "";
                    uG.DisplayLayout.Bands[1].Columns["pcsSelected"].MaskInput = "#";
                    // As in the other detail bands, the pieces field is visible only for partial
                    // bookings. The mask above allows one digit to be typed into it.
                    uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Hidden = CurrentBook == BookCategory.GetAll;

                    if (CurrentBook != BookCategory.GetAll)
                    {
                        if (uG.DataMember == TBLSELL_MENUESUMMARY)
                        {
                            // Sell grid with a partial booking: the piece controls follow the
                            // total at 4 to 6, after time, waiter, count and total.
                            uG.DisplayLayout.Bands[1].Columns[BTN_ALLPIECES].Header.VisiblePosition = 4;
                            uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Header.VisiblePosition = 5;
                            uG.DisplayLayout.Bands[1].Columns[BTN_PIECES].Header.VisiblePosition = 6;
                        }
                        else
                        {
                            uG.DisplayLayout.Bands[1].Columns[BTN_ALLPIECES].Header.VisiblePosition = 0;
                            uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Header.VisiblePosition = 1;
                            uG.DisplayLayout.Bands[1].Columns[BTN_PIECES].Header.VisiblePosition = 2;
                        }
                    }
                    #endregion

                    // The item text spans four cells so the group name covers the detail columns
                    // beneath it.
                    uG.DisplayLayout.Bands[0].Columns["MenueDesc"].ColSpan = 4;
                }

                else if (uG.DataMember == TBLSELL_USERSUMMARY || uG.DataMember == TBLSELECTION_USERSUMMARY)
                {
                    #region Group
                    // The waiter view's group row holds one row per user with the count and total
                    // of that user's orders. It takes the header appearance and switches the grid
                    // to MultiBand.
                    uG.DisplayLayout.Bands[0].Override.RowAppearance = GlobalVars.Setting.GridHeaderAppereance;
                    uG.DisplayLayout.Bands[0].Override.RowAlternateAppearance = GlobalVars.Setting.GridHeaderAppereance;
                    uG.DisplayLayout.ViewStyle = ViewStyle.MultiBand;

                    // UserName is the group key. It is captioned "Wer", centered and made to span
                    // two cells like the time in the order-time view, so count and total sit at 1
                    // and 2.
                    uG.DisplayLayout.Bands[0].Columns["UserName"].Header.VisiblePosition = 0;
                    uG.DisplayLayout.Bands[0].Columns["UserName"].Header.Caption = "Wer";
                    uG.DisplayLayout.Bands[0].Columns["UserName"].CellAppearance.TextHAlign = HAlign.Center;

                    uG.DisplayLayout.Bands[0].Columns["cnt"].Header.Caption = "Stk.";
                    uG.DisplayLayout.Bands[0].Columns["cnt"].CellAppearance.TextHAlign = HAlign.Right;

                    uG.DisplayLayout.Bands[0].Columns["total"].Header.Caption = "gesamt";
                    uG.DisplayLayout.Bands[0].Columns["total"].CellAppearance.TextHAlign = HAlign.Right;
                    uG.DisplayLayout.Bands[0].Columns["total"].Format = "#,##0.00";

                    uG.DisplayLayout.Bands[0].Columns["UserName"].Header.VisiblePosition = 0;
                    // The two-cell span widens the waiter cell so the group row lines up over the
                    // wider detail row below, in the same way as the time group.
                    uG.DisplayLayout.Bands[0].Columns["UserName"].ColSpan = 2;

                    uG.DisplayLayout.Bands[0].Columns["cnt"].Header.VisiblePosition = 1;
                    uG.DisplayLayout.Bands[0].Columns["total"].Header.VisiblePosition = 2;

                    #region Cell Activation

                    uG.DisplayLayout.Bands[0].Columns["cnt"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[0].Columns["UserName"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[0].Columns["total"].CellActivation = Activation.NoEdit;


                    #endregion

                    // The waiter group button BTN_ALLUSERPIECES goes to slot 3 on the sell grid
                    // and slot 0 on the selection grid, for partial bookings only.
                    if (CurrentBook != BookCategory.GetAll)
                    {
                        if (uG.DataMember == TBLSELL_USERSUMMARY)
                        {
                            uG.DisplayLayout.Bands[0].Columns[BTN_ALLUSERPIECES].Header.VisiblePosition = 3;
                        }
                        else
                        {
                            uG.DisplayLayout.Bands[0].Columns[BTN_ALLUSERPIECES].Header.VisiblePosition = 0;
                        }
                    }
                    #endregion
                    #region Details

                    // The detail band takes the normal alternating row appearance so it stands
                    // apart from the header-styled waiter rows.
                    uG.DisplayLayout.Bands[1].Override.RowAppearance = GlobalVars.Setting.GridRowAppereance;
                    uG.DisplayLayout.Bands[1].Override.RowAlternateAppearance = GlobalVars.Setting.GridAlternateRowAppereance;

                    // In the waiter view the detail rows show item, time, count and total. Only
                    // the item needs its caption set here, and time, count and total are captioned
                    // below.
                    uG.DisplayLayout.Bands[1].Columns["MenueDesc"].Header.Caption = "Artikel";

                    // The same internal fields are hidden as in the other detail bands. UserName
                    // is added to them because the group row already shows the waiter.
                    uG.DisplayLayout.Bands[1].Columns["ID_OpenTable"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["GrossPrice"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_Buffetmenue"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["SellType"].Hidden = true;
                    // The waiter is already shown in the group row, so it is hidden in the
                    // details.
                    uG.DisplayLayout.Bands[1].Columns["UserName"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["SaleCounter"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["IsSideDishFrom"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ProductionInfo"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["CourseNr"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ChairNumber"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_SoldCategory"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["BuffetCategorySorter"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_Contact"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["AggregationDesc"].Hidden = true;

                    uG.DisplayLayout.Bands[1].Columns["TextEntered"].Hidden = true;

                    // wheigen & tare
                    uG.DisplayLayout.Bands[1].Columns["Weight"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["Tare"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["EnterWeight"].Hidden = true;


                    uG.DisplayLayout.Bands[1].Columns["GivenRebatePercentage"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_Sale"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_TableOpened"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_PersonOpened"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_BookingStatus"].Hidden = true;

                    uG.DisplayLayout.Bands[1].Columns["ID_Table"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["cnt"].Header.Caption = "Stk.";
                    // "Zeit" is set because OrderDate stays visible in these details, at position
                    // 1, right after the item.
                    uG.DisplayLayout.Bands[1].Columns["OrderDate"].Header.Caption = "Zeit";
                    uG.DisplayLayout.Bands[1].Columns["total"].Header.Caption = "gesamt";

                    uG.DisplayLayout.Bands[1].Columns["cnt"].CellAppearance.TextHAlign = HAlign.Right;
                    uG.DisplayLayout.Bands[1].Columns["MenueDesc"].CellAppearance.TextHAlign = HAlign.Left;
                    uG.DisplayLayout.Bands[1].Columns["total"].CellAppearance.TextHAlign = HAlign.Right;

                    uG.DisplayLayout.Bands[1].Columns["total"].Format = "#,##0.00";
                    uG.DisplayLayout.Bands[1].Columns["OrderDate"].Format = "HH:mm";

                    #region Cell Activation

                    uG.DisplayLayout.Bands[1].Columns["cnt"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["MenueDesc"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["total"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["OrderDate"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["UserName"].CellActivation = Activation.NoEdit;

                    #endregion

                    // Details under a waiter group read item, time, count, total at 0 to 3. The
                    // piece controls follow at 4 to 6 on the sell grid, or take 0 to 2 on the
                    // selection grid.
                    uG.DisplayLayout.Bands[1].Columns["MenueDesc"].Header.VisiblePosition = 0;
                    uG.DisplayLayout.Bands[1].Columns["OrderDate"].Header.VisiblePosition = 1;
                    uG.DisplayLayout.Bands[1].Columns["cnt"].Header.VisiblePosition = 2;
                    uG.DisplayLayout.Bands[1].Columns["total"].Header.VisiblePosition = 3;

                    // The pieces field keeps a blank caption between its two buttons. Its
                    // visibility follows the booking category, as in the other views.
                    uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Header.Caption = "";
                    uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Hidden = CurrentBook == BookCategory.GetAll;

                    if (CurrentBook != BookCategory.GetAll)
                    {
                        if (uG.DataMember == TBLSELL_USERSUMMARY)
                        {
                            // Trace for a partial booking on the sell grid: item 0, time 1, count
                            // 2, total 3, all-pieces button 4, pieces field 5, pieces button 6.
                            uG.DisplayLayout.Bands[1].Columns[BTN_ALLPIECES].Header.VisiblePosition = 4;
                            uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Header.VisiblePosition = 5;
                            uG.DisplayLayout.Bands[1].Columns[BTN_PIECES].Header.VisiblePosition = 6;
                        }
                        else
                        {
                            uG.DisplayLayout.Bands[1].Columns[BTN_ALLPIECES].Header.VisiblePosition = 0;
                            uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Header.VisiblePosition = 1;
                            uG.DisplayLayout.Bands[1].Columns[BTN_PIECES].Header.VisiblePosition = 2;
                        }
                    }
                    #endregion
                }

                else if (uG.DataMember == TBLSELL_CHAIRSUMMARY || uG.DataMember == TBLSELECTION_CHAIRSUMMARY)
                {
                    #region Group
                    // The seat view groups by ChairNumber. Band 0 takes the header appearance and
                    // the grid switches to MultiBand, as in the other grouped views.
                    uG.DisplayLayout.Bands[0].Override.RowAppearance = GlobalVars.Setting.GridHeaderAppereance;
                    uG.DisplayLayout.Bands[0].Override.RowAlternateAppearance = GlobalVars.Setting.GridHeaderAppereance;
                    uG.DisplayLayout.ViewStyle = ViewStyle.MultiBand;
                    // The seat number is hidden in the flat list, so it is shown again here
                    // because it is the group key.
                    uG.DisplayLayout.Bands[0].Columns["ChairNumber"].Hidden = false;
                    // The seat is placed first, captioned "Sessel" and centered. With its two-cell
                    // span set below, count and total land at 1 and 2.
                    uG.DisplayLayout.Bands[0].Columns["ChairNumber"].Header.VisiblePosition = 0;
                    uG.DisplayLayout.Bands[0].Columns["ChairNumber"].Header.Caption = "Sessel";
                    uG.DisplayLayout.Bands[0].Columns["ChairNumber"].CellAppearance.TextHAlign = HAlign.Center;

                    uG.DisplayLayout.Bands[0].Columns["cnt"].Header.Caption = "Stk.";
                    uG.DisplayLayout.Bands[0].Columns["cnt"].CellAppearance.TextHAlign = HAlign.Right;

                    uG.DisplayLayout.Bands[0].Columns["total"].Header.Caption = "gesamt";
                    uG.DisplayLayout.Bands[0].Columns["total"].CellAppearance.TextHAlign = HAlign.Right;
                    uG.DisplayLayout.Bands[0].Columns["total"].Format = "#,##0.00";

                    // The seat cell spans two cells so the group row lines up over the wider
                    // detail row below, matching the time and waiter group rows.
                    uG.DisplayLayout.Bands[0].Columns["ChairNumber"].ColSpan = 2;

                    uG.DisplayLayout.Bands[0].Columns["cnt"].Header.VisiblePosition = 1;
                    uG.DisplayLayout.Bands[0].Columns["total"].Header.VisiblePosition = 2;

                    #region Cell Activation

                    uG.DisplayLayout.Bands[0].Columns["cnt"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[0].Columns["ChairNumber"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[0].Columns["total"].CellActivation = Activation.NoEdit;


                    #endregion

                    // The seat group button BTN_ALLCHAIRPIECES follows the same rule: slot 3 after
                    // the totals on the sell grid, slot 0 on the selection grid, and only for
                    // partial bookings.
                    if (CurrentBook != BookCategory.GetAll)
                    {
                        if (uG.DataMember == TBLSELL_CHAIRSUMMARY)
                        {
                            uG.DisplayLayout.Bands[0].Columns[BTN_ALLCHAIRPIECES].Header.VisiblePosition = 3;
                        }
                        else
                        {
                            uG.DisplayLayout.Bands[0].Columns[BTN_ALLCHAIRPIECES].Header.VisiblePosition = 0;
                        }
                    }
                    #endregion
                    #region Details

                    // Detail rows under a seat get the normal alternating appearance, so they
                    // differ from the header-styled seat rows.
                    uG.DisplayLayout.Bands[1].Override.RowAppearance = GlobalVars.Setting.GridRowAppereance;
                    uG.DisplayLayout.Bands[1].Override.RowAlternateAppearance = GlobalVars.Setting.GridAlternateRowAppereance;

                    uG.DisplayLayout.Bands[1].Columns["MenueDesc"].Header.Caption = "Artikel";

                    uG.DisplayLayout.Bands[1].Columns["ID_OpenTable"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["GrossPrice"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_Buffetmenue"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["SellType"].Hidden = true;
                    // In the seat view the waiter is hidden in the details as well, so a detail
                    // row shows only item, time, count and total, plus the piece controls when a
                    // partial booking is active.
                    uG.DisplayLayout.Bands[1].Columns["UserName"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["SaleCounter"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["IsSideDishFrom"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ProductionInfo"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["CourseNr"].Hidden = true;
                    // The seat is already shown in the group row, so it is hidden in the details.
                    uG.DisplayLayout.Bands[1].Columns["ChairNumber"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_SoldCategory"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["BuffetCategorySorter"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_Contact"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["AggregationDesc"].Hidden = true;

                    uG.DisplayLayout.Bands[1].Columns["TextEntered"].Hidden = true;

                    // wheigen & tare
                    uG.DisplayLayout.Bands[1].Columns["Weight"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["Tare"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["EnterWeight"].Hidden = true;


                    uG.DisplayLayout.Bands[1].Columns["GivenRebatePercentage"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_Sale"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_TableOpened"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_PersonOpened"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["ID_BookingStatus"].Hidden = true;

                    uG.DisplayLayout.Bands[1].Columns["ID_Table"].Hidden = true;
                    uG.DisplayLayout.Bands[1].Columns["cnt"].Header.Caption = "Stk.";
                    // "Zeit" is captioned because the time stays visible in the seat details, at
                    // position 1 after the item.
                    uG.DisplayLayout.Bands[1].Columns["OrderDate"].Header.Caption = "Zeit";
                    uG.DisplayLayout.Bands[1].Columns["total"].Header.Caption = "gesamt";

                    uG.DisplayLayout.Bands[1].Columns["cnt"].CellAppearance.TextHAlign = HAlign.Right;
                    uG.DisplayLayout.Bands[1].Columns["MenueDesc"].CellAppearance.TextHAlign = HAlign.Left;
                    uG.DisplayLayout.Bands[1].Columns["total"].CellAppearance.TextHAlign = HAlign.Right;

                    uG.DisplayLayout.Bands[1].Columns["total"].Format = "#,##0.00";
                    uG.DisplayLayout.Bands[1].Columns["OrderDate"].Format = "HH:mm";

                    #region Cell Activation

                    uG.DisplayLayout.Bands[1].Columns["cnt"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["MenueDesc"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["total"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["OrderDate"].CellActivation = Activation.NoEdit;
                    uG.DisplayLayout.Bands[1].Columns["UserName"].CellActivation = Activation.NoEdit;

                    #endregion

                    // Details under a seat read item, time, count, total at 0 to 3, the same order
                    // as in the waiter view.
                    uG.DisplayLayout.Bands[1].Columns["MenueDesc"].Header.VisiblePosition = 0;
                    uG.DisplayLayout.Bands[1].Columns["OrderDate"].Header.VisiblePosition = 1;
                    uG.DisplayLayout.Bands[1].Columns["cnt"].Header.VisiblePosition = 2;
                    uG.DisplayLayout.Bands[1].Columns["total"].Header.VisiblePosition = 3;

                    uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Header.Caption = "";
                    uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Hidden = CurrentBook == BookCategory.GetAll;

                    if (CurrentBook != BookCategory.GetAll)
                    {
                        if (uG.DataMember == TBLSELL_CHAIRSUMMARY)
                        {
                            // Sell grid with a partial booking: the piece controls take 4 to 6
                            // after the total. On the selection grid they take 0 to 2 at the left.
                            uG.DisplayLayout.Bands[1].Columns[BTN_ALLPIECES].Header.VisiblePosition = 4;
                            uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Header.VisiblePosition = 5;
                            uG.DisplayLayout.Bands[1].Columns[BTN_PIECES].Header.VisiblePosition = 6;
                        }
                        else
                        {
                            uG.DisplayLayout.Bands[1].Columns[BTN_ALLPIECES].Header.VisiblePosition = 0;
                            uG.DisplayLayout.Bands[1].Columns["pcsSelected"].Header.VisiblePosition = 1;
                            uG.DisplayLayout.Bands[1].Columns[BTN_PIECES].Header.VisiblePosition = 2;
                        }
                    }
                    #endregion
                }
                #region SummaryFooter

                // The sum row is added only while band 0 has no summaries, so calling this again
                // on the same grid does not stack a second "Gesamt" row.
                if (uG.Rows.Band.Summaries.Count == 0)
                {
                    // The sum is taken over "total" of the top band, so in the grouped views it
                    // adds up the group rows, not the detail rows.
                    UltraGridColumn column = uG.Rows.Band.Columns["total"];
                    // A grid whose DataMember matches none of the branches still gets the shared
                    // setup, this sum row and the width bounds. The key "Gesamt" names the summary
                    // within the band's summary collection.
                    SummarySettings summarySettings = uG.Rows.Band.Summaries.Add("Gesamt", SummaryType.Sum, column);
                    // The summary row takes its own appearance from the settings, so it stands
                    // apart from both the detail rows and the header-styled group rows.
                    summarySettings.Appearance = GlobalVars.Setting.GridSummaryAppereance;
                    // BottomFixed keeps the sum visible at the foot of the grid while the rows
                    // scroll.
                    summarySettings.SummaryDisplayArea = SummaryDisplayAreas.BottomFixed;

                    // With the footer caption hidden, only the summed value is shown at the foot
                    // of the grid, and no label row appears above it.
                    uG.DisplayLayout.Override.SummaryFooterCaptionVisible = DefaultableBoolean.False;
                    // The sum uses the same pattern as the total column. For example, group totals
                    // of 1000, 234.5 and 0.25 add up to 1234.75, which shows as 1,234.75 in an
                    // English culture.
                    summarySettings.DisplayFormat = "{0:#,##0.00}";
                    // The tooltip labels the sum, because the footer caption that would otherwise
                    // name it is hidden.
                    summarySettings.ToolTipText = "Summe";

                    // The sum is drawn five points larger than the default grid font.
                    uG.DisplayLayout.Override.SummaryValueAppearance.FontData.SizeInPoints = GlobalVars.Setting.DefaultGridFont.SizeInPoints + 5;
                }

                #endregion

                #region Width Layout
                // On a main form at least 1200 wide the columns get 75 to 100; narrower forms get
                // 50 to 75.
                int iMinWidth = GlobalVars.MainFormWidth >= 1200 ? 75 : 50;
                // Trace: a main form 1024 wide gives 50 and 75, and one 1280 wide gives 75 and
                // 100. These two bounds feed every column below except the count column, which has
                // its own fixed bounds.
                int iMaxWidth = GlobalVars.MainFormWidth >= 1200 ? 100 : 75;

                // Width bounds are applied to every band that has the column, so group rows and
                // detail rows get the same limits.
                foreach (UltraGridBand band in uG.DisplayLayout.Bands)
                {
                    // Each column is checked with Exists before use, so bands that lack a column,
                    // such as group bands without the pieces field, are skipped and do not throw.
                    if (band.Columns.Exists("cnt"))
                    {
                        // The count column keeps 50 to 100 whatever the form width.
                        band.Columns["cnt"].MinWidth = 50;
                        band.Columns["cnt"].MaxWidth = 100;
                    }

                    if (band.Columns.Exists("total"))
                    {
                        // Total has its own upper bound of 150 on any form width. On a 1024-wide
                        // form it ranges from 50 to 150, so large sums have room.
                        band.Columns["total"].MinWidth = iMinWidth;
                        band.Columns["total"].MaxWidth = 150;
                    }
                    if (band.Columns.Exists("OrderDate"))
                    {
                        // Time and waiter share the same bounds. On a narrow form each stays
                        // between 50 and 75, which leaves the remaining width to the item text.
                        band.Columns["OrderDate"].MinWidth = iMinWidth;
                        band.Columns["OrderDate"].MaxWidth = iMaxWidth;
                    }
                    if (band.Columns.Exists("UserName"))
                    {
                        band.Columns["UserName"].MinWidth = iMinWidth;
                        band.Columns["UserName"].MaxWidth = iMaxWidth;
                    }
                    if (band.Columns.Exists("pcsSelected"))
                    {
                        // The pieces field gets the same bounds as time and waiter, although it
                        // holds at most one digit where the mask is set.
                        band.Columns["pcsSelected"].MinWidth = iMinWidth;
                        band.Columns["pcsSelected"].MaxWidth = iMaxWidth;
                    }
                    if (band.Columns.Exists("MenueDesc"))
                    {
                        // The item text gets the larger bound as its minimum, so it stays at least
                        // as wide as the time and waiter columns.
                        band.Columns["MenueDesc"].MinWidth = iMaxWidth;
                    }
                    if (band.Columns.Exists(BTN_ALLPIECES))
                    {
                        // The minimum is cleared before the maximum is set, so the maximum is
                        // never set below a minimum left from an earlier call. The minimum is then
                        // raised to the same value, so the button column gets a fixed width.
                        band.Columns[BTN_ALLPIECES].MinWidth = 0;
                        band.Columns[BTN_ALLPIECES].MaxWidth = iMinWidth;
                        band.Columns[BTN_ALLPIECES].MinWidth = iMinWidth;
                    }
                    if (band.Columns.Exists(BTN_PIECES))
                    {
                        // The pieces button gets the same fixed width as the all-pieces button: 75
                        // on a form at least 1200 wide and 50 on a narrower one.
                        band.Columns[BTN_PIECES].MinWidth = 0;
                        band.Columns[BTN_PIECES].MaxWidth = iMinWidth;
                        band.Columns[BTN_PIECES].MinWidth = iMinWidth;

                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Errors are logged rather than thrown, so a missing column name leaves the grid
                // partly set up instead of closing the dialog.
                Log.LogError(ex, Privitix.Languages.Resources.Error_Message + " uG_InitializeLayout", true);
            }
        }
    }
}
