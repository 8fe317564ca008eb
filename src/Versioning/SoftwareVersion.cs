using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Evberen.XO.Utility.Versioning
{
    /// <summary>
    /// Represents a software version.
    /// </summary>
    public sealed class SoftwareVersion : ICloneable, IComparable, IComparable<SoftwareVersion>, IEquatable<SoftwareVersion>
    {
        /// <summary>
        /// Built lazily on first read of DisplayVersionName and then reused; safe to cache because
        /// every property setter is private and only the constructors and Parse assign them.
        /// </summary>
        private string displayVersionName;

        /// <summary>
        /// The dictionary will indicate the order that release types happen
        /// </summary>
        private static readonly SortedList<ReleaseType, int> OrderedReleaseTypes = new SortedList<ReleaseType, int> { 
            { ReleaseType.TestCandidate, 0 },
            { ReleaseType.Alpha, 1 },
            { ReleaseType.Beta, 2 },
            { ReleaseType.ReleaseCandidate, 3 },
            { ReleaseType.Release, 4 } 
        };

        /// <summary>
        /// Regex to parse the input.  Groups:
        /// 2            Major Version, Required
        /// 3            Minor Version, Required
        /// 6            Service Pack, Optional
        /// 9            Patch, Optional
        /// 12           Hotfix, Optional
        /// </summary>
        private static readonly Regex VersionRegex = new Regex(@"((\d+)\.(\d+)){1}\s?((SP)(\d+))?\s?((Patch)\s?(\d+))?\s?((HF)(\d+))?", RegexOptions.Compiled);

        /// <summary>
        /// Error message for when a number passed in is less than zero
        /// </summary>
        private const string ArgumentOutOfRangeMessage = "SoftwareVersion's parameters must be greater than or equal to zero.";

        #region Properties

        /// <summary>
        /// Gets the major version.
        /// </summary>
        /// <value>
        /// The major version.
        /// </value>
        public int Major { get; private set; }

        /// <summary>
        /// Gets the minor version.
        /// </summary>
        /// <value>
        /// The minor version.
        /// </value>
        public int Minor { get; private set; }

        /// <summary>
        /// Gets the ServicePack version.
        /// </summary>
        /// <value>
        /// The ServicePack version.
        /// </value>
        public int ServicePack { get; private set; }

        /// <summary>
        /// Gets the Patch version.
        /// </summary>
        /// <value>
        /// The Patch version.
        /// </value>
        public int Patch { get; private set; }

        /// <summary>
        /// Gets the Hotfix version.
        /// </summary>
        /// <value>
        /// The Hotfix version
        /// </value>
        public int Hotfix { get; private set; }

        /// <summary>
        /// Gets the type of the release.  i.e. Alpha, Beta, Release Candidate
        /// </summary>
        /// <value>The type of the release version.</value>
        public ReleaseType ReleaseType { get; private set; }

        /// <summary>
        /// Gets the release number.  When the release version is Alpha then this
        /// is the build of Alpha release.  Or if the version type is a Release
        /// Candidate this number increments for each release candidate.
        /// </summary>
        /// <value>The release number.</value>
        public int ReleaseNumber { get; private set; }

        /// <summary>
        /// The human readable software version.  This is intended for display on monitors
        /// and in diagnostic tools.  It is not meant to be used for automated processing.
        /// </summary>
        public string DisplayVersionName
        {
            get
            {
                // Null means not yet built; the built name is never null, so it is built at most
                // once per instance.
                if (this.displayVersionName == null)
                {
                    this.InitializeDisplayVersionName(); 
                }

                return this.displayVersionName;
            }    
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SoftwareVersion"/> class.
        /// </summary>
        private SoftwareVersion()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoftwareVersion"/> class.
        /// </summary>
        /// <param name="major">The major.</param>
        /// <param name="minor">The minor.</param>
        /// <param name="servicePack">The service pack.</param>
        /// <param name="patch">The patch.</param>
        /// <param name="hotfix">The hotfix.</param>
        public SoftwareVersion(int major, int minor = 0, int servicePack = 0, int patch = 0, int hotfix = 0, ReleaseType releaseType = ReleaseType.Release, int releaseNumber = 0)
        {
            if (major < 0)
            {
                throw new ArgumentOutOfRangeException("major", ArgumentOutOfRangeMessage);
            }

            if (minor < 0)
            {
                throw new ArgumentOutOfRangeException("minor", ArgumentOutOfRangeMessage);
            }

            if (servicePack < 0)
            {
                throw new ArgumentOutOfRangeException("servicePack", ArgumentOutOfRangeMessage);
            }

            if (patch < 0)
            {
                throw new ArgumentOutOfRangeException("patch", ArgumentOutOfRangeMessage);
            }

            if (hotfix < 0)
            {
                throw new ArgumentOutOfRangeException("hotfix", ArgumentOutOfRangeMessage);
            }

            this.Major = major;
            this.Minor = minor;
            this.ServicePack = servicePack;
            this.Patch = patch;
            this.Hotfix = hotfix;

            // Release types other than Release always carry a release number of at least 1
            this.ReleaseType = releaseType;
            // Any stage before Release is numbered from 1, so a zero or negative number becomes 1;
            // a Release keeps the number as passed, even a negative one.
            if (releaseType != ReleaseType.Release)
            {
                releaseNumber = Math.Max(1, releaseNumber);
            }
            this.ReleaseNumber = releaseNumber;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // A non-SoftwareVersion or null becomes null here, which the typed Equals treats as
            // not equal.
            return this.Equals(obj as SoftwareVersion);
        }

        /// <summary>
        /// Gets the hash code of this instance.
        /// XEUICC-1871
        /// This overriden function is defined in the requirements.
        /// Computes the hash code for this object based on the following mapping:
        /// Area    Bits            Range   
        /// Major   Bits 28-31      0-15    
        /// Minor   Bits 20-27      0-255   
        /// SP      Bits 12-19      0-255   
        /// Patch   Bits 4-11       0-255   
        /// HF      Bits 0-3        0-15    
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Example: 3.2 SP1 Patch 4 HF2 gives 0x30201042. Fields are masked, so values beyond
            // their bit ranges wrap and distinct versions can share a hash; equal versions always
            // hash alike because Equals compares these same fields. ReleaseType and ReleaseNumber
            // are left out, so versions differing only in stage collide.
            int hashCode = 0;

            // A Major of 8 or more sets the sign bit, giving a negative hash code.
            hashCode |= (this.Major & 0x0F) << 28;
            hashCode |= (this.Minor & 0xFF) << 20;
            hashCode |= (this.ServicePack & 0xFF) << 12;
            hashCode |= (this.Patch & 0xFF) << 4;
            hashCode |= (this.Hotfix & 0x0F);

            return hashCode;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return this.DisplayVersionName;
        }

        public static bool operator ==(SoftwareVersion v1, SoftwareVersion v2)
        {
            // ReferenceEquals is needed because using == here would call this operator again and
            // recurse without end.
            if (ReferenceEquals(v1, null))
            {
                return ReferenceEquals(v2, null);
            }
            return v1.Equals(v2);
        }

        public static bool operator !=(SoftwareVersion v1, SoftwareVersion v2)
        {
            return !(v1 == v2);
        }

        public static bool operator >(SoftwareVersion v1, SoftwareVersion v2)
        {
            // Both greater-than operators are written by swapping the arguments, so a null on the
            // right throws from the less-than operators, which only reject a null left argument.
            return v2 < v1;
        }

        public static bool operator >=(SoftwareVersion v1, SoftwareVersion v2)
        {
            return v2 <= v1;
        }

        public static bool operator <(SoftwareVersion v1, SoftwareVersion v2)
        {
            // Here == is the overloaded operator, which handles null without recursion. A null
            // right argument is allowed and counts as smaller, so any version is greater than
            // null.
            if (v1 == null)
            {
                throw new ArgumentNullException("v1");
            }
            return v1.CompareTo(v2) < 0;
        }

        public static bool operator <=(SoftwareVersion v1, SoftwareVersion v2)
        {
            if (v1 == null)
            {
                throw new ArgumentNullException("v1");
            }
            return v1.CompareTo(v2) <= 0;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // Goes through the public constructor; every instance already meets its rules, so the
            // copy equals its source.
            return new SoftwareVersion(this.Major, this.Minor, this.ServicePack, this.Patch, this.Hotfix, this.ReleaseType, this.ReleaseNumber);
        }

        /// <summary>
        /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>
        /// A value that indicates the relative order of the objects being compared. The return value has these meanings: Value Meaning Less than zero This instance precedes <paramref name="obj"/> in the sort order. Zero This instance occurs in the same position in the sort order as <paramref name="obj"/>. Greater than zero This instance follows <paramref name="obj"/> in the sort order. 
        /// </returns>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                // Null sorts before every version, matching the usual CompareTo rule.
                return 1;
            }

            SoftwareVersion otherSoftwareVersion = obj as SoftwareVersion;
            if (otherSoftwareVersion == null)
            {
                throw new ArgumentException("Object must be of type SoftwareVersion.");
            }

            return this.CompareTo(otherSoftwareVersion);
        }

        /// <summary>
        /// Compares the current object with another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// A value that indicates the relative order of the objects being compared. The return value has the following meanings: Value Meaning Less than zero This object is less than the <paramref name="other"/> parameter.Zero This object is equal to <paramref name="other"/>. Greater than zero This object is greater than <paramref name="other"/>.
        /// </returns>
        public int CompareTo(SoftwareVersion other)
        {
            if (other == null)
            {
                return 1;
            }

            // Fields are compared from most to least significant, with the first difference
            // deciding; stage only breaks ties between otherwise equal numbers, so 3.1 Alpha sorts
            // after 3.0 Release.
            if (this.Major != other.Major)
            {
                return Comparer<int>.Default.Compare(this.Major, other.Major);
            }
            if (this.Minor != other.Minor)
            {
                return Comparer<int>.Default.Compare(this.Minor, other.Minor);
            }
            if (this.ServicePack != other.ServicePack)
            {
                return Comparer<int>.Default.Compare(this.ServicePack, other.ServicePack);
            }
            if (this.Patch != other.Patch)
            {
                return Comparer<int>.Default.Compare(this.Patch, other.Patch);
            }
            if (this.Hotfix != other.Hotfix)
            {
                return Comparer<int>.Default.Compare(this.Hotfix, other.Hotfix);
            }

            if (this.ReleaseType != other.ReleaseType)
            {
                // Stage order comes from the rank values, not the enum values, so reordering the
                // enum does not change sorting. A ReleaseType missing from the table throws
                // KeyNotFoundException here.
                return Comparer<int>.Default.Compare(OrderedReleaseTypes[this.ReleaseType], OrderedReleaseTypes[other.ReleaseType]);
            }

            // Applies within the same stage only; for example RC2 sorts after RC1.
            return Comparer<int>.Default.Compare(this.ReleaseNumber, other.ReleaseNumber);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        public bool Equals(SoftwareVersion other)
        {
            if (other == null)
            {
                return false;
            }

            // Every field that CompareTo looks at is compared here, so Equals agrees with
            // CompareTo returning zero.
            return (this.Major == other.Major &&
                    this.Minor == other.Minor &&
                    this.ServicePack == other.ServicePack &&
                    this.Patch == other.Patch &&
                    this.Hotfix == other.Hotfix &&
                    this.ReleaseType == other.ReleaseType &&
                    this.ReleaseNumber == other.ReleaseNumber
                   );
        }

        /// <summary>
        /// Parses the specified input which should be in the format
        /// "n.n SPn Patch n HFn" where the SP, Patch and HF parts are optional.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static SoftwareVersion Parse(string input, ReleaseType releaseType = ReleaseType.Release, int releaseNumber = 0)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // Text without an "n.n" throws. Match can start part way into the string.
            Match match = VersionRegex.Match(input);
            if (!match.Success)
            {
                throw new FormatException(String.Format("'{0}' does not contain a version number.", input));
            }
            // Group numbers count opening brackets in VersionRegex: 2 and 3 for Major and Minor, 6
            // for SP, 9 for Patch, 12 for HF. Changing the pattern shifts these offsets.
            const int matchIndex = 2;
            // The private constructor skips the range checks; as in the public one, a non-Release
            // stage has a number of at least 1.
            SoftwareVersion version = new SoftwareVersion();
            version.Major = ParseRegexMatch(match, matchIndex);
            version.Minor = ParseRegexMatch(match, matchIndex + 1);
            version.ServicePack = ParseRegexMatch(match, matchIndex + 4);
            version.Patch = ParseRegexMatch(match, matchIndex + 7);
            version.Hotfix = ParseRegexMatch(match, matchIndex + 10);
            version.ReleaseType = releaseType;
            version.ReleaseNumber = releaseType == ReleaseType.Release ? releaseNumber : Math.Max(1, releaseNumber);

            return version;
        }

        /// <summary>
        /// Parses the regex match.
        /// </summary>
        /// <param name="match">The match.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        private static int ParseRegexMatch(Match match, int index)
        {
            // Absent optional parts count as 0, which also keeps them out of the display name.
            if (!match.Groups[index].Success)
            {
                return 0;
            }

            // A long digit run that does not fit in an int throws OverflowException.
            return int.Parse(match.Groups[index].Value);
        }

        /// <summary>
        /// Initializes the display version name.
        /// </summary>
        private void InitializeDisplayVersionName()
        {
            StringBuilder nameBuilder = new StringBuilder();

            // Write V3.X
            nameBuilder.AppendFormat("V{0}.{1}", this.Major, this.Minor);

            // Write SP
            if (this.ServicePack > 0)
            {
                nameBuilder.AppendFormat(" SP{0}", ServicePack);
            }

            // Write Patch
            if (this.Patch > 0)
            {
                // Unlike SP and HF, a space is written before the patch number; both forms parse
                // back through VersionRegex.
                nameBuilder.AppendFormat(" Patch {0}", this.Patch);
            }

            // Write Hotfix
            if (this.Hotfix > 0)
            {
                nameBuilder.AppendFormat(" HF{0}", this.Hotfix);
            }

            // Write Release Type
            switch (this.ReleaseType)
            {
                // Release writes no suffix, and a stage value not listed here also writes nothing.
                case Versioning.ReleaseType.Alpha:
                    nameBuilder.AppendFormat(" Alpha {0}", this.ReleaseNumber);
                    break;
                case Versioning.ReleaseType.Beta:
                    nameBuilder.AppendFormat(" Beta {0}", this.ReleaseNumber);
                    break;
                case Versioning.ReleaseType.TestCandidate:
                    nameBuilder.AppendFormat(" TC{0}", this.ReleaseNumber);
                    break;
                case Versioning.ReleaseType.ReleaseCandidate:
                    nameBuilder.AppendFormat(" RC{0}", this.ReleaseNumber);
                    break;
            }

            this.displayVersionName = nameBuilder.ToString();
        }
    }
}
