using System;
using Telvovel.XBF.Xml;

namespace Telvovel.XBF.Data
{
    /// <summary>
    /// Defines an exception that can be thrown while loading a tag.
    /// </summary>
    internal class TagLoadException : TagException
    {
        /// <summary>
        /// Both constructors require a load method, so every instance records which TagLoadMethod
        /// was in use when loading failed.
        /// </summary>
        private TagLoadMethod _tagLoadMethod;

        /// <summary>
        /// Initializes a new instance of the TagLoadException class.
        /// </summary>
        public TagLoadException(TagLoadMethod tagLoadMethod, string message)
            : base(message)
        {
            _tagLoadMethod = tagLoadMethod;
        }

        /// <summary>
        /// Initializes a new instance of the TagLoadException class.
        /// </summary>
        public TagLoadException(TagLoadMethod tagLoadMethod, string message, Exception innerException)
            : base(message, innerException)
        {
            _tagLoadMethod = tagLoadMethod;
        }
    }
}
