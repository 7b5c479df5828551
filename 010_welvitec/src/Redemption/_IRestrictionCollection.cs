/*
 * A restriction that holds others; Add creates a child of the given kind and returns it so that
 * its fields can be set.
 */
namespace Redemption
{
    using System;
    using System.Runtime.InteropServices;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    [Guid("919DF860-D321-4D02-AC3D-1C25EFAE551A")]
    [DefaultMember("_Item")]
    public interface _IRestrictionCollection : _IRestriction
    {
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        _Restriction Add([In] RestrictionKind Kind);
    }
}
