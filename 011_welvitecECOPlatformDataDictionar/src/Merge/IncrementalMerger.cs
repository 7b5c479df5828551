/*
 * Translates between storage contacts and the merge engine. Each StorageSourceContact becomes a
 * MergingContact for InternalMerger. Each MergedContact group that InternalMerger returns becomes
 * a StorageMergedContact built against the merged column collection from DataDictionaryContainer.
 * Building one picks a single value per column, favouring lower TrustRanking, adds columns the
 * collection lacks, and keeps a re-indexed copy of every source contact.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.StorageData;

namespace welvitec.ECOPlatform.DataDictionary.Merge
{
    internal class IncrementalMerger
    {
        private readonly InternalMerger _merger = new InternalMerger();

        public RemovedAdded<StorageMergedContact> AddSourceContact(StorageSourceContact sourceContact)
        {
            // Index is 0 here; InternalMerger never reads it and matches contacts by their emails
            // and by storage type and name.
            var mergingContact = new MergingContact(0, sourceContact.Fields, sourceContact.TrustRanking, sourceContact.Columns, sourceContact.StorageName,
                                                    sourceContact.StorageType);

            var removedAdded = _merger.AddMergingContact(mergingContact);

            return new RemovedAdded<StorageMergedContact>(removedAdded.Removed.Select(MakeMergedContact), removedAdded.Added.Select(MakeMergedContact));
        }

        public RemovedAdded<StorageMergedContact> RemoveSourceContact(StorageSourceContact sourceContact)
        {
            // This is a freshly built MergingContact, so InternalMerger has to find the stored one
            // by EqualsByEmailsAndStorage rather than by reference.
            var mergingContact = new MergingContact(0, sourceContact.Fields, sourceContact.TrustRanking, sourceContact.Columns, sourceContact.StorageName,
                                                    sourceContact.StorageType);

            var removedAdded = _merger.RemoveMergingContact(mergingContact);

            return new RemovedAdded<StorageMergedContact>(removedAdded.Removed.Select(MakeMergedContact), removedAdded.Added.Select(MakeMergedContact));
        }

        public IEnumerable<StorageMergedContact> GetMergedContacts()
        {
            return _merger.GetMergedContacts().Select(MakeMergedContact);
        }

        internal StorageMergedContact MakeMergedContact(MergedContact merged)
        {
            // The next free custom column index is read into a local and passed by ref, so the
            // overload can advance it once for each custom column it adds.
            var customIndex = DataDictionaryContainer.Instance.GetMergedContactsColumns().NextCustomColumnIndex;
            return MakeMergedContact(merged.ID,
                                     merged.SourceContacts,
                                     DataDictionaryContainer.Instance.GetMergedContactsColumns(),
                                     ref customIndex);
        }

        internal StorageMergedContact MakeMergedContact(string id, IEnumerable<MergingContact> mergingContacts, StorageColumnCollection mergedColumns, ref long userColumnIndex)
        {
            var resultFieldsHtable = new Hashtable();
            var originals = new StorageOriginalContactCollection();
            // Ascending TrustRanking combined with the ContainsKey check below means the first
            // contact in this order to fill a column keeps its value; for example, if rankings 1
            // and 5 both fill email1, the value from ranking 1 is kept.
            foreach (var contact in mergingContacts.OrderBy(c => c.TrustRanking))
            {
                foreach (var field in contact.Fields)
                {
                    try
                    {
                        // Columns are matched by the source column's name, so the same name coming
                        // from different storages lands in one merged column, and a column added
                        // below is found by later contacts.
                        var index = mergedColumns.IndexOf(contact.Columns[field.Index].Name);
                        if (!index.HasValue)
                        {
                            // Custom fields, at or above FirstCustomStorageColumnIndex, get the
                            // next user index: with userColumnIndex at 500 the new column is 500
                            // and 501 is left for the next one. Standard fields keep their own
                            // index.
                            var columIndex = field.Index >= DataDictionaryContainer.eData.FirstCustomStorageColumnIndex
                                                                                     ? userColumnIndex++
                                                                                     : field.Index;
                            index = columIndex;
                            var column = new StorageColumn(index.Value, contact.Columns[field.Index].Name);
                            mergedColumns.Add(column);
                        }

                        if (!resultFieldsHtable.ContainsKey(index.Value))
                        {
                            resultFieldsHtable.Add(index.Value, field.Value);
                        }
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                        // Thread aborts are rethrown unchanged; any other failure is wrapped with
                        // the field, the storage, and the contact's full field and column lists.
                        throw;
                    }
                    catch (System.Exception ex)
                    {
                        throw new System.Exception(string.Format("Can't process [{0}{{{1}}}] field of Source Contact from [{2}] Storage of [{3}] type (Fields=[{4}], Columns=[{5}])",
                                                                 field.Index, field.Value, contact.StorageName, contact.StorageType,
                                                                 string.Join(",", contact.Fields.Select(item => string.Format("{0}{{{1}}}", (object)item.Index, item.Value))),
                                                                 string.Join(",", contact.Columns.Select(item => string.Format("{0}{{{1}}}", (object)item.Index, item.Name)))), ex);
                    }
                }
                var origin = new StorageOriginalContact(new StorageSourceContact(contact.Fields.Clone()), contact.StorageType, contact.StorageName);
                // This runs after the field loop, so every column this contact uses already exists
                // in mergedColumns when its cloned fields are re-indexed.
                origin.SourceContact.ReplaceFieldIndexes(mergedColumns, contact.Columns, contact.StorageName);
                originals.Add(origin);
            }
            var storageMergedContact = new StorageMergedContact(resultFieldsHtable.ToStorageFieldCollection(), originals, id);
            return storageMergedContact;
        }
    }
}
