// Host stand-in for the FENRELIA service ("Exchange Data Layer", see README, "Replacements and stand-ins"):
// the console program.
using System;
using System.Configuration;
using System.Diagnostics;
using System.Threading;
using ExchangeStandIn;

namespace FENRELIA.StandIn
{
    internal static class Program
    {
        /// <summary>
        /// Serves with the settings of the program's appSettings until Enter; without console input
        /// (stdin at its end) until the process is ended, e.g. by SIGTERM.
        /// </summary>
        private static void Main()
        {
            Trace.Listeners.Add(new ConsoleTraceListener());
            FenreliaStandInServer server = new FenreliaStandInServer(ConfigurationManager.AppSettings);
            server.Start();
            Console.WriteLine("FENRELIA stand-in serving [{0}] on {1}:{2}", Store.Directory, server.Host, server.BinPort);
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            server.Stop();
        }
    }
}
