/*
 * Keeps the data-dictionary storage in memory in four caches (alternate contact sources, server
 * connectors, merged contacts and reference XML) and mirrors them to binary files through the
 * BinaryManager singleton. InitializeStorage fills all four caches in parallel from those files.
 * The reload methods then pull source lists from the Exchange public store and contacts from each
 * source's contact provider, update the caches inside their read and write sections, and write the
 * changed items and the item lists back to disk. A transaction only records the object being
 * changed in _transactionObject, and Commit writes that single item's binary. Reads collect
 * results from every cache in a fixed order.
 */
using welvitec.Core.Common;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.ContactSource;
using welvitec.ECOPlatform.DataDictionary.StorageData;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using ContactActionType = welvitec.ECOPlatform.Core.ContactSourceNotifications.ContactActionType;
using Diagnostics = welvitec.Core.Diagnostics;
using System.Reflection;

namespace welvitec.ECOPlatform.DataDictionary.BinaryCache
{
    /// <summary>
    /// Provides data dictionary repository is based on Binary serialized files
    /// </summary>
    internal sealed class CacheStorage : DataDictionaryStorage
    {
        #region Private Fields
        /// <summary>
        /// The four caches are created together with the storage, and each is entered through its
        /// own ExecUpgradeableRead and ExecWrite sections. SelectStorageItems queries them in the
        /// order merged, ACS, BES, XML, so that order decides the order of the returned items.
        /// </summary>
        private readonly AlternateContactSourceCache _acsCache = new AlternateContactSourceCache();
        private readonly BlackberryServerCache _besCache = new BlackberryServerCache();
        private readonly MergedContactsCache _mergedCache = new MergedContactsCache();
        private readonly ReferenceXmlCache _xmlCache = new ReferenceXmlCache();
        /// <summary>
        /// Set by BeginTransaction and read once by Commit. Commit and Rollback both reset it to
        /// null, so a second Commit without a new BeginTransaction writes nothing and only traces a
        /// warning.
        /// </summary>
        private object _transactionObject;
        #endregion
        #region Private Properties
        /// <summary>
        /// Every file load, save, delete and path derivation in this class goes through this one
        /// shared instance, including the loads queued on the thread pool by
        /// StartInitStorageThread.
        /// </summary>
        private static BinaryManager Binary { get { return BinaryManager.Instance; } }
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Constructor
        /// </summary>
        internal CacheStorage() { }
        #endregion //CONSTRUCTORS

        #region STATIC METHODS
        /// <summary>
        /// Removes binary cache files of other cache versions from both the data folder and the
        /// data-dictionary folder, then traces a single message; nothing is loaded here.
        /// </summary>
        internal static void UpdateStorageToActualVersion()
        {
            DeleteBinariesOldVersion(Runtime.DataPath,
                "*" + DataDictionaryContainer.eData.BinaryCacheFileExtension);
            DeleteBinariesOldVersion(Runtime.DataDictionaryPath,
                "*" + DataDictionaryContainer.eData.BinaryCacheFileExtension);

            Diagnostics.Tracer.TraceMessage("All binaries old versions was deleted", Diagnostics.EntryType.Information);
        }

        /// <summary>
        /// A file survives only if its path ends with "_v", the current version number and the
        /// cache extension; every other file that matches the pattern is deleted. For example, with
        /// version 5 a file ending in "_v5" plus the extension stays, while one ending in "_v4", or
        /// one with no version suffix, is removed. ToArray materializes the list before the loop,
        /// so the directory is no longer being enumerated while files are deleted.
        /// </summary>
        private static void DeleteBinariesOldVersion(string searchPath, string searchPattern)
        {
            string[] binFiles = Directory.EnumerateFiles(searchPath, searchPattern)
                            .Where(item => !item.EndsWith(
                                "_v" + DataDictionaryContainer.eData.BinaryCacheActualVersion.ToString()
                                    + DataDictionaryContainer.eData.BinaryCacheFileExtension)).ToArray();
            foreach (string binFileItem in binFiles)
                Binary.Delete(binFileItem);
        }

        #endregion

        #region BASE METHODS
        /// <summary>
        /// Loads all caches from the storage
        /// </summary>
        protected override void InitializeStorage()
        {
            // Each StartInitStorageThread call queues one cache's load on the thread pool and
            // returns that load's event, so the four caches load concurrently. WaitAll has no
            // timeout and blocks until all four events are set; a load callback that never sets
            // its event keeps this call waiting.
            WaitHandle.WaitAll(new ManualResetEvent[]{
                StartInitStorageThread(AlternateContactSourceCache.InitCache, _acsCache),
                StartInitStorageThread(BlackberryServerCache.InitCache, _besCache),
                StartInitStorageThread(MergedContactsCache.InitCache, _mergedCache),
                StartInitStorageThread(ReferenceXmlCache.InitCache, _xmlCache)
            });

            // Runs only after WaitAll has returned, so the forced full collection happens once,
            // after all four loads have finished.
            GC.Collect();
        }

        /// <summary>
        /// Packs everything a cache loader gets into InitCacheThreadInfo: the target cache, a
        /// function that turns a storage name into a file path, loaders for a single item and for a
        /// list of items, and the event. The event starts unsignalled and InitializeStorage waits
        /// on it, so the queued callback has to set it when its load ends, whether the load worked
        /// or failed.
        /// </summary>
        private ManualResetEvent StartInitStorageThread<T, C>(WaitCallback callbackVoid, CacheItem<T, C> cacheItem)
            where T : StorageItemCollection<C>
            where C : StorageItem, IComparable
        {
            var wait = new ManualResetEvent(false);
            ThreadPool.QueueUserWorkItem(callbackVoid,
                new InitCacheThreadInfo<C>(
                    cacheItem,
                    Binary.CreatePathFromStorageName,
                    Binary.Load<C>,
                    Binary.Load<List<C>>,
                    wait));
            return wait;
        }

        #region BaseTransaction methods
        /// <summary>
        /// Initialize transaction
        /// </summary>
        /// <param name="modifiedObject">Object determining scope of transactional modification</param>
        protected override void BeginTransaction(object modifiedObject)
        {
            // Only the object is remembered and nothing is written yet. A second BeginTransaction
            // without a Commit or Rollback in between simply overwrites the first object.
            this._transactionObject = modifiedObject;

            Diagnostics.Tracer.TraceMessage(
                "DataDictionary Storage transaction began successfully",
                Diagnostics.EntryType.Information);
        }

        /// <summary>
        /// Commit transaction
        /// </summary>
        protected override void Commit()
        {
            // The as-cast gives null for anything that is not a StorageItem, including a null
            // transaction object; both cases end in the warning branch below.
            var roottItem = this._transactionObject as StorageItem;
            if (roottItem != null)
            {
                // Type is tested as a flag set: the binary is written when the item's type shares
                // any flag with the ACS, BES or merged-contacts flags. Items of any other type,
                // such as reference XML, are only traced and not written.
                if ((roottItem.Type & (
                    DataDictionaryItemType.AlternateContactSource
                  | DataDictionaryItemType.BlackberryServerConnector
                  | DataDictionaryItemType.MergedContacts)) > 0)
                {
                    // The file path is derived from the item's Name, which is the same derivation
                    // that SaveSourceStorageBinary, DeleteSourceStorageBinaries and
                    // DeleteStorageItem use, so they all address the same single file per item.
                    Binary.Save(Binary.CreatePathFromStorageName(roottItem.Name), roottItem);

                    Diagnostics.Tracer.TraceMessage(
                        "DataDictionary Storage transaction commited successfully, DisplayStorageName=" +
                            roottItem.DisplayStorageName,
                        Diagnostics.EntryType.Information);
                }
                else
                {
                    Diagnostics.Tracer.TraceMessage(
                        "DataDictionary Storage doesn't require transaction committing, DisplayStorageName=" +
                            roottItem.DisplayStorageName,
                        Diagnostics.EntryType.Information);
                }
            }
            else
            {
                Diagnostics.Tracer.TraceMessage(
                    "DataDictionary Storage transaction wasn't commited because transaction object is unknown",
                    Diagnostics.EntryType.Warning);
            }

            // Cleared on every outcome, so each BeginTransaction is matched by at most one
            // effective Commit.
            this._transactionObject = null;
        }

        /// <summary>
        /// Rollback transaction
        /// </summary>
        protected override void Rollback()
        {
            // Rollback only forgets the object. Changes already made to that object in memory are
            // not reverted, and because nothing was written for it, there is no file to restore.
            this._transactionObject = null;

            Diagnostics.Tracer.TraceMessage(
                "DataDictionary Storage transaction rolled back successfully",
                Diagnostics.EntryType.Information);
        }
        #endregion //BaseTransaction methods

        #region BaseStorage methods
        /// <summary>
        /// Gets collumn and adds it if it doesn't exist.
        /// </summary>
        /// <param name="storageItem">The Item to check</param>
        /// <param name="columnIndex">Index of the Column</param>
        /// <param name="columnName">The column name.</param>
        /// <returns>Instance of the column</returns>
        protected override StorageColumn GetOrAddColumn(StorageItem storageItem, long columnIndex, string columnName)
        {
            // Both arguments are checked before any section is entered. columnName is required
            // even when a column already exists at that index and the name ends up unused.
            if (storageItem == null)
                throw new ArgumentNullException("StorageItem");

            if (string.IsNullOrEmpty(columnName))
                throw new ArgumentNullException("ColumnName");

            // The lookup is by index only. An existing column at that index is returned unchanged
            // even if its stored name differs from columnName. The write section is entered only
            // when nothing is found at the index.
            return storageItem.Columns.ExecUpgradeableRead(delegate
            {
                StorageColumn resultColumn = storageItem.Columns[columnIndex];
                if (resultColumn == null)
                {
                    resultColumn = storageItem.Columns.ExecWrite(delegate
                    {
                        // The new column takes its index and name from the arguments, and the
                        // trace shows both; for index 3 and name Email the message reads
                        // "#3[Email] column was added to [...] storage successfully".
                        var newStorageColumn = new StorageColumn(columnIndex, columnName);
                        storageItem.Columns.Add(newStorageColumn);
                        Diagnostics.Tracer.TraceMessage("#" + newStorageColumn.Index.ToString()
                            + "[" + newStorageColumn.Name + "] column was added to [" +
                            storageItem.DisplayStorageName + "] storage successfully", Diagnostics.EntryType.Information);
                        return newStorageColumn;
                    });
                }
                return resultColumn;
            });
        }

