/*
 * Converts objects to and from XML strings with XmlSerializer, reusing one serializer per
 * combination of type and extra types.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using completeConnect.Common;

namespace completeConnect.Internal.Common
{
    public class Serializer
    {
        /// <summary>
        /// Shared by all callers; access is guarded by locking the dictionary itself.
        /// </summary>
        private static readonly Dictionary<string, XmlSerializer> serializerCache = new Dictionary<string, XmlSerializer>();

        private static XmlSerializer GetSerializer(Type type, Type[] extraTypes)
        {
            // The key is the type's assembly-qualified name plus "|" and each extra type's name,
            // in order. Extra types [A, B] and [B, A] therefore give separate cache entries.
            string key = type == null ? "" : type.AssemblyQualifiedName;
            if (extraTypes != null)
                foreach (Type t in extraTypes)
                    key += "|" + (t == null ? "" : t.AssemblyQualifiedName);
            lock (serializerCache)
            {
                XmlSerializer serializer;
                if (!serializerCache.TryGetValue(key, out serializer))
                {
                    serializer = new XmlSerializer(type, extraTypes);
                    serializerCache[key] = serializer;
                }
                return serializer;
            }
        }
        public static string Serialize(object ToSerialize, Type[] extraTypes = null)
        {
            // Uses the object's runtime type, so a null argument throws NullReferenceException.
            XmlSerializer serializer = GetSerializer(ToSerialize.GetType(), extraTypes);

            StringWriter textWriter = new StringWriter();
            serializer.Serialize(textWriter, ToSerialize);
            return textWriter.ToString();
        }

        public static object Deserialize(Type DeserializeFrom, String DeserializeWhat, Type[] extraTypes = null)
        {
            XmlSerializer serializer = GetSerializer(DeserializeFrom, extraTypes);
            XmlReader reader = XmlReader.Create(new StringReader(DeserializeWhat));
            return serializer.Deserialize(reader);
        }
    }
}
