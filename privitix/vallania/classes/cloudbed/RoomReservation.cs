/*
 * Flattens a Cloudbeds reservation into its ID, guest name, room ID and room name; the
 * parameterless constructor leaves all four null.
 */
namespace vallania.classes.cloudbed
{
   internal class RoomReservation
   {
      public RoomReservation()
      {

      }

      public RoomReservation( CloudbedReservation cloudbedReservation)
      {
         ReservationId = cloudbedReservation.reservationID;
         CustomerName = cloudbedReservation.guestName;
         // Room data comes from the guestList entry of the main guestID, turned into a text key by
         // concatenation with an empty string.
         RoomId = cloudbedReservation.guestList[cloudbedReservation.guestID + ""].roomID;
         RoomName = cloudbedReservation.guestList[cloudbedReservation.guestID + ""].roomName;

      }

      public string ReservationId { get; set; }
      public string CustomerName { get; set; }
      public string RoomId { get; set; }
      public string RoomName { get; set; }

   }
}
