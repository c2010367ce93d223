/*
 * Drives a reader on a COM port through the native FunCom32 library. Setting(string) builds the
 * port description and HeaderData parses seven header values. ReadCard passes both to the native
 * calls that open the port, locate and read a segment block, and then parses the card's ID number
 * from the returned text. Both parsers walk their input by cutting off everything up to the next
 * "§§", so every field, the last included, needs a trailing separator. Each ReadCard and Beep
 * starts a fresh StringBuilder with m_setting and hands it to the native calls as their Data
 * buffer; CardId, IDNR and fdata expose the results.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace cardsandkeys
{
    /// <summary>
    /// Wraps a segment-based card reader: opens the port per call, reads a block and parses the ID
    /// from "§§"-separated fields.
    /// </summary>
    public class funcomdll32
    {
        /// <summary>
        /// This is the length of the header array and also the number of fields CreateIDNR splits
        /// off.
        /// </summary>
        private const int MAX_HEADER_LEN = 7;
        private const int MAX_ARRDATA_LEN = 100;
        /// <summary>
        /// Capacity of the buffer that is handed to the native calls.
        /// </summary>
        private const int MAX_STRDATA_LEN = 1500;
        private const string STR_SEPARATOR = "§§";
        /// <summary>
        /// Every native return code is compared against this value.
        /// </summary>
        private const int ANSWER_OK = 0;
        /// <summary>
        /// HeaderData fills this array, and ReadCard and Beep pass it as the header to the native
        /// calls.
        /// </summary>
        private int[] m_headerdata = new int[MAX_HEADER_LEN];
        private int[] m_returneddata = new int[MAX_HEADER_LEN];
        /// <summary>
        /// Empty until Setting(string) runs; afterwards it holds text such as "1§§9600§§8N1".
        /// </summary>
        private string m_setting = "";
        /// <summary>
        /// Setting(string) reads this value at the moment it runs, so it must be set before that
        /// call.
        /// </summary>
        private short m_comport = 1;
        /// <summary>
        /// Recreated by every ReadCard and Beep and passed to the native calls. fdata reports
        /// whatever it holds afterwards.
        /// </summary>
        System.Text.StringBuilder fDataStr;
        /// <summary>
        /// Taken from OpenSegment and kept when a later read fails.
        /// </summary>
        private int m_cardid;
        /// <summary>
        /// Set to 0 by any failed step of ReadCard.
        /// </summary>
        private int m_idnr;

        private struct ty_data_array
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_HEADER_LEN)]
            public int[] Data;
        }
  
        /// <summary>
        /// Marshalled inline as a fixed block of MAX_HEADER_LEN ints.
        /// </summary>
        public struct ty_header_array
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_HEADER_LEN)]
            public int[] Data;
        }

        /***************Kassenfunktionen****************/
        [DllImport("Funcom32.dll", EntryPoint = "_FC_OpenPort")]
        public static extern int OpenPort(System.Text.StringBuilder Data, ref int portindex);

        [DllImport("FunCom32.dll", EntryPoint = "_FC_ClosePort")]
        public static extern int ClosePort(ref int PortIndex);

        [DllImport("FunCom32.dll", EntryPoint = "_FC_ControlDevice")]
        public static extern int ControlDevice(int PortIndex, int Address, int ActionCode, int RemainOnTimeMS, ref int InputState, ref int TriggerState);

        [DllImport("FunCom32.dll", EntryPoint = "_FC_GetSegmentBlockInfo")]
        public static extern int GetSegmentBlockInfo(ref ty_header_array Header, int HeaderItemsSub1, int BlockNum, System.Text.StringBuilder Data);
        [DllImport("FunCom32.dll", EntryPoint = "_FC_OpenSegment")]
        public static extern int OpenSegment(int PortIndex, int Address, ref ty_header_array Header, int HeaderItemsSub1, int SearchStartSeg, int MaxSegs, ref int LoggedSeg, ref int CardID);
        [DllImport("FunCom32.dll", EntryPoint = "_FC_ReadSegment")]
        public static extern int ReadSegment(int PortIndex, int Address, int CardID, int AutoRepair, System.Text.StringBuilder Data);
        [DllImport("FunCom32.dll", EntryPoint = "_FC_ReadSegmentBlock")]
        public static extern int ReadSegmentBlock(int PortIndex, int Address, int CardID, int BlockNum, int AutoRepair, System.Text.StringBuilder Data);
        [DllImport("FunCom32.dll", EntryPoint = "_FC_CloseSegment")]
        public static extern int CloseSegment(int PortIndex, int Address, int CardID);
        /***************Kassenfunktionen****************/


        public string DeleteZeroAndUnfix(string txt)
        {
            // Builds the result one character at a time.
            string strTemp = "";

            // Stops at the first NUL character, so "12\0rest" yields "12".
            for (short i = 0; (i < txt.Length && (!(txt.Substring(i, 1).Equals("\0")))); i++)
            {
                // Any character that the current culture's comparison orders before a space is
                // replaced by a space. All other characters are copied unchanged.
                if ((string.Compare(txt.Substring(i, 1), " ")) < 0)
                {
                    strTemp = strTemp + " ";
                }
                else
                {
                    strTemp = strTemp + txt.Substring(i, 1);
                }

            }

            return strTemp;
        }

        /// <summary>
        /// Prefixes the buffer content with its length, e.g. "5hello".
        /// </summary>
        public string fdata
        {
            get
            {
                // fDataStr only exists after ReadCard or Beep has run, so read this property after
                // one of them.
                return (fDataStr.Length.ToString() + fDataStr.ToString());
            }
        }

        public int CardId
        {
            get
            {
                // The ID from the last successful OpenSegment.
                return m_cardid;
            }
        }

        /// <summary>
        /// Fills the seven header values from "§§"-separated text; each field must be followed by a
        /// separator and fit a 16-bit integer, or an exception is thrown.
        /// </summary>
        public int[] HeaderData(string strheaderdata)
        {
            string str = strheaderdata;

            //HeaderDatenInArrayLöschen
            for (int i = 0; i < MAX_HEADER_LEN; i++)
            {
                // If parsing throws at some field, that entry and all later ones keep -1, while
                // earlier entries keep their parsed values.
                m_headerdata[i] = -1;
            }

            int index;

            //HeaderDatenAufArrayVerteilen
            for (int i = 0; i < MAX_HEADER_LEN; i++)
            {
                // Example: "1§§2§§3§§4§§5§§6§§7§§" gives 1 to 7, and any text after the seventh
                // separator is ignored. Values outside the 16-bit range throw OverflowException,
                // and non-numbers throw FormatException.
                m_headerdata[i] = System.Convert.ToInt16(str.Substring(0, str.IndexOf(STR_SEPARATOR, 0, str.Length)));
                index = str.IndexOf(STR_SEPARATOR, 0, str.Length);
                index = index + STR_SEPARATOR.Length;
                str = str.Substring(index, str.Length - index);
            }
            // Returns the field itself, so the caller and ReadCard work on the same array.
            return m_headerdata;
        }

        /// <summary>
        /// Port is opened and closed per read; any failed step sets the ID to 0 and the port is
        /// still closed.
        /// </summary>
        public void ReadCard()
        {
            // Every read starts with a fresh buffer, so no text from an earlier read is carried
            // over.
            fDataStr = new System.Text.StringBuilder(MAX_STRDATA_LEN);
            // OpenPort receives the setting text through the same buffer that the later calls use
            // for their data.
            fDataStr.Append(m_setting + " ");

            int porthandle = 0;
            int card = 0;
            int segment = 1;
            int cardid = 0;
            ty_header_array header;
            // Uses the array parsed by HeaderData; it holds zeros until that has been called.
            header.Data = m_headerdata;

            // On success, OpenPort fills porthandle, which every following call uses.
            if (OpenPort(fDataStr, ref porthandle) == ANSWER_OK)
            {
                // 6 is passed as HeaderItemsSub1, one less than the seven header entries; the
                // block number is 0.
                if (GetSegmentBlockInfo(ref header, 6, 0, fDataStr) == ANSWER_OK)
                {
                    // segment is passed as the Address argument. The search starts at segment 1
                    // and covers at most 10 segments, and the call fills card and cardid.
                    if (OpenSegment(porthandle, segment, ref header, 6, 1, 10, ref card, ref cardid) == ANSWER_OK)
                    {
                        m_cardid = cardid;
                        // Reads block 0 with AutoRepair 0 into fDataStr, which CreateIDNR then
                        // parses.
                        if (ReadSegmentBlock(porthandle, segment, cardid, 0, 0, fDataStr) == ANSWER_OK)
                        {
                            try
                            {
                                // The three catches below cover a missing separator, a non-numeric
                                // seventh field and a number too large for int.
                                CreateIDNR(fDataStr.ToString());
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                m_idnr = 0;
                            }
                            catch (FormatException)
                            {
                                m_idnr = 0;
                            }
                            catch (OverflowException)
                            {
                                m_idnr = 0;
                            }
                        }
                        else
                        {
                            m_idnr = 0;
                        }
                        // CloseSegment runs only after OpenSegment succeeded, whether or not the
                        // block read worked.
                        CloseSegment(porthandle, segment, cardid);
                    }
                    else
                    {
                        m_idnr = 0;
                    }
                }
                else
                {
                    m_idnr = 0;
                }
            }
            else
            {
                m_idnr = 0;
            }
            // ClosePort runs on every path, including when OpenPort failed, and its return code is
            // not checked.
            ClosePort(ref porthandle);
        }

        public string Setting()
        {
            return m_setting;
        }

        public short ComPort
        {
            get { return m_comport; }
            set { m_comport = value; }
        }

        /// <summary>
        /// Expects four comma-separated fields; the appended comma lets the loop split the last
        /// one. Result is "port§§speed§§" plus fields 3, 2 and 4 joined, e.g. "9600,N,8,1" on port
        /// 1 gives "1§§9600§§8N1".
        /// </summary>
        public string Setting(string strSetting)
        {
            // Without this extra comma, the fourth field would have no following comma and could
            // not be split off.
            strSetting = strSetting + ',';
            int index;
            string[] strSplit = new string[4];
            //Vergabe der Parameter
            for (int i = 0; i < 4; i++)
            {
                // With fewer than four fields, IndexOf returns -1 and Substring throws
                // ArgumentOutOfRangeException. Fields after the fourth are ignored.
                strSplit[i] = strSetting.Substring(0, strSetting.IndexOf(",", 0, strSetting.Length));
                index = strSetting.IndexOf(",", 0, strSetting.Length) + 1;
                strSetting = strSetting.Substring(index, strSetting.Length - index);
            }

            //Zusammenbau der Parameter reihenfolge COM ; Speed; DataBits+Parity+StopBits
            m_setting = m_comport.ToString() + STR_SEPARATOR + strSplit[0] + STR_SEPARATOR + strSplit[2] + strSplit[1] + strSplit[3];


            // The port description is built from the ComPort value at the time of this call.
            return m_setting;
        }

        public void Beep()
        {
            fDataStr = new System.Text.StringBuilder(MAX_STRDATA_LEN);
            fDataStr.Append(m_setting + " ");

            int iporthandle = 0;
            int iInputState = 0;
            int itriggerstate = 0;
            ty_header_array header;
            header.Data = m_headerdata;
            // The header is not passed to any call below.
            OpenPort(fDataStr, ref iporthandle);
            // Opens, signals the device for 500 ms and closes; return codes are not checked.
            ControlDevice(iporthandle, 1, 41, 500, ref iInputState, ref itriggerstate);
            ClosePort(ref iporthandle);

        }

        /// <summary>
        /// The ID is the seventh "§§"-separated field, which must itself be followed by a
        /// separator.
        /// </summary>
        private void CreateIDNR(string strID)
        {
            int index;
            string[] strSplit2 = new string[MAX_HEADER_LEN];

            // Cuts off one "§§"-terminated field per pass, seven times in all.
            for (int i = 0; i <= MAX_HEADER_LEN - 1; i++)
            {
                strSplit2[i] = strID.Substring(0, strID.IndexOf(STR_SEPARATOR, 0, strID.Length));
                index = strID.IndexOf(STR_SEPARATOR, 0, strID.Length) + STR_SEPARATOR.Length;
                strID = strID.Substring(index, strID.Length - index);
            }

            // Example: "A§§B§§C§§D§§E§§F§§4711§§" gives 4711. A FormatException or
            // OverflowException reaches ReadCard, which sets the ID to 0.
            m_idnr = System.Convert.ToInt32(strSplit2[6]);

        }

        public int IDNR
        {
            get
            {
                // Returns 0 after any failed read.
                return m_idnr;
            }
        }

    }
}
