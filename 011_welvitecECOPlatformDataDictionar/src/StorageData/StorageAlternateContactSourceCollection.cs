using System.Collections.Generic;
using Newtonsoft.Json;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    /// <summary>
    /// A JSON-serializable storage for alternate <see cref="ContactSource"/>s 
    /// </summary>
    public sealed class StorageAlternateContactSourceCollection : StorageSourceItemCollection<StorageAlternateContactSource>
    {
        /// <summary>
        ///  JSON Constructor
        /// </summary>
        [JsonConstructor]
        internal StorageAlternateContactSourceCollection() : base (DataDictionaryItemType.AlternatePublicContactSource | DataDictionaryItemType.AlternatePrivateContactSource | DataDictionaryItemType.OutlookExchangeConnector | DataDictionaryItemType.Containter) { }

        /// <summary>
        /// Deserialize an object from JSON
        /// </summary>
        /// <param name="json">The JSON string to deserialize</param>
        internal static IList<StorageAlternateContactSource> FromJSON(string json) 
        {
            // Data is deserialized using custom converters for columns, fields and contacts
            return new List<StorageAlternateContactSource>(JsonConvert.DeserializeObject<List<StorageAlternateContactSource>>(json, new JsonToStorageConverter<StorageColumnCollection, StorageColumn>(), new JsonToStorageConverter<StorageFieldCollection, StorageField>(), new JsonToStorageConverter<StorageSourceContactCollection, StorageSourceContact>()));
        }
    }
}
