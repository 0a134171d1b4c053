using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace Telvovel.XBF.Xml
{
  public class ElementNotFoundTagException : TagException
  {
    #region Private Fields & Properties

    private string _elementName;

    #region Constructors

    public ElementNotFoundTagException(string elementName)
    {
      _elementName = elementName;
    }

    public ElementNotFoundTagException(string elementName, string message)
      : base(message)
    {
      _elementName = elementName;
    }

    public ElementNotFoundTagException(string elementName, string message, Exception innerException)
      : base(message, innerException)
    {
      _elementName = elementName;
    }

    #endregion

    #endregion
  }

  [Serializable]
  [GeneratedCode("xsd", "2.0.50727.3038")]
  [DesignerCategory("code")]
  public class TagLocation : XBObject, ITagLocation
  {

  #region Private Fields & Properties

    protected string _attributeName;

    protected string _paramFullName;

    protected string _xPath;

    #region Constructors

    public TagLocation()
      : base()
    {
      _xPath = String.Empty;
      _attributeName = String.Empty;
      _paramFullName = String.Empty;
    }

    public TagLocation(string xPath, string attributeName = "")
    {
      _xPath = xPath;
      _attributeName = attributeName;
      _paramFullName = String.Empty;
    }

    public TagLocation(string paramFullName)
    {
      parseXPathOrParamFullName(paramFullName);
    }

    #endregion

    #region Public Methods

    public string GetValue(TagXBDom tagDOM)
    {
      return GetValue(tagDOM, this);
    }

    public void SetValue(TagXBDom tagDOM, dynamic value)
    {
      SetValue(tagDOM, this, value);
    }

    private void parseXPathOrParamFullName(string xPathOrParamFullName, string attributeName = "")
    {
      if (xPathOrParamFullName.IndexOf("Parameters.") == 0)
      {
        _paramFullName = xPathOrParamFullName;
        XPath = "./TAG/L3Rules/Project/Application/System/Product/Rules/Group/Element[@FullName='" + _paramFullName + "']";
        AttributeName = "Value";
      }
      else if (xPathOrParamFullName.Contains("Element[@FullName='Parameters.") && attributeName == "Value")
      {
        int fullNameIndex = xPathOrParamFullName.IndexOf("Element[@FullName='Parameters.");
        fullNameIndex = xPathOrParamFullName.IndexOf("Parameters.", fullNameIndex);
        int paramNameEndIndex = xPathOrParamFullName.IndexOf("'", fullNameIndex);
        _paramFullName = xPathOrParamFullName.Substring(fullNameIndex, paramNameEndIndex - fullNameIndex);
        XPath = xPathOrParamFullName;
        AttributeName = attributeName;
      }
      else
      {
        XPath = xPathOrParamFullName;
        AttributeName = attributeName;
        _paramFullName = String.Empty;
      }
    }


    #endregion
  #endregion

    #region ITagLocation Members

    [XmlAttribute(AttributeName = "attributeName")]
    public string AttributeName
    {
      get
      {
        return _attributeName;
      }
      set
      {
        _attributeName = value;
      }
    }

    public override bool IsInitialized
    {
      get { return base.IsInitialized && XPath.Length > 0; }
    }

    [XmlAttribute(AttributeName = "paramFullName")]
    public string ParamFullName
    {
      get
      {
        return _paramFullName;
      }
      set
      {
        // The attribute name read before it is kept when there is no parameter name.
        parseXPathOrParamFullName(value, _attributeName);
      }
    }

    [XmlAttribute(AttributeName = "xPath")]
    public string XPath
    {
      get
      {
        return _xPath;
      }
      set
      {
        _xPath = value;
      }
    }

    /// <summary>
    /// Utility function to get value of Parameter specified by TagLocation
    /// </summary>
    public static string GetValue(TagXBDom tagDOM, TagLocation source)
    {
      string sourceValue;
      XElement element = XBDom.GetElement(tagDOM.RootElement, source.XPath);
      if (element == null)
      {
        throw new ElementNotFoundTagException(source.XPath);
      }

      if (source.AttributeName.Length > 0)
      {
        XAttribute attr = element.Attribute(source.AttributeName);
        if (attr != null)
        {
          sourceValue = attr.Value;
        }
        else
        {
          throw new ElementNotFoundTagException(source.XPath + "  Attribute = " + source.AttributeName);
        }
      }
      else
      {
        sourceValue = element.Value;
      }

      return sourceValue;
    }

    /// <summary>
    /// Utility function to set a specified parameter in a TAG
    /// </summary>
    public static void SetValue(TagXBDom tagDOM, TagLocation target, dynamic value)
    {
      // Value needs to be formatted for the XML readers
      string targetValue = TagXBDom.FormatValueForXML(value);

      XElement element = XBDom.GetElement(tagDOM.RootElement, target.XPath);
      if (element == null)
      {
        throw new ElementNotFoundTagException(target.XPath);
      }

      if (target.AttributeName.Length > 0)
      {
        TagXBDom.SetAttributeValue(element, target.AttributeName, value);
      }
      else
      {
        element.Value = targetValue;
      }
    }
    #endregion
  }

  public class TagXBDom : XBDom
  {
    #region Skylight10/briefcase parameters
    public const string ParamGroup_Root = "Parameters";
    public const string ParamGroup_Public = "Parameters.Public";
    public const string ParamGroup_Private = "Parameters.Private";
    public const string ParamGroup_Switches = "Parameters.Switches";
    public const string ParamGroup_CfgInfo = "Parameters.Public.CFGInformation";
    public const string ParamGroup_Commands = "Parameters.Public.Commands";
    public const string ParamGroup_Configure = "Parameters.Public.ctlConfigure";
    public const string ParamGroup_Performance = "Parameters.Public.ctlPerformance";
    public const string ParamGroup_Project = "Parameters.Public.ctlProject";
    public const string ParamGroup_Selection = "Parameters.Public.ctlSelection";
    public const string ParamGroup_Session = "Parameters.Public.Session";
    public const string ParamGroup_PublicSwitches = "Parameters.Public.Switches";
    public const string Param_AddAccessoriesPN = "Parameters.Public.Commands.accAddByPN";
    public const string Param_AddBlanketQuoteControlsPN = "Parameters.Public.Commands.bqcAddByPN";
    public const string Param_AddWarrantiesPN = "Parameters.Public.Commands.warAddByPN";
    public const string Param_Brand = "Parameters.Public.Session.sBrand";
    public const string Param_InlineCalcFlag = "Parameters.Public.Performance.bInLineCalcs";
    public const string Param_LoadingTagFromXML = "Parameters.Switches.bLoadingTagFromXML";
    public const string Param_RefreshAccessories = "Parameters.Public.Switches.bAccessoryRefresh";
    public const string Param_RefreshBlanketQuoteControls = "Parameters.Public.Switches.bBlanketQuoteControlRefresh";
    public const string Param_RefreshWarranties = "Parameters.Public.Switches.bWarrantyRefresh";
    public const string Param_RulesCascadeComplete = "Parameters.Switches.bRulesCascadeComplete";
    public const string Param_SupportAccQtyOverride = "Parameters.Public.Switches.bSupportAccQtyOverride";
    public const string Param_SelectedAccessories = "Parameters.Public.ctlConfigure.grdSelectedAccessories";
    public const string Param_SelectedWarranties = "Parameters.Public.ctlConfigure.grdSelectedWarranties";
    public const string Param_SelectedBlanketQuoteControls = "Parameters.Public.ctlConfigure.grdSelectedBlanketQuoteControls";
    public const string Param_UserLevel = "Parameters.Private.iUserLevel";
    #endregion

    #region Skylight10 XML Attributes
    public const string ParamAttributes_Calc_FullName = "FullName";
    public const string ParamAttributes_Calc_Value = "Value";

    public const string ParamAttributes_Rules_FullName = "FullName";
    public const string ParamAttributes_Rules_Invalid = "Invalid";
    public const string ParamAttributes_Rules_Name = "Name";
    public const string ParamAttributes_Rules_Value = "Value";
    public const string ParamAttributes_Rules_Enabled = "Enabled";
    public const string ParamAttributes_Rules_ReadOnly = "ReadOnly";

    public const string ProductAttributes_TagID = "lTagID";
    public const string ProductAttributes_TagName = "TagName";
    public const string ProductAttributes_SessionID = "SessionID";
    public const string ProductAttributes_TagVersion = "TagVersion";
    public const string ProductAttributes_TagValid = "Valid";
    public const string ProductAttributes_PartNumber = "PartNumber";
    public const string ProductAttributes_LastModified = "LastModified";

    public const string RulesAttributes_BTLName = "BTLName";
    public const string RulesAttributes_L3Modified = "L3Modified";
    public const string RulesAttributes_SessionID = "SessionID";
    public const string RulesAttributes_Version = "Version";
    #endregion

    #region Skylight10 XML Elements
    public const string TagElement_Tags = "TAGS";
    public const string TagElement_Tag = "TAG";
    public const string TagElement_TagID = "lTagID";
    public const string TagElement_TagName = "TagName";
    public const string TagElement_TagVersion = "TagVersion";
    public const string TagElement_PDSG = "ProdName";
    public const string TagElement_LastModified = "LastModified";
    public const string TagElement_Valid = "Valid";
    public const string TagElement_PartNumber = "PartNumber";
    public const string TagElement_Quantity = "Quantity";

    public const string TagElement_L3Rules = "L3Rules";
    public const string TagElement_Project = "Project";
    public const string TagElement_Application = "Application";
    public const string TagElement_System = "System";
    public const string TagElement_Product = "Product";
    public const string TagElement_Acoustics = "Acoustics";
    public const string TagElement_Calcuations = "Calculations";
    public const string TagElement_Calcuation = "Calculation";
    public const string TagElement_Persisted = "Persisted";
    public const string TagElement_Rules = "Rules";

    public const string TagElement_CalcParam = "Element";
    public const string TagElement_RulesParam = "Element";
    public const string TagElement_RulesGroup = "Group";

    public const string TagElement_Report = "Report";
    public const string TagElement_SapData = "SapData";
    public const string TagElement_Stream = "Stream";
    public const string TagElement_Value = "Value";
    public const string TagElement_SessionID = "SessionID";
    #endregion

    #region XPath Strings used to query Skylight10 XML (TAG)
    public const string TagXPath_Tag = "./TAG";
    public const string TagXPath_TagID = "./TAG/lTagID";
    public const string TagXPath_TagName = "./TAG/TagName";
    public const string TagXPath_TagVersion = "./TAG/TagVersion";
    public const string TagXPath_PDSG = "./TAG/ProdName";
    public const string TagXPath_LastModified = "./TAG/LastModified";
    public const string TagXPath_Valid = "./TAG/Valid";
    public const string TagXPath_PartNumber = "./TAG/PartNumber";
    public const string TagXPath_Quantity = "./TAG/Quantity";
    public const string TagXPath_SessionID = "./TAG/SessionID";

    public const string TagXPath_L3Rules = "./TAG/L3Rules";
    public const string TagXPath_Project = "./TAG/L3Rules/Project";
    public const string TagXPath_Application = "./TAG/L3Rules/Project/Application";
    public const string TagXPath_System = "./TAG/L3Rules/Project/Application/System";
    public const string TagXPath_Product = "./TAG/L3Rules/Project/Application/System/Product";
    public const string TagXPath_Acoustics = "./TAG/L3Rules/Project/Application/System/Product/Acoustics";
    public const string TagXPath_Calculations = "./TAG/L3Rules/Project/Application/System/Product/Calculations";
    public const string TagXPath_Persisted = "./TAG/L3Rules/Project/Application/System/Product/Persisted";
    public const string TagXPath_Rules = "./TAG/L3Rules/Project/Application/System/Product/Rules";
    public const string TagXPath_TagVersion_Product = "./TAG/L3Rules/Project/Application/System/Product/TagVersion/Value";

    public const string TagXPath_Calculation = "./TAG/L3Rules/Project/Application/System/Product/Calculations/Calculation";
    public const string TagXPath_CalculationParam = "./TAG/L3Rules/Project/Application/System/Product/Calculations/Calculation/Element";

    public const string TagXPath_Calculations_Persisted = "./TAG/L3Rules/Project/Application/System/Product/Persisted/Calculations";

    public const string TagXPath_Report = "./TAG/L3Rules/Project/Application/System/Product/Rules/Report";
    public const string TagXPath_RulesGroup = "./TAG/L3Rules/Project/Application/System/Product/Rules/Group";
    public const string TagXPath_Stream = "./TAG/L3Rules/Project/Application/System/Product/Rules/Stream";
    public const string TagXPath_SapData = "./TAG/L3Rules/Project/Application/System/Product/Rules/SapData";
    public const string TagXPath_RulesParam = "./TAG/L3Rules/Project/Application/System/Product/Rules/Group/Element";
    #endregion

    #region Private Fields & Properties

    private XElement _tagElement;

    #region Constructors

    public TagXBDom()
      : base()
    { }

    public TagXBDom(XElement element)
      : base(element)
    { }

    public TagXBDom(XDocument document)
      : base(document)
    { }

    public TagXBDom(string xml)
      : base(xml)
    { }

    #endregion

    #region Properties

    public bool IsRulesValidationRequired
    {
      get
      {
        return GetAttributeValueAsBool(RootElement, TagXPath_Rules, RulesAttributes_L3Modified);
      }
      set
      {
        SetAttributeValue(RootElement, TagXPath_Rules, RulesAttributes_L3Modified, value);
      }
    }

    public XElement TagElement { get { return _tagElement; } }
    public XElement TagsElement { get { return _rootElement; } }

    #endregion

    #region Methods


    public XElement GetElementRules()
    {
      XElement element = TagElement.Descendants(TagElement_Rules).FirstOrDefault();
      return element;
    }

    public XElement GetElementRulesGroup(string fullName)
    {
      XElement element = (from e in TagElement.Descendants(TagElement_Rules).Elements(TagElement_RulesGroup) where e.Attribute(ParamAttributes_Rules_FullName).Value == fullName select e).FirstOrDefault();
      return element;
    }

    public XElement GetElementRulesParam(string fullName)
    {
      XElement element = (from e in TagsElement.XPathSelectElements(TagXPath_RulesParam) where e.Attribute(ParamAttributes_Rules_FullName).Value == fullName select e).FirstOrDefault();
      return element;
    }

    public XElement GetElementRulesState()
    {
      XElement element = (from e in TagElement.Descendants(TagElement_Stream) select e).FirstOrDefault();
      return element;
    }


    public override void Load(XElement element)
    {
      if (element == null)
      {
        throw new ArgumentNullException("element");
      }

      if (element.Name != TagElement_Tags)
      {
        throw new ArgumentException("Tag XML is not properly formed.");
      }

      _rootElement = element.DescendantsAndSelf(TagElement_Tags).First();
      _tagElement = _rootElement.Element(TagElement_Tag);
    }

    public void ReplaceElementRules(XElement newRules)
    {
      if (!IsLoaded)
      {
        return;
      }

      XElement currentRules = GetElementRules();

      if (currentRules != null)
      {
        currentRules.ReplaceWith(newRules);
      }
    }

    public void RemoveElementRulesState()
    {
      if (!IsLoaded)
      {
        return;
      }

      XElement element = GetElementRulesState();
      if (element != null)
      {
        element.Remove();
      }
    }

    public void ReplaceElementRulesState(XElement newRulesState)
    {
      if (!IsLoaded)
      {
        return;
      }

      if (newRulesState != null && newRulesState.Name != TagElement_Stream)
      {
        newRulesState = null;
      }

      XElement currentState = GetElementRulesState();
      if (currentState != null)
      {
        currentState.ReplaceWith(newRulesState);
      }
      else
      {
        XElement rules = GetElementRules();
        if (rules != null)
        {
          rules.Add(newRulesState);
        }
      }
    }

    public void Transform(ITagTransform transform, bool throwOnSourceNotFound = false, bool throwOnTargetNotFound = false)
    {
      string sourceValue;
      try
      {
        sourceValue = transform.Source.GetValue(this);
      }
      catch (ElementNotFoundTagException)
      {
        if (throwOnSourceNotFound)
        {
          throw;
        }
        return;
      }

      foreach (ITagLocation target in transform.Targets)
      {
        try
        {
          target.SetValue(this, sourceValue);
        }
        catch (ElementNotFoundTagException)
        {
          if (throwOnTargetNotFound)
          {
            throw;
          }
        }
      }
    }
    #endregion
    #endregion
  }
}
