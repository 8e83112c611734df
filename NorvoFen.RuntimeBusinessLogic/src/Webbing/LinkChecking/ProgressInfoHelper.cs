/*
 * Turns a stored ProgressInfo into a ProgressInfoCalculated for display. Fields are copied, and a
 * missing ExternalUrl is taken from the message texts. The article is then looked up to set the
 * active flag and to check that its area exists in the page template; only when no article is
 * found does the page supply the active flag. IsTooOld applies a 24-hour age limit to a single
 * entry.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.LinkChecking;

public static class ProgressInfoHelper
{
    public static ProgressInfoCalculated FillValues(ProgressInfo? info, WebProject project)
    {
        ProgressInfoCalculated result = FillFrom(info);
        PageContent.Articles.Core.WebArticle? article = project.ArticleManager.GetArticleByID(info?.ArticleID ?? 0);
        if (article is not null)
        {
            result.IsActive = article.IsActive;
            if (article.IsActive)
            {
                PageTemplateInfo? pageTemplateInfo = PageTemplateFileManager.GetPageTemplateInfo(article.Page);
                // Without template info no verdict is made; otherwise the area name is compared
                // case-insensitively against the template's areas.
                if (pageTemplateInfo is not null
                    && (!pageTemplateInfo.AreaInfos.Any(ai => article.AreaName.EqualsNoCase(ai.Name))))
                {
                    result.IsInvisibleArea = true;
                    // A null Description plus this text gives just the note, because string
                    // concatenation treats null as empty.
                    result.Description += " Der Bereich ist nicht auf der Seite sichtbar.";
                    result.FullDescription += Environment.NewLine + "Der Bereich ist nicht auf der Seite sichtbar.";
                }
            }
        }
        else
        {
            Pages.WebPage? page = project.PageManager.GetPageByID(info?.PageID ?? 0);
            if (page is not null)
            {
                // Without a matching article, IsActive is taken from the page.
                result.IsActive = page.IsActive;
            }
        }

        result.FullDescriptionIntelligent = GetFullDescriptionIntelligent(info);
        return result;
    }

    /// <summary>
    /// Without a Name the full description is returned, and without a full description the Name.
    /// Otherwise the result is the Name, a blank line, and the trimmed description with each line
    /// break doubled; Name "Broken" with text "a, line break, b" becomes "Broken", blank line, "a",
    /// blank line, "b".
    /// </summary>
    private static string? GetFullDescriptionIntelligent(ProgressInfo? info)
    {
        // is main info: page or article shows the same - keep standard

        if (string.IsNullOrEmpty(info?.Name))
        {
            return info?.FullDescription;
        }

        if (string.IsNullOrEmpty(info.FullDescription))
        {
            return info.Name;
        }

        // article info: build intelligent description

        string description = info.FullDescription.Trim();

        // handle line breaks of fallback html text parser
        description = description.Replace(Environment.NewLine, Environment.NewLine + Environment.NewLine);

        return info.Name + Environment.NewLine + Environment.NewLine + description;
    }

    public static bool IsTooOld(this ProgressInfo? source)
    {
        // A missing entry counts as too old; otherwise the limit is a strict 24 hours, the same as
        // MaxAgeHours.
        if (source is null)
        {
            return true;
        }

        return source.LastScanDate < DateTime.Now.AddHours(-24);
    }

    private static ProgressInfoCalculated FillFrom(ProgressInfo? source)
    {
        // ExternalUrl comes from the stored value first, then from Description, then from
        // FullDescription; it stays null if none of them holds a URL "..." pattern.
        return new ProgressInfoCalculated
        {
            LastScanDate = source?.LastScanDate ?? default,
            PageID = source?.PageID ?? default,
            ArticleID = source?.ArticleID ?? default,
            Name = source?.Name,
            Description = source?.Description,
            FullDescription = source?.FullDescription,
            ExternalUrl = source?.ExternalUrl
                          ?? LinkCheckingIssueHelper.ExtractExternalUrl(source?.Description)
                          ?? LinkCheckingIssueHelper.ExtractExternalUrl(source?.FullDescription)
        };
    }
}
