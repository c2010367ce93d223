using System;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using completeConnect.Common;

namespace completeConnect.Internal.Common
{
    public class Serializer
    {
        /// <summary>
        /// Uses the runtime type of the object, so a subclass serializes with its own attributes; a
        /// null argument throws.
        /// </summary>
        public static string Serialize(object ToSerialize, Type[] extraTypes = null)
        {
            XmlSerializer serializer = new XmlSerializer(ToSerialize.GetType(), extraTypes);

            StringWriter textWriter = new StringWriter();
            serializer.Serialize(textWriter, ToSerialize);
            return textWriter.ToString();
        }

        /// <summary>
        /// The caller casts the result to the type it passed in; extraTypes must list any derived
        /// types that appear in the XML.
        /// </summary>
        public static object Deserialize(Type DeserializeFrom, String DeserializeWhat, Type[] extraTypes = null)
        {
            XmlSerializer serializer = new XmlSerializer(DeserializeFrom, extraTypes);
            XmlReader reader = XmlReader.Create(new StringReader(DeserializeWhat));
            return serializer.Deserialize(reader);
        }
    }
}
