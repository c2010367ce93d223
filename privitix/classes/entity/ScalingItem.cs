/*
 * Describes one weighing result and turns it into a single-line JSON message. The JsonProperty
 * attributes fix each key name, and the defaults preset the command, the units and a timestamp.
 * Total is computed from net weight and price rather than stored.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace privitix.classes.entity
{
    public class ScalingItem
    {
        [JsonProperty("id")]
        public int Id { get; set; } = 0;
        [JsonProperty("posNr")]
        public int PosNr { get; set; } = 0;
        [JsonProperty("description")]
        public string Description { get; set; } = null;
        [JsonProperty("weight")]
        public decimal Weight { get; set; } = 0;
        [JsonProperty("tare")]
        public decimal Tare { get; set; } = 0;
        [JsonProperty("pricePerKilo")]
        public decimal PricePerKilo { get; set; } = 0;
        [JsonProperty("netWeight")]
        public decimal NetWeight { get; set; } = 0;
        [JsonProperty("total")]
        public decimal Total
        {
            get
            {
                // No rounding is applied: 0.350 kg at 12.90 per kilo gives 4.51500. Weight and
                // Tare play no part.
                return this . NetWeight * this . PricePerKilo;
            }
        }
        private JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings ( ) {
            ContractResolver = new CamelCasePropertyNamesContractResolver ( ) };
        [JsonProperty("command")]
        public string Command { get; set; } = "GETWEIGHT";
        [JsonProperty("weightUnit")]
        public string WeightUnit { get; set; } = "kg";
        [JsonProperty("priceUnit")]
        public string PriceUnit { get; set; } = "EUR";
        /// <summary>
        /// Defaults to the local time at which the object was created.
        /// </summary>
        [JsonProperty("scaleDateTime")]
        public DateTime ScaleDateTime { get; set; } = DateTime . Now;
        [JsonProperty("totalUnit")]
        public string TotalUnit { get; set; } = "EUR";
        public ScalingItem ( )
        { }
        /// <summary>
        /// Formatting.None writes the JSON without indentation or line breaks.
        /// </summary>
        public string ToJson ( )
        {
            return JsonConvert . SerializeObject ( this , Formatting . None , jsonSerializerSettings );
        }
    }
}
