// Fiscal signing (RKSV) of 002 through WebTouchInterop, as the page calls it: bills, the start receipt and zero receipts
// signed by the fiskaltrust cashbox's stand-in (stubs/FiskaltrustCashbox), the close receipt, the DEP export of its
// journal, and FinanzOnline's receipt check of the last zero receipt (stubs/FinanzOnline). Signatures are verified with
// the cashbox's certificate (BouncyCastle: Mono has no ECDSA). Runs under xvfb-run.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using privitix.classes;
using privitix.classes.interop;
using Xunit;

namespace Kassa.Tests
{
    /// <summary>
    /// Shares the "Till" collection and its database and cashbox with the other till tests. So the
    /// tests compare counters and chains before and after each step, not fixed values.
    /// </summary>
    [Collection("Till")]
    public class FiscalTests
    {
        /// <summary>
        /// Gives the cashbox folder, which holds the queue file and the certificate, and the
        /// connection string the tampering test writes through.
        /// </summary>
        private readonly TillFixture m_till;
        private readonly Page m_page;

        // the restaurant's data loaded, Anna logged in and an empty bill without table, as the page starts a sale
        public FiscalTests(TillFixture till)
        {
            m_till = till;
            m_page = till.LoadDataAndLogIn();
        }

        [Fact]
        public void A_bill_is_signed_chained_to_the_bill_before_and_verifiable_with_the_cashboxs_key()
        {
            long firstNr = Sell(501, 4.80);                      // Märzen 4,80 at 20 %
            string[] first = Code(firstNr).Split('_');
            long second = Sell(201, 14.90);                      // Wiener Schnitzel 14,90 at 10 %
            string code = Code(second);
            string[] fields = code.Split('_');

            // The code starts with '_', so Split gives an empty first element, and [1] and [2] are
            // the algorithm and cash register ids. Of the five amount fields [5] to [9], the
            // Märzen at 20 % lands in the first and the Schnitzel at 10 % in the second.
            Assert.Equal(new[] { "R1-AT1", "KASSE-1" }, fields.Skip(1).Take(2));
            Assert.Equal(new[] { "0,00", "14,90", "0,00", "0,00", "0,00" }, fields.Skip(5).Take(5));
            Assert.Equal("4,80", first[5]);
            // The counter sits in hex between "ft" and '#': "ft1A#…" gives 26, so the next bill
            // must give 27.
            Assert.Equal(ReceiptNumber(first) + 1, ReceiptNumber(fields));
            // The second code's chain value is built from the first code, so a receipt left out or
            // changed in between would not match.
            Assert.Equal(Chain(string.Join("_", first)), fields[12]);
            // The decrypted counters are in cents, so a bill of 14.90 moves them by 1490.
            Assert.Equal(1490, Turnover(fields) - Turnover(first));
            Assert.NotNull(RunningTotal(firstNr));                // the till's own running total in the invoice header, too
            Assert.Equal(RunningTotal(firstNr) + 14.90m, RunningTotal(second));
            Assert.True(Verify(string.Join("_", first)));
            Assert.True(Verify(code));
            // Changing one amount from 14,90 to 1,49 while keeping the signature has to fail
            // verification.
            Assert.False(Verify(code.Replace("_0,00_14,90_", "_0,00_1,49_")));
            // Only the low byte of the stored state, taken by % 256, is checked to be 0.
            Assert.Equal("0", GlobalVars.DataBase.ExecuteScalar("SELECT ftState % 256 FROM tInvoiceContactSigned WHERE ID_Invoice=" + second));
        }

        [Fact]
        public void The_start_receipt_and_a_zero_receipt_are_signed_with_the_turnover_unchanged()
        {
            using (var d = new Dialogs(DialogResult.OK))
                m_page.Call(w => w.RKSVStart());
            long start = GlobalVars.Billing.LastSavedInvoiceNr;
            m_page.Call(w => w.RKSVZeroBill());
            long zero = GlobalVars.Billing.LastSavedInvoiceNr;
            Assert.Contains("setLabelAlerts('lblFiskalTrustLastResult','Letzter Signatur Status:<br/>OK','" + WebTouchInterop.ALERT_SUCCESS_CLASS + "');", m_page.Js);

            // Both receipts carry 0,00 in all five amounts and are chained start to zero. Their
            // decrypted turnover equals the queue's counter, so neither receipt changed it.
            string[] startCode = Code(start).Split('_'), zeroCode = Code(zero).Split('_');
            Assert.NotEqual(start, zero);
            Assert.Equal(Chain(string.Join("_", startCode)), zeroCode[12]);
            foreach (var receipt in new[] { startCode, zeroCode })
            {
                Assert.All(receipt.Skip(5).Take(5), a => Assert.Equal("0,00", a));
                Assert.True(Verify(string.Join("_", receipt)));
            }
            var queue = Queue();
            Assert.Equal((long)queue["TurnoverCents"], Turnover(startCode));
            Assert.Equal((long)queue["TurnoverCents"], Turnover(zeroCode));
            Assert.Contains("Inbetriebnahme-Beleg", GlobalVars.DataBase.ExecuteScalar("SELECT ftZeroBillData FROM tInvoiceContactSigned WHERE ID_Invoice=" + start));
            Assert.Contains("Nullbeleg", GlobalVars.DataBase.ExecuteScalar("SELECT ftZeroBillData FROM tInvoiceContactSigned WHERE ID_Invoice=" + zero));
            Assert.Equal("12", GlobalVars.DataBase.ExecuteScalar("SELECT ID_InvoiceStatus FROM tInvoiceContact WHERE ID_Invoice=" + zero));
        }

