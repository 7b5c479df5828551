/*
 * Adds to StorageItem the state of a contact source: the source mail entry id, whether the last
 * update succeeded, and three timestamps. All of these are serialized by Json.NET and have private
 * setters, so after construction only the two write methods change any of them. Subclasses build a
 * contact source provider from the item, optionally limited to specific columns and given a
 * callback with a completion range. This class also projects its contacts into merged-column form
 * and removes a contact from the collection that owns it.
 */
using System.Collections.Generic;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.DataDictionary.ContactSource;
using welvitec.ECOPlatform.DataDictionary.Database;
using welvitec.ECOPlatform.DataDictionary.Exchange;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using System;
using welvitec.Core;
using Newtonsoft.Json;
using System.Linq;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    public abstract class StorageSourceItem : StorageItem
    {
        #region base members
        abstract internal ContactSourceProviderBase ToContactSourceProvider(Action<int> setCompletion = null, int minCompletion = 0, int maxCompletion = 100, string[] specificColumns = null);
        #endregion

        #region constructors
        internal StorageSourceItem(DataDictionaryItemType type, string name, StorageColumnCollection columns, string sourceMailEntryID,
                                                                                                            bool lastUpdateSuccessful,
                                                                                                            DateTime lastFetchDate,
                                                                                                            DateTime lastUpdateDate,
                                                                                                            DateTime lastIncrementalUpdateDate)
            : base(type, name, columns)
        {
            SourceMailEntryID = sourceMailEntryID;
            LastUpdateSuccessful = lastUpdateSuccessful;
            LastFetchDate = lastFetchDate;
            LastUpdateDate = lastUpdateDate;
            LastIncrementalUpdateDate = lastIncrementalUpdateDate;
        }
        #endregion

        #region common properties
        [JsonProperty]
        public string SourceMailEntryID { get; private set; }
        [JsonProperty]
        public bool LastUpdateSuccessful { get; private set; }
        [JsonProperty]
        public DateTime LastFetchDate { get; private set; }
        [JsonProperty]
        public DateTime LastUpdateDate { get; private set; }
        [JsonProperty]
        public DateTime LastIncrementalUpdateDate { get; private set; }
        #endregion

        #region common methods
        internal void MarkLastUpdateFailed()
        {
            // Sets the flag inside ExecWrite; within this class, only the constructor can set it
            // to true.
            this.ExecWrite(() => { return LastUpdateSuccessful = false; });
        }
        internal void SetLastIncrementalUpdateDate(DateTime lastIncrementalUpdateDate)
        {
            this.ExecWrite(() => { return LastIncrementalUpdateDate = lastIncrementalUpdateDate; });
        }

        public IEnumerable<StorageOriginalContact> GetOriginalContactsWithMergedColumns()
        {
            // The merged column set is fetched once per call. Empty column sets only log warnings,
            // and the projection still runs.
            StorageColumnCollection mergedColumns = DataDictionaryContainer.Instance.GetMergedContactsColumns();
            if (mergedColumns.Count <= 0)
                Tracer.TraceMessage("Merged Contacts columns doesn't contain any column", EntryType.Warning);
            if (Columns.Count <= 0)
                Tracer.TraceMessage("[" + Name + "] columns doesn't contain any column", EntryType.Warning);

            // The projection is lazy: on each enumeration it clones every source contact, rewrites
            // the clone's field indexes from this item's columns to the merged columns, and wraps
            // it with this item's type and name.
            return GetAllSourceContacts().Select(item =>
                                                 {
                                                     StorageSourceContact result = item.Clone();
                                                     result.ReplaceFieldIndexes(mergedColumns, Columns, Name);
                                                     return new StorageOriginalContact(result, Type, Name);
                                                 });
        }
        internal bool RemoveSourceContact(StorageSourceContact contact)
        {
            if (contact == null)
                throw new ArgumentNullException("Contact");
            
            RaiseObjectDisposedExceptionIfNecessary();
            Tracer.TraceMessage("Removing Source Contact started, " + contact.DisplayName, EntryType.Debug);

            // The contact is removed from whatever collection its Parent points to. A null Parent
            // throws ArgumentNullException, and a parent of any other type throws
            // ArgumentException.
            StorageSourceContactCollection collection = contact.Parent as StorageSourceContactCollection;
            if (collection == null)
            {
                if (contact.Parent == null)
                    throw new ArgumentNullException("ContactParent");

                throw new ArgumentException("Can't use Parent of removed Source Contact as Source Contacts Collection", "ContactParent");
            }

            // The collection's Remove result is returned unchanged.
            bool result = collection.Remove(contact);

            Tracer.TraceMessage("Removing Source Contact completed, " + contact.DisplayName, EntryType.Debug);
            return result;
        }
        #endregion
    }
}
