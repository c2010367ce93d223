// Stand-in for pcsc-sharp (PCSC and PCSC.Iso7816, not served here): the context and ISO 7816
// reader calls of FiskalTrust.GetCardState and of the signature card classes in
// 002 Cashregister/Smartcard (reader status with the card's ATR, command APDUs). No PC/SC service
// and no smart card reader exist here, so a context lists no readers and connecting to a reader,
// asking for its status or sending it an APDU fails as with a missing reader.
using System;

namespace PCSC
{
    public enum SCardScope { User = 0, Terminal = 1, System = 2 }

    public enum SCardShareMode { Exclusive = 1, Shared = 2, Direct = 3 }

    public enum SCardProtocol { Unset = 0, T0 = 1, T1 = 2, Raw = 4, Any = T0 | T1 }

    public enum SCardReaderDisposition { Leave = 0, Reset = 1, Unpower = 2, Eject = 3 }

    public class PCSCException : Exception
    {
        public PCSCException(string message) : base(message) { }
    }

    public interface ISCardContext : IDisposable
    {
        bool IsValid();
        string[] GetReaders();
        SCardReaderState GetReaderStatus(string readerName);
    }

    public class SCardReaderState
    {
        public byte[] Atr { get; set; }
    }

    public class ContextFactory
    {
        public static ContextFactory Instance { get; } = new ContextFactory();

        public ISCardContext Establish(SCardScope scope)
        {
            return new SCardContext();
        }
    }

    internal class SCardContext : ISCardContext
    {
        private bool m_valid = true;

        public bool IsValid() => m_valid;

        public string[] GetReaders()
        {
            if (!m_valid)
                throw new ObjectDisposedException("SCardContext");
            return new string[0];
        }

        public SCardReaderState GetReaderStatus(string readerName)
        {
            if (Array.IndexOf(GetReaders(), readerName) < 0)
                throw new PCSCException("SCardGetStatusChange: unknown reader " + readerName);
            return new SCardReaderState { Atr = new byte[0] };
        }

        public void Dispose()
        {
            m_valid = false;
        }
    }
}

namespace PCSC.Iso7816
{
    public class IsoReader : IDisposable
    {
        private readonly ISCardContext m_context;
        private readonly bool m_releaseContextOnDispose;

        public IsoReader(ISCardContext context, string readerName, SCardShareMode mode, SCardProtocol protocol, bool releaseContextOnDispose = true)
        {
            if (Array.IndexOf(context.GetReaders(), readerName) < 0)
                throw new PCSCException("SCardConnect: unknown reader " + readerName);
            m_context = context;
            m_releaseContextOnDispose = releaseContextOnDispose;
            ReaderName = readerName;
        }

        public string ReaderName { get; private set; }

        public ISCardContext CurrentContext => m_context;

        public SCardProtocol ActiveProtocol { get; private set; } = SCardProtocol.T1;

        public CommandApdu ConstructCommandApdu(IsoCase isoCase)
        {
            return new CommandApdu(isoCase, ActiveProtocol);
        }

        /// <summary>
        /// Sends the APDU to the card in the reader; with no reader (or a reader that went away)
        /// this fails as SCardTransmit does.
        /// </summary>
        public Response Transmit(CommandApdu commandApdu)
        {
            if (commandApdu == null)
                throw new ArgumentNullException(nameof(commandApdu));
            if (ReaderName == null || Array.IndexOf(m_context.GetReaders(), ReaderName) < 0)
                throw new PCSCException("SCardTransmit: reader not connected");
            throw new PCSCException("SCardTransmit: no smart card in " + ReaderName);
        }

        public void Disconnect(SCardReaderDisposition disposition)
        {
            ReaderName = null;
        }

        public void Dispose()
        {
            Disconnect(SCardReaderDisposition.Leave);
            if (m_releaseContextOnDispose)
                m_context.Dispose();
        }
    }
}

namespace PCSC.Iso7816
{
    public enum IsoCase { Case1 = 0, Case2Short = 1, Case3Short = 2, Case4Short = 3 }

    public class CommandApdu
    {
        public CommandApdu(IsoCase isoCase, SCardProtocol protocol)
        {
            Case = isoCase;
            Protocol = protocol;
        }

        public IsoCase Case { get; }
        public SCardProtocol Protocol { get; }
        public byte CLA { get; set; }
        public byte INS { get; set; }
        public byte P1 { get; set; }
        public byte P2 { get; set; }
        public byte[] Data { get; set; }
        public int Le { get; set; }
    }

    /// <summary>
    /// The card's answer: data and status word SW1 SW2.
    /// </summary>
    public class Response
    {
        private readonly byte[] m_data;

        public Response(byte[] data, byte sw1, byte sw2)
        {
            m_data = data ?? new byte[0];
            SW1 = sw1;
            SW2 = sw2;
        }

        public byte SW1 { get; }
        public byte SW2 { get; }
        public int StatusWord => (SW1 << 8) | SW2;

        public byte[] GetData()
        {
            return (byte[])m_data.Clone();
        }
    }
}
