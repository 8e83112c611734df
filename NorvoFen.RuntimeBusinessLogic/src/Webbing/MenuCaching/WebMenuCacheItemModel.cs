/*
 * Plain data snapshot of one page for the menu cache: its IDs, order position, type, visibility
 * flags, name and active date range. Children holds the child snapshots and stays null for leaf
 * pages built by WebMenuCacheFullStructureBuilder.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.MenuCaching;

public sealed class WebMenuCacheItemModel
{
    public int ID { get; set; }

    public int ParentID { get; set; }

    public int ProjectFolderID { get; set; }

    public int OrderPosition { get; set; }

    public PageType Type { get; set; }

    public bool IsActive { get; set; }

    public bool IsVisible { get; set; }

    public bool HideInTree { get; set; }

    public bool HasUrl { get; set; }

    public string Name { get; set; }

    public DateTime ActiveBegin { get; set; }

    public DateTime ActiveEnd { get; set; }

    public WebMenuCacheItemModel[] Children { get; set; }
}
