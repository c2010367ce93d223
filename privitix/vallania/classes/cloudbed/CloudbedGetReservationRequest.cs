/*
 * Describes getReservations filters as a serializable object. ToJson renders every property as
 * indented JSON, including unset nullable dates as null.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace vallania.classes.cloudbed
{
   public class CloudbedGetReservationRequest
   {
      public int propertyID { get; set; }
      public String status { get; set; }
      public DateTime? resultsFrom { get; set; }
      public DateTime? resultsTo { get; set; }
      public DateTime? modifiedFrom { get; set; }
      public DateTime? modifiedTo { get; set; }
      public DateTime? checkInFrom { get; set; }
      public DateTime? checkInTo { get; set; }
      public DateTime? checkOutFrom { get; set; }
      public DateTime? checkOutTo { get; set; }
      public String roomID { get; set; }
      public String roomName { get; set; }
      public Boolean includeGuestsDetails { get; set; }
      public Boolean sortByRecent { get; set; }
      public int pageNumber { get; set; }
      public int pageSize { get; set; }

      /// <summary>
      /// No value is assigned to this field anywhere in the class, so ToJson passes a null resolver
      /// and Newtonsoft keeps the property names as declared, such as checkOutFrom.
      /// </summary>
      DefaultContractResolver contractResolver;
      public string ToJson()
      {

         return JsonConvert.SerializeObject(this, new JsonSerializerSettings
         {
            ContractResolver = contractResolver,
            Formatting = Formatting.Indented
         });
      }
   }
}
