/*
 * Reads ID numbers from a card reader that sends fixed 21-byte frames over a serial port.
 * InitializeReader only creates the SerialPort and attaches the receive handler. The port is
 * opened by ReadCard through OpenPort, which applies ComPort and the comma-separated Setting and
 * also turns on XON/XOFF flow control. The receive handler waits for a full frame and passes it to
 * HandleSerialData, which checks the frame and extracts twelve characters into the number exposed
 * by IDNR; the handler then empties both port buffers. Logging goes to a daily file under LogPath
 * and is off while LogPath is empty.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;

namespace cardsandkeys
{
    internal class AddimatCom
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
        /// Last extracted number in upper case, cleared when a frame is rejected or reading fails.
        /// </summary>
        private string           idnr           = "";
        private string           m_logPath      = "";
        private byte[]           _id            = new byte[9];
        private System.IO.Ports.SerialPort spCom;
        private int _errorCount;
        /// <summary>
        /// Counts ReadCard calls; every 1000th call closes the port after making sure it is open.
        /// </summary>
        private int _readCounter;
        private byte m_maxerrorcount = 10;
        #endregion

        #region Methods
        public void InitializeReader()
        {
            try
            {
                WriteLog("Init Started;;;");
                // Initialize serial port for mag code reader
                spCom = new SerialPort();
                // The port is not opened here, so the first ReadCard call opens it.
                spCom.DataReceived += SpCom_DataReceived;

                WriteLog("Init Finished;;;");
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        // Makes sure the reader port is open, reopening it every 1000 reads
        public void ReadCard()
        {
            try
            {
                WriteLog("Read Started;;;");
                // The counter is incremented before OpenPort, so it also counts calls whose open
                // fails.
                _readCounter++;

                OpenPort();
                // Example: on the 1000th call the port is opened if needed and then closed, so the
                // 1001st call reopens it with the current ComPort and Setting.
                if (_readCounter % 1000 == 0)
                {
                    ClosePort();
                }
                WriteLog("Read Finshed;;;");
            }
            catch (Exception e)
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
                // Bytes are left in the buffer until a whole 21-byte frame has arrived, so a frame
                // split across several events is read as one.
                var cnt = spCom.BytesToRead;
                if (cnt < 21)
                    return;
                // All waiting bytes are taken. If frames arrived together this is more than 21,
                // and HandleSerialData then rejects the whole block.
                var respBuffer = new byte[cnt];

                spCom.Read(respBuffer, 0, cnt);
                // HandleSerialData sets idnr before logging. If WriteLog below throws, the catch
                // clears the number that was just set.
                HandleSerialData(respBuffer);

                // Logs the raw bytes decoded with the system default code page, under the same
                // label whether or not the frame was accepted.
                WriteLog("IDNR OK:" + Encoding.Default.GetString(respBuffer));
                // Discarding leftovers drops any partial next frame that arrived with this one, so
                // later reads start on a fresh frame.
                spCom.DiscardInBuffer();
                spCom.DiscardOutBuffer();
            }
            catch (Exception ee)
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
                if (m_logPath.Length > 0)
                {
                    if (!Directory.Exists(m_logPath))
                    {
                        Directory.CreateDirectory(m_logPath);
                    }
                    if (!m_logPath.EndsWith(@"\"))
                    {
                        // WriteLog appends the file name directly to this path, so the separator
                        // must already be there.
                        m_logPath += @"\";
                    }
                }
            }
        }
        private void HandleSerialData(byte[] respBuffer)
        {
            var sb = new StringBuilder(12);
            // A frame is accepted only when exactly 21 bytes arrived and the last two are a
            // carriage return (0x0D) and a line feed (0x0A).
            if ((respBuffer.Length == 21) && (respBuffer[respBuffer.Length - 2] == 0x0D) && (respBuffer[respBuffer.Length - 1] == 0x0A))
            {
                // Bytes at indexes 2 through 13 form the number; the first two bytes and indexes
                // 14 to 18 are ignored. Each byte is cast to the char with the same code, with no
                // decoding.
                for (var i = 2; i < 14; i++)
                {
                    sb.Append((char)respBuffer[i]);
                }

                // Example: "ab", then "12345678abcd", then five more bytes and CR LF give idnr
                // "12345678ABCD".
                idnr = sb.ToString().ToUpper();
            }
            else
                idnr = "";

        }
        // Set/Get Comport value
        public short ComPort
        {
            get { return m_comport; }
            set { m_comport = value; }
        }

        // Set/Get port setting
        public string Setting
        {
            get { return m_setting; }
            set { m_setting = value; }
        }
        // Set/Get maximum error count if no card presented
        public byte MaxErrorCount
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
                // Setting takes effect at the next reopen, at the latest after the 1000th ReadCard
                // call.
                if (!spCom.IsOpen)
                {
                    // Fewer than four fields make the indexing below throw, which the catch wraps.
                    // An unrecognised parity letter or stop-bit value leaves that property
                    // unchanged.
                    string[] setPara = m_setting.Split(new char[] { ',' });

                    spCom.PortName = "COM" + m_comport.ToString();
                    spCom.BaudRate = Convert.ToInt32(setPara[0]);

                    // - Setting parity
                    if (setPara[1].ToUpper() == "E")
                        spCom.Parity = Parity.Even;
                    else if (setPara[1].ToUpper() == "N")
                        spCom.Parity = Parity.None;
                    else if (setPara[1].ToUpper() == "O")
                        spCom.Parity = Parity.Odd;
                    else if (setPara[1].ToUpper() == "M")
                        spCom.Parity = Parity.Mark;
                    else if (setPara[1].ToUpper() == " ")
                        spCom.Parity = Parity.Space;

                    // - Setting data bit
                    spCom.DataBits = Convert.ToInt16(setPara[2]);

                    // - Setting stop bit
                    if (setPara[3] == "0")
                        spCom.StopBits = StopBits.None;
                    else if (setPara[3] == "1")
                        spCom.StopBits = StopBits.One;
                    else if (setPara[3] == "2")
                        spCom.StopBits = StopBits.Two;
                    else if (setPara[3] == "1.5")
                        spCom.StopBits = StopBits.OnePointFive;

                    // - Setting DTR enabled
                    if (setPara.Length > 4 && setPara[4] == "1")
                    {
                        // Only a fifth field of exactly "1" turns DTR on; a missing field or any
                        // other value leaves DtrEnable unchanged.
                        spCom.DtrEnable = true;
                    }

                    // - Setting RTS enabled
                    spCom.Handshake = Handshake.XOnXOff;
                    spCom.RtsEnable = true;
                    // Open throws if the port is missing or in use. The catch rethrows with a
                    // fixed prefix plus the original message, so the original exception type is
                    // lost.
                    spCom.Open();
                }
            }
            catch (Exception e)
            {
                throw new Exception("Port ist bereits in Verwendung oder nicht vorhanden. " + e.Message);
            }
        }

        // Closes the port
        private void ClosePort()
        {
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
            // Returns the last accepted number, or an empty string before any frame, after a
            // rejected frame or after a handler error.
            get { return idnr; }
        }
        #endregion

        private void WriteLog(string LogLine)
        {
            if (m_logPath.Length > 0)
            {
                DateTime dt = DateTime.Now;
                // Each line is prefixed with day.month.year hour:minute:second and a semicolon, so
                // callers add their own ;-separated fields.
                LogLine = dt.ToString("dd.MM.yyyy HH:mm:ss") + ";" + LogLine;
                string strFile;
                // One file per calendar day, with the same name pattern as the text-line reader,
                // so both readers write to one file when they share a LogPath.
                strFile = m_logPath+"ADDIMAT_PROTOKOLL_"+dt.ToString("yyyyMMdd")+".txt";

                if (!Directory.Exists(m_logPath))
                {
                    Directory.CreateDirectory(m_logPath);
                }

                // Append creates the file if it does not exist, and FileShare.ReadWrite lets other
                // handles read or write it while this one is open.
                FileStream file = new FileStream(strFile,
                    FileMode.Append, FileAccess.Write,
                    FileShare.ReadWrite);
                StreamWriter writer = new StreamWriter(file);


                writer.WriteLine(LogLine);
                writer.Flush();
                writer.Close();
                file.Close();
            }
        }
    }

}
