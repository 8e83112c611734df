/*
 * A plain record of settable values with no behaviour, describing one place where an image asset
 * is referenced. It covers the page and article, the container, paragraph, column and attribute
 * inside that content, and the shop entity, category, article, variant, setting and option value
 * together with their names.
 */
#region Using Directives


#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages
{
    public sealed class ImageAssetUsage
    {
        #region Properties

        public int PageID { get; set; }

        public string PageName { get; set; }

        public int ArticleID { get; set; }

        public string ArticleName { get; set; }

        public int ContainerID { get; set; }

        public int ParagraphID { get; set; }

        public int ParagraphColumnID { get; set; }

        public int AttributeID { get; set; }

        public string AttributeName { get; set; }

        /// <summary>
        /// Nothing in this class links InShop to the shop fields; whoever fills the record decides
        /// which group carries values.
        /// </summary>
        public bool InShop { get; set; }

        public string ShopEntityName { get; set; }

        public int ShopCategoryID { get; set; }

        public string ShopCategoryName { get; set; }

        public int ShopArticleID { get; set; }

        public string ShopArticleName { get; set; }

        public int ShopArticleVariantID { get; set; }

        public string ShopArticleVariantName { get; set; }

        public int ShopSettingID { get; set; }

        public string ShopSettingName { get; set; }

        public int ShopOptionValueID { get; set; }

        public string ShopOptionValueName { get; set; }

        #endregion
    }
}
