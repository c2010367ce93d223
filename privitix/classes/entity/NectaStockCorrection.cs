using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace privitix.classes.entity
{
/// <summary>
/// Porduct
/// </summary>
[XmlRoot(ElementName = "Product")]
public class NectaCorrProduct
{
    /// <summary>
    /// Raw attribute text is kept so that serializing writes back exactly what was read, while
    /// _bonAmount holds the parsed value.
    /// </summary>
    private string _bon_Amount = "";
    private string _correction = "";
    private decimal _bonAmount = 0;

    /// <summary>
    /// Gets or sets Id
    /// </summary>
    [XmlAttribute(AttributeName = "id")]
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets Desc
    /// </summary>
    [XmlAttribute(AttributeName = "desc")]
    public string Desc { get; set; }

    /// <summary>
    /// Gets or sets artnr
    /// </summary>
    [XmlAttribute(AttributeName = "artnr")]
    public string Artnr { get; set; }

    /// <summary>
    /// Gets or sets correction in Documents unit
    /// </summary>
    [XmlAttribute(AttributeName = "correction")]
    public string Correction
    {
        get { return _correction; }
        // Parsing happens in the setter, so the XML serializer fills CorrectionAmount while it
        // reads; text that is not a de-AT number throws during deserialization.
        set
        {
            _correction = value;
            if (!string.IsNullOrEmpty(_correction))
            {
                // de-AT uses a comma as the decimal separator, so "1,5" parses as 1.5 and "1.5" is
                // read with the dot as a group separator.
                _correctionAmount = Convert.ToDecimal(_correction, new CultureInfo("de-AT"));
            }
            else
            {
                // A missing or empty attribute gives an amount of zero, not an error.
                _correctionAmount = 0;
            }
        }
    }

    /// <summary>
    /// Gets or sets unit
    /// </summary>
    [XmlAttribute(AttributeName = "unit")]
    public string Unit { get; set; }

    /// <summary>
    /// Gets or sets bon_amount the amount of the product in the unit which was used to calculate bonAmount;
    /// </summary>
    [XmlAttribute(AttributeName = "bon_amount")]
    public string Bon_amount
    {
        get
        {
            return _bon_Amount;
        }
        set
        {
            // Same pattern as Correction: the decimal BonAmount is only refreshed through this
            // setter.
            _bon_Amount = value;
            if (!string.IsNullOrEmpty(_bon_Amount))
            {
                _bonAmount = Convert.ToDecimal(_bon_Amount, new CultureInfo("de-AT"));
            }
            else
            {
                _bonAmount = 0;
            }
        }
    }

    /// <summary>
    /// Gets or sets bon_artnr if not empty then the bonamount should be interpreted using this number
    /// </summary>
    [XmlAttribute(AttributeName = "bon_artnr")]
    public string Bon_artnr { get; set; }

    [XmlAttribute(AttributeName = "bon_desc")]
    public string Bon_desc { get; set; }

    /// <summary>
    /// Gets the bonamount decimal
    /// </summary>
    public decimal BonAmount
    {
        get
        {
            return _bonAmount;
        }
    }

    /// <summary>
    /// Has no XML attribute, so it is read-only for the serializer and is derived from Correction
    /// only.
    /// </summary>
    private decimal _correctionAmount = 0;
    public decimal CorrectionAmount {
        get {
            return _correctionAmount;
        }
    }
}

/// <summary>
/// DataSection
/// </summary>
[XmlRoot(ElementName = "DataSection")]
public class NectaStockCorrection
{
    /// <summary>
    /// Gets or sets Product
    /// </summary>
    [XmlElement(ElementName = "Product")]
    public List<NectaCorrProduct> Product { get; set; }

    /// <summary>
    /// Gets or sets desc
    /// </summary>
    [XmlAttribute(AttributeName = "desc")]
    public string Desc { get; set; }

    /// <summary>
    /// Gets or sets type
    /// </summary>
    [XmlAttribute(AttributeName = "type")]
    public string Type { get; set; }

    /// <summary>
    /// Gets or sets version
    /// </summary>
    [XmlAttribute(AttributeName = "version")]
    public string Version { get; set; }

    /// <summary>
    /// Gets or sets generated
    /// </summary>
    [XmlAttribute(AttributeName = "generated")]
    public string Generated { get; set; }

    /// <summary>
    /// Gets or sets currency
    /// </summary>
    [XmlAttribute(AttributeName = "currency")]
    public string Currency { get; set; }

    /// <summary>
    /// Gets or sets language
    /// </summary>
    [XmlAttribute(AttributeName = "language")]
    public string Language { get; set; }
}
}
