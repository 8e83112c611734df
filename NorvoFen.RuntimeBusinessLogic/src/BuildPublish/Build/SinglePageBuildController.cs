/*
 * Builds a single page of the web project, chosen by ID, for one output flavor. RunAsync can first
 * recalculate the layout's formulas and store the variant. It then sets up build parameters for
 * that page as either a build or a rebuild and runs RenderEngine on a clone of the context.
 * Cancellation is checked through both the CancellationToken and the Cancelable, before and after
 * the engine runs. The context's own GUI and GUI services are used when present; otherwise a
 * helper environment built on the Cancelable fills in.
 */
using JetBrains.Annotations;
using System;
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Rendering;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using Ralvenor.VoyagerLibrary.Common.IO;


namespace NorvoFen.RuntimeBusinessLogic.BuildPublish.Build
	{
	// This class is used for Build, BuildPublish, Publish 
	public sealed class SinglePageBuildController
		{
		RenderEngineContext _context;
		int _pageID;
		readonly OutputFlavor _outputFlavor;
		/// <summary>
		/// True means a build and false a rebuild; createBuildParameters passes the negated value
		/// to the parameter constructor and uses it to pick AutoConfigureForBuild or
		/// AutoConfigureForRebuild.
		/// </summary>
		readonly bool _noRebuildOnlyBuild;
		readonly FileOperationOriginalType[] _originalTypes;
		readonly IRenderingInputOutputContexts _inputOutputContexts;

		public SinglePageBuildController([NotNull] RenderEngineContext context, int pageID, OutputFlavor outputFlavor = OutputFlavor.Output, bool noRebuildOnlyBuild = true, IRenderingInputOutputContexts? inputOutputContexts = null, params FileOperationOriginalType[] originalTypes)
			{
			_context = context;
			_pageID = pageID;
			_outputFlavor = outputFlavor;
			_noRebuildOnlyBuild = noRebuildOnlyBuild;
			_originalTypes = originalTypes;
			// When no input/output contexts are given, normal ones for the context's web project
			// are created.
			_inputOutputContexts = inputOutputContexts ?? new NormalRenderingInputOutputContexts(_context.WebProject);
			}

		public async Task RunAsync(Cancelable cancelable, bool storeVariant = false, CancellationToken cancellationToken = default)
			{
			// The token is checked before any variant storing and again after the engine finishes;
			// the Cancelable is checked last.
			cancellationToken.ThrowIfCancellationRequested();
			runBeforeBuild(cancelable, storeVariant);
			await buildSinglePageAsync(cancelable, cancellationToken).ConfigureAwait(false);
			cancellationToken.ThrowIfCancellationRequested();
			checkCancelCreation(cancelable);
			}

		void runBeforeBuild(Cancelable cancelable, bool storeVariant)
			{
			if (storeVariant)
				{
				Layout layout = _context.WebProject.GetLayout(false);
				LayoutVariant variant = _context.WebProject?.GetVariant(true);
				// If the layout or the variant is missing, storing is skipped without error, and
				// the cancel check below still runs.
				if (layout != null && variant != null)
					{
					variant.Store();   // Store in case of changed wwwroot
					layout.CalculateFormulas(variant);      // changes variant
					// The variant is stored a second time to save the result of the formula
					// calculation on top of the first store.
					variant.Store();
					checkCancelCreation(cancelable);
					}
				}

			checkCancelCreation(cancelable);
			}

		async Task buildSinglePageAsync(Cancelable cancelable, CancellationToken cancellationToken)
			{
			// prepare buildParameters for one page
			HelperBuildParameterInfo buildParameters = createBuildParameters();

			// prepare the three template parameters
			HelperRenderGuiEnvironment helpRenderGui = new HelperRenderGuiEnvironment(cancelable);
			// The context's GUI and services take precedence, and the helper only fills in
			// whichever one is null.
			IRenderGui renderGuiInfo = _context.Gui ?? helpRenderGui;
			IGuiServices guiServices = _context.GuiServices ?? helpRenderGui;

			// ready ... steady ... go!!! :-)
			RenderEngine engine = new (_context.Clone()
				.Set(renderGuiInfo)
				.Set(guiServices));
			await engine.ProcessAsync(buildParameters, cancellationToken).ConfigureAwait(false);
			}

		HelperBuildParameterInfo createBuildParameters()
			{
			HelperBuildParameterInfo buildParameters = new (_context.WebProject, new StoreInformation(_outputFlavor), _inputOutputContexts, !_noRebuildOnlyBuild);
			if (_noRebuildOnlyBuild)
				{
				buildParameters.AutoConfigureForBuild(_context.GlobalFolderEnvironment, ProgressGuiMode.DontAllow, _originalTypes);
				}
			else
				{
				buildParameters.AutoConfigureForRebuild(_context.GlobalFolderEnvironment, ProgressGuiMode.DontAllow, _originalTypes);
				}

			// PageID is set after the auto-configure call, so that call cannot replace the page
			// this controller was created for.
			buildParameters.PageID = _pageID;
			return buildParameters;
			}

		static void checkCancelCreation(Cancelable cancelable)
			{
			CancelHelper.CheckThrowCancel(cancelable);
			}
		}
	}
