/*
 * Holds one imported image asset. It carries the common asset metadata and two separate image
 * versions, an original and a working copy.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

public sealed class ImageAssetModel
{
    public string Name { get; set; }

    public string ObjectID { get; set; }

    public int OrderPosition { get; set; }

    public AssetType Type { get; set; }

    public string CategoryName { get; set; }

    public int CategoryID { get; set; }

    public string UICategoryName { get; set; }

    #region ImageAssetValues

    public string Description { get; set; }

    public string VisualOutputFileNameContentCopy { get; set; }

    public string VisualOutputFileNameWorkingCopy { get; set; }

    /// <summary>
    /// Original version: inline bytes or an external file path, plus its file name and relative
    /// folder.
    /// </summary>
    public byte[] DataOriginal { get; set; }

    public string DataExternalFilePathOriginal { get; set; }

    public string FileNameOriginal { get; set; }

    public string RelativeFolderPathOriginal { get; set; }

    /// <summary>
    /// Working copy, described by the same four kinds of value as the original.
    /// </summary>
    public byte[] DataWorkingCopy { get; set; }

    public string DataExternalFilePathWorkingCopy { get; set; }

    public string FileNameWorkingCopy { get; set; }

    public string RelativeFolderPathWorkingCopy { get; set; }

    #endregion

    public IEnumerable<Tuple<string, string>> DynamicSettings { get; set; }
}
