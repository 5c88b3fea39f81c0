// The start: builds the boot scene and plays it from commands on standard input.
using System;
using System.Globalization;
using UnityEngine;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int seed;
            string seedText = Environment.GetEnvironmentVariable("GAME_SEED");
            // GAME_SEED is parsed with the invariant culture; if it is missing, empty or not a
            // whole number, the seed is 1.
            if (string.IsNullOrEmpty(seedText) || !int.TryParse(seedText, NumberStyles.Integer, CultureInfo.InvariantCulture, out seed))
            {
                seed = 1;
            }
            EngineHost.Reset(seed);
            // On quit the handler prints "quit", flushes and ends the process with code 0, so Run
            // does not return in that case.
            EngineHost.Quitting += () =>
            {
                Console.Out.WriteLine("quit");
                Console.Out.Flush();
                Environment.Exit(0);
            };
            // The scene is built only after the host is reset and the quit handler is attached.
            SceneBuilder.Build();
            new Player(Console.Out).Run(Console.In);
            Console.Out.Flush();
            return 0;
        }
    }
}
