/*
 * Keeps the source contacts of storage items and the collections that hold them.
 * StorageSourceContactCollection owns its contacts and makes itself each contact's parent. It
 * passes storage type, name, columns and trust ranking through from its own IParent.
 * StorageSourceContactCollectionReferenced holds the subset that belongs to one MCL category. A
 * contact reads Columns, StorageType, StorageName and TrustRanking through its parent, so those
 * throw until a parent is set. For upserts, contacts are matched by the uniqueID field and their
 * age is compared through lastEditedDate.
 */
namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Newtonsoft.Json;

    using ContactSource;
    using ECOContracts = Core.Communication.Contracts;
    using ECOContractsDataDictionary = Core.Communication.Contracts.DataDictionary;

    public abstract class StorageSourceContactCollectionBase: StorageContactCollection<StorageSourceContact>
	{
		#region Constructors
		internal StorageSourceContactCollectionBase() : base(null) { }

		internal StorageSourceContactCollectionBase(IEnumerable<StorageSourceContact> collection)
			: base(collection) { }
		#endregion

		#region Public Members
		/// <summary>
		/// Values are compared with string ==, so matching is ordinal and case-sensitive. The first
		/// match in collection order is returned, or null when nothing matches.
		/// </summary>
		public StorageSourceContact GetSourceContact(long keyColumnIndex, string keyFieldValue)
		{
			return this.FirstOrDefault(item => item.GetFieldValue(keyColumnIndex) == keyFieldValue);
		}

		public StorageSourceContact GetSourceContact(string keyColumnName, string keyFieldValue)
		{
			return this.FirstOrDefault(item => item.GetFieldValue(keyColumnName) == keyFieldValue);
		}

		public StorageSourceContact GetSourceContact(StorageColumn keyColumn, string keyFieldValue)
		{
			return this.FirstOrDefault(item => item.GetFieldValue(keyColumn) == keyFieldValue);
		}

		public ECOContractsDataDictionary.SourceContact[] ToContract()
		{
			return this.Select(item => item.ToContract()).ToArray();
		}
		#endregion
	}

	public sealed class StorageSourceContactCollection: StorageSourceContactCollectionBase, ISortingParent, IParent
	{
		#region Fields
		private IParent _parent;
		#endregion

		#region Constructors
		[JsonConstructor]
		internal StorageSourceContactCollection() : base() { }

		internal StorageSourceContactCollection(IEnumerable<StorageSourceContact> collection)
			: base(collection)
		{
			// Every contact passed in is re-parented to this collection.
			foreach (StorageSourceContact item in this)
				item.SetParent(this);
		}
		#endregion

		#region StorageContactCollection Members
		/// <summary>
		/// The add and the parent link happen together under the write lock. An exception is held
		/// until the lock has been released in finally, then thrown again.
		/// </summary>
		internal override void Add(StorageSourceContact item)
		{
			Exception error = null;
			EnterWriteLock();
			try
			{
				base.Add(item);

				item.SetParent(this);
			}
			catch (Exception ex)
			{
				error = ex;
			}
			finally
			{
				ExitWriteLock();
			}
			if (error != null)
				throw error;
		}

		internal override void AddRange(IEnumerable<StorageSourceContact> collection)
		{
			Exception error = null;
			EnterWriteLock();
			try
			{
				// The input is materialised once so the same contacts are both added and parented.
				StorageSourceContact[] items = collection.ToArray();
				base.AddRange(items);
				foreach (StorageSourceContact item in items)
					item.SetParent(this);
			}
			catch (Exception ex)
			{
				error = ex;
			}
			finally
			{
				ExitWriteLock();
			}
			if (error != null)
				throw error;
		}

		/// <summary>
		/// Goes through the Parent getter, so this throws when no parent has been set.
		/// </summary>
		internal override IParent GetParent()
		{
			return Parent;
		}

		protected override StorageContactCollection<StorageSourceContact> CloneInstance()
		{
			return Clone();
		}
		#endregion

		#region IParent Members
		/// <summary>
		/// These IParent members forward to the collection's own parent, so the chain ends at the
		/// storage item. JsonIgnore keeps them out of serialized output.
		/// </summary>
		[JsonIgnore]
		ECOContractsDataDictionary.DataDictionaryItemType IParent.StorageType
		{
			get { return Parent.StorageType; }
		}

		[JsonIgnore]
		string IParent.StorageName
		{
			get { return Parent.StorageName; }
		}

		[JsonIgnore]
		StorageColumnCollection IParent.Columns
		{
			get { return Parent.Columns; }
		}

		[JsonIgnore]
		int IParent.StorageTrustRanking
		{
			get { return Parent.StorageTrustRanking; }
		}
		#endregion

		#region ISortingParent Members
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

		#region Internal Members
		[JsonIgnore]
		internal IParent Parent
		{
			get
			{
				if (_parent == null)
					throw new ArgumentNullException("GetParent", "Class: " + GetType().FullName);
				return _parent;
			}
			private set
			{
				if (value == null)
					throw new ArgumentNullException("SetParent", "Class: " + GetType().FullName);
				_parent = value;
			}
		}

		/// <summary>
		/// A null array gives an empty collection. A null element gives a contact built from null
		/// fields.
		/// </summary>
		internal static StorageSourceContactCollection FromContract(ECOContractsDataDictionary.SourceContact[] contacts)
		{
			if (contacts == null)
				return new StorageSourceContactCollection();

			return new StorageSourceContactCollection(contacts.Select(item => StorageSourceContact.FromContract(item)));
		}

		internal void SetParent(IParent parent)
		{
			Parent = parent;
		}

		/// <summary>
		/// The contact is linked to this collection before its key is read. It stays linked even
		/// when the empty-key check throws or the contact is not added.
		/// </summary>
		internal void AddOrReplaceByPrimaryKey(StorageSourceContact contact)
		{
			if (contact == null)
				throw new ArgumentNullException("Contact");
			contact.SetParent(this);

			if (string.IsNullOrEmpty(contact.PrimaryKey))
				throw new ArgumentNullException("ContactPrimaryKey");

			// With no contact of the same key, the new one is added. Otherwise it replaces the
			// existing one only if its ModificationTime is strictly later. A contact without a
			// parsable lastEditedDate counts as MinValue, so it never replaces an existing
			// contact.
			ExecWrite(() =>
			{
				StorageSourceContact existingContact = this.FirstOrDefault(item => item.PrimaryKey == contact.PrimaryKey);
				if (existingContact == null)
					Add(contact);
				else
				{
					if (contact.ModificationTime > existingContact.ModificationTime)
					{
						Remove(existingContact);
						Add(contact);
					}
				}
			});
		}

		/// <summary>
		/// Only the first contact with a matching key is removed; nothing happens when no key
		/// matches.
		/// </summary>
		internal void RemoveByPrimaryKey(StorageSourceContact contact)
		{
			if (contact == null)
				throw new ArgumentNullException("Contact");
			contact.SetParent(this);

			if (string.IsNullOrEmpty(contact.PrimaryKey))
				throw new ArgumentNullException("ContactPrimaryKey");

			ExecWrite(() =>
			{
				StorageSourceContact existingContact = this.FirstOrDefault(item => item.PrimaryKey == contact.PrimaryKey);
				if (existingContact != null)
					Remove(existingContact);
			});
		}
		#endregion

		#region Public Members
		/// <summary>
		/// Each contact is cloned on its own, and the new collection has no parent until SetParent
		/// is called.
		/// </summary>
		public StorageSourceContactCollection Clone()
		{
			return new StorageSourceContactCollection(this.Select(item => item.Clone()));
		}
		#endregion
	}

	/// <summary>
	/// Holds the contact subset for one MCL category. Its constructor does not re-parent the
	/// contacts it receives.
	/// </summary>
	public sealed class StorageSourceContactCollectionReferenced: StorageSourceContactCollectionBase
	{
		private StorageReferenceXmlSourceMCL _parent;

		#region Constructors
		internal StorageSourceContactCollectionReferenced() : base() { }

		internal StorageSourceContactCollectionReferenced(IEnumerable<StorageSourceContact> collection)
			: base(collection) { }
		#endregion

		#region StorageContactCollection Members
		internal override IParent GetParent()
		{
			return Parent;
		}

		/// <summary>
		/// Goes to Clone, which always throws, so copying through the base fails. Category copies
		/// rebuild their subsets with GetContactsByCategoryID instead.
		/// </summary>
		protected override StorageContactCollection<StorageSourceContact> CloneInstance()
		{
			return Clone();
		}
		#endregion

		#region Internal Members
		internal StorageReferenceXmlSourceMCL Parent
		{
			get
			{
				if (_parent == null)
					throw new ArgumentNullException("GetParent", "Class: " + GetType().FullName);
				return _parent;
			}
			private set
			{
				if (value == null)
					throw new ArgumentNullException("SetParent", "Class: " + GetType().FullName);
				_parent = value;
			}
		}

		internal void SetParent(StorageReferenceXmlSourceMCL parent)
		{
			Parent = parent;
		}
		#endregion

		#region Public Members
		public new StorageSourceContactCollectionReferenced Clone()
		{
			throw new Exception("This method can't be used");
		}
		#endregion
	}

	public sealed class StorageSourceContact: StorageContact
	{
		private ISortingParent _parent;

		/// <summary>
		/// _primaryKey and _modificationTime are caches filled on first read. Nothing in this class
		/// resets them, so a later change to uniqueID or lastEditedDate is not picked up by the
		/// same instance.
		/// </summary>
		[JsonIgnore]
		private string _primaryKey;

		[JsonIgnore]
		private DateTime? _modificationTime = null;

		#region Constructors
		[JsonConstructor]
		internal StorageSourceContact(StorageFieldCollection fields) : base(fields) { }
		#endregion

		#region StorageContact Members
		[JsonIgnore]
		internal override StorageColumnCollection Columns
		{
			get { return Parent.Columns; }
		}

		#region Internal Members
		internal override ISortingParent GetParent()
		{
			return Parent;
		}

		protected override StorageContact CloneInstance()
		{
			return Clone();
		}
		#endregion
		#endregion

		#region Internal Members
		[JsonIgnore]
		internal ISortingParent Parent
		{
			get
			{
				if (_parent == null)
					throw new ArgumentNullException("GetParent", "Class: " + GetType().FullName);
				return _parent;
			}
			private set
			{
				if (value == null)
					throw new ArgumentNullException("SetParent", "Class: " + GetType().FullName);
				_parent = value;
			}
		}

		/// <summary>
		/// Parsed from lastEditedDate with DateTime.TryParse using the current culture. A missing
		/// or unparsable value gives DateTime.MinValue.
		/// </summary>
		internal DateTime ModificationTime
		{
			get
			{
				if (!_modificationTime.HasValue)
				{
					StorageField item = Fields["lastEditedDate"];
					DateTime modificationDate = DateTime.MinValue;
					if (item != null && DateTime.TryParse(item.Value, out modificationDate))
						_modificationTime = modificationDate;
					if (!_modificationTime.HasValue)
						_modificationTime = DateTime.MinValue;
				}
				return _modificationTime.Value;
			}
		}

		/// <summary>
		/// The uniqueID value, or an empty string when it is missing or empty. The by-primary-key
		/// methods reject an empty key.
		/// </summary>
		internal string PrimaryKey
		{
			get
			{
				if (_primaryKey == null)
				{
					StorageField item = Fields["uniqueID"];
					if (item != null && !string.IsNullOrEmpty(item.Value))
						_primaryKey = item.Value;
					else
						_primaryKey = string.Empty;
				}
				return _primaryKey;
			}
		}

		[JsonIgnore]
		public ECOContractsDataDictionary.DataDictionaryItemType StorageType
		{
			get { return Parent.StorageType; }
		}

		[JsonIgnore]
		public string StorageName
		{
			get { return Parent.StorageName; }
		}

		[JsonIgnore]
		public int TrustRanking
		{
			get { return Parent.StorageTrustRanking; }
		}

		/// <summary>
		/// A null contract still produces a contact, built from null fields.
		/// </summary>
		internal static StorageSourceContact FromContract(ECOContractsDataDictionary.SourceContact contact)
		{
			if (contact == null)
				return new StorageSourceContact(null);
			return new StorageSourceContact(StorageFieldCollection.FromContract(contact.Fields));
		}

		/// <summary>
		/// Remaps each field from an old column index to a new one by column name. For example, a
		/// field at old index 5 whose column is named Phone, where Phone sits at index 2 in
		/// newColumns, becomes field 2. If the name is missing, a predefined column with the old
		/// index is added to newColumns under its own id. Failing that, a column with the old name
		/// is added at the next custom index. That index counts up from NextCustomColumnIndex, one
		/// per such field.
		/// </summary>
		internal void ReplaceFieldIndexes(StorageColumnCollection newColumns, StorageColumnCollection oldColumns, string displayStorageName)
		{
			if (newColumns == null)
				throw new ArgumentNullException("NewColumns");
			if (oldColumns == null)
				throw new ArgumentNullException("OldColumns");
			List<StorageField> fields = new List<StorageField>();
			long lastFieldIndex = newColumns.NextCustomColumnIndex;
			foreach (StorageField item in Fields)
			{
				long? fieldIndex = null;
				try
				{
					// If the old column is missing, the name lookup is skipped and the fallback
					// columns are used under the placeholder name.
					StorageColumn oldColumn = oldColumns[item.Index];
					if (oldColumn != null)
						fieldIndex = newColumns.IndexOf(oldColumn.Name);
					if (!fieldIndex.HasValue)
					{
						SourceProviderColumn predefinedColumn = DataDictionaryContainer.Instance.GetColumnByID(item.Index, false);

						string columnName = oldColumn != null ? oldColumn.Name : "OldColumn=<NULL>";
						if (predefinedColumn != null)
						{
							fieldIndex = predefinedColumn.Id;
							newColumns.Add(new StorageColumn(fieldIndex.Value, predefinedColumn.FieldName));
							welvitec.Core.Diagnostics.Tracer.TraceMessage(string.Format(
								"[{0}] new column was not found in [{1}] Storage columns and has been added", columnName, displayStorageName),
								welvitec.Core.Diagnostics.EntryType.Warning);
						}
						else
						{
							welvitec.Core.Diagnostics.Tracer.TraceMessage(string.Format("Can't found [{0}] new column in [{1}] Storage columns", columnName, displayStorageName),
								welvitec.Core.Diagnostics.EntryType.Warning);
							fieldIndex = lastFieldIndex++;
							newColumns.Add(new StorageColumn(fieldIndex.Value, columnName));
							welvitec.Core.Diagnostics.Tracer.TraceMessage(string.Format(
								"[{0}] new column was not found in [{1}] Storage columns and in the predefined columns and has been added with #{2} index",
								columnName, displayStorageName, fieldIndex), welvitec.Core.Diagnostics.EntryType.Warning);
						}
					}
				}
				catch (System.Threading.ThreadAbortException) { throw; }
				catch (Exception ex)
				{
					welvitec.Core.Diagnostics.Tracer.TraceException(new Exception("Can't process #" + item.Index + " column of [" + displayStorageName + "] Storage contact", ex),
						welvitec.Core.Diagnostics.EntryType.Error);
				}
				if (fieldIndex.HasValue)
					fields.Add(new StorageField(fieldIndex.Value, item.Value));
			}
			// Fields are swapped in one step after every field has been processed.
			Fields.Replace(fields);
		}

		internal void SetParent(ISortingParent parent)
		{
			Parent = parent;
		}

		/// <summary>
		/// The copy starts with cloned fields and has no parent until it is added to a collection.
		/// </summary>
		public new StorageSourceContact Clone()
		{
			return new StorageSourceContact(Fields.Clone());
		}

		public ECOContractsDataDictionary.SourceContact ToContract()
		{
			return new ECOContractsDataDictionary.SourceContact(Fields.ToContract());
		}
		#endregion
	}
}
