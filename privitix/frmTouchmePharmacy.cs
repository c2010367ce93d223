/*
 * Creates the form's panels, grids, touch-button controls, card readers, timers and print
 * documents, sets their layout and appearance, and attaches their event handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Management;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using log4net;
using ICSharpCode.SharpZipLib.Zip;
using System.Configuration;
using privitix.classes;
using Infragistics.Win.UltraWinGrid;
using System.Threading;
using touchme;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using cardsandkeys.classes;
using Microsoft.Win32;

namespace privitix
{
  public partial class frmTouchMe : System.Windows.Forms.Form
  {
    /// <summary>
    /// Layout is suspended and BeginInit is called before any property is set, so each
    /// SuspendLayout or BeginInit here needs its matching ResumeLayout or EndInit at the end.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
      Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("", -1);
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
      Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
      Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand2 = new Infragistics.Win.UltraWinGrid.UltraGridBand("", -1);
      Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance34 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance35 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance36 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance37 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance38 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance39 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance40 = new Infragistics.Win.Appearance();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTouchMe));
      this.lblSum = new System.Windows.Forms.Label();
      this.txtPcs = new System.Windows.Forms.TextBox();
      this.lblCustomer = new System.Windows.Forms.Label();
      this.lblSupporting = new System.Windows.Forms.Label();
      this.pnlCustomer = new System.Windows.Forms.Panel();
      this.ucCardsAndKeys1 = new cardsandkeys.ucCardsAndKeys();
      this.prntCash = new System.Drawing.Printing.PrintDocument();
      this.txtFinalSum = new System.Windows.Forms.TextBox();
      this.lblHeader = new System.Windows.Forms.Label();
      this.timCED = new System.Timers.Timer();
      this.timClearDisplay = new System.Timers.Timer();
      this.prntAmount = new System.Drawing.Printing.PrintDocument();
      this.lblDescr = new System.Windows.Forms.Label();
      this.lblDisplay = new System.Windows.Forms.Label();
      this.timCheckHC150 = new System.Windows.Forms.Timer(this.components);
      this.lblToPay = new System.Windows.Forms.Label();
      this.ugtSell = new Infragistics.Win.UltraWinGrid.UltraGrid();
      this.ugPayments = new Infragistics.Win.UltraWinGrid.UltraGrid();
      this.timTransfer = new System.Windows.Forms.Timer(this.components);
      this.txtSFilter = new System.Windows.Forms.TextBox();
      this.pnlPayments = new System.Windows.Forms.Panel();
      this.uctmPayment = new touchme.uctouchme();
      this.pnlCat = new System.Windows.Forms.Panel();
      this.btnToggleMenuPayments = new System.Windows.Forms.Button();
      this.uctmCategories = new touchme.uctouchme();
      this.btnCancelPayment = new System.Windows.Forms.Button();
      this.wrkStock = new System.ComponentModel.BackgroundWorker();
      this.btnToggelugtSell = new System.Windows.Forms.Button();
      this.pnlBilling = new System.Windows.Forms.Panel();
      this.txtPax = new System.Windows.Forms.TextBox();
      this.lblPax = new System.Windows.Forms.Label();
      this.lblCustomerInfo = new System.Windows.Forms.Label();
      this.pbPMCash = new System.Windows.Forms.PictureBox();
      this.btnPMCancelPayment = new System.Windows.Forms.Button();
      this.txtPMGiven = new System.Windows.Forms.TextBox();
      this.lblPMGiven = new System.Windows.Forms.Label();
      this.lblPMTipValue = new System.Windows.Forms.Label();
      this.lblPMTipValueCaption = new System.Windows.Forms.Label();
      this.btnPrintBill = new System.Windows.Forms.Button();
      this.lblPMReturn = new System.Windows.Forms.Label();
      this.lblPMReturnCaption = new System.Windows.Forms.Label();
      this.lblPMToPayCaption = new System.Windows.Forms.Label();
      this.btnBill = new System.Windows.Forms.Button();
      this.txtPMTip = new System.Windows.Forms.TextBox();
      this.lblPMTipCaption = new System.Windows.Forms.Label();
      this.lblPMToPay = new System.Windows.Forms.Label();
      this.btnRequest = new System.Windows.Forms.Button();
      this.timMobile = new System.Windows.Forms.Timer(this.components);
      this.ucCashlessPayment = new cardsandkeys.ucCardsAndKeys();
      this.prntDayClose = new System.Drawing.Printing.PrintDocument();
      this.timTourDownLoad = new System.Windows.Forms.Timer(this.components);
      this.wrkTourData = new System.ComponentModel.BackgroundWorker();
      this.timLock = new System.Windows.Forms.Timer(this.components);
      this.ucCashlessPayment2 = new cardsandkeys.ucCardsAndKeys();
      this.ugMobileLog = new Infragistics.Win.UltraWinGrid.UltraGrid();
      this.timStartSelectTable = new System.Windows.Forms.Timer(this.components);
      this.pnlKioskStart = new System.Windows.Forms.Panel();
      this.btnKioskStart = new System.Windows.Forms.Button();
      this.pbKioskStart = new System.Windows.Forms.PictureBox();
      this.bindingSource1 = new System.Windows.Forms.BindingSource(this.components);
      this.timKioskLogin = new System.Timers.Timer();
      this.uctmFilterButtons = new touchme.uctouchme();
      this.ucDefaultPaymentAmounts = new touchme.uctouchme();
      this.uctmBillingButtons = new touchme.uctouchme();
      this.uctmCategoriesLevel3 = new touchme.uctouchme();
      this.ucNumbers = new touchme.uctouchme();
      this.ucTMTextBlock = new touchme.uctouchme();
      this.ucEGRebate = new touchme.uctouchme();
      this.ucButtons = new touchme.uctouchme();
      this.pnlKioskBooking = new System.Windows.Forms.Panel();
      this.pbKioskBooking = new System.Windows.Forms.PictureBox();
      this.ucKeyBoard = new touchme.uctouchme();
      this.timKioskBooking = new System.Timers.Timer();
      this.pnlCustomer.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.timCED)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.timClearDisplay)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ugtSell)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ugPayments)).BeginInit();
      this.pnlPayments.SuspendLayout();
      this.pnlCat.SuspendLayout();
      this.pnlBilling.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbPMCash)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ugMobileLog)).BeginInit();
      this.pnlKioskStart.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbKioskStart)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.timKioskLogin)).BeginInit();
      this.pnlKioskBooking.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbKioskBooking)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.timKioskBooking)).BeginInit();
      this.SuspendLayout();
      // 
      // lblSum
      // 
      this.lblSum.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lblSum.BackColor = System.Drawing.Color.Transparent;
      this.lblSum.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblSum.Location = new System.Drawing.Point(120, 0);
      this.lblSum.Name = "lblSum";
      this.lblSum.Size = new System.Drawing.Size(120, 40);
      this.lblSum.TabIndex = 4;
      this.lblSum.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // txtPcs
      // 
      this.txtPcs.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
      this.txtPcs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.txtPcs.Font = new System.Drawing.Font("Verdana", 15F);
      this.txtPcs.Location = new System.Drawing.Point(5, 5);
      this.txtPcs.MaxLength = 10;
      this.txtPcs.Name = "txtPcs";
      this.txtPcs.Size = new System.Drawing.Size(52, 32);
      this.txtPcs.TabIndex = 0;
      this.txtPcs.Text = "1";
      this.txtPcs.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.txtPcs.Click += new System.EventHandler(this.txtPcs_Click);
      this.txtPcs.TextChanged += new System.EventHandler(this.txtPcs_TextChanged);
      // 
      // lblCustomer
      // 
      this.lblCustomer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.lblCustomer.BackColor = System.Drawing.Color.Transparent;
      this.lblCustomer.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblCustomer.Location = new System.Drawing.Point(5, 3);
      this.lblCustomer.Name = "lblCustomer";
      this.lblCustomer.Size = new System.Drawing.Size(235, 38);
      this.lblCustomer.TabIndex = 8;
      this.lblCustomer.Text = "anonym";
      // 
      // lblSupporting
      // 
      this.lblSupporting.BackColor = System.Drawing.Color.Transparent;
      this.lblSupporting.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblSupporting.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
      this.lblSupporting.Location = new System.Drawing.Point(4, 3);
      this.lblSupporting.Name = "lblSupporting";
      this.lblSupporting.Size = new System.Drawing.Size(110, 40);
      this.lblSupporting.TabIndex = 10;
      this.lblSupporting.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // pnlCustomer
      // 
      this.pnlCustomer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pnlCustomer.Controls.Add(this.ucCardsAndKeys1);
      this.pnlCustomer.Controls.Add(this.lblCustomer);
      this.pnlCustomer.Location = new System.Drawing.Point(771, 8);
      this.pnlCustomer.Name = "pnlCustomer";
      this.pnlCustomer.Size = new System.Drawing.Size(245, 119);
      this.pnlCustomer.TabIndex = 13;
      // 
      // ucCardsAndKeys1
      // 
      this.ucCardsAndKeys1.AllowDayClose = true;
      this.ucCardsAndKeys1.Amount = new decimal(new int[] {
            0,
            0,
            0,
            0});
      this.ucCardsAndKeys1.BackColor = System.Drawing.Color.Snow;
      this.ucCardsAndKeys1.BarCode = "";
      this.ucCardsAndKeys1.CardName = null;
      this.ucCardsAndKeys1.CheckAmount = true;
      this.ucCardsAndKeys1.ComPort = ((short)(1));
      this.ucCardsAndKeys1.ConvertDecimalToHex = false;
      this.ucCardsAndKeys1.ConvertHexToDecimal = false;
      this.ucCardsAndKeys1.CustomerReceipt = null;
      this.ucCardsAndKeys1.detaillogging = false;
      this.ucCardsAndKeys1.EndOfDayText = null;
      this.ucCardsAndKeys1.Header = "26§§33§§0§§1§§121§§129§§-1§§";
      this.ucCardsAndKeys1.IDNR = "";
      this.ucCardsAndKeys1.InvoiceNr = ((long)(0));
      this.ucCardsAndKeys1.LengthString = ((short)(0));
      this.ucCardsAndKeys1.Line1 = "gourmet";
      this.ucCardsAndKeys1.Line2 = "bitte Karte";
      this.ucCardsAndKeys1.Location = new System.Drawing.Point(9, 33);
      this.ucCardsAndKeys1.LogPath = "";
      this.ucCardsAndKeys1.Margin = new System.Windows.Forms.Padding(2);
      this.ucCardsAndKeys1.maxAmount = 10000;
      this.ucCardsAndKeys1.MaxErrorCount = ((byte)(10));
      this.ucCardsAndKeys1.MerchantReceipt = null;
      this.ucCardsAndKeys1.minAmount = 0;
      this.ucCardsAndKeys1.Name = "ucCardsAndKeys1";
      this.ucCardsAndKeys1.OriginalTrxDate = new System.DateTime(((long)(0)));
      this.ucCardsAndKeys1.PassWord = "";
      this.ucCardsAndKeys1.PaymentResult = null;
      this.ucCardsAndKeys1.PepperCashRegisterNumber = ((ushort)(1));
      this.ucCardsAndKeys1.PepperCompany = "company";
      this.ucCardsAndKeys1.PepperLanguage = ((ushort)(1));
      this.ucCardsAndKeys1.PepperReceiptFormat = "25";
      this.ucCardsAndKeys1.PepperShop = "shop";
      this.ucCardsAndKeys1.PepperTerminalType = ((ushort)(0));
      this.ucCardsAndKeys1.Prefix = "";
      this.ucCardsAndKeys1.QuickMode = false;
      this.ucCardsAndKeys1.ReadSerial = false;
      this.ucCardsAndKeys1.ReferencingInvoiceNumber = "";
      this.ucCardsAndKeys1.ReverseSerial = true;
      this.ucCardsAndKeys1.Running = false;
      this.ucCardsAndKeys1.Section = "01";
      this.ucCardsAndKeys1.Setting = "9600,n,8,1";
      this.ucCardsAndKeys1.Size = new System.Drawing.Size(225, 69);
      this.ucCardsAndKeys1.StartString = ((short)(0));
      this.ucCardsAndKeys1.Suffix = "";
      this.ucCardsAndKeys1.TabIndex = 9;
      this.ucCardsAndKeys1.TerminalIP = "127.0.0.1";
      this.ucCardsAndKeys1.TerminalPort = 0;
      this.ucCardsAndKeys1.TimeOut = 20;
      this.ucCardsAndKeys1.TransformFrom2637Bit = false;
      this.ucCardsAndKeys1.TransformFrom26Bit = false;
      this.ucCardsAndKeys1.type = cardsandkeys.CardType.magnetcard;
      this.ucCardsAndKeys1.Visible = false;
      this.ucCardsAndKeys1.WaitMS = 100;
      this.ucCardsAndKeys1.IDNRChanged += new cardsandkeys.ucCardsAndKeys.IDNRChangedEventHandler(this.ucCardsAndKeys1_IDNRChanged_1);
      // 
      // prntCash
      // 
      this.prntCash.DocumentName = "Kassaabschluss";
      this.prntCash.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.prntCash_PrintPage);
      // 
      // txtFinalSum
      // 
      this.txtFinalSum.Font = new System.Drawing.Font("Verdana", 15.75F, System.Drawing.FontStyle.Bold);
      this.txtFinalSum.Location = new System.Drawing.Point(146, 5);
      this.txtFinalSum.Name = "txtFinalSum";
      this.txtFinalSum.Size = new System.Drawing.Size(240, 33);
      this.txtFinalSum.TabIndex = 16;
      this.txtFinalSum.Text = "0,00";
      this.txtFinalSum.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.txtFinalSum.Visible = false;
      this.txtFinalSum.DoubleClick += new System.EventHandler(this.txtFinalSum_DoubleClick);
      // 
      // lblHeader
      // 
      this.lblHeader.Font = new System.Drawing.Font("Verdana", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblHeader.Location = new System.Drawing.Point(0, 0);
      this.lblHeader.Name = "lblHeader";
      this.lblHeader.Size = new System.Drawing.Size(392, 48);
      this.lblHeader.TabIndex = 20;
      this.lblHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // timCED
      // 
      this.timCED.Interval = 60000;
      this.timCED.SynchronizingObject = this;
      // 
      // timClearDisplay
      // 
      this.timClearDisplay.Interval = 5000;
      this.timClearDisplay.SynchronizingObject = this;
      // 
      // prntAmount
      // 
      this.prntAmount.DocumentName = "Buchungsbeleg";
      this.prntAmount.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
      // 
      // lblDescr
      // 
      this.lblDescr.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
      this.lblDescr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.lblDescr.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblDescr.Location = new System.Drawing.Point(0, 0);
      this.lblDescr.Name = "lblDescr";
      this.lblDescr.Size = new System.Drawing.Size(760, 1);
      this.lblDescr.TabIndex = 21;
      this.lblDescr.Text = "Die Rechnung wird verbucht. Bitte warten Sie einen Augenblick";
      this.lblDescr.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.lblDescr.Visible = false;
      // 
      // lblDisplay
      // 
      this.lblDisplay.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.lblDisplay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.lblDisplay.Location = new System.Drawing.Point(392, 3);
      this.lblDisplay.Name = "lblDisplay";
      this.lblDisplay.Size = new System.Drawing.Size(210, 40);
      this.lblDisplay.TabIndex = 22;
      this.lblDisplay.Visible = false;
      this.lblDisplay.Click += new System.EventHandler(this.lblDisplay_Click);
      // 
      // timCheckHC150
      // 
      this.timCheckHC150.Interval = 3600000;
      this.timCheckHC150.Tick += new System.EventHandler(this.timCheckHC150_Tick);
      // 
      // lblToPay
      // 
      this.lblToPay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lblToPay.BackColor = System.Drawing.Color.Transparent;
      this.lblToPay.Font = new System.Drawing.Font("Verdana", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblToPay.Location = new System.Drawing.Point(120, 40);
      this.lblToPay.Name = "lblToPay";
      this.lblToPay.Size = new System.Drawing.Size(120, 40);
      this.lblToPay.TabIndex = 28;
      this.lblToPay.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // ugtSell
      // 
      appearance1.BackColor = System.Drawing.SystemColors.Window;
      appearance1.BorderColor = System.Drawing.Color.White;
      appearance1.ForeColor = System.Drawing.Color.Blue;
      this.ugtSell.DisplayLayout.Appearance = appearance1;
      appearance2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
      ultraGridBand1.Header.Appearance = appearance2;
      ultraGridBand1.HeaderVisible = true;
      this.ugtSell.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
      appearance3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
      appearance3.ForeColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
      this.ugtSell.DisplayLayout.CaptionAppearance = appearance3;
      appearance4.BackColor = System.Drawing.SystemColors.ActiveBorder;
      appearance4.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
      appearance4.BorderColor = System.Drawing.SystemColors.Window;
      this.ugtSell.DisplayLayout.GroupByBox.Appearance = appearance4;
      appearance5.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ugtSell.DisplayLayout.GroupByBox.BandLabelAppearance = appearance5;
      this.ugtSell.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
      appearance6.BackColor = System.Drawing.SystemColors.ControlLightLight;
      appearance6.BackColor2 = System.Drawing.SystemColors.Control;
      appearance6.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance6.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ugtSell.DisplayLayout.GroupByBox.PromptAppearance = appearance6;
      this.ugtSell.DisplayLayout.MaxColScrollRegions = 1;
      this.ugtSell.DisplayLayout.MaxRowScrollRegions = 1;
      appearance7.BackColor = System.Drawing.SystemColors.Window;
      appearance7.ForeColor = System.Drawing.SystemColors.ControlText;
      this.ugtSell.DisplayLayout.Override.ActiveCellAppearance = appearance7;
      appearance8.BackColor = System.Drawing.SystemColors.Highlight;
      appearance8.ForeColor = System.Drawing.SystemColors.HighlightText;
      this.ugtSell.DisplayLayout.Override.ActiveRowAppearance = appearance8;
      this.ugtSell.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
      this.ugtSell.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
      appearance9.BackColor = System.Drawing.SystemColors.Window;
      this.ugtSell.DisplayLayout.Override.CardAreaAppearance = appearance9;
      appearance10.BorderColor = System.Drawing.Color.Silver;
      appearance10.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
      this.ugtSell.DisplayLayout.Override.CellAppearance = appearance10;
      this.ugtSell.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
      this.ugtSell.DisplayLayout.Override.CellPadding = 0;
      appearance11.BackColor = System.Drawing.SystemColors.Control;
      appearance11.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance11.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
      appearance11.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance11.BorderColor = System.Drawing.SystemColors.Window;
      this.ugtSell.DisplayLayout.Override.GroupByRowAppearance = appearance11;
      appearance12.TextHAlignAsString = "Left";
      this.ugtSell.DisplayLayout.Override.HeaderAppearance = appearance12;
      this.ugtSell.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
      this.ugtSell.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
      appearance13.BackColor = System.Drawing.SystemColors.Window;
      appearance13.BorderColor = System.Drawing.Color.Silver;
      this.ugtSell.DisplayLayout.Override.RowAppearance = appearance13;
      this.ugtSell.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
      appearance14.BackColor = System.Drawing.SystemColors.ControlLight;
      this.ugtSell.DisplayLayout.Override.TemplateAddRowAppearance = appearance14;
      this.ugtSell.DisplayLayout.Scrollbars = Infragistics.Win.UltraWinGrid.Scrollbars.None;
      this.ugtSell.Font = new System.Drawing.Font("Verdana", 12F);
      this.ugtSell.Location = new System.Drawing.Point(775, 205);
      this.ugtSell.Name = "ugtSell";
      this.ugtSell.Size = new System.Drawing.Size(248, 192);
      this.ugtSell.TabIndex = 30;
      this.ugtSell.AfterCellUpdate += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.ugtSell_AfterCellUpdate);
      this.ugtSell.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugtSell_InitializeLayout);
      this.ugtSell.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.ugtSell_InitializeRow);
      this.ugtSell.ClickCellButton += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.ugtSell_ClickCellButton);
      this.ugtSell.BeforeCellUpdate += new Infragistics.Win.UltraWinGrid.BeforeCellUpdateEventHandler(this.ugtSell_BeforeCellUpdate);
      this.ugtSell.ClickCell += new Infragistics.Win.UltraWinGrid.ClickCellEventHandler(this.ugtSell_ClickCell);
      this.ugtSell.Click += new System.EventHandler(this.ugtSell_Click);
      this.ugtSell.Leave += new System.EventHandler(this.ugtSell_Leave);
      this.ugtSell.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ugtSell_MouseDown);
      // 
      // ugPayments
      // 
      this.ugPayments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      appearance15.BackColor = System.Drawing.SystemColors.Window;
      appearance15.BorderColor = System.Drawing.SystemColors.InactiveCaption;
      this.ugPayments.DisplayLayout.Appearance = appearance15;
      this.ugPayments.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
      this.ugPayments.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
      appearance16.BackColor = System.Drawing.SystemColors.ActiveBorder;
      appearance16.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance16.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
      appearance16.BorderColor = System.Drawing.SystemColors.Window;
      this.ugPayments.DisplayLayout.GroupByBox.Appearance = appearance16;
      appearance17.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ugPayments.DisplayLayout.GroupByBox.BandLabelAppearance = appearance17;
      this.ugPayments.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
      appearance18.BackColor = System.Drawing.SystemColors.ControlLightLight;
      appearance18.BackColor2 = System.Drawing.SystemColors.Control;
      appearance18.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance18.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ugPayments.DisplayLayout.GroupByBox.PromptAppearance = appearance18;
      this.ugPayments.DisplayLayout.MaxColScrollRegions = 1;
      this.ugPayments.DisplayLayout.MaxRowScrollRegions = 1;
      appearance19.BackColor = System.Drawing.SystemColors.Window;
      appearance19.ForeColor = System.Drawing.SystemColors.ControlText;
      this.ugPayments.DisplayLayout.Override.ActiveCellAppearance = appearance19;
      appearance20.BackColor = System.Drawing.SystemColors.Highlight;
      appearance20.ForeColor = System.Drawing.SystemColors.HighlightText;
      this.ugPayments.DisplayLayout.Override.ActiveRowAppearance = appearance20;
      this.ugPayments.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
      this.ugPayments.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
      appearance21.BackColor = System.Drawing.SystemColors.Window;
      this.ugPayments.DisplayLayout.Override.CardAreaAppearance = appearance21;
      appearance22.BorderColor = System.Drawing.Color.Silver;
      appearance22.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
      this.ugPayments.DisplayLayout.Override.CellAppearance = appearance22;
      this.ugPayments.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
      this.ugPayments.DisplayLayout.Override.CellPadding = 0;
      appearance23.BackColor = System.Drawing.SystemColors.Control;
      appearance23.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance23.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
      appearance23.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance23.BorderColor = System.Drawing.SystemColors.Window;
      this.ugPayments.DisplayLayout.Override.GroupByRowAppearance = appearance23;
      appearance24.TextHAlignAsString = "Left";
      this.ugPayments.DisplayLayout.Override.HeaderAppearance = appearance24;
      this.ugPayments.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
      this.ugPayments.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
      appearance25.BackColor = System.Drawing.SystemColors.Window;
      appearance25.BorderColor = System.Drawing.Color.Silver;
      this.ugPayments.DisplayLayout.Override.RowAppearance = appearance25;
      this.ugPayments.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
      appearance26.BackColor = System.Drawing.SystemColors.ControlLight;
      this.ugPayments.DisplayLayout.Override.TemplateAddRowAppearance = appearance26;
      this.ugPayments.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
      this.ugPayments.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
      this.ugPayments.Location = new System.Drawing.Point(3, 86);
      this.ugPayments.Name = "ugPayments";
      this.ugPayments.Size = new System.Drawing.Size(237, 60);
      this.ugPayments.TabIndex = 31;
      this.ugPayments.UpdateMode = Infragistics.Win.UltraWinGrid.UpdateMode.OnCellChangeOrLostFocus;
      this.ugPayments.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugPayments_InitializeLayout);
      this.ugPayments.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.ugPayments_CellChange);
      this.ugPayments.ClickCellButton += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.ugPayments_ClickCellButton);
      this.ugPayments.ClickCell += new Infragistics.Win.UltraWinGrid.ClickCellEventHandler(this.ugPayments_ClickCell);
      // 
      // timTransfer
      // 
      this.timTransfer.Interval = 60000;
      this.timTransfer.Tick += new System.EventHandler(this.timTransfer_Tick);
      // 
      // txtSFilter
      // 
      this.txtSFilter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.txtSFilter.Font = new System.Drawing.Font("Verdana", 18F);
      this.txtSFilter.Location = new System.Drawing.Point(63, 5);
      this.txtSFilter.MaxLength = 10;
      this.txtSFilter.Name = "txtSFilter";
      this.txtSFilter.Size = new System.Drawing.Size(96, 37);
      this.txtSFilter.TabIndex = 32;
      this.txtSFilter.Text = "suche...";
      this.txtSFilter.Click += new System.EventHandler(this.txtSFilter_Click);
      this.txtSFilter.TextChanged += new System.EventHandler(this.txtSFilter_TextChanged);
      this.txtSFilter.Enter += new System.EventHandler(this.txtSFilter_Enter);
      this.txtSFilter.Leave += new System.EventHandler(this.txtSFilter_Leave);
      // 
      // pnlPayments
      // 
      this.pnlPayments.Controls.Add(this.lblSupporting);
      this.pnlPayments.Controls.Add(this.lblSum);
      this.pnlPayments.Controls.Add(this.lblToPay);
      this.pnlPayments.Controls.Add(this.ugPayments);
      this.pnlPayments.Controls.Add(this.uctmPayment);
      this.pnlPayments.Location = new System.Drawing.Point(766, 402);
      this.pnlPayments.Name = "pnlPayments";
      this.pnlPayments.Size = new System.Drawing.Size(246, 324);
      this.pnlPayments.TabIndex = 36;
      // 
      // uctmPayment
      // 
      this.uctmPayment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.uctmPayment.BackColor = System.Drawing.Color.Transparent;
      this.uctmPayment.BorderAfterClicked = false;
      this.uctmPayment.ButtonFont = new System.Drawing.Font("Verdana", 12F);
      this.uctmPayment.ButtonForeColor = System.Drawing.Color.White;
      this.uctmPayment.CloseButton = false;
      this.uctmPayment.Columns = ((short)(2));
      this.uctmPayment.ForeColorSub = System.Drawing.Color.White;
      this.uctmPayment.Gap = -1;
      this.uctmPayment.HeaderCaption = "";
      this.uctmPayment.ImageFolder = "";
      this.uctmPayment.Location = new System.Drawing.Point(3, 152);
      this.uctmPayment.MaxFields = 40;
      this.uctmPayment.MaxPosition = 0;
      this.uctmPayment.MouseDownColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
      this.uctmPayment.MouseEvents = true;
      this.uctmPayment.MouseLeaveColor = System.Drawing.Color.Snow;
      this.uctmPayment.MouseUpColor = System.Drawing.Color.Snow;
      this.uctmPayment.Name = "uctmPayment";
      this.uctmPayment.Page = ((short)(0));
      this.uctmPayment.RelativeImageHeigt = 80;
      this.uctmPayment.Rows = ((short)(2));
      this.uctmPayment.Size = new System.Drawing.Size(240, 80);
      this.uctmPayment.TabIndex = 11;
      this.uctmPayment.TouchCounter = false;
      this.uctmPayment.Triangle = 5;
      this.uctmPayment.Visible = false;
      this.uctmPayment.Clicked += new touchme.uctouchme.ClickedEventHandler(this.uctmPayment_Clicked);
      // 
      // pnlCat
      // 
      this.pnlCat.Controls.Add(this.btnToggleMenuPayments);
      this.pnlCat.Controls.Add(this.txtSFilter);
      this.pnlCat.Controls.Add(this.uctmCategories);
      this.pnlCat.Controls.Add(this.txtPcs);
      this.pnlCat.Location = new System.Drawing.Point(0, 50);
      this.pnlCat.Name = "pnlCat";
      this.pnlCat.Size = new System.Drawing.Size(162, 678);
      this.pnlCat.TabIndex = 37;
      // 
      // btnToggleMenuPayments
      // 
      this.btnToggleMenuPayments.Location = new System.Drawing.Point(5, 6);
      this.btnToggleMenuPayments.Name = "btnToggleMenuPayments";
      this.btnToggleMenuPayments.Size = new System.Drawing.Size(154, 31);
      this.btnToggleMenuPayments.TabIndex = 50;
      this.btnToggleMenuPayments.Text = "0/0,00";
      this.btnToggleMenuPayments.UseVisualStyleBackColor = true;
      this.btnToggleMenuPayments.Visible = false;
      this.btnToggleMenuPayments.Click += new System.EventHandler(this.btnToggleMenuPayments_Click);
      // 
      // uctmCategories
      // 
      this.uctmCategories.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
      this.uctmCategories.BorderAfterClicked = false;
      this.uctmCategories.ButtonFont = new System.Drawing.Font("Verdana", 20.25F, System.Drawing.FontStyle.Bold);
      this.uctmCategories.ButtonForeColor = System.Drawing.Color.White;
      this.uctmCategories.CloseButton = false;
      this.uctmCategories.Columns = ((short)(1));
      this.uctmCategories.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.uctmCategories.ForeColorSub = System.Drawing.Color.White;
      this.uctmCategories.Gap = -1;
      this.uctmCategories.HeaderCaption = "";
      this.uctmCategories.ImageFolder = "";
      this.uctmCategories.Location = new System.Drawing.Point(0, 45);
      this.uctmCategories.MaxFields = 50;
      this.uctmCategories.MaxPosition = 0;
      this.uctmCategories.MouseDownColor = System.Drawing.Color.Gray;
      this.uctmCategories.MouseEvents = true;
      this.uctmCategories.MouseLeaveColor = System.Drawing.Color.Gray;
      this.uctmCategories.MouseUpColor = System.Drawing.Color.Gray;
      this.uctmCategories.Name = "uctmCategories";
      this.uctmCategories.Page = ((short)(0));
      this.uctmCategories.RelativeImageHeigt = 80;
      this.uctmCategories.Rows = ((short)(0));
      this.uctmCategories.Size = new System.Drawing.Size(159, 628);
      this.uctmCategories.TabIndex = 0;
      this.uctmCategories.TouchCounter = false;
      this.uctmCategories.Triangle = 0;
      this.uctmCategories.Clicked += new touchme.uctouchme.ClickedEventHandler(this.uctmCategories_Clicked);
      // 
      // btnCancelPayment
      // 
      this.btnCancelPayment.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
      this.btnCancelPayment.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnCancelPayment.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.btnCancelPayment.ForeColor = System.Drawing.Color.White;
      this.btnCancelPayment.Location = new System.Drawing.Point(589, 104);
      this.btnCancelPayment.Name = "btnCancelPayment";
      this.btnCancelPayment.Size = new System.Drawing.Size(123, 40);
      this.btnCancelPayment.TabIndex = 40;
      this.btnCancelPayment.Text = "&Zahlung Abbrechen";
      this.btnCancelPayment.UseVisualStyleBackColor = false;
      this.btnCancelPayment.Visible = false;
      this.btnCancelPayment.Click += new System.EventHandler(this.btnCancelPayment_Click);
      // 
      // wrkStock
      // 
      this.wrkStock.DoWork += new System.ComponentModel.DoWorkEventHandler(this.wrkStock_DoWork);
      // 
      // btnToggelugtSell
      // 
      this.btnToggelugtSell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
      this.btnToggelugtSell.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnToggelugtSell.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.btnToggelugtSell.ForeColor = System.Drawing.Color.White;
      this.btnToggelugtSell.Location = new System.Drawing.Point(129, -1);
      this.btnToggelugtSell.Name = "btnToggelugtSell";
      this.btnToggelugtSell.Size = new System.Drawing.Size(50, 50);
      this.btnToggelugtSell.TabIndex = 42;
      this.btnToggelugtSell.Text = "==>";
      this.btnToggelugtSell.UseVisualStyleBackColor = false;
      this.btnToggelugtSell.Visible = false;
      this.btnToggelugtSell.Click += new System.EventHandler(this.btnToggelugtSell_Click);
      // 
      // pnlBilling
      // 
      this.pnlBilling.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
      this.pnlBilling.Controls.Add(this.txtPax);
      this.pnlBilling.Controls.Add(this.lblPax);
      this.pnlBilling.Controls.Add(this.lblCustomerInfo);
      this.pnlBilling.Controls.Add(this.pbPMCash);
      this.pnlBilling.Controls.Add(this.btnPMCancelPayment);
      this.pnlBilling.Controls.Add(this.txtPMGiven);
      this.pnlBilling.Controls.Add(this.lblPMGiven);
      this.pnlBilling.Controls.Add(this.lblPMTipValue);
      this.pnlBilling.Controls.Add(this.lblPMTipValueCaption);
      this.pnlBilling.Controls.Add(this.btnPrintBill);
      this.pnlBilling.Controls.Add(this.lblPMReturn);
      this.pnlBilling.Controls.Add(this.lblPMReturnCaption);
      this.pnlBilling.Controls.Add(this.lblPMToPayCaption);
      this.pnlBilling.Controls.Add(this.btnBill);
      this.pnlBilling.Controls.Add(this.txtPMTip);
      this.pnlBilling.Controls.Add(this.lblPMTipCaption);
      this.pnlBilling.Controls.Add(this.lblPMToPay);
      this.pnlBilling.Location = new System.Drawing.Point(185, 405);
      this.pnlBilling.Name = "pnlBilling";
      this.pnlBilling.Size = new System.Drawing.Size(557, 314);
      this.pnlBilling.TabIndex = 48;
      this.pnlBilling.Visible = false;
      // 
      // txtPax
      // 
      this.txtPax.AcceptsTab = true;
      this.txtPax.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.txtPax.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.txtPax.Location = new System.Drawing.Point(399, 22);
      this.txtPax.Name = "txtPax";
      this.txtPax.Size = new System.Drawing.Size(152, 21);
      this.txtPax.TabIndex = 16;
      this.txtPax.Text = "0";
      this.txtPax.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.txtPax.Click += new System.EventHandler(this.txtPax_Click);
      // 
      // lblPax
      // 
      this.lblPax.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblPax.Location = new System.Drawing.Point(4, 24);
      this.lblPax.Name = "lblPax";
      this.lblPax.Size = new System.Drawing.Size(365, 21);
      this.lblPax.TabIndex = 15;
      this.lblPax.Text = "Pax";
      this.lblPax.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // lblCustomerInfo
      // 
      this.lblCustomerInfo.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblCustomerInfo.Location = new System.Drawing.Point(1, 83);
      this.lblCustomerInfo.Name = "lblCustomerInfo";
      this.lblCustomerInfo.Size = new System.Drawing.Size(368, 24);
      this.lblCustomerInfo.TabIndex = 14;
      this.lblCustomerInfo.Text = "Kundeninfo";
      this.lblCustomerInfo.TextAlign = System.Drawing.ContentAlignment.TopRight;
      this.lblCustomerInfo.Visible = false;
      // 
      // pbPMCash
      // 
      this.pbPMCash.Location = new System.Drawing.Point(51, 29);
      this.pbPMCash.Name = "pbPMCash";
      this.pbPMCash.Size = new System.Drawing.Size(100, 50);
      this.pbPMCash.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pbPMCash.TabIndex = 13;
      this.pbPMCash.TabStop = false;
      // 
      // btnPMCancelPayment
      // 
      this.btnPMCancelPayment.Location = new System.Drawing.Point(171, 120);
      this.btnPMCancelPayment.Name = "btnPMCancelPayment";
      this.btnPMCancelPayment.Size = new System.Drawing.Size(75, 23);
      this.btnPMCancelPayment.TabIndex = 12;
      this.btnPMCancelPayment.Text = "X";
      this.btnPMCancelPayment.UseVisualStyleBackColor = true;
      this.btnPMCancelPayment.Click += new System.EventHandler(this.btnPMCancelPayment_Click);
      // 
      // txtPMGiven
      // 
      this.txtPMGiven.AcceptsTab = true;
      this.txtPMGiven.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.txtPMGiven.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.txtPMGiven.Location = new System.Drawing.Point(371, 146);
      this.txtPMGiven.Name = "txtPMGiven";
      this.txtPMGiven.Size = new System.Drawing.Size(182, 21);
      this.txtPMGiven.TabIndex = 11;
      this.txtPMGiven.Text = "0,00";
      this.txtPMGiven.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.txtPMGiven.Click += new System.EventHandler(this.txtPMGiven_Click);
      this.txtPMGiven.TextChanged += new System.EventHandler(this.txtPMGiven_TextChanged);
      // 
      // lblPMGiven
      // 
      this.lblPMGiven.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblPMGiven.Location = new System.Drawing.Point(4, 146);
      this.lblPMGiven.Name = "lblPMGiven";
      this.lblPMGiven.Size = new System.Drawing.Size(365, 21);
      this.lblPMGiven.TabIndex = 10;
      this.lblPMGiven.Text = "Gegeben";
      this.lblPMGiven.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // lblPMTipValue
      // 
      this.lblPMTipValue.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblPMTipValue.Location = new System.Drawing.Point(367, 225);
      this.lblPMTipValue.Name = "lblPMTipValue";
      this.lblPMTipValue.Size = new System.Drawing.Size(184, 27);
      this.lblPMTipValue.TabIndex = 9;
      this.lblPMTipValue.Text = "0,00";
      this.lblPMTipValue.TextAlign = System.Drawing.ContentAlignment.TopRight;
      this.lblPMTipValue.Visible = false;
      // 
      // lblPMTipValueCaption
      // 
      this.lblPMTipValueCaption.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblPMTipValueCaption.Location = new System.Drawing.Point(96, 232);
      this.lblPMTipValueCaption.Name = "lblPMTipValueCaption";
      this.lblPMTipValueCaption.Size = new System.Drawing.Size(266, 21);
      this.lblPMTipValueCaption.TabIndex = 8;
      this.lblPMTipValueCaption.Text = "Tip";
      this.lblPMTipValueCaption.TextAlign = System.Drawing.ContentAlignment.TopRight;
      this.lblPMTipValueCaption.Visible = false;
      // 
      // btnPrintBill
      // 
      this.btnPrintBill.Location = new System.Drawing.Point(0, 260);
      this.btnPrintBill.Name = "btnPrintBill";
      this.btnPrintBill.Size = new System.Drawing.Size(71, 51);
      this.btnPrintBill.TabIndex = 7;
      this.btnPrintBill.Text = "drucken + abschließen";
      this.btnPrintBill.UseVisualStyleBackColor = true;
      this.btnPrintBill.Click += new System.EventHandler(this.btnPrintBill_Click);
      // 
      // lblPMReturn
      // 
      this.lblPMReturn.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblPMReturn.Location = new System.Drawing.Point(369, 171);
      this.lblPMReturn.Name = "lblPMReturn";
      this.lblPMReturn.Size = new System.Drawing.Size(184, 27);
      this.lblPMReturn.TabIndex = 6;
      this.lblPMReturn.Text = "0,00";
      this.lblPMReturn.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // lblPMReturnCaption
      // 
      this.lblPMReturnCaption.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblPMReturnCaption.Location = new System.Drawing.Point(97, 171);
      this.lblPMReturnCaption.Name = "lblPMReturnCaption";
      this.lblPMReturnCaption.Size = new System.Drawing.Size(266, 27);
      this.lblPMReturnCaption.TabIndex = 5;
      this.lblPMReturnCaption.Text = "Retour";
      this.lblPMReturnCaption.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // lblPMToPayCaption
      // 
      this.lblPMToPayCaption.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblPMToPayCaption.Location = new System.Drawing.Point(4, 3);
      this.lblPMToPayCaption.Name = "lblPMToPayCaption";
      this.lblPMToPayCaption.Size = new System.Drawing.Size(368, 24);
      this.lblPMToPayCaption.TabIndex = 4;
      this.lblPMToPayCaption.Text = "Summe";
      this.lblPMToPayCaption.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // btnBill
      // 
      this.btnBill.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.btnBill.Location = new System.Drawing.Point(87, 256);
      this.btnBill.Name = "btnBill";
      this.btnBill.Size = new System.Drawing.Size(220, 51);
      this.btnBill.TabIndex = 3;
      this.btnBill.Text = "Rechnung abschließen";
      this.btnBill.UseVisualStyleBackColor = true;
      this.btnBill.Click += new System.EventHandler(this.btnBill_Click);
      // 
      // txtPMTip
      // 
      this.txtPMTip.AcceptsTab = true;
      this.txtPMTip.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.txtPMTip.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.txtPMTip.Location = new System.Drawing.Point(369, 201);
      this.txtPMTip.Name = "txtPMTip";
      this.txtPMTip.Size = new System.Drawing.Size(182, 21);
      this.txtPMTip.TabIndex = 2;
      this.txtPMTip.Text = "0,00";
      this.txtPMTip.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.txtPMTip.Visible = false;
      this.txtPMTip.Click += new System.EventHandler(this.txtPMTip_Click);
      this.txtPMTip.TextChanged += new System.EventHandler(this.txtPMTip_TextChanged);
      // 
      // lblPMTipCaption
      // 
      this.lblPMTipCaption.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblPMTipCaption.Location = new System.Drawing.Point(2, 201);
      this.lblPMTipCaption.Name = "lblPMTipCaption";
      this.lblPMTipCaption.Size = new System.Drawing.Size(365, 21);
      this.lblPMTipCaption.TabIndex = 1;
      this.lblPMTipCaption.Text = "Summe + Tip";
      this.lblPMTipCaption.TextAlign = System.Drawing.ContentAlignment.TopRight;
      this.lblPMTipCaption.Visible = false;
      // 
      // lblPMToPay
      // 
      this.lblPMToPay.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblPMToPay.Location = new System.Drawing.Point(370, 0);
      this.lblPMToPay.Name = "lblPMToPay";
      this.lblPMToPay.Size = new System.Drawing.Size(182, 24);
      this.lblPMToPay.TabIndex = 0;
      this.lblPMToPay.Text = "0,00";
      this.lblPMToPay.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // btnRequest
      // 
      this.btnRequest.Location = new System.Drawing.Point(465, 205);
      this.btnRequest.Name = "btnRequest";
      this.btnRequest.Size = new System.Drawing.Size(277, 23);
      this.btnRequest.TabIndex = 15;
      this.btnRequest.Text = "Auftragsdaten";
      this.btnRequest.UseVisualStyleBackColor = true;
      this.btnRequest.Visible = false;
      this.btnRequest.Click += new System.EventHandler(this.btnRequest_Click);
      // 
      // timMobile
      // 
      this.timMobile.Interval = 5000;
      this.timMobile.Tick += new System.EventHandler(this.timMobile_Tick);
      // 
      // ucCashlessPayment
      // 
      this.ucCashlessPayment.AllowDayClose = true;
      this.ucCashlessPayment.Amount = new decimal(new int[] {
            0,
            0,
            0,
            0});
      this.ucCashlessPayment.BackColor = System.Drawing.Color.Snow;
      this.ucCashlessPayment.BarCode = "";
      this.ucCashlessPayment.CardName = null;
      this.ucCashlessPayment.CheckAmount = true;
      this.ucCashlessPayment.ComPort = ((short)(1));
      this.ucCashlessPayment.ConvertDecimalToHex = false;
      this.ucCashlessPayment.ConvertHexToDecimal = false;
      this.ucCashlessPayment.CustomerReceipt = null;
      this.ucCashlessPayment.detaillogging = false;
      this.ucCashlessPayment.EndOfDayText = null;
      this.ucCashlessPayment.Header = "26§§33§§0§§1§§121§§129§§-1§§";
      this.ucCashlessPayment.IDNR = "";
      this.ucCashlessPayment.InvoiceNr = ((long)(0));
      this.ucCashlessPayment.LengthString = ((short)(0));
      this.ucCashlessPayment.Line1 = "gourmet";
      this.ucCashlessPayment.Line2 = "bitte Karte";
      this.ucCashlessPayment.Location = new System.Drawing.Point(589, 133);
      this.ucCashlessPayment.LogPath = "";
      this.ucCashlessPayment.Margin = new System.Windows.Forms.Padding(2);
      this.ucCashlessPayment.maxAmount = 10000;
      this.ucCashlessPayment.MaxErrorCount = ((byte)(10));
      this.ucCashlessPayment.MerchantReceipt = null;
      this.ucCashlessPayment.minAmount = 0;
      this.ucCashlessPayment.Name = "ucCashlessPayment";
      this.ucCashlessPayment.OriginalTrxDate = new System.DateTime(((long)(0)));
      this.ucCashlessPayment.PassWord = "";
      this.ucCashlessPayment.PaymentResult = null;
      this.ucCashlessPayment.PepperCashRegisterNumber = ((ushort)(1));
      this.ucCashlessPayment.PepperCompany = "company";
      this.ucCashlessPayment.PepperLanguage = ((ushort)(1));
      this.ucCashlessPayment.PepperReceiptFormat = "25";
      this.ucCashlessPayment.PepperShop = "shop";
      this.ucCashlessPayment.PepperTerminalType = ((ushort)(0));
      this.ucCashlessPayment.Prefix = "";
      this.ucCashlessPayment.QuickMode = false;
      this.ucCashlessPayment.ReadSerial = false;
      this.ucCashlessPayment.ReferencingInvoiceNumber = "";
      this.ucCashlessPayment.ReverseSerial = true;
      this.ucCashlessPayment.Running = false;
      this.ucCashlessPayment.Section = "01";
      this.ucCashlessPayment.Setting = "9600,n,8,1";
      this.ucCashlessPayment.Size = new System.Drawing.Size(171, 54);
      this.ucCashlessPayment.StartString = ((short)(0));
      this.ucCashlessPayment.Suffix = "";
      this.ucCashlessPayment.TabIndex = 50;
      this.ucCashlessPayment.TerminalIP = "127.0.0.1";
      this.ucCashlessPayment.TerminalPort = 0;
      this.ucCashlessPayment.TimeOut = 20;
      this.ucCashlessPayment.TransformFrom2637Bit = false;
      this.ucCashlessPayment.TransformFrom26Bit = false;
      this.ucCashlessPayment.type = cardsandkeys.CardType.magnetcard;
      this.ucCashlessPayment.Visible = false;
      this.ucCashlessPayment.WaitMS = 100;
      this.ucCashlessPayment.IDNRChanged += new cardsandkeys.ucCardsAndKeys.IDNRChangedEventHandler(this.ucCashlessPayment_IDNRChanged);
      // 
      // prntDayClose
      // 
      this.prntDayClose.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.prntDayClose_PrintPage);
      // 
      // timTourDownLoad
      // 
      this.timTourDownLoad.Tick += new System.EventHandler(this.timTourDownLoad_Tick);
      // 
      // wrkTourData
      // 
      this.wrkTourData.DoWork += new System.ComponentModel.DoWorkEventHandler(this.wrkTourData_DoWork);
      // 
      // timLock
      // 
      this.timLock.Tick += new System.EventHandler(this.timLock_Tick);
      // 
      // ucCashlessPayment2
      // 
      this.ucCashlessPayment2.AllowDayClose = true;
      this.ucCashlessPayment2.Amount = new decimal(new int[] {
            0,
            0,
            0,
            0});
      this.ucCashlessPayment2.BackColor = System.Drawing.Color.Snow;
      this.ucCashlessPayment2.BarCode = "";
      this.ucCashlessPayment2.CardName = null;
      this.ucCashlessPayment2.CheckAmount = true;
      this.ucCashlessPayment2.ComPort = ((short)(1));
      this.ucCashlessPayment2.ConvertDecimalToHex = false;
      this.ucCashlessPayment2.ConvertHexToDecimal = false;
      this.ucCashlessPayment2.CustomerReceipt = null;
      this.ucCashlessPayment2.detaillogging = false;
      this.ucCashlessPayment2.EndOfDayText = null;
      this.ucCashlessPayment2.Header = "26§§33§§0§§1§§121§§129§§-1§§";
      this.ucCashlessPayment2.IDNR = "";
      this.ucCashlessPayment2.InvoiceNr = ((long)(0));
      this.ucCashlessPayment2.LengthString = ((short)(0));
      this.ucCashlessPayment2.Line1 = "gourmet";
      this.ucCashlessPayment2.Line2 = "bitte Karte";
      this.ucCashlessPayment2.Location = new System.Drawing.Point(589, 199);
      this.ucCashlessPayment2.LogPath = "";
      this.ucCashlessPayment2.Margin = new System.Windows.Forms.Padding(2);
      this.ucCashlessPayment2.maxAmount = 10000;
      this.ucCashlessPayment2.MaxErrorCount = ((byte)(10));
      this.ucCashlessPayment2.MerchantReceipt = null;
      this.ucCashlessPayment2.minAmount = 0;
      this.ucCashlessPayment2.Name = "ucCashlessPayment2";
      this.ucCashlessPayment2.OriginalTrxDate = new System.DateTime(((long)(0)));
      this.ucCashlessPayment2.PassWord = "";
      this.ucCashlessPayment2.PaymentResult = null;
      this.ucCashlessPayment2.PepperCashRegisterNumber = ((ushort)(1));
      this.ucCashlessPayment2.PepperCompany = "company";
      this.ucCashlessPayment2.PepperLanguage = ((ushort)(1));
      this.ucCashlessPayment2.PepperReceiptFormat = "25";
      this.ucCashlessPayment2.PepperShop = "shop";
      this.ucCashlessPayment2.PepperTerminalType = ((ushort)(0));
      this.ucCashlessPayment2.Prefix = "";
      this.ucCashlessPayment2.QuickMode = false;
      this.ucCashlessPayment2.ReadSerial = false;
      this.ucCashlessPayment2.ReferencingInvoiceNumber = "";
      this.ucCashlessPayment2.ReverseSerial = true;
      this.ucCashlessPayment2.Running = false;
      this.ucCashlessPayment2.Section = "01";
      this.ucCashlessPayment2.Setting = "9600,n,8,1";
      this.ucCashlessPayment2.Size = new System.Drawing.Size(171, 54);
      this.ucCashlessPayment2.StartString = ((short)(0));
      this.ucCashlessPayment2.Suffix = "";
      this.ucCashlessPayment2.TabIndex = 51;
      this.ucCashlessPayment2.TerminalIP = "127.0.0.1";
      this.ucCashlessPayment2.TerminalPort = 0;
      this.ucCashlessPayment2.TimeOut = 20;
      this.ucCashlessPayment2.TransformFrom2637Bit = false;
      this.ucCashlessPayment2.TransformFrom26Bit = false;
      this.ucCashlessPayment2.type = cardsandkeys.CardType.magnetcard;
      this.ucCashlessPayment2.Visible = false;
      this.ucCashlessPayment2.WaitMS = 100;
      this.ucCashlessPayment2.IDNRChanged += new cardsandkeys.ucCardsAndKeys.IDNRChangedEventHandler(this.ucCashlessPayment2_IDNRChanged);
      this.ucCashlessPayment2.TransactionStateChanged += new cardsandkeys.ucCardsAndKeys.TransactionStateChangedEventHandler(this.ucCashlessPayment2_TransactionStateChanged);
      // 
      // ugMobileLog
      // 
      appearance27.BackColor = System.Drawing.SystemColors.Window;
      appearance27.BorderColor = System.Drawing.Color.White;
      appearance27.ForeColor = System.Drawing.Color.Blue;
      this.ugMobileLog.DisplayLayout.Appearance = appearance27;
      appearance28.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
      ultraGridBand2.Header.Appearance = appearance28;
      ultraGridBand2.HeaderVisible = true;
      this.ugMobileLog.DisplayLayout.BandsSerializer.Add(ultraGridBand2);
      appearance29.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
      appearance29.ForeColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
      this.ugMobileLog.DisplayLayout.CaptionAppearance = appearance29;
      appearance30.BackColor = System.Drawing.SystemColors.ActiveBorder;
      appearance30.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance30.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
      appearance30.BorderColor = System.Drawing.SystemColors.Window;
      this.ugMobileLog.DisplayLayout.GroupByBox.Appearance = appearance30;
      appearance31.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ugMobileLog.DisplayLayout.GroupByBox.BandLabelAppearance = appearance31;
      this.ugMobileLog.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
      appearance32.BackColor = System.Drawing.SystemColors.ControlLightLight;
      appearance32.BackColor2 = System.Drawing.SystemColors.Control;
      appearance32.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance32.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ugMobileLog.DisplayLayout.GroupByBox.PromptAppearance = appearance32;
      this.ugMobileLog.DisplayLayout.MaxColScrollRegions = 1;
      this.ugMobileLog.DisplayLayout.MaxRowScrollRegions = 1;
      appearance33.BackColor = System.Drawing.SystemColors.Window;
      appearance33.ForeColor = System.Drawing.SystemColors.ControlText;
      this.ugMobileLog.DisplayLayout.Override.ActiveCellAppearance = appearance33;
      appearance34.BackColor = System.Drawing.SystemColors.Highlight;
      appearance34.ForeColor = System.Drawing.SystemColors.HighlightText;
      this.ugMobileLog.DisplayLayout.Override.ActiveRowAppearance = appearance34;
      this.ugMobileLog.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
      this.ugMobileLog.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
      appearance35.BackColor = System.Drawing.SystemColors.Window;
      this.ugMobileLog.DisplayLayout.Override.CardAreaAppearance = appearance35;
      appearance36.BorderColor = System.Drawing.Color.Silver;
      appearance36.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
      this.ugMobileLog.DisplayLayout.Override.CellAppearance = appearance36;
      this.ugMobileLog.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
      this.ugMobileLog.DisplayLayout.Override.CellPadding = 0;
      appearance37.BackColor = System.Drawing.SystemColors.Control;
      appearance37.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance37.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
      appearance37.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance37.BorderColor = System.Drawing.SystemColors.Window;
      this.ugMobileLog.DisplayLayout.Override.GroupByRowAppearance = appearance37;
      appearance38.TextHAlignAsString = "Left";
      this.ugMobileLog.DisplayLayout.Override.HeaderAppearance = appearance38;
      this.ugMobileLog.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
      this.ugMobileLog.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
      appearance39.BackColor = System.Drawing.SystemColors.Window;
      appearance39.BorderColor = System.Drawing.Color.Silver;
      this.ugMobileLog.DisplayLayout.Override.RowAppearance = appearance39;
      this.ugMobileLog.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
      appearance40.BackColor = System.Drawing.SystemColors.ControlLight;
      this.ugMobileLog.DisplayLayout.Override.TemplateAddRowAppearance = appearance40;
      this.ugMobileLog.DisplayLayout.Scrollbars = Infragistics.Win.UltraWinGrid.Scrollbars.None;
      this.ugMobileLog.Font = new System.Drawing.Font("Verdana", 12F);
      this.ugMobileLog.Location = new System.Drawing.Point(384, 271);
      this.ugMobileLog.Name = "ugMobileLog";
      this.ugMobileLog.Size = new System.Drawing.Size(248, 192);
      this.ugMobileLog.TabIndex = 53;
      this.ugMobileLog.Visible = false;
      this.ugMobileLog.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugMobileLog_InitializeLayout);
      this.ugMobileLog.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.ugMobileLog_InitializeRow);
      // 
      // timStartSelectTable
      // 
      this.timStartSelectTable.Interval = 50;
      this.timStartSelectTable.Tick += new System.EventHandler(this.timStartSelectTable_Tick);
      // 
      // pnlKioskStart
      // 
      this.pnlKioskStart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.pnlKioskStart.Controls.Add(this.btnKioskStart);
      this.pnlKioskStart.Controls.Add(this.pbKioskStart);
      this.pnlKioskStart.Location = new System.Drawing.Point(0, 0);
      this.pnlKioskStart.Margin = new System.Windows.Forms.Padding(2);
      this.pnlKioskStart.Name = "pnlKioskStart";
      this.pnlKioskStart.Size = new System.Drawing.Size(479, 344);
      this.pnlKioskStart.TabIndex = 54;
      this.pnlKioskStart.Visible = false;
      // 
      // btnKioskStart
      // 
      this.btnKioskStart.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.btnKioskStart.Location = new System.Drawing.Point(0, 247);
      this.btnKioskStart.Margin = new System.Windows.Forms.Padding(2);
      this.btnKioskStart.Name = "btnKioskStart";
      this.btnKioskStart.Size = new System.Drawing.Size(479, 87);
      this.btnKioskStart.TabIndex = 1;
      this.btnKioskStart.Text = "START";
      this.btnKioskStart.UseVisualStyleBackColor = true;
      this.btnKioskStart.Click += new System.EventHandler(this.btnKioskStart_Click);
      // 
      // pbKioskStart
      // 
      this.pbKioskStart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.pbKioskStart.Location = new System.Drawing.Point(0, 0);
      this.pbKioskStart.Margin = new System.Windows.Forms.Padding(2);
      this.pbKioskStart.Name = "pbKioskStart";
      this.pbKioskStart.Size = new System.Drawing.Size(477, 344);
      this.pbKioskStart.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pbKioskStart.TabIndex = 0;
      this.pbKioskStart.TabStop = false;
      this.pbKioskStart.Click += new System.EventHandler(this.pbKiosk_Click);
      // 
      // timKioskLogin
      // 
      this.timKioskLogin.Interval = 1000;
      this.timKioskLogin.SynchronizingObject = this;
      this.timKioskLogin.Elapsed += new System.Timers.ElapsedEventHandler(this.timKioskLogin_Elapsed);
      // 
      // uctmFilterButtons
      // 
      this.uctmFilterButtons.BackColor = System.Drawing.Color.Snow;
      this.uctmFilterButtons.BorderAfterClicked = false;
      this.uctmFilterButtons.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.uctmFilterButtons.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.uctmFilterButtons.ButtonForeColor = System.Drawing.Color.White;
      this.uctmFilterButtons.CloseButton = false;
      this.uctmFilterButtons.Columns = ((short)(3));
      this.uctmFilterButtons.ForeColorSub = System.Drawing.Color.White;
      this.uctmFilterButtons.Gap = 5;
      this.uctmFilterButtons.HeaderCaption = "";
      this.uctmFilterButtons.ImageFolder = "";
      this.uctmFilterButtons.Location = new System.Drawing.Point(308, 292);
      this.uctmFilterButtons.MaxFields = 40;
      this.uctmFilterButtons.MaxPosition = 0;
      this.uctmFilterButtons.MouseDownColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
      this.uctmFilterButtons.MouseEvents = false;
      this.uctmFilterButtons.MouseLeaveColor = System.Drawing.Color.Snow;
      this.uctmFilterButtons.MouseUpColor = System.Drawing.Color.Snow;
      this.uctmFilterButtons.Name = "uctmFilterButtons";
      this.uctmFilterButtons.Page = ((short)(0));
      this.uctmFilterButtons.RelativeImageHeigt = 80;
      this.uctmFilterButtons.Rows = ((short)(5));
      this.uctmFilterButtons.Size = new System.Drawing.Size(400, 150);
      this.uctmFilterButtons.TabIndex = 52;
      this.uctmFilterButtons.Tag = "5";
      this.uctmFilterButtons.TouchCounter = false;
      this.uctmFilterButtons.Triangle = 10;
      this.uctmFilterButtons.Visible = false;
      this.uctmFilterButtons.Clicked += new touchme.uctouchme.ClickedEventHandler(this.uctmFilterButtons_Clicked);
      // 
      // ucDefaultPaymentAmounts
      // 
      this.ucDefaultPaymentAmounts.BackColor = System.Drawing.Color.Snow;
      this.ucDefaultPaymentAmounts.BorderAfterClicked = false;
      this.ucDefaultPaymentAmounts.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.ucDefaultPaymentAmounts.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.ucDefaultPaymentAmounts.ButtonForeColor = System.Drawing.Color.White;
      this.ucDefaultPaymentAmounts.CloseButton = false;
      this.ucDefaultPaymentAmounts.Columns = ((short)(3));
      this.ucDefaultPaymentAmounts.ForeColorSub = System.Drawing.Color.White;
      this.ucDefaultPaymentAmounts.Gap = 5;
      this.ucDefaultPaymentAmounts.HeaderCaption = "";
      this.ucDefaultPaymentAmounts.ImageFolder = "";
      this.ucDefaultPaymentAmounts.Location = new System.Drawing.Point(403, 265);
      this.ucDefaultPaymentAmounts.MaxFields = 40;
      this.ucDefaultPaymentAmounts.MaxPosition = 0;
      this.ucDefaultPaymentAmounts.MouseDownColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
      this.ucDefaultPaymentAmounts.MouseEvents = false;
      this.ucDefaultPaymentAmounts.MouseLeaveColor = System.Drawing.Color.Snow;
      this.ucDefaultPaymentAmounts.MouseUpColor = System.Drawing.Color.Snow;
      this.ucDefaultPaymentAmounts.Name = "ucDefaultPaymentAmounts";
      this.ucDefaultPaymentAmounts.Page = ((short)(0));
      this.ucDefaultPaymentAmounts.RelativeImageHeigt = 80;
      this.ucDefaultPaymentAmounts.Rows = ((short)(5));
      this.ucDefaultPaymentAmounts.Size = new System.Drawing.Size(307, 137);
      this.ucDefaultPaymentAmounts.TabIndex = 49;
      this.ucDefaultPaymentAmounts.Tag = "5";
      this.ucDefaultPaymentAmounts.TouchCounter = false;
      this.ucDefaultPaymentAmounts.Triangle = 10;
      this.ucDefaultPaymentAmounts.Visible = false;
      this.ucDefaultPaymentAmounts.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucDefaultPaymentAmounts_Clicked);
      // 
      // uctmBillingButtons
      // 
      this.uctmBillingButtons.BackColor = System.Drawing.Color.Snow;
      this.uctmBillingButtons.BorderAfterClicked = false;
      this.uctmBillingButtons.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.uctmBillingButtons.ButtonForeColor = System.Drawing.Color.White;
      this.uctmBillingButtons.CloseButton = false;
      this.uctmBillingButtons.Columns = ((short)(2));
      this.uctmBillingButtons.ForeColorSub = System.Drawing.Color.White;
      this.uctmBillingButtons.Gap = -1;
      this.uctmBillingButtons.HeaderCaption = "";
      this.uctmBillingButtons.ImageFolder = "";
      this.uctmBillingButtons.Location = new System.Drawing.Point(185, 247);
      this.uctmBillingButtons.MaxFields = 40;
      this.uctmBillingButtons.MaxPosition = 0;
      this.uctmBillingButtons.MouseDownColor = System.Drawing.Color.Aqua;
      this.uctmBillingButtons.MouseEvents = true;
      this.uctmBillingButtons.MouseLeaveColor = System.Drawing.Color.Red;
      this.uctmBillingButtons.MouseUpColor = System.Drawing.Color.Pink;
      this.uctmBillingButtons.Name = "uctmBillingButtons";
      this.uctmBillingButtons.Page = ((short)(0));
      this.uctmBillingButtons.RelativeImageHeigt = 80;
      this.uctmBillingButtons.Rows = ((short)(7));
      this.uctmBillingButtons.Size = new System.Drawing.Size(307, 150);
      this.uctmBillingButtons.TabIndex = 47;
      this.uctmBillingButtons.TouchCounter = false;
      this.uctmBillingButtons.Triangle = 0;
      this.uctmBillingButtons.Clicked += new touchme.uctouchme.ClickedEventHandler(this.uctmBillingButtons_Clicked);
      // 
      // uctmCategoriesLevel3
      // 
      this.uctmCategoriesLevel3.BackColor = System.Drawing.Color.Snow;
      this.uctmCategoriesLevel3.BorderAfterClicked = false;
      this.uctmCategoriesLevel3.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.uctmCategoriesLevel3.ButtonForeColor = System.Drawing.Color.White;
      this.uctmCategoriesLevel3.CloseButton = false;
      this.uctmCategoriesLevel3.Columns = ((short)(1));
      this.uctmCategoriesLevel3.ForeColorSub = System.Drawing.Color.White;
      this.uctmCategoriesLevel3.Gap = -1;
      this.uctmCategoriesLevel3.HeaderCaption = "";
      this.uctmCategoriesLevel3.ImageFolder = "";
      this.uctmCategoriesLevel3.Location = new System.Drawing.Point(328, 579);
      this.uctmCategoriesLevel3.MaxFields = 40;
      this.uctmCategoriesLevel3.MaxPosition = 0;
      this.uctmCategoriesLevel3.MouseDownColor = System.Drawing.Color.Aqua;
      this.uctmCategoriesLevel3.MouseEvents = true;
      this.uctmCategoriesLevel3.MouseLeaveColor = System.Drawing.Color.Red;
      this.uctmCategoriesLevel3.MouseUpColor = System.Drawing.Color.Pink;
      this.uctmCategoriesLevel3.Name = "uctmCategoriesLevel3";
      this.uctmCategoriesLevel3.Page = ((short)(0));
      this.uctmCategoriesLevel3.RelativeImageHeigt = 80;
      this.uctmCategoriesLevel3.Rows = ((short)(1));
      this.uctmCategoriesLevel3.Size = new System.Drawing.Size(164, 150);
      this.uctmCategoriesLevel3.TabIndex = 46;
      this.uctmCategoriesLevel3.TouchCounter = false;
      this.uctmCategoriesLevel3.Triangle = 0;
      this.uctmCategoriesLevel3.Clicked += new touchme.uctouchme.ClickedEventHandler(this.uctmCategoriesLevel3_Clicked);
      // 
      // ucNumbers
      // 
      this.ucNumbers.BackColor = System.Drawing.Color.Snow;
      this.ucNumbers.BorderAfterClicked = false;
      this.ucNumbers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.ucNumbers.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.ucNumbers.ButtonForeColor = System.Drawing.Color.White;
      this.ucNumbers.CloseButton = false;
      this.ucNumbers.Columns = ((short)(3));
      this.ucNumbers.ForeColorSub = System.Drawing.Color.White;
      this.ucNumbers.Gap = 5;
      this.ucNumbers.HeaderCaption = "";
      this.ucNumbers.ImageFolder = "";
      this.ucNumbers.Location = new System.Drawing.Point(185, 104);
      this.ucNumbers.MaxFields = 40;
      this.ucNumbers.MaxPosition = 0;
      this.ucNumbers.MouseDownColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
      this.ucNumbers.MouseEvents = false;
      this.ucNumbers.MouseLeaveColor = System.Drawing.Color.Snow;
      this.ucNumbers.MouseUpColor = System.Drawing.Color.Snow;
      this.ucNumbers.Name = "ucNumbers";
      this.ucNumbers.Page = ((short)(0));
      this.ucNumbers.RelativeImageHeigt = 80;
      this.ucNumbers.Rows = ((short)(5));
      this.ucNumbers.Size = new System.Drawing.Size(400, 150);
      this.ucNumbers.TabIndex = 45;
      this.ucNumbers.Tag = "5";
      this.ucNumbers.TouchCounter = false;
      this.ucNumbers.Triangle = 10;
      this.ucNumbers.Visible = false;
      this.ucNumbers.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucNumbers_Clicked);
      this.ucNumbers.Leave += new System.EventHandler(this.ucNumbers_Leave);
      // 
      // ucTMTextBlock
      // 
      this.ucTMTextBlock.AutoScroll = true;
      this.ucTMTextBlock.BackColor = System.Drawing.Color.Snow;
      this.ucTMTextBlock.BorderAfterClicked = false;
      this.ucTMTextBlock.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.ucTMTextBlock.ButtonForeColor = System.Drawing.Color.White;
      this.ucTMTextBlock.CloseButton = false;
      this.ucTMTextBlock.Columns = ((short)(10));
      this.ucTMTextBlock.ForeColorSub = System.Drawing.Color.White;
      this.ucTMTextBlock.Gap = 1;
      this.ucTMTextBlock.HeaderCaption = "";
      this.ucTMTextBlock.ImageFolder = "";
      this.ucTMTextBlock.Location = new System.Drawing.Point(190, 8);
      this.ucTMTextBlock.MaxFields = 40;
      this.ucTMTextBlock.MaxPosition = 0;
      this.ucTMTextBlock.MouseDownColor = System.Drawing.Color.Aqua;
      this.ucTMTextBlock.MouseEvents = false;
      this.ucTMTextBlock.MouseLeaveColor = System.Drawing.Color.Red;
      this.ucTMTextBlock.MouseUpColor = System.Drawing.Color.Pink;
      this.ucTMTextBlock.Name = "ucTMTextBlock";
      this.ucTMTextBlock.Page = ((short)(0));
      this.ucTMTextBlock.RelativeImageHeigt = 80;
      this.ucTMTextBlock.Rows = ((short)(3));
      this.ucTMTextBlock.Size = new System.Drawing.Size(586, 89);
      this.ucTMTextBlock.TabIndex = 43;
      this.ucTMTextBlock.TouchCounter = false;
      this.ucTMTextBlock.Triangle = 0;
      this.ucTMTextBlock.Visible = false;
      this.ucTMTextBlock.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucTMTextBlock_Clicked);
      // 
      // ucEGRebate
      // 
      this.ucEGRebate.BackColor = System.Drawing.Color.LightBlue;
      this.ucEGRebate.BorderAfterClicked = false;
      this.ucEGRebate.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.ucEGRebate.ButtonForeColor = System.Drawing.Color.White;
      this.ucEGRebate.CloseButton = false;
      this.ucEGRebate.Columns = ((short)(1));
      this.ucEGRebate.Font = new System.Drawing.Font("Verdana", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.ucEGRebate.ForeColorSub = System.Drawing.Color.White;
      this.ucEGRebate.Gap = 0;
      this.ucEGRebate.HeaderCaption = "";
      this.ucEGRebate.ImageFolder = "";
      this.ucEGRebate.Location = new System.Drawing.Point(775, 133);
      this.ucEGRebate.MaxFields = 40;
      this.ucEGRebate.MaxPosition = 0;
      this.ucEGRebate.MouseDownColor = System.Drawing.Color.Red;
      this.ucEGRebate.MouseEvents = true;
      this.ucEGRebate.MouseLeaveColor = System.Drawing.Color.Red;
      this.ucEGRebate.MouseUpColor = System.Drawing.Color.Red;
      this.ucEGRebate.Name = "ucEGRebate";
      this.ucEGRebate.Page = ((short)(0));
      this.ucEGRebate.RelativeImageHeigt = 80;
      this.ucEGRebate.Rows = ((short)(1));
      this.ucEGRebate.Size = new System.Drawing.Size(232, 40);
      this.ucEGRebate.TabIndex = 29;
      this.ucEGRebate.TouchCounter = false;
      this.ucEGRebate.Triangle = 0;
      this.ucEGRebate.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucEGRebate_Clicked);
      // 
      // ucButtons
      // 
      this.ucButtons.BackColor = System.Drawing.Color.Snow;
      this.ucButtons.BorderAfterClicked = false;
      this.ucButtons.ButtonFont = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.ucButtons.ButtonForeColor = System.Drawing.Color.White;
      this.ucButtons.CloseButton = false;
      this.ucButtons.Columns = ((short)(11));
      this.ucButtons.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.ucButtons.ForeColorSub = System.Drawing.Color.White;
      this.ucButtons.Gap = 10;
      this.ucButtons.HeaderCaption = "";
      this.ucButtons.ImageFolder = "";
      this.ucButtons.Location = new System.Drawing.Point(168, 680);
      this.ucButtons.MaxFields = 40;
      this.ucButtons.MaxPosition = 0;
      this.ucButtons.MouseDownColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(33)))), ((int)(((byte)(26)))));
      this.ucButtons.MouseEvents = false;
      this.ucButtons.MouseLeaveColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(33)))), ((int)(((byte)(26)))));
      this.ucButtons.MouseUpColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(33)))), ((int)(((byte)(26)))));
      this.ucButtons.Name = "ucButtons";
      this.ucButtons.Page = ((short)(0));
      this.ucButtons.RelativeImageHeigt = 80;
      this.ucButtons.Rows = ((short)(1));
      this.ucButtons.Size = new System.Drawing.Size(592, 48);
      this.ucButtons.TabIndex = 14;
      this.ucButtons.TouchCounter = false;
      this.ucButtons.Triangle = 5;
      this.ucButtons.Visible = false;
      this.ucButtons.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucButtons_Clicked);
      // 
      // pnlKioskBooking
      // 
      this.pnlKioskBooking.Controls.Add(this.pbKioskBooking);
      this.pnlKioskBooking.Location = new System.Drawing.Point(165, 360);
      this.pnlKioskBooking.Margin = new System.Windows.Forms.Padding(2);
      this.pnlKioskBooking.Name = "pnlKioskBooking";
      this.pnlKioskBooking.Size = new System.Drawing.Size(401, 329);
      this.pnlKioskBooking.TabIndex = 51;
      this.pnlKioskBooking.Visible = false;
      // 
      // pbKioskBooking
      // 
      this.pbKioskBooking.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.pbKioskBooking.Location = new System.Drawing.Point(2, 2);
      this.pbKioskBooking.Margin = new System.Windows.Forms.Padding(2);
      this.pbKioskBooking.Name = "pbKioskBooking";
      this.pbKioskBooking.Size = new System.Drawing.Size(398, 326);
      this.pbKioskBooking.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pbKioskBooking.TabIndex = 0;
      this.pbKioskBooking.TabStop = false;
      // 
      // ucKeyBoard
      // 
      this.ucKeyBoard.BackColor = System.Drawing.Color.Snow;
      this.ucKeyBoard.BorderAfterClicked = false;
      this.ucKeyBoard.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.ucKeyBoard.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.ucKeyBoard.ButtonForeColor = System.Drawing.Color.White;
      this.ucKeyBoard.CloseButton = false;
      this.ucKeyBoard.Columns = ((short)(3));
      this.ucKeyBoard.ForeColorSub = System.Drawing.Color.White;
      this.ucKeyBoard.Gap = 5;
      this.ucKeyBoard.HeaderCaption = "";
      this.ucKeyBoard.ImageFolder = "";
      this.ucKeyBoard.Location = new System.Drawing.Point(308, 293);
      this.ucKeyBoard.MaxFields = 40;
      this.ucKeyBoard.MaxPosition = 0;
      this.ucKeyBoard.MouseDownColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
      this.ucKeyBoard.MouseEvents = false;
      this.ucKeyBoard.MouseLeaveColor = System.Drawing.Color.Snow;
      this.ucKeyBoard.MouseUpColor = System.Drawing.Color.Snow;
      this.ucKeyBoard.Name = "ucKeyBoard";
      this.ucKeyBoard.Page = ((short)(0));
      this.ucKeyBoard.RelativeImageHeigt = 80;
      this.ucKeyBoard.Rows = ((short)(5));
      this.ucKeyBoard.Size = new System.Drawing.Size(400, 150);
      this.ucKeyBoard.TabIndex = 55;
      this.ucKeyBoard.Tag = "5";
      this.ucKeyBoard.TouchCounter = false;
      this.ucKeyBoard.Triangle = 10;
      this.ucKeyBoard.Visible = false;
      this.ucKeyBoard.Clicked += new touchme.uctouchme.ClickedEventHandler(this.ucKeyBoard_Clicked);
      // 
      // timKioskBooking
      // 
      this.timKioskBooking.Interval = 1000;
      this.timKioskBooking.SynchronizingObject = this;
      this.timKioskBooking.Elapsed += new System.Timers.ElapsedEventHandler(this.timKioskBooking_Elapsed);
      // 
      // frmTouchMe
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
      this.ClientSize = new System.Drawing.Size(1016, 734);
      this.ControlBox = false;
      this.Controls.Add(this.ucKeyBoard);
      this.Controls.Add(this.pnlKioskBooking);
      this.Controls.Add(this.pnlKioskStart);
      this.Controls.Add(this.ugMobileLog);
      this.Controls.Add(this.uctmFilterButtons);
      this.Controls.Add(this.ucCashlessPayment2);
      this.Controls.Add(this.btnRequest);
      this.Controls.Add(this.ucCashlessPayment);
      this.Controls.Add(this.ucDefaultPaymentAmounts);
      this.Controls.Add(this.pnlBilling);
      this.Controls.Add(this.uctmBillingButtons);
      this.Controls.Add(this.uctmCategoriesLevel3);
      this.Controls.Add(this.ucNumbers);
      this.Controls.Add(this.ucTMTextBlock);
      this.Controls.Add(this.btnToggelugtSell);
      this.Controls.Add(this.ucEGRebate);
      this.Controls.Add(this.btnCancelPayment);
      this.Controls.Add(this.pnlCat);
      this.Controls.Add(this.lblDescr);
      this.Controls.Add(this.ugtSell);
      this.Controls.Add(this.lblDisplay);
      this.Controls.Add(this.lblHeader);
      this.Controls.Add(this.txtFinalSum);
      this.Controls.Add(this.ucButtons);
      this.Controls.Add(this.pnlCustomer);
      this.Controls.Add(this.pnlPayments);
      this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.KeyPreview = true;
      this.Location = new System.Drawing.Point(150, 0);
      this.Name = "frmTouchMe";
      this.Closing += new System.ComponentModel.CancelEventHandler(this.frmTouchMe_Closing);
      this.Closed += new System.EventHandler(this.frmTouchMe_Closed);
      this.Load += new System.EventHandler(this.frmTouchMe_Load);
      this.EnabledChanged += new System.EventHandler(this.frmTouchMe_EnabledChanged);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmTouchMe_KeyDown);
      this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmTouchMe_KeyPress);
      this.pnlCustomer.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.timCED)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.timClearDisplay)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ugtSell)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ugPayments)).EndInit();
      this.pnlPayments.ResumeLayout(false);
      this.pnlCat.ResumeLayout(false);
      this.pnlCat.PerformLayout();
      this.pnlBilling.ResumeLayout(false);
      this.pnlBilling.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbPMCash)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ugMobileLog)).EndInit();
      this.pnlKioskStart.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pbKioskStart)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.timKioskLogin)).EndInit();
      this.pnlKioskBooking.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pbKioskBooking)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.timKioskBooking)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

  }
}
