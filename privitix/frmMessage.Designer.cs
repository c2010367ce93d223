namespace privitix
{
    partial class frmMessage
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
            this.txtMessage = new System.Windows.Forms.TextBox();
            this.ucTMTextBlock = new touchme.uctouchme();
            this.btnSenMessage = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cbPrinters = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // txtMessage
            // 
            this.txtMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMessage.Location = new System.Drawing.Point(-1, 129);
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.Size = new System.Drawing.Size(911, 185);
            this.txtMessage.TabIndex = 0;
            // 
            // ucTMTextBlock
            // 
            this.ucTMTextBlock.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucTMTextBlock.BackColor = System.Drawing.Color.Snow;
            this.ucTMTextBlock.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucTMTextBlock.ButtonForeColor = System.Drawing.Color.White;
            this.ucTMTextBlock.Columns = ((short)(10));
            this.ucTMTextBlock.ForeColorSub = System.Drawing.Color.White;
            this.ucTMTextBlock.Gap = -1;
            this.ucTMTextBlock.ImageFolder = "";
            this.ucTMTextBlock.Location = new System.Drawing.Point(-1, -3);
            this.ucTMTextBlock.MaxFields = 40;
            this.ucTMTextBlock.MaxPosition = 0;
            this.ucTMTextBlock.MouseDownColor = System.Drawing.Color.Aqua;
            this.ucTMTextBlock.MouseEvents = false;
            this.ucTMTextBlock.MouseLeaveColor = System.Drawing.Color.Red;
            this.ucTMTextBlock.MouseUpColor = System.Drawing.Color.Pink;
            this.ucTMTextBlock.Name = "ucTMTextBlock";
            this.ucTMTextBlock.Page = ((short)(0));
            this.ucTMTextBlock.RelativeImageHeigt = 80;
            this.ucTMTextBlock.Rows = ((short)(3));
            this.ucTMTextBlock.Size = new System.Drawing.Size(911, 126);
            this.ucTMTextBlock.TabIndex = 44;
            this.ucTMTextBlock.Triangle = 0;
            this.ucTMTextBlock.Visible = false;
            this.ucTMTextBlock.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucTMTextBlock_Clicked);
            // 
            // btnSenMessage
            // 
            this.btnSenMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSenMessage.Location = new System.Drawing.Point(543, 320);
            this.btnSenMessage.Name = "btnSenMessage";
            this.btnSenMessage.Size = new System.Drawing.Size(210, 67);
            this.btnSenMessage.TabIndex = 45;
            this.btnSenMessage.Text = "Nachricht Drucken";
            this.btnSenMessage.UseVisualStyleBackColor = true;
            this.btnSenMessage.Click += new System.EventHandler(this.btnSenMessage_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(759, 320);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(151, 66);
            this.btnCancel.TabIndex = 46;
            this.btnCancel.Text = "abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // cbPrinters
            // 
            this.cbPrinters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbPrinters.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbPrinters.Location = new System.Drawing.Point(-1, 320);
            this.cbPrinters.Name = "cbPrinters";
            this.cbPrinters.Size = new System.Drawing.Size(538, 31);
            this.cbPrinters.TabIndex = 47;
            // 
            // frmMessage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(910, 396);
            this.Controls.Add(this.cbPrinters);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSenMessage);
            this.Controls.Add(this.ucTMTextBlock);
            this.Controls.Add(this.txtMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmMessage";
            this.Text = "frmMessage";
            this.Load += new System.EventHandler(this.frmMessage_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox txtMessage;
        private touchme.uctouchme ucTMTextBlock;
        private System.Windows.Forms.Button btnSenMessage;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ComboBox cbPrinters;
    }
}
