namespace privitix.forms
{
    partial class frmWebTouch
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
            this.webTouch = new Microsoft.Web.WebView2.WinForms.WebView2();
            this.lblLoading = new System.Windows.Forms.Label();
            this.btnLoadSetting = new System.Windows.Forms.Button();
            this.btnEnd = new System.Windows.Forms.Button();
            this.pnlLoading = new System.Windows.Forms.Panel();
            this.picLoading = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.webTouch)).BeginInit();
            this.pnlLoading.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLoading)).BeginInit();
            this.SuspendLayout();
            // 
            // webTouch
            // 
            this.webTouch.AllowExternalDrop = true;
            this.webTouch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.webTouch.CreationProperties = null;
            this.webTouch.DefaultBackgroundColor = System.Drawing.Color.White;
            this.webTouch.Location = new System.Drawing.Point(0, 0);
            this.webTouch.Margin = new System.Windows.Forms.Padding(0);
            this.webTouch.Name = "webTouch";
            this.webTouch.Size = new System.Drawing.Size(1224, 862);
            this.webTouch.TabIndex = 6;
            this.webTouch.ZoomFactor = 1D;
            this.webTouch.CoreWebView2InitializationCompleted += new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs>(this.webTouch_CoreWebView2InitializationCompleted);
            this.webTouch.NavigationCompleted += new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs>(this.webTouch_NavigationCompleted);
            // 
            // lblLoading
            // 
            this.lblLoading.Font = new System.Drawing.Font("Verdana", 24F);
            this.lblLoading.Location = new System.Drawing.Point(218, 21);
            this.lblLoading.Name = "lblLoading";
            this.lblLoading.Size = new System.Drawing.Size(1030, 256);
            this.lblLoading.TabIndex = 7;
            this.lblLoading.Text = "Kassa wird gestartet....";
            // 
            // btnLoadSetting
            // 
            this.btnLoadSetting.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLoadSetting.BackColor = System.Drawing.Color.FromArgb(0, 0, 64);
            this.btnLoadSetting.ForeColor = System.Drawing.Color.White;
            this.btnLoadSetting.Location = new System.Drawing.Point(956, 280);
            this.btnLoadSetting.Name = "btnLoadSetting";
            this.btnLoadSetting.Size = new System.Drawing.Size(283, 89);
            this.btnLoadSetting.TabIndex = 8;
            this.btnLoadSetting.Text = "Einstellungen Neu Laden";
            this.btnLoadSetting.UseVisualStyleBackColor = false;
            this.btnLoadSetting.Visible = false;
            this.btnLoadSetting.Click += new System.EventHandler(this.btnLoadSetting_Click);
            // 
            // btnEnd
            // 
            this.btnEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnEnd.BackColor = System.Drawing.Color.Maroon;
            this.btnEnd.ForeColor = System.Drawing.Color.White;
            this.btnEnd.Location = new System.Drawing.Point(3, 280);
            this.btnEnd.Name = "btnEnd";
            this.btnEnd.Size = new System.Drawing.Size(283, 89);
            this.btnEnd.TabIndex = 9;
            this.btnEnd.Text = "beenden";
            this.btnEnd.UseVisualStyleBackColor = false;
            this.btnEnd.Visible = false;
            this.btnEnd.Click += new System.EventHandler(this.btnEnd_Click);
            // 
            // pnlLoading
            // 
            this.pnlLoading.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlLoading.Controls.Add(this.picLoading);
            this.pnlLoading.Controls.Add(this.btnEnd);
            this.pnlLoading.Controls.Add(this.lblLoading);
            this.pnlLoading.Controls.Add(this.btnLoadSetting);
            this.pnlLoading.Location = new System.Drawing.Point(0, 0);
            this.pnlLoading.Name = "pnlLoading";
            this.pnlLoading.Size = new System.Drawing.Size(1261, 383);
            this.pnlLoading.TabIndex = 10;
            // 
            // picLoading
            // 
            this.picLoading.Location = new System.Drawing.Point(12, 21);
            this.picLoading.Name = "picLoading";
            this.picLoading.Size = new System.Drawing.Size(200, 103);
            this.picLoading.TabIndex = 8;
            this.picLoading.TabStop = false;
            // 
            // frmWebTouch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1260, 911);
            this.ControlBox = false;
            this.Controls.Add(this.pnlLoading);
            this.Controls.Add(this.webTouch);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "frmWebTouch";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmWebTouch";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmWebTouch_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmWebTouch_FormClosed);
            this.Load += new System.EventHandler(this.frmWebTouch_Load);
            this.Resize += new System.EventHandler(this.frmWebTouch_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.webTouch)).EndInit();
            this.pnlLoading.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picLoading)).EndInit();
            this.ResumeLayout(false);

        }

        private Microsoft.Web.WebView2.WinForms.WebView2 webTouch;
        private System.Windows.Forms.Label lblLoading;
        private System.Windows.Forms.Button btnLoadSetting;
        private System.Windows.Forms.Button btnEnd;
        private System.Windows.Forms.Panel pnlLoading;
        private System.Windows.Forms.PictureBox picLoading;
    }
}
