// Host stand-in for Exchange (see README, "Replacements and stand-ins"): MAPI property values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace ExchangeStandIn
{
    /// <summary>
    /// MAPI property types, their text form in the store files, the plain conversions between them
    /// and the comparison used by restrictions and filters.
    /// </summary>
    public static class PropertyValues
    {
        public const ushort PT_UNSPECIFIED = 0, PT_I2 = 2, PT_LONG = 3, PT_R4 = 4, PT_DOUBLE = 5, PT_CURRENCY = 6,
            PT_BOOLEAN = 0xB, PT_I8 = 0x14, PT_STRING8 = 0x1E, PT_UNICODE = 0x1F, PT_SYSTIME = 0x40,
            PT_BINARY = 0x102, PT_MV_FLAG = 0x1000, PT_MV_UNICODE = 0x101F;

        public static bool IsString(ushort type)
        {
            return type == PT_STRING8 || type == PT_UNICODE;
        }

        /// <summary>The type a value written without one (a DASL string name) is kept as.</summary>
        public static ushort TypeOf(object value)
        {
            if (value is short) return PT_I2;
            if (value is int) return PT_LONG;
            if (value is long) return PT_I8;
            if (value is bool) return PT_BOOLEAN;
            if (value is DateTime) return PT_SYSTIME;
            if (value is byte[]) return PT_BINARY;
            if (value is float || value is double || value is decimal) return PT_DOUBLE;
            if (value is IEnumerable && !(value is string)) return PT_MV_UNICODE;
            return PT_UNICODE;
        }

        /// <summary>
        /// Converts a value to a type where that is plain (string and string, int and bool, hex and
        /// binary, one value and a list); otherwise the value comes back as it is.
        /// </summary>
        public static object Convert(object value, ushort type)
        {
            if (value == null || type == PT_UNSPECIFIED)
                return value;
            if ((type & PT_MV_FLAG) != 0)
            {
                ushort single = (ushort)(type & ~PT_MV_FLAG);
                IEnumerable list = value is string || !(value is IEnumerable) ? new[] { value } : (IEnumerable)value;
                object[] items = list.Cast<object>().Select(v => Convert(v, single)).ToArray();
                return IsString(single) ? (object)items.Select(v => v as string ?? System.Convert.ToString(v, CultureInfo.InvariantCulture)).ToArray() : items;
            }
            try
            {
                switch (type)
                {
                    case PT_I2: return value is bool ? (short)((bool)value ? 1 : 0) : System.Convert.ToInt16(value, CultureInfo.InvariantCulture);
                    case PT_LONG: return value is bool ? ((bool)value ? 1 : 0) : System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    case PT_I8: return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    // PT_R4 and PT_CURRENCY both become double in this stub (and in Parse below).
                    // In MAPI, PT_R4 is a 4-byte float and PT_CURRENCY is a 64-bit integer scaled
                    // by 10,000, so values of these types have a different .NET type and precision
                    // than a real store gives.
                    case PT_R4:
                    case PT_DOUBLE:
                    case PT_CURRENCY: return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    case PT_BOOLEAN: return value is string ? bool.Parse((string)value) : System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                    case PT_SYSTIME: return value is string ? ParseTime((string)value) : System.Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    case PT_BINARY:
                        if (value is string) return FromHex((string)value);
                        if (value is object[]) return ((object[])value).Select(b => System.Convert.ToByte(b)).ToArray();
                        return value;
                    // PT_STRING8 and PT_UNICODE are both kept as plain .NET strings, with no
                    // code-page conversion. In MAPI, PT_STRING8 is 8-bit text in a code page and
                    // differs from the Unicode type.
                    case PT_STRING8:
                    case PT_UNICODE:
                        return value is string ? value : (value is IEnumerable ? string.Join(Environment.NewLine, ((IEnumerable)value).Cast<object>()) : value);
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
            }
            return value;
        }

        public static string ToHex(byte[] bytes)
        {
            StringBuilder text = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                text.Append(b.ToString("X2"));
            return text.ToString();
        }

        public static byte[] FromHex(string hex)
        {
            if (hex.Length % 2 != 0)
                throw new FormatException("[" + hex + "] is not hex");
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return bytes;
        }

        /// <summary>A value as the store files keep it (one element; multi-value types as &lt;v&gt; children).</summary>
        public static void Write(XElement element, object value, ushort type)
        {
            if ((type & PT_MV_FLAG) != 0)
            {
                foreach (object v in (IEnumerable)Convert(value, type))
                    element.Add(new XElement("v", Format(v, (ushort)(type & ~PT_MV_FLAG))));
            }
            else
                element.Value = Format(value, type);
        }

        public static object Read(XElement element, ushort type)
        {
            if ((type & PT_MV_FLAG) == 0)
                return Parse(element.Value, type);
            ushort single = (ushort)(type & ~PT_MV_FLAG);
            object[] items = element.Elements("v").Select(v => Parse(v.Value, single)).ToArray();
            return IsString(single) ? (object)items.Cast<string>().ToArray() : items;
        }

        private static string Format(object value, ushort type)
        {
            value = Convert(value, type);
            if (value is DateTime)
                return ToUniversal((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", CultureInfo.InvariantCulture);
            if (value is byte[])
                return ToHex((byte[])value);
            if (value is bool)
                return (bool)value ? "true" : "false";
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object Parse(string text, ushort type)
        {
            switch (type)
            {
                case PT_I2: return short.Parse(text, CultureInfo.InvariantCulture);
                case PT_LONG: return int.Parse(text, CultureInfo.InvariantCulture);
                case PT_I8: return long.Parse(text, CultureInfo.InvariantCulture);
                case PT_R4:
                case PT_DOUBLE:
                case PT_CURRENCY: return double.Parse(text, CultureInfo.InvariantCulture);
                case PT_BOOLEAN: return bool.Parse(text.Trim());
                case PT_SYSTIME: return ParseTime(text);
                case PT_BINARY: return FromHex(text.Trim());
                default: return text;
            }
        }

        public static DateTime ParseTime(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        public static DateTime ToUniversal(DateTime time)
        {
            return time.Kind == DateTimeKind.Utc ? time : time.ToUniversalTime();
        }

        /// <summary>
        /// Orders a stored value against a given one: strings ignoring case, binary as hex, times in UTC,
        /// numbers and booleans by value. Null when either is missing or they cannot be compared.
        /// </summary>
        public static int? Compare(object stored, object given)
        {
            if (stored == null || given == null)
                return null;
            if (stored is byte[] || given is byte[])
                return string.Compare(HexOf(stored), HexOf(given), StringComparison.OrdinalIgnoreCase);
            if (stored is string || given is string)
                return string.Compare(System.Convert.ToString(stored, CultureInfo.InvariantCulture), System.Convert.ToString(given, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
            if (stored is DateTime || given is DateTime)
                return ToUniversal(System.Convert.ToDateTime(stored)).CompareTo(ToUniversal(System.Convert.ToDateTime(given)));
            try
            {
                return System.Convert.ToDouble(stored, CultureInfo.InvariantCulture).CompareTo(System.Convert.ToDouble(given, CultureInfo.InvariantCulture));
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException)
            {
                return null;
            }
        }

        private static string HexOf(object value)
        {
            object bytes = Convert(value, PT_BINARY);
            return bytes is byte[] ? ToHex((byte[])bytes) : System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Content match: 0 whole string, 1 substring, 2 prefix (low word), 0x10000 ignores case.</summary>
        public static bool Contains(object stored, object given, int fuzzyLevel)
        {
            if (stored is IEnumerable && !(stored is string) && !(stored is byte[]))
                return ((IEnumerable)stored).Cast<object>().Any(v => Contains(v, given, fuzzyLevel));
            string text = stored as string ?? (stored is byte[] ? ToHex((byte[])stored) : null);
            string part = System.Convert.ToString(given, CultureInfo.InvariantCulture);
            if (text == null || part == null)
                return false;
            StringComparison comparison = (fuzzyLevel & 0x10000) != 0 ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            // Only the low-word match mode and the ignore-case bit 0x10000 are honoured. The MAPI
            // bits FL_IGNORENONSPACE (0x20000) and FL_LOOSE (0x40000) are ignored in this stub, so
            // a match that sets them still treats accents and other non-spacing marks exactly.
            switch (fuzzyLevel & 0xFFFF)
            {
                case 1: return text.IndexOf(part, comparison) >= 0;
                case 2: return text.StartsWith(part, comparison);
                default: return string.Equals(text, part, comparison);
            }
        }
    }
}
