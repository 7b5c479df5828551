/*
 * Lists the original contacts of one StorageMergedContact and keeps each one's parent link
 * pointing back at this collection. Add and AddRange insert under the inherited write lock and
 * reparent the new items, holding any failure until the lock is released and then rethrowing it.
 * Removal by storage type and name drops the entry from a given storage, and Clone makes a deep
 * copy whose items belong to the new collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using Contract = welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using Newtonsoft.Json;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
	public sealed class StorageOriginalContactCollection : DataDictionaryBaseCollection<StorageOriginalContact>, ICloneable
	{
		#region Private and Protected member variables
		private StorageMergedContact _parent;
		#endregion

		#region Constructor and destructor

		[JsonConstructor]
		internal StorageOriginalContactCollection()
		{
		}

		internal StorageOriginalContactCollection(IEnumerable<StorageOriginalContact> collection) : base(collection)
		{
			// Items copied by the base constructor are reparented here; the collection itself
			// stays parentless until SetParent.
			foreach (StorageOriginalContact item in this)
				item.SetParent(this);
		}
		#endregion

		#region Override base's methods
		internal override void Add(StorageOriginalContact item)
		{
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

		internal override void AddRange(IEnumerable<StorageOriginalContact> collection)
		{
			Exception exception = null;

			EnterWriteLock();
			try
			{
				// Enumerated once so the same instances are added and then reparented.
				StorageOriginalContact[] collectionArray = collection.ToArray();

				base.AddRange(collectionArray);

				foreach (StorageOriginalContact item in collectionArray)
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
		#endregion

		#region Interface's ICloneable implementation
		object ICloneable.Clone()
		{
			return Clone();
		}
		#endregion

		#region Public and internal properties

		/// <summary>The parent merged contact.</summary>
		[JsonIgnore]
		internal StorageMergedContact Parent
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
		/// <summary>
		/// Columns come from the parent merged contact, so this throws ArgumentNullException while
		/// no parent is set.
		/// </summary>
		[JsonIgnore]
		internal StorageColumnCollection Columns { get { return Parent.Columns; } }

		#endregion

		#region Public and internal methods

		internal void SetParent(StorageMergedContact parent)
		{
			Parent = parent;
		}

		internal bool Remove(DataDictionaryItemType storageType, string storageName)
		{
			// Only the first entry matching both type and name is removed; false when none
			// matches, otherwise the result of the base Remove.
			StorageOriginalContact originalContact = this.FirstOrDefault(item => item.StorageType == storageType && item.StorageName == storageName);
			if (originalContact == null)
				return false;

			return Remove(originalContact);
		}

		public StorageOriginalContactCollection Clone()
		{
			// Deep copy; each cloned item is reparented to the new collection by the constructor.
			return new StorageOriginalContactCollection(this.Select(item => item.Clone()));
		}
		public Contract.OriginalContact[] ToContract()
		{
			return this.Select(item => item.ToContract()).ToArray();
		}

		#endregion
	}
}
