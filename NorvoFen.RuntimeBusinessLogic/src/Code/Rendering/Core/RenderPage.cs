/*
 * Renders one web page from its template and writes the result to the page's output file.
 * CreatePage resolves and reads the page template; when it is a frameset, each frame is first
 * rendered and written with _frameFileName set for that frame, and the frameset's references to
 * frame-specific templates are pointed at the written files; the outer template is rendered and
 * written last. RenderCode runs the render dispatcher, rewrites template media links, then calls
 * the engine's plug-in and pipeline extender; WriteCode gets the output path and passes it through
 * CheckAddress. The object is also the IRenderEnvironment it hands as this to the dispatcher,
 * plug-in and extender.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core
{
    using System;
    using System.IO;
    using System.Text;
    using NorvoFen.RuntimeBase.Code.Sys;
    using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
    using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Objects.Dispatching;
    using NorvoFen.RuntimeBusinessLogic.Code.Sys;
    using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
    using NorvoFen.RuntimeBusinessLogic.Code.Template.Files;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Logging;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
    using NorvoFen.PlugInConnector;

    public class RenderPage : IRenderEnvironment
    {
        #region constructors
        #region RenderPage(engine, page, templateLink, log)

        /// <summary>
        /// engine must not be null because the web project is read from it at once; a null
        /// templateLink leaves TemplateProject null, and a null page leaves ProjectFolder null.
        /// </summary>
        public RenderPage(RenderEngine engine, WebPage page, WebSettingsTemplateLink templateLink, ILogTarget log, VersioningVersion versioningVersion)
        {
            _engine = engine;
            _webProject = _engine.WebProject;
            _page = page;
            _templateLink = templateLink;
            _log = log;
            _versioningVersion = versioningVersion;

            _templateProject = templateLink == null ? null : templateLink.TemplateProject;
            if (page != null)
            {
                _projectFolder = page.ProjectFolder;
            }
        }

        #endregion
        #endregion

        #region Render

        public string CreatePage()
        {
            // Sets the template path used by the one-argument and page-only CheckAddress
            // overloads, so they return addresses unchanged until CreatePage has got this far.
            _templateFileName = WebProject.TemplateProjectsManager.GetPageTemplateFilePath(_page, TemplateProject).FullName;

            Encoding encoding;
            string templateContent = TemplateProject.TemplateFileManager.GetTemplateFileContent(new FileInfo(_templateFileName), out encoding);

            if (HtmlFrameHelper.IsFrameset(templateContent))
            {
                // When no frame names are found, the frameset is rendered below as an ordinary
                // page.
                FileOrDirectoryInfo[] frameFileNames = HtmlFrameHelper.GetFrameFileNames(templateContent);
                if (frameFileNames != null)
                {
                    foreach (FileOrDirectoryInfo frameFile in frameFileNames)
                    {
                        // Set before rendering, so IsRenderingFrame is true and WriteCode passes
                        // this frame's name to CheckAddress.
                        _frameFileName = frameFile.FullName;

                        string correctFile = _templateFileName;
                        // A frame name containing .frame. has its own template file next to the
                        // page template; any other frame re-renders the page template itself.
                        // Example: page template C:\t\home.html and frame home.frame.left.html
                        // read C:\t\home.frame.left.html.
                        bool frameSpecificFileName = FrameFileName.Contains(".frame.");
                        if (frameSpecificFileName)
                        {
                            correctFile = correctFile.Replace(Path.GetFileName(_templateFileName), FrameFileName);
                        }

                        string framedConent = TemplateProject.TemplateFileManager.GetTemplateFileContent(new FileInfo(correctFile), out encoding);
                        framedConent = RenderCode(framedConent);
                        // CheckAddress receives the frame's name as template path, so the output
                        // path takes the extension derived from that name, unless the page has its
                        // own FileType.
                        string writtenFileName = WriteCode(framedConent, Host.Current.WrittenTextFileEncoding, Host.Current.WriteTextFilesWithBomIfApplicable);
                        if (frameSpecificFileName)
                        {
                            // Points the frameset at the written file's name instead of the
                            // frame's template name; this is done only for frame-specific
                            // templates.
                            templateContent = templateContent.Replace(_frameFileName, Path.GetFileName(writtenFileName));
                        }
                        // Cleared so the next frame starts fresh and the outer page is written
                        // without a frame extension.
                        _frameFileName = string.Empty;
                    }
                }
            }

            // Rendered after the frames, so the replaced frame references are part of the rendered
            // frameset.
            templateContent = RenderCode(templateContent);
            // With FrameFileName empty, CheckAddress returns the page's output path unchanged.
            string outputFilePath = WriteCode(templateContent, Host.Current.WrittenTextFileEncoding, Host.Current.WriteTextFilesWithBomIfApplicable);
            // Only rendering the current version marks the page as built on the engine.
            if (VersioningVersion == VersioningVersion.CurrentVersion)
            {
                Engine.SetPageBuilt(_page);
            }
            return outputFilePath;
        }

        #endregion

        #region properties
        #region IsRenderingFrame

        public bool IsRenderingFrame
        {
            get { return (!string.IsNullOrEmpty(_frameFileName)); }
        }

        #endregion

        #region TemplateFileName

        public string TemplateFileName
        {
            get { return (_templateFileName); }
        }

        #endregion

        #region FrameFileName
		
		public string FrameFileName
        {
            get { return (_frameFileName); }
        }
        
        #endregion

        #region Styles

        public RenderStyles Styles
        {
            get { return _styles; }
        }

        #endregion
        #endregion

        #region other stuff

        public string RenderCode(string renderText)
        {
            // The dispatcher's constructor does the rendering, changing renderText through the ref
            // argument; the instance is not kept.
            new RenderDispatcher(this, ref renderText);
            // Media links are rewritten before the plug-in and extender run, so both see the
            // project-relative links.
            convertTemplateMediaLinks(ref renderText);

            if (PlugIn != null)
            {
                renderText = PlugIn.OnRenderPage(renderText, this);
            }

            var extender = PipelineExtender;
            if (extender != null)
            {
                // The extender gets the stage name OnRenderPage, matching the plug-in hook called
                // just before it.
                renderText = extender.OnRenderItem(renderText, "OnRenderPage", this);
            }

            return renderText;
        }

        public string WriteCode(string renderedText, Encoding encoding, bool useBomIfApplicable)
        {
            string absolutePageOutputFilePath = WebProject.PageManager.GetAbsolutePageOutputFilePath(_page, TemplateProject, _versioningVersion).FullName;

            absolutePageOutputFilePath = CheckAddress(absolutePageOutputFilePath, FrameFileName, _page);

            // Writes with the encoding and BOM setting passed in, which CreatePage takes from the
            // host, and passes HtmlCharSetChanger to UnicodeString.WriteTextFile.
            UnicodeString.WriteTextFile(new FileInfo(absolutePageOutputFilePath), renderedText, encoding, useBomIfApplicable, UnicodeString.HtmlCharSetChange.HtmlCharSetChanger);

            return absolutePageOutputFilePath;
        }

        /// <summary>
        /// This method replaces media links from the template directory with the project media directory.
        /// </summary>
        /// <param name="renderText"></param>
        /// <example>
        /// Folder = "saysomething/specialpages"
        /// WebSiteRoot = "c:\"
        /// MediaFilesAddress = "http://www.mywebserver.com/buildout/_media"
        /// =>
        /// href="../_media" -> href="../../../buildout/_media"
        /// </example>
        /// <example>
        /// Folder = "simple"
        /// WebSiteRoot = "c:\"
        /// MediaFilesAddress = "http://www.mywebserver.com/testing123/buildout/_media"
        /// =>
        /// href="../_media" -> href="../testing123/buildout/_media"
        /// </example>
        private void convertTemplateMediaLinks(ref String renderText)
        {
            // A null folder name becomes empty, so the string calls below work.
            string folderPath = _page.FolderName;
            if (string.IsNullOrEmpty(folderPath))
            {
                folderPath = string.Empty;
            }

            string webprjRoot = _page.RootFolderName;
            // The slash goes between root and folder only when both are set. Examples: root
            // buildout and folder simple give buildout/simple/, root buildout and no folder give
            // buildout/, and neither gives /.
            if (!string.IsNullOrEmpty(webprjRoot) && !string.IsNullOrEmpty(folderPath))
            {
                webprjRoot = webprjRoot + "/";
            }
            string relative;
            // A folder starting with a slash is taken as already rooted, and the web project root
            // is not prefixed.
            if (folderPath.StartsWith("/"))
            {
                relative = WebProject.PageManager.GetRelativePathFromTo(_page.FolderName + "/", "/_media");
            }
            else
            {
                relative = WebProject.PageManager.GetRelativePathFromTo(webprjRoot + folderPath + "/", "/_media");
            }
            // Every literal ../_media in the text is replaced, wherever it occurs, not only inside
            // attributes.
            renderText = renderText.Replace(@"../_media", relative);
        }

        #endregion

        #region CheckAddress(pageAddress)

        public string CheckAddress(string pageAddress)
        {
            return (CheckAddress(pageAddress, TemplateFileName, _page));
        }

        #endregion

        #region CheckAddress(pageAddress, page)
        
        /// <summary>
        /// Review the page address (absolute file path) and check the procced extension.
        /// </summary>
        /// <param name="pageAddress">For example: "C:\webroot\buildout\default.aspx.html"</param>
        /// <returns></returns>
        public string CheckAddress(string pageAddress, WebPage page)
        {
            return (CheckAddress(pageAddress, _templateFileName, page));
        }
        
        #endregion

        #region CheckAddress(pageAddress, templatePath, page)
        /// <param name="pageAddress">For example: "C:\webroot\buildout\default.asp.html"</param>
        /// <param name="templatePath"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public string CheckAddress(string pageAddress, string templatePath, WebPage page)
        {
            // Without a template path there is no frame extension to apply, so the address is
            // returned as given; this is the outer-page case in CreatePage.
            if (string.IsNullOrEmpty(templatePath))
            {
                return pageAddress;
            }

            if (pageAddress.IndexOf("oid://") == 0)
            {
                return pageAddress;
            }

            var frameFileInfo = new FileInfo(templatePath);
            string frameExtension = HtmlFrameHelper.GetFrameExtension(frameFileInfo);

            // Example: with frame extension .html, C:\webroot\buildout\default.asp.html keeps that
            // name, and a page FileType of aspx then gives default.asp.aspx, because
            // Path.ChangeExtension replaces only the last extension and adds the dot.
            pageAddress = changeFrameExtension(pageAddress, frameExtension);

            if (!string.IsNullOrEmpty(page.FileType))
            {
                pageAddress = Path.ChangeExtension(pageAddress, page.FileType);
            }

            return pageAddress;
        }

        #endregion
        /* ---------------------------------------------------------------------------- */
        #region IRenderEnvironment

        public IRenderPlugIn PlugIn
        {
            // Reads and writes the engine's plug-in, so setting it here changes it for everything
            // that uses that engine.
            get { return _engine.PlugIn; }
            set { _engine.PlugIn = value; }
        }

        public IRenderingPipelineExtender PipelineExtender
        {
            get
            {
                return _engine.PipelineExtender;
            }
        }

        #region Page

        public RenderPage Page
        {
            // Returns this page, which is how render code reaches the page through the
            // environment.
            get { return this; }
        }
        #endregion

        #region Engine

        public RenderEngine Engine
        {
            get { return _engine; }
        }
        #endregion

        #region Log

        public ILogTarget Log
        {
            get { return _log; }
        }
        #endregion

        #region WebPage

        public WebPage WebPage
        {
            get { return _page; }
        }
        #endregion

        #region WebProject

        public WebProject WebProject
        {
            get { return _webProject; }
        }
        #endregion

        #region ProjectFolder

        public WebProjectFolder ProjectFolder
        {
            get { return _projectFolder; }
        }
        #endregion

        #region TemplateProject

        public TemplateProject TemplateProject
        {
            get { return _templateProject; }
        }
        #endregion

        #region TemplateLink

        public WebSettingsTemplateLink TemplateLink
        {
            get { return _templateLink; }
        }
        #endregion

        #region VersioningVersion

        public VersioningVersion VersioningVersion
        {
            get { return _versioningVersion; }
        }

        #endregion

        public bool MakeAllRenderedUrlsAbsolute
        {
            get { return _engine.MakeAllRenderedUrlsAbsolute; }
        }
        #endregion

        /// <summary>
        /// Drops only the last extension and appends frameExtension as given, without adding a dot.
        /// Example: a\default.htm with .html gives a\default.html; a name without an extension, or
        /// a null or empty one, is returned unchanged.
        /// </summary>
        private static string changeFrameExtension(string fileName, string frameExtension)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            string oldExt = System.IO.Path.GetExtension(fileName);
            if (string.IsNullOrEmpty(oldExt))
            {
                return fileName;
            }

            string fileNameWithoutExt = fileName.Substring(0, fileName.Length - oldExt.Length);
            return fileNameWithoutExt + frameExtension;
        }

        #region fields

        /// <summary>
        /// Only these two fields change after construction: CreatePage sets them, and the frame
        /// name is cleared after each frame.
        /// </summary>
        private string _templateFileName;
        private string _frameFileName;
		
        private readonly RenderStyles _styles = new RenderStyles();

        private readonly WebProject _webProject;
        private readonly WebProjectFolder _projectFolder;
        private readonly RenderEngine _engine;
        private readonly ILogTarget _log;
        private readonly VersioningVersion _versioningVersion;
        private readonly WebPage _page;
        private readonly TemplateProject _templateProject;
        private readonly WebSettingsTemplateLink _templateLink;


        #endregion
    }
}
