using System;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using Ralvenor.VoyagerLibrary.Common;
using System.Globalization;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///Defines an Url select field.
	///</summary>
	public class WebStyleFieldDefinitionUrlSelect : WebStyleFieldDefinitionBase
	{
		private bool _canEnterGenericUrl;
		private bool _canEnterLinkTarget;
		private bool _canSelectFileAssets;
		private bool _canSelectImageAssets;
		private bool _canSelectLinkAssets;
		private bool _canSelectNoUrl;
		private bool _canSelectPageItems;
		private bool _canSelectPages;
		private String _filterCategory;
		private String _filterName;
		private string _placeholderText;

		///<summary>
		///Creates a new field definition.
		///</summary>
		public WebStyleFieldDefinitionUrlSelect(WebStyleBase style)
			: base(StyleFieldType.UrlSelect, style)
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
		/// Gets or sets whether a user can select the no URL.
		/// </summary>
		public bool CanSelectNoUrl
		{
			// These flags start as false on a new instance, but LoadValues defaults each missing
			// attribute to true. A freshly created field therefore differs from one loaded from
			// XML that lacks the attributes.
			get { return _canSelectNoUrl; }
			set { _canSelectNoUrl = value; }
		}

		public bool CanSelectPages
		{
			get { return _canSelectPages; }
			set { _canSelectPages = value; }
		}

		public bool CanSelectPageItems
		{
			get { return _canSelectPageItems; }
			set { _canSelectPageItems = value; }
		}
		public bool CanSelectFileAssets
		{
			get { return _canSelectFileAssets; }
			set { _canSelectFileAssets = value; }
		}
		public bool CanSelectLinkAssets
		{
			get { return _canSelectLinkAssets; }
			set { _canSelectLinkAssets = value; }
		}
		public bool CanSelectImageAssets
		{
			get { return _canSelectImageAssets; }
			set { _canSelectImageAssets = value; }
		}
		///<summary>
		///Gets or sets whether the user can enter a generic url.
		///</summary>
		public bool CanEnterGenericUrl
		{
			get { return _canEnterGenericUrl; }
			set { _canEnterGenericUrl = value; }
		}

		///<summary>
		///Gets or sets whether the user can enter a link target.
		///</summary>
		public bool CanEnterLinkTarget
		{
			get { return _canEnterLinkTarget; }
			set { _canEnterLinkTarget = value; }
		}

		///<summary>
		///Gets the filter name.
		///</summary>
		public string FilterName
		{
			// FilterName and FilterCategory have no setter and are set only from XML in
			// LoadValues.
			get { return _filterName; }
		}

		///<summary>
		///Gets the filter category.
		///</summary>
		public string FilterCategory
		{
			get { return _filterCategory; }
		}

		/// <summary>
		/// Gets whether this field type holds HTML.
		/// </summary>
		public override bool IsHtmlFieldType
		{
			get { return false; }
		}


		/// <summary>
		/// Gets or sets the place holder text.
		/// </summary>
		public string PlaceholderText
		{
			get { return _placeholderText; }
			set { _placeholderText = value; }
		}

		/// <summary>
		/// A provider for a property grid.
		/// </summary>
		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get
			{
				return new StyleFieldDefinitionUrlSelectPropertyGridProvider(this);
			}
		}


		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			if (root.Attributes != null)
			{
				// Every capability defaults to true when its attribute is missing, so older or
				// sparse XML allows all selection kinds.
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _canSelectPages, root.Attributes["canselectpages"], true);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _canSelectNoUrl, root.Attributes["canselectnourl"], true);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _canSelectPageItems, root.Attributes["canselectpageitems"], true);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _canSelectFileAssets, root.Attributes["canselectfileassets"], true);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _canSelectLinkAssets, root.Attributes["canselectlinkassets"], true);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _canSelectImageAssets, root.Attributes["canselectimageassets"], true);
				// The attribute name "canselectgenericurl" is paired with the CanEnterGenericUrl
				// flag, and StoreValues uses the same name, so saved files load back correctly.
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _canEnterGenericUrl, root.Attributes["canselectgenericurl"], true);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _canEnterLinkTarget, root.Attributes["canenterlinktarget"], true);
				XmlHelper.ReadAttribute(out _filterName, root.Attributes["filtername"]);
				XmlHelper.ReadAttribute(out _filterCategory, root.Attributes["filtercategory"]);
				XmlHelper.ReadAttribute(out _placeholderText, root.Attributes["placeholderText"]);
			}
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			root.SetAttribute("canselectpages", _canSelectPages.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("canselectnourl", _canSelectNoUrl.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("canselectpageitems", _canSelectPageItems.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("canselectfileassets", _canSelectFileAssets.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("canselectlinkassets", _canSelectLinkAssets.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("canselectimageassets", _canSelectImageAssets.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("canselectgenericurl", _canEnterGenericUrl.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("canenterlinktarget", _canEnterLinkTarget.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("filtername", _filterName);
			root.SetAttribute("filtercategory", _filterCategory);
			root.SetAttribute("placeholderText", _placeholderText);
		}

		/// <summary>
		/// Formats the string for a publishing project.
		/// </summary>
		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			// The selected URL or object reference is published as a readable name looked up in
			// the non-widgets web project.
			return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), WebProject.NonWidgetsWebProject);
		}
	}

}
