/*
 * Collects a price, a quantity and a product text through text boxes and a touch number pad. The
 * caller sets Pieces, Number, ProductText, HasPrice and HasPieces, then shows the form. Load
 * styles and positions it from GlobalVars settings, and Activated hides unused fields and picks
 * the field to focus. Pad clicks edit whichever of txtNumber or txtPieces was last chosen, and the
 * shared sign factor minusOrPlus forces both values to one sign. Changing the quantity rescales
 * the price proportionally. OK or Enter hides the form so the caller can read Number, Pieces and
 * ProductText, while Cancel disposes it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using touchme;

using privitix.classes;

namespace privitix
{
	/// <summary>
	/// form to select a free type of number
	/// </summary>
	public class frmNumber : System.Windows.Forms.Form
	{
		#region Declarations
		/// <summary>
		/// Prefix for the text of errors logged by the pad handler.
		/// </summary>
		private const string cstrErrMsg = "Fehler in Anwendung Proc: ";
		private System.Windows.Forms.Label lblPrice;
		private System.Windows.Forms.Label lblProductText;
		private System.Windows.Forms.TextBox txtProductText;
		private System.Windows.Forms.Label lblPieces;
		private System.Windows.Forms.TextBox txtPieces;
		// Declare a member control from the touchme library
		private touchme.uctouchme ucNumbers;
		// Declare a member control to display the counted number
		private System.Windows.Forms.TextBox txtNumber;
		//this boolean is used to check whether cold the first click on a number button or not
		private bool bFirstNumberClick = true;
		/// <summary>
		/// SetBackColor sets this so that SetupLayout keeps that colour instead of
		/// GlobalVars.Setting.BackColor.
		/// </summary>
		private bool backColorSet = false;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.DateTimePicker RequestDate;
		private System.ComponentModel.Container components = null;
		private decimal m_number = 0;
		private string m_productText;
		/// <summary>
		/// Sign factor, 1 or -1, or 0 when Pieces is set to 0. Every parsed price and quantity has
		/// its absolute value multiplied by it.
		/// </summary>
		private int minusOrPlus = 1;
		private bool m_hasPrice = true;
		private bool m_hasPieces = true;
		/// <summary>
		/// When the product text reaches this length the form hides automatically; zero or a
		/// negative value disables this.
		/// </summary>
		private int m_autoCloseOnTextLength = -1;
		/// <summary>
		/// The pad handler looks this name up in this.Controls. Only the number and pieces click
		/// handlers and Activated set it, so the pad never edits txtProductText.
		/// </summary>
		private string sLastFocusedControl = "txtNumber";
		#endregion

		#region constructors and destructors
		public frmNumber()
		{
			// 
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor
		/// </summary>
		private void InitializeComponent()
		{
			this.ucNumbers = new touchme.uctouchme();
			this.txtNumber = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.RequestDate = new System.Windows.Forms.DateTimePicker();
			this.lblPrice = new System.Windows.Forms.Label();
			this.lblProductText = new System.Windows.Forms.Label();
			this.txtProductText = new System.Windows.Forms.TextBox();
			this.lblPieces = new System.Windows.Forms.Label();
			this.txtPieces = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// ucNumbers
			// 
			this.ucNumbers.BackColor = System.Drawing.Color.Snow;
			this.ucNumbers.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ucNumbers.ButtonForeColor = System.Drawing.Color.White;
			this.ucNumbers.Columns = ((short)(3));
			this.ucNumbers.ForeColorSub = System.Drawing.Color.White;
			this.ucNumbers.Gap = -1;
			this.ucNumbers.ImageFolder = "";
			this.ucNumbers.Location = new System.Drawing.Point(8, 185);
			this.ucNumbers.MaxFields = 40;
			this.ucNumbers.MaxPosition = 0;
			this.ucNumbers.MouseDownColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(0)));
			this.ucNumbers.MouseEvents = true;
			this.ucNumbers.MouseLeaveColor = System.Drawing.Color.Snow;
			this.ucNumbers.MouseUpColor = System.Drawing.Color.Snow;
			this.ucNumbers.Name = "ucNumbers";
			this.ucNumbers.Page = ((System.Int16)(0));
			this.ucNumbers.RelativeImageHeigt = 80;
			this.ucNumbers.Rows = ((short)(7));
			this.ucNumbers.Size = new System.Drawing.Size(671, 379);
			this.ucNumbers.TabIndex = 0;
			this.ucNumbers.Triangle = 0;
			this.ucNumbers.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucNumbers_Clicked);
			// 
			// txtNumber
			// 
			this.txtNumber.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtNumber.Location = new System.Drawing.Point(203, 83);
			this.txtNumber.Name = "txtNumber";
			this.txtNumber.Size = new System.Drawing.Size(476, 31);
			this.txtNumber.TabIndex = 2;
			this.txtNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtNumber.Click += new System.EventHandler(this.txtNumber_Click);
			this.txtNumber.TextChanged += new System.EventHandler(this.txtNumber_TextChanged);
			this.txtNumber.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtNumber_KeyPress);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Font = new System.Drawing.Font("Verdana", 9.75F);
			this.btnOK.Location = new System.Drawing.Point(203, 120);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(476, 59);
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Font = new System.Drawing.Font("Verdana", 9.75F);
			this.btnCancel.Location = new System.Drawing.Point(8, 120);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(189, 59);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "abbrechen";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// RequestDate
			// 
			this.RequestDate.Location = new System.Drawing.Point(208, 40);
			this.RequestDate.Name = "RequestDate";
			this.RequestDate.Size = new System.Drawing.Size(248, 20);
			this.RequestDate.TabIndex = 6;
			// 
			// lblPrice
			// 
			this.lblPrice.AutoSize = true;
			this.lblPrice.Location = new System.Drawing.Point(8, 83);
			this.lblPrice.Name = "lblPrice";
			this.lblPrice.Size = new System.Drawing.Size(35, 13);
			this.lblPrice.TabIndex = 4;
			this.lblPrice.Text = "Preis";
			// 
			// lblProductText
			// 
			this.lblProductText.AutoSize = true;
			this.lblProductText.Location = new System.Drawing.Point(8, 46);
			this.lblProductText.Name = "lblProductText";
			this.lblProductText.Size = new System.Drawing.Size(51, 13);
			this.lblProductText.TabIndex = 6;
			this.lblProductText.Text = "Produkt";
			// 
			// txtProductText
			// 
			this.txtProductText.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtProductText.Location = new System.Drawing.Point(203, 46);
			this.txtProductText.MaxLength = 100;
			this.txtProductText.Name = "txtProductText";
			this.txtProductText.Size = new System.Drawing.Size(476, 31);
			this.txtProductText.TabIndex = 1;
			this.txtProductText.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtProductText.Click += new System.EventHandler(this.txtProductText_Click);
			this.txtProductText.TextChanged += new System.EventHandler(this.txtProductText_TextChanged);
			// 
			// lblPieces
			// 
			this.lblPieces.AutoSize = true;
			this.lblPieces.Location = new System.Drawing.Point(8, 11);
			this.lblPieces.Name = "lblPieces";
			this.lblPieces.Size = new System.Drawing.Size(44, 13);
			this.lblPieces.TabIndex = 8;
			this.lblPieces.Text = "Menge";
			// 
			// txtPieces
			// 
			this.txtPieces.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtPieces.Location = new System.Drawing.Point(203, 11);
			this.txtPieces.Name = "txtPieces";
			this.txtPieces.Size = new System.Drawing.Size(476, 31);
			this.txtPieces.TabIndex = 0;
			this.txtPieces.Text = "1";
			this.txtPieces.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtPieces.Click += new System.EventHandler(this.txtPieces_Click);
			this.txtPieces.TextChanged += new System.EventHandler(this.txtPieces_TextChanged);
			// 
			// frmNumber
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.Snow;
			this.ClientSize = new System.Drawing.Size(684, 566);
			this.Controls.Add(this.lblPieces);
			this.Controls.Add(this.txtPieces);
			this.Controls.Add(this.lblProductText);
			this.Controls.Add(this.txtProductText);
			this.Controls.Add(this.lblPrice);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtNumber);
			this.Controls.Add(this.ucNumbers);
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "frmNumber";
			this.Text = "Eingabe";
			this.Activated += new System.EventHandler(this.frmNumber_Activated);
			this.Load += new System.EventHandler(this.frmNumber_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmNumber_KeyDown);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmNumber_KeyPress);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		#endregion

		#region events

		/// <summary>
		/// Form will be loaded
		/// </summary>
		private void frmNumber_Load(object sender, System.EventArgs e)
		{
            Log.LogInfo("frmNumber_Load", this.Name);
			this.SetupLayout();
		}

		/// <summary>
		/// Button in Number Pad has been clicked
		/// </summary>
		private void ucNumbers_Clicked(object sender, ClickedEventArgs e)
		{
			Log.LogInfo("ucNumbers_Clicked", this.Name);
			try 
			{
				// Controls[] returns null for an unknown name, and the type check below then skips
				// all pad input.
				System.Windows.Forms.Control myControl = this.Controls[this.sLastFocusedControl];
				
				// nur wenn ein Textfeld auf dem Formular abgelegt ist, wird mit dem Textfeld gearbeitet.
				if (myControl is System.Windows.Forms.TextBox)
				{
					if (e.IDClicked >= 0)
					{
						if(this.bFirstNumberClick)
						{
				  
							// The first digit replaces the field's content and keeps a minus if
							// the old text had one or the sign factor is negative. For example,
							// text "-3" followed by 5 gives "-5", and a following 2 gives "-52".
							if (myControl.Text.StartsWith("-") || this.minusOrPlus == -1)
							{
								myControl.Text = "-" + e.IDClicked;
							}
							else
							{
								myControl.Text = e.IDClicked.ToString();
							}
				  
							this.bFirstNumberClick = false;
						}
						else
						{
							myControl.Text += e.IDClicked;
						}

					}
					else if (e.IDClicked == -1 && myControl.Text.Length > 0)
					{
						// -1 removes the last character.
						myControl.Text = myControl.Text.Substring(0, myControl.Text.Length - 1);
					}
					else if (e.IDClicked == -2 && myControl.Text.Length > 0)
					{
						// -2 appends a comma, but only to non-empty text.
						myControl.Text += ",";
					}
					else if (e.IDClicked == -3 && myControl.Text.Length > 0)
					{
						// -3 resets the field to "1" and makes the next digit replace it again.
						myControl.Text = "1";
						this.bFirstNumberClick = true;
					}
													
					else if (e.IDClicked == -4)
					{
						// -4 hides the pad, and nothing in this form shows it again.
						this.ucNumbers.Visible = false;
					}
					
					else if (e.IDClicked == -5)
					{
						try
						{
							// -5 flips the sign factor and negates the parsed value; a failed
							// parse yields 0, so the field becomes "0". Writing Text fires the
							// field's TextChanged handler, which applies the new factor again, so
							// "12" becomes "-12" and stays that way.
							this.minusOrPlus *= -1;
							decimal dValue = 0.0M;
							decimal.TryParse(myControl.Text, System.Globalization.NumberStyles.Number, Utils.Culture, out dValue);
							dValue = dValue * (-1);
							myControl.Text = dValue.ToString();
						}
						catch
						{ 
							myControl.Text = "1";
						}
					}
				}
			}
			catch(Exception ex)
			{
				Log.LogError(ex, cstrErrMsg + " frmNumber ucNumbers_Clicked", true);
			}
		}

		#endregion

		#region methods
        /// <summary>
        /// setup layout
        /// </summary>
		private void SetupLayout()
		{
			Log.LogInfo("SetupLayout", this.Name);
			System.Windows.Forms.Screen[] myScreens = System.Windows.Forms.Screen.AllScreens;
            // Only the monitor is chosen here; the final Left and Top are computed at the end,
            // once the height is known.
            this.Location = myScreens[GlobalVars.MonitorIndex].Bounds.Location;

			// load main settings if not yet set
			if (!this.backColorSet)
			{
				// A colour given earlier through SetBackColor is kept.
				this.BackColor =  GlobalVars.Setting.BackColor;
			}

			// setup labels and buttons to fit the GlobalVars setting
			foreach (System.Windows.Forms.Control c in this.Controls)
			{
				if (c is System.Windows.Forms.Button)
				{
					// setup button
					Button b = (Button) c;
					b.ForeColor =  GlobalVars.Setting.ButtonForeColor;
					b.BackColor =  GlobalVars.Setting.ButtonBackColor;
					b.Font = GlobalVars.Setting.ButtonFont;
					b.FlatStyle = FlatStyle.Flat;
				}
				else if (c is System.Windows.Forms.Label && c.Name != "lblHeader" || c is System.Windows.Forms.TextBox)
				{
					// setup label
					c.ForeColor =  GlobalVars.Setting.DefaultForeColor;
					// This branch is reached for labels other than lblHeader and for every text
					// box, because && binds tighter than ||. Fonts change only when the default
					// form font is installed, and text boxes get ActionTextFont.
					if (Utils.FontExists(GlobalVars.Setting.DefaultFormFont.Name))
					{
						if (c is System.Windows.Forms.TextBox)
						{
							c.Font = GlobalVars.Setting.ActionTextFont;
						}
						else
						{
							c.Font = GlobalVars.Setting.ButtonFont;
						}
					}
					// Labels and text boxes take the form's colour, which may come from
					// SetBackColor.
					c.BackColor = this.BackColor;
				}
				else  
				{
					// setup other control
					c.BackColor = GlobalVars.Setting.BackColor;;
					// Only the number pad reaches this branch, as it is the one child control that
					// is neither a button, a label nor a text box.
					c.ForeColor = GlobalVars.Setting.DefaultForeColor;
				}
			}

			// setup number control
			ucNumbers.Columns = 3;
			ucNumbers.Gap = classes.GlobalVars.Setting.ButtonGap;
			ucNumbers.Triangle = GlobalVars.Setting.ButtonTriangle;
			GlobalVars.ControlSetting.SetupNumberControl(ucNumbers, true, false, true, false, false);

			// setup position
			this.lblProductText.Top = this.txtPieces.Top + this.txtPieces.Height +  (int) GlobalVars.MinButtonGap;
			// Rows are stacked top to bottom in the order pieces, product text, price, buttons and
			// pad, each placed below the previous one plus GlobalVars.MinButtonGap. Hidden fields
			// still keep their space.
			this.txtProductText.Top = this.txtPieces.Top + this.txtPieces.Height +  (int) GlobalVars.MinButtonGap;
			this.lblPrice.Top = this.txtProductText.Top + this.txtProductText.Height +  (int) GlobalVars.MinButtonGap;
			this.txtNumber.Top = this.txtProductText.Top + this.txtProductText.Height +  (int) GlobalVars.MinButtonGap;
			this.btnOK.Top =  this.txtNumber.Top + this.txtNumber.Height +  (int) GlobalVars.MinButtonGap;
			this.btnCancel.Top = this.txtNumber.Top + this.txtNumber.Height +  (int) GlobalVars.MinButtonGap;
			this.ucNumbers.Top = this.btnOK.Top + this.btnOK.Height  + (int) GlobalVars.MinButtonGap;
			// The form ends 25 pixels below the pad and is then centred on the chosen monitor; a
			// bounds width of 1920 and a form width of 700 give Left = bounds.Left + 610.
			this.Height = this.ucNumbers.Top + this.ucNumbers.Height + 25;
			this.Left =  myScreens[GlobalVars.MonitorIndex].Bounds.Left + (myScreens[GlobalVars.MonitorIndex].Bounds.Width /2 - this.Width /2);
			this.Top =  myScreens[GlobalVars.MonitorIndex].Bounds.Top + (myScreens[GlobalVars.MonitorIndex].Bounds.Height /2 - this.Height /2);
		}

        /// <summary>
        /// Button OK has been clicked
        /// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Log.LogInfo("btnOK_Click", this.Name);
			try
			{
				// Hiding keeps the form and its values alive for the caller to read.
				this.Hide();
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message, "Fehler in Anwendung Proc:  btnOK_Click");
			}
		}

        /// <summary>
        /// button Cancel has been clicked
        /// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Log.LogInfo("btnCancel_Click", this.Name);
			try
			{
				// Cancel disposes the form instead of hiding it, so it cannot be shown again.
				Dispose();
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message, "Fehler in Anwendung Proc:  btnOK_Click");
			}
		}

        /// <summary>
        /// there has been changes in number box
        /// </summary>
		private void txtNumber_TextChanged(object sender, System.EventArgs e)
		{
			Log.LogInfo("txtNumber_TextChanged", this.Name);
			try
			{
				if (txtNumber.Text.Length > 0 && txtNumber.Text != "-")
				{
					// Text that fails to parse leaves m_number at 0. Empty text and a lone "-" are
					// skipped so that a sign can be typed first.
					decimal.TryParse(txtNumber.Text, out this.m_number);
					// force price to be correct sign
					m_number = Math.Abs(this.m_number) * this.minusOrPlus;
					// Rewriting Text fires this handler again, and the second pass finds the
					// values equal and stops. Example: with a sign factor of -1, input "5" gives
					// -5 and the text becomes "-5"; the caret then moves to the end so further
					// typing appends.
					if (m_number != Convert.ToDecimal(txtNumber.Text))
					{
						txtNumber.Text = m_number.ToString();
					}
					txtNumber.Select(txtNumber.Text.Length, 0);
				}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message, "Fehler in Anwendung Proc:  txtNumber_TextChanged");
				txtNumber.Text = "";
			}
		}

		#region Properties


		/// <summary>
		/// Gets the idnr of the selected article
		/// </summary>
		public string IDNR
		{
			get
			{
				return this.m_idnr;
			}
		}

		/// <summary>
		/// Number to insert
		/// </summary>
		public decimal Number
		{
			get
			{
				return this.m_number;
			}
			set
			{
				m_number = value;
				// Setting Text fires txtNumber_TextChanged, which parses the formatted text back
				// into m_number.
				txtNumber.Text = m_number.ToString("#,##0.00");
			}
		}

		/// <summary>
		/// Pieces to insert
		/// </summary>
		public decimal Pieces
		{
			get
			{
				return m_pieces;
			}
			set
			{
				m_pieces = value;
				// The sign of the quantity becomes the shared sign factor. m_pieces is updated
				// before the text, so txtPieces_TextChanged sees the old and new quantity as equal
				// and scales Number by a factor of one.
				minusOrPlus = Math.Sign(m_pieces);
				txtPieces.Text = m_pieces.ToString();
			}
		}

		/// <summary>
		/// Gets the productext and sets it
		/// </summary>
		public string ProductText
		{
			get
			{
				return this.m_productText;
			}
			set
			{
				m_productText = value;
				// ProductText stays null unless it is set, and Activated then hides the product
				// row.
				this.txtProductText.Text = m_productText;
			}
		}

		/// <summary>
		/// Gets the type and sets it
		/// </summary>
		public string Type
		{
			get
			{
				return this.m_type;
			}
			set
			{
				m_type = value;
			}
		}


		/// <summary>
		/// Gets if the article has a price
		/// </summary>
		public bool HasPrice
		{
			get
			{
				return this.m_hasPrice;
			}
			set
			{
				m_hasPrice = value;
			}
		}

		/// <summary>
		/// This property is used in dialog box after ESC '=' ActionID
		/// </summary>
		public bool HasPieces
		{
			get
			{
				return this.m_hasPieces;
			}
			set
			{
				m_hasPieces = value;
			}
		}

		/// <summary>
		/// defines that the form will be closed if the text reaches a certain length
		/// </summary>
		public int AutoCloseOnTextLength
		{
			get
			{
				return m_autoCloseOnTextLength;
			}
			set
			{
				m_autoCloseOnTextLength = value;
			}
		}

		#endregion

		/// <summary>
		/// If called before the form loads, the given colour replaces GlobalVars.Setting.BackColor
		/// in SetupLayout.
		/// </summary>
		public void SetBackColor(System.Drawing.Color BackgroundColor)
		{
			this.BackColor = BackgroundColor;
			this.backColorSet = true;
		}

		/// <summary>
		/// Sets captions of labels
		/// </summary>
		public void SetLabelCaption(string LabelName, string LabelCaption)
		{
			// Looks up any direct child control by name, not only labels; unknown names are
			// ignored.
			System.Windows.Forms.Control myControl = this.Controls[LabelName];
			if(myControl != null)
			{
				myControl.Text =  LabelCaption;
			}
		}
		#endregion

		private void frmNumber_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Return hides the form just like OK, keeping the entered values.
			if(e.KeyCode == System.Windows.Forms.Keys.Return)
			{
				this.Hide();
			}
		}

		private void frmNumber_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(e.KeyChar == '\r')
			{
				this.Hide();
			}
		}

		private void txtNumber_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(e.KeyChar == '\r')
			{
				this.Hide();
			}
		}

		private void txtNumber_Click(object sender, System.EventArgs e)
		{
			Log.LogInfo("txtNumber_Click", this.Name);
			// Clicking a field makes it the pad's target and makes the next pad digit replace its
			// content.
			this.bFirstNumberClick = true;
			this.txtNumber.SelectAll();
			this.sLastFocusedControl = "txtNumber";
		}

		private void txtProductText_Click(object sender, System.EventArgs e)
		{
			Log.LogInfo("txtProductText_Click", this.Name);
			// The product text is not a pad target, so clicking it leaves sLastFocusedControl
			// unchanged.
			this.txtProductText.SelectAll();
		}

		private void txtPieces_Click(object sender, System.EventArgs e)
		{
			Log.LogInfo("txtPieces_Click", this.Name);
			this.bFirstNumberClick = true;
			this.txtPieces.SelectAll();
			this.sLastFocusedControl = "txtPieces";
		}

		private void txtPieces_TextChanged(object sender, System.EventArgs e)
		{
			Log.LogInfo("txtPieces_TextChanged", this.Name);
			try
			{
				if (txtPieces.Text.Length > 0 && txtPieces.Text != "-")
				{
					// The unit price is kept by scaling the price by the new quantity over the old
					// one: 2 pieces at 10.00 changed to 3 give 3 * (10 / 2) = 15.00. An old
					// quantity of 0 leaves the price unscaled.
					decimal dOldPieces = this.m_pieces;
					decimal dNewPieces = this.m_pieces;
					// Parsing happens before m_pieces changes, so on failure the catch restores
					// the text from the unchanged quantity.
					dNewPieces = decimal.Parse(txtPieces.Text, Utils.NumberStyle, Utils.Culture);
					this.m_pieces = Math.Abs(dNewPieces) * this.minusOrPlus;
					if (dOldPieces != 0)
					{
						this.m_number = this.m_pieces * (this.m_number / dOldPieces);
					}
					// Writing the price fires txtNumber_TextChanged, which parses the formatted
					// text again.
					txtNumber.Text = this.m_number.ToString("#,##0.00");
					if (this.m_pieces != dNewPieces)
					{
						txtPieces.Text = this.m_pieces.ToString();
					}
					txtPieces.Select(txtPieces.Text.Length, 0);
				}
			}
			catch
			{
				System.Windows.Forms.MessageBox.Show("Stückfeld muss eine Zahl sein");
				txtPieces.Text = this.m_pieces.ToString();
			}
		}

		private void txtProductText_TextChanged(object sender, System.EventArgs e)
		{
			Log.LogInfo("txtProductText_TextChanged", this.Name);
			try
			{
				// the product text due to nonAS24Receipt has to be stored separately
				if (txtProductText.Text.Length > 0)
				{
					// Empty text is not stored, so clearing the box keeps the last non-empty
					// product text.
					this.m_productText = this.txtProductText.Text;
				}
				// The form closes only when the length matches the limit exactly; a limit of 8
				// hides the form as the eighth character is entered.
				if( this.m_autoCloseOnTextLength > 0 && this.txtProductText.Text.Length == this.m_autoCloseOnTextLength)
				{
					this.Hide();
				}
			}
			catch(Exception ex)
			{
				Log.LogError(ex, this.Name + ".txtProductText_TextChanged", true);
			}
		}

		private string m_idnr = "";
		/// <summary>
		/// The default quantity is one, matching the initial "1" in txtPieces.
		/// </summary>
		private decimal m_pieces = 1M;
		private string m_type = "Number";
		private void frmNumber_Activated(object sender, System.EventArgs e)
		{
			try
			{
				Log.LogInfo("frmNumber_Activated", this.Name);

				// beim Einfügen einer NonAS24Position gibt es kein Productext Feld
				if (this.m_productText == null) 
				{
					// Activated runs on every activation, so the visibility and focus below are
					// chosen again each time the form is activated.
					this.txtProductText.Visible = false;
					this.lblProductText.Visible = false;
				}

				//Appearance
				this.txtNumber.Visible = this.m_hasPrice;
				this.lblPrice.Visible = this.m_hasPrice;
				
				this.txtPieces.Visible = this.m_hasPieces;
				this.lblPieces.Visible = this.m_hasPieces;

				// A quantity of exactly 1 or -1 together with a price focuses the price field and
				// copies that sign into the sign factor. Otherwise the quantity field gets focus,
				// or, when it is not used, the product text.
				if ((Math.Abs(this.m_pieces) == 1) && this.m_hasPrice)
				{
					this.txtNumber.Focus();
					this.txtNumber.SelectAll();
					this.sLastFocusedControl = "txtNumber";
					this.minusOrPlus = (int) this.m_pieces;
				}
				else if (this.m_hasPieces)
				{
					this.txtPieces.Focus();
					this.txtPieces.SelectAll();
					this.sLastFocusedControl = "txtPieces";
				}
				else if (this.txtProductText.Visible)
				{
					this.txtProductText.Focus();
					this.txtProductText.SelectAll();
				}
			}
			catch(Exception ex)
			{
				Log.LogError(ex, this.Name + ".frmNumber_Activated", true);
			}
		}
	}
}
