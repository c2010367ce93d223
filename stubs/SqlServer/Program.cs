// Stands in for SQL Server (the till's local database): the server's entry point.
// Usage: dotnet SqlServer.dll [port (0 = a free one)] [data folder] [user] [password]
// User and password default to KASSA_SQL_USER / KASSA_SQL_PASSWORD, else sa / Kassa-Test1.
// Prints "LISTENING <port>" once it accepts connections.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            string dataDir = Path.GetFullPath(args.Length > 1 ? args[1] : "sqldata");
            string user = args.Length > 2 ? args[2] : Environment.GetEnvironmentVariable("KASSA_SQL_USER") ?? "sa";
            string password = args.Length > 3 ? args[3] : Environment.GetEnvironmentVariable("KASSA_SQL_PASSWORD") ?? "Kassa-Test1";
            Directory.CreateDirectory(dataDir);
            var server = new Server(dataDir, user, password);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("LISTENING " + ((IPEndPoint)listener.LocalEndpoint).Port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var thread = new Thread(() => new TdsConnection(server, client).Run()) { IsBackground = true };
                thread.Start();
            }
        }
    }

    /// <summary>What all connections share: the data folder and the one SQL login.</summary>
    public class Server
    {
        public readonly string DataDir, User, Password;
        private int m_spid = 50;
        public Server(string dataDir, string user, string password) { DataDir = dataDir; User = user; Password = password; }
        public int NextSpid() => Interlocked.Increment(ref m_spid);
        public static bool Trace = Environment.GetEnvironmentVariable("KASSA_SQL_TRACE") == "1";
        public static void Log(string text) { if (Trace) Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + text); }
    }
}
