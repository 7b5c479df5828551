using System;
using Newtonsoft.Json;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    /// <summary>
    /// A JSON-serializeable collection of contacts
    /// </summary>
    public abstract class StorageContactCollection<T> : DataDictionaryBaseCollection<T>, ICloneable where T : StorageContact
    {
        #region Fields

        /// <summary>
        /// Set by Sort and read by the element comparison; null until the first sort.
        /// </summary>
        private long[] _sortOrderColumnIndexes;

        #endregion Fields
        #region Constructors

        /// <summary>
        /// The owning source, whose columns map the sort order to column indexes.
        /// </summary>
        internal abstract IParent GetParent();

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageContactCollection&lt;T&gt;"/> class
        /// </summary>
        internal StorageContactCollection() : base() { }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="StorageContactCollection&lt;T&gt;"/> class
        /// </summary>
        /// <param name="collection">The collection whose elements are copied to the new list</param>
        internal StorageContactCollection(System.Collections.Generic.IEnumerable<T> collection) : base(collection) { }

        #endregion Constructors
        #region Properties

        /// <summary>
        /// Gets the SortOrderColumnIndexes
        /// </summary>
        [JsonIgnore]
        protected long[] SortOrderColumnIndexes
        {
            get { return _sortOrderColumnIndexes; }
            // The value is passed through ExecWrite, so it is stored under the collection's write
            // lock.
            set { _sortOrderColumnIndexes = ExecWrite<long[]>(delegate { return value; }); }
        }

        /// <summary>
        /// Gets or sets the boolean value that indicates whther a warning displayed
        /// </summary>
        [JsonIgnore]
        protected bool SortOrderErrorIsShowed { get; set; }

        #endregion Properties
        #region Methods

        /// <summary>
        /// Calculates indexes of columns ordered by the <see cref="PortalContactsSearchOrder"/> and sorts the collection
        /// </summary>
        /// <param name="sortOrder">The <see cref="PortalContactsSearchOrder" /> applied to a datasource</param>
        internal void Sort(PortalContactsSearchOrder sortOrder)
        {
            ExecWrite(delegate
            {
                // Indexes are recomputed on every sort because the parent's columns may have
                // changed since the last one.
                SortOrderColumnIndexes = sortOrder.ToColumnIndexes(GetParent().Columns);

                // Cleared so a problem found in this sort can be reported again.
                SortOrderErrorIsShowed = false;

                BaseSort();
            });
        }

        internal override void Sort()
        {
            // Without an explicit order, the sort order held by DataDictionaryContainer.eData is
            // used.
            Sort(DataDictionaryContainer.eData.SortOrder);
        }

        /// <summary>
        /// Wrapper so the delegate in Sort can call the base sort without recursing into the
        /// override.
        /// </summary>
        private void BaseSort()
        {
            base.Sort();
        }

        #endregion Methods
        #region Cloneable implementation

        /// <summary>
        /// Creates a new object that is a copy of the current instance
        /// </summary>
        /// <returns>A clone of the current instance</returns>
        object System.ICloneable.Clone()
        {
            return CloneInstance();
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance
        /// </summary>
        /// <returns>A clone of the current instance</returns>
        protected abstract StorageContactCollection<T> CloneInstance();

        #endregion Cloneable implementation
    }
}
