/*
 * Holds a connector's services and keeps each service's back-reference to this collection. The
 * constructor that takes items, Add and AddRange all call SetParent on what they insert. Parent
 * and Columns delegate to the owning connector, which must have called SetParent first.
 * FromContract treats a null array as empty. Clone and CloneWithoutContacts build new collections
 * whose items point at the new collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
	public sealed class StorageBlackberryServerServiceCollection : DataDictionaryBaseCollection<StorageBlackberryServerService>
	{
		[JsonConstructor]
		internal StorageBlackberryServerServiceCollection() { }
		internal StorageBlackberryServerServiceCollection(IEnumerable<StorageBlackberryServerService> collection) : base(collection)
		{
			// Iterates over the stored items rather than the argument, so a lazy sequence passed
			// to the base is not enumerated a second time.
			foreach(var _item in this)
			{
				_item.SetParent(this);
			}
		}

		#region override for DataDictionaryBaseCollection

		internal override void Add(StorageBlackberryServerService item)
		{
			// The insert and the parent link are both done inside one write-lock section.
			this.EnterWriteLock();
			try
			{
				base.Add(item);
				item.SetParent(this);
			}
			finally
			{
				this.ExitWriteLock();
			}
		}
		internal override void AddRange(IEnumerable<StorageBlackberryServerService> collection)
		{
			this.EnterWriteLock();
			try
			{	var _array = collection.ToArray();

				base.AddRange(_array);

				foreach(var _item in _array)
				{
					_item.SetParent(this);
				}
			}
			finally
			{
				this.ExitWriteLock();
			}
		}
		#endregion

		#region type: internal mapping

		[JsonIgnore]
		internal StorageBlackberryServerConnector Parent
		{
			get
			{
				if(_parent == null)
				{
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

		[JsonIgnore]
		internal StorageColumnCollection Columns { get { return this.Parent.Columns; } }

		internal static StorageBlackberryServerServiceCollection FromContract(BlackberryServerService[] services)
		{
			if(services == null)
			{
				// A null contract array gives an empty collection rather than an exception.
				return new StorageBlackberryServerServiceCollection();
			}

			return new StorageBlackberryServerServiceCollection(services.Select(item => StorageBlackberryServerService.FromContract(item))); 
		}
		#endregion

		internal StorageBlackberryServerService FindService(string serviceName)
		{
			if(String.IsNullOrEmpty(serviceName))
			{
				// A null or empty name throws instead of returning null.
				throw new ArgumentNullException("ServiceName");
			}

			return this.ExecRead<StorageBlackberryServerService>(delegate()
			{
				// This uses ==, so unlike GetContacts the match is case-sensitive: "Svc" does not
				// find "svc". The result is null when nothing matches.
				return this.FirstOrDefault(item => item.ServiceName == serviceName);
			});
		}

		StorageBlackberryServerConnector _parent;
		internal void SetParent(StorageBlackberryServerConnector parent)
		{
			this.Parent = parent;
		}

		public StorageBlackberryServerServiceCollection Clone()
		{
			return new StorageBlackberryServerServiceCollection(this.Select(item=> item.Clone()));
		}

		public StorageBlackberryServerServiceCollection CloneWithoutContacts()
		{
			return new StorageBlackberryServerServiceCollection(this.Select(item=> item.CloneWithoutContacts()));
		}

		public BlackberryServerService[] ToContract()
		{
			// Each service's ToContract reads the connector name, so this collection must have a
			// parent.
			return this.Select(item=> item.ToContract()).ToArray(); 
		}
	}
}
