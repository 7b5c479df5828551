// Replacement of the Redemption COM library (see README, "Replacements and stand-ins"): sessions and stores.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ExchangeStandIn;

namespace Redemption
{
    /// <summary>The opaque logon a session hands out as MAPIOBJECT; a session given it shares the logon.</summary>
    internal sealed class LogonToken
    {
        internal Store Server;
        internal Mailbox Mailbox;
    }

    public class RDOSessionClass : RDOSession
    {
        private LogonToken _logon;
        private RDOStore _defaultStore;

        internal RDOSessionClass()
        {
        }

        public bool LoggedOn
        {
            get { return _logon != null; }
        }

        public object MAPIOBJECT
        {
            get { return _logon; }
            set
            {
                LogonToken logon = value as LogonToken;
                if (logon == null)
                    throw MapiErrors.InvalidArgument("MAPIOBJECT is not a logon of this library");
                _logon = logon;
            }
        }

        public string AuthKey { get; set; }

        /// <summary>Logs on to the profile's mailbox; a missing or empty name means the default profile. The other arguments are not used.</summary>
        public void Logon(object ProfileName, object Password, object ShowDialog, object NewSession, object ParentWindowHandle, object NoMail)
        {
            Store server = Store.Open();
            _logon = new LogonToken { Server = server, Mailbox = server.LogonProfile(ProfileName as string) };
        }

        /// <summary>Logs on to a mailbox by alias or SMTP address; the server name is not checked.</summary>
        public void LogonExchangeMailbox(string User, string ServerName)
        {
            Store server = Store.Open();
            _logon = new LogonToken { Server = server, Mailbox = server.Logon(User) };
        }

        public void Logoff()
        {
            _logon = null;
            _defaultStore = null;
        }

        internal LogonToken Current
        {
            get
            {
                if (_logon == null)
                    throw MapiErrors.NotLoggedOn();
                return _logon;
            }
        }

        public RDOStores Stores
        {
            get { return new RDOStoresClass(this); }
        }

        internal RDOStore DefaultStore
        {
            get { return _defaultStore ?? new RDOStoreClass(this, Current.Mailbox.Store); }
            set { _defaultStore = value; }
        }

        public RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType)
        {
            return DefaultFolder(Current.Mailbox, FolderType);
        }

        public RDOFolder GetSharedDefaultFolder(object NameOrAddress, rdoDefaultFolders FolderType)
        {
            string name = Convert.ToString(NameOrAddress, CultureInfo.InvariantCulture);
            Mailbox mailbox = Current.Server.FindMailbox(name)
                ?? Current.Server.Mailboxes.FirstOrDefault(m => string.Equals(m.DisplayName, name, StringComparison.OrdinalIgnoreCase));
            if (mailbox == null)
                throw MapiErrors.NotFound("Mailbox [" + name + "]");
            return DefaultFolder(Current.Server.Logon(mailbox.Alias), FolderType);
        }

        private RDOFolder DefaultFolder(Mailbox mailbox, rdoDefaultFolders type)
        {
            MessageStore store = type == rdoDefaultFolders.olPublicFoldersAllPublicFolders ? Current.Server.PublicStore : mailbox.Store;
            return new RDOFolderClass(this, DefaultFolder(store, type));
        }

        internal static Folder DefaultFolder(MessageStore store, rdoDefaultFolders type)
        {
            string role;
            switch (type)
            {
                case rdoDefaultFolders.olFolderInbox: role = "Inbox"; break;
                case rdoDefaultFolders.olFolderOutbox: role = "Outbox"; break;
                case rdoDefaultFolders.olFolderSentMail: role = "SentMail"; break;
                case rdoDefaultFolders.olFolderDeletedItems: role = "DeletedItems"; break;
                case rdoDefaultFolders.olFolderDrafts: role = "Drafts"; break;
                case rdoDefaultFolders.olFolderContacts: role = "Contacts"; break;
                case rdoDefaultFolders.olFolderCalendar: role = "Calendar"; break;
                case rdoDefaultFolders.olPublicFoldersAllPublicFolders: role = "IpmSubtree"; break;
                default: role = type.ToString(); break;
            }
            Folder folder = store.GetDefaultFolder(role);
            if (folder == null)
                throw MapiErrors.NotFound("Default folder " + type + " of [" + store.Name + "]");
            return folder;
        }

        /// <summary>A message by hex entry ID, in the store given by its hex entry ID, or in every store.</summary>
        public RDOMail GetMessageFromID(string EntryIDMessage, object EntryIDStore, object Flags)
        {
            Item item = Current.Server.FindItem(EntryIDMessage, Scope(EntryIDStore));
            if (item == null)
                throw MapiErrors.NotFound("Message [" + EntryIDMessage + "]");
            return RDOMailClass.Wrap(this, item);
        }

