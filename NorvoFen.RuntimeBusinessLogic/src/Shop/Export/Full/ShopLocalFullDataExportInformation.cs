/*
 * Holds the settings for a full shop export, and assigning Project also builds the ShopContext
 * from it, so Project must be set before ShopContext is read.
 */
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Export.Full {
	public sealed class ShopLocalFullDataExportInformation {
		public Cancelable Cancelable { get; set; }

		private WebProject aze;

		[JsonIgnore]
		public WebProject Project {
			get => aze;
			set {
				aze = value;
				// A null project sets ShopContext to null instead of throwing.
				ShopContext = aze?.CreateShopContext();
			}
		}

		public ShopContext ShopContext { get; private set; }

		public DirectoryInfo DestinationFolderPath { get; set; }
	}
}
