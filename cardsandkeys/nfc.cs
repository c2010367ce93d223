/*
 * Drives a serial-port NFC payment reader through a framed text protocol. Each public operation
 * (initialise, pay, cancel, day close, market close, diagnostics, close) calls SendMessage in a
 * retry loop. SendMessage builds and sends the frame, then polls the port until a success or error
 * answer arrives or the timeout passes. The class keeps the last result, the retry count, the
 * message counter and the reader-open flag in fields, so these operations share that state.
 * InitializeReader must run first: it opens the port that every later send writes to.
 */
namespace cardsandkeys
{
    using System;
    using System.IO.Ports;
    using System.Text;
    using System.Threading;

    internal class nfc
    {
        #region Declarations

        /// <summary>
        /// Command codes put in the first two digits of every frame. A successful answer echoes the
        /// code plus 50, for example payment 6 becomes 56.
        /// </summary>
        private const int COMMAND_INIT = 1;
        private const int COMMAND_OPEN = 2;
        private const int COMMAND_CLOSE = 3;
        private const int COMMAND_DAYCLOSE = 8;
        private const int COMMAND_MARKETCLOSE = 9;
        private const int COMMAND_DIAG_LOCAL = 4;
        private const int COMMAND_PAYMENT = 6;
        private const int COMMAND_CANCELPAYMENT = 7;

        /// <summary>
        /// Error codes the reader reports inside an error answer. SendMessage returns them and
        /// ErrorMessage maps them to German text; -1 (no answer) and 99 (unparsable code) are
        /// produced locally.
        /// </summary>
        private const int ERROR_NO_INIT = 101;
        private const int ERROR_NO_OPEN = 102;
        private const int ERROR_NO_CLOSE = 103;
        private const int ERROR_NO_PAYMENT = 104;
        private const int ERROR_SAM = 201;
        private const int ERROR_SIM = 202;
        private const int ERROR_LNG = 203;
        private const int ERROR_BON = 204;
        private const int ERROR_NO_TX_ID = 205;
        private const int ERROR_TOO_MUCH_TX = 206;
        private const int ERROR_CLOSING_FIRST = 207;
        private const int ERROR_TIMEOUT = 301;
        private const int ERROR_WRONG_CARD = 302;
        private const int ERROR_OLD_CARD = 303;
        private const int ERROR_CARD_LOCKED = 304;
        private const int ERROR_LIMIT = 305;
        private const int ERROR_NO_MACRO = 306;
        private const int ERROR_READ = 307;
        private const int ERROR_WALLET_LOCKED = 308;
        private const int ERROR_WRONG_CURRENCY = 309;
        private const int ERROR_INT_PARSE = 401;
        private const int ERROR_CRC = 402;
        private const int ERROR_CMD = 403;
        private const int ERROR_MESSAGE_TOO_SMALL = 404;
        private const int ERROR_WRONG_LEN_PAYLOAD = 405;
        private const int ERROR_UNEXPECTED_PAYLOAD_LEN = 406;
        private const int ERROR_POS_ID = 407;
        private const int ERROR_MESSAGE_TIMEOUT = 408;
        private const int ERROR_MESSAGE_TOO_LONG = 409;

        short m_comport = 1;
        string m_setting = "115200,N,8,1";
        /// <summary>
        /// Both values are used only in SendMessage: m_waitms is the poll interval, and m_timeout
        /// is sent with payments and also sets the read and answer deadlines.
        /// </summary>
        int m_waitms = 100;
        int m_timeout = 20;
        int m_maxamount = 100000; // max amount of cents that can be paid with NFC
        /// <summary>
        /// Upper bound on m_errorcount in every retry loop; SendMessage raises m_errorcount on each
        /// call that gets no success answer.
        /// </summary>
        int m_maxerror = 10;
        DateTime m_lastaction = DateTime.Now;

        string m_logpath = "";
        string m_idnr = "";
        string m_terminalid = "aadeadbeef";
        string m_payload = "";
        string m_returnmessage = "";
        int m_messagecounter = 0;
        int m_error = 0;
        int m_errorcount = 0;
        int m_result = 0;
        int m_invoicenr = 0;

