namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Data;

    using Zeta.EnterpriseLibrary.Common;
    using Zeta.EnterpriseLibrary.Common.IO;
    using Zeta.EnterpriseLibrary.Data;
    using Zeta.EnterpriseLibrary.Tools;

    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.Directors;
    using NorvoFen.RuntimeBase.Code.Sys;
    using NorvoFen.RuntimeBase.Code.Model;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
    using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.WorkflowStoreBehaviours;

    #region Class: WebAssetWithPhysicalFile
    /// <summary>
    /// Web asset with physical file.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public abstract class WebAssetWithPhysicalFile
        : WebAsset
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="WebAssetWithPhysicalFile"/> class.
        /// </summary>
        /// <param name="webProject">The web project.</param>
        protected WebAssetWithPhysicalFile(WebProject webProject)
            : base(webProject)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebAssetWithPhysicalFile"/> class.
        /// </summary>
        /// <param name="type">The asset type of the file.</param>
        /// <param name="webProject">The web project.</param>
        protected WebAssetWithPhysicalFile(AssetType type, WebProject webProject)
            : base(type, webProject)
        {
        }
        #endregion // Constructors

        #region Interface

        #region Properties

        #region SourceFileName
        /// <summary>
        /// Source file name in the local file system.
        /// </summary>
        /// <remarks>
        /// It's just the file name, not including the path.
        /// To queries the path, use the <see cref="SourceFilePath"/> property.
        /// </remarks>
        public string SourceFileName
        {
            // The source file name is stored in the inherited Value field, so anything that writes
            // Value also renames the file this asset points to.
            get
            {
                return this.Value;
            }
            set
            {
                this.Value = value;
            }
        }
        #endregion // SourceFileName

        #region LastImportedFilePath
        /// <summary>
        /// LastImportedFilePath
        /// </summary>
        public FileInfo LastImportedFilePath
        {
            get
            {
                // Reading the raw values XML first ensures the path loaded by LoadValues is in the
                // field before it is wrapped; an unset path is returned as null.
                this.CheckReadRawValuesXml();
                if (string.IsNullOrEmpty(this._lastImportedFilePath))
                {
                    return null;
                }
                return new FileInfo(this._lastImportedFilePath);
            }
            protected set
            {
                // The raw values XML is read before the assignment so a later lazy read cannot
                // overwrite the value set here.
                this.CheckReadRawValuesXml();
                // Only the full path is kept, so the value round-trips through the XML attribute
                // as plain text.
                this._lastImportedFilePath = value.FullName;
            }
        }
        private string _lastImportedFilePath;
        #endregion // LastImportedFilePath

        #region VisualOutputFileName
        /// <summary>
        /// Filename which is visible in file outputdocument.
        /// </summary>
        public string VisualOutputFileName
        {
            get
            {
                // An empty output name falls back to the source file name and is then cached, so
                // later changes to SourceFileName are no longer reflected until this field is
                // cleared.
                if (string.IsNullOrEmpty(this._visualOutputFileName))
                {
                    this._visualOutputFileName = this.SourceFileName;
                }
                return this._visualOutputFileName;
            }
            set
            {
                this._visualOutputFileName = value;
            }
        }
        private string _visualOutputFileName;
        #endregion // VisualOutputFileName

        #region FileSize
        /// <summary>
        /// Cached value for file size.
        /// </summary>
        private int _fileSize = -1;

        /// <summary>
        /// File size
        /// </summary>
        [ProducerScripting]
        public int FileSize
        {
            get
            {
                // -1 marks the size as not yet computed; Refresh resets it to -1 so the next read
                // goes back to disk.
                if (this._fileSize == -1)
                {
                    if (this.FileExists)
                    {
                        // The long file length is cast to int, so files larger than int.MaxValue
                        // bytes do not give a correct size here.
                        this._fileSize = (int)this.SourceFilePath.Length;
                    }
                    else
                    {
                        // A missing file is cached as size 0, which differs from the -1 marker, so
                        // the disk is not checked again until Refresh.
                        this._fileSize = 0;
                    }
                }
                return this._fileSize;
            }
        }
        #endregion

        #region PrintableFileSize
        /// <summary>
        /// Printable file size
        /// </summary>
        public string PrintableFileSize
        {
            get
            {
                if (this.FileExists)
                {
                    // The size is only formatted when the file exists, so a missing file prints as
                    // an empty string rather than "0".
                    return StringHelper.FormatFileSize(this.FileSize);
                }
                return string.Empty;
            }
        }
        #endregion

        #region FileChangeDate
        /// <summary>
        /// Cache for file change date.
        /// </summary>
        private DateTime _fileDate;

        [ProducerScripting]
        public DateTime FileChangeDate
        {
            get
            {
                // DateTime.MinValue marks an unread date, so a missing file, cached as MinValue,
                // is looked up again on every read.
                if (this._fileDate <= DateTime.MinValue)
                {
                    if (this.FileExists)
                    {
                        this._fileDate = this.SourceFilePath.LastWriteTime;
                    }
                    else
                    {
                        this._fileDate = DateTime.MinValue;
                    }
                }
                return this._fileDate;
            }
        }
        #endregion

        #region FileExists
        /// <summary>
        /// Cache for file exists property.
        /// </summary>
        private bool? _fileExists;

        [ProducerScripting]
        public bool FileExists
        {
            get
            {
                // The existence check is cached after the first read; call Refresh after the file
                // is created, moved or deleted so this stops returning a stale answer.
                if (!this._fileExists.HasValue)
                {
                    FileInfo fi = this.SourceFilePath;
                    // A null SourceFilePath, possible for a dynamic link with no stored path,
                    // counts as a missing file.
                    this._fileExists = ((fi != null) && (fi.Exists));
                }
                return this._fileExists.Value;
            }
        }
        #endregion

        #region FileExtension
        /// <summary>
        /// Return the file extension of the source file.
        /// </summary>
        /// <example>myfile.jpeg</example>
        /// <example>myfile.jpg</example>
        /// <example>myfile.png</example>
        [ProducerScripting]
        public string FileExtension
        {
            get
            {
                string fileName = this.SourceFileName;
                // Empty or null names give an empty extension instead of passing null to the path
                // splitter.
                if (string.IsNullOrEmpty(fileName))
                {
                    return string.Empty;
                }
                return PathHelper.SplitPath(fileName).Extension;
            }
        }
        #endregion // FileExtension

        #region CompletePath
        /// <summary>
        /// Complete file path.
        /// </summary>
        /// <example>
        /// c:\test\files\file1.txt
        /// </example>
        [ProducerScripting]
        public string CompletePath
        {
            get
            {
                FileInfo fi = this.SourceFilePath;
                if (fi != null)
                {
                    return fi.FullName;
                }
                return string.Empty;
            }
        }
        #endregion // CompletePath

        #endregion // Properties

        #region Methods

        #region Refresh
        /// <summary>
        /// Refresh
        /// </summary>
        public void Refresh()
        {
            // All three caches are reset together so size, date and existence are recomputed
            // consistently from the current SourceFilePath.
            this._fileSize = -1;
            this._fileDate = DateTime.MinValue;
            this._fileExists = null;
        }
        #endregion // Refresh

        #region LoadValues
        /// <summary>
        /// Load values from XML.
        /// </summary>
        /// <param name="root">XML root node.</param>
        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);
            // The "base" element is optional; when absent the last imported path keeps its current
            // value.
            XmlNode nodeBase = root.SelectSingleNode("base");
            if (nodeBase != null)
            {
                XmlHelper.ReadAttribute(out this._lastImportedFilePath, nodeBase.Attributes["lastImportedFilepath"]);
            }
        }
        #endregion // LoadValues

        #region StoreValues
        /// <summary>
        /// Store values to XML.
        /// </summary>
        /// <param name="root">XML root element.</param>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);
            // A new "base" child is appended on each call, so the root element passed in is
            // expected to be freshly created.
            XmlElement nodeBase = root.OwnerDocument.CreateElement("base");
            root.AppendChild(nodeBase);
            nodeBase.SetAttribute("lastImportedFilepath", this._lastImportedFilePath);
        }
        #endregion // StoreValues

        #region CopyFrom
        /// <summary>
        /// Copy each property from other web file asset to this web file asset.
        /// </summary>
        /// <param name="source">Source web asset file.</param>
        public override void CopyFrom(DBObjectBase source)
        {
            base.CopyFrom(source);
            // Copying onto itself is skipped because the fields would just be assigned to
            // themselves.
            if (!object.ReferenceEquals(source, this))
            {
                WebAssetWithPhysicalFile waef = source as WebAssetWithPhysicalFile;
                if (waef != null)
                {
                    // Copy non-business properties including ID.
                    this._lastImportedFilePath = waef._lastImportedFilePath;
                    this._visualOutputFileName = waef._visualOutputFileName;
                    // The size, date and existence caches are copied too, so the copy reports the
                    // source's cached file details until Refresh is called.
                    this._fileSize = waef._fileSize;
                    this._fileDate = waef._fileDate;
                    this._fileExists = waef._fileExists;
                }
            }
        }
        #endregion // CopyFrom

        #region Load
        /// <summary>
        /// Load (standard asset version)
        /// </summary>
        /// <param name="row">Table row.</param>
        public override void Load(DataRow row)
        {
            base.Load(row);
            // Only the output file name is read from the row; the last imported path comes from
            // the XML values instead.
            DBHelper.ReadField(out this._visualOutputFileName, row["OutputFileName"]);
        }
        #endregion // Load

        #region Store
        /// <summary>
        /// Store (standard asset version)
        /// </summary>
        /// <param name="row">Table row</param>
        public override void Store(DataRow row)
        {
            base.Store(row);
            row["OutputFileName"] = DBHelper.WriteField(this._visualOutputFileName);
            // The relative output path is computed at store time and saved alongside, so it
            // reflects the category and output name as they are when stored.
            row["PrecalculatedRelativeOutputPath"] = DBHelper.WriteField(this.CalculateRelativeVirtualOutputFilePath());
        }
        #endregion // Store

        #region CalculateRelativeVirtualOutputFolderPath
        /// <summary>
        /// Calculate relative-absolute web virtual path to the output folder.
        /// </summary>
        /// <returns>Returns the virtual path.</returns>
        internal abstract string CalculateRelativeVirtualOutputFolderPath();
        #endregion // CalculateRelativeVirtualOutputFolderPath

        #region CalculateRelativeVirtualOutputFilePath
        /// <summary>
        /// Calculate the relative-absolute virtual path to the file for output.
        /// </summary>
        /// <returns>Returns the file path.</returns>
        public abstract string CalculateRelativeVirtualOutputFilePath();
        #endregion // CalculateRelativeVirtualOutputFilePath

        #endregion // Methods

        #region SourceFilePath
        /// <summary>
        /// Absolute path to the source file. 
        /// </summary>
        public abstract FileInfo SourceFilePath { get; }

        #endregion // SourceFilePath

        #region CloneOptions
        /// <summary>
        /// Clone options.
        /// </summary>
        public enum CloneOptions
        {
            /// <summary>
            /// No options.
            /// </summary>
            None = 0,
            /// <summary>
            /// Don't copy the physical file.
            /// </summary>
            NoPhysicalFile = 1,
        }
        #endregion // CloneOptions

        #endregion // Interface
    }
    #endregion // Class: WebAssetWithPhysicalFile
}
