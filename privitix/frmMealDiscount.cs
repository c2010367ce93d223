/*
 * Loads the meals for one date into a grid, lets the user enter counts in the MA_Essen and Abfall
 * columns, and writes those counts to the database under a single invoice number. The grid is
 * filled from the form's Load handler, and its InitializeLayout handler expects the columns
 * ID_Meal, MealDesc, MA_Essen and Abfall. Set the Date property before the form loads, because
 * Load reads m_date; if it is not set, today's date is used. Saving inserts one contact row, then
 * one tBuffetMenueSold row for each nonzero count.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace privitix
{
	public class frmMealDiscount : System.Windows.Forms.Form
	{
		private Infragistics.Win.UltraWinGrid.UltraGrid ugMealDiscount;
		/// <summary>
		/// Caption prefix for the message box shown when the grid layout fails.
		/// </summary>
		private const string cstrErrMsg = "Fehler in Anwendung Proc: ";
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button cmdMenueStat;
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Holds the "MealDiscount" table that the grid binds to, and the save loop reads the grid
		/// rows built from it.
		/// </summary>
		private DataSet dsOffline = new DataSet();
		/// <summary>
		/// Used both to select the meals and as the order and sold date of every saved row.
		/// </summary>
		private DateTime m_date = DateTime.Today;
		
		private SQLCommands s = new SQLCommands();

		public frmMealDiscount()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ugMealDiscount = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.cmdMenueStat = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.ugMealDiscount)).BeginInit();
			this.SuspendLayout();
			// 
			// ugMealDiscount
			// 
			this.ugMealDiscount.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.ugMealDiscount.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ugMealDiscount.Location = new System.Drawing.Point(8, 8);
			this.ugMealDiscount.Name = "ugMealDiscount";
			this.ugMealDiscount.Size = new System.Drawing.Size(328, 400);
			this.ugMealDiscount.TabIndex = 0;
			this.ugMealDiscount.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugMealDiscount_InitializeLayout);
			// 
			// btnSave
			// 
			this.btnSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnSave.Location = new System.Drawing.Point(216, 424);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(120, 32);
			this.btnSave.TabIndex = 1;
			this.btnSave.Text = "speichern und abschließen";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.btnCancel.Location = new System.Drawing.Point(8, 424);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 32);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "abbrechen";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// cmdMenueStat
			// 
			this.cmdMenueStat.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.cmdMenueStat.Location = new System.Drawing.Point(88, 424);
			this.cmdMenueStat.Name = "cmdMenueStat";
			this.cmdMenueStat.Size = new System.Drawing.Size(112, 32);
			this.cmdMenueStat.TabIndex = 3;
			this.cmdMenueStat.Text = "Artikelstatistik";
			this.cmdMenueStat.Click += new System.EventHandler(this.cmdMenueStat_Click);
			// 
			// frmMealDiscount
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(342, 466);
			this.Controls.Add(this.cmdMenueStat);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.ugMealDiscount);
			this.Name = "frmMealDiscount";
			this.Text = "Menüschwund";
			this.Load += new System.EventHandler(this.frmMealDiscount_Load);
			((System.ComponentModel.ISupportInitialize)(this.ugMealDiscount)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void frmMealDiscount_Load(object sender, System.EventArgs e)
		{
			// The adapter uses the shared global connection, and Fill opens and closes it when it
			// is closed.
			OleDbDataAdapter da = new OleDbDataAdapter(s.MealsByDate(m_date),privitix.classes.GlobalVars.DataBase.Connection);
			da.Fill(dsOffline,"MealDiscount");

			this.ugMealDiscount.DataSource = dsOffline.Tables["MealDiscount"];
		}

		private void ugMealDiscount_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			try
			{
				Infragistics.Win.Appearance AppearanceLayout = new Infragistics.Win.Appearance();
				Infragistics.Win.Appearance AppearanceRow = new Infragistics.Win.Appearance();
				Infragistics.Win.Appearance Appearance = new Infragistics.Win.Appearance();
						
				AppearanceLayout.BackColor = Color.Snow;

				AppearanceRow.BackColor = Color.FromArgb(255, 128, 0);
				AppearanceRow.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
				AppearanceRow.FontData.Name = "Verdana";
				AppearanceRow.ForeColor = Color.Black;
				AppearanceRow.TextHAlign = Infragistics.Win.HAlign.Center;
				AppearanceRow.TextVAlign = Infragistics.Win.VAlign.Middle;
				
				ugMealDiscount.DisplayLayout.Appearance = AppearanceLayout;
				ugMealDiscount.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;

				ugMealDiscount.DisplayLayout.Override.RowAppearance = AppearanceRow;
				ugMealDiscount.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
				ugMealDiscount.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;

				// ID_Meal is hidden from the user, but the save loop still reads it as the menu id
				// for each insert.
				e.Layout.Bands[0].Columns["ID_Meal"].Hidden = true;

				e.Layout.Bands[0].Columns["MealDesc"].Header.Caption = "Menü";
				e.Layout.Bands[0].Columns["MA_Essen"].Header.Caption = "MA Essen";
				
				// Integer arithmetic: at the designer width of 328, MealDesc gets 8*328/20 = 131
				// and each count column gets 328/4 = 82, for a total of 295.
				e.Layout.Bands[0].Columns["MealDesc"].Width = 8 * ugMealDiscount.Width/20;
				e.Layout.Bands[0].Columns["MA_Essen"].Width = ugMealDiscount.Width/4;
				e.Layout.Bands[0].Columns["Abfall"].Width = ugMealDiscount.Width/4;

				// Both count columns share the Snow layout appearance object, so the alignment set
				// below for each lands on that one object.
				e.Layout.Bands[0].Columns["MA_Essen"].CellAppearance = AppearanceLayout;
				e.Layout.Bands[0].Columns["Abfall"].CellAppearance = AppearanceLayout;

				e.Layout.Bands[0].Columns["MealDesc"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
				e.Layout.Bands[0].Columns["MA_Essen"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
				e.Layout.Bands[0].Columns["Abfall"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

				this.ugMealDiscount.DisplayLayout.Override.CellPadding = 6;
				this.ugMealDiscount.DisplayLayout.Override.CellSpacing = 0;
				ugMealDiscount.DisplayLayout.Override.RowSpacingAfter  = 1;
			}
			catch (System.Exception excep)
			{
				// A missing column name throws inside this block and is reported here instead of
				// ending the form.
				System.Windows.Forms.MessageBox.Show(excep.Message,cstrErrMsg + " " + "ugMealDiscount_InitializeLayout");
			}		
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			// The number is read once, so the contact row and every sold row share the same
			// invoice.
			long intInvoiceOrderNr = privitix.classes.GlobalVars.Billing.NextInvoiceNumber;
			OleDbCommand sqlOffline = new OleDbCommand();
			sqlOffline.Connection = privitix.classes.GlobalVars.DataBase.Connection;
			bool KontaktErledigt = false;
			string strSQL = "";
			
			//alle Zeilen im Grid durchlaufen
			for (int i=0; i<ugMealDiscount.Rows.Count ; i++)
			{
				//Kontakt eintragen
				if (!KontaktErledigt)
				{
					// Only the first row with a nonzero count adds the contact, and the flag keeps
					// it to one. If every count is zero, nothing is inserted.
					if (Convert.ToInt32(ugMealDiscount.Rows[i].Cells["MA_Essen"].Value)!=0 ||
						Convert.ToInt32(ugMealDiscount.Rows[i].Cells["Abfall"].Value)!=0)
					{
						strSQL = "INSERT INTO tInvoiceContact (ID_Invoice,ID_Contact,cUser) ";
						strSQL += "SELECT "+intInvoiceOrderNr.ToString()+","+privitix.classes.GlobalVars.Setting.RestaurantId.ToString()+",?";

						sqlOffline.CommandText = strSQL;
						sqlOffline.Parameters.Clear();
						// AddWithValue cannot take null, so a missing user is sent as DBNull.
						// OleDb binds ? markers by position, not by name.
						sqlOffline.Parameters.AddWithValue("@cUser", (object)privitix.classes.GlobalVars.Setting.DatabaseUser ?? DBNull.Value);
						sqlOffline.ExecuteNonQuery();
						sqlOffline.Parameters.Clear();
						KontaktErledigt = true;
					}
				}

				if (Convert.ToInt32(ugMealDiscount.Rows[i].Cells["MA_Essen"].Value)!=0)
				{
					// MA_Essen counts are stored with price 0, category 20 and type 'M'.
					// Parameters must be added as ID_BuffetMenue, then pieces, to match the ?
					// order.
					strSQL = "INSERT INTO tBuffetMenueSold (ID_BuffetMenue,pieces,spprice,ID_SoldCategory,SoldType,ID_Invoice,orderdate,solddate) SELECT ";
					strSQL += "?,";
					strSQL += "?,0,20,'M',";
					strSQL += intInvoiceOrderNr.ToString() + ",";
					// Utils.SQLDate embeds the dates as literals. The same date is used for both
					// order and sold date.
					strSQL += privitix.classes.Utils.SQLDate(m_date) + "," + privitix.classes.Utils.SQLDate(m_date);
					
					sqlOffline.CommandText = strSQL;
					sqlOffline.Parameters.Clear();
					sqlOffline.Parameters.AddWithValue("@ID_BuffetMenue", ugMealDiscount.Rows[i].Cells["ID_Meal"].Value);
					sqlOffline.Parameters.AddWithValue("@pieces", ugMealDiscount.Rows[i].Cells["MA_Essen"].Value);
					sqlOffline.ExecuteNonQuery();
					sqlOffline.Parameters.Clear();
				}

				if (Convert.ToInt32(ugMealDiscount.Rows[i].Cells["Abfall"].Value)!=0)
				{
					// Same insert as above, but Abfall counts use category 10.
					strSQL = "INSERT INTO tBuffetMenueSold (ID_BuffetMenue,pieces,spprice,ID_SoldCategory,SoldType,ID_Invoice,orderdate,solddate) SELECT ";
					strSQL += "?,";
					strSQL += "?,0,10,'M',";
					strSQL += intInvoiceOrderNr.ToString() + ",";
					strSQL += privitix.classes.Utils.SQLDate(m_date) + "," + privitix.classes.Utils.SQLDate(m_date);
					
					sqlOffline.CommandText = strSQL;
					sqlOffline.Parameters.Clear();
					sqlOffline.Parameters.AddWithValue("@ID_BuffetMenue", ugMealDiscount.Rows[i].Cells["ID_Meal"].Value);
					sqlOffline.Parameters.AddWithValue("@pieces", ugMealDiscount.Rows[i].Cells["Abfall"].Value);
					sqlOffline.ExecuteNonQuery();
					sqlOffline.Parameters.Clear();
				}

				// This is set on every pass, even for rows that insert nothing, so it is updated
				// whenever the grid has any row.
				privitix.classes.GlobalVars.Billing.LastSavedInvoiceNr = intInvoiceOrderNr;
			}

			Close();
		}
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Dispose();
		}

		private void cmdMenueStat_Click(object sender, System.EventArgs e)
		{
			// Opens the statistics form without blocking, and this form stays open.
			frmMenueStat f = new frmMenueStat();
			f.Show();
		}

		#region properties

		public DateTime Date
		{
			set 
			{
				m_date = value;
				// The setter has no getter, so callers can only write the date. The title then
				// shows it as dd.MM.yyyy.
				this.Text = "Menüschwund " + m_date.ToString("dd.MM.yyyy");
			}
		}
		#endregion
	
	}
}
