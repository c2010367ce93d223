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
            DataDir = Path.Combine(Path.GetTempPath(), "kassa-sql-" + Guid.NewGuid().ToString("N"));
            string line;
            m_process = StartStandIn("SqlServer", "0 \"" + DataDir + "\" " + User + " " + Password, out line);
            if (line == null || !line.StartsWith("LISTENING "))
            {
                Dispose();
                throw new InvalidOperationException("SQL Server stand-in did not start: " + (line ?? "no answer"));
            }
            Port = int.Parse(line.Substring("LISTENING ".Length));
        }

        /// <summary>The folder of Kassa.sln.</summary>
        internal static string Root
        {
            get
            {
                string root = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(root, "Kassa.sln"))) root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
                return root;
            }
        }

        /// <summary>Starts the stand-in stubs/NAME (built first when its build is missing) with dotnet and
        /// gives its first line of output (null when none came within a minute).</summary>
        internal static Process StartStandIn(string name, string arguments, out string firstLine)
        {
            string project = Path.Combine(Root, "stubs", name);
            string dll = Path.Combine(project, "bin", "Debug", name + ".dll");
            if (!File.Exists(dll))
                using (var build = Process.Start(new ProcessStartInfo("dotnet", "build \"" + project + "\" -c Debug") { UseShellExecute = false, RedirectStandardOutput = true }))
                {
                    build.StandardOutput.ReadToEnd();
                    build.WaitForExit();
                }

            Process process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            Task<string> line = process.StandardOutput.ReadLineAsync();
            firstLine = line.Wait(TimeSpan.FromSeconds(60)) ? line.Result : null;
            process.StandardOutput.ReadToEndAsync(); // keeps its output from filling the pipe
            return process;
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
