/*
 * A style field definition of type WebBrowser, built on the multi-line base, which holds a raw
 * initial URL and a flag for sending online module events. Both values are read from and written
 * to attributes of the definition's XML node, with the flag formatted in the invariant culture.
 * The URL is stored raw and expanded only when read, through CompletePaths of the non-widgets
 * project. InitialUri turns the expanded URL into a Uri and falls back to about:blank when it is
 * empty. Field values are formatted as plain strings.
 */
using System;
using System.Globalization;

using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions {
    public class WebStyleFieldDefinitionWebBrowser : WebStyleFieldDefinitionMultiLineBase {
        private string _rawInitialUrl;
        private bool _sendOnlineModuleEvents;

        public WebStyleFieldDefinitionWebBrowser(WebStyleBase style)
            : base(StyleFieldType.WebBrowser, style) { }

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider {
            get {
                // Each read returns a new provider bound to this definition.
                return new StyleFieldDefinitionWebBrowserPropertyGridProvider(this);
            }
        }

        private string InitialUrl {
            get {
                // Expansion runs on every read and always goes through
                // WebProject.NonWidgetsWebProject, while the raw value itself is never changed.
                return WebProject.NonWidgetsWebProject.CompletePaths(_rawInitialUrl);
            }
        }

        public Uri InitialUri {
            get {
                var url = InitialUrl;
                // A null or empty expanded URL yields about:blank; a non-empty string that is not
                // an absolute URI makes the Uri constructor throw UriFormatException.
                if (!string.IsNullOrEmpty(url))
                    return new Uri(url);
                else
                    return new Uri("about:blank");
            }
        }

        public string RawInitialUrl {
            get { return _rawInitialUrl; }
            set { _rawInitialUrl = value; }
        }

        public override bool IsHtmlFieldType {
            get { return false; }
        }

        public bool SendOnlineModuleEvents {
            get { return _sendOnlineModuleEvents; }
            set { _sendOnlineModuleEvents = value; }
        }

        public override void LoadValues(System.Xml.XmlNode root) {
            base.LoadValues(root);

            // The base values are loaded first; both attributes are read only when the node has an
            // attribute collection.
            if (root.Attributes != null) {
                XmlHelper.ReadAttribute(out _rawInitialUrl, root.Attributes["initialUrl"]);
                // The flag is parsed with the invariant culture, which matches the formatting used
                // in StoreValues, so the value survives a save and a reload.
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _sendOnlineModuleEvents, root.Attributes["sendOnlineModuleEvents"]);
            }
        }

        public override void StoreValues(System.Xml.XmlElement root) {
            base.StoreValues(root);

            // The unexpanded URL is written, so paths are completed again after each load.
            root.SetAttribute("initialUrl", _rawInitialUrl);
            root.SetAttribute("sendOnlineModuleEvents", _sendOnlineModuleEvents.ToString(CultureInfo.InvariantCulture));
        }

        public override string FormatString(object fieldValue, StoreInformation storeInformation) {
            // The store information is not used; the value is only converted to a string.
            return ConvertHelper.ToString(fieldValue);
        }
    }
}
