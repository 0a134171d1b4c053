/*
 * Declares the XML-serializable shapes of legacy catalog replies: an error envelope, a project
 * list and a tag list, each mapped element by element through XmlSerializer attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MIRENO.Legacy.LegacyModel
{
    /// <summary>
    /// Root of an error reply. With no element name or namespace given, the root element is named
    /// after the class and has no namespace.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class LegacyECAT
    {
        private sbyte returnErrorField;

        private string errorMessageField;

        /// <summary>
        /// Read as a signed byte, so a reply value that is not numeric or lies outside -128 to 127
        /// makes deserialization fail.
        /// </summary>
        public sbyte returnError
        {
            get
            {
                return this.returnErrorField;
            }
            set
            {
                this.returnErrorField = value;
            }
        }

        public string errorMessage
        {
            get
            {
                return this.errorMessageField;
            }
            set
            {
                this.errorMessageField = value;
            }
        }
    }

    [XmlRoot(ElementName = "PROJECT")]
    public class PROJECT
    {
        /// <summary>
        /// The reply must hold a valid Guid string here, since the property is typed Guid, not
        /// string.
        /// </summary>
        [XmlElement(ElementName = "PROJECTID")]
        public Guid PROJECTID { get; set; }
        [XmlElement(ElementName = "NAME")]
        public string NAME { get; set; }
        [XmlElement(ElementName = "ID")]
        public string ID { get; set; }
        [XmlElement(ElementName = "FOLDER")]
        public string FOLDER { get; set; }
        [XmlElement(ElementName = "CREATED")]
        public string CREATED { get; set; }
        [XmlElement(ElementName = "LASTMODIFIED")]
        public string LASTMODIFIED { get; set; }
    }

    [XmlRoot(ElementName = "PROJECTLIST")]
    public class PROJECTLIST
    {
        /// <summary>
        /// No wrapper element: each PROJECT child of PROJECTLIST becomes one list entry.
        /// </summary>
        [XmlElement(ElementName = "PROJECT")]
        public List<PROJECT> PROJECT { get; set; }
    }

    [XmlRoot(ElementName = "TAG")]
    public class TAG
    {
        [XmlElement(ElementName = "TAGID")]
        public Guid TAGID { get; set; }
        [XmlElement(ElementName = "NAME")]
        public string NAME { get; set; }
        [XmlElement(ElementName = "ID")]
        public string ID { get; set; }
        [XmlElement(ElementName = "TAGINDEXID")]
        public string TAGINDEXID { get; set; }
        [XmlElement(ElementName = "APP")]
        public string APP { get; set; }
        [XmlElement(ElementName = "VER")]
        public string VER { get; set; }
        /// <summary>
        /// VALID, UPTODATE and DATATYPE stay strings; ProjectService compares them to the literals
        /// "-1" and "0".
        /// </summary>
        [XmlElement(ElementName = "VALID")]
        public string VALID { get; set; }
        [XmlElement(ElementName = "TAGVERSION")]
        public string TAGVERSION { get; set; }
        [XmlElement(ElementName = "EQUIPMENTTYPE")]
        public string EQUIPMENTTYPE { get; set; }
        [XmlElement(ElementName = "DATATYPE")]
        public string DATATYPE { get; set; }
        [XmlElement(ElementName = "LASTMODIFIEDDATE")]
        public string LASTMODIFIEDDATE { get; set; }
        [XmlElement(ElementName = "TABLENAME")]
        public string TABLENAME { get; set; }
        [XmlElement(ElementName = "PDSG")]
        public string PDSG { get; set; }
        [XmlElement(ElementName = "UPTODATE")]
        public string UPTODATE { get; set; }
    }

    [XmlRoot(ElementName = "TAGLIST")]
    public class TAGLIST
    {
        /// <summary>
        /// TAG elements sit directly under TAGLIST, one list entry each. TotalCount and TotalPages
        /// are plain integers and must be numeric in the reply.
        /// </summary>
        [XmlElement(ElementName = "TAG")]
        public List<TAG> TAG { get; set; }
        [XmlElement(ElementName = "TotalCount")]
        public int TotalCount { get; set; }
        [XmlElement(ElementName = "TotalPages")]
        public int TotalPages { get; set; }
    }
}
