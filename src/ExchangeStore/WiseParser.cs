using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Autodesk.ExchangeStore
{
    /// <summary>
    /// Main interface to this utility class.  Defines the target application by its parameters and then
    /// provides a list of packages installed which match the parameters provided.
    /// </summary>
    public abstract class PackageContentsParser
    {
        /// <summary>
        /// Filters all packages available on this system using the parameters provided
        /// </summary>
        /// <param name="runtimeFilter">The parameters used to filter the package base</param>
        /// <returns>A list of all packages matching the filter</returns>
        public abstract List<Package> FindPackagesMatching(RunTimeInfo runtimeFilter);

        /// <summary>
        /// For those packages which are installed using the MSI only approach, this method provides
        /// the folder search path used by the application's launcher during start... per user.
        /// </summary>
        public static string GetDedicatedCurrUserFolder()
        {
            return getFolder(Environment.SpecialFolder.ApplicationData, @"Autodesk\ApplicationPlugins");
        }

        /// <summary>
        /// For those packages which are installed using the MSI only approach, this method provides
        /// the folder search path used by the application's launcher during start... machine wide.
        /// </summary>
        public static string GetDedicatedAllUserFolder()
        {
            return getFolder(Environment.SpecialFolder.CommonApplicationData, @"Autodesk\ApplicationPlugins");
        }

        /// <summary>
        /// For those packages which can be installed in the same folder as the application's \Program Files
        /// assets.  This method provides the appropriate folder search path used by the system during package
        /// installation or the application's launcher during start... machine wide.
        /// </summary>
        public static string GetProgramFilesFolder()
        {
            return getFolder(Environment.SpecialFolder.ProgramFiles, @"Autodesk\ApplicationPlugins");
        }

        /// <summary>
        /// The combined path is not checked for existence.
        /// </summary>
        private static string getFolder(Environment.SpecialFolder root, string subFolder)
        {
            return Path.Combine(Environment.GetFolderPath(root), subFolder);
        }
    }

    /// <summary>
    /// Finds the installed packages by reading the PackageContents.xml of each package folder.
    /// </summary>
    public class WiseParser : PackageContentsParser
    {
        /// <summary>
        /// Scans Program Files, then all users, then the current user, and keeps that order in the
        /// result. A package folder of the same name under several roots is returned once per root.
        /// A package is left out if its manifest cannot be loaded or if it has no entries in any
        /// fitting component.
        /// </summary>
        public override List<Package> FindPackagesMatching(RunTimeInfo runtimeFilter)
        {
            List<Package> packages = new List<Package>();
            string[] folders = { GetProgramFilesFolder(), GetDedicatedAllUserFolder(), GetDedicatedCurrUserFolder() };

            foreach (string folder in folders)
            {
                if (!Directory.Exists(folder))
                {
                    continue;
                }

                foreach (string packageFolder in Directory.GetDirectories(folder))
                {
                    string manifest = Path.Combine(packageFolder, "PackageContents.xml");
                    if (!File.Exists(manifest))
                    {
                        continue;
                    }

                    XDocument document;
                    try
                    {
                        document = XDocument.Load(manifest);
                    }
                    catch (Exception e) when (e is XmlException || e is IOException || e is UnauthorizedAccessException)
                    {
                        continue; // An unreadable manifest leaves out its package only.
                    }

                    Package package = readPackage(packageFolder, document.Root, runtimeFilter);
                    // This is also true when no component fitted the filter, because All over an
                    // empty list is true.
                    if (!package.Empty)
                    {
                        packages.Add(package);
                    }
                }
            }

            return packages;
        }

        /// <summary>
        /// Missing attributes become null. ID is taken from the folder name, not from the manifest.
        /// Components whose requirements do not fit the filter are skipped and never stored.
        /// </summary>
        private static Package readPackage(string packageFolder, XElement root, RunTimeInfo runtimeFilter)
        {
            Package package = new Package(packageFolder);
            package.ID = Path.GetFileName(packageFolder);
            package.Name = (string)root.Attribute("Name");
            package.Description = (string)root.Attribute("Description");
            package.Author = (string)root.Attribute("Author");
            package.Version = (string)root.Attribute("AppVersion");
            package.ProductCode = (string)root.Attribute("ProductCode");
            package.UpgradeCode = (string)root.Attribute("UpgradeCode");
            package.AppNamespace = (string)root.Attribute("AppNameSpace");
            package.IconPath = fullPath(packageFolder, (string)root.Attribute("Icon"));
            package.LocalHelpPath = fullPath(packageFolder, (string)root.Attribute("HelpFile"));

            foreach (XElement components in root.Elements("Components"))
            {
                // A Components element without RuntimeRequirements gets all-null requirements.
                // These fit any OS and platform and set no series bounds, so only the host version
                // must parse.
                XElement requirements = components.Element("RuntimeRequirements");
                RunTimeInfo info = new RunTimeInfo((string)requirements?.Attribute("Platform"),
                    (string)requirements?.Attribute("OS"), (string)requirements?.Attribute("SeriesMin"),
                    (string)requirements?.Attribute("SeriesMax"));
                if (!fits(info, runtimeFilter))
                {
                    continue;
                }

                List<ComponentEntry> entries = new List<ComponentEntry>();
                foreach (XElement element in components.Elements("ComponentEntry"))
                {
                    ComponentEntry entry = new ComponentEntry();
                    entry.AppName = (string)element.Attribute("AppName");
                    entry.ModuleName = fullPath(packageFolder, (string)element.Attribute("ModuleName"));
                    entries.Add(entry);
                }
                package.Components.Add(new Component(info, entries));
            }

            return package;
        }

        /// <summary>
        /// A null OS or Platform in the manifest accepts anything. Otherwise the filter's value
        /// must equal one of the '|'-separated entries exactly, including case and spaces, and a
        /// null filter value never matches.
        /// </summary>
        private static bool fits(RunTimeInfo info, RunTimeInfo runtimeFilter)
        {
            return (info.OS == null || info.containsOS(runtimeFilter.OS))
                && (info.Platform == null || info.containsPlatform(runtimeFilter.Platform))
                && VersionInfo.CheckInRange(runtimeFilter.SeriesMin, info.SeriesMin, info.SeriesMax);
        }

        /// <summary>
        /// Null or empty paths are returned unchanged. Relative paths resolve against the package
        /// folder, rooted paths stay as given, and ".." segments are collapsed.
        /// </summary>
        private static string fullPath(string packageFolder, string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return path;
            }

            return Path.GetFullPath(Path.Combine(packageFolder, path));
        }
    }

    /// <summary>
    /// Runtime requirements as defined in the package Manifest.
    /// </summary>
    public class RunTimeInfo
    {
        private string m_platform;
        private string m_os;
        private string m_seriesMin;
        private string m_seriesMax;

        public RunTimeInfo(string platform, string os, string seriesMin, string seriesMax)
        {
            m_platform = platform;
            m_os = os;
            m_seriesMin = seriesMin;
            m_seriesMax = seriesMax;
        }

        public string Platform
        {
            get { return m_platform; }
        }
        public string OS
        {
            get { return m_os; }
        }
        public string SeriesMin
        {
            get { return m_seriesMin; }
        }
        public string SeriesMax
        {
            get { return m_seriesMax; }
        }

        internal bool containsOS(string os)
        {
            return (split(m_os).Contains(os));
        }

        internal bool containsPlatform(string platform)
        {
            return (split(m_platform).Contains(platform));
        }

        /// <summary>
        /// Empty entries are dropped, so "Win64||Win32" gives two entries, but entries are not
        /// trimmed. Callers check for null before calling, since null text cannot be split.
        /// </summary>
        private List<string> split(string text)
        {            
            char[] delims = { '|' };
            string[] strings = text.Split(delims, StringSplitOptions.RemoveEmptyEntries);
            return new List<string>(strings);
        }
    }

    /// <summary>
    /// A file or a registry entry grouping with common runtime requirements
    /// </summary>
    public class Component
    {
        private RunTimeInfo m_info;
        private List<ComponentEntry> m_entryList;

        public Component(RunTimeInfo info, List<ComponentEntry> entryList)
        {
            m_info = info;
            m_entryList = entryList;
        }

        public RunTimeInfo RuntimeRequirement
        {
            get { return m_info; }
        }
        public List<ComponentEntry> ComponentEntryList
        {
            get { return m_entryList; }
        }
    }

    /// <summary>
    /// One ComponentEntry of a manifest: the module a host loads, and its application name.
    /// </summary>
    public class ComponentEntry
    {
        public string AppName;
        public string ModuleName;
    }

    /// <summary>
    /// Represents an installed software package.
    /// </summary>
    public class Package
    {
        public string ID;
        public string InstallPath;
        public string Name;
        public string Description;
        public string Author;
        public string Version;
        public string ProductCode;
        public string UpgradeCode;
        public string IconPath;
        public string LocalHelpPath;
        public string AppNamespace;
        public List<Component> Components = new List<Component>();

        public Package(string installPath)
        {
            InstallPath = installPath;
        }

        /// <summary>
        /// Do we have any payload components?
        /// </summary>
        public bool Empty
        {
            get
            {
                // Components with an empty entry list do not count, so a package made only of such
                // components is empty too.
                return (Components.All(comp => comp.ComponentEntryList.Any() == false));
            }
        }

        /// <summary>
        /// Get all of the ComponentEntries in this Package.
        /// </summary>
        /// <returns>list of all ComponentEntries in component order</returns>
        public List<ComponentEntry> ComponentEntries()
        {
            List<ComponentEntry> entries = new List<ComponentEntry>();

            foreach (var comp in Components)
            {
                foreach (var entry in comp.ComponentEntryList)
                {
                    entries.Add(entry);
                }
            }

            return entries;
        }

    }
}
