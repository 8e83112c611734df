/*
 * Turns an imported AttributeModel into a WebAttribute owned by either a page or a project. The
 * two overloads copy the same fields. When the model carries field-style JSON, each loads it into
 * the new attribute's FieldStyle using the legacy in-memory adapter behavior.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModelExtensions;

internal static class AttributeModelExtensions
{
    /// <summary>
    /// Page-owned variant; apart from the owner passed to the constructor, it matches the project
    /// overload.
    /// </summary>
    public static WebAttribute ToAttribute(this AttributeModel model, WebPage page)
    {
        var attribute = new WebAttribute(page)
        {
            CategoryName = model.CategoryName,
            Entail = model.Entail,
            Name = model.Name,
            UIName = model.UIName,
            Value = model.Value,
        };
        // A null FieldStyleJson leaves the style as the constructor created it; if the attribute
        // has no FieldStyle object, the JSON is ignored because of the null-conditional call.
        if (model.FieldStyleJson is not null)
        {
            attribute.FieldStyle?.LoadFromJsonString(model.FieldStyleJson, LegacyInMemoryAdapterBehavior.Run);
        }
        return attribute;
    }

    /// <summary>
    /// Project-owned variant with the same field copy and style loading as the page overload.
    /// </summary>
    public static WebAttribute ToAttribute(this AttributeModel model, WebProject project)
    {
        var attribute = new WebAttribute(project)
        {
            CategoryName = model.CategoryName,
            Entail = model.Entail,
            Name = model.Name,
            UIName = model.UIName,
            Value = model.Value,
        };
        if (model.FieldStyleJson is not null)
        {
            attribute.FieldStyle?.LoadFromJsonString(model.FieldStyleJson, LegacyInMemoryAdapterBehavior.Run);
        }
        return attribute;
    }
}
