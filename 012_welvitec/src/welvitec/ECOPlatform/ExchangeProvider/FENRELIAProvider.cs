/*
 * Carries out each Exchange operation of this provider as one request sent through a single
 * client; Send stamps the user, server and config name on every request. Logon runs on first need
 * and caches the store root entry IDs and the user's SMTP address under a lock until Reset clears
 * them. Folder paths are resolved by walking sub-folders by name from each root. Field values are
 * converted to the wire form by ToField and ToFieldValue, and read back by ToText. Attachment
 * calls first fetch the attachment count to check the index.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using FENRELIA;
using welvitec.Core.Diagnostics;
using welvitec.Core.Redemption;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace welvitec.ECOPlatform.ExchangeProvider
{
    /// <summary>
    /// Represents FENRELIA ("Exchange Data Layer" service) Exchange Provider. This class cannot be
    /// inherited. Each call is one request to the service; the first one logs on and keeps the store
    /// roots and the user's SMTP address.
    /// </summary>
    public sealed class FENRELIAProvider : ExchangeProviderBase
    {
        /// <summary>
        /// Every request goes through this client, built once from the connection params given to
        /// the constructor.
        /// </summary>
        private readonly FENRELIA_Client _client;
        /// <summary>
        /// Copied onto every request by Send, together with the user and server names.
        /// </summary>
        private readonly String _configName;
        /// <summary>
        /// AddContactItem writes the contact's first name, last name and email into these three
        /// fields, so the field mapping is fixed by whoever constructs the provider.
        /// </summary>
        private readonly ExchangeField _firstNameField;
        private readonly ExchangeField _lastNameField;
        private readonly ExchangeField _email1Field;
        /// <summary>
        /// Guards _storeEntryIDs and _userSmtp, so Logon and Reset cannot interleave and concurrent
        /// first callers send a single Logon request.
        /// </summary>
        private readonly Object _lockLogon = new Object();
        /// <summary>
        /// Cached root entry IDs, where null means not logged on yet. They are in
        /// StoreType.ToStringArray() order, which GetFolderEntryID relies on when it takes index 1
        /// for the public store.
        /// </summary>
        private String[] _storeEntryIDs;
        /// <summary>
        /// Filled from the logon reply at the same moment as _storeEntryIDs.
        /// </summary>
        private String _userSmtp;

        /// <summary>
        /// Null user and server mean the service's own mailbox.
        /// </summary>
        internal FENRELIAProvider(String userName, String serverName, ExchangeStoreType storeType, FENRELIA_ConnectionParams[] connectionParams, String configName, ExchangeField firstNameField, ExchangeField lastNameField, ExchangeField email1Field)
            : base(userName, serverName, ExchangeProviderType.FENRELIA2, storeType)
        {
            _client = new FENRELIA_Client(connectionParams);
            _configName = configName;
            _firstNameField = firstNameField;
            _lastNameField = lastNameField;
            _email1Field = email1Field;
        }

        #region Overrided Members

        /// <summary>
        /// Calls Logon first so that _userSmtp is filled, and builds a new address entry on each
        /// read.
        /// </summary>
        public override ExchangeAddressEntry CurrentUser
        {
            get
            {
                Logon();
                return new ExchangeAddressEntry(_userSmtp);
            }
        }

        /// <summary>
        /// This provider lists no profiles and gives a new empty array on each read.
        /// </summary>
        public override String[] Profiles
        {
            get { return new String[0]; }
        }

        /// <summary>
        /// Clears the logon cache, so the next call that needs the roots or the user sends a Logon
        /// request again.
        /// </summary>
        public override void Reset()
        {
            lock (_lockLogon)
            {
                _storeEntryIDs = null;
                _userSmtp = null;
            }
        }

        public override String GetFolderEntryID(String[] folderPath, ExchangeStoreType? createIfAbsent = null, String[] folderPathClasses = null, Action<String> beforeCreate = null, Action<String> afterCreate = null)
        {
            if (folderPath == null) { throw new ArgumentNullException(@"FolderPath"); }

            // A folder found in any store is taken; a new one goes to the only store, or with both
            // stores to the one [createIfAbsent] names, as the RDO provider does.
            var roots = Logon();
            // With an empty folderPath the walk takes no steps and returns the root itself, so the
            // first root's entry ID comes back.
            String entryID = null;
            foreach (var root in roots)
            {
                // Because ?? short-circuits, once a root yields the folder the remaining roots are
                // not searched at all. Each root searched costs one request per path segment.
                entryID = entryID ?? GetFolderEntryID(root, folderPath, false, null, null, null);
            }
            if (entryID == null && createIfAbsent != null)
            {
                // With one root, the value of createIfAbsent only matters for being non-null. With
                // two roots, PublicStore picks roots[1] and any other value picks roots[0].
                var root = roots.Length == 1 ? roots[0] : roots[createIfAbsent == ExchangeStoreType.PublicStore ? 1 : 0];
                entryID = GetFolderEntryID(root, folderPath, true, folderPathClasses, beforeCreate, afterCreate);
            }

            // Null is returned to the caller rather than thrown. This happens when the folder is
            // absent and createIfAbsent is null.
            if (entryID == null)
            {
                Tracer.TraceMessage(String.Format(@"Entry ID of [{0}] folder was not determined", String.Join(@"\", folderPath)));
            }
            return entryID;
        }

        /// <summary>
        /// GetFolderPath, GetFolderName and GetFolderItemsCount each send their own GetFolder
        /// request, so reading all three costs three round trips.
        /// </summary>
        public override String GetFolderPath(String folderEntryID)
        {
            return GetFolder(folderEntryID).Path;
        }

        public override String GetFolderName(String folderEntryID)
        {
            return GetFolder(folderEntryID).Name;
        }

        public override Int32 GetFolderItemsCount(String folderEntryID)
        {
            return GetFolder(folderEntryID).ItemCount;
        }

        public override ExchangeFolder[] GetFolderSubFolders(String folderEntryID = null)
        {
            // A null or empty entry ID means the root of the single store; with two roots there is
            // no one root, so the call throws.
            if (String.IsNullOrEmpty(folderEntryID))
            {
                var roots = Logon();
                if (roots.Length != 1) { throw new ArgumentException(@"Can't determine root Exchange folder of both Exchange storage types", @"StoreType"); }
                folderEntryID = roots[0];
            }

            // A single GetSubFolders request lists only the direct children, each of which is
            // mapped by ToExchangeFolder.
            var retValue = Send(new FENRELIA_Request(FENRELIA_Operation.GetSubFolders) { FolderEntryID = folderEntryID }).Folders.Select(ToExchangeFolder).ToArray();
            Tracer.TraceMessage(String.Format(@"{0} sub-folder(s) of Exchange folder with [{1}] Entry ID was retrieved successfully", retValue.Length, folderEntryID));
            return retValue;
        }

        public override ExchangeFolder AddFolder(String parentFolderEntryID, String newFolderName, String newFolderClass = null)
        {
            if (String.IsNullOrEmpty(parentFolderEntryID)) { throw new ArgumentNullException(@"ParentFolderEntryID"); }
            if (String.IsNullOrEmpty(newFolderName)) { throw new ArgumentNullException(@"NewFolderName"); }

            // AddFolderInfo sends AddFolder and takes the first folder of the reply as the new
            // one.
            var retValue = ToExchangeFolder(AddFolderInfo(parentFolderEntryID, newFolderName, newFolderClass));
            Tracer.TraceMessage(String.Format(@"[{0}] folder was added to folder with [{1}] Entry ID", newFolderName, parentFolderEntryID));
            return retValue;
        }

        public override ExchangeItem[] GetFolderItems(String folderEntryID, ExchangeField[] properties, ExchangeFieldValue[] filter = null, DateTime? datesAfter = null)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }
            if (properties == null || properties.Length <= 0) { throw new ArgumentNullException(@"Properties"); }

            // A null filter becomes an empty restriction array in ToFilter, and each filter entry
            // becomes an equality test.
            var request = new FENRELIA_Request(FENRELIA_Operation.GetItems) { FolderEntryID = folderEntryID, Fields = properties.Select(ToField).ToArray(), Filter = ToFilter(filter) };
            // Values are read by position: the i-th value of a row pairs with properties[i], which
            // is the order in which the fields were sent.
            var retValue = Send(request).Rows
                .Select(row => new ExchangeItem(this, folderEntryID, row.EntryID, properties.Select((item, i) => new ExchangeFieldValue(item, ToText(row.Values[i], item))).ToArray()))
                .ToArray();

            Tracer.TraceMessage(retValue.Length + @" item(s) of Exchange folder with [" + folderEntryID + @"] Entry ID was retrieved via FENRELIA successfully");
            return retValue;
        }

        public override void SetFolderItemValue(String folderEntryID, String itemEntryID, ExchangeFieldValue[] values)
        {
            if (values == null || values.Length <= 0) { throw new ArgumentNullException(@"Values"); }

            // ItemRequest rejects empty folder or item entry IDs before anything is sent.
            Send(ItemRequest(FENRELIA_Operation.SetItemValues, folderEntryID, itemEntryID, values.Select(ToFieldValue).ToArray()));
            Tracer.TraceMessage(values.Length + @" field(s) of Exchange item with [" + itemEntryID + @"] Entry ID was updated successfully");
        }

        public override void DeleteFolderItems(String folderEntryID, ExchangeFieldValue[] filter)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }

            // As in the RDO provider, an empty filter deletes nothing and filter entries are joined with OR.
            if (filter == null || filter.Length <= 0)
            {
                Tracer.TraceMessage(String.Format(@"Neither items of Exchange folder with [{0}] Entry ID will be deleted because filter is empty", folderEntryID));
                return;
            }

            // Each filter entry is an equality test, and FilterIsOr joins them. For example, a
            // filter of A=1 and B=2 deletes items where A is 1 or B is 2. The reply's Count is
            // reported as the number deleted.
            var response = Send(new FENRELIA_Request(FENRELIA_Operation.DeleteItems) { FolderEntryID = folderEntryID, Filter = ToFilter(filter), FilterIsOr = true });
            Tracer.TraceMessage(response.Count + @" item(s) of Exchange folder with [" + folderEntryID + @"] Entry ID was deleted successfully");
        }

        /// <summary>
        /// Recipients: the key is the display name and the value the address. Attachment files are
        /// read here and sent with the request.
        /// </summary>
        public override void SendMessage(ExchangeMessage message)
        {
            // Recipients is checked for null or empty before any attachment file is read.
            if (message == null) { throw new ArgumentNullException(@"Message"); }
            if (message.Recipients == null || message.Recipients.Length <= 0) { throw new ArgumentNullException(@"Recipients"); }

            // A null attachment list sends empty name and data arrays.
            var attachments = message.Attachments ?? new System.Collections.Generic.KeyValuePair<String, String>[0];
            // The initializer is evaluated before Send is called, so a missing attachment file
            // throws from File.ReadAllBytes and no message is sent. Names and addresses come from
            // the same sequence, so index i pairs them.
            Send(new FENRELIA_Request(FENRELIA_Operation.SendMessage)
            {
                Subject = message.Subject,
                Body = message.Body,
                BodyFormat = (Int32)message.BodyFormat,
                Recipients = message.Recipients.Select(item => item.Value).ToArray(),
                RecipientNames = message.Recipients.Select(item => item.Key).ToArray(),
                AttachmentNames = attachments.Select(item => item.Key).ToArray(),
                AttachmentData = attachments.Select(item => File.ReadAllBytes(item.Value)).ToArray(),
            });
            Tracer.TraceMessage(@"Mail was sent and submitted");
        }

        public override String AddContactItem(String folderEntryID, ExchangeContact contact)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }
            if (contact == null) { throw new ArgumentNullException(@"Contact"); }

            // The three mapped fields go first and AdditionalFields are appended after them. A
            // null AdditionalFields adds nothing.
            var values = new[]
                {
                    new ExchangeFieldValue(_firstNameField, contact.FirstName),
                    new ExchangeFieldValue(_lastNameField, contact.LastName),
                    new ExchangeFieldValue(_email1Field, contact.Email1Address),
                }.Concat(contact.AdditionalFields ?? new ExchangeFieldValue[0]);

            // The message class is set to IPM.Contact here rather than through a field value.
            String retValue = AddItem(folderEntryID, "IPM.Contact", values.ToArray());
            Tracer.TraceMessage(@"Entry ID of newly added contact is [" + retValue + @"]");
            return retValue;
        }

        public override String AddMailItem(String folderEntryID, ExchangeFieldValue[] properties = null, ExchangeFieldValue mailClass = null)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }

            // The message class is the Value of mailClass. Without mailClass, a null class is sent
            // and the choice is left to the service.
            String retValue = AddItem(folderEntryID, mailClass != null ? mailClass.Value : null, properties ?? new ExchangeFieldValue[0]);
            Tracer.TraceMessage(@"Entry ID of newly added mail is [" + retValue + @"]");
            return retValue;
        }

        public override ExchangeAttachment AddAttachment(String folderEntryID, String itemEntryID, String filePath, ExchangeFieldValue[] values = null)
        {
            // The existence check runs before the file is read. A missing file throws
            // FileNotFoundException with the path.
            if (!File.Exists(filePath)) { throw new FileNotFoundException(@"File not found", filePath); }

            var data = File.ReadAllBytes(filePath);
            var request = ItemRequest(FENRELIA_Operation.AddAttachment, folderEntryID, itemEntryID, (values ?? new ExchangeFieldValue[0]).Select(ToFieldValue).ToArray());
            request.Name = Path.GetFileName(filePath);
            request.Data = data;
            // The reply's Count is kept as this attachment's number. The file bytes and the given
            // values are carried into the returned attachment.
            var number = Send(request).Count;
            Tracer.TraceMessage(@"[" + filePath + @"] attachment was added to Exchange item with [" + itemEntryID + @"] Entry ID successfully");

            return new ExchangeAttachment(this, folderEntryID, itemEntryID, number, data, values);
        }

        public override Int32 GetAttachmentsCount(String folderEntryID, String itemEntryID)
        {
            // ItemRequest checks both entry IDs. AttachmentRequest calls this method, so every
            // indexed attachment call costs an extra request.
            return Send(ItemRequest(FENRELIA_Operation.GetAttachmentCount, folderEntryID, itemEntryID)).Count;
        }

        public override Byte[] GetAttachmentData(String folderEntryID, String itemEntryID, Int32 attachmentIndex)
        {
            // A reply with no bytes gives an empty array rather than null.
            return Send(AttachmentRequest(FENRELIA_Operation.GetAttachment, folderEntryID, itemEntryID, attachmentIndex)).Bytes ?? new Byte[0];
        }

        public override ExchangeFieldValue[] GetAttachmentFields(String folderEntryID, String itemEntryID, Int32 attachmentIndex, ExchangeField[] properties)
        {
            if (properties == null || properties.Length <= 0) { throw new ArgumentNullException(@"Properties"); }

            var request = AttachmentRequest(FENRELIA_Operation.GetAttachment, folderEntryID, itemEntryID, attachmentIndex);
            request.Fields = properties.Select(ToField).ToArray();
            // Only the first row of the reply is used. Its values pair with properties by
            // position, as in GetFolderItems.
            var row = Send(request).Rows[0];
            return properties.Select((item, i) => new ExchangeFieldValue(item, ToText(row.Values[i], item))).ToArray();
        }

        public override void RemoveAttachment(String folderEntryID, String itemEntryID, Int32 attachmentIndex)
        {
            // AttachmentRequest throws on a bad index before the removal request is built.
            Send(AttachmentRequest(FENRELIA_Operation.RemoveAttachment, folderEntryID, itemEntryID, attachmentIndex));
            Tracer.TraceMessage(@"#" + attachmentIndex + @" attachment of Exchange item with [" + itemEntryID + @"] Entry ID was deleted successfully");
        }

        public override void AddPictureFromFile(String folderEntryID, String contactEntryID, String filePath)
        {
            // A missing file throws ArgumentException, which is a different exception type from
            // the one AddAttachment uses.
            if (!File.Exists(filePath)) { throw new ArgumentException(String.Format(@"[{0}] file not found", filePath), @"FilePath"); }

            var request = ItemRequest(FENRELIA_Operation.AddPicture, folderEntryID, contactEntryID);
            request.Data = File.ReadAllBytes(filePath);
            Send(request);
        }

        public override Bitmap GetPicture(String folderEntryID, String contactEntryID)
        {
            // Null bytes mean no picture came back. A warning is traced and null is returned
            // rather than an exception.
            var bytes = Send(ItemRequest(FENRELIA_Operation.GetPicture, folderEntryID, contactEntryID)).Bytes;
            if (bytes == null)
            {
                Tracer.TraceMessage(@"Picture of Exchange contact with [" + contactEntryID + @"] Entry ID was not retrieved", EntryType.Warning);
                return null;
            }
            // The stream stays open: Bitmap needs it for its whole lifetime.
            return new Bitmap(new MemoryStream(bytes));
        }

        public override void RemovePicture(String folderEntryID, String contactEntryID)
        {
            // Only the entry IDs are checked locally, and whether a picture exists is left to the
            // service.
            Send(ItemRequest(FENRELIA_Operation.RemovePicture, folderEntryID, contactEntryID));
        }

        #endregion // Overrided Members

        #region Private Methods

        /// <summary>
        /// Logs on once: the root entry IDs of the stores of [StoreType], in ToStringArray order.
        /// </summary>
        private String[] Logon()
        {
            // The first call sends Logon. Later calls return the cached array until Reset clears
            // it.
            lock (_lockLogon)
            {
                if (_storeEntryIDs == null)
                {
                    var data = Send(new FENRELIA_Request(FENRELIA_Operation.Logon)).Data;
                    // Each name from StoreType.ToStringArray() is used as a key into the reply
                    // data, and its value is cast to String. A StoreType naming both stores
                    // therefore gives two roots, in the same order.
                    _storeEntryIDs = StoreType.ToStringArray().Select(item => (String)data[item]).ToArray();
                    // The user's address is read from the same logon reply under a fixed key.
                    _userSmtp = (String)data["FENRELIA_USER_SMTP"];
                    Tracer.TraceMessage(@"Logged into FENRELIA service for [" + _userSmtp + @"]");
                }
                return _storeEntryIDs;
            }
        }

        /// <summary>
        /// Overwrites User, Server and ConfigName on every request, so callers never set them. Per
        /// the constructor, null user and server stand for the service's own mailbox.
        /// </summary>
        private FENRELIA_Response Send(FENRELIA_Request request)
        {
            request.User = UserName;
            request.Server = ServerName;
            request.ConfigName = _configName;
            return _client.Send(request);
        }

        /// <summary>
        /// Validates both entry IDs. Values may be null for operations that carry none.
        /// </summary>
        private static FENRELIA_Request ItemRequest(FENRELIA_Operation operation, String folderEntryID, String itemEntryID, FENRELIA_FieldValue[] values = null)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }
            if (String.IsNullOrEmpty(itemEntryID)) { throw new ArgumentNullException(@"ItemEntryID"); }
            return new FENRELIA_Request(operation) { FolderEntryID = folderEntryID, ItemEntryID = itemEntryID, Values = values };
        }

        /// <summary>
        /// The 0-based index is checked against the count first, as in the RDO provider.
        /// </summary>
        private FENRELIA_Request AttachmentRequest(FENRELIA_Operation operation, String folderEntryID, String itemEntryID, Int32 attachmentIndex)
        {
            // The range check costs a GetAttachmentCount request. For example, with a count of 3,
            // indexes 0 to 2 pass and 3 throws. Empty entry IDs throw from ItemRequest inside that
            // count call before the index is compared.
            if (attachmentIndex < 0 || attachmentIndex >= GetAttachmentsCount(folderEntryID, itemEntryID))
            {
                throw new ArgumentOutOfRangeException(@"AttachmentIndex", attachmentIndex, @"Out of range");
            }
            var request = ItemRequest(operation, folderEntryID, itemEntryID);
            request.AttachmentIndex = attachmentIndex;
            return request;
        }

        private FENRELIA_FolderInfo GetFolder(String folderEntryID)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }
            // The service's reply is expected to hold the folder as its first entry.
            return Send(new FENRELIA_Request(FENRELIA_Operation.GetFolder) { FolderEntryID = folderEntryID }).Folders[0];
        }

        private FENRELIA_FolderInfo AddFolderInfo(String parentFolderEntryID, String newFolderName, String newFolderClass)
        {
            return Send(new FENRELIA_Request(FENRELIA_Operation.AddFolder) { FolderEntryID = parentFolderEntryID, Name = newFolderName, FolderClass = newFolderClass }).Folders[0];
        }

        private ExchangeFolder ToExchangeFolder(FENRELIA_FolderInfo folder)
        {
            // The folder class is turned into the friendly item type name by
            // GetDefaultItemTypeFriendlyName. The item count is the one reported in the reply.
            return new ExchangeFolder(this, folder.Name, folder.EntryID, GetDefaultItemTypeFriendlyName(folder.FolderClass), folder.HasSubFolders, folder.ItemCount);
        }

        private String AddItem(String folderEntryID, String messageClass, ExchangeFieldValue[] values)
        {
            // The new item's entry ID is taken from the reply. Values pass through ToFieldValue.
            return Send(new FENRELIA_Request(FENRELIA_Operation.AddItem) { FolderEntryID = folderEntryID, MessageClass = messageClass, Values = values.Select(ToFieldValue).ToArray() }).EntryID;
        }

        /// <summary>
        /// The folder name is compared ignoring case; missing folders give null, or are created
        /// when [create] is set.
        /// </summary>
        private String GetFolderEntryID(String rootEntryID, String[] path, Boolean create, String[] folderPathClasses, Action<String> beforeCreate, Action<String> afterCreate)
        {
            // The walk starts at the given root and moves one level down per segment.
            var entryID = rootEntryID;
            for (Int32 i = 0; i < path.Length; i++)
            {
                // Each segment costs one GetSubFolders request, and the first child whose name
                // matches ignoring case is taken.
                var found = Send(new FENRELIA_Request(FENRELIA_Operation.GetSubFolders) { FolderEntryID = entryID }).Folders
                    .FirstOrDefault(item => String.Equals(item.Name, path[i], StringComparison.OrdinalIgnoreCase));
                if (found == null)
                {
                    // Without create, the first missing segment ends the walk with null.
                    if (!create) { return null; }

                    if (beforeCreate != null) { beforeCreate(path[i]); }
                    // Segments are created in order, so a missing parent exists before its child.
                    // For example, with path Inbox, Archive where only Inbox exists, Archive is
                    // created with folderPathClasses[1] when that array has at least two entries,
                    // and with a null class otherwise. beforeCreate and afterCreate receive the
                    // segment name.
                    found = AddFolderInfo(entryID, path[i], folderPathClasses != null && i < folderPathClasses.Length ? folderPathClasses[i] : null);
                    if (afterCreate != null) { afterCreate(path[i]); }
                }
                entryID = found.EntryID;
            }
            return entryID;
        }

        private static FENRELIA_Restriction[] ToFilter(ExchangeFieldValue[] filter)
        {
            // Every entry becomes an equality restriction on its field. A null filter gives an
            // empty array.
            return (filter ?? new ExchangeFieldValue[0]).Select(item => new FENRELIA_Restriction { Field = ToField(item), Operator = FENRELIA_Operator.RELOP_EQ, Value = ToFieldValue(item) }).ToArray();
        }

        /// <summary>
        /// A tagged field keeps its whole tag; a named one has Tag 0. Multi-valued strings go as PT_MV_STRING8.
        /// </summary>
        private static FENRELIA_Field ToField(ExchangeField field)
        {
            // TagNum, when present, is sent whole as Tag; otherwise Tag is 0 and the property set
            // GUID and ID identify the field. Except for PT_MV_UNICODE, the type is cast by its
            // number, so the mapping relies on the two enums sharing values.
            return new FENRELIA_Field
            {
                Tag = field.TagNum != null ? Convert.ToInt32(field.TagNum.Value) : 0,
                PropSetGuid = field.PropGUID,
                PropId = field.PropID,
                Type = field.ValueType == RDOPropType.PT_MV_UNICODE ? FENRELIA_FieldType.FENRELIA_FIELD_TYPE_PT_MV_STRING8 : (FENRELIA_FieldType)field.ValueType,
            };
        }

        /// <summary>
        /// Numbers and booleans go as LONG; times as the "high,low" halves of the UTC FILETIME; the
        /// rest as text (lines joined with "\n" for a multi-valued string).
        /// </summary>
        private static FENRELIA_FieldValue ToFieldValue(ExchangeFieldValue value)
        {
            // The column type starts as string. NormalizePropertyValue turns the stored value into
            // a typed one for the checks below.
            var retValue = new FENRELIA_FieldValue { Field = ToField(value), ColumnType = FENRELIA_ColumnType.FENRELIA_COLUMN_TYPE_STRING };
            var typed = NormalizePropertyValue(value.Value, value.ValueType);
            if (typed is Int32 || typed is Boolean)
            {
                retValue.ColumnType = FENRELIA_ColumnType.FENRELIA_COLUMN_TYPE_LONG;
                // Booleans become 1 for true and 0 for false.
                retValue.LongValue = typed is Boolean ? ((Boolean)typed ? 1 : 0) : (Int32)typed;
            }
            else if (typed is DateTime)
            {
                // The time is converted to UTC first. A FILETIME with high half H and low half L
                // is sent as the text "H,L".
                var fileTime = ((DateTime)typed).ToUniversalTime().ToFILETIME();
                retValue.StringValue = fileTime.dwHighDateTime + "," + fileTime.dwLowDateTime;
            }
            else if (typed is String[])
            {
                // For example, the lines a and b go as "a\nb".
                retValue.StringValue = String.Join("\n", (String[])typed);
            }
            else if (typed != null)
            {
                // The invariant culture keeps the text independent of the machine, so 1.5 goes as
                // "1.5". A null value leaves StringValue unset.
                retValue.StringValue = Convert.ToString(typed, CultureInfo.InvariantCulture);
            }
            return retValue;
        }

        /// <summary>
        /// A value as the RDO provider gives it: booleans True/False, times in local time, lines of
        /// a multi-valued string joined with Environment.NewLine.
        /// </summary>
        private static String ToText(FENRELIA_FieldValue value, ExchangeField field)
        {
            // A missing value reads as null.
            if (value == null) { return null; }
            if (value.ColumnType == FENRELIA_ColumnType.FENRELIA_COLUMN_TYPE_LONG)
            {
                // For a PT_BOOLEAN field, 1 reads as "True" and 0 as "False". Any other LONG value
                // is returned as its number.
                return field.ValueType == RDOPropType.PT_BOOLEAN ? (value.LongValue != 0).ToString() : value.LongValue.ToString();
            }
            if (value.StringValue != null && field.ValueType == RDOPropType.PT_SYSTIME)
            {
                // This reverses ToFieldValue's UTC FILETIME text. The result is shifted to local
                // time and formatted with the current culture's default pattern.
                return value.StringValue.ToDateTime().ToLocalTime().ToString();
            }
            if (value.StringValue != null && field.ValueType == RDOPropType.PT_MV_UNICODE)
            {
                // For example, "a\nb" becomes a, then Environment.NewLine, then b.
                return String.Join(Environment.NewLine, value.StringValue.Split('\n'));
            }
            // Other types return the string exactly as the service gave it, including null.
            return value.StringValue;
        }

        #endregion // Private Methods
    }
}
