using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using privitix.classes.entity;
using privitix.classes.mobile;

namespace privitix.classes
{
    /// <summary>
    /// Offene Tische: Artikel vom Tisch in den Warenkorb, Tischkunde, Übersicht der offenen Tische
    /// </summary>
    public partial class Billing
    {
        #region Properties

        /// <summary>
        /// Pieces on all open tables, as counted by the last GetOpenTableCount
        /// </summary>
        public int OpenTablePieces
        {
            get
            {
                return m_opentable_pieces;
            }
        }

        /// <summary>
        /// Sale on all open tables, as summed by the last GetOpenTableCount
        /// </summary>
        public decimal OpenTableSale
        {
            get
            {
                return m_opentable_sale;
            }
        }

        #endregion

        #region Open tables

        /// <summary>
        /// Counts the open tables (and customer tabs when IncludeCustomers) and sums their pieces and
        /// sale for OpenTablePieces and OpenTableSale.
        /// </summary>
        public int GetOpenTableCount(bool IncludeCustomers = true)
        {
            try
            {
                string sql = "SELECT COUNT(DISTINCT CASE WHEN ISNULL(ID_Table,0)<>0 THEN ID_Table END) AS OpenTables," +
                    " COUNT(DISTINCT CASE WHEN ISNULL(ID_Table,0)=0 THEN ID_Contact END) AS OpenCustomers," +
                    " ISNULL(SUM(pieces),0) AS Pieces, ISNULL(SUM(spprice),0) AS Sale" +
                    " FROM dbo.tOpenTables WHERE pieces<>0";
                if (!IncludeCustomers)
                {
                    sql += " AND ISNULL(ID_Table,0)<>0";
                }
                DataTable dt = GlobalVars.DataBase.ExecuteGetDataTable(sql + ";", DataBase.DatabaseType.LocaleDatabase);
                m_opentables = 0;
                m_opentable_pieces = 0;
                m_opentable_sale = 0;
                if (dt != null && dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    m_opentables = Convert.ToInt32(dr["OpenTables"]) + (IncludeCustomers ? Convert.ToInt32(dr["OpenCustomers"]) : 0);
                    m_opentable_pieces = Convert.ToInt32(dr["Pieces"]);
                    m_opentable_sale = Convert.ToDecimal(dr["Sale"]);
                }
                return m_opentables;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.GetOpenTableCount", true);
                return m_opentables;
            }
        }

        /// <summary>
        /// Takes one open-table line into the cart. Pieces is the weight for weighed items and Price
        /// the unit price. The line keeps its sale counter and open-table id and counts as printed.
        /// </summary>
        public void AddMenueByOpenTables(int Id, string SellType, decimal Pieces, decimal Price, DateTime OrderDate, long SaleCounter,
            long? IsSideDishFrom, int SoldCategoryId, string ProductionInfo, string TextEntered, decimal? GivenRebatePercentage,
            string UserName, int? SaleId, int? TableOpenedId, int? PersonOpenedId, decimal? Tare, int? OpenTableId = null)
        {
            PriceListItem item = GlobalVars.DataBase.GetPriceListItem(Id, PRICELIST_ID_FIELD, true, SellType);
            if (item == null)
            {
                throw new Exception(Privitix.Languages.Resources.Error_ProductNotFonud + " " + Id.ToString());
            }
            CartItem cartItem = new CartItem(item);
            cartItem.SellType = SellType;
            SetQuantity(cartItem, Pieces);
            cartItem.GrossPrice = Price;
            cartItem.OrderDate = OrderDate;
            cartItem.SaleCounter = SaleCounter;
            cartItem.IsSideDishFrom = IsSideDishFrom;
            cartItem.SoldCategoryId = SoldCategoryId;
            cartItem.ProductionInfo = ProductionInfo;
            cartItem.TextEntered = TextEntered;
            cartItem.GivenRebatePercentage = GivenRebatePercentage ?? 0;
            cartItem.UserName = UserName;
            cartItem.SaleId = SaleId;
            cartItem.TableOpenedId = TableOpenedId;
            cartItem.PersonOpenedId = PersonOpenedId;
            cartItem.Tare = Tare;
            cartItem.OpenTableId = OpenTableId;
            // Schon beim Tischbuchen gedruckt und ausgeschenkt
            cartItem.IsPrinted = 1;
            cartItem.PrintTo = null;
            cartItem.DispensingSystemCode = null;
            if (IsSideDishFrom.HasValue)
            {
                cartItem.ParentItem = _cart.Items.FirstOrDefault(q => q.SaleCounter == IsSideDishFrom.Value && !q.IsSideDishFrom.HasValue);
            }
            _cart.Items.Add(cartItem);
            if (IsSideDishFrom.HasValue)
            {
                _cart.CalcSideDishItemCounter(IsSideDishFrom.Value);
            }
        }

