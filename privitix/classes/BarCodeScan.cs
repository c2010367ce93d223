using System;

namespace privitix.classes
{
    /// <summary>
    /// Scans for digitised input from barcode/QR code scanners which emulate a keyboard;
    /// expects to scan between 4 and 13 digits within 2 seconds.
    /// This class is specifically designed as a callback reciever for the event handler
    /// KeyboardEventHandler from the KeyboardUtility class in order to digitise the output from
    /// the barcode scanner, which emulates a keyboard
    /// </summary>
    public class BarCodeScan
    {
        /// <summary>
        /// The max time allowed to scan a code before it is considered invalid
        /// </summary>
        private const int MAX_SCAN_DURATION = 2000;
        private const int MAX_BAR_CODE_LENGTH = 13;
        private const int MIN_BAR_CODE_LENGTH = 4;
        /// <summary>
        /// Barcode scanners always send a CR at the end of the data
        /// </summary>
        private const char BAR_CODE_END = '\r';

        /// <summary>
        /// MinValue means no scan window is open, so IsBarCodeEntry is false.
        /// </summary>
        private DateTime m_scanstarted = DateTime.MinValue;
        private DateTime m_scanvaliduntil = DateTime.MinValue;
        private string m_barcode = "";
        private bool m_barcode_isvalid;

        public BarCodeScan() { }

        /// <summary>
        /// Constructor to use if you are just loading a barcode from a database record
        /// or something and you don't care about scan times and that kind of thing.  This
        /// will default the end validity of the code to 2 seconds.
        /// </summary>
        /// <param name="EAN">The 13 digit EAN code</param>
        public BarCodeScan(string EAN)
        {
            m_scanstarted = DateTime.Now;
            m_scanvaliduntil = m_scanstarted.AddMilliseconds(MAX_SCAN_DURATION);
            m_barcode = EAN;
            // A loaded code is not marked valid; only a carriage return through AddCharToBarCode
            // sets that.
            m_barcode_isvalid = false;
        }

        /// <summary>
        /// Opens a 2000 ms window, e.g. started at 10:00:00.000 it is open until 10:00:02.000. The
        /// valid flag is not reset here.
        /// </summary>
        public void SetScanStarted()
        {
            m_scanstarted = DateTime.Now;
            m_scanvaliduntil = m_scanstarted.AddMilliseconds(MAX_SCAN_DURATION);
            m_barcode = "";
        }

        /// <summary>
        /// Closes the window but keeps m_barcode, so the digits can still be read.
        /// </summary>
        public void SetScanFinished()
        {
            m_scanstarted = DateTime.MinValue;
            m_scanvaliduntil = DateTime.MinValue;
            m_barcode_isvalid = false;
        }

        public DateTime ScanStarted
        {
            get { return m_scanstarted; }
            set { m_scanstarted = value; }
        }

        public string BarCode
        {
            get { return m_barcode; }
            set { m_barcode = value; }
        }

        /// <summary>
        /// Takes a character and either stores it in a temporary store of the digitised input
        /// or checks to see if it is a carriage return notifying us that the code has been
        /// passed in full, in which case we mark the code as valid if it has at least
        /// 4 digits.
        /// </summary>
        /// <param name="BarCodeNumber">The next character passed from the scanner</param>
        public void AddCharToBarCode(char BarCodeNumber)
        {
            // just append the char to the EAN temporary store/if we have a carriage return we have
            // received the full ean code
            if (Char.IsNumber(BarCodeNumber))
                m_barcode = m_barcode + BarCodeNumber.ToString();
            else if (BarCodeNumber == BAR_CODE_END && m_barcode.Length >= MIN_BAR_CODE_LENGTH)
            {
                // Characters other than digits and CR are dropped. A CR after fewer than 4 digits
                // leaves the code invalid.
                m_barcode_isvalid = true;
            }
        }

        /// <summary>
        /// True while the scan is still within its time window and the code is not longer
        /// than 13 characters.
        /// </summary>
        public bool IsBarCodeEntry
        {
            // Digits after the 13th are still appended, so the 14th makes this false.
            get { return DateTime.Now <= m_scanvaliduntil && m_barcode.Length <= MAX_BAR_CODE_LENGTH; }
        }
        public bool BarCodeIsValid
        {
            get { return m_barcode_isvalid; }
        }

        public bool UseItemByPlu
        {
            get
            {
                if (!GlobalVars.Setting.EanToPlu)
                    return false;
                // Substring needs at least 2 characters. A failed parse leaves 0, which is outside
                // 21–28.
                int prefix = 0;
                Int32.TryParse(m_barcode.Substring(0, 2), out prefix);
                return (prefix >= 21 && prefix <= 28);
            }
        }

        public int GetPluFromBarcode()
        {
            if (m_barcode.Length >= 7)
            {
                // Characters 3 to 7 hold the item number, e.g. "2100123..." gives 123. Codes
                // shorter than 7 give -1.
                string s = m_barcode.Substring(2, 5);
                return Convert.ToInt32(s);
            }

            return -1;
        }

        public decimal GetWeightFromBarcode()
        {
            if (m_barcode.Length >= 12)
            {
                int prefix = 0;
                Int32.TryParse(m_barcode.Substring(0, 2), out prefix);
                if (prefix == 21 || prefix == 27)
                {
                    // Characters 8 to 12 are the weight in thousandths, e.g. "00750" gives 0.750.
                    string s = m_barcode.Substring(7, 5);
                    return (Convert.ToDecimal(s) / (decimal)1000.0);
                }
                return 0.0M;
            }
            return 0.0M;
        }

        public decimal GetTotalFromBarcode()
        {
            if (m_barcode.Length >= 12)
            {
                int prefix = 0;
                Int32.TryParse(m_barcode.Substring(0, 2), out prefix);
                if (prefix == 22 || prefix == 23 || prefix == 24)
                {
                    string s = m_barcode.Substring(7, 5);
                    // Characters 8 to 12 are the price in hundredths, e.g. "01299" gives 12.99.
                    return (Convert.ToDecimal(s) / (decimal)100);
                }
                return 0.0M;
            }
            return 0.0M;
        }

        public decimal GetPiecesFromBarcode()
        {
            if (m_barcode.Length >= 12)
            {
                int prefix = 0;
                Int32.TryParse(m_barcode.Substring(0, 2), out prefix);
                if (prefix == 28)
                {
                    string s = m_barcode.Substring(7, 5);
                    // Characters 8 to 12 are a whole count, e.g. "00003" gives 3.
                    return (Convert.ToDecimal(s));
                }
                return 0.0M;
            }
            return 0.0M;
        }
    }
}
