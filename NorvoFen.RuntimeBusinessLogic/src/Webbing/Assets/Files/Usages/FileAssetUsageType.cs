namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files.Usages
{
	/// <summary>
	/// The direction of this dependency is always: (Assigner depends on Assigned)
	/// </summary>
	public enum FileAssetUsageType
	{
		/// <summary>
		/// Values are stored explicitly; the numbering matches ImageAssetUsageType, and the two
		/// must stay in step.
		/// </summary>
		Unknown = 0,

		Page = 1,
		Article = 2,

		Attribute = 3,
		Container = 4,

		/// <summary>
		/// A paragraph can have only one file asset.
		/// </summary>
		Paragraph = 5,

		/// <summary>
		/// A paragraph can have two file assets.
		/// </summary>
		ParagraphColumn = 6,

		/// <summary>
		/// Shop usages start at 7 and follow the page-content kinds.
		/// </summary>
		ShopCategory = 7,
		ShopArticle = 8,
		ShopArticleVariant = 9,
		ShopSetting = 10,

		ShopOptionValue = 11,
	}
}
