/*
 * Caches the field values of an exchange item as pairs of a typed value and its string form, and
 * collects local edits until they are written back. ExchangeCachedFieldValue builds those pairs
 * from strings, numbers, dates and string lists. ExchangeItemBase asks the item for a field on
 * first read, caches the converted pair, and serves later reads from the cache. SetFieldValue
 * replaces a cached pair and records the field name, and SaveChanges turns the recorded names into
 * field values, passes them to the item in one call, and then forgets them. The cache dictionary's
 * locks guard both the cache and the list of changed names.
 */
using System;
using System.Collections.Generic;
using welvitec.Core;
using welvitec.Core.Common;
using welvitec.ECOPlatform.ExchangeProvider.Content;
using welvitec.Core.Diagnostics;
using System.Linq;

namespace welvitec.ECOPlatform.DataDictionary.Exchange
{
    internal struct ExchangeCachedFieldValue
    {
        private Object _mainValue;
        private String _exchangeValue;

        internal Object MainValue
        {
            get { return _mainValue; }
        }

        internal String ExchangeValue
        {
            get { return _exchangeValue; }
        }

        /// <summary>
        /// The typed value must not be null; a null string form becomes an empty string.
        /// </summary>
        internal ExchangeCachedFieldValue(Object mainValue, String exchangeValue)
        {
            if (mainValue == null)
                throw new ArgumentNullException("MainValue");

            _mainValue = mainValue;
            _exchangeValue = (exchangeValue == null) ? String.Empty : exchangeValue;
        }

        internal ExchangeCachedFieldValue(String stringValue)
        {
            _mainValue = _exchangeValue = (stringValue == null) ? String.Empty : stringValue;
        }

        /// <summary>
        /// Value types are wrapped in NullableClass so GetFieldValue, whose T must be a reference
        /// type, can return them through its as-cast.
        /// </summary>
        internal ExchangeCachedFieldValue(Boolean boolValue)
        {
            _mainValue = new NullableClass<Boolean>(boolValue);
            _exchangeValue = boolValue.ToString();
        }

        internal ExchangeCachedFieldValue(Int32 intValue)
        {
            _mainValue = new NullableClass<Int32>(intValue);
            _exchangeValue = intValue.ToString();
        }

        internal ExchangeCachedFieldValue(Int64 longValue)
        {
            _mainValue = new NullableClass<Int64>(longValue);
            _exchangeValue = longValue.ToString();
        }

        /// <summary>
        /// DateTime.ToString uses the current culture, so the string form depends on the thread's
        /// culture.
        /// </summary>
        internal ExchangeCachedFieldValue(DateTime datetimeValue)
        {
            _mainValue = new NullableClass<DateTime>(datetimeValue);
            _exchangeValue = datetimeValue.ToString();
        }

        /// <summary>
        /// A null array becomes an empty array with an empty string form; a null separator means
        /// Environment.NewLine, so {a, b} becomes a and b on separate lines.
        /// </summary>
        internal ExchangeCachedFieldValue(String[] stringarrayValue, String separetor)
        {
            _mainValue = (stringarrayValue == null) ? new String[0] : stringarrayValue;
            _exchangeValue = (stringarrayValue == null) ? String.Empty :
                String.Join((separetor == null) ? Environment.NewLine : separetor, stringarrayValue);
        }

        /// <summary>
        /// Empty parts are dropped when splitting, but the string form keeps the original text, so
        /// a;;b with separator ; gives {a, b} while the string form stays a;;b.
        /// </summary>
        internal ExchangeCachedFieldValue(String stringarrayValue, String separetor)
        {
            _mainValue = String.IsNullOrEmpty(stringarrayValue) ? new String[0] :
                stringarrayValue.Split(new String[] { (separetor == null) ? Environment.NewLine : separetor }, StringSplitOptions.RemoveEmptyEntries);

            _exchangeValue = String.IsNullOrEmpty(stringarrayValue) ? String.Empty : stringarrayValue;
        }
    }

    internal abstract class ExchangeItemBase : Disposable
    {
        private readonly ExchangeItem _exchangeItem;
        private DataDictionaryBaseDictionary<String, ExchangeCachedFieldValue> _cachedFields = new DataDictionaryBaseDictionary<String, ExchangeCachedFieldValue>();
        /// <summary>
        /// Holds each edited field name once, in the order of first edit, until SaveChanges empties
        /// it.
        /// </summary>
        private List<String> _changedFields = new List<String>();

        protected ExchangeItemBase(ExchangeItem exchangeItem)
        {
            if (exchangeItem == null)
                throw new ArgumentNullException("ExchangeItem");

            _exchangeItem = exchangeItem;
        }

        /// <summary>
        /// Only the cache is disposed; the wrapped exchange item is not disposed here.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                _cachedFields.Dispose();
            }

