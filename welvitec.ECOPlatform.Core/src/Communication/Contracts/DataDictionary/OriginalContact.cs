namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>A source contact that a merged contact was made from, and the item it belongs to.</summary>
    public class OriginalContact
    {
        public OriginalContact(SourceContact contact, DataDictionaryItemType storageType, string storageName)
        {
            Contact = contact;
            StorageType = storageType;
            StorageName = storageName;
        }

        public SourceContact Contact { get; set; }
        public DataDictionaryItemType StorageType { get; set; }
        public string StorageName { get; set; }
    }
}
