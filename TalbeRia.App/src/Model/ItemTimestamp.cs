/*
 * Records how often and when an item was last opened, together with its type. The record
 * round-trips through both XML serialization and binary ISerializable serialization, and equality
 * looks only at the item string, ignoring case.
 */
using System;
using System.Globalization;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace TalbeRia.App.Model
{
    [Serializable]
    public class ItemTimestamp : IXmlSerializable, ISerializable, IEquatable<ItemTimestamp>, IEquatable<string>
    {
        private string m_item;
        private string m_type;
        private uint m_hitCount;
        private DateTime m_lastOpenTime;

        /// <summary>
        /// Deserialization constructor: the Type entry is looked up before being read, so streams
        /// written without it still load and leave the type null.
        /// </summary>
        protected ItemTimestamp(SerializationInfo info, StreamingContext context)
        {
            if(info == null)
            {
                throw new ArgumentNullException("info");
            }

            LastOpenTime = info.GetDateTime("LastOpenTime");
            m_hitCount = info.GetUInt32("HitCount");
            m_item = info.GetString("Item");

            bool hasType = false;
            // The entries are scanned by name because GetString throws for a name that is not
            // present.
            foreach(var item in info)
            {
                hasType = item.Name == "Type";
                if(hasType)
                    break;
            }

            if (hasType)
            {
                m_type = info.GetString("Type");
            }
        }

        public ItemTimestamp()
        {
        }

        /// <summary>
        /// A first use of the item, now.
        /// </summary>
        public ItemTimestamp(string item, string type)
            : this(item, type, DateTime.Now, 1u)
        {
        }

        public ItemTimestamp(string item, string type, DateTime lastOpenTime, uint hitCount)
        {
            m_item = item;
            m_type = type;
            LastOpenTime = lastOpenTime;
            m_hitCount = hitCount;
        }

        public string Item { get { return m_item; } }

        public string Type { get { return m_type;} }

        public DateTime LastOpenTime { get { return m_lastOpenTime; } set { m_lastOpenTime = value;} }

        public uint HitCount { get { return m_hitCount; } }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Returns a new record rather than changing item1, with the hit count plus one and the
        /// later of the two times, so an older timestamp never moves LastOpenTime back. Example:
        /// count 3 at 10:00, updated with 09:00, gives count 4 and keeps 10:00.
        /// </summary>
        public static ItemTimestamp Update(ItemTimestamp item1, DateTime newTimestamp)
        {
            return new ItemTimestamp
            {
                m_item = item1.m_item,
                m_type = item1.m_type,
                m_hitCount = item1.m_hitCount + 1u,
                LastOpenTime = DateTime.Compare(item1.LastOpenTime, newTimestamp) < 0 ? newTimestamp : item1.LastOpenTime
            };
        }

        /// <summary>
        /// Attributes must be read before ReadElementContentAsString, which consumes the element
        /// and moves the reader past it. A missing LastOpenTime or HitCount attribute makes Parse
        /// throw; a missing Type leaves it null.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            m_type = reader.GetAttribute("Type");
            LastOpenTime = DateTime.FromFileTime(Int64.Parse(reader.GetAttribute("LastOpenTime"), CultureInfo.InvariantCulture));
            m_hitCount = UInt32.Parse(reader.GetAttribute("HitCount"), CultureInfo.InvariantCulture);
            m_item = reader.ReadElementContentAsString();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("Type", m_type);
            // The time is stored as a Windows file time in invariant digits, converted to UTC here
            // and back to local time by FromFileTime in ReadXml.
            writer.WriteAttributeString("LastOpenTime", LastOpenTime.ToFileTime().ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("HitCount", m_hitCount.ToString(CultureInfo.InvariantCulture));
            writer.WriteValue(m_item);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            info.AddValue("LastOpenTime", LastOpenTime);
            info.AddValue("HitCount", m_hitCount);
            info.AddValue("Item", m_item);
            info.AddValue("Type", m_type);
        }

        /// <summary>
        /// Only the item text counts, compared case-insensitively; type, time and hit count are
        /// ignored. A null other counts as equal only when Item is also null.
        /// </summary>
        public bool Equals(ItemTimestamp other)
        {
            return string.Equals(Item, other?.Item, StringComparison.InvariantCultureIgnoreCase);
        }

        public bool Equals(string other)
        {
            return string.Equals(Item, other, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
