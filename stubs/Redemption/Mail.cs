// Replacement of the Redemption COM library (see README, "Replacements and stand-ins"): messages,
// contacts, attachments and recipients.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ExchangeStandIn;

namespace Redemption
{
    public class RDOMailClass : MAPIPropObject, RDOMail
    {
        internal RDOMailClass(RDOSessionClass session, Item item)
            : base(session)
        {
            StoredItem = item;
        }

        internal Item StoredItem { get; private set; }

        internal override IPropertyHolder Holder
        {
            get { return StoredItem; }
        }

        /// <summary>A contact object for IPM.Contact*, else a mail object.</summary>
        internal static RDOMail Wrap(RDOSessionClass session, Item item)
        {
            return (item.MessageClass ?? "").StartsWith("IPM.Contact", StringComparison.OrdinalIgnoreCase)
                ? new RDOContactItemClass(session, item)
                : new RDOMailClass(session, item);
        }

        public string Subject
        {
            get { return Text(0x0037001F); }
            set { Text(0x0037001F, value); }
        }

        public string Body
        {
            get { return Text(0x1000001F); }
            set { Text(0x1000001F, value); }
        }

        public int BodyFormat
        {
            get { return (Holder.GetProperty(PropertyKey.ForMember("BodyFormat"), PropertyValues.PT_LONG) as int?) ?? 0; }
            set { Holder.SetProperty(PropertyKey.ForMember("BodyFormat"), PropertyValues.PT_LONG, value); }
        }

        /// <summary>
        /// HTMLBody and RTFBody are kept under keys made from the member names here, while
        /// Redemption stores them in the message's MAPI body properties.
        /// </summary>
        public string HTMLBody
        {
            get { return Member(); }
            set { SetMember(value); }
        }

        public string RTFBody
        {
            get { return Member(); }
            set { SetMember(value); }
        }

        /// <summary>PR_MESSAGE_DELIVERY_TIME; unset reads as 4501-01-01.</summary>
        public DateTime ReceivedTime
        {
            get { return (Holder.GetProperty(0x0E060040) as DateTime?) ?? NoDate; }
            set { Holder.SetProperty(0x0E060040, value); }
        }

        public bool Submitted
        {
            get { return StoredItem.Submitted; }
        }

        /// <summary>Submits the message and moves it to the sender's Sent Items.</summary>
        public void Send()
        {
            StoredItem.Submit(Session.Current.Mailbox.Store);
        }

        /// <summary>Removes the item, whatever the flags.</summary>
        public void Delete(object DeleteFlags)
        {
            // DeleteFlags is ignored here, while in Redemption the flags choose between a soft
            // delete, a hard delete and a move to Deleted Items.
            StoredItem.Delete();
        }

        public RDOAttachments Attachments
        {
            get { return new RDOAttachmentsClass(this); }
        }

        public RDORecipients Recipients
        {
            get { return new RDORecipientsClass(this); }
            set { throw new NotSupportedException("Recipients cannot be replaced in the Redemption replacement"); }
        }

        public string EntryID
        {
            get { return StoredItem.EntryIdHex; }
        }

        public RDOStore Store
        {
            get { return new RDOStoreClass(Session, StoredItem.Folder.Store); }
        }

        public string MessageClass
        {
            get { return StoredItem.MessageClass; }
            set { StoredItem.MessageClass = value; }
        }

        public DateTime CreationTime
        {
            get { return (DateTime)Holder.GetProperty(0x30070040); }
        }

        public DateTime LastModificationTime
        {
            get { return (DateTime)Holder.GetProperty(0x30080040); }
        }

        /// <summary>PR_IMPORTANCE; unset is normal (1).</summary>
        public int Importance
        {
            get { return (Holder.GetProperty(0x00170003) as int?) ?? 1; }
            set { Holder.SetProperty(0x00170003, value); }
        }

        public int Sensitivity
        {
            get { return (Holder.GetProperty(0x00360003) as int?) ?? 0; }
            set { Holder.SetProperty(0x00360003, value); }
        }

        public int Size
        {
            get { return StoredItem.Size; }
        }

        public override void Save()
        {
            StoredItem.Save();
        }
    }

