/// <remarks/>
namespace Telvovel.XBF.Settings
{
	using System;
	using System.Xml.Serialization;
	using System.CodeDom.Compiler;

	[SerializableAttribute()]
	[XmlType(AnonymousType = true)]
	[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	public enum RulesLoadMethodName
	{
		LoadFromXML,
		LoadFromStream,
	}
}
