/*
 * Keeps the ordered trust ranking of alternate contact sources, rebuilding it from the exchange
 * mail configuration and writing changes back to that configuration's source list. FillCollection
 * builds the list in a fixed order: the master contact repository entry, then one entry per
 * configured source indexed from the custom first index by position, then Active Directory unless
 * a source already carries that exact name. Add, Update and Remove prepare a changed list under
 * the upgradeable read and write locks, persist the non-virtual names through Save, and call
 * FillCollection so indexes are re-derived from the saved order. The inherited generic mutators
 * throw, so changes go only through these name-based methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welvitec.Core.Diagnostics;
using welvitec.Core.Common;

namespace welvitec.ECOPlatform.DataDictionary.Exchange
{
    public sealed class AcsTrustRankingCollection : DataDictionaryBaseCollection<AcsTrustRanking>
    {
        private const string errUsingMethodMessage = "Using of this method is impossible";

        /// <summary>
        /// Source list read by FillCollection and replaced by Save; every change to the order goes
        /// through it and is read back.
        /// </summary>
        private readonly ExchangeMailMCR _configMCR;
        
        /// <summary>
        /// The list is filled during construction, so an error while reading the configuration
        /// leaves the constructor; the trace shows each entry as name&lt;index=not-virtual&gt;.
        /// </summary>
        internal AcsTrustRankingCollection(ExchangeMailMCR configMCR)
        {
            _configMCR = configMCR;

            FillCollection();

            Tracer.TraceMessage("Trust Ranking Order was read: " +
                String.Join(", ", this.Select(item => item.Name + "<" + item.Index.ToString() + "=" + (!item.IsVirtual).ToString() + ">")),
                EntryType.Message40);
        }

        /// <summary>
        /// Each inherited mutator throws, which leaves the name-based Add, Update and Remove below
        /// as the only ways to change the order and keep the configuration in step.
        /// </summary>
        internal override void Add(AcsTrustRanking item)
        {
            throw new InvalidOperationException(errUsingMethodMessage);
        }

        internal override void AddRange(IEnumerable<AcsTrustRanking> collection)
        {
            throw new InvalidOperationException(errUsingMethodMessage);
        }

        internal override Boolean Remove(AcsTrustRanking item)
        {
            throw new InvalidOperationException(errUsingMethodMessage);
        }

        internal override void Replace(IEnumerable<AcsTrustRanking> newCollection)
        {
            throw new InvalidOperationException(errUsingMethodMessage);
        }

        internal override void Clear()
        {
            throw new InvalidOperationException(errUsingMethodMessage);
        }

        internal override void Sort()
        {
            throw new InvalidOperationException(errUsingMethodMessage);
        }
        
        /// <summary>
        /// Lookup ignores case, returns the first match, and returns null when no entry has the
        /// name.
        /// </summary>
        public AcsTrustRanking this[String acsName]
        {
            get
            {
                return this.FirstOrDefault(item => String.Compare(item.Name, acsName, true) == 0);
            }
        }

        /// <summary>
        /// Uses the last non-virtual entry in list order. With none, or with one ranked below the
        /// custom range, the result is the custom first index; otherwise it is one past that entry,
        /// so persisted entries at F and F+1 give F+2.
        /// </summary>
        private Int32 GetNextTrustRankingIndex(IEnumerable<AcsTrustRanking> collection)
        {
            var lastPhysics = collection.Where(item => !item.IsVirtual).LastOrDefault();

            if (lastPhysics == null)
                return DataDictionaryContainer.eData.TrustRankingCustomACSsFirstIndex;

            else if (lastPhysics.Index < DataDictionaryContainer.eData.TrustRankingCustomACSsFirstIndex)
                return DataDictionaryContainer.eData.TrustRankingCustomACSsFirstIndex;

            else
                return lastPhysics.Index + 1;
        }

        /// <summary>
        /// Builds the whole list from configuration and swaps it in under the write lock; an error
        /// is held until the lock is released and then rethrown.
        /// </summary>
        private void FillCollection()
        {
            Exception initError = null;

            this.EnterWriteLock();

            try
            {
                var newCollection = new List<AcsTrustRanking>();

                //  MasterContactRepository ACS
                newCollection.Add(new AcsTrustRanking(
                    DataDictionaryContainer.eData.MasterContactRepositoryMailSubject,
                    DataDictionaryContainer.eData.MasterContactRepositoryTrustRanking,
                    true));

                //  Read from MCR configuration
                for (Int32 i = 0; i < _configMCR.AlternateContactSourceList.Length; i++)
                {
                    // Configured sources are ranked by position: the i-th name gets the custom
                    // first index plus i, so reordering the saved names is what changes their
                    // rankings.
                    newCollection.Add(new AcsTrustRanking(
                        _configMCR.AlternateContactSourceList[i],
                        DataDictionaryContainer.eData.TrustRankingCustomACSsFirstIndex + i,
                        false));
                }

                //  Add Active Directory
                if (newCollection.FirstOrDefault(item => String.Compare(item.Name,
                    DataDictionaryContainer.eData.ActiveDirectorySourceName) == 0) == null)
                {
                    // Active Directory is appended only when no entry has exactly its name; this
                    // comparison is case-sensitive, unlike the indexer, and the index follows the
                    // last non-virtual entry.
                    newCollection.Add(new AcsTrustRanking(
                        DataDictionaryContainer.eData.ActiveDirectorySourceName,
                        GetNextTrustRankingIndex(newCollection),
                        true));
                }

                //  Check dublicated
                var normalizedCollection = new List<AcsTrustRanking>();
                // Contains uses AcsTrustRanking equality, so the first of several equal entries is
                // kept and each later one is dropped with a warning.
                foreach (var item in newCollection)
                {
                    if (!normalizedCollection.Contains(item))
                        normalizedCollection.Add(item);

                    else
                        Tracer.TraceMessage("Dublicated trust ranking of [" + item.Name + "] ACS was removed from ACS Trust Ranking list",
                            EntryType.Warning30);
                }

                //  Normalize
                if (newCollection.Count != normalizedCollection.Count)
                {
                    // A shorter normalized list means entries were dropped, so the order that
                    // remains is traced.
                    Tracer.TraceMessage("Order of Alternate Contact Sources was normalized: " +
                    String.Join(", ", normalizedCollection.Select(item => item.Name)), EntryType.Warning30);
                }

                //  Initilize collection
                base.Clear();
                // The base Clear and AddRange are called directly because this class's overrides
                // throw.
                base.AddRange(normalizedCollection);
            }
            catch (Exception error)
            {
                initError = error;
            }
            finally
            {
                this.ExitWriteLock();
            }

            if (initError != null)
                throw initError;
        }

        /// <summary>
        /// Writes only the non-virtual names, in list order, into the configuration; that order
        /// becomes the ranking on the next FillCollection.
        /// </summary>
        private void Save(IEnumerable<AcsTrustRanking> collection)
        {
            this.ExecWrite(() =>
                {
                    _configMCR.AlternateContactSourceList =
                        collection.Where(item => !item.IsVirtual).Select(item => item.Name).ToArray();
                });
        }

        /// <summary>
        /// Returns -1 when the name is already present (ignoring case); otherwise returns the index
        /// given to the new source, which is built with the same flag as configured sources, saved,
        /// and followed by a rebuild from configuration.
        /// </summary>
        internal Int32 Add(String acsName)
        {
            Int32 result = -1;
            Exception operationError = null;

            this.EnterUpgradeableReadLock();

            try
            {
                //  If ACS exists in the order
                if (this[acsName] != null)
                {
                    Tracer.TraceMessage("Cannot add [" + acsName +
                        "] ACS to trust ranking order because it is present in the order", EntryType.Warning30);

                    // Returning inside the try still runs the finally, so the upgradeable lock is
                    // released.
                    return result;
                }

                Exception writeError = null;

                // FillCollection below enters the write lock again while this one is still held.
                this.EnterWriteLock();

                try
                {
                    // Active Directory is virtual, so the new source takes the index after the last
                    // persisted entry. It is saved ahead of Active Directory, which the refill re-adds
                    // last.
                    result = GetNextTrustRankingIndex(this);
                    base.Add(new AcsTrustRanking(acsName, result, false));

                    // For example, with configured sources at F and F+1 the result is F+2, and
                    // after the refill the new name is third in the saved list, so it again gets
                    // F+2.
                    Save(this);
                    FillCollection();
                }
                catch (Exception error)
                {
                    writeError = error;
                }
                finally
                {
                    this.ExitWriteLock();
                }

                // Write errors are passed to the outer catch so the upgradeable lock is released
                // before they leave the method.
                if (writeError != null)
                    throw writeError;
            }
            catch (Exception error)
            {
                operationError = error;
            }
            finally
            {
                this.ExitUpgradeableReadLock();
            }

            if (operationError != null)
                throw operationError;

            return result;
        }

        /// <summary>
        /// Moves a source by reordering names and letting FillCollection renumber them; the master
        /// repository entry, unknown names and an unchanged index are refused with a trace and no
        /// error.
        /// </summary>
        internal void Update(String acsName, Int32 newIndex)
        {
            Exception operationError = null;
            
            this.EnterUpgradeableReadLock();

            try
            {
                if (String.Compare(acsName, DataDictionaryContainer.eData.MasterContactRepositoryMailSubject, true) == 0)
                {
                    Tracer.TraceMessage("Trust Ranking of [" + DataDictionaryContainer.eData.MasterContactRepositoryMailSubject +
                        "] ACS cannot be changed", EntryType.Warning30);

                    return;
                }
                
                //  Get item
                var oldItem = this[acsName];

                //  If item was not found
                if (oldItem == null)
                {
                    Tracer.TraceMessage("Cannot change Trust Ranking of [" + acsName +
                        "] ACS because it was not found in the order", EntryType.Warning30);
                    
                    return;
                }

                //  if item has same index
                else if (oldItem.Index == newIndex)
                {
                    Tracer.TraceMessage("[" + acsName + "] ACS has " + newIndex.ToString() + " trust ranking already", EntryType.Message40);
                    return;
                }

                //  if item index in exchanging range
                Int32 exchangingItemIndex;
                // The requested index is clamped between the custom first index and the last
                // entry's index; if clamping lands on the current index, nothing changes.
                if (newIndex < DataDictionaryContainer.eData.TrustRankingCustomACSsFirstIndex)
                    exchangingItemIndex = DataDictionaryContainer.eData.TrustRankingCustomACSsFirstIndex;

                else if (newIndex > this.Last().Index)
                     exchangingItemIndex = this.Last().Index;

                else exchangingItemIndex = newIndex;

                if (exchangingItemIndex == oldItem.Index)
                    return;

                //  Exchangin index
                var newCollection = new List<AcsTrustRanking>();

                // The moved entry leaves its place and is reinserted beside the entry holding the
                // target index: after it when moving down the order, before it when moving up.
                // With A at F, B at F+1 and C at F+2, moving A to F+2 gives B, C, A, and moving C
                // to F gives C, A, B.
                foreach (var item in this)
                    if (item.Name != oldItem.Name)

                        if (item.Index != exchangingItemIndex)
                            newCollection.Add(item);

                        else
                        {
                            if (exchangingItemIndex > oldItem.Index)
                            {
                                newCollection.Add(item);
                                newCollection.Add(oldItem);
                            }

                            else
                            {
                                newCollection.Add(oldItem);
                                newCollection.Add(item);
                            }
                        }
                
                //  Assembly new collection
                Exception writeError = null;

                this.EnterWriteLock();

                try
                {
                    // Only the new order is saved; FillCollection then assigns indexes from
                    // position.
                    Save(newCollection);
                    FillCollection();
                }
                catch (Exception error)
                {
                    writeError = error;
                }
                finally
                {
                    this.ExitWriteLock();
                }

                if (writeError != null)
                    throw writeError;
            }
            catch (Exception error)
            {
                operationError = error;
            }
            finally
            {
                this.ExitUpgradeableReadLock();
            }

            if (operationError != null)
                throw operationError;
        }

        /// <summary>
        /// Refuses the master repository and Active Directory entries (ignoring case) and unknown
        /// names with a trace; otherwise removes the entry, saves, and rebuilds, so later sources
        /// move up one index.
        /// </summary>
        internal void Remove(String acsName)
        {
            Exception operationError = null;

            this.EnterUpgradeableReadLock();

            try
            {
                //  If it is MCR
                if (String.Compare(acsName, DataDictionaryContainer.eData.MasterContactRepositoryMailSubject, true) == 0)
                {
                    Tracer.TraceMessage("[" + DataDictionaryContainer.eData.MasterContactRepositoryMailSubject +
                        "] ACS cannot be removed from ACS trust ranking order", EntryType.Warning30);

                    return;
                }

                //  if it is Active Directory
                if (String.Compare(acsName, DataDictionaryContainer.eData.ActiveDirectorySourceName, true) == 0)
                {
                    Tracer.TraceMessage("[" + DataDictionaryContainer.eData.ActiveDirectorySourceName +
                        "] ACS cannot be removed from ACS trust ranking order", EntryType.Warning30);
                    
                    return;
                }
                
                //  Get item
                var oldItem = this[acsName];

                //  If item was not found
                if (oldItem == null)
                {
                    Tracer.TraceMessage("Cannot remove [" + acsName +
                        "] ACS from trust ranking order because it was not found in the order", EntryType.Warning30);
                    
                    return;
                }
                
                //  Assembly new collection
                Exception writeError = null;

                this.EnterWriteLock();

                try
                {
                    // The base Remove is used because this class's override throws.
                    base.Remove(oldItem);

                    Save(this);
                    FillCollection();
                }
                catch (Exception error)
                {
                    writeError = error;
                }
                finally
                {
                    this.ExitWriteLock();
                }

                if (writeError != null)
                    throw writeError;
            }
            catch (Exception error)
            {
                operationError = error;
            }
            finally
            {
                this.ExitUpgradeableReadLock();
            }

            if (operationError != null)
                throw operationError;
        }

        /// <summary>
        /// Persists the current order without rebuilding the list.
        /// </summary>
        internal void Save()
        {
            Save(this);
        }

        /// <summary>
        /// Returns the entries Save would persist, in ranking order.
        /// </summary>
        internal AcsTrustRanking[] GetCustomAcsArray()
        {
            return this.Where(item => !item.IsVirtual).ToArray();
        }
    }
}
