using System;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///Defines a soap call.
	///</summary>
	public class WebStyleFieldDefinitionSoapCall : WebStyleFieldDefinitionBase
	{
		private string _url;

		///<summary>
		///Creates a new field definition.
		///</summary>
		public WebStyleFieldDefinitionSoapCall(WebStyleBase style)
			: base(StyleFieldType.SoapCall, style)
		{
			// The display name comes from the resource string under the Line resource key.
			Name = Properties.Resources.SR_WebStyleFieldDefinitionLine_WebStyleFieldDefinitionLine_SoapCall;
		}

		/// <summary>
		/// Gets whether this element can be resized as the user wants to reconfigure a page. Never for this element type.
		/// </summary>
		public override bool IsCapableOfBeingResizedInY
		{
			get { return false; }
		}

		/// <summary>
		/// Gets or sets the url webservice to call
		/// </summary>
		public String Url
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

		/// <summary>
		/// True: Will not be visible at all in the user interface except in a single line.
		/// </summary>
		public override bool HasLabel
		{
			get { return false; }
		}

		/// <summary>
		/// True: Will not be visible in layouted versions.
		/// </summary>
		public override bool IsForGuiOnly
		{
			// Unlike the Line field, this one is not limited to the GUI, yet it is non-visual and
			// has no label.
			get { return false; }
		}

		/// <summary>
		/// True: This is a field that does not visibly store anything. It is merely there to call some webservice.
		/// </summary>
		public override bool IsNonVisual
		{
			get { return true; }
		}


		/// <summary>
		/// A provider for a property grid.
		/// </summary>
		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get
			{
				return new StyleFieldDefinitionSoapCallPropertyGridProvider(this);
			}
		}


		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			if (root.Attributes != null)
			{
				// The URL is the only setting this type stores besides those of the base.
				XmlHelper.ReadAttribute(out _url, root.Attributes["url"]);
			}
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);
			root.SetAttribute("url", _url);
		}

	}

}
