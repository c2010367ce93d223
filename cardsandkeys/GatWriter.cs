/*
 * Wraps a card writer device from the GAT card reader library to read a card's member number and
 * cash balance, and to write a new balance back. InitializeReader picks the device class from
 * ReaderType, hands it MasterKey and opens it. It also fixes which cash segment Block selects.
 * ReadVend and SetVend then work on that device and segment, passing results through shared fields
 * instead of return values: each read clears and refills card number, amount and error, and
 * callers read them back through the properties. decrease and increase chain a fresh read with a
 * write of the adjusted balance, so ReaderType, Block and MasterKey must be set before
 * InitializeReader.
 */
using System;
using System.Threading;
using GAT.CardReaders;
using GAT.Cards;

namespace cardsandkeys
{
	/// <summary>
	/// Summary description for GatWriter.
	/// </summary>
	internal class GatWriter  
	{
		private uint		m_cardnumber;		//Gelesene Kartennummer
		private uint 	   m_amount;		//Gelesener Betrag in ct
		private decimal	   m_dec_amount;	//Gelesener Betrag
		private uint		m_error;			//Fehler beim Lesen (0-OK, 1=Read-ERR, 2=LastWriteErr,31=ReadAfterWriteErr,32=Fehler bei gewähltem Block, 39-Statischer Fehler(siehe Desc)
		private uint		m_company;
		private byte m_cflag;

		private string		m_errordesc = "";		//Fehlerbeschreibung
		/// <summary>
		/// Only 1 selects cash segment 1 and any other value selects segment 2. The choice is made
		/// once in InitializeReader, so changing Block afterwards has no effect until the reader is
		/// initialized again.
		/// </summary>
		private uint        m_block=1;		//Welcher Block zum Lesen/Schreiben
		private string	m_readertype = "GAT WRITER 5300";	//Readertype
		private bool		m_fromAccessSegment = true;
		private bool		m_readcash = true;		
		/// <summary>
		/// When true, integer amounts are hundredths of the card's decimal balance: a stored 12.34
		/// reads as 1234, and writing 1234 stores 12.34.
		/// </summary>
		private bool		m_cent = true;			//Euro*100
		private decimal		m_maxamount = 10000;	//HöchstmöglicherBetrag (ohne CENT * 100)
		private decimal		m_creditlimit = 10000;	//Credit-Limit
		private int		m_currency = 99;
		private DateTime m_last_action;		//Last read/write action time
		private bool m_check_amount;
		private bool m_reading;
		private bool m_writing;
		private bool m_initcardonfirstuse;

		/// <summary>
		/// Copied into the device object only when InitializeReader constructs it, so it must be
		/// set before that call.
		/// </summary>
		private string m_masterkey = "0000000000";

		private ICardReader _gatWriter;

		private CardReadersHelper.CashSegments m_cashsegment;

		public void InitializeReader()
		{
			try
			{
				// The name is compared in upper case, so ReaderType is matched case-insensitively;
				// any name not listed falls to the default device class.
				switch (m_readertype.ToUpper())
				{
					case "GAT WRITER 5200 COM1":
					_gatWriter = new GAT.CardReaders.GATWriter5200(1, 34800);
					(_gatWriter as GAT.CardReaders.GATWriter5200).MasterKey = m_masterkey;
					break;

					case "GAT WRITER 5250":
					_gatWriter = new GAT.CardReaders.GATWriter5250();
					(_gatWriter as GAT.CardReaders.GATWriter5250).MasterKey = m_masterkey;
					break;

					case "GAT WRITER 5300":
					_gatWriter = new GAT.CardReaders.GATWriter5300();
					(_gatWriter as GAT.CardReaders.GATWriter5300).MasterKey = m_masterkey;
					break;

					default:
					_gatWriter = new GAT.CardReaders.GATWriter6000F();
					(_gatWriter as GAT.CardReaders.GATWriter6000F).MasterKey = m_masterkey;
					break;
				}

				// On a failed open the device reference is cleared so later calls see no reader.
				// This throw, like any other error in the block, is caught below and replaced by
				// the same InvalidOperationException, so callers always get that type on failure.
				if (_gatWriter.OpenDevice(false) == false)
				{
					_gatWriter = null;
					m_error = 1;
					throw new InvalidOperationException("Der Leser " + m_readertype + " kann nicht geöffnet werden.");
				}

				m_cashsegment = (m_block == 1) ? CardReadersHelper.CashSegments.CashSegm1
					: CardReadersHelper.CashSegments.CashSegm2;
				
				// The beep sounds for about 100 ms between on and off; the green LED stays lit
				// until CloseReader turns it off.
				System.Threading.Thread.Sleep(500);
				_gatWriter.SetBeepOn();
				System.Threading.Thread.Sleep(100);
				_gatWriter.SetBeepOff();
				_gatWriter.SetGreenLEDOn();
			}
			catch(System.Exception ex)
			{
				throw new InvalidOperationException("Der Leser " + m_readertype + " kann nicht geöffnet werden.");
			}
		}
		
