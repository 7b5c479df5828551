/*
 * Supplies the data dictionary library with the host's settings through
 * IDataDictionaryExternalData. The constructor reads app.config once and keeps four values in
 * readonly fields: the DataContext connection string, the trusted domain list from Config.Global,
 * and the agent's Exchange alias and server from Configuration_. Every other member returns a
 * fixed value, mostly null, zero, false or '\0', so app.config changes made after construction
 * reach no instance already built. RuntimeObjectsContainer.GlobalInit creates one instance and
 * passes it to DataDictionaryContainer.GlobalInit.
 */
using System;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.ContactSource;
using welvitec.ECOPlatform.ExchangeProvider;
using welvitec.ECOPlatform.ExchangeProvider.Content;
using welvitec.ECOPlatform.Service.Core.Configuration;

namespace welvitec.ECOPlatform.Service.Core.Runtime
{
    /// <summary>
    /// The host's data dictionary settings for DataDictionaryContainer, read once from app.config:
    /// the column dictionary's EntityClient string (connectionStrings DataContext), the trusted AD
    /// domains and the agent's mailbox. The host only reads columns, so the cache, configuration
    /// mail, BlackBerry and source settings are left at their type's default.
    /// </summary>
    internal sealed class DataDictionaryExternalData : IDataDictionaryExternalData
    {
        /// <summary>
        /// Null when app.config has no DataContext entry; construction still succeeds in that case.
        /// </summary>
        private readonly string _databaseConnectionString;
        /// <summary>
        /// The array Config.Global.TrustedDomains built at construction, empty rather than null
        /// when the setting is missing. TrustedActiveDirectoryDomains returns this same instance on
        /// every call, so a change to one element is seen by every later reader.
        /// </summary>
        private readonly string[] _trustedActiveDirectoryDomains;
        /// <summary>
        /// Alias and server name come from appSettings and are null when their keys are absent.
        /// </summary>
        private readonly string _defaultExchangeUserName;
        private readonly string _defaultExchangeServerName;

        public DataDictionaryExternalData()
        {
            // The ConnectionStrings indexer gives null for an unknown name, so the entry is
            // checked before its ConnectionString is read; without the check a missing DataContext
            // would throw here.
            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["DataContext"];
            _databaseConnectionString = connectionString == null ? null : connectionString.ConnectionString;
            // Splits on ';' and ',', trims, then drops empty parts: " a; ;b," becomes " a", " ",
            // "b" and "", then "a", "", "b" and "", and finally ["a", "b"].
            _trustedActiveDirectoryDomains = Config.Global.TrustedDomains;
            _defaultExchangeUserName = Configuration_.AgentExchangeAlias;
            _defaultExchangeServerName = Configuration_.AgentExchangeServerName;
        }

