namespace privitix
{
    partial class frmTableSelect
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
            this.ucAreas = new touchme.uctouchme();
            this.ucTables = new touchme.uctouchme();
            this.ucChairs = new touchme.uctouchme();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // ucAreas
            // 
            this.ucAreas.Dock = System.Windows.Forms.DockStyle.Top;
            this.ucAreas.Location = new System.Drawing.Point(0, 0);
            this.ucAreas.MouseEvents = false;
            this.ucAreas.Name = "ucAreas";
            this.ucAreas.Size = new System.Drawing.Size(1024, 80);
            this.ucAreas.TabIndex = 0;
            this.ucAreas.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucAreas_Clicked);
            // 
            // ucTables
            // 
            this.ucTables.AutoScroll = true;
            this.ucTables.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucTables.Location = new System.Drawing.Point(0, 80);
            this.ucTables.MouseEvents = false;
            this.ucTables.Name = "ucTables";
            this.ucTables.Size = new System.Drawing.Size(1024, 528);
            this.ucTables.TabIndex = 1;
            this.ucTables.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucTables_Clicked);
            // 
            // ucChairs
            // 
            this.ucChairs.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ucChairs.Location = new System.Drawing.Point(0, 608);
            this.ucChairs.MouseEvents = false;
            this.ucChairs.Name = "ucChairs";
            this.ucChairs.Size = new System.Drawing.Size(1024, 80);
            this.ucChairs.TabIndex = 2;
            this.ucChairs.Visible = false;
            this.ucChairs.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucChairs_Clicked);
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.btnCancel);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 688);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(1024, 80);
            this.pnlBottom.TabIndex = 3;
            // 
            // btnCancel
            // 
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnCancel.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(824, 0);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(200, 80);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmTableSelect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1024, 768);
            this.Controls.Add(this.ucTables);
            this.Controls.Add(this.ucChairs);
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.ucAreas);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmTableSelect";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "frmTableSelect";
            this.Load += new System.EventHandler(this.frmTableSelect_Load);
            this.pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private touchme.uctouchme ucAreas;
        private touchme.uctouchme ucTables;
        private touchme.uctouchme ucChairs;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Button btnCancel;
    }
}