    /// <summary>
    /// A contact. FullName, FirstName, LastName, Email1Address, HasPicture and Categories are kept in
    /// their MAPI properties; every other member under its own name.
    /// </summary>
    public class RDOContactItemClass : RDOMailClass, RDOContactItem
    {
        private static readonly Guid PS_PUBLIC_STRINGS = new Guid("{00020329-0000-0000-C000-000000000046}");

        internal RDOContactItemClass(RDOSessionClass session, Item item)
            : base(session, item)
        {
        }

        public string FullName
        {
            get { return Text(0x3001001F); }
            set { Text(0x3001001F, value); }
        }

        public string FirstName
        {
            get { return Text(0x3A06001F); }
            set { Text(0x3A06001F, value); }
        }

        public string LastName
        {
            get { return Text(0x3A11001F); }
            set { Text(0x3A11001F, value); }
        }

        public string Email1Address
        {
            get { return Holder.GetProperty(PropertyKey.Named(Item.PSETID_Address, 0x8083), PropertyValues.PT_UNICODE) as string; }
            set { Holder.SetProperty(PropertyKey.Named(Item.PSETID_Address, 0x8083), PropertyValues.PT_UNICODE, value); }
        }

        public bool HasPicture
        {
            get { return StoredItem.HasPicture; }
        }

        /// <summary>The Keywords of PS_PUBLIC_STRINGS, joined with ", "; written split at commas.</summary>
        public string Categories
        {
            get
            {
                string[] keywords = Holder.GetProperty(PropertyKey.Named(PS_PUBLIC_STRINGS, "Keywords"), PropertyValues.PT_MV_UNICODE) as string[];
                return keywords == null ? null : string.Join(", ", keywords);
            }
            set
            {
                string[] keywords = (value ?? "").Split(',').Select(k => k.Trim()).Where(k => k.Length > 0).ToArray();
                Holder.SetProperty(PropertyKey.Named(PS_PUBLIC_STRINGS, "Keywords"), PropertyValues.PT_MV_UNICODE, keywords.Length == 0 ? null : keywords);
            }
        }

