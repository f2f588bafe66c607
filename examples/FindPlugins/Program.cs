/*
 * Turns three command-line arguments into a RunTimeInfo filter and asks WiseParser for the
 * packages that match it. Each package prints its name, version and install path, with its
 * component entries indented beneath.
 */
using System;
using Autodesk.ExchangeStore;

namespace FindPlugins
{
    /// <summary>
    /// Lists the installed packages that load in the application given as: platform OS series.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // A wrong argument count returns exit code 2. The usage line goes to standard error,
            // so standard output holds only results.
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: FindPlugins PLATFORM OS SERIES   (e.g. NAVMAN Win64 Nw21)");
                return 2;
            }

            RunTimeInfo filter = new RunTimeInfo(args[0], args[1], args[2], null);
            foreach (Package package in new WiseParser().FindPackagesMatching(filter))
            {
                Console.WriteLine(package.Name + " " + package.Version + " " + package.InstallPath);
                foreach (ComponentEntry entry in package.ComponentEntries())
                {
                    Console.WriteLine("    " + entry.AppName + " " + entry.ModuleName);
                }
            }

            return 0;
        }
    }
}
