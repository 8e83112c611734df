using System;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Preview;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring
{

  public sealed class PreviewManager
  {
    #region fields

    IGlobalFolderEnvironment globalFolderEnvironment;
    IPreviewOutputWebServerEnvironment previewOutputWebServerEnvironment;


    /*Kopie von Layout-Preview (#PreviewManager)!*/
    private const string InlineEditingLinkStartToken = "<!--{ZP-INLINE-EDITING-LINK-START}";
    private const string InlineEditingLinkEndToken = "{ZP-INLINE-EDITING-LINK-END}-->";
    private const string InlineEditingLinkRXPattern = @"<!--\{ZP-INLINE-EDITING-LINK-START\}(.*?)\{ZP-INLINE-EDITING-LINK-END\}-->";
    private const string InlineEditingStartToken = "<!--{ZP-INLINE-EDITING-START}";
    private const string InlineEditingEndToken = "{ZP-INLINE-EDITING-END}-->";
    private const string InlineEditingRXPattern = @"<!--\{ZP-INLINE-EDITING-START\}(.*?)\{ZP-INLINE-EDITING-END\}-->";


    #endregion


    #region ctors

    public PreviewManager(IGlobalFolderEnvironment globalFolderEnvironment, IPreviewOutputWebServerEnvironment previewOutputWebServerEnvironment)
    {
      this.globalFolderEnvironment = globalFolderEnvironment;
      this.previewOutputWebServerEnvironment = previewOutputWebServerEnvironment;
    }

    #endregion


    #region public API

    /// <summary>
    ///   <para>
    ///   Entfernt die "Inline Editing Platzhalter" inklusive (analog <see cref="BuildInlineEditingLinkString"/>) des eingeschlossenen Textes
    ///   aus dem übergebenen HTML, so dass diese beim Output nicht auftauchen!
    ///   </para>
    ///   <para>
    ///   Static und public, da mehrfach gebraucht.
    ///   </para>
    /// </summary>
    public static string RemoveInlineEditingPlaceholders(string html, bool keepLinkDecoration = false)
    {
      // Null, empty or token-free text is returned unchanged, so the regex runs only where a
      // marker exists.
      if (string.IsNullOrEmpty(html) || (!html.Contains(InlineEditingStartToken) && !html.Contains(InlineEditingLinkStartToken)))
        return html;

      // "<!--ZP-INLINE-EDITING-START {...} ZP-INLINE-EDITING-END-->" - see "loadProjectJsonContentForInlineEditing.js"

      html = Regex.Replace(html, InlineEditingRXPattern, string.Empty, RegexOptions.Multiline | RegexOptions.Singleline);


      if (!keepLinkDecoration)
      {
        // "<!--ZP-INLINE-EDITING-LINK-START {...} ZP-INLINE-EDITING-LINK-END-->"

        html = Regex.Replace(html, InlineEditingLinkRXPattern, string.Empty, RegexOptions.Multiline | RegexOptions.Singleline);
      }

      return html;
    }

    /// <summary>
    /// Es wird nichts getan, wenn der übergebene String nullig-Empty ist.
    /// </summary>
    public static string BuildInlineEditingLinkString(string text)
    {
      // Null or empty text is returned as is, so no empty link markers are written.
      if (!string.IsNullOrEmpty(text))
        return InlineEditingLinkStartToken + text + InlineEditingLinkEndToken;
      else
        return text;
    }

    /// <summary>
    /// Tut dasselbe wie <see cref="expandInlineEditingPlaceholders"/>, aber ist korrekter benannt, steht als
    /// freie Methode zur Verfügung (quasi "Extension- bzw. Utility-Methode") um aus allen InputOutputContexten verwendet werden zu können.
    /// </summary>
    public string ExpandInlineEditingPlaceholdersExtended(string html, bool inlineEditingEnabled)
    {
      // Without inline editing the markers are removed together with their content, just as in the
      // published output.
      if (!inlineEditingEnabled)
      {
        return PreviewManager.RemoveInlineEditingPlaceholders(html);
      }

      return expandInlineEditingPlaceholders(html);
    }

    #endregion


    #region private API

    /// <summary>
    /// <para>
    /// Important, must NOT be called or executed multiple times!!!
    /// </para>
    /// </summary>
    /// <param name="html"></param>
    /// <returns></returns>
    private string expandInlineEditingPlaceholders(string html)
    {
      // Returns early when there are no start tokens, so the folder lookup below only happens for
      // pages with inline editing.
      if (string.IsNullOrEmpty(html) || (!html.Contains(InlineEditingStartToken) && !html.Contains(InlineEditingLinkStartToken)))
        return html;
      
      // The tokens are removed before the variables are replaced; the enclosed text stays and then
      // gets its folder values.
      html = html.Replace(InlineEditingLinkStartToken, string.Empty);
      html = html.Replace(InlineEditingLinkEndToken, string.Empty);
      html = html.Replace(InlineEditingStartToken, string.Empty);
      html = html.Replace(InlineEditingEndToken, string.Empty);

      // The same folder is given three ways: as a file system path, as a file URL and as the
      // preview web server URL.
      var absoluteBaseFolderOfInlineEditing = globalFolderEnvironment.FolderStorageManager.ApplicationResourcesFolder.CombineDirectory("InlineEditing").FullName;
      var virtualFolderOfInlineEditing = PathHelper.ConvertFilePathToFileUrl(absoluteBaseFolderOfInlineEditing);
      var virtualBaseFolderOfInlineEditingHttp = this.previewOutputWebServerEnvironment.PreviewWebServerInlineEditingBaseUrl;


      /*see "loadProjectJsonContentForInlineEditing.js"*/
      html = html.Replace("$(InlineEditing.BaseFolder)", absoluteBaseFolderOfInlineEditing);
      html = html.Replace("$(InlineEditing.VirtualBaseFolder)", virtualFolderOfInlineEditing);
      html = html.Replace("$(InlineEditing.VirtualBaseFolderHttp)", virtualBaseFolderOfInlineEditingHttp);

      return html;
    }

    #endregion
  }

}
