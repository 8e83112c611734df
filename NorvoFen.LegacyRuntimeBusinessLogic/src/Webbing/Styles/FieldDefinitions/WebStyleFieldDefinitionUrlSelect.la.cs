/*
 * Defines the URL picker field of a web style: eight boolean flags choose which kinds of target
 * the picker offers, and three strings hold a filter name, a filter category and placeholder text.
 * LoadValues reads these from XML attributes after the base class has loaded its own attributes.
 * StoreValues writes them back under the same attribute names after the base class has stored its
 * part. Editing goes through the public flag properties and a property grid provider that wraps
 * this instance. FormatString turns a stored reference into a readable name for display.
 */
using System.Globalization;
using System.Xml;

using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	/// <summary>
	/// URL picker field. Each flag enables one kind of target, and all flags default to true when
	/// their attribute is missing on load.
	/// </summary>
	public class WebStyleFieldDefinitionUrlSelect : WebStyleFieldDefinitionBase 
	{
		/// <summary>
		/// Before LoadValues runs, a newly created instance has every flag false.
		/// </summary>
		private bool _canEnterGenericUrl;
		private bool _canEnterLinkTarget;
		private bool _canSelectFileAssets;
		private bool _canSelectImageAssets;
		private bool _canSelectLinkAssets;
		private bool _canSelectNoUrl;
		private bool _canSelectPageItems;
		private bool _canSelectPages;
		private string _filterCategory;
		private string _filterName;
		private string _placeholderText;

		public WebStyleFieldDefinitionUrlSelect(WebStyleBase style) : 
			base(StyleFieldType.UrlSelect, style) 
		{
		}

		#region Properties
		public override bool IsCapableOfBeingResizedInY { get { return false; } }

		/// <summary>
		/// The flag setters do no validation. Any combination is accepted, including every flag
		/// false.
		/// </summary>
		public bool CanSelectNoUrl
		{
			get
			{
				return this._canSelectNoUrl;
			}
			set
			{
				this._canSelectNoUrl = value;
			}
		}

		public bool CanSelectPages
		{
			get
			{
				return this._canSelectPages;
			}
			set
			{
				this._canSelectPages = value;
			}
		}

		public bool CanSelectPageItems
		{
			get
			{
				return this._canSelectPageItems;
			}
			set
			{
				this._canSelectPageItems = value;
			}
		}

		public bool CanSelectFileAssets
		{
			get
			{
				return this._canSelectFileAssets;
			}
			set
			{
				this._canSelectFileAssets = value;
			}
		}

		public bool CanSelectLinkAssets
		{
			get
			{
				return this._canSelectLinkAssets;
			}
			set
			{
				this._canSelectLinkAssets = value;
			}
		}

		public bool CanSelectImageAssets
		{
			get
			{
				return this._canSelectImageAssets;
			}
			set
			{
				this._canSelectImageAssets = value;
			}
		}

		public bool CanEnterGenericUrl
		{
			get
			{
				return this._canEnterGenericUrl;
			}
			set
			{
				this._canEnterGenericUrl = value;
			}
		}

		public bool CanEnterLinkTarget
		{
			get
			{
				return this._canEnterLinkTarget;
			}
			set
			{
				this._canEnterLinkTarget = value;
			}
		}

		/// <summary>
		/// Filter name and category are read-only here and are set only from XML.
		/// </summary>
		public string FilterName
		{
			get { return this._filterName; }
		}

		public string FilterCategory
		{
			get { return this._filterCategory; }
		}

		public override bool IsHtmlFieldType
		{
			get { return false; }
		}

		public string PlaceholderText
		{
			get
			{
				return this._placeholderText;
			}
			set
			{
				this._placeholderText = value;
			}
		}

		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			// Each read of this property builds a new provider bound to this definition. Callers
			// that need one provider across several operations should keep the instance they get.
			get { return new StyleFieldDefinitionUrlSelectPropertyGridProvider(this); }
		}
		#endregion Properties

		#region Methods
		public override void LoadValues(XmlNode root)
		{
			// The base class loads its shared attributes first. The reads below only fill this
			// class's own fields.
			base.LoadValues(root);

			// XmlNode.Attributes is null for nodes that are not elements. In that case nothing
			// below runs, and the flags keep their current values instead of defaulting to true.
			// For a new instance, that means every flag stays false.
			if (root.Attributes != null)
			{
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out this._canSelectPages, root.Attributes["canselectpages"], true);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out this._canSelectNoUrl, root.Attributes["canselectnourl"], true);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out this._canSelectPageItems, root.Attributes["canselectpageitems"], true);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out this._canSelectFileAssets, root.Attributes["canselectfileassets"], true);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out this._canSelectLinkAssets, root.Attributes["canselectlinkassets"], true);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out this._canSelectImageAssets, root.Attributes["canselectimageassets"], true);
				// The attribute name "canselectgenericurl" backs CanEnterGenericUrl. Renaming it
				// would break round-tripping with stored files.
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out this._canEnterGenericUrl, root.Attributes["canselectgenericurl"], true);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out this._canEnterLinkTarget, root.Attributes["canenterlinktarget"], true);
				XmlHelper.ReadAttribute(out this._filterName, root.Attributes["filtername"]);
				XmlHelper.ReadAttribute(out this._filterCategory, root.Attributes["filtercategory"]);
				// XML attribute names are case sensitive. This name is camel-cased, unlike the
				// lower-case flag names, so a stored "placeholdertext" attribute would not be
				// found.
				XmlHelper.ReadAttribute(out this._placeholderText, root.Attributes["placeholderText"]);
			}
		}

		public override void StoreValues(XmlElement root) 
		{
			base.StoreValues(root);

			// Every flag is written, including those that are true. A false flag must be stored
			// explicitly because a missing attribute reloads as true. For example, CanSelectPages
			// false is written as "False" and reloads as false, whereas omitting the attribute
			// would turn it back on.
			root.SetAttribute("canselectpages", this._canSelectPages.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("canselectnourl", this._canSelectNoUrl.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("canselectpageitems", this._canSelectPageItems.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("canselectfileassets", this._canSelectFileAssets.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("canselectlinkassets", this._canSelectLinkAssets.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("canselectimageassets", this._canSelectImageAssets.ToString(CultureInfo.InvariantCulture));
			// This must keep the same name that LoadValues reads.
			root.SetAttribute("canselectgenericurl", this._canEnterGenericUrl.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("canenterlinktarget", this._canEnterLinkTarget.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("filtername", this._filterName);
			root.SetAttribute("filtercategory", this._filterCategory);
			// This name must match the camel-cased name that LoadValues reads.
			root.SetAttribute("placeholderText", this._placeholderText);
		}

		/// <summary>
		/// The stored value is a reference. It is shown by its readable name from the non-widget
		/// web project.
		/// </summary>
		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			// The field value is converted to a string before the lookup, so any object type is
			// accepted. The storeInformation argument is not used.
			return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), this.WebProject.NonWidgetsWebProject);
		}
		#endregion Methods
	}
}
