using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using HarmonyLib;

namespace Kassa.Tests
{
    /// <summary>
    /// Test helper for 001's serial readers, which count on two things that .NET's SerialPort does and Mono 6.8's
    /// does not: raising DataReceived (the readers take their card numbers in that event), and ReadExisting
    /// answering "" at once when nothing waits (Mono waits for ReadTimeout and throws). Once installed, every
    /// SerialPort that is opened gets a thread that raises DataReceived while bytes wait to be read, and
    /// ReadExisting returns "" when nothing waits.
    /// </summary>
    internal static class CardsAndKeysSerialPort
    {
        private static readonly MethodInfo s_onDataReceived = AccessTools.Method(typeof(SerialPort), "OnDataReceived", new[] { typeof(SerialDataReceivedEventArgs) });
        private static readonly ConstructorInfo s_args = AccessTools.Constructor(typeof(SerialDataReceivedEventArgs), new[] { typeof(SerialData) });

        private static int s_installed;

        public static void Install()
        {
            if (Interlocked.Exchange(ref s_installed, 1) == 0)
                {
                var harmony = new Harmony("Kassa.Tests.CardsAndKeysSerialPort");
                harmony.Patch(AccessTools.Method(typeof(SerialPort), "Open"), postfix: new HarmonyMethod(typeof(CardsAndKeysSerialPort), nameof(StartEvents)));
                harmony.Patch(AccessTools.Method(typeof(SerialPort), "ReadExisting"), prefix: new HarmonyMethod(typeof(CardsAndKeysSerialPort), nameof(NothingWaiting)));
            }
        }

        private static bool NothingWaiting(SerialPort __instance, ref string __result)
        {
            if (!__instance.IsOpen || __instance.BytesToRead > 0)
                return true;
            __result = "";
            return false;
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
