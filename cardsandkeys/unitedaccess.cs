/*
 * Talks to a card reader over a serial port to read a card's number and stored amount, and to book
 * amounts on and off the card. InitializeReader must run first, because it creates the port object
 * that every other member uses, attaches the receive handler and opens the port from the Setting
 * string. ReadCard, Increase and Decrease write short ASCII commands. They then poll in 50 ms
 * steps until the handler has filled _buffer, _idnr and _amount or cleared m_readStarted, or until
 * WaitMS passes. The handler runs on the port's event thread. WriteAmount reads the card and calls
 * Increase or Decrease with the difference to the target amount.
 */
using System;
using System.IO.Ports;

namespace cardsandkeys
{
    class UnitedAccess
    {
        const char STX = (char)0x02;
        const char ETX = (char)0x03;

        /// <summary>
        /// The handler compares these reply letters, ignoring case, with the first character of the
        /// received text. READ_SEPERATOR splits a card reply into the card number and the amount.
        /// </summary>
        const string NO_CARD = "N";
        const string READ_CARD = "r";
        const string WRITE_CARD = "w";
        const string READ_SEPERATOR = ";";
        const string WRITE_SUCCESS = "P";
        const string WRITE_FAILED = "M";


        /// <summary>
        /// OpenPort turns this number into a port name, so 1 becomes COM1.
        /// </summary>
        short m_comport = 1;
        /// <summary>
        /// OpenPort reads the fields in this order: baud rate, parity letter, data bits, stop bits
        /// and an optional DTR flag, separated by commas.
        /// </summary>
        string m_setting = "9600,N,8,1,1";
        string _idnr = "";
        string _buffer = string.Empty;

        byte m_maxerrorcount = 10;
        /// <summary>
        /// Timeout in milliseconds for each wait on a reader reply.
        /// </summary>
        int m_waitms = 1000;

        int _amount;

        /// <summary>
        /// When this is above zero, a card number longer than this keeps only its last LengthString
        /// characters.
        /// </summary>
        short m_length = 0;
        string m_logPath = "";
        int _errorCount;
        bool m_reverseserial = false;
        /// <summary>
        /// ReadCard sets this and the receive handler clears it once a complete reply has arrived,
        /// which ends ReadCard's wait early.
        /// </summary>
        bool m_readStarted = false;

        System.IO.Ports.SerialPort spCom;

        public UnitedAccess()
        {
        }


        /// <summary>
        /// A non-empty path creates the folder if needed and gets a trailing backslash, so WriteLog
        /// can append the file name directly. An empty path turns logging off.
        /// </summary>
        public string LogPath
        {
            get { return m_logPath; }
            set
            {
                m_logPath = value;
                if (m_logPath.Length > 0)
                {
                    if (!System.IO.Directory.Exists(m_logPath))
                        System.IO.Directory.CreateDirectory(m_logPath);
                    if (!m_logPath.EndsWith("\\"))
                        m_logPath += "\\";
                }
            }
        }




        public short ComPort
        {
            get
            {
                return m_comport;
            }
            set
            {
                m_comport = value;
            }
        }

        public string Setting
        {
            get
            {
                return m_setting;
            }
            set
            {
                m_setting = value;
            }
        }

        public byte MaxErrorCount
        {
            get
            {
                return m_maxerrorcount;
            }
            set
            {
                m_maxerrorcount = value;
            }
        }

        public bool ReverseSerial
        {
            get
            {
                return m_reverseserial;
            }
            set
            {
                m_reverseserial = value;
            }
        }

        public int WaitMS
        {
            get
            {
                return m_waitms;
            }
            set
            {
                m_waitms = value;
            }
        }

        public short LengthString
        {
            get
            {
                return m_length;
            }
            set
            {
                m_length = value;
            }
        }


        /// <summary>
        /// Errors are logged, not thrown, so the caller has to check IsOpen afterwards. The handler
        /// is attached before the port is opened, so a later reopen also receives replies.
        /// </summary>
        public void InitializeReader()
        {

            try
            {
                WriteLog("Init Started;;;");

                spCom = new System.IO.Ports.SerialPort();
                spCom.DataReceived += new SerialDataReceivedEventHandler(SpCom_DataReceived);
                OpenPort();
                WriteLog("Init Finished;;;");
            }
            catch (Exception ex)
            {
                WriteLog("Init Failed;" + ex.Message);
            }

        }

