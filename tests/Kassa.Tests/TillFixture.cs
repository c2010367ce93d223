using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using privitix.classes;
using Xunit;

namespace Kassa.Tests
{
    /// <summary>
    /// The till's servers for the tests of 002 (GlobalVars holds its settings and connections for the whole run, so they
    /// share one): the SQL Server stand-in and the central web service's stand-in (stubs/DataExchange, its restaurant.txt)
    /// on free ports with fresh data folders, and the till's user.config, where UserSettings reads it, pointing at both;
    /// the other servers the restaurant's settings point at (hotel system, fiskaltrust cashbox, FinanzOnline, printers).
    /// </summary>
    public sealed class TillFixture : IDisposable
    {
        private readonly SqlServerFixture m_sql = new SqlServerFixture();
        private readonly Process m_web;
        private readonly Process m_hotel;
        private readonly Process m_cashbox, m_fon;
        private DatabaseSetup m_setup;
        private Page m_page;

        /// <summary>The till's number as Program.Main reads it after the settings import of the first start.</summary>
        public int PosNrAtStart { get; private set; }

        /// <summary>The data folder of the fiskaltrust cashbox's stand-in (its key, certificate.pem and queues).</summary>
        public string CashboxDir => Path.Combine(m_sql.DataDir, "fiskaltrust");

        /// <summary>The SQL Server stand-in's connection string of the till's database.</summary>
        public string ConnectionString => m_sql.ConnectionString("WBVKASSA");

        public TillFixture()
        {
            // the printers: a cupsd of this run with the queues of restaurant.txt (stubs/Cups), before Mono's printing
            // first asks CUPS for them
            string cups = Cups("start", "\"" + Path.Combine(SqlServerFixture.Root, "stubs", "DataExchange", "restaurant.txt") + "\"");
            if (!cups.StartsWith("CUPS_SERVER="))
            {
                m_sql.Dispose();
                throw new InvalidOperationException("cupsd did not start: " + cups);
            }
            Environment.SetEnvironmentVariable("CUPS_SERVER", cups.Trim().Substring("CUPS_SERVER=".Length));
            string url = "http://127.0.0.1:" + FreePort() + "/dataexchange/dataexchange.asmx", line;
            // the hotel system (stubs/Cloudbed), its address handed to the till as the restaurant's setting
            string hotelUrl = "http://127.0.0.1:" + FreePort() + "/api/v1.1/";
            m_hotel = SqlServerFixture.StartStandIn("Cloudbed", hotelUrl + " \"" + Path.Combine(SqlServerFixture.Root, "stubs", "Cloudbed", "hotel.txt") + "\" \"" + Path.Combine(m_sql.DataDir, "hotel") + "\"", out line);
            // the fiskaltrust cashbox (stubs/FiskaltrustCashbox) and FinanzOnline (stubs/FinanzOnline, which knows the
            // cashbox's certificate), their addresses handed to the till as the restaurant's settings
            string cashboxUrl = "http://127.0.0.1:" + FreePort() + "/fiskaltrust/", fonUrl = "http://127.0.0.1:" + FreePort() + "/fonws/ws/";
            m_cashbox = SqlServerFixture.StartStandIn("FiskaltrustCashbox", cashboxUrl + " \"" + Path.Combine(SqlServerFixture.Root, "stubs", "FiskaltrustCashbox", "cashbox.txt") + "\" \"" + CashboxDir + "\"", out line);
            m_fon = SqlServerFixture.StartStandIn("FinanzOnline", fonUrl + " \"" + Path.Combine(SqlServerFixture.Root, "stubs", "FinanzOnline", "finanzonline.txt") + "\" \"" + Path.Combine(m_sql.DataDir, "finanzonline") + "\" \"" + Path.Combine(CashboxDir, "certificate.pem") + "\"", out line);
            // the REST API at ApiUrl: one more listener of the same stand-in, on a free port too
            m_web = SqlServerFixture.StartStandIn("DataExchange", url + " \"" + Path.Combine(SqlServerFixture.Root, "stubs", "DataExchange", "restaurant.txt") + "\" \"" + Path.Combine(m_sql.DataDir, "received") + "\""
                + " ApiUrl=http://127.0.0.1:" + FreePort() + " CTRL:CloudBedApiUrl=" + hotelUrl
                + " FT_CashboxUrl=" + cashboxUrl + " CTRL:FON-SessionUrl=" + fonUrl + "sessionService CTRL:FON-RkdbUrl=" + fonUrl + "rkdb", out line);
            if (line == null)
            {
                Dispose();
                throw new InvalidOperationException("dataexchange stand-in did not start");
            }

            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(m_sql.DataDir, "config"));
            Directory.CreateDirectory(UserSettings.PriviTixAppPath);
            var ds = new DataSet("PriviTixSettings");
            var t = ds.Tables.Add("Settings"); t.Columns.Add("Name"); t.Columns.Add("Value");
            t.Rows.Add("Connection", m_sql.ConnectionString("WBVKASSA"));
            t.Rows.Add("WebServiceUrl", url);
            ds.WriteXml(UserSettings.PriviTixAppPath + "\\user.config");
            // the empty catalog, as on a till whose SQL Server was set up beforehand
            using (var c = new SqlConnection(m_sql.ConnectionString("master")))
            {
                c.Open();
                new SqlCommand("CREATE DATABASE WBVKASSA", c).ExecuteNonQuery();
            }
        }

