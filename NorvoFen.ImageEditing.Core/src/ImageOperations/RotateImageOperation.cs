using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using NorvoFen.ImageEditing.Core.Store;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.ImageEditing.Core.Helper;

namespace NorvoFen.ImageEditing.Core.ImageOperations
{
	/// <summary>
	/// Desc: Rotates an image
	/// </summary>
	public class RotateImageOperation : BaseImageOperation
	{
		/// <summary>
		/// Factory key for recorded rotations; must not change once operations are stored.
		/// </summary>
		public const string StaticInternalName = "rotate";

		#region Constructor
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="storeController">store controller</param>
		public RotateImageOperation(StoreController storeController)
			: base(storeController)
		{
		}
		#endregion

		#region InternalName
		/// <summary>
		/// returns <see cref="StaticInternalName"/>
		/// </summary>
		public override string InternalName
		{
			get { return StaticInternalName; }
		}
		#endregion

		#region IsDimensionChanging
		/// <inheritdoc />
		public override bool IsDimensionChanging
		{
			get { return true; }
		}
		#endregion

		/// <summary>
		/// reads the factor
		/// </summary>
		/// <param name="information"></param>
		/// <returns></returns>
		public static int ReadDegrees(ImageOperationStoreInformation information)
		{
			// The value is not checked here; doRotate throws for anything that is not a multiple
			// of 90 between -270 and 360.
			return information.GetInfoInt32("degrees");
		}

		#region Replay
		/// <inheritdoc />
		public override Image Replay(Image image, bool useEmbeddedColorManagement, ImageOperationStoreInformation information)
		{
			var degrees = ReadDegrees(information);
			// Always returns a new bitmap, even for 0 degrees, so the caller still owns the input
			// image.
			var rotatedImage = doRotate(image, degrees);
			return rotatedImage;
		}
		#endregion

		#region SortSuggestion
		/// <inheritdoc />
		public override SortSuggestion SortSuggestion
		{
			// Rotations sort by date because their order relative to resizes and crops changes the
			// result.
			get { return SortSuggestion.AllowDate; }
		}
		#endregion

		/// <summary>
		/// do rotation
		/// </summary>
		/// <param name="image">image to do rotation on</param>
		/// <param name="degrees">degress to be in [0, 90, 180, 270]</param>
		/// <param name="storeOperation">store operation in store</param>
		public Image Rotate(Image image, int degrees, ImageOperationApplyStoreBehaviour storeOperation)
		{
			// persist operation
			if (CheckStore(storeOperation))
			{
				// KEY "degress" => rotation degrees
				this.LastStoredOperation = this.StoreController.StoreImageOperation(new ImageOperationStoreInformation() { Operation = this }
					.AddInfo("degrees", degrees.ToString(CultureInfo.InvariantCulture))
					.AddInfo("img-width", image.Width.ToString(CultureInfo.InvariantCulture))
					.AddInfo("img-height", image.Height.ToString(CultureInfo.InvariantCulture))
				);
			}

			// The degrees are recorded before they are checked, so an invalid angle with
			// ApplyAndStore is stored and then throws.
			if (WantApply(storeOperation))
			{
				var rotatedImage = doRotate(image, degrees);
				return rotatedImage;
			}

			return image;
		}

		/// <summary>
		/// executes the specified rotation
		/// </summary>
		/// <param name="image"></param>
		/// <param name="degrees"></param>
		/// <returns></returns>
		private static Image doRotate(Image image, int degrees)
		{
			// The copy is made before the check, so an invalid angle throws after a bitmap has
			// been allocated.
			var bitmap = new Bitmap(image);
			// Accepted angles are -270, -180, -90, 0, 90, 180, 270 and 360; e.g. 45 or 450 throws.
			if (degrees != 0 && degrees != 90 && degrees != 180 && degrees != 270 && degrees != 360 && degrees != -90 && degrees != -180 && degrees != -270)
				throw new Exception(
					$"Rotation can only be a multiple of 90° but currently is {degrees}.");
			// 0 and 360 return the unrotated copy.
			if(degrees == 0 || degrees == 360)
				return bitmap;
			switch (degrees)
			{
				case 90:
				// -270 turns the same way as +90, so both use a single clockwise quarter turn.
				case -270:
					bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
					break;
				case 180:
				case -180:
					bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
					break;
				case 270:
				case -90:
					bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
					break;
				// Cannot be reached, because the check above already rejected every other angle.
				default:
					bitmap.RotateFlip(RotateFlipType.RotateNoneFlipNone);
					break;
			}

			return bitmap;
		}



		#region RotateInfo
		/// <summary>
		/// try selecting a rotateinfo by degree
		/// </summary>
		/// <param name="degrees"></param>
		/// <returns></returns>
		public static RotateInfo GetRotateInfoByDegrees(int degrees)
		{
			// Null when no preset matches, including negative angles and 360 even though doRotate
			// accepts them.
			return RotateImageOperation.GetRotateInfos().FirstOrDefault(rotateInfo => rotateInfo.Degrees == degrees);
		}

		/// <summary>
		/// is used for a rotation dropdown list
		/// </summary>
		public static RotateInfo[] GetRotateInfos()
		{
			var infos = new RotateInfo[]
			{
				new RotateInfo() { Name = CoreImageEditingResources.RotateInfo0, Degrees = 0},
				new RotateInfo() { Name = CoreImageEditingResources.RotateInfo90, Degrees = 90 },
				new RotateInfo() { Name = CoreImageEditingResources.RotateInfo180, Degrees = 180 },
				new RotateInfo() { Name = CoreImageEditingResources.RotateInfo270, Degrees = 270 },
			};
			return infos;
		}

		/// <summary>
		/// use for rotation images; only prepared values; no custom stuff selectable...
		/// </summary>
		public class RotateInfo
		{
			/// <summary>
			/// display name
			/// </summary>
			public string Name { get; set; }

			/// <summary>
			/// rotation degrees
			/// </summary>
			public int Degrees { get; set; }

			/// <summary>
			/// <inheritdoc />
			/// </summary>
			public override string ToString()
			{
				return this.Name;
			}

			/// <inheritdoc />
			public RotateInfo Clone()
			{
				return new RotateInfo()
				{
					Name = this.Name,
					Degrees = this.Degrees,
				};
			}
		}
		#endregion
	}
}
