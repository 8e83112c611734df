/*
 * Pairs one piece of HTML that still has to be converted with the path its result is written to.
 */
namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion.Navigation
{
	// **********************************************************************
	internal sealed class NavigationConverterSingleFragmentInformation
	{
	public string HtmlContentToProcess { get; set; }

	public string FilePathToWriteTo { get; set; }
	}
}
