// Stand-in for Bluetooth Battery Monitor: see MonitorServer.cs.
using System;
using System.Threading;

namespace BatteryMonitor
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono BatteryMonitor.exe DEVICES.json");
                return 2;
            }
            int? port = MonitorServer.ReadPort();
            if (port == null)
            {
                Console.Error.WriteLine("The API server has no port in the registry: start the gadget in monitor mode first.");
                return 1;
            }
            using (var server = new MonitorServer(port.Value, args[0]))
            {
                server.Start();
                Console.WriteLine("Serving http://127.0.0.1:" + port + "/devices from " + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
