using System;
using System.Globalization;
using NorvoFen.BaseImaging;
using NorvoFen.ImageEditing.Core.Store;
using System.Drawing;

namespace NorvoFen.ImageEditing.Core.ImageOperations
{
	/// <summary>
	/// Desc: Resizes the image to a given size (every dimension on its own)
	/// </summary>
	public class ResizeImageOperation :BaseImageOperation
	{
		/// <summary>
		/// Used as the factory key for recorded resize operations; renaming it breaks replay of
		/// those already stored.
		/// </summary>
		public const string StaticInternalName = "resize";

		#region Constructor
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="storeController"></param>
		public ResizeImageOperation(StoreController storeController)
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

		#region Replay
		/// <inheritdoc />
		public override Image Replay(Image image, bool useEmbeddedColorManagement, ImageOperationStoreInformation information)
		{
			var size = ResizeImageOperation.ReadSize(information);
			// A new scaler is created on every call; no scaler state is shared between calls.
			var scaler = new ZetaImagingScaler();
			// Width and height are set independently, so the aspect ratio is kept only if the
			// stored values keep it.
			return scaler.ScaleImage(image, size.Width, size.Height, ZetaImagingFuncUsageInformation.Default, useEmbeddedColorManagement);
		}
		#endregion

		#region SortSuggestion
		/// <inheritdoc />
		public override SortSuggestion SortSuggestion
		{
			get { return SortSuggestion.AllowDate; }
		}
		#endregion

		/// <summary>
		/// reads the image size
		/// </summary>
		/// <param name="information"></param>
		/// <returns></returns>
		public static Size ReadSize(ImageOperationStoreInformation information)
		{
			// A missing or unparsable value gives whatever GetInfoInt32 returns; the clamp below
			// catches results of 0 or less.
			int width = information.GetInfoInt32("width");
			int height = information.GetInfoInt32("height");

			// Clamps to at least 1 pixel, since a bitmap of width or height 0 cannot be created;
			// e.g. stored 0x480 becomes 1x480.
			width = Math.Max(1, width);
			height = Math.Max(1, height);

			return new Size(width, height);
		}

		/// <summary>
		/// do resize
		/// </summary>
		/// <param name="image"></param>
		/// <param name="width">width in pixels</param>
		/// <param name="height">height in pixels</param>
		/// <param name="storeOperation">store operation in store</param>
		/// <param name="useEmbeddedColorManagement"></param>
		public Image Resize(Image image, int width, int height, ImageOperationApplyStoreBehaviour storeOperation, bool useEmbeddedColorManagement)
		{
			// Clamped before storing, so the recorded values match what replay uses.
			width = Math.Max(1, width);
			height = Math.Max(1, height);
			
			// persist operation
			if (CheckStore(storeOperation))
			{
				// KEY "width" => width in px
				// KEY "height" => height in px
				this.LastStoredOperation = this.StoreController.StoreImageOperation(new ImageOperationStoreInformation() { Operation = this }
					.AddInfo("width", width.ToString(CultureInfo.InvariantCulture))
					.AddInfo("height", height.ToString(CultureInfo.InvariantCulture))
					.AddInfo("img-width", image.Width.ToString(CultureInfo.InvariantCulture))
					.AddInfo("img-height", image.Height.ToString(CultureInfo.InvariantCulture))
				);
			}

			if (WantApply(storeOperation))
			{
				var scaler = new ZetaImagingScaler();
				return scaler.ScaleImage(image, width, height, ZetaImagingFuncUsageInformation.Default, useEmbeddedColorManagement);
			}

			// StoreOnly returns the input unscaled.
			return image;
		}

		#region GetSizeInfos
		/// <summary>
		/// Holt größen-informationen
		/// </summary>
		/// <returns></returns>
		public static SizeInfo[] GetSizeInfos()
		{
			var sizeInfos = new SizeInfo[]
			{
				new SizeInfo() { Name = CoreImageEditingResources.SizeInfo_Small, Width = 300, Type = SizeInfoType.None },
				new SizeInfo() { Name = CoreImageEditingResources.SizeInfo_Medium, Width = 600, Type = SizeInfoType.None },
				new SizeInfo() { Name = CoreImageEditingResources.SizeInfo_Large, Width = 900, Type = SizeInfoType.None },
				new SizeInfo() { Name = CoreImageEditingResources.SizeInfo_Custom, Width = -1, Type = SizeInfoType.Custom },
			};
			return sizeInfos;
		}
		#endregion

		#region SizeInfo
		/// <summary>
		/// is used as information, that a custom size is selected
		/// </summary>
		public class SizeInfo
		{
			/// <summary>
			/// display-name
			/// </summary>
			public string Name { get; set; }

			/// <summary>
			/// with of image
			/// </summary>
			public int Width { get; set; }

			/// <summary>
			/// height of image
			/// </summary>
			public int Height { get; set; }

			/// <summary>
			/// type of size
			/// </summary>
			public SizeInfoType Type { get; set; }

			/// <summary>
			/// <inheritdoc />
			/// </summary>
			public override string ToString()
			{
				return this.Name;
			}

			/// <summary>
			/// <inheritdoc />
			/// </summary>
			/// <returns></returns>
			public SizeInfo Clone()
			{
				return new SizeInfo()
				{
					Name = this.Name,
					Width = this.Width,
					Height = this.Height,
					Type = this.Type
				};
			}
		}

		/// <summary>
		/// type of size
		/// </summary>
		public enum SizeInfoType
		{
			/// <summary>
			/// normal size, no special handling
			/// </summary>
			None,

			/// <summary>
			/// custom size, needs special handling
			/// </summary>
			Custom,
		}
		#endregion
	}
}
