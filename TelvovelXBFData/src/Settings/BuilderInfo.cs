/*
 * Holds per-builder settings that XmlSerializer fills through list properties and attributes;
 * Initialize then moves the items into dictionaries keyed by each item's Key. Before Initialize
 * the list properties expose the raw lists. Afterwards they return fresh lists built from the
 * dictionaries and refuse assignment. The configuration and GUI XML files are found in the bin
 * path the framework proxy reports for the PDSG, and each is loaded on first use. Tag updates and
 * config tag transforms are parsed from the configuration file lazily; elements that fail to parse
 * are reported and skipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Telvovel.XBF.Calc;
using Telvovel.XBF.Data;

namespace Telvovel.XBF.Settings
{
    public class BuilderInfo : XBObject
    {
        /// <summary>
        /// The dictionaries hold the items after Initialize. The two lists hold them before it, and
        /// Initialize sets both lists to null.
        /// </summary>
        private Dictionary<string, CalcInfo> _calculationsDict = new Dictionary<string, CalcInfo>();
        private List<CalcInfo> _calculationsList = null;

        private XElement _configElement = null;

        private bool _generateSAPXML = false;
        private XElement _guiElement = null;
        private bool _isInitialized = false;
        private bool _isTagGridEnabled = false;
        private string _name = null;
        private string _pdsg = null;
        private RulesInfo _rulesInfo = new RulesInfo();
        private string _sapKmatParamFullName = null;
        private int _schemaVersion = 0;
        private Dictionary<string, TagProperty> _tagPropertiesDict = new Dictionary<string, TagProperty>();
        private List<TagProperty> _tagPropertiesList = null;
        private List<TagUpdate> _tagUpdates;
        private List<ConfigXMLTagTransform> _configXmlTagTransforms;

        public BuilderInfo()
            : base()
        {
        }

        /// <summary>
        /// Copies references, not contents, including the initialized flag. Both instances then
        /// share the same dictionaries, lists, rules object and cached XML, so a change made
        /// through one is seen through the other.
        /// </summary>
        public BuilderInfo(BuilderInfo builderInfo)
        {
            _calculationsList = builderInfo._calculationsList;
            _calculationsDict = builderInfo._calculationsDict;
            _configElement = builderInfo._configElement;
            _generateSAPXML = builderInfo._generateSAPXML;
            _guiElement = builderInfo._guiElement;
            _isInitialized = builderInfo._isInitialized;
            _isTagGridEnabled = builderInfo._isTagGridEnabled;
            _name = builderInfo._name;
            _pdsg = builderInfo._pdsg;
            _rulesInfo = builderInfo._rulesInfo;
            _sapKmatParamFullName = builderInfo._sapKmatParamFullName;
            _schemaVersion = builderInfo._schemaVersion;
            _tagPropertiesList = builderInfo._tagPropertiesList;
            _tagPropertiesDict = builderInfo._tagPropertiesDict;
            _tagUpdates = builderInfo._tagUpdates;
            _configXmlTagTransforms = builderInfo._configXmlTagTransforms;
        }

        /// <summary>
        /// Only the cached XML is dropped, so ConfigElement and GUIElement reload from disk on
        /// their next access. Dictionaries and parsed updates and transforms are kept.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed == false)
            {
                try
                {
                    _configElement = null;
                    _guiElement = null;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// The proxy is queried on every access and the result is not cached. The XML getters use
        /// this path only when they load.
        /// </summary>
        public string BinPath
        {
            get
            {
                return Repository.Instance.XBFProxy.GetBuilderBinPath(PDSG);
            }
        }

        /// <summary>
        /// Keyed by CalcInfo.Key and filled only by Initialize, so it is empty before that.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, CalcInfo> Calculations
        {
            get
            {
                return _calculationsDict;
            }
        }

        /// <summary>
        /// Before Initialize this is the raw list the deserializer fills. Afterwards get returns a
        /// new list built from the dictionary, so adding to it changes nothing, and set throws.
        /// </summary>
        [XmlArray(ElementName = "Calculations", Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem(ElementName = "Calculation", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public List<CalcInfo> CalculationsList
        {
            get
            {
                if (IsInitialized)
                    return _calculationsDict.Values.ToList<CalcInfo>();
                else
                    return _calculationsList;
            }
            set
            {
                if (!IsInitialized)
                    _calculationsList = value;
                else
                    throw new InvalidOperationException("Unable to set CalculationsList once the class is initialized.");
            }
        }

        public XElement ConfigElement
        {
            get
            {
                if (_configElement == null)
                {
                    // Example: PDSG "ABC" gives ABCCFG.xml in the bin path. A missing file throws
                    // FileNotFoundException with nothing cached, so the next access tries again.
                    string configFile = Path.Combine(BinPath, String.Format("{0}CFG.xml", PDSG));
                    if (!File.Exists(configFile))
                        throw new FileNotFoundException(String.Format("Builder configuration file '{0}' can not be found.", configFile), configFile);

                    _configElement = XElement.Load(configFile);
                }
                return _configElement;
            }
        }

        internal IEnumerable<ConfigXMLTagTransform> ConfigXmlTagTransforms
        {
            get
            {
                // The empty list is stored before the file is read. If loading fails, the error is
                // shown once and later calls return that empty list without retrying.
                if (_configXmlTagTransforms == null)
                {
                    _configXmlTagTransforms = new List<ConfigXMLTagTransform>();
                    XElement configFile = null;
                    try
                    {
                        configFile = this.ConfigElement;
                    }
                    catch (Exception e)
                    {
                        Telvovel.XBF.Data.Error.ShowMessage(e);
                        return _configXmlTagTransforms;
                    }

                    // Every Element child of any ProductAttributes element in the file becomes one
                    // transform. One that throws while being built is reported without detail and
                    // left out.
                    IEnumerable<XElement> products = configFile.Descendants("ProductAttributes").Elements("Element");
                    ConfigXMLTagTransform transform;
                    foreach (XElement product in products)
                    {
                        transform = null;
                        try
                        {
                            transform = new ConfigXMLTagTransform(product);
                        }
                        catch (Exception)
                        {
                            Telvovel.XBF.Data.Error.ShowMessage();
                        }

                        if (transform != null)
                        {
                            _configXmlTagTransforms.Add(transform);
                        }
                    }
                }
                return _configXmlTagTransforms;
            }
        }

        /// <summary>
        /// With DefaultValue(false), XmlSerializer omits the attribute when it is false. When the
        /// attribute is absent on reading, the field keeps its false initializer.
        /// </summary>
        [XmlAttribute(AttributeName = "generateSAPXML")]
        [DefaultValue(false)]
        public bool GeneratesSAPData
        {
            get
            {
                return _generateSAPXML;
            }
            set
            {
                _generateSAPXML = value;
            }
        }

        public XElement GUIElement
        {
            get
            {
                if (_guiElement == null)
                {
                    // Same pattern as ConfigElement with a GUI suffix, for example ABCGUI.xml.
                    string guiFile = Path.Combine(BinPath, String.Format("{0}GUI.xml", PDSG));
                    if (!File.Exists(guiFile))
                        throw new FileNotFoundException(String.Format("GUI configuration file '{0}' can not be found.", guiFile), guiFile);

                    _guiElement = XElement.Load(guiFile);
                }
                return _guiElement;
            }
        }

        public bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
        }

        [XmlAttribute(AttributeName = "isTagGridEnabled")]
        [DefaultValue(false)]
        public bool IsTagGridEnabled
        {
            get
            {
                return _isTagGridEnabled;
            }
            set
            {
                _isTagGridEnabled = value;
            }
        }

        /// <summary>
        /// This is the same value as PDSG, so builders are keyed by PDSG.
        /// </summary>
        public string Key
        {
            get
            {
                return _pdsg;
            }
        }

        [XmlAttribute(AttributeName = "name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        [XmlAttribute(AttributeName = "pdsg")]
        public string PDSG
        {
            get
            {
                return _pdsg;
            }
            set
            {
                _pdsg = value;
            }
        }

        [XmlElement(ElementName = "Rules", Form = XmlSchemaForm.Unqualified)]
        public RulesInfo Rules
        {
            get
            {
                return _rulesInfo;
            }
            set
            {
                _rulesInfo = value;
            }
        }

        public String SAPKmatParameterFullName
        {
            get
            {
                if (String.IsNullOrEmpty(_sapKmatParamFullName))
                {
                    // Takes the FullName of the first Form named SapConfig under any Forms
                    // element, the root included, or an empty string if there is none. An empty
                    // result fails the IsNullOrEmpty test, so every later access searches the GUI
                    // XML again.
                    _sapKmatParamFullName = GUIElement.DescendantsAndSelf("Forms").
                                                        Elements("Form").
                                                        Where(e => e.Attribute("Name") != null &&
                                                                   e.Attribute("Name").Value == "SapConfig" &&
                                                                   e.Attribute("FullName") != null).
                                                        Select(e => e.Attribute("FullName").Value).DefaultIfEmpty("").First();
                }

                return _sapKmatParamFullName;
            }
        }

        [XmlAttribute(AttributeName = "schemaVersion")]
        public Int32 SchemaVersion
        {
            get
            {
                return _schemaVersion;
            }
            set
            {
                _schemaVersion = value;
            }
        }

        /// <summary>
        /// Keyed by TagProperty.Key and filled only by Initialize.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, TagProperty> TagProperties
        {
            get
            {
                return _tagPropertiesDict;
            }
        }

        /// <summary>
        /// Follows the same before/after-Initialize rules as CalculationsList.
        /// </summary>
        [XmlArray(ElementName = "TagProperties", Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem(ElementName = "TagProperty", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public List<TagProperty> TagPropertiesList
        {
            get
            {
                if (IsInitialized)
                    return _tagPropertiesDict.Values.ToList<TagProperty>();
                else
                    return _tagPropertiesList;
            }
            set
            {
                if (!IsInitialized)
                    _tagPropertiesList = value;
                else
                    throw new InvalidOperationException("Unable to set TagPropertiesList once the class is initialized.");
            }
        }

        public IEnumerable<TagUpdate> TagUpdates
        {
            get
            {
                if (_tagUpdates == null)
                {
                    // Unlike ConfigXmlTagTransforms, the list is local and cached only at the end.
                    // A configuration load failure is therefore reported and retried on every
                    // access.
                    List<TagUpdate> TagList = new List<TagUpdate>();
                    XElement file = null;
                    try
                    {
                        file = this.ConfigElement;
                    }
                    catch (Exception e)
                    {
                        Telvovel.XBF.Data.Error.ShowMessage(e);
                        return TagList;
                    }

                    if (file == null)
                        return TagList;
                    // Creates one TagUpdate per FileName child of any DataUpdates element. One
                    // that throws while being built is reported and skipped.
                    IEnumerable<XElement> updates = file.Descendants("DataUpdates").Elements("FileName");
                    TagUpdate upTag;
                    foreach (XElement update in updates)
                    {
                        upTag = null;
                        try
                        {
                            upTag = new TagUpdate(update);
                        }
                        catch (Exception)
                        {
                            Telvovel.XBF.Data.Error.ShowMessage();
                        }

                        if (upTag != null)
                        {
                            TagList.Add(upTag);
                        }
                    }
                    _tagUpdates = TagList;
                }
                return _tagUpdates;
            }
        }

        public IDictionary<String, String> GetPropertyParamMappings()
        {
            // ToDictionary throws when two properties share the same PropertyName text, and it
            // throws on a null list, which is possible before Initialize if none was set.
            IDictionary<String, String> mappings = this.TagPropertiesList.ToDictionary(p => p.PropertyName.ToString(), p => p.ParamFullName);
            return mappings;
        }

        /// <summary>
        /// An unknown name returns an empty string. The dictionary is empty until Initialize, so
        /// every lookup before that returns an empty string.
        /// </summary>
        public String GetParamFullName(String propertyName)
        {
            if (TagProperties.ContainsKey(propertyName))
                return TagProperties[propertyName].ParamFullName;
            else
                return "";
        }

        /// <summary>
        /// Can run only once, and both lists must already be set or the foreach throws. Items are
        /// initialized in Type and PropertyName order. A duplicate Key makes Dictionary.Add throw
        /// partway through, with _isInitialized still false.
        /// </summary>
        internal void Initialize()
        {
            if (IsInitialized)
                throw new InvalidOperationException("Object is already Initialized.");

            foreach (CalcInfo c in _calculationsList.OrderBy(c => c.Type))
            {
                c.Initialize();
                _calculationsDict.Add(c.Key, c);
            }

            // clean-up the list
            _calculationsList = null;

            foreach (TagProperty p in _tagPropertiesList.OrderBy(p => p.PropertyName))
            {
                p.Initialize();
                _tagPropertiesDict.Add(p.Key, p);
            }

            // clean-up the list
            _tagPropertiesList = null;

            // Set only after both dictionaries are filled. From here on, the list getters read
            // from the dictionaries instead of the now-null lists.
            _isInitialized = true;
        }
    }
}
