// Stands in for FinanzOnline's web services on 127.0.0.1 (SOAP 1.1, document/literal, as the till's generated proxies
// in privitix/FON send them): the session service (login checked against the participants of its data file,
// logout) and the RKSV service rkdb (receipt check of a start or zero receipt, verified with the registered signature
// creation unit's public key; state of a cash register or signature creation unit; failure and restart of a unit;
// registration of a cash register or unit).
// Arguments: the address to listen on, the data file, the folder that keeps the units' states and the registered
// cash registers, then the certificate files of the registered signature creation units.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace FinanzOnlineStub
{
    public static class Program
    {
        private const string SOAP_NS = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string SESSION_NS = "https://finanzonline.bmf.gv.at/fon/ws/session";
        private const string RKDB_NS = "https://finanzonline.bmf.gv.at/rkdb";
        // JWS header of an RKSV signature (R1: ES256)
        private const string JWS_HEADER = "eyJhbGciOiJFUzI1NiJ9";

        private static readonly object s_lock = new object();
        private static readonly List<string[]> s_participants = new List<string[]>();
        private static readonly HashSet<string> s_registers = new HashSet<string>();
        private static readonly Dictionary<string, X509Certificate2> s_units = new Dictionary<string, X509Certificate2>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, string> s_unitStates = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, string> s_sessions = new Dictionary<string, string>();
        private static string s_folder;

        public static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://127.0.0.1:8742/fonws/ws/";
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "finanzonline.txt");
            s_folder = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "data");
            Directory.CreateDirectory(s_folder);
            foreach (string line in File.ReadAllLines(dataFile).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts[0] == "participant" && parts.Length == 4)
                    s_participants.Add(parts.Skip(1).ToArray());
                else if (parts[0] == "register" && parts.Length == 3)
                    s_registers.Add(parts[1] + "|" + parts[2]);
                else
                    throw new InvalidDataException(dataFile + ": " + line);
            }
            foreach (string file in args.Skip(3))
            {
                X509Certificate2 certificate = X509Certificate2.CreateFromPem(File.ReadAllText(file));
                s_units[certificate.SerialNumber] = certificate;
                s_unitStates[certificate.SerialNumber] = "IN_BETRIEB";
            }
            // what the participants reported since: registered cash registers, failed and restarted units
            string registers = Path.Combine(s_folder, "registers.txt"), states = Path.Combine(s_folder, "units.txt");
            if (File.Exists(registers))
                s_registers.UnionWith(File.ReadAllLines(registers));
            if (File.Exists(states))
                foreach (string[] state in File.ReadAllLines(states).Select(l => l.Split('|')))
                    s_unitStates[state[0]] = state[1];

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(new Uri(url).GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            Console.WriteLine("FinanzOnline stand-in on " + url + " (sessionService, rkdb; signature creation units " + string.Join(", ", s_units.Keys) + ")");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Handle(context));
            }
        }

        private static void Handle(HttpListenerContext Context)
        {
            string answer;
            int status = 200;
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(Context.Request.InputStream);
                XmlElement body = document.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "Body" && e.NamespaceURI == SOAP_NS);
                XmlElement call = body?.ChildNodes.OfType<XmlElement>().FirstOrDefault();
                lock (s_lock)
                {
                    switch (call?.LocalName)
                    {
                        case "loginRequest":
                            answer = Login(Text(call, "tid"), Text(call, "benid"), Text(call, "pin"));
                            break;
                        case "logoutRequest":
                            bool known = s_sessions.Remove(Text(call, "id") ?? string.Empty);
                            answer = Envelope(w =>
                            {
                                w.WriteStartElement("logoutResponse", SESSION_NS);
                                w.WriteElementString("rc", SESSION_NS, known ? "0" : "-1");
                                w.WriteElementString("msg", SESSION_NS, known ? "Abmeldung erfolgreich" : "Die Session ID ist ungültig oder abgelaufen.");
                                w.WriteEndElement();
                            });
                            break;
                        case "rkdbRequest":
                            answer = Rkdb(call);
                            break;
                        default:
                            throw new InvalidOperationException("no FinanzOnline call in the SOAP body");
                    }
                }
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + call.LocalName);
            }
            catch (Exception ex)
            {
                status = 500;
                answer = Envelope(w =>
                {
                    w.WriteStartElement("soap", "Fault", SOAP_NS);
                    w.WriteElementString("faultcode", "", "soap:Client");
                    w.WriteElementString("faultstring", "", ex.Message);
                    w.WriteEndElement();
                });
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " fault: " + ex.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            // one call a connection, as the till's proxies (Mono's HttpWebRequest) lose answers on a kept-alive one
            Context.Response.KeepAlive = false;
            Context.Response.StatusCode = status;
            Context.Response.ContentType = "text/xml; charset=utf-8";
            Context.Response.ContentLength64 = bytes.Length;
            Context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            Context.Response.Close();
        }

        private static string Login(string Tid, string Benid, string Pin)
        {
            bool valid = s_participants.Any(p => p[0] == Tid && p[1] == Benid && p[2] == Pin);
            string id = null;
            if (valid)
            {
                id = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                s_sessions[id] = Tid + "|" + Benid;
            }
            return Envelope(w =>
            {
                w.WriteStartElement("loginResponse", SESSION_NS);
                if (valid)
                    w.WriteElementString("id", SESSION_NS, id);
                w.WriteElementString("rc", SESSION_NS, valid ? "0" : "-4");
                w.WriteElementString("msg", SESSION_NS, valid ? "Anmeldung erfolgreich" : "Die Zugangskennungen sind ungültig.");
                w.WriteEndElement();
            });
        }

        /// <summary>One rkdb request: a packet of containers (each answered by its satznr) or one state query.</summary>
        private static string Rkdb(XmlElement Request)
        {
            string tid = Text(Request, "tid");
            bool session = s_sessions.TryGetValue(Text(Request, "id") ?? string.Empty, out string user) && user == tid + "|" + Text(Request, "benid");
            XmlElement item = Request.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "rkdb" || e.LocalName == "status_see" || e.LocalName == "status_kasse");
            if (item == null)
                throw new InvalidOperationException("rkdbRequest without rkdb, status_see or status_kasse");
            IEnumerable<XmlElement> containers = item.LocalName == "rkdb"
                ? item.ChildNodes.OfType<XmlElement>().Where(e => Text(e, "satznr") != null)
                : new[] { item };
            var results = new List<string[]>(); // satznr, rc, state (or null)
            foreach (XmlElement container in containers)
            {
                string state = null, rc = session ? Check(tid, container, out state) : "-1";
                results.Add(new[] { Text(container, "satznr"), rc, state });
            }
            return Envelope(w =>
            {
                w.WriteStartElement("rkdbResponse", RKDB_NS);
                w.WriteElementString("paket_nr", RKDB_NS, Text(item, "paket_nr"));
                foreach (string[] result in results)
                {
                    w.WriteStartElement("result", RKDB_NS);
                    w.WriteElementString("satznr", RKDB_NS, result[0]);
                    w.WriteStartElement("rkdbMessage", RKDB_NS);
                    w.WriteElementString("rc", RKDB_NS, result[1]);
                    w.WriteEndElement();
                    if (result[2] != null)
                    {
                        w.WriteStartElement("abfrage_ergebnis", RKDB_NS);
                        w.WriteElementString("status", RKDB_NS, result[2]);
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            });
        }

        /// <summary>The return code of one container (FinanzOnline's codes: 0 ok, B32/B33 not registered, 43 receipt
        /// faulty, 4 no certificate with this serial number, B19 only a unit in operation can fail).</summary>
        private static string Check(string Tid, XmlElement Container, out string State)
        {
            State = null;
            string serial = Text(Container, "zertifikatsseriennummer");
            X509Certificate2 unit = Unit(serial);
            switch (Container.LocalName)
            {
                case "belegpruefung":
                    return CheckReceipt(Tid, Text(Container, "beleg") ?? string.Empty);
                case "status_kasse":
                    if (!s_registers.Contains(Tid + "|" + Text(Container, "kassenidentifikationsnummer")))
                        return "B32";
                    State = "IN_BETRIEB";
                    return "0";
                case "status_see":
                    if (unit == null)
                        return "B33";
                    State = s_unitStates[unit.SerialNumber];
                    return "0";
                case "ausfall_se":
                    if (unit == null)
                        return "B33";
                    if (s_unitStates[unit.SerialNumber] != "IN_BETRIEB")
                        return "B19";
                    SetUnitState(unit.SerialNumber, "AUSFALL");
                    return "0";
                case "wiederinbetriebnahme_se":
                    if (unit == null)
                        return "B33";
                    SetUnitState(unit.SerialNumber, "IN_BETRIEB");
                    return "0";
                case "registrierung_se":
                    // Registration records nothing in this stub. A unit counts as registered only
                    // if its certificate file was given at start, and any other serial gets 4.
                    // FinanzOnline keeps a unit that it registers.
                    return unit == null ? "4" : "0";
                case "registrierung_kasse":
                    string register = Tid + "|" + Text(Container, "kassenidentifikationsnummer");
                    if (s_registers.Add(register))
                        File.AppendAllLines(Path.Combine(s_folder, "registers.txt"), new[] { register });
                    return "0";
                default:
                    throw new InvalidOperationException("rkdb has no container " + Container.LocalName);
            }
        }

        /// <summary>The registered unit of a serial number (hex, leading zeros and case not counted).</summary>
        private static X509Certificate2 Unit(string Serial) =>
            Serial == null ? null : s_units.Values.FirstOrDefault(c => c.SerialNumber.TrimStart('0').Equals(Serial.TrimStart('0'), StringComparison.OrdinalIgnoreCase));

        private static void SetUnitState(string Serial, string State)
        {
            s_unitStates[Serial] = State;
            File.WriteAllLines(Path.Combine(s_folder, "units.txt"), s_unitStates.Select(s => s.Key + "|" + s.Value));
        }

        /// <summary>The receipt check: the machine-readable code of a start or zero receipt
        /// (_R1-AT1_Kasse_Beleg_Datum_Betrag x5_Umsatzzaehler_Zertifikat_SigVorher_Signatur) of a cash register of the
        /// participant, signed by a registered unit: its signature verified with the unit's public key.</summary>
        private static string CheckReceipt(string Tid, string Receipt)
        {
            string[] fields = Receipt.Split('_', 14);
            if (fields.Length != 14 || fields[0] != "" || !fields[1].StartsWith("R1-"))
                return "43";
            if (!s_registers.Contains(Tid + "|" + fields[2]))
                return "B32";
            X509Certificate2 unit = Unit(fields[11]);
            if (unit == null)
                return "B33";
            if (fields.Skip(5).Take(5).Any(a => a != "0,00"))
                return "43";
            string payload = Receipt.Substring(0, Receipt.LastIndexOf('_'));
            byte[] signature;
            try
            {
                signature = Convert.FromBase64String(fields[13]);
            }
            catch (FormatException)
            {
                return "43";
            }
            string signingInput = JWS_HEADER + "." + Convert.ToBase64String(Encoding.UTF8.GetBytes(payload)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            using (ECDsa key = unit.GetECDsaPublicKey())
                return key.VerifyData(Encoding.ASCII.GetBytes(signingInput), signature, HashAlgorithmName.SHA256, DSASignatureFormat.IeeeP1363FixedFieldConcatenation) ? "0" : "43";
        }

        private static string Text(XmlElement Parent, string Name) => Parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == Name)?.InnerText;

        private static string Envelope(Action<XmlWriter> WriteBody)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("soap", "Envelope", SOAP_NS);
                    writer.WriteStartElement("soap", "Body", SOAP_NS);
                    WriteBody(writer);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
