/*
 * Decides when the rewrite file must be regenerated and writes it to the project's output. Its
 * state lives in the project's dynamic settings: a flag set whenever text is produced, the build
 * date the file was last tied to, and the last change date written by
 * UrlRewritingPageChangeController. Create and CreateAsync get the text through CreateInMemory
 * from UrlRewriteGenerator. They then compute the target path by running a temporary in-memory
 * page through the page manager's output-path logic, and write the file with an encoding detected
 * from the text.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Rendering
{
    public sealed class UrlRewritingRenderingGenerator
    {
        #region Fields.

        private WebProject _project;
        private WebPage _scopePage;
        private StoreInformation _storeInformation;
        private Layout _layout;
        /// <summary>
        /// Forms the name part of the default file name and is stripped again from the computed
        /// output path in RewriteFilePath.
        /// </summary>
        private const string Dummy = "4238947239472389";

        #endregion

        #region Setup.

        public UrlRewritingRenderingGenerator(WebProject project,WebPage scopePage,StoreInformation storeInformation,Layout layout)
        {
            _project = project;
            _scopePage = scopePage;
            _storeInformation = storeInformation;
            _layout = layout;
        }

        #endregion

        #region P 

        /// <summary>
        /// True when text was never produced, the build state is modified, the project build date
        /// differs from LatestBuildDate by more than the tolerance in either direction, or a page
        /// change came after the build. Example with tolerance T: equal build dates and
        /// LastChangeDate = BuildDate + 2T give true, while LastChangeDate = BuildDate gives false.
        /// </summary>
        public bool NeedGenerateUrlRewrite
        {
            get
            {
                if (!everCreatedRewriteFile || _project.BuildStateModified)
                {
                    return true;
                }

                if (Math.Abs((_project.BuildDate - LatestBuildDate).TotalSeconds ) > NorvoFen.RuntimeBase.Sys.DateTimeHelper.ToleranceSeconds)
                {
                    return true;
                }

                return doDeepCheckNeedGenerateUrlRewrite();
            }
        }
        /// <summary>
        /// Settable from outside, but the getter is private and read only by
        /// NeedGenerateUrlRewrite.
        /// </summary>
        public DateTime LatestBuildDate
        {
            private get
            {
                return ConvertHelper.ToDateTime(_project.SettingsDynamic["UrlRewrite.LatestBuildDate"]);
            }
            set
            {
                _project.SettingsDynamic["UrlRewrite.LatestBuildDate"] = value;
            }
        }

        /// <summary>
        /// Set by CreateInMemory and again after each write, so producing the text alone already
        /// marks it.
        /// </summary>
        private bool everCreatedRewriteFile
        {
            get
            {
                return ConvertHelper.ToBoolean(_project.SettingsDynamic["UrlRewrite.EverCreatedRewriteFile"]);
            }
            set
            {
                _project.SettingsDynamic["UrlRewrite.EverCreatedRewriteFile"] = value;
            }
        }

        /// <summary>
        /// Written by UrlRewritingPageChangeController whenever a page's rewrite records change.
        /// </summary>
        private DateTime LastChangeDate
        {
            get
            {
                return ConvertHelper.ToDateTime(_project.SettingsDynamic["UrlRewrite.LastChangeDate"]);
            }
        }

        private System.IO.FileInfo RewriteFilePath
        {
            get
            {
                StoreInformation si = _storeInformation;

                // The All flavor is narrowed to Output so that one output location is computed; a
                // null store information passes on as null.
                if (si?.OutputFlavor == OutputFlavor.All)
                {
                    si = _storeInformation.CloneAsOutputFlavor(OutputFlavor.Output);
                }

                // The page is marked temporary and in memory only; it serves to reuse the page
                // manager's output-path rules with the rewrite folder, name and extension.
                WebPage dummyPage = new WebPage(_project.PageManager);
                dummyPage.IsTemporaryInMemoryOnly = true;
                dummyPage.FolderName = rewriteFolderName;
                dummyPage.FileName = rewriteFileNameWithoutExtension;
                dummyPage.FileType = rewriteFileExtension;
                dummyPage.ProjectFolder = _project.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible);
                // Every occurrence of Dummy is removed from the full path, so with the default
                // file name the result no longer contains it.
                var path = _project.PageManager.GetAbsolutePageOutputFilePath(dummyPage, _layout, si).FullName.Replace(Dummy, string.Empty);


                return new System.IO.FileInfo(path);
            }
        }

        private string rewriteFileName
        {
            get
            {
                // A global attribute overrides the default name; the folder below works the same
                // way and defaults to "/".
                var result = IntelligentGetAttributeValue("urlrewrite_filename");
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                return Dummy + ".htaccess";
            }
        }

        private string rewriteFolderName
        {
            get
            {
                var result = IntelligentGetAttributeValue("urlrewrite_foldername");
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                return "/";
            }
        }

        private string rewriteFileNameWithoutExtension
        {
            get
            {
                return ZetaShortPaths.ZspPathHelper.GetFileNameWithoutExtension(rewriteFileName);
            }
        }

        private string rewriteFileExtension
        {
            get
            {
                return ZetaShortPaths.ZspPathHelper.GetExtension(rewriteFileName);
            }
        }



        #endregion

        #region Helpers

        private bool doDeepCheckNeedGenerateUrlRewrite()
        {
            // Positive only when the last change lies later than the build date by more than the
            // tolerance.
            return (LastChangeDate - _project.BuildDate).TotalSeconds > NorvoFen.RuntimeBase.Sys.DateTimeHelper.ToleranceSeconds;
        }

        #endregion

        #region Public

        public System.IO.FileInfo Create()
        {
            string xml = CreateInMemory();

            var filePath = RewriteFilePath;
            writeCode(xml, filePath);

            return filePath;
        }

        public async Task<System.IO.FileInfo> CreateAsync(CancellationToken cancellationToken = default)
        {
            // Cancellation is checked before starting and passed to the write; text generation
            // itself runs synchronously.
            cancellationToken.ThrowIfCancellationRequested();

            string xml = CreateInMemory();

            var filePath = RewriteFilePath;
            await writeCodeAsync(xml, filePath, cancellationToken).ConfigureAwait(false);

            return filePath;
        }

        public string CreateInMemory()
        {
            var generator = new UrlRewriteGenerator(_project, _scopePage, _layout);
            string xml = generator.GetFullRewriteText();
            // Sets the flag before any file is written, so NeedGenerateUrlRewrite no longer
            // reports a first run after this call even if the write later fails.
            everCreatedRewriteFile = true;

            return xml;
        }

        #endregion

        #region Helpers

        private string IntelligentGetAttributeValue(string name)
        {
            var result = _project.AttributeManager.GetGlobalAttribute(name, "", true, true, false);
            return result;
        }

        private void writeCode(string xml, System.IO.FileInfo filePath)
        {
            // The encoding is detected from the text, the BOM follows the project setting, and the
            // charset is passed as HtmlCharSetChange.Leave.
            NorvoFen.RuntimeBase.Sys.UnicodeString.WriteTextFile(
                filePath,
                xml,
                NorvoFen.RuntimeBase.Sys.UnicodeString.DetectHtmlEncoding(xml),
                _project.SettingsGeneral.WriteTextFilesWithBomIfApplicable,
                NorvoFen.RuntimeBase.Sys.UnicodeString.HtmlCharSetChange.Leave);
            everCreatedRewriteFile = true;
        }

        private async Task writeCodeAsync(string xml, System.IO.FileInfo filePath, CancellationToken cancellationToken)
        {
            await NorvoFen.RuntimeBase.Sys.UnicodeString.WriteTextFileAsync(
                filePath,
                xml,
                NorvoFen.RuntimeBase.Sys.UnicodeString.DetectHtmlEncoding(xml),
                _project.SettingsGeneral.WriteTextFilesWithBomIfApplicable,
                NorvoFen.RuntimeBase.Sys.UnicodeString.HtmlCharSetChange.Leave,
                cancellationToken).ConfigureAwait(false);
            everCreatedRewriteFile = true;
        }

        #endregion
    }
}
