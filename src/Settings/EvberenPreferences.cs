/*
 * Builds folder and registry-key paths by appending fixed vendor subfolder names to
 * Environment.GetFolderPath special folders, plus per-application paths that add the application
 * name and a major.minor version. Every join uses a backslash literal, so the results follow
 * Windows separator rules.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

namespace Evberen.XO.Utility.Settings
{
    /// <summary>
    /// Zentrale Entry Points für alle Betriebsystemabhängigen Pfade und Registry-Zugriffe.
    /// </summary>
    public sealed class EvberenPreferences
    {
        /// <summary>
        /// Machine-wide data lives under CommonApplicationData; GetFolderPath is called on every
        /// read, so the value follows the current environment.
        /// </summary>
        public static string EvberenAllUsersApplicationDataPath
        {
            get
            {
                // No trailing separator is added, so callers must insert their own "\\" before a
                // child name.
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Evberen";
            }
        }

        /// <summary>
        /// Per-user roaming data lives under ApplicationData, so each Windows user gets a separate
        /// folder.
        /// </summary>
        public static string EvberenUserApplicationDataPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Evberen";
            }
        }

        public static string EvberenProgramFilesPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Evberen";
            }
        }

        public static string EvberenCommonProgramFilesPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\Evberen";
            }
        }

        /// <summary>
        /// This is a relative key with no hive, and the caller chooses which registry root to open
        /// it under.
        /// </summary>
        public static string EvberenRegistryPath
        {
            get
            {
                return "Software\\Evberen";
            }
        }

        public static string ZallanexElectricAllUsersApplicationDataPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Zallanex Electric";
            }
        }

        public static string ZallanexElectricCommonProgramFilesPath
        {
            get
            {
                // This folder name carries an extra suffix compared with the machine-wide data
                // folder, so the two names do not line up.
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\Zallanex Electric Shared";
            }
        }

        public static string PacDrive3ToolsUserApplicationDataPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Zallanex Electric\\PacDrive3Tools";
            }
        }

        public static string PacDrive3ToolsAllUsersApplicationDataPath
        {
            get
            {
                // Nested inside the folder from the machine-wide vendor data path, so removing
                // that folder also removes this one.
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Zallanex Electric\\PacDrive3Tools";
            }
        }

        public static string GetPacDrive3ToolsAllUsersApplicationDataPath(string applicationName, string version)
        {
            // Both arguments are checked before GetShortVersion, which checks the version again;
            // the exception carries no parameter name.
            if (applicationName == null || version == null)
            {
                throw new ArgumentNullException();
            }

            return PacDrive3ToolsAllUsersApplicationDataPath + "\\" + applicationName + "\\" + GetShortVersion(version);
        }

        public static string GetPacDrive3ToolsUserApplicationDataPath(string applicationName, string version)
        {
            if (applicationName == null || version == null)
            {
                throw new ArgumentNullException();
            }

            return PacDrive3ToolsUserApplicationDataPath + "\\" + applicationName + "\\" + GetShortVersion(version);
        }

        public static string GetZallanexElectricCommonProgramFilesPath(string applicationName, string version)
        {
            if (applicationName == null || version == null)
            {
                throw new ArgumentNullException();
            }

            // Same shape as the other per-application builders, but rooted at the shared
            // program-files folder.
            return ZallanexElectricCommonProgramFilesPath + "\\" + applicationName + "\\" + GetShortVersion(version);
        }

        public static string GetEvberenCommonProgramFilesPath(string applicationName, string version)
        {
            if (applicationName == null || version == null)
            {
                throw new ArgumentNullException();
            }

            return EvberenCommonProgramFilesPath + "\\" + applicationName + "\\" + GetShortVersion(version);
        }

        public static string GetEvberenAllUsersApplicationDataPath(string applicationName, string version)
        {
            if (applicationName == null || version == null)
            {
                throw new ArgumentNullException();
            }

            return EvberenAllUsersApplicationDataPath + "\\" + applicationName + "\\" + GetShortVersion(version);
        }

        public static string GetEvberenUserApplicationDataPath(string applicationName, string version)
        {
            if (applicationName == null || version == null)
            {
                throw new ArgumentNullException();
            }

            return EvberenUserApplicationDataPath + "\\" + applicationName + "\\" + GetShortVersion(version);
        }

        public static string GetEvberenRegistryPath(string applicationName, string version)
        {
            if (applicationName == null || version == null)
            {
                throw new ArgumentNullException();
            }

            // Relative like EvberenRegistryPath, so the result has no hive either.
            return EvberenRegistryPath + "\\" + applicationName + "\\" + GetShortVersion(version);
        }

        /// <summary>
        /// Keeps only the major and minor parts, so builds that differ only in later parts share
        /// one folder or key.
        /// </summary>
        public static string GetShortVersion(string version)
        {
            if (version == null)
            {
                throw new ArgumentNullException();
            }

            // Parsing, and any error on a malformed string, are left to VersionReader.
            Conversion.VersionReader vr = new Conversion.VersionReader(version);
            return vr.MajorVersion.ToString(CultureInfo.CurrentCulture) + "." + vr.MinorVersion.ToString(CultureInfo.CurrentCulture);
        }
    }
}
