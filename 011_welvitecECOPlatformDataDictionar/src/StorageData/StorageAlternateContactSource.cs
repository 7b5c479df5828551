/*
 * Stores one alternate contact source as a JSON-serializable object: a trust ranking, a set of
 * connection and descriptive strings, and a contact collection that this source owns. Instances
 * are built only through the constructor, either by Json.NET, by FromContract, or by the clone
 * methods, and later changed only through SetPath, SetTrustRanking and CopyContentDataFrom. Reads
 * go through ExecRead and writes through ExecWrite, both inherited helpers. The class also serves
 * as IParent for its contacts, so sorting a contact collection can reach this source's Columns.
 * ToContract and FromContract convert to and from the AlternateContactSource contract.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.ContactSource;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    /// <summary>
    /// A JSON-serializeable object for an alternate contact source
    /// </summary>
    public sealed class StorageAlternateContactSource : StorageSourceItem, IParent
    {
        #region Fields

        /// <summary>
        /// Never null once the constructor has run, because the Contacts setter replaces null with
        /// an empty collection.
        /// </summary>
        private StorageSourceContactCollection _contacts;

        #endregion Fields
        #region Constructors

        /// <summary>
        /// Json.NET calls this constructor and matches each parameter to a JSON property by name; a
        /// missing property arrives as the type's default value.
        /// </summary>
        [JsonConstructor]
        internal StorageAlternateContactSource(DataDictionaryItemType type, String name, StorageColumnCollection columns, String sourceMailEntryID, bool lastUpdateSuccessful, DateTime lastFetchDate, DateTime lastUpdateDate, DateTime lastIncrementalUpdateDate, int trustRanking, String folderEntryID, bool inactive, String description, String exchangeServer, String smtp, String path, String adminsEmail, String admins, String connectionString, String query, StorageSourceContactCollection contacts)
            : base(type, name, columns, sourceMailEntryID, lastUpdateSuccessful, lastFetchDate, lastUpdateDate, lastIncrementalUpdateDate)
        {
            TrustRanking = trustRanking;
            FolderEntryID = folderEntryID;
            Inactive = inactive;
            Description = description;
            ExchangeServer = exchangeServer;
            SMTP = smtp;
            Path = path;
            AdminsEmail = adminsEmail;
            Admins = admins;
            ConnectionString = connectionString;
            Query = query;
            // Assigned through the setter, so a null argument, as passed by CloneWithoutContacts,
            // becomes an empty collection whose parent is this source.
            Contacts = contacts;
        }

        #endregion Constructors
        #region IParent implementation

        /// <summary>
        /// The IParent members only alias existing properties and are ignored so they add nothing
        /// to the JSON.
        /// </summary>
        [JsonIgnore]
        DataDictionaryItemType IParent.StorageType
        {
            get { return Type; }
        }

        [JsonIgnore]
        String IParent.StorageName
        {
            get { return Name; }
        }

        /// <summary>
        /// StorageContactCollection.Sort reads these columns through GetParent() to turn a sort
        /// order into column indexes.
        /// </summary>
        [JsonIgnore]
        StorageColumnCollection IParent.Columns
        {
            get { return Columns; }
        }

        [JsonIgnore]
        int IParent.StorageTrustRanking
        {
            get { return TrustRanking; }
        }

        #endregion IParent implementation
        #region Properties

        /// <summary>
        /// Each data property has a private setter, so after construction only SetTrustRanking and
        /// SetPath change any of them.
        /// </summary>
        [JsonProperty]
        public int TrustRanking { get; private set; }

        [JsonProperty]
        public String FolderEntryID { get; private set; }

        [JsonProperty]
        public bool Inactive { get; private set; }

        [JsonProperty]
        public String Description { get; private set; }

        [JsonProperty]
        public String ExchangeServer { get; private set; }

        [JsonProperty]
        public String SMTP { get; private set; }

        [JsonProperty]
        public String Path { get; private set; }

        [JsonProperty]
        public String AdminsEmail { get; private set; }

        [JsonProperty]
        public String Admins { get; private set; }

        [JsonProperty]
        public String ConnectionString { get; private set; }

        [JsonProperty]
        public String Query { get; private set; }

        /// <summary>
        /// The item converter rebuilds each contact as a StorageSourceContact inside a
        /// StorageSourceContactCollection.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(JsonToStorageConverter<StorageSourceContactCollection, StorageSourceContact>))]
        public StorageSourceContactCollection Contacts
        {
            get { return _contacts; }
            private set
            {
                _contacts = value ?? new StorageSourceContactCollection();
                // Linking the collection back to this source lets its Sort find the Columns it
                // needs.
                _contacts.SetParent(this);
            }
        }

        #endregion Properties
        #region Overrides

        /// <summary>
        /// A human-readable description of this source
        /// </summary>
        public override String ToString()
        {
            // For example, three contacts add "; Count contacts = 3." to the base text.
            return base.ToString() + "; Count contacts = " + Contacts.Count.ToString() + ".";
        }

        /// <summary>
        /// Release the Managed or Unmanaged Resources and disposes members
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The contact collection is disposed only on an explicit dispose, and before the
                // base releases its own members.
                Contacts.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets all contacts
        /// </summary>
        /// <returns>Content source for all contact</returns>
        internal override IEnumerable<StorageSourceContact> GetAllSourceContacts()
        {
            // Returns the live collection itself, not a copy.
            return Contacts;
        }

        /// <summary>
        /// Sorts the contacts in this storage
        /// </summary>
        /// <param name="sortOrder">The <see cref="PortalContactsSearchOrder" /> applied to a datasource</param>
        protected override void SortContacts(PortalContactsSearchOrder sortOrder)
        {
            // The collection computes the column indexes from this source's Columns and then sorts
            // in place.
            Contacts.Sort(sortOrder);
        }

        /// <summary>
        /// Creates new instance of an object
        /// </summary>
        /// <param name="withoutContacts">A boolean representing whether should cloned without contacts</param>
        /// <returns>A new clone of this instance</returns>
        internal override StorageItem Clone(bool withoutContacts)
        {
            // false yields a full copy with cloned contacts; true yields a copy whose contact
            // collection is empty.
            if (!withoutContacts)
                return Clone();

            return CloneWithoutContacts();
        }

        /// <summary>
        /// Converts the data encapsulated by this storage item into an data contract
        /// </summary>
        protected override T ToContract<T>()
        {
            // Only AlternateContactSource is accepted; any other T throws, so the "as T" below
            // never yields null.
            if (typeof(T) != typeof(AlternateContactSource))
                throw new ArgumentException("Type must be a [" + typeof(AlternateContactSource).FullName + "]", "T");

            return ToContract() as T;
        }

        /// <summary>
        /// Compares sources by their trust ranking
        /// </summary>
        public override int CompareTo(StorageItem obj)
        {
            // Any item that is not an alternate contact source, including null, compares as
            // smaller, so this source sorts after it.
            StorageAlternateContactSource other = obj as StorageAlternateContactSource;
            if (other == null)
                return 1;

            // Ascending by trust ranking: ranking 3 against ranking 5 gives a negative result.
            return TrustRanking.CompareTo(other.TrustRanking);
        }

        /// <summary>
        /// Copies data from provided storage item
        /// </summary>
        /// <param name="storageItem">Storage item</param>
        internal override void CopyContentDataFrom<T>(T storageItem)
        {
            StorageAlternateContactSource item = storageItem as StorageAlternateContactSource;
            // A null argument or another storage type both end here with an ArgumentException.
            if (item == null)
                throw new ArgumentException("[" + typeof(T).FullName + "] is invalid type", "T");

            ExecWrite(delegate
            {
                CopyBaseContentDataFrom<T>(storageItem);
                // The contacts are replaced with a clone of the other source's collection, so the
                // two sources do not share one collection instance. The other properties declared
                // in this class keep their current values.
                Contacts.Replace(item.Contacts.Clone());
            });
        }

        /// <summary>
        /// Converts the parameters of this source into an contact source provider
        /// </summary>
        internal override ContactSourceProviderBase ToContactSourceProvider(Action<int> setCompletion, int minCompletion, int maxCompletion, string[] specificColumns)
        {
            return ExecRead<ContactSourceProviderBase>(delegate
            {
                // Only Type, Name, FolderEntryID, SMTP, ConnectionString and Query reach the
                // provider. The completion callback and its range are passed through unchanged.
                return ContactSourceProviderBase.FromACS(setCompletion, minCompletion, maxCompletion, specificColumns, Type, Name, FolderEntryID, SMTP, ConnectionString, Query);
            });
        }

        #endregion Overrides
        #region Public methods (for Management only)

        /// <summary>
        /// Deserializes this object from an JSON string
        /// </summary>
        [Obsolete]
        internal static StorageAlternateContactSource FromJSON(String json)
        {
            // Converters are registered for the column, field and contact collections so each one
            // is rebuilt as its storage type.
            return JsonConvert.DeserializeObject<StorageAlternateContactSource>(json,
                new JsonToStorageConverter<StorageColumnCollection, StorageColumn>(),
                new JsonToStorageConverter<StorageFieldCollection, StorageField>(),
                new JsonToStorageConverter<StorageSourceContactCollection, StorageSourceContact>());
        }

        /// <summary>
        /// Converts the provided <see cref="AlternateContactSource"/> to the storage
        /// </summary>
        /// <param name="acs">An instance to convert</param>
        /// <returns>Storage instance</returns>
        internal static StorageAlternateContactSource FromContract(AlternateContactSource acs)
        {
            if (acs == null)
                throw new ArgumentNullException("ACS");

            // The contract carries no incremental update date, so it starts at DateTime.MinValue.
            // ToContract omits it as well, so a round trip through the contract resets that date.
            return new StorageAlternateContactSource(acs.Type, acs.Name, StorageColumnCollection.FromContract(acs.Columns), acs.SourceMailEntryID, acs.LastUpdateSuccessful, acs.LastFetchDate, acs.LastUpdateDate, DateTime.MinValue, acs.TrustRanking, acs.FolderEntryID, acs.Inactive, acs.Description, acs.ExchangeServer, acs.SMTP, acs.Path, acs.AdminsEmail, acs.Admins, acs.ConnectionString, acs.Query, StorageSourceContactCollection.FromContract(acs.Contacts));
        }

        /// <summary>
        /// Sets the path of this source
        /// </summary>
        internal void SetPath(String path)
        {
            // ExecWrite returns the assigned value, which is discarded here.
            ExecWrite<String>(delegate { return Path = path; });
        }

        /// <summary>
        /// Sets the trust ranking of this source
        /// </summary>
        internal void SetTrustRanking(int trustRanking)
        {
            ExecWrite<int>(delegate { return TrustRanking = trustRanking; });
        }

        /// <summary>
        /// Creates an exact copy of this object
        /// </summary>
        public StorageAlternateContactSource Clone()
        {
            return ExecRead<StorageAlternateContactSource>(delegate
            {
                // Columns and Contacts are cloned; the other values are strings and value types,
                // which the new instance can share.
                return new StorageAlternateContactSource(Type, Name, Columns.Clone(), SourceMailEntryID, LastUpdateSuccessful, LastFetchDate, LastUpdateDate, LastIncrementalUpdateDate, TrustRanking, FolderEntryID, Inactive, Description, ExchangeServer, SMTP, Path, AdminsEmail, Admins, ConnectionString, Query, Contacts.Clone());
            });
        }

        /// <summary>
        /// Creates an exact copy of this object without Contacts
        /// </summary>
        public StorageAlternateContactSource CloneWithoutContacts()
        {
            return ExecRead<StorageAlternateContactSource>(delegate
            {
                // Passing null for contacts gives the copy an empty contact collection through the
                // setter.
                return new StorageAlternateContactSource(Type, Name, Columns.Clone(), SourceMailEntryID, LastUpdateSuccessful, LastFetchDate, LastUpdateDate, LastIncrementalUpdateDate, TrustRanking, FolderEntryID, Inactive, Description, ExchangeServer, SMTP, Path, AdminsEmail, Admins, ConnectionString, Query, null);
            });
        }

        /// <summary>
        /// Creates an immutable <see cref="AlternateContactSource"/>
        /// </summary>
        public AlternateContactSource ToContract()
        {
            return ExecRead<AlternateContactSource>(delegate
            {
                return new AlternateContactSource(Type, Name, Columns.ToContract(), SourceMailEntryID, LastUpdateSuccessful, LastFetchDate, LastUpdateDate, TrustRanking, FolderEntryID, Inactive, Description, ExchangeServer, SMTP, Path, AdminsEmail, Admins, ConnectionString, Query, Contacts.ToContract());
            });
        }

        #endregion Public methods (for Management only)
        #region Private methods

        /// <summary>
        /// Calls the inherited CopyContentDataFrom; CopyContentDataFrom invokes it from inside its
        /// ExecWrite delegate.
        /// </summary>
        private void CopyBaseContentDataFrom<T>(T item) where T : StorageItem
        {
            base.CopyContentDataFrom<T>(item);
        }

        #endregion Private methods
    }
}
