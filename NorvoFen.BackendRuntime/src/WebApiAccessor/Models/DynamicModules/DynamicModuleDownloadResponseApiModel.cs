/*
 * The reply for one dynamic module: an up-to-date flag, the content file name and its size as a
 * long, content as inline bytes or a download URL, and the current version number and date.
 */
using System;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.DynamicModules;

public sealed class DynamicModuleDownloadResponseApiModel
{
    public bool YourVersionIsUpToDate { get; set; }
    public string ModuleName { get; set; }
    public string ContentFileName { get; set; }
    public long ContentFileSize { get; set; }
    public byte[] ContentBytes { get; set; }
    public string DirectDownloadFromUrl { get; set; }
    public string IsVersionNumber { get; set; }
    public DateTime IsVersionDate { get; set; }
    public DynamicModuleInfoValueApiModel[] AdditionalInfos { get; set; }
}
