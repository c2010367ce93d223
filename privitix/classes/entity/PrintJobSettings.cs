/*
 * Carries the parameters of one print job, and ToJson serialises them to single-line JSON. PosNr
 * and VoucherProductId default to int.MinValue and the print type to Rechnung.
 */
using log4net.Util;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace privitix.classes.entity
{
public class PrintJobSettings
{
    public long InvoiceId { get; set; }
    public int PosNr { get; set; } = int.MinValue;
    public int VoucherProductId { get; set; } = int.MinValue;
    public string PrinterName { get; set; }
    public PrintSettings.PrintType PrintType { get; set; } = PrintSettings.PrintType.Rechnung;
    public bool RunOffline { get; set; }
    public long LastBonNumber { get; set; }
    /// <summary>
    /// Copies defaults to 1 and Title to an empty string; the other properties keep their type
    /// defaults.
    /// </summary>
    public int Copies { get; set; } = 1;
    public string Title { get; set; } = "";
    public string UserName { get; set; }
    public bool Compact { get; set; }
    public List<StringToKnow> StringToKnowList { get; set; }


    public string ToJson()
    {
        return JsonConvert.SerializeObject(this, Formatting.None);
    }
}
}
