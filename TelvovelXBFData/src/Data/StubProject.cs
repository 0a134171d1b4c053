/*
 * Gives a project that is loaded from a supplied XML element, or on Retrieve from the proxy's
 * project list entry whose NAME matches. Its save and update hooks do nothing, and save reports
 * success.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Telvovel.XBF.Xml;

namespace Telvovel.XBF.Data
{
    public class StubProject : Project
    {
        public StubProject(Repository repository, XElement projectElement) : base(repository, projectElement)
        {
            // This check runs after the base constructor has already received projectElement.
            if (projectElement == null)
            {
                throw new ArgumentNullException("projectElement");
            }

            DOM.Load(projectElement);
        }

        internal override bool SaveToMIRENO()
        {
            return true;
        }

        internal override void UpdateDOM()
        {
        }

        internal override void UpdateFramework()
        {
        }

        protected override void Retrieve(string projectName)
        {
            XElement projectList = XBFProxy.GetProjectList();

            // First throws InvalidOperationException when no PROJECT has a matching NAME. A
            // PROJECT lacking a NAME element throws inside the predicate.
            XElement projectElement = projectList.Elements("PROJECT").Where(e => e.Element("NAME").Value == projectName).First();
            DOM.Load(projectElement);
        }
    }
}
