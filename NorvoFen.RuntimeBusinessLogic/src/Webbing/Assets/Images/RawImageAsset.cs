/*
 * Wraps a database row as a render job source and loads the image asset from that row only when it
 * is first needed. The WebImageAsset built from the row is cached, and the readable name and both
 * paths are each computed once from it and then cached. A clone of the passed store information is
 * kept, and it is used when resolving the output path.
 */
using Ralvenor.VoyagerLibrary.Tools.Imaging;
using NorvoFen.BaseImaging;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Newtonsoft.Json;
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images {
	public class RawImageAsset: IRenderFileJobSource {
		System.Data.DataRow row;
		WebImageAsset? image;
		string? userReadableName;
		string? absolutePath1;
		string? absolutePath2;

		public RawImageAsset(WebProject webProject, System.Data.DataRow row, StoreInformation? storeInformation) {
			this.row = row;
			WebProject = webProject;
			StoreInformation = storeInformation?.Clone();
		}
		internal WebImageAsset ImageAsset {
			get {
				if (image == null) {
					var i = new WebImageAsset(WebProject);
					i.Load(row);
					image = i;
				}
				return image;
			}
		}
		[JsonIgnore] public WebProject WebProject { get; }

		/// <summary>
		/// The ID is read straight from the row's "ID" column, so the asset itself is never loaded
		/// for it.
		/// </summary>
		public int OriginalID => (int)row["ID"];
		public string UserReadableName => userReadableName ?? (userReadableName = ImageAsset.GetUserReadableName());
		/// <summary>
		/// This is the working-copy file path taken from the asset.
		/// </summary>
		public string AbsolutePath1 => absolutePath1 ?? (absolutePath1 = ImageAsset.GetFilePath(ImageFileVersion.WorkingCopy));
		public string AbsolutePath2 {
			get {
				if (absolutePath2 == null) {
					// This is the output path of the working copy, resolved against the stored
					// StoreInformation.
					var p = WebImageAssetFileNameController.GetImageAssetOutputFilePath(ImageAsset, ImageFileVersion.WorkingCopy, StoreInformation);
					absolutePath2 = p.FullName;
				}
				return absolutePath2;
			}
		}

		public StoreInformation? StoreInformation { get; }

	}
}
