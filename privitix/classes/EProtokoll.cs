/*
 * Talks to a serial-port device. It opens the port from a
 * "baud,parity,databits,stopbits[,dtr[,handshake]]" string, can poll the device on a timer and
 * parse fixed-width digit records from its replies into Data events, and can send per-piece
 * commands that each wait for a reply starting with R. The CommandSetup pattern decides where each
 * field sits in a record. m_returnmessage is the one receive buffer shared by polling, the receive
 * handler, TestCommunication and SendCreditRequest. Sending, polling and enabling ReadData open
 * the port first if it is closed.
 */
using System;
using System.Data.OleDb;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;

namespace privitix.classes
{
	class EProtokoll
	{

		/// <summary>
		/// Holds one parsed record; Pieces stays 1 when the setup has no S field, and the other
		/// numbers stay 0 when their field is absent.
		/// </summary>
		public class DataRecieved:EventArgs
		{
			
			private DateTime		m_time			= new DateTime();
			private int				m_plu			= 0;
			private int				m_pieces		= 1;
			private int				m_tablenr		= 0;
			private int				m_waiternr		= 0;

			public DataRecieved() {}

			
			public DateTime Time
			{
				get{ return m_time; }
				set{ m_time = value; }
			}

			public int PLU
			{
				get{ return m_plu; }
				set{ m_plu = value; }
			}

			public int Pieces
			{
				get{ return m_pieces; }
				set{ m_pieces = value; }
			}

			public int TableNr
			{
				get{ return m_tablenr; }
				set{ m_tablenr = value; }
			}

			public int WaiterNumber
			{
				get{ return m_waiternr; }
				set{ m_waiternr = value; }
			}
		}


		/// <summary>
		/// Raised once per complete record from the serial receive handler, so subscribers run on
		/// the port's event thread, not the UI thread.
		/// </summary>
		public delegate void DataRecievedHandler (EProtokoll eP, DataRecieved e);
		public event DataRecievedHandler Data;
		public string PollString{get;set;}

		private bool					m_getpieces				= false;
		private bool					m_gettable				= false;
		private bool					m_getwaiter				= false;
		private bool					m_calculateparity		= true;
		private int						m_piecescmdstart		= 0;
		private int						m_piecescmdlength		= 0;
		private int						m_tablecmdstart			= 0;
		private int						m_tablecmdlength		= 0;
		private int						m_waitercmdstart		= 0;
		private int						m_waitercmdlength		= 0;
		private int						m_plucmdstart			= 0;
		private int						m_plucmdlength			= 0;
		private int						m_errorcount			= 0;
		private string					m_returnmessage			= "";
		/// <summary>
		/// Record layout uses one letter per digit: K for waiter, T for table, S for pieces and P
		/// for PLU. For example, "PPPPSS" reads "001203" as PLU 12 with 3 pieces.
		/// </summary>
		private string					m_cmdsetup				= "SSSS";
		private bool					m_readdata				= false;
		private int						m_comport				= 1;
		private string					m_setting				= "9600,n,8,1";

		private SerialPort				m_spCom					= new SerialPort();

		private string					m_logpath				= "";

		/// <summary>
		/// Reply wait in seconds; the wait loops add two more seconds to it.
		/// </summary>
		private int						m_timeout				= 2;
		private int						m_waitms				= 50;
		private int						m_maxerrorcount			= 10;
		private int						m_pollintervall			= 1000;


		/// <summary>
		/// Poll-Intervall in ms
		/// </summary>
		public int PollIntervall
		{
			get{ return m_pollintervall; }
			set{ m_pollintervall = value; }
		}

		System.Timers.Timer PollTimer = new System.Timers.Timer();
		
		public string CommandSetup
		{
			get{ return m_cmdsetup; }
			set{ m_cmdsetup = value; CommandStringSetup(); }
		}

