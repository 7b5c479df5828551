/*
 * Declares the COM view of a folder's item collection. It covers the count, indexed lookup, adding
 * a message, a filter search and the underlying MAPI table, and each lookup result is an RDOMail
 * interface pointer.
 */
namespace Redemption
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    [Guid("F8408EB8-6B65-4704-810C-29795E67C0DD")]
    public interface IRDOItems : IEnumerable
    {
        [DispId(1)]
        int Count { get; }
        /// <summary>
        /// Type is an optional VARIANT, so C# callers may leave it out.
        /// </summary>
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOMail Add([In, MarshalAs(UnmanagedType.Struct), Optional] object Type);
        /// <summary>
        /// DispId 0 makes this the default member, so late-bound callers reach it without naming
        /// it; Index crosses as a VARIANT.
        /// </summary>
        [DispId(0)]
        RDOMail this[[In, MarshalAs(UnmanagedType.Struct)] object Index] { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(13)]
        MAPITable MAPITable { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x6002000e)]
        RDOMail Find([In, MarshalAs(UnmanagedType.BStr)] string Filter);
        /// <summary>
        /// The indexer's accessor, as callers of an imported type library name it.
        /// </summary>
        RDOMail get__Item(object Index);
    }
}
