/*
 * Reads an identifier from a LEGIC card through RFIDClassLegic on a COM port. SetReaderType and
 * SetSegmentStamp only store values that InitializeReader hands to the reader, so they must be
 * called before it. ReadCard then turns up to Length bytes into text guided by Header, and
 * CloseReader releases the reader.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;

namespace cardsandkeys
{ 

	internal class MicrosensysLegic
	{
		private short  m_comport = 1 ;

		private short m_length = 11;

		/// <summary>
		/// Passed as SegmentType; SetReaderType replaces it from a hex string.
		/// </summary>
		private byte m_readerType = 0x50;

		private string m_header = "ttttttttttn";

		private string m_cardnumber;

		private RFIDClassLegic Reader;

		private byte[] m_segmentStamp;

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

		public short Length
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

		public string Header
		{
			get
			{
				return m_header;
			}
			set
			{
				m_header = value;
			}
		}

		public void SetSegmentStamp(string hexSeparatedWithComma)
		{
			m_segmentStamp = HexStringToByterArray (hexSeparatedWithComma);
		}

		public void SetReaderType(string hexReaderType)
		{
			m_readerType = Convert.ToByte (hexReaderType, 16);
		}

		public void InitializeReader()
		{
			try
			{
				// Header has one character per byte read, so a mismatch is rejected before the
				// reader is opened.
				if (m_header.Length != m_length)
				{
					throw new Exception("Länge Header und zu lesende Länge stimmen nicht überein");
				}

				Reader = new RFIDClassLegic();
				if (Reader.Initialize("COM" + m_comport) == false)
				{
					throw new Exception("Error initializing interface type");
				}

				Reader.SegmentType = m_readerType;
				Reader.SegmentStamp = m_segmentStamp;
			}
			catch (Exception ex)
			{
				// Failures are shown to the user and leave Reader null. ReadCard then returns ""
				// via the catch, and CloseReader does nothing.
				MessageBox.Show(ex.Message);
				
				Reader = null;
			}

		}

		public string ReadCard()
		{
			try
			{
				m_cardnumber = "";
				byte[] data = Reader.ReadLegicCard((byte)m_length);
				if (data != null)
				{
					for (int i = 0; i < data.Length & i < Length; i++)
					{
						// A "t" position appends the byte as a character and any other position
						// its decimal value, so byte 65 gives "A" or "65".
						if (m_header.Substring(i, 1) == "t")
						{
							m_cardnumber = m_cardnumber + Convert.ToChar(data[i]).ToString();
						}
						else
						{
							m_cardnumber = m_cardnumber + (data[i]).ToString();
						}
					}
				}
				return m_cardnumber;
			}
			catch (Exception)
			{
				m_cardnumber = "";
				return m_cardnumber;
			}
		}

		public void CloseReader()
		{

			if (Reader != null)
				Reader.Terminate();

			Reader = null;
		}

		/// <summary>
		/// Splits on commas and parses each part as hex, so "0A,FF" gives {10, 255}; a malformed
		/// part throws FormatException.
		/// </summary>
		private byte[] HexStringToByterArray(string hexSeparatedWithComma)
		{
			string[] hexArray = hexSeparatedWithComma.Split(',');
			byte[] ret = new byte[hexArray.Length] ;
			for ( int i = 0; i< ret.Length; i++)
			{
				ret[i] = Convert.ToByte(hexArray[i], 16);
			}
			return ret;
		}
	}
}
