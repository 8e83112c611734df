/*
 * Runs a complete website build or rebuild without an interactive GUI. RunAsync first optionally
 * stores the layout variant and recalculates its formulas. It then creates
 * HelperBuildParameterInfo, configured for build or rebuild with progress UI disallowed so that
 * visibilities update synchronously. Missing GUI services are filled in by
 * HelperRenderGuiEnvironment, and RenderEngine runs on a clone of the context. Cancellation is
 * checked both through the CancellationToken and through the Cancelable.
 */
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;

namespace NorvoFen.RuntimeBusinessLogic.BuildPublish.Build
{
    public sealed class FullRebuildAllController
	{
		private readonly RenderEngineContext _context;
		private readonly OutputFlavor _outputFlavor;
		/// <summary>
		/// When true, only dirty items are built; when false (the default), a full rebuild is done.
		/// The value is passed negated as the rebuild flag.
		/// </summary>
		private readonly bool _noRebuildOnlyBuild;
		private readonly FileOperationOriginalType[] _originalTypes;
		private readonly IRenderingInputOutputContexts _inputOutputContexts;

		public FullRebuildAllController(RenderEngineContext context, OutputFlavor outputFlavor = OutputFlavor.All, bool noRebuildOnlyBuild = false, IRenderingInputOutputContexts inputOutputContexts = null, params FileOperationOriginalType[] originalTypes)
		{
			_context = context;
			_outputFlavor = outputFlavor;
			_noRebuildOnlyBuild = noRebuildOnlyBuild;
			_originalTypes = originalTypes;

			// Falls back to normal input/output contexts for the project when the caller supplies
			// none.
			_inputOutputContexts = inputOutputContexts ?? new NormalRenderingInputOutputContexts(_context.WebProject);
		}

		/// <param name="storeVariant">Automatically determined, but can be overruled.</param>
		public async Task RunAsync(Cancelable cancelable, bool storeVariant = true, CancellationToken cancellationToken = default)
		{
			// The token is checked before and after the engine run, and the Cancelable is checked
			// after the build as well.
			cancellationToken.ThrowIfCancellationRequested();
			runBeforeBuild(cancelable, storeVariant);
			await buildWebsiteCompleteAsync(cancelable, cancellationToken).ConfigureAwait(false);
			cancellationToken.ThrowIfCancellationRequested();
			checkCancelCreation(cancelable);
		}

		/// <param name="storeVariant">Automatically determined, but can be overruled.</param>
		public void Run(Cancelable cancelable, bool storeVariant = true)
		{
			// Blocks the calling thread and passes no cancellation token, so only the Cancelable
			// can stop the run.
			RunAsync(cancelable, storeVariant).GetAwaiter().GetResult();
		}

		/// <summary>
		/// Call this method BEFORE clearing the render cache!!!
		/// </summary>
		/// <param name="storeVariant">true is this implies that the variant would be stored</param>
		private void runBeforeBuild(Cancelable cancelable, bool storeVariant)
		{
			if (storeVariant)
			{
				Layout layout = _context.WebProject.GetLayout(false);
				NorvoFen.RuntimeBusinessLogic.Layouts.Variants.LayoutVariant variant = _context.WebProject.GetVariant(true);

				// If either the layout or the variant is missing, formula calculation is skipped
				// silently.
				if (layout != null && variant != null)
				{
					// The variant is stored before formula calculation and again after it.
					variant.Store();
					layout.CalculateFormulas(variant);
					variant.Store();

					checkCancelCreation(cancelable);
				}
			}

			// Checked even when storeVariant is false, so a cancel requested before the build
			// stops it here.
			checkCancelCreation(cancelable);
		}

		/// <summary>
		/// This method can be called arbitrarily from multiple threads, but at the moment out application
		/// calls the method always sequentially.
		/// </summary>
		private async Task buildWebsiteCompleteAsync(Cancelable cancelable, CancellationToken cancellationToken)
		{
			HelperBuildParameterInfo para = createBuildParameters();

			HelperRenderGuiEnvironment env = new HelperRenderGuiEnvironment(cancelable);

			// Caller-supplied GUI objects win; the helper only fills gaps.
			IRenderGui gui = _context.Gui ?? env;
			IGuiServices guiServices = _context.GuiServices ?? env;

			// Works on a clone, so the controller's own context is not changed by these Set calls.
			var context = _context.Clone().Set(gui).Set(guiServices);
			var engine = new RenderEngine(context);

			await engine.ProcessAsync(para, cancellationToken).ConfigureAwait(false);
		}

		private HelperBuildParameterInfo createBuildParameters()
		{
			// The negated flag makes the constructor's rebuild flag true unless only a build was
			// requested.
			HelperBuildParameterInfo para = new HelperBuildParameterInfo(_context.WebProject, new StoreInformation(_outputFlavor), _inputOutputContexts, !_noRebuildOnlyBuild);

			if (_noRebuildOnlyBuild)
			{
				// DontAllow makes visibilities update synchronously, so the subclass's async path
				// is never used from this controller.
				para.AutoConfigureForBuild(_context.GlobalFolderEnvironment, ProgressGuiMode.DontAllow, _originalTypes);
			}
			else
			{
				para.AutoConfigureForRebuild(_context.GlobalFolderEnvironment, ProgressGuiMode.DontAllow, _originalTypes);
			}
			
			return para;
		}

		#region helpers

		private static void checkCancelCreation(Cancelable cancelable)
		{
			CancelHelper.CheckThrowCancel(cancelable);
		}

		#endregion
	}
}
