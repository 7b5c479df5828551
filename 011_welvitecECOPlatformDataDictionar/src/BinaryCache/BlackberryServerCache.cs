/*
 * Holds the cached BlackBerry server connectors and keeps the container's merged source-contact
 * set in step with their contacts. InitCache rebuilds the cache on a worker thread: it reads the
 * connector list file, then each connector's own file, copies each service's cached contacts onto
 * the matching service in the list, registers those contacts as merged, hands the list to
 * InitializeCache and then triggers a reload of all connector items. File load failures are traced
 * as warnings and skipped, so a missing or broken file yields an empty or partial cache rather
 * than an exception.
 */
using System;
using System.Threading;
using welvitec.ECOPlatform.DataDictionary.StorageData;
using System.Collections.Generic;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.Core.Diagnostics;
using welvitec.Core.Common;

namespace welvitec.ECOPlatform.DataDictionary.BinaryCache
{
    internal sealed class BlackberryServerCache : 
        CacheItem<StorageBlackberryServerConnectorCollection, StorageBlackberryServerConnector>
    {
        internal BlackberryServerCache()
        {
        }
        
        /// <summary>
        /// Matches connectors by SourceMailEntryID, not by Name.
        /// </summary>
        protected override StorageBlackberryServerConnector FindItem(StorageBlackberryServerConnectorCollection collection, StorageBlackberryServerConnector item)
        {
            return collection.FindItem(item.SourceMailEntryID);
        }

        /// <summary>
        /// The contact is added to the service collection and also to the merged set of the
        /// container, which must be a CacheStorage or the cast throws InvalidCastException.
        /// </summary>
        protected override void AddOrReplaceSingleContact(StorageSourceContactCollection contactCollection, StorageSourceContact contact, bool? byPrimaryKey)
        {
            contactCollection.Add(contact);
            ((CacheStorage)DataDictionaryContainer.Instance).AddSourceContactToMerged(contact);
        }

        /// <summary>
        /// Mirrors the add: the contact leaves both the service collection and the merged set.
        /// </summary>
        protected override void DeleteSingleContact(StorageSourceContactCollection contactCollection, StorageSourceContact contact, bool? byPrimaryKey)
        {
            contactCollection.Remove(contact);
            ((CacheStorage)DataDictionaryContainer.Instance).RemoveSourceContactFromMerged(contact);
        }

        internal static void InitCache(Object threadInfo)
        {
            InitThreadInfo<BlackberryServerCache, StorageBlackberryServerConnector>(threadInfo, new Action<InitCacheThreadInfo<StorageBlackberryServerConnector>, BlackberryServerCache>((initInfo, cacheItem) =>
            {
                IList<StorageBlackberryServerConnector> collection = null;

                try
                {
                    //try to load storage collection from binary file...
                    collection = initInfo.LoadCollection(DataDictionaryContainer.eData.BinaryCacheBesListFilePath);
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    //show exception
                    Tracer.TraceMessage(e.ToFullString(), EntryType.Warning_Information);
                }
                finally
                {
                    // A failed or empty load leaves collection null, so it becomes an empty list,
                    // and every later step can rely on a non-null list.
                    if (collection == null)
                    {
                        collection = new List<StorageBlackberryServerConnector>();
                    }
                }

                try
                {
                    //try to load contacts of all items...
                    foreach (StorageBlackberryServerConnector item in collection)
                    {
                        StorageBlackberryServerConnector storageItem = null;

                        try
                        {
                            // Each connector's contacts live in a separate file found through the
                            // connector's Name; a failure here skips only this connector.
                            storageItem = initInfo.LoadObject(initInfo.GetPath(item.Name));
                        }
                        catch (ThreadAbortException)
                        {
                            throw;
                        }
                        catch (Exception e)
                        {
                            //show exception
                            Tracer.TraceMessage(e.ToFullString(), EntryType.Warning_Information);
                        }

                        if (storageItem != null)
                        {
                            foreach(var service in item.Servers)
                            {
                                var storageService = storageItem.Servers.FindService(service.ServiceName);

                                if (storageService != null)
                                {
                                    // Cached contacts are appended to the service taken from the
                                    // list file; the loop then registers every contact of that
                                    // service as merged, including any it already held.
                                    service.Contacts.AddRange(storageService.Contacts);

                                    foreach (StorageSourceContact contact in service.Contacts)
                                    {
                                        ((CacheStorage)DataDictionaryContainer.Instance).AddSourceContactToMerged(contact);
                                    }
                                }
                                else
                                {
                                    // A service named in the list but absent from the connector's
                                    // file keeps no cached contacts.
                                    Tracer.TraceMessage("Cached [" + service.ServiceName +
                                                        "] BES Service of [" + item.Name + "] of BES Connector was not found by Service name",
                                                        EntryType.Warning_Information);
                                }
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
                    // Any other error stops the loop, but connectors already processed keep their
                    // contacts, and the finally block still hands the partly filled list to
                    // InitializeCache.
                    Tracer.TraceException(new Exception("BlackberryServerCache was initialized with errors", e), EntryType.Warning_Error);
                }
                finally
                {
                    //init cache storage with loaded collection
                    cacheItem.InitializeCache(collection);
                }

                // collection is non-null here, and whether any connector was loaded is passed to
                // the reload; this line is skipped if a ThreadAbortException propagates.
                DataDictionaryContainer.Instance.ReloadAllDataDictionaryItems(DataDictionaryItemType.BlackberryServerConnector, collection.Count > 0, true, null, null);
            })
            );
        }
    }
}
