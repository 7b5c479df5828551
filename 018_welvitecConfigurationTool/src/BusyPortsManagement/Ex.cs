using System;
using System.Net;

namespace welvitec.ConfigurationTool.BusyPortsManagement
{
    /// <summary>
    /// Managed-side forms of the IP Helper connection tables. They hold IPEndPoint objects, arrays
    /// and strings, so they are filled in after native data is read and cannot be marshalled
    /// directly.
    /// </summary>
    public struct MIB_TCPTABLE_OWNER_PID
    {
        // Number of entries in the table
        public int dwNumEntries;
        /// <summary>
        /// Expected to hold dwNumEntries rows, though nothing here enforces that.
        /// </summary>
        public MIB_TCPROW_OWNER_PID[] table;
    }

    public struct MIB_TCPROW_OWNER_PID
    {
        public int dwState;                     // MIB_TCP_STATE enum value
        public IPEndPoint Local;                // addresses and ports for the TCP connection
        public IPEndPoint Remote;               // as above not valid if the entry's state is set to MIB_TCP_STATE_LISTEN
        public int dwOwningPid;                 // the owning process id
        // Extra fields
        public string State;                    // the enum converted to a string
        public string ProcessName;              // the owning process name
    }

    public struct MIB_TCPTABLE_OWNER_MODULE
    {
        // Number of entries in the table
        public uint dwNumEntries;
        public MIB_TCPROW_OWNER_MODULE[] table;
    }

    /// <summary>
    /// The owning-module form of a TCP row, carrying a creation timestamp and module info.
    /// </summary>
    public struct MIB_TCPROW_OWNER_MODULE
    {
        /// <summary>
        /// Native rows carry this many 64-bit owning-module entries. The array below is meant to be
        /// sized to match.
        /// </summary>
        public const int TCPIP_OWNING_MODULE_SIZE = 16;

        public uint dwState;                                    // MIB_TCP_STATE enum value
        public IPEndPoint Local;                                // addresses and ports for the TCP connection
        public IPEndPoint Remote;                               // as above not valid if the entry's state is set to MIB_TCP_STATE_LISTEN
        public uint dwOwningPid;                                // the owning process id

        public uint liCreateTimestamp;
        public ulong[] OwningModuleInfo;                        // the modules that are responsible for the connection entry
    }

    public struct MIB_TCPTABLE
    {
        public int dwNumEntries;        // number of entries in the table
        public MIB_TCPROW[] table;
    }

    /// <summary>
    /// A basic TCP row without owner process information.
    /// </summary>
    public struct MIB_TCPROW
    {
        public string StrgState;        // string value of dwState
        public int iState;              // MIB_TCP_STATE enum value
        public IPEndPoint Local;        // local port + local address
        public IPEndPoint Remote;       // remote port + remote address
    }

    public struct MIB_EXTCPTABLE
    {
        public int dwNumEntries;        // number of entries in the table
        public MIB_EXTCPROW[] table;
    }

    /// <summary>
    /// A TCP row extended with the owning process id and name.
    /// </summary>
    public struct MIB_EXTCPROW
    {
        public string StrgState;        // string value of dwState
        public int iState;              // MIB_TCP_STATE enum value
        public IPEndPoint Local;        // local port + local address
        public IPEndPoint Remote;       // remote port + remote address
        public int dwProcessId;         // process associated with the connection
        public string ProcessName;      // name of the process
    }

    public struct MIB_UDPTABLE_OWNER_PID
    {
        public int dwNumEntries;                // number of entries in the table
        public MIB_UDPROW_OWNER_PID[] table;
    }

    public struct MIB_UDPROW_OWNER_PID
    {
        public IPEndPoint Local;        // local port + local address
        public int dwOwningPid;         // owning process
        public string ProcessName;      // name of the process
    }

    /// <summary>
    /// Counters for UDP traffic.
    /// </summary>
    public struct MIB_UDPSTATS
    {
        public int dwInDatagrams;
        public int dwNoPorts;
        public int dwInErrors;
        public int dwOutDatagrams;
        public int dwNumAddrs;
    }

    /// <summary>
    /// Counters for TCP traffic and connections.
    /// </summary>
    public struct MIB_TCPSTATS
    {
        public int dwRtoAlgorithm;
        public int dwRtoMin;
        public int dwRtoMax;
        public int dwMaxConn;
        public int dwActiveOpens;
        public int dwPassiveOpens;
        public int dwAttemptFails;
        public int dwEstabResets;
        public int dwCurrEstab;
        public int dwInSegs;
        public int dwOutSegs;
        public int dwRetransSegs;
        public int dwInErrs;
        public int dwOutRsts;
        public int dwNumConns;
    };

    public struct MIB_UDPTABLE
    {
        public int dwNumEntries;        // number of entries in the table
        public MIB_UDPROW[] table;
    }

    public struct MIB_EXUDPTABLE
    {
        public int dwNumEntries;        // number of entries in the table
        public MIB_EXUDPROW[] table;
    }

    public struct MIB_UDPROW
    {
        public IPEndPoint Local;        // local port + local address
    }

    public struct MIB_EXUDPROW
    {
        public IPEndPoint Local;        // local port + local address
        public int dwProcessId;         // owning process
        public string ProcessName;      // name of the process
    }

    public struct MIB_UDPROW_OWNER_MODULE
    {
        public IPEndPoint Local;

        public uint dwOwningPid;

        public Int64 liCreateTimestamp;

        public ulong[] OwningModuleInfo;
    }

    /// <summary>
    /// Byte-sized tag for which protocol a row or query concerns. None is 0.
    /// </summary>
    public enum Protocol : byte
    {
        None = 0,
        TCP = 1,
        UDP = 2,
    };

    /// <summary>
    /// The members are sequential from 0 in the same order as the native TCP_TABLE_CLASS, so the
    /// numeric value can be passed to the API. Reordering them would select a different table.
    /// </summary>
    public enum TCP_TABLE_CLASS : int
    {
        TCP_TABLE_BASIC_LISTENER = 0,
        TCP_TABLE_BASIC_CONNECTIONS,
        TCP_TABLE_BASIC_ALL,
        TCP_TABLE_OWNER_PID_LISTENER,
        TCP_TABLE_OWNER_PID_CONNECTIONS,
        TCP_TABLE_OWNER_PID_ALL,
        TCP_TABLE_OWNER_MODULE_LISTENER,
        TCP_TABLE_OWNER_MODULE_CONNECTIONS,
        TCP_TABLE_OWNER_MODULE_ALL,
    };

    /// <summary>
    /// Sequential from 0 to match the native UDP_TABLE_CLASS values.
    /// </summary>
    public enum UDP_TABLE_CLASS : int
    {
        UDP_TABLE_BASIC,
        UDP_TABLE_OWNER_PID,
        UDP_TABLE_OWNER_MODULE,
    };
}
