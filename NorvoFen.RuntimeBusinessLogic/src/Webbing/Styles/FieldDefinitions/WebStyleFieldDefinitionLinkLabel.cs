using System;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///Defines a link label.
	///</summary>
	public class WebStyleFieldDefinitionLinkLabel : WebStyleFieldDefinitionBase
	{
		private string _title;
		private string _url;

		///<summary>
		///Creates a new field definition.
		///</summary>
		public WebStyleFieldDefinitionLinkLabel(WebStyleBase style)
			: base(StyleFieldType.LinkLabel, style)
		{

		}


		/// <summary>
		/// Gets whether this element can be resized as the user wants to reconfigure a page. Always false,
		/// </summary>
		public override bool IsCapableOfBeingResizedInY
		{
			get { return false; }
		}


		/// <summary>
		/// Gets or sets the title for the link.
		/// </summary>
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		/// <summary>
		/// Gets or sets the URL.
		/// </summary>
		public string Url
		{
			get { return _url; }
			set { _url = value; }
		}

		/// <summary>
		/// Gets whether this field type holds HTML.
		/// </summary>
		public override bool IsHtmlFieldType
		{
			get { return false; }
		}

		public override bool WantShowLabel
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
				return new StyleFieldDefinitionLinkLabelPropertyGridProvider(this);
			}
		}

		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			if (root.Attributes != null)
			{
				// Title and URL are read only when the node has attributes; otherwise the previous
				// values stay unchanged.
				XmlHelper.ReadAttribute(out _title, root.Attributes["title"]);
				XmlHelper.ReadAttribute(out _url, root.Attributes["url"]);
			}
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			// Title and URL may still be null if they were never set or loaded, and they are
			// passed to SetAttribute as they are.
			root.SetAttribute("title", _title);
			root.SetAttribute("url", _url);
		}

		/// <summary>
		/// Formats the string for a publishing project.
		/// </summary>
		public override string FormatString(Object fieldValue, StoreInformation storeInformation)
		{
			// The value is published as plain text, with no lookup of a target object.
			return ConvertHelper.ToString(fieldValue);
		}
	}

}
