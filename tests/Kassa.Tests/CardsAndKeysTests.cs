using System;
using System.IO;
using System.Threading;
using cardsandkeys;
using Xunit;

namespace Kassa.Tests
{
    /// <summary>
    /// 001 through ucCardsAndKeys, set up as 002 sets it up (type from the setting's name, then Running or ReadCard).
    /// Serial readers answer on pseudo-terminals; the drivers open "COM" + ComPort, a path relative to the
    /// current directory under Mono, where a symlink leads to the pseudo-terminal.
    /// </summary>
    public class CardsAndKeysTests
    {
        public CardsAndKeysTests()
        {
            CardsAndKeysSerialEvents.Install();
        }

        private static ucCardsAndKeys Control(string type, short comPort = 0)
        {
            var uc = new ucCardsAndKeys { ComPort = comPort, Setting = "9600,n,8,1", LogPath = "" };
            uc.type = uc.TypeFromString(type);
            return uc;
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
        }

        [Fact]
        public void Gmmc_ReadsCustomerCardNumberFromReader()
        {
            using (var pty = new PtyPair(Path.GetFullPath("COM71")))
            using (var uc = Control("gmmc", 71))
            {
                uc.ReverseSerial = true;
                uc.ConvertHexToDecimal = true;
                uc.Running = true;
                string changed = null;
                uc.IDNRChanged += (s, e) => changed = e.IDNR;

                pty.Device.Write("\u000204A1B2C3\u0003");
                WaitFor(() => { uc.ReadCard(); return uc.IDNR != ""; });

                Assert.Equal(Convert.ToUInt32("C3B2A104", 16).ToString(), uc.IDNR);
                Assert.Equal(uc.IDNR, changed);
            }
        }
    }
}
