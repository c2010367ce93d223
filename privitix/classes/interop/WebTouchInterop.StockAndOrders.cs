/*
 * Handles a touch UI hosted in a web view: user-setting toggles, the stock check that runs during
 * a day close, and goods orders, each method being called from the page script and answering by
 * sending JavaScript with JSON back through RunJavaScriptOnWebView. Settings toggles edit the
 * UserSettings lists and raise _posChanged or _userAreasChanged, which UserSettingSubmit reads to
 * choose what to reload, while UserSettingCancel writes the _current snapshot fields back. The
 * stock flow shares tmpCurrentStock and GlobalVars.CurrentDayCloseStatus: GetStock loads the
 * items, StockCorrectionSubmitted records counted values, SubmitStockCheck passes through
 * DoStockCorrections, and SubmitCorrectionBooking books the result and starts DayCloseAsync. The
 * order methods work on tmpOrderData, which only OpenOrder and OrderByStock create when it is
 * null, so the others expect one of those to have run first.
 */
#pragma warning disable CA1931 // Ungültiger Ersatzcode

using cardsandkeys;
using privitix.classes.entity;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using touchme;
using static privitix.classes.entity.GoodsOrder;
using System.Data.SqlClient;

namespace privitix.classes.interop
{
    public partial class WebTouchInterop
    {
        #region Settings
        /// <summary>
        /// Builds one 1x1 button per area in the order of _areas, so SortAreas has to run first for
        /// the user's sort order to show. Areas in UserSettings.Areas are drawn green and all
        /// others red.
        /// </summary>
        private void DrawAreaButtons(List<Area> areas)
        {
            try
            {
                List<TouchButton> buttons = new List<TouchButton>();
                foreach (Area area in areas)
                {
                    TouchButton button = new TouchButton();
                    button.ID = area.Id;
                    button.Description = area.Description;
                    button.Tag = area.Description;
                    button.Rows = 1;
                    button.Columns = 1;
                    if (UserSettings.Areas.Contains(area.Id))
                    {
                        button.BackColor = "#00aa00";
                        button.LeaveColor = "#00aa00";
                    }
                    else
                    {
                        button.BackColor = "#aa0000";
                        button.LeaveColor = "#aa0000";
                    }
                    buttons.Add(button);
                }
                // Passes the OnClick text as it stands; the container id and the click handler
                // name are what the page script looks for.
                TouchButtonContainer container = new TouchButtonContainer
                {
                    Id = "userSettingAreas",
                    Rows = 0,
                    Columns = 6,
                    Triangle = GlobalVars.Setting.ButtonTriangle,
                    Gap = GlobalVars.Setting.ButtonGap,
                    OnClick = "userSettingAreasClicked({id});",
                    BackColor = GlobalVars.Setting.HTMLBackColor,
                    Buttons = buttons
                };
                string json = JsonConvert.SerializeObject(container, _jsonSerializerSettings);
                // Both calls go in one script string, so setAreaSettingSortButton runs only after
                // renderTouchButtonContainer has returned.
                RunJavaScriptOnWebView(this, new InteropEventArgs(@"renderTouchButtonContainer(" + json + ");" +
                    "setAreaSettingSortButton();"
                    ));
            }
            catch (Exception ex)
            {
                // On failure the error is only logged and the page keeps the buttons it already
                // had.
                Log.LogError(ex, "WebTouchInterop.DrawAreaButtons");
            }
        }

        /// <summary>
        /// Toggles a printer name in the user's production printer list. Example: ["A","B"] and a
        /// click on "A" gives ["B"]; a later click on "C" gives ["B","C"]. RemoveAll also drops
        /// duplicate entries of the name.
        /// </summary>
        public void UserSettingProductionPrintersClicked(string PosPrinterName)
        {
            try
            {
                List<string> userValues = UserSettings.ProductionPrinters;
                if (userValues.Contains(PosPrinterName))
                {
                    userValues.RemoveAll(q => q == PosPrinterName);
                }
                else
                {
                    userValues.Add(PosPrinterName);
                }
                // The list is assigned back through the property, so the change passes through the
                // UserSettings setter.
                UserSettings.ProductionPrinters = userValues;
                DrawPrinterButtons(_posPrinters);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.UserSettingProductionPrintersClicked");
            }
        }

