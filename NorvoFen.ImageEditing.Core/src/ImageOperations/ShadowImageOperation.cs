using NorvoFen.ImageEditing.Core.Store;
using System.Drawing;

namespace NorvoFen.ImageEditing.Core.ImageOperations
{
	/// <summary>
	/// Desc: Shadow operation; replaying leaves the image unchanged
	/// </summary>
	public class ShadowImageOperation : BaseImageOperation
	{
		/// <summary>
		/// Factory key for recorded shadow operations.
		/// </summary>
		public const string StaticInternalName = "shadow";

		#region Constructor
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="storeController">store controller</param>
		public ShadowImageOperation(StoreController storeController)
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
			get { return false; }
		}
		#endregion

		#region Replay
		/// <inheritdoc />
		public override Image Replay(Image image, bool useEmbeddedColorManagement, ImageOperationStoreInformation information)
		{
			// Replay returns the very same instance, so the caller must not dispose it as if it
			// were a new image.
			return image;
		}
		#endregion

		#region SortSuggestion
		/// <inheritdoc />
		public override SortSuggestion SortSuggestion
		{
			// TypeOrder, unlike the date-ordered operations, so records of this type are grouped
			// by type.
			get { return SortSuggestion.TypeOrder; }
		}

		#endregion
	}
}
