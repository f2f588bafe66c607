/*
 * Parses version strings made of the prefix Nw and up to three dot-separated numbers into one
 * 64-bit value, so versions compare as plain integers, and checks a version against optional
 * series bounds. The constructor packs the parts into bits and leaves the value zero on any
 * malformed input. CheckInRange builds one instance per string and compares their Value, padding
 * missing parts of the maximum with all-ones so a short upper bound covers every later release.
 */
using System;

namespace Autodesk.ExchangeStore
{
    /// <summary>
    /// Version numbers expressed as a 2 char prefix followed by up to three '.' delimited parts:
    /// version, release and micro release.
    /// </summary>
    class VersionInfo
    {
        /// <summary>
        /// Packed version; zero means unparsed or invalid.
        /// </summary>
        private ulong m_value;

        static public bool CheckInRange(string currentVersion, string seriesMin, string seriesMax)
        {
            VersionInfo currentVersionInfo = new VersionInfo(currentVersion);
            if (!currentVersionInfo.IsValid)
            {
                return false;
            }

            // An empty bound leaves that side open.
            if (!String.IsNullOrEmpty(seriesMin))
            {
                VersionInfo seriesMinInfo = new VersionInfo(seriesMin);
                if (!seriesMinInfo.IsValid)
                {
                    return false;
                }

                if (currentVersionInfo.Value < seriesMinInfo.Value)
                {
                    return false;
                }
            }

            if (!String.IsNullOrEmpty(seriesMax))
            {
                // Built with seriesMax so that, for example, a bound of Nw5 reaches
                // Nw5.65535.4294967295 and admits Nw5.3.7.
                VersionInfo seriesMaxInfo = new VersionInfo(seriesMax, true);
                if (!seriesMaxInfo.IsValid)
                {
                    return false;
                }

                if (currentVersionInfo.Value > seriesMaxInfo.Value)
                {
                    return false;
                }
            }

            return true;
        }

        public VersionInfo(string version, bool seriesMax = false)
        {
            if (String.IsNullOrEmpty(version))
            {
                return;
            }

            version = version.Trim();
            if (String.IsNullOrEmpty(version))
            {
                return;
            }

            if (version.Length < 2)
            {
                return;
            }

            if (('N' != version[0]) || ('w' != version[1]))
            {
                return; // Fail to start with prefix.
            }

            version = version.Substring(2);
            if (String.IsNullOrEmpty(version))
            {
                return;
            }

            string[] parts = version.Split('.');
            if (parts.Length < 1 || parts.Length > 3)
            {
                return; // Failed to have 3 or less parts delimited by '.'
            }

            ulong versionNumber = 0;
            // Defaults for parts the string leaves out: zero for a minimum or current version, the
            // field's maximum for an upper bound.
            ulong releaseNumber = seriesMax ? 0xFFFFUL : 0UL;
            ulong microReleaseNumber = seriesMax ? 0xFFFFFFFFUL : 0UL;

            try
            {
                if (parts.Length > 0)
                {
                    versionNumber = UInt64.Parse(parts[0]);
                }
                if (parts.Length > 1)
                {
                    releaseNumber = UInt64.Parse(parts[1]);
                }
                if (parts.Length > 2)
                {
                    microReleaseNumber = UInt64.Parse(parts[2]);
                }
            }
            catch (ArgumentNullException)
            {
                return;
            }
            catch (FormatException)
            {
                return;
            }
            catch (OverflowException)
            {
                return;
            }

            // Version takes the top 16 bits, release the next 16, micro the low 32: Nw1.2 gives
            // (1<<48)+(2<<32).
            m_value = (versionNumber << 48) + (releaseNumber << 32) + microReleaseNumber;
        }

        public ulong Value
        {
            get { return m_value; }
        }

        public bool IsValid
        {
            // A string that parses to all zeros, such as Nw0, also counts as invalid.
            get { return m_value != 0; }
        }
    }
}