        /// <summary>
        /// Takes the chosen pieces (movePieces) of a handheld basket into the cart, side dishes after
        /// their main item.
        /// </summary>
        public void AddMenueByOpenTables(MobileBasket Basket)
        {
            foreach (OrderItem orderItem in Basket.orderItemList.Where(q => q.movePieces != 0))
            {
                AddOrderItemByOpenTables(orderItem, null);
                foreach (OrderItem sideDish in orderItem.sideDishes.Where(q => q.movePieces != 0))
                {
                    AddOrderItemByOpenTables(sideDish, orderItem.saleCounter);
                }
            }
            CalculateTotal();
        }

        private void AddOrderItemByOpenTables(OrderItem Item, long? IsSideDishFrom)
        {
            AddMenueByOpenTables(Item.product.productId, DEFAULT_SELL_TYPE, Item.movePieces, Item.price, Item.orderDate, Item.saleCounter,
                IsSideDishFrom, Item.soldCategoryId, Item.productionInfo, Item.textEntered, Item.rebateGiven, Item.userName,
                Item.SaleId, Item.tableOpenedId, Item.customerOpenedId, null, Item.openTableId);
        }

        /// <summary>
        /// Turns the cart taken from a basket into a cancellation: each line gets a counter line with
        /// negated pieces as "Storno vom Tisch", so the bill comes to zero.
        /// </summary>
        public void CancelMenueByOpenTables(MobileBasket Basket)
        {
            List<int?> openTableIds = Basket.orderItemList.Select(q => q.openTableId)
                .Concat(Basket.orderItemList.SelectMany(q => q.sideDishes).Select(q => q.openTableId)).ToList();
            foreach (CartItem cartItem in _cart.Items.Where(q => q.OpenTableId != null && openTableIds.Contains(q.OpenTableId)).ToList())
            {
                CartItem stornoItem = cartItem.Clone();
                stornoItem.Pieces = -cartItem.Pieces;
                stornoItem.SoldCategoryId = (int)SoldCategory.StornoVonTisch;
                stornoItem.Uid = Guid.NewGuid().ToString();
                _cart.Items.Add(stornoItem);
            }
            m_soldcategory = SoldCategory.StornoVonTisch;
            CalculateTotal();
        }

