/*
 * Defines a style field that holds a block of HTML shown as an annotation. The HTML is kept in
 * _text: ListValues reads and writes it raw, LoadValues and StoreValues move it to and from a
 * "text" child element, and Text returns it wrapped as a complete HTML document. The field reports
 * itself as HTML, GUI-only, without a label and excluded from spell checking. The constructor
 * clears the spell-check flag, and LoadValues clears it again after base.LoadValues, so it ends up
 * false whatever the base call sets.
 */
using System;
using System.Drawing;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    public class WebStyleFieldDefinitionHtmlAnnotation : WebStyleFieldDefinitionMultiLineBase
    {
        public WebStyleFieldDefinitionHtmlAnnotation(WebStyleBase style) : base(StyleFieldType.HtmlAnnotation, style)
        {
            IncludeInSpellCheck = false;

            Name = Resources.Str_WebStyleFieldDefinitionHtmlAnnotation_HtmlAnnotation;
        }

        #region public override void LoadValues(XmlNode root)
        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);

            // A missing "text" element leaves _text as it was. A null InnerText is stored as an
            // empty string.
            XmlNode textNode = root.SelectSingleNode("text");
            if (textNode != null)
            {
                _text = textNode.InnerText;

                if (_text == null)
                {
                    _text = string.Empty;
                }
            }

            IncludeInSpellCheck = false;
        }
        #endregion

        #region public override void StoreValues(XmlElement root)
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);

            // The element is created from root's OwnerDocument so that it belongs to the same
            // document and can be appended to root.
            XmlElement textNode = root.OwnerDocument.CreateElement("text");
            textNode.InnerText = _text;
            root.AppendChild(textNode);
        }
        #endregion

        #region public override string FormatString(object fieldValue, StoreInformation storeInformation)
        /// <summary>
        /// Converts the value to a string and passes it, with WebProject.NonWidgetsWebProject, to
        /// WebHelper.GetUserReadableObjectName.
        /// </summary>
        public override string FormatString(object fieldValue, StoreInformation storeInformation)
        {
            string val = ConvertHelper.ToString(fieldValue);
            return WebHelper.GetUserReadableObjectName(val, WebProject.NonWidgetsWebProject);
        }
        #endregion


        #region string _text, public string Text { get; }
        private string _text;
        public string Text
        {
            get
            {
                // Builds a new document from _text on each read; the stored value is never
                // changed.
                return WebStyleFieldDefinitionHtmlAnnotation.makeFullHtmlDocument(_text);
            }
        }
        #endregion

        #region public bool HasListValues { get; }

        /// <summary>
        /// Not an override, and returns true in every case.
        /// </summary>
        public bool HasListValues
        {
            get
            {
                return true;
            }
        }
        #endregion
        #region public override string ListValues { get; set; }

        public override string ListValues
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }
        #endregion

        #region public override bool IsHtmlFieldType { get; }

        public override bool IsHtmlFieldType
        {
            get { return true; }
        }
        #endregion

        #region public override bool HasLabel { get; }
        public override bool HasLabel
        {
            get { return false; }
        }
        #endregion

        #region public override bool IsForGuiOnly { get; }
        public override bool IsForGuiOnly
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region private static string makeFullHtmlDocument(string text)
        /// <summary>
        /// Text that contains "&lt;html" anywhere, in any letter case, is returned as it is. Any
        /// other text is trimmed and placed into the template body. For example, "
        /// &lt;b&gt;Hi&lt;/b&gt; " becomes &lt;body&gt;&lt;b&gt;Hi&lt;/b&gt;&lt;/body&gt;. Null or
        /// empty text gives the template with an empty body.
        /// </summary>
        private static string makeFullHtmlDocument(string text)
        {
            if (string.IsNullOrEmpty(text) || !text.ToLowerInvariant().Contains("<html"))
            {
                string html = getStaticDocumentBodyHtml("utf-8");
                string result = html.Replace("{content}", (text == null) ? string.Empty : text.Trim());
                return result;
            }
            else
            {
                return text;
            }
        }
        #endregion

        #region private static string getStaticDocumentBodyHtml(string charSet)
        private static string getStaticDocumentBodyHtml(string charSet)
        {
            // The size comes from the WinForms default font at the time of the call. It is
            // formatted with the invariant culture so the decimal separator is always a dot: 8.25
            // gives "8.25pt", never "8,25pt".
            float fontSizePoint = System.Windows.Forms.Control.DefaultFont.SizeInPoints;
            string fontStyle = string.Format(System.Globalization.CultureInfo.InvariantCulture, "font-family: {0}; font-size: {1}pt; ", "Verdana", fontSizePoint);

            // Each {font-style} placeholder is replaced with the Verdana font declaration, so the
            // body, tables, rows and cells all get the same font.
            string inlineCss = 
@"body { {font-style}; margin: 0; padding:0; border: 0; } 
				li { margin-bottom: 5pt; } 
				a { color: blue; } 
				table { {font-style}; } 
				tr { {font-style}; } 
				th { padding:1px; border-top: 2px inset #777; border-right: 2px inset #fff; border-bottom: 2px inset #aaa; border-left: 2px inset #fff; font-weight: bold; {font-style}; } 
				td { padding: 1px; border: 2px inset #fff; {font-style}; }";
            inlineCss = inlineCss.Replace("{font-style}", fontStyle);

            string html =
@"<html>
					<head>
						<style>
							{inline-css}
						</style>
					</head>
					<body>{content}</body>
				</html>";

            // Fills in the CSS but leaves {content} in place; makeFullHtmlDocument replaces it.
            html = html.Replace("{inline-css}", inlineCss);
            if (string.IsNullOrEmpty(charSet))
            {
                html = html.Replace("{charset}", defaultEncoding);
            }
            else
            {
                html = html.Replace("{charset}", charSet);
            }

            return html;
        }
        #endregion

        #region private static string defaultEncoding { get; }
        /// <summary>
        /// Used only when charSet is null or empty.
        /// </summary>
        private static string defaultEncoding
        {
            get
            {
                return "unicode";
            }
        }
        #endregion
    }
}