        /// <summary>
        /// These members are kept under keys made from their own names rather than in the named
        /// MAPI properties that Redemption reads and writes for the same members.
        /// </summary>
        public DateTime Anniversary { get { return Time(); } set { Time(value); } }
        public string AssistantName { get { return Member(); } set { SetMember(value); } }
        public string AssistantTelephoneNumber { get { return Member(); } set { SetMember(value); } }
        public string BillingInformation { get { return Member(); } set { SetMember(value); } }
        public DateTime Birthday { get { return Time(); } set { Time(value); } }
        public string Business2TelephoneNumber { get { return Member(); } set { SetMember(value); } }
        public string BusinessAddress { get { return Member(); } set { SetMember(value); } }
        public string BusinessAddressCity { get { return Member(); } set { SetMember(value); } }
        public string BusinessAddressCountry { get { return Member(); } set { SetMember(value); } }
        public string BusinessAddressPostalCode { get { return Member(); } set { SetMember(value); } }
        public string BusinessAddressPostOfficeBox { get { return Member(); } set { SetMember(value); } }
        public string BusinessAddressState { get { return Member(); } set { SetMember(value); } }
        public string BusinessAddressStreet { get { return Member(); } set { SetMember(value); } }
        public string BusinessFaxNumber { get { return Member(); } set { SetMember(value); } }
        public string BusinessHomePage { get { return Member(); } set { SetMember(value); } }
        public string BusinessTelephoneNumber { get { return Member(); } set { SetMember(value); } }
        public string CallbackTelephoneNumber { get { return Member(); } set { SetMember(value); } }
        public string CarTelephoneNumber { get { return Member(); } set { SetMember(value); } }
        public string Children { get { return Member(); } set { SetMember(value); } }
        public string CompanyMainTelephoneNumber { get { return Member(); } set { SetMember(value); } }
        public string CompanyName { get { return Member(); } set { SetMember(value); } }
        public string ComputerNetworkName { get { return Member(); } set { SetMember(value); } }
        public string CustomerID { get { return Member(); } set { SetMember(value); } }
        public string Department { get { return Member(); } set { SetMember(value); } }
        public string Email1AddressType { get { return Member(); } set { SetMember(value); } }
        public string Email1DisplayName { get { return Member(); } set { SetMember(value); } }
        public string Email2Address { get { return Member(); } set { SetMember(value); } }
        public string Email2AddressType { get { return Member(); } set { SetMember(value); } }
        public string Email2DisplayName { get { return Member(); } set { SetMember(value); } }
        public string Email3Address { get { return Member(); } set { SetMember(value); } }
        public string Email3AddressType { get { return Member(); } set { SetMember(value); } }
        public string Email3DisplayName { get { return Member(); } set { SetMember(value); } }
        public string FileAs { get { return Member(); } set { SetMember(value); } }
        public string FTPSite { get { return Member(); } set { SetMember(value); } }
        public string GovernmentIDNumber { get { return Member(); } set { SetMember(value); } }
        public string Hobby { get { return Member(); } set { SetMember(value); } }
        public string Home2TelephoneNumber { get { return Member(); } set { SetMember(value); } }
        public string HomeAddress { get { return Member(); } set { SetMember(value); } }
        public string HomeAddressCity { get { return Member(); } set { SetMember(value); } }
        public string HomeAddressCountry { get { return Member(); } set { SetMember(value); } }
        public string HomeAddressPostalCode { get { return Member(); } set { SetMember(value); } }
        public string HomeAddressPostOfficeBox { get { return Member(); } set { SetMember(value); } }
        public string HomeAddressState { get { return Member(); } set { SetMember(value); } }
        public string HomeAddressStreet { get { return Member(); } set { SetMember(value); } }
        public string HomeFaxNumber { get { return Member(); } set { SetMember(value); } }
        public string HomeTelephoneNumber { get { return Member(); } set { SetMember(value); } }
        public string IMAddress { get { return Member(); } set { SetMember(value); } }
        public string Initials { get { return Member(); } set { SetMember(value); } }
        public string InternetFreeBusyAddress { get { return Member(); } set { SetMember(value); } }
        public string ISDNNumber { get { return Member(); } set { SetMember(value); } }
        public string JobTitle { get { return Member(); } set { SetMember(value); } }
        public string Language { get { return Member(); } set { SetMember(value); } }
        public string MailingAddress { get { return Member(); } set { SetMember(value); } }
        public string MailingAddressCity { get { return Member(); } set { SetMember(value); } }
        public string MailingAddressCountry { get { return Member(); } set { SetMember(value); } }
        public string MailingAddressPostalCode { get { return Member(); } set { SetMember(value); } }
        public string MailingAddressPostOfficeBox { get { return Member(); } set { SetMember(value); } }
        public string MailingAddressState { get { return Member(); } set { SetMember(value); } }
        public string MailingAddressStreet { get { return Member(); } set { SetMember(value); } }
        public string ManagerName { get { return Member(); } set { SetMember(value); } }
        public string MiddleName { get { return Member(); } set { SetMember(value); } }
        public string Mileage { get { return Member(); } set { SetMember(value); } }
        public string MobileTelephoneNumber { get { return Member(); } set { SetMember(value); } }
        public string NickName { get { return Member(); } set { SetMember(value); } }
        public string OfficeLocation { get { return Member(); } set { SetMember(value); } }
        public string OrganizationalIDNumber { get { return Member(); } set { SetMember(value); } }
        public string OtherAddress { get { return Member(); } set { SetMember(value); } }
        public string OtherAddressCity { get { return Member(); } set { SetMember(value); } }
        public string OtherAddressCountry { get { return Member(); } set { SetMember(value); } }
        public string OtherAddressPostalCode { get { return Member(); } set { SetMember(value); } }
        public string OtherAddressPostOfficeBox { get { return Member(); } set { SetMember(value); } }
        public string OtherAddressState { get { return Member(); } set { SetMember(value); } }
        public string OtherAddressStreet { get { return Member(); } set { SetMember(value); } }
        public string OtherFaxNumber { get { return Member(); } set { SetMember(value); } }
        public string OtherTelephoneNumber { get { return Member(); } set { SetMember(value); } }
        public string PagerNumber { get { return Member(); } set { SetMember(value); } }
        public string PersonalHomePage { get { return Member(); } set { SetMember(value); } }
        public string PrimaryTelephoneNumber { get { return Member(); } set { SetMember(value); } }
        public string Profession { get { return Member(); } set { SetMember(value); } }
        public string RadioTelephoneNumber { get { return Member(); } set { SetMember(value); } }
        public string Spouse { get { return Member(); } set { SetMember(value); } }
        public string Suffix { get { return Member(); } set { SetMember(value); } }
        public string TelexNumber { get { return Member(); } set { SetMember(value); } }
        public string Title { get { return Member(); } set { SetMember(value); } }
        public string TTYTDDTelephoneNumber { get { return Member(); } set { SetMember(value); } }
        public string User1 { get { return Member(); } set { SetMember(value); } }
        public string User2 { get { return Member(); } set { SetMember(value); } }
        public string User3 { get { return Member(); } set { SetMember(value); } }
        public string User4 { get { return Member(); } set { SetMember(value); } }
        public string UserCertificate { get { return Member(); } set { SetMember(value); } }
        public string WebPage { get { return Member(); } set { SetMember(value); } }