        /// <summary>
        /// Same toggle as for printers, applied to point-of-sale ids. It sets _posChanged so that
        /// UserSettingSubmit reloads the data set.
        /// </summary>
        public void UserSettingPOSClicked(int PosId)
        {
            try
            {
                List<int> userValues = UserSettings.PointOfSales;
                if (userValues.Contains(PosId))
                {
                    userValues.RemoveAll(q => q == PosId);
                }
                else
                {
                    userValues.Add(PosId);
                }
                UserSettings.PointOfSales = userValues;
                _posChanged = true;
                DrawPOSButtons(_pointOfSales);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.UserSettingPOSClicked");
            }
        }

        /// <summary>
        /// Same toggle for area ids. _userAreasChanged makes UserSettingSubmit call
        /// LoadAreasPermitted.
        /// </summary>
        public void UserSettingAreaClicked(int AreaId)
        {
            try
            {
                List<int> userValues = UserSettings.Areas;
                if (userValues.Contains(AreaId))
                {
                    userValues.RemoveAll(q => q == AreaId);
                }
                else
                {
                    userValues.Add(AreaId);
                }
                _userAreasChanged = true;
                UserSettings.Areas = userValues;
                DrawAreaButtons(_areas);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.UserSettingAreaClicked");
            }
        }

        /// <summary>
        /// Moves an area one place later in AreaSortList, and the last entry wraps to the front.
        /// Example: with [3,5,7], a click on 5 (index 1) removes it, giving [3,7], and inserts it
        /// at index 2, giving [3,7,5]. A second click finds 5 last and gives [5,3,7]. An id that is
        /// not in the list is appended.
        /// </summary>
        public void UserSettingAreaSortUpClicked(int AreaId)
        {
            try
            {
                List<int> sortedAreas = UserSettings.AreaSortList;
                // An empty sort list is first filled from the selectable areas query, in query
                // order, keeping only rows whose IsCustomer is 0. It is saved before the move is
                // applied.
                if (sortedAreas.Count == 0)
                {
                    
                    DataTable dataTable = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.SelectableAreas("0"), DataBase.DatabaseType.LocaleDatabase); ;
                    foreach (DataRow row in dataTable.Rows)
                    {
                        if (Convert.ToInt32(row["IsCustomer"]) == 0)
                            sortedAreas.Add(Convert.ToInt32(row["ID_Area"]));
                    }
                    UserSettings.AreaSortList = sortedAreas;
                }
                int index = sortedAreas.IndexOf(AreaId);
                if (index == sortedAreas.Count - 1)
                {
                    sortedAreas.Remove(AreaId);
                    sortedAreas.Insert(0, AreaId);
                }
                else if (index >= 0)
                {
                    sortedAreas.Remove(AreaId);
                    sortedAreas.Insert(index + 1, AreaId);
                }
                else
                {
                    sortedAreas.Add(AreaId);
                }
                // After saving, _areas is re-sorted and redrawn so the new order shows at once.
                _userAreasChanged = true;
                UserSettings.AreaSortList = sortedAreas;
                SortAreas();
                DrawAreaButtons(_areas);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.UserSettingAreaSortUpClicked");
            }
        }

        /// <summary>
        /// Gives each area its position in AreaSortList as its SortCode, with int.MaxValue for
        /// areas not in the list, then sorts by SortCode and then by Id. Example: list [7,3] and
        /// areas 1, 3, 7 give codes MaxValue, 1, 0, so the order is 7, 3, 1.
        /// </summary>
        private void SortAreas()
        {
            List<int> sortedAreas = UserSettings.AreaSortList;
            foreach (Area area in _areas)
            {
                if (sortedAreas.IndexOf(area.Id) == -1)
                {
                    area.SortCode = int.MaxValue;
                }
                else
                {
                    area.SortCode = sortedAreas.IndexOf(area.Id);
                }
            }
            // _areas is replaced with a new sorted list rather than sorted in place.
            _areas = _areas.OrderBy(q => q.SortCode).ThenBy(q => q.Id).ToList();
        }
        /// <summary>
        /// Updates the user setting and the global printer name together, so PrintStock uses the
        /// new printer straight away.
        /// </summary>
        public void UserSettingDefaultPrinterChanged(string PrinterName)
        {
            try
            {
                UserSettings.DefaultPrinter = PrinterName;
                GlobalVars.Setting.PrinterName = PrinterName;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.UserSettingDefaultPrinterChanged");
            }
        }

