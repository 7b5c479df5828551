/*
 * Numbers log entry kinds from 1 to 19. No member is 0, so default(EntryType) matches no named
 * value.
 */
namespace welvitec.Core.Diagnostics
{
	public enum EntryType
	{
		Critical = 1,
		Error = 2,
		Warning = 3,
		Information = 4,
		Verbose = 5,

		Start = 6,
		Stop = 7,

		Debug = 8,
		Detailed = 9,
		Trivial = 10,
		FunctionCallParameters = 11,
		Failure = 12,
		Alert = 13,
		Instrumentation = 14,
		SuccessAudit = 15,
		Warning30 = 16,
		Message40 = 17,
		Warning_Error = 18,
		Warning_Information = 19
	}
}