        public RDOFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore, object Flags)
        {
            Folder folder = Current.Server.FindFolder(EntryIDFolder, Scope(EntryIDStore));
            if (folder == null)
                throw MapiErrors.NotFound("Folder [" + EntryIDFolder + "]");
            return new RDOFolderClass(this, folder);
        }

        public RDOStore GetStoreFromID(string EntryIDStore, object Flags)
        {
            MessageStore store = Current.Server.FindStore(EntryIDStore);
            if (store == null)
                throw MapiErrors.NotFound("Store [" + EntryIDStore + "]");
            return new RDOStoreClass(this, store);
        }

        private MessageStore Scope(object entryIDStore)
        {
            string id = entryIDStore as string;
            if (string.IsNullOrEmpty(id))
                return null;
            MessageStore store = Current.Server.FindStore(id);
            if (store == null)
                throw MapiErrors.NotFound("Store [" + id + "]");
            return store;
        }

        public RDOAddressEntry CurrentUser
        {
            get { return new RDOAddressEntryClass(this, Current.Mailbox); }
        }

        /// <summary>The profiles of exchange.xml; readable before logon.</summary>
        public RDOProfiles Profiles
        {
            get { return new RDOProfilesClass(Store.Open()); }
        }
    }

    /// <summary>Store 1 is the own mailbox (the default store), store 2 the public folders.</summary>
    public class RDOStoresClass : RDOStores
    {
        private readonly RDOSessionClass _session;

        internal RDOStoresClass(RDOSessionClass session)
        {
            _session = session;
        }

        public RDOStore this[object Index]
        {
            get
            {
                switch (Convert.ToInt32(Index, CultureInfo.InvariantCulture))
                {
                    case 1: return DefaultStore;
                    case 2: return FindExchangePublicFoldersStore();
                    default: throw MapiErrors.NotFound("Store #" + Index);
                }
            }
        }

        public RDOStore DefaultStore
        {
            get { return _session.DefaultStore; }
            set { _session.DefaultStore = value; }
        }

        public int Count
        {
            // Fixed at 2 in this stub, while Redemption counts the stores actually open in the
            // profile, which can include archives or extra mailboxes.
            get { return 2; }
        }

        public RDOStore FindExchangePublicFoldersStore()
        {
            return new RDOStoreClass(_session, _session.Current.Server.PublicStore);
        }

        public IEnumerator GetEnumerator()
        {
            yield return this[1];
            yield return this[2];
        }
    }

    public class RDOStoreClass : MAPIPropObject, RDOStore
    {
        private readonly MessageStore _store;
        private string _name;

        internal RDOStoreClass(RDOSessionClass session, MessageStore store)
            : base(session)
        {
            _store = store;
        }

        internal override IPropertyHolder Holder
        {
            get { return _store; }
        }

        /// <summary>The store's root; "Top of Information Store" (or "All Public Folders") is among its folders.</summary>
        public RDOFolder RootFolder
        {
            get { return new RDOFolderClass(Session, _store.Root); }
        }

        public RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType)
        {
            return new RDOFolderClass(Session, RDOSessionClass.DefaultFolder(_store, FolderType));
        }

        public RDOMail GetMessageFromID(string EntryID, object Flags)
        {
            Item item = _store.FindItem(EntryID);
            if (item == null)
                throw MapiErrors.NotFound("Message [" + EntryID + "] in [" + _store.Name + "]");
            return RDOMailClass.Wrap(Session, item);
        }

        public RDOFolder GetFolderFromID(string EntryID, object Flags)
        {
            Folder folder = _store.FindFolder(EntryID);
            if (folder == null)
                throw MapiErrors.NotFound("Folder [" + EntryID + "] in [" + _store.Name + "]");
            return new RDOFolderClass(Session, folder);
        }

        /// <summary>"Mailbox - display name" or "Public Folders"; a name set here lasts for this object only.</summary>
        public string Name
        {
            get { return _name ?? _store.Name; }
            set { _name = value; }
        }

        public string EntryID
        {
            get { return _store.EntryIdHex; }
        }

        public bool CompareEntryIDs(string EntryID1, string EntryID2)
        {
            // Compares the hex strings ignoring case, while Redemption asks the MAPI provider,
            // which can treat two different entry IDs of one object as equal.
            return string.Equals(EntryID1, EntryID2, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>The logged-on mailbox as an address entry.</summary>
    public class RDOAddressEntryClass : MAPIPropObject, RDOAddressEntry, IPropertyHolder
    {
        private readonly Mailbox _mailbox;

        internal RDOAddressEntryClass(RDOSessionClass session, Mailbox mailbox)
            : base(session)
        {
            _mailbox = mailbox;
        }

        internal override IPropertyHolder Holder
        {
            get { return this; }
        }

        public string SMTPAddress
        {
            get { return _mailbox.Smtp; }
        }

        object IPropertyHolder.GetProperty(PropertyKey key, ushort type)
        {
            switch (key.Id)
            {
                case 0x39FE:
                case 0x3003: return _mailbox.Smtp;
                case 0x3001: return _mailbox.DisplayName;
                case 0x3A00: return _mailbox.Alias;
                default: return null;
            }
        }

        void IPropertyHolder.SetProperty(PropertyKey key, ushort type, object value)
        {
            throw new NotSupportedException("Address entries are read-only in the Exchange stand-in");
        }
    }

    public class RDOProfilesClass : RDOProfiles
    {
        private readonly IList<string> _names;

        internal RDOProfilesClass(Store server)
        {
            _names = server.Profiles;
            DefaultProfileName = server.DefaultProfile;
        }

        public int Count
        {
            get { return _names.Count; }
        }

        /// <summary>1-based.</summary>
        public string Item(int Index)
        {
            if (Index < 1 || Index > _names.Count)
                throw MapiErrors.NotFound("Profile #" + Index);
            return _names[Index - 1];
        }

        public string DefaultProfileName { get; set; }

        public IEnumerator GetEnumerator()
        {
            return _names.GetEnumerator();
        }
    }
}
