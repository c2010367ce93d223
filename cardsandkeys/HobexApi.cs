/*
 * Wraps a card terminal client for a point-of-sale program. Init picks a ZVT or TECS client from
 * the selected protocol, and SendPayment, SendCredit, SendReversal and DayClose each drive one
 * terminal operation through it, so Init must run first. The three payment-type calls follow one
 * pattern: log the request, clear per-request state, open communication, send the amount converted
 * from cents, then report the outcome through the PaymentFinished event and save receipt copies as
 * text files. Log lines and receipt copies go under LogPath, and nothing is written to disk while
 * that path is empty.
 */
using System;
using Hobex.ECR.Terminal;
using Hobex.ECR.Terminal.Tecs;
using Hobex.ECR.Terminal.ZVT;
using cardsandkeys.classes;
using System.IO;

namespace cardsandkeys
{
	/// <summary>
	/// Summary description for HobexApi.
	/// </summary>
	internal class HobexApi
	{
		#region Members
		/// <summary>
		/// Starts at 1 and nothing in this class changes it, so Init takes the connection-type 1
		/// branch for either protocol.
		/// </summary>
		private int selectedConnectionType = 1;
		private int selectedProtocol;
		private string m_logPath = string.Empty;
		private int m_comport = 1;
		private string m_terminalip = "127.0.0.1";
		private string m_terminalid = string.Empty;
		private string m_password = "";
		private string m_language = "DE";
		private string EUR_CURRENCY = "EUR";
		/// <summary>
		/// Both timeouts are passed unchanged to the ZVT client constructors; m_timeout4 is also
		/// the single timeout given to the TECS client.
		/// </summary>
		private int m_timeout3 = 5000;
		private int m_timeout4 = 180000;
		private string m_configByte = "BE";
		private int m_baud = 9600;
		private int m_stopbits = 2;
		private bool m_ssl = true;

		/// <summary>
		/// Created once by Init and reused by every later call; it stays null until Init runs with
		/// protocol 0 or 1.
		/// </summary>
		private Hobex.ECR.Terminal.ECRBase m_terminal;

		
		public delegate void DisplayEventHandler(object sender, DisplayEventArgs e);
		public delegate void PaymentFinishedEventHandler(object sender, PaymentFinishedEventArgs e);

		public event DisplayEventHandler Display;
		public event PaymentFinishedEventHandler PaymentFinished;

		private bool m_ecrPrints = true;

		private string m_customerReceipt = string.Empty;
		private string m_merchantReceipt = string.Empty;
		/// <summary>
		/// Copies of the last successful receipts; ClearReceipts does not reset them, so they
		/// outlast the next request.
		/// </summary>
		private string m_lastCustomerReceipt = string.Empty;
		private string m_lastMerchantReceipt = string.Empty;
		private string m_displayText;
		private Response _balanceResponse;
		private string m_lastOrigResponse = string.Empty;
		private string m_lastTransactionResult = string.Empty;
		private string m_transactionId = "";
		private string m_lastTransactionId = "";
		private int m_terminalport = 0;
		private string m_endOfDayText;
		private bool m_signature = false;
		private bool m_testMode = false;
		private int m_amount = 0;
		private int m_amountpayed = 0;
		private Response m_response = null;
		private long m_currentInvoiceNr = 0;
		#endregion

		#region Properties

		private Exception _apiException = null;

		public int ComPort
		{
			set
			{
				m_comport = value;
			}
			get
			{
				return m_comport;
			}
		}

		public string Password
		{
			set
			{
				m_password = value;
			}
			get
			{
				return m_password;
			}
		}

		public string Language
		{
			set
			{
				m_language = value;
			}
			get
			{
				return m_language;
			}
		}

		public string TerminalIp
		{
			set
			{
				m_terminalip = value;
			}
			get
			{
				return m_terminalip;
			}
		}
		public string TerminalId
		{
			set
			{
				m_terminalid = value;
			}
			get
			{
				return m_terminalid;
			}
		}
		public int TerminalPort
		{
			set
			{
				m_terminalport = value;
			}
			get
			{
				return m_terminalport;
			}
		}
		public int SelectedProtocol
		{
			set
			{
				selectedProtocol = value;
			}
			get
			{
				return selectedProtocol;
			}
		}
		public bool TestMode
		{
			set
			{
				m_testMode = value;
			}
			get
			{
				return m_testMode;
			}
		}

