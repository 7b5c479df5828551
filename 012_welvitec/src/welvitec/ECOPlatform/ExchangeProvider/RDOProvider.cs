using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using welvitec.Core.Redemption;
using welvitec.Core.vCards;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace welvitec.ECOPlatform.ExchangeProvider
{
    /// <summary>
    /// Represents RDO (via Redemption Library) Exchange Provider. This class cannot be inherited.
    /// </summary>
    public sealed class RDOProvider : ExchangeProviderBase
    {
        #region Private Members

        private readonly Boolean _isLogin;
        private readonly Boolean _isUserExchangeProfile;
        private readonly String _exchangeProfile;
        private readonly String _exchangeServerName;
        private readonly String _exchangeAlias;
        private IRedemptionSession _redemptionSession;
        private object _lockRedemption = new object();
        private readonly String _profileName;

        private static object _lockRDO = new object();
        private static Redemption.RDOSession _rdoSession = null;

        #endregion // Private Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RDOProvider"/> class.
        /// </summary>
        /// <param name="userName">A name of user to logon to Exchange Server.</param>
        /// <param name="serverName">A Exchange server name.</param>
        /// <param name="storeType">Type of Exchange folders storage to work with.</param>
        internal RDOProvider(String userName, String serverName, ExchangeStoreType storeType)
            : base(userName, serverName, ExchangeProviderType.RDO, storeType)
        {
            // Both user and server must be given together or both left out; one without the other
            // is rejected.
            if (String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(serverName)) { throw new ArgumentNullException(@"userName"); }
            if (!String.IsNullOrEmpty(userName) && String.IsNullOrEmpty(serverName)) { throw new ArgumentNullException(@"serverName"); }

            _isLogin = true;
            _isUserExchangeProfile = false;
            _exchangeProfile = null;
            _exchangeServerName = null;
            _exchangeAlias = null;
            _profileName = null;
        }

        internal RDOProvider(String profileName, ExchangeStoreType storeType)
            : base(null, null, ExchangeProviderType.RDO, storeType)
        {
            _isLogin = true;
            _isUserExchangeProfile = false;
            _exchangeProfile = null;
            _exchangeServerName = null;
            _exchangeAlias = null;
            _profileName = profileName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RDOProvider"/> class.
        /// </summary>
        /// <param name="isLogin">true - login to Exchange server, false - not login</param>
        /// <param name="storeType">Type of Exchange folders storage for work.</param>
        /// <param name="isUserExchangeProfile">If it's true then parameter [ExchangeProfile] is profile of Exchange client
        /// If it's false then it doesn't matter</param>
        /// <param name="exchangeProfile">Exchange profile of current user</param>
        /// <param name="exchangeServerName">Name of Exchange server</param>
        /// <param name="exchangeAlias">Exchange alias of required user</param>
        internal RDOProvider(Boolean isLogin, ExchangeStoreType storeType, Boolean isUserExchangeProfile, String exchangeProfile, String exchangeServerName, String exchangeAlias)
            : base(null, null, ExchangeProviderType.RDO, storeType)
        {
            _isLogin = isLogin;
            _isUserExchangeProfile = isUserExchangeProfile;
            _exchangeProfile = exchangeProfile;
            _exchangeServerName = exchangeServerName;
            _exchangeAlias = exchangeAlias;
            _profileName = null;
        }

        #endregion

        #region Overrided Members

        /// <summary>
        /// Performs the release or resetting of unmanaged and managed resources.
        /// </summary>
        /// <param name="disposing">It is true, when user calls Dispose() or false, when GC calls the destructor.</param>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // dispose-only, i.e. non-finalizable logic

                ResetRedemptionSession();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets current user Exchange Address Entry.
        /// </summary>
        /// <value>
        /// Current user Exchange Address Entry.
        /// </value>
        public override ExchangeAddressEntry CurrentUser
        {
            get
            {
                InitRedemptionSession();
                var retValue = new ExchangeAddressEntry(_redemptionSession.CurrentUser.SMTPAddress);
                Tracer.TraceMessage("Current User was retrieved successfully");
                return retValue;
            }
        }

        public override string[] Profiles
        {
            get
            {
                InitRedemptionSession();
                var retValue = _redemptionSession.ProfileList.ToArray<string>();
                Tracer.TraceMessage("Profiles list was retrieved successfully");
                return retValue;
            }
        }

        public override void Reset()
        {
            ResetRedemptionSession();
        }

        /// <summary>
        /// Gets Exchange folder Entry ID by folder path. 
        /// Obtains Exchange folder Entry ID using recursively algorithm
        /// which looks for folder below the root folder of default Exchange storage and/or the public folder. 
        /// If the [createIfAbsent] parameter is true and folder doesn't exist, then it'll be created. 
        /// </summary>
        /// <param name="folderPath">The folder path. It's an array of folder names, e.g. new string[] {"Calendar", "Subfolder 1", "Subfolder 2" }.</param>
        /// <param name="createIfAbsent">Determines action if folder doesn't exist: null - returns null, otherwise creates a new folder.</param>
        /// <param name="folderPathClasses">[Optional] Folder classes (IPF.Note, IPF.Contact, etc.)</param>
        /// <param name="beforeCreate">[Optional] An action to be perfomed before create</param>
        /// <param name="afterCreate">[Optional] An action to be perfomed after create</param>
        /// <returns>The Exchange folder Entry ID if success or null. Returns a first exchange store of each type.</returns>
        /// <exception cref="System.ArgumentNullException">FolderPath</exception>
        public override String GetFolderEntryID(String[] folderPath,
                                                ExchangeStoreType? createIfAbsent = null,
                                                String[] folderPathClasses = null,
                                                Action<String> beforeCreate = null,
                                                Action<String> afterCreate = null)
        {
            InitRedemptionSession();

            var entryID = String.Empty;
            switch (StoreType)
            {
                case ExchangeStoreType.MailboxStore:
                    entryID = GetFolderEntryID(_redemptionSession.StoreList.DefStore.RootFolder, folderPath, createIfAbsent, folderPathClasses, beforeCreate, afterCreate);
                    break;

                case ExchangeStoreType.PublicStore:
                    entryID = GetFolderEntryID(_redemptionSession.PublicFolder, folderPath, createIfAbsent, folderPathClasses, beforeCreate, afterCreate);
                    break;

                case ExchangeStoreType.Auto:
                    // With Auto, lookups without creation, or with creation in the public store,
                    // try the mailbox first and then the public folder; creation only happens on
                    // the second store tried, so a folder existing in the first is never
                    // duplicated in the other.
                    if (createIfAbsent == null || createIfAbsent == ExchangeStoreType.PublicStore)
                    {
                        entryID = GetFolderEntryID(_redemptionSession.StoreList.DefStore.RootFolder, folderPath);
                        if (String.IsNullOrEmpty(entryID))
                        {
                            entryID = GetFolderEntryID(_redemptionSession.PublicFolder, folderPath, createIfAbsent, folderPathClasses, beforeCreate, afterCreate);
                        }
                    }
                    else
                    {
                        // When creation targets the mailbox, the public folder is searched first
                        // and the mailbox second, so a new folder is created in the mailbox.
                        entryID = GetFolderEntryID(_redemptionSession.PublicFolder, folderPath);
                        if (String.IsNullOrEmpty(entryID))
                        {
                            entryID = GetFolderEntryID(_redemptionSession.StoreList.DefStore.RootFolder, folderPath, createIfAbsent, folderPathClasses, beforeCreate, afterCreate);
                        }
                    }
                    break;

                default:
                    throw new ArgumentException(String.Format(@"[{0}] is unknown Exchange Storage Type", StoreType), @"StoreType");
            }

            if (String.IsNullOrEmpty(entryID))
            {
                Tracer.TraceMessage(String.Format(@"Entry ID of [{0}] folder was not determined", String.Join(@"\", folderPath)));
            }

            return entryID;
        }

        /// <summary>
        /// Gets Exchange folder path by folder Entry ID.
        /// </summary>
        /// <param name="folderEntryID">The Exchange folder Entry ID.</param>
        /// <returns>The Exchange folder path if success, otherwise null.</returns>
        /// <exception cref="System.ArgumentNullException">FolderEntryID</exception>
        public override String GetFolderPath(String folderEntryID)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }

            InitRedemptionSession();
            var retValue = _redemptionSession.GetFolderByEntryID(folderEntryID).FolderPathSafe;
            if (String.IsNullOrEmpty(retValue))
            {
                Tracer.TraceMessage(String.Format(@"Path of folder with [{0}] Entry ID was not determined", folderEntryID));
            }
            else
            {
                Tracer.TraceMessage(String.Format(@"[{0}] path of folder with [{1}] Entry ID was retrieved successfully", retValue, folderEntryID));
            }

            return retValue;
        }

        /// <summary>
        /// Gets Exchange folder name by folder Entry ID.
        /// </summary>
        /// <param name="folderEntryID">The Exchange folder Entry ID.</param>
        /// <returns>The Exchange folder name if success, otherwise null.</returns>
        /// <exception cref="System.ArgumentNullException">FolderEntryID</exception>
        public override String GetFolderName(String folderEntryID)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }

            InitRedemptionSession();
            var retValue = _redemptionSession.GetFolderByEntryID(folderEntryID).NameSafe;
            if (String.IsNullOrEmpty(retValue))
            {
                Tracer.TraceMessage(String.Format(@"Name of folder with [{0}] Entry ID was not determined", folderEntryID));
            }
            else
            {
                Tracer.TraceMessage(String.Format(@"[{0}] name of folder with [{1}] Entry ID was retrieved successfully", retValue, folderEntryID));
            }

            return retValue;
        }

        /// <summary>
        /// Gets count of items of Exchange folder.
        /// </summary>
        /// <param name="folderEntryID">The Exchange folder Entry ID.</param>
        /// <returns>Count of items of Exchange folder if success, otherwise -1.</returns>
        /// <exception cref="System.ArgumentNullException">FolderEntryID</exception>
        public override Int32 GetFolderItemsCount(String folderEntryID)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }

            InitRedemptionSession();
            var retValue = _redemptionSession.GetFolderByEntryID(folderEntryID).ItemList.CountSafe;
            if (retValue == -1)
            {
                Tracer.TraceMessage(String.Format(@"Count of items of folder with [{0}] Entry ID was not determined", folderEntryID));
            }
            else
            {
                Tracer.TraceMessage(String.Format(@"Count ({0}) of items of folder with [{1}] Entry ID was retrieved successfully", retValue, folderEntryID));
            }

            return retValue;
        }

        /// <summary>
        /// Gets sub-folders of specific Exchange folder.
        /// </summary>
        /// <param name="folderEntryID">
        /// The Exchange folder Entry ID. If is not set then looking folders in root:
        /// for Def Store - it's the root folder of the mailbox, for public store - it's Public Folder.
        /// </param>
        /// <returns>
        /// Exchange folders if success, otherwise an empty array.
        /// </returns>
        public override ExchangeFolder[] GetFolderSubFolders(String folderEntryID = null)
        {
            InitRedemptionSession();

            var retValue = new List<ExchangeFolder>();

            IRedemptionFolderList redemptionFolderList;
            String curFolder;

            if (!String.IsNullOrEmpty(folderEntryID))
            {
                redemptionFolderList = _redemptionSession.GetFolderByEntryID(folderEntryID).FolderList;
                curFolder = String.Format(@"Exchange folder with [{0}] Entry ID", folderEntryID);
            }
            else
            {
                switch (StoreType)
                {
                    case ExchangeStoreType.MailboxStore:
                        redemptionFolderList = _redemptionSession.StoreList.DefStore.RootFolder.FolderList;
                        curFolder = @"root folder of default Exchange store";
                        break;

                    case ExchangeStoreType.PublicStore:
                        redemptionFolderList = _redemptionSession.PublicFolder.FolderList;
                        curFolder = @"public folder";
                        break;

                    case ExchangeStoreType.Auto:
                        throw new ArgumentException(@"Can't determine root Exchange folder of both Exchange storage types", @"StoreType");

                    default:
                        throw new ArgumentException(String.Format(@"[{0}] is unknown Exchange Storage Type", StoreType), @"StoreType");
                }
            }

            Tracer.TraceMessage(String.Format(@"Sub-folders will be searching into {0}", curFolder));

            foreach (var item in redemptionFolderList)
            {
                IRedemptionFolder subFolder = null;
                try
                {
                    subFolder = item as IRedemptionFolder;
                }
                catch (COMException exc)
                {
                    Tracer.TraceMessage(exc.ToFullString(), EntryType.Error);
                }

                if (subFolder != null)
                {
                    retValue.Add(subFolder.ToExchangeFolder(this));
                }
            }

            Tracer.TraceMessage(String.Format(@"{0} sub-folder(s) of {1} was retrieved successfully", retValue.Count, curFolder));
            return retValue.ToArray();
        }

        /// <summary>
        /// Adds a new Exchange folder.
        /// </summary>
        /// <param name="parentFolderEntryID">Exchange parent folder Entry ID.</param>
        /// <param name="newFolderName">New Exchange folder name.</param>
        /// <param name="newFolderClass">Exchange folder class (e.g. IPF.Note, IPF.Contact, etc.).</param>
        /// <returns>
        /// If success, newly added Exchange folder, otherwise null.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// ParentFolderEntryID
        /// or
        /// NewFolderName
        /// </exception>
        /// <exception cref="System.ArgumentException">Parent folder was not found by [parentFolderEntryID] Entry ID</exception>
        public override ExchangeFolder AddFolder(String parentFolderEntryID, String newFolderName, String newFolderClass = null)
        {
            if (String.IsNullOrEmpty(parentFolderEntryID)) { throw new ArgumentNullException(@"ParentFolderEntryID"); }
            if (String.IsNullOrEmpty(newFolderName)) { throw new ArgumentNullException(@"NewFolderName"); }

            InitRedemptionSession();

            var parentFolder = _redemptionSession.GetFolderByEntryID(parentFolderEntryID);
            if (parentFolder == null) { throw new ArgumentException(String.Format(@"Parent folder was not found by [{0}] Entry ID", parentFolderEntryID)); }

            var retValue = parentFolder.FolderList.AddFolder(newFolderName, newFolderClass).ToExchangeFolder(this);
            Tracer.TraceMessage(String.Format(@"[{0}] folder was added to folder with [{1}] Entry ID", newFolderName, parentFolderEntryID));
            return retValue;
        }

        /// <summary>
        /// Gets content of Exchange folder.
        /// </summary>
        /// <param name="folderEntryID">The Exchange folder Entry ID.</param>
        /// <param name="properties">Exchange fields to retrieve.</param>
        /// <param name="filter">[Optional] Filter of items by fields values.</param>
        /// <param name="datesAfter">[Optional] Not used by this provider.</param>
        /// <returns>An Exchange folder content if success, otherwise an empty array.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// FolderEntryID
        /// or
        /// Properties
        /// </exception>
        public override ExchangeItem[] GetFolderItems(String folderEntryID,
                                                      ExchangeField[] properties,
                                                      ExchangeFieldValue[] filter = null,
                                                      DateTime? datesAfter = null)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }
            if (properties == null || properties.Length <= 0) { throw new ArgumentNullException(@"Properties"); }

            InitRedemptionSession();

            var retValue = new List<ExchangeItem>();
            var folder = _redemptionSession.GetFolderByEntryID(folderEntryID);
            var longTermEntryIDIndex = -1;

            var propertiesCol = properties.ToList();
            // The query always needs the long-term entry ID column so rows with truncated values
            // can be reloaded by ID; if the caller did not ask for it, it is appended at the end
            // and its index is recorded so it can be left out of the returned values.
            if (propertiesCol.FirstOrDefault(item => item.TagNum != null && item.TagNum.Value == (long)RDOProperties.PR_LONGTERM_ENTRYID_FROM_TABLE) == null)
            {
                propertiesCol.Add(ExchangeField.LongTermEntryID);
                longTermEntryIDIndex = propertiesCol.Count - 1;
            }

            var ids = propertiesCol.ToArray().ToIDsArray(folder);
            var queryColumns = ids.ToQueryColumnArray();
            var query = String.Format(@"SELECT {0} from folder", queryColumns.ToSelectQueryColumns());

            if (filter != null && filter.Length > 0)
            {
                query += String.Format(@" WHERE {0}", String.Join(" AND ",
                    filter.Select(item =>
                        {
                            // A filter on the long-term entry ID is matched against the entry ID
                            // column instead, but the value stays the caller's; only the column is
                            // swapped.
                            var qItem = item.TagNum != null && item.TagNum.Value == (long)RDOProperties.PR_LONGTERM_ENTRYID_FROM_TABLE
                                      ? new ExchangeFieldValue(ExchangeField.EntryID, item.Value)
                                      : item;

                            // Single quotes are doubled so a value like O'Neil becomes O''Neil and
                            // stays inside the quoted literal.
                            return String.Format(@"{0}='{1}'", qItem.ToIDs(folder).ToQueryColumn(), EscapeQueryValue(item.Value));
                        }
                    )));
            }

            foreach (IRedemptionSelectedRowList row in folder.ItemList.MapiTable.ExecSelectSQL(folder, query))
            {
                var curValues = new List<ExchangeFieldValue>();
                var curItemEntryId = (String)null;
                var largeColumnIndexes = new List<Int32>();

                for (Int32 colIndex = 0; colIndex < queryColumns.Length; colIndex++)
                {
                    var curValue = row.GetFieldValueOrDefault(queryColumns[colIndex], DBNull.Value);
                    if (DBNull.Value.Equals(curValue) || curValue == null)
                    {
                        // Null cells still yield a value with a null string so every requested
                        // field appears once in the item, except the appended ID column.
                        if (colIndex != longTermEntryIDIndex)
                        {
                            curValues.Add(new ExchangeFieldValue(propertiesCol[colIndex], (String)null));
                        }
                    }
                    else
                    {
                        Type curValueType = curValue.GetType();
                        if (curValueType == typeof(Int16) ||
                            curValueType == typeof(Int32) ||
                            curValueType == typeof(Int64) ||
                            curValueType == typeof(Boolean) ||
                            curValueType == typeof(DateTime)) // int, datetime
                        {
                            curValues.Add(new ExchangeFieldValue(propertiesCol[colIndex], curValue.ToString()));
                        }
                        else if (curValueType == typeof(String)) // varchar, text
                        {
                            // The table view truncates long values, so strings of 255 chars or
                            // more are not taken from the row; their column indexes are collected
                            // and the full values are read from the message itself after the row
                            // is scanned.
                            if ((curValue as String).Length >= 255)
                            {
                                largeColumnIndexes.Add(colIndex);
                            }
                            else
                            {
                                if (propertiesCol[colIndex].TagNum != null)
                                {
                                    // The entry ID of the row comes only from a short string value
                                    // of this column; if the value was 255 chars or more it lands
                                    // in the large list and the item is built with a null entry
                                    // ID.
                                    if (propertiesCol[colIndex].TagNum.Value == (long)RDOProperties.PR_LONGTERM_ENTRYID_FROM_TABLE) // EntryID (PR_LONGTERM_ENTRYID_FROM_TABLE)
                                    {
                                        curItemEntryId = curValue as String;
                                    }
                                }

                                // The appended long-term entry ID column is used for lookup only
                                // and never returned, so the result keeps the caller's column set.
                                if (colIndex != longTermEntryIDIndex)
                                {
                                    curValues.Add(new ExchangeFieldValue(propertiesCol[colIndex], (String)curValue));
                                }
                            }
                        }
                        else if (curValueType == typeof(Array) || curValueType.BaseType == typeof(Array)) // varbinary, image
                        {
                            // Arrays of 255 elements or more are reloaded from the message like
                            // long strings; shorter ones are flattened to one string here.
                            if ((curValue as Array).Length >= 255)
                            {
                                largeColumnIndexes.Add(colIndex);
                            }
                            else
                            {
                                // For Correct SQL View Columns Output.
                                // If column is byte[] then convert that to string

                                String tmpStr;

                                // String arrays become one string with one element per line, and
                                // null elements become empty lines.
                                if (curValueType == typeof(String[]))
                                {
                                    tmpStr = (curValue as String[]).Select(item => item != null ? item : String.Empty).Join(Environment.NewLine);
                                }
                                else if (curValueType == typeof(Byte[]))
                                {
                                    // Binary values become a hex string, the same form this
                                    // provider uses for entry IDs.
                                    tmpStr = Utils.ArrayToHexString(curValue as Byte[]);
                                }
                                else
                                {
                                    var col = new List<Object>();
                                    var enumerator = (curValue as System.Collections.IEnumerable).GetEnumerator();
                                    while (enumerator.MoveNext())
                                    {
                                        col.Add(enumerator.Current);
                                    }

                                    tmpStr = col.Select(item => item != null ? item.ToString() : String.Empty)
                                                .Join(Environment.NewLine);
                                }

                                curValues.Add(new ExchangeFieldValue(propertiesCol[colIndex], tmpStr));
                            }
                        }
                        else
                        {
                            // Any column type not handled above aborts the whole read rather than
                            // returning a partial item.
                            throw new InvalidOperationException(String.Format(@"[{0}] is unknown type of RDO Field Value", curValueType.FullName));
                        }
                    }
                }

                if (largeColumnIndexes.Count > 0)
                {
                    Tracer.TraceMessage(String.Format(@"{0} big field(s) will be loaded from Exchange", largeColumnIndexes.Count));

                    // Retrieving properties from original item since SQL View has value truncated

                    var uniqueIDFieldValue = curValues.FirstOrDefault(item =>
                    {
                        var itemTagRef = item.TagNum;
                        return itemTagRef.GetValueOrDefault() == (long)RDOProperties.PR_LONGTERM_ENTRYID_FROM_TABLE && itemTagRef != null;
                    });

                    var uniqueID = uniqueIDFieldValue != null ? uniqueIDFieldValue.Value : curItemEntryId;

                    if (String.IsNullOrEmpty(uniqueID))
                    {
                        Tracer.TraceMessage(@"Exchange item has big fields values with size more than 255 chars, but it doesn't have UniqueID field", EntryType.Error);
                    }
                    else
                    {
                        var curMessage = GetMessage(folderEntryID, uniqueID);
                        if (curMessage == null)
                        {
                            Tracer.TraceMessage(String.Format(@"Exchange item has big fields values with size more than 255 chars, but it was not found by [{0}] UniqueID", uniqueID), EntryType.Error);
                        }
                        else
                        {
                            // Each large column is loaded on its own; a failure on one is traced
                            // and skipped so the other fields and the item are still returned, but
                            // a thread abort is rethrown.
                            foreach (var item in largeColumnIndexes)
                            {
                                String itemType = String.Empty;
                                try
                                {
                                    // ids[item] lines up with queryColumns and propertiesCol
                                    // because all three were built from the same list in the same
                                    // order.
                                    var itemValue = curMessage.Property[ids[item]].Value;

                                    Type itemValueType = itemValue.GetType();
                                    itemType = itemValueType.FullName;
                                    if (itemValueType == typeof(String[]))
                                    {
                                        curValues.Add(new ExchangeFieldValue(propertiesCol[item], String.Join(@", ", itemValue as String[])));
                                    }
                                    else if (itemValueType == typeof(Object[]))
                                    {
                                        curValues.Add(new ExchangeFieldValue(propertiesCol[item], String.Join(@", ", itemValue as Object[])));
                                    }
                                    else if (itemValueType == typeof(Array) ||
                                             itemValueType.BaseType == typeof(Array))
                                    {
                                        Tracer.TraceMessage("Property has unknown Array type: " + itemType);
                                        curValues.Add(new ExchangeFieldValue(propertiesCol[item], String.Join(@", ", (itemValue as Array).Cast<Object>())));
                                    }
                                    else
                                    {
                                        curValues.Add(new ExchangeFieldValue(propertiesCol[item], itemValue.ToString()));
                                    }
                                }
                                catch (ThreadAbortException)
                                {
                                    throw;
                                }
                                catch (Exception exc)
                                {
                                    Tracer.TraceException(new Exception(@"Column=[" + item +
                                                                        @"], property FieldName=[" + propertiesCol[item].FieldName +
                                                                        @"], propertyType=[" + itemType + "]", exc), EntryType.Error);
                                }
                            }
                        }
                    }
                }

                retValue.Add(new ExchangeItem(this, folderEntryID, curItemEntryId, curValues.ToArray()));
            }

            Tracer.TraceMessage(retValue.Count + @" item(s) of Exchange folder with [" + folderEntryID + @"] Entry ID was retrieved via RDO successfully");
            return retValue.ToArray();
        }

        /// <summary>
        /// Sets values of specific item of Exchange folder.
        /// </summary>
        /// <param name="folderEntryID">The Exchange folder Entry ID.</param>
        /// <param name="itemEntryID">Exchange item Entry ID.</param>
        /// <param name="values">New values of Exchange item.</param>
        /// <exception cref="System.ArgumentNullException">Values</exception>
        public override void SetFolderItemValue(String folderEntryID,
                                                String itemEntryID,
                                                ExchangeFieldValue[] values)
        {
            if (values == null || values.Length <= 0) { throw new ArgumentNullException(@"Values"); }

            var curMessage = GetMessage(folderEntryID, itemEntryID);
            // Property writes are batched and committed by one Save, so nothing is stored if a
            // later value fails to convert.
            curMessage.AutoSaveProperties = false;

            foreach (var item in values)
            {
                curMessage.Property[item.ToProperty()].Value = NormalizePropertyValue(item.Value, item.ValueType);
            }

            curMessage.Save();

            Tracer.TraceMessage(values.Length + @" field(s) of Exchange item with [" + itemEntryID + @"] Entry ID was updated successfully");
        }

        /// <summary>
        /// Deletes items of Exchange folder according filter. 
        /// You must set at least one field into filter
        /// </summary>
        /// <param name="folderEntryID">The Exchange folder Entry ID.</param>
        /// <param name="filter">Filter.</param>
        /// <exception cref="System.ArgumentNullException">FolderEntryID</exception>
        public override void DeleteFolderItems(String folderEntryID, ExchangeFieldValue[] filter)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }

            // An empty filter deletes nothing instead of everything, since the WHERE clause would
            // otherwise be empty.
            if (filter == null || filter.Length <= 0)
            {
                // We delete no items here!
                Tracer.TraceMessage(String.Format(@"Neither items of Exchange folder with [{0}] Entry ID will be deleted because filter is empty", folderEntryID));
                return;
            }

            InitRedemptionSession();

            #region Sql

            var curFolder = _redemptionSession.GetFolderByEntryID(folderEntryID);
            var fieldLongTermEntryID = ExchangeField.LongTermEntryID.ToIDs(curFolder).ToQueryColumn();
            // Filter entries are joined with OR here, unlike the AND used by GetFolderItems, so an
            // item matching any single entry is deleted.
            var query = String.Format(@"SELECT {0} from folder WHERE ", fieldLongTermEntryID) +
                        String.Join(" OR ", filter.Select(item =>
                        {
                            var qItem = item.TagNum != null && item.TagNum.Value == (long)RDOProperties.PR_LONGTERM_ENTRYID_FROM_TABLE
                                      ? new ExchangeFieldValue(ExchangeField.EntryID, item.Value)
                                      : item;

                            return String.Format(@"{0}='{1}'", qItem.ToIDs(curFolder).ToQueryColumn(), EscapeQueryValue(item.Value));
                        }));

            #endregion // Sql

            #region Get List of Filtered Items

            var deletionCount = 0;

            Tracer.TraceMessage(query);

            foreach (IRedemptionSelectedRowList row in curFolder.ItemList.MapiTable.ExecSelectSQL(curFolder, query))
            {
                var itemEntryID = row.GetFieldValueOrDefault(fieldLongTermEntryID, DBNull.Value);
                if (DBNull.Value.Equals(itemEntryID) == false)
                {
                    String curItemEntryID = itemEntryID.ToString();
                    if (String.IsNullOrEmpty(curItemEntryID) == false)
                    {
                        // Each match is reopened and deleted one at a time; one failing lookup or
                        // delete stops the loop and leaves earlier deletions in place.
                        var curMessage = GetMessage(folderEntryID, curItemEntryID);
                        curMessage.Delete();
                        deletionCount++;
                    }
                }
            }

            #endregion // Get List of Filtered Items

            Tracer.TraceMessage(deletionCount + @" item(s) of Exchange folder with [" + folderEntryID + @"] Entry ID was deleted successfully");
        }

        /// <summary>
        /// Sends Exchange message 
        /// </summary>
        /// <param name="message">The message.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Message
        /// or
        /// Recipients
        /// </exception>
        /// <remarks>
        /// See http://msdn.microsoft.com/en-us/library/office/ff868845%28v=office.15%29.aspx for exchange mail sending recomedations.
        /// </remarks>
        public override void SendMessage(ExchangeMessage message)
        {
            // Checking parameters

            if (message == null) { throw new ArgumentNullException(@"Message"); }
            if (message.Recipients == null || message.Recipients.Length <= 0) { throw new ArgumentNullException(@"Recipients"); }

            InitRedemptionSession();

            #region Log
            if (_redemptionSession.LoggedOn)
            {
                Tracer.TraceMessage(@"Redemption session is logged on");
            }
            else
            {
                Tracer.TraceMessage(@"Redemption session isn't logged on", EntryType.Warning);
            }
            #endregion // Log

            #region Create Mail

            var outboxFolder = _redemptionSession.OutboxFolder;
            Tracer.TraceMessage(String.Format("[{0}] is the Entry ID of Outbox Folder", outboxFolder.FolderEntryID));

            IRedemptionMail curMail = outboxFolder.ItemList.AddMail();
            Tracer.TraceMessage(@"New email was created");

            #endregion // Create Mail      

            #region Configure Recipients

            foreach (var item in message.Recipients)
            {
                // Every recipient is added with address type SMTP; the dictionary value is the
                // address and the key is the display name.
                curMail.RecipientList.AddEx(item.Key, item.Value, "SMTP");
            }

            Tracer.TraceMessage(@"Recipients were added");

            # region Resolve Recipients

            if (curMail.RecipientList.ResolveAll())
            {
                Tracer.TraceMessage(@"List of all recipients was resolved (" + curMail.RecipientList.CountSafe + " recipients processed)");
            }
            else
            {
                Tracer.TraceMessage(@"List of all recipients wasn't resolved (" + curMail.RecipientList.CountSafe + " recipients processed)", EntryType.Warning);
            }
            # endregion // Resolve Recipients

            #endregion // Configure Recipients

            #region Configure Mail

            // Properties are set with autosave off and committed by Send, so the body is not
            // written separately.
            curMail.AutoSaveProperties = false;
            curMail.Subject = message.Subject;
            curMail.BodyFormat = (OlBodyFormat)message.BodyFormat;
            switch (message.BodyFormat)
            {
                case ExchangeMessageBodyFormat.HTML:
                    curMail.HTMLBody = message.Body;
                    break;
                case ExchangeMessageBodyFormat.RichText:
                    curMail.RTFBody = message.Body;
                    break;
                default:
                    curMail.Body = message.Body;
                    break;
            }

            Tracer.TraceMessage(@"Mail is ready to sending");

            #endregion // Configure Mail

            #region Attachments

            // Attachments register
            // http://msdn.microsoft.com/en-us/library/aa563860%28v=exchg.150%29.aspx

            if (message.Attachments != null && message.Attachments.Length > 0)
            {
                foreach (var item in message.Attachments)
                {
                    // Each attachment key doubles as its display name and its content ID, so HTML
                    // can reference it as an inline image by that key.
                    IRedemptionAttachment attachment = curMail.AttachmentList.Add(item.Value, item.Key);
                    attachment.AutoSaveProperties = false;
                    attachment.Hidden = true;
                    attachment.ContentID = item.Key;
                    // Attachments are hidden, flagged and given an image MIME type from the file
                    // extension; a file path without an extension makes Substring throw.
                    attachment.Flags = 8;
                    attachment.MimeTag = "image/" + Path.GetExtension(item.Value).Substring(1);                    
                }
            }

            #endregion // Attachments

            #region Sending Mail

            curMail.Send();

            if (curMail.Submitted)
            {
                Tracer.TraceMessage(@"Mail was sent and submitted");
            }
            else
            {
                Tracer.TraceMessage(@"Mail was sent but not submitted", EntryType.Warning);
            }

            #endregion // Sending Mail

        }

        /// <summary>
        /// Adds a new Exchange Contact.
        /// </summary>
        /// <param name="folderEntryID">Exchange folder Entry ID .</param>
        /// <param name="contact">New Exchange Contact.</param>
        /// <returns>
        /// If success, the new Exchange Contact Entry ID, otherwise null.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// FolderEntryID
        /// or
        /// Contact
        /// </exception>
        public override String AddContactItem(String folderEntryID, ExchangeContact contact)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }
            if (contact == null) { throw new ArgumentNullException(@"Contact"); }

            InitRedemptionSession();

            IRedemptionContact curContact = _redemptionSession.GetFolderByEntryID(folderEntryID).ItemList.AddContact();
            Tracer.TraceMessage(@"New contact was created");

            curContact.AutoSaveProperties = false;
            curContact.FirstName = contact.FirstName;
            curContact.LastName = contact.LastName;
            curContact.Email1Address = contact.Email1Address;

            if (contact.AdditionalFields != null)
            {
                foreach (var item in contact.AdditionalFields)
                {
                    curContact.Property[item.ToProperty()].Value = NormalizePropertyValue(item.Value, item.ValueType);
                }
            }

            Tracer.TraceMessage(@"All properties of new contact were assigned");
            curContact.Save();
            Tracer.TraceMessage(@"New contact was saved");

            // The entry ID is read only after Save, since an unsaved contact has none yet; it is
            // returned as hex.
            String retValue = Utils.ArrayToHexString(curContact.Property[ExchangeField.EntryID.ToProperty()].Value);
            Tracer.TraceMessage(@"Entry ID of newly added contact is [" + retValue + @"]");
            return retValue;
        }

        /// <summary>
        /// Adds a new Exchange Mail.
        /// </summary>
        /// <param name="folderEntryID">Exchange folder Entry ID.</param>
        /// <param name="properties">Exchange mail properties</param>
        /// <param name="mailClass">Class of new mail (E.g. dynamicManang mail class == IPC.Note.dynamicManang)</param>
        /// <returns>If success, the new Exchange Mail Entry ID, otherwise null.</returns>
        /// <exception cref="System.ArgumentNullException">FolderEntryID</exception>
        public override String AddMailItem(String folderEntryID, ExchangeFieldValue[] properties = null, ExchangeFieldValue mailClass = null)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }

            InitRedemptionSession();

            IRedemptionMail curMail = _redemptionSession.GetFolderByEntryID(folderEntryID).ItemList.AddMail(mailClass != null ? mailClass.Value : null);
            Tracer.TraceMessage(@"New mail was created");

            if (properties != null)
            {
                curMail.AutoSaveProperties = false;
                foreach (var item in properties)
                {
                    curMail.Property[item.ToProperty()].Value = NormalizePropertyValue(item.Value, item.ValueType);
                }
            }

            Tracer.TraceMessage(@"All properties of new mail were assigned");
            curMail.Save();
            Tracer.TraceMessage(@"New mail was saved");

            // Read after Save for the same reason as for contacts.
            String retValue = Utils.ArrayToHexString(curMail.Property[ExchangeField.EntryID.ToProperty()].Value);
            Tracer.TraceMessage(@"Entry ID of newly added mail is [" + retValue + @"]");
            return retValue;
        }

        /// <summary>
        /// Subscribes to items change in folder
        /// </summary>
        /// <param name="folderEntryID">Entry ID of the folder to subscribe to</param>
        /// <param name="folderItemChanged">Callback action from the caller</param>
        /// <returns>true on success, otherwise false</returns>
        public override Boolean SubscribeItemsChanged(String folderEntryID, Action<IEnumerable<ChangedFolderItem>> folderItemChanged)
        {
            // Only forwards to the base; no extra work is done for this provider.
            if (base.SubscribeItemsChanged(folderEntryID, folderItemChanged) == false)
                return false;

            return true;
        }

        /// <summary>
        /// Unscubscribes to items change in folder
        /// </summary>
        /// <param name="folderEntryID">Entry ID of the folder to unsubscribe from</param>
        /// <param name="folderItemChanged">Callback to pass to unsubscribe</param>
        /// <returns>true on success, otherwise false</returns>
        public override Boolean UnsubscribeItemsChanged(String folderEntryID, Action<IEnumerable<ChangedFolderItem>> folderItemChanged)
        {
            if (base.UnsubscribeItemsChanged(folderEntryID, folderItemChanged) == false)
                return false;

            return true;
        }

        /// <summary>
        /// Adds an attachment from file to Exchange item.
        /// </summary>
        /// <param name="folderEntryID">Exchange folder Entry ID.</param>
        /// <param name="itemEntryID">Exchange item Entry ID.</param>
        /// <param name="filePath">Path to the file to attach.</param>
        /// <param name="values">[Optional] Values of attachment fields.</param>
        /// <returns>The newly added Exchange attachment.</returns>
        /// <exception cref="System.IO.FileNotFoundException">File not found</exception>
        public override ExchangeAttachment AddAttachment(String folderEntryID, String itemEntryID, String filePath, ExchangeFieldValue[] values = null)
        {
            // The file is read again after saving to fill the returned attachment, so it must
            // still exist then.
            if (!File.Exists(filePath)) { throw new FileNotFoundException(@"File not found", filePath); }

            var fileName = Path.GetFileName(filePath);
            IRedemptionMessage<Redemption.IRDOMail> curMessage = GetMessage(folderEntryID, itemEntryID);
            IRedemptionAttachment attachment = curMessage.AttachmentList.Add(filePath, fileName);

            // Attachment properties get their own Save before the message Save, otherwise the
            // parent commit would not include them.
            if (values != null && values.Length > 0)
            {
                attachment.AutoSaveProperties = false;
                foreach (var item in values)
                {
                    attachment.Property[item.ToProperty()].Value = NormalizePropertyValue(item.Value, item.ValueType);
                }
                attachment.Save();
            }

            curMessage.Save();
            Tracer.TraceMessage(@"[" + fileName + @"] attachment was added to Exchange item with [" + itemEntryID + @"] Entry ID from [" + filePath + @"] file successfully");

            var retValue = new ExchangeAttachment(this, folderEntryID, itemEntryID, Convert.ToInt32(attachment.Number), File.ReadAllBytes(filePath), values);
            Tracer.TraceMessage(@"[" + fileName + @"] attachment was created from [" + filePath + @"] file successfully");
            return retValue;
        }

        /// <summary>
        /// Gets the number of attachments in Exchange item.
        /// </summary>
        /// <param name="folderEntryID">Exchange folder Entry ID.</param>
        /// <param name="itemEntryID">Exchange item Entry ID.</param>
        /// <returns>If success, the number of attachments in Exchange item, otherwise -1.</returns>
        public override Int32 GetAttachmentsCount(String folderEntryID, String itemEntryID)
        {
            var retValue = GetMessage(folderEntryID, itemEntryID).AttachmentList.Count;
            Tracer.TraceMessage(@"Count (" + retValue + @") of attachments of item with [" + itemEntryID + @"] Entry ID was retrieved successfully");
            return retValue;
        }

        /// <summary>
        /// Gets the Exchange attachment data.
        /// </summary>
        /// <param name="folderEntryID">The Exchange folder Entry ID.</param>
        /// <param name="itemEntryID">Exchange item Entry ID.</param>
        /// <param name="attachmentIndex">Exchange attachment index.</param>
        /// <returns>If success, the Exchange attachment data if success, otherwise an empty array.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">AttachmentIndex</exception>
        public override Byte[] GetAttachmentData(String folderEntryID, String itemEntryID, Int32 attachmentIndex)
        {
            // Parameters checked automaticaly

            IRedemptionMessage<Redemption.IRDOMail> curMessage = GetMessage(folderEntryID, itemEntryID);

            // The index is zero-based and checked against the current attachment count before
            // access.
            if (attachmentIndex < 0 || attachmentIndex >= curMessage.AttachmentList.Count)
            {
                throw new ArgumentOutOfRangeException(@"AttachmentIndex", attachmentIndex, @"Out of range");
            }

            Byte[] retValue = curMessage.AttachmentList[attachmentIndex].AsArray as Byte[];
            if (retValue == null)
            {
                Tracer.TraceMessage(@"Item with [" + itemEntryID + @"] Entry ID not contains #" + attachmentIndex + @" attachment");
                return new Byte[0];
            }

            Tracer.TraceMessage(@"Data (" + retValue.Length + @" bytes) of #" + attachmentIndex + @" attachment of item with [" + itemEntryID + @"] Entry ID was retrieved successfully");

            return retValue;
        }

        /// <summary>
        /// Gets the Exchange attachment fields values.
        /// </summary>
        /// <param name="folderEntryID">Exchange folder Entry ID.</param>
        /// <param name="itemEntryID">Exchange item Entry ID.</param>
        /// <param name="attachmentIndex">Exchange attachment index.</param>
        /// <param name="properties">Exchange field list to retrieve.</param>
        /// <returns>If success, the Exchange attachment fields values, otherwise an empty array.</returns>
        /// <exception cref="System.ArgumentNullException">Properties</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">AttachmentIndex</exception>
        public override ExchangeFieldValue[] GetAttachmentFields(String folderEntryID, String itemEntryID, Int32 attachmentIndex, ExchangeField[] properties)
        {
            if (properties == null || properties.Length <= 0) { throw new ArgumentNullException(@"Properties"); }

            IRedemptionMessage<Redemption.IRDOMail> curMessage = GetMessage(folderEntryID, itemEntryID);

            if (attachmentIndex < 0 || attachmentIndex >= curMessage.AttachmentList.Count)
            {
                throw new ArgumentOutOfRangeException(@"AttachmentIndex", attachmentIndex, @"Out of range");
            }

            List<ExchangeFieldValue> retValue = new List<ExchangeFieldValue>();
            foreach (var item in properties)
            {
                retValue.Add(new ExchangeFieldValue(item, Convert.ToString(curMessage.AttachmentList[attachmentIndex].Property[item.ToProperty()].Value)));
            }

            Tracer.TraceMessage(retValue.Count + " field(s) of #" + attachmentIndex + " attachment of Exchange item with [" + itemEntryID + @"] Entry ID was retrieved successfully");
            return retValue.ToArray();
        }

        /// <summary>
        /// Removes an Exchange attachment from Exchange item.
        /// </summary>
        /// <param name="folderEntryID">Exchange folder Entry ID.</param>
        /// <param name="itemEntryID">Exchange item Entry ID.</param>
        /// <param name="attachmentIndex">Exchange attachment index.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">AttachmentIndex</exception>
        public override void RemoveAttachment(String folderEntryID, String itemEntryID, Int32 attachmentIndex)
        {
            IRedemptionMessage<Redemption.IRDOMail> curMessage = GetMessage(folderEntryID, itemEntryID);

            if (attachmentIndex < 0 || attachmentIndex >= curMessage.AttachmentList.Count)
            {
                throw new ArgumentOutOfRangeException(@"AttachmentIndex", attachmentIndex, @"Out of range");
            }

            // Removing shifts later attachments down, so indexes held by callers for higher
            // positions change.
            curMessage.AttachmentList.Remove(attachmentIndex);
            curMessage.Save();

            Tracer.TraceMessage(@"#" + attachmentIndex + @" attachment of Exchange item with [" + itemEntryID + @"] Entry ID was deleted successfully");
        }

        /// <summary>
        /// Adds a picture to Exchange Contact from file.
        /// </summary>
        /// <param name="folderEntryID">The Exchange folder Entry ID.</param>
        /// <param name="contactEntryID">Exchange Contact Entry ID.</param>
        /// <param name="filePath">Path to picture file. If file isn't picture, a picture will not be added.</param>
        /// <exception cref="System.ArgumentException">FilePath</exception>
        /// <exception cref="System.Exception">
        /// Item with [" + contactEntryID + "] Entry ID isn't an Exchange contact
        /// </exception>
        public override void AddPictureFromFile(String folderEntryID, String contactEntryID, String filePath)
        {
            if (!File.Exists(filePath)) { throw new ArgumentException( String.Format( @"[{0}] file not found", filePath), @"FilePath"); }

            IRedemptionMessage<Redemption.IRDOMail> curMessage = GetMessage(folderEntryID, contactEntryID);
            IRedemptionContact curContact = curMessage as IRedemptionContact;
            if (curContact == null) { throw new Exception(@"Item with [" + contactEntryID + @"] Entry ID isn't an Exchange contact"); }

            curContact.AddPicture(filePath);
            curContact.Save();

            Tracer.TraceMessage(@"Picture was added to Exchange contact with [" + contactEntryID + @"] Entry ID successfully");
        }

        /// <summary>
        /// Gets the picture of Exchange Contact.
        /// </summary>
        /// <param name="folderEntryID">The Exchange folder Entry ID.</param>
        /// <param name="contactEntryID">Exchange Contact Entry ID.</param>
        /// <returns>If success, return the picture, otherwise null.</returns>
        /// <exception cref="System.Exception">
        /// Item with [" + contactEntryID + "] Entry ID isn't an Exchange contact
        /// </exception>
        public override Bitmap GetPicture(String folderEntryID, String contactEntryID)
        {
            IRedemptionMessage<Redemption.IRDOMail> curMessage = GetMessage(folderEntryID, contactEntryID);
            IRedemptionContact curContact = curMessage as IRedemptionContact;
            if (curContact == null) { throw new Exception(@"Item with [" + contactEntryID + @"] Entry ID isn't an Exchange contact"); }

            Bitmap retValue = null;
            // The picture is taken from the first photo of the vCard export of the contact; null
            // is returned when there is no vCard attachment or no photo.
            IRedemptionAttachmentList attachments = curContact.AsVCard.AttachmentList;
            if (attachments.Count >= 1)
            {
                String curContactVCard = attachments[0].AsText;
                vCard curVCard = new vCard(new StringReader(curContactVCard));

                if (curVCard.Photos != null &&
                    curVCard.Photos.Count >= 1)
                {
                    retValue = curVCard.Photos[0].GetBitmap();
                }
            }

            if (retValue == null)
            {
                Tracer.TraceMessage(@"Picture of Exchange contact with [" + contactEntryID + @"] Entry ID was not retrieved", EntryType.Warning);
            }
            else
            {
                Tracer.TraceMessage(@"Picture of Exchange contact with [" + contactEntryID + @"] Entry ID was retrieved successfully");
            }

            return retValue;
        }

        /// <summary>
        /// Deletes the picture of Exchange Contact.
        /// </summary>
        /// <param name="folderEntryID">The Exchange folder Entry ID.</param>
        /// <param name="contactEntryID">Exchange Contact Entry ID.</param>
        /// <exception cref="System.Exception">
        /// Item with [" + contactEntryID + "] Entry ID isn't an Exchange contact
        /// </exception>
        public override void RemovePicture(String folderEntryID, String contactEntryID)
        {
            IRedemptionMessage<Redemption.IRDOMail> curMessage = GetMessage(folderEntryID, contactEntryID);
            IRedemptionContact curContact = curMessage as IRedemptionContact;
            if (curContact == null) { throw new Exception( @"Item with [" + contactEntryID + @"] Entry ID isn't an Exchange contact"); }

            curContact.RemovePicture();
            curContact.Save();

            Tracer.TraceMessage(@"Picture of Exchange contact with [" + contactEntryID + @"] Entry ID was deleted successfully");
        }

        #endregion // Overrided Members

        #region Public Members

        public string ProfileName
        {
            get
            {
                return _profileName;
            }
        }
        #endregion

        #region Private Members

        private void ResetRedemptionSession()
        {
            // The null check runs outside the lock, so two callers can both pass it; only the
            // dispose itself is serialized.
            if (_redemptionSession == null)
            {
                Tracer.TraceMessage(@"Redemption Session hasn't initialised");
                return;
            }

            lock (_lockRedemption)
            {
                Tracer.TraceMessage(@"Disposing Redemption Session");
                _redemptionSession.Dispose();
                _redemptionSession = null;
                Tracer.TraceMessage(@"Redemption Session disposed successfully");
            }
        }

        /// <summary>
        /// Creates the Redemption Session once: by alias and server, by profile, not logged on,
        /// over the global RDO Session, or by the settings' profile or alias, the first that applies.
        /// </summary>
        private void InitRedemptionSession()
        {
            lock (_lockRedemption)
            {
                if (_redemptionSession != null)
                {
                    return;
                }

                if (!String.IsNullOrEmpty(UserName) && !String.IsNullOrEmpty(ServerName))
                {
                    _redemptionSession = new RedemptionSession(UserName, ServerName);
                }
                else if (!String.IsNullOrEmpty(_profileName))
                {
                    _redemptionSession = new RedemptionSession(_profileName);
                }
                else if (!_isLogin)
                {
                    _redemptionSession = new RedemptionSession();
                }
                else if (_rdoSession != null)
                {
                    _redemptionSession = new RedemptionSession(_rdoSession);
                }
                else if (_isUserExchangeProfile)
                {
                    _redemptionSession = new RedemptionSession(_exchangeProfile);
                }
                else
                {
                    _redemptionSession = new RedemptionSession(_exchangeAlias, _exchangeServerName);
                }
                Tracer.TraceMessage(@"Redemption Session was initialised");
            }
        }

        /// <summary>
        /// Walks the folder path from the root folder, comparing names ignoring case. A missing
        /// folder gives null, or is created when [createIfAbsent] is set.
        /// </summary>
        private String GetFolderEntryID(IRedemptionFolder root,
                                        String[] path,
                                        ExchangeStoreType? createIfAbsent = null,
                                        String[] folderPathClasses = null,
                                        Action<String> beforeCreate = null,
                                        Action<String> afterCreate = null)
        {
            if (path == null) { throw new ArgumentNullException(@"FolderPath"); }

            var curFolder = root;
            var entryID = root.EntryID;
            for (Int32 i = 0; i < path.Length; i++)
            {
                String foundEntryID = null;
                foreach (IRedemptionFolder item in curFolder.FolderList)
                {
                    // The wrappers are disposed when the loop ends, so only the Entry ID is kept.
                    if (String.Equals(item.Name, path[i], StringComparison.OrdinalIgnoreCase))
                    {
                        foundEntryID = item.EntryID;
                        break;
                    }
                }

                if (foundEntryID == null)
                {
                    if (createIfAbsent == null) { return null; }

                    if (beforeCreate != null) { beforeCreate(path[i]); }
                    var folderClass = folderPathClasses != null && i < folderPathClasses.Length ? folderPathClasses[i] : null;
                    foundEntryID = curFolder.FolderList.AddFolder(path[i], folderClass).EntryID;
                    if (afterCreate != null) { afterCreate(path[i]); }
                }

                entryID = foundEntryID;
                curFolder = _redemptionSession.GetFolderByEntryID(entryID);
            }

            return entryID;
        }

        /// <summary>
        /// Returns null for null input, which the query then formats as an empty literal.
        /// </summary>
        private static String EscapeQueryValue(String value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion // Private Members

        #region Public Static Members

        public static void InitRDOSession(Boolean isUserExchangeProfile, String exchangeProfile, String exchangeServerName, String exchangeAlias)
        {
            // Double-checked lock: the static session is created once per process, and later calls
            // return without validating or using their arguments.
            if (_rdoSession == null)
            {
                lock (_lockRDO)
                {
                    if (_rdoSession == null)
                    {
                        // A profile logon needs only the profile name; a mailbox logon needs both
                        // server and alias.
                        if (isUserExchangeProfile)
                        {
                            if (String.IsNullOrEmpty(exchangeProfile)) { throw new ArgumentNullException(@"ExchangeProfile"); }
                        }
                        else
                        {
                            if (String.IsNullOrEmpty(exchangeServerName)) { throw new ArgumentNullException(@"ExchangeServerName"); }
                            if (String.IsNullOrEmpty(exchangeAlias)) { throw new ArgumentNullException(@"ExchangeAlias"); }
                        }
                        Tracer.TraceMessage(@"Initialization of RDOSession was started");
                        _rdoSession = Redemption.RedemptionLoader.new_RDOSession();
                        Tracer.TraceMessage(@"Initialization of RDOSession was completed");

                        if (isUserExchangeProfile)
                        {
                            _rdoSession.Logon(exchangeProfile, Type.Missing, false, true, Type.Missing, true);
                            Tracer.TraceMessage(@"Logged into Exchange with [" + exchangeProfile + @"] profile");
                        }
                        else
                        {
                            _rdoSession.LogonExchangeMailbox(exchangeAlias, exchangeServerName);
                            Tracer.TraceMessage(@"Logged into [" + exchangeServerName + @"] Exchange server for [" + exchangeAlias + @"] user");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logoff and release errors are swallowed, and the field is cleared in every case so a
        /// later InitRDOSession creates a new session.
        /// </summary>
        public static void ReleaseRDOSession()
        {
            if (_rdoSession != null)
            {
                Tracer.TraceMessage(@"Releasing of RDO Session was started");
                try
                {
                    try
                    {
                        _rdoSession.Logoff();
                        COMDisposer.ReleaseCOMObjectWithGarbageCollection(_rdoSession);
                        _rdoSession = null;
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    _rdoSession = null;
                }
                Tracer.TraceMessage(@"Releasing of RDO Session was completed");
            }
        }

        #endregion // RDO Public

        #region Private Methods

        /// <summary>
        /// The folder's default item type decides whether the item is opened as mail or contact;
        /// any other folder type throws, so items in calendar or task folders cannot be opened
        /// here.
        /// </summary>
        private IRedemptionMessage<Redemption.IRDOMail> GetMessage(String folderEntryID, String itemEntryID)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }
            if (String.IsNullOrEmpty(itemEntryID)) { throw new ArgumentNullException(@"ItemEntryID"); }

            InitRedemptionSession();

            var curFolderItemType = _redemptionSession.GetFolderByEntryID(folderEntryID).DefaultItemType;

            IRedemptionMessage<Redemption.IRDOMail> retValue = null;
            switch (curFolderItemType)
            {
                case OlItemType.olMailItem:
                    retValue = _redemptionSession.GetMailByEntryID(itemEntryID);
                    break;

                case OlItemType.olContactItem:
                    retValue = _redemptionSession.GetContactByEntryID(itemEntryID);
                    break;

                default:
                    throw new InvalidOperationException(String.Format(@"[{0}] is unknown type of Exchange DefaultItemType", curFolderItemType));
            }

            return retValue;
        }

        #endregion During Operation Methods
    }
}
