/*
 * Models orders taken on mobile devices and turns them into SQL batches that split, transfer or
 * cancel portions of rows in tOpenTables. A MobileBasket is built from open-table rows, nesting
 * side-dish rows under their main item and giving each main item a content hash as Key.
 * SubtractTableAction then spreads the requested piece counts of each TableActionList over items
 * with a matching Key by setting movePieces, and drops items left untouched. The SQLFor methods
 * concatenate the per-item statements from OrderItem, main item before its side dishes, and end
 * with a delete of rows left at zero pieces. MobileLogItem turns baskets, customer orders and
 * table commands into readable log text.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Security.Cryptography;
using privitix.Enums;
using privitix.classes.entity;
using DataBase = privitix.classes.DataBase;
using Newtonsoft.Json;
using cardsandkeys.classes;

namespace privitix.classes.mobile
{
    /// <summary>
    /// Product data carried by an order item; when built from a table row the sold type is "BM" and
    /// the side-dish limits are fixed at 1 and 10.
    /// </summary>
    public class Product
    {
        public int productId { get; set; }
        public string productDescription { get; set; }
        public decimal price { get; set; }
        public string soldType { get; set; }
        public int? courseNr { get; set; }
        public bool isSideDish { get; set; }
        public string hierarchy { get; set; }
        public int minSideDish { get; set; }
        public int maxSideDish { get; set; }
        public string productionInfo { get; set; }
        public string backGroundColor { get; set; }
        public bool permitEnterPrice { get; set; }
        public bool enterWeight { get; set; }

    }

    /// <summary>
    /// One ordered line, either a main item or a side dish, with pieces and unit price plus
    /// movePieces, the part of pieces that a split, transfer or cancel acts on.
    /// </summary>
    public class OrderItem
    {
        public Product product { get; set; }
        public decimal pieces { get; set; }
        public decimal price { get; set; }
        public string soldType { get; set; }
        public bool deleted { get; set; }
        public long saleCounter { get; set; }
        public int? courseNr { get; set; }
        public int soldCategoryId { get; set; }
        public string productionInfo { get; set; }
        public string textEntered { get; set; }
        public bool isSideDish { get; set; }
        public string hierarchy { get; set; }
        public int? openTableId { get; set; }
        public decimal movePieces { get; set; }
        /// <summary>
        /// Defaults to the construction time; the DataRow constructor replaces it with the stored
        /// order date.
        /// </summary>
        public DateTime orderDate { get; set; } = DateTime.Now;
        public decimal rebateGiven { get; set; }
        public decimal rebatePercentage { get; set; }
        public decimal weight { get; set; }
        public int? SaleId { get; set; }
        public string userName { get; set; }
        public int? tableOpenedId { get; set; }
        public int? customerOpenedId { get; set; }
        /// <summary>
        /// Side-dish items of a main item; both constructors start it empty so callers can add to
        /// it without a null check.
        /// </summary>
        public List<OrderItem> sideDishes { get; set; }

        public OrderItem()
        {
            sideDishes = new List<OrderItem>();
        }
        /// <summary>
        /// Maps one tOpenTables query row; the row must carry every column read here, and a missing
        /// column, or DBNull in a column converted without a check, makes the lookup or conversion
        /// throw.
        /// </summary>
        public OrderItem(DataRow drData)
        {
            // The product counts as a side dish whenever IsSideDishFrom is set, while the item's
            // own isSideDish below is set to false in every case.
            product = new Product()
            {
                productId = Convert.ToInt32(drData["ID_BuffetMenue"]),
                productDescription = drData["MenueDesc"].ToString(),
                price = Convert.ToDecimal(drData["GrossPrice"]),
                soldType = "BM",
                courseNr = 0,
                isSideDish = !Convert.IsDBNull(drData["IsSideDishFrom"]),
                minSideDish = 1,
                maxSideDish = 10,
                productionInfo = drData["ProductionInfo"].ToString(),
                backGroundColor = "#ffffff",
                permitEnterPrice = false,
                enterWeight = false
            };
            pieces = Convert.ToDecimal(drData["cnt"]);
            price = Convert.ToDecimal(drData["GrossPrice"]);
            movePieces = 0;
            soldType = "BM";
            deleted = false;
            saleCounter = Convert.ToInt64(drData["SaleCounter"]);
            courseNr = 0;
            productionInfo = drData["ProductionInfo"].ToString();
            isSideDish = false;
            hierarchy = "/";
            openTableId = Convert.ToInt32(drData["ID_OpenTable"]);
            rebateGiven = 0;
            // A null weight reads as 0, so the weight shares computed later stay numeric.
            weight = Convert.IsDBNull(drData["weight"]) ? 0 : Convert.ToDecimal(drData["weight"]);
            orderDate = Convert.ToDateTime(drData["orderdate"]);
            textEntered = drData["TextEntered"].ToString();
            userName = drData["UserName"].ToString();
            // Sale, opened-table and opened-person ids stay null when their column is DBNull.
            if (!Convert.IsDBNull(drData["ID_Sale"])) SaleId = Convert.ToInt32(drData["ID_Sale"]);
            if (!Convert.IsDBNull(drData["ID_TableOpened"])) tableOpenedId = Convert.ToInt32(drData["ID_TableOpened"]);
            if (!Convert.IsDBNull(drData["ID_PersonOpened"])) customerOpenedId = Convert.ToInt32(drData["ID_PersonOpened"]);
            soldCategoryId = Convert.ToInt32(drData["ID_SoldCategory"]);
            sideDishes = new List<OrderItem>();
        }

        /// <summary>
        /// Filled only by CreateGroupByHashKey; Key is null until that runs, so an item never
        /// hashed never matches a TableActionList key.
        /// </summary>
        private string _groupByHashKey;

        public string Key
        {
            get { return _groupByHashKey; }
        }

        /// <summary>
        /// Line total of this item alone, without side dishes; 3 pieces at 4.50 give 13.50.
        /// </summary>
        public decimal Total
        {
            get
            {
                return pieces * price;
            }
        }

        /// <summary>
        /// Builds a key under which identical orders group: product id, weight and price scaled by
        /// 10000 and rounded to whole numbers, then one braced block per side dish, sorted by
        /// product id so list order does not change the key. For product 12, weight 0.25 and price
        /// 4.50 the text starts "12;2500;45000". The text is MD5-hashed and formatted as
        /// hyphen-separated hex pairs; side dishes must be attached before the call.
        /// </summary>
        public void CreateGroupByHashKey()
        {
            string text = product.productId+";"+(10000*weight).ToString("0") +";"+ (10000*price).ToString("0");
            foreach (OrderItem o in sideDishes.OrderBy(q => q.product.productId))
            {
                text += ";{" + o.product.productId + ";" + o.pieces.ToString("0") + ";" + (10000*price).ToString("0")+ "}";
            }
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] asciiBytes = ASCIIEncoding.Default.GetBytes(text);
            byte[] hashedBytes = md5.ComputeHash(asciiBytes);
            _groupByHashKey = BitConverter.ToString(hashedBytes);
        }

        /// <summary>
        /// Builds the statements that take movePieces off this row: pieces and spprice drop by the
        /// moved amount and weight by its proportional share, so weight 0.6 over 3 pieces with 1
        /// moved removes 0.2. The pieces&gt;= condition makes the UPDATE change nothing when the
        /// row holds fewer pieces than are to be moved.
        /// </summary>
        public string SQLUpdateForSplit()
        {
            string sql = "";
            sql += "\nUPDATE tOpenTables SET pieces=pieces - ";
            sql += Utils.SQLNumber(movePieces);
            sql += ",spprice=spprice - ";
            sql += Utils.SQLNumber(price * movePieces);
            sql += ",weight=weight- ";
            sql += Utils.SQLNumber(weight * movePieces / pieces);
            sql += " WHERE ID_OpenTable=" + openTableId.ToString() + " AND pieces>=" + Utils.SQLNumber(movePieces);
            //  Backup first if required


            if (GlobalVars.Setting.BackupOpenTableHistory)
            {
                // With history backup on, a copy of the row goes to tOpenTablesInvoices carrying
                // the moved pieces and amount plus the last booking data held in
                // GlobalVars.Billing.
                sql += "\nINSERT INTO tOpenTablesInvoices ([ID_OpenTable], [ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], [pieces], [spprice], [ErrorCode], [ID_Invoice], [InvoiceDate])";
                sql += "\nSELECT " + openTableId.ToString() + ",[ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], ";
                sql += "\n" + Utils.SQLNumber(movePieces) + ",";
                sql += "\n" + Utils.SQLNumber(price * movePieces) + ",";
                // Going by column order, the negated booking category lands in ErrorCode, the
                // invoice number in ID_Invoice and the booking date in InvoiceDate.
                sql += (-(int)GlobalVars.Billing.LastTableDoBookingCategory).ToString() + ",";
                sql += GlobalVars.Billing.LastTableDoBookingInvoiceNumber.ToString() + ",";
                sql += Utils.SQLDate(GlobalVars.Billing.LastTableDoBooking);
                sql += "\nFROM tOpenTables  WHERE ID_OpenTable=" + openTableId.ToString() + ";";
            }

            return sql;
        }


        /// <summary>
        /// Builds the statements that move movePieces of this row to another table, chair or
        /// customer: an INSERT...SELECT copies the row under newSaleCounter, statements from
        /// GlobalVars.SQLCommand record the transfer, and the source row is reduced last. The copy
        /// must come first, since its SELECT computes the weight and spprice shares from the
        /// unreduced pieces, and its pieces&gt;= condition would no longer hold once a row moved in
        /// full had dropped to 0 pieces.
        /// </summary>
        public string SQLUpdateForTransfer(int fromId,int chairNr,int tableTransferId, int chairTransferNr,int customerTransferId,long newSaleCounter,bool isSideDish)
        {
            string sql = "";
            sql += "\nINSERT INTO tOpenTables(ID_Table,ID_BuffetMenue,pieces,weight,spprice,SoldType,orderdate,UserName,SaleCounter,IsSideDishFrom,CourseNr,ProductionInfo,TextEntered,ChairNumber,ID_Contact,GivenRebatePercentage,ID_SoldCategory,";
            sql += "ID_TableOpened,ID_PersonOpened,ID_Sale)";
            sql += " SELECT ";
            sql += tableTransferId.ToString()+",";
            sql += "ID_BuffetMenue,";
            sql += Utils.SQLNumber(movePieces)+",";
            // Shares computed in SQL from the stored row; spprice 13.50 over 3 pieces with 2 moved
            // copies 9.00.
            sql += "weight* "+ Utils.SQLNumber(movePieces) + "/pieces,";
            sql += "spprice* "+ Utils.SQLNumber(movePieces) + "/pieces,";
            sql += "SoldType,";
            sql += "orderdate,UserName,";
            sql += newSaleCounter.ToString() + ",";
            // A main item gets no parent; a side dish points IsSideDishFrom at newSaleCounter,
            // which the basket passes as the parent's new counter, so the link holds after the
            // move.
            if (!isSideDish)
            {
                sql += "NULL,";
            }
            else
            {
                sql += newSaleCounter.ToString() + ",";
            }
            sql += "CourseNr,ProductionInfo,TextEntered,";
            sql += chairTransferNr.ToString() + ",";
            // A customerTransferId of 0 or less stores a NULL contact.
            if (customerTransferId > 0) sql += customerTransferId.ToString() + ",";
            else sql += "NULL,";
            sql += "GivenRebatePercentage,ID_SoldCategory,"; 
            sql += "ID_TableOpened,ID_PersonOpened,ID_Sale ";
            sql += "FROM tOpenTables ";
            sql += "WHERE ID_OpenTable=" + openTableId.ToString();
            sql += " AND Pieces>=" + Utils.SQLNumber(movePieces) + ";\n";


            sql += GlobalVars.SQLCommand.TableTransferToDoBoard(Convert.ToInt32(openTableId), newSaleCounter);
            // When moving to a customer, fromId goes in as the first id and the second is "0";
            // otherwise the two swap.
            sql += "\n"+ GlobalVars.SQLCommand.SaveTableTransfer(this, customerTransferId!=0 ? fromId.ToString() : "0", customerTransferId != 0 ? "0" : fromId.ToString(), customerTransferId.ToString(), tableTransferId.ToString());
            // Same reduction and condition as in SQLUpdateForSplit, run after the copy.
            sql += "\nUPDATE tOpenTables SET pieces=pieces - ";
            sql += Utils.SQLNumber(movePieces);
            sql += ",spprice=spprice - ";
            sql += Utils.SQLNumber(price * movePieces);
            sql += ",weight=weight- ";
            sql += Utils.SQLNumber(weight * movePieces / pieces);
            sql += " WHERE ID_OpenTable=" + openTableId.ToString()+" AND pieces>="+Utils.SQLNumber(movePieces);

            return sql;
        }

        /// <summary>
        /// Generates the same statements as SQLUpdateForSplit, including the optional history copy,
        /// for items being cancelled.
        /// </summary>
        public string SQLUpdateForCancel()
        {
            string sql = "";
            sql += "\nUPDATE tOpenTables SET pieces=pieces - ";
            sql += Utils.SQLNumber(movePieces);
            sql += ",spprice=spprice - ";
            sql += Utils.SQLNumber(price * movePieces);
            sql += ",weight=weight- ";
            sql += Utils.SQLNumber(weight * movePieces / pieces);
            sql += " WHERE ID_OpenTable=" + openTableId.ToString() + " AND pieces>=" + Utils.SQLNumber(movePieces);
            if (GlobalVars.Setting.BackupOpenTableHistory)
            {
                sql += "\nINSERT INTO tOpenTablesInvoices ([ID_OpenTable], [ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], [pieces], [spprice], [ErrorCode], [ID_Invoice], [InvoiceDate])";
                sql += "\nSELECT " + openTableId.ToString() + ",[ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], ";
                sql += "\n" + Utils.SQLNumber(movePieces) + ",";
                sql += "\n" + Utils.SQLNumber(price * movePieces) + ",";
                sql += (-(int)GlobalVars.Billing.LastTableDoBookingCategory).ToString() + ",";
                sql += GlobalVars.Billing.LastTableDoBookingInvoiceNumber.ToString() + ",";
                sql += Utils.SQLDate(GlobalVars.Billing.LastTableDoBooking);
                sql += "\nFROM tOpenTables  WHERE ID_OpenTable=" + openTableId.ToString() + ";";
            }

            return sql;
        }

    }

    /// <summary>
    /// Order items for one table, chair or customer, either received from a mobile client or loaded
    /// from tOpenTables for splitting, transferring or cancelling.
    /// </summary>
    public class MobileBasket
    {
        public List<OrderItem> orderItemList { get; set; }
        public String orderTime { get; set; }
        public String guid { get; set; }
        public String userName { get; set; }
        public int? tableId { get; set; }
        public int? customerId { get; set; }
        public int? chairNumber { get; set; }
        public int? paymentId { get; set; }
        public string printerName { get; set; }
        public int? bookingCategory { get; set; }
        public string productionPrinterList { get; set; }
        public string pageMessage { get; set; }
        public string clientIP { get; set; }
        public string dispensingSystemIP { get; set; }
        /// <summary>
        /// Fixes the JSON name of the payment result to "paymentResult" for serialization and
        /// deserialization.
        /// </summary>
        [JsonProperty(PropertyName = "paymentResult")]
        public CardPaymentResult paymentResult { get; set; }

        /// <summary>
        /// orderItemList stays null here, so it must be set before the SQL builders or log
        /// constructors use it.
        /// </summary>
        public MobileBasket()
        {
        }

        /// <summary>
        /// Top-level items are rows with no IsSideDishFrom; each collects the rows whose
        /// IsSideDishFrom equals its SaleCounter as side dishes. Side-dish rows whose parent row is
        /// not in the table are not added anywhere.
        /// </summary>
        public MobileBasket(DataTable Data)
        {
            orderItemList = new List<OrderItem>();
            foreach (DataRow drData in Data.Rows)
            {
                if (Convert.IsDBNull(drData["IsSideDishFrom"]))
                {
                    OrderItem orderItem = new OrderItem(drData);
                    // DataTable.Select filter text; the counter is a number, so it needs no
                    // quoting.
                    foreach (DataRow drSideDish in Data.Select("IsSideDishFrom=" + orderItem.saleCounter.ToString()))
                    {
                        OrderItem sideDish = new OrderItem(drSideDish);
                        orderItem.sideDishes.Add(sideDish);
                    }
                    // Hashed only after the side dishes are attached, since they form part of the
                    // key.
                    orderItem.CreateGroupByHashKey();
                    orderItemList.Add(orderItem);
                }
            }
        }

        /// <summary>
        /// Marks which pieces to act on: each action's movePieces are spread over items with the
        /// same Key that still have unmarked pieces. An item with room takes the whole rest;
        /// otherwise it is marked for all its pieces and the loop looks for the next match.
        /// Example: moving 5 over two matching items of 3 pieces marks 3 on the first and 2 on the
        /// second. An action's movePieces reach 0 unless no more matching items are found.
        /// </summary>
        public void SubtractTableAction(List<TableActionList> tableActionList)
        {
            foreach (TableActionList tableAction in tableActionList)
            {
                while (tableAction.movePieces > 0)
                {
                    // Items already fully marked are skipped, so each pass takes a new item or
                    // ends the loop.
                    OrderItem orderItem = this.orderItemList.Find(q => q.Key == tableAction.key && q.pieces != q.movePieces);
                    if (orderItem == null) break;
                    if (orderItem.pieces - orderItem.movePieces >= tableAction.movePieces)
                    {
                        orderItem.movePieces += tableAction.movePieces;
                        foreach (OrderItem oSide in orderItem.sideDishes)
                        {
                            // Side dishes follow in proportion: 6 side pieces on a 3-piece main
                            // item give a ratio of 2, so moving 2 main pieces marks 4.
                            decimal movePcs = oSide.pieces / orderItem.pieces;
                            oSide.movePieces += tableAction.movePieces * movePcs;
                        }
                        tableAction.movePieces = 0;
                    }
                    else
                    {
                        orderItem.movePieces += orderItem.pieces;
                        foreach (OrderItem oSide in orderItem.sideDishes)
                        {
                            oSide.movePieces += oSide.pieces;
                        }
                        tableAction.movePieces -= orderItem.pieces;
                    }
                }
            }
            // Items no action touched are removed, so the SQL builders act only on marked items.
            orderItemList.RemoveAll(q => q.movePieces == 0);
        }

        /// <summary>
        /// Hands the basket to GlobalVars.Billing for adding; CancelCart does the same for
        /// cancelling.
        /// </summary>
        public void CreateCart()
        {
            GlobalVars.Billing.AddMenueByOpenTables(this);
        }

        public void CancelCart()
        {
            GlobalVars.Billing.CancelMenueByOpenTables(this);
        }


        /// <summary>
        /// Concatenates the split statements of every item and its side dishes, then deletes the
        /// rows that reached zero pieces.
        /// </summary>
        public string SQLForSplitTable()
        {
            string _sql = "";

            foreach (OrderItem _o in orderItemList)
            {
                _sql += _o.SQLUpdateForSplit();
                foreach (OrderItem _os in _o.sideDishes)
                {
                    _sql += _os.SQLUpdateForSplit();
                }
            }
            _sql += "\nDELETE tOpenTables WHERE pieces=0;";
            return _sql;
        }


        /// <summary>
        /// Each main item gets the next sale counter after the last one stored in the local
        /// database, and its side dishes reuse that number as their parent link. The batch ends by
        /// deleting emptied rows and appending SetLastTableAction.
        /// </summary>
        public string SQLForTransferTable(int fromId, int chairNr,int tableTransferId, int chairTransferId,int customerTransferId)
        {
            string _sql = "Declare @tmpId int;\n";

            // The counter is read while the SQL is built, not when the batch runs.
            long saleCounterAdd = Convert.ToInt64(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.LastSaleCounter, DataBase.DatabaseType.LocaleDatabase));

            foreach (OrderItem _o in orderItemList)
            {
                saleCounterAdd++;
                _sql += _o.SQLUpdateForTransfer(fromId, chairNr, tableTransferId, chairTransferId,customerTransferId,saleCounterAdd, false);
                foreach (OrderItem _os in _o.sideDishes)
                {
                    _sql += _os.SQLUpdateForTransfer(fromId, chairNr, tableTransferId, chairTransferId, customerTransferId, saleCounterAdd, true);
                }
            }
            _sql += "\nDELETE tOpenTables WHERE pieces=0;";
            _sql += "\n" + GlobalVars.SQLCommand.SetLastTableAction+";";
            return _sql;

        }

        /// <summary>
        /// Cancel counterpart of SQLForSplitTable that also appends SetLastTableAction.
        /// </summary>
        public string SQLForCancelFromTable()
        {
            string _sql = "";

            foreach (OrderItem _o in orderItemList)
            {
                _sql += _o.SQLUpdateForCancel();
                foreach (OrderItem _os in _o.sideDishes)
                {
                    _sql += _os.SQLUpdateForCancel();
                }
            }
            _sql += "\nDELETE tOpenTables WHERE pieces=0;";
            _sql += "\n" + GlobalVars.SQLCommand.SetLastTableAction + ";";
            return _sql;

        }

    }

    /// <summary>
    /// One requested move: the OrderItem group Key and how many pieces to move; SubtractTableAction
    /// lowers movePieces as it marks items.
    /// </summary>
    public class TableActionList
    {
        public int id { get; set; }
        public String key { get; set; }
        public decimal pieces { get; set; }
        public decimal movePieces { get; set; }
    }

    /// <summary>
    /// Command sent for a table; tableCommand holds a TableCommands value as an int.
    /// </summary>
    public class TableCommand
    {
        public int tableCommand { get; set; }
        public String guid { get; set; }
        public int tableId { get; set; }
        public int? chairNumber { get; set; }
        public int transferTableId { get; set; }
        public int transferCustomerId { get; set; }
        /// <summary>
        /// pax is a public field rather than a property; Newtonsoft.Json still serializes public
        /// fields by default.
        /// </summary>
        public int? pax;
        public int? transferChairNumber { get; set; }
        public Boolean isCustomer { get; set; }
        public string printerName { get; set; }
        public string userName { get; set; }
        public List<TableActionList> tableActionList { get; set; }
        public List<PaymentItem> paymentList { get; set; }
        public string pageMessage { get; set; }
        public string clientIP { get; set; }
        public long? invoiceId { get; set; }
        public string terminalIP { get; set; }
        public List<Voucher> voucherRedeemList { get; set; }

    }

    /// <summary>
    /// Log entry whose Description is built by the constructors from a basket, a customer order or
    /// a table command.
    /// </summary>
    public class MobileLogItem
    {
        public String Description { get; set; }
        public int State { get; set; }
        public int ErrorCount { get; set; }
        public String User { get; set; }
        public DateTime Date { get; set; } = DateTime.Now;

        public MobileLogItem()
        {
        }

        /// <summary>
        /// Description is the action with the user in brackets, then one line per item such as "2 x
        /// Soup", with " [storniert]" after deleted items; orderItemList must not be null.
        /// </summary>
        public MobileLogItem(MobileBasket mobileBasket,string Action)
        {
            User = mobileBasket.userName;
            StringBuilder sbDesc = new StringBuilder(Action + " [" + mobileBasket.userName + "]");
            foreach (OrderItem o in mobileBasket.orderItemList)
            {
                sbDesc.Append("\r\n");
                sbDesc.Append(o.pieces.ToString() + " x " + o.product.productDescription);
                if (o.deleted) { sbDesc.Append(" [storniert]"); }
            }
            Description = sbDesc.ToString();
        }

        /// <summary>
        /// Customer orders are logged under the fixed user "KUNDE".
        /// </summary>
        public MobileLogItem(vallania.api.TableOrder.OrderItemsRequest tableOrder, string Action)
        {
            User = "KUNDE";
            StringBuilder sbDesc = new StringBuilder(Action + " [" + User + "]");
            foreach (vallania.api.TableOrder.OrderItem o in tableOrder.OrderItems)
            {
                sbDesc.Append("\r\n");
                sbDesc.Append(o.pieces.ToString() + " x " + o.description);
            }
            Description = sbDesc.ToString();
        }

        /// <summary>
        /// Logs the action with the command's enum name; an int that matches no TableCommands
        /// member prints as its number.
        /// </summary>
        public MobileLogItem(TableCommand tableCommand,string Action)
        {
            User = tableCommand.userName;
            Description = Action + " "+((TableCommands)tableCommand.tableCommand).ToString();
        }



    }

}
