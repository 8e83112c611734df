/*
 * Holds one node of a folder browse result: a display name, a path, whether the server reported
 * child folders, and the child nodes. The child nodes can be empty even when HasChildFolders is
 * true.
 */
using System;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.FolderBrowsing;

[DebuggerDisplay("{FolderName} => {FolderPath}, {childCount} children: {HasChildFolders}")]
public sealed class FolderBrowseResultItem
{
    public string FolderName { get; internal set; } = string.Empty;

    public string FolderPath { get; internal set; } = string.Empty;

    public FolderBrowseResultItem[] ChildItems { get; set; } = Array.Empty<FolderBrowseResultItem>();

    public FolderBrowseResultItem()
    {
        // Nothing here
    }

    /// <summary>
    /// Null arguments become an empty string or an empty array, so none of these properties is null
    /// after this constructor.
    /// </summary>
    public FolderBrowseResultItem(string folderName, string folderPath, bool hasChildFolders, params FolderBrowseResultItem[] childItems)
    {
        FolderName = folderName ?? string.Empty;
        FolderPath = folderPath ?? string.Empty;
        HasChildFolders = hasChildFolders;
        ChildItems = childItems ?? Array.Empty<FolderBrowseResultItem>();
    }

    public bool HasChildFolders { get; internal set; }

    private int childCount => ChildItems?.Length ?? 0;
}
