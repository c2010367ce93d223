using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Kassa.Tests
{
    /// <summary>
    /// Test helper: starts the SQL Server stand-in (stubs/SqlServer, run with dotnet) on a free port of 127.0.0.1 with
    /// an empty data folder, for tests of the program's own database code (System.Data.SqlClient as Mono ships it).
    /// It builds the stand-in first when its build is missing. Dispose stops it and removes the folder.
    /// </summary>
    internal sealed class SqlServerFixture : IDisposable
    {
        public const string User = "sa", Password = "Kassa-Test1";
        private readonly Process m_process;

        public string DataDir { get; }
        public int Port { get; }

        public SqlServerFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Kassa.sln"))) root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            string project = Path.Combine(root, "stubs", "SqlServer");
            string dll = Path.Combine(project, "bin", "Debug", "SqlServer.dll");
            if (!File.Exists(dll))
                using (var build = Process.Start(new ProcessStartInfo("dotnet", "build \"" + project + "\" -c Debug") { UseShellExecute = false, RedirectStandardOutput = true }))
                {
                    build.StandardOutput.ReadToEnd();
                    build.WaitForExit();
                }

            DataDir = Path.Combine(Path.GetTempPath(), "kassa-sql-" + Guid.NewGuid().ToString("N"));
            m_process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" 0 \"" + DataDir + "\" " + User + " " + Password)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            Task<string> line = m_process.StandardOutput.ReadLineAsync();
            if (!line.Wait(TimeSpan.FromSeconds(60)) || line.Result == null || !line.Result.StartsWith("LISTENING "))
            {
                Dispose();
                throw new InvalidOperationException("SQL Server stand-in did not start: " + (line.IsCompleted ? line.Result : "no answer"));
            }
            Port = int.Parse(line.Result.Substring("LISTENING ".Length));
        }

        /// <summary>A connection string for the stand-in, as the till's user settings hold one.</summary>
        public string ConnectionString(string database)
        {
            return "Data Source=127.0.0.1," + Port + ";Initial Catalog=" + database + ";User ID=" + User + ";Password=" + Password + ";Application Name=SYNOVIA-Kassa;";
        }

        public void Dispose()
        {
            SqlConnection.ClearAllPools();
            try { if (!m_process.HasExited) m_process.Kill(); m_process.WaitForExit(5000); } catch (InvalidOperationException) { }
            m_process.Dispose();
            if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
        }
    }
}
