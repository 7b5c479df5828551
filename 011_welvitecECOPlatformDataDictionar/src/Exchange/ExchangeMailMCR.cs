/*
 * Represents the Exchange mail item that holds the master contact repository settings, built on
 * ExchangeMailACS. It overrides the folder entry ID and path field names so that they point at the
 * master repository fields in the data dictionary. Static column and filter sets are created
 * lazily, once, under separate locks. AlternateContactSourceList exposes the alternate contact
 * source order, which is stored as one separator-joined field: it is parsed into an array on read,
 * and it is staged and saved immediately on write.
 */
using System;
using System.Linq;
using welvitec.Core;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace welvitec.ECOPlatform.DataDictionary.Exchange
{
	internal sealed class ExchangeMailMCR : ExchangeMailACS
	{
		internal ExchangeMailMCR(ExchangeItem exchangeItem) : base(exchangeItem) { }

		#region Properties

		/// <summary>
		/// Returns the master repository folder entry ID field name in place of the one
		/// ExchangeMailACS uses.
		/// </summary>
		protected internal override string FolderEntryIdFieldName
		{
			get { return DataDictionaryContainer.eData.MasterContactRepositoryFolderEntryID.FieldName; }
		}

		/// <summary>
		/// Returns the master repository path field name in place of the one ExchangeMailACS uses.
		/// </summary>
		protected internal override String PathFieldName
		{
			get { return DataDictionaryContainer.eData.MasterContactRepositoryPath.FieldName; }
		}

		private static object _columnsConfigMcrLockObject = new object();
		private static ExchangeField[] _columnsConfigMCR = null;
		/// <summary>
		/// Configuration column set containing only the source-order field, created once with a
		/// double null check under its lock.
		/// </summary>
		internal static ExchangeField[] ColumnsConfigMCR
		{
			get
			{
				if (_columnsConfigMCR == null)
				{
					lock (_columnsConfigMcrLockObject)
					{
						if (_columnsConfigMCR == null) _columnsConfigMCR = new[]
						                                                   {
						                                                   	DataDictionaryContainer.eData.AlternateContactSourceOrder,
						                                                   };
					}
				}
				return _columnsConfigMCR;
			}
		}
				
		private static object _columnsSourceMcrLockObject = new object();
		private static ExchangeField[] _columnsSourceMCR = null;
		/// <summary>
		/// Column set of identity, repository and alternate-source settings plus delivery time,
		/// built once on first read.
		/// </summary>
		internal static ExchangeField[] ColumnsSourceMCR
		{
			get
			{
				if (_columnsSourceMCR == null)
				{
					lock (_columnsSourceMcrLockObject)
					{
						if (_columnsSourceMCR == null) _columnsSourceMCR = new[]
						                                                   {
						                                                   	ExchangeField.LongTermEntryID,
						                                                   	ExchangeField.Subject,
						                                                   	DataDictionaryContainer.eData.MasterContactRepositoryFolderEntryID,
						                                                   	DataDictionaryContainer.eData.AlternateContactSourceInactive,
						                                                   	DataDictionaryContainer.eData.AlternateContactSourceDescription,
						                                                   	DataDictionaryContainer.eData.AlternateContactSourceExchangeServer,
						                                                   	DataDictionaryContainer.eData.AlternateContactSourceSMTP,
						                                                   	DataDictionaryContainer.eData.MasterContactRepositoryPath,
						                                                   	DataDictionaryContainer.eData.AlternateContactSourceAdminsEmail,
						                                                   	DataDictionaryContainer.eData.AlternateContactSourceAdmins,
						                                                   	DataDictionaryContainer.eData.AlternateContactSourceConnectionString,
						                                                   	DataDictionaryContainer.eData.AlternateContactSourceQuery,
						                                                   	ExchangeField.DeliveryTime,
						                                                   };
					}
				}
				return _columnsSourceMCR;
			}
		}

		private static object _filterMcrLockObject = new object();
		private static ExchangeFieldValue[] _filterMCR = null;
		/// <summary>
		/// One-element filter holding the master repository mail class value, built lazily like the
		/// column sets.
		/// </summary>
		internal static ExchangeFieldValue[] FilterMCR
		{
			get
			{
				if (_filterMCR == null)
				{
					lock (_filterMcrLockObject)
					{
						if (_filterMCR == null) _filterMCR = new[]
						                                     {
						                                     	DataDictionaryContainer.eData.MasterContactRepositoryMailClass,
						                                     };
					}
				}
				return _filterMCR;
			}
		}

		internal String[] AlternateContactSourceList
		{
			get
			{
				// Parses the stored order on first read: null or empty gives an empty array,
				// otherwise the text is split on the configured separator with empty entries
				// dropped. For example, if the separator were ';', "A;;B" would give ["A","B"].
				return GetFieldValue<String[]>(DataDictionaryContainer.eData.AlternateContactSourceOrder.FieldName, exchangeValue =>
					{
						String[] resultValue = String.IsNullOrEmpty(exchangeValue)
						                       	? new String[0]
						                       	: exchangeValue.Split(new[]
						                       	                      	{
						                       	                      		DataDictionaryContainer.eData.AlternateContactSourceOrderSeparator,
						                       	                      	}, StringSplitOptions.RemoveEmptyEntries);

						Tracer.TraceMessage("Order of Alternate Contact Sources was read: " + String.Join("; ", resultValue), EntryType.Debug);

						// Caches the array together with the separator, so that it can be joined
						// back into a single field value.
						return new ExchangeCachedFieldValue(resultValue, DataDictionaryContainer.eData.AlternateContactSourceOrderSeparator.ToString());
					});
			}
			set
			{
				Tracer.TraceMessage("Order of Alternate Contact Sources will be changed to: " + String.Join("; ", value), EntryType.Debug);
				SetFieldValue(DataDictionaryContainer.eData.AlternateContactSourceOrder.FieldName, new ExchangeCachedFieldValue(value, DataDictionaryContainer.eData.AlternateContactSourceOrderSeparator.ToString()));
				// Saves straight after staging, so every assignment is written at once.
				SaveChanges();
			}
		}

		#endregion Properties
	}
}
