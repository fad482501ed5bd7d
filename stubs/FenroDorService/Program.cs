// Starts the stand-in for the chat service (Service.cs) from the command line:
//   FenroDorService.exe [port] [email:password:name ...] [--upgrade version setupfile]
// Port 0 or none takes a free one; point the client's site URL at the URL it prints.
// --upgrade offers that version to the upgrade check, with the setup file served from here.
using System;
using System.Threading;

namespace FenroDorService
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            Service lobjService = new Service(args.Length > 0 ? int.Parse(args[0]) : 0);
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "--upgrade" && i + 2 < args.Length)
                {
                    lobjService.OfferUpgrade(args[i + 1], args[i + 2]);
                    Console.WriteLine("Upgrade " + lobjService.UpgradeVersion + ": " + lobjService.UpgradeURL + " (CRC " + lobjService.UpgradeCRC + ")");
                    i += 2;
                    continue;
                }
                string[] larrUser = args[i].Split(new[] { ':' }, 3);
                Console.WriteLine("User " + lobjService.AddUser(larrUser[0], larrUser[1], larrUser.Length > 2 ? larrUser[2] : larrUser[0]) + ": " + larrUser[0]);
            }
            Console.WriteLine("Listening on " + lobjService.URL + " (Enter stops)");
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            lobjService.Dispose();
        }
    }
}
