namespace NorvoFen.LicensingV12.ActivationService {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.licensing.example/licensing")]
    public partial class SafeApplicationEnvironmentInformation {
        
        private string netVersionField;
        
        private string osField;
        
        private string usedUILanguage3Field;
        
        private System.DateTime versionDateField;
        
        private string versionNoField;
        
        private string licenseKeyField;
        
        private string licenseNameField;
        
        private string pCIDField;
        
        private int currentCultureLCIDField;

        private int currentUICultureLCIDField;
        
        /// <remarks/>
        public string NetVersion {
            get {
                return this.netVersionField;
            }
            set {
                this.netVersionField = value;
            }
        }
        
        /// <remarks/>
        public string OS {
            get {
                return this.osField;
            }
            set {
                this.osField = value;
            }
        }
        
        /// <remarks/>
        public string UsedUILanguage3 {
            get {
                return this.usedUILanguage3Field;
            }
            set {
                this.usedUILanguage3Field = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime VersionDate {
            get {
                return this.versionDateField;
            }
            set {
                this.versionDateField = value;
            }
        }
        
        /// <remarks/>
        public string VersionNo {
            get {
                return this.versionNoField;
            }
            set {
                this.versionNoField = value;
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
        public string LicenseName {
            get {
                return this.licenseNameField;
            }
            set {
                this.licenseNameField = value;
            }
        }
        
        /// <remarks/>
        public string PCID {
            get {
                return this.pCIDField;
            }
            set {
                this.pCIDField = value;
            }
        }
        
        /// <remarks/>
        public int CurrentCultureLCID {
            get {
                return this.currentCultureLCIDField;
            }
            set {
                this.currentCultureLCIDField = value;
            }
        }

        /// <remarks/>
        public int CurrentUICultureLCID {
            get {
                return this.currentUICultureLCIDField;
            }
            set {
                this.currentUICultureLCIDField = value;
            }
        }
    }
}
