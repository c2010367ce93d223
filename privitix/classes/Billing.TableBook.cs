/*
 * Turns a table's or customer's open items (rows of tOpenTables in the local database) into a paid
 * bill, and books the current cart onto a table or customer. The billing paths read the open items
 * and re-add each row to the cart through AddMenueByOpenTables. They also build one SQL batch that
 * subtracts the billed pieces and amounts and deletes rows that reach zero pieces, and that batch
 * runs only after the cart is filled. The booking paths go the other way: they write one
 * TableBookLine statement per cart item, print production tickets and clear the bill. All methods
 * read and change the same instance fields (_cart, m_tableid, m_chairnr, m_total) and GlobalVars
 * settings and customer.
 */
using privitix.classes.entity;
using cardsandkeys.classes;
using epsondisplay;
using FastMember;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Numerics;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using touchme;


namespace privitix.classes
{
    public partial class Billing  
    {

        /// <summary>
        /// Bills every open item of TableNr with a single payment of category PaymentCategory. The
        /// bill itself is issued against the configured default table and chair 0, because the
        /// fields are reset first; TableNr only selects which items are read. Nothing happens when
        /// the table has no open items. Any exception is logged and swallowed, so callers get no
        /// failure signal.
        /// </summary>
        public void BillTable(int TableNr, int ChairNr, int PaymentCategory)
        {
            m_tableid = GlobalVars.Setting.DefaultTable;
            m_chairnr = 0;
            m_tabledesc = GlobalVars.Setting.DefaultTableDescription;
            // posfaktor is the per-unit price handed to AddMenueByOpenTables, and nPreisauftisch
            // is the quantity (piece count or weight) it applies to.
            decimal nPreisauftisch, posfaktor = 0;
            LastBillingAction = DateTime.Now;
            nPreisauftisch = 1;
            try
            {
                GlobalVars.Action();
                string sSQL;
                DataTable dt;
                DataRow dr;

                // The chair argument is 0 here, so the query is built for the whole table rather
                // than one chair.
                sSQL = GlobalVars.SQLCommand.OpenTableItems(TableNr, 0);

                dt = GlobalVars.DataBase.ExecuteGetDataTable(sSQL, DataBase.DatabaseType.LocaleDatabase);

                // Both the deduction SQL and the cart rebuild happen only inside this block, so an
                // empty result leaves the cart and tOpenTables unchanged.
                if (dt.Rows.Count > 0)
                {
                    String SQLTable = "";

                    // Each open row gets its own UPDATE that subtracts the billed count and total.
                    // For example, cnt 2 and total 12.50 on row 17 yields pieces=pieces - 2,
                    // spprice=spprice - 12.50 for ID_OpenTable=17.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        dr = dt.Rows[i];

                        SQLTable += "UPDATE tOpenTables SET pieces=pieces - ";
                        SQLTable += dr["cnt"].ToString();

                        SQLTable += ",spprice=spprice - ";
                        SQLTable += Utils.SQLNumber(Convert.ToDecimal(dr["total"]));

                        SQLTable += " WHERE ID_OpenTable=" + dr["ID_OpenTable"].ToString() + ";\n";
                    }

                    // Runs after all the UPDATEs in the same batch, so rows that were billed
                    // completely are removed, while partially billed rows stay open with their
                    // remainder.
                    SQLTable += "DELETE tOpenTables WHERE pieces=0;\n";
                    SQLTable = GlobalVars.SQLCommand.CreateTryCatchBlock(SQLTable);

                    int isSideDishFrom;
                    DateTime orderdate;


                    // Second pass over the same rows, this time to rebuild the cart. The deduction
                    // SQL is executed only after this loop and the payment succeed, so an
                    // exception here leaves tOpenTables untouched.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // -1 marks a row that is not a side dish and becomes null in the
                        // AddMenueByOpenTables call.
                        isSideDishFrom = -1;


                        if (!Convert.IsDBNull(dt.Rows[i]["IsSideDishFrom"]))
                        {
                            isSideDishFrom = Convert.ToInt32(dt.Rows[i]["IsSideDishFrom"]);
                        }
                        orderdate = Convert.ToDateTime(dt.Rows[i]["orderdate"]);



                        // Quantity defaults to the piece count and is replaced by the weight when
                        // the row has a non-zero weight, so weighed items are priced per weight
                        // unit rather than per piece.
                        nPreisauftisch = Convert.ToInt32(dt.Rows[i]["cnt"]);
                        if (!Convert.IsDBNull(dt.Rows[i]["weight"]))
                        {
                            if (Convert.ToDecimal(dt.Rows[i]["weight"]) != 0)
                            {
                                nPreisauftisch = Convert.ToDecimal(dt.Rows[i]["weight"]);
                            }
                        }
                        if (nPreisauftisch != 0)
                        {
                            // Unit price is total divided by quantity, rounded to 4 decimals. For
                            // example, total 7.00 at weight 0.350 gives 20.0000, and total 12.50
                            // for 2 pieces gives 6.2500.
                            posfaktor = Math.Round(Convert.ToDecimal(dt.Rows[i]["total"]) / nPreisauftisch, 4);
                        }

                        decimal? rebatePercentage = null;
                        if (!Convert.IsDBNull(dt.Rows[i]["GivenRebatePercentage"]))
                        {
                            rebatePercentage = Convert.ToDecimal(dt.Rows[i]["GivenRebatePercentage"]);
                        }

                        int PriceListId = Convert.ToInt32(dt.Rows[i][PRICELIST_ID_FIELD]);




                        // Every nullable column is mapped from DBNull to null, except SaleCounter,
                        // which becomes 0, so the rebuilt cart item carries the original sale,
                        // opener, tare and open-table links.
                        AddMenueByOpenTables(PriceListId, dt.Rows[i]["SellType"].ToString(), nPreisauftisch, posfaktor, orderdate, Convert.IsDBNull(dt.Rows[i]["SaleCounter"]) ? 0 : Convert.ToInt64(dt.Rows[i]["SaleCounter"]), isSideDishFrom == -1 ? (Nullable<long>)null : Convert.ToInt64(isSideDishFrom), Convert.ToInt32(dt.Rows[i]["ID_SoldCategory"]),
                            dt.Rows[i]["ProductionInfo"].ToString(), dt.Rows[i]["TextEntered"].ToString(), rebatePercentage, dt.Rows[i]["UserName"].ToString(),
                            Convert.IsDBNull(dt.Rows[i]["ID_Sale"]) ? (int?)null : Convert.ToInt32(dt.Rows[i]["ID_Sale"]),
                            Convert.IsDBNull(dt.Rows[i]["ID_TableOpened"]) ? (int?)null : Convert.ToInt32(dt.Rows[i]["ID_TableOpened"]),
                            Convert.IsDBNull(dt.Rows[i]["ID_PersonOpened"]) ? (int?)null : Convert.ToInt32(dt.Rows[i]["ID_PersonOpened"]),
                        Convert.IsDBNull(dt.Rows[i]["Tare"]) ? (Nullable<decimal>)null : Convert.ToDecimal(dt.Rows[i]["Tare"]),
                            Convert.IsDBNull(dt.Rows[i]["ID_OpenTable"]) ? (int?)null : Convert.ToInt32(dt.Rows[i]["ID_OpenTable"])
                            );

                    }
                    // The cart backup is started without awaiting it and runs alongside the
                    // payment and bill creation below.
                    Task.Run(() => BackupCartData());

                    // The payment is added for the full cart total before the open-table
                    // deductions are written, so a failure while adding the payment keeps the
                    // table's items open.
                    AddPayment(PaymentCategory, CalculateTotal());
                    GlobalVars.DataBase.ExecuteNonQuery(SQLTable, DataBase.DatabaseType.LocaleDatabase);
                    // Recalculated after the payment is added, so m_total reflects the cart with
                    // its payment before it is copied into CashGiven.
                    CalculateTotal();
                    // Cash given equals the total and the tip is zeroed, so the bill shows no
                    // change due.
                    _cart.CashGiven = m_total;
                    m_tip = 0;
                    CreateBill(0, false, false, null, false);
                    DeleteBill(true);
                }
            }
            catch (Exception e)
            {

                Log.LogError(e, "Billing.BillTable", true);
            }
        }
        
        /// <summary>
        /// Returns whether a table action, or a customer action when IsCsutomer is true, may
        /// proceed on this terminal. Without a POS setting, or with POS "0", every action is
        /// permitted without a database query. Otherwise the action is allowed only when the scalar
        /// query returns 0. A null result also converts to 0, because Convert.ToInt32 of a null
        /// string is 0.
        /// </summary>
        public bool TableActionPermitted(int TableId,bool IsCsutomer)
        {
            if (string.IsNullOrEmpty(GlobalVars.Setting.POS) || GlobalVars.Setting.POS == "0")
            {
                return true;
            }
            var sSQL = "";
            if (!IsCsutomer)
            {
                sSQL = GlobalVars.SQLCommand.TableActionPermitted(TableId);
            }
            else
            {
                sSQL = GlobalVars.SQLCommand.CustomerActionPermitted(TableId);
            }
           
            int sID = Convert.ToInt32( GlobalVars.DataBase.ExecuteScalar(sSQL, DataBase.DatabaseType.LocaleDatabase));
            return sID == 0;
        }

        /// <summary>
        /// Synchronous booking of the cart onto the current table, or onto the current customer
        /// when bIsCustomer is set and the customer exists. When no table is set and this is not a
        /// customer booking, SelectTable is called first; if a table is still not chosen, nothing
        /// is booked but the method still returns true. Returns false on a voucher in the cart or
        /// on an exception, which also shows an error box.
        /// </summary>
        [Obsolete]
        public bool TableBook(bool bIsCustomer = false, BookingStatus bookingStatus = BookingStatus.Classic, bool addToTemporaryQuery = false)
        {
            try
            {
                if (m_tableid == 0 && !bIsCustomer)
                {
                    SelectTable();
                }
                if (m_tableid != 0 || (bIsCustomer && GlobalVars.Customer.Exists))
                {
                    DateTime orderdate = DateTime.Now;
                    string sSQL = "";
                    m_maxopentableid = 0;

                    // Carts containing a voucher item cannot be put on a table. The error event is
                    // raised only when a handler is attached, and the booking stops.
                    if (_cart.VoucherItemExists)
                    {
                        if (this.BillingErrorOccurred != null)
                            this.OnErrorOccurred(this, new MessageEventArgs(Privitix.Languages.Resources.Msg_VoucherNotPlacedOnTable));
                        return false;
                    }

                    if (GlobalVars.Setting.UseDispensingSystem)
                    {
                        // A refusal from the dispensing system ends the call here, after resetting
                        // the cursor and refreshing, and nothing is written to tOpenTables.
                        if (!SendToDispensingSystem(_cart.Items.ToList()))
                        {
                            Cursor.Current = Cursors.Default;
                            SendRefresh();
                            return true;
                        }
                    }

                    // Records the highest existing ID_OpenTable before the new lines are inserted.
                    // A null or empty scalar, as on an empty table, leaves m_maxopentableid at 0.
                    sSQL = "SELECT MAX(ID_OpenTable) AS MAXID FROM tOpenTables;";
                    string sID = GlobalVars.DataBase.ExecuteScalar(sSQL, DataBase.DatabaseType.LocaleDatabase);
                    if (sID != null && sID.Length > 0)
                    {
                        m_maxopentableid = Convert.ToInt32(sID);
                    }
                    sSQL = "";

                    //Kunde an den Tisch binden
                    if (!bIsCustomer && GlobalVars.Setting.AllowTableCustomerSharing)
                    {
                        // With table sharing enabled, a customer already attached to this table
                        // becomes the current customer, so the new lines below are written with
                        // that ID_Person.
                        var customerId = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetCustomerOnTable(m_tableid), DataBase.DatabaseType.LocaleDatabase));
                        if (customerId > 0)
                        {
                            GlobalVars.Customer.ID_Person = customerId;
                        }
                    }

                    // Cart items are aggregated and weight production info removed before the sale
                    // is calculated and before any SQL line is generated from the items.
                    _cart.AggregateCartItems();
                    _cart.RemoveWeightProductionInfo();

                    // The sale calculation is started without awaiting it; the loop below polls
                    // its running flag every 10 ms and gives up after 3 seconds, so booking
                    // continues even if the calculation is still running.
                    Task<bool>.Run(() => CalculateSale(Sale.SaleCategory.Order));
                    var startTime = DateTime.Now;
                    while (m_sale.CalculationTaskIsRunning && startTime.AddSeconds(3) > DateTime.Now)
                    {
                        System.Threading.Thread.Sleep(10); //macht die Funktion singlethreaded und verhindert das Blockieren des Prints
                    }

                    // One TableBookLine statement per cart item, all sharing the same orderdate,
                    // table, chair, customer, booking status and billing mode, concatenated into
                    // one batch.
                    foreach (CartItem item in _cart.Items)
                    {
                        sSQL += GlobalVars.SQLCommand.TableBookLine(item, orderdate, m_tableid, m_chairnr, GlobalVars.Customer.ID_Person, bookingStatus, m_billingmode);
                    }

                    // With addToTemporaryQuery the batch is not executed. It replaces whatever was
                    // queued in the database's temporary query, and the cart is kept because
                    // DeleteBill is skipped further down.
                    if (addToTemporaryQuery == false)
                    {
                        sSQL = GlobalVars.SQLCommand.CreateTryCatchBlock(sSQL);
                        GlobalVars.DataBase.ExecuteNonQuery(sSQL, DataBase.DatabaseType.LocaleDatabase);
                    }
                    else
                    {
                        GlobalVars.DataBase.ClearTmpQuery();
                        GlobalVars.DataBase.AddTmpQuery(sSQL);
                    }

                    // Broker message text: database user, then customer contact code or table
                    // description, then the total formatted with two decimals, separated by the
                    // &#10132; entity.
                    string sMessage = GlobalVars.Setting.DatabaseUser + "&#10132;";
                    sMessage += (bIsCustomer ? GlobalVars.Customer.EmployeeData["ContactCode"].ToString() : "Tisch: " + m_tabledesc) + "&#10132;" + m_total.ToString("#,##0.00") + " verbucht";

                    // Production tickets are printed only for Classic bookings; this call is
                    // started without being awaited.
                    if (bookingStatus == BookingStatus.Classic)
                        PrintProductionAsync(SetProductionPrintData());

                    SetTableOpener(addToTemporaryQuery);
                    SetBookedSalesRedeemed();//das muss vor dem Löschen kommen

                    if (m_loss)
                        PrintLoss(false);

                    // The cart is cleared only when the lines were actually written; a queued
                    // booking keeps it for the later commit.
                    if (!addToTemporaryQuery)
                    {
                        DeleteBill(true);
                    }

                    GlobalVars.SetLastTableAction();
                    MessageBroker.SendMessage(sMessage, GlobalVars.Setting.MessageBrokerTimeToLiveSendInvoice, default);

                    GlobalVars.WebTransfer.SendTotalsAsync();
                }
                Cursor.Current = Cursors.Default;
                SendRefresh();
                return true;


            }
            catch (Exception e)
            {
                Cursor.Current = Cursors.Default;
                Log.LogError(e, "Billing.TableBook", true);
                MessageBox.Show("Die Tischbuchung ist fehlgeschlagen.\nPrüfen Sie Netzwerkverbindung und Serverstatus!", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        /// <summary>
        /// Asynchronous booking of the cart onto the current table or the current customer, with
        /// extra checks beyond the synchronous version. Cancellation carts are refused, and a
        /// dispensing-system refusal returns false. The production printer list is taken before the
        /// SQL is built, and the open-table list is sent when table ordering is enabled. Returns
        /// true when booked or when there is neither a table nor an existing customer. Returns
        /// false on refusal or exception, and an exception also shows an error box.
        /// </summary>
        public async Task<bool> TableBookAsync(bool bIsCustomer = false, BookingStatus bookingStatus = BookingStatus.Classic, bool addToTemporaryQuery = false)
        {
            try
            {
                if (m_tableid != 0 || (bIsCustomer && GlobalVars.Customer.Exists))
                {
                    //Kunde an den Tisch binden
                    int tmpTableId = m_tableid;
                    // customerId stays null for a table booking unless a customer is found on the
                    // table below, so TableBookLine receives no contact in that case.
                    int? customerId = null;
                    if (bIsCustomer)
                    {
                        customerId = GlobalVars.Customer.ID_Person;
                        // Without table sharing, a customer booking is detached from any table:
                        // table and chair are zeroed both in the fields and in tmpTableId, so the
                        // lines are written for the customer only.
                        if (!GlobalVars.Setting.AllowTableCustomerSharing)
                        {
                            m_tableid = 0;
                            m_chairnr = 0;
                            tmpTableId = 0;
                        }
                    }

                   DateTime orderdate = DateTime.Now;
                    string strSQL = "";
                    m_maxopentableid = 0;

                    if (_cart.VoucherItemExists)
                    {
                        if (this.BillingErrorOccurred != null)
                            this.OnErrorOccurred(this, new MessageEventArgs(Privitix.Languages.Resources.Msg_VoucherNotPlacedOnTable));
                        return false;
                    }
                    // Items in cancellation mode cannot be booked onto a table; the error event is
                    // raised and nothing is written.
                    if (CurrentSoldCategory == SoldCategory.Storno)
                    {
                        this.OnErrorOccurred(this, new MessageEventArgs(Privitix.Languages.Resources.Msg_CancelNotPlacedOnTable));
                        return false;
                    }
                    if (GlobalVars.Setting.UseDispensingSystem)
                    {
                        if (!await SendToDispensingSystemAsync(_cart.Items.ToList()))
                        {
                            return false;
                        }
                    }
                    strSQL = "SELECT MAX(ID_OpenTable) AS MAXID FROM tOpenTables;";
                    string sID = GlobalVars.DataBase.ExecuteScalar(strSQL, DataBase.DatabaseType.LocaleDatabase);
                    if (sID != null && sID.Length > 0)
                    {
                        m_maxopentableid = Convert.ToInt32(sID);
                    }
                    strSQL = "";
                    //Kunde an den Tisch binden
                    if (!bIsCustomer && GlobalVars.Setting.AllowTableCustomerSharing)
                    {
                        var CustomerId = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetCustomerOnTable(tmpTableId), DataBase.DatabaseType.LocaleDatabase));
                        if (CustomerId > 0)
                        {
                            customerId = CustomerId;
                            GlobalVars.Customer.ID_Person = CustomerId;
                        }
                    }
                    _cart.AggregateCartItems();
                    _cart.RemoveWeightProductionInfo();
                    // The calculation is awaited here, yet the 3-second poll of
                    // CalculationTaskIsRunning still follows, in case the calculation keeps its
                    // flag set after the returned task completes.
                    await CalculateSale(privitix.classes.entity.Sale.SaleCategory.Order);
                    var startTime = DateTime.Now;
                    while (m_sale.CalculationTaskIsRunning && startTime.AddSeconds(3) > DateTime.Now)
                    {
                        System.Threading.Thread.Sleep(10); //macht die Funktion singlethreaded und verhindert das Blockieren des Prints
                    }


                    // The printer list is built from the cart before the SQL is generated and
                    // before DeleteBill clears the cart; an empty list skips production printing
                    // below.
                    List<string> printerList = SetProductionPrintData();

                    foreach (CartItem item in _cart.Items)
                    {
                        strSQL += GlobalVars.SQLCommand.TableBookLine(item, orderdate, tmpTableId, m_chairnr, customerId, bookingStatus, m_billingmode);
                    }

                    if (addToTemporaryQuery == false)
                    {

                        strSQL = GlobalVars.SQLCommand.CreateTryCatchBlock(strSQL);
                        await GlobalVars.DataBase.ExecuteNonQueryAsync(strSQL, DataBase.DatabaseType.LocaleDatabase);
                        // The cart backup is cleared only after the batch has been executed
                        // without an exception, so a failed write keeps the backup.
                        ClearCartDataBackup();
                    }
                    else
                    {
                        GlobalVars.DataBase.ClearTmpQuery();
                        GlobalVars.DataBase.AddTmpQuery(strSQL);
                    }
                    string sMessage = GlobalVars.Setting.DatabaseUser + "&#10132;";
                    sMessage += (bIsCustomer ? GlobalVars.Customer.EmployeeData["ContactCode"].ToString() : "Tisch: " + m_tabledesc) + "&#10132;" + m_total.ToString("#,##0.00") + " verbucht";
                    if (bookingStatus == BookingStatus.Classic && printerList.Count > 0)
                        await PrintProductionAsync(printerList);
                    SetTableOpener(addToTemporaryQuery);
                    SetBookedSalesRedeemed();//das muss vor dem Löschen kommen

                    // Only table bookings with table ordering enabled push the open-table list;
                    // customer bookings do not.
                    if (GlobalVars.Setting.TableOrder && !bIsCustomer)
                        GlobalVars.WebTransfer.SendOpenTablesAsync();

                    if (m_loss)
                        PrintLoss(false);

                    if (!addToTemporaryQuery)
                    {
                        DeleteBill(true);
                    }

                    GlobalVars.SetLastTableAction();

                    MessageBroker.SendMessage(sMessage, GlobalVars.Setting.MessageBrokerTimeToLiveSendInvoice, default);

                    GlobalVars.WebTransfer.SendTotalsAsync();
                }
                Cursor.Current = Cursors.Default;
                // Unlike TableBook, the refresh is awaited, so an exception from it is also caught
                // below and reported as a failed booking.
                await SendRefresh();
                return true;


            }
            catch (Exception e)
            {
                Cursor.Current = Cursors.Default;
                Log.LogError(e, "Billing.TableBookAsync", true);
                MessageBox.Show("Die Tischbuchung ist fehlgeschlagen.\nPrüfen Sie Netzwerkverbindung und Serverstatus!", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        
        /// <summary>
        /// Builds and issues a bill from the open items of a table and chair, or of a customer when
        /// isCustomer is set, in which case tableId carries the customer's person ID. It returns
        /// the value from CreateMobileBill, or -2 after an exception, in which case the bill is
        /// also deleted. The deduction and history SQL is passed to CreateMobileBill rather than
        /// executed here.
        /// </summary>
        public int CreateBillFromTable(int tableId, int chairNr, bool isCustomer, string printerName, List<PaymentItem> paymentList)
        {
            string strSQL;
            DateTime orderdate;
            long? isSideDishFrom = 0;
            decimal weight, posfaktor;
            DataTable dt;
            DataRow dr;
            string sSQLTable;
            int retVal;
            try
            {
                GlobalVars.Action();
                retVal = TableId;
                Log.LogInfo(retVal.ToString(), "Billing.CreateInvoiceFromTable");
                CurrentBillingMode = BillingMode.FromTableBooking;
                strSQL = "";
                isSideDishFrom = 0;
                weight = posfaktor = 0;

                // Vouchers handed out, redeemed or used as payment require an internet connection
                // when voucher creation is enabled; without one the method throws and returns -2.
                if (GlobalVars.Setting.CreateVoucher == true && (_voucherHandOutList.Count() > 0 || _voucherRedeemedList.Count() > 0 || _cart.Payments.Where(q => q.IsVoucher).Count() > 0))
                {
                    if (!GlobalVars.WebTransfer.IsConnected(false))
                        throw new Exception(Privitix.Languages.Resources.Error_InternetConnectionRequiredForVoucher);
                }


                if (isCustomer)
                {
                    // For a customer the ID doubles as the current customer and as the filter of
                    // the open-items query, with table and chair passed as 0.
                    GlobalVars.Customer.ID_Person = tableId;
                    strSQL = GlobalVars.SQLCommand.OpenTableItems(0, 0, tableId);
                }
                else
                {
                    if (tableId != 0)
                    {

                        try
                        {
                            // The opener lookup's result is not used, and a failure is only logged
                            // so that billing continues.
                            GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetTableOpener(tableId), DataBase.DatabaseType.LocaleDatabase);
                        }
                        catch (Exception e)
                        {
                            Log.LogError(e, "frmOpenTables.GetData.NoTableOpener", true);
                        }

                        strSQL = GlobalVars.SQLCommand.OpenTableItems(tableId, chairNr);
                    }
                }

                // A customer bill gets table 0 and chair 0, so it is not bound to a table.
                if (!isCustomer)
                {
                    this.TableId = tableId;
                    this.ChairNr = chairNr;
                }
                else
                {
                    this.TableId = 0;
                    this.ChairNr = 0;
                }
                SetTableCustomer(true);
                dt = GlobalVars.DataBase.ExecuteGetDataTable(strSQL, DataBase.DatabaseType.LocaleDatabase);
                sSQLTable = "";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dr = dt.Rows[i];

                    //Bewegungen wie Löschen oder Stornieren sollen nicht verbucht werden
                    if (Convert.ToInt32(dr["ID_BookingStatus"]) != (int)BookingStatus.CanceledPaid)
                    {
                        isSideDishFrom = -1;
                        if (!Convert.IsDBNull(dr["IsSideDishFrom"]))
                        {
                            isSideDishFrom = Convert.ToInt64(dr["IsSideDishFrom"]);
                        }
                        orderdate = Convert.ToDateTime(dr["orderdate"]);

                        // Weighed products (EnterWeight 1) use the weight column as quantity, all
                        // others use the piece count; the unit price is the total divided by that
                        // quantity.
                        if (Convert.ToInt32(dr["EnterWeight"]) == 1)
                        {
                            weight = Convert.ToDecimal(dr["weight"]);
                        }
                        else
                        {
                            weight = Convert.ToDecimal(dr["cnt"]);
                        }
                        if (weight != 0)
                        {
                            posfaktor = Math.Round(Convert.ToDecimal(dr["total"]) / weight, 4);
                        }

                        decimal? rebatePercentage = null;
                        if (!Convert.IsDBNull(dr["GivenRebatePercentage"]))
                        {
                            rebatePercentage = Convert.ToDecimal(dr["GivenRebatePercentage"]);
                        }

                        int PriceListId = Convert.ToInt32(dr[PRICELIST_ID_FIELD]);
                        AddMenueByOpenTables(PriceListId, dr["SellType"].ToString(), weight, posfaktor, orderdate, Convert.IsDBNull(dr["SaleCounter"]) ? 0 : Convert.ToInt64(dr["SaleCounter"]), isSideDishFrom == -1 ? (Nullable<long>)null : isSideDishFrom, Convert.ToInt32(dr["ID_SoldCategory"]),
                            dr["ProductionInfo"].ToString(), dr["TextEntered"].ToString(), rebatePercentage, dr["UserName"].ToString(),
                            Convert.IsDBNull(dr["ID_Sale"]) ? (int?)null : Convert.ToInt32(dr["ID_Sale"]),
                        Convert.IsDBNull(dr["ID_TableOpened"]) ? (int?)null : Convert.ToInt32(dr["ID_TableOpened"]),
                        Convert.IsDBNull(dr["ID_PersonOpened"]) ? (int?)null : Convert.ToInt32(dr["ID_PersonOpened"]),
                        Convert.IsDBNull(dr["Tare"]) ? (Nullable<decimal>)null : Convert.ToDecimal(dr["Tare"]),
                        Convert.IsDBNull(dr["ID_OpenTable"]) ? (int?)null : Convert.ToInt32(dr["ID_OpenTable"]));

                        // Deducts the billed count and total from the open row, as in BillTable.
                        // The statements accumulate in sSQLTable and run only inside
                        // CreateMobileBill.
                        sSQLTable += "\nUPDATE tOpenTables SET pieces=pieces - ";
                        sSQLTable += dr["cnt"].ToString();
                        sSQLTable += ",spprice=spprice - ";
                        sSQLTable += Utils.SQLNumber(Convert.ToDecimal(dr["total"]));
                        sSQLTable += " WHERE ID_OpenTable=" + dr["ID_OpenTable"].ToString() + ";\n";

                        if (GlobalVars.Setting.BackupOpenTableHistory)
                        {

                            // These booking markers are set on each backed-up row and are read
                            // back below, through GlobalVars.Billing, to fill the history row.
                            LastTableDoBooking = DateTime.Now;
                            LastTableDoBookingInvoiceNumber = NextInvoiceNumber;
                            LastTableDoBookingCategory = BookCategory.GetAll;

                            // Copies the open row into tOpenTablesInvoices. The pieces and price
                            // come from the row read earlier, not from the table, because the
                            // UPDATE just above has already reduced them in the same batch. The
                            // copy runs before the final DELETE, so rows that drop to zero pieces
                            // still exist when they are copied. Only rows with ID_BookingStatus 0
                            // are copied.
                            sSQLTable += "\nINSERT INTO tOpenTablesInvoices ([ID_OpenTable], [ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], [pieces], [spprice], [ErrorCode], [ID_Invoice], [InvoiceDate])";
                            sSQLTable += "\nSELECT " + dr["ID_OpenTable"].ToString() + ",[ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], ";
                            sSQLTable += "\n" + dr["cnt"].ToString() + ",";
                            sSQLTable += "\n" + Utils.SQLNumber(Convert.ToDecimal(dr["total"])) + ",";
                            // The ErrorCode column receives the negated booking category, followed
                            // by the invoice number and booking date.
                            sSQLTable += (-(int)GlobalVars.Billing.LastTableDoBookingCategory).ToString() + ",";
                            sSQLTable += (GlobalVars.Billing.LastTableDoBookingInvoiceNumber).ToString() + ",";
                            sSQLTable += Utils.SQLDate(GlobalVars.Billing.LastTableDoBooking);
                            sSQLTable += "\nFROM tOpenTables  WHERE ID_OpenTable=" + dr["ID_OpenTable"].ToString() + " AND ID_BookingStatus=0;";

                        }

                    }
                }
                Task.Run(() => BackupCartData());
                // Appended once after all rows, so fully billed rows are removed only after every
                // UPDATE and history INSERT in the batch.
                sSQLTable += "\nDELETE tOpenTables WHERE pieces=0;";
                foreach (PaymentItem payment in paymentList)
                {
                    // Zero-amount payments are skipped; the others are rounded to 2 decimals and
                    // carry their card result into the cart.
                    if (payment.Amount != 0)
                    {
                        AddPayment(payment.Id, Math.Round(payment.Amount, 2), true, payment.PaymentResult);
                    }
                }

                retVal = CreateMobileBill(sSQLTable, printerName);

            }
            catch (Exception e)
            {
                Log.LogError(e, "Billing.CreateInvoiceFromTable: " + TableId.ToString(), true);
                DeleteBill(true);
                retVal = -2;
            }
            return retVal;
        }

        /// <summary>
        /// Issues a bill for the current cart paid by a single payment of paymentId for the full
        /// total, for a table and optionally a customer. A customerId of 0 clears the current
        /// customer. Exceptions are logged and not rethrown.
        /// </summary>
        public void CreateBillFromPayment(int paymentId, string printerName, int tableId = 0, int customerId = 0, CardPaymentResult paymentResult = null)
        {

            try
            {
                Log.LogInfo(this.TableId.ToString(), "Billing.CreateInvoiceFromTable");
                this.CurrentBillingMode = BillingMode.FromTableBooking;
                LastBillingAction = DateTime.Now;
                if (customerId == 0)
                    GlobalVars.Customer.Clear();
                else
                    GlobalVars.Customer.ID_Person = customerId;

                this.TableId = tableId;
                this.ChairNr = 0;

                AddPayment(paymentId, CalculateTotal(), true);
                // Only the first cart payment is examined. A payment that requires booking takes
                // over the card result, success flag and amount when the result is OK; without an
                // OK result the bill is deleted and the exception ends the method.
                if (_cart.Payments[0].RequiresBook && paymentResult != null && paymentResult.IsOk)
                {
                    _cart.Payments[0].PaymentResult = paymentResult;
                    _cart.Payments[0].PaymentSucceed = paymentResult.IsOk;
                    _cart.Payments[0].Amount = Convert.ToDecimal(paymentResult.Amount);
                }
                else if (_cart.Payments[0].RequiresBook)
                {
                    DeleteBill(true);
                    throw new Exception(Privitix.Languages.Resources.tExpressPaymentWithCardBookingNotSupported);
                }
                // Totals are recalculated because the card amount may differ from the total used
                // when the payment was added.
                CalculateTotal();

                // The bill is created with the given printer name; the other arguments differ from
                // the call in BillTable only in the second flag.
                CreateBill(0, true, false, printerName, false);
            }


            catch (Exception e)
            {
                Log.LogError(e, "Billing.CreateInvoiceFromTable: " + TableId.ToString(), true);

            }
        }

    }
}
