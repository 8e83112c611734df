/*
 * Holds the inputs for creating a web project from a project template, together with callbacks for
 * upgrading, checking online state, building command URLs and finishing.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.ProjectTemplates.Core;
using NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;

public sealed class WebProjectCreateInformation2
{
    /// <summary>
    /// This defaults to true, so leaving it unset still requests a full build.
    /// </summary>
    public bool WantFullBuild { get; set; } = true;
    /// <summary>
    /// The caller supplies the upgrade step as a function, so this type only carries it and never
    /// performs it.
    /// </summary>
    public Func<UpgradeWithLinkedDllInformation, WebProjectUpgradePerformResult>? UpgradeWithLinkedDll { get; set; }

    public Func<bool>? IsOnlineChecker { get; set; }

    public IGlobalFolderEnvironment? GlobalFolderEnvironment { get; set; }

    public LoggingInfos? LoggingInfos { get; set; }

    public ProjectTemplate? ProjectTemplate { get; set; }

    public string? WebName { get; set; }

    public Action<WebProject>? FinishAction { get; set; }

    public Func<string, string>? GetOnlineCommandUrl { get; set; }
}
