/*
 * Holds the WebProject a manager works for, fixed at construction, plus GUI and render services
 * set later through setters; JSON skips all three.
 */
using Newtonsoft.Json;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Base;
public class WebManagerBase
{
    protected WebManagerBase(WebProject webProject)
    {
        WebProject = webProject;
    }

    [JsonIgnore]
    public WebProject WebProject { get; }

    [JsonIgnore]
    public IGuiServices GuiServices { protected get; set; }

    [JsonIgnore]
    public IRenderGui RenderGui { protected get; set; }
}
