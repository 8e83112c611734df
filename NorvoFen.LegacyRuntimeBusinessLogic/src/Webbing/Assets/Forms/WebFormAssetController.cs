/*
 * Creates form assets prefilled with defaults for a project. These are a resource name and
 * subject, the first form grid template of the primary template project, the PHP mail script as
 * action, and success and error pages taken from the project's pages.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Import;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms
{
    public class WebFormAssetController
    {
        public const string PhpScriptUrl = @"#page(path_to_root)media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php?sc";
        public const string PhpCaptchaScriptUrl = @"#page(path_to_root)media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php";


        private readonly WebProject _project;



        public WebFormAssetController(WebProject project)
        {
            _project = project;
        }




        public WebFormAsset CreateNewFormWithDefaults()
        {
            var asset = new WebFormAsset(_project) { Name = WebProjectImportResources.WebFormAssetController_CreateNewFormWithDefaults_New_form };

            var gridTemplateNames = _project.SettingsTemplateLink.PrimaryTemplateProject.GridTemplateManager.GetAllFormGridTemplateNames();
            // Null when the template project defines no form grid templates.
            asset.GridTemplateName = gridTemplateNames != null && gridTemplateNames.Length > 0 ? gridTemplateNames[0] : null;
            asset.EMailSubject = Properties.Resources.WebFormAssetController_CreateNewFormWithDefaults_Subject;
            asset.ActionUrl = PhpScriptUrl;
            // Uses the first active, visible global page of the first active, visible project
            // folder. When no page is found, the null-conditional leaves the success URL, and
            // therefore the error URL, null.
            asset.SuccessPageUrl = _project.PageManager.GetFirstGlobalPage(_project.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible), PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible)?.ObjectIDUri;
            asset.ErrorPageUrl = asset.SuccessPageUrl;

            return asset;
        }
    }
}
