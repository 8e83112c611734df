#pragma warning disable 1591

namespace NorvoFen.Upgrading.MainConverter.OnlineLayoutLibrary {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.34209")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="OnlineLayoutLibrarySoap", Namespace="http://webservices.example/OnlineLayoutLibrary")]
    public partial class OnlineLayoutLibrary : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback IsUpdatePresentOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckDownloadLayoutOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public OnlineLayoutLibrary() {
            this.Url = "https://backend.example/12.5/WebServices/OnlineLayoutLibrary.asmx";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event IsUpdatePresentCompletedEventHandler IsUpdatePresentCompleted;
        
        public event CheckDownloadLayoutCompletedEventHandler CheckDownloadLayoutCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.example/OnlineLayoutLibrary/IsUpdatePresent", RequestNamespace="http://webservices.example/OnlineLayoutLibrary", ResponseNamespace="http://webservices.example/OnlineLayoutLibrary", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OnlineLayoutLibraryIsUpdatePresentResult IsUpdatePresent(OnlineLayoutLibraryIsUpdatePresentInformation information) {
            object[] results = this.Invoke("IsUpdatePresent", new object[] {
                        information});
            return ((OnlineLayoutLibraryIsUpdatePresentResult)(results[0]));
        }
        
        public void IsUpdatePresentAsync(OnlineLayoutLibraryIsUpdatePresentInformation information) {
            this.IsUpdatePresentAsync(information, null);
        }
        