        [Fact]
        public void A_bill_in_training_mode_is_signed_once_as_training_and_leaves_the_turnover_as_it_is()
        {
            var before = Queue();
            // The training window spans now, one hour either side. ResetSettings in finally ends
            // it even if the sale fails, so later tests sign normal bills.
            TillFixture.Set("m_trainingstartdate", (DateTime?)DateTime.Now.AddHours(-1)); // training mode active now
            TillFixture.Set("m_trainingenddate", (DateTime?)DateTime.Now.AddHours(1));
            long bill;
            try { bill = Sell(201, 14.90); }                    // Wiener Schnitzel 14,90 at 10 %
            finally { GlobalVars.ResetSettings(); }
            var after = Queue();
            // Field [10], where a normal code carries the encrypted turnover, holds the marker. An
            // unchanged turnover and a receipt counter one higher show that the bill was signed
            // exactly once.
            Assert.Equal("VFJB", Code(bill).Split('_')[10]);     // the training marker in place of the turnover counter
            Assert.Equal((long)before["TurnoverCents"], (long)after["TurnoverCents"]);
            Assert.Equal((long)before["ReceiptCounter"] + 1, (long)after["ReceiptCounter"]);
        }

        [Fact]
        public void FinanzOnline_passes_the_last_zero_receipt_and_rejects_a_tampered_one()
        {
            m_page.Call(w => w.RKSVZeroBill());
            long zero = GlobalVars.Billing.LastSavedInvoiceNr;
            using (var d = new Dialogs())
                m_page.Call(w => w.RKSVFONCheck());
            // The untouched zero receipt passes with result code "0".
            Assert.Equal("0", CheckResult(zero));
            Assert.Contains("setLabelAlerts('lblFONStatePOSResult','IN_BETRIEB','" + WebTouchInterop.ALERT_SUCCESS_CLASS + "');", m_page.Js);
            Assert.Contains("setLabelAlerts('lblFONStateSEResult','IN_BETRIEB','" + WebTouchInterop.ALERT_SUCCESS_CLASS + "');", m_page.Js);
            Assert.Contains(m_page.Js, j => j.StartsWith("setLabelAlerts('lblFONLastCheckResult','Nullbeleg RechnungNr.: " + zero + "<br/>") && j.Contains("Ergebnis: Aufruf ok','" + WebTouchInterop.ALERT_SUCCESS_CLASS));

            System.Threading.Thread.Sleep(1100); // the next zero receipt is the newest by its date
            m_page.Call(w => w.RKSVZeroBill());
            long tampered = GlobalVars.Billing.LastSavedInvoiceNr;
            string[] forged = Code(tampered).Split('_');
            // Appending "0" to the receipt number, say "ft1A#r" to "ft1A#r0", keeps the signature
            // but changes the signed text, so the check must answer 43.
            forged[3] += "0"; // another receipt number under the same signature
            // The forged code goes straight into the database through a parameterized UPDATE,
            // which must touch exactly one row.
            using (var c = new System.Data.SqlClient.SqlConnection(m_till.ConnectionString))
            {
                c.Open();
                var update = new System.Data.SqlClient.SqlCommand("UPDATE tInvoiceContactSigned SET RKSVSignature=@code WHERE ID_Invoice=@id", c);
                update.Parameters.AddWithValue("@code", string.Join("_", forged));
                update.Parameters.AddWithValue("@id", tampered);
                Assert.Equal(1, update.ExecuteNonQuery());
            }
            // Js is cleared under its lock, so the label asserted below can only come from the
            // second check.
            lock (m_page.Js) m_page.Js.Clear();
            using (var d = new Dialogs())
                m_page.Call(w => w.RKSVFONCheck());
            Assert.Equal("43", CheckResult(tampered));
            Assert.Contains(m_page.Js, j => j.StartsWith("setLabelAlerts('lblFONLastCheckResult','Nullbeleg RechnungNr.: " + tampered + "<br/>")
                && j.Contains("Ergebnis: Der übermittelte Beleg ist fehlerhaft.','" + WebTouchInterop.ALERT_DANGER_CLASS));
        }

