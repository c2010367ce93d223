/*
 * Request and result types for card transactions with a terminal. TransactionData carries the
 * request: amount, references, print and card-reading options and the terminal connection.
 * TransactionResult carries amounts, receipts, card data and a result code. Every request and
 * result type derives from TransactionVersion. The close-connection flag can be set before any
 * ConnectionData exists; it is then held privately and copied into ConnectionData when one is
 * assigned. Message and receipt text is stored as string lists, and string properties join the
 * lists on read and replace them with one entry on write.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace completeConnect.Common
{
    public class ImageData
    {
        public byte[] Image { get; set; }
        public int scale_x { get; set; }
        public int scale_y { get; set; }
    }
    public class TransactionData : TransactionVersion
    {
        /// <summary>
        /// TippableTrx is set to false explicitly, the same as its default value.
        /// </summary>
        public TransactionData()
            : base()
        {
            TippableTrx = false;
        }
        /// <summary>
        /// Type is left out of XML, so a deserialized request has Type 0, which matches no named
        /// TransactionType member.
        /// </summary>
        [XmlIgnore]
        public TransactionType Type { get; set; }
        public Nullable<Decimal> Amount { get; set; }
        public Boolean TippableTrx { get; set; }
        public Nullable<int> ReceiptNumber { get; set; }
        public String MerchantReferenceId { get; set; }
        public String RegularCustomerId { get; set; }
        public String AuthorisationNumber { get; set; }
        /// <summary>
        /// The setter pushes any close-connection flag stored while no ConnectionData existed into
        /// the new object, overwriting that object's own flag. The stored value is never cleared,
        /// so each later non-null assignment is overwritten again.
        /// </summary>
        public ConnectionData TerminalConnectionData
        {
            get { return _TerminalConnectionData; }
            set
            {
                _TerminalConnectionData = value;
                if (CloseConnection2TerminalWhenTransactionEndsTmp.HasValue && _TerminalConnectionData != null)
                {
                    _TerminalConnectionData.CloseConnection2TerminalWhenTransactionEnds = CloseConnection2TerminalWhenTransactionEndsTmp.Value;
                }
            }
        }

        /// <summary>
        /// Holds the close-connection flag while TerminalConnectionData is null; null means it was
        /// never set that way.
        /// </summary>
        private Boolean? CloseConnection2TerminalWhenTransactionEndsTmp = null;
        public ConnectionData _TerminalConnectionData = null;

        public PrintType PrintType { get; set; } = PrintType.digitalOnEcr;

        /// <summary>
        /// A byte, so the timeout can only range from 0 to 255.
        /// </summary>
        public byte ReadCardTimeOut { get; set; } = 240;

        public byte CardReadingControl { get; set; }
        public byte ProprietaryCardReadingControl { get; set; }
        public Boolean WithExistingCardData { get; set; }
        /// <summary>
        /// Reads ConnectionData's flag if present, else the stored flag, else false; writes go to
        /// the same place. Example: set true with no connection data, then assign ConnectionData,
        /// and that object's flag becomes true.
        /// </summary>
        [Obsolete("CloseConnection2TerminalWhenTransactionEnds is deprecated, use ConnectionData.CloseConnection2TerminalWhenTransactionEnds instead.")]
        public Boolean CloseConnection2TerminalWhenTransactionEnds
        {
            get
            {
                if (TerminalConnectionData == null)
                {
                    if (CloseConnection2TerminalWhenTransactionEndsTmp.HasValue)
                    {
                        return CloseConnection2TerminalWhenTransactionEndsTmp.Value;
                    }
                    return false;
                }
                return TerminalConnectionData.CloseConnection2TerminalWhenTransactionEnds;
            }
            set
            {
                if (TerminalConnectionData == null)
                {
                    CloseConnection2TerminalWhenTransactionEndsTmp = value;
                }
                else
                {
                    TerminalConnectionData.CloseConnection2TerminalWhenTransactionEnds = value;
                }
            }
        }
    }

    /// <summary>
    /// Tid is a public field, not a property, so a cast to ProcessingResult copies it by field
    /// access.
    /// </summary>
    public class ActionResult : TransactionVersion
    {
        public Int32 Tid;

        public List<String> MessageList { get; set; }

        /// <summary>
        /// Joins entries with Environment.NewLine and nothing after the last; a null list gives
        /// null and an empty list gives "". Example: ["a", "b"] gives "a⏎b", while ["", "b"] gives
        /// "b" because no separator is added while the text is still empty. Setting replaces the
        /// whole list with one entry.
        /// </summary>
        public String Message
        {
            get
            {
                String ret = "";
                if (MessageList == null)
                    return null;
                foreach (String tmp in MessageList)
                {
                    if (ret != "")
                        ret += Environment.NewLine;
                    ret += tmp;
                }
                return ret;
            }
            set { MessageList = new List<String>(); MessageList.Add(value); }
        }
    }

    public class TransactionResult : ActionResult
    {
        public Decimal Amount { get; set; }
        public Decimal TipAmount { get; set; }

        public Nullable<int> ReceiptNumber;

        public DateTime TrxDateTime;

        public String RegularCustomerId { get; set; }

        public List<String> CustomerReceiptList { get; set; }
        /// <summary>
        /// Unlike Message, every line, including the last, is followed by Environment.NewLine:
        /// ["x", "y"] gives "x⏎y⏎". A null list gives null.
        /// </summary>
        public String CustomerReceipt
        {
            get
            {
                String ret = "";
                if (CustomerReceiptList == null)
                    return null;
                foreach (String tmp in CustomerReceiptList)
                    ret += tmp + Environment.NewLine;
                return ret;
            }
            set { CustomerReceiptList = new List<String>(); CustomerReceiptList.Add(value); }
        }

        public List<String> MerchantReceiptList { get; set; }
        /// <summary>
        /// Joins and replaces text the same way as CustomerReceipt.
        /// </summary>
        public String MerchantReceipt
        {
            get
            {
                String ret = "";
                if (MerchantReceiptList == null)
                    return null;
                foreach (String tmp in MerchantReceiptList)
                    ret += tmp + Environment.NewLine;
                return ret;
            }
            set { MerchantReceiptList = new List<String>(); MerchantReceiptList.Add(value); }
        }

        public List<String> ClearingReceiptList { get; set; }
        /// <summary>
        /// Joins and replaces text the same way as CustomerReceipt.
        /// </summary>
        public String ClearingReceipt
        {
            get
            {
                String ret = "";
                if (ClearingReceiptList == null)
                    return null;
                foreach (String tmp in ClearingReceiptList)
                    ret += tmp + Environment.NewLine;
                return ret;
            }
            set { ClearingReceiptList = new List<String>(); ClearingReceiptList.Add(value); }
        }

        public CardDataTrx CardData
        {
            get
            {
                return _cardData;
            }

            set
            {
                _cardData = value;
            }
        }

        /// <summary>
        /// Starts as an empty CardDataTrx, so CardData is non-null unless it is set to null.
        /// </summary>
        private CardDataTrx _cardData = new CardDataTrx();

        /// <summary>
        /// Stays Undefined until a result code is assigned.
        /// </summary>
        public TransactionResultCode ResultCode { get; set; } = TransactionResultCode.Undefined;

        /// <summary>
        /// Nullable, but both start as false rather than null.
        /// </summary>
        public Boolean? CustomerSignatureRequired = false;
        public Boolean? MerchantSignatureRequired = false;
    }

    /// <summary>
    /// Card details returned with a result. Tracks start as empty strings and lists start empty,
    /// while chip data, sequence number, IDs, token and BIN start as null.
    /// </summary>
    public class CardDataTrx
    {
        private String _chipdata;
        private int? _cardSequenceNumber;
        private String _cardID;
        private String _cardIDOld;
        private String _token;
        private String _bin;
        
        private String _track1 = String.Empty;
        private String _track2 = String.Empty;
        private String _track3 = String.Empty;
        private List<String> _cardType = new List<String>();
        private List<String> _aid = new List<String>();        

        public String Track1
        {
            get
            {
                return _track1;
            }

            set
            {
                _track1 = value;
            }
        }

        public String Track2
        {
            get
            {
                return _track2;
            }

            set
            {
                _track2 = value;
            }
        }

        public String Track3
        {
            get
            {
                return _track3;
            }

            set
            {
                _track3 = value;
            }
        }

        public String ChipData
        {
            get
            {
                return _chipdata;
            }

            set
            {
                _chipdata = value;
            }
        }

        public int? CardSequenceNumber
        {
            get
            {
                return _cardSequenceNumber;
            }

            set
            {
                _cardSequenceNumber = value;
            }
        }

        public List<String> CardType
        {
            get
            {
                return _cardType;
            }

            set
            {
                _cardType = value;
            }
        }

        public List<String> AID
        {
            get
            {
                return _aid;
            }

            set
            {
                _aid = value;
            }
        }

        public String CardID
        {
            get
            {
                return _cardID;
            }

            set
            {
                _cardID = value;
            }
        }

        public String CardIDOld
        {
            get
            {
                return _cardIDOld;
            }

            set
            {
                _cardIDOld = value;
            }
        }

        /// <summary>
        /// Virtual, so a subclass can change how the token is read or stored.
        /// </summary>
        public virtual String Token
        {
            get
            {
                return _token;
            }

            set
            {
                _token = value;
            }
        }

        public String BIN
        {
            get
            {
                return _bin;
            }

            set
            {
                _bin = value;
            }
        }
    }

    public class IntermediateStatus : ActionResult
    {
        public int Status { get; set; }
    }

    public class ProcessingResult : ActionResult
    {
        /// <summary>
        /// Copies only ResultCode, Message and Tid. The message passes through the Message getter
        /// and setter, so ["a", "b"] becomes a single entry "a⏎b", and a null list becomes a list
        /// holding one null. Casting a null reference throws NullReferenceException.
        /// </summary>
        public static explicit operator ProcessingResult (TransactionResult v){
            return new ProcessingResult { ResultCode = v.ResultCode, Message = v.Message, Tid = v.Tid };
        }

        public TransactionResultCode ResultCode { get; set; } = TransactionResultCode.Undefined;
    }

    /// <summary>
    /// The getter always returns "1.1". An assigned value, for example from deserialization, is
    /// kept in remoteVersion and is never returned.
    /// </summary>
    public class TransactionVersion
    {
        String remoteVersion;
        public String Version
        {
            get
            {
                return "1.1";
            }
            set
            {
                remoteVersion = value;
            }
        }
    }

    public enum ConnectionType
    {
        BT,
        TCP,
        Ip,
    }

    public enum PrintType
    {
        physicalOnTerminal,
        physicalOnEcr,
        digitalOnEcr,
        NoPrint,
        BothMerchantAndConsumer,
    }

    /// <summary>
    /// Values are not contiguous: 1 to 10, plus RepeatReceipt 0x20 (32) and ReadCard 0x40 (64).
    /// </summary>
    public enum TransactionType
    {
        Authorization = 1,
        VoiceAuthorization = 2,
        Refund = 3,
        Reversal = 4,
        AuthorizationTip = 5,
        Clearing = 6,
        RepeatReceipt = 0x20,
        ReadCard = 0x40,
        Transaction = 7,
        Credit = 8,
        JournalPrint = 9,
        ClearingIsPerformedNow = 10,
    };

    /// <summary>
    /// Ok and Success both exist, as do Aborted and Abort. Undefined (18) is the starting value in
    /// results.
    /// </summary>
    public enum TransactionResultCode
    {
        Ok = 0,
        Failure = 1,
        Failure_wrongParameter = 2,
        Failure_Connection = 3,
        Failure_TerminalConnection = 4,
        Failure_HostConnection = 5,
        Failure_TerminalNotReady = 6,
        Failure_PrintError = 7,
        Failure_Timeout = 8,
        Declined = 9,
        Declined_voice = 10,
        Declined_pickup = 11,
        Declined_card = 12,
        Declined_notPossible = 13,
        Declined_clearingNeeded = 14,
        Declined_referenceNotFound = 15,
        Declined_voltageSupplyLow = 16,
        Aborted = 17,
        Undefined = 18,
        Success = 19,
        Error = 20,
        Abort = 21,
        SystemError = 22,
        MoneyIsMissing = 23,
        TimeoutTransaction = 24,
        DeclinedClearingNeeded = 25,
    }
}

namespace completeConnect.Internal.Common
{
    /// <summary>
    /// These start at 99, above every TransactionType value, whose highest is ReadCard at 64.
    /// </summary>
    public enum TransactionTypeInternal
    {
        MaxTransactionTyp = 99,
        OpenConnection = 100,
        CloseConnection = 101,
        Abort = 105,
        Print2Terminal = 110,
    }
}
