/*
 * Keeps an in-memory cache of reference XML data built from three files under the reference path:
 * an EPS file, and an MCL list file paired with an MCL source file. InitCache runs on a worker
 * thread, loads the EPS and MCL storages, and passes whatever loaded to InitializeCache even after
 * a failure or abort, then turns on file watching. After that, each watcher event rebuilds or
 * removes one storage item. An update reloads it from disk and inserts or replaces it, and a
 * delete looks the current item up in the container and removes it. A missing file makes a loader
 * return null, so that storage is skipped instead of failing the load.
 */
using System.IO;
using System.Threading;

using welvitec.Core.Common;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.ContactSource;
using welvitec.ECOPlatform.DataDictionary.StorageData;

namespace welvitec.ECOPlatform.DataDictionary.BinaryCache
{
    internal sealed class ReferenceXmlCache : CacheItem<StorageReferenceXmlCollection, StorageReferenceXml>
    {
        /// <summary>
        /// Field name read from each MCL list row; its value has every "MCL:" removed before it
        /// becomes the MCL's category text.
        /// </summary>
        private const string Category = "Category";

        #region Creation
        /// <summary>
        /// Each watcher watches the file named after its type plus the configured extension. Both
        /// MCL watchers share one pair of handlers because the MCL storage is built from both files
        /// together, so a change to either one rebuilds or removes the whole MCL item.
        /// </summary>
        internal ReferenceXmlCache()
        {
            // EPS
            _watcherEPS = new SourceFileWatcher(Runtime.IAReferencePath, ReferenceXmlFileType.EPS.ToString() + DataDictionaryContainer.eData.ReferenceXmlFileExtension, DataDictionaryContainer.eData.ReferenceXmlFileReloadWaitInterval);
            _watcherEPS.Deleted += new System.EventHandler<System.EventArgs>(watcherEPS_Deleted);
            _watcherEPS.Updated += new System.EventHandler<System.EventArgs>(watcherEPS_Updated);
            // MCL list
            _watcherListMCL = new SourceFileWatcher(Runtime.IAReferencePath, ReferenceXmlFileType.MCLList.ToString() + DataDictionaryContainer.eData.ReferenceXmlFileExtension, DataDictionaryContainer.eData.ReferenceXmlFileReloadWaitInterval);
            _watcherListMCL.Deleted += new System.EventHandler<System.EventArgs>(watcherMCL_Deleted);
            _watcherListMCL.Updated += new System.EventHandler<System.EventArgs>(watcherMCL_Updated);
            // MCL source
            _watcherSourceMCL = new SourceFileWatcher(Runtime.IAReferencePath, ReferenceXmlFileType.MCLSource.ToString() + DataDictionaryContainer.eData.ReferenceXmlFileExtension, DataDictionaryContainer.eData.ReferenceXmlFileReloadWaitInterval);
            _watcherSourceMCL.Deleted += new System.EventHandler<System.EventArgs>(watcherMCL_Deleted);
            _watcherSourceMCL.Updated += new System.EventHandler<System.EventArgs>(watcherMCL_Updated);
        }
        #endregion

