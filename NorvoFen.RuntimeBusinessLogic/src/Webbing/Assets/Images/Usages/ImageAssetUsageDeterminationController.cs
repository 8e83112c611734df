/*
 * Finds where image assets are referenced in a web project's database and shop data, and flags
 * image assets that nothing references. The list overload of GetUsages splits its assets into
 * batches of four. For each batch it runs text-search SQL over the page, page item, attribute,
 * paragraph, container and paragraph column tables, then scans shop data in memory, and turns each
 * hit into an ImageAssetUsage. CheckForOrphans walks every image asset and calls GetUsages in
 * existence-check mode, where the first SQL hit ends the search. The category overload finds page
 * items whose field values mention an asset category. All SQL is built as text, with
 * EscapeSqlLiteral doubling single quotes in every search value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;

public static class ImageAssetUsageDeterminationController
{
    /// <summary>
    /// Reports each loaded image asset through progressAction, first as ProgressAsset before it is
    /// checked and then again as MatchAsset if it turns out to be an orphan. Cancellation is
    /// checked once per asset ID, and CancelHelper.CheckThrowCancel ends the whole walk from inside
    /// GetUsages too.
    /// </summary>
    public static void CheckForOrphans(Projects.WebProject webProject, Cancelable cancelable, Action<OrphanCheckProgressInfo> progressAction)
    {
        // The timeout scope is disposed when the walk ends or throws, so it covers every usage
        // query issued for every asset below.
        using (AssetUsageCommandTimeoutScope.Begin(webProject))
        {
        foreach (int assetID in webProject.AssetManager.GetAllImageAssetIDs())
        {
            CancelHelper.CheckThrowCancel(cancelable);

            var imageAsset = webProject.AssetManager.GetImageAssetByID(assetID);
            // An ID whose asset cannot be loaded is skipped without any progress report, so
            // callers can receive fewer reports than there are IDs.
            if (imageAsset == null)
            {
                continue;
            }

            progressAction(new OrphanCheckProgressInfo
            {
                ProgressAsset = imageAsset,
            });

            // Assets marked IsNotDeletable never count as orphans, and the short-circuit means no
            // usage query runs for them. Each asset is checked alone, so each check is a batch of
            // one. The no-op progress callback is passed because only the count of the result
            // matters here, and any non-empty array means the asset is in use.
            var isOrphan = (!imageAsset.IsNotDeletable) && GetUsages([imageAsset], cancelable, _ => { }, onlyCheckHas: true).Length <= 0;
            if (isOrphan)
            {
                progressAction(new OrphanCheckProgressInfo
                {
                    MatchAsset = imageAsset,
                });
            }
        }
        }
    }

    /// <summary>
    /// Returns one ImageAssetUsage per matching row or shop hit across all given assets. With
    /// onlyCheckHas set, the first row returned by any SQL lookup ends the method with a
    /// one-element array whose only slot is null, so callers in that mode may test the length only.
    /// The shop lookups have no such early exit; in that mode their hits are collected and returned
    /// at the end instead.
    /// </summary>
    public static ImageAssetUsage[] GetUsages(IList<WebImageAsset> imageAssets, Cancelable cancelable, Action<string> progressAction, bool onlyCheckHas = false)
    {
        // An empty input returns at once, which also keeps the imageAssets[0] read below in range.
        if (imageAssets.Count <= 0)
        {
            return [];
        }

        // The project of the first asset is used for every query, so all assets passed in are
        // expected to belong to that same project.
        var webProject = imageAssets[0].WebProject;

        var imageAssetsMerged = new List<WebImageAssetCollection>();
        for (var i = 0; i < imageAssets.Count; i++)
        {
            CancelHelper.CheckThrowCancel(cancelable);
            // A new batch starts at every index divisible by four. For example, 10 assets give
            // batches of 4, 4 and 2 (indexes 0 to 3, 4 to 7, 8 and 9). This keeps each generated
            // WHERE clause to at most four assets' worth of conditions.
            if (i % 4 == 0)
            {
                imageAssetsMerged.Add([]);
            }

            // The index from end [^1] always targets the newest batch, which exists because index
            // 0 always opens one.
            imageAssetsMerged[^1].Add(imageAssets[i]);
        }

        var usages = new List<ImageAssetUsage>();

        // Each batch runs the same six lookups in a fixed order. In existence-check mode the SQL
        // lookups come first, so a page-related hit returns before any shop data is loaded.
        foreach (var imageAssetsMergedElement in imageAssetsMerged)
        {
            CancelHelper.CheckThrowCancel(cancelable);

            {
                // The left outer join keeps pages that have no page items. A page-level match
                // yields one row per item of that page, so a matching page with three items
                // produces three usages that differ only in their item columns.
                var selectSql =
                    @"SELECT
[Page].[Name] AS Name1,
[PageItem].[Name] AS Name2,
[PageItem].[ID] AS ID2,
[Page].[ID] AS ID1
FROM [Page]
	LEFT OUTER JOIN [PageItem]
	ON [PageItem].[PageID] = [Page].[ID]
WHERE";
                {
                    var whereSql = string.Empty;
                    foreach (var imageAssetsMergedElement_ in imageAssetsMergedElement)
                    {
                        CancelHelper.CheckThrowCancel(cancelable);

                        // Three search strings are built for each asset: its ObjectID, its object
                        // ID string from WebHelper.BuildObjectIDString, and the oid of its asset
                        // category. Each is quote-escaped because all three are placed inside
                        // single-quoted SQL literals.
                        var queryID = EscapeSqlLiteral(imageAssetsMergedElement_.ObjectID);
                        var queryOid = EscapeSqlLiteral(WebHelper.BuildObjectIDString(imageAssetsMergedElement_));
                        var queryCatOid = EscapeSqlLiteral($"oid://assetcategory/{imageAssetsMergedElement_.CategoryID}");

                        // The conditions for each asset are joined with OR, so a row matches if it
                        // references any asset in the batch.
                        if (!string.IsNullOrEmpty(whereSql))
                        {
                            whereSql += " OR ";
                        }

                        // In this format string {0} is the object ID string, {1} the category oid
                        // and {2} the raw ObjectID. The target URL and image columns have no %
                        // wildcards, so they must equal the object ID string or category oid as a
                        // whole. Field values and dynamic settings must contain a value followed
                        // by a quote, double quote, backslash, ] or <. For example, with a search
                        // value of 12, text containing 12" matches but text containing 123" does
                        // not.
                        whereSql += string.Format($@"   [Page].[TargetUrl]   LIKE '{{0}}'
OR [Page].[Image]       LIKE '{{0}}'
OR [Page].[ImageOpen]   LIKE '{{0}}'
OR [Page].[ImageActive] LIKE '{{0}}'
OR [Page].[ImageHover]  LIKE '{{0}}'

OR [Page].[TargetUrl]   LIKE '{{1}}'
OR [Page].[Image]       LIKE '{{1}}'
OR [Page].[ImageOpen]   LIKE '{{1}}'
OR [Page].[ImageActive] LIKE '{{1}}'
OR [Page].[ImageHover]  LIKE '{{1}}'

OR [Page].[FieldValues] LIKE '%{{0}}''%'
OR [Page].[FieldValues] LIKE '%{{0}}""%'
OR [Page].[FieldValues] LIKE '%{{0}}\%'
OR [Page].[FieldValues] LIKE '%{{0}}]%'
OR [Page].[FieldValues] LIKE '%{{0}}<%'

OR [Page].[FieldValues] LIKE '%{{1}}''%'
OR [Page].[FieldValues] LIKE '%{{1}}""%'
OR [Page].[FieldValues] LIKE '%{{1}}\%'
OR [Page].[FieldValues] LIKE '%{{1}}]%'
OR [Page].[FieldValues] LIKE '%{{1}}<%'

OR [Page].[FieldValues] LIKE '%{{2}}''%'
OR [Page].[FieldValues] LIKE '%{{2}}""%'
OR [Page].[FieldValues] LIKE '%{{2}}\%'
OR [Page].[FieldValues] LIKE '%{{2}}]%'
OR [Page].[FieldValues] LIKE '%{{2}}<%'

OR [Page].[DynamicSettings] LIKE '%{{0}}''%'
OR [Page].[DynamicSettings] LIKE '%{{0}}""%'
OR [Page].[DynamicSettings] LIKE '%{{0}}\%'
OR [Page].[DynamicSettings] LIKE '%{{0}}]%'
OR [Page].[DynamicSettings] LIKE '%{{0}}<%'

OR [Page].[DynamicSettings] LIKE '%{{1}}''%'
OR [Page].[DynamicSettings] LIKE '%{{1}}""%'
OR [Page].[DynamicSettings] LIKE '%{{1}}\%'
OR [Page].[DynamicSettings] LIKE '%{{1}}]%'
OR [Page].[DynamicSettings] LIKE '%{{1}}<%'

OR [Page].[DynamicSettings] LIKE '%{{2}}''%'
OR [Page].[DynamicSettings] LIKE '%{{2}}""%'
OR [Page].[DynamicSettings] LIKE '%{{2}}\%'
OR [Page].[DynamicSettings] LIKE '%{{2}}]%'
OR [Page].[DynamicSettings] LIKE '%{{2}}<%'

OR [PageItem].[FieldValues] LIKE '%{{0}}''%'
OR [PageItem].[FieldValues] LIKE '%{{0}}""%'
OR [PageItem].[FieldValues] LIKE '%{{0}}\%'
OR [PageItem].[FieldValues] LIKE '%{{0}}]%'
OR [PageItem].[FieldValues] LIKE '%{{0}}<%'

OR [PageItem].[FieldValues] LIKE '%{{1}}''%'
OR [PageItem].[FieldValues] LIKE '%{{1}}""%'
OR [PageItem].[FieldValues] LIKE '%{{1}}\%'
OR [PageItem].[FieldValues] LIKE '%{{1}}]%'
OR [PageItem].[FieldValues] LIKE '%{{1}}<%'

OR [PageItem].[FieldValues] LIKE '%{{2}}''%'
OR [PageItem].[FieldValues] LIKE '%{{2}}""%'
OR [PageItem].[FieldValues] LIKE '%{{2}}\%'
OR [PageItem].[FieldValues] LIKE '%{{2}}]%'
OR [PageItem].[FieldValues] LIKE '%{{2}}<%'

OR [PageItem].[DynamicSettings] LIKE '%{{0}}''%'
OR [PageItem].[DynamicSettings] LIKE '%{{0}}""%'
OR [PageItem].[DynamicSettings] LIKE '%{{0}}\%'
OR [PageItem].[DynamicSettings] LIKE '%{{0}}]%'
OR [PageItem].[DynamicSettings] LIKE '%{{0}}<%'

OR [PageItem].[DynamicSettings] LIKE '%{{1}}''%'
OR [PageItem].[DynamicSettings] LIKE '%{{1}}""%'
OR [PageItem].[DynamicSettings] LIKE '%{{1}}\%'
OR [PageItem].[DynamicSettings] LIKE '%{{1}}]%'
OR [PageItem].[DynamicSettings] LIKE '%{{1}}<%'

OR [PageItem].[DynamicSettings] LIKE '%{{2}}''%'
OR [PageItem].[DynamicSettings] LIKE '%{{2}}""%'
OR [PageItem].[DynamicSettings] LIKE '%{{2}}\%'
OR [PageItem].[DynamicSettings] LIKE '%{{2}}]%'
OR [PageItem].[DynamicSettings] LIKE '%{{2}}<%'", queryOid, queryCatOid, queryID);
                    }

                    // The batch's OR-joined conditions follow the WHERE that ends the base query.
                    selectSql = selectSql + " " + whereSql;
                }

                // When the project or its DataQuerier is null, queryDataTable stays null and this
                // whole lookup is skipped rather than throwing. The table names passed with the
                // query are the ones it reads.
                var queryDataTable = webProject?.DataQuerier?.ExecuteTable(selectSql, new DataCacheInformation(["Page", "PageItem"]));
                if (queryDataTable != null)
                {
                    var queryDataTableRows = queryDataTable.Rows;
                    if (queryDataTableRows != null && queryDataTableRows.Count > 0)
                    {
                        foreach (DataRow row in queryDataTable.Rows)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);

                            if (onlyCheckHas)
                            {
                                // Existence-check mode leaves at the first matching row, before
                                // any fields are read.
                                return new ImageAssetUsage[1];
                            }

                            // Name2 and ID2 come from the outer-joined PageItem side and are empty
                            // for pages that have no items, which is why the article name falls
                            // back to an empty string.
                            DBHelper.ReadField(out string? dataName1, row["Name1"]);
                            DBHelper.ReadField(out string? dataName2, row["Name2"]);
                            DBHelper.ReadField(out int dataID1, row["ID1"]);
                            DBHelper.ReadField(out int dataID2, row["ID2"]);

                            var queryUsage = new ImageAssetUsage
                            {
                                PageID = dataID1,
                                ArticleID = dataID2,
                                PageName = dataName1,
                                ArticleName = dataName2 ?? string.Empty,
                            };

                            usages.Add(queryUsage);
                        }
                    }
                }
            }

            {
                // Attribute values are matched as plain substrings of any of the three search
                // strings, with no terminator character required, unlike the other tables.
                var whereSql = string.Empty;
                foreach (var imageAssetsMergedElement_ in imageAssetsMergedElement)
                {
                    CancelHelper.CheckThrowCancel(cancelable);

                    var queryID = EscapeSqlLiteral(imageAssetsMergedElement_.ObjectID);
                    var queryOid = EscapeSqlLiteral(WebHelper.BuildObjectIDString(imageAssetsMergedElement_));
                    var queryCatOid = EscapeSqlLiteral($"oid://assetcategory/{imageAssetsMergedElement_.CategoryID}");

                    if (!string.IsNullOrEmpty(whereSql))
                    {
                        whereSql += " OR ";
                    }

                    whereSql += $@"
						[Value] LIKE '%{queryID}%'
						OR [Value] LIKE '%{queryOid}%'
						OR [Value] LIKE '%{queryCatOid}%'
					";
                }

                // All columns are selected because each row is loaded into a full WebAttribute,
                // which then supplies its page and display name.
                var queryDataTable = webProject?.DataQuerier?.ExecuteTable($"SELECT * FROM [Attribute] WHERE {whereSql}", new DataCacheInformation(["Attribute"]));
                if (queryDataTable != null)
                {
                    var queryDataTableRows = queryDataTable.Rows;
                    if (queryDataTableRows != null && queryDataTableRows.Count > 0)
                    {
                        foreach (DataRow row in queryDataTable.Rows)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);

                            if (onlyCheckHas)
                            {
                                return new ImageAssetUsage[1];
                            }

                            var queryAttribute = new Attributes.WebAttribute(webProject);
                            queryAttribute.Load(row);
                            // The page comes from the loaded attribute; when it is null, the usage
                            // keeps the PageID but has no page name.
                            var queryPage = queryAttribute.Page;

                            var queryUsage = new ImageAssetUsage
                            {
                                PageID = queryAttribute.PageID,
                                PageName = queryPage?.TitleOrName,
                                AttributeID = queryAttribute.ID,
                                AttributeName = queryAttribute.UINameIntelligent ?? string.Empty,
                            };

                            usages.Add(queryUsage);
                        }
                    }
                }
            }

            {
                // Paragraph rows use the same terminator rules as the page query, with {0}, {1}
                // and {2} in the same order.
                var whereSql = string.Empty;
                foreach (var imageAssetsMergedElement_ in imageAssetsMergedElement)
                {
                    CancelHelper.CheckThrowCancel(cancelable);

                    var queryID = EscapeSqlLiteral(imageAssetsMergedElement_.ObjectID);
                    var queryOid = EscapeSqlLiteral(WebHelper.BuildObjectIDString(imageAssetsMergedElement_));
                    var queryCatOid = EscapeSqlLiteral($"oid://assetcategory/{imageAssetsMergedElement_.CategoryID}");

                    if (!string.IsNullOrEmpty(whereSql))
                    {
                        whereSql += " OR ";
                    }

                    whereSql += string.Format($@"   [Paragraph].[FieldValues] LIKE '%{{0}}''%'
OR [Paragraph].[FieldValues] LIKE '%{{0}}""%'
OR [Paragraph].[FieldValues] LIKE '%{{0}}\%'
OR [Paragraph].[FieldValues] LIKE '%{{0}}]%'
OR [Paragraph].[FieldValues] LIKE '%{{0}}<%'

OR [Paragraph].[FieldValues] LIKE '%{{1}}''%'
OR [Paragraph].[FieldValues] LIKE '%{{1}}""%'
OR [Paragraph].[FieldValues] LIKE '%{{1}}\%'
OR [Paragraph].[FieldValues] LIKE '%{{1}}]%'
OR [Paragraph].[FieldValues] LIKE '%{{1}}<%'

OR [Paragraph].[FieldValues] LIKE '%{{2}}''%'
OR [Paragraph].[FieldValues] LIKE '%{{2}}""%'
OR [Paragraph].[FieldValues] LIKE '%{{2}}\%'
OR [Paragraph].[FieldValues] LIKE '%{{2}}]%'
OR [Paragraph].[FieldValues] LIKE '%{{2}}<%'

OR [Paragraph].[DynamicSettings] LIKE '%{{0}}''%'
OR [Paragraph].[DynamicSettings] LIKE '%{{0}}""%'
OR [Paragraph].[DynamicSettings] LIKE '%{{0}}\%'
OR [Paragraph].[DynamicSettings] LIKE '%{{0}}]%'
OR [Paragraph].[DynamicSettings] LIKE '%{{0}}<%'

OR [Paragraph].[DynamicSettings] LIKE '%{{1}}''%'
OR [Paragraph].[DynamicSettings] LIKE '%{{1}}""%'
OR [Paragraph].[DynamicSettings] LIKE '%{{1}}\%'
OR [Paragraph].[DynamicSettings] LIKE '%{{1}}]%'
OR [Paragraph].[DynamicSettings] LIKE '%{{1}}<%'

OR [Paragraph].[DynamicSettings] LIKE '%{{2}}''%'
OR [Paragraph].[DynamicSettings] LIKE '%{{2}}""%'
OR [Paragraph].[DynamicSettings] LIKE '%{{2}}\%'
OR [Paragraph].[DynamicSettings] LIKE '%{{2}}]%'
OR [Paragraph].[DynamicSettings] LIKE '%{{2}}<%'", queryOid, queryCatOid, queryID);
                }

                var queryDataTable = webProject?.DataQuerier?.ExecuteTable($"SELECT * FROM [Paragraph] WHERE {whereSql}", new DataCacheInformation(["Paragraph"]));
                if (queryDataTable != null)
                {
                    var queryDataTableRows = queryDataTable.Rows;
                    if (queryDataTableRows != null && queryDataTableRows.Count > 0)
                    {
                        foreach (DataRow row in queryDataTable.Rows)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);

                            if (onlyCheckHas)
                            {
                                return new ImageAssetUsage[1];
                            }

                            // Each matching row is loaded into a WebParagraph so that its PageID
                            // and owning page can be read from the object rather than from raw
                            // columns.
                            var queryParagraph = new PageContent.Paragraphs.Core.WebParagraph(webProject);
                            queryParagraph.Load(row);
                            var queryPage = queryParagraph.Page;

                            var queryUsage = new ImageAssetUsage
                            {
                                PageID = queryParagraph.PageID,
                                PageName = queryPage?.TitleOrName,
                                ParagraphID = queryParagraph.ID,
                            };

                            usages.Add(queryUsage);
                        }
                    }
                }
            }

            {
                // Container rows are searched with the same field value and dynamic settings
                // conditions as paragraphs.
                var whereSql = string.Empty;
                foreach (var imageAssetsMergedElement_ in imageAssetsMergedElement)
                {
                    CancelHelper.CheckThrowCancel(cancelable);

                    var queryID = EscapeSqlLiteral(imageAssetsMergedElement_.ObjectID);
                    var queryOid = EscapeSqlLiteral(WebHelper.BuildObjectIDString(imageAssetsMergedElement_));
                    var queryCatOid = EscapeSqlLiteral($"oid://assetcategory/{imageAssetsMergedElement_.CategoryID}");

                    if (!string.IsNullOrEmpty(whereSql))
                    {
                        whereSql += " OR ";
                    }

                    whereSql += string.Format($@"   [Container].[FieldValues] LIKE '%{{0}}''%'
OR [Container].[FieldValues] LIKE '%{{0}}""%'
OR [Container].[FieldValues] LIKE '%{{0}}\%'
OR [Container].[FieldValues] LIKE '%{{0}}]%'
OR [Container].[FieldValues] LIKE '%{{0}}<%'

OR [Container].[FieldValues] LIKE '%{{1}}''%'
OR [Container].[FieldValues] LIKE '%{{1}}""%'
OR [Container].[FieldValues] LIKE '%{{1}}\%'
OR [Container].[FieldValues] LIKE '%{{1}}]%'
OR [Container].[FieldValues] LIKE '%{{1}}<%'

OR [Container].[FieldValues] LIKE '%{{2}}''%'
OR [Container].[FieldValues] LIKE '%{{2}}""%'
OR [Container].[FieldValues] LIKE '%{{2}}\%'
OR [Container].[FieldValues] LIKE '%{{2}}]%'
OR [Container].[FieldValues] LIKE '%{{2}}<%'

OR [Container].[DynamicSettings] LIKE '%{{0}}''%'
OR [Container].[DynamicSettings] LIKE '%{{0}}""%'
OR [Container].[DynamicSettings] LIKE '%{{0}}\%'
OR [Container].[DynamicSettings] LIKE '%{{0}}]%'
OR [Container].[DynamicSettings] LIKE '%{{0}}<%'

OR [Container].[DynamicSettings] LIKE '%{{1}}''%'
OR [Container].[DynamicSettings] LIKE '%{{1}}""%'
OR [Container].[DynamicSettings] LIKE '%{{1}}\%'
OR [Container].[DynamicSettings] LIKE '%{{1}}]%'
OR [Container].[DynamicSettings] LIKE '%{{1}}<%'

OR [Container].[DynamicSettings] LIKE '%{{2}}''%'
OR [Container].[DynamicSettings] LIKE '%{{2}}""%'
OR [Container].[DynamicSettings] LIKE '%{{2}}\%'
OR [Container].[DynamicSettings] LIKE '%{{2}}]%'
OR [Container].[DynamicSettings] LIKE '%{{2}}<%'", queryOid, queryCatOid, queryID);
                }

                var queryDataTable = webProject?.DataQuerier?.ExecuteTable($"SELECT * FROM [Container] WHERE {whereSql}", new DataCacheInformation(["Container"]));
                if (queryDataTable != null)
                {
                    var queryDataTableRows = queryDataTable.Rows;
                    if (queryDataTableRows != null && queryDataTableRows.Count > 0)
                    {
                        foreach (DataRow row in queryDataTable.Rows)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);

                            if (onlyCheckHas)
                            {
                                return new ImageAssetUsage[1];
                            }

                            // The usage records the container ID along with its page, and leaves
                            // the paragraph fields unset.
                            var queryContainer = new PageContent.Containers.Core.WebContainer(webProject);
                            queryContainer.Load(row);
                            var queryPage = queryContainer.Page;

                            var queryUsage = new ImageAssetUsage
                            {
                                PageID = queryContainer.PageID,
                                PageName = queryPage?.TitleOrName,
                                ContainerID = queryContainer.ID,
                            };

                            usages.Add(queryUsage);
                        }
                    }
                }
            }

            {
                // Paragraph column rows are searched with the same conditions, and each hit
                // records both its paragraph ID and its own ID.
                var whereSql = string.Empty;
                foreach (var imageAssetsMergedElement_ in imageAssetsMergedElement)
                {
                    CancelHelper.CheckThrowCancel(cancelable);

                    var queryID = EscapeSqlLiteral(imageAssetsMergedElement_.ObjectID);
                    var queryOid = EscapeSqlLiteral(WebHelper.BuildObjectIDString(imageAssetsMergedElement_));
                    var queryCatOid = EscapeSqlLiteral($"oid://assetcategory/{imageAssetsMergedElement_.CategoryID}");

                    if (!string.IsNullOrEmpty(whereSql))
                    {
                        whereSql += " OR ";
                    }

                    whereSql += string.Format($@"   [ParagraphColumn].[FieldValues] LIKE '%{{0}}''%'
OR [ParagraphColumn].[FieldValues] LIKE '%{{0}}""%'
OR [ParagraphColumn].[FieldValues] LIKE '%{{0}}\%'
OR [ParagraphColumn].[FieldValues] LIKE '%{{0}}]%'
OR [ParagraphColumn].[FieldValues] LIKE '%{{0}}<%'

OR [ParagraphColumn].[FieldValues] LIKE '%{{1}}''%'
OR [ParagraphColumn].[FieldValues] LIKE '%{{1}}""%'
OR [ParagraphColumn].[FieldValues] LIKE '%{{1}}\%'
OR [ParagraphColumn].[FieldValues] LIKE '%{{1}}]%'
OR [ParagraphColumn].[FieldValues] LIKE '%{{1}}<%'

OR [ParagraphColumn].[FieldValues] LIKE '%{{2}}''%'
OR [ParagraphColumn].[FieldValues] LIKE '%{{2}}""%'
OR [ParagraphColumn].[FieldValues] LIKE '%{{2}}\%'
OR [ParagraphColumn].[FieldValues] LIKE '%{{2}}]%'
OR [ParagraphColumn].[FieldValues] LIKE '%{{2}}<%'

OR [ParagraphColumn].[DynamicSettings] LIKE '%{{0}}''%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{{0}}""%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{{0}}\%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{{0}}]%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{{0}}<%'

OR [ParagraphColumn].[DynamicSettings] LIKE '%{{1}}''%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{{1}}""%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{{1}}\%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{{1}}]%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{{1}}<%'

OR [ParagraphColumn].[DynamicSettings] LIKE '%{{2}}''%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{{2}}""%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{{2}}\%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{{2}}]%'
OR [ParagraphColumn].[DynamicSettings] LIKE '%{{2}}<%'", queryOid, queryCatOid, queryID);
                }

                var queryDataTable = webProject?.DataQuerier?.ExecuteTable($"SELECT * FROM [ParagraphColumn] WHERE {whereSql}", new DataCacheInformation(["ParagraphColumn"]));
                if (queryDataTable != null)
                {
                    var queryDataTableRows = queryDataTable.Rows;
                    if (queryDataTableRows != null && queryDataTableRows.Count > 0)
                    {
                        foreach (DataRow row in queryDataTable.Rows)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);

                            if (onlyCheckHas)
                            {
                                return new ImageAssetUsage[1];
                            }

                            var queryParagraphColumn = new PageContent.ParagraphColumns.Core.WebParagraphColumn(webProject);
                            queryParagraphColumn.Load(row);
                            var queryPage = queryParagraphColumn.Page;

                            var queryUsage = new ImageAssetUsage
                            {
                                PageID = queryParagraphColumn.PageID,
                                PageName = queryPage?.TitleOrName,
                                ParagraphID = queryParagraphColumn.ParagraphID,
                                ParagraphColumnID = queryParagraphColumn.ID,
                            };

                            usages.Add(queryUsage);
                        }
                    }
                }
            }

            {
                // The shop lookups run only when the project wants an online shop, and they
                // compare parsed image oids in memory rather than in SQL.
                var shopContext = webProject.CreateShopContext();
                var shopSettings = new NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary.ShopSettingsController(shopContext);
                if (shopSettings.WantOnlineShop)
                {
                    // Each shop list is wrapped in Lazy so it is fetched at most once per batch,
                    // and only when a check actually needs it. Because these objects are created
                    // inside the batch loop, a call with three batches may fetch each list up to
                    // three times.
                    var languageCode = new Lazy<string>(() => new NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary.ShopLegalEntityController(shopContext).DefaultLanguageCode);
                    var categoryModels = new Lazy<NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary.ShopCategoryModel?[]>(() => new NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary.ShopCategoryController(shopContext).GetAll());
                    var articleImageModels = new Lazy<NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary.ShopArticleImageModel[]>(() => new NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary.ShopArticleImageController(shopContext).GetAll());
                    var articleVariantModels = new Lazy<NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary.ShopArticleVariantModel[]?>(() => new NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary.ShopArticleVariantController(shopContext).GetAll());
                    var enrichedSettingsModel = new Lazy<NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary.ShopEnrichedSettingsModel>(() => new NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary.ShopSettingsController(shopContext).GetSettings(false));
                    var optionValues = new Lazy<NorvoFen.RuntimeBusinessLogic.Shop.ViewModels.ShopOptionValueViewModel[]?>(() => new NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary.ShopOptionValueController(shopContext).GetAllOptionValues());

                    // The shop sources are checked in a fixed order: categories, article images,
                    // article variants, the invoice logo, then option values. Within each list the
                    // loop stops at the first match, so an image used by several categories yields
                    // only one category usage.
                    foreach (var imageAssetsMergedElement_ in imageAssetsMergedElement)
                    {
                        CancelHelper.CheckThrowCancel(cancelable);

                        // Only a category hit or an article image hit sets found. A variant hit or
                        // an invoice logo hit leaves it false, so the invoice logo and option
                        // values are still checked after one.
                        var found = false;

                        foreach (var categoryModel in categoryModels.Value)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);

                            // A hit needs the stored oid to be detected as an image and the
                            // extracted asset ID to equal this asset's ObjectID.
                            if (WebHelper.DetectObjectType(categoryModel!.ImageOid, out var assetId) == Misc.ObjectType.Image &&
                                assetId == imageAssetsMergedElement_.ObjectID)
                            {
                                // Category and article names are looked up in the shop's default
                                // language, which is loaded on first use.
                                usages.Add(new ImageAssetUsage
                                {
                                    InShop = true,
                                    ShopCategoryID = categoryModel.Id.GetValueOrDefault(),
                                    ShopEntityName = "Shop-Artikelkategorie",
                                    ShopCategoryName = categoryModel.GetLanguage(languageCode.Value, shopContext).Name ?? string.Empty,
                                });
                                found = true;
                                break;
                            }
                        }

                        // Article images are searched only when no category matched this asset.
                        if (!found)
                        {
                            foreach (var articleImageModel in articleImageModels.Value)
                            {
                                CancelHelper.CheckThrowCancel(cancelable);

                                if (WebHelper.DetectObjectType(articleImageModel.ImageOid, out var assetId) == Misc.ObjectType.Image &&
                                    assetId == imageAssetsMergedElement_.ObjectID)
                                {
                                    usages.Add(new ImageAssetUsage
                                    {
                                        InShop = true,
                                        ShopArticleID = articleImageModel.ArticleId,
                                        ShopEntityName = "Shop-Artikel",
                                        ShopArticleName = articleImageModel.Article?.GetLanguage(languageCode.Value, shopContext)!.Name ?? string.Empty,
                                    });
                                    found = true;
                                    break;
                                }
                            }
                        }

                        if (!found)
                        {
                            // The variant list is dereferenced with the null-forgiving operator,
                            // so a null result from the variant controller would throw here.
                            foreach (var articleVariantModel in articleVariantModels.Value!)
                            {
                                CancelHelper.CheckThrowCancel(cancelable);

                                if (WebHelper.DetectObjectType(articleVariantModel.ImageOid, out var assetId) == Misc.ObjectType.Image &&
                                    assetId == imageAssetsMergedElement_.ObjectID)
                                {
                                    usages.Add(new ImageAssetUsage
                                    {
                                        InShop = true,
                                        ShopArticleID = articleVariantModel.ArticleId,
                                        ShopArticleVariantID = articleVariantModel.Id.GetValueOrDefault(),
                                        ShopEntityName = "Shop-Artikelvariante",
                                        ShopArticleVariantName = articleVariantModel.Article?.GetLanguage(languageCode.Value, shopContext)!.Name ?? string.Empty,
                                    });
                                    // This break ends only the variant loop; found is not set.
                                    break;
                                }
                            }
                        }

                        if (!found)
                        {
                            // The invoice logo is a single setting rather than a list, so at most
                            // one logo usage is added per asset. A missing core model yields a
                            // setting ID of 0.
                            if (WebHelper.DetectObjectType(enrichedSettingsModel.Value.CoreModel?.ShopInvoiceLogoImage, out var assetId) == Misc.ObjectType.Image &&
                                assetId == imageAssetsMergedElement_.ObjectID)
                            {
                                usages.Add(new ImageAssetUsage
                                {
                                    InShop = true,
                                    ShopSettingID = enrichedSettingsModel.Value.CoreModel?.Id.GetValueOrDefault() ?? 0,
                                    ShopEntityName = "Logo für PDF-Rechnung",
                                    ShopSettingName = "Logo für PDF-Rechnung",
                                });
                            }
                        }

                        if (!found)
                        {
                            // Option values are compared using the raw value read from the
                            // database, and the option value's own name labels the usage.
                            foreach (var optionValueModel in optionValues.Value!)
                            {
                                CancelHelper.CheckThrowCancel(cancelable);

                                if (WebHelper.DetectObjectType(optionValueModel!.ValueFromDB, out var assetId) == Misc.ObjectType.Image &&
                                    assetId == imageAssetsMergedElement_.ObjectID)
                                {
                                    usages.Add(new ImageAssetUsage
                                    {
                                        InShop = true,
                                        ShopEntityName = optionValueModel.Name,
                                        ShopOptionValueID = optionValueModel.Model.Id.GetValueOrDefault(),
                                        ShopOptionValueName = optionValueModel.Name,
                                    });
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Both branches return an empty array when nothing was found. Otherwise this returns every
        // usage from all batches, including shop hits found in existence-check mode.
        if (!onlyCheckHas || usages.Count > 0)
        {
            return usages.ToArray();
        }

        return [];
    }

    /// <summary>
    /// Lists the page items whose field values mention the given asset category, one
    /// ImageAssetCategoryUsage per row holding the item ID and its page ID. A null category returns
    /// an empty array.
    /// </summary>
    public static ImageAssetCategoryUsage[] GetUsages(WebAssetCategory? imageAssetCategory)
    {
        if (imageAssetCategory is null)
        {
            return [];
        }

        var usages = new List<ImageAssetCategoryUsage>();

        {
            // Only the category oid is searched here, and only in page item field values.
            var queryCatOid = EscapeSqlLiteral($"oid://assetcategory/{imageAssetCategory.ID}");
            // As in the image queries, the oid must be followed by a terminator, but this list has
            // four: quote, double quote, backslash or ], with no < variant.
            var selectSql = string.Format($@"SELECT
[PageItem].[ID],
[PageItem].[PageID]
FROM [PageItem]
WHERE [PageItem].[FieldValues] LIKE '%{{0}}''%'
	OR [PageItem].[FieldValues] LIKE '%{{0}}""%'
	OR [PageItem].[FieldValues] LIKE '%{{0}}\%'
	OR [PageItem].[FieldValues] LIKE '%{{0}}]%'", queryCatOid);

            // A null project or DataQuerier yields no table and an empty result.
            var queryDataTable = imageAssetCategory.WebProject?.DataQuerier?.ExecuteTable(selectSql, new DataCacheInformation(["PageItem"]));
            if (queryDataTable != null)
            {
                // Unlike the image lookups, the rows are read without a null or count check, since
                // an empty Rows collection simply adds nothing.
                foreach (DataRow row in queryDataTable.Rows)
                {
                    DBHelper.ReadField(out int dataID, row["ID"]);
                    DBHelper.ReadField(out int dataPageID, row["PageID"]);

                    var queryUsage = new ImageAssetCategoryUsage(dataID, dataPageID);

                    usages.Add(queryUsage);
                }
            }
        }

        return usages.ToArray();
    }

    /// <summary>
    /// Doubles each single quote so a value can sit inside a single-quoted SQL literal; for
    /// example, ab'c becomes ab''c. A null input returns null.
    /// </summary>
    private static string? EscapeSqlLiteral(string? value)
    {
        return value?.Replace("'", "''");
    }
}
