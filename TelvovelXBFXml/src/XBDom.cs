#region

using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Telvovel.XBF;

#endregion

namespace Telvovel.XBF.Xml
{
    /// <summary>
    /// Provides a collection of static xml helper methods
    /// for manipulating Xelement trees
    /// </summary>
    public abstract class XBDom : XBObject
    {
        #region Constructors

        /// <summary>
        /// default ctor
        /// </summary>
        public XBDom() { }

        /// <summary>
        /// ctor that takes an xelement
        /// </summary>
        /// <param name="element"></param>
        public XBDom(XElement element)
        {
            // This calls the abstract, virtual Load from the constructor. The subclass override
            // therefore runs before the subclass's own constructor body and field setup.
            Load(element);
        }

        /// <summary>
        /// ctor that takes an xdocument
        /// </summary>
        /// <param name="document"></param>
        public XBDom(XDocument document)
        {
            Load(document);
        }

        /// <summary>
        /// ctor that takes an xml string
        /// </summary>
        /// <param name="xml"></param>
        public XBDom(string xml)
        {
            Load(xml);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This value is returned by the int readers when the text is missing or not an integer. A
        /// stored value equal to it cannot be told apart from a failure.
        /// </summary>
        public const int BadIntValue = -999999;
        /// <summary>
        /// internal protected member holding reference to tree root
        /// </summary>
        protected XElement _rootElement;

        #endregion

        #region Methods

        /// <summary>
        /// dispose of object safely and nicely
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The guard makes a repeated Dispose do nothing. Afterwards the root is cleared, so
            // IsLoaded reports false.
            if (!IsDisposed)
            {
                _rootElement = null;
                base.Dispose(disposing);
            }
        }

        #endregion

        #region Properties and Indexers

        /// <summary>
        /// Determines if the root of the Xml tree has been set
        /// </summary>
        public bool IsLoaded { get {  return RootElement != null;  } }


        #region RootElement

        /// <summary>
        /// Property retrieving the root element of the instances Xml tree
        /// </summary>
        public XElement RootElement { get { return _rootElement; } }

        #endregion RootElement
        #endregion

        #region LoadXml

        /// <summary>
        /// Loads an Xml tree
        /// </summary>
        /// <param name="element"></param>
        public abstract void Load(XElement element);

        /// <summary>
        /// Load Xml as an XDocument object
        /// </summary>
        /// <param name="document"></param>
        public virtual void Load(XDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }
            // A document with no root passes null on to the abstract Load. Handling that case is
            // left to the subclass.
            Load(document.Root);
        }

        /// <summary>
        /// Load Xml from a string
        /// </summary>
        /// <param name="xml"></param>
        public virtual void Load(string xml)
        {
            // XElement.Parse throws on malformed text or on null, before any load happens.
            var element = XElement.Parse(xml);
            Load(element);
        }

        #endregion LoadXml

        #region Formatting
        /// <summary>
        /// The value is dynamic, so the checks below test its runtime type. Types other than bool
        /// and double fall through to their own ToString, which may depend on the current culture.
        /// A null value becomes an empty string, not a missing value.
        /// </summary>
        public static string FormatValueForXML(dynamic value)
        {
            if (value == null)
            {
                return "";
            }
            if (value is bool)
            {
                // Flags are written as "-1" for true and "0" for false. The bool readers accept
                // any nonzero integer as true, so a value written here reads back as true.
                return (bool)value ? "-1" : "0";
            }
            if (value is double)
            {
                // A zero double is written as "0" because the "#" pattern would give an empty
                // string for it. The pattern uses invariant culture, at most ten decimals and no
                // trailing zeros, so 2.5 gives "2.5" and 1.23456789012 gives "1.2345678901".
                // Values below 1 lose the leading zero, so 0.5 gives ".5".
                return value == 0 ? "0" : ((double)value).ToString("#.##########", CultureInfo.InvariantCulture);
            }
            return value.ToString();
        }
        #endregion

        #region Attributes

        #region GetAttribute

        /// <summary>
        /// Get an Attribute of the element found by an xPath
        /// starting to search from the root of an 
        /// XElement tree.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="xPath"></param>
        /// <param name="attribute"></param>
        /// <returns>the found attribute or null</returns>
        public static XAttribute GetAttribute(XElement root, string xPath, string attribute)
        {
            var element = GetElement(root, xPath);
            // When the element is missing, this returns null instead of throwing. The caller
            // cannot tell a missing element from a missing attribute.
            return element == null ? null : element.Attribute(attribute);
        }

