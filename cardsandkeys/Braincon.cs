/*
 * Reads a card number from a reader on a serial port through native functions in LegicDLL.dll,
 * which are bound by export ordinal rather than by name. ReadCard opens the port set in ComPort,
 * asks for the number, closes the port again and returns the result as text.
 */
using System.Runtime.InteropServices;


namespace cardsandkeys
{
    public class Braincon
    {
        [DllImport("LegicDLL.dll", EntryPoint = "#3")]
        private unsafe static extern int OpenCom(int port);

        [DllImport("LegicDLL.dll", EntryPoint = "#1")]
        private unsafe static extern int CloseCom();

        [DllImport("LegicDLL.dll", EntryPoint = "#2")]
        private unsafe static extern int intGetCardNr(ulong *ulnr);

        [DllImport("LegicDLL.dll", EntryPoint = "#5")]
        private unsafe static extern int SetLogFile(string sname);

        [DllImport("LegicDLL.dll", EntryPoint = "#4")]
        private unsafe static extern int ReOpen();

        private int m_comport = 1;


        public Braincon()
        {
        }

        public int ComPort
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

        public string ReadCard
        {
            get
            {
                unsafe
                {
                    ulong lNr = 0;
                    int rc;

                    OpenCom(m_comport);
                    // The native call writes the number through the pointer into the stack local;
                    // a return code of 0 means a number was read.
                    rc = intGetCardNr(&lNr);
                    if (rc == 0)
                    {
                        CloseCom();
                        return lNr.ToString();
                    }
                    // On any non-zero return the port is still closed and the string "0" is
                    // returned.
                    CloseCom();
                    return "0";

                }
            }
        }


    }
}
