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
    public class deviceTypeUDN
    {

        private System.Xml.XmlAttribute[] anyAttrField;

        private string valueField;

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

        /// <remarks/>
        [XmlTextAttribute(DataType = "anyURI")]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
}
