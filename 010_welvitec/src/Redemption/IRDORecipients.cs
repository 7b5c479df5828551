/*
 * Holds a message's recipients: count, indexed lookup, adding one by name with optional address
 * data, and resolving them together.
 */
namespace Redemption
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    [Guid("F17B2E04-2E64-4A50-86A3-BEC908D58097")]
    public interface IRDORecipients : IEnumerable
    {
        [DispId(80)]
        int Count { get; }
        /// <summary>
        /// IndexerName gives the indexer the metadata name _Item, so its getter is get__Item to
        /// reflection and interop callers.
        /// </summary>
        [IndexerName("_Item")]
        [DispId(0)]
        RDORecipient this[[In, MarshalAs(UnmanagedType.Struct)] object Index] { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDORecipient AddEx([In, MarshalAs(UnmanagedType.BStr)] string Name, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Address, [In, Optional, MarshalAs(UnmanagedType.Struct)] object AddressType, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Type);
        /// <summary>
        /// Both arguments are optional VARIANTs and may be left out.
        /// </summary>
        [DispId(5)]
        bool ResolveAll([MarshalAs(UnmanagedType.Struct), Optional, In] object ShowDialog, [MarshalAs(UnmanagedType.Struct), In, Optional] object ParentWndHandle);
    }
}
