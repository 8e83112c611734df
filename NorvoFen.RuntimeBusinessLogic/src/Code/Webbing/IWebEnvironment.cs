/*
 * Gives access to the current web project and provides a factory for new ones.
 */
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.GenerationScripts.GenerationTargets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Files;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Locking;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Navigation;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.Organizer;

using NorvoFen.RuntimeBase.Code.Storage;
using FormsFileSystemFormWriter = NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.FormsFileSystemFormWriter;
using NorvoFen.RuntimeBase.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing
{
    public interface IWebEnvironment
    {
        /// <summary>
        /// The project currently in use. A project from ManufactureNewWebProject is returned to the
        /// caller, and nothing in this contract makes that new project the current one; any code
        /// that needs it as WebProject must arrange that through the implementer.
        /// </summary>
        WebProject WebProject { get; }
        WebProject ManufactureNewWebProject();
    }
}
