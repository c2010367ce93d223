/*
 * Drives a secondary, borderless customer display that shows the current sale in one of two modes
 * chosen by UseWebInfoForm: a native layout of labels and panels over rotating background images,
 * or a WebView2 page loaded from WebTouchUrl and fed through JavaScript calls. Public methods may
 * be called from any thread; each one either re-enters itself on the UI thread through Invoke and
 * a matching private delegate, or sets labels through SetControlText, which does. When
 * InfoFormScreenNr is 0 the constructor skips InitializeComponent, so the public entry points
 * check that setting before touching a control. Load builds the page settings and opens the first
 * view. NavigationCompleted then re-injects the interop object, any pending payment image and the
 * settings after every page load. currentInfoViewType and _base64ImgSrc carry state between the
 * view-switching methods and that handler.
 */
using privitix.classes;
using privitix.classes.entity;
using privitix.classes.interop;
using drawer;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace privitix
{
    /// <summary>
    /// Only one of the two display modes is active for the form's lifetime, because every branch
    /// reads UseWebInfoForm afresh and nothing here changes it.
    /// </summary>
    public class frmInfo : Form
    {
        /// <summary>
        /// The setter goes through SetControlText, so it works from worker threads. In web mode the
        /// setter only sends the text to the page, so the getter returns whatever the native label
        /// last held.
        /// </summary>
        public string Person
        {
            get { return lblPerson.Text; }
            set { SetControlText("lblPerson", value); }
        }

        /// <summary>
        /// Zero clears the label instead of showing 0.00. Other values use the current culture's
        /// group and decimal separators, so 1234.5 shows as 1,234.50 under an English culture.
        /// </summary>
        public decimal AmountOnCard { set { SetControlText("lblCardAmount", (value == 0 ? "" : value.ToString("#,##0.00"))); } }
        [Obsolete]
        public decimal Support { set { SetControlText("lblSupport", (value == 0 ? "" : value.ToString("#,##0.00"))); } }
        [Obsolete]
        public decimal ToPay { set { SetControlText("lblToPay", (value == 0 ? "" : value.ToString("#,##0.00€"))); } }
        /// <summary>
        /// Here the euro sign is a literal suffix in the format, so 19.9 becomes 19.90€.
        /// </summary>
        [Obsolete]
        public decimal InvoiceSum { set { SetControlText("lblInvoiceSum", (value == 0 ? "" : value.ToString("#,##0.00€"))); } }
        [Obsolete]
        public decimal CashGiven { set { SetControlText("lblCashGIven", (value == 0 ? "" : value.ToString("#,##0.00"))); } }
        /// <summary>
        /// The value is negated before formatting, so -12.5 shows as "retour: 12.50" and a positive
        /// 3 shows as "retour: -3.00".
        /// </summary>
        [Obsolete]
        public decimal ReturnMoney { set { SetControlText("lblReturnMoney", (value == 0 ? "" : "retour: " + (-value).ToString("#,##0.00"))); } }

        /// <summary>
        /// Built in Load and serialized to the page in NavigationCompleted while the info view is
        /// current. It stays null before Load runs, which ClearDisplay checks before using it.
        /// </summary>
        private InfoFormSettings infoFormSettings;
        /// <summary>
        /// Set only by Terminate. UpdateSaleInfo, ClearDisplay and ControlVisibility read it and
        /// return early, and the advert timer disposes the form when it sees it.
        /// </summary>
        private bool _terminating;
        /// <summary>
        /// Handed from ShowPaymentProvider to the next NavigationCompleted, which sends it to the
        /// page once and then clears it.
        /// </summary>
        private string _base64ImgSrc;
        /// <summary>
        /// Tracks which web page is loaded. It decides whether ClearDisplay navigates back, whether
        /// a tip can be started, and whether NavigationCompleted sends the info-screen settings.
        /// </summary>
        private InfoViewTpye currentInfoViewType;

        /// <summary>
        /// Field initializers run before the constructor body, so this DirectoryInfo is created
        /// even when the display is switched off.
        /// </summary>
        DirectoryInfo di = new DirectoryInfo(GlobalVars.Setting.BackgroundImagePath);
        /// <summary>
        /// Filled in step with webInfoImages from the same directory listing. This list holds
        /// loaded images for native mode, indexed by DrawImage, while the other holds bare file
        /// names for the web page.
        /// </summary>
        List<InfoFormImage> infoFormImageList = new List<InfoFormImage>();
        List<string> webInfoImages = new List<string>();
        /// <summary>
        /// Exposed to the page as the host object "wbv" after each navigation. Its
        /// RunJavaScriptOnWebView event comes back into ExecuteJavaScript.
        /// </summary>
        WebTouchInterop _webTouchInterop = new WebTouchInterop();

        /// <summary>
        /// Camel-case property names so the serialized cart, scaling item, settings and image list
        /// match JavaScript naming on the page.
        /// </summary>
        JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        /// <summary>
        /// With screen number 0 the constructor returns before InitializeComponent, leaving every
        /// control field null. That is why callers must rely on each public method's own
        /// screen-number check. Every file in the image directory is taken, with no extension
        /// filter, in the order GetFiles returns them.
        /// </summary>
        public frmInfo()
        {
            if (GlobalVars.Setting.InfoFormScreenNr == 0)
            { return; }
            if (di.Exists)
            {
                foreach (FileInfo file in di.GetFiles().ToList())
                {
                    infoFormImageList.Add(new InfoFormImage(file.FullName));
                    webInfoImages.Add(file.Name);
                }
            }
            InitializeComponent();
        }
        /// <summary>
        /// Timer settings are given in seconds and multiplied to milliseconds here, so a
        /// MinScalingDisplaySeconds of 5 becomes 5000. ClearDisplayTime is passed on unscaled.
        /// </summary>
        private void frmInfo_Load(object sender, EventArgs e)
        {
            _webTouchInterop.RunJavaScriptOnWebView += _webTouchInterop_RunJavaScriptOnWebView;
            infoFormSettings = new InfoFormSettings(
                ColorTranslator.ToHtml(GlobalVars.Setting.InfoFormBackColor),
                ColorTranslator.ToHtml(GlobalVars.Setting.InfoFormForeColor),
                ColorTranslator.ToHtml(GlobalVars.Setting.InfoFormControlBackColor),
                GlobalVars.Setting.InfoFormLines,
                GlobalVars.Setting.MinScalingDisplaySeconds * 1000,
                GlobalVars.Setting.MaxScalingDisplaySeconds * 1000,
                GlobalVars.Setting.BackgroundImageTimer * 1000,
                GlobalVars.Setting.ClearDisplayTime
            );
            if (GlobalVars.Setting.UseWebInfoForm)
            {
                // ControlVisibility(false) also calls DrawImage, but DrawImage returns at once in
                // web mode, so this only hides the native labels and panels.
                ControlVisibility(false);

                currentInfoViewType = InfoViewTpye.InfoScreen;
                webInfoScreen.Top = 0;
                webInfoScreen.Left = 0;
                webInfoScreen.Height = this.Height;
                webInfoScreen.Width = this.Width;
                // Assigning Source on an uninitialized WebView2 starts its core initialization
                // first, so CoreWebView2InitializationCompleted runs before this navigation's
                // NavigationCompleted.
                webInfoScreen.Source = new Uri(GlobalVars.Setting.WebTouchUrl + "/InfoScreen");
                webInfoScreen.Visible = true;
                webInfoScreen.BringToFront();
                this.Refresh();
                return;
            }
            else
            {
                // E.g. a BackgroundImageTimer of 8 gives an 8000 ms rotation. A setting of 0 makes
                // this Interval assignment throw, because a WinForms timer needs at least 1 ms.
                timAdvert.Interval = GlobalVars.Setting.BackgroundImageTimer * 1000;
                timAdvert.Start();
                ControlVisibility(false);
                DrawImage();
            }
        }

        /// <summary>
        /// Applies the configured colours and fonts and lays out the native controls relative to
        /// the form's current size. Call it after the form has its final size, since the widths and
        /// heights are copied, not anchored.
        /// </summary>
        public void SetControls()
        {
            if (GlobalVars.Setting.InfoFormScreenNr == 0)
            { return; }
            if (this.InvokeRequired)
            {
                Invoke(new SetControlsCallback(SetControls));
                return;
            }
            lblPerson.BackColor = Color.Transparent;
            lblPerson.ForeColor = GlobalVars.Setting.InfoFormForeColor;
            lblPerson.Font = new Font(GlobalVars.Setting.InfoFormFontFamily, GlobalVars.Setting.InfoFormFontSize);
            lblCardAmount.BackColor = Color.Transparent;
            lblCardAmount.ForeColor = GlobalVars.Setting.InfoFormForeColor;
            lblCardAmount.Font = new Font(GlobalVars.Setting.InfoFormFontFamily, GlobalVars.Setting.InfoFormFontSize);
            lblSupport.BackColor = Color.Transparent;
            lblSupport.ForeColor = GlobalVars.Setting.InfoFormForeColor;
            lblSupport.Font = new Font(GlobalVars.Setting.InfoFormFontFamily, GlobalVars.Setting.InfoFormFontSize);
            lblInvoiceSum.BackColor = Color.Transparent;
            lblInvoiceSum.ForeColor = GlobalVars.Setting.InfoFormForeColor;
            // Builds the font from family and size and re-creates it bold. The result matches the
            // three-argument form used for lblCashGIven below.
            lblInvoiceSum.Font = new Font(new Font(GlobalVars.Setting.InfoFormFontFamily, GlobalVars.Setting.InfoFormFontSize).FontFamily,
                new Font(GlobalVars.Setting.InfoFormFontFamily, GlobalVars.Setting.InfoFormFontSize).Size,
                FontStyle.Bold);
            lblToPay.BackColor = Color.Transparent;
            lblToPay.ForeColor = GlobalVars.Setting.InfoFormForeColor;
            lblToPay.Font = new Font(new Font(GlobalVars.Setting.InfoFormFontFamily, GlobalVars.Setting.InfoFormFontSize).FontFamily,
                new Font(GlobalVars.Setting.InfoFormFontFamily, GlobalVars.Setting.InfoFormFontSize).Size,
                FontStyle.Bold);

            // lblInfo sits one gap below the header and leaves room on the right for a column as
            // wide as lblToPay. lblAmount is then placed at that column. E.g. form width 1000,
            // lblToPay 375 and gap 10 give lblInfo width 615, and lblAmount left 615 and width
            // 375.
            lblInfo.Top = pnlTopLabels.Top + pnlTopLabels.Height + (int)GlobalVars.MinButtonGap;
            lblInfo.Left = 0;
            lblInfo.Width = this.Width - lblToPay.Width - (int)GlobalVars.MinButtonGap;
            lblInfo.BackColor = Color.Transparent;
            lblInfo.ForeColor = GlobalVars.Setting.InfoFormForeColor;
            // One row per configured line plus 10 px, e.g. control height 30 and 10 lines give 310
            // px, so the rows that UpdateSaleInfo writes fit.
            lblInfo.Height = (GlobalVars.Setting.InfoFormControlHeight * GlobalVars.Setting.InfoFormLines) + 10;
            lblInfo.Font = new Font(GlobalVars.Setting.InfoFormFontFamily, GlobalVars.Setting.InfoFormFontSize);

            lblAmount.Top = lblInfo.Top;
            lblAmount.Left = lblInfo.Width;
            lblAmount.Width = lblToPay.Width;
            lblAmount.BackColor = Color.Transparent;
            lblAmount.ForeColor = GlobalVars.Setting.InfoFormForeColor;
            lblAmount.Height = (GlobalVars.Setting.InfoFormControlHeight * GlobalVars.Setting.InfoFormLines) + 10;
            lblAmount.Font = new Font(GlobalVars.Setting.InfoFormFontFamily, GlobalVars.Setting.InfoFormFontSize);

            lblCashGIven.BackColor = Color.Transparent;
            lblCashGIven.ForeColor = GlobalVars.Setting.InfoFormForeColor;
            lblCashGIven.Font = new Font(GlobalVars.Setting.InfoFormFontFamily, GlobalVars.Setting.InfoFormFontSize, FontStyle.Bold);

            lblReturnMoney.BackColor = Color.Transparent;
            lblReturnMoney.ForeColor = GlobalVars.Setting.InfoFormForeColor;
            lblReturnMoney.Font = new Font(GlobalVars.Setting.InfoFormFontFamily, GlobalVars.Setting.InfoFormFontSize, FontStyle.Bold);

            this.BackColor = GlobalVars.Setting.InfoFormBackColor;

            pnlFooterLabels.BackColor = GlobalVars.Setting.InfoFormControlBackColor;

            pnlTopLabels.BackColor = GlobalVars.Setting.InfoFormControlBackColor;

            // The scaling panel fills the space between header and footer. It stays hidden until
            // AddScalingInfo shows it.
            pnlScalingInfo.Left = 0;
            pnlScalingInfo.Width = this.Width;
            pnlScalingInfo.Top = pnlTopLabels.Height;
            pnlScalingInfo.Height = this.Height - pnlFooterLabels.Height - pnlTopLabels.Height;
            pnlScalingInfo.Visible = false;

            // The loop gives every scaling label the same width and a 50 px height. Fixed tops
            // follow: product 0, price 100, gross weight 150, tare 200, net weight 300, total 350,
            // with the larger steps leaving blank gaps after the product and tare rows.
            int top = 0;
            foreach (Control c in pnlScalingInfo.Controls)
            {
                c.Left = 0;
                c.Width = pnlScalingInfo.Width - 10;
                c.Height = 50;
                c.ForeColor = GlobalVars.Setting.InfoFormForeColor;
                c.BackColor = Color.Transparent;
                c.Font = new Font(GlobalVars.Setting.InfoFormFontFamily, GlobalVars.Setting.InfoFormFontSize);
            }
            lblScalingProduct.Top = top; top += 100;
            lblPricePerkilo.Top = top; top += 50;
            lblGrossWeight.Top = top; top += 50;
            lblTara.Top = top; top += 100;
            lblNetWeight.Top = top; top += 50;
            lblGrossTotal.Top = top; top += 50;
            lblGrossTotal.Font = new Font(GlobalVars.Setting.InfoFormFontFamily, GlobalVars.Setting.InfoFormFontSize, FontStyle.Bold);
            lblScalingProduct.Font = new Font(GlobalVars.Setting.InfoFormFontFamily, GlobalVars.Setting.InfoFormFontSize, FontStyle.Bold);
            lblNetWeight.Font = new Font(GlobalVars.Setting.InfoFormFontFamily, GlobalVars.Setting.InfoFormFontSize, FontStyle.Bold);
            // Sets how long a weighing result stays up before timHideScalingInfo hides it.
            timHideScalingInfo.Interval = GlobalVars.Setting.MaxScalingDisplaySeconds * 1000;
        }

        /// <summary>
        /// The JSON round trip gives a private copy of the cart holding its serializable members,
        /// so later changes by the caller cannot alter what is rendered. In web mode the work moves
        /// to a pool thread and UpdateSaleInfo marshals back to the UI thread. Native mode calls it
        /// directly on the caller's thread. Exceptions are logged, not rethrown.
        /// </summary>
        public async Task UpdateSaleInfoAsync(Cart cart)
        {
            if (GlobalVars.Setting.InfoFormScreenNr == 0)
            {
                return;
            }
            if (this.Disposing || this.IsDisposed || GlobalVars.IsClosing)
            { return; }
            if (_terminating)
            { return; }
            try
            {
                cart = JsonConvert.DeserializeObject<Cart>(JsonConvert.SerializeObject(cart));

                if (GlobalVars.Setting.UseWebInfoForm)
                {
                    await Task.Run(() =>
                    {
                        UpdateSaleInfo(cart);
                    });
                    return;
                }
                UpdateSaleInfo(cart);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmInfo.UpdateSaleInfoAsync", true);
            }
        }

        /// <summary>
        /// Renders the cart in the active mode. Off the UI thread it re-enters itself through
        /// Invoke, which blocks the caller until the UI thread has run it.
        /// </summary>
        public void UpdateSaleInfo(Cart cart)
        {
            if (GlobalVars.Setting.InfoFormScreenNr == 0)
            {
                return;
            }
            if (this.Disposing || this.IsDisposed || GlobalVars.IsClosing)
            { return; }
            if (_terminating)
            { return; }

            if (this.InvokeRequired)
            {
                UpdateSaleInfoCallback d = new UpdateSaleInfoCallback(UpdateSaleInfo);
                if (!this.IsDisposed && !this.Disposing)
                {
                    this.Invoke(d, new object[] { cart });
                }
            }
            else
            {
                try
                {
                    if (GlobalVars.Setting.UseWebInfoForm)
                    {
                        // The script call is not awaited, so this returns before the page has
                        // applied the cart.
                        string cartString = JsonConvert.SerializeObject(cart, _jsonSerializerSettings);
                        webInfoScreen.ExecuteScriptAsync("setInfoScreenCart(" + cartString + ");");
                    }
                    else
                    {
                        pnlScalingInfo.Visible = false;
                        timHideScalingInfo.Stop();
                        int itemCount = cart.ItemCount;
                        StringBuilder lineItems = new StringBuilder();
                        StringBuilder amounts = new StringBuilder();
                        // An empty cart hides the labels and shows a background image, but does
                        // not restart timAdvert. That restart happens in ClearDisplay.
                        if (cart.ItemCount == 0)
                        {
                            ControlVisibility(false);
                            return;
                        }

                        timAdvert.Stop();

                        if (!pnlTopLabels.Visible)
                        { ControlVisibility(true); }

                        this.BackgroundImage = null;

                        // Payments take their count plus one separator row out of the available
                        // lines, and only the newest items are shown. E.g. 10 lines, 2 payments
                        // and 12 items give 7 rows and a start point of 5, so items 5 to 11
                        // appear. With more payments than lines the start point passes itemCount
                        // and no items are listed.
                        int itemsToShow = GlobalVars.Setting.InfoFormLines - (cart.Payments.Count() > 0 ? cart.Payments.Count() + 1 : 0);
                        if (itemsToShow > itemCount)
                        { itemsToShow = itemCount; }
                        int startPoint = cart.ItemCount - itemsToShow;
                        for (int i = startPoint; i < itemCount; i++)
                        {
                            CartItem ci = cart.Items[i];
                            if (i > startPoint)
                            {
                                lineItems.Append("\n");
                                amounts.Append("\n");
                            }
                            if (ci.EnterWeight && ci.Weight != null)
                            {
                                // The quantity is padded and cut to exactly 10 characters, so
                                // descriptions start in the same column. 1.25 kg gives "
                                // 1.250kg  " and 3 pieces give "         3    ", both 14
                                // characters before the description.
                                lineItems.Append(ci.Weight.Value.ToString("0.000").PadLeft(10, ' ').Substring(0, 10) + "kg" + "  " + ci.Description.ToString());
                            }
                            else
                            {
                                lineItems.Append(ci.Pieces.ToString("0").PadLeft(10, ' ').Substring(0, 10) + "    " + ci.Description.ToString());
                            }
                            // Each item row adds exactly one amount row, keeping lblAmount's rows
                            // aligned with lblInfo's, e.g. 4.5 becomes €4.50.
                            amounts.Append(ci.Total.ToString("€#,##0.00"));
                        }

                        // The separator is an empty row on the left and ten underscores on the
                        // right, which is the extra row reserved in itemsToShow.
                        if (cart.Payments.Count() > 0)
                        {
                            lineItems.Append("\n");
                            amounts.Append("\n");
                            amounts.Append(new string('_', 10));
                        }
                        // Payment amounts are written without a currency sign, unlike item totals.
                        foreach (PaymentItem pi in cart.Payments)
                        {
                            lineItems.Append("\n" + pi.Description);
                            amounts.Append("\n" + pi.Amount.ToString("#,##0.00"));
                        }
                        lblAmount.Text = amounts.ToString();

                        lblInfo.Text = lineItems.ToString();
                        this.Refresh();
                    }
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "frmInfo.UpdateSaleInfo", true);
                }
            }
        }

        /// <summary>
        /// Shows one weighing result. Web mode sends the item as JSON to the page. Native mode
        /// fills the scaling labels, raises the panel above the sale labels and starts the hide
        /// timer. UpdateSaleInfo hides the panel again and stops that timer on the next cart
        /// update.
        /// </summary>
        public void AddScalingInfo(ScalingItem scalingItem)
        {
            if (GlobalVars.Setting.InfoFormScreenNr == 0)
            {
                return;
            }
            if (this.InvokeRequired)
            {
                AddScalingInfoCallback d = new AddScalingInfoCallback(AddScalingInfo);
                this.Invoke(d, new object[] { scalingItem });
                return;
            }
            if (GlobalVars.Setting.UseWebInfoForm)
            {
                string scalingItemString = JsonConvert.SerializeObject(scalingItem, _jsonSerializerSettings);
                webInfoScreen.ExecuteScriptAsync("setInfoScreenScalingInfo(" + scalingItemString + ");");
                return;
            }

            lblScalingProduct.Text = scalingItem.Description;
            // Weights use three decimals and money two, e.g. NetWeight 1.2 and Total 3.5 give
            // "1.200kg" and "3.50€".
            lblNetWeight.Text = "Nettogewicht: " + scalingItem.NetWeight.ToString("0.000") + "kg";
            lblGrossTotal.Text = "Gesamt: " + scalingItem.Total.ToString("0.00€");
            lblPricePerkilo.Text = "Grundpreis: " + scalingItem.PricePerKilo.ToString("0.00€/kg");
            lblTara.Text = "Tara: " + scalingItem.Tare.ToString("0.000") + "kg";
            lblGrossWeight.Text = "Gesamtgewicht: " + scalingItem.Weight.ToString("0.000") + "kg";

            pnlScalingInfo.Visible = true;
            pnlScalingInfo.BringToFront();
            timHideScalingInfo.Start();
        }

        /// <summary>
        /// Marked obsolete. It keeps a rolling window of InfoFormLines rows in lblInfo and
        /// lblAmount by re-splitting the label text on each call. In web mode it ignores its
        /// arguments and pushes GlobalVars.Billing.CurrentCart through UpdateSaleInfoAsync without
        /// awaiting it.
        /// </summary>
        [Obsolete]
        public void AddLine(string strLine, decimal? amount = null, bool bold = false)
        {
            if (GlobalVars.Setting.InfoFormScreenNr == 0)
            {
                return;
            }
            // lblInfo belongs to the form's UI thread, so this is the same check as
            // this.InvokeRequired.
            if (this.lblInfo.InvokeRequired)
            {
                AddLineCallback d = new AddLineCallback(AddLine);
                this.Invoke(d, new object[] { strLine, amount, bold });
            }
            else
            {
                if (GlobalVars.Setting.UseWebInfoForm)
                {
                    UpdateSaleInfoAsync(GlobalVars.Billing.CurrentCart);
                    return;
                }
                timAdvert.Stop();

                if (!pnlTopLabels.Visible)
                { ControlVisibility(true); }
                pnlScalingInfo.Visible = false;
                timHideScalingInfo.Stop();
                this.BackgroundImage = null;

                // Whitespace-only text counts as empty, so the first line replaces it. Once the
                // row count reaches the limit, only the oldest row is dropped per call. E.g. with
                // 3 lines, "a\nb\nc" plus "d" becomes "b\nc\nd".
                string[] s = new string[] { };
                if (!String.IsNullOrWhiteSpace(lblInfo.Text))
                {
                    s = lblInfo.Text.Split('\n');
                }

                if (s.Length == 0)
                {
                    lblInfo.Text = strLine;
                }
                else
                {
                    lblInfo.Text = "";
                    int starti = s.Length >= GlobalVars.Setting.InfoFormLines ? 1 : 0;
                    for (int i = starti; i < s.Length; i++)
                    {
                        if (i > starti)
                        {
                            lblInfo.Text += "\n";
                        }

                        lblInfo.Text += s[i];
                    }
                    lblInfo.Text += "\n" + strLine;
                }
                s = new string[] { };
                // The amount column rolls the same way. A null amount still appends an empty row
                // so it stays level with the text row.
                if (!String.IsNullOrWhiteSpace(lblAmount.Text))
                {
                    s = lblAmount.Text.Split('\n');
                }
                if (s.Length == 0)
                {
                    lblAmount.Text = (amount == null ? "" : ((decimal)amount).ToString("#,##0.00"));
                }
                else
                {
                    lblAmount.Text = "";
                    int starti = s.Length >= GlobalVars.Setting.InfoFormLines ? 1 : 0;
                    for (int i = starti; i < s.Length; i++)
                    {
                        if (i > starti)
                        {
                            lblAmount.Text += "\n";
                        }

                        lblAmount.Text += s[i];
                    }
                    lblAmount.Text += "\n";
                    lblAmount.Text += (amount == null ? "" : ((decimal)amount).ToString("#,##0.00"));
                }
            }
        }

        /// <summary>
        /// Sets a label's text by its control Name. In web mode the name and the
        /// HTML-attribute-encoded text are passed as single-quoted arguments to the page's
        /// setInfoScreenLabelCaption. Native mode searches the form, then the header, footer and
        /// scaling panels, and ignores unknown names. Errors, including from Invoke, are logged.
        /// </summary>
        public void SetControlText(string ControlName, string Text)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    SetControlTextCallback d = new SetControlTextCallback(SetControlText);
                    this.Invoke(d, new object[] { ControlName, Text });
                }
                else
                {
                    if (GlobalVars.Setting.UseWebInfoForm)
                    {
                        webInfoScreen.ExecuteScriptAsync("setInfoScreenLabelCaption('" + ControlName + "','" + System.Web.HttpUtility.HtmlAttributeEncode(Text) + "');");
                        return;
                    }

                    if (this.Controls.ContainsKey(ControlName))
                    {
                        this.Controls[ControlName].Text = Text;
                    }
                    else if (pnlTopLabels.Controls.ContainsKey(ControlName))
                    {
                        pnlTopLabels.Controls[ControlName].Text = Text;
                    }
                    else if (pnlFooterLabels.Controls.ContainsKey(ControlName))
                    {
                        pnlFooterLabels.Controls[ControlName].Text = Text;
                    }
                    else if (pnlScalingInfo.Controls.ContainsKey(ControlName))
                    {
                        pnlScalingInfo.Controls[ControlName].Text = Text;
                    }
                }
            }
            catch (Exception ex)
            {
                privitix.classes.Log.LogError(ex, this.Name + ".SetControlText", true);
            }
        }

        /// <summary>
        /// Resets the display after a sale. In web mode, a tip or payment page is replaced by the
        /// info page. Otherwise the page is told to clear itself after
        /// infoFormSettings.ClearScreenTimer ms through window.setTimeout, with the handle stored
        /// in _clearScreenTimeout. Native mode blanks top-level labels, hides the panels and blanks
        /// their children, then shows a new image and restarts the rotation.
        /// </summary>
        public void ClearDisplay()
        {
            try
            {
                if (GlobalVars.IsClosing || GlobalVars.Setting.InfoFormScreenNr == 0)
                { return; }
                if (_terminating)
                { return; }
                if (this.InvokeRequired)
                {
                    Invoke(new ClearDisplayCallback(ClearDisplay));
                }
                else
                {
                    if (GlobalVars.Setting.UseWebInfoForm)
                    {
                        if (currentInfoViewType != InfoViewTpye.InfoScreen)
                        {
                            DisplayInfoScreen();
                        }
                        else
                        {
                            if (infoFormSettings != null)
                            {
                                var setClearScreenTimeoutTimer = "_clearScreenTimeout=window.setTimeout(function(){clearInfoScreenDisplay();}," + infoFormSettings.ClearScreenTimer.ToString() + ");";
                                webInfoScreen.ExecuteScriptAsync(setClearScreenTimeoutTimer);
                            }
                        }
                    }
                    else
                    {

                        // The WebView2 is neither a Label nor a Panel, so this loop leaves it as
                        // it is.
                        foreach (Control c in this.Controls)
                        {
                            if (c is Label)
                            {
                                c.Text = "";
                            }
                            else
                            {
                                if (c is Panel)
                                {
                                    c.Visible = false;
                                    foreach (var sc in c.Controls)
                                    {
                                        ((Control)sc).Text = "";
                                    }
                                }
                            }
                        }
                        DrawImage();
                        timAdvert.Start();
                    }

                    // Runs in both modes, so every clear also moves the form back onto its
                    // configured monitor.
                    CheckPosition();
                }
            }
            catch (Exception ex)
            {
                privitix.classes.Log.LogError(ex, "frmInfo.ClearDisplay", true);
            }
        }

        /// <summary>
        /// Runs on a pool thread. The property setters and DisplayTip marshal to the UI thread
        /// themselves. An exception inside the lambda, such as a missing ContactCode value,
        /// resurfaces at the await and is logged.
        /// </summary>
        public async Task UpdateInfosAsync()
        {
            try
            {
                await Task.Run(() =>
                {
                    // currentInfoViewType starts as InfoScreen, the enum's first value, and only
                    // becomes something else in DisplayTip and ShowPaymentProvider. So card amount
                    // and person are set only while the info view, which shows them, is current.
                    if (currentInfoViewType == InfoViewTpye.InfoScreen)
                    {
                        AmountOnCard = GlobalVars.Billing.AvailableAmountOnCard;
                        if (GlobalVars.Customer.Exists)
                        {
                            Person = GlobalVars.Customer.EmployeeData["ContactCode"].ToString();
                        }
                        else
                        {
                            Person = "";
                        }
                    }

                    if (GlobalVars.Setting.ShowCustomerTipScreen)
                    {
                        // A tip is offered only when the remaining total is 0 after a positive
                        // total. The cart must hold exactly one payment that requires booking, no
                        // running bill may be open, and the tip page must not already be showing.
                        if (GlobalVars.Billing.FinalTotal == 0
                         && GlobalVars.Billing.Total > 0
                         && GlobalVars.Billing.CurrentCart.Payments.Count == 1
                         && GlobalVars.Billing.CurrentCart.Payments[0].RequiresBook
                         && !GlobalVars.Billing.RunningBill
                         && currentInfoViewType != InfoViewTpye.Tip)
                        {
                            DisplayTip();
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                privitix.classes.Log.LogError(ex, this.Name + ".UpdateInfosAsync", true);
            }
        }

        /// <summary>
        /// These delegates mirror the methods they re-invoke, and Invoke passes the arguments as an
        /// object array in the same order.
        /// </summary>
        private delegate void ClearDisplayCallback();

        private delegate void SetControlTextCallback(string ControlName, string Text);


        /// <summary>
        /// The defaults have no effect through Invoke, because AddLine passes all three values
        /// explicitly.
        /// </summary>
        private delegate void AddLineCallback(string strLine, decimal? amount = null, bool bold = false);

        private delegate void AddScalingInfoCallback(ScalingItem scalingItem);

        private delegate void ShowPaymentProviderCallback(string PaymentProvider, string Base64Image);

        private delegate void DrawImageCallback(int? N);

        private delegate void SetControlsCallback();

        private delegate void UpdateSaleInfoCallback(Cart cart);

        private delegate void DisplayInfoScreenCallback();

        private delegate void DisplayTipCallback();

        private delegate void DisplayTipDoneCallback();

        /// <summary>
        /// Owns the two timers created in InitializeComponent and is disposed in Dispose.
        /// </summary>
        private IContainer components = null;
        private Label lblInfo;
        private Timer timAdvert;
        /// <summary>
        /// Starts at -1 so the first random pick is never excluded.
        /// </summary>
        private int lastImageNr = -1;

        /// <summary>
        /// Sets the form's background from the loaded images in native mode only. A null or
        /// out-of-range N picks a random index that differs from the last one. With a single image
        /// the loop is skipped and index 0 is used. E.g. with 4 images and last index 2, draws from
        /// 0 to 3 repeat until one is not 2. An in-range N selects that image directly.
        /// </summary>
        public void DrawImage(int? N = null)
        {
            if (this.InvokeRequired)
            {
                Invoke(new DrawImageCallback(DrawImage), new object[] { N });
                return;
            }

            // A null list check is kept even though the field initializer always creates one.
            if (GlobalVars.IsClosing || GlobalVars.Setting.InfoFormScreenNr == 0 || infoFormImageList == null || GlobalVars.Setting.UseWebInfoForm)
            { return; }

            int n = 0;
            try
            {
                if (infoFormImageList.Count > 0)
                {
                    if (N == null || N >= infoFormImageList.Count)
                    {
                        N = infoFormImageList.Count;
                        if (N > 1)
                        {
                            do
                            {
                                n = new Random().Next(0, (int)N);
                            }
                            while (n == lastImageNr);
                        }
                    }
                    else
                    {
                        n = (int)N;
                    }
                    this.BackgroundImage = infoFormImageList[n].BackgroundImage;
                    lastImageNr = n;
                }
            }
            catch (Exception ex)
            {
                privitix.classes.Log.LogError(ex, this.Name + ".DrawImage", true);
            }
        }

        private Label lblPerson;
        private Label lblCardAmount;
        private Label lblInvoiceSum;
        private Label lblSupport;
        private Label lblToPay;
        private Label lblAmount;
        private Label lblReturnMoney;
        private Label lblCashGIven;
        private Panel pnlTopLabels;
        private Panel pnlFooterLabels;
        private Panel pnlScalingInfo;
        private Label lblGrossTotal;
        private Label lblNetWeight;
        private Label lblTara;
        private Label lblGrossWeight;
        private Label lblPricePerkilo;
        private Label lblScalingProduct;
        private Timer timHideScalingInfo;
        private Microsoft.Web.WebView2.WinForms.WebView2 webInfoScreen;

        /// <summary>
        /// Disposes the designer container, which stops and releases both timers, before the base
        /// form disposes its controls.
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
        /// Designer layout for a 1000x750 form. SetControls, Load and the view methods later
        /// overwrite many of these positions and sizes at runtime, and the WebView2 starts small
        /// and hidden until a view stretches it over the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblInfo = new System.Windows.Forms.Label();
            this.timAdvert = new System.Windows.Forms.Timer(this.components);
            this.lblPerson = new System.Windows.Forms.Label();
            this.lblCardAmount = new System.Windows.Forms.Label();
            this.lblInvoiceSum = new System.Windows.Forms.Label();
            this.lblSupport = new System.Windows.Forms.Label();
            this.lblToPay = new System.Windows.Forms.Label();
            this.lblAmount = new System.Windows.Forms.Label();
            this.lblReturnMoney = new System.Windows.Forms.Label();
            this.lblCashGIven = new System.Windows.Forms.Label();
            this.pnlTopLabels = new System.Windows.Forms.Panel();
            this.pnlFooterLabels = new System.Windows.Forms.Panel();
            this.pnlScalingInfo = new System.Windows.Forms.Panel();
            this.lblGrossTotal = new System.Windows.Forms.Label();
            this.lblNetWeight = new System.Windows.Forms.Label();
            this.lblTara = new System.Windows.Forms.Label();
            this.lblGrossWeight = new System.Windows.Forms.Label();
            this.lblPricePerkilo = new System.Windows.Forms.Label();
            this.lblScalingProduct = new System.Windows.Forms.Label();
            this.timHideScalingInfo = new System.Windows.Forms.Timer(this.components);
            this.webInfoScreen = new Microsoft.Web.WebView2.WinForms.WebView2();
            this.pnlTopLabels.SuspendLayout();
            this.pnlFooterLabels.SuspendLayout();
            this.pnlScalingInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.webInfoScreen)).BeginInit();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.BackColor = System.Drawing.Color.White;
            this.lblInfo.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo.Location = new System.Drawing.Point(0, 250);
            this.lblInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(1000, 62);
            this.lblInfo.TabIndex = 0;
            // 
            // timAdvert
            // 
            this.timAdvert.Tick += new System.EventHandler(this.timAdvert_Tick);
            // 
            // lblPerson
            // 
            this.lblPerson.Font = new System.Drawing.Font("Verdana", 16F);
            this.lblPerson.Location = new System.Drawing.Point(0, 0);
            this.lblPerson.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPerson.Name = "lblPerson";
            this.lblPerson.Size = new System.Drawing.Size(375, 50);
            this.lblPerson.TabIndex = 1;
            // 
            // lblCardAmount
            // 
            this.lblCardAmount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCardAmount.Font = new System.Drawing.Font("Verdana", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCardAmount.Location = new System.Drawing.Point(4, 56);
            this.lblCardAmount.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblCardAmount.Name = "lblCardAmount";
            this.lblCardAmount.Size = new System.Drawing.Size(594, 44);
            this.lblCardAmount.TabIndex = 2;
            // 
            // lblInvoiceSum
            // 
            this.lblInvoiceSum.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInvoiceSum.Font = new System.Drawing.Font("Verdana", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInvoiceSum.Location = new System.Drawing.Point(625, 0);
            this.lblInvoiceSum.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblInvoiceSum.Name = "lblInvoiceSum";
            this.lblInvoiceSum.Size = new System.Drawing.Size(375, 50);
            this.lblInvoiceSum.TabIndex = 3;
            this.lblInvoiceSum.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblSupport
            // 
            this.lblSupport.Location = new System.Drawing.Point(312, 50);
            this.lblSupport.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSupport.Name = "lblSupport";
            this.lblSupport.Size = new System.Drawing.Size(125, 50);
            this.lblSupport.TabIndex = 4;
            // 
            // lblToPay
            // 
            this.lblToPay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblToPay.Location = new System.Drawing.Point(625, 50);
            this.lblToPay.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblToPay.Name = "lblToPay";
            this.lblToPay.Size = new System.Drawing.Size(375, 50);
            this.lblToPay.TabIndex = 5;
            this.lblToPay.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblAmount
            // 
            this.lblAmount.Location = new System.Drawing.Point(636, 129);
            this.lblAmount.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblAmount.Name = "lblAmount";
            this.lblAmount.Size = new System.Drawing.Size(125, 29);
            this.lblAmount.TabIndex = 6;
            this.lblAmount.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblReturnMoney
            // 
            this.lblReturnMoney.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblReturnMoney.BackColor = System.Drawing.Color.Transparent;
            this.lblReturnMoney.Font = new System.Drawing.Font("Verdana", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblReturnMoney.Location = new System.Drawing.Point(500, 0);
            this.lblReturnMoney.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblReturnMoney.Name = "lblReturnMoney";
            this.lblReturnMoney.Size = new System.Drawing.Size(500, 62);
            this.lblReturnMoney.TabIndex = 7;
            this.lblReturnMoney.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblCashGIven
            // 
            this.lblCashGIven.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblCashGIven.BackColor = System.Drawing.Color.Transparent;
            this.lblCashGIven.Font = new System.Drawing.Font("Verdana", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCashGIven.Location = new System.Drawing.Point(0, 0);
            this.lblCashGIven.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblCashGIven.Name = "lblCashGIven";
            this.lblCashGIven.Size = new System.Drawing.Size(500, 62);
            this.lblCashGIven.TabIndex = 8;
            this.lblCashGIven.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblCashGIven.Click += new System.EventHandler(this.lblCashGIven_Click);
            // 
            // pnlTopLabels
            // 
            this.pnlTopLabels.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlTopLabels.BackColor = System.Drawing.Color.Maroon;
            this.pnlTopLabels.Controls.Add(this.lblPerson);
            this.pnlTopLabels.Controls.Add(this.lblCardAmount);
            this.pnlTopLabels.Controls.Add(this.lblSupport);
            this.pnlTopLabels.Controls.Add(this.lblToPay);
            this.pnlTopLabels.Controls.Add(this.lblInvoiceSum);
            this.pnlTopLabels.Location = new System.Drawing.Point(0, 0);
            this.pnlTopLabels.Margin = new System.Windows.Forms.Padding(4);
            this.pnlTopLabels.Name = "pnlTopLabels";
            this.pnlTopLabels.Size = new System.Drawing.Size(1000, 100);
            this.pnlTopLabels.TabIndex = 9;
            // 
            // pnlFooterLabels
            // 
            this.pnlFooterLabels.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlFooterLabels.BackColor = System.Drawing.Color.Maroon;
            this.pnlFooterLabels.Controls.Add(this.lblCashGIven);
            this.pnlFooterLabels.Controls.Add(this.lblReturnMoney);
            this.pnlFooterLabels.Location = new System.Drawing.Point(0, 688);
            this.pnlFooterLabels.Margin = new System.Windows.Forms.Padding(4);
            this.pnlFooterLabels.Name = "pnlFooterLabels";
            this.pnlFooterLabels.Size = new System.Drawing.Size(1000, 62);
            this.pnlFooterLabels.TabIndex = 10;
            // 
            // pnlScalingInfo
            // 
            this.pnlScalingInfo.Controls.Add(this.lblGrossTotal);
            this.pnlScalingInfo.Controls.Add(this.lblNetWeight);
            this.pnlScalingInfo.Controls.Add(this.lblTara);
            this.pnlScalingInfo.Controls.Add(this.lblGrossWeight);
            this.pnlScalingInfo.Controls.Add(this.lblPricePerkilo);
            this.pnlScalingInfo.Controls.Add(this.lblScalingProduct);
            this.pnlScalingInfo.Location = new System.Drawing.Point(5, 102);
            this.pnlScalingInfo.Margin = new System.Windows.Forms.Padding(2);
            this.pnlScalingInfo.Name = "pnlScalingInfo";
            this.pnlScalingInfo.Size = new System.Drawing.Size(982, 565);
            this.pnlScalingInfo.TabIndex = 11;
            this.pnlScalingInfo.Visible = false;
            // 
            // lblGrossTotal
            // 
            this.lblGrossTotal.Location = new System.Drawing.Point(8, 292);
            this.lblGrossTotal.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblGrossTotal.Name = "lblGrossTotal";
            this.lblGrossTotal.Size = new System.Drawing.Size(921, 62);
            this.lblGrossTotal.TabIndex = 5;
            this.lblGrossTotal.Text = "Gross Total";
            this.lblGrossTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblNetWeight
            // 
            this.lblNetWeight.Location = new System.Drawing.Point(8, 230);
            this.lblNetWeight.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblNetWeight.Name = "lblNetWeight";
            this.lblNetWeight.Size = new System.Drawing.Size(921, 62);
            this.lblNetWeight.TabIndex = 4;
            this.lblNetWeight.Text = "Net Weight";
            this.lblNetWeight.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTara
            // 
            this.lblTara.Location = new System.Drawing.Point(8, 181);
            this.lblTara.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTara.Name = "lblTara";
            this.lblTara.Size = new System.Drawing.Size(921, 62);
            this.lblTara.TabIndex = 3;
            this.lblTara.Text = "Tara";
            this.lblTara.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblGrossWeight
            // 
            this.lblGrossWeight.Location = new System.Drawing.Point(8, 148);
            this.lblGrossWeight.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblGrossWeight.Name = "lblGrossWeight";
            this.lblGrossWeight.Size = new System.Drawing.Size(921, 62);
            this.lblGrossWeight.TabIndex = 2;
            this.lblGrossWeight.Text = "Gross Weight";
            this.lblGrossWeight.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPricePerkilo
            // 
            this.lblPricePerkilo.Location = new System.Drawing.Point(8, 98);
            this.lblPricePerkilo.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblPricePerkilo.Name = "lblPricePerkilo";
            this.lblPricePerkilo.Size = new System.Drawing.Size(921, 50);
            this.lblPricePerkilo.TabIndex = 1;
            this.lblPricePerkilo.Text = "Price per Kilo";
            this.lblPricePerkilo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblScalingProduct
            // 
            this.lblScalingProduct.Location = new System.Drawing.Point(8, 16);
            this.lblScalingProduct.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblScalingProduct.Name = "lblScalingProduct";
            this.lblScalingProduct.Size = new System.Drawing.Size(921, 81);
            this.lblScalingProduct.TabIndex = 0;
            this.lblScalingProduct.Text = "Product";
            this.lblScalingProduct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // timHideScalingInfo
            // 
            this.timHideScalingInfo.Interval = 10000;
            this.timHideScalingInfo.Tick += new System.EventHandler(this.timHideScalingInfo_Tick);
            // 
            // webInfoScreen
            // 
            this.webInfoScreen.AllowExternalDrop = true;
            this.webInfoScreen.CreationProperties = null;
            this.webInfoScreen.DefaultBackgroundColor = System.Drawing.Color.White;
            this.webInfoScreen.Location = new System.Drawing.Point(315, 672);
            this.webInfoScreen.Name = "webInfoScreen";
            this.webInfoScreen.Size = new System.Drawing.Size(75, 23);
            this.webInfoScreen.TabIndex = 6;
            this.webInfoScreen.Visible = false;
            this.webInfoScreen.ZoomFactor = 1D;
            this.webInfoScreen.CoreWebView2InitializationCompleted += new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs>(this.webInfoScreen_CoreWebView2InitializationCompleted);
            this.webInfoScreen.NavigationCompleted += new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs>(this.webInfoScreen_NavigationCompleted);
            // 
            // frmInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ClientSize = new System.Drawing.Size(1000, 750);
            this.ControlBox = false;
            this.Controls.Add(this.webInfoScreen);
            this.Controls.Add(this.pnlScalingInfo);
            this.Controls.Add(this.pnlFooterLabels);
            this.Controls.Add(this.pnlTopLabels);
            this.Controls.Add(this.lblAmount);
            this.Controls.Add(this.lblInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "frmInfo";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmInfo";
            this.Load += new System.EventHandler(this.frmInfo_Load);
            this.pnlTopLabels.ResumeLayout(false);
            this.pnlFooterLabels.ResumeLayout(false);
            this.pnlScalingInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.webInfoScreen)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// In web mode the first tick stops the timer. In native mode an open running bill keeps
        /// the current screen unless the program is closing, a terminating form disposes itself
        /// from here, and otherwise a new random image is shown. Any exception is swallowed, so a
        /// failed tick simply waits for the next one.
        /// </summary>
        private void timAdvert_Tick(object sender, EventArgs e)
        {
            try
            {
                if (GlobalVars.Setting.UseWebInfoForm)
                {
                    timAdvert.Stop();
                }
                else
                {
                    if (!GlobalVars.IsClosing && GlobalVars.Billing.RunningBill) { return; }
                    if (_terminating)
                    {
                        this.Dispose();
                        return;
                    }
                    if (!GlobalVars.Setting.UseWebInfoForm)
                    {
                        DrawImage();
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        private void lblCashGIven_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The flag is set before Dispose, so calls already past their Invoke, and later calls from
        /// other threads, see it and return instead of touching disposed controls.
        /// </summary>
        public void Terminate()
        {
            _terminating = true;
            this.Dispose();
        }

        /// <summary>
        /// Shows or hides every top-level label and panel together with their direct children. The
        /// scaling panel is skipped because AddScalingInfo and its timer own its visibility. Hiding
        /// also draws a background image, so the form never goes blank in native mode.
        /// </summary>
        private void ControlVisibility(bool Visibility)
        {
            if (_terminating)
            { return; }
            foreach (Control c in this.Controls)
            {
                if (c is Label || c is Panel)
                {
                    if (c.Name.Equals("pnlScalingInfo")) continue;
                    c.Visible = Visibility;
                    if (c is Panel)
                    {
                        foreach(var sc in c.Controls)
                        {
                            ((Control)sc).Visible = Visibility;
                        }
                    }
                }
            }
            if (!Visibility)
            { DrawImage(); }
        }

        /// <summary>
        /// Picks the first screen whose device name ends with the configured number, or whose
        /// working-area width equals that number, e.g. a setting of 1920 matches a 1920-pixel-wide
        /// screen. It maximizes the form there and records the screen's index in
        /// GlobalVars.InfoMonitorIndex. With no match the position is left unchanged.
        /// </summary>
        private void CheckPosition()
        {
            try
            {
                var screens = Screen.AllScreens;
                for (int s = 0; s < screens.Length; s++)
                {
                    if (!screens[s].DeviceName.EndsWith(GlobalVars.Setting.InfoFormScreenNr.ToString()) &&
                        screens[s].WorkingArea.Width != GlobalVars.Setting.InfoFormScreenNr)
                    { continue; }
                    this.Location = screens[s].Bounds.Location;
                    this.WindowState = FormWindowState.Maximized;
                    GlobalVars.InfoMonitorIndex = s;
                    break;
                }
            }
            catch (Exception ex)
            {
                privitix.classes.Log.LogError(ex, this.Name + ".CheckPosition", true);
            }
        }

        /// <summary>
        /// Only acts when ShowCustomerTipScreen is on. Web mode navigates back to the info page,
        /// and because the view type is set first, NavigationCompleted then resends the settings
        /// and image list. Native mode shows the labels and hides the WebView2.
        /// </summary>
        public void DisplayInfoScreen()
        {
            if (GlobalVars.Setting.ShowCustomerTipScreen)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new DisplayInfoScreenCallback(DisplayInfoScreen));
                }
                else
                {
                    if (GlobalVars.Setting.UseWebInfoForm)
                    {
                        currentInfoViewType = InfoViewTpye.InfoScreen;
                        webInfoScreen.Source = new Uri(GlobalVars.Setting.WebTouchUrl + "/InfoScreen");
                    }
                    else
                    {
                        currentInfoViewType = InfoViewTpye.InfoScreen;
                        ControlVisibility(true);
                        webInfoScreen.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the WebView2 in either mode, covering the whole form. The total goes in cents, e.g.
        /// 12.34 becomes total=1234. The tick count makes each URL distinct, so a repeat tip always
        /// triggers a fresh navigation.
        /// </summary>
        public void DisplayTip()
        {
            try
            {
                if (GlobalVars.Setting.ShowCustomerTipScreen)
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new DisplayTipCallback(DisplayTip));
                    }
                    else
                    {
                        ControlVisibility(false);
                        currentInfoViewType = InfoViewTpye.Tip;
                        webInfoScreen.Top = 0;
                        webInfoScreen.Left = 0;
                        webInfoScreen.Height = this.Height;
                        webInfoScreen.Width = this.Width;
                        webInfoScreen.Source = new Uri(GlobalVars.Setting.WebTouchUrl + "/tip/?total=" + (GlobalVars.Billing.Total * 100).ToString("0") + "&d=" + DateTime.Now.Ticks.ToString());
                        webInfoScreen.Visible = true;
                        webInfoScreen.BringToFront();
                        this.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                privitix.classes.Log.LogError(ex, this.Name + ".DisplayTip", true);
            }
        }

        /// <summary>
        /// Only forwards showTipDone to the page while the tip view is current. In any other view
        /// the call does nothing.
        /// </summary>
        public void DisplayTipDone()
        {
            try
            {
                if (GlobalVars.Setting.ShowCustomerTipScreen && currentInfoViewType == InfoViewTpye.Tip)
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new DisplayTipDoneCallback(DisplayTipDone));
                    }
                    else
                    {
                        webInfoScreen.ExecuteScriptAsync("showTipDone();");
                    }
                }
            }
            catch (Exception ex)
            {
                privitix.classes.Log.LogError(ex, this.Name + ".DisplayTipDone", true);
            }
        }

        /// <summary>
        /// Opens the page named after the provider for the part of the cart paid with it. E.g. two
        /// payments with CardType "ECredit" of 10 and 5.5 give total=1550. The image is kept for
        /// NavigationCompleted, which sends it after the page loads.
        /// </summary>
        public void ShowPaymentProvider(string PaymentProvider, string Base64Image)
        {

            try
            {
                if (this.InvokeRequired)
                {
                    ShowPaymentProviderCallback d = new ShowPaymentProviderCallback(ShowPaymentProvider);
                    this.Invoke(d, new object[] { PaymentProvider, Base64Image });
                }
                else
                {
                    _base64ImgSrc = Base64Image;

                    ControlVisibility(false);

                    decimal paymentItemTotal = GlobalVars.Billing.CurrentCart.Payments
                        .Where(t => t.CardType.Equals(PaymentProvider, StringComparison.OrdinalIgnoreCase))
                        .Select(t => t.Amount).Sum();

                    // Enum.TryParse is case-sensitive here and sets InfoScreen, the default, when
                    // the name does not match. An unknown provider is therefore tracked as the
                    // info view, and NavigationCompleted sends it the info-screen settings too.
                    Enum.TryParse<InfoViewTpye>(PaymentProvider, out currentInfoViewType);

                    webInfoScreen.Top = 0;
                    webInfoScreen.Left = 0;
                    webInfoScreen.Height = this.Height;
                    webInfoScreen.Width = this.Width;
                    webInfoScreen.Source = new Uri(GlobalVars.Setting.WebTouchUrl + "/" + PaymentProvider + "/?total=" + (paymentItemTotal * 100).ToString("0") + "&d=" + DateTime.Now.Ticks.ToString());
                    webInfoScreen.Visible = true;
                    webInfoScreen.BringToFront();
                    this.Refresh();
                }
            }
            catch (Exception ex)
            {
                privitix.classes.Log.LogError(ex, this.Name + ".ShowPaymentProvider", true);
            }
        }

        /// <summary>
        /// Lets the page's interop object run JavaScript back on this WebView2.
        /// </summary>
        private void _webTouchInterop_RunJavaScriptOnWebView(object sender, InteropEventArgs e)
        {
            ExecuteJavaScript(e.JavaScriptAction);
        }

        private delegate void ExecuteJavaScriptCallback(string JavaScriptAction);

        /// <summary>
        /// Re-invokes itself on the WebView2's thread and does not wait for the script's result.
        /// </summary>
        private void ExecuteJavaScript(string JavaScriptAction)
        {
            if (this.webInfoScreen.InvokeRequired)
            {
                ExecuteJavaScriptCallback d = new ExecuteJavaScriptCallback(ExecuteJavaScript);
                this.webInfoScreen.Invoke(d, new object[] { JavaScriptAction });
                return;
            }
            webInfoScreen.ExecuteScriptAsync(JavaScriptAction);
        }

        /// <summary>
        /// Runs after every navigation, success or not. It registers the interop object as "wbv",
        /// lets the page initialize, then sends a pending payment image with a 45-second counter
        /// exactly once. For the info view it ends by sending the settings and the image file
        /// names.
        /// </summary>
        private async void webInfoScreen_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            webInfoScreen.CoreWebView2.AddHostObjectToScript("wbv", _webTouchInterop);
            await webInfoScreen.ExecuteScriptAsync("initInteropScreen();");
            if (!String.IsNullOrEmpty(_base64ImgSrc))
            {
                await webInfoScreen.ExecuteScriptAsync("setBase64Image('" + _base64ImgSrc + "');");
                await webInfoScreen.ExecuteScriptAsync($"setCounterSeconds({45});");
                _base64ImgSrc = null;
            }
            if (currentInfoViewType == InfoViewTpye.InfoScreen)
            {
                string imagesString = JsonConvert.SerializeObject(webInfoImages, _jsonSerializerSettings);
                await webInfoScreen.ExecuteScriptAsync(
                    "setInfoScreenSettings(" + JsonConvert.SerializeObject(infoFormSettings, _jsonSerializerSettings) + ");" +
                    "setInfoScreenImages(" + imagesString + ");");
            }
        }

        /// <summary>
        /// Maps the virtual host webappimages.info to the background image folder, so the page can
        /// load the files named in webInfoImages. The browser accelerator keys follow the setting,
        /// and when they are on, page log entries are enabled through the DevTools Log domain and
        /// forwarded to the console.
        /// </summary>
        private async void webInfoScreen_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            try
            {
                if (this.webInfoScreen.CoreWebView2 != null)
                {
                    this.webInfoScreen.CoreWebView2.SetVirtualHostNameToFolderMapping("webappimages.info", GlobalVars.Setting.BackgroundImagePath, CoreWebView2HostResourceAccessKind.Allow);

                    this.webInfoScreen.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = GlobalVars.Setting.BrowserAcceleratorKeysEnabled;

                    if (GlobalVars.Setting.BrowserAcceleratorKeysEnabled)
                    {
                        webInfoScreen.CoreWebView2.GetDevToolsProtocolEventReceiver("Log.entryAdded").DevToolsProtocolEventReceived += FrmInfo_DevToolsProtocolEventReceived;
                        await webInfoScreen.CoreWebView2.CallDevToolsProtocolMethodAsync("Log.enable", "{}");
                    }
                }

            }
            catch (Exception ex)
            {
                privitix.classes.Log.LogError(ex, "frmInfo.webInfoScreen_CoreWebView2InitializationCompleted", true);
            }
        }

        /// <summary>
        /// Writes each DevTools log entry's JSON payload to the console, prefixed so it can be told
        /// apart from other output.
        /// </summary>
        private void FrmInfo_DevToolsProtocolEventReceived(object sender, CoreWebView2DevToolsProtocolEventReceivedEventArgs e)
        {

            if (e != null && e.ParameterObjectAsJson != null)
            {
                Console.WriteLine("WebInfoView:" + e.ParameterObjectAsJson);
            }
        }

        /// <summary>
        /// Fires once per AddScalingInfo call, because it stops itself after hiding the panel.
        /// </summary>
        private void timHideScalingInfo_Tick(object sender, EventArgs e)
        {
            pnlScalingInfo.Hide();
            timHideScalingInfo.Stop();
        }

        /// <summary>
        /// Names are matched against payment provider names by ShowPaymentProvider. InfoScreen is
        /// first, so it is the value 0 and the fallback when parsing fails.
        /// </summary>
        private enum InfoViewTpye
        {
            InfoScreen,
            Tip,
            ECredit
        }
    }
}
