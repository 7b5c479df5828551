/*
 * ADO lock type values, embedded for COM interop by type identifier.
 */
namespace ADODB{
using System;
using System.Runtime.InteropServices;
// TLB's Guid
[Guid("0000051D-0000-0010-8000-00AA006D2EA4")]
[TypeIdentifier("ef53050b-882e-4776-b643-eda472e8e3f2", "ADODB.LockTypeEnum")]
public enum LockTypeEnum
{
	/// <summary>
	/// Default for the LockType argument of _Recordset.Open; no member has the value 0.
	/// </summary>
	adLockUnspecified = -1,
	adLockReadOnly = 1,
	adLockPessimistic = 2,
	adLockOptimistic = 3,
	adLockBatchOptimistic = 4,
}
}
