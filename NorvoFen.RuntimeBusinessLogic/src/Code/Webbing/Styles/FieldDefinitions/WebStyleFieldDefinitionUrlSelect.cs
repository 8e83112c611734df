using System.Xml;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Code.Event;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Bases;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions.Helper;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions
{
	/// <summary>Defines a URL selection field.</summary>
	public class WebStyleFieldDefinitionUrlSelect : WebStyleFieldDefinitionBase
	{
		/// <summary>Initializes this instance.</summary>
		/// <param name="style">Tell the style this field belongs to.</param>
		public WebStyleFieldDefinitionUrlSelect(WebStyleBase style)
			: base(StyleFieldType.UrlSelect, style)
		{
		}

		/// <summary>Load the values from the XML representation.</summary>
		public override void LoadValues(XmlNode root)
		{
			// The base reads its own attributes first so shared settings are loaded before the
			// ones of this field.
			base.LoadValues(root);

			// Attribute names here must match those in StoreValues, or saved settings are lost on
			// reload.
			XmlHelper.ReadAttribute(out _canSelectPages, root.Attributes["canselectpages"]);
			XmlHelper.ReadAttribute(out _canSelectPageItems, root.Attributes["canselectpageitems"]);
			XmlHelper.ReadAttribute(out _canSelectFileAssets, root.Attributes["canselectfileassets"]);
			XmlHelper.ReadAttribute(out _canSelectLinkAssets, root.Attributes["canselectlinkassets"]);
			// The flag for entering a generic URL is stored under "canselectgenericurl", not a
			// name based on "enter".
			XmlHelper.ReadAttribute(out _canEnterGenericUrl, root.Attributes["canselectgenericurl"]);
			XmlHelper.ReadAttribute(out _canEnterLinkTarget, root.Attributes["canenterlinktarget"]);
			XmlHelper.ReadAttribute(out _filterName, root.Attributes["filtername"]);
			XmlHelper.ReadAttribute(out _filterCategory, root.Attributes["filtercategory"]);
		}

		/// <summary>Store the values to the XML representation.</summary>
		public override void StoreValues(XmlElement root)
		{
			// Writes the same attributes LoadValues reads, including the "canselectgenericurl"
			// name.
			base.StoreValues(root);

			root.SetAttribute("canselectpages", _canSelectPages.ToString());
			root.SetAttribute("canselectpageitems", _canSelectPageItems.ToString());
			root.SetAttribute("canselectfileassets", _canSelectFileAssets.ToString());
			root.SetAttribute("canselectlinkassets", _canSelectLinkAssets.ToString());
			root.SetAttribute("canselectgenericurl", _canEnterGenericUrl.ToString());
			root.SetAttribute("canenterlinktarget", _canEnterLinkTarget.ToString());
			// Filters are written as they are.
			root.SetAttribute("filtername", _filterName);
			root.SetAttribute("filtercategory", _filterCategory);
		}

		/// <summary>Formats the string to be stored in the specified value.</summary>
		/// <param name="fieldValue">The value.</param>
		/// <returns>Returns the formatted string to be stored.</returns>
		public override string FormatString(object fieldValue)
		{
			// Converts a stored oid link to a readable page, article or asset name, using the
			// current project and version.
			return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), WebProject.CurrentWebProject, VersioningVersion.CurrentVersion);
		}

		/// <summary>Gets or sets whether pages are selectable.</summary>
		public bool CanSelectPages
		{
			get { return _canSelectPages; }
			set { _canSelectPages = value; }
		}

		/// <summary>Gets or sets whether pages items are selectable.</summary>
		public bool CanSelectPageItems
		{
			get { return _canSelectPageItems; }
			set { _canSelectPageItems = value; }
		}

		/// <summary>Gets or sets whether file assets are selectable.</summary>
		public bool CanSelectFileAssets
		{
			get { return _canSelectFileAssets; }
			set { _canSelectFileAssets = value; }
		}

		/// <summary>Gets or sets whether link assets are selectable.</summary>
		public bool CanSelectLinkAssets
		{
			get { return _canSelectLinkAssets; }
			set { _canSelectLinkAssets = value; }
		}

		/// <summary>Gets or sets whether generic urls can be entered.</summary>
		public bool CanEnterGenericUrl
		{
			get { return _canEnterGenericUrl; }
			set { _canEnterGenericUrl = value; }
		}

		/// <summary>Gets or sets whether a link target can be entered.</summary>
		public bool CanEnterLinkTarget
		{
			get { return _canEnterLinkTarget; }
			set { _canEnterLinkTarget = value; }
		}

		/// <summary>Gets or sets a filter on name.</summary>
		public string FilterName
		{
			get { return _filterName; }
			set { _filterName = value; }
		}

		/// <summary>Gets or sets a filter on category.</summary>
		public string FilterCategory
		{
			get { return _filterCategory; }
			set { _filterCategory = value; }
		}

		/// <summary>Gets a value indicating whether field is plain text or html.</summary>
		public override bool IsHtmlFieldType
		{
			get { return false; }
		}

		/// <summary>Stores whether pages are selectable.</summary>
		private bool _canSelectPages;

		/// <summary>Stores whether page items are selectable.</summary>
		private bool _canSelectPageItems;

		/// <summary>Stores whether file assets are selectable.</summary>
		private bool _canSelectFileAssets;

		/// <summary>Stores whether link assets are selectable.</summary>
		private bool _canSelectLinkAssets;

		/// <summary>Stores whether generic urls can be entered.</summary>
		private bool _canEnterGenericUrl;

		/// <summary>Stores whether a link target can be entered.</summary>
		private bool _canEnterLinkTarget;

		/// <summary>Stores filter on name.</summary>
		private string _filterName;

		/// <summary>Stores filter on category.</summary>
		private string _filterCategory;
	}
}
