namespace Telvovel.XBF.Xml {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TagTransform : XBObject, ITagTransform {
        
        private TagLocation _source;

        private System.Collections.Generic.List<TagLocation> _targets = new System.Collections.Generic.List<TagLocation>();

        public TagTransform()
        {
        }
        
        #region Disposal

        /// <summary>
        /// Disposes the current instance.
        /// </summary>
        /// <param name="disposing"><c>true</c> for disposing of managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed) {
                try {
                    _source = null;
                    _targets = null;

				} finally {
                    base.Dispose(disposing);
                }
            }
        }
        #endregion
        

        [System.Xml.Serialization.XmlElementAttribute(ElementName="Source", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public TagLocation Source
        {
            get
            {
                return this._source;
            }
            set
            {
                this._source = value;
            }
        }

        private object _sourceValue;
        public object SourceValue
        {
            get
            {
                return this._sourceValue;
            }
            set
            {
                this._sourceValue = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(ElementName="Targets", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Target", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public System.Collections.Generic.List<TagLocation> Targets
        {
            get
            {
                return this._targets;
            }
            set
            {
                this._targets = value;
            }
        }
    }
}
