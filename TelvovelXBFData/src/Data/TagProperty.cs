namespace Telvovel.XBF.Data
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;


    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    public class TagProperty
    {
        private string _paramFullName;
        private TagProperties _propertyName;
        bool _isInitialized;

        public string Key
        {
            get { return _propertyName.ToString(); }
        }

        /// <remarks/>
        [XmlAttribute(AttributeName = "paramFullName")]
        public string ParamFullName
        {
            get
            {
                return this._paramFullName;
            }
            set
            {
                this._paramFullName = value;
            }
        }
        /// <remarks/>
        [XmlAttribute(AttributeName = "propertyName")]
        public TagProperties PropertyName
        {
            get
            {
                return this._propertyName;
            }
            set
            {
                this._propertyName = value;
            }
        }

        #region Methods (1) 

        internal void Initialize()
        {
            _isInitialized = true;
        }

        #endregion Methods 
    }
}
