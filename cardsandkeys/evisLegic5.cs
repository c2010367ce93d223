/*
 * Drives a card reader through a native library over a serial port: it opens and synchronises the
 * link, reads a card's user number, balance and optional serial bytes, and debits, credits or sets
 * the balance. OpenReader creates the native handle in ObjReader, every later native call passes
 * that handle, and CloseReader closes and destroys it. ReadCard fills shared card fields that
 * decrease, increase and WriteAmount then pass by ref to ThirdWriteBetrag, which updates them with
 * the card's new state. Synchronisation, each card read and each balance write run in a do-while
 * loop of at most MaxError attempts, and a write that doesn't return SCHREIBEN_OK throws. When
 * LogPath is set, actions are appended to a daily log file.
 */
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;

namespace cardsandkeys {
	/// <summary>
	/// Holds one reader handle plus the data of the card read last; open it with InitializeReader
	/// before card operations and release it with Dispose or CloseReader.
	/// </summary>
	public class EvisLegic5 { 
		/// <summary>
		/// Serial port number, cast to byte when the link is opened, so only its low byte reaches
		/// the library.
		/// </summary>
		private short m_comport = 1;

		private string m_curText;
		/// <summary>
		/// Card identity returned by ReadCard: the decimal user number, or hex serial bytes when
		/// ReadSerial is set; empty when the reader is closed or the serial read fails.
		/// </summary>
		private string m_idnr = "";

		/// <summary>
		/// Comma-separated line settings; OpenReader uses only the first field as baud rate and the
		/// third as data bits, ignoring the parity and stop-bit fields.
		/// </summary>
		string m_setting = "9600,N,7,1";
		bool m_readeropen = false;
		string m_logpath = "";

		private String m_returnmessage = "";

		private Int32 m_waitms = 100;
		private Int32 m_timeout = 500;

		/// <summary>
		/// Balance as an int, cleared at the start of ReadCard and set only after a successful
		/// balance read or write.
		/// </summary>
		private Int32 m_amount = 0;
		private Int32 m_amountpayed = 0;
		private Int32 m_maxamount = 100000;
		/// <summary>
		/// Attempt limit for every retry loop; because the loops are do-while, zero or a negative
		/// value still allows one attempt.
		/// </summary>
		private Int32 m_maxerror = 3;
		private Int32 m_error = 0;
		private Int32 m_errorcount = 0;

		private Int32 m_result = 0;

		private DateTime m_lastaction = DateTime.Now;
		private int m_invoicenr;

		/// <summary>
		/// Filled by the serial read; m_anzahl is how many bytes of the stamp buffer ReadCard turns
		/// into the id.
		/// </summary>
		private byte m_anzahl = 0;
		private byte m_standard = 0;

		private int iComMode = 1;

