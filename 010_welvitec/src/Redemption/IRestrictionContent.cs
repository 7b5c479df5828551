/*
 * Describes a MAPI content restriction: a property tag, the value to look for, and the fuzzy level
 * that controls how the strings are matched.
 */
namespace Redemption
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    [Guid("AA6CCB5D-0F97-4A37-A077-8B49FB5BC60D")]
    public interface IRestrictionContent : _IRestriction
    {
        [DispId(10)]
        ContentFuzzyLevel ulFuzzyLevel { get; [param: In] set; }
        [DispId(2)]
        int ulPropTag { get; [param: In] set; }
        [DispId(3)]
        object lpProp { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set; }
    }
}