        /// <summary>
        /// Set only when the reader answers the open command with 52, and cleared on close or on
        /// the not-initialised and not-open errors.
        /// </summary>
        bool m_readeropen = false;

        /// <summary>
        /// STX and ETX control characters that frame each outgoing message and mark the start of
        /// each answer.
        /// </summary>
        string SOT = char.ConvertFromUtf32(2);
        string EOT = char.ConvertFromUtf32(3);
        /// <summary>
        /// Start of an error answer; SendMessage stops polling as soon as this or the expected
        /// success prefix shows up.
        /// </summary>
        string RESPONSE_ERROR = char.ConvertFromUtf32(2) + "99";

        CRC m_crc = new CRC();
        System.IO.Ports.SerialPort m_spCom;

        private string m_curText = "";

        #endregion

        #region Variables

        public int WaitMS
            // time in milliseconds to wait between reads of the response
        {
            get { return m_waitms; }
            set { m_waitms = value; }
        }
        public short ComPort
            // port number
        {
            get { return m_comport; }
            set { m_comport = value; }
        }
        public string IDNR
            // ID Number of the cash register.
        {
            get { return m_idnr; }
            set { m_idnr = value; }
        }
        public string Setting
            // port settings 115200,N,8,1
        {
            get { return m_setting; }
            set { m_setting = value; }
        }
        public string TerminalId
            // terminal id sent with every message
        {
            get { return m_terminalid; }
            set { m_terminalid = value; }
        }
        public int MaxAmount
            //maximum amount for payment in cents
        {
            get { return m_maxamount; }
            set { m_maxamount = value; }
        }
        public int TimeOut
            // timeout for payment in seconds
        {
            get { return m_timeout; }
            set { m_timeout = value; }
        }
        public int InvoiceNr
            // payment ID on our side.
        {
            get { return m_invoicenr; }
            set { m_invoicenr = value; }
        }

        #endregion

        #region public methods

        /// <summary>
        /// The port must be opened before OpenReader, because SendMessage writes straight to
        /// m_spCom.
        /// </summary>
        public void InitializeReader()
        {
            writeLog("INIT READER;-;" + "".PadRight(87, '*'));
            OpenPort();
            OpenReader();
        }

        /// <summary>
        /// CloseReader already closes the port, so the ClosePort call after it finds the port
        /// closed and does nothing.
        /// </summary>
        public void Dispose()
        {
            CloseReader();
            ClosePort();
        }

        /// <summary>
        /// Only the reader is reopened here, not the port, so InitializeReader must have opened the
        /// port earlier.
        /// </summary>
        public void DayClose()
        {
            if (!m_readeropen)
            {
                OpenReader();
            }

            writeLog("DAYCLOSE;-;" + "".PadRight(87, '*'));
            m_errorcount = 0;
            m_result = 0;
            // Repeats while no result exists yet, or while the answer is a CRC error and fewer
            // than MaxError sends have failed. Any other result, success or error, ends the loop.
            while ((m_result == 0) || (m_result == ERROR_CRC && m_errorcount < m_maxerror))
            {
                m_result = SendMessage(COMMAND_DAYCLOSE);
            }

            // Day close succeeds only with 58 (8 + 50); any other result raises an exception that
            // carries the raw answer text.
            if (m_result != 58)
            {
                throw new Exception(m_result.ToString() + ":" + m_returnmessage);
            }
        }
        public void MarketClose()
        {
            writeLog("MARKETCLOSE;-;" + "".PadRight(87, '*'));
            if (!m_readeropen)
            {
                OpenReader();
            }

            m_errorcount = 0;
            m_result = 0;
            while ((m_result == 0) || (m_result == ERROR_CRC && m_errorcount < m_maxerror))
            {
                m_result = SendMessage(COMMAND_MARKETCLOSE);
            }

            // 59 is the market-close command plus 50, the expected success answer.
            if (m_result != 59)
            {
                throw new Exception(m_result.ToString() + ":" + m_returnmessage);
            }
        }
        /// <summary>
        /// Sends the current InvoiceNr as a ten-digit payload, so 42 goes out as 0000000042. The
        /// result is stored in m_result but not checked.
        /// </summary>
        public void CancelPayment()
        {
            writeLog("CANCEL PAYMENT;-;" + "".PadRight(87, '*'));
            m_errorcount = 0;
            m_result = 0;
            while ((m_result == 0) || (m_result == ERROR_CRC && m_errorcount < m_maxerror))
            {
                m_result = SendMessage(COMMAND_CANCELPAYMENT, null, m_invoicenr.ToString().PadLeft(10, '0'));
            }
        }
        public int MaxError
        {
            get { return m_maxerror; }
            set { m_maxerror = value; }
        }
        public int Error
        {
            get { return m_error; }
        }
        /// <summary>
        /// Writable from outside, which lets a caller force decrease to run a full InitializeReader
        /// on its next call.
        /// </summary>
        public bool ReaderOpened
        {
            get { return m_readeropen; }
            set { m_readeropen = value; }
        }
        /// <summary>
        /// Used as a plain prefix for the log file name, so it needs a trailing directory
        /// separator. An empty value turns logging off.
        /// </summary>
        public string LogPath
        {
            get { return m_logpath; }
            set { m_logpath = value; }
        }
        #endregion

