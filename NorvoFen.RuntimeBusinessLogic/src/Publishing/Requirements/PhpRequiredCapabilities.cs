/*
 * Collects the PHP requirements of every article style used in a web project, plus those from the
 * server-backend settings, and merges them into one combined requirement. The constructor runs
 * getAllUsedCaps once and then mergeCaps on its result. It keeps both the individual list and the
 * merged model.
 */
# nullable enable

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;

using System.Collections.Generic;
using System.Linq;
using Layouts.Styles.Articles;
using ServerBackend.Controllers;
using Webbing.Projects;
using Webbing.PublishingSettings;

public sealed class PhpRequiredCapabilities
{
    public PhpRequiredCapabilities(WebProject webProject)
    {
        PhpRequirementsModel[] caps = getAllUsedCaps(webProject);

        this.AllRequirements = caps;
        this.MergedRequirements = mergeCaps(caps);
    }

    public PhpRequirementsModel[] AllRequirements { get; }

    public PhpRequirementsModel MergedRequirements { get; }

    /// <summary>
    /// A version of 0.0 counts as undefined. The merge keeps the highest minimum and the lowest
    /// defined maximum. Example: minimums 7.4 and 8.0 with maximums 0.0, 8.2 and 8.1 give 8.0 and
    /// 8.1. Extensions and folders are unioned with duplicates removed.
    /// </summary>
    private static PhpRequirementsModel mergeCaps(ICollection<PhpRequirementsModel> caps)
    {
        if (caps is null || caps.Count <= 0)
        {
            // No requirements yields 0.0 for both versions and empty arrays.
            return new()
            {
                MinimumVersion = new(),
                MaximumVersion = new(),
                Extensions = [],
                FolderWritePermissions = [],
            };
        }

        var minVersion = new System.Version();
        var maxVersion = new System.Version();

        var extensions = new HashSet<string>();
        var folderWritePermissions = new HashSet<string>();

        foreach (PhpRequirementsModel cap in caps)
        {
            if (cap.MinimumVersion > minVersion)
            {
                minVersion = cap.MinimumVersion;
            }

            // A 0.0 maximum is skipped, and the first defined maximum is always taken because
            // maxVersion still holds 0.0 at that point.
            if (cap.MaximumVersion > new System.Version() && (maxVersion == new System.Version() || cap.MaximumVersion < maxVersion))
            {
                maxVersion = cap.MaximumVersion;
            }

            if (cap.Extensions is not null)
            {
                extensions.UnionWith(cap.Extensions);
            }

            if (cap.FolderWritePermissions is not null)
            {
                folderWritePermissions.UnionWith(cap.FolderWritePermissions);
            }
        }

        // The merged lists are empty arrays, never null, even when every input had null lists.
        return new()
        {
            MinimumVersion = minVersion,
            MaximumVersion = maxVersion,
            Extensions = extensions.Count <= 0 ? System.Array.Empty<string>() : [.. extensions],
            FolderWritePermissions = folderWritePermissions.Count <= 0 ? System.Array.Empty<string>() : [.. folderWritePermissions],
        };
    }

    private static PhpRequirementsModel[] getAllUsedCaps(WebProject webProject)
    {
        // Style names that resolve to no style, or to a style without PHP requirements, are
        // dropped.
        var result = webProject.StyleManager.GetAllUsedStyleNames().Select(
            styleName => webProject.StyleManager.GetArticleStyleByName(styleName))
            .Where(style => style?.PhpRequirements != null)
            .Select(style => style.PhpRequirements)
            .ToList();

        // The server-backend requirements, when present, are appended after those from the styles.
        var sbController = new ServerBackendSettingsController(webProject, webProject.Context.GlobalFolderEnvironment);
        var sbSettings = sbController.GetSettings();
        var sbPhpRequirements = sbSettings.PhpRequirements;
        if (sbPhpRequirements != null)
        {
            result.Add(sbPhpRequirements);
        }

        return [.. result];
    }
}
