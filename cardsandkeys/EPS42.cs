/*
 * Drives a card terminal through the static calls of Class1 for card queries, payments and
 * end-of-day settlement. Init opens the line and, if it returns zero, starts a thread running
 * TerminalLoop, which passes the response fields by reference to EPS42_WaitForResponses.
 * ReadCardID, SendPayment and DayClose each send one terminal request and then poll every 100 ms
 * for up to timeOut seconds. On each poll they read changedResponse as a bit mask and m_eps42State
 * to decide whether to finish, raise Display or throw. Results are read back through read-only
 * properties, and Init must succeed before any request is accepted.
 */
using System;
using bkeps42;

namespace cardsandkeys
{
	[Obsolete]
	public class EPS42
	{
		#region Delegates
		public delegate void DisplayEventHandler(object sender, DisplayEventArgs e);
		public delegate void StateChangeEventHandler(object sender, StateChangeEventArgs e);
		#endregion
		#region private fields
		private short		m_comport = 1;
		/// <summary>
		/// Only the first comma-separated part of this string is used, as the baud rate passed to
		/// EPS42_Init.
		/// </summary>
		private string		m_setting = "9600,N,8,1";
		private int			m_baudrate = 9600;
		private int			m_amount;
		private string		m_idnr = "";
		private int			m_amountpayed;
		private int			m_maxamount = Int32.MaxValue;
		private int			m_minamount;
		private DateTime	m_lastwriteoperation = DateTime.Now;
		private int			m_logcount;
		private string		m_logPath = string.Empty;
		private string		m_displayText = string.Empty;
		private string		m_output = "";
		private int			m_error;
		/// <summary>
		/// Holds the return value of the latest Class1 call; every caller treats zero as success.
		/// </summary>
		private int			lastResult;
		/// <summary>
		/// Set only by Init after EPS42_Init returns zero; every request method checks it first.
		/// </summary>
		private bool		m_terminalInit = false;
		/// <summary>
		/// Timeout in seconds for each request loop; 120 s at one poll per 100 ms allows about 1200
		/// polls.
		/// </summary>
		private int			timeOut = 120;
		/// <summary>
		/// Bit mask of RESPONSE_* flags, passed by reference to EPS42_WaitForResponses on the
		/// terminal thread; the polling loops reset it to zero once they have handled a state
		/// change.
		/// </summary>
		private int			changedResponse = 0;
		private string		m_customerReceipt = string.Empty;
		private string		m_merchantReceipt = string.Empty;
		private string		m_origResponse = string.Empty;
		private short		m_eps48State = 0;
		/// <summary>
		/// Holds one of the EPS42 State constants; the request methods compare it against these
		/// after each state change.
		/// </summary>
		private int			m_eps42State = 0;
		private int			m_signature = 0;
		private int			m_cardWait = 0;
		private string		m_cardType = string.Empty;
		private string		m_cardDescription = string.Empty;
		private string		m_cardText = string.Empty;
		private string		m_endOfDayText = string.Empty;
		/// <summary>
		/// SendPayment and DayClose set this to -99 before a request, so LastTransactionSucceeded
		/// stays false until a state is actually recorded.
		/// </summary>
		private int			m_lastEps42State = 0;
		private string		m_lastCustomerReceipt = string.Empty;
		private string		m_lastMerchantReceipt = string.Empty;
		private string		m_lastOrigResponse = string.Empty;
		private System.Threading.Thread waitForResponses;
		#endregion
		#region public constants
		#region Response Type
		/// <summary>
		/// Powers of two, so several can be set in one mask; for example 3 means the state and the
		/// display both changed.
		/// </summary>
		private const int	RESPONSE_STATE		= 01;
		private const int	RESPONSE_DISPLAY	= 02;
		private const int	RESPONSE_RECEIPT	= 04;
		private const int	RESPONSE_MESSAGE	= 08;
		#endregion
		#region EPS42 State
		private const int IDLE_MODE					= 00;
		private const int TRANSACTION_IN_PROGRESS	= 01;
		private const int TRANSACTION_ABORTED		= 02;
		private const int TRANSACTION_SUCCESSFUL	= 03;
		private const int TERMINAL_NOT_READY		= 04;
		private const int TRANSACTION_TIMEOUT		= 05;
		#endregion
		#region EPS48.CommState
		private const short	LINE_OPEN				= 01;
		private const short	LINE_NO_INIT			= -01;
		private const short	LINE_NO_PROT			= -02;
		private const short	LINE_NO_PROT_FIFO_ERROR	= -03;
		private const short	LINE_CLOSED				= -04;
		private const short	LINE_CLOSED_FIFO_ERROR	= -05;
		private const short	LINE_ERROR				= -06;
		#endregion

