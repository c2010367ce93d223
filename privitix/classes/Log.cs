/*
 * Central logging: errors and info lines go to a log4net logger, errors are also sent as web
 * events and shown as notifications, point-of-sale events and vouchers are appended to daily text
 * files, and timed events go to Application Insights when enabled. All counters and lists are
 * static, so every caller shares them, while ErrorCount and LastErrorMessage expose them through
 * an instance. Setup must run first so log4net has its configuration, and the telemetry client is
 * created by the first tracking call that finds it missing. TrackEventStart records a start tick
 * per event name that TrackEventEnd removes to work out a duration.
 */
using log4net;
using Microsoft.ApplicationInsights;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace privitix.classes
{
    public class Log
    {
        private static readonly ILog logger = LogManager.GetLogger("log");
        private static string m_lasterror = "";
        private static int m_errorcount = 0;
        private static int m_stepcount = 0;
        private static int m_trackcount = 0;
        private static TelemetryClient telemetryClient = null;
        /// <summary>
        /// Start time in UTC ticks per event name, set by TrackEventStart and removed by
        /// TrackEventEnd. A name must be ended before it is started again, because SortedList.Add
        /// throws on a duplicate key.
        /// </summary>
        private static SortedList<string, Double> trackStartList = new SortedList<string, double>();
        /// <summary>
        /// The leading and trailing backslashes are needed because this sits between the SYNOVIA
        /// folder and the file name.
        /// </summary>
        private static string LOG_FOLDER = "\\KASSA\\logs\\";
        /// <summary>
        /// The yyyyMMdd part is replaced by the local date when the file name is built, so each day
        /// gets its own file.
        /// </summary>
        private static string FILE_NAME = "Events_yyyyMMdd";
        private static string VOUCHER_FILE_NAME = "Voucher_yyyyMMdd.log";
        private const int ERRORCATEGORY = 99;

        public enum EventType { PrintTableInfo = 1, MobileTableInfo = 2, OpenDrawer = 3, PrintTable = 4 };

        /// <summary>
        /// XmlConfigurator.Configure reads the log4net settings from the application configuration
        /// file, so it has to run before logging for the configured appenders to be in place.
        /// </summary>
        public static void Setup()
        {
            log4net.Config.XmlConfigurator.Configure();
        }

        public ILog Logger
        {
            get
            {
                return logger;
            }
        }

        public static void LogError(Exception exception, string Who, bool DoWebTransfer = true)
        {
            m_errorcount = m_errorcount + 1;
            m_lasterror = exception.Message;
            logger.Error(Who, exception);

            try
            {
                // The send runs on a worker thread that is not awaited. Its title is the POS
                // number, the caller and the version: for POSNR 3 and Who Locking.LockPermitted it
                // starts "3: Locking.LockPermitted (". The category is 99. Failures while starting
                // the send or showing the notification are swallowed.
                if (!GlobalVars.IsClosing & DoWebTransfer)
                {
                    Task.Run(() => GlobalVars.WebTransfer.SendEvent(GlobalVars.Setting.POSNR.ToString() + ": " + Who + " (" + GlobalVars.CURRENT_VERSION + ")", exception.Message, ERRORCATEGORY, DateTime.Now));
                }

                GlobalVars.NotifyMessage(exception.Message, ERRORCATEGORY, GlobalVars.NOTIFY_TIMEOUT);
            }
            catch
            {
            }
        }

        public static void LogError(string exceptionMessage, string Who, bool DoWebTransfer = true)
        {
            m_errorcount = m_errorcount + 1;
            m_lasterror = exceptionMessage;
            // Message and caller are joined with ~ into one log line.
            logger.Error(exceptionMessage + "~" + Who);

            try
            {
                // Unlike the exception overload, this one sends even while the application is
                // closing.
                if (DoWebTransfer)
                {
                    Task.Run(() => GlobalVars.WebTransfer.SendEvent(GlobalVars.Setting.POSNR.ToString() + ": " + Who + " (" + GlobalVars.CURRENT_VERSION + ")", exceptionMessage, ERRORCATEGORY, DateTime.Now));
                }

                GlobalVars.NotifyMessage(exceptionMessage, ERRORCATEGORY, GlobalVars.NOTIFY_TIMEOUT);
            }
            catch
            {
            }
        }

        public static void LogInfo(string infoMessage, string who)
        {
            // The step count rises on every call, even when nothing is written because info
            // logging is off or the application is closing.
            m_stepcount = m_stepcount + 1;
            if (!GlobalVars.IsClosing && GlobalVars.Setting.LogInfo)
            {
                logger.Info(infoMessage + "~" + who);
            }
        }

        public static void LogEvent(EventType EventType, string EventMessage, string UserName)
        {
            // The whole write runs on a task that is not awaited and has no catch, so I/O errors
            // never reach the caller, and two calls may write in either order.
            Task.Run(() =>
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA" + LOG_FOLDER;
                // The file name is Events_ followed by the local date as yyyyMMdd, with no
                // extension, in %AppData%\SYNOVIA\KASSA\logs\.
                string filename = folder + FILE_NAME.Replace("yyyyMMdd", DateTime.Now.ToString("yyyyMMdd"));
                // Each line is separated by semicolons: the timestamp as yyyy-MM-dd HH:mm:ss, the
                // user name, the event type name such as OpenDrawer, then the message.
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ";" + UserName + ";" + EventType.ToString() + ";" + EventMessage;

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                if (!File.Exists(filename))
                {
                    using (StreamWriter sw = File.CreateText(filename))
                    {
                        sw.WriteLine(line);
                    }
                }
                else
                {
                    using (StreamWriter sw = File.AppendText(filename))
                    {
                        sw.WriteLine(line);
                    }
                }
            });
        }

        public static async Task LogVoucher(string VoucherCode, Int64 InvoiceNr, decimal Amount)
        {
            await Task.Run(() =>
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA" + LOG_FOLDER;
                string filename = folder + VOUCHER_FILE_NAME.Replace("yyyyMMdd", DateTime.Now.ToString("yyyyMMdd"));
                // InvoiceNr is written as plain digits and Amount with two decimals in the current
                // culture, so 12.5 becomes 12.50 or 12,50.
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ";" + VoucherCode + ";" + InvoiceNr.ToString("0") + ";" + Amount.ToString("0.00");
                try
                {

                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }

                    if (!File.Exists(filename))
                    {
                        using (StreamWriter sw = File.CreateText(filename))
                        {
                            sw.WriteLine(line);
                        }
                    }
                    else
                    {
                        // FileShare.ReadWrite lets other readers and writers open the file while
                        // this append holds it.
                        using (FileStream fs = new FileStream(filename, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                        using (StreamWriter sw = new StreamWriter(fs))
                        {
                            sw.WriteLine(line);
                        }
                    }
                }
                catch (Exception ex) { }
            });
        }

        public static void TrackEventStart(string EventName)
        {
            try
            {
                if (GlobalVars.Setting.ApplicationInsight)
                {
                    // The outer try covers only the scheduling of the task, and exceptions thrown
                    // inside the task are not caught by it.
                    Task.Run(() =>
                    {
                        m_trackcount = m_trackcount + 1;

                        trackStartList.Add(EventName, DateTime.UtcNow.Ticks);

                        if (telemetryClient == null)
                        {
                            SetupApplicationInsight();
                        }

                        telemetryClient.TrackEvent(EventName);
                        // m_trackcount is shared by starts and ends, so the client is flushed on
                        // every thousandth tracking call of either kind.
                        if (m_trackcount % 1000 == 0)
                        {
                            telemetryClient.Flush();
                        }
                    });
                }
            }
            catch
            {
            }
        }

        public static void TrackEventEnd(string EventName, Dictionary<string, string> Properties)
        {
            try
            {
                if (GlobalVars.Setting.ApplicationInsight)
                {
                    Task.Run(() =>
                    {
                        if (telemetryClient == null)
                        {
                            SetupApplicationInsight();
                        }

                        m_trackcount = m_trackcount + 1;

                        // When no start was recorded for the name, the indexer throws
                        // KeyNotFoundException inside the task, and no event is sent.
                        Double? duration = trackStartList[EventName];
                        trackStartList.Remove(EventName);
                        if (duration == 0)
                        {
                            duration = 0;
                        }
                        else
                        {
                            // A tick is 100 ns, so dividing by 10000 gives milliseconds. A start
                            // 2.5 s earlier gives 25,000,000 ticks and a duration of 2500.
                            duration = (DateTime.UtcNow.Ticks - duration) / 10000;
                            ;
                        }

                        telemetryClient.TrackEvent(EventName, Properties, new Dictionary<string, Double> { { "duration", duration.Value } });
                        if (m_trackcount % 1000 == 0)
                        {
                            telemetryClient.Flush();
                        }
                    });
                }
            }
            catch
            {

            }
        }

        public static void TrackEventEnd(string EventName)
        {
            // When the caller has no properties, a single placeholder pair is sent.
            TrackEventEnd(EventName, new Dictionary<string, string>() { { "-", "-" } });
        }

        public static void Flush()
        {
            if (GlobalVars.Setting.ApplicationInsight && telemetryClient != null)
            {
                telemetryClient.Flush();
                // Blocks the calling thread for one second after the flush.
                Thread.Sleep(1000);
            }
        }

        public int ErrorCount
        {
            get
            {
                return m_errorcount;
            }
        }

        public string LastErrorMessage
        {
            get
            {
                return m_lasterror;
            }
        }

        /// <summary>
        /// Each new client gets a fresh session id, and the user id is the hardware id from
        /// settings. Failures are swallowed, and telemetryClient stays as far as setup got, which
        /// can still be null.
        /// </summary>
        private static void SetupApplicationInsight()
        {
            try
            {
                telemetryClient = new TelemetryClient();
                telemetryClient.InstrumentationKey = GlobalVars.Setting.ApplicationInsightInstrumentationKey;
                telemetryClient.Context.User.Id = GlobalVars.Setting.HardWareID;
                telemetryClient.Context.Session.Id = Guid.NewGuid().ToString();
                telemetryClient.Context.Device.OperatingSystem = Environment.OSVersion.ToString();
            }
            catch
            {
            }
        }
    }
}
