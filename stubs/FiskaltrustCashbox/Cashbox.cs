// Stands in for the fiskaltrust cashbox (its queue and signature creation unit): signs each receipt as the Austrian
// RKSV prescribes (R1: ES256, SHA-256, chaining value of 8 bytes), with an ECDSA P-256 key of its own and a certificate
// made for it on the first start; keeps per cashbox the receipt counter, the turnover counter (encrypted AES-256-ICM
// with the cashbox's AES key in each receipt) and the chain, and answers the journal (DEP export) from what it signed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace FiskaltrustCashboxStub
{
    public class ReceiptRequest
    {
        public string ftCashBoxID, cbTerminalID, ftReceiptCaseData, cbReceiptReference;
        public long ftReceiptCase;
        public DateTime cbReceiptMoment;
        public List<ChargeItem> cbChargeItems;
        public List<PayItem> cbPayItems;
    }

    public class ChargeItem
    {
        public decimal Quantity, Amount, VATRate, VATAmount;
        public string Description;
        public long ftChargeItemCase;
    }

    public class PayItem
    {
        public decimal Quantity, Amount;
        public string Description;
        public long ftPayItemCase;
    }

    public class SignaturItem
    {
        public long ftSignatureFormat { get; set; }
        public string Caption { get; set; }
        public string Data { get; set; }
    }

    public class ReceiptResponse
    {
        public string ftReceiptIdentification { get; set; }
        public string[] ftReceiptHeader { get; set; } = new string[0];
        public string[] ftReceiptFooter { get; set; } = new string[0];
        public SignaturItem[] ftSignatures { get; set; } = new SignaturItem[0];
        public long ftState { get; set; }
        public string ftStateData { get; set; }
    }

    /// <summary>One signed receipt in a cashbox's journal.</summary>
    public class Receipt
    {
        public long Number { get; set; }
        public long Case { get; set; }
        public string Reference { get; set; }
        public DateTime Moment { get; set; }
        public string Jws { get; set; }
        public ReceiptResponse Response { get; set; }
    }

    /// <summary>A cashbox's queue: what it keeps between receipts (a JSON file in the data folder).</summary>
    public class Queue
    {
        public string CashboxId { get; set; }
        public string KassenId { get; set; }
        public string AesKey { get; set; }
        public long ReceiptCounter { get; set; }
        public long TurnoverCents { get; set; }
        public string LastJws { get; set; }
        public bool Closed { get; set; }
        public List<Receipt> Receipts { get; set; } = new List<Receipt>();
    }

    public class Cashbox
    {
        private const long AT = 0x4154000000000000;
        private const long STATE_OUT_OF_ORDER = 0x01;
        private const long FLAG_SUBSEQUENT = 0x10000, FLAG_TRAINING = 0x20000, FLAG_STORNO = 0x40000, FLAG_RECEIPT_REQUEST = 0x800000000000;
        private const int FORMAT_TEXT = 1, FORMAT_QRCODE = 3;
        // JWS header of every RKSV signature (R1: ES256)
        private const string JWS_HEADER = "eyJhbGciOiJFUzI1NiJ9";

        private readonly string m_folder;
        private readonly ECDsa m_key;
        private readonly X509Certificate2 m_certificate;
        private readonly Dictionary<string, Queue> m_queues = new Dictionary<string, Queue>(StringComparer.OrdinalIgnoreCase);
        private readonly object m_lock = new object();

        public string Serial { get; }

        public Cashbox(string DataFile, string Folder)
        {
            m_folder = Folder;
            Directory.CreateDirectory(Folder);
            string serial = null;
            foreach (string line in File.ReadAllLines(DataFile).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts[0] == "serial" && parts.Length == 2)
                    serial = parts[1];
                else if (parts[0] == "cashbox" && parts.Length == 3)
                    m_queues[parts[1]] = Load(parts[1], parts[2]);
                else
                    throw new InvalidDataException(DataFile + ": " + line);
            }

            // the signature creation unit: its key and certificate, made on the first start and kept
            string keyFile = Path.Combine(Folder, "key.pem"), certificateFile = Path.Combine(Folder, "certificate.pem");
            m_key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            if (File.Exists(keyFile) && File.Exists(certificateFile))
            {
                m_key.ImportFromPem(File.ReadAllText(keyFile));
                m_certificate = X509Certificate2.CreateFromPem(File.ReadAllText(certificateFile));
            }
            else
            {
                var request = new CertificateRequest("CN=Signaturerstellungseinheit " + serial + ", O=Registrierkasse", m_key, HashAlgorithmName.SHA256);
                m_certificate = request.Create(request.SubjectName, X509SignatureGenerator.CreateForECDsa(m_key),
                    DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5), Convert.FromHexString(serial));
                File.WriteAllText(keyFile, m_key.ExportPkcs8PrivateKeyPem());
                File.WriteAllText(certificateFile, m_certificate.ExportCertificatePem());
            }
            Serial = m_certificate.SerialNumber;
        }

        private Queue Load(string CashboxId, string KassenId)
        {
            string file = QueueFile(CashboxId);
            if (File.Exists(file))
                return JsonSerializer.Deserialize<Queue>(File.ReadAllText(file));
            return new Queue { CashboxId = CashboxId, KassenId = KassenId, AesKey = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)) };
        }

        private string QueueFile(string CashboxId) => Path.Combine(m_folder, "queue-" + CashboxId + ".json");

        /// <summary>Signs a receipt: cases by the low 16 bits (0 POS receipt, 2 zero, 3 start, 4 close, 5 monthly,
        /// 6 yearly, 0xD protocol; other sale cases as POS receipts), flags for receipt request, storno, training.</summary>
        public ReceiptResponse Sign(ReceiptRequest Request)
        {
            lock (m_lock)
            {
                if (Request.ftCashBoxID == null || !m_queues.TryGetValue(Request.ftCashBoxID, out Queue queue))
                    throw new InvalidOperationException("unknown cashbox " + Request.ftCashBoxID);
                long type = Request.ftReceiptCase & 0xFFFF;

                // a receipt request asks for the receipt already signed for this reference
                if ((Request.ftReceiptCase & FLAG_RECEIPT_REQUEST) != 0)
                    return queue.Receipts.LastOrDefault(r => r.Reference == Request.cbReceiptReference)?.Response
                        ?? new ReceiptResponse { ftState = AT | (queue.Closed ? STATE_OUT_OF_ORDER : 0) };
                // protocol entries are journaled by the queue, not signed
                if (type == 0xD)
                    return new ReceiptResponse { ftState = AT | (queue.Closed ? STATE_OUT_OF_ORDER : 0), ftStateData = Request.ftReceiptCaseData };
                // after the close receipt the cash register is out of operation until a start receipt
                if (queue.Closed && type != 3)
                    return new ReceiptResponse { ftState = AT | STATE_OUT_OF_ORDER, ftStateData = "Registrierkasse außer Betrieb" };

                bool zero = type >= 2 && type <= 6, training = (Request.ftReceiptCase & FLAG_TRAINING) != 0, storno = (Request.ftReceiptCase & FLAG_STORNO) != 0;
                long number = queue.ReceiptCounter + 1;
                string identification = "ft" + number.ToString("X") + "#" + Request.cbReceiptReference;
                decimal[] amounts = new decimal[5]; // normal 20 %, reduced 10 %, reduced 13 %, zero, special
                if (!zero)
                    foreach (ChargeItem item in Request.cbChargeItems)
                        amounts[item.VATRate == 20 ? 0 : item.VATRate == 10 ? 1 : item.VATRate == 13 ? 2 : item.VATRate == 0 ? 3 : 4] += item.Amount;
                long turnover = queue.TurnoverCents + (training ? 0 : (long)Math.Round(amounts.Sum() * 100));

                // the machine-readable code: _R1-AT1_Kasse_Beleg_Datum_Betrag x5_Umsatzzaehler_Zertifikat_SigVorher
                string payload = "_R1-AT1_" + queue.KassenId + "_" + identification + "_" + Request.cbReceiptMoment.ToLocalTime().ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture)
                    + string.Concat(amounts.Select(a => "_" + a.ToString("0.00", CultureInfo.InvariantCulture).Replace('.', ',')))
                    + "_" + (training ? "VFJB" : storno ? "U1RP" : EncryptTurnover(queue, identification, turnover))
                    + "_" + Serial + "_" + ChainValue(queue.LastJws ?? queue.KassenId);
                string signingInput = JWS_HEADER + "." + Base64Url(Encoding.UTF8.GetBytes(payload));
                byte[] signature = m_key.SignData(Encoding.ASCII.GetBytes(signingInput), HashAlgorithmName.SHA256, DSASignatureFormat.IeeeP1363FixedFieldConcatenation);

                var signatures = new List<SignaturItem> { new SignaturItem { ftSignatureFormat = FORMAT_QRCODE, Caption = "www.fiskaltrust.at", Data = payload + "_" + Convert.ToBase64String(signature) } };
                if (zero)
                    signatures.Add(new SignaturItem { ftSignatureFormat = FORMAT_TEXT, Caption = "Zertifikat-Seriennummer", Data = Serial });
                var response = new ReceiptResponse
                {
                    ftReceiptIdentification = identification,
                    ftSignatures = signatures.ToArray(),
                    ftState = AT,
                    ftStateData = (Request.ftReceiptCase & FLAG_SUBSEQUENT) != 0 ? "Nacherfasst" : null,
                };

                queue.ReceiptCounter = number;
                queue.TurnoverCents = turnover;
                queue.LastJws = signingInput + "." + Base64Url(signature);
                queue.Closed = type == 4;
                queue.Receipts.Add(new Receipt { Number = number, Case = Request.ftReceiptCase, Reference = Request.cbReceiptReference, Moment = Request.cbReceiptMoment, Jws = queue.LastJws, Response = response });
                File.WriteAllText(QueueFile(queue.CashboxId), JsonSerializer.Serialize(queue));
                return response;
            }
        }

        /// <summary>The turnover counter in cents, 8 bytes big-endian, encrypted AES-256-ICM (counter mode) with the
        /// cashbox's key; IV: the first 16 bytes of SHA-256(Kassen-ID + Belegnummer).</summary>
        private static string EncryptTurnover(Queue Queue, string Identification, long Turnover)
        {
            byte[] iv = SHA256.HashData(Encoding.UTF8.GetBytes(Queue.KassenId + Identification)).Take(16).ToArray();
            using (Aes aes = Aes.Create())
            {
                aes.Key = Convert.FromBase64String(Queue.AesKey);
                byte[] keyStream = aes.EncryptEcb(iv, PaddingMode.None);
                byte[] value = BitConverter.GetBytes(Turnover);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(value);
                return Convert.ToBase64String(value.Select((b, i) => (byte)(b ^ keyStream[i])).ToArray());
            }
        }

        /// <summary>The chaining value: the first 8 bytes of SHA-256 of the previous receipt's JWS (compact), or of the
        /// Kassen-ID for the first receipt.</summary>
        private static string ChainValue(string Previous) => Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(Previous)).Take(8).ToArray());

        private static string Base64Url(byte[] Data) => Convert.ToBase64String(Data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        /// <summary>The journal of the receipts whose moment (local time, in ticks) lies in [From, To]: type 0x...01 the
        /// RKSV DEP export (JSON), 0x...00 the queues' state (counters, receipts in the period, the last receipt).</summary>
        public byte[] Journal(long Type, long From, long To)
        {
            lock (m_lock)
            {
                Func<Receipt, bool> inRange = r => r.Moment.ToLocalTime().Ticks >= From && r.Moment.ToLocalTime().Ticks <= To;
                object journal;
                if ((Type & 0xFFFF) == 1)
                    journal = new Dictionary<string, object>
                    {
                        ["Belege-Gruppe"] = new[]
                        {
                            new Dictionary<string, object>
                            {
                                ["Signaturzertifikat"] = Convert.ToBase64String(m_certificate.RawData),
                                ["Zertifizierungsstellen"] = new string[0],
                                ["Belege-kompakt"] = m_queues.Values.SelectMany(q => q.Receipts).Where(inRange).OrderBy(r => r.Moment).Select(r => r.Jws).ToArray(),
                            }
                        }
                    };
                else if ((Type & 0xFFFF) == 0)
                    journal = m_queues.Values.Select(q => new Dictionary<string, object>
                    {
                        ["ftCashBoxID"] = q.CashboxId,
                        ["Kassen-ID"] = q.KassenId,
                        ["Belegzaehler"] = q.ReceiptCounter,
                        ["Umsatzzaehler"] = q.TurnoverCents / 100m,
                        ["Ausser-Betrieb"] = q.Closed,
                        ["Belege-im-Zeitraum"] = q.Receipts.Count(inRange),
                        ["Letzter-Beleg"] = q.Receipts.LastOrDefault()?.Response.ftReceiptIdentification,
                    }).ToArray();
                else
                    journal = new object[0];
                return Encoding.UTF8.GetBytes(JsonSerializer.Serialize(journal, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
            }
        }
    }
}
