/*
 * Converts objects to and from XML text with XmlSerializer, and deep-copies them by a round trip
 * through a memory stream. The string and copy methods take one serializer per type from a shared
 * cache and pass it to the stream overloads.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Drarenor.Utils
{
    public static class XmlSerializationUtility
    {
        /// <summary>
        /// Keyed by the generic type argument, so each TObject builds its serializer once and later
        /// calls reuse it.
        /// </summary>
        static ConcurrentDictionary<Type, XmlSerializer> _cache = new ConcurrentDictionary<Type, XmlSerializer>();
        public static string Serialize<TObject>(TObject @object)
        {
            var serializer = _cache.GetOrAdd(typeof(TObject), x => new XmlSerializer(x));

            using (var stream = new MemoryStream())
            {
                Serialize<TObject>(@object, stream, serializer);
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public static void Serialize<TObject>(TObject @object, Stream stream, XmlSerializer serializer)
        {
            serializer.Serialize(stream, @object);
            stream.Flush();
            // Rewinding lets the caller read back the XML just written, which Copy relies on.
            stream.Seek(0, SeekOrigin.Begin);
        }

        public static TObject Deserialize<TObject>(string serialized)
        {
            var serializer = _cache.GetOrAdd(typeof(TObject), x => new XmlSerializer(x));

            using (var stream = new MemoryStream())
            {
                using (var writer = new StreamWriter(stream))
                {
                    // Flushing moves the buffered text into the stream before it is parsed.
                    writer.Write(serialized);
                    writer.Flush();
                    return Deserialize<TObject>(stream, serializer);
                }
            }
        }

        public static TObject Deserialize<TObject>(Stream stream, XmlSerializer serializer)
        {
            // The caller's stream position is ignored and parsing always starts at the beginning.
            stream.Seek(0, SeekOrigin.Begin);
            // A null XmlResolver keeps external resources from being fetched.
            var xmlReader = new XmlTextReader(stream)
            {
                WhitespaceHandling = WhitespaceHandling.Significant,
                Normalization = true,
                XmlResolver = null
            };
            return (TObject)serializer.Deserialize(xmlReader);
        }

        /// <summary>
        /// The copy keeps only what XmlSerializer writes, such as public read-write members.
        /// </summary>
        public static TObject Copy<TObject>(TObject @object)
        {
            var serializer = _cache.GetOrAdd(typeof(TObject), x => new XmlSerializer(x));
            using (var stream = new MemoryStream())
            {
                Serialize<TObject>(@object, stream, serializer);
                return Deserialize<TObject>(stream, serializer);
            }
        }
    }

}
