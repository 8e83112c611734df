/*
 * Extension helpers over font models. They test whether a family name appears in a model list,
 * pick a model's regular font file, and build a CSS font-family value whose fallbacks come from
 * project attributes.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Google;

public static class GoogleFontModelExtensions
{
    public static bool IsWebFontFamily(this IEnumerable<GoogleFontModel>? models, string? family)
    {
        return models != null && !string.IsNullOrEmpty(family) &&
               models.Any(m => m.Family!.EqualsNoCase(family));
    }

    /// <summary>
    /// Prefers the first file whose variant is "regular" in any case, else the first file. Null
    /// TtfFiles gives null, but an empty list makes First throw.
    /// </summary>
    public static GoogleFontFileModel? GetRegularFile(this GoogleFontModel model) =>
        model.TtfFiles?.FirstOrDefault(f => f.Variant!.EqualsNoCase("regular")) ??
        model.TtfFiles?.First();


    public static string GetFamilyPlusFallbacks(this GoogleFontModel model, WebProject project)
    {
        var fallbacks = model.getFallbacks(project);
        if (string.IsNullOrEmpty(fallbacks))
        {
            return model.Family!;
        }

        return model.Family + ", " + fallbacks;
    }

    /// <summary>
    /// The category attribute wins. For Category "serif", "webfont-fallback-serif" is read first,
    /// and the generic "webfont-fallback" is read only when that value is null or empty.
    /// </summary>
    private static string? getFallbacks(this GoogleFontModel model, WebProject project)
    {
        var name = "webfont-fallback-" + (model.Category ?? string.Empty);
        var value = project.AttributeManager.GetAttributeValueByName(name);
        if (!string.IsNullOrEmpty(value))
        {
            return value;
        }

        return project.AttributeManager.GetAttributeValueByName("webfont-fallback");
    }
}
