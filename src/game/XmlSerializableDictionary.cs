using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace game
{
    /// <summary>
    /// A Dictionary that XmlSerializer can write and read, one `&lt;item key="..." value="..."/&gt;`
    /// per pair. Keys and values are written with invariant culture, so they must be types that
    /// Convert.ChangeType can read back from text, such as string and int.
    /// </summary>
    [Serializable]
    public class XmlSerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Read pairs replace any with the same key already held.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return;

            reader.MoveToContent();
            while (reader.NodeType == XmlNodeType.Element)
            {
                TKey key = (TKey)Convert.ChangeType(reader.GetAttribute("key"), typeof(TKey), CultureInfo.InvariantCulture);
                this[key] = (TValue)Convert.ChangeType(reader.GetAttribute("value"), typeof(TValue), CultureInfo.InvariantCulture);
                reader.Skip();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteAttributeString("key", Convert.ToString(pair.Key, CultureInfo.InvariantCulture));
                writer.WriteAttributeString("value", Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
        }
    }
}
