/*
 * Shows the open tables and customer orders as touch buttons and opens the one chosen. Load places
 * the form on the configured monitor and sizes it from the main form. It then fills ucOpenTables
 * from the database and either opens a preset order through SelectTable or calls CreateButtons,
 * and in both cases it adds the rebate buttons last. A tap on ucOpenTables stores the chosen table
 * or customer in the public fields and then calls SelectTable.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DataSetHelper;
using privitix.classes;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;

namespace privitix
{
	public partial class frmOpenTables : System.Windows.Forms.Form
	{
		/// <summary>
		/// A caller can set the table or customer before showing the form; Load reads them to open
		/// that order directly.
		/// </summary>
		public int CurrentTableNr;
		/// <summary>
		/// Zeroed on every tap on ucOpenTables, so a chair number never carries over from an
		/// earlier selection.
		/// </summary>
		public int CurrentChairNr;
		public int CurrentCustomer;
		/// <summary>
		/// Set to true after a customer button is tapped and to false after a table button; Load
		/// checks only CurrentTableNr and CurrentCustomer, not this flag.
		/// </summary>
		public bool CustomerSelected;
		public bool DoBilling;
		public bool DoCancelling;
		private int TransferCustomerId;
		private int TransferTableNr;
		private int TransferChairNr;
		private privitix.classes.entity.Sale _sale;
		public decimal TotalOnTable;
		public int PiecesOnTable;
		/// <summary>
		/// Each TBLSELL_ summary name has a TBLSELECTION_ counterpart whose value is the same name
		/// with the prefix Sel, one pair each for order date, menu, user and chair.
		/// </summary>
		private const string TMPSELL_TABLENAME = "tmpSell";
		private const string TMPSELECTION_TABLENAME = "tmpSelection";
        private const string TBLSELL_ORDERDATESUMMARY = "OrderDateSummary";
        private const string TBLSELL_MENUESUMMARY = "MenueSummary";
        private const string TBLSELL_USERSUMMARY = "UserSummary";
        private const string TBLSELL_CHAIRSUMMARY = "ChairSummary";
		private const string TBLSELECTION_ORDERDATESUMMARY = "SelOrderDateSummary";
        private const string TBLSELECTION_MENUESUMMARY = "SelMenueSummary";
        private const string TBLSELECTION_USERSUMMARY = "SelUserSummary";
		private const string TBLSELECTION_CHAIRSUMMARY = "SelChairSummary";
		public System.Data.DataSet dsTables = new DataSet();
		public string TableDescription = "";
		private string TableOpener = "";
		private string TransferDescription = "";
		public privitix.classes.Billing.BookCategory CurrentBook = privitix.classes.Billing.BookCategory.GetAll;
		private ViewCategory CurrentView = ViewCategory.Single;
		decimal rebate;
		private touchme.uctouchme ucOpenTables;
		private DataSetHelper.DataSetHelper dsHelper;
		private UltraGrid ugtSell;
		private System.ComponentModel.Container components;
		private touchme.uctouchme ucButtons;
		private System.Windows.Forms.Label lblCurrentTable;
		private System.Windows.Forms.Panel pnlCurrent;
		private System.Windows.Forms.Panel pnlSelection;
		private System.Windows.Forms.Label lblSelected;
		private UltraGrid ugtSelect;
		privitix.classes.Printing m_tableprint = new privitix.classes.Printing();
		private const string CSTR_IMAGEPATH = "\\Images\\";
		private System.Windows.Forms.Label lblHeader;
		private int GridButtonWidth;
		private touchme.uctouchme ucEGRebate;
		private System.Windows.Forms.Panel pnlProgress;
		private System.Windows.Forms.ProgressBar progressMove;
		private System.Windows.Forms.Label lblProcess;
		/// <summary>
		/// Keys for the move buttons: single pieces, all pieces, and all pieces grouped by menu,
		/// order, user or chair.
		/// </summary>
		private const string BTN_PIECES = "btnMovePieces";
		private const string BTN_ALLPIECES = "btnMoveAllPieces";
		private const string BTN_ALLMENUEPIECES = "btnMoveAllMenuePieces";
		private const string BTN_ALLORDERPIECES = "btnMoveAllOrderPieces";
		private const string BTN_ALLUSERPIECES = "btnMoveAllUserPieces";
        private const string BTN_ALLCHAIRPIECES = "btnMoveAllChairPieces";
		private const string BTN_TMPSALE_DEL_KEY = "btnDel";

		public frmOpenTables()
		{
			// Attaches the Load handler along with the controls, so public fields set after
			// construction and before the form is shown are in place when Load runs.
			InitializeComponent();
		}
		protected override void Dispose( bool disposing )
		{
			// The components container is disposed only on the explicit Dispose path; the
			// finalizer path goes straight to the base class.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            this.ugtSell = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.lblCurrentTable = new System.Windows.Forms.Label();
            this.pnlCurrent = new System.Windows.Forms.Panel();
            this.pnlSelection = new System.Windows.Forms.Panel();
            this.lblHeader = new System.Windows.Forms.Label();
            this.lblSelected = new System.Windows.Forms.Label();
            this.ugtSelect = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ucEGRebate = new touchme.uctouchme();
            this.ucButtons = new touchme.uctouchme();
            this.ucOpenTables = new touchme.uctouchme();
            this.pnlProgress = new System.Windows.Forms.Panel();
            this.lblProcess = new System.Windows.Forms.Label();
            this.progressMove = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.ugtSell)).BeginInit();
            this.pnlCurrent.SuspendLayout();
            this.pnlSelection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ugtSelect)).BeginInit();
            this.pnlProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // ugtSell
            // 
            this.ugtSell.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ugtSell.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ugtSell.Location = new System.Drawing.Point(0, 50);
            this.ugtSell.Name = "ugtSell";
            this.ugtSell.Size = new System.Drawing.Size(1000, 450);
            this.ugtSell.TabIndex = 4;
            this.ugtSell.UpdateMode = Infragistics.Win.UltraWinGrid.UpdateMode.OnUpdate;
            this.ugtSell.InitializeRow += ugtSell_InitializeRow;
            this.ugtSell.ClickCellButton += ugtSell_ClickCellButton;
            this.ugtSell.ClickCell += ugtSell_ClickCell;
            // 
            // lblCurrentTable
            // 
            this.lblCurrentTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCurrentTable.Location = new System.Drawing.Point(0, 0);
            this.lblCurrentTable.Name = "lblCurrentTable";
            this.lblCurrentTable.Size = new System.Drawing.Size(1000, 50);
            this.lblCurrentTable.TabIndex = 16;
            this.lblCurrentTable.Text = "Tisch auswählen";
            this.lblCurrentTable.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlCurrent
            // 
            this.pnlCurrent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlCurrent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlCurrent.Controls.Add(this.lblCurrentTable);
            this.pnlCurrent.Controls.Add(this.ugtSell);
            this.pnlCurrent.Location = new System.Drawing.Point(0, 0);
            this.pnlCurrent.Name = "pnlCurrent";
            this.pnlCurrent.Size = new System.Drawing.Size(1000, 500);
            this.pnlCurrent.TabIndex = 17;
            this.pnlCurrent.Visible = false;
            // 
            // pnlSelection
            // 
            this.pnlSelection.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSelection.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(128)));
            this.pnlSelection.Controls.Add(this.lblHeader);
            this.pnlSelection.Controls.Add(this.lblSelected);
            this.pnlSelection.Controls.Add(this.ugtSelect);
            this.pnlSelection.Location = new System.Drawing.Point(500, 0);
            this.pnlSelection.Name = "pnlSelection";
            this.pnlSelection.Size = new System.Drawing.Size(500, 500);
            this.pnlSelection.TabIndex = 17;
            this.pnlSelection.Visible = false;
            // 
            // lblHeader
            // 
            this.lblHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblHeader.Location = new System.Drawing.Point(-499, 0);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(1000, 50);
            this.lblHeader.TabIndex = 17;
            this.lblHeader.Text = "Offen";
            this.lblHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblHeader.Click += lblHeader_Click;
            // 
            // lblSelected
            // 
            this.lblSelected.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSelected.BackColor = System.Drawing.SystemColors.Control;
            this.lblSelected.Location = new System.Drawing.Point(0, 0);
            this.lblSelected.Name = "lblSelected";
            this.lblSelected.Size = new System.Drawing.Size(500, 50);
            this.lblSelected.TabIndex = 1;
            this.lblSelected.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ugtSelect
            // 
            this.ugtSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance5.BackColor = System.Drawing.SystemColors.Window;
            appearance5.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.ugtSelect.DisplayLayout.Appearance = appearance5;
            this.ugtSelect.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ugtSelect.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance1.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance1.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance1.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance1.BorderColor = System.Drawing.SystemColors.Window;
            this.ugtSelect.DisplayLayout.GroupByBox.Appearance = appearance1;
            appearance14.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugtSelect.DisplayLayout.GroupByBox.BandLabelAppearance = appearance14;
            this.ugtSelect.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance6.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance6.BackColor2 = System.Drawing.SystemColors.Control;
            appearance6.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance6.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugtSelect.DisplayLayout.GroupByBox.PromptAppearance = appearance6;
            this.ugtSelect.DisplayLayout.MaxColScrollRegions = 1;
            this.ugtSelect.DisplayLayout.MaxRowScrollRegions = 1;
            appearance13.BackColor = System.Drawing.SystemColors.Window;
            appearance13.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ugtSelect.DisplayLayout.Override.ActiveCellAppearance = appearance13;
            appearance16.BackColor = System.Drawing.SystemColors.Highlight;
            appearance16.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ugtSelect.DisplayLayout.Override.ActiveRowAppearance = appearance16;
            this.ugtSelect.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ugtSelect.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance2.BackColor = System.Drawing.SystemColors.Window;
            this.ugtSelect.DisplayLayout.Override.CardAreaAppearance = appearance2;
            appearance17.BorderColor = System.Drawing.Color.Silver;
            appearance17.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.ugtSelect.DisplayLayout.Override.CellAppearance = appearance17;
            this.ugtSelect.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.ugtSelect.DisplayLayout.Override.CellPadding = 0;
            appearance25.BackColor = System.Drawing.SystemColors.Control;
            appearance25.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance25.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance25.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance25.BorderColor = System.Drawing.SystemColors.Window;
            this.ugtSelect.DisplayLayout.Override.GroupByRowAppearance = appearance25;
            appearance4.TextHAlignAsString = "Left";
            this.ugtSelect.DisplayLayout.Override.HeaderAppearance = appearance4;
            this.ugtSelect.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ugtSelect.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance11.BackColor = System.Drawing.SystemColors.Window;
            appearance11.BorderColor = System.Drawing.Color.Silver;
            this.ugtSelect.DisplayLayout.Override.RowAppearance = appearance11;
            this.ugtSelect.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance15.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ugtSelect.DisplayLayout.Override.TemplateAddRowAppearance = appearance15;
            this.ugtSelect.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ugtSelect.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ugtSelect.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.ugtSelect.Location = new System.Drawing.Point(0, 50);
            this.ugtSelect.Name = "ugtSelect";
            this.ugtSelect.Size = new System.Drawing.Size(500, 450);
            this.ugtSelect.TabIndex = 0;
            this.ugtSelect.InitializeRow += ugtSelect_InitializeRow;
            this.ugtSelect.ClickCellButton += ugtSelect_ClickCellButton;
            this.ugtSelect.ClickCell += ugtSelect_ClickCell;
            // 
            // ucEGRebate
            // 
            this.ucEGRebate.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.ucEGRebate.BackColor = System.Drawing.Color.LightBlue;
            this.ucEGRebate.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucEGRebate.ButtonForeColor = System.Drawing.Color.White;
            this.ucEGRebate.Columns = ((short)(1));
            this.ucEGRebate.Font = new System.Drawing.Font("Verdana", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucEGRebate.ForeColorSub = System.Drawing.Color.White;
            this.ucEGRebate.Gap = 0;
            this.ucEGRebate.ImageFolder = "";
            this.ucEGRebate.Location = new System.Drawing.Point(248, 537);
            this.ucEGRebate.MaxFields = 40;
            this.ucEGRebate.MaxPosition = ((short)(0));
            this.ucEGRebate.MouseDownColor = System.Drawing.Color.Red;
            this.ucEGRebate.MouseEvents = true;
            this.ucEGRebate.MouseLeaveColor = System.Drawing.Color.Red;
            this.ucEGRebate.MouseUpColor = System.Drawing.Color.Red;
            this.ucEGRebate.Name = "ucEGRebate";
            this.ucEGRebate.Page = ((short)(0));
            this.ucEGRebate.RelativeImageHeigt = ((short)(80));
            this.ucEGRebate.Rows = ((short)(1));
            this.ucEGRebate.Size = new System.Drawing.Size(497, 51);
            this.ucEGRebate.TabIndex = 30;
            this.ucEGRebate.Triangle = ((short)(0));
            this.ucEGRebate.Visible = false;
            this.ucEGRebate.Clicked +=  ucEGRebate_Clicked;
            // 
            // ucButtons
            // 
            this.ucButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucButtons.BackColor = System.Drawing.Color.Snow;
            this.ucButtons.ButtonFont = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucButtons.ButtonForeColor = System.Drawing.Color.White;
            this.ucButtons.Columns = ((short)(3));
            this.ucButtons.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucButtons.ForeColorSub = System.Drawing.Color.White;
            this.ucButtons.Gap = ((short)(-1));
            this.ucButtons.ImageFolder = "";
            this.ucButtons.Location = new System.Drawing.Point(0, 500);
            this.ucButtons.MaxFields = 40;
            this.ucButtons.MaxPosition = ((short)(0));
            this.ucButtons.MouseDownColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(0)));
            this.ucButtons.MouseEvents = true;
            this.ucButtons.MouseLeaveColor = System.Drawing.Color.Snow;
            this.ucButtons.MouseUpColor = System.Drawing.Color.Snow;
            this.ucButtons.Name = "ucButtons";
            this.ucButtons.Page = ((short)(0));
            this.ucButtons.RelativeImageHeigt = ((short)(80));
            this.ucButtons.Rows = ((short)(1));
            this.ucButtons.Size = new System.Drawing.Size(1000, 100);
            this.ucButtons.TabIndex = 15;
            this.ucButtons.Triangle = ((short)(0));
            this.ucButtons.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucButtons_Clicked);
            // 
            // ucOpenTables
            // 
            this.ucOpenTables.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucOpenTables.AutoScroll = true;
            this.ucOpenTables.BackColor = System.Drawing.Color.Snow;
            this.ucOpenTables.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucOpenTables.ButtonForeColor = System.Drawing.Color.White;
            this.ucOpenTables.Columns = ((short)(4));
            this.ucOpenTables.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucOpenTables.ForeColorSub = System.Drawing.Color.White;
            this.ucOpenTables.Gap = ((short)(-1));
            this.ucOpenTables.ImageFolder = "";
            this.ucOpenTables.Location = new System.Drawing.Point(0, 50);
            this.ucOpenTables.MaxFields = 40;
            this.ucOpenTables.MaxPosition = ((short)(0));
            this.ucOpenTables.MouseDownColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(192)));
            this.ucOpenTables.MouseEvents = true;
            this.ucOpenTables.MouseLeaveColor = System.Drawing.Color.Maroon;
            this.ucOpenTables.MouseUpColor = System.Drawing.Color.Pink;
            this.ucOpenTables.Name = "ucOpenTables";
            this.ucOpenTables.Page = ((short)(0));
            this.ucOpenTables.RelativeImageHeigt = ((short)(80));
            this.ucOpenTables.Rows = ((short)(6));
            this.ucOpenTables.Size = new System.Drawing.Size(1000, 500);
            this.ucOpenTables.TabIndex = 0;
            this.ucOpenTables.Triangle = ((short)(0));
            this.ucOpenTables.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucOpenTables_Clicked);
            // 
            // pnlProgress
            // 
            this.pnlProgress.BackColor = System.Drawing.Color.White;
            this.pnlProgress.Controls.Add(this.progressMove);
            this.pnlProgress.Controls.Add(this.lblProcess);
            this.pnlProgress.Location = new System.Drawing.Point(12, 521);
            this.pnlProgress.Name = "pnlProgress";
            this.pnlProgress.Size = new System.Drawing.Size(653, 142);
            this.pnlProgress.TabIndex = 17;
            // 
            // lblProcess
            // 
            this.lblProcess.Location = new System.Drawing.Point(8, 10);
            this.lblProcess.Name = "lblProcess";
            this.lblProcess.Size = new System.Drawing.Size(641, 56);
            this.lblProcess.TabIndex = 0;
            this.lblProcess.Text = "Produkte werden übernommen";
            // 
            // progressMove
            // 
            this.progressMove.Location = new System.Drawing.Point(3, 69);
            this.progressMove.Name = "progressMove";
            this.progressMove.Size = new System.Drawing.Size(646, 52);
            this.progressMove.TabIndex = 1;
            // 
            // frmOpenTables
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.ControlBox = false;
            this.Controls.Add(this.pnlProgress);
            this.Controls.Add(this.ucEGRebate);
            this.Controls.Add(this.pnlCurrent);
            this.Controls.Add(this.ucButtons);
            this.Controls.Add(this.ucOpenTables);
            this.Controls.Add(this.pnlSelection);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmOpenTables";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "offene Tische";
            this.Load += frmOpenTables_Load;
            ((System.ComponentModel.ISupportInitialize)(this.ugtSell)).EndInit();
            this.pnlCurrent.ResumeLayout(false);
            this.pnlSelection.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ugtSelect)).EndInit();
            this.pnlProgress.ResumeLayout(false);
            this.ResumeLayout(false);
		}
		#endregion

        private void frmOpenTables_Load(object sender, System.EventArgs e)
        {
            try
            {
                // A MonitorIndex past the last screen throws here, so the catch below logs it and
                // the rest of the setup is skipped.
                this.Location = Screen.AllScreens[GlobalVars.MonitorIndex].Bounds.Location;
                this.Left = Screen.AllScreens[GlobalVars.MonitorIndex].Bounds.Left;
                this.Top = Screen.AllScreens[GlobalVars.MonitorIndex].Bounds.Top;
                // The form is 10 wider and 20 taller than the main form size, so a main width of
                // 1000 gives the 1010 that the rebate strip below is halved from.
                this.Width = GlobalVars.MainFormWidth + 10;
                this.Height = GlobalVars.MainFormHeight + 20;
                this.BackColor = GlobalVars.Setting.BackColor;
                this.SetupControls();
                // The rebate strip covers the top right half of the form. With a form width of
                // 1010 it starts at x 505 and is 505 wide.
                ucEGRebate.Top = 0;
                ucEGRebate.Left = this.Width / 2;
                ucEGRebate.Width = this.Width / 2;
                GlobalVars.DataBase.EmptyButtons();
                int lintTablesCount = GlobalVars.SQLCommand.DistinctOpenTableCount;
                this.ucOpenTables.CreateButtons(GlobalVars.DataBase.OpenTables());
                // Both operands are always evaluated because | does not short-circuit. A caller
                // that presets a table or customer skips the overview and opens that order
                // directly.
                if ((this.CurrentTableNr > 0) | (this.CurrentCustomer > 0))
                {
                    this.SelectTable();
                }

                else
                {
                    this.CreateButtons();
                }

                // Runs after either branch, so the rebate buttons are built whether the form
                // opened an order directly or shows the overview.
                this.CreateRebateButtons();
            }

            catch (System.Exception ex)
            {
                // The form stays open in whatever state the failing step left it.
                Log.LogError(ex, this.Name + ".frmOpenTables_Load", true);
            }
        }

        private void ucOpenTables_Clicked(object sender, touchme.ClickedEventArgs e)
        {
            // Every tap counts as activity for the lock timer.
            GlobalVars.Locking.ResetLockTimer();
            // Replace swaps every occurrence of the marker, so "<Customer/>X" is shown as "Kunde:
            // X". Table and chair are zeroed so that only CurrentCustomer identifies the order.
            if (e.CurrentTag.StartsWith("<Customer/>"))
            {
                this.CustomerSelected = true;
                this.TableDescription = e.CurrentTag.Replace("<Customer/>", "Kunde: ");
                this.lblCurrentTable.Text = this.TableDescription;
                this.CurrentTableNr = 0;
                this.CurrentChairNr = 0;
                this.CurrentCustomer = e.IDClicked;
                // Only the customer path clears TableOpener, and a table tap leaves the previous
                // value in place.
                this.TableOpener = "";
            }

            else
            {
                // CustomerSelected, not CurrentCustomer, marks this as a table order.
                this.CustomerSelected = false;
                // The label and the description differ here: a tag of "12" shows "Tisch: 12",
                // while TableDescription keeps just "12". The customer path instead stores the
                // prefixed text in both.
                this.lblCurrentTable.Text = "Tisch: " + e.CurrentTag;
                this.CurrentTableNr = e.IDClicked;
                this.CurrentChairNr = 0;
                this.TableDescription = e.CurrentTag;
            }

            // Both branches reach this call only after all the fields are set, so SelectTable sees
            // the new table or customer and not the old one.
            this.SelectTable();
        }
    }
}
