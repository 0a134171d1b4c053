/*
 * Describes a rules settings block for XmlSerializer: a list of load methods, each keyed by a
 * RulesLoadMethodName and carrying three separate lists of parameter and value pairs. The values
 * stay strings here, and nothing in these classes converts or applies them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvovel.XBF.Settings
{
    /// <summary>
    /// A builder's rules settings: the parameter values set around each load method.
    /// </summary>
    public class RulesInfo
    {
        [XmlArray(ElementName = "LoadMethods")]
        [XmlArrayItem(ElementName = "LoadMethod")]
        public List<RulesInfoLoadMethod> LoadMethods { get; set; } = new List<RulesInfoLoadMethod>();
    }

    public class RulesInfoLoadMethod
    {
        /// <summary>
        /// XmlSerializer maps the name attribute onto the enum and throws when the text matches no
        /// enum member.
        /// </summary>
        [XmlAttribute(AttributeName = "name")]
        public RulesLoadMethodName Name { get; set; }

        /// <summary>
        /// Each of the three lists starts empty, so a missing wrapper element gives an empty list,
        /// not null.
        /// </summary>
        [XmlArray(ElementName = "PreLoadValues")]
        [XmlArrayItem(ElementName = "Value")]
        public List<RulesInfoValue> PreLoadValues { get; set; } = new List<RulesInfoValue>();

        [XmlArray(ElementName = "PostLoadValues")]
        [XmlArrayItem(ElementName = "Value")]
        public List<RulesInfoValue> PostLoadValues { get; set; } = new List<RulesInfoValue>();

        [XmlArray(ElementName = "PostInitValues")]
        [XmlArrayItem(ElementName = "Value")]
        public List<RulesInfoValue> PostInitValues { get; set; } = new List<RulesInfoValue>();
    }

    public class RulesInfoValue
    {
        /// <summary>
        /// Neither attribute has a default, so an absent attribute leaves null.
        /// </summary>
        [XmlAttribute(AttributeName = "paramFullName")]
        public string ParamFullName { get; set; }

        [XmlAttribute(AttributeName = "value")]
        public string Value { get; set; }
    }
}
