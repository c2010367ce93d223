/*
 * Builds the button grids of the main form and handles clicks on its category control.
 * CreateButtons picks the bottom function buttons from global settings and the current user's
 * authorization bitmask. It gives each button a grid cell index, sizes ucButtons from the last
 * index used and then hands the list to the control. In self-service mode it instead builds one
 * button per configured location. CreateBillingButtons and CreateRebateButtons load their button
 * lists from GlobalVars.DataBase and size their controls from them. The category click handler
 * records the chosen category, resizes the category control for the active layout and rebuilds the
 * item category buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using touchme;
using privitix.forms;
using cardsandkeys;
using privitix.classes;
using privitix.classes.entity;
using Privitix.Languages;

namespace privitix
{
    public partial class frmTouchMe : Form
    {
        #region creating menu

        /// <summary>
        /// Fills ucButtons with the function menu and builds nothing when UseDispensingSystemIn is
        /// set. Positions are cell indices in a grid ucButtons.Columns wide, counted row by row.
        /// The local p always holds the next free cell, and each 2-wide button moves it on by 2, so
        /// the order of the blocks below is the order on screen. The grid height is worked out from
        /// p at the end, so any new button must also advance p, or it can fall outside the computed
        /// rows.
        /// </summary>
        private void CreateButtons(int iButtonCategory = 1)
        {
            Log.LogInfo("CreateButtons", Name);

            // With the dispensing system active the menu stays empty; CreateBillingButtons makes
            // the same check.
            if (!GlobalVars.Setting.UseDispensingSystemIn)
            {
                // Collects the buttons in display order; the list reaches ucButtons only after the
                // final row count is known.
                List<TouchButton> l = new List<TouchButton>();

                // Staff mode builds the function grid here; the else branch builds self-service
                // location buttons instead.
                if (!GlobalVars.Setting.SelfService)
                {
                    TouchButton tb;
                    // Next free grid cell. With ucButtons.Columns = 10, cells 0-9 form the first
                    // row, 10-19 the second, and so on.
                    int p = 0;

                    // Mobile hosts skip the receipt buttons here and the whole management block
                    // further down. They end up with only the three data buttons and Ende.
                    if (!GlobalVars.Setting.IsMobileHost)
                    {
                        // On non-mobile hosts the reprint button always takes cells 0-1, the start
                        // of the grid.
                        tb = new TouchButton
                        {
                            ID = (int)GlobalVars.ButtonActions.Info,
                            Description = "Beleg\nnachdrucken",
                            Position = p,
                            ImageFileName = "00000",
                            BackColor = GlobalVars.ControlSetting.PrintColor,
                            LeaveColor = GlobalVars.ControlSetting.PrintColor,
                            Columns = 2,
                            Rows = 1
                        };
                        l.Add(tb);
                        p = p + 2;

                        // The repeat button appears once if either cashless payment control exists
                        // and supports repeat; a null control counts as unsupported, so the
                        // property is never read on null.
                        if ((ucCashlessPayment != null && ucCashlessPayment.RepeatSupported) || (ucCashlessPayment2 != null && ucCashlessPayment2.RepeatSupported))
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.RepeatTerminalReceipt,
                                Description = GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.RepeatTerminalReceipt),
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.PrintColor,
                                LeaveColor = GlobalVars.ControlSetting.PrintColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                    }
                    // This button and the two data transfer buttons after it are added for every
                    // staff host, mobile or not.
                    tb = new TouchButton
                    {
                        ID = (int)GlobalVars.ButtonActions.SyncData,
                        Description = "Daten Sync",
                        Position = p,
                        ImageFileName = "00000",
                        BackColor = GlobalVars.ControlSetting.TransferColor,
                        LeaveColor = GlobalVars.ControlSetting.TransferColor,
                        Columns = 2,
                        Rows = 1
                    };
                    l.Add(tb);
                    p = p + 2;

                    tb = new TouchButton
                    {
                        ID = (int)GlobalVars.ButtonActions.RefreshData,
                        Description = "Einstellungen\nKassa",
                        Position = p,
                        ImageFileName = "00000",
                        BackColor = GlobalVars.ControlSetting.TransferColor,
                        LeaveColor = GlobalVars.ControlSetting.TransferColor,
                        Columns = 2,
                        Rows = 1
                    };
                    l.Add(tb);
                    p = p + 2;

                    tb = new TouchButton
                    {
                        ID = (int)GlobalVars.ButtonActions.CompleteDataSync,
                        Description = "Daten\nsenden",
                        Position = p,
                        ImageFileName = "00000",
                        BackColor = GlobalVars.ControlSetting.TransferColor,
                        LeaveColor = GlobalVars.ControlSetting.TransferColor,
                        Columns = 2,
                        Rows = 1
                    };
                    l.Add(tb);
                    p = p + 2;

                    // Every button from here to the end of this block is left out on mobile hosts.
                    if (!GlobalVars.Setting.IsMobileHost)
                    {
                        if (GlobalVars.Setting.GetWebShopRoute)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.GetWebShopRoute,
                                Description = GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.GetWebShopRoute),
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.TransferColor,
                                LeaveColor = GlobalVars.ControlSetting.TransferColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        if (GlobalVars.Setting.AllowPosExport)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.PosExport,
                                Description = "Export",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.TransferColor,
                                LeaveColor = GlobalVars.ControlSetting.TransferColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p += 2;
                        }

                        // SetOffline is shown to every non-mobile staff host, with no setting or
                        // authorization check.
                        tb = new TouchButton
                        {
                            ID = (int)GlobalVars.ButtonActions.SetOffline,
                            Description = GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.SetOffline),
                            Position = p,
                            ImageFileName = "00000",
                            BackColor = GlobalVars.ControlSetting.TransferColor,
                            LeaveColor = GlobalVars.ControlSetting.TransferColor,
                            Columns = 2,
                            Rows = 1
                        };
                        l.Add(tb);
                        p += 2;

                        // Shown only when history backup is on, at least one error has been
                        // counted and the user has the Lager bit. Every authorization check in
                        // this method tests one bit of the long UserAuthorization mask: a nonzero
                        // AND with the AuthLevel flag means granted.
                        if (GlobalVars.Setting.BackupOpenTableHistory && GlobalVars.Setting.BackupOpenTableHistoryFoundErrorsCount > 0 && (GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.Lager) > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.TableCustomerHistory,
                                Description = GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.TableCustomerHistory),
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.TransferColor,
                                LeaveColor = GlobalVars.ControlSetting.TransferColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p += 2;
                        }

                        // CardType is lowercased before the compare, so any casing of nfc matches.
                        // This test button is one cell wide and advances p by only 1, which can
                        // leave p partway through a pair.
                        if (GlobalVars.Setting.CardType.ToLower() == "nfc")
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.CardTest,
                                Description = "Test Leser",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.Setting.HTMLButtonBackColor,
                                LeaveColor = GlobalVars.Setting.HTMLButtonBackColor,
                                Columns = 1,
                                Rows = 1
                            };
                            l.Add(tb);
                            p += 1;
                        }

                        // Pads p to the start of the next row so the following groups begin on a
                        // fresh line. Example with 10 columns: after the card test p might be 13;
                        // 13 % 10 = 3, so p becomes 13 + 7 = 20. When p is already at a row start,
                        // it does not change.
                        if (p % ucButtons.Columns > 0)
                            p = p + (ucButtons.Columns - p % ucButtons.Columns);

                        // SammelRechnung and PaymentCategory share the Storno bit with the cancel
                        // buttons further down.
                        if ((GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.Storno) > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.SammelRechnung,
                                Description = GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.SammelRechnung),
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.PrintColor,
                                LeaveColor = GlobalVars.ControlSetting.PrintColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;

                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.PaymentCategory,
                                Description = GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.PaymentCategory),
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.PrintColor,
                                LeaveColor = GlobalVars.ControlSetting.PrintColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        // A limit of 1 or less hides the bill repeat button.
                        if (GlobalVars.Setting.MaxBillRepeats > 1)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.BillRepeater,
                                Description = GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.BillRepeater),
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.PrintColor,
                                LeaveColor = GlobalVars.ControlSetting.PrintColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p += 2;
                        }

                        // The three stock buttons are each gated by their own authorization bit
                        // and all use StockColor.
                        if ((GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.Wareneingang) > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.GoodsIn,
                                Description = "Wareneingang",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.StockColor,
                                LeaveColor = GlobalVars.ControlSetting.StockColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        if ((GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.Umlagern) > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.StockTransport,
                                Description = "Umlagern",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.StockColor,
                                LeaveColor = GlobalVars.ControlSetting.StockColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        if ((GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.Stock) > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.Stock,
                                Description = "Lager",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.StockColor,
                                LeaveColor = GlobalVars.ControlSetting.StockColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        // HasPreorder alone controls Bestellungen; no authorization bit is
                        // checked.
                        if (GlobalVars.Setting.HasPreorder)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.PreOrder,
                                Description = "Bestellungen",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.Setting.HTMLButtonBackColor,
                                LeaveColor = GlobalVars.Setting.HTMLButtonBackColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        // Each loss button needs PermitLoss plus its own bit. Besides its ID, each
                        // carries the matching LossOption as a numeric string in Tag.
                        if (GlobalVars.Setting.PermitLoss && (GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.LossIntern) > 0)
                        {
                            // Only this first loss button pads to a new row, so the loss group
                            // starts at column 0 whenever Intern is shown. Without Intern, the
                            // remaining loss buttons follow straight on from the previous button.
                            if (p % ucButtons.Columns > 0)
                                p = p + (ucButtons.Columns - p % ucButtons.Columns);

                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.Loss,
                                Tag = ((int)GlobalVars.LossOption.Intern).ToString(),
                                Description = "Intern",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.SoldCategoryColor,
                                LeaveColor = GlobalVars.ControlSetting.SoldCategoryColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        // Bruch, Mitarbeiter, Einladung and Chef follow the Intern pattern, each
                        // with its own bit and LossOption, and take consecutive cells.
                        if (GlobalVars.Setting.PermitLoss && (GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.LossBruch) > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.LossBruch,
                                Tag = ((int)GlobalVars.LossOption.Bruch).ToString(),
                                Description = "Bruch",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.SoldCategoryColor,
                                LeaveColor = GlobalVars.ControlSetting.SoldCategoryColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        if (GlobalVars.Setting.PermitLoss && (GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.LossEmployee) > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.LossEmployee,
                                Tag = ((int)GlobalVars.LossOption.Employee).ToString(),
                                Description = "Mitarbeiter",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.SoldCategoryColor,
                                LeaveColor = GlobalVars.ControlSetting.SoldCategoryColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        if (GlobalVars.Setting.PermitLoss && (GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.LossInvite) > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.LossInvite,
                                Tag = ((int)GlobalVars.LossOption.Invite).ToString(),
                                Description = "Einladung",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.SoldCategoryColor,
                                LeaveColor = GlobalVars.ControlSetting.SoldCategoryColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        if (GlobalVars.Setting.PermitLoss && (GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.LossChef) > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.LossChef,
                                Tag = ((int)GlobalVars.LossOption.Chef).ToString(),
                                Description = "Chef",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.SoldCategoryColor,
                                LeaveColor = GlobalVars.ControlSetting.SoldCategoryColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }
                        // Storno needs PermitLoss as well as the Storno bit. A user with Storno
                        // but without PermitLoss still gets SammelRechnung and PaymentCategory,
                        // but no cancel button.
                        if (GlobalVars.Setting.PermitLoss && (GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.Storno) > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.Cancel,
                                Tag = ((int)GlobalVars.CancelOption.Cancel).ToString(),
                                Description = "Storno",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.CancelColor,
                                LeaveColor = GlobalVars.ControlSetting.CancelColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;

                            // CancelBill can appear only directly after Storno, and it also needs
                            // TableBooking.
                            if (GlobalVars.Setting.PermitLoss && GlobalVars.Setting.TableBooking && (GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.Storno) > 0)
                            {
                                tb = new TouchButton
                                {
                                    ID = (int)GlobalVars.ButtonActions.CancelBill,
                                    Tag = ((int)GlobalVars.CancelOption.CancelBill).ToString(),
                                    Description = "Storno Auf Beleg",
                                    Position = p,
                                    ImageFileName = "00000",
                                    BackColor = GlobalVars.ControlSetting.CancelColor,
                                    LeaveColor = GlobalVars.ControlSetting.CancelColor,
                                    Columns = 2,
                                    Rows = 1
                                };
                                l.Add(tb);
                                p = p + 2;
                            }
                        }

                        // A DrawerPort of zero or less hides the drawer button. Unlike the loss
                        // buttons, its Tag holds the enum member name, not its number.
                        if (GlobalVars.Setting.DrawerPort > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.OpenDrawer,
                                Tag = GlobalVars.ButtonActions.OpenDrawer.ToString(),
                                Description = Resources.tOpenDrawer,
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.CancelColor,
                                LeaveColor = GlobalVars.ControlSetting.CancelColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        // Kassabuch needs PermitCashbook and the Lager bit.
                        if (GlobalVars.Setting.PermitCashbook && (GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.Lager) > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.CashBook,
                                Description = "Kassabuch",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.Setting.HTMLButtonBackColor,
                                LeaveColor = GlobalVars.Setting.HTMLButtonBackColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        // EOD needs PermitClose and the Lager bit. The two cash buttons inside it
                        // also need PermitCashbook, so they never appear without the end-of-day
                        // button just before them.
                        if (GlobalVars.Setting.PermitClose && (GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.Lager) > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.EOD,
                                Description = "Tages-\nabrechnung",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.DayCloseColor,
                                LeaveColor = GlobalVars.ControlSetting.DayCloseColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;

                            if (GlobalVars.Setting.PermitCashbook)
                            {
                                tb = new TouchButton
                                {
                                    ID = (int)GlobalVars.ButtonActions.CashOut,
                                    Description = "Geld abgeben",
                                    Position = p,
                                    ImageFileName = "00000",
                                    BackColor = GlobalVars.ControlSetting.DayCloseColor,
                                    LeaveColor = GlobalVars.ControlSetting.DayCloseColor,
                                    Columns = 2,
                                    Rows = 1
                                };
                                l.Add(tb);
                                p = p + 2;

                                tb = new TouchButton
                                {
                                    ID = (int)GlobalVars.ButtonActions.CashTransfer,
                                    Description = "Geld an Benutzer",
                                    Position = p,
                                    ImageFileName = "00000",
                                    BackColor = GlobalVars.ControlSetting.DayCloseColor,
                                    LeaveColor = GlobalVars.ControlSetting.DayCloseColor,
                                    Columns = 2,
                                    Rows = 1
                                };
                                l.Add(tb);
                                p = p + 2;
                            }
                        }
                        // Shown whenever RunFiskaltrust is set, with no authorization check.
                        if (GlobalVars.Setting.RunFiskaltrust)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.RKSV,
                                Description = "RKSV",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.DayCloseColor,
                                LeaveColor = GlobalVars.ControlSetting.DayCloseColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        // Personal sales appear when DaysForMySales is positive; the full sales
                        // report and Journal below each need the Sales bit instead.
                        if (GlobalVars.Setting.DaysForMySales > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.MyReport,
                                Description = "mein Umsatz",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.SaleColor,
                                LeaveColor = GlobalVars.ControlSetting.SaleColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        if ((GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.Sales) > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.Report,
                                Description = "Umsatz",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.SaleColor,
                                LeaveColor = GlobalVars.ControlSetting.SaleColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        if ((GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.Sales) > 0)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.Journal,
                                Description = "Journal",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.SaleColor,
                                LeaveColor = GlobalVars.ControlSetting.SaleColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        // CurrentUser is checked for null before IsAdmin is read, so a missing
                        // user just hides Einstellungen.
                        if (GlobalVars.CurrentUser != null && GlobalVars.CurrentUser.IsAdmin)
                        {
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.Adjust,
                                Description = "Einstellungen",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.CancelColor,
                                LeaveColor = GlobalVars.ControlSetting.CancelColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        // With cashier locking, abmelden is placed four cells before a row end,
                        // which leaves the last two cells of that row for the next button.
                        if (GlobalVars.Setting.lock_cashier)
                        {
                            // If fewer than four cells remain in the current row, p first moves to
                            // the next row start. Example with 10 columns: p = 17 gives 7 > 6, so
                            // p becomes 20.
                            if (p % ucButtons.Columns > (ucButtons.Columns - 4))
                                p = p + (ucButtons.Columns - p % ucButtons.Columns);

                            // Then p jumps to column Columns - 4. Example: p = 12 gives 12 % 10 =
                            // 2, so p = 12 + (10 - 2 - 4) = 16. abmelden takes cells 16-17 and p
                            // becomes 18, so Ende fills 18-19 at the row end when Update is not
                            // added in between. From a row start such as 20, p becomes 26.
                            p = p + (ucButtons.Columns - p % ucButtons.Columns - 4);
                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.CyclUser,
                                Description = "abmelden",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.CancelColor,
                                LeaveColor = GlobalVars.ControlSetting.CancelColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;
                        }

                        // Update appears when the current software version string sorts after the
                        // literal in a case-insensitive culture string comparison, and the user
                        // may also close the day (PermitClose plus the Lager bit).
                        if (string.Compare("6.0.19", GlobalVars.Setting.CurrentSoftwareVersion, true) < 0
                            && GlobalVars.Setting.PermitClose && (GlobalVars.Setting.UserAuthorization & (long)GlobalVars.AuthLevel.Lager) > 0)
                        {
                            // Moves to the next row only when exactly one cell is left, so the
                            // 2-wide button is not split across rows. Example with 10 columns: p =
                            // 19 gives 9 > 8, so p becomes 20, while p = 18 stays.
                            if (p % ucButtons.Columns > (ucButtons.Columns - 2))
                                p = p + (ucButtons.Columns - p % ucButtons.Columns);

                            tb = new TouchButton
                            {
                                ID = (int)GlobalVars.ButtonActions.Update,
                                Description = "Update",
                                Position = p,
                                ImageFileName = "00000",
                                BackColor = GlobalVars.ControlSetting.CancelColor,
                                LeaveColor = GlobalVars.ControlSetting.CancelColor,
                                Columns = 2,
                                Rows = 1
                            };
                            l.Add(tb);
                            p = p + 2;

                        }

                    }

                    // Ende is added for every staff host and is always the last button, so its end
                    // cell sets the grid height.
                    tb = new TouchButton
                    {
                        ID = (int)GlobalVars.ButtonActions.Logout,
                        Description = "Ende",
                        Position = p,
                        ImageFileName = "00000",
                        BackColor = GlobalVars.ControlSetting.CancelColor,
                        LeaveColor = GlobalVars.ControlSetting.CancelColor,
                        Columns = 2,
                        Rows = 1
                    };
                    l.Add(tb);
                    p = p + 2;

                    // Rows is the number of rows needed for cells 0 to p-1. Example: p = 22 with
                    // 10 columns gives ceil(2.2) = 3 rows. The decimal cast stops integer division
                    // from dropping a partly filled last row.
                    ucButtons.Rows = (short)Math.Ceiling((decimal)p / ucButtons.Columns);
                    // Each row takes the minimum button height plus one gap.
                    ucButtons.Height = (ucButtons.Rows) * ((int)GlobalVars.MinButtonHeight + ucButtons.Gap);
                    // Anchors the grid to the bottom of the main form, so it has to follow the
                    // height change.
                    ucButtons.Top = GlobalVars.MainFormHeight - ucButtons.Height;

                    // The list is handed over last, once Rows, Height and Top reflect the final p.
                    ucButtons.CreateButtons(l);
                }
                else // selfservice
                {
                    // strLocs is a form field, so the split location list stays available to the
                    // rest of the form after this call. Each comma-separated entry becomes one
                    // button.
                    strLocs = GlobalVars.Setting.SelfServiceLocations.Split(',');

                    // One row per location: column 0 holds the button ID, column 1 the location
                    // text.
                    string[,] strSSLocFunc = new string[strLocs.Length, 2];
                    for (int i = 0; i < strLocs.Length; i++)
                    {
                        // IDs start at 1000, so the third location (i = 2) gets "1002".
                        strSSLocFunc[i, 0] = (i + 1000).ToString();
                        strSSLocFunc[i, 1] = strLocs[i];
                    }
                    // One column per location, so up to ten locations sit in one row.
                    ucButtons.Columns = (short)strLocs.Length;
                    // Above ten locations the grid is capped at ten columns. Top moves up by the
                    // old height plus ButtonGap, then Height doubles, which leaves the bottom edge
                    // ButtonGap above where it was.
                    if (ucButtons.Columns > 10)
                    {
                        ucButtons.Columns = 10;
                        ucButtons.Top = ucButtons.Top - ucButtons.Height - GlobalVars.Setting.ButtonGap;
                        ucButtons.Height = ucButtons.Height * 2;
                        // Rows follows from the location count: 13 locations give ceil(1.3) = 2
                        // rows.
                        ucButtons.Rows = (short)Math.Ceiling(((float)strLocs.Length / 10));
                    }
                    ucButtons.crButtons(strSSLocFunc, 0);
                }
            }
        }

        /// <summary>
        /// Loads the billing buttons from the database and places their control in pnlPayments,
        /// directly below uctmPayment, filling the rest of the panel's height. It is skipped when
        /// the dispensing system is used. Any exception, including one from the database call, is
        /// logged here instead of propagated.
        /// </summary>
        private void CreateBillingButtons()
        {
            Log.LogInfo("CreateBillingButtons", Name);
            try
            {
                if (!GlobalVars.Setting.UseDispensingSystemIn)
                {
                    // The list is read from the database on each call, and its stored Position
                    // values decide where each button goes.
                    List<TouchButton> billingButtons = GlobalVars.DataBase.GetBillingButtons();
                    uctmBillingButtons.Columns = (short)GlobalVars.Setting.BillingButtonCols;
                    uctmBillingButtons.Gap = GlobalVars.Setting.ButtonGap;
                    uctmBillingButtons.Triangle = GlobalVars.Setting.ButtonTriangle;
                    uctmBillingButtons.BackColor = GlobalVars.Setting.BackColor;
                    uctmBillingButtons.MouseEvents = false;
                    // Image file names are looked up in the Image folder under the application's
                    // startup directory.
                    uctmBillingButtons.ImageFolder = Application.StartupPath + "\\Image\\";

                    pnlPayments.Controls.Add(uctmBillingButtons);

                    uctmBillingButtons.Left = 0;
                    // Top depends on uctmPayment already having its final Top and Height.
                    uctmBillingButtons.Top = uctmPayment.Top + uctmPayment.Height;
                    // Layout 4 spans the whole form width; every other layout uses the payment
                    // column width.
                    if (GlobalVars.Setting.LayoutID != 4)
                        uctmBillingButtons.Width = iControlPaymentWidth;
                    else
                        uctmBillingButtons.Width = GlobalVars.MainFormWidth;
                    // Height takes all panel space below Top, so it must be set after Top.
                    uctmBillingButtons.Height = pnlPayments.Height - uctmBillingButtons.Top;

                    // The row count comes from the highest stored Position, not the number of
                    // buttons, so gaps between positions still get their cells. Example: highest
                    // position 9 with 4 columns gives ceil(10 / 4) = 3 rows. An empty list makes
                    // Max throw, and the catch below logs it.
                    int iMaxPosition = billingButtons.Max(q => q.Position);
                    uctmBillingButtons.Rows = (short)Math.Ceiling((float)(iMaxPosition + 1) / uctmBillingButtons.Columns);

                    uctmBillingButtons.CreateButtons(billingButtons);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.CreateBillingBUttons", true);

            }
        }

        /// <summary>
        /// Rebuilds the rebate row only when a rebate exists; otherwise the control is left
        /// unchanged.
        /// </summary>
        private void CreateRebateButtons()
        {
            Log.LogInfo("CreateRebateButtons", Name);
            if (GlobalVars.Billing.RebateExists)
            {
                List<TouchButton> rebateButtons = GlobalVars.DataBase.RebateButtons();
                // Existing buttons are destroyed first, so repeated calls replace the row rather
                // than add to it.
                ucEGRebate.DestroyButtons();
                ucEGRebate.MouseEvents = true;
                // One column per rebate button, so all rebates sit in a single row.
                ucEGRebate.Columns = Convert.ToInt16(rebateButtons.Count());
                ucEGRebate.CreateButtons(rebateButtons);
            }
        }

        #endregion

        #region Main menu

        /// <summary>
        /// Click handler that switches the shown item categories to the clicked category and resets
        /// piece entry. Any exception, including one from a sender that is not a uctouchme, is
        /// logged instead of propagated.
        /// </summary>
        private void uctmCategories_Clicked(object sender, ClickedEventArgs e)
        {
            Log.LogInfo("uctmCategories_Clicked", Name);
            try
            {
                // Logs the click as a category search before any state changes.
                GlobalVars.Billing.LogSearchItem(SearchItemLog.Type.Category);

                // Only clicks coming from uctmCategories update currentMainCategoryId; clicks from
                // other controls wired to this handler change only intidCategory.
                if (((uctouchme)sender).Name == uctmCategories.Name)
                    currentMainCategoryId = e.IDClicked;

                intidCategory = e.IDClicked;

                // Resizes the category control from CategoryPos for the layout. Layouts 0 and 1
                // use one row per position, and 2 and 3 put two per row (7 positions give
                // ceil(3.5) = 4 rows). Layout 4 lays them out as columns, and any other layout ID
                // leaves the size unchanged.
                if ((GlobalVars.Setting.LayoutID == 0) || (GlobalVars.Setting.LayoutID == 1))
                {
                    uctmCategories.Rows = (short)GlobalVars.DataBase.CategoryPos;
                }
                else if ((GlobalVars.Setting.LayoutID == 2) || (GlobalVars.Setting.LayoutID == 3))
                {
                    uctmCategories.Rows = (short)Math.Ceiling(GlobalVars.DataBase.CategoryPos / 2m);
                }
                else if (GlobalVars.Setting.LayoutID == 4)
                {
                    uctmCategories.Columns = (short)GlobalVars.DataBase.CategoryPos;
                }

                // The loaded list is kept in a field and also passed to CreateCategoryButtons
                // below.
                _currentItemCategoryContainer = GlobalVars.DataBase.GetItemCategoryList(intidCategory);
                ShowMenuControl(intidCategory);
                CreateCategoryButtons(_currentItemCategoryContainer);
                GlobalVars.Locking.ResetLockTimer();

                // After every category switch, the piece count goes back to 1 and pcsFocus runs.
                txtPcs.Text = "1";
                pcsFocus();

                // Only layout 4 calls ToggleMenuePaymentsVisibility here, always with true.
                if (GlobalVars.Setting.LayoutID == 4)
                {
                    ToggleMenuePaymentsVisibility(true);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.uctmCategories_Clicked", true);
            }
        }
        #endregion

    }
}
