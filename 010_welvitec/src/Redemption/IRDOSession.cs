/*
 * Declares the session object of the library's object model. A session logs on through a profile
 * or to an Exchange mailbox, exposes its MAPI object, and then hands out stores, default folders,
 * and messages, folders and stores found by entry ID. It also reaches the current user and the
 * list of profiles.
 */
namespace Redemption
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    [Guid("E54C5168-AA8C-405F-9C14-A4037302BD9D")]
    public interface IRDOSession
    {
        [DispId(2)]
        bool LoggedOn { get; }
        /// <summary>
        /// MAPIOBJECT is marshalled as a bare IUnknown pointer both ways, so it carries no typed
        /// interface and callers must query for the one they need.
        /// </summary>
        [DispId(3)]
        object MAPIOBJECT { [return: MarshalAs(UnmanagedType.IUnknown)] get; [param: MarshalAs(UnmanagedType.IUnknown), In] set; }
        /// <summary>
        /// All six Logon arguments are optional VARIANTs, so any may be left out, and their types
        /// are not checked on the managed side.
        /// </summary>
        [DispId(4)]
        void Logon([In, Optional, MarshalAs(UnmanagedType.Struct)] object ProfileName, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Password, [In, Optional, MarshalAs(UnmanagedType.Struct)] object ShowDialog, [Optional, MarshalAs(UnmanagedType.Struct), In] object NewSession, [Optional, MarshalAs(UnmanagedType.Struct), In] object ParentWindowHandle, [Optional, MarshalAs(UnmanagedType.Struct), In] object NoMail);
        [DispId(5)]
        void LogonExchangeMailbox([In, MarshalAs(UnmanagedType.BStr)] string User, [In, MarshalAs(UnmanagedType.BStr)] string ServerName);
        [DispId(6)]
        RDOStores Stores { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOFolder GetDefaultFolder([In] rdoDefaultFolders FolderType);
        /// <summary>
        /// EntryIDMessage is a BSTR, the hex-string form that EntryID properties return;
        /// EntryIDStore and Flags are optional VARIANTs.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(9)]
        RDOMail GetMessageFromID([In, MarshalAs(UnmanagedType.BStr)] string EntryIDMessage, [In, MarshalAs(UnmanagedType.Struct), Optional] object EntryIDStore, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Flags);
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOFolder GetFolderFromID([In, MarshalAs(UnmanagedType.BStr)] string EntryIDFolder, [In, MarshalAs(UnmanagedType.Struct), Optional] object EntryIDStore, [MarshalAs(UnmanagedType.Struct), In, Optional] object Flags);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(11)]
        RDOStore GetStoreFromID([In, MarshalAs(UnmanagedType.BStr)] string EntryIDStore, [MarshalAs(UnmanagedType.Struct), In, Optional] object Flags);
        [DispId(13)]
        RDOAddressEntry CurrentUser { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(0x60020018)]
        RDOProfiles Profiles { [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Logoff, AuthKey and GetSharedDefaultFolder have no DispId or MarshalAs attributes, so
        /// they use the runtime's defaults.
        /// </summary>
        void Logoff();
        /// <summary>
        /// Key of the library's licence registration; the replacement records it only.
        /// </summary>
        string AuthKey { get; set; }
        /// <summary>
        /// A default folder of another mailbox, named by alias, SMTP address or display name.
        /// </summary>
        RDOFolder GetSharedDefaultFolder(object NameOrAddress, rdoDefaultFolders FolderType);
    }
}
