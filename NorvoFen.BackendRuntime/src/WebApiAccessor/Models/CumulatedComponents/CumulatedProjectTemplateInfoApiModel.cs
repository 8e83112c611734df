/*
 * Describes one project template the client holds, by ID, folder and version string. It has an
 * IsIncomplete flag and, like layouts, a UseOnlyWhileCheckingForNewProjectTemplates flag.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedProjectTemplateInfoApiModel
{
    public string ProjectTemplateID { get; set; }
    public string ProjectTemplateFolderName { get; set; }
    public string HaveProjectTemplateVersionNumber { get; set; }
    public bool IsIncomplete { get; set; }
    public bool UseOnlyWhileCheckingForNewProjectTemplates { get; set; }
    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
