/*
 * Subclasses supply LoadColumns, LoadContacts, GetContactsCount and GetContactByUID. This base
 * caches the results of the first three behind locks. Columns has its own lock, while Contacts and
 * ContactsCount share one, so a count request waits while contacts are loading and the other way
 * round. FromACS maps an alternate contact source type to a concrete provider and takes Exchange
 * and Active Directory settings from DataDictionaryContainer.eData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welvitec.Core;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.Database;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
    /// <summary>
    /// A source of contacts. Columns, contacts and their count are each read from the source once,
    /// on first use.
    /// </summary>
    public abstract class ContactSourceProviderBase : Disposable
    {
        /// <summary>
        /// May be null, in which case no progress is reported.
        /// </summary>
        private readonly Action<int> _setCompletion;
        /// <summary>
        /// Progress values reported just before and just after loading contacts. Nothing is
        /// reported in between.
        /// </summary>
        private readonly int _minCompletion;
        private readonly int _maxCompletion;
        /// <summary>
        /// Null means all columns are kept. Otherwise each column's FieldName is matched against
        /// these names, ignoring case.
        /// </summary>
        private readonly string[] _specificColumns;
        private readonly object _columnsLockObject = new object();
        private readonly object _contactsLockObject = new object();
        private SourceProviderColumnCollection _columns;
        private SourceProviderContactCollection _contacts;
        /// <summary>
        /// Null until first read. The nullable keeps a count of 0 cached as well.
        /// </summary>
        private int? _contactsCount;

        protected ContactSourceProviderBase(string sourceName, ContactSourceProviderType providerType, Action<int> setCompletion,
                                            int minCompletion, int maxCompletion, string[] specificColumns)
        {
            SourceName = sourceName;
            ProviderType = providerType;
            _setCompletion = setCompletion;
            _minCompletion = minCompletion;
            _maxCompletion = maxCompletion;
            _specificColumns = specificColumns;
        }

        public string SourceName { get; private set; }

        protected ContactSourceProviderType ProviderType { get; private set; }

        protected string DisplaySourceName
        {
            // Example: SourceName 'Sales' with type Exchange gives '[Sales<Exchange>] source'.
            get { return "[" + SourceName + "<" + ProviderType + ">] source"; }
        }

        protected abstract IEnumerable<SourceProviderColumn> LoadColumns();

        protected abstract IEnumerable<SourceProviderContact> LoadContacts();

        protected abstract int GetContactsCount();

        internal abstract SourceProviderContact GetContactByUID(string uniqueID, IDictionary<string, string> restrictions = null);

        /// <summary>
        /// The source's columns; only those named in specificColumns when it was given.
        /// </summary>
        public SourceProviderColumnCollection Columns
        {
            get
            {
                lock (_columnsLockObject)
                {
                    if (_columns == null)
                    {
                        IEnumerable<SourceProviderColumn> columns = LoadColumns();
                        if (_specificColumns != null)
                            columns = columns.Where(column => _specificColumns.Contains(column.FieldName, StringComparer.OrdinalIgnoreCase));
                        _columns = new SourceProviderColumnCollection(columns);
                    }

                    return _columns;
                }
            }
        }

        /// <summary>
        /// The source's contacts; progress goes from minCompletion to maxCompletion while they are read.
        /// </summary>
        public SourceProviderContactCollection Contacts
        {
            get
            {
                lock (_contactsLockObject)
                {
                    // If LoadContacts throws, _contacts stays null and the maximum progress is
                    // never reported, so the next read starts again from the minimum.
                    if (_contacts == null)
                    {
                        if (_setCompletion != null)
                            _setCompletion(_minCompletion);
                        _contacts = new SourceProviderContactCollection(LoadContacts());
                        if (_setCompletion != null)
                            _setCompletion(_maxCompletion);
                    }

                    return _contacts;
                }
            }
        }

        public int ContactsCount
        {
            get
            {
                lock (_contactsLockObject)
                {
                    // The count comes from GetContactsCount, not from Contacts, so it does not
                    // load the contacts. It is cached only after GetContactsCount returns.
                    if (!_contactsCount.HasValue)
                        _contactsCount = GetContactsCount();
                    return _contactsCount.Value;
                }
            }
        }

        /// <summary>
        /// The provider of an alternate contact source, chosen by its type.
        /// </summary>
        internal static ContactSourceProviderBase FromACS(Action<int> setCompletion, int minCompletion, int maxCompletion, string[] specificColumns,
                                                          DataDictionaryItemType type, string name, string folderEntryID, string smtp,
                                                          string connectionString, string query)
        {
            // eData is used only by the Exchange and Active Directory cases.
            IDataDictionaryExternalData eData = DataDictionaryContainer.eData;
            switch (type)
            {
                // Mcr and Outlook both open the default Exchange user's public store. They differ
                // only in the source type, which the provider passes on when reading columns and
                // contacts.
                case DataDictionaryItemType.Mcr:
                    return new ExchangeSourceProvider(name, setCompletion, minCompletion, maxCompletion, specificColumns, eData.DefaultExchangeUserName,
                                                      eData.DefaultExchangeServerName, ExchangeStoreType.PublicStore, folderEntryID,
                                                      ExchangeSourceType.MasterContactRepository);
                case DataDictionaryItemType.Outlook:
                    return new ExchangeSourceProvider(name, setCompletion, minCompletion, maxCompletion, specificColumns, eData.DefaultExchangeUserName,
                                                      eData.DefaultExchangeServerName, ExchangeStoreType.PublicStore, folderEntryID,
                                                      ExchangeSourceType.AnyPublicFolder);
                // Smtp opens the mailbox of the given address rather than the default user's, and
                // passes no server name.
                case DataDictionaryItemType.Smtp:
                    return new ExchangeSourceProvider(name, setCompletion, minCompletion, maxCompletion, specificColumns, smtp, null,
                                                      ExchangeStoreType.MailboxStore, folderEntryID, ExchangeSourceType.AnyPublicFolder);
                case DataDictionaryItemType.ActiveDirectory:
                    // The name, folderEntryID, connectionString and query arguments are not passed
                    // to this provider.
                    return new ActiveDirectorySourceProvider(setCompletion, minCompletion, maxCompletion, eData.ActiveDirectoryUseRecursiveADDomain, specificColumns);
                case DataDictionaryItemType.SqlServer:
                    // SQL Server uses the plain OLE provider, while Access, Excel and Text share
                    // the file variant.
                    return new AlternateOleSourceProvider(name, setCompletion, minCompletion, maxCompletion, specificColumns, connectionString, query);
                case DataDictionaryItemType.Access:
                case DataDictionaryItemType.Excel:
                case DataDictionaryItemType.Text:
                    return new AlternateOleFileSourceProvider(name, setCompletion, minCompletion, maxCompletion, specificColumns, connectionString, query);
                case DataDictionaryItemType.Sqlite:
                case DataDictionaryItemType.SalesForce:
                    // Known types with no provider throw NotSupportedException, which differs from
                    // the ArgumentException thrown for a value outside all cases.
                    throw new NotSupportedException("[" + type + "] source of [" + name + "] ACS has no contact source provider");
                default:
                    throw new ArgumentException("[" + type + "] is unknown type of [" + name + "] ACS", "type");
            }
        }
    }
}
