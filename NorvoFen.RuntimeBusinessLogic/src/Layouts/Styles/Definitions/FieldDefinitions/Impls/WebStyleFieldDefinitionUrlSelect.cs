/*
 * Defines the URL-select field type, a single-line field whose options control what a user may
 * choose: no URL, pages, page items, file, link or image assets, a free URL, and a link target.
 * Each option is a boolean kept as invariant text in the inherited DynamicSettings under its own
 * key, and it is read with true as the fallback passed to ConvertHelper.ToBoolean. Displayed
 * values are turned into readable object names through WebHelper.
 */
using System.Globalization;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
	public class WebStyleFieldDefinitionUrlSelect : WebStyleFieldDefinitionBaseSingleLine
	{
		public WebStyleFieldDefinitionUrlSelect(IArticleStyleLike style)
			: base(StyleFieldType.UrlSelect, style)
		{
		}

		/// <summary>
		/// The field keeps a fixed height and cannot be resized vertically.
		/// </summary>
		public override bool IsCapableOfBeingResizedInY => false;

		public bool CanSelectNoUrl
		{
			get
			{
				return ConvertHelper.ToBoolean(base.DynamicSettings["CanSelectNoUrl"], true, CultureInfo.InvariantCulture);
			}
			set
			{
				// bool.ToString writes "True" or "False", which the getter reads back with the
				// invariant culture.
				base.DynamicSettings["CanSelectNoUrl"] = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		public bool CanSelectPages
		{
			get
			{
				return ConvertHelper.ToBoolean(base.DynamicSettings["CanSelectPages"], true, CultureInfo.InvariantCulture);
			}
			set
			{
				base.DynamicSettings["CanSelectPages"] = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		public bool CanSelectPageItems
		{
			get
			{
				return ConvertHelper.ToBoolean(base.DynamicSettings["CanSelectPageItems"], true, CultureInfo.InvariantCulture);
			}
			set
			{
				base.DynamicSettings["CanSelectPageItems"] = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		public bool CanSelectFileAssets
		{
			get
			{
				return ConvertHelper.ToBoolean(base.DynamicSettings["CanSelectFileAssets"], true, CultureInfo.InvariantCulture);
			}
			set
			{
				base.DynamicSettings["CanSelectFileAssets"] = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		public bool CanSelectLinkAssets
		{
			get
			{
				return ConvertHelper.ToBoolean(base.DynamicSettings["CanSelectLinkAssets"], true, CultureInfo.InvariantCulture);
			}
			set
			{
				base.DynamicSettings["CanSelectLinkAssets"] = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		public bool CanSelectImageAssets
		{
			get
			{
				return ConvertHelper.ToBoolean(base.DynamicSettings["CanSelectImageAssets"], true, CultureInfo.InvariantCulture);
			}
			set
			{
				base.DynamicSettings["CanSelectImageAssets"] = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// The storage key is "canselectgenericurl", which is lowercase and differs from the
		/// property name, so persisted settings must use exactly that key.
		/// </summary>
		public bool CanEnterGenericUrl
		{
			get
			{
				return ConvertHelper.ToBoolean(base.DynamicSettings["canselectgenericurl"], true, CultureInfo.InvariantCulture);
			}
			set
			{
				base.DynamicSettings["canselectgenericurl"] = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		public bool CanEnterLinkTarget
		{
			get
			{
				return ConvertHelper.ToBoolean(base.DynamicSettings["CanEnterLinkTarget"], true, CultureInfo.InvariantCulture);
			}
			set
			{
				base.DynamicSettings["CanEnterLinkTarget"] = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		public override bool IsHtmlFieldType => false;

		/// <summary>
		/// Each read creates a new property grid provider bound to this definition.
		/// </summary>
		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderUrlSelect(this);

		/// <summary>
		/// The value is converted to a string and resolved against the project; a null name becomes
		/// an empty string.
		/// </summary>
		public override string FormatString(object fieldValue, WebProject webProject)
		{
			return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), webProject) ?? string.Empty;
		}
	}
}
