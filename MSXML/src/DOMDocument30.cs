using System.Xml;

namespace MSXML2
{
    /// <summary>
    /// The document members that the catalogue calls use: load from text and read back as text.
    /// </summary>
    public interface IXMLDOMDocument2
    {
        bool loadXML(string bstrXML);

        string xml { get; }
    }

    /// <summary>
    /// An XML document kept in System.Xml, so callers work without the COM library.
    /// </summary>
    public class DOMDocument30Class : IXMLDOMDocument2
    {
        private readonly XmlDocument document = new XmlDocument();

        /// <summary>
        /// Like the COM method, text that is no well-formed XML answers false and leaves the document empty.
        /// </summary>
        public bool loadXML(string bstrXML)
        {
            try
            {
                document.LoadXml(bstrXML);
                return true;
            }
            catch (XmlException)
            {
                document.RemoveAll();
                return false;
            }
        }

        public string xml
        {
            get { return document.OuterXml; }
        }
    }
}
