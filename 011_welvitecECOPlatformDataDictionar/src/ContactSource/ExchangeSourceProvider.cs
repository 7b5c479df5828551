/*
 * Reads one Exchange folder's contacts through an ExchangeSource that it creates and disposes only
 * on an explicit Dispose. Columns come from the data dictionary by provider and source type.
 * Contacts, the count and single-contact lookups go to the folder by its entry ID. A lookup builds
 * an array of field filters from the entry ID and any named restrictions and takes the first
 * match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.DataDictionary.Database;
using welvitec.ECOPlatform.DataDictionary.Exchange;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    /// <summary>
    /// The contacts of one Exchange folder, read through its own ExchangeSource.
    /// </summary>
    public class ExchangeSourceProvider : ContactSourceProviderBase
    {
        private readonly ExchangeSource _exchangeSource;
        private readonly string _folderEntryID;
        private readonly ExchangeSourceType _exchangeSourceType;

        internal ExchangeSourceProvider(string sourceName, Action<int> setCompletion, int minCompletion, int maxCompletion, string[] specificColumns,
                                        string userName, string serverName, ExchangeStoreType storeType, string folderEntryID,
                                        ExchangeSourceType exchangeSourceType)
            : base(sourceName, ContactSourceProviderType.Exchange, setCompletion, minCompletion, maxCompletion, specificColumns)
        {
            // Each provider creates its own ExchangeSource. GetExchangeSource hands out this same
            // instance, and it is disposed together with this provider.
            _exchangeSource = new ExchangeSource(userName, serverName, storeType);
            _folderEntryID = folderEntryID;
            _exchangeSourceType = exchangeSourceType;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _exchangeSource.Dispose();
            base.Dispose(disposing);
        }

        internal ExchangeSource GetExchangeSource()
        {
            return _exchangeSource;
        }

        /// <summary>
        /// The folder's path, or "#ERROR#" when it can't be read.
        /// </summary>
        public string FolderPath
        {
            get
            {
                try
                {
                    return _exchangeSource.GetFolderPath(_folderEntryID);
                }
                catch (Exception)
                {
                    // Any exception from the lookup is swallowed and replaced by this marker, so
                    // callers compare against the string instead of catching.
                    return "#ERROR#";
                }
            }
        }

        protected override IEnumerable<SourceProviderColumn> LoadColumns()
        {
            return DataDictionaryContainer.Instance.GetColumnsByType(_exchangeSource.ProviderType, _exchangeSourceType);
        }

        protected override IEnumerable<SourceProviderContact> LoadContacts()
        {
            return _exchangeSource.GetFolderContacts(_folderEntryID, _exchangeSourceType);
        }

        protected override int GetContactsCount()
        {
            return _exchangeSource.GetFolderContactsCount(_folderEntryID);
        }

        internal override SourceProviderContact GetContactByUID(string uniqueID, IDictionary<string, string> restrictions = null)
        {
            var filter = new List<ExchangeFieldValue>();
            // A null or empty uniqueID adds no EntryID filter, so the lookup then rests on the
            // restrictions alone.
            if (!string.IsNullOrEmpty(uniqueID))
                filter.Add(new ExchangeFieldValue(ExchangeField.EntryID, uniqueID));
            if (restrictions != null)
                filter.AddRange(restrictions.Select(item => DataDictionaryContainer.Instance.GetColumnByName(item.Key).ToExchangeFieldValue(item.Value)));
            // FirstOrDefault gives null when no contact matches, instead of throwing.
            return _exchangeSource.GetFolderContacts(_folderEntryID, _exchangeSourceType, filter.ToArray()).FirstOrDefault();
        }
    }
}
