/*
 * Declares a message's COM surface on top of the _MAPIProp property bag. It covers body text in
 * plain, HTML and RTF forms, sending and deleting, attachments and recipients, and identity and
 * metadata such as entry ID, store, times and size.
 */
namespace Redemption
{
    using System;
    using System.Runtime.InteropServices;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Subject has DispId 0 and is named by DefaultMember, so it is the value a late-bound caller
    /// gets when it uses the object itself.
    /// </summary>
    [Guid("D85047E0-7767-4D48-86B6-28BDB5728ABB")]
    [DefaultMember("Subject")]
    public interface IRDOMail : _MAPIProp
    {
        [DispId(0)]
        string Subject { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr), In] set; }
        [DispId(11)]
        string Body { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr), In] set; }
        /// <summary>
        /// BodyFormat is a plain integer, not an enum, so no range is enforced on the managed side.
        /// </summary>
        [DispId(12)]
        int BodyFormat { get; [param: In] set; }
        [DispId(0x1a)]
        string HTMLBody { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr), In] set; }
        [DispId(0x29)]
        DateTime ReceivedTime { get; [param: In] set; }
        [DispId(0x3f)]
        bool Submitted { get; }
        [DispId(0x45)]
        string RTFBody { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr), In] set; }
        [DispId(70)]
        void Send();
        [DispId(0x49)]
        RDOAttachments Attachments { [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// DeleteFlags is an optional VARIANT and may be left out.
        /// </summary>
        [DispId(0x37)]
        void Delete([In, Optional, MarshalAs(UnmanagedType.Struct)] object DeleteFlags);
        [DispId(0x4d)]
        RDORecipients Recipients { [return: MarshalAs(UnmanagedType.Interface)] get; [param: MarshalAs(UnmanagedType.Interface), In] set; }
        /// <summary>
        /// Hex string of PR_ENTRYID.
        /// </summary>
        string EntryID { get; }
        RDOStore Store { get; }
        string MessageClass { get; set; }
        DateTime CreationTime { get; }
        DateTime LastModificationTime { get; }
        int Importance { get; set; }
        int Sensitivity { get; set; }
        int Size { get; }
    }
}
