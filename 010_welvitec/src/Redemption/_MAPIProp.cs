namespace Redemption
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Base for mail and store objects, giving property-tag access and Save.
    /// </summary>
    [Guid("CF7DE094-FF99-4700-B9EF-258A1D23B798")]
    public interface _MAPIProp
    {
        /// <summary>
        /// Exposed to C# as the default indexer; both key and value are VARIANTs, so tag format is
        /// checked by the library.
        /// </summary>
        [DispId(3)]
        object this[[MarshalAs(UnmanagedType.Struct), In] object PropTag] { [param: MarshalAs(UnmanagedType.Struct), In] set; [return: MarshalAs(UnmanagedType.Struct)] get; }
        /// <summary>
        /// Writes made through Fields or setters may not persist until Save is called.
        /// </summary>
        [DispId(6)]
        void Save();
        /// <summary>
        /// The same property bag as the indexer, in the accessor form callers of an imported type
        /// library use.
        /// </summary>
        object get_Fields(object PropTag);
        void set_Fields(object PropTag, object Value);
        /// <summary>
        /// Id of a named property (a number or a string in the property set), shifted into the high
        /// 16 bits; OR the type in to get the tag.
        /// </summary>
        int GetIDsFromNames(string PropSetGuid, object IdOrName);
    }
}
