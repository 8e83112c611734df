using System;
using System.Drawing;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{

	/// <summary />
	public class WebStyleFieldDefinitionImageCategorySelect : WebStyleFieldDefinitionBase
	{
		/// <summary />
		public WebStyleFieldDefinitionImageCategorySelect(WebStyleBase style)
			: base(StyleFieldType.ImageCategorySelect, style)
		{
		}


		/// <summary />
		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			// The field value may hold either a category ID or an object ID; an unknown or missing
			// category still formats, with an empty name.
			WebAssetCategory imageCategory = WebProject.AssetManager.GetAssetCategoryByIDOrObjectID(ConvertHelper.ToString(fieldValue));
			return string.Format(Resources.Str_WebStyleFieldDefinitionCategorySelect_ImageGallery, imageCategory == null ? string.Empty : imageCategory.Name);
		}


		/// <summary />
		public override bool IsCapableOfBeingResizedInY => false;

		public override bool IsHtmlFieldType
		{
			get { return false; }
		}
	}
}
