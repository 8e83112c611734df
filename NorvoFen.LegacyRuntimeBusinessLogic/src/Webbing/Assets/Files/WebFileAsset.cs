/*
 * Models a single media file in a web project. It works out where the file sits on disk and where
 * it is published under the site's virtual "/media/files" tree. A dynamically linked asset reads
 * its file from the import origin; otherwise the file comes from the project's media files folder
 * plus the category's relative folder. The linking flag and the alternative output folder are kept
 * in the database row, while the not-deletable flag and the import origin path are kept in the
 * asset's XML values. The accessors of those XML-backed fields call CheckReadRawValuesXml before
 * touching them. Clone and Delete also act on the physical file through the import controller and
 * the long-path file helpers.
 */
using System.Data;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files
{
    public sealed class WebFileAsset : WebFileAssetBase, ICloneableExtended
    {
        public WebFileAsset(WebProject webProject)
            : base(webProject)
        {
        }

        /// <summary>
        /// Three cases. A dynamically linked asset uses FullImportOriginFilePath. With no category,
        /// or an empty category folder, the path is MediaFilesFolder/SourceFileName. Otherwise it
        /// is MediaFilesFolder/SourceFolderRelative/SourceFileName. For example, a media folder
        /// "D:\proj\media", a category folder "docs" and the name "a.pdf" give
        /// "D:\proj\media\docs\a.pdf".
        /// </summary>
        public override ZlpFileInfo SourceFilePath
        {
            get
            {
                return IsDynamicallyLinked ? FullImportOriginFilePath :
                    Category == null || string.IsNullOrEmpty(Category.SourceFolderRelative) ?
                    new ZlpFileInfo(ZlpPathHelper.Combine(WebProject.SettingsGeneral.MediaFilesFolder.FullName, SourceFileName)) :
                    new ZlpFileInfo(ZlpPathHelper.Combine(WebProject.SettingsGeneral.MediaFilesFolder.FullName, Category.SourceFolderRelative, SourceFileName));
            }
        }

        /// <summary>
        /// Persisted in the row column "Value2" by Load and Store.
        /// CalculateRelativeVirtualOutputFolderPath reads it to choose the published folder.
        /// </summary>
        private string _alternativeVirtualRelativeOutputFolder;

        public string AlternativeVirtualRelativeOutputFolder
        {
            get { return _alternativeVirtualRelativeOutputFolder; }
            set { _alternativeVirtualRelativeOutputFolder = value; }
        }

        /// <summary>
        /// Persisted in the row column "IsDynamicallyLinked". It decides both where SourceFilePath
        /// points and whether Delete removes the file on disk.
        /// </summary>
        private bool _isDynamicallyLinked;

        public bool IsDynamicallyLinked
        {
            get { return _isDynamicallyLinked; }
            internal set { _isDynamicallyLinked = value; }
        }

        /// <summary>
        /// Stored in the XML element written by StoreValues. Setting it to true makes Delete throw
        /// instead of deleting.
        /// </summary>
        private bool _isNotDeletable;

        public bool IsNotDeletable
        {
            get
            {
                CheckReadRawValuesXml();
                return _isNotDeletable;
            }
            set
            {
                CheckReadRawValuesXml();
                _isNotDeletable = value;
            }
        }

        private string _fullImportOriginFilePath;
        public ZlpFileInfo FullImportOriginFilePath
        {
            get
            {
                CheckReadRawValuesXml();
                // An empty or null stored origin falls back to LastImportedFilePath, which can
                // itself be null when nothing was imported.
                return string.IsNullOrEmpty(_fullImportOriginFilePath) ? LastImportedFilePath : new ZlpFileInfo(_fullImportOriginFilePath);
            }
            set
            {
                CheckReadRawValuesXml();
                // Only the full path string is kept. Assigning null clears it, so the getter falls
                // back to the last imported path.
                _fullImportOriginFilePath = value == null ? null : value.FullName;
            }
        }

        /// <summary>
        /// Returns VisualOutputFileName, which yields SourceFileName whenever no separate output
        /// name is set.
        /// </summary>
        public string IntelliVisualOutputFileName
        {
            get { return VisualOutputFileName; }
        }

        #region Overrides

        public override string VisualPath
        {
            get
            {
                // Slashes are trimmed at both ends: "/images/logos/" becomes "images/logos". A
                // folder of only "/" trims to empty and shows the root-folder resource text
                // instead.
                var path = Category == null || Category.SourceFolderRelative == null ? null : Category.SourceFolderRelative.Trim('/');
                return string.IsNullOrEmpty(path) ? Resources.Str_WebFileAsset_RootFolder : path;
            }
        }

        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
        {
            // The base copies the shared file-name and cached file-info fields first; this method
            // then adds the four fields declared here.
            base.CopyFrom(source, storeInformation);

            if (source != this)
            {
                // A source of another asset type contributes only what the base classes copy.
                var asset = source as WebFileAsset;
                if (asset != null)
                {
                    _isDynamicallyLinked = asset._isDynamicallyLinked;
                    _isNotDeletable = asset._isNotDeletable;
                    _fullImportOriginFilePath = asset._fullImportOriginFilePath;
                    _alternativeVirtualRelativeOutputFolder = asset._alternativeVirtualRelativeOutputFolder;
                }
            }
        }

        public WebFileAsset Clone(CloneOptions cloneOptions, StoreInformation storeInformation)
        {
            var clone = new WebFileAsset(WebProject);
            clone.CopyFrom(this, storeInformation);
            // Runs after CopyFrom, so it acts on the copied state instead of being overwritten by
            // it.
            clone.ResetUnique();

            // Any option other than NoPhysicalFile imports this asset's current source file into
            // the clone, with the same category and linking mode.
            if (cloneOptions != CloneOptions.NoPhysicalFile)
            {
                WebFileAssetImportController.PerformFileOperation_Import(clone, SourceFilePath, Category, _isDynamicallyLinked);
            }

            return clone;
        }

        /// <summary>
        /// Examples: category folder "docs" with no alternative gives "/media/files/docs";
        /// alternative "/downloads" gives "/downloads"; alternative "pdf" gives "/media/files/pdf".
        /// </summary>
        internal override string CalculateRelativeVirtualOutputFolderPath()
        {
            // With no alternative folder the output goes to /media/files/<category folder>. An
            // alternative folder starting with "/" is used as an absolute site path; otherwise it
            // is placed under /media/files; without a category, /media/files itself.
            return string.IsNullOrEmpty(AlternativeVirtualRelativeOutputFolder) ? ZlpPathHelper.CombineVirtual("/media/files", Category?.SourceFolderRelative ?? string.Empty) : AlternativeVirtualRelativeOutputFolder.StartsWith("/") ? AlternativeVirtualRelativeOutputFolder : ZlpPathHelper.CombineVirtual("/media/files", AlternativeVirtualRelativeOutputFolder);
        }
        /// <summary>
        /// Combines the folder with the visual file name, for example "/media/files/docs" and
        /// "a.pdf" give "/media/files/docs/a.pdf". The base Store writes this value to
        /// PrecalculatedRelativeOutputPath.
        /// </summary>
        protected override string CalculateRelativeVirtualOutputFilePath()
        {
            return ZlpPathHelper.CombineVirtual(CalculateRelativeVirtualOutputFolderPath(), IntelliVisualOutputFileName);
        }

        public override void Delete(StoreInformation storeInformation)
        {
            // On a read-only project the call does nothing and raises no error.
            if (!WebProject.IsReadOnly)
            {
                // This check comes before any dependency check or deletion, so a protected asset
                // is left fully intact.
                if (IsNotDeletable)
                {
                    throw new ApplicationException(Resources.Str_WebFileAsset_CannotDeleteTheFileBecauseItIsMarkedAsNotDeletable);
                }

                // A null storeInformation counts as a request to check dependencies, both before
                // and after the delete.
                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation);
                }

                base.Delete(storeInformation);

                // A linked asset's SourceFilePath is its import origin, so that file stays on
                // disk. Only files held in the media folder are removed.
                if (!IsDynamicallyLinked)
                {
                    ZlpSafeFileOperations.SafeDeleteFile(SourceFilePath.FullName);
                }

                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete, storeInformation);
                }
            }
        }

        #endregion

        #region Load, Store and Clone

        public override void Load(DataRow row)
        {
            base.Load(row);
            // The row supplies only the linking flag and the alternative folder. The not-deletable
            // flag and the origin path come through LoadValues instead.
            DBHelper.ReadField(out _isDynamicallyLinked, row["IsDynamicallyLinked"]);
            DBHelper.ReadField(out _alternativeVirtualRelativeOutputFolder, row["Value2"]);
        }

        protected override void Store(DataRow row, StoreInformation storeInformation)
        {
            base.Store(row, storeInformation);

            row["IsDynamicallyLinked"] = DBHelper.WriteField(IsDynamicallyLinked);
            row["Value2"] = DBHelper.WriteField(_alternativeVirtualRelativeOutputFolder);
        }

        #endregion

        #region XML

        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);

            // The element name must match the one StoreValues writes. If the element is missing,
            // both fields keep their current values.
            var node1 = root.SelectSingleNode("extendedImageProperties");
            if (node1 != null && node1.Attributes != null)
            {
                // Missing attributes fall back to false and to an empty string, which makes
                // FullImportOriginFilePath fall back to the last imported path.
                XmlHelper.ReadAttribute(out _isNotDeletable, node1.Attributes["isNotDeletable"], false);
                XmlHelper.ReadAttribute(out _fullImportOriginFilePath, node1.Attributes["sourceFilePathAbsolute"], string.Empty);
            }
        }

        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);

            if (root.OwnerDocument != null)
            {
                var node1 = root.OwnerDocument.CreateElement("extendedImageProperties");
                root.AppendChild(node1);
                // Convert.ToString on a bool writes "True" or "False".
                node1.SetAttribute("isNotDeletable", Convert.ToString(_isNotDeletable));
                node1.SetAttribute("sourceFilePathAbsolute", _fullImportOriginFilePath);
            }
        }

        /// <summary>
        /// CloneOptions.None is not NoPhysicalFile, so this overload always imports a copy of the
        /// physical file.
        /// </summary>
        public object Clone(StoreInformation storeInformation)
        {
            return Clone(CloneOptions.None, storeInformation);
        }

        #endregion
    }

    public class WebFileAssetCollection : List<WebFileAsset>
    {
    }

    /// <summary>
    /// The two collections are created once and exposed without setters, so every caller works on
    /// the same instances.
    /// </summary>
    public sealed class WebFileAssetUsageInformation
    {
        private readonly WebAttributeCollection _referencingAttributes = new WebAttributeCollection();
        private readonly WebPageItemCollection _referencingPageItems = new WebPageItemCollection();
        
        public WebPageItemCollection ReferencingPageItems
        {
            get { return _referencingPageItems; }
        }

        public WebAttributeCollection ReferencingAttributes
        {
            get { return _referencingAttributes; }
        }
    }
}
