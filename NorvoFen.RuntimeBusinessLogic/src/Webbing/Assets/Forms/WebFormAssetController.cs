/*
 * Builds a new form asset for one web project with default values taken from that project. The
 * default name and subject come from resources and the grid template from the primary template
 * project. The action URL is the plain form-mailer script, and the result pages come from the
 * project's page manager.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms
{
    public class WebFormAssetController
    {

        #region Script definition
        /// <summary>
        /// Both constants use the same script path and the same #page(path_to_root) prefix; the
        /// only difference is the trailing sc query parameter on this one.
        /// </summary>
        public const string PhpScriptUrl = "#page(path_to_root)media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php?sc";
        public const string PhpCaptchaScriptUrl = "#page(path_to_root)media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php";
        #endregion

        #region Private fields

        private readonly WebProject _project;

        #endregion

        #region Constructors

        /// <summary>
        /// The project is stored once and read on every call to CreateNewFormWithDefaults, which
        /// dereferences its template link and page manager.
        /// </summary>
        public WebFormAssetController(WebProject project)
        {
            _project = project;
        }

        #endregion

        #region Public methods
        public WebFormAsset CreateNewFormWithDefaults()
        {
            WebFormAsset form = new WebFormAsset(_project) { Name = WebProjectImportResources.WebFormAssetController_CreateNewFormWithDefaults_New_form };
            // Walks SettingsTemplateLink, PrimaryTemplateProject and GridTemplateManager in one
            // chain, so all of them must be set for this line to run.
            string[] strArr = _project.SettingsTemplateLink.PrimaryTemplateProject.GridTemplateManager.GetAllFormGridTemplateNames();
            // Takes the first name in the returned order; a null or empty array leaves the form
            // without a grid template name.
            form.GridTemplateName = strArr != null && strArr.Length > 0 ? strArr[0] : null;
            form.EMailSubject = NorvoFen.RuntimeBusinessLogic.Properties.Resources.WebFormAssetController_CreateNewFormWithDefaults_Subject;
            // New forms always start with the plain script URL rather than the captcha variant.
            form.ActionUrl = PhpScriptUrl;
            // The success and error pages both default to the first active, visible global page of
            // the first active, visible project folder; they are left unset when no such page is found.
            WebPage webPage = _project.PageManager.GetFirstGlobalPage(_project.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible), PageActiveMode.Active, PageVisibleMode.Visible);
            if (webPage != null)
                form.SuccessPageUrl = webPage.ObjectIDUri;
            form.ErrorPageUrl = form.SuccessPageUrl;
            return form;
        }
        #endregion
    }
}
