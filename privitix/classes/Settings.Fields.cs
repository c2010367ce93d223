/*
 * Holds the backing fields of the Settings class, nearly all nullable caches, and a set of getters
 * built on them. Each getter checks whether its field is still null; only then does it read the
 * value once through GetSettingFromDatabase, and it keeps that value for every later read. The
 * database path getters join m_databasepath and m_databasefilename into the local database file
 * name and a per-day backup name. The web touch and image folder getters fall back to fixed
 * folders below DatabasePath when their setting is empty. The grid getters turn the colour and
 * font getters into a new grid Appearance object on every call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using privitix.classes.entity;

namespace privitix.classes
{
    public partial class Settings
    {
        #region private vars

        // used in Settings.cs
        private string m_centralpathdb;
        /// <summary>
        /// For nullable value fields such as this one, null means the value has not been read yet.
        /// The getters below test HasValue before they query the database and then set the field,
        /// as m_dbversion does in DBVersion. A field like this can therefore hold false or 0 as a
        /// real stored value, separate from the unread state.
        /// </summary>
        private bool? m_compactonclose;
        private bool? m_compactcentralonclose;
        private string m_posconnectionpassword;
        private bool? m_transfer;
        private string m_centralconnectionstring;
        private string m_maptransferdrive;
        private string m_centralconnectionstringarchive;
        private bool? m_preventSleep;
        private bool? m_printAsynch;
        private bool? m_printProductionByPiece;
        private int? m_invoicePrintServerPort;
        private string m_printServerUrl;
        private string m_invoicePrintServerIP;
        private string m_watchERPDirectory;
        private string m_watchERPRegion;
        /// <summary>
        /// An array reference, so it starts as null and not as an empty array; code that reads it
        /// has to handle null.
        /// </summary>
        private char[] m_watchERPDirectorySeperator;
        private int? m_watchERPDirectoryTimer;
        private int? m_archivedays;
        private int? m_keepbackupdays;
        /// <summary>
        /// Unlike most of its neighbours this is a plain int, not int?, so it starts at 0 and has
        /// no null state to mark it as unread.
        /// </summary>
        private int m_restaurantid;
        private string m_pos;
        /// <summary>
        /// A reference field: it starts as null, and null is the only marker that the list has not
        /// been built yet.
        /// </summary>
        private List<int> m_hideBuffetCategoryList;
        private string m_hideBuffetCategories;
        private string m_posdescriptions;
        private int? m_posnr;
        /// <summary>
        /// long? holds 64-bit values, so invoice counters far above int.MaxValue (2147483647) still
        /// fit, unlike the int? fields around them.
        /// </summary>
        private long? m_maxinvoicenr;
        private long? m_firstinvoicenr;
        private long? m_lastinvoicenr;
        private long? m_currentinvoicenr;
        private long? m_currentDeliveryNumber;
        private int? m_idrestaurant;
        private string m_restaurantdesc;
        private string m_headerstr;
        private string m_exportpath;
        private bool? m_allowposexport;
        private bool? m_employeecontrol;
        private bool? m_cardbook;
        private string m_cardtype;
        /// <summary>
        /// short? limits the port number to -32768..32767, which is narrower than the int? used for
        /// m_paymentTerminalPort.
        /// </summary>
        private short? m_cardport;
        private string m_cardsetting;
        private int? m_cardwait;
        private int? m_cardtimeout;
        private string m_cardheader;
        private string m_cardpassword;
        private string m_section;
        private string m_cardname;
        private string m_prefix;
        private string m_suffix;
        private bool? m_quickgetid;
        private short? m_startstring;
        private short? m_lengthstring;
        private bool? m_hextodec;
        private int? m_maxcardamount;
        private int? m_mincardamount;
        private int? m_maxerrors;
        private string m_line1;
        private string m_line2;
        private string m_printline1;
        private string m_printline2;
        private bool? m_reverseserial;
        private bool? m_readserial;
        private string m_addcardincreasetype;
        private string m_vouchertypes;
        private bool? m_selfservice;
        private string m_paymentCardtype;
        private short? m_paymentCardport;
        private string m_paymentCardsetting;
        private int? m_paymentCardwait;
        private int? m_paymentCardtimeout;
        private int? m_paymentMaxerrors;
        private int? m_paymentMaxcardamount;
        private int? m_paymentErrorTimeout;
        private int? m_paymentSuccessTimeout;
        private string m_paymentTerminalIP;
        private int? m_paymentTerminalPort;
        private string m_paymentPepperCompany;
        private string m_paymentPepperShop;
        /// <summary>
        /// ushort? allows only 0..65535, so no negative value can be stored here.
        /// </summary>
        private ushort? m_paymentPepperLanguage;
        private string m_paymentPepperRecieptFormat;

        // used in Settings.Payment.cs
        private uint? m_paymentPepperCashRegisterNumber;
        private ushort? m_paymentPepperTerminalType;
        private string m_paymentHeader;
        private string m_paymentPassword;
        private bool? m_paymentQuickMode;
        private bool? m_paymentAutoClose;
        private string m_paymentTerminalDayCloseList;
        private string m_paymentCardtype2;
        private short? m_paymentCardport2;
        private string m_paymentCardsetting2;
        private int? m_paymentCardwait2;
        private int? m_paymentCardtimeout2;
        private int? m_paymentMaxerrors2;
        private int? m_paymentMaxcardamount2;
        private int? m_paymentErrorTimeout2;
        private int? m_paymentSuccessTimeout2;
        private string m_paymentTerminalIP2;
        private int? m_paymentTerminalPort2;
        private string m_paymentPepperCompany2;
        private string m_paymentPepperShop2;
        private ushort? m_paymentPepperLanguage2;
        private string m_paymentPepperRecieptFormat2;
        private uint? m_paymentPepperCashRegisterNumber2;
        private ushort? m_paymentPepperTerminalType2;
        private string m_paymentHeader2;
        private string m_paymentPassword2;
        private bool? m_paymentQuickMode2;
        private int? m_selfservicepaymentcategory;
        private string m_selfservicelocations;
        private int? m_menueimageheight;
        private string m_idcaption;
        private string m_textbox;
        private string m_confirmcaption;
        private string m_denypaymentcategory;
        private int? m_paymentmode;
        private bool? m_hasexpresspayment;
        private int? m_expressPaymentid;
        private bool? m_hasbluecodepayment;
        /// <summary>
        /// Holds an object, not an id, so it stays null until something assigns a PaymentCategory
        /// instance to it.
        /// </summary>
        private PaymentCategory m_expressPaymentCategory;
        private int? m_prepaidPaymentid;
        private bool? m_invoiceByTour;
        private string m_employeerebates;
        private bool? m_rebateAfterwards;
        private bool? m_resetRebateOnItemBook;
        private bool? m_maxamounttocardamount;
        private string m_amountfilepath;
        private int? m_personalnrlength;
        private string m_bookingmessage;
        private bool? m_dbamount;
        private bool? m_dbamountonline;
        private string m_dbpayment_amountdecrease;
        private bool? m_checkonincrease;
        private bool? m_anonymous_payment;
        private string m_quickidnr;
        private int? m_beepdurationoncard;
        private int? m_beepdurationafterbook;
        private bool? m_printsepararatorline;
        private int? m_printsepararatorlineheight;
        private bool? m_tablebooking;
        private bool? m_tableorder;
        private bool? m_TableAssign;
        private string m_tableOrderUrl;
        private bool? m_loadWebTableBooking;
        private int? m_refreshTableInterval;
        private int? m_refreshTableBookingInterval;
        private bool? m_showchairs;
        private int? m_chairsize;
        private int? m_chairdistance;
        private int? m_keepOpenTableHistoryDays;
        private int? m_backupOpenTableHistoryFoundErrorsCount;
        private bool? m_allowclosingonopentables;
        private bool? m_showareaontableselect;
        private string m_useareas;
        private List<int> m_validTableList;
        private int? m_tablerows;
        private int? m_tablewarningminutes;
        private bool? m_tablefirst;
        private int? m_maxLockTime;
        private bool? m_allowTableCustomerSharing;

        // used in Settings.CustomersAndTables.cs
        private int? m_customersperrow;
        private int? m_customerspercolumn;
        private int? m_maxcustomerbuttons;
        private bool? m_showAddressInListView;
        private bool? m_showAddressInButton;
        private bool? m_showTelefonInListView;
        private bool? m_showTelefonInButton;
        private int? m_defaulttable;
        private string m_defaulttabledesc;
        private int? m_tablecolumns;
        /// <summary>
        /// Color is a struct whose default is Color.Empty; the nullable wrapper lets null mean "not
        /// read yet", kept apart from a stored empty colour.
        /// </summary>
        private Color? m_tablenoordercolor;
        private Color? m_tablewithordercolor;
        private Color? m_tableorderwarningcolor;
        private string m_tablenoordercolorHtml;
        private string m_tablewithordercolorHtml;
        private string m_tableorderwarningcolorHtml;
        private string m_invoiceCancelTableNr;
        private int? m_invoiceCancelTableId;
        private string m_printerNextCourse;
        private bool? m_ismobilehost;
        private bool? m_ismainmobilehost;
        private int? m_mobileBookingTimeOut;
        private int? m_mobileQueueInterval;
        private int? m_mobileQueuePort;
        private bool? m_mobileLockTill;
        private string m_mobileuseareas;
        private List<int> m_mobileValidTableList;
        private bool? m_openwindowskeyboard;
        /// <summary>
        /// A nullable char holds at most one character, while the matching suffix field m_eansuffix
        /// is a full string.
        /// </summary>
        private char? m_eanprefix;
        private string m_eansuffix;
        private string m_customerPrefix;
        private string m_customerSuffix;
        private bool? m_customerViewAdminOnly;
        private bool? m_eanToPlu;
        private int? m_tableprint;
        private string m_supportamountfilepath;
        private bool? m_monthsupport;
        /// <summary>
        /// Unlike the List&lt;int&gt; fields, an int array has a fixed size once it is created.
        /// </summary>
        private int[] m_monthsupportemployeegroups;
        private bool? m_monthsupportshots;
        private bool? m_monthcreditpersists;
        /// <summary>
        /// Null means unread; this is kept apart from DateTime.MinValue, which is what a plain
        /// DateTime starts as.
        /// </summary>
        private DateTime? m_firstmonthsupport;
        private bool? m_showmeal;
        private int? m_displayport;
        private string m_displaysetting;
        private short? m_displaywait;
        private int? m_drawerport;
        private string m_drawersetting;
        private int? m_draweropenevent;
        private int? m_invoiceprint;
        private int? m_maxinvoicedayprint;
        private int? m_topinvoiceprint;
        private int? m_menuecolumns;
        private int? m_menuerows;
        private int? m_paycolumns;
        private int? m_payrows;
        private bool? m_recordPax;
        private bool? m_paymentBookOnTable;
        private string m_processname1;
        private string m_processfilename1;
        private string m_processname2;
        private string m_processfilename2;
        private string m_processname3;
        private string m_processfilename3;
        private string m_processname4;
        private string m_processfilename4;
        private string m_processname5;
        private string m_processfilename5;
        private string m_printername;
        private string m_printfontname;
        private int? m_printFontSize;
        private int? m_printStatFontSize;
        private int? m_headerfontsize;
        private string m_fontname;
        private int? m_fontsize;
        private int? m_webTouchFontSizeIncrease;
        private int? m_webTouchButtonFontSizeIncrease;
        private string m_webTouchFontFamily;
        private int? m_linespace;
        private int? m_printtop;
        private int? m_printleft;
        private int? m_printBottom;
        private int? m_printerWaitTime;

        // used in Settings.Printing.cs
        private int? m_PDFLineSpace;
        private int? m_PDFPrintPaddingTop;
        private int? m_PDFPrintPaddingBottom;
        private int? m_PDFPrintPaddingLeft;
        private int? m_PDFPrintPaddingRight;
        private string m_emailFrom;
        private string m_emailSubject;
        private string m_emailBody;
        /// <summary>
        /// A nullable enum; null marks the value as unread, and any defined EmailInvoiceType
        /// member, including the first, is a stored value.
        /// </summary>
        private EmailInvoiceType? m_emailInvoices;
        private bool? m_emailInvoiceSubjectExists;
        private bool? m_printloss;
        private bool? m_printorder;
        private string m_invprintoutheader;
        private string m_invprintoutline1;
        private string m_invprintoutline2;
        private string m_invprintoutline3;
        private string m_invprintoutline4;
        private string m_invprintoutfooter;
        private string m_invcopysesc;
        private string m_menueimagefolder;
        private string m_logofilename;
        private string m_descrcardnr;
        private string m_descrinvoicenr;
        private string m_descrpieces;
        private string m_descrmenuedesc;
        private string m_descrprice;
        private string m_descrtax;
        private string m_descrsum;
        private string m_descrsupport;
        private int? m_colspieces;
        private int? m_colsmenuedesc;
        private int? m_textblockcolumns;
        private int? m_textblockrows;
        private int? m_colsprice;
        private bool? m_permitloss;
        private bool? m_permitcashbook;
        private bool? m_permitDeliveryNote;
        private bool? m_permitclose;
        private bool? m_haspreorder;
        private int? m_preorderupdhour;
        private int? m_preorderupdmin;
        private int? m_pickuprange;
        private int? m_pickuprangestart;
        private string m_testwebconnection;
        private bool? m_lock_cashier;
        private bool? m_easyUnlock;
        private bool? m_easyUnlockPassword;
        private bool? m_logoutOnTableSelect;
        private int? m_lock_seconds;
        private string m_lock_cardtype;
        private int? m_lock_cardport;
        private string m_lock_cardsetting;
        private int? m_lock_cardwait;
        private bool? m_checkUserBeforeBilling;
        private bool? m_useTimeTracker;
        private bool? m_allowdayclose;
        private bool? m_splitdayclose;
        private bool? m_autodayclose;
        private bool? m_dayCloseWithOpenCustomer;
        private bool? m_cancelClosedInvoices;
        private int? m_decimalPlaces;
        private int? m_dayclosedelay;
        private bool? m_printdayclose;
        private bool? m_hidedayclose;
        private bool? m_deletesynchronisation;
        private string m_lock_cardheader;
        private string m_lock_cardpassword;
        private string m_lock_cardname;
        private int? m_lock_startstring;
        private int? m_lock_lengthstring;
        private int? m_lock_maxerrors;
        private string m_unlock_cardnrs;
        private string m_admin;
        private bool? m_prevdbamount;
        private string m_prevoffldbpath;
        private string m_prevdbpayment_amountdecrease;
        private string m_cashbookentries;
        private bool? m_cashBookOnline;
        private bool? m_autocashless;
        private int? m_autopaymentcategory;
        private bool? m_calcsupport;
        private bool? m_calculateNetTotal;
        private int? m_roundingPaymentCategory;
        private bool? m_separateCollectorByInvoice;
        private string m_hc150folder;
        private string m_hc150backupfolder;
        private int? m_hc150importinterval;
        private int? m_hc150cashpaymentcategory;
        private int? m_hc150cashlesspaymentcategory;
        private int? m_layoutid;
        private int? m_kioskAutoCloseDelay;
        private bool? m_kioskCustomerOnly;
        private int? m_kioskAutoCloseDelayNotEmpty;

        // used in Settings.Design.cs
        private Color? m_backcolor;
        private Color? m_gridrowcolor;
        private Color? m_gridalternaterowcolor;
        private Color? m_gridactiverowcolor;
        private Color? m_gridforecolor;
        private int? m_gridrowheight;
        private bool? m_showbuttonmessages;
        private bool? m_showbuttoncustomers;
        private bool? m_showbuttonrequest;
        private bool? m_cancelButtonAlwaysVisible;
        private bool? m_touchCounter;
        /// <summary>
        /// FontFamily is a reference type from System.Drawing that also implements IDisposable;
        /// this field holds that object itself and not a name.
        /// </summary>
        private FontFamily m_buttonfontfamily;
        private float? m_buttonfontsize;
        /// <summary>
        /// FontStyle is a flags enum, so a single value can combine styles, for example Bold |
        /// Italic.
        /// </summary>
        private FontStyle? m_buttonfontstyle;
        private Color? m_buttonforecolor;
        private Color? m_buttonbackcolor;
        private Color? m_buttonimportantbackcolor;
        private Color? m_buttonclickcolor;
        private string m_tableButtonDesc;
        private string m_openTableButtonDesc;
        private bool? m_showSaleOnOpenTableButton;
        private string m_filterButtons;
        private short? m_filterColumns;
        private Color? m_forecolor;
        private FontFamily m_formfontfamily;
        private float? m_formfontsize;
        private FontStyle? m_formfontstyle;
        private float? m_bigformfontsize;
        private float? m_gridfontsize;
        private FontStyle? m_gridfontstyle;
        private float? m_actionfontsize;
        private int? m_buttongap;
        private int? m_billingButtonCols;
        private int? m_minbuttonwidth;
        private int? m_minbuttonheight;
        private int? m_buttontriangle;
        private int? m_buffetcategorywidth;
        private int? m_buffetCategoryDisplayType;
        private bool? m_closeSubCategoryOnOrder;
        private int? m_subCategoryMargin;
        private int? m_subCategoryButtonSize;
        private string m_layoutCalculatorPosition;
        private string m_layoutCategoryPosition;
        private string m_macadress;
        private string m_computername;
        private string m_hardwareid;
        private string m_serviceBusEndPoint;
        private DateTime? m_lastsettingupdate;
        private DateTime? m_lastfulltransfer;

        // used in Settings.TransferAndInfoForm.cs
        private DateTime? m_laststockfulltransfer;
        private DateTime? m_lastsalefulltransfer;
        private DateTime? m_lastdatasend;
        private int? m_mainscreen;
        private int? m_infoscreen;
        private bool? m_webInfoscreen;
        /// <summary>
        /// A plain bool, so it starts as false and has no unread state, unlike the bool? fields
        /// around it.
        /// </summary>
        private bool m_infoFormFound;
        private int? m_infoformfontsize;
        private string m_infoformfontfamily;
        private int? m_infoformcontrolheight;
        private Color? m_infoFormBackColor;
        private Color? m_infoFormControlBackColor;
        private Color? m_infoFormForeColor;
        private int? m_cleardisplaytime;
        private int? m_infoformlines;
        private string m_backgroundimagespath;
        private int? m_backgroundimagetimer;
        private DateTime? m_transferstarttime;
        private DateTime? m_transferendtime;
        private int? m_connectionCheckTime;
        private int? m_messageNoSendAfterErrorTime;
        private int? m_connectionTimeout;
        private int? m_transferTimeout;
        private int? m_inactivetimeout;
        private int? m_maxtransferrows;
        private int? m_fulltransferdays;
        private int? m_sqltransfertimeout;
        private string m_menuefavorites;
        private int? m_searchstartchars;
        private int? m_searchScreens;
        private bool? m_searchPLU;
        private bool? m_searchEAN;
        private int? m_topmenue;
        private bool? m_hasfavorites;
        private int? m_employeetopmenue;
        private int? m_cashpaymentcategory;
        private int? m_tippaymentcategory;
        private bool? m_showCustomerTipScreen;
        private int? m_defaultpaymentcategory;
        private string m_paymentCategoriesToPrintTwice;
        private string m_printerChangePayments;
        private string m_paymentPosNrRedirect;
        private List<int> m_paymentCategoriesToPrintTwiceList;
        /// <summary>
        /// Stores amounts as decimal, so base-ten amounts such as 0.10 are kept exactly rather than
        /// rounded as binary doubles.
        /// </summary>
        private decimal[] m_defaultpaymentyamounts;
        private bool? m_defaultpaymentyamountexists;
        private bool? m_cashGivenNotes;
        private bool? m_cashGivenCoins;
        private bool? m_openSideDishNoMin;
        private bool? m_notificationbar;
        private bool? m_opentwice;
        private string m_forceUpdate;

        // used in Settings.DayClose.cs
        private bool? m_settingsloaded;
        private bool? m_steplog;
        private bool? m_applicationinsight;
        private string m_applicationinsightInstrumentationKey;
        private string m_onstartbatch;
        private string m_onclosebatch;
        private bool? m_selecttablemanual;
        private int? m_rightmouseduration;
        private int? m_defaultarea;
        private string m_passwordsalt;
        private bool? m_checkstockondayclose;
        private int? m_defaultstockplace;
        private bool? m_showposondayclose;
        private bool? m_showuserondayclose;
        private bool? m_showpaymentcategoryondayclose;
        private bool? m_showPaymentCounterOnDayClose;
        private int? m_daysformysales;
        private bool? m_mySalesOnDayClose;
        private bool? m_dayCloseToCashBook;
        private bool? m_dayCloseToCashBookWithUser;
        private string m_dayCloseToCashBookPayments;
        private int? m_refreshsaleminutes;
        private int? m_max_billRepeats;
        private string m_smtpserver;
        private string m_smtpuser;
        private string m_smtppassword;
        private int? m_smptPort;
        private bool? m_smptEncrypted;
        private string m_smtpfromaddress;
        /// <summary>
        /// double? fields such as this one are the only floating point time values here; the other
        /// timings use int?.
        /// </summary>
        private double? m_MBTimeToLiveSendDayClose;
        private double? m_MBTimeToLiveSendAppStart;
        private double? m_MBTimeToLiveSendAppClose;
        private double? m_MBTimeToLiveSendInvoice;
        private int? m_MBTimerToRead;
        private bool? m_MBDisableAll;
        private bool? m_usedispensingsystem;
        private string m_dispensingsystem;
        private int? m_dispensingsystemserialport;
        private int? m_dispensingsystempollintervall;
        private string m_dispensingsystemserialsetting;
        private string m_dispensingsystempollstring;
        private string m_dispensingsystemserverip;
        private string m_defaultDispensingsystemserverip;
        private int? m_dispensingsystemserverport;
        private bool? m_scaling;
        private string m_scalingsystemserverip;
        private int? m_scalingserverport;
        private int? m_minScalingDisplaySeconds;
        private int? m_maxScalingDisplaySeconds;
        private string m_dispensingsystemcmdsetup;
        private string m_dispensingsystempluformat;
        private bool? m_canceldispensingsystemonerrror;
        private string m_signaturekey;
        private bool? m_printqr;
        private bool? m_runFiskalTrust;
        private double? m_qrwidth;
        private string m_posidentificationnr;
        private string m_serialnumberofsignature;
        private string m_ft_AccountID;
        private string m_ft_AccessToken;
        private string m_ft_CashboxId;
        private string m_ft_CashboxAccessToken;
        private string m_ft_CashboxUrl;
        private int? m_ft_RetrySignIntervall;
        private int? m_ft_ZeroBillIntervall;
        private int? m_dEP7BackupInterval;

        // used in Settings.Api.cs
        private bool? m_ft_Restart;
        private bool? m_ft_PrintBold;
        private bool? m_zeroBillOnDayClose;
        private bool? m_autoCheckYearlyZeroBill;
        private bool? m_autoCheckMonthlyZeroBill;
        /// <summary>
        /// Tax rates are held as decimal?, so a rate such as 0.2 is kept exact in later arithmetic.
        /// </summary>
        private decimal? m_taxdefaultrate;
        private decimal? m_taxreduced1rate;
        private decimal? m_taxreduced2rate;
        private string m_fon_Tid;
        private string m_fon_UserId;
        private string m_fon_Password;
        private string m_fon_vatuid;
        private bool? m_fon_Test;
        private string m_fon_SessionUrl;
        private string m_fon_RkdbUrl;
        private string m_invoicePDFUrl;
        private string m_appinvoicePDFUrl;
        private string m_blobImageUrl;
        private string m_apiUrl;
        private string m_apiKey;
        private bool? m_getWebShopRoute;
        private int? m_targetStockIdForRoute;
        private bool? m_transferTargetStockOnDayClose;
        private int? m_sourceStockIdForRoute;
        private int? m_getWebShopRouteIntervall;
        private string m_webShopPreLoadURl;
        private string m_printWebShopProductionTo;
        /// <summary>
        /// A list of strings, kept beside the plain string m_printWebShopProductionTo; it starts as
        /// null like the other list fields.
        /// </summary>
        private List<string> m_printWebShopProductionToList;
        private int? m_voucherCodeLength;
        private int? m_voucherProductId;
        private int? m_voucherpaymentcategory;
        private bool? m_voucherAdmin;
        private bool? m_createVoucher;
        private string m_voucherPrintFormat;
        private bool? m_rebateByCode;
        private DateTime? m_trainingstartdate;
        private DateTime? m_trainingenddate;
        private string m_nectaUrl;
        private string m_nectaUser;
        private string m_nectaPassword;
        private string m_nectaClient;
        private int? m_nectaCashierId;
        private string m_nectaStockId;
        private string m_nectaStockClassification;
        private string m_nectaLanguage;
        private bool? m_useNectaInterface;
        private bool? m_nectaStockUpdate;
        private int? m_nectaMaxTransferSeconds;
        private bool? m_useEinkaufsberaterInterface;
        private string m_EinkaufsberaterUrl;
        private string m_EinkaufsberaterAuthentication;
        private string m_fiskalTrustServiceUrl;
        private bool? m_warningOnStart;
        private string m_warningMessage;
        private int? m_warningBeforeBillInterval;
        private int? m_minWarningDuration;
        private string m_gSACustomerNumber;
        private bool? m_cloudBedApi;
        private string m_cloudBedApiKey;
        private string m_cloudBedApiUrl;
        private int? m_cloudBedPaymentId;
        private string m_cloudBedPaymentDesc;

        // used by the members below
        private string m_webtouchurl;
        /// <summary>
        /// Like the fields before it, this is read by the getters below, which fill it on first
        /// access.
        /// </summary>
        private bool? m_browseracceleratorkeysenabled;
        private string m_areaimagepath;
        private string m_imagepath;
        private int? m_dbversion;
        private string m_currentsoftwareversion;

        /// <summary>
        /// Passphrase for the setting values listed in ValuesToEncrypt (see GetSettingFromDatabase,
        /// LoadPrivateSettings and UpdateSettingInDatabase).
        /// </summary>
        private const string ENCRYPT_PASSPHRASE = "Kassa-Einstellungen-Schluessel";

        /// <summary>
        /// Cache of this computer's rows of tOfflinePOSSettings, filled by LoadPrivateSettings.
        /// </summary>
        private Dictionary<string, string> PrivateSettings { get; set; }

        #endregion

        #region Database files

        /// <summary>
        /// Returns the stored folder without any check or change; DatabaseFullPath, AreaImagePath
        /// and ImagePath all build on this value.
        /// </summary>
        public string DatabasePath
        {
            get
            {
                // If m_databasepath is null, the concatenations in the other getters treat it as
                // an empty string, so no exception is thrown there.
                return m_databasepath;
            }
        }
        /// <summary>
        /// Joins folder and file name with a single backslash; for example, a folder "C:\\Pos" and
        /// a file "pos.mdb" give "C:\\Pos\\pos.mdb".
        /// </summary>
        public string DatabaseFullPath
        {
            get
            {
                // No separator check is made, so a folder that already ends in a backslash gives a
                // doubled backslash in the result.
                return m_databasepath + "\\" + m_databasefilename;
            }
        }
        /// <summary>
        /// The backup name keeps the whole path except its last four characters, so it assumes a
        /// four-character extension such as ".mdb". A full path shorter than four characters makes
        /// Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public string DatabaseBackupFullPath
        {
            // The name is built anew on each read from DateTime.Today, so every call on the same
            // day gives the same name and a call on the next day gives a new one.
            get
            {
                // Same naming as CentralDatabaseBackupFullPath: ".mdb" is replaced by
                // "_BACKUP_" + today's date as yyyyMMdd + ".mdb".
                return DatabaseFullPath.Substring(0, DatabaseFullPath.Length - 4) + "_BACKUP_" + DateTime.Today.ToString("yyyyMMdd") + ".mdb";
            }
        }

        /// <summary>
        /// Schema version of the local database, written by DatabaseSetup after an update. A
        /// missing value counts as 0.
        /// </summary>
        public int DBVersion
        {
            // Reads the setting only while the cache is empty; once it holds a number, later reads
            // return it without asking the database again.
            get
            {
                if (!m_dbversion.HasValue)
                {
                    // Uses the one-argument overload of GetSettingFromDatabase, unlike
                    // CurrentSoftwareVersion, which passes null as a second argument.
                    string tmpstr = GetSettingFromDatabase("DBVersion");
                    if (tmpstr != string.Empty)
                    {
                        // Stored text such as "42" gives 42. Text that is not a whole number makes
                        // Convert.ToInt32 throw FormatException before the cache is set, so the
                        // next read tries again.
                        m_dbversion = Convert.ToInt32(tmpstr);
                    }
                    else
                    {
                        // An empty setting is cached as version 0, so a database without this
                        // entry is treated as version 0 and is not queried again.
                        m_dbversion = 0;
                    }
                }
                // Safe to read .Value here because both branches above set the field.
                return m_dbversion.Value;
            }
        }

        /// <summary>
        /// The software version offered for update, cached as read.
        /// </summary>
        public string CurrentSoftwareVersion
        {
            // A reference cache: the value is fetched while the field is null and is returned
            // unchanged after that.
            get
            {
                if (m_currentsoftwareversion == null)
                {
                    // If this call returns null, the field stays null, so the database is queried
                    // again on the next read.
                    m_currentsoftwareversion = GetSettingFromDatabase("CurrentSoftwareVersion", null);
                }
                return m_currentsoftwareversion;
            }
        }

        #endregion

        #region WebTouch

        /// <summary>
        /// Address of the web touch page; empty when the till does not use it.
        /// </summary>
        public string WebTouchUrl
        {
            // Same lazy pattern as CurrentSoftwareVersion: the first read that returns a non-null
            // value fills the cache.
            get
            {
                if (m_webtouchurl == null)
                {
                    // Read with null as the second argument, like CurrentSoftwareVersion and the
                    // two image folders below.
                    m_webtouchurl = GetSettingFromDatabase("WebTouchUrl", null);
                }
                return m_webtouchurl;
            }
        }

        /// <summary>
        /// Web touch is used exactly when a WebTouchUrl is set.
        /// </summary>
        public bool UseWebTouch
        {
            // Worked out anew on every read from the cached WebTouchUrl; null and "" both give
            // false, and any other text gives true.
            get
            {
                // No format check is made, so even a single space counts as a set address and
                // turns web touch on.
                return !string.IsNullOrEmpty(WebTouchUrl);
            }
        }

        /// <summary>
        /// Only the text "true", in any letter case, turns the browser keys on.
        /// </summary>
        public bool BrowserAcceleratorKeysEnabled
        {
            // Read once, then cached as a nullable bool, so a change in the database is not seen
            // after the first read.
            get
            {
                if (!m_browseracceleratorkeysenabled.HasValue)
                {
                    // Uses the one-argument overload and calls .Length on the result, so this code
                    // expects a string back and not null.
                    string sval = GetSettingFromDatabase("BrowserAcceleratorKeysEnabled");
                    // "true", "TRUE" and "True" all give true; "1", "yes" and "" all give false.
                    // ToLower follows the current culture.
                    m_browseracceleratorkeysenabled = sval.Length > 0 && sval.ToLower() == "true";
                }
                return m_browseracceleratorkeysenabled.Value;
            }
        }

        /// <summary>
        /// Folder of the table area background images; default is the AreaImages folder below
        /// DatabasePath.
        /// </summary>
        public string AreaImagePath
        {
            // Either the stored folder or the default is cached, and later reads return it without
            // querying again.
            get
            {
                if (m_areaimagepath == null)
                {
                    // The stored text is taken as it is; no check is made that the folder exists.
                    string areaimagepath = GetSettingFromDatabase("AreaImagePath", null);
                    if (areaimagepath != string.Empty)
                    {
                        m_areaimagepath = areaimagepath;
                    }
                    else
                    {
                        // For example, a DatabasePath of "C:\\Pos" gives "C:\\Pos\\AreaImages".
                        // The default is built from DatabasePath at first read and is then kept.
                        m_areaimagepath = DatabasePath + "\\AreaImages";
                    }
                }
                return m_areaimagepath;
            }
        }

        /// <summary>
        /// Local folder for images loaded from the web for printing; default is the Images folder
        /// below DatabasePath.
        /// </summary>
        public string ImagePath
        {
            // Works the same way as AreaImagePath, with Images in place of AreaImages as the
            // default subfolder.
            get
            {
                if (m_imagepath == null)
                {
                    // Any non-empty stored text wins over the default and is kept exactly as
                    // stored.
                    string imagepath = GetSettingFromDatabase("ImagePath", null);
                    if (imagepath != string.Empty)
                    {
                        m_imagepath = imagepath;
                    }
                    else
                    {
                        // For example, a DatabasePath of "C:\\Pos" gives "C:\\Pos\\Images".
                        m_imagepath = DatabasePath + "\\Images";
                    }
                }
                return m_imagepath;
            }
        }

        #endregion

        #region Grid appearances

        // Every call returns a new Appearance built from the cached colour and font settings, so a
        // caller that changes the returned object does not change the look of other grids.

        public Infragistics.Win.Appearance GridAppereance
        {
            // Sets only the back colour, so fore colour and font keep the Appearance defaults,
            // unlike the row appearances below.
            get
            {
                Infragistics.Win.Appearance app = new Infragistics.Win.Appearance();
                app.BackColor = BackColor;
                return app;
            }
        }
        /// <summary>
        /// Rows, alternate rows and the selected row differ only in back colour; GridRowAppearance
        /// fills in the rest.
        /// </summary>
        public Infragistics.Win.Appearance GridRowAppereance
        {
            get
            {
                return GridRowAppearance(GridRowColor);
            }
        }
        /// <summary>
        /// Passing GridAlternateRowColor here gives alternate rows the same font, fore colour and
        /// alignment as plain rows.
        /// </summary>
        public Infragistics.Win.Appearance GridAlternateRowAppereance
        {
            get
            {
                return GridRowAppearance(GridAlternateRowColor);
            }
        }
        /// <summary>
        /// The selected row takes GridActiveRowColor and otherwise matches plain rows.
        /// </summary>
        public Infragistics.Win.Appearance GridSelectedRowAppereance
        {
            get
            {
                return GridRowAppearance(GridActiveRowColor);
            }
        }
        /// <summary>
        /// The header takes the button colours, not the grid colours, and sets bold, so headers
        /// look like the buttons.
        /// </summary>
        public Infragistics.Win.Appearance GridHeaderAppereance
        {
            get
            {
                Infragistics.Win.Appearance app = new Infragistics.Win.Appearance();
                app.BackColor = ButtonBackColor;
                app.ForeColor = ButtonForeColor;
                // DefaultableBoolean.True turns bold on explicitly instead of leaving it to the
                // grid's inherited default.
                app.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
                return app;
            }
        }
        /// <summary>
        /// The summary row uses the form back colour with DefaultForeColor, not GridForeColor, in
        /// bold.
        /// </summary>
        public Infragistics.Win.Appearance GridSummaryAppereance
        {
            get
            {
                Infragistics.Win.Appearance app = new Infragistics.Win.Appearance();
                app.BackColor = BackColor;
                app.ForeColor = DefaultForeColor;
                app.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
                return app;
            }
        }

        /// <summary>
        /// Row look as the grid forms build it: the given back colour, GridForeColor, the grid
        /// font (not bold), text centred.
        /// </summary>
        private Infragistics.Win.Appearance GridRowAppearance(Color backColor)
        {
            // A new Appearance per call, so setting properties on it changes no other grid.
            Infragistics.Win.Appearance app = new Infragistics.Win.Appearance();
            // The font is taken here only so its name and size can be read; it is disposed before
            // this method returns.
            Font gridFont = DefaultGridFont;
            app.BackColor = backColor;
            // The disabled colours are set to the same values as the enabled ones, so a disabled
            // row looks no different.
            app.BackColorDisabled = backColor;
            app.ForeColor = GridForeColor;
            app.ForeColorDisabled = GridForeColor;
            // Bold is set to False explicitly so the row does not inherit bold from a header or
            // summary appearance.
            app.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
            // Name and size are copied out as a string and a float, so the Appearance keeps no
            // reference to the Font object.
            app.FontData.Name = gridFont.FontFamily.Name;
            app.FontData.SizeInPoints = gridFont.SizeInPoints;
            app.TextHAlign = Infragistics.Win.HAlign.Center;
            app.TextVAlign = Infragistics.Win.VAlign.Middle;
            // Dispose runs only after the name and size have been read; reading gridFont after
            // this line could fail on a disposed font.
            gridFont.Dispose();
            return app;
        }

        #endregion
    }
}
