namespace welvitec.ECOPlatform.Core.Communication.Contracts.Common
{
    /// <summary>
    /// The order in which contacts are sorted: by first name, then last name, or the other way round.
    /// </summary>
    public enum PortalContactsSearchOrder
    {
        FirstLast,
        LastFirst
    }
}
