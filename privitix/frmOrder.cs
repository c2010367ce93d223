/*
 * Runs a touch-screen entry form for goods-in orders and stock transfers. Category and product
 * button panels feed lines into the shared tmpProductOrder table in GlobalVars.DataBase.OrderData,
 * and the grid on the right shows that table. Every line is added through AddProduct(int), whether
 * it comes from a product click, a barcode scan captured in KeyPress, or FillStockToMinAmount;
 * AddProduct reads the product from the cached tProducts table and the stock places from the combo
 * boxes. An on-screen number pad edits either the piece count box or the amount of the active grid
 * row, sharing sLastFocusedControl and bFirstNumberClick. SaveOrder sends the lines as an XML
 * string through a SQL command, prints, clears the table and closes the form, and closing always
 * calls SendOrders.
 */
using Privitix.Languages;
using privitix.classes;
using privitix.classes.entity;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using System;
using System.Drawing;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using touchme;

namespace privitix
{
    /// <summary>
    /// Borderless order form whose behaviour switches on m_ordercategory: Transfer shows source and
    /// target stock place combos, while any other category shows the supplier combo and the target
    /// combo. The caller must set OrderCategory before the form loads, because frmOrder_Load and
    /// SetupLayout read it once to arrange the controls.
    /// </summary>
    public class frmOrder : Form
    {
        #region Declariation

        /// <summary>
        /// Button rows for the category panel. They are rebuilt from an EmptyButtons template on
        /// every LoadCategory call.
        /// </summary>
        System.Data.DataTable m_categories;
        /// <summary>
        /// Button rows for the product panel. LoadProducts replaces this table, and
        /// txtSFilter_TextChanged filters it and may add an SMSShort column to it.
        /// </summary>
        System.Data.DataTable m_products;
        /// <summary>
        /// Stock places bound to cbFromStock and used as the data source of ucStockPlace.
        /// StockPlaceDesc also looks places up here.
        /// </summary>
        System.Data.DataTable m_stockplace;
        /// <summary>
        /// Separate copy of m_stockplace bound to cbToStock, so the two combos keep independent
        /// selections.
        /// </summary>
        System.Data.DataTable m_tostockplace;
        /// <summary>
        /// Supplier list bound to cbContact. After CreateContactList it holds only the single
        /// "Alle" row.
        /// </summary>
        System.Data.DataTable m_contact;

        /// <summary>
        /// Drop-down editor created in frmOrder_Load and assigned to the grid's ID_StockPlace
        /// column in ugProductOrder_InitializeLayout.
        /// </summary>
        private UltraCombo ucStockPlace;
        /// <summary>
        /// Set after a successful save so that a second SaveOrder call skips sending and only
        /// clears and closes. SaveOrder resets it when saving throws.
        /// </summary>
        private bool bOrdeIsSaved = false;
        /// <summary>
        /// Holds the ID of the category button clicked last.
        /// </summary>
        private int iCategory;
        /// <summary>
        /// Counter for order lines, starting at 0, so the first added line gets 1. Each line's
        /// value is unique within this form instance, and DeleteOrder uses it to find the rows
        /// behind a grid delete button.
        /// </summary>
        private int iOrderDetailNumber;
        /// <summary>Variable enthält den Name des zuletzt bearbeiteten Control.<br />Dieser Wert wird im Event <b>Leave</b> gesetzt.<br />Wird nun das Numberpad angezeigt um Werte in das Control einzugeben, erscheint das Numberpad links neben dem letzten aktiven Control.</summary>
        private string sLastFocusedControl = "";
        /// <summary>Variable wird benötigt um zu prüfen, ob die aktuell gedrückte Taste im Pad die Erste Taste ist. Dies ist wichtig, da bei der ersten Eingabe der Inhalt des Control gelöscht werden muss. </summary>
        private bool bFirstNumberClick = true;

        /// <summary>
        /// Collects the characters of a barcode scan across KeyPress events until BarCodeIsValid
        /// reports a complete code.
        /// </summary>
        private classes.BarCodeScan barCodeScan = new classes.BarCodeScan();

        /// <summary>Der Key des Buttons (Rahmenlose Spalte im Grid der für die einzelnen Zeilen die Löschbuttons enthält.</summary>
        private const string BTN_DEL_KEY = "btnDel";

        /// <summary>
        /// Defaults to GoodsIn, so the supplier layout is used unless OrderCategory is set to
        /// something else before loading.
        /// </summary>
        private GlobalVars.OrderCategory m_ordercategory = GlobalVars.OrderCategory.GoodsIn;

        private System.ComponentModel.IContainer components = null;
        private touchme.uctouchme uctmProductCategory;
        private System.Windows.Forms.ComboBox cbFromStock;
        private System.Windows.Forms.DateTimePicker dtOrderDate;
        private touchme.uctouchme uctmProducts;
        private Infragistics.Win.UltraWinGrid.UltraGrid ugProductOrder;
        private System.Windows.Forms.TextBox txtSFilter;
        private System.Windows.Forms.TextBox txtPcs;
        private System.Windows.Forms.Button btnSaveOrder;
        private System.Windows.Forms.ComboBox cbContact;
        private System.Windows.Forms.Panel pnlCategory;
        private System.Windows.Forms.ComboBox cbToStock;
        private touchme.uctouchme ucNumbers;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnFill;
        private System.Windows.Forms.Button btnFillSuggestion;

        #endregion

