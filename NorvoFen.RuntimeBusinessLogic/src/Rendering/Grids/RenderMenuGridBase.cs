/*
 * Declares an abstract grid type that adds no members of its own and only forwards its four
 * constructor dependencies unchanged to RenderGrid.
 */
using NorvoFen.RuntimeBusinessLogic.AppHost;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Grids
{
	public abstract class RenderMenuGridBase : RenderGrid
	{
		/// <summary>
		/// Protected, so only subclasses can construct it; each argument is passed straight to the
		/// base constructor in the same order.
		/// </summary>
		protected RenderMenuGridBase(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
			: base(host, dispatcher, context, inputOutputContexts)
		{
		}
	}
}
