using System.Collections.Generic;

namespace vallania.classes.cloudbed
{
   /// <summary>
   /// Reservation as read from the getReservations JSON; property names match the JSON keys.
   /// </summary>
   public class CloudbedReservation
   {
      public string reservationID { get; set; }
      /// <summary>
      /// Main guest; posted with custom items and used as key into guestList.
      /// </summary>
      public int guestID { get; set; }
      public string guestName { get; set; }
      /// <summary>
      /// Guests of the reservation keyed by their guest ID as text.
      /// </summary>
      public Dictionary<string, CloudbedGuest> guestList { get; set; }
   }
}
