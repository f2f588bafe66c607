/*
 * Tests that WiseParser.FindPackagesMatching reads each PackageContents.xml under the current
 * user's package folder. It should keep only packages with components whose runtime requirements
 * fit the given platform, OS and series. The test first points XDG_CONFIG_HOME at a fresh
 * temporary directory, then asks for that folder, so it writes and reads only its own packages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Autodesk.ExchangeStore.Tests
{
    public class WiseParserTests
    {
        [Fact]
        public void FindPackagesMatchingReturnsTheComponentsThatFit()
        {
            string configHome = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(configHome);
            // The old value is saved so the finally block can restore it. If it was null,
            // restoring removes the variable again.
            string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            try
            {
                string folder = PackageContentsParser.GetDedicatedCurrUserFolder();
                // Fits has three component sets. The first matches NAVMAN, Win64 and Nw21.1. Later
                // needs Nw22. Any has only the upper bound Nw21.
                string fits = writePackage(folder, "Fits",
                    components("OS=\"Win32|Win64\" Platform=\"NAVMAN|NAVSIM\" SeriesMin=\"Nw20\" SeriesMax=\"Nw21\"", "Tool")
                    + components("SeriesMin=\"Nw22\"", "Later")
                    + components("SeriesMax=\"Nw21\"", "Any"));
                // Each of these packages fails on exactly one requirement: OS, platform, or a
                // series ending at Nw20.9.
                writePackage(folder, "OtherOS", components("OS=\"Win32\"", "OtherOS"));
                writePackage(folder, "OtherPlatform", components("Platform=\"NAVSIM\"", "OtherPlatform"));
                writePackage(folder, "OtherSeries", components("SeriesMin=\"Nw19\" SeriesMax=\"Nw20.9\"", "OtherSeries"));
                // A folder without a manifest and one with truncated XML must be passed over
                // without stopping the search, since only Fits is expected.
                Directory.CreateDirectory(Path.Combine(folder, "NoManifest"));
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "Broken")).FullName, "PackageContents.xml"), "<ApplicationPackage");

                List<Package> packages = new WiseParser().FindPackagesMatching(new RunTimeInfo("NAVMAN", "Win64", "Nw21.1", null));

                Package package = Assert.Single(packages);
                Assert.Equal("Fits", package.ID);
                Assert.Equal("Fits", package.Name);
                Assert.Equal("1.2.0", package.Version);
                Assert.Equal("{PRODUCT}", package.ProductCode);
                Assert.Equal("Vendor.Fits", package.AppNamespace);
                // The ./Contents/ prefix in HelpFile and ModuleName resolves against the package
                // folder.
                Assert.Equal(Path.Combine(fits, "Contents", "Help.html"), package.LocalHelpPath);
                List<ComponentEntry> entries = package.ComponentEntries();
                // Only Tool and Any survive, in manifest order; Later is dropped.
                Assert.Equal(new[] { "Tool", "Any" }, entries.ConvertAll(entry => entry.AppName));
                Assert.Equal(Path.Combine(fits, "Contents", "Tool.dll"), entries[0].ModuleName);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
                Directory.Delete(configHome, true);
            }
        }

        /// <summary>
        /// Requirements are spliced in as raw attribute text, and the module path is relative to
        /// the package folder.
        /// </summary>
        private static string components(string requirements, string appName)
        {
            return "<Components><RuntimeRequirements " + requirements + " />"
                + "<ComponentEntry AppName=\"" + appName + "\" ModuleName=\"./Contents/" + appName + ".dll\" /></Components>";
        }

        private static string writePackage(string folder, string name, string components)
        {
            string packageFolder = Path.Combine(folder, name);
            Directory.CreateDirectory(packageFolder);
            File.WriteAllText(Path.Combine(packageFolder, "PackageContents.xml"),
                "<ApplicationPackage Name=\"" + name + "\" AppVersion=\"1.2.0\" ProductCode=\"{PRODUCT}\""
                + " AppNameSpace=\"Vendor." + name + "\" HelpFile=\"./Contents/Help.html\">" + components + "</ApplicationPackage>");
            return packageFolder;
        }
    }
}
