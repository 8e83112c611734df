namespace NorvoFen.LicensingV12.ActivationService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="LicensingAndActivationServiceSoap", Namespace="http://webservices.licensing.example/licensing")]
    public partial class LicensingAndActivationService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        private System.Threading.SendOrPostCallback DeactivateLicenseOperationCompleted;
        
        private System.Threading.SendOrPostCallback ActivateLicenseOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        /// <remarks/>
        public LicensingAndActivationService() {
            this.Url = "https://backend.licensing.example/12.0/WebServices/LicensingAndActivationSe" +
                "rvice.asmx";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event DeactivateLicenseCompletedEventHandler DeactivateLicenseCompleted;
        
        /// <remarks/>
        public event ActivateLicenseCompletedEventHandler ActivateLicenseCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.licensing.example/licensing/DeactivateLicense", RequestNamespace="http://webservices.licensing.example/licensing", ResponseNamespace="http://webservices.licensing.example/licensing", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LicenseActivationDeactivateResult DeactivateLicense(LicenseActivationDeactivateInformation information) {
            object[] results = this.Invoke("DeactivateLicense", new object[] {
                        information});
            return ((LicenseActivationDeactivateResult)(results[0]));
        }
        
        /// <remarks/>
        public void DeactivateLicenseAsync(LicenseActivationDeactivateInformation information) {
            this.DeactivateLicenseAsync(information, null);
        }
        
        /// <remarks/>
        public void DeactivateLicenseAsync(LicenseActivationDeactivateInformation information, object userState) {
            if ((this.DeactivateLicenseOperationCompleted == null)) {
                this.DeactivateLicenseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeactivateLicenseOperationCompleted);
            }
            this.InvokeAsync("DeactivateLicense", new object[] {
                        information}, this.DeactivateLicenseOperationCompleted, userState);
        }
        
        private void OnDeactivateLicenseOperationCompleted(object arg) {
            if ((this.DeactivateLicenseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeactivateLicenseCompleted(this, new DeactivateLicenseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.licensing.example/licensing/ActivateLicense", RequestNamespace="http://webservices.licensing.example/licensing", ResponseNamespace="http://webservices.licensing.example/licensing", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LicenseActivationActivateResult ActivateLicense(LicenseActivationActivateInformation information) {
            object[] results = this.Invoke("ActivateLicense", new object[] {
                        information});
            return ((LicenseActivationActivateResult)(results[0]));
        }
        
        /// <remarks/>
        public void ActivateLicenseAsync(LicenseActivationActivateInformation information) {
            this.ActivateLicenseAsync(information, null);
        }
        
        /// <remarks/>
        public void ActivateLicenseAsync(LicenseActivationActivateInformation information, object userState) {
            if ((this.ActivateLicenseOperationCompleted == null)) {
                this.ActivateLicenseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnActivateLicenseOperationCompleted);
            }
            this.InvokeAsync("ActivateLicense", new object[] {
                        information}, this.ActivateLicenseOperationCompleted, userState);
        }
        
        private void OnActivateLicenseOperationCompleted(object arg) {
            if ((this.ActivateLicenseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ActivateLicenseCompleted(this, new ActivateLicenseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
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
}