        public void IsUpdatePresentAsync(OnlineLayoutLibraryIsUpdatePresentInformation information, object userState) {
            if ((this.IsUpdatePresentOperationCompleted == null)) {
                this.IsUpdatePresentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsUpdatePresentOperationCompleted);
            }
            this.InvokeAsync("IsUpdatePresent", new object[] {
                        information}, this.IsUpdatePresentOperationCompleted, userState);
        }
        
        private void OnIsUpdatePresentOperationCompleted(object arg) {
            if ((this.IsUpdatePresentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IsUpdatePresentCompleted(this, new IsUpdatePresentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.example/OnlineLayoutLibrary/CheckDownloadLayout", RequestNamespace="http://webservices.example/OnlineLayoutLibrary", ResponseNamespace="http://webservices.example/OnlineLayoutLibrary", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OnlineLayoutLibraryDownloadLayoutResult CheckDownloadLayout(OnlineLayoutLibraryDownloadLayoutInformation information) {
            object[] results = this.Invoke("CheckDownloadLayout", new object[] {
                        information});
            return ((OnlineLayoutLibraryDownloadLayoutResult)(results[0]));
        }
        
        public void CheckDownloadLayoutAsync(OnlineLayoutLibraryDownloadLayoutInformation information) {
            this.CheckDownloadLayoutAsync(information, null);
        }
        
        public void CheckDownloadLayoutAsync(OnlineLayoutLibraryDownloadLayoutInformation information, object userState) {
            if ((this.CheckDownloadLayoutOperationCompleted == null)) {
                this.CheckDownloadLayoutOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckDownloadLayoutOperationCompleted);
            }
            this.InvokeAsync("CheckDownloadLayout", new object[] {
                        information}, this.CheckDownloadLayoutOperationCompleted, userState);
        }
        
        private void OnCheckDownloadLayoutOperationCompleted(object arg) {
            if ((this.CheckDownloadLayoutCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckDownloadLayoutCompleted(this, new CheckDownloadLayoutCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.example/OnlineLayoutLibrary")]
    public partial class OnlineLayoutLibraryIsUpdatePresentInformation {
        
        private string apiKeyField;
        
        private SafeApplicationEnvironmentInformation environmentInfoField;
        
        private string layoutIDField;
        
        private string layoutFolderNameField;
        
        private string haveLayoutVersionNumberField;
        
        private bool isIncompleteField;
        
        private InfoValue[] additionalInfosField;
        
        public string ApiKey {
            get {
                return this.apiKeyField;
            }
            set {
                this.apiKeyField = value;
            }
        }
        
        public SafeApplicationEnvironmentInformation EnvironmentInfo {
            get {
                return this.environmentInfoField;
            }
            set {
                this.environmentInfoField = value;
            }
        }
        
        public string LayoutID {
            get {
                return this.layoutIDField;
            }
            set {
                this.layoutIDField = value;
            }
        }
        
        public string LayoutFolderName {
            get {
                return this.layoutFolderNameField;
            }
            set {
                this.layoutFolderNameField = value;
            }
        }
        
        public string HaveLayoutVersionNumber {
            get {
                return this.haveLayoutVersionNumberField;
            }
            set {
                this.haveLayoutVersionNumberField = value;
            }
        }
        
        public bool IsIncomplete {
            get {
                return this.isIncompleteField;
            }
            set {
                this.isIncompleteField = value;
            }
        }
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.example/OnlineLayoutLibrary")]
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
        
        public string NetVersion {
            get {
                return this.netVersionField;
            }
            set {
                this.netVersionField = value;
            }
        }
        
        public string OS {
            get {
                return this.osField;
            }
            set {
                this.osField = value;
            }
        }
        
        public string UsedUILanguage3 {
            get {
                return this.usedUILanguage3Field;
            }
            set {
                this.usedUILanguage3Field = value;
            }
        }
        
        public System.DateTime VersionDate {
            get {
                return this.versionDateField;
            }
            set {
                this.versionDateField = value;
            }
        }
        
        public string VersionNo {
            get {
                return this.versionNoField;
            }
            set {
                this.versionNoField = value;
            }
        }
        
        public string LicenseKey {
            get {
                return this.licenseKeyField;
            }
            set {
                this.licenseKeyField = value;
            }
        }
        
        public string LicenseName {
            get {
                return this.licenseNameField;
            }
            set {
                this.licenseNameField = value;
            }
        }
        
        public string PCID {
            get {
                return this.pCIDField;
            }
            set {
                this.pCIDField = value;
            }
        }
        
        public int CurrentCultureLCID {
            get {
                return this.currentCultureLCIDField;
            }
            set {
                this.currentCultureLCIDField = value;
            }
        }
        
        public int CurrentUICultureLCID {
            get {
                return this.currentUICultureLCIDField;
            }
            set {
                this.currentUICultureLCIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.example/OnlineLayoutLibrary")]
    public partial class OnlineLayoutLibraryDownloadLayoutResult {
        
        private bool yourVersionIsUpToDateField;
        
        private bool notAllowedToSelectLayoutField;
        
        private string layoutIDField;
        
        private byte[] contentBytesField;
        
        private string contentFolderNameField;
        
        private string isVersionNumberField;
        
        private InfoValue[] additionalInfosField;
        
        public bool YourVersionIsUpToDate {
            get {
                return this.yourVersionIsUpToDateField;
            }
            set {
                this.yourVersionIsUpToDateField = value;
            }
        }
        
        public bool NotAllowedToSelectLayout {
            get {
                return this.notAllowedToSelectLayoutField;
            }
            set {
                this.notAllowedToSelectLayoutField = value;
            }
        }
        
        public string LayoutID {
            get {
                return this.layoutIDField;
            }
            set {
                this.layoutIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] ContentBytes {
            get {
                return this.contentBytesField;
            }
            set {
                this.contentBytesField = value;
            }
        }
        
        public string ContentFolderName {
            get {
                return this.contentFolderNameField;
            }
            set {
                this.contentFolderNameField = value;
            }
        }
        
        public string IsVersionNumber {
            get {
                return this.isVersionNumberField;
            }
            set {
                this.isVersionNumberField = value;
            }
        }
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.example/OnlineLayoutLibrary")]
    public partial class InfoValue {
        
        private string keyField;
        
        private string valueField;
        
        public string Key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
        
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}

#pragma warning restore 1591
