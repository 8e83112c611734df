namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages
{
	/// <summary>
	/// The direction of this dependency is always: (Assigner depends on Assigned)
	/// </summary>
	public enum ImageAssetUsageType
	{
		/// <summary>
		/// Kept in step with FileAssetUsageType, value for value.
		/// </summary>
		Unknown = 0,

		Page = 1,
		Article = 2,

		Attribute = 3,
		Container = 4,

		/// <summary>
		/// A paragraph can have only one image asset.
		/// </summary>
		Paragraph = 5,

		/// <summary>
		/// A paragraph can have two image assets.
		/// </summary>
		ParagraphColumn = 6,

		/// <summary>
		/// Shop usages take values 7 to 11.
		/// </summary>
		ShopCategory = 7,
		ShopArticle = 8,
		ShopArticleVariant = 9,
		ShopSetting = 10,

		ShopOptionValue = 11,
	}
}