		#region Init Return codes		
		private const short	E_STARTPROT				= -10;
		private const short	E_PROT_ALREADY_STARTED	= -11;
		private const short	E_OPEN_PORT				= -20;
		private const short	E_UNKNOWN_PORT			= -30;
		private const short	E_UNKNOWN_BAUDRATE		= -31;
		private const short	E_OLD_DATA_TO_SEND		= -40;
		private const short	FIFO_OPEN_ERROR			= -300;
		#endregion
		#region Send Ok Not Ok code
		private const int	SEND_OK				= 0;
		private const int	SEND_NOK			= -1;
		#endregion
		#endregion
		#region public properties
		public short ComPort 
		{
			get{return m_comport;}
			set{m_comport = value;}
		}

		public string Setting 
		{
			get{return m_setting;}
			set
			{
				m_setting = value;
				// For "19200,N,8,1" this yields 19200; a non-numeric first part makes
				// Convert.ToInt32 throw, and m_setting has already been replaced by then.
				m_baudrate = Convert.ToInt32(m_setting.Split(',')[0]);
			}
		}

		public string LogPath
		{
			get{return m_logPath;}
			set{m_logPath = value;}
		}

		public int CardWait
		{
			get{return m_cardWait;}
			set{m_cardWait = value;}
		}
		public string LastDisplayText
		{
			get {return m_displayText;}
		}
		#endregion
		#region public methodes
		public void Init()
		{
			lastResult = Class1.EPS42_Init(m_comport,m_baudrate,LogPath);
			if (lastResult == 0)
			{
				m_terminalInit = true;
				// The thread is created only on success, so a failed Init leaves no listener
				// running and the request methods refuse to start.
				waitForResponses = new System.Threading.Thread(new System.Threading.ThreadStart(TerminalLoop));
				waitForResponses.Start();
			}
			return;	
		}


		public void Close()
		{
			// uninit the EPS42 DLL
			lastResult = Class1.EPS42_Close(); 
		}

		public string CustomerReceipt
		{
			get{return m_customerReceipt;}
		}

		public string MerchantReceipt
		{
			get{return m_merchantReceipt;}
		}

		public string EndOfDayText
		{
			get{return m_endOfDayText;}
			set{m_endOfDayText = value;}
		}

		public string LastCustomerReceipt
		{
			get{return m_lastCustomerReceipt;}
		}

		public string LastMerchantReceipt
		{
			get{return m_lastMerchantReceipt;}
		}

		public string LastSuccessFullResponse
		{
			get{return m_lastOrigResponse;}
		}

		public int LastTransactionResult
		{
			get{return m_lastEps42State;}
		}

		public bool LastTransactionSucceeded
		{
			// Compares against the state copied during the last SendPayment or DayClose, not
			// against the live terminal state.
			get{return(m_lastEps42State == TRANSACTION_SUCCESSFUL);}
		}

		public decimal AmountPayed 
		{
			// The int field is widened to decimal; it is nonzero only after a SendPayment that
			// reached TRANSACTION_SUCCESSFUL.
			get{return m_amountpayed;}
		}

		public int Amount 
		{
			get{return m_amount;}
		}

