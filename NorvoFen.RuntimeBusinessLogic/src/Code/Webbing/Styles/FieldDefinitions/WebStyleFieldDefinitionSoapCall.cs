using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Code.Imex.Base.Form.Helper;
using Zeta.EnterpriseLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions
{
	/// <summary>Defines a soap call field.</summary>
	public class WebStyleFieldDefinitionSoapCall : WebStyleFieldDefinitionBase
	{
		/// <summary>Initializes this instance.</summary>
		/// <param name="style">Tell the style this field belongs to.</param>
		public WebStyleFieldDefinitionSoapCall(WebStyleBase style) : base(StyleFieldType.SoapCall, style)
		{
			// The field gets a default display name from the resources when it is created.
			Name = Properties.Resources.SR_WebStyleFieldDefinitionLine_WebStyleFieldDefinitionLine_SoapCall;
		}

		/// <summary>Load the values from the XML representation.</summary>
		/// <param name="root">The XML representation.</param>
		public override void LoadValues(XmlNode root)
		{
			// base
			base.LoadValues(root);

			// this
			XmlHelper.ReadAttribute(out _url, root.Attributes["url"]);
		}

		/// <summary>Store the values to the XML representation.</summary>
		/// <param name="root">The XML representation.</param>
		public override void StoreValues(XmlElement root)
		{
			// base
			base.StoreValues(root);

			// this
			root.SetAttribute("url", _url);
		}

		#region information
		/// <summary>Gets or sets the URL.</summary>
		public string Url
		{
			get { return _url; }
			set { _url = value; }
		}
		#endregion

		#region display related
		/// <summary>Gets a value indicating whether field is plain text or html.</summary>
		public override bool IsHtmlFieldType
		{
			// The field holds a URL for a web service call, not HTML.
			get { return false; }
		}

		/// <summary>Gets a value indicating whether the field definition is in fact a label.</summary>
		public override bool HasLabel
		{
			get { return false; }
		}

		/// <summary>Gets a value indicating whether field definition appears only in frontend GUI.</summary>
		public override bool IsForGuiOnly
		{
			get { return false; }
		}

		/// <summary>Gets a value indicating whether the field definition is in fact a non-visual field.</summary>
		public override bool IsNonVisual
		{
			// The field is non-visual, so it is not shown as an input on the page.
			get { return true; }
		}
		#endregion

		/// <summary>Gets the property grid provider.</summary>
		public override Helper.StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			// A new grid provider is created on each access, bound to this definition.
			get { return new GridProvider.StyleFieldDefinitionSoapCallPropertyGridProvider(this); }
		}

		/// <summary>Stores the url.</summary>
		private string _url;
	}
}
