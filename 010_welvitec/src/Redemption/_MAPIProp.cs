namespace Redemption
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Base for mail and store objects, giving property-tag access and Save.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("CF7DE094-FF99-4700-B9EF-258A1D23B798")]
    public interface _MAPIProp
    {
        /// <summary>
        /// Exposed to C# as the Fields indexer; both key and value are VARIANTs, so tag format is
        /// checked by the library.
        /// </summary>
        [IndexerName("Fields")]
        [DispId(3)]
        object this[[MarshalAs(UnmanagedType.Struct), In] object PropTag] { [param: MarshalAs(UnmanagedType.Struct), In] set; [return: MarshalAs(UnmanagedType.Struct)] get; }
        /// <summary>
        /// Writes made through Fields or setters may not persist until Save is called.
        /// </summary>
        [DispId(6)]
        void Save();
    }
}
