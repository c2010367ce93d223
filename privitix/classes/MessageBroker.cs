/*
 * Connects the terminal to an Azure Service Bus namespace. It sends on a per-restaurant topic and
 * receives through a per-terminal subscription on a second per-restaurant topic. Connect creates
 * missing topics and the subscription, then registers a handler that turns each received body into
 * an AlertMessage and passes it to MessageWorker. MessageWorker drops messages meant for other
 * terminals, then runs commands, signs invoices, stores or prints table orders, or shows alerts.
 * SendMessage connects on demand through the shared m_initialized flag and sends nothing for a
 * configured time after any error recorded in m_lastError. All state is static, so every instance
 * shares one connection.
 */
using Microsoft.ServiceBus.Messaging;
using Microsoft.ServiceBus;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Privitix.Languages;
using System.Threading.Tasks;

namespace privitix.classes
{
    public class MessageBroker
    {
        private static NamespaceManager m_namespacemanager;
        private static SubscriptionClient m_subscriptionLocationClient;
        private static int m_messagenumber = 0;
        private const String DEFAULT_TOPIC = "kassa_";
        private const String DEFAULT_IN_TOPIC = "kassa_to_";
        private const String GET_SETTINGS = "getSettings";
        private const String RESTART_APPLICATION = "restart";
        private const String STOP_APPLICATION = "stop";
        /// <summary>
        /// Topic and subscription names are fixed from settings when the class is first used, and
        /// later changes to RestaurantId or POSNR are not picked up. With RestaurantId 12 and POSNR
        /// 3 they are kassa_12 for sending, kassa_to_12 for receiving and KASSA_12_3 for the
        /// subscription.
        /// </summary>
        private static String m_topic = DEFAULT_TOPIC + GlobalVars.Setting.RestaurantId.ToString();
        public static String TOPIC_LOCATION = DEFAULT_IN_TOPIC + GlobalVars.Setting.RestaurantId.ToString();
        /// <summary>
        /// Each terminal has its own subscription on the shared incoming topic, so every terminal
        /// gets every message on it, and MessageWorker does the filtering.
        /// </summary>
        private static String m_subscription = "KASSA_" + GlobalVars.Setting.RestaurantId.ToString() + "_" + GlobalVars.Setting.POSNR.ToString();
        static JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
        };
        /// <summary>
        /// Time of the last connect or send failure. SendMessage skips sending until
        /// MessageNoSendAfterErrorTime milliseconds have passed since then.
        /// </summary>
        private static DateTime m_lastError = DateTime.MinValue;
        /// <summary>
        /// Set by a successful Connect and cleared by DisConnect. SendMessage calls Connect while
        /// it is false.
        /// </summary>
        private static Boolean m_initialized = false;
        private const String SIGN_INVOICE = "signInvoice";
        private const String GET_DATA = "getData";
        private const String GET_ALL_DATA = "getAllData";
        public const String REFRESH_TABLES = "refreshTables";
        /// <summary>
        /// Created on the first table-order message and reused for later ones.
        /// </summary>
        private static Printing m_printmessage = null;