        /// <summary>
        /// Applies the settings when the user confirms. A point-of-sale change reloads the data set
        /// asynchronously, then the customer rebate list, and marks the billing data as reloaded.
        /// An area change reloads the permitted areas. The default screen is opened in every case
        /// that does not throw.
        /// </summary>
        public async Task UserSettingSubmit()
        {
            try
            {
                if (_posChanged)
                {
                    await GlobalVars.DataBase.LoadDataSetAsync();
                    GlobalVars.DataBase.LoadCustomerRebateList();
                    GlobalVars.Billing.SetDataReloaded();
                }
                if (_userAreasChanged)
                {
                    LoadAreasPermitted();
                }
                ChangeToDefaultScreen();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.UserSettingSubmit");
            }
        }

        /// <summary>
        /// Only writes the snapshot values back into UserSettings; the screen is neither redrawn
        /// nor changed here.
        /// </summary>
        public void UserSettingCancel()
        {
            try
            {
                /*Vorherige Settings zurück*/
                UserSettings.PointOfSales = _currentPOS;
                UserSettings.ProductionPrinters = _currentPrinters;
                UserSettings.DefaultPrinter = _currentDefaultPrinter;
                UserSettings.Areas = _currentAreas;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.UserSettingCancel");
            }
        }
        #endregion Settings

        #region Stock
        /// <summary>
        /// Opens the plain stock view only when the Necta interface and Necta stock update are not
        /// both on. Clearing _checkForDayClose makes a following GetStock skip the negative-stock
        /// check.
        /// </summary>
        public void LoadStock()
        {
            Log.LogInfo("LoadStock", "WebTouchInterop");
            if (!(GlobalVars.Setting.UseNectaInterface && GlobalVars.Setting.NectaStockUpdate))
            {
                _checkForDayClose = false;
                RunJavaScriptOnWebView(this, new InteropEventArgs(@"openStock(false);"));
            }
        }

        /// <summary>
        /// DayCloseCheck on the new OnStock takes the parameter, while GetStockItems and the
        /// negative-stock check read the _checkForDayClose field.
        /// </summary>
        public void GetStock(bool CheckForDayClose = false)
        {
            try
            {
                tmpCurrentStock = new OnStock();
                tmpCurrentStock.DayCloseCheck = CheckForDayClose;
                tmpCurrentStock.GetStockItems(_checkForDayClose);
                if (_checkForDayClose)
                {
                    // During a day close, any item with a negative amount stops the flow, and each
                    // such item is listed with a running number. Example with two items: "<hr/>1)"
                    // plus the first item's stock place and product, then "<hr/>2)" plus the
                    // second's.
                    List<StockItem> StockItemsBelowZero = tmpCurrentStock.StockItems.Where(q => q.Amount < 0).ToList();
                    if (StockItemsBelowZero.Count() > 0)
                    {
                        int nextItem = 0;
                        string message = "Bei folgenden Produkten ist der Lagerstand negativ.<br/>Bitte vorweg korrigieren!<br/>";
                        foreach (StockItem item in StockItemsBelowZero)
                        {
                            ++nextItem;
                            message += "<hr/>" + nextItem.ToString() + ")" + item.StockPlaceDescription + " " + item.ProductDescription;
                        }
                        // Backslashes are doubled before quotes are escaped, because the text goes
                        // into a single-quoted JavaScript literal. In the other order, the
                        // backslashes added for quotes would be doubled as well.
                        message = message.Replace("\\", "\\\\").Replace("'", "\\'");
                        GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.StockMustBeCorrected;
                        RunJavaScriptOnWebView(this, new InteropEventArgs(@"CloseModalDialog();"));
                        // The two Sleep calls block the calling thread for about two seconds in
                        // total between closing the dialog, going back a screen and showing the
                        // message.
                        Thread.Sleep(1000);
                        ChangeToPreviousScreen(0);
                        Thread.Sleep(1000);
                        RunJavaScriptOnWebView(this, new InteropEventArgs(@"OpenModalOkOnlyDialog('', '" + message + "');"));
                        return;
                    }
                    else
                        GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.Started;
                }
                string json = JsonConvert.SerializeObject(tmpCurrentStock, _jsonSerializerSettings);
                RunJavaScriptOnWebView(this, new InteropEventArgs(@"setStock(" + json + ");renderStock();"));
                return;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmStock_Load");
                return;
            }
        }
        /// <summary>
        /// productFilter is a DataTable.Select expression. Rows that do not match it are deleted,
        /// and AcceptChanges removes them, so only matching rows are printed. A null or empty
        /// filter prints the whole table.
        /// </summary>
        public void PrintStock(string productFilter)
        {
            try
            {
                Printing p = new Printing();
                DataTable table = GlobalVars.DataBase.CurrentStockTable(false);
                if (!string.IsNullOrEmpty(productFilter))
                {
                    foreach (DataRow row in table.Select("NOT (" + productFilter + ")"))
                        row.Delete();
                    table.AcceptChanges();
                }
                p.DetailData = table;
                p.PrintStock(GlobalVars.Setting.PrinterName);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.PrintStock");
            }
        }

