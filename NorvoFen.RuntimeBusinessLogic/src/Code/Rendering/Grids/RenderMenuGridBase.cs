/*
 * Declares an abstract RenderGrid subtype that adds no members of its own.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids
{
    using Rendering.Core;

    public abstract class RenderMenuGridBase : RenderGrid
    {
        /// <summary>
        /// Hands the dispatcher and context to the RenderGrid constructor unchanged.
        /// </summary>
        protected RenderMenuGridBase(RenderDispatcher dispatcher,
                                         RenderingContext context)
            : base(dispatcher, context)
        {
        }
    }
}