        /// <summary>The picture becomes a hidden ContactPicture.jpg attachment; HasPicture turns true.</summary>
        public void AddPicture(string Path)
        {
            StoredItem.SetContactPicture(File.ReadAllBytes(Path));
        }

        public void RemovePicture()
        {
            StoredItem.RemoveContactPicture();
        }

        /// <summary>An unsaved mail in the Drafts folder whose first attachment is the contact as a vCard 3.0.</summary>
        public RDOMail ForwardAsVCard()
        {
            StringBuilder card = new StringBuilder("BEGIN:VCARD\r\nVERSION:3.0\r\n");
            card.Append("N:" + LastName + ";" + FirstName + ";;;\r\n");
            card.Append("FN:" + FullName + "\r\n");
            if (!string.IsNullOrEmpty(Email1Address))
                card.Append("EMAIL;TYPE=INTERNET:" + Email1Address + "\r\n");
            byte[] picture = StoredItem.GetContactPicture();
            if (picture != null)
                card.Append("PHOTO;ENCODING=b;TYPE=JPEG:" + Convert.ToBase64String(picture) + "\r\n");
            card.Append("END:VCARD\r\n");

            Item mail = RDOSessionClass.DefaultFolder(Session.Current.Mailbox.Store, rdoDefaultFolders.olFolderDrafts).CreateItem("IPM.Note");
            mail.SetProperty(0x0037001F, FullName);
            mail.AddAttachment((FullName ?? "contact") + ".vcf", Encoding.UTF8.GetBytes(card.ToString()), null);
            return new RDOMailClass(Session, mail);
        }

        /// <summary>A contact without a full name gets "FirstName LastName"; the subject is the full name.</summary>
        public override void Save()
        {
            if (string.IsNullOrEmpty(FullName))
                FullName = ((FirstName ?? "") + " " + (LastName ?? "")).Trim();
            Subject = FullName;
            base.Save();
        }
    }

    public class RDOAttachmentsClass : RDOAttachments, IRowSource
    {
        private readonly RDOMailClass _mail;

        internal RDOAttachmentsClass(RDOMailClass mail)
        {
            _mail = mail;
        }

        private List<Attachment> List
        {
            get { return _mail.StoredItem.Attachments; }
        }

        public int Count
        {
            get { return List.Count; }
        }

        /// <summary>1-based position.</summary>
        public RDOAttachment this[object Index]
        {
            get { return new RDOAttachmentClass(_mail.Session, List[Position(Index)]); }
        }

        private int Position(object index)
        {
            int position = Convert.ToInt32(index, CultureInfo.InvariantCulture);
            if (position < 1 || position > List.Count)
                throw MapiErrors.NotFound("Attachment #" + index);
            return position - 1;
        }

        /// <summary>A file attached by value; it is written with the message's Save.</summary>
        public RDOAttachment Add(object Source, object Type, object Position, object DisplayName)
        {
            // Source must be a file path here and Position is ignored, while Redemption also takes
            // a message to embed and keeps Position as the attachment's rendering position in the
            // body.
            string path = (string)Source;
            string displayName = DisplayName as string;
            Attachment attachment = _mail.StoredItem.AddAttachment(Path.GetFileName(path), File.ReadAllBytes(path), string.IsNullOrEmpty(displayName) ? null : displayName);
            if (Type is int)
                attachment.Method = (int)Type;
            return new RDOAttachmentClass(_mail.Session, attachment);
        }

        public void Remove(object Index)
        {
            List.RemoveAt(Position(Index));
        }

