namespace privitix
{
    partial class frmStock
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
            this.components = new System.ComponentModel.Container();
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
            this.ugStock = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraCalcManager1 = new Infragistics.Win.UltraWinCalcManager.UltraCalcManager(this.components);
            this.lblHeader = new System.Windows.Forms.Label();
            this.btnStock = new System.Windows.Forms.Button();
            this.pnlCorrection = new System.Windows.Forms.Panel();
            this.lblSU = new System.Windows.Forms.Label();
            this.lblOU = new System.Windows.Forms.Label();
            this.txtSU = new System.Windows.Forms.TextBox();
            this.txtOU = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.ucNumbers = new touchme.uctouchme();
            this.lblCurrent = new System.Windows.Forms.Label();
            this.lblCorrDesc = new System.Windows.Forms.Label();
            this.btnDoWithMarked = new System.Windows.Forms.Button();
            this.btnOrder = new System.Windows.Forms.Button();
            this.ugCorrection = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.btnPrint = new System.Windows.Forms.Button();
            this.ucFilterStockPlace = new touchme.uctouchme();
            this.btnCancelDayClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.ugStock)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCalcManager1)).BeginInit();
            this.pnlCorrection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ugCorrection)).BeginInit();
            this.SuspendLayout();
            // 
            // ugStock
            // 
            this.ugStock.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ugStock.CalcManager = this.ultraCalcManager1;
            appearance1.BackColor = System.Drawing.SystemColors.Window;
            appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.ugStock.DisplayLayout.Appearance = appearance1;
            this.ugStock.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ugStock.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance2.BorderColor = System.Drawing.SystemColors.Window;
            this.ugStock.DisplayLayout.GroupByBox.Appearance = appearance2;
            appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugStock.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
            this.ugStock.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance4.BackColor2 = System.Drawing.SystemColors.Control;
            appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugStock.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
            this.ugStock.DisplayLayout.MaxColScrollRegions = 1;
            this.ugStock.DisplayLayout.MaxRowScrollRegions = 1;
            appearance5.BackColor = System.Drawing.SystemColors.Window;
            appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ugStock.DisplayLayout.Override.ActiveCellAppearance = appearance5;
            appearance6.BackColor = System.Drawing.SystemColors.Highlight;
            appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ugStock.DisplayLayout.Override.ActiveRowAppearance = appearance6;
            this.ugStock.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ugStock.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance7.BackColor = System.Drawing.SystemColors.Window;
            this.ugStock.DisplayLayout.Override.CardAreaAppearance = appearance7;
            appearance8.BorderColor = System.Drawing.Color.Silver;
            appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.ugStock.DisplayLayout.Override.CellAppearance = appearance8;
            this.ugStock.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.ugStock.DisplayLayout.Override.CellPadding = 0;
            appearance9.BackColor = System.Drawing.SystemColors.Control;
            appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance9.BorderColor = System.Drawing.SystemColors.Window;
            this.ugStock.DisplayLayout.Override.GroupByRowAppearance = appearance9;
            appearance10.TextHAlignAsString = "Left";
            this.ugStock.DisplayLayout.Override.HeaderAppearance = appearance10;
            this.ugStock.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ugStock.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance11.BackColor = System.Drawing.SystemColors.Window;
            appearance11.BorderColor = System.Drawing.Color.Silver;
            this.ugStock.DisplayLayout.Override.RowAppearance = appearance11;
            this.ugStock.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ugStock.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
            this.ugStock.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ugStock.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ugStock.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            this.ugStock.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ugStock.Location = new System.Drawing.Point(4, 74);
            this.ugStock.Margin = new System.Windows.Forms.Padding(4);
            this.ugStock.Name = "ugStock";
            this.ugStock.Size = new System.Drawing.Size(974, 480);
            this.ugStock.TabIndex = 0;
            this.ugStock.Text = "ultraGrid1";
            this.ugStock.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.ugStock_InitializeRow);
            this.ugStock.ClickCellButton += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.ugStock_ClickCellButton);
            this.ugStock.ClickCell += new Infragistics.Win.UltraWinGrid.ClickCellEventHandler(this.ugStock_ClickCell);
            // 
            // ultraCalcManager1
            // 
            this.ultraCalcManager1.ContainingControl = this;
            // 
            // lblHeader
            // 
            this.lblHeader.Location = new System.Drawing.Point(0, 0);
            this.lblHeader.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(471, 75);
            this.lblHeader.TabIndex = 1;
            this.lblHeader.Text = "Lagerstand";
            // 
            // btnStock
            // 
            this.btnStock.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnStock.Location = new System.Drawing.Point(837, 562);
            this.btnStock.Margin = new System.Windows.Forms.Padding(4);
            this.btnStock.Name = "btnStock";
            this.btnStock.Size = new System.Drawing.Size(135, 78);
            this.btnStock.TabIndex = 2;
            this.btnStock.Text = "Abbrechen";
            this.btnStock.UseVisualStyleBackColor = true;
            this.btnStock.Click += new System.EventHandler(this.btnStock_Click);
            // 
            // pnlCorrection
            // 
            this.pnlCorrection.Controls.Add(this.lblSU);
            this.pnlCorrection.Controls.Add(this.lblOU);
            this.pnlCorrection.Controls.Add(this.txtSU);
            this.pnlCorrection.Controls.Add(this.txtOU);
            this.pnlCorrection.Controls.Add(this.btnOK);
            this.pnlCorrection.Controls.Add(this.ucNumbers);
            this.pnlCorrection.Controls.Add(this.lblCurrent);
            this.pnlCorrection.Controls.Add(this.lblCorrDesc);
            this.pnlCorrection.Location = new System.Drawing.Point(1074, 13);
            this.pnlCorrection.Margin = new System.Windows.Forms.Padding(4);
            this.pnlCorrection.Name = "pnlCorrection";
            this.pnlCorrection.Size = new System.Drawing.Size(412, 750);
            this.pnlCorrection.TabIndex = 3;
            this.pnlCorrection.Visible = false;
            // 
            // lblSU
            // 
            this.lblSU.AutoSize = true;
            this.lblSU.Location = new System.Drawing.Point(338, 94);
            this.lblSU.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSU.Name = "lblSU";
            this.lblSU.Size = new System.Drawing.Size(56, 20);
            this.lblSU.TabIndex = 7;
            this.lblSU.Text = "Divisor";
            // 
            // lblOU
            // 
            this.lblOU.AutoSize = true;
            this.lblOU.Location = new System.Drawing.Point(144, 94);
            this.lblOU.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblOU.Name = "lblOU";
            this.lblOU.Size = new System.Drawing.Size(50, 20);
            this.lblOU.TabIndex = 6;
            this.lblOU.Text = "Stück";
            // 
            // txtSU
            // 
            this.txtSU.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSU.Location = new System.Drawing.Point(206, 94);
            this.txtSU.Margin = new System.Windows.Forms.Padding(4);
            this.txtSU.Name = "txtSU";
            this.txtSU.Size = new System.Drawing.Size(126, 35);
            this.txtSU.TabIndex = 6;
            this.txtSU.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtSU.Click += new System.EventHandler(this.txtSU_Click);
            this.txtSU.TextChanged += new System.EventHandler(this.txtSU_TextChanged);
            // 
            // txtOU
            // 
            this.txtOU.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtOU.Location = new System.Drawing.Point(14, 94);
            this.txtOU.Margin = new System.Windows.Forms.Padding(4);
            this.txtOU.Name = "txtOU";
            this.txtOU.Size = new System.Drawing.Size(120, 35);
            this.txtOU.TabIndex = 5;
            this.txtOU.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtOU.Click += new System.EventHandler(this.txtOU_Click);
            this.txtOU.TextChanged += new System.EventHandler(this.txtOU_TextChanged);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(4, 12);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(359, 74);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "bestätigen";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // ucNumbers
            // 
            this.ucNumbers.BackColor = System.Drawing.Color.Snow;
            this.ucNumbers.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucNumbers.ButtonForeColor = System.Drawing.Color.White;
            this.ucNumbers.Columns = ((short)(1));
            this.ucNumbers.ForeColorSub = System.Drawing.Color.White;
            this.ucNumbers.Gap = -1;
            this.ucNumbers.ImageFolder = "";
            this.ucNumbers.Location = new System.Drawing.Point(6, 142);
            this.ucNumbers.Margin = new System.Windows.Forms.Padding(4);
            this.ucNumbers.MaxFields = 40;
            this.ucNumbers.MaxPosition = 0;
            this.ucNumbers.MouseDownColor = System.Drawing.Color.Aqua;
            this.ucNumbers.MouseEvents = true;
            this.ucNumbers.MouseLeaveColor = System.Drawing.Color.Red;
            this.ucNumbers.MouseUpColor = System.Drawing.Color.Pink;
            this.ucNumbers.Name = "ucNumbers";
            this.ucNumbers.Page = ((short)(0));
            this.ucNumbers.RelativeImageHeigt = 80;
            this.ucNumbers.Rows = ((short)(7));
            this.ucNumbers.Size = new System.Drawing.Size(394, 538);
            this.ucNumbers.TabIndex = 2;
            this.ucNumbers.Triangle = 0;
            this.ucNumbers.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucNumbers_Clicked);
            // 
            // lblCurrent
            // 
            this.lblCurrent.Location = new System.Drawing.Point(4, 57);
            this.lblCurrent.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblCurrent.Name = "lblCurrent";
            this.lblCurrent.Size = new System.Drawing.Size(392, 33);
            this.lblCurrent.TabIndex = 1;
            this.lblCurrent.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCorrDesc
            // 
            this.lblCorrDesc.AutoSize = true;
            this.lblCorrDesc.Location = new System.Drawing.Point(4, 16);
            this.lblCorrDesc.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblCorrDesc.Name = "lblCorrDesc";
            this.lblCorrDesc.Size = new System.Drawing.Size(164, 20);
            this.lblCorrDesc.TabIndex = 0;
            this.lblCorrDesc.Text = "Standkorrektur Zähler";
            // 
            // btnDoWithMarked
            // 
            this.btnDoWithMarked.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDoWithMarked.Location = new System.Drawing.Point(424, 562);
            this.btnDoWithMarked.Margin = new System.Windows.Forms.Padding(4);
            this.btnDoWithMarked.Name = "btnDoWithMarked";
            this.btnDoWithMarked.Size = new System.Drawing.Size(200, 78);
            this.btnDoWithMarked.TabIndex = 4;
            this.btnDoWithMarked.Text = "umlagern";
            this.btnDoWithMarked.UseVisualStyleBackColor = true;
            this.btnDoWithMarked.Click += new System.EventHandler(this.btnDoWithMarked_Click);
            // 
            // btnOrder
            // 
            this.btnOrder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOrder.Location = new System.Drawing.Point(4, 562);
            this.btnOrder.Margin = new System.Windows.Forms.Padding(4);
            this.btnOrder.Name = "btnOrder";
            this.btnOrder.Size = new System.Drawing.Size(200, 78);
            this.btnOrder.TabIndex = 5;
            this.btnOrder.Text = "Wareneingang";
            this.btnOrder.UseVisualStyleBackColor = true;
            this.btnOrder.Click += new System.EventHandler(this.btnOrder_Click);
            // 
            // ugCorrection
            // 
            this.ugCorrection.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ugCorrection.CalcManager = this.ultraCalcManager1;
            appearance13.BackColor = System.Drawing.SystemColors.Window;
            appearance13.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.ugCorrection.DisplayLayout.Appearance = appearance13;
            this.ugCorrection.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ugCorrection.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance14.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance14.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance14.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance14.BorderColor = System.Drawing.SystemColors.Window;
            this.ugCorrection.DisplayLayout.GroupByBox.Appearance = appearance14;
            appearance15.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugCorrection.DisplayLayout.GroupByBox.BandLabelAppearance = appearance15;
            this.ugCorrection.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance16.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance16.BackColor2 = System.Drawing.SystemColors.Control;
            appearance16.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance16.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugCorrection.DisplayLayout.GroupByBox.PromptAppearance = appearance16;
            this.ugCorrection.DisplayLayout.MaxColScrollRegions = 1;
            this.ugCorrection.DisplayLayout.MaxRowScrollRegions = 1;
            appearance17.BackColor = System.Drawing.SystemColors.Window;
            appearance17.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ugCorrection.DisplayLayout.Override.ActiveCellAppearance = appearance17;
            appearance18.BackColor = System.Drawing.SystemColors.Highlight;
            appearance18.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ugCorrection.DisplayLayout.Override.ActiveRowAppearance = appearance18;
            this.ugCorrection.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ugCorrection.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance19.BackColor = System.Drawing.SystemColors.Window;
            this.ugCorrection.DisplayLayout.Override.CardAreaAppearance = appearance19;
            appearance20.BorderColor = System.Drawing.Color.Silver;
            appearance20.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.ugCorrection.DisplayLayout.Override.CellAppearance = appearance20;
            this.ugCorrection.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.ugCorrection.DisplayLayout.Override.CellPadding = 0;
            appearance21.BackColor = System.Drawing.SystemColors.Control;
            appearance21.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance21.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance21.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance21.BorderColor = System.Drawing.SystemColors.Window;
            this.ugCorrection.DisplayLayout.Override.GroupByRowAppearance = appearance21;
            appearance22.TextHAlignAsString = "Left";
            this.ugCorrection.DisplayLayout.Override.HeaderAppearance = appearance22;
            this.ugCorrection.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ugCorrection.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance23.BackColor = System.Drawing.SystemColors.Window;
            appearance23.BorderColor = System.Drawing.Color.Silver;
            this.ugCorrection.DisplayLayout.Override.RowAppearance = appearance23;
            this.ugCorrection.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance24.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ugCorrection.DisplayLayout.Override.TemplateAddRowAppearance = appearance24;
            this.ugCorrection.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ugCorrection.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ugCorrection.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            this.ugCorrection.Location = new System.Drawing.Point(4, 74);
            this.ugCorrection.Margin = new System.Windows.Forms.Padding(4);
            this.ugCorrection.Name = "ugCorrection";
            this.ugCorrection.Size = new System.Drawing.Size(969, 480);
            this.ugCorrection.TabIndex = 6;
            this.ugCorrection.Visible = false;
            // 
            // btnPrint
            // 
            this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnPrint.Location = new System.Drawing.Point(630, 562);
            this.btnPrint.Margin = new System.Windows.Forms.Padding(4);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(200, 78);
            this.btnPrint.TabIndex = 7;
            this.btnPrint.Text = "drucken";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // ucFilterStockPlace
            // 
            this.ucFilterStockPlace.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucFilterStockPlace.BackColor = System.Drawing.Color.Snow;
            this.ucFilterStockPlace.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucFilterStockPlace.ButtonForeColor = System.Drawing.Color.White;
            this.ucFilterStockPlace.Columns = ((short)(1));
            this.ucFilterStockPlace.ForeColorSub = System.Drawing.Color.White;
            this.ucFilterStockPlace.Gap = -1;
            this.ucFilterStockPlace.ImageFolder = "";
            this.ucFilterStockPlace.Location = new System.Drawing.Point(444, 0);
            this.ucFilterStockPlace.Margin = new System.Windows.Forms.Padding(4);
            this.ucFilterStockPlace.MaxFields = 40;
            this.ucFilterStockPlace.MaxPosition = 0;
            this.ucFilterStockPlace.MouseDownColor = System.Drawing.Color.Aqua;
            this.ucFilterStockPlace.MouseEvents = true;
            this.ucFilterStockPlace.MouseLeaveColor = System.Drawing.Color.Red;
            this.ucFilterStockPlace.MouseUpColor = System.Drawing.Color.Pink;
            this.ucFilterStockPlace.Name = "ucFilterStockPlace";
            this.ucFilterStockPlace.Page = ((short)(0));
            this.ucFilterStockPlace.RelativeImageHeigt = 80;
            this.ucFilterStockPlace.Rows = ((short)(1));
            this.ucFilterStockPlace.Size = new System.Drawing.Size(534, 75);
            this.ucFilterStockPlace.TabIndex = 10;
            this.ucFilterStockPlace.Triangle = 0;
            this.ucFilterStockPlace.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucFilterStockPlace_Clicked);
            // 
            // btnCancelDayClose
            // 
            this.btnCancelDayClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnCancelDayClose.Location = new System.Drawing.Point(212, 562);
            this.btnCancelDayClose.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancelDayClose.Name = "btnCancelDayClose";
            this.btnCancelDayClose.Size = new System.Drawing.Size(210, 78);
            this.btnCancelDayClose.TabIndex = 11;
            this.btnCancelDayClose.Text = "Gegenbuchung abbrechen";
            this.btnCancelDayClose.UseVisualStyleBackColor = true;
            this.btnCancelDayClose.Visible = false;
            this.btnCancelDayClose.Click += new System.EventHandler(this.btnCancelDayClose_Click);
            // 
            // frmStock
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(978, 644);
            this.Controls.Add(this.btnCancelDayClose);
            this.Controls.Add(this.ucFilterStockPlace);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.ugCorrection);
            this.Controls.Add(this.btnOrder);
            this.Controls.Add(this.btnDoWithMarked);
            this.Controls.Add(this.pnlCorrection);
            this.Controls.Add(this.btnStock);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.ugStock);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "frmStock";
            this.Text = "Lagerberechnung";
            this.Load += new System.EventHandler(this.frmStock_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ugStock)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCalcManager1)).EndInit();
            this.pnlCorrection.ResumeLayout(false);
            this.pnlCorrection.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ugCorrection)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private Infragistics.Win.UltraWinGrid.UltraGrid ugStock;
        private Infragistics.Win.UltraWinCalcManager.UltraCalcManager ultraCalcManager1;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.Button btnStock;
        private System.Windows.Forms.Panel pnlCorrection;
        private touchme.uctouchme ucNumbers;
        private System.Windows.Forms.Label lblCurrent;
        private System.Windows.Forms.Label lblCorrDesc;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TextBox txtSU;
        private System.Windows.Forms.TextBox txtOU;
        private System.Windows.Forms.Button btnDoWithMarked;
        private System.Windows.Forms.Button btnOrder;
        private System.Windows.Forms.Label lblSU;
        private System.Windows.Forms.Label lblOU;
        private Infragistics.Win.UltraWinGrid.UltraGrid ugCorrection;
        private System.Windows.Forms.Button btnPrint;
        private touchme.uctouchme ucFilterStockPlace;
        private System.Windows.Forms.Button btnCancelDayClose;
    }
}
