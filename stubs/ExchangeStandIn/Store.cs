// Host stand-in for Exchange (see README, "Replacements and stand-ins"): the server's mailboxes and stores.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ExchangeStandIn
{
    /// <summary>
    /// The Exchange server's data as files: exchange.xml (profiles, mailboxes, the public folders
    /// store) and one directory per store. Each Open reads exchange.xml again.
    /// </summary>
    public sealed class Store
    {
        private static string _directory;
        private readonly string _file;
        private readonly XDocument _document;
        private readonly List<Mailbox> _mailboxes = new List<Mailbox>();

        /// <summary>
        /// The store directory: this setter wins (tests), then the environment variable
        /// WELVITEC_EXCHANGE_DIR, then appSettings key ExchangeStandInDirectory of the running program.
        /// </summary>
        public static string Directory
        {
            get
            {
                return _directory
                    ?? NullIfEmpty(Environment.GetEnvironmentVariable("WELVITEC_EXCHANGE_DIR"))
                    ?? NullIfEmpty(ConfigurationManager.AppSettings["ExchangeStandInDirectory"]);
            }
            set { _directory = value; }
        }

        public static Store Open()
        {
            string directory = Directory;
            if (directory == null)
                throw MapiErrors.LogonFailed("no Exchange store directory (set WELVITEC_EXCHANGE_DIR)");
            string file = Path.Combine(directory, "exchange.xml");
            if (!File.Exists(file))
                throw MapiErrors.LogonFailed("[" + file + "] does not exist");
            return new Store(directory, file);
        }

        private Store(string directory, string file)
        {
            Root = directory;
            _file = file;
            _document = XDocument.Load(file);
            XElement exchange = _document.Root;
            bool changed = false;
            foreach (XElement element in exchange.Elements("mailbox"))
                _mailboxes.Add(new Mailbox(this, element, ref changed));
            XElement publicElement = exchange.Element("public");
            if (publicElement == null)
            {
                exchange.Add(publicElement = new XElement("public", new XAttribute("dir", "public")));
                changed = true;
            }
            PublicStore = new MessageStore(this, null, publicElement, ref changed);
            if (changed)
                Files.Write(_file, _document);
        }

        public string Root { get; private set; }

        public IList<Mailbox> Mailboxes
        {
            get { return _mailboxes; }
        }

        public MessageStore PublicStore { get; private set; }

        public IEnumerable<MessageStore> Stores
        {
            get { return _mailboxes.Select(m => m.Store).Concat(new[] { PublicStore }); }
        }

        public string DefaultProfile
        {
            get { return (string)_document.Root.Attribute("defaultProfile"); }
        }

        public IList<string> Profiles
        {
            get { return _document.Root.Elements("profile").Select(p => (string)p.Attribute("name")).ToList(); }
        }

        /// <summary>The mailbox with this alias or SMTP address (ignoring case), or null.</summary>
        public Mailbox FindMailbox(string aliasOrSmtp)
        {
            return _mailboxes.FirstOrDefault(m => string.Equals(m.Alias, aliasOrSmtp, StringComparison.OrdinalIgnoreCase)
                                               || string.Equals(m.Smtp, aliasOrSmtp, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Opens a mailbox by alias or SMTP address; its directory and default folders are made when absent.</summary>
        public Mailbox Logon(string aliasOrSmtp)
        {
            Mailbox mailbox = string.IsNullOrEmpty(aliasOrSmtp) ? null : FindMailbox(aliasOrSmtp);
            if (mailbox == null)
                throw MapiErrors.LogonFailed("unknown mailbox [" + aliasOrSmtp + "]");
            mailbox.Store.Prepare();
            return mailbox;
        }

        /// <summary>Opens the mailbox of a profile; null or empty means the default profile.</summary>
        public Mailbox LogonProfile(string profile)
        {
            if (string.IsNullOrEmpty(profile))
                profile = DefaultProfile;
            XElement element = _document.Root.Elements("profile").FirstOrDefault(p => string.Equals((string)p.Attribute("name"), profile, StringComparison.OrdinalIgnoreCase));
            if (element == null)
                throw MapiErrors.LogonFailed("unknown profile [" + profile + "]");
            return Logon((string)element.Attribute("mailbox"));
        }

        public MessageStore FindStore(string entryId)
        {
            return Stores.FirstOrDefault(s => string.Equals(s.EntryIdHex, entryId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A folder by hex entry ID in one store, or in all stores when scope is null; null when absent.</summary>
        public Folder FindFolder(string entryId, MessageStore scope = null)
        {
            return (scope != null ? new[] { scope } : Stores).Select(s => s.FindFolder(entryId)).FirstOrDefault(f => f != null);
        }

        /// <summary>An item by hex entry ID in one store, or in all stores when scope is null; null when absent.</summary>
        public Item FindItem(string entryId, MessageStore scope = null)
        {
            return (scope != null ? new[] { scope } : Stores).Select(s => s.FindItem(entryId)).FirstOrDefault(i => i != null);
        }

        internal static string NullIfEmpty(string text)
        {
            return string.IsNullOrEmpty(text) ? null : text;
        }

        internal static byte[] NewEntryId()
        {
            return new byte[4].Concat(Guid.NewGuid().ToByteArray()).ToArray();
        }

        internal static byte[] NewSourceKey()
        {
            return Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray().Take(6)).ToArray();
        }

        /// <summary>Reads a hex ID attribute, or makes one and sets it (the caller writes the file back).</summary>
        internal static byte[] IdAttribute(XElement element, string name, Func<byte[]> make, ref bool changed)
        {
            string text = (string)element.Attribute(name);
            if (!string.IsNullOrEmpty(text))
                return PropertyValues.FromHex(text);
            byte[] id = make();
            element.SetAttributeValue(name, PropertyValues.ToHex(id));
            changed = true;
            return id;
        }
    }

    public sealed class Mailbox
    {
        internal Mailbox(Store server, XElement element, ref bool changed)
        {
            Alias = (string)element.Attribute("alias");
            Smtp = (string)element.Attribute("smtp") ?? Alias;
            DisplayName = (string)element.Attribute("displayName") ?? Alias;
            if (element.Attribute("dir") == null)
                element.SetAttributeValue("dir", Alias);
            Store = new MessageStore(server, this, element, ref changed);
        }

        public string Alias { get; private set; }
        public string Smtp { get; private set; }
        public string DisplayName { get; private set; }
        public MessageStore Store { get; private set; }
    }

    /// <summary>A mailbox store or the public folders store: a directory that is its root folder.</summary>
    public sealed class MessageStore : IPropertyHolder
    {
        private static readonly string[][] MailboxFolders =
        {
            new[] { "Inbox", "IPF.Note", "Inbox" }, new[] { "Outbox", "IPF.Note", "Outbox" },
            new[] { "Sent Items", "IPF.Note", "SentMail" }, new[] { "Deleted Items", "IPF.Note", "DeletedItems" },
            new[] { "Drafts", "IPF.Note", "Drafts" }, new[] { "Contacts", "IPF.Contact", "Contacts" },
            new[] { "Calendar", "IPF.Appointment", "Calendar" },
        };
        private bool _prepared;

        internal MessageStore(Store server, Mailbox mailbox, XElement element, ref bool changed)
        {
            Server = server;
            Mailbox = mailbox;
            Dir = Path.Combine(server.Root, (string)element.Attribute("dir"));
            EntryId = Store.IdAttribute(element, "entryId", Store.NewEntryId, ref changed);
        }

        public Store Server { get; private set; }
        /// <summary>The owner; null for the public folders store.</summary>
        public Mailbox Mailbox { get; private set; }
        public string Dir { get; private set; }
        public byte[] EntryId { get; private set; }

        public string EntryIdHex
        {
            get { return PropertyValues.ToHex(EntryId); }
        }

        public bool IsPublic
        {
            get { return Mailbox == null; }
        }

        public string Name
        {
            get { return IsPublic ? "Public Folders" : "Mailbox - " + Mailbox.DisplayName; }
        }

        public Folder Root
        {
            get
            {
                Prepare();
                return Folder.Load(this, null, Dir);
            }
        }

        /// <summary>
        /// Makes the store's directory, its root and the default folders that it lacks: for a mailbox
        /// "Top of Information Store" with Inbox, Outbox, Sent Items, Deleted Items, Drafts, Contacts and
        /// Calendar under it; for the public store "All Public Folders".
        /// </summary>
        internal void Prepare()
        {
            if (_prepared)
                return;
            _prepared = true;
            if (!File.Exists(Path.Combine(Dir, Folder.FileName)))
                Folder.Create(this, null, Dir, "Root", null, "Root");
            Folder root = Folder.Load(this, null, Dir);
            Folder top = EnsureFolder(root, IsPublic ? "All Public Folders" : "Top of Information Store", "IPF.Note", "IpmSubtree");
            if (!IsPublic)
                foreach (string[] folder in MailboxFolders)
                    EnsureFolder(top, folder[0], folder[1], folder[2]);
        }

        private Folder EnsureFolder(Folder parent, string name, string containerClass, string role)
        {
            Folder folder = GetDefaultFolder(role);
            if (folder != null)
                return folder;
            folder = parent.GetFolder(name);
            if (folder == null)
                return parent.CreateFolder(name, containerClass, role);
            folder.Role = role;
            folder.Save();
            return folder;
        }

        /// <summary>The folder with a default role (Root, IpmSubtree, Inbox, Outbox, SentMail, DeletedItems, Drafts, Contacts, Calendar), or null.</summary>
        public Folder GetDefaultFolder(string role)
        {
            return AllFolders().FirstOrDefault(f => f.Role == role);
        }

        public IEnumerable<Folder> AllFolders()
        {
            Stack<Folder> pending = new Stack<Folder>();
            pending.Push(Root);
            while (pending.Count > 0)
            {
                Folder folder = pending.Pop();
                yield return folder;
                foreach (Folder child in Enumerable.Reverse(folder.GetFolders()))
                    pending.Push(child);
            }
        }

        public Folder FindFolder(string entryId)
        {
            return AllFolders().FirstOrDefault(f => string.Equals(f.EntryIdHex, entryId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Looks for &lt;ENTRYID&gt;.xml first, then reads every item file.</summary>
        public Item FindItem(string entryId)
        {
            List<Folder> folders = AllFolders().ToList();
            string name = (entryId ?? "").ToUpperInvariant() + ".xml";
            foreach (Folder folder in folders)
            {
                string path = Path.Combine(folder.Dir, name);
                if (File.Exists(path))
                    return Item.Load(folder, path);
            }
            return folders.SelectMany(f => f.GetItems()).FirstOrDefault(i => string.Equals(i.EntryIdHex, entryId, StringComparison.OrdinalIgnoreCase));
        }

        public object GetProperty(PropertyKey key, ushort type)
        {
            switch (key.Id)
            {
                case 0x0FFF:
                case 0x0FFB: return EntryId;
                case 0x3001: return Name;
                case 0x661C: return IsPublic ? null : Mailbox.DisplayName;
                default: return null;
            }
        }

        public void SetProperty(PropertyKey key, ushort type, object value)
        {
            throw new NotSupportedException("Store properties are read-only in the Exchange stand-in");
        }
    }

    internal static class Files
    {
        /// <summary>Writes the whole file at once: a temp file, then replaces the old one.</summary>
        internal static void Write(string path, XDocument document)
        {
            string temp = path + ".tmp";
            document.Save(temp);
            if (File.Exists(path))
                File.Delete(path);
            File.Move(temp, path);
        }
    }
}
