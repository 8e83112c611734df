using System;
using System.Data;
using System.IO;

using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using Ralvenor.VoyagerLibrary.Common;

using System.Xml;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Tools.Text;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;

/// <summary>
/// Basis für eine Web-Datei in der Struktur der WebProject.
/// 
/// Enthält die Angaben zur Quelldatei, zum letzten Import und zum Ausgabenamen.
/// </summary>
public abstract class WebFileAssetBase : WebAsset
{

    #region Members

    /// <summary>
    /// -1 marks "not yet computed", because 0 is a valid result for missing files.
    /// </summary>
    private int _fileSize = -1; // Länge der Datei; set to an invalid value to say: file not processed yet.

    private DateTime _fileDate;

    private bool? _fileExists;

    private string _lastImportedFilePath;

    private DateTime _lastImportedDate;

    private long _lastImportedFileSize;

    private string _sourceFileName;

    private string _visualOutputFileName;

    #endregion

    /// <summary>
    /// Erzeugt ein neues WebFileAsset.
    /// </summary>
    /// <param name="project">WebProject, welches das erzeugte WebFileAsset enthält.</param>
    protected WebFileAssetBase(WebProject project)
        : base(AssetType.File, project)
    {

    }


    /// <summary>
    /// the complete, absolute path in the file system to the source file.
    /// </summary>
    public abstract FileInfo SourceFilePath { get; }

    /// <summary>
    /// Calculates the relative virtual output folder path.
    /// </summary>
    internal abstract string CalculateRelativeVirtualOutputFolderPath();

    /// <summary>
    /// Calculates the relative virtual output file path.
    /// </summary>
    public abstract string CalculateRelativeVirtualOutputFilePath();

    /// <summary>
    /// Gets or sets the source file name.
    /// </summary>
    public string SourceFileName
    {
        get { return _sourceFileName; }
        set { _sourceFileName = value; }
    }

    /// <summary>
    /// the complete file path we imported last as seen from the file system.
    /// Note: if a DB backup is imported from another machine, this might be wrong.
    /// </summary>
    public FileInfo LastImportedFilePath
    {
        get
        {
            CheckReadRawValuesXml();
            // Null if no path was ever imported.
            return string.IsNullOrEmpty(_lastImportedFilePath) ? null : new FileInfo(_lastImportedFilePath);
        }
        protected internal set
        {
            CheckReadRawValuesXml();
            _lastImportedFilePath = value.FullName;
        }
    }

    /// <summary>
    /// date when the file was imported last
    /// </summary>
    public DateTime LastImportedDate
    {
        get
        {
            CheckReadRawValuesXml();
            return _lastImportedDate;
        }
        protected internal set
        {
            CheckReadRawValuesXml();
            _lastImportedDate = value;
        }
    }

    /// <summary>
    /// the file size we read over during the last import
    /// </summary>
    public long LastImportedFileSize
    {
        get
        {
            CheckReadRawValuesXml();
            return _lastImportedFileSize;
        }
        protected internal set
        {
            CheckReadRawValuesXml();
            _lastImportedFileSize = value;
        }
    }


    /// <summary>
    /// Gets or sets the name used during visual rendering.
    /// Falls back to <see cref="SourceFileName"/> if no name was set.
    /// </summary>
    public string VisualOutputFileName
    {
        get
        {
            if (string.IsNullOrEmpty(_visualOutputFileName))
            {
                // The fallback is stored, so a later change to SourceFileName does not alter an
                // already-read output name.
                _visualOutputFileName = SourceFileName;
            }

            return _visualOutputFileName;
        }
        set
        {
            _visualOutputFileName = value;
        }
    }

    /// <summary>
    /// File size in bytes.
    /// If file is not found, 0 will be returned.
    /// </summary>
    public int FileSize
    {
        get
        {
            if (this._fileSize == -1)
            {
                if (FileExists)
                {
                    // Cast to int, so sizes above about 2 GB overflow.
                    this._fileSize = (int)SourceFilePath.Length;
                }
                else
                {
                    this._fileSize = 0;
                }
            }
            return _fileSize;
        }
    }

