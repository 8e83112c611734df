/*
 * Runs the template SyntaxConverter over the text properties of a web project and stores each
 * object whose text changed. Convert visits all articles first, then every page at any depth with
 * its attributes. Next it visits each project folder, covering its bad URL address and the page
 * fields it shares, together with its attributes. Last come the attributes returned by the
 * parameterless GetAttributes. Each convert method gathers a changed flag through convertSyntax
 * and calls Store once at its end. All fields use the Template context.
 */
using System.Linq;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.TemplateConverterRuntime.TemplateConversion;
using NorvoFen.Upgrading.NewConverterRuntime.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125 {
    internal sealed class WebProjectSyntaxConverter {

        private readonly WebProject _webProject;

        public WebProjectSyntaxConverter(WebProject webProject) {
            _webProject = webProject;
        }

        public void Convert() {
            foreach (var article in _webProject.ArticleManager.GetAllArticles(ArticleActiveMode.All)) {
                convertArticle(article);
            }

            // Pages are fetched with the All option for activity, dirty state and store
            // information.
            foreach (var page in _webProject.PageManager.GetAllPagesDeep(PageActiveMode.All, PageDirtyMode.All, StoreInformation.All)) {
                convertPage(page);

                foreach (var attribute in _webProject.AttributeManager.GetAttributes(page)) {
                    convertAttribute(attribute);
                }
            }

            foreach (var folder in _webProject.PageManager.GetAllProjectFolders()) {
                // A folder also goes through convertPage, so it may be stored twice: once for
                // BadUrlAddress and once for its page fields.
                convertProjectFolder(folder);
                convertPage(folder);

                foreach (var attribute in _webProject.AttributeManager.GetAttributes(folder)) {
                    convertAttribute(attribute);
                }
            }

            foreach (var attribute in _webProject.AttributeManager.GetAttributes()) {
                convertAttribute(attribute);
            }
        }

        private static void convertAttribute(WebAttribute attribute) {
            var changed = false;
            attribute.Value = convertSyntax(attribute.Value, ref changed, SyntaxConverterContext.Template);

            if (changed) {
                attribute.Store();
            }
        }

        private static void convertProjectFolder(WebProjectFolder pf) {
            var changed = false;

            pf.BadUrlAddress = convertSyntax(pf.BadUrlAddress, ref changed, SyntaxConverterContext.Template);

            if (changed) {
                pf.Store();
            }
        }

        private static void convertPage(WebPage page) {
            var changed = false;

            page.Name = convertSyntax(page.Name, ref changed, SyntaxConverterContext.Template);
            page.Title = convertSyntax(page.Title, ref changed, SyntaxConverterContext.Template);
            page.Description = convertSyntax(page.Description, ref changed, SyntaxConverterContext.Template);
            page.FileName = convertSyntax(page.FileName, ref changed, SyntaxConverterContext.Template);
            page.FolderName = convertSyntax(page.FolderName, ref changed, SyntaxConverterContext.Template);
            page.SeoKeywords = convertSyntax(page.SeoKeywords, ref changed, SyntaxConverterContext.Template);

            page.TargetUrl = convertSyntax(page.TargetUrl, ref changed, SyntaxConverterContext.Template);

            if (changed) {
                page.Store();
            }
        }

        private static void convertArticle(WebArticle article) {
            var changed = false;

            article.Name = convertSyntax(article.Name, ref changed, SyntaxConverterContext.Template);

            foreach (string key in article.Values.Keys.ToArray()) {
                // Each stored value is turned into text by ToStringOrDefault and written back as
                // the converted string, even when it did not change.
                article.Values[key] = convertSyntax(article.Values[key].ToStringOrDefault(), ref changed, SyntaxConverterContext.Template);
            }

            if (changed) {
                article.Store();
            }
        }

        /// <summary>
        /// The converter output is always returned. changed is set only when both input and output
        /// are non-empty and differ, so a field going from empty to text or from text to empty does
        /// not by itself trigger Store. Once changed is true it stays true for the rest of the
        /// object.
        /// </summary>
        private static string convertSyntax(string html, ref bool changed, SyntaxConverterContext context) {
            var res = SyntaxConverter.Convert(html, context);
            if (!changed && !string.IsNullOrEmpty(html) && !string.IsNullOrEmpty(res) && html != res) {
                changed = true;
            }
            return res;
        }
    }

}