        /// <summary>
        /// Takes the page's stock as JSON and turns its checked items into order lines. Nothing
        /// happens unless a default stock place greater than 0 is set.
        /// </summary>
        public void OrderByStock(string StockJson)
        {
            try
            {
                OnStock CurrentStock = JsonConvert.DeserializeObject<OnStock>(StockJson);
                if (GlobalVars.Setting.DefaultStockPlace > 0)
                {
                    int nextItem = 0;
                    // An existing order is kept, and the checked items are appended to it. The
                    // running number continues after the highest existing detail number.
                    if (tmpOrderData == null)
                        tmpOrderData = new GoodsOrder();
                    // DefaultIfEmpty(0) lets Max work on an empty order. Example: existing detail
                    // numbers 1, 2 and 4 make the next two checked items 5 and 6.
                    nextItem = tmpOrderData.OrderItems.Select(q => q.DetailNumber).DefaultIfEmpty(0).Max();
                    foreach (StockItem stockItem in CurrentStock.StockItems.Where(q => q.IsChecked).ToList())
                    {
                        ++nextItem;
                        tmpOrderData.OrderItems.Add(new GoodsOrderItem(stockItem, nextItem));
                    }
                    // Opens the order as GoodsIn. OpenOrder keeps the tmpOrderData filled here.
                    OpenOrder(GlobalVars.OrderCategory.GoodsIn);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.OrderByStock");
            }
        }

        /// <summary>
        /// If any item has a nonzero correction, the correction step runs and the page opens the
        /// booking view. Otherwise the stock counts as checked and the day close starts at the
        /// database time.
        /// </summary>
        public void SubmitStockCheck()
        {
            try
            {
                if (tmpCurrentStock.StockItems.Where(q => q.CorrectionAmount != null &&
                                                          q.CorrectionAmount != 0).Count() > 0)
                {
                    DoStockCorrections();
                    string json = JsonConvert.SerializeObject(tmpCurrentStock, _jsonSerializerSettings);
                    // In the Started state the page gets setStock twice: first with
                    // openCorrectionBooking from DoStockCorrections, then here with
                    // openCorrectionDBooking.
                    RunJavaScriptOnWebView(this, new InteropEventArgs(@"setStock(" + json + ");openCorrectionDBooking();"));
                }
                else
                {
                    _checkForDayClose = false;
                    _bStockChecked = true;
                    DayCloseAsync(Utils.DatabaseTime(), false);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.SubmitStockCheck");
            }
        }
        /// <summary>
        /// Drops the stock snapshot and resets the day close status. GetStock must run again before
        /// any method that reads tmpCurrentStock.
        /// </summary>
        public void CancelCorrectionBooking()
        {
            try
            {
                tmpCurrentStock = null;
                GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.NotStarted;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.SubmitStockCheck");
            }
        }
        /// <summary>
        /// Books the correction cart items as a bill when there are any, then finishes the day
        /// close in every case that does not throw, including when there are no items.
        /// </summary>
        public void SubmitCorrectionBooking()
        {
            try
            {
                if (tmpCurrentStock.stockItemCorrection != null &&
                    tmpCurrentStock.stockItemCorrection.CartItemList != null &&
                    tmpCurrentStock.stockItemCorrection.CartItemList.Count() > 0)
                {
                    List<CartItem> cartItems = new List<CartItem>();
                    // The correction cart items are collected into a List<CartItem> because
                    // CreateBillFromStockCorrection takes that type.
                    foreach (StockCartItem cartItem in tmpCurrentStock.stockItemCorrection.CartItemList)
                    {
                        cartItems.Add(cartItem);
                    }
                    GlobalVars.Billing.CreateBillFromStockCorrection(cartItems);
                    // A 100 ms pause on the calling thread follows the bill before the day close
                    // starts.
                    Thread.Sleep(100);
                }
                // The counted amounts and counters go into the day close's stocktaking.
                _stockItemCorrectionDone = tmpCurrentStock.stockItemCorrection;
                GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.Succeed;
                _bStockChecked = true;
                DayCloseAsync(Utils.DatabaseTime(), false);
                // The customer card input is cleared once the day close has been started.
                ucCustomerCard.ClearAll();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.SubmitStockCheck");
            }
        }

        /// <summary>
        /// Records one counted value for the item matching both product and stock place. An unknown
        /// pair returns without refreshing the page.
        /// </summary>
        public void StockCorrectionSubmitted(int ProductId, int StockPlaceId, decimal Pieces, decimal SmallUnitPieces)
        {
            try
            {
                StockItem stockItem = tmpCurrentStock.StockItems.FirstOrDefault(q => q.ProductId == ProductId && q.StockPlaceId == StockPlaceId);
                if (stockItem == null)
                    return;
                // ValueBeforeCorrection is set only on the first entry, so later entries are
                // always measured against the original value. For counter items the correction is
                // (new - old) times the per-counter amount. Example: counter 100, entry 103 and
                // amount 0.02 give 3 * 0.02 = 0.06.
                if (stockItem.HasCounter)
                {
                    if (stockItem.ValueBeforeCorrection == null)
                        stockItem.ValueBeforeCorrection = stockItem.Counter;
                    stockItem.Counter = Pieces;
                    decimal difference = stockItem.Counter - (decimal)stockItem.ValueBeforeCorrection;
                    decimal amount = difference * GetAmountForCounter(stockItem.ProductId, stockItem.StockPlaceId);
                    stockItem.CorrectionAmount = amount;
                }
                else
                {
                    if (stockItem.ValueBeforeCorrection == null)
                        stockItem.ValueBeforeCorrection = stockItem.Amount;
                    // For amount items the correction is old minus new, the opposite sign to
                    // counters. Example: before 10, Pieces 4, CalcAmount 2, AmountPerUnit 1 give
                    // Amount 8 and a correction of 2.
                    if (stockItem.Divisor == 1m)
                    {
                        stockItem.Amount = Pieces * stockItem.CalcAmount / stockItem.AmountPerUnit;
                        stockItem.CorrectionAmount = stockItem.ValueBeforeCorrection - stockItem.Amount;
                        stockItem.AmountToString = Pieces.ToString() + " " + stockItem.OrderUnit;
                    }
                    else if (stockItem.Divisor != 1m)
                    {
                        // Adds small-unit pieces on top. Example: Pieces 2, CalcAmount 0.7,
                        // AmountPerUnit 1, SmallUnitPieces 3, Divisor 0.1 give 1.4 + 0.3 = 1.7.
                        decimal amount = Pieces * stockItem.CalcAmount / stockItem.AmountPerUnit + SmallUnitPieces * stockItem.Divisor;
                        stockItem.Amount = amount;
                        stockItem.CorrectionAmount = stockItem.ValueBeforeCorrection - amount;
                        stockItem.AmountToString = Pieces.ToString() + " " + stockItem.OrderUnit + " " +
                                                   SmallUnitPieces.ToString() + " " + stockItem.DivisorDescription;
                    }
                    else
                        MessageBox.Show("Lagerstandkorrektur konnte nicht durchgeführt werden.\nBitte überprüfen Sie die Eingabe");
                }
                // Sends the whole stock back, re-renders the table and scrolls to the edited row
                // by stock place and product.
                string json = JsonConvert.SerializeObject(tmpCurrentStock, _jsonSerializerSettings);
                RunJavaScriptOnWebView(this, new InteropEventArgs(@"setStock(" + json + ");" +
                                                                  @"renderStockTable();" +
                                                                  @"scrollToStockCorrectionItem(" + StockPlaceId.ToString() + "," + ProductId.ToString() + ");"
                                                                  ));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmStock btnOK_Click");
            }
        }

        /// <summary>
        /// Collects the items with a nonzero correction and moves the day close status on depending
        /// on the current status.
        /// </summary>
        public void DoStockCorrections()
        {
            List<StockItem> CorrectionStock = tmpCurrentStock.StockItems.Where(p => p.CorrectionAmount != null &&
                                                                            p.CorrectionAmount != 0).ToList<StockItem>();
            if (CorrectionStock.Count > 0)
            {
                // This is a small state step. Started (the day close's checked stock list) builds
                // the correction booking and moves to Gegenbuchen. A second pass in Gegenbuchen
                // moves to Succeed. Having no corrections at all also means Succeed. In any other
                // state with corrections, the status is left as it is.
                if (GlobalVars.CurrentDayCloseStatus == GlobalVars.DayCloseStatus.Started)
                {
                    // The correction steps run in this order on the same object and end with the
                    // booking information table, which is then sent to the page with
                    // openCorrectionBooking.
                    tmpCurrentStock.stockItemCorrection = new StockItemCorrection(CorrectionStock);
                    tmpCurrentStock.stockItemCorrection.SetCorrectionAmount();
                    tmpCurrentStock.stockItemCorrection.GetCorrectionFromOtherProduct();
                    tmpCurrentStock.stockItemCorrection.GetCorrectionForProduct();
                    tmpCurrentStock.stockItemCorrection.SetBookingInformationTable();
                    GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.Gegenbuchen;
                    string json = JsonConvert.SerializeObject(tmpCurrentStock, _jsonSerializerSettings);
                    RunJavaScriptOnWebView(this, new InteropEventArgs(@"setStock(" + json + ");openCorrectionBooking();"));
                }
                else if (GlobalVars.CurrentDayCloseStatus == GlobalVars.DayCloseStatus.Gegenbuchen)
                {
                    GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.Succeed;
                }
            }
            else
            {
                GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.Succeed;
            }

        }
        /// <summary>
        /// Reads the amount per counter step for a product at a stock place from the local
        /// database.
        /// </summary>
        private decimal GetAmountForCounter(int ID_Product, int ID_StockPlace)
        {
            try
            {
                // Convert.ToDecimal turns a null result into 0 and throws on DBNull.
                return Convert.ToDecimal(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.AmountForCounter(ID_Product, ID_StockPlace), DataBase.DatabaseType.LocaleDatabase));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, @"frmStock GetAmountForCounter [" + ID_Product.ToString() + "," + ID_StockPlace.ToString() + "]");
                // Any failure is logged and yields 0, which makes the counter correction in
                // StockCorrectionSubmitted 0.
                return 0;
            }
        }

