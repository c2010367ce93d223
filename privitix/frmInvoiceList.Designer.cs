namespace privitix
{
    partial class frmInvoiceList
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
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
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance34 = new Infragistics.Win.Appearance();
            this.cbPaymentCategory = new System.Windows.Forms.ComboBox();
            this.cbContact = new System.Windows.Forms.ComboBox();
            this.dtStartDate = new System.Windows.Forms.DateTimePicker();
            this.dtEndDate = new System.Windows.Forms.DateTimePicker();
            this.ugSold = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.btnListInvoices = new System.Windows.Forms.Button();
            this.ugInvoiceList = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.btnAll = new System.Windows.Forms.Button();
            this.btnCreateInvoiceCol = new System.Windows.Forms.Button();
            this.cbPaymentCategoryIS = new System.Windows.Forms.ComboBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.ugPayments = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.pnlFooter = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.ugSold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ugInvoiceList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ugPayments)).BeginInit();
            this.pnlFooter.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbPaymentCategory
            // 
            this.cbPaymentCategory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cbPaymentCategory.Font = new System.Drawing.Font("Verdana", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbPaymentCategory.FormattingEnabled = true;
            this.cbPaymentCategory.Location = new System.Drawing.Point(416, 15);
            this.cbPaymentCategory.Margin = new System.Windows.Forms.Padding(4);
            this.cbPaymentCategory.Name = "cbPaymentCategory";
            this.cbPaymentCategory.Size = new System.Drawing.Size(233, 40);
            this.cbPaymentCategory.TabIndex = 43;
            // 
            // cbContact
            // 
            this.cbContact.Font = new System.Drawing.Font("Verdana", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbContact.FormattingEnabled = true;
            this.cbContact.Location = new System.Drawing.Point(10, 15);
            this.cbContact.Margin = new System.Windows.Forms.Padding(4);
            this.cbContact.Name = "cbContact";
            this.cbContact.Size = new System.Drawing.Size(396, 40);
            this.cbContact.TabIndex = 42;
            // 
            // dtStartDate
            // 
            this.dtStartDate.CustomFormat = "dd.MM.yy";
            this.dtStartDate.Font = new System.Drawing.Font("Verdana", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dtStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtStartDate.Location = new System.Drawing.Point(10, 78);
            this.dtStartDate.Margin = new System.Windows.Forms.Padding(4);
            this.dtStartDate.MinDate = new System.DateTime(2013, 3, 25, 0, 0, 0, 0);
            this.dtStartDate.Name = "dtStartDate";
            this.dtStartDate.Size = new System.Drawing.Size(194, 39);
            this.dtStartDate.TabIndex = 41;
            // 
            // dtEndDate
            // 
            this.dtEndDate.CustomFormat = "dd.MM.yy";
            this.dtEndDate.Font = new System.Drawing.Font("Verdana", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dtEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtEndDate.Location = new System.Drawing.Point(212, 78);
            this.dtEndDate.Margin = new System.Windows.Forms.Padding(4);
            this.dtEndDate.MinDate = new System.DateTime(2013, 3, 25, 0, 0, 0, 0);
            this.dtEndDate.Name = "dtEndDate";
            this.dtEndDate.Size = new System.Drawing.Size(194, 39);
            this.dtEndDate.TabIndex = 44;
            // 
            // ugSold
            // 
            this.ugSold.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            appearance1.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance1.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance1.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance1.BorderColor = System.Drawing.SystemColors.Window;
            this.ugSold.DisplayLayout.GroupByBox.Appearance = appearance1;
            appearance2.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugSold.DisplayLayout.GroupByBox.BandLabelAppearance = appearance2;
            this.ugSold.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ugSold.DisplayLayout.GroupByBox.Hidden = true;
            appearance3.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance3.BackColor2 = System.Drawing.SystemColors.Control;
            appearance3.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugSold.DisplayLayout.GroupByBox.PromptAppearance = appearance3;
            this.ugSold.DisplayLayout.MaxColScrollRegions = 1;
            this.ugSold.DisplayLayout.MaxRowScrollRegions = 1;
            appearance4.BackColor = System.Drawing.SystemColors.Window;
            appearance4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ugSold.DisplayLayout.Override.ActiveCellAppearance = appearance4;
            appearance5.BackColor = System.Drawing.SystemColors.Highlight;
            appearance5.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ugSold.DisplayLayout.Override.ActiveRowAppearance = appearance5;
            this.ugSold.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ugSold.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance6.BackColor = System.Drawing.SystemColors.Window;
            this.ugSold.DisplayLayout.Override.CardAreaAppearance = appearance6;
            appearance7.BorderColor = System.Drawing.Color.Silver;
            appearance7.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.ugSold.DisplayLayout.Override.CellAppearance = appearance7;
            this.ugSold.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.ugSold.DisplayLayout.Override.CellPadding = 0;
            appearance8.BackColor = System.Drawing.SystemColors.Control;
            appearance8.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance8.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance8.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance8.BorderColor = System.Drawing.SystemColors.Window;
            this.ugSold.DisplayLayout.Override.GroupByRowAppearance = appearance8;
            appearance9.TextHAlignAsString = "Left";
            this.ugSold.DisplayLayout.Override.HeaderAppearance = appearance9;
            this.ugSold.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ugSold.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance10.BackColor = System.Drawing.SystemColors.Window;
            appearance10.BorderColor = System.Drawing.Color.Silver;
            this.ugSold.DisplayLayout.Override.RowAppearance = appearance10;
            this.ugSold.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance11.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ugSold.DisplayLayout.Override.TemplateAddRowAppearance = appearance11;
            this.ugSold.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ugSold.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ugSold.Location = new System.Drawing.Point(658, 15);
            this.ugSold.Margin = new System.Windows.Forms.Padding(4);
            this.ugSold.Name = "ugSold";
            this.ugSold.Size = new System.Drawing.Size(426, 153);
            this.ugSold.TabIndex = 46;
            this.ugSold.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugSold_InitializeLayout);
            // 
            // btnListInvoices
            // 
            this.btnListInvoices.Location = new System.Drawing.Point(415, 74);
            this.btnListInvoices.Margin = new System.Windows.Forms.Padding(4);
            this.btnListInvoices.Name = "btnListInvoices";
            this.btnListInvoices.Size = new System.Drawing.Size(234, 49);
            this.btnListInvoices.TabIndex = 47;
            this.btnListInvoices.Text = "Rechnung laden";
            this.btnListInvoices.UseVisualStyleBackColor = true;
            this.btnListInvoices.Click += new System.EventHandler(this.btnListInvoices_Click);
            // 
            // ugInvoiceList
            // 
            this.ugInvoiceList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance12.BackColor = System.Drawing.SystemColors.Window;
            appearance12.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.ugInvoiceList.DisplayLayout.Appearance = appearance12;
            this.ugInvoiceList.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ugInvoiceList.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance13.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance13.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance13.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance13.BorderColor = System.Drawing.SystemColors.Window;
            this.ugInvoiceList.DisplayLayout.GroupByBox.Appearance = appearance13;
            appearance14.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugInvoiceList.DisplayLayout.GroupByBox.BandLabelAppearance = appearance14;
            this.ugInvoiceList.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance15.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance15.BackColor2 = System.Drawing.SystemColors.Control;
            appearance15.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance15.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugInvoiceList.DisplayLayout.GroupByBox.PromptAppearance = appearance15;
            this.ugInvoiceList.DisplayLayout.MaxColScrollRegions = 1;
            this.ugInvoiceList.DisplayLayout.MaxRowScrollRegions = 1;
            appearance16.BackColor = System.Drawing.SystemColors.Window;
            appearance16.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ugInvoiceList.DisplayLayout.Override.ActiveCellAppearance = appearance16;
            appearance17.BackColor = System.Drawing.SystemColors.Highlight;
            appearance17.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ugInvoiceList.DisplayLayout.Override.ActiveRowAppearance = appearance17;
            this.ugInvoiceList.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ugInvoiceList.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance18.BackColor = System.Drawing.SystemColors.Window;
            this.ugInvoiceList.DisplayLayout.Override.CardAreaAppearance = appearance18;
            appearance19.BorderColor = System.Drawing.Color.Silver;
            appearance19.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.ugInvoiceList.DisplayLayout.Override.CellAppearance = appearance19;
            this.ugInvoiceList.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.ugInvoiceList.DisplayLayout.Override.CellPadding = 0;
            appearance20.BackColor = System.Drawing.SystemColors.Control;
            appearance20.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance20.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance20.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance20.BorderColor = System.Drawing.SystemColors.Window;
            this.ugInvoiceList.DisplayLayout.Override.GroupByRowAppearance = appearance20;
            appearance21.TextHAlignAsString = "Left";
            this.ugInvoiceList.DisplayLayout.Override.HeaderAppearance = appearance21;
            this.ugInvoiceList.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ugInvoiceList.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance22.BackColor = System.Drawing.SystemColors.Window;
            appearance22.BorderColor = System.Drawing.Color.Silver;
            this.ugInvoiceList.DisplayLayout.Override.RowAppearance = appearance22;
            this.ugInvoiceList.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance23.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ugInvoiceList.DisplayLayout.Override.TemplateAddRowAppearance = appearance23;
            this.ugInvoiceList.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ugInvoiceList.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ugInvoiceList.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            this.ugInvoiceList.Location = new System.Drawing.Point(10, 130);
            this.ugInvoiceList.Margin = new System.Windows.Forms.Padding(4);
            this.ugInvoiceList.Name = "ugInvoiceList";
            this.ugInvoiceList.Size = new System.Drawing.Size(640, 285);
            this.ugInvoiceList.TabIndex = 48;
            this.ugInvoiceList.Text = "ultraGrid1";
            this.ugInvoiceList.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugInvoiceList_InitializeLayout);
            this.ugInvoiceList.AfterRowActivate += new System.EventHandler(this.ugInvoiceList_AfterRowActivate);
            this.ugInvoiceList.ClickCell += new Infragistics.Win.UltraWinGrid.ClickCellEventHandler(this.ugInvoiceList_ClickCell);
            // 
            // btnAll
            // 
            this.btnAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAll.Location = new System.Drawing.Point(159, 0);
            this.btnAll.Margin = new System.Windows.Forms.Padding(4);
            this.btnAll.Name = "btnAll";
            this.btnAll.Size = new System.Drawing.Size(206, 84);
            this.btnAll.TabIndex = 49;
            this.btnAll.Text = "alle markieren";
            this.btnAll.UseVisualStyleBackColor = true;
            this.btnAll.Click += new System.EventHandler(this.btnAll_Click);
            // 
            // btnCreateInvoiceCol
            // 
            this.btnCreateInvoiceCol.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCreateInvoiceCol.Location = new System.Drawing.Point(750, 4);
            this.btnCreateInvoiceCol.Margin = new System.Windows.Forms.Padding(4);
            this.btnCreateInvoiceCol.Name = "btnCreateInvoiceCol";
            this.btnCreateInvoiceCol.Size = new System.Drawing.Size(311, 82);
            this.btnCreateInvoiceCol.TabIndex = 50;
            this.btnCreateInvoiceCol.Text = "Sammelrng. erstellen";
            this.btnCreateInvoiceCol.UseVisualStyleBackColor = true;
            this.btnCreateInvoiceCol.Click += new System.EventHandler(this.btnCreateInvoiceCol_Click);
            // 
            // cbPaymentCategoryIS
            // 
            this.cbPaymentCategoryIS.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbPaymentCategoryIS.Font = new System.Drawing.Font("Verdana", 20.25F);
            this.cbPaymentCategoryIS.FormattingEnabled = true;
            this.cbPaymentCategoryIS.Location = new System.Drawing.Point(373, 33);
            this.cbPaymentCategoryIS.Margin = new System.Windows.Forms.Padding(4);
            this.cbPaymentCategoryIS.Name = "cbPaymentCategoryIS";
            this.cbPaymentCategoryIS.Size = new System.Drawing.Size(369, 49);
            this.cbPaymentCategoryIS.TabIndex = 51;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCancel.Location = new System.Drawing.Point(0, 0);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(147, 82);
            this.btnCancel.TabIndex = 52;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ugPayments
            // 
            this.ugPayments.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            appearance24.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance24.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance24.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance24.BorderColor = System.Drawing.SystemColors.Window;
            this.ugPayments.DisplayLayout.GroupByBox.Appearance = appearance24;
            appearance25.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugPayments.DisplayLayout.GroupByBox.BandLabelAppearance = appearance25;
            this.ugPayments.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ugPayments.DisplayLayout.GroupByBox.Hidden = true;
            appearance26.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance26.BackColor2 = System.Drawing.SystemColors.Control;
            appearance26.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance26.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugPayments.DisplayLayout.GroupByBox.PromptAppearance = appearance26;
            this.ugPayments.DisplayLayout.MaxColScrollRegions = 1;
            this.ugPayments.DisplayLayout.MaxRowScrollRegions = 1;
            appearance27.BackColor = System.Drawing.SystemColors.Window;
            appearance27.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ugPayments.DisplayLayout.Override.ActiveCellAppearance = appearance27;
            appearance28.BackColor = System.Drawing.SystemColors.Highlight;
            appearance28.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ugPayments.DisplayLayout.Override.ActiveRowAppearance = appearance28;
            this.ugPayments.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ugPayments.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance29.BackColor = System.Drawing.SystemColors.Window;
            this.ugPayments.DisplayLayout.Override.CardAreaAppearance = appearance29;
            appearance30.BorderColor = System.Drawing.Color.Silver;
            appearance30.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.ugPayments.DisplayLayout.Override.CellAppearance = appearance30;
            this.ugPayments.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.ugPayments.DisplayLayout.Override.CellPadding = 0;
            appearance31.BackColor = System.Drawing.SystemColors.Control;
            appearance31.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance31.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance31.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance31.BorderColor = System.Drawing.SystemColors.Window;
            this.ugPayments.DisplayLayout.Override.GroupByRowAppearance = appearance31;
            appearance32.TextHAlignAsString = "Left";
            this.ugPayments.DisplayLayout.Override.HeaderAppearance = appearance32;
            this.ugPayments.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ugPayments.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance33.BackColor = System.Drawing.SystemColors.Window;
            appearance33.BorderColor = System.Drawing.Color.Silver;
            this.ugPayments.DisplayLayout.Override.RowAppearance = appearance33;
            this.ugPayments.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance34.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ugPayments.DisplayLayout.Override.TemplateAddRowAppearance = appearance34;
            this.ugPayments.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ugPayments.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ugPayments.Location = new System.Drawing.Point(658, 167);
            this.ugPayments.Margin = new System.Windows.Forms.Padding(4);
            this.ugPayments.Name = "ugPayments";
            this.ugPayments.Size = new System.Drawing.Size(426, 248);
            this.ugPayments.TabIndex = 53;
            this.ugPayments.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugPayments_InitializeLayout);
            // 
            // pnlFooter
            // 
            this.pnlFooter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlFooter.Controls.Add(this.label1);
            this.pnlFooter.Controls.Add(this.btnCancel);
            this.pnlFooter.Controls.Add(this.btnAll);
            this.pnlFooter.Controls.Add(this.btnCreateInvoiceCol);
            this.pnlFooter.Controls.Add(this.cbPaymentCategoryIS);
            this.pnlFooter.Location = new System.Drawing.Point(13, 422);
            this.pnlFooter.Name = "pnlFooter";
            this.pnlFooter.Size = new System.Drawing.Size(1065, 94);
            this.pnlFooter.TabIndex = 54;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(373, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(369, 23);
            this.label1.TabIndex = 53;
            this.label1.Text = "Zahlungsart";
            // 
            // frmInvoiceList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1090, 520);
            this.Controls.Add(this.pnlFooter);
            this.Controls.Add(this.ugPayments);
            this.Controls.Add(this.ugInvoiceList);
            this.Controls.Add(this.btnListInvoices);
            this.Controls.Add(this.ugSold);
            this.Controls.Add(this.dtEndDate);
            this.Controls.Add(this.cbPaymentCategory);
            this.Controls.Add(this.cbContact);
            this.Controls.Add(this.dtStartDate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "frmInvoiceList";
            this.Text = "frmInvoiceList";
            this.Load += new System.EventHandler(this.frmInvoiceList_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ugSold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ugInvoiceList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ugPayments)).EndInit();
            this.pnlFooter.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox cbPaymentCategory;
        private System.Windows.Forms.ComboBox cbContact;
        private System.Windows.Forms.DateTimePicker dtStartDate;
        private System.Windows.Forms.DateTimePicker dtEndDate;
        private Infragistics.Win.UltraWinGrid.UltraGrid ugSold;
        private System.Windows.Forms.Button btnListInvoices;
        private Infragistics.Win.UltraWinGrid.UltraGrid ugInvoiceList;
        private System.Windows.Forms.Button btnAll;
        private System.Windows.Forms.Button btnCreateInvoiceCol;
        private System.Windows.Forms.ComboBox cbPaymentCategoryIS;
        private System.Windows.Forms.Button btnCancel;
        private Infragistics.Win.UltraWinGrid.UltraGrid ugPayments;
        private System.Windows.Forms.Panel pnlFooter;
        private System.Windows.Forms.Label label1;


        private System.Data.DataSet dsInvoiceList;
        private System.Data.DataTable dtCustomers;
        private System.Data.DataTable dtPayments;
        private System.Data.DataTable dtPaymentsIS;
        private privitix.classes.Printing prntInvoice = new privitix.classes.Printing();
        private string m_bookingtext = "Sammelrechnung";
        public privitix.classes.GlobalVars.ButtonActions Action = privitix.classes.GlobalVars.ButtonActions.SammelRechnung;
    }
}
