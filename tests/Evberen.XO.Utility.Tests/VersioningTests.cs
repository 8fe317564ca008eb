/*
 * Checks how SoftwareVersion parses, formats, compares and clones version strings, and how
 * CoDeSysVersion maps them to and from System.Version.
 */
using System;
using Evberen.XO.Utility.Versioning;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    public class VersioningTests
    {
        [Fact]
        public void SoftwareVersionsParseCompareAndDisplay()
        {
            SoftwareVersion version = SoftwareVersion.Parse("V3.2 SP1 Patch 4 HF2");

            Assert.Equal("V3.2 SP1 Patch 4 HF2", version.DisplayVersionName);
            // Constructor order is major, minor, service pack, patch, hotfix, so the parsed parts
            // are 3, 2, 1, 4 and 2.
            Assert.Equal(new SoftwareVersion(3, 2, 1, 4, 2), version);
            Assert.Equal("V3.2 SP1 Alpha 1", new SoftwareVersion(3, 2, 1, 0, 0, ReleaseType.Alpha, 0).ToString());
            Assert.Equal("V1.0 TC2", SoftwareVersion.Parse("1.0", ReleaseType.TestCandidate, 2).ToString());
            Assert.Throws<FormatException>(() => SoftwareVersion.Parse("no digits"));
            // Digits without a dotted major.minor pair are rejected too.
            Assert.Throws<FormatException>(() => SoftwareVersion.Parse("123"));
            Assert.Equal("V3.2 HF12", SoftwareVersion.Parse(new SoftwareVersion(3, 2, 0, 0, 12).DisplayVersionName).ToString());
            // With no release number given, a candidate is numbered 1.
            SoftwareVersion candidate = SoftwareVersion.Parse("1.0", ReleaseType.ReleaseCandidate);
            Assert.Equal("V1.0 RC1", candidate.ToString());
            Assert.Equal(candidate, candidate.Clone());
            // Parts compare as numbers, so minor 10 beats minor 9 whatever its service pack.
            Assert.True(SoftwareVersion.Parse("3.10") > SoftwareVersion.Parse("3.9 SP9"));
            Assert.True(new SoftwareVersion(3, 1, 0, 0, 0, ReleaseType.Alpha, 1) > new SoftwareVersion(3, 0));
            // A prerelease ranks below the final release of the same numbers, yet a 3.1 alpha is
            // still above 3.0.
            Assert.True(new SoftwareVersion(3, 0, 0, 0, 0, ReleaseType.ReleaseCandidate, 2) < new SoftwareVersion(3, 0));
            // Release type outranks release number, so beta 2 beats alpha 5.
            Assert.True(new SoftwareVersion(3, 0, 0, 0, 0, ReleaseType.Beta, 2) > new SoftwareVersion(3, 0, 0, 0, 0, ReleaseType.Alpha, 5));
            Assert.True(new SoftwareVersion(3, 0, 0, 0, 0, ReleaseType.ReleaseCandidate, 2) > new SoftwareVersion(3, 0, 0, 0, 0, ReleaseType.ReleaseCandidate, 1));
            Assert.Equal(version, version.Clone());
            // Without spaces and the V prefix the string still parses to an equal hash.
            Assert.Equal(version.GetHashCode(), SoftwareVersion.Parse("3.2SP1Patch4HF2").GetHashCode());
            // Null sorts below any version, and a non-version argument throws.
            Assert.Equal(1, version.CompareTo(null));
            Assert.Throws<ArgumentException>(() => version.CompareTo("3.2"));
            Assert.Throws<ArgumentOutOfRangeException>(() => new SoftwareVersion(1, -1));
            Assert.Throws<ArgumentNullException>(() => SoftwareVersion.Parse(null));
        }

        [Fact]
        public void CoDeSysVersionsConvertToAndFromSystemVersions()
        {
            SoftwareVersion version = CoDeSysVersion.FromVersion(new Version(3, 5, 16, 23));

            // Revision 23 splits into Patch 2 and HF3, and ToVersion packs them back into 23.
            Assert.Equal("V3.5 SP16 Patch 2 HF3", version.DisplayVersionName);
            Assert.Equal(new Version(3, 5, 16, 23), CoDeSysVersion.ToVersion(version));
            // Missing build and revision numbers become zeros.
            Assert.Equal(new Version(3, 5, 0, 0), CoDeSysVersion.ToVersion(CoDeSysVersion.FromVersion(new Version(3, 5))));

            Assert.Throws<ArgumentNullException>(() => CoDeSysVersion.ToVersion(null));
        }
    }
}