        [Fact]
        public void The_starts_check_of_a_till_whose_signed_bills_are_all_from_today_keeps_its_signature_unit_in_operation()
        {
            m_page.Call(w => w.RKSVZeroBill()); // a till's first day: its receipts and bills are all from today
            Sell(501, 4.80);
            var errors = new System.Collections.Generic.List<string>();
            // The handler adds under a lock on the list, since errors may arrive while the async
            // check runs. It is removed in finally, so later tests do not fill this list.
            Billing.BillingErrorEventHandler shown = (s, e) => { lock (errors) errors.Add(e.Message); }; // as frmWebTouch shows them
            GlobalVars.Billing.BillingErrorOccurred += shown;
            try
            {
                m_page.Call(w => GlobalVars.Billing.CheckAndSetSignatureCardStateAsync()); // as the start checks the unit
            }
            finally { GlobalVars.Billing.BillingErrorOccurred -= shown; }
            Assert.Empty(errors);
            using (var d = new Dialogs())
                m_page.Call(w => w.RKSVFONCheck());
            Assert.Contains("setLabelAlerts('lblFONStateSEResult','IN_BETRIEB','" + WebTouchInterop.ALERT_SUCCESS_CLASS + "');", m_page.Js);
        }

        [Fact]
        public void After_the_close_receipt_no_bill_is_signed_until_the_next_start_receipt()
        {
            // finally makes a new start receipt even when an assertion fails, so the tests after
            // this one find a till that signs.
            try
            {
                using (var d = new Dialogs(DialogResult.OK))
                    m_page.Call(w => w.RKSVClose());
                Assert.Contains("Außerbetriebnahme-Beleg", GlobalVars.DataBase.ExecuteScalar("SELECT ftZeroBillData FROM tInvoiceContactSigned WHERE ID_Invoice=" + GlobalVars.Billing.LastSavedInvoiceNr));
                // A sale after the close still saves, because Sell asserts CreateBill, but it gets
                // no code. ZeroBillRequired then holds OutOfOrder.
                Assert.True(string.IsNullOrEmpty(Code(Sell(501, 4.80))));
                Assert.Equal((long)ReceiptStates.OutOfOrder, GlobalVars.Billing.ZeroBillRequired);
            }
            finally
            {
                using (var d = new Dialogs(DialogResult.OK))
                    m_page.Call(w => w.RKSVStart());
            }
            // After the start receipt nothing is required, and the next bill's code verifies
            // again.
            Assert.Equal(0, GlobalVars.Billing.ZeroBillRequired);
            Assert.True(Verify(Code(Sell(501, 4.80))));
        }

        [Fact]
        public void The_DEP_export_holds_the_signed_receipts_and_the_cashboxs_certificate()
        {
            string code = Code(Sell(403, 3.80)); // Cola 3,80 at 20 %
            // The range runs from today to tomorrow, so it takes in the Cola sale just made.
            m_page.Call(w => w.RKSVExport(DateTime.Today.ToString("yyyy-MM-dd"), DateTime.Today.AddDays(1).ToString("yyyy-MM-dd")));

            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SYNOVIA", "KASSA", "RKSV");
            // The newest DEP7_*.json by write time is this export, as earlier runs may have left
            // others in the folder.
            var dep = JObject.Parse(File.ReadAllText(new DirectoryInfo(folder).GetFiles("DEP7_*.json").OrderBy(f => f.LastWriteTimeUtc).Last().FullName));
            var group = dep["Belege-Gruppe"].Single();
            Assert.Equal(Convert.ToBase64String(Certificate().GetEncoded()), (string)group["Signaturzertifikat"]);
            // The Cola receipt is the newest, so it must be the group's last compact receipt, in
            // JWS form.
            Assert.Equal(Jws(code), (string)group["Belege-kompakt"].Last());
        }

        /// <summary>A cash bill of one item, as the page makes it.</summary>
        private long Sell(int item, double price)
        {
            // One piece paid in cash at exactly the given price, so price must match the item for
            // CreateBill to close the bill.
            m_page.Call(w => w.AddItemToCartById(item, 1, false));
            m_page.Call(w => w.AddPaymentToCart(1, price));
            using (var d = new Dialogs())
                Assert.True(m_page.Call(w => w.CreateBill()));
            return GlobalVars.Billing.LastSavedInvoiceNr;
        }

