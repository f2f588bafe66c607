/*
 * Checks that VersionInfo.CheckInRange admits a version within its lower and upper series bounds,
 * treats an empty or null bound as open, and rejects malformed versions or bounds.
 */
using Xunit;

namespace Autodesk.ExchangeStore.Tests
{
    public class VersionInfoTests
    {
        [Fact]
        public void CheckInRangeHoldsToTheSeriesBounds()
        {
            Assert.True(VersionInfo.CheckInRange("Nw21", "Nw20", "Nw21"));
            // Nw21.3.7 passes a maximum of Nw21, so a shorter upper bound admits the longer
            // versions under it.
            Assert.True(VersionInfo.CheckInRange("Nw21.3.7", "Nw21.3", "Nw21"));
            Assert.False(VersionInfo.CheckInRange("Nw21.2", "Nw21.3", ""));
            Assert.False(VersionInfo.CheckInRange("Nw22", "Nw20", "Nw21.9"));
            Assert.True(VersionInfo.CheckInRange("Nw21", "", null));
        }

        [Fact]
        public void AnInvalidVersionIsNeverInRange()
        {
            // Each of these fails: no Nw prefix, a non-numeric part, four parts, a bare Nw bound,
            // and an unprefixed bound.
            Assert.False(VersionInfo.CheckInRange("21", "", ""));
            Assert.False(VersionInfo.CheckInRange("Nw21.x", "", ""));
            Assert.False(VersionInfo.CheckInRange("Nw21.1.2.3", "", ""));
            Assert.False(VersionInfo.CheckInRange("Nw21", "Nw", ""));
            Assert.False(VersionInfo.CheckInRange("Nw21", "", "21"));
        }
    }
}