		/// <summary>
		/// Device errors while closing are swallowed, and the finally always drops the device
		/// reference, so a later InitializeReader starts from a new device object.
		/// </summary>
		public void CloseReader()
		{
			
			try
			{
				if (_gatWriter != null)
				{
					_gatWriter.SetGreenLEDOff();
					_gatWriter.CloseDevice();
				}
			}
			catch(System.Exception ex)
			{
			}
			finally
			{
				_gatWriter = null;
			}
			
		}

		public void Read()
		{
			ReadVend();                
		}

		/// <summary>
		/// Does the same card lookup as ReadVend but never reads the balance, so Amount stays 0. A
		/// missing reader, no card or a non-numeric id all leave CardNumber at 0.
		/// </summary>
		public void ReadId()
		{
			try
			{
				m_reading = true;
				m_error = 0;
				m_errordesc = null;
				m_cardnumber = 0;
				m_amount = 0;
				m_dec_amount = 0;
				if (_gatWriter != null)
				{
					string cardid = "";
					if (_gatWriter is GAT.CardReaders.GATWriter5300)
					{
						cardid = (_gatWriter as GAT.CardReaders.GATWriter5300).GetCardMemberNumberAdvant();
					}
					else
					{
						cardid = _gatWriter.GetCardMemberNumber(m_fromAccessSegment);
					}

					if ((cardid != null) && (cardid != string.Empty))
					{
						// Convert.ToUInt32 throws on a non-numeric or too large id; the catch then
						// zeroes the card number.
						m_cardnumber = Convert.ToUInt32(cardid);
					}                        
				}
							
			}
			catch
			{
				m_dec_amount = 0;
				m_amount = 0;
				m_cardnumber = 0;
			}
			finally
			{
				m_reading = false;
			}
		}

