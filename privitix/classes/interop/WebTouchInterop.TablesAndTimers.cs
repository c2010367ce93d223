/*
 * Handles the table actions of the touch screen and starts the periodic background timers. Table
 * buttons, table assignment and open-table bookings change the shared billing state in GlobalVars
 * and the local database, then redraw the web view by sending script strings. OpenTableBook turns
 * the items moved off an open table (given as JSON) into one SQL batch and, for most categories,
 * into cart lines and a bill. AddRebateByCodeOnOpenTable must set _tmpSaleForRebateCode before it
 * calls OpenTableBook with RebateCode. InitTimer wires System.Timers timers whose Elapsed handlers
 * run on thread-pool threads, and most of them skip their work while the app is closing or a bill
 * is running.
 */
using privitix.classes.entity;
using vallania.api;
using vallania.classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using Privitix.Languages;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using touchme;

namespace privitix.classes.interop
{
    public partial class WebTouchInterop
    {
        #region Methods
        /// <summary>
        /// Chooses the action by the button id, reading the current table, chair and customer from
        /// GlobalVars.Billing and GlobalVars.Customer; Liste and any value not listed do nothing.
        /// </summary>
        public void OpenTableButtonClicked(GlobalVars.TableButtonActions ButtonId)
        {
            switch (ButtonId) {
                case GlobalVars.TableButtonActions.Drucken:
                    GlobalVars.Billing.PrintOnTable(GlobalVars.Billing.TableId, GlobalVars.Billing.ChairNr, GlobalVars.Customer.ID_Person);
                    break;
                case GlobalVars.TableButtonActions.Abbrechen:
                    // Before going back to the selection screen, the table description is restored
                    // from the cached info of the current table; if no cached entry matches, the
                    // existing description is kept and used in the label.
                    if (_currentAreaOnTableCustomerInfos != null) {
                        var _tI = _currentAreaOnTableCustomerInfos.FirstOrDefault(q => q.Id == GlobalVars.Billing.TableId);
                        if (_tI != null) {
                            GlobalVars.Billing.TableDescription = _tI.Description;
                        }
                    }
                    // Two scripts run in order: the first closes the modal and shows the selection
                    // screen, the second relabels the SelectionToPayed billing button with "Tisch"
                    // and the description.
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(string.Format("CloseModalDialog();changeScreen({0});", (int)GlobalVars.GuiId.Selection)));
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(string.Format("setButtonDescription('#billingButtons_{0}','Tisch {1}');", (int)GlobalVars.BillingButtons.SelectionToPayed, GlobalVars.Billing.TableDescription)));
                    break;
                case GlobalVars.TableButtonActions.WeiterMitTisch:
                    if (_currentAreaOnTableCustomerInfos != null) {
                        var _tI = _currentAreaOnTableCustomerInfos.FirstOrDefault(q => q.Id == GlobalVars.Billing.TableId);
                        if (_tI != null) {
                            // PrintNextCourse runs on the thread pool and is not awaited, so the
                            // handler returns at once and an exception inside the task is not seen
                            // here; it is only started when the table is found in the cached area
                            // info.
                            Task.Run(() => GlobalVars.Billing.PrintNextCourse(GlobalVars.Billing.TableId, _tI.Description, GlobalVars.Customer.ID_Person));
                        }
                    }
                    break;
                case GlobalVars.TableButtonActions.AuswahlBuchen:
                    // Billing.TableId is set from the table on screen before the cart and customer
                    // calls below; SetTableCustomer gets true only when that id is 0.
                    GlobalVars.Billing.TableId = CurrentTableId;
                    GlobalVars.Billing.GetTableItemsIntoCart();
                    GlobalVars.Billing.SetTableCustomer(GlobalVars.Billing.TableId == 0);
                    if (GlobalVars.Customer.Exists) {
                        SetCustomer();
                    }

