namespace Telvovel.XBF.Data
{
    using System;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using Telvovel.XBF.Xml;

    /// <summary>
    /// Provides the identity for the <see cref="Tag"/> class.
    /// </summary>
    public interface ITag : IXBPMTObject
    {
        /// <summary>
        /// Gets the validity of the Tag object's configuration.
        /// </summary>
        TagValidity ConfigurationValid { get; }

        /// <summary>
        /// Gets whether or not the Tag's rules contain all the PDSG, Builder, Processor, Content, 
        /// and/or Blower rules.
        /// </summary>
        bool IsRulesBound { get; }

        /// <summary>
        /// Gets whether or not to validate the rules, adding in defaults if not there.
        /// </summary>
        bool IsRulesValidationRequired { get; }

        /// <summary>
        /// Gets a <see cref="string"/> that represents the order number for the tag.
        /// </summary>
        string PartNumber { get; }

        /// <summary>
        /// Gets the validity of the Tag's performance.
        /// </summary>
        TagValidity PerformanceValid { get; }

        /// <summary>
        /// Gets the project that holds the Tag object.
        /// </summary>
        IProject Project { get; }

        /// <summary>
        /// Gets the PDSG (name) of the Tag object.
        /// </summary>
        string PDSG { get; }

        /// <summary>
        /// Gets an instance of the loaded Repository object
        /// </summary>
        Repository Repository { get; }

        /// <summary>
        /// Gets the session ID of the Tag.
        /// </summary>
        string SessionID { get; }

        /// <summary>
        /// Gets the DOM (data object model) for the Tag object.
        /// </summary>
        TagXBDom TagDOM { get; }

        /// <summary>
        /// Gets the validity of the Tag object.
        /// </summary>
        bool Valid { get; }

        /// <summary>
        /// Gets the version of the registered MIRENO COM Object version.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Refreshes from a parsed tag element. ConfigurationValid and PerformanceValid have three
        /// states because TagValidity includes Unknown, while Valid is a plain bool.
        /// </summary>
        void Refresh(XElement tag);
        /// <summary>
        /// Same refresh, with the tag given as XML text instead of an element.
        /// </summary>
        void Refresh(string tagXML);
    }
}
