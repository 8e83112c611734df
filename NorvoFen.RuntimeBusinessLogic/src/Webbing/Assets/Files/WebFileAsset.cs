using System;
using System.Data;
using System.IO;

using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;

using Ralvenor.VoyagerLibrary.Common;

using System.Xml;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using ZetaShortPaths;
using Resources = NorvoFen.RuntimeBusinessLogic.Properties.Resources;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;

/// <summary>
/// Eine Web-Datei in der Struktur der WebProject.
/// 
/// Diese Datei enthält alle zusätzlichen Daten für einen Dateiverwendungsfall.
/// </summary>
public sealed class WebFileAsset : WebFileAssetBase
{

    #region Members

    private string _alternativeVirtualRelativeOutputFolder;

    private string _fullImportOriginFilePath;


    // NEVER access that member directly: use property!
    private bool _isNotDeletable;

    #endregion

    #region Constructors and Initializers

    /// <summary>
    /// Erzeugt ein neues WebFileAsset.
    /// </summary>
    /// <param name="project">WebProject, welches das erzeugte WebFileAsset enthält.</param>
    public WebFileAsset(WebProject project)
        : base(project)
    {
    }

    #endregion

    /// <summary>
    /// the complete, absolute path in the file system to the source file.
    /// </summary>
    public override FileInfo SourceFilePath
    {
        get
        {
            // Files in a category without a relative folder, or with no category, live directly in
            // the media files folder.
            if (string.IsNullOrEmpty(this.Category?.SourceFolderRelative))
            {
                return WebProject.SettingsGeneral.MediaFilesFolder.CombineFile(SourceFileName);
            }

            return WebProject.SettingsGeneral.MediaFilesFolder.CombineFile(Category.SourceFolderRelative, this.SourceFileName);
        }
    }

    public string AlternativeVirtualRelativeOutputFolder
    {
        get => _alternativeVirtualRelativeOutputFolder;
        set => _alternativeVirtualRelativeOutputFolder = value;
    }

    /// <summary>
    /// Gets or sets whether this file must <b>not</b> be deletable over UI.
    /// </summary>
    public bool IsNotDeletable
    {
        get
        {
            // Each access first makes sure the raw values XML was parsed, so the field is not read
            // before LoadValues fills it.
            CheckReadRawValuesXml();
            return _isNotDeletable;
        }
        set
        {
            CheckReadRawValuesXml();
            _isNotDeletable = value;
        }
    }

    /// <summary>
    /// Gets or sets the file the user uploaded. Falls back to the last imported file path.
    /// </summary>
    public FileInfo FullImportOriginFilePath
    {
        get
        {
            CheckReadRawValuesXml();
            // An empty stored path counts as unset and falls back to LastImportedFilePath.
            if (!string.IsNullOrEmpty(_fullImportOriginFilePath))
            {
                return new FileInfo(_fullImportOriginFilePath);
            }

            return LastImportedFilePath;
        }
        set
        {
            CheckReadRawValuesXml();
            // Setting null stores null, which the getter treats like empty.
            _fullImportOriginFilePath = value?.FullName;
        }
    }


    /// <summary>
    /// Gets the output file name of the file asset.
    /// </summary>
    public string IntelliVisualOutputFileName => VisualOutputFileName;

