using System.Runtime.InteropServices;

namespace welvitec.ConfigurationTool.BusyPortsManagement
{
    /// <summary>
    /// Entry in the UDP listener table can also have the id of the process that owns the endpoint.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MIB_UDPROW_OWNER_MODULE
    {
        /// <summary>
        /// Local IP address of this endpoint. A value of zero is only valid on computers with
        /// multiple network interface cards (NICs) that are using the weak host model, which is
        /// the default configuration for the IP stack. When zero, a listening socket accepts
        /// connection requests directed to any IP address assigned to the internet interface.
        /// </summary>
        public uint dwLocalAddr;

        /// <summary>
        /// Local port for this endpoint. A value of zero indicates that a UDP endpoint can accept
        /// a packet on any port and the system will assign a port when a packet is transmitted.
        /// </summary>
        public uint dwLocalPort;

        /// <summary>
        /// Identifier of the process that issued the call to the bind function for the endpoint.
        /// </summary>
        public int dwOwningPid;

        /// <summary>
        /// Timestamp when the bind occurred. The timestamp is optional and should be ignored
        /// unless bit 1 of dwFlags. in the BOOL_TABLE_OWNER_MODULE set to TRUE.
        /// </summary>
        public SYSTEMTIME liCreateTimestamp;
    }
}
