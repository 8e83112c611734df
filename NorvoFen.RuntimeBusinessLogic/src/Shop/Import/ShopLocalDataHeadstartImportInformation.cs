/*
 * Holds the inputs for importing shop data from a source file into a destination category, along
 * with progress, cancel-disable and cancellation hooks.
 */
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Import {
	public sealed class ShopLocalDataHeadstartImportInformation {
		private WebProject _project;

		public Action<string> ReportProgress { get; set; }

		public Action DisableCancel { get; set; }

		public Cancelable Cancelable { get; set; }

		public bool UseAutomationStore { get; set; }

		public WebProject Project {
			get => _project;
			// ShopContext has a private setter and changes only here, so it stays null until
			// Project is set and is rebuilt on every assignment.
			set {
				_project = value;
				ShopContext = _project.CreateShopContext();
			}
		}

		public ShopContext ShopContext { get; private set; }

		public FileInfo SourceFilePath { get; set; }

		public ShopCategoryModel DestinationCategory { get; set; }
	}
}
