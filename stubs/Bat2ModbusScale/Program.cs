// The simulated gateway with BAT2 scales as a program (see README: "Simulated BAT2 Modbus scale").
using System;
using System.Linq;
using System.Net;
using System.Threading;

namespace Bat2ModbusScale
{
    public static class Program
    {
        /// <summary>
        /// Options: --address (127.0.0.1), --port (10001), --discovery-port (30718), --ascii (RTU
        /// otherwise), --scales 1,2 (slave addresses), --version 0x153, --birds SECONDS (each weighing
        /// scale weighs a bird that often, around its curve target or 2000 g).
        /// </summary>
        public static void Main(string[] args)
        {
            string Option(string name, string fallback)
            {
                var i = Array.IndexOf(args, name);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
            }

            var version = Convert.ToUInt16(Option("--version", "0x153"), 16);
            var scales = Option("--scales", "1").Split(',').Select(a => new Scale(byte.Parse(a), a, version)).ToArray();
            var framing = args.Contains("--ascii") ? Framing.Ascii : Framing.Rtu;
            using (var gateway = new Gateway(IPAddress.Parse(Option("--address", "127.0.0.1")), int.Parse(Option("--port", "10001")),
                int.Parse(Option("--discovery-port", "30718")), framing, scales))
            {
                Console.WriteLine($"Gateway on port {gateway.Port} ({framing}), discovery on {gateway.DiscoveryPort}, scales {string.Join(",", scales.Select(s => s.Address))}");
                var birds = int.Parse(Option("--birds", "0"));
                var random = new Random();
                while (true)
                {
                    Thread.Sleep(birds > 0 ? birds * 1000 : Timeout.Infinite);
                    foreach (var scale in scales.Where(s => s.IsWeighing))
                    {
                        var male = random.Next(2) == 0;
                        var target = scale.TodayTarget(male);
                        var grams = (target > 0 ? target : 2000) * (0.85 + 0.3 * random.NextDouble());
                        scale.Weigh((int)grams, male);
                    }
                }
            }
        }
    }
}
