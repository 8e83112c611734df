/*
 * Holds one imported page or project attribute, with its field style as an optional JSON string.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

internal sealed class AttributeModel
{
    public string CategoryName { get; set; }

    public bool Entail { get; set; }

    public string Name { get; set; }

    public string UIName { get; set; }

    public string Value { get; set; }

    /// <summary>
    /// When null, ToAttribute skips loading any field style.
    /// </summary>
    public string FieldStyleJson { get; set; }
}
