// Rest of the web reference proxy of the hosting upload web service (the part Hosting.cs does not hold),
// in the shape that the "web reference" generator gives it.
namespace TordaLor.ClientRuntime.HostingCommunicationServiceReference
{
    /// <summary>
    /// One name/value pair of the generic parameters and results.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class InfoPair
    {
        private string nameField;

        private string valueField;

        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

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

    /// <summary>
    /// One file of a folder listing.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DownloadFileInfo
    {
        private string relativeFilePathToRequestedFolderField;

        private string relativeFilePathToRootField;

        private long fileSizeField;

        public string RelativeFilePathToRequestedFolder
        {
            get
            {
                return this.relativeFilePathToRequestedFolderField;
            }
            set
            {
                this.relativeFilePathToRequestedFolderField = value;
            }
        }

        public string RelativeFilePathToRoot
        {
            get
            {
                return this.relativeFilePathToRootField;
            }
            set
            {
                this.relativeFilePathToRootField = value;
            }
        }

        public long FileSize
        {
            get
            {
                return this.fileSizeField;
            }
            set
            {
                this.fileSizeField = value;
            }
        }
    }

    /// <summary>
    /// Reply to a download: the file's path and its whole content.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DownloadFileResult
    {
        private string relativeFilePathField;

        private byte[] fileContentField;

        private InfoPair[] genericResultsField;

        public string RelativeFilePath
        {
            get
            {
                return this.relativeFilePathField;
            }
            set
            {
                this.relativeFilePathField = value;
            }
        }

        [global::System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
        public byte[] FileContent
        {
            get
            {
                return this.fileContentField;
            }
            set
            {
                this.fileContentField = value;
            }
        }

        public InfoPair[] GenericResults
        {
            get
            {
                return this.genericResultsField;
            }
            set
            {
                this.genericResultsField = value;
            }
        }
    }

    /// <summary>
    /// Request for one file by its relative path.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DownloadFileInformation
    {
        private string apiKeyField;

        private string producerUserEMailAddressField;

        private string producerUserPasswordField;

        private string clientVersionNumberField;

        private System.DateTime clientVersionDateField;

        private InfoPair[] genericParametersField;

        private string relativeFilePathField;

        public string ApiKey
        {
            get
            {
                return this.apiKeyField;
            }
            set
            {
                this.apiKeyField = value;
            }
        }

        public string ProducerUserEMailAddress
        {
            get
            {
                return this.producerUserEMailAddressField;
            }
            set
            {
                this.producerUserEMailAddressField = value;
            }
        }

        public string ProducerUserPassword
        {
            get
            {
                return this.producerUserPasswordField;
            }
            set
            {
                this.producerUserPasswordField = value;
            }
        }

        public string ClientVersionNumber
        {
            get
            {
                return this.clientVersionNumberField;
            }
            set
            {
                this.clientVersionNumberField = value;
            }
        }

        public System.DateTime ClientVersionDate
        {
            get
            {
                return this.clientVersionDateField;
            }
            set
            {
                this.clientVersionDateField = value;
            }
        }

        public InfoPair[] GenericParameters
        {
            get
            {
                return this.genericParametersField;
            }
            set
            {
                this.genericParametersField = value;
            }
        }

        public string RelativeFilePath
        {
            get
            {
                return this.relativeFilePathField;
            }
            set
            {
                this.relativeFilePathField = value;
            }
        }
    }

    /// <summary>
    /// Request for server details; a desired subdomain is claimed for the user when it is free.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ServerInformationRequestInformation
    {
        private string apiKeyField;

        private string producerUserEMailAddressField;

        private string producerUserPasswordField;

        private string clientVersionNumberField;

        private System.DateTime clientVersionDateField;

        private InfoPair[] genericParametersField;

        private string desiredSubdomainField;

        public string ApiKey
        {
            get
            {
                return this.apiKeyField;
            }
            set
            {
                this.apiKeyField = value;
            }
        }

        public string ProducerUserEMailAddress
        {
            get
            {
                return this.producerUserEMailAddressField;
            }
            set
            {
                this.producerUserEMailAddressField = value;
            }
        }

        public string ProducerUserPassword
        {
            get
            {
                return this.producerUserPasswordField;
            }
            set
            {
                this.producerUserPasswordField = value;
            }
        }

        public string ClientVersionNumber
        {
            get
            {
                return this.clientVersionNumberField;
            }
            set
            {
                this.clientVersionNumberField = value;
            }
        }

        public System.DateTime ClientVersionDate
        {
            get
            {
                return this.clientVersionDateField;
            }
            set
            {
                this.clientVersionDateField = value;
            }
        }

        public InfoPair[] GenericParameters
        {
            get
            {
                return this.genericParametersField;
            }
            set
            {
                this.genericParametersField = value;
            }
        }

        public string DesiredSubdomain
        {
            get
            {
                return this.desiredSubdomainField;
            }
            set
            {
                this.desiredSubdomainField = value;
            }
        }
    }

    /// <summary>
    /// Reply to a subdomain check.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SubdomainAvailabilityResult
    {
        private bool isAvailableField;

        private InfoPair[] genericResultsField;

        public bool IsAvailable
        {
            get
            {
                return this.isAvailableField;
            }
            set
            {
                this.isAvailableField = value;
            }
        }

        public InfoPair[] GenericResults
        {
            get
            {
                return this.genericResultsField;
            }
            set
            {
                this.genericResultsField = value;
            }
        }
    }

    /// <summary>
    /// Request to check whether a subdomain is free for the user.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SubdomainAvailabilityInformation
    {
        private string apiKeyField;

        private string producerUserEMailAddressField;

        private string producerUserPasswordField;

        private string clientVersionNumberField;

        private System.DateTime clientVersionDateField;

        private InfoPair[] genericParametersField;

        private string desiredSubdomainField;

        public string ApiKey
        {
            get
            {
                return this.apiKeyField;
            }
            set
            {
                this.apiKeyField = value;
            }
        }

        public string ProducerUserEMailAddress
        {
            get
            {
                return this.producerUserEMailAddressField;
            }
            set
            {
                this.producerUserEMailAddressField = value;
            }
        }

        public string ProducerUserPassword
        {
            get
            {
                return this.producerUserPasswordField;
            }
            set
            {
                this.producerUserPasswordField = value;
            }
        }

        public string ClientVersionNumber
        {
            get
            {
                return this.clientVersionNumberField;
            }
            set
            {
                this.clientVersionNumberField = value;
            }
        }

        public System.DateTime ClientVersionDate
        {
            get
            {
                return this.clientVersionDateField;
            }
            set
            {
                this.clientVersionDateField = value;
            }
        }

        public InfoPair[] GenericParameters
        {
            get
            {
                return this.genericParametersField;
            }
            set
            {
                this.genericParametersField = value;
            }
        }

        public string DesiredSubdomain
        {
            get
            {
                return this.desiredSubdomainField;
            }
            set
            {
                this.desiredSubdomainField = value;
            }
        }
    }

    /// <summary>
    /// The SOAP 1.1 client of the hosting upload web service. Its default address is the application
    /// setting of the same name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Web.Services.WebServiceBindingAttribute(Name = "HostingCommunicationServiceSoap", Namespace = "http://services.tordalor.com/hosting")]
    public partial class HostingCommunicationService : global::System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        private global::System.Threading.SendOrPostCallback DownloadFileOperationCompleted;

        private global::System.Threading.SendOrPostCallback DownloadFolderListOperationCompleted;

        private global::System.Threading.SendOrPostCallback FileExistsOperationCompleted;

        private global::System.Threading.SendOrPostCallback GetServerInformationOperationCompleted;

        private global::System.Threading.SendOrPostCallback GetSubdomainAvailabilityOperationCompleted;

        private global::System.Threading.SendOrPostCallback PerformCommandOperationCompleted;

        private global::System.Threading.SendOrPostCallback RemoveFilesOperationCompleted;

        private global::System.Threading.SendOrPostCallback RemoveFoldersOperationCompleted;

        private global::System.Threading.SendOrPostCallback SendFileInitializeOperationCompleted;

        private global::System.Threading.SendOrPostCallback SendFileTransferOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        public HostingCommunicationService()
        {
            this.Url = global::TordaLor.ClientRuntime.Properties.Settings.Default.TordaLor_ClientRuntime_HostingCommunicationServiceReference_HostingCommunicationService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true))
            {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else
            {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public new string Url
        {
            get
            {
                return base.Url;
            }
            set
            {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true)
                            && (this.useDefaultCredentialsSetExplicitly == false))
                            && (this.IsLocalFileSystemWebService(value) == false)))
                {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }

        public new bool UseDefaultCredentials
        {
            get
            {
                return base.UseDefaultCredentials;
            }
            set
            {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public event DownloadFileCompletedEventHandler DownloadFileCompleted;

        public event DownloadFolderListCompletedEventHandler DownloadFolderListCompleted;

        public event FileExistsCompletedEventHandler FileExistsCompleted;

        public event GetServerInformationCompletedEventHandler GetServerInformationCompleted;

        public event GetSubdomainAvailabilityCompletedEventHandler GetSubdomainAvailabilityCompleted;

        public event PerformCommandCompletedEventHandler PerformCommandCompleted;

        public event RemoveFilesCompletedEventHandler RemoveFilesCompleted;

        public event RemoveFoldersCompletedEventHandler RemoveFoldersCompleted;

        public event SendFileInitializeCompletedEventHandler SendFileInitializeCompleted;

        public event SendFileTransferCompletedEventHandler SendFileTransferCompleted;

        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.tordalor.com/hosting/DownloadFile", RequestNamespace = "http://services.tordalor.com/hosting", ResponseNamespace = "http://services.tordalor.com/hosting", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DownloadFileResult DownloadFile(DownloadFileInformation information)
        {
            object[] results = this.Invoke("DownloadFile", new object[] {
                        information});
            return ((DownloadFileResult)(results[0]));
        }

        public void DownloadFileAsync(DownloadFileInformation information)
        {
            this.DownloadFileAsync(information, null);
        }

        public void DownloadFileAsync(DownloadFileInformation information, object userState)
        {
            if ((this.DownloadFileOperationCompleted == null))
            {
                this.DownloadFileOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnDownloadFileOperationCompleted);
            }
            this.InvokeAsync("DownloadFile", new object[] {
                        information}, this.DownloadFileOperationCompleted, userState);
        }

        private void OnDownloadFileOperationCompleted(object arg)
        {
            if ((this.DownloadFileCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DownloadFileCompleted(this, new DownloadFileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.tordalor.com/hosting/DownloadFolderList", RequestNamespace = "http://services.tordalor.com/hosting", ResponseNamespace = "http://services.tordalor.com/hosting", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DownloadFolderListResult DownloadFolderList(DownloadFolderListInformation information)
        {
            object[] results = this.Invoke("DownloadFolderList", new object[] {
                        information});
            return ((DownloadFolderListResult)(results[0]));
        }

        public void DownloadFolderListAsync(DownloadFolderListInformation information)
        {
            this.DownloadFolderListAsync(information, null);
        }

        public void DownloadFolderListAsync(DownloadFolderListInformation information, object userState)
        {
            if ((this.DownloadFolderListOperationCompleted == null))
            {
                this.DownloadFolderListOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnDownloadFolderListOperationCompleted);
            }
            this.InvokeAsync("DownloadFolderList", new object[] {
                        information}, this.DownloadFolderListOperationCompleted, userState);
        }

        private void OnDownloadFolderListOperationCompleted(object arg)
        {
            if ((this.DownloadFolderListCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DownloadFolderListCompleted(this, new DownloadFolderListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.tordalor.com/hosting/FileExists", RequestNamespace = "http://services.tordalor.com/hosting", ResponseNamespace = "http://services.tordalor.com/hosting", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FileExistsResult FileExists(FileExistsInformation information)
        {
            object[] results = this.Invoke("FileExists", new object[] {
                        information});
            return ((FileExistsResult)(results[0]));
        }

        public void FileExistsAsync(FileExistsInformation information)
        {
            this.FileExistsAsync(information, null);
        }

        public void FileExistsAsync(FileExistsInformation information, object userState)
        {
            if ((this.FileExistsOperationCompleted == null))
            {
                this.FileExistsOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnFileExistsOperationCompleted);
            }
            this.InvokeAsync("FileExists", new object[] {
                        information}, this.FileExistsOperationCompleted, userState);
        }

        private void OnFileExistsOperationCompleted(object arg)
        {
            if ((this.FileExistsCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FileExistsCompleted(this, new FileExistsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.tordalor.com/hosting/GetServerInformation", RequestNamespace = "http://services.tordalor.com/hosting", ResponseNamespace = "http://services.tordalor.com/hosting", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerInformationResult GetServerInformation(ServerInformationRequestInformation information)
        {
            object[] results = this.Invoke("GetServerInformation", new object[] {
                        information});
            return ((ServerInformationResult)(results[0]));
        }

        public void GetServerInformationAsync(ServerInformationRequestInformation information)
        {
            this.GetServerInformationAsync(information, null);
        }

        public void GetServerInformationAsync(ServerInformationRequestInformation information, object userState)
        {
            if ((this.GetServerInformationOperationCompleted == null))
            {
                this.GetServerInformationOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnGetServerInformationOperationCompleted);
            }
            this.InvokeAsync("GetServerInformation", new object[] {
                        information}, this.GetServerInformationOperationCompleted, userState);
        }

        private void OnGetServerInformationOperationCompleted(object arg)
        {
            if ((this.GetServerInformationCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetServerInformationCompleted(this, new GetServerInformationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.tordalor.com/hosting/GetSubdomainAvailability", RequestNamespace = "http://services.tordalor.com/hosting", ResponseNamespace = "http://services.tordalor.com/hosting", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SubdomainAvailabilityResult GetSubdomainAvailability(SubdomainAvailabilityInformation information)
        {
            object[] results = this.Invoke("GetSubdomainAvailability", new object[] {
                        information});
            return ((SubdomainAvailabilityResult)(results[0]));
        }

        public void GetSubdomainAvailabilityAsync(SubdomainAvailabilityInformation information)
        {
            this.GetSubdomainAvailabilityAsync(information, null);
        }

        public void GetSubdomainAvailabilityAsync(SubdomainAvailabilityInformation information, object userState)
        {
            if ((this.GetSubdomainAvailabilityOperationCompleted == null))
            {
                this.GetSubdomainAvailabilityOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnGetSubdomainAvailabilityOperationCompleted);
            }
            this.InvokeAsync("GetSubdomainAvailability", new object[] {
                        information}, this.GetSubdomainAvailabilityOperationCompleted, userState);
        }

        private void OnGetSubdomainAvailabilityOperationCompleted(object arg)
        {
            if ((this.GetSubdomainAvailabilityCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSubdomainAvailabilityCompleted(this, new GetSubdomainAvailabilityCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.tordalor.com/hosting/PerformCommand", RequestNamespace = "http://services.tordalor.com/hosting", ResponseNamespace = "http://services.tordalor.com/hosting", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PerformCommandResult PerformCommand(PerformCommandInformation information)
        {
            object[] results = this.Invoke("PerformCommand", new object[] {
                        information});
            return ((PerformCommandResult)(results[0]));
        }

        public void PerformCommandAsync(PerformCommandInformation information)
        {
            this.PerformCommandAsync(information, null);
        }

        public void PerformCommandAsync(PerformCommandInformation information, object userState)
        {
            if ((this.PerformCommandOperationCompleted == null))
            {
                this.PerformCommandOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnPerformCommandOperationCompleted);
            }
            this.InvokeAsync("PerformCommand", new object[] {
                        information}, this.PerformCommandOperationCompleted, userState);
        }

        private void OnPerformCommandOperationCompleted(object arg)
        {
            if ((this.PerformCommandCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PerformCommandCompleted(this, new PerformCommandCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.tordalor.com/hosting/RemoveFiles", RequestNamespace = "http://services.tordalor.com/hosting", ResponseNamespace = "http://services.tordalor.com/hosting", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RemoveFilesResult RemoveFiles(RemoveFilesInformation information)
        {
            object[] results = this.Invoke("RemoveFiles", new object[] {
                        information});
            return ((RemoveFilesResult)(results[0]));
        }

        public void RemoveFilesAsync(RemoveFilesInformation information)
        {
            this.RemoveFilesAsync(information, null);
        }

        public void RemoveFilesAsync(RemoveFilesInformation information, object userState)
        {
            if ((this.RemoveFilesOperationCompleted == null))
            {
                this.RemoveFilesOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnRemoveFilesOperationCompleted);
            }
            this.InvokeAsync("RemoveFiles", new object[] {
                        information}, this.RemoveFilesOperationCompleted, userState);
        }

        private void OnRemoveFilesOperationCompleted(object arg)
        {
            if ((this.RemoveFilesCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RemoveFilesCompleted(this, new RemoveFilesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.tordalor.com/hosting/RemoveFolders", RequestNamespace = "http://services.tordalor.com/hosting", ResponseNamespace = "http://services.tordalor.com/hosting", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RemoveFoldersResult RemoveFolders(RemoveFoldersInformation information)
        {
            object[] results = this.Invoke("RemoveFolders", new object[] {
                        information});
            return ((RemoveFoldersResult)(results[0]));
        }

        public void RemoveFoldersAsync(RemoveFoldersInformation information)
        {
            this.RemoveFoldersAsync(information, null);
        }

        public void RemoveFoldersAsync(RemoveFoldersInformation information, object userState)
        {
            if ((this.RemoveFoldersOperationCompleted == null))
            {
                this.RemoveFoldersOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnRemoveFoldersOperationCompleted);
            }
            this.InvokeAsync("RemoveFolders", new object[] {
                        information}, this.RemoveFoldersOperationCompleted, userState);
        }

        private void OnRemoveFoldersOperationCompleted(object arg)
        {
            if ((this.RemoveFoldersCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RemoveFoldersCompleted(this, new RemoveFoldersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.tordalor.com/hosting/SendFileInitialize", RequestNamespace = "http://services.tordalor.com/hosting", ResponseNamespace = "http://services.tordalor.com/hosting", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SendFileInitializeResult SendFileInitialize(SendFileInitializeInformation information)
        {
            object[] results = this.Invoke("SendFileInitialize", new object[] {
                        information});
            return ((SendFileInitializeResult)(results[0]));
        }

        public void SendFileInitializeAsync(SendFileInitializeInformation information)
        {
            this.SendFileInitializeAsync(information, null);
        }

        public void SendFileInitializeAsync(SendFileInitializeInformation information, object userState)
        {
            if ((this.SendFileInitializeOperationCompleted == null))
            {
                this.SendFileInitializeOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnSendFileInitializeOperationCompleted);
            }
            this.InvokeAsync("SendFileInitialize", new object[] {
                        information}, this.SendFileInitializeOperationCompleted, userState);
        }

        private void OnSendFileInitializeOperationCompleted(object arg)
        {
            if ((this.SendFileInitializeCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendFileInitializeCompleted(this, new SendFileInitializeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.tordalor.com/hosting/SendFileTransfer", RequestNamespace = "http://services.tordalor.com/hosting", ResponseNamespace = "http://services.tordalor.com/hosting", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SendFileTransferResult SendFileTransfer(SendFileTransferInformation information)
        {
            object[] results = this.Invoke("SendFileTransfer", new object[] {
                        information});
            return ((SendFileTransferResult)(results[0]));
        }

        public void SendFileTransferAsync(SendFileTransferInformation information)
        {
            this.SendFileTransferAsync(information, null);
        }

        public void SendFileTransferAsync(SendFileTransferInformation information, object userState)
        {
            if ((this.SendFileTransferOperationCompleted == null))
            {
                this.SendFileTransferOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnSendFileTransferOperationCompleted);
            }
            this.InvokeAsync("SendFileTransfer", new object[] {
                        information}, this.SendFileTransferOperationCompleted, userState);
        }

        private void OnSendFileTransferOperationCompleted(object arg)
        {
            if ((this.SendFileTransferCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendFileTransferCompleted(this, new SendFileTransferCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        public new void CancelAsync(object userState)
        {
            base.CancelAsync(userState);
        }

        private bool IsLocalFileSystemWebService(string url)
        {
            if (((url == null)
                        || (url == string.Empty)))
            {
                return false;
            }
            global::System.Uri wsUri = new global::System.Uri(url);
            if (((wsUri.Port >= 1024)
                        && (string.Compare(wsUri.Host, "localHost", global::System.StringComparison.OrdinalIgnoreCase) == 0)))
            {
                return true;
            }
            return false;
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    public delegate void GetSubdomainAvailabilityCompletedEventHandler(object sender, GetSubdomainAvailabilityCompletedEventArgs e);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetSubdomainAvailabilityCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetSubdomainAvailabilityCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public SubdomainAvailabilityResult Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((SubdomainAvailabilityResult)(this.results[0]));
            }
        }
    }
}
