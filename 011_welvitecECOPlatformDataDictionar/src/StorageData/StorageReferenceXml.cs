/*
 * Abstract base for reference-XML storages, which keep a flat StorageSourceContactCollection
 * rather than merged contacts. The Contacts setter replaces null with an empty collection and
 * makes this storage its parent, so source contacts resolve their columns through it. Content
 * copies run inside ExecWrite and swap in a clone of the other storage's contacts.
 */
using System;
using System.Collections.Generic;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using Contract = welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.Core;
using Newtonsoft.Json;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
	public abstract class StorageReferenceXml : StorageItem, IParent
	{
		#region Private and Protected member variables
		private StorageSourceContactCollection _contacts;
		#endregion

		#region Constructor and destructor

		internal StorageReferenceXml(DataDictionaryItemType type, string name,
			StorageColumnCollection columns, StorageSourceContactCollection contacts) :
			base(type, name, columns)
		{
			Contacts = contacts;
		}
		#endregion

		#region Override base's methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Contacts.Dispose();

			base.Dispose(disposing);
		}

		internal override IEnumerable<StorageSourceContact> GetAllSourceContacts()
		{
			// Returns the live contact collection itself, not a copy, so callers see later changes
			// to it.
			return Contacts;
		}

		protected override void SortContacts(PortalContactsSearchOrder sortOrder)
		{
			Contacts.Sort(sortOrder);
		}
		#endregion

		#region Internal storage methods

		internal override void CopyContentDataFrom<T>(T storageItem)
		{
			// Any StorageReferenceXml subclass is accepted as the source.
			if (!(storageItem is StorageReferenceXml))
				throw new ArgumentException("[" + typeof(T).FullName + "] is invalid type", "T");

			ExecWrite(() =>
				{
					base.CopyContentDataFrom<T>(storageItem);

					StorageReferenceXml storageReferenceXml = storageItem as StorageReferenceXml;
					if (storageReferenceXml == null)
						throw new ArgumentNullException("Item");

					// Cloned so the two storages never share contact objects; the existing
					// collection object, and with it its parent link, is kept.
					Contacts.Replace(storageReferenceXml.Contacts.Clone());
				});
		}
		#endregion

		#region Interface's IParent implementation

		DataDictionaryItemType IParent.StorageType
		{
			get { return Type; }
		}
		string IParent.StorageName
		{
			get { return Name; }
		}
		StorageColumnCollection IParent.Columns
		{
			get { return Columns; }
		}
		int IParent.StorageTrustRanking
		{
			// Always throws, whatever the storage holds.
			get { throw new Exception("Trust Ranking cannot be determined for Reference XML Storage"); }
		}

		#endregion

		#region Public and internal properties

		public StorageSourceContactCollection Contacts
		{
			get { return _contacts; }
			private set
			{
				_contacts = value ?? new StorageSourceContactCollection();
				_contacts.SetParent(this);
			}
		}

		#endregion
	}
}
