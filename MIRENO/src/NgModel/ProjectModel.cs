/*
 * Holds the project record and a list that XmlSerializer reads and writes with a PROJECTLIST root
 * and one PROJECT element per project.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MIRENO.NgModel
{     
    public class Project
    {
        public string ProjectID { get; set; }
        public string ProjectName { get; set; }
        public string ProjectOwner { get; set; }
        public string ProjectCustomer { get; set; }
        public int ProjectStatus { get; set; }
        public object ProjectResult { get; set; }
        public string LastModifiedBy { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
    }

    [XmlRoot(ElementName = "PROJECTLIST")]
    public class ProjectList
    {
        /// <summary>
        /// Each item's child elements take the Project property names, since Project carries no XML
        /// attributes.
        /// </summary>
        [XmlElement(ElementName = "PROJECT")]
        public List<Project> PROJECT { get; set; }
    }
}
