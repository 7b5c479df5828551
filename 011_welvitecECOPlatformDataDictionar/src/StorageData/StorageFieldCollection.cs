/*
 * Stores the fields of one contact, looked up by index, and keeps every field's back-reference
 * pointing at this collection. Fields enter through the constructor, Add or AddRange, and each of
 * these calls SetParent on the items. The collection's own parent contact is set separately and is
 * needed for lookups by column name, which resolve the column through that contact's Columns.
 * Writes run under the base class's write lock and name lookups under its read lock.
 */
using System;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using Newtonsoft.Json;
using System.Linq;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    public sealed class StorageFieldCollection: StorageIndexedDataCollection<StorageField>
    {
        private StorageContact _parent;

        [JsonConstructor]
        internal StorageFieldCollection()
        {}

        internal StorageFieldCollection(System.Collections.Generic.IEnumerable<StorageField> collection)
            : base(collection)
        {
            // Parent links are set after the base has taken the items, so clones and collections
            // built from contracts come out attached.
            foreach (var item in this)
            {
                item.SetParent(this);
            }
        }

        internal override void Add(StorageField item)
        {
            Exception error = null;

            EnterWriteLock();
            try
            {
                base.Add(item);
                // The parent is set only if base.Add succeeded; a failed add leaves the item
                // unattached.
                item.SetParent(this);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            finally
            {
                ExitWriteLock();
            }

            // The caught exception is rethrown only here, after the finally block has released the
            // write lock.
            if (error != null)
                throw error;
        }

        internal override void AddRange(System.Collections.Generic.IEnumerable<StorageField> collection)
        {
            Exception error = null;

            EnterWriteLock();
            try
            {
                // Materializing once makes base.AddRange and the parent loop work on the same
                // items, even when the input is a lazy sequence such as a Select projection.
                var array = collection.ToArray();
                base.AddRange(array);
                foreach (var item in array)
                {
                    item.SetParent(this);
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            finally
            {
                ExitWriteLock();
            }

            if (error != null)
                throw error;
        }

        protected override StorageIndexedDataCollection<StorageField> CloneInstance()
        {
            return Clone();
        }

        [JsonIgnore]
        public StorageField this[string columnName]
        {
            get { return ExecRead(() => 
            {
                // This needs the parent contact: an unknown column name yields null, while a
                // missing parent throws from the Parent getter.
                var c = Parent.Columns[columnName];
                return c == null ? null : this[c.Index];
            }); }
        }

        [JsonIgnore]
        public StorageField this[StorageColumn column]
        {
            get
            {
                if (column == null)
                    throw new ArgumentNullException("Column");

                return this[column.Index];
            }
        }

        [JsonIgnore]
        internal StorageContact Parent
        {
            get
            {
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

        internal static StorageFieldCollection FromContract(DataDictionaryField[] fields)
        {
            // A null contract array gives an empty collection rather than an error, but a null
            // element inside the array throws from StorageField.FromContract.
            if (fields == null)
                return new StorageFieldCollection();
            else
                return new StorageFieldCollection(fields.Select(item => StorageField.FromContract(item)));
        }

        public string GetFieldValue(string columnName)
        {
            return GetFieldValue(this[columnName]);
        }

        public string GetFieldValue(StorageColumn column)
        {
            return GetFieldValue(this[column]);
        }

        private string GetFieldValue(StorageField field)
        {
            // A column with no field here reads as an empty string, so callers cannot tell an
            // absent field from an empty one.
            return field == null ? string.Empty : field.Value;
        }

        internal void SetParent(StorageContact parent)
        {
            Parent = parent;
        }

        public StorageFieldCollection Clone()
        {
            // Each field is cloned and re-parented to the new collection by the constructor; the
            // new collection itself has no parent contact until SetParent is called on it.
            return new StorageFieldCollection(this.Select(item => item.Clone()));
        }

        public DataDictionaryField[] ToContract()
        {
            return this.Select(item => item.ToContract()).ToArray();
        }
    }
}
