/*
 * An abstract base for a named, typed data dictionary storage item that owns a column collection
 * and exposes its source contacts through abstract members. Reads and writes of its state go
 * through ExecRead and ExecWrite inherited from DataDictionaryBaseLock, and disposing the item
 * disposes its columns. Concrete items supply the contact list, sorting, cloning and contract
 * conversion. This class adds lookup of contacts by a key field, ordering by display name and
 * copying of column content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using Newtonsoft.Json;
using welvitec.Core;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    public abstract class StorageItem : DataDictionaryBaseLock, ICloneableStorage, IContractConverter, IDataDictionaryComparable<StorageItem>
    {
        #region base members
        private StorageColumnCollection _columns;

        abstract internal IEnumerable<StorageSourceContact> GetAllSourceContacts();
        abstract protected void SortContacts(PortalContactsSearchOrder sortOrder);

        abstract internal StorageItem Clone(bool withoutContacts);
        abstract protected T ToContract<T>() where T : class;
        #endregion

        #region constructors
        internal StorageItem(DataDictionaryItemType type, string name, StorageColumnCollection columns)
        {
            Type = type;
            Name = name;

            Columns = columns;
        }
        #endregion

        #region object members overriden
        public override string ToString()
        {
            return this.ExecRead(() => { return "[" + Name + "<" + Type.ToString() + ">]:  Count columns = " + Columns.Count.ToString(); });
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Columns.Dispose();

            base.Dispose(disposing);
        }
        #endregion

        #region interface Members
        StorageItem ICloneableStorage.Clone(bool withoutContacts) { return Clone(withoutContacts); }

        T IContractConverter.ToContract<T>() { return ToContract<T>(); }
        #endregion

        #region IComparable members
        public int CompareTo(object obj) { return CompareTo(obj as StorageItem); }
        public virtual int CompareTo(StorageItem obj)
        {
            // A null argument, or a non-StorageItem passed to the object overload (which casts
            // with as), sorts before this item; otherwise the culture-sensitive order of the
            // "Name<Type>" strings decides.
            if (obj == null)
                return 1;

            return DisplayStorageName.CompareTo(obj.DisplayStorageName);
        }
        #endregion

        #region common properties
        [JsonProperty]
        public DataDictionaryItemType Type { get; private set; }
        [JsonProperty]
        public string Name { get; private set; }
        [JsonProperty(ItemConverterType = typeof(JsonToStorageConverter<StorageColumnCollection, StorageColumn>))]
        public StorageColumnCollection Columns
        {
            get { return _columns; }
            private set
            {
                // A null collection is replaced by an empty one, and the collection is given this
                // item as its parent, so Columns is not null once set.
                _columns = (value != null) ? value : new StorageColumnCollection();
                _columns.SetParent(this);
            }
        }

        [JsonIgnore]
        public string DisplayStorageName { get { return this.ExecRead(() => { return Name + "<" + Type.ToString() + ">"; }); } }
        #endregion

        #region common methods
        public IEnumerable<StorageSourceContact> GetSourceContacts(string keyColumnName, string keyFieldValue)
        {
            // Matches the key field case-insensitively; the query is lazy, so GetAllSourceContacts
            // is called and filtered again each time the result is enumerated.
            return GetAllSourceContacts().Where(item => string.Compare(item.GetFieldValue(keyColumnName), keyFieldValue, true) == 0);
        }
        public StorageSourceContact GetSingleSourceContact(string keyColumnName, string keyFieldValue, NullableClass<int> foundContactsCount = null)
        {
            IEnumerable<StorageSourceContact> contacts = GetSourceContacts(keyColumnName, keyFieldValue);
            // The filter runs twice, once to count and once for First. The result is null both
            // when nothing matches and when several contacts match; foundContactsCount lets
            // callers tell these cases apart, e.g. two matches give null with a count of 2.
            int count = contacts.Count();
            if (foundContactsCount != null)
                foundContactsCount.Value = count;

            return (count == 1) ? contacts.First() : null;
        }

        internal void SortContacts()
        {
            Tracer.TraceMessage("Started sorting contacsts of [" + DisplayStorageName + "] with [" + DataDictionaryContainer.eData.SortOrder.ToString() + "] sort order", EntryType.Debug);
            // The sort order comes from the global container settings, not from a parameter.
            SortContacts(DataDictionaryContainer.eData.SortOrder);
            Tracer.TraceMessage("Finished sorting contacsts of [" + DisplayStorageName + "] with [" + DataDictionaryContainer.eData.SortOrder.ToString() + "] sort order", EntryType.Debug);
        }
        internal virtual void CopyContentDataFrom<T>(T storageItem) where T : StorageItem
        {
            if (storageItem == null)
                throw new ArgumentNullException("StorageItem");

            // Replace receives a clone of the other item's columns rather than that item's
            // collection itself.
            ExecWrite(() => { Columns.Replace(storageItem.Columns.Clone()); });
        }
        internal T Clone<T>(bool withoutContacts) where T : class
        {
            // The runtime type must equal T exactly; a base class or an interface as T throws,
            // even though the cast alone would succeed.
            if (typeof(T) != GetType())
                throw new Exception("Can't clone item of [" + GetType().FullName + "] type to item of [" + typeof(T).FullName + "] type");

            return Clone(withoutContacts) as T;
        }
        #endregion
    }
}
