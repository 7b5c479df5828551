/*
 * Holds the name and credential of a BlackBerry MDS login, which is kept in
 * `BlackberryServerConnector.MDSIdentity`; both are stored as given.
 */
namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>The login of a BlackBerry MDS server.</summary>
    public class BlackberryServerMdsIdentity
    {
        public BlackberryServerMdsIdentity(string name, string credential)
        {
            Name = name;
            Credential = credential;
        }

        public string Name { get; set; }
        public string Credential { get; set; }
    }
}