		public int Amount
		{
			get 
			{
				return m_amount;
			}
			set
			{
				m_amount = value;
			}
		}

		/// <summary>
		/// The setter creates the folder if needed and then adds a trailing backslash, so WriteLog
		/// and BackupTicket can append file names directly. For example, C:\logs becomes C:\logs\.
		/// An empty value reaches Directory.CreateDirectory with an empty string, which throws.
		/// </summary>
		public string LogPath
		{
			set
			{
				m_logPath = value;
				// Ensure directory exists
				if (!System.IO.Directory.Exists(m_logPath))
				{
						System.IO.Directory.CreateDirectory(m_logPath);
				}
				// Append "\" if there isn't one there
				if (!m_logPath.EndsWith(@"\"))
				{
					m_logPath += @"\";
				}
			}
			get
			{
				return m_logPath;
			}
		}

		public string LastDisplayText
		{
			get 
			{
				return m_displayText;
			}
		}

		public string LastTransactionResult
		{
			get
			{
				return m_lastTransactionResult;
			}
		}

		public string LastTransactionId
		{
			get
			{
				return m_lastTransactionId;
			}
		}

		public string EndOfDayText
		{
			get 
			{
				return m_endOfDayText;
			}
		}
		#endregion

		#region Constructors

		#endregion

		#region Methods

		/// <summary>
		/// Builds the terminal client from the protocol and connection settings. Because of the
		/// null check, later changes to those settings have no effect once a client exists.
		/// </summary>
		public void Init()
		{
			if(m_terminal == null)
			{
				// Protocol 1 selects ZVT and 0 selects TECS; any other value leaves m_terminal
				// null.
				switch (selectedProtocol)
				{
					case 1:
						switch (selectedConnectionType)
						{
							case 0:
								m_terminal = new ZVTClient();
								break;
							case 1:
								// Only this ZVT branch calls Logon right after construction,
								// before it sets the language.
								m_terminal = new ZVTClient(m_terminalip, m_terminalport, m_timeout3, m_timeout4, m_configByte);
								m_terminal.Logon();
								m_terminal.Language = m_language;
								break;
							case 2:
								m_terminal = new ZVTClient(m_terminalip, m_baud, m_stopbits, m_timeout3, m_timeout4, m_configByte);
								m_terminal.Language = m_language;
								break;
						}
						break;
					case 0:
						switch (selectedConnectionType)
						{
							case 0:
								m_terminal = new TecsClient();
								break;
							case 1:
								m_terminal = new TecsClient(m_terminalid, m_password, m_terminalip, m_terminalport, m_timeout4, m_ssl, m_language);
								break;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Runs one purchase and always reports back through PaymentFinished, whether the terminal
		/// accepts, declines or throws.
		/// </summary>
		public void SendPayment(int Amount,long InvoiceNumber)
		{
			WriteLog("RequestPayment;;" + Amount.ToString() + ";" + InvoiceNumber.ToString());
			m_response = null;
			ClearReceipts();
			m_currentInvoiceNr = InvoiceNumber;
			try
			{
				// An open failure is swallowed and the run goes on. A real connection problem then
				// surfaces as an exception from Purchase, which the catch below reports.
				m_terminal.OpenCommunication();
			}
			catch(Exception ex)
			{
			}
			m_transactionId = m_terminal.newTransactionId();
			try
			{
				// Amount is in cents, so the double division turns 1250 into 12.5.
				m_response = m_terminal.Purchase(m_transactionId, (double)Amount/100);
				if(m_response.IsOk)
				{
					m_customerReceipt = m_response.CustomerReceipt;
					m_merchantReceipt = m_response.MerchantReceipt;

					// For ZVT, the terminal's receipt number replaces the generated transaction id
					// in the reported result.
					if(m_terminal is ZVTClient)
					{
						m_transactionId = m_response.ReceiptNo;
					}

					CardPaymentResult _paymentResult = new CardPaymentResult(m_currentInvoiceNr, Amount, m_currentInvoiceNr.ToString(), m_currentInvoiceNr.ToString(), m_transactionId, m_merchantReceipt, m_customerReceipt, "OK", true, m_signature);
					PaymentFinished(this, new PaymentFinishedEventArgs(_paymentResult));

					// File names have one-second resolution. Two receipts of the same kind within
					// one second share a name, and WriteAllText replaces the first.
					this.BackupTicket("customer_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt",m_customerReceipt);
					this.BackupTicket("merchant_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt",m_merchantReceipt);
					m_lastCustomerReceipt = m_customerReceipt;
					m_lastMerchantReceipt = m_merchantReceipt;
				}
				else
				{
					// A declined request reports amount 0 with the terminal's response text. An
					// exception, handled below, reports the requested amount with the exception
					// message instead.
					CardPaymentResult _paymentResult = new CardPaymentResult(InvoiceNumber, 0, InvoiceNumber.ToString(), InvoiceNumber.ToString(), null, null, null, m_response.ResponseText, false, false);
					PaymentFinished(this, new PaymentFinishedEventArgs(_paymentResult));
				}
			}
			catch(Exception ex)
			{
				CardPaymentResult _paymentResult = new CardPaymentResult(InvoiceNumber, Amount, InvoiceNumber.ToString(), InvoiceNumber.ToString(), null, null, null, ex.Message, false, false);
				PaymentFinished(this, new PaymentFinishedEventArgs(_paymentResult));
			}
			// Closing is attempted on every path through the method, and any error from it is
			// ignored.
			try
			{
				m_terminal.CloseCommunication();
			}
			catch(Exception ex)
			{
			}

		}

		/// <summary>
		/// Same flow as SendPayment, but it sends Cancel with a fresh transaction id and the amount
		/// in cents converted the same way.
		/// </summary>
		public void SendCredit(int Amount,long InvoiceNumber, DateTime OriginalDate)
		{
			WriteLog("RequestCredit;;" + Amount.ToString() + ";" + InvoiceNumber.ToString());
			ClearReceipts();
			m_currentInvoiceNr = InvoiceNumber;
			try
			{
				m_terminal.OpenCommunication();
			}
			catch(Exception ex)
			{
			}
			m_transactionId = m_terminal.newTransactionId();
			try
			{
				m_response = m_terminal.Cancel((double)Amount/100, m_transactionId);
				if(m_response.IsOk)
				{
					m_customerReceipt = m_response.CustomerReceipt;
					m_merchantReceipt = m_response.MerchantReceipt;
					m_lastCustomerReceipt = m_customerReceipt;
					m_lastMerchantReceipt = m_merchantReceipt;

					CardPaymentResult _paymentResult = new CardPaymentResult(m_currentInvoiceNr, Amount, m_currentInvoiceNr.ToString(), m_currentInvoiceNr.ToString(), m_transactionId, m_merchantReceipt, m_customerReceipt, "OK", true, m_signature);
					PaymentFinished(this, new PaymentFinishedEventArgs(_paymentResult));

					this.BackupTicket("customer_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt",m_customerReceipt);
					this.BackupTicket("merchant_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt",m_merchantReceipt);
				}
				else
				{
					CardPaymentResult _paymentResult = new CardPaymentResult(InvoiceNumber, 0, InvoiceNumber.ToString(), InvoiceNumber.ToString(), null, null, null, m_response.ResponseText, false, false);
					PaymentFinished(this, new PaymentFinishedEventArgs(_paymentResult));
				}
			}
			catch(Exception ex)
			{
				CardPaymentResult _paymentResult = new CardPaymentResult(InvoiceNumber, Amount, InvoiceNumber.ToString(), InvoiceNumber.ToString(), null, null, null, ex.Message, false, false);
				PaymentFinished(this, new PaymentFinishedEventArgs(_paymentResult));
			}
			try
			{
				m_terminal.CloseCommunication();
			}
			catch(Exception ex)
			{
			}
		}

		/// <summary>
		/// Reverses a transaction by its reference, taking the amount from the Amount property
		/// rather than from a parameter, so callers set Amount first. Errors from Cancel are not
		/// caught here and reach the caller.
		/// </summary>
		public void SendReversal(string reversableTrxRefNum, long InvoiceNumber)
		{
			WriteLog("RequestReversal;;" + Amount.ToString() + ";" + InvoiceNumber.ToString());
			ClearReceipts();
			try
			{
				m_terminal.OpenCommunication();
			}
			catch(Exception ex)
			{
			}
			// A null or empty reference falls back to the terminal's own LastTransactionID.
			if (reversableTrxRefNum == null || reversableTrxRefNum == "")
			{
				reversableTrxRefNum = m_terminal.LastTransactionID;
			}
			m_currentInvoiceNr = InvoiceNumber;
			m_response = m_terminal.Cancel((double)Amount/100, reversableTrxRefNum);
			if (m_response.IsOk)
			{
				m_customerReceipt = m_response.CustomerReceipt;
				m_merchantReceipt = m_response.MerchantReceipt;
				m_lastCustomerReceipt = m_customerReceipt;
				m_lastMerchantReceipt = m_merchantReceipt;

				CardPaymentResult _paymentResult = new CardPaymentResult(m_currentInvoiceNr, Amount, m_currentInvoiceNr.ToString(), m_currentInvoiceNr.ToString(), m_transactionId, m_merchantReceipt, m_customerReceipt, "OK", true, m_signature);
				PaymentFinished(this, new PaymentFinishedEventArgs(_paymentResult));

				this.BackupTicket("customer_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt",m_customerReceipt);
				this.BackupTicket("merchant_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt",m_merchantReceipt);
			}
			else
			{
				CardPaymentResult _paymentResult = new CardPaymentResult(InvoiceNumber, 0, InvoiceNumber.ToString(), InvoiceNumber.ToString(), null, null, null, m_response.ResponseText, false, false);
				PaymentFinished(this, new PaymentFinishedEventArgs(_paymentResult));
			}
		}

		/// <summary>
		/// Asks the terminal to close its batch, keeps the reconciliation text for EndOfDayText and
		/// saves it as an endofday file.
		/// </summary>
		public void DayClose()
		{
			WriteLog("DayClose Started;;;");
			ClearReceipts();
			m_endOfDayText = string.Empty;
			_balanceResponse = null;
			_apiException = null;

			try
			{
				_balanceResponse = m_terminal.CloseBatch();
				m_endOfDayText = _balanceResponse.ReconciliationData;
				this.BackupTicket("endofday_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt",m_endOfDayText);
			}
			catch (Exception ex)
			{
				// The exception is kept in _apiException and logged, then rethrown, so "DayClose
				// OK" is logged only on success.
				_apiException = ex;
				WriteLog("DayClose Failed;;;" + ex.Message);
				throw;
			}
			WriteLog("DayClose OK;;;");
		}

		/// <summary>
		/// Resets per-request state before each terminal call. EndOfDayText is cleared too, so a
		/// payment after a day close empties the earlier report.
		/// </summary>
		private void ClearReceipts()
		{
			m_customerReceipt = string.Empty;
			m_merchantReceipt = string.Empty;
			m_endOfDayText = string.Empty;
			m_lastTransactionResult = string.Empty;
			m_transactionId = "";
			m_lastTransactionId = "";
			m_response = null;
		}

		#endregion

		#region Logging

		/// <summary>
		/// Appends one timestamped, semicolon-separated line to a per-day file named with the
		/// current yyyyMMdd. FileShare.ReadWrite lets other handles keep the file open meanwhile,
		/// and ASCII encoding turns any non-ASCII character into '?'.
		/// </summary>
		private void WriteLog(string sLogLine)
		{
			if (m_logPath.Length > 0)
			{
				// Append to log file e.g. LOG_20060621.txt
				System.DateTime dtNow = System.DateTime.Now;
				using (System.IO.FileStream fsLog = new System.IO.FileStream(m_logPath + @"HobexApi_PROTOKOLL_" + dtNow.ToString("yyyyMMdd") + ".txt",
						  System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
				{
					byte[] arrLog = System.Text.Encoding.ASCII.GetBytes(dtNow.ToString("dd.MM.yyyy HH:mm:ss.fff") + ";" + sLogLine + "\r\n");
					fsLog.Write(arrLog, 0, arrLog.Length);
					fsLog.Close();
				}
			}
		}
		
		/// <summary>
		/// Writes a receipt or report copy into the log folder, replacing any file of the same
		/// name. With no log path it does nothing.
		/// </summary>
		private void BackupTicket(string FileName,string FileContent)
		{
			if (!string.IsNullOrEmpty(m_logPath))
			{
				File.WriteAllText(m_logPath + FileName, FileContent);
			}
		}

		#endregion
	}
}
