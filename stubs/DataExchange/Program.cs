// Stands in for the central web service (dataexchange, SOAP 1.1 as ASMX serves it) on 127.0.0.1:
// GET answers 200 (the till's reachability check), POST answers the operation named in the body.
// The same central side's REST API (Api.cs) listens at the restaurant's setting ApiUrl.
// Arguments: the address to listen on, the data file, the folder that keeps what the till sends, then
// NAME=VALUE for each setting of the restaurant that differs from the data file (e.g. ApiUrl=...).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace DataExchangeStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://127.0.0.1:8731/dataexchange/dataexchange.asmx";
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "restaurant.txt");
            string folder = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "received");

            Restaurant data = Restaurant.Load(dataFile);
            foreach (string setting in args.Skip(3).Where(a => a.Contains('=')))
            {
                string name = setting.Substring(0, setting.IndexOf('=')), value = setting.Substring(name.Length + 1);
                Restaurant.Table settings = data.Find("Settings");
                settings.Rows.RemoveAll(r => r[0] == name);
                settings.Rows.Add(new[] { name, value });
            }
            Service service = new Service(data, folder);
            string apiUrl = Api.Setting(data, "ApiUrl");
            if (!string.IsNullOrEmpty(apiUrl))
            {
                Api api = new Api(data, service, folder);
                HttpListener apiListener = new HttpListener();
                apiListener.Prefixes.Add(new Uri(apiUrl).GetLeftPart(UriPartial.Authority) + "/");
                apiListener.Start();
                Task.Run(() =>
                {
                    while (true)
                    {
                        HttpListenerContext context = apiListener.GetContext();
                        Task.Run(() => api.Handle(context));
                    }
                });
            }
            HttpListener listener = new HttpListener();
            // The listener takes the path of the service, so every address below it answers.
            Uri uri = new Uri(url);
            listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            Console.WriteLine("dataexchange stand-in on " + url + " (data " + dataFile + ", received calls in " + folder + ")");
            if (!string.IsNullOrEmpty(apiUrl))
                Console.WriteLine("api stand-in on " + apiUrl);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Handle(service, context));
            }
        }

        private static void Handle(Service Service, HttpListenerContext Context)
        {
            string answer;
            int status = 200;
            string contentType = "text/xml; charset=utf-8";
            try
            {
                if (Context.Request.HttpMethod != "POST")
                {
                    contentType = "text/html; charset=utf-8";
                    answer = "<html><body><h1>dataexchange</h1><ul>" + string.Concat(Service.Operations.OrderBy(o => o).Select(o => "<li>" + o + "</li>")) + "</ul></body></html>";
                }
                else
                {
                    string body;
                    using (StreamReader reader = new StreamReader(Context.Request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    Call call = Call.Parse(body);
                    string action = (Context.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
                    // An empty or missing SOAPAction header passes this check, so the operation is
                    // taken from the element in the body. ASMX routes SOAP 1.1 calls by SOAPAction
                    // by default, so it answers such a call with this same fault.
                    if (action.Length > 0 && action != Call.SERVICE_NS + call.Operation)
                        throw new SoapFault("soap:Client", "Server did not recognize the value of HTTP Header SOAPAction: " + action + ".");
                    answer = Service.Answer(call);
                    Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + call.Operation);
                }
            }
            catch (SoapFault fault)
            {
                status = 500;
                answer = Call.Fault(fault.Code, fault.Message);
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " fault: " + fault.Message);
            }
            catch (Exception ex)
            {
                status = 500;
                answer = Call.Fault("soap:Server", ex.Message);
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " error: " + ex);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            Context.Response.StatusCode = status;
            Context.Response.ContentType = contentType;
            Context.Response.ContentLength64 = bytes.Length;
            Context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            Context.Response.Close();
        }
    }
}
