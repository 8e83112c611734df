using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///Defines an overview of web pages to select from.
	///</summary>
	public class WebStyleFieldDefinitionWebArticleOverview : WebStyleFieldDefinitionBase
	{
		///<summary>
		///Creates a new field definition.
		///</summary>
		public WebStyleFieldDefinitionWebArticleOverview(WebStyleBase style)
			: base(StyleFieldType.WebArticleOverview, style)
		{
		}

		/// <summary>
		/// Gets whether this element can be resized as the user wants to reconfigure a page. Never for this element type.
		/// </summary>
		public override bool IsCapableOfBeingResizedInY
		{
			get { return false; }
		}

		/// <summary>
		/// Gets whether this element is deletable by the user in a page with resizeable elements.
		/// </summary>
		public override bool IsDeletableByUser
		{
			// The user cannot remove this element from a page with resizable elements.
			get { return false; }
		}

		public override bool IsForGuiOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Gets whether this field type holds HTML.
		/// </summary>
		public override bool IsHtmlFieldType
		{
			get { return false; }
		}

		/// <summary>
		/// A provider for a property grid.
		/// </summary>
		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get
			{
				return new StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase(this);
			}
		}


		/// <summary>
		/// The values are valid only when the overview's filter matches at least one page; zero
		/// matches makes them invalid.
		/// </summary>
		public override bool CheckValidityValues(StringObjectDictionary elementValues)
		{
			WebArticleOverviewFilterCalculator calc = new WebArticleOverviewFilterCalculator(WebProject, this, elementValues);
			return (calc.GetPageCount() > 0);
		}
	}

}
