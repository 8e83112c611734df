namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.IO;
    using System.Data;

    using NorvoFen.RuntimeBase.Code.Sys;
    using NorvoFen.RuntimeBase.Code.Model;
    using NorvoFen.RuntimeBusinessLogic.Properties;
    using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.Directors;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.WorkflowStoreBehaviours;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;

    using Zeta.EnterpriseLibrary.Common;
    using Zeta.EnterpriseLibrary.Data;
    using Zeta.EnterpriseLibrary.Common.IO;

    #region Class: WebFileAsset
    /// <summary>
    /// WebFileAsset
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class WebFileAsset
        : WebAssetWithPhysicalFile
        , ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="WebFileAsset"/> class.
        /// </summary>
        /// <param name="webProject">The web project.</param>
        public WebFileAsset(WebProject webProject)
            : base(AssetType.File, webProject)
        {
            // Every file asset gets versioning information of the file-asset kind as soon as it is
            // constructed.
            this.SetVersionInfo(new WebVersionInformation(webProject, AssociatedVersionType.FileAsset));
        }
        #endregion

        #region Interface

        #region Properties

        #region AlternativeVirtualRelativeOutputFolder
        /// <summary>
        /// Alternative path to the output folder.
        /// </summary>
        public string AlternativeVirtualRelativeOutputFolder
        {
            get
            {
                // The alternative output folder is kept in the inherited Value2 field.
                return this.Value2;
            }
            set
            {
                this.Value2 = value;
            }
        }
        #endregion // AlternativeVirtualRelativeOutputFolder

        #region IsDynamicallyLinked
        private bool _isDynamicallyLinked;
        /// <summary>
        /// Is the resource dynamically linked?
        /// </summary>
        public bool IsDynamicallyLinked
        {
            get
            {
                return this._isDynamicallyLinked;
            }
            protected set
            {
                this._isDynamicallyLinked = value;
            }
        }
        #endregion // IsDynamicallyLinked

        #region IsNotDeletable
        /// <summary>
        /// Cannot be deleted.
        /// </summary>
        private bool _isNotDeletable;
        /// <summary>
        /// Is the web file asset not deletable?
        /// </summary>
        public bool IsNotDeletable
        {
            get
            {
                // The not-deletable flag lives in the raw values XML, so that XML is read before
                // the field is used.
                this.CheckReadRawValuesXml();
                return this._isNotDeletable;
            }
            set
            {
                this.CheckReadRawValuesXml();
                this._isNotDeletable = value;
            }
        }
        #endregion // IsNotDeletable

        #region FullImportOriginFilePath
        /// <summary>
        /// Cached import origin file path.
        /// </summary>
        private string _fullImportOriginFilePath;

        /// <summary>
        /// Gets or sets the full destination file path. If not set, then the last imported file path will be used.
        /// </summary>
        /// <value>The internal full file path.</value>
        public FileInfo FullImportOriginFilePath
        {
            get
            {
                this.CheckReadRawValuesXml();
                // With no explicit origin path the last imported path is used, so a dynamically
                // linked asset still resolves to a file.
                if (string.IsNullOrEmpty(this._fullImportOriginFilePath))
                {
                    return this.LastImportedFilePath;
                }
                return new FileInfo(this._fullImportOriginFilePath);
            }
            set
            {
                this.CheckReadRawValuesXml();
                // A null or empty path clears the field, which makes the getter fall back to the
                // last imported path.
                if ((value == null) || (string.IsNullOrEmpty(value.FullName)))
                {
                    this._fullImportOriginFilePath = null;
                    return;
                }
                this._fullImportOriginFilePath = value.FullName;
            }
        }
        #endregion // FullImportOriginFilePath

        #region ConvertToPdf
        private bool _convertToPdf;
        /// <summary>
        /// Convert the file to PDF format before it's shipped to client.
        /// </summary>
        public bool ConvertToPdf
        {
            get
            {
                return this._convertToPdf;
            }
            set
            {
                this._convertToPdf = value;
            }
        }
        #endregion // ConvertToPdf

        #region IntelliVisualOutputFileName
        /// <summary>
        /// Extended visual output file name which takes the <see cref="ConvertToPdf"/> property as a consequence into consideration.
        /// </summary>
        public string IntelliVisualOutputFileName
        {
            get
            {
                if (this.ConvertToPdf)
                {
                    // With PDF conversion on, only the extension changes: "report.docx" becomes
                    // "report.pdf".
                    return Path.ChangeExtension(this.VisualOutputFileName, ".pdf");
                }
                return this.VisualOutputFileName;
            }
        }
        #endregion // IntelliVisualOutputFileName

        #region VisualPath
        /// <summary>
        /// Returns the path in visual form.
        /// </summary>
        /// <value>The visual path.</value>
        public override string VisualPath
        {
            get
            {
                // Null-safe access gives the root folder label when the category or its folder is
                // missing, and surrounding slashes are removed: "/docs/" becomes "docs".
                string path = this.Category?.SourceFolderRelative?.Trim('/');
                if (string.IsNullOrEmpty(path))
                {
                    return Resources.Str_WebFileAsset_RootFolder;
                }
                return path;
            }
        }
        #endregion // VisualPath

        #region PrintableRelativeFolderPath
        /// <summary>
        /// Returns relative folder path (relative to the shorter asset folder name)
        /// </summary>
        public string PrintableRelativeFolderPath
        {
            get
            {
                // Unlike VisualPath, this assumes a category with a non-null folder; backslashes
                // become slashes before trimming, so "\docs\a\" becomes "docs/a".
                string r = this.Category.SourceFolderRelative;
                r = r.Replace('\\', '/');
                r = r.Trim('/');
                return r;
            }
        }
        #endregion // PrintableRelativeFolderPath

        #region IsWorkflowEnabled
        public override bool IsWorkflowEnabled
        {
            get
            {
                // Workflow is only on when the project enables it; assets with no category then
                // default to enabled, otherwise the category decides.
                if (this.WebProject.Settings.IsWorkflowEnabled)
                {
                    WebAssetCategory category = this.Category;
                    if (DBObjectBase.IsNullOrEmpty(category))
                    {
                        return true;
                    }
                    return category.IsWorkflowEnabled;
                }
                return false;
            }
        }
        #endregion // IsWorkflowEnabled

        #region VirtualPathAbsolute
        /// <summary>
        /// Returns the asset absolute virtual file path relative to the virtual application path.
        /// It should return something such as the following.
        /// </summary>
        /// <example>
        /// /Media/Files/some-folder/some-file.zip
        /// </example>
        [ProducerScripting]
        public string VirtualPathAbsolute
        {
            get
            {
                // The path depends on the current script context's template project and version,
                // so it is only meaningful while a context is set.
                return new WebFileAssetDirector(this).GetFileAssetAbsoluteVirtualFilePath(this.WebProject.ScriptContext.ContextTemplateLink.TemplateProject, this.WebProject.ScriptContext.ContextVersioningVersion);
            }
        }
        #endregion // VirtualPathAbsolute

        #region VirtualPathRelative
        /// <summary>
        /// Returns the asset relative virtual file path relative to the context page with a leading dot.
        /// </summary>
        /// <example>
        /// ../some-page/some-image.jpeg
        /// </example>
        [ProducerScripting]
        public string VirtualPathRelative
        {
            get
            {
                // The result is relative to the context page, so the same asset yields different
                // paths on different pages.
                return new WebFileAssetDirector(this).GetFileAssetRelativeVirtualFilePath(this.WebProject.ScriptContext.ContextTemplateLink.TemplateProject, this.WebProject.ScriptContext.ContextPage, this.WebProject.ScriptContext.ContextVersioningVersion);
            }
        }
        #endregion // VirtualPathRelative

        #endregion // Properties
        
        #region Methods

        #region ReImport
        /// <summary>
        /// Re-import file using the same settings as the last import.
        /// </summary>
        /// <param name="copyFromFilePath">Copy from file path.</param>
        [ProducerScripting]
        public void ReImport(string copyFromFilePath)
        {
            this.PerformFileOperation_ReImport(new FileInfo(copyFromFilePath));
        }
        #endregion // ReImport
        
        #region PerformFileOperation_CopyFromThisVersionToNewVersion
        /// <summary>
        /// Checkout and duplicating the physical file.
        /// </summary>
        public virtual void PerformFileOperation_CopyFromThisVersionToNewVersion()
        {
            // Dynamically linked files are not copied, because the file belongs to its external
            // location and is shared across versions.
            if (!this._isDynamicallyLinked)
            {
                // A numbered name is picked in the same folder so the new version never overwrites
                // the file the previous version still uses.
                FileInfo fiNew = ProducerFileHelper.GenerateUniqueDstFilePath(this.SourceFilePath, this.SourceFilePath.Directory, FileUniqueMode.CreateNumericPostfix);
                this.SourceFilePath.CopyTo(fiNew.FullName);
                // Only the file name changes; the category and folder stay the same for the new
                // version.
                this.SourceFileName = fiNew.Name;
            }
        }
        #endregion // PerformFileOperation_CopyFromThisVersionToNewVersion
        
        #region PerformFileOperation_MoveFromCurrentFolderToOtherFolder

        /// <summary>
        /// Move the actual file from the original location to a different target path
        /// in the source media files folder.
        /// </summary>
        /// <param name="destinationAssetCategory">Destination folder path variable (i.e. category).</param>
        public virtual void PerformFileOperation_MoveFromCurrentFolderToOtherFolder(WebAssetCategory destinationAssetCategory)
        {
            // For a dynamic link only the category changes; the external file is never moved.
            if (!this._isDynamicallyLinked)
            {
                // Get the target absolute folder path.
                FileInfo newSourceFile = new FileInfo(PathHelper.Combine(destinationAssetCategory.SourceFolderAbsolute.FullName, this.SourceFileName));
                
                // Move from the current path to the target path.
                if (string.Compare(this.SourceFilePath.FullName, newSourceFile.FullName, true) != 0)
                {
                    ProducerFileHelper.MoveFileTo(this.SourceFilePath, newSourceFile);
                }
            }

            // Set the source category folder type to the target category folder type.
            this.Category = destinationAssetCategory;
        }
        #endregion // PerformFileOperation_MoveFromCurrentFolderToOtherFolder

        #region PerformFileOperation_Import

        /// <summary>
        /// Do the actual import of the file (i.e. add it under physical control).
        /// </summary>
        /// <param name="copyFromFilePath">Copy from file path.</param>
        /// <param name="destinationAssetCategory">Destination asset category.</param>
        /// <param name="linkDynamically">Do a link the file?</param>
        public void PerformFileOperation_Import(FileInfo copyFromFilePath, WebAssetCategory destinationAssetCategory, bool linkDynamically)
        {
            // Linking keeps the original file where it is and stores its full path as the origin,
            // so SourceFilePath resolves to the external file.
            if (linkDynamically)
            {
                this.LastImportedFilePath = copyFromFilePath;
                this._isDynamicallyLinked = true;
                this.Category = destinationAssetCategory;
                this.SourceFileName = copyFromFilePath.Name;
                this._fullImportOriginFilePath = copyFromFilePath.FullName;
            }
            else
            {
                DirectoryInfo dstFolderPath = destinationAssetCategory.SourceFolderAbsolute;
                // The category folder is created first because the copy would fail if it did not
                // exist.
                ProducerFileHelper.CheckCreateFolder(dstFolderPath);
                // A numeric suffix avoids overwriting an existing file in the target folder; the
                // chosen name becomes SourceFileName.
                FileInfo newSourceFile = ProducerFileHelper.GenerateUniqueDstFilePath(copyFromFilePath, dstFolderPath, FileUniqueMode.CreateNumericPostfix);
                copyFromFilePath.CopyTo(newSourceFile.FullName);
                this.LastImportedFilePath = copyFromFilePath;
                this._isDynamicallyLinked = false;
                this.Category = destinationAssetCategory;
                this.SourceFileName = newSourceFile.Name;
            }

            // A new asset takes its name, object ID and a unique output name from the imported
            // file; an existing asset keeps them.
            if (this.IsEmpty)
            {
                this.VisualOutputFileName = new WebFileAssetDirector(this).LookupUniqueDestinationFileName(copyFromFilePath.Name);
                this.Name = copyFromFilePath.Name;
                this.ObjectID = this.WebProject.AssetManager.MakeValidAssetObjectID(this.Name, this.ID);
            }
            else
            {
                // An existing asset gets a new output name only when the extension changes, so the
                // published name stays stable across re-imports of the same file type.
                if (string.Compare(Path.GetExtension(this.VisualOutputFileName), copyFromFilePath.Extension, true) != 0)
                {
                    this.VisualOutputFileName = new WebFileAssetDirector(this).LookupUniqueDestinationFileName(copyFromFilePath.Name);
                }
            }
        }
        #endregion // PerformFileOperation_Import

        #region PerformFileOperation_ReImport

        /// <summary>
        /// Do the re-import.
        /// </summary>
        /// <param name="copyFromFilePath">Copy from file path.</param>
        public void PerformFileOperation_ReImport(FileInfo copyFromFilePath)
        {
            // A re-import repeats the last mode and category: a linked asset is re-linked and a
            // stored asset gets a fresh copy.
            this.PerformFileOperation_Import(copyFromFilePath, this.Category, this._isDynamicallyLinked);
        }
        #endregion // PerformFileOperation_ReImport

        #region SourceFilePath

        /// <summary>
        /// Absolute path to the source file. 
        /// </summary>
        /// <example>
        /// "c:\inetpub\webs\mysite.example\Media\Files\somename.jpg" => SourceFilePath
        /// "c:\inetpub\webs\mysite.example\Media\Files" => SourceMediaFilesFolder
        /// </example>
        public override FileInfo SourceFilePath
        {
            get
            {
                // A linked asset points at its external origin path; otherwise the path is built
                // under the project media files folder.
                if (this.IsDynamicallyLinked)
                {
                    return this.FullImportOriginFilePath;
                }
                else if ((this.Category==null) || (string.IsNullOrEmpty(this.Category.SourceFolderRelative)))
                {
                    // Without a category or with an empty category folder the file sits directly
                    // in the media files folder.
                    return new FileInfo(PathHelper.Combine(this.WebProject.Settings.MediaFilesFolder.FullName, this.SourceFileName));
                }
                else
                {
                    return new FileInfo(PathHelper.Combine(this.WebProject.Settings.MediaFilesFolder.FullName, this.Category.SourceFolderRelative, this.SourceFileName));
                }
            }
        }
        #endregion // SourceFilePath

        #region ICloneable Members

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>Clone</returns>
        public object Clone()
        {
            return this.Clone(WebAssetWithPhysicalFile.CloneOptions.None);
        }
        #endregion // ICloneable Members

        #region Clone
        /// <summary>
        /// Clone (full deep copy).
        /// </summary>
        /// <param name="cloneOptions">Options for cloning (e.g. do not clone the physical file).</param>
        /// <returns>Returns the cloned web file asset.</returns>
        public WebFileAsset Clone(WebAssetWithPhysicalFile.CloneOptions cloneOptions)
        {
            // The clone is filled by CopyFrom and then given a new ID and unique key, so it is
            // stored as a separate asset.
            WebFileAsset cloned = new WebFileAsset(this.WebProject);
            cloned.CopyFrom(this);
            cloned.ResetID();
            cloned.ResetUnique();

            // Clone physical file.
            if (cloneOptions != CloneOptions.NoPhysicalFile)
            {
                cloned.PerformFileOperation_Import(this.SourceFilePath, this.Category, this._isDynamicallyLinked);
            }
            return cloned;
        }
        #endregion // Clone

        #region CopyFrom
        /// <summary>
        /// Copy each property from other web file asset to this web file asset.
        /// </summary>
        public override void CopyFrom(DBObjectBase source)
        {
            base.CopyFrom(source);
            if (!object.ReferenceEquals(source, this))
            {
                WebFileAsset waf = source as WebFileAsset;
                if (waf != null)
                {
                    // Copy non-business properties including ID.
                    this._isDynamicallyLinked = waf._isDynamicallyLinked;
                    this._convertToPdf = waf._convertToPdf;
                    this._isNotDeletable = waf._isNotDeletable;
                    this._fullImportOriginFilePath = waf._fullImportOriginFilePath;
                }
            }
        }
        #endregion // CopyFrom

        #region CalculateRelativeVirtualOutputFolderPath
        /// <summary>
        /// Calculate relative virtual output folder path.
        /// </summary>
        /// <example>
        /// /media/files/some-folder/Announcements
        /// </example>
        internal override string CalculateRelativeVirtualOutputFolderPath()
        {
            // An alternative folder starting with "/" is used as is; otherwise it goes under
            // "/media/files", so "news" becomes "/media/files/news".
            if (!string.IsNullOrEmpty(this.AlternativeVirtualRelativeOutputFolder))
            {
                if (this.AlternativeVirtualRelativeOutputFolder.StartsWith("/"))
                {
                    return this.AlternativeVirtualRelativeOutputFolder;
                }
                return PathHelper.CombineVirtual("/media/files", this.AlternativeVirtualRelativeOutputFolder);
            }
            // Without an alternative folder the output mirrors the category's source folder under
            // "/media/files".
            return PathHelper.CombineVirtual("/media/files", this.Category.SourceFolderRelative);
        }
        #endregion // CalculateRelativeVirtualOutputFolderPath

        #region CalculateRelativeVirtualOutputFilePath
        /// <summary>
        /// Calculate the relative-absolute virtual path to the file for output.
        /// </summary>
        /// <example>
        /// /media/files/some-folder/Announcements/some-file.pdf
        /// </example>
        public override string CalculateRelativeVirtualOutputFilePath()
        {
            return PathHelper.CombineVirtual(this.CalculateRelativeVirtualOutputFolderPath(), this.IntelliVisualOutputFileName);
        }
        #endregion // CalculateRelativeVirtualOutputFilePath

        #region Load
        /// <summary>
        /// Load
        /// </summary>
        /// <param name="row">Table row with the list of properties.</param>
        public override void Load(DataRow row)
        {
            base.Load(row);
            // IsDynamicallyLinked is read here but written only by StoreVersioned, because it is
            // stored in the versioned row.
            DBHelper.ReadField(out this._isDynamicallyLinked, row["IsDynamicallyLinked"]);
            DBHelper.ReadField(out this._convertToPdf, row["ConvertToPdf"]);
        }
        #endregion // Load

        #region LoadValues
        /// <summary>
        /// Load values
        /// </summary>
        /// <param name="root">XML root containing all properties.</param>
        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);
            XmlNode imgNode = root.SelectSingleNode("extendedImageProperties");
            if (imgNode != null)
            {
                XmlHelper.ReadAttribute(out this._isNotDeletable, imgNode.Attributes["isNotDeletable"], false);
                // A missing attribute loads an empty string, which the FullImportOriginFilePath
                // getter treats as unset.
                XmlHelper.ReadAttribute(out this._fullImportOriginFilePath, imgNode.Attributes["sourceFilePathAbsolute"], string.Empty);
            }
        }
        #endregion // LoadValues

        #region Store
        /// <summary>
        /// Store
        /// </summary>
        /// <param name="row">Table row with the list of properties.</param>
        public override void Store(DataRow row)
        {
            base.Store(row);
            row["ConvertToPdf"] = DBHelper.WriteField(this._convertToPdf);
        }
        #endregion // Store

        #region StoreVersioned
        /// <summary>
        /// StoreVersioned
        /// </summary>
        /// <param name="versionedRow">Table row with the list of properties.</param>
        public override void StoreVersioned(DataRow versionedRow)
        {
            base.StoreVersioned(versionedRow);
            versionedRow["IsDynamicallyLinked"] = DBHelper.WriteField(this.IsDynamicallyLinked);
        }
        #endregion // StoreVersioned

        #region StoreValues
        /// <summary>
        /// Store values
        /// </summary>
        /// <param name="root">XML root containing all properties.</param>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);
            XmlElement ele = root.OwnerDocument.CreateElement("extendedImageProperties");
            root.AppendChild(ele);
            ele.SetAttribute("isNotDeletable", Convert.ToString(this._isNotDeletable));
            ele.SetAttribute("sourceFilePathAbsolute", this._fullImportOriginFilePath);
        }
        #endregion // StoreValues
        
        #region Delete
        /// <summary>
        /// Delete object.
        /// </summary>
        [ProducerScripting]
        public override void Delete()
        {
            // Assets marked not deletable throw before any dependency check or deletion takes
            // place.
            if (this.IsNotDeletable)
            {
                throw new ApplicationException(Resources.Str_WebFileAsset_CannotDeleteTheFileBecauseItIsMarkedAsNotDeletable);
            }

            // Dependencies are checked before and after deletion, in that order, with the asset's
            // own version.
            this.WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, this.VersioningVersion);

            base.Delete();
            
            //<remarks>
            //We will only remove the file when it does not originate from a dynamic link in order to
            //prevent data loss of the target file.
            //</remarks>
            if (!this.IsDynamicallyLinked)
            {
                SafeFileOperations.SafeDeleteFile(this.SourceFilePath.FullName);
            }

            this.WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete, this.VersioningVersion);
        }
        #endregion // Delete

        #region StoreNewVersion
        /// <summary>
        /// Store new version.
        /// </summary>
        /// <param name="behaviourResult">Workflow behaviour result.</param>
        protected override void StoreNewVersion(WorkflowStoreBehaviourNotifyResult behaviourResult)
        {
            // A new version of a stored asset first gets its own copy of the file, so the previous
            // version keeps the file it already uses.
            if (!this.IsEmpty)
            {
                this.PerformFileOperation_CopyFromThisVersionToNewVersion();
            }
            base.StoreNewVersion(behaviourResult);
        }
        #endregion // StoreNewVersion

        #endregion // Methods

        #endregion // Interface
    }
    #endregion // Class: WebFileAsset
}
