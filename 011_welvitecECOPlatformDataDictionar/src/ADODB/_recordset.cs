/*
 * Declares an embedded COM recordset interface that exposes only Open. Through type equivalence,
 * callers can open ADO recordsets without the full ADO interop assembly.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
namespace ADODB {
	// TLB's Guid
	[Guid("00000556-0000-0010-8000-00AA006D2EA4")]
	[TypeIdentifier]
	[DefaultMember("Fields")]
	[ComImport()]
	public interface _Recordset : Recordset21, Recordset20, Recordset15, _ADO {
		/// <summary>
		/// Every argument may be omitted, and each -1 default means unspecified.
		/// </summary>
		[DispId(1022)]
		void Open([In,MarshalAs(UnmanagedType.Struct),Optional] object Source, [In,MarshalAs(UnmanagedType.Struct),Optional] object ActiveConnection, [In] CursorTypeEnum CursorType = CursorTypeEnum.adOpenUnspecified, [In] LockTypeEnum LockType = LockTypeEnum.adLockUnspecified, [In] int Options = -1);
	}
}
