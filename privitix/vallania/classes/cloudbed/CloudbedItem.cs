using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using privitix.classes.entity;

namespace vallania.classes.cloudbed
{
   /// <summary>
   /// Item from getItems; price is an object because its JSON type can vary.
   /// </summary>
   public class CloudbedItem
   {
      // CategoryID is the internal ID of Item category.It also be used to find item by Category.
      public string itemID {
         get;
         set;
      }// unique identifier of the item
      public string sku {
         get;
         set;
      }// sku of the item
      public string itemCode {
         get;
         set;
      }// item code of the item
      public string name {
         get;
         set;
      }// name of the item
      public int? categoryID {
         get;
         set;
      }// internal category ID of the item
      public string categoryName {
         get;
         set;
      }// category name of the item
      public string description {
         get;
         set;
      }//  description of the item
      public Object price {
         get;
         set;
      }// unit amount of the item this is always required unless defaultPrice is set to false.Current defaultPrice is 0.If the Item's defaultPrice is set to false prices must be explicitly set when posting an item to reservation or Invoice or if not the API will assume the price is 0.
      public bool stockInventory {
         get;
         set;
      }//  stockable product. If the item is supposed to have stock or not
      public List<Tax> taxes {
         get;
         set;
      }// List of taxes and its values
      public double totalTaxes {
         get;
         set;
      }//  total taxes for the item
      public List<Fee> fees {
         get;
         set;
      }//  list of fees and its values
      public double totalFees {
         get;
         set;
      }// total fees amount for the item
      public double priceWithoutFeesAndTaxes {
         get;
         set;
      }// item amount without taxes and fees
      public double grandTotal {
         get;
         set;
      }// unit amount with taxes and fees
      public int? itemQuantity {
         get;
         set;
      }// available itemQuantity for the item 
      public int? reorderThreshold {
         get;
         set;
      }// minimum itemQuantity of item required in inventory
      public Boolean? reorderNeeded {
         get;
         set;
      }//  true if item's stock is below its value per reservationThreshold.
      public int? stopSell {
         get;
         set;
      }// will block reservation if Quantity equals or less
      public Boolean? stopSellMet {
         get;
         set;
      }// if true, the reservation cannot be made due to sold outs 
      public String ToJson()
      {

         return JsonConvert.SerializeObject(this, new JsonSerializerSettings
         {
            ContractResolver = contractResolver,
            Formatting = Formatting.Indented
         });
      }


      /// <summary>
      /// Camel case with OverrideSpecifiedNames false keeps explicit JsonProperty names and
      /// camel-cases the rest in ToJson.
      /// </summary>
      DefaultContractResolver contractResolver;
      public CloudbedItem()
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


   /// <summary>
   /// One sold line posted to a reservation; quantity times price gives the gross line total.
   /// </summary>
   public class CloudbedCustomItem
   {
      public string appItemID {
         get;
         set;
      }// unique identifier of the item being sold.This parameter is the SKU of the item in Cloudbeds system.
      public string itemSKU {
         get;
         set;
      }// item's sku of the item being sold.This parameter is the SKU of the item in Cloudbeds system.
      public int itemQuantity {
         get;
         set;
      }// quantity of the item sold.The itemQuantity for the Item will be adjusted based on this if the item is a stockable item .Total amount is calculated based on this.
      public decimal itemPrice {
         get;
         set;
      }// unit amount of the item sold..Total amount is calculated based on this.
      public string itemName {
         get;
         set;
      }// name of the item being sold.This parameter accepts string 
      public string itemCategoryName {
         get;
         set;
      }// item category name of the item being sold.This parameter accepts string 
      public string itemNote {
         get;
         set;
      }// additional note about the item the sold item. This parameter accepts string 

      /// <summary>
      /// Gross line total used by PostItems to check the sum, e.g. 3 times 4.50 gives 13.50.
      /// </summary>
      public decimal getGrossTotal()
      {
         return (Decimal) itemQuantity * itemPrice;
      }

      public List<Tax> taxes {
         get;
         set;
      }// List of taxes of the item being sold.Total amount is calculated based on taxes.
      public List<Fee> fees {
         get;
         set;
      }// List of fees of the item being sold.Total amount is calculated based on fees.
      public string ToJson()
      {

         return JsonConvert.SerializeObject(this, new JsonSerializerSettings
         {
            ContractResolver = contractResolver,
            Formatting = Formatting.Indented
         });
      }


      DefaultContractResolver contractResolver;
      public CloudbedCustomItem()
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

      public CloudbedCustomItem(CartItem cartItem)
      {
         contractResolver = new DefaultContractResolver();
         contractResolver.NamingStrategy = new CamelCaseNamingStrategy
         {
            OverrideSpecifiedNames = false
         };

         appItemID = cartItem.PLU.ToString();
         itemSKU = cartItem.PLU.ToString();
         // The cast cuts off any fraction, e.g. 1.5 pieces becomes 1.
         itemQuantity = (Int32)cartItem.Pieces;
         itemPrice = cartItem.GrossPrice;
         itemName = cartItem.Description;
         // Fixed category name for every line posted from the till.
         itemCategoryName = "SYNOVIA-Kassa";

         taxes = new List<Tax>();
            // The tax name is the rate, e.g. "20%", and the value is the tax amount, total minus
            // net, not a percentage.
            taxes.Add( new Tax{ taxName = cartItem.Tax.ToString()+"%" , taxValue = (double)(cartItem.Total - cartItem.NetTotal)});

      }
   }

   public class Fee
   {
      public string feeName { get; set; }// name  of the fee
      public double feeValue { get; set; }// value of the fee
   }

   public class Tax
   {
      public string taxName {
         get;
         set;
      }// name of the tax
      public double taxValue {
         get;
         set;
      }// value of the tax in percentage(for eg.5 for 5 % tax)
   }
   public class CloudbedGetItemResponse
   {
      public bool success { get; set; }
      public List<CloudbedItem> data { get; set; }
   }
}
