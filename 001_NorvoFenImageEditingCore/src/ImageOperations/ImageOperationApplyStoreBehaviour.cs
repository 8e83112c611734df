namespace NorvoFen.ImageEditing.Core.ImageOperations
{
	/// <summary>
	/// defines whether an image operation is applied, stored or both
	/// </summary>
	public enum ImageOperationApplyStoreBehaviour
	{
		/// <summary>
		/// apply the operation to the image only
		/// </summary>
		ApplyOnly = 0,

		/// <summary>
		/// store the operation only
		/// </summary>
		StoreOnly = 1,

		/// <summary>
		/// apply the operation and store it
		/// </summary>
		ApplyAndStore = 2,
	}
}
