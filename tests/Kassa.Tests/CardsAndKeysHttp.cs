using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Kassa.Tests
{
    /// <summary>
    /// Test helper: plays a web service for 001 (payment provider, budget service) on http://127.0.0.1:port/.
    /// Answer gets the request's path and body and gives the status code and body of the reply; Requests keeps
    /// "path body" of each request.
    /// </summary>
    internal sealed class CardsAndKeysHttp : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();

        public string Url { get; }
        public List<string> Requests { get; } = new List<string>();

        public CardsAndKeysHttp(Func<string, string, Tuple<int, string>> answer)
        {
            int port = 41000 + new Random().Next(1000);
            Url = "http://127.0.0.1:" + port + "/";
            m_listener.Prefixes.Add(Url);
            m_listener.Start();
            new Thread(() =>
            {
                while (m_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = m_listener.GetContext(); }
                    catch (Exception) { return; }
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    lock (Requests)
                        Requests.Add(context.Request.Url.AbsolutePath + " " + body);
                    Tuple<int, string> reply = answer(context.Request.Url.AbsolutePath, body);
                    byte[] data = Encoding.UTF8.GetBytes(reply.Item2);
                    context.Response.StatusCode = reply.Item1;
                    context.Response.ContentType = reply.Item2.StartsWith("<") ? "text/xml; charset=utf-8" : "application/json";
                    context.Response.OutputStream.Write(data, 0, data.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            m_listener.Close();
        }
    }
}
