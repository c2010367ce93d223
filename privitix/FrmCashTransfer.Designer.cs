namespace privitix
{
    partial class frmCashTransfer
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
            this.cbFromUser = new System.Windows.Forms.ComboBox();
            this.cbToUser = new System.Windows.Forms.ComboBox();
            this.lblFROM = new System.Windows.Forms.Label();
            this.lblTO = new System.Windows.Forms.Label();
            this.txtAmount = new System.Windows.Forms.TextBox();
            this.lblAmount = new System.Windows.Forms.Label();
            this.btnBook = new System.Windows.Forms.Button();
            this.cbPaymentCategory = new System.Windows.Forms.ComboBox();
            this.lblPaymentCategory = new System.Windows.Forms.Label();
            this.ucNumbers = new touchme.uctouchme();
            this.lblFromBalanceL = new System.Windows.Forms.Label();
            this.lblToBalanceL = new System.Windows.Forms.Label();
            this.lblFromBalance = new System.Windows.Forms.Label();
            this.lblToBalance = new System.Windows.Forms.Label();
            this.lblToBalance2 = new System.Windows.Forms.Label();
            this.lblFromBalance2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cbNote = new System.Windows.Forms.ComboBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.ugCoinsNotes = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.btnCoins = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.ugCoinsNotes)).BeginInit();
            this.SuspendLayout();
            // 
            // cbFromUser
            // 
            this.cbFromUser.Font = new System.Drawing.Font("Verdana", 20.25F);
            this.cbFromUser.FormattingEnabled = true;
            this.cbFromUser.Location = new System.Drawing.Point(121, 8);
            this.cbFromUser.Name = "cbFromUser";
            this.cbFromUser.Size = new System.Drawing.Size(182, 40);
            this.cbFromUser.TabIndex = 4;
            this.cbFromUser.SelectedIndexChanged += new System.EventHandler(this.cbFromUser_SelectedIndexChanged);
            // 
            // cbToUser
            // 
            this.cbToUser.Font = new System.Drawing.Font("Verdana", 20.25F);
            this.cbToUser.FormattingEnabled = true;
            this.cbToUser.Location = new System.Drawing.Point(121, 125);
            this.cbToUser.Name = "cbToUser";
            this.cbToUser.Size = new System.Drawing.Size(182, 40);
            this.cbToUser.TabIndex = 5;
            this.cbToUser.SelectedIndexChanged += new System.EventHandler(this.cbToUser_SelectedIndexChanged);
            // 
            // lblFROM
            // 
            this.lblFROM.AutoSize = true;
            this.lblFROM.Location = new System.Drawing.Point(8, 8);
            this.lblFROM.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblFROM.Name = "lblFROM";
            this.lblFROM.Size = new System.Drawing.Size(30, 13);
            this.lblFROM.TabIndex = 6;
            this.lblFROM.Text = "VON";
            // 
            // lblTO
            // 
            this.lblTO.AutoSize = true;
            this.lblTO.Location = new System.Drawing.Point(8, 117);
            this.lblTO.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTO.Name = "lblTO";
            this.lblTO.Size = new System.Drawing.Size(22, 13);
            this.lblTO.TabIndex = 7;
            this.lblTO.Text = "AN";
            // 
            // txtAmount
            // 
            this.txtAmount.Location = new System.Drawing.Point(121, 94);
            this.txtAmount.Margin = new System.Windows.Forms.Padding(2);
            this.txtAmount.Name = "txtAmount";
            this.txtAmount.Size = new System.Drawing.Size(182, 20);
            this.txtAmount.TabIndex = 8;
            this.txtAmount.Text = "0,00";
            this.txtAmount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtAmount.TextChanged += new System.EventHandler(this.txtAmount_TextChanged);
            // 
            // lblAmount
            // 
            this.lblAmount.AutoSize = true;
            this.lblAmount.Location = new System.Drawing.Point(8, 97);
            this.lblAmount.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblAmount.Name = "lblAmount";
            this.lblAmount.Size = new System.Drawing.Size(51, 13);
            this.lblAmount.TabIndex = 9;
            this.lblAmount.Text = "BETRAG";
            // 
            // btnBook
            // 
            this.btnBook.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBook.Location = new System.Drawing.Point(325, 250);
            this.btnBook.Margin = new System.Windows.Forms.Padding(2);
            this.btnBook.Name = "btnBook";
            this.btnBook.Size = new System.Drawing.Size(255, 44);
            this.btnBook.TabIndex = 10;
            this.btnBook.Text = "Transfer speichern";
            this.btnBook.UseVisualStyleBackColor = true;
            this.btnBook.Click += new System.EventHandler(this.btnBook_Click);
            // 
            // cbPaymentCategory
            // 
            this.cbPaymentCategory.Font = new System.Drawing.Font("Verdana", 20.25F);
            this.cbPaymentCategory.FormattingEnabled = true;
            this.cbPaymentCategory.Location = new System.Drawing.Point(121, 52);
            this.cbPaymentCategory.Name = "cbPaymentCategory";
            this.cbPaymentCategory.Size = new System.Drawing.Size(182, 40);
            this.cbPaymentCategory.TabIndex = 11;
            this.cbPaymentCategory.SelectedIndexChanged += new System.EventHandler(this.cbPaymentCategory_SelectedIndexChanged);
            // 
            // lblPaymentCategory
            // 
            this.lblPaymentCategory.AutoSize = true;
            this.lblPaymentCategory.Location = new System.Drawing.Point(6, 52);
            this.lblPaymentCategory.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblPaymentCategory.Name = "lblPaymentCategory";
            this.lblPaymentCategory.Size = new System.Drawing.Size(20, 13);
            this.lblPaymentCategory.TabIndex = 12;
            this.lblPaymentCategory.Text = "Art";
            // 
            // ucNumbers
            // 
            this.ucNumbers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucNumbers.BackColor = System.Drawing.Color.Snow;
            this.ucNumbers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ucNumbers.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucNumbers.ButtonForeColor = System.Drawing.Color.White;
            this.ucNumbers.Columns = 3;
            this.ucNumbers.ForeColorSub = System.Drawing.Color.White;
            this.ucNumbers.Gap = 5;
            this.ucNumbers.ImageFolder = "";
            this.ucNumbers.Location = new System.Drawing.Point(9, 168);
            this.ucNumbers.MaxFields = 40;
            this.ucNumbers.MaxPosition = 0;
            this.ucNumbers.MouseDownColor = System.Drawing.Color.FromArgb(192, 192, 0);
            this.ucNumbers.MouseEvents = false;
            this.ucNumbers.MouseLeaveColor = System.Drawing.Color.Snow;
            this.ucNumbers.MouseUpColor = System.Drawing.Color.Snow;
            this.ucNumbers.Name = "ucNumbers";
            this.ucNumbers.Page = 0;
            this.ucNumbers.RelativeImageHeigt = 80;
            this.ucNumbers.Rows = 5;
            this.ucNumbers.Size = new System.Drawing.Size(293, 233);
            this.ucNumbers.TabIndex = 47;
            this.ucNumbers.Tag = "5";
            this.ucNumbers.Triangle = 10;
            this.ucNumbers.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucNumbers_Clicked);
            // 
            // lblFromBalanceL
            // 
            this.lblFromBalanceL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFromBalanceL.AutoSize = true;
            this.lblFromBalanceL.Location = new System.Drawing.Point(322, 14);
            this.lblFromBalanceL.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblFromBalanceL.Name = "lblFromBalanceL";
            this.lblFromBalanceL.Size = new System.Drawing.Size(52, 13);
            this.lblFromBalanceL.TabIndex = 49;
            this.lblFromBalanceL.Text = "SALDO €";
            // 
            // lblToBalanceL
            // 
            this.lblToBalanceL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblToBalanceL.AutoSize = true;
            this.lblToBalanceL.Location = new System.Drawing.Point(322, 125);
            this.lblToBalanceL.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblToBalanceL.Name = "lblToBalanceL";
            this.lblToBalanceL.Size = new System.Drawing.Size(52, 13);
            this.lblToBalanceL.TabIndex = 51;
            this.lblToBalanceL.Text = "SALDO €";
            // 
            // lblFromBalance
            // 
            this.lblFromBalance.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFromBalance.Location = new System.Drawing.Point(407, 14);
            this.lblFromBalance.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblFromBalance.Name = "lblFromBalance";
            this.lblFromBalance.Size = new System.Drawing.Size(165, 17);
            this.lblFromBalance.TabIndex = 52;
            this.lblFromBalance.Text = "0,00";
            this.lblFromBalance.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblToBalance
            // 
            this.lblToBalance.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblToBalance.Location = new System.Drawing.Point(410, 127);
            this.lblToBalance.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblToBalance.Name = "lblToBalance";
            this.lblToBalance.Size = new System.Drawing.Size(162, 22);
            this.lblToBalance.TabIndex = 53;
            this.lblToBalance.Text = "0,00";
            this.lblToBalance.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblToBalance2
            // 
            this.lblToBalance2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblToBalance2.Location = new System.Drawing.Point(410, 151);
            this.lblToBalance2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblToBalance2.Name = "lblToBalance2";
            this.lblToBalance2.Size = new System.Drawing.Size(162, 17);
            this.lblToBalance2.TabIndex = 54;
            this.lblToBalance2.Text = "0,00";
            this.lblToBalance2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblFromBalance2
            // 
            this.lblFromBalance2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFromBalance2.Location = new System.Drawing.Point(410, 39);
            this.lblFromBalance2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblFromBalance2.Name = "lblFromBalance2";
            this.lblFromBalance2.Size = new System.Drawing.Size(162, 15);
            this.lblFromBalance2.TabIndex = 55;
            this.lblFromBalance2.Text = "0,00";
            this.lblFromBalance2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(322, 36);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 13);
            this.label1.TabIndex = 56;
            this.label1.Text = "SALDO NEU";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(322, 151);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 13);
            this.label2.TabIndex = 57;
            this.label2.Text = "SALDO NEU";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(322, 176);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(61, 13);
            this.label3.TabIndex = 58;
            this.label3.Text = "Anmerkung";
            // 
            // cbNote
            // 
            this.cbNote.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbNote.FormattingEnabled = true;
            this.cbNote.Location = new System.Drawing.Point(325, 205);
            this.cbNote.Name = "cbNote";
            this.cbNote.Size = new System.Drawing.Size(247, 21);
            this.cbNote.TabIndex = 59;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(325, 353);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(255, 44);
            this.btnCancel.TabIndex = 60;
            this.btnCancel.Text = "abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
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
            appearance2.ForeColor = System.Drawing.Color.FromArgb(255, 0, 0);
            ultraGridBand1.Header.Appearance = appearance2;
            ultraGridBand1.HeaderVisible = true;
            this.ugCoinsNotes.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            appearance3.ForeColor = System.Drawing.Color.FromArgb(128, 255, 128);
            appearance3.ForeColorDisabled = System.Drawing.Color.FromArgb(192, 255, 192);
            this.ugCoinsNotes.DisplayLayout.CaptionAppearance = appearance3;
            appearance4.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance4.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance4.BorderColor = System.Drawing.SystemColors.Window;
            this.ugCoinsNotes.DisplayLayout.GroupByBox.Appearance = appearance4;
            appearance5.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugCoinsNotes.DisplayLayout.GroupByBox.BandLabelAppearance = appearance5;
            this.ugCoinsNotes.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance6.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance6.BackColor2 = System.Drawing.SystemColors.Control;
            appearance6.BackGradientStyle = Infragistics.Win.GradientStyle.Elliptical;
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
            appearance11.BackGradientStyle = Infragistics.Win.GradientStyle.Elliptical;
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
            this.ugCoinsNotes.Location = new System.Drawing.Point(9, 168);
            this.ugCoinsNotes.Name = "ugCoinsNotes";
            this.ugCoinsNotes.Size = new System.Drawing.Size(293, 232);
            this.ugCoinsNotes.TabIndex = 61;
            this.ugCoinsNotes.Visible = false;
            this.ugCoinsNotes.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugCoinsNotes_InitializeLayout);
            this.ugCoinsNotes.AfterRowUpdate += new Infragistics.Win.UltraWinGrid.RowEventHandler(this.ugCoinsNotes_AfterRowUpdate);
            // 
            // btnCoins
            // 
            this.btnCoins.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCoins.Location = new System.Drawing.Point(325, 298);
            this.btnCoins.Margin = new System.Windows.Forms.Padding(2);
            this.btnCoins.Name = "btnCoins";
            this.btnCoins.Size = new System.Drawing.Size(255, 44);
            this.btnCoins.TabIndex = 62;
            this.btnCoins.Text = "Stückelung";
            this.btnCoins.UseVisualStyleBackColor = true;
            this.btnCoins.Click += new System.EventHandler(this.btnCoins_Click);
            // 
            // frmCashTransfer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(591, 408);
            this.Controls.Add(this.btnCoins);
            this.Controls.Add(this.ugCoinsNotes);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.cbNote);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblFromBalance2);
            this.Controls.Add(this.lblToBalance2);
            this.Controls.Add(this.lblToBalance);
            this.Controls.Add(this.lblFromBalance);
            this.Controls.Add(this.lblToBalanceL);
            this.Controls.Add(this.lblFromBalanceL);
            this.Controls.Add(this.ucNumbers);
            this.Controls.Add(this.lblPaymentCategory);
            this.Controls.Add(this.cbPaymentCategory);
            this.Controls.Add(this.btnBook);
            this.Controls.Add(this.lblAmount);
            this.Controls.Add(this.txtAmount);
            this.Controls.Add(this.lblTO);
            this.Controls.Add(this.lblFROM);
            this.Controls.Add(this.cbToUser);
            this.Controls.Add(this.cbFromUser);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "frmCashTransfer";
            this.Text = "Geld Aus-/Abgabe";
            this.Load += new System.EventHandler(this.frmCashTransfer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ugCoinsNotes)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox cbFromUser;
        private System.Windows.Forms.ComboBox cbToUser;
        private System.Windows.Forms.Label lblFROM;
        private System.Windows.Forms.Label lblTO;
        private System.Windows.Forms.TextBox txtAmount;
        private System.Windows.Forms.Label lblAmount;
        private System.Windows.Forms.Button btnBook;
        private System.Windows.Forms.ComboBox cbPaymentCategory;
        private System.Windows.Forms.Label lblPaymentCategory;
        private touchme.uctouchme ucNumbers;
        private System.Windows.Forms.Label lblFromBalanceL;
        private System.Windows.Forms.Label lblToBalanceL;
        private System.Windows.Forms.Label lblFromBalance;
        private System.Windows.Forms.Label lblToBalance;
        private System.Windows.Forms.Label lblToBalance2;
        private System.Windows.Forms.Label lblFromBalance2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cbNote;
        private System.Windows.Forms.Button btnCancel;
        private Infragistics.Win.UltraWinGrid.UltraGrid ugCoinsNotes;
        private System.Windows.Forms.Button btnCoins;
    }
}
