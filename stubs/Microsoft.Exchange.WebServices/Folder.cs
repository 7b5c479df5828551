// Replacement of the EWS managed API (see README, "Replacements and stand-ins"): folders, views and search results.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using StoreFolder = ExchangeStandIn.Folder;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// A folder of the stand-in. A new one (ctor) exists once Save(parent) has created it; counts
    /// and listings read the store at each call.
    /// </summary>
    public class Folder
    {
        private readonly ExchangeService _service;
        private StoreFolder _folder;

        public Folder(ExchangeService service)
        {
            _service = service;
        }

        private Folder(ExchangeService service, StoreFolder folder)
        {
            _service = service;
            _folder = folder;
            DisplayName = folder.Name;
            FolderClass = folder.ContainerClass;
        }

        public static Folder Bind(ExchangeService service, FolderId id)
        {
            return new Folder(service, service.FindFolder(id));
        }

        public FolderId Id
        {
            get { return _folder == null ? null : new FolderId(ExchangeService.ToUniqueId(_folder.EntryId)); }
        }

        public FolderId ParentFolderId
        {
            get { return _folder == null || _folder.Parent == null ? null : new FolderId(ExchangeService.ToUniqueId(_folder.Parent.EntryId)); }
        }

        public string DisplayName { get; set; }
        public string FolderClass { get; set; }

        public int TotalCount
        {
            get { return _folder.GetItems().Count; }
        }

        public int ChildFolderCount
        {
            get { return _folder.GetFolders().Count; }
        }

        public FindFoldersResults FindFolders(FolderView view)
        {
            return new FindFoldersResults(_folder.GetFolders().Skip(view.Offset).Take(view.PageSize).Select(f => new Folder(_service, f)));
        }

        public FindItemsResults<Item> FindItems(ItemView view)
        {
            return FindItems(null, view);
        }

        /// <summary>The items that match (all without a filter), in the store's order, one page of the view.</summary>
        public FindItemsResults<Item> FindItems(SearchFilter searchFilter, ItemView view)
        {
            List<Item> items = _folder.GetItems().Select(i => Item.Wrap(_service, i)).Where(i => searchFilter == null || searchFilter.Matches(i)).ToList();
            List<Item> page = items.Skip(view.Offset).Take(view.PageSize).ToList();
            int next = view.Offset + page.Count;
            return new FindItemsResults<Item>(page, next < items.Count ? next : (int?)null);
        }

        /// <summary>Creates the folder under the parent (class IPF.Note when none is set); a sibling of the same name is refused.</summary>
        public void Save(FolderId parentFolderId)
        {
            StoreFolder parent = _service.FindFolder(parentFolderId);
            try
            {
                _folder = parent.CreateFolder(DisplayName, FolderClass ?? "IPF.Note");
            }
            catch (COMException e)
            {
                throw new ServiceResponseException(e.Message);
            }
        }
    }

    public abstract class PagedView
    {
        protected PagedView(int pageSize)
        {
            PageSize = pageSize;
        }

        public int PageSize { get; set; }
        public int Offset { get; set; }
    }

    public sealed class FolderView : PagedView
    {
        public FolderView(int pageSize)
            : base(pageSize)
        {
        }
    }

    public sealed class ItemView : PagedView
    {
        public ItemView(int pageSize)
            : base(pageSize)
        {
        }

        /// <summary>Recorded: every property of a found item can be read.</summary>
        public PropertySet PropertySet { get; set; }
    }

    public sealed class FindFoldersResults
    {
        internal FindFoldersResults(IEnumerable<Folder> folders)
        {
            Folders = new Collection<Folder>(folders.ToList());
        }

        public Collection<Folder> Folders { get; private set; }
    }

    public sealed class FindItemsResults<TItem>
        where TItem : Item
    {
        internal FindItemsResults(IList<TItem> items, int? nextPageOffset)
        {
            Items = new Collection<TItem>(items);
            NextPageOffset = nextPageOffset;
        }

        public Collection<TItem> Items { get; private set; }

        public bool MoreAvailable
        {
            get { return NextPageOffset != null; }
        }

        public int? NextPageOffset { get; private set; }
    }
}
