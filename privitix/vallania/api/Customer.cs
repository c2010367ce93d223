namespace vallania.api
{
    /// <summary>
    /// Customer of an invoice sent by the API (Invoice.Customer). The till reads none of its
    /// fields, so JSON deserialization keeps none of them.
    /// </summary>
    public class Customer
    {
    }
}
