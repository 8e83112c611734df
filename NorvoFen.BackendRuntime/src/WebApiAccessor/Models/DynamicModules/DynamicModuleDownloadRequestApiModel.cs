/*
 * Requests one dynamic module by name, giving the version number string and date the client
 * already has, plus environment data and extra infos.
 */
using System;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.DynamicModules;

public sealed class DynamicModuleDownloadRequestApiModel
{
    public string ApiKey { get; set; }
    public string ModuleName { get; set; }
    public string HaveVersionNumber { get; set; }
    public DateTime HaveVersionDate { get; set; }
    public DynamicModuleEnvironmentInfoApiModel EnvironmentInfo { get; set; }
    public DynamicModuleInfoValueApiModel[] AdditionalInfos { get; set; }
}
