/*
 * A dialog collects an amount to book, either as a plain decimal or as a count of a configured
 * voucher. On load it styles its controls from GlobalVars.Setting, shows an extra button when a
 * top-up type is configured, and builds a grid of voucher buttons from the VoucherTypes setting.
 * The touch keypad edits the text box, and picking a voucher turns that field into a quantity and
 * records the voucher's index and label. OK, Return or the extra button hide the form so the
 * caller can then read Amount and IncreaseType, while Cancel and closing dispose it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO.Ports;
using System.Drawing.Printing;
using touchme;
using privitix.classes;

namespace privitix
{
	public class frmIncrease : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtAMO;
		private System.Windows.Forms.Label lblAMO;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components;

		private System.Windows.Forms.Button btnAddIncrease;
		
		private const string cstrErrMsg = "Fehler in Anwendung Proc: ";

		/// <summary>
		/// Computed from the current text on every read, so it reflects whatever is in the box at
		/// that moment. Convert.ToDecimal parses with the current culture, and the keypad's comma
		/// and the preset "10,00" read as decimals only where the comma is the decimal separator.
		/// </summary>
		public decimal Amount
		{
			get
			{
				try
				{
					
					// With a voucher selected, the entered number is a quantity and the configured
					// value is in hundredths; a value of 500 and quantity 3 give 15.
					if (SelectedVoucher == -1)
						return Convert.ToDecimal(txtAMO.Text);
					else
						return Convert.ToDecimal((VoucherAmounts[SelectedVoucher] * Convert.ToDecimal(txtAMO.Text)) / 100);
				}
				catch (Exception exc) 
				{
					MessageBox.Show(exc.Message, "Fehler in Anwendung");
					// Text that cannot be converted shows the error and yields 0 rather than
					// throwing to the caller.
					return 0;
				}
			}
		}
		/// <summary>
		/// Holds one of three values: empty, the configured top-up type, or "Bon " plus the voucher
		/// name after a voucher is picked.
		/// </summary>
		public string IncreaseType
		{
			get
			{
				return this.addIncrease;
			}
		}
		private string addIncrease="";
		private touchme.uctouchme ucVoucherTypes;
		/// <summary>
		/// Each row holds [index, name] and is handed to the voucher button grid.
		/// </summary>
		private string[,] VoucherTypes;
		/// <summary>
		/// Holds the integer value parsed for each voucher, at the same index as VoucherTypes.
		/// </summary>
		private decimal[] VoucherAmounts;
		/// <summary>
		/// A value of -1 means no voucher is picked and the text is a plain amount.
		/// </summary>
		private int SelectedVoucher=-1;
		/// <summary>
		/// The keypad handler looks up this control name to find the box it edits.
		/// </summary>
		private string sLastFocusedControl = "txtAMO";
		/// <summary>
		/// Cleared after the first keypad digit so that later digits append.
		/// </summary>
		private bool bFirstNumberClick = true;
		private touchme.uctouchme ucNumbers;
		public frmIncrease()
		{
			InitializeComponent();
		}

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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.txtAMO = new System.Windows.Forms.TextBox();
			this.lblAMO = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnAddIncrease = new System.Windows.Forms.Button();
			this.ucVoucherTypes = new touchme.uctouchme();
			this.ucNumbers = new touchme.uctouchme();
			this.SuspendLayout();
			// 
			// txtAMO
			// 
			this.txtAMO.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtAMO.Location = new System.Drawing.Point(340, 10);
			this.txtAMO.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.txtAMO.Name = "txtAMO";
			this.txtAMO.Size = new System.Drawing.Size(169, 32);
			this.txtAMO.TabIndex = 0;
			this.txtAMO.Text = "10,00";
			this.txtAMO.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// lblAMO
			// 
			this.lblAMO.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblAMO.Location = new System.Drawing.Point(10, 20);
			this.lblAMO.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblAMO.Name = "lblAMO";
			this.lblAMO.Size = new System.Drawing.Size(320, 29);
			this.lblAMO.TabIndex = 1;
			this.lblAMO.Text = "Betrag:";
			// 
			// btnOK
			// 
			this.btnOK.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnOK.Location = new System.Drawing.Point(450, 60);
			this.btnOK.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(60, 60);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "ok";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnCancel.Location = new System.Drawing.Point(10, 70);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(110, 60);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "abbrechen";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnAddIncrease
			// 
			this.btnAddIncrease.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnAddIncrease.Location = new System.Drawing.Point(370, 60);
			this.btnAddIncrease.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.btnAddIncrease.Name = "btnAddIncrease";
			this.btnAddIncrease.Size = new System.Drawing.Size(80, 60);
			this.btnAddIncrease.TabIndex = 4;
			this.btnAddIncrease.Visible = false;
			this.btnAddIncrease.Click += new System.EventHandler(this.btnAddIncrease_Click);
			// 
			// ucVoucherTypes
			// 
			this.ucVoucherTypes.BackColor = System.Drawing.Color.Snow;
			this.ucVoucherTypes.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ucVoucherTypes.ButtonForeColor = System.Drawing.Color.White;
			this.ucVoucherTypes.Columns = ((System.Int16)(2));
			this.ucVoucherTypes.ForeColorSub = System.Drawing.Color.White;
			this.ucVoucherTypes.Gap = -1;
			this.ucVoucherTypes.ImageFolder = "";
			this.ucVoucherTypes.Location = new System.Drawing.Point(10, 140);
			this.ucVoucherTypes.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.ucVoucherTypes.MaxFields = 40;
			this.ucVoucherTypes.MaxPosition = 0;
			this.ucVoucherTypes.MouseDownColor = System.Drawing.Color.Aqua;
			this.ucVoucherTypes.MouseEvents = true;
			this.ucVoucherTypes.MouseLeaveColor = System.Drawing.Color.Red;
			this.ucVoucherTypes.MouseUpColor = System.Drawing.Color.Pink;
			this.ucVoucherTypes.Name = "ucVoucherTypes";
			this.ucVoucherTypes.Page = ((System.Int16)(0));
			this.ucVoucherTypes.RelativeImageHeigt = 80;
			this.ucVoucherTypes.Rows = ((System.Int16)(7));
			this.ucVoucherTypes.Size = new System.Drawing.Size(500, 60);
			this.ucVoucherTypes.TabIndex = 5;
			this.ucVoucherTypes.Triangle = ((System.Int16)(0));
			this.ucVoucherTypes.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucVoucherTypes_Clicked);
			// 
			// ucNumbers
			// 
			this.ucNumbers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.ucNumbers.BackColor = System.Drawing.Color.Snow;
			this.ucNumbers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.ucNumbers.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ucNumbers.ButtonForeColor = System.Drawing.Color.White;
			this.ucNumbers.Columns = ((System.Int16)(3));
			this.ucNumbers.ForeColorSub = System.Drawing.Color.White;
			this.ucNumbers.Gap = 5;
			this.ucNumbers.ImageFolder = "";
			this.ucNumbers.Location = new System.Drawing.Point(15, 208);
			this.ucNumbers.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.ucNumbers.MaxFields = 40;
			this.ucNumbers.MaxPosition = 0;
			this.ucNumbers.MouseDownColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(192)), ((System.Byte)(0)));
			this.ucNumbers.MouseEvents = false;
			this.ucNumbers.MouseLeaveColor = System.Drawing.Color.Snow;
			this.ucNumbers.MouseUpColor = System.Drawing.Color.Snow;
			this.ucNumbers.Name = "ucNumbers";
			this.ucNumbers.Page = ((System.Int16)(0));
			this.ucNumbers.RelativeImageHeigt = 80;
			this.ucNumbers.Rows = ((System.Int16)(5));
			this.ucNumbers.Size = new System.Drawing.Size(492, 457);
			this.ucNumbers.TabIndex = 46;
			this.ucNumbers.Tag = "5";
			this.ucNumbers.Triangle = ((System.Int16)(10));
			this.ucNumbers.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucNumbers_Clicked);
			// 
			// frmIncrease
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(518, 672);
			this.ControlBox = false;
			this.Controls.Add(this.ucNumbers);
			this.Controls.Add(this.ucVoucherTypes);
			this.Controls.Add(this.btnAddIncrease);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblAMO);
			this.Controls.Add(this.txtAMO);
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.KeyPreview = true;
			this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmIncrease";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "aufzubuchender Betrag";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmIncrease_Closing);
			this.Closed += new System.EventHandler(this.frmIncrease_Closed);
			this.Load += new System.EventHandler(this.frmIncrease_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmIncrease_KeyDown);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Without a voucher the configured top-up type is dropped, so IncreaseType is
				// empty; only btnAddIncrease keeps it.
				if (SelectedVoucher==-1)
				{
					addIncrease = "";
				}
				// Hides rather than disposes, so the caller can still read Amount and
				// IncreaseType.
				this.Hide();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, cstrErrMsg + " btnOK_Click");
			}
		}
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Cancel disposes the form instead of hiding it. Because CancelButton points here,
				// Escape also lands in this handler.
				Dispose();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, cstrErrMsg + " btnCancel_Click");
			}
		}
		private void printAmount_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
		}

		private void frmIncrease_Load(object sender, System.EventArgs e)
		{
			// Runs outside the try, so a styling error is not caught by this handler's message
			// box.
			SetupLayout();
			try
			{
				// When a top-up type is configured, it becomes the default IncreaseType and the
				// caption of the extra button.
				if (GlobalVars.Setting.AddCardIncreaseType!=null && GlobalVars.Setting.AddCardIncreaseType.Length>0) 
				{
					addIncrease=GlobalVars.Setting.AddCardIncreaseType;
					btnAddIncrease.Text = addIncrease;
					btnAddIncrease.Visible = true;
				}
				if (GlobalVars.Setting.VoucherTypes!=null && GlobalVars.Setting.VoucherTypes.Length>0)
				{
					// Each entry is "name,value", separated by ';'; a missing value or a
					// non-integer throws and ends parsing at the message box.
					string[] singleType=GlobalVars.Setting.VoucherTypes.Split(';');
					VoucherTypes=new string[singleType.Length,2];
					VoucherAmounts=new decimal[singleType.Length];
					for (int i=0;i<singleType.Length;i++)
					{
						// The first column holds the position, and the click handler indexes both
						// arrays by e.IDClicked.
						VoucherTypes[i,0]=i.ToString();
						VoucherTypes[i,1]=singleType[i].Split(',')[0];
						VoucherAmounts[i]=Convert.ToInt32(singleType[i].Split(',')[1]);
					}
					// Rounded up over two columns: 5 types give 3 rows.
					ucVoucherTypes.Rows=Convert.ToInt16((singleType.Length+1)/2);
					ucVoucherTypes.crButtons(VoucherTypes,0);
				}
			}
			catch(Exception ex) 
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void btnAddIncrease_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Leaves addIncrease unchanged, so IncreaseType keeps either the configured type
				// or the picked voucher's label.
				this.Hide();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, cstrErrMsg + " btnOK_Click");
			}
		}

		private void ucVoucherTypes_Clicked(object sender, touchme.ClickedEventArgs e)
		{
			try
			{
				lblAMO.Text = "Anzahl (" + VoucherTypes[e.IDClicked,1] + "):";
				txtAMO.Focus();
				// Switches the field to a quantity, starting at 1.
				txtAMO.Text="1";
				txtAMO.SelectAll();
				// Overwrites the configured top-up type with the voucher label.
				addIncrease="Bon " + VoucherTypes[e.IDClicked,1];
				SelectedVoucher=e.IDClicked;
			}
			catch(Exception ex) 
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void frmIncrease_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}

		private void frmIncrease_Closed(object sender, System.EventArgs e)
		{
			// Disposes the form once it has closed by any route.
			Dispose();
		}

		private void frmIncrease_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// KeyPreview lets Return confirm from any control.
			if (e.KeyCode==Keys.Return) 
			{
				btnOK_Click(this, EventArgs.Empty);
			}
		}

		private void SetupLayout()
		{
			GlobalVars.ControlSetting.SetupNumberControl(this.ucNumbers,false,false,true, false, false);

			this.BackColor = GlobalVars.Setting.BackColor;
			// Walks only the form's direct children; controls nested inside them are not restyled.
			foreach (Control c in this.Controls)
			{
				if (c is Button)
				{
					Button b=(Button)c;
					b.ForeColor = GlobalVars.Setting.ButtonForeColor;
					b.BackColor = GlobalVars.Setting.ButtonBackColor;
					b.Font = GlobalVars.Setting.ButtonFont;
					b.FlatStyle = FlatStyle.Flat;
				}
				else if ((c is Label && c.Name != "lblHeader" )||( c is TextBox ))
				{
					c.ForeColor = GlobalVars.Setting.DefaultForeColor;
					// The configured font is applied only if it is installed.
					if (Utils.FontExists(GlobalVars.Setting.DefaultFormFont.Name))
						c.Font = GlobalVars.Setting.DefaultFormFont;
					c.BackColor = GlobalVars.Setting.BackColor;
				}
				else
				{
					c.BackColor = GlobalVars.Setting.BackColor;
					c.ForeColor = GlobalVars.Setting.DefaultForeColor;
				}
			}
		}

		private void ucNumbers_Clicked(object sender, ClickedEventArgs e)
		{
			try
			{
				// IDs: 0 and above are digits, -1 backspace, -2 comma, -3 clear, -4 refocus.
				if (e.IDClicked==-4) //back
				{
					txtAMO.Focus();
					return;
				}
				// With searchAllChildren true, nested controls are found too. If the name matches
				// nothing, [0] throws and the error is logged below.
				Control c = this.Controls.Find(sLastFocusedControl, true)[0];
				if (c is TextBox)
				{
					if (e.IDClicked>=0)
					{
						// The first digit replaces the preset text instead of appending to it.
						if (bFirstNumberClick)
						{
							c.Text = e.IDClicked.ToString();
							bFirstNumberClick = false;
						}
						else	
							c.Text = c.Text + e.IDClicked.ToString();

					}
					else if (e.IDClicked==-1 && c.Text.Length>0)
					{
						// Backspace drops the last character, and does nothing on empty text.
						c.Text = c.Text.Substring(0, c.Text.Length - 1);
					}
					else if (e.IDClicked==-2 && c.Text.Length>0) 
						c.Text=c.Text + ",";
					else if (e.IDClicked==-3 && c.Text.Length>0) 
						c.Text="";
					else if (e.IDClicked==-4) //back
					{
						ucNumbers.Visible = false;
					}
				}
			}
			catch (Exception exc)
			{
				// Keypad errors are logged rather than shown in a message box like the form's
				// other handlers.
				Log.LogError(exc, "frmIncrease.ucNumbers_Clicked", true);
			}
		}
	}
}
