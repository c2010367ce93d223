/*
 * Wraps the Windows smart-card API in winscard.dll to list readers, read a card's serial number,
 * read a reader's serial attribute and find a reader by that serial. Each public operation opens
 * its own context in the hContext field, does its work and releases it before returning, so the
 * operations need no particular call order. ReadCard also keeps running success and error counts
 * and its last result and error codes, which callers read through the properties, and
 * ErrorDescripton turns such a code into text. getReaderNameBySerialNo builds on listReaders and
 * getReaderSerial by probing each listed reader in turn.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace cardsandkeys
{
    /// <summary>
    /// Between calls, instances keep only the counters, the last codes and the ReverseSerial flag;
    /// the handle fields are overwritten at the start of each operation, so two operations running
    /// at once on one instance would share them.
    /// </summary>
    public class winscarddll
    {
        /// <summary>
        /// The new context handle comes back through phContext; every caller here passes user scope
        /// and zero reserved pointers and compares the result with 0.
        /// </summary>
        [DllImport("WinSCard.dll")]
        public static extern int SCardEstablishContext(int dwScope, IntPtr pvReserved, IntPtr pvReserved2, ref IntPtr phContext);

        /// <summary>
        /// szReader is a reader name such as listReaders returns; the card handle and the protocol
        /// actually chosen come back through the two ref parameters.
        /// </summary>
        [DllImport("WinSCard.dll")]
        public static extern int SCardConnect(IntPtr hContext, string szReader, int dwShareMode, int dwPreferredProtocols, ref IntPtr hCard, ref int dwActiveProtocol);

        private const int SCARD_SUCCESS = 0;

        // These are SCardEstablishContext scope flags
        private const int SCARD_SCOPE_USER = 0;

        // These are SCardConnect share mode flags.
        private const int SCARD_SHARE_SHARED = 2;

        // These are SCardConnect preferred protocol flags.
        private const int SCARD_PROTOCOL_T0 = 0x0001;
        /// <summary>
        /// ReadCard asks for T1 only and getReaderSerial for T0 only; neither call offers both
        /// protocols together.
        /// </summary>
        private const int SCARD_PROTOCOL_T1 = 0x0002;

        private const int SCARD_ATTR_ATR_STRING = 590595;

        // These are SCardDisconnect disposition flags.
        private const int SCARD_LEAVE_CARD = 0;
        private const int SCARD_RESET_CARD = 1;
        private const int SCARD_UNPOWER_CARD = 2;
        private const int SCARD_EJECT_CARD = 3;
        private const int SCARD_ATTR_VENDOR_IFD_SERIAL_NO = 65795;
        private const int SCARD_ATTR_VENDOR_NAME = 65792;

        //SCardConnectConstants
        private const int OKERR_SCARD__E_UNKNOWN_READER = -2146435063;

        /// <summary>
        /// Every native call here reports success as 0; any other value is an error code.
        /// </summary>
        private const int SCARD_S_SUCCESS = 0;
        /// <summary>
        /// These codes are written as uint because their high bit is set; as the int that the
        /// imports return they are negative, so they can be looked up only after an unchecked cast
        /// to uint.
        /// </summary>
        private const uint SCARD_F_INTERNAL_ERROR = 0x80100001;
        private const uint SCARD_E_CANCELLED = 0x80100002;
        private const uint SCARD_E_INVALID_HANDLE = 0x80100003;
        private const uint SCARD_E_INVALID_PARAMETER = 0x80100004;
        private const uint SCARD_E_INVALID_TARGET = 0x80100005;
        private const uint SCARD_E_NO_MEMORY = 0x80100006;
        private const uint SCARD_F_WAITED_TOO_LONG = 0x80100007;
        private const uint SCARD_E_INSUFFICIENT_BUFFER = 0x80100008;
        private const uint SCARD_E_UNKNOWN_READER = 0x80100009;
        private const uint SCARD_E_TIMEOUT = 0x8010000A;
        private const uint SCARD_E_SHARING_VIOLATION = 0x8010000B;
        private const uint SCARD_E_NO_SMARTCARD = 0x8010000C;
        private const uint SCARD_E_UNKNOWN_CARD = 0x8010000D;
        private const uint SCARD_E_CANT_DISPOSE = 0x8010000E;
        private const uint SCARD_E_PROTO_MISMATCH = 0x8010000F;
        private const uint SCARD_E_NOT_READY = 0x80100010;
        private const uint SCARD_E_INVALID_VALUE = 0x80100011;
        private const uint SCARD_E_SYSTEM_CANCELLED = 0x80100012;
        private const uint SCARD_F_COMM_ERROR = 0x80100013;
        private const uint SCARD_F_UNKNOWN_ERROR = 0x80100014;
        private const uint SCARD_E_INVALID_ATR = 0x80100015;
        private const uint SCARD_E_NOT_TRANSACTED = 0x80100016;
        private const uint SCARD_E_READER_UNAVAILABLE = 0x80100017;
        private const uint SCARD_P_SHUTDOWN = 0x80100018;
        private const uint SCARD_E_PCI_TOO_SMALL = 0x80100019;
        private const uint SCARD_E_READER_UNSUPPORTED = 0x8010001A;
        private const uint SCARD_E_DUPLICATE_READER = 0x8010001B;
        private const uint SCARD_E_CARD_UNSUPPORTED = 0x8010001C;
        private const uint SCARD_E_NO_SERVICE = 0x8010001D;
        private const uint SCARD_E_SERVICE_STOPPED = 0x8010001E;
        private const uint SCARD_E_UNEXPECTED = 0x8010001F;
        private const uint SCARD_E_ICC_INSTALLATION = 0x80100020;
        private const uint SCARD_E_ICC_CREATEORDER = 0x80100021;
        private const uint SCARD_E_UNSUPPORTED_FEATURE = 0x80100022;
        private const uint SCARD_E_DIR_NOT_FOUND = 0x80100023;
        private const uint SCARD_E_FILE_NOT_FOUND = 0x80100024;
        private const uint SCARD_E_NO_DIR = 0x80100025;
        private const uint SCARD_E_NO_FILE = 0x80100026;
        private const uint SCARD_E_NO_ACCESS = 0x80100027;
        private const uint SCARD_E_WRITE_TOO_MANY = 0x80100028;
        private const uint SCARD_E_BAD_SEEK = 0x80100029;
        private const uint SCARD_E_INVALID_CHV = 0x8010002A;
        private const uint SCARD_E_UNKNOWN_RES_MNG = 0x8010002B;
        private const uint SCARD_E_NO_SUCH_CERTIFICATE = 0x8010002C;
        private const uint SCARD_E_CERTIFICATE_UNAVAILABLE = 0x8010002D;
        private const uint SCARD_E_NO_READERS_AVAILABLE = 0x8010002E;
        private const uint SCARD_E_COMM_DATA_LOST = 0x8010002F;
        private const uint SCARD_E_NO_KEY_CONTAINER = 0x80100030;
        private const uint SCARD_W_UNSUPPORTED_CARD = 0x80100065;
        private const uint SCARD_W_UNRESPONSIVE_CARD = 0x80100066;
        private const uint SCARD_W_UNPOWERED_CARD = 0x80100067;
        private const uint SCARD_W_RESET_CARD = 0x80100068;
        private const uint SCARD_W_REMOVED_CARD = 0x80100069;
        private const uint SCARD_W_SECURITY_VIOLATION = 0x8010006A;
        private const uint SCARD_W_WRONG_CHV = 0x8010006B;
        private const uint SCARD_W_CHV_BLOCKED = 0x8010006C;
        private const uint SCARD_W_EOF = 0x8010006D;
        private const uint SCARD_W_CANCELLED_BY_USER = 0x8010006E;
        private const uint SCARD_W_CARD_NOT_AUTHENTICATED = 0x8010006F;
        private const uint SCARD_E_SERVER_TOO_BUSY = 0x80100031;
        private const uint SCARD_W_CACHE_ITEM_NOT_FOUND = 0x80100070;
        private const uint SCARD_W_CACHE_ITEM_STALE = 0x80100071;
        private const uint SCARD_W_CACHE_ITEM_TOO_BIG = 0x80100072;
        /// <summary>
        /// Both handles are reset to zero at the start of each operation and describe only the call
        /// in progress.
        /// </summary>
        private IntPtr hContext;
        private IntPtr hCard;
        /// <summary>
        /// Raised by ReadCard once per good read; neither this nor m_errorcount is reset anywhere
        /// in this class, so the counts span the instance's lifetime.
        /// </summary>
        private int m_successcount;
        private int m_errorcount;
        /// <summary>
        /// Holds the failing code from ReadCard's last failed step, or the release result after a
        /// good read.
        /// </summary>
        private int m_errorcode;
        /// <summary>
        /// Result of the latest native call inside ReadCard, which by the time it returns is
        /// usually the context release.
        /// </summary>
        private int m_resultcode;
        /// <summary>
        /// Chooses the byte order ReadCard uses when it builds the serial number.
        /// </summary>
        private bool m_reverseSerial;

        [DllImport("winscard.dll")]
        private static extern int SCardReleaseContext(IntPtr hContext);

        [DllImport("winscard.dll")]
        public static extern int SCardDisconnect(IntPtr hCard, int dwDisposition);


        /// <summary>
        /// Bound to the ANSI entry point, so reader names arrive as single-byte characters, which
        /// listReaders converts one by one. mszReaders is passed by reference to its first element
        /// so the native side fills the whole array, and pcchReaders carries the buffer length in
        /// and the used length out.
        /// </summary>
        [DllImport("winscard.dll", EntryPoint = "SCardListReadersA", CharSet = CharSet.Ansi)]
        public static extern int SCardListReaders(IntPtr hContext, byte mszGroups, ref byte mszReaders, ref int pcchReaders);


        /// <summary>
        /// Uses the same buffer pattern: pbAttr is the first byte of the caller's array, and
        /// pcbAttrLen goes in as the array size and comes back as the attribute's length.
        /// </summary>
        [DllImport("WinSCard.dll")]
        public static extern int SCardGetAttrib(IntPtr hCard, int dwAttrId, ref byte pbAttr, ref int pcbAttrLen);

        /// <summary>
        /// The reply is written into pbRecvBuffer; pcbRecvLength goes in as that buffer's size and
        /// comes back as the reply length, status bytes included.
        /// </summary>
        [DllImport("winscard.dll")]
        private static extern int SCardTransmit(IntPtr hCard, IntPtr pioSendPci, byte[] pbSendBuffer, int cbSendLength, SCARD_IO_REQUEST pioRecvPci, byte[] pbRecvBuffer, ref int pcbRecvLength);
        private byte[] ATR = new byte[64];

        public winscarddll()
        {
        }

        public bool ReverseSerial
        {
            get { return m_reverseSerial; }
            set { m_reverseSerial = value; }
        }

        public int ErrorCount
        {
            get { return m_errorcount; }
        }

        public int SuccessCount
        {
            get { return m_successcount; }
        }

        public int ResultCode
        {
            get { return m_resultcode; }
        }

        public int ErrorCode
        {
            get { return m_errorcode; }
        }

        /// <summary>
        /// Opens a context, connects to the named reader in shared mode, sends one fixed command
        /// and, when the reply ends in the success status, turns its first four bytes into a
        /// decimal serial string. Any failure returns an empty string and leaves its code in
        /// ErrorCode and a raised ErrorCount. Each path that got a context releases it, and each
        /// path that got a card handle disconnects, leaving the card in place.
        /// </summary>
        public string ReadCard(string curReader)
        {
            int dwScope = SCARD_SCOPE_USER;
            long i;
            string s = "";
            int lShareMode = SCARD_SHARE_SHARED;
            int lProtocol = SCARD_PROTOCOL_T1;
            int rProtocol = 0;

            // The same five-byte command is sent unchanged on every read.
            byte[] SendBuff ={ 0xFF, 0xCA, 0x00, 0x00, 0x00 };
            // Its 255 bytes match lenOfResp, the size announced to SCardTransmit.
            byte[] RecvBuff = new byte[255];
            SCARD_IO_REQUEST pioRecvPci = new SCARD_IO_REQUEST();
            pioRecvPci.dwProtocol = 0;
            // 8 is the size of SCARD_IO_REQUEST's two 4-byte fields.
            pioRecvPci.cbPciLength = 8;
            IntPtr pioSendPci = IntPtr.Zero;
            int lenOfResp = 255;

            hCard = IntPtr.Zero;
            hContext = IntPtr.Zero;
            m_resultcode = SCardEstablishContext(dwScope, IntPtr.Zero, IntPtr.Zero, ref hContext);
            if (m_resultcode == SCARD_S_SUCCESS)
            {
                m_resultcode = SCardConnect(hContext, curReader, lShareMode, lProtocol, ref hCard, ref rProtocol);
                if (m_resultcode == SCARD_S_SUCCESS)
                {

                    m_resultcode = SCardTransmit(hCard, pioSendPci, SendBuff, SendBuff.Length, pioRecvPci, RecvBuff, ref lenOfResp);

                    // The last two reply bytes are the status word, and 90 00 is the ISO 7816
                    // success status; the length test keeps the index from going below 0 on a
                    // reply of 0 or 1 bytes.
                    if (m_resultcode == SCARD_S_SUCCESS && lenOfResp >= 2 && RecvBuff[lenOfResp - 2] == 0x90 && RecvBuff[lenOfResp - 1] == 0x00)
                    {
                        m_successcount = (m_successcount + 1);
                        long dwSerial = 0;

                        // Example with reply bytes 01 02 00 00: with ReverseSerial set the first
                        // byte is most significant, giving 1*256^3 + 2*256^2 = 16908288; without
                        // it the first byte is least significant, giving 1 + 2*256 = 513. Math.Pow
                        // works in double, but sums up to 4294967295 are exact, so Convert.ToInt64
                        // gets the whole number.
                        if (m_reverseSerial)
                        {
                            for (i = 0; i <= 3; i++)
                            {
                                dwSerial += Convert.ToInt64((RecvBuff[i]) * Math.Pow(256, 3-i));
                            }
                        }
                        else
                        {
                            for (i = 0; i <= 3; i++)
                            {
                                dwSerial += Convert.ToInt64((RecvBuff[i]) * Math.Pow(256, i));
                            }
                        }

                        s = dwSerial.ToString();
                        // On success both ResultCode and ErrorCode end up as the result of
                        // SCardReleaseContext, so ErrorCode is 0 after a clean read and release.
                        m_resultcode = SCardDisconnect(hCard, SCARD_LEAVE_CARD);
                        m_resultcode = SCardReleaseContext(hContext);
                        m_errorcode = m_resultcode;
                    }
                    else
                    {
                        // Copied before the disconnect overwrites m_resultcode. When the transmit
                        // itself succeeded but the reply was too short or had another status, the
                        // copied code is 0, so only ErrorCount marks that case.
                        m_errorcode = m_resultcode;
                        m_errorcount = (m_errorcount + 1);
                        m_resultcode = SCardDisconnect(hCard, SCARD_LEAVE_CARD);
                        m_resultcode = SCardReleaseContext(hContext);
                    }
                }
                else
                {
                    // Connect failed, so there is no card handle to disconnect and only the
                    // context is released.
                    m_errorcode = m_resultcode;
                    m_errorcount = (m_errorcount + 1);
                    m_resultcode = SCardReleaseContext(hContext);
                }
            }
            else
            {
                // No context was created, so there is nothing to release.
                m_errorcode = m_resultcode;
                m_errorcount = (m_errorcount + 1);
            }
            return s;
        }

        /// <summary>
        /// Returns the reader names from one SCardListReaders call, splitting its zero-separated
        /// multi-string buffer into separate strings.
        /// </summary>
        public string[] listReaders()
        {
            int pcchReaders;
            int dwScope = SCARD_SCOPE_USER;
            byte[] mszGroups = new byte[1024];
            byte[] mszReaders = new byte[2048];
            int len = 2048;
            string[] result = new string[100];
            bool listed = false;

            hCard = IntPtr.Zero;
            hContext = IntPtr.Zero;
            mszGroups[0] = 0;
            mszGroups[1] = 0;
            if (SCardEstablishContext(dwScope, IntPtr.Zero, IntPtr.Zero, ref hContext) == SCARD_S_SUCCESS)
            {
                listed = SCardListReaders(hContext, mszGroups[mszGroups.GetLowerBound(0)], ref mszReaders[mszReaders.GetLowerBound(0)], ref len) == SCARD_S_SUCCESS;
            }
            // Runs whether or not the context was created, and only after the names are already in
            // mszReaders.
            SCardReleaseContext(hContext);
            if (!listed)
            {
                // With len at 0 the parsing loop runs no times, so a failed listing yields an
                // array with one null entry.
                len = 0;
            }
            pcchReaders = 0;
            // Each zero byte ends one name and moves to the next slot; other bytes are appended to
            // the current slot, which starts as null and concatenates as empty. Example: bytes
            // 'A', 0, 'B', 0, 0 with len 5 loop over i = 0 to 2, giving result[0] = "A", then
            // result[1] = "B" and pcchReaders 1.
            for (int i = 0; i < len - 2; i++)
            {
                if (mszReaders[i] == 0)
                {
                    pcchReaders++;
                    continue;
                }
                result[pcchReaders] += ((char)mszReaders[i]).ToString();
            }

            // pcchReaders counts the separators seen, so there is one more name than that; only
            // those slots are copied out of the 100-slot scratch array.
            string[] results = new string[pcchReaders + 1];
            for (int i = 0; i <= pcchReaders; i++)
            {
                results[i] = result[i];
            }
            return results;
        }

        /// <summary>
        /// Connects with T0 in shared mode and reads the reader's vendor serial-number attribute as
        /// text, or returns an empty string if any of the three calls fails. The &amp;&amp; chain
        /// stops at the first failing call, so each later call runs only with handles the earlier
        /// ones produced.
        /// </summary>
        public string getReaderSerial(string curReader)
        {
            int dwPreferredProtocols = SCARD_PROTOCOL_T0;
            int dwActiveProtocol = 0;
            int lShareMode = SCARD_SHARE_SHARED;
            byte[] pbAttr = new byte[256];
            int pcbAttrLen = 256;
            string result = "";
            hCard = IntPtr.Zero;
            hContext = IntPtr.Zero;

            if (SCardEstablishContext(SCARD_SCOPE_USER, IntPtr.Zero, IntPtr.Zero, ref hContext) == SCARD_S_SUCCESS &&
                    SCardConnect(hContext, curReader, lShareMode, dwPreferredProtocols, ref hCard, ref dwActiveProtocol) == SCARD_S_SUCCESS &&
                    SCardGetAttrib(hCard, SCARD_ATTR_VENDOR_IFD_SERIAL_NO, ref pbAttr[pbAttr.GetLowerBound(0)], ref pcbAttrLen) == SCARD_S_SUCCESS)
            {
                // Zero bytes are skipped rather than ending the text, and each other byte becomes
                // one character.
                for (int i = 0; i <= pcbAttrLen; i++)
                {
                    if (pbAttr[i] != 0)
                    {
                        result +=((char)pbAttr[i]).ToString();
                    }
                }
            }
            // Runs on both the success and failure paths, including when no context was created.
            SCardReleaseContext(hContext);
            return result;
        }

        /// <summary>
        /// Returns the first listed reader whose serial attribute contains SerialNo, ignoring case
        /// and the text SNR:, or an empty string when none match. Example: "snr:00ab12cd" becomes
        /// "00AB12CD" and matches a reader reporting 00ab12cd. Each reader costs one
        /// getReaderSerial probe, so the time grows with the number of readers.
        /// </summary>
        public string getReaderNameBySerialNo(string SerialNo)
        {
            // Uppercasing first lets Replace also remove a lowercase snr:, and every occurrence is
            // removed, not just a leading one.
            SerialNo = SerialNo.ToUpper().Replace("SNR:", "");
            string[] Readers = listReaders();
            for(int i = 0; i < Readers.Length; i++)
            {
                string serial = getReaderSerial((Readers[i]));
                // Serials of six characters or fewer never match, and matching is by substring, so
                // a short SerialNo can fit several readers; the first in list order wins.
                if (serial.Length > 6 && serial.ToUpper().IndexOf(SerialNo) >= 0)
                {
                    return Readers[i];
                }
            }
            return "";
        }

        /// <summary>
        /// Formats each byte as two uppercase hex digits with no separator, so bytes 3B 8F give
        /// "3B8F"; null gives null and an empty array gives an empty string.
        /// </summary>
        private string StringAtr(byte[] atr)
        {
            if (atr == null)
            {
                return null;
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (byte b in atr)
            {
                sb.AppendFormat("{0:X2}", b);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Maps a status code to text by comparing it with each constant in turn; 0 gives the
        /// no-error text, a few codes return their own constant name, and any code not listed gives
        /// "UNKNOWN ERROR". The parameter is uint, so an int from ErrorCode or ResultCode needs an
        /// unchecked cast first.
        /// </summary>
        public string ErrorDescripton( uint ErrC)
        {
            if (ErrC == SCARD_S_SUCCESS) { return "No error was encountered"; }
            if (ErrC == SCARD_F_INTERNAL_ERROR) { return "An internal consistency check failed."; }
            if (ErrC == SCARD_E_CANCELLED) { return "The action was canceled by an SCardCancel request."; }
            if (ErrC == SCARD_E_INVALID_HANDLE) { return "The supplied handle was not valid."; }
            if (ErrC == SCARD_E_INVALID_PARAMETER) { return "One or more of the supplied parameters could not be properly interpreted."; }
            if (ErrC == SCARD_E_INVALID_TARGET) { return "Registry startup information is missing or not valid."; }
            if (ErrC == SCARD_E_NO_MEMORY) { return "Not enough memory available to complete this command."; }
            if (ErrC == SCARD_F_WAITED_TOO_LONG) { return "An internal consistency timer has expired."; }
            if (ErrC == SCARD_E_INSUFFICIENT_BUFFER) { return "The data buffer for returned data is too small for the returned data."; }
            if (ErrC == SCARD_E_UNKNOWN_READER) { return "The specified reader name is not recognized."; }
            if (ErrC == SCARD_E_TIMEOUT) { return "The user-specified time-out value has expired."; }
            if (ErrC == SCARD_E_SHARING_VIOLATION) { return "The smart card cannot be accessed because of other outstanding connections."; }
            if (ErrC == SCARD_E_NO_SMARTCARD) { return "The operation requires a smart card, but no smart card is currently in the device."; }
            if (ErrC == SCARD_E_UNKNOWN_CARD) { return "The specified smart card name is not recognized."; }
            if (ErrC == SCARD_E_CANT_DISPOSE) { return "The system could not dispose of the media in the requested manner."; }
            if (ErrC == SCARD_E_PROTO_MISMATCH) { return "The requested protocols are incompatible with the protocol currently in use with the card."; }
            if (ErrC == SCARD_E_NOT_READY) { return "The reader or card is not ready to accept commands."; }
            if (ErrC == SCARD_E_INVALID_VALUE) { return "One or more of the supplied parameter values could not be properly interpreted."; }
            if (ErrC == SCARD_E_SYSTEM_CANCELLED) { return "The action was canceled by the system, presumably to log off or shut down."; }
            if (ErrC == SCARD_F_COMM_ERROR) { return "An internal communications error has been detected."; }
            if (ErrC == SCARD_F_UNKNOWN_ERROR) { return "An internal error has been detected, but the source is unknown."; }
            if (ErrC == SCARD_E_INVALID_ATR) { return "An ATR string obtained from the registry is not a valid ATR string."; }
            if (ErrC == SCARD_E_NOT_TRANSACTED) { return "An attempt was made to end a nonexistent transaction."; }
            if (ErrC == SCARD_E_READER_UNAVAILABLE) { return "The specified reader is not currently available for use."; }
            if (ErrC == SCARD_P_SHUTDOWN) { return "The operation has been aborted to allow the server application to exit."; }
            if (ErrC == SCARD_E_PCI_TOO_SMALL) { return "The PCI receive buffer was too small."; }
            if (ErrC == SCARD_E_READER_UNSUPPORTED) { return "The reader driver does not meet minimal requirements for support."; }
            if (ErrC == SCARD_E_DUPLICATE_READER) { return "The reader driver did not produce a unique reader name."; }
            if (ErrC == SCARD_E_CARD_UNSUPPORTED) { return "The smart card does not meet minimal requirements for support."; }
            if (ErrC == SCARD_E_NO_SERVICE) { return "The smart card resource manager is not running."; }
            if (ErrC == SCARD_E_SERVICE_STOPPED) { return "The smart card resource manager has shut down."; }
            if (ErrC == SCARD_E_UNEXPECTED) { return "An unexpected card error has occurred."; }
            if (ErrC == SCARD_E_ICC_INSTALLATION) { return "No primary provider can be found for the smart card."; }
            if (ErrC == SCARD_E_ICC_CREATEORDER) { return "The requested order of object creation is not supported."; }
            if (ErrC == SCARD_E_UNSUPPORTED_FEATURE) { return "This smart card does not support the requested feature."; }
            if (ErrC == SCARD_E_DIR_NOT_FOUND) { return "The specified directory does not exist in the smart card."; }
            if (ErrC == SCARD_E_FILE_NOT_FOUND) { return "The specified file does not exist in the smart card."; }
            if (ErrC == SCARD_E_NO_DIR) { return "The supplied path does not represent a smart card directory."; }
            if (ErrC == SCARD_E_NO_FILE) { return "The supplied path does not represent a smart card file."; }
            if (ErrC == SCARD_E_NO_ACCESS) { return "Access is denied to the file."; }
            if (ErrC == SCARD_E_WRITE_TOO_MANY) { return "An attempt was made to write more data than would fit in the target object."; }
            if (ErrC == SCARD_E_BAD_SEEK) { return "An error occurred in setting the smart card file object pointer."; }
            if (ErrC == SCARD_E_INVALID_CHV) { return "The supplied PIN is incorrect."; }
            if (ErrC == SCARD_E_UNKNOWN_RES_MNG) { return "An unrecognized error code was returned from a layered component."; }
            if (ErrC == SCARD_E_NO_SUCH_CERTIFICATE) { return "The requested certificate does not exist."; }
            if (ErrC == SCARD_E_CERTIFICATE_UNAVAILABLE) { return "The requested certificate could not be obtained."; }
            if (ErrC == SCARD_E_NO_READERS_AVAILABLE) { return "No smart card reader is available."; }
            if (ErrC == SCARD_E_COMM_DATA_LOST) { return "A communications error with the smart card has been detected."; }
            if (ErrC == SCARD_E_NO_KEY_CONTAINER) { return "SCARD_E_NO_KEY_CONTAINER"; }
            if (ErrC == SCARD_W_UNSUPPORTED_CARD) { return "The reader cannot communicate with the card, due to ATR string configuration conflicts."; }
            if (ErrC == SCARD_W_UNRESPONSIVE_CARD) { return "The smart card is not responding to a reset."; }
            if (ErrC == SCARD_W_UNPOWERED_CARD) { return "Power has been removed from the smart card, so that further communication is not possible."; }
            if (ErrC == SCARD_W_RESET_CARD) { return "The smart card has been reset, so any shared state information is not valid."; }
            if (ErrC == SCARD_W_REMOVED_CARD) { return "The smart card has been removed, so further communication is not possible."; }
            if (ErrC == SCARD_W_SECURITY_VIOLATION) { return "Access was denied because of a security violation."; }
            if (ErrC == SCARD_W_WRONG_CHV) { return "The card cannot be accessed because the wrong PIN was presented."; }
            if (ErrC == SCARD_W_CHV_BLOCKED) { return "The card cannot be accessed because the maximum number of PIN entry attempts has been reached."; }
            if (ErrC == SCARD_W_EOF) { return "The end of the smart card file has been reached."; }
            if (ErrC == SCARD_W_CANCELLED_BY_USER) { return "The action was canceled by the user."; }
            if (ErrC == SCARD_W_CARD_NOT_AUTHENTICATED) { return "SCARD_W_CARD_NOT_AUTHENTICATED"; }
            if (ErrC == SCARD_E_SERVER_TOO_BUSY) { return "SCARD_E_SERVER_TOO_BUSY"; }
            if (ErrC == SCARD_W_CACHE_ITEM_NOT_FOUND) { return "SCARD_W_CACHE_ITEM_NOT_FOUND"; }
            if (ErrC == SCARD_W_CACHE_ITEM_STALE) { return "SCARD_W_CACHE_ITEM_STALE"; }
            if (ErrC == SCARD_W_CACHE_ITEM_TOO_BIG) { return "SCARD_W_CACHE_ITEM_TOO_BIG"; }
            return "UNKNOWN ERROR";
        }


        /// <summary>
        /// Sequential layout keeps the two fields in declaration order when marshalled; ReadCard
        /// sets its length to 8 and passes it as the receive-side request to SCardTransmit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class SCARD_IO_REQUEST
        {
            internal uint dwProtocol = 0;
            internal int cbPciLength;
        }
    }
}