		/// <summary>
		/// Derives the field offsets for the default setup; CommandStringSetup repeats the same
		/// steps whenever CommandSetup is assigned.
		/// </summary>
		public EProtokoll()
		{			
			m_getwaiter = (m_cmdsetup.IndexOf("K")>=0);
			m_gettable = (m_cmdsetup.IndexOf("T")>=0);
			m_getpieces = (m_cmdsetup.IndexOf("S")>=0);
			

			if (m_getwaiter==true)
			{
				// Only the first and last occurrence of a letter are used, so a field's letters
				// must be adjacent: "KTKS" would give the waiter a length of 3 that covers the T.
				m_waitercmdstart = m_cmdsetup.IndexOf("K");
				m_waitercmdlength = m_cmdsetup.LastIndexOf("K") - m_waitercmdstart + 1;			
			}

			if (m_gettable==true)
			{
				m_tablecmdstart = m_cmdsetup.IndexOf("T");
				m_tablecmdlength = m_cmdsetup.LastIndexOf("T") - m_tablecmdstart + 1;
			}


			if (m_getpieces==true)
			{
				m_piecescmdstart = m_cmdsetup.IndexOf("S");
				m_piecescmdlength = m_cmdsetup.LastIndexOf("S") - m_piecescmdstart + 1;
			}
			
			m_plucmdstart = m_cmdsetup.IndexOf("P");
			m_plucmdlength = m_cmdsetup.LastIndexOf("P") - m_plucmdstart + 1;

		}


		public int ComPort
		{
			get{ return m_comport; }
			set{ m_comport = value; }
		}

		public string Setting
		{
			get{ return m_setting; }
			set{ m_setting = value; }
		}

		public bool CalculateParity
		{
			get{ return m_calculateparity; }
			set{ m_calculateparity = value; }

		}

		public int TimeOut
		{
			get{ return m_timeout; }
			set{ m_timeout = value; }		
		}


		public int MaxErrorCount
		{
			get{ return m_maxerrorcount; }
			set{ m_maxerrorcount = value; }
		}

		public int ErrorCount
		{
			get{ return m_errorcount; }
		}

		public string ReturnMessage
		{
			get{ return m_returnmessage; }		
		}

		public string LogPath
		{
			get{ return m_logpath; }
			set{ m_logpath = value; }
		}


		/// <summary>
		/// Sends "E" and waits up to m_timeout + 2 seconds (4 with the default of 2) for a reply;
		/// any non-empty answer counts as success, whatever it contains.
		/// </summary>
		public bool TestCommunication()
		{
			if (m_spCom.IsOpen==false)	{OpenPort();}

			m_returnmessage = "";
			m_spCom.DiscardInBuffer();
			m_spCom.DiscardOutBuffer();

			m_spCom.ReadExisting();
			m_spCom.Write("E");
			DateTime dtTimeEnd = System.DateTime.Now.AddSeconds(m_timeout + 2);

			Thread.Sleep(m_waitms);

			while	(
						(System.DateTime.Now <= dtTimeEnd) && 
						(m_returnmessage.Length < 1) 
					)
			{
							
				m_returnmessage += m_spCom.ReadExisting();
				Thread.Sleep(m_waitms);
			}

			return (m_returnmessage.Length>0);
		
		}

		public bool ReadData
		{
			get{ return m_readdata; }
			// Only the first switch from false to true has an effect: it attaches the receive
			// handler and, when PollIntervall is positive, starts the poll timer. Assigning false
			// later leaves both running.
			set
			{
				
				if (m_spCom.IsOpen==false)	{OpenPort();}

				if (m_readdata == false)
				{
					if (value==true)
					{
						m_spCom.DataReceived += new SerialDataReceivedEventHandler(m_spCom_DataReceived);
						m_readdata = true;

						if (m_pollintervall>0)
						{
							PollTimer.Interval =  m_pollintervall;   
							PollTimer.Elapsed += new ElapsedEventHandler(PollTimer_Elapsed);
							PollTimer.Enabled = true;  // Das Ereignis ist nun freigegeben.
						}
					}
				}
			}
		}
		private void PollTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			Poll();
		}

