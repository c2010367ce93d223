// Stands in for the fiskaltrust cashbox service on 127.0.0.1: the ifPOS v0 IPOS contract (Echo, Sign, Journal) as
// its WCF BasicHttpBinding serves it (SOAP 1.1, namespace http://tempuri.org/, receipts as DataContracts).
// Arguments: the address to listen on, the data file (serial number, cashboxes), the data folder (key, certificate,
// each cashbox's receipt counter, turnover counter and journal).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace FiskaltrustCashboxStub
{
    /// <summary>
    /// Answers each HTTP request on its own task with one SOAP 1.1 envelope, choosing the IPOS
    /// operation from the first element in the body; unlike a WCF service, it never reads the
    /// SOAPAction header, so a request is routed by its body alone.
    /// </summary>
    public static class Program
    {
        public const string SOAP_NS = "http://schemas.xmlsoap.org/soap/envelope/";
        public const string SERVICE_NS = "http://tempuri.org/";
        public const string DATA_NS = "http://schemas.datacontract.org/2004/07/fiskaltrust.ifPOS.v0";
        public const string ARRAYS_NS = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
        public const string XSI_NS = "http://www.w3.org/2001/XMLSchema-instance";

        public static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://127.0.0.1:8741/fiskaltrust/";
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "cashbox.txt");
            string folder = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "data");

            Cashbox cashbox = new Cashbox(dataFile, folder);
            HttpListener listener = new HttpListener();
            // The listener takes the whole host and port, so a call to any path gets an answer,
            // where WCF answers only at the endpoint's address.
            listener.Prefixes.Add(new Uri(url).GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            Console.WriteLine("fiskaltrust cashbox stand-in on " + url + " (certificate " + cashbox.Serial + ", data in " + folder + ")");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Handle(cashbox, context));
            }
        }

        private static void Handle(Cashbox Cashbox, HttpListenerContext Context)
        {
            string answer;
            int status = 200;
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(Context.Request.InputStream);
                XmlElement body = document.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "Body" && e.NamespaceURI == SOAP_NS);
                XmlElement call = body?.ChildNodes.OfType<XmlElement>().FirstOrDefault();
                if (call == null || call.NamespaceURI != SERVICE_NS)
                    throw new InvalidOperationException("no IPOS call in the SOAP body");
                switch (call.LocalName)
                {
                    case "Echo":
                        answer = Envelope(w => w.WriteElementString("EchoResult", SERVICE_NS, Child(call, "message")?.InnerText ?? string.Empty), "EchoResponse");
                        break;
                    case "Sign":
                        ReceiptResponse response = Cashbox.Sign(ReadRequest(Child(call, "data")));
                        answer = Envelope(w => WriteResponse(w, response), "SignResponse");
                        break;
                    case "Journal":
                        byte[] journal = Cashbox.Journal(long.Parse(Child(call, "ftJournalType").InnerText, CultureInfo.InvariantCulture),
                            long.Parse(Child(call, "from").InnerText, CultureInfo.InvariantCulture), long.Parse(Child(call, "to").InnerText, CultureInfo.InvariantCulture));
                        answer = Envelope(w => w.WriteElementString("JournalResult", SERVICE_NS, Convert.ToBase64String(journal)), "JournalResponse");
                        break;
                    default:
                        throw new InvalidOperationException("IPOS has no operation " + call.LocalName);
                }
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + call.LocalName);
            }
            catch (Exception ex)
            {
                status = 500;
                answer = Envelope(w =>
                {
                    w.WriteElementString("faultcode", "", "s:Client");
                    w.WriteElementString("faultstring", "", ex.Message);
                }, "Fault", SOAP_NS);
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " fault: " + ex.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            // one call a connection, as the till's channel (Mono's HttpWebRequest) loses answers on a kept-alive one
            Context.Response.KeepAlive = false;
            Context.Response.StatusCode = status;
            Context.Response.ContentType = "text/xml; charset=utf-8";
            Context.Response.ContentLength64 = bytes.Length;
            Context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            Context.Response.Close();
        }

        /// <summary>
        /// Children are found by local name, in any order and any namespace, whereas the
        /// DataContractSerializer matches members by name and namespace and in order.
        /// </summary>
        private static XmlElement Child(XmlElement Parent, string Name)
        {
            XmlElement child = Parent?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == Name);
            return child == null || child.GetAttribute("nil", XSI_NS) == "true" ? null : child;
        }

        private static string Text(XmlElement Parent, string Name) => Child(Parent, Name)?.InnerText;

        private static decimal Number(XmlElement Parent, string Name) => XmlConvert.ToDecimal(Text(Parent, Name) ?? "0");

        /// <summary>The ReceiptRequest DataContract as the till's channel sends it (members by name).</summary>
        private static ReceiptRequest ReadRequest(XmlElement Data)
        {
            if (Data == null)
                throw new InvalidOperationException("Sign without a receipt");
            return new ReceiptRequest
            {
                ftCashBoxID = Text(Data, "ftCashBoxID"),
                cbTerminalID = Text(Data, "cbTerminalID"),
                ftReceiptCase = XmlConvert.ToInt64(Text(Data, "ftReceiptCase") ?? "0"),
                ftReceiptCaseData = Text(Data, "ftReceiptCaseData"),
                cbReceiptReference = Text(Data, "cbReceiptReference"),
                cbReceiptMoment = XmlConvert.ToDateTime(Text(Data, "cbReceiptMoment"), XmlDateTimeSerializationMode.RoundtripKind),
                cbChargeItems = (Child(Data, "cbChargeItems")?.ChildNodes.OfType<XmlElement>() ?? Enumerable.Empty<XmlElement>())
                    .Select(i => new ChargeItem { Quantity = Number(i, "Quantity"), Description = Text(i, "Description"), Amount = Number(i, "Amount"), VATRate = Number(i, "VATRate"), VATAmount = Number(i, "VATAmount"), ftChargeItemCase = XmlConvert.ToInt64(Text(i, "ftChargeItemCase") ?? "0") }).ToList(),
                cbPayItems = (Child(Data, "cbPayItems")?.ChildNodes.OfType<XmlElement>() ?? Enumerable.Empty<XmlElement>())
                    .Select(i => new PayItem { Quantity = Number(i, "Quantity"), Description = Text(i, "Description"), Amount = Number(i, "Amount"), ftPayItemCase = XmlConvert.ToInt64(Text(i, "ftPayItemCase") ?? "0") }).ToList(),
            };
        }

        /// <summary>SignResult as the DataContractSerializer writes a ReceiptResponse: members in ordinal order.</summary>
        private static void WriteResponse(XmlWriter Writer, ReceiptResponse Response)
        {
            Writer.WriteStartElement("SignResult", SERVICE_NS);
            Writer.WriteAttributeString("xmlns", "a", null, DATA_NS);
            Writer.WriteAttributeString("xmlns", "i", null, XSI_NS);
            WriteStrings(Writer, "ftReceiptFooter", Response.ftReceiptFooter);
            WriteStrings(Writer, "ftReceiptHeader", Response.ftReceiptHeader);
            Writer.WriteElementString("ftReceiptIdentification", DATA_NS, Response.ftReceiptIdentification);
            Writer.WriteStartElement("ftSignatures", DATA_NS);
            foreach (SignaturItem item in Response.ftSignatures)
            {
                Writer.WriteStartElement("SignaturItem", DATA_NS);
                Writer.WriteElementString("Caption", DATA_NS, item.Caption);
                Writer.WriteElementString("Data", DATA_NS, item.Data);
                Writer.WriteElementString("ftSignatureFormat", DATA_NS, XmlConvert.ToString(item.ftSignatureFormat));
                Writer.WriteEndElement();
            }
            Writer.WriteEndElement();
            Writer.WriteElementString("ftState", DATA_NS, XmlConvert.ToString(Response.ftState));
            if (Response.ftStateData == null)
            {
                Writer.WriteStartElement("ftStateData", DATA_NS);
                Writer.WriteAttributeString("nil", XSI_NS, "true");
                Writer.WriteEndElement();
            }
            else
                Writer.WriteElementString("ftStateData", DATA_NS, Response.ftStateData);
            Writer.WriteEndElement();
        }

        private static void WriteStrings(XmlWriter Writer, string Name, string[] Values)
        {
            Writer.WriteStartElement(Name, DATA_NS);
            Writer.WriteAttributeString("xmlns", "b", null, ARRAYS_NS);
            foreach (string value in Values)
                Writer.WriteElementString("string", ARRAYS_NS, value);
            Writer.WriteEndElement();
        }

        private static string Envelope(Action<XmlWriter> WriteContent, string Element, string Namespace = SERVICE_NS)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    writer.WriteStartElement("s", "Envelope", SOAP_NS);
                    writer.WriteStartElement("s", "Body", SOAP_NS);
                    writer.WriteStartElement(Element, Namespace);
                    WriteContent(writer);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
