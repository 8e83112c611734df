/*
 * Replaces #val(name) and #valOrDefault(name, default) macros with text template values. Process
 * checks for cancellation only when such macros occur, and it always normalizes the result: null
 * becomes empty, and a whole text equal to true or false in any casing becomes lowercase.
 * doProcess handles the with-default form first, then the plain form. Each name is looked up
 * through a TextTemplateManager built on the shared content provider, dispatched when it holds
 * further macros, and formatted through its detected real type.
 */
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Macros;

/// <summary>
/// Text macros for 'val', 'valOrDefault'
/// </summary>
internal sealed class RenderingTextMacrosNew
{
    private readonly RenderingContext context;

    /// <summary>
    /// The name is the lazy text up to a closing parenthesis, optionally in single quotes with
    /// whitespace around it. E.g. #val( 'Title' ) captures Title.
    /// </summary>
    private const string Searchpattern = @"#val\(\s*\'?([^'\)]+?)\'?\s*\)";

    /// <summary>
    /// The name stops at a comma, and the default may be empty. E.g. #valOrDefault(Greeting,
    /// 'Hello') captures Greeting and Hello.
    /// </summary>
    private const string OptionalSearchpattern =
      @"#valOrDefault\(\s*\'?([^'\,\)]+?)\'?\s*\,\s*\'?([^'\)]*)\'?\s*\)";

    public RenderingTextMacrosNew(RenderingContext context)
    {
        this.context = context;
    }

    internal static Regex Rx { get; } =
        new(Searchpattern);

    internal static Regex OptionalRx { get; } =
        new(OptionalSearchpattern);

    /// <summary>
    /// A plain substring test used to skip regex work; null or empty text gives false.
    /// </summary>
    public static bool DoesContainValMacros(string text)
    {
        return !string.IsNullOrEmpty(text)
               && (text.Contains("#val(")
                   || text.Contains("#valOrDefault("));
    }

    public string Process(string textToProcess)
    {
        if(DoesContainValMacros(textToProcess))
        {
            context.Shared?.RenderingCentral.RenderEngineContext?.Gui?.Cancelable.CheckThrowCancel();

            return Normalize(doProcess(textToProcess));
        }

        return Normalize(textToProcess);
    }

    internal static string Normalize(string text)
    {
        if(string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        // Only the whole text is compared, so TRUE becomes true while a longer text containing it
        // stays as it is.
        return text.EqualsNoCase("true") ? "true" : 
               text.EqualsNoCase("false") ? "false" : 
               text;
    }

    private string doProcess(string textToProcess)
    {
        // One manager serves every lookup in this call.
        var textTemplateManager = new TextTemplateManager(context.Shared?.RenderingCentral.ContentProvider);

        // val() with non-existing variable and use of a default:
        foreach(Match match in OptionalRx.Matches(textToProcess ?? string.Empty))
        {
            var matchItemsEffective = ProducerStringHelper.GetEffectiveMatchGroups(match);

            var name = matchItemsEffective[1].Value;
            var defaultValue = matchItemsEffective[2].Value;

            // Only bearable performance penalty right now, no better way found:
            var textTemplate = textTemplateManager.GetTextTemplate(name);
            // A missing template silently uses the captured default, and no warning is logged.
            var row = textTemplate == null ? defaultValue : textTemplate.Value;

            row = doDispatch(row);

            // String Replace substitutes every occurrence of the exact macro text, so identical
            // macros are resolved together on the first match.
            textToProcess = textToProcess?.Replace(match.Value, FormatValue(row));
        }

        // This time super-default value is empty string because although the name
        // is mandatory, it's not guaranteed it'll come back properly from cache.
        // It is also mandatory to provide a default value for inserted editable text databoxes for each language:
        foreach(Match match in Rx.Matches(textToProcess ?? string.Empty))
        {
            var name = ProducerStringHelper.GetEffectiveMatchGroups(match)[1].Value;
            var textTemplate = textTemplateManager.GetTextTemplate(name);

            // A missing template is logged with the page's template file, and the macro is then
            // replaced with an empty string.
            if(textTemplate == null)
            {
                context.Shared?.RenderingCentral.RenderEngineContext?.Gui?.LogWarning(string.Format(Resources.CannotReplaceTextMacro, name, context.Page?.TemplateFile));
            }

            var row = textTemplate == null ? string.Empty : textTemplate.Value;

            row = doDispatch(row);

            textToProcess = textToProcess?.Replace(match.Value, FormatValue(row));
        }

        return textToProcess;
    }

    /// <summary>
    /// The value is converted to its detected real type and written back as text before insertion.
    /// </summary>
    internal static string FormatValue(string value)
    {
        return WebArticleScriptObjectTypeHelper.GetAsRealType(value).ToStringIntelligent();
    }

    private string doDispatch(string textToProcess)
    {
        // Template values may themselves hold macros, so they are rendered through a child
        // dispatcher before substitution.
        if(RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess, context?.Shared))
        {
            var dispatcher = new RenderingDispatcher(context!.CloneAsChild());

            return dispatcher.Process(textToProcess);
        }

        return textToProcess;
    }
}
