/*
 * Receives card identifiers sent as text frames over a serial port and keeps the latest one in
 * IDNR. InitializeReader creates the port and hooks the DataReceived handler before opening it, so
 * every frame arriving after that is parsed on the port's event thread into _idnr. ReadCard only
 * reopens the port if it has closed. Port settings come from ComPort and the comma-separated
 * Setting string and are applied only at the moment the port is opened. Failures go to a daily log
 * file under LogPath when one is set, instead of being thrown to the caller.
 */
using System;
using System.IO.Ports;

namespace cardsandkeys
{
	/// <summary>
	/// Zusammenfassung für Gmmc.
	/// </summary>
	internal class Gmmc
	{
        #region Fields
        private short m_comport = 1;                //Gmmc-Comport
        /// <summary>
        /// Format is baud,parity,data bits,stop bits and an optional fifth field. Parity is E, N,
        /// O, M or a space; stop bits are 0, 1, 2 or 1.5; a fifth field of 1 turns DTR on.
        /// </summary>
        private string m_setting = "9600,N,8,1,1";    //Gmmc-Einstellungen
        private string _idnr = "";
        private int _errorCount;
        private string m_logPath = "";
        /// <summary>
        /// Collects partial serial reads until a whole STX...ETX frame is present.
        /// </summary>
        private string _buffer = string.Empty;
        private byte m_maxerrorcount = 10;
        /// <summary>
        /// When true, the received id is reordered in two-character pairs before it is stored.
        /// </summary>
        private bool m_reverseserial = false;
        
        private SerialPort spCom;

        #endregion
		#region Constructors

		public Gmmc()
		{
		}

        #endregion

