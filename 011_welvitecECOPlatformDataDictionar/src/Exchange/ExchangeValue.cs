/*
 * Wraps one value of six kinds (string, bool, int, long, DateTime, string array) together with a
 * tag recording which kind it holds. Every public constructor and implicit conversion into
 * ExchangeValue goes through the private constructor, which rejects null and stores the tag. Every
 * implicit conversion out of it goes through ConvertValue, which throws unless the stored tag
 * matches the requested kind exactly. So a value stored as int cannot be read back as long, and no
 * parsing happens between kinds.
 */
using System;

namespace welvitec.ECOPlatform.DataDictionary.Exchange
{
    public struct ExchangeValue
    {
        /// <summary>
        /// The first member, _string, is 0, so default(ExchangeValue) carries the string tag with a
        /// null value, and reading it as string yields null.
        /// </summary>
        private enum ValueType
        {
            _string,
            _bool,
            _int,
            _long,
            _datetime,
            _stringarray,
        }

        private readonly ValueType _type;
        private readonly object _value;

        /// <summary>
        /// Null is refused here, which covers null strings and null string arrays passed to any
        /// constructor or conversion; bool, int, long and DateTime values are boxed into _value.
        /// </summary>
        private ExchangeValue(object value, ValueType type)
        {
            if (value == null)
                throw new ArgumentNullException("Value");

            _value = value;
            _type = type;
        }

        private string GetTypeName(ValueType type)
        {
            // Drops the first character, the underscore, so _datetime becomes "datetime" in
            // messages.
            return type.ToString().Substring(1);
        }

        private T ConvertValue<T>(ExchangeValue value, ValueType type)
        {
            // Kinds must match exactly; the cast below then unboxes or casts to T, which succeeds
            // because the tag was stored together with the value.
            if (value._type != type)
                throw new Exception("Can't convert value of [" + GetTypeName(value._type) + "] type to [" + type + "] value");

            return (T)value._value;
        }

        public ExchangeValue(string value) : this(value, ValueType._string) { }
        public static implicit operator string(ExchangeValue value)
        {
            return value.ConvertValue<string>(value, ValueType._string);
        }
        public static implicit operator ExchangeValue(string value)
        {
            return new ExchangeValue(value, ValueType._string);
        }

        public ExchangeValue(bool value) : this(value, ValueType._bool) { }
        public static implicit operator bool(ExchangeValue value)
        {
            return value.ConvertValue<bool>(value, ValueType._bool);
        }
        public static implicit operator ExchangeValue(bool value)
        {
            return new ExchangeValue(value, ValueType._bool);
        }

        public ExchangeValue(int value) : this(value, ValueType._int) { }
        public static implicit operator int(ExchangeValue value)
        {
            return value.ConvertValue<int>(value, ValueType._int);
        }
        public static implicit operator ExchangeValue(int value)
        {
            return new ExchangeValue(value, ValueType._int);
        }

        public ExchangeValue(long value) : this(value, ValueType._long) { }
        public static implicit operator long(ExchangeValue value)
        {
            return value.ConvertValue<long>(value, ValueType._long);
        }
        public static implicit operator ExchangeValue(long value)
        {
            return new ExchangeValue(value, ValueType._long);
        }

        public ExchangeValue(DateTime value) : this(value, ValueType._datetime) { }
        public static implicit operator DateTime(ExchangeValue value)
        {
            return value.ConvertValue<DateTime>(value, ValueType._datetime);
        }
        public static implicit operator ExchangeValue(DateTime value)
        {
            return new ExchangeValue(value, ValueType._datetime);
        }

        public ExchangeValue(string[] value) : this(value, ValueType._stringarray) { }
        public static implicit operator string[](ExchangeValue value)
        {
            return value.ConvertValue<string[]>(value, ValueType._stringarray);
        }
        public static implicit operator ExchangeValue(string[] value)
        {
            return new ExchangeValue(value, ValueType._stringarray);
        }
    }
}
