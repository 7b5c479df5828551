/*
 * Represents the merged-contacts storage: a StorageItem of type storageMergedContacts, named from
 * DataDictionaryContainer.eData, that owns a column set and a StorageMergedContactCollection. The
 * Contacts setter ties that collection to this storage, which is how merged contacts reach their
 * columns. Reads that touch several parts, such as Clone and ToContract, run inside ExecRead, and
 * CopyContentDataFrom replaces content inside ExecWrite. Lookup methods forward to the collection,
 * and GetMergedContactValue adds a status-reporting field read on top of the ssuID lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using Contract = welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.Core;
using Newtonsoft.Json;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
	public sealed class StorageMergedContacts : StorageItem, IParent
	{
		#region Private and Protected member variables
		private StorageMergedContactCollection _contacts;
		#endregion

		#region Constructor and destructor

		/// <summary>
		/// Json.NET calls this with deserialized columns and contacts; a null contacts argument
		/// yields an empty collection through the Contacts setter.
		/// </summary>
		[JsonConstructor]
		internal StorageMergedContacts(StorageColumnCollection columns, StorageMergedContactCollection contacts) :
			base(DataDictionaryItemType.storageMergedContacts, DataDictionaryContainer.eData.MergedContactsDataDictionaryName, columns)
		{
			Contacts = contacts;
		}

		#endregion

		#region Override base's methods

		public override string ToString()
		{
			return base.ToString() + "; Count contacts = " + Contacts.Count.ToString() + ".";
		}

		protected override void Dispose(bool disposing)
		{
			// Contacts are disposed with the storage only on explicit disposal, not on the
			// finalizer path where disposing is false.
			if (disposing)
				Contacts.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Flattens merged contacts to the source contact of each original entry, keeping order;
		/// for example two merged contacts holding three and one originals give four source
		/// contacts. Returns a new list, not a live view.
		/// </summary>
		internal override IEnumerable<StorageSourceContact> GetAllSourceContacts()
		{
			List<StorageSourceContact> result = new List<StorageSourceContact>();

			foreach (StorageMergedContact mergedContact in Contacts)
				result.AddRange(mergedContact.OriginalContacts.Select(originalContact => originalContact.SourceContact));

			return result;
		}

		protected override void SortContacts(PortalContactsSearchOrder sortOrder)
		{
			Contacts.Sort(sortOrder);
		}
		#endregion

		#region Internal Storageend's methods

		/// <summary>
		/// Clone storage instance, with or without contacts
		/// </summary>
		internal override StorageItem Clone(bool withoutContacts)
		{
			// false gives a full deep copy including contacts; true copies only the columns and
			// leaves an empty contact collection.
			if (!withoutContacts)
				return Clone();

			return CloneWithoutContacts();
		}

		protected override T ToContract<T>()
		{
			// Only the exact type Contract.MergedContacts is accepted; the cast goes through
			// object because C# cannot convert the concrete contract type straight to an
			// unconstrained T.
			if (typeof(T) != typeof(Contract.MergedContacts))
				throw new ArgumentException("Type must be a [" + typeof(Contract.MergedContacts).FullName + "]", "T");

			return (T)(ToContract() as object);
		}

		internal override void CopyContentDataFrom<T>(T storageItem)
		{
			// The argument must be a StorageMergedContacts at runtime, whatever T is declared as.
			if (!(storageItem is StorageMergedContacts))
				throw new ArgumentException("[" + typeof(T).FullName + "] is invalid type", "T");

			ExecWrite(() =>
				{
					base.CopyContentDataFrom<T>(storageItem);

					StorageMergedContacts storageMergedContacts = storageItem as StorageMergedContacts;
					if (storageMergedContacts == null)
						throw new ArgumentNullException("Item");

					// Contacts are cloned so this storage never shares contact objects with
					// storageItem; Replace works on the existing collection object, which keeps
					// its parent link to this storage.
					Contacts.Replace(storageMergedContacts.Contacts.Clone());
				});
		}
		#endregion

		#region Interface's IParent implementation

		[JsonIgnore]
		DataDictionaryItemType IParent.StorageType
		{
			get { return Type; }
		}

		[JsonIgnore]
		string IParent.StorageName
		{
			get { return Name; }
		}

		[JsonIgnore]
		StorageColumnCollection IParent.Columns
		{
			get { return Columns; }
		}

		[JsonIgnore]
		int IParent.StorageTrustRanking
		{
			// Always throws, like the collection's version of this member.
			get { throw new Exception("Trust Ranking cannot be determined for Merged Contacts Storage"); }
		}

		#endregion

		#region Public and internal properties

		[JsonProperty(ItemConverterType = typeof(JsonToStorageConverter<StorageMergedContactCollection, StorageMergedContact>))]
		public StorageMergedContactCollection Contacts
		{
			get { return _contacts; }
			private set
			{
				// null becomes an empty collection, so Contacts is never null after construction;
				// in both cases the collection is reparented to this storage.
				_contacts = value ?? new StorageMergedContactCollection();
				_contacts.SetParent(this);
			}
		}

		#endregion

		#region Storage static methods

		internal static StorageMergedContacts FromJSON(string json)
		{
			// Registers a JsonToStorageConverter for each nested collection type: columns, fields,
			// original contacts and merged contacts.
			StorageMergedContacts result = JsonConvert.DeserializeObject<StorageMergedContacts>(json,
					new JsonToStorageConverter<StorageColumnCollection, StorageColumn>(),
					new JsonToStorageConverter<StorageFieldCollection, StorageField>(),
					new JsonToStorageConverter<StorageOriginalContactCollection, StorageOriginalContact>(),
					new JsonToStorageConverter<StorageMergedContactCollection, StorageMergedContact>());

			return result;
		}

		#endregion

		#region Public storage methods

		public StorageMergedContact GetMergedContact(long keyColumnIndex, string keyMergedFieldValue, bool ignoreCase = false)
		{
			return Contacts.GetMergedContact(keyColumnIndex, keyMergedFieldValue, ignoreCase);
		}
		public StorageMergedContact GetMergedContact(string keyColumnName, string keyMergedFieldValue, bool ignoreCase = false)
		{
			return Contacts.GetMergedContact(keyColumnName, keyMergedFieldValue, ignoreCase);
		}
		public StorageMergedContact GetMergedContact(StorageColumn keyColumn, string keyMergedFieldValue, bool ignoreCase = false)
		{
			return Contacts.GetMergedContact(keyColumn, keyMergedFieldValue, ignoreCase);
		}
		public StorageMergedContact GetMergedContact(DataDictionaryItemType originalContactType, long keyColumnIndex, string keySourceFieldValue, bool ignoreCase = false)
		{
			return Contacts.GetMergedContact(originalContactType, keyColumnIndex, keySourceFieldValue, ignoreCase);
		}
		public StorageMergedContact GetMergedContact(DataDictionaryItemType originalContactType, string keyColumnName, string keySourceFieldValue, bool ignoreCase = false)
		{
			return Contacts.GetMergedContact(originalContactType, keyColumnName, keySourceFieldValue, ignoreCase);
		}
		public StorageMergedContact GetMergedContact(DataDictionaryItemType originalContactType, StorageColumn keyColumn, string keySourceFieldValue, bool ignoreCase = false)
		{
			return Contacts.GetMergedContact(originalContactType, keyColumn, keySourceFieldValue, ignoreCase);
		}
		/// <summary>
		/// Finds the merged contact whose ssuID column equals contactSsuID case-sensitively, then
		/// the named column, then that contact's field. The result names the first missing step,
		/// ContactAbsent, ColumnAbsent or FieldAbsent, else ValueFound; fieldValue holds the
		/// field's value only on ValueFound and defaultValue otherwise. Example: an existing
		/// contact lacking a field for an existing column gives FieldAbsent and defaultValue.
		/// </summary>
		public GetContactFieldValueResult GetMergedContactValue(string contactSsuID, string columnName, out string fieldValue, string defaultValue = null)
		{
			// Boxed status that the read lambda updates while returning the value separately.
			NullableClass<GetContactFieldValueResult> result = GetContactFieldValueResult.ValueFound;

			fieldValue = Contacts.ExecRead(() =>
				{
					string retValue = defaultValue;

					StorageMergedContact contact = GetMergedContact("ssuID", contactSsuID, false);
					if (contact == null)
					{
						result.Value = GetContactFieldValueResult.ContactAbsent;
					}
					else
					{
						long? columnID = Columns.IndexOf(columnName);
						if (columnID == null)
							result.Value = GetContactFieldValueResult.ColumnAbsent;
						else
						{
							if (contact.Fields.ContainsKey(columnID.Value) == false)
								result.Value = GetContactFieldValueResult.FieldAbsent;
							else
								retValue = contact.Fields[columnID.Value].Value;
						}
					}

					return retValue;
				});

			return result.Value;
		}

		/// <summary>
		/// Clones a StorageItem with all contacts 
		/// </summary>
		public StorageMergedContacts Clone()
		{
			// Columns and contacts are copied within one ExecRead call, so both clones are taken
			// in the same read section.
			return ExecRead(() => new StorageMergedContacts(Columns.Clone(), Contacts.Clone())
			);
		}

		/// <summary>
		/// Clones a StorageItem with empty contacts 
		/// </summary>
		public StorageMergedContacts CloneWithoutContacts()
		{
			return ExecRead(() => new StorageMergedContacts(Columns.Clone(), null)
			);
		}

		public Contract.MergedContacts ToContract()
		{
			// Type, name, columns and contacts are converted inside one read section.
			return ExecRead(() => new Contract.MergedContacts(Type, Name,
																Columns.ToContract(),
																Contacts.ToContract())
			);
		}

		#endregion
	}
}