        /// <summary>
        /// Adds or updates the field of one column on one contact. The contact and the column are
        /// required, but fieldValue is not checked, so a null or empty value is passed on as given.
        /// The work runs in an upgradeable read of the contact's fields. The write section is taken
        /// only to add a missing field; an existing field is changed in place through UpdateValue
        /// without it.
        /// </summary>
        protected override StorageField AddOrUpdateField(StorageContact storageContact, StorageColumn storageColumn, string fieldValue)
        {
            if (storageContact == null)
                throw new ArgumentNullException("StorageContact");

            if (storageColumn == null)
                throw new ArgumentNullException("StorageColumn");

            return storageContact.Fields.ExecUpgradeableRead(delegate
            {
                //find the field
                StorageField field = storageContact.GetField(storageColumn);
                if (field == null)
                {
                    //add cf new field
                    field = storageContact.Fields.ExecWrite(delegate
                    {
                        // A new field takes the column's Index and the given value.
                        var newStorageField = new StorageField(storageColumn.Index, fieldValue);
                        storageContact.Fields.Add(newStorageField);
                        Diagnostics.Tracer.TraceMessage("'" + storageColumn.Name + "'=[" +
                            fieldValue + "] new field was added to contact fields", Diagnostics.EntryType.Information);
                        return newStorageField;
                    });
                }
                else
                {
                    //update the field
                    string prevStorageValue = field.Value;
                    // The old value is captured before UpdateValue so the trace can show the
                    // change. The trace reads field.Value after the call, so it shows whatever
                    // UpdateValue actually stored.
                    field.UpdateValue(fieldValue);
                    Diagnostics.Tracer.TraceMessage("Value of '" + storageColumn.Name + "' contact field was updated from [" +
                        prevStorageValue + "] to [" + field.Value + "]", Diagnostics.EntryType.Information);
                }

                return field;
            });
        }

        /// <summary>
        /// Removes the field by specified field index.
        /// </summary>
        /// <param name="storageContact">The Contact storage</param>
        /// <param name="fieldIndex">Index of the field to remove.</param>
        /// <returns>true if contact was removed; otherwise, false</returns>
        protected override bool RemoveField(StorageContact storageContact, long fieldIndex)
        {
            if (storageContact == null)
                throw new ArgumentNullException("StorageContact");

            // The result comes straight from the field collection's Remove by index. An index that
            // is not found is not an error: Remove returns false and the event is traced as not
            // found.
            bool isRemoved = storageContact.Fields.Remove(fieldIndex);

            if (!isRemoved)
            {
                Diagnostics.Tracer.TraceMessage("#" + fieldIndex + " field wasn't removed from collection becaus was not found",
                    Diagnostics.EntryType.Information);
            }
            else
            {
                Diagnostics.Tracer.TraceMessage("#" + fieldIndex + " field was removed from collection successfully",
                    Diagnostics.EntryType.Information);
            }

            return isRemoved;
        }

        /// <summary>
        /// Reloads items of selected type and name: creates or updates
        /// </summary>
        /// <param name="groupItemsType">Type of the item</param>
        /// <param name="onlyEmptyItems">Value determines reload emty item only (Columns or Contacts is NULL)</param>
        /// <param name="isIncremental">Determines the flag whether try increment</param>
        /// <param name="setCompletion">Action detects percent of completion</param>
        /// <param name="reportProgress">Action detects completion status</param>
        public override void ReloadAllDataDictionaryItems(DataDictionaryItemType groupItemsType, bool onlyEmptyItems, 
            bool isIncremental, Action<int> setCompletion, Action<string> reportProgress)
        {
            // The switch compares exact values, so a combined flag value such as ACS together with
            // BES falls to the default branch and throws ArgumentException.
            switch (groupItemsType)
            {
                case DataDictionaryItemType.AlternateContactSource:
                    ReloadAllACSs(onlyEmptyItems, isIncremental, setCompletion, reportProgress);
                    break;

                case DataDictionaryItemType.BlackberryServerConnector:
                    ReloadAllBESs(onlyEmptyItems, isIncremental, setCompletion, reportProgress);
                    break;

                default:
                    throw new ArgumentException(
                        "Reloading of items with its list is possible for ACSs or BESs only: " + groupItemsType,
                        "groupItemsType");
            }
       }

        /// <summary>
        /// Reloads every ACS that ReloadACSList returns as needing an update, giving each one an
        /// equal slice of the 0–100 progress range by integer division. With three sources each
        /// slice is 33, so they report 0–33, 33–66 and 66–99. With an empty list the loop never
        /// runs and never divides. After the reloads, the merged contacts are sorted again through
        /// the container. All of this runs inside the ACS cache's upgradeable-read section, within
        /// which ReloadACSList takes the write section.
        /// </summary>
        private void ReloadAllACSs(bool onlyEmptyItems, bool isIncremental, Action<int> setCompletion,
            Action<string> reportProgress)
        {
            //Block Read of the cache for own modification
            _acsCache.ExecUpgradeableRead(delegate //pseudo transaction
            {
                //Obtains list
                List<StorageAlternateContactSource> acsList = ReloadACSList(onlyEmptyItems);
                //Use relationship of the types and parameters
                for (int i = 0; i < acsList.Count; i++)
                    ReloadACS(acsList[i].Name, isIncremental, setCompletion,
                        (100 / acsList.Count) * i, (100 / acsList.Count) * (i + 1), reportProgress);

                //Sorts contacts
                DataDictionaryContainer.Instance.SortContacts(
                    DataDictionaryItemType.MergedContacts, null);
            }); //end pseudo transaction
        }

        private void ReloadAllBESs(bool onlyEmptyItems, bool isIncremental, Action<int> setCompletion,
            Action<string> reportProgress)
        {
            // Splits progress the same way as the ACS reload, but for the BES items from
            // ReloadBESList; no merged-contact sort follows.
            _besCache.ExecUpgradeableRead(delegate //pseudo transaction
            {
                //Obtains list
                List<StorageBlackberryServerConnector> besList = ReloadBESList(onlyEmptyItems);
                //Use relationship of the types and parameters
                for (int i = 0; i < besList.Count; i++)
                    ReloadBES(besList[i].Name, isIncremental, setCompletion,
                        (100 / besList.Count) * i, (100 / besList.Count) * (i + 1), reportProgress);
            }); //end pseudo transaction
        }

        /// <summary>
        /// Reload items list of the specified type.
        /// </summary>
        /// <param name="groupItemsType">Specifies type of the required item list</param>
        public override void ReloadDataDictionaryItemsList(DataDictionaryItemType groupItemsType)
        {
            // Refreshes only the item list. Because onlyEmptyItems is passed as false, every
            // cached source that is still listed gets the "full update" reason, but the returned
            // list is discarded and no contacts are loaded here.
            switch (groupItemsType)
            {
                case DataDictionaryItemType.AlternateContactSource:
                    ReloadACSList(false);
                    break;

                case DataDictionaryItemType.BlackberryServerConnector:
                    ReloadBESList(false);
                    break;

                default:
                    throw new ArgumentException(
                        "Reloading of items list is possible for ACSs or BESs only",
                        "GroupItemsType");
            }
        }

