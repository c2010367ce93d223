/*
 * Wraps a fiskaltrust cashbox reached over a plain HTTP WCF channel and carries the state of one
 * receipt at a time. A caller connects, collects charge and pay items, signs, then reads the
 * fields copied out of the response. Init clears the per-receipt state and reconnects, and the two
 * Add methods fill the item lists. SignReceipt builds the request through RequestInvoice and hands
 * the response to SetResponse, which fills the signature, header, footer, state and StringsToKnow.
 * Every service call goes through OhneKontext, and a failure in Connect or SignReceipt drops the
 * proxy, so Connected stays false until Connect succeeds again.
 */
using privitix.classes.entity;
using fiskaltrust.ifPOS.v0;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using static fiskaltrust.ifPOS.Utilities;

namespace privitix.classes
{

    public class FiskalTrust
    {

        /// <summary>
        /// Together with RETRY_CONNECT_START this throttles Connect: calls 1 to 5 try to connect,
        /// and after that only every tenth call does (10, 20, 30 and so on).
        /// </summary>
        private const int RETRY_CONNECT_INTERVAL = 10;
        private const int RETRY_CONNECT_START = 6;

        /// <summary>
        /// The WCF channel to the cashbox; null means not connected, and every service method
        /// checks or relies on it being set.
        /// </summary>
        private IPOS proxy;

        private IATSSCD iatSSCD;

        /// <summary>
        /// Appended to the roaming application-data path in QueueAT; the leading and trailing
        /// backslashes make the concatenation produce a proper folder path.
        /// </summary>
        private const string EXPORT_FOLDER = "\\KASSA\\Fiskaltrust\\";

        /// <summary>
        /// The placeholder yyyyMMddHHmmss is replaced textually by the current time in that format,
        /// so each export gets its own timestamped name.
        /// </summary>
        private const string FILE_NAME = "journal_yyyyMMddHHmmss.txt";

        /// <summary>
        /// Null until first use or after Reset; AddChargeItemValues creates it lazily, and
        /// RequestInvoice sends an empty array in its place.
        /// </summary>
        private List<ChargeItem> ChargeItemList { get; set; } = null;

        private List<PayItem> PayItemList { get; set; } = null;

        private ReceiptResponse _receiptData = null;
        private List<StringToKnow> _stringstoknow = new List<StringToKnow>();
        private string _rksvSignature = null;

        public ReceiptResponse ReceiptData => _receiptData;

        /// <summary>
        /// The getter hands out the live list, so a caller holding it sees it emptied in place by
        /// Reset and replaced by a new instance on Init.
        /// </summary>
        public List<StringToKnow> StringsToKnow
        {
            get => _stringstoknow;
            set
            {
                _stringstoknow = value;
            }
        }

        /// <summary>
        /// Converts the stored QR-code signature through the fiskaltrust helper with urlSafe false,
        /// i.e. using the standard rather than the URL-safe alphabet.
        /// </summary>
        public string RKSV_SignatureBase32public
        {
            get
            {
                bool urlSafe = false;
                return fiskaltrust.ifPOS.Utilities.AT_RKSV_Signature_ToBase32(_rksvSignature, urlSafe);
            }
        }

        public string RKSVSignature
        {
            get
            {
                return _rksvSignature;
            }
        }

        private string[] _receiptHeader = null;

        private string[] _receiptFooter = null;

        private string _receiptIdentification = null;

        private Billing.ReceiptCase _receiptCase;

        private string _receiptStateData = null;
        public string ReceiptIdentification
        {
            get
            {
                return _receiptIdentification;
            }
        }

        public string ReceiptHeader
        {
            get
            {
                // Header and footer lines come from the last response; without a signed receipt
                // the property gives an empty string. Example: lines "A" and "B" become "A\nB".
                if (_receiptHeader == null)
                    return string.Empty;
                return string.Join("\n", _receiptHeader);
            }
        }

        private long _receiptState = 0;
        public long ReceiptState
        {
            get
            {
                return _receiptState;
            }
        }

        public string ReceiptStateData
        {
            get
            {
                return _receiptStateData;
            }
        }

        public string ReceiptFooter
        {
            get
            {
                if (_receiptFooter == null)
                    return string.Empty;
                return string.Join("\n", _receiptFooter);
            }
        }

        public int Position { get; set; } = 0;



        public FiskalTrust()
        {
            
        }

        /// <summary>
        /// Only reports that a proxy reference exists, which holds after Connect's echo round trip
        /// succeeded and no later Connect or SignReceipt failed.
        /// </summary>
        public bool Connected
        {
            get
            {
                return proxy != null;
            }
        }

