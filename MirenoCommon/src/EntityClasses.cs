using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Mireno.Common
{
    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false, ElementName = "PROJECT")]
    public class HybrisEntity
    {
        public PROJECTATTRIBUTES_LIST ATTRIBUTES_LIST { get; set; }

        [XmlArrayItem("TAG", IsNullable = false)]
        public PROJECTTAG[] TAGS { get; set; }

        [XmlArrayItem("MESSAGE", IsNullable = false)]
        public string[] MESSAGES { get; set; }

        [XmlAttribute()]
        public string HYBRIS_ID { get; set; }

        [XmlAttribute()]
        public string NAME { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class PROJECTATTRIBUTES_LISTJOB
    {
        [XmlAttribute()]
        public string HYBRIS_ID { get; set; }

        [XmlAttribute()]
        public string NAME { get; set; }

        [XmlAttribute()]
        public string ECAT_PROJECTID { get; set; }

        [XmlAttribute()]
        public string LEGACY_PROJECTNAME { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class PROJECTTAGATTRIBUTES_LIST
    {
        public string BUILDVERSION { get; set; }

        public string MARKFOR { get; set; }

        public string PDSG { get; set; }

        public string LEGACY_TAGID { get; set; }

        public string BLOB { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class PROJECTTAGBASEUNIT
    {
        [XmlArrayItem("DESCRIPTION", IsNullable = false)]
        public string[] EXTENDED_DESCRIPTIONS { get; set; }

        public PROJECTTAGBASEUNITATTRIBUTES_LIST ATTRIBUTES_LIST { get; set; }

        [XmlArrayItem("COMPONENT", IsNullable = false)]
        public PROJECTTAGBASEUNITCOMPONENT[] COMPONENTS { get; set; }

        public object SAP_XML { get; set; }

        [XmlAttribute()]
        public int SEQUENCE { get; set; }

        [XmlAttribute()]
        public string ID { get; set; }

        [XmlAttribute()]
        public string PARTNUMBER { get; set; }

        [XmlAttribute()]
        public int QUANTITY { get; set; }

        [XmlAttribute()]
        public string PRICE { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class PROJECTTAGBASEUNITATTRIBUTES_LIST
    {
        public string UNITCOST { get; set; }

        public string DELIVERYGROUP { get; set; }

        public string SUPPLIER { get; set; }

        public string TYPEOFSALE { get; set; }

        public string TON { get; set; }

        public string CFM { get; set; }

        public string ATTRIBUTE1 { get; set; }

        public string ATTRIBUTE2 { get; set; }

        public string ATTRIBUTE3 { get; set; }

        public string ATTRIBUTE4 { get; set; }

        public string ATTRIBUTE5 { get; set; }

        public string PREORDERREQ { get; set; }

        public PROJECTTAGSTAGBASEUNITSBASEUNITATTRIBUTES_LISTETO ETO { get; set; }

        public string STATUS { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class PROJECTTAGBASEUNITCOMPONENT
    {

        public string SAP_XML { get; set; }

        public string DESCRIPTION { get; set; }

        public PROJECTTAGBASEUNITCOMPONENTATTRIBUTES_LIST ATTRIBUTES_LIST { get; set; }

        [XmlAttribute()]
        public int SEQUENCE { get; set; }

        [XmlAttribute()]
        public string TYPE { get; set; }

        [XmlAttribute()]
        public string PARTNUMBER { get; set; }

        [XmlAttribute()]
        public string QUANTITY { get; set; }

        [XmlAttribute()]
        public string PRICE { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class PROJECTTAGBASEUNITCOMPONENTATTRIBUTES_LIST
    {
        public string UNITCOST { get; set; }

        public string DELIVERYGROUP { get; set; }

        public string SUPPLIER { get; set; }

        public string TYPEOFSALE { get; set; }

        public string TON { get; set; }

        public string CFM { get; set; }

        public string ATTRIBUTE1 { get; set; }

        public string ATTRIBUTE2 { get; set; }

        public string ATTRIBUTE3 { get; set; }

        public string ATTRIBUTE4 { get; set; }

        public string ATTRIBUTE5 { get; set; }

        public string PREORDERREQ { get; set; }

        public PROJECTTAGSTAGBASEUNITSBASEUNITCOMPONENTSCOMPONENTATTRIBUTES_LISTETO ETO { get; set; }

        public string STATUS { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class PROJECTATTRIBUTES_LIST
    {
        public PROJECTATTRIBUTES_LISTJOB JOB { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class PROJECTTAG
    {
        public PROJECTTAGATTRIBUTES_LIST ATTRIBUTES_LIST { get; set; }

        [XmlArrayItem("BASEUNIT", IsNullable = false)]
        public PROJECTTAGBASEUNIT[] BASEUNITS { get; set; }

        [XmlAttribute()]
        public string NAME { get; set; }

        [XmlAttribute()]
        public string ECAT_TAGID { get; set; }

        [XmlAttribute()]
        public string LAST_MODIFIED { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class PROJECTTAGSTAGBASEUNITSBASEUNITATTRIBUTES_LISTETO
    {
        [XmlAttribute()]
        public string ETODESCRIPTION { get; set; }

        [XmlText()]
        public string Value { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class PROJECTTAGSTAGBASEUNITSBASEUNITCOMPONENTSCOMPONENTATTRIBUTES_LISTETO
    {
        [XmlAttribute()]
        public string ETODESCRIPTION { get; set; }

        [XmlText()]
        public string Value { get; set; }
    }
}
