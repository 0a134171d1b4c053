/*
 * Loads project XML by taking the first PROJECT element at or below the given element as the root,
 * and rejects null input or input without one; each constructor passes its input on to the base
 * class.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Telvovel.XBF.Xml
{
    public class ProjectXBDom : XBDom
    {
        #region Private Fields & Properties

        #region Constructors

        public ProjectXBDom()
            : base()
        { }

        public ProjectXBDom(XElement element)
            : base(element)
        { }

        public ProjectXBDom(XDocument document)
            : base(document)
        { }

        public ProjectXBDom(string xml)
            : base(xml)
        { }

        #endregion

        #region Methods

        public override void Load(XElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // Find element "PROJECT" as highest node in XML.
            _rootElement = element.DescendantsAndSelf("PROJECT").FirstOrDefault();

            // _rootElement is assigned before this check, so a failed load leaves it null instead
            // of keeping an earlier loaded root.
            if (_rootElement == null)
            {
                throw new ArgumentException("No <PROJECT> element was found.");
            }
        }
        #endregion
        #endregion
    }
}
