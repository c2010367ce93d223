/*
 * Locks the till behind a borderless form sized like the main form until a user is identified, and
 * keeps the result in classes.GlobalVars.CurrentUser for the rest of the program. A user can be
 * found in three ways: a card number from ucCardsAndKeys1, which arrives through IDNRChanged while
 * timRead polls the reader once a second; a user name and password typed into the boxes or entered
 * with the ucNumbers keypad; or, with EasyUnlock, a tap on a button generated for each user. Every
 * successful path sets CurrentUser and then hides the form through HideLockForm. frmLock_Closing
 * refuses to close the form as long as CurrentUser is null. Load places and styles the form, but
 * the reader and the timer start only when Init is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using touchme;
using cardsandkeys;
using System.Threading;

namespace privitix
{
	public class frmLock : System.Windows.Forms.Form
	{
		/// <summary>
		/// Lets HideLockForm call itself again through Invoke when it is reached off the UI thread.
		/// </summary>
		private delegate void DelegateHideLockForm();
		/// <summary>
		/// Its SynchronizingObject is the form, so Elapsed is raised on the UI thread and may touch
		/// controls directly; once Init enables it, it ticks every 1000 ms.
		/// </summary>
		private System.Timers.Timer timRead;
		private System.Windows.Forms.Label lblDesc;
		private System.Windows.Forms.Label lblIDNR;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
        private string m_username = "";
        private string m_lastidnr = "";
        /// <summary>
        /// The card number that the timer and LoginByKey work with. It is lowercased from the
        /// reader event, copied from IdentityNr after a password login, and set to null when a
        /// manual login runs out.
        /// </summary>
        private string m_currentidnr = "";
		private int m_iduser = 0;
        private int m_usernr = 0;
		private System.Windows.Forms.Button btnLogin;
		private System.Windows.Forms.TextBox txtPW;
		private System.Windows.Forms.Label lblPW;
		private System.Windows.Forms.TextBox txtUser;
		private System.Windows.Forms.Label lblUser;
		/// <summary>
		/// Start of the manual-login window; MinValue until the first password login.
		/// </summary>
		private System.DateTime m_manualLoginTime = System.DateTime.MinValue;
        private int m_errorcount = 0;
		private uctouchme ucNumbers;
		/// <summary>
		/// While this is true, the timer does not log anyone in by card. A password login sets it,
		/// and the timer clears it once the window ends.
		/// </summary>
		private bool m_manualLogin = false;
		private uctouchme ucUsers;
		private bool _isLoaded = false;

        string UnlockNrs = string.Empty;
		private cardsandkeys.ucCardsAndKeys ucCardsAndKeys1;
		private System.Windows.Forms.Panel pnlMain;
        /// <summary>
        /// Holds the Name of the box the keypad types into; ucNumbers_Clicked finds it with
        /// Controls.Find, so it must match a control's Name exactly.
        /// </summary>
        private string sLastFocusedControl = "txtUser";
        private System.Windows.Forms.Label lblSlogan;
        /// <summary>
        /// True when the next keypad digit should replace the box text instead of being appended.
        /// It is reset whenever a box is clicked or entered and when the text is cleared.
        /// </summary>
        private Boolean bFirstNumberClick = true;

        /// <summary>
        /// Set by LoadUsers after it has built the buttons, so later Init calls do not build them
        /// again.
        /// </summary>
        private Boolean m_userListLoaded = false;

		public frmLock()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        
  
  

        /// <summary>
        /// Reads the label, not m_currentidnr; in this class the label is set only to the
        /// unknown-user message in LoginUser or to empty in Clear.
        /// </summary>
        public string IDNR
        {
            get { return lblIDNR.Text; }
        }

        /// <summary>
        /// Stays 0 until LoginUser or LoginByKey finds a user; Clear leaves it as it is.
        /// </summary>
        public int IDUser
        {
            get { return m_iduser; }
        }

        public string UserName
        {
            get { return m_username; }
        }

        public int UserNr
        {
            get { return m_usernr; }
        }

        /// <summary>
        /// Clears the logged-on user both here and globally, which keeps frmLock_Closing cancelling
        /// until someone logs in again.
        /// </summary>
        public void Clear()
        {
            m_usernr = 0;
            m_username = string.Empty;
            lblIDNR.Text = string.Empty;
            classes.GlobalVars.CurrentUser = null;
        }
       
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The card reader is closed before the components are disposed.
                ucCardsAndKeys1.Close(true);
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.timRead = new System.Timers.Timer();
            this.lblDesc = new System.Windows.Forms.Label();
            this.lblIDNR = new System.Windows.Forms.Label();
            this.lblUser = new System.Windows.Forms.Label();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.lblPW = new System.Windows.Forms.Label();
            this.txtPW = new System.Windows.Forms.TextBox();
            this.btnLogin = new System.Windows.Forms.Button();
            this.ucNumbers = new touchme.uctouchme();
            this.ucUsers = new touchme.uctouchme();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.ucCardsAndKeys1 = new cardsandkeys.ucCardsAndKeys();
            this.lblSlogan = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.timRead)).BeginInit();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // timRead
            // 
            this.timRead.Interval = 1000;
            this.timRead.SynchronizingObject = this;
            this.timRead.Elapsed += new System.Timers.ElapsedEventHandler(this.timRead_Elapsed);
            // 
            // lblDesc
            // 
            this.lblDesc.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblDesc.Font = new System.Drawing.Font("Verdana", 14.25F);
            this.lblDesc.ForeColor = System.Drawing.Color.Red;
            this.lblDesc.Location = new System.Drawing.Point(0, 0);
            this.lblDesc.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(380, 85);
            this.lblDesc.TabIndex = 1;
            this.lblDesc.Text = "Das System ist gesperrt und kann nur mit einer gültigen Karte/User entsperrt wer" +
    "den:";
            // 
            // lblIDNR
            // 
            this.lblIDNR.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblIDNR.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIDNR.Location = new System.Drawing.Point(4, 109);
            this.lblIDNR.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblIDNR.Name = "lblIDNR";
            this.lblIDNR.Size = new System.Drawing.Size(384, 40);
            this.lblIDNR.TabIndex = 2;
            // 
            // lblUser
            // 
            this.lblUser.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblUser.AutoSize = true;
            this.lblUser.Location = new System.Drawing.Point(4, 166);
            this.lblUser.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(65, 17);
            this.lblUser.TabIndex = 3;
            this.lblUser.Text = "Benutzer";
            // 
            // txtUser
            // 
            this.txtUser.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtUser.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F);
            this.txtUser.Location = new System.Drawing.Point(11, 196);
            this.txtUser.Margin = new System.Windows.Forms.Padding(4);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(373, 38);
            this.txtUser.TabIndex = 4;
            this.txtUser.Click += new System.EventHandler(this.txtUser_Click);
            this.txtUser.Enter += new System.EventHandler(this.txtUser_Enter);
            // 
            // lblPW
            // 
            this.lblPW.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblPW.AutoSize = true;
            this.lblPW.Location = new System.Drawing.Point(4, 261);
            this.lblPW.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPW.Name = "lblPW";
            this.lblPW.Size = new System.Drawing.Size(65, 17);
            this.lblPW.TabIndex = 5;
            this.lblPW.Text = "Passwort";
            // 
            // txtPW
            // 
            this.txtPW.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPW.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F);
            this.txtPW.Location = new System.Drawing.Point(11, 291);
            this.txtPW.Margin = new System.Windows.Forms.Padding(4);
            this.txtPW.Name = "txtPW";
            this.txtPW.PasswordChar = '*';
            this.txtPW.Size = new System.Drawing.Size(373, 38);
            this.txtPW.TabIndex = 6;
            this.txtPW.UseSystemPasswordChar = true;
            this.txtPW.Click += new System.EventHandler(this.txtPW_Click);
            this.txtPW.Enter += new System.EventHandler(this.txtPW_Enter);
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(11, 346);
            this.btnLogin.Margin = new System.Windows.Forms.Padding(4);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(375, 75);
            this.btnLogin.TabIndex = 7;
            this.btnLogin.Text = "anmelden";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // ucNumbers
            // 
            this.ucNumbers.BackColor = System.Drawing.Color.Snow;
            this.ucNumbers.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucNumbers.ButtonForeColor = System.Drawing.Color.White;
            this.ucNumbers.Columns = ((short)(3));
            this.ucNumbers.ForeColorSub = System.Drawing.Color.White;
            this.ucNumbers.Gap = 5;
            this.ucNumbers.ImageFolder = "";
            this.ucNumbers.Location = new System.Drawing.Point(386, 6);
            this.ucNumbers.Margin = new System.Windows.Forms.Padding(4);
            this.ucNumbers.MaxFields = 40;
            this.ucNumbers.MaxPosition = 0;
            this.ucNumbers.MouseDownColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.ucNumbers.MouseEvents = false;
            this.ucNumbers.MouseLeaveColor = System.Drawing.Color.Snow;
            this.ucNumbers.MouseUpColor = System.Drawing.Color.Snow;
            this.ucNumbers.Name = "ucNumbers";
            this.ucNumbers.Page = ((short)(0));
            this.ucNumbers.RelativeImageHeigt = 80;
            this.ucNumbers.Rows = ((short)(5));
            this.ucNumbers.Size = new System.Drawing.Size(340, 426);
            this.ucNumbers.TabIndex = 46;
            this.ucNumbers.Tag = "5";
            this.ucNumbers.Triangle = 10;
            this.ucNumbers.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucNumbers_Clicked);
            // 
            // ucUsers
            // 
            this.ucUsers.BackColor = System.Drawing.Color.Snow;
            this.ucUsers.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucUsers.ButtonForeColor = System.Drawing.Color.White;
            this.ucUsers.Columns = ((short)(3));
            this.ucUsers.ForeColorSub = System.Drawing.Color.White;
            this.ucUsers.Gap = 5;
            this.ucUsers.ImageFolder = "";
            this.ucUsers.Location = new System.Drawing.Point(4, 4);
            this.ucUsers.Margin = new System.Windows.Forms.Padding(4);
            this.ucUsers.MaxFields = 40;
            this.ucUsers.MaxPosition = 0;
            this.ucUsers.MouseDownColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.ucUsers.MouseEvents = false;
            this.ucUsers.MouseLeaveColor = System.Drawing.Color.Snow;
            this.ucUsers.MouseUpColor = System.Drawing.Color.Snow;
            this.ucUsers.Name = "ucUsers";
            this.ucUsers.Page = ((short)(0));
            this.ucUsers.RelativeImageHeigt = 80;
            this.ucUsers.Rows = ((short)(0));
            this.ucUsers.Size = new System.Drawing.Size(721, 426);
            this.ucUsers.TabIndex = 48;
            this.ucUsers.Tag = "5";
            this.ucUsers.Triangle = 10;
            this.ucUsers.Visible = false;
            this.ucUsers.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucUsers_Clicked);
            // 
            // pnlMain
            // 
            this.pnlMain.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMain.BackColor = System.Drawing.Color.Maroon;
            this.pnlMain.Controls.Add(this.lblDesc);
            this.pnlMain.Controls.Add(this.ucCardsAndKeys1);
            this.pnlMain.Controls.Add(this.ucNumbers);
            this.pnlMain.Controls.Add(this.lblIDNR);
            this.pnlMain.Controls.Add(this.btnLogin);
            this.pnlMain.Controls.Add(this.lblUser);
            this.pnlMain.Controls.Add(this.txtPW);
            this.pnlMain.Controls.Add(this.txtUser);
            this.pnlMain.Controls.Add(this.lblPW);
            this.pnlMain.Controls.Add(this.ucUsers);
            this.pnlMain.Location = new System.Drawing.Point(41, 76);
            this.pnlMain.Margin = new System.Windows.Forms.Padding(1);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(741, 444);
            this.pnlMain.TabIndex = 50;
            // 
            // ucCardsAndKeys1
            // 
            this.ucCardsAndKeys1.AllowDayClose = true;
            this.ucCardsAndKeys1.Amount = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.ucCardsAndKeys1.BackColor = System.Drawing.Color.Snow;
            this.ucCardsAndKeys1.BarCode = "";
            this.ucCardsAndKeys1.CardName = null;
            this.ucCardsAndKeys1.CheckAmount = true;
            this.ucCardsAndKeys1.ComPort = ((short)(1));
            this.ucCardsAndKeys1.ConvertDecimalToHex = false;
            this.ucCardsAndKeys1.ConvertHexToDecimal = false;
            this.ucCardsAndKeys1.CustomerReceipt = null;
            this.ucCardsAndKeys1.detaillogging = false;
            this.ucCardsAndKeys1.EndOfDayText = null;
            this.ucCardsAndKeys1.Header = "26§§33§§0§§1§§121§§129§§-1§§";
            this.ucCardsAndKeys1.IDNR = "";
            this.ucCardsAndKeys1.InvoiceNr = ((long)(0));
            this.ucCardsAndKeys1.LengthString = ((short)(0));
            this.ucCardsAndKeys1.Line1 = "gourmet";
            this.ucCardsAndKeys1.Line2 = "bitte Karte";
            this.ucCardsAndKeys1.Location = new System.Drawing.Point(176, 26);
            this.ucCardsAndKeys1.LogPath = "";
            this.ucCardsAndKeys1.Margin = new System.Windows.Forms.Padding(1);
            this.ucCardsAndKeys1.maxAmount = 10000;
            this.ucCardsAndKeys1.MaxErrorCount = ((byte)(10));
            this.ucCardsAndKeys1.MerchantReceipt = null;
            this.ucCardsAndKeys1.minAmount = 0;
            this.ucCardsAndKeys1.Name = "ucCardsAndKeys1";
            this.ucCardsAndKeys1.PassWord = "";
            this.ucCardsAndKeys1.PepperCashRegisterNumber = ((ushort)(1));
            this.ucCardsAndKeys1.PepperCompany = "company";
            this.ucCardsAndKeys1.PepperLanguage = ((ushort)(1));
            this.ucCardsAndKeys1.PepperReceiptFormat = "25";
            this.ucCardsAndKeys1.PepperShop = "shop";
            this.ucCardsAndKeys1.PepperTerminalType = ((ushort)(0));
            this.ucCardsAndKeys1.Prefix = "";
            this.ucCardsAndKeys1.ReadSerial = false;
            this.ucCardsAndKeys1.ReverseSerial = false;
            this.ucCardsAndKeys1.Running = false;
            this.ucCardsAndKeys1.Section = "01";
            this.ucCardsAndKeys1.Setting = "9600,n,8,1";
            this.ucCardsAndKeys1.Size = new System.Drawing.Size(196, 56);
            this.ucCardsAndKeys1.StartString = ((short)(0));
            this.ucCardsAndKeys1.Suffix = "";
            this.ucCardsAndKeys1.TabIndex = 49;
            this.ucCardsAndKeys1.TerminalIP = "127.0.0.1";
            this.ucCardsAndKeys1.TerminalPort = 0;
            this.ucCardsAndKeys1.TimeOut = 20;
            this.ucCardsAndKeys1.TransformFrom26Bit = false;
            this.ucCardsAndKeys1.type = cardsandkeys.CardType.Simple;
            this.ucCardsAndKeys1.Visible = false;
            this.ucCardsAndKeys1.WaitMS = 100;
            this.ucCardsAndKeys1.IDNRChanged += new cardsandkeys.ucCardsAndKeys.IDNRChangedEventHandler(this.ucCardsAndKeys1_IDNRChanged_1);
            // 
            // lblSlogan
            // 
            this.lblSlogan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblSlogan.BackColor = System.Drawing.Color.Transparent;
            this.lblSlogan.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSlogan.ForeColor = System.Drawing.Color.White;
            this.lblSlogan.Location = new System.Drawing.Point(5, 582);
            this.lblSlogan.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSlogan.Name = "lblSlogan";
            this.lblSlogan.Size = new System.Drawing.Size(409, 28);
            this.lblSlogan.TabIndex = 51;
            this.lblSlogan.Text = "Rechnen Sie mit dem Besten";
            this.lblSlogan.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // frmLock
            // 
            this.AcceptButton = this.btnLogin;
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Gray;
            this.ClientSize = new System.Drawing.Size(835, 621);
            this.ControlBox = false;
            this.Controls.Add(this.lblSlogan);
            this.Controls.Add(this.pnlMain);
            this.Cursor = System.Windows.Forms.Cursors.No;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmLock";
            this.Opacity = 0.95D;
            this.ShowInTaskbar = false;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmLock_Closing);
            this.Load += new System.EventHandler(this.frmLock_Load);
            ((System.ComponentModel.ISupportInitialize)(this.timRead)).EndInit();
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		private void frmLock_Load(object sender, System.EventArgs e)
		{
            try
            {
                Screen[] screens = Screen.AllScreens;
                // Throws if MonitorIndex is beyond the connected screens. The catch below only
                // logs the error, and the form stays at its designer position.
                Location = screens[classes.GlobalVars.MonitorIndex].Bounds.Location;

              // Colour and size are applied on every Load; SetupControls centres pnlMain from this
              // Width and Height, so they must be set before it runs.
              this.BackColor = classes.GlobalVars.Setting.BackColor;
              this.Width = classes.GlobalVars.RealMainFormWidth;
              this.Height = classes.GlobalVars.RealMainFormHeight;



                // SetupControls runs only on the first Load. Later Loads still move the form to
                // the configured monitor and resize it.
                if (!_isLoaded)
                {
                    SetupControls();
                    _isLoaded = true;
                }
            }
            catch (Exception exp)
            {
                classes.Log.LogError(exp.Message, Name + ".frmLock_Load");
            }
		}

        /// <summary>
        /// EasyUnlock shows one button per user over the whole panel. Otherwise the card reader is
        /// configured from the lock_ settings, started, and polled by the timer. Convert.ToInt16
        /// throws on a non-numeric setting, and this method has no catch.
        /// </summary>
        public void Init()
        {
            if (classes.GlobalVars.Setting.EasyUnlock)
            {
                ucNumbers.Visible = false;
                btnLogin.Visible = false;
                lblDesc.Visible = false;
                lblIDNR.Visible = false;
                lblPW.Visible = false;
                lblUser.Visible = false;
                txtPW.Visible = false;
                txtUser.Visible = false;

                // The user buttons are moved to the panel's top-left corner and stretched over the
                // whole panel, whose other controls were hidden above.
                ucUsers.Left = 0;
                ucUsers.Top = 0;

                ucUsers.Triangle = classes.GlobalVars.Setting.ButtonTriangle;
                ucUsers.Gap = classes.GlobalVars.Setting.ButtonGap;

                ucUsers.Width = pnlMain.Width;
                ucUsers.Height = pnlMain.Height;

                // The buttons are built before the control is shown; LoadUsers builds them only
                // once per form.
                LoadUsers();
                ucUsers.Visible = true;
                ucUsers.BringToFront();
            }
            else
            {
                ucUsers.Visible = false;
                UnlockNrs = classes.GlobalVars.Setting.UnlockCardNrs;
                ucCardsAndKeys1.Header = classes.GlobalVars.Setting.lock_cardHeader;
                ucCardsAndKeys1.ComPort = Convert.ToInt16(classes.GlobalVars.Setting.lock_cardPort);
                ucCardsAndKeys1.Setting = classes.GlobalVars.Setting.lock_cardSetting;
                ucCardsAndKeys1.type = ucCardsAndKeys1.TypeFromString(classes.GlobalVars.Setting.lock_cardtype);
                ucCardsAndKeys1.StartString = Convert.ToInt16(classes.GlobalVars.Setting.lock_StartString);
                ucCardsAndKeys1.LengthString = Convert.ToInt16(classes.GlobalVars.Setting.lock_LengthString);
                ucCardsAndKeys1.PassWord = classes.GlobalVars.Setting.lock_cardPassword;
                ucCardsAndKeys1.WaitMS = Convert.ToInt16(classes.GlobalVars.Setting.lock_cardWait);
                ucCardsAndKeys1.CardName = classes.GlobalVars.Setting.lock_cardName;
                // The reader is switched on before the timer starts, because each tick calls
                // ReadCard on it.
                ucCardsAndKeys1.Running = true;
                timRead.Enabled = true;
            }
        }

		private void timRead_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// The lock is not polled while the app is closing, while the cart holds payments, or
			// while sale data is still pending, so no user change happens in the middle of a sale.
			try
			{
				// Stop the timer while the reader is polled so a slow read cannot overlap with the
				// next tick; the catch below turns it back on when the read throws.
				if (classes.GlobalVars.IsClosing || classes.GlobalVars.Billing.CurrentCart.Payments.Count > 0 || classes.GlobalVars.DataBase.SaleDataCount > 0 )
					return;
				// A password login expires when no DatabaseUser is set or when lock_seconds have
				// passed since m_manualLoginTime. Because that time lies 30 seconds after the
				// login, lock_seconds = 60 ends the login about 90 seconds after it happened, on
				// the first tick after that point.
				if (m_manualLogin)
				{
					//Wenn kein Admin vorhanden ist oder timer abgelaufen, dann manuelle Anmeldung abbrechen
					if (classes.GlobalVars.Setting.DatabaseUser == string.Empty || m_manualLoginTime.AddSeconds(classes.GlobalVars.Setting.lock_seconds) < DateTime.Now )
					{
						// With CurrentUser and m_currentidnr cleared, neither branch below matches
						// unless a new IDNR has been set by then.
						m_manualLogin = false;
						m_currentidnr = null;
						classes.GlobalVars.CurrentUser = null;
					}
				}
					timRead.Enabled= false;
					ucCardsAndKeys1.ReadCard();
					// The interval is put back to one second each time, so ticks stay 1000 ms
					// apart after the read.
					timRead.Interval = 1000;
					timRead.Enabled= true; 
				
				//wenn der User schon eingloggt ist, dann speichere die Login-Zeit, daamit er nicht ausgeloggt wird
				if (classes.GlobalVars.CurrentUser != null && classes.GlobalVars.CurrentUser.IdentityNr.Contains(this.m_currentidnr))
				{
					classes.GlobalVars.CurrentUser.LastLoginTime = DateTime.Now;
				}
					//sonst melde den neuen User an.
				else if (classes.GlobalVars.CurrentUser == null && !m_manualLogin && !string.IsNullOrEmpty(m_currentidnr))
				{
					LoginByKey();
				}
			}//try
			catch(Exception exp)
			{
                classes.GlobalVars.CurrentUser = null;
                m_lastidnr = "";
                // Only the first error after start is flagged through the third argument;
                // m_errorcount is never reset here, so later errors pass false.
                classes.Log.LogError(exp, "frmLock.timRead_Elapsed", m_errorcount == 0);
                m_errorcount++;
                // The timer may have been switched off just before ReadCard threw, so it is
                // switched back on here to keep polling.
                timRead.Enabled = true;
			}
		}


        /// <summary>
        /// Only hides the form and does not close it, so frmLock_Closing plays no part and the form
        /// can be shown again as it is.
        /// </summary>
        private void HideLockForm()
        {
            // InvokeRequired gets True
            // if called from another thread
            if (this.InvokeRequired == false)
            {
                if (this.Visible == true)
                {
                    this.Visible = false;
                }
            }
            else
            {
                // Invoke blocks until the UI thread has run this same method, which then takes the
                // first branch.
                this.Invoke(new DelegateHideLockForm(this.HideLockForm));
            }
        }


		
		/// <summary>
		/// The form refuses to close while no user is logged in, so the till stays locked.
		/// </summary>
		private void frmLock_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (classes.GlobalVars.CurrentUser == null)
				e.Cancel = true;
		}

		private void SetupControls()
		{
			this.BackColor = classes.GlobalVars.Setting.BackColor;
			// An alpha of 100 out of 255 gives a see-through white panel over the form colour.
			pnlMain.BackColor = Color.FromArgb(100, Color.White);
			// Only the form's direct children are styled here. The controls inside pnlMain keep
			// their designer look except where they are set below.
			foreach (Control _control in this.Controls)
			{
				if (_control is System.Windows.Forms.Button)
				{
                    Button _btn = (Button)_control;
                    _btn.ForeColor = classes.GlobalVars.Setting.ButtonForeColor;
                    _btn.BackColor = classes.GlobalVars.Setting.ButtonImportantBackColor;
                    _btn.Font = classes.GlobalVars.Setting.ButtonFont;
                    _btn.FlatStyle = FlatStyle.Flat;
				}
				else if (_control is System.Windows.Forms.Label && _control.Name != "lblHeader" || _control is System.Windows.Forms.TextBox)
				{
					_control.ForeColor = classes.GlobalVars.Setting.DefaultForeColor;
					if (classes.Utils.FontExists(classes.GlobalVars.Setting.DefaultFormFont.Name))
					{
						_control.Font = classes.GlobalVars.Setting.ButtonFont;
					}
					_control.BackColor = classes.GlobalVars.Setting.BackColor;
				}
				else
				{
					_control.BackColor = classes.GlobalVars.Setting.BackColor;
					_control.ForeColor = classes.GlobalVars.Setting.DefaultForeColor;
				}

                // These three assignments do not depend on _control and give the same result on
                // every pass of the loop.
                BackgroundImageLayout = ImageLayout.None;
                BackgroundImage = privitix.classes.GlobalVars.ControlSetting.LogoImage;
                lblSlogan.ForeColor = Color.FromArgb(152, 171, 44);
			}
			lblDesc.ForeColor = classes.GlobalVars.Setting.DefaultForeColor;
			// The 3 by 3 grid is only a starting value; LoadUsers sets Rows from the number of
			// users.
			ucUsers.Columns = 3;
			ucUsers.Rows = 3;
			ucUsers.Gap = classes.GlobalVars.Setting.ButtonGap;
			ucUsers.Triangle = classes.GlobalVars.Setting.ButtonTriangle;
			ucUsers.ButtonFont = classes.GlobalVars.Setting.ButtonFont;
			ucUsers.BackColor = classes.GlobalVars.Setting.BackColor;
            ucUsers.MouseDownColor = classes.GlobalVars.Setting.ButtonBackColor;
            ucUsers.MouseUpColor = classes.GlobalVars.Setting.ButtonBackColor;
            ucUsers.MouseLeaveColor = classes.GlobalVars.Setting.ButtonBackColor;

            ucNumbers.Triangle = classes.GlobalVars.Setting.ButtonTriangle;
            ucNumbers.BackColor = classes.GlobalVars.Setting.BackColor;
            ucNumbers.Gap = classes.GlobalVars.Setting.ButtonGap;
			classes.GlobalVars.ControlSetting.SetupNumberControl(ucNumbers, false, false, true, false, false);

            // Integer division centres the panel: a form 1024 wide and the 741-wide panel give
            // Left = 512 - 370 = 142.
            pnlMain.Left = this.Width / 2 - pnlMain.Width / 2;
            pnlMain.Top = (this.Height / 2) - (pnlMain.Height / 2);
		}

        private void LoadUsers()
        {
            try
            {
                // The user buttons are built only once per form. Users added later do not appear
                // until a new frmLock is created.
                if (m_userListLoaded == false)
                {
                    //pos since 6.0.0.6 - offline funktion beim entsperren
                    int PosCounter = 0;
                    List<TouchButton> lstButtons = new List<TouchButton>();
                    // The buttons keep the order of UserDataList, with Position counting 0, 1, 2
                    // and so on.
                    foreach (classes.entity.User item in classes.GlobalVars.UserDataList.UserDataList)
                    {
                        TouchButton Button = new TouchButton();
                        // ucUsers_Clicked hands the clicked ID to EasyUnlock, which looks it up
                        // with GetUserById, so the user Id goes into ID.
                        Button.ID = item.Id;
                        Button.Key = item.UserName;
                        Button.Description = item.UserName;
                        Button.Tag = item.UserName;
                        Button.BackColor = classes.GlobalVars.Setting.HTMLButtonImportantBackColor;
                        Button.CurrentColor = classes.GlobalVars.Setting.HTMLButtonImportantBackColor;
                        Button.LeaveColor = classes.GlobalVars.Setting.HTMLButtonImportantBackColor;
                        Button.Position = PosCounter;
                        lstButtons.Add(Button);
                        PosCounter++;
                    }

                    // Three columns are used, so the row count is the user count divided by three,
                    // rounded up: for example, 7 users give 3 rows.
                    ucUsers.Rows = (short)Math.Ceiling(lstButtons.Count / 3M);
                    ucUsers.CreateButtons(lstButtons);
                    m_userListLoaded = true;
                }
            }
            catch (Exception exp)
            {
                classes.Log.LogError(exp, Name + ".LoadUsers");
            }
        }

        #region EasyUnlock

        private void EasyUnlock(int UserId)
        {
            try
            {
                // An Id that matches no user does nothing, and the lock stays as it is.
                classes.entity.User _user = classes.GlobalVars.UserDataList.GetUserById(UserId);
                if (_user != null) 
                {
                    // With EasyUnlockPassword on, tapping a name only fills in the user name and
                    // switches to the password keypad. Without it, the tap logs the user in at
                    // once.
                    if (classes.GlobalVars.Setting.EasyUnlockPassword )
                    {
                        ucUsers.Visible = false;
                        txtUser.Text = _user.UserName;
                        // The keypad now types into the password box, since the user name has just
                        // been filled in.
                        this.sLastFocusedControl = txtPW.Name;
                        EasyUnlockLoginDisplay(true);
                    }
                    else
                    {
                        // This path sets m_username and m_usernr but not m_iduser or
                        // m_currentidnr. It does not set ManualLogin and does not run
                        // TrackUserTime.
                        _user.LastLoginTime = DateTime.Now;
                        classes.GlobalVars.CurrentUser = _user;
                        m_username = _user.UserName;
                        // A null UserNr is stored as 0.
                        m_usernr = _user.UserNr == null ? 0 : (int)_user.UserNr; 
                        classes.GlobalVars.Locking.ResetLockTimer();
                        HideLockForm(); 
                    }
                }
            }
            catch (Exception exp)
            {
                classes.Log.LogError(exp.Message, Name + ".EasyUnlock");
            }
        }

        /// <summary>
        /// True shows the password entry and hides the user buttons; false does the reverse. This
        /// only has an effect when both EasyUnlock and EasyUnlockPassword are set.
        /// </summary>
        private void EasyUnlockLoginDisplay(bool hide)
        {
            if (classes.GlobalVars.Setting.EasyUnlock && classes.GlobalVars.Setting.EasyUnlockPassword)
            {
                ucUsers.Visible = !hide;
                lblPW.Visible = hide;
                txtPW.Visible = hide;
                ucNumbers.Visible = hide;
                btnLogin.Visible = hide;
            }
        }

        #endregion





        #region User Login

        /// <summary>
        /// Checks the typed name and password, logs the user in as a manual login that the timer
        /// later ends, and hides the form. A failure shows a message and, when EasyUnlock and
        /// EasyUnlockPassword are both set, returns to the user buttons.
        /// </summary>
        private void LoginUser()
		{

            try
            {
                // GetUser returns null when the name and password match no user, which takes the
                // else branch below.
                classes.entity.User _user = classes.GlobalVars.UserDataList.GetUser(this.txtUser.Text, this.txtPW.Text);

                // The password box is cleared before the result is checked, so it is empty after
                // both a good and a failed login.
                txtPW.Text = "";
                if (_user != null)
                {
                    m_iduser = _user.Id;
                    m_username = _user.UserName;
                    // Keeping the user's own IdentityNr lets the timer's Contains check match, so
                    // each tick refreshes LastLoginTime until the manual login expires.
                    m_currentidnr = _user.IdentityNr;
                    m_lastidnr = m_currentidnr;
                    m_usernr = _user.UserNr == null ? 0 : (int)_user.UserNr;
                    classes.GlobalVars.CurrentUser = _user;
                    _user.LastLoginTime = DateTime.Now;
                    classes.GlobalVars.CurrentUser = _user;
                    // The manual login time is set 30 seconds in the future. The timer compares it
                    // with lock_seconds, and it is also stored as the user's LastLoginTime.
                    m_manualLoginTime = System.DateTime.Now.AddSeconds(30);
                    // With m_manualLogin true, the timer does not start a card login; the flag is
                    // also copied to the user object.
                    m_manualLogin = true;
                    classes.GlobalVars.CurrentUser.ManualLogin = m_manualLogin;
                    classes.GlobalVars.CurrentUser.LastLoginTime = m_manualLoginTime;
                    classes.GlobalVars.CurrentUser.LastActionTime = DateTime.Now;
                    // With time tracking on, this runs the same TrackUserTime command on the local
                    // database as LoginByKey does.
                    if (classes.GlobalVars.Setting.UseTimeTracker)
                    {
                        classes.GlobalVars.DataBase.ExecuteNonQuery(classes.GlobalVars.SQLCommand.TrackUserTime, classes.DataBase.DatabaseType.LocaleDatabase);
                    }

                    // Brings the user buttons back, so the next lock shows the names again.
                    EasyUnlockLoginDisplay(false);
                    HideLockForm(); 
                }
                else
                {
                    // This text is what the IDNR property returns afterwards.
                    lblIDNR.Text = "Benutzer unbekannt";
                    classes.GlobalVars.CurrentUser = null;
                    EasyUnlockLoginDisplay(false);
                }
            }
            catch (Exception exp)
            {
                classes.Log.LogError(exp, "frmLock.LoginUser");
            }
		}

		

		/// <summary>
		/// btnLogin is the form's AcceptButton, so the Enter key also reaches this handler.
		/// </summary>
		private void btnLogin_Click(object sender, System.EventArgs e)
		{
			LoginUser();
		}



		private void ucNumbers_Clicked(object sender, ClickedEventArgs e)
		{
            try
            {
                // If txtUser did not already have focus, focusing it raises its Enter handler.
                // That handler points the keypad back at the user box and resets
                // bFirstNumberClick.
                if (e.IDClicked == -4)  // exit
                {
                    ucNumbers.Visible = false;
                    txtUser.Focus();
                    return;
                }

                // sLastFocusedControl must name an existing control; if no control has that name,
                // the [0] index throws and the catch logs the error.
                Control _control = this.Controls.Find(sLastFocusedControl, true)[0];
                // The recursive Find also reaches boxes inside pnlMain; a match that is not a
                // TextBox ignores the keypad.
                if (_control is TextBox)
                {
                    // Negative IDs are keypad commands: -1 back, -2 separator, -3 clear, -4 exit.
                    // The -4 case is handled at the top of the method, so the branch for it lower
                    // down is never reached.
                    if (e.IDClicked >= 0)   //number
                    {
                        // The first digit after focusing a box replaces its text; the digits after
                        // it are appended.
                        if (bFirstNumberClick)
                        {
                            // For example, after tapping a box, the keys 4 then 2 give "42",
                            // whatever the box held before.
                            _control.Text = e.IDClicked.ToString();
                            bFirstNumberClick = false;
                        }
                        else
                        {
                            _control.Text += e.IDClicked.ToString();
                        }
                    }
                    else if (e.IDClicked == -1 && _control.Text.Length > 0)  // back
                    {
                        // Removes the last character, so "123" becomes "12"; on an empty box
                        // nothing happens.
                        _control.Text = _control.Text.Substring(0, _control.Text.Length - 1);
                    }
                    else if (e.IDClicked == -2 && _control.Text.Length > 0)  // decimal sep                    
                    {
                        // A comma is appended only to a box that is not empty.
                        _control.Text += ",";
                    }
                    else if (e.IDClicked == -3 && _control.Text.Length > 0)  // delete
                    {
                        // Clearing also makes the next digit start fresh; on a box that is already
                        // empty, neither happens.
                        _control.Text = "";
                        bFirstNumberClick = true;
                    }
                    else if (e.IDClicked == -4)  // exit
                    {
                        bFirstNumberClick = true;
                    }
                }
            }
            catch (Exception exp)
            {
                classes.Log.LogError(exp, "ucNumbers_Clicked");
            }
		}

		/// <summary>
		/// Click covers a tap on a box that already has focus, where Enter does not fire again.
		/// </summary>
		private void txtUser_Click(object sender, EventArgs e)
		{
			sLastFocusedControl = "txtUser";
            bFirstNumberClick = true;
		}

		private void txtPW_Click(object sender, EventArgs e)
		{
			sLastFocusedControl = "txtPW";
            bFirstNumberClick = true;
		}
        /// <summary>
        /// Enter covers focus that arrives by Tab or by Focus(), without a click.
        /// </summary>
        private void txtUser_Enter(object sender, EventArgs e)
        {
            sLastFocusedControl = "txtUser";
            bFirstNumberClick = true;
        }

        private void txtPW_Enter(object sender, EventArgs e)
        {
            sLastFocusedControl = "txtPW";
            bFirstNumberClick = true;
        }

		/// <summary>
		/// Every tap on a user button goes to EasyUnlock with the button's ID.
		/// </summary>
		private void ucUsers_Clicked(object sender, ClickedEventArgs e)
		{
			EasyUnlock(e.IDClicked);
		}

		private void ucCardsAndKeys1_IDNRChanged_1(object sender, cardsandkeys.IDNRChangedEventArgs e)
		{
            // The reader's number is lowercased before lookup, so GetUser(string) is called with a
            // lowercase IDNR.
            try
            {
                m_currentidnr = e.IDNR.ToLower();
                // The login runs at once, without waiting for the timer, and unlike the timer path
                // it runs even while another user is logged in.
                LoginByKey();
            }
            catch (Exception exp)
            {
                classes.Log.LogError(exp, Name + ".ucCardsAndKeys1_IDNRChanged_1");
            }
        }

        /// <summary>
        /// Looks up m_currentidnr as a card number. A match sets the m_ fields and CurrentUser,
        /// runs time tracking when it is enabled and hides the form.
        /// </summary>
        private void LoginByKey()
        {
            try
            {
                // An empty IDNR never looks up a user; it only clears CurrentUser. Because of the
                // if above, the inner length check is always true when reached.
                if (m_currentidnr.Length > 0)
                {
                    m_lastidnr = m_currentidnr;
                    // Uses the one-argument GetUser, which matches the card number instead of a
                    // name and password.
                    classes.entity.User _user = classes.GlobalVars.UserDataList.GetUser(m_currentidnr);
                    if (_user != null)
                    {
                        m_iduser = _user.Id;
                        m_username = _user.UserName;
                        m_usernr = _user.UserNr == null ? 0 : (int)_user.UserNr;
                        classes.GlobalVars.CurrentUser = _user;
                        if (classes.GlobalVars.Setting.UseTimeTracker)
                        {
                            classes.GlobalVars.DataBase.ExecuteNonQuery(classes.GlobalVars.SQLCommand.TrackUserTime, classes.DataBase.DatabaseType.LocaleDatabase);
                        }
                        HideLockForm(); 
                    }
                    else
                    {
                        // An unknown card clears CurrentUser, so whoever was logged in is logged
                        // out.
                        classes.GlobalVars.CurrentUser = null;
                        m_lastidnr = "";
                    }
                }
                else
                {
                    if (m_currentidnr.Length == 0)
                        classes.GlobalVars.CurrentUser = null;
                }
            }
            catch (Exception exp)
            {
                classes.Log.LogError(exp, Name + ".LoginByKey");
            }
        }

        #endregion
	}
}
