/*
 * Exposes one recipient's read-only entry ID and its writable address, both marshalled as BSTR
 * strings.
 */
namespace Redemption
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    [Guid("6E4D07F9-3E3F-4469-9181-6E09593A03D2")]
    public interface IRDORecipient
    {
        [DispId(0xf01e)]
        string EntryID { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(8)]
        string Address { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr), In] set; }
    }
}
