/*
 * Holds the outcome of a card payment as a JSON-mapped object with receipts, ids, amount and
 * status flags. When the receipt and response text arrive Base64-encoded, DecodeBase64 converts
 * them in place to plain text and clears the flag that marks them as encoded.
 */
using Newtonsoft.Json;
using System;

namespace cardsandkeys.classes
{
    public class CardPaymentResult
    {
        public CardPaymentResult() { }
        /// <summary>
        /// Pan, IsBase64Encoded, Finished and FinishedAt are not set here and keep their defaults.
        /// </summary>
        public CardPaymentResult(long InvoiceNumber, long Amount, string ReceiptNumber, string PaymentReference, string TransactionId, string MerchantReceipt, string CustomerReceipt, string ResponseText,  bool IsOk, bool IsSignature)
        {
            this.InvoiceNumber = InvoiceNumber;
            this.Amount = Amount;
            this.ReceiptNumber = ReceiptNumber;
            this.PaymentReference = PaymentReference;
            this.TransactionId = TransactionId;
            this.MerchantReceipt = MerchantReceipt;
            this.CustomerReceipt = CustomerReceipt;
            this.ResponseText = ResponseText;
            this.IsOk = IsOk;
            this.IsSignature = IsSignature;
        }

        [JsonProperty(PropertyName = "receiptNumber")]
        public string ReceiptNumber { get; set; }
        [JsonProperty(PropertyName = "transactionId")]
        public string TransactionId { get; set; }
        [JsonProperty(PropertyName = "merchantReceipt")]
        public string MerchantReceipt { get; set; }
        [JsonProperty(PropertyName = "customerReceipt")]
        public string CustomerReceipt { get; set; }
        [JsonProperty(PropertyName = "pan")]
        public string Pan { get; set; }
        [JsonProperty(PropertyName = "isSignature")]
        public bool IsSignature { get; set; }
        [JsonProperty(PropertyName = "isOk")]
        public bool IsOk { get; set; }
        [JsonProperty(PropertyName = "responseText")]
        public string ResponseText { get; set; }
        [JsonProperty(PropertyName = "isBase64Encoded")]
        public bool IsBase64Encoded { get; set; }
        [JsonProperty(PropertyName = "paymentReference")]
        public string PaymentReference { get; set; }
        [JsonProperty(PropertyName = "invoiceNumber")]
        public long InvoiceNumber { get; set; }
        [JsonProperty(PropertyName = "amount")]
        public long Amount { get; set; }
        [JsonProperty(PropertyName = "finished")]
        public bool Finished { get; set; }
        /// <summary>
        /// DateTime.MaxValue serves as the default until a finish time is assigned.
        /// </summary>
        [JsonProperty(PropertyName = "finishedAt")]
        public DateTime FinishedAt { get; set; } = DateTime.MaxValue;

        /// <summary>
        /// Decodes MerchantReceipt, CustomerReceipt and ResponseText as UTF-8 (for example "SGk="
        /// becomes "Hi"), skipping null or empty ones. If any field is not valid Base64, the
        /// exception is swallowed: fields already decoded stay decoded, later ones stay encoded,
        /// and the flag is still cleared. Clearing the flag makes a repeated call a no-op.
        /// </summary>
        public void DecodeBase64()
        {
            if (this.IsBase64Encoded == true)
            {
                try
                {
                    if (!string.IsNullOrEmpty(this.MerchantReceipt))
                    {
                        byte[] data = System.Convert.FromBase64String(this.MerchantReceipt);
                        // ASCIIEncoding.UTF8 is the inherited Encoding.UTF8, so the bytes are read
                        // as UTF-8, not ASCII.
                        this.MerchantReceipt = System.Text.ASCIIEncoding.UTF8.GetString(data);
                    }
                    if (!string.IsNullOrEmpty(this.CustomerReceipt))
                    {
                        byte[] data2 = System.Convert.FromBase64String(this.CustomerReceipt);
                        this.CustomerReceipt = System.Text.ASCIIEncoding.UTF8.GetString(data2);
                    }
                    if (!string.IsNullOrEmpty(this.ResponseText))
                    {
                        byte[] data3 = System.Convert.FromBase64String(this.ResponseText);
                        this.ResponseText = System.Text.ASCIIEncoding.UTF8.GetString(data3);
                    }
                }
                catch { }
                this.IsBase64Encoded = false;
            }
        }
    }
}
