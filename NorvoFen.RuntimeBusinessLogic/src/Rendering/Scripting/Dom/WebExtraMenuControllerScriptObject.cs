/*
 * Gives layout scripts the extra menu entries for either a whole project or a single page. Each
 * time `menuItems` is read, a fresh `ExtraMenuController` is asked for the models and entries with
 * a blank name are dropped.
 */
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.ExtraMenu;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom {

  public sealed class WebExtraMenuControllerScriptObject : BaseScriptObject {

    private readonly WebProject _project;
    private readonly WebPage _page;

    internal WebExtraMenuControllerScriptObject(RenderingContext renderingContext, WebProject project) : base(renderingContext) {
      _project = project;
    }

    /// <summary>
    /// The project is taken from the page itself, so the page must not be null here.
    /// </summary>
    internal WebExtraMenuControllerScriptObject(RenderingContext renderingContext, WebPage page) : base(renderingContext) {
      _page = page;
      _project = page.WebProject;
    }

    /// <summary>
    /// The list is rebuilt on every read. When the project constructor was used, `_page` is null
    /// and is passed that way to `GetModels`.
    /// </summary>
    public WebExtraMenuCollectionScriptObject menuItems { get { return new WebExtraMenuCollectionScriptObject(RenderingContext, new ExtraMenuController(_project).GetModels(_page).Where(m => !string.IsNullOrWhiteSpace(m.Name)).ToList()); } }

  }

}
