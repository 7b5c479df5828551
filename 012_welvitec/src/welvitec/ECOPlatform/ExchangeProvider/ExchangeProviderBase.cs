/*
 * Abstract base for providers that work against an Exchange-style message store, covering folders,
 * items, attachments, contact pictures and sending mail. It keeps the user, server, provider type
 * and store type given at construction, and leaves every store operation to subclasses. It also
 * keeps a per-folder registry of change callbacks: callers register through SubscribeItemsChanged,
 * and a subclass that detects changes calls ExecuteNotificationsSubscribers to pass them on.
 * Static helpers turn string property values into typed values chosen by RDOPropType, and
 * ConvertValueTo maps a CLR type onto those same conversions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using welvitec.Core;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.ExchangeProvider.Content;
using welvitec.Core.Redemption;

namespace welvitec.ECOPlatform.ExchangeProvider
{
    public abstract class ExchangeProviderBase : Disposable,IExchangeProvider
    {
        private readonly string _userName;
        private readonly string _serverName;
		/// <summary>
		/// Maps a folder entry ID to its change callbacks. A key stays only while its list is
		/// non-empty, because UnsubscribeItemsChanged drops the key when the last callback goes.
		/// Nothing here locks the map, so subscribing and notifying from different threads is
		/// unguarded.
		/// </summary>
		private Dictionary<string, List<Action<IEnumerable<ChangedFolderItem>>>> _folderItemChanged = new Dictionary<string, List<Action<IEnumerable<ChangedFolderItem>>>>();
    	private readonly ExchangeProviderType _providerType;   
		private ExchangeStoreType _storeType;

        protected ExchangeProviderBase(string userName,string serverName,ExchangeProviderType providerType,ExchangeStoreType storeType)
        {
            _userName = userName;
            _serverName = serverName;
			_providerType = providerType;
			_storeType = storeType;
        }

        public string UserName
        {
            get { return _userName; }
        }

        public string ServerName
        {
            get { return _serverName; }
        }

		public ExchangeProviderType ProviderType
		{
			get { return _providerType; }
		}

		public ExchangeStoreType StoreType
		{
			get { return _storeType; }
		}

		public IEnumerable<ExchangeField> DefaultColums
		{
			// The columns come from a static lookup keyed only by the provider type, so every
			// provider of the same type gets the same defaults.
			get { return ExchangeProviderCreator.eData.GetDefaultColums(_providerType); }
		}

        public abstract ExchangeAddressEntry CurrentUser { get; }

        public abstract string[] Profiles { get; }

        public abstract void Reset();

		public abstract string GetFolderEntryID(string[] folderPath, ExchangeStoreType? createIfAbsent = null, string[] folderPathClasses = null, Action<string> beforeCreate = null, Action<string> afterCreate = null);

		public abstract string GetFolderPath(string folderEntryID);
		public abstract string GetFolderName(string folderEntryID);
		public abstract int GetFolderItemsCount(string folderEntryID);
        public abstract ExchangeFolder[] GetFolderSubFolders(string folderEntryID = null);
		public abstract ExchangeFolder AddFolder(string parentFolderEntryID, string newFolderName, string newFolderClass = null);

        public abstract ExchangeItem[] GetFolderItems(string folderEntryID, ExchangeField[] properties, ExchangeFieldValue[] filter = null, DateTime? datesAfter = null);
		public abstract void SetFolderItemValue(string folderEntryID, string itemEntryID, ExchangeFieldValue[] values);

        public abstract void DeleteFolderItems(string folderEntryID, ExchangeFieldValue[] filter);

        public abstract void SendMessage(ExchangeMessage message);
		
        public abstract string AddContactItem(string folderEntryID, ExchangeContact contact);
		public abstract string AddMailItem(string folderEntryID, ExchangeFieldValue[] properties = null, ExchangeFieldValue mailClass = null);

        public abstract ExchangeAttachment AddAttachment(string folderEntryID, string itemEntryID, string filePath, ExchangeFieldValue[] values = null);
        public abstract int GetAttachmentsCount(string folderEntryID, string itemEntryID);
        public abstract byte[] GetAttachmentData(string folderEntryID, string itemEntryID, int attachmentIndex);
        public abstract ExchangeFieldValue[] GetAttachmentFields(string folderEntryID, string itemEntryID, int attachmentIndex, ExchangeField[] properties);
        public abstract void RemoveAttachment(string folderEntryID, string itemEntryID, int attachmentIndex);

        public abstract void AddPictureFromFile(string folderEntryID, string contactEntryID, string filePath);
        public abstract Bitmap GetPicture(string folderEntryID, string contactEntryID);
        public abstract void RemovePicture(string folderEntryID, string contactEntryID);

		/// <summary>
		/// Returns true when the callback was added, and false when an equal delegate is already
		/// registered for that folder. A null or empty ID, or a null callback, throws
		/// ArgumentNullException.
		/// </summary>
		public virtual bool SubscribeItemsChanged(string folderEntryID, Action<IEnumerable<ChangedFolderItem>> folderItemChanged)
	    {
			if (String.IsNullOrEmpty(folderEntryID))
			{
				throw new ArgumentNullException("FolderEntryID");
			}
			if (ReferenceEquals(folderItemChanged,null))
			{
				throw new ArgumentNullException("FolderItemChanged");
			}
			// On a miss, FirstOrDefault over the dictionary yields a default pair whose Key is
			// null. Empty IDs are rejected above, so an empty Key can only mean the folder has no
			// entry yet. This is a linear scan rather than a keyed lookup.
			var item = _folderItemChanged.FirstOrDefault(pair => pair.Key == folderEntryID);
			if(String.IsNullOrEmpty(item.Key))
			{
				var subscribers = new List<Action<IEnumerable<ChangedFolderItem>>>() { folderItemChanged };
				_folderItemChanged.Add(folderEntryID,subscribers);
				return true;
			}
			// Delegate equality compares the target and the method. Subscribing the same method on
			// the same instance twice therefore counts as a duplicate, while a new lambda instance
			// does not.
			var subscriber = item.Value.FirstOrDefault(existing => existing.Equals(folderItemChanged));
			if (subscriber == null)
			{
				item.Value.Add(folderItemChanged);
				return true;
			}
			return false;
	    }

		/// <summary>
		/// Returns true only when a matching callback was found and removed. An unknown folder or
		/// an unregistered callback returns false, and null arguments throw like in
		/// SubscribeItemsChanged.
		/// </summary>
		public virtual bool UnsubscribeItemsChanged(string folderEntryID, Action<IEnumerable<ChangedFolderItem>> folderItemChanged)
		{
			if (String.IsNullOrEmpty(folderEntryID))
			{
				throw new ArgumentNullException("FolderEntryID");
			}
			if(ReferenceEquals(folderItemChanged,null))
			{
				throw new ArgumentNullException("FolderItemChanged");
			}
			var item = _folderItemChanged.FirstOrDefault(pair => pair.Key == folderEntryID);
			if(string.IsNullOrEmpty(item.Key) == false)
			{
				var subscriber = item.Value.FirstOrDefault(existing => existing.Equals(folderItemChanged));
				if(subscriber != null)
				{
					item.Value.Remove(folderItemChanged);
					// Removing the emptied list keeps the rule that a key means live subscribers.
					// A later SubscribeItemsChanged then recreates the entry.
					if(item.Value.Count == 0)
					{
						_folderItemChanged.Remove(folderEntryID);
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Callbacks run one after another, in subscription order, on the caller's thread. The
		/// folder must have at least one subscriber, because the indexer throws
		/// KeyNotFoundException for a missing key. A callback that subscribes or unsubscribes on
		/// the same folder changes the list during the foreach, which throws
		/// InvalidOperationException.
		/// </summary>
		protected void ExecuteNotificationsSubscribers(string folderEntrtyID,IEnumerable<ChangedFolderItem> changedItems)
		{
			Tracer.TraceMessage("Begin invoke to notification of subsribers for folderEntryId=[{0}]", folderEntrtyID);
			var subscribers = _folderItemChanged[folderEntrtyID];
			if(subscribers.Count > 0)
			{
				foreach(var subscriber in subscribers)
				{
					subscriber.Invoke(changedItems);
				}
				Tracer.TraceMessage("Notified subscribers of [{0}] in the number [{1}] changed items", subscribers.Count, changedItems.Count());
			}
		}

		/// <summary>
		/// Drops every registration for every folder. It is virtual so subclasses can also release
		/// their own change watchers.
		/// </summary>
		protected virtual void ClearSubscribers()
		{
			_folderItemChanged.Clear();
		}

    	#region static members

        /// <summary>
        /// A null or empty value becomes a null of the matching nullable type. Otherwise Convert
        /// parses with the current culture, so "42" as PT_LONG gives a boxed 42, and unparsable
        /// text throws FormatException. PT_MV_UNICODE splits on Environment.NewLine and keeps empty
        /// entries: on Windows, "a\r\n\r\nb" gives ["a","","b"].
        /// </summary>
        internal static object NormalizePropertyValue(string propValue, RDOPropType propType)
        {
            switch (propType)
            {
                case RDOPropType.PT_LONG:
                    return string.IsNullOrEmpty(propValue) ? (int?)null : Convert.ToInt32(propValue);
                case RDOPropType.PT_I8:
                    return string.IsNullOrEmpty(propValue) ? (long?)null : Convert.ToInt64(propValue);
                case RDOPropType.PT_BOOLEAN:
                    return string.IsNullOrEmpty(propValue) ? (bool?)null : Convert.ToBoolean(propValue);
                case RDOPropType.PT_SYSTIME:
                    return string.IsNullOrEmpty(propValue) ? (DateTime?)null : Convert.ToDateTime(propValue);
                case RDOPropType.PT_MV_UNICODE:
                    return string.IsNullOrEmpty(propValue) ? (string[])null : propValue.Split(new string[]{Environment.NewLine},StringSplitOptions.None);
                default:
                    // PT_STRING8 is passed through without a warning, and every other unlisted
                    // type is logged before being returned as the raw string.
                    if (propType != RDOPropType.PT_STRING8)
                    {
                        Tracer.TraceMessage("[" + propValue + "] property of [" + propType.ToString() + "] Exchange type will be converted as [String]", EntryType.Warning);
                    }
                    return propValue;
            }
        }

        /// <summary>
        /// An empty value returns defaultValue; for example, ConvertValueTo("", 5) gives 5. Only
        /// the exact types bool, int, long, DateTime and string[] are handled, so int? and other
        /// types reach the TypeAccessException. That exception, like any parse failure, is wrapped
        /// in a general Exception naming the value and target type. Only ThreadAbortException
        /// escapes unwrapped.
        /// </summary>
        public static T ConvertValueTo<T>(string value, T defaultValue)
        {
            var type = typeof(T);

            try
            {
                if (String.IsNullOrEmpty(value)) return defaultValue;
                // The empty check above means NormalizePropertyValue never returns null here. The
                // boxed non-null result unboxes directly to T, so ConvertValueTo("true", false)
                // gives true.
                if (type == typeof(bool)) return (T)NormalizePropertyValue(value, RDOPropType.PT_BOOLEAN);
                if (type == typeof(int)) return (T)NormalizePropertyValue(value,RDOPropType.PT_LONG);
                if (type == typeof(long)) return (T)NormalizePropertyValue(value, RDOPropType.PT_I8);
                if (type == typeof(DateTime)) return (T)NormalizePropertyValue(value, RDOPropType.PT_SYSTIME);
                if (type == typeof(string[])) return (T)NormalizePropertyValue(value, RDOPropType.PT_MV_UNICODE);

                throw new TypeAccessException("[" + type.FullName + "] is unhandled type");
            }
            catch (System.Threading.ThreadAbortException) { throw; }
            catch (Exception exception)
            { throw new Exception("Can't convert [" + value + "] value to " + type.FullName + " type", exception); }
        }
        #endregion

        #region Protected members


        /// <summary>
        /// Maps a folder container class to a display name for its items by exact, case-sensitive
        /// match. Null and unknown classes fall back to "Mail", the same as "IPF.Note".
        /// </summary>
        protected internal string GetDefaultItemTypeFriendlyName(string folderClass)
        {
            switch (folderClass)
            {
                case "IPF.Note": return "Mail";
                case "IPF.Appointment": return "Appointment";
                case "IPF.Contact": return "Contact";
                case "IPF.Task": return "Task";
                case "IPF.Journal": return "Journal";
                case "IPF.StickyNote": return "Note";
                case "IPF.Post": return "Post";
                default: return "Mail";
            }
        }
        #endregion
    }
}
