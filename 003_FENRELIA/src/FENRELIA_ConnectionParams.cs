/*
 * Holds the address of a FENRELIA service and converts it to and from the text form; Parse and
 * ToString use the same five-field order, and the client connects with Host and BinPort only.
 */
using System;
using System.Globalization;

namespace FENRELIA
{
    //----------------------------------------------------
    // Where the FENRELIA service listens, in the text form host:port1:port2:port3:binPort
    public class FENRELIA_ConnectionParams
    {
        public FENRELIA_ConnectionParams(string host, int port1, int port2, int port3, int binPort)
        {
            Host = host;
            Port1 = port1;
            Port2 = port2;
            Port3 = port3;
            BinPort = binPort;
        }

        public string Host { get; private set; }
        public int Port1 { get; private set; }
        public int Port2 { get; private set; }
        public int Port3 { get; private set; }
        public int BinPort { get; private set; }

        public static FENRELIA_ConnectionParams Parse(string value)
        {
            // A null value yields no parts and so fails the count check below with a
            // FormatException; a host containing ':' also gives more than five parts and is
            // rejected.
            string[] parts = value == null ? new string[0] : value.Split(':');
            if (parts.Length != 5)
                throw new FormatException("Expected host:port1:port2:port3:binPort, got '" + value + "'.");
            int[] ports = new int[4];
            for (int i = 0; i < 4; i++)
            {
                // NumberStyles.None accepts digits only, so "-1" or " 80" fail, while any value
                // that fits in an int passes, e.g. "99999".
                if (!int.TryParse(parts[i + 1], NumberStyles.None, CultureInfo.InvariantCulture, out ports[i]))
                    throw new FormatException("'" + parts[i + 1] + "' is not a port number.");
            }
            return new FENRELIA_ConnectionParams(parts[0], ports[0], ports[1], ports[2], ports[3]);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}:{4}", Host, Port1, Port2, Port3, BinPort);
        }
    }
}
