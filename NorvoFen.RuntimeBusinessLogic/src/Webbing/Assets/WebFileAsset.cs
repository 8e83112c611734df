/*
 * A file asset of a web project that either owns a copy of a file under the project's media files
 * folder and its category subfolder, or links dynamically to a file at its original location. The
 * dynamic-link flag decides where SourceFilePath points, whether Delete removes the physical file
 * and whether a category move touches the disk. Import either records the origin path or copies
 * the source under a unique name; it then names an empty asset or removes the replaced copy. The
 * flag is stored in the data row, while the not-deletable flag and origin path live in an
 * "extendedImageProperties" XML node.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Controller;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
    /// <summary>
    /// Category and SourceFileName together locate the owned copy; for a dynamic link,
    /// SourceFileName is only the origin's file name.
    /// </summary>
    public sealed class WebFileAsset : WebAssetWithPhysicalFile, ICloneableExtended
    {
        /// <summary>
        /// True when the asset points at its origin file instead of a copy; read from the
        /// "IsDynamicallyLinked" column and set by import.
        /// </summary>
        bool _isDynamicallyLinked;
        /// <summary>
        /// When true, Delete throws before changing anything.
        /// </summary>
        bool _isNotDeletable;

        /// <summary>
        /// Absolute origin path for dynamic links; when empty, FullImportOriginFilePath falls back
        /// to LastImportedFilePath.
        /// </summary>
        string _fullImportOriginFilePath;

        public WebFileAsset(WebProject webProject)
            : base(AssetType.File, webProject)
        {
        }

        #region base member sowitching & overriding

        public override void Load(DataRow row)
        {
            base.Load(row);

            DBHelper.ReadField(out _isDynamicallyLinked, row["IsDynamicallyLinked"]);
        }

        protected override void Store(DataRow row, OutputInformation outputInformation)
        {
            base.Store(row, outputInformation);

            row["IsDynamicallyLinked"] = DBHelper.WriteField(IsDynamicallyLinked);
        }

        /// <summary>
        /// Read-only projects return silently. The not-deletable check throws before any dependency
        /// check runs. Then come the BeforeDelete check, the base delete, removal of the physical
        /// file for owned copies only, and the AfterDelete check, so a linked origin file is never
        /// deleted.
        /// </summary>
        public override void Delete(OutputInformation outputInformation)
        {
            if (WebProject.IsReadOnly) return;

            if (IsNotDeletable)
            {
                throw new ApplicationException(Properties.Resources.Str_WebFileAsset_CannotDeleteTheFileBecauseItIsMarkedAsNotDeletable);
            }

            WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, outputInformation);
            base.Delete(outputInformation);

            if (!IsDynamicallyLinked)
            {
                SafeFileOperations.SafeDeleteFile(SourceFilePath.FullName);
            }
            WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete, outputInformation);
        }

        /// <summary>
        /// Copying from itself changes nothing extra, and a source that is not a WebFileAsset
        /// copies only the base fields.
        /// </summary>
        public override void CopyFrom(WebObjectBase source, OutputInformation outputInformation)
        {
            base.CopyFrom(source, outputInformation);

            if (source != this)
            {
                WebFileAsset s = source as WebFileAsset;
                if (s != null)
                {
                    _isDynamicallyLinked = s._isDynamicallyLinked;
                    _isNotDeletable = s._isNotDeletable;
                    _fullImportOriginFilePath = s._fullImportOriginFilePath;
                }
            }
        }

        /// <summary>
        /// The clone gets a fresh identity through ResetUnique. Unless NoPhysicalFile is given, it
        /// imports the source file again into the same category with the same link mode.
        /// </summary>
        public WebFileAsset Clone(CloneOptions cloneOptions, OutputInformation outputInformation)
        {
            WebFileAsset cloneAsset = new WebFileAsset(WebProject);
            cloneAsset.CopyFrom(this, outputInformation);
            cloneAsset.ResetUnique();

            if (cloneOptions != CloneOptions.NoPhysicalFile)
            {
                cloneAsset.PerformFileOperation_Import(SourceFilePath, Category, _isDynamicallyLinked);
            }
            
            return cloneAsset;
        }

        /// <summary>
        /// An alternative folder starting with "/" is used as-is; any other alternative is combined
        /// under "/media/files". Without an alternative, the category's relative source folder is
        /// combined under "/media/files".
        /// </summary>
        internal override string CalculateRelativeVirtualOutputFolderPath()
        {
            if (!string.IsNullOrEmpty(AlternativeVirtualRelativeOutputFolder))
            {
                if (AlternativeVirtualRelativeOutputFolder.StartsWith("/"))
                {
                    return AlternativeVirtualRelativeOutputFolder;
                }
                return PathHelper.CombineVirtual("/media/files", AlternativeVirtualRelativeOutputFolder);
            }

            return PathHelper.CombineVirtual("/media/files", Category.SourceFolderRelative);
        }


        protected override string CalculateRelativeVirtualOutputFilePath()
        {
            return PathHelper.CombineVirtual(CalculateRelativeVirtualOutputFolderPath(), IntelliVisualOutputFileName);
        }

        #endregion

        /// <summary>
        /// Linked assets only change category. For owned copies, the file is moved on disk when the
        /// destination path differs ignoring case. SourceFilePath is read before Category is
        /// reassigned, so it still names the old location.
        /// </summary>
        public void PerformFileOperation_MoveFromCurrentFolderToOtherFolder(WebAssetCategory destinationAssetCategory)
        {
            if (!_isDynamicallyLinked)
            {
                ZlpFileInfo destinationFileInfo = new ZlpFileInfo(PathHelper.Combine(destinationAssetCategory.SourceFolderAbsolute.FullName, SourceFileName));
                if (string.Compare(SourceFilePath.FullName, destinationFileInfo.FullName,
                    StringComparison.OrdinalIgnoreCase) != 0)
                {
                    ProducerFileHelper.MoveFileTo(SourceFilePath, destinationFileInfo);
                }
            }
            Category = destinationAssetCategory;
        }

        public void PerformFileOperation_Import(ZlpFileInfo copyFromFilePath, WebAssetCategory destinationAssetCategory, bool linkDynamically)
        {
            // The previous copy's path is captured before any state changes, and only for a
            // non-empty, owned asset whose file exists; it is used below to remove the replaced
            // file.
            ZlpFileInfo currentPath = !IsEmpty && !_isDynamicallyLinked && FileExists ? SourceFilePath : null;

            if (linkDynamically)
            {
                // Link dynamically:
                LastImportedFilePath = copyFromFilePath;
                _isDynamicallyLinked = true;
                Category = destinationAssetCategory;
                SourceFileName = copyFromFilePath.Name;

                _fullImportOriginFilePath = copyFromFilePath.FullName;
            }
            else
            {
                // Copy:
                ZlpDirectoryInfo destinationFolderAbsolute = destinationAssetCategory.SourceFolderAbsolute;

                ProducerFileHelper.CheckCreateFolder(destinationFolderAbsolute);
                // Counted unique naming keeps an existing file in the category folder from being
                // overwritten, so SourceFileName may differ from the source's own name.
                ZlpFileInfo destinationFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(copyFromFilePath, destinationFolderAbsolute, FileUniqueMode.Counted);
                copyFromFilePath.CopyTo(destinationFilePath.FullName, true);

                LastImportedFilePath = copyFromFilePath;
                _isDynamicallyLinked = false;
                Category = destinationAssetCategory;
                SourceFileName = destinationFilePath.Name;
            }

            // Determine adequate name:
            if (IsEmpty) // Was empty before import...
            {
                // An empty asset takes its visual output name, display name and a valid object ID
                // from the imported file's name.
                VisualOutputFileName = new WebFileAssetController(this).LookupUniqueDestinationFileName(copyFromFilePath.Name);

                Name = copyFromFilePath.Name;
                ObjectID = WebProject.AssetManager.MakeValidAssetObjectID(Name, ID);
            }
            else
            {
                // Remove old file, if necessary:
                if (currentPath != null)
                {
                    // The old copy is deleted only when the new SourceFilePath differs from it,
                    // ignoring case.
                    if (String.Compare(currentPath.FullName, SourceFilePath.FullName, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        SafeFileOperations.SafeDeleteFile(currentPath);
                    }
                }

                // These checks run after the copy and any deletion have already happened, and they
                // throw a plain Exception.
                if (string.IsNullOrEmpty(VisualOutputFileName))
                {
                    throw new Exception("VisualOutputFileName must be non-empty.");
                }

                if (string.IsNullOrEmpty(ObjectID))
                {
                    throw new Exception("Object ID must be non-empty.");
                }

                // Validate output filename, as it might have no extension (yet):
                if (string.Compare(ZlpPathHelper.GetExtension(VisualOutputFileName), copyFromFilePath.Extension, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    VisualOutputFileName = new WebFileAssetController(this).LookupUniqueDestinationFileName(copyFromFilePath.Name);
                }
            }
        }

        /// <summary>
        /// Keeps the current category and link mode, and requires an asset that is not empty.
        /// </summary>
        public void PerformFileOperation_ReImport(ZlpFileInfo copyFromFilePath)
        {
            if (IsEmpty)
            {
                throw new Exception("File must not be empty when reimporting, but currently is.");
            }

            PerformFileOperation_Import(copyFromFilePath, Category, _isDynamicallyLinked);
        }

        #region Properties

        /// <summary>
        /// A linked asset returns its origin path. Otherwise the path is the media files folder,
        /// then the category's relative folder when one is set, then SourceFileName.
        /// </summary>
        public override ZlpFileInfo SourceFilePath
        {
            get
            {
                if (IsDynamicallyLinked)
                {
                    return FullImportOriginFilePath;
                }
                else
                {
                    if (Category == null || String.IsNullOrEmpty(Category.SourceFolderRelative))
                    {
                        return new ZlpFileInfo(PathHelper.Combine(WebProject.SettingsGeneral.MediaFilesFolder.FullName, SourceFileName));
                    }
                    else
                    {
                        return new ZlpFileInfo(PathHelper.Combine(WebProject.SettingsGeneral.MediaFilesFolder.FullName, Category.SourceFolderRelative, SourceFileName));
                    }
                }
            }
        }

        /// <summary>
        /// The alternative output folder to use instead of the normal image output folder (path combinable of aggregating
        /// relative virtual strings).
        /// </summary>
        public string AlternativeVirtualRelativeOutputFolder
        {
            // The alternative folder is kept in the base class's Value2 slot.
            get { return Value2; }
            set { Value2 = value; }
        }

        public bool IsDynamicallyLinked
        {
            get { return _isDynamicallyLinked; }
        }

        public bool IsNotDeletable
        {
            get
            {
                // Makes sure the lazily read XML values are loaded before the field is read or
                // overwritten; FullImportOriginFilePath does the same.
                CheckReadRawValuesXml();
                return _isNotDeletable;
            }
            set
            {
                CheckReadRawValuesXml();
                _isNotDeletable = value;
            }
        }

        public ZlpFileInfo FullImportOriginFilePath
        {
            get
            {
                CheckReadRawValuesXml();
                return string.IsNullOrEmpty(_fullImportOriginFilePath) ? LastImportedFilePath : new ZlpFileInfo(_fullImportOriginFilePath);
            }
        }

        /// <summary>
        /// The effective file name to use when the image gets rendered into the internal cache (in media/files).
        /// </summary>
        public string IntelliVisualOutputFileName
        {
            get
            {
                // Returns VisualOutputFileName without change.
                return VisualOutputFileName;
            }
        }

        public override string VisualPath
        {
            get
            {
                WebAssetCategory cat = Category;
                // Slashes are trimmed from the category folder, so "/docs/" shows as "docs"; a
                // missing or empty folder shows the localized root-folder label.
                string catSource = cat == null || cat.SourceFolderRelative == null ? null : cat.SourceFolderRelative.Trim('/');
                return string.IsNullOrEmpty(catSource)
                    ? Properties.Resources.Str_WebFileAsset_RootFolder
                    : catSource;
            }
        }

        #endregion

        #region Webing Override members

        /// <summary>
        /// A missing "extendedImageProperties" node leaves both fields unchanged. Missing
        /// attributes give false and an empty path.
        /// </summary>
        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);

            XmlNode extNode = root.SelectSingleNode("extendedImageProperties");
            if (extNode != null && extNode.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _isNotDeletable, extNode.Attributes["isNotDeletable"], false);
                XmlHelper.ReadAttribute(out _fullImportOriginFilePath, extNode.Attributes["sourceFilePathAbsolute"], string.Empty);
            }
        }

        /// <summary>
        /// Appends a new element on each call and writes only when the root has an owner document.
        /// </summary>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);

            if (root.OwnerDocument != null)
            {
                XmlElement xa = root.OwnerDocument.CreateElement("extendedImageProperties");
                root.AppendChild(xa);

                xa.SetAttribute("isNotDeletable", Convert.ToString(_isNotDeletable));
                xa.SetAttribute("sourceFilePathAbsolute", _fullImportOriginFilePath);
            }
        }

        #endregion

        #region Interface ICloneableExtended

        /// <summary>
        /// Clones the current file asset.
        /// </summary>
        /// <returns>
        /// The cloned instance.
        /// </returns>
        public object Clone(OutputInformation outputInformation)
        {
            // CloneOptions.None is not NoPhysicalFile, so this clone also imports the physical
            // file.
            return Clone(CloneOptions.None, outputInformation);
        }

        #endregion

    }


}
