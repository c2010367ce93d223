/*
 * Wraps the Mpr reader library to read a card's number and stored balance and to write a new
 * balance. InitializeReader must run first: it converts AccessKeys, finds the device matching
 * ComPort, opens it and shows Line1 and Line2. ReadCard polls for a card and, when one is found,
 * calls ReadVend, which checks the application tag and vend block and loads Amount and Company.
 * decrease, increase and WriteAmount then write a balance through SetVend. Failures appear in
 * Error and ErrorDesc and as exceptions with the message "code:text".
 */
using System;
using MProtocol;

namespace cardsandkeys
{
	public class MProtocoll
	{
		private uint m_cardnumber = 0;

	    private uint m_amount = 0;

		private uint m_error = 0;

		private uint m_company = 0;

	    private byte m_cflag = 0;

		private DateTime m_last_action;

		private string m_errordesc = "";

		/// <summary>
		/// Number of the vend block from which the balance is read and to which it is written.
		/// </summary>
		private uint m_block = 2;

		private string m_info = "";

		private uint m_comport = 1;

		private string m_referencingInvoiceNumber;

		private string[] sAccKeys;

		private uint Device;

		private byte[] aAccKeys;

		private bool m_readserial = false;

		/// <summary>
		/// With ReadSerial set, selects whether ReadVend reverses the byte order of the polled UID.
		/// </summary>
		private bool m_reverseserial = true;

		private string m_line1 = "gourmet";

		private string m_line2 = "bitte Karte";

		private Mpr mMpr;

		public string CardNumber
		{
			get
			{
				return m_cardnumber.ToString ();
			}
		}

		public string[] AccessKeys
		{
			get
			{
				return sAccKeys;
			}
			set
			{
				sAccKeys = value;
			}
		}

