/*
 * Holds one imported file asset: its naming and category data, and its content as either inline
 * bytes or an external file path.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

public sealed class FileAssetModel
{
    public string Name { get; set; }

    public string VisualOutputFileName { get; set; }

    public string CategoryName { get; set; }

    public int CategoryID { get; set; }

    public string ObjectID { get; set; }

    public int OrderPosition { get; set; }

    public AssetType Type { get; set; }

    public string UICategoryName { get; set; }

    public string Description { get; set; }

    public string AlternativeVirtualRelativeOutputFolder { get; set; }

    public string VisualPath { get; set; }

    public string FullImportOriginFilePath { get; set; }

    public string SourceFileName { get; set; }

    /// <summary>
    /// Used by ToFileAsset to find the category when no alternative category is supplied.
    /// </summary>
    public string RelativeSourceFolderPath { get; set; }

    /// <summary>
    /// ToFileAsset writes these bytes when they are non-empty and otherwise falls back to
    /// DataExternalFilePath.
    /// </summary>
    public byte[] Data { get; set; }

    public string DataExternalFilePath { get; set; }

    public IEnumerable<Tuple<string, string>> DynamicSettings { get; set; }
}
