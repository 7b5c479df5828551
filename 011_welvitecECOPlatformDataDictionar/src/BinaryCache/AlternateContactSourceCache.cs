/*
 * Specializes the generic cache for alternate contact sources. For BlackberryEmail, items are
 * matched by type and name; for every other type they are matched by source mail entry ID. Each
 * contact added to or removed from a source is also applied to the merged contact store on
 * CacheStorage. InitCache runs through InitThreadInfo: it loads the source list and each source's
 * cached contacts, fills the cache with InitializeCache, and then asks the container to reload
 * items of every alternate source type.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.DataDictionary.StorageData;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;

namespace welvitec.ECOPlatform.DataDictionary.BinaryCache
{
    internal sealed class AlternateContactSourceCache : CacheItem<StorageAlternateContactSourceCollection, StorageAlternateContactSource>
    {
        internal AlternateContactSourceCache()
            : base()
        {
        }

        /// <summary>
        /// Only BlackberryEmail sources are keyed by type and name here; every other type is
        /// located by SourceMailEntryID, so two sources with the same name but different entry IDs
        /// count as different items. A miss is traced as a warning and returns null, which
        /// InsertItemIfAbsent and InsertOrReplaceItem treat as "not cached yet".
        /// </summary>
        protected override StorageAlternateContactSource FindItem(StorageAlternateContactSourceCollection collection, StorageAlternateContactSource item)
        {
            if (item.Type == DataDictionaryItemType.BlackberryEmail)
            {
                StorageAlternateContactSource storageItem = collection.FindItem(item.Type, item.Name);
                if (storageItem != null)
                {
                    Tracer.TraceMessage("ACS Storage Item was found by [" + item.Type.ToString() + "] Type and [" + item.Name + "] Name", EntryType.SuccessAudit);
                }
                else
                {
                    Tracer.TraceMessage("ACS Storage Item was not found by [" + item.Type.ToString() + "] Type and [" + item.Name + "] Name", EntryType.Warning);
                }

                return storageItem;
            }

            StorageAlternateContactSource storageItemTwo = collection.FindItem(item.SourceMailEntryID);
            if (storageItemTwo != null)
            {
                Tracer.TraceMessage("ACS Storage Item was found by [" + item.SourceMailEntryID + "] Source Mail EntryID", EntryType.SuccessAudit);
            }
            else
            {
                Tracer.TraceMessage("ACS Storage Item was not found by [" + item.SourceMailEntryID + "] Source Mail EntryID", EntryType.Warning);
            }

            return storageItemTwo;
        }

        /// <summary>
        /// Unlike the base version, byPrimaryKey is required here, so the default null of
        /// AddOrReplaceContact and AddOrReplaceContacts ends in ArgumentNullException. True goes
        /// through AddOrReplaceByPrimaryKey and false through plain Add; either way the contact is
        /// then passed to the merged store as well.
        /// </summary>
        protected override void AddOrReplaceSingleContact(StorageSourceContactCollection contactCollection, StorageSourceContact contact, bool? byPrimaryKey)
        {
            if (!byPrimaryKey.HasValue)
            {
                throw new ArgumentNullException("byPrimaryKey");
            }

            if (byPrimaryKey.Value)
            {
                contactCollection.AddOrReplaceByPrimaryKey(contact);
            }
            else
            {
                contactCollection.Add(contact);
            }
            ((CacheStorage)DataDictionaryContainer.Instance).AddSourceContactToMerged(contact);
        }

        /// <summary>
        /// Mirrors AddOrReplaceSingleContact: a null byPrimaryKey throws, true removes through
        /// RemoveByPrimaryKey, false through Remove, and the contact is then removed from the
        /// merged store too.
        /// </summary>
        protected override void DeleteSingleContact(StorageSourceContactCollection contactCollection, StorageSourceContact contact, bool? byPrimaryKey)
        {
            if (!byPrimaryKey.HasValue)
            {
                throw new ArgumentNullException("ByPrimaryKey");
            }

            if (byPrimaryKey.Value)
            {
                contactCollection.RemoveByPrimaryKey(contact);
            }
            else
            {
                contactCollection.Remove(contact);
            }
            ((CacheStorage)DataDictionaryContainer.Instance).RemoveSourceContactFromMerged(contact);
        }

        /// <summary>
        /// Takes object so it can be a thread start argument; InitThreadInfo checks that it is an
        /// InitCacheThreadInfo whose CacheItem is an AlternateContactSourceCache before running the
        /// lambda.
        /// </summary>
        internal static void InitCache(object threadInfo)
        {
            InitThreadInfo<AlternateContactSourceCache, StorageAlternateContactSource>(threadInfo, (InitCacheThreadInfo<StorageAlternateContactSource> initInfo, AlternateContactSourceCache cacheItem) =>
                {
                    IList<StorageAlternateContactSource> storeList = null;

                    try
                    {
                        // A failed or null load leaves storeList null; the finally below puts an
                        // empty list in its place, so the loop, InitializeCache and the Count test
                        // at the end always get a list.
                        storeList = initInfo.LoadCollection(DataDictionaryContainer.eData.BinaryCacheAcsListFilePath);
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        Tracer.TraceMessage(e.ToFullString(), EntryType.Warning);
                    }
                    finally
                    {
                        if (storeList == null)
                        {
                            storeList = new List<StorageAlternateContactSource>();
                        }
                    }

                    try
                    {
                        // Each listed source carries new contacts, while its cached contacts come
                        // from a separate file whose path is built from the source name. If that
                        // file fails to load, the source keeps only its listed contacts and none
                        // of them are added to the merged store here.
                        foreach (StorageAlternateContactSource storeListItem in storeList)
                        {
                            StorageAlternateContactSource storeListContactSource = null;

                            try
                            {
                                string path = initInfo.GetPath(storeListItem.Name);
                                storeListContactSource = initInfo.LoadObject(path);
                            }
                            catch (ThreadAbortException)
                            {
                                throw;
                            }
                            catch (Exception e)
                            {
                                Tracer.TraceMessage(e.ToFullString(), EntryType.Warning);
                            }

                            if (storeListContactSource != null)
                            {
                                // Example: 3 listed and 5 cached contacts give 8 in
                                // storeListItem.Contacts after AddRange, and the loop below
                                // registers all 8, old and new, with the merged store.
                                Tracer.TraceMessage("Merging {0} cached and {1} new contacts", storeListContactSource.Contacts.Count, storeListItem.Contacts.Count);
                                storeListItem.Contacts.AddRange(storeListContactSource.Contacts);
                                Tracer.TraceMessage("Added new contacts", EntryType.SuccessAudit);
                                
                                 ProgressTracer progress = new ProgressTracer(storeListItem.Contacts.Count, "Merging new contacts");
                                 foreach (var contact in storeListItem.Contacts)
                                 {
                                     progress.Next();

                                     ((CacheStorage)DataDictionaryContainer.Instance).AddSourceContactToMerged(contact);
                                 }
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        Tracer.TraceException(new Exception("AlternateContactSourceCache was initialized with errors", e), EntryType.Error);
                    }
                    finally
                    {
                        // Runs even when the loop stopped partway, so the cache is filled with
                        // whatever was merged and threads blocked in WaitInitialization are
                        // released.
                        cacheItem.InitializeCache(storeList);
                    }

                    // Reload covers the same types that ProcessContacts treats as alternate
                    // contact sources; the second argument is true only when at least one source
                    // was loaded.
                    DataDictionaryContainer.Instance.ReloadAllDataDictionaryItems(
                        (
                         DataDictionaryItemType.BlackberryPin |
                         DataDictionaryItemType.RimBlackBerryTxtFile |
                         DataDictionaryItemType.RimBlackBerryCsvFile |
                         DataDictionaryItemType.BlackberryEmail |
                         DataDictionaryItemType.BlackberryCsv |
                         DataDictionaryItemType.ExchangePublicFolder |
                         DataDictionaryItemType.ActiveDirectory |
                         DataDictionaryItemType.ActiveDirectoryGroup |
                         DataDictionaryItemType.ActiveDirectoryContact |
                         DataDictionaryItemType.ExchangeGAL
                        ), 
                        storeList.Count > 0,
                        true);
                });
        }
    }
}
