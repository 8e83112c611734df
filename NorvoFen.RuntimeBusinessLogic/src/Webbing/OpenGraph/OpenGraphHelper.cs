/*
 * Reads and writes the Open Graph title, description and image object ID, stored as the attributes
 * og_title, og_description and og_image. It works either project-wide through global attributes,
 * or per page through page attributes. GetValues fills an OpenGraphValuesModel, and SetValues
 * writes one back through the attribute manager's IfModified setters. The project-level and
 * page-level overloads use the same three names, so a page value and the global value are kept
 * apart only by where they are stored.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.OpenGraph;

public sealed class OpenGraphHelper
{
    private Webbing.Projects.WebProject project;


    public OpenGraphHelper(Webbing.Projects.WebProject project)
    {
        this.project = project;
    }


    public OpenGraphValuesModel GetValues()
    {
        var attributeManager = this.project.AttributeManager;
        // Missing global values default to an empty string. OwnsImage is always true at project
        // level.
        return new OpenGraphValuesModel
               {
                   Title       = attributeManager.GetGlobalAttribute("og_title"      , string.Empty, true, true, false),
                   Description = attributeManager.GetGlobalAttribute("og_description", string.Empty, true, true, false),
                   ImageOid    = attributeManager.GetGlobalAttribute("og_image"      , string.Empty, true, true, false),
                   OwnsImage   = true
               };
    }


    public OpenGraphValuesModel GetValues(Webbing.Pages.WebPage page)
    {
        var attributeManager = this.project.AttributeManager;
        // Page values are looked up with AttributeSearchMode.SearchInheritance, so the attribute
        // found may belong to a page other than this one. A null page gives null values and
        // OwnsImage false.
        var values = new OpenGraphValuesModel
                     {
                         Title       = page == null ? null : attributeManager.GetAttributeByName(page, "og_title"      , AttributeSearchMode.SearchInheritance)?.Value,
                         Description = page == null ? null : attributeManager.GetAttributeByName(page, "og_description", AttributeSearchMode.SearchInheritance)?.Value,
                     };

        var valuesImage      = page == null ? null : attributeManager.GetAttributeByName(page, "og_image", AttributeSearchMode.SearchInheritance);
        values.ImageOid      = valuesImage?.Value;
        // OwnsImage is true only when the og_image attribute that was found has a PageID equal to
        // this page's ID. An image picked up through inheritance therefore gives false.
        values.OwnsImage     = valuesImage != null && valuesImage.PageID == page?.ID;

        return values;
    }
    
    
    public void SetValues(OpenGraphValuesModel values)
    {
        var attributeManager = this.project.AttributeManager;
        attributeManager.SetGlobalAttributeIfModified("og_title"      , values.Title);
        attributeManager.SetGlobalAttributeIfModified("og_description", values.Description);
        // A null or empty image ID is stored as an empty string, while a null title or description
        // is passed on as it is.
        attributeManager.SetGlobalAttributeIfModified("og_image"      , string.IsNullOrEmpty(values.ImageOid) ? string.Empty : values.ImageOid);
    }
    
    
    /// <summary>
    /// Writes the three values to the given page's own attributes. OwnsImage is not stored.
    /// </summary>
    public void SetValues(OpenGraphValuesModel values, Webbing.Pages.WebPage page)
    {
        var attributeManager = this.project.AttributeManager;
        attributeManager.SetPageAttributeIfModified(page, "og_title"      , values.Title      );
        attributeManager.SetPageAttributeIfModified(page, "og_description", values.Description);
        attributeManager.SetPageAttributeIfModified(page, "og_image"      , string.IsNullOrEmpty(values.ImageOid) ? string.Empty : values.ImageOid);
    }
}
