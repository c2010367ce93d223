/*
 * Administrative screen for the Austrian cash-register rules (RKSV). Its buttons create special
 * zero receipts (null, start, close, monthly), sign receipts that were left unsigned, test the
 * signature card, export the data-capture protocol for a date range, and query FON status. Most
 * state-changing actions first require the typed register ID to match
 * GlobalVars.Setting.PosIdentificationNr exactly. After an action, GetFiskaltrustState rebuilds
 * the two status labels from GlobalVars.Billing.ZeroBillRequired, a bit field shared with the
 * billing code. On load, layout and connection state come first; the FON queries run only when
 * Setting.FONCheck is on, and _fon.Init must run before them.
 */
using privitix.classes;
using System;
using System.Data;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;

namespace privitix
{
    public partial class frmRKSV : Form
    {
        /// <summary>
        /// One FON helper lives for the whole form. It serves the load-time status queries and the
        /// manual last-zero-receipt check, but Init is called only in frmRKSV_Load and only when
        /// FONCheck is set.
        /// </summary>
        private classes.FON _fon = new classes.FON();
        /// <summary>
        /// Holds the result of the most recent PosState or SignatureCardState call. Each call
        /// overwrites it, and it is read right after the call that filled it.
        /// </summary>
        private FONError _fe;


        public frmRKSV()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Unlike most other actions, this one has no register-ID check. The Nullbeleg status value
        /// is stored in ZeroBillRequired before CreateZeroBill runs, so the billing code sees that
        /// value while building the Null receipt. Errors are logged, not shown to the user.
        /// </summary>
        private void btnZero_Click(object sender, EventArgs e)
        {
            try
            {
                GlobalVars.Billing.ZeroBillRequired = Convert.ToInt64(classes.FON.FONStatus.Nullbeleg);
                GlobalVars.Billing.CreateZeroBill(classes.Billing.ReceiptCase.Null);
                GetFiskaltrustState();
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex, Name + ".btnZero_Click");
            }
        }

