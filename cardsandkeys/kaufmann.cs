/*
 * Drives a card reader through the CMR1Class component to read a card's four-byte UID and a
 * four-byte balance, and to debit or top up that balance. Each command is chosen by setting F,
 * filling data bytes with SetDataByte and calling Transceive, where 0 means success; replies are
 * read back with GetDataByte. ReadCard must run before a write. It caches the UID bytes in m_buid
 * and the balance in m_amount, and decrease and increase reuse both.
 */
using MR1Tools;
using System;

namespace cardsandkeys
{
	public class kaufmann
	{
		CMR1Class m_mr1 = new CMR1Class();
		private long m_idnr = 0;

		private short  m_comport = 1;

		/// <summary>
		/// Handed to the component as PortProperties before each PortOpen.
		/// </summary>
		private string m_setting = "9600,n,8,1";

		private int m_result = 0;

		private long m_uid = 0;

		private int m_amount = 0;

		private int m_amountpayed = 0;

		private byte[] m_buid = new byte[4];

		/// <summary>
		/// Chooses the byte order ReadUid uses to combine the UID bytes.
		/// </summary>
		private bool m_reverseuid = true;
		private const int c256_3= (256*256*256);
		private const int c256_2= (256*256);
		private const int c256 = (256);
		private const int c_maxamo = Int32.MaxValue ;

