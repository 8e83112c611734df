/*
 * Defines the XML-serializable request and result shapes exchanged with a remote hosting service,
 * plus the completion-event types that report its asynchronous calls. Each request class (named
 * Information) carries an API key and a producer e-mail address and password, usually a client
 * version number and date, and a GenericParameters array of InfoPair for extra arguments; each
 * result class in this file returns a GenericResults array. An upload is described by two request
 * shapes: an initialize request naming the server path, total size and packet count, whose result
 * holds a UniqueToken, and transfer requests that carry such a token with one numbered block of
 * bytes. Each completed-event args class keeps the raw results array and returns its first
 * element, typed, only after checking for an error or cancellation. A second namespace declares a
 * bool-returning callback and an interface exposing a WantCancel flag.
 */
namespace TordaLor.ClientRuntime.HostingCommunicationServiceReference
{
    /// <summary>
    /// Result of a folder-list call, holding the listed files and free-form extra results. XmlType
    /// puts the type in the service's XML namespace, so XmlSerializer only matches response
    /// elements written in that namespace. Serializable also lets the runtime's formatters copy
    /// instances. Any member whose element is absent from a response stays at its default, here
    /// null for both arrays.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DownloadFolderListResult
    {
        /// <summary>
        /// Null until set. XmlSerializer fills it from the response's repeated child elements, and
        /// an absent element leaves it null, so callers check for null before iterating.
        /// </summary>
        private DownloadFileInfo[] filesField;

        /// <summary>
        /// Open-ended name/value output from the service as InfoPair items. Every result class in
        /// this file has the same member, so code that reads extra outcome data can handle all
        /// results the same way.
        /// </summary>
        private InfoPair[] genericResultsField;

        /// <summary>
        /// Plain pass-through property; XmlSerializer reads and writes public read/write properties
        /// like this one, not the private field behind it.
        /// </summary>
        public DownloadFileInfo[] Files
        {
            get
            {
                return this.filesField;
            }
            set
            {
                this.filesField = value;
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
    /// Request for a folder listing: the credential and client-version fields shared by most
    /// requests, plus a folder path, a search pattern and a Recursive flag. XmlSerializer writes
    /// the properties as child elements in declaration order, so reordering them may change the XML
    /// that is sent.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DownloadFolderListInformation
    {
        /// <summary>
        /// Sent with every request class in this file, together with the producer e-mail address
        /// and password.
        /// </summary>
        private string apiKeyField;

        /// <summary>
        /// Paired with the password below; the two are sent as plain string elements like the other
        /// fields.
        /// </summary>
        private string producerUserEMailAddressField;

        private string producerUserPasswordField;

        /// <summary>
        /// Kept as a string, so the service receives the version text exactly as the client set it,
        /// with no parsing on this side.
        /// </summary>
        private string clientVersionNumberField;

        /// <summary>
        /// DateTime is a value type, so it is always serialized; left unset it goes out as
        /// DateTime.MinValue rather than being omitted.
        /// </summary>
        private System.DateTime clientVersionDateField;

        /// <summary>
        /// Extra arguments as InfoPair items; a null array is left out of the XML entirely, while
        /// an empty array produces an empty element.
        /// </summary>
        private InfoPair[] genericParametersField;

        /// <summary>
        /// Path relative to a root the service chooses; null is omitted from the XML rather than
        /// sent as an empty string.
        /// </summary>
        private string relativeFolderPathField;

        /// <summary>
        /// Pattern string passed through as given; no matching happens in this code.
        /// </summary>
        private string searchPatternField;

        /// <summary>
        /// A bool defaults to false and, as a value type, is always written, so an unset request
        /// sends false.
        /// </summary>
        private bool recursiveField;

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

        /// <summary>
        /// Getter and setter copy the DateTime value directly; its Kind is whatever the caller
        /// assigned.
        /// </summary>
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

        public string RelativeFolderPath
        {
            get
            {
                return this.relativeFolderPathField;
            }
            set
            {
                this.relativeFolderPathField = value;
            }
        }

        public string SearchPattern
        {
            get
            {
                return this.searchPatternField;
            }
            set
            {
                this.searchPatternField = value;
            }
        }

        /// <summary>
        /// Plain pass-through for the Recursive flag.
        /// </summary>
        public bool Recursive
        {
            get
            {
                return this.recursiveField;
            }
            set
            {
                this.recursiveField = value;
            }
        }
    }

    /// <summary>
    /// Result of an existence check for one file, plus the shared GenericResults array.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FileExistsResult
    {
        /// <summary>
        /// False both when the service reports the file as missing and when the element is absent
        /// from the response, since bool defaults to false.
        /// </summary>
        private bool existsField;

        private InfoPair[] genericResultsField;

        /// <summary>
        /// Reads back whatever the deserializer set; a fresh instance returns false.
        /// </summary>
        public bool Exists
        {
            get
            {
                return this.existsField;
            }
            set
            {
                this.existsField = value;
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
    /// Request asking whether one file exists; it carries the shared credential and version fields
    /// and a single relative file path.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FileExistsInformation
    {
        private string apiKeyField;

        private string producerUserEMailAddressField;

        private string producerUserPasswordField;

        private string clientVersionNumberField;

        /// <summary>
        /// Always serialized; an unset value is sent as DateTime.MinValue.
        /// </summary>
        private System.DateTime clientVersionDateField;

        private InfoPair[] genericParametersField;

        /// <summary>
        /// Single path relative to the service's root; null leaves the element out of the request.
        /// </summary>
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

        /// <summary>
        /// Plain pass-through; no normalization of separators or case happens here.
        /// </summary>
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
    /// Result of a named command; its outcome comes back only through the GenericResults array.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PerformCommandResult
    {
        /// <summary>
        /// The only data the command result carries; null when the response has no such element.
        /// </summary>
        private InfoPair[] genericResultsField;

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
    /// Request to run a command named by CommandName, with arguments in GenericParameters. Unlike
    /// the other requests here, the command name is declared before the parameter array, so its
    /// element precedes GenericParameters in the serialized XML.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PerformCommandInformation
    {
        private string apiKeyField;

        private string producerUserEMailAddressField;

        private string producerUserPasswordField;

        private string clientVersionNumberField;

        private System.DateTime clientVersionDateField;

        /// <summary>
        /// Free-form command name sent as text; this code places no limit on which names are valid.
        /// </summary>
        private string commandNameField;

        /// <summary>
        /// Arguments for the command; an empty array and a null one serialize differently, as an
        /// empty element versus none.
        /// </summary>
        private InfoPair[] genericParametersField;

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

        /// <summary>
        /// Pass-through for the command name; setting it does not clear or check GenericParameters.
        /// </summary>
        public string CommandName
        {
            get
            {
                return this.commandNameField;
            }
            set
            {
                this.commandNameField = value;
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
    }

    /// <summary>
    /// Result of removing folders; it has no per-folder status member, only GenericResults.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RemoveFoldersResult
    {
        /// <summary>
        /// Any per-path detail the service returns has to come through these InfoPair items.
        /// </summary>
        private InfoPair[] genericResultsField;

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
    /// Request to remove several folders at once. Unlike most requests here it has no client
    /// version number or date, so code that fills those fields in every request must skip this
    /// type.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RemoveFoldersInformation
    {
        private string apiKeyField;

        private string producerUserEMailAddressField;

        private string producerUserPasswordField;

        /// <summary>
        /// Paths as the server sees them; each array element becomes one child element, and a null
        /// array sends none.
        /// </summary>
        private string[] folderPathsOnServerField;

        /// <summary>
        /// Defaults to false and is always written, so an unset request sends false for this flag.
        /// </summary>
        private bool onlyIfEmptyField;

        /// <summary>
        /// Declared last here, so its element follows OnlyIfEmpty in the request XML.
        /// </summary>
        private InfoPair[] genericParametersField;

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

        public string[] FolderPathsOnServer
        {
            get
            {
                return this.folderPathsOnServerField;
            }
            set
            {
                this.folderPathsOnServerField = value;
            }
        }

        /// <summary>
        /// Plain pass-through for the flag sent with the folder paths.
        /// </summary>
        public bool OnlyIfEmpty
        {
            get
            {
                return this.onlyIfEmptyField;
            }
            set
            {
                this.onlyIfEmptyField = value;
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
    }

    /// <summary>
    /// Result of removing files, carrying only GenericResults like the folder variant.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RemoveFilesResult
    {
        /// <summary>
        /// Null when the response omits the element.
        /// </summary>
        private InfoPair[] genericResultsField;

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
    /// Request to remove several files; like RemoveFoldersInformation it has no client version
    /// fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RemoveFilesInformation
    {
        private string apiKeyField;

        private string producerUserEMailAddressField;

        private string producerUserPasswordField;

        /// <summary>
        /// One child element per array entry; duplicate paths are sent as given, since nothing here
        /// removes them.
        /// </summary>
        private string[] filePathsOnServerField;

        private InfoPair[] genericParametersField;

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

        /// <summary>
        /// Plain pass-through; the array is stored by reference, so later changes by the caller
        /// show up in what is serialized.
        /// </summary>
        public string[] FilePathsOnServer
        {
            get
            {
                return this.filePathsOnServerField;
            }
            set
            {
                this.filePathsOnServerField = value;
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
    }

    /// <summary>
    /// Result of sending one block of an upload: the server path, the token, whether the upload has
    /// finished, and GenericResults.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SendFileTransferResult
    {
        /// <summary>
        /// Path on the server as the service reports it, which the client reads back rather than
        /// assuming it matches what was requested.
        /// </summary>
        private string filePathOnServerField;

        /// <summary>
        /// Same member name as in the initialize result and the transfer request, so one token
        /// value can be passed between them.
        /// </summary>
        private string uniqueTokenField;

        /// <summary>
        /// False until the service sets it, and also false if the element is absent, so a missing
        /// element reads as not finished.
        /// </summary>
        private bool finishedUploadingField;

        private InfoPair[] genericResultsField;

        public string FilePathOnServer
        {
            get
            {
                return this.filePathOnServerField;
            }
            set
            {
                this.filePathOnServerField = value;
            }
        }

        public string UniqueToken
        {
            get
            {
                return this.uniqueTokenField;
            }
            set
            {
                this.uniqueTokenField = value;
            }
        }

        /// <summary>
        /// Plain pass-through for the finished flag read by the caller after each transfer call.
        /// </summary>
        public bool FinishedUploading
        {
            get
            {
                return this.finishedUploadingField;
            }
            set
            {
                this.finishedUploadingField = value;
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
    /// Request carrying one block of an upload: the shared credential and version fields, the
    /// upload token, the raw bytes and a packet number.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SendFileTransferInformation
    {
        private string apiKeyField;

        private string producerUserEMailAddressField;

        private string producerUserPasswordField;

        private string clientVersionNumberField;

        private System.DateTime clientVersionDateField;

        /// <summary>
        /// Token value sent back to the service with each block; this class does nothing with it
        /// beyond holding it.
        /// </summary>
        private string uniqueTokenField;

        /// <summary>
        /// Raw block data; the XmlElement attribute on the Bytes property controls how it is
        /// encoded.
        /// </summary>
        private byte[] bytesField;

        /// <summary>
        /// An int is always serialized, so an unset request sends packet number 0.
        /// </summary>
        private int packetNumberField;

        /// <summary>
        /// Declared last, so its element follows PacketNumber in the request XML.
        /// </summary>
        private InfoPair[] genericParametersField;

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

        /// <summary>
        /// Plain pass-through for the token.
        /// </summary>
        public string UniqueToken
        {
            get
            {
                return this.uniqueTokenField;
            }
            set
            {
                this.uniqueTokenField = value;
            }
        }

        /// <summary>
        /// base64Binary makes XmlSerializer write the array as base64 text in one element. Every 3
        /// bytes become 4 characters, so a 3000-byte block travels as 4000 characters plus the
        /// element markup, and a 1-byte block still takes 4 characters with padding.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
        public byte[] Bytes
        {
            get
            {
                return this.bytesField;
            }
            set
            {
                this.bytesField = value;
            }
        }

        /// <summary>
        /// Plain pass-through for the block's packet number.
        /// </summary>
        public int PacketNumber
        {
            get
            {
                return this.packetNumberField;
            }
            set
            {
                this.packetNumberField = value;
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
    }

    /// <summary>
    /// Result of starting an upload: the server path, the token for later transfer calls, and
    /// GenericResults.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SendFileInitializeResult
    {
        private string filePathOnServerField;

        /// <summary>
        /// Token the caller reads here and can place in each
        /// SendFileTransferInformation.UniqueToken.
        /// </summary>
        private string uniqueTokenField;

        /// <summary>
        /// Null when the response has no such element.
        /// </summary>
        private InfoPair[] genericResultsField;

        public string FilePathOnServer
        {
            get
            {
                return this.filePathOnServerField;
            }
            set
            {
                this.filePathOnServerField = value;
            }
        }

        public string UniqueToken
        {
            get
            {
                return this.uniqueTokenField;
            }
            set
            {
                this.uniqueTokenField = value;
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
    /// Request that opens an upload by giving the target server path, total size in bytes and total
    /// number of packets, before any bytes are sent.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SendFileInitializeInformation
    {
        private string apiKeyField;

        private string producerUserEMailAddressField;

        private string producerUserPasswordField;

        private string clientVersionNumberField;

        private System.DateTime clientVersionDateField;

        /// <summary>
        /// Target path sent as text; null omits it from the request.
        /// </summary>
        private string filePathOnServerField;

        /// <summary>
        /// A long, so sizes above int's maximum of 2,147,483,647 bytes still fit; always
        /// serialized, and 0 when unset.
        /// </summary>
        private long totalFileSizeBytesField;

        /// <summary>
        /// An int, always written; unset it sends 0 packets.
        /// </summary>
        private int totalNumberOfPacketsField;

        /// <summary>
        /// Declared after the size and packet count, so its element follows them.
        /// </summary>
        private InfoPair[] genericParametersField;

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

        public string FilePathOnServer
        {
            get
            {
                return this.filePathOnServerField;
            }
            set
            {
                this.filePathOnServerField = value;
            }
        }

        /// <summary>
        /// Plain pass-through for the total size in bytes.
        /// </summary>
        public long TotalFileSizeBytes
        {
            get
            {
                return this.totalFileSizeBytesField;
            }
            set
            {
                this.totalFileSizeBytesField = value;
            }
        }

        /// <summary>
        /// Plain pass-through for the packet count; nothing here checks it against
        /// TotalFileSizeBytes.
        /// </summary>
        public int TotalNumberOfPackets
        {
            get
            {
                return this.totalNumberOfPacketsField;
            }
            set
            {
                this.totalNumberOfPacketsField = value;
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
    }

    /// <summary>
    /// Result of the server-information call: a public root URL string and GenericResults.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://services.tordalor.com/hosting")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ServerInformationResult
    {
        /// <summary>
        /// Kept as a plain string; no URI parsing or validation happens in this class.
        /// </summary>
        private string publicRootUrlField;

        /// <summary>
        /// Null when the response omits the element.
        /// </summary>
        private InfoPair[] genericResultsField;

        /// <summary>
        /// Plain pass-through; callers combining it with relative paths handle separators
        /// themselves.
        /// </summary>
        public string PublicRootUrl
        {
            get
            {
                return this.publicRootUrlField;
            }
            set
            {
                this.publicRootUrlField = value;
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
    /// Signature for handlers of the download-file completion event; e carries the outcome and the
    /// typed result.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    public delegate void DownloadFileCompletedEventHandler(object sender, DownloadFileCompletedEventArgs e);

    /// <summary>
    /// Completion data for a download-file call. AsyncCompletedEventArgs holds the error, cancelled
    /// flag and user state; this class adds the raw results array.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DownloadFileCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
    {
        /// <summary>
        /// Raw values supplied at completion; Result reads only index 0.
        /// </summary>
        private object[] results;

        /// <summary>
        /// Internal, so only code in this assembly creates these args; the exception, cancelled
        /// flag and userState go straight to the base class.
        /// </summary>
        internal DownloadFileCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            // Stored by reference without a copy or check.
            this.results = results;
        }

        public DownloadFileResult Result
        {
            get
            {
                // RaiseExceptionIfNecessary throws a TargetInvocationException wrapping Error if
                // the call failed, or InvalidOperationException if it was cancelled, so no result
                // is read from such a call.
                this.RaiseExceptionIfNecessary();
                // Casts the first element; a null element yields a null result, and an element of
                // another type throws InvalidCastException.
                return ((DownloadFileResult)(this.results[0]));
            }
        }
    }

    /// <summary>
    /// Signature for handlers of the folder-list completion event.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    public delegate void DownloadFolderListCompletedEventHandler(object sender, DownloadFolderListCompletedEventArgs e);

    /// <summary>
    /// Completion data for a folder-list call, built the same way as the download-file args.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DownloadFolderListCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
    {
        /// <summary>
        /// Raw results; only the first element is used.
        /// </summary>
        private object[] results;

        /// <summary>
        /// Internal constructor; error, cancellation and user state are kept by the base class.
        /// </summary>
        internal DownloadFolderListCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public DownloadFolderListResult Result
        {
            get
            {
                // Throws instead of returning when the call failed or was cancelled.
                this.RaiseExceptionIfNecessary();
                // First element cast to DownloadFolderListResult; its Files array may itself still
                // be null.
                return ((DownloadFolderListResult)(this.results[0]));
            }
        }
    }

    /// <summary>
    /// Signature for handlers of the file-exists completion event.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    public delegate void FileExistsCompletedEventHandler(object sender, FileExistsCompletedEventArgs e);

    /// <summary>
    /// Completion data for a file-exists call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FileExistsCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
    {
        /// <summary>
        /// Raw results; Result reads index 0.
        /// </summary>
        private object[] results;

        /// <summary>
        /// Internal constructor passing the outcome flags to the base class.
        /// </summary>
        internal FileExistsCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public FileExistsResult Result
        {
            get
            {
                // Checks for an error or cancellation before the cast below.
                this.RaiseExceptionIfNecessary();
                // Returns the typed result; read Exists only after this succeeds, since a throw
                // here means there is no answer.
                return ((FileExistsResult)(this.results[0]));
            }
        }
    }

    /// <summary>
    /// Signature for handlers of the server-information completion event.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    public delegate void GetServerInformationCompletedEventHandler(object sender, GetServerInformationCompletedEventArgs e);

    /// <summary>
    /// Completion data for a server-information call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetServerInformationCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
    {
        /// <summary>
        /// Raw results; only index 0 is read.
        /// </summary>
        private object[] results;

        /// <summary>
        /// Internal constructor passing the outcome flags to the base class.
        /// </summary>
        internal GetServerInformationCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public ServerInformationResult Result
        {
            get
            {
                // Throws if the call failed or was cancelled.
                this.RaiseExceptionIfNecessary();
                // First element cast to ServerInformationResult.
                return ((ServerInformationResult)(this.results[0]));
            }
        }
    }

    /// <summary>
    /// Signature for handlers of the perform-command completion event.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    public delegate void PerformCommandCompletedEventHandler(object sender, PerformCommandCompletedEventArgs e);

    /// <summary>
    /// Completion data for a perform-command call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PerformCommandCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
    {
        /// <summary>
        /// Raw results array.
        /// </summary>
        private object[] results;

        /// <summary>
        /// Internal constructor; the base class keeps error, cancellation and user state.
        /// </summary>
        internal PerformCommandCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public PerformCommandResult Result
        {
            get
            {
                // Guards the cast below against failed or cancelled calls.
                this.RaiseExceptionIfNecessary();
                // Typed command result, whose only content is GenericResults.
                return ((PerformCommandResult)(this.results[0]));
            }
        }
    }

    /// <summary>
    /// Signature for handlers of the remove-files completion event.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    public delegate void RemoveFilesCompletedEventHandler(object sender, RemoveFilesCompletedEventArgs e);

    /// <summary>
    /// Completion data for a remove-files call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RemoveFilesCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
    {
        /// <summary>
        /// Raw results array.
        /// </summary>
        private object[] results;

        /// <summary>
        /// Internal constructor passing the outcome flags to the base class.
        /// </summary>
        internal RemoveFilesCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public RemoveFilesResult Result
        {
            get
            {
                // Throws if the call failed or was cancelled.
                this.RaiseExceptionIfNecessary();
                // First element cast to RemoveFilesResult.
                return ((RemoveFilesResult)(this.results[0]));
            }
        }
    }

    /// <summary>
    /// Signature for handlers of the remove-folders completion event.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    public delegate void RemoveFoldersCompletedEventHandler(object sender, RemoveFoldersCompletedEventArgs e);

    /// <summary>
    /// Completion data for a remove-folders call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RemoveFoldersCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
    {
        /// <summary>
        /// Raw results array.
        /// </summary>
        private object[] results;

        /// <summary>
        /// Internal constructor passing the outcome flags to the base class.
        /// </summary>
        internal RemoveFoldersCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public RemoveFoldersResult Result
        {
            get
            {
                // Throws if the call failed or was cancelled.
                this.RaiseExceptionIfNecessary();
                // First element cast to RemoveFoldersResult.
                return ((RemoveFoldersResult)(this.results[0]));
            }
        }
    }

    /// <summary>
    /// Signature for handlers of the upload-initialize completion event.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    public delegate void SendFileInitializeCompletedEventHandler(object sender, SendFileInitializeCompletedEventArgs e);

    /// <summary>
    /// Completion data for an upload-initialize call; its result holds the token used by later
    /// transfer requests.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SendFileInitializeCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
    {
        /// <summary>
        /// Raw results array.
        /// </summary>
        private object[] results;

        /// <summary>
        /// Internal constructor passing the outcome flags to the base class.
        /// </summary>
        internal SendFileInitializeCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public SendFileInitializeResult Result
        {
            get
            {
                // Throws on failure or cancellation, so no token is read from a failed start.
                this.RaiseExceptionIfNecessary();
                // First element cast to SendFileInitializeResult.
                return ((SendFileInitializeResult)(this.results[0]));
            }
        }
    }

    /// <summary>
    /// Signature for handlers of the upload-transfer completion event.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    public delegate void SendFileTransferCompletedEventHandler(object sender, SendFileTransferCompletedEventArgs e);

    /// <summary>
    /// Completion data for one upload-transfer call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SendFileTransferCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
    {
        /// <summary>
        /// Raw results array.
        /// </summary>
        private object[] results;

        /// <summary>
        /// Internal constructor passing the outcome flags to the base class.
        /// </summary>
        internal SendFileTransferCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public SendFileTransferResult Result
        {
            get
            {
                // Throws if this block's call failed or was cancelled.
                this.RaiseExceptionIfNecessary();
                // First element cast to SendFileTransferResult, whose FinishedUploading flag can
                // then be read.
                return ((SendFileTransferResult)(this.results[0]));
            }
        }
    }
}

namespace TordaLor.ClientRuntime
{
    /// <summary>
    /// Callback with no arguments whose bool return is the only thing it gives back to its caller.
    /// </summary>
    public delegate bool ClientProgressNotify();

    /// <summary>
    /// Offers the same kind of bool signal as the delegate above, through an object instead of a
    /// callback.
    /// </summary>
    public interface IClientProgressNotify
    {
        /// <summary>
        /// Read-only to consumers; each implementation decides when it returns true.
        /// </summary>
        bool WantCancel { get; }
    }
}
