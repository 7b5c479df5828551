/*
 * Describes a MAPI property restriction, which compares the property named by ulPropTag with
 * lpProp using the operator in relop.
 */
namespace Redemption
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    [Guid("3D177BA8-BF8C-45E2-8CA2-20ACA6269A68")]
    public interface IRestrictionProperty : _IRestriction
    {
        [DispId(10)]
        PropsRelop relop { get; [param: In] set; }
        [DispId(2)]
        int ulPropTag { get; [param: In] set; }
        [DispId(3)]
        object lpProp { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set; }
    }
}