        /// <summary>
        /// The ID check is an exact, case-sensitive string comparison. GetFiskaltrustState runs on
        /// every path, including a mismatch or a "No" answer, so the labels are refreshed even when
        /// nothing was created.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            try
            {
                if (txtPosIdentificationNr.Text == GlobalVars.Setting.PosIdentificationNr)
                {
                    if (MessageBox.Show(Messages.RKSV.START_QUERY,
                        string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // This fixed flag value is written before CreateZeroBill(Start) so the
                        // receipt is created with it already in ZeroBillRequired.
                        GlobalVars.Billing.ZeroBillRequired = 0x4154000000000003L;
                        GlobalVars.Billing.CreateZeroBill(classes.Billing.ReceiptCase.Start);
                    }
                }
                else
                {
                    Utils.ShowMessage("Die Kassenidentifikationsnummer stimmt nich mit der für Sie hinterlegten überein!");
                }
                GetFiskaltrustState();
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex, Name + ".btnStart_Click");
            }
        }

        /// <summary>
        /// Same gate as start-up. Here the status refresh happens only after a confirmed close, so
        /// a mismatch or a "No" answer leaves the labels as they were.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                if (txtPosIdentificationNr.Text == GlobalVars.Setting.PosIdentificationNr)
                {
                    if (MessageBox.Show(Messages.RKSV.CLOSE_QUERY,
                    string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        GlobalVars.Billing.ZeroBillRequired = 0x4154000000000004L;
                        GlobalVars.Billing.CreateZeroBill(classes.Billing.ReceiptCase.Close);
                        GetFiskaltrustState();
                    }
                }
                else
                {
                    Utils.ShowMessage("Die Kassenidentifikationsnummer stimmt nich mit der für Sie hinterlegten überein!");
                }
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex, Name + ".btnClose_Click");
            }
        }

        /// <summary>
        /// Order matters. CreateControls fills the export dates. SetupLayout then restyles every
        /// control, overwriting the designer's label colours. Only after that does
        /// GetFiskaltrustState colour the status labels, so its colours are not overwritten.
        /// </summary>
        private void frmRKSV_Load(object sender, EventArgs e)
        {
            CreateControls();
            SetupLayout();
            GetFiskaltrustState();
            if (GlobalVars.Setting.FONCheck)
            {
                // Init has to come before the three queries below, which all go through _fon.
                _fon.Init();
                GetPosState();
                GetCertState();
                GetLastZeroBillCheck();
            }
            else
            {
                btnCheckLastZero.Visible = false;
            }

        }

        /// <summary>
        /// Centres the form on monitor GlobalVars.MonitorIndex, which must be a valid index into
        /// Screen.AllScreens. Location is set first, then Left and Top replace it, using integer
        /// division. Example: a monitor at Left 1920 with Width 1920 and a form 880 wide gives Left
        /// = 1920 + 960 - 440 = 2440.
        /// </summary>
        private void SetupLayout()
        {
            Screen[] s = Screen.AllScreens;
            this.Location = s[GlobalVars.MonitorIndex].Bounds.Location;
            this.BackColor = GlobalVars.Setting.BackColor;
            this.Left = s[GlobalVars.MonitorIndex].Bounds.Left + s[GlobalVars.MonitorIndex].Bounds.Width / 2 - this.Width / 2;
            this.Top = s[GlobalVars.MonitorIndex].Bounds.Top + s[GlobalVars.MonitorIndex].Bounds.Height / 2 - this.Height / 2;
            SetupControls();
            if (!GlobalVars.Setting.FONCheck)
            {
                btnCheckLastZero.Visible = false;
            }
        }

        /// <summary>
        /// Walks only the form's direct children; nested controls are not visited. Buttons become
        /// flat and get the button colour and font. Labels other than one named lblHeader, and text
        /// boxes, get the default colours and the back colour; they get the form font only if that
        /// font is installed. Combo boxes get the button font. Anything else, such as the date
        /// pickers, gets only back and fore colours.
        /// </summary>
        private void SetupControls()
        {
            //BackColor          
            foreach (Control c1 in this.Controls)
            {
                if (c1 is Button)
                {
                    Button b = (Button)c1;
                    b.ForeColor = GlobalVars.Setting.ButtonForeColor;
                    b.Font = GlobalVars.Setting.ButtonFont;
                    b.FlatStyle = FlatStyle.Flat;
                }
                else
                {
                    if ((c1 is Label && c1.Name != "lblHeader") || c1 is TextBox)
                    {
                        c1.ForeColor = GlobalVars.Setting.DefaultForeColor;
                        if (Utils.FontExists(GlobalVars.Setting.DefaultFormFont.Name))
                        {
                            c1.Font = GlobalVars.Setting.DefaultFormFont;
                        }
                        c1.BackColor = GlobalVars.Setting.BackColor;
                    }
                    else
                    {
                        if (c1 is ComboBox)
                        {
                            c1.ForeColor = GlobalVars.Setting.DefaultForeColor;
                            //set font
                            c1.Font = GlobalVars.Setting.ButtonFont;
                            c1.BackColor = GlobalVars.Setting.BackColor;
                        }
                        else
                        {
                            c1.BackColor = GlobalVars.Setting.BackColor;
                            c1.ForeColor = GlobalVars.Setting.DefaultForeColor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// No ID check and no try/catch. After signing the pending invoices it refreshes the status
        /// and also resets the export date range through CreateControls.
        /// </summary>
        private void btnSignUnsigned_Click(object sender, EventArgs e)
        {
            GlobalVars.Billing.SignAllInvoicesNotSigned();
            GetFiskaltrustState();
            CreateControls();
        }

        /// <summary>
        /// Guarded by the register-ID check and a confirmation dialog. The card state returned by
        /// billing picks the text and colour of lblFiskalTrustState. Any state not listed leaves
        /// the label as it was.
        /// </summary>
        private void btnTestCard_Click(object sender, EventArgs e)
        {
            if (txtPosIdentificationNr.Text == GlobalVars.Setting.PosIdentificationNr)
            {
                if (MessageBox.Show("Beim Testen der Karte wird der Fiskaltrustdienst vom Leser getrennt.\nBitte warten Sie nach dem Testen mindestens eine Minute\nbevor Sie die nächste Rechnung erstellen.\nOder Starten Sie den Fiskaltrust Dienst neu.\nWollen Sie den Test durchführen?", "RKSV",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {

                    classes.FiskalTrust.CardState _cardState;
                    _cardState = GlobalVars.Billing.FiskaltrustCardState();
                    switch (_cardState)
                    {
                        case FiskalTrust.CardState.ServiceNotRunning:
                            lblFiskalTrustState.Text = "Fiskaltrustdienst nicht erreichbar";
                            lblFiskalTrustState.BackColor = Color.Red;
                            break;
                        case FiskalTrust.CardState.NoReaderFound:
                            lblFiskalTrustState.Text = "Es ist kein Leser angeschlossen";
                            lblFiskalTrustState.BackColor = Color.Red;
                            break;
                        case FiskalTrust.CardState.NoCardFound:
                            lblFiskalTrustState.Text = "Es wurde keine Karte im Leser gefunden";
                            lblFiskalTrustState.BackColor = Color.Red;
                            break;
                        case FiskalTrust.CardState.TestsuccessFull:
                            // The serial number shown here comes from the stored settings, not
                            // from the card that was just read.
                            lblFiskalTrustState.Text = "Im Leser wurde eine Karte mit SerienNr.:" + GlobalVars.Setting.SerialNumberOfSignature + " gefunden"; ;
                            lblFiskalTrustState.BackColor = Color.Green;
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                Utils.ShowMessage("Die Kassenidentifikationsnummer stimmt nich mit der für Sie hinterlegten überein!");
            }
        }

        /// <summary>
        /// Both branches set NextMonthlyZeroBill to the first day of the current month; only the
        /// flag value differs, with January getting its own value. Example: today is the 17th, so
        /// AddDays(1 - 17) = AddDays(-16) gives the 1st. CreateMonthlyZeroBill(true) then creates
        /// the receipt. There is no try/catch here.
        /// </summary>
        private void btnMonthlyReport_Click(object sender, EventArgs e)
        {
            if (txtPosIdentificationNr.Text == GlobalVars.Setting.PosIdentificationNr)
            {
                DateTime _dtNow = DateTime.Today;
                if (_dtNow.Month == 1)
                {
                    GlobalVars.Billing.ZeroBillRequired = 0x4154000000000006L;
                    GlobalVars.Billing.NextMonthlyZeroBill = _dtNow.AddDays(1 - DateTime.Today.Day);
                    GlobalVars.Billing.CreateMonthlyZeroBill(true);
                }
                else
                {
                    GlobalVars.Billing.ZeroBillRequired = 0x4154000000000005L;
                    GlobalVars.Billing.NextMonthlyZeroBill = _dtNow.AddDays(1 - DateTime.Today.Day);
                    GlobalVars.Billing.CreateMonthlyZeroBill(true);
                }
                GetFiskaltrustState();
            }
            else
            {
                Utils.ShowMessage("Die Kassenidentifikationsnummer stimmt nich mit der für Sie hinterlegten überein!");
            }
        }

        /// <summary>
        /// Rebuilds both status labels. An exact match with FONStatus.Ok paints the result label
        /// green. Each flag bit found in ZeroBillRequired appends one line and paints it red, so
        /// several pending states give several lines. If the value is neither Ok nor has any tested
        /// bit, the label keeps whatever back colour it had before.
        /// </summary>
        private void GetFiskaltrustState()
        {

            try
            {
                lblFiskalTrustState.Text = "";
                lblLastResult.Text = "Letzter Signatur Status:";
                if (GlobalVars.Billing.FiskalTrustConnected())
                {
                    lblFiskalTrustState.Text = "Der Fiskaltrustdienst ist erreichbar";
                    lblFiskalTrustState.BackColor = Color.Green;
                }
                else
                {
                    lblFiskalTrustState.Text = "Der Fiskaltrustdienst ist nicht erreichbar.\nBelege können nicht signiert werden!";
                    lblFiskalTrustState.BackColor = Color.Red;
                }
                if (GlobalVars.Billing.ZeroBillRequired == Convert.ToInt64(classes.FON.FONStatus.Ok))
                { lblLastResult.BackColor = Color.Green; lblLastResult.Text += "\nOK"; }
                // Each test ANDs ZeroBillRequired with one FONStatus value and counts any non-zero
                // positive result as that state being active.
                if ((GlobalVars.Billing.ZeroBillRequired & Convert.ToInt64(classes.FON.FONStatus.TemporaererAusfall)) > 0)
                {
                    lblLastResult.BackColor = Color.Red;
                    lblLastResult.Text += "\nSSCD temporär ausgefallen";
                }
                if ((GlobalVars.Billing.ZeroBillRequired & Convert.ToInt64(classes.FON.FONStatus.Ausfall)) > 0)
                {
                    lblLastResult.BackColor = Color.Red;
                    lblLastResult.Text += "\nAußer Betrieb";
                }
                if ((GlobalVars.Billing.ZeroBillRequired & Convert.ToInt64(classes.FON.FONStatus.NacherfassungAktiv)) > 0)
                {
                    lblLastResult.BackColor = Color.Red;
                    lblLastResult.Text += "\nNacherfassung aktiv";
                }
                if ((GlobalVars.Billing.ZeroBillRequired & Convert.ToInt64(classes.FON.FONStatus.Monatsbericht)) > 0)
                {
                    lblLastResult.BackColor = Color.Red;
                    lblLastResult.Text += "\nMonatsbericht fällig";
                }
                if ((GlobalVars.Billing.ZeroBillRequired & Convert.ToInt64(classes.FON.FONStatus.Jahresbericht)) > 0)
                {
                    lblLastResult.BackColor = Color.Red;
                    lblLastResult.Text += "\nJahresbericht fällig";
                }
                // SetupControls sets labels to the default fore colour, so white is set again here
                // to stay readable on the red or green background.
                lblLastResult.ForeColor = Color.White;
                lblFiskalTrustState.ForeColor = Color.White;

            }
            catch (Exception Ex)
            {
                Log.LogError(Ex, Name + ".GetFiskalTrustTaste");
            }
        }

        /// <summary>
        /// The default export range runs from 1 Jan 2016 to tomorrow, so receipts from today fall
        /// inside the range.
        /// </summary>
        private void CreateControls()
        {
            dateExportStart.Value = new DateTime(2016, 01, 01);
            dateExportEnd.Value = DateTime.Today.AddDays(1);
        }

        /// <summary>
        /// If the ID matches but the signing service is unreachable, nothing happens and no message
        /// is shown. BackupRKSVJson returns the written file path, or null or empty when there is
        /// none. A path is handed to Process.Start, which opens it with the program associated with
        /// its file type.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                if (txtPosIdentificationNr.Text == GlobalVars.Setting.PosIdentificationNr)
                {
                    if (GlobalVars.Billing.FiskalTrustConnected())
                    {
                        string _fileName = GlobalVars.WebTransfer.BackupRKSVJson(dateExportStart.Value, dateExportEnd.Value);
                        if (!String.IsNullOrEmpty(_fileName))
                        {
                            //if file was transfered > want to open the file 
                            System.Diagnostics.Process.Start(_fileName);
                        }
                    }
                }
                else
                {
                    Utils.ShowMessage("Die Kassenidentifikationsnummer stimmt nich mit der für Sie hinterlegten überein!");
                }
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex, Name + ".btnExport_Click");
            }
        }

        /// <summary>
        /// Skipped when no FON user ID is configured. The stored card serial has its "0x" prefix
        /// removed before the query. A fatal result shows the message on red. Code "0" shows
        /// _fon.ErgebnisStatus on green. Any other code shows the message on yellow.
        /// </summary>
        private void GetCertState()
        {
            try
            {
                if (GlobalVars.Setting.FONUserId.Length > 0)
                {
                    _fe = _fon.SignatureCardState(GlobalVars.Setting.SerialNumberOfSignature.Replace("0x",""));
                    if (_fe.IsFatal)
                    {
                        lblFONStateSEResult.BackColor = Color.Red;
                        lblFONStateSEResult.Text = _fe.Message;
                    }
                    else
                    {
                        if (_fe.Code == "0")
                        {
                            lblFONStateSEResult.BackColor = Color.Green;
                            lblFONStateSEResult.Text = _fon.ErgebnisStatus.ToString();
                        }
                        else
                        {
                            lblFONStateSEResult.BackColor = Color.Yellow;
                            lblFONStateSEResult.Text = _fe.Message;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex, Name + ".GetCertState");
            }

        }
        /// <summary>
        /// Same three-way colouring as GetCertState, but it queries the register's own state using
        /// the stored register ID rather than the typed one.
        /// </summary>
        private void GetPosState()
        {
            try
            {
                if (GlobalVars.Setting.FONUserId.Length > 0)
                {
                    _fe = _fon.PosState(GlobalVars.Setting.PosIdentificationNr);
                    if (_fe.IsFatal)
                    {
                        lblFONStatePOSResult.BackColor = Color.Red;
                        lblFONStatePOSResult.Text = _fe.Message;
                    }
                    else
                    {
                        if (_fe.Code == "0")
                        {
                            lblFONStatePOSResult.BackColor = Color.Green;
                            lblFONStatePOSResult.Text = _fon.ErgebnisStatus.ToString();
                        }
                        else
                        {
                            lblFONStatePOSResult.BackColor = Color.Yellow;
                            lblFONStatePOSResult.Text = _fe.Message;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex, Name + ".GetPosState");
            }
        }

        /// <summary>
        /// Shows only the first row returned by the LastZeroBillCheckResult query: invoice ID,
        /// check time as day.month.year hour:minute in 24-hour form, and the result text. Result
        /// code "0" gives green and any other code red; an empty table gives a yellow notice. If
        /// FONCheckDate is DBNull, Convert throws, the error is logged, and the label keeps the
        /// invoice line already written.
        /// </summary>
        private void GetLastZeroBillCheck()
        {
            try
            {
                DataTable dtFonCheck = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.LastZeroBillCheckResult);
                if (dtFonCheck.Rows.Count > 0)
                {
                    DataRow _row = dtFonCheck.Rows[0];
                    //if some zero Bills exist
                    lblLastCheckResult.Text = "Nullbeleg RechnungNr.: " + _row["ID_Invoice"].ToString();
                    lblLastCheckResult.Text += "\nDatum: " + Convert.ToDateTime(_row["FONCheckDate"]).ToString("dd.MM.yyyy HH:mm");
                    lblLastCheckResult.Text += "\nErgebnis: " + _row["FONCheckResult"].ToString();
                    if (_row["FONCheckResultCode"].ToString() == "0")
                    {
                        lblLastCheckResult.BackColor = System.Drawing.Color.Green;
                    }
                    else
                    {
                        lblLastCheckResult.BackColor = System.Drawing.Color.Red;
                    }
                }
                else
                {
                    lblLastCheckResult.Text = "Es wurde keine autom. Belegprüfung durchgeführt";
                    lblLastCheckResult.BackColor = System.Drawing.Color.Yellow;
                }
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex, Name + ".GetLastZeroBillCheck");
            }

        }

        /// <summary>
        /// Requires the register-ID match. It runs the online check through _fon, then reads the
        /// stored result back from the database so the label shows what was just recorded.
        /// </summary>
        private void btnCheckLastZero_Click(object sender, EventArgs e)
        {
            try
            {
                if (txtPosIdentificationNr.Text == GlobalVars.Setting.PosIdentificationNr)
                {
                    if (_fon != null)
                    {
                        _fon.CheckLastZeroBill();
                        GetLastZeroBillCheck();
                    }
                    else
                    {
                        Utils.ShowMessage("Autom. Belegübermittlung nicht möglich!");
                    }
                }
                else
                {
                    Utils.ShowMessage("Die Kassenidentifikationsnummer stimmt nich mit der für Sie hinterlegten überein!");
                }
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex, Name + ".btnCheckLastZero_Click");
            }
        }
    }
}
