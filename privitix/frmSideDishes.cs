/*
 * Shows a touch-button menu of side dishes for one parent price-list item and collects the user's
 * picks. On load, the form reads the options from SQL, sizes and centers itself on the configured
 * monitor, and builds the buttons. Each button click appends a CartItem to a binding list that the
 * grid on the right displays, with a delete button per row. The confirm button appears once the
 * minimum count is met, and the form hides itself when the maximum is reached. ParentItem must be
 * set before the form is shown, because Load reads it at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;

using privitix.classes;
using privitix.classes.entity;
using touchme;
using Privitix.Languages;

namespace privitix
{
    public partial class frmSideDishes : Form
    {
        /// <summary>
        /// Must be assigned before Load runs; if it is null, Load throws, logs the error and hides
        /// the form.
        /// </summary>
        private PriceListItem m_parentItem;
        /// <summary>
        /// Created once per form instance and never cleared here, so showing the same instance
        /// again keeps earlier picks.
        /// </summary>
        private BindingList<CartItem> m_selected = new BindingList<CartItem>();
        /// <summary>
        /// Liefert oder setzt den übergeordneten Menüeintrag
        /// </summary>        
        public PriceListItem ParentItem
        {
            get { return m_parentItem; }
            set { m_parentItem = value; }
        }

        /// <summary>
        /// Liefert die ausgewählten SideDishes
        /// </summary>
        public BindingList<CartItem> SelectedSideDish
        {
            get { return m_selected; }
        }

        /// <summary>
        /// c'tor
        /// </summary>
        public frmSideDishes()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Hiding rather than closing keeps the instance alive, so m_selected can still be read
        /// afterwards.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private void frmSideDishes_Load(object sender, EventArgs e)
        {
            try
            {
                int iColumns = 0;
                int iRows = 0;
                List<TouchButton> lstSideDish = new List<TouchButton>();

                // ExecuteReader below needs this shared connection to be open already, because
                // nothing here opens it.
                SqlCommand cmd = new SqlCommand(GlobalVars.SQLCommand.SideDishes(m_parentItem.Id, GlobalVars.Setting.POS), GlobalVars.DataBase.WBVSQLConnection);

                // Fills the header placeholders: with min 2 and max 2 "<N>" becomes "2", and with
                // min 1 and max 3 it becomes "1-3".
                if (m_parentItem.MinSideDish == m_parentItem.MaxSideDish)
                {
                    lblHeader.Text = lblHeader.Text.Replace("<N>", m_parentItem.MinSideDish.ToString()).Replace("<Product>", m_parentItem.Description);
                }
                else
                {
                    lblHeader.Text = lblHeader.Text.Replace("<N>", m_parentItem.MinSideDish.ToString() + "-" + m_parentItem.MaxSideDish.ToString()).Replace("<Product>", m_parentItem.Description);
                }

                //---Setup essientalls
                Screen[] sc;
                sc = Screen.AllScreens;
                // Left and Top are overwritten below, so only Width and Height survive from this
                // block as the form's size. Example: MainFormWidth 1024 and MinButtonGap 10 give
                // Width 1004 and Left = screen left + 512 - 502, a 10-pixel margin on each side.
                Location = sc[GlobalVars.MonitorIndex].Bounds.Location;
                Width = GlobalVars.MainFormWidth - (int)GlobalVars.MinButtonGap * 2; ;
                Height = GlobalVars.MainFormHeight - (int)GlobalVars.MinButtonGap * 2;
                Left = sc[GlobalVars.MonitorIndex].Bounds.Left + GlobalVars.MainFormWidth / 2 - Width / 2;
                Top = sc[GlobalVars.MonitorIndex].Bounds.Top + GlobalVars.MainFormHeight / 2 - Height / 2;
                //---

                if (m_parentItem.MinSideDish > 0)
                {
                    // With a required minimum the confirm button stays hidden until enough picks
                    // exist; with a minimum of 0 it is visible from the start.
                    btnCancel.Visible = false;
                }

                using (SqlDataReader rs = cmd.ExecuteReader())
                {
                TouchButton tb;
                decimal price = 0;

                int i = 0;

                while (rs.Read())
                {
                    tb = new TouchButton();
                    // Shows the gross price rounded to cents: price 10.00 with tax 19 gives 10 *
                    // 1.19 = 11.90.
                    price = Math.Round(Convert.ToDecimal(rs["price"]) * (1 + Convert.ToDecimal(rs["tax"]) / 100), 2);

                    tb.ID = Convert.ToInt32(rs["ID_BuffetMenue"]);
                    // The caption gets " € 11.90" appended only for a nonzero price, while Tag
                    // keeps the bare name from column 1.
                    tb.Description = rs[1].ToString() + (price != 0 ? " € " + price.ToString("0.00") : "");
                    tb.Tag = rs[1].ToString().ToString();

                    i++;
                    // Positions are zero-based in reader order, so the buttons appear in the order
                    // the query returns them.
                    tb.Position = i - 1;
                    tb.BackColor = rs["BackColor"].ToString();
                    tb.ImageFileName = rs["MenueNr"].ToString();
                    // Convert.ToInt32 throws on DBNull or non-numeric values, so any such row
                    // falls back to a 1x1 button.
                    try
                    {
                        tb.Columns = Convert.ToInt32(rs["Columns"]);
                        tb.Rows = Convert.ToInt32(rs["Rows"]);
                    }
                    catch
                    {
                        tb.Columns = 1;
                        tb.Rows = 1;
                    }

                    lstSideDish.Add(tb);
                    // Among rows flagged IsDescendant = 1, the largest non-null SideColumns and
                    // SideRows values set the menu grid; other rows do not affect them.
                    if (Convert.ToInt32(rs["IsDescendant"]) == 1 && !Convert.IsDBNull(rs["SideColumns"]) && Convert.ToInt32(rs["SideColumns"]) > iColumns)
                    {
                        iColumns = Convert.ToInt32(rs["SideColumns"]);
                    }
                    if (Convert.ToInt32(rs["IsDescendant"]) == 1 && !Convert.IsDBNull(rs["SideRows"]) && Convert.ToInt32(rs["SideRows"]) > iRows)
                    {
                        iRows = Convert.ToInt32(rs["SideRows"]);
                    }
                }
                }

                // A result of 0 means no descendant row gave a size, so the configured menu
                // defaults are used instead.
                if (iRows > 0)
                {
                    uctmSideDish.Rows = (short)iRows;
                }
                else
                {
                    uctmSideDish.Rows = (short)GlobalVars.Setting.MenueRows;
                }

                if (iColumns > 0)
                {
                    uctmSideDish.Columns = (short)iColumns;
                }
                else
                {
                    uctmSideDish.Columns = (short)GlobalVars.Setting.MenueColumns;
                }

                uctmSideDish.AutoScroll = true;
                uctmSideDish.Gap = GlobalVars.Setting.ButtonGap;
                uctmSideDish.Triangle = GlobalVars.Setting.ButtonTriangle;
                uctmSideDish.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;
                // The rows, columns, gap and colors must already be set here, because the buttons
                // are built from them.
                uctmSideDish.CreateButtons(lstSideDish);
                SetupControls();

                // The grid's columns come from CartItem's properties; InitializeLayout then hides
                // every column except Description.
                ugSelected.DataSource = m_selected;
            }
            catch(Exception ex)
            {
                // Any load failure, including a missing ParentItem or a bad monitor index, is
                // logged and leaves the form hidden.
                Log.LogError(ex, "frmSideDishes.frmSideDishes_Load", true);
                Hide();
            }
        }

        private void uctmSideDish_Clicked(object sender, ClickedEventArgs e)
        {
            try
            {
                CartItem item = new CartItem();

                // Each click adds a new item, even for a dish already chosen, so the same side
                // dish can be counted more than once.
                item.ID_Sell = e.IDClicked;
                item.Description = e.CurrentTag;
                SelectedSideDish.Add(item);

                // With min 1 and max 3, the first click shows the confirm button and the third
                // hides the form. A max of 0 hides the form after the first pick.
                if (m_selected.Count() >= m_parentItem.MaxSideDish)
                {
                    Hide();
                }
                else if (m_selected.Count() >= m_parentItem.MinSideDish && !btnCancel.Visible)
                {
                    btnCancel.Visible = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".uctmSideDish_Clicked", true);
            }
        }

        /// <summary>
        /// Restyles the form's direct child controls from the global settings. Buttons get the
        /// button theme; labels other than lblHeader, and text boxes, get the text theme; the touch
        /// menu and the grid fall into the last branch.
        /// </summary>
        private void SetupControls()
        {
            try
            {
                BackColor = GlobalVars.Setting.BackColor;
                foreach (Control c in this.Controls)
                {
                    if (c is Button)
                    {
                        Button b = (Button)c;

                        b.ForeColor = GlobalVars.Setting.ButtonForeColor;
                        b.BackColor = GlobalVars.Setting.ButtonBackColor;
                        b.Font = GlobalVars.Setting.ButtonFont;
                        b.FlatStyle = FlatStyle.Flat;
                    }
                    else if (c is Label && c.Name != "lblHeader" || c is TextBox)
                    {
                        c.ForeColor = GlobalVars.Setting.DefaultForeColor;
                        if (c.Name == "lblCurrentTable")
                        {
                            c.Font = new Font(GlobalVars.Setting.FontName, GlobalVars.Setting.FontSize + 2);
                        }
                        else if (Utils.FontExists(GlobalVars.Setting.DefaultFormFont.Name))
                        {
                            c.Font = GlobalVars.Setting.DefaultFormFont;
                        }
                        c.BackColor = GlobalVars.Setting.BackColor;
                    }
                    else
                    {
                        c.BackColor = GlobalVars.Setting.BackColor;
                        c.ForeColor = GlobalVars.Setting.DefaultForeColor;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".SetupControls", true);
            }
        }

        private void ugSelected_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            try
            {
                e.Layout.ViewStyle = ViewStyle.SingleBand;
                ugSelected.DisplayLayout.BorderStyle = UIElementBorderStyle.None;

                ugSelected.DisplayLayout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;
                ugSelected.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;

                ugSelected.DisplayLayout.Appearance = GlobalVars.Setting.GridAppereance;
                ugSelected.DisplayLayout.Override.HeaderAppearance = GlobalVars.Setting.GridHeaderAppereance;
                ugSelected.DisplayLayout.Override.RowAppearance = GlobalVars.Setting.GridRowAppereance;
                ugSelected.DisplayLayout.Override.RowAlternateAppearance = GlobalVars.Setting.GridAlternateRowAppereance;

                e.Layout.Bands[0].HeaderVisible = false;
                e.Layout.Bands[0].ColHeadersVisible = false;
                e.Layout.Bands[0].GroupHeadersVisible = false;

                // The vertical scroll bar width is subtracted so both columns fit without a
                // horizontal scroll bar.
                int iWidth = ugSelected.Width - Utils.VerticalScrollBarWidth;

                foreach (UltraGridColumn col in e.Layout.Bands[0].Columns)
                {
                    if (col.Key != "Description")
                    {
                        e.Layout.Bands[0].Columns[col.Key].Hidden = true;
                    }
                }
                // The Exists check stops the unbound delete column from being added a second time
                // if the layout is initialized again.
                if (!ugSelected.DisplayLayout.Bands[0].Columns.Exists("btnDel"))
                {
                    ugSelected.DisplayLayout.Bands[0].Columns.Add("btnDel", "x");
                    ugSelected.DisplayLayout.Bands[0].Columns["btnDel"].Style = ColumnStyle.Button;
                    ugSelected.DisplayLayout.Bands[0].Columns["btnDel"].ButtonDisplayStyle = ButtonDisplayStyle.Always;

                    Infragistics.Win.Appearance app = new Infragistics.Win.Appearance();
                    app.Image = Resources.imgDelete;
                    app.ImageHAlign = HAlign.Center;
                    app.ImageVAlign = VAlign.Middle;
                    app.ForeColor = GlobalVars.Setting.GridForeColor;
                    ugSelected.DisplayLayout.Bands[0].Columns["btnDel"].CellButtonAppearance = app;
                }

                // Integer split of 1:3. For example, 354 usable pixels give btnDel 88 and
                // Description 265 (354 * 15 / 20 = 265.5, truncated).
                e.Layout.Bands[0].Columns["btnDel"].Width = iWidth * 5 / 20;
                e.Layout.Bands[0].Columns["Description"].Width = iWidth * 15 / 20;
                e.Layout.Bands[0].Columns["Description"].CellActivation = Activation.NoEdit;
                e.Layout.Bands[0].Columns["Description"].CellAppearance.TextHAlign = HAlign.Left;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".ugSelected_InitializeLayout", true);
            }
        }

        private void ugSelected_ClickCellButton(object sender, CellEventArgs e)
        {
            if (e.Cell.Column.Key == "btnDel")
            {
                // ListObject is the bound CartItem itself, so removing it from m_selected also
                // removes the row from the grid.
                CartItem item = (CartItem)e.Cell.Row.ListObject;
                m_selected.Remove(item);
                // Dropping back below the minimum hides the confirm button again, so the user
                // cannot finish with too few picks.
                if (m_selected.Count < m_parentItem.MinSideDish)
                {
                    btnCancel.Visible = false;
                }
            }
        }
    }
}
