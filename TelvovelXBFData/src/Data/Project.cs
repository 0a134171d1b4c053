/*
 * A project's values live in its ProjectXBDom: ID and Name are read from the ID and NAME elements
 * of its root, and IsPopulated follows whether that DOM is loaded. Retrieve hands the current name
 * to the subclass loader before the base step. Tag copy and delete go to the framework proxy of
 * the owning repository with the tag's PDSG and the project's name.
 */
using System;
using System.Xml.Linq;
using Telvovel.XBF.Xml;

namespace Telvovel.XBF.Data
{
    /// <summary>
    /// A MIRENO project read from its PROJECT element (ID, NAME); tag copy and delete go through the
    /// framework proxy.
    /// </summary>
    public abstract class Project : XBPMTObject, IProject
    {
        private readonly Repository _repository;
        private readonly ProjectXBDom _dom = new ProjectXBDom();
        private DateTime _lastModified = DateTime.MinValue;

        protected Project(Repository repository, XElement projectElement)
        {
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            _repository = repository;
        }

        public override XBDom DOM { get { return _dom; } }
        /// <summary>
        /// Read from the DOM on each call, so it follows whatever document is loaded.
        /// </summary>
        public override int ID { get { return XBDom.GetElementValueAsInt(DOM.RootElement, "ID"); } }
        public override bool IsPopulated { get { return DOM.IsLoaded; } }
        /// <summary>
        /// The key is the name, so setting Name changes Key.
        /// </summary>
        public override string Key { get { return Name; } }

        public override DateTime LastModified
        {
            get { return _lastModified; }
            protected set { _lastModified = value; }
        }

        public override string Name
        {
            get { return XBDom.GetElementValueAsString(DOM.RootElement, "NAME"); }
            set { XBDom.SetElementValue(DOM.RootElement, "NAME", value); }
        }

        public Repository Repository { get { return _repository; } }
        public override XBFrameworkProxy XBFProxy { get { return _repository.XBFProxy; } }

        public override void Retrieve()
        {
            // The subclass loads by name first; the base Retrieve runs after it.
            Retrieve(Name);
            base.Retrieve();
        }

        protected abstract void Retrieve(string projectName);

        public XElement TagCopy(ITag tag, string newName = null, bool refreshTagsInTree = true)
        {
            // A null newName is sent as an empty string.
            XElement copy = XBFProxy.TagCopy(tag.PDSG, Name, ID, tag.Name, newName ?? "");
            // Passing false skips the tree refresh; the copy is returned either way.
            if (refreshTagsInTree)
            {
                XBFProxy.RefreshTagsInTree(tag.PDSG, ID);
            }
            return copy;
        }

        public bool TagDelete(ITag tag)
        {
            // Returns the proxy's answer; unlike TagCopy, no project ID is passed.
            return XBFProxy.TagDelete(tag.PDSG, Name, tag.Name);
        }
    }
}
