/*
 * Renders one web page from its template and writes the result to disk. CreatePage reads the
 * template and renders it through a RenderDispatcher, then rewrites template media links and
 * passes the text to the plug-in. It writes a preview file, an output file or both, depending on
 * the engine's store flavor flags. While the object is alive it may force the shared engine's
 * absolute-URL switch on, and it puts the old value back on dispose or finalization. RenderStyles
 * formats item field values by style field type, and the template file processors decide which
 * template media files hold renderable code and render them through a temporary RenderPage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core
{
    /// <summary>
    /// Serves as the render environment handed to RenderDispatcher: Page returns this object
    /// itself, and Dispatcher throws, so code running inside a render cannot reach a dispatcher
    /// through it.
    /// </summary>
    public class RenderPage : IRenderEnvironment, IDisposable
    {
        private readonly RenderEngine _engine;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly IRenderingInputOutputContexts _inputOutputContexts;
        private readonly ILogTarget _log;
        /// <summary>
        /// Set only by the constructor when the page inherits make-all-rendered-urls-absolute; it
        /// tells doDispose to restore the engine flag held in _restoreValue.
        /// </summary>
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
        /// Fields are assigned before the checks below, so a ProjectFolder page throws only after
        /// the engine and page references have been stored.
        /// </summary>
        public RenderPage(IRuntimeBusinessLogicHost host, RenderEngine engine, WebPage page, WebSettingsTemplateLink templateLink, IRenderingInputOutputContexts inputOutputContexts, ILogTarget log, StoreInformation storeInformation)
        {
            _host = host;
            _engine = engine;

            _webProject = _engine.WebProject;
            _page = page;
            _templateLink = templateLink;

            _inputOutputContexts = inputOutputContexts;
            _log = log;
            _storeInformation = storeInformation.Clone();

            // A null template link leaves TemplateProject null.
            _templateProject = (templateLink == null ? null : templateLink.GetTemplateProject());

            if (page != null)
                _projectFolder = page.ProjectFolder;


            if (page != null)
            {
                if (page.Type == PageType.ProjectFolder)
                    throw new ArgumentException("ProjectFolders are pages but never can get rendered.", "page");
            }

            if (page != null)
            {
                // The engine is shared, so turning the flag on here affects every render that runs
                // until this page is disposed or finalized; the previous value is saved first so
                // it can be put back.
                if (ConvertHelper.ToBoolean(page.GetInheritedAttributeValue("make-all-rendered-urls-absolute")))
                {
                    _restoreValue = _engine.MakeAllRenderedUrlsAbsolute;
                    _mustRestore = true;
                    _engine.MakeAllRenderedUrlsAbsolute = true;
                }
            }
        }


        public string TemplateFileName { get; private set; }

        public RenderStyles Styles
        {
            get { return _styles; }
        }

        /// <summary>
        /// Throws when the page was null or its project folder is null or empty according to
        /// EmptyHelper.
        /// </summary>
        public WebProjectFolder ProjectFolder
        {
            get
            {
                if (EmptyHelper.IsNullOrEmpty(_projectFolder))
                    throw new Exception("ProjectFolder must be present.");

                return _projectFolder;
            }
        }

        public WebSettingsTemplateLink TemplateLink
        {
            get { return _templateLink; }
        }

        #region IDisposable Member

        /// <summary>
        /// This is an explicit interface member, so it runs only through IDisposable, for example
        /// from the using block in TemplateFileProcessor.Process. Finalization is suppressed first
        /// so the finalizer does not restore the flag a second time.
        /// </summary>
        void IDisposable.Dispose()
        {
            GC.SuppressFinalize(this);
            doDispose();
        }

        #endregion

        #region IRenderEnvironment Member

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

        #endregion

        #region Other Method

        /// <summary>
        /// OutputFlavor is a flags value, so both branches can run. Each branch renders its own
        /// copy of the raw template: templateText for preview, originalText for output.
        /// CurrentlyRenderedOutputFlavor is set before each render so dispatched code sees which
        /// flavor it produces, and it is reset to NoneFlavor before the page is marked built. The
        /// file is written with the host's encoding, not the encoding returned by the read.
        /// </summary>
        public void CreatePage()
        {
            TemplateFileName = TemplateHelper.GetPageTemplateFilePath(_page, TemplateProject).FullName;
            Encoding encoding;
            string templateText = TemplateProject.TemplateFileManager.GetTemplateFileContent(new ZlpFileInfo(TemplateFileName), out encoding);
            string originalText = templateText;

            if (_engine.StoreInformation.OutputFlavor.HasFlag(OutputFlavor.PreviewFlavor))
            {
                _engine.CurrentlyRenderedOutputFlavor = OutputFlavor.PreviewFlavor;

                templateText = renderCode(templateText);

                PreviewManager pm = new PreviewManager(_host);

                // The preview keeps inline-editing placeholders and expands them, then writes the
                // result as a preview file.
                writeCode(pm.ExpandInlineEditingPlaceholdersExtended(templateText, true), _host.WrittenTextFileEncoding, _host.WriteTextFilesWithBomIfApplicable, OutputFlavor.PreviewFlavor);
            }

            if (_engine.StoreInformation.OutputFlavor.HasFlag(OutputFlavor.OutputFlavor))
            {
                _engine.CurrentlyRenderedOutputFlavor = OutputFlavor.OutputFlavor;

                originalText = renderCode(originalText);

                // The output strips inline-editing placeholders, then makes URLs absolute when the
                // engine flag is on.
                writeCode(checkMakeAbsoluteUrls(PreviewManager.RemoveInlineEditingPlaceholders(originalText, false)), _host.WrittenTextFileEncoding, _host.WriteTextFilesWithBomIfApplicable, OutputFlavor.OutputFlavor);
            }

            _engine.CurrentlyRenderedOutputFlavor = OutputFlavor.NoneFlavor;
            Engine.SetPageBuilt(_page);
        }

        /// <summary>
        /// The RenderDispatcher constructor does the rendering by rewriting renderText through ref,
        /// and the instance is not kept. Media links are converted after dispatch, so "../_media"
        /// produced by dispatched code is also rewritten. The plug-in gets the last pass.
        /// </summary>
        private string renderCode(string renderText)
        {
            new RenderDispatcher(_host, this, _inputOutputContexts, ref renderText);
            convertTemplateMediaLinks(ref renderText);

            if (PlugIn != null)
                renderText = PlugIn.OnRenderPage(renderText, this);

            return renderText;
        }

        private string checkMakeAbsoluteUrls(string renderText)
        {
            if (_engine.MakeAllRenderedUrlsAbsolute)
            {
                // The base URL is the site's address with protocol, combined with this page's
                // virtual output path, so that relative links resolve against the page's own
                // published location.
                string basePageUrl = ZlpPathHelper.CombineVirtual(WebProject.SettingsGeneral.WwwAddressWithProtocol, WebProject.PageManager.GetVirtualRelativePageOutputFilePath(WebPage, TemplateProject, false));
                renderText = PreviewManager.RemoveInlineEditingPlaceholders(renderText, false);
                return UrlAbsoluter.MakeUrlsAbsolute(renderText, basePageUrl);
            }
            else
            {
                return renderText;
            }
        }

        /// <summary>
        /// The target path is asked for per flavor by passing a StoreInformation clone carrying
        /// that flavor. Preview text has its scripts removed. Output text goes through compression
        /// only when at least one of the CSS, JavaScript or HTML flags survives
        /// addCompressionBooleanFlag.
        /// </summary>
        private void writeCode(string renderedText, Encoding encoding, bool useBomIfApplicable, OutputFlavor outputFlavor)
        {
            var fileInfo = _inputOutputContexts.GetOutputFilePath(_page, TemplateProject, _storeInformation.Clone(outputFlavor));
            string fileName = fileInfo.FullName;
            ZlpFileInfo zlpFileInfo = new ZlpFileInfo(fileName);

            if (outputFlavor == OutputFlavor.PreviewFlavor)
            {
                string strippedOfScriptTags = ScriptRemover.RemoveScripts(renderedText);

                UnicodeString.WriteTextFile(zlpFileInfo, strippedOfScriptTags, encoding, useBomIfApplicable, UnicodeString.HtmlCharSetChange.Change);
            }
            else
            {
                CompressionProcessor compression = new CompressionProcessor(zlpFileInfo, addCompressionBooleanFlag(_webProject.SettingsGeneral.CompressCssFiles, "compress-css"), addCompressionBooleanFlag(_webProject.SettingsGeneral.CompressJavaScriptFiles, "compress-js"), addCompressionBooleanFlag(_webProject.SettingsGeneral.CompressHtmlFiles, "compress-html"), _webProject.SettingsGeneral.WrittenTextFileEncoding);

                string finalContents = compression.HasAnythingToCompress ? compression.CheckCompress(renderedText) : renderedText;

                UnicodeString.WriteTextFile(zlpFileInfo, finalContents, encoding, useBomIfApplicable, UnicodeString.HtmlCharSetChange.Change);
            }
        }

        /// <summary>
        /// A compression kind is on only if the project setting is on and the page does not turn it
        /// off. A null page gives false. A missing attribute gives true, and a present attribute is
        /// converted to a boolean that defaults to true. For example, with CompressCssFiles on and
        /// compress-css set to "false", the result is false; with no compress-css attribute, it is
        /// true.
        /// </summary>
        private bool addCompressionBooleanFlag(bool flag, string attributeName)
        {
            if (!flag)
                return false;

            if (_page == null)
                return false;

            Webbing.Attributes.WebAttribute ca = _page.GetAttributeByName(attributeName);

            return ((ca == null) || ConvertHelper.ToBoolean(ca.Value, true));
        }

        /// <summary>
        /// This converts the relative media path "../_media" which is associated with templates
        /// into a project level relative paths which is required in order for the files to be found.
        /// </summary>
        private void convertTemplateMediaLinks(ref string renderText)
        {
            string relativePath, relativeMediaPath;
            GetRelativeMediaPath(_page, out relativePath, out relativeMediaPath);
            // Every literal "../_media" in the text is replaced, including any outside links. The
            // relativePath output is not used here.
            renderText = renderText.Replace("../_media", relativeMediaPath);
        }

        /// <summary>
        /// Determines the path relative to the project root and to the media folder for the given page.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="relativePath">The relative path.</param>
        /// <param name="relativeMediaPath">The relative media path.</param>
        public static void GetRelativeMediaPath(WebPage page, out string relativePath, out string relativeMediaPath)
        {
            // A folder name starting with "/" is resolved from page.FolderName alone. Otherwise
            // the root folder name and the folder name are joined, with a slash inserted only when
            // both are non-empty. For example, root "sub" and folder "a" give "sub/a/".
            string folderName = page.FolderName;

            if (string.IsNullOrEmpty(folderName))
                folderName = string.Empty;

            string rootFolderName = page.RootFolderName;

            if (!string.IsNullOrEmpty(rootFolderName) && !string.IsNullOrEmpty(folderName))
                rootFolderName += "/";

            if (folderName == null)
                throw new Exception("Page folder name is NULL.");

            if (folderName.StartsWith("/"))
                relativeMediaPath = page.WebProject.PageManager.GetRelativePathFromTo(page.FolderName + "/", "/_media");
            else
                relativeMediaPath = page.WebProject.PageManager.GetRelativePathFromTo(rootFolderName + folderName + "/", "/_media");

            // The last seven characters (the length of "/_media") are cut off without checking
            // what they are, and Math.Max keeps shorter strings from giving a negative length. For
            // example, "../../_media" (12 characters) becomes "../..", which then gets a forward
            // slash at its end.
            relativePath = relativeMediaPath.Substring(0, Math.Max(0, relativeMediaPath.Length - "/_media".Length));
            if (!string.IsNullOrEmpty(relativePath))
                relativePath = ZlpPathHelper.SetForwardSlashEnd(relativePath, true);
        }


        /// <summary>
        /// Covers pages that are never disposed, so the engine flag is still restored; this runs on
        /// the finalizer thread at a time the runtime chooses.
        /// </summary>
        ~RenderPage()
        {
            doDispose();
        }

        private void doDispose()
        {
            if (_mustRestore)
                _engine.MakeAllRenderedUrlsAbsolute = _restoreValue;
        }

        #endregion
    }

    /// <summary>
    /// Writes formatted values back into the dictionary returned by item.Values and returns that
    /// same dictionary. Field types other than the three handled are left unchanged.
    /// </summary>
    public class RenderStyles
    {
        public StringObjectDictionary ApplyStyleFormat(WebArticle item)
        {
            // The article style is looked up with the Bubble lookup kind. With no style, or no
            // field definitions, the values are returned as they are.
            WebArticleStyle style = item.GetStyle(WebStyleLookupKind.Bubble);
            StringObjectDictionary values = item.Values;

            if (!EmptyHelper.IsNullOrEmpty(style) && (style.FieldDefinitions != null))
            {
                foreach (WebStyleFieldDefinitionBase fieldDefinition in style.FieldDefinitions)
                {
                    switch (fieldDefinition.FieldType)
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

        public StringObjectDictionary ApplyStyleFormat(WebDatabaseItem item)
        {
            // Database items use their own ElementStyle.
            WebStyleBase style = item.ElementStyle;
            StringObjectDictionary values = item.Values;

            foreach (WebStyleFieldDefinitionBase fieldDefinition in style.FieldDefinitions)
            {
                switch (fieldDefinition.FieldType)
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

        /// <summary>
        /// Null or empty values become an empty string. Text that contains "&lt;" or "&gt;" is
        /// treated as HTML and left as it is. Otherwise CRLF is replaced before lone CR and LF, so
        /// that "a\r\nb" becomes "a&lt;br /&gt;b" with one break rather than two.
        /// </summary>
        private static object formatMultilineBreak(object value)
        {
            if ((value == null) || (value.ToString().Length <= 0))
                return String.Empty;

            string strValue = ConvertHelper.ToString(value);

            // check if html tags are involved
            bool noHtmlTagsInvolved = (strValue.IndexOf("<", StringComparison.Ordinal) < 0) && (strValue.IndexOf(">", StringComparison.Ordinal) < 0);

            if (noHtmlTagsInvolved)
            {
                strValue = strValue.Replace("\r\n", "<br />");
                strValue = strValue.Replace("\r", "<br />");
                strValue = strValue.Replace("\n", "<br />");
            }

            return strValue;
        }


        private static object formatDateTime(object value)
        {
            if ((value == null) || (value.ToString().Length <= 0))
                return String.Empty;

            // ToShortDateString formats with the current culture, so the output depends on the
            // thread's culture settings.
            return ConvertHelper.ToDateTime(value).ToShortDateString();
        }

        /// <summary>
        /// Null or empty values become an empty string; other values are converted to a string and
        /// passed through GetWellFormedUrl.
        /// </summary>
        private static object formatUrl(object value)
        {
            if ((value == null) || (value.ToString().Length <= 0))
                return String.Empty;

            var retValue = ConvertHelper.ToString(value);

            return (ProducerStringHelper.GetWellFormedUrl(retValue));
        }
    }

    public class TemplateFileProcessorBase
    {
        private readonly WebProject _webProject;
        /// <summary>
        /// The list is filled once per instance on first use, so a later change to the global
        /// attribute is not seen by this instance.
        /// </summary>
        private List<string> _cacheForProcessableExtensions;

        public TemplateFileProcessorBase(WebProject webProject)
        {
            _webProject = webProject;
        }

        public bool IsProcessableJob(ZlpFileInfo destinationFilePath)
        {
            if (_cacheForProcessableExtensions == null)
            {
                string str = _webProject.AttributeManager.LookupGlobalAttributeValue("processable-template-file-extensions");
                _cacheForProcessableExtensions = new List<string>();

                // When the global attribute is empty, .css, .html and .less are used. Otherwise
                // the value is split on commas and semicolons and each part is trimmed. For
                // example, ".css; .js" gives ".css" and ".js". The match below is exact and
                // case-sensitive against the file's Extension.
                if (String.IsNullOrEmpty(str))
                {
                    _cacheForProcessableExtensions.Add(".css");
                    _cacheForProcessableExtensions.Add(".html");
                    _cacheForProcessableExtensions.Add(".less");
                }
                else
                {
                    foreach (string s in str.Split(',', ';'))
                    {
                        _cacheForProcessableExtensions.Add(s.Trim());
                    }
                }
            }

            return _cacheForProcessableExtensions.Contains(destinationFilePath.Extension);
        }

        public bool IsLessCssJob(ZlpFileInfo filePath)
        {
            // The file counts as a .less job when its extension ends with ".less".
            return ((filePath != null) && (filePath.Extension.EndsWith(".less")));
        }


        public void ProcessLessCssFile(ZlpFileInfo sourceFilePath)
        {
            // The destination is the source path with its extension changed to .css.
            ProcessLessCssFile(sourceFilePath, new ZlpFileInfo(ZlpPathHelper.ChangeExtension(sourceFilePath.FullName, ".css")));
        }

        public void ProcessLessCssFile(ZlpFileInfo sourceFilePath, ZlpFileInfo destinationFilePath)
        {
            throw new NotImplementedException(".less files cannot be processed yet.");
        }
    }

    #region  TemplateFileProcessor class

    /// <summary>
    /// Processes a media file.
    /// </summary>
    internal sealed class TemplateFileProcessor : TemplateFileProcessorBase
    {
        private readonly RenderEngine _engine;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly IRenderingInputOutputContexts _inputOutputContexts;

        public TemplateFileProcessor(IRuntimeBusinessLogicHost host, RenderEngine engine, IRenderingInputOutputContexts inputOutputContexts)
            : base(engine.WebProject)
        {
            _host = host;
            _engine = engine;
            _inputOutputContexts = inputOutputContexts;
        }

        /// <summary>
        /// This method hides the base method rather than overriding it, so a call made through a
        /// TemplateFileProcessorBase reference uses only the extension check. Here the directory
        /// path must also contain "_media" somewhere.
        /// </summary>
        public bool IsProcessableJob(ZlpFileInfo destinationFilePath)
        {
            return ((destinationFilePath != null) && (destinationFilePath.DirectoryName != null) && destinationFilePath.DirectoryName.Contains("_media") && (base.IsProcessableJob(destinationFilePath)));
        }

        /// <summary>
        /// Text without dispatchable code is returned untouched. Otherwise the text is rendered
        /// against the first active global page of the first active project folder, retargeted to
        /// the file's folder, using the first template link. Unlike RenderPage.renderCode, this
        /// path does not convert "../_media" links.
        /// </summary>
        public string Process(string text, ZlpFileInfo destinationFilePath)
        {
            if (!RenderDispatcher.DoesContainDispatchableCode(text))
                return text;

            string retValue = text;
            WebPage page = _engine.WebProject.PageManager.GetFirstGlobalPage(_engine.WebProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.VisibleAndInvisible), PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.VisibleAndInvisible);

            // A destination that lies under the output base folder, compared case-insensitively,
            // is made relative to that folder. Any other destination is made relative to the
            // preview base folder.
            string basePathForFile = destinationFilePath.FullName.StartsWith(_engine.WebProject.SettingsOutput.GetOutputBaseFolder().FullName, StringComparison.InvariantCultureIgnoreCase) ? _engine.WebProject.SettingsOutput.GetOutputBaseFolder().FullName : _engine.WebProject.SettingsOutput.GetPreviewBaseFolder().FullName;
            string relativePath = ZlpPathHelper.GetRelativePath(basePathForFile, destinationFilePath.DirectoryName);
            // For example, a relative path "_media\css" becomes "\_media\css" and then
            // "/_media/css".
            relativePath = ZlpPathHelper.SetBackSlashBegin(relativePath, true);
            relativePath = ZlpPathHelper.ConvertBackSlashsToForwardSlashs(relativePath);

            // With FolderName null, GetRelativeMediaPath joins the root folder name alone, so
            // media paths resolve from the file's own folder. DontCachePageItems is set so that
            // page items are not cached for this retargeted page.
            page.FolderName = null;
            page.RootFolderName = relativePath;
            page.DontCachePageItems = true;

            StoreInformation storeInformation = _engine.StoreInformation.Clone();
            // Disposing the temporary page restores the engine's absolute-URL flag if this page
            // changed it.
            using (RenderPage tempRenderPage = new RenderPage(_host, _engine, page, _engine.WebProject.SettingsTemplateLink.TemplateLinks[0], _inputOutputContexts, _engine.Log, storeInformation))
            {
                new RenderDispatcher(_host, tempRenderPage, _inputOutputContexts, ref retValue);
                if (_engine.PlugIn != null)
                    retValue = _engine.PlugIn.OnRenderPage(retValue, tempRenderPage);
                return retValue;
            }
        }
    }

    #endregion
}