        /// <summary>
        /// Builds the current ACS list from the Exchange public store, reconciles the ACS cache
        /// with it and returns the sources whose contacts need loading. Custom sources come from
        /// the trust-ranking configuration. The master contact repository is always appended, and
        /// Active Directory is appended when it is not already in the list. A failure on either of
        /// those two throws, while a failing custom source is only traced. After the Exchange
        /// connection is disposed, the list file is rewritten and the binaries of removed sources
        /// are deleted.
        /// </summary>
        private List<StorageAlternateContactSource> ReloadACSList(bool onlyEmptyItems)
        {
            //Initialize new list
            var acsList = new List<StorageAlternateContactSource>();
            // Filled inside the cache write section and used after that section ends, to delete
            // the binary files of the removed sources.
            var removedACSs = new List<StorageAlternateContactSource>();
            var updatedACSs = new List<StorageAlternateContactSource>();

            // Obtain all ACSs
            using (var exchange = new Exchange.ExchangeSource(null, null, ECOPlatform.Core.Communication.Contracts.Common.ExchangeStoreType.PublicStore))
            {
                //Get latest circulation of the custom ACSs
                //Refresh the list of ACSs from Exchange
                Exchange.AcsTrustRanking[] localTrustRankingListArray;
                // The array is kept so that its length can later be compared with the number of
                // sources actually loaded, to trace a count mismatch.
                localTrustRankingListArray = exchange.TrustRankingOrder.GetCustomAcsArray();

                for (int i = 0; i < localTrustRankingListArray.Length; i++)
                {
                    string acsItemName = localTrustRankingListArray[i].Name;
                    try
                    {
                        // A null result means no configuration mail was found for that name. The
                        // source is then left out of acsList, so the reconcile step below removes
                        // it from the cache.
                        StorageAlternateContactSource storageAlternateContactSource = exchange.GetACS(acsItemName);
                        if (storageAlternateContactSource != null)
                        {
                            //Set incremental update if ACS found into cache
                            //...otherwise update date will be refreshed from ACS configuration mail
                            var cachedStorageItem = GetStorageItem(storageAlternateContactSource.Type,
                                storageAlternateContactSource.Name) as StorageAlternateContactSource;
                            // When the source is already cached, the cached
                            // LastIncrementalUpdateDate replaces the date read from Exchange, so
                            // the incremental point carries over to the new object. ReloadACS
                            // tries an incremental load only when that date is later than
                            // DateTime.MinValue.
                            if(cachedStorageItem != null)
                                storageAlternateContactSource.SetLastIncrementalUpdateDate(cachedStorageItem.LastIncrementalUpdateDate);
                            acsList.Add(storageAlternateContactSource);
                            Diagnostics.Tracer.TraceMessage("[" + acsItemName + "] ACS was determined", Diagnostics.EntryType.Information);
                        }
                        else
                        {
                            Diagnostics.Tracer.TraceMessage("[" + acsItemName + "] ACS was skipped because it's configuration mail was not found", Diagnostics.EntryType.Warning);
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        // ThreadAbortException is rethrown before the general handler, so an
                        // aborting thread is not wrapped and traced as a failed load; the same
                        // pattern guards each try block in this class.
                        throw; //terminating anyway commit exception can't throw
                    }
                    catch (Exception ex)
                    {
                        // The error is wrapped with the source name and traced, and the loop goes
                        // on. Because the source is now absent from acsList, the reconcile step
                        // removes it from the cache and deletes its binary.
                        Diagnostics.Tracer.TraceException(new Exception("Can't load [" + acsItemName + "] ACS from Exchange", ex), Diagnostics.EntryType.Error);
                    }
                }

                // These counts are only traced. An empty custom list is a warning, not an error,
                // and processing continues with the built-in sources.
                if (acsList.LongCount<StorageAlternateContactSource>() > 0)
                {
                    Diagnostics.Tracer.TraceMessage("Loading custom ACSs from Exchange was completed", Diagnostics.EntryType.Information);

                    //Compare downloaded result with xml mail configuration list of custom ACSs
                    if (acsList.Count != localTrustRankingListArray.Length)
                        Diagnostics.Tracer.TraceMessage("ACS list contains " + localTrustRankingListArray.Length + " item(s) but " + acsList.Count + " item(s) were found", Diagnostics.EntryType.Warning);
                }
                else
                    Diagnostics.Tracer.TraceMessage("No custom ACSs were loaded from Exchange", Diagnostics.EntryType.Warning);

                //Appending the built-in ACS of the Master Contact Repository will be added to ACSs list
                try
                {
                    // Unlike the custom sources, a failure to load the master contact repository
                    // is rethrown and ends the list reload before the cache is touched. The
                    // incremental date is set on the Clone, not on the object returned by
                    // GetMcrStorage.
                    StorageAlternateContactSource builtInAcsMasterContactRepository = exchange.GetMcrStorage().Clone();
                    //Set incremental update if ACS found into cache
                    //...otherwise update date will be refreshed from ACS configuration mail
                    var cachedStorageItem = GetStorageItem(builtInAcsMasterContactRepository.Type,
                        builtInAcsMasterContactRepository.Name) as StorageAlternateContactSource;
                    if (cachedStorageItem != null)
                        builtInAcsMasterContactRepository.SetLastIncrementalUpdateDate(cachedStorageItem.LastIncrementalUpdateDate);
                    acsList.Add(builtInAcsMasterContactRepository);

                    Diagnostics.Tracer.TraceMessage("Loading [" + builtInAcsMasterContactRepository.Name + "] ACS from Exchange was completed", Diagnostics.EntryType.Information);
                }
                catch (ThreadAbortException)
                {
                    throw; //terminating anyway commit exception can't throw
                }
                catch (Exception ex)
                {
                    throw new Exception("Can't load [" + DataDictionaryContainer.eData.MasterContactRepositoryMailSubject
                        + "] ACS from Exchange", ex);
                }
                // Active Directory is added as a built-up source only when no loaded source
                // already has its name. The index of its trust-ranking entry goes into the
                // constructor. Its incremental date comes from the cached AD item, or is
                // DateTime.MinValue when none is cached, which rules out an incremental load in
                // ReloadACS. Any failure here is rethrown and ends the reload.
                if (acsList.FirstOrDefault(item => item.Name == DataDictionaryContainer.eData.ActiveDirectorySourceName) == null)
                {
                    try
                    {
                        //get active dir and add to the list like it's exchange
                        int adIndex = exchange.TrustRankingOrder[DataDictionaryContainer.eData.ActiveDirectorySourceName].Index;
                        var cachedStorageItem = GetStorageItem(DataDictionaryItemType.ActiveDirectory,
                            DataDictionaryContainer.eData.ActiveDirectorySourceName) as StorageAlternateContactSource;
                        acsList.Add(new StorageAlternateContactSource(DataDictionaryItemType.ActiveDirectory,
                                                DataDictionaryContainer.eData.ActiveDirectorySourceName, null,
                                                DataDictionaryContainer.eData.ActiveDirectoryMailEntryID, true, DateTime.Now, DateTime.MinValue,
                                                cachedStorageItem == null? DateTime.MinValue : cachedStorageItem.LastIncrementalUpdateDate,
                                                adIndex, null, false, null, null, null,
                                                null, null, null, null, null, null));
                        Diagnostics.Tracer.TraceMessage("Loading [" + DataDictionaryContainer.eData.ActiveDirectorySourceName + "] ACS from Exchange was completed", Diagnostics.EntryType.Information);
                    }
                    catch (ThreadAbortException)
                    {
                        throw; //terminating anyway commit exception can't throw
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Can't load [" + DataDictionaryContainer.eData.ActiveDirectorySourceName + "] ACS from Exchange", ex);
                    }
                }

                //Remove all required ACSs from cache
                _acsCache.ExecWrite(delegate
                {
                    //Remove items from cache
                    foreach (var acsItem in _acsCache.CacheDump)
                    {
                        // Removal is by Name only. Any cached ACS whose name is not in the freshly
                        // built list is removed, including a source whose configuration mail was
                        // missing or failed to load this time.
                        if (acsList.FirstOrDefault(item => item.Name == acsItem.Name) == null)
                        {
                            // Only successfully removed items are collected, so when a removal
                            // fails, that source's binary file is not deleted afterwards.
                            if (!_acsCache.RemoveItem(acsItem))
                                Diagnostics.Tracer.TraceMessage("Can't remove [" + acsItem.DisplayStorageName + "] ACS from cache", Diagnostics.EntryType.Warning);
                            else
                                removedACSs.Add(acsItem);
                        }
                    }

                    if (removedACSs.Count > 0)
                        Diagnostics.Tracer.TraceMessage(removedACSs.Count.ToString()
                            + " ACSs was removed from cache", Diagnostics.EntryType.Information);
                    else
                        Diagnostics.Tracer.TraceMessage("None ACSs was removed from cache", Diagnostics.EntryType.Information);

                    //Add all loaded ACSs into cache
                    int updatedACSCount = 0, ignoredACSCount = 0;
                    // Each loaded source is either inserted, when it is new, or replaced, when it
                    // is cached and one of the update conditions applies. Only the sources that
                    // were inserted or replaced are returned for contact loading; the rest are
                    // counted as ignored.
                    foreach (var acsItem in acsList)
                    {
                        bool isItemUpdateRequired = false;
                        string updateReason = string.Empty;
                        StorageAlternateContactSource cachedStorageAcs = GetStorageItem(acsItem.Type, acsItem.Name) as StorageAlternateContactSource;

                        //Check acs existence in cache
                        if (cachedStorageAcs == null)
                        {
                            // The insert can still fail even though GetStorageItem found nothing.
                            // In that case the source is traced as already present and is neither
                            // returned nor reloaded.
                            if (!_acsCache.InsertItemIfAbsent(acsItem))
                                Diagnostics.Tracer.TraceMessage("Can't insert [" + acsItem.DisplayStorageName + "] ACS to cache because it exists in the cache already", Diagnostics.EntryType.Warning);
                            else
                            {
                                isItemUpdateRequired = true;
                                updateReason = "first time";
                                Diagnostics.Tracer.TraceMessage("[" + acsItem.DisplayStorageName + "] ACS was inserted into cache", Diagnostics.EntryType.Information);
                            }
                        }
                        else //otherwise try update
                        {
                            #region UpdateConditions
                            // The conditions are checked in order and the first match supplies the
                            // reason. With onlyEmptyItems false, every cached source gets "full
                            // update". With onlyEmptyItems true, a source that has columns and
                            // contacts and a successful last update is refreshed only when its
                            // binary is older than ObsoleteBinaryCacheTimeout. For example, with a
                            // one-day timeout, a file written 30 hours ago gives "obsolete
                            // timeout", while one written 2 hours ago leaves the reason empty and
                            // the source is skipped.
                            if (onlyEmptyItems == false)
                            {
                                updateReason = "full update";
                            }
                            else if (cachedStorageAcs.Columns == null)
                            {
                                updateReason = "columns are NULL";
                            }
                            else if (cachedStorageAcs.Columns.Count <= 0)
                            {
                                updateReason = "columns are empty";
                            }
                            else if (cachedStorageAcs.Contacts == null)
                            {
                                updateReason = "contacts are NULL";
                            }
                            else if (cachedStorageAcs.Contacts.Count <= 0)
                            {
                                updateReason = "contacts are empty";
                            }
                            else if (!cachedStorageAcs.LastUpdateSuccessful)
                            {
                                updateReason = "last update is invalid";
                            }
                            else if (DateTime.UtcNow - Binary.GetModifyTime(cachedStorageAcs) > DataDictionaryContainer.eData.ObsoleteBinaryCacheTimeout)
                            {
                                updateReason = "obsolete timeout";
                            }

                            isItemUpdateRequired = (!string.IsNullOrEmpty(updateReason));
                            #endregion UpdateConditions

                            if (isItemUpdateRequired)
                            {
                                // A null result from InsertOrReplaceItem counts as a failure: the
                                // flag is cleared, so the source is not returned for reloading and
                                // is counted as ignored instead.
                                var insertResult = _acsCache.InsertOrReplaceItem(acsItem);
                                if (insertResult != null)
                                    Diagnostics.Tracer.TraceMessage("[" + acsItem.DisplayStorageName + "] ACS was updated into cache", Diagnostics.EntryType.Information);
                                else
                                {
                                    isItemUpdateRequired = false;
                                    Diagnostics.Tracer.TraceMessage("Can't update [" + acsItem.DisplayStorageName + "] ACS into cache", Diagnostics.EntryType.Warning);
                                }
                            }
                        }
                        if (isItemUpdateRequired)
                        {
                            Diagnostics.Tracer.TraceMessage("Contacts and columns of [" + acsItem.DisplayStorageName + "] ACS will be updated, reason: " + updateReason, Diagnostics.EntryType.Information);
                            updatedACSs.Add(acsItem);
                            updatedACSCount++;
                        }
                        else
                        {
                            Diagnostics.Tracer.TraceMessage("Updating contacts and columns of [" + acsItem.DisplayStorageName + "] ACS isn't required", Diagnostics.EntryType.Information);
                            ignoredACSCount++;
                        }
                    }
                    // Sort runs once after every insert and replace, not after each item.
                    _acsCache.Sort();
                    Diagnostics.Tracer.TraceMessage("Updating ACS(s) into cache was completed. Updated or inserted " + updatedACSCount.ToString() + " ACS(s) and removed " + removedACSs.Count.ToString() + " ACS(s)", Diagnostics.EntryType.Information);
                });
            }

            // Runs outside the write section and after the Exchange connection has been disposed.
            // Save errors are only traced, so the method still returns its list.
            SaveCachedSourceItemsListToBinary(DataDictionaryContainer.eData.BinaryCacheAcsListFilePath,
                _acsCache.CacheDumpWithoutContacts, "Alternate Contact Sources collection");
            // Binaries are deleted only for the sources that RemoveItem actually removed.
            DeleteSourceStorageBinaries(removedACSs, "ACS");

            // The returned objects are the freshly loaded ones. ReloadAllACSs uses only their Name
            // to look up the cached item again.
            return updatedACSs;
        }

        /// <summary>
        /// Reconciles the BES cache the same way ReloadACSList reconciles the ACS cache, but the
        /// connector list comes from a single Exchange call with no per-item error handling, so any
        /// failure there propagates. The Exchange connection is closed before the cache write
        /// section starts.
        /// </summary>
        private List<StorageBlackberryServerConnector> ReloadBESList(bool onlyEmptyItems)
        {
            StorageBlackberryServerConnector[] besArray = null;
            var removedBESs = new List<StorageBlackberryServerConnector>();
            var updatedBESs = new List<StorageBlackberryServerConnector>();

            using (var exchange = new Exchange.ExchangeSource(null, null, ECOPlatform.Core.Communication.Contracts.Common.ExchangeStoreType.PublicStore))
            {
                besArray = exchange.GetBESArray().ToBesStorageArray();
            }

            _besCache.ExecWrite(delegate
            {
                //Remove items from cache
                foreach (var besItem in _besCache.CacheDump)
                {
                    // As for ACSs, matching is by Name only. Connectors that are absent from
                    // besArray are removed, and their binaries are deleted after the write
                    // section.
                    if (besArray.FirstOrDefault(item => item.Name == besItem.Name) == null)
                    {
                        if (!_besCache.RemoveItem(besItem))
                            Diagnostics.Tracer.TraceMessage("Can't remove [" + besItem.Name + "] BES from cache", Diagnostics.EntryType.Information);
                        else
                            removedBESs.Add(besItem);
                    }
                }

                if (removedBESs.Count > 0)
                    Diagnostics.Tracer.TraceMessage(removedBESs.Count.ToString()
                        + " BESs was removed from cache", Diagnostics.EntryType.Information);
                else
                    Diagnostics.Tracer.TraceMessage("None BESs was removed from cache", Diagnostics.EntryType.Information);

                //Add all loaded BESs into cache
                int updatedBESCount = 0, ignoredBESCount = 0;
                foreach (var besItem in besArray)
                {
                    bool isItemUpdateRequired;
                    string updateReason = String.Empty;
                    StorageBlackberryServerConnector cachedBes = GetStorageItem(besItem.Type, besItem.Name) as StorageBlackberryServerConnector;

                    //Check bes existence in cache
                    if (cachedBes == null)
                    {
                        // A failed insert of an item that GetStorageItem did not find is traced as
                        // already present, and the connector is not reloaded.
                        if (!_besCache.InsertItemIfAbsent(besItem))
                        {
                            isItemUpdateRequired = false;
                            Diagnostics.Tracer.TraceMessage("Can't insert [" + besItem.Name + "] BES to cache because it exists in the cache already", Diagnostics.EntryType.Warning);
                        }
                        else
                        {
                            isItemUpdateRequired = true;
                            updateReason = "first time";
                            Diagnostics.Tracer.TraceMessage("[" + besItem.Name + "] BES was inserted into cache", Diagnostics.EntryType.Information);
                        }
                    }
                    else //otherwise try update
                    {
                        #region UpdateConditions
                        // Uses the same first-match order as the ACS conditions, with the server
                        // collection in place of contacts: with onlyEmptyItems true, a null or
                        // empty Servers collection forces a reload.
                        if (onlyEmptyItems == false)
                        {
                            updateReason = "full update";
                        }
                        else if (cachedBes.Columns == null)
                        {
                            updateReason = "columns are NULL";
                        }
                        else if (cachedBes.Columns.Count <= 0)
                        {
                            updateReason = "columns are empty";
                        }
                        else if (cachedBes.Servers == null)
                        {
                            updateReason = "servers are NULL";
                        }
                        else if (cachedBes.Servers.Count <= 0)
                        {
                            updateReason = "servers are empty";
                        }
                        else if (!cachedBes.LastUpdateSuccessful)
                        {
                            updateReason = "last update is invalid";
                        }
                        else if (DateTime.UtcNow - Binary.GetModifyTime(cachedBes) > DataDictionaryContainer.eData.ObsoleteBinaryCacheTimeout)
                        {
                            updateReason = "obsolete timeout";
                        }
                        isItemUpdateRequired = (!string.IsNullOrEmpty(updateReason));
                        #endregion UpdateConditions

                        if (isItemUpdateRequired)
                        {
                            var insertResult = _besCache.InsertOrReplaceItem(besItem);
                            if (insertResult != null)
                                Diagnostics.Tracer.TraceMessage("[" + besItem.Name + "] BES was updated into cache", Diagnostics.EntryType.Information);
                            else
                            {
                                isItemUpdateRequired = false;
                                Diagnostics.Tracer.TraceMessage("Can't update [" + besItem.Name + "] BES into cache", Diagnostics.EntryType.Warning);
                            }
                        }
                    }
                    if (isItemUpdateRequired)
                    {
                        Diagnostics.Tracer.TraceMessage("Contacts and columns of [" + besItem.Name + "] BES will be updated, reason: " + updateReason, Diagnostics.EntryType.Information);
                        updatedBESs.Add(besItem);
                        updatedBESCount++;
                    }
                    else
                    {
                        Diagnostics.Tracer.TraceMessage("Updating contacts and columns of [" + besItem.Name + "] BES isn't required", Diagnostics.EntryType.Information);
                        ignoredBESCount++;
                    }
                }
                // Sorts once after the loop. The list file and the binaries of removed connectors
                // are then handled outside the write section, as in the ACS flow.
                _besCache.Sort();
                Diagnostics.Tracer.TraceMessage("Updating BES(s) into cache was completed. Updated or inserted " + updatedBESCount.ToString() + " BES(s) and removed " + removedBESs.Count.ToString() + " BES(s)", Diagnostics.EntryType.Information);
            });
            // The display text here differs from the one ReloadBES uses, but both write the same
            // list file path.
            SaveCachedSourceItemsListToBinary(DataDictionaryContainer.eData.BinaryCacheBesListFilePath,
               _besCache.CacheDumpWithoutContacts, "Blackberry Enterprise Server collection");
            DeleteSourceStorageBinaries(removedBESs, "BES");

            return updatedBESs;
        }

        /// <summary>
        /// Saves chached source items list to binary
        /// </summary>
        /// <typeparam name="T">Cached item type</typeparam>
        /// <param name="binaryFilePath">File path to save</param>
        /// <param name="cachedItemsList">List of the cached source items type</param>
        /// <param name="itemsListDiaplayName">Display name of the items list</param>
        private void SaveCachedSourceItemsListToBinary<T>(string binaryFilePath, T[] cachedItemsList, string itemsListDiaplayName)
        {
            // Writes one array as a whole file. A null array is traced as a warning instead of
            // being written, and any save error is traced rather than thrown, so callers always
            // continue.
            try
            {
                if (cachedItemsList != null)
                    Binary.Save(binaryFilePath, cachedItemsList);
                else
                    Diagnostics.Tracer.TraceMessage(new ArgumentNullException("CachedItemsList").ToFullString(), Diagnostics.EntryType.Warning);
            }
            catch (ThreadAbortException)
            {
                throw; //terminating anyway commit exception can't throw
            }
            catch (Exception ex)
            {
                Diagnostics.Tracer.TraceException(new Exception("Can't save " + itemsListDiaplayName + " to binary file", ex), Diagnostics.EntryType.Error);
            }
        }

        /// <summary>
        /// Deletes storage binary according to deleted items
        /// </summary>
        /// <param name="deletedItems">Set of the deleted source items</param>
        /// <param name="itemTypeDiaplayName">Display name of the storage item type</param>
        private void DeleteSourceStorageBinaries(IEnumerable<StorageSourceItem> deletedItems, string itemTypeDiaplayName)
        {
            // Each item is deleted in its own try block, so one failing delete is traced and the
            // loop continues with the rest. Null entries are traced as warnings and skipped.
            if (deletedItems == null)
                Diagnostics.Tracer.TraceMessage(new ArgumentNullException("DeletedItems").ToFullString(), Diagnostics.EntryType.Warning);
            else
                foreach (var deletedItem in deletedItems)
                {
                    try
                    {
                        if (deletedItem != null)
                            Binary.Delete(Binary.CreatePathFromStorageName(deletedItem.Name));
                        else
                            Diagnostics.Tracer.TraceMessage(new ArgumentNullException("DeletedItem").ToFullString(), Diagnostics.EntryType.Warning);
                    }
                    catch (ThreadAbortException)
                    {
                        throw; //terminating anyway commit exception can't throw
                    }
                    catch (Exception ex)
                    {
                        Diagnostics.Tracer.TraceException(new Exception("Can't remove [" + deletedItem.DisplayStorageName + "] "
                            + itemTypeDiaplayName + " from Cache storage", ex), Diagnostics.EntryType.Error);
                    }
                }
        }

        /// <summary>
        /// Reloads item of the specific type
        /// </summary>
        /// <param name="itemType">Type of the item to reload</param>
        /// <param name="itemName">Name of the item to reload</param>
        /// <param name="isIncremental">Determines the flag whether try increment</param>
        /// <param name="setCompletion">Action detects percent of completion</param>
        /// <param name="reportProgress">Action detects completion status</param>
        public override void ReloadDataDictionaryItem(DataDictionaryItemType itemType, 
            string itemName, bool isIncremental, Action<int> setCompletion, Action<string> reportProgress)
        {
            // Unlike ReloadDataDictionaryItemsList, this uses flag tests, so a type that contains
            // the ACS flag is handled as an ACS even if it also contains the BES flag. The single
            // item gets the full 0–100 progress range.
            if (string.IsNullOrEmpty(itemName))
                throw new ArgumentNullException("ItemName");

            if ((itemType & DataDictionaryItemType.AlternateContactSource) > 0)
                ReloadACS(itemName, isIncremental, setCompletion, 0, 100, reportProgress);
            else if ((itemType & DataDictionaryItemType.BlackberryServerConnector) > 0)
                ReloadBES(itemName, isIncremental, setCompletion, 0, 100, reportProgress);
            else
                throw new ArgumentException("Reloading of item is possible for ACS or BES only", "GroupItemsType");
        }

        /// <summary>
        /// Reloads the columns and contacts of one cached ACS from its contact provider and reports
        /// progress within [minCompletion, maxCompletion]. The lower half, up to the midpoint, goes
        /// to connecting the provider and the upper half to converting contacts. A caught error
        /// marks the source's last update as failed and is reported through reportProgress. After
        /// success or a caught failure, both the ACS list file and the item's binary are written.
        /// </summary>
        private void ReloadACS(string acsName, bool tryIncremental, Action<int> setCompletion,
            int minCompletion, int maxCompletion, Action<string> reportProgress)
        {
            StorageAlternateContactSource cachedAcsStorage = (GetStorageItem(DataDictionaryItemType.AlternateContactSource, acsName) as StorageAlternateContactSource);

            // A source that is not found still moves progress to maxCompletion and rewrites the
            // list file. SaveSourceStorageBinary then receives null and only traces a warning, and
            // no progress report is sent.
            if (cachedAcsStorage == null)
            {
                Diagnostics.Tracer.TraceMessage("[" + acsName + "] ACS was not found", Diagnostics.EntryType.Warning);
                SetCompletion(setCompletion, maxCompletion);
                SaveCachedSourceItemsListToBinary(DataDictionaryContainer.eData.BinaryCacheAcsListFilePath,
                    _acsCache.CacheDumpWithoutContacts, "Alternate Contact Sources collection");
                SaveSourceStorageBinary(cachedAcsStorage, "ACS");
                return;
            }

            string actionError = string.Empty;
            // needDispose records that a second provider was created after a schema reload. The
            // first provider is disposed by the using block through contactSourceProviderUsing,
            // and the second one by the finally block.
            bool needDispose = false;
            ContactSourceProviderBase contactSourceProvider = null;
            try
            {
                SetCompletion(setCompletion, minCompletion);
                // The midpoint splits the slice. With minCompletion 33 and maxCompletion 66 it is
                // 49, so connecting covers 33–49 and contact conversion covers 49–66.
                int completionForConnection = (minCompletion + maxCompletion) / 2;

                using (var contactSourceProviderUsing = cachedAcsStorage.ToContactSourceProvider(setCompletion,
                    minCompletion, completionForConnection, null))
                {
                    contactSourceProvider = contactSourceProviderUsing;
                    if (contactSourceProvider != null)
                    {
                        //Extended check is Exchange source other than MCR
                        bool isExchangeNotMcr = (contactSourceProvider is ExchangeSourceProvider)
                            && (contactSourceProvider as ExchangeSourceProvider)
                                .GetExchangeSource().ProviderType != ECOPlatform.Core.Communication.Contracts.Common.ExchangeProviderType.Mcr;

                        //Determine mode of the update, try increment first, total schema reload after
                        bool tryIncrementUpdate = tryIncremental
                            && (contactSourceProvider is IIncrementallyUpdatable)
                            && (!isExchangeNotMcr)
                            && (cachedAcsStorage.LastIncrementalUpdateDate > DateTime.MinValue);
                        // An incremental load is tried only when the caller asked for it, the
                        // provider implements IIncrementallyUpdatable, the provider is not a
                        // non-MCR Exchange source, and an incremental date exists. A totally
                        // updatable provider instead decides through IsUpdateNeeded, using the
                        // same date.
                        bool isTotalUpdateNeeded = ((contactSourceProvider is ITotallyUpdatable)
                            && ((contactSourceProvider as ITotallyUpdatable).IsUpdateNeeded(cachedAcsStorage.LastIncrementalUpdateDate)));
                        // For totally updatable providers, the schema is reloaded only when they
                        // report that an update is needed. For every other provider
                        // isTotalUpdateNeeded is false, so the schema is reloaded exactly when no
                        // incremental load is tried. Example: an incremental,
                        // non-totally-updatable provider with tryIncremental true and a known date
                        // gives tryIncrementUpdate true and isReloadSchema false.
                        bool isReloadSchema = (contactSourceProvider is ITotallyUpdatable) ? isTotalUpdateNeeded : (!tryIncrementUpdate || isTotalUpdateNeeded);

                        // A failed previous update, or an empty column set, overrides the choice
                        // above. Either one turns the run into a full schema reload, even for a
                        // provider that would otherwise load incrementally or report that no
                        // update is needed.
                        if (!cachedAcsStorage.LastUpdateSuccessful
                                || cachedAcsStorage.Columns.Any() == false)
                        {
                            tryIncrementUpdate = false;
                            isReloadSchema = true;
                        }

                        Diagnostics.Tracer.TraceMessage("isReloadSchema: {0}", new object[] { isReloadSchema });

                        // A schema reload first empties the cached source: all its cached contacts
                        // are deleted through the cache inside the contacts write section, and the
                        // columns are cleared. The columns are then refilled from the provider. If
                        // the provider yields no columns, the source is left with none; this is
                        // traced here and traced again below as zero columns.
                        if (isReloadSchema)
                        {
                            //Setting (clear variable) Storage for loading columns from external source (Exchange)
                            cachedAcsStorage.Contacts.ExecWrite(delegate
                            {
                                _acsCache.DeleteContacts(cachedAcsStorage.Type, cachedAcsStorage.Name,
                                    cachedAcsStorage.Contacts.ToArray(), false, null);
                            });
                            cachedAcsStorage.Columns.Clear();

                            StorageColumnCollection tempCols = contactSourceProvider.Columns.ToStorageColumns();
                            if (tempCols.Count <= 0)
                                Diagnostics.Tracer.TraceMessage("Can't load columns from [" + contactSourceProvider.SourceName + "] ACS", Diagnostics.EntryType.Error);
                            else
                            {
                                cachedAcsStorage.Columns.AddRange(tempCols);
                                Diagnostics.Tracer.TraceMessage("Loading columns from [{0}] ACS was completed ({1} column(s) added)",
                                    new object[] { contactSourceProvider.SourceName, tempCols.Count });
                            }

                            //Re-obtain columns of the source
                            contactSourceProvider = cachedAcsStorage.ToContactSourceProvider(setCompletion,
                                minCompletion, completionForConnection, null);
                            // The provider was rebuilt from the storage whose columns were just
                            // replaced, so contact conversion below uses the new column set. This
                            // second instance is outside the using block, hence the flag for the
                            // finally block.
                            needDispose = true;
                        }

                        if (cachedAcsStorage.Columns.Count == 0)
                        {
                            Diagnostics.Tracer.TraceMessage("Zero columns in [" + contactSourceProvider.SourceName
                                + "] ACS", Diagnostics.EntryType.Error);
                        }

                        // Captured before the changed contacts are requested, since the queries
                        // below are enumerated only at ToArray. It is later stored as the source's
                        // incremental date, so the next incremental load asks for changes since
                        // the start of this run rather than its end.
                        DateTime startIncrementalReload = DateTime.UtcNow;


                        var contactsForAddOrUpdate = new List<StorageSourceContact>();
                        var contactsForDelete = new List<StorageSourceContact>();
                        var changedContacts = (new ChangedSourceContact[0]).AsEnumerable();
                        // A totally updatable provider returns contacts only when a full update is
                        // due or its cleared schema was reloaded; otherwise the set is empty. Only other providers fall back to
                        // incremental or full enumeration.
                        if (contactSourceProvider is ITotallyUpdatable)
                        {
                            // Every contact loaded this way is tagged as an Update, so it is added
                            // or replaced and nothing is deleted.
                            if (isTotalUpdateNeeded || isReloadSchema)
                            {
                                changedContacts =
                                    (from contactItem in (contactSourceProvider as ITotallyUpdatable).LoadContacts()
                                     select new ChangedSourceContact(contactItem, ContactActionType.Update));
                            }
                        }
                        else if (tryIncrementUpdate) //not totall updatable...
                        {
                            // Incremental providers return ChangedSourceContact items with their
                            // own action types, so this is the only path that can produce Delete
                            // entries. ToArray runs the query immediately, inside the try block.
                            changedContacts =
                                (contactSourceProvider as IIncrementallyUpdatable)
                                .LoadContacts(cachedAcsStorage.LastIncrementalUpdateDate).ToArray();
                        }
                        else
                        {
                            // This branch is reached only by non-totally-updatable providers
                            // without an incremental load. For them isReloadSchema is always true,
                            // so the cache was emptied above and this enumeration fills it again
                            // with every provider contact tagged as an Update.
                            changedContacts =
                                (from contactItem in contactSourceProvider.Contacts
                                 select new ChangedSourceContact(contactItem, ContactActionType.Update));
                        }

                        // Converted contacts are split into an add-or-update list and a delete
                        // list. A contact that fails conversion, or has an unknown action, is
                        // traced and skipped, and progress still advances for it.
                        ChangedSourceContact[] changedContactsArray = changedContacts.ToArray();
                        for (int i = 0; i < changedContactsArray.Length; i++)
                        {
                            try
                            {
                                // Conversion maps the provider contact onto the cached column set
                                // using the provider's own columns; after a schema reload, both
                                // sets come from the same source.
                                StorageSourceContact contactStorageItem =
                                    changedContactsArray[i].Contact.ToStorageSourceContact(
                                                                                    cachedAcsStorage.Columns,
                                                                                    contactSourceProvider.Columns);
                                switch (changedContactsArray[i].ActionType)
                                {
                                    case ContactActionType.Add:
                                    case ContactActionType.Update:
                                        contactsForAddOrUpdate.Add(contactStorageItem);
                                        break;

                                    case ContactActionType.Delete:
                                        contactsForDelete.Add(contactStorageItem);
                                        break;

                                    default:
                                        throw new InvalidOperationException(
                                            string.Format("[{0}] is unknown Action",
                                                changedContactsArray[i].ActionType));
                                }
                            }
                            catch (ThreadAbortException)
                            {
                                throw; //terminating anyway commit exception can't throw
                            }
                            catch (Exception ex)
                            {
                                Diagnostics.Tracer.TraceException(new Exception("Can't load [" + changedContactsArray[i].Contact.DisplayName + "] contact of [" + contactSourceProvider.SourceName + "] ACS", ex), Diagnostics.EntryType.Error);
                            }
                            // Progress for contact i is midpoint + (max − midpoint)·(i+1)/n in
                            // integer arithmetic. With min 0, max 100 and four contacts, this
                            // reports 62, 75, 87 and 100. For zero contacts the loop never runs,
                            // so there is no division by zero.
                            SetCompletion(setCompletion, completionForConnection + ((maxCompletion - completionForConnection)
                                * (i + 1) / changedContactsArray.Length));
                        }

                        //append compiled set of the changed contacts
                        _acsCache.AddOrReplaceContacts(cachedAcsStorage.Type, cachedAcsStorage.Name,
                            contactsForAddOrUpdate, !isReloadSchema, null);
                        // After a schema reload the cached contacts were already deleted, so the
                        // delete list is skipped. The same flag, negated, is passed to
                        // AddOrReplaceContacts.
                        if (!isReloadSchema)
                            _acsCache.DeleteContacts(cachedAcsStorage.Type, cachedAcsStorage.Name,
                                contactsForDelete, true, null);

                        // The stored date is the start time captured before loading. It is set
                        // even when some contacts failed to convert.
                        cachedAcsStorage.SetLastIncrementalUpdateDate(startIncrementalReload);
                        //If Exchange get Entry id to modified url path of ACS mail configuration item
                        if (cachedAcsStorage.Type == DataDictionaryItemType.ExchangeFolder
                            || cachedAcsStorage.Type == DataDictionaryItemType.MasterContactRepository)
                        {
                            var exchangeSource = contactSourceProvider as ExchangeSourceProvider;
                            if (exchangeSource != null)
                            {
                                // A null or empty path becomes an empty string; it is used only in
                                // the trace messages.
                                string curPath = !string.IsNullOrEmpty(cachedAcsStorage.Path)
                                    ? cachedAcsStorage.Path
                                    : string.Empty;
                                string defPath = exchangeSource.FolderPath;
                                // The literal "#ERROR#" is treated as no usable folder path. The
                                // cached path is then kept, and the event is traced at Information
                                // level only.
                                if (defPath == "#ERROR#")
                                {
                                    Diagnostics.Tracer.TraceMessage("Can't update [" + curPath
                                        + "] path of Exchange folder of [" + contactSourceProvider.SourceName
                                        + "] ACS", Diagnostics.EntryType.Information);
                                }
                                else
                                {
                                    cachedAcsStorage.SetPath(defPath);
                                    Diagnostics.Tracer.TraceMessage("Exchange folder path of ["
                                        + contactSourceProvider.SourceName
                                        + "] ACS was updated from [" + curPath + "] to [" + defPath + "]",
                                        Diagnostics.EntryType.Information);
                                }
                            }
                        }
                        Diagnostics.Tracer.TraceMessage("Loading contacts from [" + contactSourceProvider.SourceName + "] ACS was completed ("
                            + contactsForAddOrUpdate.Count.ToString() + " contact(s) added)", Diagnostics.EntryType.Information);
                    }
                }

                // Runs after the using block has disposed the first provider. It also runs when
                // the provider could not be created (null); in that case only the sort and the
                // trace happen, and the source is not marked as failed.
                cachedAcsStorage.SortContacts();
                Diagnostics.Tracer.TraceMessage("Columns and Contacts of [" + cachedAcsStorage.DisplayStorageName
                    + "] ACS were updated", Diagnostics.EntryType.Information);
            }
            catch (ThreadAbortException)
            {
                throw; //terminating anyway commit exception can't throw
            }
            catch (Exception ex)
            {
                Diagnostics.Tracer.TraceException(new Exception("Can't load or update [" + cachedAcsStorage.DisplayStorageName
                    + "] Alternate Contacts Source", ex), Diagnostics.EntryType.Error);
                // The failed flag is set on the cached source. A later ReloadACSList with
                // onlyEmptyItems true then selects the source again ("last update is invalid"),
                // and the next ReloadACS forces a schema reload.
                cachedAcsStorage.MarkLastUpdateFailed();
                actionError = ex.Message;
            }
            finally
            {
                // Only the second provider is disposed here. When needDispose is false,
                // contactSourceProvider still refers to the first provider, which the using block
                // has already disposed.
                if (needDispose && (contactSourceProvider != null))
                    contactSourceProvider.Dispose();
            }
            
            // Progress is reported once per call with the item name and, only when one is set, the
            // error message. The BES reload uses the same two parameter keys.
            ReportProgress(reportProgress,
                new KeyValuePair<string, string>(DataDictionaryContainer.eData.ReportProgressAcsItemNameParameter,
                    cachedAcsStorage.Name),
                new KeyValuePair<string, string>(DataDictionaryContainer.eData.ReportProgressAcsActionErrorParameter,
                    actionError));
            SetCompletion(setCompletion, maxCompletion);
            
            // Both files are written after a caught failure as well, so the failed flag, and
            // anything already cleared by a schema reload, reach disk.
            SaveCachedSourceItemsListToBinary(DataDictionaryContainer.eData.BinaryCacheAcsListFilePath,
                _acsCache.CacheDumpWithoutContacts, "Alternate Contact Sources collection");
            SaveSourceStorageBinary(cachedAcsStorage, "ACS");
        }

        /// <summary>
        /// Reloads one BES connector fully every time. The contacts of every server and the columns
        /// are cleared, the columns are reloaded, and the provider's contacts are distributed to
        /// the servers by service name. Progress, error handling, reporting and the final saves
        /// follow the ReloadACS pattern.
        /// </summary>
        private void ReloadBES(string besName, bool /*stub*/isIncremental, Action<int> setCompletion,
            int minCompletion, int maxCompletion, Action<string> reportProgress)
        {
            StorageBlackberryServerConnector cachedBes =
                (GetStorageItem(DataDictionaryItemType.BlackberryServerConnector, besName) as StorageBlackberryServerConnector);

            // As with an ACS that is not found, progress jumps to maxCompletion, the list file is
            // rewritten, and the null item only produces a warning.
            if (cachedBes == null)
            {
                Diagnostics.Tracer.TraceMessage("[" + besName + "] BES was not found", Diagnostics.EntryType.Warning);
                SetCompletion(setCompletion, maxCompletion);
                SaveCachedSourceItemsListToBinary(DataDictionaryContainer.eData.BinaryCacheBesListFilePath,
                    _besCache.CacheDumpWithoutContacts, "Blackberry Servers collection");
                SaveSourceStorageBinary(cachedBes, "BES");
                return;
            }

            string actionError = string.Empty;
            try
            {
                SetCompletion(setCompletion, minCompletion);
                int completionForConnection = (minCompletion + maxCompletion) / 2;

                // The provider is built from the cached connector and uses the lower half of the
                // progress slice. A null provider skips all loading, and the connector is still
                // sorted, traced as updated and saved.
                using (var contactSourceProvider = cachedBes.ToContactSourceProvider(
                    setCompletion, minCompletion, completionForConnection, null))
                {
                    if (contactSourceProvider != null)
                    {
                        //Setting (clear variable) Storage for loading columns from external source (Exchange)
                        cachedBes.ExecWrite(delegate
                        {
                            // Clearing runs inside the connector's write section. Each server's
                            // contacts are deleted through the cache, keyed by that server's
                            // ServiceName, and then the column set is emptied; the new columns are
                            // loaded outside that section.
                            foreach (var serverInCache in cachedBes.Servers)
                                serverInCache.Contacts.ExecWrite(delegate
                                {
                                    _besCache.DeleteContacts(cachedBes.Type, cachedBes.Name,
                                        serverInCache.Contacts.ToArray(), null, serverInCache.ServiceName);
                                });
                            cachedBes.Columns.Clear();
                        });

                        //Refresh BES information
                        StorageColumnCollection tmpCols = contactSourceProvider.Columns.ToStorageColumns();
                        // An empty column set is only a warning here, and loading goes on, so
                        // contacts are then converted against an empty cached column set.
                        if (tmpCols.Count <= 0)
                            Diagnostics.Tracer.TraceMessage("Can't load columns from [" + contactSourceProvider.SourceName + "] BES", Diagnostics.EntryType.Warning);
                        else
                        {
                            cachedBes.Columns.AddRange(tmpCols);
                            Diagnostics.Tracer.TraceMessage("Loading columns from [" + contactSourceProvider.SourceName + "] BES was completed ("
                                + tmpCols.Count.ToString() + " column(s) added)", Diagnostics.EntryType.Information);
                        }

                        //BES source contacts must be loaded by service names into all Server items
                        var contactsForAddOrUpdate = new List<StorageSourceContact>[cachedBes.Servers.Count];
                        // There is one bucket per cached server, in the same index order as
                        // cachedBes.Servers, so bucket i is later written to server i.
                        for (int i = 0; i < contactsForAddOrUpdate.Length; i++)
                        {
                            contactsForAddOrUpdate[i] = new List<StorageSourceContact>();
                        }
                        // Contacts without a service name are skipped, and the predicate matches a
                        // contact's service name against each server's ServiceName. Each contact
                        // advances progress as in ReloadACS, e.g. 62, 75, 87 and 100 for four
                        // contacts in a 0–100 slice.
                        for (int i = 0; i < contactSourceProvider.Contacts.Count; i++)
                        {
                            try
                            {
                                Predicate<StorageBlackberryServerService> findServerPredicate = delegate(StorageBlackberryServerService item)
                                {
                                    return item.ServiceName == contactSourceProvider.Contacts[i].BlackberryServiceName;
                                };
                                string serviceName = contactSourceProvider.Contacts[i].BlackberryServiceName;
                                if (!string.IsNullOrEmpty(serviceName))
                                {
                                    int? serverIndex = cachedBes.Servers.FindIndex(findServerPredicate);
                                    if(serverIndex != null)
                                        contactsForAddOrUpdate[(int)serverIndex].Add(
                                        contactSourceProvider.Contacts[i].ToStorageSourceContact(
                                                                                    cachedBes.Columns,
                                                                                    contactSourceProvider.Columns));
                                }
                            }
                            catch (ThreadAbortException)
                            {
                                throw; //terminating anyway commit exception can't throw
                            }
                            catch (Exception ex)
                            {
                                Diagnostics.Tracer.TraceException(new Exception("Can't load [" + contactSourceProvider.Contacts[i].DisplayName + "] contact of [" + contactSourceProvider.SourceName + "] BES", ex), Diagnostics.EntryType.Error);
                            }
                            SetCompletion(setCompletion, completionForConnection + ((maxCompletion - completionForConnection)
                                * (i + 1) / contactSourceProvider.Contacts.Count));
                        }

                        int inseretedContactsCount = 0;
                        // Every server gets its bucket, including empty ones, with that server's
                        // ServiceName as the target. The traced total is the sum of the bucket
                        // sizes.
                        for (int i = 0; i < cachedBes.Servers.Count; i++)
                        {
                            //Mark all contacts as Updated
                            _besCache.AddOrReplaceContacts(
                                    cachedBes.Type, cachedBes.Name, contactsForAddOrUpdate[i], null,
                                    cachedBes.Servers[i].ServiceName);
                            inseretedContactsCount += contactsForAddOrUpdate[i].Count;
                        }
                        Diagnostics.Tracer.TraceMessage("Loading contacts from [" + contactSourceProvider.SourceName + "] BES was completed ("
                            + inseretedContactsCount.ToString() + " contact(s) added)", Diagnostics.EntryType.Information);
                    }
                }

                // Sorting and saving also happen when the provider was null; only the catch path
                // marks the connector's last update as failed.
                cachedBes.SortContacts();
                Diagnostics.Tracer.TraceMessage("Columns and Contacts of [" + cachedBes.Name
                    + "] BES were updated", Diagnostics.EntryType.Information);
            }
            catch (ThreadAbortException)
            {
                throw; //terminating anyway commit exception can't throw
            }
            catch (Exception ex)
            {
                Diagnostics.Tracer.TraceException(new Exception("Can't load or update [" + cachedBes.Name
                    + "] Blackberry Enterprise Server", ex), Diagnostics.EntryType.Error);
                cachedBes.MarkLastUpdateFailed();
                actionError = ex.Message;
            }
            // The ACS parameter keys are reused for BES progress, so consumers read the same JSON
            // keys for both kinds of item.
            ReportProgress(reportProgress,
                new KeyValuePair<string, string>(DataDictionaryContainer.eData.ReportProgressAcsItemNameParameter, cachedBes.Name),
                new KeyValuePair<string, string>(DataDictionaryContainer.eData.ReportProgressAcsActionErrorParameter, actionError));
            SetCompletion(setCompletion, maxCompletion);

            SaveCachedSourceItemsListToBinary(DataDictionaryContainer.eData.BinaryCacheBesListFilePath,
                _besCache.CacheDumpWithoutContacts, "Blackberry Servers collection");
            SaveSourceStorageBinary(cachedBes, "BES");
        }

        /// <summary>
        /// Sets completion procent of the source syncronisation whether there is a delegate
        /// </summary>
        /// <param name="setCompletion"></param>
        /// <param name="completion"></param>
        private void SetCompletion(Action<int> setCompletion, int completion)
        {
            // A null delegate turns the call into a no-op, so callers may pass null for progress.
            if(setCompletion != null)
                setCompletion(completion);
        }

        /// <summary>
        /// Reports progress if there is a delegate
        /// </summary>
        /// <param name="reportProgress">Delegate to report</param>
        /// <param name="itemName">Parameter Name and value for the DataDictionary item</param>
        /// <param name="actionError">Error message of the included to the output report</param>
        private void ReportProgress(Action<string> reportProgress,
            KeyValuePair<string, string> itemName,
            KeyValuePair<string,string> actionError)
        {
            // Validation runs only when a delegate is given, so with no delegate even an empty
            // item name is accepted. The item-name key and value must be non-empty; the error key
            // is required only when an error value is present.
            if (reportProgress != null)
            {
                if (string.IsNullOrEmpty(itemName.Key))
                    throw new ArgumentNullException("ItemNameParameter");
                if (string.IsNullOrEmpty(itemName.Value))
                    throw new ArgumentNullException("ItemNameValue");

                // The JSON object has one or two properties. For example, with name key N, item
                // Sales and no error, the delegate receives {"N":"Sales"}; with error "timeout"
                // under key E, it receives {"N":"Sales","E":"timeout"}. If both keys are equal,
                // Dictionary.Add throws ArgumentException.
                var returnings = new Dictionary<string, string>();
                returnings.Add(itemName.Key, itemName.Value);
                if (!string.IsNullOrEmpty(actionError.Value))
                {
                    //Detects the upside errror
                    if (string.IsNullOrEmpty(actionError.Key))
                        throw new ArgumentNullException("ActionErrorParameter");
                    returnings.Add(actionError.Key, actionError.Value);
                }

                reportProgress(JsonConvert.SerializeObject(returnings));
            }
        }

        /// <summary>
        /// Saves storage binary according to saved item
        /// </summary>
        /// <param name="savedItem">Saved source item</param>
        /// <param name="itemTypeDiaplayName">Display name of the storage item type</param>
        private void SaveSourceStorageBinary(StorageSourceItem savedItem, string itemTypeDiaplayName)
        {
            // A null item is traced as a warning instead of throwing; this is the path ReloadACS
            // and ReloadBES reach when their item was not found.
            if (savedItem == null)
                Diagnostics.Tracer.TraceMessage(new ArgumentNullException("SavedItem").ToFullString(), Diagnostics.EntryType.Warning);
            else
            {
                try
                {
                    // Save errors are traced, not thrown, so the reload methods finish normally
                    // even when the item's binary cannot be written.
                    Binary.Save(Binary.CreatePathFromStorageName(savedItem.Name), savedItem);
                }
                catch (ThreadAbortException)
                {
                    throw; //terminating anyway commit exception can't throw
                }
                catch (Exception ex)
                {
                    Diagnostics.Tracer.TraceException(new Exception("Can't save [" + savedItem.DisplayStorageName + "] " + itemTypeDiaplayName + " to Cache storage", ex), Diagnostics.EntryType.Error);
                }
            }
        }

        /// <summary>
        /// Append or replace contact to merged source contacts.
        /// </summary>
        /// <param name="sourceContact">Contact to compare with other contacts</param>
        internal void AddSourceContactToMerged(StorageSourceContact sourceContact)
        {
            // Passes the contact straight to the merged cache; no file is written here.
            _mergedCache.AddSourceContactToMerged(sourceContact);
        }

        /// <summary>
        /// Removes the source contact from merged source by contact fields.
        /// </summary>
        /// <param name="sourceContact">Contact to remove</param>
        internal void RemoveSourceContactFromMerged(StorageSourceContact sourceContact)
        {
            // Passes the contact straight to the merged cache; as with adding, the merged binary
            // is not rewritten.
            _mergedCache.RemoveSourceContactFromMerged(sourceContact);
        }

        /// <summary>
        /// Rebuilds the merged-contacts item from scratch. It waits for the merged cache's
        /// initialization, feeds the contacts of every active ACS and every BES server to an
        /// IncrementalMerger, and replaces the cached merged item with the result inside the write
        /// section. Finally, it saves the result to its binary file.
        /// </summary>
        private void ReloadMergedContacts()
        {
            Diagnostics.Tracer.TraceMessage("Remerging Merged Contacts started", Diagnostics.EntryType.Information);

            _mergedCache.WaitInitialization();

            var mergedStorageContacts = new StorageMergedContacts(null, null);
            var mergeHelper = new Merge.IncrementalMerger();
            int maxTrustRanking = -1;

            _mergedCache.ExecUpgradeableRead(delegate
            {
                Diagnostics.Tracer.TraceMessage("Make relations between the same contacts from ACSs started", Diagnostics.EntryType.Information);
                foreach (var sourceAcsItem in _acsCache.CacheDump)
                {
                    // Inactive sources contribute no contacts but are still compared for
                    // maxTrustRanking below.
                    if (sourceAcsItem.Inactive)
                    {
                        Diagnostics.Tracer.TraceMessage("[" + sourceAcsItem.DisplayStorageName + "] ACS is Inactive and will be skipped for merging", Diagnostics.EntryType.Information);
                    }
                    else
                    {
                        Diagnostics.Tracer.TraceMessage("[" + sourceAcsItem.DisplayStorageName + "] ACS isn't Inactive and will be included to merging", Diagnostics.EntryType.Information);
                        //Diagnostic to find out mails without IDs
                        sourceAcsItem.Contacts.TraceDiagnosticInfo("Contacts");
                        sourceAcsItem.Columns.TraceDiagnosticInfo("Columns");
                        // ToList snapshots the contacts before they are added to the merger one by
                        // one.
                        sourceAcsItem.Contacts.ToList().ForEach(contact => mergeHelper.AddSourceContact(contact));
                    }

                    //Find max trust ranking
                    if (maxTrustRanking < sourceAcsItem.TrustRanking)
                        maxTrustRanking = sourceAcsItem.TrustRanking;
                }
                Diagnostics.Tracer.TraceMessage("Make relations between the same contacts from ACSs finished", Diagnostics.EntryType.Information);

                Diagnostics.Tracer.TraceMessage("Make relations between the same contacts from BESs started", Diagnostics.EntryType.Information);
                foreach (var sourceBesItem in _besCache.CacheDump)
                {
                    // Connectors with a null server list are skipped entirely. Otherwise every
                    // server's contacts are added, whatever the server name.
                    if (sourceBesItem.Servers != null)
                    {
                        var userFieldIndexes = new List<long>();
                        var serverRefStore = sourceBesItem.Columns.FirstOrDefault(item => string.Compare(item.Name, "userField1", true) == 0);
                        if (serverRefStore != null)
                        {
                            long serverRefStoreIndex = serverRefStore.Index;
                        }

                        foreach (HHMobileType typeItem in Enum.GetValues(typeof(HHMobileType)))
                        {
                            if (typeItem != HHMobileType.Ignore)
                            {
                                var res = sourceBesItem.Columns.FirstOrDefault(
                                    columnItem => string.Compare(columnItem.Name, typeItem.ToString(), true) == 0);
                                if (res != null)
                                    userFieldIndexes.Add(res.Index);
                            }
                        }

                        var extCorespIndex = sourceBesItem.Columns.FirstOrDefault(item => string.Compare(item.Name, "radioPhone", true) == 0);
                        if (extCorespIndex != null)
                        {
                            long extCorespIndexIndex = extCorespIndex.Index;
                        }

                        //Add all BES source contacts
                        //Do not care about server name in the conditions. It has show in results for duties
                        foreach (var besServerItem in sourceBesItem.Servers)
                            besServerItem.Contacts.ToList().ForEach(contact => mergeHelper.AddSourceContact(contact));
                    }
                }
                Diagnostics.Tracer.TraceMessage("Make relations between the same contacts from BESs finished", Diagnostics.EntryType.Information);

                // The merger result is sorted before it replaces the cached item, so the merged
                // cache receives the new set already in order.
                var tempArray = mergeHelper.GetMergedContacts();
                mergedStorageContacts.Contacts.AddRange(tempArray);
                mergedStorageContacts.SortContacts();
                Diagnostics.Tracer.TraceMessage("Merging comleted: Columns " + mergedStorageContacts.Columns.Count.ToString()
                    + ", Contacts: " + mergedStorageContacts.Contacts.Count.ToString(), Diagnostics.EntryType.Information);

                //Add to cache     
                Diagnostics.Tracer.TraceMessage("Updating Merged Contacts cache started", Diagnostics.EntryType.Information);

                // This write section is nested inside the merged cache's upgradeable read. A null
                // insert result is traced at Information level only, and the new item is still
                // saved to disk below.
                _mergedCache.ExecWrite(delegate
                {
                    var insertResult = _mergedCache.InsertOrReplaceItem(mergedStorageContacts);
                    if (insertResult != null)
                        Diagnostics.Tracer.TraceMessage("[" + mergedStorageContacts.Name
                            + "] Storage was updated into cache", Diagnostics.EntryType.Information);
                    else
                        Diagnostics.Tracer.TraceMessage("Can't update [" + mergedStorageContacts.Name
                            + "] Storage into cache", Diagnostics.EntryType.Information);
                });

                Diagnostics.Tracer.TraceMessage("Updating Merged Contacts cache finished", Diagnostics.EntryType.Information);
            });

            Diagnostics.Tracer.TraceMessage("Saving Merged Contacts to binary file started", Diagnostics.EntryType.Information);
            // Saved outside the cache sections. Unlike the reload paths, an exception from Save is
            // not caught here and reaches the caller.
            Binary.Save(Binary.CreatePathFromStorageName(mergedStorageContacts.Name), mergedStorageContacts);
            Diagnostics.Tracer.TraceMessage("Saving Merged Contacts to binary file finished", Diagnostics.EntryType.Information);

            Diagnostics.Tracer.TraceMessage("Remerging Merged Contacts finished", Diagnostics.EntryType.Information);
        }

        /// <summary>
        /// Deserializes items from the storage
        /// </summary>
        /// <param name="itemsType"></param>
        /// <param name="itemName"></param>
        /// <param name="withoutContacts"></param>
        /// <returns></returns>
        protected override IEnumerable<StorageItem> SelectStorageItems(
            DataDictionaryItemType itemsType, string itemName, bool withoutContacts)
        {
            // Builds a new list by concatenating results in the order merged, ACS, BES, XML; each
            // cache filters by type and name on its own.
            List<StorageItem> result = new List<StorageItem>();

            result.AddRange(
                SelectStorageItems(_mergedCache, itemsType, itemName, withoutContacts));

            result.AddRange(
                SelectStorageItems(_acsCache, itemsType, itemName, withoutContacts));

            result.AddRange(
                SelectStorageItems(_besCache, itemsType, itemName, withoutContacts));

            result.AddRange(
                SelectStorageItems(_xmlCache, itemsType, itemName, withoutContacts));

            return result;
        }

        private List<StorageItem> SelectStorageItems<T, C>(CacheItem<T, C> cache,
            DataDictionaryItemType itemsType, string itemName, bool withoutContacts)
            where T : StorageItemCollection<C>
            where C : StorageItem
        {
            var result = new List<StorageItem>();

            // Any matches every cache. Otherwise a cache is queried only when the requested flags
            // overlap its GroupType, so a combined flag value can return items from several
            // caches.
            if ((itemsType == DataDictionaryItemType.Any)
                || ((itemsType & cache.GroupType) > 0))
            {
                var getCachedItems = cache.FindItems(itemsType, itemName);
                // When withoutContacts is false, the items from FindItems are passed through as
                // they are; otherwise each one is replaced by its Clone(true) result.
                IEnumerable<StorageItem> normalizedItems = !withoutContacts
                    ? (IEnumerable<StorageItem>)getCachedItems
                    : getCachedItems.Select(item => item.Clone(true));

                result.AddRange(normalizedItems);
            }

            return result;
        }

        /// <summary>
        /// Removes one ACS or BES item from its cache and from disk. Returns false when the cache
        /// refuses the removal, and throws when the object's class does not match its type or the
        /// type matches neither cache.
        /// </summary>
        protected override bool DeleteStorageItem(StorageItem storageItem)
        {
            if (storageItem == null)
                throw new ArgumentNullException("StorageItem");

            // The ACS group is checked first, so a type carrying flags of both groups is handled
            // as an ACS.
            if ((storageItem.Type & _acsCache.GroupType) > 0)
            {
                var acs = storageItem as StorageAlternateContactSource;
                if (acs == null)
                    throw new ArgumentException("Can't convert StorageItem to StorageAlternateContactSource", "StorageItem");

                return _acsCache.ExecWrite(delegate
                {
                    // Contacts are deleted through the cache before the item is removed. If
                    // RemoveItem then fails, the method returns false and no file is touched.
                    _acsCache.DeleteContacts(acs.Type, acs.Name, acs.Contacts.ToArray(), true, null);
                    if (!_acsCache.RemoveItem(acs))
                        return false;

                    Binary.Delete(Binary.CreatePathFromStorageName(acs.Name));
                    // Both file operations happen inside the write section, so the rewritten list
                    // matches the cache state right after the removal.
                    Binary.Save(DataDictionaryContainer.eData.BinaryCacheAcsListFilePath, _acsCache.CacheDumpWithoutContacts);
                    return true;
                });
            }
            else if ((storageItem.Type & _besCache.GroupType) > 0)
            {
                var bes = storageItem as StorageBlackberryServerConnector;
                if (bes == null)
                    throw new ArgumentException("Can't convert StorageItem to StorageBlackberryServerConnector", "StorageItem");

                return _besCache.ExecWrite(delegate
                {
                    foreach (var serverItem in bes.Servers)
                        _besCache.DeleteContacts(bes.Type, bes.Name, serverItem.Contacts.ToArray(), null, serverItem.ServiceName);
                    if (!_besCache.RemoveItem(bes))
                        return false;

                    Binary.Delete(Binary.CreatePathFromStorageName(bes.Name));
                    Binary.Save(DataDictionaryContainer.eData.BinaryCacheBesListFilePath, _besCache.CacheDumpWithoutContacts);
                    return true;
                });
            }

            // Reached only when the item's type shares no flag with either the ACS or the BES
            // group type.
            throw new Exception("Deleted DataDictionary item wasn't determined into any cache: "
                + storageItem.ToString());
        }

        /// <summary>
        /// Inserts or replaces one ACS or BES built from a contract object, then writes its binary
        /// and the list file. A null insert result returns null with nothing saved.
        /// </summary>
        protected override StorageItem InsertOrReplaceStorageItem(DataDictionaryItem contractItem)
        {
            if (contractItem == null)
                throw new ArgumentNullException("StorageItem");

            // As in DeleteStorageItem, the ACS group is tested first, so a type with flags from
            // both groups goes down the ACS path.
            if ((contractItem.Type & _acsCache.GroupType) > 0)
            {
                var addedACS = StorageAlternateContactSource.FromContract(
                                                    contractItem as Core.Communication.Contracts.DataDictionary.AlternateContactSource);

                return _acsCache.ExecWrite(delegate
                {
                    var insertResult = _acsCache.InsertOrReplaceItem(addedACS, true);
                    if (insertResult == null)
                        return null;

                    Diagnostics.Tracer.TraceMessage("ACSs trust ranking before: " + 
                        _acsCache.CacheDump.Select(item => item.Name+"{"+item.TrustRanking.ToString()+"}")
                        .Join(", "), Diagnostics.EntryType.Information);
                    // After the insert, the trust ranking of every cached ACS is refreshed from
                    // the Exchange trust-ranking order. Sources found there take their entry's
                    // Index, and sources not found keep their current ranking. The Exchange
                    // connection is opened and used inside the ACS write section.
                    using (var exchange = new Exchange.ExchangeSource(null, null,
                        ECOPlatform.Core.Communication.Contracts.Common.ExchangeStoreType.PublicStore))
                    {
                        //Refresh ranking order from Exchange configuration item
                        foreach (var acsItem in _acsCache.CacheDump)
                        {
                            var rankOrderItem = exchange.TrustRankingOrder[acsItem.Name];
                            if (rankOrderItem == null)
                                Diagnostics.Tracer.TraceMessage("[" + acsItem.Name +
                                    "] ACS not found in the Trust Ranking order",
                                    Diagnostics.EntryType.Information);
                            else
                                acsItem.SetTrustRanking(rankOrderItem.Index);
                        }
                    }
                    // The cache is sorted after the rankings change, and then the added item and
                    // the list are saved. The before and after traces list each name with its
                    // ranking, e.g. "A{1}, B{2}".
                    _acsCache.Sort();
                    Binary.Save(Binary.CreatePathFromStorageName(addedACS.Name), addedACS);
                    Binary.Save(DataDictionaryContainer.eData.BinaryCacheAcsListFilePath, _acsCache.CacheDumpWithoutContacts);

                    Diagnostics.Tracer.TraceMessage("ACSs trust ranking after: " + 
                        _acsCache.CacheDump.Select(item => item.Name+"{"+item.TrustRanking.ToString()+"}")
                        .Join(", "), Diagnostics.EntryType.Information);
                    return addedACS;
                });
            }
            else if ((contractItem.Type & _besCache.GroupType) > 0)
            {
                var addedBES = StorageBlackberryServerConnector.FromContract(
                    contractItem as Core.Communication.Contracts.DataDictionary.BlackberryServerConnector);

                return _besCache.ExecWrite(delegate
                {
                    // No ranking refresh is done for BES items; the item is inserted, the cache
                    // sorted, and the item and the list saved.
                    var insertResult = _besCache.InsertOrReplaceItem(addedBES, true);
                    if (insertResult == null)
                        return null;

                    _besCache.Sort();
                    Binary.Save(Binary.CreatePathFromStorageName(addedBES.Name), addedBES);
                    Binary.Save(DataDictionaryContainer.eData.BinaryCacheBesListFilePath, _besCache.CacheDumpWithoutContacts);
                    return addedBES;
                });
            }

            throw new Exception("Deleted DataDictionary item wasn't determined into any cache: "
                + contractItem.ToString());
        }

        protected override void AddOrReplaceSourceContact(DataDictionaryItemType itemType,
            string itemName, StorageSourceContact contact)
        {
            // Always goes to the ACS cache, whatever itemType holds; the type and name are passed
            // on for the cache to locate the source.
            _acsCache.AddOrReplaceContact(itemType, itemName, contact, true, null);
        }

        protected override void DeleteSourceContact(DataDictionaryItemType itemType,
            string itemName, StorageSourceContact contact)
        {
            // Like adding, deletion always goes through the ACS cache and nothing is written to
            // disk here.
            _acsCache.DeleteContact(itemType, itemName, contact, true, null);
        }
        #endregion //BaseStorage methods
        #endregion //BASE METHODS
    }
}