        #region serial port methods

        /// <summary>
        /// Replaces any existing port object with a new one built from Setting. Any failure on the
        /// way, including a malformed Setting, comes back as one exception with a German message.
        /// </summary>
        private void OpenPort()
        {
            try
            {
                if (m_spCom != null)
                {
                    if (m_spCom.IsOpen)
                    {
                        m_spCom.Close();
                    }

                    m_spCom.Close();
                    m_spCom.Dispose();
                    // Forces a collection and waits for finalizers after disposing the old port,
                    // before a new port object is created for the same COM name.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }

                m_spCom = new System.IO.Ports.SerialPort();
                // Setting is read as four comma-separated parts: baud, parity letter, data bits,
                // stop bits. "115200,N,8,1" gives 115200 baud, no parity, 8 data bits and one stop
                // bit. A parity or stop-bit value that matches no branch leaves the SerialPort
                // default in place.
                string[] sSetting = m_setting.Split(',');
                m_spCom.Encoding = Encoding.Default;
                m_spCom.PortName = "COM" + m_comport.ToString();
                m_spCom.BaudRate = Convert.ToInt32(sSetting[0]);
                // TimeOut is in seconds, so 20 becomes a 20000 ms read timeout.
                m_spCom.ReadTimeout = m_timeout * 1000;
                if (sSetting[1].ToUpper() == "E")
                {
                    m_spCom.Parity = System.IO.Ports.Parity.Even;
                }
                else if (sSetting[1].ToUpper() == "N")
                {
                    m_spCom.Parity = System.IO.Ports.Parity.None;
                }
                else if (sSetting[1].ToUpper() == "O")
                {
                    m_spCom.Parity = System.IO.Ports.Parity.Odd;
                }
                else if (sSetting[1].ToUpper() == "M")
                {
                    m_spCom.Parity = System.IO.Ports.Parity.Mark;
                }
                else if (sSetting[1].ToUpper() == " ")
                {
                    m_spCom.Parity = System.IO.Ports.Parity.Space;
                }

                m_spCom.DataBits = Convert.ToInt16(sSetting[2]);
                if (sSetting[3] == "0")
                {
                    m_spCom.StopBits = System.IO.Ports.StopBits.None;
                }
                else if (sSetting[3] == "1")
                {
                    m_spCom.StopBits = System.IO.Ports.StopBits.One;
                }
                else if (sSetting[3] == "2")
                {
                    m_spCom.StopBits = System.IO.Ports.StopBits.Two;
                }
                else if (sSetting[3] == "1.5")
                {
                    m_spCom.StopBits = System.IO.Ports.StopBits.OnePointFive;
                }

                writeLog("OPEN PORT;" + m_spCom.PortName + ";" + m_setting);
                m_spCom.Open();
            }
            catch (Exception ex)
            {
                throw new Exception("Port ist bereits in Verwendung oder nicht vorhanden. " + ex.Message);
            }
        }


        /// <summary>
        /// Takes a payment of Amount cents and returns Amount once the reader answers 56. Every
        /// failure ends in an exception. Some reader errors are repaired and the payment retried:
        /// errors about initialisation, open state or pending closing. Each repair adds one to the
        /// error count.
        /// </summary>
        public int decrease(int Amount)
        {
            // Reopens port and reader when either is down, so a payment can be the first call
            // after construction.
            if (!m_readeropen || !m_spCom.IsOpen)
            {
                InitializeReader();
            }

            writeLog("PAYMENT;0;" + Amount.ToString());

            m_errorcount = 0;
            m_result = 0;

            // Unlike the other retry loops, this one also stops once m_errorcount passes MaxError.
            // The recovery branches below set m_result back to 0 to start another round.
            while ((m_result == 0) && m_errorcount <= m_maxerror)
            {
                m_result = SendMessage(COMMAND_PAYMENT, Amount);
                if (m_result == 56)
                {
                    m_errorcount = 0;
                    return Amount;
                }

                // A CRC error while under MaxError retries the same payment. Once the count
                // reaches MaxError, the CRC error falls through to the final else and is thrown as
                // 402.
                if ((m_result == ERROR_CRC) && m_errorcount < m_maxerror)
                {
                    m_result = 0;
                }
                else if (m_result == -1)
                {
                    // -1 means no answer arrived in time; SendMessage has already sent a cancel
                    // for the payment.
                    throw new Exception("-01:" + ErrorMessage(m_result));
                }
                else if (m_result == ERROR_NO_INIT)
                {
                    writeLog("FAILED;" + (m_result).ToString() + " NO INIT");
                    m_readeropen = false;
                    // InitializeReader ends in OpenReader, which resets m_errorcount, so the count
                    // is saved and restored plus one. Without this, repeated reinitialisation
                    // could loop forever.
                    int errors = m_errorcount;
                    InitializeReader();
                    m_result = 0;
                    m_errorcount = errors + 1;
                }
                else if (m_result == ERROR_NO_OPEN || m_result == ERROR_NO_CLOSE || m_result == ERROR_TOO_MUCH_TX || m_result == ERROR_CLOSING_FIRST)
                {
                    // For open, close, too-many-transactions and closing-first errors, a day close
                    // is tried first. A market close follows only if the day close did not answer
                    // 58, and then the reader is reinitialised.
                    bool dayclose = false;
                    m_readeropen = false;
                    m_result = 0;
                    try
                    {
                        // This inner SendMessage raises m_errorcount on failure; the saved count
                        // below overwrites that change.
                        if (SendMessage(COMMAND_DAYCLOSE) == 58)
                        {
                            dayclose = true;
                        }
                    }
                    catch { /* dayclose is first try to fix the NO_CLOSE error if it failes the marketclose will be done.*/ }

                    if (!dayclose)
                    {
                        try
                        {
                            SendMessage(COMMAND_MARKETCLOSE);
                        }
                        catch { }
                    }
                    int errors = m_errorcount;
                    InitializeReader();
                    m_result = 0;
                    m_errorcount = errors + 1;
                }
                else
                {
                    // Any other reader error, such as a locked card or a lack of limit, ends the
                    // payment at once.
                    throw new Exception(m_result.ToString() + ":" + ErrorMessage(m_result));
                }
            }
            // Reached once a recovery branch pushes the count past MaxError. It reports the last
            // error code parsed from a reader answer, not necessarily the current result.
            throw new Exception(m_error.ToString() + ":" + ErrorMessage(m_error));
        }

        /// <summary>
        /// The outer catch absorbs every failure, including the wrapped exception from the inner
        /// catch and a port that was never created, so ClosePort never throws.
        /// </summary>
        private void ClosePort()
        {
            try
            {
                if (m_spCom.IsOpen)
                {
                    writeLog("CLOSE PORT;-;" + "".PadRight(87, '*'));
                    try
                    {
                        m_spCom.Close();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Port kann nicht geschlossen werden. " + ex.Message);
                    }
                }
            }
            catch
            {
                /* No Luck*/
            }
        }

        #endregion

        #region reader methods

        /// <summary>
        /// Sends the init command with payload "AT" and then the open command, each in its own CRC
        /// retry loop. Exceptions are swallowed, so a caller learns of failure only through
        /// ReaderOpened staying false.
        /// </summary>
        private void OpenReader()
        {
            try
            {
                writeLog("OPEN READER;-;" + "".PadRight(87, '*'));
                m_errorcount = 0;
                m_result = 0;
                while ((m_result == 0) || (m_result == ERROR_CRC && m_errorcount < m_maxerror))
                {
                    m_result = SendMessage(COMMAND_INIT, null, "AT");
                }

                m_errorcount = 0;
                m_result = 0;
                while ((m_result == 0) || (m_result == ERROR_CRC && m_errorcount < m_maxerror))
                {
                    m_result = SendMessage(COMMAND_OPEN);
                }

                // 52 is the open command (2) plus 50; any other result leaves the reader marked
                // closed.
                if (m_result == 52)
                {
                    m_readeropen = true;
                }
            }
            catch { /*Dont care*/ }
        }
        /// <summary>
        /// Runs a day close before the close command, then closes the port. Any exception, for
        /// example from an unopened port, is swallowed and then m_readeropen keeps its old value.
        /// </summary>
        public void CloseReader()
        {
            try
            {
                writeLog("CLOSE READER;-;" + "".PadRight(87, '*'));
                m_errorcount = 0;
                m_result = 0;
                while ((m_result == 0) || (m_result == ERROR_CRC && m_errorcount < m_maxerror))
                {
                    m_result = SendMessage(COMMAND_DAYCLOSE, null);
                }

                m_errorcount = 0;
                m_result = 0;
                while ((m_result == 0) || (m_result == ERROR_CRC && m_errorcount < m_maxerror))
                {
                    m_result = SendMessage(COMMAND_CLOSE, null);
                }

                ClosePort();
                m_readeropen = false;
            }
            catch { /*Dont care*/ }
        }
        /// <summary>
        /// The diagnostic result is left in m_result and the raw answer in LastReturnMessage;
        /// nothing is thrown here.
        /// </summary>
        public void Diagnostics()
        {
            writeLog("Diagnostics;-;" + "".PadRight(87, '*'));
            m_errorcount = 0;
            m_result = 0;
            while ((m_result == 0) || (m_result == ERROR_CRC && m_errorcount < m_maxerror))
            {
                m_result = SendMessage(COMMAND_DIAG_LOCAL);
            }
        }

        #endregion
        /// <param name="AmountToPay">Amount to pay</param>
        /// <param name="Message">payload string</param>
        private int SendMessage(int iCommand, int? AmountToPay = null, string Message = null)
        {
            // Header: two-digit command, two-digit message counter, terminal id, then a four-digit
            // payload length. Reading NextMessage here advances the counter on every send.
            string sMessage = iCommand.ToString("00") + NextMessage.ToString("00") + TerminalId;
            // With iCommand 6 the expected answer starts with STX followed by "56".
            string sAnswerPrefix = SOT + (iCommand + 50).ToString("00");
            string sAnswer = "";
            int iIndex = -1;
            // A payment payload is 22 characters: a ten-digit amount, a ten-digit invoice number
            // and a two-digit timeout. A text Message adds its own length instead. For "AT" the
            // length field reads 0002.
            int iLenPayload = (AmountToPay == null) ? 0 : (3 * 6) + 4;
            if (Message != null) { iLenPayload = iLenPayload + Message.Length; }
            sMessage = sMessage + iLenPayload.ToString("0000");
            if (iLenPayload > 0 && AmountToPay != null)
            {
                sMessage = sMessage + AmountToPay.ToString().PadLeft(10, '0');
                sMessage = sMessage + m_invoicenr.ToString().PadLeft(10, '0');
                sMessage = sMessage + m_timeout.ToString("00");
            }
            else if (iLenPayload > 0 && Message != null)
            {
                sMessage = sMessage + Message;
            }
            // The CRC covers the header and payload only; STX, ETX and the CRC text itself are
            // added around it afterwards.
            string sCRC = m_crc.CRC16_CCIT(sMessage);
            sMessage = SOT + sMessage + EOT + sCRC;
            m_returnmessage = "";
            // Old input is cleared before writing, so a stale answer from an earlier command
            // cannot be matched as this one's reply.
            m_spCom.DiscardInBuffer();
            m_spCom.DiscardOutBuffer();
            m_spCom.ReadExisting();

            writeLog("SEND;0;" + sMessage);
            m_spCom.Write(sMessage);

            // Waits the payment timeout plus two seconds, so the reader can report its own timeout
            // first. The poll reads what has arrived every WaitMS milliseconds and stops early
            // when either answer prefix appears.
            DateTime TimeOut = DateTime.Now.AddSeconds(this.m_timeout + 2);
            while ((DateTime.Now <= TimeOut) && ((m_returnmessage.IndexOf(sAnswerPrefix) == -1) && (m_returnmessage.IndexOf(RESPONSE_ERROR) == -1)))
            {
                Thread.Sleep(this.m_waitms);
                m_returnmessage += m_spCom.ReadExisting();
            }

            // Success is judged only by the prefix being present anywhere in the buffer; the rest
            // of the answer is logged but not parsed.
            iIndex = m_returnmessage.IndexOf(sAnswerPrefix);
            if (iIndex > -1)
            {
                sAnswer = m_returnmessage.Substring(iIndex);
                writeLog("SUCCESS;" + sAnswerPrefix.Replace(SOT, "") + m_returnmessage);
                return iCommand + 50;
            }

            // Every call without a success answer counts as one error, whether the reader answered
            // with an error or did not answer at all.
            m_errorcount++;
            // ist die Anwort von der NFC Reader
            iIndex = m_returnmessage.IndexOf(RESPONSE_ERROR);
            if (iIndex > -1)
            {
                sAnswer = m_returnmessage.Substring(iIndex);
                try
                {
                    // The three-digit error code is read at a fixed offset from the STX of the
                    // error answer. Too short an answer or non-digit text lands in the catch.
                    this.m_error = Convert.ToInt32(sAnswer.Substring(19, 3));
                    writeLog("FAILED;" + m_error.ToString() + ";" + m_returnmessage);
                }
                catch
                {
                    // 99 stands for an error answer whose code could not be read; decrease treats
                    // it like any other reader error.
                    m_error = 99;
                    writeLog("FAILED;99;" + m_returnmessage);
                }
                return m_error;
            }

            // After a timeout during a payment, a cancel for the current invoice is sent.
            // CancelPayment itself reenters SendMessage and changes m_result and m_errorcount.
            if (AmountToPay != null)
            {
                this.CancelPayment();
            }

            writeLog("FAILED;-1;" + "CASHIER TIMEOUT");
            return -1;
        }

        /// <summary>
        /// Maps a result code to a German message for exceptions. The not-initialised and not-open
        /// codes also clear m_readeropen as a side effect.
        /// </summary>
        private string ErrorMessage(int iErrorCode)
        {
            if (iErrorCode == ERROR_CARD_LOCKED)
            {
                return "Karte gesperrt";
            }
            else if (iErrorCode == ERROR_CMD)
            {
                return "unbekannter Befehl";
            }
            else if (iErrorCode == ERROR_NO_INIT)
            {
                m_readeropen = false;
                return "Leser nicht initialisiert";
            }
            else if (iErrorCode == ERROR_NO_OPEN)
            {
                m_readeropen = false;
                return "Lesern nicht geöffnet";
            }
            else if (iErrorCode == ERROR_NO_CLOSE)
            {
                return "Leser nicht geschlossen";
            }
            else if (iErrorCode == ERROR_NO_PAYMENT)
            {
                return "Es läuft keine Zahlung";
            }
            else if (iErrorCode == ERROR_SAM)
            {
                return "Keine SAM Karte im Terminal";
            }
            else if (iErrorCode == ERROR_SIM)
            {
                return "keine SIM vorhanden";
            }
            else if (iErrorCode == ERROR_LNG)
            {
                return "Sprache nicht verfügbar";
            }
            else if (iErrorCode == ERROR_BON)
            {
                return "Transaktionsnummer falsch";
            }
            else if (iErrorCode == ERROR_NO_TX_ID)
            {
                return "Keine Transaktionsnummer Zahlung zur Zeit nicht möglich";
            }
            else if (iErrorCode == ERROR_TOO_MUCH_TX)
            {
                return "Tagesabschluss muss durchgeführt werden";
            }
            else if (iErrorCode == ERROR_CLOSING_FIRST)
            {
                return "Tagesabschluss muss durchgeführt werden";
            }
            else if (iErrorCode == ERROR_TIMEOUT)
            {
                return "Timeout";
            }
            else if (iErrorCode == ERROR_WRONG_CARD)
            {
                return "Falsche Karte";
            }
            else if (iErrorCode == ERROR_OLD_CARD)
            {
                return "Karte ungueltig";
            }
            else if (iErrorCode == ERROR_CARD_LOCKED)
            {
                return "Karte gesperrt";
            }
            else if (iErrorCode == ERROR_LIMIT)
            {
                return "Nicht genug Limit";
            }
            else if (iErrorCode == ERROR_NO_MACRO)
            {
                return "Makropayment nicht aktiv";
            }
            else if (iErrorCode == ERROR_READ)
            {
                return "Kartenlesefehler";
            }
            else if (iErrorCode == ERROR_WALLET_LOCKED)
            {
                return "Wallet nicht freigeschaltet";
            }
            else if (iErrorCode == ERROR_WRONG_CURRENCY)
            {
                return "Karte ist für andere Währung initialisiert";
            }
            else if (iErrorCode == ERROR_INT_PARSE)
            {
                return "Zahlenwert konnte nicht als Zahl interpretiert werden";
            }
            else if (iErrorCode == ERROR_CRC)
            {
                return "falscher CRC";
            }
            else if (iErrorCode == ERROR_MESSAGE_TOO_SMALL)
            {
                return "Länge der empafangenen Nachricht ist kleiner als fixe Länge des Header";
            }
            else if (iErrorCode == ERROR_WRONG_LEN_PAYLOAD)
            {
                return "Ungültige Länge der Payload";
            }
            else if (iErrorCode == ERROR_UNEXPECTED_PAYLOAD_LEN)
            {
                return "Ungültige Länge der Payload";
            }
            else if (iErrorCode == ERROR_POS_ID)
            {
                return "falsche Kassen ID";
            }
            else if (iErrorCode == ERROR_MESSAGE_TIMEOUT || iErrorCode == -1)
            {
                return "Zeitüberschreitung";
            }
            else if (iErrorCode == ERROR_MESSAGE_TOO_LONG)
            {
                return "Es wurden zu viele Zeichen gesendet";
            }
            else
            {
                return "unbekannter Fehler";
            }
        }

        // counter for message number
        public int NextMessage
        {
            get
            {
                m_messagecounter = m_messagecounter + 1;
                // Numbers run 1 to 99 and then wrap to 1, so they always fit the two-digit header
                // field.
                if (m_messagecounter > 99)
                {
                    m_messagecounter = 1;
                }
                return m_messagecounter;
            }
        }

        /// <summary>
        /// Holds everything read for the last SendMessage call, including any bytes before the
        /// matched answer.
        /// </summary>
        public string LastReturnMessage
        {
            get
            {
                return m_returnmessage;
            }
        }

        private void writeLog(string sLogLine)
        {
            // Writes one log file per day, NFC_PROTOKOLL_ with the date as yyyyMMdd, under
            // LogPath. The directory is created when missing. Each line starts with a timestamp
            // and a semicolon.
            if (m_logpath.Length > 0)
            {
                DateTime now = DateTime.Now;
                string sLogFile = m_logpath + "NFC_PROTOKOLL_" + now.ToString("yyyyMMdd") + ".txt";
                if (!System.IO.Directory.Exists(m_logpath))
                {
                    System.IO.Directory.CreateDirectory(m_logpath);
                }
                if (!System.IO.File.Exists(sLogFile))
                {
                    System.IO.StreamWriter sw = System.IO.File.CreateText(sLogFile);
                    sw.WriteLine(now.ToString("dd.MM.yyyy HH:mm:ss") + ";" + sLogLine);
                    sw.Close();
                }
                else
                {
                    System.IO.StreamWriter sw = System.IO.File.AppendText(sLogFile);
                    sw.WriteLine(now.ToString("dd.MM.yyyy HH:mm:ss") + ";" + sLogLine);
                    sw.Close();
                }
            }
        }
    }
}
