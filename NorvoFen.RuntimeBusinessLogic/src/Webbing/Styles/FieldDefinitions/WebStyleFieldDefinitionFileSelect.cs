/*
 * A style field definition whose value names a file, with a filter name and filter category that
 * persist as the filtername and filtercategory attributes of the definition's XML element.
 * LoadValues and StoreValues call the base class first and then read or write these two
 * attributes. FormatString turns the stored value into a readable name through WebHelper, looked
 * up in the project's NonWidgetsWebProject rather than the project itself.
 */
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
	public class WebStyleFieldDefinitionFileSelect : WebStyleFieldDefinitionBase
	{
		#region private members

		private string _filterName;
		private string _filterCategory;

		#endregion

		#region constructors

		public WebStyleFieldDefinitionFileSelect(WebStyleBase style) : base(StyleFieldType.FileSelect, style)
		{
		}

		#endregion

		#region public methods

		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			XmlHelper.ReadAttribute(out _filterName, root.Attributes["filtername"]);
			XmlHelper.ReadAttribute(out _filterCategory, root.Attributes["filtercategory"]);
		}
		
		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			root.SetAttribute("filtername", _filterName);
			root.SetAttribute("filtercategory", _filterCategory);
		}

		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			// The field value is turned into a string before the lookup; storeInformation is not
			// used.
			return
				WebHelper.GetUserReadableObjectName(
					ConvertHelper.ToString(fieldValue), WebProject.NonWidgetsWebProject);
		}

		#endregion

		#region public properties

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

		/// <summary>
		/// The field keeps a fixed height in the editor and is not treated as an HTML field.
		/// </summary>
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
