/*
 * Static helpers that pull one value out of an XML string and check the shape of a dotted IPv4
 * address.
 */
using System.Linq;
using System.Xml.Linq;

namespace cardsandkeys
{
    class Utils
    {
        /// <summary>
        /// Returns the text of the first element at any depth whose local name matches, ignoring
        /// namespaces. Unparsable XML or no match gives an empty string.
        /// </summary>
        public static string ReadXMlValue(string Xml, string FieldName)
        {
            try
            {
                XDocument doc = XDocument.Parse(Xml);
                var xElement = doc.Descendants().First(e => e.Name.LocalName == FieldName);


                return xElement.Value;
            }
            catch
            {
                return string.Empty;
            }
        }

        public static bool ValidateIPv4(string ipString)
        {
            if (string.IsNullOrWhiteSpace(ipString))
            {
                return false;
            }

            string[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            return splitValues.All(r => byte.TryParse(r, out byte tempForParsing));
        }
    }
}
