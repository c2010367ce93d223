/*
 * Shows a copy of the preorder table in one hierarchical grid, grouped three ways: by person, by
 * rotation time or by menu item. On load the form applies the global colours and fonts, copies
 * GlobalVars.DataBase.Preorder into the private DataSet and builds three grouped tables from it
 * with DataSetHelper. Each grouped table is related to the copied rows, so the grid shows group
 * rows in band 0 and their preorder rows in band 1. btnShow cycles the grid through the three
 * groupings, and each Show method rebinds the grid to the same DataSet and reapplies captions,
 * hidden columns and widths. Since that DataSet is filled only in the Load handler, none of the
 * Show methods can run before it.
 */
using System;
using System.Drawing;
using System.Data;
using System.Configuration;
using System.Drawing.Printing;
using System.Windows.Forms;

using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.Printing;
using Infragistics.Shared;
using Infragistics.Win;
using DataSetHelper;
using privitix.classes;

namespace privitix
{
	public class frmPreorder : System.Windows.Forms.Form
	{
		private Infragistics.Win.UltraWinGrid.UltraGrid ugpreorder;
		/// <summary>
		/// Built in the Load handler around ds; it creates the grouped tables inside ds.
		/// </summary>
		private DataSetHelper.DataSetHelper dsHelper;
		private System.Windows.Forms.Button btnShow;
		private System.Windows.Forms.Button btnExpand;
		private System.Windows.Forms.Button btnPrint;
		private System.Windows.Forms.Button btnClose;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Holds the copied preorder table at index 0 and the three grouped tables, and is the
		/// grid's DataSource in every view.
		/// </summary>
		System.Data.DataSet ds = new System.Data.DataSet();

