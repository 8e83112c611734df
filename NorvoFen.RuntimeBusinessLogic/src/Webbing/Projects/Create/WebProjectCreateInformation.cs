/*
 * Holds the choices for creating a web project from a layout, a variant and a branch content file,
 * along with the web name and two option flags.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Branches;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;

public class WebProjectCreateInformation
{
    /// <summary>
    /// This is a delegate, so the online check runs each time it is invoked, not when the object is
    /// filled in.
    /// </summary>
    public Func<bool>? IsOnlineChecker { get; set; }

    public IGlobalFolderEnvironment? GlobalFolderEnvironment { get; set; }

    public Layout? Layout { get; set; }

    public LayoutVariant? Variant { get; set; }

    public BranchContentFile? Branch { get; set; }

    public string? WebName { get; set; }

    public bool UseNewImportAsTemplate { get; set; }
    public bool AllowLayoutAndVariantFromWebProject { get; set; }
}
