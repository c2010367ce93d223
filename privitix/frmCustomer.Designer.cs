namespace privitix
{
	partial class frmCustomer
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
			this.txtSearch = new System.Windows.Forms.TextBox();
			this.lblSearch = new System.Windows.Forms.Label();
			this.ugCustomer = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.btnCancel = new System.Windows.Forms.Button();
			this.ucNumbers = new touchme.uctouchme();
			this.ucCustomers = new touchme.uctouchme();
			this.btnNewCustomer = new System.Windows.Forms.Button();
			this.btnView = new System.Windows.Forms.Button();
			this.txtSearchAddress = new System.Windows.Forms.TextBox();
			this.txtSearchTelefon = new System.Windows.Forms.TextBox();
			this.lblSearchAddress = new System.Windows.Forms.Label();
			this.lblSearchTelefon = new System.Windows.Forms.Label();
			this.lblNr = new System.Windows.Forms.Label();
			this.txtNr = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.ugCustomer)).BeginInit();
			this.SuspendLayout();
			// 
			// txtSearch
			// 
			this.txtSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtSearch.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.txtSearch.Location = new System.Drawing.Point(83, 10);
			this.txtSearch.Name = "txtSearch";
			this.txtSearch.Size = new System.Drawing.Size(134, 26);
			this.txtSearch.TabIndex = 0;
			this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);
			this.txtSearch.DoubleClick += new System.EventHandler(this.txtSearch_DoubleClick);
			this.txtSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtSearch_KeyDown);
			// 
			// lblSearch
			// 
			this.lblSearch.AutoSize = true;
			this.lblSearch.Location = new System.Drawing.Point(12, 10);
			this.lblSearch.Name = "lblSearch";
			this.lblSearch.Size = new System.Drawing.Size(38, 13);
			this.lblSearch.TabIndex = 1;
			this.lblSearch.Text = "Suche";
			// 
			// ugCustomer
			// 
			this.ugCustomer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			appearance1.BackColor = System.Drawing.SystemColors.Window;
			appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
			this.ugCustomer.DisplayLayout.Appearance = appearance1;
			this.ugCustomer.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ugCustomer.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
			appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
			appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
			appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
			appearance2.BorderColor = System.Drawing.SystemColors.Window;
			this.ugCustomer.DisplayLayout.GroupByBox.Appearance = appearance2;
			appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
			this.ugCustomer.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
			this.ugCustomer.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
			appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
			appearance4.BackColor2 = System.Drawing.SystemColors.Control;
			appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
			appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
			this.ugCustomer.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
			this.ugCustomer.DisplayLayout.MaxColScrollRegions = 1;
			this.ugCustomer.DisplayLayout.MaxRowScrollRegions = 1;
			appearance5.BackColor = System.Drawing.SystemColors.Window;
			appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ugCustomer.DisplayLayout.Override.ActiveCellAppearance = appearance5;
			appearance6.BackColor = System.Drawing.SystemColors.Highlight;
			appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.ugCustomer.DisplayLayout.Override.ActiveRowAppearance = appearance6;
			this.ugCustomer.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
			this.ugCustomer.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
			appearance7.BackColor = System.Drawing.SystemColors.Window;
			this.ugCustomer.DisplayLayout.Override.CardAreaAppearance = appearance7;
			appearance8.BorderColor = System.Drawing.Color.Silver;
			appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
			this.ugCustomer.DisplayLayout.Override.CellAppearance = appearance8;
			this.ugCustomer.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
			this.ugCustomer.DisplayLayout.Override.CellPadding = 0;
			appearance9.BackColor = System.Drawing.SystemColors.Control;
			appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
			appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
			appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
			appearance9.BorderColor = System.Drawing.SystemColors.Window;
			this.ugCustomer.DisplayLayout.Override.GroupByRowAppearance = appearance9;
			appearance10.TextHAlignAsString = "Left";
			this.ugCustomer.DisplayLayout.Override.HeaderAppearance = appearance10;
			this.ugCustomer.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
			this.ugCustomer.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
			appearance11.BackColor = System.Drawing.SystemColors.Window;
			appearance11.BorderColor = System.Drawing.Color.Silver;
			this.ugCustomer.DisplayLayout.Override.RowAppearance = appearance11;
			this.ugCustomer.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
			appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
			this.ugCustomer.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
			this.ugCustomer.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
			this.ugCustomer.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
			this.ugCustomer.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
			this.ugCustomer.Location = new System.Drawing.Point(2, 44);
			this.ugCustomer.Name = "ugCustomer";
			this.ugCustomer.Size = new System.Drawing.Size(653, 181);
			this.ugCustomer.TabIndex = 2;
			this.ugCustomer.Text = "ultraGrid1";
			this.ugCustomer.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugCustomer_InitializeLayout);
			this.ugCustomer.ClickCellButton += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.ugCustomer_ClickCellButton);
			this.ugCustomer.ClickCell += new Infragistics.Win.UltraWinGrid.ClickCellEventHandler(this.ugCustomer_ClickCell);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.Location = new System.Drawing.Point(521, 229);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(133, 50);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "&abbrechen";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// ucNumbers
			// 
			this.ucNumbers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ucNumbers.BackColor = System.Drawing.Color.Snow;
			this.ucNumbers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.ucNumbers.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ucNumbers.ButtonForeColor = System.Drawing.Color.White;
			this.ucNumbers.Columns = ((short)(3));
			this.ucNumbers.ForeColorSub = System.Drawing.Color.White;
			this.ucNumbers.Gap = 5;
			this.ucNumbers.ImageFolder = "";
			this.ucNumbers.Location = new System.Drawing.Point(219, 56);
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
			this.ucNumbers.Size = new System.Drawing.Size(278, 137);
			this.ucNumbers.TabIndex = 46;
			this.ucNumbers.Tag = "5";
			this.ucNumbers.Triangle = 10;
			this.ucNumbers.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucNumbers_Clicked);
			// 
			// ucCustomers
			// 
			this.ucCustomers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ucCustomers.BackColor = System.Drawing.Color.Snow;
			this.ucCustomers.ButtonFont = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ucCustomers.ButtonForeColor = System.Drawing.Color.White;
			this.ucCustomers.Columns = ((short)(3));
			this.ucCustomers.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ucCustomers.ForeColorSub = System.Drawing.Color.White;
			this.ucCustomers.Gap = -1;
			this.ucCustomers.ImageFolder = "";
			this.ucCustomers.Location = new System.Drawing.Point(2, 44);
			this.ucCustomers.MaxFields = 40;
			this.ucCustomers.MaxPosition = 0;
			this.ucCustomers.MouseDownColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
			this.ucCustomers.MouseEvents = true;
			this.ucCustomers.MouseLeaveColor = System.Drawing.Color.Snow;
			this.ucCustomers.MouseUpColor = System.Drawing.Color.Snow;
			this.ucCustomers.Name = "ucCustomers";
			this.ucCustomers.Page = ((short)(0));
			this.ucCustomers.RelativeImageHeigt = 80;
			this.ucCustomers.Rows = ((short)(1));
			this.ucCustomers.Size = new System.Drawing.Size(653, 181);
			this.ucCustomers.TabIndex = 47;
			this.ucCustomers.Triangle = 0;
			this.ucCustomers.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucCustomers_Clicked);
			// 
			// btnNewCustomer
			// 
			this.btnNewCustomer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnNewCustomer.Location = new System.Drawing.Point(377, 229);
			this.btnNewCustomer.Name = "btnNewCustomer";
			this.btnNewCustomer.Size = new System.Drawing.Size(133, 50);
			this.btnNewCustomer.TabIndex = 48;
			this.btnNewCustomer.Text = "&neu";
			this.btnNewCustomer.UseVisualStyleBackColor = true;
			this.btnNewCustomer.Click += new System.EventHandler(this.btnNewCustomer_Click);
			// 
			// btnView
			// 
			this.btnView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnView.Location = new System.Drawing.Point(237, 229);
			this.btnView.Name = "btnView";
			this.btnView.Size = new System.Drawing.Size(133, 50);
			this.btnView.TabIndex = 49;
			this.btnView.Text = "&Liste";
			this.btnView.UseVisualStyleBackColor = true;
			this.btnView.Click += new System.EventHandler(this.btnView_Click);
			// 
			// txtSearchAddress
			// 
			this.txtSearchAddress.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtSearchAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.txtSearchAddress.Location = new System.Drawing.Point(267, 10);
			this.txtSearchAddress.Name = "txtSearchAddress";
			this.txtSearchAddress.Size = new System.Drawing.Size(134, 26);
			this.txtSearchAddress.TabIndex = 1;
			this.txtSearchAddress.TextChanged += new System.EventHandler(this.txtSearchAddress_TextChanged);
			// 
			// txtSearchTelefon
			// 
			this.txtSearchTelefon.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtSearchTelefon.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.txtSearchTelefon.Location = new System.Drawing.Point(474, 10);
			this.txtSearchTelefon.Name = "txtSearchTelefon";
			this.txtSearchTelefon.Size = new System.Drawing.Size(98, 26);
			this.txtSearchTelefon.TabIndex = 2;
			this.txtSearchTelefon.TextChanged += new System.EventHandler(this.txtSearchTelefon_TextChanged);
			// 
			// lblSearchAddress
			// 
			this.lblSearchAddress.AutoSize = true;
			this.lblSearchAddress.Location = new System.Drawing.Point(220, 10);
			this.lblSearchAddress.Name = "lblSearchAddress";
			this.lblSearchAddress.Size = new System.Drawing.Size(21, 13);
			this.lblSearchAddress.TabIndex = 52;
			this.lblSearchAddress.Text = "Ort";
			// 
			// lblSearchTelefon
			// 
			this.lblSearchTelefon.AutoSize = true;
			this.lblSearchTelefon.Location = new System.Drawing.Point(407, 10);
			this.lblSearchTelefon.Name = "lblSearchTelefon";
			this.lblSearchTelefon.Size = new System.Drawing.Size(48, 13);
			this.lblSearchTelefon.TabIndex = 53;
			this.lblSearchTelefon.Text = "Tel/Mob";
			// 
			// lblNr
			// 
			this.lblNr.AutoSize = true;
			this.lblNr.Location = new System.Drawing.Point(580, 9);
			this.lblNr.Name = "lblNr";
			this.lblNr.Size = new System.Drawing.Size(21, 13);
			this.lblNr.TabIndex = 55;
			this.lblNr.Text = "Nr.";
			// 
			// txtNr
			// 
			this.txtNr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtNr.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.txtNr.Location = new System.Drawing.Point(607, 9);
			this.txtNr.Name = "txtNr";
			this.txtNr.Size = new System.Drawing.Size(48, 26);
			this.txtNr.TabIndex = 54;
			this.txtNr.TextChanged += new System.EventHandler(this.txtNr_TextChanged);
			// 
			// frmCustomer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(667, 285);
			this.Controls.Add(this.lblNr);
			this.Controls.Add(this.txtNr);
			this.Controls.Add(this.lblSearchTelefon);
			this.Controls.Add(this.lblSearchAddress);
			this.Controls.Add(this.txtSearchTelefon);
			this.Controls.Add(this.txtSearchAddress);
			this.Controls.Add(this.btnView);
			this.Controls.Add(this.btnNewCustomer);
			this.Controls.Add(this.ucCustomers);
			this.Controls.Add(this.ucNumbers);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.ugCustomer);
			this.Controls.Add(this.lblSearch);
			this.Controls.Add(this.txtSearch);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "frmCustomer";
			this.Text = "frmCustomer";
			this.Load += new System.EventHandler(this.frmCustomer_Load);
			((System.ComponentModel.ISupportInitialize)(this.ugCustomer)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.TextBox txtSearch;
		private System.Windows.Forms.Label lblSearch;
		private Infragistics.Win.UltraWinGrid.UltraGrid ugCustomer;
		private System.Windows.Forms.Button btnCancel;
		private touchme.uctouchme ucNumbers;
		private touchme.uctouchme ucCustomers;
		private System.Windows.Forms.Button btnNewCustomer;
		private System.Windows.Forms.Button btnView;
		private System.Windows.Forms.TextBox txtSearchAddress;
		private System.Windows.Forms.TextBox txtSearchTelefon;
		private System.Windows.Forms.Label lblSearchAddress;
		private System.Windows.Forms.Label lblSearchTelefon;
		private System.Windows.Forms.Label lblNr;
		private System.Windows.Forms.TextBox txtNr;
	}
}
