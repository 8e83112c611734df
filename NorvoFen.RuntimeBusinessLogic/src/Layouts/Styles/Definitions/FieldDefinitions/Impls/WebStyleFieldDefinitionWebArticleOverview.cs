/*
 * Defines the article overview field type, which has a fixed height, is not GUI-only and is not an
 * HTML field. Its element values are valid only when a WebArticleOverviewFilterCalculator built
 * from the project, this definition and those values reports IsValid. A new calculator is created
 * for each check.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;

public class WebStyleFieldDefinitionWebArticleOverview : WebStyleFieldDefinitionBase
{
	public WebStyleFieldDefinitionWebArticleOverview(IArticleStyleLike style)
		: base(StyleFieldType.WebArticleOverview, style)
	{
	}

	public override bool IsCapableOfBeingResizedInY => false;

	public override bool IsForGuiOnly => false;

	public override bool IsHtmlFieldType => false;

	/// <summary>
	/// Each read creates a new property grid provider bound to this definition.
	/// </summary>
	public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderArticleOverview(this);

	public override bool CheckValidityValues(StringObjectDictionary elementValues, WebProject webProject)
	{
		return new WebArticleOverviewFilterCalculator(webProject, this, elementValues).IsValid();
	}
}
