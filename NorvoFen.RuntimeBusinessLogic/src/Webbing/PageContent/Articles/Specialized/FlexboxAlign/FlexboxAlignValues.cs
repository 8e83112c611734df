/*
 * String constants for the four flexbox alignment keywords, spelled as CSS writes them.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.FlexboxAlign;

/// <summary>
///  all usable values
/// </summary>
public static class FlexboxAlignValues
{
	public const string FlexStart = "flex-start";
	public const string Center = "center";
	public const string FlexEnd = "flex-end";
	public const string Stretch = "stretch";
}
