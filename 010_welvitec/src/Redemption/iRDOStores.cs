/*
 * Lists a session's message stores by index and count, reads or replaces the default store, and
 * finds the Exchange public folders store.
 */
namespace Redemption
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    [Guid("8AE3D19C-C58A-4AF0-94D3-9255F3417E33")]
    public interface iRDOStores : IEnumerable
    {
        /// <summary>
        /// IndexerName makes the indexer's getter get__Item, the name that interop callers use.
        /// </summary>
        [IndexerName("_Item")]
        [DispId(0)]
        RDOStore this[[In, MarshalAs(UnmanagedType.Struct)] object Index] { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(4)]
        RDOStore DefaultStore { [return: MarshalAs(UnmanagedType.Interface)] get; [param: In, MarshalAs(UnmanagedType.Interface)] set; }
        [DispId(2)]
        int Count { get; }
        RDOStore FindExchangePublicFoldersStore();
    }
}
