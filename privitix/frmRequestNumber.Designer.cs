namespace privitix
{
    partial class frmRequestNumber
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
            this.lblRequestNumber = new System.Windows.Forms.Label();
            this.txtRequestNumber = new System.Windows.Forms.TextBox();
            this.lblRequestDate = new System.Windows.Forms.Label();
            this.dtpRequestDate = new System.Windows.Forms.DateTimePicker();
            this.lblRequestNote = new System.Windows.Forms.Label();
            this.txtRequestNote = new System.Windows.Forms.TextBox();
            this.ucNumbers = new touchme.uctouchme();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblRequestNumber
            // 
            this.lblRequestNumber.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRequestNumber.Location = new System.Drawing.Point(12, 9);
            this.lblRequestNumber.Name = "lblRequestNumber";
            this.lblRequestNumber.Size = new System.Drawing.Size(360, 30);
            this.lblRequestNumber.TabIndex = 0;
            this.lblRequestNumber.Text = "Anforderungsnummer";
            // 
            // txtRequestNumber
            // 
            this.txtRequestNumber.Font = new System.Drawing.Font("Verdana", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRequestNumber.Location = new System.Drawing.Point(12, 42);
            this.txtRequestNumber.Name = "txtRequestNumber";
            this.txtRequestNumber.Size = new System.Drawing.Size(360, 40);
            this.txtRequestNumber.TabIndex = 1;
            // 
            // lblRequestDate
            // 
            this.lblRequestDate.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRequestDate.Location = new System.Drawing.Point(12, 92);
            this.lblRequestDate.Name = "lblRequestDate";
            this.lblRequestDate.Size = new System.Drawing.Size(360, 30);
            this.lblRequestDate.TabIndex = 2;
            this.lblRequestDate.Text = "Anforderung für Datum";
            // 
            // dtpRequestDate
            // 
            this.dtpRequestDate.Font = new System.Drawing.Font("Verdana", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dtpRequestDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpRequestDate.Location = new System.Drawing.Point(12, 125);
            this.dtpRequestDate.Name = "dtpRequestDate";
            this.dtpRequestDate.Size = new System.Drawing.Size(360, 40);
            this.dtpRequestDate.TabIndex = 3;
            // 
            // lblRequestNote
            // 
            this.lblRequestNote.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRequestNote.Location = new System.Drawing.Point(12, 175);
            this.lblRequestNote.Name = "lblRequestNote";
            this.lblRequestNote.Size = new System.Drawing.Size(360, 30);
            this.lblRequestNote.TabIndex = 4;
            this.lblRequestNote.Text = "Notiz";
            // 
            // txtRequestNote
            // 
            this.txtRequestNote.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRequestNote.Location = new System.Drawing.Point(12, 208);
            this.txtRequestNote.Multiline = true;
            this.txtRequestNote.Name = "txtRequestNote";
            this.txtRequestNote.Size = new System.Drawing.Size(360, 120);
            this.txtRequestNote.TabIndex = 5;
            // 
            // ucNumbers
            // 
            this.ucNumbers.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucNumbers.ButtonForeColor = System.Drawing.Color.White;
            this.ucNumbers.Columns = ((short)(3));
            this.ucNumbers.Gap = 5;
            this.ucNumbers.Location = new System.Drawing.Point(384, 9);
            this.ucNumbers.MouseEvents = false;
            this.ucNumbers.Name = "ucNumbers";
            this.ucNumbers.Rows = ((short)(5));
            this.ucNumbers.Size = new System.Drawing.Size(300, 319);
            this.ucNumbers.TabIndex = 6;
            this.ucNumbers.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucNumbers_Clicked);
            // 
            // btnOK
            // 
            this.btnOK.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOK.Location = new System.Drawing.Point(384, 340);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(145, 60);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(539, 340);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(145, 60);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmRequestNumber
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(696, 412);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.ucNumbers);
            this.Controls.Add(this.txtRequestNote);
            this.Controls.Add(this.lblRequestNote);
            this.Controls.Add(this.dtpRequestDate);
            this.Controls.Add(this.lblRequestDate);
            this.Controls.Add(this.txtRequestNumber);
            this.Controls.Add(this.lblRequestNumber);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmRequestNumber";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmRequestNumber";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.frmRequestNumber_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblRequestNumber;
        private System.Windows.Forms.TextBox txtRequestNumber;
        private System.Windows.Forms.Label lblRequestDate;
        private System.Windows.Forms.DateTimePicker dtpRequestDate;
        private System.Windows.Forms.Label lblRequestNote;
        private System.Windows.Forms.TextBox txtRequestNote;
        private touchme.uctouchme ucNumbers;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
