using System;
using System.Drawing;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	/// <summary>
	/// A field whose value names an image, with a name and a category filter kept as attributes on
	/// the field's XML element.
	/// </summary>
	public class WebStyleFieldDefinitionImageSelect : WebStyleFieldDefinitionBase
	{
		//
		// methods
		//

		public WebStyleFieldDefinitionImageSelect(WebStyleBase style)
			: base(StyleFieldType.ImageSelect, style)
		{
		}

		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			// Both attributes are read through XmlHelper, so an element without them still loads.
			XmlHelper.ReadAttribute(out _filterName, root.Attributes["filtername"]);
			XmlHelper.ReadAttribute(out _filterCategory, root.Attributes["filtercategory"]);
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			// SetAttribute is given the filter strings just as they are; a round trip through
			// LoadValues reads them back from the same attribute names.
			root.SetAttribute("filtername", _filterName);
			root.SetAttribute("filtercategory", _filterCategory);
		}

		/// <summary>
		/// The raw value is shown through the user-readable object name of the current project and
		/// version, not as raw text.
		/// </summary>
		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), WebProject.NonWidgetsWebProject);
		}

		#region Properties

		private string _filterName;
		public string FilterName
		{
			get
			{
				return _filterName;
			}
			set
			{
				_filterName = value;
			}
		}

		private string _filterCategory;
		public string FilterCategory
		{
			get
			{
				return _filterCategory;
			}
			set
			{
				_filterCategory = value;
			}
		}

		public override bool IsCapableOfBeingResizedInY => false;

		public override bool IsHtmlFieldType
		{
			get
			{
				return false;
			}
		}

		#endregion
	}
}
