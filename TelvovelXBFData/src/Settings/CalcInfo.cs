/*
 * Holds a calculation entry read by XmlSerializer and turns its post-calculation update entries
 * into tag transforms. Each PostCalcTagUpdate becomes one TagTransform. Its source is the
 * parameter name when one is given, otherwise the XPath and attribute pair, and its targets are
 * the deserialized TagLocation list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Telvovel.XBF.Calc;
using Telvovel.XBF.Xml;

namespace Telvovel.XBF.Settings
{
    /// <summary>
    /// A builder calculation entry: type, COM ProgID and method, and the tag updates applied after
    /// a successful calculation.
    /// </summary>
    public class CalcInfo
    {
        [XmlAttribute(AttributeName = "type")]
        public CalculationType Type { get; set; }

        [XmlAttribute(AttributeName = RepositoryInfo.CALCS_ATTR_PROGID)]
        public string ProgID { get; set; }

        [XmlAttribute(AttributeName = RepositoryInfo.CALCS_ATTR_METHOD)]
        public string Method { get; set; }

        [XmlArray(ElementName = RepositoryInfo.ELEMENT_POSTCALCTAGUPDATES)]
        [XmlArrayItem(ElementName = RepositoryInfo.ELEMENT_TAGUPDATE)]
        public List<PostCalcTagUpdate> PostCalcTagUpdates { get; set; } = new List<PostCalcTagUpdate>();

        /// <summary>
        /// Key is Type's enum name, so entries with the same Type share a Key.
        /// </summary>
        public string Key { get { return Type.ToString(); } }

        public IEnumerable<ITagTransform> PostCalcTagTransforms
        {
            // Every read builds a new list of new transforms from the current PostCalcTagUpdates.
            get { return PostCalcTagUpdates.Select(u => u.ToTransform()).ToList(); }
        }

        internal void Initialize()
        {
        }
    }

    /// <summary>
    /// Copies one source value (parameter, or XPath and attribute) to its targets.
    /// </summary>
    public class PostCalcTagUpdate
    {
        /// <summary>
        /// All three source strings default to "" instead of null. When the XML omits an attribute,
        /// ToTransform can still test Length.
        /// </summary>
        [XmlAttribute(AttributeName = RepositoryInfo.TAGUPDATE_ATTR_PARAMFULLNAME)]
        public string SourceParamFullName { get; set; } = "";

        [XmlAttribute(AttributeName = RepositoryInfo.TAGUPDATE_ATTR_XPATH)]
        public string SourceXPath { get; set; } = "";

        [XmlAttribute(AttributeName = RepositoryInfo.TAGUPDATE_ATTR_ATTRNAME)]
        public string SourceAttributeName { get; set; } = "";

        [XmlElement(ElementName = RepositoryInfo.ELEMENT_TARGET)]
        public List<TagLocation> Targets { get; set; } = new List<TagLocation>();

        internal ITagTransform ToTransform()
        {
            var transform = new TagTransform();
            // A non-empty parameter name wins even when an XPath is also set. For example,
            // paramFullName "A.B" with xpath "/x" gives a source built from "A.B" alone. If both
            // are empty, the source is built from two empty strings.
            transform.Source = SourceParamFullName.Length > 0
                ? new TagLocation(SourceParamFullName)
                : new TagLocation(SourceXPath, SourceAttributeName);
            // Targets keep their deserialized order.
            transform.Targets.AddRange(Targets);
            return transform;
        }
    }
}
