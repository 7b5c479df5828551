using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using welvitec.ECOPlatform.Core.Communication.Contracts;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    /// <summary>
    /// A JSON-serializeable collection of storage items
    /// </summary>
    public abstract class StorageItemCollection<T> : DataDictionaryBaseCollection<T> where T : StorageItem
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageItemCollection&lt;T&gt;"/> class
        /// </summary>
        /// <param name="groupType">A <see cref="T:DataDictionaryItemType"/> that defines group of synced sources</param>
        internal StorageItemCollection(DataDictionaryItemType groupType) : this(null, groupType) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="StorageItemCollection&lt;T&gt;"/> class
        /// </summary>
        /// <param name="collection">The collection whose elements are copied to the new list</param>
        /// <param name="groupType">A <see cref="T:DataDictionaryItemType"/> that defines group of synced sources</param>
        internal StorageItemCollection(IEnumerable<T> collection, DataDictionaryItemType groupType) : base(collection) 
        {
            // Sets which item types FindItem and FindItems accept as matching the group.
            GroupType = groupType;
        }

        #endregion Constructors
        #region Properties

        /// <summary>
        /// Gets the type of Data Dictionary Item monito by the folder
        /// </summary>
        [JsonIgnore]
        internal DataDictionaryItemType GroupType { get; private set; }
        
        #endregion Properties
        #region Methods

        /// <summary>
        /// Finds an item in this collection
        /// </summary>
        /// <param name="itemType">A <see cref="DataDictionaryItemType"/> of the item to find</param>
        /// <param name="itemName">A <see cref="String"/> name of the item to retrieve</param>
        /// <returns><see cref="StorageItem"/> or null if not found</returns>
        /// <remarks>Since this collection can contain different item types, such that a single store can contain containers, public and alternate public sources, both itemType and itemName are required parameters to locate an item</remarks>
        internal T FindItem(DataDictionaryItemType itemType, String itemName)
        {
            // A null or empty name is rejected before any search.
            if (String.IsNullOrEmpty(itemName))
                throw new ArgumentNullException("ItemName");

            T result = ExecRead(delegate
            {
                // First pass requires the type to match exactly.
                T t = this.FirstOrDefault(item => item.Type == itemType && item.Name == itemName);
                // Second pass, only for types inside the group, accepts any item sharing a flag
                // with the requested type.
                if (t == null && (itemType & GroupType) > 0)
                    t = this.FirstOrDefault(item => (item.Type & itemType) > 0 && item.Name == itemName);
                // Third pass, for the default type only, matches by name alone.
                if (t == null && itemType == default(DataDictionaryItemType))
                    t = this.FirstOrDefault(item => item.Name == itemName);
                return t;
            });

            return result;
        }

        /// <summary>
        /// Returns a set of items
        /// </summary>
        /// <param name="itemsType">A <see cref="DataDictionaryItemType"/> of items to find</param>
        /// <param name="itemName">A <see cref="String"/> name of the items to retrieve. If String.IsNullOrEmpty, this param was ignored</param>
        /// <returns>Array of found <see cref="StorageItem" /> or empty array if not found</returns>
        internal T[] FindItems(DataDictionaryItemType itemsType, String itemName)
        {
            // A type outside the group gives an empty array; the name filter is a case-insensitive
            // substring match and is skipped when empty.
            return ExecRead(delegate { return (itemsType == default(DataDictionaryItemType) || (GroupType & itemsType) > 0) ? this.Where(item => (itemsType == default(DataDictionaryItemType) || (item.Type & itemsType) > 0) && (String.IsNullOrEmpty(itemName) || item.Name.IndexOf(itemName, StringComparison.InvariantCultureIgnoreCase) > -1)).ToArray() : new T[] { }; });
        }

        #endregion Methods
    }

    /// <summary>
    /// A JSON-serializeable collection of source items
    /// </summary>
    public abstract class StorageSourceItemCollection<T> : StorageItemCollection<T> where T : StorageSourceItem
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageSourceItemCollection&lt;T&gt;"/> class
        /// </summary>
        /// <param name="groupType">A <see cref="T:DataDictionaryItemType"/> that defines group of synced sources</param>
        internal StorageSourceItemCollection(DataDictionaryItemType groupType) : base (groupType) { }

        #endregion Constructors
        #region Methods

        /// <summary>
        /// Finds an item in this collection using the provided identifier
        /// </summary>
        /// <param name="sourceMailEntryID">The identifier of the item to find</param>
        /// <returns>The <see cref="StorageItem"/> or null if not found</returns>
        internal T FindItem(String sourceMailEntryID)
        {
            if (String.IsNullOrEmpty(sourceMailEntryID)) throw new ArgumentNullException("SourceMailEntryID", "Cannot find Storage Item");
            // The identifier is matched ignoring case, and the first match wins.
            return ExecRead(delegate { return this.FirstOrDefault(item => String.Compare(item.SourceMailEntryID, sourceMailEntryID, true) == 0); });
        }

        #endregion Methods
    }
}