        public MessageBroker()
        {
            try
            {
                Connect();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "MessageBroker");
            }
        }

        public static void Connect()
        {
            try
            {
                if (GlobalVars.Setting.MBDisableAll)
                {
                    return;
                }

                // Nothing is set up while offline. m_initialized stays false, so the next
                // SendMessage tries again.
                if (GlobalVars.WebTransfer.IsConnected(true))
                {
                    m_namespacemanager = NamespaceManager.CreateFromConnectionString(GlobalVars.Setting.ServiceBusEndpoint);
                    // Management calls such as TopicExists and CreateTopic give up after 15
                    // seconds.
                    m_namespacemanager.Settings.OperationTimeout = new TimeSpan(0, 0, 15);

                    if (!m_namespacemanager.TopicExists(m_topic))
                    {
                        TopicDescription topicDescription = new TopicDescription(m_topic);
                        // When created here, the topic keeps each message for at most five
                        // minutes, even if SendMessage asks for a longer TimeToLive. The topic is
                        // deleted after seven idle days.
                        topicDescription.DefaultMessageTimeToLive = TimeSpan.FromMinutes(5);
                        topicDescription.AutoDeleteOnIdle = TimeSpan.FromDays(7);
                        m_namespacemanager.CreateTopic(topicDescription);
                    }

                    if (!m_namespacemanager.TopicExists(TOPIC_LOCATION))
                    {
                        TopicDescription topicDescription = new TopicDescription(TOPIC_LOCATION);
                        topicDescription.DefaultMessageTimeToLive = TimeSpan.FromMinutes(5);
                        topicDescription.AutoDeleteOnIdle = TimeSpan.FromDays(7);
                        m_namespacemanager.CreateTopic(topicDescription);
                    }

                    if (!m_namespacemanager.SubscriptionExists(TOPIC_LOCATION, m_subscription))
                    {
                        m_namespacemanager.CreateSubscription(TOPIC_LOCATION, m_subscription);
                    }

                    // The handler is registered only when a new client is made, so repeated
                    // Connect calls add no second handler to a live client.
                    if (m_subscriptionLocationClient == null || m_subscriptionLocationClient.IsClosed)
                    {
                        m_subscriptionLocationClient = SubscriptionClient.CreateFromConnectionString(GlobalVars.Setting.ServiceBusEndpoint, TOPIC_LOCATION, m_subscription);
                        // The body is read as a stream because SendMessage writes a raw UTF-8
                        // stream, and the enqueued time is converted to local time for
                        // MessageWorker. Complete runs only after MessageWorker returns, so an
                        // exception while reading the body skips it.
                        m_subscriptionLocationClient.OnMessage((_newMessage) =>
                        {
                            try
                            {
                                Stream stream = _newMessage.GetBody<Stream>();
                                string receivedMessageContent = new StreamReader(stream).ReadToEnd();
                                DateTime MessageTime = _newMessage.EnqueuedTimeUtc.ToLocalTime();

                                MessageWorker(ConvertToAlertMessage(receivedMessageContent), MessageTime);

                                _newMessage.Complete();
                            }
                            catch (Exception ex)
                            {
                                Log.LogError(ex, "MessageBroker.Connect");
                            }
                        });
                    }

                    m_initialized = true;
                }
            }
            catch (TimeoutException tex)
            {
                // A timeout only records the time, which pauses sending, and is not logged; other
                // errors are also logged.
                m_lastError = DateTime.Now;
            }
            catch (Exception ex)
            {
                m_lastError = DateTime.Now;
                Log.LogError(ex, "MessageBroker.Connect");
            }
        }

        /// <summary>
        /// Closes the receiving client and clears m_initialized so the next SendMessage reconnects.
        /// Topics and the subscription remain on the service, and errors are ignored.
        /// </summary>
        public static void DisConnect()
        {
            try
            {
                if (m_namespacemanager != null)
                {
                    if (m_subscriptionLocationClient != null && !m_subscriptionLocationClient.IsClosed)
                    {
                        m_subscriptionLocationClient.Close();
                    }

                    m_namespacemanager.SubscriptionExists(TOPIC_LOCATION, m_subscription);

                    m_initialized = false;
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Keeps only the span from the first { to the last } before parsing, so text around the
        /// JSON object is dropped: xx{"a":1}yy becomes {"a":1}. The span is parsed with the shared
        /// camel-case settings.
        /// </summary>
        private static entity.AlertMessage ConvertToAlertMessage(String RecievedMessageContent)
        {
            try
            {
                int jsonStartIndex = RecievedMessageContent.IndexOf("{");
                int jsonEndIndex = RecievedMessageContent.LastIndexOf("}");

                // Null is returned when a brace is missing or parsing fails. A null then makes
                // MessageWorker's first member access throw, and MessageWorker's own catch logs
                // it.
                if (jsonStartIndex == -1 || jsonEndIndex == -1)
                {
                    return null;
                }
                RecievedMessageContent = RecievedMessageContent.Substring(jsonStartIndex, jsonEndIndex - jsonStartIndex + 1);
                return JsonConvert.DeserializeObject<entity.AlertMessage>(RecievedMessageContent, jsonSerializerSettings);
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                return null;
            }
        }


        /// <summary>
        /// TimeToLive is in minutes. The checks run in this order: broker disabled, lifetime zero
        /// or less, offline mode, then the pause after an error. None of these cases touches the
        /// network.
        /// </summary>
        public static async Task SendMessage(String Message, Double TimeToLive = 5, String TopicName = null)
        {
            if (GlobalVars.Setting.MBDisableAll)
            {
                return;
            }

            if (TimeToLive <= 0)
            {
                return;
            }

            if (GlobalVars.WebTransfer.RunOffline)
            {
                return;
            }

            // With MessageNoSendAfterErrorTime 60000 and an error at 10:00:00, every send is
            // skipped up to 10:01:00.
            if (m_lastError.AddMilliseconds(GlobalVars.Setting.MessageNoSendAfterErrorTime) >= DateTime.Now)
            {
                return;
            }

            if (TopicName == null)
            {
                TopicName = m_topic;
            }

            try
            {
                if (!m_initialized)
                {
                    // Connect catches its own errors and only updates m_lastError, so the send
                    // below is still tried after a failed connect.
                    Connect();
                }

                // A new client is created for each send and closed after a successful send, so no
                // sending connection is kept between calls.
                TopicClient m_topicClient = TopicClient.CreateFromConnectionString(GlobalVars.Setting.ServiceBusEndpoint, TopicName);
                if (!m_topicClient.IsClosed)
                {
                    m_messagenumber = m_messagenumber + 1;
                    BrokeredMessage brokerdMessage = new BrokeredMessage(new MemoryStream(Encoding.UTF8.GetBytes(Message)));
                    // The body is the UTF-8 bytes of Message in a stream, which the receiving
                    // handler in Connect reads with GetBody<Stream>.
                    brokerdMessage.ContentType = "stream";
                    brokerdMessage.TimeToLive = TimeSpan.FromMinutes(TimeToLive);
                    await m_topicClient.SendAsync(brokerdMessage);
                    await m_topicClient.CloseAsync();
                }
            }
            catch (TimeoutException tex)
            {
                m_lastError = DateTime.Now;
                Log.LogError(tex, "MessageBroker.SendMessage.TimeOut");
            }
            catch (Exception ex)
            {
                m_lastError = DateTime.Now;
                Log.LogError(ex, "MessageBroker.SendMessage");
            }
        }

        /// <summary>
        /// Type 0 shows an information balloon and type 99 an error balloon, while any other type
        /// sets no icon. A new tray icon is made on each call, and TimeOut goes to ShowBalloonTip
        /// in milliseconds.
        /// </summary>
        public static void NotifyMessage(String Message, int MessageType, int TimeOut)
        {
            try
            {
                NotifyIcon notifyIcon = new NotifyIcon();
                if (MessageType == 0)
                {
                    notifyIcon.Icon = System.Drawing.SystemIcons.Information;
                    notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
                }
                else if (MessageType == 99)
                {
                    notifyIcon.Icon = System.Drawing.SystemIcons.Error;
                    notifyIcon.BalloonTipIcon = ToolTipIcon.Error;
                }
                notifyIcon.BalloonTipText = Message;
                notifyIcon.Visible = true;
                notifyIcon.ShowBalloonTip(TimeOut);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "MessageBroker.NotifyMessage");
            }
        }

        /// <summary>
        /// Messages from this terminal are dropped. A ToPosNr of 0 reaches every terminal, and any
        /// other value reaches only the terminal with that POSNR. With POSNR 3, a message from 1 to
        /// 0 or to 3 is handled, and one to 2 is not.
        /// </summary>
        public static void MessageWorker(entity.AlertMessage Message, DateTime MessageTime)
        {
            try
            {
                // Message is NOT for me
                if (Message.FromPosNr == GlobalVars.Setting.POSNR)
                {
                    return;
                }

                // Message is NOT for me
                if ((Message.ToPosNr != 0) && (Message.ToPosNr != GlobalVars.Setting.POSNR))
                {
                    return;
                }

                if (Message.MessageType == entity.AlertMessage.TypeOfMessage.Command)
                {
                    switch (Message.Message)
                    {
                        case GET_SETTINGS:
                            // Reloads settings and print settings, then marks the data loaded and
                            // tells billing it was reloaded.
                            GlobalVars.DataBase.ImportSettings();
                            GlobalVars.WebTransfer.GetPrintSettings(0);
                            GlobalVars.DataLoaded = true;
                            GlobalVars.Billing.SetDataReloaded();
                            break;

                        case (RESTART_APPLICATION):
                            // If the restarter executable sits next to the application, it is
                            // started with this process id and the executable path as arguments.
                            // Otherwise Windows Forms restarts the application itself.
                            System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                            int currentProcessId = currentProcess.Id;
                            string lsParam1 = currentProcessId.ToString();
                            string lsAppPath = currentProcess.MainModule.FileName;
                            string lsParam3 = new FileInfo(lsAppPath).DirectoryName + @"\PriviTixRestarter.exe";
                            if (File.Exists(lsParam3))
                            {
                                System.Diagnostics.Process.Start(lsParam3, lsParam1 + " " + lsAppPath);
                            }
                            else
                            {
                                Application.Restart();
                            }
                            break;

                        case (STOP_APPLICATION):
                            // Exits with the exit code already set for the process.
                            int ExitCode = Environment.ExitCode;
                            Environment.Exit(ExitCode);
                            break;

                        case GET_DATA:
                            // A reload is refused while the current cart has items, and billing
                            // shows the cart-not-empty error instead.
                            if (GlobalVars.Billing.CurrentCart.Items.Count > 0)
                            {
                                // no reload if current cart is not empty
                                GlobalVars.Billing.ThrowBillingError(Resources.Error_CartNotEmpty);
                                return;
                            }

                            // The info form is closed and the data marked unloaded and inactive
                            // before fetching. GetDataAsync is waited for, so DataLoaded turns
                            // true only after the data has been fetched.
                            GlobalVars.CloseInfoForm();
                            GlobalVars.DataLoaded = false;
                            GlobalVars.SetInactive();

                            GlobalVars.WebTransfer.GetDataAsync(false).GetAwaiter().GetResult();
                            GlobalVars.DataLoaded = true;
                            GlobalVars.Billing.SetDataReloaded();
                            break;
                        case GET_ALL_DATA:
                            if (GlobalVars.Billing.CurrentCart.Items.Count > 0)
                            {
                                // no reload if current cart is not empty
                                GlobalVars.Billing.ThrowBillingError(Resources.Error_CartNotEmpty);
                                return;
                            }

                            GlobalVars.CloseInfoForm();
                            GlobalVars.DataLoaded = false;
                            GlobalVars.SetInactive();

                            // Same steps as GET_DATA, except that true is passed to GetDataAsync,
                            // and this message-handling thread blocks until the fetch ends.
                            GlobalVars.WebTransfer.GetDataAsync(true).GetAwaiter().GetResult();
                            GlobalVars.DataLoaded = true;
                            GlobalVars.Billing.SetDataReloaded();
                            break;

                        case REFRESH_TABLES:
                            // The message's enqueued time, in local time, is passed on to the
                            // table refresh.
                            GlobalVars.Billing.Refresh(MessageTime);
                            break;
                    }
                }
                else if (Message.MessageType == entity.AlertMessage.TypeOfMessage.SignInvoice)
                {
                    // Message.Message holds the invoice as JSON. The invoice is signed locally,
                    // and a balloon with its number is shown for 50 seconds.
                    vallania.api.Invoice invoice = JsonConvert.DeserializeObject<vallania.api.Invoice>(Message.Message, jsonSerializerSettings);
                    invoice.Sign();

                    var notify = new NotifyIcon();
                    notify.Icon = System.Drawing.SystemIcons.Information;
                    notify.BalloonTipIcon = ToolTipIcon.Info;
                    notify.BalloonTipText = "Rechung: " + invoice.Number.ToString() + " wurde signiert";
                    notify.Visible = true;
                    notify.ShowBalloonTip(50000);
                }
                else if (Message.MessageType == entity.AlertMessage.TypeOfMessage.TableOrderItems)
                {
                    // Handled only on a mobile host with table ordering on; every other terminal
                    // ignores it.
                    if ((GlobalVars.Setting.IsMobileHost) && (GlobalVars.Setting.TableOrder))
                    {
                        vallania.api.TableOrder.OrderItemsRequest orderItemsRequest = JsonConvert.DeserializeObject<vallania.api.TableOrder.OrderItemsRequest>(Message.Message, jsonSerializerSettings);
                        // The raw JSON is stored in the local database under the order's OrderGuid
                        // before MobilePush runs.
                        GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.AddTableOrder(orderItemsRequest.OrderGuid, Message.Message), DataBase.DatabaseType.LocaleDatabase);

                        GlobalVars.Billing.MobilePush();
                    }
                }
                else if (Message.MessageType == entity.AlertMessage.TypeOfMessage.TableOrderMessage)
                {
                    if ((GlobalVars.Setting.IsMobileHost) && (GlobalVars.Setting.TableOrder))
                    {
                        vallania.api.TableOrder.TableOrderMessage tableOrderMessage = JsonConvert.DeserializeObject<vallania.api.TableOrder.TableOrderMessage>(Message.Message, jsonSerializerSettings);

                        // Sets the shared billing table id to the message's table before printing.
                        GlobalVars.Billing.TableId = tableOrderMessage.TableId;

                        Log.LogInfo("Message Start", "Mobile.ExecuteTableCommand.Message");
                        if (m_printmessage == null)
                        {
                            m_printmessage = new Printing();
                        }
                        // The shared Printing instance is cleared before each message. Printing
                        // runs on a task that is not awaited and puts the subject and the message
                        // on two lines on the configured printer.
                        m_printmessage.ClearStringsToKnow();
                        Task.Run(() => m_printmessage.PrintMessageAsync(tableOrderMessage.Subject + "\r\n" + tableOrderMessage.Message, GlobalVars.Setting.PrinterName));
                    }
                }
                else
                {
                    // Any other type is an alert whose Message field is itself a JSON
                    // AlertMessage, and its inner text is shown as a 50-second balloon and in a
                    // message box. Types other than Information, Task, Warning and Error keep the
                    // default balloon icon.
                    NotifyIcon notifyIcon = new NotifyIcon();
                    notifyIcon.Icon = System.Drawing.SystemIcons.Information;
                    if ((Message.MessageType == entity.AlertMessage.TypeOfMessage.Information) || (Message.MessageType == entity.AlertMessage.TypeOfMessage.Task))
                    {
                        notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
                    }
                    else if (Message.MessageType == entity.AlertMessage.TypeOfMessage.Warning)
                    {
                        notifyIcon.BalloonTipIcon = ToolTipIcon.Warning;
                    }
                    else if (Message.MessageType == entity.AlertMessage.TypeOfMessage.Error)
                    {
                        notifyIcon.BalloonTipIcon = ToolTipIcon.Error;
                    }

                    entity.AlertMessage content = JsonConvert.DeserializeObject<entity.AlertMessage>(Message.Message, jsonSerializerSettings);
                    notifyIcon.BalloonTipText = content.Message;
                    notifyIcon.Visible = true;
                    notifyIcon.ShowBalloonTip(50000);
                    // The fourth argument is false only for Information messages.
                    Utils.ShowMessage(content.Message, "", MessageBoxButtons.OK, (Message.MessageType != entity.AlertMessage.TypeOfMessage.Information), 5);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "MessageBroker.MessageWorker");
            }
        }
    }
}
