// Replacement of the Redemption COM library (see README, "Replacements and stand-ins"): folders and item lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ExchangeStandIn;

namespace Redemption
{
    /// <summary>Something a MAPITable can list as rows.</summary>
    internal interface IRowSource
    {
        IEnumerable<MAPIPropObject> Rows();
    }

    public class RDOFolderClass : MAPIPropObject, RDOFolder
    {
        private readonly Folder _folder;

        internal RDOFolderClass(RDOSessionClass session, Folder folder)
            : base(session)
        {
            _folder = folder;
        }

        internal override IPropertyHolder Holder
        {
            get { return _folder; }
        }

        public string Name
        {
            get { return _folder.Name; }
            set
            {
                _folder.Name = value;
                _folder.Save();
            }
        }

        public string EntryID
        {
            get { return _folder.EntryIdHex; }
        }

        public int DefaultItemType
        {
            get
            {
                string[] classes = { "IPF.Note", "IPF.Appointment", "IPF.Contact", "IPF.Task", "IPF.Journal", "IPF.StickyNote", "IPF.Post" };
                int index = Array.FindIndex(classes, c => (_folder.ContainerClass ?? "").StartsWith(c, StringComparison.OrdinalIgnoreCase));
                return Math.Max(index, 0);
            }
        }

        public RDOItems Items
        {
            get { return new RDOItemsClass(Session, _folder); }
        }

        public RDOFolders Folders
        {
            get { return new RDOFoldersClass(Session, _folder); }
        }

