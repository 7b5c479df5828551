using System.ServiceProcess;

namespace AlrorixImport
{
    static class Program
    {
        /// <summary>
        /// The service's entry point; on Linux it runs under mono-service.
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new AlrorixImport());
        }
    }
}
