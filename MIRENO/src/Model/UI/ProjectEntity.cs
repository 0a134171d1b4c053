/*
 * Defines the XML shapes for projects and tags read and written by XmlSerializer. These are single
 * Project and Tag records, plain lists of each, and paged lists that add totals. The list classes
 * write their items as repeated Project or Tag elements directly under the root, with no wrapper
 * element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace MIRENO.Model.UI
{
    /// <summary>
    /// set properties of Project Entity 
    /// </summary>
    [XmlRoot("Project")]
    public class ProjectEntity
    {
        /// <summary>
        /// A Guid is written in its standard hyphenated text form.
        /// </summary>
        [XmlElement("ProjectId")]
        public Guid PROJECTID { get; set; }
        [XmlElement("ProjectName")]
        public string NAME { get; set; }
        [XmlElement("LastModified")]
        public string LASTMODIFIED { get; set; }

    }

    [XmlRoot("ProjectList")]
    public class ProjectEntityList
    {
        [XmlElement("Project")]
        public List<ProjectEntity> PROJECT { get; set; }        
    }

    /// <summary>
    /// Shares the ProjectList root name with ProjectEntityList, so a document rooted at ProjectList
    /// can be read as either class; totals missing from the XML stay zero.
    /// </summary>
    [XmlRoot("ProjectList")]
    public class ProjectPageEntityList
    {
        [XmlElement("Project")]
        public List<ProjectEntity> PROJECT { get; set; }

        [XmlElement("TotalCount")]
        public int TotalCount { get; set; }

        [XmlElement("TotalPages")]
        public int TotalPages { get; set; }
    }


    [XmlRoot("Tag")]
    public class TagEntity
    {
        [XmlElement("TagId")]
        public Guid TAGID { get; set; }

        /// <summary>
        /// The string property ID is stored under Legacy_TagId, separate from the Guid held in
        /// TAGID.
        /// </summary>
        [XmlElement("Legacy_TagId")]
        public string ID { get; set; }

        [XmlElement("TagName")]
        public string TagName { get; set; }

        [XmlElement("LASTMODIFIEDDATE")]
        public string LASTMODIFIEDDATE { get; set; }

        [XmlElement("PDSG")]
        public string PDSG { get; set; }

        [XmlElement("ValidForImport")]
        public string ValidForImport { get; set; }

        [XmlElement("TagVersion")]
        public string TagVersion { get; set; }

        /// <summary>
        /// With no attribute, XmlSerializer still writes this property as an element named TagQty;
        /// TagModel below works the same way.
        /// </summary>
        public int TagQty { get; set; }

        [XmlElement("ColState")]
        public string ColState { get; set; }
        [XmlElement("ColSelector")]
        public bool ColSelector { get; set; }

        [XmlElement("ColStatus")]
        public string ColStatus { get; set; }

        [XmlElement("ProjectName")]
        public string ProjectName { get; set; }
        [XmlElement("ProjId")]
        public string ProjId { get; set; }

        public string TagModel { get; set; }
    }
    [XmlRoot("TagList")]
    public class TagEntityList
    {
        [XmlElement("Tag")]
        public List<TagEntity> TAG { get; set; }
    }

    /// <summary>
    /// Like the project pair above, this shares the TagList root with TagEntityList and adds only
    /// the two totals.
    /// </summary>
    [XmlRoot("TagList")]
    public class TagPageEntityList
    {
        [XmlElement("Tag")]
        public List<TagEntity> TAG { get; set; }

        [XmlElement("TotalCount")]
        public int TotalCount { get; set; }

        [XmlElement("TotalPages")]
        public int TotalPages { get; set; }


    }
}
