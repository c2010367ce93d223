/*
 * Collects the figures for one signed receipt: tax amounts summed per configured rate, the invoice
 * number, time and contact, the encrypted running total and the previous signature. It joins them
 * into an underscore-separated signature string in two variants, which differ only in how the
 * running total is encrypted. The three tax rates are read from GlobalVars.Setting when the object
 * is created. ID_InvoiceContact must be set before RunnningTotal, because the total's setter
 * derives its encryption IV from the contact id at that moment.
 */
using System;

namespace privitix.classes
{
    public class E131
    {
        public E131() { }
        /// <summary>
        /// The rates are captured once per instance, so later changes to the settings do not affect
        /// an existing object.
        /// </summary>
        decimal m_taxDefaultRate = GlobalVars.Setting.TaxDefaultRate;
        decimal m_taxReduced1Rate = GlobalVars.Setting.TaxReduced1Rate;
        decimal m_taxReduced2Rate = GlobalVars.Setting.TaxReduced2Rate;

        decimal m_taxDefault = 0;
        decimal m_taxReduced1 = 0;
        decimal m_taxReduced2 = 0;
        decimal m_taxZero = 0;
        decimal m_taxOther = 0;

        string m_runningTotalEncrypted = "";
        string m_runningTotalEncryptedBase32 = "";
        string m_signatureOfPreviuos = "";
        decimal m_runningTotal = 0;

        long m_invoiceNumber = 0;
        long m_idInvoiceContact = 0;
        DateTime m_invoiceDateTime = default;

        public DateTime InvoiceDateTime
        {
            get { return m_invoiceDateTime; }
            set { m_invoiceDateTime = value; }
        }

        public long ID_InvoiceContact
        {
            get { return m_idInvoiceContact; }
            set { m_idInvoiceContact = value; }
        }

        public long InvoiceNumber
        {
            get { return m_invoiceNumber; }
            set { m_invoiceNumber = value; }
        }

        public decimal RunnningTotal
        {
            get { return m_runningTotal; }
            set
            {
                m_runningTotal = value;
                // Both formats give a 16-character string: -5 becomes "-000000000005.00" and 5
                // becomes "0000000000005.00", so the minus sign takes the place of one leading
                // zero.
                if (value < 0m) m_runningTotalEncrypted = m_runningTotal.ToString("000000000000.00");
                else m_runningTotalEncrypted = m_runningTotal.ToString("0000000000000.00");

                // m_runningTotalEncrypted still holds the plain text here, so the Base32 form must
                // be computed before the next line overwrites it with the other encryption.
                m_runningTotalEncryptedBase32 = UtilCrypt.EncryptTextBase32(m_runningTotalEncrypted, UtilCrypt.IVForInvoice(m_idInvoiceContact));
                m_runningTotalEncrypted = UtilCrypt.EncryptText(m_runningTotalEncrypted, UtilCrypt.IVForInvoice(m_idInvoiceContact));
            }
        }

        public string RunningTotalEncrypted
        {
            get { return m_runningTotalEncrypted; }
        }

        public string SignatureOfPrevious
        {
            get { return m_signatureOfPreviuos; }
            set { m_signatureOfPreviuos = value; }
        }

        public decimal TaxDefault
        {
            get { return m_taxDefault; }
            set { m_taxDefault = value; }
        }

        public decimal TaxReduced1
        {
            get { return m_taxReduced1; }
            set { m_taxReduced1 = value; }
        }

        public decimal TaxReduced2
        {
            get { return m_taxReduced2; }
            set { m_taxReduced2 = value; }
        }

        public decimal TaxZero
        {
            get { return m_taxZero; }
            set { m_taxZero = value; }
        }

        public decimal TaxOther
        {
            get { return m_taxOther; }
            set { m_taxOther = value; }
        }

        /// <summary>
        /// Rates are matched in the order default, reduced 1, reduced 2, then zero. With equal
        /// configured rates the first bucket wins, and a configured rate of 0 takes zero-rate
        /// amounts before TaxZero does; any unmatched rate adds to TaxOther.
        /// </summary>
        public void AddTax(decimal taxRate, decimal taxValue)
        {
            if (taxRate == m_taxDefaultRate) m_taxDefault += taxValue;
            else if (taxRate == m_taxReduced1Rate) m_taxReduced1 += taxValue;
            else if (taxRate == m_taxReduced2Rate) m_taxReduced2 += taxValue;
            else if (taxRate == 0) m_taxZero += taxValue;
            else m_taxOther += taxValue;
        }

        public static string PosIdentificationNr
        {
            get { return GlobalVars.Setting.PosIdentificationNr; }
        }

        public static string SerialNumberOfSignature
        {
            get { return GlobalVars.Setting.SerialNumberOfSignature; }
        }

        public static string InvoiceDateFormat
        {
            get { return "yyyy-MM-ddTHH:mm:ss"; }
        }

        public string InvoiceSignature
        {

            get
            {
                // The result looks like
                // "_RKA_<pos>_42_<time>_10.00_0.00_0.00_0.00_0.00_<total>_<serial>_<previous>";
                // amounts always have two decimals, and an empty SignatureOfPrevious leaves the
                // string ending in an underscore.
                return "_RKA_" + PosIdentificationNr + "_" + InvoiceNumber.ToString() + "_" + m_invoiceDateTime.ToString(InvoiceDateFormat) +
                "_" + m_taxDefault.ToString("0.00") + "_" + m_taxReduced1.ToString("0.00") + "_" + m_taxReduced2.ToString("0.00") + "_" + m_taxZero.ToString("0.00") + "_" + m_taxOther.ToString("0.00") +
                "_" + m_runningTotalEncrypted + "_" + SerialNumberOfSignature + "_" + m_signatureOfPreviuos;
            }

        }

        public string InvoiceSignatureBase32
        {

            get
            {
                // Built the same way as InvoiceSignature, except that the running total uses its
                // Base32 encryption.
                return "_RKA_" + PosIdentificationNr + "_" + InvoiceNumber.ToString() + "_" + m_invoiceDateTime.ToString(InvoiceDateFormat) +
                "_" + m_taxDefault.ToString("0.00") + "_" + m_taxReduced1.ToString("0.00") + "_" + m_taxReduced2.ToString("0.00") + "_" + m_taxZero.ToString("0.00") + "_" + m_taxOther.ToString("0.00") +
                "_" + m_runningTotalEncryptedBase32 + "_" + SerialNumberOfSignature + "_" + m_signatureOfPreviuos;
            }

        }
    }
}
