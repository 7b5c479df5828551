/*
 * ADO cursor type values, embedded for COM interop by type identifier.
 */
namespace ADODB{
using System;
using System.Runtime.InteropServices;
// TLB's Guid
[Guid("0000051B-0000-0010-8000-00AA006D2EA4")]
[TypeIdentifier("ef53050b-882e-4776-b643-eda472e8e3f2", "ADODB.CursorTypeEnum")]
public enum CursorTypeEnum
{
	/// <summary>
	/// Default for the CursorType argument of _Recordset.Open.
	/// </summary>
	adOpenUnspecified = -1,
	adOpenForwardOnly = 0,
	adOpenKeyset = 1,
	adOpenDynamic = 2,
	adOpenStatic = 3,
}
}
