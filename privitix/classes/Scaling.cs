/*
 * Fetches a weight from a scale server over TCP through one shared static client, which is
 * recreated and reconnected when it is not connected, sent a request, read once with a 5-second
 * timeout and then closed. ManualWeight is set to true at the start of each GetWeight call and
 * cleared only when a well-formed reply arrives, so callers read it after the call to learn
 * whether the value came from the scale.
 */
using privitix.classes.entity;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace privitix.classes
{
    class Scaling
    {
        /// <summary>
        /// Shared by both GetWeight overloads and Close; it is replaced by a new instance before
        /// connecting because a closed TcpClient cannot be reused.
        /// </summary>
        static TcpClient client = new TcpClient();

        /// <summary>
        /// Built from the settings once, when the class is first used, so later setting changes do
        /// not move the endpoint.
        /// </summary>
        static IPEndPoint serverEndPoint = new IPEndPoint(IPAddress.Parse(GlobalVars.Setting.ScalingServerIP),
            GlobalVars.Setting.ScalingServerPort);

        public static bool ManualWeight = true;

        public static decimal GetWeight()
        {
            try
            {
                decimal weight = 0;
                ManualWeight = true;
                // With scaling turned off the method returns 1000 and ManualWeight stays true.
                if (!GlobalVars.Setting.Scaling)
                    return 1000;
                if (!client.Connected)
                {
                    client = new TcpClient();
                    client.Connect(serverEndPoint);
                }

                NetworkStream stream = client.GetStream();
                ASCIIEncoding asen = new ASCIIEncoding();
                byte[] outStream = asen.GetBytes("<cmd>GETWEIGHT</cmd>");

                // A read that gets no data within 5000 ms throws, and the catch below returns
                // 1000.
                stream.ReadTimeout = 5000;

                stream.Write(outStream, 0, outStream.Length);
                stream.Flush();
                byte[] inStream = new byte[1024];

                // One Read takes whatever has arrived, up to 1024 bytes; the unfilled rest of the
                // buffer stays zero and becomes trailing nul characters in the decoded string.
                stream.Read(inStream, 0, inStream.Length);

                if (client.Connected)
                    client.Close();
                string weightString = asen.GetString(inStream);
                // The reply must begin with the opening tag and contain the closing one; for
                // example, "<weight>12.5</weight>" followed by nul characters yields 12.5. If
                // parsing fails, weight stays 0 while ManualWeight is still set to false.
                if (weightString.IndexOf("<weight>") == 0 && weightString.IndexOf("</weight>") > 0)
                {
                    weightString = weightString.Substring(0, weightString.IndexOf("</weight>"));
                    weightString = weightString.Replace("<weight>", "").Replace("</weight>", "");
                    decimal.TryParse(weightString, out weight);
                    ManualWeight = false;
                    return weight;
                }
                else
                    return 1000;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Scaling.GetWeight", true);
                return 1000;
            }

        }

        public static ScalingItem GetWeight(ScalingItem scalingItem)
        {
            try
            {
                ManualWeight = true;
                if (!GlobalVars.Setting.Scaling)
                    return null;
                if (!client.Connected)
                {
                    client = new TcpClient();
                    client.Connect(serverEndPoint);
                }
                NetworkStream stream = client.GetStream();
                UTF8Encoding asen = new UTF8Encoding();

                string scaleItem = scalingItem.ToJson();


                byte[] outStream = asen.GetBytes(scaleItem);

                stream.Flush();
                stream.ReadTimeout = 5000;
                stream.Write(outStream, 0, outStream.Length);
                stream.Flush();
                byte[] inStream = new byte[1024 * 4];

                stream.Read(inStream, 0, inStream.Length);

                string weightString = asen.GetString(inStream);
                client.Close();
                // The JSON must start at the first byte; cutting after the last closing brace
                // drops the trailing nul characters.
                if (weightString.IndexOf("{") == 0 && weightString.IndexOf("}") > 0)
                {
                    weightString = weightString.Substring(0, weightString.LastIndexOf("}") + 1);

                    ManualWeight = false;
                    ScalingItem returnItem = JsonConvert.DeserializeObject<ScalingItem>(weightString);
                    // A reading whose timestamp is more than 5 seconds old gives null, even though
                    // ManualWeight was already cleared.
                    if ((DateTime.Now - returnItem.ScaleDateTime).TotalMilliseconds > 5000)
                        return null;
                    return returnItem;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Scaling.GetWeight", true);
                // Closing here makes the next call build a fresh client.
                client.Close();
                return null;
            }
        }

        public static void Close()
        {
            try
            {
                if (client.Connected)
                    client.Close();

            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Scaling.Close", true);
            }

        }
    }
}
