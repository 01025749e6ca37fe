/*
 * Lets XmlSerializer read and write a dictionary through IXmlSerializable. Each entry becomes an
 * item element holding a key element and a value element, each handled by an XmlSerializer for its
 * type. WriteXml writes only the entries, and the caller writes the root element. ReadXml consumes
 * the whole wrapper element, end tag included.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace AlbeLix.Collections
{
    [Serializable]
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public SerializableDictionary() : base()
        { }

        public SerializableDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        { }

        public XmlSchema GetSchema() { return null; }

        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // An empty <dictionary/> has no end tag, so the reader stops after stepping past it.
            var wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty) return;

            // Every child up to the wrapper's end tag must be an item element, or ReadStartElement
            // throws.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");

                // When the value element does not match what the value serializer expects, it is
                // skipped and the key is not added.
                if (valueSerializer.CanDeserialize(reader))
                {
                    TValue value = (TValue)valueSerializer.Deserialize(reader);
                    // A repeated key makes Add throw and stops the read.
                    Add(key, value);
                }
                else
                {
                    // skip unknown value
                    reader.Skip();
                }

                // Value
                reader.ReadEndElement();
                // Item
                reader.ReadEndElement();
                // Skips whitespace between items, so the loop test sees the next item or the
                // wrapper's end tag.
                reader.MoveToContent();
            }

            // Consumes the wrapper's end tag and leaves the reader after this dictionary.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            foreach (var key in Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                var value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
    }
}
