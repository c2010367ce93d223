namespace privitix
{
  partial class frmDayCloseInfo
  {
    private System.ComponentModel.IContainer components;
    private Infragistics.Win.UltraWinGrid.UltraGrid ugDayClose;
    private System.Windows.Forms.Label lblHeader;
    private System.Windows.Forms.Button btnClose;
    private System.Windows.Forms.Label lblTip;
    private System.Windows.Forms.Button btnCoinsNotes;
    private System.Windows.Forms.Button btnPrint;
    private System.Windows.Forms.Panel pnlFooter;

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
      this.ugDayClose = new Infragistics.Win.UltraWinGrid.UltraGrid();
      this.lblHeader = new System.Windows.Forms.Label();
      this.btnClose = new System.Windows.Forms.Button();
      this.lblTip = new System.Windows.Forms.Label();
      this.btnCoinsNotes = new System.Windows.Forms.Button();
      this.btnPrint = new System.Windows.Forms.Button();
      this.pnlFooter = new System.Windows.Forms.Panel();
      ((System.ComponentModel.ISupportInitialize)(this.ugDayClose)).BeginInit();
      this.pnlFooter.SuspendLayout();
      this.SuspendLayout();
      //
      // ugDayClose
      //
      this.ugDayClose.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      appearance1.BackColor = System.Drawing.SystemColors.Window;
      appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
      this.ugDayClose.DisplayLayout.Appearance = appearance1;
      this.ugDayClose.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
      this.ugDayClose.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
      appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
      appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
      appearance2.BorderColor = System.Drawing.SystemColors.Window;
      this.ugDayClose.DisplayLayout.GroupByBox.Appearance = appearance2;
      appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ugDayClose.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
      this.ugDayClose.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
      appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
      appearance4.BackColor2 = System.Drawing.SystemColors.Control;
      appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ugDayClose.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
      this.ugDayClose.DisplayLayout.MaxColScrollRegions = 1;
      this.ugDayClose.DisplayLayout.MaxRowScrollRegions = 1;
      appearance5.BackColor = System.Drawing.SystemColors.Window;
      appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
      this.ugDayClose.DisplayLayout.Override.ActiveCellAppearance = appearance5;
      appearance6.BackColor = System.Drawing.SystemColors.Highlight;
      appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
      this.ugDayClose.DisplayLayout.Override.ActiveRowAppearance = appearance6;
      this.ugDayClose.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
      this.ugDayClose.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
      appearance7.BackColor = System.Drawing.SystemColors.Window;
      this.ugDayClose.DisplayLayout.Override.CardAreaAppearance = appearance7;
      appearance8.BorderColor = System.Drawing.Color.Silver;
      appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
      this.ugDayClose.DisplayLayout.Override.CellAppearance = appearance8;
      this.ugDayClose.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
      this.ugDayClose.DisplayLayout.Override.CellPadding = 0;
      appearance9.BackColor = System.Drawing.SystemColors.Control;
      appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
      appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance9.BorderColor = System.Drawing.SystemColors.Window;
      this.ugDayClose.DisplayLayout.Override.GroupByRowAppearance = appearance9;
      appearance10.TextHAlignAsString = "Left";
      this.ugDayClose.DisplayLayout.Override.HeaderAppearance = appearance10;
      this.ugDayClose.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
      this.ugDayClose.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
      appearance11.BackColor = System.Drawing.SystemColors.Window;
      appearance11.BorderColor = System.Drawing.Color.Silver;
      this.ugDayClose.DisplayLayout.Override.RowAppearance = appearance11;
      this.ugDayClose.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
      appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
      this.ugDayClose.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
      this.ugDayClose.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
      this.ugDayClose.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
      this.ugDayClose.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
      this.ugDayClose.Location = new System.Drawing.Point(2, 70);
      this.ugDayClose.Margin = new System.Windows.Forms.Padding(4);
      this.ugDayClose.Name = "ugDayClose";
      this.ugDayClose.Size = new System.Drawing.Size(799, 90);
      this.ugDayClose.TabIndex = 0;
      this.ugDayClose.Text = "Tagesabschluss";
      this.ugDayClose.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.ugDayClose_InitializeRow);
      //
      // lblHeader
      //
      this.lblHeader.Location = new System.Drawing.Point(0, 0);
      this.lblHeader.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblHeader.Name = "lblHeader";
      this.lblHeader.Size = new System.Drawing.Size(801, 66);
      this.lblHeader.TabIndex = 1;
      //
      // btnClose
      //
      this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnClose.Location = new System.Drawing.Point(552, 1);
      this.btnClose.Margin = new System.Windows.Forms.Padding(4);
      this.btnClose.Name = "btnClose";
      this.btnClose.Size = new System.Drawing.Size(242, 75);
      this.btnClose.TabIndex = 2;
      this.btnClose.Text = "fertig";
      this.btnClose.UseVisualStyleBackColor = true;
      this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
      //
      // lblTip
      //
      this.lblTip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lblTip.Location = new System.Drawing.Point(4, 192);
      this.lblTip.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblTip.Name = "lblTip";
      this.lblTip.Size = new System.Drawing.Size(310, 51);
      this.lblTip.TabIndex = 3;
      //
      // btnCoinsNotes
      //
      this.btnCoinsNotes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnCoinsNotes.Location = new System.Drawing.Point(74, 1);
      this.btnCoinsNotes.Margin = new System.Windows.Forms.Padding(4);
      this.btnCoinsNotes.Name = "btnCoinsNotes";
      this.btnCoinsNotes.Size = new System.Drawing.Size(231, 75);
      this.btnCoinsNotes.TabIndex = 4;
      this.btnCoinsNotes.Text = "Geld abgeben";
      this.btnCoinsNotes.UseVisualStyleBackColor = true;
      this.btnCoinsNotes.Click += new System.EventHandler(this.btnCoinsNotes_Click);
      //
      // btnPrint
      //
      this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnPrint.Location = new System.Drawing.Point(313, 1);
      this.btnPrint.Margin = new System.Windows.Forms.Padding(4);
      this.btnPrint.Name = "btnPrint";
      this.btnPrint.Size = new System.Drawing.Size(231, 75);
      this.btnPrint.TabIndex = 5;
      this.btnPrint.Text = "Drucken";
      this.btnPrint.UseVisualStyleBackColor = true;
      this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
      //
      // pnlFooter
      //
      this.pnlFooter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.pnlFooter.Controls.Add(this.btnClose);
      this.pnlFooter.Controls.Add(this.btnPrint);
      this.pnlFooter.Controls.Add(this.btnCoinsNotes);
      this.pnlFooter.Location = new System.Drawing.Point(3, 168);
      this.pnlFooter.Name = "pnlFooter";
      this.pnlFooter.Size = new System.Drawing.Size(798, 75);
      this.pnlFooter.TabIndex = 6;
      //
      // frmDayCloseInfo
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.AutoScroll = true;
      this.ClientSize = new System.Drawing.Size(815, 289);
      this.ControlBox = false;
      this.Controls.Add(this.pnlFooter);
      this.Controls.Add(this.lblTip);
      this.Controls.Add(this.lblHeader);
      this.Controls.Add(this.ugDayClose);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Margin = new System.Windows.Forms.Padding(4);
      this.MaximizeBox = false;
      this.Name = "frmDayCloseInfo";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Info Tagesabschluss";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDayCloseInfo_FormClosing);
      this.Load += new System.EventHandler(this.frmDayCloseInfo_Load);
      ((System.ComponentModel.ISupportInitialize)(this.ugDayClose)).EndInit();
      this.pnlFooter.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
