/*
 * Models a payment receipt as nested JSON-mapped classes, with BlueCodeReceipt as the root holding
 * two ids and one Receipt. ToJson serializes the whole object graph with Newtonsoft.Json, using
 * the JsonProperty names rather than the C# names. Money is always carried as an Amount of whole
 * cents plus a currency. Several members come with defaults (currency "EUR", country "AT", display
 * flags "true", a ready DisplayConfiguration), so a receipt built with only a few properties set
 * still emits those fields.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace cardsandkeys.classes
{
    /// <summary>
    /// Root envelope; only these three properties appear at the top level of the JSON.
    /// </summary>
    public class BlueCodeReceipt
    {
        [JsonProperty("branch_ext_id")]
        public string BranchExtId { get; set; }

        [JsonProperty("acquirer_tx_id")]
        public string AcquirerTxId { get; set; }

        [JsonProperty("receipt")]
        public Receipt ReceiptDocument { get; set; }

        /// <summary>
        /// Uses default serializer settings, so unset reference properties and lists are written as
        /// JSON null rather than omitted.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public class AdditionalInformation
        {
            [JsonProperty("code")]
            public string Code { get; set; }

            [JsonProperty("message")]
            public string Message { get; set; }

            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }
        }

        /// <summary>
        /// Money in integer minor units: new Amount(1250) serializes as
        /// {"amount":1250,"currency":"EUR"}, meaning 12.50 EUR.
        /// </summary>
        public class Amount
        {
            /// <summary>
            /// A parameterless constructor leaves AmountInCent at 0 and is the one used by object
            /// initializers.
            /// </summary>
            public Amount() { }
            public Amount(int amountInCent)
            {
                this.AmountInCent = amountInCent;
            }
            [JsonProperty("amount")]
            public int AmountInCent { get; set; }

            /// <summary>
            /// The initializer runs for both constructors, so currency is "EUR" unless it is
            /// overwritten afterwards.
            /// </summary>
            [JsonProperty("currency")]
            public string Currency { get; set; } = "EUR";
        }

        public class Branch
        {
            [JsonProperty("bon")]
            public string Bon { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("cashier")]
            public string Cashier { get; set; }

            [JsonProperty("city")]
            public string City { get; set; }

            [JsonProperty("phone")]
            public string Phone { get; set; }

            [JsonProperty("pos")]
            public string Pos { get; set; }

            [JsonProperty("register")]
            public string Register { get; set; }

            [JsonProperty("street")]
            public string Street { get; set; }

            [JsonProperty("website")]
            public string Website { get; set; }

            [JsonProperty("zip")]
            public string Zip { get; set; }

            [JsonProperty("area_id")]
            public string AreaId { get; set; }

            [JsonProperty("table_id")]
            public string TableId { get; set; }
        }

        public class Discount
        {
            [JsonProperty("amount")]
            public Amount Amount { get; set; }

            [JsonProperty("description")]
            public string Description { get; set; }
        }

        /// <summary>
        /// The flags are strings, so they serialize as quoted "true" values, not JSON booleans.
        /// </summary>
        public class DisplayConfiguration
        {
            [JsonProperty("show_quantity")]
            public string ShowQuantity { get; set; } = "true";

            [JsonProperty("show_single_amount")]
            public string ShowSingleAmount { get; set; } = "true";

            [JsonProperty("show_tax_category")]
            public string ShowTaxCategory { get; set; } = "true";
        }

        public class Item
        {
            [JsonProperty("description")]
            public string Description { get; set; }

            [JsonProperty("ean")]
            public string Ean { get; set; }

            [JsonProperty("product_category")]
            public string ProductCategory { get; set; }

            /// <summary>
            /// Decimal, so fractional quantities such as 0.5 serialize exactly.
            /// </summary>
            [JsonProperty("quantity")]
            public decimal Quantity { get; set; }

            [JsonProperty("single_amount")]
            public Amount SingleAmount { get; set; }

            [JsonProperty("tax_category")]
            public string TaxCategory { get; set; }

            [JsonProperty("total_amount")]
            public Amount TotalAmount { get; set; }

            /// <summary>
            /// Left null, this is written as "sub_items": null, not as an empty array.
            /// </summary>
            [JsonProperty("sub_items")]
            public List<SubItem> SubItems { get; set; }
        }

        /// <summary>
        /// The points fields are plain ints, so an unset value is written as 0.
        /// </summary>
        public class Loyalty
        {
            [JsonProperty("closing_points_balance")]
            public int ClosingPointsBalance { get; set; }

            [JsonProperty("loyalty_member_id")]
            public string LoyaltyMemberId { get; set; }

            [JsonProperty("opening_points_balance")]
            public int OpeningPointsBalance { get; set; }

            [JsonProperty("points_gained")]
            public int PointsGained { get; set; }

            [JsonProperty("points_spend")]
            public int PointsSpend { get; set; }

            [JsonProperty("title")]
            public string Title { get; set; }
        }

        public class Merchant
        {
            [JsonProperty("branch")]
            public Branch Branch { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("uid")]
            public string Uid { get; set; }
        }

        public class Payment
        {
            [JsonProperty("acquirer_tx_id")]
            public string AcquirerTxId { get; set; }

            [JsonProperty("paid")]
            public Amount Paid { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("aid")]
            public string Aid { get; set; }

            /// <summary>
            /// authCode and lastFour are camelCase JSON keys while the other keys are snake_case,
            /// so renaming them changes the emitted format.
            /// </summary>
            [JsonProperty("authCode")]
            public string AuthCode { get; set; }

            [JsonProperty("bid")]
            public string Bid { get; set; }

            [JsonProperty("bin")]
            public string Bin { get; set; }

            [JsonProperty("lastFour")]
            public string LastFour { get; set; }

            [JsonProperty("tid")]
            public string Tid { get; set; }

            [JsonProperty("gift_card_type")]
            public string GiftCardType { get; set; }
        }

        public class Receipt
        {
            [JsonProperty("additional_information")]
            public AdditionalInformation AdditionalInformation { get; set; }

            [JsonProperty("discounts")]
            public List<Discount> Discounts { get; set; }

            [JsonProperty("invoice_number")]
            public string InvoiceNumber { get; set; }

            [JsonProperty("items")]
            public List<Item> Items { get; set; }

            /// <summary>
            /// Serialized as an array, so a receipt can carry several loyalty entries.
            /// </summary>
            [JsonProperty("loyalty")]
            public List<Loyalty> Loyalty { get; set; }

            [JsonProperty("merchant")]
            public Merchant Merchant { get; set; }

            [JsonProperty("notes")]
            public string Notes { get; set; }

            [JsonProperty("payments")]
            public List<Payment> Payments { get; set; }

            [JsonProperty("pre_discount_amount")]
            public Amount PreDiscountAmount { get; set; }

            [JsonProperty("signature")]
            public Signature Signature { get; set; }

            [JsonProperty("taxes")]
            public List<Tax> Taxes { get; set; }

            [JsonProperty("total_amount")]
            public Amount TotalAmount { get; set; }

            /// <summary>
            /// Non-nullable, so an unset value serializes as 0001-01-01T00:00:00 rather than being
            /// left out.
            /// </summary>
            [JsonProperty("transaction_date_and_time")]
            public DateTime TransactionDateAndTime { get; set; }

            /// <summary>
            /// Created with every receipt, so the three display flags are emitted unless this is
            /// set to null.
            /// </summary>
            [JsonProperty("display_configuration")]
            public DisplayConfiguration DisplayConfiguration { get; set; } = new DisplayConfiguration();

            /// <summary>
            /// Defaults to "AT" and needs to be set explicitly for any other country.
            /// </summary>
            [JsonProperty("country")]
            public string Country { get; set; } = "AT";
        }

        public class Signature
        {
            [JsonProperty("qr_code_value")]
            public string QrCodeValue { get; set; }

            [JsonProperty("url")]
            public string Url { get; set; }

            /// <summary>
            /// Like the other DateTime members here, these are never null and emit
            /// DateTime.MinValue when unset.
            /// </summary>
            [JsonProperty("tse_timestamp_start")]
            public DateTime TseTimestampStart { get; set; }

            [JsonProperty("tse_timestamp_end")]
            public DateTime TseTimestampEnd { get; set; }

            [JsonProperty("tse_transaction_number")]
            public string TseTransactionNumber { get; set; }

            [JsonProperty("tse_signature_number")]
            public string TseSignatureNumber { get; set; }

            [JsonProperty("tse_serial_number")]
            public string TseSerialNumber { get; set; }

            [JsonProperty("tse_signature")]
            public string TseSignature { get; set; }

            [JsonProperty("tse_log_time_format")]
            public string TseLogTimeFormat { get; set; }

            [JsonProperty("tse_public_key")]
            public string TsePublicKey { get; set; }

            [JsonProperty("tse_algorithm")]
            public string TseAlgorithm { get; set; }

            [JsonProperty("tse_process_data")]
            public string TseProcessData { get; set; }

            [JsonProperty("tse_process_type")]
            public string TseProcessType { get; set; }

            /// <summary>
            /// Also a non-nullable DateTime, so it is always present in the JSON.
            /// </summary>
            [JsonProperty("tse_first_order")]
            public DateTime TseFirstOrder { get; set; }

            [JsonProperty("tse_additional_legal_text")]
            public string TseAdditionalLegalText { get; set; }

            [JsonProperty("tse_additional_data")]
            public List<TseAdditionalDatum> TseAdditionalData { get; set; }
        }

        public class SubItem
        {
            [JsonProperty("description")]
            public string Description { get; set; }

            [JsonProperty("quantity")]
            public decimal Quantity { get; set; }

            [JsonProperty("single_amount")]
            public Amount SingleAmount { get; set; }

            [JsonProperty("tax_category")]
            public string TaxCategory { get; set; }

            [JsonProperty("total_amount")]
            public Amount TotalAmount { get; set; }
        }

        public class Tax
        {
            [JsonProperty("description")]
            public string Description { get; set; }

            /// <summary>
            /// A string, so the percentage is written exactly as provided, with no numeric
            /// formatting.
            /// </summary>
            [JsonProperty("percentage")]
            public string Percentage { get; set; }

            /// <summary>
            /// ValueTax and ValueTotal use Amount, so they are cents plus currency like every other
            /// sum on the receipt.
            /// </summary>
            [JsonProperty("value_tax")]
            public Amount ValueTax { get; set; }

            [JsonProperty("value_total")]
            public Amount ValueTotal { get; set; }
        }

        public class TseAdditionalDatum
        {
            [JsonProperty("key")]
            public string Key { get; set; }

            [JsonProperty("display_name")]
            public string DisplayName { get; set; }

            [JsonProperty("value")]
            public string Value { get; set; }
        }
    }
}