        private int _connectTryCount = 0;
        public void Connect(int MaxReceivedMessageSize = 65536)
        {
            try
            {
                // The counter is incremented on every call, including those skipped by the
                // throttle below, so the throttle counts calls rather than real attempts.
                _connectTryCount++;
                if (_connectTryCount < RETRY_CONNECT_START || _connectTryCount % RETRY_CONNECT_INTERVAL == 0)
                {
                    var endpoint = new EndpointAddress(CashboxUrl);
                    var binding = new BasicHttpBinding(BasicHttpSecurityMode.None);
                    var channelFactory = new ChannelFactory<IPOS>(binding, endpoint);
                    binding.MaxReceivedMessageSize = MaxReceivedMessageSize;
                    proxy = channelFactory.CreateChannel();

                    // A round trip with a fixed text verifies that the service answers and echoes
                    // correctly; any mismatch is treated like a failed connection.
                    string test = "FISKALTRUST CONNECTED";
                    if (test != OhneKontext(() => proxy.Echo(test)))
                    { 
                        Log.LogError("TEST Message not returned", "Fiskaltrust.Connect");
                        proxy = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Fiskaltrust.Connect");
                // Leaving the proxy null on any exception makes Connected false and makes the
                // other service methods skip their calls.
                proxy = null;
            }
        }

        /// <summary>
        /// Ruft den Dienst ohne den SynchronizationContext des Aufrufers auf: Monos WCF-Kanal stellt die
        /// Antwort sonst zuweilen in die Nachrichtenschleife des UI-Threads, der auf sie wartet, und der
        /// Aufruf läuft nach einer Minute ins Timeout.
        /// </summary>
        private static T OhneKontext<T>(Func<T> Aufruf)
        {
            System.Threading.SynchronizationContext kontext = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                return Aufruf();
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(kontext);
            }
        }

        public bool Echo(string Message)
        {
            // Throws if no proxy exists, since the call is made without checking Connected.
            return ( Message == OhneKontext(() => proxy.Echo(Message)) );
        }

        public void Disconnect()
        {
            // Only drops the reference; nothing is closed on the channel here.
            if (Connected)
                proxy = null;
        }

        /// <summary>
        /// Prepares for a new receipt: fresh empty item lists, all response data cleared, and a
        /// Connect call that is still subject to the retry throttle.
        /// </summary>
        public void Init(int MaxReceivedMessageSize = 65536)
        {
            this.Position = 0;
            this.ChargeItemList = new List<ChargeItem>();
            this.PayItemList = new List<PayItem>();
            this._receiptData = null;
            this._rksvSignature = null;
            this._receiptHeader = null;
            this._receiptFooter = null;
            this._receiptState = 0;
            this._receiptStateData = null;
            this._receiptIdentification = null;
            this._stringstoknow = new List<StringToKnow>();
            this.Connect(MaxReceivedMessageSize);
        }

        public int LastStateResult
        {
            get
            {
                // Keeps the low byte of ftState, where the State flags sit. Example: ftState
                // 0x1A04 gives 0x04, i.e. PermanentError.
                return (int)((_receiptState % 0x100));
            }
        }
        /// <summary>
        /// Unlike Init, this sets the item lists to null instead of new lists, clears the
        /// StringsToKnow list in place and does not reconnect.
        /// </summary>
        public void Reset()
        {
            this.Position = 0;
            this.ChargeItemList = null;
            this.PayItemList = null;
            this._receiptData = null;
            this._rksvSignature = null;
            this._receiptHeader = null;
            this._receiptFooter = null;
            this._receiptState = 0;
            this._receiptStateData = null;
            this._receiptIdentification = null;
            this._stringstoknow.Clear();
        }

        public string CashBoxId
        {
            get { return GlobalVars.Setting.FiskalTrustCashboxId; }
        }


        public string CashboxUrl
        {
            get { return GlobalVars.Setting.FiskalTrustCashboxUrl; }
        }








        /// <summary>
        /// A ftChargeItemCase of 0 means "derive from the tax rate" via ChargeItemCaseByTax; any
        /// other value is taken as given.
        /// </summary>
        public void AddChargeItemValues(decimal Pieces, decimal Total, string Description, decimal Tax, long ftChargeItemCase = 0L)
        {
            if (ChargeItemList == null)
                ChargeItemList = new List<ChargeItem>();


            ChargeItem ci = new ChargeItem();
            if (ftChargeItemCase == 0L)
                ci.ftChargeItemCase = ChargeItemCaseByTax(Tax);
            else
                ci.ftChargeItemCase = ftChargeItemCase;

            ci.Quantity = Pieces;
            ci.VATRate = Tax;
            // Total = Tax + NetValue
            // NetValue = Total/(100+tax)*100
            // Tax = Total - Total/(100+tax)*100
            ci.VATAmount = Total - Math.Round(Total / (1 + Tax / 100), 2);
            ci.Amount = Total;
            ci.Description = Description;


            ChargeItemList.Add(ci);
        }

        public void AddPayItemValues(decimal Amount, string Description, long ftPayItemCase = 4707387510509010944L)
        {
            if (PayItemList == null)
                PayItemList = new List<PayItem>();


            PayItem pi = new PayItem();
            pi.Amount = Amount;
            pi.Description = Description;
            // Pay items are always sent with quantity 1; the whole payment sits in Amount.
            pi.Quantity = 1;
            pi.ftPayItemCase = ftPayItemCase;

            PayItemList.Add(pi);
        }



        public ReceiptRequest RequestInvoice(long InvoiceNumber, long ReceiptCase = 4707387510509010944L, string POS = null, DateTime? ReceiptDate = null)
        {
            // A missing receipt date means now; either way it is sent as UTC.
            if (ReceiptDate == null)
                ReceiptDate = DateTime.Now;

            if (POS == null)
                POS = GlobalVars.Setting.POSNR.ToString();

            return new ReceiptRequest()
            {
                ftCashBoxID = CashBoxId,
                cbTerminalID = GlobalVars.Setting.POSNR.ToString(),
                ftReceiptCase = ReceiptCase,
                cbReceiptReference = InvoiceNumber.ToString(),
                cbReceiptMoment = ReceiptDate.Value.ToUniversalTime(),
                cbChargeItems = ChargeItemList == null ? new ChargeItem[] { } : ChargeItemList.ToArray(),
                cbPayItems = PayItemList == null ? new PayItem[] { } : PayItemList.ToArray()
            };
        }
        public void SignReceipt(long InvoiceNumber, long ReceiptCase = 4707387510509010944L, string POS = null, DateTime? ReceiptDate = null)
        {
            try
            {
                if (proxy != null)
                {
                    // The case is stored before signing because SetResponse chooses its captions
                    // from it.
                    _receiptCase = (Billing.ReceiptCase)ReceiptCase;
                    // If Sign throws, the assignment never happens and _receiptData keeps its
                    // earlier value; SetResponse is skipped too.
                    _receiptData = OhneKontext(() => proxy.Sign(RequestInvoice(InvoiceNumber, ReceiptCase, POS, ReceiptDate)));
                    SetResponse();
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Fiskaltrust.SignReceipt");
                proxy = null;
            }
        }

        /// <summary>
        /// Copies the response into the fields behind the public properties. For Null, Start,
        /// Month, Year and Close receipts it adds a title and the POS identification number;
        /// Training and Cancel get only a title.
        /// </summary>
        public void SetResponse()
        {

            if (_receiptData != null)
            {
                if (_receiptCase == Billing.ReceiptCase.Null)
                {
                    _stringstoknow.Add(new entity.StringToKnow("Nullbeleg", ""));
                    _stringstoknow.Add(new entity.StringToKnow("Kassenidentifikationsnummer", GlobalVars.Setting.PosIdentificationNr, Format.Text));
                }
                else if (_receiptCase == Billing.ReceiptCase.Start)
                {
                    _stringstoknow.Add(new entity.StringToKnow("Inbetriebnahme-Beleg", ""));
                    _stringstoknow.Add(new entity.StringToKnow("Kassenidentifikationsnummer", GlobalVars.Setting.PosIdentificationNr, Format.Text));
                }
                else if (_receiptCase == Billing.ReceiptCase.Month)
                {
                    _stringstoknow.Add(new entity.StringToKnow("Monats-Beleg", ""));
                    _stringstoknow.Add(new entity.StringToKnow("Kassenidentifikationsnummer", GlobalVars.Setting.PosIdentificationNr, Format.Text));
                }
                else if (_receiptCase == Billing.ReceiptCase.Year)
                {
                    _stringstoknow.Add(new entity.StringToKnow("Jahres-Beleg", ""));
                    _stringstoknow.Add(new entity.StringToKnow("Kassenidentifikationsnummer", GlobalVars.Setting.PosIdentificationNr, Format.Text));
                }
                else if (_receiptCase == Billing.ReceiptCase.Training)
                {
                    _stringstoknow.Add(new entity.StringToKnow("Trainings-Beleg", ""));
                }
                else if (_receiptCase == Billing.ReceiptCase.Cancel)
                {
                    _stringstoknow.Add(new entity.StringToKnow("Storno-Beleg", ""));
                }
                else if (_receiptCase == Billing.ReceiptCase.Close)
                {
                    _stringstoknow.Add(new entity.StringToKnow("Außerbetriebnahme-Beleg", ""));
                    _stringstoknow.Add(new entity.StringToKnow("Kassenidentifikationsnummer", GlobalVars.Setting.PosIdentificationNr, Format.Text));
                }
                foreach (SignaturItem si in _receiptData.ftSignatures)
                {
                    // Only the first QR-code signature becomes the RKSV signature; further QR
                    // codes and every other format fall through to the else branch.
                    if (si.ftSignatureFormat == (long)Format.QRCode && string.IsNullOrEmpty(_rksvSignature))
                    {
                        _rksvSignature = si.Data;
                    }
                    else
                    {
                        // Non-QR signatures are shown only on the special receipts; on ordinary,
                        // Training or Cancel receipts they are not added.
                        if (_receiptCase == Billing.ReceiptCase.Start || _receiptCase == Billing.ReceiptCase.Close || _receiptCase == Billing.ReceiptCase.Year || _receiptCase == Billing.ReceiptCase.Month || _receiptCase == Billing.ReceiptCase.Null)
                            _stringstoknow.Add(new entity.StringToKnow(si.Caption, si.Data, (Format)si.ftSignatureFormat));
                    }
                }
                _receiptHeader = _receiptData.ftReceiptHeader;
                _receiptFooter = _receiptData.ftReceiptFooter;
                // ftState keeps the full value; LastStateResult reduces it to the low byte.
                _receiptState = _receiptData.ftState;
                _receiptStateData = _receiptData.ftStateData;
                _receiptIdentification = _receiptData.ftReceiptIdentification;
            }
        }



        /// <summary>
        /// Returns the journal for the given range as raw bytes, with the DateTime values passed as
        /// ticks; null when not connected or when the call or the copy fails.
        /// </summary>
        public byte[] RKSVDEPExport(DateTime Start, DateTime End)
        {
            try
            {
                if (proxy != null)
                {
                    Stream stream = OhneKontext(() => proxy.Journal((long)4707387510509010945L, Start.Ticks, End.Ticks));
                    MemoryStream streamBinary = new MemoryStream();
                    stream.CopyTo(streamBinary);
                    return streamBinary.ToArray();
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "FiskalTrust.RKSVDEPExport");
                return null;
            }
        }

        /// <summary>
        /// Writes the journal of the last seven days in append mode to a timestamped file and
        /// returns its text.
        /// </summary>
        public string QueueAT()
        {
            string exportFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA" + EXPORT_FOLDER;
            string filename = FILE_NAME.Replace("yyyyMMddHHmmss", DateTime.Now.ToString("yyyyMMddHHmmss"));
            string content;
            Directory.CreateDirectory(exportFolder);
            StreamWriter wt = new StreamWriter(exportFolder + filename, true);
            // The folder and an empty file are created even when there is no service, and "NO
            // SERVICE" is returned instead of the journal.
            if (proxy == null)
            {
                wt.Close();
                return "NO SERVICE";
            }
            // Exceptions from the journal call or from reading are not caught here and reach the
            // caller.
            StreamReader sr = new StreamReader(OhneKontext(() => proxy.Journal((long)4707387510509010944L, DateTime.Now.AddDays(-7).Ticks, DateTime.Now.Ticks)));
            content = sr.ReadToEnd();
            wt.Write(content);
            wt.Close();
            sr.Close();

            return content;
        }

        /// <summary>
        /// Looks up the fiskaltrust case for a tax rate and country in the country tax list. First
        /// throws when nothing matches, and the catch turns that, or any other lookup error, into
        /// the fixed fallback case.
        /// </summary>
        public long ChargeItemCaseByTax(decimal Tax, string Country = "AT")
        {
            try
            {
                return GlobalVars.DataBase.CountryTaxList.First(c => c.Tax == Tax && c.Country == Country).FTChargeItemCase;
            }
            catch
            {
                return 4707387510509010944L;
            }
        }

        /// <summary>
        /// Sends a protocol-only receipt with no items; the response is discarded.
        /// </summary>
        public void LogProtocol(string CaseData)
        {
            long Case = (long)4707387510509010957;
            if (proxy != null)
            {
                ReceiptRequest receiptRequest = new ReceiptRequest()
                {
                    ftCashBoxID = CashBoxId,
                    cbTerminalID = GlobalVars.Setting.POSNR.ToString(),
                    ftReceiptCase = Case,
                    ftReceiptCaseData = JsonConvert.SerializeObject(CaseData),
                    cbReceiptReference = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                    cbReceiptMoment = DateTime.Now.ToUniversalTime(),
                    cbChargeItems = new ChargeItem[] { },
                    cbPayItems = new PayItem[] { }
                };
                OhneKontext(() => proxy.Sign(receiptRequest));
            }

        }

        public bool InvoiceIsSigned(long InvoiceNumber)
        {
            return (false);

        }

        public static void RestartService()
        {
            // The Windows service name is "fiskaltrust-" followed by the configured cashbox ID.
            privitix.classes.Utils.RestartService("fiskaltrust-" + GlobalVars.Setting.FiskalTrustCashboxId, 120000);
        }

        /// <summary>
        /// Values match SignaturItem.ftSignatureFormat; SetResponse casts between the two, and
        /// QRCode selects the RKSV signature.
        /// </summary>
        public enum Format : long
        {
            Unknown = 0,
            Text = 1,
            Link = 2,
            QRCode = 3,
            Code128 = 4,
            OCR_A = 5,
            PDF417 = 6,
            DataMatrix = 7,
            AZTEC = 8,
            EAN8 = 9,
            EAN13 = 10,
            UPC_A = 11,
            Code39 = 12

        };

        public enum CardState : long
        {
            OK = 0,
            NoReaderFound = 1,
            NoCardFound = 2,
            TestsuccessFull = 3,
            ServiceNotRunning = 99
        }

        /// <summary>
        /// Searches every PC/SC reader for the card whose certificate serial matches the configured
        /// SerialNumberOfSignature. The first match returns OK; no readers gives NoReaderFound; no
        /// match or any exception gives NoCardFound.
        /// </summary>
        public CardState GetCardState()
        {
            try
            {
                using (var ctx = PCSC.ContextFactory.Instance.Establish(PCSC.SCardScope.System))
                {
                    
                    // Obtaining reader names from OS.
                    var readerNames = ctx.GetReaders();

                    if (NoReaderFound(readerNames))
                        return CardState.NoReaderFound;

                    // Traversing list of readers.
                    foreach (var readerName in readerNames)
                    {
                        // releaseContextOnDispose false keeps the shared context alive for the
                        // next reader; the outer using releases it at the end.
                        using (var isoReader = new PCSC.Iso7816.IsoReader(
                                    context: ctx,
                                    readerName: readerName,
                                    mode: PCSC.SCardShareMode.Shared,
                                    protocol: PCSC.SCardProtocol.Any,
                                    releaseContextOnDispose: false))
                        {
                            Log.LogInfo("Trying to connect to reader " + readerName, "Fiskaltrust.GetCardState");

                            var card = Cashregister.Smartcard.CashRegisterSmartCardFactory.createInstance(isoReader);

                            card.readCIN();


                            card.readCertificateSerialDecimal();

                            // The serial is compared as "0x" plus hex digits, case-insensitively.
                            // Example: hex 1A2B matches a configured "0X1a2b".
                            string serialnumber = "0x" + card.readCertificateSerialHex();

                            if ( serialnumber.ToLower() == GlobalVars.Setting.SerialNumberOfSignature.ToLower() )
                            {
                                // Disconnecting with Reset leaves the card in a fresh state for
                                // the next user of the reader.
                                isoReader.Disconnect(PCSC.SCardReaderDisposition.Reset);
                                return CardState.OK;
                            }
                            isoReader.Disconnect(PCSC.SCardReaderDisposition.Reset);
                        }

                    }
                    return CardState.NoCardFound;
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Fiskaltrust.GetCardState");
                return CardState.NoCardFound;
            }

        }
        /// <summary>
        /// Null or an empty collection both count as no reader.
        /// </summary>
        private static bool NoReaderFound(System.Collections.Generic.ICollection<string> readerNames) => readerNames == null || readerNames.Count < 1;
            private static string CardAtr(byte[] atr)
            {
            if (atr == null || atr.Length == 0)
                return string.Empty;

            // Formats bytes as dash-separated hex, e.g. 3B 9F becomes "3B-9F"; null or empty gives
            // an empty string.
            return BitConverter.ToString(atr);
        }

        /// <summary>
        /// Bit flags held in the low byte of ftState; several can be set at once, e.g. 0x11
        /// combines OutOfOrder and MonthlyReport.
        /// </summary>
        public enum State : long
        {
            OK = 0,
            OutOfOrder = 0x01,
            TemporaryError = 0x02,
            PermanentError = 0x04,
            SubsequentEntryActive = 0x08,
            MonthlyReport = 0x10,
            YearlyReport = 0x20,
            Message = 0x80
        };
    }

    
}