        public MAPITable MAPITable
        {
            get { return new MAPITable { Item = this }; }
        }

        public IEnumerator GetEnumerator()
        {
            return Rows().GetEnumerator();
        }

        public IEnumerable<MAPIPropObject> Rows()
        {
            return List.Select(a => new RDOAttachmentClass(_mail.Session, a)).ToList();
        }
    }

    /// <summary>An attachment; its changes are kept by the message and written by the message's Save.</summary>
    public class RDOAttachmentClass : MAPIPropObject, RDOAttachment
    {
        private readonly Attachment _attachment;

        internal RDOAttachmentClass(RDOSessionClass session, Attachment attachment)
            : base(session)
        {
            _attachment = attachment;
        }

        internal override IPropertyHolder Holder
        {
            get { return _attachment; }
        }

        public string DisplayName
        {
            get { return Text(0x3001001F); }
            set { Text(0x3001001F, value); }
        }

        public bool Hidden
        {
            get { return (Holder.GetProperty(0x7FFE000B) as bool?) ?? false; }
            set { Holder.SetProperty(0x7FFE000B, value); }
        }

        public string ContentID
        {
            get { return Text(0x3712001F); }
            set { Text(0x3712001F, value); }
        }

        public string MimeTag
        {
            get { return Text(0x370E001F); }
            set { Text(0x370E001F, value); }
        }

        public string FileName
        {
            get { return Text(0x3707001F); }
            set { Text(0x3707001F, value); }
        }

        public object AsArray
        {
            get { return _attachment.Data; }
            set { _attachment.Data = (byte[])PropertyValues.Convert(value, PropertyValues.PT_BINARY); }
        }

        public string AsText
        {
            get { return _attachment.Data == null ? null : Encoding.UTF8.GetString(_attachment.Data); }
            set { _attachment.Data = value == null ? null : Encoding.UTF8.GetBytes(value); }
        }

        public rdoAttachmentType Type
        {
            get { return (rdoAttachmentType)_attachment.Method; }
        }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, _attachment.Data ?? new byte[0]);
        }
    }

    public class RDORecipientsClass : RDORecipients
    {
        private readonly RDOMailClass _mail;

        internal RDORecipientsClass(RDOMailClass mail)
        {
            _mail = mail;
        }

        private List<Recipient> List
        {
            get { return _mail.StoredItem.Recipients; }
        }

        public int Count
        {
            get { return List.Count; }
        }

        /// <summary>1-based.</summary>
        public RDORecipient this[object Index]
        {
            get
            {
                int index = Convert.ToInt32(Index, CultureInfo.InvariantCulture);
                if (index < 1 || index > List.Count)
                    throw MapiErrors.NotFound("Recipient #" + index);
                return new RDORecipientClass(List[index - 1]);
            }
        }

        /// <summary>Address defaults to the name, AddressType to SMTP, Type to 1 (To).</summary>
        public RDORecipient AddEx(string Name, object Address, object AddressType, object Type)
        {
            Recipient recipient = new Recipient
            {
                Name = Name,
                Address = Address as string ?? Name,
                AddressType = AddressType as string ?? "SMTP",
                Type = Type is int ? (int)Type : 1,
            };
            List.Add(recipient);
            return new RDORecipientClass(recipient);
        }

        /// <summary>True when every address is an SMTP address or names a mailbox.</summary>
        public bool ResolveAll(object ShowDialog, object ParentWndHandle)
        {
            // ShowDialog and ParentWndHandle are ignored here, while Redemption can show the
            // address book dialog for names it cannot resolve.
            Store server = _mail.Session.Current.Server;
            return List.All(r => (r.Address ?? "").Contains("@") || server.FindMailbox(r.Address) != null);
        }

        public IEnumerator GetEnumerator()
        {
            return List.Select(r => new RDORecipientClass(r)).GetEnumerator();
        }
    }

    public class RDORecipientClass : RDORecipient
    {
        private readonly Recipient _recipient;

        internal RDORecipientClass(Recipient recipient)
        {
            _recipient = recipient;
        }

        public string EntryID
        {
            get { return PropertyValues.ToHex(_recipient.EntryId); }
        }

        public string Address
        {
            get { return _recipient.Address; }
            set { _recipient.Address = value; }
        }
    }
}
