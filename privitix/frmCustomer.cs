/*
 * Lets the user pick a customer, either from a grid bound to GlobalVars.DataBase.Customer or from
 * touch tiles built from GlobalVars.DataBase.ContactList, and shows one of the two at a time. The
 * search boxes, the on-screen number pad and the view toggle all feed FindCustomer. In list mode
 * it sets grid column filters; in tile mode it filters the contact list and rebuilds the tiles
 * through addCustomerButton. Choosing a grid row or a tile stores the identity number and the
 * contact id and then hides the form, so the choice can be read through IDNR. The Load handler
 * must run SetupLayout before LoadData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using privitix.classes;
using privitix.classes.entity;
using Utils = privitix.classes.Utils;
using System.Linq;
using Log = privitix.classes.Log;

namespace privitix
{
	public partial class frmCustomer : Form
	{
		/// <summary>
		/// Cache of the last tile-mode result. FindCustomer narrows it while the search text only
		/// grows; it is set to null to force a full scan of ContactList.
		/// </summary>
		private List<Contact> contactList;
		/// <summary>
		/// Id of the picked contact. OpenWebForm reads it to build its URL, so every path sets it
		/// before opening the web form.
		/// </summary>
		private int m_id_contact = 0;
        /// <summary>
        /// Key of the unbound button column added in ugCustomer_InitializeLayout;
        /// ugCustomer_ClickCellButton compares against it to tell the info button apart from other
        /// cell buttons.
        /// </summary>
        private const string M_CUSTOMER_INFO_BUTTON = "btnOpenCustomerInfo";
		/// <summary>
		/// True when the search text came from the keyboard (set in txtSearch_KeyDown), false when
		/// it came from the number pad. This decides whether list mode filters ContactCode or
		/// SMSShort.
		/// </summary>
		private bool m_searchTextEntered;
		/// <summary>
		/// Tile-mode search text from the previous run, used to decide whether the cached
		/// contactList can be narrowed instead of rebuilt.
		/// </summary>
		private string prevToFind = "";
		/// <summary>
		/// Identity number of the chosen customer, exposed through IDNR; stays empty until a row or
		/// tile is chosen.
		/// </summary>
		private string m_identitynr = "";
        /// <summary>
        /// A tile tag that starts with this prefix opens the web form in ucCustomers_Clicked; any
        /// other tag selects the customer.
        /// </summary>
        private const string WEB_PREFIX = "i";
        /// <summary>
        /// False shows the tiles (ucCustomers), true shows the grid (ugCustomer); btnView_Click
        /// flips it.
        /// </summary>
        private bool listView = false;
        /// <summary>
        /// Makes only the first digit pressed on the pad replace the existing search text; later
        /// digits are appended. It is set to false once and never set back in this form.
        /// </summary>
        private bool bFirstNumberClick = true;
        /// <summary>
        /// Running tile position. addCustomerButton uses it and then increments it, and each
        /// rebuild resets it to 0 first so positions start at zero.
        /// </summary>
        private int buttonPos = 0;
        /// <summary>
        /// Buttons collected by addCustomerButton and passed to ucCustomers.CreateButtons; each
        /// rebuild starts a new list.
        /// </summary>
        List<touchme.TouchButton> customerButtonList = new List<touchme.TouchButton>();

		public frmCustomer()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Identity number of the selected customer. The form is only hidden on selection, not
		/// disposed, so the value can still be read after the form disappears.
		/// </summary>
		public String IDNR
		{
			get { return m_identitynr ; }
		}

		#region Eventhandler
		/// <summary>
		/// Disposes the form without choosing anyone, so IDNR keeps whatever value it already had,
		/// which is empty unless a customer was picked earlier.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			Dispose();
		}

		private void frmCustomer_Load(object sender, EventArgs e)
		{
			// SetupLayout sizes the grid and tile control before any data or buttons are created
			// for them.
			SetupLayout();
			LoadData();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Binds the grid and fills the tiles from the full contact list with no filter, then opens
		/// in tile view with the number pad hidden, which matches listView starting as false.
		/// </summary>
		private void LoadData()
		{			
            // A fresh list so a reload does not add tiles on top of the old ones.
            customerButtonList = new List<touchme.TouchButton>();
            // Assigning the data source makes the grid raise InitializeLayout, where the columns
            // are set up.
            ugCustomer.DataSource = GlobalVars.DataBase.Customer;

            int i = 0;
            buttonPos = 0;
            foreach (Contact _contact in GlobalVars.DataBase.ContactList)
            {
                addCustomerButton(_contact);
                i++;
                if (i > GlobalVars.Setting.MaxCustomerButtons)
                {
                    break;
                }
            }

            ucCustomers.CreateButtons(customerButtonList);
            ucCustomers.CreateButtons(customerButtonList);
            ucCustomers.Visible = true;
            ugCustomer.Visible = false;
            ucNumbers.Hide();
		}

		/// <summary>
		/// Styles the grid from the global settings, adds the Info button column, hides the
		/// internal and search-helper columns and shares the width among the visible columns. If
		/// any step throws, the rest of the layout is skipped and the error is logged.
		/// </summary>
		private void ugCustomer_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			try
			{
				Infragistics.Win.Appearance oAppearanceLayout = new Infragistics.Win.Appearance();
				Infragistics.Win.Appearance oAppearanceRow = new Infragistics.Win.Appearance();
				Infragistics.Win.Appearance oAppearanceRowAlternate = new Infragistics.Win.Appearance();
				Infragistics.Win.Appearance oAppearanceHeader = new Infragistics.Win.Appearance();

				oAppearanceLayout.BackColor = GlobalVars.Setting.BackColor;

				oAppearanceRow.BackColorDisabled = GlobalVars.Setting.GridRowColor;
				oAppearanceRow.ForeColorDisabled = GlobalVars.Setting.GridForeColor;
				oAppearanceRow.BackColor = GlobalVars.Setting.GridRowColor;
				oAppearanceRow.ForeColor = GlobalVars.Setting.GridForeColor;
				oAppearanceRow.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
				oAppearanceRow.FontData.Name = GlobalVars.Setting.FontName;
				oAppearanceRow.FontData.SizeInPoints = GlobalVars.Setting.FontSize;
				oAppearanceRow.TextHAlign = Infragistics.Win.HAlign.Center;
				oAppearanceRow.TextVAlign = Infragistics.Win.VAlign.Middle;

				oAppearanceHeader.BackColorDisabled = GlobalVars.Setting.GridRowColor;
				oAppearanceHeader.ForeColorDisabled = GlobalVars.Setting.GridForeColor;
				oAppearanceHeader.BackColor = Color.White;
				oAppearanceHeader.ForeColor = Color.Black;
				oAppearanceHeader.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
				oAppearanceHeader.FontData.Name = GlobalVars.Setting.FontName;
				oAppearanceHeader.FontData.SizeInPoints = GlobalVars.Setting.FontSize + 2;
				oAppearanceHeader.TextVAlign = Infragistics.Win.VAlign.Middle;
				oAppearanceHeader.BorderColor = Color.White;

				oAppearanceRowAlternate.BackColorDisabled = GlobalVars.Setting.GridAlternateRowColor;
				oAppearanceRowAlternate.ForeColorDisabled = GlobalVars.Setting.GridForeColor;
				oAppearanceRowAlternate.BackColor = GlobalVars.Setting.GridAlternateRowColor;
				oAppearanceRowAlternate.ForeColor = GlobalVars.Setting.GridForeColor;
				oAppearanceRowAlternate.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
				oAppearanceRowAlternate.FontData.Name = GlobalVars.Setting.FontName;
				oAppearanceRowAlternate.FontData.SizeInPoints = GlobalVars.Setting.FontSize;
				oAppearanceRowAlternate.TextVAlign = Infragistics.Win.VAlign.Middle;

				Infragistics.Win.Appearance oAppearanceButton = new Infragistics.Win.Appearance();

				// die Spalte für die Infos einbauen
                e.Layout.Bands[0].Columns.Add(M_CUSTOMER_INFO_BUTTON);
                // The added column has no data, so each cell shows NullText ("Info") as the button
                // caption.
                e.Layout.Bands[0].Columns[M_CUSTOMER_INFO_BUTTON].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Button;
                e.Layout.Bands[0].Columns[M_CUSTOMER_INFO_BUTTON].ButtonDisplayStyle = Infragistics.Win.UltraWinGrid.ButtonDisplayStyle.Always;
                e.Layout.Bands[0].Columns[M_CUSTOMER_INFO_BUTTON].NullText = "Info";
                e.Layout.Bands[0].Columns[M_CUSTOMER_INFO_BUTTON].Width = 50;
                e.Layout.Bands[0].Columns[M_CUSTOMER_INFO_BUTTON].Header.Caption = "";
				e.Layout.Bands[0].Columns[M_CUSTOMER_INFO_BUTTON].CellButtonAppearance.ForeColor = Color.FromArgb(90 ,210 ,246);
				e.Layout.Bands[0].Columns[M_CUSTOMER_INFO_BUTTON].CellButtonAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
				e.Layout.Bands[0].Columns[M_CUSTOMER_INFO_BUTTON].CellButtonAppearance.FontData.SizeInPoints = 10;
                e.Layout.Bands[0].Columns[M_CUSTOMER_INFO_BUTTON].CellButtonAppearance.BackColor = Color.White;

                e.Layout.Appearance = oAppearanceLayout;
				e.Layout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
				e.Layout.Override.RowAppearance = oAppearanceRow;
				e.Layout.Override.RowAlternateAppearance = oAppearanceRowAlternate;
				// Grid rows are twice the configured row height, presumably to make them easier to
				// touch.
				e.Layout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight * 2;
				e.Layout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;

				e.Layout.Bands[0].Columns["ID_Contact"].Hidden = true;
				e.Layout.Bands[0].Columns["maxamount"].Hidden = true;
				e.Layout.Bands[0].Columns["ID_Person"].Hidden = true;
				e.Layout.Bands[0].Columns["cashless"].Hidden = true;
				e.Layout.Bands[0].Columns["absamount"].Hidden = true;
				e.Layout.Bands[0].Columns["percentage"].Hidden = true;
				e.Layout.Bands[0].Columns["taxsupport"].Hidden = true;
				e.Layout.Bands[0].Columns["FirstName"].Hidden = true;
				e.Layout.Bands[0].Columns["LastName"].Hidden = true;
				e.Layout.Bands[0].Columns["CompanyName"].Hidden = true;
				e.Layout.Bands[0].Columns["City"].Hidden = !GlobalVars.Setting.ShowAddressInListView;
				e.Layout.Bands[0].Columns["PostalCode"].Hidden = !GlobalVars.Setting.ShowAddressInListView;
				e.Layout.Bands[0].Columns["Street"].Hidden = !GlobalVars.Setting.ShowAddressInListView;
				e.Layout.Bands[0].Columns["Mobile"].Hidden = !GlobalVars.Setting.ShowTelefonInListView;
				e.Layout.Bands[0].Columns["Telefon"].Hidden = !GlobalVars.Setting.ShowTelefonInListView;
				e.Layout.Bands[0].Columns["Email"].Hidden = true;
				e.Layout.Bands[0].Columns["Country"].Hidden = true;
				e.Layout.Bands[0].Columns["ID_EmployeeGroup"].Hidden = true;
				e.Layout.Bands[0].Columns["SMSShort"].Hidden = true;
				e.Layout.Bands[0].Columns["SearchField"].Hidden = true;
				e.Layout.Bands[0].Columns["TelefonSearch"].Hidden = true;
				e.Layout.Bands[0].Columns["AddressSearch"].Hidden = true;

				// Hidden address columns get width 0 so the ContactCode width calculation below
				// subtracts nothing for them.
				if (!GlobalVars.Setting.ShowAddressInListView)
				{
					e.Layout.Bands[0].Columns["City"].Width = 0;
					e.Layout.Bands[0].Columns["Street"].Width = 0;
					e.Layout.Bands[0].Columns["PostalCode"].Width = 0;
				}
				else
				{
					// Integer division: for a 653-pixel grid, City and Street each get 65 and
					// PostalCode gets 43.
					e.Layout.Bands[0].Columns["City"].Width = ugCustomer.Width / 10;
					e.Layout.Bands[0].Columns["Street"].Width = ugCustomer.Width / 10;
					e.Layout.Bands[0].Columns["PostalCode"].Width = ugCustomer.Width / 15;
				}

				if (!GlobalVars.Setting.ShowTelefonInListView)
				{
					e.Layout.Bands[0].Columns["Telefon"].Width = 0;
					e.Layout.Bands[0].Columns["Mobile"].Width = 0;
				}
				else
				{
					// With a 653-pixel grid, each phone column gets 65 - 10 = 55.
					e.Layout.Bands[0].Columns["Telefon"].Width = (ugCustomer.Width / 10) - 10;
					e.Layout.Bands[0].Columns["Mobile"].Width = (ugCustomer.Width / 10) - 10;
				}

				e.Layout.Bands[0].Columns["ContactCode"].Header.Caption = "Kunde";
				e.Layout.Bands[0].Columns["IdentityNr"].Header.Caption = "AusweisNr";
				e.Layout.Bands[0].Columns["PersonalNr"].Header.Caption = "KundenNr";
				e.Layout.Bands[0].Columns["Street"].Header.Caption = "Str";
				e.Layout.Bands[0].Columns["PostalCode"].Header.Caption = "PLZ";
				e.Layout.Bands[0].Columns["City"].Header.Caption = "Ort";

				e.Layout.Bands[0].Columns["ContactCode"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
				e.Layout.Bands[0].Columns["IdentityNr"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
				e.Layout.Bands[0].Columns["PersonalNr"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
				e.Layout.Bands[0].Columns["City"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
				e.Layout.Bands[0].Columns["PostalCode"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
				e.Layout.Bands[0].Columns["Street"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;

				e.Layout.Bands[0].Columns["ContactCode"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
				e.Layout.Bands[0].Columns["IdentityNr"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
				e.Layout.Bands[0].Columns["PersonalNr"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
				e.Layout.Bands[0].Columns["City"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
				e.Layout.Bands[0].Columns["PostalCode"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit; 
				e.Layout.Bands[0].Columns["Street"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;

				// IdentityNr and PersonalNr are set before ContactCode because the next line reads
				// their widths.
				e.Layout.Bands[0].Columns["IdentityNr"].Width = 75; 
				e.Layout.Bands[0].Columns["PersonalNr"].Width = 75;
				// ContactCode takes what is left after the other columns, the scroll bar, the
				// 50-pixel Info column and a 5-pixel margin. Example: grid 653 with address and
				// phone hidden gives 653 - 75 - 75 - 50 - 5 = 448, minus the scroll bar width.
				e.Layout.Bands[0].Columns["ContactCode"].Width = ugCustomer.Width - e.Layout.Bands[0].Columns["IdentityNr"].Width - e.Layout.Bands[0].Columns["PersonalNr"].Width - Utils.VerticalScrollBarWidth - 50 - e.Layout.Bands[0].Columns["City"].Width - e.Layout.Bands[0].Columns["Street"].Width - e.Layout.Bands[0].Columns["PostalCode"].Width - e.Layout.Bands[0].Columns["Telefon"].Width - e.Layout.Bands[0].Columns["Mobile"].Width - 5;
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "frmCustomer.ugCustomer_InitializeLayout", true);
			}
		}

		/// <summary>
		/// A click on any cell picks that row's customer and hides the form.
		/// </summary>
		private void ugCustomer_ClickCell(object sender, Infragistics.Win.UltraWinGrid.ClickCellEventArgs e)
		{
			m_identitynr = e.Cell.Row.Cells["IdentityNr"].Value.ToString();
			m_id_contact = Convert.ToInt32(e.Cell.Row.Cells["ID_Contact"].Value);
			Hide();
		}

        /// <summary>
        /// Opens the contact's properties page in a modal frmWeb. The URL takes its id from the
        /// m_id_contact field, which both callers assign just before the call.
        /// ReloadCustomersOnClosing is set on the web form.
        /// </summary>
        private void OpenWebForm(int contactId)
		{
			frmWeb _frmWeb = new frmWeb();
			_frmWeb.ReloadCustomersOnClosing = true;
			_frmWeb.Url = UserSettings.WebPortalUrl + "/administration/properties/properties.aspx?HideHeader=1&v=5256&id=" + m_id_contact + "&posuid=" + GlobalVars.Setting.POSConnectionPassword;
			_frmWeb.ShowDialog();
		}

		/// <summary>
		/// Opens the customer page in a modal frmWeb with id=0 and Mode=1, also asking it to reload
		/// customers when it closes.
		/// </summary>
		private void OpenNewContact()
		{
			frmWeb _frmWeb = new frmWeb();
			_frmWeb.ReloadCustomersOnClosing = true;
			_frmWeb.Url = UserSettings.WebPortalUrl + "/administration/customer/customermodify.aspx?HideHeader=1&Mode=1&v=5256&id=0&posuid=" + GlobalVars.Setting.POSConnectionPassword;
			_frmWeb.ShowDialog();
		}

		/// <summary>
		/// Applies all four search boxes to whichever view is active. The search text is compared
		/// in lower case.
		/// </summary>
		private void FindCustomer()
		{
			string toFind = txtSearch.Text.ToLower();

            if (listView)
			{
				// Clears every filter this method may have set earlier, so each run rebuilds the
				// filter set from the current box contents.
				ugCustomer.DisplayLayout.Bands[0].ColumnFilters["SMSShort"].FilterConditions.Clear();
				ugCustomer.DisplayLayout.Bands[0].ColumnFilters["ContactCode"].FilterConditions.Clear();
				ugCustomer.DisplayLayout.Bands[0].ColumnFilters["TelefonSearch"].FilterConditions.Clear();
				ugCustomer.DisplayLayout.Bands[0].ColumnFilters["AddressSearch"].FilterConditions.Clear();
				ugCustomer.DisplayLayout.Bands[0].ColumnFilters["PersonalNr"].FilterConditions.Clear();

				if (toFind.Length > 0)
				{
					// Keyboard input is matched against ContactCode; number-pad input is matched
					// against SMSShort.
					if (m_searchTextEntered)
					{
						if (toFind.IndexOf("*") == 0 || toFind.IndexOf("%") == 0)
						{
							// A leading "*" or "%" is dropped, so "*mül" becomes "mül"; either way
							// the condition is Contains on ContactCode.
							toFind = toFind.Substring(1);
							ugCustomer.DisplayLayout.Bands[0].ColumnFilters["ContactCode"].FilterConditions.Add(Infragistics.Win.UltraWinGrid.FilterComparisionOperator.Contains, toFind.ToLower());
						}						
						else
						{
							ugCustomer.DisplayLayout.Bands[0].ColumnFilters["ContactCode"].FilterConditions.Add(Infragistics.Win.UltraWinGrid.FilterComparisionOperator.Contains, toFind.ToLower());
						}
					}
					else
					{
						ugCustomer.DisplayLayout.Bands[0].ColumnFilters["SMSShort"].FilterConditions.Add(Infragistics.Win.UltraWinGrid.FilterComparisionOperator.Contains, toFind);
					}
				}

				if (txtSearchAddress.Text.Length > 0)
				{
					ugCustomer.DisplayLayout.Bands[0].ColumnFilters["AddressSearch"].FilterConditions.Add(Infragistics.Win.UltraWinGrid.FilterComparisionOperator.Contains, txtSearchAddress.Text.ToLower());
				}

				if (txtSearchTelefon.Text.Length > 0)
				{
					ugCustomer.DisplayLayout.Bands[0].ColumnFilters["TelefonSearch"].FilterConditions.Add(Infragistics.Win.UltraWinGrid.FilterComparisionOperator.Contains, txtSearchTelefon.Text.ToLower());
				}

				if (txtNr.Text.Length > 0)
				{
					// The number box uses StartsWith rather than Contains, so "12" matches "123"
					// but not "512".
					ugCustomer.DisplayLayout.Bands[0].ColumnFilters["PersonalNr"].FilterConditions.Add(Infragistics.Win.UltraWinGrid.FilterComparisionOperator.StartsWith, txtNr.Text.ToLower());
				}
            }
			else
			{

				// The cache is kept only while the new text starts with the previous text.
				// Example: "ma" then "mai" gives index 0, so the cached list is narrowed; "mai"
				// then "ma" gives -1, so the full list is scanned again. An empty previous text
				// always gives index 0.
				if (toFind.IndexOf(prevToFind) != 0) contactList = null;
				prevToFind = toFind;

                customerButtonList = new List<touchme.TouchButton>();

				if (contactList == null)
				{
					// Only ContactCode is converted to lower case here; SearchCode, CompanyName,
					// LastName and FirstName are matched against the lower-case text as they are
					// stored. Empty address, phone or number boxes do not restrict the result.
					contactList = GlobalVars.DataBase.ContactList
						.Where(q => (q.ContactCode.ToLower().Contains(toFind) || q.SearchCode.Contains(toFind) || q.CompanyName.Contains(toFind) || q.LastName.Contains(toFind) || q.FirstName.Contains(toFind)) &&
							(txtSearchAddress.Text.Length == 0 || q.AddressSearch.Contains(txtSearchAddress.Text.ToLower())) && (txtSearchTelefon.Text.Length == 0 || q.TelefonSearch.Contains(txtSearchTelefon.Text.ToLower())) &&
							(txtNr.Text.Length == 0 || q.PersonalNr.StartsWith(txtNr.Text.ToLower())))
							.ToList();
				} 
				else
				{
					// Narrowing the cached list gives the same result as a full scan only because
					// the other boxes reset contactList to null whenever they change.
					contactList = contactList
                        .Where(q => (q.ContactCode.ToLower().Contains(toFind) || q.SearchCode.Contains(toFind) || q.CompanyName.Contains(toFind) || q.LastName.Contains(toFind) || q.FirstName.Contains(toFind)) &&
							(txtSearchAddress.Text.Length == 0 || q.AddressSearch.Contains(txtSearchAddress.Text.ToLower())) && (txtSearchTelefon.Text.Length == 0 || q.TelefonSearch.Contains(txtSearchTelefon.Text.ToLower())) &&
							(txtNr.Text.Length == 0 || q.PersonalNr.StartsWith(txtNr.Text.ToLower())))
							.ToList();
				}

                // false sorts before true, so contacts whose ContactCode starts with the search
                // text come first, for example "Anna" before "Hans" for "an". Ties are sorted by
                // ContactCode, and the result is cut to MaxCustomerButtons.
                var result = contactList
                    .OrderBy(q => (q.ContactCode.ToLower().IndexOf(toFind) != 0))
                    .ThenBy(q => q.ContactCode)
                    .Take(GlobalVars.Setting.MaxCustomerButtons)
                    .ToList();

                buttonPos = 0;
                foreach (var _contact in result)
                {
                    addCustomerButton(_contact);
                }

                ucCustomers.CreateButtons(customerButtonList);
            }
		}

        /// <summary>
        /// Turns one contact into a tile and appends it to customerButtonList at the current
        /// buttonPos. The tile label starts with ContactCode and, depending on the settings, adds a
        /// line with the address and lines with the phone and mobile numbers (empty numbers are
        /// skipped).
        /// </summary>
        private void addCustomerButton(Contact _contact)
        {
            touchme.TouchButton _tb = new touchme.TouchButton();
            _tb.ID = _contact.ID;
            _tb.Description = _contact.ContactCode;
            if (GlobalVars.Setting.ShowAddressInButton)
                _tb.Description = _tb.Description + "\n" + _contact.PostalCode + " " + _contact.City + " " + _contact.Street;
            if (GlobalVars.Setting.ShowTelefonInButton && !string.IsNullOrEmpty(_contact.Telefon))
                _tb.Description = _tb.Description + "\nT:" + _contact.Telefon;
            if (GlobalVars.Setting.ShowTelefonInButton && !string.IsNullOrEmpty(_contact.Mobile))
                _tb.Description = _tb.Description + "\nM:" + _contact.Mobile;
            // The tag holds the identity number that ucCustomers_Clicked later reads back as the
            // selection.
            _tb.Tag = _contact.IdentyNr;
            _tb.Position = buttonPos;
            _tb.Columns = 1;
            _tb.BackColor = ColorTranslator.ToHtml(GlobalVars.Setting.ButtonBackColor);
            _tb.LeaveColor = ColorTranslator.ToHtml(GlobalVars.Setting.ButtonBackColor);
            customerButtonList.Add(_tb);
            buttonPos += 1;
        }

		/// <summary>
		/// Places the form on the configured monitor, applies the global colours and fonts, and
		/// lays out the search row, grid, tile area and buttons. If any step throws, the rest of
		/// the layout is skipped and the error is logged.
		/// </summary>
		private void SetupLayout()
		{
			try
			{
				var screens = System.Windows.Forms.Screen.AllScreens;
				this.Location = screens[GlobalVars.MonitorIndex].Bounds.Location; ;
				this.Left = screens[GlobalVars.MonitorIndex].Bounds.Left;
				this.Top = screens[GlobalVars.MonitorIndex].Bounds.Top;
				this.Width = GlobalVars.MainFormWidth;
				this.Height = GlobalVars.MainFormHeight + 20;

				// The address search is hidden only when neither the list nor the tiles show
				// addresses; the phone search below follows the same rule.
				if (!GlobalVars.Setting.ShowAddressInListView && !GlobalVars.Setting.ShowAddressInButton)
				{
					lblSearchAddress.Visible = false;
					txtSearchAddress.Visible = false;
				}

				if (!GlobalVars.Setting.ShowTelefonInListView && !GlobalVars.Setting.ShowTelefonInButton)
				{
					lblSearchTelefon.Visible = false;
					txtSearchTelefon.Visible = false;
				}

				this.BackColor = GlobalVars.Setting.BackColor;

				foreach (Control oControl in this.Controls)
				{
					if (oControl is Button)
					{
						Button oButton = (Button) oControl;
						oButton.ForeColor = GlobalVars.Setting.ButtonForeColor;
						oButton.BackColor = GlobalVars.Setting.ButtonBackColor;
						oButton.Font = GlobalVars.Setting.ButtonFont;
						oButton.FlatStyle = FlatStyle.Flat;
						// Every button is pinned to the bottom edge: the form height minus one
						// button height and one gap.
						oButton.Top = this.Height - (int)GlobalVars.MinButtonHeight - (int)GlobalVars.MinButtonGap;
						oButton.Height = (int)GlobalVars.MinButtonHeight;
					}
					else if ((oControl is Label && oControl.Name != "lblHeader") || oControl is TextBox)
					{
						oControl.ForeColor = GlobalVars.Setting.DefaultForeColor;
						// Labels and text boxes get twice the configured font size.
						oControl.Font = new Font(GlobalVars.Setting.FontName, (float)(GlobalVars.Setting.FontSize * 2));
						oControl.BackColor = GlobalVars.Setting.BackColor;
					}
					else
					{
						oControl.BackColor = GlobalVars.Setting.BackColor;
						oControl.ForeColor = GlobalVars.Setting.DefaultForeColor;
					}
				}

				ugCustomer.Top = txtSearch.Top + txtSearch.Height + (int)GlobalVars.MinButtonGap;
				// The grid fills the space between the search row and the bottom buttons, leaving
				// one gap above and one below the buttons.
				ugCustomer.Height = this.Height - ugCustomer.Top - btnCancel.Height - 2 * (int)GlobalVars.MinButtonGap;

                // The tiles and the grid take the same area because only one of them is visible at
                // a time.
                ucCustomers.Top = ugCustomer.Top;
                ucCustomers.Height = ugCustomer.Height;
                ucCustomers.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;

				GlobalVars.ControlSetting.SetupNumberControl(ucNumbers, false, true, false, true, true);
                ucNumbers.BackColor = GlobalVars.Setting.BackColor;
				ucNumbers.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;

				// Moves the number pad left so it does not go past the main form width.
				if (ucNumbers.Left + ucNumbers.Width > GlobalVars.MainFormWidth)
				{
					ucNumbers.Left = GlobalVars.MainFormWidth - ucNumbers.Width;
				}

                ucCustomers.Rows = (short)GlobalVars.Setting.MenueRows;
                ucCustomers.Columns = (short)GlobalVars.Setting.MenueColumns;
                ucCustomers.Gap = GlobalVars.Setting.ButtonGap;
                ucCustomers.Triangle = GlobalVars.Setting.ButtonTriangle;
                ucCustomers.MouseEvents = false;

				// Splits the width left after the four labels and a 20-pixel margin among the four
				// text boxes. Example: width 1024 with labels totalling 128 gives (1024 - 128 -
				// 20) / 4 = 219. The loop above has already enlarged the label fonts, so these
				// widths reflect the bigger text.
				int _wdt = ((this.Width - lblSearch.Width - lblSearchTelefon.Width - lblSearchAddress.Width - lblNr.Width - 20) / 4);

				// Lays the search row out left to right, each label followed directly by its text
				// box.
				lblSearch.Left = 5;
				txtSearch.Left = lblSearch.Left + lblSearch.Width;
				txtSearch.Width = _wdt;
				lblSearchAddress.Left = txtSearch.Left + txtSearch.Width;
				txtSearchAddress.Left = lblSearchAddress.Left + lblSearchAddress.Width;
				txtSearchAddress.Width = _wdt;
				lblSearchTelefon.Left = txtSearchAddress.Left + txtSearchAddress.Width;
				txtSearchTelefon.Left = lblSearchTelefon.Left + lblSearchTelefon.Width;
				txtSearchTelefon.Width = _wdt;
				lblNr.Left = txtSearchTelefon.Left + txtSearch.Width;
				txtNr.Left = lblNr.Left + lblNr.Width;
				txtNr.Width = _wdt;
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "frmCustomer.SetupLayout", true);
			}
		}

		private void txtSearch_TextChanged(object sender, EventArgs e)
		{
			try
			{
				FindCustomer();
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "frmCustomer.txtSearch_TextChanged", true);
			}
		}

		private void ugCustomer_ClickCellButton(object sender, Infragistics.Win.UltraWinGrid.CellEventArgs e)
		{
			try
			{
				m_identitynr = e.Cell.Row.Cells["IdentityNr"].Value.ToString();
				// The id passed on here is taken from the ID_Contact column.
				m_id_contact = Convert.ToInt32(e.Cell.Row.Cells["ID_Contact"].Value);
                // The row's ids are stored for any cell button, but only the Info column opens the
                // web form.
                if (e.Cell.Column.Key == M_CUSTOMER_INFO_BUTTON)
				{
					OpenWebForm(m_id_contact);
				}
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "frmCustomer.ugCustomer_ClickCellButton", true);
			}
		}
		#endregion Methods

		/// <summary>
		/// Handles the number pad. Non-negative ids are digits; -1 deletes the last character, -2
		/// appends a comma, -3 clears the text and -4 hides the pad. The first three of these do
		/// nothing when the text is empty. Every change goes to txtSearch, whose TextChanged
		/// handler reruns the search.
		/// </summary>
		private void ucNumbers_Clicked(object sender, touchme.ClickedEventArgs e)
		{
			try
			{
				// Marks the input as coming from the pad, so list mode filters SMSShort.
				m_searchTextEntered = false;

				if (e.IDClicked == -4)
				{
					ucNumbers.Visible = false;
					// Returns focus to the search box after hiding the pad.
					txtSearch.Focus();
					return;
				}

				Control _focusedControl = txtSearch;

				if (_focusedControl is TextBox)
				{
					if (e.IDClicked >= 0)
					{
                        if (bFirstNumberClick)
                        {
                            _focusedControl.Text = e.IDClicked.ToString();
                            bFirstNumberClick = false;
                        }
                        else
                        {
                            _focusedControl.Text = _focusedControl.Text + e.IDClicked.ToString();
                        }
					}
					else if (e.IDClicked == -1 && _focusedControl.Text.Length > 0)
					{
						// Example: "12" becomes "1".
						_focusedControl.Text = _focusedControl.Text.Substring(0, _focusedControl.Text.Length - 1);
					}
					else if (e.IDClicked == -2 && _focusedControl.Text.Length > 0)
					{
						_focusedControl.Text = _focusedControl.Text + ",";
					}
					else if (e.IDClicked == -3 && _focusedControl.Text.Length > 0)
					{
						_focusedControl.Text = "";
					}
					else if (e.IDClicked == -4)
					{
						ucNumbers.Visible = false;
					}
				}
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "ucNumbers_Clicked", true);
			}
		}

		/// <summary>
		/// A double click on the search box is the only way shown here to bring the number pad
		/// back.
		/// </summary>
		private void txtSearch_DoubleClick(object sender, EventArgs e)
		{
			ucNumbers.Visible = true;
			ucNumbers.BringToFront();
		}

		/// <summary>
		/// KeyDown is raised before the TextChanged that the same key causes, so FindCustomer
		/// already sees the flag as true.
		/// </summary>
		private void txtSearch_KeyDown(object sender, KeyEventArgs e)
		{
			m_searchTextEntered = true;
		}

		/// <summary>
		/// The tile id becomes the contact id. A tag with the web prefix opens the web form and
		/// keeps the form visible; the rest of that tag, after the prefix, is stored as the
		/// identity number.
		/// </summary>
		private void ucCustomers_Clicked(object sender, touchme.ClickedEventArgs e)
		{
            m_id_contact = e.IDClicked;

            if (e.CurrentTag.StartsWith(WEB_PREFIX))
            {
                m_identitynr = e.CurrentTag.Substring(WEB_PREFIX.Length);
                OpenWebForm(m_id_contact);
                return;
            }
			
            // A plain tag is the identity number itself; hiding the form ends the selection.
            m_identitynr = e.CurrentTag;
			this.Hide();
		}

		private void btnNewCustomer_Click(object sender, EventArgs e)
		{
			OpenNewContact();
		}

		/// <summary>
		/// Toggles between tiles and grid and reruns the search, so the newly shown view uses the
		/// current search boxes.
		/// </summary>
		private void btnView_Click(object sender, EventArgs e)
		{
			listView = !listView;

            if (listView)
            {
                ucCustomers.Visible = false;
                ugCustomer.Visible = true;
				btnView.Text = "&Kacheln";
            }
            else
            {
                ugCustomer.Visible = false;
                ucCustomers.Visible = true;
				btnView.Text = "&Liste";
			}

			FindCustomer();
		}

		private void txtSearchAddress_TextChanged(object sender, EventArgs e)
		{
			try
			{
				// Clearing the cache makes tile mode scan the full list, so removing characters
				// from this box widens the result again; the phone and number handlers below do
				// the same.
				contactList = null;
				FindCustomer();
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "frmCustomer.txtSearchAddress_TextChanged", true);
			}
		}

		private void txtSearchTelefon_TextChanged(object sender, EventArgs e)
		{
			try
			{
				contactList = null;
				FindCustomer();
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "frmCustomer.txtSearchTelefon_TextChanged", true);
			}
		}

		private void txtNr_TextChanged(object sender, EventArgs e)
		{
			try
			{
				contactList = null;
				FindCustomer();
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "frmCustomer.txtNr_TextChanged", true);
			}
		}

	}
}
