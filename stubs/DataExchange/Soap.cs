// Stands in for the central web service (dataexchange): the SOAP 1.1 envelope as the till's
// generated proxy (SoapHttpClientProtocol, document/literal, wrapped) sends and reads it. DataSets
// and DataTables travel as ASMX sends them: inline schema followed by a diffgram.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace DataExchangeStub
{
    /// <summary>One call: the operation's element in the SOAP body and its parameters.</summary>
    public class Call
    {
        public const string SOAP_NS = "http://schemas.xmlsoap.org/soap/envelope/";
        public const string SERVICE_NS = "http://dataexchange.example/";

        public string Operation;
        public XmlElement Element;

        /// <summary>
        /// A document whose root is not a SOAP envelope is taken as the operation element itself,
        /// whereas an ASMX service answers such a request with a fault.
        /// </summary>
        public static Call Parse(string Xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(Xml);
            XmlElement element = document.DocumentElement;
            if (element.LocalName == "Envelope" && element.NamespaceURI == SOAP_NS)
            {
                XmlElement body = element.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "Body" && e.NamespaceURI == SOAP_NS);
                element = body?.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            }
            if (element == null)
                throw new SoapFault("soap:Client", "Kein Aufruf im SOAP-Body");
            return new Call { Operation = element.LocalName, Element = element };
        }

        private XmlElement Parameter(string Name)
        {
            XmlElement parameter = Element.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == Name);
            if (parameter == null || parameter.GetAttribute("nil", "http://www.w3.org/2001/XMLSchema-instance") == "true")
                return null;
            return parameter;
        }

        public string S(string Name)
        {
            return Parameter(Name)?.InnerText;
        }

        /// <summary>
        /// A missing or nil parameter raises a soap:Client fault here, whereas the XmlSerializer
        /// behind an ASMX service leaves a value-type parameter at its default value, such as 0 or
        /// false.
        /// </summary>
        private string Required(string Name)
        {
            string value = S(Name);
            if (value == null)
                throw new SoapFault("soap:Client", "Parameter " + Name + " fehlt");
            return value;
        }

        public int I(string Name) { return XmlConvert.ToInt32(Required(Name)); }
        public long L(string Name) { return XmlConvert.ToInt64(Required(Name)); }
        public decimal D(string Name) { return XmlConvert.ToDecimal(Required(Name)); }
        public bool B(string Name) { return XmlConvert.ToBoolean(Required(Name)); }
        public DateTime T(string Name) { return XmlConvert.ToDateTime(Required(Name), XmlDateTimeSerializationMode.RoundtripKind); }

        public DataTable Table(string Name)
        {
            XmlElement parameter = Parameter(Name);
            if (parameter == null)
                return null;
            DataTable table = new DataTable();
            ReadSerializable(table, parameter);
            return table;
        }

        public DataSet Set(string Name)
        {
            XmlElement parameter = Parameter(Name);
            if (parameter == null)
                return null;
            DataSet data = new DataSet();
            ReadSerializable(data, parameter);
            return data;
        }

        private static void ReadSerializable(IXmlSerializable Target, XmlElement Element)
        {
            using (XmlReader reader = new XmlNodeReader(Element))
            {
                reader.MoveToContent();
                Target.ReadXml(reader);
            }
        }

        /// <summary>The answer envelope: OperationResponse with OperationResult (none for void or null).</summary>
        public string Response(object Result, bool IsVoid)
        {
            return Envelope(writer =>
            {
                writer.WriteStartElement(Operation + "Response", SERVICE_NS);
                if (!IsVoid && Result != null)
                {
                    writer.WriteStartElement(Operation + "Result", SERVICE_NS);
                    if (Result is IXmlSerializable)
                        ((IXmlSerializable)Result).WriteXml(writer);
                    else if (Result is DateTime)
                        writer.WriteString(XmlConvert.ToString((DateTime)Result, XmlDateTimeSerializationMode.RoundtripKind));
                    else if (Result is bool)
                        writer.WriteString(XmlConvert.ToString((bool)Result));
                    else if (Result is IFormattable)
                        writer.WriteString(((IFormattable)Result).ToString(null, System.Globalization.CultureInfo.InvariantCulture));
                    else
                        writer.WriteString(Result.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            });
        }

        public static string Fault(string Code, string Message)
        {
            return Envelope(writer =>
            {
                writer.WriteStartElement("soap", "Fault", SOAP_NS);
                writer.WriteElementString("faultcode", "", Code);
                writer.WriteElementString("faultstring", "", Message);
                writer.WriteStartElement("detail", "");
                writer.WriteEndElement();
                writer.WriteEndElement();
            });
        }

        private static string Envelope(Action<XmlWriter> WriteBody)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("soap", "Envelope", SOAP_NS);
                    writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                    writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                    writer.WriteStartElement("soap", "Body", SOAP_NS);
                    WriteBody(writer);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }

    public class SoapFault : Exception
    {
        public string Code;

        public SoapFault(string Code, string Message) : base(Message)
        {
            this.Code = Code;
        }
    }
}
