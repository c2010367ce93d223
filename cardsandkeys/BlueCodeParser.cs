/*
 * Describes the JSON reply of a payment request as plain classes that Newtonsoft.Json fills by
 * matching each JsonProperty name to a snake_case key. BlueCodeResult is the top level, holding
 * the result and error code strings plus optional nested payment and status objects.
 */
using Newtonsoft.Json;

namespace cardsandkeys
{
    class BlueCodeResult
    {
        [JsonProperty(PropertyName = "result")]
        public string Result { get; set; }

        [JsonProperty(PropertyName = "error_code")]
        public string Error_Code { get; set; }

        [JsonProperty(PropertyName = "payment")]
        public BlueCodePaymentResult Payment { get; set; }

        [JsonProperty(PropertyName = "status")]
        public BlueCodeStatusResult Status { get; set; }
    }

    class BlueCodePaymentResult
    {
        [JsonProperty(PropertyName = "state")]
        public string State { get; set; }

        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "merchant_tx_id")]
        public string Merchant_Tx_Id { get; set; }

        [JsonProperty(PropertyName = "acquirer_tx_id")]
        public string Acquirer_Tx_Id { get; set; }

        [JsonProperty(PropertyName = "scheme")]
        public string Scheme { get; set; }

        /// <summary>
        /// Amounts are read as whole integers; when the key is absent the property stays 0, so a 0
        /// here can mean either missing or zero.
        /// </summary>
        [JsonProperty(PropertyName = "total_amount")]
        public int Total_Amount { get; set; }

        [JsonProperty(PropertyName = "requested_amount")]
        public int Requested_Amount { get; set; }
        
        [JsonProperty(PropertyName = "consumer_tip_amount")]
        public int Consumer_Tip_Amount { get; set; }

        [JsonProperty(PropertyName = "currency")]
        public string Currency { get; set; }

        [JsonProperty(PropertyName = "end_to_end_id")]
        public string End_To_End_Id { get; set; }

        [JsonProperty(PropertyName = "slip_note")]
        public string Slip_Note { get; set; }
    }

    class BlueCodeStatusResult
    {
        /// <summary>
        /// A key absent from the reply leaves these ints at 0, and a reply without a status object
        /// leaves Status null on the parent.
        /// </summary>
        [JsonProperty(PropertyName = "ttl")]
        public int TTL { get; set; }

        [JsonProperty(PropertyName = "merchant_tx_id")]
        public string Merchant_Tx_Id { get; set; }

        [JsonProperty(PropertyName = "check_status_in")]
        public int Check_Status_In { get; set; }
    }
}
