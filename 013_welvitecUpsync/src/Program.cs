using System.ServiceProcess;

namespace welvitec.Upsync
{
    static class Program
    {
        /// <summary>
        /// The service host (the Windows service manager, or mono-service) runs the service.
        /// </summary>
        static void Main()
        {
            ServiceBase.Run( new UpsyncService() );
        }
    }
}
