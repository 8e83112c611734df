/*
 * Creates new form assets for a project with defaults. The grid template is the first form grid
 * template name, the subject comes from resources, and the action is the PHP mailer script. Both
 * the success and error targets are the first active, visible global page.
 */
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Controller
{
    /// <summary>
    /// Repository for common WebFormAsset related functions.
    /// </summary>
    public class WebFormAssetController
    {
        /// <summary>
        /// The two mailer URLs differ only by the trailing "?sc" query; this one is the default
        /// action for new forms.
        /// </summary>
        public const string PhpScriptUrl = "../_media/../media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php?sc";
        public const string PhpCaptchaScriptUrl = "../_media/../media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php";

        readonly WebProject _project;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebFormAssetController"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        public WebFormAssetController(WebProject project)
        {
            _project = project;
        }

        /// <summary>
        /// Creates the new form with defualts.
        /// </summary>
        /// <returns></returns>
        public WebFormAsset CreateNewFormWithDefaults()
        {
            // The asset is created for the controller's project, with a localized default name.
            WebFormAsset formAsset = new WebFormAsset(_project) {Name = WebProjectImportResources.WebFormAssetController_CreateNewFormWithDefaults_New_form};

            string[] allTemplateNames = _project.SettingsTemplateLink.PrimaryTemplateProject.GridTemplateManager.GetAllFormGridTemplateNames();
            // Falls back to null when the template list is null or empty.
            formAsset.GridTemplateName = allTemplateNames!=null && allTemplateNames.Length>0 ? allTemplateNames[0] : null;
            formAsset.EMailSubject = Resources.WebFormAssetController_CreateNewFormWithDefaults_Subject;
            formAsset.ActionUrl = PhpScriptUrl ;
            
            // The first active, visible project folder is looked up first and passed in as the
            // place to search for the first active, visible global page; that page's ObjectIDUri
            // becomes the success URL.
            formAsset.SuccessPageUrl = _project.PageManager.GetFirstGlobalPage(
                    _project.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible), PageActiveMode.Active,
                    PageVisibleMode.Visible).ObjectIDUri;
            // make error page = success page for later user changes
            formAsset.ErrorPageUrl = formAsset.SuccessPageUrl;

            return formAsset;
        }
    }
}
