/*
 * Typed collection of merged-contacts storages, tagged with the storageMergedContacts item type;
 * its only constructor is parameterless and marked for Json.NET.
 */
using welvitec.ECOPlatform.DataDictionary.StorageData;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using Newtonsoft.Json;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
	public sealed class StorageMergedContactsCollection : StorageItemCollection<StorageMergedContacts>
	{
		#region Constructor and destructor

		[JsonConstructor]
		internal StorageMergedContactsCollection() : base(DataDictionaryItemType.storageMergedContacts)
		{
		}
		#endregion

	}
}
