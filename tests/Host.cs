/*
 * Base for the test classes: its static constructor loads both plug-ins once and keeps their
 * start-up console output in StartLog, and Capture collects what any action prints. Parallel tests
 * are off because Capture swaps the process-wide Console.Out.
 */
using System;
using System.IO;
using BepInEx.Bootstrap;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Loads both plug-ins once through the Chainloader, as the program does, keeping what they logged.
    public abstract class Host
    {
        protected static readonly string StartLog;

        static Host()
        {
            StartLog = Capture(() => Chainloader.LoadPlugins(Path.Combine(AppContext.BaseDirectory, "TBWJapanese.dll"), Path.Combine(AppContext.BaseDirectory, "TBWJapaneseUIFix.dll")));
        }

        protected static string Capture(Action action)
        {
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            // finally puts the console back even when the action throws.
            try { action(); }
            finally { Console.SetOut(console); }
            return log.ToString();
        }
    }
}
