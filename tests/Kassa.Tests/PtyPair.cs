using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using HarmonyLib;

namespace Kassa.Tests
{
    /// <summary>
    /// Test helper: a serial cable made of two linked pseudo-terminals (socat). The code under test
    /// opens <see cref="PortPath"/>; the test plays the device on the other end through <see cref="Device"/>.
    /// </summary>
    internal sealed class PtyPair : IDisposable
    {
        private readonly Process m_socat;
        private readonly string m_devicePath;

        public string PortPath { get; }
        public SerialPort Device { get; }

        /// <summary>
        /// Mono 6.8's SerialPort.Open sets DTR/RTS through TIOCMGET, which a pseudo-terminal refuses with
        /// ENOTTY on Linux 5.13 and later (later Mono versions ignore that error): ignore it here too.
        /// </summary>
        static PtyPair()
        {
            var setSignal = AccessTools.Method(typeof(SerialPort).Assembly.GetType("System.IO.Ports.SerialPortStream"), "SetSignal");
            new Harmony("Kassa.Tests.PtyPair").Patch(setSignal, finalizer: new HarmonyMethod(typeof(PtyPair), nameof(IgnoreIOException)));
        }

        private static Exception IgnoreIOException(Exception __exception) => __exception is IOException ? null : __exception;

        /// <param name="portPath">where the code's end appears (a symlink); a temporary path if null</param>
        public PtyPair(string portPath = null)
        {
            string tmp = Path.Combine(Path.GetTempPath(), "pty-" + Guid.NewGuid().ToString("N"));
            PortPath = portPath ?? tmp + "-a";
            m_devicePath = tmp + "-b";
            m_socat = Process.Start(new ProcessStartInfo("socat",
                $"pty,raw,echo=0,link={PortPath} pty,raw,echo=0,link={m_devicePath}") { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(PortPath) && File.Exists(m_devicePath)); i++)
                Thread.Sleep(50);
            Device = new SerialPort(m_devicePath) { ReadTimeout = 3000 };
            try { Device.Open(); }
            catch { Dispose(); throw; }
        }

        /// <summary>Reads exactly <paramref name="count"/> bytes that the code wrote, as ASCII text.</summary>
        public string Read(int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count; )
                read += Device.Read(buffer, read, count - read);
            return Encoding.ASCII.GetString(buffer);
        }

        public void Dispose()
        {
            Device.Close();
            if (!m_socat.HasExited)
                m_socat.Kill();
            m_socat.WaitForExit();
            File.Delete(PortPath);
            File.Delete(m_devicePath);
        }
    }
}
