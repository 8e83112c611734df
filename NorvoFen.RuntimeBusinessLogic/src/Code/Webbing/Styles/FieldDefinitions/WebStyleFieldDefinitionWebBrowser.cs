/*
 * Defines a multi-line style field holding a browser start address and a flag for sending online
 * module events. Both are read and written as XML attributes alongside the base class's values.
 */
using System;
using System.Xml;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Data;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionWebBrowser : WebStyleFieldDefinitionMultiLineBase
	{
		public WebStyleFieldDefinitionWebBrowser(WebStyleBase style)
			: base(StyleFieldType.WebBrowser, style)
		{
		}

		public override void LoadValues(XmlNode root)
		{
			// The attribute names here must match the ones written in StoreValues so a stored
			// definition reads back unchanged.
			base.LoadValues(root);
			XmlHelper.ReadAttribute(out _rawInitialUrl, root.Attributes["initialUrl"]);
			XmlHelper.ReadAttribute(out _sendOnlineModuleEvents, root.Attributes["sendOnlineModuleEvents"]);
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);
			root.SetAttribute("initialUrl", _rawInitialUrl);
			root.SetAttribute("sendOnlineModuleEvents", _sendOnlineModuleEvents.ToString());
		}

		public override string FormatString(object fieldValue)
		{
			return ConvertHelper.ToString(fieldValue);
		}

		public string InitialUrl
		{
			// The raw value is expanded through the current web project, not through one tied to
			// this style.
			get{return WebProject.CurrentWebProject.CompletePaths(_rawInitialUrl);}
		}

		public Uri InitialUri
		{
			get
			{
				string url = this.InitialUrl;
				// A null or empty address becomes about:blank; anything else must be an absolute
				// URI, or the Uri constructor throws.
				if (string.IsNullOrEmpty(url)){return new Uri("about:blank");}
				return new Uri(url);
			}
		}

		public string RawInitialUrl
		{
			get{return _rawInitialUrl;}
			set{_rawInitialUrl = value;}
		}

		string _rawInitialUrl;

		public override bool IsHtmlFieldType
		{
			get{return false;}
		}

		public bool SendOnlineModuleEvents
		{
			get{return _sendOnlineModuleEvents;}
			set{_sendOnlineModuleEvents=value;}
		}

		private bool _sendOnlineModuleEvents;
	}
}
