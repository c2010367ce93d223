// Stands in for the hotel system's REST API (Cloudbeds API v1.1, the till's setting CTRL:CloudBedApiUrl) on
// 127.0.0.1: userinfo, getReservations (by status, checkOutFrom), getItems, getTransactions and postCustomItem,
// answered from the hotel's data file (hotel.txt: key, reservations with their guest and room, items, transactions
// booked before) and what the till posted. A post adds its items to the reservation's transactions (custom_item,
// amount = quantity x price); every post is kept as a file in the folder for received calls and replayed on start.
// Arguments: the address to listen on, the data file, the folder that keeps what the till posts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace CloudbedStub
{
    public static class Program
    {
        private class Reservation
        {
            public string Id, Status, GuestName, RoomId, RoomName;
            public int GuestId;
            public DateTime CheckIn, CheckOut;
        }

        private class Transaction
        {
            public string ReservationId, Description, Category, Id;
            public decimal Quantity, Amount;
            public bool Deleted;
        }

        private static string s_key;
        private static readonly List<Reservation> s_reservations = new List<Reservation>();
        private static readonly List<string[]> s_items = new List<string[]>();
        private static readonly List<Transaction> s_transactions = new List<Transaction>();
        private static string s_folder;
        private static int s_posts;

        public static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://127.0.0.1:8733/api/v1.1/";
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "hotel.txt");
            s_folder = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "received");
            Load(dataFile);
            Directory.CreateDirectory(s_folder);
            foreach (string file in Directory.GetFiles(s_folder, "*_postCustomItem.txt").OrderBy(f => f, StringComparer.Ordinal))
            {
                PostCustomItem(HttpUtility.ParseQueryString(File.ReadAllText(file)));
                s_posts++;
            }

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(new Uri(url).GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            Console.WriteLine("hotel stand-in on " + url + " (data " + dataFile + ", received posts in " + s_folder + ")");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Handle(context));
            }
        }

        private static void Load(string FileName)
        {
            foreach (string raw in File.ReadLines(FileName))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                int space = line.IndexOf(' ');
                string kind = line.Substring(0, space);
                string[] v = line.Substring(space + 1).Split('|').Select(s => s.Trim()).ToArray();
                switch (kind)
                {
                    case "key": s_key = v[0]; break;
                    case "reservation":
                        s_reservations.Add(new Reservation
                        {
                            Id = v[0], Status = v[1], GuestId = int.Parse(v[2], CultureInfo.InvariantCulture), GuestName = v[3], RoomId = v[4], RoomName = v[5],
                            CheckIn = DateTime.Today.AddDays(int.Parse(v[6], CultureInfo.InvariantCulture)), CheckOut = DateTime.Today.AddDays(int.Parse(v[7], CultureInfo.InvariantCulture))
                        });
                        break;
                    case "item": s_items.Add(v); break;
                    case "transaction":
                        s_transactions.Add(new Transaction
                        {
                            ReservationId = v[0], Description = v[1], Category = v[2], Quantity = decimal.Parse(v[3], CultureInfo.InvariantCulture),
                            Amount = decimal.Parse(v[4], CultureInfo.InvariantCulture), Deleted = v[5] == "1", Id = "T" + (s_transactions.Count + 1)
                        });
                        break;
                    default: throw new FormatException(FileName + ": unknown line " + line);
                }
            }
        }

        private static void Handle(HttpListenerContext Context)
        {
            string body;
            using (StreamReader reader = new StreamReader(Context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            string method = Context.Request.Url.AbsolutePath.TrimEnd('/');
            method = method.Substring(method.LastIndexOf('/') + 1);
            var query = HttpUtility.ParseQueryString(Context.Request.Url.Query);
            int status = 200;
            object answer;
            try
            {
                lock (s_reservations)
                {
                    if (Context.Request.Headers["x-api-key"] != s_key)
                    {
                        status = 401;
                        answer = new { success = false, message = "Unauthorized" };
                    }
                    else
                    {
                        switch (method)
                        {
                            case "userinfo":
                                answer = new { success = true, user_id = "1", first_name = "Kassa", last_name = "Gasthaus Zur Linde" };
                                break;
                            case "getReservations":
                                answer = GetReservations(query["status"], query["checkOutFrom"]);
                                break;
                            case "getItems":
                                answer = new { success = true, data = s_items.Select(i => new { itemID = i[0], sku = i[1], itemCode = i[1], name = i[2], categoryName = i[3], price = decimal.Parse(i[4], CultureInfo.InvariantCulture) }), count = s_items.Count };
                                break;
                            case "getTransactions":
                                var transactions = s_transactions.Where(t => t.ReservationId == query["reservationID"]).ToList();
                                answer = new
                                {
                                    success = true,
                                    data = transactions.Select(t => new { transactionID = t.Id, reservationID = t.ReservationId, description = t.Description, transactionCategory = t.Category, quantity = t.Quantity, amount = t.Amount, isDeleted = t.Deleted }),
                                    count = transactions.Count, total = transactions.Count
                                };
                                break;
                            case "postCustomItem" when Context.Request.HttpMethod == "POST":
                                answer = PostCustomItem(HttpUtility.ParseQueryString(body));
                                if (((dynamic)answer).success)
                                    File.WriteAllText(Path.Combine(s_folder, (++s_posts).ToString("000000", CultureInfo.InvariantCulture) + "_postCustomItem.txt"), body, new UTF8Encoding(false));
                                break;
                            default:
                                status = 404;
                                answer = new { success = false, message = "unknown method " + method };
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                status = 400;
                answer = new { success = false, message = ex.Message };
            }
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + Context.Request.HttpMethod + " " + Context.Request.Url.PathAndQuery + " " + status);
            byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
            Context.Response.StatusCode = status;
            Context.Response.ContentType = "application/json; charset=utf-8";
            Context.Response.ContentLength64 = bytes.Length;
            Context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            Context.Response.Close();
        }

        private static object GetReservations(string Status, string CheckOutFrom)
        {
            DateTime from = string.IsNullOrEmpty(CheckOutFrom) ? DateTime.MinValue : DateTime.ParseExact(CheckOutFrom, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            var found = s_reservations.Where(r => (string.IsNullOrEmpty(Status) || r.Status == Status) && r.CheckOut >= from).ToList();
            return new
            {
                success = true,
                data = found.Select(r => new
                {
                    reservationID = r.Id, status = r.Status, guestID = r.GuestId, guestName = r.GuestName,
                    startDate = r.CheckIn.ToString("yyyy-MM-dd"), endDate = r.CheckOut.ToString("yyyy-MM-dd"),
                    guestList = new Dictionary<string, object>
                    {
                        [r.GuestId.ToString(CultureInfo.InvariantCulture)] = new { guestName = r.GuestName, isMainGuest = true, roomID = r.RoomId, roomName = r.RoomName, assignedRoom = true }
                    }
                }),
                count = found.Count, total = found.Count
            };
        }

        /// <summary>
        /// Books the posted items on a checked-in guest's reservation (room and guest must be the reservation's) as
        /// custom_item transactions, amount = quantity x price.
        /// </summary>
        private static object PostCustomItem(System.Collections.Specialized.NameValueCollection Form)
        {
            Reservation reservation = s_reservations.FirstOrDefault(r => r.Id == Form["reservationID"]);
            if (reservation == null || reservation.Status != "checked_in")
                return new { success = false, message = "Reservation not found or not checked in", data = new { note = "reservation " + Form["reservationID"] } };
            if (Form["roomID"] != reservation.RoomId || Form["guestID"] != reservation.GuestId.ToString(CultureInfo.InvariantCulture))
                return new { success = false, message = "Room or guest not of the reservation", data = new { note = "room " + Form["roomID"] + ", guest " + Form["guestID"] } };
            List<Transaction> posted = new List<Transaction>();
            for (int i = 0; Form["items[" + i + "][itemName]"] != null; i++)
            {
                decimal quantity = decimal.Parse(Form["items[" + i + "][itemQuantity]"], CultureInfo.InvariantCulture);
                decimal price = decimal.Parse(Form["items[" + i + "][itemPrice]"], CultureInfo.InvariantCulture);
                posted.Add(new Transaction
                {
                    ReservationId = reservation.Id, Description = Form["items[" + i + "][itemName]"], Category = "custom_item",
                    Quantity = quantity, Amount = quantity * price, Id = "T" + (s_transactions.Count + posted.Count + 1)
                });
            }
            if (posted.Count == 0)
                return new { success = false, message = "No items", data = new { note = "no items" } };
            s_transactions.AddRange(posted);
            return new
            {
                success = true,
                data = new { soldProductID = "SP" + posted[0].Id.Substring(1), transactionID = posted[0].Id, note = "reference " + Form["referenceID"] + ", " + posted.Sum(t => t.Amount).ToString("0.00", CultureInfo.InvariantCulture) }
            };
        }
    }
}
