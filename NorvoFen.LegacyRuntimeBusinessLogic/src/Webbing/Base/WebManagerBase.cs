/*
 * Base for managers bound to one web project fixed at construction, with GUI and render services
 * that callers assign and only subclasses read.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Gui;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base {
  public class WebManagerBase {
    private readonly WebProject _webProject;

    protected WebManagerBase(WebProject webProject) {
      _webProject = webProject;
    }

    public WebProject WebProject {
      get { return _webProject; }
    }

    /// <summary>
    /// Stays null until assigned.
    /// </summary>
    public IGuiServices GuiServices { protected get; set; }
    public IRenderGui RenderGui { protected get; set; }
  }
}