        #region InitCache
        /// <summary>
        /// Takes an untyped argument so it can serve as a thread entry point; InitThreadInfo
        /// unpacks it and calls the delegate with the init info and the cache instance.
        /// </summary>
        internal static void InitCache(object threadInfo)
        {
            InitThreadInfo<ReferenceXmlCache, StorageReferenceXml>(
                threadInfo,
                delegate(InitCacheThreadInfo<StorageReferenceXml> initInfo, ReferenceXmlCache cacheItem)
                    {
                        // Collects only the storages that actually loaded; a null result means the
                        // file was not found.
                        var arrLoadedRefInfo = new System.Collections.Generic.List<StorageReferenceXml>();
                        // Both loads share one try, so an exception from the EPS load also skips
                        // the MCL load.
                        try
                        {
                            var referenceXmlEPS = LoadReferenceXmlEPSStorage();
                            if (referenceXmlEPS != null) arrLoadedRefInfo.Add(referenceXmlEPS);
                            var referenceXmlMCL = LoadReferenceXmlMCLStorage();
                            if (referenceXmlMCL != null) arrLoadedRefInfo.Add(referenceXmlMCL);
                        }
                        catch (ThreadAbortException) { throw; }
                        catch (System.Exception exc)
                        {
                            // Any other error is traced as an alert and not rethrown, so the cache
                            // still starts with the partial list.
                            welvitec.Core.Diagnostics.Tracer.TraceException(new System.Exception("ReferenceXmlCache was initialized with errors", exc), welvitec.Core.Diagnostics.EntryType.Alert);
                        }
                        finally
                        {
                            // if thread is aborted (stopping service)
                            // is any case initialize cache with what was loaded
                            // regardless the status (Aborted/Completed)
                            cacheItem.InitializeCache(arrLoadedRefInfo);
                            // begin file watching
                            cacheItem.EnableFileWatching();
                        }
                    });
        }

        /// <summary>
        /// Begins the file watching
        /// </summary>
        /// <remarks>
        /// File watching is separated from InitCache to avoid race conditions
        /// like the change of the file while InitCache was't fullfilled yet
        /// </remarks>
        internal void EnableFileWatching()
        {
            // Called only after InitializeCache, so an event cannot act on a cache that is still
            // being filled.
            _watcherEPS.EnableRaisingEvents = true;
            _watcherListMCL.EnableRaisingEvents = true;
            _watcherSourceMCL.EnableRaisingEvents = true;
        }
        #endregion

        #region File Watching Events
        /// <summary>
        /// One watcher for the EPS file and one for each of the two MCL files.
        /// </summary>
        private SourceFileWatcher _watcherEPS;
        private SourceFileWatcher _watcherListMCL;
        private SourceFileWatcher _watcherSourceMCL;

        private void watcherEPS_Deleted(object sender, System.EventArgs e)
        {
            // The item is found by its type and that type's name string; it is removed only if it
            // exists and is a StorageReferenceXml.
            var refXml = DataDictionaryContainer.Instance.GetStorageItem(DataDictionaryItemType.XmlReferenceEPS, DataDictionaryItemType.XmlReferenceEPS.ToString(), false);
            var refXmlEPS = refXml as StorageReferenceXml;
            if (refXmlEPS != null)
                RemoveItem(refXmlEPS);
        }

        private void watcherEPS_Updated(object sender, System.EventArgs e)
        {
            // If the file is gone again by the time it is read, the loader returns null and the
            // cached item stays as it was.
            var refXmlEPS = LoadReferenceXmlEPSStorage();
            if (refXmlEPS != null)
                InsertOrReplaceItem(refXmlEPS, false);
        }

        private void watcherMCL_Deleted(object sender, System.EventArgs e)
        {
            // Deleting either MCL file removes the whole MCL item, because it cannot be built from
            // one file alone.
            var refXml = DataDictionaryContainer.Instance.GetStorageItem(DataDictionaryItemType.XmlReferenceMCL, DataDictionaryItemType.XmlReferenceMCL.ToString(), false);
            var refXmlMCL = refXml as StorageReferenceXml;
            if (refXmlMCL != null)
                RemoveItem(refXmlMCL);
        }

        private void watcherMCL_Updated(object sender, System.EventArgs e)
        {
            // A rebuild needs both MCL files; if either is missing, the loader returns null and
            // the old item is kept.
            var refXmlMCL = LoadReferenceXmlMCLStorage();
            if (refXmlMCL != null)
                InsertOrReplaceItem(refXmlMCL, false);
        }

