// Host stand-in for Exchange (see README, "Replacements and stand-ins"): property bags.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace ExchangeStandIn
{
    /// <summary>
    /// Names one property: by property id (a tag without its type), as a named property of a
    /// property set (by number or by string), or as a typed member kept under its own name.
    /// </summary>
    public sealed class PropertyKey : IEquatable<PropertyKey>
    {
        public int Id { get; private set; } = -1;
        public Guid Set { get; private set; }
        public int Lid { get; private set; } = -1;
        public string Name { get; private set; }
        public string Member { get; private set; }

        public bool IsTag { get { return Id >= 0; } }

        public static PropertyKey Tag(int id)
        {
            return new PropertyKey { Id = id & 0xFFFF };
        }

        public static PropertyKey Named(Guid set, int lid)
        {
            return new PropertyKey { Set = set, Lid = lid };
        }

        public static PropertyKey Named(Guid set, string name)
        {
            return new PropertyKey { Set = set, Name = name };
        }

        public static PropertyKey ForMember(string member)
        {
            return new PropertyKey { Member = member };
        }

        /// <summary>The property a tag names; ids from 0x8000 up are named properties handed out by NamedProperties.</summary>
        public static PropertyKey FromTag(int tag)
        {
            int id = (tag >> 16) & 0xFFFF;
            return (id >= 0x8000 ? NamedProperties.Find(id) : null) ?? Tag(id);
        }

        public bool Equals(PropertyKey other)
        {
            return other != null && Id == other.Id && Set == other.Set && Lid == other.Lid && Name == other.Name && Member == other.Member;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PropertyKey);
        }

        public override int GetHashCode()
        {
            return Id ^ Set.GetHashCode() ^ Lid ^ (Name ?? Member ?? "").GetHashCode();
        }

        internal void WriteTo(XElement element, ushort type)
        {
            if (IsTag)
                element.SetAttributeValue("tag", "0x" + ((Id << 16) | type).ToString("X8"));
            else
            {
                if (Member != null)
                    element.SetAttributeValue("member", Member);
                else
                {
                    element.SetAttributeValue("set", Set.ToString("B").ToUpperInvariant());
                    if (Name != null)
                        element.SetAttributeValue("name", Name);
                    else
                        element.SetAttributeValue("id", "0x" + Lid.ToString("X4"));
                }
                element.SetAttributeValue("type", "0x" + type.ToString("X4"));
            }
        }

        internal static PropertyKey ReadFrom(XElement element, out ushort type)
        {
            string tag = (string)element.Attribute("tag");
            if (tag != null)
            {
                int value = (int)ParseNumber(tag);
                type = (ushort)(value & 0xFFFF);
                return Tag(value >> 16);
            }
            string typeText = (string)element.Attribute("type");
            type = typeText == null ? PropertyValues.PT_UNICODE : (ushort)ParseNumber(typeText);
            if (element.Attribute("member") != null)
                return ForMember((string)element.Attribute("member"));
            Guid set = new Guid((string)element.Attribute("set"));
            return element.Attribute("name") != null ? Named(set, (string)element.Attribute("name")) : Named(set, (int)ParseNumber((string)element.Attribute("id")));
        }

        internal static long ParseNumber(string text)
        {
            text = text.Trim();
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? long.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : long.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Hands out property ids (from 0x8000 up) for named properties, one map per process; the files
    /// never hold these ids.
    /// </summary>
    public static class NamedProperties
    {
        /// <summary>
        /// Named-property ids come from a single table for the whole process, handed out from
        /// 0x8000 in the order names are first asked for, so a name has the same id in every store
        /// here. In MAPI each message store maps names to ids on its own, so the same name can have
        /// different ids in different stores.
        /// </summary>
        private static readonly Dictionary<PropertyKey, int> _ids = new Dictionary<PropertyKey, int>();
        private static readonly List<PropertyKey> _keys = new List<PropertyKey>();

        public static int GetId(PropertyKey key)
        {
            lock (_ids)
            {
                int id;
                if (!_ids.TryGetValue(key, out id))
                {
                    id = 0x8000 + _keys.Count;
                    _ids.Add(key, id);
                    _keys.Add(key);
                }
                return id;
            }
        }

        public static PropertyKey Find(int id)
        {
            lock (_ids)
                return id - 0x8000 < _keys.Count ? _keys[id - 0x8000] : null;
        }
    }

    /// <summary>Something whose properties can be read and written.</summary>
    public interface IPropertyHolder
    {
        /// <summary>The value converted to the type asked for (PT_UNSPECIFIED: as stored); times in local time; null when missing.</summary>
        object GetProperty(PropertyKey key, ushort type);

        /// <summary>Writes the value as the given type (PT_UNSPECIFIED: the value's own type); null removes it.</summary>
        void SetProperty(PropertyKey key, ushort type, object value);
    }

    public static class PropertyHolderExtensions
    {
        public static object GetProperty(this IPropertyHolder holder, int tag)
        {
            return holder.GetProperty(PropertyKey.FromTag(tag), (ushort)(tag & 0xFFFF));
        }

        public static void SetProperty(this IPropertyHolder holder, int tag, object value)
        {
            holder.SetProperty(PropertyKey.FromTag(tag), (ushort)(tag & 0xFFFF), value);
        }
    }

    /// <summary>The stored properties of a folder, item or attachment, in file order.</summary>
    public sealed class PropertyBag : IPropertyHolder
    {
        private sealed class Entry
        {
            public PropertyKey Key;
            public ushort Type;
            public object Value;
        }

        private readonly List<Entry> _entries = new List<Entry>();

        public IEnumerable<PropertyKey> Keys
        {
            get { return _entries.Select(e => e.Key); }
        }

        public object GetProperty(PropertyKey key, ushort type)
        {
            Entry entry = _entries.FirstOrDefault(e => e.Key.Equals(key));
            if (entry == null)
                return null;
            object value = PropertyValues.Convert(entry.Value, type);
            return value is DateTime ? PropertyValues.ToUniversal((DateTime)value).ToLocalTime() : value;
        }

        public void SetProperty(PropertyKey key, ushort type, object value)
        {
            Entry entry = _entries.FirstOrDefault(e => e.Key.Equals(key));
            if (value == null)
            {
                _entries.Remove(entry);
                return;
            }
            if (type == PropertyValues.PT_UNSPECIFIED)
                type = entry != null ? entry.Type : PropertyValues.TypeOf(value);
            value = PropertyValues.Convert(value, type);
            if (value is DateTime)
                value = PropertyValues.ToUniversal((DateTime)value);
            if (entry == null)
                _entries.Add(entry = new Entry { Key = key });
            entry.Type = type;
            entry.Value = value;
        }

        internal static PropertyBag Read(XElement parent)
        {
            PropertyBag bag = new PropertyBag();
            foreach (XElement element in parent.Elements("prop"))
            {
                ushort type;
                PropertyKey key = PropertyKey.ReadFrom(element, out type);
                bag._entries.Add(new Entry { Key = key, Type = type, Value = PropertyValues.Read(element, type) });
            }
            return bag;
        }

        internal void Write(XElement parent)
        {
            foreach (Entry entry in _entries)
            {
                XElement element = new XElement("prop");
                entry.Key.WriteTo(element, entry.Type);
                PropertyValues.Write(element, entry.Value, entry.Type);
                parent.Add(element);
            }
        }
    }
}
