using System;

namespace Telvovel.XBF.Xml
{
    /// <summary>
    /// Base exception for errors found in a tag's XML.
    /// </summary>
    public class TagException : ApplicationException
    {
        public TagException()
        {
        }

        public TagException(string message)
            : base(message)
        {
        }

        public TagException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Thrown when SAP XML cannot be rendered for a tag.
    /// </summary>
    public class SAPXmlTagException : TagException
    {
        public SAPXmlTagException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when a tag version update cannot be performed.
    /// </summary>
    public class TagUpdateException : TagException
    {
        public TagUpdateException(string message)
            : base(message)
        {
        }

        public TagUpdateException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
