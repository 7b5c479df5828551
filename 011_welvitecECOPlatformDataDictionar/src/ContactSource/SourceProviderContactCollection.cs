/*
 * Keeps a source's contacts in a fixed list copied at construction. It can be indexed and
 * enumerated, and it converts the whole list to storage contacts in one call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using welvitec.ECOPlatform.DataDictionary.StorageData;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    /// <summary>
    /// The contacts a source gave, read once.
    /// </summary>
    public class SourceProviderContactCollection : IReadOnlyList<SourceProviderContact>
    {
        /// <summary>
        /// Filled once by the constructor; no member adds or removes contacts.
        /// </summary>
        private readonly List<SourceProviderContact> _contacts;

        public SourceProviderContactCollection(IEnumerable<SourceProviderContact> contacts)
        {
            _contacts = new List<SourceProviderContact>(contacts);
        }

        public int Count
        {
            get { return _contacts.Count; }
        }

        public SourceProviderContact this[int index]
        {
            get { return _contacts[index]; }
        }

        public StorageSourceContactCollection ToStorageSourceContacts(StorageColumnCollection storageColumns, SourceProviderColumnCollection providerColumns)
        {
            // Maps every contact through ToStorageSourceContact with the same storage and provider
            // columns, keeping the source order.
            return new StorageSourceContactCollection(_contacts.Select(contact => contact.ToStorageSourceContact(storageColumns, providerColumns)));
        }

        public IEnumerator<SourceProviderContact> GetEnumerator()
        {
            return _contacts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
