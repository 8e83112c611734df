using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///An information text for the editing user (its list values hold the text); it holds no content.
	///</summary>
	public class WebStyleFieldDefinitionAnnotation : WebStyleFieldDefinitionBase
	{
		public WebStyleFieldDefinitionAnnotation(WebStyleBase style)
			: base(StyleFieldType.Annotation, style)
		{
		}

		public override bool IsCapableOfBeingResizedInY
		{
			get { return false; }
		}

		public override bool IsForGuiOnly
		{
			get { return true; }
		}

		public override bool IsHtmlFieldType
		{
			get { return false; }
		}

		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get { return new StyleFieldDefinitionAnnotationPropertyGridProvider(this); }
		}
	}
}
