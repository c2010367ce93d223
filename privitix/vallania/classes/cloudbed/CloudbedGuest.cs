/*
 * Plain data shapes that Newtonsoft fills from getReservations and getTransactions replies.
 * Property names match the JSON keys as written, since no attributes or resolver rename them. The
 * two response classes wrap a success flag, a data list, a count and a total. The API class treats
 * a null reply or a false success flag as failure.
 */
using System.Collections.Generic;

namespace vallania.classes.cloudbed
{
   /// <summary>
   /// One guest entry of a reservation. Dates such as startDate and birthdate stay as received
   /// strings and are not parsed.
   /// </summary>
   public class CloudbedGuest
   {
      public string guestName { get; set; }
      public string guestFirstName { get; set; }
      public string guestLastName { get; set; }
      public string guestGender { get; set; }
      public string guestEmail { get; set; }
      public string guestPhone { get; set; }
      public string guestCellPhone { get; set; }
      public string guestAddress { get; set; }
      public string guestAddress2 { get; set; }
      public string guestCity { get; set; }
      public string guestState { get; set; }
      public string guestCountry { get; set; }
      public string guestZip { get; set; }
      public string guestBirthdate { get; set; }
      public string guestDocumentType { get; set; }
      public string guestDocumentNumber { get; set; }
      public string guestDocumentIssueDate { get; set; }
      public string guestDocumentIssuingCountry { get; set; }
      public string guestDocumentExpirationDate { get; set; }
      public string taxID { get; set; }
      public string companyTaxID { get; set; }
      public string companyName { get; set; }
      public string subReservationID { get; set; }
      public string startDate { get; set; }
      public string endDate { get; set; }
      public bool assignedRoom { get; set; }
      public bool isAnonymized { get; set; }
      /// <summary>
      /// The shown callers take roomID and roomName directly from the guest, not from this list.
      /// </summary>
      public List<Room> rooms { get; set; }

      public bool isMainGuest { get; set; }
      /// <summary>
      /// Read by PostItems and RoomReservation through the reservation's guestList, keyed by the
      /// guest ID as text.
      /// </summary>
      public string roomID { get; set; }

      public string roomName { get; set; }
   }

   public class Room
   {
      public string roomID { get; set; }
      public string roomName { get; set; }
      public string roomTypeName { get; set; }
      public string roomStatus { get; set; }

      public string subReservationID { get; set; }
   }

   public class CloudbedGetReservationResponse
   {
      public bool success { get; set; }
      public List<CloudbedReservation> data { get; set; }
      public int count { get; set; }
      public int total { get; set; }
   }

   public class CloudbedGetTransactionResponse
   {
      public bool success { get; set; }
      public List<CloudbedTransaction> data { get; set; }
      public int count { get; set; }
      public int total { get; set; }
   }

}
