using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;


namespace Evberen.XO.Utility.Conversion
{
    /// <summary>
    /// This class should be capable of creating version objects, that can be compared and parsed with
    /// and between other Version objects.
    /// This class helps to compare and parse Evberen formatted firmware versions
    /// </summary>
    public class VersionReader : IComparer
    {
        #region constants

        /// <summary>
        /// Matches a leading V or T and three two-digit groups; anything after them is allowed. The
        /// (\.\d){0} group matches nothing.
        /// </summary>
        private const string REGEX_EVBEREN_FORMAT_STRING = @"^(?<Version>[VT]\d{2}\.\d{2}\.\d{2})(?<AdditionalInfo>(\.\d){0}.*)$";

        #endregion

        #region constructors

        public VersionReader(Version version) :
            this(version.Major, version.Minor, Math.Max(0, version.Build), Math.Max(0, version.Revision))
        {}

        public VersionReader(int majorVersion, int minorVersion, int buildNumber, int revision)
        {
            Init();
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
            BuildNumber = buildNumber;
            Revision = revision;
        }

        public VersionReader(int majorVersion, int minorVersion, int buildNumber)
        {
            Init();

            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
            BuildNumber = buildNumber;
        }

        public VersionReader(string version)
        {
            Init();

            try
            {
                version = version.Trim();

                ParseAndSetFormat(version);

                if (IsEvberenFormat)
                {
                    //T02.11.20.2008-03-14T09.51.52 to 02.11.20
                    version = GetEvberenVersion( version ); 
                }

                // Parses one to four dot-separated integers; missing trailing parts stay 0, and a
                // fifth part throws.
                string[] parts = version.Split('.');

                for( int i = 0; i < parts.Length; i++ )
                {
                    switch( i )
                    {
                        case 0:
                            MajorVersion = Int32.Parse( parts[i] );
                            break;

                        case 1:
                            MinorVersion = Int32.Parse( parts[i] );
                            break;

                        case 2:
                            BuildNumber = Int32.Parse( parts[i] );
                            break;

                        case 3:
                            Revision = Int32.Parse( parts[i] );
                            break;

                        default:
                            throw new FormatException("more than four segments in version string");
                    }
                }
            }
            catch (Exception e)
            {
                // Resets all numbers to 0 and marks the parse error before rethrowing.
                Init();
                parseError = true;
                throw new FormatException("version string not in valid format",e);
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Returns version as number from 000000 to 999999
        /// 
        /// parsing formats: 
        /// string= "10.12.22.x" result=101222,
        /// string= "1.2.22.x" result=101222 
        /// but: "11.200.22" is an error and will be parsed as 112022
        /// </summary>
        [Obsolete("Don't use this property any more. It will fail on versions with more than two digits per section. E.g.: 1.30.255.0")]
        public int VersionToInt
        {
            get
            {
                return MajorVersion * 10000 + MinorVersion * 100 + BuildNumber;
            }
        }

        public Version Version
        {
            get
            {
                return new Version(MajorVersion, MinorVersion, BuildNumber, Revision);
            }
        }

        public int MajorVersion;
        public int MinorVersion;
        public int BuildNumber;
        public int Revision;

        public bool IsEvberenFormat = false;
        public bool IsTestVersion = false;

        #endregion

        #region public
        #region Interface implementations

        /// <summary>
        /// Compare two VersionReader objects.
        /// </summary>
        /// <param name="x">First version</param>
        /// <param name="y">Second version</param>
        /// <returns>Returns if equal 0, lower -1 and higher +1.</returns>
        /// <exception cref="ArgumentNullException">Thrown if x or y is null.</exception>
        /// <exception cref="ArgumentException">Thrown if x or y has an invalid type.</exception>
        public int Compare(object x, object y)
        {
            if (x == null)
                throw new ArgumentNullException("x", "Version == null");

            if (y == null)
                throw new ArgumentNullException("y", "Version == null");

            // Both conditions test x, so y is checked only by the cast in the try block, which
            // turns a mismatch into ArgumentException.
            if (x.GetType() != this.GetType() ||
                x.GetType() != this.GetType())
            {
                throw new ArgumentException();
            }

            try
            {
                VersionReader vx = (VersionReader)x;
                VersionReader vy = (VersionReader)y;

                // Compares major, minor, build and revision in that order; the first difference
                // decides.
                if (vx.MajorVersion > vy.MajorVersion)
                    return 1;
                if (vx.MajorVersion < vy.MajorVersion)
                    return -1;


                if (vx.MinorVersion > vy.MinorVersion)
                    return 1;
                if (vx.MinorVersion < vy.MinorVersion)
                    return -1;

                if (vx.BuildNumber > vy.BuildNumber)
                    return 1;
                if (vx.BuildNumber < vy.BuildNumber)
                    return -1;

                if (vx.Revision > vy.Revision)
                    return 1;
                if (vx.Revision < vy.Revision)
                    return -1;

                return 0;
            }
            catch (Exception)
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Compare this VersionReader object with another
        /// </summary>
        /// <param name="y">The other version</param>
        /// <returns>Returns if equal 0, lower -1 and higher +1.</returns>
        /// <exception cref="ArgumentNullException">Thrown if y is null.</exception>
        /// <exception cref="ArgumentException">Thrown if y has an invalid type.</exception>
        public int Compare(object y)
        {
            return this.Compare(this, y);
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (this.GetType() != obj.GetType() )
                return false;

            VersionReader other = (VersionReader) obj;			

            if (!MajorVersion.Equals(other.MajorVersion) )
                return false;

            if (!MinorVersion.Equals(other.MinorVersion) )
                return false;

            if (!BuildNumber.Equals(other.BuildNumber) )
                return false;

            if (!Revision.Equals(other.Revision) )
                return false;

            return true;
        }
        #endregion Interface implementations

        #region Operator overloads

        /// <summary>Compares two <see cref="VersionReader"/> objects.</summary>
        /// <param name="a">First <see cref="VersionReader"/> object.</param>
        /// <param name="b">Second <see cref="VersionReader"/> object.</param>
        /// <returns>Returns true on equal objects</returns>
        public static bool operator ==(VersionReader a, VersionReader b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
                return true;

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
                return false;

            return (a.Compare(b) == 0);
        }

        /// <summary>Compares two <see cref="VersionReader"/> objects.</summary>
        /// <param name="a">First <see cref="VersionReader"/> object.</param>
        /// <param name="b">Second <see cref="VersionReader"/> object.</param>
        /// <returns>Returns true in not equal objects</returns>
        public static bool operator !=(VersionReader a, VersionReader b)
        {
            return !(a == b);
        }

        public static bool operator >(VersionReader a, VersionReader b)
        {
            // These operators throw when a is null; only == and != handle null.
            return (a.Compare(b) > 0);
        }


        public static bool operator <=(VersionReader a, VersionReader b)
        {
            return (a.Compare(b) <= 0);
        }


        public static bool operator >=(VersionReader a, VersionReader b)
        {
            return (a.Compare(b) >= 0);
        }

        public static bool operator <(VersionReader a, VersionReader b)
        {
            return (a.Compare(b) < 0);
        }

        #endregion Operator overloads

        public override int GetHashCode()
        {
            return MajorVersion ^ MinorVersion ^ BuildNumber ^ Revision;
        }

        public bool IsCompatible(VersionReader checkVersion)
        {
            // Compares only the major number: any version with the same or a higher major counts
            // as compatible.
            return MajorVersion >= checkVersion.MajorVersion;
        }

        public override string ToString()
        {
            // The Evberen form shows three two-digit groups and omits Revision.
            if (IsEvberenFormat)
            {
                if (!IsTestVersion)
                    return string.Format("V{0:00}.{1:00}.{2:00}", MajorVersion, MinorVersion, BuildNumber);
                else
                    return string.Format("T{0:00}.{1:00}.{2:00}", MajorVersion, MinorVersion, BuildNumber);
            }
            else
            {
                return string.Format("{0}.{1}.{2}.{3}", MajorVersion, MinorVersion, BuildNumber, Revision);
            }
        }

        /// <summary>
        /// Returns false after a parse error or for negative parts; Evberen format also caps each
        /// of the first three parts at 99, and other formats check Revision too.
        /// </summary>
        public bool IsGuilty()
        {
            if (parseError)
                return false;
            if (MajorVersion < 0)
                return false;
            if (MinorVersion < 0)
                return false;
            if (BuildNumber < 0)
                return false;

            if (IsEvberenFormat)
            {
                //in evberen format no more than two digits are present
                if (MajorVersion > 99)
                    return false;
                if (MinorVersion > 99)
                    return false;
                if (BuildNumber > 99)
                    return false;
            }
            else
            {
                if (Revision < 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Parses a firmware version information and returns
        /// and index for later version comparison. Only valid for
        /// Evberen Firmware versions. It will not work for any String!
        /// 
        /// major minor revision
        /// 02.26.21.Evberen-20060203-11.65.09 = 22621
        /// 02.26.21.Evberen-20060203-11.65.09 = 22621
        /// </summary>
        /// <param name="version">string with firmware version information</param>
        /// <returns>comparable version integer</returns>
        [Obsolete("Don't use this property any more. It will fail on versions with more than two digits per section. E.g.: 1.30.255.0")]
        public static int ParseFirmwareVersionToInt(string version)
        {
            try
            {
                // major minor revision
                // 02.26.21.Evberen-20060203-11.65.09 = 22621
                // 02.26.21.Evberen-20060203-11.65.09 = 22621

                int fwmaj = Int32.Parse(version.Substring(0, 2));
                int fwmin = Int32.Parse(version.Substring(3, 2));
                int fwrev = Int32.Parse(version.Substring(6, 2));

                return (fwmaj * 10000) + (fwmin * 100) + fwrev;

            }
            catch (Exception e)
            {
                throw new FormatException("version string not in valid format", e);
            }
        }

        /// <summary>
        /// Parses a version information and returns
        /// a new object of this type.
        /// </summary>
        /// <param name="version">string with version information</param>
        public static VersionReader Parse(string version)
        {
            return new VersionReader(version);
        }

        /// <summary>
        /// Parses a version information and returns
        /// the corresponding system version.
        /// </summary>
        /// <param name="version">string with version information</param>
        public static Version ParseToVersion(string version)
        {
            return new VersionReader(version).Version;
        }

        /// <summary>
        /// Parses a version information and returns
        /// and index for later version comparison.
        /// 
        /// string= "10.12.22.x" result=101222,
        /// string= "1.2.22.x" result=101222 
        /// but: "11.200.22" is an error and will be parsed as 112022
        /// </summary>
        /// <param name="version">string with firmware version information</param>
        /// <returns>comparable version integer XXYYZZ</returns>
        [Obsolete("Don't use this property any more. It will fail on versions with more than two digits per section. E.g.: 1.30.255.0")]
        public static VersionReader Parse(int version)
        {
            // Splits XXYYZZ by decimal digit pairs. Example: 101222 gives major 10, minor 12 and
            // build 22.
            int major = version / 10000;
            int minor = ((version - major*10000) / 100);
            int build = (version - (major * 10000)- (minor*100) );
            return new VersionReader(major,minor,build);
        }

        /// <summary>
        /// Returns the system version in Evberen format
        /// </summary>
        public static String GetEvberenVersion()
        {
            string[] versionNumbers = GetMicrosoftVersion().Split('.');

            for (int i = 0; i < versionNumbers.Length; i++ )
            {
                for(int j = 0; j < 2 - versionNumbers[i].Length; j++)
                {
                    versionNumbers[i] = "0" + versionNumbers[i];
                }
            }

            // Needs at least three version parts, otherwise the index throws.
            return string.Format("V{0}.{1}.{2}", versionNumbers[0], versionNumbers[1], versionNumbers[2]);
        }      

        /// <summary>
        /// Gets all version infos in one string
        /// </summary>
        public static String GetAll()
        {
            string result = "Product name: " + Application.ProductName;
            result += "\nVersion: " + VersionReader.GetMicrosoftVersion();
            result += "\nBuild: " + VersionReader.GetBuildDate2String();
            result += "\n\n" + VersionReader.GetCopyright();
            return result;
        }

        /// <summary>
        /// Gets copyright
        /// </summary>
        public static String GetCopyright()
        {
            AssemblyCopyrightAttribute aca = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(
                Assembly.GetExecutingAssembly(),
                typeof(AssemblyCopyrightAttribute));
            return aca.Copyright;
        }

        /// <summary>
        /// Returns the raw system version (example: 1.10.9.0)
        /// </summary>
        public static string GetMicrosoftVersion()
        {
            return Application.ProductVersion;
        }


        /// <summary>
        /// Gets the date and time the assembly was built.
        /// </summary>
        public static DateTime GetBuildDate()
        {
            try
            {
                String filePath = Application.ExecutablePath;
                // Uses the executable's last write time, which copying or patching the file also
                // changes.
                return File.GetLastWriteTime(filePath);
            }
            catch (Exception)
            {
            }
            // On failure returns DateTime's default value, not the current time.
            return new DateTime();
        }

        public static String GetBuildDate2String()
        {
            DateTime date = GetBuildDate();
            return date.ToLongDateString() + " " + date.ToLongTimeString();
        }

        #endregion public

        #region private

        /// <summary>Sets Evberen format attributes for this instance.</summary>
        /// <param name="version">String representation of version.</param>
        private void ParseAndSetFormat(string version)
        {
            if (Regex.IsMatch(version, REGEX_EVBEREN_FORMAT_STRING, RegexOptions.IgnoreCase))
            {
                IsEvberenFormat = true;
                // IgnoreCase above lets a lowercase t through, so the prefix is upper-cased before
                // the test.
                IsTestVersion = version.ToUpper().StartsWith("T");
            }
            else
            {
                IsEvberenFormat = false;
            }
        }

        private string GetEvberenVersion( string versionString )
        {
            return versionString.Substring(1,8);
        }

        private void Init()
        {
            // IsTestVersion is not reset here.
            IsEvberenFormat = false;
            MajorVersion = 0;
            MinorVersion = 0;
            BuildNumber = 0;
            Revision = 0;
        }

        private bool parseError = false;

        #endregion
    }
}
