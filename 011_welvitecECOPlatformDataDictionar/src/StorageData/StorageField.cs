/*
 * Holds one indexed string value of a contact record and converts it to and from the
 * DataDictionaryField contract. A field is created unattached and gets its owning
 * StorageFieldCollection only through SetParent, which the collection calls when it takes the
 * field in. Clones and contract conversions copy just the index and the value, never the parent
 * link.
 */
using System;
using Newtonsoft.Json;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    public sealed class StorageField : StorageIndexedData
    {
        private StorageFieldCollection _parent;

        [JsonConstructor]
        internal StorageField(long index, string value)
            : base(index, value)
        {
        }

        protected override StorageIndexedData CloneInstance()
        {
            return Clone();
        }

        /// <summary>
        /// Serialized as Value but stored in the base class Data member; the private setter means
        /// outside code can change it only through UpdateValue.
        /// </summary>
        [JsonProperty]
        public string Value
        {
            get { return Data; }
            private set { Data = value; }
        }

        [JsonIgnore]
        internal StorageFieldCollection Parent
        {
            get
            {
                // Reading the parent before SetParent has run throws rather than returning null,
                // so a detached field fails at the first parent access.
                if (_parent == null)
                    throw new ArgumentNullException("GetParent", "Class: " + GetType().FullName);
                return _parent;
            }
            private set
            {
                if (value == null)
                    throw new ArgumentNullException("SetParent", "Class: " + GetType().FullName);
                _parent = value;
            }
        }

        internal static StorageField FromContract(DataDictionaryField field)
        {
            if (field == null)
                throw new ArgumentNullException("Field");

            return new StorageField(field.Index, field.Value);
        }

        internal string UpdateValue(string newValue)
        {
            // The previous value is returned so the caller can tell what was replaced, for example
            // to record or undo a change.
            var oldValue = Value;
            Value = newValue;
            return oldValue;
        }

        internal void SetParent(StorageFieldCollection parent)
        {
            Parent = parent;
        }

        public StorageField Clone()
        {
            return new StorageField(Index, Value);
        }

        public DataDictionaryField ToContract()
        {
            return new DataDictionaryField(Index, Value);
        }
    }
}
