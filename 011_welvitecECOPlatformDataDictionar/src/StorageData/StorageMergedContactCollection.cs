/*
 * Holds the merged contacts of one StorageMergedContacts storage and keeps each contact's parent
 * link pointing at this collection. Add and AddRange run under the inherited write lock and
 * reparent every item they insert, and the seeding constructor does the same for copied items.
 * Lookups scan the items in order and return the first merged contact whose own field matches, or
 * whose original contact from a given storage type matches. Columns and the IParent members are
 * read through Parent, so SetParent must run before they are used, or they throw
 * ArgumentNullException.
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
	public sealed class StorageMergedContactCollection : StorageContactCollection<StorageMergedContact>, ISortingParent, IParent
	{
		#region Private and Protected member variables
		/// <summary>
		/// Owning storage; stays null after either constructor until SetParent is called, as the
		/// StorageMergedContacts.Contacts setter does.
		/// </summary>
		private StorageMergedContacts _parent;
		#endregion

		#region Constructor and destructor

		/// <summary>
		/// Builds an empty, parentless collection for Json.NET.
		/// </summary>
		[JsonConstructor]
		internal StorageMergedContactCollection()
		{
		}

		internal StorageMergedContactCollection(IEnumerable<StorageMergedContact> collection) : base(collection)
		{
			// base(collection) copies the items first; each is then pointed at this collection so
			// its column lookups resolve through here.
			foreach (StorageMergedContact item in this)
				item.SetParent(this);
		}

		#endregion

		#region Override base's methods

		internal override void Add(StorageMergedContact item)
		{
			// A failure in base.Add or SetParent is stored and rethrown only after the finally
			// block has released the write lock.
			Exception exception = null;

			EnterWriteLock();
			try
			{
				base.Add(item);
				item.SetParent(this);

			}
			catch (Exception ex)
			{
				exception = ex;
			}
			finally
			{
				ExitWriteLock();
			}

			if (exception != null)
				throw exception;
		}

		internal override void AddRange(IEnumerable<StorageMergedContact> collection)
		{
			Exception exception = null;

			EnterWriteLock();
			try
			{
				// Enumerated once so the instances that are added are the same ones reparented,
				// even if the input is a lazy query that would yield new objects on a second pass.
				StorageMergedContact[] collectionArray = collection.ToArray();

				base.AddRange(collectionArray);

				foreach (StorageMergedContact item in collectionArray)
					item.SetParent(this);
			}
			catch (Exception ex)
			{
				exception = ex;
			}
			finally
			{
				ExitWriteLock();
			}

			if (exception != null)
				throw exception;
		}

		internal override IParent GetParent()
		{
			return Parent;
		}

		protected override StorageContactCollection<StorageMergedContact> CloneInstance()
		{
			return Clone();
		}

		#endregion

		#region Interface's IParent implementation

		/// <summary>
		/// Every IParent member except trust ranking forwards to the owning storage, so each throws
		/// ArgumentNullException while no parent is set.
		/// </summary>
		[JsonIgnore]
		DataDictionaryItemType IParent.StorageType
		{
			get { return Parent.Type; }
		}

		[JsonIgnore]
		string IParent.StorageName
		{
			get { return Parent.Name; }
		}

		[JsonIgnore]
		StorageColumnCollection IParent.Columns
		{
			get { return Parent.Columns; }
		}

		[JsonIgnore]
		int IParent.StorageTrustRanking
		{
			// Always throws; a ranking can only be read from an individual original contact, which
			// implements this member itself.
			get { throw new Exception("Trust Ranking cannot be determined for Merged Contacts Collection"); }
		}

		#endregion

		#region Interface's ISortingParent implementation

		[JsonIgnore]
		long[] ISortingParent.SortOrderColumnIndexes
		{
			get { return SortOrderColumnIndexes; }
		}

		[JsonIgnore]
		bool ISortingParent.SortOrderErrorIsShowed
		{
			get { return SortOrderErrorIsShowed; }
			set { SortOrderErrorIsShowed = value; }
		}

		#endregion

		#region Public and internal properties

		/// <summary>The parent item.</summary>
		[JsonIgnore]
		internal StorageMergedContacts Parent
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
		[JsonIgnore]
		internal StorageColumnCollection Columns { get { return Parent.Columns; } }

		#endregion

		#region Public and internal methods

		/// <summary>
		/// Returns the first contact whose field at the index equals keyMergedFieldValue under
		/// culture-sensitive string.Compare, optionally ignoring case, or null if none; two nulls
		/// compare equal, so a null key matches a contact for which GetFieldValue returns null.
		/// </summary>
		public StorageMergedContact GetMergedContact(long keyColumnIndex, string keyMergedFieldValue, bool ignoreCase = false)
		{
			return this.FirstOrDefault(item => string.Compare(item.GetFieldValue(keyColumnIndex), keyMergedFieldValue, ignoreCase) == 0);
		}
		public StorageMergedContact GetMergedContact(string keyColumnName, string keyMergedFieldValue, bool ignoreCase = false)
		{
			return this.FirstOrDefault(item => string.Compare(item.GetFieldValue(keyColumnName), keyMergedFieldValue, ignoreCase) == 0);
		}
		public StorageMergedContact GetMergedContact(StorageColumn keyColumn, string keyMergedFieldValue, bool ignoreCase = false)
		{
			return this.FirstOrDefault(item => string.Compare(item.GetFieldValue(keyColumn), keyMergedFieldValue, ignoreCase) == 0);
		}
		/// <summary>
		/// Matches on original contacts instead: returns the first merged contact holding an
		/// original contact of originalContactType whose source field equals keySourceFieldValue,
		/// as decided by GetOriginalContact, or null.
		/// </summary>
		public StorageMergedContact GetMergedContact(Contract.DataDictionaryItemType originalContactType, long keyColumnIndex, string keySourceFieldValue, bool ignoreCase = false)
		{
			return this.FirstOrDefault(item => item.GetOriginalContact(originalContactType, keyColumnIndex, keySourceFieldValue, ignoreCase) != null);
		}
		public StorageMergedContact GetMergedContact(Contract.DataDictionaryItemType originalContactType, string keyColumnName, string keySourceFieldValue, bool ignoreCase = false)
		{
			return this.FirstOrDefault(item => item.GetOriginalContact(originalContactType, keyColumnName, keySourceFieldValue, ignoreCase) != null);
		}
		public StorageMergedContact GetMergedContact(Contract.DataDictionaryItemType originalContactType, StorageColumn keyColumn, string keySourceFieldValue, bool ignoreCase = false)
		{
			return this.FirstOrDefault(item => item.GetOriginalContact(originalContactType, keyColumn, keySourceFieldValue, ignoreCase) != null);
		}

		internal void SetParent(StorageMergedContacts parent)
		{
			Parent = parent;
		}

		/// <summary>
		/// Deep copy: each contact is cloned and reparented to the new collection by the
		/// constructor; the copy itself has no parent until SetParent.
		/// </summary>
		public StorageMergedContactCollection Clone()
		{
			return new StorageMergedContactCollection(this.Select(item => item.Clone()));
		}
		/// <summary>
		/// One contract per contact, in the current enumeration order.
		/// </summary>
		public Contract.MergedContact[] ToContract()
		{
			return this.Select(item => item.ToMergedContract()).ToArray();
		}

		/// <summary>
		/// Primary keys are compared with ordinal ==; the lookup, removal of the first match and
		/// the add all run inside one ExecWrite call rather than as separate steps. With no
		/// existing match this is a plain add.
		/// </summary>
		internal void AddOrReplaceByPrimaryKey(StorageMergedContact contact)
		{
			if (contact == null)
				throw new ArgumentNullException("Contact");

			contact.SetParent(this);
			if (string.IsNullOrEmpty(contact.PrimaryKey))
				throw new ArgumentNullException("ContactPrimaryKey");

			ExecWrite(() =>
			{
				StorageMergedContact contactFirst = this.FirstOrDefault(item => item.PrimaryKey == contact.PrimaryKey);
				if (contactFirst != null)
					Remove(contactFirst);

				Add(contact);
			});
		}

		/// <summary>
		/// Removes at most one item, the first whose PrimaryKey equals the argument's; the argument
		/// need not be the stored instance, and the stored match is what gets removed.
		/// </summary>
		internal void RemoveByPrimaryKey(StorageMergedContact contact)
		{
			if (contact == null)
				throw new ArgumentNullException("Contact");

			contact.SetParent(this);
			if (string.IsNullOrEmpty(contact.PrimaryKey))
				throw new ArgumentNullException("ContactPrimaryKey");

			ExecWrite(() =>
			{
				StorageMergedContact contactFirst = this.FirstOrDefault(item => item.PrimaryKey == contact.PrimaryKey);
				if (contactFirst != null)
					Remove(contactFirst);
			});
		}

		#endregion
	}
}
