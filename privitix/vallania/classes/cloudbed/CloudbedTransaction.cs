namespace vallania.classes.cloudbed
{
   /// <summary>
   /// Transaction of a reservation as read from the getTransactions JSON; property names match
   /// the JSON keys.
   /// </summary>
   public class CloudbedTransaction
   {
      public string description { get; set; }
      /// <summary>
      /// For example "custom_item" or "payment".
      /// </summary>
      public string transactionCategory { get; set; }
      public double quantity { get; set; }
      /// <summary>
      /// Gross amount of the whole line.
      /// </summary>
      public double amount { get; set; }
      public bool isDeleted { get; set; }
   }
}
