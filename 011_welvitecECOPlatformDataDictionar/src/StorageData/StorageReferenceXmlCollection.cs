/*
 * Typed collection of reference-XML storages, tagged with the storageReferenceXml item type; it
 * can start empty or from an existing sequence of storages handed to the base constructor.
 */
using System.Collections.Generic;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using Contract = welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using Newtonsoft.Json;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
	public class StorageReferenceXmlCollection : StorageItemCollection<StorageReferenceXml>
	{
		#region Constructer and Destructors

		internal StorageReferenceXmlCollection() : base(DataDictionaryItemType.storageReferenceXml)
		{
		}

		internal StorageReferenceXmlCollection(IEnumerable<StorageReferenceXml> collection) : base(collection, DataDictionaryItemType.storageReferenceXml)
		{
		}
		#endregion
	}
}
