namespace welvitec.ECOPlatform.Core.Communication.Contracts.Common
{
    /// <summary>
    /// Stored in tContacts.UserProfileDisplay.
    /// </summary>
    public enum UserProfileType
    {
        New = 0,
        Company = 1
    }
}