        /// <summary>
        /// Takes all open lines of the current table (chair) or customer into the cart. The SQL that
        /// takes them off the table runs with the bill (OpenTableSQL).
        /// </summary>
        public void GetTableItemsIntoCart()
        {
            try
            {
                GlobalVars.Action();
                string sql;
                if (m_tableid != 0)
                {
                    sql = GlobalVars.SQLCommand.OpenTableItems(m_tableid, m_chairnr);
                }
                else if (GlobalVars.Customer.Exists)
                {
                    sql = GlobalVars.SQLCommand.OpenTableItems(0, 0, GlobalVars.Customer.ID_Person);
                }
                else
                {
                    return;
                }
                CurrentBillingMode = BillingMode.FromTableBooking;
                LastTableDoBooking = DateTime.Now;
                LastTableDoBookingInvoiceNumber = NextInvoiceNumber;
                LastTableDoBookingCategory = BookCategory.GetAll;

                DataTable dt = GlobalVars.DataBase.ExecuteGetDataTable(sql, DataBase.DatabaseType.LocaleDatabase);
                System.Text.StringBuilder tableSQL = new System.Text.StringBuilder();
                foreach (DataRow dr in dt.Rows)
                {
                    //Bewegungen wie Löschen oder Stornieren sollen nicht verbucht werden
                    if (Convert.ToInt32(dr["ID_BookingStatus"]) == (int)BookingStatus.CanceledPaid)
                    {
                        continue;
                    }
                    // Weighed items carry their amount in weight, so the unit price is total / weight.
                    decimal quantity = Convert.ToInt32(dr["EnterWeight"]) == 1 ? Convert.ToDecimal(dr["weight"]) : Convert.ToDecimal(dr["cnt"]);
                    decimal price = quantity != 0 ? Math.Round(Convert.ToDecimal(dr["total"]) / quantity, 4) : 0;
                    AddMenueByOpenTables(Convert.ToInt32(dr[PRICELIST_ID_FIELD]), dr["SellType"].ToString(), quantity, price,
                        Convert.ToDateTime(dr["orderdate"]), Convert.IsDBNull(dr["SaleCounter"]) ? 0 : Convert.ToInt64(dr["SaleCounter"]),
                        Convert.IsDBNull(dr["IsSideDishFrom"]) ? (long?)null : Convert.ToInt64(dr["IsSideDishFrom"]), Convert.ToInt32(dr["ID_SoldCategory"]),
                        dr["ProductionInfo"].ToString(), dr["TextEntered"].ToString(),
                        Convert.IsDBNull(dr["GivenRebatePercentage"]) ? (decimal?)null : Convert.ToDecimal(dr["GivenRebatePercentage"]),
                        dr["UserName"].ToString(),
                        Convert.IsDBNull(dr["ID_Sale"]) ? (int?)null : Convert.ToInt32(dr["ID_Sale"]),
                        Convert.IsDBNull(dr["ID_TableOpened"]) ? (int?)null : Convert.ToInt32(dr["ID_TableOpened"]),
                        Convert.IsDBNull(dr["ID_PersonOpened"]) ? (int?)null : Convert.ToInt32(dr["ID_PersonOpened"]),
                        Convert.IsDBNull(dr["Tare"]) ? (decimal?)null : Convert.ToDecimal(dr["Tare"]),
                        Convert.ToInt32(dr["ID_OpenTable"]));

                    CartItem onTable = _cart.Items.Last();
                    tableSQL.Append(GlobalVars.SQLCommand.MoveTableItemToCart(onTable));
                    tableSQL.Append(";\n");
                }
                if (tableSQL.Length > 0)
                {
                    tableSQL.Append("DELETE tOpenTables WHERE pieces=0;\n");
                    _openTableSQL += tableSQL.ToString();
                }
                GetSaleOnTableCustomer();
                CalculateTotal();
                CartChanged();
                Task.Run(() => BackupCartData());
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.GetTableItemsIntoCart", true);
            }
        }

        /// <summary>
        /// Refreshes the description of the current table and loads the sales kept on the table or
        /// customer for the payment.
        /// </summary>
        public void GetTableInfo()
        {
            try
            {
                if (m_tableid != 0)
                {
                    TableId = m_tableid;
                }
                GetSaleOnTableCustomer();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.GetTableInfo", true);
            }
        }

        /// <summary>
        /// With table customer sharing, the customer bound to the current table becomes the bill's
        /// customer; an existing customer is only replaced when Overwrite is set.
        /// </summary>
        public void SetTableCustomer(bool Overwrite)
        {
            try
            {
                if (!GlobalVars.Setting.AllowTableCustomerSharing || m_tableid == 0)
                {
                    return;
                }
                if (GlobalVars.Customer.Exists && !Overwrite)
                {
                    return;
                }
                int customerId = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetCustomerOnTable(m_tableid), DataBase.DatabaseType.LocaleDatabase));
                if (customerId > 0)
                {
                    GlobalVars.Customer.ID_Person = customerId;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.SetTableCustomer", true);
            }
        }

        #endregion
    }
}
