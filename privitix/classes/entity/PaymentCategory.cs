/*
 * Describes one payment method at the point of sale, built from explicit values or from a database
 * row. Printer and POS redirection overrides come from global settings keyed by the category's Id.
 * IsValid then decides whether the method may be offered for a given amount, customer, card
 * balance and user. It checks limits and requirements in turn and returns false on the first one
 * that fails.
 */
using cardsandkeys.classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;

namespace privitix.classes.entity
{
public class PaymentCategory
{
    #region Constructors

    /// <summary>
    /// Required for Serialization
    /// </summary>
    public PaymentCategory()
    {
    }

    /// <summary>
    /// Leaves IsVoucher, BackColor, AggregationGroup, SortCode, MinAmount and MaxAmount at their
    /// field defaults. Such a category therefore has no amount limits, sort code 10 and empty
    /// strings, and the global printer and redirect settings are not consulted.
    /// </summary>
    public PaymentCategory(int id, int paymentCategory, string description, bool requiresId, bool requiresCashless, bool requiresBook, bool openDrawer, bool isCash, bool isDefault, string CardType, string printerName, int? posRedirect)
    {
        _id = id;
        _idPaymentCategory = paymentCategory;
        _description = description;
        _requiresId = requiresId;
        _requiresCashless = requiresCashless;
        _requiresBook = requiresBook;
        _openDrawer = openDrawer;
        _isCash = isCash;
        _isDefault = isDefault;
        _cardType = CardType;
        _printerName = printerName;
        _posRedirect = posRedirect;
    }

    public PaymentCategory(DataRow drPaymentCategory)
    {
        _id = Convert.ToInt32(drPaymentCategory["ID_ContactPaymentCategory"]);
        _idPaymentCategory = Convert.ToInt32(drPaymentCategory["ID_PaymentCategory"]);
        _description = drPaymentCategory["PaymentCategoryDesc"].ToString();
        // Flag columns are read as integers and count as true only when exactly 1, so 2 or -1 give
        // false.
        _requiresId = Convert.ToInt32(drPaymentCategory["reqId"]) == 1;
        _requiresCashless = Convert.ToInt32(drPaymentCategory["reqCashless"]) == 1;
        _requiresBook = Convert.ToInt32(drPaymentCategory["reqBook"]) == 1;
        _openDrawer = Convert.ToInt32(drPaymentCategory["OpenDrawer"]) == 1;
        _isCash = Convert.ToInt32(drPaymentCategory["IsCash"]) == 1;
        _isDefault = Convert.ToInt32(drPaymentCategory["IsStandard"]) == 1;
        _cardType = drPaymentCategory["ID_CardType"].ToString();
        _isVoucher = Convert.ToInt32(drPaymentCategory["IsVoucher"]) == 1;
        // A DBNull MinAmount or MaxAmount becomes decimal.MinValue or decimal.MaxValue, so that
        // bound can never reject an amount in IsValid.
        _minAmount = Convert.IsDBNull(drPaymentCategory["MinAmount"]) ? decimal.MinValue : Convert.ToDecimal(drPaymentCategory["MinAmount"]);
        _maxAmount = Convert.IsDBNull(drPaymentCategory["MaxAmount"]) ? decimal.MaxValue : Convert.ToDecimal(drPaymentCategory["MaxAmount"]);
        _aggregationGroup = drPaymentCategory["AggregationGroup"].ToString();
        _sortCode = Convert.ToInt32(drPaymentCategory["SortCode"]);
        _backColor = drPaymentCategory["BackColor"].ToString();

        // Overrides are looked up by _id (ID_ContactPaymentCategory), not by ID_PaymentCategory.
        // Without an entry the printer name and redirect stay null.
        if (GlobalVars.Setting.PrinterChangePaymentList.ContainsKey(_id))
        {
            _printerName = GlobalVars.Setting.PrinterChangePaymentList[_id];
        }
        if (GlobalVars.Setting.PaymentPosNrRedirect.ContainsKey(_id))
        {
            _posRedirect = GlobalVars.Setting.PaymentPosNrRedirect[_id];
        }
    }

    #endregion Constructors

    #region fields

