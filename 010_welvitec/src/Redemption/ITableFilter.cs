/*
 * Filters a MAPI table. SetKind starts a restriction of the given kind and returns it to be filled
 * in, and FindFirst and FindNext search with it, forward unless told otherwise.
 */
namespace Redemption
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    [Guid("0B8EDB8D-4575-4942-9C34-55591E415909")]
    public interface ITableFilter
    {
        [DispId(1)]
        void Clear();
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        _Restriction SetKind([In] RestrictionKind Kind);
        [DispId(5)]
        bool FindFirst([Optional, In, DefaultParameterValue(true)] bool Forward);
        [DispId(7)]
        bool FindNext([Optional, In, DefaultParameterValue(true)] bool Forward);
    }
}
