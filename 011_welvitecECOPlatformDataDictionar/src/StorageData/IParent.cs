/*
 * Exposes the owning storage's item type, name, column collection and trust ranking to code that
 * holds only this interface.
 */
using Contract = welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    internal interface IParent
    {
        Contract.DataDictionaryItemType StorageType { get; }
        string StorageName { get; }
        StorageColumnCollection Columns { get; }
        int StorageTrustRanking { get; }
    }
}