        private static int FreePort()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        /// <summary>The folder of the printers' PDF files, one folder a queue (prints/KÜCHE/...).</summary>
        public string PrintsDir => Path.Combine(m_sql.DataDir, "prints");

        private string Cups(string command, string arguments = "")
        {
            var info = new ProcessStartInfo("bash", "\"" + Path.Combine(SqlServerFixture.Root, "stubs", "Cups", "cups-queues") + "\" " + command + " \"" + m_sql.DataDir + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>The first start up to the activation check, once: Program.Main's local database from the central
        /// definition and settings import of a till without RestaurantId, then GetNewSettings' print settings and fresh
        /// settings.</summary>
        public DatabaseSetup Start()
        {
            lock (this)
            {
                if (m_setup == null)
                    m_setup = Page.Run(() =>
                    {
                        var setup = new DatabaseSetup(); // on the UI thread, as Program.Main
                        if (GlobalVars.Setting.RestaurantId == 0)
                            GlobalVars.DataBase.ImportSettings();
                        PosNrAtStart = GlobalVars.Setting.POSNR; // the window title and the lock file read it next
                        GlobalVars.WebTransfer.GetPrintSettings(0);
                        GlobalVars.ResetSettings();
                        return System.Threading.Tasks.Task.FromResult(setup);
                    });
                return m_setup;
            }
        }

        /// <summary>What the till sent to the central service: the dataexchange stand-in's folder of received calls.</summary>
        public string Received => Path.Combine(m_sql.DataDir, "received");

        /// <summary>The restaurant's data transferred and loaded (InitApplicationAsync's LoadWebDataAsync, LoadWebStockDataAsync,
        /// LoadDataAsync),
        /// its users as the till's next start reads them (GlobalVars read them once, before the first transfer), and the
        /// page opened on it, once (frmWebTouch's one page for the whole run).</summary>
        public Page LoadData()
        {
            Start();
            lock (this)
            {
                if (m_page == null)
                {
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        await GlobalVars.WebTransfer.GetDataAsync(true);
                        await GlobalVars.WebTransfer.GetStockDataAsync(true); // LoadWebStockDataAsync
                        await GlobalVars.WebTransfer.GetSaleDataAsync(true);
                        await GlobalVars.DataBase.LoadDataSetAsync();
                        // as the start then signs what is unsigned (in the background), which connects the cashbox that
                        // GlobalVars' Billing could not reach before the settings were there
                        GlobalVars.Billing.SignAllInvoicesNotSigned();
                    }).Wait();
                    if (GlobalVars.UserDataList.UserDataList.Count == 0)
                        GlobalVars.UserDataList.UserDataList.AddRange(new UserList().UserDataList);
                    m_page = new Page();
                }
                lock (m_page.Js) m_page.Js.Clear();
                return m_page;
            }
        }

        /// <summary><see cref="LoadData"/>, Anna logged in on the page and an empty bill without table, as the page
        /// starts a sale.</summary>
        public Page LoadDataAndLogIn()
        {
            var page = LoadData();
            if (!page.Call(w => w.LoginUser("Anna", "1111")))
                throw new InvalidOperationException("Anna could not log in");
            page.Call(w => w.BillingButtonClicked(GlobalVars.ButtonActions.Abbruch));
            lock (page.Js) page.Js.Clear();
            return page;
        }

        /// <summary>A setting as the till's settings hold it, until the test ends (its Dispose reads them afresh).</summary>
        public static void Set(string field, object value) =>
            typeof(Settings).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(GlobalVars.Setting, value);

        public void Dispose()
        {
            m_page?.Dispose();
            try { if (!m_web.HasExited) m_web.Kill(); m_web.WaitForExit(5000); } catch (InvalidOperationException) { }
            m_web.Dispose();
            try { if (!m_hotel.HasExited) m_hotel.Kill(); m_hotel.WaitForExit(5000); } catch (InvalidOperationException) { }
            m_hotel.Dispose();
            foreach (Process standIn in new[] { m_cashbox, m_fon })
            {
                try { if (!standIn.HasExited) standIn.Kill(); standIn.WaitForExit(5000); } catch (InvalidOperationException) { }
                standIn.Dispose();
            }
            Cups("stop");
            m_sql.Dispose();
        }
    }

    /// <summary>What Log.LogError hands log4net (its logger "log") while it is open.</summary>
    public sealed class LoggedErrors : log4net.Appender.AppenderSkeleton, IDisposable
    {
        public readonly System.Collections.Generic.List<string> Texts = new System.Collections.Generic.List<string>();
        private readonly log4net.Repository.Hierarchy.Logger m_logger = (log4net.Repository.Hierarchy.Logger)log4net.LogManager.GetLogger("log").Logger;

        public LoggedErrors()
        {
            Threshold = log4net.Core.Level.Error;
            m_logger.Repository.Configured = true; // Log.Setup's configuration is the program's config file
            m_logger.AddAppender(this);
        }

        protected override void Append(log4net.Core.LoggingEvent e)
        {
            lock (Texts) Texts.Add(e.RenderedMessage + " " + e.ExceptionObject);
        }

        public void Dispose() => m_logger.RemoveAppender(this);
    }

    [CollectionDefinition("Till")]
    public class TillCollection : ICollectionFixture<TillFixture> { }
}
