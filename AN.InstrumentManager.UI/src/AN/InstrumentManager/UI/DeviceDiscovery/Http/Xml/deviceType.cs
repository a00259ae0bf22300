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
    public class deviceType
    {

        private deviceTypeDeviceType deviceType1Field;

        private deviceTypeFriendlyName friendlyNameField;

        private deviceTypeManufacturer manufacturerField;

        private deviceTypeManufacturerURL manufacturerURLField;

        private deviceTypeModelDescription modelDescriptionField;

        private deviceTypeModelName modelNameField;

        private deviceTypeModelNumber modelNumberField;

        private deviceTypeModelURL modelURLField;

        private deviceTypeSerialNumber serialNumberField;

        private deviceTypeUDN uDNField;

        private deviceTypeUPC uPCField;

        private deviceTypeIconList iconListField;

        private deviceTypeServiceList serviceListField;

        private deviceListType deviceListField;

        private deviceTypePresentationURL presentationURLField;

        private System.Xml.XmlElement[] anyField;

        private System.Xml.XmlAttribute[] anyAttrField;

        /// <remarks/>
        [XmlElementAttribute("deviceType")]
        public deviceTypeDeviceType deviceType1
        {
            get
            {
                return this.deviceType1Field;
            }
            set
            {
                this.deviceType1Field = value;
            }
        }

        /// <remarks/>
        public deviceTypeFriendlyName friendlyName
        {
            get
            {
                return this.friendlyNameField;
            }
            set
            {
                this.friendlyNameField = value;
            }
        }

        /// <remarks/>
        public deviceTypeManufacturer manufacturer
        {
            get
            {
                return this.manufacturerField;
            }
            set
            {
                this.manufacturerField = value;
            }
        }

        /// <remarks/>
        public deviceTypeManufacturerURL manufacturerURL
        {
            get
            {
                return this.manufacturerURLField;
            }
            set
            {
                this.manufacturerURLField = value;
            }
        }

        /// <remarks/>
        public deviceTypeModelDescription modelDescription
        {
            get
            {
                return this.modelDescriptionField;
            }
            set
            {
                this.modelDescriptionField = value;
            }
        }

        /// <remarks/>
        public deviceTypeModelName modelName
        {
            get
            {
                return this.modelNameField;
            }
            set
            {
                this.modelNameField = value;
            }
        }

        /// <remarks/>
        public deviceTypeModelNumber modelNumber
        {
            get
            {
                return this.modelNumberField;
            }
            set
            {
                this.modelNumberField = value;
            }
        }

        /// <remarks/>
        public deviceTypeModelURL modelURL
        {
            get
            {
                return this.modelURLField;
            }
            set
            {
                this.modelURLField = value;
            }
        }

        /// <remarks/>
        public deviceTypeSerialNumber serialNumber
        {
            get
            {
                return this.serialNumberField;
            }
            set
            {
                this.serialNumberField = value;
            }
        }

        /// <remarks/>
        public deviceTypeUDN UDN
        {
            get
            {
                return this.uDNField;
            }
            set
            {
                this.uDNField = value;
            }
        }

        /// <remarks/>
        public deviceTypeUPC UPC
        {
            get
            {
                return this.uPCField;
            }
            set
            {
                this.uPCField = value;
            }
        }

        /// <remarks/>
        public deviceTypeIconList iconList
        {
            get
            {
                return this.iconListField;
            }
            set
            {
                this.iconListField = value;
            }
        }

        /// <remarks/>
        public deviceTypeServiceList serviceList
        {
            get
            {
                return this.serviceListField;
            }
            set
            {
                this.serviceListField = value;
            }
        }

        /// <remarks/>
        public deviceListType deviceList
        {
            get
            {
                return this.deviceListField;
            }
            set
            {
                this.deviceListField = value;
            }
        }

        /// <remarks/>
        public deviceTypePresentationURL presentationURL
        {
            get
            {
                return this.presentationURLField;
            }
            set
            {
                this.presentationURLField = value;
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
