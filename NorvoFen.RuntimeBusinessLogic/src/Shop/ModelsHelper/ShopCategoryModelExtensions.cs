/*
 * Extension methods that set up new shop categories and their per-language entries, and copy those
 * entries' texts into and out of a MultiLanguageTextGroup. GetLanguage finds an entry by
 * case-insensitive code or creates, initializes and appends one, so Initialize and
 * FromMultiLanguageText can both grow the Languages list. Category Initialize sets ParentId before
 * asking for the default-language entry, because the entry's Initialize names it by counting
 * siblings under that ParentId. Text group keys are the language model's property names, which is
 * what FromMultiLanguageText switches on.
 */
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.MultiLanguage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
    public static class ShopCategoryModelExtensions
    {
        public static ShopCategoryModel Initialize(this ShopCategoryModel model, ShopContext context, int parentId = 0)
        {
            model.IsActive = true;

            var siblings = new ShopCategoryController(context).GetChildCategories(parentId);
            // The next position is one past the highest sibling OrderPosition: siblings at 2 and 5
            // give 6.
            var lastPosition = siblings.Any() ? siblings.Max(m => m.OrderPosition) : 0;
            // If no sibling has a positive position, the count is used instead: three siblings all
            // at 0 give 2, so the new one gets 3, and no siblings give -1, so it gets 0.
            if (lastPosition <= 0)
                lastPosition = siblings.Length - 1;
            model.OrderPosition = lastPosition + 1;

            // With the default parentId of 0, the model's existing ParentId is left as it is.
            if (parentId > 0)
                model.ParentId = parentId;

            var legalEntity = new ShopLegalEntityController(context).GetDefaultEntity();
            model.GetLanguage(legalEntity.LanguageCode, context);

            return model;
        }

        public static ShopCategoryLanguageModel Initialize(this ShopCategoryLanguageModel model, ShopCategoryModel parentModel, ShopContext context)
        {
            var legalEntity = new ShopLegalEntityController(context).GetDefaultEntity();

            // Only the default-language entry gets a generated name, built from the category's
            // siblings under its ParentId (0 for a root). With four siblings the name ends in 5.
            if (model.LanguageCode.EqualsNoCase(legalEntity.LanguageCode))
            {
                var siblings = new ShopCategoryController(context).GetChildCategories(parentModel.ParentId ?? 0);
                model.Name = $"Kategorie {siblings.Length + 1}";
            }

            // A category without an Id yields 0 here, so the Category reference carries the link.
            model.CategoryId = parentModel.Id ?? 0;
            model.Category = parentModel;
            return model;
        }

        public static MultiLanguageTextGroup ToMultiLanguageText(this ShopCategoryModel model)
        {
            var textGroup = new MultiLanguageTextGroup();
            model.Languages?.ForEach(l =>
            {
                textGroup[nameof(ShopCategoryLanguageModel.Name)][l.LanguageCode].Text = l.Name;
                textGroup[nameof(ShopCategoryLanguageModel.ArticleListTemplate)][l.LanguageCode].Text = l.ArticleListTemplate;
                textGroup[nameof(ShopCategoryLanguageModel.ArticleDetailsTemplate)][l.LanguageCode].Text = l.ArticleDetailsTemplate;
                textGroup[nameof(ShopCategoryLanguageModel.Description)][l.LanguageCode].Text = l.Description;
                textGroup[nameof(ShopCategoryLanguageModel.SeoName)][l.LanguageCode].Text = l.SeoName;
                textGroup[nameof(ShopCategoryLanguageModel.SeoDescription)][l.LanguageCode].Text = l.SeoDescription;
            });
            return textGroup;
        }
        public static void FromMultiLanguageText(this ShopCategoryModel model, MultiLanguageTextGroup textGroup, ShopContext context)
        {
            textGroup.Texts.ForEach(text =>
            {
                text.Items.ForEach(item =>
                {
                    // This runs before the key is checked, so an item with an unknown key still
                    // adds a missing language entry before the exception is thrown.
                    var l = model.GetLanguage(item.LanguageCode, context);
                    switch (text.Key)
                    {
                        case nameof(ShopCategoryLanguageModel.Name):
                            l.Name = item.Text;
                            break;
                        case nameof(ShopCategoryLanguageModel.ArticleListTemplate):
                            l.ArticleListTemplate = item.Text;
                            break;
                        case nameof(ShopCategoryLanguageModel.ArticleDetailsTemplate):
                            l.ArticleDetailsTemplate = item.Text;
                            break;
                        case nameof(ShopCategoryLanguageModel.Description):
                            l.Description = item.Text;
                            break;
                        case nameof(ShopCategoryLanguageModel.SeoName):
                            l.SeoName = item.Text;
                            break;
                        case nameof(ShopCategoryLanguageModel.SeoDescription):
                            l.SeoDescription = item.Text;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(text.Key), text.Key, null);
                    }
                });
            });
        }

        public static ShopCategoryLanguageModel GetLanguage(this ShopCategoryModel model, string languageCode, ShopContext context)
        {
            // The match ignores case, and when several entries share a code the first one is
            // returned.
            var result = model.Languages?.FirstOrDefault(l => l.LanguageCode.EqualsNoCase(languageCode));

            if (result == null)
            {
                result = new ShopCategoryLanguageModel
                {
                    LanguageCode = languageCode,
                }.Initialize(model, context);
                model.Languages ??= new();
                model.Languages.Add(result);
            }

            return result;
        }
    }
}
