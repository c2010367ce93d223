using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace epsondisplay
{
	/// <summary>
	/// Communication component for checkout displays from Epson or families
	/// </summary>

	public class ucepsondisplay : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label lblLine1;
        private int m_count = 0;

        /// <summary>
        /// benötigter Designer
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// PUBLIC: Property, Port Nummer
        /// </summary>
        private short m_comport = 1;

        /// <summary>
        /// PUBLIC: Property, com port settings e.g. "9600,n,8,1"
        /// </summary>
        private string m_setting = "9600,n,8,1";

        /// <summary>
        /// PUBLIC: Property, padding character, default is asterisk *
        /// </summary>
        private char m_padright = '*';

        /// <summary>
        /// PUBLIC: Property, number of characters per line
        /// </summary>
        private int m_width = 20;

        /// <summary>
        /// PUBLIC: Property, number of display lines (usually 1 or 2)
        /// </summary>
        private short m_lines = 2;

        /// <summary>
        /// PUBLIC: Property, contains the last transmitted out first line
        /// </summary>
        private string m_lastline = "";

        // PUBLIC: Property, wait time in milliseconds
        private short m_waitms = 100;

        /// <summary>
        /// The connection port
        /// </summary>
        private SerialPort spCom= new System.IO.Ports.SerialPort("COM1",9600,System.IO.Ports.Parity.None,8,System.IO.Ports.StopBits.One);


        /// <summary>
        /// constructor
        /// </summary>
        public ucepsondisplay()
        {
            //
            // Required for designer support.
            //
            InitializeComponent();
        }


        /// <summary>
        /// clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false</param>
        protected override void Dispose(bool disposing)
        {
            // The port is closed on both the finalizer and the dispose path; close errors are
            // swallowed so disposal always continues.
            try
            {
                closePort();
            }
            catch
            {
                //no action here
            }
            // Designer components are managed objects and are only released on an explicit
            // Dispose.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Com port number from 1 to 99
        /// </summary>
        public short ComPort
        {
            get { return m_comport; }
            // Range 1 to 99 is not checked here; a value of 0 or below disables transmission.
            set { m_comport = value; }
        }


        /// <summary>
        /// Com port settings, e.g.: 9600,n,8,1
        /// </summary>
        public string Setting
        {
            get { return m_setting; }
            set { m_setting = value; }
        }


        /// <summary>
        /// Sum of transmissions
        /// </summary>
        public int TransmitCount
        {
            get { return m_count; }
        }


        /// <summary>
        /// Number of characters per display line
        /// </summary>
        public int LineChars
        {
            get { return m_width; }
            // A width of 0 sends empty lines; a negative width makes TransmitLine throw.
            set { m_width = value; }
        }


        /// <summary>
        /// Number of display lines
        /// </summary>
        public short Lines
        {
            get { return m_lines; }
            set { m_lines = value; }
        }


        /// <summary>
        /// Transmit a string to the display
        /// </summary>
        /// <param name="Line">The string to transmit</param>
        /// <returns>Transmited string</returns>
        public string TransmitLine(string Line)
        {
            // A port number of zero or below turns transmission off: nothing is counted, opened or
            // sent, and the text "no serial port" comes back in place of the line.
            if (m_comport>0)
            {
                // convertString runs before padding, so an expanded umlaut ("ä" to "ae") counts
                // toward the width and can push text off the end.
                string sLn=convertString(Line);

                // fill right text part to max line length
                sLn=sLn.PadRight (m_width,m_padright).Substring (0,m_width);

                // set transmit counter
                m_count++;

                // open port if neccessary
                if (!spCom.IsOpen )
                    openPort();
                
                // transmit line to display
                spCom.Write (sLn);
                
                // for displays with slow response to according to arrangment
                System.Threading.Thread.Sleep(m_waitms);

                // update label
                lblLine1.Text= sLn;
                // LastLine holds the padded, converted text that was sent, not the string the
                // caller passed in.
                m_lastline=sLn;
                
                return sLn;
            }
            else
                return "no serial port";
        }


        /// <summary>
        /// Transmit a single character to the display
        /// </summary>
        /// <param name="C">The character to transmit</param>
        /// <returns>Transmited character</returns>
        public string TransmitChar(char C)
        {
            

            // The same port check as TransmitLine; a disabled port returns "no serial port" and
            // leaves the counter and label unchanged.
            if (m_comport>0)
            {
                // set transmit counter
                m_count++;
                
                // open port if neccessary
                if (!spCom.IsOpen )
                    openPort();
                
                // transmit character to display
                spCom.Write (C.ToString ());
                
                // for displays with slow response to according to arrangment
                System.Threading.Thread.Sleep(m_waitms);

                // update label
                lblLine1.Text= C.ToString ();
                // Every control command also overwrites LastLine and the label with its single
                // control character.
                m_lastline=C.ToString ();
                
                return C.ToString ();
            }
            else
                return "no serial port";
        }


        /// <summary>
        /// Character for fill line, e.g.: *
        /// </summary>
        public char PadRight
        {
            get { return m_padright; }
            set { m_padright = value; }
        }


        /// <summary>
        /// Delay time after each transmission in milliseconds
        /// </summary>
        public short WaitMS
        {
            get { return m_waitms; }
            // The wait blocks the calling thread, usually the UI thread, after every line and
            // every control character.
            set { m_waitms = value; }
        }


        /// <summary>
        /// Contains the last line transmitted of the display
        /// </summary>
        public string LastLine
        {
            get { return m_lastline; }
        }


        /// <summary>
        /// Clear display and line counter
        /// </summary>
        public void ClearDisplay()
        {
            // transmit control character
            this.TransmitChar((char)12);

            // re-set helper variables
            m_lastline="";
            // The counter is reset after TransmitChar has incremented it, so it reads 0 after
            // clearing and not 1.
            m_count=0;
        }


        /// <summary>
        /// line feed
        /// </summary>
        public void LF()
        {
            this.TransmitChar ((char)10);
        }


        /// <summary>
        /// carriage return
        /// </summary>
        public void CR()
        {
            this.TransmitChar((char)13);
        }


        /// <summary>
        /// cursor home
        /// </summary>
        public void HOM()
        {
            this.TransmitChar((char)11);
        }


        /// <summary>
        /// escape
        /// </summary>
        public void ESC()
        {
            // Sends only the escape byte; any command parameters must follow through TransmitChar.
            this.TransmitChar((char)27);
        }


        /// <summary>
        /// command for select mode
        /// </summary>
        public void MD1()
        {
            this.TransmitChar((char)1);
        }


        /// <summary>
        /// command for select mode
        /// </summary>
        public void MD2()
        {
            this.TransmitChar((char)2);
        }


        /// <summary>
        /// command for select mode
        /// </summary>
        public void MD3()
        {
            this.TransmitChar((char)3);
        }


        /// <summary>
        /// backspace
        /// </summary>
        public void BS()
        {
            this.TransmitChar((char)8);
        }


        /// <summary>
        /// horizontal tab
        /// </summary>
        public void HT()
        {
            this.TransmitChar((char)9);
        }


        /// <summary>
        /// cancel
        /// </summary>
        public void CAN()
        {
            this.TransmitChar((char)24);
        }


        /// <summary>
        /// unit separator
        /// </summary>
        public void US()
        {
            this.TransmitChar((char)31);
        }


       

        /// <summary>
        /// Open the port and set attribute
        /// </summary>
        private void openPort()
        {
            if (!spCom.IsOpen )
            {
                // open port with attributes
                try
                {
                    // The setting must have at least four comma-separated parts in the order baud,
                    // parity, data bits, stop bits; fewer parts throw an index error, which the
                    // catch below rethrows.
                    string[] sSplit= m_setting.Split(',');
                    
                    // Port name and settings are only read while the port is closed, so changing
                    // ComPort or Setting has no effect until the port is closed again.
                    spCom.PortName ="COM" + m_comport.ToString ();
                    
                    // get values from string array
                    spCom.BaudRate =System.Convert.ToInt32(sSplit[0]);
                    
                    // Parity letters are case-insensitive; an unknown letter leaves the parity
                    // that was set before.
                    if (sSplit[1].ToUpper()=="E")
                        spCom.Parity = Parity.Even;
                    else if (sSplit[1].ToUpper()=="N")
                        spCom.Parity = Parity.None;
                    else if (sSplit[1].ToUpper()=="O")
                        spCom.Parity = Parity.Odd;
                    else if (sSplit[1].ToUpper()=="M")
                        spCom.Parity = Parity.Mark;
                    else if (sSplit[1].ToUpper()=="S")
                        spCom.Parity = Parity.Space;
                    
                    spCom.DataBits =System.Convert.ToInt16(sSplit[2]);
                    
                    // Stop bits must match "0", "1", "2" or "1.5" exactly; anything else keeps the
                    // previous value. SerialPort rejects StopBits.None, so "0" ends in the
                    // rethrown exception.
                    if (sSplit[3]=="0")
                        spCom.StopBits =StopBits.None;
                    else if (sSplit[3]=="1")
                        spCom.StopBits = StopBits.One;
                    else if (sSplit[3]=="2")
                        spCom.StopBits = StopBits.Two;
                    else if (sSplit[3]=="1.5")
                        spCom.StopBits = StopBits.OnePointFive;
                    
                    spCom.Open();
                }
                catch (System.Exception ex)
                {
                    // Every failure in this block, including a bad setting string, is reported
                    // with this message followed by the original message.
                    throw new System.Exception ("Port ist bereits in Verwendung oder nicht vorhanden. " + ex.Message);
                }
            }
        }


        /// <summary>
        /// Close the port
        /// </summary>
        private void closePort()
        {
            if (spCom.IsOpen )
            {
                spCom.Close ();
            }
        }


        /// <summary>
        /// Convert unusable characters
        /// </summary>
        /// <param name="strTC">Input string for convert</param>
        /// <returns>Output string</returns>
        private string convertString(string strTC)
        {
            // Only these seven characters are replaced; any other non-ASCII character goes to the
            // port unchanged. A null Line throws here.
            return strTC.Replace ("ä","ae").Replace ("ö","oe").Replace ("ü","ue").Replace ("ß","ss").Replace ("Ü","Ue").Replace ("Ä","Ae").Replace ("Ö","Oe");
        }


		#region Component Designer generated code
        /// <summary>
        /// required designer method - do not change
        /// Designer support - don't change the content
        /// </summary>
        private void InitializeComponent()
        {
            this.lblLine1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblLine1
            // 
            this.lblLine1.Location = new System.Drawing.Point(8, 8);
            this.lblLine1.Name = "lblLine1";
            this.lblLine1.Size = new System.Drawing.Size(272, 23);
            this.lblLine1.TabIndex = 0;
            // 
            // ucepsondisplay
            // 
            this.Controls.Add(this.lblLine1);
            this.Name = "ucepsondisplay";
            this.Size = new System.Drawing.Size(288, 40);
            this.ResumeLayout(false);

        }
		#endregion
		
	}

}
