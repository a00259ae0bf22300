using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace AN.InstrumentManager.UI.DeviceDiscovery.Http.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [XmlTypeAttribute(Namespace = "urn:schemas-upnp-org:device-1-0")]
    [DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlRootAttribute("root", Namespace = "urn:schemas-upnp-org:device-1-0", IsNullable = false)]
    public class rootType
    {

        private rootTypeSpecVersion specVersionField;

        private rootTypeURLBase uRLBaseField;

        private deviceType deviceField;

        private System.Xml.XmlElement[] anyField;

        private int configIdField;

        private bool configIdFieldSpecified;

        private System.Xml.XmlAttribute[] anyAttrField;

        /// <remarks/>
        public rootTypeSpecVersion specVersion
        {
            get
            {
                return this.specVersionField;
            }
            set
            {
                this.specVersionField = value;
            }
        }

        /// <remarks/>
        public rootTypeURLBase URLBase
        {
            get
            {
                return this.uRLBaseField;
            }
            set
            {
                this.uRLBaseField = value;
            }
        }

        /// <remarks/>
        public deviceType device
        {
            get
            {
                return this.deviceField;
            }
            set
            {
                this.deviceField = value;
            }
        }

        /// <remarks/>
        [XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any
        {
            get
            {
                return this.anyField;
            }
            set
            {
                this.anyField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public int configId
        {
            get
            {
                return this.configIdField;
            }
            set
            {
                this.configIdField = value;
            }
        }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool configIdSpecified
        {
            get
            {
                return this.configIdFieldSpecified;
            }
            set
            {
                this.configIdFieldSpecified = value;
            }
        }

        /// <remarks/>
        [XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr
        {
            get
            {
                return this.anyAttrField;
            }
            set
            {
                this.anyAttrField = value;
            }
        }
    }
}
