/*
 * A plain data holder describing one place where a file asset is referenced. It carries page,
 * article, container, paragraph, column and attribute IDs and names, plus a shop flag with shop
 * entity, category, article, variant, setting and option-value IDs and names. Every member is a
 * settable auto-property with no logic.
 */
#nullable enable

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files.Usages
{
	public class FileAssetUsage
	{
		public int PageID { get; set; }
		public string? PageName { get; set; }
		public int ArticleID { get; set; }
		public string? ArticleName { get; set; }
		public int ContainerID { get; set; }
		public int ParagraphID { get; set; }
		public int ParagraphColumnID { get; set; }
		public int AttributeID { get; set; }
		public string? AttributeName { get; set; }
		public bool InShop { get; set; }
		public string? ShopEntityName { get; set; }
		public int ShopCategoryID { get; set; }
		public string? ShopCategoryName { get; set; }
		public int ShopArticleID { get; set; }
		public string? ShopArticleName { get; set; }
		public int ShopArticleVariantID { get; set; }
		public string? ShopArticleVariantName { get; set; }
		public int ShopSettingID { get; set; }
		public string? ShopSettingName { get; set; }
		public int ShopOptionValueID { get; set; }
		public string? ShopOptionValueName { get; set; }
	}
}
