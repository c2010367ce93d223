/*
 * Reads an identifier from a MIFARE card reader attached to a SerialPort supplied by the caller.
 * strToCom writes each command as text after clearing the reply, opening the port if needed, and
 * then waits. Replies arrive through the DataReceived handler, which filters them into m_curText.
 * ReadCardID either reads a serial number directly or logs in to a sector and reads a block,
 * making up to three attempts, and closes the port afterwards.
 */
using System;
using System.IO.Ports;

namespace cardsandkeys
{
	public class mifare
	{
		private string m_password = "FF";

		private string m_section = "00";

		private string m_sectionid = "01";

		private short m_comport = 1;

		private string m_setting= "9600,n,8,1";

		/// <summary>
		/// Line ending that waitUntilComm treats as the end of a complete reply.
		/// </summary>
		string m_end = "\n";

		/// <summary>
		/// Number of characters taken from a 32-character block reply, starting at m_startid, which
		/// has no assignment in this class and so stays 0.
		/// </summary>
		short m_lenid = 5;

		private int m_waitms = 100;

		private string m_idnr = "";

		SerialPort m_spCom;
		private String m_inputBuff;
		private String m_curText;
	    private short m_startid;

		public mifare()
		{
		}

		public string Section
		{
			get
			{
				return m_section;
			}
			set
			{
				m_section = value;
			}
		}
		public string SectionID
		{
			get
			{
				return m_sectionid;
			}
			set
			{
				m_sectionid = value;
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

		public string PassWord {
			get
			{
				return m_password;
			}
			set
			{
				m_password = value;
			}
		}
		public int WaitMS {
			get
			{
				return m_waitms;
			}
			set
			{
				m_waitms = value;
			}
		}
		/// <summary>
		/// The handler is attached in the setter, and openPort uses the port directly, so this must
		/// be assigned before any read.
		/// </summary>
		public SerialPort SerialPort {
			get
			{
				return m_spCom;
			}
			set {
				m_spCom = value;
				m_spCom.DataReceived += new SerialDataReceivedEventHandler(m_spCom_DataReceived);
			}
		}

		public short ComPort {
			get {
				return m_comport;
			}
			set {
				m_comport = value;
			}
		}

		private void openPort()
		{
			if (!m_spCom.IsOpen)
			{
				try
				{
					string[] setting = m_setting.Split(',');
				
					m_spCom.PortName = "COM" + m_comport.ToString();
					// Setting has the form "baud,parity,databits,stopbits". The baud rate is parsed
					// as a 32-bit integer. An unknown parity or
					// stop-bit value keeps the port's previous setting.
					m_spCom.BaudRate = Convert.ToInt32(setting[0]);
					if(setting[1].ToUpper() == "E")
					{
						m_spCom.Parity = Parity.Even;
					}
					else if(setting[1].ToUpper() == "N")
					{
						m_spCom.Parity = Parity.None;
					}
					else if(setting[1].ToUpper() == "O")
					{
						m_spCom.Parity = Parity.Odd;
					}
					else if(setting[1].ToUpper() == "M")
					{
						m_spCom.Parity = Parity.Mark;
					}
					else if(setting[1].ToUpper() == " ")
					{
						m_spCom.Parity = Parity.Space;
					}
					m_spCom.DataBits = Convert.ToInt16(setting[2]);
					if(setting[3] == "0")
					{
						m_spCom.StopBits = StopBits.None;
					}
					else if(setting[3] == "1")
					{
						m_spCom.StopBits = StopBits.One;
					}
					else if(setting[3] == "2")
					{
						m_spCom.StopBits = StopBits.Two;
					}
					else if(setting[3] == "1.5")
					{
						m_spCom.StopBits = StopBits.OnePointFive;
					}
					m_spCom.Open();
				}
				catch (Exception e)
				{
					throw new Exception("Port ist bereits in Verwendung oder nicht vorhanden. " + e.Message);
				}
			}
		}

		private void closePort()
		{
			if (m_spCom.IsOpen)
			{
				m_spCom.Close();
			}
		}

		private void m_spCom_DataReceived(object sender, EventArgs e) {
			//   store data received from serial port
			m_inputBuff = m_spCom.ReadExisting();
			//   Remove extraneous characters
			convInputed(m_inputBuff);
			m_inputBuff = "";
		} // End sub m_spComDataReceived
		

		/// <summary>
		/// Keeps only characters that compare at or above "0" and appends them to m_curText, so a
		/// reply split over several events accumulates.
		/// </summary>
		private void convInputed(String strInput) {
			//   remove any extraneous characters
			String strConv = "";
			String strChar;
			
			for(int intCounter = 0;intCounter <  (strInput.Length) ;
				intCounter++) {
				strChar = strInput.Substring(intCounter,1);
				if (strChar.CompareTo("0") >= 0) {
					strConv += strChar;
				} // End if index valid
			} // End for intCounter
			m_curText += strConv;
		} // End sub convInputed

		public string ReadCardID()
		{
			// "00" selects a direct serial-number read; any other value first logs in with that
			// sector ID and the password, then reads a block.
			if (m_sectionid != "00")
			{
				for (int i = 0; i < 3; i++)
				{
					//STOP
					strToCom("s");
					//Login
					strToCom("l" + m_sectionid + m_password + "\r");
					// The login succeeded only if the reply reduced to exactly "L". Attempts stop
					// once an ID has been read; otherwise the last one decides m_idnr.
					if(m_curText.ToUpper().Equals("L"))
					{
						//read:
						strToCom("r" + (Convert.ToInt16(m_section) * 4).ToString().PadLeft(2, '0'));
						// The block number sent is the section times 4, padded to two digits, so
						// section "03" sends "r12". A full block reply is 32 characters; anything
						// else records "0" and the next attempt runs.
						if (m_curText.Length == 32)
						{
							m_idnr = m_curText.Substring(m_startid, m_lenid);
							break;
						}
						else
						{
							m_idnr = "0";
						}
					}
					else
					{
						m_idnr = "Login failed";
					}
				}
			}
			else
			{
				for (int i = 0; i < 3; i++)
				{
					//read:
					strToCom("s");
					// The serial number is complete at 8 characters; after three shorter replies
					// the last one is parsed anyway.
					if (m_curText.Length == 8) 
					{
						break;
					}
				}
				// Parses the reply as hexadecimal, so "0000001A" becomes "26"; a reply that is not
				// hex throws.
				m_idnr = Convert.ToUInt32(m_curText, 16).ToString();
			}

			
			closePort();

			return m_idnr;
		}

		private void strToCom(string strCMD)
		{
			m_inputBuff = "";
			m_curText = "";
			openPort();
			m_spCom.Write(strCMD);
			waitUntilComm(m_waitms);
		}

		/// <summary>
		/// Loops, calling DoEvents, until intmaxMS milliseconds have passed or a reply ending in
		/// m_end has left text in m_curText.
		/// </summary>
		private void waitUntilComm(int intmaxMS)
		{
			DateTime dtResumeTime = DateTime.Now.AddMilliseconds(intmaxMS);
			while (dtResumeTime > DateTime.Now && (!m_inputBuff.EndsWith(m_end) || m_curText == "" )) 
			{
				System.Windows.Forms.Application.DoEvents();
			} // End While
		} // End sub waitUntilComm

	}
}