    /// <summary>
    /// formatted (human-readable) file size
    /// </summary>
    public string PrintableFileSize
    {
        get
        {
            if (!FileExists)
            {
                return string.Empty;
            }

            return FileSize.FormatFileSize();
        }
    }

    /// <summary>
    /// modification date of the file as seen in the file system
    /// </summary>
    public DateTime FileChangeDate
    {
        get
        {
            // MinValue means "not computed". A missing file stays MinValue and is probed again on
            // every access.
            if (this._fileDate <= DateTime.MinValue)
            {
                this._fileDate = (FileExists ? SourceFilePath.LastWriteTime : DateTime.MinValue);
            }
            return _fileDate;
        }
    }

    /// <summary>
    /// Formatted (human-readable) change date of the file as seen in the file system
    /// </summary>
    public string FormattedFileChangeDate
    {
        get
        {
            DateTime value = FileChangeDate;
            return value > DateTime.MinValue ? value.ToString("g") : string.Empty;
        }
    }

    /// <summary>
    /// Defines whether the source file exists in the file system.
    /// </summary>
    public bool FileExists
    {
        get
        {
            if (this._fileExists == null)
            {
                FileInfo fileInfo = SourceFilePath;

                // Cached after the first probe. Call Refresh after the file changes on disk.
                this._fileExists = fileInfo != null && fileInfo.Exists;
            }

            return _fileExists.Value;
        }
    }

    public string FileExtension
    {
        get
        {
            string filename = SourceFileName;

            return !string.IsNullOrEmpty(filename)
                       ? ZspPathHelper.SplitPath(filename).Extension
                       : string.Empty;
        }
    }


    public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
    {
        base.CopyFrom(source, storeInformation);
        if (!ReferenceEquals(source, this))
        {
            if (source is WebFileAssetBase s)
            {
                this._lastImportedFilePath = s._lastImportedFilePath;
                this._lastImportedDate = s._lastImportedDate;
                this._lastImportedFileSize = s._lastImportedFileSize;
                this._visualOutputFileName = s._visualOutputFileName;
                this._sourceFileName = s._sourceFileName;
                // Cached file facts are copied too, so the copy reports the source's size, date
                // and existence until Refresh.
                this._fileSize = s._fileSize;
                this._fileDate = s._fileDate;
                this._fileExists = s._fileExists;
            }
        }
    }

    /// <summary>
    /// Forces a reset of the auto-guessed file-concerning properties.
    /// </summary>
    public void Refresh()
    {
        // Resets all three caches to their "not computed" markers.
        this._fileSize = -1;
        this._fileDate = DateTime.MinValue;
        this._fileExists = null;
    }


    #region Override ZpNamedObject Methods

    public override void LoadValues(XmlNode root)
    {
        base.LoadValues(root);

        XmlNode nodeBase = root.SelectSingleNode("base");
        if (nodeBase?.Attributes != null)
        {
            XmlHelper.ReadAttribute(out _lastImportedFilePath, nodeBase.Attributes["lastImportedFilepath"]);
            XmlHelper.ReadAttribute(out _lastImportedFileSize, nodeBase.Attributes["lastImportedFileSize"]);
            XmlHelper.ReadAttribute(out _lastImportedDate, nodeBase.Attributes["lastImportedDate"]);
        }
    }

    public override void StoreValues(XmlElement root)
    {
        base.StoreValues(root);

        if (root.OwnerDocument != null)
        {
            XmlElement nodeBase = root.OwnerDocument.CreateElement("base");
            root.AppendChild(nodeBase);

            XmlHelper.WriteAttribute(nodeBase, "lastImportedFilepath", _lastImportedFilePath);
            // The date is written as ticks; LoadValues must read it back in the same form.
            XmlHelper.WriteAttribute(nodeBase, "lastImportedDate", _lastImportedDate.Ticks);
            XmlHelper.WriteAttribute(nodeBase, "lastImportedFileSize", _lastImportedFileSize);
        }
    }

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

        // Stores the computed output path with the row, so subclasses' folder logic must work at
        // store time.
        row["PrecalculatedRelativeOutputPath"] = DBHelper.WriteField(this.CalculateRelativeVirtualOutputFilePath());
    }

    #endregion
}
