/*
 * Binds an XML document whose root element is ExportData: the three definition elements become
 * typed objects and the header attributes stay raw strings. NectaStockList holds one as Definition
 * and reads its class, main class and stock lists to label products.
 */
using System.Xml.Serialization;

namespace privitix.classes.entity
{
[XmlRoot(ElementName = "ExportData")]
public class NectaDefinitions
{
    /// <summary>
    /// MainClassDef maps to MainProductClass, whose MainClass list
    /// NectaStockList.SetProductClassNames searches by a product class's Mainclass id.
    /// </summary>
    [XmlElement(ElementName = "MainClassDef")] public MainProductClass MainProductClass { get; set; }

    [XmlElement(ElementName = "ClassDef")] public ClassDef ClassDef { get; set; }

    [XmlElement(ElementName = "StockDef")] public StockDef StockDef { get; set; }

    [XmlAttribute(AttributeName = "desc")] public string Desc { get; set; }

    [XmlAttribute(AttributeName = "type")] public string Type { get; set; }

    [XmlAttribute(AttributeName = "version")]
    public string Version { get; set; }

    [XmlAttribute(AttributeName = "generated")]
    public string Generated { get; set; }

    [XmlAttribute(AttributeName = "currency")]
    public string Currency { get; set; }

    [XmlAttribute(AttributeName = "language")]
    public string Language { get; set; }
}
}
