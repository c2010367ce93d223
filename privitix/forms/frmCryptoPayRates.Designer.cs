namespace privitix.forms
{
    partial class frmCryptoPayRates
    {
        private System.ComponentModel.IContainer components = null;
        private touchme.uctouchme ucRates;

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
            this.ucRates = new touchme.uctouchme();
            this.SuspendLayout();
            // 
            // ucRates
            // 
            this.ucRates.BackColor = System.Drawing.Color.Snow;
            this.ucRates.BorderAfterClicked = false;
            this.ucRates.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucRates.ButtonForeColor = System.Drawing.Color.White;
            this.ucRates.CloseButton = false;
            this.ucRates.Columns = ((short)(3));
            this.ucRates.ForeColorSub = System.Drawing.Color.White;
            this.ucRates.Gap = -1;
            this.ucRates.HeaderCaption = "";
            this.ucRates.ImageFolder = "";
            this.ucRates.Location = new System.Drawing.Point(0, 0);
            this.ucRates.MaxFields = 40;
            this.ucRates.MaxPosition = 0;
            this.ucRates.MouseDownColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.ucRates.MouseEvents = true;
            this.ucRates.MouseLeaveColor = System.Drawing.Color.Snow;
            this.ucRates.MouseUpColor = System.Drawing.Color.Snow;
            this.ucRates.Name = "ucRates";
            this.ucRates.Page = ((short)(0));
            this.ucRates.RelativeImageHeigt = 80;
            this.ucRates.Rows = ((short)(7));
            this.ucRates.Size = new System.Drawing.Size(780, 550);
            this.ucRates.TabIndex = 1;
            this.ucRates.TouchCounter = false;
            this.ucRates.Triangle = 0;
            this.ucRates.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucRates_Clicked);
            // 
            // frmCryptoPayRates
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.ucRates);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCryptoPayRates";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.frmCryptoPayRates_Load);
            this.ResumeLayout(false);
        }
    }
}
