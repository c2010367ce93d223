/*
 * Shows a borderless, topmost message panel with a title, a message and up to two buttons,
 * configured through its public properties before it is shown. On Load the texts are copied into
 * the read-only text boxes, the form is placed on the monitor chosen by GlobalVars, and
 * SetupControls applies buttons, timers and colours. The buttons store a DialogResult in Result
 * and hide the form instead of closing it, so the caller reads Result afterwards. MinDuration
 * delays the buttons and MaxDuration hides the form automatically, both counted in seconds.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using privitix.classes;

namespace privitix
{
	/// <summary>
	/// form to display messages to customer
	/// </summary>
	public class frmMessageBox : System.Windows.Forms.Form
	{
		#region constructur, destructors and methods
		public frmMessageBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region properties
		/// <summary>
		/// Property for message text
		/// </summary>
		public string MessageText{ get; set; }

		/// <summary>
		/// Property for title text
		/// </summary>
		public string TitleText { get; set; }

		/// <summary>
		/// Property for return status
		/// </summary>
		public System.Windows.Forms.DialogResult Result { get; set; }

		/// <summary>
		/// Property for buttons
		/// </summary>
		public System.Windows.Forms.MessageBoxButtons Buttons { get; set; }

		/// <summary>
		/// Property for message duration
		/// </summary>
		public int MinDuration { get; set; }

		/// <summary>
		/// Property for message duration
		/// </summary>
		public int MaxDuration { get; set; }

		/// <summary>
		/// Property for background color
		/// </summary>
		public System.Drawing.Color BackgroundColor { get; set; } = System.Drawing.Color.DarkOrange;
		#endregion

		#region events

		// Form has been loaded
		private void frmMessageBox_Load(object sender, System.EventArgs e)
		{
            // The properties are read here and not in their setters, so they must be set before
            // the form is first shown.
            this.txtTitle.Text = TitleText;
            this.txtMessage.Text = MessageText;
			// position window centerscreen
			this.SetupLayout();

		}

		//button OK has been clicked
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.Result = System.Windows.Forms.DialogResult.OK;
			this.Hide();
		}

		// button Cancel has been clicked
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Result = System.Windows.Forms.DialogResult.Cancel;
			this.Hide();
		}
		#endregion

		#region private methods

		/// <summary>
		/// Layout of the form
		/// </summary>
		private void SetupLayout()
		{
			System.Windows.Forms.Screen[] myScreens = System.Windows.Forms.Screen.AllScreens;
            // The top and width are overwritten below. The form spans GlobalVars.MainFormWidth
            // from the monitor's left edge and is centred only vertically: bounds Top 0 and Height
            // 1080 with a form height of 505 give Top = 0 + 540 - 252 = 288.
            this.Location = myScreens[GlobalVars.MonitorIndex].Bounds.Location;
			this.Left = myScreens[GlobalVars.MonitorIndex].Bounds.Left;
			this.Width = GlobalVars.MainFormWidth;
			this.Top = myScreens[GlobalVars.MonitorIndex].Bounds.Top + (myScreens[GlobalVars.MonitorIndex].Bounds.Height /2 - this.Height /2);
			this.SetupControls();
		}


		/// <summary>
		/// Sets controls depending on parameters
		/// </summary>
		private void SetupControls()
		{
			// While MinDuration is positive, both buttons stay hidden until timMinDuration ticks;
			// a MinDuration of 3 gives a 3000 ms interval.
			if (this.MinDuration > 0)
			{
				// start Timer
				this.timMinDuration.Interval = this.MinDuration * 1000;
				this.timMinDuration.Enabled = true;
				this.btnCancel.Visible = false;
				this.btnOK.Visible = false;
			}
			else
			{
				// Cancel appears only for OKCancel, RetryCancel and YesNoCancel, and OK only for
				// OK and OKCancel. Any other MessageBoxButtons value leaves no button to dismiss
				// the form.
				this.btnCancel.Visible = (this.Buttons == System.Windows.Forms.MessageBoxButtons.OKCancel || this.Buttons == System.Windows.Forms.MessageBoxButtons.RetryCancel ||  this.Buttons == System.Windows.Forms.MessageBoxButtons.YesNoCancel);
				this.btnOK.Visible = (this.Buttons == System.Windows.Forms.MessageBoxButtons.OK || this.Buttons == System.Windows.Forms.MessageBoxButtons.OKCancel);
			}
			if (MaxDuration > 0)
			{
				// start Timer
				this.timMaxDuration.Interval = this.MaxDuration * 1000;
				// MaxDuration hides the form without touching Result, so Result keeps whatever
				// value it already had.
				this.timMaxDuration.Enabled = true;

			}

			// set back color
			this.BackColor =this.BackgroundColor;
			// The chosen background colour replaces the Maroon set in InitializeComponent.
			this.txtMessage.BackColor =this.BackgroundColor;
			this.txtTitle.BackColor = this.BackgroundColor;
			// OK is right-aligned using Cancel's left offset as the margin: a width of 1280, an OK
			// width of 475 and a Cancel left of 15 give 790.
			this.btnOK.Left = this.Width - this.btnOK.Width - this.btnCancel.Left;
			this.txtMessage.Width = this.Width - this.txtMessage.Left;
			this.txtTitle.Width = this.Width - this.txtTitle.Left;										  
		}

		// event minDuration has expired
		// display Buttons after Button specific Duration
		private void timMinDuration_Tick(object sender, System.EventArgs e)
		{
			// The same visibility rules as in SetupControls are applied once the minimum duration
			// has elapsed.
			this.btnCancel.Visible = (this.Buttons == System.Windows.Forms.MessageBoxButtons.OKCancel || this.Buttons == System.Windows.Forms.MessageBoxButtons.RetryCancel ||  this.Buttons == System.Windows.Forms.MessageBoxButtons.YesNoCancel);
			this.btnOK.Visible = (this.Buttons == System.Windows.Forms.MessageBoxButtons.OK || this.Buttons == System.Windows.Forms.MessageBoxButtons.OKCancel);
		}

		// event max expired
		private void timMaxDuration_Tick(object sender, System.EventArgs e)
		{
			this.Hide();
		}

		#endregion

		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.TextBox txtTitle;
		private System.Windows.Forms.TextBox txtMessage;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Timer timMinDuration;
		private System.Windows.Forms.Timer timMaxDuration;

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
			this.txtTitle = new System.Windows.Forms.TextBox();
			this.txtMessage = new System.Windows.Forms.TextBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.timMinDuration = new System.Windows.Forms.Timer(this.components);
			this.timMaxDuration = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// txtTitle
			// 
			this.txtTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTitle.BackColor = System.Drawing.Color.Maroon;
			this.txtTitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtTitle.Font = new System.Drawing.Font("Courier New", 26.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtTitle.ForeColor = System.Drawing.Color.White;
			this.txtTitle.Location = new System.Drawing.Point(15, 5);
			this.txtTitle.Margin = new System.Windows.Forms.Padding(4);
			this.txtTitle.Multiline = true;
			this.txtTitle.Name = "txtTitle";
			this.txtTitle.ReadOnly = true;
			this.txtTitle.Size = new System.Drawing.Size(1250, 68);
			this.txtTitle.TabIndex = 0;
			this.txtTitle.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// txtMessage
			// 
			this.txtMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.txtMessage.BackColor = System.Drawing.Color.Maroon;
			this.txtMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtMessage.Font = new System.Drawing.Font("Courier New", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtMessage.ForeColor = System.Drawing.Color.White;
			this.txtMessage.Location = new System.Drawing.Point(15, 80);
			this.txtMessage.Margin = new System.Windows.Forms.Padding(4);
			this.txtMessage.Multiline = true;
			this.txtMessage.Name = "txtMessage";
			this.txtMessage.ReadOnly = true;
			this.txtMessage.Size = new System.Drawing.Size(1250, 324);
			this.txtMessage.TabIndex = 1;
			this.txtMessage.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.btnCancel.Font = new System.Drawing.Font("Courier New", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnCancel.ForeColor = System.Drawing.Color.White;
			this.btnCancel.Location = new System.Drawing.Point(15, 411);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(499, 68);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Abbrechen";
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.BackColor = System.Drawing.Color.DarkOliveGreen;
			this.btnOK.Font = new System.Drawing.Font("Courier New", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnOK.ForeColor = System.Drawing.Color.White;
			this.btnOK.Location = new System.Drawing.Point(790, 411);
			this.btnOK.Margin = new System.Windows.Forms.Padding(4);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(475, 68);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// timMinDuration
			// 
			this.timMinDuration.Interval = 1000;
			this.timMinDuration.Tick += new System.EventHandler(this.timMinDuration_Tick);
			// 
			// timMaxDuration
			// 
			this.timMaxDuration.Interval = 1000;
			this.timMaxDuration.Tick += new System.EventHandler(this.timMaxDuration_Tick);
			// 
			// frmMessageBox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.Maroon;
			this.ClientSize = new System.Drawing.Size(1280, 505);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.txtMessage);
			this.Controls.Add(this.txtTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Margin = new System.Windows.Forms.Padding(4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmMessageBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.TransparencyKey = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
			this.Load += new System.EventHandler(this.frmMessageBox_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
