/*
 * Manages an image asset whose file sits in the project's media images folder, named by
 * SourceFileName, and whose extra settings (import format, not-deletable flag) travel in the XML
 * values next to the database record. Import, re-import, clone and scale load the file, shrink it
 * through ImageScaler and write it via a WebImageAssetDirector, which also picks unique visual
 * output names. Scaling writes a temp file first and then moves it into place. Thumbnail file
 * names live in DynamicSettings as a count key plus indexed filename keys. ImportFormat and
 * IsNotDeletable call CheckReadRawValuesXml before touching their fields, so those fields are
 * filled lazily from the XML values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

using Zeta.EnterpriseLibrary;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Tools;

using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Template;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.Directors;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Authorizations;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.WorkflowStoreBehaviours;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Sys.FileExport;
using NorvoFen.RuntimeBusinessLogic.Code.Workflow;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
    [ComVisible(true)]
    public class WebImageAsset : WebAssetWithPhysicalFile, ICloneable
    {
        // Dynamic Settings
        private const string _keyNameThumbnailImageFileNamesCount = "ThumbnailImageFileNames.Count";
        /// <summary>
        /// The count key holds the number of thumbnails as a string; each name is stored under the
        /// filename key with its zero-based index appended, e.g. ThumbnailImageFileNames.Filename0,
        /// ThumbnailImageFileNames.Filename1.
        /// </summary>
        private const string _keyNameThumbnailImageFileNamesFilename = "ThumbnailImageFileNames.Filename";

        /// <summary>
        /// Blocks Delete when true; persisted as the isNotDeletable attribute of
        /// extendedImageProperties and carried over by CopyFrom.
        /// </summary>
        private bool _isNotDeletable = false;
        /// <summary>
        /// Remembered from the last import so PerformFileOperation_ReImport can repeat the same
        /// conversion; persisted under imageImportFormat.
        /// </summary>
        private WebImageImportFormat _importFormat = new WebImageImportFormat();

        public WebImageAsset(WebProject webProject)
            : base(AssetType.Image, webProject)
        {
            // Every image asset is versioned with the ImageAsset version type.
            SetVersionInfo(new WebVersionInformation(webProject, AssociatedVersionType.ImageAsset));
        }

        [ProducerScripting]
        public override void Delete()
        {
            // The order matters: the flag check and the dependency check both run before anything
            // is removed, then the database record goes, then the source file, then every recorded
            // thumbnail file.
            if (IsNotDeletable) { throw new ApplicationException(Resources.Str_WebImageAsset_TheImageIsMarkedAsNotDeletable); }

            // Check Dependencies...
            WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, VersioningVersion);

            // Database
            base.Delete();

            // File System
            SafeFileOperations.SafeDeleteFile(SourceFilePath.FullName);

            // Thumbnail Images
            string[] lstDeleteThumbnailImageFileNames = ThumbnailImageFileNames;
            foreach (string thumbnailImageFileName in lstDeleteThumbnailImageFileNames)
            {
                // Thumbnail names are relative to the project's output base folder, not to the
                // media images folder that holds the source file.
                FileInfo thumbnailFileInfo = new FileInfo(PathHelper.Combine(WebProject.Settings.OutputBaseFolder.FullName, thumbnailImageFileName));
                SafeFileOperations.SafeDeleteFile(thumbnailFileInfo.FullName);
            }
        }

        /// <summary>
        /// Produces an unsaved copy with reset ID and unique key so it stores as a new record;
        /// unless NoPhysicalFile is given, the image file is also copied to a new unique name in
        /// the media images folder.
        /// </summary>
        public WebImageAsset Clone(CloneOptions cloneOptions)
        {
            WebImageAsset newWebImageAsset = new WebImageAsset(WebProject);
            newWebImageAsset.CopyFrom(this);
            newWebImageAsset.ResetID();
            newWebImageAsset.ResetUnique();
            if (cloneOptions != CloneOptions.NoPhysicalFile)
            {
                newWebImageAsset.PerformFileOperation_CopyNewFromOriginToThisAsset(SourceFilePath);
            }
            return newWebImageAsset;
        }

        /// <summary>
        /// Produces a scaled copy whose file sits next to the original under a unique name, and
        /// stores the new asset before returning it.
        /// </summary>
        public WebImageAsset Clone(int newWidth, int newHeight)
        {
            WebImageAsset newWebImageAsset = new WebImageAsset(WebProject);
            newWebImageAsset.CopyFrom(this);
            newWebImageAsset.ResetID();
            newWebImageAsset.ResetUnique();

            FileInfo originFilePath = SourceFilePath;
            DirectoryInfo dstFolderPath = new DirectoryInfo(originFilePath.DirectoryName);

            string origSourceFileName = originFilePath.Name;

            // Rename mode yields a free name in the same folder, so the original file is never
            // overwritten.
            FileInfo dstFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(originFilePath, dstFolderPath, origSourceFileName, FileUniqueMode.Rename);

            // Image-Skalieren..
            FileInfo tmpFilePath = new FileInfo(PathHelper.Combine(Path.GetTempPath(), dstFilePath.Name));
            // The scaled image goes to a file in the system temp folder named like the destination
            // and is then moved, so a failed save leaves nothing half-written at the destination.
            try
            {
                using (Image oldPicture = ImageHelper.LoadImage(originFilePath.FullName))
                {
                    // The picture is reduced proportionally to fit within newWidth by newHeight.
                    using (Image newPicture = ImageScaler.ReducePixelSizeProportionally(oldPicture, newWidth, newHeight))
                    {
                        WebImageAssetDirector webImageAssetDirector = new WebImageAssetDirector(this);
                        webImageAssetDirector.CheckSaveImage(newPicture, tmpFilePath);
                    }
                }
                ProducerFileHelper.MoveFileTo(tmpFilePath, dstFilePath);
                newWebImageAsset.SourceFileName = dstFilePath.Name;

                newWebImageAsset._isNotDeletable = _isNotDeletable;
                newWebImageAsset.Name = dstFilePath.Name;
                // The object ID is derived from the new unique file name, so it differs from the
                // original's.
                newWebImageAsset.ObjectID = ProducerStringHelper.MakeValidObjectID(newWebImageAsset.Name);

                WebImageAssetDirector wiad = new WebImageAssetDirector(this);
                // The visual output name is looked up from the original file name through a
                // director bound to the source asset.
                newWebImageAsset.VisualOutputFileName = wiad.LookupUniqueDestinationFileName(origSourceFileName);

                newWebImageAsset.Store();
            }
            catch (Exception)
            {
                // Any failure, including in Store, removes the destination file so no file remains
                // without an asset, and rethrow keeps the original exception.
                SafeFileOperations.SafeDeleteFile(dstFilePath.FullName);
                throw;
            }
            finally
            {
                // Runs on success and failure alike; after a successful move the temp file is
                // usually already gone.
                SafeFileOperations.SafeDeleteFile(tmpFilePath.FullName);
            }
            return newWebImageAsset;
        }

        /// <summary>
        /// Replaces this asset's own file in place with a proportionally reduced version; names and
        /// the database record stay unchanged and nothing is stored.
        /// </summary>
        public void Scale(int newWidth, int newHeight)
        {
            FileInfo originFilePath = SourceFilePath;
            FileInfo dstFilePath = originFilePath;

            // Image-Skalieren..
            FileInfo tmpFilePath = new FileInfo(PathHelper.Combine(Path.GetTempPath(), dstFilePath.Name));
            try
            {
                using (Image oldPicture = ImageHelper.LoadImage(originFilePath.FullName))
                {
                    using (Image newPicture = ImageScaler.ReducePixelSizeProportionally(oldPicture, newWidth, newHeight))
                    {
                        WebImageAssetDirector webImageAssetDirector = new WebImageAssetDirector(this);
                        webImageAssetDirector.CheckSaveImage(newPicture, tmpFilePath);
                    }
                }
                ProducerFileHelper.MoveFileTo(tmpFilePath, dstFilePath);
            }
            finally
            {
                SafeFileOperations.SafeDeleteFile(tmpFilePath.FullName);
            }
        }

        public void AddThumbnailImageFileName(string fileName)
        {
            // The whole array is rebuilt and assigned because the setter rewrites all indexed
            // keys; duplicates are not checked.
            List<string> thumbnailImageFileNames = new List<string>(ThumbnailImageFileNames) { fileName };
            ThumbnailImageFileNames = thumbnailImageFileNames.ToArray();
        }
        public void RemoveThumbnailImageFileName(string fileName)
        {
            // List.Remove drops only the first match and leaves the list unchanged when the name
            // is absent.
            List<string> thumbnailImageFileNames = new List<string>(ThumbnailImageFileNames);
            thumbnailImageFileNames.Remove(fileName);
            ThumbnailImageFileNames = thumbnailImageFileNames.ToArray();
        }

        internal override string CalculateRelativeVirtualOutputFolderPath()
        {
            // All image assets share this one virtual output folder.
            return "/media/images";
        }

		public override string CalculateRelativeVirtualOutputFilePath()
		{
            // The output path is that folder combined with VisualOutputFileName, not with
            // SourceFileName.
            return PathHelper.CombineVirtual(CalculateRelativeVirtualOutputFolderPath(), VisualOutputFileName);
		}

        public virtual void PerformFileOperation_CopyNewFromOriginToThisAsset(FileInfo originFilePath)
        {
            // The comparison ignores case; when this asset's current file is the origin itself,
            // deleting it first would destroy the file about to be copied.
            if (string.Compare(SourceFilePath.FullName, originFilePath.FullName, true) != 0)
            {
                SafeFileOperations.SafeDeleteFile(SourceFilePath.FullName);
            }
            // The copy always goes into the media images folder under a unique name derived from
            // the origin.
            FileInfo dstFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(originFilePath, WebProject.Settings.MediaImagesFolder, FileUniqueMode.Rename);
            originFilePath.CopyTo(dstFilePath.FullName);

            LastImportedFilePath = originFilePath;
            SourceFileName = dstFilePath.Name;

            WebImageAssetDirector webImageAssetDirector = new WebImageAssetDirector(this);
            // A fresh unique visual output name is chosen from the origin's name.
            VisualOutputFileName = webImageAssetDirector.LookupUniqueDestinationFileName(originFilePath.Name);
        }

        /// <summary>
        /// Gives a new version its own physical file: the current file is copied to a unique name
        /// and the asset switches to it, while the old version keeps the old file.
        /// </summary>
        public virtual void PerformFileOperation_CopyFromThisVersionToNewVersion()
        {
            FileInfo dstFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(SourceFilePath, WebProject.Settings.MediaImagesFolder, FileUniqueMode.Rename);
            SourceFilePath.CopyTo(dstFilePath.FullName);
            SourceFileName = dstFilePath.Name;
        }

        /// <summary>
        /// Copies or converts an external file into the media images folder, then updates the file
        /// name fields; for a new (empty) asset it also sets name, object ID and visual output
        /// name.
        /// </summary>
        public virtual void PerformFileOperation_Import(FileInfo copyFromFilePath, string suggestedFileName, WebImageImportFormat importFormat)
        {
            // The import format may rewrite the suggested name before it is used for the
            // destination and the names below.
            suggestedFileName = importFormat.CalculateDestinationFileName(suggestedFileName);

            FileInfo dstFilePath;
            // Without format change and without size limits the file is copied byte for byte and
            // never decoded.
            if (importFormat.DstType == ImageImportDestinationFormat.LeaveIt
                && importFormat.SetMaxHeight == false
                && importFormat.SetMaxWidth == false)
            {
                dstFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(copyFromFilePath, WebProject.Settings.MediaImagesFolder, suggestedFileName, FileUniqueMode.Rename);
                copyFromFilePath.CopyTo(dstFilePath.FullName); // Kopieren...
            }
            else
            {
                using (Image oldPicture = ImageHelper.LoadImage(copyFromFilePath.FullName))
                {
                    Image newPicture = null;
                    bool needDisposeOfNewPicture = true;
                    try
                    {
                        if (importFormat.SetMaxHeight && importFormat.SetMaxWidth)
                        {
                            // Each limit is clamped to the original size with Math.Min so the
                            // image can only shrink; e.g. a 1600×1200 image with limits 800×2000
                            // passes 800×1200.
                            if (ImageScaler.NeedReducePixelSizeProportionally(oldPicture, Math.Min(importFormat.MaxWidth, oldPicture.Width), Math.Min(importFormat.MaxHeight, oldPicture.Height)))
                            {
                                newPicture = ImageScaler.ReducePixelSizeProportionally(oldPicture, Math.Min(importFormat.MaxWidth, oldPicture.Width), Math.Min(importFormat.MaxHeight, oldPicture.Height));
                            }
                            else { newPicture = null; }
                        }
                        else if (importFormat.SetMaxHeight && !importFormat.SetMaxWidth)
                        {
                            if (ImageScaler.NeedReducePixelSizeProportionallyY(oldPicture, Math.Min(importFormat.MaxHeight, oldPicture.Height)))
                            {
                                newPicture = ImageScaler.ReducePixelSizeProportionallyY(oldPicture, Math.Min(importFormat.MaxHeight, oldPicture.Height));
                            }
                            else { newPicture = null; }
                        }
                        else if (!importFormat.SetMaxHeight && importFormat.SetMaxWidth)
                        {
                            if (ImageScaler.NeedReducePixelSizeProportionallyX(oldPicture, Math.Min(importFormat.MaxWidth, oldPicture.Width)))
                            {
                                newPicture = ImageScaler.ReducePixelSizeProportionallyX(oldPicture, Math.Min(importFormat.MaxWidth, oldPicture.Width));
                            }
                            else { newPicture = null; }
                        }
                        else { newPicture = null; }

                        // dstFilePath überschreiben mit neuer Extension:
                        string newExtension = WebImageImportFormat.CalculateDestinationFilePath(new FileInfo(copyFromFilePath.Name), importFormat.DstType).Extension;
                        // The destination takes the extension implied by DstType, applied to the
                        // source path before a unique name is generated with the suggested name.
                        dstFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(new FileInfo(Path.ChangeExtension(copyFromFilePath.FullName, newExtension)), WebProject.Settings.MediaImagesFolder, suggestedFileName, FileUniqueMode.Rename);

                        // When no scaling is needed but the extension changes, the original image
                        // is re-saved so it is converted; it is owned by the using block, so it
                        // must not be disposed here.
                        if (newPicture == null && (string.Compare(newExtension, copyFromFilePath.Extension, true) != 0))
                        {
                            newPicture = oldPicture;
                            needDisposeOfNewPicture = false;
                        }

                        // Only this branch makes sure the destination folder exists before
                        // writing.
                        ProducerFileHelper.CheckCreateFolder(dstFilePath.Directory);

                        if (newPicture != null)
                        {
                            // saveImage:
                            WebImageAssetDirector webImageAssetDirector = new WebImageAssetDirector(this);
                            webImageAssetDirector.CheckSaveImage(newPicture, dstFilePath);
                        }
                        else
                        {
                            // No scaling and an unchanged extension: the source is copied
                            // unchanged.
                            copyFromFilePath.CopyTo(dstFilePath.FullName); // Kopieren...
                        }
                    }
                    finally
                    {
                        // Only scaled pictures are disposed; the original is disposed by its using
                        // block.
                        if (newPicture != null && needDisposeOfNewPicture)
                        {
                            newPicture.Dispose();
                        }
                    }
                }
            }
            // Stored after the file operation succeeds, so a failed import keeps the previous
            // format.
            _importFormat = importFormat;

            SourceFileName = dstFilePath.Name;
            LastImportedFilePath = copyFromFilePath;

            // An empty asset is new, so it takes its name and object ID from the suggested file
            // name.
            if (IsEmpty)
            {
                WebImageAssetDirector webImageAssetDirector = new WebImageAssetDirector(this);
                VisualOutputFileName = webImageAssetDirector.LookupUniqueDestinationFileName(suggestedFileName);

                Name = suggestedFileName;
                ObjectID = WebProject.AssetManager.MakeValidAssetObjectID(Name, ID);
                return;
            }
            else
            {
                // Wenn wir eine andere Fileextension haben, muss der Zweig noch einen anderen Filenamen haben..
                if (string.Compare(Path.GetExtension(VisualOutputFileName), Path.GetExtension(suggestedFileName), true) != 0)
                {
                    WebImageAssetDirector webImageAssetDirector = new WebImageAssetDirector(this);
                    VisualOutputFileName = webImageAssetDirector.LookupUniqueDestinationFileName(suggestedFileName);
                }
            }
        }

        public virtual void PerformFileOperation_ReImport(FileInfo copyFromFilePath)
        {
            // Repeats the import with the origin's own name and the last stored import format.
            PerformFileOperation_Import(copyFromFilePath, copyFromFilePath.Name, ImportFormat);
        }

        [ProducerScripting]
        public override FileInfo SourceFilePath
        {
            get
            {
                // Computed on each call from the media images folder and SourceFileName; nothing
                // is cached.
                return new FileInfo(PathHelper.Combine(WebProject.Settings.MediaImagesFolder.FullName, SourceFileName));
            }
        }

        /// <summary>
        /// The getter treats a missing count key as zero and skips missing or empty entries, so it
        /// can return fewer names than the count says.
        /// </summary>
        public string[] ThumbnailImageFileNames
        {
            get
            {
                List<string> lstThumbnailFilenames = new List<string>();

                int thumbnailCount = DynamicSettings.ContainsKey(_keyNameThumbnailImageFileNamesCount) ? ConvertHelper.ToInt32(DynamicSettings[_keyNameThumbnailImageFileNamesCount]) : 0;

                for (int idx = 0; idx < thumbnailCount; ++idx)
                {
                    string internalKeyName = _keyNameThumbnailImageFileNamesFilename + Convert.ToString(idx);

                    string _thumbnailFilename = DynamicSettings.ContainsKey(internalKeyName) ? DynamicSettings[internalKeyName] : String.Empty;
                    if (!string.IsNullOrEmpty(_thumbnailFilename))
                    {
                        lstThumbnailFilenames.Add(_thumbnailFilename);
                    }
                }

                return lstThumbnailFilenames.ToArray();
            }

            set
            {
                // Zuerst die alten entfernen...
                int removeDynamicSettingsCount = (DynamicSettings.ContainsKey(_keyNameThumbnailImageFileNamesCount)) ? ConvertHelper.ToInt32(DynamicSettings[_keyNameThumbnailImageFileNamesCount]) : 0;
                for (int idx = 0; idx < removeDynamicSettingsCount; ++idx)
                {
                    string internalKeyName = _keyNameThumbnailImageFileNamesFilename + Convert.ToString(idx);
                    if (DynamicSettings.ContainsKey(internalKeyName))
                    {
                        DynamicSettings.Remove(internalKeyName);
                    }
                }

                // dann die neuen einfügen..
                if (value != null)
                {
                    // A null value clears the filename keys but leaves the count key, which the
                    // getter then reads as all-missing entries, giving an empty array.
                    DynamicSettings[_keyNameThumbnailImageFileNamesCount] = Convert.ToString(value.Length);

                    int idx = 0;
                    foreach (string thumbnailImageFileName in value)
                    {
                        string internalKeyName = _keyNameThumbnailImageFileNamesFilename + Convert.ToString(idx);
                        DynamicSettings[internalKeyName] = thumbnailImageFileName;
                        ++idx;
                    }
                }
            }
        }

        /// <summary>
        /// Each read loads the file again and returns a new Image that the caller should dispose;
        /// null when the file is missing.
        /// </summary>
        public Image Image
        {
            get
            {
                FileInfo fileInfo = SourceFilePath;
                if (fileInfo.Exists)
                {
                    return ImageHelper.LoadImage(fileInfo.FullName);
                }
                return null;
            }
        }

        /// <summary>
        /// Each read decodes the whole file and disposes it again; Size.Empty (0×0) when the file
        /// is missing.
        /// </summary>
        public Size Size
        {
            get
            {
                FileInfo fileInfo = SourceFilePath;
                if (fileInfo.Exists)
                {
                    using (Image image = ImageHelper.LoadImage(fileInfo.FullName))
                    {
                        return image.Size;
                    }
                }
                else
                {
                    return Size.Empty;
                }
            }
        }

        [ProducerScripting]
        public int Width
        {
            // Width and Height each read Size, so reading both loads the file twice.
            get { return Size.Width; }
        }

        [ProducerScripting]
        public int Height
        {
            get { return Size.Height; }
        }

        public WebImageImportFormat ImportFormat
        {
            get
            {
                CheckReadRawValuesXml();
                return _importFormat;
            }
        }

        public bool IsNotDeletable
        {
            // CheckReadRawValuesXml runs before both the read and the assignment, so any pending
            // load of XML values happens before, not after, the new value is set.
            get { CheckReadRawValuesXml(); return _isNotDeletable; }
            set { CheckReadRawValuesXml(); _isNotDeletable = value; }
        }

        /// <summary>Relative Path in the Visual Structure
        /// Does not contain the AssetName
        /// Is empty, if Asset has no AssetCategory
        /// </summary>
        public override string VisualPath
        {
            get
            {
                return CategoryName;
            }
        }

        /// <summary>
        /// Off whenever the project has workflow off; an asset without a category counts as
        /// enabled, otherwise the category decides.
        /// </summary>
        public override bool IsWorkflowEnabled
        {
            get
            {
                if (WebProject.Settings.IsWorkflowEnabled)
                {
                    WebAssetCategory assetCategory = Category;
                    if (DBObjectBase.IsNullOrEmpty(assetCategory)) { return true; }

                    return assetCategory.IsWorkflowEnabled;
                }
                return false;
            }
        }

        protected override void StoreNewVersion(WorkflowStoreBehaviourNotifyResult behaviourResult)
        {
            // Only an asset with a file gets its file duplicated before the new version's database
            // record is written.
            if (!IsEmpty)
            {
                PerformFileOperation_CopyFromThisVersionToNewVersion();
            }
            // Store in Database..
            base.StoreNewVersion(behaviourResult);
        }

        public override void Store(DataRow row)
        {
            // Check Dependencies...
            WebProject.DependencyManager.CheckDependencies("oid://image/" + ObjectID, DependencyCheckMode.BeforeStore, VersioningVersion);
            // Store in Database..
            base.Store(row);
            // Check Dependencies...
            WebProject.DependencyManager.CheckDependencies("oid://image/" + ObjectID, DependencyCheckMode.AfterStore, VersioningVersion);
        }


        /// <summary>
        /// Missing elements leave the current values in place; a missing isNotDeletable attribute
        /// reads as false.
        /// </summary>
        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);

            // Bildimport-Format
            XmlNode node;

            node = root.SelectSingleNode("imageImportFormat");
            if (node != null)
            {
                _importFormat.LoadValues(node);
            }

            node = root.SelectSingleNode("extendedImageProperties");
            if (node != null)
            {
                XmlHelper.ReadAttribute<bool>(out _isNotDeletable, node.Attributes["isNotDeletable"], false);
            }
        }
        /// <summary>
        /// Both elements are always written, and the flag is written as the text of the bool.
        /// </summary>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);

            // Bildimport-Format
            XmlElement node;

            node = root.OwnerDocument.CreateElement("imageImportFormat");
            root.AppendChild(node);
            _importFormat.StoreValues(node);

            node = root.OwnerDocument.CreateElement("extendedImageProperties");
            root.AppendChild(node);
            node.SetAttribute("isNotDeletable", Convert.ToString(_isNotDeletable));
        }

        public override void CopyFrom(DBObjectBase source)
        {
            base.CopyFrom(source);

            // Copying onto itself skips the field copy, and a source of another asset type copies
            // only the base values.
            if (!ReferenceEquals(source, this))
            {
                WebImageAsset ias = source as WebImageAsset;
                if (!ReferenceEquals(ias, null))
                {
                    _importFormat = ias._importFormat;
                    _isNotDeletable = ias._isNotDeletable;
                }
            }
        }

        public object Clone()
        {
            // None differs from NoPhysicalFile, so this clone also copies the image file.
            return Clone(WebImageAsset.CloneOptions.None);
        }

        [ProducerScripting]
        public string VirtualPathRelative
        {
            get
            {
                WebImageAssetDirector webImageAssetDirector = new WebImageAssetDirector(this);
                // The path depends on the current script context's template project, page and
                // versioning version.
                return webImageAssetDirector.GetImageAssetRelativeVirtualFilePath(WebProject.ScriptContext.ContextTemplateLink.TemplateProject, WebProject.ScriptContext.ContextPage, WebProject.ScriptContext.ContextVersioningVersion);
            }
        }

        [ProducerScripting]
        public string VirtualPathAbsolute
        {
            get
            {
                WebImageAssetDirector webImageAssetDirector = new WebImageAssetDirector(this);
                // Like the relative path but without the page, since an absolute path does not
                // depend on it.
                return webImageAssetDirector.GetImageAssetAbsoluteVirtualFilePath(WebProject.ScriptContext.ContextTemplateLink.TemplateProject, WebProject.ScriptContext.ContextVersioningVersion);
            }
        }

        [ProducerScripting]
        public string GetThumbnailVirtualPathRelative(int thumbnailWidth)
        {
            WebImageAssetDirector webImageAssetDirector = new WebImageAssetDirector(this);
            // Thumbnails are identified by width; the path is resolved against the current script
            // context.
            return webImageAssetDirector.GetImageAssetThumbnailRelativeVirtualFilePath(WebProject.ScriptContext.ContextTemplateLink.TemplateProject, WebProject.ScriptContext.ContextPage, thumbnailWidth, WebProject.ScriptContext.ContextVersioningVersion);
        }

        [ProducerScripting]
        public string GetThumbnailVirtualPathAbsolute(int thumbnailWidth)
        {
            WebImageAssetDirector webImageAssetDirector = new WebImageAssetDirector(this);
            return webImageAssetDirector.GetImageAssetThumbnailAbsoluteVirtualFilePath(WebProject.ScriptContext.ContextTemplateLink.TemplateProject, thumbnailWidth);
        }

        [ProducerScripting]
        public bool CheckCreateThumbnail(int thumbnailWidth)
        {
            WebImageAssetDirector webImageAssetDirector = new WebImageAssetDirector(this);
            // Returns the director's result for ensuring a thumbnail of the given width exists for
            // the context's template project.
            return webImageAssetDirector.CheckCreateImageAssetThumbnail(WebProject.ScriptContext.ContextTemplateLink.TemplateProject, thumbnailWidth);
        }
    }
}
