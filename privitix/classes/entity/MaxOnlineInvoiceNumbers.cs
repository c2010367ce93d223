using System;
using System.Collections.Generic;

namespace privitix.classes.entity
{
/// <summary>
/// Class to hold the current POS values for the online validation
/// </summary>
public class MaxOnlineInvoiceNumbers
{
    /// <summary>
    /// Static cache per till number, shared by every caller and never cleared here.
    /// </summary>
    public static Dictionary<int, long> POSInvoiceNumber { get; set; } = new Dictionary<int, long>();

    public static long GetMaxInvoiceNmber(int PosNr)
    {
        long InvoiceNumber = Int64.MinValue;
        if (!(POSInvoiceNumber.TryGetValue(PosNr, out InvoiceNumber)))
        {
            // Only the first request per till asks the web service; later calls return the cached
            // number, even if it has changed.
            InvoiceNumber = GlobalVars.WebTransfer.MaxInvoiceNumber(PosNr);
            POSInvoiceNumber.Add(PosNr, InvoiceNumber);
        }
        return InvoiceNumber;
    }
}
}
