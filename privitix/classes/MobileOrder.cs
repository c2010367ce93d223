/*
 * Runs two mobile-order channels on a till host. A TCP listener accepts mobile clients on the
 * configured port, and each client gets its own thread. That thread answers a plain hello
 * handshake and JSON jobs: push, checkOnline and log. Separately, the polling methods AddToTable,
 * AddToTableFromTableOrder and ExecuteTableCommands read queued rows from the local database and
 * replay them through the shared GlobalVars billing state, then mark each row done or errored. A
 * push only raises the TaskExists flag that callers read before polling, and every polled row adds
 * to a capped MobileLogItems history.
 */
using privitix.classes.entity;
using privitix.classes.mobile;
using Privitix.Languages;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace privitix.classes
{
    /// <summary>
    /// Owns both the socket side (listener, listen thread, per-client threads) and the queue side.
    /// The two sides share only _taskExists, _closing and the log file. All billing work goes
    /// through GlobalVars, so the polling methods assume nothing else is building a sale at the
    /// same time. They check GlobalVars.DataBase.SaleDataCount for zero before and after each row.
    /// </summary>
    class MobileOrder
    {
        #region Constants
        private const string C_USERNAME_COLUMN = "UserName";
        private const string C_CUSTOMER_COLUMN = "ContactCode";
        /// <summary>
        /// Job names and the reply status that HandleClientComm compares against MobileJob.Job. The
        /// comparisons are exact and case-sensitive. A job with any other name is echoed back with
        /// whatever JobResult it arrived with.
        /// </summary>
        private const string JOB_RESULT_OK = "OK";
        private const string JOB_PUSH = "push";
        private const string JOB_LOG = "log";
        private const string JOB_CHECK_ONLINE = "checkOnline";
        /// <summary>
        /// Plain-text handshake pair. The whole accumulated text must equal the first value for the
        /// client to receive the second one, sent raw without JSON.
        /// </summary>
        private const string MSG_HELLO = "hello";
        private const string MSG_HELLO_YOU = "hello you";
        #endregion

        #region Variables
        /// <summary>
        /// Counts ExecuteTableCommands passes that found rows. The queue cleanup runs when the
        /// counter modulo 100 is zero, checked before the increment. So the cleanup runs on the
        /// first such pass (counter 0), skips passes 1 to 99, and runs again at 100.
        /// </summary>
        private int tableCommandCounter = 0;
        private readonly Printing m_posprint = new Printing();
        /// <summary>
        /// Printer used for the message and next-course commands. Its known-strings state is
        /// cleared before every print so one command's text does not carry into the next.
        /// </summary>
        private readonly Printing m_printmessage = new Printing();
        /// <summary>
        /// Result table of the current polling pass. Each polling method overwrites it with its own
        /// query, so it only ever holds the most recent batch.
        /// </summary>
        private DataTable m_ontable;
        /// <summary>
        /// Starts true, and a push job sets it to true again. This class never clears it; resetting
        /// it is left to callers of the TaskExists setter.
        /// </summary>
        private bool _taskExists = true;
        /// <summary>
        /// Stamped at the end of a polling pass that found at least one row, whether the rows
        /// succeeded or failed.
        /// </summary>
        private DateTime _lastExecute = DateTime.MinValue;
        private TcpListener tcpListener;
        private Thread listenThread;
        private Thread clientThread;
        /// <summary>
        /// Stop flag read by the accept loop and every client read loop. Close sets it, and nothing
        /// in this class sets it back to false.
        /// </summary>
        private bool _closing;
        /// <summary>
        /// Re-entry guard shared by AddToTable and AddToTableFromTableOrder, so one cannot start
        /// while the other is replaying orders into the global billing state. It is set only once
        /// rows are found and cleared after the row loop. Per-row exceptions are caught inside the
        /// loop, so the loop always reaches the reset.
        /// </summary>
        private bool _addOnTableIsRunning;
        private const string LOG_FOLDER = @"\KASSA\logs\";
        /// <summary>
        /// Per-user roaming application data folder under WBV\KASSA\logs. WriteToLog creates it on
        /// first use.
        /// </summary>
        private string _logPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\KASSA\logs\";
        /// <summary>
        /// Most recently accepted connection. Each accept overwrites it; the full set of live
        /// connections is in _tcpClients.
        /// </summary>
        private TcpClient _tcpClient;
        /// <summary>
        /// Every connection that has not yet finished. The accept thread adds, each client thread
        /// removes its own entry on exit, and Close closes and clears all of them, so every access
        /// locks on the list itself.
        /// </summary>
        private readonly List<TcpClient> _tcpClients = new List<TcpClient>();
        /// <summary>
        /// History of processed orders and commands exposed through MobileLogItems. AddToTable and
        /// AddToTableFromTableOrder trim it to the newest 100 entries, ExecuteTableCommands to the
        /// newest 500.
        /// </summary>
        private readonly List<MobileLogItem> m_mobileLogItems = new List<MobileLogItem>();
        #endregion

        #region Con-/Destructor
        /// <summary>
        /// Constructing the object starts the listener straight away when the settings make this a
        /// mobile host with a port.
        /// </summary>
        public MobileOrder()
        {
            this.Open();
        }
        #endregion
        /// <summary>
        /// Reports true only after the listen thread has called Start and the socket is bound.
        /// Straight after Open this can still be false. Any exception while reading the socket
        /// state is reported as inactive.
        /// </summary>
        public bool IsActive()
        {
            try
            {
                return (tcpListener != null && tcpListener.Server.IsBound);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Only a mobile host with a positive MobileQueuePort listens, on all local interfaces. The
        /// listener is only constructed here. Start, and therefore the port bind, happens on the
        /// listen thread, so a port already in use is logged from ListenForClients rather than
        /// here.
        /// </summary>
        public void Open()
        {
            try
            {
                if (GlobalVars.Setting.IsMobileHost && GlobalVars.Setting.MobileQueuePort > 0)
                {
                    tcpListener = new TcpListener(IPAddress.Any, GlobalVars.Setting.MobileQueuePort);

                    this.listenThread = new Thread(new ThreadStart(ListenForClients));
                    this.listenThread.Start();
                }
            }
            catch (SocketException socketException)
            {
                Log.LogError(socketException, "MobileOrder.Open", true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "MobileOrder.Open", true);
            }
        }
        /// <summary>
        /// Order matters. _closing is set first so that loops woken by the closes below exit
        /// instead of waiting again. Closing the clients makes their blocked Read calls fail, which
        /// ends each HandleClientComm loop. Stopping the listener makes the blocked AcceptTcpClient
        /// throw, and the accept loop logs that once and then sees _closing.
        /// </summary>
        public void Close()
        {
            _closing = true;
            if (_tcpClient != null && _tcpClient.Connected)
            {
                _tcpClient.Close();
            }
            // The lock keeps client threads from removing entries while this loop enumerates the
            // list; removing during a foreach would throw.
            lock (_tcpClients)
            {
                foreach (TcpClient openClient in _tcpClients)
                {
                    openClient.Close();
                }
                _tcpClients.Clear();
            }

            if (tcpListener != null)
            {
                tcpListener.Stop();
            }
        }

        /// <summary>
        /// Flag a push job raises to signal that queued mobile work may be waiting; callers poll it
        /// and reset it.
        /// </summary>
        public bool TaskExists
        {
            get
            {
                return _taskExists;
            }
            set
            {
                _taskExists = value;
            }
        }
        /// <summary>
        /// Time of the last polling pass that found rows, also settable from outside.
        /// </summary>
        public DateTime LastExecute
        {
            get
            {
                return _lastExecute;
            }
            set
            {
                _lastExecute = value;
            }
        }

        /// <summary>
        /// Body of the listen thread. It binds the listener, then accepts connections until
        /// _closing is set, handing each one to a new HandleClientComm thread. An error on a single
        /// accept is logged and the loop continues. The outer catch covers a failed Start, after
        /// which the thread ends and IsActive stays false.
        /// </summary>
        private void ListenForClients()
        {
            try
            {
                this.tcpListener.Start();

                // blocks until a client has connected to the server
                while (!_closing)
                {
                    try
                    {
                        // Blocks until a client connects. After Close stops the listener, this
                        // throws; the error is logged and the loop condition then ends the thread.
                        _tcpClient = this.tcpListener.AcceptTcpClient();
                        lock (_tcpClients)
                        {
                            _tcpClients.Add(_tcpClient);
                        }

                        //create a thread to handle communication 
                        //with connected client
                        this.clientThread = new Thread(new ParameterizedThreadStart(HandleClientComm));
                        // The client is passed as the thread argument rather than read from
                        // _tcpClient. Each handler therefore keeps its own connection even after
                        // the next accept overwrites the field.
                        this.clientThread.Start(_tcpClient);
                    }
                    catch (SocketException socketException)
                    {
                        Log.LogError(socketException, "MobileOrder.ListenForClients", true);
                    }
                    catch (Exception ex)
                    {
                        Log.LogError(ex, "MobileOrder.ListenForClients", true);
                    }
                }
            }
            catch (SocketException socketException)
            {
                Log.LogError(socketException, "MobileOrder.ListenForClients", true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "MobileOrder.ListenForClients", true);
            }
        }

        /// <summary>
        /// Per-connection loop. It reads up to 4096 bytes at a time, appends the decoded text to an
        /// accumulator and replies once the accumulator forms either the hello handshake or
        /// something that starts like a JSON object. A read error, a zero-byte read or _closing
        /// ends the loop. The connection is then closed and removed from _tcpClients. Any other
        /// exception is swallowed so the thread never brings down the process.
        /// </summary>
        private void HandleClientComm(object client)
        {
            try
            {
                TcpClient tcpClient = (TcpClient)client;
                NetworkStream clientStream = tcpClient.GetStream();


                // Reply property names are written in camelCase whatever the casing of the
                // MobileJob properties.
                JsonSerializerSettings jsonSettings = new JsonSerializerSettings() { ContractResolver = new CamelCasePropertyNamesContractResolver() };

                // Text is accumulated across reads because TCP can split one message over several
                // reads. The accumulator is emptied after every reply, so each reply consumes
                // everything received so far.
                string _msgStr = "";
                byte[] message = new byte[4096];

                while (!_closing)
                {
                    int bytesRead = 0;

                    try
                    {
                        // Blocks until data arrives. Any exception, including the one caused by
                        // Close closing the socket, ends the loop.
                        bytesRead = clientStream.Read(message, 0, 4096);
                    }
                    catch
                    {
                        //a socket error has occured
                        break;
                    }

                    // A zero-byte read means the remote side closed the connection.
                    if (bytesRead == 0)
                    {
                        //the client has disconnected from the server
                        break;
                    }

                    //message has successfully been received
                    UTF8Encoding encoder = new UTF8Encoding();
                    _msgStr = _msgStr + encoder.GetString(message, 0, bytesRead);

                    // The comparison covers the entire accumulated text, so "hello" gets a reply
                    // only when it arrives with nothing before or after it.
                    if (_msgStr.Equals(MSG_HELLO))
                    {
                        byte[] buffer = encoder.GetBytes(MSG_HELLO_YOU);
                        clientStream.Write(buffer, 0, buffer.Length);
                        clientStream.Flush();
                        _msgStr = "";
                    }
                    else
                    {
                        // Waits for text that starts with an opening brace and contains a closing
                        // brace anywhere after it. For example, a first read of {"job":"push"
                        // stays buffered, and the next read that brings the closing brace triggers
                        // deserialization of the combined text.
                        if (_msgStr.IndexOf("{") == 0 && _msgStr.IndexOf("}") > 0)
                        {
                            try
                            {
                                MobileJob mobileJobJSON = JsonConvert.DeserializeObject<MobileJob>(_msgStr);
                                // A push only raises the shared flag; the actual queue work
                                // happens when a caller sees TaskExists and runs the polling
                                // methods.
                                if (mobileJobJSON.Job == JOB_PUSH)
                                {
                                    _taskExists = true;
                                    mobileJobJSON.JobResult = JOB_RESULT_OK;
                                }
                                else if (mobileJobJSON.Job == JOB_CHECK_ONLINE)
                                {
                                    mobileJobJSON.JobResult = JOB_RESULT_OK;
                                }
                                else if (mobileJobJSON.Job == JOB_LOG)
                                {
                                    // JobComment is appended to the daily mobile log file. An IO
                                    // failure here lands in the catch below and produces the error
                                    // reply.
                                    WriteToLog(mobileJobJSON.JobComment);
                                    mobileJobJSON.JobResult = JOB_RESULT_OK;
                                }

                                // The reply is the same job object, now carrying its JobResult,
                                // serialized as indented camelCase JSON.
                                byte[] buffer = encoder.GetBytes(JsonConvert.SerializeObject(mobileJobJSON, Formatting.Indented, jsonSettings));
                                clientStream.Write(buffer, 0, buffer.Length);
                                clientStream.Flush();
                            }
                            catch (Exception)
                            {
                                // Any failure in parsing or handling the job sends this fixed text
                                // instead. Either way the accumulator is emptied afterwards, so a
                                // bad message is dropped rather than retried.
                                byte[] buffer = encoder.GetBytes("{result:-1}");
                                clientStream.Write(buffer, 0, buffer.Length);
                                clientStream.Flush();
                            }
                            _msgStr = "";
                        }
                    }
                }

                // Reached after the loop ends. The client is closed here unless it is already
                // disconnected, then removed under the same lock Close uses.
                if (tcpClient.Connected)
                {
                    tcpClient.Close();
                }
                lock (_tcpClients)
                {
                    _tcpClients.Remove(tcpClient);
                }
            }
            catch { }
        }

        #region Properties
        /// <summary>
        /// Returns the live list itself, so entries added or trimmed by later polling passes show
        /// up in it.
        /// </summary>
        public List<MobileLogItem> MobileLogItems
        {
            get { return m_mobileLogItems; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Collects the distinct printer names that items in the current cart are routed to. Each
        /// PrintTo value is upper-cased and split on semicolons. Items with an empty PrintTo are
        /// skipped. For example, "bar;Kitchen" and "BAR" give BAR and KITCHEN once each. A trailing
        /// semicolon adds an empty name to the list.
        /// </summary>
        private List<String> InvoicePrinters()
        {
            List<String> _output = new List<String>();

            foreach (var _item in GlobalVars.Billing.CurrentCart.Items.Where(q => !string.IsNullOrEmpty(q.PrintTo)).ToList())
            {
                String[] _printTo = _item.PrintTo.ToUpper().Split(';');
                for (int _i = 0; _i < _printTo.Length; _i++)
                {
                    if (!_output.Contains(_printTo[_i]))
                    {
                        _output.Add(_printTo[_i]);
                    }
                }
            }
            return _output;
        }

        /// <summary>
        /// Replays new mobile baskets from the local queue into the till, one row at a time. For
        /// each row it picks a table, customer or payment-only target, applies user, printer and
        /// category settings, adds the non-deleted items to the cart and then either creates a bill
        /// from the payment or books the cart onto the table. A row counts as done only when
        /// SaleDataCount is back to zero afterwards. Otherwise, or on any exception, the bill is
        /// deleted and the row is marked as errored.
        /// </summary>
        public async Task AddToTable()
        {
            if (GlobalVars.Setting.IsMobileHost)
            {
                string sGuid = "";
                DateTime _planeDateTime = DateTime.Now;
                // Returns before querying if a previous pass, or AddToTableFromTableOrder, is
                // still replaying orders.
                if (_addOnTableIsRunning)
                {
                    return;
                }

                #region get orders and loop thru them
                m_ontable = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.GetNewMobileOrder, DataBase.DatabaseType.LocaleDatabase);
                // Work starts only when rows exist and SaleDataCount is zero. The same zero test
                // after each row is the success check, so the batch must begin from that state.
                if ((m_ontable.Rows.Count > 0) && (GlobalVars.DataBase.SaleDataCount == 0))
                {
                    _addOnTableIsRunning = true;
                    Log.LogInfo("AddToTable Start", "Mobile.AddToTable");
                    if (GlobalVars.Setting.UseInfoForm)
                    {
                        GlobalVars.ClearInfoFormAsync();
                    }
                    GlobalVars.Display.EpsonDisplay.ClearDisplay();
                    // These billing settings are reset once per batch, not per row. The booking
                    // category branch below changes CurrentSoldCategory and Loss per row, and a
                    // later row without a booking category keeps what an earlier row set.
                    GlobalVars.Billing.CurrentBillingMode = Billing.BillingMode.Menu;
                    GlobalVars.Billing.CurrentSoldCategory = Billing.SoldCategory.Verkauf;
                    GlobalVars.Billing.Loss = false;
                    int _row = 0;

                    foreach (System.Data.DataRow row in m_ontable.Rows)
                    {
                        //reset billing table
                        GlobalVars.Billing.TableId = 0;
                        GlobalVars.Billing.TableDescription = "";
                        GlobalVars.Customer.Clear();

                        string jObjText;

                        _row++;
                        try
                        {
                            // The GUID is read first so that both the error marking below and the
                            // catch block can flag this row.
                            sGuid = row["GUID"].ToString();
                            jObjText = row["CommandText"].ToString();
                            MobileBasket mobileBasket = JsonConvert.DeserializeObject<MobileBasket>(jObjText);

                            //++++++++++++++++++++++++++++++++++
                            //Customer, table and payment
                            //++++++++++++++++++++++++++++++++++
                            if (mobileBasket.tableId.HasValue
                                && mobileBasket.tableId > 0
                                && GlobalVars.Setting.MobileValidTableList.Contains(mobileBasket.tableId.Value))
                            {
                                // The table path wins whenever the basket names a positive table
                                // id that is in MobileValidTableList, even if customer or payment
                                // ids are also present. The chair number is kept only when chairs
                                // are shown; otherwise it is 0. The existing sale on that table is
                                // loaded for the table's customer, or for 0 when none is set.
                                GlobalVars.Billing.TableId = mobileBasket.tableId.Value;
                                GlobalVars.Billing.ChairNr = GlobalVars.Setting.ShowChairs && mobileBasket.chairNumber.HasValue ? mobileBasket.chairNumber.Value : 0;
                                var _table = GlobalVars.DataBase.TableList.Where(q => q.ID_Table == mobileBasket.tableId.Value).FirstOrDefault();
                                if (_table != null)
                                {
                                    GlobalVars.Billing.TableDescription = _table.TableDesc;
                                }
                                GlobalVars.Billing.SetTableCustomer(true);
                                GlobalVars.Billing.CurrentSale.GetSaleOnTable(mobileBasket.tableId.Value, !GlobalVars.Customer.Exists ? 0 : GlobalVars.Customer.ID_Person.Value);
                            }
                            else if (mobileBasket.customerId.HasValue && mobileBasket.customerId > 0 && GlobalVars.Setting.IsMainMobileHost)
                            {
                                // Customer orders are accepted only on the main mobile host.
                                // TableId stays 0, and the customer's contact code becomes the
                                // description used for booking and for the log item.
                                GlobalVars.Customer.ID_Person = mobileBasket.customerId;
                                GlobalVars.Billing.TableDescription = GlobalVars.Customer.ContactCode;
                                GlobalVars.Billing.SetTableCustomer(true);
                                GlobalVars.Billing.CurrentSale.GetSaleOnTable(GlobalVars.Billing.TableId, mobileBasket.customerId.Value);
                            }
                            else if (mobileBasket.paymentId.HasValue && mobileBasket.paymentId > 0 && GlobalVars.Setting.IsMainMobileHost)
                            {
                                // A payment-only basket, again only on the main host, has no table
                                // and no customer. The bill is created later through
                                // CreateBillFromPayment with both ids 0.
                                GlobalVars.Customer.Clear();
                                GlobalVars.Billing.TableId = 0;
                            }
                            else
                            {
                                // No usable target: the row is logged and marked as errored, and
                                // the loop moves on before any item reaches the cart.
                                Log.LogError("No payment, customer, or table info on mobile json guid: " + mobileBasket.guid, "Mobile.AddToTable", true);
                                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetMobileOrderError(sGuid), DataBase.DatabaseType.LocaleDatabase, 30);
                                continue;
                            }

                            //++++++++++++++++++++++++++++++++++
                            //User and default invoice printer
                            //++++++++++++++++++++++++++++++++++
                            GlobalVars.CurrentUser = GlobalVars.UserDataList.GetUserByUserName(mobileBasket.userName);
                            // The user is looked up from the basket's user name, and the invoice
                            // print server becomes the sending client's IP. Both are global
                            // settings and stay in place after this row.
                            GlobalVars.Setting.InvoicePrintServerIP = mobileBasket.clientIP;


                            //++++++++++++++++++++++++++++++++++
                            //Add order items
                            //++++++++++++++++++++++++++++++++++
                            IEnumerable<OrderItem> _orderItemList = mobileBasket.orderItemList.Where(mobile => !mobile.deleted);
                            // Set booking category but ignore cancelled items
                            if (mobileBasket.bookingCategory.HasValue && mobileBasket.bookingCategory < 0)
                            {
                                // A negative booking category marks a cancellation, and the sign
                                // is flipped to pick the sold category; for example -3 becomes
                                // category 3. The items are then recorded as cancelled, the row is
                                // marked done with -1 and a cancel log item is added. No booking
                                // follows.
                                GlobalVars.Billing.CurrentSoldCategory = (Billing.SoldCategory)(mobileBasket.bookingCategory == null ? (int?)null : -mobileBasket.bookingCategory.GetValueOrDefault());

                                CancelItem(mobileBasket);
                                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetMobileCommandDone(sGuid, -1), DataBase.DatabaseType.LocaleDatabase, 30);
                                var _mobileLogItemCancel = new MobileLogItem(mobileBasket, Resources.tCancelItem) { State = -1 };
                                m_mobileLogItems.Add(_mobileLogItemCancel);
                                continue;
                            }
                            else if (mobileBasket.bookingCategory.HasValue)
                            {
                                // A non-negative category is used as it is. Loss is set when the
                                // category is not Verkauf and the raw value is below 90. So a
                                // category of 95 never sets Loss, and any value below 90 other
                                // than Verkauf does.
                                GlobalVars.Billing.CurrentSoldCategory = (Billing.SoldCategory)mobileBasket.bookingCategory.Value;
                                GlobalVars.Billing.Loss = GlobalVars.Billing.CurrentSoldCategory != Billing.SoldCategory.Verkauf && (mobileBasket.bookingCategory.GetValueOrDefault() < 90);
                            }

                            // Production printers and the page message come from the basket and
                            // are handed to billing for the booking that follows.
                            GlobalVars.Billing.ProductionPrinterList = mobileBasket.productionPrinterList;
                            GlobalVars.Billing.Message = mobileBasket.pageMessage;

                            // Each order may name its own dispensing system. Without one, the
                            // default server IP is restored so a previous order's address does not
                            // carry over.
                            if (!String.IsNullOrEmpty(mobileBasket.dispensingSystemIP))
                            {
                                GlobalVars.Setting.DispensingSystemServerIP = mobileBasket.dispensingSystemIP;
                            }
                            else
                            {
                                GlobalVars.Setting.DispensingSystemServerIP = GlobalVars.Setting.DefaultDispensingSystemServerIP;
                            }

                            // Built after the target is resolved so the log entry carries the
                            // table description or customer contact code chosen above.
                            var _mobileLogItem = new MobileLogItem(mobileBasket, GlobalVars.Billing.TableDescription);

                            foreach (OrderItem mobileItem in _orderItemList.Where(q => !q.deleted))
                            {

                                // Rebate is a global billing value set from each item in turn.
                                // After the loop it holds the last item's rebate.
                                if (GlobalVars.Billing.Rebate != mobileItem.rebateGiven)
                                {
                                    GlobalVars.Billing.Rebate = mobileItem.rebateGiven;
                                }

                                // Items without a course number are booked in course 1.
                                if (mobileItem.courseNr.HasValue == false)
                                {
                                    GlobalVars.Billing.CurrentCourseNumber = 1;
                                }
                                else
                                {
                                    GlobalVars.Billing.CurrentCourseNumber = mobileItem.courseNr.Value;
                                }

                                CartItem _cartItem = CartItem.ConvertToCartItem(mobileItem);
                                GlobalVars.Billing.AddItemToCart(_cartItem, false);
                            }

                            // Totals are calculated once, after every item has been added.
                            GlobalVars.Billing.CalculateTotal();

                            Log.LogInfo("AddToTable Items: " + GlobalVars.DataBase.SaleDataCount, "Mobile.AddToTable");

                            // Baskets with a payment id skip table booking and create an invoice
                            // directly. The target is the table when one is given, else the
                            // customer, else neither.
                            if (mobileBasket.paymentId.HasValue && mobileBasket.paymentId > 0)
                            {
                                Log.LogInfo("CreateBillFromPayment Start", "Mobile.AddToTable");
                                if (mobileBasket.tableId.HasValue && mobileBasket.tableId > 0)
                                {
                                    GlobalVars.Billing.CreateBillFromPayment(
                                        mobileBasket.paymentId.Value,
                                        mobileBasket.printerName,
                                        mobileBasket.tableId.Value,
                                        0,
                                        mobileBasket.paymentResult
                                    );
                                }
                                else if (mobileBasket.customerId.HasValue && mobileBasket.customerId > 0)
                                {
                                    GlobalVars.Billing.CreateBillFromPayment(
                                        mobileBasket.paymentId.Value,
                                        mobileBasket.printerName,
                                        0,
                                        mobileBasket.customerId.Value,
                                        mobileBasket.paymentResult
                                    );
                                }
                                else
                                {
                                    GlobalVars.Billing.CreateBillFromPayment(mobileBasket.paymentId.Value, mobileBasket.printerName, 0, 0, mobileBasket.paymentResult);
                                }
                                // LastSavedInvoiceNr is read straight after CreateBillFromPayment
                                // so that the queue row stores this basket's invoice number.
                                await GlobalVars.DataBase.ExecuteNonQueryAsync(GlobalVars.SQLCommand.SetMobileInvoiceNumber(sGuid, GlobalVars.Billing.LastSavedInvoiceNr), DataBase.DatabaseType.LocaleDatabase);
                                _mobileLogItem.Description = Resources.tExpressPayment + "\n" + _mobileLogItem.Description;
                                Log.LogInfo("CreateBillFromPayment End", "Mobile.AddToTable");
                            }
                            else
                            {
                                //++++++++++++++++++++++++++++++++++
                                //book or update table
                                //++++++++++++++++++++++++++++++++++
                                Log.LogInfo("TableBook Start", "Mobile.AddToTable");
                                // Without a payment, the sale is calculated and booked onto the
                                // table. The first argument is true when the basket has no
                                // positive table id, which covers the customer path.
                                await GlobalVars.Billing.CalculateSale(Sale.SaleCategory.Item);
                                await GlobalVars.Billing.TableBookAsync(!mobileBasket.tableId.HasValue || mobileBasket.tableId <= 0, Billing.BookingStatus.Classic, false);
                                Log.LogInfo("TableBook End", "Mobile.AddToTable");
                            }
                            Log.LogInfo("AddToTable End Items: " + GlobalVars.DataBase.SaleDataCount, "Mobile.AddToTable");
                            // SaleDataCount back at zero means the booking consumed the sale data.
                            // The row is marked done with -1 and the log item with state -1.
                            if (GlobalVars.DataBase.SaleDataCount == 0)
                            {
                                await GlobalVars.DataBase.ExecuteNonQueryAsync(GlobalVars.SQLCommand.SetMobileCommandDone(sGuid, -1), DataBase.DatabaseType.LocaleDatabase);
                                _mobileLogItem.State = -1;
                            }
                            else
                            {
                                // Sale data left over counts as a failed booking. The row is
                                // marked as errored and the log item is added here with the
                                // failure text. The throw then sends control to the catch, which
                                // logs the error, deletes the bill and marks the row again,
                                // skipping the normal Add below.
                                await GlobalVars.DataBase.ExecuteNonQueryAsync(GlobalVars.SQLCommand.SetMobileOrderError(sGuid), DataBase.DatabaseType.LocaleDatabase);
                                _mobileLogItem.ErrorCount = _mobileLogItem.ErrorCount + 1;
                                _mobileLogItem.State = 0;
                                _mobileLogItem.Description = _mobileLogItem.Description + "\n" + Resources.tTableBookingFailed;
                                m_mobileLogItems.Add(_mobileLogItem);
                                throw new Exception("Mobile AddToTable SaleCounter Not zero");
                            }

                            m_mobileLogItems.Add(_mobileLogItem);
                            // Keeps only the newest 100 entries by dropping from the front.
                            while (m_mobileLogItems.Count() > 100)
                            {
                                m_mobileLogItems.RemoveAt(0);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.LogError(ex, "MobileOrder.AddToTable", true);
                            // Deleting the half-built bill leaves the global billing state empty,
                            // so the next row and the next pass start from SaleDataCount zero.
                            GlobalVars.Billing.DeleteBill(true);
                            if (!String.IsNullOrEmpty(sGuid))
                            {
                                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetMobileOrderError(sGuid), DataBase.DatabaseType.LocaleDatabase, 30);
                            }
                        }
                    }
                    // Both are reset only inside the branch that found rows; the guard was never
                    // set when no rows were found.
                    _lastExecute = DateTime.Now;
                    _addOnTableIsRunning = false;
                }
                #endregion
            }
        }

        /// <summary>
        /// Records every item of the basket as a cancelled mobile order, including items flagged as
        /// deleted, because the whole orderItemList is used. The product id, sold type, pieces,
        /// price and description are copied into a CartItem for SaveCancelledOrderFromMobile. The
        /// bill is deleted on success and on failure. Errors are only logged, so AddToTable goes on
        /// to mark the row done either way.
        /// </summary>
        public void CancelItem(MobileBasket mobileBasket)
        {
            try
            {
                Log.LogInfo("TransferTable Start", "Mobile.CancelItem");
                foreach (var itm in mobileBasket.orderItemList)
                {
                    var _cardItem = new CartItem()
                    {
                        ID_Sell = itm.product.productId,
                        SellType = itm.soldType,
                        Pieces = itm.pieces,
                        GrossPrice = itm.price,
                        Description = itm.product.productDescription
                    };
                    GlobalVars.SQLCommand.SaveCancelledOrderFromMobile(_cardItem);
                }
                GlobalVars.Billing.DeleteBill(true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "MobileOrder.CancelItem", true);
                GlobalVars.Billing.DeleteBill(true);
            }
        }

        /// <summary>
        /// Runs queued table commands, only on the main mobile host. Each row's JSON is dispatched
        /// on tableCommand: 1 creates a bill, 2 splits a bill, 3 transfers, 4 cancels, 5 prints a
        /// message, 6 prints a next-course notice, 7 stores a payment signature and 8 sends the
        /// open items. The row is marked done, together with the serialized command, only when
        /// SaleDataCount is zero afterwards. Otherwise, or on an exception, it is marked as errored
        /// and the bill is deleted.
        /// </summary>
        public async Task ExecuteTableCommands()
        {
            if (GlobalVars.Setting.IsMobileHost && GlobalVars.Setting.IsMainMobileHost)
            {
                DateTime _planeDateTime = DateTime.Now;
                int _row = 0;
                string sGuid = "";
                // Declared once for the whole batch and set only by commands 1 and 2. Other
                // commands pass on the value from an earlier row in the same batch, or -1, to
                // SetMobileCommandDone.
                int paymentResult = -1;

                #region get table commands and loop thru them
                m_ontable = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.GetMobileCommand, DataBase.DatabaseType.LocaleDatabase);
                if ((m_ontable.Rows.Count > 0) && GlobalVars.DataBase.SaleDataCount == 0)
                {
                    // The queue cleanup runs on the first pass that finds rows and on every 100th
                    // one after that.
                    if (tableCommandCounter % 100 == 0)
                    {
                        GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.MoileQueueCleanUp, DataBase.DatabaseType.LocaleDatabase, 30);
                    }
                    tableCommandCounter++;
                    Log.LogInfo("ExecuteTableCommands Start", "Mobile.AddToTable");
                    if (GlobalVars.Setting.UseInfoForm)
                    {
                        // With ConfigureAwait(false), the code after this await may continue on a
                        // thread-pool thread instead of the caller's context. The display clear
                        // and all the billing calls below then run there.
                        await GlobalVars.ClearInfoFormAsync().ConfigureAwait(false);
                    }
                    GlobalVars.Display.EpsonDisplay.ClearDisplay();
                    string jObjText;

                    foreach (System.Data.DataRow row in m_ontable.Rows)
                    {
                        _row++;
                        try
                        {
                            // Only text that starts and ends with braces after trimming is parsed.
                            // Other rows are marked as errored by their queue id, because the GUID
                            // has not been read for them.
                            jObjText = row["CommandText"].ToString().Trim();
                            if (jObjText.StartsWith("{") && jObjText.EndsWith("}"))
                            {
                                sGuid = row["GUID"].ToString();
                                TableCommand tableCommand = JsonConvert.DeserializeObject<TableCommand>(jObjText);
                                GlobalVars.CurrentUser = GlobalVars.UserDataList.GetUserByUserName(tableCommand.userName);
                                GlobalVars.Setting.InvoicePrintServerIP = tableCommand.clientIP;

                                // The payment terminal IP changes only when the command supplies
                                // one; otherwise the previous global value stays.
                                if (!String.IsNullOrEmpty(tableCommand.terminalIP))
                                {
                                    GlobalVars.Setting.PaymentTerminalIP = tableCommand.terminalIP;
                                }
                                // For customer commands, tableId carries the customer id. With
                                // DBAmount enabled, the customer's current card amount is passed
                                // to billing before the contact code becomes the description.
                                if (tableCommand.isCustomer)
                                {
                                    GlobalVars.Customer.ID_Person = tableCommand.tableId;
                                    if (GlobalVars.Setting.DBAmount)
                                    {
                                        GlobalVars.Billing.SetCustomer(GlobalVars.Customer.GetCurrentCardAmount());
                                    }
                                    GlobalVars.Billing.TableDescription = GlobalVars.Customer.ContactCode;
                                }
                                else
                                {
                                    //reset billing table
                                    GlobalVars.Customer.Clear();
                                    var _table = GlobalVars.DataBase.TableList.Where(q => q.ID_Table == tableCommand.tableId).FirstOrDefault();
                                    if (_table != null)
                                    {
                                        GlobalVars.Billing.TableDescription = _table.TableDesc;
                                    }
                                }

                                var _mobileLogItem = new MobileLogItem(tableCommand, GlobalVars.Billing.TableDescription);
                                // Command 1 creates the bill from the table's open items using the
                                // command's payments, plus vouchers and a positive pax count when
                                // recording pax is enabled. A result of -1 or -11 closes the table
                                // and stores the new invoice number on the command and on the
                                // queue row; any other result marks the row as errored. The
                                // SaleDataCount check below still runs afterwards in both cases.
                                if (tableCommand.tableCommand == 1)
                                {
                                    Log.LogInfo("CreateBillFromTable Start", "Mobile.AddToTable");
                                    if (tableCommand.voucherRedeemList != null)
                                    {
                                        GlobalVars.Billing.VoucherRedeemList = tableCommand.voucherRedeemList;
                                    }
                                    if (GlobalVars.Setting.RecordPax && tableCommand.pax.HasValue && tableCommand.pax > 0)
                                    {
                                        GlobalVars.Billing.Pax = tableCommand.pax.Value;
                                    }
                                    // A missing chair number is passed as 0. The same default is
                                    // used by every table command below.
                                    paymentResult = GlobalVars.Billing.CreateBillFromTable(tableCommand.tableId, tableCommand.chairNumber.HasValue ? tableCommand.chairNumber.Value : 0, tableCommand.isCustomer, tableCommand.printerName, tableCommand.paymentList);
                                    _mobileLogItem.State = paymentResult;
                                    if (paymentResult == -1 || paymentResult == -11)
                                    {
                                        GlobalVars.Billing.SetTableClosed(-1);
                                        tableCommand.invoiceId = GlobalVars.Billing.LastSavedInvoiceNr;
                                        GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetMobileInvoiceNumber(sGuid, GlobalVars.Billing.LastSavedInvoiceNr), DataBase.DatabaseType.LocaleDatabase, 30);
                                    }
                                    else
                                    {
                                        GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetMobileOrderError(sGuid), DataBase.DatabaseType.LocaleDatabase, 30);
                                    }
                                }
                                else if (tableCommand.tableCommand == 2)
                                {
                                    // Command 2 works like command 1 but passes tableActionList so
                                    // that only part of the table is billed. Its result is handled
                                    // the same way: -1 or -11 closes the table and stores the
                                    // invoice number, and anything else marks the row as errored.
                                    Log.LogInfo("SplitBillFromTable Start", "Mobile.ExecuteTableCommand.Split");
                                    if (tableCommand.voucherRedeemList != null)
                                    {
                                        GlobalVars.Billing.VoucherRedeemList = tableCommand.voucherRedeemList;
                                    }
                                    if (GlobalVars.Setting.RecordPax && tableCommand.pax.HasValue && tableCommand.pax > 0)
                                    {
                                        GlobalVars.Billing.Pax = tableCommand.pax.Value;
                                    }
                                    paymentResult = GlobalVars.Billing.SplitBillFromTable(tableCommand.tableId, tableCommand.chairNumber.HasValue ? tableCommand.chairNumber.Value : 0, tableCommand.isCustomer, tableCommand.printerName, tableCommand.tableActionList, tableCommand.paymentList);
                                    _mobileLogItem.State = paymentResult;
                                    if (paymentResult == -1 || paymentResult == -11)
                                    {
                                        GlobalVars.Billing.SetTableClosed(-1);
                                        tableCommand.invoiceId = GlobalVars.Billing.LastSavedInvoiceNr;
                                        GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetMobileInvoiceNumber(sGuid, GlobalVars.Billing.LastSavedInvoiceNr), DataBase.DatabaseType.LocaleDatabase, 30);
                                    }
                                    else
                                    {
                                        GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetMobileOrderError(sGuid), DataBase.DatabaseType.LocaleDatabase, 30);
                                    }
                                }
                                else if (tableCommand.tableCommand == 4)
                                {
                                    // Command 4 cancels the listed actions from the table. It
                                    // always ends with state -1 and closes the table, and
                                    // LastSavedInvoiceNr is copied onto the command.
                                    Log.LogInfo("CancelFromTable Start", "Mobile.ExecuteTableCommand.Cancel");
                                    GlobalVars.Billing.CancelBillFromTable(tableCommand.tableId, tableCommand.chairNumber.HasValue ? tableCommand.chairNumber.Value : 0, tableCommand.isCustomer, tableCommand.printerName, tableCommand.tableActionList);
                                    _mobileLogItem.State = -1;
                                    GlobalVars.Billing.SetTableClosed(-1);
                                    tableCommand.invoiceId = GlobalVars.Billing.LastSavedInvoiceNr;
                                }
                                else if (tableCommand.tableCommand == 3)
                                {
                                    // Command 3 moves the listed actions to another table,
                                    // customer or chair. When the target is a table, it becomes
                                    // the current TableId before SetTableOpener(false). The table
                                    // is then closed.
                                    Log.LogInfo("TransferTable Start", "Mobile.ExecuteTableCommand.TransferTable");
                                    GlobalVars.Billing.TransferTable(
                                        tableCommand.tableId,
                                        tableCommand.chairNumber.HasValue ? tableCommand.chairNumber.Value : 0,
                                        tableCommand.transferTableId,
                                        tableCommand.transferCustomerId,
                                        tableCommand.transferChairNumber.HasValue ? tableCommand.transferChairNumber.Value : 0,
                                        tableCommand.isCustomer, tableCommand.printerName,
                                        tableCommand.tableActionList);
                                    if (tableCommand.transferTableId > 0)
                                    {
                                        GlobalVars.Billing.TableId = tableCommand.transferTableId;
                                        GlobalVars.Billing.SetTableOpener(false);
                                    }
                                    GlobalVars.Billing.SetTableClosed(-1);
                                    _mobileLogItem.State = -1;
                                }
                                else if (tableCommand.tableCommand == 5)
                                {
                                    // Command 5 prints the command's page message on the requested
                                    // printer, with TableId set to the command's table first.
                                    GlobalVars.Billing.TableId = tableCommand.tableId;

                                    Log.LogInfo("Message Start", "Mobile.ExecuteTableCommand.Message");
                                    m_printmessage.ClearStringsToKnow();
                                    await m_printmessage.PrintMessageAsync(tableCommand.pageMessage, tableCommand.printerName);
                                    _mobileLogItem.State = -1;
                                }
                                else if (tableCommand.tableCommand == 6)
                                {
                                    // Command 6 prints a next-course notice on the configured
                                    // next-course printer and records the request.
                                    // SetNextCourseRequest gets the customer id as its second
                                    // argument for customers, and the table id as its first
                                    // argument for tables.
                                    Log.LogInfo("NextCourse Start", "Mobile.NextCourse");
                                    m_printmessage.ClearStringsToKnow();
                                    if (tableCommand.isCustomer)
                                    {
                                        GlobalVars.Customer.ID_Person = tableCommand.tableId;
                                        await m_printmessage.PrintMessageAsync("Weiter mit Kunde:\r\n" + GlobalVars.Customer.ContactCode, GlobalVars.Setting.PrinterNextCourse);
                                        await GlobalVars.DataBase.ExecuteNonQueryAsync(GlobalVars.SQLCommand.SetNextCourseRequest(0, tableCommand.tableId), DataBase.DatabaseType.LocaleDatabase);
                                    }
                                    else
                                    {
                                        // The table description comes from a direct scalar query.
                                        // If it returns null, string concatenation prints only the
                                        // label.
                                        var o = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.TableDescription(tableCommand.tableId), DataBase.DatabaseType.LocaleDatabase);
                                        await m_printmessage.PrintMessageAsync("Weiter mit Tisch:\r\n" + o, GlobalVars.Setting.PrinterNextCourse);
                                        await GlobalVars.DataBase.ExecuteNonQueryAsync(GlobalVars.SQLCommand.SetNextCourseRequest(tableCommand.tableId, 0), DataBase.DatabaseType.LocaleDatabase);
                                    }

                                    _mobileLogItem.State = -1;
                                }
                                else if (tableCommand.tableCommand == 7) //PaymentSignature
                                {
                                    Log.LogInfo("PaymentSignature Start", "Mobile.ExecuteTableCommand.PaymentSignature");
                                    // Command 7 stores pageMessage as the signature of invoiceId.
                                    // A command without an invoiceId throws on Value, and the row
                                    // is then marked as errored in the catch.
                                    GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SaveInvoiceSignature(tableCommand.invoiceId.Value, tableCommand.pageMessage), DataBase.DatabaseType.LocaleDatabase, 30);
                                    _mobileLogItem.State = -1;
                                }
                                else if (tableCommand.tableCommand == 8) //Customer view print, but as overview
                                {
                                    Log.LogInfo("customer view", "Mobile.ExecuteTableCommand.CustomerView");
                                    Log.LogEvent(Log.EventType.MobileTableInfo, Resources.tOpenDrawer, GlobalVars.Setting.DatabaseUser);
                                    _mobileLogItem.State = -1;

                                    // Customer commands query open items by customer id in the
                                    // third argument; table commands query by table id in the
                                    // first argument.
                                    string strSQL_CapApndx_Contact = tableCommand.isCustomer ? GlobalVars.SQLCommand.OpenTableItems(0, 0, tableCommand.tableId, false) : GlobalVars.SQLCommand.OpenTableItems(tableCommand.tableId, 0, null, false);
                                    DataTable _tab = GlobalVars.DataBase.ExecuteGetDataTable(strSQL_CapApndx_Contact, DataBase.DatabaseType.LocaleDatabase);

                                    // The columns are renamed to Pieces and spprice before the
                                    // table is sent, because those are the names the print
                                    // transfer receives. A column that is missing is simply not
                                    // renamed.
                                    if (_tab.Columns.Contains("cnt"))
                                        _tab.Columns["cnt"].ColumnName = "Pieces";
                                    if (_tab.Columns.Contains("total"))
                                        _tab.Columns["total"].ColumnName = "spprice";
                                    await GlobalVars.WebTransfer.SendTablePrintAsync(_tab, true);
                                }

                                // Success check: the queue row is marked done with paymentResult
                                // and the command JSON, which now includes any invoiceId set
                                // above. Tables are additionally closed in bulk when table
                                // assignment is off.
                                if (GlobalVars.DataBase.SaleDataCount == 0)
                                {
                                    GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetMobileCommandDone(sGuid, paymentResult, JsonConvert.SerializeObject(tableCommand)), DataBase.DatabaseType.LocaleDatabase, 30);
                                    if (!GlobalVars.Setting.TableAssign)
                                    {
                                        GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetTablesClosed, DataBase.DatabaseType.LocaleDatabase, 30);
                                    }

                                }
                                else
                                {
                                    // The throw skips the Add below, so this failure is recorded
                                    // in the queue and the error log but not in MobileLogItems.
                                    GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetMobileOrderError(sGuid), DataBase.DatabaseType.LocaleDatabase, 30);
                                    _mobileLogItem.ErrorCount++;
                                    throw new Exception("Mobile ExecuteTableCommands SaleCounter Not zero");
                                }

                                m_mobileLogItems.Add(_mobileLogItem);
                                // This history is trimmed to the newest 500 entries, more than the
                                // 100 the order methods keep.
                                while (m_mobileLogItems.Count() > 500)
                                {
                                    m_mobileLogItems.RemoveAt(0);
                                }
                            }
                            else
                            {
                                // Rows whose text is not braced JSON are marked as errored by
                                // ID_Queue, because sGuid has not been read for them.
                                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetMobileOrderError(Convert.ToInt32(row["ID_Queue"])), DataBase.DatabaseType.LocaleDatabase, 30);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.LogError(ex, "MobileOrder.ExecuteTableCommands", true);
                            // sGuid keeps the last GUID read in this batch. If parsing failed
                            // before the GUID was read, the mark goes to that earlier GUID.
                            if (!String.IsNullOrEmpty(sGuid))
                            {
                                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetMobileOrderError(sGuid), DataBase.DatabaseType.LocaleDatabase, 30);
                            }
                            // Deleting the bill clears any partially built sale so that
                            // SaleDataCount can return to zero for the next row.
                            GlobalVars.Billing.DeleteBill(true);
                        }
                    }
                    _lastExecute = DateTime.Now;
                }

                #endregion

            }
        }

        /// <summary>
        /// Books table-order requests from the queue onto their tables. It follows AddToTable's
        /// pattern, sharing its re-entry guard and its per-batch billing reset. Every request
        /// targets a table, has no payment path, no cancellation and no per-order printer settings,
        /// and is booked with CurrentUser set to null. A row whose table is not in TableList is
        /// skipped without any queue update.
        /// </summary>
        public async Task AddToTableFromTableOrder()
        {
            if (GlobalVars.Setting.IsMobileHost)
            {
                string sGuid = "";

                if (_addOnTableIsRunning)
                {
                    return;
                }

                #region get orders and loop thru them
                // Runs only when rows exist and SaleDataCount is zero, the same starting condition
                // AddToTable needs for its after-row success check.
                m_ontable = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.GetNewTableOrder, DataBase.DatabaseType.LocaleDatabase);
                if ((m_ontable.Rows.Count > 0) && (GlobalVars.DataBase.SaleDataCount == 0))
                {
                    _addOnTableIsRunning = true;
                    Log.LogInfo("AddToTableFromTableOrder Start", "Mobile.AddToTableFromTableOrder");
                    if (GlobalVars.Setting.UseInfoForm)
                    {
                        await GlobalVars.ClearInfoFormAsync().ConfigureAwait(false);
                    }
                    GlobalVars.Display.EpsonDisplay.ClearDisplay();
                    GlobalVars.Billing.CurrentBillingMode = Billing.BillingMode.Menu;
                    GlobalVars.Billing.CurrentSoldCategory = Billing.SoldCategory.Verkauf;
                    GlobalVars.Billing.Loss = false;
                    foreach (System.Data.DataRow row in m_ontable.Rows)
                    {
                        //reset billing table
                        GlobalVars.Billing.TableId = 0;
                        GlobalVars.Billing.TableDescription = "";
                        GlobalVars.Customer.Clear();
                        string jObjText;
                        try
                        {
                            sGuid = row["GUID"].ToString();
                            jObjText = row["CommandText"].ToString();
                            vallania.api.TableOrder.OrderItemsRequest _orderItemsRequest = JsonConvert.DeserializeObject<vallania.api.TableOrder.OrderItemsRequest>(jObjText);

                            //++++++++++++++++++++++++++++++++++
                            //Customer, table and payment
                            //++++++++++++++++++++++++++++++++++

                            GlobalVars.Billing.TableId = _orderItemsRequest.TableId;
                            var _table = GlobalVars.DataBase.TableList.Where(q => q.ID_Table == _orderItemsRequest.TableId).FirstOrDefault();
                            // The table must exist in the loaded TableList. Otherwise the row is
                            // skipped with continue, leaving it neither done nor errored.
                            if (_table != null)
                            {
                                GlobalVars.Billing.TableDescription = _table.TableDesc;
                            }
                            else
                            {
                                continue;
                            }
                            GlobalVars.Billing.SetTableCustomer(true);
                            // Loads the sale already on that table. GlobalVars.Customer is cleared
                            // at the start of each row, so the id passed here depends on
                            // SetTableCustomer.
                            GlobalVars.Billing.CurrentSale.GetSaleOnTable(_orderItemsRequest.TableId, (GlobalVars.Customer.Exists) ? GlobalVars.Customer.ID_Person.Value : 0);

                            //++++++++++++++++++++++++++++++++++
                            //User and default invoice printer
                            //++++++++++++++++++++++++++++++++++
                            GlobalVars.CurrentUser = null;

                            // CurrentUser is cleared on the line above, so this booking runs with
                            // no user. The log item takes the table description set above.
                            var _mobileLogItem = new MobileLogItem(_orderItemsRequest, GlobalVars.Billing.TableDescription);

                            // Every item in the request is added; unlike mobile baskets, there is
                            // no deleted flag to filter on. Items without a course number go to
                            // course 1.
                            foreach (vallania.api.TableOrder.OrderItem itm in _orderItemsRequest.OrderItems)
                            {
                                if (itm.courseNr.HasValue == false)
                                {
                                    GlobalVars.Billing.CurrentCourseNumber = 1;
                                }
                                else
                                {
                                    GlobalVars.Billing.CurrentCourseNumber = itm.courseNr.Value;
                                }

                                CartItem _cartItem = CartItem.ConvertToCartItem(itm);
                                GlobalVars.Billing.AddItemToCart(_cartItem, false);
                            }
                            GlobalVars.Billing.CalculateTotal();

                            Log.LogInfo("AddToTable Items: " + GlobalVars.DataBase.SaleDataCount, "Mobile.AddToTableFromTableOrder");
                            Log.LogInfo("TableBook finished Calc Sale", "Mobile.AddToTableFromTableOrder");
                            await GlobalVars.Billing.CalculateSale(Sale.SaleCategory.Item);
                            // The first argument is always false here, since every request has a
                            // table.
                            await GlobalVars.Billing.TableBookAsync(false, Billing.BookingStatus.Classic, false);
                            Log.LogInfo("TableBook End", "Mobile.AddToTableFromTableOrder");

                            Log.LogInfo("AddToTableFromTableOrder End Items: " + GlobalVars.DataBase.SaleDataCount, "Mobile.AddToTableFromTableOrder");
                            // Same success test as AddToTable. The done call here takes only the
                            // GUID, with no status value.
                            if (GlobalVars.DataBase.SaleDataCount == 0)
                            {
                                await GlobalVars.DataBase.ExecuteNonQueryAsync(GlobalVars.SQLCommand.SetMobileCommandDone(sGuid), DataBase.DatabaseType.LocaleDatabase);
                                _mobileLogItem.State = -1;
                            }
                            else
                            {
                                // Failure keeps the log item with the failure text. The throw
                                // sends control to the catch, which deletes the bill and marks the
                                // row again.
                                await GlobalVars.DataBase.ExecuteNonQueryAsync(GlobalVars.SQLCommand.SetMobileOrderError(sGuid), DataBase.DatabaseType.LocaleDatabase);
                                _mobileLogItem.ErrorCount = _mobileLogItem.ErrorCount + 1;
                                _mobileLogItem.State = 0;
                                _mobileLogItem.Description = _mobileLogItem.Description + "\n" + Resources.tTableBookingFailed;
                                m_mobileLogItems.Add(_mobileLogItem);
                                throw new Exception("Mobile AddToTableFromTableOrder SaleCounter Not zero");
                            }

                            m_mobileLogItems.Add(_mobileLogItem);
                            // Keeps only the newest 100 entries.
                            while (m_mobileLogItems.Count() > 100)
                            {
                                m_mobileLogItems.RemoveAt(0);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.LogError(ex, "MobileOrder.AddToTableFromTableOrder", true);
                            // Clears the half-built bill so the next row starts from an empty
                            // sale.
                            GlobalVars.Billing.DeleteBill(true);
                            if (!String.IsNullOrEmpty(sGuid))
                            {
                                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetMobileOrderError(sGuid), DataBase.DatabaseType.LocaleDatabase, 30);
                            }
                        }
                    }
                    // Reset only in the branch that set the guard.
                    _lastExecute = DateTime.Now;
                    _addOnTableIsRunning = false;
                }
                #endregion
            }
        }

        /// <summary>
        /// Appends one line to a per-day file named with the yyyyMMdd date followed by _mobile.log
        /// in _logPath. The line is prefixed with a dd.MM.yyyy HH:mm:ss timestamp and a semicolon,
        /// so a comment "abc" becomes that timestamp, then ";abc". The folder is created when
        /// missing. IO errors are not caught here and reach HandleClientComm, which then sends its
        /// error reply.
        /// </summary>
        private void WriteToLog(string logLine)
        {
            string timeStamp = "";
            DateTime local;
            local = DateTime.Now;

            timeStamp = local.ToString("yyyyMMdd");
            string pathApplication = _logPath + timeStamp + "_mobile.log";
            logLine = local.ToString("dd.MM.yyyy HH:mm:ss") + ";" + logLine;


            if (!Directory.Exists(_logPath))
            {
                Directory.CreateDirectory(_logPath);
            }

            // A new day's file is created with its first line; later calls open the file for
            // appending. Each call opens and closes the file, so nothing stays open between log
            // lines.
            if (!File.Exists(pathApplication))
            {
                StreamWriter sw = File.CreateText(pathApplication);
                sw.WriteLine(logLine);
                sw.Close();
            }
            else
            {
                StreamWriter sw = File.AppendText(pathApplication);
                sw.WriteLine(logLine);
                sw.Close();
            }
        }

        #endregion
    }
}
