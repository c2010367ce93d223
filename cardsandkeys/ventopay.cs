/*
 * Queries and books customer budgets through a web service client. The customer is identified by
 * IdentityNr, which the caller sets first. ReadCardAmount fetches the budget and stores it in
 * m_amount. SendPayment checks the payment against that stored value before booking it, then
 * replaces it with the budget the service returns. Both service replies arrive as XML nodes, and
 * XmlSerializer maps them onto the nested request-data classes. Init and WriteLog only write a
 * dated protocol file when LogPath is set.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace cardsandkeys
{
    public class Ventopay
    {
        //
        // Defines which service version is queried.
        // Should be always 1.0.2.0 at the moment.
        //
        private const string BC_VERSION = "1.0.2.0";
        //
        // Defines the number of decimal places used when requesting the credit of a specific customer.
        //
        private static readonly decimal BC_DECIMAL_PLACES = 2M;

        private VentopayMocca.UniflowService uniflowService = new VentopayMocca.UniflowService();

        /// <summary>
        /// Upper limit on the budget left after a payment. SendPayment refuses any booking that
        /// would leave more than this.
        /// </summary>
        const int MAX_AMOUNT = 10000000;

        private string m_logPath = string.Empty;

        

        private int m_amount;

        private int m_amountpayed;

        private string m_idnr = "";
        private string m_customerReceipt;
        private string m_merchantReceipt;

        

        public void Init()
        {
            WriteLog("Init Started;;;");
            WriteLog("Init Finished;;;");
        }


        /// <summary>
        /// A non-empty value creates the folder if needed and gets a trailing backslash. An empty
        /// value disables logging.
        /// </summary>
        public string LogPath
        {
            get { return m_logPath; }
            set
            {
                m_logPath = value;
                if (!string.IsNullOrEmpty(m_logPath))
                {
                    if (!Directory.Exists(m_logPath))
                        Directory.CreateDirectory(m_logPath);
                    if (!m_logPath.EndsWith("\\"))
                        m_logPath += "\\";
                }
            }
        }

        private void WriteLog(string sLogLine)
        {
            if (m_logPath.Length > 0)
            {

                DateTime logTime = DateTime.Now;
                using (FileStream fs = new FileStream(
                    m_logPath + "VENTOPAY_PROTOKOLL_" + logTime.ToString("yyyyMMdd") + ".txt",
                    FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    byte[] data = Encoding.ASCII.GetBytes(logTime.ToString("dd.MM.yyyy HH:mm:ss.fff") + ";" + sLogLine + "\r\n");
                    fs.Write(data, 0, data.Length);
                    fs.Close();
                }
            }
        }



        #region XmlMapping Classes

        /// <summary>
        /// Filled from the GetBudget reply. The element names must match these attributes exactly
        /// for XmlSerializer to set the properties.
        /// </summary>
        [XmlRoot(ElementName = "BudgetRequestData")]
        public class BudgetRequestData
        {
            [XmlElement(ElementName = "BcVersion")]
            public string BcVersion { get; set; }
            [XmlElement(ElementName = "CustomerCode")]
            public string CustomerCode { get; set; }
            [XmlElement(ElementName = "Name")]
            public string Name { get; set; }
            [XmlElement(ElementName = "UserIdentity")]
            public string UserIdentity { get; set; }
            [XmlElement(ElementName = "Decimals")]
            public decimal Decimals { get; set; }
            [XmlElement(ElementName = "Budget")]
            public decimal Budget { get; set; }
            [XmlElement(ElementName = "RequestDT")]
            public DateTime RequestDT { get; set; }
            [XmlElement(ElementName = "Status")]
            public int Status { get; set; }
            [XmlElement(ElementName = "StatusDescription")]
            public string StatusDescription { get; set; }

            [XmlAttribute(AttributeName = "xmlns")]
            public string Xmlns { get; set; }
        }

        /// <summary>
        /// Filled from the SetTransaction reply. TransactionID goes into the customer receipt, and
        /// Status and Budget decide whether SendPayment accepts the booking.
        /// </summary>
        [XmlRoot(ElementName = "TransactionRequestData")]
        public class TransactionRequestData
        {
            [XmlElement(ElementName = "BcVersion")]
            public string BcVersion { get; set; }
            [XmlElement(ElementName = "CustomerCode")]
            public string CustomerCode { get; set; }
            [XmlElement(ElementName = "Decimals")]
            public int Decimals { get; set; }
            [XmlElement(ElementName = "Name")]
            public string Name { get; set; }
            [XmlElement(ElementName = "UserIdentity")]
            public string UserIdentity { get; set; }
            [XmlElement(ElementName = "Budget")]
            public decimal Budget { get; set; }
            [XmlElement(ElementName = "TransactionAmount")]
            public decimal TransactionAmount { get; set; }
            [XmlElement(ElementName = "TransactionID")]
            public string TransactionID { get; set; }
            [XmlElement(ElementName = "RequestDT")]
            public string RequestDT { get; set; }
            [XmlElement(ElementName = "Status")]
            public int Status { get; set; }
            [XmlElement(ElementName = "StatusDescription")]
            public string StatusDescription { get; set; }

            [XmlAttribute(AttributeName = "xmlns")]
            public string Xmlns { get; set; }
        }

#endregion XmlMapping Classes

        #region Steuerung





        public string IdentityNr
        {
            get
            {
                return m_idnr;
            }
            set
            {
                m_idnr = value;
            }
        }

    public string CustomerReceipt
        {
            get
            {
                return m_customerReceipt;
            }
           
        }

        public string MerchantReceipt
        {
            get
            {
                return m_merchantReceipt;
            }

        }



        /// <summary>
        /// Passes the customer number both as the customer code and as the user identity.
        /// Convert.ToInt32 rounds the decimal budget to the nearest whole number, with halves going
        /// to the even neighbour, so 12.5 becomes 12 and 13.5 becomes 14.
        /// </summary>
        public int ReadCardAmount()
        {
            m_amount = 0;         

            var result = uniflowService.GetBudget(BC_VERSION, this.IdentityNr, BC_DECIMAL_PLACES, this.IdentityNr);
            var serializer = new XmlSerializer(typeof(BudgetRequestData));

            BudgetRequestData response;
            using (XmlReader reader = new XmlNodeReader(result))
            {
                response = (BudgetRequestData)serializer.Deserialize(reader);
            }

            m_amount = Convert.ToInt32(response.Budget);
            return m_amount;    
        }
     
        public void SendPayment (int Amount)
        {
            m_customerReceipt = "";
            m_merchantReceipt = "";
            const string TRANSACTION_BUSINESS_CODE = "decrease";

            // A single row that tells the service to decrease this customer's budget by the
            // amount.
            string[][] TRANSACTION_DATA =
{
new string[] { TRANSACTION_BUSINESS_CODE, this.IdentityNr, Amount.ToString()},
};

            // Checks against the budget from the last ReadCardAmount, not a fresh query. With 500
            // stored, a payment of 200 passes, and one of 600 throws without calling the service.
            if (m_amount >= Amount && (m_amount - Amount) <= MAX_AMOUNT)//bei negativen # macht ventopay kein negativen bon
            {
                var result = uniflowService.SetTransaction(BC_VERSION, this.IdentityNr, BC_DECIMAL_PLACES, this.IdentityNr, Convert.ToDecimal(Amount), TRANSACTION_DATA);
              
                TransactionRequestData response;
                var serializer = new XmlSerializer(typeof(TransactionRequestData));
                using (XmlReader reader = new XmlNodeReader(result))
                {
                    response = (TransactionRequestData)serializer.Deserialize(reader);
                    // The receipt text is set as soon as a reply is read, so it holds the
                    // transaction id even if the checks below then throw.
                    m_customerReceipt = "Ventopay-Transaction Id:\n" + response.TransactionID;
                }
                               


                // The booking is accepted only with status 0 and a returned budget equal to the
                // expected remainder. With 500 stored and 200 paid, the service must report 300,
                // which then becomes Amount.
                if (response.Status != 0 || (m_amount - Amount) != Convert.ToInt32(response.Budget))
                {
                    throw new System.Exception("Buchung fehlgeschlagen:" + response.Status.ToString());
                }
                else
                {
                    m_amount = Convert.ToInt32(response.Budget);
                }
            }
            else
            {
                throw new System.Exception("Betrag konnte nicht gebucht werden");
            }
           
        }

        public int Amount
        {
            get
            {
                return m_amount;
            }
        }

        /// <summary>
        /// Calls the service each time it is read and returns only the success flag; the status
        /// flag is discarded.
        /// </summary>
        public bool IsAlive
        {
            get
            {
                bool success = false;
                bool status = false;
                uniflowService.IsAlive(out success, out status);

                return success;
            }
        }

        #endregion
    }
}
