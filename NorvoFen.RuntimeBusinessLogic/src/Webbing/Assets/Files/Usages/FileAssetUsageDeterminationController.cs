/*
 * Finds where file assets are referenced in a web project, and turns those references into display
 * labels. GetUsages splits the requested assets into batches of four. For each batch it runs one
 * text-search query per content table: pages with their items, attributes, paragraphs, containers
 * and paragraph columns. When the online shop is enabled it then scans guarantee documents,
 * legal-entity e-mail attachments and option values. Each hit becomes a FileAssetUsage record.
 * CheckForOrphans calls GetUsages once per asset in check mode to report assets with no usages,
 * and the extension class classifies each record by the IDs it carries and builds its label.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files.Usages
{
    /// <summary>
    /// Progress payload for CheckForOrphans, which sets only one of the two properties per report:
    /// ProgressAsset when an asset's check starts, MatchAsset when no usage of it was found.
    /// </summary>
    public class OrphanCheckProgressInfo
    {
        public WebFileAsset ProgressAsset { get; set; }
        public WebFileAsset MatchAsset { get; set; }
    }

    public static class FileAssetUsageDeterminationController
    {
        /// <summary>
        /// Walks every file asset ID of the project and reports each asset twice if it is an
        /// orphan: once as it is checked, and again as a match. Assets flagged IsNotDeletable are
        /// never reported as orphans, and because of the short-circuit &amp;&amp; no query runs for
        /// them. Cancellation is checked before each asset and again inside GetUsages.
        /// </summary>
        public static void CheckForOrphans(
            WebProject webProject,
            Cancelable cancelable,
            Action<OrphanCheckProgressInfo> progressAction)
        {
            // The scope wraps every query of the whole scan and is disposed when the loop ends or
            // when a cancellation exception leaves it.
            using (AssetUsageCommandTimeoutScope.Begin(webProject))
            {
                var ids = webProject.AssetManager.GetAllFileAssetIDs();
                foreach (int id in ids)
                {
                    CancelHelper.CheckThrowCancel(cancelable);

                    WebFileAsset fileAsset = webProject.AssetManager.GetFileAssetByID(id);
                    // An ID whose lookup returns null is skipped without any progress report.
                    if (fileAsset == null)
                    {
                        continue;
                    }

                    // Reported before the usage query runs, so a caller sees the current asset
                    // while it is being searched.
                    progressAction.Invoke(new OrphanCheckProgressInfo { ProgressAsset = fileAsset });

                    // A one-element list with onlyCheckHas set makes GetUsages stop at the first
                    // matching row, so only an empty result marks the asset as an orphan.
                    bool isOrphan = !fileAsset.IsNotDeletable &&
                                    GetUsages([fileAsset], cancelable, _ => { }, true).Length == 0;

                    if (isOrphan)
                    {
                        // A second report for the same asset, this time in MatchAsset with
                        // ProgressAsset left null, marks it as an orphan.
                        progressAction.Invoke(new OrphanCheckProgressInfo { MatchAsset = fileAsset });
                    }
                }
            }
        }

        /// <summary>
        /// Returns the references found to the given assets, possibly several per place, e.g. one
        /// per page item row of a matching page. The project comes from the first asset, so every
        /// asset is searched in that project. With onlyCheckHas, the first matching database row
        /// returns a one-element array whose only element is null, so callers in that mode should
        /// test only Length.
        /// </summary>
        public static FileAssetUsage[] GetUsages(
            IList<WebFileAsset> fileAssets,
            Cancelable cancelable,
            Action<string> progressAction,
            bool onlyCheckHas = false)
        {
            // Returning here keeps fileAssets[0] below from being read on an empty list.
            if (fileAssets.Count <= 0)
            {
                return [];
            }

            var webProject = fileAssets[0].WebProject;

            // Assets are searched four at a time, and each batch joins its assets' conditions with
            // OR into one query per table. For example, 10 assets start groups at i=0, 4 and 8,
            // with sizes 4, 4 and 2.
            var groups = new List<List<WebFileAsset>>();
            for(int i = 0; i < fileAssets.Count; i++)
            {
                CancelHelper.CheckThrowCancel(cancelable);

                if (i % 4 == 0)
                {
                    groups.Add(new List<WebFileAsset>());
                }

                // groups[^1] is the group opened most recently; because i=0 always opens one, it
                // exists on the first pass.
                groups[^1].Add(fileAssets[i]);
            }

            // Collects records from all groups and tables; it is returned whole at the end unless
            // check mode returns earlier.
            var usages = new List<FileAssetUsage>();

            foreach (var fileAsssetsGroup in groups)
            {
                CancelHelper.CheckThrowCancel(cancelable);

                // LEFT OUTER JOIN keeps pages that have no items, with their item columns null.
                // Because the WHERE clause also tests Page columns, a page that matches by itself
                // yields one row per item it has.
                string sqlQueryString1 = @"SELECT
[Page].[Name] AS Name1,
[PageItem].[Name] AS Name2,
[PageItem].[ID] AS ID2,
[Page].[ID] AS ID1
FROM [Page]
    LEFT OUTER JOIN [PageItem]
    ON [PageItem].[PageID] = [Page].[ID]
WHERE";

                // Reset for each group. The empty check below decides whether an OR separator is
                // needed, so the first asset's block comes without one.
                string dynamicQueryString = string.Empty;
                foreach (var fileAsset in fileAsssetsGroup)
                {
                    CancelHelper.CheckThrowCancel(cancelable);

                    // Doubling single quotes keeps an ID that contains one inside the SQL string
                    // literal, e.g. a'b becomes a''b. The asset's category reference is searched
                    // as well, so a reference to its category also counts as a usage of the asset.
                    string objID = WebHelper.BuildObjectIDString(fileAsset)?.Replace("'", "''");
                    string objCategoryID = $"oid://assetcategory/{fileAsset.CategoryID}";

                    if (!string.IsNullOrEmpty(dynamicQueryString))
                    {
                        dynamicQueryString += " OR ";
                    }

                    // TargetUrl must match an ID as a whole, because the pattern has no wildcards.
                    // In the text columns, each ID must be directly followed by a single quote
                    // (written '' in the literal), a double quote ("" in the verbatim string), a
                    // backslash or a closing bracket. That way an ID which is only the prefix of a
                    // longer one, such as …12 inside …123, does not match.
                    dynamicQueryString += string.Format(@"   [Page].[TargetUrl] LIKE '{0}'

OR [Page].[TargetUrl] LIKE '{1}'

OR [Page].[FieldValues] LIKE '%{0}''%'
OR [Page].[FieldValues] LIKE '%{0}""%'
OR [Page].[FieldValues] LIKE '%{0}\%'
OR [Page].[FieldValues] LIKE '%{0}]%'

OR [Page].[FieldValues] LIKE '%{1}''%'
OR [Page].[FieldValues] LIKE '%{1}""%'
OR [Page].[FieldValues] LIKE '%{1}\%'
OR [Page].[FieldValues] LIKE '%{1}]%'

OR [Page].[DynamicSettings] LIKE '%{0}''%'
OR [Page].[DynamicSettings] LIKE '%{0}""%'
OR [Page].[DynamicSettings] LIKE '%{0}\%'
OR [Page].[DynamicSettings] LIKE '%{0}]%'

OR [Page].[DynamicSettings] LIKE '%{1}''%'
OR [Page].[DynamicSettings] LIKE '%{1}""%'
OR [Page].[DynamicSettings] LIKE '%{1}\%'
OR [Page].[DynamicSettings] LIKE '%{1}]%'

OR [PageItem].[FieldValues] LIKE '%{0}''%'
OR [PageItem].[FieldValues] LIKE '%{0}""%'
OR [PageItem].[FieldValues] LIKE '%{0}\%'
OR [PageItem].[FieldValues] LIKE '%{0}]%'

OR [PageItem].[FieldValues] LIKE '%{1}''%'
OR [PageItem].[FieldValues] LIKE '%{1}""%'
OR [PageItem].[FieldValues] LIKE '%{1}\%'
OR [PageItem].[FieldValues] LIKE '%{1}]%'

OR [PageItem].[DynamicSettings] LIKE '%{0}''%'
OR [PageItem].[DynamicSettings] LIKE '%{0}""%'
OR [PageItem].[DynamicSettings] LIKE '%{0}\%'
OR [PageItem].[DynamicSettings] LIKE '%{0}]%'

OR [PageItem].[DynamicSettings] LIKE '%{1}''%'
OR [PageItem].[DynamicSettings] LIKE '%{1}""%'
OR [PageItem].[DynamicSettings] LIKE '%{1}\%'
OR [PageItem].[DynamicSettings] LIKE '%{1}]%'", objID, objCategoryID);
                }
                // The joined asset blocks follow the WHERE keyword, so each group issues a single
                // page query.
                sqlQueryString1 = sqlQueryString1 + " " + dynamicQueryString;

                // With no project or querier the table is null and the page results are skipped.
                // The tables the query reads are passed along as cache information.
                var table = webProject?.DataQuerier
                    ?.ExecuteTable(sqlQueryString1, new DataCacheInformation(["Page", "PageItem"]));

                if (table != null)
                {
                    DataRowCollection rows = table.Rows;
                    if (rows != null && (rows.Count > 0))
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            // Cancellation is checked per row, so a large result can be
                            // interrupted midway.
                            CancelHelper.CheckThrowCancel(cancelable);

                            // In check mode one row is enough. The one-element array returns at
                            // once, and no further tables or groups are queried.
                            if (onlyCheckHas)
                            {
                                return new FileAssetUsage[1];
                            }

                            // Per the SELECT aliases, Name1 and ID1 are page columns and Name2 and
                            // ID2 are item columns. For a page without items, the item columns
                            // come back null.
                            string n1;
                            DBHelper.ReadField(out n1, row["Name1"]);

                            string n2;
                            DBHelper.ReadField(out n2, row["Name2"]);

                            int id1;
                            DBHelper.ReadField(out id1, row["ID1"]);

                            int id2;
                            DBHelper.ReadField(out id2, row["ID2"]);

                            // With ArticleID above 0, getUsageType classifies this record as
                            // Article; otherwise it falls through to Page by PageID.
                            var usage = new FileAssetUsage
                                {
                                    PageID = id1,
                                    ArticleID = id2,
                                    PageName = n1,
                                    ArticleName = n2
                                };
                            usages.Add(usage);
                        }
                    }
                }

                // The attribute search joins one block per asset with OR, as above, but tests only
                // the Value column.
                dynamicQueryString = string.Empty;
                foreach(var fileAsset in fileAsssetsGroup)
                {
                    CancelHelper.CheckThrowCancel(cancelable);

                    string objID = WebHelper.BuildObjectIDString(fileAsset)?.Replace("'", "''");
                    string objCategoryID = $"oid://assetcategory/{fileAsset.CategoryID}";

                    if (!string.IsNullOrEmpty(dynamicQueryString))
                    {
                        dynamicQueryString += " OR ";
                    }
                    // Here both IDs only need to appear anywhere in Value, with no check on the
                    // character that follows.
                    dynamicQueryString += $" [Value] LIKE '%{objID}%' OR [Value] LIKE '%{objCategoryID}%' ";
                }
                table = webProject?.DataQuerier?.ExecuteTable("SELECT * FROM [Attribute] WHERE " + dynamicQueryString, new DataCacheInformation(["Attribute"]));
                if (table != null)
                {
                    DataRowCollection rows = table.Rows;
                    if (rows != null && rows.Count > 0)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);

                            if (onlyCheckHas)
                            {
                                return new FileAssetUsage[1];
                            }

                            // Each row is loaded into a WebAttribute to reach its page and display
                            // name; when Page is null, PageName stays null.
                            var attr = new WebAttribute(webProject);
                            attr.Load(row);
                            var page = attr.Page;
                            var usage = new FileAssetUsage
                                {
                                    PageID = attr.PageID,
                                    PageName = page?.TitleOrName,
                                    AttributeID = attr.ID,
                                    AttributeName = attr.UINameIntelligent
                                };
                            usages.Add(usage);
                        }
                    }
                }

                // Paragraph search: the same per-asset OR blocks, built fresh for this table.
                dynamicQueryString = string.Empty;
                foreach (var fileAsset in fileAsssetsGroup)
                {
                    CancelHelper.CheckThrowCancel(cancelable);

                    string objID = WebHelper.BuildObjectIDString(fileAsset)?.Replace("'", "''");
                    string objCategoryID = $"oid://assetcategory/{fileAsset.CategoryID}";

                    if (!string.IsNullOrEmpty(dynamicQueryString))
                    {
                        dynamicQueryString += " OR ";
                    }

                    // Reuses the four terminator patterns of the page query on FieldValues and
                    // DynamicSettings, without any TargetUrl test.
                    dynamicQueryString += string.Format(@"   [Paragraph].[FieldValues] LIKE '%{0}''%'
OR [Paragraph].[FieldValues] LIKE '%{0}""%'
OR [Paragraph].[FieldValues] LIKE '%{0}\%'
OR [Paragraph].[FieldValues] LIKE '%{0}]%'

OR [Paragraph].[FieldValues] LIKE '%{1}''%'
OR [Paragraph].[FieldValues] LIKE '%{1}""%'
OR [Paragraph].[FieldValues] LIKE '%{1}\%'
OR [Paragraph].[FieldValues] LIKE '%{1}]%'

OR [Paragraph].[DynamicSettings] LIKE '%{0}''%'
OR [Paragraph].[DynamicSettings] LIKE '%{0}""%'
OR [Paragraph].[DynamicSettings] LIKE '%{0}\%'
OR [Paragraph].[DynamicSettings] LIKE '%{0}]%'

OR [Paragraph].[DynamicSettings] LIKE '%{1}''%'
OR [Paragraph].[DynamicSettings] LIKE '%{1}""%'
OR [Paragraph].[DynamicSettings] LIKE '%{1}\%'
OR [Paragraph].[DynamicSettings] LIKE '%{1}]%'", objID, objCategoryID);
                }
                table = webProject?.DataQuerier?.ExecuteTable("SELECT * FROM [Paragraph] WHERE " + dynamicQueryString, new DataCacheInformation(["Paragraph"]));
                if (table != null)
                {
                    DataRowCollection rows = table.Rows;
                    if (rows != null && (rows.Count > 0))
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);

                            if (onlyCheckHas)
                            {
                                return new FileAssetUsage[1];
                            }

                            // The row is loaded into a WebParagraph to get its page ID and page
                            // title.
                            var item = new WebParagraph(webProject);
                            item.Load(row);
                            var page = item.Page;
                            var usage = new FileAssetUsage
                                {
                                    PageID = item.PageID,
                                    PageName = page?.TitleOrName,
                                    ParagraphID = item.ID
                                };
                            usages.Add(usage);
                        }
                    }
                }

                // Container search, built the same way as the paragraph search.
                dynamicQueryString = string.Empty;
                foreach (var fileAsset in fileAsssetsGroup)
                {
                    CancelHelper.CheckThrowCancel(cancelable);

                    string objID = WebHelper.BuildObjectIDString(fileAsset)?.Replace("'", "''");
                    string objCategoryID = $"oid://assetcategory/{fileAsset.CategoryID}";

                    if (!string.IsNullOrEmpty(dynamicQueryString))
                    {
                        dynamicQueryString += " OR ";
                    }

                    dynamicQueryString += string.Format(@"   [Container].[FieldValues] LIKE '%{0}''%'
OR [Container].[FieldValues] LIKE '%{0}""%'
OR [Container].[FieldValues] LIKE '%{0}\%'
OR [Container].[FieldValues] LIKE '%{0}]%'

OR [Container].[FieldValues] LIKE '%{1}''%'
OR [Container].[FieldValues] LIKE '%{1}""%'
OR [Container].[FieldValues] LIKE '%{1}\%'
OR [Container].[FieldValues] LIKE '%{1}]%'

OR [Container].[DynamicSettings] LIKE '%{0}''%'
OR [Container].[DynamicSettings] LIKE '%{0}""%'
OR [Container].[DynamicSettings] LIKE '%{0}\%'
OR [Container].[DynamicSettings] LIKE '%{0}]%'

OR [Container].[DynamicSettings] LIKE '%{1}''%'
OR [Container].[DynamicSettings] LIKE '%{1}""%'
OR [Container].[DynamicSettings] LIKE '%{1}\%'
OR [Container].[DynamicSettings] LIKE '%{1}]%'", objID, objCategoryID);
                }
                table = webProject?.DataQuerier?.ExecuteTable("SELECT * FROM [Container] WHERE " + dynamicQueryString, new DataCacheInformation(["Container"]));
                if (table != null)
                {
                    DataRowCollection rows = table.Rows;
                    if (rows != null && (rows.Count > 0))
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);

                            if (onlyCheckHas)
                            {
                                return new FileAssetUsage[1];
                            }

                            // The row is loaded into a WebContainer to get its page ID and page
                            // title.
                            var item = new WebContainer(webProject);
                            item.Load(row);
                            var page = item.Page;
                            var usage = new FileAssetUsage
                                {
                                    PageID = item.PageID,
                                    PageName = page?.TitleOrName,
                                    ContainerID = item.ID
                                };
                            usages.Add(usage);
                        }
                    }
                }

                // Paragraph column search, the last of the table queries for this group.
                dynamicQueryString = string.Empty;
                foreach (var fileAsset in fileAsssetsGroup)
                {
                    CancelHelper.CheckThrowCancel(cancelable);

                    string objID = WebHelper.BuildObjectIDString(fileAsset)?.Replace("'", "''");
                    string objCategoryID = $"oid://assetcategory/{fileAsset.CategoryID}";

                    if (!string.IsNullOrEmpty(dynamicQueryString))
                    {
                        dynamicQueryString += " OR ";
                    }

                    dynamicQueryString += string.Format(@"   [ParagraphColumn].[FieldValues] LIKE '%{0}''%'
OR [ParagraphColumn].[FieldValues] LIKE '%{0}""%'
OR [ParagraphColumn].[FieldValues] LIKE '%{0}\%'
OR [ParagraphColumn].[FieldValues] LIKE '%{0}]%'

OR [ParagraphColumn].[FieldValues] LIKE '%{1}''%'
OR [ParagraphColumn].[FieldValues] LIKE '%{1}""%'
OR [ParagraphColumn].[FieldValues] LIKE '%{1}\%'
OR [ParagraphColumn].[FieldValues] LIKE '%{1}]%'

OR [ParagraphColumn].[DynamicSettings] LIKE '%{0}''%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{0}""%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{0}\%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{0}]%'

OR [ParagraphColumn].[DynamicSettings] LIKE '%{1}''%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{1}""%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{1}\%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{1}]%'", objID, objCategoryID);
                }
                table = webProject?.DataQuerier?.ExecuteTable("SELECT * FROM [ParagraphColumn] WHERE " + dynamicQueryString, new DataCacheInformation(["ParagraphColumn"]));
                if (table != null)
                {
                    DataRowCollection rows = table.Rows;
                    if (rows != null && (rows.Count > 0))
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);

                            if (onlyCheckHas)
                            {
                                return new FileAssetUsage[1];
                            }

                            var item = new WebParagraphColumn(webProject);
                            item.Load(row);
                            var page = item.Page;
                            // A column record carries both its paragraph's ID and its own.
                            var usage = new FileAssetUsage
                                {
                                    PageID = item.PageID,
                                    PageName = page?.TitleOrName,
                                    ParagraphID = item.ParagraphID,
                                    ParagraphColumnID = item.ID
                                };
                            usages.Add(usage);
                        }
                    }
                }

                // The shop check runs for each group once the table queries are done, so the shop
                // data below is loaded again for every group.
                var shopCtx = webProject.CreateShopContext();
                var configCtrl = new ShopSettingsController(shopCtx);
                // When the online-shop setting is off, no shop references are searched for.
                if (configCtrl.WantOnlineShop)
                {
                    var shopOptVal = new ShopOptionValueController(shopCtx).GetAllOptionValues();
                    var shopLe = new ShopLegalEntityController(shopCtx).GetAll();

                    // Guarantee document references are resolved to asset IDs. An oid that
                    // resolves to no asset maps to 0, and the HashSet drops duplicates.
                    var gtd = ShopGuaranteeDocuments.GetReferencedFileOids(shopCtx);
                    var hashGuaranteeFileIDs = new HashSet<int>(from oid in gtd
                        select webProject.AssetManager.GetFileAssetByObjectIDLazy(oid)?.ID ?? 0);

                    // Shop matches never return early, even in check mode; they are added to
                    // usages and reach the final return.
                    foreach (var fileAsset in fileAsssetsGroup)
                    {
                        CancelHelper.CheckThrowCancel(cancelable);

                        if (hashGuaranteeFileIDs.Contains(fileAsset.ID))
                        {
                            // This record sets only names and no ID, so getUsageType classifies it
                            // as Unknown.
                            const string entName = "Gewährleistungsunterlagen im Shop";
                            var usage = new FileAssetUsage
                            {
                                InShop = true,
                                ShopEntityName = entName,
                                ShopSettingName = "Gewährleistungsunterlagen"
                            };
                            usages.Add(usage);
                        }

                        // Each legal entity has two attachment slots. DetectObjectType must
                        // classify the stored value as a file, and the object ID it extracts must
                        // equal the asset's. The first match in either slot ends the loop over all
                        // legal entities, so one asset gets at most one legal-entity record.
                        foreach (var legalEntity in shopLe)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);

                            if (WebHelper.DetectObjectType(legalEntity.EMailAttachment01FileOid,
                                    out string fileObjectID) == ObjectType.File &&
                                fileObjectID == fileAsset.ObjectID)
                            {
                                string entName = "E-Mail-Anhang 1 in Mandant „" + legalEntity.Name + "“";
                                var usage = new FileAssetUsage
                                {
                                    InShop = true,
                                    ShopEntityName = entName,
                                    ShopSettingName = entName,
                                    ShopOptionValueID = legalEntity.Id ?? 0
                                };
                                usages.Add(usage);
                                break;
                            }

                            if (WebHelper.DetectObjectType(legalEntity.EMailAttachment02FileOid,
                                    out string fileObjectID2) == ObjectType.File &&
                                fileObjectID2 == fileAsset.ObjectID)
                            {
                                string entName = "E-Mail-Anhang 2 in Mandant „" + legalEntity.Name + "“";
                                var usage = new FileAssetUsage
                                {
                                    InShop = true,
                                    ShopEntityName = entName,
                                    ShopSettingName = entName,
                                    ShopOptionValueID = legalEntity.Id ?? 0
                                };
                                usages.Add(usage);
                                break;
                            }
                        }

                        // Option values are compared against their stored database value in the
                        // same way, and the first match ends this loop too.
                        foreach (var optionValueViewModel in shopOptVal)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);

                            if (WebHelper.DetectObjectType(optionValueViewModel.ValueFromDB,
                                    out string fileObjectID) == ObjectType.File &&
                                fileObjectID == fileAsset.ObjectID)
                            {
                                string entName = optionValueViewModel.Name;
                                var usage = new FileAssetUsage
                                {
                                    InShop = true,
                                    ShopEntityName = entName,
                                    ShopOptionValueName = entName,
                                    ShopOptionValueID = optionValueViewModel.Model.Id ?? 0
                                };
                                usages.Add(usage);
                                break;
                            }
                        }
                    }
                }
            }

            // In check mode, database hits have already returned, so records reaching this point
            // can only come from the shop scan; without any, the empty array is returned.
            if (onlyCheckHas && usages.Count == 0)
            {
                return [];
            }
            return usages.ToArray();
        }
    }

    /// <summary>
    /// Extension helpers that classify usage records and build the labels shown for them.
    /// </summary>
    public static class FileAssetUsageExtensions
    {
        /// <summary>
        /// The type is decided by the first positive ID in a fixed order: attribute, article,
        /// container, paragraph, paragraph column, page, then the shop IDs. A page-item record with
        /// PageID 7 and ArticleID 3 is therefore Article, not Page. A null usage, or one with no
        /// positive ID, is Unknown.
        /// </summary>
        private static FileAssetUsageType getUsageType(this FileAssetUsage usage)
        {
            if (usage == null)
            {
                return FileAssetUsageType.Unknown;
            }

            if (usage.AttributeID > 0)
            {
                return FileAssetUsageType.Attribute;
            }

            if (usage.ArticleID > 0)
            {
                return FileAssetUsageType.Article;
            }

            if (usage.ContainerID > 0)
            {
                return FileAssetUsageType.Container;
            }

            if (usage.ParagraphID > 0)
            {
                return FileAssetUsageType.Paragraph;
            }

            if (usage.ParagraphColumnID > 0)
            {
                return FileAssetUsageType.ParagraphColumn;
            }

            if (usage.PageID > 0)
            {
                return FileAssetUsageType.Page;
            }

            if (usage.ShopArticleID > 0)
            {
                return FileAssetUsageType.ShopArticle;
            }

            if (usage.ShopCategoryID > 0)
            {
                return FileAssetUsageType.ShopCategory;
            }

            if (usage.ShopArticleVariantID > 0)
            {
                return FileAssetUsageType.ShopArticleVariant;
            }

            if (usage.ShopSettingID > 0)
            {
                return FileAssetUsageType.ShopSetting;
            }

            if (usage.ShopOptionValueID > 0)
            {
                return FileAssetUsageType.ShopOptionValue;
            }

            return FileAssetUsageType.Unknown;
        }

        /// <summary>
        /// Only records that point at a page can be navigated to. A null usage yields false,
        /// because the lifted comparison null &gt; 0 is false.
        /// </summary>
        public static bool CanGoto(
            this FileAssetUsage usage)
        {
            return usage?.PageID > 0;
        }

        /// <summary>
        /// Builds the label from the classified type. The null element that GetUsages returns in
        /// check mode gets "?".
        /// </summary>
        public static string GetUIName(
            this FileAssetUsage usage)
        {
            var usageType = getUsageType(usage);
            switch (usageType)
            {
                case FileAssetUsageType.Unknown:
                    return "?";
                case FileAssetUsageType.Page:
                    return "Seite „" + usage.PageName + "“";
                // The article label falls back step by step: both names, then the page name alone,
                // then the article name alone, then the raw IDs. For example, PageID 7 and
                // ArticleID 3 with both names empty give a label built from 7 and 3.
                case FileAssetUsageType.Article:
                    if (!string.IsNullOrEmpty(usage.PageName))
                    {
                        if (!string.IsNullOrEmpty(usage.ArticleName))
                        {
                            return $"Seite „{usage.PageName}“, Artikel „{usage.ArticleName}“";
                        }

                        return "Seite „" + usage.PageName + "“";
                    }

                    if (!string.IsNullOrEmpty(usage.ArticleName))
                    {
                        return "Artikel „" + usage.ArticleName + "“";
                    }

                    return $"Seite {usage.PageID}, Artikel {usage.ArticleID}";
                case FileAssetUsageType.Attribute:
                    return "Attribut „" + usage.AttributeName + "“";
                // Container, paragraph and column labels show only IDs, because GetUsages stores
                // no names for these records.
                case FileAssetUsageType.Container:
                    return $"Container {usage.ContainerID}";
                case FileAssetUsageType.Paragraph:
                    return $"Reihe {usage.ParagraphID}";
                case FileAssetUsageType.ParagraphColumn:
                    return $"Spalte {usage.ParagraphColumnID}";
                // The shop labels end with a period, unlike the content labels above.
                case FileAssetUsageType.ShopCategory:
                    return "Shop-Kategorie „" + usage.ShopCategoryName + "“.";
                case FileAssetUsageType.ShopArticle:
                    return "Shop-Artikel „" + usage.ShopArticleName + "“.";
                case FileAssetUsageType.ShopArticleVariant:
                    return "Shop-Artikelvariante „" + usage.ShopArticleVariantName + "“.";
                case FileAssetUsageType.ShopOptionValue:
                    return "Shop-Option „" + usage.ShopOptionValueName + "“.";
                case FileAssetUsageType.ShopSetting:
                    return "Shop-Einstellung „" + usage.ShopSettingName + "“.";
                // Reached only if getUsageType returns a type that has no case here.
                default:
                    throw new ArgumentOutOfRangeException(nameof(usageType), usageType, null);
            }
        }
    }
}
