/*
 * Parses a component version string into a numeric major part, a one-digit minor part and an
 * upper-case revision text, and orders versions by those three parts in turn. The constructor
 * splits the text, CompareTo holds the ordering that the < and > operators reuse, and ToString
 * joins the parts back with the major formatted to one decimal.
 */
using System;
using System.Globalization;

namespace Telvovel.XBF
{
    public class XBComponentVersion : IComparable<XBComponentVersion>
    {
        #region Fields

        protected double _majorVersion;
        protected int _minorVersion;
        protected string _minorRevision = "";

        #endregion Fields

        #region Properties

        public double MajorVersion
        {
            get { return _majorVersion; }
        }

        public string MinorRevision
        {
            get { return _minorRevision; }
        }

        public int MinorVersion
        {
            get { return _minorVersion; }
        }

        #endregion Properties

        #region ctor

        public XBComponentVersion(string version)
        {

        // An empty string leaves major 0, minor 0 and an empty revision; a null string is not
        // accepted because Length is read first.
        if (version.Length == 0)
            {
                return;
            }

        string minorText = "";
        if (version.Contains("."))
        {
            int startMinVersion = version.IndexOf(".");
            if (version.Length > startMinVersion + 1)
            {
                // Major takes the text up to one digit after the first dot, so "2.35a" gives major
                // 2.3 and the rest "5a". TryParse reads the dot in any culture, and failure leaves
                // zero.
                Double.TryParse(version.Substring(0, startMinVersion + 2), NumberStyles.Float, CultureInfo.InvariantCulture, out _majorVersion);
                minorText = version.Substring(startMinVersion + 2);
            }
            else
            {
                // A trailing dot, as in "3.", leaves nothing after it, so major is read from the
                // text before the dot and there is no minor or revision.
                Double.TryParse(version.Substring(0, startMinVersion), NumberStyles.Float, CultureInfo.InvariantCulture, out _majorVersion);
            }
        }
            else
            {
                // Without a dot the whole text must parse as a number, so "3a" gives major 0.
                Double.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out _majorVersion);
            }

        if (minorText.Length > 0 && Char.IsDigit(minorText[0]))
            {
                // Only one digit becomes the minor version; a letter there is left for the
                // revision, so "2.3b" keeps minor 0 and revision "B".
                Int32.TryParse(minorText.Substring(0, 1), out _minorVersion);
                minorText = minorText.Substring(1);
            }

        if (minorText.Length > 0)
            {
                // Everything after the minor digit is kept as the revision, so "2.35ab" gives
                // revision "AB".
                _minorRevision = minorText.ToUpper();
            }
    }

        #endregion ctor

        #region Comparison Operators

        /// <summary>
        /// Example: "2.35a" and "2.36" share major 2.3, and minor 5 is below 6, so the first is
        /// smaller. Only equal numbers fall back to the revision text, where an empty revision
        /// sorts first.
        /// </summary>
        public int CompareTo(XBComponentVersion other)
        {
            if (object.ReferenceEquals(this, other))
            {
                return 0;
            }

            if (other == null)
            {
                return 1;
            }

            int result = MajorVersion.CompareTo(other.MajorVersion);
            if (result == 0)
            {
                result = MinorVersion.CompareTo(other.MinorVersion);
                if (result == 0)
                {
                    result = MinorRevision.CompareTo(other.MinorRevision);
                }
            }
            return result;
        }

        public static bool operator <(XBComponentVersion lhs, XBComponentVersion rhs)
        {
            if (object.ReferenceEquals(lhs, rhs))
            {
                return false;
            }

            // No == overload is defined, so these null checks compare references; null sorts below
            // any version, and two nulls are neither less nor greater.
            if (lhs == null)
            {
                return true;
            }

            if (rhs == null)
            {
                return false;
            }

            int result = lhs.CompareTo(rhs);
            return result < 0;
        }

        public static bool operator >(XBComponentVersion lhs, XBComponentVersion rhs)
        {
            if (object.ReferenceEquals(lhs, rhs))
            {
                return false;
            }

            if (lhs == null)
            {
                return false;
            }

            if (rhs == null)
            {
                return true;
            }

            int result = lhs.CompareTo(rhs);
            return result > 0;
        }

        #endregion

        #region Methods

        public override string ToString()
        {
        // For "2.35a" this gives "2.3" + "5" + "A", which is "2.35A". A version with no minor
        // digit still prints minor 0, so "2.3b" becomes "2.30B".
        return this.MajorVersion.ToString("f1") + this.MinorVersion.ToString() + this.MinorRevision;
        }

        #endregion Methods
    }
}
