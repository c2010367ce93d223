/*
 * Represents one payment line with its amount, serialised to JSON with lowercase names.
 * Grid-hidden fields carry the outcome of a card payment. It is built from a database row or
 * copied from a PaymentCategory together with an amount.
 */
using cardsandkeys.classes;
using log4net;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Windows.Forms;

namespace privitix.classes.entity
{
public class PaymentItem
{
    [JsonProperty(PropertyName = "id")]
    public int Id { get; set; }

    [JsonProperty(PropertyName = "description")]
    public string Description { get; set; }
    [JsonProperty(PropertyName = "amount")]
    public decimal Amount { get; set; }

    public bool RequiresBook { get; set; }

    public string CardType { get; set; }

    [JsonProperty(PropertyName = "paymentSucceed")]
    [Grid(Hidden = true)]
    public bool PaymentSucceed { get; set; }

    [JsonProperty(PropertyName = "isVoucher")]
    [Grid(Hidden = true)]
    public bool IsVoucher { get; set; }

    [JsonProperty(PropertyName = "posRedirect")]
    [Grid(Hidden = true)]
    public int? PosRedirect { get; set; }

    [JsonProperty(PropertyName = "paymentResult")]
    [Grid(Hidden = true)]
    public CardPaymentResult PaymentResult { get; set; }

    #region Contructors

    public PaymentItem()
    {
    }

    /// <summary>
    /// Only Id, Description, Amount and IsVoucher come from the row, and RequiresBook and CardType
    /// keep their defaults. PosRedirect is set only when PaymentPosNrRedirect has an entry for the
    /// Id; otherwise it stays null.
    /// </summary>
    public PaymentItem(DataRow PaymentItemData)
    {
        Id = Convert.ToInt32(PaymentItemData["ID_ContactPaymentCategory"]);
        Description = PaymentItemData["PaymentCategoryDesc"].ToString();
        Amount = Convert.ToDecimal(PaymentItemData["Amount"]);
        IsVoucher = Convert.ToInt32(PaymentItemData["IsVoucher"]) == 1;
        int _redirect = 0;
        if (GlobalVars.Setting.PaymentPosNrRedirect.TryGetValue(Id, out _redirect))
        {
            PosRedirect = _redirect;
        }
    }

    /// <summary>
    /// Copies the category's Id, so Id is the contact payment category id, not IdPaymentCategory.
    /// </summary>
    public PaymentItem(PaymentCategory PaymentCategory, decimal Amount)
    {
        Id = PaymentCategory.Id;
        Description = PaymentCategory.Description;
        this.Amount = Amount;
        IsVoucher = PaymentCategory.IsVoucher;
        PosRedirect = PaymentCategory.PosRedirect;
        RequiresBook = PaymentCategory.RequiresBook;
        CardType = PaymentCategory.CardType;
    }

    #endregion Contructors
}
}
