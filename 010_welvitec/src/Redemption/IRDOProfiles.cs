/*
 * Lists a session's profile names by count and integer position, and reads or sets the default
 * profile name, all as BSTR strings.
 */
namespace Redemption
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    [Guid("C561C41C-31CE-43CD-9115-6BDFD8FB5849")]
    [DefaultMember("_Item")]
    public interface IRDOProfiles : IEnumerable
    {
        [DispId(0x60020000)]
        int Count { get; }
        /// <summary>
        /// Item is a method rather than an indexer, so C# callers write Item(i).
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x60020002)]
        string Item([In] int Index);
        [DispId(0x60020004)]
        string DefaultProfileName { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr), In] set; }
    }
}
