

/*
 * Holds an alert's text, its kind, and the sending and receiving position numbers, which both
 * start at zero.
 */
namespace privitix.classes.entity
{
    /// <summary>
    /// Alert Message Model
    /// </summary>
    public class AlertMessage
    {
        public enum TypeOfMessage
        {
            Info = 0,
            /// <summary>
            /// Information is an alias of Info, so both names share value 0 and compare equal.
            /// </summary>
            Information = Info,
            Warning = 1,
            Error = 2,
            Task = 3,
            SignInvoice = 4,
            Command = 9,
            TableOrderItems = 21,
            TableOrderMessage = 22
        }

        public AlertMessage()
        {
            if (ToPosNr == null) ToPosNr = 0;
            if (FromPosNr == null) FromPosNr = 0;
        }

        public string Message { get; set; }
        public TypeOfMessage MessageType { get; set; }

        /// <summary>
        /// Nullable, but the initializer and the constructor both set it to 0, so it is null only
        /// if assigned null later.
        /// </summary>
        public int? ToPosNr { get; set; } = 0;
        public int? FromPosNr { get; set; } = 0;
    }
}
