/*
 * Describes one printable element of a document layout: its document type, POS, section, line and
 * column, and its content, font, colours, alignment and width. Elements come from a database row
 * or, for plain text, from the string constructor with fixed defaults. The nested enums give
 * per-document names to sections that share PrintSection's numeric ids, so one can be cast to
 * another.
 */
using System;
using System.Data;

namespace privitix.classes.entity
{
public class PrintSettings
{
    /// <summary>
    /// Values match the ID_PrintType column, which the DataRow constructor casts directly. A number
    /// without a member, such as 9, still casts without error but matches no name.
    /// </summary>
    public enum PrintType
    {
        /// <summary>
        /// Alle Drucker
        /// </summary>
        Alle = 0,

        /// <summary>
        /// Drucker von dem Rechnungsdruck
        /// </summary>
        Rechnung = 1,
        TischBon = 2,
        Produktion = 3,

        /// <summary>
        /// Drucker von dem Nachrichtendruck
        /// </summary>
        Nachricht = 4,
        Wareneingang = 5,
        Umlagern = 6,
        Lager = 7,
        Schwund = 8,

        RechnungPDF = 11,
        DayClose = 12,
        RechnungKompakt = 13,
        MeinUmsatz = 14,
        Lieferschein = 15,
        QuotationPDF = 16,
        OrderPDF = 17,
        EventPDF = 18,
        EventTimeLine = 19,
        OpenTable = 20,
        Test = 99
    }

    public PrintType PrintDocumentType { get; set; }

    /// <summary>
    /// Values are the ID_PrintSection numbers that the DataRow constructor casts into Section.
    /// </summary>
    public enum PrintSection
    {
        Header = 10,
        Customer = 20, Grouping = 22,
        DetailDescription = 25,
        Details = 30,
        Summary = 40,
        Aggregation = 45,
        /// <summary>
        /// Tax UST
        /// </summary>
        Tax = 50,
        /// <summary>
        /// Zahlungen
        /// </summary>
        Payments = 60,
        Footer = 70
    }

    /// <summary>
    /// Sections of the table and production prints, on the ID_PrintSection numbers of PrintSection
    /// </summary>
    public enum Sections
    {
        Header = PrintSection.Header,
        Course = PrintSection.Grouping,
        ItemHeader = PrintSection.DetailDescription,
        /// <summary>
        /// ItemHeader and ProductHeader both equal 25, so they compare equal and casting 25 gives
        /// one value for both names.
        /// </summary>
        ProductHeader = PrintSection.DetailDescription,
        Detail = PrintSection.Details,
        Summary = PrintSection.Summary,
        Footer = PrintSection.Footer
    }

    /// <summary>
    /// Areas of the stock and delivery documents, on the ID_PrintSection numbers of PrintSection
    /// </summary>
    public enum PrintArea
    {
        Info = PrintSection.Header,
        InfoExtend = PrintSection.Customer,
        StockGroupText = PrintSection.Grouping,
        PositionContent = PrintSection.Details,
        InfoLeft = PrintSection.Summary,
        Legend = PrintSection.Footer
    }

    /// <summary>
    /// The PDF invoice
    /// </summary>
    public class Rechnung
    {
        /// <summary>
        /// Sections of the PDF invoice, on the ID_PrintSection numbers of PrintSection
        /// </summary>
        public enum Section
        {
            HeaderTop = PrintSection.Header,
            HeaderCustomer = PrintSection.Customer,
            HeaderColumns = PrintSection.DetailDescription,
            Details = PrintSection.Details,
            Total = PrintSection.Summary,
            Tax = PrintSection.Tax,
            Payments = PrintSection.Payments,
            FooterBottom = PrintSection.Footer
        }
    }

    /// <summary>
    /// Column name for the print type; it is the only column read through a constant.
    /// </summary>
    private const string COL_PRINT_TYPE = "ID_PrintType";

    #region Contructors

    public PrintSettings()
    {
    }

    public PrintSettings(DataRow record)
    {
        PrintDocumentType = (PrintType)Convert.ToInt32(record[COL_PRINT_TYPE]);
        Type = record["ID_PrintContentType"].ToString();
        PosNr = Convert.ToInt32(record["POSNR"]);
        Section = (PrintSection)Convert.ToInt32(record["ID_PrintSection"]);
        Line = Convert.ToInt32(record["LineNumber"]);
        Column = Convert.ToInt32(record["ColumnNumber"]);
        Content = record["PrintContent"].ToString();
        // FontFamily is the only column checked for DBNull, and DBNull becomes null. The numeric
        // columns around it are converted directly.
        FontFamily = Convert.IsDBNull(record["FontFamily"]) ? null : record["FontFamily"].ToString();
        FontSize = Convert.ToSingle(record["FontSize"]);
        ForeColor = record["ForeColor"].ToString();
        BackColor = record["BackColor"].ToString();
        // Bold is true only when the column text is exactly "1", so "true" or "01" give false.
        Bold = record["FontBold"].ToString() == "1";
        Align = record["ID_PrintAlign"].ToString();
        Width = Convert.ToDouble(record["ContentWidth"]);
    }


    public PrintSettings(string ContentText)
    {
        Type = "<content/>";
        PosNr = 1;
        Section = PrintSection.Details;
        Line = 1;
        Column = 1;
        Content = ContentText;
        FontFamily = null;
        FontSize = 8;
        ForeColor = "#000000";
        BackColor = "#ffffff";
        Bold = false;
        Align = "left";
        Width = 100;
    }

    #endregion Contructors

    #region Properties

    public int PosNr { get; set; }
    public string Type { get; set; }
    public PrintSection Section { get; set; }
    public int Line { get; set; }
    public int Column { get; set; }
    public string Content { get; set; }
    public float FontSize { get; set; }
    public string ForeColor { get; set; }
    public string BackColor { get; set; }
    public string Align { get; set; }
    public double Width { get; set; }
    public bool Bold { get; set; }
    public string FontFamily { get; set; }

    #endregion Properties
}
}