        #region Properties
        /// <summary>
        /// Exposes the order category as an int for callers. The setter casts to the enum without
        /// checking the range.
        /// </summary>
        public int OrderCategory
        {
            get { return (int)m_ordercategory; }
            set { m_ordercategory = (GlobalVars.OrderCategory)value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only builds the controls; data loading and layout happen in frmOrder_Load.
        /// </summary>
        public frmOrder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Füllt die Kategorien Buttons. Unterkategorien werden abhängig vom Benutzer bzw. Warengruppe geladen.
        /// </summary>
        /// <param name="ID_ProductCategory">Warengruppen ID, für die die Unterkategorie geladen werden soll.</param>
        private void LoadCategory(int ID_ProductCategory = 0)
        {
            // Fills the category panel from the hierarchy query for the given category, with
            // Position numbered 0, 1, 2… in reader order. The row whose ID equals
            // ID_ProductCategory gets a fixed highlight color, so after a click the chosen
            // category stands out among its neighbours. The query runs on the shared
            // WBVSQLConnection, which must already be open.
            m_categories = classes.GlobalVars.DataBase.EmptyButtons();


            SqlCommand cmd = new SqlCommand(GlobalVars.SQLCommand.ProductCategoryHierarchy(ID_ProductCategory), classes.GlobalVars.DataBase.WBVSQLConnection);

            System.Data.DataRow dr;
            int i = 0, Level = 0;
            SqlDataReader reader = cmd.ExecuteReader();

            // Level is read for every row, but only the ID and description decide how the button
            // looks.
            while (reader.Read())
            {
                Level = Convert.ToInt32(reader["Level"]);

                dr = m_categories.NewRow();
                dr["ID"] = Convert.ToInt32(reader["ID_ProductCategory"]);
                dr["Description"] = reader["ProductCategoryDesc"].ToString();
                dr["Position"] = i;
                dr["ImagePath"] = reader["ProductCategoryDesc"].ToString();
                if (Convert.ToInt32(reader["ID_ProductCategory"]) != ID_ProductCategory)
                {
                    dr["BackColor"] = System.Drawing.ColorTranslator.ToHtml(classes.GlobalVars.BackColor);
                }
                else
                {
                    dr["BackColor"] = "#ff0000";
                }
                dr["LeaveColor"] = System.Drawing.ColorTranslator.ToHtml(classes.GlobalVars.LeaveColor);

                m_categories.Rows.Add(dr);
                i++;
            }

            // The reader must be closed before the connection runs another command, because
            // LoadProducts reuses the same connection right after.
            reader.Close();
            // Replaces all category buttons with the rows built above.
            uctmProductCategory.CreateButtons(m_categories);
        }

        /// <summary>
        /// Füllt die anzuzeigenden Produkte
        /// </summary>
        private void LoadProducts(int ID_ProductCategory = 0, string sFilter = null)
        {
            // Builds the product buttons for a category and an optional filter. The query is
            // narrowed by stock places in Transfer mode, or by supplier otherwise when a real
            // contact is chosen. It also fills the tProducts cache on the first unfiltered call,
            // and AddProduct looks up every product there. Errors are logged and leave the old
            // buttons in place.
            try
            {
                bool b_Transfer = false;
                int? iID_FromStockPlace = null;
                int? iID_StockPlace = null;
                int? iID_Contact = null;

                // Transfer mode reads both combo values. Convert.ToInt32 turns a null
                // SelectedValue into 0, so an empty selection becomes place 0 in the query.
                if (m_ordercategory == GlobalVars.OrderCategory.Transfer)
                {
                    iID_FromStockPlace = Convert.ToInt32(cbFromStock.SelectedValue);
                    iID_StockPlace = Convert.ToInt32(cbToStock.SelectedValue);
                    b_Transfer = true;
                }
                else if (!Convert.IsDBNull(cbContact.SelectedValue))
                {
                    // The "Alle" row carries DBNull as ID_Contact, so selecting it leaves
                    // iID_Contact null and the query is not narrowed by supplier.
                    iID_Contact = Convert.ToInt32(cbContact.SelectedValue);
                }

                m_products = classes.GlobalVars.DataBase.EmptyButtons();

                string sText;
                int i = 0;
                // tProducts is filled once and never refreshed here. It is loaded only when
                // category 0 is requested and the table does not exist yet, which frmOrder_Load
                // triggers through LoadProducts(0).
                if (ID_ProductCategory == 0 && classes.GlobalVars.DataBase.OrderData.Tables["tProducts"] == null)
                {
                    SqlDataAdapter adpt = new SqlDataAdapter(new SqlCommand(GlobalVars.SQLCommand.ProductByCategory(ID_ProductCategory), classes.GlobalVars.DataBase.WBVSQLConnection));

                    adpt.Fill(classes.GlobalVars.DataBase.OrderData, "tProducts");
                }

                DataRow dr;
                int j = 0;

                // Second query with all filters. Its rows only become buttons, while AddProduct
                // still resolves the clicked ID against the cached tProducts.
                SqlCommand cmd = new SqlCommand(GlobalVars.SQLCommand.ProductByCategory(ID_ProductCategory, sFilter, b_Transfer, iID_FromStockPlace, iID_Contact, iID_StockPlace), classes.GlobalVars.DataBase.WBVSQLConnection);
                SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    sText = reader["ProductDesc"].ToString();


                    dr = m_products.NewRow();
                    // In Transfer mode the button text shows the stock amount. For example, amount
                    // 12 gives "Name 12.00 Stk." or "Name 12,00 Stk." depending on the current
                    // culture's separators, and the plain two-decimal value goes into Tag.
                    if (b_Transfer)
                    {
                        sText = sText + " " + Convert.ToDecimal(reader["Amount"]).ToString("#,##0.00") + " Stk.";
                        dr["Tag"] = Convert.ToDecimal(reader["Amount"]).ToString("0.00");
                    }

                    dr["ID"] = Convert.ToInt32(reader["ID_Product"]);
                    dr["Description"] = sText;
                    // i stays 0, so Position is simply the row counter j.
                    dr["Position"] = j + i;
                    dr["BackColor"] = System.Drawing.ColorTranslator.ToHtml(classes.GlobalVars.Setting.ButtonBackColor);
                    dr["LeaveColor"] = System.Drawing.ColorTranslator.ToHtml(classes.GlobalVars.Setting.ButtonBackColor);

                    m_products.Rows.Add(dr);
                    j++;
                }

                reader.Close();
                // Replaces the product buttons. A later search filters this m_products table, not
                // the database.
                uctmProducts.CreateButtons(m_products);
            }
            catch (Exception ex)
            {
                classes.Log.LogError(ex, "frmOrder LoadProducts", true);
            }
        }

        /// <summary>
        /// Resolves a scanned EAN to a product ID in the local database and adds it. If the lookup
        /// returns no value, Convert.ToInt32 yields 0 and AddProduct finds no product row. Any
        /// exception, including one thrown from AddProduct, is swallowed, so a failed scan adds
        /// nothing and shows nothing.
        /// </summary>
        private void AddProduct(string EAN, int? Pieces = null)
        {
            classes.GlobalVars.Action();
            int iID = 0;
            try
            {
                iID = Convert.ToInt32(classes.GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.ProductByEAN(EAN), DataBase.DatabaseType.LocaleDatabase));



                AddProduct(iID, Pieces);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fügt ein Produkt in die Bestellung(Datatable) ein.
        /// </summary>
        /// <param name="ID_Product">ID des zu bestellenden Produkts</param>
        private void AddProduct(int ID_Product, int? Pieces = null)
        {

            // Appends one line to tmpProductOrder. The product must exist in the tProducts cache;
            // otherwise nothing is added and only the piece count is reset. A target place must be
            // chosen, and in Transfer mode a source place as well. When Pieces is null the amount
            // comes from txtPcs through Convert.ToInt32, so text such as "2," or "" throws a
            // FormatException that reaches the caller.
            classes.GlobalVars.Action();

            // Builds a DataTable filter expression from the integer ID, for example "ID_Product
            // =42".
            DataRow[] row = classes.GlobalVars.DataBase.OrderData.Tables["tProducts"].Select("ID_Product =" + ID_Product);
            if (row.Length > 0)
            {
                // Without a target place a message is shown and no line is added. In both cases
                // the grid still activates its last row.
                if (cbToStock.SelectedValue != null)
                {
                    if (m_ordercategory == GlobalVars.OrderCategory.Transfer && cbFromStock.SelectedValue == null)
                    {
                        MessageBox.Show("Sie müssen ein Lager wählen");
                    }
                    else
                    {

                        // Incremented before the row is built, so the new row carries the new
                        // counter value.
                        iOrderDetailNumber += 1;

                        DataRow dr = classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].NewRow();
                        dr["ID_Product"] = row[0]["ID_Product"];
                        dr["ProductDesc"] = row[0]["ProductDesc"];

                        if (Pieces == null)
                        {
                            dr["amount"] = Convert.ToInt32(txtPcs.Text);
                        }
                        else
                        {
                            dr["amount"] = Pieces;
                        }

                        // Price is always stored as 0 on order lines.
                        dr["price"] = 0;
                        dr["ID_Unit"] = row[0]["ID_UnitOrder"];

                        dr["OrderDetailNumber"] = iOrderDetailNumber;
                        // The source place and its text are set only for transfers. For goods in
                        // they stay DBNull, which SaveOrder writes as an empty ID_FromStockPlace
                        // element.
                        if (m_ordercategory == GlobalVars.OrderCategory.Transfer)
                        {
                            dr["ID_FromStockPlace"] = cbFromStock.SelectedValue;

                            string sFromStock = cbFromStock.GetItemText(cbFromStock.SelectedItem);
                            dr["FromStockPlaceDesc"] = sFromStock;
                        }

                        // The target place is taken from the combo at the moment of adding.
                        // FillStockToMinAmount relies on this by setting cbToStock before each
                        // call.
                        dr["ID_StockPlace"] = cbToStock.SelectedValue;
                        string sToStock = cbToStock.GetItemText(cbToStock.SelectedItem);
                        dr["StockPlaceDesc"] = sToStock;


                        classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Rows.Add(dr);

                    }
                }
                else
                {
                    MessageBox.Show("Sie müssen ein Lager wählen");
                }
                // Selects the last grid row so the newest line is active.
                if (ugProductOrder.Rows.Count > 0)
                {
                    ugProductOrder.ActiveRow = ugProductOrder.Rows[ugProductOrder.Rows.Count - 1];
                }
            }

            // Resetting to "1" and re-arming bFirstNumberClick means the next number pad digit
            // replaces the 1 instead of being appended to it.
            txtPcs.Text = "1";
            bFirstNumberClick = true;

            pcsFocus();
            // The grid groups rows by stock place, and a line for a new place opens a new group
            // that would otherwise be collapsed.
            ugProductOrder.Rows.ExpandAll(true);
        }

        /// <summary>Liefert die Bezeichnung des angegebenen Lagerplatzes (anhand der ID).</summary>
        /// <param name="ID_StockPlace">Lagerplatz (ID)</param>
        private string StockPlaceDesc(int ID_StockPlace)
        {

            // Returns an empty string when the list is not loaded yet or when the ID matches no
            // row or more than one row.
            if (m_stockplace != null)
            {
                DataRow[] rows = m_stockplace.Select("ID_StockPlace=" + ID_StockPlace);
                if (rows.Length == 1)
                {
                    return rows[0]["StockPlaceDesc"].ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Bei Ein-/Umlagerung wird geladen wo produkte waren/hingehen
        /// </summary>
        private void CreateStockPlaceList()
        {
            // Loads all stock places once and binds them to both combos. Errors are logged and
            // leave the combos unbound.
            try
            {
                m_stockplace = new System.Data.DataTable();
                string sFilter = string.Empty;
                if (txtSFilter.Text.Length > 0 && txtSFilter.Text != GlobalVars.DEFAULT_SEARCH_TEXT)
                {
                    sFilter = txtSFilter.Text;
                }
                SqlDataAdapter adpt = new SqlDataAdapter(new SqlCommand(GlobalVars.SQLCommand.StockPlace, classes.GlobalVars.DataBase.WBVSQLConnection));
                adpt.Fill(m_stockplace);

                // The two combos get separate tables because controls bound to the same table in
                // one BindingContext share a CurrencyManager, and choosing a place in one combo
                // would then move the other.
                m_tostockplace = m_stockplace.Copy();

                // Setting DataSource before ValueMember and DisplayMember matches the order
                // WinForms needs to resolve SelectedValue from the bound rows.
                cbFromStock.DataSource = m_stockplace;
                cbFromStock.ValueMember = "ID_StockPlace";
                cbFromStock.DisplayMember = "StockPlaceDesc";

                cbToStock.DataSource = m_tostockplace;
                cbToStock.ValueMember = "ID_StockPlace";
                cbToStock.DisplayMember = "StockPlaceDesc";

            }
            catch (Exception ex)
            {
                classes.Log.LogError(ex, "frmOrder.CreateStockPlaceList", true);
            }
        }

        /// <summary>
        /// Lädt die aktuell im LWS enthaltenen Lieferanten. -> Wichtig: funktioniert erst, wenn die Lieferanten im Webstore angelegt wurden
        /// </summary>
        private void CreateContactList()
        {

            try
            {
                // Fill reads the supplier query, which gives the table its column schema.
                m_contact = new System.Data.DataTable();
                SqlDataAdapter adpt = new SqlDataAdapter(new SqlCommand(GlobalVars.SQLCommand.DeliveryContact, classes.GlobalVars.DataBase.WBVSQLConnection));
                adpt.Fill(m_contact);
                // Clear removes every filled row but keeps the columns. The combo then offers only
                // the "Alle" row added next, whose ID_Contact is DBNull.
                m_contact.Clear();
                DataRow dr = m_contact.NewRow();
                dr["ContactCode"] = "Alle";
                m_contact.Rows.Add(dr);

                // Binding raises SelectedIndexChanged, but frmOrder_Load attaches
                // cbContact_SelectedIndexChanged only after this method, so no product reload
                // happens here.
                cbContact.DataSource = m_contact;
                cbContact.ValueMember = "ID_Contact";
                cbContact.DisplayMember = "ContactCode";
            }
            catch (Exception ex)
            {

                classes.Log.LogError(ex, "frmOrder.CreateContactList", true);
            }
        }


        /// <summary>
        /// Fills the selected StockPlace with the missing articles up to the minimum stock in this place
        /// </summary>
        private void FillStockToMinAmount()
        {
            // Proposes order lines for every stock row below its minimum, using the current stock
            // query for the place named in cbToStock. Each positive need becomes a line through
            // AddProduct with an explicit piece count, so txtPcs is not read. Errors are logged;
            // lines added before the failure stay in tmpProductOrder.
            try
            {

                // The place is passed by its display text, not by ID, and the Transfer flag
                // changes what the stock query returns.
                DataTable stockData = classes.GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.CurrentStock(m_ordercategory == GlobalVars.OrderCategory.Transfer, null, cbToStock.Text), DataBase.DatabaseType.LocaleDatabase);
                foreach (DataRow row in stockData.Rows)
                {
                    // Floor of MinStock minus the converted stock; division binds tighter, so only
                    // amount * amount_unit is divided by camount. Example: MinStock 10, amount 3,
                    // amount_unit 2, camount 4 gives 10 - 6 / 4 = 8.5, floored to 8. A result of
                    // zero or less means the minimum is already met, so no line is added. A camount
                    // of zero throws, which ends the loop; rows added before that stay in the list.
                    var amountNeeded = (int)Math.Floor(
                        Convert.ToDecimal(row["MinStock"]) - (Convert.ToDecimal(row["amount"]) * Convert.ToDecimal(row["amount_unit"])) / Convert.ToDecimal(row["camount"]));
                    if (amountNeeded <= 0)
                        continue;

                    // Switching the target combo to the row's place makes AddProduct record that
                    // place. After the loop, cbToStock stays on the place of the last added row.
                    cbToStock.SelectedValue = row["ID_StockPlace"];
                    AddProduct(Convert.ToInt32(row["ID_Product"]), amountNeeded);
                }
            }
            catch (Exception ex)
            {

                classes.Log.LogError(ex, "frmOrder.FillMinAmount", true);
            }
        }

        /// <summary>
        /// Bestellung/Umlagerung an den LWS (Webstore) übergeben und im lokalen System speichern.
        /// </summary>
        private void SaveOrder()
        {
            try
            {
                // After a successful save, repeated calls skip this block and fall through to
                // clearing the table and closing the form.
                if (!bOrdeIsSaved)
                {
                    // Hiding the button blocks a second click while the save runs. Every early
                    // return and the error path make it visible again.
                    btnSaveOrder.Visible = false;
                    // The date check applies only when there are lines, so an empty order with a
                    // future date still closes the form below.
                    if (dtOrderDate.Value > DateTime.Now && classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Rows.Count > 0)
                    {
                        MessageBox.Show("Datum darf nicht in der Zukunft sein", "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        btnSaveOrder.Visible = true;
                        return;
                    }
                    else
                    {

                        if (classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Rows.Count > 0)
                        {
                            int? iID_Contact = null;
                            // The supplier is sent only for goods in and only when a real contact
                            // is chosen; otherwise iID_Contact stays null.
                            if (!Convert.IsDBNull(cbContact.SelectedValue) && m_ordercategory == GlobalVars.OrderCategory.GoodsIn)
                            {
                                iID_Contact = Convert.ToInt32(cbContact.SelectedValue);
                            }

                            // The XML is built by string concatenation, one details element per
                            // line in table order.
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            sb.Append("<order>\n\t");

                            for (int i = 0; i < classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Rows.Count; i++)
                            {
                                /// <summary>Schreibt die Produkte</summary>
                                DataRow dr = classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Rows[i];

                                sb.Append("<details><ID_Product>" + dr["ID_Product"].ToString() + "</ID_Product>");
                                // Converts a German-style number to a dot decimal. For example,
                                // "1.234,5" loses the thousands dot to give "1234,5", and the
                                // comma then becomes a dot, giving "1234.5".
                                sb.Append("<amount>" + dr["amount"].ToString().Replace(".", "").Replace(",", ".") + "</amount>");
                                // DBNull prints as an empty string, so goods-in lines get an empty
                                // ID_FromStockPlace element.
                                sb.Append("<ID_FromStockPlace>" + dr["ID_FromStockPlace"].ToString() + "</ID_FromStockPlace>");
                                sb.Append("<ID_StockPlace>" + dr["ID_StockPlace"].ToString() + "</ID_StockPlace>");
                                sb.Append("</details>");
                            }

                            sb.Append("</order>");

                            /// <summary>Speichern der Bestellung in der Datenbank, um diese später zu bearbeiten</summary> 
                            SqlCommand cmd = new SqlCommand(GlobalVars.SQLCommand.SaveOrder(iID_Contact, dtOrderDate.Value, (int)m_ordercategory, "", sb.ToString()), classes.GlobalVars.DataBase.WBVSQLSendConnection);
                            // Sends the order on WBVSQLSendConnection, a connection separate from
                            // the one used for reading.
                            cmd.ExecuteNonQuery();

                            // The flag is set only after the command succeeds. If printing fails
                            // later, PrintOrder logs the error and the save still counts as done.
                            bOrdeIsSaved = true;
                            // Printing must come before the Clear below, because PrintOrder copies
                            // tmpProductOrder.
                            PrintOrder(false);
                        }
                    }
                }


                // Runs on every path that does not return early, including empty orders and
                // repeated calls, so the lines are discarded and the form closes.
                classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Clear();
                this.Close();
            }
            catch (Exception ex)
            {
                // Any failure of building or sending the order lands here: the flag is reset and
                // the button shown again so the user can retry with the lines still in place.
                bOrdeIsSaved = false;
                btnSaveOrder.Visible = true;
                MessageBox.Show("Fehler beim Speichern der Bestellung");
                classes.Log.LogError(ex, "frmOrder.SaveOrder", true);
            }
        }

        /// <summary>
        /// Prints the current lines when PrintOrder is enabled in the settings. Goods in uses the
        /// Wareneingang layout and adds the supplier text, Transfer uses the Umlagern layout, and
        /// any other category prints nothing. IsSuggestion is passed through, so the same path
        /// serves both saved orders and fill tips. Errors are logged only.
        /// </summary>
        private void PrintOrder(bool IsSuggestion)
        {
            try
            {
                if (GlobalVars.Setting.PrintOrder)
                {
                    Printing pr = new Printing();
                    // The copy decouples the printout from tmpProductOrder, which callers clear
                    // right after printing.
                    pr.DetailData = GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Copy();

                    if (m_ordercategory == GlobalVars.OrderCategory.GoodsIn)
                    {
                        pr.AddStringToKnow("DeliveryContact", cbContact.GetItemText(cbContact.SelectedItem));
                        pr.AddStringToKnow("Action", "Wareneingang");
                        pr.PrintOrder(GlobalVars.Setting.PrinterName, PrintSettings.PrintType.Wareneingang, IsSuggestion);
                    }
                    else if (m_ordercategory == GlobalVars.OrderCategory.Transfer)
                    {
                        pr.AddStringToKnow("Action", "Umlagern");
                        pr.PrintOrder(GlobalVars.Setting.PrinterName, PrintSettings.PrintType.Umlagern, IsSuggestion);
                    }
                }
            }
            catch (Exception ex)
            {

                classes.Log.LogError(ex, "frmOrder.PrintOrder", true);
            }
        }

        /// <summary>
        /// Empties the shared order table. Errors are only logged.
        /// </summary>
        private void ClearOrder()
        {
            try
            {

                classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Clear();
            }
            catch (Exception ex)
            {

                classes.Log.LogError(ex, "frmOrder.ClearOrder", true);
            }
        }

        /// <summary>
        /// Bestellung löschen
        /// </summary>
        /// <param name="iOrderCounter">ID der im tmpProductOrder markierte Bestellung</param>
        private void DeleteOrder(int iOrderCounter)
        {
            // Removes every line with the given OrderDetailNumber, called from the grid's delete
            // button.
            classes.GlobalVars.Action();
            Cursor.Current = Cursors.WaitCursor;

            DataRow[] dr = classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Select("OrderDetailNumber=" + iOrderCounter.ToString());
            // Deleting backwards over the selected array removes each matching row.
            for (int i = dr.Length - 1; i >= 0; i--)
            {
                dr[i].Delete();
            }
            // Rows that were already committed, for example by a number pad edit, are only marked
            // Deleted by Delete; AcceptChanges removes them from the table and so from the grid.
            classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].AcceptChanges();

            pcsFocus();
        }



        /// <summary>
        /// In dieser Methode werden die Layoutabmessungen anhand der DPI-Skalierung korrigiert.
        /// </summary>
        private void SetupLayout()
        {
            // Places the form on the configured monitor and splits its width between products,
            // categories and grid. All controls are styled from the settings and the button and
            // number pad grids are sized. It reads m_ordercategory, so OrderCategory must be set
            // before the form loads.
            Screen[] screens = Screen.AllScreens; /// <summary>Monitorliste des Rechners</summary>

            // MonitorIndex must be a valid index into AllScreens, or this line throws.
            Location = screens[classes.GlobalVars.MonitorIndex].Bounds.Location; // setzt den Start-Monitor, auf dem das Programm geöffnet werden soll
            this.BackColor = classes.GlobalVars.Setting.BackColor;
            this.Left = screens[classes.GlobalVars.MonitorIndex].Bounds.Left;
            this.Top = screens[classes.GlobalVars.MonitorIndex].Bounds.Top;
            // The form size is the configured main form size plus fixed margins of 5 and 25
            // pixels.
            this.Width = classes.GlobalVars.MainFormWidth + 5;
            this.Height = classes.GlobalVars.MainFormHeight + 25;

            // Three header boxes share the width. For example, a width of 1005 and a gap of 5 give
            // 1005 / 3 − 5 = 330 pixels per box.
            cbFromStock.Width = this.Width / 3 - GlobalVars.Setting.ButtonGap;
            cbContact.Width = cbFromStock.Width;
            cbToStock.Width = cbFromStock.Width;
            dtOrderDate.Width = cbFromStock.Width;


            // The settings hold percentages. For example, a width of 1005 with
            // LayoutOrderWorkSpace[0] = 45 gives round(452.25) = 452 for the products panel, and
            // [1] = 15 gives round(150.75) = 151 for the category panel. The grid then starts at
            // 603 and takes the remaining 402 pixels.
            uctmProducts.Width = (int)Math.Round((decimal)this.Width * (decimal)GlobalVars.Setting.LayoutOrderWorkSpace[0] / 100); // Breite des 1. Buttonfelds
            pnlCategory.Left = uctmProducts.Width; // Positionierung der Kategoriebuttons
            pnlCategory.Width = (int)Math.Round((decimal)this.Width * (decimal)GlobalVars.Setting.LayoutOrderWorkSpace[1] / 100);
            ugProductOrder.Left = pnlCategory.Left + pnlCategory.Width;
            ugProductOrder.Width = this.Width - ugProductOrder.Left;

            // Transfer shows source and target combos side by side, with the date after them.
            // Other categories show supplier and target instead, and hide the source combo.
            if (m_ordercategory == GlobalVars.OrderCategory.Transfer)
            {
                cbToStock.Visible = true;
                cbContact.Visible = false;

                cbFromStock.Left = 0;
                cbToStock.Left = cbFromStock.Left + cbFromStock.Width + GlobalVars.Setting.ButtonGap;
                dtOrderDate.Left = cbToStock.Left + cbToStock.Width + GlobalVars.Setting.ButtonGap;
            }
            else
            {
                cbContact.Visible = true;
                cbFromStock.Visible = false;
                cbToStock.Visible = true;

                cbContact.Left = 0;
                cbToStock.Left = cbContact.Left + cbContact.Width + GlobalVars.Setting.ButtonGap;
                dtOrderDate.Left = cbToStock.Left + cbToStock.Width + GlobalVars.Setting.ButtonGap;
            }

            // Setzen des Layouts der Controls auf dem Formular
            foreach (Control ctrl in this.Controls)
            {
                // Only direct children of the form are styled here. Controls inside pnlCategory,
                // such as txtPcs and txtSFilter, keep their own look, and the panel itself gets
                // the fallback colors.
                if (ctrl is Button)
                {
                    Button btn = (Button)ctrl;
                    btn.ForeColor = classes.GlobalVars.Setting.ButtonForeColor;
                    btn.BackColor = classes.GlobalVars.Setting.ButtonBackColor;
                    btn.Font = classes.GlobalVars.Setting.ButtonFont;
                    btn.FlatStyle = FlatStyle.Flat;
                }
                else if ((ctrl is Label && ctrl.Name != "lblHeader") | ctrl is TextBox | ctrl is ComboBox | ctrl is DateTimePicker)
                {
                    ctrl.ForeColor = classes.GlobalVars.Setting.DefaultForeColor;
                    // The configured form font is applied only if that font is installed, so a
                    // missing font keeps the control's current one.
                    if (Utils.FontExists(classes.GlobalVars.Setting.DefaultFormFont.Name))
                    {
                        ctrl.Font = classes.GlobalVars.Setting.DefaultFormFont;
                    }
                    ctrl.BackColor = classes.GlobalVars.Setting.BackColor;
                }
                else
                {
                    ctrl.BackColor = classes.GlobalVars.Setting.BackColor;
                    ctrl.ForeColor = classes.GlobalVars.Setting.DefaultForeColor;
                }
            }

            // Both touch panels use a 12-point font from the button font family, independent of
            // the configured button font size.
            uctmProducts.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;
            uctmProducts.ButtonFont = new Font(GlobalVars.Setting.ButtonFont.FontFamily, 12);
            uctmProducts.MouseDownColor = GlobalVars.Setting.ButtonClickColor;
            uctmProducts.MouseLeaveColor = GlobalVars.Setting.ButtonBackColor;
            uctmProducts.MouseUpColor = GlobalVars.Setting.ButtonBackColor;
            uctmProducts.Gap = GlobalVars.Setting.ButtonGap;
            uctmProducts.Triangle = GlobalVars.Setting.ButtonTriangle;

            cbFromStock.Font = classes.GlobalVars.Setting.ButtonFont;

            uctmProductCategory.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;
            uctmProductCategory.ButtonFont = new Font(GlobalVars.Setting.ButtonFont.FontFamily, 12);
            uctmProductCategory.MouseDownColor = GlobalVars.Setting.ButtonClickColor;
            uctmProductCategory.MouseLeaveColor = GlobalVars.Setting.ButtonBackColor;
            uctmProductCategory.MouseUpColor = GlobalVars.Setting.ButtonBackColor;
            uctmProductCategory.Gap = GlobalVars.Setting.ButtonGap;
            uctmProductCategory.Triangle = GlobalVars.Setting.ButtonTriangle;
            uctmProductCategory.Font = classes.GlobalVars.Setting.ButtonFont;

            // The button height comes from font metrics as size × ascent / em height + 10. For
            // example, size 12 with an ascent-to-em ratio of 0.9 gives 10.8 + 10 = 20.8.
            var ascent = GlobalVars.Setting.ButtonFont.FontFamily.GetCellAscent(FontStyle.Regular);
            var buttonHeight = ((GlobalVars.Setting.ButtonFont.Size * ascent) / GlobalVars.Setting.ButtonFont.FontFamily.GetEmHeight(FontStyle.Regular)) + 10;

            // One product row takes three text lines plus the gap. With 20.8, gap 5 and a panel
            // height of 623, the row size is (int)(62.4 + 5) = 67, so the panel gets 623 / 67 = 9
            // rows.
            uctmProducts.Rows = (short)(uctmProducts.Height / (int)((buttonHeight * 3) + uctmProducts.Gap));
            // Each product column is given about 250 pixels, so a 452-pixel panel gets 1 column. A
            // panel narrower than 250 gets 0.
            uctmProducts.Columns = (short)(uctmProducts.Width / 250);

            cbToStock.Font = new Font(GlobalVars.Setting.ButtonFont.FontFamily, 16);
            cbContact.Font = new Font(GlobalVars.Setting.ButtonFont.FontFamily, 16);
            dtOrderDate.Font = new Font(GlobalVars.Setting.ButtonFont.FontFamily, 16);
            cbToStock.Top = cbFromStock.Top;

            // The number pad is a fixed 3 × 5 grid whose size follows the minimum button size.
            ucNumbers.Columns = 3;
            ucNumbers.Rows = 5;
            ucNumbers.Width = ucNumbers.Columns * (int)GlobalVars.MinButtonWidth;
            ucNumbers.Height = ucNumbers.Rows * (int)GlobalVars.MinButtonHeight;
            ucNumbers.BackColor = classes.GlobalVars.Setting.BackColor;
            ucNumbers.MouseDownColor = classes.GlobalVars.Setting.ButtonBackColor;
            ucNumbers.MouseUpColor = classes.GlobalVars.Setting.ButtonBackColor;
            ucNumbers.MouseLeaveColor = classes.GlobalVars.Setting.ButtonBackColor;
            ucNumbers.Triangle = classes.GlobalVars.Setting.ButtonTriangle;
            ucNumbers.Gap = classes.GlobalVars.Setting.ButtonGap;
            ucNumbers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

            // The pad buttons come from NumberControl. Their IDs decide the actions in
            // ucNumbers_Clicked: digits are 0 or higher, and keys below zero are actions.
            ucNumbers.CreateButtons(classes.GlobalVars.DataBase.NumberControl(false, true, true));
        }

        /// <summary>
        /// Diese Methode wird aufgerufen, um das Numberpad an der gewünschten Position darzustellen
        /// </summary>
        /// <param name="sFocusedControl">der Name des Controls, an der das letzte Mal der Focus liegen hat<br />Wenn die Form neu geladen wird, ist dieser Wert "". Dafür gibt es zuletzt eine Focusmethode</param>
        /// <param name="sCell">Spaltenname im Grid (nur, wenn im Grid transaktionen stattfinden)</param>
        private void DisplayNumberControl(string sFocusedControl, string sCell = null)
        {
            // Stores the name so ucNumbers_Clicked knows where to write. Find searches nested
            // controls, and indexing [0] throws if no control has that name, for example when the
            // stored name is still "".
            this.sLastFocusedControl = sFocusedControl;
            Control ctrl = this.Controls.Find(sFocusedControl, true)[0];

            if (sCell == null)
            {
                // Controls inside a panel report positions relative to that panel, so the panel
                // offset is added. The pad is kept left of the grid and above the bottom edge. For
                // example, a control at 491 with the grid at 603, pad width 180 and gap 5 gives
                // Left = min(491, 418) = 418.
                if (ctrl.Parent != null)
                {
                    ucNumbers.Left = Math.Min(ctrl.Parent.Left + ctrl.Left, ugProductOrder.Left - ucNumbers.Width - classes.GlobalVars.Setting.ButtonGap);
                    ucNumbers.Top = Math.Min(ctrl.Parent.Top + ctrl.Top + ctrl.Height, classes.GlobalVars.MainFormHeight - ucNumbers.Height - classes.GlobalVars.Setting.ButtonGap);
                }
                else
                {
                    ucNumbers.Left = Math.Min(ctrl.Left, ugProductOrder.Left - ucNumbers.Width - classes.GlobalVars.Setting.ButtonGap);
                    ucNumbers.Top = Math.Min(ctrl.Top + ctrl.Height, classes.GlobalVars.MainFormHeight - ucNumbers.Height - classes.GlobalVars.Setting.ButtonGap);
                }
            }
            else if (sFocusedControl == "ugProductOrder")
            {
                // Grenocheck wenn Order-Grid geklickt wurde
                ucNumbers.Left = Math.Min(Cursor.Position.X, classes.GlobalVars.MainFormWidth - ucNumbers.Width - classes.GlobalVars.Setting.ButtonGap);
                // Cursor.Position is in screen coordinates. It is clamped to the form width and
                // height, and the pad is moved one row height below the click.
                ucNumbers.Top = Math.Min(Cursor.Position.Y + ugProductOrder.DisplayLayout.Rows[0].Height, classes.GlobalVars.MainFormHeight - ucNumbers.Height - classes.GlobalVars.Setting.ButtonGap);
            }

            // Each time the pad opens, the first digit replaces the current value instead of
            // appending to it.
            bFirstNumberClick = true;

            ucNumbers.BringToFront();
            ucNumbers.Visible = true;
        }

        /// <summary>
        /// Releases the component container when disposing, then lets the base Form dispose the
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, gives them fixed start positions that SetupLayout later
        /// recalculates, and wires every event handler except cbContact's SelectedIndexChanged,
        /// which frmOrder_Load adds.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            this.cbFromStock = new System.Windows.Forms.ComboBox();
            this.dtOrderDate = new System.Windows.Forms.DateTimePicker();
            this.ugProductOrder = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.txtSFilter = new System.Windows.Forms.TextBox();
            this.txtPcs = new System.Windows.Forms.TextBox();
            this.btnSaveOrder = new System.Windows.Forms.Button();
            this.cbContact = new System.Windows.Forms.ComboBox();
            this.uctmProducts = new touchme.uctouchme();
            this.uctmProductCategory = new touchme.uctouchme();
            this.pnlCategory = new System.Windows.Forms.Panel();
            this.cbToStock = new System.Windows.Forms.ComboBox();
            this.ucNumbers = new touchme.uctouchme();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnFill = new System.Windows.Forms.Button();
            this.btnFillSuggestion = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.ugProductOrder)).BeginInit();
            this.pnlCategory.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbFromStock
            // 
            this.cbFromStock.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFromStock.Font = new System.Drawing.Font("Verdana", 20.25F);
            this.cbFromStock.FormattingEnabled = true;
            this.cbFromStock.Location = new System.Drawing.Point(281, 9);
            this.cbFromStock.Name = "cbFromStock";
            this.cbFromStock.Size = new System.Drawing.Size(360, 40);
            this.cbFromStock.TabIndex = 4;
            this.cbFromStock.SelectionChangeCommitted += new System.EventHandler(this.cbFromStock_SelectionChangeCommitted);
            // 
            // dtOrderDate
            // 
            this.dtOrderDate.CustomFormat = "dd.MM.yyyy HH:mm";
            this.dtOrderDate.Font = new System.Drawing.Font("Verdana", 20.25F);
            this.dtOrderDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtOrderDate.Location = new System.Drawing.Point(849, 11);
            this.dtOrderDate.MinDate = new System.DateTime(2013, 3, 25, 0, 0, 0, 0);
            this.dtOrderDate.Name = "dtOrderDate";
            this.dtOrderDate.Size = new System.Drawing.Size(156, 40);
            this.dtOrderDate.TabIndex = 50;
            // 
            // ugProductOrder
            // 
            this.ugProductOrder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Right)));
            appearance1.BackColor = System.Drawing.SystemColors.Window;
            appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.ugProductOrder.DisplayLayout.Appearance = appearance1;
            this.ugProductOrder.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ugProductOrder.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance2.BorderColor = System.Drawing.SystemColors.Window;
            this.ugProductOrder.DisplayLayout.GroupByBox.Appearance = appearance2;
            appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugProductOrder.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
            this.ugProductOrder.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance4.BackColor2 = System.Drawing.SystemColors.Control;
            appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ugProductOrder.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
            this.ugProductOrder.DisplayLayout.MaxColScrollRegions = 1;
            this.ugProductOrder.DisplayLayout.MaxRowScrollRegions = 1;
            appearance5.BackColor = System.Drawing.SystemColors.Window;
            appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ugProductOrder.DisplayLayout.Override.ActiveCellAppearance = appearance5;
            appearance6.BackColor = System.Drawing.SystemColors.Highlight;
            appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ugProductOrder.DisplayLayout.Override.ActiveRowAppearance = appearance6;
            this.ugProductOrder.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ugProductOrder.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance7.BackColor = System.Drawing.SystemColors.Window;
            this.ugProductOrder.DisplayLayout.Override.CardAreaAppearance = appearance7;
            appearance8.BorderColor = System.Drawing.Color.Silver;
            appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.ugProductOrder.DisplayLayout.Override.CellAppearance = appearance8;
            this.ugProductOrder.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.ugProductOrder.DisplayLayout.Override.CellPadding = 0;
            appearance9.BackColor = System.Drawing.SystemColors.Control;
            appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance9.BorderColor = System.Drawing.SystemColors.Window;
            this.ugProductOrder.DisplayLayout.Override.GroupByRowAppearance = appearance9;
            appearance10.TextHAlignAsString = "Left";
            this.ugProductOrder.DisplayLayout.Override.HeaderAppearance = appearance10;
            this.ugProductOrder.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ugProductOrder.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance11.BackColor = System.Drawing.SystemColors.Window;
            appearance11.BorderColor = System.Drawing.Color.Silver;
            this.ugProductOrder.DisplayLayout.Override.RowAppearance = appearance11;
            this.ugProductOrder.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ugProductOrder.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
            this.ugProductOrder.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ugProductOrder.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ugProductOrder.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.ugProductOrder.Location = new System.Drawing.Point(645, 50);
            this.ugProductOrder.Name = "ugProductOrder";
            this.ugProductOrder.Size = new System.Drawing.Size(361, 616);
            this.ugProductOrder.TabIndex = 6;
            this.ugProductOrder.Text = "ultraGrid1";
            this.ugProductOrder.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugProductOrder_InitializeLayout);
            this.ugProductOrder.ClickCellButton += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.ugProductOrder_ClickCellButton);
            this.ugProductOrder.ClickCell += new Infragistics.Win.UltraWinGrid.ClickCellEventHandler(this.ugProductOrder_ClickCell);
            // 
            // txtSFilter
            // 
            this.txtSFilter.Font = new System.Drawing.Font("Verdana", 18F);
            this.txtSFilter.Location = new System.Drawing.Point(72, 3);
            this.txtSFilter.MaxLength = 10;
            this.txtSFilter.Name = "txtSFilter";
            this.txtSFilter.Size = new System.Drawing.Size(83, 37);
            this.txtSFilter.TabIndex = 2;
            this.txtSFilter.Text = "suche...";
            this.txtSFilter.Click += new System.EventHandler(this.txtSFilter_Click);
            this.txtSFilter.TextChanged += new System.EventHandler(this.txtSFilter_TextChanged);
            this.txtSFilter.Leave += new System.EventHandler(this.txtSFilter_Leave);
            // 
            // txtPcs
            // 
            this.txtPcs.BackColor = System.Drawing.Color.FromArgb(255, 128, 0);
            this.txtPcs.Font = new System.Drawing.Font("Verdana", 15F);
            this.txtPcs.Location = new System.Drawing.Point(4, 1);
            this.txtPcs.MaxLength = 3;
            this.txtPcs.Name = "txtPcs";
            this.txtPcs.Size = new System.Drawing.Size(65, 32);
            this.txtPcs.TabIndex = 1;
            this.txtPcs.Text = "1";
            this.txtPcs.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtPcs.Click += new System.EventHandler(this.txtPcs_Click);
            // 
            // btnSaveOrder
            // 
            this.btnSaveOrder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSaveOrder.Location = new System.Drawing.Point(887, 679);
            this.btnSaveOrder.Name = "btnSaveOrder";
            this.btnSaveOrder.Size = new System.Drawing.Size(119, 44);
            this.btnSaveOrder.TabIndex = 7;
            this.btnSaveOrder.Text = "OK";
            this.btnSaveOrder.UseVisualStyleBackColor = true;
            this.btnSaveOrder.Click += new System.EventHandler(this.btnSaveOrder_Click);
            // 
            // cbContact
            // 
            this.cbContact.Font = new System.Drawing.Font("Verdana", 20.25F);
            this.cbContact.FormattingEnabled = true;
            this.cbContact.Location = new System.Drawing.Point(12, 9);
            this.cbContact.Name = "cbContact";
            this.cbContact.Size = new System.Drawing.Size(263, 40);
            this.cbContact.TabIndex = 3;
            // 
            // uctmProducts
            // 
            this.uctmProducts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.uctmProducts.AutoScroll = true;
            this.uctmProducts.BackColor = System.Drawing.Color.Snow;
            this.uctmProducts.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uctmProducts.ButtonForeColor = System.Drawing.Color.White;
            this.uctmProducts.Columns = ((short)(1));
            this.uctmProducts.ForeColorSub = System.Drawing.Color.White;
            this.uctmProducts.Gap = -1;
            this.uctmProducts.ImageFolder = "";
            this.uctmProducts.Location = new System.Drawing.Point(12, 50);
            this.uctmProducts.MaxFields = 40;
            this.uctmProducts.MaxPosition = 0;
            this.uctmProducts.MouseDownColor = System.Drawing.Color.Aqua;
            this.uctmProducts.MouseEvents = true;
            this.uctmProducts.MouseLeaveColor = System.Drawing.Color.Red;
            this.uctmProducts.MouseUpColor = System.Drawing.Color.Pink;
            this.uctmProducts.Name = "uctmProducts";
            this.uctmProducts.Page = ((short)(0));
            this.uctmProducts.RelativeImageHeigt = 80;
            this.uctmProducts.Rows = ((short)(7));
            this.uctmProducts.Size = new System.Drawing.Size(469, 623);
            this.uctmProducts.TabIndex = 3;
            this.uctmProducts.Triangle = 0;
            this.uctmProducts.Clicked += new touchme.uctouchme.ClickedEventHandler(this.uctmProducts_Clicked);
            // 
            // uctmProductCategory
            // 
            this.uctmProductCategory.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.uctmProductCategory.AutoScroll = true;
            this.uctmProductCategory.BackColor = System.Drawing.Color.Snow;
            this.uctmProductCategory.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uctmProductCategory.ButtonForeColor = System.Drawing.Color.White;
            this.uctmProductCategory.Columns = ((short)(1));
            this.uctmProductCategory.ForeColorSub = System.Drawing.Color.White;
            this.uctmProductCategory.Gap = -1;
            this.uctmProductCategory.ImageFolder = "";
            this.uctmProductCategory.Location = new System.Drawing.Point(4, 46);
            this.uctmProductCategory.MaxFields = 40;
            this.uctmProductCategory.MaxPosition = 0;
            this.uctmProductCategory.MouseDownColor = System.Drawing.Color.Aqua;
            this.uctmProductCategory.MouseEvents = true;
            this.uctmProductCategory.MouseLeaveColor = System.Drawing.Color.Red;
            this.uctmProductCategory.MouseUpColor = System.Drawing.Color.Pink;
            this.uctmProductCategory.Name = "uctmProductCategory";
            this.uctmProductCategory.Page = ((short)(0));
            this.uctmProductCategory.RelativeImageHeigt = 80;
            this.uctmProductCategory.Rows = ((short)(7));
            this.uctmProductCategory.Size = new System.Drawing.Size(148, 570);
            this.uctmProductCategory.TabIndex = 0;
            this.uctmProductCategory.Triangle = 0;
            this.uctmProductCategory.Clicked += new touchme.uctouchme.ClickedEventHandler(this.uctmProductCategory_Clicked);
            // 
            // pnlCategory
            // 
            this.pnlCategory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlCategory.Controls.Add(this.txtPcs);
            this.pnlCategory.Controls.Add(this.txtSFilter);
            this.pnlCategory.Controls.Add(this.uctmProductCategory);
            this.pnlCategory.Location = new System.Drawing.Point(487, 50);
            this.pnlCategory.Name = "pnlCategory";
            this.pnlCategory.Size = new System.Drawing.Size(155, 623);
            this.pnlCategory.TabIndex = 1;
            // 
            // cbToStock
            // 
            this.cbToStock.Font = new System.Drawing.Font("Verdana", 20.25F);
            this.cbToStock.FormattingEnabled = true;
            this.cbToStock.Location = new System.Drawing.Point(645, 11);
            this.cbToStock.Name = "cbToStock";
            this.cbToStock.Size = new System.Drawing.Size(200, 40);
            this.cbToStock.TabIndex = 5;
            this.cbToStock.Visible = false;
            this.cbToStock.SelectionChangeCommitted += new System.EventHandler(this.cbToStock_SelectionChangeCommitted);
            // 
            // ucNumbers
            // 
            this.ucNumbers.BackColor = System.Drawing.Color.Snow;
            this.ucNumbers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ucNumbers.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucNumbers.ButtonForeColor = System.Drawing.Color.White;
            this.ucNumbers.Columns = ((short)(3));
            this.ucNumbers.ForeColorSub = System.Drawing.Color.White;
            this.ucNumbers.Gap = 5;
            this.ucNumbers.ImageFolder = "";
            this.ucNumbers.Location = new System.Drawing.Point(29, 61);
            this.ucNumbers.MaxFields = 40;
            this.ucNumbers.MaxPosition = 0;
            this.ucNumbers.MouseDownColor = System.Drawing.Color.FromArgb(192, 192, 0);
            this.ucNumbers.MouseEvents = false;
            this.ucNumbers.MouseLeaveColor = System.Drawing.Color.Snow;
            this.ucNumbers.MouseUpColor = System.Drawing.Color.Snow;
            this.ucNumbers.Name = "ucNumbers";
            this.ucNumbers.Page = ((short)(0));
            this.ucNumbers.RelativeImageHeigt = 80;
            this.ucNumbers.Rows = ((short)(5));
            this.ucNumbers.Size = new System.Drawing.Size(92, 37);
            this.ucNumbers.TabIndex = 46;
            this.ucNumbers.Tag = "5";
            this.ucNumbers.Triangle = 10;
            this.ucNumbers.Visible = false;
            this.ucNumbers.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucNumbers_Clicked);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCancel.Location = new System.Drawing.Point(12, 679);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(209, 44);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnFill
            // 
            this.btnFill.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFill.Location = new System.Drawing.Point(644, 679);
            this.btnFill.Name = "btnFill";
            this.btnFill.Size = new System.Drawing.Size(237, 44);
            this.btnFill.TabIndex = 48;
            this.btnFill.Text = "Lager auffüllen";
            this.btnFill.UseVisualStyleBackColor = true;
            this.btnFill.Click += new System.EventHandler(this.btnFill_Click);
            // 
            // btnFillSuggestion
            // 
            this.btnFillSuggestion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFillSuggestion.Location = new System.Drawing.Point(405, 679);
            this.btnFillSuggestion.Name = "btnFillSuggestion";
            this.btnFillSuggestion.Size = new System.Drawing.Size(237, 44);
            this.btnFillSuggestion.TabIndex = 51;
            this.btnFillSuggestion.Text = "Tipp drucken";
            this.btnFillSuggestion.UseVisualStyleBackColor = true;
            this.btnFillSuggestion.Click += new System.EventHandler(this.btnFillSuggestion_Click);
            // 
            // frmOrder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1008, 729);
            this.Controls.Add(this.btnFillSuggestion);
            this.Controls.Add(this.btnFill);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.ucNumbers);
            this.Controls.Add(this.cbToStock);
            this.Controls.Add(this.pnlCategory);
            this.Controls.Add(this.cbContact);
            this.Controls.Add(this.btnSaveOrder);
            this.Controls.Add(this.ugProductOrder);
            this.Controls.Add(this.uctmProducts);
            this.Controls.Add(this.dtOrderDate);
            this.Controls.Add(this.cbFromStock);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "frmOrder";
            this.Text = "Wareneingang";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmOrder_FormClosing);
            this.Load += new System.EventHandler(this.frmOrder_Load);
            this.Shown += new System.EventHandler(this.frmOrder_Shown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmOrder_KeyPress);
            ((System.ComponentModel.ISupportInitialize)(this.ugProductOrder)).EndInit();
            this.pnlCategory.ResumeLayout(false);
            this.pnlCategory.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        #region Events

        /// <summary>
        /// Load order matters here. Layout comes first, then the combo lists, because LoadProducts
        /// reads their values in Transfer mode. The contact handler is attached only after binding.
        /// ucStockPlace must exist before the grid gets its DataSource, because binding raises
        /// InitializeLayout, which assigns that editor.
        /// </summary>
        private void frmOrder_Load(object sender, EventArgs e)
        {
            SetupLayout();

            // The date starts at the current time. SaveOrder rejects any later value as long as
            // the order has lines.
            dtOrderDate.Value = DateTime.Now; // Aktuelles Datum/Zeit für Umlagerung
            dtOrderDate.Format = DateTimePickerFormat.Custom;
            dtOrderDate.CustomFormat = "dd.MM.yyyy HH:mm";
            CreateStockPlaceList();
            CreateContactList();

            // Attached after CreateContactList so the binding of cbContact does not trigger
            // LoadProducts before the stock places and categories are ready.
            cbContact.SelectedIndexChanged += new EventHandler(cbContact_SelectedIndexChanged);

            // Category 0 loads the top-level buttons. LoadProducts(0) also fills the tProducts
            // cache that AddProduct needs.
            LoadCategory(0);
            if (m_ordercategory == GlobalVars.OrderCategory.Transfer)
            {
                LoadProducts(0);
            }
            else
            {
                LoadProducts(0);
            }

            // The editor shares m_stockplace with cbFromStock. Its InitializeLayout hides the
            // first column.
            ucStockPlace = new UltraCombo();
            ucStockPlace.InitializeLayout += ucStockPlace_InitializeLayout;
            ucStockPlace.BindingContext = this.BindingContext;
            ucStockPlace.DataSource = m_stockplace;

            // Binding the shared order table raises ugProductOrder_InitializeLayout, which needs
            // the tmpProductOrder columns such as amount and OrderDetailNumber.
            ugProductOrder.DataSource = classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"];
            pcsFocus();
        }

        private void ucStockPlace_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            // Hides the first column of the stock place editor's drop-down.
            e.Layout.Bands[0].Columns[0].Hidden = true;
        }

        /// <summary>
        /// Reloads the category panel with the clicked ID, so its button is highlighted and the
        /// hierarchy query for it is shown, then loads that category's products.
        /// </summary>
        private void uctmProductCategory_Clicked(object sender, touchme.ClickedEventArgs e)
        {
            iCategory = e.IDClicked;
            LoadCategory(e.IDClicked);
            if (m_ordercategory == GlobalVars.OrderCategory.Transfer)
            {
                LoadProducts(e.IDClicked);
            }
            else
            {
                LoadProducts(e.IDClicked);
            }
            pcsFocus();
        }

        private void uctmProducts_Clicked(object sender, touchme.ClickedEventArgs e)
        {
            try
            {
                // Convert.ToInt32 turns a null selection into 0, so two empty combos also count as
                // the same place and block the click.
                if (m_ordercategory == GlobalVars.OrderCategory.Transfer && Convert.ToInt32(cbFromStock.SelectedValue) == Convert.ToInt32(cbToStock.SelectedValue))
                {
                    MessageBox.Show("Produkt kann nicht auf den gleichen Lagerplatz umgelagert werden!", null, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                else
                {
                    // Errors thrown by AddProduct, such as non-numeric text in txtPcs, are caught
                    // and logged below.
                    AddProduct(e.IDClicked);
                }
            }
            catch (Exception ex)
            {

                classes.Log.LogError(ex, "frmOrder uctmProducts_Clicked", true);
            }

        }

        /// <summary>
        /// Calling Focus before the form is visible has no effect, so frmOrder_Shown calls this
        /// again.
        /// </summary>
        private void pcsFocus()
        {
            /// <summary>Setzt den Focus auf die Mengenangabe und deren Inhalt komplett markieren.</summary>
            try
            {
                // Exceptions from focusing are swallowed.
                txtPcs.Focus();
                txtPcs.SelectAll();
            }
            catch
            { }
        }

        /// <summary>
        /// Restyles the order grid from the settings whenever it is bound. It adds the delete
        /// button column, hides ID columns, sets column widths and groups the lines by stock place.
        /// </summary>
        private void ugProductOrder_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {


            // New Appearance objects are created on each call, replacing those set in
            // InitializeComponent.
            var BackApp = new Infragistics.Win.Appearance();
            var RowApp = new Infragistics.Win.Appearance();
            var RowAlternateApp = new Infragistics.Win.Appearance();
            var delBtn = new Infragistics.Win.Appearance();

            BackApp.BackColor = GlobalVars.Setting.BackColor;

            RowApp.BackColorDisabled = GlobalVars.Setting.GridRowColor;
            RowApp.ForeColorDisabled = GlobalVars.Setting.GridForeColor;
            RowApp.BackColor = GlobalVars.Setting.GridRowColor;
            RowApp.ForeColor = GlobalVars.Setting.GridForeColor;
            RowApp.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
            RowApp.FontData.Name = GlobalVars.DefaultFontFamily;
            RowApp.FontData.SizeInPoints = GlobalVars.DefaultFontSize;
            RowApp.TextHAlign = Infragistics.Win.HAlign.Center;
            RowApp.TextVAlign = Infragistics.Win.VAlign.Middle;

            RowAlternateApp.BackColorDisabled = GlobalVars.Setting.GridAlternateRowColor;
            RowAlternateApp.ForeColorDisabled = GlobalVars.Setting.GridForeColor;
            RowAlternateApp.BackColor = GlobalVars.Setting.GridAlternateRowColor;
            RowAlternateApp.ForeColor = GlobalVars.Setting.GridForeColor;
            RowAlternateApp.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
            RowAlternateApp.FontData.Name = GlobalVars.DefaultFontFamily;
            RowAlternateApp.FontData.SizeInPoints = GlobalVars.DefaultFontSize;
            RowAlternateApp.TextHAlign = Infragistics.Win.HAlign.Center;
            RowAlternateApp.TextVAlign = Infragistics.Win.VAlign.Middle;

            ugProductOrder.DisplayLayout.Appearance = BackApp;
            ugProductOrder.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            ugProductOrder.DisplayLayout.Override.RowAppearance = RowApp;
            ugProductOrder.DisplayLayout.Override.RowAlternateAppearance = RowAlternateApp;
            ugProductOrder.DisplayLayout.Override.DefaultRowHeight = classes.GlobalVars.Setting.GridRowHeight;


            // Adds an unbound column whose cells are always-visible buttons.
            // ugProductOrder_ClickCellButton recognises them by BTN_DEL_KEY.
            ugProductOrder.DisplayLayout.Bands[0].Columns.Add(BTN_DEL_KEY, "x");
            ugProductOrder.DisplayLayout.Bands[0].Columns[BTN_DEL_KEY].Style = ColumnStyle.Button;
            ugProductOrder.DisplayLayout.Bands[0].Columns[BTN_DEL_KEY].ButtonDisplayStyle = ButtonDisplayStyle.Always;

            delBtn.Image = Resources.imgDelete;
            delBtn.ImageHAlign = Infragistics.Win.HAlign.Center;
            delBtn.ImageVAlign = Infragistics.Win.VAlign.Middle;
            delBtn.ForeColor = classes.GlobalVars.Setting.GridForeColor;
            ugProductOrder.DisplayLayout.Bands[0].Columns[BTN_DEL_KEY].CellButtonAppearance = delBtn;

            e.Layout.Bands[0].HeaderVisible = false;

            // Columns that must stay in the table, such as OrderDetailNumber for deleting, are
            // hidden rather than removed.
            e.Layout.Bands[0].Columns["price"].Hidden = true;
            e.Layout.Bands[0].Columns["ID_Product"].Hidden = true;
            e.Layout.Bands[0].Columns["ID_StockPlace"].Hidden = true;
            e.Layout.Bands[0].Columns["ID_FromStockPlace"].Hidden = true;
            e.Layout.Bands[0].Columns["OrderDetailNumber"].Hidden = true;
            e.Layout.Bands[0].Columns["FromStockPlaceDesc"].Hidden = true;

            // Visible columns take fractions of the grid width: amount, unit and place 1/10 each
            // and the product 5/10. For example, a 400-pixel grid gives 40, 40, 40 and 200.
            e.Layout.Bands[0].Columns["amount"].Width = ugProductOrder.Width / 10;
            e.Layout.Bands[0].Columns["amount"].Header.Caption = "Menge";
            e.Layout.Bands[0].Columns["ProductDesc"].Width = (ugProductOrder.Width * 5) / 10;
            e.Layout.Bands[0].Columns["ProductDesc"].Header.Caption = "Artikel";
            e.Layout.Bands[0].Columns["ID_Unit"].Width = ugProductOrder.Width / 10;
            e.Layout.Bands[0].Columns["ID_Unit"].Header.Caption = "Einheit";
            e.Layout.Bands[0].Columns["StockPlaceDesc"].Width = ugProductOrder.Width / 10;
            e.Layout.Bands[0].Columns["StockPlaceDesc"].Header.Caption = "Lager";
            e.Layout.Bands[0].Columns["ID_StockPlace"].EditorComponent = ucStockPlace;

            // The third argument groups by StockPlaceDesc. With the OutlookGroupBy style, lines
            // appear under one heading per place, which is why AddProduct expands all rows.
            ugProductOrder.DisplayLayout.Bands[0].SortedColumns.Add("StockPlaceDesc", false, true);


        }

        /// <summary>
        /// SaveOrder handles validation, sending, printing and closing.
        /// </summary>
        private void btnSaveOrder_Click(object sender, EventArgs e)
        {
            SaveOrder();

        }


        /// <summary>
        /// Runs on every close, whether after a save, a cancel or an error, and hands pending
        /// orders to the web transfer.
        /// </summary>
        private void frmOrder_FormClosing(object sender, FormClosingEventArgs e)
        {
            classes.GlobalVars.WebTransfer.SendOrders();
        }

        /// <summary>Bei Umlagerungen: Verhindert, dass Ausgangslager- und Zielager gleich sind.</summary>
        private void cbToStock_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Checks the new target against the source, or reloads the product buttons in Transfer
            // mode because they show stock for the chosen places. Focus returns to the piece count
            // afterwards.
            try
            {
                // The two SelectedValue objects are compared with ==, and a match shows a warning
                // without reloading.
                if (cbToStock.SelectedValue == cbFromStock.SelectedValue)
                {
                    MessageBox.Show("Transferplatz darf nicht gleich des Lagerplatzes sein");

                }
                else if (m_ordercategory == GlobalVars.OrderCategory.Transfer)
                {
                    // With no arguments the reload uses category 0 and no search text.
                    LoadProducts(); // Laden der Produkte in den Artikelbereich

                }
            }
            catch (Exception ex)
            {

                classes.Log.LogError(ex, "frmOrder.cbToStock_SelectionChangeCommitted", true);
            }
            pcsFocus();
        }

        private void txtPcs_Click(object sender, EventArgs e)
        {
            try
            {
                // The name is stored before the pad opens so the pad knows to write into txtPcs.
                this.sLastFocusedControl = "txtPcs";
                DisplayNumberControl(this.sLastFocusedControl);



            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.Error_Message + "frmOrder txtPcs_Click");
            }
        }

        /// <summary>
        /// Applies a pad key to the control named in sLastFocusedControl. A TextBox gets its text
        /// edited; the grid gets the amount of its active row edited in tmpProductOrder. Key IDs of
        /// 0 or higher are digits, and negative IDs are actions. Errors, such as no control with
        /// that name, are logged.
        /// </summary>
        private void ucNumbers_Clicked(object sender, touchme.ClickedEventArgs e)
        {
            try
            {

                // The Enter key closes the pad before any target is looked up, so it works even
                // when no control was recorded.
                if (e.IDClicked == -4)
                {
                    ucNumbers.Visible = false;
                    return;
                }
                Control ctrl = this.Controls.Find(sLastFocusedControl, true)[0];
                // The text box branch handles digits, ←, comma, C and ±.
                if (ctrl is TextBox)
                {
                    if (e.IDClicked >= 0) // Ziffern/Zahlen
                    {
                        // The first digit replaces the content but keeps a leading minus. For
                        // example, "-1" followed by 5 gives "-5", and further digits append, such
                        // as "-57".
                        if (bFirstNumberClick) // erster Click -> vorhendenen Text löschen
                        {
                            if (ctrl.Text.StartsWith("-"))
                            {
                                ctrl.Text = "-" + e.IDClicked.ToString();
                            }
                            else
                            {
                                ctrl.Text = e.IDClicked.ToString();
                            }

                            bFirstNumberClick = false; // first click soll ab jetzt keine Bedeutung haben
                        }
                        else
                        {
                            ctrl.Text = ctrl.Text + e.IDClicked.ToString();
                        }
                    }
                    else if (e.IDClicked == -1 && ctrl.Text.Length > 0) // ←
                    {
                        // ← drops the last character, for example "125" becomes "12". Nothing
                        // happens on empty text.
                        ctrl.Text = ctrl.Text.Substring(0, ctrl.Text.Length - 1);
                    }
                    else if (e.IDClicked == -2 && ctrl.Text.Length > 0) // <,>
                    {
                        // Appends a comma. A later AddProduct call parses txtPcs as an integer and
                        // fails on such text.
                        ctrl.Text = ctrl.Text + ",";
                    }
                    else if (e.IDClicked == -3 && ctrl.Text.Length > 0) // C
                    {
                        // C resets to "1" and re-arms the first-click rule, matching the state
                        // after a line is added.
                        ctrl.Text = "1"; // aktuellen Inhalt löschen
                        bFirstNumberClick = true;
                    }
                    else if (e.IDClicked == -4) // Enter
                    {
                        ucNumbers.Visible = false;
                    }
                    else if (e.IDClicked == -5) // +- 
                    {
                        try
                        {
                            int iMinus = 0;
                            // int.TryParse leaves 0 on failure, so non-integer text such as "1,5"
                            // becomes "0". "12" becomes "-12".
                            int.TryParse(ctrl.Text, out iMinus);
                            iMinus *= -1;
                            ctrl.Text = iMinus.ToString();
                        }
                        catch
                        {
                            ctrl.Text = "1";
                        }
                    }
                }
                else if (this.sLastFocusedControl == "ugProductOrder")
                {
                    // The grid branch only edits when a row is active, and handles digits, ←, C
                    // and ±.
                    if (ugProductOrder.DisplayLayout.ActiveRow != null)
                    {
                        // ListIndex is the row's position in the bound list, so it indexes
                        // tmpProductOrder directly even when the grid groups or sorts rows.
                        int iRowIndex = ugProductOrder.DisplayLayout.ActiveRow.ListIndex; // Zeilenindex 
                        // The current amount is edited as text, with the same rules as the text
                        // box branch.
                        string sValue = classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Rows[iRowIndex]["amount"].ToString();
                        if (e.IDClicked >= 0) // Ziffern/Zahlen
                        {
                            if (bFirstNumberClick) // erster Click -> vorhendenen Text löschen
                            {
                                if (sValue.StartsWith("-"))
                                {
                                    sValue = "-" + e.IDClicked.ToString();
                                }
                                else
                                {
                                    sValue = e.IDClicked.ToString();
                                }
                                bFirstNumberClick = false; // first click soll ab jetzt keine Bedeutung haben
                            }
                            else
                            {
                                sValue = sValue + e.IDClicked.ToString();
                            }
                        }
                        else if (e.IDClicked == -1 && sValue.Length > 0) // ←
                        {
                            sValue = sValue.Substring(0, sValue.Length - 1);
                        }
                        else if (e.IDClicked == -3 && sValue.Length > 0) // C
                        {
                            sValue = "1"; // aktuellen Inhalt löschen
                            bFirstNumberClick = true;

                        }
                        else if (e.IDClicked == -4) // Enter
                        {
                            ucNumbers.Visible = false;
                        }
                        else if (e.IDClicked == -5) // +- 
                        {
                            try
                            {
                                int iMinus = 0;
                                int.TryParse(sValue, out iMinus);
                                iMinus *= -1;
                                sValue = iMinus.ToString();
                            }
                            catch
                            {
                                sValue = "1";
                            }
                        }
                        // The edited text is written back on every key, and AcceptChanges commits
                        // it at once.
                        classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Rows[iRowIndex]["amount"] = sValue;
                        classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].AcceptChanges();
                        classes.GlobalVars.DataBase.OrderData.AcceptChanges();
                        // Leaving edit mode makes the grid show the committed value instead of the
                        // cell editor's text.
                        ugProductOrder.PerformAction(UltraGridAction.ExitEditMode);
                    }
                }
            }
            catch (Exception ex)
            {

                classes.Log.LogError(ex, "ucNumbers_Clicked", true);
            }
        }

        /// <summary>
        /// Cancels without a question when there are no lines; otherwise it asks, naming an order
        /// for goods in and a goods transfer for other categories. On yes, the lines are cleared
        /// and the form closes, and FormClosing still calls SendOrders.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"] == null || classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Rows.Count == 0 || MessageBox.Show((this.m_ordercategory == GlobalVars.OrderCategory.GoodsIn ? "Bestellung" : "Warentransfer") + " abbrechen?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Clear();
                this.Close();
            }
        }

        private void txtSFilter_Click(object sender, EventArgs e)
        {
            // The default text is cleared only on the first click. Afterwards sLastFocusedControl
            // keeps whatever was recorded last, so the pad is placed for and types into that
            // control.
            if (this.txtSFilter.Text == GlobalVars.DEFAULT_SEARCH_TEXT)
            {
                txtSFilter.Text = "";
                sLastFocusedControl = "txtSFilter";
            }

            DisplayNumberControl(this.sLastFocusedControl);
        }

        /// <summary>
        /// Filters the current product buttons by the search text. It ignores empty text and the
        /// default placeholder, which txtSFilter_Click and txtSFilter_Leave set.
        /// </summary>
        private void txtSFilter_TextChanged(object sender, EventArgs e)
        {
            if (txtSFilter.Text.Length > 0 && txtSFilter.Text != GlobalVars.DEFAULT_SEARCH_TEXT)
            {
                try
                {
                    int i = 0;
                    // A fresh button table is built for each change, so the m_products rows stay
                    // untouched apart from the added SMSShort column.
                    DataTable table = classes.GlobalVars.DataBase.EmptyButtons();
                    // SMSShort is computed once per m_products table. LoadProducts creates a new
                    // table, so the column is rebuilt after each reload.
                    if (!m_products.Columns.Contains("SMSShort"))
                    {
                        System.Data.DataColumn column = new System.Data.DataColumn("SMSShort");
                        column.DataType = System.Type.GetType("System.String");
                        m_products.Columns.Add(column);
                        string sShortCus = "";


                        foreach (System.Data.DataRow dr in m_products.Rows)
                        {
                            // Makes each description searchable with pad digits by the phone
                            // keypad mapping.
                            sShortCus = dr["description"].ToString().ToLower();
                            // Umlauts and ß become plain letters so they map to keys. For example,
                            // "Äpfel" becomes "apfel".
                            sShortCus = sShortCus.Replace("ß", "s").Replace("ä", "a").Replace("ö", "o").Replace("ü", "u");
                            // Each run of characters other than a–z and 0–9, such as spaces or
                            // commas, becomes a single "1". Existing digits stay as they are.
                            sShortCus = System.Text.RegularExpressions.Regex.Replace(sShortCus, "[^0-9a-z]+", "1");
                            // Letters map in keypad groups: a–c 2, d–f 3, g–i 4, j–l 5, m–o 6, p–s
                            // 7, t–v 8, w–z 9. For example, "apfel" becomes "27335".
                            sShortCus = System.Text.RegularExpressions.Regex.Replace(sShortCus, "[a-c]", "2");
                            sShortCus = System.Text.RegularExpressions.Regex.Replace(sShortCus, "[d-f]", "3");
                            sShortCus = System.Text.RegularExpressions.Regex.Replace(sShortCus, "[g-i]", "4");
                            sShortCus = System.Text.RegularExpressions.Regex.Replace(sShortCus, "[j-l]", "5");
                            sShortCus = System.Text.RegularExpressions.Regex.Replace(sShortCus, "[m-o]", "6");
                            sShortCus = System.Text.RegularExpressions.Regex.Replace(sShortCus, "[p-s]", "7");
                            sShortCus = System.Text.RegularExpressions.Regex.Replace(sShortCus, "[t-v]", "8");
                            sShortCus = System.Text.RegularExpressions.Regex.Replace(sShortCus, "[w-z]", "9");
                            dr["SMSShort"] = sShortCus;
                        }
                    }

                    // Escapes the LIKE wildcards and brackets by wrapping them in brackets, and
                    // doubles quotes for the filter expression. For example, "5*" becomes "5[*]".
                    string sSearch = System.Text.RegularExpressions.Regex.Replace(txtSFilter.Text, @"[\[\]\*%]", "[$0]").Replace("'", "''");
                    // Matches the text anywhere in either the description or its digit code, so
                    // typing 2733 finds "Äpfel".
                    foreach (DataRow dr in m_products.Select("Description LIKE '*" + sSearch + "*' OR SMSShort LIKE '*" + sSearch + "*'"))
                    {
                        table.ImportRow(dr);
                    }

                    // Renumbers the matches from 0 so the buttons fill the panel from its first
                    // position.
                    foreach (DataRow dr in table.Rows)
                    {
                        dr["Position"] = i;
                        i++;
                    }

                    table.AcceptChanges();

                    // Only the displayed buttons change. Clearing the search does not restore the
                    // full list; it returns after the next LoadProducts.
                    uctmProducts.CreateButtons(table);
                }
                catch (Exception ex)
                {
                    classes.Log.LogError(ex, "frmOrder uctmCategories_Clicked", true);
                }
            }
        }

        private void txtSFilter_Leave(object sender, EventArgs e)
        {
            // Setting the placeholder text raises TextChanged, which ignores this value, so the
            // current buttons stay as filtered.
            txtSFilter.Text = GlobalVars.DEFAULT_SEARCH_TEXT;
            ucNumbers.Visible = false;
        }

        /// <summary>
        /// Only the delete column reacts. It deletes by the hidden OrderDetailNumber of the clicked
        /// row.
        /// </summary>
        private void ugProductOrder_ClickCellButton(object sender, CellEventArgs e)
        {
            if (e.Cell.Column.Key == BTN_DEL_KEY)
            {

                // All rows sharing this number are deleted. AddProduct gives each line its own
                // number.
                int iOrderCounter = Convert.ToInt32(e.Cell.Row.Cells["OrderDetailNumber"].Value);

                DeleteOrder(iOrderCounter);
            }
        }


        /// <summary>
        /// In Transfer mode a new source place changes the stock shown on the product buttons, so
        /// they are reloaded. Focus then returns to the piece count.
        /// </summary>
        private void cbFromStock_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                if (m_ordercategory == GlobalVars.OrderCategory.Transfer)
                {
                    LoadProducts();// Laden der Produkte in den Artikelbereich
                }
            }
            catch (Exception ex)
            {

                classes.Log.LogError(ex, "frmOrder.cbFromStock_SelectionChangeCommitted", true);
            }
            pcsFocus();

        }

        /// <summary>
        /// For goods in, the supplier filters the product query, so a change reloads the buttons.
        /// This handler is attached in frmOrder_Load.
        /// </summary>
        private void cbContact_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_ordercategory != GlobalVars.OrderCategory.Transfer)
            {
                LoadProducts();
            }
            pcsFocus();
        }

        /// <summary>
        /// KeyPreview lets the form see keys before the focused control. A scanner's prefix
        /// character starts a scan, the following characters are collected and kept from the
        /// focused control, and a complete code adds the product.
        /// </summary>
        private void frmOrder_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The prefix character itself also passes the IsBarCodeEntry check below and is handed
            // to AddCharToBarCode.
            if (e.KeyChar == GlobalVars.Setting.EANPrefix)
            {
                barCodeScan.SetScanStarted();
            }
            if (barCodeScan.IsBarCodeEntry)
            {
                // Marking the key handled keeps scanner characters out of txtPcs or the search
                // box.
                e.Handled = true;
                barCodeScan.AddCharToBarCode(e.KeyChar);
            }
            if (barCodeScan.BarCodeIsValid)
            {
                try
                {
                    // AddProduct(string) catches its own errors, and the scan is reset afterwards
                    // for the next code.
                    AddProduct(barCodeScan.BarCode);
                    barCodeScan.SetScanFinished();
                    return;
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "frmTouchMe.frmTouchMe_KeyPress.BarCodeScan", true);
                    return;
                }
            }
        }

        /// <summary>
        /// After a confirmed fill, or also after a no, it shows a hint whenever the order list is
        /// still empty.
        /// </summary>
        private void btnFill_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Wollen Sie das Lager auffüllen?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                FillStockToMinAmount();

            }
            if (classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Rows.Count == 0)
            {
                MessageBox.Show("Für diese Lager\ngibt es aktuell keinen Füllvorschlag");
            }
        }

        /// <summary>
        /// Only the amount column opens the pad, placed near the click. The sCell argument selects
        /// the grid branch of DisplayNumberControl.
        /// </summary>
        private void ugProductOrder_ClickCell(object sender, ClickCellEventArgs e)
        {
            if (e.Cell.Column.Key == "amount")
            {
                DisplayNumberControl("ugProductOrder", "amount");
            }
        }

        /// <summary>
        /// The form is visible at this point, so focusing the piece count takes effect.
        /// </summary>
        private void frmOrder_Shown(object sender, EventArgs e)
        {
            pcsFocus();
        }

        /// <summary>
        /// Prints a fill tip without keeping it. It works only on an empty list, so the tip holds
        /// only the computed lines. It prints them as a suggestion and clears them again, so
        /// nothing is left to save.
        /// </summary>
        private void btnFillSuggestion_Click(object sender, EventArgs e)
        {
            try
            {
                if (classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Rows.Count == 0)
                {

                    // Lines are added for the place shown in cbToStock, and the combo may end on a
                    // different place afterwards.
                    FillStockToMinAmount();

                    if (classes.GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Rows.Count > 0)
                    {
                        PrintOrder(true);
                        // Clearing after printing keeps the suggested lines out of the order that
                        // SaveOrder would send.
                        ClearOrder();
                    }
                    else
                    {
                        MessageBox.Show($"Für das Lager {cbToStock.Text}\ngibt es aktuell keinen Füllvorschlag");
                    }
                }
                else
                {
                    // Refuses a tip while lines exist, because the fill would mix with them and
                    // ClearOrder would discard the user's lines.
                    MessageBox.Show($"Tipp kann nur erstellt werden,\nwenn die Bestellliste leer ist.");
                }


            }
            catch (Exception ex)
            {

                Log.LogError(ex, "frmOrder.btnFillSuggestion_Click", true);
            }
        }
        #endregion

        #region Nicht mehr benutzt
        private void cbFromStock_SelectedValueChanged(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
