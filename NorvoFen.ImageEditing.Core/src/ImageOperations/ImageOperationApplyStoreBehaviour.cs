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

		/// <summary>
		/// clear the store, then store the operation only
		/// </summary>
		RemoveAndStoreAll = 3,

		/// <summary>
		/// clear the store, then apply the operation and store it
		/// </summary>
		ApplyStoreReset = 4,

		/// <summary>
		/// same as <see cref="StoreOnly"/>
		/// </summary>
		StoreAndDoNotApply = StoreOnly,

		/// <summary>
		/// same as <see cref="ApplyOnly"/>
		/// </summary>
		NeverStore = ApplyOnly,

		/// <summary>
		/// same as <see cref="ApplyAndStore"/>
		/// </summary>
		StoreAndApply = ApplyAndStore,
	}
}
