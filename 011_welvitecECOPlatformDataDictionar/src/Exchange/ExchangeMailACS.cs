/*
 * Wraps an Exchange mail item that stores one alternate contact source as named fields, exposes
 * each field as a typed property, and converts the whole item into a
 * StorageAlternateContactSource. Every getter reads through the base GetFieldValue, passing a
 * lambda that turns the raw Exchange value into an ExchangeCachedFieldValue. Every setter hands a
 * new ExchangeCachedFieldValue to SetFieldValue. The static ColumnsACS and FilterACS arrays are
 * built lazily under locks and then shared by all instances, and ColumnsACS names the same fields
 * the properties read. ToStorageItem classifies the source from its name and field contents, then
 * copies every property into the storage object.
 */
using System;
using welvitec.Core;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.StorageData;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace welvitec.ECOPlatform.DataDictionary.Exchange
{
    internal class ExchangeMailACS : ExchangeItemBase
    {
        /// <summary>
        /// Guards the one-time creation of _columnsACS. The filter array has its own lock object,
        /// so building either array never waits on the other.
        /// </summary>
        private static Object _columnsAcsLockObject = new Object();
        private static ExchangeField[] _columnsACS = null;
        private static Object _filterAcsLockObject = new Object();
        private static ExchangeFieldValue[] _filterACS = null;

        internal ExchangeMailACS(ExchangeItem exchangeItem)
            : base(exchangeItem)
        {
        }

        /// <summary>
        /// Lazily builds the column list with double-checked locking. Once the array exists, the
        /// unlocked null test returns it without taking the lock. The second test inside the lock
        /// stops two threads that both saw null from each assigning their own array. Every caller
        /// receives the same array instance.
        /// </summary>
        internal static ExchangeField[] ColumnsACS
        {
            get
            {
                if (_columnsACS != null)
                    return _columnsACS;

                lock (_columnsAcsLockObject)
                {
                    // Thirteen columns: the entry ID, delivery time and subject, followed by the
                    // ten alternate-contact-source fields that the properties below read.
                    if (_columnsACS == null)
                        _columnsACS = new[]
						{
							ExchangeField.LongTermEntryID, 
							ExchangeField.DeliveryTime,
							ExchangeField.Subject,
							DataDictionaryContainer.eData.AlternateContactSourceFolderEntryID,
							DataDictionaryContainer.eData.AlternateContactSourceInactive,
							DataDictionaryContainer.eData.AlternateContactSourceDescription,
							DataDictionaryContainer.eData.AlternateContactSourceExchangeServer,
							DataDictionaryContainer.eData.AlternateContactSourceSMTP,
							DataDictionaryContainer.eData.AlternateContactSourcePath,
							DataDictionaryContainer.eData.AlternateContactSourceAdminsEmail,
							DataDictionaryContainer.eData.AlternateContactSourceAdmins,
							DataDictionaryContainer.eData.AlternateContactSourceConnectionString,
							DataDictionaryContainer.eData.AlternateContactSourceQuery
						};
                    return _columnsACS;
                }
            }
        }

        /// <summary>
        /// Uses the same double-checked pattern as ColumnsACS and yields a single-element array
        /// holding the alternate-contact-source mail-class value.
        /// </summary>
        internal static ExchangeFieldValue[] FilterACS
        {
            get
            {
                if (_filterACS != null)
                    return _filterACS;

                lock (_filterAcsLockObject)
                {
                    if (_filterACS == null)
                        _filterACS = new[]
						{
							DataDictionaryContainer.eData.AlternateContactSourceMailClass
						};
                    return _filterACS;
                }
            }
        }

        public String MailEntryID
        {
            // Has a getter only; ToStorageItem copies this entry ID into the storage object.
            get { return GetFieldValue<String>(ExchangeField.LongTermEntryID.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
        }

        internal DateTime ReceivedTime
        {
            // Converts the raw delivery time with DateTime.MinValue as the fallback given to
            // ConvertValueTo, reads it as NullableClass<DateTime>, and unwraps it with .Value for
            // the caller.
            get
            {
                return
                    GetFieldValue<NullableClass<DateTime>>(ExchangeField.DeliveryTime.FieldName,
                        exchangeValue =>
                            {
                                return
                                    new ExchangeCachedFieldValue(
                                        ExchangeProvider.ExchangeProviderBase.ConvertValueTo<DateTime>(exchangeValue,
                                            DateTime.MinValue));
                            }).Value;
            }
        }

        /// <summary>
        /// The subject line doubles as the source name. ToStorageItem compares it against the MCR
        /// subject and the Active Directory source name before it looks at any other field.
        /// </summary>
        internal String ACSName
        {
            get { return GetFieldValue<String>(ExchangeField.Subject.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
            set { SetFieldValue(ExchangeField.Subject.FieldName, new ExchangeCachedFieldValue(value)); }
        }

        /// <summary>
        /// Virtual, so a derived class can point FolderEntryID at a different field. ColumnsACS is
        /// static and lists AlternateContactSourceFolderEntryID whatever an override returns.
        /// </summary>
        protected internal virtual String FolderEntryIdFieldName
        {
            get { return DataDictionaryContainer.eData.AlternateContactSourceFolderEntryID.FieldName; }
        }

        internal String FolderEntryID
        {
            get { return GetFieldValue<String>(FolderEntryIdFieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
            set { SetFieldValue(FolderEntryIdFieldName, new ExchangeCachedFieldValue(value)); }
        }

        internal Boolean Inactive
        {
            // Converts with false as the fallback passed to ConvertValueTo, then unwraps the
            // NullableClass<Boolean>.
            get { return GetFieldValue<NullableClass<Boolean>>(DataDictionaryContainer.eData.AlternateContactSourceInactive.FieldName, exchangeValue => new ExchangeCachedFieldValue(ExchangeProvider.ExchangeProviderBase.ConvertValueTo(exchangeValue, false))).Value; }
            set { SetFieldValue(DataDictionaryContainer.eData.AlternateContactSourceInactive.FieldName, new ExchangeCachedFieldValue(value)); }
        }

        internal String Description
        {
            get { return GetFieldValue<String>(DataDictionaryContainer.eData.AlternateContactSourceDescription.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
            set { SetFieldValue(DataDictionaryContainer.eData.AlternateContactSourceDescription.FieldName, new ExchangeCachedFieldValue(value)); }
        }

        internal String ExchangeServer
        {
            get { return GetFieldValue<String>(DataDictionaryContainer.eData.AlternateContactSourceExchangeServer.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
            set { SetFieldValue(DataDictionaryContainer.eData.AlternateContactSourceExchangeServer.FieldName, new ExchangeCachedFieldValue(value)); }
        }

        internal String SMTP
        {
            get { return GetFieldValue<String>(DataDictionaryContainer.eData.AlternateContactSourceSMTP.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
            set { SetFieldValue(DataDictionaryContainer.eData.AlternateContactSourceSMTP.FieldName, new ExchangeCachedFieldValue(value)); }
        }

        /// <summary>
        /// The same kind of override point as FolderEntryIdFieldName; both the Path getter and the
        /// Path setter use it.
        /// </summary>
        protected internal virtual String PathFieldName
        {
            get { return DataDictionaryContainer.eData.AlternateContactSourcePath.FieldName; }
        }

        internal String Path
        {
            get { return GetFieldValue<String>(PathFieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
            set { SetFieldValue(PathFieldName, new ExchangeCachedFieldValue(value)); }
        }

        internal String AdminsEmail
        {
            get { return GetFieldValue<String>(DataDictionaryContainer.eData.AlternateContactSourceAdminsEmail.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
            set { SetFieldValue(DataDictionaryContainer.eData.AlternateContactSourceAdminsEmail.FieldName, new ExchangeCachedFieldValue(value)); }
        }

        internal String Admins
        {
            get { return GetFieldValue<String>(DataDictionaryContainer.eData.AlternateContactSourceAdmins.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
            set { SetFieldValue(DataDictionaryContainer.eData.AlternateContactSourceAdmins.FieldName, new ExchangeCachedFieldValue(value)); }
        }

        internal String ConnectionString
        {
            get { return GetFieldValue<String>(DataDictionaryContainer.eData.AlternateContactSourceConnectionString.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
            set { SetFieldValue(DataDictionaryContainer.eData.AlternateContactSourceConnectionString.FieldName, new ExchangeCachedFieldValue(value)); }
        }

        internal String Query
        {
            get { return GetFieldValue<String>(DataDictionaryContainer.eData.AlternateContactSourceQuery.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
            set { SetFieldValue(DataDictionaryContainer.eData.AlternateContactSourceQuery.FieldName, new ExchangeCachedFieldValue(value)); }
        }

        /// <summary>
        /// Classifies the source by the first test that matches, in this order: name equals the MCR
        /// subject, name equals the Active Directory source name, non-empty SMTP, non-empty folder
        /// entry ID, then tokens inside the connection string. The order decides ties, so an item
        /// with both an SMTP address and a folder entry ID becomes Smtp, and a name match wins over
        /// any field. If nothing matches, the type stays Unknown.
        /// </summary>
        internal StorageAlternateContactSource ToStorageItem(Int32 trustRanking)
        {
            DataDictionaryItemType type = DataDictionaryItemType.Unknown;

            if (ACSName == DataDictionaryContainer.eData.MasterContactRepositoryMailSubject)
            {
                type = DataDictionaryItemType.Mcr;
            }
            else if (ACSName == DataDictionaryContainer.eData.ActiveDirectorySourceName)
            {
                type = DataDictionaryItemType.ActiveDirectory;
            }
            else if (!string.IsNullOrEmpty(SMTP))
            {
                type = DataDictionaryItemType.Smtp;
            }
            else if (!string.IsNullOrEmpty(FolderEntryID))
            {
                type = DataDictionaryItemType.Outlook;
            }
            else if (!string.IsNullOrEmpty(ConnectionString))
            {
                // String.Contains is ordinal and case-sensitive, so a token must appear with the
                // exact casing of the constant. The SQL Server token is tested first, so a
                // connection string holding both it and a Jet token becomes SqlServer.
                if (ConnectionString.Contains(DataDictionaryContainer.eData.TokenSQLServerSourceProvider))
                {
                    type = DataDictionaryItemType.SqlServer;
                }
                else if (ConnectionString.Contains(DataDictionaryContainer.eData.TokenMicrosoftJetSourceProvider) || ConnectionString.Contains(DataDictionaryContainer.eData.TokenMicrosoftACESourceProvider))
                {
                    // Inside a Jet or ACE connection string, the Excel token is checked before the
                    // Text token; with neither, the source is Access. A connection string with no
                    // known token at all leaves the type Unknown.
                    if (ConnectionString.Contains(DataDictionaryContainer.eData.TokenMicrosoftExcelSourceProvider))
                    {
                        type = DataDictionaryItemType.Excel;
                    }
                    else if (ConnectionString.Contains(DataDictionaryContainer.eData.TokenMicrosoftTextSourceProvider))
                    {
                        type = DataDictionaryItemType.Text;
                    }
                    else
                    {
                        type = DataDictionaryItemType.Access;
                    }
                }
                else if (ConnectionString.Contains(DataDictionaryContainer.eData.TokenSQLiteAttachSourceProvider))
                {
                    type = DataDictionaryItemType.Sqlite;
                }
                else if (ConnectionString.Contains(DataDictionaryContainer.eData.TokenSalesForceSourceProvider))
                {
                    type = DataDictionaryItemType.SalesForce;
                }
            }

            // DateTime.Now is taken at conversion time, so converting the same item twice gives
            // different timestamps. Each property passed here is read again through GetFieldValue.
            return new StorageAlternateContactSource(type, ACSName, null, MailEntryID, true, DateTime.Now,
                                                      ReceivedTime, DateTime.MinValue, trustRanking, FolderEntryID,
                                                      Inactive, Description, ExchangeServer, SMTP, Path, AdminsEmail,
                                                      Admins, ConnectionString, Query, null);
        }
    }
}
