/*
 * Talks to the Cloudbeds REST API over HttpClient, sending the configured API key in the x-api-key
 * header of each request, and caches some of what it reads. GetCloudbedReservations and
 * GetCloudbedCheckoutReservations fill the shared Reservations list and push NextRefresh forward.
 * PostItems looks reservations up in that list, so one of those loads must run first. GetCheckOuts
 * and GetTransactions return fresh lists instead of caching them. GetCartItem turns a transaction
 * into a till CartItem through the local price list. CloudbedBilledCheckouts holds references
 * already billed; GetCloudbedReservations empties it and GetCheckOuts reloads it from the local
 * database.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using privitix.classes;
using privitix.classes.entity;

namespace vallania.classes.cloudbed
{
   internal class CloudbedApi
   {
      public const String CLOUDBED_API_URL = "https://hotels.cloudbeds.com/api/v1.1/";
      public const String CLOUDBED_CUSTOM_ITEM = "custom_item";
      /// <summary>
      /// Shared reservation cache, replaced only by a successful getReservations reply and read by
      /// PostItems.
      /// </summary>
      public List<CloudbedReservation> Reservations { get; set; }
      public List<CloudbedItem> Items { get; set; }
      /// <summary>
      /// Earliest time for the next reservation refresh: MinValue until the first successful load,
      /// then now plus 5 minutes after a checked-in load or 15 minutes after a checked-out load.
      /// </summary>
      public DateTime NextRefresh = DateTime.MinValue;

      public const String CLOUDBED_FINAL_NOTE = "CheckedOut: ";

      /// <summary>
      /// Liste der bereits abgerechneten Checkouts (Formal aus dem RequestNr Feld)
      /// </summary>
      public List<String> CloudbedBilledCheckouts { get; set; } = new List<string>();


      public const String CLOUDBED_PAYMENT = "payment";
      /// <summary>
      /// Look-back window for GetCheckOuts: checkOutFrom is set to today minus this many days.
      /// </summary>
      public const Int32 CLOUDBED_MAX_CHECKOUT_DAYS = 31;
      public const Int32 CLOUDBED_REFRESH_MINUTES = 5;


      /// <summary>
      /// Prüft die Authorisierung gegenüber der Cloudbed API
      /// </summary>
      /// <returns></returns>
      public async Task<Boolean> CheckAuthorization()
      {
         Uri uri = new Uri( GlobalVars.Setting.CloudBedApiUrl + "userinfo");
         HttpClient httpClient = new HttpClient {DefaultRequestHeaders = {{"x-api-key", GlobalVars.Setting.CloudBedApiKey}}};
         HttpResponseMessage response = await httpClient.GetAsync(uri.ToString());
         // True for any 2xx reply. An error status returns false rather than throwing, while a
         // transport failure propagates as an exception.
         return response.IsSuccessStatusCode;
      }

      [Obsolete]
      public Boolean IsAuthorized()
      {
         return true;
      }

      /// <summary>
      /// Liest die Reservationen von Cloudbed
      /// </summary>
      /// <returns></returns>
      public async Task GetCloudbedReservations()
      {
         Uri uri = new Uri( GlobalVars.Setting.CloudBedApiUrl + "getReservations?status=checked_in&includeGuestsDetails=false");
         HttpClient httpClient = new HttpClient {DefaultRequestHeaders = {{"x-api-key", GlobalVars.Setting.CloudBedApiKey}}};
         HttpResponseMessage response = await httpClient.GetAsync(uri.ToString());
         var str = await response.Content.ReadAsStringAsync();
         var roomRequest = JsonConvert.DeserializeObject<CloudbedGetReservationResponse>(str);

         // A null or unsuccessful reply leaves the previous Reservations and NextRefresh
         // untouched, so callers keep working with the older data.
         if (roomRequest != null && roomRequest.success)
         {
            Reservations = roomRequest.data;
            NextRefresh = DateTime.Now.AddMinutes(CLOUDBED_REFRESH_MINUTES); // Das quotenlimit (stuss)
         }

         // Reset whatever the reply was, so the next GetCheckOuts reads the billed list from the
         // database again.
         CloudbedBilledCheckouts = new List<string>();

      }

      public async Task<List<CloudbedReservation>> GetCheckOuts()
      {
         // An empty list triggers a database read, so if the billed table itself is empty, the
         // read repeats on every call.
         if (CloudbedBilledCheckouts.Count == 0)
            GetCloudbedBilled();

         // Only checkouts from the last CLOUDBED_MAX_CHECKOUT_DAYS days are requested, with the
         // date sent as yyyy-MM-dd.
         Uri uri = new Uri( GlobalVars.Setting.CloudBedApiUrl + "getReservations?status=checked_out&includeGuestsDetails=false&checkOutFrom="
                        + DateTime.Today.AddDays(-CLOUDBED_MAX_CHECKOUT_DAYS).ToString("yyyy-MM-dd"));
         HttpClient httpClient = new HttpClient {DefaultRequestHeaders = {{"x-api-key", GlobalVars.Setting.CloudBedApiKey}}};
         HttpResponseMessage response = await httpClient.GetAsync(uri.ToString());
         var str = await response.Content.ReadAsStringAsync();
         var roomRequest = JsonConvert.DeserializeObject<CloudbedGetReservationResponse>(str);

         if (roomRequest != null && roomRequest.success)
         {
            return roomRequest.data;
         }

         // A failed or unparseable reply returns null rather than an empty list, so callers must
         // check for null.
         return null;

      }

      public async Task<List<CloudbedTransaction>> GetTransactions( String ReservationId)
      {
         Uri uri = new Uri(GlobalVars.Setting.CloudBedApiUrl + "getTransactions?reservationID="+ReservationId);
         HttpClient httpClient = new HttpClient { DefaultRequestHeaders = { { "x-api-key", GlobalVars.Setting.CloudBedApiKey } } };
         HttpResponseMessage response = await httpClient.GetAsync(uri.ToString());
         var str = await response.Content.ReadAsStringAsync();
         var transations = JsonConvert.DeserializeObject<CloudbedGetTransactionResponse>(str);

         if (transations != null && transations.success)
         {
            return transations.data;
         }

         // Follows the same null-on-failure rule as GetCheckOuts.
         return null;
      }

      public async Task GetCloudbedCheckoutReservations()
      {
         Uri uri = new Uri( GlobalVars.Setting.CloudBedApiUrl + "getReservations?status=checked_out&includeGuestsDetails=false");
         HttpClient httpClient = new HttpClient {DefaultRequestHeaders = {{"x-api-key", GlobalVars.Setting.CloudBedApiKey}}};
         HttpResponseMessage response = await httpClient.GetAsync(uri.ToString());
         var str = await response.Content.ReadAsStringAsync();
         var roomRequest = JsonConvert.DeserializeObject<CloudbedGetReservationResponse>(str);

         // As in GetCloudbedReservations, a failed reply keeps the old Reservations and
         // NextRefresh.
         if (roomRequest != null && roomRequest.success)
         {
            Reservations = roomRequest.data;
            NextRefresh = DateTime.Now.AddMinutes(CLOUDBED_REFRESH_MINUTES * 3); // Das quotenlimit (stuss)
         }
      }

      public async Task GetCloudbedItems()
      {
         Uri uri = new Uri( GlobalVars.Setting.CloudBedApiUrl + "getItems");
         HttpClient httpClient = new HttpClient {DefaultRequestHeaders = {{"x-api-key", GlobalVars.Setting.CloudBedApiKey}}};
         HttpResponseMessage response = await httpClient.GetAsync(uri.ToString());
         var str = await response.Content.ReadAsStringAsync();
         var roomRequest = JsonConvert.DeserializeObject<CloudbedGetItemResponse>(str);

         // The success flag is not consulted here: any reply that parses replaces Items with its
         // data, which may be null.
         if (roomRequest != null)
         {
            Items = roomRequest.data;
         }
      }




      public async Task<CloudbedPostItemResponseData> PostItems( String ReservationId, Decimal GrossTotal, List< CartItem > CartItems)
      {
         // Reservations must already be loaded. The reservation is found by exact reservationID
         // match, and an unknown ID returns null without sending any request.
         var reservation = Reservations.FirstOrDefault(q => q.reservationID == ReservationId);
         if (reservation != null)
         {

            List<CloudbedCustomItem> CloudbedCustomItems = new List< CloudbedCustomItem>();
            foreach (var _item in CartItems)
            {
               // Cart lines are merged by PLU and identical gross price. For example, PLU 101 at
               // 3.50 with 2 pieces and then 1 piece becomes one entry with quantity 3, while PLU
               // 101 at 3.00 stays a separate entry.
               var existingItem = CloudbedCustomItems.FirstOrDefault(q => q.itemSKU.Equals(_item.PLU.ToString()) && q.itemPrice == _item.GrossPrice);
               if (existingItem != null)
               {
                  // Convert.ToInt32 rounds half to even, so 2.5 pieces add 2 and 3.5 pieces add 4.
                  existingItem.itemQuantity += Convert.ToInt32( _item.Pieces);
               }
               else
               {
                  CloudbedCustomItems.Add(new CloudbedCustomItem(_item));
               }

            }

            // Posting happens only when the merged lines reproduce the receipt total exactly. For
            // example, 0.5 kg at 4.00 becomes quantity (Int32)0.5 = 0 in the CloudbedCustomItem
            // constructor, which sums to 0.00 instead of 2.00, so nothing is posted and null is
            // returned.
            if (GrossTotal == CloudbedCustomItems.Sum(q => q.getGrossTotal()))
            {
               // roomID comes from the guestList entry keyed by the main guestID as text, and
               // referenceID carries the till's next invoice number.
               CloudbedPostCustomItem PostCbItem = new CloudbedPostCustomItem()
               {
                  reservationID = ReservationId,
                  guestID = reservation.guestID,
                  items = CloudbedCustomItems,
                  roomID = reservation.guestList[reservation.guestID.ToString()].roomID,
                  referenceID = GlobalVars.Billing.NextInvoiceNumber.ToString()
               };

               Uri uri = new Uri(GlobalVars.Setting.CloudBedApiUrl + "postCustomItem");
               HttpClient httpClient = new HttpClient {DefaultRequestHeaders = {{"x-api-key", GlobalVars.Setting.CloudBedApiKey}}};
               // Sent as form fields, not JSON; CloudbedPostCustomItem.ToFormUrlEncodedContent
               // builds the items[n][field] layout.
               HttpResponseMessage response = await httpClient.PostAsync( uri.ToString(), PostCbItem.ToFormUrlEncodedContent());
               var str = await response.Content.ReadAsStringAsync();
               var res = JsonConvert.DeserializeObject< CloudbedPostItemResponseData>(str);

               // A non-success reply falls through to the null return, just like an unknown
               // reservation or a total mismatch.
               if (res != null && res.success) return res;

            }
         }

         return null;
      }

      public CartItem GetCartItem( CloudbedTransaction cloudbedTransaction)
      {
         try
         {
            // The price list lookup falls back in order: description, then transaction category,
            // then both again with the second argument set to true. The first non-null match wins.
            PriceListItem priceListItem = GlobalVars.DataBase.GetPriceListItemByName(cloudbedTransaction.description);
            if ( priceListItem == null) priceListItem = GlobalVars.DataBase.GetPriceListItemByName(cloudbedTransaction.transactionCategory);
            if ( priceListItem == null) priceListItem = GlobalVars.DataBase.GetPriceListItemByName(cloudbedTransaction.description, true);
            if ( priceListItem == null) priceListItem = GlobalVars.DataBase.GetPriceListItemByName(cloudbedTransaction.transactionCategory, true);

            CartItem cartItem = new CartItem(priceListItem);

            cartItem.Pieces = (Decimal)cloudbedTransaction.quantity;
            // The unit price is the transaction amount divided by its quantity, rounded to cents:
            // an amount of 10.00 for quantity 3 gives 3.33. A quantity of 0 throws
            // DivideByZeroException, which the catch below turns into null.
            cartItem.GrossPrice = Math.Round( (Decimal)cloudbedTransaction.amount / (Decimal)cloudbedTransaction.quantity,2);

            // For price list items that allow free text, the Cloudbeds description is appended to
            // the item description and also stored as the entered text.
            if (cartItem.PermitEnterText)
            {
               cartItem.Description = cartItem.Description + " " + cloudbedTransaction.description;
               cartItem.TextEntered = cloudbedTransaction.description;
            }

            // Both are cleared after construction, so whatever the constructor set for print
            // target and dispensing code does not carry over.
            cartItem.PrintTo = null;
            cartItem.DispensingSystemCode = null;

            return cartItem;

         }
         catch (Exception e)
         {
            // Any exception during lookup or conversion is logged and the method returns null.
            Log.LogError(e, "CloudbedApi.GetCartItem", true);
         }

         return null;
      }



      /// <summary>
      /// Holt die von Kassa abgerechneten Checkouts Aus der Arbeitsdatenbank (Tabelle Cloudbed)
      /// </summary>
      private void GetCloudbedBilled()
      {

         CloudbedBilledCheckouts.Clear();
         DataTable CloudbedCheckouts =
            GlobalVars.DataBase.ExecuteGetDataTable(
               GlobalVars.SQLCommand.CloudBedCheckOutsBilled(),DataBase.DatabaseType.LocaleDatabase);

         foreach (DataRow Row in CloudbedCheckouts.Rows)
         {
            // The stored RequestNr carries the CLOUDBED_FINAL_NOTE prefix; stripping it leaves the
            // bare reference, so "CheckedOut: R123" becomes "R123".
            CloudbedBilledCheckouts.Add(Row["RequestNr"].ToString().Replace(CLOUDBED_FINAL_NOTE,""));
         }


      }

   }

}
