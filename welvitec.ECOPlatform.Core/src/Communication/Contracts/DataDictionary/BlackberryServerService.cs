/*
 * Describes one service of a BlackBerry server, an element of `BlackberryServerConnector.Servers`,
 * together with its contacts, each of which also names its service. The constructor stores each
 * argument unchanged, including the caller's contacts array.
 */
namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>A service of a BlackBerry server and its contacts.</summary>
    public class BlackberryServerService
    {
        public BlackberryServerService(string serviceName, string machineName, string srPid, string version, BlackberryContact[] contacts)
        {
            ServiceName = serviceName;
            MachineName = machineName;
            SRPid = srPid;
            Version = version;
            Contacts = contacts;
        }

        public string ServiceName { get; set; }
        public string MachineName { get; set; }
        public string SRPid { get; set; }
        public string Version { get; set; }
        public BlackberryContact[] Contacts { get; set; }
    }
}
