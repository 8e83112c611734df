using System;
using System.Collections.Generic;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBase.Localization;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBase.Model;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Controller;
using System.Drawing;
using Ralvenor.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Properties;
using System.Data;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Database.Query;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
	/// <summary>
    /// Defines an asset image, e. g. a JPG or GIF. Extends <see cref="WebAssetWithPhysicalFile"/>.
	/// </summary>
	public sealed class WebImageAsset : WebAssetWithPhysicalFile, ICloneableExtended
	{
		/// <summary>
		/// Together with the next key, thumbnail names are kept in DynamicSettings as a count entry
		/// plus one entry per index, e.g. "ThumbnailImageFileNames.Filename0", "...Filename1" for a
		/// count of 2.
		/// </summary>
		private const string KeyNameThumbnailImageFileNamesCount = "ThumbnailImageFileNames.Count";
		private const string KeyNameThumbnailImageFileNamesFilename = "ThumbnailImageFileNames.Filename";

		#region Constructor

		/// <summary>
		/// Initializes a new <see cref="WebImageAsset"/>.
		/// </summary>
		/// <param name="webProject">The web project in which this image will be stored.</param>
        public WebImageAsset(WebProject webProject)
            : base(AssetType.Image, webProject)
		{
		}

		#endregion

		#region Delete

		/// <summary>
		/// Deletes this asset. Normally, for both instances of a duplicate image (so two 
		/// <see cref="WebImageAsset"/> objects that point to the same source image file),
		/// this method removes the source image file (the images are deleted physically) as well.
		/// If the image asset is marked as non-removable by setting the property 
		/// <see cref="IsNotDeletable"/>, an exception is thrown.
		/// </summary>
        public override void Delete(OutputInformation outputInformation)
		{
            // On a read-only project the call returns silently: nothing is checked, thrown or
            // removed.
            if (WebProject.IsReadOnly == false)
            {
                // Checked before dependencies are looked at, so a protected image fails fast
                // without touching anything.
                if (IsNotDeletable)
                {
                    throw new System.ApplicationException(
                        Resources.Str_WebImageAsset_TheImageIsMarkedAsNotDeletable);
                }
                else
                {
                    // Dependencies are checked before any removal, so whatever this call does on a
                    // conflict happens while the record and files are still in place.
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, outputInformation);

                    // The record is removed first; the source file and thumbnails are deleted
                    // afterwards, using paths that are still derived from this instance's
                    // settings.
                    base.Delete(outputInformation);
                    SafeFileOperations.SafeDeleteFile(this.SourceFilePath.FullName);
                    // Thumbnail names are relative to the output base folder, not to the media
                    // images folder that holds the source file.
                    foreach (string thumbName in this.ThumbnailImageFileNames)
                    {
                        ZlpFileInfo thumbnailFile = new ZlpFileInfo(PathHelper.Combine(
                                                WebProject.SettingsOutput.GetOutputBaseFolder().FullName,
                                                thumbName));
                        SafeFileOperations.SafeDeleteFile(thumbnailFile.FullName);
                    }
                }
            }
		}
		#endregion

        #region Clone

        /// <summary>
        /// Creates a copy of this asset, optionally together with a copy of its physical file.
        /// </summary>
        public WebImageAsset Clone(WebAssetWithPhysicalFile.CloneOptions cloneOptions, NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.OutputInformation outputInformation)
        {
            // The copy starts in the same project; callers that move it elsewhere must set
            // WebProject themselves.
            WebImageAsset newWebImageAsset = new WebImageAsset(this.WebProject);
            newWebImageAsset.CopyFrom(this, outputInformation);
            // Without a new unique identity the copy would be treated as the same asset as the
            // original.
            newWebImageAsset.ResetUnique();

            // With NoPhysicalFile both assets keep the same SourceFileName, so they share one file
            // and deleting either removes it for both.
            if (cloneOptions != WebAssetWithPhysicalFile.CloneOptions.NoPhysicalFile)
            {
                newWebImageAsset.PerformFileOperation_CopyFromThisVersionToNewVersion();
                newWebImageAsset.VisualOutputFileName = new WebImageAssetController(newWebImageAsset)
                    .LookupUniqueDestinationFileName(this.SourceFilePath.Name);
            }

            return newWebImageAsset;
        }

        #endregion

		#region AddThumbnailImageFileName

        /// <summary>
        /// Adds a file name to the list of thumbnail files created from this image.
        /// </summary>
        public void AddThumbnailImageFileName(string fileName)
        {
            List<string> newThumbnailImageFileNames = new List<string>(this.ThumbnailImageFileNames);
            newThumbnailImageFileNames.Add(fileName);
            this.ThumbnailImageFileNames = newThumbnailImageFileNames.ToArray();
        }

		#endregion

		#region CalculateOutputPath

        /// <summary>
        /// Folder part of the published link; the file name part comes from VisualOutputFileName.
        /// </summary>
        internal override string CalculateRelativeVirtualOutputFolderPath()
        {
            return "/media/images";
        }

		/// <summary>
		/// Calculates the output path of the image.
		/// </summary>
		protected override string CalculateRelativeVirtualOutputFilePath()
		{
            // For a VisualOutputFileName of "logo.png" this gives "/media/images/logo.png".
            return PathHelper.CombineVirtual(this.CalculateRelativeVirtualOutputFolderPath(), this.VisualOutputFileName);
		}

        #endregion

        #region PerformFileOperation_CopyNewFromOriginToThisAsset

        /// <summary>
        /// <para>This image asset may already exist, so it may have some 
        /// foreign dependencies. This method does not take consider them, so
        /// you have to check them manually further on.</para>
        /// <para>This method assumes, that file <see paramref="originFilePath"/>
        /// exists. So check before calling.</para>
        /// </summary>
        public void PerformFileOperation_CopyNewFromOriginToThisAsset(ZlpFileInfo originFilePath)
        {
            // remove file at existing location
            SafeFileOperations.SafeDeleteFile(this.SourceFilePath.FullName);

            // copy new file to file planned at plannedFileLocation
            // unique file name is generated for this asset
            ZlpFileInfo plannedFileLocation =
                ProducerFileHelper.GenerateUniqueDstFilePath(originFilePath,
                                                       WebProject.SettingsGeneral.MediaImagesFolder,
                                                       FileUniqueMode.AutoRenameBeforeExecution);

            // Copy overwrites, although the generated name should already be free; the overwrite
            // flag only guards a file created between naming and copying.
            originFilePath.CopyTo(plannedFileLocation.FullName, true);
            // Recorded so that a later re-import can tell where the picture came from.
            this.LastImportedFilePath = originFilePath;

            // Only the file name is stored; SourceFilePath always rebuilds the full path from the
            // project's media images folder.
            this.SourceFileName = plannedFileLocation.Name;

            // The published name is derived from the origin's name, not from the renamed stored
            // file, and is made unique among output names.
            this.VisualOutputFileName = new WebImageAssetController(this)
                .LookupUniqueDestinationFileName(originFilePath.Name);

            // no check on dependencies because this instance may be a duplicate
            // and the original may already have many dependencies in its location
        }

        #endregion

        #region PerformFileOperation_CopyFromThisVersionToNewVersion

        /// <summary>
        /// Copies the physical file that corresponds to this instance to a new location.
        /// </summary>
        void PerformFileOperation_CopyFromThisVersionToNewVersion()
        {
            // Duplicating the physical file gives the copy its own file, so deleting one asset
            // leaves the other's file in place.
            ZlpFileInfo plannedFileLocation =
                ProducerFileHelper.GenerateUniqueDstFilePath(this.SourceFilePath,
                                                       WebProject.SettingsGeneral.MediaImagesFolder,
                                                       FileUniqueMode.AutoRenameBeforeExecution);

            this.SourceFilePath.CopyTo(plannedFileLocation.FullName, true);

            this.SourceFileName = plannedFileLocation.Name;
        }

        #endregion

        #region PerformFileOperation_CopyImageAsset

        /// <summary>
        /// Turns this instance into a new copy of the given image asset, including
        /// a copy of its physical file, placed in the given category.
        /// </summary>
        public void PerformFileOperation_CopyImageAsset(WebImageAsset copyFrom, int newAssetCategoryID)
        {
            // Identity, object ID and unique key are reset right after copying so the new asset
            // does not collide with the source on store.
            this.CopyFrom(copyFrom, OutputInformation.All);
            this.ResetID();
            this.ResetObjectID();
            this.ResetUnique();
            // Must run after CopyFrom, because SourceFilePath then still points at the source
            // asset's file.
            this.PerformFileOperation_CopyFromThisVersionToNewVersion();
            this.VisualOutputFileName = new WebImageAssetController(this)
                .LookupUniqueDestinationFileName(this.VisualOutputFileName);
            this.Name = string.Format(Resources.WebImageAsset_PerformFileOperation_CopyImageAsset_Copy_of__0_,this.Name);
            // Marked New so the next store inserts a row rather than updating the source's.
            this.CommitState = CommitState.New;

            this.CategoryID = newAssetCategoryID;
            // Placed after the last asset of the target category, e.g. highest position 7 gives 8.
            this.OrderPosition = this.WebProject.AssetManager.GetHighestAssetOrderPosition(newAssetCategoryID) + 1;

            // no check on dependencies because this instance may be a duplicate
            // and the original may already have many dependencies in its location
        }

        #endregion

        #region PerformFileOperation_Import

        /// <summary>
        /// <para>This image asset may already exist, so it may have some 
        /// foreign dependencies. This method does not take consider them, so
        /// you have to check them manually further on.</para>
        /// <para>This method assumes, that <see paramref="copyFromFilePath"/> 
        /// holds the file path of an image.</para>
        /// </summary>
        public void PerformFileOperation_Import(ZlpFileInfo copyFromFilePath, string suggestedFileName, WebImageImportFormat importFormat)
        {
            //check for old file
            ZlpFileInfo oldImageSourceFile = ((this.IsEmpty == false) && this.FileExists) ? this.SourceFilePath : null;

            // The suggested name is adjusted first (for example its extension) so that all later
            // naming uses the target format.
            suggestedFileName = importFormat.CalculateDestinationFileName(suggestedFileName);

            ZlpFileInfo plannedNewSourceFile;

            // A plain copy is done only when neither format nor size changes; any other setting
            // loads and re-encodes the picture.
            if ((importFormat.DstType == ImageImportDestinationFormat.LeaveIt) &&
                (importFormat.SetMaxHeight == false) && (importFormat.SetMaxWidth == false))
            {
                // copy new file to file planned at plannedFileLocation
                // unique file name is generated for this asset
                plannedNewSourceFile =
                    ProducerFileHelper.GenerateUniqueDstFilePath(copyFromFilePath,
                                                                     WebProject.SettingsGeneral.MediaImagesFolder,
                                                                     suggestedFileName, 
                                                                     FileUniqueMode.AutoRenameBeforeExecution);
                copyFromFilePath.CopyTo(plannedNewSourceFile.FullName, true);
            }
            else
            { // some special thing must be done (convert format, scale, ...)
                // The loaded image is disposed by this using block; the reduced image needs its
                // own disposal below.
                using (Image tmpLoadedImage = ImageHelper.LoadImage(copyFromFilePath.FullName))
                {
                    Image tmpReducedImage = null;
                    bool disposeReducedImage = true;
                    try
                    {
                        if (importFormat.SetMaxHeight && importFormat.SetMaxWidth)
                        {
                            // Limits are capped at the current size, so a picture is only ever
                            // shrunk, never enlarged. E.g. 800x600 with limits 1024x480 is checked
                            // against 800x480.
                            if (ImageScaler.NeedReduceSizeProportionally(tmpLoadedImage,
                                                                         System.Math.Min(importFormat.MaxWidth, tmpLoadedImage.Width),
                                                                         System.Math.Min(importFormat.MaxHeight, tmpLoadedImage.Height)))
                            {
                                tmpReducedImage = ImageScaler.ReduceSizeProportionally(tmpLoadedImage,
                                                                                       System.Math.Min(importFormat.MaxWidth, tmpLoadedImage.Width),
                                                                                       System.Math.Min(importFormat.MaxHeight, tmpLoadedImage.Height));
                            }
                        }
                        else if (importFormat.SetMaxHeight && (importFormat.SetMaxWidth == false))
                        {
                            if (ImageScaler.NeedReduceSizeProportionallyY(tmpLoadedImage,
                                                                          System.Math.Min(importFormat.MaxHeight, tmpLoadedImage.Height)))
                            {
                                tmpReducedImage = ImageScaler.ReduceSizeProportionallyY(tmpLoadedImage,
                                                                                      System.Math.Min(importFormat.MaxHeight, tmpLoadedImage.Height));
                            }
                        }
                        else if ((importFormat.SetMaxHeight == false) && importFormat.SetMaxWidth)
                        {
                            if (ImageScaler.NeedReduceSizeProportionallyX(tmpLoadedImage,
                                                                          System.Math.Min(importFormat.MaxWidth, tmpLoadedImage.Width)))
                            {
                                tmpReducedImage = ImageScaler.ReduceSizeProportionallyX(tmpLoadedImage,
                                                                                      System.Math.Min(importFormat.MaxWidth, tmpLoadedImage.Width));
                            }
                        }

                        // Only the extension of the converted name is used; it decides the stored
                        // file's extension.
                        string targetExt = WebImageImportFormat.CalculateDestinationFilePath
                            (new ZlpFileInfo(copyFromFilePath.Name), importFormat.DstType).Extension;

                        plannedNewSourceFile = ProducerFileHelper.GenerateUniqueDstFilePath(
                                new ZlpFileInfo(ZlpPathHelper.ChangeExtension(copyFromFilePath.FullName, targetExt)),
                                WebProject.SettingsGeneral.MediaImagesFolder, suggestedFileName, 
                                FileUniqueMode.AutoRenameBeforeExecution);

                        // When nothing was reduced but the format changes, the loaded image itself
                        // is saved in the new format; it must then not be disposed twice.
                        if ((tmpReducedImage == null) &&
                            (string.Compare(targetExt, copyFromFilePath.Extension, StringComparison.OrdinalIgnoreCase) != 0))
                        {
                            tmpReducedImage = tmpLoadedImage;
                            disposeReducedImage = false;
                        }
                        ProducerFileHelper.CheckCreateFolder(plannedNewSourceFile.Directory);

                        if (tmpReducedImage != null)
                        {
                            new WebImageAssetController(this)
                                .CheckSaveImage(tmpReducedImage, plannedNewSourceFile);
                        }
                        else
                        {
                            // Same format and no size change: the original bytes are copied
                            // without re-encoding.
                            copyFromFilePath.CopyTo(plannedNewSourceFile.FullName, true);
                        }
                    }
                    finally
                    {
                        if (tmpReducedImage != null)
                            if (disposeReducedImage)
                                tmpReducedImage.Dispose();
                    }
                }
            }

            // Remembered so that a re-import repeats the same conversion.
            this._importFormat = importFormat;
            this.SourceFileName = plannedNewSourceFile.Name;
            this.LastImportedFilePath = copyFromFilePath;

            // set new output filename
            if (this.IsEmpty)
            {
                // new asset record
                this.VisualOutputFileName = new WebImageAssetController(this)
                    .LookupUniqueDestinationFileName(suggestedFileName);

                this.Name = suggestedFileName;
                this.ObjectID = WebProject.AssetManager.MakeValidAssetObjectID(this.Name, this.ID);
                // New assets return early; the checks below apply only when an existing asset is
                // replaced.
                return;
            }
            else
            {
                // ok, some precautions  - default encoded asset from other database

                // check old background files, is there any copy left?
                bool realOldBackgroundImageSourceFile = (oldImageSourceFile != null) &&
                    (string.Compare(oldImageSourceFile.FullName, this.SourceFilePath.FullName, StringComparison.InvariantCultureIgnoreCase) != 0);

                // delete background file
                if (realOldBackgroundImageSourceFile)
                    SafeFileOperations.SafeDeleteFile(oldImageSourceFile);

                // no check of dependencies because it may be a duplicate of an existing
                // asset which has plenty dependencies to existing files
            }


            if (string.IsNullOrEmpty(this.VisualOutputFileName))
                throw new System.Exception("VisualOutputFileName must be non-empty.");
            if (string.IsNullOrEmpty(this.ObjectID))
                throw new Exception("Object ID must be non-empty.");
            // A format change alters the extension, so a new published name is looked up to match
            // the stored file's type.
            if (string.Compare(ZlpPathHelper.GetExtension(this.VisualOutputFileName), ZlpPathHelper.GetExtension(suggestedFileName), StringComparison.OrdinalIgnoreCase) != 0)
            {
                this.VisualOutputFileName = new WebImageAssetController(this)
                    .LookupUniqueDestinationFileName(suggestedFileName);
            }
        }
        #endregion

        #region PerformFileOperation_ReImport

        /// <summary>
        /// <para>This image asset may already exist, so it may have some 
        /// foreign dependencies. This method does not take consider them, so
        /// you have to check them manually further on.</para>
        /// <para>This method assumes, that <see paramref="copyFromFilePath"/> 
        /// holds the file path of an image.</para>
        /// </summary>
        public void PerformFileOperation_ReImport(ZlpFileInfo copyFromFilePath)
        {
            // Re-import replaces an existing picture and needs its stored import settings; an
            // empty asset has none.
            if (this.IsEmpty)
            {
                throw new Exception();
            }
            // The new file's own name is used as the suggestion, with the previously recorded
            // import format.
            this.PerformFileOperation_Import(copyFromFilePath, copyFromFilePath.Name, this.ImportFormat);
            return;
        }
        #endregion

        #region Properties

        #region SourceFilePath

        /// <summary>
        /// Gets the source file path of this file asset.
        /// </summary>
        public override ZlpFileInfo SourceFilePath
        {
            get
            {
                // Rebuilt on each call from the current media images folder and SourceFileName, so
                // it follows changes to either.
                return new ZlpFileInfo(
                    PathHelper.Combine(
                    WebProject.SettingsGeneral.MediaImagesFolder.FullName,
                    SourceFileName));
            }
        }
        #endregion

        #region ThumbnailImageFileNames

        /// <summary>
        /// Gets or sets the collection of additional image thumbnail files that have been
        /// created from this image. 
        /// </summary>
        public string[] ThumbnailImageFileNames
        {
            get
            {
                List<string> returnValue = new List<string>();
                // A missing or empty count gives no names; missing or empty indexed entries are
                // skipped, so the result may be shorter than the count.
                int count = this.DynamicSettings.ContainsKey(KeyNameThumbnailImageFileNamesCount) ?
                    ConvertHelper.ToInt32(this.DynamicSettings[KeyNameThumbnailImageFileNamesCount]) : 0;
                for (int i = 0; i < count; i++)
                {
                    string nameA = KeyNameThumbnailImageFileNamesFilename + System.Convert.ToString(i);
                    string tmpValue = this.DynamicSettings.ContainsKey(nameA) ?
                        this.DynamicSettings[nameA] : string.Empty;
                    if (string.IsNullOrEmpty(tmpValue) == false)
                        returnValue.Add(tmpValue);
                }
                return returnValue.ToArray();
            }
            private set
            {
                // Old indexed entries are removed first so a shorter list leaves no stale names
                // behind.
                int oldCount = this.DynamicSettings.ContainsKey(KeyNameThumbnailImageFileNamesCount) ?
                    ConvertHelper.ToInt32(this.DynamicSettings[KeyNameThumbnailImageFileNamesCount]) : 0;
                for (int i = 0; i < oldCount; i++)
                {
                    string oldName = KeyNameThumbnailImageFileNamesFilename + System.Convert.ToString(i);
                    if (this.DynamicSettings.ContainsKey(oldName))
                        this.DynamicSettings.Remove(oldName);
                }
                // With null the old names are removed but the count entry is left as it was; the
                // getter then skips the missing entries.
                if (value != null)
                {
                    this.DynamicSettings[KeyNameThumbnailImageFileNamesCount] = System.Convert.ToString(value.Length);
                    int counter = 0;
                    foreach (string item in value)
                    {
                        this.DynamicSettings[KeyNameThumbnailImageFileNamesFilename
                            + System.Convert.ToString(counter)] = item;
                        counter++;
                    }
                }
            }
        }
        #endregion

        #region Image

        /// <summary>
        /// Returns a new <see cref="Image"/> that holds this image. Returns
        /// <see langword="null" /> if this image is empty. It is the responsibility
        /// of the caller to dispose the resulting image after use.
        /// This property opens the host file every time, so be careful when using this.
        /// </summary>
        /// <returns>An image or <see langword="null" />.</returns>
        public Image Image
        {
            get
            {
                var filePath = this.SourceFilePath;
                // Each call opens the file and returns a new image the caller must dispose.
                return (filePath.Exists == false) ? null : ImageHelper.LoadImage(filePath.FullName);
            }
        }
        #endregion

        #region Size

        /// <summary>
        /// Returns the size of this image.
        /// This property opens the host file every time, so be careful when using this.
        /// </summary>
        /// <returns>The size of this image or <see cref="Size.Empty"/>.</returns>
        public Size Size
        {
            get
            {
                var filePath = this.SourceFilePath;
                // The file is loaded and disposed just to read its size; no image is kept.
                if (filePath.Exists)
                    using (var image = ImageHelper.LoadImage(filePath.FullName))
                {
                    return image.Size;
                }
                else
                {
                    return Size.Empty;
                }

            }
        }
        #endregion

        #region ImportFormat

        /// <summary>
        /// Gets, how this image shall be converted during a file operation.
        /// </summary>
        WebImageImportFormat ImportFormat
        {
            get
            {
                // Values are read lazily from the raw XML before the field is used.
                this.CheckReadRawValuesXml();
                return this._importFormat;
            }
        }
        #endregion

        #region IsNotDeletable
        /// <summary>
        /// <para>Gets or sets a flag that indicates whether you are allowed to delete this
        /// image asset immediately or not.</para>
        /// <para>This is mainly used for the standard images like the ToP button.</para>
        /// </summary>
        public bool IsNotDeletable
        {
            get { CheckReadRawValuesXml(); return this._isNotDeletable; }
            set { CheckReadRawValuesXml(); this._isNotDeletable = value; }
        }
        #endregion

        #region VisualPath

        /// <summary>
        /// Gets the path, that is used to identify this asset in views, where
        /// the user has to select an asset from a list.
        /// </summary>
        public override string VisualPath
        {
            get
            {
                return CategoryName;
            }
        }
        #endregion


        #endregion

        #region Store

        /// <summary>
        /// Stores the asset to the database.
        /// </summary>
        protected override void Store(DataRow row, NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.OutputInformation outputInformation)
        {
            // Dependencies are checked both before and after the base store, keyed by the image's
            // object ID.
            WebProject.DependencyManager.CheckDependencies("oid://image/" + ObjectID, DependencyCheckMode.BeforeStore, outputInformation);
            base.Store(row, outputInformation);
            WebProject.DependencyManager.CheckDependencies("oid://image/" + ObjectID, DependencyCheckMode.AfterStore, outputInformation);
        }
        #endregion

        #region LoadValues (override)

        private WebImageImportFormat _importFormat = new WebImageImportFormat();
        private bool _isNotDeletable = false;

        /// <summary>
        /// <para>Reads all the internal values but the unique ID from the given
        /// <see cref="XmlNode"/>. The content of the XML node is asset
        /// type specific.</para>
        /// </summary>
        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);

            // Both nodes are optional; when missing, the defaults set on the fields stay in
            // effect.
            XmlNode imageImportFormatNode = root.SelectSingleNode("imageImportFormat");
            if (imageImportFormatNode != null)
                this._importFormat.LoadValues(imageImportFormatNode);
            XmlNode extendedImagePropertiesNode = root.SelectSingleNode("extendedImageProperties");
            if ((extendedImagePropertiesNode != null) && (extendedImagePropertiesNode.Attributes != null))
            {
                XmlHelper.ReadAttribute(out this._isNotDeletable,
                    extendedImagePropertiesNode.Attributes["isNotDeletable"], false);
            }
        }
        #endregion

        #region StoreValues (override)

        /// <summary>
        /// <para>Adds internal values but the unique ID and content type to
        /// the given <see cref="XmlElement"/>.
        /// </para>
        /// </summary>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);
            XmlDocument xmlDoc = root.OwnerDocument;
            // StoreValues needs the owning document to create child elements.
            if (xmlDoc == null)
                throw new NullReferenceException();

            XmlElement imageImportFormatElement = xmlDoc.CreateElement("imageImportFormat");
            root.AppendChild(imageImportFormatElement);
            this._importFormat.StoreValues(imageImportFormatElement);

            XmlElement extendedImagePropertiesElement = xmlDoc.CreateElement("extendedImageProperties");
            root.AppendChild(extendedImagePropertiesElement);
            extendedImagePropertiesElement.SetAttribute("isNotDeletable", System.Convert.ToString(this._isNotDeletable));
        }
        #endregion

        #region CopyFrom (override)
        /// <summary>
        /// Copies content from the given fileAsset to this instance.
        /// </summary>
        public override void CopyFrom(WebObjectBase source, OutputInformation outputInformation)
        {
            base.CopyFrom(source, outputInformation);
            if (object.ReferenceEquals(source, this) == false)
            {
                WebImageAsset imageAsset = source as WebImageAsset;
                if (imageAsset != null)
                {
                    // The import format object is shared with the source, not copied, so changing
                    // it on one asset affects the other.
                    this._importFormat = imageAsset._importFormat;
                    this._isNotDeletable = imageAsset._isNotDeletable;
                }
            }
        }
        #endregion

        #region Clone
        /// <summary>
        /// Creates a copy of this asset.
        /// </summary>
        public object Clone(OutputInformation outputInformation)
        {
            return this.Clone(WebAssetWithPhysicalFile.CloneOptions.None, outputInformation);
        }
        #endregion

        #region Dynamic text/description

        /// <summary>
        /// May be used to set a dynamic description that is language-specific.
        /// The empty string is an allowed value for the parameter
        /// <see paramref="language2"/>, in this case the description is
        /// used as fallback.
        /// </summary>
        /// <param name="language2">Two-digit language code (a.e. 'en' or 'ger')
        /// or the empty string.</param>
        /// <param name="text">The description to set.</param>
        public void SetDynamicDescription(string language2, string text)
        {
            // The empty language code stores the fallback and also sets the plain description.
            this.DynamicSettings["Description-" + language2] = text;
            if (string.IsNullOrEmpty(language2))
                base.Description = text;
        }

        /// <summary>
        /// Gets the description based on the language2-property of the
        /// <see cref="WebProjectFolder"/>.
        /// </summary>
        /// <param name="pf">The project folder.</param>
        /// <returns>The description for the language of <see paramref="pf" />.</returns>
        public override string GetDynamicDescription(WebProjectFolder pf)
        {
            return this.GetDynamicDescription(pf.Language2);
        }

        /// <summary>
        /// Gets a desciption, that is determined based on a two-digit language code
        /// and a traditional description. If there is no dynamic description for this
        /// language, then the traditional description is returned that is valid over all
        /// languages.
        /// </summary>
        /// <param name="language2">Two-digit language code (a.e. 'en' or 'ger')
        /// or the empty string.</param>
        public string GetDynamicDescription(string language2)
        {
            var result = this.DynamicSettings["Description-" + language2];
            if (string.IsNullOrEmpty(result) == false)
                return result;
            // Falls back to the language-independent description when no non-empty text exists for
            // this language.
            return this.Description;
        }
        #endregion
    }
}