		/// <summary>
		/// Clears the receive buffer before writing PollString, so a partly received record is
		/// discarded; send errors are ignored.
		/// </summary>
		public void Poll()
		{
			try
			{
				if (m_spCom.IsOpen==false)	{OpenPort();}

				m_returnmessage = "";
				m_spCom.Write(PollString);
			}
			catch 
			{
				
			}
		}

		/// <summary>
		/// Sends the command once per piece: positive Pieces use "K", zero or negative use "S", and
		/// the count is the absolute value, so -3 sends three "S" commands. A reply starting with R
		/// or r counts as acknowledged; otherwise the same piece is sent again and m_errorcount
		/// grows, and a success resets it. It returns true when the last attempt succeeded or
		/// Pieces is 0, and false once m_maxerrorcount failures in a row stop the loop.
		/// </summary>
		public bool SendCreditRequest(string PLU, int Pieces)
		{

			string sCMD = (Pieces > 0 ? "K" : "S");
			m_errorcount = 0;

			if (m_spCom.IsOpen==false)	{OpenPort();}

			Pieces = Math.Abs(Pieces);

			// The receive handler is detached while the reply is read here and attached again afterwards.
			bool bReadData = m_readdata;
			if (bReadData == true)
			{
				m_spCom.DataReceived -= new SerialDataReceivedEventHandler(m_spCom_DataReceived);
			}

			try
			{

			for(int i=0;i<Pieces && m_errorcount < m_maxerrorcount;i++)
			{
				string sCMDEasy = "";
				
				// Each command is the letter, then the PLU text, then a one-character checksum
				// when CalculateParity is set.
				sCMDEasy = sCMD + PLU;

				if (m_calculateparity == true)
				{
					sCMDEasy += CalculateCheckSum(sCMDEasy);
				}

				m_returnmessage = "";

				m_spCom.DiscardInBuffer();
				m_spCom.DiscardOutBuffer();
				m_spCom.ReadExisting();

				writeLog("SEND;0;" + sCMDEasy);
				m_spCom.Write(sCMDEasy);
				
				DateTime dtTimeEnd = System.DateTime.Now.AddSeconds(m_timeout + 2);
				Thread.Sleep(m_waitms);

				while	(
							(System.DateTime.Now <= dtTimeEnd) && 
							(m_returnmessage.Length < 1) 
						)
				{
							
					m_returnmessage += m_spCom.ReadExisting();
					Thread.Sleep(m_waitms);
				}

				if	(
						(m_returnmessage.Length >= 1) && 
						(m_returnmessage.Substring(0,1).ToUpper() == "R")
					)
				{
					m_errorcount = 0;
					writeLog(m_returnmessage);
				}
				else
				{
					// Decrementing i makes the next pass resend this piece instead of moving on.
					i--;
					writeLog(m_returnmessage);
					m_errorcount++;
				}
				
			}

			}
			finally
			{
				if (bReadData == true)
				{
					m_spCom.DataReceived += new SerialDataReceivedEventHandler(m_spCom_DataReceived);
				}
			}

			return (m_errorcount == 0);
		}

		/// <summary>
		/// XORs the ASCII bytes of the command and returns the result as one character, e.g. "K12"
		/// gives 0x4B ^ 0x31 ^ 0x32 = 0x48, which is "H". Characters outside ASCII are encoded as
		/// '?' before the XOR.
		/// </summary>
		public string CalculateCheckSum(string Command)
		{
			byte bRet = 0;

			System.Text.ASCIIEncoding oAsc = new System.Text.ASCIIEncoding();

			byte[] bCommand = oAsc.GetBytes(Command);
			
			foreach(byte b in bCommand)
			{
				bRet ^= b;	
			}
			return System.Convert.ToString((char)bRet);		
		}

		