	#region Properties
		/// <summary>
		/// A non-empty path gets its directory created if needed and a trailing backslash, so log
		/// file names can be appended directly. An empty path turns logging off.
		/// </summary>
		public string LogPath
		{
			set
			{
				m_logPath = value;
				// Ensure directory exists
				if (m_logPath.Length > 0)
				{
					if (!System.IO.Directory.Exists(m_logPath))
					{
						System.IO.Directory.CreateDirectory(m_logPath);
					}
					// Append "\" if there isn't one there
					if (!m_logPath.EndsWith(@"\"))
						m_logPath += @"\";
				}
			}
			get
			{
				return m_logPath;
			}
		}

		public short ComPort
		{
			set
			{
				m_comport=value;
			}
			get
			{
				return(m_comport);
			}
		}
		public string Setting
		{
			set
			{
				m_setting=value;
			}
			get
			{
				return(m_setting);
			}
		}
		public byte MaxErrorCount
		{
			set
			{
				m_maxerrorcount=value;
			}
			get
			{
				return(m_maxerrorcount);
			}
		}
		public bool ReverseSerial
		{
			set
			{
				m_reverseserial = value;
			}
			get 
			{
				return m_reverseserial;
			}
		}
        #endregion
        #region Methods

        /// <summary>
        /// Must run before ReadCard, IsOpen or Close touch the port. Errors are only logged, so a
        /// failed open leaves the port object created but closed.
        /// </summary>
        public void InitializeReader()
        {
            try
            {
                WriteLog("Init Started;;;");
                //open Port
                spCom = new SerialPort();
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
        /// Reads nothing itself: it only makes sure the port is open, and IDNR is filled by the
        /// DataReceived handler.
        /// </summary>
        public void ReadCard()
        {
            try
            {
                OpenPort();
            }
            catch (Exception e)
            {
                WriteLog("ReadCard Error:" + e.Message);
            }

        }
      
        public string IDNR 
        {
            get { return _idnr; }
        }

        public bool IsOpen {
            get { return spCom.IsOpen; }
        }

        public void Close()
        {
            if ((spCom != null) && (spCom.IsOpen))
            {
                spCom.Close();
            }
        }

        private void OpenPort()
        {
            try
            {
                if (!spCom.IsOpen)
                {
                    // Example: the default 9600,N,8,1,1 gives 9600 baud, no parity, 8 data bits,
                    // one stop bit and DTR on. A parity or stop-bit value not listed keeps the
                    // port's current setting, and RTS is always enabled.
                    string[] para = m_setting.Split(',');
                    spCom.PortName = "COM" + m_comport.ToString();
                    spCom.BaudRate = Convert.ToInt32(para[0]);
                    if (para[1].ToUpper() == "E") spCom.Parity = System.IO.Ports.Parity.Even;
                    else if (para[1].ToUpper() == "N") spCom.Parity = System.IO.Ports.Parity.None;
                    else if (para[1].ToUpper() == "O") spCom.Parity = System.IO.Ports.Parity.Odd;
                    else if (para[1].ToUpper() == "M") spCom.Parity = System.IO.Ports.Parity.Mark;
                    else if (para[1].ToUpper() == " ") spCom.Parity = System.IO.Ports.Parity.Space; //Alles andere zwecklos

                    spCom.DataBits = Convert.ToInt16(para[2]);
                    if (para[3] == "0") spCom.StopBits = StopBits.None;
                    else if (para[3] == "1") spCom.StopBits = StopBits.One;
                    else if (para[3] == "2") spCom.StopBits = StopBits.Two;
                    else if (para[3] == "1.5") spCom.StopBits = StopBits.OnePointFive;

                    if ((para.Length > 4) && (para[4] == "1")) spCom.DtrEnable = true;
                    spCom.RtsEnable = true;
                    spCom.Open();
                }
            }
            catch (Exception e)
            {
                // Any setup or open error is rethrown as a plain Exception with the underlying
                // message appended.
                throw new Exception("Port ist bereits in Verwendung oder nicht vorhanden. " + e.Message);
            }
        }

        private void ClosePort()
        {
            if ((spCom != null) && (spCom.IsOpen))
            {
                spCom.Close();
            }
        }

        /// <summary>
        /// Appends one ASCII line, timestamp;text, to a file named per day. FileShare.ReadWrite
        /// lets other processes keep the file open meanwhile. Nothing is written while LogPath is
        /// empty.
        /// </summary>
        private void WriteLog(string sLogLine)
        {
            if (m_logPath.Length > 0)
            {
                // Append to log file e.g. LOG_20060621.txt
                System.DateTime dtNow = System.DateTime.Now;
                using (System.IO.FileStream fsLog = new System.IO.FileStream(m_logPath + @"gmmc_PROTOKOLL_" + dtNow.ToString("yyyyMMdd") + ".txt",
                          System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
                {
                    byte[] arrLog = System.Text.Encoding.ASCII.GetBytes(dtNow.ToString("dd.MM.yyyy HH:mm:ss.fff") + ";" + sLogLine + "\r\n");
                    fsLog.Write(arrLog, 0, arrLog.Length);
                    fsLog.Close();
                }
            }
        }
        
        private const char STX = (char)0x02, ETX = (char)0x03;
        private const string CARD_REMOVED = "OUT";

        /// <summary>
        /// Frames are STX, payload, ETX. A buffer that does not start with STX is discarded whole,
        /// so a frame whose start was lost is dropped instead of resynchronised. Until ETX arrives
        /// the partial frame stays in _buffer.
        /// </summary>
        private void SpCom_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                _buffer += spCom.ReadExisting();
                if (_buffer.IndexOf(STX) != 0)
                {
                    _buffer = string.Empty;
                    return;
                }
                int end = _buffer.IndexOf(ETX);
                if (end > 0)
                {
                    // end == 4 makes sure the whole payload is OUT and not an id that starts with
                    // those letters. A frame shorter than four characters, such as an empty
                    // payload, makes Substring throw, and the catch clears both id and buffer.
                    if (_buffer.Substring(1, 3).ToUpper() == CARD_REMOVED && end == 4)
                    {
                        _idnr = "";
                        _buffer = string.Empty;
                    }
                    else
                    {
                        _idnr = _buffer.Substring(1, end - 1);
                        // Pairs are taken from the end: 12345678 becomes 78563412. With an odd
                        // length the leading character is dropped, so 12345 becomes 4523.
                        if (m_reverseserial)
                        {
                            string sTemp = _idnr;
                            _idnr = "";
                            while (sTemp.Length >= 2)
                            {
                                _idnr += sTemp.Substring(sTemp.Length - 2);
                                sTemp = sTemp.Substring(0, sTemp.Length - 2);
                            }
                        }
                        // Anything received after ETX in the same read is discarded together with
                        // the frame.
                        _buffer = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog("SpCom_DataReceived Error:" + ex.Message);
                _idnr = "";
                _buffer = string.Empty;
            }

        }

        #endregion
	}
}
