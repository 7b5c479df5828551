// Host stand-in for Exchange (see README, "Replacements and stand-ins"): items, attachments, recipients.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ExchangeStandIn
{
    /// <summary>
    /// An item: one *.xml file in its folder's directory (new items are written as &lt;ENTRYID&gt;.xml).
    /// Changes stay in memory until Save, which writes the whole file.
    /// </summary>
    public sealed class Item : IPropertyHolder
    {
        public static readonly Guid PSETID_Address = new Guid("{00062004-0000-0000-C000-000000000046}");
        public const string ContactPictureName = "ContactPicture.jpg";
        private const int PR_ATTACHMENT_CONTACTPHOTO = 0x7FFF000B, PR_ATTACHMENT_HIDDEN = 0x7FFE000B, PR_ATTACH_LONG_FILENAME = 0x3707001F, PR_DISPLAY_NAME = 0x3001001F;

        internal Item(Folder folder, string messageClass)
        {
            Folder = folder;
            EntryId = Store.NewEntryId();
            SourceKey = Store.NewSourceKey();
            MessageClass = messageClass;
            Properties = new PropertyBag();
            Attachments = new List<Attachment>();
            Recipients = new List<Recipient>();
        }

        public Folder Folder { get; private set; }
        /// <summary>Null until the first Save.</summary>
        public string FilePath { get; private set; }
        public byte[] EntryId { get; private set; }
        public byte[] SourceKey { get; private set; }
        public string MessageClass { get; set; }
        /// <summary>UTC; null until the first Save.</summary>
        public DateTime? Created { get; private set; }
        /// <summary>UTC.</summary>
        public DateTime Modified { get; private set; }
        public bool Submitted { get; set; }
        public PropertyBag Properties { get; private set; }
        public List<Attachment> Attachments { get; private set; }
        public List<Recipient> Recipients { get; private set; }

        public string EntryIdHex
        {
            get { return PropertyValues.ToHex(EntryId); }
        }

        public bool IsSaved
        {
            get { return FilePath != null; }
        }

        /// <summary>The size of the item's file.</summary>
        public int Size
        {
            get { return IsSaved && File.Exists(FilePath) ? (int)new FileInfo(FilePath).Length : 0; }
        }

        internal static Item Load(Folder folder, string path)
        {
            XDocument document = XDocument.Load(path);
            XElement element = document.Root;
            bool changed = false;
            Item item = new Item(folder, (string)element.Attribute("class") ?? "IPM.Note")
            {
                FilePath = path,
                EntryId = Store.IdAttribute(element, "entryId", Store.NewEntryId, ref changed),
                SourceKey = Store.IdAttribute(element, "sourceKey", Store.NewSourceKey, ref changed),
                Submitted = (bool?)element.Attribute("submitted") ?? false,
                Properties = PropertyBag.Read(element),
            };
            item.Created = element.Attribute("created") != null ? PropertyValues.ParseTime((string)element.Attribute("created")) : File.GetLastWriteTimeUtc(path);
            item.Modified = element.Attribute("modified") != null ? PropertyValues.ParseTime((string)element.Attribute("modified")) : item.Created.Value;
            item.Attachments.AddRange(element.Elements("attachment").Select(a => new Attachment
            {
                Number = (int)a.Attribute("num"),
                Method = (int?)a.Attribute("method") ?? 1,
                Properties = PropertyBag.Read(a),
                Data = a.Element("data") != null ? Convert.FromBase64String(a.Element("data").Value) : new byte[0],
            }));
            item.Recipients.AddRange(element.Elements("recipient").Select(r => new Recipient
            {
                EntryId = Store.IdAttribute(r, "entryId", Store.NewEntryId, ref changed),
                Type = (int?)r.Attribute("type") ?? 1,
                Name = (string)r.Attribute("name"),
                Address = (string)r.Attribute("address"),
                AddressType = (string)r.Attribute("addressType"),
            }));
            if (changed)
                Files.Write(path, document);
            return item;
        }

        /// <summary>
        /// Writes the item; sets the modified time, and the creation time on the first Save. A contact
        /// without a display name gets "FirstName LastName", and its subject is the display name.
        /// </summary>
        public void Save()
        {
            if ((MessageClass ?? "").StartsWith("IPM.Contact", StringComparison.OrdinalIgnoreCase))
            {
                string fullName = this.GetProperty(PR_DISPLAY_NAME) as string;
                if (string.IsNullOrEmpty(fullName))
                    this.SetProperty(PR_DISPLAY_NAME, fullName = ((this.GetProperty(0x3A06001F) as string) + " " + (this.GetProperty(0x3A11001F) as string)).Trim());
                this.SetProperty(0x0037001F, fullName);
            }
            Modified = DateTime.UtcNow;
            if (Created == null)
                Created = Modified;
            if (FilePath == null)
                FilePath = Path.Combine(Folder.Dir, EntryIdHex + ".xml");
            XElement element = new XElement("item",
                new XAttribute("entryId", EntryIdHex),
                new XAttribute("sourceKey", PropertyValues.ToHex(SourceKey)),
                new XAttribute("class", MessageClass ?? ""),
                new XAttribute("created", Time(Created.Value)),
                new XAttribute("modified", Time(Modified)),
                new XAttribute("submitted", Submitted ? "true" : "false"));
            Properties.Write(element);
            foreach (Attachment attachment in Attachments)
            {
                XElement a = new XElement("attachment", new XAttribute("num", attachment.Number), new XAttribute("method", attachment.Method));
                attachment.Properties.Write(a);
                a.Add(new XElement("data", Convert.ToBase64String(attachment.Data ?? new byte[0])));
                element.Add(a);
            }
            foreach (Recipient recipient in Recipients)
                element.Add(new XElement("recipient",
                    new XAttribute("entryId", PropertyValues.ToHex(recipient.EntryId)),
                    new XAttribute("type", recipient.Type),
                    new XAttribute("name", recipient.Name ?? ""),
                    new XAttribute("address", recipient.Address ?? ""),
                    new XAttribute("addressType", recipient.AddressType ?? "")));
            Files.Write(FilePath, new XDocument(element));
        }

        private static string Time(DateTime time)
        {
            return time.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Removes the item's file.</summary>
        public void Delete()
        {
            if (FilePath != null && File.Exists(FilePath))
                File.Delete(FilePath);
            FilePath = null;
        }

        /// <summary>Moves the item into another folder and saves it there.</summary>
        public void MoveTo(Folder target)
        {
            Delete();
            Folder = target;
            Save();
        }

        /// <summary>Sends the item: submitted, delivered now, and moved to the sender's Sent Items.</summary>
        public void Submit(MessageStore sender)
        {
            // Only this item is marked and moved into the sender's Sent Items, or left in its
            // folder when that store has no such folder. Its Recipients are never read, so no copy
            // reaches any other store, unlike Exchange, which delivers the message to each
            // recipient.
            Submitted = true;
            this.SetProperty(0x0E060040, DateTime.UtcNow);
            this.SetProperty(0x00390040, DateTime.UtcNow);
            MoveTo(sender.GetDefaultFolder("SentMail") ?? Folder);
        }

        /// <summary>A new attachment by value, numbered after the highest one.</summary>
        public Attachment AddAttachment(string fileName, byte[] data, string displayName)
        {
            Attachment attachment = new Attachment
            {
                Number = Attachments.Count == 0 ? 1 : Attachments.Max(a => a.Number) + 1,
                Method = 1,
                Properties = new PropertyBag(),
                Data = data,
            };
            attachment.SetProperty(PR_ATTACH_LONG_FILENAME, fileName);
            attachment.SetProperty(PR_DISPLAY_NAME, displayName ?? fileName);
            Attachments.Add(attachment);
            return attachment;
        }

        public bool HasPicture
        {
            get { return (this.GetProperty(PropertyKey.Named(PSETID_Address, 0x8015), PropertyValues.PT_BOOLEAN) as bool?) ?? false; }
        }

        /// <summary>The contact picture: a hidden ContactPicture.jpg attachment marked as the contact photo.</summary>
        public void SetContactPicture(byte[] data)
        {
            RemoveContactPicture();
            Attachment attachment = AddAttachment(ContactPictureName, data, ContactPictureName);
            attachment.SetProperty(PR_ATTACHMENT_HIDDEN, true);
            attachment.SetProperty(PR_ATTACHMENT_CONTACTPHOTO, true);
            SetProperty(PropertyKey.Named(PSETID_Address, 0x8015), PropertyValues.PT_BOOLEAN, true);
        }

        public void RemoveContactPicture()
        {
            Attachments.RemoveAll(a => true.Equals(a.GetProperty(PR_ATTACHMENT_CONTACTPHOTO)));
            SetProperty(PropertyKey.Named(PSETID_Address, 0x8015), PropertyValues.PT_BOOLEAN, false);
        }

        public byte[] GetContactPicture()
        {
            Attachment attachment = Attachments.FirstOrDefault(a => true.Equals(a.GetProperty(PR_ATTACHMENT_CONTACTPHOTO)));
            return attachment != null ? attachment.Data : null;
        }

        public object GetProperty(PropertyKey key, ushort type)
        {
            switch (key.Id)
            {
                case 0x0FFF:
                case 0x6670: return EntryId;
                case 0x65E0: return SourceKey;
                case 0x001A: return MessageClass;
                case 0x3007: return (Created ?? DateTime.UtcNow).ToLocalTime();
                case 0x3008: return (IsSaved ? Modified : DateTime.UtcNow).ToLocalTime();
                case 0x0E08: return Size;
                default: return Properties.GetProperty(key, type);
            }
        }

        public void SetProperty(PropertyKey key, ushort type, object value)
        {
            if (key.Id == 0x001A)
                MessageClass = (string)value;
            else
                Properties.SetProperty(key, type, value);
        }
    }

    public sealed class Attachment : IPropertyHolder
    {
        /// <summary>PR_ATTACH_NUM.</summary>
        public int Number { get; set; }
        /// <summary>PR_ATTACH_METHOD: 1 by value, 4 by reference, 5 embedded item, 6 OLE.</summary>
        public int Method { get; set; }
        public PropertyBag Properties { get; set; }
        public byte[] Data { get; set; }

        public object GetProperty(PropertyKey key, ushort type)
        {
            switch (key.Id)
            {
                case 0x0E21: return Number;
                case 0x3705: return Method;
                case 0x3701: return Data;
                default: return Properties.GetProperty(key, type);
            }
        }

        public void SetProperty(PropertyKey key, ushort type, object value)
        {
            if (key.Id == 0x3701)
                Data = (byte[])PropertyValues.Convert(value, PropertyValues.PT_BINARY);
            else
                Properties.SetProperty(key, type, value);
        }
    }

    public sealed class Recipient
    {
        public byte[] EntryId { get; set; } = Store.NewEntryId();
        /// <summary>1 To, 2 Cc, 3 Bcc.</summary>
        public int Type { get; set; } = 1;
        public string Name { get; set; }
        public string Address { get; set; }
        public string AddressType { get; set; }
    }
}
