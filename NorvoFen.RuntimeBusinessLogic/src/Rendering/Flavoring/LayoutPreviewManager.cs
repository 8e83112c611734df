using System.Text.RegularExpressions;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring
{

  /// <summary>
  /// Manager class, dass für Layout-Design (Editing) wichtige Dinge abwickelt.
  /// Dies sind die Verarbeitungs-Anweisungen (Platzhalter in HTML-Kommentar-Tags) in den zurück zu gebenden HTML-Strings.
  /// </summary>
  public static class LayoutPreviewManager
  {
    #region fields


    /*Kopie von PreviewManager*/
    private const string LayoutEditingLinkStartToken = "<!--{ZP-LAYOUT-EDITING-LINK-START}";
    private const string LayoutEditingLinkEndToken = "{ZP-LAYOUT-EDITING-LINK-END}-->";
    private const string LayoutEditingLinkRXPattern = @"<!--\{ZP-LAYOUT-EDITING-LINK-START\}(.*?)\{ZP-LAYOUT-EDITING-LINK-END\}-->";
    private const string LayoutEditingStartToken = "<!--{ZP-LAYOUT-EDITING-START}";
    private const string LayoutEditingEndToken = "{ZP-LAYOUT-EDITING-END}-->";
    private const string LayoutEditingRXPattern = @"<!--\{ZP-LAYOUT-EDITING-START\}(.*?)\{ZP-LAYOUT-EDITING-END\}-->";


    #endregion


    #region public API

    /// <summary>
    /// Removes the layout editing placeholders.
    /// </summary>
    /// <param name="reallyDo">If this argument is false, the original HTML is returned.</param>
    /// <param name="html"></param>
    /// <param name="keepLinkDecoration">If true and the passed <c>html</c> argument contains Layout Editing Link decoration HTML then
    /// this is preserved. The normal case is <c>false</c>.</param>
    /// <returns></returns>
    public static string RemoveLayoutEditingPlaceholders(bool reallyDo, string html, bool keepLinkDecoration = false)
    {
      // Without this guard the regex would run on every page; when reallyDo is false, or the text
      // is null, empty or holds no start token, the input is returned as it is.
      if (!reallyDo || string.IsNullOrEmpty(html) || (!html.Contains(LayoutEditingStartToken) && !html.Contains(LayoutEditingLinkStartToken)))
        return html;

      // Singleline lets the lazy group span line breaks, so a block wrapping several lines is
      // removed together with the text it encloses.
      html = Regex.Replace(html, LayoutEditingRXPattern, string.Empty, RegexOptions.Multiline | RegexOptions.Singleline);


      // Link blocks are handled separately so a caller can keep them while the plain editing
      // blocks are still dropped.
      if (!keepLinkDecoration)
      {
        html = Regex.Replace(html, LayoutEditingLinkRXPattern, string.Empty, RegexOptions.Multiline | RegexOptions.Singleline);
      }

      return html;
    }

    /// <summary>
    /// Tut dasselbe wie <see cref="expandLayoutEditingPlaceholders"/>, aber ist korrekter benannt, steht als
    /// freie Methode zur Verfügung (quasi "Extension- bzw. Utility-Methode") um aus allen InputOutputContexten verwendet werden zu können.
    /// </summary>
    /// <param name="html"></param>
    /// <returns></returns>
    public static string ExpandLayoutEditingPlaceholdersExtended(bool isLayoutEditor, string html)
    {
      // Outside the layout editor the markers and their enclosed text are deleted; inside it only
      // the markers go and the enclosed text shows up.
      if (!isLayoutEditor)
      {
        return RemoveLayoutEditingPlaceholders(true, html);
      }

      return expandLayoutEditingPlaceholders(html);
    }

    #endregion


    #region private API

    /// <summary>
    /// Entfernt nur die Token, der eingeschlossene Text bleibt erhalten.
    /// </summary>
    /// <param name="html"></param>
    /// <returns></returns>
    private static string expandLayoutEditingPlaceholders(string html)
    {
      // Same guard as the removal path, so text without start tokens is returned unchanged.
      if (string.IsNullOrEmpty(html) || (!html.Contains(LayoutEditingStartToken) && !html.Contains(LayoutEditingLinkStartToken)))
        return html;

      // Unlike the removal path this keeps the enclosed text and strips only the four tokens.
      html = html.Replace(LayoutEditingLinkStartToken, string.Empty);
      html = html.Replace(LayoutEditingLinkEndToken, string.Empty);
      html = html.Replace(LayoutEditingStartToken, string.Empty);
      html = html.Replace(LayoutEditingEndToken, string.Empty);

      return html;
    }

    #endregion
  }

}
