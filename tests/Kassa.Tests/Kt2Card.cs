using System;
using System.IO;

namespace Kassa.Tests
{
    /// <summary>A card in the KT2 reader stand-in (stubs/KT2_Interface): the file of its port ("IDNR CENTS") in a fresh
    /// folder that KT2_DIR names; Dispose takes the card out of the reader.</summary>
    public sealed class Kt2Card : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "kt2." + Guid.NewGuid().ToString("N"));

        /// <summary>The port's file, which the reader reads and writes the card's balance in.</summary>
        public readonly string File;

        public Kt2Card(string port, string content)
        {
            Directory.CreateDirectory(m_dir);
            Environment.SetEnvironmentVariable("KT2_DIR", m_dir);
            File = Path.Combine(m_dir, port);
            System.IO.File.WriteAllText(File, content + "\n");
        }

        public void Dispose() => Directory.Delete(m_dir, true);
    }
}
