/*
 * A key/value pair used in the AdditionalInfos extension lists of the cumulated models.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedInfoValueApiModel
{
    public string Key { get; set; }
    public string Value { get; set; }
}
