/*
 * Describes a single-line style field whose value names an object in the web project. It cannot be
 * resized vertically and is not an HTML field. Its property grid comes from the article-select
 * grid provider. When the value is shown, the stored text is turned into a readable name through
 * the web project. A null result from that lookup becomes an empty string, so callers always get a
 * string back.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;

public class WebStyleFieldDefinitionArticleSelect : WebStyleFieldDefinitionBaseSingleLine
{
	public WebStyleFieldDefinitionArticleSelect(IArticleStyleLike style)
		: base(StyleFieldType.ArticleSelect, style)
	{
	}

	public override bool IsCapableOfBeingResizedInY => false;

	public override bool IsHtmlFieldType => false;

	public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderArticleSelect(this);

	/// <summary>
	/// The value is converted to text first, then passed to WebHelper together with the project,
	/// which resolves it to a display name.
	/// </summary>
	public override string FormatString(object fieldValue, WebProject webProject) => WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), webProject) ?? string.Empty;
}
