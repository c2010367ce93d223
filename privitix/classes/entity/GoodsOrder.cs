/*
 * Builds one goods order, either goods-in or a transfer between stock places, together with the
 * lookup data needed to build it. The constructor loads delivery contacts, product categories,
 * stock places and the full product list from the local database. AddOrderItem, UpdateOrderItem
 * and DeleteOrderItem then edit OrderItems, which FillStockToMinAmount can also fill from current
 * stock. SaveOrder sends the lines to the database as an XML fragment, prints them through
 * PrintOrder and empties the list. PrintOrder goes through CreatePrintData, which rebuilds a table
 * in the shared GlobalVars.DataBase.OrderData, so every print reads and overwrites that shared
 * state.
 */
using Privitix.Languages;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace privitix.classes.entity
{
    public class GoodsOrder
    {
        /// <summary>
        /// Name of the table inside GlobalVars.DataBase.OrderData that CreatePrintData fills and
        /// PrintOrder copies.
        /// </summary>
        private const string PRINT_DATATABLE_NAME = "tmpProductOrder";

        /// <summary>
        /// Highest detail number handed out so far. AddOrderItem resets it whenever OrderItems is
        /// empty, so numbering for a fresh order starts again at 1.
        /// </summary>
        private int _orderDeailNumber = 0;
        public string OrderNumber { get; set; }
        public DateTime Date { get; set; } = DateTime.Now;
        public string Note { get; set; }
        public int Id { get; set; } = int.MinValue;
        public GlobalVars.OrderCategory OrderCategory { get; set; } = GlobalVars.OrderCategory.GoodsIn;
        public List<GoodsOrderItem> OrderItems { get; set; } = new List<GoodsOrderItem>();
        /// <summary>
        /// Filled by GetStockPlaces. CreatePrintData, FillStockToMinAmount and FillSuggestion look
        /// stock places up here by comparing Value.
        /// </summary>
        public List<ComboboxItem> StockPlaces = new List<ComboboxItem>();
        public List<ComboboxItem> DeliveryContacts = new List<ComboboxItem>();
        public List<ItemCategory> Categories = new List<ItemCategory>();

        /// <summary>
        /// Holds the products that AddOrderItem accepts; a product id absent from this list is
        /// ignored there.
        /// </summary>
        public List<ProductToOrder> FullProductList = new List<ProductToOrder>();

        public GoodsOrder()
        {
            GetDeliveryContacts();
            GetCategories();
            GetStockPlaces();
            // Property initializers run before this body, so the list is fetched with
            // OrderCategory still at GoodsIn, with category 0 and no delivery contact. Setting
            // OrderCategory afterwards does not reload it.
            FullProductList = GetProductList(0, null, null, null, null);
        }

        public void GetStockPlaces()
        {
            DataTable myResultSet = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.StockPlace, DataBase.DatabaseType.LocaleDatabase);
            // Cleared first so that repeated calls replace the list instead of appending
            // duplicates.
            StockPlaces.Clear();

            foreach (DataRow Item in myResultSet.Rows)
            {
                ComboboxItem c = new ComboboxItem();
                c.Value = Convert.ToInt32(Item["ID_StockPlace"]);
                c.Text = Item["StockPlaceDesc"].ToString();
                StockPlaces.Add(c);
            }
        }

        public void GetDeliveryContacts()
        {
            DataTable myResultSet = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.DeliveryContact, DataBase.DatabaseType.LocaleDatabase);
            // Follows the same replace-not-append rule as GetStockPlaces; each contact shows its
            // code as its text.
            DeliveryContacts.Clear();

            foreach (DataRow Item in myResultSet.Rows)
            {
                ComboboxItem c = new ComboboxItem();
                c.Value = Convert.ToInt32(Item["ID_Contact"]);
                c.Text = Item["ContactCode"].ToString();
                DeliveryContacts.Add(c);
            }
        }

        public List<ProductToOrder> GetProductList(int ProductCategoryId, string Filter, int? StockPlaceId, int? DeliveryContactId, int? ToStockPlaceId)
        {
            DataTable myResultSet;

            // The two branches differ only in the third ProductByCategory argument, which is false
            // for GoodsIn and true for any other category.
            if (this.OrderCategory == GlobalVars.OrderCategory.GoodsIn)
            {
                myResultSet = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.ProductByCategory(ProductCategoryId, null, false, null, DeliveryContactId, null), DataBase.DatabaseType.LocaleDatabase);
            }
            else { myResultSet = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.ProductByCategory(ProductCategoryId, null, true, null, DeliveryContactId, null), DataBase.DatabaseType.LocaleDatabase); }


            List<ProductToOrder> ProductList = new List<ProductToOrder>();

            foreach (DataRow Item in myResultSet.Rows)
            {
                // Each row is turned into a ProductToOrder by its DataRow constructor, in
                // result-set order.
                ProductList.Add(new ProductToOrder(Item));
            }

            return ProductList;
        }


        private void GetCategories()
        {
            int ItemCount = 0;

            DataTable myResultSet = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.ProductCategories(), DataBase.DatabaseType.LocaleDatabase);

            // ItemCount stays 0, so Position and SortCode both equal the row index: 0 for the
            // first row, 1 for the second, and so on.
            int sortcode = 0;

            Categories.Clear();
            foreach (DataRow Item in myResultSet.Rows)
            {
                int tlevel = Convert.ToInt32(Item["Level"]);

                // Every category gets the same back colour, which is GlobalVars.BackColor
                // converted to an HTML colour string.
                Categories.Add(new ItemCategory()
                {
                    Id = Convert.ToInt32(Item["ID_ProductCategory"]),
                    Description = Item["ProductCategoryDesc"].ToString(),
                    Level = Convert.ToInt32(Item["Level"]),
                    Hierarchy = Item["HS"].ToString(),
                    ParentId = Convert.ToInt32(Item["ID_Parent"]),
                    Position = sortcode + ItemCount,
                    HTMLBackColor = ColorTranslator.ToHtml(GlobalVars.BackColor),
                    SortCode = sortcode
                }
                );

                sortcode++;
            }
        }


        public void AddOrderItem(string EAN, int Pieces, int ToStockPlaceId, int FromStockPlaceId)
        {
            GlobalVars.Action();
            int productid = 0;

            try
            {
                // The scalar result goes through Convert.ToInt32, which yields 0 for a null
                // result. Any exception from the lookup or the add is swallowed below, and the
                // caller is not told.
                productid = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.ProductByEAN(EAN), DataBase.DatabaseType.LocaleDatabase));
                AddOrderItem(productid, Pieces, ToStockPlaceId, FromStockPlaceId);
            }
            catch (Exception)
            { }
        }

        public void AddOrderItem(int ProductId, int Pieces, int ToStockPlaceId, int FromStockPlaceId)
        {
            // Restarting the counter here means the detail numbers of a new order begin at 1, even
            // after an earlier order was saved or cleared.
            if (this.OrderItems.Count == 0) { _orderDeailNumber = 0; }
            GlobalVars.Action();
            // A product missing from FullProductList falls through the if and is dropped without
            // notice.
            ProductToOrder productToOrder = FullProductList.FirstOrDefault(q => q.ProductId == ProductId);

            if (productToOrder != null)
            {
                _orderDeailNumber = Math.Max(_orderDeailNumber, OrderItems.Select(q => q.DetailNumber).DefaultIfEmpty(0).Max()) + 1;

                // A line is identified by product, target stock place and source stock place
                // together, so the same product for another place gets its own line.
                GoodsOrderItem GoodsOrderItem = OrderItems.FirstOrDefault(q => q.ProductId == ProductId &&
                                                                               q.StockPlaceId == ToStockPlaceId &&
                                                                               q.FromStockPlaceId == FromStockPlaceId);

                if (GoodsOrderItem != null)
                {
                    // A merge adds Pieces times CalcAmount; for example, 2 pieces with CalcAmount
                    // 6 add 12 to Amount.
                    GoodsOrderItem.Amount += Pieces * GoodsOrderItem.CalcAmount;
                }
                else
                {
                    GoodsOrderItem NewOrderItem = new GoodsOrderItem(productToOrder, Pieces, _orderDeailNumber, ToStockPlaceId);

                    // Only transfers carry a source stock place. For other categories,
                    // FromStockPlaceId keeps whatever value the GoodsOrderItem constructor gives
                    // it.
                    if (this.OrderCategory == GlobalVars.OrderCategory.Transfer)
                    {
                        NewOrderItem.FromStockPlaceId = FromStockPlaceId;
                    }

                    OrderItems.Add(NewOrderItem);
                }
            }
        }

        public void UpdateOrderItem(int DetailNumber, decimal Pieces)
        {
            GlobalVars.Action();
            // Lines are addressed here by DetailNumber, but by the product and stock-place triple
            // in DeleteOrderItem. An unknown detail number does nothing.
            GoodsOrderItem GoodsOrderItem = OrderItems.FirstOrDefault(q => q.DetailNumber == DetailNumber);

            if (GoodsOrderItem != null)
            {
                // This replaces rather than adds: Pieces 3 with CalcAmount 6 sets Amount to 18,
                // whatever it held before.
                GoodsOrderItem.Amount = Pieces * GoodsOrderItem.CalcAmount;
            }
        }

        public void DeleteOrderItem(int ProductId, int ToStockPlaceId, int FromStockPlaceId)
        {
            // Matches on the same triple that AddOrderItem merges on; the remaining lines keep
            // their detail numbers.
            OrderItems.RemoveAll(q => q.ProductId == ProductId && q.StockPlaceId == ToStockPlaceId && q.FromStockPlaceId == FromStockPlaceId);
        }

        public void SaveOrder(int? deliveryContactId)
        {
            try
            {
                // An empty order writes and prints nothing, but still reaches the Clear and the
                // background send below.
                if (OrderItems.Count > 0)
                {
                    // Each line becomes a details element holding the product id, the pieces
                    // formatted by Utils.SQLNumber, and the source and target stock places, all
                    // inside one order element.
                    StringBuilder x = new StringBuilder("<order>\n\t");

                    foreach (GoodsOrderItem OrderItem in OrderItems)
                    {
                        x.Append("<details><ID_Product>" + OrderItem.ProductId.ToString() + "</ID_Product><amount>" + Utils.SQLNumber(OrderItem.Pieces) + "</amount>");
                        x.Append("<ID_FromStockPlace>" + OrderItem.FromStockPlaceId.ToString() + "</ID_FromStockPlace>");
                        x.Append("<ID_StockPlace>" + OrderItem.StockPlaceId.ToString() + "</ID_StockPlace></details>");
                    }

                    x.Append("</order>");
                    

                    // The order is stamped with the moment of saving and carries its category as
                    // an int.
                    string SqlCommand = GlobalVars.SQLCommand.SaveOrder(deliveryContactId,
                                                                        DateTime.Now,
                                                                        (int)this.OrderCategory,
                                                                        "",
                                                                        x.ToString());

                    SqlCommand = GlobalVars.SQLCommand.CreateTryCatchBlock(SqlCommand, 3);

                    GlobalVars.DataBase.ExecuteNonQuery(SqlCommand, DataBase.DatabaseType.LocaleDatabase, 30);
                    // Printing has to come before the Clear below, because CreatePrintData reads
                    // OrderItems.
                    PrintOrder(false, deliveryContactId);
                    
                }
                // If the save throws, control jumps to the catch and skips this Clear, so the
                // lines remain for another attempt.
                this.OrderItems.Clear();
                // The send is started without awaiting, so SaveOrder returns before it finishes,
                // and the try here does not catch its exceptions.
                Task.Run(() => GlobalVars.WebTransfer.SendOrders());
            }
            catch (Exception e)
            {
                Log.LogError(e, "GoodsOrder.SaveOrder", true);
            }
        }

        private void CreatePrintData()
        {
            try
            {
                // The print table is shared through GlobalVars.DataBase.OrderData, so it is
                // emptied before each rebuild.
                GlobalVars.DataBase.OrderData.Tables[PRINT_DATATABLE_NAME].Clear();

                // Rows come grouped by target stock place, then by source stock place, and in
                // detail-number order within each group.
                foreach (GoodsOrderItem _orderItem in OrderItems.OrderBy(q => q.StockPlaceId).ThenBy(q => q.FromStockPlaceId).ThenBy(q => q.DetailNumber))
                {
                    DataRow row = GlobalVars.DataBase.OrderData.Tables[PRINT_DATATABLE_NAME].NewRow();

                    row["ID_Product"] = _orderItem.ProductId;
                    row["ProductDesc"] = _orderItem.ProductDescription;
                    row["amount"] = _orderItem.Pieces;
                    row["price"] = _orderItem.Price;
                    row["ID_Unit"] = _orderItem.OrderUnit;

                    // A stock place id of 0 means none: the description is set to empty and the id
                    // column is left unset.
                    if (_orderItem.StockPlaceId != 0)
                    {
                        row["ID_StockPlace"] = _orderItem.StockPlaceId;
                        // Ids are compared in their string forms. An id that is not in StockPlaces
                        // leaves the description column unset.
                        ComboboxItem Item = StockPlaces.FirstOrDefault(q => q.Value.ToString() == _orderItem.StockPlaceId.ToString());

                        if (Item != null) { row["StockPlaceDesc"] = Item.Text; }
                        
                    }
                    else { row["StockPlaceDesc"] = ""; }

                    if (_orderItem.FromStockPlaceId != 0)
                    {
                        row["ID_FromStockPlace"] = _orderItem.FromStockPlaceId;
                        ComboboxItem Item = StockPlaces.FirstOrDefault(q => q.Value.ToString() == _orderItem.FromStockPlaceId.ToString());

                        if (Item != null) { row["FromStockPlaceDesc"] = Item.Text; }
                    }
                    else { row["FromStockPlaceDesc"] = ""; }

                    row["OrderDetailNumber"] = _orderItem.DetailNumber;

                    GlobalVars.DataBase.OrderData.Tables[PRINT_DATATABLE_NAME].Rows.Add(row);
                }
            }
            catch (Exception e)
            {
                Log.LogError(e, "GoodsOrder.CreatePrintData", true);
            }
        }


        public void FillStockToMinAmount(int StockPlaceId, int FromStockPlaceId)
        {
            try
            {
                // The stock place is resolved to its description because CurrentStock is given the
                // text, not the id. An id not in StockPlaces does nothing.
                ComboboxItem NewComboboxItem = StockPlaces.FirstOrDefault(q => q.Value.ToString() == StockPlaceId.ToString());

                if (NewComboboxItem != null)
                {
                    DataTable myResultSet = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.CurrentStock(this.OrderCategory == GlobalVars.OrderCategory.Transfer, null, NewComboboxItem.Text), DataBase.DatabaseType.LocaleDatabase);

                    foreach (DataRow item in myResultSet.Rows)
                    {
                        // Worked example: MinStock 10, amount 2, amount_unit 3, camount 2.
                        // Multiplication and division come before subtraction, so 10 - 2*3/2 = 7.
                        // A result of zero or less means the minimum is already met, so no line is added.
                        int amount = (int)Math.Floor(Convert.ToDecimal(item["MinStock"]) - Convert.ToDecimal(item["amount"]) * Convert.ToDecimal(item["amount_unit"]) / Convert.ToDecimal(item["camount"]));
                        // AddOrderItem merges into any existing line for the same product and
                        // places. A camount of 0 makes the division throw; the catch below logs it
                        // and ends the loop, keeping the lines already added.
                        if (amount > 0) { AddOrderItem(Convert.ToInt32(item["ID_Product"]), amount, StockPlaceId, FromStockPlaceId); }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError(e, "GoodsOrder. FillStockToMinAmount", true);
            }

        }

        public void FillSuggestion(int StockPlaceId, int FromStockPlaceId)
        {
            try
            {
                // A suggestion is only built on an empty order, so existing lines are never mixed
                // into it.
                if (!(OrderItems.Count > 0))
                {
                    FillStockToMinAmount(StockPlaceId, FromStockPlaceId);

                    // When nothing needed filling, the message appears only for a known stock
                    // place; an unknown one returns silently.
                    if (OrderItems.Count > 0)
                    {
                        // The suggestion is printed and then discarded, so the order is empty
                        // again afterwards.
                        PrintOrder(true, null);
                        OrderItems.Clear();
                    }
                    else { if (StockPlaces.FirstOrDefault(q => q.Value.ToString() == StockPlaceId.ToString()) != null) { Utils.ShowMessage(Resources.Error_OrderTipNotEmpty); } }
                }
                else
                { Utils.ShowMessage(Resources.Error_OrderTipNotEmpty); }
            }
            catch (Exception e)
            {
                Log.LogError(e, "GoodsOrder. FillSuggestion", true);
            }


        }

        
        public void PrintOrder(bool IsSuggestion, int? deliveryContactId)
        {
            try
            {
                // With the PrintOrder setting off, nothing is printed and the shared print table
                // is left untouched.
                if (GlobalVars.Setting.PrintOrder)
                {
                    CreatePrintData();

                    Printing print = new Printing();
                    // The copy detaches the printed data from the shared table, which the next
                    // CreatePrintData clears.
                    print.DetailData = GlobalVars.DataBase.OrderData.Tables[PRINT_DATATABLE_NAME].Copy();


                    if (this.OrderCategory == GlobalVars.OrderCategory.GoodsIn)
                    {
                        string contactCode = "";
                        // The contact code stays empty when no contact id is given or when the id
                        // is not among DeliveryContacts.
                        if (deliveryContactId.HasValue)
                        {
                            ComboboxItem NewComboboxItem = DeliveryContacts.FirstOrDefault(q => q.Value.ToString() == deliveryContactId.ToString());
                            if (NewComboboxItem != null)
                            {
                                contactCode = NewComboboxItem.Text;
                            }
                        }

                        print.AddStringToKnow("DeliveryContact", contactCode);
                        print.AddStringToKnow("Action", "Wareneingang");
                        print.PrintOrder(GlobalVars.Setting.PrinterName, PrintSettings.PrintType.Wareneingang, IsSuggestion);
                    }

                    else if (this.OrderCategory == GlobalVars.OrderCategory.Transfer)
                    {
                        // Transfers print without a delivery contact. Any category other than
                        // GoodsIn and Transfer builds the table but prints nothing.
                        print.AddStringToKnow("Action", "Umlagern");
                        print.PrintOrder(GlobalVars.Setting.PrinterName, PrintSettings.PrintType.Umlagern, IsSuggestion);
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError(e, "GoodsOrder.PrintOrder", true);
            }

        }

    }
}
