// Stand-in for pcsc-sharp (PCSC and PCSC.Iso7816, not served here): the context and ISO 7816
// reader calls of FiskalTrust.GetCardState. No PC/SC service and no smart card reader exist
// here, so a context lists no readers and connecting to a reader fails as with a missing reader.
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