        /// <summary>
        /// Only FileNotFoundException is caught here. Other exceptions reach the caller, which is
        /// the catch in InitCache during startup or the watcher event on reload.
        /// </summary>
        private static StorageReferenceXml LoadReferenceXmlEPSStorage()
        {
            try
            {
                using (var epsSourceProvider = new XmlFileSourceProvider(ReferenceXmlFileType.EPS, null))
                {
                    var epsSourceProviderColumns = epsSourceProvider.Columns;
                    var epsSourceProviderContacts = epsSourceProvider.Contacts;
                    var storageColumns = epsSourceProviderColumns.ToStorageColumns();
                    var storageSourceContacts = epsSourceProviderContacts.ToStorageSourceContacts(storageColumns, epsSourceProviderColumns);
                    var refXmlEPS = new StorageReferenceXmlEPS(storageColumns, storageSourceContacts);
                    refXmlEPS.SortContacts();
                    return refXmlEPS;
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (FileNotFoundException)
            {
                welvitec.Core.Diagnostics.Tracer.TraceMessage(ReferenceXmlFileType.EPS + ".xml file was not found", welvitec.Core.Diagnostics.EntryType.Information);
                return null;
            }
        }

        /// <summary>
        /// The list file supplies one row per MCL. The source file supplies contacts, which are
        /// grouped under each MCL by category ID.
        /// </summary>
        private static StorageReferenceXml LoadReferenceXmlMCLStorage()
        {
            try
            {
                using (var mclListProvider = new XmlFileSourceProvider(ReferenceXmlFileType.MCLList, null))
                using (var mclSourceProvider = new XmlFileSourceProvider(ReferenceXmlFileType.MCLSource, null))
                {
                    var mclListProviderColumns = mclListProvider.Columns;
                    var mclListProviderContacts = mclListProvider.Contacts;
                    var mclListStorageColumns = mclListProviderColumns.ToStorageColumns();
                    var mclListStorageSourceContacts = mclListProviderContacts.ToStorageSourceContacts(mclListStorageColumns, mclListProviderColumns);
                    // Links the list contacts to their columns so that fields can be looked up by
                    // column name below.
                    mclListStorageSourceContacts.SetParent(mclListStorageColumns);
                    var mclSourceProviderColumns = mclSourceProvider.Columns;
                    var mclSourceProviderContacts = mclSourceProvider.Contacts;
                    var mclSourceStorageColumns = mclSourceProviderColumns.ToStorageColumns();
                    var mclSourceStorageSourceContacts = mclSourceProviderContacts.ToStorageSourceContacts(mclSourceStorageColumns, mclSourceProviderColumns);
                    mclSourceStorageSourceContacts.SetParent(mclSourceStorageColumns);
                    var mclSources = new StorageReferenceXmlSourceMCLCollection();
                    foreach (var mclSource in mclListStorageSourceContacts)
                    {
                        // The ID is read from the configured MCL ID column. For example, a row
                        // with Category "MCL:Foo" gives the category text "Foo", and its contacts
                        // are the source contacts whose category ID matches this row's ID.
                        var mclID = mclSource.Fields[DataDictionaryContainer.eData.MCLIDColumnName].Value;
                        mclSources.Add(new StorageReferenceXmlSourceMCL(mclID,
                            mclSource.Fields[Category].Value.Replace("MCL:", string.Empty),
                            StorageReferenceXmlSourceMCL.GetContactsByCategoryID(mclSourceStorageSourceContacts, mclID)));
                    }
                    // The finished storage holds the source file's columns and contacts plus the
                    // per-MCL groups built above.
                    var refXmlMCL = new StorageReferenceXmlMCL(mclSourceStorageColumns, mclSourceStorageSourceContacts, mclSources);
                    refXmlMCL.SortContacts();
                    return refXmlMCL;
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (FileNotFoundException)
            {
                // A single message covers both files, so it does not say which of the two was
                // missing.
                welvitec.Core.Diagnostics.Tracer.TraceMessage(
                    ReferenceXmlFileType.MCLList + ".xml or " + ReferenceXmlFileType.MCLSource + ".xml file was not found", welvitec.Core.Diagnostics.EntryType.Information);
                return null;
            }
        }
        #endregion
    }
}
