namespace Telvovel.XBF.Settings
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    using Telvovel.XBF.Data;
    using System.Xml.Schema;
    using System.Linq;
    using System.Xml.Xsl;
    using System.Xml.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    [XmlRootAttribute(Namespace = "", IsNullable = false, ElementName = ELEMENT_REPOSITORY)]
    public class RepositoryInfo : XBObject
    {
        #region Constants

        internal const string ConfigurationFile = "Repository.xml";
        internal const string ConfigurationFileNew = "RepositoryNew.xml";
        internal const string ConfigurationFileBackup = "Repository_BACKUP.xml";
        internal const string ConfigurationSchemaFile = "RepositorySchema.xsd";
        internal const string SchemaTransform_prefix = "RepositorySchema_";
        internal const string SchemaTransform_suffix = ".xslt";
        internal const string SchemaTransform_versionSeparator = "_to_";

        #region Configuration Attributes

        public const string ATTR_SCHEMAVERSION = "schemaVersion";
        public const string ELEMENT_REPOSITORY = "Repository";
        public const string ELEMENT_BUILDERS = "Builders";
        public const string ELEMENT_BUILDER = "Builder";
        public const string ELEMENT_CALCULATIONS = "Calculations";
        public const string ELEMENT_TAGPROPERTIES = "TagProperties";
        public const string ELEMENT_TAGPROPERTY = "TagProperty";
        public const string ELEMENT_POSTCALCTAGUPDATES = "PostCalcTagUpdates";
        public const string ELEMENT_RULES = "Rules";
        public const string ELEMENT_TAGUPDATE = "TagUpdate";
        public const string ELEMENT_TARGET = "Target";
        public const string BUILDER_ATTR_PDSG = "pdsg";
        public const string BUILDER_ATTR_NAME = "name";
        public const string BUILDER_ATTR_ISTAGENABLED = "isTagGridEnabled";
        public const string BUILDER_ATTR_GENERATESAPXML = "generateSAPXML";
        public const string TAGPROP_ATTR_PROPNAME = "propertyName";
        public const string TAGPROP_ATTR_PARAMFULLNAME = "paramFullName";
        public const string TAGUPDATE_ATTR_PARAMFULLNAME = "sourceParamFullName";
        public const string TAGUPDATE_ATTR_XPATH = "sourceXPath";
        public const string TAGUPDATE_ATTR_ATTRNAME = "sourceAttributeName";
        public const string TARGET_ATTR_PARAMFULLNAME = "paramFullName";
        public const string TARGET_ATTR_XPATH = "xPath";
        public const string TARGET_ATTR_ATTRNAME = "attributeName";
        public const string CALCS_ATTR_PROGID = "progID";
        public const string CALCS_ATTR_METHOD = "method";
        public const string ELEMENT_OPTION = "Option";
        public const string ELEMENT_OPTION_NAME = "Name";
        public const string ELEMENT_OPTION_VALUE = "Value";
        public const string OPTION_UNITOFMEASURE = "cmbUnitOfMeasure";
        public const string OPTION_VALUE_UOM_ENGLISH = "English";
        public const string OPTION_VALUE_UOM_METRIC = "Metric";

        #endregion Configuration Attributes

        #endregion

        #region Fields (2) 

        Dictionary<string, BuilderInfo> _buildersDict = new Dictionary<string, BuilderInfo>();
        private List<BuilderInfo> _buildersList;
        private Dictionary<string, string> _frameworkOptions;
        bool _isInitialized;
        private int _schemaVersion;

        #endregion Fields 

        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                try
                {
                    if (disposing)
                    {
                        foreach (BuilderInfo builder in _buildersDict.Values)
                        {
                            builder.Dispose();
                        }
                    }
                    _buildersDict = null;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        #region Properties (6) 

        public static string BinPath
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        /// <remarks/>
        [XmlIgnore()]
        public Dictionary<string, BuilderInfo> Builders
        {
            get { return _buildersDict; }
        }
        /// <remarks/>
        [XmlArray(ElementName = ELEMENT_BUILDERS, Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem(ElementName = ELEMENT_BUILDER, Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public List<BuilderInfo> BuildersList
        {
            get
            {
                if (IsInitialized)
                {
                    return _buildersDict.Values.ToList<BuilderInfo>();
                }
                else
                {
                    return _buildersList;
                }
            }
            set
            {
                if (!IsInitialized)
                {
                    _buildersList = value;
                }
                else
                {
                    throw new InvalidOperationException("Unable to set BuildersList once the class is initialized.");
                }
            }
        }
        public override bool IsInitialized
        {
            get { return base.IsInitialized && _isInitialized && _buildersDict != null && _buildersDict.Count > 0; }
        }
        /// <remarks/>
        [XmlAttribute(AttributeName = ATTR_SCHEMAVERSION)]
        public int SchemaVersion
        {
            get
            {
                return this._schemaVersion;
            }
            set
            {
                this._schemaVersion = value;
            }
        }

        public Unit32.UnitOfMeasure UnitOfMeasure
        {
            get
            {
                Unit32.UnitOfMeasure uOM = Unit32.UnitOfMeasure.nENGLISH;
                if (HasFrameworkOption(RepositoryInfo.OPTION_UNITOFMEASURE))
                {
                    string unitOfMeasure = GetFrameworkOption(RepositoryInfo.OPTION_UNITOFMEASURE);
                    if (unitOfMeasure == RepositoryInfo.OPTION_VALUE_UOM_METRIC)
                    {
                        uOM = Unit32.UnitOfMeasure.nMETRIC;
                    }
                }
                return uOM;
            }
        }
        internal static string ConfigPathAndFile
        {
           
            get { return Path.Combine(BinPath, ConfigurationFile); }
        }
        internal static string SchemaPathAndFile
        {
            get { return Path.Combine(BinPath, ConfigurationSchemaFile); }
        }

        #endregion Properties 

        #region Methods (11) 
        /// <summary>
        /// Whether the PDSG/Builder generates SAP Alpha Numeric Data for 3D Layout Module
        /// </summary>
        /// <param name="pdsg">PDSG of the builder returned from Smart Builder</param>
        /// <returns>True if builder generates SAP Alpha Numeric data, False otherwise</returns>
        public bool GeneratesSAPData(string pdsg)
        {
            return Builders.ContainsKey(pdsg) && Builders[pdsg].GeneratesSAPData;
        }
        /// <summary>
        /// Get Framework option set by user e.g, SMART Monitor, ISO Browser
        /// </summary>
        /// <param name="optionName">Name of the framework option, which we are interested in getting</param>
        /// <returns>Returns the value string of the Framework option</returns>
        public string GetFrameworkOption(string optionName)
        {
            if (HasFrameworkOption(optionName))
            {
                return _frameworkOptions[optionName];
            }
            else
            {
                throw new KeyNotFoundException(string.Format("Framework option '{0}' could not be found.", optionName));
            }
        }

        /// <summary>
        /// Determine whether Framework option was set by user e.g, SMART Monitor, ISO Browser
        /// </summary>
        /// <param name="optionName">Name of the framework option, which we are interested in getting</param>
        /// <returns>Whether option is present</returns>
        public bool HasFrameworkOption(string optionName)
        {
            return _frameworkOptions.ContainsKey(optionName);
        }

        internal static int GetMinConfigFileSchemaVersion()
        {
            // get configured repository from Bin folder
            string RepositoryConfigPathAndFile = RepositoryInfo.ConfigPathAndFile;
            if (!File.Exists(RepositoryConfigPathAndFile))
            {
                throw new FileNotFoundException("Repository configuration file '" + RepositoryConfigPathAndFile + "' can not be found.",
                    RepositoryConfigPathAndFile);
            }
            XElement configXElement = XElement.Load(RepositoryConfigPathAndFile);

            // get current Config File schema version
            var configFileSchemaVersion_Min = (from n1 in configXElement.DescendantsAndSelf(RepositoryInfo.ELEMENT_REPOSITORY)
                                               where n1.Attribute(RepositoryInfo.ATTR_SCHEMAVERSION) == null
                                               select 2).Union(
                                               from n2 in configXElement.DescendantsAndSelf(RepositoryInfo.ELEMENT_REPOSITORY)
                                               where n2.Attribute(RepositoryInfo.ATTR_SCHEMAVERSION) != null
                                               select Convert.ToInt32(n2.Attribute(RepositoryInfo.ATTR_SCHEMAVERSION).Value)).Union(

                                                from n5 in configXElement.Descendants(RepositoryInfo.ELEMENT_BUILDER)
                                                where n5.Attribute(RepositoryInfo.ATTR_SCHEMAVERSION) == null
                                                select 2).Union(
                                                from n6 in configXElement.Descendants(RepositoryInfo.ELEMENT_BUILDER)
                                                where n6.Attribute(RepositoryInfo.ATTR_SCHEMAVERSION) != null
                                                select Convert.ToInt32(n6.Attribute(RepositoryInfo.ATTR_SCHEMAVERSION).Value)).Min();
            return configFileSchemaVersion_Min;
        }
        internal static int GetXSDSchemaVersion()
        {
            // get repository schema from Bin folder
            string RepositoryConfigXSDPathAndFile = RepositoryInfo.SchemaPathAndFile;
            if (!File.Exists(RepositoryConfigXSDPathAndFile))
            {
                throw new FileNotFoundException("Repository configuration schema file '" + RepositoryConfigXSDPathAndFile + "' can not be found.",
                    RepositoryConfigXSDPathAndFile);
            }
            XElement configXSDElement = XElement.Load(RepositoryConfigXSDPathAndFile);

            // get current Config File XSD schema version
            var configFileSchemaVersion_Cur = Convert.ToInt32((from a in configXSDElement.DescendantsAndSelf()
                                                               where a.Attribute(RepositoryInfo.BUILDER_ATTR_NAME) != null &&
                                                                     a.Attribute(RepositoryInfo.BUILDER_ATTR_NAME).Value == RepositoryInfo.ATTR_SCHEMAVERSION &&
                                                                     a.Attribute("fixed") != null &&
                                                                     Convert.ToInt32(a.Attribute("fixed").Value) > 0
                                                               select a).Last().Attribute("fixed").Value);
            return configFileSchemaVersion_Cur;
        }

        internal static RepositoryInfo GetInstance(XBFrameworkProxy xbfProxy)
        {
            // ensure Config file is updated to latest version
            UpdateConfigFile();

            // validate repository configuration XML against XSD schema
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            settings.Schemas.Add(null, RepositoryInfo.SchemaPathAndFile);

            RepositoryInfo genericRepository = null;
            using (XmlReader reader = XmlReader.Create(RepositoryInfo.ConfigPathAndFile, settings))
            {
                // deserialize config XML into object
                XmlSerializer serializer = new XmlSerializer(typeof(RepositoryInfo));
                try
                {
                    genericRepository = (RepositoryInfo)serializer.Deserialize(reader);
                }
                catch (System.InvalidOperationException e)
                {
                    if (e.InnerException is XmlSchemaValidationException)
                    {
                        XmlSchemaValidationException xmlSchemaException = e.InnerException as XmlSchemaValidationException;
                        MessageBox.Show(string.Format(
                            "The Repository Configuration file '{0}' is not valid according to Schema File '{1}'. \nLine = {2} \nPosition = {3} \nError = {4}",
                            RepositoryInfo.ConfigPathAndFile, RepositoryInfo.SchemaPathAndFile, xmlSchemaException.LineNumber, xmlSchemaException.LinePosition, xmlSchemaException.Message),
                            "Repository Configuaration XML Schema Violation");
                    }
                    else
                    {
                        throw e;
                    }
                }

                // initialize 
                genericRepository.Initialize(xbfProxy);
            }
            return genericRepository;
        }

        internal static void UpdateConfigFile()
        {
            int XSD_CurrentSchemaVersion = RepositoryInfo.GetXSDSchemaVersion();
            int ConfigFileSchemaVersion_MIN = RepositoryInfo.GetMinConfigFileSchemaVersion();

            // update config file
            if (ConfigFileSchemaVersion_MIN < XSD_CurrentSchemaVersion)
            {
                string FilePath = RepositoryInfo.ConfigPathAndFile;
                File.Copy(FilePath, Path.Combine(BinPath, ConfigurationFileBackup), true);
                for (int i = ConfigFileSchemaVersion_MIN; i < XSD_CurrentSchemaVersion; i++)
                {
                    string XSLTFile = RepositoryInfo.SchemaTransform_prefix + string.Format("{0:00#}", i) +
                        RepositoryInfo.SchemaTransform_versionSeparator + string.Format("{0:00#}", (i + 1)) + RepositoryInfo.SchemaTransform_suffix;
                    XSLTFile = Path.Combine(BinPath, XSLTFile);
                    if (File.Exists(XSLTFile))
                    {
                        // transform config file XML
                        XslCompiledTransform transform = new XslCompiledTransform();
                        transform.Load(XSLTFile);
                        string TransformPathAndFile = Path.Combine(BinPath, RepositoryInfo.ConfigurationFileNew);
                        try
                        {
                            transform.Transform(FilePath, TransformPathAndFile);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(string.Format(
                                "An error occurred attempting to update '{0}' from schemaVersion {1} to {2}",
                                FilePath, i, XSD_CurrentSchemaVersion) + "\n" + ex.Message);

                            throw ex;
                        }
                        // copy transformed file to Config File
                        if (File.Exists(TransformPathAndFile))
                        {
                            File.Replace(TransformPathAndFile, FilePath, null);
                        }
                    }
                }
            }
        }

        internal void Initialize(XBFrameworkProxy xbfProxy)
        {
            if (IsInitialized)
            {
                throw new InvalidOperationException("Object is already Initialized.");
            }

            // populate framework options
            populateFrameworkOptions(xbfProxy);

            // all descendant classes get sorted by key and then initialized
            foreach (BuilderInfo setting in this._buildersList.OrderBy(b => b.PDSG))
            {
                setting.Initialize();
                this._buildersDict.Add(setting.Key, setting);
            }
            _buildersList = null;

            _isInitialized = true;
        }
        private void populateFrameworkOptions(XBFrameworkProxy xbfProxy)
        {
            _frameworkOptions = new Dictionary<string, string>();
            XElement options = xbfProxy.GetOptionData("none");
            try
            {
                var Option = from option in options.DescendantsAndSelf(RepositoryInfo.ELEMENT_OPTION)
                             where option.Element(RepositoryInfo.ELEMENT_OPTION_NAME) != null &&
                                   option.Element(RepositoryInfo.ELEMENT_OPTION_VALUE) != null
                             select option;
                foreach (XElement options_child in Option)
                {
                    if (!HasFrameworkOption(options_child.Element(RepositoryInfo.ELEMENT_OPTION_NAME).Value))
                    {
                        _frameworkOptions.Add(options_child.Element(RepositoryInfo.ELEMENT_OPTION_NAME).Value,
                            options_child.Element(RepositoryInfo.ELEMENT_OPTION_VALUE).Value);
                    }
                }
            }
            catch (Exception ex)
            {
                Error.ShowMessage(ex.Source + "\n" + ex.Message, "Error getting Framework Options");
            }

        }
        #endregion Methods 
    }
}
