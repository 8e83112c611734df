/*
 * Shared base for file assets. It keeps the source file name, the output file name and the last
 * imported path. Existence, size and change date are read lazily from SourceFilePath, which
 * derived classes supply, and then cached behind sentinel values: null, -1 and DateTime.MinValue.
 * Refresh puts those sentinels back so the next read touches the disk again. The names go to the
 * "OutputFileName" and "Value" row columns and the last imported path to a "base" XML element.
 * Store also writes the derived class's output path into the row.
 */
using System;
using System.Xml;
using System.Data;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files
{
    public abstract class WebFileAssetBase : WebAsset
    {
        /// <summary>
        /// Derived classes decide where the file lives on disk and where it is published. The base
        /// uses these for the file info and for Store.
        /// </summary>
        public abstract ZlpFileInfo SourceFilePath { get; }
        internal abstract string CalculateRelativeVirtualOutputFolderPath();
        protected abstract string CalculateRelativeVirtualOutputFilePath();

        private DateTime _fileDate;
        /// <summary>
        /// -1 means the size has not been read yet. A missing file caches 0.
        /// </summary>
        private int _fileSize = -1;
        /// <summary>
        /// null means existence has not been checked since construction or the last Refresh.
        /// </summary>
        private bool? _fileExists;

        private string _lastImportedFilePath;
        private string _sourceFileName;
        private string _visualOutputFileName;

        protected WebFileAssetBase(WebProject webProject) : base(AssetType.File, webProject)
        {
        }

        public string SourceFileName
        {
            get { return _sourceFileName; }
            set { _sourceFileName = value; }
        }
        public ZlpFileInfo LastImportedFilePath
        {
            get
            {
                CheckReadRawValuesXml();
                // An empty stored path yields null rather than a file info object.
                return string.IsNullOrEmpty(_lastImportedFilePath) ? null : new ZlpFileInfo(_lastImportedFilePath);
            }
            protected internal set
            {
                CheckReadRawValuesXml();
                // Only the full path string is stored.
                _lastImportedFilePath = value.FullName;
            }
        }
        public string VisualOutputFileName
        {
            get
            {
                // The fallback is written into the field, so after this getter has run Store
                // persists SourceFileName as the output name. Later changes to SourceFileName then
                // no longer show here.
                if (string.IsNullOrEmpty(_visualOutputFileName))
                {
                    _visualOutputFileName = SourceFileName;
                }
                return _visualOutputFileName;
            }
            set { _visualOutputFileName = value; }
        }

        public int FileSize
        {
            get
            {
                // The result is cached until Refresh. A file that appears later still reports 0
                // until then.
                if (_fileSize == -1)
                {
                    if (FileExists)
                    {
                        _fileSize = (int)SourceFilePath.Length;
                    }
                    else
                    {
                        _fileSize = 0;
                    }
                }
                return _fileSize;
            }
        }

        public string PrintableFileSize
        {
            get
            {
                // A missing file gives an empty string rather than a formatted zero size.
                if (!FileExists)
                    return string.Empty;
                return StringHelper.FormatFileSize(FileSize, null);
            }
        }
        public DateTime FileChangeDate
        {
            get
            {
                // DateTime.MinValue marks "not read". A missing file stores MinValue again, so the
                // next call repeats the check, although FileExists itself stays cached.
                if (_fileDate <= DateTime.MinValue)
                {
                    _fileDate = FileExists ? SourceFilePath.LastWriteTime : DateTime.MinValue;
                }
                return _fileDate;
            }
        }

        public string FormattedFileChangeDate
        {
            get
            {
                var fileDate = FileChangeDate;
                // "g" is the culture's short date plus short time. A missing file shows as an
                // empty string.
                return fileDate > DateTime.MinValue ? fileDate.ToString("g") : string.Empty;
            }
        }
        public bool FileExists
        {
            get
            {
                if (!_fileExists.HasValue)
                {
                    var fileInfo = SourceFilePath;
                    // A null SourceFilePath counts as "does not exist", and that result is cached
                    // too.
                    _fileExists = fileInfo != null && fileInfo.Exists;
                }
                return _fileExists.Value;
            }
        }
        public string FileExtension
        {
            get
            {
                var sourceFileName = SourceFileName;
                return string.IsNullOrEmpty(sourceFileName) ? string.Empty : ZlpPathHelper.SplitPath(sourceFileName).Extension;
            }
        }

        /// <summary>
        /// The cached size, date and existence are copied as well. The copy reports the source
        /// asset's file values until Refresh is called on it.
        /// </summary>
        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
        {
            base.CopyFrom(source, storeInformation);

            if (source != this)
            {
                var asset = source as WebFileAssetBase;
                if (asset != null)
                {
                    _lastImportedFilePath = asset._lastImportedFilePath;
                    _visualOutputFileName = asset._visualOutputFileName;
                    _sourceFileName = asset._sourceFileName;
                    _fileSize = asset._fileSize;
                    _fileDate = asset._fileDate;
                    _fileExists = asset._fileExists;
                }
            }
        }

        /// <summary>
        /// Call after the file on disk changes. The next read of FileSize, FileChangeDate or
        /// FileExists goes back to SourceFilePath.
        /// </summary>
        public void Refresh()
        {
            _fileSize = -1;
            _fileDate = DateTime.MinValue;
            _fileExists = null;
        }

        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);

            var baseNode = root.SelectSingleNode("base");
            if (baseNode != null && baseNode.Attributes != null)
            {
                // The attribute name, with its lower-case "p", must match the one StoreValues
                // writes.
                XmlHelper.ReadAttribute(out _lastImportedFilePath, baseNode.Attributes["lastImportedFilepath"]);
            }
        }
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);

            if (root.OwnerDocument != null)
            {
                var baseNode = root.OwnerDocument.CreateElement("base");
                root.AppendChild(baseNode);
                baseNode.SetAttribute("lastImportedFilepath", _lastImportedFilePath);
            }
        }

        #region Load, Store and Clone

        public override void Load(DataRow row)
        {
            base.Load(row);
            DBHelper.ReadField(out _visualOutputFileName, row["OutputFileName"]);
            DBHelper.ReadField(out _sourceFileName, row["Value"]);
        }

        protected override void Store(DataRow row, StoreInformation storeInformation)
        {
            base.Store(row, storeInformation);

            row["OutputFileName"] = DBHelper.WriteField(_visualOutputFileName);
            row["Value"] = DBHelper.WriteField(_sourceFileName);
            // Computed at the moment of storing, so the saved path reflects the category,
            // alternative folder and output name as they are at that time.
            row["PrecalculatedRelativeOutputPath"] = DBHelper.WriteField(CalculateRelativeVirtualOutputFilePath());
        }

        #endregion
    }
}