		public string IDNR 
		{
			get{return m_idnr;}
		}

		public string CardType 
		{
			get{return m_cardType;}
		}

		public string CardDescription 
		{
			get{return m_cardDescription;}
		}

		public string CardText 
		{
			get{return m_cardText;}
		}

		public bool Signature 
		{
			get{return (m_signature != 0);}
		}

		public string ReadCardID()
		{
			try 
			{
				// All card results are cleared first, so every failure path returns with no data
				// from an earlier card.
				m_idnr = "";
				m_amountpayed = 0;
				m_amount = 0;
				m_signature = 0;
				m_cardType = string.Empty;
				m_cardDescription = string.Empty;
				m_cardText = string.Empty;
				if(m_terminalInit && m_eps42State == IDLE_MODE)
				{
					m_origResponse = string.Empty;
					lastResult = Class1.EPS42_LoyaltyQuery();
					if(lastResult == 0)
					{
						m_lastCustomerReceipt = string.Empty;
						m_lastMerchantReceipt = string.Empty;
						m_lastOrigResponse = string.Empty;
						DateTime timeout = DateTime.Now.AddSeconds(timeOut);
						while(DateTime.Now < timeout)
						{
							System.Threading.Thread.Sleep(100);
							if (changedResponse != 0)
							{
								// The state bit is tested before the display bit, so when both
								// arrive in one poll the display text is not shown for that poll.
								if ((changedResponse & RESPONSE_STATE) > 0)
								{
									if (m_eps42State == TRANSACTION_SUCCESSFUL)
									{
										// On success the card details are fetched into the fields
										// behind CardType, CardDescription, CardText and Signature
										// before leaving the loop.
										Class1.EPS42_GetCardData(ref m_cardType,ref m_cardDescription, ref m_cardText,ref m_signature);										
										break;
									}
									else if (m_eps42State == TRANSACTION_ABORTED)
									{
										m_idnr = String.Empty;
										// This and the other throws in this method are caught
										// below, so the caller only ever sees an empty string.
										throw new Exception("Transaktion abgebrochen");
									}
									else if (m_eps42State == TRANSACTION_TIMEOUT)
									{
										m_idnr = String.Empty;
										throw new Exception("Transaktion Zeitablauf");
									}
									else if (m_eps42State == TERMINAL_NOT_READY)
									{
										m_idnr = String.Empty;
										throw new Exception("Terminal nicht bereit");
									}
								}
								else if ((changedResponse & RESPONSE_DISPLAY) > 0)
								{
									Display(this, new DisplayEventArgs(m_displayText));
								}
								changedResponse = 0;
							}
							// Runs on every poll that does not break, so the returned ID is the
							// m_origResponse copied at the end of the previous poll.
							m_idnr = m_origResponse;
						}
					}
					// If EPS42_LoyaltyQuery fails, m_idnr is still empty from the reset above;
					// after a timeout it holds the last copied response.
					return m_idnr;
				}
				else
				{
					throw new Exception("Terminal nicht bereit: " + m_eps42State.ToString());
				}
			}
			catch (Exception)
			{
				// Any failure, including a terminal that is not idle, ends here and returns an
				// empty ID with the amount cleared.
				m_idnr = string.Empty;
				m_amount = 0;
				return m_idnr;
			}
		}

