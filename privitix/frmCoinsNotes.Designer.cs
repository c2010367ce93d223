namespace privitix
{
    partial class frmCoinsNotes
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
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("", -1);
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
            this.ugCoinsNotes = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ucNumbers = new touchme.uctouchme();
            this.lblSum = new System.Windows.Forms.Label();
            this.lblBankTransfer = new System.Windows.Forms.Label();
            this.lblBank = new System.Windows.Forms.Label();
            this.lblTotal = new System.Windows.Forms.Label();
            this.btnPrintBank = new System.Windows.Forms.Button();
            this.btnPrint = new System.Windows.Forms.Button();
            this.lblEWS = new System.Windows.Forms.Label();
            this.txtEWS = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.ugCoinsNotes)).BeginInit();
            this.SuspendLayout();
            // 
            // ugCoinsNotes
            // 
            this.ugCoinsNotes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance1.BackColor = System.Drawing.SystemColors.Window;
            appearance1.BorderColor = System.Drawing.Color.White;
            appearance1.ForeColor = System.Drawing.Color.Blue;
            this.ugCoinsNotes.DisplayLayout.Appearance = appearance1;
            appearance2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            ultraGridBand1.Header.Appearance = appearance2;
            ultraGridBand1.HeaderVisible = true;
            this.ugCoinsNotes.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            appearance3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            appearance3.ForeColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.ugCoinsNotes.DisplayLayout.CaptionAppearance = appearance3;
            appearance4.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance4.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance4.BorderColor = System.Drawing.SystemColors.Window;
            this.ugCoinsNotes.DisplayLayout.GroupByBox.Appearance = appearance4;
            appearance5.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugCoinsNotes.DisplayLayout.GroupByBox.BandLabelAppearance = appearance5;
            this.ugCoinsNotes.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance6.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance6.BackColor2 = System.Drawing.SystemColors.Control;
            appearance6.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance6.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugCoinsNotes.DisplayLayout.GroupByBox.PromptAppearance = appearance6;
            this.ugCoinsNotes.DisplayLayout.MaxColScrollRegions = 1;
            this.ugCoinsNotes.DisplayLayout.MaxRowScrollRegions = 1;
            appearance7.BackColor = System.Drawing.SystemColors.Window;
            appearance7.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ugCoinsNotes.DisplayLayout.Override.ActiveCellAppearance = appearance7;
            appearance8.BackColor = System.Drawing.SystemColors.Highlight;
            appearance8.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ugCoinsNotes.DisplayLayout.Override.ActiveRowAppearance = appearance8;
            this.ugCoinsNotes.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ugCoinsNotes.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance9.BackColor = System.Drawing.SystemColors.Window;
            this.ugCoinsNotes.DisplayLayout.Override.CardAreaAppearance = appearance9;
            appearance10.BorderColor = System.Drawing.Color.Silver;
            appearance10.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.ugCoinsNotes.DisplayLayout.Override.CellAppearance = appearance10;
            this.ugCoinsNotes.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.ugCoinsNotes.DisplayLayout.Override.CellPadding = 0;
            appearance11.BackColor = System.Drawing.SystemColors.Control;
            appearance11.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance11.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance11.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance11.BorderColor = System.Drawing.SystemColors.Window;
            this.ugCoinsNotes.DisplayLayout.Override.GroupByRowAppearance = appearance11;
            appearance12.TextHAlignAsString = "Left";
            this.ugCoinsNotes.DisplayLayout.Override.HeaderAppearance = appearance12;
            this.ugCoinsNotes.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ugCoinsNotes.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance13.BackColor = System.Drawing.SystemColors.Window;
            appearance13.BorderColor = System.Drawing.Color.Silver;
            this.ugCoinsNotes.DisplayLayout.Override.RowAppearance = appearance13;
            this.ugCoinsNotes.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance14.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ugCoinsNotes.DisplayLayout.Override.TemplateAddRowAppearance = appearance14;
            this.ugCoinsNotes.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            this.ugCoinsNotes.Font = new System.Drawing.Font("Verdana", 8F);
            this.ugCoinsNotes.Location = new System.Drawing.Point(4, 65);
            this.ugCoinsNotes.Margin = new System.Windows.Forms.Padding(4);
            this.ugCoinsNotes.Name = "ugCoinsNotes";
            this.ugCoinsNotes.Size = new System.Drawing.Size(566, 422);
            this.ugCoinsNotes.TabIndex = 31;
            this.ugCoinsNotes.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugCoinsNotes_InitializeLayout);
            this.ugCoinsNotes.AfterRowUpdate += new Infragistics.Win.UltraWinGrid.RowEventHandler(this.ugCoinsNotes_AfterRowUpdate);
            this.ugCoinsNotes.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.ugCoinsNotes_CellChange);
            this.ugCoinsNotes.ClickCell += new Infragistics.Win.UltraWinGrid.ClickCellEventHandler(this.ugCoinsNotes_ClickCell);
            // 
            // ucNumbers
            // 
            this.ucNumbers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucNumbers.BackColor = System.Drawing.Color.Snow;
            this.ucNumbers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ucNumbers.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucNumbers.ButtonForeColor = System.Drawing.Color.White;
            this.ucNumbers.Columns = ((short)(3));
            this.ucNumbers.ForeColorSub = System.Drawing.Color.White;
            this.ucNumbers.Gap = 5;
            this.ucNumbers.ImageFolder = "";
            this.ucNumbers.Location = new System.Drawing.Point(578, 61);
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
            this.ucNumbers.Size = new System.Drawing.Size(395, 426);
            this.ucNumbers.TabIndex = 46;
            this.ucNumbers.Tag = "5";
            this.ucNumbers.Triangle = 10;
            this.ucNumbers.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucNumbers_Clicked);
            // 
            // lblSum
            // 
            this.lblSum.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSum.Location = new System.Drawing.Point(700, 491);
            this.lblSum.Name = "lblSum";
            this.lblSum.Size = new System.Drawing.Size(273, 48);
            this.lblSum.TabIndex = 47;
            this.lblSum.Text = "0,00";
            this.lblSum.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblBankTransfer
            // 
            this.lblBankTransfer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBankTransfer.Location = new System.Drawing.Point(343, 491);
            this.lblBankTransfer.Name = "lblBankTransfer";
            this.lblBankTransfer.Size = new System.Drawing.Size(227, 48);
            this.lblBankTransfer.TabIndex = 48;
            this.lblBankTransfer.Text = "0,00";
            this.lblBankTransfer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblBank
            // 
            this.lblBank.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBank.Location = new System.Drawing.Point(8, 491);
            this.lblBank.Name = "lblBank";
            this.lblBank.Size = new System.Drawing.Size(312, 48);
            this.lblBank.TabIndex = 49;
            this.lblBank.Text = "Banktransfer";
            this.lblBank.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTotal
            // 
            this.lblTotal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTotal.Location = new System.Drawing.Point(578, 491);
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.Size = new System.Drawing.Size(116, 48);
            this.lblTotal.TabIndex = 50;
            this.lblTotal.Text = "Gesamt";
            this.lblTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnPrintBank
            // 
            this.btnPrintBank.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPrintBank.Location = new System.Drawing.Point(214, 542);
            this.btnPrintBank.Name = "btnPrintBank";
            this.btnPrintBank.Size = new System.Drawing.Size(347, 75);
            this.btnPrintBank.TabIndex = 51;
            this.btnPrintBank.Text = "Banktransfer EWS drucken";
            this.btnPrintBank.UseVisualStyleBackColor = true;
            this.btnPrintBank.Click += new System.EventHandler(this.btnPrintBank_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPrint.Location = new System.Drawing.Point(567, 542);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(200, 75);
            this.btnPrint.TabIndex = 52;
            this.btnPrint.Text = "alles drucken";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // lblEWS
            // 
            this.lblEWS.AutoSize = true;
            this.lblEWS.Location = new System.Drawing.Point(8, 8);
            this.lblEWS.Name = "lblEWS";
            this.lblEWS.Size = new System.Drawing.Size(110, 20);
            this.lblEWS.TabIndex = 53;
            this.lblEWS.Text = "EWS Nummer";
            // 
            // txtEWS
            // 
            this.txtEWS.Location = new System.Drawing.Point(146, 8);
            this.txtEWS.Name = "txtEWS";
            this.txtEWS.Size = new System.Drawing.Size(377, 26);
            this.txtEWS.TabIndex = 54;
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.Location = new System.Drawing.Point(773, 542);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(200, 75);
            this.btnSave.TabIndex = 55;
            this.btnSave.Text = "im Kassabuch eintragen und schließen";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCancel.Location = new System.Drawing.Point(8, 542);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(200, 75);
            this.btnCancel.TabIndex = 56;
            this.btnCancel.Text = "abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmCoinsNotes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(978, 629);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.txtEWS);
            this.Controls.Add(this.lblEWS);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.btnPrintBank);
            this.Controls.Add(this.lblTotal);
            this.Controls.Add(this.lblBank);
            this.Controls.Add(this.lblBankTransfer);
            this.Controls.Add(this.lblSum);
            this.Controls.Add(this.ucNumbers);
            this.Controls.Add(this.ugCoinsNotes);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmCoinsNotes";
            this.Text = "Geldabgabe";
            this.Load += new System.EventHandler(this.frmCoinsNotes_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ugCoinsNotes)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Infragistics.Win.UltraWinGrid.UltraGrid ugCoinsNotes;
        private touchme.uctouchme ucNumbers;
        private System.Windows.Forms.Label lblSum;
        private System.Windows.Forms.Label lblBankTransfer;
        private System.Windows.Forms.Label lblBank;
        private System.Windows.Forms.Label lblTotal;
        private System.Windows.Forms.Button btnPrintBank;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.Label lblEWS;
        private System.Windows.Forms.TextBox txtEWS;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
    }
}
