/*
 * Turns an image usage record into a German display label. A private classifier picks one usage
 * kind from whichever ID field is positive, checking them in a fixed priority order. The label
 * method switches on that kind and builds text from the names carried on the usage, falling back
 * to numeric IDs where a name may be missing. A separate check reports whether the usage points at
 * a page.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages
{
    /// <summary>
    /// Methods that need RuntimeBusinessLogic stuff.
    /// </summary>
    public static class ImageAssetUsageExtensions
    {
        /// <summary>
        /// The first positive ID in this sequence decides the kind, so order matters: a usage with
        /// AttributeID 5 and PageID 3 is classified as Attribute, not Page. A null usage yields
        /// Unknown rather than throwing.
        /// </summary>
        private static ImageAssetUsageType getUsageType(this ImageAssetUsage usage)
        {
            if (usage == null)
            {
                return ImageAssetUsageType.Unknown;
            }

            if (usage.AttributeID > 0)
            {
                return ImageAssetUsageType.Attribute;
            }

            // Article is tested before Container, Paragraph, ParagraphColumn and Page, so an
            // article usage that also carries its page ID is still labelled as an article.
            if (usage.ArticleID > 0)
            {
                return ImageAssetUsageType.Article;
            }

            if (usage.ContainerID > 0)
            {
                return ImageAssetUsageType.Container;
            }

            if (usage.ParagraphID > 0)
            {
                return ImageAssetUsageType.Paragraph;
            }

            if (usage.ParagraphColumnID > 0)
            {
                return ImageAssetUsageType.ParagraphColumn;
            }

            if (usage.PageID > 0)
            {
                return ImageAssetUsageType.Page;
            }

            // Shop IDs are consulted only when every page-content ID is zero or negative.
            if (usage.ShopArticleID > 0)
            {
                return ImageAssetUsageType.ShopArticle;
            }
            if (usage.ShopCategoryID > 0)
            {
                return ImageAssetUsageType.ShopCategory;
            }

            if (usage.ShopArticleVariantID > 0)
            {
                return ImageAssetUsageType.ShopArticleVariant;
            }

            if (usage.ShopSettingID > 0)
            {
                return ImageAssetUsageType.ShopSetting;
            }

            if (usage.ShopOptionValueID > 0)
            {
                return ImageAssetUsageType.ShopOptionValue;
            }

            // Reached when all IDs are zero or negative, for example a usage whose IDs were never
            // set.
            return ImageAssetUsageType.Unknown;
        }

        /// <summary>
        /// Gets whether an image usage contains a link to some other NorvoFen element. 
        /// Is the case if the page ID is above zero.
        /// </summary>
        public static bool CanGoto(this ImageAssetUsage usage)
        {
            // For a null usage the lifted comparison yields false, so no exception is thrown.
            return usage?.PageID > 0;
        }

        public static string GetUIName(this ImageAssetUsage usage)
        {
            // A null usage is classified as Unknown and returns "?" before any member is read, so
            // this method tolerates null.
            ImageAssetUsageType usageType = getUsageType(usage);
            switch (usageType)
            {
                case ImageAssetUsageType.Unknown:
                    return "?";

                case ImageAssetUsageType.Page:
                    return @"Seite „" + usage.PageName + @"“";

                // The article label degrades step by step: page and article name, then page name
                // only, then article name only, then raw IDs. For example, PageName "Home" with an
                // empty ArticleName gives Seite „Home“, and both names empty with PageID 4 and
                // ArticleID 9 gives Seite 4, Artikel 9.
                case ImageAssetUsageType.Article:
                    if (!string.IsNullOrEmpty(usage.PageName))
                    {
                        if (!string.IsNullOrEmpty(usage.ArticleName))
                        {
                            return $@"Seite „{usage.PageName}“, Artikel „{usage.ArticleName}“";
                        }
                        else
                        {
                            return @"Seite „" + usage.PageName + @"“";
                        }
                    }

                    if (!string.IsNullOrEmpty(usage.ArticleName))
                    {
                        return @"Artikel „" + usage.ArticleName + @"“";
                    }
                    else
                    {
                        return $"Seite {usage.PageID}, Artikel {usage.ArticleID}";
                    }

                // The attribute name is inserted as-is, so an empty name produces empty quotes.
                case ImageAssetUsageType.Attribute:
                    if (!string.IsNullOrEmpty(usage.PageName))
                    {
                        return $@"Seite „{usage.PageName}“, Attribut „{usage.AttributeName}“";
                    }

                    return @"Attribut „" + usage.AttributeName + @"“";

                // Container, paragraph and column kinds carry no name here and are labelled by
                // their numeric ID only.
                case ImageAssetUsageType.Container:
                    return $"Container {usage.ContainerID}";

                case ImageAssetUsageType.Paragraph:
                    return $"Reihe {usage.ParagraphID}";

                case ImageAssetUsageType.ParagraphColumn:
                    return $"Spalte {usage.ParagraphColumnID}";

                // Unlike the other labels, the shop labels end with a trailing period.
                case ImageAssetUsageType.ShopCategory:
                    return @"Shop-Kategorie „" + usage.ShopCategoryName + "“.";

                case ImageAssetUsageType.ShopArticle:
                    return @"Shop-Artikel „" + usage.ShopArticleName + "“.";


                case ImageAssetUsageType.ShopArticleVariant:
                    return @"Shop-Artikelvariante „" + usage.ShopArticleVariantName + "“.";


                case ImageAssetUsageType.ShopOptionValue:
                    return @"Shop-Option „" + usage.ShopOptionValueName + "“.";


                case ImageAssetUsageType.ShopSetting:
                    return @"Shop-Einstellung „" + usage.ShopSettingName + "“.";

                default:
                    throw new ArgumentOutOfRangeException(nameof(usageType), usageType, null);
            }
        }
    }
}
