/*
 * Talks to a card reader on a serial port through native functions imported from 3rd_DLL3.dll, and
 * keeps the data of the last card in instance fields. InitializeReader opens and synchronises the
 * reader, and ReadCard fills the holder number, balance and optional serial. decrease, increase
 * and WriteAmount change the balance through ThirdWriteBetrag and then store the balance that
 * comes back from that call. Every native call uses the handle in ObjReader, so OpenReader must
 * have run before reads return data; CloseReader or Dispose releases the handle. Each step can
 * also be written to a daily text log when LogPath is set.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace cardsandkeys
{
    /// <summary>
    /// Wraps a serial card reader driven through a native library: reads holder number, balance and
    /// optionally serial, and writes balance changes. Each read is retried up to MaxError times,
    /// a write only while the card stays unwritten; a failed write throws, a failed read leaves
    /// fields at zero.
    /// </summary>
    public class EvisLegic
    {
        private string m_curText;
        private int m_amount;
        private int m_amountpayed;
        private int m_error;
        private int m_errorcount;
        private int m_result;
        private int m_invoicenr;
        private bool m_readeropen;
        /// <summary>
        /// Filled by TXRX_DatWerteUnikatAdvantLesen in ReadCard alongside the serial; no other
        /// method in the class reads them.
        /// </summary>
        private byte m_anzahl;
        private byte m_standard;
        #region Constants
        private const string THIRD_DLL_BEZEICHNUNG = "3rdParty_DLL";
        private const string THIRD_DLL_VERSION = "3_2";
		
        private const int DEMO_MODE = 0;
        private const int MAX_OBJEKTE = 64;
        /// <summary>
        /// Timeout handed to ThirdSetTimeout after synchronisation in OpenReader; the
        /// synchronisation loop itself runs with a timeout of 100.
        /// </summary>
        private const int TIMEOUT = 3000;
        private const int BUFFER_3RD_GROESSE = 110;
        private const int BUFFER_GROESSE = 222;
		
        private const int KEY_EVIS = 0;
		
        // Third-Parameter für Legic-Transponder:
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
		
        // Com-Hardware Error-Codes:
        private const int COM_WAIT = 1;
        /// <summary>
        /// COM_READY (0) is the only value that ends the retry loops for synchronising and reading
        /// early; every other return counts as a failed try.
        /// </summary>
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
		
        // Meldungen vom Legic-Transponder:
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
        private const int E_3RDP_GESPERRTER_OUTPUT = 244;
        private const int E_3RDP_PARAM_FUNC_OFF = 242;
        private const int E_3RDP_PARAM_NR_ERR = 241;
        private const int E_3RDP_PARAM_LEVEL_ERR = 240;
        private const int E_3RDP_PARAM_RANGE_ERR = 239;
        private const int E_3RDP_PARAM_ACCESS_ERR = 238;
        private const int E_3RDP_DISPLAY_BUSY = 237;
        private const int E_3RDP_CRC_ERROR = 236;
        private const int E_3RDP_BEF_GESPERRT = 235;
        private const int E_3RDP_DATA_OUT_OF_SEG = 234;
		
        #endregion
        #region API-DLL-declares
        #region Kommunikationsfunktionen
        /// <summary>
        /// Every import uses the C calling convention and takes the handle created by ThirdInitObj
        /// as Obj.
        /// </summary>
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint ThirdGetRS232Com();
		
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ThirdOpenRS232Mode(int Obj, byte Adress, uint Speed, byte DataMode);
		
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ThirdInitObj(ref int Obj);
		
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TXRX_Synchronisieren(int Obj, ref uint SWNummer);
		
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ThirdClose(int Obj);
		
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ThirdSetTimeout(int Obj, uint Time);
		
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool ThirdDestroyObj(int Obj);
		
        #endregion
        #region Uebergabeparameter-Schnittstelle
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TX_LegicDirekt(int Obj, byte Mode, uint Start, byte Anzahl, byte LaengeStamp, ref byte[] Stamp);
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GET_LegicDirekt(int Obj, ref byte Mode, ref byte Anzahl, ref byte Daten);
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TXRX_LegicDirekt(int Obj, byte Mode, uint Start, byte Anzahl, byte LaengeStamp, ref byte Stamp, ref byte Daten);
        [DllImport("3rd_DLL3.dll", EntryPoint = "TXRX_LegicDirekt", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TX_BetragSchreiben(int Obj, uint Kennung, uint neuesGuthaben);
        [DllImport("3rd_DLL3.dll", EntryPoint = "TXRX_LegicDirekt", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TXRX_BetragSchreiben(int Obj, uint Kennung, uint neuesGuthaben);
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TX_BetragLesen(int Obj);
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GET_BetragLesen(int Obj, ref uint aktGuthaben, ref uint maxGuthaben);
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TXRX_BetragLesen(int Obj, ref uint aktGuthaben, ref uint maxGuthaben);
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TX_KategorieLesen(int Obj);
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GET_KategorieLesen(int Obj, ref byte AbtNr, ref byte BenuKat, ref byte PreisKat, ref uint BenuNr);
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TXRX_KategorieLesen(int Obj, ref byte AbtNr, ref byte BenuKat, ref byte PreisKat, ref uint BenuNr);
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TX_SerienummerLesen(int Obj);
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GET_SerienummerLesen(int Obj, ref uint SerieNr);
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TXRX_SerienummerLesen(int Obj, ref uint SerieNr);
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TX_StatusLesen(int Obj);
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GET_StatusLesen(int Obj, ref byte Status, ref byte Info);
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TXRX_StatusLesen(int Obj, ref byte Status, ref byte Info);
        #endregion
        #region kundenspezifische API(-Wrapper)-Funktion(en)
        /// <summary>
        /// Used by every balance write with a signed change. Callers pass m_guthaben and
        /// m_benutzernummer by ref and, after SCHREIBEN_OK, take m_guthaben as the card's new
        /// balance.
        /// </summary>
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ThirdWriteBetrag(int Obj, int Betragsaenderung, uint Kennung, ref uint neuesGuthaben, ref uint BenuNr);
        #endregion
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TX_DisplayKontroll(int Obj, ref byte[] Text);
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TXRX_DisplayKontroll(int Obj, ref byte[] Text);
		
        /// <summary>
        /// ReadCard passes m_benutzernummer as Wert, so a serial read through this call lands in
        /// the same field as the holder number.
        /// </summary>
        [DllImport("3rd_DLL3.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TXRX_DatWerteUnikatAdvantLesen(int Obj, ref byte Standard, ref byte Anzahl, ref uint Wert);
		
        #endregion
        /// <summary>
        /// Handle filled by ThirdInitObj in OpenReader and passed to every native call; it stays 0
        /// until OpenReader has run.
        /// </summary>
        int ObjReader;
        UInt32 SoftwareNumber;
        byte ucData;
        bool bLastReturn;
        int iLastReturn;
        /// <summary>
        /// Cast to byte when the port is opened, so only values from 0 to 255 reach the native call
        /// unchanged.
        /// </summary>
        private short m_comport = 1;
        /// <summary>
        /// Comma-separated as speed, parity, data bits and stop bits. OpenReader uses only the
        /// first and third parts: "9600,N,7,1" gives speed 9600 and data mode 0, and any data-bits
        /// text other than "7" gives mode 1.
        /// </summary>
        private string m_setting = "9600,N,7,1";
        /// <summary>
        /// Empty turns logging off. Otherwise the file name is appended directly to this text, so
        /// the path needs its trailing separator.
        /// </summary>
        private string m_logpath = "";
        private string m_idnr = "";
        private string m_returnmessage = "";
        private int m_waitms = 100;
        private int m_timeout = 500;
        private int m_maxamount = 100000;
        /// <summary>
        /// Number of tries in each retry loop. The loops are do-while, so a value of 0 or less
        /// still makes one try.
        /// </summary>
        private int m_maxerror = 3;
        private DateTime m_lastaction = DateTime.Now;
        private uint m_benutzernummer;
        private byte m_abteilung;
        private byte m_benutzerkategorie;
        private byte m_preiskategorie;
        private uint m_guthaben;
        private uint m_maxguthaben;
        private int iComMode = COM_WAIT;
        private uint m_serial;
        private bool m_readSerial;
        private bool m_reverseserial;
        /// <summary>
        /// Set by ReadCard only when the balance query returned COM_READY; WriteAmount throws
        /// without it.
        /// </summary>
        private bool m_balanceread;
        /// <summary>
        /// Identifier passed unchanged to every ThirdWriteBetrag call.
        /// </summary>
        private uint m_kennung = 0x0ffff;

        public EvisLegic()
        {
        }
        public int WaitMS
        {
            get { return m_waitms; }
            set { m_waitms = value; }
        }

        public short ComPort
        {
            get { return m_comport; }
            set { m_comport = value; }
        }

        public string IDNR
        {
            get { return m_idnr; }
            set { m_idnr = value; }
        }

        public string Setting
        {
            get { return m_setting; }
            set { m_setting = value; }    
        }
        public int MaxAmount
        {
            get { return m_maxamount; }
            set { m_maxamount = value; }
        }
        public int TimeOut
        {
            get { return m_timeout; }
            set { m_timeout = value; }    
        }

        /// <summary>
        /// Logs a separator line, then opens the reader. This log write sits outside OpenReader's
        /// try block, so a file-system error here reaches the caller.
        /// </summary>
        public void InitializeReader()
        {
            writeLog("INIT READER;-;***************************************************************************************");            
            OpenReader();
        }


        /// <summary>
        /// A plain method: the class declares no IDisposable, so this runs only when it is called
        /// directly.
        /// </summary>
        public void Dispose()
        {
            CloseReader();
        }


        public int MaxError
        {
            get { return m_maxerror; }
            set { m_maxerror = value; }
        }

        public int Error
        {
            get { return m_error; }
        }

        /// <summary>
        /// Can be set from outside. That changes whether ReadCard queries the reader and whether
        /// the write methods open it first, without touching the native handle.
        /// </summary>
        public bool ReaderOpened
        {
            get { return m_readeropen; }
            set { m_readeropen = value; }
        }

        public string LogPath
        {
            get { return m_logpath; }
            set { m_logpath = value; }        
        }
        /// <summary>
        /// Balance from the last successful read or write; 0 after a read whose balance query
        /// failed.
        /// </summary>
        public int Amount
        {
            get { return m_amount; }
        }

        public int AmountPayed
        {
            get { return m_amountpayed; }
        }

        /// <summary>
        /// Same field as IDNR: the holder number, or the serial after a successful serial read.
        /// </summary>
        public string CardNumber
        {
            get { return m_idnr; }
        }

        public bool ReadSerial
        {
            get { return m_readSerial; }
            set { m_readSerial = value; }
        }

        public bool ReverseSerial
        {
            get { return m_reverseserial; }
            set { m_reverseserial = value; }
        }

        #region read Card
        /// <summary>
        /// Clears every card field first, so with a closed reader it returns an empty string and
        /// leaves all values at zero. Otherwise it reads category data, then the balance, then the
        /// serial if ReadSerial is set. Each read has its own loop of up to MaxError tries, and
        /// COM_READY ends a loop early.
        /// </summary>
        public string ReadCard()
        {
            int m = 0;
            m_idnr = "";
            m_abteilung = 0;
            m_benutzerkategorie = 0;
            m_preiskategorie = 0;
            m_benutzernummer = 0;
            m_guthaben = 0;
            m_maxguthaben = 0;
            m_amount = 0;
            m_balanceread = false;
            iLastReturn = int.MinValue;
            if (m_readeropen)
            {
                do
                {
                    iLastReturn = TXRX_KategorieLesen(ObjReader, ref m_abteilung, ref m_benutzerkategorie, ref m_preiskategorie, ref m_benutzernummer);
                    m++;
                } while ((iLastReturn != COM_READY) && (m < m_maxerror));

                // Set even when every category try failed. The text then shows whatever is in
                // m_benutzernummer, which is "0" if the native call never wrote to it.
                m_idnr = m_benutzernummer.ToString();

                iLastReturn = int.MinValue;
                m = 0;
                do
                {
                    iLastReturn = TXRX_BetragLesen(ObjReader, ref m_guthaben, ref m_maxguthaben);
                    m++;
                } while ((iLastReturn != COM_READY) && (m < m_maxerror));
                // Convert.ToInt32 throws OverflowException for a balance above int.MaxValue.
                if (iLastReturn == COM_READY)
                {
                    m_amount = Convert.ToInt32(m_guthaben);
                    m_balanceread = true;
                }
                if (m_readSerial)
                {
                    m = 0;
                    do
                    {

                        // Writes into m_benutzernummer, so on success the serial replaces the
                        // holder number in m_idnr.
                        iLastReturn = TXRX_DatWerteUnikatAdvantLesen(ObjReader, ref m_standard, ref m_anzahl, ref m_benutzernummer);
                        m++;
                    } while ((iLastReturn != COM_READY) && (m < m_maxerror));

                    if (iLastReturn == COM_READY)
                    {
                        // Reverses the byte order by weighting bytes[i] with 256 to the power (3 -
                        // i). On a little-endian machine, 0x12345678 gives bytes 78 56 34 12 and
                        // becomes 0x78563412.
                        if (m_reverseserial)
                        {
                            byte[] bytes = null;
                            bytes = BitConverter.GetBytes(m_benutzernummer);
                            m_benutzernummer = 0;
                            for (int i = 0; i < bytes.Length; i++)
                            {
                                m_benutzernummer += Convert.ToUInt32(bytes[i] * (Math.Pow(256, (bytes.Length - 1) - i)));
                            }
                        }
                        m_idnr = m_benutzernummer.ToString();
                    }
                }
            }
            return m_idnr;
        }

        #endregion

        #region open Reader

        /// <summary>
        /// Creates the handle, opens the port, synchronises with up to MaxError tries and then sets
        /// the working timeout. Any exception is swallowed and leaves ReaderOpened as it was.
        /// Examples are a Setting with fewer than three parts or a speed that is not a number.
        /// </summary>
        private void OpenReader()
        {
            try
            {
                string[] setting = m_setting.Split(',');
                uint Speed = Convert.ToUInt32(setting[0]);
                byte datamode = (byte)((setting[2] == "7") ? 0 : 1);
                int m = 0;
                writeLog("OPEN READER;-;***************************************************************************************");                
                bLastReturn = ThirdInitObj(ref ObjReader);
                if (bLastReturn)
                    bLastReturn = ThirdOpenRS232Mode(ObjReader, (byte)m_comport, Speed, datamode);
                ThirdSetTimeout(ObjReader, 100);
                //Synchronisieren
                do
                {
                    iLastReturn = TXRX_Synchronisieren(ObjReader, ref SoftwareNumber);
                    m++;
                } while ((iLastReturn != COM_READY) && (m < m_maxerror));
                ThirdSetTimeout(ObjReader, TIMEOUT); // auf 3 Sekunden setzen
                // ReaderOpened follows only the init and open results. If synchronisation never
                // returned COM_READY, the reader is still marked open.
                if (bLastReturn)
                    m_readeropen = true;
                else
                    m_readeropen = false;
            }
            catch
            {
            }
        }
        #endregion
        /// <summary>
        /// ReadCard runs before the open check, so with a closed reader it only clears the fields.
        /// The write is retried only while the result is KEIN_DAT or DAT_FALSCH, up to MaxError
        /// tries. On success the returned balance is stored; any other result throws. Returns the
        /// requested amount, not the new balance.
        /// </summary>
        public int decrease(int Amount)
        {
            ReadCard();
            int m = 0;
            iLastReturn = int.MinValue;
            if (!m_readeropen)
                InitializeReader();

            writeLog("PAYMENT;0;" + Amount.ToString());
            m_errorcount = 0;
            m_result = 0;
            do
            {
                // The amount is negated, so decrease(250) passes -250 as the change.
                iLastReturn = ThirdWriteBetrag(ObjReader, -Amount, m_kennung, ref m_guthaben, ref m_benutzernummer);
                m++;
            } while ((iLastReturn == KEIN_DAT || iLastReturn == DAT_FALSCH) && m < m_maxerror);
            if (iLastReturn == SCHREIBEN_OK)
                m_amount = Convert.ToInt32(m_guthaben);
            else
                throw new Exception("Der Betrag konnte nicht abgebucht werden.");

            return Amount;
        }
        /// <summary>
        /// Same flow as decrease, but the amount is passed with its sign unchanged: increase(250)
        /// passes +250. A failure throws with its own message.
        /// </summary>
        public int increase(int Amount)
        {
            ReadCard();
            int m = 0;
            iLastReturn = int.MinValue;
            if (!m_readeropen)
                InitializeReader();

            writeLog("INCREASE;0;" + Amount.ToString());
            m_errorcount = 0;
            m_result = 0;
            do
            {
                iLastReturn = ThirdWriteBetrag(ObjReader, Amount, m_kennung, ref m_guthaben, ref m_benutzernummer);
                m++;
            } while ((iLastReturn == KEIN_DAT || iLastReturn == DAT_FALSCH) && m < m_maxerror);
            if (iLastReturn == SCHREIBEN_OK)
                m_amount = Convert.ToInt32(m_guthaben);
            else
                throw new Exception("Die Aufbuchung konnte nicht duchgeführt werden.");
            return Amount;
        }
        /// <summary>
        /// Sets the card balance to the given value. It opens the reader if needed, reads the card,
        /// throws if no balance was read, and turns the target into a deduction that it then
        /// writes.
        /// </summary>
        public int WriteAmount(int Amount)
        {
            int m = 0;
            iLastReturn = int.MinValue;
            if (!m_readeropen)
                InitializeReader();
            ReadCard();
            if (!m_balanceread)
                throw new Exception("Der Betrag konnte nicht geschrieben werden.");
            // Uses the balance just read; a failed read throws above.
            Amount = (int)m_guthaben - Amount;

            // With a balance of 500 and a target of 300, Amount becomes 200, the write passes -200
            // and the card ends at 300. A target of 700 gives -200, so the write adds 200. The log
            // line and the return value both show this difference, not the target.
            writeLog("WRITE AMOUNT;0;" + Amount.ToString());
            m_errorcount = 0;
            m_result = 0;
            do
            {
                iLastReturn = ThirdWriteBetrag(ObjReader, -Amount, m_kennung, ref m_guthaben, ref m_benutzernummer);
                m++;
            } while ((iLastReturn == KEIN_DAT || iLastReturn == DAT_FALSCH) && m < m_maxerror);
            if (iLastReturn == SCHREIBEN_OK)
                m_amount = Convert.ToInt32(m_guthaben);
            else
                throw new Exception("Der Betrag konnte nicht geschrieben werden.");

            return Amount;
        }
        /// <summary>
        /// Closes the port, then destroys the handle. Exceptions are swallowed, so one thrown
        /// before the last step leaves ReaderOpened true.
        /// </summary>
        public void CloseReader()
        {
            try
            {
                writeLog("CLOSE READER;-;***************************************************************************************");
                m_errorcount = 0;
                m_result = 0;
                ThirdClose(ObjReader);
                ThirdDestroyObj(ObjReader);
                m_readeropen = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the same text for any code.
        /// </summary>
        private string ErrorMessage(int iErrorCode)
        {
            return "unbekannter Fehler";
        }
        /// <summary>
        /// Writes one line to a file per day named NFC_PROTOKOLL_ plus the date as yyyyMMdd; for
        /// example, path "logs/" gives logs/NFC_PROTOKOLL_yyyyMMdd.txt. Each line starts with the
        /// time as dd.MM.yyyy HH:mm:ss and a semicolon. A missing directory is created first. IO
        /// errors are not caught in this method.
        /// </summary>
        private void writeLog(string sLogLine)
        {
            if (m_logpath.Length > 0)
            {
                DateTime myDate = DateTime.Now;
                string fileFullName = m_logpath + "NFC_PROTOKOLL_" + myDate.ToString("yyyyMMdd") + ".txt";
                if (!Directory.Exists(m_logpath))
                    Directory.CreateDirectory(m_logpath);
                // The first line of a day creates the file and later lines append to it; both
                // branches write the same line format.
                if (!File.Exists(fileFullName))
                {
                    StreamWriter file = File.CreateText(fileFullName);
                    file.WriteLine(myDate.ToString("dd.MM.yyyy HH:mm:ss") + ";" + sLogLine);
                    file.Close();
                }
                else
                {
                    StreamWriter file = File.AppendText(fileFullName);
                    file.WriteLine(myDate.ToString("dd.MM.yyyy HH:mm:ss") + ";" + sLogLine);
                    file.Close();
                }
            }
        }
    }
}
