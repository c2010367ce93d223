namespace privitix.forms
{
    partial class frmUserSetting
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
            this.label1 = new System.Windows.Forms.Label();
            this.ucProductionPrinters = new touchme.uctouchme();
            this.ucPOS = new touchme.uctouchme();
            this.lblPOS = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cbPrinters = new System.Windows.Forms.ComboBox();
            this.lblDefaultPrinter = new System.Windows.Forms.Label();
            this.lblArea = new System.Windows.Forms.Label();
            this.ucAreas = new touchme.uctouchme();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(99, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Produktionsdrucker";
            // 
            // ucProductionPrinters
            // 
            this.ucProductionPrinters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucProductionPrinters.AutoScroll = true;
            this.ucProductionPrinters.BackColor = System.Drawing.Color.Snow;
            this.ucProductionPrinters.BorderAfterClicked = false;
            this.ucProductionPrinters.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucProductionPrinters.ButtonForeColor = System.Drawing.Color.White;
            this.ucProductionPrinters.CloseButton = false;
            this.ucProductionPrinters.Columns = ((short)(10));
            this.ucProductionPrinters.ForeColorSub = System.Drawing.Color.White;
            this.ucProductionPrinters.Gap = 1;
            this.ucProductionPrinters.HeaderCaption = "";
            this.ucProductionPrinters.ImageFolder = "";
            this.ucProductionPrinters.Location = new System.Drawing.Point(12, 37);
            this.ucProductionPrinters.MaxFields = 40;
            this.ucProductionPrinters.MaxPosition = 0;
            this.ucProductionPrinters.MouseDownColor = System.Drawing.Color.Aqua;
            this.ucProductionPrinters.MouseEvents = false;
            this.ucProductionPrinters.MouseLeaveColor = System.Drawing.Color.Red;
            this.ucProductionPrinters.MouseUpColor = System.Drawing.Color.Pink;
            this.ucProductionPrinters.Name = "ucProductionPrinters";
            this.ucProductionPrinters.Page = ((short)(0));
            this.ucProductionPrinters.RelativeImageHeigt = 80;
            this.ucProductionPrinters.Rows = ((short)(3));
            this.ucProductionPrinters.Size = new System.Drawing.Size(983, 171);
            this.ucProductionPrinters.TabIndex = 44;
            this.ucProductionPrinters.TouchCounter = false;
            this.ucProductionPrinters.Triangle = 0;
            this.ucProductionPrinters.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucProductionPrinters_Clicked);
            // 
            // ucPOS
            // 
            this.ucPOS.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucPOS.AutoScroll = true;
            this.ucPOS.BackColor = System.Drawing.Color.Snow;
            this.ucPOS.BorderAfterClicked = false;
            this.ucPOS.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucPOS.ButtonForeColor = System.Drawing.Color.White;
            this.ucPOS.CloseButton = false;
            this.ucPOS.Columns = ((short)(10));
            this.ucPOS.ForeColorSub = System.Drawing.Color.White;
            this.ucPOS.Gap = 1;
            this.ucPOS.HeaderCaption = "";
            this.ucPOS.ImageFolder = "";
            this.ucPOS.Location = new System.Drawing.Point(12, 237);
            this.ucPOS.MaxFields = 40;
            this.ucPOS.MaxPosition = 0;
            this.ucPOS.MouseDownColor = System.Drawing.Color.Aqua;
            this.ucPOS.MouseEvents = false;
            this.ucPOS.MouseLeaveColor = System.Drawing.Color.Red;
            this.ucPOS.MouseUpColor = System.Drawing.Color.Pink;
            this.ucPOS.Name = "ucPOS";
            this.ucPOS.Page = ((short)(0));
            this.ucPOS.RelativeImageHeigt = 80;
            this.ucPOS.Rows = ((short)(3));
            this.ucPOS.Size = new System.Drawing.Size(983, 171);
            this.ucPOS.TabIndex = 45;
            this.ucPOS.TouchCounter = false;
            this.ucPOS.Triangle = 0;
            this.ucPOS.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucPOS_Clicked);
            // 
            // lblPOS
            // 
            this.lblPOS.AutoSize = true;
            this.lblPOS.Location = new System.Drawing.Point(12, 221);
            this.lblPOS.Name = "lblPOS";
            this.lblPOS.Size = new System.Drawing.Size(29, 13);
            this.lblPOS.TabIndex = 46;
            this.lblPOS.Text = "POS";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(791, 593);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(204, 53);
            this.btnOK.TabIndex = 47;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(12, 593);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(204, 53);
            this.btnCancel.TabIndex = 48;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // cbPrinters
            // 
            this.cbPrinters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbPrinters.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbPrinters.Location = new System.Drawing.Point(11, 545);
            this.cbPrinters.Margin = new System.Windows.Forms.Padding(2);
            this.cbPrinters.Name = "cbPrinters";
            this.cbPrinters.Size = new System.Drawing.Size(984, 31);
            this.cbPrinters.TabIndex = 49;
            this.cbPrinters.SelectedIndexChanged += new System.EventHandler(this.cbPrinters_SelectedIndexChanged);
            // 
            // lblDefaultPrinter
            // 
            this.lblDefaultPrinter.AutoSize = true;
            this.lblDefaultPrinter.Location = new System.Drawing.Point(12, 530);
            this.lblDefaultPrinter.Name = "lblDefaultPrinter";
            this.lblDefaultPrinter.Size = new System.Drawing.Size(86, 13);
            this.lblDefaultPrinter.TabIndex = 50;
            this.lblDefaultPrinter.Text = "Standarddrucker";
            // 
            // lblArea
            // 
            this.lblArea.AutoSize = true;
            this.lblArea.Location = new System.Drawing.Point(11, 416);
            this.lblArea.Name = "lblArea";
            this.lblArea.Size = new System.Drawing.Size(41, 13);
            this.lblArea.TabIndex = 52;
            this.lblArea.Text = "Räume";
            // 
            // ucAreas
            // 
            this.ucAreas.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucAreas.AutoScroll = true;
            this.ucAreas.BackColor = System.Drawing.Color.Snow;
            this.ucAreas.BorderAfterClicked = false;
            this.ucAreas.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucAreas.ButtonForeColor = System.Drawing.Color.White;
            this.ucAreas.CloseButton = false;
            this.ucAreas.Columns = ((short)(10));
            this.ucAreas.ForeColorSub = System.Drawing.Color.White;
            this.ucAreas.Gap = 1;
            this.ucAreas.HeaderCaption = "";
            this.ucAreas.ImageFolder = "";
            this.ucAreas.Location = new System.Drawing.Point(11, 432);
            this.ucAreas.MaxFields = 40;
            this.ucAreas.MaxPosition = 0;
            this.ucAreas.MouseDownColor = System.Drawing.Color.Aqua;
            this.ucAreas.MouseEvents = false;
            this.ucAreas.MouseLeaveColor = System.Drawing.Color.Red;
            this.ucAreas.MouseUpColor = System.Drawing.Color.Pink;
            this.ucAreas.Name = "ucAreas";
            this.ucAreas.Page = ((short)(0));
            this.ucAreas.RelativeImageHeigt = 80;
            this.ucAreas.Rows = ((short)(3));
            this.ucAreas.Size = new System.Drawing.Size(983, 83);
            this.ucAreas.TabIndex = 51;
            this.ucAreas.TouchCounter = false;
            this.ucAreas.Triangle = 0;
            this.ucAreas.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucAreas_Clicked);
            // 
            // frmUserSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1007, 649);
            this.ControlBox = false;
            this.Controls.Add(this.lblArea);
            this.Controls.Add(this.ucAreas);
            this.Controls.Add(this.lblDefaultPrinter);
            this.Controls.Add(this.cbPrinters);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblPOS);
            this.Controls.Add(this.ucPOS);
            this.Controls.Add(this.ucProductionPrinters);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmUserSetting";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Einstellungen";
            this.Load += new System.EventHandler(this.frmUserSetting_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private touchme.uctouchme ucProductionPrinters;
        private touchme.uctouchme ucPOS;
        private System.Windows.Forms.Label lblPOS;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ComboBox cbPrinters;
        private System.Windows.Forms.Label lblDefaultPrinter;
        private System.Windows.Forms.Label lblArea;
        private touchme.uctouchme ucAreas;
    }
}
