using System.Xml.Linq;

namespace Telvovel.XBF.Settings
{
    /// <summary>
    /// A tag version update from the builder config's DataUpdates/FileName entries: the element
    /// text names an XSLT file, or, when empty, ClassID.FunctionName is called with the tag XML.
    /// </summary>
    public class TagUpdate
    {
        public TagUpdate(XElement update)
        {
            Version = (string)update.Attribute("Version") ?? "";
            ClassID = (string)update.Attribute("ClassID") ?? "";
            FunctionName = (string)update.Attribute("FunctionName") ?? "";
            File = update.Value;
        }

        public string Version { get; private set; }
        public string File { get; private set; }
        public string ClassID { get; private set; }
        public string FunctionName { get; private set; }
    }
}