		public bool ReadSerial
		{
			set
			{
				m_readserial = value;
			}
			get
			{
				return m_readserial;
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

		//Stellt die Zahl des gelesenen Karteninhalt dar.
		public int Amount
		{
			get
			{
				return (int)m_amount;
			}
		}

		public uint Company
		{
			get
			{
				return m_company;
			}
		}

		public uint Error
		{
			get
			{
				return m_error;
			}
		}

		public byte Flag
		{
			get
			{
				return m_cflag;
			}
		}
		
		public string Info
		{
			get
			{
				return m_info;
			}
		}
		
		public string ErrorDesc
		{
			get
			{
				return m_errordesc;
			}
		}
		
		public DateTime LastAction
		{
			get
			{
				return m_last_action;
			}
		}
		
		public string ReferencingInvoiceNumber
		{
			get
			{
				return m_referencingInvoiceNumber;
			}
			set
			{
				m_referencingInvoiceNumber = value;
			}
		}

		public short ComPort {
			get {
				return (short)m_comport;
			}
			set {
				m_comport = (uint)value;
			}
		}
		
		public string Line1
		{
			get
			{
				return m_line1;
			}
			set
			{
				m_line1 = value;
				// The text is cut to 16 characters before display, and display failures are
				// ignored, so setting the line does not throw from the display call.
				if (m_line1.Length >16) {
					m_line1 = m_line1.Substring(0,16);
				}
				if (mMpr != null) {
					try {
						mMpr.Display(4, 0, m_line1);
					} catch {}
				}
			}
		}
		
		public string Line2
		{
			get
			{
				return m_line2;
			}
			set
			{
				m_line2 = value;
				if (m_line2.Length >16) {
					m_line2 = m_line2.Substring(0,16);
				}
				if (mMpr != null) {
					try {
						mMpr.Display(4, 1, m_line2);
					} catch {}
				}
			}
		}

		public uint Block
		{
			get
			{
				return m_block;
			}
			set
			{
				m_block = value;
			}
		}

		public void InitializeReader()
		{
			try {

				m_cardnumber = 0;
				mMpr = new Mpr();
				// AccessKeys must be set before this call; each entry is parsed as a decimal byte,
				// so "255" is accepted and "FF" throws.
				aAccKeys = new byte[sAccKeys.Length];
				uint major, minor, build, maxdev;
				string devname;
				for (int i = 0; i < aAccKeys.Length; i++)
				{
					aAccKeys[i] = Convert.ToByte(sAccKeys[i]);
				}

				maxdev = Mpr.Init();
				Mpr.DllVers(out major, out minor, out build, out devname);
				for (uint d = 0; d < maxdev; d++)
				{
					Mpr.GetName(d, out devname);
					// With ComPort 0 the last device whose name lacks "COM" is taken. Otherwise
					// names are compared after removing "COM" and ":", so "COM3:" matches ComPort
					// 3. Without a match Device keeps its earlier value, 0 at first.
					if ((m_comport == 0 && devname.ToUpper().IndexOf("COM") < 0) || devname.Replace("COM", "").Replace(":","") == m_comport.ToString())
					{
						Device = d;
					}
				}
				
				m_error = mMpr.Open(Device, aAccKeys);
	
				// A failed open leaves mMpr null, and any later call on the reader will throw. Any
				// other exception in initialisation leaves mMpr null and is passed on to the caller.
				if (m_error > 0)
				{
					mMpr = null;
					return;
				}

				mMpr.AppVers(out major, out minor, out build, out devname);
				m_info = devname + " v" + major.ToString() + "." + minor.ToString("D2") + "-" + build.ToString();

				mMpr.ReaderState(2);
				mMpr.Display(4, 0, m_line1);
				mMpr.Display(4, 1, m_line2);
			} catch (Exception ex) {
				mMpr = null;
				m_errordesc = ex.Message;
				throw;
			}
		}

		/// <summary>
		/// Returns "0" when no card is found; a failure inside ReadVend throws instead.
		/// </summary>
		public string ReadCard()
		{
			
			m_cardnumber = 0;
			m_amount = 0;
			
			if (this.Poll())
			{
				this.ReadVend();
			}

			return m_cardnumber.ToString ();
		}

		public bool Poll(){
			byte uid_len = 0;
			ulong uid = 0;
			uint retlen = 0;

			mMpr.DoPoll(0xc0,0x23,0x22, out m_cflag, out uid_len, out uid, out retlen);
			
			// The lower four flag bits equal to 7 mean a card was detected, and only then is the
			// UID taken. The card number holds the UID's lower four bytes, so a 7-byte UID is read
			// too.
			if ((m_cflag & 15) == 7)
			{
				m_cardnumber = (uint)uid;
			}
			return ((m_cflag & 15) == 7);
		}

		/// <summary>
		/// Writes Amount as the new absolute balance without reading the card first.
		/// </summary>
		public uint WriteAmount(uint Amount)
		{

			m_error = this.SetVend(Amount);

			if (m_error == 0)
			{
				return Amount;
			}
			else
			{
				throw new Exception(m_error.ToString () + ":" + ErrorMessage(m_error));
			}
		}

		/// <summary>
		/// Reads the current balance and writes the reduced one: balance 500 and Amount 120 write
		/// 380 and return 120, while Amount 600 throws.
		/// </summary>
		public uint decrease(uint Amount)
		{

			this.ReadVend();
			if (Amount > m_amount)
			{
				throw new InvalidOperationException("Betrag konnte nicht abgebucht werden, da jener zu hoch ist.");
			}
			m_error = SetVend(m_amount - Amount);

			if (m_error == 0)
			{
				return Amount;
			}
			else
			{
				throw new Exception(m_error.ToString () + ":" + ErrorMessage(m_error));
			}
		}

		/// <summary>
		/// Writes the read balance plus Amount and returns the amount added, not the new balance.
		/// </summary>
		public uint increase(uint Amount)
		{

			this.ReadVend();

			m_error = this.SetVend(m_amount + Amount);

			if (m_error == 0)
			{
				return Amount;
			}
			else
			{
				throw new Exception(m_error.ToString () + ":" + ErrorMessage(m_error));
			}
		}

		/// <summary>
		/// Checks block 0xC002, then the vend block's attributes, then reads the balance. Each
		/// failed check sets m_errordesc. Any failure sets reader state 5 and throws, and success
		/// sets state 6.
		/// </summary>
		private void ReadVend()
		{
			byte[] rData = new byte[8];
			byte[] sData = new byte[8];
			m_error = 0;
			// Reset to null because the final failure test treats any non-null description as an
			// error.
			m_errordesc = null;

			byte bft, bAccessB, bAccessA, nCount;
			ushort nBlocksLeft, nLastRead;
			bool failed;
			uint err;

			m_error = err = mMpr.ReadBlock(0xC002, sData, out bAccessA, out bAccessB);
			if (err == 0)
			{
				if (m_readserial && m_reverseserial)
				{
					byte[] bytehelp = null;
					// On a little-endian machine GetBytes yields the least significant byte first,
					// and the loop weights byte i by 256^(3-i), so 0x01020304 becomes 0x04030201.
					bytehelp = BitConverter.GetBytes(m_cardnumber);
					m_cardnumber = 0;
					for (int i = 0; i < bytehelp.Length;i++)
					{
						m_cardnumber = m_cardnumber + Convert.ToUInt32(bytehelp[i] * Math.Pow(256, 3-i));
					}
				} 
				else if (!m_readserial)
				{
					// Without ReadSerial, the card number is taken from the data of block 0xC002
					// instead of the polled UID.
					m_cardnumber = Mpu.GetField(sData, 5, 3);
				}
                                        
				if (sData[0] != 0) 
				{
					m_errordesc = "Not an Application tag";
				}
				else 
				{
					m_error = err = mMpr.GetBlockAttr(m_block, out bft, out nCount, out bAccessA, out bAccessB, out nBlocksLeft, out nLastRead);
					if (err == 0) 
					{
						// The block type's low nibble must be 1 for a vend block; access byte A
						// must be nonzero and B must be 0xFF.
						if ((bft & 0x0f) != 0x01) 
						{
							m_errordesc = "No vend block on this tag";
						}
						else if (bAccessA == 0 || bAccessB != 0xff) 
						{
							// A nonzero bAccessA here means B failed the check, reported as
							// missing write access; zero is reported as missing read access.
							m_errordesc = (bAccessA != 0) ? "No Write access" : "No Read access";
						}
						else if ((m_error = mMpr.ReadBlock(m_block, rData, out bAccessA, out bAccessB)) == 0) 
						{
							m_amount = Mpu.GetField(rData, 0, 3);
							m_company = Mpu.GetField(rData, 4, 2);
						}
					}
				}
			}
			failed = (m_error != 0 || m_errordesc != null);
			mMpr.ReaderState(	(failed) ? (uint)5 : (uint)6);
			if (failed) 
			{
				if (m_errordesc == null || m_errordesc.Length == 0) 
				{
					m_errordesc = this.ErrorMessage(m_error);
				}
				throw new Exception(m_error.ToString () + ":" + m_errordesc);
			}
		}

		/// <summary>
		/// Stores nNew in the buffer at offset 0, length 3, and writes it with a mask from the same
		/// offset and length. m_amount is updated only on success, and the time goes into
		/// LastAction even when the write fails.
		/// </summary>
		private uint SetVend(uint nNew)
		{
			m_error = 0;
			byte bAccessA, bAccessB;
			byte[] rData = new byte[8];

			mMpr.ReaderState(3);
			
			Mpu.SetField(rData, 0, 3, nNew);

			m_error = mMpr.WriteBlock(m_block, rData, (byte)Mpu.Mask(0, 3), out bAccessA, out bAccessB);
			if (m_error == 0) 
			{
				m_amount = nNew;
			}
			mMpr.ReaderState((m_error != 0) ? (uint)5 : (uint)6);
			m_last_action = DateTime.Now;
			
			return m_error;
		}

		/// <summary>
		/// Returns the same text for every code.
		/// </summary>
		private string ErrorMessage(uint ierror)
		{
			return "Fehler bei Lese/Schreibvorgang am Terminal";
		}
	}
}
