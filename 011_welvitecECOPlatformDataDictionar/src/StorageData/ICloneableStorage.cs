/*
 * Copies a storage item, with the option of leaving out its contacts.
 */
namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    public interface ICloneableStorage
    {
        StorageItem Clone(bool withoutContacts);
    }
}
