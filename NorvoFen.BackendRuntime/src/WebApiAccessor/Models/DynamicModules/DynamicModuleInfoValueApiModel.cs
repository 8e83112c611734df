/*
 * A key/value pair that fills the AdditionalInfos lists of the dynamic module models.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.DynamicModules;

public sealed class DynamicModuleInfoValueApiModel
{
    public string Key { get; set; }
    public string Value { get; set; }
}