		/// <summary>
		/// Passed unchanged as Kennung to every balance write.
		/// </summary>
		private uint m_kennung = 0xFFFF;
		private const string THIRD_DLL_BEZEICHNUNG = "3rdParty_DLL";
		private const string THIRD_DLL_VERSION = "3_2";
		private const int DEMO_MODE = 0;
		private const int MAX_OBJEKTE = 64;
		private const int TIMEOUT = 3000;
		private const int BUFFER_3RD_GROESSE = 110;
		private const int BUFFER_GROESSE = 222;
		private const int KEY_EVIS = 0;
		private const int THIRDPAR_LEGIC_DIRECT = 62;
		private const int THIRDPAR_DISPLAY = 63;
		private const int THIRDPAR_SOUND = 64;
		private const int THIRDPAR_SYNCH = 71;
		private const int THIRDPAR_PUTBETRAG = 78;
		private const int THIRDPAR_GETBETRAG = 79;
		private const int THIRDPAR_KATEGORIE = 81;
		private const int THIRDPAR_SERIENR = 82;
		private const int THIRDPAR_STATUS = 85;
		private const int THIRDPAR_CONTROL = 86;
		private const int THIRDPAR_GET3RDPARTY = 87;
		private const int THIRDPAR_PUT3RDPARTY = 88;
		private const int THIRDPAR_SET_SLAVEADR = 90;
		private const int THIRDPAR_GET_INPUT = 91;
		private const int THIRDPAR_SET_OUTPUT = 92;
		private const int THIRDPAR_DAT_ID = 93;
		private const int THIRDPAR_RD_PARAMETER = 95;
		private const int THIRDPAR_WR_PARAMETER = 96;
		private const int COM_WAIT = 1;
		private const int COM_READY = 0;
		private const int COM_NOT_OPEN = -1;
		private const int COM_CHKS_ERR = -2;
		private const int COM_OVERFLOW_ERR = -3;
		private const int COM_TIMEOUT = -4;
		private const int COM_BEF_NOT_DEF = -5;
		private const int COM_DEMO_MODE = -6;
		private const int COM_NO_OBJ = -7;
		private const int COM_SLAVE_CHKS_ERR = -10;
		private const int COM_SLAVE_BEF_UNKNOW = -11;
		private const int COM_SLAVE_LOGIC_ERR = -12;
		private const int SCHREIBEN_OK = 1;
		private const int KEIN_DAT = 0;
		private const int DAT_FALSCH = -1;
		private const int GUTHABEN_KLEIN = -2;
		private const int GUTHABEN_GROSS = -3;
		private const int SCHREIBEN_FEHLER = -4;
		private const int SCHREIBEN_UNSICHER = -5;
		private const int KORREKTUR_OFFEN = -6;
		private const int KORREKTUR_NICHT_OFFEN = -7;
		private const int KOM_FEHLER = -10;
		private const int SCHREIBEN_DEMO_MODE = -11;
		private const int NO_OBJ = -12;
		private const int E_3RDP_SYSDEFEKT = 255;
		private const int E_3RDP_PASSIV = 254;
		private const int E_3RDP_NODAT = 253;
		private const int E_3RDP_WRITEERR = 252;
		private const int E_3RDP_READFIRST = 251;
		private const int E_3RDP_NOAPPLIKATION = 250;
		private const int E_3RDP_OUTOFRANGE = 249;
		private const int E_3RDP_DATCHANGED = 248;
		private const int E_3RDP_SLAVEADR_NOT_SET = 247;
		private const int E_3RDP_NO_NOT_AVAILABLE = 246;
		private const int E_3RDP_GESPERRTER_OUTPUT = 244;                                      // Sperre im Zugriff auf angeforderte Ausgang
		private const int E_3RDP_PARAM_FUNC_OFF = 242;                    // angeforderter Param.-Funk. nicht verfügbar
		private const int E_3RDP_PARAM_NR_ERR = 241;                                      // unbekannte Param.-Nr. im Parameter-Paket
		private const int E_3RDP_PARAM_LEVEL_ERR = 240;                          // unbekanntes Param.-Level im Parameter-Paket
		private const int E_3RDP_PARAM_RANGE_ERR = 239;                         // Param.-Daten ausserhalb Wertebereich
		private const int E_3RDP_PARAM_ACCESS_ERR = 238;                      // Param.-Zugriff gesperrt bzw. funk. geschützt
		private const int E_3RDP_DISPLAY_BUSY = 237;
		private const int E_3RDP_CRC_ERROR = 236;
		private const int E_3RDP_BEF_GESPERRT = 235;
		private const int E_3RDP_DATA_OUT_OF_SEG = 234;
		/// <summary>
		/// Native handle set by ThirdInitObj and passed to every later native call; it has no
		/// meaning before OpenReader or after CloseReader.
		/// </summary>
		private int ObjReader;
		private uint SoftwareNumber;
		private byte ucData;
		private bool bLastReturn;
		/// <summary>
		/// Return code of the latest native call, shared across methods; each loop writes it before
		/// testing it.
		/// </summary>
		private int iLastReturn;
		/// <summary>
		/// Card fields filled by ReadCard through ref arguments; the write methods also pass
		/// m_guthaben and m_benutzernummer by ref, so after a write they hold what the library
		/// returned.
		/// </summary>
		private UInt32 m_benutzernummer = 0;
		private byte m_abteilung = 0;
		private byte m_benutzerkategorie = 0;
		private byte m_preiskategorie = 0;
		private UInt32 m_guthaben = 0;
		private UInt32 m_maxguthaben = 0;
		private UInt32 m_serial = 0;
		private bool m_readSerial = false;
		private bool m_reverseserial = false;
		/// <summary>
		/// True only when the balance read in the latest ReadCard returned COM_READY; WriteAmount
		/// refuses to write without it.
		/// </summary>
		private bool m_amountread = false;
		/// <summary>
		/// Every import uses Cdecl, and ref parameters let the library write results straight into
		/// the fields passed in.
		/// </summary>
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern UInt32 ThirdGetRS232Com();
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool ThirdOpenRS232Mode(int Obj, byte Adress, UInt32 Speed, byte DataMode);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool ThirdInitObj(ref int Obj);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int TXRX_Synchronisieren(int Obj, ref UInt32 SWNummer);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool ThirdClose(int Obj);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool ThirdSetTimeout(int Obj, UInt32 Time);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool ThirdDestroyObj(int Obj);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 TX_LegicDirekt(Int32 Obj, byte Mode, UInt32 Start, byte Anzahl, byte LaengeStamp, ref byte[] Stamp);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 GET_LegicDirekt(Int32 Obj, ref byte Mode, ref byte Anzahl, ref byte Daten);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 TXRX_LegicDirekt(Int32 Obj, byte Mode, UInt32 Start, byte Anzahl, byte LaengeStamp, ref byte Stamp, ref byte Daten);
		[DllImport("3rd_DLL5.dll", EntryPoint = "TXRX_LegicDirekt", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 TX_BetragSchreiben(Int32 Obj, UInt32 Kennung, UInt32 neuesGuthaben);
		[DllImport("3rd_DLL5.dll", EntryPoint = "TXRX_LegicDirekt", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 TXRX_BetragSchreiben(Int32 Obj, UInt32 Kennung, UInt32 neuesGuthaben);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 TX_BetragLesen(Int32 Obj);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 GET_BetragLesen(Int32 Obj, ref UInt32 aktGuthaben, ref UInt32 maxGuthaben);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 TXRX_BetragLesen(Int32 Obj, ref UInt32 aktGuthaben, ref UInt32 maxGuthaben);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 TX_KategorieLesen(Int32 Obj);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 GET_KategorieLesen(Int32 Obj, ref byte AbtNr, ref byte BenuKat, ref byte PreisKat, ref UInt32 BenuNr);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 TXRX_KategorieLesen(Int32 Obj, ref byte AbtNr, ref byte BenuKat, ref byte PreisKat, ref UInt32 BenuNr);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 TX_SerienummerLesen(Int32 Obj);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 GET_SerienummerLesen(Int32 Obj, ref UInt32 SerieNr);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 TXRX_SerienummerLesen(Int32 Obj, ref UInt32 SerieNr);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 TX_StatusLesen(Int32 Obj);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 GET_StatusLesen(Int32 Obj, ref byte Status, ref byte Info);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 TXRX_StatusLesen(Int32 Obj, ref byte Status, ref byte Info);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 ThirdWriteBetrag(Int32 Obj, Int32 Betragsaenderung, UInt32 Kennung, ref UInt32 neuesGuthaben, ref UInt32 BenuNr);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 TX_DisplayKontroll(Int32 Obj, ref byte[] Text);
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 TXRX_DisplayKontroll(Int32 Obj, ref byte[] Text);
		/// <summary>
		/// Wert is marshalled In/Out so the library can fill the managed array; ReadCard supplies a
		/// 256-byte buffer.
		/// </summary>
		[DllImport("3rd_DLL5.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 TXRX_DatWerteUnikatAdvantLesen(Int32 Obj, ref byte Standard, ref byte Anzahl, [In, Out] byte[] Wert);
		
		public int WaitMS {
			get { return m_waitms; }
			set { m_waitms = value; }
		}

		public short ComPort {
			get { return m_comport; }
			set { m_comport = value; }
		}

		public string IDNR {
			get { return m_idnr; }
			set { m_idnr = value; }
		}

		public string Setting {
			get { return m_setting; }
			set { m_setting = value; }
		}

		public Int32 MaxAmount {
			get { return m_maxamount; }
			set { m_maxamount = value; }
		}

		public Int32 TimeOut {
			get { return m_timeout; }
			set { m_timeout = value; }
		}

		/// <summary>
		/// Writes a separator line before opening, so each initialisation starts a visible block in
		/// the daily log.
		/// </summary>
		public void InitializeReader()
		{
			writeLog("INIT READER;-;***************************************************************************************");
			OpenReader();
		}

		public void Dispose()
		{
			CloseReader();
		}

		public Int32 MaxError {
			get { return m_maxerror; }
			set { m_maxerror = value; }
		}

		public Int32 Error {
			get { return m_error; }
		}

		public bool ReaderOpened {
			get { return m_readeropen; }
			set { m_readeropen = value; }
		}

		public string LogPath {
			get { return m_logpath; }
			set { m_logpath = value; }
		}

		public Int32 Amount {
			get { return m_amount; }
		}

		public Int32 AmountPayed {
			get { return m_amountpayed; }
		}

		/// <summary>
		/// Read-only view of the same value as IDNR.
		/// </summary>
		public string CardNumber {
			get { return m_idnr; }
		}

		public bool ReadSerial {
			get { return m_readSerial; }
			set { m_readSerial = value; }
		}

		public bool ReverseSerial {
			get { return m_reverseserial; }
			set { m_reverseserial = value; }
		}

        /// <summary>
        /// Clears every card field first, so a closed reader or failed reads leave zeros and an
        /// empty id rather than the previous card's data. It then reads category and user number,
        /// then the balance, then optionally the serial, each one retried up to MaxError times.
        /// </summary>
        public string ReadCard() {
            int i = 0;
			m_idnr = "";
			m_abteilung = 0;
			m_benutzerkategorie = 0;
			m_preiskategorie = 0;
			m_benutzernummer = 0;
			m_guthaben = 0;
			m_maxguthaben = 0;
			m_amount = 0;
			m_amountread = false;
            iLastReturn = int.MinValue;

            if (m_readeropen) {
                do {
	                iLastReturn = TXRX_KategorieLesen(ObjReader, ref m_abteilung, ref m_benutzerkategorie, ref m_preiskategorie, ref m_benutzernummer);
	                i++;
                } while (iLastReturn != COM_READY && i < m_maxerror);
				// Set whether or not the category read succeeded, so after a failed read the id is
				// the text of whatever m_benutzernummer then holds.
				m_idnr = m_benutzernummer.ToString();

				iLastReturn = int.MinValue;
				i = 0;
                do {
	                iLastReturn = TXRX_BetragLesen(ObjReader, ref m_guthaben, ref m_maxguthaben);
	                i++;
                } while (iLastReturn != COM_READY && i < m_maxerror);
                if (iLastReturn == COM_READY) {
					// Convert.ToInt32 throws OverflowException for a balance above int.MaxValue.
					m_amount = Convert.ToInt32(m_guthaben);
					m_amountread = true;
                }

                if (m_readSerial) {
	                // The serial replaces the user number as the id, and if every serial attempt
	                // fails the id stays empty.
	                m_idnr = "";
	                byte[] Stamp = new byte[256];
	                i = 0;
	                do {
		                iLastReturn = TXRX_DatWerteUnikatAdvantLesen(ObjReader, ref m_standard, ref m_anzahl, Stamp);
		                i++;
	                } while ((iLastReturn != COM_READY && i < m_maxerror));
	                if (iLastReturn == COM_READY) {
		                // With m_anzahl 3 and Stamp starting 01 02 03, ReverseSerial true gives
		                // "010203" and false gives "030201".
		                if (m_reverseserial) {
			                for (int j = 0; j < m_anzahl; j++) {
				                m_idnr += string.Format("{0:X2}", Stamp[j]);
			                }
		                } else {
			                for (int j = m_anzahl - 1; j >= 0; j--) {
				                m_idnr += string.Format("{0:X2}", Stamp[j]);
			                }
		                }
	                }
                } 

            }
			return m_idnr;
		}

		/// <summary>
		/// Parses Setting, creates the native object, opens the serial link, then synchronises. Any
		/// exception, including from a malformed Setting, is swallowed before ReaderOpened is
		/// assigned, so the flag keeps its previous value.
		/// </summary>
		private void OpenReader() {
            try {
				string[] setting = m_setting.Split(',');
				UInt32 speed = Convert.ToUInt32(setting[0]);
				// For the default "9600,N,7,1" speed is 9600 and dataMode 0, and any third field
				// other than "7" gives 1. A Setting with fewer than three fields throws
				// IndexOutOfRangeException, which the catch below absorbs.
				byte dataMode = Convert.ToByte(setting[2] == "7" ? 0 : 1);
                int tries = 0;

                writeLog("OPEN READER;-;***************************************************************************************");
                // The port is opened only if the object was created, so bLastReturn is false if
                // either step failed.
                bLastReturn = ThirdInitObj(ref ObjReader);
                if (bLastReturn) {
                    bLastReturn = ThirdOpenRS232Mode(ObjReader, (byte)m_comport, speed, dataMode);
                }
                // A short 100 ms timeout keeps the synchronisation retries quick. It is raised to
                // TIMEOUT (3000 ms) for normal card operations afterwards.
                ThirdSetTimeout(ObjReader, 100);
                do {
					iLastReturn = TXRX_Synchronisieren(ObjReader, ref SoftwareNumber);
					tries++;
                } while ((iLastReturn != COM_READY && tries < m_maxerror));
                ThirdSetTimeout(ObjReader, TIMEOUT);

                // ReaderOpened depends only on object creation and port opening; the
                // synchronisation result changes iLastReturn and SoftwareNumber but not this flag.
                if (bLastReturn) {
	                m_readeropen = true;;
	            } else {
	                m_readeropen = false;
	            }
            }  catch {

            }
        }

        /// <summary>
        /// Debits Amount and returns Amount itself; the new balance is in the Amount property
        /// afterwards. ReadCard runs first to refresh the card fields, and when the reader is still
        /// closed it only clears them before the reader is opened below.
        /// </summary>
        public int decrease(int Amount) {
	        ReadCard();
            iLastReturn = int.MinValue;
            m_errorcount = 0;
            m_result = 0;

            if (m_readeropen == false) {
                InitializeReader();
            }
            // Log line format is tag, field, value separated by semicolons.
            writeLog("PAYMENT;0;" + Amount.ToString());

            int i = 0;
            do {
                // The change is passed as a negative value to debit. Only a return of
                // SCHREIBEN_OK counts as success. Only KEIN_DAT and DAT_FALSCH, which leave the
                // card unwritten, are retried up to MaxError times.
                iLastReturn = ThirdWriteBetrag(ObjReader, -Amount, m_kennung, ref m_guthaben, ref m_benutzernummer);
                i++;
            } while ((iLastReturn == KEIN_DAT || iLastReturn == DAT_FALSCH) && i < m_maxerror);

            // Any other code throws, and the Amount property then keeps the value set by ReadCard.
            if (iLastReturn == SCHREIBEN_OK) {
                m_amount = Convert.ToInt32(m_guthaben);
            } else {
                throw new Exception("Der Betrag konnte nicht abgebucht werden.");
            }

            return Amount;
        }

        /// <summary>
        /// Same sequence as decrease, but Amount is passed with its sign unchanged, so a positive
        /// value credits the card and a negative one debits it.
        /// </summary>
        public int increase(int Amount) {
	        ReadCard();
	        iLastReturn = int.MinValue;
            m_errorcount = 0;
            m_result = 0;

            if (m_readeropen == false) {
                InitializeReader();
            }
            writeLog("INCREASE;0;" + Amount.ToString());

            int i = 0;
            do {
                iLastReturn = ThirdWriteBetrag(ObjReader, Amount, m_kennung, ref m_guthaben, ref m_benutzernummer);
                i++;
            } while ((iLastReturn == KEIN_DAT || iLastReturn == DAT_FALSCH) && i < m_maxerror);

            if (iLastReturn == SCHREIBEN_OK) {
                m_amount = Convert.ToInt32(m_guthaben);
            } else {
                throw new Exception("Die Aufbuchung konnte nicht duchgeführt werden.");
            }

            return Amount;
        }

        /// <summary>
        /// Sets the card balance to Amount by writing the difference from the current balance.
        /// Returns that difference: positive when the balance went down, negative when it went up.
        /// </summary>
        public int WriteAmount(int Amount)
        {
            if (m_readeropen == false)
            {
                InitializeReader();
            }
            ReadCard();
            if (m_amountread == false)
            {
                throw new Exception("Der Betrag konnte nicht gelesen werden.");
            }
            // Relies on m_guthaben from the ReadCard call just above, which must have read the
            // balance.
            Amount = (int)m_guthaben - Amount;
            iLastReturn = int.MinValue;
            m_errorcount = 0;
            m_result = 0;

            if (m_readeropen == false)
            {
                InitializeReader();
            }
            // The log records the difference written, not the target balance.
            writeLog("WRITE AMOUNT;0;" + Amount.ToString());

            int i = 0;
            do
            {
                iLastReturn = ThirdWriteBetrag(ObjReader, -Amount, m_kennung, ref m_guthaben, ref m_benutzernummer);
                i++;
            } while ((iLastReturn == KEIN_DAT || iLastReturn == DAT_FALSCH) && i < m_maxerror);

            if (iLastReturn == SCHREIBEN_OK)
            {
                m_amount = Convert.ToInt32(m_guthaben);
            }
            else
            {
                throw new Exception("Der Betrag konnte nicht geschrieben werden.");
            }

            return Amount;
        }

        /// <summary>
        /// Resets the counters, closes and destroys the native object, then clears ReaderOpened.
        /// Exceptions are swallowed, so if the close call throws, ReaderOpened stays true.
        /// </summary>
        public void CloseReader() {
	        try {
				writeLog("CLOSE READER;-;***************************************************************************************");
                m_errorcount = 0;
                m_result = 0;
                ThirdClose(ObjReader);
                ThirdDestroyObj(ObjReader);
                m_readeropen = false;
            } catch {
            }
        }

        private string ErrorMessage(int iErrorCode) {
            return "unbekannter Fehler";
        }

        /// <summary>
        /// Does nothing when LogPath is empty, and IO exceptions are not caught here, so they reach
        /// the caller.
        /// </summary>
        private void writeLog(string sLogLine) {
            if (m_logpath.Length > 0) {
                DateTime dtNow = DateTime.Now;
                // LogPath is prefixed directly with no separator added, so it must end with one;
                // "C:\logs\" gives "C:\logs\NFC_PROTOKOLL_yyyyMMdd.txt", with one file per day.
                string sFileName = m_logpath + "NFC_PROTOKOLL_" + dtNow.ToString("yyyyMMdd") + ".txt";
                if (System.IO.Directory.Exists(m_logpath) == false) {
                    System.IO.Directory.CreateDirectory(m_logpath);
                }
                // Creates the day's file on its first write and appends to it afterwards; each
                // line is the timestamp, a semicolon and the caller's text.
                if (System.IO.File.Exists(sFileName) == false) {
                    var fileLog = System.IO.File.CreateText(sFileName);
                    fileLog.WriteLine(dtNow.ToString("dd.MM.yyyy HH:mm:ss") + ";" + sLogLine);
                    fileLog.Close();
                } else {
                    var fileLog = System.IO.File.AppendText(sFileName);
                    fileLog.WriteLine(dtNow.ToString("dd.MM.yyyy HH:mm:ss") + ";" + sLogLine);
                    fileLog.Close();
                }
            }
        }
    }
} 
