/*
 * Generic base for binary caches that hold one storage collection of items and gate access on a
 * one-time initialization. A loader thread enters through InitThreadInfo, which validates its
 * argument and runs a subclass callback that is expected to end in InitializeCache. Until that
 * happens, nearly every member blocks in WaitInitialization. After that, access goes through the
 * collection's read, upgradeable read and write locks; items are inserted, replaced or removed
 * using the overridable FindItem match; and contacts are changed on a named item through
 * ProcessContacts, with per-contact behavior supplied by overridable hooks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.DataDictionary.StorageData;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;

namespace welvitec.ECOPlatform.DataDictionary.BinaryCache
{
    internal abstract class CacheItem<T, C>
        where T : StorageItemCollection<C>
        where C : StorageItem
    {
        /// <summary>
        /// Set once under _isInitializedLockObject and never cleared; WaitInitialization and
        /// InitializeCache also read it without the lock as a fast path.
        /// </summary>
        private bool _isInitialized = false;
        private object _isInitializedLockObject = new object();
        /// <summary>
        /// Manual reset, so once InitializeCache sets it, every later WaitOne on any thread returns
        /// at once.
        /// </summary>
        private ManualResetEvent _initEvent = new ManualResetEvent(false);
        private readonly T _collection;

        protected CacheItem()
        {
            // Passing true for nonPublic lets T expose only a non-public parameterless
            // constructor.
            _collection = (T)Activator.CreateInstance(typeof(T), true);
        }

        /// <summary>
        /// Common entry for the subclasses' static InitCache methods. A failed cast, a null
        /// callback or an exception from the callback is traced as an error and not rethrown,
        /// except ThreadAbortException. The finally sets initInfo.ResetEvent whenever the cast
        /// succeeded, whether or not initialization worked. That event is separate from _initEvent,
        /// so only InitializeCache releases callers of WaitInitialization.
        /// </summary>
        protected static void InitThreadInfo<TCacheItemType, TTypeToLoad>(object threadInfo, Action<InitCacheThreadInfo<TTypeToLoad>, TCacheItemType> initCache)
            where TCacheItemType : class
        {
            Tracer.TraceMessage("Initialization of [{0}] cache started", typeof(TCacheItemType).Name, typeof(TTypeToLoad).Name);
            InitCacheThreadInfo<TTypeToLoad> initInfo = null;
            try
            {
                initInfo = threadInfo as InitCacheThreadInfo<TTypeToLoad>;
                if (initInfo == null)
                {
                    throw new ArgumentException("Can't use ThreadInfo parameter as instance of InitCacheThreadInfo class", "ThreadInfo");
                }

                TCacheItemType cacheItem = initInfo.CacheItem as TCacheItemType;
                if (cacheItem == null)
                {
                    throw new ArgumentException("Can't use CacheItem parameter as instance of " + typeof(TCacheItemType).Name + " class", "CacheItem");
                }

                if (initCache == null)
                {
                    throw new ArgumentNullException("InitCache");
                }

                initCache(initInfo, cacheItem);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                Tracer.TraceException(e, EntryType.Error);
            }
            finally
            {
                if (initInfo != null)
                {
                    initInfo.ResetEvent.Set();
                }
            }

            Tracer.TraceMessage("Initialization of [" + typeof(TCacheItemType).Name + "] cache finished", EntryType.SuccessAudit);
        }

        /// <summary>
        /// Double-checked: the unlocked test skips the lock once initialized, and the locked test
        /// stops two callers from both adding items. A null items argument does nothing and leaves
        /// the flag and event unset, while an empty sequence does complete initialization.
        /// </summary>
        protected void InitializeCache(IEnumerable<C> items)
        {
            if (items != null &&
                !_isInitialized)
            {
                lock (_isInitializedLockObject)
                {
                    if (!_isInitialized)
                    {
                        // Items are added before the flag and the event are set, so threads
                        // released by the event find the collection already filled.
                        _collection.AddRange(items);
                        _isInitialized = true;
                        Tracer.TraceMessage("[" + GroupType.ToString() + "] cache was initialized", EntryType.SuccessAudit);
                        _initEvent.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once when initialized; otherwise blocks with no timeout until InitializeCache
        /// sets _initEvent.
        /// </summary>
        internal void WaitInitialization()
        {
            if (!_isInitialized)
            {
                Tracer.TraceMessage("[" + GroupType.ToString() + "] cache isn't initialized yet. Wait for initialization...............", EntryType.SuccessAudit);
                _initEvent.WaitOne();
            }
        }

        #region Read/Write illiteration

        /// <summary>
        /// Each lock wrapper waits for initialization first, so no collection lock is taken while
        /// the cache is still loading; the Exit wrappers wait too, which returns immediately after
        /// their matching Enter.
        /// </summary>
        internal void EnterUpgradeableReadLock()
        {
            WaitInitialization();
            _collection.EnterUpgradeableReadLock();
        }

        internal void ExitUpgradeableReadLock()
        {
            WaitInitialization();
            _collection.ExitUpgradeableReadLock();
        }

        internal void ExecUpgradeableRead(Action action)
        {
            WaitInitialization();
            _collection.ExecUpgradeableRead(action);
        }

        internal P ExecUpgradeableRead<P>(Func<P> func)
        {
            WaitInitialization();
            return _collection.ExecUpgradeableRead(func);
        }

        internal void EnterReadLock()
        {
            WaitInitialization();
            _collection.EnterReadLock();
        }

        internal void ExitReadLock()
        {
            WaitInitialization();
            _collection.ExitReadLock();
        }

        internal void ExecRead(Action action)
        {
            WaitInitialization();
            _collection.ExecRead(action);
        }

        /// <summary>
        /// Does not wait for initialization itself; CacheDump and CacheDumpWithoutContacts call
        /// WaitInitialization before using it.
        /// </summary>
        internal P ExecRead<P>(Func<P> func)
        {
            return _collection.ExecRead(func);
        }

        internal void EnterWriteLock()
        {
            WaitInitialization();
            _collection.EnterWriteLock();
        }

        internal void ExitWriteLock()
        {
            WaitInitialization();
            _collection.ExitWriteLock();
        }

        internal void ExecWrite(Action action)
        {
            WaitInitialization();
            _collection.ExecWrite(action);
        }

        internal P ExecWrite<P>(Func<P> func)
        {
            WaitInitialization();
            return _collection.ExecWrite(func);
        }

        #endregion

        /// <summary>
        /// Doesn't wait, which lets WaitInitialization and InitializeCache name the group in their
        /// trace messages before the cache is ready.
        /// </summary>
        internal DataDictionaryItemType GroupType
        {
            get
            {
                return _collection.GroupType;
            }
        }

        internal int CountItems
        {
            get
            {
                WaitInitialization();
                return _collection.Count;
            }
        }

        internal C[] CacheDump
        {
            get
            {
                WaitInitialization();
                // ToArray runs under the read lock, so the returned array is a snapshot that later
                // adds and removes don't change.
                return ExecRead(() => _collection.ToArray());
            }
        }

        internal C[] CacheDumpWithoutContacts
        {
            get
            {
                WaitInitialization();
                // The array holds whatever Clone<C>(true) returns for each item, all produced
                // while the read lock is held.
                return ExecRead(() => _collection.Select(item => item.Clone<C>(true)).ToArray());
            }
        }

        /// <summary>
        /// Default match is by type and name, and subclasses may override it. It is used by
        /// InsertItemIfAbsent, InsertOrReplaceItem and RemoveItem, but not by ProcessContacts,
        /// which always looks items up by type and name.
        /// </summary>
        protected virtual C FindItem(T collection, C item)
        {
            return collection.FindItem(item.Type, item.Name);
        }

        internal C[] FindItems(DataDictionaryItemType itemsType, string itemName)
        {
            WaitInitialization();
            return _collection.FindItems(itemsType, itemName);
        }

        /// <summary>
        /// Checks under the upgradeable read lock first, so an item that is already present never
        /// takes the write lock. The check is repeated once the write lock is held, so the add
        /// decision is made while writing is exclusive. Returns true only when the item was added.
        /// </summary>
        internal bool InsertItemIfAbsent(C item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            WaitInitialization();

            return _collection.ExecUpgradeableRead(
                () =>
                {
                    if (FindItem(_collection, item) != null)
                    {
                        return false;
                    }

                    return _collection.ExecWrite(
                        () =>
                        {
                            if (FindItem(_collection, item) != null)
                            {
                                return false;
                            }

                            _collection.Add(item);
                            return true;
                        }
                    );
                }
            );
        }

        /// <summary>
        /// Returns true when the item was added as new, false when it replaced a match, and null
        /// when the match could not be removed, in which case nothing is added. With
        /// copyContentData, the new item takes content data from the replaced one after it is
        /// already in the collection, still under the write lock.
        /// </summary>
        internal bool? InsertOrReplaceItem(C item, bool copyContentData = false)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            WaitInitialization();

            return _collection.ExecWrite<bool?>(
                () =>
                {
                    C itemInCache = FindItem(_collection, item);
                    if (itemInCache == null)
                    {
                        _collection.Add(item);

                        Tracer.TraceMessage("[" + item.ToString() + "] item was added to [" + _collection.GroupType.ToString() + "] collection");
                        return true;
                    }

                    if (!_collection.Remove(itemInCache))
                    {
                        Tracer.TraceMessage("[" + item.ToString() + "] item was not removed from [" + _collection.GroupType.ToString() + "] collection", EntryType.Warning);
                        return null;
                    }

                    _collection.Add(item);
                    Tracer.TraceMessage("[" + item.ToString() + "] item was replaced into [" + _collection.GroupType.ToString() + "] collection");

                    if (copyContentData)
                    {
                        item.CopyContentDataFrom(itemInCache);
                    }

                    return false;
                }
            );
        }

        /// <summary>
        /// Returns false when FindItem finds no match or when Remove reports failure; the object
        /// removed is the cached match, not the argument.
        /// </summary>
        internal bool RemoveItem(C item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            WaitInitialization();

            C originalItem = FindItem(_collection, item);
            if (originalItem == null)
            {
                return false;
            }

            return _collection.Remove(originalItem);
        }

        internal void Sort()
        {
            WaitInitialization();
            _collection.Sort();
        }

        #region Contact

        /// <summary>
        /// Wraps the contact in a one-element array so it takes the same path as
        /// AddOrReplaceContacts, with byPrimaryKey and parameter passed through unchanged.
        /// </summary>
        internal void AddOrReplaceContact(DataDictionaryItemType itemType, string itemName, StorageSourceContact contact, bool? byPrimaryKey = null, object parameter = null)
        {
            if (contact == null)
            {
                throw new ArgumentNullException("Contact");
            }

            AddOrReplaceContacts(itemType, itemName, new StorageSourceContact[] { contact }, byPrimaryKey, parameter);
        }

        /// <summary>
        /// contacts is enumerated once by Count() before any lock and again inside the write lock
        /// taken by ProcessContacts. An empty sequence returns without locking or checking that the
        /// item exists.
        /// </summary>
        internal void AddOrReplaceContacts(DataDictionaryItemType itemType, string itemName, IEnumerable<StorageSourceContact> contacts, bool? byPrimaryKey = null, object parameter = null)
        {
            if (contacts == null)
            {
                throw new ArgumentNullException("Contacts");
            }

            if (contacts.Count() > 0)
            {
                ProcessContacts(itemType, itemName, parameter, (contactCollection) =>
                        {
                            foreach (StorageSourceContact contact in contacts)
                            {
                                AddOrReplaceSingleContact(contactCollection, contact, byPrimaryKey);
                            }
                        }
                    );
            }
        }

        /// <summary>
        /// Base behavior ignores byPrimaryKey and appends; AlternateContactSourceCache overrides
        /// this to require it.
        /// </summary>
        protected virtual void AddOrReplaceSingleContact(StorageSourceContactCollection contactCollection, StorageSourceContact contact, bool? byPrimaryKey)
        {
            contactCollection.Add(contact);
        }

        internal void DeleteContact(DataDictionaryItemType itemType, string itemName, StorageSourceContact contact, bool? byPrimaryKey = null, object parameter = null)
        {
            if (contact == null)
            {
                throw new ArgumentNullException("Contact");
            }

            DeleteContacts(itemType, itemName, new StorageSourceContact[] { contact }, byPrimaryKey, parameter);
        }

        /// <summary>
        /// Same shape as AddOrReplaceContacts: empty input is skipped, and otherwise each contact
        /// goes to DeleteSingleContact under one write lock.
        /// </summary>
        internal void DeleteContacts(DataDictionaryItemType itemType, string itemName, IEnumerable<StorageSourceContact> contacts, bool? byPrimaryKey = null, object parameter = null)
        {
            if (contacts == null)
            {
                throw new ArgumentNullException("Contacts");
            }

            if (contacts.Count() > 0)
            {
                ProcessContacts(itemType, itemName, parameter, (contactCollection) =>
                {
                    foreach (StorageSourceContact contact in contacts)
                    {
                        DeleteSingleContact(contactCollection, contact, byPrimaryKey);
                    }
                }
                    );
            }
        }

        protected virtual void DeleteSingleContact(StorageSourceContactCollection contactCollection, StorageSourceContact contact, bool? byPrimaryKey)
        {
            contactCollection.Remove(contact);
        }

        /// <summary>
        /// Runs execItem under the write lock, on the contact collection of the item found by type
        /// and name. It throws from inside the lock on a missing item, an item of the wrong class,
        /// a missing or empty service name, an unknown service or an unhandled type.
        /// </summary>
        private void ProcessContacts(DataDictionaryItemType itemType, string itemName, object parameter, Action<StorageSourceContactCollection> execItem)
        {
            if (execItem == null)
            {
                throw new ArgumentNullException("ExecItem");
            }

            ExecWrite(
                () =>
                {
                    StorageItem item = _collection.FindItem(itemType, itemName);
                    if (item == null)
                    {
                        throw new Exception("Storage item with [" + itemType.ToString() + "] type and [" + itemName + "] name was not found");
                    }

                    switch (itemType)
                    {
                        case DataDictionaryItemType.BlackberryPin:
                        case DataDictionaryItemType.BlackberryEmail:
                        case DataDictionaryItemType.BlackberryCsv:
                        case DataDictionaryItemType.RimBlackBerryTxtFile:
                        case DataDictionaryItemType.RimBlackBerryCsvFile:
                        case DataDictionaryItemType.ActiveDirectory:
                        case DataDictionaryItemType.ActiveDirectoryGroup:
                        case DataDictionaryItemType.ActiveDirectoryContact:
                        case DataDictionaryItemType.ExchangeGAL:
                        case DataDictionaryItemType.ExchangePublicFolder:
                            {
                                // For these types the item must be a
                                // StorageAlternateContactSource, and its own Contacts collection
                                // is the one edited.
                                StorageAlternateContactSource storageItem = item as StorageAlternateContactSource;
                                if (storageItem == null)
                                {
                                    throw new Exception("Cannon convert Storage item with [" + item.Type.ToString() + "] type and [" + item.Name + "] name to Alternate Contact Source");
                                }

                                execItem(storageItem.Contacts);
                            }
                            return;
                        case DataDictionaryItemType.BlackberryServerConnector:
                            {
                                StorageBlackberryServerConnector storageItem = item as StorageBlackberryServerConnector;
                                if (storageItem == null)
                                {
                                    throw new Exception("Cannon convert Storage item with [" + item.Type.ToString() + "] type and [" + item.Name + "] name to Blackberry Server Connector");
                                }

                                // For a server connector, parameter must be a non-empty string
                                // naming the service whose contacts are edited; a parameter that
                                // is not a string counts as missing.
                                string serviceName = parameter as string;
                                if (String.IsNullOrEmpty(serviceName))
                                {
                                    throw new ArgumentException("Parameter should contains Blackberry Service Name", "Parameter");
                                }

                                StorageBlackberryServerService service = storageItem.Servers.FindService(serviceName);
                                if (service == null)
                                {
                                    throw new Exception("[" + serviceName + "] Service of [" + item.Name + "] Blackberry Server was not found");
                                }

                                execItem(service.Contacts);
                            }
                            return;
                    }

                    // Reached only for item types not listed in the switch.
                    throw new Exception("Cannot add or update contact into contacts collection of DataDictionary item with [" + itemType + "] type");
                }
            );
        }

        #endregion
    }
}
