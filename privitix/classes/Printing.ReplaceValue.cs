/*
 * Turns one print tag into text for the current print job, reading the header row m_drheader, the
 * current detail row m_drdetails and its table m_dtdetails, the receipt totals and rebate sums,
 * and global settings and counters. Tags of the form "<ProductProperty:Name/>" read one property
 * from the detail row's product JSON; every other tag is matched exactly, and unknown tags go
 * whole, brackets included, to GetStringToKnow. The caller has to point m_drheader and m_drdetails
 * at the right rows before resolving a line, since most detail tags read m_drdetails without
 * checking it. Numbers use .NET custom formats under the current culture, so group and decimal
 * separators follow the machine's settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using System.Drawing.Imaging;
using System.Windows.Forms;


namespace privitix.classes
{
    partial class Printing
    {
        /// <summary>
        /// Always receives the full tag including '&lt;' and '/&gt;', from ReplacePrintTags,
        /// ReplaceHTMLPrintTags and the QR info text alike.
        /// </summary>
        private string ReplaceValue(string tagToReplace)
        {
            string tagReplacement;

            try
            {
                // "<ProductProperty:Color/>" is stripped to "Color" and looked up in the
                // ProductJson column; a table without that column, JSON that deserializes to null
                // or a missing key all give an empty string.
                if (tagToReplace.IndexOf("<ProductProperty:") == 0)
                {
                    if (!m_drdetails.Table.Columns.Contains("ProductJson"))
                    {
                        tagReplacement = string.Empty;
                    }
                    else
                    {
                        // The JSON must be a flat object; the resulting dictionary compares keys
                        // case-sensitively.
                        Dictionary<string, string> jsonData = JsonConvert.DeserializeObject<Dictionary<string, string>>(m_drdetails["ProductJson"].ToString());
                        if (jsonData != null)
                        {
                            string propertyName = tagToReplace.Replace("<ProductProperty:", "").Replace("/>", "");
                            if (jsonData.ContainsKey(propertyName))
                            {
                                tagReplacement = jsonData[propertyName];
                            }
                            else
                            {
                                tagReplacement = string.Empty;
                            }
                        }
                        else
                        {
                            tagReplacement = string.Empty;
                        }
                    }

                    return tagReplacement;
                }

                // The remaining tags must match exactly, with no spaces and the same letter case.
                switch (tagToReplace)
                {
                    // Date and time are taken when printing, not from the invoice; the invoice's
                    // own moment comes from "<InvoiceDate/>" and "<InvoiceTime/>".
                    case "<Date/>":               
                        tagReplacement = System.DateTime.Today.ToString("dd.MM.yyyy");
                        break;
                    case "<Time/>":
                        tagReplacement = System.DateTime.Now.ToString("HH:mm");
                        break;
                    // Contact fields like this read the header row when one is set and otherwise
                    // ask GetStringToKnow for the same name; a header row without that column
                    // throws and prints empty.
                    case "<City/>":
                        if (m_drheader != null)
                            tagReplacement = m_drheader["City"].ToString();
                        else
                            tagReplacement = GetStringToKnow("City");
                        break;
                    // The name from GetStringToKnow wins; only an empty one falls back to the
                    // configured database user.
                    case "<User/>":
                        string userName = GetStringToKnow("UserName");
                        if (userName != string.Empty)
                            tagReplacement = userName;
                        else
                            tagReplacement = GlobalVars.Setting.DatabaseUser;
                        break;
                    case "<Unit/>":
                        // The raw ID_Unit value is printed, not a description; a missing column or
                        // DBNull prints nothing.
                        if (m_dtdetails.Columns.Contains("ID_Unit") && !Convert.IsDBNull(m_drdetails["ID_Unit"]))
                        {
                            tagReplacement = m_drdetails["ID_Unit"].ToString();
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    // The header's User column is tried first, then the detail row's, and only if
                    // both are missing or empty is the database user printed.
                    case "<Creator/>":
                        string buzCreator = "";
                        if (m_drheader != null && m_drheader.Table.Columns.Contains("User"))
                            buzCreator = m_drheader["User"].ToString();
                        else if (m_drdetails != null && m_drdetails.Table.Columns.Contains("User"))
                            buzCreator = m_drdetails["User"].ToString();

                        if (buzCreator != string.Empty)
                        {
                            tagReplacement = buzCreator;
                        }
                        else
                        {
                            tagReplacement = GlobalVars.Setting.DatabaseUser;
                        }
                        break;
                    // A description held in m_areadesc overrides the header's AreaDesc, which is
                    // read only when the field is empty.
                    case "<Area/>":
                        if (!string.IsNullOrEmpty(m_areadesc))
                        {
                            tagReplacement = m_areadesc;
                        }
                        else if (m_drheader != null && !Convert.IsDBNull(m_drheader["AreaDesc"]))
                        {
                            tagReplacement = m_drheader["AreaDesc"].ToString();
                        }
                        else
                        {
                            tagReplacement = string.Empty;
                        }
                        break;
                    // Prints the configured copy text only while m_printcopy is set, otherwise
                    // nothing.
                    case "<Copy/>":
                        if (m_printcopy)
                            tagReplacement = GlobalVars.Setting.InvoiceCopyDescription;
                        else
                            tagReplacement = "";
                        break;
                    case "<ContactCode/>":
                        if (m_drheader != null)
                            tagReplacement = m_drheader["ContactCode"].ToString();
                        else
                            tagReplacement = GetStringToKnow("ContactCode");
                        break;
                    case "<Counter/>":
                        // Empty unless HasCounter is above zero and a Counter value exists; 1234
                        // prints as "1,234" with the culture's group separator.
                        if ((Convert.IsDBNull(m_drdetails["Counter"])) || (Convert.IsDBNull(m_drdetails["HasCounter"])) || Convert.ToInt32(m_drdetails["HasCounter"]) <= 0)
                        {
                            tagReplacement = "";
                        }
                        else
                        {
                            int intCounter = Convert.ToInt32(m_drdetails["Counter"]);
                            tagReplacement = intCounter.ToString("#,##0");
                        }
                        break;
                    case "<Country/>":
                        if (m_drheader != null)
                            tagReplacement = m_drheader["Country"].ToString();
                        else
                            tagReplacement = GetStringToKnow("Country");
                        break;
                    case "<Telefon/>":
                        if (m_drheader != null)
                            tagReplacement = m_drheader["Telefon"].ToString();
                        else
                            tagReplacement = GetStringToKnow("Telefon");
                        break;
                    // Falls through PrintMenueDesc, PrintDescription, MenueDesc and Description in
                    // that order; a missing, DBNull or empty value passes to the next, but
                    // MenueDesc is taken whenever its column exists, even if empty.
                    case "<Product/>":
                        if ((m_dtdetails.Columns.Contains("PrintMenueDesc") && !Convert.IsDBNull(m_drdetails["PrintMenueDesc"])) && (!string.IsNullOrEmpty(m_drdetails["PrintMenueDesc"].ToString())))
                        {
                            tagReplacement = m_drdetails["PrintMenueDesc"].ToString();
                        }
                        else
                        {
                            if ((m_dtdetails.Columns.Contains("PrintDescription") && !Convert.IsDBNull(m_drdetails["PrintDescription"])) && (!string.IsNullOrEmpty(m_drdetails["PrintDescription"].ToString())))
                            {
                                tagReplacement = m_drdetails["PrintDescription"].ToString();
                            }
                            else
                            {
                                if (m_dtdetails.Columns.Contains("MenueDesc"))                                
                                    tagReplacement = m_drdetails["MenueDesc"].ToString();                                
                                else
                                    tagReplacement = m_drdetails["Description"].ToString();
                            }                           
                        }
                        break;
                    case "<Price/>":
                        // Two decimals with grouping, so 4.5 prints as "4.50"; DBNull prints
                        // nothing.
                        if (!Convert.IsDBNull(m_drdetails["spprice"]))
                        {
                            decimal dcPrice = Convert.ToDecimal(m_drdetails["spprice"]);
                            tagReplacement = dcPrice.ToString("#,##0.00");
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    // BonNr and PosNr come from global counters and settings, not from the rows,
                    // so they are the same for every line.
                    case "<BonNr/>":
                        tagReplacement = GlobalVars.Billing.LastBonNumber.ToString();
                        break;
                    case "<Message/>":
                        tagReplacement = GetStringToKnow("Message");
                        break;
                    case "<PosNr/>":
                        int intPos = GlobalVars.Setting.POSNR;
                        tagReplacement = intPos.ToString();
                        break;
                    case "<Email/>":
                        if (m_drheader != null)
                            tagReplacement = m_drheader["Email"].ToString();
                        else
                            tagReplacement = GetStringToKnow("Email");
                        break;
                    case "<Table/>":
                        // A description held in m_tabledesc overrides the header's TableDesc.
                        if (!string.IsNullOrEmpty(m_tabledesc))
                        {
                            tagReplacement = m_tabledesc;
                        }
                        else if (m_drheader != null && !Convert.IsDBNull(m_drheader["TableDesc"]))
                        {
                            tagReplacement = m_drheader["TableDesc"].ToString();
                        }
                        else
                        {
                            tagReplacement = string.Empty;
                        }
                        break;
                    case "<AmountOnCard/>":
                        tagReplacement = GetStringToKnow("AmountOnCard");
                        break;
                    case "<VATId/>":
                        if (m_drheader != null)
                            tagReplacement = m_drheader["VatId"].ToString();
                        else
                            tagReplacement = GetStringToKnow("VatId");
                        break;
                    case "<LoyaltyInfo/>":
                        {
                            // Loyalty stamps count the current visit too: with Minvisits 5 and
                            // Visits 2 the text is "★ ★ ★ ⚪ ⚪", a line break and "3/5". Once the
                            // counted visits exceed the minimum nothing is printed.
                            if (!string.IsNullOrEmpty(GetStringToKnow("Loyalty.Minvisits")))
                            {
                                int intMinVisits = 0;
                                int intCurrVisits = 0;
                                string strLoyaltyInfo = "";

                                // An unparsable number counts as 0, so a minimum of 0 or text that
                                // is no number gives one counted visit above it and an empty
                                // result.
                                int.TryParse(GetStringToKnow("Loyalty.Minvisits"), out intMinVisits);
                                int.TryParse(GetStringToKnow("Loyalty.Visits"), out intCurrVisits);

                                intCurrVisits++;

                                if (intCurrVisits > intMinVisits)                                
                                    tagReplacement = "";                                
                                else
                                {
                                    for (int intVisit = 1; intVisit <= intMinVisits; intVisit++)
                                    {
                                        if (intVisit <= intCurrVisits)
                                            strLoyaltyInfo += "★";
                                        else
                                            strLoyaltyInfo += "⚪";

                                        // Stamps are separated by single spaces with none after
                                        // the last one.
                                        if (intVisit < intMinVisits)
                                            strLoyaltyInfo += " ";
                                    }
                                    strLoyaltyInfo += "\r\n" + intCurrVisits.ToString() + "/" + intMinVisits.ToString();
                                    tagReplacement = strLoyaltyInfo;
                                }
                            }
                            else
                            {
                                tagReplacement = string.Empty;
                            }
                        }
                        break;
                    case "<ContactNote/>":
                        if (m_drheader != null)
                            tagReplacement = m_drheader["ContactNote"].ToString();
                        else
                            tagReplacement = GetStringToKnow("ContactNote");
                        break;
                    case "<InvoiceDate/>":
                        // Invoice date and time both come from the InvoiceDate column; without a
                        // header row they are empty, and a DBNull value throws and prints empty.
                        tagReplacement = m_drheader != null ? Convert.ToDateTime(m_drheader["InvoiceDate"]).ToString("dd.MM.yyyy") : "";
                        break;
                    case "<InvoiceTime/>":
                        tagReplacement = m_drheader != null ? Convert.ToDateTime(m_drheader["InvoiceDate"]).ToString("HH:mm") : "";
                        break;
                    case "<CompanyName/>":
                        if (m_drheader != null)
                            tagReplacement = m_drheader["CompanyName"].ToString();
                        else
                            tagReplacement = GetStringToKnow("CompanyName");
                        break;
                    case "<PieceMarker/>":
                        // One capital 'O' per piece, so 3 pieces give "OOO"; Convert.ToInt32
                        // rounds a fractional count, and a negative one throws and prints empty.
                        if (!Convert.IsDBNull(m_drdetails["Pieces"]))
                        {
                            tagReplacement = new string('O', Convert.ToInt32(m_drdetails["Pieces"]));
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<GivenRebate/>":
                        // Rebate amounts print only when non-zero; a DBNull rebate throws in the
                        // conversion and prints empty.
                        if(Convert.ToDecimal(m_drdetails["GivenRebate"]) != 0)
                        {
                            decimal _d = Convert.ToDecimal(m_drdetails["GivenRebate"]);
                            tagReplacement = _d.ToString("#,##0.00");
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<GivenRebatePercentage/>":
                        if (Convert.ToDecimal(m_drdetails["GivenRebate"]) != 0)
                        {
                            decimal _spDetail = Convert.ToDecimal(m_drdetails["spprice"]);
                            decimal _rebDetail = Convert.ToDecimal(m_drdetails["GivenRebate"]);

                            // spprice is the price after the rebate, so the list price is spprice
                            // plus rebate: spprice 8 and rebate 2 give 100*2/10 = 20, printed as
                            // "20" without decimals.
                            if ((_spDetail + _rebDetail) == 0) // sicherheitsabfrage: es kann nicht durch 0 geteilt werden!
                            {
                                tagReplacement = "";
                            }
                            else
                            {
                                decimal _d = (new decimal(100) * _rebDetail / (_spDetail + _rebDetail));
                                tagReplacement = _d.ToString("0");
                            }
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<GivenRebatePercentageTotal/>":
                        // Same ratio over the whole receipt: m_total 90 and m_totalgivenrebate 10
                        // give 100*10/100, printed as "10".
                        if (m_totalgivenrebate != 0)
                        {
                            decimal _spTotal = m_total;
                            decimal _rebTotal = m_totalgivenrebate;

                            if ((_spTotal + _rebTotal) == 0) // sicherheitsabfrage: es kann nicht durch 0 geteilt werden!
                            {
                                tagReplacement = "";
                            }
                            else
                            {
                                decimal _d = (new decimal(100) * _rebTotal / (_spTotal + _rebTotal));
                                tagReplacement = _d.ToString("0");
                            }
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<NetListPrice/>":
                        // Only the column's presence is checked, so a DBNull value throws and
                        // prints empty.
                        if (m_drdetails.Table.Columns.Contains("NetListPrice"))
                        {
                            decimal dcPriceList = Convert.ToDecimal(m_drdetails["NetListPrice"]);
                            tagReplacement = dcPriceList.ToString("#,##0.00");
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<ListPrice/>":
                        // A non-zero GrossListPrice wins; otherwise the list price is rebuilt as
                        // spprice plus GivenRebate, so 8 plus 2 prints "10.00".
                        if (m_drdetails.Table.Columns.Contains("GrossListPrice") && Convert.ToDecimal(m_drdetails["GrossListPrice"]) != 0)
                        {
                            decimal dcPriceList = Convert.ToDecimal(m_drdetails["GrossListPrice"]);
                            tagReplacement = dcPriceList.ToString("#,##0.00");
                        }
                        else
                        {
                            if (!Convert.IsDBNull(m_drdetails["spprice"]))
                            {
                                decimal dcPriceList = Convert.ToDecimal(m_drdetails["spprice"]) + Convert.ToDecimal(m_drdetails["GivenRebate"]);
                                tagReplacement = dcPriceList.ToString("#,##0.00");
                            }
                            else
                            {
                                tagReplacement = "";
                            }
                        }
                        break;
                    case "<GivenRebateTotal/>":
                        // The receipt-wide rebate sum, printed only when non-zero.
                        if (m_totalgivenrebate != 0)
                        {
                            tagReplacement = m_totalgivenrebate.ToString("#,##0.00");
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<GivenRebateDetailTotals/>":
                        {
                            // The day close to report is named by GetStringToKnow("DayCloseId"); a
                            // missing, unparsable or non-positive ID, or a query with no rows,
                            // prints nothing.
                            int _daycloseId = 0;
                            int.TryParse(GetStringToKnow("DayCloseId"), out _daycloseId);
                            if (_daycloseId > 0)
                            {
                                
                                var dt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.DayCloseRebateDetails(_daycloseId), DataBase.DatabaseType.LocaleDatabase);
                                
                                if(dt.Rows.Count > 0)
                                {
                                    string _val = "";

                                    foreach(DataRow dtr in dt.Rows)
                                    {
                                        // Each line is "description: " padded to 15 characters,
                                        // then the amount right-aligned in 9 with "0.00", so 12.5
                                        // becomes "    12.50"; longer descriptions are not cut and
                                        // push their amount right. Lines end in CRLF, including
                                        // the last.
                                        string _rebDesc = (dtr["RebateDesc"].ToString() + ": ").PadRight(15, ' ');
                                        _rebDesc += Convert.ToDecimal(dtr["GivenRebateTotal"]).ToString("0.00").PadLeft(9, ' ');
                                        _val += _rebDesc + "\r\n";
                                    }

                                    tagReplacement = _val;
                                }
                                else
                                {
                                    tagReplacement = "";
                                }
                            }
                            else
                            {
                                tagReplacement = "";
                            }
                        }
                        break;
                    case "<Tax/>":
                        // Whole-number tax with at least two digits: 7 prints "07" and 20 prints
                        // "20".
                        if (!Convert.IsDBNull(m_drdetails["Tax"]))
                        {
                            int _d = Convert.ToInt32(m_drdetails["Tax"]);
                            tagReplacement = _d.ToString("#,#00");
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<TaxAmount/>":
                        // Detail amounts such as TaxAmount, NetAmount, GrossAmount and
                        // PaymentAmount print with two decimals and grouping; DBNull prints
                        // nothing.
                        if (!Convert.IsDBNull(m_drdetails["TaxAmount"]))
                        {
                            decimal _d = Convert.ToDecimal(m_drdetails["TaxAmount"]);
                            tagReplacement = _d.ToString("#,##0.00");
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<TotalDesc/>":
                        // Printed as stored; DBNull gives an empty string.
                        tagReplacement = m_drdetails["TotalDesc"].ToString();
                        break;
                    case "<NetAmount/>":
                        if (!Convert.IsDBNull(m_drdetails["NetAmount"]))
                        {
                            decimal _d = Convert.ToDecimal(m_drdetails["NetAmount"]);
                            tagReplacement = _d.ToString("#,##0.00");
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<GrossAmount/>":
                        if (!Convert.IsDBNull(m_drdetails["GrossAmount"]))
                        {
                            decimal _d = Convert.ToDecimal(m_drdetails["GrossAmount"]);
                            tagReplacement = _d.ToString("#,##0.00");
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<PaymentAmount/>":
                        if (!Convert.IsDBNull(m_drdetails["PaymentAmount"]))
                        {
                            decimal _d = Convert.ToDecimal(m_drdetails["PaymentAmount"]);
                            tagReplacement = _d.ToString("#,##0.00");
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<PaymentCategoryDesc/>":
                        tagReplacement = m_drdetails["PaymentCategoryDesc"].ToString();
                        break;
                    case "<ChairNumber/>":
                        // m_chairnumber overrides the header column named by CHAIR_NUMBER.
                        if (!string.IsNullOrEmpty(m_chairnumber))
                        {
                            tagReplacement = m_chairnumber;
                        }
                        else if (m_drheader != null && !Convert.IsDBNull(m_drheader[CHAIR_NUMBER]))
                        {
                            tagReplacement = m_drheader[CHAIR_NUMBER].ToString();
                        }
                        else
                        {
                            tagReplacement = string.Empty;
                        }
                        break;
                    case "<VoucherCode/>":
                        // Only the row whose ID_BuffetMenue equals the configured voucher product
                        // yields its ProductionInfo; resolving this tag for such a row also sets
                        // m_printVoucherQR, so that flag is raised only when a template uses the
                        // tag.
                        if (Convert.ToInt32(m_drdetails["ID_BuffetMenue"]) == GlobalVars.Setting.VoucherProductId)
                        {
                            m_printVoucherQR = true;
                            tagReplacement = m_drdetails["ProductionInfo"].ToString();
                        }
                        else
                        {
                            tagReplacement = string.Empty;
                        }
                        break;
                    case "<VoucherValue/>":
                        // Rows that are not the voucher product print the fixed text "0,00".
                        if (Convert.ToInt32(m_drdetails["ID_BuffetMenue"]) == GlobalVars.Setting.VoucherProductId)
                        {
                            tagReplacement = m_drdetails["VoucherValue"].ToString();
                        }
                        else
                        {
                            tagReplacement = "0,00";
                        }
                        break;
                    case "<FromStockPlaceDesc/>":                        
                        tagReplacement = m_drdetails["FromStockPlaceDesc"].ToString();                        
                        break;
                    case "<Tare/>":
                        // Tare prints three decimals; DBNull gives the fixed text "0,000".
                        if (!Convert.IsDBNull(m_drdetails["Tare"]))
                        {
                            decimal dcTare = Convert.ToDecimal(m_drdetails["Tare"]);
                            tagReplacement = dcTare.ToString("#,##0.000");
                        }
                        else
                        {
                            tagReplacement = "0,000";
                        }
                        break;
                    case "<Pieces/>":
                        // Pieces print as a whole number with grouping and Weight with three
                        // decimals; DBNull prints nothing.
                        if (!Convert.IsDBNull(m_drdetails["Pieces"]))
                        {
                            int intPieces = Convert.ToInt32(m_drdetails["Pieces"]);
                            tagReplacement = intPieces.ToString("#,##0");
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<Weight/>":
                        if (!Convert.IsDBNull(m_drdetails["Weight"]))
                        {
                            decimal dcWeight = Convert.ToDecimal(m_drdetails["Weight"]);
                            tagReplacement = dcWeight.ToString("#,##0.000");
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<PLU/>":                        
                        // The PLU column is preferred, then MenueNr; without either the result is
                        // empty.
                        if (m_dtdetails.Columns.Contains("PLU"))
                        {
                            tagReplacement = m_drdetails["PLU"].ToString();
                        }
                        else if (m_dtdetails.Columns.Contains("MenueNr"))
                        {
                            tagReplacement = m_drdetails["MenueNr"].ToString();
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<PostalCode/>":
                        if (m_drheader != null)
                            tagReplacement = m_drheader["PostalCode"].ToString();
                        else
                            tagReplacement = GetStringToKnow("PostalCode");
                        break;
                    case "<InvoiceUrl/>":
                        tagReplacement = "InvoiceUrl";
                        break;
                    case "<IdentityNr/>":
                        // IdentityNr and PersonalNr read the header without a null check, so
                        // without a header row they end in the catch and print empty.
                        tagReplacement = m_drheader["IdentityNr"].ToString();
                        break;
                    case "<PersonalNr/>":
                        tagReplacement = m_drheader["PersonalNr"].ToString();
                        break;
                    case "<ProductTax/>":
                        // Like "<Tax/>" but read as decimal before the "#,#00" format, so any
                        // fraction is rounded away: 10 prints "10".
                        if (!Convert.IsDBNull(m_drdetails["Tax"]))
                        {
                            decimal _d = Convert.ToDecimal(m_drdetails["Tax"]);
                            tagReplacement = _d.ToString("#,#00");
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<PriceOfOne/>":
                        // Weighed rows (Weight non-zero) show GrossListPrice when list price times
                        // weight, rounded to DecimalPlaces, equals spprice, otherwise spprice
                        // divided by weight: list 12, weight 0.5 and spprice 6 print "12.00",
                        // spprice 5 prints "10.00". Counted rows print spprice divided by Pieces,
                        // and zero pieces print "0".
                        if (!Convert.IsDBNull(m_drdetails["Pieces"]))
                        {
                            if (m_drdetails.Table.Columns.Contains("Weight") && !Convert.IsDBNull(m_drdetails["Weight"]) && Convert.ToDecimal(m_drdetails["Weight"]) != 0)
                            {
                                // "#,##0." has six characters, so PadRight appends DecimalPlaces
                                // zeros: 2 gives "#,##0.00", 3 gives "#,##0.000".
                                var _decFormat = "#,##0.".PadRight(6 + GlobalVars.Setting.DecimalPlaces, '0');

                                if (Math.Round(Convert.ToDecimal(m_drdetails["GrossListPrice"]) * Convert.ToDecimal(m_drdetails["Weight"]), GlobalVars.Setting.DecimalPlaces) == Convert.ToDecimal(m_drdetails["spprice"]))
                                {
                                    decimal _d = Convert.ToDecimal(m_drdetails["GrossListPrice"]);
                                    tagReplacement = _d.ToString(_decFormat);
                                }
                                else
                                {
                                    decimal _d = Convert.ToDecimal(m_drdetails["spprice"]) / Convert.ToDecimal(m_drdetails["Weight"]);
                                    tagReplacement = _d.ToString(_decFormat);
                                }                                
                            }
                            else if (Convert.ToInt32(m_drdetails["Pieces"]) != 0)
                            {
                                var _decFormat = "#,##0.".PadRight(6 + GlobalVars.Setting.DecimalPlaces, '0');

                                decimal _d = Convert.ToDecimal(m_drdetails["spprice"]) / Convert.ToDecimal(m_drdetails["Pieces"]);
                                tagReplacement = _d.ToString(_decFormat);
                            }
                            else
                            {
                                tagReplacement = "0";
                            }
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<NetPriceOfOne/>":
                        if (!Convert.IsDBNull(m_drdetails["Pieces"]) && !Convert.IsDBNull(m_drdetails["Pieces"]))
                        {
                            // The tax is taken out of spprice first: spprice 12 and tax 20 give
                            // 10, so 2 pieces print "5.00" and 0.5 kg prints "20.00".
                            decimal dcPrice = Convert.ToDecimal(m_drdetails["spprice"]) / (1 + (Convert.ToDecimal(m_drdetails["tax"])/100));

                            if(m_drdetails.Table.Columns.Contains("Weight") && !Convert.IsDBNull(m_drdetails["Weight"]) && Convert.ToDecimal(m_drdetails["Weight"]) != 0)
                            { 
                                var _decFormat = "#,##0.".PadRight(6 + GlobalVars.Setting.DecimalPlaces, '0');

                                decimal _d = dcPrice / Convert.ToDecimal(m_drdetails["Weight"]);
                                tagReplacement = _d.ToString(_decFormat);
                            }
                            else if (Convert.ToInt32(m_drdetails["Pieces"]) != 0)
                            {
                                var _decFormat = "#,##0.".PadRight(6 + GlobalVars.Setting.DecimalPlaces, '0');

                                decimal _d = dcPrice / Convert.ToDecimal(m_drdetails["Pieces"]);
                                tagReplacement = _d.ToString(_decFormat);
                            }
                            else
                            {
                                tagReplacement = "0";
                            }
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<NetPrice/>":
                        if (!Convert.IsDBNull(m_drdetails["NetPrice"]))
                        {
                            decimal dcPrice = Convert.ToDecimal(m_drdetails["NetPrice"]);
                            tagReplacement = dcPrice.ToString("#,##0.00");
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<NetTotal/>":
                        // Totals come from m_nettotal and m_total for the receipt, not from the
                        // current row.
                        tagReplacement = m_nettotal.ToString("#,##0.00"); 
                        break;
                    case "<GrossTotal/>":
                        tagReplacement = m_total.ToString("#,##0.00");
                        break;
                    case "<CourseNr/>":
                        tagReplacement = m_drdetails["CourseNr"].ToString();
                        break;
                    case "<SideDish/>":
                        // The row's SaleCounter is handed to GetSideDish to collect its side
                        // dishes.
                        tagReplacement = GetSideDish(Convert.ToInt64(m_drdetails["SaleCounter"]));
                        break;
                    case "<IsSideDish/>":
                        string strIsSideDish;
                        // "1" when IsSideDishFrom is set and "0" otherwise, a value that suits a
                        // "?>" print condition.
                        if (Convert.IsDBNull(m_drdetails["IsSideDishFrom"]))
                        {
                            strIsSideDish = "0";
                        }
                        else
                        {
                            strIsSideDish = "1";
                        }
                        tagReplacement = strIsSideDish;
                        break;
                    case "<DeliveryNr/>":
                        // Delivery tags need a header row; a DBNull DeliveryDate throws and prints
                        // empty.
                        tagReplacement = m_drheader != null ? m_drheader["ID_Delivery"].ToString() : "";                        
                        break;
                    case "<DeliveryDate/>":                        
                        tagReplacement = m_drheader != null ? Convert.ToDateTime(m_drheader["DeliveryDate"]).ToString("dd.MM.yyyy") : "";
                        break;
                    case "<DeliveryTime/>":
                        tagReplacement = m_drheader != null ? Convert.ToDateTime(m_drheader["DeliveryDate"]).ToString("HH:mm") : "";
                        break;
                    case "<Customer/>":
                        // Prints the ContactCode, the same value as "<ContactCode/>".
                        if (m_drheader != null)
                            tagReplacement = m_drheader["ContactCode"].ToString();
                        else
                            tagReplacement = GetStringToKnow("ContactCode");
                        break;
                    case "<FirstName/>":
                        if (m_drheader != null)
                            tagReplacement = m_drheader["FirstName"].ToString();
                        else
                            tagReplacement = GetStringToKnow("FirstName");
                        break;
                    case "<LastName/>":
                        if (m_drheader != null)
                            tagReplacement = m_drheader["LastName"].ToString();
                        else
                            tagReplacement = GetStringToKnow("LastName");
                        break;
                    case "<Street/>":
                        if (m_drheader != null)
                            tagReplacement = m_drheader["Street"].ToString();
                        else
                            tagReplacement = GetStringToKnow("Street");
                        break;
                    case "<Mobile/>":                        
                        if (m_drheader != null)
                            tagReplacement = m_drheader["Mobile"].ToString();
                        else
                            tagReplacement = GetStringToKnow("Mobile");
                        break;
                    case "<InvoiceNr/>":
                        tagReplacement = m_drheader != null ? m_drheader["ID_Invoice"].ToString() : "";                                                
                        break;
                    case "<FT_InvoiceNr/>":
                        tagReplacement = m_drheader != null ? m_drheader["ftReceiptIdentification"].ToString() : "";
                        break;
                    case "<FT_RecieptMoment/>":
                        if (m_drheader != null)
                        {
                            // Takes the fifth '_'-separated field of the signature, turns its "T"
                            // into a space and keeps 16 characters, so a field shaped
                            // "yyyy-MM-ddTHH:mm:ss" becomes "yyyy-MM-dd HH:mm". Fewer fields or a
                            // shorter field throw and print empty.
                            if (!Convert.IsDBNull(m_drheader["RKSVSignature"]))
                            {
                                tagReplacement = m_drheader["RKSVSignature"].ToString().Split('_')[4].Replace("T", " ").Substring(0, 16);
                            }
                            else
                            {
                                tagReplacement = "";
                            }
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<FT_InvoiceHeader/>":
                        // FT header, footer, state data and signature are printed exactly as
                        // stored in the header row.
                        tagReplacement = m_drheader != null ? m_drheader["ftInvoiceHeader"].ToString() : "";
                        break;
                    case "<FT_InvoiceFooter/>":
                        tagReplacement = m_drheader != null ? m_drheader["ftInvoiceFooter"].ToString() : "";
                        break;
                    case "<FT_StateData/>":
                        tagReplacement = m_drheader != null ? m_drheader["ftStateData"].ToString() : "";
                        break;
                    case "<RKSVSignature/>":
                        tagReplacement = m_drheader != null ? m_drheader["RKSVSignature"].ToString() : "";
                        break;
                    case "<RequestNr/>":
                        tagReplacement = m_drheader != null ? m_drheader["RequestNr"].ToString() : "";
                        break;
                    case "<RequestNote/>":
                        tagReplacement = m_drheader != null ? m_drheader["RequestNote"].ToString() : "";
                        break;
                    case "<RequestDate/>":
                        // Unlike the other header dates, a DBNull RequestDate prints empty without
                        // going through the catch.
                        tagReplacement = m_drheader != null ? (Convert.IsDBNull(m_drheader["RequestDate"]) ? "" : Convert.ToDateTime(m_drheader["RequestDate"]).ToString("dd.MM.yyyy")) : "";
                        break;

                    case "<FirstOrderDate/>":                        
                        // The header's FirstOrder column is preferred; otherwise the detail table
                        // is sorted by OrderDate ascending and the earliest row's date is used,
                        // and no rows or no column give an empty string.
                        if (m_drheader != null && m_drheader.Table.Columns.Contains("FirstOrder"))
                        {
                            tagReplacement = Convert.ToDateTime(m_drheader["FirstOrder"]).ToString("dd.MM.yyyy");
                        }
                        else
                        {
                            if (m_dtdetails.Columns.Contains("OrderDate"))
                            {
                                DataRow[] orderedRow = m_dtdetails.Select(null, "OrderDate");
                                if (orderedRow.Length > 0)
                                {
                                    tagReplacement = Convert.ToDateTime(orderedRow[0]["OrderDate"]).ToString("dd.MM.yyyy");
                                }
                                else
                                {
                                    tagReplacement = "";
                                }
                            }
                            else
                            {
                                tagReplacement = "";
                            }
                        }
                        break;
                    case "<FirstOrderTime/>":
                        if (m_drheader != null && m_drheader.Table.Columns.Contains("FirstOrder"))
                        {
                            tagReplacement = Convert.ToDateTime(m_drheader["FirstOrder"]).ToString("HH:mm");
                        }
                        else
                        {
                            if (m_dtdetails.Columns.Contains("OrderDate"))
                            {
                                DataRow[] orderedRow = m_dtdetails.Select(null, "OrderDate");
                                if (orderedRow.Length > 0)
                                {
                                    tagReplacement = Convert.ToDateTime(orderedRow[0]["OrderDate"]).ToString("HH:mm");
                                }
                                else
                                {
                                    tagReplacement = "";
                                }
                            }
                            else
                            {
                                tagReplacement = "";
                            }
                        }                        
                        break;
                    case "<DayCloseDate/>":
                        // The day-close moment prints with date and time together.
                        if (m_drdetails != null && m_drdetails.Table.Columns.Contains("DayCloseDate") && !Convert.IsDBNull(m_drdetails["DayCloseDate"]))
                        {
                            tagReplacement = Convert.ToDateTime(m_drdetails["DayCloseDate"]).ToString("dd.MM.yyyy HH:mm");
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<ProductionInfo/>":
                        tagReplacement = m_drdetails["ProductionInfo"].ToString();     
                        break;
                    case "<StockPlaceDesc/>":
                        tagReplacement = m_drdetails["StockPlaceDesc"].ToString();
                        break;
                    case "<AggregationDesc/>":
                        // Empty when the detail table has no AggregationDesc column.
                        if (m_drdetails.Table.Columns.Contains("AggregationDesc"))
                        {
                            tagReplacement = m_drdetails["AggregationDesc"].ToString();                            
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;

                    case "<ProductSoldCategory/>":
                        if (m_drdetails.Table.Columns.Contains("ID_SoldCategory"))
                        {
                            // The number is cast to Billing.SoldCategory and printed as the enum
                            // member's name; a number with no member prints as its digits.
                            var soldCategory = (Billing.SoldCategory)Convert.ToInt32(m_drdetails["ID_SoldCategory"]);
                            tagReplacement = soldCategory.ToString();
                        }
                        else
                        {
                            tagReplacement = "";
                        }
                        break;
                    case "<SoldCategory/>":
                        // Both hand the whole tag, brackets included, to GetStringToKnow.
                        tagReplacement = GetStringToKnow(tagToReplace);
                        break;
                    default:
                        tagReplacement = GetStringToKnow(tagToReplace);
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in the lookup, such as a missing column, a DBNull conversion or an
                // absent row, is logged with the tag name and prints as empty text.
                Log.LogError(ex, "Printing.ReplaceValue." + tagToReplace, true);
                return "";
            }

            return tagReplacement;
        }
    }
}
