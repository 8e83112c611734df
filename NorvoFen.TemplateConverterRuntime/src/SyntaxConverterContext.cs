/*
 * Unknown is listed first, so it is the default value of this enum.
 */
namespace NorvoFen.TemplateConverterRuntime.TemplateConversion
{
	public enum SyntaxConverterContext
	{
		Unknown,
		Html,
		JavaScript,
		Css,
		MixedContent,
		Template,
		LayoutStyle
	}
}