		public frmPreorder()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is released here; the DataSet and the helper are left to
			// the base class and the garbage collector.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout: a full-size anchored grid with four buttons along the bottom edge, and
		/// the grid's InitializePrint event wired to SetupPrint.
		/// </summary>
		private void InitializeComponent()
		{
			this.ugpreorder = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.btnShow = new System.Windows.Forms.Button();
            this.btnExpand = new System.Windows.Forms.Button();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.ugpreorder)).BeginInit();
            this.SuspendLayout();
            // 
            // ugpreorder
            // 
            this.ugpreorder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ugpreorder.DisplayLayout.AddNewBox.Prompt = "Add ...";
            this.ugpreorder.DisplayLayout.GroupByBox.Prompt = "Drag a column header here to group by that column.";
            this.ugpreorder.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.Yes;
            this.ugpreorder.DisplayLayout.Override.NullText = "";
            this.ugpreorder.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.ugpreorder.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.ugpreorder.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ugpreorder.Location = new System.Drawing.Point(0, 0);
            this.ugpreorder.Name = "ugpreorder";
            this.ugpreorder.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.ugpreorder.Size = new System.Drawing.Size(752, 560);
            this.ugpreorder.TabIndex = 0;
            this.ugpreorder.Text = "Vorbestellungen";
            this.ugpreorder.InitializePrint += new Infragistics.Win.UltraWinGrid.InitializePrintEventHandler(this.ugpreorder_InitializePrint);
            // 
            // btnShow
            // 
            this.btnShow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnShow.Location = new System.Drawing.Point(8, 576);
            this.btnShow.Name = "btnShow";
            this.btnShow.Size = new System.Drawing.Size(208, 32);
            this.btnShow.TabIndex = 1;
            this.btnShow.Text = "Esser n. Zeit";
            this.btnShow.Click += new System.EventHandler(this.btnShow_Click);
            // 
            // btnExpand
            // 
            this.btnExpand.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnExpand.Location = new System.Drawing.Point(224, 576);
            this.btnExpand.Name = "btnExpand";
            this.btnExpand.Size = new System.Drawing.Size(208, 32);
            this.btnExpand.TabIndex = 2;
            this.btnExpand.Text = "alles anzeigen";
            this.btnExpand.Click += new System.EventHandler(this.btnExpand_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnPrint.Location = new System.Drawing.Point(440, 576);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(165, 32);
            this.btnPrint.TabIndex = 3;
            this.btnPrint.Text = "drucken";
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnClose.Location = new System.Drawing.Point(611, 576);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(141, 32);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "abbrechen";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // frmPreorder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(752, 614);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.btnExpand);
            this.Controls.Add(this.btnShow);
            this.Controls.Add(this.ugpreorder);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "frmPreorder";
            this.Text = "frmPreorder";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmPreorder_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ugpreorder)).EndInit();
            this.ResumeLayout(false);

        }

		private void frmPreorder_Load(object sender, System.EventArgs e)
		{
            BackColor = GlobalVars.Setting.BackColor;
            // Only the form's direct children are styled, and no control here is a Label or
            // TextBox, so the grid falls into the last branch.
            foreach (Control ctrl in Controls)
            {
                if (ctrl is System.Windows.Forms.Button)
                {
                    Button button = (Button)ctrl;

                    button.ForeColor = GlobalVars.Setting.ButtonForeColor;
                    button.BackColor = GlobalVars.Setting.ButtonBackColor;
                    button.Font = GlobalVars.Setting.ButtonFont;
                    button.FlatStyle = FlatStyle.Flat;
                }
                else if ((ctrl is System.Windows.Forms.Label && ctrl.Name != "lblHeader") || ctrl is System.Windows.Forms.TextBox)
                {
                    ctrl.ForeColor = GlobalVars.Setting.DefaultForeColor;
                    // The saved form font is applied only if it is installed, otherwise the
                    // designer font stays.
                    if (Utils.FontExists(GlobalVars.Setting.DefaultFormFont.Name))
                        ctrl.Font = GlobalVars.Setting.DefaultFormFont;
                    ctrl.BackColor = GlobalVars.Setting.BackColor;
                }
                else
                {
                    ctrl.BackColor = GlobalVars.Setting.BackColor;
                    ctrl.ForeColor = GlobalVars.Setting.DefaultForeColor;
                }
            }

			try
			{
				// The timestamp is taken once at load and is not refreshed while the form stays
				// open.
				Text = "Vorbestellungen " + DateTime.Now.ToString("dd.MM.yyyy HH:mm");

                // The copy keeps grouping and relations off the global table; the copy's own name
                // is never used, since it is always read as Tables[0].
                ds.Tables.Add(GlobalVars.DataBase.Preorder.Copy());
				dsHelper = new DataSetHelper.DataSetHelper(ref ds);

                // Each CreateGroupByTable/InsertGroupByInto pair first defines a grouped table and
                // then fills it from Tables[0], with the last argument naming the group key; the
                // count column is called Anzahl in all three, and only the person table adds the
                // Preis sum.
                dsHelper.CreateGroupByTable("PreorderSummary", ds.Tables[0], "MenueDesc,count(MenueDesc) Anzahl");
				dsHelper.InsertGroupByInto(ds.Tables["PreorderSummary"], ds.Tables[0], "MenueDesc,count(MenueDesc) Anzahl", "", "MenueDesc");
                dsHelper.CreateGroupByTable("PreorderRotation", ds.Tables[0], "rotationtime,rotationdesc,count(MenueDesc) Anzahl");
				dsHelper.InsertGroupByInto(ds.Tables["PreorderRotation"], ds.Tables[0], "rotationtime,rotationdesc,count(MenueDesc) Anzahl", "", "rotationtime");
				dsHelper.CreateGroupByTable("PreorderPerson", ds.Tables[0], "ID_Person,ContactCode,count(MenueDesc) Anzahl,sum(Price) Preis"); ;
				dsHelper.InsertGroupByInto(ds.Tables["PreorderPerson"], ds.Tables[0], "ID_Person,ContactCode,count(MenueDesc) Anzahl,sum(Price) Preis", "", "id_person");
				DataColumn parentColumn;
				DataColumn childColumn;

				parentColumn = ds.Tables[0].Columns["MenueDesc"];
				childColumn = ds.Tables["PreorderSummary"].Columns["MenueDesc"];
				// DataRelationCollection.Add takes the parent column first, so the grouped table
				// is the parent and the copied rows are the children, which is what makes band 1
				// the detail rows. Adding a relation also puts a unique constraint on the parent
				// column.
				ds.Relations.Add(childColumn, parentColumn);

				parentColumn = ds.Tables[0].Columns["rotationtime"];
				childColumn = ds.Tables["PreorderRotation"].Columns["rotationtime"];
				ds.Relations.Add(childColumn, parentColumn);

				parentColumn = ds.Tables[0].Columns["ContactCode"];
				childColumn = ds.Tables["PreorderPerson"].Columns["ContactCode"];
				// The person table is grouped on ID_Person but related on ContactCode, so two
				// people sharing a ContactCode would break the unique constraint and throw into
				// the catch below.
				ds.Relations.Add(childColumn, parentColumn);

				// The person view comes first, and the button text names the view the next click
				// switches to (by time).
				ShowPerson();  
                btnShow.Text = "Esser n. Zeit";
			}
			catch(Exception ex)
			{
                privitix.classes.Log.LogError(ex, "frmPreorder.ShowMenue", true);
				System.Windows.Forms.MessageBox.Show(ex.Message, "Fehler in Form_Load");
			}
		}

		private void ShowMenue()
		{
			try
			{
				// Resetting the layout clears captions, hidden columns and widths left by the
				// previous view before the new table is bound.
				ugpreorder.ResetDisplayLayout();
				ugpreorder.DataSource = ds;
				// DataMember picks the grouped table for band 0, and the grid adds band 1 from its
				// relation to Tables[0].
				ugpreorder.DataMember = "PreorderSummary";
				ugpreorder.DataBind();

				ugpreorder.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.MultiBand;
				ugpreorder.DisplayLayout.Bands[0].Columns["MenueDesc"].Header.Caption = "Speise";
				ugpreorder.DisplayLayout.Bands[0].Columns["MenueDesc"].Header.VisiblePosition = 0;
				ugpreorder.DisplayLayout.Bands[0].Columns["Anzahl"].Header.VisiblePosition = 2;
				ugpreorder.DisplayLayout.Bands[0].Columns["Anzahl"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

				// Band 1 holds every column of the copied preorder table, so the key and internal
				// columns are hidden one by one; a missing column name throws and ends up in the
				// catch.
				ugpreorder.DisplayLayout.Bands[1].Columns["IdentityNr"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["MenueDesc"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["Meal"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["Id_Person"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["Id_PO"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["IDM"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["BM"].Hidden = true;

				ugpreorder.DisplayLayout.Bands[1].Columns["rotationtime"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
				ugpreorder.DisplayLayout.Bands[1].Columns["rotationtime"].Format = "HH:mm";
				ugpreorder.DisplayLayout.Bands[1].Columns["rotationtime"].Header.Caption = "Uhrzeit"; 
				ugpreorder.DisplayLayout.Bands[1].Columns["rotationdesc"].Header.Caption = "Bezeichnung"; 
				ugpreorder.DisplayLayout.Bands[1].Columns["ContactCode"].Header.Caption = "Mitarbeiter";
				ugpreorder.DisplayLayout.Bands[1].Columns["price"].Header.Caption = "Preis";
				ugpreorder.DisplayLayout.Bands[1].Columns["price"].Format = "#,##0.00";

				// The menu column takes a fifth of the grid's current width, e.g. 752 / 5 = 150
				// pixels at the designer size.
				ugpreorder.DisplayLayout.Bands[0].Columns["MenueDesc"].Width = ugpreorder.Width / 5;
				ugpreorder.DisplayLayout.Bands[0].Columns["Anzahl"].Width = 50;

				ugpreorder.DisplayLayout.Bands[1].Columns["rotationtime"].Width = 50;
				ugpreorder.DisplayLayout.Bands[1].Columns["rotationdesc"].Width = 50;
				ugpreorder.DisplayLayout.Bands[1].Columns["price"].Width = 50;
			}
			catch(Exception ex)
			{
                privitix.classes.Log.LogError(ex, "frmPreorder.ShowMenue", true);
                System.Windows.Forms.MessageBox.Show(ex.Message, "Fehler in ShowMenue");
			}
		}

		private void ShowTime()
		{
			try
			{
				ugpreorder.ResetDisplayLayout();
				ugpreorder.DataSource = ds;
				ugpreorder.DataMember = "PreorderRotation";
				ugpreorder.DataBind();

				ugpreorder.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.MultiBand;
				ugpreorder.DisplayLayout.Bands[0].Columns["rotationtime"].Header.Caption = "Uhrzeit";
				ugpreorder.DisplayLayout.Bands[0].Columns["rotationtime"].Format = "HH:mm";
				ugpreorder.DisplayLayout.Bands[0].Columns["rotationdesc"].Header.Caption = "Bezeichnung"; 
				ugpreorder.DisplayLayout.Bands[1].Columns["MenueNr"].Header.Caption = "Nr";
				ugpreorder.DisplayLayout.Bands[1].Columns["MenueDesc"].Header.Caption = "Speise";
				ugpreorder.DisplayLayout.Bands[0].Columns["rotationtime"].Header.VisiblePosition = 0;
				ugpreorder.DisplayLayout.Bands[0].Columns["Anzahl"].Header.VisiblePosition = 2;
				ugpreorder.DisplayLayout.Bands[1].Columns["MenueDesc"].Header.VisiblePosition = 1;
				ugpreorder.DisplayLayout.Bands[1].Columns["MenueNr"].Header.VisiblePosition = 2;
				ugpreorder.DisplayLayout.Bands[1].Columns["ContactCode"].Header.VisiblePosition = 0;
				ugpreorder.DisplayLayout.Bands[0].Columns["Anzahl"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

				// Band 1 hides rotationtime and rotationdesc because the parent row already shows
				// them in this view.
				ugpreorder.DisplayLayout.Bands[1].Columns["IdentityNr"].Hidden = true;

				ugpreorder.DisplayLayout.Bands[1].Columns["rotationtime"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["Meal"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["Id_Person"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["Id_PO"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["IDM"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["BM"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["rotationdesc"].Hidden = true;

				// The caption is set even though the column is hidden just above, so it only shows
				// if that column is unhidden.
				ugpreorder.DisplayLayout.Bands[1].Columns["rotationtime"].Header.Caption = "Uhrzeit"; 
				ugpreorder.DisplayLayout.Bands[1].Columns["ContactCode"].Header.Caption = "Mitarbeiter";
				ugpreorder.DisplayLayout.Bands[1].Columns["price"].Header.Caption = "Preis";
				ugpreorder.DisplayLayout.Bands[1].Columns["price"].Format = "#,##0.00";

				ugpreorder.DisplayLayout.Bands[0].Columns["rotationtime"].Width = 150;
				ugpreorder.DisplayLayout.Bands[0].Columns["rotationdesc"].Width = 150;
				ugpreorder.DisplayLayout.Bands[0].Columns["Anzahl"].Width = 50;
				ugpreorder.DisplayLayout.Bands[1].Columns["price"].Width = 50;
			}
			catch(Exception ex)
			{
				// This view's errors are only shown to the user, not written to the log.
				System.Windows.Forms.MessageBox.Show(ex.Message, "Fehler in ShowTime");
			}
		}


		private void ShowPerson()
		{
			try
			{
				ugpreorder.ResetDisplayLayout();
				ugpreorder.DataSource = ds;
				ugpreorder.DataMember = "PreorderPerson";
				ugpreorder.DataBind();

				// Shows an ascending sort arrow on the person column of band 0.
				ugpreorder.DisplayLayout.Bands[0].Columns["ContactCode"].SortIndicator = SortIndicator.Ascending;

				ugpreorder.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.MultiBand;

				ugpreorder.DisplayLayout.Bands[0].Columns["ContactCode"].Header.Caption = "Mitarbeiter";
				ugpreorder.DisplayLayout.Bands[0].Columns["ContactCode"].Header.VisiblePosition = 0;
				ugpreorder.DisplayLayout.Bands[0].Columns["Anzahl"].Header.VisiblePosition = 1;
				ugpreorder.DisplayLayout.Bands[0].Columns["Preis"].Header.VisiblePosition = 2;

				ugpreorder.DisplayLayout.Bands[1].Columns["MenueDesc"].Header.VisiblePosition = 0;
				ugpreorder.DisplayLayout.Bands[1].Columns["MenueDesc"].Header.Caption = "Speise";
				ugpreorder.DisplayLayout.Bands[1].Columns["price"].Header.Caption = "Preis";
				ugpreorder.DisplayLayout.Bands[1].Columns["MenueNr"].Header.Caption = "Nr";
				ugpreorder.DisplayLayout.Bands[1].Columns["rotationtime"].Header.Caption = "Uhrzeit"; 
				ugpreorder.DisplayLayout.Bands[1].Columns["rotationdesc"].Header.Caption = "Bezeichnung"; 

				ugpreorder.DisplayLayout.Bands[0].Columns["Id_Person"].Hidden = true;

				ugpreorder.DisplayLayout.Bands[1].Columns["IdentityNr"].Hidden = true;

				ugpreorder.DisplayLayout.Bands[1].Columns["Meal"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["Id_Person"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["Id_PO"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["IDM"].Hidden = true;
				ugpreorder.DisplayLayout.Bands[1].Columns["BM"].Hidden = true;
				// ContactCode is hidden in the detail band because the parent row already shows
				// the person.
				ugpreorder.DisplayLayout.Bands[1].Columns["ContactCode"].Hidden = true;

				ugpreorder.DisplayLayout.Bands[0].Columns["Anzahl"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
				ugpreorder.DisplayLayout.Bands[0].Columns["Preis"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
				ugpreorder.DisplayLayout.Bands[1].Columns["price"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
				ugpreorder.DisplayLayout.Bands[1].Columns["rotationtime"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

				ugpreorder.DisplayLayout.Bands[0].Columns["Preis"].Format = "#,##0.00";
				ugpreorder.DisplayLayout.Bands[1].Columns["rotationtime"].Format = "HH:mm";
				ugpreorder.DisplayLayout.Bands[1].Columns["price"].Format = "#,##0.00";
				ugpreorder.DisplayLayout.Bands[0].Columns["ContactCode"].Width = ugpreorder.Width / 5;
				ugpreorder.DisplayLayout.Bands[0].Columns["Anzahl"].Width = 50;
				ugpreorder.DisplayLayout.Bands[0].Columns["Preis"].Width = 50;

				ugpreorder.DisplayLayout.Bands[1].Columns["rotationdesc"].Width = 50;
				ugpreorder.DisplayLayout.Bands[1].Columns["price"].Width = 50;
			}
			catch(Exception ex)
			{
                // Failures here are only logged, with no message box; on load this is the first
                // view shown.
                privitix.classes.Log.LogError(ex, "frmPreorder.ShowPerson", true);
			}
		}

		private void ugpreorder_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{

		}

		private void btnShow_Click(object sender, System.EventArgs e)
		{
			// The button text is the view state: person → time → menu → person. The menu view sets
			// "Essen n. Person", which matches neither test, so the next click falls to the else
			// branch, as any other text would.
			if(btnShow.Text == "Esser n. Zeit")
			{
				btnShow.Text = "Esser n. Speise";
				ShowTime();
			}
			else if(btnShow.Text == "Esser n. Speise")
			{
				btnShow.Text = "Essen n. Person";
				ShowMenue();
			}
			else
			{
				btnShow.Text = "Esser n. Zeit";
				ShowPerson();
			}
		}

		private void btnExpand_Click(object sender, System.EventArgs e)
		{
			// The button text alone tracks the toggle, and switching views does not reset it.
			if(btnExpand.Text == "alles anzeigen")
			{
				// Passing true expands or collapses the child rows of every band, not just the top
				// level.
				ugpreorder.Rows.ExpandAll(true);
				btnExpand.Text = "alle schließen";
			}
			else
			{
				ugpreorder.Rows.CollapseAll(true);
				btnExpand.Text = "alles anzeigen";
			}
		}

		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Print raises the grid's InitializePrint event, which runs SetupPrint before the
				// pages are laid out.
				ugpreorder.Print();
			}
			catch(Exception ex)
			{
                privitix.classes.Log.LogError(ex, "frmPreorder.btnPrint_Click", true);
			}
		}

		private void ugpreorder_InitializePrint(object sender, Infragistics.Win.UltraWinGrid.CancelablePrintEventArgs e)
		{
			SetupPrint(e);
		}
		private void SetupPrint(CancelablePrintEventArgs e)
		{
			// Portrait pages, with a bold, centred 8-point header 20 units high.
			e.PrintDocument.DefaultPageSettings.Landscape = false;
			// The header time is taken when printing, so it can differ from the time in the window
			// title set at load.
			e.DefaultLogicalPageLayoutInfo.PageHeader = "Vorbestellungen " + DateTime.Now.ToString("dd.MM.yyyy HH:mm");
			e.DefaultLogicalPageLayoutInfo.PageHeaderHeight = 20;
			e.DefaultLogicalPageLayoutInfo.PageHeaderAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
			e.DefaultLogicalPageLayoutInfo.PageHeaderAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
			e.DefaultLogicalPageLayoutInfo.PageHeaderAppearance.FontData.SizeInPoints = 8;
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