    /// <summary>
    /// Gets path on the fs from the root folder to the source file
    /// </summary>
    public string VisualPath
    {
        get
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            string result = Category?.SourceFolderRelative?.Trim('/');
            // Trimming slashes turns "/photos/" into "photos"; a category of just "/" becomes
            // empty and shows the root folder name.
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            else
            {
                return Resources.Str_WebFileAsset_RootFolder;
            }
        }
    }

    public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
    {
        base.CopyFrom(source, storeInformation);
        if (!ReferenceEquals(source, this))
        {
            if (source is WebFileAsset s)
            {
                // Fields are copied directly, skipping the raw-values check in the properties.
                _isNotDeletable = s._isNotDeletable;
                _fullImportOriginFilePath = s._fullImportOriginFilePath;
                _alternativeVirtualRelativeOutputFolder = s._alternativeVirtualRelativeOutputFolder;
            }
        }
    }

    /// <summary>
    /// Create a deep copy.
    /// </summary>
    /// <param name="cloneOptions">defines, to which extend the source should appear in the resulting asset</param>
    /// <param name="storeInformation">if not set (<c>null</c>), automatic IDs caclulution is used.</param>
    /// <param name="destinationWebProject">defines the destination web project of the clone</param>
    public WebFileAsset Clone(CloneOptions cloneOptions, StoreInformation storeInformation, WebProject destinationWebProject)
    {
        WebFileAsset result = new WebFileAsset(destinationWebProject);
        WebFileAssetImportController.CloneInto(result, this, cloneOptions, storeInformation);
        return result;
    }

    /// <summary>
    /// Gets whether the enabled it to calculate an alternative virtual output folder (for export rendering).
    /// </summary>
    public bool HasAlternativeVirtualRelativeOutputFolder => !string.IsNullOrEmpty(this.AlternativeVirtualRelativeOutputFolder);

    internal override string CalculateRelativeVirtualOutputFolderPath()
    {
        if (!string.IsNullOrEmpty(this.AlternativeVirtualRelativeOutputFolder))
        {
            // A value starting with "/" is taken as an absolute virtual folder. Otherwise it is
            // placed under "/media/files", so "docs" gives "/media/files/docs".
            if (this.AlternativeVirtualRelativeOutputFolder.StartsWith("/"))
            {
                return this.AlternativeVirtualRelativeOutputFolder;
            }
            else
            {
                return ZspPathHelper.CombineVirtual("/media/files", this.AlternativeVirtualRelativeOutputFolder);
            }
        }
        else
        {
            // Without an alternative folder and without a category, the media files root is used.
            return ZspPathHelper.CombineVirtual("/media/files", this.Category?.SourceFolderRelative ?? string.Empty);
        }
    }

    /// <summary>
    /// Calculates the relative output file path for this web file asset.
    /// </summary>
    public override string CalculateRelativeVirtualOutputFilePath() => ZspPathHelper.CombineVirtual(this.CalculateRelativeVirtualOutputFolderPath(), this.IntelliVisualOutputFileName);

    #region Override ZpObjectBase Methods

    public override void Delete(StoreInformation storeInformation)
    {
        // In a read-only project, Delete silently does nothing rather than throwing.
        if (this.WebProject.ReadOnlyMode != ReadOnlyMode.Writable)
        {
            return;
        }

        if (IsNotDeletable)
        {
            throw new ApplicationException(Resources.FileProtected);
        }

        // A null storeInformation means dependencies are always checked before and after.
        if (storeInformation == null || storeInformation.MustCheckDependencies)
        {
            WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation);
        }

        base.Delete(storeInformation);

        // The disk file is removed only after the base delete, so a failing base delete leaves the
        // file in place.
        ZspSafeFileOperations.SafeDeleteFile(SourceFilePath.FullName);

        if (storeInformation == null || storeInformation.MustCheckDependencies)
        {
            WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete, storeInformation);
        }
    }

    public override void Load(DataRow row)
    {
        base.Load(row);

        DBHelper.ReadField(out _alternativeVirtualRelativeOutputFolder, row["Value2"]);
    }

    protected override void Store(DataRow row, StoreInformation storeInformation)
    {
        base.Store(row, storeInformation);

        row["Value2"] = DBHelper.WriteField(_alternativeVirtualRelativeOutputFolder);
    }

    #endregion

    #region Override ZpNamedObject

    public override void LoadValues(XmlNode root)
    {
        base.LoadValues(root);

        XmlNode nodeExImgProps = root.SelectSingleNode("extendedImageProperties");
        if (nodeExImgProps?.Attributes != null)
        {
            // Missing attributes default to not protected and an empty origin path.
            XmlHelper.ReadAttribute(out _isNotDeletable, nodeExImgProps.Attributes["isNotDeletable"], false);
            XmlHelper.ReadAttribute(out _fullImportOriginFilePath, nodeExImgProps.Attributes["sourceFilePathAbsolute"], string.Empty);
        }
    }

    /// <summary>
    /// Speichert die im Objekt enthaltenen Daten in eine XML-Ausgabe
    /// </summary>
    /// <param name="root">XML-Element, in das die Daten geschrieben werden sollen.</param>
    public override void StoreValues(XmlElement root)
    {
        base.StoreValues(root);

        if (root.OwnerDocument != null)
        {
            XmlElement nodeExImgProps = root.OwnerDocument.CreateElement("extendedImageProperties");
            root.AppendChild(nodeExImgProps);

            nodeExImgProps.SetAttribute("isNotDeletable", Convert.ToString(_isNotDeletable));
            // The origin path is written as is, even when empty.
            nodeExImgProps.SetAttribute("sourceFilePathAbsolute", _fullImportOriginFilePath);
        }
    }
    #endregion
}