        #endregion GetAttribute

        #region GetAttributeAsString

        /// <summary>
        /// Get an Attribute converted to a string 
        /// starting to search from the root of an 
        /// XElement tree.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="xPath"></param>
        /// <param name="attribute"></param>
        /// <returns>"" or the found attribute's string value </returns>
        public static string GetAttributeValueAsString(XElement root, string xPath, string attribute)
        {
            var foundAttribute = GetAttribute(root, xPath, attribute);
            // Both a missing element and a missing attribute give "", the same as an attribute
            // that is present but empty.
            return foundAttribute == null ? "" : foundAttribute.Value;
        }

        #endregion GetAttributeAsString

        #region GetAttributeAsBool

        /// <summary>
        /// Get an Attribute converted to a bool
        /// starting to search from the root of an 
        /// XElement tree.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="xPath"></param>
        /// <param name="attribute"></param>
        /// <returns>the found attribute's bool value, false otherwise</returns>
        public static bool GetAttributeValueAsBool(XElement root, string xPath, string attribute)
        {
            var text = GetAttributeValueAsString(root, xPath, attribute);
            bool returnValue;
            // Text that bool.TryParse rejects is tried as an integer, so both "True" and "-1" read
            // as true. Empty or other text reads as false, as does a missing attribute.
            if (bool.TryParse(text, out returnValue))
            {
                return returnValue;
            }
            int intValue;
            if (int.TryParse(text, out intValue))
            {
                return intValue != 0;
            }
            return false;
        }

        #endregion GetAttributeAsBool

        #endregion
        
        #region Elements

        #region GetElement

        /// <summary>
        /// Gets the first element with the given name,
        /// searching deeply or shallowly
        /// </summary>
        /// <param name="root"></param>
        /// <param name="name"></param>
        /// <param name="searchDescendants"> </param>
        /// <returns>the found element or null</returns>
        public static XElement GetElement(XElement root, string name, bool searchDescendants)
        {
            XElement element = null;
            if (searchDescendants)
            {
                // Descendants searches in document order at any depth and returns the first match.
                // Element only looks at direct children. When no element matches, null is
                // returned. A null root throws here.
                element = root.Descendants(name).FirstOrDefault();
            } else
            {
                element = root.Element(name);
            }            
            return element;
        }

        /// <summary>
        /// Gets the element found by an xPath
        /// </summary>
        /// <param name="root"></param>
        /// <param name="xPath"></param>
        /// <returns>the found element or null</returns>
        public static XElement GetElement(XElement root, string xPath)
        {
            // XPathSelectElement returns the first matching element or null. An XPath that selects
            // something other than an element, or that is malformed, throws instead of returning
            // null.
            XElement element = root.XPathSelectElement(xPath);
            return element;
        }

        #endregion GetElement

        #region GetElementValueAsBool

        /// <summary>
        /// Gets the first element value occurrance from an XML tree
        /// and converts it to a bool
        /// </summary>
        /// <param name="root"> The node in the tree to start searching from</param>
        /// <param name="name">The name of the element to search for</param>
        /// <param name="searchDescendants"> whether to search deeply or shallowly</param>
        /// <returns> the bool if it was a bool, false otherwise</returns>
        public static bool GetElementValueAsBool(XElement root, string name, bool searchDescendants)
        {
            var text = GetElementValueAsString(root, name, searchDescendants);
            bool returnValue;
            // This uses the same rules as the attribute reader: first the bool literal, then any
            // nonzero integer counts as true, and anything else, including a missing element,
            // reads as false.
            if (bool.TryParse(text, out returnValue))
            {
                return returnValue;
            }
            int intValue;
            if (int.TryParse(text, out intValue))
            {
                return intValue != 0;
            }
            return false;
        }

