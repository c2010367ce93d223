/*
 * Lets the user choose which production printers, points of sale and areas are active, and which
 * installed printer is the default, writing each choice into UserSettings as soon as it is made.
 * On Load, three loaders gather the candidates: printer names from the current price list, and
 * points of sale and areas from the local database. Each loader fills an empty stored selection
 * with every candidate and hands its list to a draw method that builds green (selected) or red
 * (not selected) touch buttons. Clicking a button toggles its entry in the stored selection and
 * redraws that grid. SetupLayout then stacks the sections by their computed heights and centres
 * the form on the configured monitor, while Cancel restores the values captured at construction
 * and OK only hides the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using privitix.classes;
using privitix.classes.entity;

namespace privitix.forms
{
    public partial class frmUserSetting : Form
    {
        /// <summary>
        /// Distinct upper-cased printer names taken from the price list and sorted; redraws after a
        /// printer click reuse this list.
        /// </summary>
        private List<string> _posPrinters = new List<string>();
        /// <summary>
        /// Points of sale read from the local database in query row order; ucPOS_Clicked redraws
        /// from this list.
        /// </summary>
        private List<PointOfSale> _pointOfSales = new List<PointOfSale>();
        /// <summary>
        /// Areas read from the local database; ucAreas_Clicked redraws from this list.
        /// </summary>
        private List<Area> _areas = new List<Area>();
        /// <summary>
        /// Set by any point-of-sale toggle, even one later toggled back, and never reset here, not
        /// even by Cancel.
        /// </summary>
        private bool _posChanged = false;
        /// <summary>
        /// These snapshots are taken when the form is constructed, before Load runs. Cancel
        /// writes them back to UserSettings and the global printer name.
        /// </summary>
        private List<int> _currentPOS = UserSettings.PointOfSales;
        private List<int> _currentAreas = UserSettings.Areas;
        private List<string> _currentPrinters = UserSettings.ProductionPrinters;
        private string _currentDefaultPrinter = UserSettings.DefaultPrinter;
        private string _currentPrinterName = GlobalVars.Setting.PrinterName;

        public frmUserSetting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets the caller learn, once the form is hidden, whether the point-of-sale selection was
        /// touched; area and printer toggles do not set it.
        /// </summary>
        public bool PosChanged
        {
            get { return _posChanged; }
        }

        /// <summary>
        /// The order matters: the three loaders size their grids, and SetupLayout reads those
        /// heights to stack the sections. Each loader catches its own exceptions, so a failure in
        /// one section is logged and the later steps still run.
        /// </summary>
        private void frmUserSetting_Load(object sender, EventArgs e)
        {
            try
            {
                LoadPrintersPermitted();
                LoadPosPermitted();
                LoadAreasPermitted();
                SetupLayout();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".frmUserSetting_Load", true);
            }
        }

        private void LoadPrintersPermitted()
        {
            try
            {
                // Each item's Printers field is a semicolon-separated list, and names are
                // upper-cased so that, for example, Bar and BAR become the single entry BAR. An
                // empty segment, as in A;;B, is kept as an empty name.
                foreach (PriceListItem pli in GlobalVars.DataBase.CurrentPriceList.ItemList)
                {
                    if (!string.IsNullOrEmpty(pli.Printers))
                    {
                        string[] printers = pli.Printers.Split(';');
                        foreach (string printer in printers)
                        {
                            if (!_posPrinters.Contains(printer.ToUpper()))
                            {
                                _posPrinters.Add(printer.ToUpper());
                            }
                        }
                    }
                }
                // Alphabetical order fixes the button order, and the button ID assigned in
                // DrawPrinterButtons is the position in this sorted list.
                _posPrinters = _posPrinters.OrderBy(q => q).ToList();
                // An empty stored selection is treated as nothing chosen yet and replaced by every
                // printer found, so a first run shows all buttons green.
                if (UserSettings.ProductionPrinters.Count == 0)
                {
                    UserSettings.ProductionPrinters = _posPrinters;
                }
                DrawPrinterButtons(_posPrinters);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".LoadPrintersPermitted", true);
            }
        }

        /// <summary>
        /// Builds one button per name: green if the name is in UserSettings.ProductionPrinters, red
        /// otherwise. The match is exact and case-sensitive, so stored names must be upper-case
        /// like the list to show as selected. The name goes into Tag because the click handler
        /// identifies printers by Tag, not by ID.
        /// </summary>
        private void DrawPrinterButtons(List<string> posPrinters)
        {
            try
            {
                List<touchme.TouchButton> buttons = new List<touchme.TouchButton>();
                int count = 0;
                foreach (string printer in posPrinters)
                {
                    touchme.TouchButton button = new touchme.TouchButton();
                    button.ID = count;
                    button.Description = printer;
                    button.Tag = printer;
                    button.Rows = 1;
                    button.Columns = 1;
                    if (UserSettings.ProductionPrinters.Contains(printer))
                    {
                        button.BackColor = "#00aa00";
                        button.LeaveColor = "#00aa00";
                    }
                    else
                    {
                        button.BackColor = "#aa0000";
                        button.LeaveColor = "#aa0000";
                    }
                    buttons.Add(button);
                    count++;
                }

                ucProductionPrinters.Columns = (short)6;
                // Six columns per row, and the decimal division rounds up: 13 printers give 13/6 =
                // 2.17, rounded up to 3 rows, and a grid 3 × MinButtonHeight tall, while zero
                // printers give 0 rows and height 0.
                ucProductionPrinters.Rows = (short)(Math.Ceiling((decimal)count / 6));
                ucProductionPrinters.Height = ucProductionPrinters.Rows * (int)GlobalVars.MinButtonHeight;
                ucProductionPrinters.Triangle = GlobalVars.Setting.ButtonTriangle;
                ucProductionPrinters.Gap = GlobalVars.Setting.ButtonGap;
                ucProductionPrinters.CreateButtons(buttons);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".DrawPrinterButtons", true);
            }
        }

        private void LoadPosPermitted()
        {
            try
            {
                // Every row of the PosList query becomes a PointOfSale, and the stored selection
                // holds their Id values.
                foreach (DataRow dr in GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.PosList, DataBase.DatabaseType.LocaleDatabase).Rows)
                {
                    _pointOfSales.Add(new PointOfSale(dr));
                }
                if (UserSettings.PointOfSales.Count == 0)
                {
                    UserSettings.PointOfSales = _pointOfSales.Select(x => x.Id).ToList();
                }
                DrawPOSButtons(_pointOfSales);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".LoadPosPermitted", true);
            }
        }

        private void LoadAreasPermitted()
        {
            try
            {
                // The area query depends on the UseAreas setting; the stored selection holds the
                // Id of each Area.
                foreach (DataRow dr in GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.SelectableAreas(GlobalVars.Setting.UseAreas), DataBase.DatabaseType.LocaleDatabase).Rows)
                {
                    _areas.Add(new Area(dr));
                }
                if (UserSettings.Areas.Count == 0)
                {
                    UserSettings.Areas = _areas.Select(x => x.Id).ToList();
                }
                DrawAreaButtons(_areas);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".LoadPosPermitted", true);
            }
        }

        /// <summary>
        /// Same green and red scheme as the printer grid, but keyed by pos.Id, which ucPOS_Clicked
        /// receives back as IDClicked.
        /// </summary>
        private void DrawPOSButtons(List<PointOfSale> pointOfSales)
        {
            try
            {
                List<touchme.TouchButton> buttons = new List<touchme.TouchButton>();
                foreach (PointOfSale pos in pointOfSales)
                {
                    touchme.TouchButton button = new touchme.TouchButton();
                    button.ID = pos.Id;
                    button.Description = pos.Description;
                    button.Tag = pos.Description;
                    button.Rows = 1;
                    button.Columns = 1;
                    if (UserSettings.PointOfSales.Contains(pos.Id))
                    {
                        button.BackColor = "#00aa00";
                        button.LeaveColor = "#00aa00";
                    }
                    else
                    {
                        button.BackColor = "#aa0000";
                        button.LeaveColor = "#aa0000";
                    }
                    buttons.Add(button);
                }

                ucPOS.Columns = ((short)6);
                // Same rounding as the printer grid: for example, 7 points of sale give 2 rows.
                ucPOS.Rows = (short)(Math.Ceiling((decimal)buttons.Count() / 6));
                ucPOS.Height = ucPOS.Rows * (int)GlobalVars.MinButtonHeight;
                ucPOS.Triangle = GlobalVars.Setting.ButtonTriangle;
                ucPOS.Gap = GlobalVars.Setting.ButtonGap;
                ucPOS.CreateButtons(buttons);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".DrawPOSButtons", true);
            }
        }

        /// <summary>
        /// Keyed by area.Id, which ucAreas_Clicked reads back as IDClicked.
        /// </summary>
        private void DrawAreaButtons(List<Area> areas)
        {
            try
            {
                List<touchme.TouchButton> buttons = new List<touchme.TouchButton>();
                foreach (Area area in areas)
                {
                    touchme.TouchButton button = new touchme.TouchButton();
                    button.ID = area.Id;
                    button.Description = area.Description;
                    button.Tag = area.Description;
                    button.Rows = 1;
                    button.Columns = 1;
                    if (UserSettings.Areas.Contains(area.Id))
                    {
                        button.BackColor = "#00aa00";
                        button.LeaveColor = "#00aa00";
                    }
                    else
                    {
                        button.BackColor = "#aa0000";
                        button.LeaveColor = "#aa0000";
                    }
                    buttons.Add(button);
                }

                ucAreas.Columns = ((short)6);
                // For example, 6 areas fill exactly 1 row, and 0 areas give a grid of height 0.
                ucAreas.Rows = (short)(Math.Ceiling((decimal)buttons.Count() / 6));
                ucAreas.Height = ucAreas.Rows * (int)GlobalVars.MinButtonHeight;
                ucAreas.Triangle = GlobalVars.Setting.ButtonTriangle;
                ucAreas.Gap = GlobalVars.Setting.ButtonGap;
                ucAreas.CreateButtons(buttons);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".DrawAreaButtons", true);
            }
        }

        /// <summary>
        /// Toggles the clicked printer name in the stored selection, writes the list back, then
        /// redraws all printer buttons so their colours match the new selection. RemoveAll also
        /// drops any duplicate copies of the name.
        /// </summary>
        private void ucProductionPrinters_Clicked(object sender, touchme.ClickedEventArgs e)
        {
            try
            {
                List<string> selectedprinter = UserSettings.ProductionPrinters;
                if (selectedprinter.Contains(e.CurrentTag))
                {
                    selectedprinter.RemoveAll(q => q == (e.CurrentTag));
                }
                else
                {
                    selectedprinter.Add(e.CurrentTag);
                }
                UserSettings.ProductionPrinters = selectedprinter;
                DrawPrinterButtons(_posPrinters);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".ucProductionPrinters_Clicked", true);
            }
        }

        /// <summary>
        /// Same toggle as the printer handler but keyed by ID; it also sets _posChanged so that
        /// PosChanged reports true to the caller.
        /// </summary>
        private void ucPOS_Clicked(object sender, touchme.ClickedEventArgs e)
        {
            try
            {
                List<int> selectedPOS = UserSettings.PointOfSales;
                if (selectedPOS.Contains(e.IDClicked))
                {
                    selectedPOS.RemoveAll(q => q == (e.IDClicked));
                }
                else
                {
                    selectedPOS.Add(e.IDClicked);
                }
                UserSettings.PointOfSales = selectedPOS;
                _posChanged = true;
                DrawPOSButtons(_pointOfSales);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".ucPOS_Clicked", true);
            }
        }

        /// <summary>
        /// Must run after the grids are drawn, because each section's top is computed from the
        /// height of the section above it.
        /// </summary>
        private void SetupLayout()
        {
            try
            {
                Screen[] screens = Screen.AllScreens;

                // MonitorIndex picks the screen; the form is first moved to that screen's corner
                // and centred on it at the end, once its height is known.
                this.Location = screens[GlobalVars.MonitorIndex].Bounds.Location;

                this.BackColor = GlobalVars.Setting.BackColor;
                ucPOS.ButtonFont = GlobalVars.Setting.ButtonFont;
                ucProductionPrinters.ButtonFont = GlobalVars.Setting.ButtonFont;
                ucPOS.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;
                ucProductionPrinters.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;
                // Every installed printer name is offered, independent of the production printers
                // found in the price list.
                for (var i = 0; i < PrinterSettings.InstalledPrinters.Count; ++i)
                {
                    cbPrinters.Items.Add(PrinterSettings.InstalledPrinters[i].ToString());
                }

                // Only the form's direct children are styled. Buttons get the button colours and
                // font, and text-like controls get the form font if Utils.FontExists finds it
                // installed. Everything else, including the three touch grids, only gets colours.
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
                    else if ((c is Label) || (c is TextBox) || (c is ComboBox) || (c is DateTimePicker))
                    {

                        c.ForeColor = GlobalVars.Setting.DefaultForeColor;
                        if (Utils.FontExists(GlobalVars.Setting.DefaultFormFont.Name))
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
                // Set after the loop so the larger size replaces the form font just applied.
                cbPrinters.Font = new Font(cbPrinters.Font.FontFamily, 20F);
                // Shows the default printer as it was before the form opened, even if that name is
                // not among the installed printers.
                cbPrinters.Text = this._currentDefaultPrinter;

                // Stacks the sections top to bottom: each label sits ButtonGap below the control
                // above it, and each grid or combo box sits directly under its label.
                lblPOS.Top = ucProductionPrinters.Top + ucProductionPrinters.Height + GlobalVars.Setting.ButtonGap;
                ucPOS.Top = lblPOS.Top + lblPOS.Height;

                lblArea.Top = ucPOS.Top + ucPOS.Height + GlobalVars.Setting.ButtonGap;
                ucAreas.Top = lblArea.Top + lblArea.Height;

                lblDefaultPrinter.Top = ucAreas.Top + ucAreas.Height + GlobalVars.Setting.ButtonGap;
                cbPrinters.Top = lblDefaultPrinter.Top + lblDefaultPrinter.Height;

                btnOK.Top = cbPrinters.Top + cbPrinters.Height + GlobalVars.Setting.ButtonGap;
                btnCancel.Top = btnOK.Top;
                // The form height covers the OK button's bottom plus ButtonGap plus 50 pixels of
                // extra room.
                this.Height = btnOK.Height + btnOK.Top + GlobalVars.Setting.ButtonGap + 50;

                // Centres the form on the chosen screen: on a 1920-wide screen with Left 0, a
                // 1000-wide form gets Left = 0 + 960 - 500 = 460.
                this.Left = screens[GlobalVars.MonitorIndex].Bounds.Left + screens[GlobalVars.MonitorIndex].Bounds.Width / 2 - this.Width / 2;
                this.Top = screens[GlobalVars.MonitorIndex].Bounds.Top + screens[GlobalVars.MonitorIndex].Bounds.Height / 2 - this.Height / 2;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".SetupLayout", true);
            }
        }

        /// <summary>
        /// Writes back the snapshots taken at construction, undoing the toggles and the default
        /// printer choice, then disposes the form so it cannot be shown again.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                UserSettings.PointOfSales = this._currentPOS;
                UserSettings.ProductionPrinters = _currentPrinters;
                UserSettings.DefaultPrinter = _currentDefaultPrinter;
                GlobalVars.Setting.PrinterName = _currentPrinterName;
                UserSettings.Areas = this._currentAreas;
                this.Dispose();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".btnCancel_Click", true);
            }
        }

        /// <summary>
        /// Only hides the form: the choices were already written to UserSettings as they were made,
        /// and the instance stays alive so the caller can read PosChanged.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                this.Hide();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".btnCancel_Click", true);
            }
        }

        /// <summary>
        /// Each selection is applied immediately to both the user default and the global printer
        /// name; Cancel is the only way to undo it.
        /// </summary>
        private void cbPrinters_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                UserSettings.DefaultPrinter = cbPrinters.Text;
                GlobalVars.Setting.PrinterName = cbPrinters.Text;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmPrintSelect.cbPrinters_SelectedIndexChanged", true);
            }
        }

        /// <summary>
        /// Same toggle as for points of sale, keyed by area Id, but it leaves _posChanged
        /// untouched.
        /// </summary>
        private void ucAreas_Clicked(object sender, touchme.ClickedEventArgs e)
        {
            try
            {
                List<int> selectedAreas = UserSettings.Areas;
                if (selectedAreas.Contains(e.IDClicked))
                {
                    selectedAreas.RemoveAll(q => q == (e.IDClicked));
                }
                else
                {
                    selectedAreas.Add(e.IDClicked);
                }
                UserSettings.Areas = selectedAreas;
                DrawAreaButtons(_areas);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".ucAreas_Clicked", true);
            }
        }
    }
}
