/*
 * Two kinds of asset a layout can reference: stylesheets and scripts.
 */
namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.AssetsConversion
{
	enum AssetType
	{
		Css, JavaScript
	}
}
