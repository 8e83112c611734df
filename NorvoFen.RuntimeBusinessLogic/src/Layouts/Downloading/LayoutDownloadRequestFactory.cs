/*
 * Builds a download request to the online layout library for one given layout only. The request
 * describes the layout by folder name, current version text and incompleteness, and carries the
 * caller's environment info.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;

public static class LayoutDownloadRequestFactory
{
    public static OnlineLayoutLibraryDownloadLayoutInformation Create(Layout layout, SafeApplicationEnvironmentInformation environmentInfo)
    {
        ArgumentNullException.ThrowIfNull(layout);
        ArgumentNullException.ThrowIfNull(environmentInfo);

        var info = new OnlineLayoutLibraryDownloadLayoutInformation();

        info.EnvironmentInfo = environmentInfo;
        info.DownloadOnlyRequestedLayouts = true;
        info.LayoutInfos = [ new OnlineLayoutLibrarySingleLayoutInfo
        {
            LayoutFolderName = layout.BaseFolderPath.Name,
            HaveLayoutVersionNumber = layout.Configuration.Version.ToString(),
            IsIncomplete = IncompleteLayoutHelper.IsLayoutIncomplete(layout)
        } ];

        return info;
    }
}
