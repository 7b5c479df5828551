/*
 * Represents one service of a Blackberry server connector: its name, machine, SRPid and version
 * strings, plus its contacts. It is built from the contract type, from JSON or by cloning, and
 * ToContract maps it back. The Contacts setter registers this service as the contacts' parent, and
 * the owning service collection calls SetParent on the service. The IParent members and ToContract
 * go through Parent.Parent, the connector, so they throw until both links are set. Services sort
 * by ServiceName.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using welvitec.Core;
using welvitec.Core.Common;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
	sealed public class StorageBlackberryServerService : Disposable, IDataDictionaryComparable<StorageBlackberryServerService>, IParent
	{
		/// <summary>
		/// Backing field for Contacts. After construction it is never null, because the setter
		/// replaces null with an empty collection.
		/// </summary>
		StorageSourceContactCollection _contacts;
		[JsonConstructor]
		internal StorageBlackberryServerService(string serviceName, string machineName, string srPid, string version, StorageSourceContactCollection contacts)
		{
			this.ServiceName = serviceName;
			this.MachineName = machineName;
			this.SRPid = srPid;
			this.Version = version;
			this.Contacts = contacts;
		}
		public override string ToString()
		{
			return "[" + this.ServiceName + "]: Count contacts = " + this.Contacts.Count.ToString();
		}
		#region override for Disposable
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// Disposes the owned contacts collection. No null check is needed because Contacts
				// is always set.
				Contacts.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion
		#region sorting
		public int CompareTo(object obj)
		{
			return CompareTo(obj as StorageBlackberryServerService);
		}
		public int CompareTo(StorageBlackberryServerService obj)
		{
			if(obj == null)
			{
				// A null argument sorts this instance after it. CompareTo(object) casts with "as",
				// so an object that is not a service also lands here and gets 1.
				return 1;
			}

			return ServiceName.CompareTo(obj.ServiceName);
		}
		#endregion

		#region properties

		#region interface IParent

		[JsonIgnore]
		DataDictionaryItemType IParent.StorageType { get { return Parent.Parent.Type; } }
		[JsonIgnore]
		string IParent.StorageName { get { return Parent.Parent.Name; } }

		[JsonIgnore]
		StorageColumnCollection IParent.Columns { get { return this.Parent.Columns; } }

		[JsonIgnore]
		int IParent.StorageTrustRanking { get { return DataDictionaryContainer.eData.BESsPhoneNumberTrustRanking; } }

		#endregion

		#region contract data

		[JsonProperty]
		public string ServiceName { get; private set; }
		[JsonProperty]
		public string MachineName { get; private set; }
		[JsonProperty]
		public string SRPid { get; private set; }
		[JsonProperty]
		public string Version { get; private set; }

		[JsonProperty(ItemConverterType = typeof(JsonToStorageConverter<StorageSourceContactCollection, StorageSourceContact>))]
		public StorageSourceContactCollection Contacts
		{ get { return _contacts; }
			private set
			{
				// A null argument becomes an empty collection. In either case the contacts are
				// pointed back at this service, which the contacts need to reach their columns.
				_contacts = value != null ? value : new StorageSourceContactCollection();
				_contacts.SetParent(this);
			}
		}
		#endregion

		#region parent

		[JsonIgnore]
		internal StorageBlackberryServerServiceCollection Parent
		{
			get
			{
				if(_parent == null)
				{
					// Throws on a service that no collection has adopted yet, such as a fresh
					// Clone, so IParent lookups and ToContract fail on it.
					throw new ArgumentNullException("GetParent", "Class: " + this.GetType().FullName);
				}

				return _parent;
			}

			private set
			{
				if(value == null)
				{
					throw new ArgumentNullException("SetParent", "Class: " + this.GetType().FullName);
				}

				_parent = value;
			}
		}
		#endregion

		#region  internal mapping

		internal static StorageBlackberryServerService FromContract(BlackberryServerService service)
		{
			if(service == null)
			{
				throw new ArgumentNullException("Service");
			}

			return new StorageBlackberryServerService(service.ServiceName, service.MachineName, service.SRPid, service.Version, StorageSourceContactCollection.FromContract(service.Contacts));
		}
		StorageBlackberryServerServiceCollection _parent;
		internal void SetParent(StorageBlackberryServerServiceCollection parent)
		{
			this.Parent = parent;
		}

		#endregion
		#endregion

		#region public methods

		public StorageBlackberryServerService Clone()
		{
			// Deep-copies the contacts through Contacts.Clone. The copy has no parent until a
			// service collection adds it.
			return new StorageBlackberryServerService(ServiceName, MachineName, SRPid, Version, Contacts.Clone());
		}

		public StorageBlackberryServerService CloneWithoutContacts()
		{
			// Passing null lets the Contacts setter give the copy an empty, parented collection.
			return new StorageBlackberryServerService(ServiceName, MachineName, SRPid, Version, null);
		}

		public BlackberryServerService ToContract()
		{	var _contacts = new List<BlackberryContact>();

			foreach(var _contact in Contacts)
			{
				var _sourceContact = _contact.ToContract();

				// Each contact is re-wrapped as a BlackberryContact tagged with the connector name
				// and this service name. This is why ToContract needs the full parent chain.
				_contacts.Add(new BlackberryContact(_sourceContact.Fields, Parent.Parent.Name, this.ServiceName));
			}

			return new BlackberryServerService(ServiceName, MachineName, SRPid, Version, _contacts.ToArray());
		}
		#endregion
	}
}