		private void OpenPort()
		{
			try
			{
				// "9600,n,8,1" gives 9600 baud, no parity, 8 data bits and one stop bit. An
				// optional fifth field "1" turns on DTR, and a sixth field selects either the
				// xonxoff or the none handshake. Unknown parity or stop-bit values leave the
				// port's current setting.
				string[] Setting = m_setting.Split(',');

				/*
				 * Device-Name an Serielle Schnittstelle anpassen.
				 * Ueblicherweise: COM1, COM2, COM3, ...
				 */
				m_spCom.PortName = "COM"+ m_comport.ToString();

				m_spCom.BaudRate = System.Convert.ToInt32(Setting[0]);

				if (Setting[1].ToUpper()=="E")	{ m_spCom.Parity = System.IO.Ports.Parity.Even; }
				else if (Setting[1].ToUpper()=="N") { m_spCom.Parity = System.IO.Ports.Parity.None; }
				else if (Setting[1].ToUpper()=="O") { m_spCom.Parity = System.IO.Ports.Parity.Odd; }
				else if (Setting[1].ToUpper()=="M") { m_spCom.Parity = System.IO.Ports.Parity.Mark; }
				else if (Setting[1] == " ") { m_spCom.Parity = System.IO.Ports.Parity.Space; }

				m_spCom.DataBits = (int) System.Convert.ToInt16(Setting[2]);

				if (Setting[3] == "0")	{ m_spCom.StopBits = System.IO.Ports.StopBits.None; }
				else if (Setting[3] == "1") { m_spCom.StopBits = System.IO.Ports.StopBits.One; }
				else if (Setting[3] == "2") { m_spCom.StopBits = System.IO.Ports.StopBits.Two; }
				else if (Setting[3] == "1.5") { m_spCom.StopBits = System.IO.Ports.StopBits.OnePointFive; }

				if (Setting.Length>4)
				{
					if (Setting[4] == "1") { m_spCom.DtrEnable = true; }
				}
				
				if (Setting.Length>5)
				{
					if (Setting[5].ToLower()=="xonxoff") { m_spCom.Handshake = System.IO.Ports.Handshake.XOnXOff; }
					else if (Setting[5].ToLower()=="none") { m_spCom.Handshake = System.IO.Ports.Handshake.None; }
				}

				/*
				 * Eigentliches Oeffnen der seriellen Schnittstelle.
				 * Bei z.B. ausgestecktem Device wird hier die Ausnahme
				 * geworfen und behandelt.
				 */				
				m_spCom.Open();
			}
			catch(System.Exception ex)
			{
				// Every setup or open failure, including a setting string with fewer than four
				// fields, is rethrown with this message plus the original text.
				throw new Exception("Port ist bereits in Verwendung oder nicht vorhanden. " + ex.Message);
			}
		}


		public void Close()
		{
			closePort();
		}

		private void closePort()
		{
			/*
			 * Wichtig! Serielle Schnittstelle freigeben. In .NET
			 * kann hier noch aufgeraeumt werden. Unmanaged
			 * wird standardmaessig die Ser.Schnitts. NIE
			 * automatisch wieder geschlossen! Zumindest
			 * nicht auf Win32 Plattformen, auf anderen mag das 
			 * durchaus passieren.
			 */
			if (m_spCom.IsOpen==true)
			{
				m_spCom.Close();
			}
		}

