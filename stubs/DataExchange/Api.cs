// Stands in for the till maker's REST API (the till's setting ApiUrl), the same central side as the web
// service: table orders (open, identifier, close), the loyalty card, the invoice signature upload, the
// invoice e-mail and the updater download. It answers from the restaurant's data file (its tables,
// sales, settings ApiKey and POSConnectionPassword) and what the till sent; every call that changes
// what it holds is kept as a file (NNNNNN_api_ROUTE.txt: method, path with query, body) in the folder
// for received calls, and replayed from there on start.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace DataExchangeStub
{
    public class Api
    {
        private readonly Restaurant m_data;
        private readonly Service m_service;
        private readonly string m_folder;
        private int m_calls;
        /// <summary>Table id and the key of its open table order (the guest's ordering address ends with it).</summary>
        private readonly Dictionary<int, string> m_tableOrders = new Dictionary<int, string>();

        public Api(Restaurant Data, Service Service, string Folder)
        {
            m_data = Data;
            m_service = Service;
            m_folder = Folder;
            Directory.CreateDirectory(m_folder);
            foreach (string file in Directory.GetFiles(m_folder, "*_api_*.txt").OrderBy(f => f, StringComparer.Ordinal))
            {
                string[] call = File.ReadAllText(file).Split('\n', 3);
                Answer(call[0], new Uri("http://replay" + call[1]), call[2], out _);
                m_calls++;
            }
        }

        /// <summary>A value of the restaurant's settings (POSSetting), null when it has none.</summary>
        public static string Setting(Restaurant Data, string Name)
        {
            Restaurant.Table settings = Data.Find("Settings");
            return settings?.Rows.FirstOrDefault(r => r[0] == Name)?.ElementAtOrDefault(1);
        }

        /// <summary>Answers one request: checks the location and the key, then the route.</summary>
        public void Handle(HttpListenerContext Context)
        {
            string body;
            using (StreamReader reader = new StreamReader(Context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            string route = Context.Request.Url.AbsolutePath.TrimEnd('/');
            string auth = Context.Request.Headers["Authorization"] ?? string.Empty;
            int status;
            string answer;
            string expected = route.Equals("/invoice/AddInvoiceSignature", StringComparison.OrdinalIgnoreCase)
                ? "pos " + Setting(m_data, "POSConnectionPassword") : "api " + Setting(m_data, "ApiKey");
            if (Context.Request.Headers["Content-Location-Id"] != m_data.Id.ToString(CultureInfo.InvariantCulture))
            {
                status = 404;
                answer = "unknown location";
            }
            else if (auth != expected)
            {
                status = 401;
                answer = "not authorized";
            }
            else
            {
                lock (this)
                {
                    bool kept = false;
                    try
                    {
                        answer = Answer(Context.Request.HttpMethod, Context.Request.Url, body, out kept);
                        status = answer == null ? 404 : 200;
                    }
                    catch (Exception ex)
                    {
                        answer = ex.Message;
                        status = 400;
                        kept = false;
                    }
                    if (kept && status == 200)
                    {
                        m_calls++;
                        File.WriteAllText(Path.Combine(m_folder, m_calls.ToString("000000", CultureInfo.InvariantCulture) + "_api_" + route.Trim('/').Replace('/', '_') + ".txt"),
                            Context.Request.HttpMethod + "\n" + Context.Request.Url.PathAndQuery + "\n" + body, new UTF8Encoding(false));
                    }
                }
            }
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " api " + Context.Request.HttpMethod + " " + Context.Request.Url.PathAndQuery + " " + status);
            byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "not found");
            Context.Response.StatusCode = status;
            Context.Response.ContentType = answer != null && answer.StartsWith("{") ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
            Context.Response.ContentLength64 = bytes.Length;
            Context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            Context.Response.Close();
        }

        /// <summary>The answer of a route, null for not found; Kept tells whether the call changes what the API holds.</summary>
        private string Answer(string Method, Uri Url, string Body, out bool Kept)
        {
            var query = System.Web.HttpUtility.ParseQueryString(Url.Query);
            int Number(string Name) => int.TryParse(query[Name], NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) ? n : 0;
            string route = Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
            Kept = route != "/tableorder/tableidentifier" && route != "/loyaltycard";
            switch (route)
            {
                case "/tableorder/opentable":
                    if (!IsTable(Number("tableid")))
                        return null;
                    if (!m_tableOrders.ContainsKey(Number("tableid")))
                        m_tableOrders[Number("tableid")] = Key(Method + Url.PathAndQuery + m_calls);
                    return m_tableOrders[Number("tableid")];
                case "/tableorder/tableidentifier":
                    return m_tableOrders.TryGetValue(Number("tableid"), out string key) ? key : null;
                case "/tableorder/closetable":
                    if (!m_tableOrders.Remove(Number("tableid"), out string closed))
                        return null;
                    return closed;
                case "/loyaltycard":
                    return LoyaltyCard(Number("customerid"), Number("saleid"));
                case "/invoice/addinvoicesignature":
                    if (Method != "POST")
                        return null;
                    long invoiceId = JsonDocument.Parse(Body).RootElement.GetProperty("invoiceId").GetInt64();
                    return "{\"succeed\":true,\"data\":" + invoiceId.ToString(CultureInfo.InvariantCulture) + "}";
                case "/invoice/emailinvoice":
                    if (!m_service.HasInvoice(Number("invoiceid"), query["invoiceGuid"]))
                        return null;
                    return "{\"succeed\":true,\"data\":" + Number("invoiceid").ToString(CultureInfo.InvariantCulture) + "}";
                default:
                    // also the updater (/update/...): the data file holds none, so there is no update
                    Kept = false;
                    return null;
            }
        }

        private bool IsTable(int TableId)
        {
            return m_data.ToDataTable(m_data.Find("tTables"), true).Rows.Find(TableId) != null;
        }

        /// <summary>A key of eight letters and digits, as the guest's ordering address ends with it.</summary>
        private static string Key(string Seed)
        {
            byte[] hash = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(Seed + Guid.NewGuid()));
            return string.Concat(hash.Take(4).Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Visits are the invoices of the customer that the till sent; the visits needed are the
        /// MinAmount of the sale's loyalty card rule (ID_SaleRuleCategory 31), 0 without one.
        /// </summary>
        private string LoyaltyCard(int CustomerId, int SaleId)
        {
            DataRow rule = m_data.ToDataTable(m_data.Find("tSaleRules"), true).Rows.Cast<DataRow>()
                .FirstOrDefault(r => Convert.ToInt32(r["ID_Sale"]) == SaleId && Convert.ToInt32(r["ID_SaleRuleCategory"]) == 31);
            int minVisits = rule == null || Convert.IsDBNull(rule["MinAmount"]) ? 0 : Convert.ToInt32(rule["MinAmount"]);
            return "{\"minVisits\":" + minVisits.ToString(CultureInfo.InvariantCulture) + ",\"visits\":" + m_service.InvoiceCount(CustomerId).ToString(CultureInfo.InvariantCulture) + "}";
        }
    }
}
