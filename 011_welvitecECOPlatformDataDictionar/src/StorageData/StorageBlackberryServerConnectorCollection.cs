/*
 * Holds a storage's Blackberry server connectors and rebuilds them from JSON. Json.NET is given
 * one converter for each nested collection type: columns, fields, contacts, services and string
 * lists. GetContacts looks up a connector and then one of its services, both by case-insensitive
 * name. It returns that service's contacts in a new list, or an empty list when either lookup
 * finds nothing.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
	sealed public class StorageBlackberryServerConnectorCollection : StorageSourceItemCollection<StorageBlackberryServerConnector>
	{
		[JsonConstructor]
		internal StorageBlackberryServerConnectorCollection()
			: base(DataDictionaryItemType.BlackberryServerConnector) { }

		internal static IList<StorageBlackberryServerConnector> FromJSON(string json)
		{	IList<StorageBlackberryServerConnector> _collection;

			// The deserialized list is copied into a new List, and that copy is what callers
			// receive.
			_collection = new List<StorageBlackberryServerConnector>(JsonConvert.DeserializeObject<List<StorageBlackberryServerConnector>>(json,
				new JsonConverter[] {
					new JsonToStorageConverter<StorageColumnCollection, StorageColumn>(),
					new JsonToStorageConverter<StorageFieldCollection, StorageField>(),
					new JsonToStorageConverter<StorageSourceContactCollection, StorageSourceContact>(),
					new JsonToStorageConverter<StorageBlackberryServerServiceCollection, StorageBlackberryServerService>(),
					new JsonToStorageConverter<StorageStringCollection, string>()
				}));

			return _collection;
		}

		public IEnumerable<StorageSourceContact> GetContacts(string connectorName, string serviceName)
		{	var _contacts = new List<StorageSourceContact>();

			// Passing true makes the compare ignore case, so "bes1" finds a connector named
			// "BES1". If names repeat, the first one wins.
			var _connector = this.FirstOrDefault(item=> string.Compare(item.Name, connectorName, true) == 0);

			if(_connector != null)
			{	var _service = _connector.Servers.FirstOrDefault(item => string.Compare(item.ServiceName, serviceName, true) == 0);

				if(_service != null)
				{
					_contacts.AddRange(_service.Contacts);
				}
			}

			return _contacts;
		}
	}
}
