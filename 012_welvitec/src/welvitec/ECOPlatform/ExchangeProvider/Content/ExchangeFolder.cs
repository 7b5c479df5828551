/*
 * Holds one folder's name, entry ID, default item type, subfolder flag and item count as they were
 * at construction. Navigation queries are forwarded to the shared IExchangeProvider with the
 * stored entry ID. Stored values never refresh, so a new instance is needed to see changes.
 */
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;

namespace welvitec.ECOPlatform.ExchangeProvider.Content
{
    public class ExchangeFolder
    {
        // copy read-write (.ctor)
        protected readonly IExchangeProvider _exchangeProvider;
        private readonly string _name;
        private readonly string _entryID;
        private readonly string _defaultItemTypeName;
        private readonly bool _hasSubFolders;
        private readonly int _countItems;



        public ExchangeFolder(IExchangeProvider exchangeProvider, string name, string entryID, string defaultItemTypeName, bool hasSubFolders, int countItems)
        {
            _exchangeProvider = exchangeProvider;
            _name = name;
            _entryID = entryID;
            _defaultItemTypeName = defaultItemTypeName;
            _hasSubFolders = hasSubFolders;
            _countItems = countItems;
        }




        public string Name { get { return _name; } }

        public string EntryID { get { return _entryID; } }

        public string DefaultItemTypeName { get { return _defaultItemTypeName; } }

        public bool HasSubFolders { get { return _hasSubFolders; } }

        public int CountItems { get { return _countItems; } }


        /// <summary>
        /// Unlike the members above, this is read from the provider on every access.
        /// </summary>
        public ExchangeStoreType StoreType { get { return _exchangeProvider.StoreType; } }




        public ExchangeFolder[] GetSubFolders()
        {
            // When HasSubFolders was false at construction, an empty array is returned without
            // asking the provider.
            return (HasSubFolders) ? _exchangeProvider.GetFolderSubFolders(EntryID) : new ExchangeFolder[0];
        }
        
        public string GetFolderPath()
        {
            return _exchangeProvider.GetFolderPath(EntryID);
        }

        public string GetOwner()
        {
            // Returns the provider's current user rather than a per-folder value, so every folder
            // from one provider reports the same address.
            return _exchangeProvider.CurrentUser.SMTPAddress;

        }
    }
}
