/*
 * Client-side models and calls for a remote REST API. LoyaltyCard loads a customer's visit counts,
 * and TableOrder's static methods open a table, read its identifier or close it, each returning
 * the raw response body. Invoice collects Items, Payments and per-rate Tax buckets. Its Sign
 * method reuses a signature already stored in the local database, or else signs the receipt
 * through a FiskalTrust instance and stores the result. It then posts the signature to the API as
 * camel-cased JSON. Every request builds its URL from GlobalVars.Setting.ApiUrl and sends an
 * authorization header plus Content-Location-Id carrying the restaurant id.
 */
using privitix.classes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace vallania.api
{
    public class LoyaltyCard
    {
        public int MinVisits { get; set; }

        public int Visits { get; set; }

        public int CustomerId { get; set; }

        /// <summary>
        /// Requires a configured threshold above zero and visits that reach it. For example,
        /// MinVisits 10 with Visits 10 gives true, while MinVisits 0 gives false whatever the
        /// visits. Because a failed fetch zeroes both counts, a failure never reads as redeemable.
        /// </summary>
        public bool IsRedeemable => MinVisits > 0 && Visits >= MinVisits;

        /// <summary>
        /// Fills this instance in place rather than returning data. On a non-200 status nothing is
        /// changed, so earlier values stay. The CustomerId parameter hides the property of the same
        /// name.
        /// </summary>
        public async Task GetLoyaltyCard(int LocationId, int CustomerId, int SaleId)
        {
            try
            {
                Uri uri = new Uri(GlobalVars.Setting.ApiUrl + string.Format("/loyaltycard?customerid={0}&saleid={1}", CustomerId, SaleId));
                HttpClient httpClient = new HttpClient { BaseAddress = uri };
                // TryAddWithoutValidation skips header format checks, so the custom "api " scheme
                // followed by the key is accepted as the Authorization value.
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "api " + GlobalVars.Setting.ApiKey);
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Location-Id", GlobalVars.Setting.RestaurantId.ToString());
                var result = await httpClient.GetAsync(uri);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    // The response is parsed into a temporary LoyaltyCard, and only its two counts
                    // are copied. CustomerId comes from the argument, not from the response.
                    var Json = Newtonsoft.Json.JsonConvert.DeserializeObject<LoyaltyCard>(result.Content.ReadAsStringAsync().Result);
                    this.MinVisits = Json.MinVisits;
                    this.Visits = Json.Visits;
                    this.CustomerId = CustomerId;
                }
            }
            catch (Exception)
            {
                // Any exception zeroes the counts so IsRedeemable turns false. CustomerId keeps
                // whatever value it had before.
                this.MinVisits = 0;
                this.Visits = 0;
            }
        }
    }

    public class TableOrder
    {
        public const string DEFAULT_USER = "KUNDE";

        public class TableOrderResponse
        {
            public bool Succeed { get; set; }
            public object Data { get; set; }
        }

        /// <summary>
        /// One line of a table order. sideDishes nests further OrderItems, and orderDate defaults
        /// to the local time at construction.
        /// </summary>
        public class OrderItem
        {
            public DateTime orderDate { get; set; } = DateTime.Now;
            public int itemId { get; set; }
            public string description { get; set; }
            public decimal pieces { get; set; }
            public int? courseNr { get; set; }
            public string productionInfo { get; set; }
            public string textEntered { get; set; }
            public bool isSideDish { get; set; }
            public decimal? weight { get; set; }
            public string userName { get; set; }
            public List<OrderItem> sideDishes { get; set; }

            public OrderItem()
            {
                // Starts sideDishes as an empty list so callers can add side dishes without a null
                // check.
                sideDishes = new List<OrderItem>();
            }
        }

        public class OrderItemsRequest
        {
            public string OrderGuid { get; set; }
            public int TableId { get; set; }
            public List<OrderItem> OrderItems { get; set; }
        }

        public class TableOrderMessage
        {
            public string MessageGuid { get; set; }
            public int TableId { get; set; }
            public int LocationId { get; set; }
            public string UserName { get; set; }
            public string Subject { get; set; }
            public string Message { get; set; }
        }

        /// <summary>
        /// Sends a GET and returns the body text only on status 200. Any other status returns null,
        /// and so does an exception after it has been logged through Log.LogError, so callers must
        /// treat null as failure.
        /// </summary>
        public static async Task<string> OpenTable(int TableId)
        {
            try
            {
                Uri uri = new Uri(GlobalVars.Setting.ApiUrl + string.Format("/tableorder/opentable?tableid={0}", TableId));
                HttpClient httpClient = new HttpClient { BaseAddress = uri };
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "api " + GlobalVars.Setting.ApiKey);
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Location-Id", GlobalVars.Setting.RestaurantId.ToString());
                var result = await httpClient.GetAsync(uri);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    return result.Content.ReadAsStringAsync().Result;
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "TableOrder.OpenTable", true);
                return null;
            }
        }

        /// <summary>
        /// Uses the same request and null-on-failure pattern as OpenTable, against the
        /// tableidentifier endpoint.
        /// </summary>
        public static async Task<string> GetTableIdentifier(int TableId)
        {
            try
            {
                Uri uri = new Uri(GlobalVars.Setting.ApiUrl + string.Format("/tableorder/tableidentifier?tableid={0}", TableId));
                HttpClient httpClient = new HttpClient { BaseAddress = uri };
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "api " + GlobalVars.Setting.ApiKey);
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Location-Id", GlobalVars.Setting.RestaurantId.ToString());
                var result = await httpClient.GetAsync(uri);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    return result.Content.ReadAsStringAsync().Result;
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "TableOrder.GetTableIdentifier", true);
                return null;
            }
        }

        public static async Task<string> CloseTable(int TableId)
        {
            try
            {
                // Ids of zero or below return null without sending a request, so a null result
                // here can also mean an invalid id.
                if (TableId > 0)
                {
                    Uri uri = new Uri(GlobalVars.Setting.ApiUrl + string.Format("/tableorder/closetable?tableid={0}", TableId));
                    HttpClient httpClient = new HttpClient { BaseAddress = uri };
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "api " + GlobalVars.Setting.ApiKey);
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Location-Id", GlobalVars.Setting.RestaurantId.ToString());
                    var result = await httpClient.GetAsync(uri);
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        return result.Content.ReadAsStringAsync().Result;
                    }
                    return null;
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "TableOrder.CloseTable", true);
                return null;
            }
        }
    }
    
    public class Invoice
    {
        public long Id { get; set; }

        public long Number { get; set; }

        public DateTime Date { get; set; }

        public Customer Customer { get; set; }

        public string Area { get; set; }

        public string Table { get; set; }

        public string Chair { get; set; }

        public string User { get; set; }

        public string Guid { get; set; }

        public string CustomerReceipt { get; set; }

        public string MerchantReceipt { get; set; }

        public int PrintCounter { get; set; }

        public decimal Tip { get; set; }

        public decimal GrossTotal { get; set; }

        /// <summary>
        /// Derived from the items' own gross totals and rates, while GrossTotal is set separately.
        /// TaxTotal therefore matches the item taxes only when GrossTotal equals the item sum. For
        /// example, GrossTotal 12 with one item of gross 12 at 20% gives net 10 and tax 2.
        /// </summary>
        public decimal NetTotal
        {
            get
            {
                return this.Items.Sum(q => q.NetTotal);
            }
        }

        public decimal TaxTotal
        {
            get
            {
                return this.GrossTotal - this.NetTotal;
            }
        }

        public bool IsValid
        {
            get
            {
                // An unnumbered invoice (Number 0 or below) is never valid, even when balanced.
                // Otherwise the item gross sum must equal the payment sum exactly, for example
                // items of 8.50 and 3.50 against a single payment of 12.
                if (this.Number > 0)
                {
                    return this.Items.Sum(q => q.GrossTotal) == this.Payments.Sum(q => q.Amount);
                }
                return false;
            }
        }

        public string RKSV { get; set; }

        public InvoiceSignature Signature { get; set; }

        public List<Item> Items { get; set; } = new List<Item>();

        public List<Payment> Payments { get; set; } = new List<Payment>();

        public List<Tax> Taxes { get; set; } = new List<Tax>();

        /// <summary>
        /// Groups by exact rate. An item at 20% with gross 10 creates a bucket, and a later 20%
        /// item with gross 2 raises that bucket to 12. This only touches Taxes, so the item must be
        /// added to Items separately.
        /// </summary>
        public void AddTax(Item item)
        {
            Tax tax = Taxes.FirstOrDefault(q => q.Percentage == item.Tax);
            if (tax == null)
            {
                Taxes.Add(new Tax(item));
            }
            else
            {
                tax.AddTaxFromItem(item);
            }
        }

        /// <summary>
        /// Being async void, this cannot be awaited by callers, so completion is not observable.
        /// Every exception is caught and logged instead of propagating.
        /// </summary>
        public async void Sign()
        {
            try
            {
            FiskalTrust fiskalTrust = new FiskalTrust();
            InvoiceSignature signature = null;
            // A count of zero or below from the InvoiceIsSigned query means no stored signature,
            // so the receipt is signed now. Any other count reloads the stored signature and sends
            // it again.
            if (Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.InvoiceIsSigned(Number), DataBase.DatabaseType.LocaleDatabase)) <= 0)
            {
                // An invoice without items leaves signature null, so nothing is signed or posted.
                if (this.Items.Count > 0)
                {
                    fiskalTrust.Init(65536);
                    // If the signer does not report Connected after Init, signature stays null and
                    // no request is made.
                    if (fiskalTrust.Connected)
                    {
                        foreach (var item in Items)
                        {
                            // Pieces is widened to decimal. Each item passes its total gross,
                            // description and tax rate.
                            fiskalTrust.AddChargeItemValues((decimal)item.Pieces, item.GrossTotal, item.Description, item.Tax, 0);
                        }

                        foreach (var payment in Payments)
                        {
                            // Every payment is sent with the same fixed type value, whatever its
                            // description.
                            fiskalTrust.AddPayItemValues(payment.Amount, payment.Description, 0x4154000000000000);
                        }

                        // The receipt is signed under the invoice number, after all charge and pay
                        // items have been added.
                        fiskalTrust.SignReceipt(this.Number, 0x4154000000000000, null);
                        // The local save happens only when a signature string came back. The
                        // InvoiceSignature below is built either way, so it is posted even when
                        // that string is empty.
                        if (!string.IsNullOrEmpty(fiskalTrust.RKSVSignature))
                        {
                            string SQL = GlobalVars.SQLCommand.SaveSignatureData(Number, fiskalTrust);
                            GlobalVars.DataBase.ExecuteNonQuery(SQL, DataBase.DatabaseType.LocaleDatabase);
                        }
                        signature = new InvoiceSignature()
                        {
                            InvoiceId = Number,
                            ReceiptState = fiskalTrust.ReceiptState,
                            RKSVSignature = fiskalTrust.RKSVSignature,
                            ReceiptIdentification = fiskalTrust.ReceiptIdentification,
                            ReceiptStateData = fiskalTrust.ReceiptStateData
                        };
                        // StringsToKnow is stored as a JSON array in ZeroBillData when it has
                        // entries; otherwise ZeroBillData is null.
                        if (fiskalTrust.StringsToKnow.Count > 0)
                        {
                            signature.ZeroBillData = Newtonsoft.Json.JsonConvert.SerializeObject(fiskalTrust.StringsToKnow);
                        }
                        else
                        {
                            signature.ZeroBillData = null;
                        }
                    }
                }
            }
            else
            {
                // Only the first row of the stored-signature query is used. When there are no
                // rows, nothing is posted.
                DataTable table = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.FiskaltrustSigned(Number), DataBase.DatabaseType.LocaleDatabase);
                if (table.Rows.Count > 0)
                {
                    signature = new InvoiceSignature(table.Rows[0]);
                }
            }
            if (signature != null)
            {
                Uri uri = new Uri(GlobalVars.Setting.ApiUrl + "/invoice/AddInvoiceSignature");
                var content = new StringContent(signature.ToString(), Encoding.UTF8, "application/json");
                using (HttpClient httpClient = new HttpClient() { BaseAddress = uri })
                {
                    // This endpoint authenticates with the "pos " scheme and the POS connection
                    // password, unlike the "api " key used by the other calls.
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("authorization", "pos " + GlobalVars.Setting.POSConnectionPassword);
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Location-Id", GlobalVars.Setting.RestaurantId.ToString());
                    // Posts to the BaseAddress itself. The response is not inspected, so only
                    // exceptions reach the log.
                    await httpClient.PostAsync("", content);
                }
            }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Invoice.Sign", true);
            }
        }
    }

    public class Item
    {
        public int ItemId { get; set; }

        public int Plu { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }

        public string ProductionInfo { get; set; }

        public string TextEntered { get; set; }

        public int Pieces { get; set; }

        public decimal? Weight { get; set; }

        public decimal? Tare { get; set; }

        public decimal GrossTotal { get; set; }

        public decimal GrossListPrice { get; set; }

        public decimal? NetListPrice { get; set; }

        public decimal Tax { get; set; }

        public string BookedByUser { get; set; }

        public DateTime? OrderDate { get; set; }

        public long SaleNumber { get; set; }

        public long? SideDishFrom { get; set; }

        /// <summary>
        /// An item counts as a side dish when it refers to a parent through SideDishFrom, which
        /// comes from the IsSidedishFrom column.
        /// </summary>
        public bool IsSideDish
        {
            get
            {
                return SideDishFrom != null;
            }
        }

        public decimal NetTotal
        {
            get
            {
                // Tax is a percentage, not a fraction. For example, gross 11 at 10 gives 11 / 1.1
                // = 10, and the decimal division is not rounded.
                return this.GrossTotal / (1 + (this.Tax / 100));
            }
        }

        public decimal GivenRebatePercentage { get; set; }

        public string SoldCategory { get; set; }

        public Item()
        {

        }

        /// <summary>
        /// Columns that may be null (IsSidedishFrom, Weight, Tare, NetListPrice) are set only when
        /// not DBNull and otherwise stay null. A DBNull in any other converted column makes Convert
        /// throw. Code, BookedByUser, OrderDate, GivenRebatePercentage and SoldCategory are not
        /// read from the row and keep their defaults. GrossTotal comes from the spprice column.
        /// </summary>
        public Item(DataRow Data)
        {
            this.ItemId = Convert.ToInt32(Data["ID_BuffetMenue"]);
            this.Plu = Convert.ToInt32(Data["PLU"]);
            this.SaleNumber = Convert.ToInt64(Data["SaleNr"]);
            if (!Convert.IsDBNull(Data["IsSidedishFrom"]))
            {
                this.SideDishFrom = Convert.ToInt64(Data["IsSidedishFrom"]);
            }
            this.Description = Data["MenueDesc"].ToString();
            this.ProductionInfo = Data["ProductionInfo"].ToString();
            this.TextEntered = Data["TextEntered"].ToString();
            this.Pieces = Convert.ToInt32(Data["Pieces"]);
            if (!Convert.IsDBNull(Data["Weight"]))
            {
                this.Weight = Convert.ToDecimal(Data["Weight"]);
            }
            if (!Convert.IsDBNull(Data["Tare"]))
            {
                this.Tare = Convert.ToDecimal(Data["Tare"]);
            }
            this.GrossTotal = Convert.ToDecimal(Data["spprice"]);
            this.Tax = Convert.ToDecimal(Data["Tax"]);
            this.GrossListPrice = Convert.ToDecimal(Data["GrossListPrice"]);
            if (!Convert.IsDBNull(Data["NetListPrice"]))
            {
                this.NetListPrice = Convert.ToDecimal(Data["NetListPrice"]);
            }
        }
    }

    /// <summary>
    /// Holds one bucket per rate. Only the gross amount is stored, and the net and tax amounts are
    /// derived from it on each read.
    /// </summary>
    public class Tax
    {
        public decimal Percentage { get; set; }

        public decimal GrossAmount { get; set; }

        public decimal NetAmount
        {
            get
            {
                // For example, gross 12 at 20 gives 12 / 1.2 = 10 net, and TaxAmount is then 2.
                return this.GrossAmount / (1 + this.Percentage / 100);
            }
        }

        public decimal TaxAmount
        {
            get
            {
                return this.GrossAmount - this.NetAmount;
            }
        }

        public Tax()
        {

        }

        public Tax(Item item)
        {
            this.Percentage = item.Tax;
            this.GrossAmount = item.GrossTotal;
        }

        public Tax(decimal percentage, decimal grossAmount)
        {
            this.Percentage = percentage;
            this.GrossAmount = grossAmount;
        }

        public void AddTaxFromItem(Item item)
        {
            // Adds the item's gross without checking its rate, so the caller must match rates
            // first, as AddTax does.
            this.GrossAmount += item.GrossTotal;
        }
    }

    public class Payment
    {
        public long Id { get; set; }

        public string Description { get; set; }

        public decimal Amount { get; set; }

        public Payment()
        {

        }

        public Payment(DataRow Data)
        {
            // Id is read from the ID_ContactPaymentCategory column.
            this.Id = Convert.ToInt64(Data["ID_ContactPaymentCategory"]);
            this.Description = Data["PaymentCategoryDesc"].ToString();
            this.Amount = Convert.ToDecimal(Data["PaymentAmount"]);
        }
    }

    public class InvoiceSignature
    {
        public long InvoiceId { get; set; }

        public string RKSVSignature { get; set; }

        public string ReceiptIdentification { get; set; }

        public long ReceiptState { get; set; }

        public string ReceiptStateData { get; set; }

        public string ZeroBillData { get; set; }

        public InvoiceSignature() { }

        public InvoiceSignature(DataRow Data)
        {
            // The direct (long) casts unbox, so ID_Invoice and ftState must hold 64-bit integers.
            // A DBNull or another numeric type throws InvalidCastException. Text columns go
            // through ToString, so DBNull becomes an empty string here, whereas a freshly signed
            // invoice without StringsToKnow has a null ZeroBillData.
            this.InvoiceId = (long)Data["ID_Invoice"];
            this.RKSVSignature = Data["RKSVSignature"].ToString();
            this.ReceiptIdentification = Data["ftReceiptIdentification"].ToString();
            this.ReceiptState = (long)Data["ftState"];
            this.ReceiptStateData = Data["ftStateData"].ToString();
            this.ZeroBillData = Data["ftZeroBillData"].ToString();
        }

        /// <summary>
        /// Serializes to camel-cased JSON, for example InvoiceId becomes "invoiceId". Sign sends
        /// this string as its POST body.
        /// </summary>
        public override string ToString()
        {
            Newtonsoft.Json.JsonSerializerSettings Settings = new Newtonsoft.Json.JsonSerializerSettings
            {
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
            };
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Settings);
        }
    }
}
