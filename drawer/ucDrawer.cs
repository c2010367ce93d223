/*
 * A Windows Forms control that sends the text "o" over a serial port each time OpenDrawer is
 * called, and shows a running count of those calls in a label. ComPort and Setting hold the port
 * number and line settings. Each OpenDrawer call raises the counter, opens the port with those
 * settings, writes, and closes it again. Because the port is closed after each write, changes to
 * ComPort or Setting apply on the next call.
 */
using System;
using System.IO.Ports;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace drawer {
    /// <summary>
    /// Summary description for ucDrawer.
    /// </summary>
    public class ucDrawer : System.Windows.Forms.UserControl {
        private System.Windows.Forms.Label lblCount;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Starts as COM1 at 9600,N,8,1; openPort overwrites these properties before every open.
        /// </summary>
        private System.IO.Ports.SerialPort m_spCom = new System.IO.Ports.SerialPort("COM1", 9600, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
        private short m_comport = 1;
        /// <summary>
        /// Format is "baud,parity,databits,stopbits", parsed in openPort.
        /// </summary>
        private string m_setting = "9600,n,8,1";
        private int m_count = 0;

        #region Anlegen ------------------------------------------------------------------------
        public ucDrawer() {
            InitializeComponent();
        }
        #endregion
        #region Freigeben ---------------------------------------------------------------------
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if (components != null) 
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ucDrawer));
            this.lblCount = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblCount
            // 
            this.lblCount.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblCount.Location = new System.Drawing.Point(8, 8);
            this.lblCount.Name = "lblCount";
            this.lblCount.Size = new System.Drawing.Size(136, 32);
            this.lblCount.TabIndex = 1;
            this.lblCount.Text = "0";
            this.lblCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ucDrawer
            // 
            this.Controls.Add(this.lblCount);
            this.Name = "UserControl1";
            this.Size = new System.Drawing.Size(150, 48);
            this.ResumeLayout(false);

        }
        #endregion

        #region Attribute -----------------------------------------------------------------
        public short ComPort {
            get{return m_comport;}
            set{m_comport = value;}
        }
        public string Setting {
            get{return m_setting;}
            set{m_setting = value;}
        }
        #endregion
        #region Port öffnen -----------------------------------------------------------------
        private void openPort() {
            if (! m_spCom.IsOpen) {
                try {
                    // For example, "9600,n,8,1" gives BaudRate 9600, Parity None, DataBits 8 and
                    // StopBits One. Fewer than four fields, or a non-numeric baud or data-bit
                    // count, throws here or below and is rethrown by the catch.
                    string[] strParams = m_setting.Split(',');
                    m_spCom.PortName = "COM" + m_comport.ToString();
                    m_spCom.BaudRate = Convert.ToInt32(strParams[0]);
                    // Case-insensitive; a letter other than E, N, O, M or S leaves the port's
                    // previous parity in place.
                    if (strParams[1].ToUpper() == "E") {
                        m_spCom.Parity = System.IO.Ports.Parity.Even;
                    } else if (strParams[1].ToUpper() == "N") {
                        m_spCom.Parity = System.IO.Ports.Parity.None;
                    } else if (strParams[1].ToUpper() == "O") {
                        m_spCom.Parity = System.IO.Ports.Parity.Odd;
                    } else if (strParams[1].ToUpper() == "M") {
                        m_spCom.Parity = System.IO.Ports.Parity.Mark;
                    } else if (strParams[1].ToUpper() == "S") {
                        m_spCom.Parity = System.IO.Ports.Parity.Space;
                    }
                    m_spCom.DataBits = Convert.ToInt16(strParams[2]);
                    // Compared as exact text, so "1.5" matches but "1,5" cannot, since commas
                    // split fields; other values keep the previous stop bits.
                    if (strParams[3] == "0") {
                        m_spCom.StopBits = System.IO.Ports.StopBits.None;
                    } else if (strParams[3] == "1") {
                        m_spCom.StopBits = System.IO.Ports.StopBits.One;
                    } else if (strParams[3] == "2") {
                        m_spCom.StopBits = System.IO.Ports.StopBits.Two;
                    } else if (strParams[3] == "1.5") {
                        m_spCom.StopBits = System.IO.Ports.StopBits.OnePointFive;
                    }
                    m_spCom.Open();
                } catch (Exception exp) {
                        // Any failure, from parsing or from opening, becomes a plain Exception
                        // whose message is a fixed prefix followed by the original message.
                        throw new Exception("Port ist bereits in Verwendung oder nicht vorhanden. " + exp.Message);
                }
            }
        }
        private void closePort() {
            if (m_spCom.IsOpen) {
                m_spCom.Close();
            }
        }
        #endregion
        #region öffentliche Methoden -------------------------------------------------------------
        public int count {get{return m_count;}}
        public void OpenDrawer() {
            // ComPort of zero or below disables the control: nothing is counted or sent.
            if (m_comport > 0) {
                // The count and label change before the port is opened, so they still advance if
                // openPort throws.
                m_count++;
                this.lblCount.Text = m_count.ToString();
                openPort();
                m_spCom.Write("o");
                closePort(); 
            }
        }
        #endregion



    }
}