        /// <summary>\\&lt;store name&gt;\&lt;folder names below the IPM subtree&gt;.</summary>
        public string FolderPath
        {
            get
            {
                List<string> names = new List<string>();
                for (Folder folder = _folder; folder != null && folder.Parent != null && folder.Role != "IpmSubtree"; folder = folder.Parent)
                    names.Insert(0, folder.Name);
                return @"\\" + _folder.Store.Name + string.Concat(names.Select(n => @"\" + n));
            }
        }

        public RDOFolderSynchronizer ExchangeSynchronizer
        {
            get { return new RDOFolderSynchronizer(Session, _folder); }
        }

        public override void Save()
        {
            _folder.Save();
        }
    }

    public class RDOFoldersClass : RDOFolders, IRowSource
    {
        private readonly RDOSessionClass _session;
        private readonly Folder _parent;

        internal RDOFoldersClass(RDOSessionClass session, Folder parent)
        {
            _session = session;
            _parent = parent;
        }

        public int Count
        {
            get { return _parent.GetFolders().Count; }
        }

        [System.Runtime.CompilerServices.IndexerName("_Item")]
        public RDOFolder this[object Index]
        {
            get { return Item(Index); }
        }

        public RDOFolder Item(object Index)
        {
            if (Index is string)
            {
                Folder folder = _parent.GetFolder((string)Index);
                return folder == null ? null : new RDOFolderClass(_session, folder);
            }
            List<Folder> folders = _parent.GetFolders();
            int index = Convert.ToInt32(Index, CultureInfo.InvariantCulture);
            if (index < 1 || index > folders.Count)
                throw MapiErrors.NotFound("Folder #" + index + " of [" + _parent.Name + "]");
            return new RDOFolderClass(_session, folders[index - 1]);
        }

        public RDOFolder Add(string Name, object Type)
        {
            string containerClass = Type as string;
            return new RDOFolderClass(_session, _parent.CreateFolder(Name, string.IsNullOrEmpty(containerClass) ? "IPF.Note" : containerClass));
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
            return _parent.GetFolders().Select(f => new RDOFolderClass(_session, f));
        }
    }

    public class RDOItemsClass : RDOItems, IRowSource
    {
        private readonly RDOSessionClass _session;
        private readonly Folder _folder;

        internal RDOItemsClass(RDOSessionClass session, Folder folder)
        {
            _session = session;
            _folder = folder;
        }

        public int Count
        {
            get { return _folder.GetItems().Count; }
        }

        /// <summary>1-based, in order of creation.</summary>
        public RDOMail this[object Index]
        {
            get
            {
                List<Item> items = _folder.GetItems();
                int index = Convert.ToInt32(Index, CultureInfo.InvariantCulture);
                if (index < 1 || index > items.Count)
                    throw MapiErrors.NotFound("Item #" + index + " of [" + _folder.Name + "]");
                return RDOMailClass.Wrap(_session, items[index - 1]);
            }
        }

        public RDOMail get__Item(object Index)
        {
            return this[Index];
        }

        /// <summary>An unsaved item of the message class (null or Missing: IPM.Note); its entry ID is already set.</summary>
        public RDOMail Add(object Type)
        {
            string messageClass = Type as string;
            return RDOMailClass.Wrap(_session, _folder.CreateItem(string.IsNullOrEmpty(messageClass) ? "IPM.Note" : messageClass));
        }

        public RDOMail Find(string Filter)
        {
            // Redemption's RDOItems.Find returns the first item that matches the filter; in this
            // stub every call throws NotSupportedException, whatever the filter.
            throw new NotSupportedException("RDOItems.Find is not part of the Redemption replacement");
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
            return _folder.GetItems().Select(i => RDOMailClass.Wrap(_session, i)).Cast<MAPIPropObject>();
        }
    }

    /// <summary>
    /// Reports the items of a folder that changed or were deleted since a sync state. The state is an
    /// opaque string of (source key, modification time) pairs; "" reports every item as changed.
    /// </summary>
    public class RDOFolderSynchronizer
    {
        private readonly RDOSessionClass _session;
        private readonly Folder _folder;

        internal RDOFolderSynchronizer(RDOSessionClass session, Folder folder)
        {
            _session = session;
            _folder = folder;
        }

        public RDOSyncMessagesCollection SyncItems(string SyncData)
        {
            // The sync state here is this stub's own text, "hexkey=ticks" pairs joined by ";",
            // compared by modification time; Redemption's synchronizer uses Exchange incremental
            // change synchronization state instead, so a state from one cannot be passed to the
            // other.
            Dictionary<string, string> known = (SyncData ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split('='))
                .ToDictionary(pair => pair[0], pair => pair[1]);
            List<RDOSyncMessageItem> changes = new List<RDOSyncMessageItem>();
            List<string> state = new List<string>();
            foreach (Item item in _folder.GetItems())
            {
                string key = PropertyValues.ToHex(item.SourceKey);
                string time = item.Modified.Ticks.ToString(CultureInfo.InvariantCulture);
                string old;
                // This stub yields only sikChanged and sikDeleted; Redemption also reports
                // read-state changes as sikReadStatusChanged, which is never produced here.
                if (!known.TryGetValue(key, out old) || old != time)
                    changes.Add(new RDOSyncMessageItem(rdoSyncItemKind.sikChanged, key, RDOMailClass.Wrap(_session, item)));
                known.Remove(key);
                state.Add(key + "=" + time);
            }
            changes.AddRange(known.Keys.Select(key => new RDOSyncMessageItem(rdoSyncItemKind.sikDeleted, key, null)));
            return new RDOSyncMessagesCollection(changes, string.Join(";", state));
        }
    }

    public class RDOSyncMessagesCollection
    {
        private readonly List<RDOSyncMessageItem> _items;

        internal RDOSyncMessagesCollection(List<RDOSyncMessageItem> items, string syncData)
        {
            _items = items;
            SyncData = syncData;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>The state to pass to the next SyncItems call.</summary>
        public string SyncData { get; private set; }

        /// <summary>1-based.</summary>
        public RDOSyncMessageItem Item(int Index)
        {
            if (Index < 1 || Index > _items.Count)
                throw MapiErrors.NotFound("Sync item #" + Index);
            return _items[Index - 1];
        }
    }

    public class RDOSyncMessageItem
    {
        private readonly RDOMail _item;

        internal RDOSyncMessageItem(rdoSyncItemKind kind, string sourceKey, RDOMail item)
        {
            Kind = kind;
            SourceKey = sourceKey;
            _item = item;
        }

        public rdoSyncItemKind Kind { get; private set; }

        /// <summary>Upper-case hex of PR_SOURCE_KEY.</summary>
        public string SourceKey { get; private set; }

        public RDOMail Item
        {
            get
            {
                if (_item == null)
                    throw MapiErrors.NotFound("Deleted item [" + SourceKey + "]");
                return _item;
            }
        }
    }
}
