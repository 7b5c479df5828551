/*
 * Declares a message store over the _MAPIProp bag. It exposes its root and default folders, looks
 * up messages and folders within it by entry ID, and has a writable name and its own entry ID.
 */
namespace Redemption
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    [Guid("1EDC0526-2A75-4DBC-B532-B3402B699B1B")]
    public interface IRDOStore : _MAPIProp
    {
        [DispId(0x67)]
        RDOFolder RootFolder { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x69)]
        RDOFolder GetDefaultFolder([In] rdoDefaultFolders FolderType);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(7)]
        RDOMail GetMessageFromID([In, MarshalAs(UnmanagedType.BStr)] string EntryID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Flags);
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOFolder GetFolderFromID([In, MarshalAs(UnmanagedType.BStr)] string EntryID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Flags);
        [DispId(10)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Hex string of PR_ENTRYID.
        /// </summary>
        string EntryID { get; }
        /// <summary>
        /// Compares two entry-ID strings through the store rather than as text, since MAPI can
        /// identify one object by more than one entry ID.
        /// </summary>
        bool CompareEntryIDs(string EntryID1, string EntryID2);
    }
}
