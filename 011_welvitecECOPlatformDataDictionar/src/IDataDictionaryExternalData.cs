using System;
using welvitec.ECOPlatform.DataDictionary.ContactSource;
using welvitec.ECOPlatform.DataDictionary.Exchange;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.ExchangeProvider;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace welvitec.ECOPlatform.DataDictionary
{
    /// <summary>
    /// Supplies every deployment setting the DataDictionary reads: storage locations, Exchange
    /// field descriptors for each contact source, driver names and the trust rankings used in
    /// merging.
    /// </summary>
    public interface IDataDictionaryExternalData
    {
        #region Fields

        /// <summary>
        /// Строка подключения к БД DataDictionaryManager, хранящей телефоны, доп. информацию и элементы данных
        /// </summary>
        String DatabaseConnectionString { get; }
        /// <summary>
        /// Актуальная версия текущей реализации BinaryCache 
        /// </summary>
        Int32 BinaryCacheActualVersion { get; }
        /// <summary>
        /// Расширение файлов бинарного кэша
        /// </summary>
        String BinaryCacheFileExtension { get; }
        /// <summary>
        /// Файл бинарного кэша с информацией будет храниться в подкаталоге, задаваемом следующей константой.
        /// В противном случае, в случае отсутствия константы - в исполняемом каталоге (EXE)
        /// </summary>
        String BinaryCacheAcsListFilePath { get; }
        /// <summary>
        /// Binary cache subfolder for the BES list, the counterpart of the ACS path above.
        /// </summary>
        String BinaryCacheBesListFilePath { get; }
        /// <summary>
        /// Таймаут устаревания бинарного кэша
        /// </summary>
        TimeSpan ObsoleteBinaryCacheTimeout { get; }

        /// <summary>
        /// Альтернативный логин для доступа к Exchange-серверу
        /// </summary>
        String DefaultExchangeUserName { get; }
        /// <summary>
        /// Сервер для доступа к глобальному каталогу адресов Exchange
        /// </summary>
        String DefaultExchangeServerName { get; }

        /// <summary>
        /// Идентификатор папки информации, в которой хранится информация о DataDictionary, по указанному exchangeProvider
        /// </summary>
        /// <param name="exchangeProvider">Exchange-провайдер</param>
        /// <returns>Идентификатор папки информации, в которой хранится информация о DataDictionary</returns>
        String GetIAInfoFolderEntryID(IExchangeProvider exchangeProvider);
        /// <summary>
        /// Идентификатор папки почты по умолчанию для указанного exchangeProvider
        /// </summary>
        /// <param name="exchangeProvider">Exchange-провайдер</param>
        /// <returns>Идентификатор папки почты по умолчанию</returns>
        String GetMcrFolderEntryID(IExchangeProvider exchangeProvider);

        /// <summary>
        /// Предоставляет внешний extension столбац контактов
        /// </summary>
        Int64 FirstCustomStorageColumnIndex { get; }

        /// <summary>
        /// Используемый порядок сортировки контактов в результирующих таблицах для
        /// набора данных Mobile PIM
        /// </summary>
        PortalContactsSearchOrder SortOrder { get; }

        #endregion

        #region MCR City

        /// <summary>
        /// Класс почтового сообщения (MailClass), в котором хранится общий список новых контактов (Master Contact Repository, MCR)
        /// </summary>
        ExchangeFieldValue MasterContactRepositoryMailClass { get; }
        /// <summary>
        /// Тема (Subject) письма, в котором хранится отстортированный список новых контактов (Master Contact Repository, MCR)
        /// </summary>
        String MasterContactRepositoryMailSubject { get; }
        /// <summary>
        /// Список свойств/значений почтового сообщения, в котором хранится отстортированный список новых контактов (Master Contact Repository, MCR)
        /// </summary>
        ExchangeFieldValue[] DefaultMasterContactRepositoryMailPropertiesMail { get; }

        /// <summary>
        /// Правила присвоения источникам контактов приоритетов для определения 
        /// какая версия контакта будет использована в случае совпабения по ключу 
        /// (во всех источниках данных)
        /// </summary>
        ExchangeField AlternateContactSourceOrder { get; }
        /// <summary>
        /// Разделитель, используемый в строке, задаваемой константой (AlternateContactSourceOrder)
        /// </summary>
        char AlternateContactSourceOrderSeparator { get; }
        
        /// <summary>
        /// Идентификатор папки с отстортированным списком новых контактов (Master Contact Repository, MCR)
        /// </summary>
        ExchangeField MasterContactRepositoryFolderEntryID { get; }
        /// <summary>
        /// Путь к папке с отстортированным списком новых контактов (Master Contact Repository, MCR)
        /// </summary>
        ExchangeField MasterContactRepositoryPath { get; }

        #endregion

        #region DataDictionary Agent (НЕ ВЫНОСИТЬ В КОНТРАКТ!)

        /// <summary>
        /// Тэг операции в документе итераций (см. функцию DDMCallback и companion)
        /// </summary>
        String ReportProgressAcsItemNameParameter { get; }
        /// <summary>
        /// Тэг операции в документе итераций (см. функцию DDMCallback и companion)
        /// </summary>
        String ReportProgressAcsActionErrorParameter { get; }
        /// <summary>
        /// Тэг операции в документе итераций (см. функцию DDMCallback и companion)
        /// </summary>
        String ReportProgressBesItemNameParameter { get; }
        /// <summary>
        /// Тэг операции в документе итераций (см. функцию DDMCallback и companion)
        /// </summary>
        String ReportProgressBesActionErrorParameter { get; }

        #endregion

        #region Data Source Connectors

        /// <summary>
        /// Имя драйвера для SQL-соединения
        /// </summary>
        String TokenSQLServerSourceProvider { get; }
        /// <summary>
        /// Имя драйвера соединений MS JetDB
        /// </summary>
        String TokenMicrosoftJetSourceProvider { get; }
        /// <summary>
        /// Имя драйвера соединений MS ACE
        /// </summary>
        String TokenMicrosoftACESourceProvider { get; }
        /// <summary>
        /// Имя драйвера Excel-соединений (10xlsx, etc) (данная константа не используется в Exchange - 
        /// необходимо задействовать Extended Properties)
        /// </summary>
        String TokenMicrosoftExcelSourceProvider { get; }
        /// <summary>
        /// Имя драйвера для TXT-соединения
        /// </summary>
        String TokenMicrosoftTextSourceProvider { get; }
        /// <summary>
        /// Имя драйвера для SQLite-соединения
        /// </summary>
        String TokenSQLiteAttachSourceProvider { get; }
        /// <summary>
        /// Имя драйвера для подключения к SalesForce
        /// </summary>
        String TokenSalesForceSourceProvider { get; }

        #endregion

        #region MCR City

        /// <summary>
        /// Порядок сортировки/приоритета источников контактов (ACS), подключенных
        /// к MCR
        /// </summary>
        Int32 TrustRankingCustomACSsFirstIndex { get; }
        /// <summary>
        /// Порядок сортировки/приоритета общего справочника контактов, используемого в
        /// мобильных приложениях предприятия
        /// </summary>
        Int32 MasterContactRepositoryTrustRanking { get; }

        /// <summary>
        /// Порядок сортировки/приоритета контактов из BlackBerry Enterprise Server
        /// </summary>
        Int32 BESsPhoneNumberTrustRanking { get; }
        
        #endregion

        #region Alternative Contact Source (ACS)

        /// <summary>
        /// Класс почтового сообщения (mail class), описывающий источник контактов - 
        /// закладки на контакты
        /// </summary>
        ExchangeFieldValue AlternateContactSourceMailClass { get; }
        /// <summary>
        /// Поле, хранящее идентификатор папки с контактами
        /// </summary>
        ExchangeField AlternateContactSourceFolderEntryID { get; }
        /// <summary>
        /// Поле, определяющее активен ли источник контактов
        /// </summary>
        ExchangeField AlternateContactSourceInactive { get; }
        /// <summary>
        /// Field that holds the description text of the contact source.
        /// </summary>
        ExchangeField AlternateContactSourceDescription { get; }
        /// <summary>
        /// Поле, хранящее имя сервера Exchange, при гостевом доступе
        /// </summary>
        ExchangeField AlternateContactSourceExchangeServer { get; }
        /// <summary>
        /// Поле, хранящее e-mail сервера Exchange, при гостевом доступе
        /// </summary>
        ExchangeField AlternateContactSourceSMTP { get; }
        /// <summary>
        /// Field that holds the folder path of the contact source.
        /// </summary>
        ExchangeField AlternateContactSourcePath { get; }
        /// <summary>
        /// Field that holds the administrators' e-mail addresses for the contact source.
        /// </summary>
        ExchangeField AlternateContactSourceAdminsEmail { get; }
        /// <summary>
        /// Field that holds the administrators of the contact source.
        /// </summary>
        ExchangeField AlternateContactSourceAdmins { get; }
        /// <summary>
        /// Cтрока подключения (connection string) для внешнего источника контактов
        /// </summary>
        ExchangeField AlternateContactSourceConnectionString { get; }
        /// <summary>
        /// SQL-запрос, определяющий все необходимые контакты во внешнем источнике контактов
        /// </summary>
        ExchangeField AlternateContactSourceQuery { get; }

        #endregion

        /// <summary>
        /// Nullable, so a null value means no number type is set for BlackBerry numbers, which is
        /// distinct from HHMobileType.Ignore.
        /// </summary>
        HHMobileType? BlackberryPhoneNumberType { get; }

        #region BES City
        /// <summary>
        /// Query run against the BlackBerry server database; the name is spelled this way and is
        /// referenced by that spelling.
        /// </summary>
        String BlackberryServerQuerry { get; }
        /// <summary>
        /// Кoнстанта, определяющая имена колонки, хранящей список лицензированных пользователей BES.
        /// В случае если имя источника данных - имя столбца, документацию см.
        /// http://msdn.microsoft.com/en-us/library/bb264501.aspx
        /// </summary>
        String BlackberryPhoneNumberColumn { get; }
        /// <summary>
        /// Name of the BES column that holds the phone number.
        /// </summary>
        String BlackberryPhoneNumberColumnName { get; }
        /// <summary>
        /// Name of the contact field into which the BES phone number is written.
        /// </summary>
        String BlackberryPhoneNumberFieldName { get; }
        /// <summary>
        /// Константа, определяюшая разделитель для строки с перечислением сервисов - 
        /// значений, определенных следующими константами
        /// </summary>
        String BlackberryServiceOrderSeparator { get; }
        /// <summary>
        /// Разделить, используемый в строке, задаваемой константой (BlackberryMDSServices) 
        /// с перечислением серверов BES
        /// </summary>
        Char BlackberryServiceSeparator { get; }
        /// <summary>
        /// Separator for the list of MDS servers; this is a string, unlike the single-character
        /// service separator above.
        /// </summary>
        String BlackberryMDSServersSeparator { get; }
        /// <summary>
        /// Single character that splits the value of BlackberryServerMDSIdentity into its parts.
        /// </summary>
        Char BlackberryMDSIdentitySeparator { get; }
        /// <summary>
        /// Класс почтового сообщения (MailClass), определяющий, какие свойства соединения с
        /// BES хранятся в MDS-профиле
        /// </summary>
        ExchangeFieldValue BlackberryServerMailClass { get; }
        /// <summary>
        /// Поле, определяющее тип провайдера BES, который используется в данном MDS-профиле.
        /// MS SQL, RPC или WSE 
        /// </summary>
        ExchangeField BlackberryServerConnectorType { get; }
        /// <summary>
        /// Перечень активный сервисов - значений, определенных следующими константами
        /// </summary>
        ExchangeField BlackberryServerServices { get; }
        /// <summary>
        /// Строка подключения к совместной базе BES (имена + пароли / IP + пароли /etc), 
        /// которые используются при соединении с BES
        /// </summary>
        ExchangeField BlackberryServerConnectionString { get; }
        /// <summary>
        /// Название первичного сервера SQL, на котором хранится БД использующаяся BES для 
        /// данного MDS-сервера
        /// </summary>
        ExchangeField BlackberryServerDataSource { get; }
        /// <summary>
        /// Название БД, используемой BES
        /// </summary>
        ExchangeField BlackberryServerCatalog { get; }
        /// <summary>
        /// Почтовые (e-mail) адреса BES-серверов, которые используются при сопоставлении контактов, 
        /// присылаемых синхронизирующимся пользователям BES, с контактами в местном адресном справочнике 
        /// </summary>
        ExchangeField BlackberryServerMDSServers { get; }
        /// <summary>
        /// Данная константа используется совместно со списком BES-серверов (BlackberryServerMDSServers)
        /// и определяет, какой именно сервер из BlackberryServerMDSServers следует использовать
        /// для сопоставлении контактов
        /// </summary>
        ExchangeField BlackberryServerMDSUseSelected { get; }
        /// <summary>
        /// IP/имя машины, на которой будут работать службы доступа к BES
        /// </summary>
        ExchangeField BlackberryServerMDSHost { get; }
        /// <summary>
        /// Задает список рабочих станций, с которых запрещен access
        /// </summary>
        ExchangeField BlackberryServerExclude { get; }
        /// <summary>
        /// Строка подключения (имена + пароли / IP + пароли / etc) к серверу, определяемому
        /// константой (BlackberryServerDataSource), предоставлящему back-up для основного
        /// сервера SQL (задан следующей константой), который используется в BES
        /// </summary>
        ExchangeField BlackberryServerDataSourceBackup { get; }
        /// <summary>
        /// Задает необходимость использования идентификации для вызова web-служб
        /// BES-сервера, определяемого константой BlackberryServerMDSIdentity
        /// </summary>
        ExchangeField BlackberryServerUseMDSIdentity { get; }
        /// <summary>
        /// Задает логин + пароль доступа к BES-серверу, определяемого BlackberryServerMDSServers
        /// </summary>
        ExchangeField BlackberryServerMDSIdentity { get; }
        #endregion

        #region BlackBerry Contact City

        /// <summary>
        /// Поле Exchange-свойства, хранящее логин SA, хранящего контакты BES
        /// </summary>
        String BlackberryContactServiceNameField { get; }
        /// <summary>
        /// Поле Exchange-свойства, хранящее протокол по которому подключается SA, хранящее контакты BES
        /// </summary>
        String BlackberryContactProtocolField { get; }
        /// <summary>
        /// Поле Exchange-свойства, хранящее сервер Exchange, на котором хранятся контакты BES
        /// </summary>
        String BlackberryContactExchangeServerField { get; }
        /// <summary>
        /// Идентификатор технологии, по которой BES синхронизируется с Exchange-сервером (ExRPC)
        /// </summary>
        String[] BlackberryContactProtocolValues { get; }
        /// <summary>
        /// Значение поля, которые определяют, что контакты BES хранятся в общедоступной папке Exchange
        /// </summary>
        String BlackberryContactExchangeServerValue { get; }

        #endregion

        #region SQLite City

        /// <summary>
        /// Алиас подключаемой БД для SQLite
        /// </summary>
        String SQLiteAttachmentQuerry { get; }

        #endregion

        /// <summary>
        /// Идентификатор папки XCS, по заданному Exchange-провайдеру
        /// </summary>
        /// <param name="exchangeProvider">Exchange-провайдер</param>
        /// <returns>Идентификатор папки XCS</returns>
        String GetXCSFolderEntryID(IExchangeProvider exchangeProvider);
        
        /// <summary>
        /// XML File Contact Source NEW
        /// </summary>
        ExchangeField eXternalContactSourceGUID { get; }
        /// <summary>
        /// Field that holds the password for the external XML file contact source.
        /// </summary>
        ExchangeField eXternalContactSourcePassword { get; }
        /// <summary>
        /// Field that states whether the external XML source comes as an encrypted ZIP archive.
        /// </summary>
        ExchangeField eXternalContactSourceEncryptZIP { get; }
        
        #region Active Directory City

        /// <summary>
        /// Поле Active Directory Contact Source
        /// </summary>
        String ActiveDirectorySourceName { get; }
        /// <summary>
        /// Domains whose Active Directory contacts are accepted; a domain missing from this list is
        /// not treated as trusted.
        /// </summary>
        String[] TrustedActiveDirectoryDomains { get; }
        /// <summary>
        /// ID вложения Active Directory Contact Source
        /// </summary>
        String ActiveDirectoryMailEntryID { get; }

        /// <summary>
        /// Свойства Active Directory Contact Source
        /// </summary>
        ExchangeField ActiveDirectoryAcsGuid { get; }
        /// <summary>
        /// Field that links an Active Directory source to its DataDictionary item.
        /// </summary>
        ExchangeField ActiveDirectoryAcsDataDictionary { get; }
        /// <summary>
        /// Field that marks an Active Directory source as merge-only.
        /// </summary>
        ExchangeField ActiveDirectoryAcsMergeOnly { get; }

        /// <summary>
        /// When true, nested Active Directory domains are traversed recursively.
        /// </summary>
        Boolean ActiveDirectoryUseRecursiveADDomain { get; }

        #endregion

        #region Reference XML File City

        /// <summary>
        /// Extension used to recognize reference XML files.
        /// </summary>
        String ReferenceXmlFileExtension { get; }
        /// <summary>
        /// Wait before a changed reference XML file is reloaded; the unit is not shown, so check
        /// the implementation before changing it.
        /// </summary>
        Int32 ReferenceXmlFileReloadWaitInterval { get; }
        #endregion

        #region Storage Constants

        /// <summary>
        /// Имя колонки MCLID в Merged Contact Storage
        /// </summary>
        String MCLIDColumnName { get; }

        #endregion

        /// <summary>
        /// Имя Merged Contact Storage
        /// </summary>
        String MergedContactsDataDictionaryName { get; }

        /// <summary>
        /// Имя применяемое для выгрузки ContactPictures из Exchange storage
        /// поэтому не фиксировалось контантой
        /// </summary>
        String McrContactPictureExchangeDisplayName { get; }

        /// <summary>
        /// Size of the contact pictures stored in MCR
        /// </summary>
        Int32? McrContactPictureSize { get; }
    }
}
