/*
 * Wraps an Exchange mail item that stores one BlackBerry server connector configuration as named
 * fields, exposes typed properties, and converts the item into a StorageBlackberryServerConnector.
 * Simple properties follow the GetFieldValue/SetFieldValue pattern with an
 * ExchangeCachedFieldValue. Servers and MDSIdentity parse the stored string into objects and give
 * the cached value both the object and its string form, while MDSServers passes a separator
 * instead. The static ColumnsBES and FilterBES arrays are created once under locks and shared by
 * all instances. ToStorageItem reads every property and passes the values positionally to the
 * storage constructor, with no classification step.
 */
using System;
using System.Linq;
using welvitec.Core;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.StorageData;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace welvitec.ECOPlatform.DataDictionary.Exchange
{
    internal class ExchangeMailBES : ExchangeItemBase
    {
        /// <summary>
        /// Separate lock objects for the column and filter arrays, so building one never waits on
        /// the other.
        /// </summary>
        private static Object _columnsBesLockObject = new Object();
        private static ExchangeField[] _columnsBES = null;
        private static Object _filterBesLockObject = new Object();
        private static ExchangeFieldValue[] _filterBES = null;

        internal ExchangeMailBES(ExchangeItem exchangeItem)
            : base(exchangeItem)
        {
        }

        /// <summary>
        /// Uses double-checked lazy initialization. The unlocked test skips the lock once the array
        /// is built, and the locked re-test keeps two racing threads from each assigning an array.
        /// Every caller gets the same instance.
        /// </summary>
        internal static ExchangeField[] ColumnsBES
        {
            get
            {
                if (_columnsBES != null)
                    return _columnsBES;

                lock (_columnsBesLockObject)
                {
                    // Fourteen columns: the entry ID and delivery time, then the twelve BlackBerry
                    // server fields that the properties read. Unlike ColumnsACS there is no
                    // Subject column, and no property here reads the subject.
                    if (_columnsBES == null)
                        _columnsBES = new[]
                        {
                            ExchangeField.LongTermEntryID, 
                            ExchangeField.DeliveryTime,
                            DataDictionaryContainer.eData.BlackberryServerConnectorType,
							DataDictionaryContainer.eData.BlackberryServerServices,
							DataDictionaryContainer.eData.BlackberryServerConnectionString,
							DataDictionaryContainer.eData.BlackberryServerDataSource,
							DataDictionaryContainer.eData.BlackberryServerCatalog,
							DataDictionaryContainer.eData.BlackberryServerMDSServers,
							DataDictionaryContainer.eData.BlackberryServerMDSUseSelected,
							DataDictionaryContainer.eData.BlackberryServerMDSHost,
							DataDictionaryContainer.eData.BlackberryServerExclude,
							DataDictionaryContainer.eData.BlackberryServerDataSourceBackup,
							DataDictionaryContainer.eData.BlackberryServerUseMDSIdentity,
							DataDictionaryContainer.eData.BlackberryServerMDSIdentity
                        };
                    return _columnsBES;
                }
            }
        }

        /// <summary>
        /// Uses the same pattern and yields a single-element array holding the BlackBerry server
        /// mail-class value.
        /// </summary>
        internal static ExchangeFieldValue[] FilterBES
        {
            get
            {
                if (_filterBES != null)
                    return _filterBES;

                lock (_filterBesLockObject)
                {
                    if (_filterBES == null)
                        _filterBES = new[]
						{
							DataDictionaryContainer.eData.BlackberryServerMailClass
						};
                    return _filterBES;
                }
            }
        }

        public String MailEntryID
        {
            get { return GetFieldValue<String>(ExchangeField.LongTermEntryID.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
        }

        /// <summary>
        /// Converts with DateTime.MinValue as the fallback and unwraps
        /// NullableClass&lt;DateTime&gt;, exactly as ExchangeMailACS.ReceivedTime does.
        /// </summary>
        internal DateTime ReceivedTime
        {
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

		internal String ConnectorType
		{
			get { return GetFieldValue<String>(DataDictionaryContainer.eData.BlackberryServerConnectorType.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
			set { SetFieldValue(DataDictionaryContainer.eData.BlackberryServerConnectorType.FieldName, new ExchangeCachedFieldValue(value)); }
		}

		internal ExchangeBesService[] Servers
		{
			get
			{
				return GetFieldValue<ExchangeBesService[]>(DataDictionaryContainer.eData.BlackberryServerServices.FieldName, 
					exchangeValue =>
					{
                        ExchangeBesService[] exchangeValueTransformed;
                        // A missing value gives an empty array rather than null, so the Select in
                        // ToStorageItem has elements to walk or none, never a null source from
                        // this path.
                        if (exchangeValue != null)
                        {
                            // RemoveEmptyEntries drops blanks left by doubled or trailing
                            // separators. For separator S, "aSSbS" yields two services, built from
                            // "a" and "b".
                            string[] servers = exchangeValue.Split(new[] { DataDictionaryContainer.eData.BlackberryServiceOrderSeparator }, StringSplitOptions.RemoveEmptyEntries);
                            exchangeValueTransformed = servers.Select(serverInfo => new ExchangeBesService(serverInfo)).ToArray();
                        }
                        else
                        {
                            exchangeValueTransformed = new ExchangeBesService[0];
                        }
						// The cached value holds the parsed array as its object and the output of
						// ToExchangeFieldValue as its string form. The setter builds the same pair
						// from the array it is given.
						return new ExchangeCachedFieldValue((Object)exchangeValueTransformed, exchangeValueTransformed.ToExchangeFieldValue());
					});
			}
			set { SetFieldValue(DataDictionaryContainer.eData.BlackberryServerServices.FieldName, new ExchangeCachedFieldValue((Object)value, value.ToExchangeFieldValue())); }
		}

		internal String ConnectionString
		{
			get { return GetFieldValue<String>(DataDictionaryContainer.eData.BlackberryServerConnectionString.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
			set { SetFieldValue(DataDictionaryContainer.eData.BlackberryServerConnectionString.FieldName, new ExchangeCachedFieldValue(value)); }
		}

		internal String DataSource
		{
			get { return GetFieldValue<String>(DataDictionaryContainer.eData.BlackberryServerDataSource.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
			set { SetFieldValue(DataDictionaryContainer.eData.BlackberryServerDataSource.FieldName, new ExchangeCachedFieldValue(value)); }
		}

		internal String Catalog
		{
			get { return GetFieldValue<String>(DataDictionaryContainer.eData.BlackberryServerCatalog.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
			set { SetFieldValue(DataDictionaryContainer.eData.BlackberryServerCatalog.FieldName, new ExchangeCachedFieldValue(value)); }
		}

		internal String[] MDSServers
		{
			get
			{
				// The getter and setter pass the same BlackberryMDSServersSeparator constant to
				// ExchangeCachedFieldValue, so both directions use one separator.
				return GetFieldValue<String[]>(DataDictionaryContainer.eData.BlackberryServerMDSServers.FieldName,
					exchangeValue =>
					new ExchangeCachedFieldValue(exchangeValue, DataDictionaryContainer.eData.BlackberryMDSServersSeparator));
			}
			set { SetFieldValue(DataDictionaryContainer.eData.BlackberryServerMDSServers.FieldName, new ExchangeCachedFieldValue(value, DataDictionaryContainer.eData.BlackberryMDSServersSeparator)); }
		}

		internal Boolean MDSUseSelected
		{
			// Uses false as the fallback passed to ConvertValueTo, the same as UseMDSIdentity.
			get { return GetFieldValue<NullableClass<Boolean>>(DataDictionaryContainer.eData.BlackberryServerMDSUseSelected.FieldName, exchangeValue => new ExchangeCachedFieldValue(ExchangeProvider.ExchangeProviderBase.ConvertValueTo(exchangeValue, false))).Value; }
			set { SetFieldValue(DataDictionaryContainer.eData.BlackberryServerMDSUseSelected.FieldName, new ExchangeCachedFieldValue(value)); }
		}

		internal String MDSHost
		{
			get { return GetFieldValue<String>(DataDictionaryContainer.eData.BlackberryServerMDSHost.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
			set { SetFieldValue(DataDictionaryContainer.eData.BlackberryServerMDSHost.FieldName, new ExchangeCachedFieldValue(value)); }
		}

		internal String Exclude
		{
			get { return GetFieldValue<String>(DataDictionaryContainer.eData.BlackberryServerExclude.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
			set { SetFieldValue(DataDictionaryContainer.eData.BlackberryServerExclude.FieldName, new ExchangeCachedFieldValue(value)); }
		}

		internal String DataSourceBackup
		{
			get { return GetFieldValue<String>(DataDictionaryContainer.eData.BlackberryServerDataSourceBackup.FieldName, exchangeValue => new ExchangeCachedFieldValue(exchangeValue)); }
			set { SetFieldValue(DataDictionaryContainer.eData.BlackberryServerDataSourceBackup.FieldName, new ExchangeCachedFieldValue(value)); }
		}

		internal Boolean UseMDSIdentity
		{
			get { return GetFieldValue<NullableClass<Boolean>>(DataDictionaryContainer.eData.BlackberryServerUseMDSIdentity.FieldName, exchangeValue => new ExchangeCachedFieldValue(ExchangeProvider.ExchangeProviderBase.ConvertValueTo(exchangeValue, false))).Value; }
			set { SetFieldValue(DataDictionaryContainer.eData.BlackberryServerUseMDSIdentity.FieldName, new ExchangeCachedFieldValue(value)); }
		}

		internal ExchangeMdsIdentity MDSIdentity
		{
			get
			{
				return GetFieldValue<NullableClass<ExchangeMdsIdentity>>(DataDictionaryContainer.eData.BlackberryServerMDSIdentity.FieldName,
					exchangeValue =>
					{
						// The assignment converts a new ExchangeMdsIdentity, built from the raw
						// string even when that string is null, into NullableClass. The cached
						// string form is the identity's ToString().
						NullableClass<ExchangeMdsIdentity> exchangeValueTransformed = new ExchangeMdsIdentity(exchangeValue);
						return new ExchangeCachedFieldValue((Object)exchangeValueTransformed, exchangeValueTransformed.ToString());
					}).Value;
			}
			// value.ToString() is called directly, so value must not be null; a null throws
			// NullReferenceException before SetFieldValue runs.
			set { SetFieldValue(DataDictionaryContainer.eData.BlackberryServerMDSIdentity.FieldName, new ExchangeCachedFieldValue((Object)new NullableClass<ExchangeMdsIdentity>(value), value.ToString())); }
		}

        /// <summary>
        /// Passes arguments by position: an empty StorageColumnCollection, the entry ID, true, the
        /// conversion time from DateTime.Now, the delivery time, DateTime.MinValue, then the
        /// connector fields in ColumnsBES order. Each service is mapped through ToStorageService,
        /// and the identity is mapped through ToStorageIdentity.
        /// </summary>
        internal StorageBlackberryServerConnector ToStorageItem()
        {
            return new StorageBlackberryServerConnector(
                new StorageColumnCollection(), 
                MailEntryID, 
                true, 
                DateTime.Now,
                ReceivedTime, 
                DateTime.MinValue,
				ConnectorType,
				new StorageBlackberryServerServiceCollection(Servers.Select(item => item.ToStorageService())),
				ConnectionString,
				DataSource,
				Catalog,
				new StorageStringCollection(MDSServers),
				MDSUseSelected,
				MDSHost,
				Exclude,
				DataSourceBackup,
				UseMDSIdentity,
				MDSIdentity.ToStorageIdentity());
        }
    }
}
