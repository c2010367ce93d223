/*
 * Wraps a crypto-payment web API over HTTP with Basic authentication: it fetches exchange-rate
 * pairs, registers a payment for an invoice, and queries that payment's state by reference.
 * Callers set the credentials and then call Init, which builds the Authorization header that every
 * later request sends. Each public call raises Display with a status text and appends a
 * semicolon-separated line to a daily log file under LogPath. SendPayment and GetState build the
 * same reference from ReferencePrefix, a hyphen and the invoice number, so a state query finds the
 * payment registered earlier.
 */
namespace cardsandkeys
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Timers;

    class CoinwayPay
    {
        #region private Members

        /// <summary>
        /// Shared by every serialize and deserialize call so that C# property names map to lower
        /// camel-case JSON keys; for example, WalletId becomes walletId.
        /// </summary>
        private DefaultContractResolver m_contractResolver = new CamelCasePropertyNamesContractResolver();

        private const string PAYMENT_API_URL = "https://p.coinwaypay.com/w/register";

        /// <summary>
        /// The order reference is appended directly to this base, so the request path ends in the
        /// prefixed invoice reference.
        /// </summary>
        private const string STATE_API_URL = "https://p.coinwaypay.com/w/state/byreference/";

        private const string RATES_API_URL = "https://p.coinwaypay.com/r/pairs";

        /// <summary>
        /// Filled in by SendPayment: {ref} is replaced once with the order reference, then {result}
        /// is replaced with success, fail or cancel to give three redirect addresses.
        /// </summary>
        private const string PAYMENT_REDIRECT_URL = "https://shop.example/admin/crypto/?result={result}&ref={ref}";

        /// <summary>
        /// Holds "Basic " followed by the Base64 of User:Password. Only Init sets it, and every
        /// request sends it unchanged in the Authorization header.
        /// </summary>
        private string m_authorization;

        private string m_logPath;

        #endregion private Members

        #region public Members

        /// <summary>
        /// löst das Anzeigeereignis aus
        /// </summary>
        public event DisplayEventHandler Display;

        /// <summary>
        /// Delegat für das Anzeigeereigniss
        /// </summary>
        /// <param name="sender">CoinwayPay</param>
        /// <param name="e">Anzeigeereigniss Argument</param>
        public delegate void DisplayEventHandler(object sender, DisplayEventArgs e);

        /// <summary>
        /// Ereignis wenn sich der Zahlungsstatus geändert hat
        /// </summary>
        public event TransactionStateChangedEventHandler TransactionStateChanged;

        /// <summary>
        /// Delegat für das Zahlungsstatus Geändert Ereignis
        /// </summary>
        /// <param name="sender">CoinwayPay</param>
        /// <param name="e">TransactionStateChanged Ereignis Argumente</param>
        public delegate void TransactionStateChangedEventHandler(object sender, TransactionStateChangeEventArgs e);

        #endregion public Members

        #region public Properties

        /// <summary>
        /// WalletId to access the API
        /// </summary>
        public string WalletId { get; set; }

        /// <summary>
        /// Userame to access the API
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// Password to access the API
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        ///  Crypto currency  used in the tranzaction
        /// </summary>
        public string CryptoId { get; set; }

        /// <summary>
        /// prefix to add to references before sending payments
        /// </summary>
        public string ReferencePrefix { get; set; }

        public string CustomerReceipt { get; set; }

        public CoinwayPayPaymentResponse PaymentResponse { get; set; }

        /// <summary>
        /// Reflects the Success flag of the response stored by the most recent SendPayment call.
        /// </summary>
        public bool LastTransactionSucceeded
        {
            get
            {
                return PaymentResponse.Success;
            }
        }

        /// <summary>
        /// The setter creates the directory when it is missing and appends a trailing backslash, so
        /// WriteLog can join the file name directly. An empty string skips both steps and turns
        /// logging off.
        /// </summary>
        public string LogPath
        {
            get
            {
                return m_logPath;
            }
            set
            {
                m_logPath = value;
                if (m_logPath == string.Empty)
                {
                    return;
                }
                if (!Directory.Exists(m_logPath))
                {
                    Directory.CreateDirectory(m_logPath);
                }
                if (!m_logPath.EndsWith("\\"))
                {
                    m_logPath += "\\";
                }
            }
        }

        #endregion

        #region Public Methods

        public void Init()
        {
            // Uses User and Password as they are at this moment, so later changes to them take
            // effect only after Init runs again. For example, user "a" with password "b" gives
            // "Basic " plus the Base64 of "a:b".
            m_authorization = "Basic " + EncodeBase64(User + ":" + Password);
        }

        /// <summary>
        /// Sends a GET for the rate pairs, reads the whole response body as UTF-8 and deserializes
        /// it into CoinwayPayRates.
        /// </summary>
        public CoinwayPayRates GetRates()
        {
            Display(this, new DisplayEventArgs("Crypto abfragen"));
            WriteLog("get rates;;;");
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(RATES_API_URL);
            request.Headers.Add("Authorization", m_authorization);
            request.ContentType = "application/json";
            request.Method = "GET";

            string result = "";
            using (WebResponse response = request.GetResponse())
            {
                using (Stream responseStream = response.GetResponseStream())
                {
                    StreamReader reader = new StreamReader(responseStream, Encoding.UTF8);
                    result = reader.ReadToEnd();
                }
            }
            Display(this, new DisplayEventArgs("Cryptoabfrage beendet"));
            WriteLog("get suceed;;;");
            return JsonConvert.DeserializeObject<CoinwayPayRates>(result, new JsonSerializerSettings
            {
                ContractResolver = m_contractResolver,
                Formatting = Formatting.Indented,
            });
        }

        /// <summary>
        /// Registers a payment and stores the parsed reply in PaymentResponse. CustomerReceipt is
        /// cleared first, so a receipt from an earlier payment does not carry over.
        /// </summary>
        public void SendPayment(int Amount, long InvoiceNumber)
        {
            Display(this, new DisplayEventArgs("Crypto Zahlung gestartet"));
            CustomerReceipt = string.Empty;
            WriteLog("send payment;" + Amount.ToString() + ";" + InvoiceNumber.ToString());

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(PAYMENT_API_URL);
            request.Headers.Add("Authorization", m_authorization);
            request.ContentType = "application/json";
            request.Method = "POST";

            // Uses the same format as GetState. For example, prefix "SHOP" and invoice 4711 give
            // "SHOP-4711", which later state queries use to find this payment.
            string orderId = ReferencePrefix + "-" + InvoiceNumber.ToString();
            string redirectUrl = PAYMENT_REDIRECT_URL.Replace("{ref}", orderId);

            // Amount arrives in hundredths and is divided as a decimal, so 1999 is sent as 19.99
            // without binary rounding.
            string requestBody = JsonConvert.SerializeObject(new CoinwayPayPayment
            {
                WalletId = WalletId,
                Amount = (decimal)Amount / 100,
                ReferenceId = orderId,
                CryptoCurrency = CryptoId,
                SuccessRedirectUrl = redirectUrl.Replace("{result}", "success"),
                FailRedirectUrl = redirectUrl.Replace("{result}", "fail"),
                CancelRedirectUrl = redirectUrl.Replace("{result}", "cancel"),
            }, new JsonSerializerSettings
            {
                ContractResolver = m_contractResolver,
                Formatting = Formatting.Indented,
            });
            // The body must be written before GetResponse sends the request; disposing the writer
            // flushes and closes the request stream.
            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                streamWriter.Write(requestBody);
            }

            // For an HTTP error status, HttpWebRequest throws a WebException here, so the Success
            // check below only sees replies the service accepted.
            var response = (HttpWebResponse)request.GetResponse();

            using (var streamReader = new StreamReader(response.GetResponseStream()))
            {
                var responseText = streamReader.ReadToEnd();
                PaymentResponse = JsonConvert.DeserializeObject<CoinwayPayPaymentResponse>(responseText, new JsonSerializerSettings
                {
                    ContractResolver = m_contractResolver,
                });
            }

            // On failure, the service's error message is displayed and then thrown, so the method
            // returns normally only on success. PaymentResponse still holds the failed reply for
            // the caller.
            if (PaymentResponse.Success)
            {
                WriteLog("send payment succeed;" + Amount.ToString() + ";" + InvoiceNumber.ToString());
                Display(this, new DisplayEventArgs("Crypto Zahlung erstellt"));
            }
            else
            {
                WriteLog("send payment failed;" + Amount.ToString() + ";" + InvoiceNumber.ToString());
                Display(this, new DisplayEventArgs("Crypto Zahlung fehlgeschlagen\n" + PaymentResponse.ErrorMessage));
                throw new Exception("Crypto Zahlung fehlgeschlagen\n" + PaymentResponse.ErrorMessage);
            }
        }

        /// <summary>
        /// Looks up the payment by the same prefixed reference that SendPayment used and returns
        /// the parsed state. The closing log line is written whether or not the reply reports
        /// success.
        /// </summary>
        public CoinwayPayStateResponse GetState(long InvoiceNumber)
        {
            WriteLog("get payment state;;;" + InvoiceNumber.ToString());
            Display(this, new DisplayEventArgs("Crypto Zahlung Statusabfrage"));

            string orderId = ReferencePrefix + "-" + InvoiceNumber.ToString();

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(STATE_API_URL + orderId);
            request.Headers.Add("Authorization", m_authorization);
            request.ContentType = "application/json";
            request.Method = "GET";

            string result = "";
            using (WebResponse response = request.GetResponse())
            {
                using (Stream responseStream = response.GetResponseStream())
                {
                    StreamReader reader = new StreamReader(responseStream, Encoding.UTF8);
                    result = reader.ReadToEnd();
                }
            }

            CoinwayPayStateResponse paymentState = JsonConvert.DeserializeObject<CoinwayPayStateResponse>(result, new JsonSerializerSettings
            {
                ContractResolver = m_contractResolver,
                Formatting = Formatting.Indented,
            });

            // Only a successful reply sets the receipt to "id:" plus the payment id; otherwise
            // CustomerReceipt keeps whatever value it had before.
            if (paymentState.Success)
            {
                CustomerReceipt = "id:" + paymentState.Id;
            }


            WriteLog("get payment state succeed;;;" + InvoiceNumber.ToString());

            return paymentState;
        }

        #endregion Public Methods

        #region private Methods

        /// <summary>
        /// Converts the string to UTF-8 bytes and then to Base64, the form Basic authentication
        /// expects for the user:password pair.
        /// </summary>
        private string EncodeBase64(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// schreibe das Protokoll
        /// </summary>
        /// <param name="sLogLine">Logtext</param>
        private void WriteLog(string sLogLine)
        {
            // An empty LogPath turns logging off, which matches the LogPath setter leaving an
            // empty value untouched.
            if (m_logPath.Length > 0)
            {
                DateTime now = DateTime.Now;
                // Writes one file per day, named with the yyyyMMdd date, opened for append with
                // shared read/write access so the file can stay open in another reader.
                using (var fileStream = new FileStream(m_logPath + @"CoinWayPay_PROTOKOLL_" + now.ToString("yyyyMMdd") + ".txt", FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    // Each record starts with a timestamp to the millisecond and a semicolon;
                    // ASCII encoding writes characters outside ASCII as question marks.
                    byte[] buffer = Encoding.ASCII.GetBytes(now.ToString("dd.MM.yyyy HH:mm:ss.fff") + ";" + sLogLine + "\r\n");
                    fileStream.Write(buffer, 0, buffer.Length);
                    fileStream.Close();
                }
            }
        }
        #endregion private Methods

    }
}
