/*
 * Defines a fixed-height, label-less, GUI-only style field that holds an HTML annotation text,
 * persisted as a child "text" element plus a "useAlternativeRenderer" attribute. GetText either
 * returns that text untouched or passes it through makeFullHtmlDocument. That method wraps a
 * fragment into a complete HTML page, styled with the font and colors of the
 * IHtmlAnnotationEnvironment, then resolves page and item placeholders. The text is shared by
 * ListValues, LoadValues, StoreValues and GetText, so editing any one of them changes what the
 * others see.
 */
using System;
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    public sealed class WebStyleFieldDefinitionHtmlAnnotation : WebStyleFieldDefinitionMultiLineBase
    {
        /// <summary>
        /// Replaced with the absolute or project-rooted URL of the context page, or with an empty
        /// string when no page is given.
        /// </summary>
        private const string contextPageUrlPlaceholder = "{context-page-url}";
        /// <summary>
        /// Start of "{context-item-KEY}" placeholders; KEY runs up to the next '}' and is looked up
        /// in the live values. The prefix is 14 characters long.
        /// </summary>
        private const string contextItemPlaceholderPrefix = "{context-item-";

        private string _text;
        private bool _useAlternativeRenderer;

        /// <summary>
        ///  Web style field definition html annotation class constructor
        /// </summary>
        public WebStyleFieldDefinitionHtmlAnnotation(WebStyleBase style)
            : base(StyleFieldType.HtmlAnnotation, style)
        {
            // Repeated at the end of LoadValues, so this setting survives loading.
            IncludeInSpellCheck = false;
            Name = Resources.Str_WebStyleFieldDefinitionHtmlAnnotation_HtmlAnnotation;
        }

        /// <summary>
        ///  指定型が capable of being resized in Y か を決める
        /// </summary>
        /// <returns>指定型が capable of being resized in Y なら true , それ以外なら false </returns>
        public override bool IsCapableOfBeingResizedInY
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        ///  list values
        /// </summary>
        public override string ListValues
        {
            // ListValues is mapped onto the annotation text, so reading or setting it reads or
            // sets the same string that GetText renders.
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        ///  指定型が HTML field type か を決める
        /// </summary>
        /// <returns>指定型が HTML field type なら true , それ以外なら false </returns>
        public override bool IsHtmlFieldType
        {
            get { return true; }
        }

        /// <summary>
        ///  プロパティ グリッド プロバイダ
        /// </summary>
        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            get { return new StyleFieldDefinitionHtmlAnnotationPropertyGridProvider(this); }
        }

        /// <summary>
        ///  has label
        /// </summary>
        public override bool HasLabel
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        ///  代替レンダラを使用する
        /// </summary>
        public bool UseAlternativeRenderer
        {
            get { return _useAlternativeRenderer; }
            set { _useAlternativeRenderer = value; }
        }

        /// <summary>
        ///  指定型が for GUI only か を決める
        /// </summary>
        /// <returns>指定型が for GUI only なら true , それ以外なら false </returns>
        public override bool IsForGuiOnly
        {
            get { return true; }
        }

        /// <summary>
        ///  単一行として扱う
        /// </summary>
        public override bool TreatAsSingleLine
        {
            get { return true; }
            // The assigned value is ignored and true is always passed to the base, so the field
            // cannot be switched to multi-line.
            set { base.TreatAsSingleLine = true; }
        }

        /// <summary>
        ///  Want show label
        /// </summary>
        public override bool WantShowLabel
        {
            get
            {
                return false;
            }
        }

        private static string defaultEncoding
        {
            get { return "unicode"; }
        }

        /// <summary>
        ///  値を読込む
        /// </summary>
        /// <param name="root">【root】のThis value is used for processing.</param>
        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);
            var node = root.SelectSingleNode("text");
            if (node != null)
            {
                // Reads InnerText, so any markup in the stored element comes back as plain
                // characters of the annotation.
                _text = node.InnerText;
            }
            if (root.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _useAlternativeRenderer, root.Attributes["useAlternativeRenderer"]);
            }
            // Forces spell checking off again after base loading, whatever that loading read.
            IncludeInSpellCheck = false;
        }

        /// <summary>
        ///  値を保存する
        /// </summary>
        /// <param name="root">【root】のThis value is used for processing.</param>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);
            if (root.OwnerDocument != null)
            {
                // The annotation is written as element text rather than an attribute, and
                // InnerText escapes its markup. It is skipped when the element has no owner
                // document.
                var node = root.OwnerDocument.CreateElement("text");
                node.InnerText = _text;
                root.AppendChild(node);
            }
            // bool.ToString() gives "True" or "False" in every culture, which is what LoadValues
            // reads back.
            root.SetAttribute("useAlternativeRenderer", _useAlternativeRenderer.ToString());
        }

        /// <summary>
        ///  文字列 に書式を適用する
        /// </summary>
        /// <param name="fieldValue">【fieldValue】のThis value is used for processing.</param>
        /// <param name="storeInformation">【storeInformation】のThis value is used for processing.</param>
        /// <returns>値を含むオブジェクト文字列</returns>
        public override string FormatString(object fieldValue, StoreInformation storeInformation)
        {
            return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), WebProject.NonWidgetsWebProject);
        }

        /// <summary>
        ///  テキスト を取得する
        /// </summary>
        /// <param name="env">【env】のThis value is used for processing.</param>
        /// <param name="contextPage">【contextPage】のThis value is used for processing.</param>
        /// <param name="liveOtherValues">【liveOtherValues】のThis value is used for processing.</param>
        /// <returns>尋ねた値を返す</returns>
        public string GetText(IHtmlAnnotationEnvironment env, WebPage contextPage, ISimpleLiveNameValueStorage liveOtherValues)
        {
            if (UseAlternativeRenderer)
            {
                // The alternative renderer gets the raw text with no wrapping and no placeholder
                // substitution.
                return _text;
            }
            else
            {
                return makeFullHtmlDocument(env, _text, contextPage, liveOtherValues);
            }
        }

        private static string makeFullHtmlDocument(IHtmlAnnotationEnvironment env, string text, WebPage contextPage, ISimpleLiveNameValueStorage liveOtherValues)
        {
            // Text already containing "<html" in any letter case is treated as a complete document
            // and returned as is. Its placeholders are then left unresolved.
            if (string.IsNullOrEmpty(text) || !text.ToLowerInvariant().Contains("<html"))
            {
                var str = getStaticDocumentBodyHtml(env, "utf-8");
                // Content is inserted after the CSS has been built, so placeholders the user typed
                // into the text are still present for the next step. For example, "  <p>Hi
                // {context-page-url}</p> " is trimmed before insertion.
                var s = str.Replace("{content}", text == null ? string.Empty : text.Trim());
                // Runs over the whole wrapped page, so placeholders in the template and in the
                // user content are both resolved.
                s = replacePagePlaceholders(s, contextPage, liveOtherValues);
                return s;
            }
            return text;
        }

        private static string replacePagePlaceholders(string result, WebPage contextPage, ISimpleLiveNameValueStorage liveOtherValues)
        {
            if (!string.IsNullOrEmpty(result))
            {
                if (result.Contains(contextPageUrlPlaceholder))
                {
                    // Every occurrence is replaced with the same URL.
                    result = result.Replace(contextPageUrlPlaceholder, getPageUrl(contextPage));
                }
                // Without live values, item placeholders stay in the output unchanged.
                if (liveOtherValues == null)
                {
                    return result;
                }
                var indexCur = 0;
                indexCur = result.IndexOf(contextItemPlaceholderPrefix, indexCur, StringComparison.Ordinal);
                while (indexCur >= 0)
                {
                    // The search for '}' starts after the prefix. If no brace follows, IndexOf
                    // returns -1, which satisfies the break test below.
                    var indexEnding = result.IndexOf('}', indexCur + contextItemPlaceholderPrefix.Length);
                    if (indexEnding <= indexCur)
                    {
                        break;
                    }
                    // Trace for "a{context-item-title}b": indexCur=1 and indexEnding=20, so key =
                    // Substring(15, 5) = "title" and whole = Substring(1, 20) =
                    // "{context-item-title}".
                    var key = result.Substring(indexCur + contextItemPlaceholderPrefix.Length, indexEnding - (indexCur + contextItemPlaceholderPrefix.Length));
                    var whole = result.Substring(indexCur, indexEnding - indexCur + 1);

                    var replacement = liveOtherValues.GetValueForKey(key, string.Empty);
                    // Replace swaps every occurrence of the same placeholder at once. Later
                    // searches therefore find only different keys.
                    result = result.Replace(whole, replacement);
                    // Skips past the inserted value, so placeholder-like text inside a replacement
                    // is not expanded again.
                    indexCur += replacement.Length;
                    indexCur = result.IndexOf(contextItemPlaceholderPrefix, indexCur, StringComparison.Ordinal);
                }
                return result;
            }
            else
            {
                return result;
            }
        }

        private static string getPageUrl(WebPage contextPage)
        {
            if (contextPage == null)
            {
                return string.Empty;
            }
            // Computes the page URL relative to a temporary in-memory page at folder "/". The
            // primary template project is used for both sides of the link.
            var url = contextPage.WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(
                new WebPage(contextPage.ProjectFolder)
                {
                    IsTemporaryInMemoryOnly = true,
                    FolderName = "/",
                    ProjectFolder = contextPage.ProjectFolder,
                },
                contextPage, contextPage.WebProject.SettingsTemplateLink.PrimaryTemplateProject,
                contextPage.WebProject.SettingsTemplateLink.PrimaryTemplateProject,
                new StoreInformation(OutputFlavor.OutputFlavor), false);
            if (UrlAbsoluter.IsAbsoluteUrl(url))
            {
                return url;
            }
            // A relative result is prefixed with the project's web address including its protocol,
            // so the placeholder always yields a full URL when the address is set.
            var combined = ZlpPathHelper.CombineVirtual(contextPage.WebProject.SettingsGeneral.WwwAddressWithProtocol, url);
            return combined;
        }

        private static string getStaticDocumentBodyHtml(IHtmlAnnotationEnvironment env, string charSet)
        {
            var fontFace = env.FontFace;
            var fontPoint = env.FontSizeInPt;
            // Formatting with the invariant culture keeps a period as the decimal separator if the
            // point size is fractional. An example result is "font-family: Arial; font-size: 9pt;
            // ".
            var fontStyle = string.Format(CultureInfo.InvariantCulture, "font-family: {0}; font-size: {1}pt; ", fontFace, fontPoint);
            var css = @"body { {font-style}; margin: 0; padding:0; border: 0; color: {text-color}; } 
				li { margin-bottom: 5pt; } 
				a { color: {link-color}; } 
				table { {font-style}; } 
				tr { {font-style}; } 
				th { padding:1px; border-top: 2px inset #777; border-right: 2px inset #fff; border-bottom: 2px inset #aaa; border-left: 2px inset #fff; font-weight: bold; {font-style}; } 
				td { padding: 1px; border: 2px inset #fff; {font-style}; }";
            // All rules share one font declaration, so tables and cells match the body text.
            css = css.Replace("{font-style}", fontStyle);
            // Each channel is written as two uppercase hex digits; R=255, G=0, B=128 becomes
            // "#FF0080".
            css = css.Replace("{link-color}",
                              string.Format("#{0:X02}{1:X02}{2:X02}", env.LinkColor.R, env.LinkColor.G, env.LinkColor.B));
            css = css.Replace("{text-color}",
                              string.Format("#{0:X02}{1:X02}{2:X02}", env.TextColor.R, env.TextColor.G, env.TextColor.B));

            var str =
                @"<html>
					<head>
						<style>
							{inline-css}
						</style>
					</head>
					<body>{content}</body>
				</html>";
            // "{content}" is left in place here for makeFullHtmlDocument to fill in.
            str = str.Replace("{inline-css}", css);

            str = str.Replace("{charset}", string.IsNullOrEmpty(charSet) ? defaultEncoding : charSet);
            return str;
        }
    }
}
