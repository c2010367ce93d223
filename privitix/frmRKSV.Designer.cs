namespace privitix
{
    partial class frmRKSV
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
            this.btnStart = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnZero = new System.Windows.Forms.Button();
            this.txtPosIdentificationNr = new System.Windows.Forms.TextBox();
            this.lblID = new System.Windows.Forms.Label();
            this.btnSignUnsigned = new System.Windows.Forms.Button();
            this.lblFiskalTrustState = new System.Windows.Forms.Label();
            this.btnTestCard = new System.Windows.Forms.Button();
            this.lblLastResult = new System.Windows.Forms.Label();
            this.btnMonthlyReport = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.lblExportStart = new System.Windows.Forms.Label();
            this.lblExportEnd = new System.Windows.Forms.Label();
            this.dateExportStart = new System.Windows.Forms.DateTimePicker();
            this.dateExportEnd = new System.Windows.Forms.DateTimePicker();
            this.lblFONStatusPos = new System.Windows.Forms.Label();
            this.lblFONStateSe = new System.Windows.Forms.Label();
            this.lblFONStateSEResult = new System.Windows.Forms.Label();
            this.lblFONStatePOSResult = new System.Windows.Forms.Label();
            this.lblLastCheckResult = new System.Windows.Forms.Label();
            this.lblLastCheck = new System.Windows.Forms.Label();
            this.btnCheckLastZero = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnStart
            // 
            this.btnStart.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.btnStart.Font = new System.Drawing.Font("Verdana", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStart.Location = new System.Drawing.Point(11, 145);
            this.btnStart.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(417, 90);
            this.btnStart.TabIndex = 0;
            this.btnStart.Text = "Inbetriebnahme";
            this.btnStart.UseVisualStyleBackColor = false;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.btnClose.Location = new System.Drawing.Point(433, 145);
            this.btnClose.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(419, 90);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Außerbetriebnahme";
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnZero
            // 
            this.btnZero.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.btnZero.Location = new System.Drawing.Point(11, 10);
            this.btnZero.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.btnZero.Name = "btnZero";
            this.btnZero.Size = new System.Drawing.Size(417, 90);
            this.btnZero.TabIndex = 2;
            this.btnZero.Text = "Nullbeleg";
            this.btnZero.UseVisualStyleBackColor = false;
            this.btnZero.Click += new System.EventHandler(this.btnZero_Click);
            // 
            // txtPosIdentificationNr
            // 
            this.txtPosIdentificationNr.Location = new System.Drawing.Point(444, 106);
            this.txtPosIdentificationNr.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.txtPosIdentificationNr.Name = "txtPosIdentificationNr";
            this.txtPosIdentificationNr.Size = new System.Drawing.Size(405, 22);
            this.txtPosIdentificationNr.TabIndex = 3;
            // 
            // lblID
            // 
            this.lblID.AutoSize = true;
            this.lblID.Location = new System.Drawing.Point(19, 106);
            this.lblID.Name = "lblID";
            this.lblID.Size = new System.Drawing.Size(192, 17);
            this.lblID.TabIndex = 4;
            this.lblID.Text = "Kassenidentifikationsnummer";
            // 
            // btnSignUnsigned
            // 
            this.btnSignUnsigned.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.btnSignUnsigned.Location = new System.Drawing.Point(435, 10);
            this.btnSignUnsigned.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.btnSignUnsigned.Name = "btnSignUnsigned";
            this.btnSignUnsigned.Size = new System.Drawing.Size(417, 90);
            this.btnSignUnsigned.TabIndex = 5;
            this.btnSignUnsigned.Text = "Nacherfassung";
            this.btnSignUnsigned.UseVisualStyleBackColor = false;
            this.btnSignUnsigned.Click += new System.EventHandler(this.btnSignUnsigned_Click);
            // 
            // lblFiskalTrustState
            // 
            this.lblFiskalTrustState.BackColor = System.Drawing.Color.Red;
            this.lblFiskalTrustState.ForeColor = System.Drawing.Color.White;
            this.lblFiskalTrustState.Location = new System.Drawing.Point(7, 436);
            this.lblFiskalTrustState.Name = "lblFiskalTrustState";
            this.lblFiskalTrustState.Size = new System.Drawing.Size(415, 52);
            this.lblFiskalTrustState.TabIndex = 6;
            this.lblFiskalTrustState.Text = "Fiskaltrust Status:";
            // 
            // btnTestCard
            // 
            this.btnTestCard.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.btnTestCard.Location = new System.Drawing.Point(435, 246);
            this.btnTestCard.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.btnTestCard.Name = "btnTestCard";
            this.btnTestCard.Size = new System.Drawing.Size(415, 86);
            this.btnTestCard.TabIndex = 7;
            this.btnTestCard.Text = "Karte testen";
            this.btnTestCard.UseVisualStyleBackColor = false;
            this.btnTestCard.Click += new System.EventHandler(this.btnTestCard_Click);
            // 
            // lblLastResult
            // 
            this.lblLastResult.BackColor = System.Drawing.Color.Red;
            this.lblLastResult.ForeColor = System.Drawing.Color.White;
            this.lblLastResult.Location = new System.Drawing.Point(429, 436);
            this.lblLastResult.Name = "lblLastResult";
            this.lblLastResult.Size = new System.Drawing.Size(415, 52);
            this.lblLastResult.TabIndex = 8;
            this.lblLastResult.Text = "Letzter Signatur Status:";
            // 
            // btnMonthlyReport
            // 
            this.btnMonthlyReport.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.btnMonthlyReport.Location = new System.Drawing.Point(13, 246);
            this.btnMonthlyReport.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.btnMonthlyReport.Name = "btnMonthlyReport";
            this.btnMonthlyReport.Size = new System.Drawing.Size(415, 86);
            this.btnMonthlyReport.TabIndex = 9;
            this.btnMonthlyReport.Text = "Monatsbericht";
            this.btnMonthlyReport.UseVisualStyleBackColor = false;
            this.btnMonthlyReport.Click += new System.EventHandler(this.btnMonthlyReport_Click);
            // 
            // btnExport
            // 
            this.btnExport.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.btnExport.Location = new System.Drawing.Point(437, 337);
            this.btnExport.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(412, 86);
            this.btnExport.TabIndex = 12;
            this.btnExport.Text = "Export Datenerfassungsprotokoll (RKSV-DEP)";
            this.btnExport.UseVisualStyleBackColor = false;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // lblExportStart
            // 
            this.lblExportStart.Location = new System.Drawing.Point(19, 337);
            this.lblExportStart.Name = "lblExportStart";
            this.lblExportStart.Size = new System.Drawing.Size(103, 21);
            this.lblExportStart.TabIndex = 13;
            this.lblExportStart.Text = "Export ab";
            this.lblExportStart.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblExportEnd
            // 
            this.lblExportEnd.Location = new System.Drawing.Point(19, 373);
            this.lblExportEnd.Name = "lblExportEnd";
            this.lblExportEnd.Size = new System.Drawing.Size(103, 23);
            this.lblExportEnd.TabIndex = 14;
            this.lblExportEnd.Text = "bis";
            this.lblExportEnd.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // dateExportStart
            // 
            this.dateExportStart.Location = new System.Drawing.Point(137, 337);
            this.dateExportStart.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.dateExportStart.Name = "dateExportStart";
            this.dateExportStart.Size = new System.Drawing.Size(285, 22);
            this.dateExportStart.TabIndex = 15;
            // 
            // dateExportEnd
            // 
            this.dateExportEnd.Location = new System.Drawing.Point(137, 373);
            this.dateExportEnd.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.dateExportEnd.Name = "dateExportEnd";
            this.dateExportEnd.Size = new System.Drawing.Size(285, 22);
            this.dateExportEnd.TabIndex = 16;
            // 
            // lblFONStatusPos
            // 
            this.lblFONStatusPos.AutoSize = true;
            this.lblFONStatusPos.Location = new System.Drawing.Point(7, 505);
            this.lblFONStatusPos.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblFONStatusPos.Name = "lblFONStatusPos";
            this.lblFONStatusPos.Size = new System.Drawing.Size(124, 17);
            this.lblFONStatusPos.TabIndex = 17;
            this.lblFONStatusPos.Text = "FON Status Kassa";
            // 
            // lblFONStateSe
            // 
            this.lblFONStateSe.AutoSize = true;
            this.lblFONStateSe.Location = new System.Drawing.Point(7, 554);
            this.lblFONStateSe.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblFONStateSe.Name = "lblFONStateSe";
            this.lblFONStateSe.Size = new System.Drawing.Size(180, 17);
            this.lblFONStateSe.TabIndex = 18;
            this.lblFONStateSe.Text = "FON Status Signatureinheit";
            // 
            // lblFONStateSEResult
            // 
            this.lblFONStateSEResult.AutoSize = true;
            this.lblFONStateSEResult.ForeColor = System.Drawing.Color.White;
            this.lblFONStateSEResult.Location = new System.Drawing.Point(267, 554);
            this.lblFONStateSEResult.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblFONStateSEResult.Name = "lblFONStateSEResult";
            this.lblFONStateSEResult.Size = new System.Drawing.Size(0, 17);
            this.lblFONStateSEResult.TabIndex = 20;
            // 
            // lblFONStatePOSResult
            // 
            this.lblFONStatePOSResult.AutoSize = true;
            this.lblFONStatePOSResult.ForeColor = System.Drawing.Color.White;
            this.lblFONStatePOSResult.Location = new System.Drawing.Point(267, 505);
            this.lblFONStatePOSResult.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblFONStatePOSResult.Name = "lblFONStatePOSResult";
            this.lblFONStatePOSResult.Size = new System.Drawing.Size(0, 17);
            this.lblFONStatePOSResult.TabIndex = 19;
            // 
            // lblLastCheckResult
            // 
            this.lblLastCheckResult.AutoSize = true;
            this.lblLastCheckResult.ForeColor = System.Drawing.Color.White;
            this.lblLastCheckResult.Location = new System.Drawing.Point(267, 615);
            this.lblLastCheckResult.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLastCheckResult.Name = "lblLastCheckResult";
            this.lblLastCheckResult.Size = new System.Drawing.Size(0, 17);
            this.lblLastCheckResult.TabIndex = 22;
            // 
            // lblLastCheck
            // 
            this.lblLastCheck.AutoSize = true;
            this.lblLastCheck.Location = new System.Drawing.Point(7, 615);
            this.lblLastCheck.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLastCheck.Name = "lblLastCheck";
            this.lblLastCheck.Size = new System.Drawing.Size(217, 17);
            this.lblLastCheck.TabIndex = 21;
            this.lblLastCheck.Text = "FON Ergebnis letzter Belegcheck";
            // 
            // btnCheckLastZero
            // 
            this.btnCheckLastZero.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.btnCheckLastZero.Font = new System.Drawing.Font("Verdana", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCheckLastZero.Location = new System.Drawing.Point(11, 682);
            this.btnCheckLastZero.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.btnCheckLastZero.Name = "btnCheckLastZero";
            this.btnCheckLastZero.Size = new System.Drawing.Size(417, 90);
            this.btnCheckLastZero.TabIndex = 23;
            this.btnCheckLastZero.Text = "letzten Nullbeleg Online prüfen";
            this.btnCheckLastZero.UseVisualStyleBackColor = false;
            this.btnCheckLastZero.Click += new System.EventHandler(this.btnCheckLastZero_Click);
            // 
            // frmRKSV
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(863, 778);
            this.Controls.Add(this.btnCheckLastZero);
            this.Controls.Add(this.lblLastCheckResult);
            this.Controls.Add(this.lblLastCheck);
            this.Controls.Add(this.lblFONStateSEResult);
            this.Controls.Add(this.lblFONStatePOSResult);
            this.Controls.Add(this.lblFONStateSe);
            this.Controls.Add(this.lblFONStatusPos);
            this.Controls.Add(this.dateExportEnd);
            this.Controls.Add(this.dateExportStart);
            this.Controls.Add(this.lblExportEnd);
            this.Controls.Add(this.lblExportStart);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnMonthlyReport);
            this.Controls.Add(this.lblLastResult);
            this.Controls.Add(this.btnTestCard);
            this.Controls.Add(this.lblFiskalTrustState);
            this.Controls.Add(this.btnSignUnsigned);
            this.Controls.Add(this.lblID);
            this.Controls.Add(this.txtPosIdentificationNr);
            this.Controls.Add(this.btnZero);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnStart);
            this.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.Name = "frmRKSV";
            this.Text = "RKSV";
            this.Load += new System.EventHandler(this.frmRKSV_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnZero;
        private System.Windows.Forms.TextBox txtPosIdentificationNr;
        private System.Windows.Forms.Label lblID;
        private System.Windows.Forms.Button btnSignUnsigned;
        private System.Windows.Forms.Label lblFiskalTrustState;
        private System.Windows.Forms.Button btnTestCard;
        private System.Windows.Forms.Label lblLastResult;
        private System.Windows.Forms.Button btnMonthlyReport;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Label lblExportStart;
        private System.Windows.Forms.Label lblExportEnd;
        private System.Windows.Forms.DateTimePicker dateExportStart;
        private System.Windows.Forms.DateTimePicker dateExportEnd;
        private System.Windows.Forms.Label lblFONStatusPos;
        private System.Windows.Forms.Label lblFONStateSe;
        private System.Windows.Forms.Label lblFONStateSEResult;
        private System.Windows.Forms.Label lblFONStatePOSResult;
        private System.Windows.Forms.Label lblLastCheckResult;
        private System.Windows.Forms.Label lblLastCheck;
        private System.Windows.Forms.Button btnCheckLastZero;
    }
}
