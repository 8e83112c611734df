/*
 * Decides when the server rewrite file must be rebuilt, works out where it goes and writes it. Its
 * state lives in the project's dynamic settings (the latest build date, a flag that a rewrite file
 * was ever made, and the last rule change date), so the state carries across generator instances.
 * CreateInMemory has UrlRewriteGenerator produce the text for the configured server type and sets
 * the flag; Create also writes that text to RewriteFilePath. The file name and folder come from
 * global attributes; without them the file is .htaccess or web.config in the root folder, chosen
 * by ServerType.
 */
using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.Rendering
{
    public sealed class UrlRewritingRenderingGenerator
    {
        /// <summary>
        /// This prefix goes before ".htaccess" so the name splits into a non-empty name part and an
        /// extension; RewriteFilePath removes it again from the final path.
        /// </summary>
        private const string Dummy = "4238947239472389";

        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebPage _scopePage;
        private readonly UrlRewritingSettings _settings;
        private readonly StoreInformation _storeInformation;
        private readonly TemplateProject _templateProject;
        private readonly WebProject _webProject;

        public UrlRewritingRenderingGenerator(
            IRuntimeBusinessLogicHost host,
            WebProject webProject,
            WebPage scopePage,
            StoreInformation storeInformation,
            TemplateProject templateProject)
        {
            _host = host;
            _scopePage = scopePage;
            _storeInformation = storeInformation;
            _templateProject = templateProject;
            _webProject = webProject;
            // Read once here; rewriteFileName uses it to pick the default file for the server
            // type.
            _settings = new UrlRewritingSettings(webProject);
        }

        /// <summary>
        /// Rebuilds unless a file was made before, the build state is unchanged and the stored
        /// build date is within 10 seconds of the project's; even then, rules changed more than 10
        /// seconds after the build date force a rebuild.
        /// </summary>
        public bool NeedGenerateUrlRewrite
        {
            get
            {
                if (everCreatedRewriteFile && !_webProject.BuildStateModified)
                {
                    // Example: a build date of 12:00:00 and a stored date of 12:00:05 differ by 5
                    // seconds, so the deep check runs; a last rule change at 12:00:30 is 30
                    // seconds after the build and forces a rebuild.
                    if (Math.Abs((_webProject.BuildDate - LatestBuildDate).TotalSeconds) <= 10.0)
                    {
                        return doDeepCheckNeedGenerateUrlRewrite();
                    }
                }
                return true;
            }
        }

        public DateTime LatestBuildDate
        {
            // The getter is private and only the setter is public, so callers can record the date
            // after a build.
            private get
            {
                return ConvertHelper.ToDateTime(_webProject.SettingsDynamic["UrlRewrite.LatestBuildDate"]);
            }
            set
            {
                _webProject.SettingsDynamic["UrlRewrite.LatestBuildDate"] = value;
            }
        }

        /// <summary>
        /// Kept in SettingsDynamic rather than in a field, so every generator working on the same
        /// project object sees the same value.
        /// </summary>
        private bool everCreatedRewriteFile
        {
            get
            {
                return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["UrlRewrite.EverCreatedRewriteFile"]);
            }
            set
            {
                _webProject.SettingsDynamic["UrlRewrite.EverCreatedRewriteFile"] = value;
            }
        }

        public DateTime LastChangeDate
        {
            get
            {
                return ConvertHelper.ToDateTime(_webProject.SettingsDynamic["UrlRewrite.LastChangeDate"]);
            }
        }

        public ZlpFileInfo RewriteFilePath
        {
            get
            {
                var myStoreInformation = _storeInformation;
                // Gives the path lookup a single flavor rather than AllFlavors.
                if (myStoreInformation.OutputFlavor == OutputFlavor.AllFlavors)
                    myStoreInformation.OutputFlavor = OutputFlavor.OutputFlavor;
                // The temporary in-memory page lets the page manager's output path rules supply
                // the folder, name and type of the rewrite file.
                var pi = _webProject.PageManager.GetAbsolutePageOutputFilePath(new WebPage(_webProject.PageManager)
                {
                    IsTemporaryInMemoryOnly = true,
                    FolderName = rewriteFolderName,
                    FileName = rewriteFileNameWithoutExtension,
                    FileType = rewriteFileExtension,
                    ProjectFolder = _webProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible)
                }, _templateProject, myStoreInformation);
                var fileName = pi.FullName;
                // Removes the prefix from anywhere in the path, so "<prefix>.htaccess" becomes
                // ".htaccess" again.
                fileName = fileName.Replace(Dummy, string.Empty);
                return new ZlpFileInfo(fileName);
            }
        }

        private string rewriteFileName
        {
            get
            {
                var filename = IntelligentGetAttributeValue("urlrewrite_filename");
                if (string.IsNullOrEmpty(filename))
                {
                    switch (_settings.ServerType)
                    {
                        case UrlRewritingServerType.Apache:
                            return Dummy + ".htaccess";
                        case UrlRewritingServerType.MicrosoftIis:
                            return "web.config";
                        default:
                            // Any other server type has no default file name.
                            throw new ArgumentOutOfRangeException();
                    }
                }
                return filename;
            }
        }

        private string rewriteFolderName
        {
            get
            {
                var folder = IntelligentGetAttributeValue("urlrewrite_foldername");
                if (!string.IsNullOrEmpty(folder))
                    return folder;
                // Without the attribute, the file goes to the root folder.
                return "/";
            }
        }

        private string rewriteFileNameWithoutExtension
        {
            get
            {
                return ZlpPathHelper.GetFileNameWithoutExtension(rewriteFileName);
            }
        }

        private string rewriteFileExtension
        {
            get
            {
                return ZlpPathHelper.GetExtension(rewriteFileName);
            }
        }

        private bool doDeepCheckNeedGenerateUrlRewrite()
        {
            // Returns true when the rules changed more than 10 seconds after the project's build
            // date; changes up to 10 seconds after it do not count.
            return (LastChangeDate - _webProject.BuildDate).TotalSeconds > 10.0;
        }

        public ZlpFileInfo Create()
        {
            var xml = CreateInMemory();
            writeCode(xml, RewriteFilePath);
            return RewriteFilePath;
        }

        public string CreateInMemory()
        {
            var rewriteGenerator = new UrlRewriteGenerator(_host, _webProject, _scopePage, _templateProject);
            var rewriteText = rewriteGenerator.GetFullRewriteText();

            // The flag is set here as well as in writeCode, so producing the text alone already
            // counts as having created a file for NeedGenerateUrlRewrite.
            everCreatedRewriteFile = true;
            return rewriteText;
        }

        private string IntelligentGetAttributeValue(string name)
        {
            return _webProject.AttributeManager.LookupGlobalAttributeValue(name);
        }

        private void writeCode(string xml, ZlpFileInfo filePath)
        {
            // The encoding is detected from the text itself, and the host decides whether a byte
            // order mark is written where it applies.
            UnicodeString.WriteTextFile(filePath, xml, UnicodeString.DetectHtmlEncoding(xml), _host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Change);
            everCreatedRewriteFile = true;
        }
    }
}
