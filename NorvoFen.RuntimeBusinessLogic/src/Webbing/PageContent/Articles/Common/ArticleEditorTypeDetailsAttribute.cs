/*
 * Attaches editor metadata to enum fields and maps ArticleEditorType values to and from their JSON
 * strings by reading that metadata through reflection.
 */
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;

[AttributeUsage(AttributeTargets.Field)]
public sealed class ArticleEditorTypeDetailsAttribute : Attribute
{
    public bool CanHaveFields { get; set; } = true;
    public string? FormatStringFieldName { get; set; }

    public string? InternalInformation { get; set; }
    public string? JsonValue { get; set; }

    /// <summary>
    /// Looks up the field named by the value's ToString; a value with no matching field or no
    /// attribute yields a fresh default instance, so callers never get null.
    /// </summary>
    public static ArticleEditorTypeDetailsAttribute Get(Enum value)
    {
        if (value.GetType().GetField(value.ToString())?.GetCustomAttributes(typeof(ArticleEditorTypeDetailsAttribute), false) is not ArticleEditorTypeDetailsAttribute[] atts || atts.Length <= 0)
            return new ArticleEditorTypeDetailsAttribute();

        return atts[0];
    }
}

public static class ArticleEditorTypeDetailsAttributeExtensions
{
    public static ArticleEditorType FromJsonValue(string jsonValue)
    {
        // When no member's JsonValue matches, FirstOrDefault returns the enum's zero value.
        return Enum.GetValues(typeof(ArticleEditorType)).Cast<ArticleEditorType>()
            .FirstOrDefault(editorType => ArticleEditorTypeDetailsAttribute.Get(editorType).JsonValue.EqualsNoCase(jsonValue));
    }

    public static string ToJsonValue(this ArticleEditorType editorType)
    {
        return ArticleEditorTypeDetailsAttribute.Get(editorType).JsonValue ?? string.Empty;
    }
}
