/*
 * Runs the Exchange provider operations through the EWS managed API on one ExchangeService. The
 * constructor sets the credentials, the URL or autodiscovery, and the optional impersonation.
 * Callers pass hex entry IDs. Each call converts them to EWS ids with EntryIdToUniqueId, binds the
 * folder or item, works on it and converts new ids back with UniqueIdToEntryId. Both conversions
 * use the current user's mailbox, which is the impersonated address if one is given. Field values
 * cross the boundary as text: ToValue turns them into typed EWS values, and ToText turns read
 * values back into text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using Microsoft.Exchange.WebServices.Data;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;
using welvitec.Core.Redemption;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.ECOPlatform.ExchangeProvider.Content;

namespace welvitec.ECOPlatform.ExchangeProvider
{
    /// <summary>
    /// Represents EWS (Exchange Web Services) Exchange Provider. This class cannot be inherited.
    /// Entry IDs are hex, as for the other providers; EWS ids are converted at each call.
    /// </summary>
    public sealed class EWSProvider : ExchangeProviderBase
    {
        /// <summary>
        /// The number of items each FindItems request asks for; FindItems pages until the server
        /// reports no more.
        /// </summary>
        private const Int32 PageSize = 100;

        /// <summary>
        /// The single service that every bind, search, save and id conversion goes through.
        /// </summary>
        private readonly ExchangeService _service;
        /// <summary>
        /// The mailbox that ConvertId is given when no other one is passed: the impersonated
        /// address if set, or else the autodiscover address.
        /// </summary>
        private readonly String _currentUserEmail;

        /// <summary>
        /// Connects to the service URL, or to the URL found for [autodiscoverEmail]; with [isLogin]
        /// the root folder is bound at once, so a wrong logon fails here.
        /// </summary>
        internal EWSProvider(String autodiscoverEmail, String serviceUrl, ExchangeStoreType storeType, String userName, SecureString password, String domain, String impersonateEmail, ExchangeVersion? requestedVersion, Boolean isLogin)
            : base(autodiscoverEmail, serviceUrl, ExchangeProviderType.EWS, storeType)
        {
            // With no requested version, the service uses the managed API's default Exchange
            // version.
            _service = requestedVersion == null ? new ExchangeService() : new ExchangeService(requestedVersion.Value);
            // The SecureString is read into plain text through NetworkCredential, because
            // WebCredentials takes a string; a null password stays null.
            _service.Credentials = new WebCredentials(userName, password == null ? null : new NetworkCredential(String.Empty, password).Password, domain);
            if (!String.IsNullOrEmpty(serviceUrl))
            {
                _service.Url = new Uri(serviceUrl);
            }
            else
            {
                // Autodiscovery runs only when no service URL is given, and it needs
                // autodiscoverEmail.
                _service.AutodiscoverUrl(autodiscoverEmail, redirectionUrl => true);
            }
            if (!String.IsNullOrEmpty(impersonateEmail))
            {
                _service.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, impersonateEmail);
            }
            // Impersonation wins, so every id conversion then targets the impersonated mailbox.
            _currentUserEmail = String.IsNullOrEmpty(impersonateEmail) ? autodiscoverEmail : impersonateEmail;

            if (isLogin)
            {
                // The bound folder is discarded; the call only makes a bad logon or URL throw from
                // the constructor.
                Folder.Bind(_service, new FolderId(WellKnownFolderName.Root));
                Tracer.TraceMessage(@"Logged into EWS Exchange service at [" + _service.Url + @"]");
            }
        }

        #region Overrided Members

        public override ExchangeAddressEntry CurrentUser
        {
            // A new entry is built from the stored address on each read.
            get { return new ExchangeAddressEntry(_currentUserEmail); }
        }

        public override String[] Profiles
        {
            // EWS has no profiles, so this is always empty.
            get { return new String[0]; }
        }

        /// <summary>
        /// Nothing is kept between calls.
        /// </summary>
        public override void Reset()
        {
        }

        public override String GetFolderEntryID(String[] folderPath, ExchangeStoreType? createIfAbsent = null, String[] folderPathClasses = null, Action<String> beforeCreate = null, Action<String> afterCreate = null)
        {
            // The roots are the stores that StoreType expands to; see the comment below for how
            // they are used.
            if (folderPath == null) { throw new ArgumentNullException(@"FolderPath"); }

            // A folder found in any store is taken; a new one goes to the only store, or with both
            // stores to the one [createIfAbsent] names, as the RDO provider does.
            var roots = StoreType.ToArray();
            String entryID = null;
            foreach (var root in roots)
            {
                // Because of ??, once a store yields the folder the later stores are not searched.
                // With both stores, a folder found in the mailbox means the public store is never
                // queried.
                entryID = entryID ?? GetFolderEntryID(RootFolder(root), folderPath, false, null, null, null);
            }
            if (entryID == null && createIfAbsent != null)
            {
                // With both stores, a PublicStore request creates in the public store and any
                // other value creates in the mailbox.
                var root = roots.Length == 1 ? roots[0] : (createIfAbsent == ExchangeStoreType.PublicStore ? ExchangeStoreType.PublicStore : ExchangeStoreType.MailboxStore);
                entryID = GetFolderEntryID(RootFolder(root), folderPath, true, folderPathClasses, beforeCreate, afterCreate);
            }

            if (entryID == null)
            {
                Tracer.TraceMessage(String.Format(@"Entry ID of [{0}] folder was not determined", String.Join(@"\", folderPath)));
            }
            return entryID;
        }

        /// <summary>
        /// The names from below the store root down to the folder, e.g. \Top of Information Store\Contacts.
        /// </summary>
        public override String GetFolderPath(String folderEntryID)
        {
            var names = new List<String>();
            // Each step binds the parent, and the names are inserted at the front so they read
            // top-down. The loop stops at the first folder whose ParentFolderId is null, and that
            // folder's name is not added.
            for (var folder = BindFolder(folderEntryID); folder.ParentFolderId != null; folder = Folder.Bind(_service, folder.ParentFolderId))
            {
                names.Insert(0, folder.DisplayName);
            }
            return @"\" + String.Join(@"\", names);
        }

        public override String GetFolderName(String folderEntryID)
        {
            return BindFolder(folderEntryID).DisplayName;
        }

        public override Int32 GetFolderItemsCount(String folderEntryID)
        {
            // TotalCount is the item count that the server reports on bind; no items are fetched.
            return BindFolder(folderEntryID).TotalCount;
        }

        public override ExchangeFolder[] GetFolderSubFolders(String folderEntryID = null)
        {
            Folder folder;
            if (!String.IsNullOrEmpty(folderEntryID))
            {
                folder = BindFolder(folderEntryID);
            }
            else
            {
                var roots = StoreType.ToArray();
                // Without an entry ID, the root is only known when StoreType names one store.
                if (roots.Length != 1) { throw new ArgumentException(@"Can't determine root Exchange folder of both Exchange storage types", @"StoreType"); }
                folder = Folder.Bind(_service, RootFolder(roots[0]));
            }

            // A view of Int32.MaxValue asks for every direct child in one request.
            var retValue = folder.FindFolders(new FolderView(Int32.MaxValue)).Folders.Select(item => item.ToExchangeFolder(this, StoreType)).ToArray();
            Tracer.TraceMessage(String.Format(@"{0} sub-folder(s) of [{1}] folder was retrieved successfully", retValue.Length, folder.DisplayName));
            return retValue;
        }

        public override ExchangeFolder AddFolder(String parentFolderEntryID, String newFolderName, String newFolderClass = null)
        {
            if (String.IsNullOrEmpty(parentFolderEntryID)) { throw new ArgumentNullException(@"ParentFolderEntryID"); }
            if (String.IsNullOrEmpty(newFolderName)) { throw new ArgumentNullException(@"NewFolderName"); }

            var folder = new Folder(_service) { DisplayName = newFolderName, FolderClass = newFolderClass };
            // Saving under the parent's id creates the folder on the server; the folder object
            // then carries the new id.
            folder.Save(ToFolderId(parentFolderEntryID));
            Tracer.TraceMessage(String.Format(@"[{0}] folder was added to folder with [{1}] Entry ID", newFolderName, parentFolderEntryID));
            return folder.ToExchangeFolder(this, StoreType);
        }

        public override ExchangeItem[] GetFolderItems(String folderEntryID, ExchangeField[] properties, ExchangeFieldValue[] filter = null, DateTime? datesAfter = null)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }
            if (properties == null || properties.Length <= 0) { throw new ArgumentNullException(@"Properties"); }

            // One extended property definition per requested field, in the same order as
            // properties. The loop below pairs definitions[i] with properties[i].
            var definitions = properties.Select(item => item.ToExtendedPropertyDefinition()).ToArray();
            // A null or empty filter gives a null SearchFilter, so every item of the folder is
            // returned.
            var retValue = FindItems(folderEntryID, ToSearchFilter(filter, LogicalOperator.And), definitions).Select(item =>
                {
                    var values = new ExchangeFieldValue[properties.Length];
                    for (Int32 i = 0; i < properties.Length; i++)
                    {
                        Object value;
                        // A property that the item lacks leaves value null, and that field then
                        // reads as null text.
                        item.TryGetProperty(definitions[i], out value);
                        values[i] = new ExchangeFieldValue(properties[i], ToText(value));
                    }
                    // Each item costs one ConvertId call to get its hex entry ID.
                    return new ExchangeItem(this, folderEntryID, UniqueIdToEntryId(item.Id.UniqueId, StoreType, null), values);
                }).ToArray();

            Tracer.TraceMessage(retValue.Length + @" item(s) of Exchange folder with [" + folderEntryID + @"] Entry ID was retrieved via EWS successfully");
            return retValue;
        }

        public override void SetFolderItemValue(String folderEntryID, String itemEntryID, ExchangeFieldValue[] values)
        {
            if (values == null || values.Length <= 0) { throw new ArgumentNullException(@"Values"); }

            var item = BindItem(itemEntryID);
            SetValues(item, values);
            // AlwaysOverwrite writes the values even if the item changed on the server since it
            // was bound.
            item.Update(ConflictResolutionMode.AlwaysOverwrite);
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

            // No property definitions are asked for, so only item ids are loaded before deleting.
            var items = FindItems(folderEntryID, ToSearchFilter(filter, LogicalOperator.Or), new PropertyDefinitionBase[0]);
            foreach (var item in items)
            {
                // HardDelete removes each item permanently, not to Deleted Items, with one request
                // per item.
                item.Delete(DeleteMode.HardDelete);
            }
            Tracer.TraceMessage(items.Count + @" item(s) of Exchange folder with [" + folderEntryID + @"] Entry ID was deleted successfully");
        }

        public override void SendMessage(ExchangeMessage message)
        {
            if (message == null) { throw new ArgumentNullException(@"Message"); }
            if (message.Recipients == null || message.Recipients.Length <= 0) { throw new ArgumentNullException(@"Recipients"); }

            var mail = new EmailMessage(_service);
            mail.Subject = message.Subject;
            mail.Body = new MessageBody(message.BodyFormat == ExchangeMessageBodyFormat.HTML ? BodyType.HTML : BodyType.Text, message.Body);
            foreach (var item in message.Recipients)
            {
                // The key is the display name and the value the address.
                mail.ToRecipients.Add(item.Key, item.Value);
            }

            if (message.Attachments != null)
            {
                foreach (var item in message.Attachments)
                {
                    // Inline images: the key is the name and the content ID.
                    var attachment = mail.Attachments.AddFileAttachment(item.Key, item.Value);
                    attachment.IsInline = true;
                    attachment.ContentId = item.Key;
                    // Path.GetExtension returns the extension with its dot, for example .png;
                    // Substring(1) drops the dot to give image/png.
                    attachment.ContentType = "image/" + Path.GetExtension(item.Value).Substring(1);
                }
            }

            // Sends the mail and keeps a copy in the sender's Sent Items.
            mail.SendAndSaveCopy();
            Tracer.TraceMessage(@"Mail was sent and submitted");
        }

        public override String AddContactItem(String folderEntryID, ExchangeContact contact)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }
            if (contact == null) { throw new ArgumentNullException(@"Contact"); }

            var curContact = new Contact(_service);
            curContact.GivenName = contact.FirstName;
            curContact.Surname = contact.LastName;
            if (contact.Email1Address != null)
            {
                // The e-mail slot is set only when an address is given, so a contact without an
                // address still saves.
                curContact.EmailAddresses[EmailAddressKey.EmailAddress1] = new EmailAddress(contact.Email1Address);
            }
            SetValues(curContact, contact.AdditionalFields);
            // Save fills in curContact.Id, which the next line converts to a hex entry ID.
            curContact.Save(ToFolderId(folderEntryID));

            String retValue = UniqueIdToEntryId(curContact.Id.UniqueId, StoreType, null);
            Tracer.TraceMessage(@"Entry ID of newly added contact is [" + retValue + @"]");
            return retValue;
        }

        public override String AddMailItem(String folderEntryID, ExchangeFieldValue[] properties = null, ExchangeFieldValue mailClass = null)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }

            var mail = new EmailMessage(_service);
            if (mailClass != null)
            {
                // The message class is taken from the field's value text.
                mail.ItemClass = mailClass.Value;
            }
            SetValues(mail, properties);
            // The mail is saved into the folder, not sent.
            mail.Save(ToFolderId(folderEntryID));

            String retValue = UniqueIdToEntryId(mail.Id.UniqueId, StoreType, null);
            Tracer.TraceMessage(@"Entry ID of newly added mail is [" + retValue + @"]");
            return retValue;
        }

        /// <summary>
        /// EWS has no extended properties on attachments: the values and fields of display name,
        /// long file name, hidden, content ID, MIME tag and contact photo map to FileAttachment's
        /// members; other fields are not kept and read as null.
        /// </summary>
        public override ExchangeAttachment AddAttachment(String folderEntryID, String itemEntryID, String filePath, ExchangeFieldValue[] values = null)
        {
            if (!File.Exists(filePath)) { throw new FileNotFoundException(@"File not found", filePath); }

            var item = BindItem(itemEntryID);
            var attachment = item.Attachments.AddFileAttachment(Path.GetFileName(filePath), filePath);
            // A value whose TagNum is null reads as 0, matches no case and is ignored, as are all
            // other tags.
            foreach (var value in values ?? new ExchangeFieldValue[0])
            {
                switch ((RDOProperties)value.TagNum.GetValueOrDefault())
                {
                    case RDOProperties.PR_DISPLAY_NAME:
                    case RDOProperties.PR_ATTACH_LONG_FILENAME:
                        attachment.Name = value.Value;
                        break;
                    case RDOProperties.PR_ATTACHMENT_HIDDEN:
                        // A hidden attachment is stored as an inline one.
                        attachment.IsInline = Convert.ToBoolean(value.Value);
                        break;
                    case RDOProperties.PR_ATTACH_CONTENT_ID:
                        attachment.ContentId = value.Value;
                        break;
                    case RDOProperties.PR_ATTACH_MIME_TAG:
                        attachment.ContentType = value.Value;
                        break;
                }
            }
            // The attachment is only uploaded when the item is updated.
            item.Update(ConflictResolutionMode.AlwaysOverwrite);
            Tracer.TraceMessage(@"[" + filePath + @"] attachment was added to Exchange item with [" + itemEntryID + @"] Entry ID successfully");

            return new ExchangeAttachment(this, folderEntryID, itemEntryID, item.Attachments.Count, File.ReadAllBytes(filePath), values);
        }

        public override Int32 GetAttachmentsCount(String folderEntryID, String itemEntryID)
        {
            return BindItem(itemEntryID).Attachments.Count;
        }

        public override Byte[] GetAttachmentData(String folderEntryID, String itemEntryID, Int32 attachmentIndex)
        {
            var attachment = GetAttachment(BindItem(itemEntryID), attachmentIndex);
            // Load fetches the content from the server; content that is still null becomes an
            // empty array.
            attachment.Load();
            return attachment.Content ?? new Byte[0];
        }

        public override ExchangeFieldValue[] GetAttachmentFields(String folderEntryID, String itemEntryID, Int32 attachmentIndex, ExchangeField[] properties)
        {
            if (properties == null || properties.Length <= 0) { throw new ArgumentNullException(@"Properties"); }

            var attachment = GetAttachment(BindItem(itemEntryID), attachmentIndex);
            return properties.Select(item =>
                {
                    Object value = null;
                    // Fields outside these cases read as null, and ToText keeps them null.
                    // Booleans come back as True or False.
                    switch ((RDOProperties)item.TagNum.GetValueOrDefault())
                    {
                        case RDOProperties.PR_DISPLAY_NAME:
                        case RDOProperties.PR_ATTACH_LONG_FILENAME:
                            value = attachment.Name;
                            break;
                        case RDOProperties.PR_ATTACHMENT_HIDDEN:
                            value = attachment.IsInline;
                            break;
                        case RDOProperties.PR_ATTACH_CONTENT_ID:
                            value = attachment.ContentId;
                            break;
                        case RDOProperties.PR_ATTACH_MIME_TAG:
                            value = attachment.ContentType;
                            break;
                        case RDOProperties.PR_ATTACHMENT_CONTACTPHOTO:
                            value = attachment.IsContactPhoto;
                            break;
                    }
                    return new ExchangeFieldValue(item, ToText(value));
                }).ToArray();
        }

        public override void RemoveAttachment(String folderEntryID, String itemEntryID, Int32 attachmentIndex)
        {
            var item = BindItem(itemEntryID);
            // Called only for its range check, so that a bad index throws
            // ArgumentOutOfRangeException before anything changes.
            GetAttachment(item, attachmentIndex);
            item.Attachments.RemoveAt(attachmentIndex);
            item.Update(ConflictResolutionMode.AlwaysOverwrite);
            Tracer.TraceMessage(@"#" + attachmentIndex + @" attachment of Exchange item with [" + itemEntryID + @"] Entry ID was deleted successfully");
        }

        public override void AddPictureFromFile(String folderEntryID, String contactEntryID, String filePath)
        {
            if (!File.Exists(filePath)) { throw new ArgumentException(String.Format(@"[{0}] file not found", filePath), @"FilePath"); }

            var contact = BindContact(contactEntryID);
            contact.SetContactPicture(filePath);
            contact.Update(ConflictResolutionMode.AlwaysOverwrite);
        }

        public override Bitmap GetPicture(String folderEntryID, String contactEntryID)
        {
            // Null means that the contact has no picture; the warning is logged and null returned.
            var attachment = BindContact(contactEntryID).GetContactPictureAttachment();
            if (attachment == null)
            {
                Tracer.TraceMessage(@"Picture of Exchange contact with [" + contactEntryID + @"] Entry ID was not retrieved", EntryType.Warning);
                return null;
            }
            // The content has to be loaded before the attachment can be turned into a bitmap.
            attachment.Load();
            return attachment.GetBitmap();
        }

        public override void RemovePicture(String folderEntryID, String contactEntryID)
        {
            var contact = BindContact(contactEntryID);
            contact.RemoveContactPicture();
            contact.Update(ConflictResolutionMode.AlwaysOverwrite);
        }

        #endregion // Overrided Members

        #region Internal Members

        internal String UniqueIdToEntryId(String uniqueId, ExchangeStoreType storeType, String mailbox)
        {
            // A null mailbox falls back to _currentUserEmail. One ConvertId request turns the EWS
            // id into a hex entry ID.
            return _service.ConvertId(new AlternateId(IdFormat.EwsId, uniqueId, mailbox ?? _currentUserEmail), IdFormat.HexEntryId).UniqueId;
        }

        internal String EntryIdToUniqueId(String entryID)
        {
            // The reverse of UniqueIdToEntryId, always in the current user's mailbox.
            return _service.ConvertId(new AlternateId(IdFormat.HexEntryId, entryID, _currentUserEmail), IdFormat.EwsId).UniqueId;
        }

        #endregion // Internal Members

        #region Private Methods

        private static FolderId RootFolder(ExchangeStoreType storeType)
        {
            // The public store maps to the public folders root, and any other store type to the
            // mailbox root.
            return new FolderId(storeType == ExchangeStoreType.PublicStore ? WellKnownFolderName.PublicFoldersRoot : WellKnownFolderName.Root);
        }

        private FolderId ToFolderId(String folderEntryID)
        {
            if (String.IsNullOrEmpty(folderEntryID)) { throw new ArgumentNullException(@"FolderEntryID"); }
            return new FolderId(EntryIdToUniqueId(folderEntryID));
        }

        private Folder BindFolder(String folderEntryID)
        {
            return Folder.Bind(_service, ToFolderId(folderEntryID));
        }

        private Item BindItem(String itemEntryID)
        {
            if (String.IsNullOrEmpty(itemEntryID)) { throw new ArgumentNullException(@"ItemEntryID"); }
            // FirstClassProperties are loaded, so attachments and contact fields are there for the
            // callers that update the item.
            return Item.Bind(_service, new ItemId(EntryIdToUniqueId(itemEntryID)), new PropertySet(BasePropertySet.FirstClassProperties));
        }

        private Contact BindContact(String contactEntryID)
        {
            var contact = BindItem(contactEntryID) as Contact;
            // The item exists but is not a contact, for example a mail.
            if (contact == null) { throw new Exception(@"Item with [" + contactEntryID + @"] Entry ID isn't an Exchange contact"); }
            return contact;
        }

        /// <summary>
        /// The attachment at the 0-based index; out of range throws, as in the RDO provider.
        /// </summary>
        private static FileAttachment GetAttachment(Item item, Int32 attachmentIndex)
        {
            if (attachmentIndex < 0 || attachmentIndex >= item.Attachments.Count)
            {
                throw new ArgumentOutOfRangeException(@"AttachmentIndex", attachmentIndex, @"Out of range");
            }
            return item.Attachments[attachmentIndex];
        }

        /// <summary>
        /// The folder name is compared ignoring case; missing folders give null, or are created
        /// when [create] is set.
        /// </summary>
        private String GetFolderEntryID(FolderId root, String[] path, Boolean create, String[] folderPathClasses, Action<String> beforeCreate, Action<String> afterCreate)
        {
            var folder = Folder.Bind(_service, root);
            // The path is walked one level at a time; an empty path returns the root's own entry
            // ID.
            for (Int32 i = 0; i < path.Length; i++)
            {
                // Only direct children are searched, and the first whose name matches ignoring
                // case is taken.
                var found = folder.FindFolders(new FolderView(Int32.MaxValue)).Folders.FirstOrDefault(item => String.Equals(item.DisplayName, path[i], StringComparison.OrdinalIgnoreCase));
                if (found == null)
                {
                    if (!create) { return null; }

                    // beforeCreate and afterCreate get the name of each folder this call creates,
                    // around its save.
                    if (beforeCreate != null) { beforeCreate(path[i]); }
                    // Each new folder takes the class at its own depth. For example, with path
                    // {Contacts, ECO} and classes {IPF.Contact}, ECO has no class to take, so it
                    // gets null.
                    found = new Folder(_service) { DisplayName = path[i], FolderClass = folderPathClasses != null && i < folderPathClasses.Length ? folderPathClasses[i] : null };
                    found.Save(folder.Id);
                    if (afterCreate != null) { afterCreate(path[i]); }
                }
                folder = found;
            }
            return UniqueIdToEntryId(folder.Id.UniqueId, StoreType, null);
        }

        /// <summary>
        /// All items of the folder that pass the filter, read page by page.
        /// </summary>
        private List<Item> FindItems(String folderEntryID, SearchFilter filter, PropertyDefinitionBase[] definitions)
        {
            var folder = BindFolder(folderEntryID);
            // IdOnly plus the requested definitions, so each page carries the ids and just those
            // extended properties.
            var view = new ItemView(PageSize) { PropertySet = new PropertySet(BasePropertySet.IdOnly, definitions) };
            var retValue = new List<Item>();
            FindItemsResults<Item> page;
            do
            {
                page = filter == null ? folder.FindItems(view) : folder.FindItems(filter, view);
                retValue.AddRange(page.Items);
                // The next request starts where the server says this page ended. For 250 items,
                // the pages start at 0, 100 and 200, and the third reports MoreAvailable false.
                view.Offset = page.NextPageOffset.GetValueOrDefault();
            }
            while (page.MoreAvailable);
            return retValue;
        }

        private static SearchFilter ToSearchFilter(ExchangeFieldValue[] filter, LogicalOperator logicalOperator)
        {
            if (filter == null || filter.Length <= 0) { return null; }
            // Each entry becomes an equality test on its extended property, and the tests are
            // joined with the given operator: And to read items, Or to delete them.
            return new SearchFilter.SearchFilterCollection(logicalOperator, filter.Select(item => (SearchFilter)new SearchFilter.IsEqualTo(item.ToExtendedPropertyDefinition(), ToValue(item))).ToArray());
        }

        private static void SetValues(Item item, ExchangeFieldValue[] values)
        {
            // Null values set nothing; each value becomes an extended property on the item.
            foreach (var value in values ?? new ExchangeFieldValue[0])
            {
                item.SetExtendedProperty(value.ToExtendedPropertyDefinition(), ToValue(value));
            }
        }

        /// <summary>
        /// The typed value of a field; binary values are hex here and base64 in EWS.
        /// </summary>
        private static Object ToValue(ExchangeFieldValue value)
        {
            // NormalizePropertyValue, inherited from the base class, may return a non-string; the
            // hex conversion only applies when a string comes back.
            var retValue = NormalizePropertyValue(value.Value, value.ValueType);
            if (value.ValueType == RDOPropType.PT_BINARY && retValue is String)
            {
                var hex = (String)retValue;
                // Each pair of hex digits becomes one byte, and the bytes are base64-encoded. For
                // example, 0A1B gives the bytes 0x0A and 0x1B, which encode as Chs=.
                retValue = Convert.ToBase64String(Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray());
            }
            return retValue;
        }

        /// <summary>
        /// A value as the RDO provider gives it: binary as hex, string arrays one element per line.
        /// </summary>
        private static String ToText(Object value)
        {
            if (value is Byte[]) { return Utils.ArrayToHexString(value); }
            // For example, {a, b} gives a, then a line break, then b.
            if (value is String[]) { return String.Join(Environment.NewLine, (String[])value); }
            return value == null ? null : value.ToString();
        }

        #endregion // Private Methods
    }
}
