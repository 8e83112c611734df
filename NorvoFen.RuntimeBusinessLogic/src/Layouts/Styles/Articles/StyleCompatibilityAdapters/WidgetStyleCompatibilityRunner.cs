/*
 * Runs the compatibility adapter on a style only when a fresh checker asks for it, using a new
 * adapter and its default line height of 30.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;

internal sealed class WidgetStyleCompatibilityRunner
{
    public void Run(WebArticleStyle style)
    {
        var checker = new WidgetStyleCompatibilityChecker();
        if (checker.NeedRunCompatibilityAdapter(style) == false)
        {
            return;
        }

        // OK Widget seems to need an adapter to use...

        var adapter = new WidgetStyleCompatibilityAdapter();
        adapter.Run(style);
    }
}