        /// <summary>The machine-readable code (QR code) stored with the invoice.</summary>
        private static string Code(long invoice) => GlobalVars.DataBase.ExecuteScalar("SELECT RKSVSignature FROM tInvoiceContactSigned WHERE ID_Invoice=" + invoice);

        /// <summary>The running total the invoice header holds, null when it holds none.</summary>
        private static decimal? RunningTotal(long invoice)
        {
            // ExecuteScalar gives text here. Null stays null, which lets the NotNull assertion
            // catch a header without a running total.
            string total = GlobalVars.DataBase.ExecuteScalar("SELECT RunningTotal FROM tInvoiceContact WHERE ID_Invoice=" + invoice);
            return total == null ? (decimal?)null : Convert.ToDecimal(total);
        }

        /// <summary>The cashbox's queue as its stand-in keeps it (receipt and turnover counters, AES key).</summary>
        private JObject Queue() => JObject.Parse(File.ReadAllText(Directory.GetFiles(m_till.CashboxDir, "queue-*.json").Single()));

        private static string CheckResult(long invoice) => GlobalVars.DataBase.ExecuteScalar("SELECT FONCheckResultCode FROM tInvoiceContactSigned WHERE ID_Invoice=" + invoice);

        // the cashbox's receipt number "ft<counter, hex>#<reference>"
        private static long ReceiptNumber(string[] code) => Convert.ToInt64(code[3].Substring(2, code[3].IndexOf('#') - 2), 16);

        /// <summary>
        /// Standard Base64 made URL-safe: "ab+/cw==" becomes "ab-_cw".
        /// </summary>
        private static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        // the JWS (compact) of a code: header {"alg":"ES256"}, the code without its signature, the signature
        private static string SigningInput(string code) => "eyJhbGciOiJFUzI1NiJ9." + Base64Url(Encoding.UTF8.GetBytes(code.Substring(0, code.LastIndexOf('_'))));

        /// <summary>
        /// The code's last field, the signature, is re-encoded from Base64 to Base64url and
        /// appended after the signing input.
        /// </summary>
        private static string Jws(string code) => SigningInput(code) + "." + Base64Url(Convert.FromBase64String(code.Substring(code.LastIndexOf('_') + 1)));

        // RKSV's chaining value: the first 8 bytes of SHA-256 of the previous receipt's JWS
        private static string Chain(string code)
        {
            // Eight bytes give 12 Base64 characters, the last one '='. ASCII is enough, as a JWS
            // holds only Base64url characters and dots.
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(Jws(code))).Take(8).ToArray());
        }

        private X509Certificate Certificate() => new X509CertificateParser().ReadCertificate(File.ReadAllBytes(Path.Combine(m_till.CashboxDir, "certificate.pem")));

        private bool Verify(string code)
        {
            // PLAIN-ECDSA takes the signature as r and s laid side by side, the form the code
            // carries, not DER.
            var signer = SignerUtilities.GetSigner("SHA-256withPLAIN-ECDSA");
            signer.Init(false, Certificate().GetPublicKey());
            // The signature covers the ASCII bytes of the JWS signing input, not the code text
            // itself.
            byte[] input = Encoding.ASCII.GetBytes(SigningInput(code));
            signer.BlockUpdate(input, 0, input.Length);
            return signer.VerifySignature(Convert.FromBase64String(code.Substring(code.LastIndexOf('_') + 1)));
        }

        /// <summary>The turnover counter of a code, decrypted with the cashbox's AES key (AES-256-ICM, IV the first 16
        /// bytes of SHA-256 of cash register id and receipt number).</summary>
        private long Turnover(string[] code)
        {
            var queue = Queue();
            byte[] iv, keyStream;
            using (var sha = SHA256.Create())
                iv = sha.ComputeHash(Encoding.UTF8.GetBytes(code[2] + code[3])).Take(16).ToArray();
            using (var aes = Aes.Create())
            {
                aes.Key = Convert.FromBase64String((string)queue["AesKey"]);
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                // Counter mode's first keystream block is the IV encrypted in ECB without padding.
                // Only this block is used, so the turnover field may decode to at most 16 bytes.
                keyStream = aes.CreateEncryptor().TransformFinalBlock(iv, 0, 16);
            }
            // Each byte is XORed with the keystream, and the results are read big-endian: 00 00 05
            // D2 gives 0x5D2 = 1490.
            return Convert.FromBase64String(code[10]).Select((b, i) => (long)(byte)(b ^ keyStream[i])).Aggregate(0L, (v, b) => (v << 8) | b);
        }
    }
}
