using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace welvitec.ECOPlatform.DataDictionary
{
    /// <summary>
    /// A base dictionary class.
    /// </summary>
    /// <typeparam name="TKey">The dictionary key type.</typeparam>
    /// <typeparam name="TValue">The dictionary value type.</typeparam>
    internal class DataDictionaryBaseDictionary<TKey, TValue> : DataDictionaryBaseLock, IDictionary<TKey, TValue>
    {
        /// <summary>
        /// The internal dictionary.
        /// </summary>
        private readonly Dictionary<TKey, TValue> _dictionary;

        #region | Class Constructors |

        /// <summary>
        /// Default class constructor.
        /// </summary>
        internal DataDictionaryBaseDictionary() : this(null)
        {
        }

        /// <summary>
        /// Alternative class constructor.
        /// </summary>
        /// <param name="dictionary">A dictionary to copy values from.</param>
        internal DataDictionaryBaseDictionary(IDictionary<TKey, TValue> dictionary)
        {
            // A null source gives an empty dictionary. Otherwise the entries are copied, so later
            // changes to the source never reach this dictionary.
            if (dictionary == null)
                _dictionary = new Dictionary<TKey, TValue>();
            else
                _dictionary = new Dictionary<TKey, TValue>(dictionary);
        }

        #endregion

        /// <summary>
        /// Utility method which returns a string representation of this class instance.
        /// </summary>
        /// <returns>Returns a System.String representation of an instance of this class.</returns>
        public override string ToString()
        {
            // ToString goes through Count, so it takes the read lock too.
            return "Count = " + Count;
        }

        #region | Override Methods |

        /// <summary>
        /// Method to dispose an instance of this class.
        /// </summary>
        /// <param name="disposing">A given value indicating whether the call is made while the object is explicitly disposed, that is managed, or implicitly.</param>
        protected override void Dispose(bool disposing)
        {
            // Every key and value that implements IDisposable is disposed, and a pair holding two
            // disposable objects disposes both. This loop runs without taking the lock, and the
            // entries stay in the dictionary afterwards.
            foreach (KeyValuePair<TKey, TValue> pair in _dictionary)
            {
                var key = pair.Key as IDisposable;
                if (key != null)
                    key.Dispose();

                var value = pair.Value as IDisposable;
                if (value != null)
                    value.Dispose();
            }
        }

        #endregion

        #region | IEnumerable<KeyValuePair<TKey, TValue>> implementation |

        /// <summary>
        /// Method to retrieve the dictionary item enumerator.
        /// </summary>
        /// <returns>Returns the dictionary item enumerator.</returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // The enumerator receives this instance as well as the inner enumerator.
            return new DataDictionaryBaseEnumerator<KeyValuePair<TKey, TValue>>(_dictionary.GetEnumerator(), this);
        }

        /// <summary>
        /// Method to retrieve the dictionary item enumerator.
        /// </summary>
        /// <returns>Returns the given dictionary item enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region | ICollection<KeyValuePair<TKey, TValue>> Implementation |

        /// <summary>
        /// Returns the number of elements in the dictionary.
        /// </summary>
        /// <returns>Returns the number of elements in the dictionary.</returns>
        public int Count
        {
            get
            {
                // The count is read under the lock so it is not taken in the middle of a write.
                return ExecRead(() => _dictionary.Count);
            }
        }

        /// <summary>
        /// Returns a value indicating whether the dictionary is read-only.
        /// </summary>
        /// <returns>
        /// This property will always return false.
        /// </returns>
        public bool IsReadOnly
        {
            get
            {
                // The inner Dictionary always reports false here, so this dictionary is never
                // read-only.
                return ExecRead(() => ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).IsReadOnly);
            }
        }

        /// <summary>
        /// Adds a value to the dictionary.
        /// </summary>
        /// <param name="item">The value to add.</param>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            // Adding a pair follows the same rule as Add(key, value) and throws on a duplicate
            // key.
            ExecWrite(() => ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Add(item));
        }

        /// <summary>
        /// Clears the dictionary.
        /// </summary>
        public void Clear()
        {
            ExecWrite(() => _dictionary.Clear());
        }

        /// <summary>
        /// Determines whether an item is contained within the dictionary.
        /// </summary>
        /// <param name="item">The item to search in the dictionary.</param>
        /// <returns>Returns True if value is contained within the dictionary; false, otherwise.</returns>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            // A pair counts as contained only when its key is present and the stored value is
            // equal to the given value.
            return ExecRead(() => _dictionary.Contains(item));
        }

        /// <summary>
        /// Copies the values in this dictionary to an Array starting at the specified index.
        /// </summary>
        /// <param name="array">The array to copy the elements of this dictionary to.</param>
        /// <param name="arrayIndex">The index of the array to start copying to.</param>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            // The copy happens under the read lock, so the array receives a consistent set of
            // entries.
            ExecRead(() => ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).CopyTo(array, arrayIndex));
        }

        /// <summary>
        /// Removes a value from the dictionary.
        /// </summary>
        /// <param name="item">The value to remove.</param>
        /// <returns>True if the entry was successfully removed; false, otherwise.</returns>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // The pair is removed only when both the key and the value match; a matching key with
            // a different value returns false.
            return ExecWrite(() => ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Remove(item));
        }

        #endregion

        #region | IDictionary<TKey,TValue> Implementation |

        /// <summary>
        /// Gets a snapshot of the keys in the dictionary.
        /// </summary>
        /// <returns>Returns a copy of the dictionary keys.</returns>
        public ICollection<TKey> Keys
        {
            // A new list is returned so the caller can enumerate the keys after the read lock is
            // released. Changing that list does not change the dictionary.
            get { return ExecRead(() => new List<TKey>(_dictionary.Keys)); }
        }

        /// <summary>
        /// Gets a snapshot of the values in the dictionary.
        /// </summary>
        /// <returns>Returns a copy of the dictionary values.</returns>
        public ICollection<TValue> Values
        {
            // This returns a copy of the values for the same reason as Keys, and it is likewise
            // detached from the dictionary.
            get { return ExecRead(() => new List<TValue>(_dictionary.Values)); }
        }

        /// <summary>
        /// Gets or sets a value in the dictionary by its key.
        /// </summary>
        /// <param name="key">The key to search in the dictionary.</param>
        /// <returns>Returns the corresponding value if found, returns null otherwise.</returns>
        public TValue this[TKey key]
        {
            get
            {
                return GetValue(key);
            }
            set
            {
                SetValue(key, value);
            }
        }

        /// <summary>
        /// Adds an item to the dictionary.
        /// </summary>
        /// <param name="key">The key of the value to be added.</param>
        /// <param name="value">The value to add.</param>
        public void Add(TKey key, TValue value)
        {
            // Add throws ArgumentException when the key already exists, and ArgumentNullException
            // for a null key.
            ExecWrite(() => _dictionary.Add(key, value));
        }

        /// <summary>
        /// Determines whether a key exists in the dictionary.
        /// </summary>
        /// <param name="key">The key to search in the dictionary.</param>
        /// <returns>Retuns a boolean indicating if the key was found.</returns>
        public bool ContainsKey(TKey key)
        {
            return ExecRead(() => _dictionary.ContainsKey(key));
        }

        /// <summary>
        /// Removes an item from the dictionary by its key.
        /// </summary>
        /// <param name="key">The key of the item to remove.</param>
        /// <returns>True If the entry is successfully removed; false, otherwise.</returns>
        public bool Remove(TKey key)
        {
            return ExecWrite(() => _dictionary.Remove(key));
        }

        /// <summary>
        /// Gets a value exising in the dictionary by its key or null if the key does not exist.
        /// </summary>
        /// <param name="key">The key to search in the dictionary.</param>
        /// <param name="value">Returns the corresponding value if found, returns null otherwise.</param>
        /// <returns>Returns a value indicanting if such key was found.</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            bool retVal;
            Exception error = null;

            EnterReadLock();
            try
            {
                // TryGetValue uses explicit enter and exit instead of ExecRead because a lambda
                // cannot assign an out parameter.
                retVal = _dictionary.TryGetValue(key, out value);
            }
            catch (Exception ex)
            {
                // The out parameter must be assigned on every path. The caught exception is held
                // until the lock is released and then rethrown, so a null key still raises
                // ArgumentNullException without leaving the read lock held.
                value = default(TValue);
                retVal = false;
                error = ex;
            }
            finally
            {
                ExitReadLock();
            }

            if (error != null)
                throw error;

            return retVal;
        }

        /// <summary>
        /// Method to retrieve a value in the dictionary.
        /// </summary>
        /// <param name="key">The key to obtain the value of.</param>
        /// <returns>Returns the corresponding value if found, returns null otherwise.</returns>
        protected virtual TValue GetValue(TKey key)
        {
            // A missing key throws KeyNotFoundException from the inner dictionary, and the
            // exception propagates after the lock is released. Use TryGetValue to get false
            // instead.
            return ExecRead(() => _dictionary[key]);
        }

        /// <summary>
        /// Method to set a value in the dictionary.
        /// </summary>
        /// <param name="key">The key corresponding to the value.</param>
        /// <param name="value">The value to set.</param>
        protected virtual void SetValue(TKey key, TValue value)
        {
            // Setting through the indexer adds the entry or overwrites an existing one. Add, by
            // contrast, throws on a duplicate key.
            ExecWrite(() => _dictionary[key] = value);
        }

        #endregion
    }
}
