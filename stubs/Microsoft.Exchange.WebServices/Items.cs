// Replacement of the EWS managed API (see README, "Replacements and stand-ins"): items, messages, contacts
// and attachments.
using System;
using System.IO;
using System.Linq;
using ExchangeStandIn;
using StoreItem = ExchangeStandIn.Item;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// Wraps store items as messages and contacts in the style of the EWS managed API. Their
    /// collection getters build a new wrapper on each call. The enums here have fewer members than
    /// in EWS: ConflictResolutionMode lacks AutoResolve and NeverOverwrite, DeleteMode lacks
    /// SoftDelete and MoveToDeletedItems, BodyType lacks Best, and EmailAddressKey lacks
    /// EmailAddress2 and EmailAddress3. Update and Delete ignore the mode passed to them, whereas
    /// EWS sends it to the server.
    /// </summary>
    public enum ConflictResolutionMode
    {
        AlwaysOverwrite,
    }

    public enum DeleteMode
    {
        HardDelete,
    }

    public enum BodyType
    {
        HTML,
        Text,
    }

    public enum EmailAddressKey
    {
        EmailAddress1,
    }

    /// <summary>
    /// An item of the stand-in. Changes stay in memory until Save (a new item), Update or
    /// SendAndSaveCopy writes them.
    /// </summary>
    public class Item
    {
        private const int PR_SUBJECT = 0x0037001F, PR_BODY = 0x1000001F;

        internal Item(ExchangeService service, StoreItem item)
        {
            Service = service;
            Stored = item;
        }

        internal ExchangeService Service { get; private set; }
        internal StoreItem Stored { get; private set; }

        /// <summary>A contact for IPM.Contact*, else a message.</summary>
        internal static Item Wrap(ExchangeService service, StoreItem item)
        {
            return (item.MessageClass ?? "").StartsWith("IPM.Contact", StringComparison.OrdinalIgnoreCase)
                ? new Contact(service, item)
                : (Item)new EmailMessage(service, item);
        }

        /// <summary>The properties set is recorded only: every property of the item can be read.</summary>
        public static Item Bind(ExchangeService service, ItemId id, PropertySet propertySet)
        {
            return Wrap(service, service.FindItem(id));
        }

        /// <summary>Null until a new item is saved.</summary>
        public ItemId Id
        {
            get { return Stored.IsSaved ? new ItemId(ExchangeService.ToUniqueId(Stored.EntryId)) : null; }
        }

        public string ItemClass
        {
            get { return Stored.MessageClass; }
            set { Stored.MessageClass = value; }
        }

        public string Subject
        {
            get { return Stored.GetProperty(PR_SUBJECT) as string; }
            set { Stored.SetProperty(PR_SUBJECT, value); }
        }

        /// <summary>HTML goes to the HTMLBody member with body format 2, text to PR_BODY with body format 1 (as Redemption keeps them).</summary>
        public MessageBody Body
        {
            get
            {
                string html = Stored.GetProperty(PropertyKey.ForMember("HTMLBody"), PropertyValues.PT_UNICODE) as string;
                return html != null ? new MessageBody(BodyType.HTML, html) : new MessageBody(BodyType.Text, Stored.GetProperty(PR_BODY) as string);
            }
            set
            {
                bool html = value.BodyType == BodyType.HTML;
                Stored.SetProperty(PropertyKey.ForMember("BodyFormat"), PropertyValues.PT_LONG, html ? 2 : 1);
                if (html)
                    Stored.SetProperty(PropertyKey.ForMember("HTMLBody"), PropertyValues.PT_UNICODE, value.Text);
                else
                    Stored.SetProperty(PR_BODY, value.Text);
            }
        }

        public AttachmentCollection Attachments
        {
            get { return new AttachmentCollection(Stored); }
        }

        public void SetExtendedProperty(ExtendedPropertyDefinition extendedPropertyDefinition, object value)
        {
            extendedPropertyDefinition.SetValue(Stored, value);
        }

        /// <summary>False when the item has no value for the property.</summary>
        public bool TryGetProperty(PropertyDefinitionBase propertyDefinition, out object propertyValue)
        {
            // Only an ExtendedPropertyDefinition works here, and any other PropertyDefinitionBase
            // fails the cast, whereas EWS also reads schema properties such as ItemSchema.Subject.
            propertyValue = ((ExtendedPropertyDefinition)propertyDefinition).GetValue(Stored);
            return propertyValue != null;
        }

        /// <summary>Writes a new item into the folder.</summary>
        public void Save(FolderId parentFolderId)
        {
            Stored.MoveTo(Service.FindFolder(parentFolderId));
        }

        public void Update(ConflictResolutionMode conflictResolutionMode)
        {
            Stored.Save();
        }

        public void Delete(DeleteMode deleteMode)
        {
            Stored.Delete();
        }
    }

    public class EmailMessage : Item
    {
        public EmailMessage(ExchangeService service)
            : base(service, service.NewItem("IPM.Note"))
        {
        }

        internal EmailMessage(ExchangeService service, StoreItem item)
            : base(service, item)
        {
        }

        public EmailAddressCollection ToRecipients
        {
            get { return new EmailAddressCollection(Stored); }
        }

        /// <summary>Submits the message and moves it to the sender's Sent Items.</summary>
        public void SendAndSaveCopy()
        {
            Stored.Submit(Service.Connect().Store);
        }
    }

    /// <summary>
    /// A contact: GivenName PR_GIVEN_NAME, Surname PR_SURNAME, EmailAddress1 the named property
    /// 0x8083 of PSETID_Address, the picture a hidden ContactPicture.jpg attachment.
    /// </summary>
    public class Contact : Item
    {
        private const int PR_GIVEN_NAME = 0x3A06001F, PR_SURNAME = 0x3A11001F;

        public Contact(ExchangeService service)
            : base(service, service.NewItem("IPM.Contact"))
        {
        }

        internal Contact(ExchangeService service, StoreItem item)
            : base(service, item)
        {
        }

        public static Contact Bind(ExchangeService service, ItemId id)
        {
            return new Contact(service, service.FindItem(id));
        }

        public string GivenName
        {
            get { return Stored.GetProperty(PR_GIVEN_NAME) as string; }
            set { Stored.SetProperty(PR_GIVEN_NAME, value); }
        }

        public string Surname
        {
            get { return Stored.GetProperty(PR_SURNAME) as string; }
            set { Stored.SetProperty(PR_SURNAME, value); }
        }

        public EmailAddressDictionary EmailAddresses
        {
            get { return new EmailAddressDictionary(Stored); }
        }

        public bool HasPicture
        {
            get { return Stored.HasPicture; }
        }

        public void SetContactPicture(string fileName)
        {
            Stored.SetContactPicture(File.ReadAllBytes(fileName));
        }

        public void RemoveContactPicture()
        {
            Stored.RemoveContactPicture();
        }

        /// <summary>The contact photo attachment, or null.</summary>
        public FileAttachment GetContactPictureAttachment()
        {
            Attachment picture = Stored.Attachments.FirstOrDefault(a => true.Equals(a.GetProperty(FileAttachment.PR_ATTACHMENT_CONTACTPHOTO)));
            return picture == null ? null : new FileAttachment(picture, false);
        }
    }

    /// <summary>
    /// Unlike EWS, this MessageBody has no implicit conversion from a string, and its BodyType and
    /// Text cannot be set after construction.
    /// </summary>
    public sealed class MessageBody
    {
        public MessageBody(BodyType bodyType, string text)
        {
            BodyType = bodyType;
            Text = text;
        }

        public BodyType BodyType { get; private set; }
        public string Text { get; private set; }
    }

    public sealed class EmailAddress
    {
        public EmailAddress(string smtpAddress)
        {
            Address = smtpAddress;
        }

        public string Address { get; private set; }
    }

    public sealed class EmailAddressCollection
    {
        private readonly StoreItem _item;

        internal EmailAddressCollection(StoreItem item)
        {
            _item = item;
        }

        /// <summary>
        /// Returns nothing here, whereas in EWS this overload returns the added EmailAddress.
        /// </summary>
        public void Add(string name, string smtpAddress)
        {
            _item.Recipients.Add(new Recipient { Name = name, Address = smtpAddress, AddressType = "SMTP" });
        }
    }

    public sealed class EmailAddressDictionary
    {
        private static readonly PropertyKey Email1Address = PropertyKey.Named(StoreItem.PSETID_Address, 0x8083);
        private readonly StoreItem _item;

        internal EmailAddressDictionary(StoreItem item)
        {
            _item = item;
        }

        /// <summary>Null when the contact has no such address.</summary>
        public EmailAddress this[EmailAddressKey key]
        {
            get
            {
                string address = _item.GetProperty(Email1Address, PropertyValues.PT_UNICODE) as string;
                return address == null ? null : new EmailAddress(address);
            }
            set { _item.SetProperty(Email1Address, PropertyValues.PT_UNICODE, value == null ? null : value.Address); }
        }
    }

    /// <summary>The item's attachments by position (0-based).</summary>
    public sealed class AttachmentCollection
    {
        private readonly StoreItem _item;

        internal AttachmentCollection(StoreItem item)
        {
            _item = item;
        }

        public int Count
        {
            get { return _item.Attachments.Count; }
        }

        /// <summary>Its Content is there after Load().</summary>
        public FileAttachment this[int index]
        {
            // Every attachment comes back as a FileAttachment here, whereas EWS types this indexer
            // as Attachment, which can also be an ItemAttachment.
            get { return new FileAttachment(_item.Attachments[index], false); }
        }

        public FileAttachment AddFileAttachment(string name, string fileName)
        {
            return new FileAttachment(_item.AddAttachment(name, File.ReadAllBytes(fileName), name), true);
        }

        public void RemoveAt(int index)
        {
            _item.Attachments.RemoveAt(index);
        }
    }

    /// <summary>
    /// An attachment: Name PR_DISPLAY_NAME, IsInline PR_ATTACHMENT_HIDDEN, ContentId
    /// PR_ATTACH_CONTENT_ID, ContentType PR_ATTACH_MIME_TAG, IsContactPhoto PR_ATTACHMENT_CONTACTPHOTO.
    /// </summary>
    public sealed class FileAttachment
    {
        internal const int PR_ATTACHMENT_CONTACTPHOTO = 0x7FFF000B;
        private const int PR_DISPLAY_NAME = 0x3001001F, PR_ATTACHMENT_HIDDEN = 0x7FFE000B, PR_ATTACH_CONTENT_ID = 0x3712001F, PR_ATTACH_MIME_TAG = 0x370E001F;
        private readonly Attachment _attachment;
        private bool _loaded;

        internal FileAttachment(Attachment attachment, bool loaded)
        {
            _attachment = attachment;
            _loaded = loaded;
        }

        public string Name
        {
            get { return _attachment.GetProperty(PR_DISPLAY_NAME) as string; }
            set { _attachment.SetProperty(PR_DISPLAY_NAME, value); }
        }

        public bool IsInline
        {
            get { return true.Equals(_attachment.GetProperty(PR_ATTACHMENT_HIDDEN)); }
            set { _attachment.SetProperty(PR_ATTACHMENT_HIDDEN, value); }
        }

        public string ContentId
        {
            get { return _attachment.GetProperty(PR_ATTACH_CONTENT_ID) as string; }
            set { _attachment.SetProperty(PR_ATTACH_CONTENT_ID, value); }
        }

        public string ContentType
        {
            get { return _attachment.GetProperty(PR_ATTACH_MIME_TAG) as string; }
            set { _attachment.SetProperty(PR_ATTACH_MIME_TAG, value); }
        }

        public bool IsContactPhoto
        {
            get { return true.Equals(_attachment.GetProperty(PR_ATTACHMENT_CONTACTPHOTO)); }
        }

        /// <summary>Null until Load() for an attachment of a found or bound item.</summary>
        public byte[] Content
        {
            get { return _loaded ? _attachment.Data : null; }
        }

        /// <summary>
        /// Only marks the content as readable here, whereas EWS fetches the attachment's content
        /// from the server.
        /// </summary>
        public void Load()
        {
            _loaded = true;
        }
    }
}
