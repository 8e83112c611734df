namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions
{
	using Zeta.EnterpriseLibrary.Common;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
	using NorvoFen.RuntimeBusinessLogic.Properties;

	/// <summary />
	public class WebStyleFieldDefinitionImageCategorySelect : WebStyleFieldDefinitionBase
	{
		/// <summary />
		public WebStyleFieldDefinitionImageCategorySelect(WebStyleBase style)
			: base(StyleFieldType.ImageCategorySelect, style)
		{
		}


		/// <summary />
		public override string FormatString(object fieldValue)
		{
			// The field value may hold either a category ID or an object ID; an unknown or missing
			// category still formats, with an empty name.
			WebAssetCategory imageCategory = WebProject.CurrentWebProject.AssetManager.GetAssetCategoryByIDOrObjectID(Zeta.EnterpriseLibrary.Common.ConvertHelper.ToString(fieldValue));
			return string.Format(Resources.Str_WebStyleFieldDefinitionCategorySelect_ImageGallery, imageCategory == null ? string.Empty : imageCategory.Name);
		}


		/// <summary />
		public override bool IsHtmlFieldType
		{
			get { return false; }
		}
	}
}
