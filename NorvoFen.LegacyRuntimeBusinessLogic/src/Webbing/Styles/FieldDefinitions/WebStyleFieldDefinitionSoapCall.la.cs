/*
 * Defines a non-visual field type that holds a URL for a SOAP call. It has no label, is not
 * GUI-only and cannot be resized in height. It keeps its URL in the url attribute, which
 * LoadValues reads and StoreValues writes after the base values.
 */
using System.Xml;

using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionSoapCall : WebStyleFieldDefinitionBase 
	{
		private string _url;

		public WebStyleFieldDefinitionSoapCall(WebStyleBase style) : 
			base(StyleFieldType.SoapCall, style) 
		{
			// New instances get their name from a resource string rather than from the caller.
			this.Name = Resources.SR_WebStyleFieldDefinitionLine_WebStyleFieldDefinitionLine_SoapCall;
		}

		#region Properties
		public override bool IsCapableOfBeingResizedInY { get { return false; } }

		public string Url
		{
			get
			{
				return this._url;
			}
			set
			{
				this._url = value;
			}
		}

		public override bool IsHtmlFieldType
		{
			get { return false; }
		}


		public override bool HasLabel
		{
			get { return false; }
		}

		public override bool IsForGuiOnly
		{
			get { return false; }
		}

		public override bool IsNonVisual
		{
			get { return true; }
		}

		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get { return new StyleFieldDefinitionSoapCallPropertyGridProvider(this); }
		}
		#endregion Properties

		#region Methods
		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			if (root.Attributes != null)
			{
				XmlHelper.ReadAttribute(out this._url, root.Attributes["url"]);
			}
		}

		public override void StoreValues(XmlElement root) 
		{
			base.StoreValues(root);
			// The raw URL is written unchanged, and LoadValues reads the same attribute back into
			// _url.
			root.SetAttribute("url", this._url);
		}
		#endregion Methods
	}
}