        /// <summary>
        /// The buffer, card number and amount are cleared before the command is sent, so a reply left over from
        /// an earlier command is not read. Waits until the handler clears m_readStarted or WaitMS
        /// runs out. Errors are only logged.
        /// </summary>
        public void ReadCard()
        {
            try
            {
                // Opens the port again if it was closed, using the current ComPort and Setting.
                OpenPort();
                _buffer = "";
                _idnr = "";
                _amount = 0;
                // This is set before the write, so a reply that arrives at once can still clear
                // it.
                m_readStarted = true;
                spCom.Write(READ_CARD);
                //Read COM MS
                DateTime endtime = DateTime.Now.AddMilliseconds(m_waitms);
                // On timeout IDNR stays empty and Amount stays 0.
                while (m_readStarted && DateTime.Now < endtime)
                {
                    System.Threading.Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {
                WriteLog("ReadCard Error:" + ex.Message);
            }
        }

        public string IDNR
        {
            get
            {
                return _idnr;
            }
        }

        public int Amount
        {
            get
            {
                return _amount;
            }
        }

        /// <summary>
        /// Reads the port object created by InitializeReader, so it cannot be used before that
        /// call.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return spCom.IsOpen;
            }
        }

        public void Close()
        {
            if ((spCom != null) && (spCom.IsOpen))
                spCom.Close();
        }

        /// <summary>
        /// Reads the card first so _amount holds the current value, then sends "d" and the amount.
        /// For example, Decrease(150) writes "d 150".
        /// </summary>
        public void Decrease(int DecreaseAmount)
        {
            ReadCard();
            string DCAmount = DecreaseAmount.ToString();
            string WriteString = "d " + DCAmount;
            // Cleared after ReadCard, so the wait below only ends on the reply to this command.
            _buffer = "";
            spCom.Write(WriteString);
            //Read COM MS
            DateTime endtime = DateTime.Now.AddMilliseconds(m_waitms);
            while (string.IsNullOrEmpty(_buffer) && DateTime.Now < endtime)
            {
                System.Threading.Thread.Sleep(50);
            }
            // Only a reply of exactly "P" counts as booked. "M", any other text, or no reply
            // within WaitMS throws. On success _amount is updated from the value read before and
            // not read back from the card, so 500 minus 150 gives 350.
            if (_buffer != WRITE_SUCCESS)
                throw new InvalidOperationException("Betrag konnte nicht abgebucht werden.");
            else
                _amount = _amount - DecreaseAmount;
        }

        /// <summary>
        /// Follows the same sequence as Decrease with the "c" command. For example, Increase(200)
        /// writes "c 200" and, on a "P" reply, raises Amount from 500 to 700.
        /// </summary>
        public void Increase(int IncreaseAmount)
        {

            ReadCard();
            string ICAmount = IncreaseAmount.ToString();
            string WriteString = "c " + ICAmount;
            _buffer = "";
            spCom.Write(WriteString);
            //Read COM MS
            DateTime endtime = DateTime.Now.AddMilliseconds(m_waitms);
            while (string.IsNullOrEmpty(_buffer) && DateTime.Now < endtime)
            {
                System.Threading.Thread.Sleep(50);
            }
            if (_buffer != WRITE_SUCCESS)
                throw new InvalidOperationException("Betrag konnte nicht aufgebucht werden.");
            else
                _amount = _amount + IncreaseAmount;
        }

        /// <summary>
        /// Books the difference between the card's amount and the target. With 500 on the card,
        /// WriteAmount(320) calls Decrease(180), WriteAmount(700) calls Increase(200), and
        /// WriteAmount(500) sends nothing. Increase and Decrease each read the card again before
        /// they write.
        /// </summary>
        public void WriteAmount(int Amount)
        {
            ReadCard();
            if (!string.IsNullOrEmpty(_idnr))
            {
                if (Amount > _amount)
                {
                    int IncreaseAmount = Amount - _amount;
                    Increase(IncreaseAmount);
                }
                else if (Amount < _amount)
                {
                    int DecreaseAmount = _amount - Amount;
                    Decrease(DecreaseAmount);
                }
            }
            else
                throw new InvalidOperationException("Keine Karte gefunden.");
        }

