/*
 * Models a mandatory contact list reference item. A StorageReferenceXmlMCL owns a collection of
 * StorageReferenceXmlSourceMCL categories. Each category holds a subset of contacts, picked by
 * category id from the item's own contact collection. Parent links run upward from category to
 * collection to item, so a category reads storage type, name and columns through Parent.Parent.
 * When the item is cloned, its contacts are cloned first and each category then reselects its
 * subset from that clone. The contract form is one MandatoryContactList per category.
 */
namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using ECOContracts = Core.Communication.Contracts;
    using ECOContractsDataDictionary = Core.Communication.Contracts.DataDictionary;

    public sealed class StorageReferenceXmlSourceMCLCollection: DataDictionaryBaseCollection<StorageReferenceXmlSourceMCL>
	{
		/// <summary>
		/// Stays null until SetParent runs, and reading Parent before then throws.
		/// </summary>
		private StorageReferenceXmlMCL _parent;

		#region Constructors
		internal StorageReferenceXmlSourceMCLCollection() { }

		internal StorageReferenceXmlSourceMCLCollection(IEnumerable<StorageReferenceXmlSourceMCL> collection)
			: base(collection)
		{
			foreach (StorageReferenceXmlSourceMCL item in this)
				item.SetParent(this);
		}
		#endregion

		#region StorageColumnCollection Members
		/// <summary>
		/// The add and the parent link happen together under the write lock. Any exception is
		/// caught so that the lock is released in finally, then it is thrown again.
		/// </summary>
		internal override void Add(StorageReferenceXmlSourceMCL item)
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

		internal override void AddRange(IEnumerable<StorageReferenceXmlSourceMCL> collection)
		{
			Exception error = null;
			EnterWriteLock();
			try
			{
				// The input is materialised once, so the same item instances are both added and
				// parented even when the enumerable is lazy.
				StorageReferenceXmlSourceMCL[] items = collection.ToArray();
				base.AddRange(items);
				foreach (StorageReferenceXmlSourceMCL item in items)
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
		#endregion

		#region Internal Members
		/// <summary>
		/// Both the getter and the setter throw ArgumentNullException, so the link can only be read
		/// after a non-null parent has been set.
		/// </summary>
		internal StorageReferenceXmlMCL Parent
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

		internal void SetParent(StorageReferenceXmlMCL parent)
		{
			Parent = parent;
		}

		/// <summary>
		/// Each category rebuilds its contact subset from the given contacts by id rather than
		/// copying its current subset. Pass the copy's own contacts so the new categories point at
		/// those objects.
		/// </summary>
		internal StorageReferenceXmlSourceMCLCollection Clone(IEnumerable<StorageSourceContact> contacts)
		{
			return new StorageReferenceXmlSourceMCLCollection(this.Select(item => item.Clone(contacts)));
		}

		internal StorageReferenceXmlSourceMCLCollection CloneWithoutContacts()
		{
			return new StorageReferenceXmlSourceMCLCollection(this.Select(item => item.CloneWithoutContacts()));
		}
		#endregion

		#region Public Members
		/// <summary>
		/// Yields one contract per category, in collection order.
		/// </summary>
		public ECOContractsDataDictionary.MandatoryContactList[] ToContract()
		{
			return this.Select(item => item.ToContract()).ToArray();
		}
		#endregion
	}

    /// <summary>
    /// A reference item whose contract form is a list of categories rather than a single file.
    /// Every category carries this item's columns.
    /// </summary>
    public class StorageReferenceXmlMCL : StorageReferenceXml
    {
        #region Fields
        private StorageReferenceXmlSourceMCLCollection _listCollection;
        #endregion

        #region Constructors
        internal StorageReferenceXmlMCL(StorageColumnCollection columns, StorageSourceContactCollection contacts,
            StorageReferenceXmlSourceMCLCollection listCollection)
            : base( ECOContractsDataDictionary.DataDictionaryItemType.ReferenceXMLMCL, 
                ECOContractsDataDictionary.DataDictionaryItemType.ReferenceXMLMCL.ToString(), columns, contacts)
        {
            // The ListCollection setter turns null into an empty collection and links it back to
            // this item.
            ListCollection = listCollection;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// The category list is disposed before the base, and only on an explicit dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                ListCollection.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The item's own contacts are sorted through the base, then each category's subset. It all
        /// runs inside one ExecWrite, so both are sorted in a single write operation.
        /// </summary>
        protected override void SortContacts(ECOContracts.Common.PortalContactsSearchOrder sortOrder)
        {
            ExecWrite(() =>
            {
                base.SortContacts(sortOrder);

                foreach (StorageReferenceXmlSourceMCL item in ListCollection)
                    item.Contacts.Sort(sortOrder);
            });
        }
        #endregion

        #region StorageItem Members
        internal override StorageItem Clone(bool withoutContacts)
        {
            if (!withoutContacts)
                return Clone();
            else
                return CloneWithoutContacts();
        }

        protected override T ToContract<T>()
        {
            if (typeof(T) != typeof(ECOContractsDataDictionary.MandatoryContactList[]))
                throw new ArgumentException(string.Concat("Type must be a [", typeof(ECOContractsDataDictionary.MandatoryContactList[]).FullName, "]"), "T");
            return ToContract() as T;
        }

        /// <summary>
        /// The argument type is checked before the write lock is taken. After the base copies its
        /// content, the category list is replaced with categories whose contacts are selected from
        /// the source item's Contacts.
        /// </summary>
        internal override void CopyContentDataFrom<T>(T storageItem)
        {
            if (!(storageItem is StorageReferenceXmlMCL))
                throw new ArgumentException(string.Concat("[", typeof(T).FullName, "] is invalid type"), "T");

            ExecWrite(() =>
            {
                base.CopyContentDataFrom(storageItem);

                StorageReferenceXmlMCL item = storageItem as StorageReferenceXmlMCL;
                if (item == null)
                    throw new ArgumentNullException("Item");
                ListCollection.Replace(item.ListCollection.Clone(item.Contacts));
            });
        }
        #endregion

        #region Public Members
        public StorageReferenceXmlSourceMCLCollection ListCollection
        {
            get { return _listCollection; }
            private set
            {
                _listCollection = value != null ? value : new StorageReferenceXmlSourceMCLCollection();
                _listCollection.SetParent(this);
            }
        }

        public StorageReferenceXmlMCL Clone()
        {
            return ExecRead<StorageReferenceXmlMCL>(() =>
            {
                // The same cloned contact collection goes both to the new item and to the category
                // rebuild. As a result, every copied category references contacts owned by the
                // copy.
                StorageSourceContactCollection contacts = Contacts.Clone();
                return new StorageReferenceXmlMCL(Columns.Clone(), contacts, ListCollection.Clone(contacts));
            });
        }

        public StorageReferenceXmlMCL CloneWithoutContacts()
        {
            return ExecRead<StorageReferenceXmlMCL>(() =>
            {
                // The item's contacts are still cloned here; only the categories start with empty
                // contact subsets.
                return new StorageReferenceXmlMCL(Columns.Clone(), Contacts.Clone(), ListCollection.CloneWithoutContacts());
            });
        }

        /// <summary>
        /// Returns only the category lists. The item's contacts appear in the result only through
        /// the categories that reference them.
        /// </summary>
        public ECOContractsDataDictionary.MandatoryContactList[] ToContract()
        {
            return ListCollection.ToContract();
        }
        #endregion
    }

	/// <summary>
	/// One category of the list: an id, a display name and a subset of referenced contacts. Its
	/// IParent answers come from the owning item, two parent links up.
	/// </summary>
	public sealed class StorageReferenceXmlSourceMCL: welvitec.Core.Disposable, IDataDictionaryComparable<StorageReferenceXmlSourceMCL>, IParent
	{
		#region Fields
		private StorageSourceContactCollectionReferenced _contacts;
		private StorageReferenceXmlSourceMCLCollection _parent;
		#endregion

		#region Constructors
		internal StorageReferenceXmlSourceMCL(string categoryId, string categoryName, StorageSourceContactCollectionReferenced contacts)
		{
			CategoryId = categoryId;
			CategoryName = categoryName;
			Contacts = contacts;
		}
		#endregion

		#region Object Overrides
		public override string ToString()
		{
			// A category named Sales holding 4 contacts gives "[Sales]: Count contacts = 4".
			return string.Concat("[", CategoryName, "]: Count contacts = ", Contacts.Count);
		}
		#endregion

		#region Disposable Members
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Contacts.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		#region IComparable Members
		public int CompareTo(object obj)
		{
			// An object that is not a category becomes null through 'as', and this instance then
			// sorts after it.
			return CompareTo(obj as StorageReferenceXmlSourceMCL);
		}

		public int CompareTo(StorageReferenceXmlSourceMCL obj)
		{
			if (obj == null)
				return 1;
			// Ordering uses CategoryName alone, with the culture-sensitive string.CompareTo;
			// CategoryId plays no part.
			return CategoryName.CompareTo(obj.CategoryName);
		}
		#endregion

		#region IParent Members
		ECOContractsDataDictionary.DataDictionaryItemType IParent.StorageType
		{
			// Parent is the category collection and Parent.Parent is the item; if either link is
			// missing, these getters throw.
			get { return Parent.Parent.Type; }
		}

		string IParent.StorageName
		{
			get { return Parent.Parent.Name; }
		}

		StorageColumnCollection IParent.Columns
		{
			get { return Parent.Parent.Columns; }
		}

		int IParent.StorageTrustRanking
		{
			// A category has no trust ranking, so reading this property always throws.
			get { throw new Exception("Trust Ranking cannot be determined for Reference XML Source MCL"); }
		}
		#endregion

		#region Public Members
		public string CategoryId { get; private set; }

		public string CategoryName { get; private set; }

		public StorageSourceContactCollectionReferenced Contacts
		{
			get { return _contacts; }
			private set
			{
				// A null subset becomes an empty one, and the subset is linked back to this
				// category either way.
				_contacts = value != null ? value : new StorageSourceContactCollectionReferenced();
				_contacts.SetParent(this);
			}
		}
		#endregion

		#region Internal Members
		internal StorageReferenceXmlSourceMCLCollection Parent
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
		/// Matching looks for the braced id in the MCL ID field, so a contact whose field lists several
		/// categories, such as "{3}{7}", joins each of them, and id 3 does not match "{13}".
		/// </summary>
		internal static StorageSourceContactCollectionReferenced GetContactsByCategoryID(IEnumerable<StorageSourceContact> contacts, string categoryId)
		{
			return new StorageSourceContactCollectionReferenced(contacts.Where(item => item.Fields[DataDictionaryContainer.eData.MCLIDColumnName].Value.Contains("{" + categoryId + "}")));
		}

		internal void SetParent(StorageReferenceXmlSourceMCLCollection parent)
		{
			Parent = parent;
		}

		internal StorageReferenceXmlSourceMCL Clone(IEnumerable<StorageSourceContact> contacts)
		{
			// The selection comes from the contacts passed in, not from this category's current
			// Contacts. The result is wrapped in a second referenced collection.
			return new StorageReferenceXmlSourceMCL(CategoryId, CategoryName, new StorageSourceContactCollectionReferenced(GetContactsByCategoryID(contacts, CategoryId)));
		}

		internal StorageReferenceXmlSourceMCL CloneWithoutContacts()
		{
			// The null contacts argument becomes an empty subset through the Contacts setter.
			return new StorageReferenceXmlSourceMCL(CategoryId, CategoryName, null);
		}

		public ECOContractsDataDictionary.MandatoryContactList ToContract()
		{
			// The category's contract combines the owning item's columns (found through the
			// IParent chain), its id and name, and its own contacts.
			return new ECOContractsDataDictionary.MandatoryContactList(
				ECOContractsDataDictionary.DataDictionaryItemType.ReferenceXMLMCL, CategoryName, ((IParent)this).Columns.ToContract(), CategoryId, Contacts.ToContract());
		}
		#endregion
	}
}
