/*
 * Helpers for copying a render context and setting its GUI parts fluently. Clone hands over
 * references, not copies, so the clone shares environments and GUI objects with its source.
 */
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Engine;

public static class RenderEngineContextExtensions
{
    #region Code
    public static RenderEngineContext Clone(this RenderEngineContext source)
    {
        // WebProject goes through its setter, so the clone gets a newly created ShopContext rather
        // than the source's instance.
        return new RenderEngineContext
        {
            GlobalFolderEnvironment = source.GlobalFolderEnvironment,
            CachingEnvironment = source.CachingEnvironment,
            PersistanceEnvironment = source.PersistanceEnvironment,
            PreviewOutputWebServerEnvironment = source.PreviewOutputWebServerEnvironment,
            WebProject = source.WebProject,
            LayoutAndVariantLocator = source.LayoutAndVariantLocator,
            Gui = source.Gui,
            GuiServices = source.GuiServices,
            ShopValidation = source.ShopValidation
        };
    }

    /// <summary>
    /// Changes and returns the same instance, so calls can be chained, e.g.
    /// ctx.Set(gui).Set(services).
    /// </summary>
    public static RenderEngineContext Set(this RenderEngineContext o, IRenderGui gui)
    {
        o.Gui = gui;
        return o;
    }

    public static RenderEngineContext Set(this RenderEngineContext o, IGuiServices guiServices)
    {
        o.GuiServices = guiServices;
        return o;
    }
    #endregion
}
