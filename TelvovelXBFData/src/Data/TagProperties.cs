/// <remarks/>
namespace Telvovel.XBF.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    [Serializable]
    [XmlTypeAttribute(AnonymousType=true)]
    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    public enum TagProperties 
    {
        /// <remarks/>
        PartNumber,

        /// <remarks/>
        Quantity,

        /// <remarks/>
        ConfigurationValid,

        /// <remarks/>
        PerformanceValid,

        /// <remarks/>
        Valid,
    }
}
