/*
 * Declares an abstract RenderGrid subclass that adds no behaviour of its own.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids
{
    public abstract class RenderMenuGridBase : RenderGrid
    {
        /// <summary>
        /// Protected, so only derived grids call it; all four arguments pass unchanged to the
        /// RenderGrid constructor.
        /// </summary>
        protected RenderMenuGridBase(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
            : base(host, dispatcher, context, inputOutputContexts)
        {
        }
    }
}
