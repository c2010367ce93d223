/*
 * Reads ID numbers as text lines from a card reader on a serial port. InitializeReader creates the
 * SerialPort, attaches the receive handler and opens the port through OpenPort. OpenPort builds
 * the port name from ComPort and the line settings from the comma-separated Setting string, and
 * ReadCard reopens the port if it has closed. Received text collects in a buffer kept across
 * events until a newline arrives, and the extracted number is exposed through IDNR. Logging goes
 * to a daily file under LogPath and is off while LogPath is empty.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;

namespace cardsandkeys
{
    internal class Addimat
    {
        #region Variables
        /// <summary>
        /// Number appended to "COM" to form the port name, so the default 1 opens COM1; it is read
        /// only when the port is opened.
        /// </summary>
        private short            m_comport      = 1;
        /// <summary>
        /// Comma-separated baud rate, parity letter, data bits, stop bits and an optional DTR flag;
        /// the default gives 9600 baud, no parity, 8 data bits, one stop bit and DTR on.
        /// </summary>
        private string m_setting = "9600,N,8,1,1";
        /// <summary>
        /// Last extracted number, written by the receive handler and cleared by an OUT line or a
        /// read error.
        /// </summary>
        private string           idnr           = "";
        /// <summary>
        /// Directory for log files, kept with a trailing backslash by the LogPath setter; an empty
        /// value turns WriteLog off.
        /// </summary>
        private string           m_logPath      = "";
        private System.IO.Ports.SerialPort spCom;
        private int _errorCount;
        /// <summary>
        /// Text received so far that has not yet formed a complete line; it persists between
        /// DataReceived events.
        /// </summary>
        private string _buffer = String.Empty;
        private byte m_maxerrorcount = 10;
        #endregion

        #region Methods
        public void InitializeReader()
        {
            try
            {
                // WriteLog can throw on file errors, and any exception here or from OpenPort ends
                // in the message box below rather than reaching the caller.
                WriteLog("Init Started;;;");

                // Initialize serial port for mag code reader
                spCom = new SerialPort();
                // The handler is attached before the port is opened. If opening fails, the message
                // box is shown instead.
                // Handle mag code input
                spCom.DataReceived += SpCom_DataReceived;

                // Applies ComPort and Setting; OpenPort wraps any failure in a new exception,
                // which is caught below.
                OpenPort();

                WriteLog("Init Finished;;;");
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        // Makes sure the reader port is open
        public void ReadCard()
        {
            try
            {
                // Does nothing when the port is already open. InitializeReader must have run
                // first, because spCom is otherwise null, and that failure then appears only in
                // the log.
                OpenPort();
            }
            catch(Exception e)
            {
                WriteLog("ReadCard Error:" + e.Message);
            }
        }
        // Data Received Event handler
        private void SpCom_DataReceived(object sender,
            SerialDataReceivedEventArgs e)
        {
            try
            {
                // ReadExisting returns whatever characters are buffered, which may be only part of
                // a line, so they are appended rather than handled at once. SerialPort raises this
                // handler on a secondary thread.
                _buffer += spCom.ReadExisting();
                
                // The test is > 0, so a newline at index 0 does not count as a complete line, and
                // the buffer keeps growing until a later newline appears.
                if (_buffer.IndexOf("\n") > 0)
                {
                    // The whole buffer is tested, so an OUT line clears the current number and
                    // discards everything received with it.
                    if (_buffer.ToUpper().StartsWith("OUT"))
                    {
                        idnr = "";
                        _buffer = string.Empty;
                    } else if (_buffer.Length > 12)

                    {
                        // Only the first 12 characters are kept. A complete line of 12 characters
                        // or fewer is dropped up to and including its newline.
                        idnr = _buffer.Substring(0, 12);
                        // Example: the buffer "0123456789ABCD\r\n" (16 characters) gives idnr
                        // "0123456789AB"; the carriage return, the newline and anything after them
                        // are discarded with the buffer.
                        _buffer = string.Empty;
                    }
                    else
                    {
                        // Example: "1234\nAB" keeps "AB" as the start of the next line and leaves
                        // idnr unchanged.
                        _buffer = _buffer.Substring(_buffer.IndexOf("\n") + 1);
                    }
                }
            }
            catch(Exception ee)
            {
                WriteLog("SpCom_DataReceived Error:" + ee.Message);
                // A failed read clears the number so that IDNR does not report a stale value.
                idnr = "";
            }
        }
        #endregion

        #region Properties

        // Set/Get Log file path
        public string LogPath
        {
            get { return m_logPath; }
            set
            {
                // The raw value is stored first, so an empty string turns logging off without
                // touching the file system.
                m_logPath = value;
                if(m_logPath.Length > 0) 
                {
                    if (!System.IO.Directory.Exists(m_logPath))
                    {
                        // Because the directory is created here, an invalid path throws from the
                        // setter rather than later from WriteLog.
                        System.IO.Directory.CreateDirectory(m_logPath);
                    }
                    if(!m_logPath.EndsWith(@"\"))
                    {
                        // WriteLog appends the file name directly to this path, so the separator
                        // must already be there.
                        m_logPath += @"\";
                    }
                }
            }
        }
        // Set/Get Comport value
        public short ComPort
        {
            get{ return m_comport;}
            set { m_comport = value; }
        }

        // Set/Get port setting
        public string Setting
        {
            get { return m_setting; }
            set { m_setting = value; }
        }
        // Set/Get maximum error count if no card presented
        public Byte MaxErrorCount
        {
            get { return m_maxerrorcount; }
            set { m_maxerrorcount = value; }
        }

        // Opens the tranponder port and sets the configuration
        // such as baud rate, parity, #data bit etc ...
        private void OpenPort()
        {
            try
            {
                // Settings are applied only while the port is closed, so a change to ComPort or
                // Setting takes effect only after the port is closed and reopened.
                if (!spCom.IsOpen)
                {
                    // Example: "9600,N,8,1,1" splits into five fields. Fewer than four fields make
                    // the indexing below throw, which the catch wraps. An unrecognised parity
                    // letter or stop-bit value leaves that property unchanged.
                    string[] setPara  = m_setting.Split(new char[]{','});

                    spCom.PortName    = "COM"+ m_comport.ToString();
                    spCom.BaudRate    = Convert.ToInt32(setPara[0]);

                    // - Setting parity
                    if (setPara[1].ToUpper() == "E")
                        spCom.Parity = System.IO.Ports.Parity.Even;
                    else if (setPara[1].ToUpper() == "N")
                        spCom.Parity = System.IO.Ports.Parity.None;
                    else if (setPara[1].ToUpper() == "O")
                        spCom.Parity = System.IO.Ports.Parity.Odd;
                    else if (setPara[1].ToUpper() == "M")
                        spCom.Parity = System.IO.Ports.Parity.Mark;
                    else if (setPara[1].ToUpper() == " ")
                        spCom.Parity = System.IO.Ports.Parity.Space;

                    // - Setting data bit
                    spCom.DataBits = Convert.ToInt16(setPara[2]);

                    // - Setting stop bit
                    if (setPara[3] == "0")
                        spCom.StopBits = System.IO.Ports.StopBits.None;
                    else if (setPara[3] == "1")
                        spCom.StopBits = System.IO.Ports.StopBits.One;
                    else if (setPara[3] == "2")
                        spCom.StopBits = System.IO.Ports.StopBits.Two;
                    else if (setPara[3] == "1.5")
                        spCom.StopBits = System.IO.Ports.StopBits.OnePointFive;

                    // - Setting DTR enabled
                    if (setPara.Length > 4 && setPara[4] == "1")
                    {
                        // Only a fifth field of exactly "1" turns DTR on; a missing field or any
                        // other value leaves DtrEnable unchanged.
                        spCom.DtrEnable = true;
                    }

                    // - Setting RTS enabled
                    spCom.RtsEnable = true;
                    // Open throws if the port is missing or in use. The catch rethrows with a
                    // fixed prefix plus the original message, so the original exception type is
                    // lost.
                    spCom.Open();
                }
            }
            catch(Exception e)
            {
                throw new System.Exception("Port ist bereits in Verwendung oder nicht vorhanden. "+e.Message);
            }
        }
        
        // Closes the port
        private void ClosePort()
        {
            // Same check as Close: a port that was never created or is already closed is skipped.
            if (spCom != null && spCom.IsOpen) spCom.Close();
        }
        
        // Check if port is open
        public bool IsOpen
        {
            // Reads spCom directly, so it throws a NullReferenceException if InitializeReader has
            // not run.
            get { return spCom.IsOpen; }
        }
        public void Close()
        {
            if (spCom != null && spCom.IsOpen) spCom.Close();
        }

        private void Poll()
        {
            // Sends the single character "1" only when the port is open; otherwise nothing is
            // written.
            if (spCom != null && spCom.IsOpen)
                spCom.Write("1");
        }

        // Read Only ID Number
        public string IDNR
        {
            // Returns the last extracted number, or an empty string before any read, after an OUT
            // line or after a handler error.
            get { return idnr; }
        }
        #endregion

        private void WriteLog(string LogLine)
        {
            // Nothing is written while LogPath is empty.
            if (m_logPath.Length > 0)
            {
                DateTime dt = DateTime.Now;
                // Each line is prefixed with day.month.year hour:minute:second and a semicolon, so
                // callers add their own ;-separated fields.
                LogLine = dt.ToString("dd.MM.yyyy HH:mm:ss") + ";"+LogLine;
                string strFile;
                // One file per calendar day, with the date in yyyyMMdd form in its name.
                strFile = m_logPath+"ADDIMAT_PROTOKOLL_"+dt.ToString("yyyyMMdd")+".txt";

                // Checked again because the directory may have been removed since LogPath was set.
                if (!System.IO.Directory.Exists(m_logPath))
                {
                    System.IO.Directory.CreateDirectory(m_logPath);
                }

                // Append creates the file if it does not exist, and FileShare.ReadWrite lets other
                // handles read or write it while this one is open.
                System.IO.FileStream file = new System.IO.FileStream(strFile,
                    System.IO.FileMode.Append, System.IO.FileAccess.Write,
                    System.IO.FileShare.ReadWrite);
                System.IO.StreamWriter writer = new System.IO.StreamWriter(file);


                writer.WriteLine(LogLine);
                writer.Flush();
                writer.Close();
                file.Close();
            }
        }
    }

}
