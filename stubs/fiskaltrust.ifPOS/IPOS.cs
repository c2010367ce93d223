// Stand-in for the fiskaltrust ifPOS v0 interface (fiskaltrust.interface, not served here):
// the service contract and data types that FiskalTrust.cs calls, as a WCF contract.
using System;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace fiskaltrust.ifPOS.v0
{
    [ServiceContract]
    public interface IPOS
    {
        [OperationContract]
        string Echo(string message);

        [OperationContract]
        ReceiptResponse Sign(ReceiptRequest data);

        [OperationContract]
        Stream Journal(long ftJournalType, long from, long to);
    }

    /// <summary>The signature device of the cashbox; the till only holds a reference to it.</summary>
    public interface IATSSCD
    {
    }

    /// <summary>
    /// This stub's request, charge and pay items carry only these members. The published ifPOS
    /// types have further optional ones, such as cbUser and cbArea on the request and Moment on
    /// charge and pay items, which cannot be set through it.
    /// </summary>
    [DataContract]
    public class ReceiptRequest
    {
        [DataMember] public string ftCashBoxID { get; set; }
        [DataMember] public string cbTerminalID { get; set; }
        [DataMember] public long ftReceiptCase { get; set; }
        [DataMember] public string ftReceiptCaseData { get; set; }
        [DataMember] public string cbReceiptReference { get; set; }
        [DataMember] public DateTime cbReceiptMoment { get; set; }
        [DataMember] public ChargeItem[] cbChargeItems { get; set; }
        [DataMember] public PayItem[] cbPayItems { get; set; }
    }

    [DataContract]
    public class ReceiptResponse
    {
        [DataMember] public string ftReceiptIdentification { get; set; }
        [DataMember] public string[] ftReceiptHeader { get; set; }
        [DataMember] public string[] ftReceiptFooter { get; set; }
        [DataMember] public SignaturItem[] ftSignatures { get; set; }
        [DataMember] public long ftState { get; set; }
        [DataMember] public string ftStateData { get; set; }
    }

    [DataContract]
    public class ChargeItem
    {
        [DataMember] public decimal Quantity { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public decimal Amount { get; set; }
        [DataMember] public decimal VATRate { get; set; }
        [DataMember] public decimal VATAmount { get; set; }
        [DataMember] public long ftChargeItemCase { get; set; }
    }

    [DataContract]
    public class PayItem
    {
        [DataMember] public decimal Quantity { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public decimal Amount { get; set; }
        [DataMember] public long ftPayItemCase { get; set; }
    }

    [DataContract]
    public class SignaturItem
    {
        [DataMember] public long ftSignatureFormat { get; set; }
        [DataMember] public string Caption { get; set; }
        [DataMember] public string Data { get; set; }
    }
}
