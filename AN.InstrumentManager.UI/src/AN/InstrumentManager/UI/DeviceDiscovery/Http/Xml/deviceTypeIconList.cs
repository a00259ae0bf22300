using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace AN.InstrumentManager.UI.DeviceDiscovery.Http.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "urn:schemas-upnp-org:device-1-0")]
    [DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class deviceTypeIconList
    {

        private deviceTypeIconListIcon[] iconField;

        private System.Xml.XmlElement[] anyField;

        private System.Xml.XmlAttribute[] anyAttrField;

        /// <remarks/>
        [XmlElementAttribute("icon")]
        public deviceTypeIconListIcon[] icon
        {
            get
            {
                return this.iconField;
            }
            set
            {
                this.iconField = value;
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
