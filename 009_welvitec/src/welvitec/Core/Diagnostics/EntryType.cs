namespace welvitec.Core.Diagnostics
{
	/// <summary>
	/// Values start at 1, so a default zero EntryType matches no member.
	/// </summary>
	public enum EntryType
	{
		Critical = 1,
		Error = 2,
		Warning = 3,
		Info = 4,
		Verbose = 5,

		Start = 6,
		Stop = 7
	}
}
