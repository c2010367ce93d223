/*
 * Puts many card readers and payment terminals behind one WinForms control: the host sets type and
 * the settings properties, then calls Init (directly or through Running) to build the one driver
 * for that type. ReadCard, decrease, increase, writevalue and DayClose switch on the same type and
 * copy the driver's results into fields the host reads (IDNR, Amount, receipts, PaymentResult).
 * Terminal payments run through Pay, which starts the driver call and then blocks on
 * m_paymentFinished until the driver's PaymentFinished event hands the result to
 * OnPaymentFinished. Every operation except CancelPayment, the CoinwayPay getters and ClearAll
 * calls Init first when the control is not running.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using cardsandkeys.classes;

namespace cardsandkeys
{
    /// <summary>
    /// Steuerelement für Kundenkarte, Anmeldekarte und Zahlungsterminal: wählt den Treiber, den der Kartentyp
    /// (type) nennt, reicht dessen Ereignisse weiter und hält die Werte, die die Kasse liest (IDNR, Amount, Belege,
    /// Zustände). Beträge an increase, decrease und writevalue sind Cent, Amount ist Euro.
    /// Die Zeilen Line1 und Line2 zeigt das Steuerelement an.
    /// </summary>
    public class ucCardsAndKeys : UserControl
    {
        #region Delegates und Ereignisse

        /// <summary>
        /// Each handler type gets the control itself as sender. The driver events wired in Init are
        /// re-raised through these, so the host sees one sender whatever the card type.
        /// </summary>
        public delegate void IDNRChangedEventHandler(object sender, IDNRChangedEventArgs e);
        public delegate void StateChangeEventHandler(object sender, StateChangeEventArgs e);
        public delegate void DisplayEventHandler(object sender, DisplayEventArgs e);
        public delegate void TransactionStateChangedEventHandler(object sender, TransactionStateChangeEventArgs e);

        /// <summary>
        /// Raised only by the IDNR setter, and only when the normalized number actually differs
        /// from the stored one.
        /// </summary>
        public event IDNRChangedEventHandler IDNRChanged;
        public event StateChangeEventHandler StateChange;
        public event DisplayEventHandler Display;
        public event TransactionStateChangedEventHandler TransactionStateChanged;

        #endregion

        #region Felder

        /// <summary>
        /// Längste Wartezeit auf das Ergebnis eines Terminals in Sekunden.
        /// </summary>
        private const int MAX_WAIT_SECONDS = 300;

        /// <summary>
        /// Starts as unknown, which Init creates no driver for. ReadCard then returns without
        /// touching IDNR, and decrease and increase throw.
        /// </summary>
        private CardType m_type = CardType.unknown;
        /// <summary>
        /// Set to true at the end of Init and to false by every Close. The card operations use it
        /// to decide whether to run Init first.
        /// </summary>
        private bool m_running;
        private string m_idnr = "";
        private decimal m_amount;
        /// <summary>
        /// Stays at DateTime.MinValue until IDNR is assigned for the first time. After that it
        /// records every assignment, including ones that do not change the number.
        /// </summary>
        private DateTime m_lastChange = DateTime.MinValue;
        private string m_line1 = "";
        private string m_line2 = "";
        private string m_logPath = "";

        private string m_customerReceipt;
        private string m_merchantReceipt;
        private string m_endOfDayText;
        private string m_transactionId;
        private bool m_terminalSignature;
        /// <summary>
        /// Filled by OnPaymentFinished from the driver's thread, or by TakeResult. Pay sets it to
        /// null before each start, so an old result is never read as the new one.
        /// </summary>
        private CardPaymentResult m_paymentResult;
        /// <summary>
        /// Signalled by OnPaymentFinished and waited on by Pay. As an AutoResetEvent it goes back
        /// to unsignalled when WaitOne returns, and Pay also resets it before starting.
        /// </summary>
        private readonly AutoResetEvent m_paymentFinished = new AutoResetEvent(false);

        // Treiber: es ist immer nur der des eingestellten Kartentyps angelegt
        private file m_file;
        private mifare m_mifare;
        private kaufmann m_kaufmann;
        private IFReader m_ifReader;
        private funcomdll32 m_funcom;
        private Braincon m_braincon;
        private winscarddll m_winscard;
        private MProtocoll m_mprotocol;
        private GatWriter m_gatWriter;
        private KT2 m_kt2;
        private nfc m_nfc;
        private EvisLegic m_evisLegic;
        private EvisLegic5 m_evisLegic5;
        private MicrosensysLegic m_microsensys;
        private EPS42 m_eps42;
        private Addimat m_addimat;
        private AddimatCom m_addimatCom;
        private Gmmc m_gmmc;
        private UnitedAccess m_unitedAccess;
        private Ventopay m_ventopay;
        private TimApi m_timApi;
        private HobexApi m_hobex;
        private CardCompleteApi m_cardComplete;
        private TestTerminal m_testTerminal;
        private BlueCode m_blueCode;
        private CoinwayPay m_coinwayPay;

        #endregion

        /// <summary>
        /// Only the initial size is set here. Nothing connects to hardware until Init.
        /// </summary>
        public ucCardsAndKeys()
        {
            this.Size = new Size(225, 69);
        }

        #region Eigenschaften

        /// <summary>
        /// The card type chooses both the driver Init builds and the branch each operation takes.
        /// </summary>
        public CardType type
        {
            get { return m_type; }
            set
            {
                // Assigning the same type again does nothing. A different type first discards the
                // current driver with Close(true), so the next Init builds one for the new type
                // instead of reusing the old object.
                if (value != m_type)
                {
                    Close(true);
                    m_type = value;
                }
            }
        }

        /// <summary>
        /// true startet den Leser bzw. das Terminal (Init), false schließt ihn.
        /// </summary>
        public bool Running
        {
            get { return m_running; }
            // Setting true again restarts the driver, because Init itself begins with Close(true).
            // Setting false calls Close(false), which stops the driver but keeps the object.
            set
            {
                if (value)
                    Init();
                else
                    Close(false);
            }
        }

        public string IDNR
        {
            get { return m_idnr; }
            set
            {
                // Null is stored as "", so comparisons and IDNRChanged never see null.
                string idnr = value ?? "";
                // The timestamp moves on every assignment, even when the number is unchanged.
                // Re-reading the same card therefore still updates LastChange.
                m_lastChange = DateTime.Now;
                if (idnr != m_idnr)
                {
                    m_idnr = idnr;
                    IDNRChanged?.Invoke(this, new IDNRChangedEventArgs(m_idnr));
                }
            }
        }

        /// <summary>
        /// Guthaben der Karte in Euro, wie zuletzt gelesen oder gebucht.
        /// </summary>
        public decimal Amount
        {
            get { return m_amount; }
            set { m_amount = value; }
        }

        public DateTime LastChange
        {
            get { return m_lastChange; }
        }

        public string Line1
        {
            get { return m_line1; }
            // Invalidate makes the control repaint, and OnPaint draws both lines centred.
            set { m_line1 = value ?? ""; Invalidate(); }
        }

        public string Line2
        {
            get { return m_line2; }
            set { m_line2 = value ?? ""; Invalidate(); }
        }

        public string LogPath
        {
            get { return m_logPath; }
            set { m_logPath = value ?? ""; }
        }

        /// <summary>
        /// These plain settings are only copied into the driver inside Init. Changing one while the
        /// control is running has no effect until the next Init.
        /// </summary>
        public short ComPort { get; set; } = 1;
        public string Setting { get; set; } = "9600,n,8,1";
        public string Header { get; set; } = "";
        public string CardName { get; set; }
        public string Section { get; set; } = "01";
        public string PassWord { get; set; } = "";
        public string BarCode { get; set; } = "";
        public string Prefix { get; set; } = "";
        public string Suffix { get; set; } = "";
        public short StartString { get; set; }
        public short LengthString { get; set; }
        public int TimeOut { get; set; } = 20;
        public int WaitMS { get; set; } = 100;
        public byte MaxErrorCount { get; set; } = 10;
        public bool ReadSerial { get; set; }
        public bool ReverseSerial { get; set; } = true;
        public bool QuickMode { get; set; }
        public bool AllowDayClose { get; set; }
        public bool detaillogging { get; set; }
        public string TerminalIP { get; set; } = "127.0.0.1";
        public int TerminalPort { get; set; }
        public string PepperShop { get; set; }
        public string PepperCompany { get; set; }
        public ushort PepperLanguage { get; set; } = 1;
        public string PepperReceiptFormat { get; set; }
        public uint PepperCashRegisterNumber { get; set; } = 1;
        public ushort PepperTerminalType { get; set; }

        /// <summary>
        /// Prüft bei increase und decrease von Guthabenkarten, dass das neue Guthaben zwischen minAmount und
        /// maxAmount (Euro, wie die Einstellungen MinCardAmount und MaxCardAmount) liegt.
        /// </summary>
        public bool CheckAmount { get; set; } = true;
        /// <summary>
        /// maxAmount and minAmount are whole Euro. Init and CheckNewBalance multiply them by 100 to
        /// get cents, so the default 10000 becomes 1000000 cents.
        /// </summary>
        public int maxAmount { get; set; } = 10000;
        public int minAmount { get; set; }

        /// <summary>
        /// Die gelesene Kartennummer ist hexadezimal und wird dezimal abgelegt.
        /// </summary>
        public bool ConvertHexToDecimal { get; set; }
        /// <summary>
        /// Die gelesene Kartennummer ist dezimal und wird hexadezimal abgelegt.
        /// </summary>
        public bool ConvertDecimalToHex { get; set; }
        /// <summary>
        /// Die gelesene Nummer ist ein Wiegand-26-Bit-Wert; abgelegt wird sie ohne die beiden Paritätsbits.
        /// </summary>
        public bool TransformFrom26Bit { get; set; }
        /// <summary>
        /// Wie TransformFrom26Bit, längere Werte gelten als Wiegand 37 Bit.
        /// </summary>
        public bool TransformFrom2637Bit { get; set; }

        /// <summary>
        /// Passed to the terminals as the receipt or invoice reference for each payment, credit and
        /// reversal. The NFC reader gets it cast to int.
        /// </summary>
        public long InvoiceNr { get; set; }
        /// <summary>
        /// increase reads this once and then empties it for the terminal types, so each reference
        /// applies to exactly one booking.
        /// </summary>
        public string ReferencingInvoiceNumber { get; set; } = "";
        public DateTime OriginalTrxDate { get; set; } = DateTime.Today;

        public string CustomerReceipt
        {
            get { return m_customerReceipt; }
            set { m_customerReceipt = value; }
        }

        public string MerchantReceipt
        {
            get { return m_merchantReceipt; }
            set { m_merchantReceipt = value; }
        }

        public string EndOfDayText
        {
            get { return m_endOfDayText; }
            set { m_endOfDayText = value; }
        }

        public CardPaymentResult PaymentResult
        {
            get { return m_paymentResult; }
            set { m_paymentResult = value; }
        }

        public string TransactionId
        {
            get { return m_transactionId; }
        }

        public bool TerminalSignature
        {
            get { return m_terminalSignature; }
        }

        /// <summary>
        /// Letzte Antwort des NFC-Lesers (Transaktionsnummer der Zahlung).
        /// </summary>
        public string LastReturnMessage
        {
            // Without an NFC driver (other types, or after Close(true)) this returns "" instead of
            // touching a null field.
            get { return m_nfc != null ? m_nfc.LastReturnMessage : ""; }
        }

        /// <summary>
        /// Nur das card complete Terminal kann den letzten Beleg wiederholen.
        /// </summary>
        public bool RepeatSupported
        {
            // Depends only on the type, not on whether the driver has been created yet.
            get { return m_type == CardType.cardcomplete; }
        }

        #endregion

        #region Öffentliche Methoden

        /// <summary>
        /// Kartentyp aus dem Namen der Einstellung (Groß-/Kleinschreibung egal); unbekannte Namen ergeben unknown.
        /// </summary>
        public CardType TypeFromString(string Name)
        {
            // Surrounding spaces are trimmed and case is ignored, so " NFC " yields CardType.nfc.
            // Null, empty or unmatched names yield unknown.
            CardType result;
            if (!string.IsNullOrEmpty(Name) && Enum.TryParse(Name.Trim(), true, out result))
                return result;
            return CardType.unknown;
        }

        /// <summary>
        /// Legt den Treiber des Kartentyps an, übergibt ihm die Einstellungen und startet ihn. Ein leerer LogPath
        /// schaltet das Protokoll ab (Treiber, die keinen leeren Pfad annehmen, bekommen ihn dann nicht).
        /// </summary>
        public void Init()
        {
            // Closing first means Init can be called repeatedly. Any previous driver is shut down
            // and dropped before its replacement is built.
            Close(true);
            // Types without a case here create no driver but still end with m_running true. Their
            // IDNR comes from the host, as ReadCard's default branch expects.
            switch (m_type)
            {
                case CardType.file:
                    m_file = new file { FileName = Setting, StartString = StartString, LengthString = LengthString, TimeOut = TimeOut };
                    break;
                case CardType.mifare:
                case CardType.mifaresection:
                    // For mifaresection the Section setting also becomes the section ID. Plain
                    // mifare always uses "00".
                    m_mifare = new mifare { ComPort = ComPort, Setting = Setting, PassWord = PassWord, WaitMS = WaitMS, Section = Section, SectionID = m_type == CardType.mifaresection ? Section : "00" };
                    m_mifare.SerialPort = new System.IO.Ports.SerialPort();
                    break;
                case CardType.kaufmann:
                    m_kaufmann = new kaufmann { ComPort = ComPort, Setting = Setting };
                    break;
                case CardType.interflex:
                    m_ifReader = new IFReader { ComPort = ComPort };
                    break;
                case CardType.gantner:
                    m_funcom = new funcomdll32 { ComPort = ComPort };
                    m_funcom.Setting(Setting);
                    m_funcom.HeaderData(Header);
                    break;
                case CardType.braincon:
                    m_braincon = new Braincon { ComPort = ComPort };
                    break;
                case CardType.omnikey:
                    m_winscard = new winscarddll { ReverseSerial = ReverseSerial };
                    break;
                case CardType.mprotocol:
                    // PassWord is split at commas into the access-key array, so "a,b" gives two
                    // keys. Section must be numeric for Convert.ToUInt32 ("01" becomes block 1),
                    // otherwise Init throws a FormatException before the reader is initialized.
                    m_mprotocol = new MProtocoll { ComPort = ComPort, AccessKeys = PassWord.Split(','), ReadSerial = ReadSerial, ReverseSerial = ReverseSerial, Line1 = Line1, Line2 = Line2, Block = Convert.ToUInt32(Section) };
                    m_mprotocol.InitializeReader();
                    break;
                case CardType.gatwriter:
                    m_gatWriter = new GatWriter { ReaderType = Setting, Block = Convert.ToUInt32(Section), MasterKey = PassWord };
                    m_gatWriter.InitializeReader();
                    break;
                case CardType.kt2:
                    // Euro limits become cents here. For example, maxAmount 100 and minAmount 0
                    // give MaxAmount 10000 and MinAmount 0.
                    m_kt2 = new KT2 { ComPort = ComPort, MaxAmount = maxAmount * 100, MinAmount = minAmount * 100 };
                    break;
                case CardType.nfc:
                    m_nfc = new nfc { ComPort = ComPort, Setting = Setting, WaitMS = WaitMS, TimeOut = TimeOut, MaxAmount = maxAmount * 100, MaxError = MaxErrorCount, LogPath = m_logPath };
                    m_nfc.InitializeReader();
                    break;
                case CardType.evislegic:
                    m_evisLegic = new EvisLegic { ComPort = ComPort, Setting = Setting, WaitMS = WaitMS, TimeOut = TimeOut, MaxAmount = maxAmount * 100, MaxError = MaxErrorCount, ReadSerial = ReadSerial, ReverseSerial = ReverseSerial, LogPath = m_logPath };
                    m_evisLegic.InitializeReader();
                    break;
                case CardType.evislegic5:
                    m_evisLegic5 = new EvisLegic5 { ComPort = ComPort, Setting = Setting, WaitMS = WaitMS, TimeOut = TimeOut, MaxAmount = maxAmount * 100, MaxError = MaxErrorCount, ReadSerial = ReadSerial, ReverseSerial = ReverseSerial, LogPath = m_logPath };
                    m_evisLegic5.InitializeReader();
                    break;
                case CardType.microsensyslegic:
                    m_microsensys = new MicrosensysLegic { ComPort = ComPort, Length = LengthString, Header = Header };
                    m_microsensys.SetSegmentStamp(Section);
                    m_microsensys.InitializeReader();
                    break;
                case CardType.eps42:
                    m_eps42 = new EPS42 { ComPort = ComPort, Setting = Setting, LogPath = m_logPath, CardWait = WaitMS };
                    // These lambdas re-raise the driver's events with the control as sender. They
                    // are attached before Init so events from start-up are not missed.
                    m_eps42.Display += (s, e) => OnDisplay(e);
                    m_eps42.StateChange += (s, e) => StateChange?.Invoke(this, e);
                    m_eps42.Init();
                    break;
                case CardType.addimat:
                    m_addimat = new Addimat { ComPort = ComPort, Setting = Setting, MaxErrorCount = MaxErrorCount, LogPath = m_logPath };
                    m_addimat.InitializeReader();
                    break;
                case CardType.addimatcom:
                    m_addimatCom = new AddimatCom { ComPort = ComPort, Setting = Setting, MaxErrorCount = MaxErrorCount, LogPath = m_logPath };
                    m_addimatCom.InitializeReader();
                    break;
                case CardType.gmmc:
                    m_gmmc = new Gmmc { ComPort = ComPort, Setting = Setting, MaxErrorCount = MaxErrorCount, ReverseSerial = ReverseSerial, LogPath = m_logPath };
                    m_gmmc.InitializeReader();
                    break;
                case CardType.unitedaccess:
                    m_unitedAccess = new UnitedAccess { ComPort = ComPort, Setting = Setting, MaxErrorCount = MaxErrorCount, ReverseSerial = ReverseSerial, WaitMS = WaitMS, LengthString = LengthString, LogPath = m_logPath };
                    m_unitedAccess.InitializeReader();
                    break;
                case CardType.ventopay:
                    m_ventopay = new Ventopay { LogPath = m_logPath };
                    m_ventopay.Init();
                    break;
                case CardType.tim:
                    // A missing PepperShop becomes "" for the terminal ID. The cash register
                    // number is narrowed from uint to ushort.
                    m_timApi = new TimApi { ComPort = ComPort, TerminalIp = TerminalIP, TerminalPort = TerminalPort, TerminalId = PepperShop ?? "", Language = PepperLanguage, CashRegisterNumber = (ushort)PepperCashRegisterNumber };
                    // Only a non-empty LogPath is handed over. With an empty path the driver keeps
                    // whatever log path it already had.
                    if (m_logPath.Length > 0)
                        m_timApi.LogPath = m_logPath;
                    m_timApi.Display += (s, e) => OnDisplay(e);
                    // Completion events from the terminal go to OnPaymentFinished, which releases
                    // the Pay call waiting on m_paymentFinished.
                    m_timApi.PaymentFinished += (s, e) => OnPaymentFinished(e.CardPaymentResult);
                    m_timApi.Init();
                    break;
                case CardType.hobexapi:
                    m_hobex = new HobexApi { ComPort = ComPort, TerminalIp = TerminalIP, TerminalPort = TerminalPort, TerminalId = PepperShop ?? "", Password = PassWord, SelectedProtocol = PepperTerminalType };
                    if (m_logPath.Length > 0)
                        m_hobex.LogPath = m_logPath;
                    m_hobex.Display += (s, e) => OnDisplay(e);
                    m_hobex.PaymentFinished += (s, e) => OnPaymentFinished(e.CardPaymentResult);
                    m_hobex.Init();
                    break;
                case CardType.cardcomplete:
                    // The cash register number is passed as text for the POS ID.
                    m_cardComplete = new CardCompleteApi { TerminalIp = TerminalIP, TerminalPort = TerminalPort, PosId = PepperCashRegisterNumber.ToString() };
                    if (m_logPath.Length > 0)
                        m_cardComplete.LogPath = m_logPath;
                    m_cardComplete.Display += (s, e) => OnDisplay(e);
                    m_cardComplete.PaymentFinished += (s, e) => OnPaymentFinished(e.CardPaymentResult);
                    m_cardComplete.Init();
                    break;
                case CardType.test:
                case CardType.demo:
                    m_testTerminal = new TestTerminal { LogPath = m_logPath };
                    m_testTerminal.Display += (s, e) => OnDisplay(e);
                    m_testTerminal.PaymentFinished += (s, e) => OnPaymentFinished(e.CardPaymentResult);
                    m_testTerminal.Init();
                    break;
                case CardType.bluecode:
                case CardType.Paybox:
                    // bluecode and Paybox share this driver; only the type value differs.
                    m_blueCode = new BlueCode { User = Header, Password = PassWord, Branch = PepperShop, Terminal = PepperCashRegisterNumber };
                    if (m_logPath.Length > 0)
                        m_blueCode.LogPath = m_logPath;
                    if (!string.IsNullOrEmpty(PepperCompany))
                        m_blueCode.Company = PepperCompany;
                    if (TerminalIP != null && TerminalIP.StartsWith("http"))
                        m_blueCode.Url = TerminalIP;
                    m_blueCode.Display += (s, e) => OnDisplay(e);
                    m_blueCode.TransactionStateChanged += (s, e) => TransactionStateChanged?.Invoke(this, e);
                    m_blueCode.PaymentFinished += (s, e) => OnPaymentFinished(e.CardPaymentResult);
                    m_blueCode.Init();
                    break;
                case CardType.coinwaypay:
                    // No PaymentFinished handler is attached for this driver. decrease starts its
                    // payment and returns straight away, and the state is then polled with
                    // GetPaymentState.
                    m_coinwayPay = new CoinwayPay { WalletId = PepperShop, User = Header, Password = PassWord, ReferencePrefix = Prefix };
                    if (m_logPath.Length > 0)
                        m_coinwayPay.LogPath = m_logPath;
                    m_coinwayPay.Display += (s, e) => OnDisplay(e);
                    m_coinwayPay.TransactionStateChanged += (s, e) => TransactionStateChanged?.Invoke(this, e);
                    m_coinwayPay.Init();
                    break;
            }
            // Set last, so a constructor or driver Init that throws leaves the control marked as
            // not running and the next operation tries Init again.
            m_running = true;
        }

        /// <summary>
        /// Schließt den Treiber; mit Dispose wird er verworfen und beim nächsten Init neu angelegt.
        /// </summary>
        public void Close(bool Dispose = true)
        {
            // Cleared first, so even a driver Close that throws leaves the control marked as not
            // running.
            m_running = false;
            if (m_gatWriter != null) m_gatWriter.CloseReader();
            // The NFC driver is disposed even when Dispose is false, while its field stays set
            // until Dispose is true.
            if (m_nfc != null) m_nfc.Dispose();
            if (m_evisLegic != null) m_evisLegic.CloseReader();
            if (m_evisLegic5 != null) m_evisLegic5.CloseReader();
            if (m_microsensys != null) m_microsensys.CloseReader();
            if (m_eps42 != null) m_eps42.Close();
            if (m_addimat != null) m_addimat.Close();
            if (m_addimatCom != null) m_addimatCom.Close();
            if (m_gmmc != null) m_gmmc.Close();
            if (m_unitedAccess != null) m_unitedAccess.Close();
            // The Dispose flag is passed through only to these two drivers. The others get the
            // same call whether or not the object will be dropped.
            if (m_timApi != null) m_timApi.Close(Dispose);
            if (m_cardComplete != null) m_cardComplete.Close(Dispose);
            if (m_testTerminal != null) m_testTerminal.Close();
            if (m_blueCode != null) m_blueCode.Close();
            // Only with Dispose do the fields go to null. With false the objects stay, and the
            // next Init (which always calls Close(true)) drops them anyway.
            if (Dispose)
            {
                m_file = null; m_mifare = null; m_kaufmann = null; m_ifReader = null; m_funcom = null; m_braincon = null;
                m_winscard = null; m_mprotocol = null; m_gatWriter = null; m_kt2 = null; m_nfc = null; m_evisLegic = null; m_evisLegic5 = null;
                m_microsensys = null; m_eps42 = null; m_addimat = null; m_addimatCom = null; m_gmmc = null; m_unitedAccess = null;
                m_ventopay = null; m_timApi = null; m_hobex = null; m_cardComplete = null; m_testTerminal = null; m_blueCode = null;
                m_coinwayPay = null;
            }
        }

        /// <summary>
        /// Liest die Karte: Kartennummer nach IDNR (umgeformt wie eingestellt), Guthaben nach Amount, wo die Karte
        /// eines trägt. Kartentypen ohne Leser (Tastatur, Barcode, manuell) behalten die IDNR, die der Aufrufer setzt.
        /// </summary>
        public void ReadCard()
        {
            // Reading a card starts the driver on demand, so the host does not have to set Running
            // first.
            if (!m_running)
                Init();
            string id;
            // -1 marks "no balance read". Readers that carry no balance leave it unchanged, so
            // Amount keeps its old value.
            int cents = -1;
            switch (m_type)
            {
                case CardType.file:
                    m_file.Read();
                    id = m_file.CardNumber;
                    break;
                case CardType.mifare:
                case CardType.mifaresection:
                    id = m_mifare.ReadCardID();
                    break;
                case CardType.kaufmann:
                    id = m_kaufmann.ReadCard();
                    cents = m_kaufmann.Amount;
                    break;
                case CardType.interflex:
                    id = m_ifReader.ReadCardID();
                    break;
                case CardType.gantner:
                    m_funcom.ReadCard();
                    // The driver exposes the number as a non-string value, so it is converted to
                    // text before TransformIdnr.
                    id = m_funcom.IDNR.ToString();
                    break;
                case CardType.braincon:
                    id = m_braincon.ReadCard;
                    break;
                case CardType.omnikey:
                    id = m_winscard.ReadCard(Setting);
                    break;
                case CardType.mprotocol:
                    id = m_mprotocol.ReadCard();
                    cents = m_mprotocol.Amount;
                    break;
                case CardType.gatwriter:
                    m_gatWriter.Read();
                    id = m_gatWriter.CardNumber.ToString();
                    cents = m_gatWriter.Amount;
                    break;
                case CardType.kt2:
                    id = m_kt2.ReadCard();
                    cents = m_kt2.Amount;
                    break;
                case CardType.nfc:
                    // The NFC branch reads nothing and keeps the IDNR the host set, but still runs
                    // it through TransformIdnr below.
                    id = m_idnr;
                    break;
                case CardType.evislegic:
                    id = m_evisLegic.ReadCard();
                    cents = m_evisLegic.Amount;
                    break;
                case CardType.evislegic5:
                    id = m_evisLegic5.ReadCard();
                    cents = m_evisLegic5.Amount;
                    break;
                case CardType.microsensyslegic:
                    id = m_microsensys.ReadCard();
                    break;
                case CardType.eps42:
                    id = m_eps42.ReadCardID();
                    break;
                case CardType.addimat:
                    m_addimat.ReadCard();
                    id = m_addimat.IDNR;
                    break;
                case CardType.addimatcom:
                    m_addimatCom.ReadCard();
                    id = m_addimatCom.IDNR;
                    break;
                case CardType.gmmc:
                    m_gmmc.ReadCard();
                    id = m_gmmc.IDNR;
                    break;
                case CardType.unitedaccess:
                    m_unitedAccess.ReadCard();
                    id = m_unitedAccess.IDNR;
                    cents = m_unitedAccess.Amount;
                    break;
                case CardType.ventopay:
                    // The balance is requested for the IDNR the host set. The number itself is not
                    // read from hardware.
                    m_ventopay.IdentityNr = m_idnr;
                    cents = m_ventopay.ReadCardAmount();
                    id = m_idnr;
                    break;
                default:
                    // Types without a reader (keyboard, barcode, manual) leave IDNR and Amount
                    // untouched.
                    return;
            }
            // The raw number is normalized before the IDNR setter runs, so IDNRChanged only fires
            // for the transformed value. A number that cannot be parsed throws here and leaves
            // IDNR unchanged.
            IDNR = TransformIdnr(id);
            // Cents become Euro. For example, 1250 becomes 12.50, while -1 leaves Amount as it
            // was.
            if (cents >= 0)
                m_amount = cents / 100m;
        }

        /// <summary>
        /// Bucht Cent vom Guthaben ab bzw. zahlt den Betrag am Terminal. Gibt das neue Guthaben (Karte) bzw. den
        /// bezahlten Betrag (Terminal) in Cent zurück; eine abgelehnte oder abgebrochene Zahlung wirft.
        /// </summary>
        public int decrease(int value)
        {
            // Creates the driver on demand, as in ReadCard.
            if (!m_running)
                Init();
            // The limit check runs before any driver call, so a refused debit never reaches the
            // card or terminal. It is skipped for terminals and for readers that hold no balance.
            CheckNewBalance(-value);
            int result;
            switch (m_type)
            {
                case CardType.kaufmann:
                    result = m_kaufmann.decrease(value);
                    break;
                case CardType.mprotocol:
                    // The cast to uint assumes a non-negative amount. A negative int would wrap to
                    // a very large unsigned value.
                    m_mprotocol.decrease((uint)value);
                    result = m_mprotocol.Amount;
                    break;
                case CardType.gatwriter:
                    result = m_gatWriter.decrease(value);
                    break;
                case CardType.kt2:
                    m_kt2.decrease(value);
                    result = m_kt2.Amount;
                    break;
                case CardType.evislegic:
                    m_evisLegic.decrease(value);
                    result = m_evisLegic.Amount;
                    break;
                case CardType.evislegic5:
                    m_evisLegic5.decrease(value);
                    result = m_evisLegic5.Amount;
                    break;
                case CardType.unitedaccess:
                    m_unitedAccess.Decrease(value);
                    result = m_unitedAccess.Amount;
                    break;
                case CardType.ventopay:
                    m_ventopay.IdentityNr = m_idnr;
                    m_ventopay.SendPayment(value);
                    m_customerReceipt = m_ventopay.CustomerReceipt;
                    result = m_ventopay.Amount;
                    break;
                case CardType.nfc:
                    m_nfc.InvoiceNr = (int)InvoiceNr;
                    // Returns the driver's own result directly and, unlike the balance branches,
                    // leaves Amount unchanged.
                    return m_nfc.decrease(value);
                case CardType.eps42:
                    m_eps42.SendPayment(value, InvoiceNr);
                    // The EPS42 driver reports success as a flag instead of an event, so failure
                    // is turned into an exception here.
                    if (!m_eps42.LastTransactionSucceeded)
                        throw new Exception("Die Zahlung konnte nicht durchgeführt werden");
                    // The invoice number serves as ID, transaction ID and reference. The receipts
                    // and signature come from the driver's last response, copied in through
                    // TakeResult like the event-driven terminals.
                    TakeResult(new CardPaymentResult(InvoiceNr, value, InvoiceNr.ToString(), InvoiceNr.ToString(), m_eps42.LastSuccessFullResponse, m_eps42.LastMerchantReceipt, m_eps42.LastCustomerReceipt, "OK", true, m_eps42.Signature));
                    return value;
                case CardType.tim:
                    // Terminal debits return the charged amount, not a balance, and leave Amount
                    // untouched.
                    return Pay(() => m_timApi.SendPayment(value, InvoiceNr), value);
                case CardType.hobexapi:
                    return Pay(() => m_hobex.SendPayment(value, InvoiceNr), value);
                case CardType.cardcomplete:
                    // Task.Run with GetResult blocks until the asynchronous start has finished.
                    // Pay then waits separately for the PaymentFinished event.
                    return Pay(() => Task.Run(() => m_cardComplete.SendPaymentAsync(value, InvoiceNr)).GetAwaiter().GetResult(), value);
                case CardType.test:
                case CardType.demo:
                    return Pay(() => m_testTerminal.SendPayment(value, InvoiceNr), value);
                case CardType.bluecode:
                case CardType.Paybox:
                    // The scanned code is passed to the driver before each payment or refund.
                    // ClearAll empties BarCode.
                    m_blueCode.Barcode = BarCode;
                    return Pay(() => Task.Run(() => m_blueCode.SendPaymentAsync(value, InvoiceNr)).GetAwaiter().GetResult(), value);
                case CardType.coinwaypay:
                    m_coinwayPay.CryptoId = BarCode;
                    // Only the payment request is sent here and the value is returned immediately.
                    // The outcome comes later through GetPaymentState.
                    m_coinwayPay.SendPayment(value, InvoiceNr);
                    return value;
                default:
                    throw new InvalidOperationException("Kartentyp " + m_type + " kann nicht abbuchen");
            }
            // Only card and balance branches reach this point. Their result is the new balance in
            // cents, mirrored into Amount in Euro.
            m_amount = result / 100m;
            return result;
        }

        /// <summary>
        /// Bucht Cent auf das Guthaben auf bzw. schreibt den Betrag am Terminal gut. Am Terminal wird mit
        /// ReferencingInvoiceNumber die Zahlung dieser Referenz storniert (bzw. bei card complete erstattet).
        /// </summary>
        public int increase(int value)
        {
            if (!m_running)
                Init();
            // A positive change is checked against both limits. For example, Amount 95.00,
            // maxAmount 100 and value 1000 gives 10500 > 10000, so the top-up is refused before
            // the card is written.
            CheckNewBalance(value);
            int result;
            // Taken into a local so the property can be cleared before the terminal call. The
            // reference is consumed even when the booking throws.
            string reference = ReferencingInvoiceNumber;
            switch (m_type)
            {
                case CardType.kaufmann:
                    result = m_kaufmann.increase(value);
                    break;
                case CardType.mprotocol:
                    m_mprotocol.increase((uint)value);
                    result = m_mprotocol.Amount;
                    break;
                case CardType.gatwriter:
                    result = m_gatWriter.increase(value);
                    break;
                case CardType.kt2:
                    m_kt2.increase(value);
                    result = m_kt2.Amount;
                    break;
                case CardType.evislegic:
                    m_evisLegic.increase(value);
                    result = m_evisLegic.Amount;
                    break;
                case CardType.evislegic5:
                    m_evisLegic5.increase(value);
                    result = m_evisLegic5.Amount;
                    break;
                case CardType.unitedaccess:
                    m_unitedAccess.Increase(value);
                    result = m_unitedAccess.Amount;
                    break;
                case CardType.tim:
                    ReferencingInvoiceNumber = "";
                    // No reference gives a credit dated OriginalTrxDate. A reference gives a
                    // reversal of that earlier transaction.
                    if (string.IsNullOrEmpty(reference))
                        return Pay(() => m_timApi.SendCredit(value, InvoiceNr, OriginalTrxDate), value);
                    return Pay(() => m_timApi.SendReversal(reference, InvoiceNr), value);
                case CardType.hobexapi:
                    ReferencingInvoiceNumber = "";
                    if (string.IsNullOrEmpty(reference))
                        return Pay(() => m_hobex.SendCredit(value, InvoiceNr, OriginalTrxDate), value);
                    // The amount is set on the driver before the reversal, which receives only the
                    // reference and invoice number.
                    m_hobex.Amount = value;
                    return Pay(() => m_hobex.SendReversal(reference, InvoiceNr), value);
                case CardType.cardcomplete:
                    ReferencingInvoiceNumber = "";
                    int receipt;
                    // A reference that is empty or not numeric parses to 0, so the credit is sent
                    // with receipt number 0.
                    int.TryParse(reference, out receipt);
                    return Pay(() => Task.Run(() => m_cardComplete.SendCreditAsync(value, InvoiceNr, OriginalTrxDate, receipt)).GetAwaiter().GetResult(), value);
                case CardType.bluecode:
                case CardType.Paybox:
                    m_blueCode.Barcode = BarCode;
                    // bluecode and Paybox always refund and ignore ReferencingInvoiceNumber.
                    return Pay(() => Task.Run(() => m_blueCode.SendRefundAsync(value, InvoiceNr)).GetAwaiter().GetResult(), value);
                default:
                    throw new InvalidOperationException("Kartentyp " + m_type + " kann nicht aufbuchen");
            }
            // Mirrors the new card balance into Amount, as in decrease.
            m_amount = result / 100m;
            return result;
        }

        /// <summary>
        /// Schreibt das Guthaben (Cent) auf die Karte.
        /// </summary>
        public void writevalue(int value)
        {
            if (!m_running)
                Init();
            switch (m_type)
            {
                case CardType.mprotocol:
                    // No CheckNewBalance here, so the written balance is not limited by minAmount
                    // or maxAmount.
                    m_mprotocol.WriteAmount((uint)value);
                    break;
                case CardType.gatwriter:
                    // The driver returns the amount it actually wrote. Any other value means the
                    // write failed, and the driver's error text is added to the message.
                    if (m_gatWriter.WriteAmount((uint)value) != (uint)value)
                        throw new InvalidOperationException("Betrag konnte nicht geschrieben werden. " + m_gatWriter.Error);
                    break;
                case CardType.kt2:
                    m_kt2.setAmount(value);
                    break;
                case CardType.evislegic:
                    m_evisLegic.WriteAmount(value);
                    break;
                case CardType.evislegic5:
                    m_evisLegic5.WriteAmount(value);
                    break;
                case CardType.unitedaccess:
                    m_unitedAccess.WriteAmount(value);
                    break;
                default:
                    throw new InvalidOperationException("Kartentyp " + m_type + " kann kein Guthaben schreiben");
            }
            // Amount only changes after the driver call returned without throwing. For example,
            // 2500 cents sets Amount to 25.00.
            m_amount = value / 100m;
        }

        /// <summary>
        /// Tagesabschluss am Terminal; dessen Bericht steht danach in EndOfDayText. Leser ohne Abschluss liefern
        /// einen leeren Bericht.
        /// </summary>
        public void DayClose()
        {
            if (!m_running)
                Init();
            // Cleared before the switch, so types without a day-end report (including NFC) leave
            // EndOfDayText empty and not holding the previous day's text.
            m_endOfDayText = string.Empty;
            switch (m_type)
            {
                case CardType.nfc:
                    m_nfc.DayClose();
                    break;
                case CardType.eps42:
                    m_eps42.DayClose();
                    m_endOfDayText = m_eps42.EndOfDayText;
                    break;
                case CardType.tim:
                    m_timApi.DayClose();
                    m_endOfDayText = m_timApi.EndOfDayText;
                    break;
                case CardType.hobexapi:
                    m_hobex.DayClose();
                    m_endOfDayText = m_hobex.EndOfDayText;
                    break;
                case CardType.cardcomplete:
                    // The asynchronous day close is waited for completely before its report is
                    // read.
                    Task.Run(() => m_cardComplete.DayCloseAsync()).GetAwaiter().GetResult();
                    m_endOfDayText = m_cardComplete.EndOfDayText;
                    break;
                case CardType.test:
                case CardType.demo:
                    m_testTerminal.DayClose();
                    m_endOfDayText = m_testTerminal.EndOfDayText;
                    break;
            }
        }

        /// <summary>
        /// Wiederholt den letzten Beleg des Terminals (siehe RepeatSupported).
        /// </summary>
        public void RepeatReceipt()
        {
            // Checked before Init, so an unsupported type throws without starting any driver.
            if (!RepeatSupported)
                throw new InvalidOperationException("Kartentyp " + m_type + " kann keinen Beleg wiederholen");
            if (!m_running)
                Init();
            Task.Run(() => m_cardComplete.RepeatReceiptAsync()).GetAwaiter().GetResult();
            // The repeated receipts replace the stored ones. TransactionId and PaymentResult stay
            // as they were.
            m_customerReceipt = m_cardComplete.CustomerReceipt;
            m_merchantReceipt = m_cardComplete.MerchantReceipt;
        }

        /// <summary>
        /// Bricht die laufende Zahlung ab.
        /// </summary>
        public void CancelPayment()
        {
            // Does not start the driver. It is meant to reach the driver object already busy with
            // the running payment.
            switch (m_type)
            {
                case CardType.nfc:
                    m_nfc.CancelPayment();
                    break;
                case CardType.bluecode:
                case CardType.Paybox:
                    m_blueCode.CancelPayment();
                    break;
                default:
                    throw new InvalidOperationException("Kartentyp " + m_type + " kann die Zahlung nicht abbrechen");
            }
        }

        /// <summary>
        /// Only the NFC reader offers diagnostics; every other type throws before Init.
        /// </summary>
        public void Diagnostics()
        {
            if (m_type != CardType.nfc)
                throw new InvalidOperationException("Kartentyp " + m_type + " hat keine Diagnose");
            if (!m_running)
                Init();
            m_nfc.Diagnostics();
        }

        /// <summary>
        /// Only valid for the CoinwayPay type. With any other type m_coinwayPay stays null after
        /// Init.
        /// </summary>
        public CoinwayPayRates GetRates()
        {
            if (!m_running)
                Init();
            return m_coinwayPay.GetRates();
        }

        /// <summary>
        /// Returns the response the driver kept from its last payment request. Init is not called.
        /// </summary>
        public CoinwayPayPaymentResponse GetPaymentResponse()
        {
            return m_coinwayPay.PaymentResponse;
        }

        public CoinwayPayStateResponse GetPaymentState()
        {
            // Polls the state of the payment for the current InvoiceNr and picks up the customer
            // receipt the driver has by then.
            CoinwayPayStateResponse state = m_coinwayPay.GetState(InvoiceNr);
            m_customerReceipt = m_coinwayPay.CustomerReceipt;
            return state;
        }

        /// <summary>
        /// Vergisst Karte und Zahlung: IDNR, Guthaben, Belege und Ergebnis.
        /// </summary>
        public void ClearAll()
        {
            // Assigned through the property, so IDNRChanged fires when a card was present and
            // LastChange moves on.
            IDNR = "";
            m_amount = 0;
            BarCode = "";
            m_customerReceipt = null;
            m_merchantReceipt = null;
            m_transactionId = null;
            m_terminalSignature = false;
            m_paymentResult = null;
        }

        public void setFocus()
        {
            this.Focus();
        }

        #endregion

        #region Private Methoden

        /// <summary>
        /// Formt die gelesene Kartennummer um: Wiegand ohne Paritätsbits, dann hex nach dezimal bzw. dezimal nach hex.
        /// Eine leere Nummer bleibt leer.
        /// </summary>
        private string TransformIdnr(string id)
        {
            // Null, empty and all-blank-after-trim input is not transformed, so ReadCard stores ""
            // without an exception.
            if (string.IsNullOrEmpty(id))
                return "";
            id = id.Trim();
            if (TransformFrom26Bit || TransformFrom2637Bit)
            {
                // Non-numeric input throws here, so Wiegand transformation requires the reader to
                // deliver decimal digits.
                ulong raw = Convert.ToUInt64(id);
                // 37 bits is chosen only when TransformFrom2637Bit is set and the value does not
                // fit in 26 bits. For example, 67108864 (2^26) selects 37, while 1000 stays at 26.
                int bits = TransformFrom2637Bit && raw >= (1UL << 26) ? 37 : 26;
                // A value of 2^bits or more has more bits than the format allows and is rejected.
                // With 26 bits the largest accepted value is 67108863.
                if (raw >= (1UL << bits))
                    throw new FormatException("Kartennummer " + id + " ist kein Wiegand-" + bits + "-Bit-Wert");
                // The shift drops the trailing parity bit and the mask drops the leading one,
                // leaving bits-2 data bits. For example, 33554433 (2^25+1) gives 16777216 after
                // the shift, and masking with 2^24-1 gives 0.
                id = ((raw >> 1) & ((1UL << (bits - 2)) - 1)).ToString();
            }
            // This step runs after the Wiegand step and works on its decimal text. For example,
            // "1A" becomes "26" and, with ConvertDecimalToHex instead, "255" becomes "FF".
            if (ConvertHexToDecimal)
                id = Convert.ToUInt64(id, 16).ToString();
            else if (ConvertDecimalToHex)
                id = Convert.ToUInt64(id).ToString("X");
            return id;
        }

        /// <summary>
        /// Karten, die ihr Guthaben selbst tragen (bzw. deren Guthaben der Dienst führt).
        /// </summary>
        private bool HoldsBalance
        {
            get
            {
                // Decides which types CheckNewBalance enforces limits for. Terminals and NFC are
                // not listed, so their payments are never checked against the Euro limits.
                switch (m_type)
                {
                    case CardType.kaufmann:
                    case CardType.mprotocol:
                    case CardType.gatwriter:
                    case CardType.kt2:
                    case CardType.evislegic:
                    case CardType.evislegic5:
                    case CardType.unitedaccess:
                    case CardType.ventopay:
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Mit CheckAmount darf das Guthaben (Cent) nach der Buchung minAmount nicht unter- und nach einer Aufbuchung
        /// maxAmount nicht überschreiten (beide in Euro).
        /// </summary>
        private void CheckNewBalance(int change)
        {
            // With CheckAmount off, or for a type that holds no balance, every amount passes.
            if (!CheckAmount || !HoldsBalance)
                return;
            // The stored balance in Euro is turned into cents and the change added. For example,
            // Amount 12.50 and change -2000 give -750.
            decimal balance = m_amount * 100 + change;
            // The upper limit is only checked for top-ups, so a debit from a balance already above
            // maxAmount is still allowed.
            if (change > 0 && balance > maxAmount * 100)
                throw new InvalidOperationException("Betrag zu hoch: das Guthaben darf " + maxAmount.ToString("#,##0.00") + " nicht übersteigen");
            // The lower limit applies in both directions. With minAmount 0 the example -750 is
            // refused, and a top-up that still leaves the balance below the minimum is refused
            // too.
            if (balance < minAmount * 100)
                throw new InvalidOperationException("Guthaben nicht ausreichend");
        }

        /// <summary>
        /// Startet die Zahlung am Terminal und wartet auf ihr Ergebnis (PaymentFinished); ein Fehlschlag wirft mit
        /// dem Text des Terminals.
        /// </summary>
        private int Pay(Action start, int value)
        {
            // The event and result are cleared before the start, so a signal or result left from
            // an earlier payment cannot end this wait early.
            m_paymentFinished.Reset();
            m_paymentResult = null;
            // The start call only begins the transaction. The result arrives later through
            // OnPaymentFinished, possibly on another thread.
            start();
            // The calling thread blocks for up to MAX_WAIT_SECONDS (300 s). On timeout the result
            // is not examined and nothing is copied into the receipt fields.
            if (!m_paymentFinished.WaitOne(TimeSpan.FromSeconds(MAX_WAIT_SECONDS)))
                throw new TimeoutException("Das Terminal hat nicht geantwortet");
            CardPaymentResult result = m_paymentResult;
            // A declined or cancelled payment throws with the terminal's response text, and the
            // receipts stay as the previous payment left them.
            if (!result.IsOk)
                throw new Exception(result.ResponseText);
            TakeResult(result);
            // Returns the requested amount; the terminal's result is used only for the receipt
            // fields.
            return value;
        }

        private void OnPaymentFinished(CardPaymentResult result)
        {
            // The finish flag and time are stamped before the result is stored and the event set,
            // so Pay sees a completed record.
            result.Finished = true;
            result.FinishedAt = DateTime.Now;
            m_paymentResult = result;
            // Setting the event releases the Pay call waiting in WaitOne.
            m_paymentFinished.Set();
        }

        private void TakeResult(CardPaymentResult result)
        {
            // Copies receipts, transaction ID and signature flag into the fields behind the public
            // properties. Both Pay and the EPS42 branch of decrease use this.
            m_paymentResult = result;
            m_customerReceipt = result.CustomerReceipt;
            m_merchantReceipt = result.MerchantReceipt;
            m_transactionId = result.TransactionId;
            m_terminalSignature = result.IsSignature;
        }

        private void OnDisplay(DisplayEventArgs e)
        {
            // Re-raises display messages from any driver with the control as sender.
            Display?.Invoke(this, e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Both lines are drawn as one text block joined by a line break and centred in the
            // client area, in the control's font and colour.
            TextRenderer.DrawText(e.Graphics, m_line1 + "\n" + m_line2, this.Font, this.ClientRectangle, this.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        #endregion
    }
}