        /// <summary>
        /// Gets the first element value occurrance from an XML tree
        /// and converts it to a bool
        /// </summary>
        /// <param name="root"> The node in the tree to start searching from</param>
        /// <param name="xPath">The xPath to the element to search for</param>
        /// <returns> the bool if it was a bool, false otherwise</returns>
        public static bool GetElementValueAsBool(XElement root, string xPath)
        {
            var text = GetElementValueAsString(root, xPath);
            bool returnValue;
            // This is the XPath form of the same bool rules. It returns false when the element is
            // missing or when its text is not a bool or an integer.
            if (bool.TryParse(text, out returnValue))
            {
                return returnValue;
            }
            int intValue;
            if (int.TryParse(text, out intValue))
            {
                return intValue != 0;
            }
            return false;
        }

        #endregion GetElementValueAsBool

        #region GetElementValueAsDateTime

        /// <summary>
        /// Gets the first element value occurrance from an XML tree
        /// and converts it to a DateTime
        /// </summary>
        /// <param name="root"> The node in the tree to start searching from</param>
        /// <param name="name">The name of the element to search for</param>
        /// <param name="searchDescendants"> whether to search deeply or shallowly</param>
        /// <returns> the DateTime if it was a DateTime, DateTime.MinValue otherwise</returns>
        public static DateTime GetElementValueAsDateTime(XElement root, string name, bool searchDescendants)
        {
            var text = GetElementValueAsString(root, name, searchDescendants);
            DateTime returnValue;
            // DateTime.TryParse uses the current culture. A missing element, empty text or
            // unparsable text all give DateTime.MinValue.
            return DateTime.TryParse(text, out returnValue) ? returnValue : DateTime.MinValue;
        }

        /// <summary>
        /// Gets the first element value occurrance from an XML tree
        /// and converts it to a DateTime
        /// </summary>
        /// <param name="root"> The node in the tree to start searching from</param>
        /// <param name="xPath">The xPath to the element to search for</param>
        /// <returns> the DateTime if it was a DateTime, DateTime.MinValue otherwise</returns>
        public static DateTime GetElementValueAsDateTime(XElement root, string xPath)
        {
            var text = GetElementValueAsString(root, xPath);
            DateTime returnValue;
            return DateTime.TryParse(text, out returnValue) ? returnValue : DateTime.MinValue;
        }

        #endregion GetElementValueAsDateTime

        #region GetElementValueAsInt

        /// <summary>
        /// Gets the first element value occurrance from an XML tree
        /// and converts it to an int
        /// </summary>
        /// <param name="root"> The node in the tree to start searching from</param>
        /// <param name="name">The name of the element to search for</param>
        /// <param name="searchDescendants"> whether to search deeply or shallowly</param>
        /// <returns> the int if it was an int, BadIntValue otherwise</returns>
        public static int GetElementValueAsInt(XElement root, string name, bool searchDescendants)
        {
            var text = GetElementValueAsString(root, name, searchDescendants);
            int returnValue;
            // When the element is missing, its text is empty, so parsing fails and BadIntValue
            // comes back. No exception is thrown.
            return int.TryParse(text, out returnValue) ? returnValue : BadIntValue;
        }

        /// <summary>
        /// Gets the first element value occurrance from an XML tree
        /// and converts it to an int
        /// </summary>
        /// <param name="root"> The node in the tree to start searching from</param>
        /// <param name="xPath"> The xPath to the element to search for</param>
        /// <returns> the int if it was an int, BadIntValue otherwise</returns>
        public static int GetElementValueAsInt(XElement root, string xPath)
        {
            var text = GetElementValueAsString(root, xPath);
            int returnValue;
            return int.TryParse(text, out returnValue) ? returnValue : BadIntValue;
        }

        #endregion GetElementValueAsInt

        #region GetElementValueAsString

        /// <summary>
        /// Gets the first element value occurrance from an XML tree
        /// and converts it to a string
        /// </summary>
        /// <param name="root"> The node in the tree to start searching from</param>
        /// <param name="name">The name of the element to search for</param>
        /// <param name="searchDescendants"> whether to search deeply or shallowly</param>
        /// <returns> the string value of the element if the element exists, "" otherwise</returns>
        public static string GetElementValueAsString(XElement root, string name, bool searchDescendants)
        {
            var element = GetElement(root, name, searchDescendants);
            // Value joins the text of all descendant nodes, so an element with child elements
            // returns their text combined.
            return element == null ? "" : element.Value;
        }

