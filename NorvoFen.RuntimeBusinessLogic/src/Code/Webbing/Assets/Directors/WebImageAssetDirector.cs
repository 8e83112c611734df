/*
 * Manages the files and paths behind one image asset: it picks free file names for imported
 * images, builds physical and virtual output paths for the image and its thumbnails, and copies or
 * imports the asset record together with its source file. Every path method first resolves the
 * template link for the given template project and falls back to the primary template project's
 * link when shared asset files are enabled. The helper methods and the web project's asset, page,
 * dependency and attribute managers do the real work. Thumbnails are rebuilt on demand from the
 * source file, written with an optional JPEG quality, and recorded on the asset before it is
 * stored again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using System.IO;
using System.Text.RegularExpressions;
using Zeta.EnterpriseLibrary.Common;
using System.Drawing;
using System.Drawing.Imaging;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.Directors
{
    /// <summary>
    /// Director for a single image asset, bound to it at construction; every method reads or
    /// changes that asset and its owning web project.
    /// </summary>
    public class WebImageAssetDirector : WebAssetWithPhysicalFileDirector
    {
        /// <summary>
        /// Owning project, taken from the asset once at construction and used for settings,
        /// managers and template-link lookups.
        /// </summary>
        private readonly WebProject _webProject;
        /// <summary>
        /// Typed view of the asset passed to the base class, kept so image-specific members can be
        /// used without casting.
        /// </summary>
        private readonly WebImageAsset _imageAsset;

        public WebImageAssetDirector(WebImageAsset imageAsset) : base(imageAsset)
        {
            _imageAsset = imageAsset;
            _webProject = imageAsset.WebProject;
        }

        /// <summary>
        /// Builds a file name from prefix, a numeric format and postfix, keeping the original
        /// file's extension. Example: prefix "img_", variableText "D3", postfix "" gives the
        /// pattern "img_{0:D3}", and runningImportIndex 0 gives "img_001" plus the extension.
        /// Numbering is one-based and climbs until LookupUniqueDestinationFileName accepts the
        /// candidate unchanged.
        /// </summary>
        public string AutoGenerateImageFileName(int runningImportIndex, string originalFileName, string prefixText, string variableText, string postfixText)
        {
            // Surrounding whitespace and colons are removed so the colon added below is the only
            // separator between the index placeholder and its format string.
            variableText = variableText.Trim().Trim(':');

            if (!string.IsNullOrEmpty(variableText))
            {
                variableText = ":" + variableText;
            }

            prefixText = ProducerStringHelper.MakeValidObjectID(prefixText);
            postfixText = ProducerStringHelper.MakeValidObjectID(postfixText);

            // Doubled braces survive String.Format as literal braces, so this yields prefix + "{0"
            // + ":format" + "}" + postfix, a pattern that the loop below formats once per attempt.
            string pattern = String.Format("{0}{{0{1}}}{2}", prefixText, variableText, postfixText);

            MatchCollection matches = Regex.Matches(pattern, @"$Date\((.*?)\)");

            foreach (Match match in matches)
            {
                List<Group> groups = ProducerStringHelper.GetEffectiveMatchGroups(match);
                pattern = pattern.Replace(match.Value, DateTime.Now.ToString(groups[1].Value));
            }

            // Counts failed candidates; once it passes 1000, that is after 1002 rejected names, a
            // GUID is used instead so the loop always ends.
            int count = 0;
            string baseFileName;
            while (true)
            {
                baseFileName = string.Format(pattern, runningImportIndex + 1);
                string candidateFileName = baseFileName + PathHelper.GetExtension(originalFileName);

                string uniqueFileName = LookupUniqueDestinationFileName(candidateFileName);

                // A case-insensitive match means the unique-name lookup returned the candidate
                // untouched, so the name is free.
                if (String.Compare(candidateFileName, uniqueFileName, true) == 0)
                {
                    break;
                }

                if (count > 1000)
                {
                    baseFileName = Guid.NewGuid().ToString();
                    break;
                }

                runningImportIndex++;
                count++;
            }

            // The extension is appended again here so that the GUID fallback also keeps the
            // original file's extension.
            return baseFileName + PathHelper.GetExtension(originalFileName);
        }

        public FileInfo GetImageAssetOutputFilePath(WebSettingsTemplateLink templateLink, VersioningVersion versioningVersion)
        {
            // The output name comes from the asset manager's decoration of VisualOutputFileName
            // for the given version, placed under the link's media images folder.
            string fileName = PathHelper.Combine(templateLink.OutputMediaImagesFolder.FullName, _webProject.AssetManager.DecorateAssetOutputFileName(_imageAsset, _imageAsset.VisualOutputFileName, versioningVersion));

            return new FileInfo(fileName);
        }

        public string GetImageAssetAbsoluteVirtualFilePath(TemplateProject templateProject, VersioningVersion versioningVersion)
        {
            // Only active template links are considered; with shared asset files, every template
            // points at the primary template project's copy.
            WebSettingsTemplateLink templateLink = this._webProject.Settings.LookupTemplateLink(templateProject, PageRetrieveActiveMode.OnlyActive);
            if (templateLink.UseSharedAssetFiles)
            {
                templateLink = this._webProject.Settings.LookupTemplateLink(this._webProject.PrimaryTemplateProject, PageRetrieveActiveMode.OnlyActive);
            }
            string path = PathHelper.CombineVirtual("/", templateLink.RawOutputBaseFolder, "media/images/", _webProject.AssetManager.DecorateAssetOutputFileName(this._imageAsset, this._imageAsset.VisualOutputFileName, versioningVersion));

            string value = path;

            // Slashes are normalised before URL-encoding, and only the path part is encoded, using
            // Encoding.Default.
            value = PathHelper.ConvertBackSlashsToForwardSlashs(value);
            value = ProducerPathHelper.UrlEncode(value, PathHelper.UrlEncoding.OnlyPath, Encoding.Default);
           
            return value;
        }

        public string GetImageAssetRelativeVirtualFilePath(TemplateProject templateProject, WebPage page, VersioningVersion versioningVersion)
        {
            WebSettingsTemplateLink templateLink = this._webProject.Settings.LookupTemplateLink(templateProject, PageRetrieveActiveMode.OnlyActive);
            if (templateLink.UseSharedAssetFiles)
            {
                templateLink = this._webProject.Settings.LookupTemplateLink(this._webProject.PrimaryTemplateProject, PageRetrieveActiveMode.OnlyActive);
            }
            string path = PathHelper.CombineVirtual("/", templateLink.RawOutputBaseFolder, "media/images", _webProject.AssetManager.DecorateAssetOutputFileName(this._imageAsset, this._imageAsset.VisualOutputFileName, versioningVersion));
            // The image path is made relative to the page's own virtual output path for this
            // template and version, so the link works from wherever the page is written.
            string value = this._webProject.PageManager.GetRelativePathFromTo(this._webProject.PageManager.GetVirtualRelativePageOutputFilePath(page, templateProject, versioningVersion), path);

            value = PathHelper.ConvertBackSlashsToForwardSlashs(value);
            value = ProducerPathHelper.UrlEncode(value, PathHelper.UrlEncoding.OnlyPath, Encoding.Default);

            return value;
        }

        public FileInfo GetTemporaryImageFilePath()
        {
            // The temporary file keeps the source file's extension.
            FileInfo value = PathHelper.GetTempFileName(PathHelper.GetExtension(this._imageAsset.SourceFilePath.FullName));

            return value;
        }

        /// <summary>
        /// Copies the given physical file next to the current source file under a free name, using
        /// a "(n)" suffix on clashes, and then stores a new asset record that points at the copy.
        /// </summary>
        public WebImageAsset CreateCopyOfImageAsset(FileInfo physicalFileToCopyFrom)
        {
            FileInfo assetFilePathInfo = this._imageAsset.SourceFilePath;
            string destinationDirectory = PathHelper.SplitPath(assetFilePathInfo).DriveOrShareAndDirectory;
            string destinationFileNameWithExtension = PathHelper.SplitPath(assetFilePathInfo).NameWithExtension;
            FileInfo assetFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(assetFilePathInfo, destinationDirectory, destinationFileNameWithExtension,
                 FileUniqueMode.AppendNumberInParentheses);

            ProducerFileHelper.CopyFile(physicalFileToCopyFrom, assetFilePath);

            WebImageAsset imageAsset = new WebImageAsset(_webProject);

            // After all fields are copied, the unique key, ID and object ID are reset so the copy
            // gets its own identifiers rather than the original's.
            imageAsset.CopyFrom(this._imageAsset);
            imageAsset.ResetUnique();
            imageAsset.ResetID();
            imageAsset.ResetObjectID();
            imageAsset.SourceFileName = assetFilePath.Name;
            imageAsset.Name = this._webProject.AssetManager.GetImageAssetCloneName(imageAsset.Name);

            // A director for the new asset finds a free visual output name, starting from the
            // original's name.
            WebImageAssetDirector director = new WebImageAssetDirector(imageAsset);
            imageAsset.VisualOutputFileName = director.LookupUniqueDestinationFileName(this._imageAsset.VisualOutputFileName);

            imageAsset.Store();

            return imageAsset;
        }

        /// <summary>
        /// Creates a copy of this asset in another project. Its category is remapped through
        /// mapOldToNewCategoryID when the old ID is present and kept otherwise, and its object ID
        /// becomes "prefix$oldID" unless that is already taken in the destination.
        /// </summary>
        public WebImageAsset ImportImageAssetToOtherWebProject(string objectIDPrefix, WebProject destinationWebProject,
            IDictionary<int, int> mapOldToNewCategoryID)
        {
            WebImageAsset imageAsset = this._imageAsset.Clone(WebAssetWithPhysicalFile.CloneOptions.NoPhysicalFile);
            imageAsset.WebProject = destinationWebProject;

            imageAsset.ResetID();

            if (mapOldToNewCategoryID.ContainsKey(this._imageAsset.CategoryID))
            {
                imageAsset.CategoryID = mapOldToNewCategoryID[this._imageAsset.CategoryID];
            }

            string containedObjectID = String.Format("{0}${1}", objectIDPrefix, this._imageAsset.ObjectID);

            if (destinationWebProject.AssetManager.IsAssetObjectIDInUse(containedObjectID))
            {
                // On a clash the object ID is reset instead of keeping the prefixed one.
                imageAsset.ResetObjectID();
            }
            else
            {
                imageAsset.ObjectID = containedObjectID;
            }

            // The prefixed file name is set first so that SourceFilePath yields the destination
            // directory used for the uniqueness check below.
            string containedSourceFileName = String.Format("{0}_{1}", objectIDPrefix, this._imageAsset.SourceFileName);
            imageAsset.SourceFileName = containedSourceFileName;
            FileInfo copiedAssetFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(this._imageAsset.SourceFilePath, imageAsset.SourceFilePath.Directory,
                FileUniqueMode.AppendNumberInParentheses);
            imageAsset.SourceFileName = copiedAssetFilePath.Name;

            WebImageAssetDirector director = new WebImageAssetDirector(imageAsset);
            imageAsset.VisualOutputFileName = director.LookupUniqueDestinationFileName(this._imageAsset.VisualOutputFileName);

            // The record is stored before the file is copied, and the copy happens only when the
            // original source file exists, so an asset can be imported without its file.
            imageAsset.Store();

            if (this._imageAsset.SourceFilePath.Exists)
            {
                ProducerFileHelper.CopyFile(this._imageAsset.SourceFilePath, copiedAssetFilePath);
            }

            return imageAsset;
        }

        /// <summary>
        /// Resolves each recorded thumbnail name against the project output base folder and keeps
        /// only files that exist on disk. It returns null, not an empty array, when none are found.
        /// </summary>
        public FileInfo[] GetImageAssetThumbnailImageOutputFilePaths(WebSettingsTemplateLink templateLink)
        {
            List<FileInfo> results = new List<FileInfo>();

            string[] thumbnailImageFileNames = this._imageAsset.ThumbnailImageFileNames;

            if (thumbnailImageFileNames != null && thumbnailImageFileNames.Length > 0)
            {
                foreach (string thumbnailImageFileName in thumbnailImageFileNames)
                {
                    string filePath = PathHelper.Combine(_webProject.Settings.OutputBaseFolder.FullName, thumbnailImageFileName);
                    FileInfo fileInfo = new FileInfo(filePath);

                    if (fileInfo.Exists)
                    {
                        results.Add(fileInfo);
                    }
                }
            }

            if (results.Count <= 0)
            {
                return null;
            }
            else
            {
                return results.ToArray();
            }
        }

        /// <summary>
        /// Physical thumbnail path: raw output base folder + media\images\thumbnails\ +
        /// name_width.ext, rooted at the project output base folder. Example: VisualOutputFileName
        /// "logo.png" with width 120 gives "logo_120.png".
        /// </summary>
        public FileInfo GetImageAssetThumbnailOutputFilePath(TemplateProject templateProject, int thumbnailWidth)
        {
            WebSettingsTemplateLink templateLink = this._webProject.Settings.LookupTemplateLink(templateProject, PageRetrieveActiveMode.OnlyActive);
            if (templateLink.UseSharedAssetFiles)
            {
                templateLink = this._webProject.Settings.LookupTemplateLink(this._webProject.PrimaryTemplateProject, PageRetrieveActiveMode.OnlyActive);
            }
            FileOrDirectoryInfo directoryInfo = new FileOrDirectoryInfo(templateLink.RawOutputBaseFolder);
            directoryInfo = directoryInfo.Combine("media\\images\\thumbnails\\");
            // Only the name and extension are taken from this FileInfo, so the directory it
            // resolves against does not matter.
            FileInfo visualFileInfo = new FileInfo(this._imageAsset.VisualOutputFileName);
            string fileName = string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(visualFileInfo.FullName), thumbnailWidth, visualFileInfo.Extension);
            directoryInfo = directoryInfo.Combine(fileName);
            // Forward slashes from the raw output folder are turned into backslashes before the
            // path is joined to the physical output base folder.
            directoryInfo = new FileOrDirectoryInfo(PathHelper.ConvertForwardSlashsToBackSlashs(directoryInfo.FullName));
            directoryInfo = FileOrDirectoryInfo.Combine(this._webProject.Settings.OutputBaseFolder, directoryInfo.Directory);

            return directoryInfo.File;
        }

        public string GetImageAssetThumbnailAbsoluteVirtualFilePath(TemplateProject templateProject, int thumbnailWidth)
        {
            WebSettingsTemplateLink templateLink = this._webProject.Settings.LookupTemplateLink(templateProject, PageRetrieveActiveMode.OnlyActive);
            if (templateLink.UseSharedAssetFiles)
            {
                templateLink = this._webProject.Settings.LookupTemplateLink(this._webProject.PrimaryTemplateProject, PageRetrieveActiveMode.OnlyActive);
            }
            string path = PathHelper.CombineVirtual("/", templateLink.RawOutputBaseFolder, "media/images/thumbnails/");
            string visualPath = this._imageAsset.VisualOutputFileName;
            // Thumbnail names are built from the undecorated VisualOutputFileName, so they carry
            // no version decoration, unlike the main image paths.
            string fileName = string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(visualPath), thumbnailWidth, Path.GetExtension(visualPath));
            path = PathHelper.CombineVirtual(path, fileName);

            string value = path;

            value = PathHelper.ConvertBackSlashsToForwardSlashs(value);
            value = ProducerPathHelper.UrlEncode(value, PathHelper.UrlEncoding.OnlyPath, Encoding.Default);

            return value;
        }

        public string GetImageAssetThumbnailRelativeVirtualFilePath(TemplateProject templateProject, WebPage page, int thumbnailWidth, VersioningVersion versioningVersion)
        {
            WebSettingsTemplateLink templateLink = this._webProject.Settings.LookupTemplateLink(templateProject, PageRetrieveActiveMode.OnlyActive);
            if (templateLink.UseSharedAssetFiles)
            {
                templateLink = this._webProject.Settings.LookupTemplateLink(this._webProject.PrimaryTemplateProject, PageRetrieveActiveMode.OnlyActive);
            }
            string path = PathHelper.CombineVirtual("/", templateLink.RawOutputBaseFolder, "media/images/thumbnails/");
            string visualPath = this._imageAsset.VisualOutputFileName;
            string fileName = string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(visualPath), thumbnailWidth, Path.GetExtension(visualPath));
            path = PathHelper.CombineVirtual(path, fileName);
            // versioningVersion only chooses the page's output path; the thumbnail name itself is
            // unversioned.
            string value = this._webProject.PageManager.GetRelativePathFromTo(this._webProject.PageManager.GetVirtualRelativePageOutputFilePath(page, templateProject, versioningVersion), path);

            value = PathHelper.ConvertBackSlashsToForwardSlashs(value);
            value = ProducerPathHelper.UrlEncode(value, PathHelper.UrlEncoding.OnlyPath, Encoding.Default);

            return value;
        }

        /// <summary>
        /// Returns true only when a thumbnail was written now. It returns false without touching
        /// anything if the source file is missing, and false when an existing thumbnail is at least
        /// as new as the source.
        /// </summary>
        public bool CheckCreateImageAssetThumbnail(TemplateProject templateProject, int thumbnailWidth)
        {
            FileInfo assetFilePath = this._imageAsset.SourceFilePath;
            if (!assetFilePath.Exists)
            {
                return false;
            }

            FileInfo thumbnailFilePath = this.GetImageAssetThumbnailOutputFilePath(templateProject, thumbnailWidth);

            bool createThumbnail;
            if (thumbnailFilePath.Exists)
            {
                if (ProducerFileHelper.IsFileOneNewerThanFileTwo(assetFilePath, thumbnailFilePath))
                {
                    createThumbnail = true;
                }
                else
                {
                    createThumbnail = false;
                }
            }
            else
            {
                createThumbnail = true;
            }

            if (createThumbnail)
            {
                using (Image sourceImage = ImageHelper.LoadImage(assetFilePath.FullName))
                {
                    // Scales to the requested width while keeping the aspect ratio.
                    Image thumbnailImage = ImageScaler.ReducePixelSizeProportionallyX(sourceImage, thumbnailWidth);
                    try
                    {
                        this.CheckSaveImage(thumbnailImage, thumbnailFilePath);
                    }
                    finally
                    {
                        // The scaler may return the source image itself; disposing it here as well
                        // as in the using block would dispose it twice.
                        if (!ReferenceEquals(thumbnailImage, sourceImage))
                        {
                            thumbnailImage.Dispose();
                        }
                    }
                }
                // The dependency manager is notified whether the thumbnail was just made or
                // already up to date.
                _webProject.DependencyManager.NotifyFileCreated(thumbnailFilePath);

                // The path is stored relative to the output base folder, matching how
                // GetImageAssetThumbnailImageOutputFilePaths resolves it later.
                string thumbnailFilePathRelativeToProject = PathHelper.GetRelativePath(thumbnailFilePath.FullName, _webProject.Settings.OutputBaseFolder.FullName);

                _imageAsset.AddThumbnailImageFileName(thumbnailFilePathRelativeToProject);
                _imageAsset.Store();
            }
            else
            {
                _webProject.DependencyManager.NotifyFileCreated(thumbnailFilePath);
            }

            return createThumbnail;
        }

        /// <summary>
        /// Creates the target folder, deletes any existing file and saves the image in the format
        /// implied by the destination's extension.
        /// </summary>
        public void CheckSaveImage(Image image, FileInfo destinationFilePath)
        {
            DirectoryInfo directoryInfo = destinationFilePath.Directory;
            ProducerFileHelper.CheckCreateFolder(directoryInfo);

            SafeFileOperations.SafeDeleteFile(destinationFilePath.FullName);

            ImageFormat imageFormat = ImageHelper.GetImageFormatFromFileExtension(destinationFilePath.Extension);
            if (imageFormat == ImageFormat.Jpeg)
            {
                // The global attribute "thumbnail_jpeg_encoder_quality" defaults to -1; a negative
                // value means the encoder's default quality is used.
                long jpegQuality = ConvertHelper.ToInt64(_webProject.AttributeManager.GetGlobalAttribute("thumbnail_jpeg_encoder_quality"), -1);
                if (jpegQuality >= 0)
                {
                    // Values above 100 are capped, for example 150 becomes 100.
                    jpegQuality = Math.Min(jpegQuality, 100);

                    System.Drawing.Imaging.Encoder encoder = System.Drawing.Imaging.Encoder.Quality;
                    EncoderParameters encoderParams = new EncoderParameters(1);
                    EncoderParameter encoderParam = new EncoderParameter(encoder, jpegQuality);
                    encoderParams.Param[0] = encoderParam;

                    ImageHelper.SaveImage(image, destinationFilePath, encoderParams);
                }
                else
                {
                    ImageHelper.SaveImage(image, destinationFilePath);
                }
            }
            else
            {
                ImageHelper.SaveImage(image, destinationFilePath);
            }
        }
    }
}
