// Host stand-in of the Alrorix upload web service (see README, "Replacements and stand-ins").
using System;

namespace AlrorixWebService
{
    public static class Program
    {
        /// <summary>mono AlrorixWebService.exe --port 18100 [--login L --password P --org O] [--fields AlroRixFields.txt]</summary>
        public static int Main(string[] args)
        {
            AlrorixServer server = new AlrorixServer();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": server.Port = int.Parse(args[i + 1]); break;
                    case "--login": server.Login = args[i + 1]; break;
                    case "--password": server.Password = args[i + 1]; break;
                    case "--org": server.OrgName = args[i + 1]; break;
                    case "--fields": server.FieldsFile = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }
            server.Log = Console.Out;
            server.Start();
            Console.WriteLine("Alrorix stand-in listening on http://127.0.0.1:{0}/WebServices3", server.Port);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }
    }
}