                    // The cart is sent to the web view before the switch to the billing screen,
                    // and the payment categories are loaded after it.
                    SetCurrentCart();
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(string.Format("changeScreen({0});", (int)GlobalVars.GuiId.Billing)));
                    GetPaymentCategories();
                    break;
                case GlobalVars.TableButtonActions.Liste:
                    break;
            }
        }
        /// <summary>
        /// UserName defaults to the logged-in user. Only a cached entry with that id that is not a
        /// customer entry is changed; if none matches, nothing happens. If the cached list is null,
        /// FirstOrDefault throws, and the catch logs it.
        /// </summary>
        public void AssignTable(int TableId, string UserName = null)
        {
            try {
                if (UserName == null)
                    UserName = GlobalVars.CurrentUser.UserName;
                var _onTableCustomerInfo = _currentAreaOnTableCustomerInfos.FirstOrDefault(q => q.Id == TableId && !q.IsCustomer);
                if (_onTableCustomerInfo != null) {
                    _onTableCustomerInfo.AssignTable(UserName);
                    // The opener update is started without waiting for it, while the assignment
                    // statement below runs synchronously.
                    GlobalVars.DataBase.ExecuteNonQueryAsync(GlobalVars.SQLCommand.SetTableOpener(TableId), DataBase.DatabaseType.LocaleDatabase);
                    GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.AssignTable(TableId, UserName), DataBase.DatabaseType.LocaleDatabase, 30);
                    // AreaClicked redraws the area the table belongs to, SendRefresh is called
                    // next, and in the assign view the context panel of the same table is drawn
                    // again.
                    AreaClicked(_onTableCustomerInfo.AreaId);
                    GlobalVars.Billing.SendRefresh();
                    if (_currentTableView == TableView.Assign) {
                        ShowTableAssignContext(_onTableCustomerInfo.Id);
                    }
                }
            } catch (Exception ex) {
                Log.LogError(ex, "WebTouchInterop.AssignTable", true);
            }
        }
        /// <summary>
        /// Works like AssignTable, but UserName is not defaulted, so a null name is passed on as it
        /// is to the entry and to the SQL builder.
        /// </summary>
        public void UnAssignTable(int TableId, string UserName = null)
        {
            try {
                var _onTableCustomerInfo = _currentAreaOnTableCustomerInfos.FirstOrDefault(q => q.Id == TableId && !q.IsCustomer);
                if (_onTableCustomerInfo != null) {
                    _onTableCustomerInfo.UnAssignTable(UserName);
                    GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.UnAssignTable(TableId, UserName), DataBase.DatabaseType.LocaleDatabase, 30);
                    AreaClicked(_onTableCustomerInfo.AreaId);
                    GlobalVars.Billing.SendRefresh();
                    if (_currentTableView == TableView.Assign) {
                        ShowTableAssignContext(_onTableCustomerInfo.Id);
                    }
                }
            } catch (Exception ex) {
                Log.LogError(ex, "WebTouchInterop.UnAssignTable", true);
            }
        }
        /// <summary>
        /// The int from the web view is cast to the book category enum. Booking is refused while
        /// the cart already holds items, and null JSON does nothing. The fields set before the
        /// switch (empty OpenTableSQL, table id, booking category and time, last invoice number
        /// taken from the next one) apply to every category.
        /// </summary>
        public void OpenTableBook(string OpenTableItemsJson, int BookCategory)
        {
            try {
                var _bookCategory = (Billing.BookCategory)BookCategory;
                if (GlobalVars.Billing.CurrentCart.ItemCount > 0) {
                    GlobalVars.Billing.ThrowBillingError(Resources.Error_NoProductsToSale);
                    return;
                }

                if (OpenTableItemsJson != null) {
                    var _movedOpenTableItems = JsonConvert.DeserializeObject<List<CartItem>>(OpenTableItemsJson);

                    GlobalVars.Billing.OpenTableSQL = string.Empty;
                    GlobalVars.Billing.TableId = this.CurrentTableId;
                    GlobalVars.Billing.LastTableDoBookingCategory = _bookCategory;
                    GlobalVars.Billing.LastTableDoBooking = DateTime.Now;
                    GlobalVars.Billing.LastSavedInvoiceNr = GlobalVars.Billing.NextInvoiceNumber;
                    // Each batch starts by declaring @TmpId; the per-item statements are appended
                    // after it, and a delete of zero-piece rows closes the batch.
                    StringBuilder _sb = new StringBuilder("Declare @TmpId int;\n");
                    switch (_bookCategory) {
                        // GetAll ignores the moved items and loads the whole table into the cart,
                        // as AuswahlBuchen does.
                        case Billing.BookCategory.GetAll:

                            GlobalVars.Billing.GetTableItemsIntoCart();
                            SetCurrentCart();
                            GlobalVars.Billing.SetTableCustomer(GlobalVars.Billing.TableId == 0);
                            if (GlobalVars.Customer.Exists) {
                                SetCustomer();
                            }

                            RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(string.Format("changeScreen({0});", (int)GlobalVars.GuiId.Billing)));
                            GetPaymentCategories();

                            break;
                        // Split does not run its SQL here: the batch is left in
                        // Billing.OpenTableSQL, and the billing mode is switched to
                        // FromTableBooking after the screen change.
                        case Billing.BookCategory.Split:

                            foreach (var _mi in _movedOpenTableItems) {
                                _sb.Append(_mi.SQLUpdateForSplit());
                                // The cart takes only the quantity being moved. For example, 2 of
                                // 5 pieces gives a cart line of 2; a line with nothing moved stays off the cart.
                                _mi.Pieces = _mi.MovePieces;
                                if (_mi.MovePieces != 0)
                                    GlobalVars.Billing.CurrentCart.Items.Add(_mi);
                            }
                            // The total is worked out only after all moved lines are in the cart.
                            GlobalVars.Billing.CalculateTotal();

                            // Removes open-table rows whose pieces are 0 once the item updates in
                            // the same batch have run.
                            _sb.Append("\nDELETE tOpenTables WHERE pieces=0;");
                            GlobalVars.Billing.OpenTableSQL = _sb.ToString();

                            SetCurrentCart();

                            GlobalVars.Billing.SetTableCustomer(GlobalVars.Billing.TableId == 0);
                            if (GlobalVars.Customer.Exists) {
                                SetCustomer();
                            }

                            RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(string.Format("changeScreen({0});", (int)GlobalVars.GuiId.Billing)));
                            GlobalVars.Billing.CurrentBillingMode = Billing.BillingMode.FromTableBooking;
                            GetPaymentCategories();

                            break;
                        // When customer sharing is allowed and no transfer customer is set yet,
                        // the target table's customer is looked up, then the source table's; -1
                        // means none. For example, target -1 and source 17 gives 17, and both -1
                        // give 0.
                        case Billing.BookCategory.Transfer:
                            if (GlobalVars.Setting.AllowTableCustomerSharing) {
                                if (_currentTransferCustomerId == 0) {
                                    _currentTransferCustomerId = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetCustomerOnTable(_currentTransferTableId), DataBase.DatabaseType.LocaleDatabase));
                                    if (_currentTransferCustomerId == -1) {
                                        // Noch nicht von der Quele kundengekoppelt
                                        _currentTransferCustomerId = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetCustomerOnTable(GlobalVars.Billing.TableId), DataBase.DatabaseType.LocaleDatabase));
                                    }
                                    if (_currentTransferCustomerId == -1)
                                        _currentTransferCustomerId = 0;
                                }
                            }
                            foreach (var _mi in _movedOpenTableItems) {
                                _sb.Append(_mi.SQLUpdateForTransfer(GlobalVars.Billing.TableId, GlobalVars.Billing.ChairNr, _currentTransferTableId, _currentTransferChairNr, _currentTransferCustomerId));
                            }
                            _sb.Append("\nDELETE tOpenTables WHERE pieces=0;");
                            _sb.Append(GlobalVars.SQLCommand.SetTableOpener(_currentTransferTableId, _currentTransferCustomerId));
                            // Transfer alone runs its batch at once, including the opener update
                            // for the target table; it builds no cart or bill, then clears the
                            // bill and returns to the default screen.
                            GlobalVars.DataBase.ExecuteNonQuery(_sb.ToString(), DataBase.DatabaseType.LocaleDatabase, 30);
                            DeleteBill();
                            ChangeToDefaultScreen();

                            break;
                        // Cancel skips items with no price-list entry (no SQL, no cart line). Each
                        // kept item adds two cart lines: the moved quantity and a negated copy
                        // marked StornoVonTisch. For example, 3 moved gives +3 and -3.
                        case Billing.BookCategory.Cancel:

                            foreach (var _mi in _movedOpenTableItems) {
                                var _pli = GlobalVars.DataBase.GetPriceListItem(_mi.Id);
                                if (_pli != null) {
                                    _sb.Append(_mi.SQLUpdateForCancel());
                                    _mi.Pieces = _mi.MovePieces;
                                    _mi.MovePieces = 0;
                                    GlobalVars.Billing.CurrentCart.Items.Add(_mi);
                                    //new storno pos
                                    var _stornoItem = _mi.Clone();
                                    _stornoItem.Pieces = -_mi.Pieces;
                                    _stornoItem.SoldCategoryId = (int)Billing.SoldCategory.StornoVonTisch;
                                    // Only the cancel line takes the dispensing code and printers
                                    // from the price-list entry; the positive line keeps what came
                                    // in the JSON.
                                    _stornoItem.DispensingSystemCode = _pli.DispensingSystemCode;
                                    _stornoItem.PrintTo = _pli.Printers;
                                    GlobalVars.Billing.CurrentCart.Items.Add(_stornoItem);
                                }
                            }
                            _sb.Append("\nDELETE tOpenTables WHERE pieces=0;");
                            GlobalVars.Billing.OpenTableSQL = _sb.ToString();
                            GlobalVars.Billing.CurrentSoldCategory = Billing.SoldCategory.StornoVonTisch;
                            GlobalVars.Billing.CalculateTotal();
                            // If the bill fails, Cancel shows the error and also clears the bill,
                            // while Invitation, Rebate and RebateCode show the error and keep it.
                            if (GlobalVars.Billing.CreateBill(0, true)) {
                                DeleteBill();
                                ChangeToDefaultScreen();
                            } else {
                                GlobalVars.Billing.ThrowBillingError(Resources.Msg_CancelTableFailed);
                                DeleteBill();
                            }

                            break;
                        // Invitation clears the dispensing code before cloning, so both the
                        // positive line and the StornoEinladung line carry none. Loss is set to
                        // true just before the bill is created.
                        case Billing.BookCategory.Invitation:

                            foreach (var _mi in _movedOpenTableItems) {
                                var _pli = GlobalVars.DataBase.GetPriceListItem(_mi.Id);
                                if (_pli != null) {
                                    _sb.Append(_mi.SQLUpdateForInvitation());
                                    _mi.Pieces = _mi.MovePieces;
                                    _mi.MovePieces = 0;
                                    _mi.DispensingSystemCode = null;
                                    GlobalVars.Billing.CurrentCart.Items.Add(_mi);
                                    //new storno pos
                                    var _stornoItem = _mi.Clone();
                                    _stornoItem.Pieces = -_mi.Pieces;
                                    _stornoItem.SoldCategoryId = (int)Billing.SoldCategory.StornoEinladung;
                                    GlobalVars.Billing.CurrentCart.Items.Add(_stornoItem);
                                }
                            }
                            _sb.Append("\nDELETE tOpenTables WHERE pieces=0;");
                            GlobalVars.Billing.OpenTableSQL = _sb.ToString();
                            GlobalVars.Billing.CurrentSoldCategory = Billing.SoldCategory.StornoEinladung;
                            GlobalVars.Billing.CalculateTotal();
                            GlobalVars.Billing.Loss = true;
                            if (GlobalVars.Billing.CreateBill(0, true)) {
                                DeleteBill();
                                ChangeToDefaultScreen();
                            } else {
                                GlobalVars.Billing.ThrowBillingError(Resources.Msg_CancelTableFailed);
                            }

                            break;
                        // Rebate passes Billing.Rebate to each item's SQL and marks the negated
                        // lines StornoRabatt, but unlike the other bill-creating categories it
                        // leaves CurrentSoldCategory unchanged.
                        case Billing.BookCategory.Rebate:

                            foreach (var _mi in _movedOpenTableItems) {
                                var _pli = GlobalVars.DataBase.GetPriceListItem(_mi.Id);
                                if (_pli != null) {
                                    _sb.Append(_mi.SQLUpdateForRebate(GlobalVars.Billing.Rebate));
                                    _mi.Pieces = _mi.MovePieces;
                                    _mi.MovePieces = 0;
                                    _mi.DispensingSystemCode = null;
                                    GlobalVars.Billing.CurrentCart.Items.Add(_mi);
                                    //new storno pos
                                    var _stornoItem = _mi.Clone();
                                    _stornoItem.Pieces = -_mi.Pieces;
                                    _stornoItem.SoldCategoryId = (int)Billing.SoldCategory.StornoRabatt;
                                    GlobalVars.Billing.CurrentCart.Items.Add(_stornoItem);
                                }
                            }
                            _sb.Append("\nDELETE tOpenTables WHERE pieces=0;");
                            GlobalVars.Billing.OpenTableSQL = _sb.ToString();
                            GlobalVars.Billing.CalculateTotal();
                            if (GlobalVars.Billing.CreateBill(0, true)) {
                                DeleteBill();
                                ChangeToDefaultScreen();
                            } else {
                                GlobalVars.Billing.ThrowBillingError(Resources.Msg_CancelTableFailed);
                            }

                            break;
                        // RebateCode works only when AddRebateByCodeOnOpenTable has stored a sale
                        // first; otherwise nothing is booked. Each positive line takes that sale's
                        // Id.
                        case Billing.BookCategory.RebateCode:
                            if (_tmpSaleForRebateCode != null) {
                                foreach (var _mi in _movedOpenTableItems) {
                                    var _pli = GlobalVars.DataBase.GetPriceListItem(_mi.Id);
                                    if (_pli != null) {
                                        _sb.Append(_mi.SQLUpdateForRebateCode(_tmpSaleForRebateCode));
                                        _mi.Pieces = _mi.MovePieces;
                                        _mi.MovePieces = 0;
                                        _mi.SaleId = _tmpSaleForRebateCode.Id;
                                        _mi.DispensingSystemCode = null;
                                        GlobalVars.Billing.CurrentCart.Items.Add(_mi);
                                        //new storno pos
                                        var _stornoItem = _mi.Clone();
                                        _stornoItem.Pieces = -_mi.Pieces;
                                        _stornoItem.SoldCategoryId = (int)Billing.SoldCategory.StornoRabatt;
                                        GlobalVars.Billing.CurrentCart.Items.Add(_stornoItem);
                                    }
                                }
                                _sb.Append("\nDELETE tOpenTables WHERE pieces=0;");
                                GlobalVars.Billing.CurrentSoldCategory = Billing.SoldCategory.StornoRabatt;
                                GlobalVars.Billing.OpenTableSQL = _sb.ToString();
                                GlobalVars.Billing.CalculateTotal();
                                if (GlobalVars.Billing.CreateBill(0, true)) {
                                    DeleteBill();
                                    ChangeToDefaultScreen();
                                } else {
                                    GlobalVars.Billing.ThrowBillingError(Resources.Msg_CancelTableFailed);
                                }
                            }
                            break;
                    }
                }
            } catch (Exception ex) {
                Log.LogError(ex, "WebTouchInterop.OpenTableBook", true);
            }
        }

        /// <summary>
        /// Clears the stored sale first, so a code with no sale data leaves RebateCode booking off
        /// and shows no message. The query's first table lists the open-table rows the sale covers;
        /// its second holds the sale. Both must have rows, or a no-products error is raised.
        /// </summary>
        public void AddRebateByCodeOnOpenTable(string OpenTableItemsJson, string RebateCode)
        {
            try {
                _tmpSaleForRebateCode = null;
                var _data = GlobalVars.WebTransfer.GetSaleDataByCode(RebateCode);
                if (_data.Rows.Count > 0) {
                    List<CartItem> _movedOpenTableItems = JsonConvert.DeserializeObject<List<CartItem>>(OpenTableItemsJson);
                    var ds = GlobalVars.DataBase.ExecuteGetDataSet(GlobalVars.SQLCommand.SaleProductOnTable(Convert.ToInt32(_data.Rows[0]["ID_Sale"]), GlobalVars.Billing.TableId, GlobalVars.Billing.ChairNr, GlobalVars.Customer.ID_Person), DataBase.DatabaseType.LocaleDatabase);
                    if (ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0) {
                        foreach (DataRow item in ds.Tables[0].Rows) {
                            var _item = _movedOpenTableItems.FirstOrDefault(q => q.OpenTableId == Convert.ToInt32(item["ID_OpenTable"]));
                            if (_item != null) {
                                // A covered line is booked in full. For example, a line of 4
                                // pieces gets MovePieces 4, while lines not covered keep the
                                // MovePieces sent from the web view.
                                _item.MovePieces = _item.Pieces;
                            }
                        }
                        _tmpSaleForRebateCode = new Sale(ds.Tables[1].Rows[0]);
                        _tmpSaleForRebateCode.Code = RebateCode;
                        // The changed items are serialized again so OpenTableBook reads the new
                        // MovePieces; the rebate is created before the booking runs.
                        OpenTableItemsJson = JsonConvert.SerializeObject(_movedOpenTableItems);
                        GlobalVars.Billing.CreatRebateByCode(RebateCode, true);
                        OpenTableBook(OpenTableItemsJson, (int)Billing.BookCategory.RebateCode);
                    } else {
                        GlobalVars.Billing.ThrowBillingError(Resources.Error_NoProductsToSale);
                    }
                }
            } catch (Exception ex) {
                Log.LogError(ex, "WebTouchInterop.AddRebateByCodeOnOpenTable", true);
            }
        }

        /// <summary>
        /// Builds a single-row container of rebate buttons for the web view.
        /// </summary>
        public void CreateOpenTableRebateButtons()
        {
            var g = new TouchButtonContainer
            {
                Id = "openTableRebateButtons",
                Rows = 1,
                Columns = 0,
                Triangle = GlobalVars.Setting.ButtonTriangle,
                Gap = GlobalVars.Setting.ButtonGap,
                OnClick = "openTableRebateButtonClicked({id});",
                BackColor = GlobalVars.Setting.HTMLBackColor,
                Buttons = GlobalVars.DataBase.RebateButtons(),
            };
            // Columns is reset to the number of buttons, so all of them sit in that one row; for
            // example, 5 buttons give 1 row by 5 columns.
            g.Columns = g.Buttons.Count();
            var _json = JsonConvert.SerializeObject(g, _jsonSerializerSettings);
            // This container is sent through InteropFinished, not through RunJavaScriptOnWebView.
            InteropFinished.Invoke(this, new InteropEventArgs("renderTouchButtonContainer(" + _json + ");"));
        }

        /// <summary>
        /// Reloads the table bookings; a failure is only logged.
        /// </summary>
        public void RefreshTableBookings()
        {
            try {
                GlobalVars.DataBase.TableBookings.Refresh();
            } catch (Exception ex) {
                Log.LogError(ex, "WebTouchInterop.RefreshTableBookings", true);
            }
        }

        /// <summary>
        /// Runs only while the table screen is shown, and reloads the areas only when the database
        /// reports a table action newer than _lastTableRefresh; otherwise the view is left as it
        /// is.
        /// </summary>
        public void RefreshTableView()
        {
            try {
                if (CurrentScreen == (int)GlobalVars.GuiId.Table) {
                    var _lastTableAction = DateTime.MinValue;
                    _lastTableAction = Convert.ToDateTime(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetLastTableAction, DataBase.DatabaseType.LocaleDatabase));
                    if (_lastTableRefresh < _lastTableAction) {
                        GetAreas(true);
                    }
                }
            } catch (Exception ex) {
                Log.LogError(ex, "WebTouchInterop.RefreshTableView", true);
            }
        }

        public void SetWeightCorrection(int OpenTableId, int Tare, int NewWeight)
        {
            // Dividing by the decimal 1000m keeps fractions. For example, Tare 250 and NewWeight
            // 1500 are stored as 0.25 and 1.5, where integer division would give 0 and 1.
            GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetWeightCorrectionOnOpenTable(OpenTableId, Tare / 1000m, NewWeight / 1000m), DataBase.DatabaseType.LocaleDatabase, 30);
        }

        /// <summary>
        /// Clears customer sharing for the table in the local database, then opens the table modify
        /// screen again.
        /// </summary>
        public void RemoveCustomerSharing(int TableId)
        {
            try {
                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.RemoveCustomerSharing(TableId), DataBase.DatabaseType.LocaleDatabase, 30);
                OpenTableModifyScreen();
            } catch (Exception ex) {
                Log.LogError(ex, "WebTouchInterop.RemoveCustomerSharing", true);
            }
        }

        /// <summary>
        /// Changes the areas in place: an image name whose file exists under AreaImagePath is
        /// rewritten to a web view URL and its pixel size is stored; a name whose file is missing
        /// is set to null.
        /// </summary>
        private void setAreaImages()
        {
            foreach (var _a in _tableAreas) {
                if (!string.IsNullOrEmpty(_a.BackgroundImage)) {
                    var _path = GlobalVars.Setting.AreaImagePath + "\\" + _a.BackgroundImage;
                    if (File.Exists(_path)) {
                        _a.BackgroundImage = "https://webappimages.areas/" + _a.BackgroundImage;
                        try {
                            // The image is disposed right after its size is read, because
                            // Image.FromFile keeps the file locked until then; a file that fails
                            // to load keeps its URL but gets no size.
                            Image _i = Image.FromFile(_path);
                            _a.BgImageWidth = _i.Width;
                            _a.BgImageHeight = _i.Height;
                            _i.Dispose();
                        } catch (Exception) {
                        }
                    } else {
                        _a.BackgroundImage = null;
                    }
                }
            }
        }

        /// <summary>
        /// The Printing instance is created on first use and then reused. Its known strings are
        /// cleared and the table id is set before each print, and the print itself is started
        /// without being awaited.
        /// </summary>
        private async Task GetTableIdentifier(int TableId)
        {
            string _s = await TableOrder.GetTableIdentifier(TableId);
            if (_openTablePrint == null) {
                _openTablePrint = new Printing();
            }
            _openTablePrint.ClearStringsToKnow();
            _openTablePrint.ID_Table = TableId;
            _openTablePrint.PrintOpenTableAsync(_s);
        }

        /// <summary>
        /// Intervals are in milliseconds and must be greater than zero. A configured 0 throws when
        /// it is assigned, the catch logs it, and no timer after that point is created.
        /// </summary>
        public void InitTimer()
        {
            try {
                _timTransfer = new System.Timers.Timer();
                _timTransfer.Elapsed += Transfer_Elapsed;
                _timTransfer.Interval = 60d * 1000d;
                _timTransfer.Start();

                // A mobile host polls its queue every 250 ms when a queue port is set, and at the
                // configured interval when none is set; kiosk and table-refresh timers are created
                // only when the host is not mobile.
                if (GlobalVars.Setting.IsMobileHost) {
                    if (mobileOrder == null)
                        mobileOrder = new MobileOrder();
                    _timMobile = new System.Timers.Timer();
                    if (GlobalVars.Setting.MobileQueuePort > 0) {
                        _timMobile.Interval = 250;
                    } else {
                        _timMobile.Interval = GlobalVars.Setting.MobileQueueInterval;
                    }

                    _timMobile.Elapsed += timMobile_Elapsed;
                    _timMobile.Enabled = true;
                } else {
                    if (GlobalVars.Setting.IsKioskLayout) {
                        _timKioskLogin = new System.Timers.Timer();
                        _timKioskLogin.Interval = 1000;
                        _timKioskLogin.Elapsed += KioskTimer_Elapsed;
                        _timKioskLogin.Enabled = true;
                        // The kiosk booking timer is created and wired here but not enabled.
                        _timKioskBooking = new System.Timers.Timer();
                        _timKioskBooking.Interval = 1000;
                        _timKioskBooking.Elapsed += KioskBookingTimer_Elapsed;
                    }
                    if (GlobalVars.Setting.TableBooking) {
                        _timRefreshOpenTableInfo = new System.Timers.Timer();
                        // RefreshTableInterval is in minutes. For example, 5 gives 300000 ms.
                        _timRefreshOpenTableInfo.Interval = GlobalVars.Setting.RefreshTableInterval * 60000;
                        _timRefreshOpenTableInfo.Enabled = true;
                        _timRefreshOpenTableInfo.Elapsed += _timRefreshOpenTableInfo_Elapsed;
                    }
                }

                if (GlobalVars.Setting.MessageBrokerTimerToRead > 0 && !GlobalVars.Setting.MBDisableAll) {
                    _timMessageReader = new System.Timers.Timer();
                    _timMessageReader.Elapsed += MessageReader_Elapsed;
                    // MessageBrokerTimerToRead is in seconds, and the timer is only set up when it
                    // is positive and the broker is not disabled.
                    _timMessageReader.Interval = GlobalVars.Setting.MessageBrokerTimerToRead * 1000;
                    _timMessageReader.Start();
                }

                _timClearDisplay = new System.Timers.Timer();
                _timClearDisplay.Interval = GlobalVars.Setting.ClearDisplayTime;
                _timClearDisplay.Elapsed += ClearDisplay_Elapsed;
                _timClearDisplay.Enabled = true;
                _timCED = new System.Timers.Timer();
                _timCED.Interval = 60d * 1000d;
                _timCED.Elapsed += timCED_Elapsed;
                _timCED.Enabled = true;
                if (GlobalVars.Setting.GetWebShopRouteIntervall > 0) {
                    _timTourDownLoad = new System.Timers.Timer();
                    _timTourDownLoad.Elapsed += this.timTourDownLoad_Elapsed;
                    _timTourDownLoad.Interval = GlobalVars.Setting.GetWebShopRouteIntervall * 60 * 1000;
                    _timTourDownLoad.Enabled = true;
                }

                if (GlobalVars.Setting.LoadWebTableBooking) {
                    if (GlobalVars.DataBase.TableBookings != null) {
                        // At start-up the bookings are refreshed at once when the last refresh is
                        // older than the interval. For example, interval 10, last refresh 09:00
                        // and now 09:15 refresh straight away.
                        if (GlobalVars.DataBase.TableBookings.LastRefresh.AddMinutes(GlobalVars.Setting.RefreshTableBookingInterval) < DateTime.Now) {
                            RefreshTableBookings();
                        }
                    }
                    _timRefreshBooking = new System.Timers.Timer();
                    _timRefreshBooking.Interval = GlobalVars.Setting.RefreshTableBookingInterval * 60000;
                    _timRefreshBooking.Enabled = true;
                    _timRefreshBooking.Elapsed += _timRefreshBooking_Elapsed;
                }
            } catch (Exception ex) {
                Log.LogError(ex, "WebTouchInterop.InitTimer", true);
            }
        }
        /// <summary>
        /// The handler is async void, so the timer does not wait for it, and with a short interval
        /// a new tick can start while an earlier one is still awaiting the queue.
        /// </summary>
        private async void timMobile_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (GlobalVars.IsClosing || GlobalVars.Billing.RunningBill) { return; }

            await RunMobileQueueAsync(false);
        }

        private void _timRefreshOpenTableInfo_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The table view is refreshed unless cashier lock is on and no user is logged in.
            if (!GlobalVars.Setting.lock_cashier || GlobalVars.CurrentUser != null) {
                RefreshTableView();
            }
        }
        private void _timRefreshBooking_Elapsed(object sender, ElapsedEventArgs e)
        {
            RefreshTableBookings();
        }
        private async void timTourDownLoad_Elapsed(object sender, ElapsedEventArgs e)
        {
            try {
                // The route is downloaded only when no bill is running and the cart is empty.
                if (!GlobalVars.Billing.RunningBill && GlobalVars.Billing.CurrentCart.ItemCount == 0) {
                    await GlobalVars.WebTransfer.GetWebShopRouteAsync();
                    // The label holds the open-table count, then on a new line the pieces and the
                    // sale. For example, 3 tables, 1234 pieces and 56.5 give "(3)" then "1,234
                    // Stk. 56.50"; the separators follow the current culture.
                    SetBillingButtonText((int)GlobalVars.BillingButtons.OpenTables, GlobalVars.ControlSetting.OpenTables + " (" + GlobalVars.Billing.GetOpenTableCount().ToString() + ")" + "\n" + GlobalVars.Billing.OpenTablePieces.ToString("#,##0") + " Stk. " + GlobalVars.Billing.OpenTableSale.ToString("#,##0.00"));
                }
            } catch (Exception ex) {
                Log.LogError(ex, "WebTouchInterop.timTourDownLoad_Elapsed", true);
            }
        }

        /// <summary>
        /// Stops the transfer, CED, clear-display and message-reader timers, plus the kiosk login
        /// timer in kiosk layout. The mobile, table-refresh, booking, kiosk-booking and
        /// tour-download timers are not stopped here.
        /// </summary>
        public void StopAllTimers()
        {
            if (_timTransfer != null) {
                _timTransfer.Stop();
            }
            if (_timCED != null) {
                _timCED.Stop();
            }
            if (_timClearDisplay != null) {
                _timClearDisplay.Stop();
            }
            if (_timMessageReader != null) {
                _timMessageReader.Stop();
            }
            if (GlobalVars.Setting.IsKioskLayout) {
                _timKioskLogin.Stop();
            }
        }
        private void MessageReader_Elapsed(object sender, ElapsedEventArgs e)
        {
            try {
                if (GlobalVars.Setting.MBDisableAll) { return; }
                if (GlobalVars.IsClosing) { return; }
                // The broker is connected on the thread pool only when a user is logged in, no
                // sale data is waiting, no bill is running and the web transfer reports a
                // connection.
                if (GlobalVars.CurrentUser != null && GlobalVars.DataBase.SaleDataCount == 0 && !GlobalVars.Billing.RunningBill && GlobalVars.WebTransfer.IsConnected()) {
                    Task.Run(() => {
                        MessageBroker.Connect();
                    });
                }
            } catch (Exception ex) {
                Log.LogError(ex, "WebTouchInterop.MessageReader_Elapsed", true);
            }
        }
        private void Transfer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (GlobalVars.IsClosing || GlobalVars.Billing.RunningBill) { return; }
            Log.LogInfo("timTransfer_Tick", "WebTouchInterop");
            try {
                // All transfer work runs only when the app is inactive: the automatic day close
                // first, then sending data once InactiveTimeOut minutes have passed since the last
                // send started.
                if (GlobalVars.IsActiv == false) {
                    DoAutoDayClose();
                    if (GlobalVars.Setting.LastDataSendStarted.AddMinutes(GlobalVars.Setting.InactiveTimeOut) < DateTime.Now) {
                        GlobalVars.WebTransfer.SendDataAsync();
                    }
                    // A full download runs at most once per day, and not within an hour of the
                    // last start. For example, with the last full transfer yesterday and a start
                    // at 08:30, a tick at 09:10 skips and one at 09:31 starts it.
                    if (GlobalVars.Setting.LastFullTransfer.Date < DateTime.Today) {
                        if (GlobalVars.Setting.FullTransferStarted.AddHours(1) < DateTime.Now) {
                            _lastFullTransfer = DateTime.Now;
                            GlobalVars.WebTransfer.GetDataAsync(true);
                        }
                    }
                }
            } catch (Exception ex) {
                Log.LogError(ex, "timTransfer_Tick", true);
            }
        }

        private void timCED_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (GlobalVars.IsClosing || GlobalVars.Billing.RunningBill) { return; }
            Log.LogInfo(string.Format(nameof(timCED_Elapsed)), "WebTouchInterop");
            try {
                // The app exits once a day has passed since the data-load date, shifted by
                // DayCloseDelay minutes, and the bill total is 0. For example, data loaded on day
                // D with a delay of 120 allows the exit after 02:00 on D+1.
                if (_dataLoadTime.Date.AddDays(1.0) < DateTime.Now.AddMinutes(-GlobalVars.Setting.DayCloseDelay) && GlobalVars.Billing.Total == 0m) {
                    ExitPriviTixAsync(true);
                    return;
                }
                // Otherwise processes are started and preorders are fetched, except for the
                // "buffet" database user.
                StartAllProcess();
                if (GlobalVars.Setting.DatabaseUser != "buffet") {
                    GetPreorder(true);
                }
            } catch (Exception ex) {
                // Unlike the other handlers, an error here is shown in a message box instead of
                // being logged.
                Utils.ShowMessage(ex.Message, Resources.Error_Message + "timCED_Elapsed", MessageBoxButtons.OK);
            }
        }

        #endregion Methods
    }
}