		/// <summary>
		/// Appends a timestamped line to a daily file named by date. LogPath is joined to the file
		/// name without a separator, so it must end with one, and an empty LogPath turns logging
		/// off.
		/// </summary>
		private void writeLog(string sLogLine)
		{
			if (m_logpath.Length>0)
			{
				DateTime dNow = DateTime.Now;
				string strLogFile = m_logpath + "WMF_PROTOKOLL_" + dNow.ToString("yyyyMMdd") + ".txt";
		
				if (Directory.Exists(m_logpath)==false)
				{
					Directory.CreateDirectory(m_logpath);
				}

				//wenn logfile nicht existiert neue anlegen und ?berschreiben
				if (File.Exists(strLogFile) == false)
				{
					StreamWriter SW = File.CreateText(strLogFile); 
					SW.WriteLine(dNow.ToString("dd.MM.yyyy HH:mm:ss") + ";" + sLogLine); 
					SW.Close();
				}
				else
				{
					StreamWriter SW = File.AppendText(strLogFile); 
					SW.WriteLine(dNow.ToString("dd.MM.yyyy HH:mm:ss") + ";" + sLogLine); 
					SW.Close(); 
				}


			}
		}

		private void CommandStringSetup()
		{
			
			m_getwaiter = (m_cmdsetup.IndexOf("K")>=0);
			m_gettable = (m_cmdsetup.IndexOf("T")>=0);
			m_getpieces = (m_cmdsetup.IndexOf("S")>=0);
			

			if (m_getwaiter==true)
			{
				m_waitercmdstart = m_cmdsetup.IndexOf("K");
				m_waitercmdlength = m_cmdsetup.LastIndexOf("K") - m_waitercmdstart + 1;			
			}

			if (m_gettable==true)
			{
				m_tablecmdstart = m_cmdsetup.IndexOf("T");
				m_tablecmdlength = m_cmdsetup.LastIndexOf("T") - m_tablecmdstart + 1;
			}


			if (m_getpieces==true)
			{
				m_piecescmdstart = m_cmdsetup.IndexOf("S");
				m_piecescmdlength = m_cmdsetup.LastIndexOf("S") - m_piecescmdstart + 1;
			}
			
			m_plucmdstart = m_cmdsetup.IndexOf("P");
			m_plucmdlength = m_cmdsetup.LastIndexOf("P") - m_plucmdstart + 1;
		
		}

		private void m_spCom_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			try
			{
				// Polling is paused while the buffer is parsed, because Poll resets
				// m_returnmessage; the finally block restarts the timer even after a parse error.
				PollTimer.Enabled = false;
			
				m_returnmessage += m_spCom.ReadExisting();
				/********************************************************
				 * Evtl. Retour-Echo von RS-Leitung löschen
				 ********************************************************/
				m_returnmessage = Regex.Replace(m_returnmessage,"[^0-9]","");


				// Without subscribers the digits just accumulate. Each pass cuts one record of
				// CommandSetup.Length digits from the front: with "PPPPSS", the buffer
				// "001203004501" yields PLU 12 with 3 pieces, then PLU 45 with 1 piece. A shorter
				// remainder waits for the next receive.
				if (Data != null)
				{
					while (m_returnmessage.Length >= m_cmdsetup.Length)
					{
						DataRecieved dt = new DataRecieved();
						dt.Time = System.DateTime.Now;
						dt.PLU = System.Convert.ToInt32(m_returnmessage.Substring(m_plucmdstart,m_plucmdlength));

						if (m_getpieces == true)
						{
							dt.Pieces = System.Convert.ToInt32(m_returnmessage.Substring(m_piecescmdstart,m_piecescmdlength));
						}

						if (m_getwaiter == true)
						{
							dt.WaiterNumber = System.Convert.ToInt32(m_returnmessage.Substring(m_waitercmdstart,m_waitercmdlength));
						}

						if (m_gettable == true)
						{
							dt.TableNr = System.Convert.ToInt32(m_returnmessage.Substring(m_tablecmdstart,m_tablecmdlength));
						}
					
						m_returnmessage = m_returnmessage.Substring(m_cmdsetup.Length);

						Data(this,dt);
					}
				}
			}
			catch(Exception er)
			{
				// Parse errors are logged, and the record that failed stays at the front of the
				// buffer.
				Log.LogError(er,"EPRotokoll.m_spCom_DataReceived");
			}
			finally
			{
				PollTimer.Enabled = true;
			}
		}

	}
}
