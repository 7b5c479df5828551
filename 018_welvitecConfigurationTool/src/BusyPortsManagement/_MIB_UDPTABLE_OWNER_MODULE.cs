namespace welvitec.ConfigurationTool.BusyPortsManagement
{
    /// <summary>
    /// Table of UDP listener entries, each with the process that owns the endpoint.
    /// </summary>
    public struct _MIB_UDPTABLE_OWNER_MODULE
    {
        /// <summary>
        /// Number of entries
        /// </summary>
        public uint dwNumEntries;

        /// <summary>
        /// Array of local Port values for this endpoint
        /// </summary>
        public MIB_UDPROW_OWNER_MODULE[] table;
    }
}