		/// <summary>
		/// Reports whether the opened device answers a device-info query with any object.
		/// </summary>
		public bool Poll() {
			if (_gatWriter.GetDeviceInfo() != null)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Takes an absolute new balance, not a change. On success it returns that balance; on
		/// failure it returns 0xffffffff (uint.MaxValue) and leaves the code in Error.
		/// </summary>
		public uint WriteAmount(uint Amount)
		{
			m_error = SetVend(Amount);
			if (m_error == 0)
			{
				return Amount;
			}
			return 0xffffffff;

		}

		public uint Company
		{
			get { return m_company; }
		}
		public uint CardNumber
		{
			get { return m_cardnumber; }
		}
		public int Amount
		{
			get { return (int) m_amount; }
		}
		public uint Error
		{
			get{ return m_error; }
		}
		public byte Flag
		{
			get{ return m_cflag; }
		}
		public string ErrorDesc
		{
			get { return m_errordesc; }
		}

		public DateTime LastAction
		{
			get { return m_last_action; }
		}
		public bool Reading {
			get { return m_reading; }
		}
		public bool Writing {
			get { return m_writing; }
		}

		public string ReaderType
		{
			get { return m_readertype; }
			set { m_readertype = value; }
		}

		public uint Block
		{
			get { return m_block; }
			set { m_block = value; }
		}

		public string MasterKey
		{
			get { return m_masterkey; }
			set { m_masterkey = value; }
		}

		/// <summary>
		/// Reads the card first so the check uses the current balance. In cent mode a balance of
		/// 5.00 reads as 500, decrease(120) writes 380 (3.80) and returns 380.
		/// </summary>
		public int decrease(int Amount)
		{
			ReadVend();
			// A card number of 0 stands for no card, no reader or a failed read, because ReadVend
			// zeroes it in each of those cases.
			if (m_cardnumber > 0) 
			{
				if (Amount < 0)
				{
					throw new InvalidOperationException("Ungültiger Betrag.");
				}
				// Both sides are widened to long so the int request and uint balance compare
				// correctly. Taking the exact balance is allowed and leaves 0.
				if ((long) Amount > (long) m_amount)
				{
					throw new InvalidOperationException("Guthaben nicht ausreichend.");
				}
				uint newamount = (uint) (m_amount - Amount);
				SetVend(newamount);
				if(m_error!=0) 
				{
					throw new InvalidOperationException("Betrag konnte nicht abgebucht werden." + m_error.ToString() + m_error.ToString());
				}
				else
				{
					return (int) m_amount;
				}
				
			} 
			else 
			{
				throw new InvalidOperationException("Keine Karte auf dem Leser");
			}

		}

		/// <summary>
		/// Also accepts a negative Amount. The long sum rejects any result below 0 or above
		/// uint.MaxValue, e.g. a balance of 100 with increase(-150) gives -50 and throws.
		/// </summary>
		public int increase(int Amount)
		{
			ReadVend();
			if (m_cardnumber > 0) 
			{
				long newvalue = (long) m_amount + Amount;
				if (newvalue < 0 || newvalue > uint.MaxValue)
				{
					throw new InvalidOperationException("Ungültiger Betrag.");
				}
				uint newamount = (uint) newvalue;
				SetVend(newamount);
				if(m_error!=0) 
				{
					throw new InvalidOperationException("Betrag konnte nicht aufgebucht werden." + m_error.ToString());
				}
				else
				{
					return (int) m_amount;
				}
				
			} 
			else 
			{
				throw new InvalidOperationException("Keine Karte auf dem Leser");
			}
		}


		/// <summary>
		/// Clears every result field first so a failed read never leaves the previous card's values
		/// behind. The 5300 device is read through its own Advant methods, the others through the
		/// common interface, and the balance is read only when m_readcash is true.
		/// </summary>
		private void ReadVend()
		{
			try
			{
				m_reading = true;
				m_error = 0;
				m_errordesc = null;
				m_cardnumber = 0;
				m_amount = 0;
				m_dec_amount = 0;
				if (_gatWriter != null)
				{
					string cardid = "";
					if (_gatWriter is GAT.CardReaders.GATWriter5300)
					{
						cardid = (_gatWriter as GAT.CardReaders.GATWriter5300).GetCardMemberNumberAdvant();
					}
					else
					{
						cardid = _gatWriter.GetCardMemberNumber(m_fromAccessSegment);
					}

					if ((cardid != null) && (cardid != string.Empty))
					{
						m_cardnumber = Convert.ToUInt32(cardid);

						if (m_readcash)
						{
							if (_gatWriter is GAT.CardReaders.GATWriter5300)
							{
								CASHInfo cardInfo = (_gatWriter as GAT.CardReaders.GATWriter5300).GetCashInfoAdvant(m_cashsegment);
								m_dec_amount = cardInfo.Amount;
							}
							else
							{
								m_dec_amount = _gatWriter.GetCashAmount(m_cashsegment);
							}

							// The device reporting a negative balance is treated as a read error
							// (code 1) with zero amount.
							if (m_dec_amount < 0)
							{
								m_error = 1;
								m_dec_amount = 0;
								m_amount = 0;
							}
							else
							{
								if (!m_cent)
								{
									m_amount = (uint) m_dec_amount;
								}
								else
								{
									// The cast truncates: a balance of 12.345 becomes 1234.
									m_amount = (uint) (100 * m_dec_amount);
								}
							}
						}
					}                        
				}
			}
			catch
			{
				// No step after the error code is set can throw, so an exception leaves Error at
				// 0; callers see the failure as CardNumber 0.
				m_dec_amount = 0;
				m_amount = 0;
				m_cardnumber = 0;
			}
			finally
			{
				m_reading = false;
			}
		}


		/// <summary>
		/// Converts the integer amount into the device's decimal value (1234 becomes 12.34 in cent
		/// mode) and writes it to the chosen cash segment. The red LED is lit during the write.
		/// Returns the same code it stores in m_error.
		/// </summary>
		private uint SetVend(uint nNew)
		{
			try
			{
				m_writing = true;
				m_error = 0; // no Error
				decimal dec_bal;
				dec_bal = Convert.ToDecimal(nNew);
				if (m_cent) dec_bal = dec_bal / 100;
				_gatWriter.SetRedLEDOn();
				bool bCashWrite = false;

				if (_gatWriter is GAT.CardReaders.GATWriter5300)
				{
					bCashWrite = (_gatWriter as GAT.CardReaders.GATWriter5300).WriteCashAmountAdvant(m_cashsegment, dec_bal);
				}
				else
				{
					bCashWrite = _gatWriter.WriteCashAmount(m_cashsegment, dec_bal);
				}

				if (bCashWrite)
				{
					// m_amount changes only after a successful write, so after a refused write it
					// still holds the balance ReadVend found.
					if (!m_cent) m_amount = (uint) (dec_bal);
					else m_amount = (uint) (100*dec_bal);
					// Only when m_check_amount is true is the balance read back through the common
					// GetCashAmount and compared with the written value.
					if (m_check_amount) //Nachlesen
					{
						if(dec_bal != _gatWriter.GetCashAmount(m_cashsegment)) m_error=31;
					}
				}
				else
					m_error=2;
				_gatWriter.SetRedLEDOff();
				m_last_action = DateTime.Now;
				m_writing = false;
				return m_error;              
			}
			catch 
			{
				m_error = 39;
				m_writing = false;
				return m_error;
			}
			finally
			{
				m_writing = false;
			}            
		}
	}
}
