/*
 * Picks the item template for an article. It uses the style's default template name, or "Standard"
 * when the style has none, and matches it without regard to case against the template names known
 * for the article's style. If nothing matches, it takes the first listed template. With no
 * templates at all, the article's ItemTemplateName stays as it was.
 */
using System;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core
{
    public static class WebArticleExtensions
    {
        public static void SetDefaultItemTemplate(this WebArticle article)
        {
            var defaultItemTemplateName = article.GetStyle().DefaultItemTemplateName;
            if (String.IsNullOrEmpty(defaultItemTemplateName))
            {
                defaultItemTemplateName = "Standard";
            }
            // Template names are looked up for the article's StyleName through the project's
            // content provider.
            var itemTemplateNames = new ItemTemplateManager(article.WebProject.Context.GetContentProvider(article.WebProject)).GetItemTemplateNames(article.StyleName);
            var setOne = false;
            foreach (var itemTemplateName in itemTemplateNames)
            {
                if (itemTemplateName.InternalName.EqualsNoCase(defaultItemTemplateName))
                {
                    // The stored name keeps the template list's own casing, not the casing of the
                    // default name.
                    article.ItemTemplateName = itemTemplateName.InternalName;
                    setOne = true;
                    break;
                }
            }
            // Falls back to the first template only when no name matched, for example when the
            // default is "Standard" but the style offers only "Compact".
            if (!setOne && itemTemplateNames.Length > 0)
            {
                article.ItemTemplateName = itemTemplateNames[0].InternalName;
            }
        }
    }
}
