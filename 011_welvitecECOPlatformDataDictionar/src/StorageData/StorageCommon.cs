/*
 * Provides the shared storage building blocks: a collection keyed by each item's long Index, the
 * column and column-collection types, and the abstract contact that reads field values by column.
 * The indexed collection stores items in a Dictionary, so a duplicate Index throws, and it routes
 * access through ExecRead and ExecWrite. Columns point to their collection, and the collection
 * points to its StorageItem, which supplies storage type and name for IParent. Contacts sort by
 * the parent's sort-column indexes and fall back to a display name that is computed once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using welvitec.Core;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
	public abstract class StorageIndexedDataCollection<T> : JsonDeserializableCollection<T>, IEnumerable<T>, ICloneable where T : StorageIndexedData, ICloneable
	{
		/// <summary>
		/// Keyed by each item's Index. This key is what the indexer, ContainsKey and Remove look
		/// up.
		/// </summary>
		readonly Dictionary<long, T> _dictionary;

		internal StorageIndexedDataCollection() : this(null) { }
		internal StorageIndexedDataCollection(IEnumerable<T> collection)
		{
			if(collection == null)
			{
				_dictionary = new Dictionary<long, T>();
			}
			else
			{
				// ToDictionary throws ArgumentException on repeated indexes, for example two
				// columns both with Index 3.
				_dictionary = new Dictionary<long, T>(collection.ToDictionary(key=> key.Index, element=> element));
			}
		}

		public override string ToString()
		{
			return "Count = " + Count.ToString();
		}

		#region override for Disposable
		protected override void Dispose(bool disposing)
		{
			// Disposes each non-null stored item.
			foreach(var _item in _dictionary.Values)
			{
				if(_item != null)
				{
					_item.Dispose();
				}
			}
		}
		#endregion
		protected override void AddToCollection(T item)
		{
			ExecWrite(delegate()
			{
				// Dictionary.Add throws if the index is already present, so adding never
				// overwrites an existing item.
				_dictionary.Add(item.Index, item);
			});
		}

		[JsonIgnore]
		public T this[long index] { get { return ExecRead(()=>{ return ContainsKey(index) ? _dictionary[index] : default(T); } ); } }
		[JsonIgnore]
		public Int32 Count { get { return ExecRead(()=>{ return _dictionary.Count; } ); } }

		public Boolean ContainsKey(long index)
		{
			// Reads the dictionary directly. The indexer calls this from inside its own ExecRead.
			return _dictionary.ContainsKey(index);
		}
		internal virtual void AddRange(IEnumerable<T> collection)
		{
			ExecWrite(delegate()
			{
				// Items go in one by one through AddToCollection, so a duplicate index throws
				// part-way and leaves the earlier items added.
				collection.Each(item=> AddToCollection(item));
			});
		}
		internal void Replace(IEnumerable<T> newCollection)
		{
			ExecWrite(delegate()
			{
				_dictionary.Clear();
				// AddRange is virtual, so in StorageColumnCollection the replacement columns are
				// also linked to their parent.
				AddRange(newCollection);
			});
		}
		internal Boolean Remove(long index)
		{
			return ExecWrite(delegate { return _dictionary.Remove(index); });
		}
		internal void Clear()
		{
			ExecWrite(delegate { _dictionary.Clear(); });
		}

		#region IEnumerable<T>
		public IEnumerator<T> GetEnumerator()
		{
			// Enumeration follows the dictionary's order, not Index order.
			return new DataDictionaryBaseEnumerator<T>(_dictionary.Values.GetEnumerator(), this);
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion
		#region ICloneable protected abstract
		object ICloneable.Clone()
		{
			return CloneInstance();
		}
		/// <summary>
		/// Derived collections return a typed copy for ICloneable.
		/// </summary>
		protected abstract StorageIndexedDataCollection<T> CloneInstance();
		#endregion
	}

	public sealed class StorageColumn : StorageIndexedData
	{
		[JsonConstructor]
		internal StorageColumn(long index, string name) : base(index, name) { }
		#region override for StorageIndexedData
		protected override StorageIndexedData CloneInstance()
		{
			return Clone();
		}
		#endregion
		#region type: properties

		[JsonProperty]
		public String Name { get { return Data; } private set { Data = value; } }

		[JsonIgnore]
		internal StorageColumnCollection Parent
		{
			get
			{
				if(_parent == null)
				{
					// Throws for a column that no collection has adopted, such as a new Clone.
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
		#region type: internal mapping

		internal static StorageColumn FromContract(DataDictionaryColumn column)
		{
			if(column == null)
			{
				throw new ArgumentNullException("Column");
			}

			return new StorageColumn(column.Index, column.Name);
		}

		StorageColumnCollection _parent;
		internal void SetParent(StorageColumnCollection parent)
		{
			Parent = parent;
		}
		#endregion
		#region type: public methods

		public StorageColumn Clone()
		{
			// The copy keeps Index and Name but not the parent.
			return new StorageColumn(Index, Name);
		}

		public DataDictionaryColumn ToContract()
		{
			return new DataDictionaryColumn(Index, Name);
		}

		#endregion
	}

	public sealed class StorageColumnCollection : StorageIndexedDataCollection<StorageColumn>, IParent
	{
		StorageItem _parent;
		#region constructors

		[JsonConstructor]
		internal StorageColumnCollection() { }

		internal StorageColumnCollection(IEnumerable<StorageColumn> collection) : base(collection)
		{
			foreach(var _item in this)
			{
				_item.SetParent(this);
			}
		}
		#endregion
		#region override for DataDictionaryBaseCollection

		internal override void Add(StorageColumn item)
		{
			this.EnterWriteLock();
			try
			{
				base.Add(item);
				// Each added column is linked back to this collection, which is what its Parent
				// getter relies on.
				item.SetParent(this);
			}
			finally
			{
				this.ExitWriteLock();
			}
		}
		internal override void AddRange(IEnumerable<StorageColumn> collection)
		{
			EnterWriteLock();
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
				ExitWriteLock();
			}
		}
		protected override StorageIndexedDataCollection<StorageColumn> CloneInstance()
		{
			return Clone();
		}
		#endregion
		#region properties

		#region interface IParent
		[JsonIgnore]
		DataDictionaryItemType IParent.StorageType { get { return Parent.Type; } }
		[JsonIgnore]
		string IParent.StorageName { get { return Parent.Name; } }

		[JsonIgnore]
		StorageColumnCollection IParent.Columns { get { return this; } }

		[JsonIgnore]
		int IParent.StorageTrustRanking { get { throw new Exception("Trust Ranking cannot be determined for Columns Collection"); } }
		#endregion

		[JsonIgnore]
		public StorageColumn this[String columnName]
		{
			get
			{
				if(String.IsNullOrEmpty(columnName))
				{
					throw new ArgumentNullException("ColumnName");
				}

				// Matches names case-insensitively and returns the first match, or null when none
				// matches.
				return this.FirstOrDefault(item => string.Compare(item.Name, columnName, true) == 0);
			}
		}

		[JsonIgnore]
		internal long NextCustomColumnIndex
		{
			get
			{
				// Example, assuming FirstCustomStorageColumnIndex is 100. Columns {0, 1, 5} give
				// 100, because the max is below the first custom index. Columns {0, 100, 103} give
				// 104, which is max + 1. An empty collection gives 100 and traces a warning.
				return ExecRead(delegate()
				{
					if(Count <= 0)
					{
						Tracer.TraceMessage("Columns collection doesn't contain any column", EntryType.Warning);
						return DataDictionaryContainer.eData.FirstCustomStorageColumnIndex;
					}

					var _maxIndex = this.Max(item => item.Index);

					if(_maxIndex < DataDictionaryContainer.eData.FirstCustomStorageColumnIndex)
					{
						_maxIndex = DataDictionaryContainer.eData.FirstCustomStorageColumnIndex;
					}
					else
					{
						_maxIndex++;
					}

					return _maxIndex;
				});
			}
		}

		[JsonIgnore]
		internal StorageItem Parent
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
		#endregion
		#region type: internal mapping
		internal static StorageColumnCollection FromContract(DataDictionaryColumn[] columns)
		{
			if(columns == null)
			{
				return new StorageColumnCollection();
			}

			return new StorageColumnCollection(columns.Select(item => StorageColumn.FromContract(item)));
		}
		#endregion

		public long? IndexOf(string columnName)
		{	var _columnObj = this[columnName];

			if(_columnObj == null)
			{
				// Returns an empty long? when no column matches. A null or empty name already
				// throws inside the indexer.
				return new long?();
			}

			return _columnObj.Index;
		}
		internal void SetParent(StorageItem parent)
		{
			Parent = parent;
		}
		#region methods public

		new public StorageColumnCollection Clone()
		{
			// The new collection parents the cloned columns to itself, but it has no StorageItem
			// parent until SetParent is called.
			return new StorageColumnCollection(this.Select(item=> item.Clone()));
		}

		public DataDictionaryColumn[] ToContract()
		{
			return this.Select(item=> item.ToContract()).ToArray(); 
		}
		#endregion
	}

	public abstract class StorageContact : Disposable, IDataDictionaryComparable<StorageContact>, ICloneable
	{
		#region type: abstract

		[JsonIgnore]
		internal abstract StorageColumnCollection Columns { get; }

		/// <summary>
		/// Supplies the sort-column indexes and the flag that shows the missing-order warning has
		/// already been traced.
		/// </summary>
		internal abstract ISortingParent GetParent();

		protected abstract StorageContact CloneInstance();
		#endregion
		#region contract data
		StorageFieldCollection _fields;
		private string _displayName;

		/// <summary>
		/// Guards the one-time computation of _displayName.
		/// </summary>
		object _displayNameLockObject = new object();
		#endregion
		#region constructors
		internal StorageContact(StorageFieldCollection fields)
		{
			Fields = fields;
		}
		#endregion
		#region override for Disposable
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// Fields is never null, because its setter replaces null with an empty collection.
				Fields.Dispose();
			}

			base.Dispose(disposing);
		}
		public override string ToString()
		{
			// Produces text like "StorageContact{1:a, 4:b}", built from each field's index and
			// value.
			return string.Format("StorageContact{{{0}}}", Fields.Select(f => string.Format("{0}:{1}", f.Index, f.Value)).Join(", "));
		}
		#endregion
		#region sorting
		public int CompareTo(object obj)
		{
			return CompareTo(obj as StorageContact);
		}

		public int CompareTo(StorageContact obj)
		{	var _result = 0;

			if(GetParent().SortOrderColumnIndexes == null || GetParent().SortOrderColumnIndexes.Length <= 0)
			{
				// The per-parent flag ensures the warning is traced only once, not on every
				// comparison during a sort.
				if(GetParent().SortOrderErrorIsShowed == false)
				{
					Tracer.TraceMessage("Columns order for contacts sorting was not specified and sorting will be executed by Display Name", EntryType.Warning);
					GetParent().SortOrderErrorIsShowed = true;
				}

				// A null other contact counts as having an empty name, so a contact with a name
				// sorts before it.
				_result = CompareTo(DisplayName, obj!=null ? obj.DisplayName : string.Empty);
			}
			else
			{
				// Columns are compared in the listed order, and the first non-zero result decides.
				// For example, with order [2, 0], contacts equal in column 2 are then ordered by
				// column 0. If every column is equal, the result is 0.
				foreach(var _columnIndex in GetParent().SortOrderColumnIndexes)
				{
					_result = CompareTo(GetFieldValue(_columnIndex), obj!=null ? obj.GetFieldValue(_columnIndex) : string.Empty);

					if(_result != 0)
					{
						break;
					}
				}
			}

			return _result;
		}
		/// <summary>
		/// Empty or null values sort after non-empty ones, so blank fields go last. When both are
		/// empty, the final comparison still runs and handles null values without throwing.
		/// </summary>
		int CompareTo(string strThis, string strObj)
		{
			if(string.IsNullOrEmpty(strThis) && !string.IsNullOrEmpty(strObj))
			{
				return 1;
			}

			if(string.IsNullOrEmpty(strObj) && !string.IsNullOrEmpty(strThis))
			{
				return -1;
			}

			return string.Compare(strThis, strObj);
		}
		#endregion
		#region ICloneable
		object ICloneable.Clone()
		{
			return CloneInstance();
		}
		#endregion

		#region properties

		#region contract data

		[JsonProperty(ItemConverterType = typeof(JsonToStorageConverter<StorageFieldCollection, StorageField>))]
		public StorageFieldCollection Fields
		{
			get { return _fields; }
			private set
			{
				// A null argument becomes an empty collection, and either way the fields get this
				// contact as their parent.
				_fields = value != null ? value : new StorageFieldCollection();
				_fields.SetParent(this);
			}
		}
		[JsonIgnore]
		public String DisplayName
		{ get
			{	var _contactName = _displayName;

				if(_contactName == null)
				{
					lock(_displayNameLockObject)
					{
						if(_displayName == null)
						{
							_displayName = Fields.ExtractContactDisplayName(GetFieldValue);
						}

						_contactName = _displayName;
					}
				}

				return _contactName;
			}
		}
		#endregion
		#endregion
		#region methods public

		public StorageField GetField(long columnIndex)
		{
			// Returns null when there is no field for this column.
			return Fields[columnIndex];
		}

		public StorageField GetField(string columnName)
		{
			return Fields[columnName];
		}

		public StorageField GetField(StorageColumn column)
		{
			return Fields[column];
		}

		public string GetFieldValue(long columnIndex)
		{
			return GetFieldValue(GetField(columnIndex));
		}
		
		public string GetFieldValue(string columnName)
		{
			return GetFieldValue(GetField(columnName));
		}

		public string GetFieldValue(StorageColumn column)
		{
			return GetFieldValue(GetField(column));
		}

		private string GetFieldValue(StorageField field)
		{
			if(field != null)
			{
				return field.Value;
			}

			// A missing field reads as an empty string, so sorting and display treat an absent
			// field the same as an empty one.
			return string.Empty;
		}
		#endregion
	}
}
