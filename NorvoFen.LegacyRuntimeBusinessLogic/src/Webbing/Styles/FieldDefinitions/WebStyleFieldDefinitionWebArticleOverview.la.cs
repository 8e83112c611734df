/*
 * Defines a web article overview field that users cannot delete. It is not GUI-only and not an
 * HTML field, and it uses the general-purpose property grid provider.
 */
using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionWebArticleOverview : WebStyleFieldDefinitionBase 
	{
		public WebStyleFieldDefinitionWebArticleOverview(WebStyleBase style) : 
			base(StyleFieldType.WebArticleOverview, style) 
		{
		}

		#region Properties
		public override bool IsCapableOfBeingResizedInY { get { return false; } }

		public override bool IsDeletableByUser
		{
			get { return false; }
		}

		public override bool IsForGuiOnly
		{
			get { return false; }
		}

		public override bool IsHtmlFieldType
		{
			get { return false; }
		}

		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get { return new StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase(this); }
		}
		#endregion Properties

		#region Methods
		/// <summary>
		/// The values count as valid only when a WebArticleOverviewFilterCalculator, built from the
		/// project, this field and the given values, yields at least one page. Zero pages make them
		/// invalid.
		/// </summary>
		public override bool CheckValidityValues(NorvoFen.CommonInterfaces.StringObjectDictionary elementValues)
		{
			return new WebArticleOverviewFilterCalculator(this.WebProject, this, elementValues).GetPageCount() > 0;
		}
		#endregion Methods
	}
}