            base.Dispose(disposing);
        }

        protected ExchangeItem BaseItem
        {
            get { return _exchangeItem; }
        }

        protected String Subject
        {
            get
            {
                // A null raw subject becomes an empty string, cached as both the typed value and
                // the string form.
                return GetFieldValue<String>(ExchangeField.Subject.FieldName,
                    (String exchangeValue) =>
                    {
                        return new ExchangeCachedFieldValue(exchangeValue);
                    });
            }
        }
        
        /// <summary>
        /// Double-checked read: a cache hit under the upgradeable read lock returns at once, and
        /// the check repeats under the write lock because another caller may have cached the field
        /// in between.
        /// </summary>
        protected T GetFieldValue<T>(String fieldName, MethodConvertExchangeFieldValue convertExchangeFieldValue) where T : class
        {
            return _cachedFields.ExecUpgradeableRead(() =>
                {
                    //  Если значение для этого поля уже представлено в кэше - вернуть его
                    if (_cachedFields.ContainsKey(fieldName))
                        return _cachedFields[fieldName].MainValue as T;

                    return _cachedFields.ExecWrite<T>(() =>
                                  {
                                      //  Если значение для этого поля уже представлено в кэше - вернуть его
                                      if (_cachedFields.ContainsKey(fieldName))
                                          return _cachedFields[fieldName].MainValue as T;
                                      
                                      // The converter's pair is stored before any warning, so even
                                      // a null or mistyped conversion stays cached and is served
                                      // on later reads.
                                      return _exchangeItem.GetFieldValue<T>(fieldName, null,
                                          (String exchangeValue) =>
                                          {
                                              //  Кэшировать значения для этого поля
                                              _cachedFields[fieldName] = convertExchangeFieldValue(exchangeValue);
                                              var cahched = _cachedFields[fieldName];

                                              if (cahched.MainValue == null)
                                                  Tracer.TraceMessage("Converted Main value of [" + fieldName + "] field is NULL, Exchange value is <" +
                                                      _cachedFields[fieldName].ExchangeValue + ">", EntryType.Warning30);

                                              // A type mismatch only warns; the as-cast still
                                              // returns the object when it derives from T, and
                                              // null otherwise.
                                              if (typeof(T) != _cachedFields[fieldName].MainValue.GetType())
                                                  Tracer.TraceMessage("Converted Main value has invalid [" + _cachedFields[fieldName].MainValue.GetType().FullName +
                                                      "] type instead of [" + typeof(T).FullName + "] type", EntryType.Warning30);

                                              //  Вернуть результат
                                              return _cachedFields[fieldName].MainValue as T;
                                          });
                                  });
                });
        }

        /// <summary>
        /// A later set overwrites the cached pair, while the name is recorded only once, compared
        /// with exact case.
        /// </summary>
        protected void SetFieldValue(String fieldName, ExchangeCachedFieldValue cachedValue)
        {
            _cachedFields.ExecWrite(() =>
                {
                    //  Кэшировать значения для этого поля
                    _cachedFields[fieldName] = cachedValue;
                    
                    //  Если такой поле еще не было изменено - добавить в список корректировки
                    if (_changedFields.FirstOrDefault(item => item == fieldName) == null)
                        _changedFields.Add(fieldName);
                });
        }

        /// <summary>
        /// Nothing is sent when no fields changed; the count is checked again under the write lock.
        /// </summary>
        internal void SaveChanges()
        {
            //  Hot write!
            _cachedFields.ExecUpgradeableRead(() =>
                {
                    if (_changedFields.Count > 0)
                    {
                        _cachedFields.ExecWrite(() =>
                            {
                                if (_changedFields.Count > 0)
                                {
                                    _exchangeItem.SetFieldValues(
                                        _changedFields.Select((String itemChanged) =>
                                        {
                                            // First throws when no cache entry has this name, so
                                            // the check below only catches an entry stored under
                                            // an empty key.
                                            var cachedValue = _cachedFields.First(item => item.Key == itemChanged);

                                            if (String.IsNullOrEmpty(cachedValue.Key))
                                                throw new Exception("Value of [" + itemChanged + "] changed field not found");
                                            
                                            Tracer.TraceMessage("Exchange Field updating: " + cachedValue.Key + " - " + cachedValue.Value.ExchangeValue,
                                                EntryType.Message40);
                                            
                                            // A field already on the item, matched ignoring case,
                                            // is reused with the new string; otherwise the data
                                            // dictionary column of that name builds the field
                                            // value.
                                            var result = _exchangeItem.Fields.FirstOrDefault(
                                                fieldItem => String.Compare(fieldItem.FieldName, itemChanged, true) == 0);

                                            if (result != null)
                                                result = new ExchangeFieldValue(result, cachedValue.Value.ExchangeValue);

                                            else
                                                result = DataDictionaryContainer.Instance.GetColumnByName(itemChanged, true).ToExchangeFieldValue(cachedValue.Value.ExchangeValue);

                                            return result;
                                        }).ToArray());

                                    // ToArray runs every lookup before SetFieldValues, and the
                                    // list is cleared only after that call returns, so if it
                                    // throws the changes remain pending for another attempt.
                                    var changedFieldsCount = _changedFields.Count;
                                    _changedFields.Clear();

                                    Tracer.TraceMessage("Updated " + changedFieldsCount.ToString() + " field(s)", EntryType.Message40);
                                }
                            });
                    }
                });
        }
    }
}
