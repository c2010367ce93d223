using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Serialization;

namespace privitix.classes.entity
{
/// <summary>
/// Porduct
/// </summary>
[XmlRoot(ElementName = "Product")]
public class NectaProduct
{
    /// <summary>
    /// Gets or sets Id
    /// </summary>
    [XmlAttribute(AttributeName = "id")]
    public string Id { get; set; }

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
    /// Gets or sets debit in Documents unit
    /// </summary>
    [XmlAttribute(AttributeName = "debit")]
    public string Debit { get; set; }

     /// <summary>
    /// Gets or sets actual in Documents unit
    /// </summary>
    [XmlAttribute(AttributeName = "actual")]
    public string Actual { get; set; }

    /// <summary>
    /// Gets or sets unit
    /// </summary>
    [XmlAttribute(AttributeName = "unit")]
    public string Unit { get; set; }

    /// <summary>
    /// Gets or sets Costs
    /// </summary>
    [XmlAttribute(AttributeName = "costs")]
    public string Costs { get; set; }

    /// <summary>
    /// Gets or sets the class id
    /// </summary>
    [XmlAttribute(AttributeName = "class")]
    public int ClassId { get; set; }

    /// <summary>
    /// Gets or sets Charge which must be link with Stockcounting
    /// </summary>
    [XmlAttribute(AttributeName = "charge")]
    public string Charge { get; set; }


    /// <summary>
    /// These five properties are not in the import file; SetProductClassNames and SetStock fill
    /// them after deserialization.
    /// </summary>
    public string ClassName { get; set; }

    public string MainClassName { get; set; }

    public string StockId { get; set; }

    public string StockName { get; set; }

    public decimal InStock { get; set; }
}

/// <summary>
/// DataSection
/// </summary>
[XmlRoot(ElementName = "DataSection")]
public class NectaStockList
{
    /// <summary>
    /// Gets or sets Product
    /// </summary>
    [XmlElement(ElementName = "Product")]
    public List<NectaProduct> Products { get; set; }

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

    public NectaDefinitions Definition { get; set; }

    /// <summary>
    /// Fills ClassName and MainClassName from Definition; it needs Definition set first and does
    /// nothing while it is null.
    /// </summary>
    public void SetProductClassNames()
    {
        try
        {
            if (Definition != null)
            {
                if (Definition.ClassDef.Class.Count > 0)
                {
                    foreach (NectaProduct _product in Products)
                    {
                        // Find returns null for an unknown class id, so the next line throws; the
                        // catch logs it and the remaining products keep empty names.
                        ProductClass _productClass = Definition.ClassDef.Class.Find(x => x.Id == _product.ClassId);
                        _product.ClassName = _productClass.Desc;

                        NectaMainClass _mainclass = Definition.MainProductClass.MainClass.Find(x => x.Id == _productClass.Mainclass);
                        _product.MainClassName = _mainclass.Desc;
                    }
                }
            }
        }
        catch(Exception e)
        {
            // Errors are logged and swallowed, so callers cannot tell whether every product was
            // named.
            Log.LogError(e, "NectaStocklist.SetProductClassNames", true);
        }
    }

    /// <summary>
    /// Tags every product with the given stock and takes its quantity from Actual, else Debit; with
    /// neither, InStock keeps its previous value (zero on a fresh list).
    /// </summary>
    public void SetStock(string StockId)
    {
        try
        {
            if (Definition != null)
            {
                // This guard checks the class list, not the stock list, so an empty ClassDef skips
                // the stock assignment too.
                if (Definition.ClassDef.Class.Count > 0)
                {
                    Stock _stock = Definition.StockDef.Stock.Find(x => x.Id == StockId);
                    // An unknown stock id leaves all products unchanged without any log entry.
                    if (_stock != null)
                    {
                        foreach(NectaProduct _product in Products)
                        {
                            _product.StockId = StockId;
                            _product.StockName = _stock.Desc;
                            if(!string.IsNullOrEmpty(_product.Actual))
                            {
                                // Parsed with de-AT so it matches the format SaveStockListXML
                                // writes back.
                                _product.InStock = Convert.ToDecimal(_product.Actual, new CultureInfo("de-AT"));
                            }
                            else if(!string.IsNullOrEmpty(_product.Debit))
                            {
                                _product.InStock = Convert.ToDecimal(_product.Debit, new CultureInfo("de-AT"));
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Log.LogError(e, "NectaStocklist.SetStock", true);
        }
    }

    /// <summary>
    /// Builds the counting export by hand; only id, actual and charge are written, and the header
    /// attributes are always empty.
    /// </summary>
    public string SaveStockListXML()
    {
        StringBuilder _xml = new StringBuilder();
        _xml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<DataSection desc =\"\" type =\"\" version=\"\" generated=\"\" currency=\"\" language=\"\">");

        foreach(NectaProduct _product in Products)
        {
            // Products with a negative InStock are left out of the export; zero is still written.
            if (_product.InStock >= 0)
            {
                // Id and Charge go in unescaped, so a quote or ampersand in them yields invalid
                // XML.
                _xml.Append("\n\t<Product id=\"" + _product.Id + "\" actual=\"" + _product.InStock.ToString(new CultureInfo("de-AT")) + "\" charge=\"" + _product.Charge + "\" />");
            }
        }

        _xml.Append("\n</DataSection>");
        return _xml.ToString();
    }
}
}
