using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace vallania.classes.cloudbed
{
   /// <summary>
   /// Request for posting a catalogue item by itemID.
   /// </summary>
   public class CloudbedPostItem
   {
      public int? propertyID {
         get;
         set;
      }// OPTIONAL - numeric ID of the Cloudbeds property sold to. Mandatory when using partner's access token.
      public string reservationID {
         get;
         set;
      }// OPTIONAL - reservation ID. Either reservationID or houseAccountID needs to be provided. If both are provided, houseAccountID is ignored.
      public int? houseAccountID {
         get;
         set;
      }// OPTIONAL - house account ID. Mandatory if reservationID is not provded or no reservation available. If both houseAccountID and reservationID are provded, houseAccountID is ignored.
      public string subReservationID {
         get;
         set;
      }// OPTIONAL - sub reservation ID, can be obtained from getReservations endpoint
      public int itemID {
         get;
         set;
      }// mandatory - internal item id used when adding item / posting item to reservation or invoice.Use getItems endpoint to get relevant items.
      public int itemQuantity {
         get;
         set;
      }//  mandatory - quantity of item.
      public string itemPrice {
         get;
         set;
      }// optional - unit price of item. This is optional and when not set, the Cloudbeds calculates the price based on the item's sku being sold.
      public string itemNote {
         get;
         set;
      }// OPTIONAL - a note for the transaction item being posted.This parameter accepts string 
      public bool itemPaid {
         get;
         set;
      }// OPTIONAL - This parameter is to set if the item is pre - paid (paid during adding item, when API call is made) or if it is to be paid later. Default value is false.

      /// <summary>
      /// DateTime representing when the sale has been made - mandatory - by default it should be date.today().
      /// </summary>
      public DateTime saleDate { get; set; } 
      public List<CloudbedPayment> payments {
         get;
         set;
      }// OPTIONAL - Payment related to item being posted.
      public string ToJson()
      {

         return JsonConvert.SerializeObject(this, new JsonSerializerSettings
         {
            ContractResolver = contractResolver,
            Formatting = Formatting.Indented
         });
      }


      /// <summary>
      /// Never assigned here, so ToJson uses the default resolver.
      /// </summary>
      DefaultContractResolver contractResolver;

   }

   /// <summary>
   /// Request for postCustomItem; only ToFormUrlEncodedContent is used for the call.
   /// </summary>
   public class CloudbedPostCustomItem
   {
      public int? propertyID {
         get;
         set;
      }//OPTIONAL - numeric ID of the Cloudbeds property sold to.Mandatory when using partner's access token.
      public string reservationID {
         get;
         set;
      }//OPTIONAL - reservation ID.Either reservationID or houseAccountID needs to be provided.If both are provided, houseAccountID is ignored.
      public int? houseAccountID {
         get;
         set;
      }//OPTIONAL - house account ID.Mandatory if reservationID is not provded or no reservation available.If both houseAccountID and reservationID are provded, houseAccountID is ignored.
      public string referenceID {
         get;
         set;
      }//OPTIONAL - reference ID i.e receipt or invoice number.System generated invoice number will be used if not provided
      public string subReservationID {
         get;
         set;
      }//OPTIONAL - sub reservation ID, can be obtained from getReservations no need to provide this if you are providing roomID
      public string roomID {
         get;
         set;
      }//OPTIONAL - This roomID can be obtained from getReservations.since we only need roomID, there are no specific mandatory parameters for including Room Details as explaind for reservationId
      public List<CloudbedCustomItem> items {
         get;
         set;
      }// List of items
      public DateTime saleDate {
         get;
         set;
      }// OPTIONAL - Date representing when the sale has been made
      public int? guestID {
         get;
         set;
      }//OPTIONAL - Cutomer's guest ID (reservation_guests.id)
      public string guestName {
         get;
         set;
      }//OPTIONAL - Customer name
      public List<CloudbedPayment> payments {
         get;
         set;
      }//OPTIONAL - Payment related to item being posted
      public bool itemPaid {
         get;
         set;
      }//OPTIONAL - Boolean param to check if the item is paid or not.If item is supposed to be paid and is being added when posted with this flag the amount would be subracted from balance
      public string ToJson()
      {

         return JsonConvert.SerializeObject(this, new JsonSerializerSettings
         {
            ContractResolver = contractResolver,
            Formatting = Formatting.Indented
         });
      }

      DefaultContractResolver contractResolver;

      /// <summary>
      /// Sends only reservation, reference, room, guest and per-item ID, name, category, quantity
      /// and price; taxes, notes, SKU and payments are left out.
      /// </summary>
      public FormUrlEncodedContent ToFormUrlEncodedContent( )
      {
         var param = new Dictionary<string, string>();
         param.Add("reservationID", reservationID);
         param.Add("referenceID", referenceID);
         param.Add("roomID", roomID);
         // A null guestID turns into an empty string.
         param.Add("guestID", guestID.ToString());

         // Items are indexed as items[0], items[1] and so on, in list order.
         for (var c = 0; c < items.Count; c++)
         {
            param.Add("items[" + c + "][appItemID]", items[c].appItemID);
            param.Add("items[" + c + "][itemName]", items[c].itemName);
            param.Add("items[" + c + "][itemCategoryName]", items[c].itemCategoryName);
            param.Add("items[" + c + "][itemQuantity]", items[c].itemQuantity.ToString());
            // en-US with two decimals keeps a point as separator whatever the till's locale, e.g.
            // 4.5 becomes "4.50".
            param.Add("items[" + c + "][itemPrice]", items[c].itemPrice.ToString("0.00", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")));
         }

         return new FormUrlEncodedContent( param);
      }


   }



   /// <summary>
   /// Payment entry; an amount of 0 makes the service use the transaction total.
   /// </summary>
   public class CloudbedPayment
   {
      public string paymentType {
         get;
         set;
      }// Payment type name (available as a hotel config parameter) than can be used for payment

      /// <summary>
      /// if 0 - the entered payments amount will be ignored and total amount of the transaction will be used
      /// </summary>
      public float amount {
         get;
         set;
      }// amount.If here's set 0 - the entered payments amount will be ignored and total amount of the transaction will be used
      public string notes {
         get;
         set;
      }//  notes for the transaction. This parameter accepts string
   }



   public class CloudbedItemResponseData
   {
      public string soldProductID { get; set; }// OPTIONAL - Response when item is posted to reservation
      public string transactionID {
         get;
         set;
      }// OPTIONAL - Response when item is posted to invoice
      public string note {
         get;
         set;
      }//  OPTIONAL - Response when item is posted to invoice
   }

   /// <summary>
   /// Reply of postCustomItem; PostItems returns it only when success is true.
   /// </summary>
   public class CloudbedPostItemResponseData
   {
      public bool success { get; set; }
      public CloudbedItemResponseData data { get; set; }
      public string ToJson()
      {

         return JsonConvert.SerializeObject(this, new JsonSerializerSettings
         {
            ContractResolver = contractResolver,
            Formatting = Formatting.Indented
         });
      }


      DefaultContractResolver contractResolver;
      public CloudbedPostItemResponseData()
      {
         // In case there are keys sent from JS which are not defined in your model,
         // javascript "myCamelCasedFormerlyKey" camel naming would become "myCamelCasedFormerlyKey" for .net
         // instead of "MyCamelCasedFormerlyKey" allowing model items to be actually bound
         contractResolver = new DefaultContractResolver();
         contractResolver.NamingStrategy = new CamelCaseNamingStrategy
         {
            OverrideSpecifiedNames = false
         };
      }

   }



}
