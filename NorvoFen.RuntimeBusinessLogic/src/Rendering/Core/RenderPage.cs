/*
 * Renders one web page from its template into preview and/or output files, and reformats style
 * field values for articles and database items. CreatePage reads the template, passes the text
 * through RenderDispatcher, media-link rewriting and the engine plug-in, then writes one file per
 * requested flavor. Preview output keeps expanded inline-editing placeholders and has scripts
 * stripped. Final output has the placeholders removed, may get absolute URLs, and may be
 * compressed. A page attribute can switch the shared engine to absolute URLs for the page's
 * lifetime. Disposal or finalization restores that setting, so each RenderPage should be disposed
 * once rendering ends.
 */
using System;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template.Core;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core
{
    public class RenderPage : IRenderEnvironment, IDisposable
    {
        private readonly RenderEngine _engine;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly IRenderingInputOutputContexts _inputOutputContexts;
        private readonly ILogTarget _log;
        private readonly bool _mustRestore;
        private readonly WebPage _page;
        private readonly WebProjectFolder _projectFolder;
        private readonly bool _restoreValue;
        private readonly StoreInformation _storeInformation;
        private readonly WebSettingsTemplateLink _templateLink;
        private readonly TemplateProject _templateProject;
        private readonly RenderStyles _styles = new RenderStyles();
        private readonly WebProject _webProject;

        /// <summary>
        /// Rejects project-folder pages, which can never be rendered. A null page is accepted and
        /// leaves the folder unset.
        /// </summary>
        public RenderPage(IRuntimeBusinessLogicHost host, RenderEngine engine, WebPage page,
            WebSettingsTemplateLink templateLink, IRenderingInputOutputContexts inputOutputContexts, ILogTarget log,
            StoreInformation storeInformation)
        {
            _host = host;
            _engine = engine;
            _webProject = _engine.WebProject;
            _page = page;
            _templateLink = templateLink;
            _inputOutputContexts = inputOutputContexts;
            _log = log;
            _storeInformation = storeInformation.Clone();
            _templateProject = templateLink == null ? null : templateLink.GetTemplateProject();
            if(page != null)
            {
                _projectFolder = page.ProjectFolder;
            }
            if(page != null && page.Type == PageType.ProjectFolder)
            {
                throw new ArgumentException("ProjectFolders are pages but never can get rendered.", "page");
            }
            // The page attribute overrides the engine-wide flag while this page exists. The
            // previous value is saved in _restoreValue, and doDispose writes it back.
            if(page != null && page.GetInheritedAttributeValue("make-all-rendered-urls-absolute").ToBoolean())
            {
                _restoreValue = _engine.MakeAllRenderedUrlsAbsolute;
                _mustRestore = true;
                _engine.MakeAllRenderedUrlsAbsolute = true;
            }
        }

        public string TemplateFileName { get; private set; }

        public RenderStyles Styles
        {
            get { return _styles; }
        }

        public WebProjectFolder ProjectFolder
        {
            get
            {
                // Throws rather than returning an empty folder, so callers can rely on a usable
                // folder.
                if(_projectFolder.IsNullOrEmpty())
                {
                    throw new Exception("ProjectFolder must be present.");
                }
                return _projectFolder;
            }
        }

        public WebSettingsTemplateLink TemplateLink
        {
            get { return _templateLink; }
        }

        void IDisposable.Dispose()
        {
            GC.SuppressFinalize(this);
            doDispose();
        }



        public IRenderPlugIn PlugIn
        {
            get { return _engine.PlugIn; }
            set { _engine.PlugIn = value; }
        }

        public RenderPage Page
        {
            get { return this; }
        }

        public RenderEngine Engine
        {
            get { return _engine; }
        }

        public RenderDispatcher Dispatcher
        {
            get { throw new NotImplementedException("It is not possible to access the render dispatcher from within the render page."); }
        }

        public ILogTarget Log
        {
            get { return _log; }
        }

        public WebPage WebPage
        {
            get { return _page; }
        }

        public WebProject WebProject
        {
            get { return _webProject; }
        }

        public TemplateProject TemplateProject
        {
            get { return _templateProject; }
        }

        /// <summary>
        /// Preview and Output are independent bits of StoreInformation.OutputFlavor, so one call
        /// can write zero, one or two files. CurrentlyRenderedOutputFlavor tells code running
        /// during rendering which flavor is in progress. It is reset to None before the page is
        /// marked built.
        /// </summary>
        public void CreatePage()
        {
            TemplateFileName = TemplateHelper.GetPageTemplateFilePath(_page, TemplateProject).FullName;

            Encoding templateEncoding;
            string renderText = TemplateProject.TemplateFileManager.GetTemplateFileContent(new ZlpFileInfo(TemplateFileName), out templateEncoding);

            // Preview-Flavor.
            string somethingToStore = renderText;
            if((_engine.StoreInformation.OutputFlavor & OutputFlavor.Preview) != 0)
            {
                _engine.CurrentlyRenderedOutputFlavor = OutputFlavor.Preview;
                renderText = renderCode(renderText);
                // The true argument and the extended expansion turn the placeholders into editable
                // markup for the preview file only.
                writeCode(new PreviewManager(_host).ExpandInlineEditingPlaceholdersExtended(renderText, true), _host.WrittenTextFileEncoding, _host.WriteTextFilesWithBomIfApplicable, OutputFlavor.Preview);
            }

            // Output-Flavor.
            if((_engine.StoreInformation.OutputFlavor & OutputFlavor.Output) != 0)
            {
                _engine.CurrentlyRenderedOutputFlavor = OutputFlavor.Output;
                somethingToStore = renderCode(somethingToStore);
                // Placeholders are stripped before absolute-URL conversion, so no editing markup
                // reaches the output file.
                writeCode(checkMakeAbsoluteUrls(PreviewManager.RemoveInlineEditingPlaceholders(somethingToStore, false)), _host.WrittenTextFileEncoding, _host.WriteTextFilesWithBomIfApplicable, OutputFlavor.Output);
            }

            _engine.CurrentlyRenderedOutputFlavor = OutputFlavor.None;
            Engine.SetPageBuilt(_page);
        }

        /// <summary>
        /// Order matters: the dispatcher replaces renderText through the ref parameter, and the
        /// constructed object itself is discarded. Media links are then rewritten, and the plug-in
        /// sees the fully expanded text last.
        /// </summary>
        private string renderCode(string renderText)
        {
            // ReSharper disable once ObjectCreationAsStatement
            new RenderDispatcher(_host, this, _inputOutputContexts, ref renderText);

            // Convert template links to media folders, e.g. "../_media/xyz.png" to "bitsinmotion/_media/xyz.png".
            convertTemplateMediaLinks(ref renderText);

            if(PlugIn != null)
            {
                renderText = PlugIn.OnRenderPage(renderText, this);
            }
            return renderText;
        }

        /// <summary>
        /// Only acts when the engine flag is set, either globally or by this page's constructor.
        /// The base URL is the site address joined with the page's virtual output path, and
        /// relative URLs are resolved against it.
        /// </summary>
        private string checkMakeAbsoluteUrls(string renderText)
        {
            if(_engine.MakeAllRenderedUrlsAbsolute)
            {
                string localUrl = ZlpPathHelper.CombineVirtual(WebProject.SettingsGeneral.WwwAddressWithProtocol, WebProject.PageManager.GetVirtualRelativePageOutputFilePath(WebPage, TemplateProject, false));
                renderText = PreviewManager.RemoveInlineEditingPlaceholders(renderText, false);
                return UrlAbsoluter.MakeUrlsAbsolute(renderText, localUrl);
            }
            return renderText;
        }

        private void writeCode(string renderedText, Encoding encoding, bool useBomIfApplicable, OutputFlavor outputFlavor)
        {
            // The StoreInformation clone carries the flavor, so preview and output files get
            // separate destination paths.
            string destinationPath = _inputOutputContexts.GetOutputFilePath(_page, TemplateProject, _storeInformation.Clone(outputFlavor)).FullName;

            // Write File.
            var destinationFilePath = new ZlpFileInfo(destinationPath);

            // Preview files are never compressed and have scripts removed. Output files go through
            // the compression processor.
            if(outputFlavor == OutputFlavor.Preview)
            {
                UnicodeString.WriteTextFile(destinationFilePath, FileOperations.ScriptRemover.RemoveScripts(renderedText), encoding, useBomIfApplicable, UnicodeString.HtmlCharSetChange.Leave);
            }
            else
            {
                var ep = new FileOperations.CompressionProcessor(
                    destinationFilePath,
                    addCompressionBooleanFlag(_webProject.SettingsGeneral.CompressCssFiles, "compress-css"),
                    addCompressionBooleanFlag(_webProject.SettingsGeneral.CompressJavaScriptFiles, "compress-js"),
                    addCompressionBooleanFlag(_webProject.SettingsGeneral.CompressHtmlFiles, "compress-html"),
                    _webProject.SettingsGeneral.WrittenTextFileEncoding);

                // When the processor reports nothing to compress, the text is written unchanged.
                string renderedTextWithComprresionApplied = ep.HasAnythingToCompress ? ep.CheckCompress(renderedText) : renderedText;
                UnicodeString.WriteTextFile(destinationFilePath, renderedTextWithComprresionApplied, encoding, useBomIfApplicable,
                    UnicodeString.HtmlCharSetChange.Leave);
            }
        }

        /// <summary>
        /// Compression happens only when the project setting is on and a page exists. An absent
        /// page attribute then means compress. For example, CompressCssFiles true with compress-css
        /// set to "false" on the page gives false.
        /// </summary>
        private bool addCompressionBooleanFlag(bool flag, string attributeName)
        {
            if(!flag || _page == null)
            {
                return false;
            }
            WebAttribute attribute = _page.GetAttributeByName(attributeName);
            return attribute == null || attribute.Value.ToBoolean(true);
        }

        private void convertTemplateMediaLinks(ref string renderText)
        {
            string relativePath;
            string relativeMediaPath;
            GetRelativeMediaPath(_page, out relativePath, out relativeMediaPath);
            renderText = renderText.Replace("../_media", relativeMediaPath);
        }

        /// <summary>
        /// Computes the relative path from the page's folder to /_media and that path without the
        /// /_media suffix. A folder name starting with "/" is used alone, without the root folder.
        /// Otherwise, root and folder are joined. For example, root "root" with folder "sub" gives
        /// "root/sub/". With an empty folder the result is "root/", because the separator slash is
        /// added only when both parts are non-empty.
        /// </summary>
        public static void GetRelativeMediaPath(WebPage page, out string relativePath, out string relativeMediaPath)
        {
            string fn = page.FolderName;
            if(string.IsNullOrEmpty(fn))
            {
                // A null FolderName, as set by TemplateFileProcessor on the global page, is
                // treated as empty here.
                fn = string.Empty;
            }
            string rn = page.RootFolderName;
            if(!string.IsNullOrEmpty(rn) && !string.IsNullOrEmpty(fn))
            {
                rn = rn + "/";
            }
            if(fn == null)
            {
                throw new Exception("Page folder name is NULL.");
            }
            if(fn.StartsWith("/"))
            {
                relativeMediaPath = page.WebProject.PageManager.GetRelativePathFromTo(page.FolderName + "/", "/_media");
            }
            else
            {
                relativeMediaPath = page.WebProject.PageManager.GetRelativePathFromTo(rn + fn + "/", "/_media");
            }
            // Cuts the last seven characters. For example, "../../_media" (12 chars) gives
            // "../..", which then gets a trailing slash. Math.Max keeps Substring from failing on
            // results shorter than "/_media".
            relativePath = relativeMediaPath.Substring(0, Math.Max(0, relativeMediaPath.Length - "/_media".Length));
            if(!string.IsNullOrEmpty(relativePath))
            {
                relativePath = relativePath.SetForwardSlashEnd();
            }
        }

        ~RenderPage()
        {
            doDispose();
        }

        /// <summary>
        /// Shared by Dispose and the finalizer. It only restores the engine's absolute-URL flag if
        /// the constructor changed it.
        /// </summary>
        private void doDispose()
        {
            if(_mustRestore)
            {
                _engine.MakeAllRenderedUrlsAbsolute = _restoreValue;
            }
        }
    }


    // ------------------------------------------------------------------------


    public class RenderStyles
    {
        /// <summary>
        /// Rewrites only multiline-with-breaks, date-time and URL-select fields of the article's
        /// bubbled style. The item's own Values dictionary is changed in place and returned.
        /// Without a style or field definitions, the values come back unchanged.
        /// </summary>
        public StringObjectDictionary ApplyStyleFormat(WebArticle item)
        {
            WebArticleStyle style = item.GetStyle(WebStyleLookupKind.Bubble);
            StringObjectDictionary values = item.Values;
            if(!style.IsNullOrEmpty() && style.FieldDefinitions != null)
            {
                foreach(WebStyleFieldDefinitionBase fieldDefinition in style.FieldDefinitions)
                {
                    switch(fieldDefinition.FieldType)
                    {
                        case StyleFieldType.TextBoxMultiLineBR:
                            values[fieldDefinition.Name] = formatMultilineBreak(values[fieldDefinition.Name]);
                            break;

                        case StyleFieldType.DateTime:
                            values[fieldDefinition.Name] = formatDateTime(values[fieldDefinition.Name]);
                            break;

                        case StyleFieldType.UrlSelect:
                            values[fieldDefinition.Name] = formatUrl(values[fieldDefinition.Name]);
                            break;
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Same field rewriting as the article overload, using the database item's element style.
        /// </summary>
        public StringObjectDictionary ApplyStyleFormat(WebDatabaseItem item)
        {
            WebStyleBase style = item.ElementStyle;
            StringObjectDictionary values = item.Values;
            foreach(WebStyleFieldDefinitionBase fieldDefinition in style.FieldDefinitions)
            {
                switch(fieldDefinition.FieldType)
                {
                    case StyleFieldType.TextBoxMultiLineBR:
                        values[fieldDefinition.Name] = formatMultilineBreak(values[fieldDefinition.Name]);
                        break;

                    case StyleFieldType.DateTime:
                        values[fieldDefinition.Name] = formatDateTime(values[fieldDefinition.Name]);
                        break;

                    case StyleFieldType.UrlSelect:
                        values[fieldDefinition.Name] = formatUrl(values[fieldDefinition.Name]);
                        break;
                }
            }
            return values;
        }

        private static object formatMultilineBreak(object value)
        {
            if(value == null || value.ToString().Length <= 0)
            {
                return string.Empty;
            }
            string temp = ConvertHelper.ToString(value);
            // Text containing "<" or ">" is taken as HTML and left as is, so existing markup gets
            // no extra breaks.
            bool containsNoHtmlCode = temp.IndexOf("<", StringComparison.Ordinal) < 0 && temp.IndexOf(">", StringComparison.Ordinal) < 0;
            if(containsNoHtmlCode)
            {
                // "\r\n" is replaced first so a Windows line end becomes one break, not two. For
                // example, "a\r\nb" gives "a<br />b".
                temp = temp.Replace("\r\n", "<br />");
                temp = temp.Replace("\r", "<br />");
                temp = temp.Replace("\n", "<br />");
            }
            return temp;
        }

        private static object formatDateTime(object value)
        {
            if(value == null || value.ToString().Length <= 0)
            {
                return string.Empty;
            }
            DateTime temp = value.ToDateTime();
            // Only the date part survives, in the current culture's short format.
            return temp.ToShortDateString();
        }

        private static object formatUrl(object value)
        {
            if(value == null || value.ToString().Length <= 0)
            {
                return string.Empty;
            }
            string temp = ConvertHelper.ToString(value);
            return temp.GetWellFormedUrl();
        }
    }
}
