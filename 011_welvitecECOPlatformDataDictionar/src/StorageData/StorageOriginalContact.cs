/*
 * Records one source contact that went into a merged contact, with the type and name of the
 * storage it came from. It sits in a StorageOriginalContactCollection whose parent is a
 * StorageMergedContact, and column lookups climb that chain through Parent, which throws until
 * SetParent has run. Trust ranking and field-index replacement find the source storage by type and
 * name in DataDictionaryContainer.Instance. Entries order by display storage name, and field reads
 * forward to the wrapped source contact.
 */
using System;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using Contract = welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.Core;
using Newtonsoft.Json;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
	public sealed class StorageOriginalContact : Disposable, IDataDictionaryComparable<StorageOriginalContact>, IComparable, IComparable<StorageOriginalContact>, ISortingParent, IParent, ICloneable
	{
		#region Private and Protected member variables
		private StorageSourceContact _sourceContact;
		private StorageOriginalContactCollection _parent;
		#endregion

		#region Constructor and destructor

		[JsonConstructor]
		internal StorageOriginalContact(StorageSourceContact sourceContact, DataDictionaryItemType storageType, string storageName)
		{
			// SourceContact is set first; its setter rejects null and makes this entry the source
			// contact's parent.
			SourceContact = sourceContact;
			StorageName = storageName;
			StorageType = storageType;
		}
		#endregion

		#region Override base's methods

		public override string ToString()
		{
			return SourceContact.ToString() + ", StorageName: " + StorageName + ", StorageType: " + StorageType.ToString() + ".";
		}

		/// <summary>
		/// Explicit disposal of the entry also disposes the wrapped source contact.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				SourceContact.Dispose();

			base.Dispose(disposing);
		}
		#endregion

		#region Interface's IComparable implementation

		public int CompareTo(object obj)
		{
			// An object of any other type becomes null here and so compares greater, giving 1.
			return CompareTo(obj as StorageOriginalContact);
		}
		/// <summary>
		/// Ordering uses the culture-sensitive string order of DisplayStorageName, so entries from
		/// the same storage compare equal; a null argument sorts before this entry.
		/// </summary>
		public int CompareTo(StorageOriginalContact obj)
		{
			if (obj == null)
				return 1;

			return DisplayStorageName.CompareTo(obj.DisplayStorageName);
		}
		#endregion

		#region Interface's IParent implementation

		[JsonIgnore]
		StorageColumnCollection IParent.Columns
		{
			get { return Parent.Columns; }
		}

		[JsonIgnore]
		int IParent.StorageTrustRanking
		{
			// Trust comes from the source storage of the entry, found by type and name, unlike the
			// merged collections, which throw. A BES connector has no ranking of its own; its
			// services all share the BES one.
			get
			{
				return (StorageType & DataDictionaryItemType.AllBES) > 0
					? DataDictionaryContainer.eData.BESsPhoneNumberTrustRanking
					: ((IParent)DataDictionaryContainer.Instance.GetStorageItem(StorageType, StorageName, false)).StorageTrustRanking;
			}
		}

		#endregion

		#region Interface's ISortingParent implementation

		[JsonIgnore]
		long[] ISortingParent.SortOrderColumnIndexes
		{
			// Maps the global sort order from eData onto the column set reached through Parent;
			// throws while no parent is set.
			get { return DataDictionaryContainer.eData.SortOrder.ToColumnIndexes(Parent.Columns); }
		}

		[JsonIgnore]
		bool ISortingParent.SortOrderErrorIsShowed { get; set; }

		#endregion

		#region Interface's ICloneable implementation
		object ICloneable.Clone()
		{
			return Clone();
		}
		#endregion

		#region Public and internal properties

		/// <summary>The source contact.</summary>
		[JsonProperty]
		public StorageSourceContact SourceContact
		{
			get { return _sourceContact; }
			private set
			{
				if (value == null)
					throw new ArgumentNullException("SourceContact");

				_sourceContact = value;
				_sourceContact.SetParent(this);
			}
		}

		/// <summary>The storage type.</summary>
		[JsonProperty]
		public DataDictionaryItemType StorageType { get; private set; }
		/// <summary>The display name of source storage</summary>
		[JsonIgnore]
		public string DisplayStorageName { get { return StorageName + "<" + StorageType.ToString() + ">"; } }
		/// <summary>The name of sorce storage</summary>
		[JsonProperty]
		public string StorageName { get; private set; }

		/// <summary>The parent collection.</summary>
		[JsonIgnore]
		internal StorageOriginalContactCollection Parent
		{
			get
			{
				if (_parent == null)
					throw new ArgumentNullException("GetParent", "Class: " + GetType().FullName);
				else
					return _parent;
			}
			private set
			{
				if (value == null)
					throw new ArgumentNullException("SetParent", "Class: " + GetType().FullName);
				else
					_parent = value;
			}
		}

		#endregion

		#region Public and internal methods
		public StorageField GetSourceField(long columnIndex)
		{
			return SourceContact.GetField(columnIndex);
		}
		public StorageField GetSourceField(string columnName)
		{
			return SourceContact.GetField(columnName);
		}
		public StorageField GetSourceField(StorageColumn column)
		{
			return SourceContact.GetField(column);
		}

		public string GetSourceFieldValue(long columnIndex)
		{
			return SourceContact.GetFieldValue(columnIndex);
		}
		public string GetSourceFieldValue(string columnName)
		{
			return SourceContact.GetFieldValue(columnName);
		}
		public string GetSourceFieldValue(StorageColumn column)
		{
			return SourceContact.GetFieldValue(column);
		}

		internal void ReplaceSourceFieldIndexes(StorageColumnCollection newColumns)
		{
			// The source storage is looked up by StorageType and StorageName, and a missing one
			// throws. The new columns and that storage's current columns are both handed, with the
			// storage name, to the source contact's ReplaceFieldIndexes.
			StorageItem item = DataDictionaryContainer.Instance.GetStorageItem(StorageType, StorageName, false);
			if (item == null)
				throw new Exception("Can't found [" + StorageName + "] Storage item by name");

			SourceContact.ReplaceFieldIndexes(newColumns, item.Columns, StorageName);
		}

		internal void SetParent(StorageOriginalContactCollection parent)
		{
			Parent = parent;
		}

		/// <summary>
		/// Deep copy of the source contact; the copy keeps storage type and name but has no parent
		/// until a collection's Add, AddRange or constructor sets it.
		/// </summary>
		public StorageOriginalContact Clone()
		{
			return new StorageOriginalContact(SourceContact.Clone(), StorageType, StorageName);
		}

		public Contract.OriginalContact ToContract()
		{
			return new Contract.OriginalContact(SourceContact.ToContract(), StorageType, StorageName);
		}
		#endregion
	}
}
