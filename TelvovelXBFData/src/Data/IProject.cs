namespace Telvovel.XBF.Data
{
	using System.Xml.XPath;
	using System.Xml.Linq;
	using Telvovel.XBF.Xml;


    /// <summary>
    /// Provides the identity for the <see cref="Project"/> class.
    /// </summary>
    public interface IProject : IXBPMTObject
    {
        /// <summary>
        /// Gets an instance of the loaded Repository object
        /// </summary>
        Repository Repository { get; }


        /// <summary>
        /// Returns the copy's XML. By default newName is null and the tag tree is refreshed.
        /// </summary>
        XElement TagCopy(ITag tag, string newName = null, bool refreshTagsInTree = true);
        bool TagDelete(ITag tag);
    }
}
