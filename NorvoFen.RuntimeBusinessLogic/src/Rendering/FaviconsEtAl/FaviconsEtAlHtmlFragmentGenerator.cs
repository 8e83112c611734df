using System.Collections.Generic;
using System.IO;
using System.Text;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.FaviconsEtAl;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FaviconsEtAl;

/// <summary>
/// One piece of HTML that pages include; FaviconsEtAlGenerator stores it as the global attribute
/// "favicons_" + FileName.
/// </summary>
internal sealed class FaviconsEtAlHtmlFragment
{
    public string FileName { get; set; }

    public string Content { get; set; }
}

/// <summary>
/// The &lt;head&gt; links to the icons that FaviconsEtAlFilesGenerator writes (head.html); empty
/// when no source image is imported, so earlier links are cleared.
/// </summary>
internal sealed class FaviconsEtAlHtmlFragmentGenerator
{
    private readonly WebProject _project;

    public FaviconsEtAlHtmlFragmentGenerator(IRenderingCentral central, WebProject project, WebPage scopePage, StoreInformation storeInformation, Layout layout)
    {
        _project = project;
    }

    public FaviconsEtAlHtmlFragment[] Generate()
    {
        var sourceFilePath = new FaviconsEtAlHelper(_project).GetSourceImageFilePath();
        var sb = new StringBuilder();
        if (sourceFilePath != null)
        {
            if (string.Equals(Path.GetExtension(sourceFilePath), ".svg", System.StringComparison.OrdinalIgnoreCase))
            {
                sb.AppendLine($"<link rel=\"icon\" type=\"image/svg+xml\" href=\"{url(FaviconsEtAlFilesGenerator.SvgFileName)}\">");
            }
            else
            {
                sb.AppendLine($"<link rel=\"icon\" href=\"{url(FaviconsEtAlFilesGenerator.IcoFileName)}\" sizes=\"any\">");
                foreach (var (fileName, size) in FaviconsEtAlFilesGenerator.PngIcons)
                {
                    var rel = fileName.StartsWith("apple-touch-icon") ? "apple-touch-icon" : "icon";
                    sb.AppendLine($"<link rel=\"{rel}\" type=\"image/png\" sizes=\"{size}x{size}\" href=\"{url(fileName)}\">");
                }
            }
        }

        return new[] { new FaviconsEtAlHtmlFragment { FileName = "head.html", Content = sb.ToString() } };
    }

    /// <summary>
    /// The icons lie in the site root: under the project's web address where it is set, else
    /// root-relative.
    /// </summary>
    private string url(string fileName)
    {
        var www = _project.SettingsGeneral.WwwAddressWithProtocol;
        return string.IsNullOrEmpty(www) ? "/" + fileName : ZspPathHelper.CombineVirtual(www, fileName);
    }
}
