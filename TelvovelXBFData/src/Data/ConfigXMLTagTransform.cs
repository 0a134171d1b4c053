/*
 * Builds a tag transform from one configuration element. The source location comes from its XPath
 * attribute plus an optional AttributeName attribute, and an optional Eval attribute sets a flag.
 * One target location is added per non-empty XPath child of the element's Updates child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvovel.XBF.Xml;
using System.Xml.Linq;

namespace Telvovel.XBF.Data
{
    class ConfigXMLTagTransform : TagTransform
    {
        private bool _isEval = false;

        /// <summary>
        /// A missing XPath attribute or a missing Updates element makes this constructor throw,
        /// because both are read without checks. BuilderInfo catches such failures and leaves the
        /// element out.
        /// </summary>
        public ConfigXMLTagTransform(XElement tagUpdate)
        {
            Source = new TagLocation(tagUpdate.Attribute("XPath").Value, (tagUpdate.Attribute("AttributeName") == null) ? "" : tagUpdate.Attribute("AttributeName").Value);
            if (tagUpdate.Attribute("Eval") != null)
            {
                String eval = tagUpdate.Attribute("Eval").Value.ToLower();
                // An Eval value other than true or false leaves the flag false, since TryParse
                // writes false on failure.
                Boolean.TryParse(eval, out _isEval);
            }

            IEnumerable<XElement> targets = tagUpdate.Element("Updates").Elements("XPath").Where(t => t.Value.Length > 0);
            TagLocation targetTag;
            foreach (XElement target in targets)
            {
                // A missing Attribute attribute gives an empty attribute name, the same default
                // used for the source.
                targetTag = new TagLocation(target.Value, (target.Attribute("Attribute") == null) ? "" : target.Attribute("Attribute").Value);

                if (targetTag != null)
                {
                    Targets.Add(targetTag);
                }
            }
        }

        public bool IsEval
        {
            get
            {
                return _isEval;
            }
            set
            {
                _isEval = value;
            }
        }
    }
}
