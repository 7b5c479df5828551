using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using welvitec.Core;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.ContactSource;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    /// <summary>
    /// A JSON-serializeable object for a BlackBerry Server Connector
    /// </summary>
    public sealed class StorageBlackberryServerConnector : StorageSourceItem
    {
        #region Fields

        /// <summary>
        /// Never null after construction; the setters substitute empty collections.
        /// </summary>
        private StorageBlackberryServerServiceCollection _servers;
        private StorageStringCollection               _mdsServers;

        #endregion Fields
        #region Constructors

        /// <summary>
        /// The name is not stored in JSON; it is always rebuilt from data source and catalog
        /// through MakeName.
        /// </summary>
        [JsonConstructor]
        internal StorageBlackberryServerConnector(StorageColumnCollection columns, String sourceMailEntryID, bool lastUpdateSuccessful, DateTime lastFetchDate, DateTime lastUpdateDate, DateTime lastIncrementalUpdateDate, String connectorType, StorageBlackberryServerServiceCollection servers, String connectionString, String dataSource, String catalog, StorageStringCollection mdsServers, bool mdsUseSelected, String mdsHost, String exclude, String dataSourceBackup, bool useMDSIdentity, StorageBlackberryServerMdsIdentity mdsIdentity) 
            : base(DataDictionaryItemType.BlackberryServerConnector, MakeName(dataSource, catalog), columns, sourceMailEntryID, lastUpdateSuccessful, lastFetchDate, lastUpdateDate, lastIncrementalUpdateDate)
        {
            ConnectorType = connectorType;
            Servers = servers;
            ConnectionString = connectionString;
            DataSource = dataSource;
            Catalog = catalog;
            MDSServers = mdsServers;
            MDSUseSelected = mdsUseSelected;
            MDSHost = mdsHost;
            Exclude = exclude;
            DataSourceBackup = dataSourceBackup;
            UseMDSIdentity = useMDSIdentity;
            MDSIdentity = mdsIdentity;
        }

        #endregion Constructors
        #region Properties

        [JsonProperty]
        public String ConnectorType { get; private set; }

        [JsonProperty(ItemConverterType = typeof(JsonToStorageConverter<StorageBlackberryServerServiceCollection, StorageBlackberryServerService>))]
        public StorageBlackberryServerServiceCollection Servers
        {
            get { return _servers; }
            private set
            {
                _servers = value ?? new StorageBlackberryServerServiceCollection();
                // Every server collection assigned here is re-parented to this connector.
                _servers.SetParent(this);
            }
        }

        [JsonProperty]
        public String ConnectionString { get; private set; }

        [JsonProperty]
        public String DataSource { get; private set; }

        [JsonProperty]
        public String Catalog { get; private set; }

        [JsonProperty(ItemConverterType = typeof(JsonToStorageConverter<StorageStringCollection, String>))]
        public StorageStringCollection MDSServers
        {
            get { return _mdsServers; }
            // Unlike Servers, this collection gets no parent link.
            private set { _mdsServers = value ?? new StorageStringCollection(); }
        }

        [JsonProperty]
        public bool MDSUseSelected { get; private set; }

        [JsonProperty]
        public String MDSHost { get; private set; }

        [JsonProperty]
        public String Exclude { get; private set; }

        [JsonProperty]
        public String DataSourceBackup { get; private set; }
		
        [JsonProperty]
        public bool UseMDSIdentity { get; private set; }
		
        /// <summary>
        /// Has no null guard, so a null identity from JSON stays null; Dispose, Clone and
        /// ToContract allow for it.
        /// </summary>
        [JsonProperty]
        public StorageBlackberryServerMdsIdentity MDSIdentity { get; private set; }

        #endregion Properties
        #region Overrides

        /// <summary>
        /// A human-readable description of this connector
        /// </summary>
        public override String ToString()
        {
            return base.ToString() + "; Count servers = " + Servers.Count.ToString() + ".";
        }

        /// <summary>
        /// Release the Managed or Unmanaged Resources and disposes members
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Servers.Dispose();
                MDSServers.Dispose();
                // MDSIdentity may be null when the identity is not in use.
                if (MDSIdentity != null)
                    MDSIdentity.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets all contacts
        /// </summary>
        /// <returns>Content source for all contact</returns>
        internal override IEnumerable<StorageSourceContact> GetAllSourceContacts() 
        {
            // Builds a new flat list of every service's contacts in server order; changes to it do
            // not touch the services.
            var result = new List<StorageSourceContact>();

            foreach (StorageBlackberryServerService service in Servers)
                result.AddRange(service.Contacts);
            
            return result;
        }

        /// <summary>
        /// Sorts the contacts of all servers in this storage
        /// </summary>
        /// <param name="sortOrder">The <see cref="Core.Communication.Contracts.Common.PortalContactsSearchOrder" /> applied to a datasource</param>
        protected override void SortContacts(Core.Communication.Contracts.Common.PortalContactsSearchOrder sortOrder)
        {
            // Each service's contacts are sorted separately, so there is no single order across
            // servers.
            foreach (StorageBlackberryServerService service in Servers)
                service.Contacts.Sort(sortOrder);
        }

        /// <summary>
        /// Creates new instance of an object
        /// </summary>
        /// <param name="withoutContacts">A boolean representing whether should cloned without contacts</param>
        /// <returns>A new clone of this instance</returns>
        internal override StorageItem Clone(bool withoutContacts)
        {
            if (!withoutContacts)
                return Clone();

            return CloneWithoutContacts();
        }
        
        /// <summary>
        /// Converts the data encapsulated by this storage item into an data contract
        /// </summary>
        protected override T ToContract<T>() 
        {
            if (typeof(T) != typeof(BlackberryServerConnector))
                throw new ArgumentException("Type must be a [" + typeof(BlackberryServerConnector).FullName + "]", "T");

            return ToContract() as T;
        }

        /// <summary>
        /// Copies data from provided storage item
        /// </summary>
        /// <param name="storageItem">Storage item</param>
        internal override void CopyContentDataFrom<T>(T storageItem) 
        {
            if (!(storageItem is StorageBlackberryServerConnector))
                throw new ArgumentException("[" + typeof(T).FullName + "] is invalid type", "T");

            // The cast cannot fail after the type check above, so this null branch only runs for a
            // null argument.
            StorageBlackberryServerConnector BES = storageItem as StorageBlackberryServerConnector;
            if (BES == null)
                throw new ArgumentNullException("Item");

            ExecWrite(delegate 
            {
                CopyBaseContentDataFrom<T>(storageItem);
                // Servers are cloned so this connector and the source never share service objects.
                Servers.Replace(BES.Servers.Clone());
            });
        }

        /// <summary>
        /// Converts the parameters of this server connector into an contact source provider
        /// </summary>
        internal override ContactSourceProviderBase ToContactSourceProvider(Action<int> setCompletion, int minCompletion, int maxCompletion, string[] specificColumns) 
        {
            // The provider receives only the name and connection string; the other settings are
            // not passed on.
            return ExecRead<BlackberryServerSourceProvider>(delegate 
            {
                return new BlackberryServerSourceProvider(Name, setCompletion, minCompletion, maxCompletion, specificColumns, this.ConnectionString);
            });
        }

        #endregion Overrides
        #region Public methods (for Management only)

        /// <summary>
        /// Deserializes this object from an JSON string
        /// </summary>
        internal static StorageBlackberryServerConnector FromJSON(String json)
        {
            
            // The BlackBerry service and string collections need converters of their own besides
            // the column, field and contact ones.
            return JsonConvert.DeserializeObject<StorageBlackberryServerConnector>(json, 
                new JsonToStorageConverter<StorageColumnCollection, StorageColumn>(), 
                new JsonToStorageConverter<StorageFieldCollection, StorageField>(), 
                new JsonToStorageConverter<StorageSourceContactCollection, StorageSourceContact>(), 
                new JsonToStorageConverter<StorageBlackberryServerServiceCollection, StorageBlackberryServerService>(),
                new JsonToStorageConverter<StorageStringCollection, String>());
        }

        /// <summary>
        /// Converts the provided instance of the <see cref="welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary.BlackberryServerConnector"/> to the BES storage 
        /// </summary>
        /// <param name="bes">An instance to convert</param>
        /// <returns>BES storage instance</returns>
        internal static StorageBlackberryServerConnector FromContract(BlackberryServerConnector bes) 
        {
            if (bes == null) 
                throw new ArgumentNullException("BES");

            // The incremental update date is not part of the contract and starts at
            // DateTime.MinValue.
            return new StorageBlackberryServerConnector(StorageColumnCollection.FromContract(bes.Columns), bes.SourceMailEntryID, bes.LastUpdateSuccessful, bes.LastFetchDate, bes.LastUpdateDate, DateTime.MinValue, bes.ConnectorType, StorageBlackberryServerServiceCollection.FromContract(bes.Servers), bes.ConnectionString, bes.DataSource, bes.Catalog, new StorageStringCollection(bes.MDSServers), bes.MDSUseSelected, bes.MDSHost, bes.Exclude, bes.DataSourceBackup, bes.UseMDSIdentity, StorageBlackberryServerMdsIdentity.FromContract(bes.MDSIdentity));
        }

        /// <summary>
        /// Creates an exact copy of this object
        /// </summary>
        public StorageBlackberryServerConnector Clone() 
        {
            return ExecRead<StorageBlackberryServerConnector>(delegate 
            {
                return new StorageBlackberryServerConnector(Columns.Clone(), SourceMailEntryID, LastUpdateSuccessful, LastFetchDate, LastUpdateDate, LastIncrementalUpdateDate, ConnectorType, Servers.Clone(), ConnectionString, DataSource, Catalog, MDSServers.Clone(), MDSUseSelected, MDSHost, Exclude, DataSourceBackup, UseMDSIdentity, MDSIdentity == null ? null : MDSIdentity.Clone());
            });
        }

        /// <summary>
        /// Creates an exact copy of this object without Contacts
        /// </summary>
        public StorageBlackberryServerConnector CloneWithoutContacts() 
        {
            return ExecRead<StorageBlackberryServerConnector>(delegate 
            {
                // Only the servers lose their contacts; the MDS servers and identity are copied in
                // full.
                return new StorageBlackberryServerConnector(Columns.Clone(), SourceMailEntryID, LastUpdateSuccessful, LastFetchDate, LastUpdateDate, LastIncrementalUpdateDate, ConnectorType, Servers.CloneWithoutContacts(), ConnectionString, DataSource, Catalog, MDSServers.Clone(), MDSUseSelected, MDSHost, Exclude, DataSourceBackup, UseMDSIdentity, MDSIdentity == null ? null : MDSIdentity.Clone());
            });
        }

        /// <summary>
        /// Creates an immutable <see cref="BlackberryServerConnector"/>
        /// </summary>
        public BlackberryServerConnector ToContract() 
        {
            return ExecRead<BlackberryServerConnector>(delegate 
            {
                return new BlackberryServerConnector(Type, Name, Columns.ToContract(), SourceMailEntryID, LastUpdateSuccessful, LastFetchDate, LastUpdateDate, ConnectorType, Servers.ToContract(), ConnectionString, DataSource, Catalog, MDSServers.ToArray(), MDSUseSelected, MDSHost, Exclude, DataSourceBackup, UseMDSIdentity, MDSIdentity == null ? null : MDSIdentity.ToContract());
            });
        }

        /// <summary>
        /// Returns an array of all the BlackBerry Server Contacts
        /// </summary>
        public BlackberryContact[] GetConnectorContacts()
        {
            // Unlike most members, this reads Servers without taking the read lock.
            var allsource = new System.Collections.Generic.List<BlackberryContact>();
            foreach (StorageBlackberryServerService service in Servers)
                allsource.AddRange(service.ToContract().Contacts);
            return allsource.ToArray();
        }

        /// <summary>
        /// Gets the <see cref="BlackberryContact">Contacts</see> by service name
        /// </summary>
        /// <param name="serviceName">The name of a service</param>
        /// <returns>The <see cref="BlackberryContact">Contacts</see> in a service if this service was found; Otherwise null</returns>
        public BlackberryContact[] GetServerContacts(String serviceName) 
        {
            StorageBlackberryServerService server = Servers.FindService(serviceName);
            // A service name that is not found returns null, not an empty array.
            if (server == null)
                return null;

            return server.ToContract().Contacts;
        }

        #endregion Public methods (for Management only)
        #region Private methods

        /// <summary>
        /// Converts storage parameters to FullName property
        /// </summary>
        /// <param name="dataSource">Value for DataSource property</param>
        /// <param name="catalog">Value for Catalog property</param>
        /// <returns>String containing the name for this object instance</returns>
        internal static String MakeName(String dataSource, String catalog)
        {
            // Example: data source "SRV" and catalog "Db" give "SRV[Db]"; a null part turns into
            // an empty string.
            return (dataSource + "[" + catalog + "]");
        }

        private void CopyBaseContentDataFrom<T>(T item) where T : StorageItem
        {
            base.CopyContentDataFrom<T>(item);
        }

        #endregion Private methods
    }
}
