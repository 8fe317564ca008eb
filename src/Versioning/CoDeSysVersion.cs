using System;
using Evberen.XO.Utility.Files.Ini;

namespace Evberen.XO.Utility.Versioning
{
  /// <summary>
  /// Provides methods for working with CoDeSys' embedded VersionControl object.
  /// </summary>
  public static class CoDeSysVersion
  {
    /// <summary>
    /// Any failure from IniFile or from parsing propagates to the caller.
    /// </summary>
    public static SoftwareVersion FromIniFile(string filePath)
    {
      IniFile iniFile = new IniFile(filePath);
      return ParseIniFile(iniFile);
    }

    /// <summary>
    /// Converts an ISO C++/visual Studio version object into a SoftwareVersion using the following mapping:
    /// <para/>
    /// <code>
    /// version.Major = SoftwareVersion.Major;
    /// version.Minor = SoftwareVersion.Minor;
    /// version.Build = SoftwareVersion.ServicePack;
    /// version.Revision[0] = SoftwareVersion.Patch;
    /// version.Revision[1] = SoftwareVersion.Hotfix;
    /// </code>
    /// </summary>
    public static SoftwareVersion FromVersion(Version version)
    {
      if (version == null)
        throw new ArgumentNullException("version");

      // Revision packs patch and hotfix as decimal digits, for example 23 gives patch 2 and hotfix
      // 3, and 105 gives 10 and 5. An unset Build or Revision is -1 and counts as 0.
      int revision = Math.Max(0, version.Revision);
      int patch = revision / 10;
      int hotfix = revision % 10;

      // Always produces a Release with number 0.
      return new SoftwareVersion(version.Major, version.Minor, Math.Max(0, version.Build), patch, hotfix, ReleaseType.Release, 0);

    }

    /// <summary>
    /// Converts a SoftwareVersion into an ISO C++/visual studio version object.
    /// </summary>
    public static Version ToVersion(SoftwareVersion version)
    {
      if (version == null)
        throw new ArgumentNullException("version");

      // Inverse packing: patch 2 and hotfix 3 give 23. Round-tripping holds only for hotfix 0..9;
      // patch 2 with hotfix 12 gives 32, which reads back as 3 and 2.
      int revision = version.Patch * 10 + version.Hotfix;
      return new Version(version.Major, version.Minor, version.ServicePack, revision);
    }

    static SoftwareVersion ParseIniFile(IniFile iniFile)
    {
      // Only the first section is read; any further sections are ignored.
      string[] sections = iniFile.GetSectionNames();
      if (sections.Length == 0)
        throw new FormatException("The specified IniFile does not contain a valid version information.");

      string versionValue = iniFile.ReadValue(sections[0], "Version");
      string typeValue = iniFile.ReadValue(sections[0], "Type");
      string numberValue = iniFile.ReadValue(sections[0], "Number");

      ReleaseType type = ParseReleaseType(typeValue);

      // Number is parsed only for non-Release types. For RC or TC, a non-numeric Number throws.
      if (type == ReleaseType.Release)
        return SoftwareVersion.Parse(versionValue, ReleaseType.Release, 0);
      else
      {
        int number = Int32.Parse(numberValue);
        return SoftwareVersion.Parse(versionValue, type, number);
      }
    }

    static ReleaseType ParseReleaseType(string releaseType)
    {
      // The match is exact and case-sensitive, so "rc" or "Release " throws FormatException, and
      // null throws as well.
      switch (releaseType)
      {
        case "Release":
          return ReleaseType.Release;
        case "RC":
          return ReleaseType.ReleaseCandidate;
        case "TC":
          return ReleaseType.TestCandidate;
        default:
          throw new FormatException(String.Format("The specified release type '{0}' is not valid.", releaseType));
      }
    }
  }
}
