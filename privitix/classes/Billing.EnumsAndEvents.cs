/*
 * Holds the enumerations, events and cart-side helpers of the partial Billing class. A running bon
 * number lives in m_lastbonnr and is mirrored in BON_FILE_NAME. ReadLastBonNrAsync restores it,
 * SetProductionPrintData advances and saves it, and ResetLastBonNrAsync clears both. A
 * timer-driven import turns each text file in the ERP watch folder into cart lines, then either a
 * paid bill or a table booking. Voucher payments are balanced against the redeemed-voucher list
 * before their receipt block is written. Events with a sender are raised through protected virtual
 * On… methods that pass this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using System.Windows.Forms;

using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Threading.Tasks;
using System.Globalization;
using cardsandkeys;
using privitix.classes.entity;
using System.Net.Http;
using Newtonsoft.Json.Serialization;
using fiskaltrust;

namespace privitix.classes
{
    public partial class Billing
    {

        #region enumerations

        public enum BillingMode
        {
            Menu = 0,
            FromTableBooking = 1
        }

        public enum BookingStatus
        {
            Classic = 0,
            TodoBoardOnly = 91,
            CanceledPaid = 92,
            Open_changable_from_TODO_board = 93

        }


        public enum BookCategory
        {
            GetAll = 1,
            Transfer = 2,
            Split = 3,
            Cancel = 5,
            Rebate = 6,
            Invitation = 7,
            RebateCode = 8,
            CustomerShare = 9
        }

        /// <summary>
        /// Invitation and Booking are aliases with the same numbers as Einladung and Nachbuchen, so
        /// either name compares equal.
        /// </summary>
        public enum SoldCategory
        {
            Verkauf = 1,
            Intern = 0,
            Bruch = 10,
            Mitarbeiter = 20,
            Einladung = 30,
            Invitation = Einladung,
            Chef = 40,
            Storno = 90,
            Sofortstorno = 91,
            StornoVonTisch = 92,
            StornoAufTisch = 93,
            StornoRabatt = 94,
            StornoEinladung = 95,
            Gegenbuchen = 110,
            Nachbuchen = 120,
            Booking = Nachbuchen
        }

        /// <summary>
        /// Backed by long because several values are larger than the int range.
        /// </summary>
        public enum ReceiptCase: long
        {
            /// <summary>
            /// Kassenbeleg
            /// </summary>
            Default = 0x000000000,

            /// <summary>
            /// Österreich
            /// </summary>
            AT = 0x4154000000000000,

            /// <summary>
            /// Nullbeleg
            /// </summary>
            Null = 0x4154000000000002,

            /// <summary>
            /// Offizieller Start des elektronischen Kassenregisters 
            /// </summary>
            Start = 0x4154000000000003,

            /// <summary>
            /// Ende eines Arbeitstages 
            /// </summary>
            Close = 0x4154000000000004,

            /// <summary>
            /// Ende Monat 
            /// </summary>
            Month = 0x4154000000000005,

            /// <summary>
            /// Ende des Jahres 
            /// </summary>
            Year = 0x4154000000000006,

            /// <summary>
            /// Übertrag zur anderen Kasse
            /// </summary>
            PaymentTransfer = 0x415400000000000C,

            /// <summary>
            /// Auswertung innerhalb des elektronischen Registrierkassensystems
            /// </summary>
            Internal = 0x415400000000000E,

            /// <summary>
            /// Nachträgliche Buchung
            /// </summary>
            SubsequentEntry = 0x0010000,

            /// <summary>
            /// Storno
            /// </summary>
            Cancel = 0x4154000000040000,

            /// <summary>
            /// Training
            /// </summary>
            Training = 0x4154000000020000,

            /// <summary>
            /// Belegwiederholung
            /// </summary>
            ReceiptRequest = 0x800000000000
        }

        /// <summary>
        /// Zero-based column indexes into one split ERP import line, from PLU at 0 to
        /// PaymentDescription at 6.
        /// </summary>
        public enum ERPFieldPosition
        {
            PLU,
            Text,
            Total,
            Pieces,
            OrderId,
            InvoiceNr,
            PaymentDescription
        }

        #endregion

        #region public events

        /// <summary>
        /// The matching On… methods copy the event to a local before the null check. A handler
        /// removed on another thread between check and call therefore cannot cause a
        /// NullReferenceException.
        /// </summary>
        public delegate void BillingErrorEventHandler(object sender, MessageEventArgs e);
        public event BillingErrorEventHandler BillingErrorOccurred;

        public delegate void BillingMessageEventHandler(object sender, MessageEventArgs e);
        public event BillingMessageEventHandler BillingMessageOccurred;

        public delegate void TipGivenEventHandler(object sender, EventArgs e);
        public event TipGivenEventHandler TipGivenOccurred;

        public delegate void PaymentChangedEventHandler(object sender, EventArgs e);
        public event PaymentChangedEventHandler PaymentChangedOccurred;

        public delegate void CartChangedEventHandler(object sender, EventArgs e);
        public event CartChangedEventHandler CartChangedOccurred;

        /// <summary>
        /// Takes no arguments; GetERPFilesAsync raises it once for each imported file.
        /// </summary>
        public delegate void ERPFileImported();
        public event ERPFileImported ErpImported;
        public delegate void DataReloadedEventHandler(object sender, EventArgs e);
        public event DataReloadedEventHandler DataReloaded;

        public delegate void RefreshEventHandler(object sender, EventArgs e);
        public event RefreshEventHandler RefreshOccurred;

        public delegate void MobilePaymentRequestEventHandler(object sender, EventArgs e);
        public event MobilePaymentRequestEventHandler MobilePaymentRequest;

        public delegate void MobilePushEventHandler(object sender, EventArgs e);
        public event MobilePushEventHandler MobilePushOccurred;

        public delegate void DisplayEventHandler(object sender, DisplayEventArgs e);
        public event DisplayEventHandler Display;

        #endregion

        #region public functions

        /// <summary>
        /// Prepares m_productionPrint for the current cart and returns the production printer list,
        /// or null when any step throws. The detail table is a copy of the cart items. When
        /// m_billrepeater exceeds 1, each row's Pieces is multiplied, e.g. 2 pieces with a repeater
        /// of 3 print as 6. Each call advances the bon number by one, whether or not the job is
        /// printed afterwards.
        /// </summary>
        private List<string> SetProductionPrintData()
        {
            try
            {

                List<string> printerList = this.ProductionPrinters();
                // Clears the strings of the previous job before the new ones are added.
                m_productionPrint.ClearStringsToKnow();

                //Clone the source as it will be changed by packing the productionprintdata
                m_productionPrint.DetailData = _cart.GetItemsTable().Copy();                
                if (m_billrepeater > 1)
                {
                    foreach (DataRow dr in m_productionPrint.DetailData.Rows)
                    {
                        dr["Pieces"] = Convert.ToDecimal(dr["Pieces"]) * m_billrepeater;
                    }
                    // Commits the multiplied Pieces so the copied table carries no pending row
                    // changes.
                    m_productionPrint.DetailData.AcceptChanges();
                }

                m_productionPrint.ID_Table = m_tableid;
                // With no table (id 0) and a current customer, the customer's contact code is used
                // as the table description.
                if(m_tableid == 0 && GlobalVars.Customer.Exists)
                {
                    m_productionPrint.TableDescription = GlobalVars.Customer.ContactCode;
                }
                else
                {
                    m_productionPrint.TableDescription = m_tabledesc;
                }

                // Chair numbers print only when chairs are shown and one is set; otherwise an
                // empty string replaces any earlier value.
                if (GlobalVars.Setting.ShowChairs == true && m_chairnr != 0)
                    m_productionPrint.Chairnumber = m_chairnr.ToString();
                else
                    m_productionPrint.Chairnumber = "";

                m_productionPrint.AddStringToKnow("SoldCategory", m_soldcategory.ToString());
                m_productionPrint.AddStringToKnow("Action", m_soldcategory.ToString());
                m_productionPrint.AddStringToKnow("Message", m_message);
                if (GlobalVars.Customer.Exists == true)
                    m_productionPrint.AddStringToKnow("ContactCode", GlobalVars.Customer.ContactCode);

                // SaveLastBonNrAsync is called without await, so the printer list is returned
                // while the file write still runs on the thread pool.
                m_lastbonnr += 1;
                m_productionPrint.AddStringToKnow("BonNr", m_lastbonnr.ToString());
                SaveLastBonNrAsync();


                return printerList;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.SetProductionPrintData");
                return null;
            }
        }

        /// <summary>
        /// Writes the counter as UTF-8 text on a pool thread. Failures are only logged, so the file
        /// can lag behind m_lastbonnr.
        /// </summary>
        private async Task SaveLastBonNrAsync()
        {
            try
            {
                await Task.Run(() =>
                    File.WriteAllText(BON_FILE_NAME, m_lastbonnr.ToString(), Encoding.UTF8));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.SaveLastBonNrAsync");
            }
        }

        /// <summary>
        /// Restores m_lastbonnr only when the counter is still 0 and the file was written at or
        /// after today's midnight plus DayCloseDelay minutes. With DayCloseDelay 240, a file
        /// written before 04:00 today is ignored and numbering starts from 0. Unparsable content
        /// also leaves 0, as TryParse sets its out value to 0 on failure.
        /// </summary>
        private async Task ReadLastBonNrAsync()
        {
            try
            {
                await Task.Run(() =>
                    {
                        if (m_lastbonnr == 0 && File.Exists(BON_FILE_NAME))
                        {
                            FileInfo fi = new FileInfo(BON_FILE_NAME);
                            if (fi.LastWriteTime >= DateTime.Today.AddMinutes(GlobalVars.Setting.DayCloseDelay))
                                long.TryParse(File.ReadAllText(BON_FILE_NAME, Encoding.UTF8), out m_lastbonnr);
                        }
                    });

            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.ReadLastBonNrAsync");
            }
        }

        /// <summary>
        /// Zeroes the counter and deletes the file, so a later ReadLastBonNrAsync finds nothing to
        /// restore and the next bon gets number 1.
        /// </summary>
        public async Task ResetLastBonNrAsync()
        {
            try
            {
                await Task.Run(() =>
                {
                    m_lastbonnr = 0;
                    if (File.Exists(BON_FILE_NAME))
                        File.Delete(BON_FILE_NAME);
                });
            } catch (Exception ex)
            {
                Log.LogError(ex, "Billing.ResetLastBonNrAsync");
            }
        }

        /// <summary>
        /// Prints the job prepared by SetProductionPrintData to the given printers; errors are
        /// logged and not rethrown.
        /// </summary>
        public async Task PrintProductionAsync(List<string> printerList)
        {
            try
            {
                await m_productionPrint.PrintPosAsync(printerList, true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.PrintProductionAsync");
            }
        }

        string GetTextOptions(string sOptions)
        {
            return "";
        }

        /// <summary>
        /// Brings the redeemed-voucher list in line with the amount of the cart's first voucher
        /// payment. Without a voucher payment the list is emptied; with equal sums nothing changes.
        /// Any voucher whose Value ends at 0 is removed at the end.
        /// </summary>
        private void SetVoucherValue()
        {
            try
            {
                if (_voucherRedeemedList.Count == 0)
                    return;

                PaymentItem paymentVoucher = _cart.Payments.Where(p => p.IsVoucher).FirstOrDefault();
                if (paymentVoucher == null)
                {
                    _voucherRedeemedList.Clear();
                    return;
                }
                decimal totalVoucherList = _voucherRedeemedList.Sum(x => x.Value);
                if (totalVoucherList == paymentVoucher.Amount)
                    return;
                // Too much is listed: values are kept in order until their running sum reaches the
                // payment. The excess is cut from the voucher that crosses it and from every later
                // one. Vouchers of 30 and 50 against a payment of 60: the second becomes 30, and a
                // third of 10 becomes 0 and is removed.
                if (totalVoucherList > paymentVoucher.Amount)
                {
                    decimal sum = 0;
                    foreach (Voucher v in _voucherRedeemedList)
                    {
                        sum += v.Value;
                        if (sum > paymentVoucher.Amount)
                        {
                            v.Value -= sum - paymentVoucher.Amount;
                            sum = paymentVoucher.Amount;
                        }
                    }
                }
                else
                {
                    // Too little is listed: the gap goes to the first voucher below its
                    // CurrentValue, capped there, and any rest moves on. Example: Value 20,
                    // CurrentValue 30, payment 40. The gap of 20 raises the voucher to 40, which
                    // is capped to 30 with 10 left; since 40 > 30, the payment drops to the list
                    // sum of 30 and the loop stops.
                    decimal missingVoucherSum = paymentVoucher.Amount - totalVoucherList;
                    foreach (Voucher v in _voucherRedeemedList)
                    {
                        if (v.Value < v.CurrentValue)
                        {
                            v.Value += missingVoucherSum;
                            missingVoucherSum = 0m;
                            if (v.Value > v.CurrentValue)
                            {
                                missingVoucherSum = v.Value - v.CurrentValue;
                                v.Value = v.CurrentValue;
                            }
                        }
                        // If the payment is still larger than the voucher just handled, the
                        // payment amount is set to the current total of the listed vouchers and the
                        // spreading stops. Vouchers that were already raised keep their new values.
                        if (paymentVoucher.Amount > v.Value)
                        {
                            paymentVoucher.Amount = _voucherRedeemedList.Sum(x => x.Value);  // Process abortion 
                            missingVoucherSum = 0;
                        }
                        if (missingVoucherSum == 0m)
                            break;
                    }
                }
                _voucherRedeemedList.RemoveAll(x => x.Value == 0);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.SetVoucherValue");
            }
        }

        /// <summary>
        /// Appends a 40-column table of the redeemed vouchers to m_merchantReceipt and sets
        /// m_terminalSignature; an empty list changes nothing. The code is left-aligned in 10
        /// columns; old value, deducted amount with a minus sign and new value are each
        /// right-aligned in 10. For example, CurrentValue 50 and Value 20 print 50.00, -20.00 and
        /// 30.00, formatted by the current culture.
        /// </summary>
        private void SetVoucherRedeemInfo(long InvoiceNumber)
        {
            if (_voucherRedeemedList.Count > 0)
            {
                m_merchantReceipt += "\r\n\r\n" + new string('*', 40);
                m_merchantReceipt += "\r\nGutscheine eingelöst " + DateTime.Now.ToString("dd.MM.yyyy HH:mm");
                m_merchantReceipt += "\r\n" + new string('*', 40);
                m_merchantReceipt += "\r\nRechnungNr:" + InvoiceNumber.ToString();
                m_merchantReceipt += "\r\n" + new string('*', 40);
                m_merchantReceipt += "\r\nCode" + new string(' ', 6);
                m_merchantReceipt += "  Wert Alt";
                m_merchantReceipt += "    Betrag";
                m_merchantReceipt += "  Wert Neu";
                m_merchantReceipt += "\r\n" + new string('*', 40);
                foreach (Voucher v in _voucherRedeemedList)
                {
                    // Each code must be at most 10 characters and each formatted amount must fit
                    // its column, because new string throws on a negative count.
                    m_merchantReceipt += "\r\n" + v.Code + new string(' ', 10 - v.Code.Length);
                    m_merchantReceipt += new string(' ', 10 - v.CurrentValue.ToString("#,##0.00").Length) + v.CurrentValue.ToString("#,##0.00");
                    m_merchantReceipt += new string(' ', 9 - v.Value.ToString("#,##0.00").Length) + "-" + v.Value.ToString("#,##0.00");
                    m_merchantReceipt += new string(' ', 10 - ((v.CurrentValue - v.Value).ToString("#,##0.00")).Length) + (v.CurrentValue - v.Value).ToString("#,##0.00");
                }
                m_terminalSignature = true;
            }
        }

        /// <summary>
        /// Adds the configured additions of price-list item Id to the cart; only entries with
        /// AddCategory 1 whose item is found are added. Each gets Pieces times the entry's pieces,
        /// e.g. 2 ordered with an addition of 3 gives 6, or -6 during a cancellation. m_rebate is 0
        /// while they are added and is restored in finally, even after an error.
        /// </summary>
        public void AddAddition(int Id, decimal Pieces, long saleCounter, int? CourseNr)
        {
            decimal tempRabatt = m_rebate;
            try
            {
                m_rebate = 0;
                IEnumerable<PriceListItemAdds> additions = GlobalVars.DataBase.FullPriceList.ItemsToAdd.Where(items => items.ID_BuffetMenue == Id);

                if (m_cancellation)
                    Pieces *= -1;
                foreach (PriceListItemAdds add in additions)
                {
                    if (add.AddCategory == 1)
                    {
                        PriceListItem item = GlobalVars.DataBase.GetPriceListItem(add.ItemToAdd.ID_BuffetMenue, PRICELIST_ID_FIELD, false, DEFAULT_SELL_TYPE);
                        if (item != null)
                        {
                            CartItem cartItem = new CartItem(item);
                            cartItem.Pieces = Pieces * add.Pieces;
                            cartItem.IsAddition = true;
                            cartItem.CourseNr = CourseNr;
                            GlobalVars.Billing.AddItemToCart(cartItem, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.AddAddition");
            } finally
            {
                m_rebate = tempRabatt;
            }
        }

        /// <summary>
        /// Opens the drawer and logs the event only when a COM port above 0 is configured;
        /// otherwise the call does nothing.
        /// </summary>
        public void OpenDrawer()
        {
            if (CashDrawer.ComPort > 0)
            {
                CashDrawer.OpenDrawer();
                Log.LogEvent(Log.EventType.OpenDrawer, Privitix.Languages.Resources.tOpenDrawer, GlobalVars.Setting.DatabaseUser);
            }
        }

        private SaleProductInfo GetSaleProductInfo(decimal Price, string ProductText, decimal Pieces, bool GetPrice)
        {
            try
            {
                return new SaleProductInfo
                {
                    Price = 0m,
                    ProductText = ProductText,
                    Pieces = Pieces
                };
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "billing.GetSaleProductInfo");
                return null;
            }
        }

        /// <summary>
        /// Broadcasts a refreshTables command from this POS to the location topic. The JSON is
        /// built on the first call and cached in _refreshAlertJson for later calls.
        /// </summary>
        public async Task SendRefresh()
        {
            try
            {
                if (String.IsNullOrEmpty(_refreshAlertJson) == true)
                {
                    AlertMessage msg = new AlertMessage();
                    msg.FromPosNr = GlobalVars.Setting.POSNR;
                    msg.Message = "refreshTables";
                    msg.MessageType = AlertMessage.TypeOfMessage.Command;
                    _refreshAlertJson = JsonConvert.SerializeObject(msg, _jsonSerializerSettings);
                }

                await MessageBroker.SendMessage(_refreshAlertJson, 1d, MessageBroker.TOPIC_LOCATION);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.SendRefresh");
            }
        }

        #endregion

        #region public Properties, Functions

        /// <summary>
        /// Reads the last sale counter from the local database. If the query or conversion throws,
        /// it falls back to POSNR * MaxInvoiceNumber + 1, e.g. POSNR 3 and MaxInvoiceNumber 1000000
        /// give 3000001. A DBNull result also lands in the fallback, since Convert.ToInt64 rejects
        /// it.
        /// </summary>
        public long LastSaleCounter
        {
            get
            {
                try
                {
                    return Convert.ToInt64(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.LastSaleCounter, DataBase.DatabaseType.LocaleDatabase));
                }
                catch
                {
                    return Convert.ToInt64(GlobalVars.Setting.POSNR) * GlobalVars.Setting.MaxInvoiceNumber + 1;
                }
            }
        }

        /// <summary>
        /// async void matches the timer's event signature; GetERPFilesAsync catches and logs its
        /// own errors.
        /// </summary>
        private async void DirectoryWatcherTimerAsync_Tick(object sender, EventArgs e)
        {
            await GetERPFilesAsync();
        }

        /// <summary>
        /// Imports each file in WatchERPDirectory as one sale, but only while no bill is running
        /// and the local sale data is empty. Lines are read as Windows-1252 and split on
        /// WatchERPDirectorySeperator, and each line becomes one AddMenue call by PLU with its text
        /// and total. An exception, such as a line with fewer than three fields, is logged and ends
        /// the run for all remaining files.
        /// </summary>
        public async Task GetERPFilesAsync()
        {
            try
            {
                if (RunningBill == true)
                    return;
                if (GlobalVars.DataBase.SaleDataCount == 0)
                {
                    DirectoryInfo WatchFolder = new DirectoryInfo(GlobalVars.Setting.WatchERPDirectory);
                    DirectoryInfo erpBackupDirectory = new DirectoryInfo(WatchFolder.FullName + "\\Backup");

                    int orderTableId = 0;
                    int paymentId = 0;
                    if (erpBackupDirectory.Exists == false)
                        erpBackupDirectory.Create();
                    foreach (FileInfo file in WatchFolder.GetFiles())
                    {
                        orderTableId = 0;
                        paymentId = 0;
                        // These defaults are reset per file, not per line: a line without a Pieces
                        // column keeps the value left by the previous line, or 1 for the first.
                        decimal iPieces = 1;
                        decimal iTotalAmount = 0;
                        int iPlu = 0;
                        string sText = "";
                        StreamReader reader = new StreamReader(file.FullName, System.Text.Encoding.GetEncoding(1252));
                        while (!reader.EndOfStream)
                        {
                            string[] ImportLine = reader.ReadLine().Split(GlobalVars.Setting.WatchERPDirectorySeperator);
                            int.TryParse(ImportLine[(int)ERPFieldPosition.PLU], out iPlu);
                            sText = ImportLine[(int)ERPFieldPosition.Text];

                            // Total and Pieces are parsed with WatchERPCulture; a failed parse
                            // leaves 0.
                            decimal.TryParse(ImportLine[(int)ERPFieldPosition.Total], System.Globalization.NumberStyles.Number, GlobalVars.Setting.WatchERPCulture, out iTotalAmount);
                            if (ImportLine.Length - 1 >= (int)ERPFieldPosition.Pieces)
                                decimal.TryParse(ImportLine[(int)ERPFieldPosition.Pieces], System.Globalization.NumberStyles.Number, GlobalVars.Setting.WatchERPCulture, out iPieces);
                            AddMenue(iPlu, iPieces, PRICELIST_PLU_FIELD, DEFAULT_SELL_TYPE, false, iTotalAmount, false, sText);

                            // The last line that has an OrderId column decides the table, and a
                            // non-numeric value resets it to 0. The payment comes from the first
                            // line whose description matches a payment category.
                            if (ImportLine.Length > (int)ERPFieldPosition.OrderId)
                                int.TryParse(ImportLine[(int)ERPFieldPosition.OrderId], out orderTableId);
                            if (ImportLine.Length > (int)ERPFieldPosition.PaymentDescription && paymentId == 0)
                            {
                                PaymentCategory pc = GlobalVars.DataBase.GetPaymentCategoryByDescription(ImportLine[(int)ERPFieldPosition.PaymentDescription]);
                                if (pc != null)
                                    paymentId = pc.Id;
                            }
                        }
                        reader.Close();
                        // Moves the processed file into Backup with a yyyyMMdd_HHmmss prefix, so
                        // the next tick does not import it again.
                        File.Move(file.FullName, erpBackupDirectory.FullName + "\\" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + file.Name);
                        // Without an order id, the next free table number is taken from the local
                        // database.
                        if (orderTableId == 0)
                            TableId = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.NextFreeTableNr, DataBase.DatabaseType.LocaleDatabase));
                        else
                            TableId = orderTableId;

                        ChairNr = 0;

                        // With a matched payment, the whole total is paid and the bill created at
                        // once; otherwise TableBookAsync books the items on the table.
                        if (paymentId > 0)
                        {
                            AddPayment(paymentId, CalculateTotal(), true, null, null);
                            CalculateTotal();
                            CreateBill(0m, true, true, null, false);
                        }
                        else
                            await TableBookAsync(false, BookingStatus.Classic, false);

                        ErpImported?.Invoke();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.GetERPFiles");
            }
        }

        public void ResetLastTableBooking()
        {
            LastTableDoBooking = DateTime.MinValue;
            LastTableDoBookingInvoiceNumber = 0;
        }

        /// <summary>
        /// Prints the open items selected by Id, ChairNumber and CustomerId to the main printer.
        /// The header uses the current m_tableid and m_tabledesc rather than Id.
        /// </summary>
        public void PrintOnTable(int Id, int ChairNumber, int? CustomerId)
        {
            try
            {
                // The query uses the ChairNumber parameter.
                string strSql = GlobalVars.SQLCommand.OpenTableItems(Id, ChairNumber, CustomerId, false);

                DataTable printTable = GlobalVars.DataBase.ExecuteGetDataTable(strSql, DataBase.DatabaseType.LocaleDatabase);
                printTable.TableName = TMPSELL_TABLENAME;

                m_tableprint.ID_Table = m_tableid;
                m_tableprint.TableDescription = m_tabledesc;
                m_tableprint.DetailData = printTable.Copy();

                m_tableprint.PrintTable(GlobalVars.Setting.PrinterName);
                Log.LogEvent(Log.EventType.PrintTable, Privitix.Languages.Resources.tPrintTableInfo + (CustomerId != 0 ? " Kunde:" : "") + Id + "/" + ChairNumber, GlobalVars.Setting.DatabaseUser);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.PrintOnTable");
            }
        }

        /// <summary>
        /// Sends the next-course note to each printer in the semicolon-separated PrinterNextCourse
        /// setting, one after another, then records the request. It is recorded by customer when
        /// CustomerId has a value, otherwise by table. An empty setting yields a single empty
        /// printer name.
        /// </summary>
        public async Task PrintNextCourse(int Id, string Description, int? CustomerId)
        {
            try
            {
                Printing printMessage = new Printing();
                string[] printers = GlobalVars.Setting.PrinterNextCourse.Split(';');
                if (CustomerId.HasValue)
                {
                    foreach (string printer in printers)
                        await printMessage.PrintMessageAsync("Weiter mit Kunde:\r\n" + Description, printer);
                    // For customers Id goes into the second argument; for tables it goes into the
                    // first.
                    await GlobalVars.DataBase.ExecuteNonQueryAsync(GlobalVars.SQLCommand.SetNextCourseRequest(0, Id), DataBase.DatabaseType.LocaleDatabase);
                }
                else
                {
                    foreach (string printer in printers)
                        await printMessage.PrintMessageAsync("Weiter mit Tisch:\r\n" + Description, printer);
                    await GlobalVars.DataBase.ExecuteNonQueryAsync(GlobalVars.SQLCommand.SetNextCourseRequest(Id, 0), DataBase.DatabaseType.LocaleDatabase);
                }
                printMessage = null;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.PrintNextCourse");
            }
        }

        /// <summary>
        /// Stops and disposes the ERP directory timer so no further imports start. The _ftE131
        /// connection is disconnected and cleared only within this branch, that is, when a timer
        /// exists.
        /// </summary>
        public void Close()
        {
            if (directoryWatcherTimer != null)
            {
                directoryWatcherTimer.Enabled = false;
                directoryWatcherTimer.Dispose();
                if (_ftE131 != null && _ftE131.Connected)
                {
                    _ftE131.Disconnect();
                    _ftE131 = null;
                }
            }
        }

        /// <summary>
        /// These raise BillingErrorOccurred or BillingMessageOccurred with the text; without
        /// subscribers the call has no effect.
        /// </summary>
        public void ThrowBillingError(string ErrorMessage)
        {
            OnErrorOccurred(this, new MessageEventArgs(ErrorMessage));
        }
        public void ShowMessage(string Message)
        {
            OnMessageOccurred(this, new MessageEventArgs(Message));
        }

        //Event triggers
        protected virtual void OnErrorOccurred(object sender, MessageEventArgs e)
        {
            BillingErrorEventHandler handler = BillingErrorOccurred;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnMessageOccurred(object sender, MessageEventArgs e)
        {
            BillingMessageEventHandler handler = BillingMessageOccurred;
            if (handler != null) handler(this, e);
        }

        public void TipGiven()
        {
            OnTipGivenOccurred(this, new EventArgs());
        }
        protected virtual void OnTipGivenOccurred(object sender, EventArgs e)
        {
            TipGivenEventHandler handler = TipGivenOccurred;
            if (handler != null) handler(this, e);
        }

        public void PaymentChanged()
        {
            OnPaymentChanged(this, new EventArgs());
        }
        public void CartChanged()
        {
            OnCartChanged(this, new EventArgs());
        }

        protected virtual void OnPaymentChanged(object sender, EventArgs e)
        {
            PaymentChangedEventHandler handler = PaymentChangedOccurred;
            if (handler != null) handler(this, e);
        }
        protected virtual void OnCartChanged(object sender, EventArgs e)
        {
            CartChangedEventHandler handler = CartChangedOccurred;
            if (handler != null) handler(this, e);
        }

        private Task nn()
        {
            return BackupCartData();
        }
        private void RunMobilePaymentRequest()
        {
            OnMobilePaymentRequest(this, new EventArgs());
        }
        protected virtual void OnMobilePaymentRequest(object sender, EventArgs e)
        {
            MobilePaymentRequestEventHandler handler = MobilePaymentRequest;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Raises RefreshOccurred only for a message newer than the last refresh, and only while
        /// the cart is empty and no bill runs. _lastRefreshTime is then set to the local current
        /// time, so later messages stamped before it are ignored.
        /// </summary>
        public void Refresh(DateTime MessageTime)
        {
            if (MessageTime > _lastRefreshTime && _cart.ItemCount == 0 && RunningBill == false)
            {
                _lastRefreshTime = DateTime.Now;
                OnRefresh(this, new EventArgs());
            }
        }

        protected virtual void OnRefresh(object sender, EventArgs e)
        {
            RefreshEventHandler handler = RefreshOccurred;
            if (handler != null) handler(this, e);
        }

        public void MobilePush()
        {
            OnMobilePush(this, new EventArgs());
        }

        protected virtual void OnMobilePush(object sender, EventArgs e)
        {
            MobilePushEventHandler handler = MobilePushOccurred;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Both methods stamp _lastRefreshTime before raising DataReloaded, so Refresh skips
        /// refresh messages older than the reload.
        /// </summary>
        public void SetDataReloaded()
        {
            _lastRefreshTime = DateTime.Now;
            OnDataReloaded(this, new EventArgs());
        }
        public void ReloadSetting()
        {
            _lastRefreshTime = DateTime.Now;
            OnDataReloaded(this, new EventArgs());
        }

        protected virtual void OnDataReloaded(object sender, EventArgs e)
        {
            DataReloadedEventHandler handler = DataReloaded;
            if (handler != null) handler(this, e);
        }

        public void DoPaymentDisplay(string MessageText)
        {
            if (Display != null)
                Display(this, new DisplayEventArgs(MessageText));
        }
        #endregion
    }

    /// <summary>
    /// Carries a read-only text for the billing error and message events.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(string Message)
        {
            m_Message = Message;
        }
        public string Message
        {
            get { return m_Message; }
        }
        private string m_Message = "";
    }
}
