/*
 * Holds one static flag, shared process-wide, telling whether rendering is active.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Engine;

public static class RenderEngineState
{
    #region Code

    public static bool IsRenderingActive { get; set; }
    #endregion
}
