/*
 * Declares a COM interop view of a Redemption RDO session with only logon and logoff calls. The
 * runtime supplies every method body and forwards each call to the COM object, so the interface
 * holds no state of its own.
 */
using System;
using Microsoft.Win32;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Redemption
{
    /// <summary>
    /// ComImport with this GUID binds the interface to the COM type, and TypeIdentifier lets it
    /// count as equivalent to the named type library interface.
    /// </summary>
    [ComImport, SuppressUnmanagedCodeSecurity, Guid("E54C5168-AA8C-405F-9C14-A4037302BD9D"),
     TypeIdentifier("27f5c821-ca81-43d3-87e6-4a054b7ebdab", "Redemption.RDO.IRDOSession2")]
    public interface IRDOSession
    {
        /// <summary>
        /// Each optional argument is marshalled as a VARIANT, and TypeLibFunc 0x40 marks the method
        /// as hidden.
        /// </summary>
        [DispId(4), TypeLibFunc(0x40), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Logon([In, Optional, MarshalAs(UnmanagedType.Struct)] object ProfileName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Password, [In, Optional, MarshalAs(UnmanagedType.Struct)] object ShowDialog, [In, Optional, MarshalAs(UnmanagedType.Struct)] object NewSession, [In, Optional, MarshalAs(UnmanagedType.Struct)] object ParentWindowHandle, [In, Optional, MarshalAs(UnmanagedType.Struct)] object NoMail);
        /// <summary>
        /// Both strings are marshalled as BSTRs.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LogonExchangeMailbox([In, MarshalAs(UnmanagedType.BStr)] string User, [In, MarshalAs(UnmanagedType.BStr)] string ServerName);
        [TypeLibFunc(0x40), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(18)]
        void Logoff();

    }
}
