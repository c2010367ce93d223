/*
 * XML form of TransactionData that also writes the close-connection flag under its own element
 * name.
 */
using System;
using System.Xml.Serialization;
using completeConnect.Common;

namespace completeConnect.Internal.Common
{
    /// <summary>
    /// The root element is named TransactionData, so the XML looks like the base type's.
    /// </summary>
    [XmlRootAttribute("TransactionData", ElementName="TransactionData")]
    public class TransactionData2Serialize : TransactionData
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public TransactionData2Serialize()
        {

        }

        /// <summary>
        /// Copies the request field by field. Type and ReadCardTimeOut are not copied, so the copy
        /// keeps Type 0 and a timeout of 240. TerminalConnectionData is copied by reference and
        /// assigned before the flag, so the flag is written into the ConnectionData object the
        /// source also holds.
        /// </summary>
        public TransactionData2Serialize(TransactionData baseObj) : base()
        {
            this.Amount = baseObj.Amount;
            this.TippableTrx = baseObj.TippableTrx;
            this.ReceiptNumber = baseObj.ReceiptNumber;
            this.MerchantReferenceId = baseObj.MerchantReferenceId;
            this.RegularCustomerId = baseObj.RegularCustomerId;
            this.AuthorisationNumber = baseObj.AuthorisationNumber;
            this.TerminalConnectionData = baseObj.TerminalConnectionData;
            this.CloseConnection2TerminalWhenTransactionEnds = baseObj.CloseConnection2TerminalWhenTransactionEnds;
            this.PrintType = baseObj.PrintType;
            this.CardReadingControl = baseObj.CardReadingControl;
            this.ProprietaryCardReadingControl = baseObj.ProprietaryCardReadingControl;
            this.WithExistingCardData = baseObj.WithExistingCardData;
        }

        /// <summary>
        /// Serialized under the name CloseConnection2TerminalWhenTransactionEnds. Reads and writes
        /// go to ConnectionData when present, otherwise to the base property's stored flag.
        /// </summary>
        [XmlElementAttribute(ElementName = "CloseConnection2TerminalWhenTransactionEnds")]
        public Boolean CloseConnection2TerminalWhenTransactionEndsDeprecated
        {
            get
            {
                if (TerminalConnectionData != null)
                {
                    return TerminalConnectionData.CloseConnection2TerminalWhenTransactionEnds;
                }
                else
                {
                    return CloseConnection2TerminalWhenTransactionEnds;
                }
            }
            set
            {
                if (TerminalConnectionData != null)
                {
                    TerminalConnectionData.CloseConnection2TerminalWhenTransactionEnds = value;
                }
                else
                {
                    CloseConnection2TerminalWhenTransactionEnds = value;
                }
            }
        }
    }

}
