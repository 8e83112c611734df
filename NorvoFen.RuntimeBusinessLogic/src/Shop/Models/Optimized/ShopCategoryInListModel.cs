/*
 * Plain category row for lists, with ChildrenCount and the language-dependent Name and
 * Description, plus an extension that fills Name from a full ShopCategoryModel.
 */
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;

public sealed class ShopCategoryInListModel
{
    public int Id { get; set; }

    public int ParentId { get; set; }

    public int OrderPosition { get; set; }

    public bool IsActive { get; set; }

    public string ImageOid { get; set; }

    public int ChildrenCount { get; set; }

    // Sprachabhängig

    public string Name { get; set; }

    public string Description { get; set; }
}

public static class ShopCategoryInListModelExtensions
{
    public static void CopyNameFrom(this ShopCategoryInListModel destination, ShopCategoryModel source, ShopContext context)
    {
        // Every call builds a controller and fetches the default legal entity; the name comes from
        // that entity's language, and Description is left unchanged.
        var defaultLegalEntity = new ShopLegalEntityController(context).GetDefaultEntity();
        var l = source.GetLanguage(defaultLegalEntity.LanguageCode, context);
        destination.Name = l.Name;
    }
}
