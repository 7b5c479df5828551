/*
 * Holds one BlackBerry server connector as data. The `SourceItem` base carries the type, name,
 * columns and update state. This class adds the database connection settings, the MDS settings
 * with an optional login, and the services, whose contacts are reached through `Servers` and each
 * service's `Contacts`. The constructor assigns each argument to the property of the same name and
 * stores the arrays by reference.
 */
using System;

namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>A BlackBerry server connector (BES), its services and their contacts.</summary>
    public class BlackberryServerConnector : SourceItem
    {
        /// <summary>
        /// Runs of same-typed arguments (several strings in a row, and the two bools) compile even
        /// when swapped, so the order must be kept.
        /// </summary>
        public BlackberryServerConnector(DataDictionaryItemType type, string name, DataDictionaryColumn[] columns, string sourceMailEntryID,
                                         bool lastUpdateSuccessful, DateTime lastFetchDate, DateTime lastUpdateDate, string connectorType,
                                         BlackberryServerService[] servers, string connectionString, string dataSource, string catalog,
                                         string[] mdsServers, bool mdsUseSelected, string mdsHost, string exclude, string dataSourceBackup,
                                         bool useMDSIdentity, BlackberryServerMdsIdentity mdsIdentity)
            : base(type, name, columns, sourceMailEntryID, lastUpdateSuccessful, lastFetchDate, lastUpdateDate)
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
            // Stored whether or not `UseMDSIdentity` is true; the constructor does not tie the two
            // together.
            MDSIdentity = mdsIdentity;
        }

        public string ConnectorType { get; set; }
        public BlackberryServerService[] Servers { get; set; }
        public string ConnectionString { get; set; }
        public string DataSource { get; set; }
        public string Catalog { get; set; }
        public string[] MDSServers { get; set; }
        public bool MDSUseSelected { get; set; }
        public string MDSHost { get; set; }
        public string Exclude { get; set; }
        public string DataSourceBackup { get; set; }
        public bool UseMDSIdentity { get; set; }
        public BlackberryServerMdsIdentity MDSIdentity { get; set; }
    }
}
