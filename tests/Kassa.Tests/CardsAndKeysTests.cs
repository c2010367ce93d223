/*
 * Drives ucCardsAndKeys through each supported card type and checks what it reports: card numbers,
 * balances, receipts, transaction ids and end-of-day texts. Each test builds the control with
 * Control, sets the type-specific properties, switches it on with Running where the type needs it,
 * and then calls ReadCard, decrease, increase, writevalue, DayClose or similar. The other side of
 * each exchange is played in-process: serial readers by a pseudo-terminal plus a thread that
 * answers its commands, HTTP services by CardsAndKeysHttp, native libraries by files or static
 * fields set before the call. Several of those fields are static and shared between tests, so
 * every test that turns one on resets it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using cardsandkeys;
using completeConnect.Common;
using Xunit;

namespace Kassa.Tests
{
    /// <summary>
    /// 001 through ucCardsAndKeys, set up as 002 sets it up (type from the setting's name, then Running or ReadCard).
    /// Serial readers answer on pseudo-terminals; the drivers open "COM" + ComPort, a path relative to the
    /// current directory under Mono, where a symlink leads to the pseudo-terminal. Vendor libraries are the
    /// stand-ins in stubs/, whose card or approval a test sets; the card terminal connector is played by
    /// CardsAndKeysConnector and the Ventopay service by a local HTTP endpoint.
    /// </summary>
    public class CardsAndKeysTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so this runs before each one; Install only
        /// patches SerialPort on its first call.
        /// </summary>
        public CardsAndKeysTests()
        {
            CardsAndKeysSerialPort.Install();
        }

        private static ucCardsAndKeys Control(string type, short comPort = 1)
        {
            // Every field a driver might read gets a value here, so a test sets only what its type
            // needs. InvoiceNr 4711 comes back in receipts ("Ref 4711") and as the TIM transaction
            // id.
            var uc = new ucCardsAndKeys { ComPort = comPort, Setting = "9600,n,8,1", LogPath = Path.Combine(Path.GetTempPath(), "cardsandkeys-log"), TerminalIP = "127.0.0.1", TerminalPort = 40001, InvoiceNr = 4711 };
            // The type is set last and goes through TypeFromString, so an unknown name gives
            // CardType.unknown rather than an exception.
            uc.type = uc.TypeFromString(type);
            return uc;
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Gives up after 100 rounds of 50 ms, about five seconds, without throwing; the
            // assertion that follows is what reports a timeout.
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
        }

        #region Customer card number

        [Fact]
        public void Gmmc_ReadsCustomerCardNumberFromReader()
        {
            // The control opens "COM71" relative to the current directory, so the pseudo-terminal
            // link is created under that name; ComPort 71 below has to match it.
            using (var pty = new PtyPair(Path.GetFullPath("COM71")))
            using (var uc = Control("gmmc", 71))
            {
                // With both flags set, the hex number in the frame is expected with its byte order
                // reversed and then written in decimal, as the assertion below computes.
                uc.ReverseSerial = true;
                uc.ConvertHexToDecimal = true;
                uc.Running = true;
                string changed = null;
                uc.IDNRChanged += (s, e) => changed = e.IDNR;

                // The card number is framed by STX and ETX, as a reader would send it.
                pty.Device.Write("\u000204A1B2C3\u0003");
                // ReadCard is called on every poll because the bytes arrive on the serial event
                // thread and may not be there at the first call.
                WaitFor(() => { uc.ReadCard(); return uc.IDNR != ""; });

                Assert.Equal(Convert.ToUInt32("C3B2A104", 16).ToString(), uc.IDNR);
                // The IDNRChanged event must deliver the same number that the property holds.
                Assert.Equal(uc.IDNR, changed);
            }
        }

        [Theory]
        [InlineData("addimat", "ABCDEF123456\r\n")]
        [InlineData("addimatcom", "\u0002MABCDEF12345600000\r\n")] // 21-byte frame, the number in bytes 2..13
        public void Addimat_ReadsCustomerCardNumberFromReader(string type, string frame)
        {
            using (var pty = new PtyPair(Path.GetFullPath("COM74")))
            using (var uc = Control(type, 74))
            {
                uc.Running = true;
                // A first ReadCard before any bytes are written leaves IDNR empty, so the wait
                // below only ends on the number from the frame.
                uc.ReadCard();

                pty.Device.Write(frame);
                WaitFor(() => { uc.ReadCard(); return uc.IDNR != ""; });

                Assert.Equal("ABCDEF123456", uc.IDNR);
            }
        }

        [Theory]
        [InlineData("interflex", "IFREADER_DIR")]
        [InlineData("braincon", "LEGICDLL_DIR")]
        [InlineData("gantner", "FUNCOM_DIR")]
        public void NativeReader_ReadsCustomerCardNumber(string type, string folderVariable)
        {
            // A fresh directory per run, so a file left by another test or type cannot be read as
            // a card.
            string dir = Path.Combine(Path.GetTempPath(), type + "." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The native reader of each type looks in the folder named by this variable; the
            // variable stays set after the test.
            Environment.SetEnvironmentVariable(folderVariable, dir);
            // The file is named after the port, matching ComPort 5 given to Control.
            File.WriteAllText(Path.Combine(dir, "COM5"), "1234567\n");
            using (var uc = Control(type, 5))
            {
                uc.Header = "26§§33§§0§§1§§121§§129§§-1§§";
                uc.ReadCard();
                Assert.Equal("1234567", uc.IDNR);

                File.Delete(Path.Combine(dir, "COM5"));
                uc.ReadCard();
                // With the file gone no card is present, and the control may report that either as
                // an empty number or as "0".
                Assert.True(uc.IDNR == "" || uc.IDNR == "0");
            }
            Directory.Delete(dir, true);
        }

        [Theory]
        [InlineData("mifare", "s", "04A1B2C3\r\n", "77705923")]
        [InlineData("mifaresection", "s|l02FF\r|r08", "|L\r\n|0012345678901234567890123456789A\r\n", "00123")]
        public void Mifare_ReadsCustomerCardNumberFromReader(string type, string commands, string answers, string idnr)
        {
            using (var pty = new PtyPair(Path.GetFullPath("COM76")))
            using (var uc = Control(type, 76))
            {
                var received = new List<string>();
                // Pairs each command with the answer at the same position: for "mifaresection",
                // "s" gets "", "l02FF\r" gets "L\r\n" and "r08" gets the long line. A command not
                // in the table gets an empty write.
                var reply = commands.Split('|').Zip(answers.Split('|'), (c, a) => new { c, a }).ToDictionary(x => x.c, x => x.a);
                bool run = true;
                var reader = new Thread(() =>
                {
                    while (run)
                    {
                        Thread.Sleep(20);
                        // ReadExisting returns "" at once when nothing waits, thanks to the patch
                        // installed in the constructor, so this loop polls every 20 ms.
                        string command = pty.Device.ReadExisting();
                        if (command == "")
                            continue;
                        // The list is filled on this thread and read by the test only after
                        // ReadCard has returned.
                        received.Add(command);
                        pty.Device.Write(reply.ContainsKey(command) ? reply[command] : "");
                    }
                });
                reader.Start();
                try
                {
                    // Section "02" and PassWord "FF" are the values that appear in the expected
                    // "l02FF\r" command of the section variant.
                    uc.Section = "02";
                    uc.PassWord = "FF";
                    uc.WaitMS = 300;

                    uc.ReadCard();

                    Assert.Equal(idnr, uc.IDNR);
                    // The last command sent must be the one that fetches the number: "s" for plain
                    // mifare, "r08" for the section variant.
                    Assert.Equal(commands.Split('|')[type == "mifare" ? 0 : 2], received.Last());
                }
                finally
                {
                    // The reader thread is not a background thread, so it must be stopped and
                    // joined or the test run would not end.
                    run = false;
                    reader.Join();
                }
            }
        }

        [Theory]
        [InlineData(true, "77705923")]   // 04 A1 B2 C3, first byte highest
        [InlineData(false, "3283263748")] // first byte lowest
        public void Omnikey_ReadsCardUidThroughPcsc(bool reverseSerial, string idnr)
        {
            string dir = Path.Combine(Path.GetTempPath(), "pcsc." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The card UID is taken from a file named after the reader, which is the name given in
            // Setting below.
            Environment.SetEnvironmentVariable("PCSC_DIR", dir);
            File.WriteAllText(Path.Combine(dir, "OMNIKEY CardMan 5x21 0"), "04A1B2C3\n");
            using (var uc = Control("omnikey"))
            {
                uc.Setting = "OMNIKEY CardMan 5x21 0";
                uc.ReverseSerial = reverseSerial;

                uc.ReadCard();

                Assert.Equal(idnr, uc.IDNR);
            }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void File_ReadsCardNumberFromFreshFile()
        {
            // GetTempFileName creates an empty file; it is overwritten with the card data at once.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "XX12345678YY\r\n");
            using (var uc = Control("file"))
            {
                uc.Setting = path;
                // The number starts after the two leading characters and is 8 long, so
                // "XX12345678YY" yields "12345678".
                uc.StartString = 2;
                uc.LengthString = 8;

                uc.ReadCard();

                Assert.Equal("12345678", uc.IDNR);
            }
            File.Delete(path);
        }

        [Fact]
        public void MicrosensysLegic_ReadsSegmentAsCardNumber()
        {
            // The expected "A734" shows the first two bytes taken as characters and the last two
            // as their numeric values, in line with the t and n positions of Header.
            RFIDClassLegic.CardInField = new byte[] { (byte)'A', (byte)'7', 3, 4 };
            using (var uc = Control("microsensyslegic"))
            {
                uc.Header = "ttnn";
                uc.LengthString = 4;
                uc.Section = "01,0A";

                uc.ReadCard();

                Assert.Equal("A734", uc.IDNR);
            }
        }

        #endregion

        #region Stored-value cards

        [Fact]
        public void Kaufmann_ReadsAndChangesBalance()
        {
            // Value is in cents: 2000 is the 20.00 asserted after ReadCard.
            var card = new MR1Tools.Card { Uid = new byte[] { 1, 2, 3, 4 }, Value = 2000 };
            MR1Tools.StandIn.Card = card;
            using (var uc = Control("kaufmann"))
            {
                uc.ReadCard();
                // The four UID bytes 1, 2, 3, 4 read as one number with the first byte highest,
                // 0x01020304, give 16909060.
                Assert.Equal("16909060", uc.IDNR);
                Assert.Equal(20.00m, uc.Amount);

                uc.decrease(750);
                // 2000 less 750 cents leaves 1250, shown as 12.50; adding 250 gives the 1500
                // written back to the card.
                Assert.Equal(12.50m, uc.Amount);
                uc.increase(250);

                Assert.Equal(15.00m, uc.Amount);
                Assert.Equal(1500, card.Value);
            }
        }

        [Fact]
        public void UnitedAccess_ReadsAndChangesBalanceAtReader()
        {
            using (var pty = new PtyPair(Path.GetFullPath("COM75")))
            using (var uc = Control("unitedaccess", 75))
            {
                var commands = new List<string>();
                bool run = true;
                var reader = new Thread(() =>
                {
                    // The balance lives only on this thread, so the control's amount can only be
                    // right if it reads it from the answers.
                    int balance = 1500;
                    while (run)
                    {
                        Thread.Sleep(30);
                        string command = pty.Device.ReadExisting();
                        if (command == "")
                            continue;
                        commands.Add(command);
                        // "r" asks for the card: the answer is the card number, a semicolon and
                        // the balance in cents.
                        if (command == "r")
                            pty.Device.Write("000123456789;" + balance);
                        else
                        {
                            // Any other command is a one-letter booking, "c" crediting and
                            // anything else debiting, with the amount after two characters; "d
                            // 120" takes 1500 to 1380.
                            balance += (command[0] == 'c' ? 1 : -1) * int.Parse(command.Substring(2));
                            pty.Device.Write("P");
                        }
                    }
                });
                reader.Start();
                try
                {
                    uc.LengthString = 6;
                    uc.Running = true;

                    uc.ReadCard();
                    // LengthString 6 keeps the last six digits of "000123456789".
                    Assert.Equal("456789", uc.IDNR);
                    Assert.Equal(15.00m, uc.Amount);
                    uc.decrease(120);

                    Assert.Equal(13.80m, uc.Amount);
                    // Two reads: one from ReadCard, and one more that the control sends before the
                    // debit.
                    Assert.Equal(new[] { "r", "r", "d 120" }, commands);
                }
                finally
                {
                    run = false;
                    reader.Join();
                }
            }
        }

        [Fact]
        public void Kt2_ReadsAndChangesBalanceThroughNativeLibrary()
        {
            // Kt2Card serves the card "4711 2500", card number then balance in cents, and its File
            // holds the card's current state.
            using (var card = new Kt2Card("COM3", "4711 2500"))
            using (var uc = Control("kt2", 3))
            {
                uc.ReadCard();
                Assert.Equal("4711", uc.IDNR);
                Assert.Equal(25.00m, uc.Amount);
                // 2500 less 700 plus 200 leaves 2000, the 20.00 asserted below.
                uc.decrease(700);
                uc.increase(200);
                Assert.Equal(20.00m, uc.Amount);
                Assert.Equal("4711 2000", File.ReadAllText(card.File).Trim());
                // writevalue sets the balance outright rather than changing it: 1000 cents
                // afterwards, whatever it was before.
                uc.writevalue(1000);

                Assert.Equal(10.00m, uc.Amount);
                Assert.Equal("4711 1000", File.ReadAllText(card.File).Trim());
            }
        }

        [Theory]
        [InlineData("evislegic")]
        [InlineData("evislegic5")]
        public void EvisLegic_ReadsAndChangesBalanceThroughNativeLibrary(string type)
        {
            string dir = Path.Combine(Path.GetTempPath(), "evis." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("EVIS_DIR", dir);
            // Card number 815 and balance 3000 cents, in the file named after ComPort 6.
            File.WriteAllText(Path.Combine(dir, "COM6"), "815 3000\n");
            using (var uc = Control(type, 6))
            {
                uc.Running = true;

                uc.ReadCard();
                Assert.Equal("815", uc.IDNR);
                Assert.Equal(30.00m, uc.Amount);
                // 3000 less 1250 plus 250 leaves 2000 cents.
                uc.decrease(1250);
                uc.increase(250);
                Assert.Equal(20.00m, uc.Amount);
                uc.writevalue(0);

                Assert.Equal(0m, uc.Amount);
                Assert.Equal("815 0", File.ReadAllText(Path.Combine(dir, "COM6")).Trim());
                // The control is closed explicitly before the directory is deleted below.
                uc.Close(true);
            }
            Directory.Delete(dir, true);
        }

        [Theory]
        [InlineData(0x04030201UL)]
        [InlineData(0x04A1B2C3D4E5F6UL)] // a 7-byte UID
        public void MProtocol_ReadsAndChangesBalance(ulong uid)
        {
            // Company is not touched by any booking; the last assertion checks that it survives
            // the writes.
            var tag = new MProtocol.Tag { Uid = uid, CardNumber = 815, Value = 2000, Company = 7 };
            MProtocol.StandIn.Card = tag;
            using (var uc = Control("mprotocol"))
            {
                uc.Section = "2";
                uc.PassWord = "1,2,3";
                uc.Running = true;

                uc.ReadCard();
                Assert.Equal("815", uc.IDNR);
                Assert.Equal(20.00m, uc.Amount);
                // 2000 less 1999 leaves 1 cent, plus 500 gives 501, shown as 5.01.
                uc.decrease(1999);
                uc.increase(500);

                Assert.Equal(5.01m, uc.Amount);
                Assert.Equal(501u, tag.Value);
                Assert.Equal(7u, tag.Company);
            }
        }

        [Fact]
        public void GatWriter_ReadsAndWritesBalance()
        {
            var card = new GAT.CardReaders.Card { MemberNumber = "4711" };
            // The balance is held in euros in Cash[0], unlike the cent values of the other cards.
            card.Cash[0] = 12.34m;
            GAT.CardReaders.StandIn.Card = card;
            using (var uc = Control("gatwriter"))
            {
                uc.Setting = "GAT WRITER 5300";
                uc.Section = "1";

                uc.ReadCard();
                Assert.Equal("4711", uc.IDNR);
                Assert.Equal(12.34m, uc.Amount);
                uc.writevalue(0);

                Assert.Equal(0m, card.Cash[0]);
                Assert.Equal(0m, uc.Amount);
            }
        }

        [Fact]
        public void Ventopay_ReadsAndBooksBudgetAtService()
        {
            // The service answers budget queries and bookings itself; see VentopayService.
            using (var service = new CardsAndKeysHttp(VentopayService))
            using (var uc = Control("ventopay"))
            {
                // The service address comes from the application settings, not from a property of
                // the control, so it is set before ReadCard.
                SetVentopayUrl(service.Url + "IUniflowService");
                // The card number is set by hand here, and ReadCard only fetches its budget.
                uc.IDNR = "CARD-1";

                uc.ReadCard();
                Assert.Equal(25.00m, uc.Amount);
                uc.decrease(500);

                Assert.Equal(20.00m, uc.Amount);
                Assert.Contains("TX-9", uc.CustomerReceipt);
                // Requests[0] is the GetBudget from ReadCard, so Requests[1] is the booking that
                // decrease sent.
                Assert.Contains("<CustomerCode>CARD-1</CustomerCode>", service.Requests[1]);
                Assert.Contains("<Amount>500</Amount>", service.Requests[1]);
            }
        }

        /// <summary>
        /// Answers GetBudget with a budget of 2500 and SetTransaction with the budget less the amount.
        /// </summary>
        private static Tuple<int, string> VentopayService(string path, string request)
        {
            string body;
            if (request.Contains("GetBudget"))
                body = "<GetBudgetResponse xmlns=\"http://MomBudgetService.org/\"><GetBudgetResult><BudgetRequestData xmlns=\"\"><Budget>2500</Budget><Status>0</Status></BudgetRequestData></GetBudgetResult></GetBudgetResponse>";
            else
            {
                // Takes the text between "<Amount>" and the next '<': "<Amount>500</Amount>" gives
                // 500, and the reply budget 2500 - 500 = 2000. A request without GetBudget must
                // therefore carry an Amount element.
                int amount = int.Parse(request.Split(new[] { "<Amount>" }, StringSplitOptions.None)[1].Split('<')[0]);
                body = "<SetTransactionResponse xmlns=\"http://MomBudgetService.org/\"><SetTransactionResult><TransactionRequestData xmlns=\"\"><Budget>" + (2500 - amount) + "</Budget><TransactionID>TX-9</TransactionID><Status>0</Status></TransactionRequestData></SetTransactionResult></SetTransactionResponse>";
            }
            // Both answers go out with status 200 inside a SOAP 1.1 envelope; the reply starts
            // with "<", so CardsAndKeysHttp sends it as text/xml.
            return Tuple.Create(200, "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
        }

        /// <summary>
        /// The service address is the application setting cardsandkeys_VentopayMocca_UniflowService (the program's
        /// config file); here it is set in the loaded settings.
        /// </summary>
        private static void SetVentopayUrl(string url)
        {
            // Settings is reached by reflection through the control's assembly; the indexer
            // changes only the loaded copy, not the config file.
            var settings = (System.Configuration.ApplicationSettingsBase)typeof(ucCardsAndKeys).Assembly
                .GetType("cardsandkeys.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["cardsandkeys_VentopayMocca_UniflowService"] = url;
        }

        #endregion

        #region Payment terminals

        [Fact]
        public void TimApi_PaysRefundsReversesAndClosesDay()
        {
            // This flag is static and shared; Terminal_DeclinedPaymentThrowsAndKeepsNoReceipt
            // counts on it being false, hence the reset in finally.
            SIX.TimApi.StandIn.Approve = true;
            try
            {
                using (var uc = Control("tim"))
                {
                    // With CheckAmount off, no amount limit applies before the terminal is asked.
                    uc.CheckAmount = false;
                    uc.PepperShop = "T1";
                    var display = new List<string>();
                    uc.Display += (s, e) => display.Add(e.Text);
                    uc.Running = true;

                    Assert.Equal(1250, uc.decrease(1250));
                    Assert.Contains("DEBIT EUR 12.50 Ref 4711", uc.CustomerReceipt);
                    Assert.Equal("4711", uc.TransactionId);
                    Assert.True(uc.PaymentResult.IsOk && uc.PaymentResult.Finished);
                    // Without ReferencingInvoiceNumber, increase is booked as a credit; once it is
                    // set, the next increase reverses that payment.
                    uc.increase(500);
                    Assert.Contains("CREDIT EUR 5.00", uc.MerchantReceipt);
                    uc.ReferencingInvoiceNumber = "4711";
                    uc.increase(1250);
                    Assert.Contains("REVERSAL", uc.CustomerReceipt);
                    uc.DayClose();

                    // The day close counts all three transactions: payment, credit and reversal.
                    Assert.Equal("TAGESABSCHLUSS Terminal T1 Transaktionen 3", uc.EndOfDayText);
                    Assert.Contains("Karte bitte", display);
                }
            }
            finally
            {
                SIX.TimApi.StandIn.Approve = false;
            }
        }

        [Fact]
        public void Hobex_PaysRefundsReversesAndClosesDay()
        {
            Hobex.ECR.Terminal.StandIn.Approve = true;
            try
            {
                using (var uc = Control("hobexapi"))
                {
                    uc.CheckAmount = false;
                    uc.PepperTerminalType = 1; // ZVT
                    uc.Running = true;

                    // ZVT is chosen through PepperTerminalType 1, set above.
                    Assert.Equal(1250, uc.decrease(1250));
                    Assert.Contains("KAUF EUR 12.50", uc.CustomerReceipt);
                    string payment = uc.TransactionId;
                    uc.increase(500);
                    // Without a referenced payment, the 5.00 refund still shows up on the receipt
                    // as STORNO.
                    Assert.Contains("STORNO EUR 5.00", uc.CustomerReceipt);
                    uc.ReferencingInvoiceNumber = payment;
                    uc.increase(1250);
                    // With ReferencingInvoiceNumber set to the payment's TransactionId, the
                    // receipt ends with the reversed payment's id.
                    Assert.EndsWith("STORNO EUR 12.50 TX " + payment, uc.CustomerReceipt);
                    Assert.Equal(1250, uc.PaymentResult.Amount);
                    uc.DayClose();

                    // The total is 12.50 - 5.00 - 12.50 = -5.00 over three transactions.
                    Assert.Equal("ABSCHLUSS Anzahl 3 Summe EUR -5.00", uc.EndOfDayText);
                }
            }
            finally
            {
                Hobex.ECR.Terminal.StandIn.Approve = false;
            }
        }

        [Theory]
        [InlineData("tim")]
        [InlineData("hobexapi")]
        [InlineData("eps42")]
        [InlineData("test")] // the test terminal declines amounts above 10.00
        public void Terminal_DeclinedPaymentThrowsAndKeepsNoReceipt(string type)
        {
            // Runs with the shared Approve flags at false, so every real terminal type declines;
            // "test" declines because 12.50 is above its limit.
            using (var uc = Control(type))
            {
                // An empty LogPath turns the protocol off for this test.
                uc.LogPath = ""; // no protocol
                uc.PepperTerminalType = 1;
                uc.Display += (s, e) => { };
                uc.Running = true;

                Assert.ThrowsAny<Exception>(() => uc.decrease(1250));

                // A declined payment must leave no customer receipt behind for the till to print.
                Assert.True(string.IsNullOrEmpty(uc.CustomerReceipt));
                Assert.True(uc.PaymentResult == null || !uc.PaymentResult.IsOk);
                uc.Close(true);
            }
        }

        [Fact]
        public void Eps42_ReadsCardPaysAndClosesDay()
        {
            bkeps42.StandIn.Approve = true;
            bkeps42.StandIn.CardId = "6012345";
            try
            {
                using (var uc = Control("eps42"))
                {
                    // With a shorter wait the next command could reach a terminal that is still
                    // busy.
                    uc.WaitMS = 3000; // the terminal is busy a moment after each answer
                    uc.Display += (s, e) => { };
                    uc.Running = true;

                    uc.ReadCard();
                    Assert.Equal("6012345", uc.IDNR);
                    Assert.Equal(990, uc.decrease(990));
                    Assert.Contains("ZAHLUNG EUR 9.90 Ref 4711", uc.CustomerReceipt);
                    uc.DayClose();

                    // Credit and debit totals are separate blocks with blank lines between them;
                    // the totals themselves are not fixed.
                    Assert.Matches("^ABSCHLUSS KREDIT \\d+\r\n\r\n\r\nABSCHLUSS DEBIT \\d+$", uc.EndOfDayText);
                    uc.Close(true);
                }
            }
            finally
            {
                bkeps42.StandIn.Approve = false;
                bkeps42.StandIn.CardId = null;
            }
        }

        [Theory]
        [InlineData("bluecode")]
        [InlineData("paybox")] // Paybox pays through Blue Code (the till asks for the customer's BlueCode)
        public void BlueCode_PaysRefundsAndPassesDeclineOnAtProvider(string type)
        {
            // A payment with barcode "98765" is approved, any other payment is declined with
            // INSUFFICIENT_FUNDS, and every other path, such as refund, just gets OK. The match
            // depends on the exact spacing of the JSON the control sends.
            using (var provider = new CardsAndKeysHttp((path, body) =>
                path.EndsWith("/payment") && body.Contains("\"barcode\": \"98765\"")
                    ? Tuple.Create(200, "{\"result\":\"OK\",\"payment\":{\"state\":\"APPROVED\",\"acquirer_tx_id\":\"BC-77\",\"requested_amount\":1250}}")
                    : path.EndsWith("/payment")
                        ? Tuple.Create(200, "{\"result\":\"OK\",\"payment\":{\"state\":\"DECLINED\",\"code\":\"INSUFFICIENT_FUNDS\"}}")
                        : Tuple.Create(200, "{\"result\":\"OK\"}")))
            using (var uc = Control(type))
            {
                // The provider's base path goes in TerminalIP; the requests then arrive under
                // "/v4/".
                uc.TerminalIP = provider.Url + "v4/";
                uc.Header = "kasse";
                uc.PassWord = "geheim";
                uc.PepperShop = "FILIALE-1";
                var states = new List<TransactionState>();
                uc.TransactionStateChanged += (s, e) => states.Add(e.TransactionState);
                uc.Display += (s, e) => { };
                uc.Running = true;

                uc.BarCode = "98765";
                Assert.Equal(1250, uc.decrease(1250));
                Assert.Equal("BC-77", uc.TransactionId);
                // A refund takes the transaction id to refund from BarCode.
                uc.BarCode = "BC-77";
                uc.increase(1250);
                uc.BarCode = "11111";
                var ex = Assert.ThrowsAny<Exception>(() => uc.decrease(500));

                Assert.Equal("Zahlung wurde abgelehnt. Bitte anderes Zahlungsmittel benutzen.", ex.Message);
                // Only the first five states are checked, covering the approved payment from start
                // back to Idle.
                Assert.Equal(new[] { TransactionState.Running, TransactionState.Requested, TransactionState.Committed, TransactionState.Succeed, TransactionState.Idle }, states.Take(5).ToArray());
                // The refund must name the approved payment's transaction id and its full amount.
                Assert.Contains(provider.Requests, r => r.StartsWith("/v4/refund ") && r.Contains("\"acquirer_tx_id\":\"BC-77\",\"amount\":1250"));
                Assert.Contains(provider.Requests, r => r.StartsWith("/v4/payment ") && r.Contains("\"branch_ext_id\": \"FILIALE-1\""));
            }
        }

        [Fact]
        public void CardComplete_PaysRefundsRepeatsReceiptAndClosesDay()
        {
            // Port 2345 is the one the control connects to; this test does not set it.
            using (var connector = new CardsAndKeysConnector(2345))
            using (var uc = Control("cardcomplete"))
            {
                TransactionData refund = null;
                connector.Answer = (type, data) =>
                {
                    if (type == TransactionType.Refund)
                        refund = data;
                    // Every request succeeds with receipt number 17. The customer receipt holds
                    // the request type and amount, which shows whether the amount went out as 12.5
                    // euros.
                    return new TransactionResult { ResultCode = TransactionResultCode.Success, ReceiptNumber = 17, Amount = data.Amount ?? 0, CustomerReceipt = "KUNDE " + type + " " + data.Amount, MerchantReceipt = "HAENDLER " + type, ClearingReceipt = "ABSCHLUSS 17" };
                };
                uc.CheckAmount = false;
                var display = new List<string>();
                uc.Display += (s, e) => display.Add(e.Text);
                uc.Running = true;

                Assert.Equal(1250, uc.decrease(1250));
                Assert.Contains("KUNDE Transaction 12.5", uc.CustomerReceipt);
                Assert.Equal("17", uc.TransactionId);
                // The receipt number becomes TransactionId and is sent back as the reference for
                // the refund.
                uc.ReferencingInvoiceNumber = uc.TransactionId;
                uc.increase(1250);
                Assert.Equal(17, refund.ReceiptNumber);
                Assert.True(uc.RepeatSupported);
                uc.RepeatReceipt();
                Assert.Contains("HAENDLER JournalPrint", uc.MerchantReceipt);
                uc.DayClose();

                Assert.Contains("ABSCHLUSS 17", uc.EndOfDayText);
                Assert.Contains("Karte einstecken", display);
                // The connector receives exactly one request per call above, in order, compared as
                // integers.
                Assert.Equal(new[] { TransactionType.Transaction, TransactionType.Refund, TransactionType.JournalPrint, TransactionType.ClearingIsPerformedNow }.Select(t => (int)t), connector.Requests);
            }
        }

        [Fact]
        public void CardComplete_AbortedPaymentThrowsTerminalMessage()
        {
            using (var connector = new CardsAndKeysConnector(2345))
            using (var uc = Control("cardcomplete"))
            {
                // Every request is answered with Abort, and the terminal's message must reach the
                // exception.
                connector.Answer = (type, data) => new TransactionResult { ResultCode = TransactionResultCode.Abort, Message = "Abbruch durch Kunde" };
                uc.CheckAmount = false;
                uc.Display += (s, e) => { };

                var ex = Assert.ThrowsAny<Exception>(() => uc.decrease(1250));

                Assert.Contains("Abbruch durch Kunde", ex.Message);
                // After an abort PaymentResult is still set, with IsOk false.
                Assert.False(uc.PaymentResult.IsOk);
            }
        }

        [Fact]
        public void Nfc_PaysCancelsAndClosesDayAtReader()
        {
            using (var pty = new PtyPair(Path.GetFullPath("COM72")))
            using (var uc = Control("nfc", 72))
            {
                var frames = new List<string>();
                bool run = true;
                // Every command is answered with command + 50; the payment (06) gets "56OK".
                var reader = new Thread(() => NfcReader(pty, frames, () => run, payment: "\u000256OK\u0003"));
                reader.Start();
                try
                {
                    uc.Setting = "115200,N,8,1";
                    // A short wait keeps the exchanges in this test quick.
                    uc.WaitMS = 20;
                    uc.Running = true;

                    Assert.Equal(1250, uc.decrease(1250));
                    Assert.StartsWith("\u000256", uc.LastReturnMessage);
                    uc.CancelPayment();
                    uc.DayClose();

                    // Init, status, payment, cancel and day close are the command numbers
                    // expected, in that order.
                    Assert.Equal(new[] { "01", "02", "06", "07", "08" }, frames.Select(f => f.Substring(0, 2)));
                    // The payment frame carries the amount 1250 and InvoiceNr 4711 from Control,
                    // zero-padded.
                    Assert.Contains("0022000000125000000047112", frames[2]);
                }
                finally
                {
                    run = false;
                    reader.Join();
                }
            }
        }

        [Theory]
        [InlineData("305", "305:Nicht genug Limit")]
        [InlineData("101", "101:Leser nicht initialisiert")] // the reader is reinitialised, but the payment is not retried
        public void Nfc_ReaderErrorDeclinesPayment(string error, string message)
        {
            using (var pty = new PtyPair(Path.GetFullPath("COM73")))
            using (var uc = Control("nfc", 73))
            {
                bool run = true;
                // The payment answer is 99, sixteen zeros and then the error code, which the
                // control must turn into the message asserted below.
                var reader = new Thread(() => NfcReader(pty, new List<string>(), () => run, payment: "\u000299" + new string('0', 16) + error + "\u0003"));
                reader.Start();
                try
                {
                    uc.Setting = "115200,N,8,1";
                    uc.WaitMS = 20;
                    // With no retries allowed, the first error ends the payment.
                    uc.MaxErrorCount = 0;
                    uc.Running = true;

                    var ex = Assert.ThrowsAny<Exception>(() => uc.decrease(1250));

                    // The message is the code, a colon and the text for that code.
                    Assert.Equal(message, ex.Message);
                }
                finally
                {
                    run = false;
                    reader.Join();
                }
            }
        }

        /// <summary>
        /// Plays the NFC reader: takes each frame (SOT, body, EOT, 4 CRC digits), keeps its body and answers
        /// command N with N+50, a payment (06) with the given answer.
        /// </summary>
        private static void NfcReader(PtyPair pty, List<string> frames, Func<bool> run, string payment)
        {
            string buffer = "";
            while (run())
            {
                // Bytes may arrive in pieces, so they are gathered until a frame is complete.
                buffer += pty.Device.ReadExisting();
                int end = buffer.IndexOf('\u0003');
                // A frame is only complete once the four check digits after EOT have arrived as
                // well, so the buffer must reach end + 5.
                if (end >= 0 && buffer.Length >= end + 5)
                {
                    // The body is the text between STX and EOT. If no STX has arrived, IndexOf
                    // gives -1 and the whole text before EOT is taken.
                    string body = buffer.Substring(buffer.IndexOf('\u0002') + 1, end - buffer.IndexOf('\u0002') - 1);
                    // Drops the frame with its check digits; anything after it stays for the next
                    // pass.
                    buffer = buffer.Substring(end + 5);
                    frames.Add(body);
                    int command = int.Parse(body.Substring(0, 2));
                    // Replies carry no check digits: command 01 is answered with STX "51" EOT.
                    pty.Device.Write(command == 6 ? payment : "\u0002" + (command + 50).ToString("00") + "\u0003");
                }
                // Only one frame is handled per pass, every 10 ms.
                Thread.Sleep(10);
            }
        }

        #endregion

        #region Rules: card type names, card number transforms, amount limits

        [Theory]
        [InlineData("TIM", CardType.tim)]
        [InlineData(" cardcomplete ", CardType.cardcomplete)]
        [InlineData("CryptoPay", CardType.coinwaypay)]
        [InlineData("", CardType.unknown)]
        [InlineData("nosuchreader", CardType.unknown)]
        public void TypeFromString_NamesCardTypeIgnoringCase(string name, CardType expected)
        {
            // No type is set and nothing is opened; only the name lookup is tested.
            using (var uc = new ucCardsAndKeys())
                Assert.Equal(expected, uc.TypeFromString(name));
        }

        [Theory]
        [InlineData("49685423", "26", "8065495")]        // Wiegand 26: facility 123, number 4567, both parity bits set
        [InlineData("49685423", "2637", "8065495")]
        [InlineData("110663116737", "2637", "20971820000")] // Wiegand 37: facility 40000, number 300000
        [InlineData("04A1B2C3", "hex", "77705923")]
        [InlineData("255", "dec", "FF")]
        public void ReadCard_TransformsCardNumber(string raw, string transform, string expected)
        {
            // The raw value goes onto the card as ASCII, one byte per digit.
            RFIDClassLegic.CardInField = Encoding.ASCII.GetBytes(raw);
            using (var uc = Control("microsensyslegic"))
            {
                // All positions are marked 't', so the card's bytes are read as text before the
                // transform.
                uc.Header = new string('t', raw.Length);
                uc.LengthString = (short)raw.Length;
                uc.Section = "01";
                // At most one transform is on in each row; the others stay off.
                uc.TransformFrom26Bit = transform == "26";
                uc.TransformFrom2637Bit = transform == "2637";
                uc.ConvertHexToDecimal = transform == "hex";
                uc.ConvertDecimalToHex = transform == "dec";

                uc.ReadCard();

                Assert.Equal(expected, uc.IDNR);
            }
        }

        [Fact]
        public void ReadCard_RejectsValueLongerThanWiegand26()
        {
            // Twelve digits are more than a 26-bit value allows.
            RFIDClassLegic.CardInField = Encoding.ASCII.GetBytes("110663116737");
            using (var uc = Control("microsensyslegic"))
            {
                uc.Header = "tttttttttttt";
                uc.LengthString = 12;
                uc.Section = "01";
                uc.TransformFrom26Bit = true;

                Assert.Throws<FormatException>(() => uc.ReadCard());
            }
        }

        [Theory]
        [InlineData(true, 2001, "Betrag zu hoch")]                // balance 2000 + 2001 cents > maxAmount 40 euros
        [InlineData(true, -2001, "Guthaben nicht ausreichend")]    // balance 2000 - 2001 < minAmount 0
        [InlineData(false, -2001, "Betrag konnte nicht abgebucht werden, da jener zu hoch ist.")]
        public void StoredValue_AmountLimitsRefuseBookingAndKeepCard(bool checkAmount, int change, string message)
        {
            // 2000 cents is the balance the limits in each row are checked against.
            var tag = new MProtocol.Tag { CardNumber = 1, Value = 2000 };
            MProtocol.StandIn.Card = tag;
            using (var uc = Control("mprotocol"))
            {
                uc.Section = "2";
                uc.PassWord = "1";
                uc.CheckAmount = checkAmount;
                // maxAmount and minAmount are in euros, while increase and decrease take cents.
                uc.maxAmount = 40;
                uc.minAmount = 0;
                uc.ReadCard();

                var ex = Assert.ThrowsAny<Exception>(() => { if (change > 0) uc.increase(change); else uc.decrease(-change); });

                Assert.StartsWith(message, ex.Message);
                // The card keeps its 2000 cents, so a refused booking writes nothing.
                Assert.Equal(2000u, tag.Value);
            }
        }

        #endregion
    }
}
