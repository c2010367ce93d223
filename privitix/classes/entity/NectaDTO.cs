/*
 * These are XmlSerializer mappings for class, main class and stock definitions. Each Def root
 * holds a list of repeated child elements, and each child keeps its data in XML attributes mapped
 * onto properties.
 */
namespace privitix.classes.entity
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "MainClass")]
    public class NectaMainClass
    {
        [XmlAttribute(AttributeName = "id")]
        public int Id { get; set; }

        [XmlAttribute(AttributeName = "ref_id")]
        public int Ref_id { get; set; }

        [XmlAttribute(AttributeName = "desc")]
        public string Desc { get; set; }

    }

    [XmlRoot(ElementName = "MainClassDef")]
    public class MainProductClass
    {
        /// <summary>
        /// With XmlElement on a list, every MainClass element sits directly under MainClassDef with
        /// no extra wrapper element. An empty root gives an empty or null list, depending on the
        /// serializer.
        /// </summary>
        [XmlElement(ElementName = "MainClass")]
        public List<NectaMainClass> MainClass { get; set; }
    }

    [XmlRoot(ElementName = "Class")]
    public class ProductClass
    {
        [XmlAttribute(AttributeName = "id")]
        public int Id { get; set; }

        [XmlAttribute(AttributeName = "desc")]
        public string Desc { get; set; }

        /// <summary>
        /// This is read from the lowercase attribute "mainclass" as an int. A non-numeric value
        /// makes deserialization fail.
        /// </summary>
        [XmlAttribute(AttributeName = "mainclass")]
        public int Mainclass { get; set; }
    }

    [XmlRoot(ElementName = "ClassDef")]
    public class ClassDef
    {
        [XmlElement(ElementName = "Class")]
        public List<ProductClass> Class { get; set; }
    }

    [XmlRoot(ElementName = "Stock")]
    public class Stock
    {
        /// <summary>
        /// Unlike the other definitions, the stock id is kept as a string, so non-numeric codes
        /// still deserialize.
        /// </summary>
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }

        [XmlAttribute(AttributeName = "desc")]
        public string Desc { get; set; }

        [XmlAttribute(AttributeName = "code")]
        public string Code { get; set; }

    }

    [XmlRoot(ElementName = "StockDef")]
    public class StockDef
    {
        [XmlElement(ElementName = "Stock")]
        public List<Stock> Stock { get; set; }
    }
}