		/// <summary>
		/// Unlike ReadCardID, exceptions reach the caller; if the timeout passes with no final
		/// state, the method simply returns and LastTransactionSucceeded stays false.
		/// </summary>
		public void  SendPayment(int Amount, long InvoiceNumber)
		{
			m_amountpayed = 0;
			m_lastCustomerReceipt = string.Empty;
			m_lastMerchantReceipt = string.Empty;
			m_lastOrigResponse = string.Empty;
			m_lastEps42State = -99;
			m_signature = 0;
			m_cardType = string.Empty;
			m_cardDescription = string.Empty;
			m_cardText = string.Empty;
			// CardWait is in milliseconds; with CardWait 3000 the method waits up to about 30
			// polls for the terminal to return to idle before checking it.
			DateTime cardWait = DateTime.Now.AddMilliseconds(m_cardWait);
			while(cardWait > DateTime.Now && m_eps42State != IDLE_MODE)
			{
				System.Threading.Thread.Sleep(100);
			}
			if(m_terminalInit && m_eps42State == IDLE_MODE)
			{
				// The invoice number is passed as its decimal string form.
				lastResult = Class1.EPS42_SendPayment_RefNr(Amount,InvoiceNumber.ToString());
				if(lastResult == 0)
				{
					DateTime timeout = DateTime.Now.AddSeconds(timeOut);
					while(DateTime.Now < timeout)
					{
						System.Threading.Thread.Sleep(100);
						if (changedResponse != 0)
						{
							// Recorded on every change, so after a timeout LastTransactionResult
							// shows the last state the terminal reported.
							m_lastEps42State = m_eps42State;
							if ((changedResponse & RESPONSE_STATE) > 0)
							{
								//	bereits fertig
								if (m_eps42State == TRANSACTION_SUCCESSFUL)
								{
									// Receipts and the raw response are copied into the Last*
									// fields only when the payment succeeded.
									m_lastCustomerReceipt = m_customerReceipt;
									m_lastMerchantReceipt = m_merchantReceipt;
									m_lastOrigResponse = m_origResponse;
									m_lastEps42State = m_eps42State;
									// AmountPayed echoes the requested amount; it is never read
									// back from the terminal.
									m_amountpayed = Amount;
									Class1.EPS42_GetCardData(ref m_cardType,ref m_cardDescription, ref m_cardText,ref m_signature);
									break;
								}
									// abgebrochen
								else if (m_eps42State == TRANSACTION_ABORTED)
								{
									if (!string.IsNullOrEmpty(m_displayText))
									{
										Display(this, new DisplayEventArgs(m_displayText));
									}
									throw new Exception("Transaktion abgebrochen");
								}
									// Zeitablauf
								else if (m_eps42State == TRANSACTION_TIMEOUT)
								{
									if (!string.IsNullOrEmpty(m_displayText))
									{
										Display(this, new DisplayEventArgs(m_displayText));
									}
									throw new Exception("Transaktion Zeitablauf");
								}
									// Terminal nicht bereit
								else if (m_eps42State == TERMINAL_NOT_READY)
								{
									if (!string.IsNullOrEmpty(m_displayText))
									{
										Display(this, new DisplayEventArgs(m_displayText));
									}
									throw new Exception("Terminal nicht bereit");
								}
								// Only reached for a non-final state; a change that carries only
								// the display bit skips this whole branch.
								if ((changedResponse & RESPONSE_DISPLAY) > 0)
								{
									Display(this, new DisplayEventArgs(m_displayText));
								}
								// The mask is reset only inside the state branch, so a
								// display-only change stays set and is seen again on the next
								// poll.
								changedResponse = 0;
							}
						}
					}
				}
				return;
			}
			else
			{
				throw new Exception("Terminal nicht bereit: " + m_eps42State.ToString());
			}
		}
		/// <summary>
		/// Runs the credit settlement and then the debit settlement, appending each phase's
		/// merchant receipt to EndOfDayText with three line breaks between them.
		/// </summary>
		public void DayClose()
		{
			// EndOfDayText is cleared, so it holds only this run's reports.
			m_endOfDayText = string.Empty;
			m_amountpayed = 0;
			m_lastCustomerReceipt = string.Empty;
			m_lastMerchantReceipt = string.Empty;
			m_merchantReceipt = string.Empty;
			m_lastOrigResponse = string.Empty;
			m_lastEps42State = -99;
			if(m_terminalInit)
			{
				// The credit settlement result is checked before waiting for the report.
				lastResult = Class1.EPS42_EndOfDay_Credit();
				if(lastResult == 0)
				{
					DateTime timeout = DateTime.Now.AddSeconds(timeOut);
					while(DateTime.Now < timeout)
					{
						System.Threading.Thread.Sleep(100);
						if (changedResponse != 0)
						{
							m_lastEps42State = m_eps42State;
							if ((changedResponse & RESPONSE_STATE) > 0)
							{
								// A non-empty merchant receipt ends the phase whatever the state,
								// and the receipt is moved into EndOfDayText.
								if (!string.IsNullOrEmpty(m_merchantReceipt))
								{
									//	bereits fertig
									m_endOfDayText += m_merchantReceipt;
									m_merchantReceipt = string.Empty;
									break;
								}
								else
								{
									// A successful state without a receipt keeps the loop waiting
									// for the receipt to arrive.
									if (m_eps42State == TRANSACTION_SUCCESSFUL)
									{
									}
									// abgebrochen
									else if (m_eps42State == TRANSACTION_ABORTED)
									{
										throw new Exception("Transaktion abgebrochen");
									}
									// Zeitablauf
									else if (m_eps42State == TRANSACTION_TIMEOUT)
									{
										throw new Exception("Transaktion Zeitablauf");
									}
									// Terminal nicht bereit
									else if (m_eps42State == TERMINAL_NOT_READY)
									{
										throw new Exception("Terminal nicht bereit");
									}
									else if ((changedResponse & RESPONSE_DISPLAY) > 0)
									{
										Display(this, new DisplayEventArgs(m_displayText));
									}
									else if ((changedResponse & RESPONSE_RECEIPT) > 0)
									{
									}
									else if (m_eps42State == IDLE_MODE)
									{
										break;
									}
								}
								changedResponse = 0;
							}
						}
					}
				}
				// Cleared so that a late credit receipt is not taken as the debit report.
				m_merchantReceipt = string.Empty;
				// The debit phase starts one second later and runs even if the credit call failed
				// or timed out.
				System.Threading.Thread.Sleep(1000);
				lastResult = Class1.EPS42_EndOfDay_Debit();
				if(lastResult == 0)
				{
					DateTime timeout = DateTime.Now.AddSeconds(timeOut);
					// The separator is appended before waiting, so it is present even when no
					// debit receipt arrives.
					m_endOfDayText += "\r\n\r\n\r\n";
					while(DateTime.Now < timeout)
					{
						System.Threading.Thread.Sleep(100);
						if (changedResponse != 0)
						{
							m_lastEps42State = m_eps42State;
							if ((changedResponse & RESPONSE_STATE) > 0)
							{
								if (!string.IsNullOrEmpty(m_merchantReceipt))
								{
									//	bereits fertig
									m_endOfDayText += m_merchantReceipt;
									m_merchantReceipt = string.Empty;
									break;
								}
								else
								{
									if (m_eps42State == TRANSACTION_SUCCESSFUL)
									{
									}
									// abgebrochen
									else if (m_eps42State == TRANSACTION_ABORTED)
									{
										if (!string.IsNullOrEmpty(m_displayText))
										{
											Display(this, new DisplayEventArgs(m_displayText));
										}
										throw new Exception("Transaktion abgebrochen");
									}
									// Zeitablauf
									else if (m_eps42State == TRANSACTION_TIMEOUT)
									{
										if (!string.IsNullOrEmpty(m_displayText))
										{
											Display(this, new DisplayEventArgs(m_displayText));
										}
										throw new Exception("Transaktion Zeitablauf");
									}
									// Terminal nicht bereit
									else if (m_eps42State == TERMINAL_NOT_READY)
									{
										if (!string.IsNullOrEmpty(m_displayText))
										{
											Display(this, new DisplayEventArgs(m_displayText));
										}
										throw new Exception("Terminal nicht bereit");
									}
									else if ((changedResponse & RESPONSE_DISPLAY) > 0)
									{
										Display(this, new DisplayEventArgs(m_displayText));
									}
									else if ((changedResponse & RESPONSE_RECEIPT) > 0)
									{
									}
									else if (m_eps42State == IDLE_MODE)
									{
										break;
									}
								}
								changedResponse = 0;
							}
						}
					}
				}
			}
			else
			{
				throw new Exception("Terminal nicht bereit: " + m_eps42State.ToString());
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Raised on the thread that called the request method, from inside its polling loop, with
		/// the current display text.
		/// </summary>
		public event DisplayEventHandler Display;
		public event StateChangeEventHandler StateChange;
		#endregion

		#region private and helper methodes

		/// <summary>
		/// Blocks for as long as EPS42_WaitForResponses runs; the polling loops read the fields
		/// passed here by reference.
		/// </summary>
		private void TerminalLoop()
		{
			Class1.EPS42_WaitForResponses(
				ref changedResponse,
				ref m_eps48State,
				ref m_eps42State,
				ref m_displayText,
				ref m_customerReceipt,
				ref m_merchantReceipt,
				ref m_origResponse);
		}

		#endregion
	}

	#region Eventklassen
	/// <summary>
	/// Carries an ID set once in the constructor; it is read-only afterwards.
	/// </summary>
	public class IDNRChangedEventArgs : EventArgs
	{
		public string IDNR
		{
			get{return m_IDNR;}
		}
		private string	m_IDNR="";
		public IDNRChangedEventArgs(string IDNR)
		{
			m_IDNR = IDNR;
		}
	}

	/// <summary>
	/// Carries an ID and an amount, both fixed at construction.
	/// </summary>
	public class CardInsertedEventArgs : EventArgs
	{
		public string IDNR
		{
			get{return m_IDNR;}
		}
		public int avAmount
		{
			get{return m_avamo;}
		}
		private string	m_IDNR="";
		private int		m_avamo;
		public CardInsertedEventArgs(string IDNR, int amount)
		{
			m_IDNR = IDNR;
			m_avamo = amount;
		}
	}
	public class PaymentEventArgs : EventArgs
	{
		public string IDNR
		{
			get{return m_IDNR;}
		}
		public int avAmount
		{
			get{return m_avamo;}
		}
		public int AmountPayed
		{
			get{return m_amountpayed;}
		}
		public string ReturnCode
		{
			get{return m_retcode;}
		}
		private string	m_IDNR="";
		private int		m_avamo;
		private int		m_amountpayed;
		private string	m_retcode="";

		/// <summary>
		/// Stores all four values unchanged; the properties only read them back.
		/// </summary>
		public PaymentEventArgs(string IDNR, int amount, int amountpayed, string retcode)
		{
			m_IDNR = IDNR;
			m_avamo = amount;
			m_amountpayed = amountpayed;
			m_retcode = retcode;
		}
	}

	public class DisplayEventArgs : EventArgs
	{
		public string Text
		{
			get{return m_text;}
		}
		private string	m_text="";

		/// <summary>
		/// Wraps the terminal display text; every Display raise in EPS42 passes m_displayText here.
		/// </summary>
		public DisplayEventArgs(string Text)
		{
			m_text = Text;
		}
	}

	public class StateChangeEventArgs : EventArgs
	{
		public string State
		{
			get{return m_state;}
		}
		private string	m_state="";

		public StateChangeEventArgs(string State)
		{
			m_state = State;
		}
	}
    #endregion


    #region Global classes
    /// <summary>
    /// Carries a classes.CardPaymentResult held in a readonly field and assigned only by the
    /// constructor.
    /// </summary>
    public class PaymentFinishedEventArgs : EventArgs
    {
        private readonly classes.CardPaymentResult _cardPaymentResult;
        public classes.CardPaymentResult CardPaymentResult => _cardPaymentResult;

        public PaymentFinishedEventArgs(classes.CardPaymentResult cardPaymentResult)
        {
            _cardPaymentResult = cardPaymentResult;
        }
    }
    #endregion
}
