/*
 * Converts a storage object to a contract type, which must be a reference type.
 */
namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    public interface IContractConverter
    {
        T ToContract<T>() where T : class;
    }
}
