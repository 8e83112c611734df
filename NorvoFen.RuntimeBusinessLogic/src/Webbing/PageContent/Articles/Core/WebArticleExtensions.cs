/*
 * Chooses an item template for an article from the templates available for its style name,
 * preferring the style's default template name.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;

public static class WebArticleExtensions
{
    public static void SetDefaultItemTemplate(this WebArticle article)
    {
        var style = article.GetStyle();
        var defaultItemTemplateName = style?.DefaultItemTemplateName;
        // With no style or no default name configured, "Standard" is tried.
        if (string.IsNullOrEmpty(defaultItemTemplateName))
            defaultItemTemplateName = "Standard";
        ItemTemplateManager pageTemplateManager = new(article.WebProject.Context.GetContentProvider(article.WebProject));

        var availableItemTemplates = pageTemplateManager.GetItemTemplateNames(article.StyleName, false);
        foreach (var template in availableItemTemplates)
        {
            // Names compare without regard to case, and the template's own InternalName is stored.
            if (template.InternalName.EqualsNoCase(defaultItemTemplateName))
            {
                article.ItemTemplateName = template.InternalName;
                return;
            }
        }

        // Falls back to the first available template when the preferred name is absent.
        if (availableItemTemplates.Length > 0)
        {
            article.ItemTemplateName = availableItemTemplates[0].InternalName;
            return;
        }

        // With no templates at all, ItemTemplateName stays unchanged and only a warning naming the
        // style and its folder is logged.
        LogAndTraceHelper.LogWarn($"Kein ItemTemplate für Artikelstil „{style?.Name}“ (Ordner „{style?.LoadedFromJsonFolderPath}“) gefunden.");
    }
}