    private string _backColor = string.Empty;
    private string _aggregationGroup = string.Empty;
    /// <summary>
    /// These defaults apply to the explicit-value and parameterless constructors. The DataRow
    /// constructor overwrites all of them.
    /// </summary>
    private int _sortCode = 10;
    private decimal _minAmount = decimal.MinValue;
    private decimal _maxAmount = decimal.MaxValue;

    private int _id;
    private int _idPaymentCategory;
    private string _description;
    private bool _requiresId;
    private bool _requiresCashless;
    private bool _requiresBook;
    private bool _openDrawer;
    private bool _isCash;
    private bool _isDefault;
    private string _cardType;
    private bool _isVoucher;
    private string _printerName;
    private int? _posRedirect;

    #endregion fields

    #region properties

    public bool IsDefault
    {
        get { return _isDefault; }
        set { _isDefault = value; }
    }

    public bool IsCash
    {
        get { return _isCash; }
        set { _isCash = value; }
    }

    public bool OpenDrawer
    {
        get { return _openDrawer; }
        set { _openDrawer = value; }
    }

    public bool RequiresBook
    {
        get { return _requiresBook; }
        set { _requiresBook = value; }
    }

    public bool RequiresCashless { get => _requiresCashless; set => _requiresCashless = value; }

    public bool RequiresId { get => _requiresId; set => _requiresId = value; }

    public string Description { get => _description; set => _description = value; }

    public int IdPaymentCategory { get => _idPaymentCategory; set => _idPaymentCategory = value; }

    public int Id { get => _id; set => _id = value; }

    public string CardType { get => _cardType; set => _cardType = value; }

    /// <summary>
    /// IsVoucher through MaxAmount have no setter and are filled only by the DataRow constructor.
    /// </summary>
    public bool IsVoucher { get => _isVoucher; }

    public string BackColor { get => _backColor; }

    public string AggregationGroup { get => _aggregationGroup; }

    public int SortCode { get => _sortCode; }

    public decimal MinAmount { get => _minAmount; }

    public decimal MaxAmount { get => _maxAmount; }

    /// <summary>
    /// Null unless passed to the explicit constructor or found in PrinterChangePaymentList.
    /// </summary>
    public string InvoicePrinterName { get => _printerName; }

    public int? PosRedirect { get => _posRedirect; }

    #endregion properties
    #region METods

    /// <summary>
    /// Checks run in order and the first failure returns false. Example: with MinAmount 5, an
    /// Amount of 3 fails at once; a RequiresId category fails when CustomerExists is false. A null
    /// DenyPaymentIdList skips the deny check, but a null CurrentUser always fails.
    /// </summary>
    public bool IsValid(decimal Amount, bool CustomerExists, bool IsCashless, decimal AmountOnCard, List<int> DenyPaymentIdList, User CurrentUser)
    {
        if(Amount < MinAmount)
        {
            return false;
        }
        if(Amount > MaxAmount)
        {
            return false;
        }

        if(CustomerExists == false && RequiresId == true)
        {
            return false;
        }

        if (IsCashless == false && RequiresCashless == true)
        {
            return false;
        }

        if (DenyPaymentIdList != null && DenyPaymentIdList.Contains(Id))
        {
            return false;
        }

        // Only a booking category with an empty CardType is limited by the card balance:
        // AmountOnCard 20 against Amount 25 fails, 25 against 25 passes. CardType must be non-null
        // whenever RequiresBook is true, because its Length is read.
        if(RequiresBook && CardType.Length == 0 && AmountOnCard < Amount)
        {
            return false;
        }

        // A user with AllPaymentsGranted passes whatever GrantedPaymentIdList holds. Any other
        // user needs this category's Id in that list.
        if (CurrentUser == null || (!CurrentUser.AllPaymentsGranted && CurrentUser.GrantedPaymentIdList.Contains(Id) == false))
        {
            return false;
        }

        return true;
    }

    #endregion METods
}

/// <summary>
/// Groups payment category Ids under a customer group id. The list starts empty rather than null.
/// </summary>
public class CustomerPaymentDenyList
{
    public int CustomerGroupId { get; set; }
    public List<int> PaymentCategoryIdList { get; set; } = new List<int>();
}
}
