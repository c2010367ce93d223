/*
 * Pairs a code string with a value and a FiskalTrust.Format; the constructors without a format
 * argument leave it Unknown.
 */
using System;
using System.Windows;

using ZXing;
using static FastMember.ObjectReader;

namespace privitix.classes.entity
{
    public class StringToKnow
    {

        /// <summary>
        /// A long-based list of text and barcode kinds; the Format property is typed with
        /// FiskalTrust.Format, not with this enum.
        /// </summary>
        public enum FormatVals : long
        {
            Unknown = 0,
            Text = 1,
            Link = 2,
            QRCode = 3,
            Code128 = 4,
            OCR_A = 5,
            PDF417 = 6,
            DataMatrix = 7,
            AZTEC = 8,
            EAN8 = 9,
            EAN13 = 10,
            UPC_A = 11,
            Code39 = 12
        }

        public string Code { get; set; }
        public string Value { get; set; }
        public FiskalTrust.Format Format { get; set; } = FiskalTrust.Format.Unknown;
        public StringToKnow()
        { }
        public StringToKnow ( String code, String value )
        {
            Code = code;
            Value = value;
            Format = FiskalTrust.Format.Unknown;
        }
        public StringToKnow ( String code, String value, FiskalTrust.Format format )
        {
            Code = code;
            Value = value;
            Format = format;
        }
    }

}
