/*
 * Defines an embedded web browser field on the multi-line base that holds a raw start URL and a
 * flag for sending online module events. LoadValues and StoreValues keep the raw URL in the
 * initialUrl attribute. InitialUri completes that URL against the project's paths on each read and
 * turns it into a Uri. Unlike the other multi-line fields it is not an HTML field, and
 * FormatString returns the value as plain text.
 */
using System;
using System.Globalization;
using System.Xml;

using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionWebBrowser : WebStyleFieldDefinitionMultiLineBase 
	{
		private string _rawInitialUrl;
		private bool _sendOnlineModuleEvents;

		public WebStyleFieldDefinitionWebBrowser(WebStyleBase style) : 
			base(StyleFieldType.WebBrowser, style) 
		{
		}

		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get { return new StyleFieldDefinitionWebBrowserPropertyGridProvider(this); }
		}

		#region Properties
		/// <summary>
		/// Completion runs on every read, so the stored raw text stays unexpanded.
		/// </summary>
		private string InitialUrl
		{
			get
			{
				return this.WebProject.NonWidgetsWebProject.CompletePaths(_rawInitialUrl);	
			}
		}

		public Uri InitialUri
		{
			get
			{
				// A null or empty completed URL yields about:blank. Any other text goes to the Uri
				// constructor, which throws UriFormatException unless the text is an absolute URI.
				string initialUrlCTemp = this.InitialUrl;

				if (!string.IsNullOrEmpty(initialUrlCTemp))
				{
					return new Uri(initialUrlCTemp);
				}
				else
				{
					return new Uri("about:blank");
				}
			}
		}

		public string RawInitialUrl
		{
			get
			{
				return this._rawInitialUrl;
			}
			set
			{
				this._rawInitialUrl = value;
			}
		}

		public override bool IsHtmlFieldType
		{
			get { return false; }
		}

		public bool SendOnlineModuleEvents
		{
			get { return this._sendOnlineModuleEvents; }
			set { this._sendOnlineModuleEvents = value; }
		}
		#endregion

		#region Methods
		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			if (root.Attributes != null)
			{
				XmlHelper.ReadAttribute(out this._rawInitialUrl, root.Attributes["initialUrl"]);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out this._sendOnlineModuleEvents, root.Attributes["sendOnlineModuleEvents"]);
			}
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);
			root.SetAttribute("initialUrl", this._rawInitialUrl);
			root.SetAttribute("sendOnlineModuleEvents", this._sendOnlineModuleEvents.ToString(CultureInfo.InvariantCulture));
		}

		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			return ConvertHelper.ToString(fieldValue);
		}
		#endregion Methods
	}
}
