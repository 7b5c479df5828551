/*
 * Wraps a folder's subfolders as a disposable, enumerable list with a count, a MAPI table and
 * creation of a folder by name.
 */
using System;
using System.Collections;
using Redemption;
namespace welvitec.Core.Redemption {
    public interface IRedemptionFolderList : IRedemptionObject<IRDOFolders>, IRedemptionObjectCustomDispose, IDisposable, IEnumerable
    {
        int CountSafe { get; }
        IRedemptionMapiTable MapiTable { get; }
        IRedemptionFolder AddFolder(string folderName, string folderClass = null);
        int Count { get; }
    }
}
