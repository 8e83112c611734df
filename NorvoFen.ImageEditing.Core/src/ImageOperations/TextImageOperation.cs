using NorvoFen.ImageEditing.Core.Store;
using System.Drawing;

namespace NorvoFen.ImageEditing.Core.ImageOperations
{
	/// <summary>
	/// Desc: Adds a text to an image (Caption only specified at the moment)
	/// </summary>
	public class TextImageOperation : BaseImageOperation
	{
		/// <summary>
		/// Factor key for recorded text operations.
		/// </summary>
		public const string StaticInternalName = "text";

		#region Constructor
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="storeController">store controller</param>
		public TextImageOperation(StoreController storeController)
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
			// Text is not rendered during replay; the input instance is returned as is.
			return image;
		}
		#endregion

		#region SortSuggestion
		/// <inheritdoc />
		public override SortSuggestion SortSuggestion
		{
			get { return SortSuggestion.AllowDate; }
		}
		#endregion
	}
}
