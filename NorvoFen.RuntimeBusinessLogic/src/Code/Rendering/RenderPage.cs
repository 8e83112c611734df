/*
 * Renders one web page to its output file for a given versioning version. CreatePage reads the
 * page's template and, for a frameset, renders and writes each frame file first. It then renders
 * and writes the main template, and for the current version marks the page as built on the engine.
 * RenderCode runs the dispatcher over the text, rewrites template media links relative to the
 * page's folder, and passes the result to the engine's plug-in and pipeline extender in turn. The
 * object also serves as the IRenderEnvironment for the dispatcher. The frame file name it holds
 * while a frame renders changes how output addresses are built.
 */
using System;
using System.Text;
using System.IO;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBase.Code.Template;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.RenderPipeLine;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBase.Code.Model;
using Ralvenor.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering
{
    public class RenderPage : IRenderEnvironment
    {
        #region public methods

        /// <summary>
        /// The template project and project folder come from the link and the page when those are
        /// given; otherwise they stay null.
        /// </summary>
        public RenderPage(RenderEngine engine, WebPage page, WebSettingsTemplateLink templateLink, ILogTarget log, VersioningVersion versioningVersion) {
            _engine = engine;
            _webProject = _engine.WebProject;
            _page = page;
            _templateLink = templateLink;
            _log = log;
            _versioningVersion = versioningVersion;

            _templateProject = templateLink == null ? null : templateLink.TemplateProject;
            if (page != null)
                _projectFolder = page.ProjectFolder;
        }//RenderPage
        /// <summary>
        /// The template path is stored in _templateFileName before anything renders, because the
        /// frame handling and CheckAddress read it during rendering.
        /// </summary>
        public string CreatePage() {
            // craete output
            _templateFileName = WebProject.TemplateProjectsManager.GetPageTemplateFilePath(_page, this.TemplateProject).FullName;
            Encoding encoding;
            // The encoding detected while reading the template is kept and reused when the output
            // is written, so the output file matches the template's encoding.
            string renderText = TemplateProject.TemplateFileManager.GetTemplateFileContent(new FileInfo(_templateFileName), out encoding);

            // frame support
            if (HtmlFrameHelper.IsFrameset(renderText)) {
                // Every frame file named in the frameset is rendered and written separately before
                // the frameset text itself is rendered.
                FileOrDirectoryInfo[] dataFileNames = HtmlFrameHelper.GetFrameFileNames(renderText);
                if (dataFileNames != null) {
                    foreach (FileOrDirectoryInfo dataFileName in dataFileNames) {
                        // While _frameFileName is set, IsRenderingFrame is true and WriteCode
                        // adjusts the output name for this frame. It stays set until it is cleared
                        // at the end of the loop body.
                        _frameFileName = dataFileName.FullName;
                        string templateFileName = _templateFileName;
                        // Only names containing .frame. count as real frames; their template is
                        // found by putting the frame name in place of the page template's file
                        // name. Other frame sources are rendered from the page template itself.
                        bool isRealFrame = FrameFileName.Contains(".frame.");
                        if (isRealFrame) {
                            templateFileName = templateFileName.Replace(Path.GetFileName(_templateFileName), FrameFileName);
                        }
                        Encoding frameEncoding;
                        string templateFrameText = TemplateProject.TemplateFileManager.GetTemplateFileContent(new FileInfo(templateFileName), out frameEncoding);
                        // render
                        templateFrameText = this.RenderCode(templateFrameText);
                        // write
                        string frameOutputFileName = WriteCode(templateFrameText, frameEncoding);
                        if (isRealFrame) {
                            // For real frames, the frameset's reference to the frame is replaced
                            // by the bare file name of the written frame output.
                            renderText = renderText.Replace(_frameFileName, Path.GetFileName(frameOutputFileName));
                        }
                        // Cleared so that the main page render and write that follow are not
                        // treated as a frame.
                        _frameFileName = string.Empty;
                    }//for
                }//if
            }//if

            // render
            renderText = this.RenderCode(renderText);

            // write
            string outputFileName = WriteCode(renderText, encoding);
            // Only the current version updates the engine's built state; renders of other versions
            // leave it unchanged.
            if (this.VersioningVersion == VersioningVersion.CurrentVersion)
                this.Engine.SetPageBuilt(this._page);
            return outputFileName;
        }//CreatePage
        public bool IsRenderingFrame {
            get {
                return !string.IsNullOrEmpty(FrameFileName);
            }
        }//IsRenderingFrame
        public string TemplateFileName {
            get { return _templateFileName; }
        }//TemplateFileName
        public string FrameFileName {
            get { return _frameFileName; }
        }//FrameFileName

        public RenderStyles Styles {
            get { return _styles; }
        }//Styles

        /// <summary>
        /// The order matters. The dispatcher expands the template first, and media links are
        /// rewritten on its output. The plug-in and then the extender see the fully rendered text,
        /// each receiving the previous step's result.
        /// </summary>
        public string RenderCode(string renderText) {
            new RenderDispatcher(this, ref renderText);

            ConvertTemplateMediaLinks(ref renderText);
            
            if (PlugIn != null)
                renderText = this.PlugIn.OnRenderPage(renderText, this);

            PlugInConnector.IRenderingPipelineExtender extender = this.PipelineExtender;
            // ReSharper disable once UseNullPropagation
            if (extender != null)
                renderText = extender.OnRenderItem(renderText, "OnRenderPage", this);

            return renderText;
        }//RenderCode
        public string WriteCode(string renderedText, Encoding encoding) {
            string outputFileName = this.WebProject.PageManager.GetAbsolutePageOutputFilePath(_page, this.TemplateProject, this._versioningVersion).FullName;
            // FrameFileName is passed as the template path, and CheckAddress returns an empty
            // template path's address unchanged. So outside a frame the output path keeps its
            // extension, and inside a frame the extension follows the frame file.
            outputFileName = CheckAddress(outputFileName, this.FrameFileName, _page);
            UnicodeString.WriteTextFile(new FileInfo(outputFileName), renderedText, encoding);
            return outputFileName;
        }//WriteCode

        private void ConvertTemplateMediaLinks(ref string renderText) {
            // A null folder name becomes empty so the StartsWith check below cannot fail on null.
            string folderName = _page.FolderName;
            if (string.IsNullOrEmpty(folderName))
                folderName = string.Empty;
            string rootFolderName = _page.RootFolderName;
            // The separator is added only when both parts are non-empty. Root site and folder news
            // give site/news/, while root site with no folder gives site/.
            if (!string.IsNullOrEmpty(rootFolderName) && !string.IsNullOrEmpty(folderName))
                rootFolderName += "/"; // Hack
            string fn;
            // A folder name starting with / is already rooted, so the root folder name is not
            // prefixed.
            if (folderName.StartsWith("/")) {
                fn = WebProject.PageManager.GetRelativePathFromTo(_page.FolderName + "/", "/_media");
            } else {
                fn = WebProject.PageManager.GetRelativePathFromTo(rootFolderName + folderName + "/", "/_media");
            }
            // Every ../_media reference is replaced with the path from the page's folder to
            // /_media. This way template-relative media links still resolve from where the page is
            // written.
            renderText = renderText.Replace("../_media", fn);
        }//ConvertTemplateMediaLinks

        public string CheckAddress(string pageAddress) {
            return this.CheckAddress(pageAddress, this.TemplateFileName, _page);
        }//CheckAddress
        public string CheckAddress(string pageAddress, WebPage page) {
            return this.CheckAddress(pageAddress, this._templateFileName, page);
        }//CheckAddress
        /// <summary>
        /// Returns the address unchanged when there is no template path or when it starts with the
        /// OID scheme. Otherwise the extension becomes the template's frame extension, then the
        /// page's FileType if set, so FileType wins.
        /// </summary>
        public string CheckAddress(string pageAddress, string templatePath, WebPage page) {
            if (string.IsNullOrEmpty(templatePath))
                return pageAddress;
            if (pageAddress.IndexOf(WebHelper.OidUriScheme) == 0)
                return pageAddress;
            string frameExtension = HtmlFrameHelper.GetFrameExtension(new FileInfo(templatePath));
            pageAddress = ChangeFrameExtension(pageAddress, frameExtension);
            if (! string.IsNullOrEmpty(page.FileType)) {
                pageAddress = Path.ChangeExtension(pageAddress, page.FileType);
            }
            return pageAddress;
        }//CheckAddress
        /// <summary>
        /// Replaces only the last extension: a.htm with frame extension .x.htm becomes a.x.htm. An
        /// empty name, or one without an extension, is returned as is.
        /// </summary>
        private static string ChangeFrameExtension(string fileName, string frameExtension) {
            if (string.IsNullOrEmpty(fileName))
                return fileName;
            string fileExtension = Path.GetExtension(fileName);
            if (string.IsNullOrEmpty(fileExtension))
                return fileName;
            string withoutExtension = fileName.Substring(0, fileName.Length - fileExtension.Length);
            return withoutExtension + frameExtension;
        }//ChangeFrameExtension

        
        #endregion

        #region private methods

        #endregion

        #region Accessors
        /// <summary>
        /// Stored on the engine, so setting it here changes the plug-in for everything that shares
        /// that engine. RenderInterpreterLibrary.RenderText uses this to swap in its interpreter.
        /// </summary>
        public IRenderPlugIn PlugIn {
            get { return _engine.PlugIn; }
            set { _engine.PlugIn = value; }
        }//PlugIn
        public NorvoFen.PlugInConnector.IRenderingPipelineExtender PipelineExtender {
            get { return _engine.PipelineExtender; }
        }//PipelineExtender
        #endregion

        #region IRenderEnvironment Members

        public RenderPage Page {
            get { return this; }
        }//Page
        public RenderEngine Engine {
            get { return _engine; }
        }//Engine
        public RenderDispatcher Dispatcher {
            get { throw new NotImplementedException(); }
        }//Dispatcher
        public ILogTarget Log {
            get { return _log; }
        }//Log
        public WebPage WebPage {
            get { return _page; }
        }//WebPage
        public WebProject WebProject {
            get { return _webProject; }
        }//WebProject
        public WebProjectFolder ProjectFolder {
            get { return _projectFolder; }
        }//ProjectFolder
        public TemplateProject TemplateProject {
            get { return _templateProject; }
        }//TemplateProject
        public WebSettingsTemplateLink TemplateLink {
            get { return _templateLink; }
        }//TemplateLink
        public VersioningVersion VersioningVersion {
            get { return _versioningVersion; }
        }//VersioningVersion
        #endregion

        #region properties

        #endregion

        #region members

        private string _templateFileName;
        private string _frameFileName;
        private readonly WebProject _webProject;
        private readonly WebProjectFolder _projectFolder;
        private readonly RenderEngine _engine;
        
        private readonly ILogTarget _log;
        private readonly VersioningVersion _versioningVersion;
        private readonly WebPage _page;
        private readonly TemplateProject _templateProject;
        private readonly WebSettingsTemplateLink _templateLink;
        /// <summary>
        /// One formatter per page render, exposed through Styles.
        /// </summary>
        private readonly RenderStyles _styles = new RenderStyles();
        #endregion
    }
}
