/*
 * Wraps a folder in a disposable object. It exposes name, path, entry IDs and default item type,
 * gives its subfolders and items as lists or MAPI tables, and can search its subfolders by a
 * chosen key and value.
 */
using System;
using Redemption;
namespace welvitec.Core.Redemption {
    public interface IRedemptionFolder : IRedemptionObjectProperty<IRDOFolder>, IRedemptionObject<IRDOFolder>, IRedemptionObjectCustomDispose, IDisposable
    {
        string NameSafe { get; }
        string FolderPathSafe { get; }
        IRedemptionFolderList FolderList { get; }
        IRedemptionItemList ItemList { get; }
        IRedemptionMapiTable MapiTableFolders { get; }
        IRedemptionMapiTable MapiTableItems { get; }
        IRedemptionFolder FindSubFolder(RedemptionFolderFindKey findKey, object findValue);
        string Name { get; set; }
        string EntryID { get; }
        string FolderEntryID { get; }
        string FolderPath { get; }
        OlItemType DefaultItemType { get; }
    }
}