        /// <summary>
        /// Gets the first element value occurrance from an XML tree
        /// and converts it to a string
        /// </summary>
        /// <param name="root"> The node in the tree to start searching from</param>
        /// <param name="xPath">The xPath to the element to search for</param>
        /// <returns> the string value of the element if the element exists, "" otherwise</returns>
        public static string GetElementValueAsString(XElement root, string xPath)
        {
            var element = GetElement(root, xPath);
            return element == null ? "" : element.Value;
        }

        #endregion GetElementValueAsString

        #endregion Get Elements

        #region SetValue

        /// <summary>
        /// Sets an attribute's value in an XElement tree 
        /// under a given node
        /// </summary>
        /// <param name="root"></param>
        /// <param name="name"></param>
        /// <param name="attribute"></param>
        /// <param name="value">The value to set the attribute's value at. It should handle all types gracefully</param>
        /// <param name="searchDescendants"> </param>
        /// <returns>true if the element was found, false otherwise</returns>
        public static bool SetAttributeValue(XElement root, string name, string attribute, object value, bool searchDescendants)
        {
            var element = GetElement(root, name, searchDescendants);
            // A missing element reaches the overload below as null and gives false. Nothing is
            // created.
            return SetAttributeValue(element, attribute, value);
        }

        /// <summary>
        /// Sets an attribute's value in an XElement tree 
        /// under a given node
        /// </summary>
        /// <param name="root"></param>
        /// <param name="xPath"></param>
        /// <param name="attribute"></param>
        /// <param name="value">The value to set the attribute's value at. It should handle all types gracefully</param>
        /// <returns>true if the element was found, false otherwise</returns>
        public static bool SetAttributeValue(XElement root, string xPath, string attribute, object value)
        {
            var element = GetElement(root, xPath);
            return SetAttributeValue(element, attribute, value);
        }

        /// <summary>
        /// Sets an attribute's value on a given element
        /// </summary>
        /// <param name="targetElement" type="System.Xml.Linq.XElement">
        /// </param>
        /// <param name="attribute" type="string">
        /// </param>
        /// <param name="value" type="object">
        /// The attribute's new value. It should handle all types gracefully
        /// </param>
        /// <returns>true if the element was given, false otherwise</returns>
        public static bool SetAttributeValue(XElement targetElement, string attribute, dynamic value)
        {
            if (targetElement != null)
            {
                // Because the formatter maps null to "", the attribute is kept with an empty value
                // rather than removed.
                targetElement.SetAttributeValue(attribute, FormatValueForXML(value));
                return true;
            }
            return false;
        }

        #region SetElementValue

        /// <summary>
        /// Sets an element's value in an XElement tree 
        /// under a given node
        /// </summary>
        /// <param name="root"></param>
        /// <param name="name"></param>
        /// <param name="value">The value to set the element's value to. It should handle all types gracefully</param>
        /// <param name="searchDescendants"> </param>
        /// <returns>true if the element was found, false otherwise</returns>
        public static bool SetElementValue(XElement root, string name, object value, bool searchDescendants)
        {
            var element = GetElement(root, name, searchDescendants);
            // A missing element gives false and the tree is left unchanged.
            return SetElementValue(element, value);
        }

        /// <summary>
        /// Sets an element's value in an XElement tree 
        /// under a given node
        /// </summary>
        /// <param name="root"></param>
        /// <param name="xPath"></param>
        /// <param name="value">The value to set the element's value to. It should handle all types gracefully</param>
        /// <returns>true if the element was found, false otherwise</returns>
        public static bool SetElementValue(XElement root, string xPath, object value)
        {
            var element = GetElement(root, xPath);
            return SetElementValue(element, value);
        }

        /// <summary>
        /// Sets a given element's value
        /// </summary>
        /// <param name="targetElement" type="System.Xml.Linq.XElement">
        /// </param>
        /// <param name="value" type="object">
        /// The value to set the element's value to. It should handle all types gracefully
        /// </param>
        /// <returns>true if the element was given, false otherwise</returns>
        public static bool SetElementValue(XElement targetElement, dynamic value)
        {
            if (targetElement != null)
            {
                // Setting Value replaces all child nodes, including child elements, with a single
                // text node.
                targetElement.Value = FormatValueForXML(value);
                return true;
            }
            return false;
        }

        #endregion SetElementValue
        #endregion SetValue
    }
}