        #endregion
        #region Orders
        /// <summary>
        /// Lists the orderable products for a category, passing null as the second filter, and
        /// sends them to the page with setOrderProducts.
        /// </summary>
        public void GetOrderProducts(int ProductCategoryId, int? StockPlaceId, int? DeliveryContactId, int? ToStockPlaceId)
        {
            try
            {
                List<ProductToOrder> orderProductInfos = tmpOrderData.GetProductList(ProductCategoryId, null, StockPlaceId, DeliveryContactId, ToStockPlaceId);
                string json = JsonConvert.SerializeObject(orderProductInfos, _jsonSerializerSettings);
                RunJavaScriptOnWebView(this, new InteropEventArgs(@"setOrderProducts(" + json + ");"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.GetOrderProducts");
            }
        }
        public void OpenOrder(GlobalVars.OrderCategory orderCategory)
        {
            try
            {
                /*Order kann entweder durch StockDetail geöffnet werden - dann soll die bereits erstellte Order erhalten bleiben
                 * oder durch die direkte Orderauswahl - dann ist die gewünschte Order eine neue Order
                 * in der Js Variable ist daher die Order(categorie) wie OrderCategory.GoodsIn gespeichert, die gewählt wurde
                 */
                if (tmpOrderData == null)
                    tmpOrderData = new GoodsOrder();
                // The category is overwritten even on a kept order, so items added by OrderByStock
                // go out under the category passed here.
                tmpOrderData.OrderCategory = orderCategory;
                string json = JsonConvert.SerializeObject(tmpOrderData, _jsonSerializerSettings);
                // setOrder is sent before openOrder so the page has the order data when the order
                // view opens with the category's integer value.
                RunJavaScriptOnWebView(this, new InteropEventArgs(@"setOrder(" + json + ");"));
                RunJavaScriptOnWebView(this, new InteropEventArgs(string.Format(
                    @"CloseModalDialog();" +
                    @"openOrder({0});", (int)orderCategory)));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.OpenOrder");
            }
        }
        /// <summary>
        /// Adds a line, then sends every order line sorted by stock place and then by detail
        /// number.
        /// </summary>
        public void AddOrderItem(int ProductId, int Pieces, int ToStockPlaceId, int FromStockPlaceId)
        {
            try
            {
                tmpOrderData.AddOrderItem(ProductId, Pieces, ToStockPlaceId, FromStockPlaceId);
                // AddOrderItembyEan, DeleteOrderItem and FillStockToMinAmount send the same sorted
                // list, so the page always gets the lines in one order.
                string json = JsonConvert.SerializeObject(tmpOrderData.OrderItems.OrderBy(q => q.StockPlaceId).ThenBy(q => q.DetailNumber), _jsonSerializerSettings);
                RunJavaScriptOnWebView(this, new InteropEventArgs(@"setOrderItems(" + json + ");"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.AddOrderItem");
            }
        }
        /// <summary>
        /// Same as AddOrderItem, but the product is found by its EAN through the GoodsOrder
        /// overload that takes a string.
        /// </summary>
        public void AddOrderItembyEan(string Ean, int Pieces, int ToStockPlaceId, int FromStockPlaceId)
        {
            try
            {
                tmpOrderData.AddOrderItem(Ean, Pieces, ToStockPlaceId, FromStockPlaceId);
                string json = JsonConvert.SerializeObject(tmpOrderData.OrderItems.OrderBy(q => q.StockPlaceId).ThenBy(q => q.DetailNumber), _jsonSerializerSettings);
                RunJavaScriptOnWebView(this, new InteropEventArgs(@"setOrderItems(" + json + ");"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.AddOrderItem");
            }
        }
        /// <summary>
        /// Removes the line for the product and the two stock places, then resends the sorted list.
        /// </summary>
        public void DeleteOrderItem(int ProductId, int ToStockPlaceId, int FromStockPlaceId)
        {
            try
            {
                tmpOrderData.DeleteOrderItem(ProductId, ToStockPlaceId, FromStockPlaceId);
                string json = JsonConvert.SerializeObject(tmpOrderData.OrderItems.OrderBy(q => q.StockPlaceId).ThenBy(q => q.DetailNumber), _jsonSerializerSettings);
                RunJavaScriptOnWebView(this, new InteropEventArgs(@"setOrderItems(" + json + ");"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.AddOrderItem");
            }
        }

        /// <summary>
        /// Changes the pieces of one line by its detail number. No refresh is sent, so the page
        /// keeps showing the value it already has.
        /// </summary>
        public void UpdateOrderItem(int DetailNumber, decimal Pieces)
        {
            try
            {
                tmpOrderData.UpdateOrderItem(DetailNumber, Pieces);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.UpdateOrderItem");
            }
        }
        /// <summary>
        /// Saves through GoodsOrder. tmpOrderData stays set afterwards, so a later OpenOrder keeps
        /// this order.
        /// </summary>
        public void SaveOrder(int? deliveryContactId)
        {
            try
            {
                tmpOrderData.SaveOrder(deliveryContactId);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.SaveOrder");
            }
        }

        /// <summary>
        /// Lets GoodsOrder add lines up to the minimum stock of the target place, then resends the
        /// sorted lines.
        /// </summary>
        public void FillStockToMinAmount(int StockPlaceId, int FromStockPlaceId)
        {
            try
            {
                tmpOrderData.FillStockToMinAmount(StockPlaceId, FromStockPlaceId);
                string json = JsonConvert.SerializeObject(tmpOrderData.OrderItems.OrderBy(q => q.StockPlaceId).ThenBy(q => q.DetailNumber), _jsonSerializerSettings);
                RunJavaScriptOnWebView(this, new InteropEventArgs(@"setOrderItems(" + json + ");"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.FillStockToMinAmount");
            }
        }

        /// <summary>
        /// Befüllt OrderItems abhängig von der Kundenbewegung (wenn es einen Kunden gibt -> zB Branchenlieferung)
        /// </summary>
        /// <param name="StockPlaceId">Empfängerstandort</param>
        /// <param name="FromStockPlaceId">Absenderstandort</param>
        public void FillSuggestion(int StockPlaceId, int FromStockPlaceId)
        {
            // Unlike FillStockToMinAmount, no order lines are sent back to the page after the
            // fill.
            try
            {
                tmpOrderData.FillSuggestion(StockPlaceId, FromStockPlaceId);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.FillSuggestion");
            }
        }
        #endregion
    }
}
