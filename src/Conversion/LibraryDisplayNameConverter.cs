/*
 * Converts between a library display name of the form "Title, Version (Vendor)" and its three
 * parts. BuildDisplayName writes the version second and the vendor in parentheses, matching the
 * regex group order used by ExtractFromDisplayName. A parts struct can be turned back into a name
 * through the struct overload of BuildDisplayName.
 */
using System;
using System.Text.RegularExpressions;

namespace Evberen.XO.Utility.Conversion
{
    /// <summary>
    /// Conversion class between DisplayName and LibraryIdentificationParts
    /// object
    /// </summary>
    public static class LibraryDisplayNameConverter
    {
        /// <summary>
        /// The regex for matching the library identification parts.
        /// </summary>
        private static readonly Regex DisplayNameRegex = new Regex(@"\A([^,]+), ([^ ]+) \(([^\)]+)\)\z", RegexOptions.Compiled);

        /// <summary>
        /// Organizes the library display name from its parts.
        /// </summary>
        public static String BuildDisplayName(String title, String vendor,
                                                        String version)
        {
            // Example: ("Motion", "VendorA", "1.2.0") gives "Motion, 1.2.0 (VendorA)"; a null
            // version is written as "*".
            return String.Format("{0}, {1} ({2})", title,
                                                   (version != null? version : "*"),
                                                   vendor);
        }

        /// <summary>
        /// Separates library DisplayName into its parts.
        /// </summary>
        public struct LibraryIdentificationParts
        {
            /// <summary>
            /// Version is a parsed System.Version, whereas BuildDisplayName takes text.
            /// </summary>
            public String Title;
            public String Vendor;
            public Version Version;

            public LibraryIdentificationParts(String title, String vendor, Version version)
            {
                Title = title;
                Vendor = vendor;
                Version = version;
            }
        }

        public static LibraryIdentificationParts ExtractFromDisplayName(String displayName)
        {
            // The pattern spans the whole string: the title has no comma, the version has no
            // space, and the vendor has no closing parenthesis; for example "Motion Lib, 1.2
            // (VendorA)" matches.
            var matches = DisplayNameRegex.Match(displayName);
            if (!matches.Success)
                throw new ArgumentOutOfRangeException(@"displayName",
                                                      @"displayName cannot be interpreted as a valid library name.");

            String title = matches.Groups[1].Value;
            String version = matches.Groups[2].Value;
            String vendor = matches.Groups[3].Value;
            // The Version constructor throws for text it cannot read, such as "*" or a single
            // number like "1", even when the pattern matched.
            return new LibraryIdentificationParts(title, vendor, new Version(version));
        }

        public static String BuildDisplayName(LibraryIdentificationParts libraryIdentificationParts)
        {
            // Version must not be null here, and ToString writes only the components it holds,
            // e.g. "1.2" stays "1.2".
            return BuildDisplayName(libraryIdentificationParts.Title,
                                    libraryIdentificationParts.Vendor,
                                    libraryIdentificationParts.Version.ToString());
        }
    }
}
