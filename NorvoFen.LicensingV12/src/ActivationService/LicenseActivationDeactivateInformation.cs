namespace NorvoFen.LicensingV12.ActivationService {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.licensing.example/licensing")]
    public partial class LicenseActivationDeactivateInformation {
        
        private string apiKeyField;
        
        private SafeApplicationEnvironmentInformation environmentInfoField;
        
        private string licenseKeyField;
        
        private string installationIDField;
        
        private InfoValue[] additionalInfosField;
        
        /// <remarks/>
        public string ApiKey {
            get {
                return this.apiKeyField;
            }
            set {
                this.apiKeyField = value;
            }
        }
        
        /// <remarks/>
        public SafeApplicationEnvironmentInformation EnvironmentInfo {
            get {
                return this.environmentInfoField;
            }
            set {
                this.environmentInfoField = value;
            }
        }
        
        /// <remarks/>
        public string LicenseKey {
            get {
                return this.licenseKeyField;
            }
            set {
                this.licenseKeyField = value;
            }
        }
        
        /// <remarks/>
        public string InstallationID {
            get {
                return this.installationIDField;
            }
            set {
                this.installationIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public InfoValue[] AdditionalInfos {
            get {
                return this.additionalInfosField;
            }
            set {
                this.additionalInfosField = value;
            }
        }
    }
}
