// Stand-in for the update server: serves a folder of update channels on the loopback address
// until Enter is pressed. Usage: TalbeRia.UpdateServer.exe <folder> [port]
using System;

namespace TalbeRia.UpdateServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: TalbeRia.UpdateServer.exe <folder> [port]");
                return 1;
            }

            using (var server = new UpdateServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine($"Serving {args[0]} at {server.Address}");
                Console.WriteLine("Set the program's UpdateAddress setting to this address. Press Enter to stop.");
                Console.ReadLine();
            }

            return 0;
        }
    }
}