        #region interne Funktionen
        /// <summary>
        /// Configures and opens the port only while it is closed, so changes to ComPort or Setting
        /// take effect after Close. The default "9600,N,8,1,1" gives COM1 at 9600 baud, no parity,
        /// 8 data bits, one stop bit and DTR on. Any failure, including a malformed Setting, is
        /// rethrown as a new Exception that carries the original message.
        /// </summary>
        private void OpenPort()
        {
            try
            {
                if (spCom.IsOpen == false)
                {
                    string[] Einstellungen;
                    Einstellungen = m_setting.Split(',');

                    spCom.PortName = "COM" + m_comport.ToString();
                    spCom.BaudRate = Convert.ToInt32(Einstellungen[0]);
                    // A parity letter other than E, N, O, M or a single space leaves the port's
                    // current parity unchanged.
                    if (Einstellungen[1].ToUpper() == "E")
                        spCom.Parity = Parity.Even;
                    else if (Einstellungen[1].ToUpper() == "N")
                        spCom.Parity = Parity.None;
                    else if (Einstellungen[1].ToUpper() == "O")
                        spCom.Parity = Parity.Odd;
                    else if (Einstellungen[1].ToUpper() == "M")
                        spCom.Parity = Parity.Mark;
                    else if (Einstellungen[1].ToUpper() == " ")
                        spCom.Parity = Parity.Space;
                    spCom.DataBits = Convert.ToInt16(Einstellungen[2]);
                    // A stop-bit value other than these four strings leaves the current setting
                    // unchanged.
                    if (Einstellungen[3] == "0")
                        spCom.StopBits = StopBits.None;
                    else if (Einstellungen[3] == "1")
                        spCom.StopBits = StopBits.One;
                    else if (Einstellungen[3] == "2")
                        spCom.StopBits = StopBits.Two;
                    else if (Einstellungen[3] == "1.5")
                        spCom.StopBits = StopBits.OnePointFive;
                    // The fifth field is optional, and only "1" turns DTR on.
                    if (Einstellungen.Length > 4)
                    {
                        if (Einstellungen[4] == "1")
                            spCom.DtrEnable = true;
                    }
                    spCom.RtsEnable = true;
                    spCom.Open();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Port ist bereits in Verwendung oder nicht vorhanden. " + ex.Message);

            }

        }

        private void ClosePort()
        {
            if ((spCom != null) && (spCom.IsOpen))
                spCom.Close();
        }


        /// <summary>
        /// Appends one line to a file per day named with the yyyyMMdd date, with a millisecond
        /// timestamp and a semicolon in front. Nothing is written while LogPath is empty.
        /// FileShare.ReadWrite lets other readers and writers keep the file open at the same time.
        /// </summary>
        private void WriteLog(string sLogLine)
        {
            if (m_logPath.Length > 0)
            {
                DateTime logTime = DateTime.Now;
                using (System.IO.FileStream fs = new System.IO.FileStream(
                    m_logPath + "unitedaccess_PROTOKOLL_" + logTime.ToString("yyyyMMdd") + ".txt",
                    System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
                {
                    byte[] data = System.Text.Encoding.ASCII.GetBytes(logTime.ToString("dd.MM.yyyy HH:mm:ss.fff") + ";" + sLogLine + "\r\n");
                    fs.Write(data, 0, data.Length);
                    fs.Close();
                }
            }
        }



        /// <summary>
        /// Appends whatever has arrived to _buffer, because a reply can come in several pieces. A
        /// first character of N clears the card number and the buffer. P or M only end the wait and
        /// stay in _buffer, where Increase and Decrease compare them. Any other text is treated as
        /// a card reply and parsed once the separator has arrived.
        /// </summary>
        private void SpCom_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                _buffer = _buffer + spCom.ReadExisting();
                var seperatorPos = _buffer.IndexOf(READ_SEPERATOR);
                if (_buffer.Substring(0, 1).ToUpper() == NO_CARD)
                {
                    _idnr = "";
                    _buffer = string.Empty;
                    m_readStarted = false;
                }
                else if (_buffer.Substring(0, 1).ToUpper() == WRITE_SUCCESS)
                {
                    m_readStarted = false;
                }
                else if (_buffer.Substring(0, 1).ToUpper() == WRITE_FAILED)
                {
                    m_readStarted = false;
                }
                else
                {
                    // A separator only counts if at least one character comes before it. Until
                    // then the number and amount are cleared and m_readStarted stays set, so
                    // ReadCard keeps waiting for more data.
                    if (seperatorPos > 0)
                    {
                        _idnr = "";
                        _idnr += _buffer.Substring(0, seperatorPos);
                        // For example, "000123456;250" gives the number "000123456". With
                        // LengthString 6 it is cut to "123456", leading zeros are then removed,
                        // and Amount becomes 250.
                        if (m_length > 0)
                        {
                            if (m_length < _idnr.Length)
                                _idnr = _idnr.Substring(_idnr.Length - m_length);
                        }
                        _idnr = _idnr.TrimStart('0');
                        string strAmount = _buffer.Substring(seperatorPos + 1);
                        _amount = Convert.ToInt32(strAmount);
                        m_readStarted = false;
                    }
                    else
                    {
                        _idnr = "";
                        _amount = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // A reply that cannot be parsed, such as a non-numeric amount, is logged and
                // clears the card number. m_readStarted stays set, so ReadCard waits until WaitMS
                // runs out.
                WriteLog("SpCom_DataReceived Error:" + ex.Message);
                _idnr = "";
            }
        }
        #endregion interne Funktionen
    }
}
