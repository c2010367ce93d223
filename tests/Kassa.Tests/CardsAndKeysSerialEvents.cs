using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using HarmonyLib;

namespace Kassa.Tests
{
    /// <summary>
    /// Test helper for 001's serial readers: Mono 6.8's SerialPort never raises DataReceived (later Mono versions
    /// and .NET do), and the readers take their card numbers in that event. Once installed, every SerialPort that
    /// is opened gets a thread that raises DataReceived while bytes wait to be read, as .NET does.
    /// </summary>
    internal static class CardsAndKeysSerialEvents
    {
        private static readonly MethodInfo s_onDataReceived = AccessTools.Method(typeof(SerialPort), "OnDataReceived", new[] { typeof(SerialDataReceivedEventArgs) });
        private static readonly ConstructorInfo s_args = AccessTools.Constructor(typeof(SerialDataReceivedEventArgs), new[] { typeof(SerialData) });

        private static int s_installed;

        public static void Install()
        {
            if (Interlocked.Exchange(ref s_installed, 1) == 0)
                new Harmony("Kassa.Tests.CardsAndKeysSerialEvents").Patch(AccessTools.Method(typeof(SerialPort), "Open"),
                postfix: new HarmonyMethod(typeof(CardsAndKeysSerialEvents), nameof(StartEvents)));
        }

        private static void StartEvents(SerialPort __instance)
        {
            var port = __instance;
            new Thread(() =>
            {
                try
                {
                    while (port.IsOpen)
                    {
                        if (port.BytesToRead > 0)
                            s_onDataReceived.Invoke(port, new[] { s_args.Invoke(new object[] { SerialData.Chars }) });
                        Thread.Sleep(20);
                    }
                }
                catch (Exception)
                {
                    // the port was closed while it was looked at
                }
            }) { IsBackground = true }.Start();
        }
    }
}
