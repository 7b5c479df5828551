/*
 * Relational operators for property restrictions; they are MAPI's RELOP numbers and cross COM
 * unchanged, so they must keep these values.
 */
namespace Redemption
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("A6474D44-B18C-4A43-9A40-81C9BE0EB8C6")]
    public enum PropsRelop
    {
        RELOP_EQ = 4,
        RELOP_GE = 3,
        RELOP_GT = 2,
        RELOP_LE = 1,
        RELOP_LT = 0,
        RELOP_MEMBER_OF_DL = 100,
        RELOP_NE = 5,
        RELOP_RE = 6
    }
}
