using System;
using System.Xml.Serialization;

namespace HybrisConnect.Model
{
    /// <summary>
    /// Commerce projects, as the project list and search answer them.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class projects
    {
        [XmlElement("project")]
        public project[] project { get; set; }
    }

    [Serializable]
    public class project
    {
        public string id { get; set; }

        public string name { get; set; }
    }

    /// <summary>
    /// The quotes of one commerce project.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class quotes
    {
        [XmlElement("quote")]
        public quote[] quote { get; set; }
    }

    [Serializable]
    public class quote
    {
        public string uid { get; set; }

        public string name { get; set; }
    }

    /// <summary>
    /// The tags stored under one quote.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class tags
    {
        [XmlElement("tag")]
        public tag[] tag { get; set; }
    }

    [Serializable]
    public class tag
    {
        public string id { get; set; }

        public string name { get; set; }
    }
}