		public kaufmann()
		{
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


		/// <summary>
		/// Returns "" when the UID read fails instead of throwing.
		/// </summary>
		public string ReadCardID()
		{

			openPort();
			m_mr1.F =(short) APDUInstructions.READ_UID4;
			m_result = m_mr1.Transceive();

			if (m_result == 0)
			{
				ReadUid();
				m_idnr = m_uid;
				return m_idnr.ToString ();
			}
			return "";
			}


		public string ReadCard()
		{
			openPort();

			m_mr1.F =(short)APDUInstructions.READ_MEMORY;

			m_result = m_mr1.Transceive();

			if (m_result == 0)
			{
				ReadUid();
				m_idnr = m_uid;
				m_amount = 0;
				// Data bytes 4 to 7 hold the balance, with byte 7 most significant; bytes 0, 0, 3,
				// 232 in positions 7 to 4 give 3*256+232 = 1000.
				m_amount = m_amount + (Convert.ToInt32(m_mr1.GetDataByte(7))* Convert.ToInt32 (Math.Pow(c256, 3)));
				m_amount = m_amount + (Convert.ToInt32(m_mr1.GetDataByte(6))* Convert.ToInt32 (Math.Pow(c256, 2)));
				m_amount = m_amount + (Convert.ToInt32(m_mr1.GetDataByte(5))* c256);
				m_amount = m_amount + (Convert.ToInt32(m_mr1.GetDataByte(4)));
				return m_idnr.ToString ();
			}
			return "";
		}



		public long IDNR
		{
			get
			{
				return m_idnr;
			}
		}

		public int Amount
		{
			get
			{
				return m_amount;
			}
		}

		public int AmountPayed
		{
			get
			{
				return m_amountpayed;
			}
		}


		/// <summary>
		/// Re-reads the card, then sends the cached UID, a 0 at data byte 4 and the amount to
		/// debit. It throws when the read or write fails or when the amount exceeds the balance.
		/// m_amount is lowered only after Transceive returns 0.
		/// </summary>
		public int decrease(int DecreaseAmount)
		{
			//Betrag abbuchen
			m_mr1.F =(short)APDUInstructions.WRITE_DEBIT_MEMORY;
			ReadCard();
			if (m_result != 0)
			{
				throw new InvalidOperationException("Betrag konnte nicht abgebucht werden.");
			}
			if (m_amount>= DecreaseAmount)
			{
				m_mr1.F = (short)APDUInstructions.WRITE_DEBIT_MEMORY;
				SetUid();
				m_mr1.SetDataByte(0, 4);
				setAmount(DecreaseAmount);


				m_result = m_mr1.Transceive();
				if (m_result == 0)
				{
					m_amountpayed = Amount;
					m_amount  -=  DecreaseAmount;
					return Amount;
				}
				else
				{
					throw new InvalidOperationException("Betrag konnte nicht abgebucht werden.");
				}
			}
			else
			{
				throw new InvalidOperationException("Betrag konnte nicht abgebucht werden, da jener zu hoch ist.");
			}
			
		}

		/// <summary>
		/// Same write sequence as decrease, but with a 1 at data byte 4 for a top-up.
		/// </summary>
		public int increase(int IncreaseAmount)
		{
			//Betrag aufbuchen
			m_mr1.F =(short) APDUInstructions.WRITE_DEBIT_MEMORY;
			ReadCard();
			if (m_result != 0)
			{
				throw new InvalidOperationException("Betrag konnte nicht aufgebucht werden.");
			}
			if (m_amount + IncreaseAmount  <=  c_maxamo)
			{
				m_mr1.F = (short)APDUInstructions.WRITE_DEBIT_MEMORY;
				SetUid();
				m_mr1.SetDataByte(1, 4);
				setAmount(IncreaseAmount);

				m_result = m_mr1.Transceive();
				if (m_result == 0)
				{
					m_amountpayed = Amount;
					m_amount  +=  IncreaseAmount;
					return Amount;
				}
				else
				{
					throw new InvalidOperationException("Betrag konnte nicht aufgebucht werden.");
				}
			}
			else
			{
				throw new InvalidOperationException("Betrag konnte nicht aufgebucht werden, da jener zu hoch ist.");
			}
			
		}




		private void openPort()
		{

			try
			{
				m_mr1.PortProperties  = m_setting;
			  m_mr1.PortOpen("COM" + m_comport.ToString());
			}
			catch (Exception e)
			{
				throw new Exception("Port ist bereits in Verwendung oder nicht vorhanden. " + e.Message);
			}
		}

		private void closePort()
		{
			if (m_mr1.PortInUse != "0")
			{
			    m_mr1.PortClose();
			}
		}

		/// <summary>
		/// Combines the first four reply bytes into m_uid. With m_reverseuid set, byte 0 is most
		/// significant, so bytes 1, 2, 3, 4 give 16909060; otherwise byte 3 leads and they give
		/// 67305985.
		/// </summary>
		private long ReadUid()
		{
			m_uid = 0;
			for (int i = 0; i < 4; i++)
			{
	             m_buid[i] =(byte)m_mr1.GetDataByte(i);
			}

			if (m_reverseuid)
			{
				m_uid  =  m_uid + Convert.ToInt64(m_buid[0]) * c256_3;
			    m_uid  =  m_uid + Convert.ToInt64(m_buid[1]) * c256_2;
			    m_uid  =  m_uid + Convert.ToInt64(m_buid[2]) * c256;
			    m_uid  =  m_uid + Convert.ToInt64(m_buid[3]);
			}
			else
			{
				m_uid  =  m_uid + Convert.ToInt64(m_buid[3]) * c256_3;
			    m_uid  =  m_uid + Convert.ToInt64(m_buid[2]) * c256_2;
			    m_uid  =  m_uid + Convert.ToInt64(m_buid[1]) * c256;
			    m_uid  =  m_uid + Convert.ToInt64(m_buid[0]);
			}

			return m_uid;
		}

		/// <summary>
		/// Copies the UID bytes cached by the last ReadUid into data bytes 0 to 3 for the write
		/// commands.
		/// </summary>
		private void SetUid()
		{
			m_uid = 0;

			for (int i = 0; i < 4; i++)
			{
	             m_mr1.SetDataByte(m_buid[i], i);
			}
		}

		/// <summary>
		/// Splits the amount into four bytes, most significant first, at data bytes 8, 7, 6 and 5,
		/// so 1000 becomes 0, 0, 3, 232.
		/// </summary>
		private void setAmount(int Amount)
		{
			int wert = 0;

			wert = Amount/c256_3;
	                        Amount -=  wert * (c256_3);
			m_mr1.SetDataByte(wert, 8);

			wert = Amount/c256_2;
                        Amount -=  wert * (c256_2);
			m_mr1.SetDataByte(wert, 7);

			wert = Amount/c256;
			Amount -=  wert * (c256);
			m_mr1.SetDataByte(wert, 6);

			wert = Amount;
			Amount -= wert;
            m_mr1.SetDataByte(wert, 5);


		}



	}
}
