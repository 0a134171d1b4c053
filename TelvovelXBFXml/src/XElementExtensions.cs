/*
 * Exposes five XBDom static lookups as XElement extension methods. Each one passes its arguments
 * through unchanged and returns XBDom's result. Behaviour on a missing element, on a value that
 * does not parse or on a null root is therefore whatever XBDom does.
 */
using System;
using System.Xml.Linq;

namespace Telvovel.XBF.Xml
{
    /// <summary>
    /// Extension forms of the XBDom XPath helpers, for callers that read an XElement tree directly.
    /// </summary>
    public static class XElementExtensions
    {
        public static XElement GetElement(this XElement root, string xPath)
        {
            return XBDom.GetElement(root, xPath);
        }

        public static string GetElementValueAsString(this XElement root, string xPath)
        {
            return XBDom.GetElementValueAsString(root, xPath);
        }

        public static string GetElementValueAsString(this XElement root, string name, bool searchDescendants)
        {
            return XBDom.GetElementValueAsString(root, name, searchDescendants);
        }

        public static int GetElementValueAsInt(this XElement root, string xPath)
        {
            return XBDom.GetElementValueAsInt(root, xPath);
        }

        public static DateTime GetElementValueAsDateTime(this XElement root, string xPath)
        {
            return XBDom.GetElementValueAsDateTime(root, xPath);
        }
    }
}
