/*
 * Base for objects that carry a provider, a folder entry ID, an item entry ID and a list of field
 * values matched by FieldName. Subclasses merge incoming values through AddOrSetFieldValue(s).
 * They read converted values through GetFieldValue, which turns a field's string into the result
 * with a caller-supplied delegate. The list itself is private. Fields hands out a new array each
 * time, but its elements are the stored objects themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace welvitec.ECOPlatform.ExchangeProvider.Content
{
    public abstract class ExchangeObjectFields
    {
        // copy-read only (.ctor)
        protected readonly IExchangeProvider _exchangeProvider;
        protected readonly string _folderEntryID;
        protected readonly string _itemEntryID;
        private readonly List<ExchangeFieldValue> _fields = new List<ExchangeFieldValue>();



        protected ExchangeObjectFields(IExchangeProvider exchangeProvider, string folderEntryID, string itemEntryID, ExchangeFieldValue[] fields)
        {
            _exchangeProvider = exchangeProvider;
            _folderEntryID = folderEntryID;
            _itemEntryID = itemEntryID;

            // Null or empty input leaves the list empty; duplicate names are kept as given, and
            // later lookups find the first one.
            if (fields != null && fields.Length > 0)
            {
                _fields.AddRange(fields);
            }
        }



        public ExchangeFieldValue[] Fields
        {
            get { return _fields.ToArray(); }
        }



        /// <summary>
        /// When the name is new, the given object is stored and returned. Otherwise only its Value
        /// is copied into the existing field, and that existing object is returned instead of the
        /// caller's.
        /// </summary>
        protected ExchangeFieldValue AddOrSetFieldValue(ExchangeFieldValue fieldValue)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("FieldValue");
            }

            ExchangeFieldValue currentFieldValue = _fields.FirstOrDefault(f => (f.FieldName == fieldValue.FieldName));
            if (currentFieldValue == null)
            {
                _fields.Add(fieldValue);
                return fieldValue;
            }
            
            currentFieldValue.Value = fieldValue.Value;
            return currentFieldValue;
        }

        protected ExchangeFieldValue[] AddOrSetFieldValues(ExchangeFieldValue[] fieldValues)
        {
            // Null and empty arrays both throw. A null element throws inside AddOrSetFieldValue
            // after the earlier elements have already been merged.
            if (fieldValues == null || fieldValues.Length <= 0)
            {
                throw new ArgumentNullException("FieldValues");
            }

            List<ExchangeFieldValue> result = new List<ExchangeFieldValue>();
            foreach (ExchangeFieldValue fieldValue in fieldValues)
            {
                result.Add(AddOrSetFieldValue(fieldValue));
            }
            return result.ToArray();
        }

        /// <summary>
        /// A non-null currentValue is returned as is, so callers pass in their cache. Otherwise a
        /// missing field or null value becomes an empty string before conversion, and a converter
        /// that returns null causes a throw. For a value type T, currentValue is never null, so the
        /// field is never read and currentValue is returned.
        /// </summary>
        public T GetFieldValue<T>(string fieldName, T currentValue, ConvertValue<T> convertValue)
        {
            T newValue = currentValue;
            if (newValue == null)
            {
                if (convertValue == null)
                {
                    throw new ArgumentNullException("ConvertValue()", "Function for converting value was not specified");
                }

                ExchangeFieldValue fieldValue = Fields.FirstOrDefault(f => f.FieldName == fieldName);
                string sourceValue = (fieldValue == null ? string.Empty : (fieldValue.Value ?? string.Empty));

                newValue = convertValue.Invoke(sourceValue);
                if (newValue == null)
                {
                    throw new ArgumentNullException("NewValue", "Value of [" + fieldName + "] field cannot be NULL");
                }
            }
            return newValue;
        }
    }
}
