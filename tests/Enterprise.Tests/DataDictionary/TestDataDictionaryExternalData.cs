/*
 * Supplies the fixed settings that DataDictionaryContainer.GlobalInit reads through
 * IDataDictionaryExternalData. Most members return constants; every ExchangeField member is built
 * anew on each read, either as the message class property with a fixed tag or through Named as a
 * string property addressed by name in the PublicStrings set. The cache list paths are computed
 * from Runtime.DataDictionaryPath on each read. McrFolderEntryID and SortOrder are the only
 * settable members, and McrFolderEntryID feeds the default MCR mail properties.
 */
using System;
using System.IO;
using welvitec.Core.Common;
using welvitec.Core.Redemption;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.ContactSource;
using welvitec.ECOPlatform.ExchangeProvider;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace Enterprise.Tests.DataDictionary
{
    /// <summary>
    /// The caller's settings that DataDictionaryContainer.GlobalInit takes: cache version 2 in
    /// Runtime.DataDictionaryPath, configuration mails in the public folder "IA-Info", the MCR in the
    /// public folder "Shared Contacts", string-named properties in PS_PUBLIC_STRINGS, the AD domain
    /// example.test.
    /// </summary>
    public sealed class TestDataDictionaryExternalData : IDataDictionaryExternalData
    {
        private const string PublicStrings = "{00020329-0000-0000-C000-000000000046}";
        /// <summary>
        /// The message class property, addressed by fixed tag rather than by name; the MCR, ACS and
        /// BES mail class values all use it.
        /// </summary>
        private static readonly ExchangeField MessageClass = new ExchangeField("MessageClass", 0x001A001F, null, null, RDOPropType.PT_STRING8, null);

        /// <summary>
        /// Folder paths as arrays of folder names; IAInfoPath is looked up with the public store
        /// given explicitly, McrPath through the overload without a store type.
        /// </summary>
        public static readonly string[] IAInfoPath = { "IA-Info" };
        public static readonly string[] McrPath = { "Shared Contacts" };

        /// <summary>
        /// Builds a PT_STRING8 field with no tag, named by name in the PublicStrings property set;
        /// each call makes a new instance.
        /// </summary>
        private static ExchangeField Named(string name)
        {
            return new ExchangeField(name, null, name, PublicStrings, RDOPropType.PT_STRING8, null);
        }

        /// <summary>The entry id of the MCR folder, written to a new MCR configuration mail.</summary>
        public string McrFolderEntryID { get; set; }

        /// <summary>
        /// An Entity Framework style connection string: the model's three metadata resources from
        /// the DataDictionary assembly, then the SqlClient provider and its own connection string.
        /// </summary>
        public string DatabaseConnectionString
        {
            get
            {
                return "metadata=res://welvitec.ECOPlatform.DataDictionary/DataModel.csdl|res://welvitec.ECOPlatform.DataDictionary/DataModel.ssdl|" +
                       "res://welvitec.ECOPlatform.DataDictionary/DataModel.msl;provider=System.Data.SqlClient;" +
                       "provider connection string=\"Data Source=127.0.0.1,1433;Initial Catalog=DataDictionary;User ID=dd;Password=dd\"";
            }
        }

        /// <summary>
        /// Version 2 and the .dat extension give the _v2.dat names of the two list files below,
        /// which are built from Runtime.DataDictionaryPath on every read and so follow any later
        /// change of that path.
        /// </summary>
        public int BinaryCacheActualVersion { get { return 2; } }
        public string BinaryCacheFileExtension { get { return ".dat"; } }
        public string BinaryCacheAcsListFilePath { get { return Path.Combine(Runtime.DataDictionaryPath, "ACSList_v2.dat"); } }
        public string BinaryCacheBesListFilePath { get { return Path.Combine(Runtime.DataDictionaryPath, "BESList_v2.dat"); } }
        public TimeSpan ObsoleteBinaryCacheTimeout { get { return TimeSpan.FromDays(1); } }

        /// <summary>
        /// Both defaults are null.
        /// </summary>
        public string DefaultExchangeUserName { get { return null; } }
        public string DefaultExchangeServerName { get { return null; } }
        public string GetIAInfoFolderEntryID(IExchangeProvider exchangeProvider) { return exchangeProvider.GetFolderEntryID(IAInfoPath, ExchangeStoreType.PublicStore); }
        public string GetMcrFolderEntryID(IExchangeProvider exchangeProvider) { return exchangeProvider.GetFolderEntryID(McrPath); }
        /// <summary>
        /// The XCS folder is the same IA-Info folder, found by the same lookup.
        /// </summary>
        public string GetXCSFolderEntryID(IExchangeProvider exchangeProvider) { return GetIAInfoFolderEntryID(exchangeProvider); }

        /// <summary>
        /// Custom storage columns are numbered from 10000.
        /// </summary>
        public long FirstCustomStorageColumnIndex { get { return 10000; } }
        /// <summary>
        /// Settable; left unset it holds the enum's default value.
        /// </summary>
        public PortalContactsSearchOrder SortOrder { get; set; }

        /// <summary>
        /// Each configuration mail kind has its own IPM.Note message class: MCR here, ACS and BES
        /// further down.
        /// </summary>
        public ExchangeFieldValue MasterContactRepositoryMailClass { get { return new ExchangeFieldValue(MessageClass, "IPM.Note.DataDictionary.MCR"); } }
        public string MasterContactRepositoryMailSubject { get { return "Master Contact Repository"; } }
        /// <summary>
        /// Subject plus the MCR folder entry id; the second value is whatever McrFolderEntryID
        /// holds at the time of the read, null until a caller sets it.
        /// </summary>
        public ExchangeFieldValue[] DefaultMasterContactRepositoryMailPropertiesMail
        {
            get
            {
                return new[]
                {
                    new ExchangeFieldValue(ExchangeField.Subject, MasterContactRepositoryMailSubject),
                    new ExchangeFieldValue(MasterContactRepositoryFolderEntryID, McrFolderEntryID)
                };
            }
        }
        public ExchangeField AlternateContactSourceOrder { get { return Named("ddAcsOrder"); } }
        public char AlternateContactSourceOrderSeparator { get { return ';'; } }
        public ExchangeField MasterContactRepositoryFolderEntryID { get { return Named("ddMcrFolderEntryID"); } }
        public ExchangeField MasterContactRepositoryPath { get { return Named("ddMcrPath"); } }

        /// <summary>
        /// ACS and BES progress reports use the same item and error parameter names.
        /// </summary>
        public string ReportProgressAcsItemNameParameter { get { return "item"; } }
        public string ReportProgressAcsActionErrorParameter { get { return "error"; } }
        public string ReportProgressBesItemNameParameter { get { return "item"; } }
        public string ReportProgressBesActionErrorParameter { get { return "error"; } }

        public string TokenSQLServerSourceProvider { get { return "SQLOLEDB"; } }
        public string TokenMicrosoftJetSourceProvider { get { return "Microsoft.Jet.OLEDB"; } }
        public string TokenMicrosoftACESourceProvider { get { return "Microsoft.ACE.OLEDB"; } }
        public string TokenMicrosoftExcelSourceProvider { get { return "Excel"; } }
        public string TokenMicrosoftTextSourceProvider { get { return "text"; } }
        public string TokenSQLiteAttachSourceProvider { get { return "SQLite"; } }
        public string TokenSalesForceSourceProvider { get { return "SalesForce"; } }

        /// <summary>
        /// Trust rankings: the MCR has 1, BES phone numbers 5, and custom ACSs start at 10.
        /// </summary>
        public int TrustRankingCustomACSsFirstIndex { get { return 10; } }
        public int MasterContactRepositoryTrustRanking { get { return 1; } }
        public int BESsPhoneNumberTrustRanking { get { return 5; } }

        public ExchangeFieldValue AlternateContactSourceMailClass { get { return new ExchangeFieldValue(MessageClass, "IPM.Note.DataDictionary.ACS"); } }
        public ExchangeField AlternateContactSourceFolderEntryID { get { return Named("ddAcsFolderEntryID"); } }
        public ExchangeField AlternateContactSourceInactive { get { return Named("ddAcsInactive"); } }
        public ExchangeField AlternateContactSourceDescription { get { return Named("ddAcsDescription"); } }
        public ExchangeField AlternateContactSourceExchangeServer { get { return Named("ddAcsExchangeServer"); } }
        public ExchangeField AlternateContactSourceSMTP { get { return Named("ddAcsSmtp"); } }
        public ExchangeField AlternateContactSourcePath { get { return Named("ddAcsPath"); } }
        public ExchangeField AlternateContactSourceAdminsEmail { get { return Named("ddAcsAdminsEmail"); } }
        public ExchangeField AlternateContactSourceAdmins { get { return Named("ddAcsAdmins"); } }
        public ExchangeField AlternateContactSourceConnectionString { get { return Named("ddAcsConnectionString"); } }
        public ExchangeField AlternateContactSourceQuery { get { return Named("ddAcsQuery"); } }

        public HHMobileType? BlackberryPhoneNumberType { get { return HHMobileType.MobilePhone; } }
        /// <summary>
        /// The query carries the #PHONE# placeholder named by BlackberryPhoneNumberColumnName, and
        /// the column template carries the #FIELD# placeholder named by
        /// BlackberryPhoneNumberFieldName, so tokens and templates must change together.
        /// </summary>
        public string BlackberryServerQuerry { get { return "SELECT DisplayName, ServiceName, Protocol, ServerDN, #PHONE# FROM UserConfig"; } }
        public string BlackberryPhoneNumberColumn { get { return "PhoneNumber AS #FIELD#"; } }
        public string BlackberryPhoneNumberColumnName { get { return "#PHONE#"; } }
        public string BlackberryPhoneNumberFieldName { get { return "#FIELD#"; } }
        /// <summary>
        /// Separators for service order lists, service lists, MDS server lists and MDS identities;
        /// two are strings and two are chars.
        /// </summary>
        public string BlackberryServiceOrderSeparator { get { return "|"; } }
        public char BlackberryServiceSeparator { get { return ','; } }
        public string BlackberryMDSServersSeparator { get { return ";"; } }
        public char BlackberryMDSIdentitySeparator { get { return ':'; } }
        public ExchangeFieldValue BlackberryServerMailClass { get { return new ExchangeFieldValue(MessageClass, "IPM.Note.DataDictionary.BES"); } }
        public ExchangeField BlackberryServerConnectorType { get { return Named("ddBesConnectorType"); } }
        public ExchangeField BlackberryServerServices { get { return Named("ddBesServices"); } }
        public ExchangeField BlackberryServerConnectionString { get { return Named("ddBesConnectionString"); } }
        public ExchangeField BlackberryServerDataSource { get { return Named("ddBesDataSource"); } }
        public ExchangeField BlackberryServerCatalog { get { return Named("ddBesCatalog"); } }
        public ExchangeField BlackberryServerMDSServers { get { return Named("ddBesMdsServers"); } }
        public ExchangeField BlackberryServerMDSUseSelected { get { return Named("ddBesMdsUseSelected"); } }
        public ExchangeField BlackberryServerMDSHost { get { return Named("ddBesMdsHost"); } }
        public ExchangeField BlackberryServerExclude { get { return Named("ddBesExclude"); } }
        public ExchangeField BlackberryServerDataSourceBackup { get { return Named("ddBesDataSourceBackup"); } }
        public ExchangeField BlackberryServerUseMDSIdentity { get { return Named("ddBesUseMdsIdentity"); } }
        public ExchangeField BlackberryServerMDSIdentity { get { return Named("ddBesMdsIdentity"); } }
        public string BlackberryContactServiceNameField { get { return "ServiceName"; } }
        public string BlackberryContactProtocolField { get { return "Protocol"; } }
        public string BlackberryContactExchangeServerField { get { return "ServerDN"; } }
        /// <summary>
        /// Values paired with the Protocol and ServerDN column names just above: two protocol names
        /// and a server DN prefix.
        /// </summary>
        public string[] BlackberryContactProtocolValues { get { return new[] { "MAPI", "DOMINO" }; } }
        public string BlackberryContactExchangeServerValue { get { return "/cn=Servers/cn="; } }

        public string SQLiteAttachmentQuerry { get { return "SELECT * FROM Contacts"; } }
        public ExchangeField eXternalContactSourceGUID { get { return Named("ddXcsGuid"); } }
        public ExchangeField eXternalContactSourcePassword { get { return Named("ddXcsPassword"); } }
        public ExchangeField eXternalContactSourceEncryptZIP { get { return Named("ddXcsEncryptZip"); } }

        public string ActiveDirectorySourceName { get { return "Active Directory"; } }
        /// <summary>
        /// A single trusted domain, the same one the Active Directory tests search.
        /// </summary>
        public string[] TrustedActiveDirectoryDomains { get { return new[] { "example.test" }; } }
        /// <summary>
        /// A fixed text rather than an id read from a store.
        /// </summary>
        public string ActiveDirectoryMailEntryID { get { return "ACTIVEDIRECTORY"; } }
        public ExchangeField ActiveDirectoryAcsGuid { get { return Named("ddAdGuid"); } }
        public ExchangeField ActiveDirectoryAcsDataDictionary { get { return Named("ddAdDataDictionary"); } }
        public ExchangeField ActiveDirectoryAcsMergeOnly { get { return Named("ddAdMergeOnly"); } }
        /// <summary>
        /// Recursive domain lookup is off.
        /// </summary>
        public bool ActiveDirectoryUseRecursiveADDomain { get { return false; } }

        public string ReferenceXmlFileExtension { get { return ".xml"; } }
        /// <summary>
        /// Reload wait of 100, the same value the watcher test passes to SourceFileWatcher.
        /// </summary>
        public int ReferenceXmlFileReloadWaitInterval { get { return 100; } }
        public string MCLIDColumnName { get { return "MCLID"; } }
        public string MergedContactsDataDictionaryName { get { return "Merged Contacts"; } }
        public string McrContactPictureExchangeDisplayName { get { return "McrContactPicture.jpg"; } }
        /// <summary>
        /// A non-null 96; the int? type lets other settings return null instead.
        /// </summary>
        public int? McrContactPictureSize { get { return 96; } }
    }
}