        public String DatabaseConnectionString { get { return _databaseConnectionString; } }
        /// <summary>
        /// Every binary cache setting is an empty value: version 0, null extension and paths, and a
        /// zero timeout, so consumers get null rather than an empty string for paths.
        /// </summary>
        public Int32 BinaryCacheActualVersion { get { return 0; } }
        public String BinaryCacheFileExtension { get { return null; } }
        public String BinaryCacheAcsListFilePath { get { return null; } }
        public String BinaryCacheBesListFilePath { get { return null; } }
        public TimeSpan ObsoleteBinaryCacheTimeout { get { return TimeSpan.Zero; } }
        public String DefaultExchangeUserName { get { return _defaultExchangeUserName; } }
        public String DefaultExchangeServerName { get { return _defaultExchangeServerName; } }
        public Int64 FirstCustomStorageColumnIndex { get { return 0; } }
        /// <summary>
        /// The type's default value, not read from configuration.
        /// </summary>
        public PortalContactsSearchOrder SortOrder { get { return default(PortalContactsSearchOrder); } }
        public ExchangeFieldValue MasterContactRepositoryMailClass { get { return null; } }
        public String MasterContactRepositoryMailSubject { get { return null; } }
        public ExchangeFieldValue[] DefaultMasterContactRepositoryMailPropertiesMail { get { return null; } }
        public ExchangeField AlternateContactSourceOrder { get { return null; } }
        /// <summary>
        /// A char cannot be null, so '\0' stands for no separator here and in the BlackBerry
        /// separators below.
        /// </summary>
        public char AlternateContactSourceOrderSeparator { get { return '\0'; } }
        public ExchangeField MasterContactRepositoryFolderEntryID { get { return null; } }
        public ExchangeField MasterContactRepositoryPath { get { return null; } }
        public String ReportProgressAcsItemNameParameter { get { return null; } }
        public String ReportProgressAcsActionErrorParameter { get { return null; } }
        public String ReportProgressBesItemNameParameter { get { return null; } }
        public String ReportProgressBesActionErrorParameter { get { return null; } }
        public String TokenSQLServerSourceProvider { get { return null; } }
        public String TokenMicrosoftJetSourceProvider { get { return null; } }
        public String TokenMicrosoftACESourceProvider { get { return null; } }
        public String TokenMicrosoftExcelSourceProvider { get { return null; } }
        public String TokenMicrosoftTextSourceProvider { get { return null; } }
        public String TokenSQLiteAttachSourceProvider { get { return null; } }
        public String TokenSalesForceSourceProvider { get { return null; } }
        /// <summary>
        /// All three trust rankings are 0 and do not come from app.config.
        /// </summary>
        public Int32 TrustRankingCustomACSsFirstIndex { get { return 0; } }
        public Int32 MasterContactRepositoryTrustRanking { get { return 0; } }
        public Int32 BESsPhoneNumberTrustRanking { get { return 0; } }
        public ExchangeFieldValue AlternateContactSourceMailClass { get { return null; } }
        public ExchangeField AlternateContactSourceFolderEntryID { get { return null; } }
        public ExchangeField AlternateContactSourceInactive { get { return null; } }
        public ExchangeField AlternateContactSourceDescription { get { return null; } }
        public ExchangeField AlternateContactSourceExchangeServer { get { return null; } }
        public ExchangeField AlternateContactSourceSMTP { get { return null; } }
        public ExchangeField AlternateContactSourcePath { get { return null; } }
        public ExchangeField AlternateContactSourceAdminsEmail { get { return null; } }
        public ExchangeField AlternateContactSourceAdmins { get { return null; } }
        public ExchangeField AlternateContactSourceConnectionString { get { return null; } }
        public ExchangeField AlternateContactSourceQuery { get { return null; } }
        /// <summary>
        /// The type is nullable, so null is returned instead of picking any HHMobileType member.
        /// </summary>
        public HHMobileType? BlackberryPhoneNumberType { get { return null; } }
        public String BlackberryServerQuerry { get { return null; } }
        public String BlackberryPhoneNumberColumn { get { return null; } }
        public String BlackberryPhoneNumberColumnName { get { return null; } }
        public String BlackberryPhoneNumberFieldName { get { return null; } }
        public String BlackberryServiceOrderSeparator { get { return null; } }
        public Char BlackberryServiceSeparator { get { return '\0'; } }
        public String BlackberryMDSServersSeparator { get { return null; } }
        public Char BlackberryMDSIdentitySeparator { get { return '\0'; } }
        public ExchangeFieldValue BlackberryServerMailClass { get { return null; } }
        public ExchangeField BlackberryServerConnectorType { get { return null; } }
        public ExchangeField BlackberryServerServices { get { return null; } }
        public ExchangeField BlackberryServerConnectionString { get { return null; } }
        public ExchangeField BlackberryServerDataSource { get { return null; } }
        public ExchangeField BlackberryServerCatalog { get { return null; } }
        public ExchangeField BlackberryServerMDSServers { get { return null; } }
        public ExchangeField BlackberryServerMDSUseSelected { get { return null; } }
        public ExchangeField BlackberryServerMDSHost { get { return null; } }
        public ExchangeField BlackberryServerExclude { get { return null; } }
        public ExchangeField BlackberryServerDataSourceBackup { get { return null; } }
        public ExchangeField BlackberryServerUseMDSIdentity { get { return null; } }
        public ExchangeField BlackberryServerMDSIdentity { get { return null; } }
        public String BlackberryContactServiceNameField { get { return null; } }
        public String BlackberryContactProtocolField { get { return null; } }
        public String BlackberryContactExchangeServerField { get { return null; } }
        public String[] BlackberryContactProtocolValues { get { return null; } }
        public String BlackberryContactExchangeServerValue { get { return null; } }
        public String SQLiteAttachmentQuerry { get { return null; } }
        public ExchangeField eXternalContactSourceGUID { get { return null; } }
        public ExchangeField eXternalContactSourcePassword { get { return null; } }
        public ExchangeField eXternalContactSourceEncryptZIP { get { return null; } }
        /// <summary>
        /// The Active Directory source name, mail entry id and Exchange fields are null, and
        /// recursive domain lookup is false; only the trusted domain list carries configured data.
        /// </summary>
        public String ActiveDirectorySourceName { get { return null; } }
        public String[] TrustedActiveDirectoryDomains { get { return _trustedActiveDirectoryDomains; } }
        public String ActiveDirectoryMailEntryID { get { return null; } }
        public ExchangeField ActiveDirectoryAcsGuid { get { return null; } }
        public ExchangeField ActiveDirectoryAcsDataDictionary { get { return null; } }
        public ExchangeField ActiveDirectoryAcsMergeOnly { get { return null; } }
        public Boolean ActiveDirectoryUseRecursiveADDomain { get { return false; } }
        /// <summary>
        /// Includes the leading dot, so a ReferenceXmlFileType member name plus this value gives
        /// the file name, for example EPS becomes EPS.xml.
        /// </summary>
        public String ReferenceXmlFileExtension { get { return ".xml"; } }
        /// <summary>
        /// Fixed at 1000; no app.config key changes it.
        /// </summary>
        public Int32 ReferenceXmlFileReloadWaitInterval { get { return 1000; } }
        /// <summary>
        /// The MCL id column and merged contacts item name are null, not empty strings.
        /// </summary>
        public String MCLIDColumnName { get { return null; } }
        public String MergedContactsDataDictionaryName { get { return null; } }
        public String McrContactPictureExchangeDisplayName { get { return null; } }
        public Int32? McrContactPictureSize { get { return null; } }

        /// <summary>
        /// Ignores exchangeProvider and returns null for any mailbox it points at;
        /// GetMcrFolderEntryID and GetXCSFolderEntryID below behave the same way.
        /// </summary>
        public String GetIAInfoFolderEntryID(IExchangeProvider exchangeProvider)
        {
            return null;
        }

        public String GetMcrFolderEntryID(IExchangeProvider exchangeProvider)
        {
            return null;
        }

        public String GetXCSFolderEntryID(IExchangeProvider exchangeProvider)
        {
            return null;
        }
    }
}
