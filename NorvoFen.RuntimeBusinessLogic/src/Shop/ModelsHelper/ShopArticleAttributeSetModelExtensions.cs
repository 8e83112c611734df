/*
 * Extension methods that give a new attribute set a numbered default name and wrap a set in its
 * list view model.
 */
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;

public static class ShopArticleAttributeSetModelExtensions
{
    public static ShopArticleAttributeSetModel Initialize(this ShopArticleAttributeSetModel model, ShopContext context)
    {
        var controller = new ShopArticleAttributeSetController(context);
        // Numbering counts all existing sets, e.g. 5 sets give "Attributsatz 6".
        var anzahl     = controller.CountAllArticleAttributeSets();
        model.Name =  $"Attributsatz {anzahl+1}";
        return model;
    }

    public static ShopArticleAttributeSetViewModel ToViewModel(this ShopArticleAttributeSetModel model, ShopContext context)
    {
        var viewModel = new ShopArticleAttributeSetViewModel
        {
            Model              = model,
            Name               = model.Name,
            FilterSearchString = model.Name ?? ""
        };
        return viewModel;
    }
}
