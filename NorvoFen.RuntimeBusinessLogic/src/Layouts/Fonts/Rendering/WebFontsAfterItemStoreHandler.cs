/*
 * Checks through FontsUsageController whether the project's web fonts may have changed. Only when
 * they may have, it builds web-font render jobs and files through
 * WebFontsRenderJobCreationController, once for the Preview flavor and once for the Output flavor.
 * The layout is read once in the constructor and reused for both passes.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Rendering
{
	public sealed class WebFontsAfterItemStoreHandler
	{
		private WebProject _project;

		private StoreInformation _storeInformation;

		private readonly Layout _layout;

		public WebFontsAfterItemStoreHandler(WebProject project, StoreInformation storeInformation)
		{
			_project = project;
			_storeInformation = storeInformation;
			_layout = _project.GetLayout(false);
		}

		public void CheckHandle()
		{
			var controller = new FontsUsageController(_project);
			if (controller.CheckNotifyPossibleWebFontsChanged(false, false) == false)
			{
				return;
			}

			// A null store information is treated as StoreInformation.All, and each clone is
			// narrowed to a single flavor before it reaches the job controller.
			var items = new[] {
				(_storeInformation ?? StoreInformation.All).CloneAsOutputFlavor(OutputFlavor.Preview),
				(_storeInformation ?? StoreInformation.All).CloneAsOutputFlavor(OutputFlavor.Output)
			};

			foreach (var item  in items)
			{
				// Without a layout both passes are skipped, so nothing is generated.
				if (_layout == null)
				{
					continue;
				}

				var b = new WebFontsRenderJobCreationController(_project, item, _layout);
				b.GenerateJobsAndFiles(null);
			}
		}
	}
}
