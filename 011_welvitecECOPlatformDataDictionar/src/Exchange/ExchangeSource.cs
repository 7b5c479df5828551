/*
 * Reads and writes the configuration mails and contacts that a data dictionary keeps in Exchange
 * folders, all through a single provider made in the constructor. Most lookups are cached the
 * first time they are used: each cache has its own lock and is checked once before the lock and
 * again inside it, and the XCS collection uses its own read/write sections instead. The trust
 * ranking order is built from the configuration MCR mail, so asking for it first may create that
 * mail. Add, update and remove methods for ACS and BES mails change Exchange items, and the ACS
 * ones also keep the trust ranking order in step. Disposal releases the provider and the cached
 * mails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using welvitec.Core;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.ContactSource;
using welvitec.ECOPlatform.DataDictionary.Database;
using welvitec.ECOPlatform.DataDictionary.StorageData;
using welvitec.ECOPlatform.ExchangeProvider;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace welvitec.ECOPlatform.DataDictionary.Exchange
{
	public sealed class ExchangeSource : Disposable
	{
		
		/// <summary>
		/// Created once in the constructor and used for every folder read and write; Dispose
		/// releases it last, after the mails that came from it.
		/// </summary>
		private readonly IExchangeProvider _exchangeProvider;
		
		/// <summary>
		/// Each lock object below guards only the lazily built cache declared after it, so
		/// unrelated caches can be filled at the same time.
		/// </summary>
		private readonly Object _configMcrLockObject = new Object();
		
		/// <summary>
		/// Configuration view of the MCR mail, built by ConfigMCR, which creates the mail in
		/// Exchange when it is missing.
		/// </summary>
		private ExchangeMailMCR _configMCR;
		
		private readonly Object _trustRankingOrderLockObject = new Object();
		
		/// <summary>
		/// Built from ConfigMCR on first use; ACS names are checked for uniqueness against it and
		/// mapped to their rank indexes through it.
		/// </summary>
		private AcsTrustRankingCollection _trustRankingOrder;
		
		private readonly Object _acsArrayLockObject = new Object();
		
		/// <summary>
		/// Every ACS mail in the info folder, read once and then served from memory; UpdateACS
		/// edits these cached objects in place before saving them.
		/// </summary>
		private ExchangeMailACS[] _acsArray;
		
		/// <summary>
		/// XCS mails cached by GUID as they are requested; guarded by the collection's own
		/// upgradeable-read and write sections rather than a lock object.
		/// </summary>
		private DataDictionaryBaseCollection<ExchangeMailXCS> _xcsCollection = new DataDictionaryBaseCollection<ExchangeMailXCS>();
		
		private readonly Object _sourceMcrLockObject = new Object();
		
		/// <summary>
		/// Source view of the MCR mail from GetMcrMail; it reads different columns from _configMCR
		/// and is cached separately.
		/// </summary>
		private ExchangeMailMCR _sourceMCR;
		
		private readonly Object _storageMcrLockObject = new Object();
		
		/// <summary>
		/// Storage form of the MCR mail, derived from _sourceMCR with the fixed MCR trust ranking.
		/// </summary>
		private StorageAlternateContactSource _storageMCR;
		
		private readonly Object _besArrayLockObject = new Object();
		
		/// <summary>
		/// Every BES mail in the info folder, read once by GetBESArray and then served from memory.
		/// </summary>
		private ExchangeMailBES[] _besArray;
		
		/// <summary>
		/// Any argument left out is passed to the provider factory as null, or as PublicStore for
		/// the store type.
		/// </summary>
		internal ExchangeSource(string userName = null, string serverName = null, ExchangeStoreType storeType = ExchangeStoreType.PublicStore)
		{
			_exchangeProvider = ExchangeProviderCreator.CreateInstance(userName, serverName, storeType);
		}
		
		/// <summary>
		/// When disposing is false only the base class runs. Each cache is released while holding
		/// its lock, so disposal waits for an initializer that already holds that lock.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock(_configMcrLockObject)
				{
					if (_configMCR != null)
					{
						_configMCR.Dispose();
					}
				}
				lock(_acsArrayLockObject)
				{
					if (_acsArray != null)
					{
						foreach (ExchangeMailACS item in _acsArray)
						{
							item.Dispose();
						}
					}
				}
				_xcsCollection.Dispose();
				lock(_sourceMcrLockObject)
				{
					if (_sourceMCR != null)
					{
						_sourceMCR.Dispose();
					}
				}
				lock(_storageMcrLockObject)
				{
					if (_storageMCR != null)
					{
						_storageMCR.Dispose();
					}
				}
				_exchangeProvider.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Besides being exposed to callers, this provider type selects which dictionary columns
		/// GetFolderContacts asks for.
		/// </summary>
		internal ExchangeProviderType ProviderType
		{
			get
			{
				return _exchangeProvider.ProviderType;
			}
		}
		
		/// <summary>
		/// Never throws because of a provider failure: any exception other than a thread abort is
		/// logged as a warning and yields an empty string, so callers cannot tell a failed lookup
		/// from an empty name.
		/// </summary>
		internal string GetFolderNameSafe(string folderEntryID)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			string folderName = string.Empty;
			try
			{
				folderName = _exchangeProvider.GetFolderName(folderEntryID);
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (Exception)
			{
				folderName = string.Empty;
				Tracer.TraceMessage("Can't retrieve name of folder with [" + folderEntryID + "] Entry ID", EntryType.Warning);
			}
			return folderName;
		}
		
		/// <summary>
		/// Unlike GetFolderNameSafe, any provider exception reaches the caller unchanged.
		/// </summary>
		internal string GetFolderPath(string folderEntryID)
		{
			return _exchangeProvider.GetFolderPath(folderEntryID);
		}
		
		/// <summary>
		/// Returns the provider's item count for the folder; exceptions reach the caller.
		/// </summary>
		internal int GetFolderContactsCount(string folderEntryID)
		{
			return _exchangeProvider.GetFolderItemsCount(folderEntryID);
		}
		
		/// <summary>
		/// The provider call runs at once, because a query's source expression is evaluated right
		/// away. The conversion of each item into a SourceProviderContact is deferred until the
		/// result is enumerated, so it happens after the success trace has already been written. A
		/// field with a tag number becomes a property keyed by that number and its property ID; a
		/// field without one is keyed by the property ID alone.
		/// </summary>
		internal IEnumerable<SourceProviderContact> GetFolderContacts(string folderEntryID, ExchangeSourceType exchangeType, ExchangeFieldValue[] filter = null, DateTime? dateAfter = null)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			Tracer.TraceMessage("Retrieving contacts of Exchange Source with [{0}] folder Entry ID (filter{1}), dateAfter{2}", folderEntryID, FilterToString(filter), dateAfter);
			// The columns requested depend on both the provider type and the kind of Exchange
			// source, so different source types read different field sets from the same folder.
			ExchangeField[] exchangeFieldArray = DataDictionaryContainer.Instance.GetColumnsByType(_exchangeProvider.ProviderType, exchangeType).ToExchangeFieldArray();
			IEnumerable<SourceProviderContact> result = from itemContact in _exchangeProvider.GetFolderItems(folderEntryID, exchangeFieldArray, filter, dateAfter)
			select new SourceProviderContact(new SourceProviderPropertyCollection((from itemField in itemContact.Fields
			select itemField.TagNum.HasValue ? new SourceProviderProperty(Convert.ToInt32(itemField.TagNum.Value), itemField.PropID, itemField.Value) : new SourceProviderProperty(itemField.PropID, itemField.Value))));
			Tracer.TraceMessage("Contacts of Exchange Source with [" + folderEntryID + "] folder Entry ID was retrieved successfully", EntryType.Information);
			return result;
		}
		
		/// <summary>
		/// Formats the filter for tracing only. A null filter gives " is empty"; one field Subject
		/// with value x gives "=[&lt;Subject='x'&gt;]"; an empty array gives "=[]".
		/// </summary>
		private static string FilterToString(ExchangeFieldValue[] filter)
		{
			if (filter == null)
			{
				return " is empty";
			}
			return "=[" + string.Join(",", from item in filter
			select string.Format("<{0}='{1}'>", item.FieldName, item.Value)) + "]";
		}
		
		/// <summary>
		/// Lazily finds the MCR mail in the info folder, creating it from the default properties
		/// and mail class if no item matches FilterMCR, and then queries again. First throws if the
		/// second query still returns nothing. Later calls skip the lock once the field is set.
		/// </summary>
		private ExchangeMailMCR ConfigMCR
		{
			get
			{
				if (_configMCR != null)
				{
					return _configMCR;
				}
				RaiseObjectDisposedExceptionIfNecessary();
				ExchangeMailMCR result;
				lock(_configMcrLockObject)
				{
					if (_configMCR == null)
					{
						string folderEntryID = DataDictionaryContainer.eData.GetIAInfoFolderEntryID(_exchangeProvider);
						ExchangeItem[] items = _exchangeProvider.GetFolderItems(folderEntryID, ExchangeMailMCR.ColumnsConfigMCR, ExchangeMailMCR.FilterMCR);
						if (items == null || items.Length <= 0)
						{
							// The new mail is created with the dictionary's default MCR properties
							// so that the query below finds it under the same filter.
							_exchangeProvider.AddMailItem(folderEntryID, DataDictionaryContainer.eData.DefaultMasterContactRepositoryMailPropertiesMail, DataDictionaryContainer.eData.MasterContactRepositoryMailClass);
							Tracer.TraceMessage("Configuration MCR mail was added to Exchange successfully", EntryType.Information);
							items = _exchangeProvider.GetFolderItems(folderEntryID, ExchangeMailMCR.ColumnsConfigMCR, ExchangeMailMCR.FilterMCR);
						}
						_configMCR = new ExchangeMailMCR(items.First());
						Tracer.TraceMessage("Configuration MCR mail was instantiated", EntryType.Information);
					}
					result = _configMCR;
				}
				return result;
			}
		}
		
		/// <summary>
		/// Built once from the configuration MCR mail. Its lock is held while ConfigMCR takes its
		/// own lock, so the two are always taken in that order.
		/// </summary>
		public AcsTrustRankingCollection TrustRankingOrder
		{
			get
			{
				if (_trustRankingOrder != null)
				{
					return _trustRankingOrder;
				}
				RaiseObjectDisposedExceptionIfNecessary();
				AcsTrustRankingCollection result;
				lock(_trustRankingOrderLockObject)
				{
					if (_trustRankingOrder == null)
					{
						_trustRankingOrder = new AcsTrustRankingCollection(ConfigMCR);
					}
					result = _trustRankingOrder;
				}
				return result;
			}
		}
		
		/// <summary>
		/// An empty result or a null result from the provider is cached as an empty array, so the
		/// folder is read only once even when no ACS mails exist.
		/// </summary>
		private ExchangeMailACS[] GetACSArray()
		{
			if (_acsArray != null)
			{
				return _acsArray;
			}
			RaiseObjectDisposedExceptionIfNecessary();
			ExchangeMailACS[] result;
			lock(_acsArrayLockObject)
			{
				if (_acsArray == null)
				{
					Tracer.TraceMessage("Alternate Contact Source mails are retrieving", EntryType.Information);
					ExchangeItem[] items = _exchangeProvider.GetFolderItems(DataDictionaryContainer.eData.GetIAInfoFolderEntryID(_exchangeProvider), ExchangeMailACS.ColumnsACS, ExchangeMailACS.FilterACS);
					_acsArray = ((items == null) ? new ExchangeMailACS[0] : items.ToAcsMailArray());
					Tracer.TraceMessage("Alternate Contact Source mails was retrieved successfully, " + welvitec.Core.Common.Extensions.Join(from item in _acsArray
					select item.ACSName + "=<" + item.MailEntryID + ">", ", "), EntryType.Information);
				}
				result = _acsArray;
			}
			return result;
		}
		
		/// <summary>
		/// Returns null, after logging a warning, when the name matches no cached ACS mail or has
		/// no entry in the trust ranking order. Otherwise the name's rank index becomes the trust
		/// ranking of the storage item. Names are compared with ==, so the match is case-sensitive
		/// and ordinal.
		/// </summary>
		internal StorageAlternateContactSource GetACS(string acsName)
		{
			StorageAlternateContactSource result = null;
			string message = "ACS was not found";
			Tracer.TraceMessage("Started getting ACS by [" + acsName + "] ACS Name", EntryType.Information);
			ExchangeMailACS exchangeMailACS = GetACSArray().FirstOrDefault((ExchangeMailACS item) => item.ACSName == acsName);
			if (exchangeMailACS == null)
			{
				Tracer.TraceMessage("ACS was not found by [" + acsName + "] name of Exchange Message", EntryType.Warning);
			}
			else
			{
				AcsTrustRanking acsTrustRanking = TrustRankingOrder[acsName];
				if (acsTrustRanking == null)
				{
					Tracer.TraceMessage("[" + acsName + "] ACS was not found in the Trust Ranking order", EntryType.Warning);
				}
				else
				{
					result = exchangeMailACS.ToStorageItem(acsTrustRanking.Index);
					message = "SourceMailEntryID = " + result.SourceMailEntryID;
				}
			}
			Tracer.TraceMessage("Finished getting ACS by [" + acsName + "] ACS Name, " + message, EntryType.Information);
			return result;
		}
		
		/// <summary>
		/// Deletes the mail matching the entry ID from the info folder and then drops the name from
		/// the trust ranking order. If the delete throws, the order is left unchanged.
		/// </summary>
		internal void RemoveACS(string acsEntryID, string acsName)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			if (string.IsNullOrEmpty(acsEntryID))
			{
				throw new ArgumentNullException("AcsEntryID");
			}
			if (string.IsNullOrEmpty(acsName))
			{
				throw new ArgumentNullException("AcsName");
			}
			_exchangeProvider.DeleteFolderItems(DataDictionaryContainer.eData.GetIAInfoFolderEntryID(_exchangeProvider), new ExchangeFieldValue[]
			{
				new ExchangeFieldValue(ExchangeField.EntryID, acsEntryID)
			});
			TrustRankingOrder.Remove(acsName);
		}
		
		/// <summary>
		/// Checks the name is free, writes the mail, then appends the name to the trust ranking
		/// order and returns the new mail's provider result. A rank of -1 from Add is treated as
		/// failure, and by then the mail already exists in Exchange, as the exception text says.
		/// </summary>
		internal string AddACS(AlternateContactSource acs, out int trustRanking)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			if (acs == null)
			{
				throw new ArgumentNullException("ACS");
			}
			if (acs.Type == DataDictionaryItemType.ActiveDirectory)
			{
				throw new Exception("ActiveDirectory ACS cannot be added");
			}
			CheckNameOfACS(null, acs.Name);
			string result = AddMailACS(acs, null);
			trustRanking = TrustRankingOrder.Add(acs.Name);
			if (trustRanking == -1)
			{
				throw new Exception("[" + acs.Name + "] ACS was added to the Exchange folder but was not saved to the ACS trust ranking order");
			}
			return result;
		}
		
		/// <summary>
		/// Builds the field list for a new ACS mail. The subject is the ACS name and the inactive
		/// flag is always written; every other string property is written only when it is
		/// non-empty. Extra properties, such as the AD markers from UpdateACS, are appended last.
		/// </summary>
		private string AddMailACS(AlternateContactSource acs, IEnumerable<ExchangeFieldValue> additionalProperties)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			if (acs == null)
			{
				throw new ArgumentNullException("ACS");
			}
			if (acs.Type == DataDictionaryItemType.MasterContactRepository)
			{
				throw new Exception("MCR ACS cannot be added");
			}
			List<ExchangeFieldValue> list = new List<ExchangeFieldValue>();
			list.Add(new ExchangeFieldValue(ExchangeField.Subject, acs.Name));
			if (!string.IsNullOrEmpty(acs.FolderEntryID))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.AlternateContactSourceFolderEntryID, acs.FolderEntryID));
			}
			list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.AlternateContactSourceInactive, acs.Inactive.ToString()));
			if (!string.IsNullOrEmpty(acs.Description))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.AlternateContactSourceDescription, acs.Description));
			}
			if (!string.IsNullOrEmpty(acs.ExchangeServer))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.AlternateContactSourceExchangeServer, acs.ExchangeServer));
			}
			if (!string.IsNullOrEmpty(acs.SMTP))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.AlternateContactSourceSMTP, acs.SMTP));
			}
			if (!string.IsNullOrEmpty(acs.Path))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.AlternateContactSourcePath, acs.Path));
			}
			if (!string.IsNullOrEmpty(acs.AdminsEmail))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.AlternateContactSourceAdminsEmail, acs.AdminsEmail));
			}
			if (!string.IsNullOrEmpty(acs.Admins))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.AlternateContactSourceAdmins, acs.Admins));
			}
			if (!string.IsNullOrEmpty(acs.ConnectionString))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.AlternateContactSourceConnectionString, acs.ConnectionString));
			}
			if (!string.IsNullOrEmpty(acs.Query))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.AlternateContactSourceQuery, acs.Query));
			}
			if (additionalProperties != null && additionalProperties.Count<ExchangeFieldValue>() > 0)
			{
				list.AddRange(additionalProperties);
			}
			return _exchangeProvider.AddMailItem(DataDictionaryContainer.eData.GetIAInfoFolderEntryID(_exchangeProvider), list.ToArray(), DataDictionaryContainer.eData.AlternateContactSourceMailClass);
		}
		
		/// <summary>
		/// Copies the contract's values onto the matching Exchange mail, saves it, and reconciles
		/// the trust ranking. The result is true when the folder entry ID, inactive flag, Exchange
		/// server, SMTP, path, connection string or query changed, or when the rank moved. Changes
		/// to the name, description, admins email or admins alone leave it false.
		/// </summary>
		internal bool UpdateACS(AlternateContactSource acs, out int trustRanking)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			if (acs == null)
			{
				throw new ArgumentNullException("ACS");
			}
			Tracer.TraceMessage(string.Concat(new string[]
			{
				"ACS updating started, Name=[",
				(acs.Name == null) ? string.Empty : acs.Name,
				"], EntryID=",
				(acs.SourceMailEntryID == null) ? string.Empty : acs.SourceMailEntryID
			}), EntryType.Information);
			bool result = false;
			// The MCR mail is used for the MCR type and is treated here as an ACS mail. Every
			// other type is found among the cached ACS mails by the contract's SourceMailEntryID.
			ExchangeMailACS exchangeMailACS = (acs.Type != DataDictionaryItemType.MasterContactRepository) ? GetACSArray().FirstOrDefault((ExchangeMailACS item) => item.MailEntryID == acs.SourceMailEntryID) : GetMcrMail();
			if (exchangeMailACS == null)
			{
				// Only AD contracts may be missing from the lookup by entry ID; any other type
				// with no mail is an error.
				if (acs.Type != DataDictionaryItemType.ActiveDirectory)
				{
					throw new Exception("ACS mail was not found by [" + acs.Name + "] name");
				}
				// Falls back to a case-insensitive name match. When that finds a mail, the
				// caller's contract is given that mail's entry ID.
				exchangeMailACS = (from item in GetACSArray()
				where string.Compare(item.ACSName, acs.Name, true) == 0
				select item).FirstOrDefault<ExchangeMailACS>();
				if (exchangeMailACS != null)
				{
					Tracer.TraceMessage("AD ACS mail was found by Name instead of EntryID", EntryType.Warning);
					string sourceMailEntryID = acs.SourceMailEntryID;
					acs.SourceMailEntryID = exchangeMailACS.MailEntryID;
					Tracer.TraceMessage(string.Concat(new string[]
					{
						"EntryID of contract AD ACS was changed to EntryID of mail AD ACS, from ",
						sourceMailEntryID,
						" to ",
						acs.SourceMailEntryID
					}), EntryType.Information);
				}
				else
				{
					Tracer.TraceMessage("Mail of AD ACS was not found by [" + ((acs.SourceMailEntryID == null) ? string.Empty : acs.SourceMailEntryID) + "] Entry ID and will be added", EntryType.Information);
					// No mail exists for this AD source, so one is created with a generated GUID
					// and both AD flags set to true. Its trust ranking entry must already exist
					// under the same name; it is marked real and saved. The new mail is then read
					// back by its entry ID so the rest of the update works on a live object.
					string mailEntryID = AddMailACS(acs, new ExchangeFieldValue[]
					{
						new ExchangeFieldValue(DataDictionaryContainer.eData.ActiveDirectoryAcsGuid, Utils.GenerateSsuId()),
						new ExchangeFieldValue(DataDictionaryContainer.eData.ActiveDirectoryAcsDataDictionary, true.ToString()),
						new ExchangeFieldValue(DataDictionaryContainer.eData.ActiveDirectoryAcsMergeOnly, true.ToString())
					});
					AcsTrustRanking acsTrustRanking = TrustRankingOrder[acs.Name];
					if (acsTrustRanking == null)
					{
						throw new Exception("Trust ranking of AD was not found in the order");
					}
					acsTrustRanking.SetReal();
					TrustRankingOrder.Save();
					ExchangeItem[] items = _exchangeProvider.GetFolderItems(DataDictionaryContainer.eData.GetIAInfoFolderEntryID(_exchangeProvider), ExchangeMailACS.ColumnsACS, new ExchangeFieldValue[]
					{
						new ExchangeFieldValue(ExchangeField.EntryID, mailEntryID)
					});
					if (items == null || items.Length <= 0)
					{
						throw new Exception("Cannot retrieve newly added AD ACS from Exchange");
					}
					exchangeMailACS = items[0].ToAcsMail();
					acs.SourceMailEntryID = exchangeMailACS.MailEntryID;
					Tracer.TraceMessage("Mail of AD ACS was added successfully, EntryID=" + acs.SourceMailEntryID, EntryType.Information);
				}
			}
			// The stored name is kept before any change, because the trust ranking entry is still
			// filed under it when the rank is looked up below.
			string acsname = exchangeMailACS.ACSName;
			if (acsname != acs.Name)
			{
				if (acs.Type == DataDictionaryItemType.MasterContactRepository)
				{
					throw new Exception("Name of MCR cannot be changed");
				}
				if (acs.Type == DataDictionaryItemType.ActiveDirectory)
				{
					throw new Exception("Name of AD cannot be changed");
				}
				// Renaming is allowed only to a name that has no trust ranking entry yet; MCR and
				// AD names can never change.
				CheckNameOfACS(acsname, acs.Name);
				exchangeMailACS.ACSName = acs.Name;
			}
			if (exchangeMailACS.FolderEntryID != acs.FolderEntryID)
			{
				exchangeMailACS.FolderEntryID = acs.FolderEntryID;
				result = true;
			}
			if (exchangeMailACS.Inactive != acs.Inactive)
			{
				exchangeMailACS.Inactive = acs.Inactive;
				result = true;
			}
			if (exchangeMailACS.Description != acs.Description)
			{
				exchangeMailACS.Description = acs.Description;
			}
			if (exchangeMailACS.ExchangeServer != acs.ExchangeServer)
			{
				exchangeMailACS.ExchangeServer = acs.ExchangeServer;
				result = true;
			}
			if (exchangeMailACS.SMTP != acs.SMTP)
			{
				exchangeMailACS.SMTP = acs.SMTP;
				result = true;
			}
			if (exchangeMailACS.Path != acs.Path)
			{
				exchangeMailACS.Path = acs.Path;
				result = true;
			}
			if (exchangeMailACS.AdminsEmail != acs.AdminsEmail)
			{
				exchangeMailACS.AdminsEmail = acs.AdminsEmail;
			}
			if (exchangeMailACS.Admins != acs.Admins)
			{
				exchangeMailACS.Admins = acs.Admins;
			}
			if (exchangeMailACS.ConnectionString != acs.ConnectionString)
			{
				exchangeMailACS.ConnectionString = acs.ConnectionString;
				result = true;
			}
			if (exchangeMailACS.Query != acs.Query)
			{
				exchangeMailACS.Query = acs.Query;
				result = true;
			}
			// Every changed field is written in a single save, including fields that do not set
			// the result.
			exchangeMailACS.SaveChanges();
			if (acs.Type == DataDictionaryItemType.MasterContactRepository)
			{
				trustRanking = DataDictionaryContainer.eData.MasterContactRepositoryTrustRanking;
			}
			else
			{
				// Looked up by the old name. If the requested rank equals the current index, the
				// order is saved only when the name changed. Otherwise Update moves the entry and
				// the new index is read back: for example, an entry at index 3 asked to move to 1
				// reports whatever index Update gives it.
				AcsTrustRanking oldNameTrustRanking = TrustRankingOrder[acsname];
				if (oldNameTrustRanking == null)
				{
					throw new Exception("Can't determine current Trust Ranking of [" + acsname + "] ACS");
				}
				if (acsname != acs.Name)
				{
					oldNameTrustRanking.SetName(acs.Name);
				}
				if (oldNameTrustRanking.Index == acs.TrustRanking)
				{
					trustRanking = oldNameTrustRanking.Index;
					if (acsname != acs.Name)
					{
						TrustRankingOrder.Save();
					}
				}
				else
				{
					TrustRankingOrder.Update(acs.Name, acs.TrustRanking);
					trustRanking = TrustRankingOrder[acs.Name].Index;
					result = true;
				}
			}
			Tracer.TraceMessage(string.Concat(new string[]
			{
				"ACS updating finished, Name=[",
				(acs.Name == null) ? string.Empty : acs.Name,
				"], EntryID=",
				(acs.SourceMailEntryID == null) ? string.Empty : acs.SourceMailEntryID
			}), EntryType.Information);
			return result;
		}
		
		/// <summary>
		/// Uniqueness is checked only against the trust ranking order, not against the ACS mails. A
		/// null oldName selects the "add" wording of the message, and any other value selects the
		/// "change" wording.
		/// </summary>
		private void CheckNameOfACS(string oldName, string newName)
		{
			if (string.IsNullOrEmpty(newName))
			{
				throw new ArgumentNullException("NewName");
			}
			if (TrustRankingOrder[newName] != null)
			{
				throw new Exception(string.Concat(new string[]
				{
					"Cannot ",
					string.IsNullOrEmpty(oldName) ? "add ACS with" : ("change [" + oldName + "] name of ACS to"),
					" [",
					newName,
					"] name because ACS with [",
					newName,
					"] name already exists"
				}));
			}
		}
		
		/// <summary>
		/// A cached XCS is returned from the read section. On a miss, the XCS folder is queried by
		/// GUID inside the write section and the first match is cached. When nothing matches, null
		/// is returned and nothing is cached, so the next call queries Exchange again.
		/// </summary>
		internal ExchangeMailXCS GetXCS(string xcsGUID)
		{
			return _xcsCollection.ExecUpgradeableRead<ExchangeMailXCS>(delegate()
			{
				ExchangeMailXCS xcs = _xcsCollection.FirstOrDefault((ExchangeMailXCS item) => item.GUID == xcsGUID);
				if (xcs != null)
				{
					return xcs;
				}
				_xcsCollection.ExecWrite(delegate()
				{
					if (xcs == null)
					{
						ExchangeItem[] items = _exchangeProvider.GetFolderItems(DataDictionaryContainer.eData.GetXCSFolderEntryID(_exchangeProvider), ExchangeMailXCS.ColumnsMail, new ExchangeFieldValue[]
						{
							new ExchangeFieldValue(DataDictionaryContainer.eData.eXternalContactSourceGUID, xcsGUID)
						});
						if (items == null || items.Length <= 0)
						{
							Tracer.TraceMessage("Mail of imported eXport Contacts Set was not found by [" + xcsGUID + "] GUID", EntryType.Warning);
							return;
						}
						xcs = new ExchangeMailXCS(items.First());
						Tracer.TraceMessage("Mail of imported eXport Contacts Set was retrieved successfully by [" + xcsGUID + "] GUID", EntryType.Information);
						_xcsCollection.Add(xcs);
					}
				});
				return xcs;
			});
		}
		
		/// <summary>
		/// Unlike ConfigMCR, this throws when no mail matches the MCR filter instead of creating
		/// one, and it reads the source columns.
		/// </summary>
		internal ExchangeMailMCR GetMcrMail()
		{
			if (_sourceMCR != null)
			{
				return _sourceMCR;
			}
			RaiseObjectDisposedExceptionIfNecessary();
			ExchangeMailMCR result;
			lock(_sourceMcrLockObject)
			{
				if (_sourceMCR == null)
				{
					Tracer.TraceMessage("Data Dictionary MCR mail is instantiating", EntryType.Information);
					ExchangeItem[] items = _exchangeProvider.GetFolderItems(DataDictionaryContainer.eData.GetIAInfoFolderEntryID(_exchangeProvider), ExchangeMailMCR.ColumnsSourceMCR, ExchangeMailMCR.FilterMCR);
					if (items == null || items.Length <= 0)
					{
						throw new Exception(DataDictionaryContainer.eData.MasterContactRepositoryMailSubject + " mail was not found");
					}
					_sourceMCR = items.First().ToMcrMail();
					Tracer.TraceMessage("Data Dictionary MCR mail was instantiated, SourceMailEntryID = " + _sourceMCR.MailEntryID, EntryType.Information);
				}
				result = _sourceMCR;
			}
			return result;
		}
		
		/// <summary>
		/// Builds on GetMcrMail, so it throws in the same case. The trust ranking is the
		/// dictionary's fixed MCR value, not an entry from the trust ranking order.
		/// </summary>
		internal StorageAlternateContactSource GetMcrStorage()
		{
			if (_storageMCR != null)
			{
				return _storageMCR;
			}
			StorageAlternateContactSource result;
			lock(_storageMcrLockObject)
			{
				if (_storageMCR == null)
				{
					_storageMCR = GetMcrMail().ToStorageItem(DataDictionaryContainer.eData.MasterContactRepositoryTrustRanking);
					Tracer.TraceMessage("Data Dictionary Storage MCR was instantiated", EntryType.Information);
				}
				result = _storageMCR;
			}
			return result;
		}
		
		/// <summary>
		/// Works like GetACSArray: a null provider result is cached as an empty array. The trace
		/// labels each mail with the same name that AddBES uses as its subject.
		/// </summary>
		internal ExchangeMailBES[] GetBESArray()
		{
			if (_besArray != null)
			{
				return _besArray;
			}
			RaiseObjectDisposedExceptionIfNecessary();
			ExchangeMailBES[] result;
			lock(_besArrayLockObject)
			{
				if (_besArray == null)
				{
					Tracer.TraceMessage("Blackberry Enterprise Server mails are retrieving", EntryType.Information);
					ExchangeItem[] items = _exchangeProvider.GetFolderItems(DataDictionaryContainer.eData.GetIAInfoFolderEntryID(_exchangeProvider), ExchangeMailBES.ColumnsBES, ExchangeMailBES.FilterBES);
					_besArray = ((items == null) ? new ExchangeMailBES[0] : items.ToBesMailArray());
					Tracer.TraceMessage("Blackberry Enterprise Server mails was retrieved successfully, " + welvitec.Core.Common.Extensions.Join(from item in _besArray
					select StorageBlackberryServerConnector.MakeName(item.DataSource, item.Catalog) + "=<" + item.MailEntryID + ">", ", "), EntryType.Information);
				}
				result = _besArray;
			}
			return result;
		}
		
		/// <summary>
		/// Requires an exact, case-sensitive match on both DataSource and Catalog; returns null
		/// when neither cached mail matches.
		/// </summary>
		internal StorageBlackberryServerConnector GetBES(string dataSource, string catalog)
		{
			StorageBlackberryServerConnector result = null;
			string message = "BES was not found";
			Tracer.TraceMessage("Started getting BES by [" + dataSource + "] DataSource and [" + catalog + "] Catalog", EntryType.Information);
			ExchangeMailBES exchangeMailBES = GetBESArray().FirstOrDefault((ExchangeMailBES item) => item.DataSource == dataSource && item.Catalog == catalog);
			if (exchangeMailBES != null)
			{
				result = exchangeMailBES.ToStorageItem();
				message = "SourceMailEntryID = " + result.SourceMailEntryID;
			}
			Tracer.TraceMessage("Finished getting BES by [" + dataSource + "] DataSource and [" + catalog + "] Catalog, " + message, EntryType.Information);
			return result;
		}
		
		/// <summary>
		/// Deletes by long-term entry ID, whereas RemoveACS deletes by entry ID. The cached BES
		/// array is not touched here.
		/// </summary>
		internal void RemoveBES(string besEntryID)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			if (string.IsNullOrEmpty(besEntryID))
			{
				throw new ArgumentNullException("BesEntryID");
			}
			_exchangeProvider.DeleteFolderItems(DataDictionaryContainer.eData.GetIAInfoFolderEntryID(_exchangeProvider), new ExchangeFieldValue[]
			{
				new ExchangeFieldValue(ExchangeField.LongTermEntryID, besEntryID)
			});
		}
		
		/// <summary>
		/// The subject is built from DataSource and Catalog. The servers are stored as one
		/// serialized field and the MDS servers as one string joined with the dictionary's
		/// separator. The two boolean flags are always written; the other values are written only
		/// when present or non-empty. Returns the provider's result for the new mail item.
		/// </summary>
		internal string AddBES(BlackberryServerConnector bes)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			if (bes == null)
			{
				throw new ArgumentNullException("BES");
			}
			List<ExchangeFieldValue> list = new List<ExchangeFieldValue>();
			list.Add(new ExchangeFieldValue(ExchangeField.Subject, StorageBlackberryServerConnector.MakeName(bes.DataSource, bes.Catalog)));
			if (!string.IsNullOrEmpty(bes.ConnectorType))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.BlackberryServerConnectorType, bes.ConnectorType));
			}
			if (bes.Servers != null)
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.BlackberryServerServices, bes.Servers.ToExchangeBesServiceArray().ToExchangeFieldValue()));
			}
			if (!string.IsNullOrEmpty(bes.ConnectionString))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.BlackberryServerConnectionString, bes.ConnectionString));
			}
			if (!string.IsNullOrEmpty(bes.DataSource))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.BlackberryServerDataSource, bes.DataSource));
			}
			if (!string.IsNullOrEmpty(bes.Catalog))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.BlackberryServerCatalog, bes.Catalog));
			}
			if (bes.MDSServers != null)
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.BlackberryServerMDSServers, welvitec.Core.Common.Extensions.Join(bes.MDSServers, DataDictionaryContainer.eData.BlackberryMDSServersSeparator)));
			}
			list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.BlackberryServerMDSUseSelected, bes.MDSUseSelected.ToString()));
			if (!string.IsNullOrEmpty(bes.MDSHost))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.BlackberryServerMDSHost, bes.MDSHost));
			}
			if (!string.IsNullOrEmpty(bes.Exclude))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.BlackberryServerExclude, bes.Exclude));
			}
			if (!string.IsNullOrEmpty(bes.DataSourceBackup))
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.BlackberryServerDataSourceBackup, bes.DataSourceBackup));
			}
			list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.BlackberryServerUseMDSIdentity, bes.UseMDSIdentity.ToString()));
			if (bes.MDSIdentity != null)
			{
				list.Add(new ExchangeFieldValue(DataDictionaryContainer.eData.BlackberryServerMDSIdentity, ExchangeMdsIdentity.FromContract(bes.MDSIdentity).ToString()));
			}
			return _exchangeProvider.AddMailItem(DataDictionaryContainer.eData.GetIAInfoFolderEntryID(_exchangeProvider), list.ToArray(), DataDictionaryContainer.eData.BlackberryServerMailClass);
		}
		
		/// <summary>
		/// Finds the cached mail by SourceMailEntryID, even though the error message reports the
		/// name. The result is true only when the connector type, servers, connection string, data
		/// source or catalog changed. The MDS settings, exclude and backup data source are saved
		/// but do not affect the result.
		/// </summary>
		internal bool UpdateBES(BlackberryServerConnector bes)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			if (bes == null)
			{
				throw new ArgumentNullException("BES");
			}
			bool result = false;
			ExchangeMailBES exchangeMailBES = GetBESArray().FirstOrDefault((ExchangeMailBES item) => item.MailEntryID == bes.SourceMailEntryID);
			if (exchangeMailBES == null)
			{
				throw new Exception("BES mail was not found by [" + bes.Name + "] name");
			}
			if (exchangeMailBES.ConnectorType != bes.ConnectorType)
			{
				exchangeMailBES.ConnectorType = bes.ConnectorType;
				result = true;
			}
			// A null server list in the contract clears the stored list. Otherwise the arrays are
			// compared element by element, using the equality of ExchangeBesService.
			if (bes.Servers == null)
			{
				if (exchangeMailBES.Servers.Length != 0)
				{
					exchangeMailBES.Servers = new ExchangeBesService[0];
					result = true;
				}
			}
			else
			{
				ExchangeBesService[] exchangeBesServices = bes.Servers.ToExchangeBesServiceArray();
				if (!exchangeMailBES.Servers.SequenceEqual(exchangeBesServices))
				{
					exchangeMailBES.Servers = exchangeBesServices;
					result = true;
				}
			}
			if (exchangeMailBES.ConnectionString != bes.ConnectionString)
			{
				exchangeMailBES.ConnectionString = bes.ConnectionString;
				result = true;
			}
			if (exchangeMailBES.DataSource != bes.DataSource)
			{
				exchangeMailBES.DataSource = bes.DataSource;
				result = true;
			}
			if (exchangeMailBES.Catalog != bes.Catalog)
			{
				exchangeMailBES.Catalog = bes.Catalog;
				result = true;
			}
			// A null MDS server list counts as empty. A copy of the array is stored, so later
			// edits to the contract's array do not reach the mail.
			if (!exchangeMailBES.MDSServers.SequenceEqual(bes.MDSServers ?? new string[0]))
			{
				exchangeMailBES.MDSServers = (bes.MDSServers == null) ? new string[0] : (bes.MDSServers.Clone() as string[]);
			}
			if (exchangeMailBES.MDSUseSelected != bes.MDSUseSelected)
			{
				exchangeMailBES.MDSUseSelected = bes.MDSUseSelected;
			}
			if (exchangeMailBES.MDSHost != bes.MDSHost)
			{
				exchangeMailBES.MDSHost = bes.MDSHost;
			}
			if (exchangeMailBES.Exclude != bes.Exclude)
			{
				exchangeMailBES.Exclude = bes.Exclude;
			}
			if (exchangeMailBES.DataSourceBackup != bes.DataSourceBackup)
			{
				exchangeMailBES.DataSourceBackup = bes.DataSourceBackup;
			}
			if (exchangeMailBES.UseMDSIdentity != bes.UseMDSIdentity)
			{
				exchangeMailBES.UseMDSIdentity = bes.UseMDSIdentity;
			}
			// A null identity in the contract is stored as ExchangeMdsIdentity.Empty; any other
			// identity is converted from the contract first and compared after conversion.
			if (bes.MDSIdentity == null)
			{
				if (exchangeMailBES.MDSIdentity != ExchangeMdsIdentity.Empty)
				{
					exchangeMailBES.MDSIdentity = ExchangeMdsIdentity.Empty;
				}
			}
			else
			{
				ExchangeMdsIdentity exchangeMdsIdentity = ExchangeMdsIdentity.FromContract(bes.MDSIdentity);
				if (exchangeMailBES.MDSIdentity != exchangeMdsIdentity)
				{
					exchangeMailBES.MDSIdentity = exchangeMdsIdentity;
				}
			}
			exchangeMailBES.SaveChanges();
			return result;
		}
		
		/// <summary>
		/// Returns a contact only when exactly one MCR folder item matches the key. Zero matches
		/// and several matches both log a warning and return null; for example, two matches log "2
		/// MCR contacts was found" and the caller gets null.
		/// </summary>
		internal ExchangeContact GetMCRContact(string keyFieldName, string keyFieldValue, ExchangeField[] properties)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			ExchangeContact result = null;
			ExchangeItem[] items = _exchangeProvider.GetFolderItems(DataDictionaryContainer.eData.GetMcrFolderEntryID(_exchangeProvider), properties, ExchangeContact.MakeFilter(keyFieldName, keyFieldValue));
			if (items == null || items.Length < 1)
			{
				Tracer.TraceMessage("MCR contact was not found by [" + keyFieldValue + "] value of [" + keyFieldName + "] field", EntryType.Warning);
			}
			else if (items.Length > 1)
			{
				Tracer.TraceMessage(items.Length.ToString() + " MCR contacts was found by [" + keyFieldValue + "] value of [" + keyFieldName + "] field", EntryType.Warning);
			}
			else
			{
				result = new ExchangeContact(items.First());
				Tracer.TraceMessage("MCR contact was found by [" + keyFieldValue + "] value of [" + keyFieldName + "] field successfully", EntryType.Information);
			}
			return result;
		}
		
		/// <summary>
		/// Adds the contact to the MCR folder and returns the provider's result for the new item.
		/// </summary>
		internal string AddMCRContact(welvitec.ECOPlatform.ExchangeProvider.Content.ExchangeContact contact)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			return _exchangeProvider.AddContactItem(DataDictionaryContainer.eData.GetMcrFolderEntryID(_exchangeProvider), contact);
		}
		
		/// <summary>
		/// Uses the same key filter as GetMCRContact, so it deletes whatever items the provider
		/// matches for that key. When there are duplicates, that may be more than one.
		/// </summary>
		internal void RemoveMCRContact(string keyFieldName, string keyFieldValue)
		{
			RaiseObjectDisposedExceptionIfNecessary();
			_exchangeProvider.DeleteFolderItems(DataDictionaryContainer.eData.GetMcrFolderEntryID(_exchangeProvider), ExchangeContact.MakeFilter(keyFieldName, keyFieldValue));
		}
	}
}
