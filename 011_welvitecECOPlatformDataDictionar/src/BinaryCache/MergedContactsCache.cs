/*
 * Keeps the merged-contacts collection in step with source contacts. Each add or remove of a
 * source contact goes through an IncrementalMerger, and the groups it reports as removed or added
 * are applied by primary key to the collection taken from DataDictionaryContainer. The merger's
 * grouping state lives in this instance, so it knows only the contacts passed through its two
 * methods. Both methods run the merge step and the collection edits inside one ExecWrite callback.
 */
using welvitec.ECOPlatform.DataDictionary.Merge;
using welvitec.ECOPlatform.DataDictionary.StorageData;

namespace welvitec.ECOPlatform.DataDictionary.BinaryCache
{
    /// <summary>
    /// Кэш домерженных контактов.
    /// </summary>
    internal sealed class MergedContactsCache : CacheItem<StorageMergedContactsCollection, StorageMergedContacts>
    {
        /// <summary>
        /// Starts empty and is changed only inside the ExecWrite callbacks below.
        /// </summary>
        private readonly IncrementalMerger _merger = new IncrementalMerger();


        internal MergedContactsCache()
        {
        }

        /// <summary>
        /// Метод для параллельной инициализации кэша
        /// </summary>
        /// <param name="threadInfo">Общая информация о потоке, входной параметр для метода ParameterizedThreadStart</param>
        internal static void InitCache(object threadInfo)
        {
            // Seeds the cache with one StorageMergedContacts holding empty column and contact
            // collections; merged rows are added later by the methods below.
            InitThreadInfo<MergedContactsCache, StorageMergedContacts>(threadInfo, (initInfo, cacheItem) =>
            {
                cacheItem.InitializeCache(new[]
                    {new StorageMergedContacts(new StorageColumnCollection(), new StorageMergedContactCollection())});
            });
        }

        internal void AddSourceContactToMerged(StorageSourceContact contact)
        {
            var mergedContacts = DataDictionaryContainer.Instance.GetMergedContactsContacts();
            mergedContacts.ExecWrite(() =>
                                         {
                                             // Added is applied before Removed: each added group
                                             // replaces any entry with the same primary key, and
                                             // each removed group is deleted by its key.
                                             var removedAdded = _merger.AddSourceContact(contact);
                                             foreach (var added in removedAdded.Added)
                                             {
                                                 mergedContacts.AddOrReplaceByPrimaryKey(added);
                                             }
                                             foreach (var removedItem in removedAdded.Removed)
                                             {
                                                 mergedContacts.RemoveByPrimaryKey(removedItem);
                                             }
                                         });
        }

        internal void RemoveSourceContactFromMerged(StorageSourceContact contact)
        {
            var mergedContacts = DataDictionaryContainer.Instance.GetMergedContactsContacts();
            mergedContacts.ExecWrite(() =>
                                         {
                                             // Removing a contact can split its old group into
                                             // several; all of the resulting groups arrive in
                                             // Added, and the former group arrives in Removed.
                                             var removedAdded = _merger.RemoveSourceContact(contact);
                                             foreach (var added in removedAdded.Added)
                                             {
                                                 mergedContacts.AddOrReplaceByPrimaryKey(added);
                                             }
                                             foreach (var removedItem in removedAdded.Removed)
                                             {
                                                 mergedContacts.RemoveByPrimaryKey(removedItem);
                                             }
                                         });
        }
    }
}
