/*
 * Decides what has to be rebuilt after pages, articles, containers, paragraphs, paragraph columns,
 * project folders, assets, asset categories and attributes are stored, moved or deleted. It marks
 * page build states as Changed in the [Page] table, clears the menu cache, queues output file copy
 * and delete jobs, and notifies the symlink propagation managers. Most entry points take a
 * DependencyCheckMode, which splits the work into a before phase (BeforeStore/BeforeDelete) and an
 * after phase (AfterStore/AfterDelete). Much of the work runs as ThreadPoolManager work items, so
 * the before phase leaves data in instance dictionaries and sets for the after phase to read and
 * remove. When an object ID changes, the new ID is written into page target URLs, page item field
 * values and index text, attribute values and page settings. Enabled and EverythingReallyDisabled
 * gate the public entry points.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Rendering;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.MenuCaching;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using ZetaShortPaths;
using ZetaAsync;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies
{
    /// <summary>
    /// One instance serves one WebProject. Its fields hold state that links the before phase and
    /// the after phase of a change, and they are also read by pool work items. Only the two article
    /// dictionaries are locked; the other sets and dictionaries are used without locks.
    /// </summary>
    public class WebDependencyManager : WebManagerBase
    {
        #region Fields

        /// <summary>
        /// Copy of an article's stored Values, keyed by article ID, taken in the BeforeStore phase.
        /// The AfterStore work item removes the entry under the same lock and compares it with the
        /// new values, so it can delete images the article no longer refers to. If no entry exists,
        /// that delta cleanup is skipped.
        /// </summary>
        private readonly Dictionary<int, StringObjectDictionary> _articleOldArticleValues;
        /// <summary>
        /// Former page ID of an article whose PageID differs from the stored one in BeforeStore,
        /// keyed by article ID. The next queued article work item for that ID also updates the
        /// keywords of the old page, then removes the entry. Access is guarded by locking the
        /// dictionary itself.
        /// </summary>
        private readonly Dictionary<int, int> _articleMovedOldPageID;
        /// <summary>
        /// Used-color storage for the project. AfterStore of articles, containers, paragraphs and
        /// paragraph columns adds their colors when color collecting is wanted. AfterDelete removes
        /// them.
        /// </summary>
        private readonly ProjectUsedColors _usedColorsStorage;
        /// <summary>
        /// IDs of image assets whose content-copy file name changed in BeforeStore. The old file is
        /// queued for deletion at once, and the copy of the new file waits until AfterStore finds
        /// the ID here and removes it.
        /// </summary>
        private readonly HashSet<int> _wantCopyImageAssets;
        /// <summary>
        /// IDs of image assets whose dynamic alt texts or descriptions differ from the stored
        /// asset. Entries are only added or removed by the BeforeStore check. AfterStore reads the
        /// set to decide whether to queue re-storing the articles that use the image, and does not
        /// remove the entry.
        /// </summary>
        private readonly HashSet<int> _imageAssetPropagateTextsNeeds;
        /// <summary>
        /// Page IDs whose FolderName or RootFolderName changed, recorded by the before-update page
        /// work item. The after-update page work item calls PropagatePageFolders for such a page
        /// and then removes its ID.
        /// </summary>
        private readonly HashSet<int> _needPropagatePageFolders;
        /// <summary>
        /// Project folder ObjectID as it was stored before the change, keyed by folder ID and
        /// written in the before phase. The after phase passes it to PropagateProjectFolderPrefix.
        /// Entries are overwritten on the next change and are not removed.
        /// </summary>
        private readonly Dictionary<int, string> _projectFolderObjectIDs;
        /// <summary>
        /// Stored TemplateFile of a project folder before the change, keyed by folder ID. If it
        /// differs from the new value in the after phase, pages of that folder without their own
        /// template are marked Changed.
        /// </summary>
        private readonly Dictionary<int, string> _projectFolderTemplateFiles;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates empty tracking collections and turns dependency checking on. Without the Enabled
        /// assignment the backing field would stay false, and every Enabled-gated check would be
        /// skipped.
        /// </summary>
        public WebDependencyManager(WebProject webProject)
            : base(webProject)
        {
            _articleOldArticleValues = new Dictionary<int, StringObjectDictionary>();
            _articleMovedOldPageID = new Dictionary<int, int>();
            _usedColorsStorage = new ProjectUsedColors(webProject);
            _wantCopyImageAssets = new HashSet<int>();
            _imageAssetPropagateTextsNeeds = new HashSet<int>();
            Enabled = true;
            _needPropagatePageFolders = new HashSet<int>();
            _projectFolderObjectIDs = new Dictionary<int, string>();
            _projectFolderTemplateFiles = new Dictionary<int, string>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Enabled gates the normal checks and is off on a thread while it writes build states.
        /// EverythingReallyDisabled short-circuits every public entry point, including the
        /// bulk build-state updates.
        /// </summary>
        public bool Enabled { private get => _enabled && !_isSettingPageDirty; set => _enabled = value; }
        /// <summary>
        /// Stored switch behind Enabled. The getter additionally returns false while this thread is
        /// inside internalSetPageDirty.
        /// </summary>
        private bool _enabled;
        /// <summary>
        /// Marked ThreadStatic, so each thread has its own copy, and it starts as false on each
        /// thread. Only the thread that is writing a build state sees Enabled as false, and checks
        /// on other pool threads keep running.
        /// </summary>
        [ThreadStatic]
        private static bool _isSettingPageDirty;

        /// <summary>
        /// Only the setter is public. Each public entry point reads it first and returns at once
        /// when it is true. Private helpers do not read it.
        /// </summary>
        public bool EverythingReallyDisabled { private get; set; }

        #endregion

        /// <summary>
        /// Queues a copy job for a newly created file, with an optional image compression type,
        /// through a PublishFileOperationManager. The manager is created for this one job and
        /// disposed at the end of the using block. Nothing is queued when EverythingReallyDisabled
        /// is set.
        /// </summary>
        public void NotifyFileCreated(FileInfo filePath, StoreInformation storeInformation, ImageCompressionType? imageCompressionType)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            using (PublishFileOperationManager rfom =
                new PublishFileOperationManager(WebProject, storeInformation))
            {
                rfom.AddTodoJobCopy(filePath, imageCompressionType);
            }
        }


        /// <summary>
        /// gets the reference of the specifed target(s)
        /// </summary>
        /// <param name="targets">target(s) for which reference must be grabbed</param>
        /// <param name="refPageIDs">list where page references are stored</param>
        /// <param name="refPageItemIDs">list where page item references are stored</param>
        /// <param name="refFormIDs">list where form references are stored</param>
        /// <param name="refAttributeIDs">list where attribute references are stored</param>
        private void GetReferencesTo(ICollection<string> targets,
            ISet<int> refPageIDs, ISet<int> refPageItemIDs,
            ISet<int> refFormIDs, ISet<int> refAttributeIDs)
        {
            // Null or empty targets leave all four sets untouched, not even cleared. Otherwise
            // each non-null set is cleared and then refilled, and a null set skips its query.
            if (targets is { Count: > 0 })
            {
                if (refPageIDs != null)
                {
                    refPageIDs.Clear();
                    // Exact match on TargetUrl, with single quotes doubled. For example, targets
                    // {"a", "b'c"} give "TargetUrl='a' OR TargetUrl='b''c'".
                    string sql = "SELECT * FROM [Page] WHERE " + convertListToOr(targets, "TargetUrl='~~xx~~'");
                    // If DataQuerier is null the table is null, and the set stays empty after the
                    // Clear.
                    DataTable dataTable = WebProject.DataQuerier?.ExecuteTable(sql, new DataCacheInformation("Page"));
                    if (dataTable != null)
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            int pageID = DBHelper.ReadFieldInteger(dataRow["ID"]);
                            refPageIDs.Add(pageID);
                        }
                    }
                }
                if (refPageItemIDs != null)
                {
                    refPageItemIDs.Clear();
                    // Whole-word filter for the LIKE hits. The target list is escaped and joined
                    // so that {"x", "y"} becomes \b(x\b)|(\by\b). A LIKE match of "12" inside
                    // "123" is then dropped, because no word boundary follows the "12".
                    Regex rx = new Regex(@"\b(" + convertListToOr(targets, "~~xx~~", @"\b)|(\b", true) + @"\b)", RegexOptions.Singleline);
                    // LIKE narrows the rows in the database before the regex check. Quotes in the
                    // targets are doubled for the SQL literal.
                    string sql = @"SELECT [PageItem].[ID] AS ID, [PageID], [PageItem].[FieldValues] AS DatabaseFieldValues FROM [PageItem] WHERE " +
                        convertListToOr(targets, @"[PageItem].[FieldValues] LIKE '%~~xx~~%' ");
                    DataTable dataTable = WebProject.DataQuerier?.ExecuteTable(sql, new DataCacheInformation("PageItem"));
                    if (dataTable != null)
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            // Only rows whose field values contain a target as a whole word count.
                            // The matching row's page ID is also added to refPageIDs when that set
                            // was given. Because refPageIDs was filled first and is only added to
                            // here, it ends up holding both direct TargetUrl hits and the pages of
                            // matching page items.
                            if (rx.IsMatch(DBHelper.ReadFieldString(dataRow["DatabaseFieldValues"])))
                            {
                                int pageItemID = DBHelper.ReadFieldInteger(dataRow["ID"]);
                                refPageItemIDs.Add(pageItemID);
                                if (refPageIDs != null)
                                {
                                    int refPageID = DBHelper.ReadFieldInteger(dataRow["PageID"]);
                                    refPageIDs.Add(refPageID);
                                }
                            }
                        }
                    }
                }
                if (refFormIDs != null)
                {
                    refFormIDs.Clear();
                    // Forms are assets that name a target in one of three URL columns. Each target
                    // fills all three placeholders of the fragment, joined by OR.
                    string sql = "SELECT * FROM [Asset] WHERE "
                        + convertListToOr(targets, "[FormSuccessUrl]='~~xx~~' OR [FormErrorUrl]='~~xx~~' OR [FormActionUrl]='~~xx~~' ");
                    DataTable dataTable = WebProject.DataQuerier?.ExecuteTable(sql, new DataCacheInformation("Asset"));
                    if (dataTable != null)
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            int refFormID = DBHelper.ReadFieldInteger(dataRow["ID"]);
                            refFormIDs.Add(refFormID);
                        }
                    }
                }
                if (refAttributeIDs != null)
                {
                    refAttributeIDs.Clear();
                    // Same whole-word regex as for page items, applied to attribute values after
                    // the LIKE prefilter.
                    Regex rx = new Regex(@"\b(" + convertListToOr(targets, "~~xx~~", @"\b)|(\b", true) + @"\b)", RegexOptions.Singleline);
                    string sql = @"SELECT [ID], [Value] FROM [Attribute] WHERE " + convertListToOr(targets, "[Value] LIKE '%~~xx~~%' ");
                    DataTable dataTable = WebProject.DataQuerier?.ExecuteTable(sql, new DataCacheInformation("Attribute"));
                    if (dataTable != null)
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            if (rx.IsMatch(DBHelper.ReadFieldString(dataRow["Value"])))
                            {
                                int refAttributeID = DBHelper.ReadFieldInteger(dataRow["ID"]);
                                refAttributeIDs.Add(refAttributeID);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overload for SQL fragments. Quotes are doubled instead of applying regex escaping, and
        /// the default separator is " OR ".
        /// </summary>
        private static string convertListToOr(ICollection<string> targets, string fragment, string or = " OR ")
        {
            return convertListToOr(targets, fragment, or, false);
        }

        /// <summary>
        /// Replaces every "~~xx~~" in the fragment with each target and joins the results with the
        /// separator. An empty or null collection returns an empty string. A null target removes
        /// the placeholder, because its quote-doubled value is null.
        /// </summary>
        private static string convertListToOr(ICollection<string> targets, string fragment, string or, bool doRegularExpressionEscape)
        {
            string ret = string.Empty;
            if (targets is { Count: > 0 })
            {
                foreach (string url in targets)
                {
                    // The separator goes only between fragments, so {"a"} gives one fragment and
                    // {"a", "b"} gives fragment(a) + or + fragment(b).
                    if (!string.IsNullOrEmpty(ret))
                    {
                        ret += or;
                    }
                    string realUrl = url;
                    if (doRegularExpressionEscape)
                    {
                        realUrl = realUrl.EscapeRXPattern();
                    }
                    else
                    {
                        realUrl = realUrl?.Replace("'", "''");
                    }
                    // String.Replace replaces all placeholder occurrences. The form fragment
                    // therefore receives the same target three times.
                    string frag = fragment.Replace("~~xx~~", realUrl);
                    ret += frag;
                }
            }
            return ret;
        }

        /// <summary>
        /// Only when the current layout has a bundle asset with the Attributes dependency, bundle
        /// render jobs are generated for all stores. Only the jobs whose tag lists a source
        /// depending on attributes are stored.
        /// </summary>
        private void checkMarkLayoutAssetsDependingOnAttriutesToRebuild()
        {
            var layout = WebProject.GetLayout(true);
            if (layout != null && layout.Configuration.Assets.Any(a => a.Dependencies.HasFlag(BundleDependencies.Attributes)))
            {
                new BundleRenderJobCreationController(searchContext).GenerateJobs(null, StoreInformation.All, null)
                    .Where(job => job.Tag is IEnumerable<BundleSourceInfo> infos && infos.Any(i => i.Dependencies.HasFlag(BundleDependencies.Attributes)))
                    .ForEach(job => job.Store());
            }
        }

        /// <summary>
        /// A new search context is built on each access from the project's folder, caching and
        /// persistence environments, its layout without refresh and its current variant.
        /// </summary>
        private FolderScopeSearchContext searchContext => new FolderScopeSearchContext(
            WebProject.Context.GlobalFolderEnvironment,
            WebProject.Context.CachingEnvironment,
            WebProject.Context.PersistanceEnvironment,
            WebProject,
            WebProject.GetLayout(false),
            WebProject.GetVariant(true));

        /// <summary>
        /// Overload without force: propagation is queued only when the two IDs differ.
        /// </summary>
        private void PropagateObjectID(string oldObjectID, string newObjectID, StoreInformation storeInformation)
        {
            PropagateObjectID(oldObjectID, newObjectID, false, storeInformation);
        }

        /// <summary>
        /// Queues doPropagate on the thread pool unless the IDs are equal and force is false. The
        /// caller returns before any row has been rewritten. Assets pass force true, so propagation
        /// is queued even for an unchanged ID.
        /// </summary>
        private void PropagateObjectID(string oldObjectID, string newObjectID, bool force, StoreInformation storeInformation)
        {
            if (force || oldObjectID!=newObjectID)
            {
                ThreadPoolManager.Instance.QueueWorkItem("Dependency manager: Propagating object ID.",
                    state => doPropagate(oldObjectID, newObjectID, storeInformation));
            }
        }

        /// <summary>
        /// Runs in this order: page target URLs, page item field values and index text, attribute
        /// values, page settings, then the shop, if an online shop is wanted. unescapedOld is a
        /// LIKE pattern with quotes doubled, for example "ab'c" becomes "%ab''c%". rxOld matches
        /// the old ID only as a whole word.
        /// </summary>
        private void doPropagate(string oldObjectID, string newObjectID, StoreInformation storeInformation)
        {
            string unescapedOld = "%" + oldObjectID?.Replace("'", "''") + "%";
            Regex rxOld = new Regex(@"\b" + oldObjectID.EscapeRXPattern() + @"\b", RegexOptions.Singleline);

            using (var pageUpdater = WebProject.DataQuerier?.CreateUpdater())
            {
                // Pages whose TargetUrl equals the old ID exactly are rewritten. Each one is
                // marked dirty, including a menu cache clear, and its navigation neighbours are
                // marked dirty. The rows are written back once after the loop.
                pageUpdater?.Open(new DataCacheInformation("Page"),"SELECT * FROM [Page] WHERE [TargetUrl]='" + oldObjectID?.Replace("'", "''") + "'");
                if (pageUpdater is { Rows.Count: > 0 })
                {
                    foreach (DataRow pageRow in pageUpdater.Rows)
                    {
                        pageRow["TargetUrl"] = newObjectID;
                        DBHelper.ReadField(out int pageID, pageRow["ID"]);
                        string reason = $"Objekt-ID von „{oldObjectID}“ nach „{newObjectID}“ geändert.";
                        internalSetPageDirty(pageID, PageDirtyOption.Unknown, storeInformation, reason,
                            MenuCacheRelevance.AffectsMenuCache);
                        setNavDirty(pageID, storeInformation, reason);
                    }
                    pageUpdater.Update();
                }
            }

            using (var pageItemUpdater = WebProject.DataQuerier?.CreateUpdater())
            {
                // LIKE finds candidate page items, and the regex then replaces only whole-word
                // occurrences. The replacement is passed through EscapeRXReplacement, so a "$" in
                // the new ID is not read as a Regex.Replace group reference.
                pageItemUpdater?.Open(new DataCacheInformation("PageItem"),"SELECT * FROM [PageItem] WHERE [FieldValues] LIKE '" + unescapedOld + "'");
                if (pageItemUpdater is { Rows.Count: > 0 })
                {
                    List<int> pageItemPageIDs = new List<int>();
                    foreach (DataRow dataRow in pageItemUpdater.Rows)
                    {
                        string dataString = rxOld.Replace(DBHelper.ReadFieldString(dataRow["FieldValues"]),
                            newObjectID.EscapeRXReplacement());
                        dataRow["FieldValues"] = DBHelper.WriteField(dataString);

                        // The Index column gets the same whole-word replacement, so searches built
                        // on it do not keep the old ID.
                        string indexString = rxOld.Replace(DBHelper.ReadFieldString(dataRow["Index"]), newObjectID.EscapeRXReplacement());
                        dataRow["Index"] = DBHelper.WriteField(indexString);

                        // Page IDs are only collected here, and the pages are marked dirty after
                        // Update has saved the rows. These pages do not affect the menu cache.
                        DBHelper.ReadField(out int pageID, dataRow["PageID"]);
                        pageItemPageIDs.Add(pageID);
                    }
                    pageItemUpdater.Update();
                    string reason = $"Objekt-ID wurde von „{oldObjectID}“ auf „{newObjectID}“ geändert.";
                    pageItemPageIDs.ForEach(id =>
                        internalSetPageDirty(id, PageDirtyOption.Unknown, storeInformation, reason,
                            MenuCacheRelevance.DoesNotAffectMenuCache));
                }
            }

            // Attribute values are rewritten with the same LIKE pattern and whole-word regex.
            propagateObjectIDToAttributes(newObjectID, unescapedOld, rxOld);

            using (var pageSettingsUpdater = WebProject.DataQuerier?.CreateUpdater())
            {
                // Page settings that mention the old ID are rewritten. No build state is changed
                // for them.
                pageSettingsUpdater?.Open(new DataCacheInformation("Page"), "SELECT * FROM [Page] WHERE [Settings] LIKE '" + unescapedOld + "'");
                if (pageSettingsUpdater is { Rows.Count: > 0 })
                {
                    foreach (DataRow dataRow in pageSettingsUpdater.Rows)
                    {
                        string dataString = rxOld.Replace(DBHelper.ReadFieldString(dataRow["Settings"]), newObjectID.EscapeRXReplacement());
                        dataRow["Settings"] = DBHelper.WriteField(dataString);
                    }
                    pageSettingsUpdater.Update();
                }
            }

            ShopContext shopContext = ShopContext.FromProject(WebProject);
            ShopSettingsController shopSettingsController = new ShopSettingsController(shopContext);
            // Shop data is updated only when the shop settings want an online shop.
            if (shopSettingsController.WantOnlineShop)
            {
                new ShopDependencyManager(shopContext).PropagateObjectIDChange(oldObjectID, newObjectID);
            }
        }

        /// <summary>
        /// Sets the chosen build-state columns of all rows in [Page] to Changed. Each flag in
        /// dirtyMode adds one column: Preview adds PreviewBuildState, PreviewDelayed adds
        /// PreviewDelayedBuildState and Output adds BuildState. For Preview|Output the statement
        /// sets PreviewBuildState and BuildState.
        /// </summary>
        public void SetAllPagesDirty(string reason, PageSetDirtyMode dirtyMode = PageSetDirtyMode.All)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            // The menu cache is cleared first, and this happens in read-only mode too.
            clearMenuCache(MenuCacheRelevance.AffectsMenuCache, reason + " - setAllPagesDirty() called.");
            List<string> states = new List<string>();
            if (dirtyMode.HasFlag(PageSetDirtyMode.Preview))
            {
                states.Add($"[PreviewBuildState]={(int)PageBuildState.Changed}");
            }
            if (dirtyMode.HasFlag(PageSetDirtyMode.PreviewDelayed))
            {
                states.Add($"[PreviewDelayedBuildState]={(int)PageBuildState.Changed}");
            }
            if (dirtyMode.HasFlag(PageSetDirtyMode.Output))
            {
                states.Add($"[BuildState]={(int)PageBuildState.Changed}");
            }
            string intStr = string.Join(",", states);
            // In read-only mode only the database write is skipped. ModifyDate and the project's
            // build-state flags below are still set.
            if (WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
            {
                WebProject.DataQuerier?.ExecuteNonQuery($"UPDATE [Page] SET {intStr}",
                    new DataCacheInformation("Page"));
            }
            WebProject.ModifyDate = DateTime.Now;
            WebProject.BuildStateModified = true;
            WebProject.AllProjectFolderBuildStatesModified = true;
            LogCentral.Current["WebDep"].Info($"[WebDep] Setze und speichere bei alle Seiten in allen Projektordnern den/die {dirtyMode}-Build-Status auf „{PageBuildState.Changed}“ wegen „{reason}“.");
        }

        /// <summary>
        /// Only AffectsMenuCache creates a menu cache controller and clears the cache.
        /// DoesNotAffectMenuCache does nothing.
        /// </summary>
        private void clearMenuCache(MenuCacheRelevance menuCacheRelevance, string reason)
        {
            if (menuCacheRelevance == MenuCacheRelevance.AffectsMenuCache)
            {
#pragma warning disable IDE0059
                WebMenuCacheController menuCacheController = new WebMenuCacheController(WebProject);
                menuCacheController.ClearCache(reason);
#pragma warning restore IDE0059
            }
        }

        /// <summary>
        /// Sets both preview build-state columns to Changed for all pages and leaves BuildState as
        /// it is. The menu cache clearing and the project flags work as in SetAllPagesDirty.
        /// </summary>
        public void SetAllPreviewPagesDirty(string reason)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            clearMenuCache(MenuCacheRelevance.AffectsMenuCache, reason + " - setAllPreviewPagesDirty() called.");
            if (WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
            {
                WebProject.DataQuerier?.ExecuteNonQuery(
                    $@"UPDATE [Page] 
                SET [PreviewBuildState]={(int)PageBuildState.Changed},
                [PreviewDelayedBuildState]={(int)PageBuildState.Changed}", new DataCacheInformation("Page"));
            }
            WebProject.ModifyDate = DateTime.Now;
            WebProject.BuildStateModified = true;
            WebProject.AllProjectFolderBuildStatesModified = true;
            LogCentral.Current["WebDep"].Info("[WebDep] Setze und speichere bei alle Seiten in allen Projektordnern den PREVIEW-Build-Status auf „{0}“ wegen „{1}“.", PageBuildState.Changed, reason);
        }

        /// <summary>
        /// Sets all three build-state columns of all pages to Built. This happens only for a
        /// writable project that was not quick-loaded, and otherwise nothing, including the log
        /// line, happens. ModifyDate and the project flags are not touched.
        /// </summary>
        public void SetAllPagesBuilt(string reason)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            WebProject? webProject = WebProject;
            if (webProject is { ReadOnlyMode: ReadOnlyMode.Writable, IsQuickLoad: false })
            {
                WebProject.DataQuerier?.ExecuteNonQuery(
                    $@"UPDATE [Page] 
                        SET 
                        [Page].[BuildState]={(int)PageBuildState.Built}, 
                        [Page].[PreviewDelayedBuildState]={(int)PageBuildState.Built},
                        [Page].[PreviewBuildState]={(int)PageBuildState.Built}",
                    new DataCacheInformation("Page"));
                LogCentral.Current["WebDep"].Info("[WebDep] Setze und speichere bei allen Seiten in allen Projektordnern den Build-Status auf „{0}“ wegen „{1}“.", PageBuildState.Built, reason);
            }
        }

        public void CheckDependencies(WebPage item, DependencyCheckMode checkMode, StoreInformation storeInformation, object data = null)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            // Nothing happens while Enabled is off, which includes a thread that is inside
            // internalSetPageDirty, or for an empty page. Before-phase modes compare with the
            // stored page; the other modes run the after-update work. data is forwarded only to
            // the after phase, where it is read as a "page was newly added" flag.
            if (Enabled && !EmptyHelper.IsNullOrEmpty(item))
            {
                bool isBeforeStoreOrBeforeDelete = checkMode == DependencyCheckMode.BeforeStore || checkMode == DependencyCheckMode.BeforeDelete;
                if (isBeforeStoreOrBeforeDelete)
                {
                    checkDependenciesBeforeUpdate(item, checkMode, storeInformation);
                }
                else
                {
                    checkDependenciesAfterUpdate(item, data, storeInformation, checkMode);
                }
            }
        }

        /// <summary>
        /// Walks all child pages depth first, whatever their active or visible state, and marks
        /// each one dirty with a menu cache effect. The page passed in is not marked itself. Each
        /// deeper level adds "(Rekursion) - " in front of the reason.
        /// </summary>
        private void doSetSubtreeDirty(IWebPage page, StoreInformation storeInformation, string reason)
        {
            WebPageCollection pageChildren = WebProject.PageManager.GetPageChildPages(page, PageActiveMode.All, PageVisibleMode.All);
            if (pageChildren != null)
            {
                foreach (WebPage sub in pageChildren)
                {
                    internalSetPageDirty(sub, storeInformation, reason + " - Subtree von Seite „" + page.ToShortLogInfo() + "“ muss dirty werden.",
                        MenuCacheRelevance.AffectsMenuCache);
                    doSetSubtreeDirty(sub, storeInformation, "(Rekursion) - " + reason);
                }
            }
        }

        private void checkDependenciesBeforeUpdate(WebPage page, DependencyCheckMode checkMode,
            StoreInformation storeInformation)
        {
            // The stored version is read here, before the queued comparison runs, so the work item
            // can compare the stored state with the page that is about to be saved.
            WebPage storedPage = WebProject.PageManager.GetPageByID(page.ID);

            // A page with no stored version, such as a new page, gets no before-update handling.
            if (!EmptyHelper.IsNullOrEmpty(storedPage))
            {
                // DontStore changes only the in-memory build state, which the caller's following
                // store then writes. The field-by-field comparison runs later on the pool at the
                // lowest priority.
                internalSetPageDirty(page, PageDirtyOption.DontStore, storeInformation, "Seite wird gleich gespeichert.",
                    MenuCacheRelevance.AffectsMenuCache);

                CheckDependenciesBeforeUpdateWorkItemCallbackParams state = new CheckDependenciesBeforeUpdateWorkItemCallbackParams
                {
                    Page = page,
                    StoredPage = storedPage,
                    StoreInformation = storeInformation,
                    CheckMode = checkMode
                };
                ThreadPoolManager.Instance.QueueWorkItem("Dependency manager: Before update page.",
                    checkDependenciesBeforeUpdateWorkItemCallback, state, ThreadQueueWorkItemPriority.Lowest);
            }
        }

        /// <summary>
        /// Marks the whole subtree below the page dirty, but not the page itself. It then flags
        /// both the project's and all project folders' build states as modified.
        /// </summary>
        public void SetSubtreeDirty(WebPage page, StoreInformation storeInformation, string reason)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            doSetSubtreeDirty(page, storeInformation, reason);
            WebProject.BuildStateModified = true;
            WebProject.AllProjectFolderBuildStatesModified = true;
        }

        /// <summary>
        /// Public wrapper that stores the Changed state. Unlike most entry points it does not check
        /// Enabled.
        /// </summary>
        public void SetPageDirty(WebPage page, StoreInformation storeInformation, string reason, MenuCacheRelevance menuCacheRelevance)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            internalSetPageDirty(page, storeInformation, reason, menuCacheRelevance);
        }

        public void UpdatePagesActiveState(StoreInformation storeInformation)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            DataTable? dataTable = WebProject.DataQuerier?.ExecuteTable(
                $@"SELECT *
                FROM [Page] 
                WHERE ([ActiveBegin] IS NOT NULL AND [ActiveBegin]>@D1)
                OR ([ActiveEnd] IS NOT NULL AND [ActiveEnd]>@D2)", WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@D1", new DateTime(1900,1,1)),
                    WebProject.DataQuerier.CreateParameter("@D2", new DateTime(1900,1,1))),
                new DataCacheInformation("Page"));
            if (dataTable != null)
            {
                int totalProcessed = 0;
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    totalProcessed++;
                    // Reports progress as a running count and the page name, when a GUI is
                    // attached.
                    RenderGui?.SetCompleteProgressText(string.Format(Resources.Str_WebDependencyManager_ProcessingPage,totalProcessed, dataRow["Name"]));
                    DBHelper.ReadField(out DateTime activeBegin, dataRow["ActiveBegin"]);
                    DBHelper.ReadField(out DateTime activeEnd, dataRow["ActiveEnd"]);
                    // Rows are processed only when at least one of the dates is valid according to
                    // DateTimeHelper.
                    if (DateTimeHelper.IsDateValid(activeBegin) || DateTimeHelper.IsDateValid(activeEnd))
                    {
                        bool currentActive = false;
                        DBHelper.ReadField(out currentActive, dataRow["Active"]);

                        DBHelper.ReadField(out int id, dataRow["ID"]);
                        bool doAnyChange = false;

                        // WebHelper.IsActive decides the target state, and the Active column is
                        // written only when it differs from the current one. doAnyChange is set
                        // even in read-only mode, so the dirty marking below still runs there.
                        if (WebHelper.IsActive(true, activeBegin, activeEnd))
                        {
                            if (!currentActive)
                            {
                                if (WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
                                {
                                    WebProject.DataQuerier?.ExecuteNonQuery(
                                        "UPDATE [Page] SET [Active]=$(true) WHERE [ID]=@ID",
                                        WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", id)),
                                        new DataCacheInformation("Page"));
                                }
                                doAnyChange = true;
                            }
                        }
                        else
                        {
                            if (currentActive)
                            {
                                if (WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
                                {
                                    WebProject.DataQuerier?.ExecuteNonQuery(
                                        "UPDATE [Page] SET [Active]=$(false) WHERE [ID]=@ID",
                                        WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", id)),
                                        new DataCacheInformation("Page"));
                                }
                                doAnyChange = true;
                            }
                        }
                        // The page is reloaded by ID, then its navigation neighbours, the pages
                        // that refer to it and the page itself are marked dirty, in that order.
                        if (doAnyChange)
                        {
                            WebPage changedPage = WebProject.PageManager.GetPageByID(id);
                            setNavDirty(changedPage, storeInformation,
                                "Aktiv-/Inaktiv-Status der Seite wurde geändert [A].");
                            setRefDirty(changedPage, storeInformation,
                                "Aktiv-/Inaktiv-Status der Seite wurde geändert [B].");
                            internalSetPageDirty(changedPage, storeInformation,
                                "Aktiv-/Inaktiv-Status der Seite wurde geändert [C].", MenuCacheRelevance.AffectsMenuCache);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores Built for the given page IDs. An empty collection does nothing. A null
        /// storeInformation updates both preview and output states. The IDs are joined into the IN
        /// list, so {3, 7} gives "IN (3,7)".
        /// </summary>
        public void SetPagesBuilt(ICollection<int> pageIDs, StoreInformation storeInformation, string reason)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            if (pageIDs.Any())
            {
                string pageItenIdStr = string.Join(",", pageIDs);

                // The Preview flavor sets both PreviewBuildState and PreviewDelayedBuildState.
                if (storeInformation == null || storeInformation.OutputFlavor.HasFlag(OutputFlavor.Preview))
                {
                    LogCentral.Current["WebDep"].Info($"[WebDep] Setze und speichere bei folgenden Seiten den PREVIEW-Build-Status auf „{PageBuildState.Built}“ wegen „{reason}“. Seiten-IDs: {pageItenIdStr}.");
                    if (WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
                    {
                        WebProject.DataQuerier?.ExecuteNonQuery(
                            $@"UPDATE [Page]
                            SET [PreviewBuildState]={(int)PageBuildState.Built},
                            [PreviewDelayedBuildState]={(int)PageBuildState.Built}
                            WHERE [ID] IN ({pageItenIdStr})",
                            new DataCacheInformation("Page"));
                    }
                }

                // The Output flavor sets only BuildState, with the value passed as a parameter.
                if (storeInformation == null || storeInformation.OutputFlavor.HasFlag(OutputFlavor.Output))
                {
                    LogCentral.Current["WebDep"].Info($"[WebDep] Setze und speichere bei folgenden Seiten den OUTPUT-Build-Status auf „{PageBuildState.Built}“ wegen „{reason}“. Seiten-IDs: {pageItenIdStr}.");
                    if (WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
                    {
                        WebProject.DataQuerier?.ExecuteNonQuery(
                            "UPDATE [Page]\r\n" +
                            "                            SET [BuildState]=@BuildState1\r\n" +
                            "                            WHERE [ID] IN (" + pageItenIdStr + ")",
                            WebProject.DataQuerier.CreateParameterCollection(
                                WebProject.DataQuerier.CreateParameter("@BuildState1", (int)PageBuildState.Built)),
                            new DataCacheInformation("Page"));
                    }
                }

                // An OutputFlavor of 0 raises ArgumentException. The check comes after the two
                // update blocks above.
                if (storeInformation != null && storeInformation.OutputFlavor == 0)
                {
                    throw new ArgumentException();
                }
            }
        }

        /// <summary>
        /// Page ID 0 is ignored. Any other ID is loaded and handed to the page overload, which
        /// ignores a null or empty page.
        /// </summary>
        private void internalSetPageDirty(int pageID, PageDirtyOption dirtyOption, StoreInformation storeInformation, string reason, MenuCacheRelevance menuCacheRelevance)
        {
            if (pageID != 0)
            {
                WebPage page = WebProject.PageManager.GetPageByID(pageID);
                internalSetPageDirty(page, dirtyOption, storeInformation, reason, menuCacheRelevance);
            }
        }

        private void checkDependenciesBeforeUpdateWorkItemCallback(ThreadQueueWorkItemCallbackParameters state)
        {
            CheckDependenciesBeforeUpdateWorkItemCallbackParams cs =
                (CheckDependenciesBeforeUpdateWorkItemCallbackParams)state;
            // The database cache is refreshed before the page data is compared.
            WebDatabaseCacheRefresher.CheckRefresh(cs.StoreInformation, WebProject);
            bool inetNavDirty = false;
            bool allPagesDirty = false;
            bool referenceDirty = false;
            bool somethingDirty = false;
            // A DependencyDirtyHint in the page's Tag can force navigation or reference dirtiness
            // even when no compared field changed.
            if (cs.Page.Tag is DependencyDirtyHint dirty)
            {
                if (dirty.HasFlag(DependencyDirtyHint.ForcePageNavDirty))
                {
                    inetNavDirty = true;
                }
                if (dirty.HasFlag(DependencyDirtyHint.ForcePageRefDirty))
                {
                    referenceDirty = true;
                }
            }

            // When the parent changes, the old position is made nav-dirty. If setNavDirty reports
            // true, it already marked the whole project folder dirty, and somethingDirty later
            // suppresses repeated work.
            if (cs.StoredPage.ParentPageID != cs.Page.ParentPageID)
            {
                somethingDirty = setNavDirty(cs.StoredPage, cs.StoreInformation, "Seite wurde zu einem anderen Parent verschoben.");
                inetNavDirty = true;
                allPagesDirty = true;
            }

            // A changed folder deletes the old output page and remembers the page for folder
            // propagation in the after phase. A change of only the file name or type just deletes
            // the old output page.
            if (cs.StoredPage.FolderName != cs.Page.FolderName
                || cs.StoredPage.RootFolderName != cs.Page.RootFolderName)
            {
                using (RenderFileOperationManager rfom = new RenderFileOperationManager(WebProject, cs.StoreInformation))
                {
                    rfom.AddTodoJobDeletePage(cs.StoredPage, cs.StoreInformation);
                }
                _needPropagatePageFolders.Add(cs.StoredPage.ID);
            }
            else if (cs.StoredPage.FileName != cs.Page.FileName
                || cs.StoredPage.FileType != cs.Page.FileType)
            {
                using (RenderFileOperationManager rfom = new RenderFileOperationManager(WebProject, cs.StoreInformation))
                {
                    rfom.AddTodoJobDeletePage(cs.StoredPage, cs.StoreInformation);
                }
            }

            // Deleting a page queues removal of its output file. A moved or renamed page being
            // deleted can get more than one delete job.
            if (cs.CheckMode == DependencyCheckMode.BeforeDelete)
            {
                using (RenderFileOperationManager rfom = new RenderFileOperationManager(WebProject, cs.StoreInformation))
                {
                    rfom.AddTodoJobDeletePage(cs.StoredPage, cs.StoreInformation);
                }
            }

            // Any change in position, activity, visibility, name, target, file or folder fields
            // means all pages of the project folder are marked dirty further below.
            if (!allPagesDirty)
            {
                // all page dirty?
                if (DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.ParentPageID, cs.Page.ParentPageID)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.OrderPosition, cs.Page.OrderPosition)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.IsActive, cs.Page.IsActive)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.ActiveBegin, cs.Page.ActiveBegin)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.ActiveEnd, cs.Page.ActiveEnd)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.IsVisible, cs.Page.IsVisible)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.Name, cs.Page.Name)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.TargetUrl, cs.Page.TargetUrl)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.TargetTarget, cs.Page.TargetTarget)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.FileName, cs.Page.FileName)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.FileType, cs.Page.FileType)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.FolderName, cs.Page.FolderName)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.RootFolderName, cs.Page.RootFolderName))
                {
                    allPagesDirty = true;
                }
            }
            if (!allPagesDirty && !inetNavDirty)
            {
                if (DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.ParentPageID, cs.Page.ParentPageID)
                     || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.OrderPosition, cs.Page.OrderPosition)
                     || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.IsActive, cs.Page.IsActive)
                     || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.ActiveBegin, cs.Page.ActiveBegin)
                     || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.ActiveEnd, cs.Page.ActiveEnd)
                     || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.IsVisible, cs.Page.IsVisible)
                     || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.Name, cs.Page.Name)
                     || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.TargetUrl, cs.Page.TargetUrl)
                     || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.TargetTarget, cs.Page.TargetTarget)
                     || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.FileName, cs.Page.FileName)
                     || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.FileType, cs.Page.FileType)
                     || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.FolderName, cs.Page.FolderName)
                     || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.RootFolderName, cs.Page.RootFolderName))
                {
                    inetNavDirty = true;
                }
            }
            // Pages that refer to this page must be rebuilt when it is deleted or when its object
            // ID, activity or output location changes.
            if (!referenceDirty)
            {
                if (cs.CheckMode == DependencyCheckMode.BeforeDelete
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.ObjectID, cs.Page.ObjectID)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.IsActive, cs.Page.IsActive)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.ActiveBegin, cs.Page.ActiveBegin)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.ActiveEnd, cs.Page.ActiveEnd)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.FileName, cs.Page.FileName)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.FileType, cs.Page.FileType)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.FolderName, cs.Page.FolderName)
                    || DependencyCompareHelper.SafeCompareNonEqual(cs.StoredPage.RootFolderName, cs.Page.RootFolderName))
                {
                    referenceDirty = true;
                }
            }
            // Unless the project folder was already fully marked, or all of its pages will be, the
            // page's navigation neighbours are marked dirty.
            if (inetNavDirty || cs.CheckMode == DependencyCheckMode.BeforeDelete)
            {
                if (!somethingDirty && !allPagesDirty)
                {
                    somethingDirty = setNavDirty(cs.Page, cs.StoreInformation, $"Seite „{cs.Page.ToShortLogInfo()}“ wird geprüft (var A). isAll={false}, isNav={inetNavDirty}, isRef={referenceDirty}.");
                }
            }
            // All pages of the folder are marked dirty, unless setNavDirty already did so because
            // the page is a root project folder. An empty folder falls back to all pages of the
            // project.
            if (allPagesDirty || cs.CheckMode == DependencyCheckMode.BeforeDelete)
            {
                if (!somethingDirty)
                {
                    SetAllProjectFolderPagesDirty(cs.Page.ProjectFolder, $"Seite „{cs.Page.ToShortLogInfo()}“ wird geprüft (var B). isAll={allPagesDirty}, isNav={inetNavDirty}, isRef={referenceDirty}.");
                }
            }

            // Queues object ID propagation from the stored ID to the new one. When both are the
            // same, nothing is queued.
            PropagateObjectID(cs.StoredPage.BuildObjectIDString(), cs.Page.BuildObjectIDString(),
                cs.StoreInformation);

            // Referencing pages are found through the stored page's object ID, so references that
            // use the old ID are still found.
            if (referenceDirty && !somethingDirty)
            {
                setRefDirty(cs.StoredPage, cs.StoreInformation, $"Seite „{cs.Page.ToShortLogInfo()}“ wird geprüft (var C). isAll={allPagesDirty}, isNav={inetNavDirty}, isRef={true}.");
            }

            // The published output page is deleted when the page is deleted, switched from active
            // to inactive, or has an active range that excludes now. Only the Output flavor is
            // affected.
            if (cs.CheckMode == DependencyCheckMode.BeforeDelete || ((cs.StoredPage.IsActive && !cs.Page.IsActive) || (cs.StoredPage.IsActive && !willPageBeActive(cs.Page))))
            {
                using (RenderFileOperationManager rfom = new RenderFileOperationManager(WebProject, cs.StoreInformation))
                {
                    rfom.AddTodoJobDeletePage(cs.StoredPage, cs.StoreInformation?.CloneAsOutputFlavor(OutputFlavor.Output));
                }
            }

        }

        /// <summary>
        /// True when neither ActiveBegin nor ActiveEnd is a valid date, or when WebHelper.IsActive
        /// accepts the range. A page with both dates unset counts as active.
        /// </summary>
        private static bool willPageBeActive(IWebPage page)
        {
            return !DateTimeHelper.IsDateValid(page.ActiveBegin) && !DateTimeHelper.IsDateValid(page.ActiveEnd)
                || WebHelper.IsActive(true, page.ActiveBegin, page.ActiveEnd);
        }

        /// <summary>
        /// Queues the after-update work at the lowest priority. It does not compare with a stored
        /// version.
        /// </summary>
        private void checkDependenciesAfterUpdate(WebPage page, object data, StoreInformation storeInformation, DependencyCheckMode checkMode)
        {
            CheckDependenciesAfterUpdateWorkItemCallbackParams state =
                new CheckDependenciesAfterUpdateWorkItemCallbackParams
                {
                    Page = page,
                    Data = data,
                    StoreInformation = storeInformation,
                    CheckMode = checkMode
                };
            ThreadPoolManager.Instance.QueueWorkItem("Dependency manager: After update page.",
                checkDependenciesAfterUpdateWorkItemCallback, state, ThreadQueueWorkItemPriority.Lowest);
        }

        private void checkDependenciesAfterUpdateWorkItemCallback(ThreadQueueWorkItemCallbackParameters state)
        {
            CheckDependenciesAfterUpdateWorkItemCallbackParams cs = (CheckDependenciesAfterUpdateWorkItemCallbackParams)state;
            WebDatabaseCacheRefresher.CheckRefresh(cs.StoreInformation, WebProject);
            // Runs the folder propagation that the before-update work item recorded for a changed
            // folder name. The ID is then removed, so it runs once per recorded change.
            if (_needPropagatePageFolders.Contains(cs.Page.ID))
            {
                WebProject.PageManager.PropagatePageFolders(cs.StoreInformation, cs.Page);
                _needPropagatePageFolders.Remove(cs.Page.ID);
            }
            WebPageKeywordsHelper.UpdateKeywords(cs.Page);
            // Data converting to true marks a newly added page. The page is marked dirty, and if
            // it is visible all pages of its project folder are marked dirty too.
            if (ConvertHelper.ToBoolean(cs.Data, false))
            {
                internalSetPageDirty(cs.Page, cs.StoreInformation, "Seite wurde neu hinzugefügt.", MenuCacheRelevance.AffectsMenuCache);
                // trigger rebuild of all page navigations if the page is visible, otherwise the page would not appear in the navigation until the nav is refreshed manually
                if (cs.Page.IsVisible)
                    SetAllProjectFolderPagesDirty(cs.Page.ProjectFolder, "Seite „" + cs.Page.ToShortLogInfo() + "“ wurde neu hinzu gefügt.");
            }
            // Font usage is updated for store and delete only when storeInformation is null or
            // asks for font usage checking.
            switch (cs.CheckMode)
            {
                case DependencyCheckMode.AfterStore:
                    if (cs.StoreInformation == null || cs.StoreInformation.SymlinkRelated.WantFontUsageChecking)
                    {
                        new PageFontUsageHandler(WebProject).HandleModified(cs.Page);
                        new WebFontsAfterItemStoreHandler(WebProject, cs.StoreInformation).CheckHandle();
                    }
                    break;
                case DependencyCheckMode.AfterDelete:
                    if (cs.StoreInformation == null || cs.StoreInformation.SymlinkRelated.WantFontUsageChecking)
                    {
                        new PageFontUsageHandler(WebProject).HandleDeleted(cs.Page);
                        new WebFontsAfterItemStoreHandler(WebProject, cs.StoreInformation).CheckHandle();
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns true only for a root project folder, meaning no parent and type ProjectFolder,
        /// after all pages of that folder were marked dirty. Callers treat true as "everything in
        /// the folder is already dirty". Otherwise the siblings are marked dirty through the
        /// parent's subtree, and false is returned.
        /// </summary>
        private bool setNavDirty(WebPage page, StoreInformation storeInformation, string reason)
        {
            clearMenuCache(MenuCacheRelevance.AffectsMenuCache, reason + " - setNavDirty() called on page „" + page.ToShortLogInfo() + "“.");
            if (page != null
                && page.IsParentEmpty
                && page.Type == PageType.ProjectFolder)
            {
                SetAllProjectFolderPagesDirty(page.ProjectFolder, reason + " - Seite „" + page.ToShortLogInfo() + "“ wurde NavDirty gesetzt und sie ist ein Projektordner.");
                return true;
            }
            // A page directly under a project folder marks the whole subtree of that folder dirty.
            if (page.WebProject.PageManager.IsAProjectFolderID(page.ParentPageID)
                || page.ParentPageID == page.ProjectFolderID)
            {
                WebProjectFolder projectFolder = page.WebProject.PageManager.GetProjectFolderByID(page.ParentPageID);
                SetSubtreeDirty(projectFolder, storeInformation, reason);
                return false;
            }
            else
            {
                // A page deeper down marks its parent page and the parent's whole subtree dirty,
                // which covers the page and its siblings.
                WebPage parentPage = page.ParentPage;
                internalSetPageDirty(parentPage, storeInformation, reason + " - Parent-Seite der Seite „" + page.ToShortLogInfo() + "“ muss dirty werden (setNavDirty).", MenuCacheRelevance.AffectsMenuCache);
                SetSubtreeDirty(parentPage, storeInformation, reason);
                return false;
            }
        }

        /// <summary>
        /// ID overload for callers that have only a row ID. It discards the result of the page
        /// overload.
        /// </summary>
        private void setNavDirty(int pageID, StoreInformation storeInformation, string reason)
        {
            WebPage page = WebProject.PageManager.GetPageByID(pageID);
            setNavDirty(page, storeInformation, reason);
        }

        /// <summary>
        /// Finds pages that refer to this page's object ID, either as their TargetUrl or as a whole
        /// word in one of their page items, and marks them dirty. Form and attribute references are
        /// not looked up here, because null sets are passed.
        /// </summary>
        private void setRefDirty(WebPage page, StoreInformation storeInformation, string reason)
        {
            clearMenuCache(MenuCacheRelevance.AffectsMenuCache, reason + " - setRefDirty() called on page „" + page.ToShortLogInfo() + "“.");
            List<string> checkList = new List<string> { (page.BuildObjectIDString()) };

            HashSet<int> pageIDs = new HashSet<int>();
            HashSet<int> pageItemIDs = new HashSet<int>();
            GetReferencesTo(checkList.ToArray(), pageIDs, pageItemIDs, null, null);
            foreach (int pageID in pageIDs)
            {
                internalSetPageDirty(pageID, PageDirtyOption.Unknown, storeInformation, reason + " - Referenz auf Seite „" + page.ToShortLogInfo() + "“ muss dirty werden.",
                    MenuCacheRelevance.AffectsMenuCache);
            }
        }

        /// <summary>
        /// Convenience overload that stores the build state at once (PageDirtyOption.Unknown).
        /// </summary>
        private void internalSetPageDirty(WebPage page, StoreInformation storeInformation, string reason, MenuCacheRelevance menuCacheRelevance)
        {
            internalSetPageDirty(page, PageDirtyOption.Unknown, storeInformation, reason, menuCacheRelevance);
        }

        /// <summary>
        /// Marks a page as needing rebuild. It is skipped when both output and preview states are
        /// already Changed. Enabled is off on this thread during the write so that dependency checks
        /// triggered by storing the build state do not recurse into this manager. It is restored in
        /// finally even if storing fails.
        /// </summary>
        private void internalSetPageDirty(WebPage? page, PageDirtyOption dirtyOption, StoreInformation storeInformation, string reason, MenuCacheRelevance menuCacheRelevance)
        {
            if (page != null && !EmptyHelper.IsNullOrEmpty(page))
            {
                // The menu cache is cleared even when the page is already Changed in both states
                // and nothing is written.
                clearMenuCache(menuCacheRelevance, reason + " - internalSetPageDirty() called on page „" + page.ToShortLogInfo() + "“.");
                if (page.OutputBuildState != PageBuildState.Changed
                    ||
                    page.PreviewBuildState != PageBuildState.Changed)
                {
                    // The previous value is restored, not plain false, so a nested call cannot
                    // switch Enabled back on while an outer write is still running.
                    bool wasSettingPageDirty = _isSettingPageDirty;
                    _isSettingPageDirty = true;
                    try
                    {
                        // DontStore changes the page object only, for a caller that stores it
                        // next. Any other option writes the build state to the database. Read-only
                        // mode logs but changes nothing.
                        if (dirtyOption == PageDirtyOption.DontStore)
                        {
                            LogCentral.Current["WebDep"].Info("[WebDep] Setze bei Seite „{0}“ den Build-Status auf „{1}“ wegen „{2}“.", page.ToShortLogInfo(), PageBuildState.Changed, reason);
                            // delaying for later storing, will be given to store in caller sub
                            if (WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
                            {
                                page.WebProject.PageManager.SetPageBuildState(page, PageBuildState.Changed, storeInformation);
                            }
                        }
                        else
                        {
                            LogCentral.Current["WebDep"].Info("[WebDep] Setze und speichere bei Seite „{0}“ den Build-Status auf „{1}“ wegen „{2}“.", page.ID, PageBuildState.Changed, reason);

                            if (WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
                            {
                                page.WebProject.PageManager.StorePageBuildState(page, PageBuildState.Changed, storeInformation);
                            }
                        }
                    }
                    finally
                    {
                        _isSettingPageDirty = wasSettingPageDirty;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the page by ID and refreshes its keywords. It is used for the article's current
        /// page and for the page it was moved away from.
        /// </summary>
        private void updateKeywords(int pageID)
        {
            WebPage page = WebProject.PageManager.GetPageByID(pageID);
            WebPageKeywordsHelper.UpdateKeywords(page);
        }

        // ReSharper disable once UnusedParameter.Local
        public void CheckDependenciesPosition(WebPage item, DependencyCheckMode checkMode, StoreInformation storeInformation)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            // A position change of a page gets the same full page dependency check, with no data.
            CheckDependencies(item, checkMode, storeInformation, null);
        }

        #region ArticleManager

        /// <summary>
        /// BeforeStore runs synchronously and returns early: it marks the page dirty, records a
        /// move to another page and a copy of the old values, and notifies symlink propagation. All
        /// other modes queue one work item at the lowest priority.
        /// </summary>
        private void checkDependencies(WebArticle item, DependencyCheckMode checkMode, StoreInformation storeInformation, Cancelable cancelable = null)
        {
            if (Enabled)
            {
                if (checkMode == DependencyCheckMode.BeforeStore)
                {
                    setArticleDirty(item, storeInformation, "Artikel „" + item.ToShortLogInfo() + "“ wird gleich gespeichert.");
                    WebArticle storedItem = WebProject.ArticleManager.GetArticleByID(item.ID);
                    if (storedItem != null)
                    {
                        // When the article moves, the old page loses it, so that page is marked
                        // dirty too and remembered for a keyword update.
                        if (storedItem.PageID != item.PageID)
                        {
                            lock (_articleMovedOldPageID)
                            {
                                _articleMovedOldPageID[item.ID] = storedItem.PageID;
                            }
                            internalSetPageDirty(storedItem.PageID, PageDirtyOption.Unknown, storeInformation, "Artikel „" + item.ToShortLogInfo() + "“ der Seite wird gleich gespeichert.",
                                MenuCacheRelevance.DoesNotAffectMenuCache);
                        }
                        lock (_articleOldArticleValues)
                        {
                            _articleOldArticleValues[item.ID] = (StringObjectDictionary)storedItem.Values.Clone();
                        }
                    }
                    item.WebProject.SymlinkArticlePropagationManager.NotifyArticleChanged(
                        storeInformation, item, ArticleSymlinkNotifyMode.BeforeStore, SymlinkWhatChanged.Full);
                    return;
                }

                // The symlink flags are read now, on the calling thread, and the work item uses
                // these values.
                bool isNormalArticle = !item.IsSymlink;
                bool isSymlinkTarget = item.IsTarget;
                ThreadPoolManager.Instance.QueueWorkItem("Checking dependencies after article store.",
                    parameters =>
                    {
                        UpdateKeywordsThreadQueueWorkItemCallbackParameters p = (UpdateKeywordsThreadQueueWorkItemCallbackParameters)parameters;
                        WebDatabaseCacheRefresher.CheckRefresh(storeInformation, WebProject);
                        // Keywords are refreshed for the page ID recorded when the item was
                        // queued, and also for the former page if the article was moved.
                        updateKeywords(p.PageID);
                        lock (_articleMovedOldPageID)
                        {
                            if (_articleMovedOldPageID.TryGetValue(p.ArticleID, out int oldPageID))
                            {
                                updateKeywords(oldPageID);
                                _articleMovedOldPageID.Remove(p.ArticleID);
                            }
                        }
                        switch (checkMode)
                        {
                            case DependencyCheckMode.BeforeDelete:
                                item.WebProject.SymlinkArticlePropagationManager.NotifyArticleChanged(
                                    storeInformation, item, ArticleSymlinkNotifyMode.BeforeDelete, SymlinkWhatChanged.Full);
                                break;
                            case DependencyCheckMode.AfterDelete:
                                item.WebProject.SymlinkArticlePropagationManager.NotifyArticleChanged(
                                    storeInformation, item, ArticleSymlinkNotifyMode.AfterDelete, SymlinkWhatChanged.Full);
                                // Referenced images are deleted only for normal articles or
                                // symlink targets, not for plain symlinks.
                                if (isNormalArticle || isSymlinkTarget)
                                {
                                    ImageAssetDeletionHelper.DeleteReferedImages(WebProject, p.ArticleID, item.Values, isSymlinkTarget, cancelable);
                                }
                                _usedColorsStorage.RemoveColors(item);
                                if (storeInformation == null || storeInformation.SymlinkRelated.WantFontUsageChecking)
                                {
                                    new ArticleFontUsageHandler(WebProject).HandleDeleted(item);
                                    new WebFontsAfterItemStoreHandler(WebProject, storeInformation).CheckHandle();
                                }
                                break;
                            case DependencyCheckMode.AfterStore:
                                item.WebProject.SymlinkArticlePropagationManager.NotifyArticleChanged(
                                    storeInformation, item, ArticleSymlinkNotifyMode.AfterStore, SymlinkWhatChanged.Full);
                                // The old-values copy is taken out under the lock, so a second
                                // AfterStore for the same article finds nothing and skips the
                                // delta image deletion.
                                StringObjectDictionary oldValues;
                                lock (_articleOldArticleValues)
                                {
                                    if (_articleOldArticleValues.TryGetValue(p.ArticleID, out oldValues))
                                    {
                                        _articleOldArticleValues.Remove(p.ArticleID);
                                    }
                                }
                                if (oldValues != null && (isNormalArticle || isSymlinkTarget))
                                {
                                    ImageAssetDeletionHelper.DeleteReferedDeltaImages(WebProject, p.ArticleID, oldValues, item.Values, isSymlinkTarget, cancelable);
                                }
                                if (storeInformation == null || storeInformation.SymlinkRelated.WantProjectColorCollecting)
                                {
                                    _usedColorsStorage.SetColors(item);
                                }
                                if (storeInformation == null || storeInformation.SymlinkRelated.WantFontUsageChecking)
                                {
                                    new ArticleFontUsageHandler(WebProject).HandleModified(item);
                                    new WebFontsAfterItemStoreHandler(WebProject, storeInformation).CheckHandle();
                                }

                                // Articles whose style is listed in this article's style's
                                // DepdendentWidgets, within the same project folder (ID 0 when the
                                // page is missing), get their pages marked dirty. pageIDs starts
                                // with the article's own page, so each page is marked at most
                                // once.
                                WebArticle article = WebProject.ArticleManager.GetArticleByID(p.ArticleID);
                                WebArticleStyle style = article?.GetStyle();
                                if (style != null)
                                {
                                    HashSet<int> pageIDs = new HashSet<int> { article.PageID };
                                    style.DepdendentWidgets.ForEach(styleName =>
                                        WebProject.ArticleManager.GetArticlesByArticleStyleName(article.Page?.ProjectFolderID ?? 0, styleName).ForEach(a =>
                                        {
                                            int pageID = a.PageID;
                                            if (pageIDs.Add(pageID))
                                            {
                                                SetPageDirty(a.Page, storeInformation,
                                                    $"Article # {p.ArticleID} (style „{style.Name}“) got dirty and " +
                                                    $"page # {pageID} contains an article with a dependent article style „{styleName}“ " +
                                                    "and therefore must be marked as dirty, too.",
                                                    MenuCacheRelevance.DoesNotAffectMenuCache);
                                            }
                                        }));
                                }
                                break;
                        }
                    }, new UpdateKeywordsThreadQueueWorkItemCallbackParameters
                    {
                        ArticleID = item.ID,
                        PageID = item.PageID
                    }, ThreadQueueWorkItemPriority.Lowest);
            }
        }

        /// <summary>
        /// A BeforeStore order change marks the article's page dirty. AfterStore notifies symlink
        /// propagation with OrderPositionOnly. Other modes do nothing.
        /// </summary>
        public void CheckDependenciesPosition(WebArticle item, DependencyCheckMode checkMode, StoreInformation storeInformation)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            if (Enabled)
            {
                switch (checkMode)
                {
                    case DependencyCheckMode.BeforeStore:
                        setArticleDirty(item, storeInformation, "Reihenfolge von Artikel „" + item.ToShortLogInfo() + "“ wird gleich geändert.");
                        break;
                    case DependencyCheckMode.AfterStore:
                        item.WebProject.SymlinkArticlePropagationManager.NotifyArticleChanged(
                            storeInformation,
                            item, ArticleSymlinkNotifyMode.AfterStore, SymlinkWhatChanged.OrderPositionOnly);
                        break;
                }
            }
        }

        public void CheckDependencies(WebArticle item, DependencyCheckMode checkMode, StoreInformation storeInformation)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            // Before a delete, the page is marked dirty without checking Enabled. This runs ahead
            // of the Enabled-gated private check.
            if (checkMode == DependencyCheckMode.BeforeDelete)
            {
                setArticleDirty(item, storeInformation, "Artikel „" + item.ToShortLogInfo() + "“ wird gleich gelöscht.");
            }
            checkDependencies(item, checkMode, storeInformation, null);
            // After a store, the article's page is marked dirty and stored, and its modification
            // date is set to now.
            if (checkMode == DependencyCheckMode.AfterStore)
            {
                internalSetPageDirty(item.PageID, PageDirtyOption.Unknown, storeInformation, "Artikel „" + item.ToShortLogInfo() + "“ wurde auf der Seite gelöscht.",
                    MenuCacheRelevance.DoesNotAffectMenuCache);
                item.Page?.StoreModifyDate(DateTime.Now);
            }
        }

        /// <summary>
        /// Same active-range update as for pages, applied to the [PageItem] table. Each flipped row
        /// marks the page of that article dirty through setArticleDirty.
        /// </summary>
        public void UpdateArticlesActiveState(StoreInformation storeInformation)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            DataTable? dataTable = WebProject.DataQuerier?.ExecuteTable(
                $@"SELECT *
                FROM [PageItem] 
                WHERE ([ActiveBegin] IS NOT NULL AND [ActiveBegin]>@D1)
                OR ([ActiveEnd] IS NOT NULL AND [ActiveEnd]>@D2)", WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@D1", new DateTime(1900,1,1)),
                    WebProject.DataQuerier.CreateParameter("@D2", new DateTime(1900,1,1))),
                new DataCacheInformation("PageItem"));
            if (dataTable != null)
            {
                int totalProcessed = 0;
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    totalProcessed++;
                    ((IProgressLogTarget)RenderGui)?.SetCompleteProgressText(string.Format(Resources.Str_WebDependencyManager_ProcessingPageItem, totalProcessed, dataRow["Name"]));
                    DBHelper.ReadField(out DateTime activeBegin, dataRow["ActiveBegin"]);
                    DBHelper.ReadField(out DateTime activeEnd, dataRow["ActiveEnd"]);
                    if (DateTimeHelper.IsDateValid(activeBegin) || DateTimeHelper.IsDateValid(activeEnd))
                    {
                        bool currentActive = false;
                        DBHelper.ReadField(out currentActive, dataRow["Active"]);

                        // The Active column is written only when the computed state differs from
                        // the stored one.
                        if (WebHelper.IsActive(true, activeBegin, activeEnd))
                        {
                            if (!currentActive)
                            {
                                DBHelper.ReadField(out int id, dataRow["ID"]);
                                WebProject.DataQuerier?.ExecuteNonQuery(
                                    "UPDATE [PageItem] SET [Active]=$(true) WHERE [ID]=@ID",
                                    WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", id)),
                                    new DataCacheInformation("PageItem"));
                                setArticleDirty(id, storeInformation, "Aktiv/inaktiv wurde geändert.");
                            }
                        }
                        else if (currentActive)
                        {
                            DBHelper.ReadField(out int id, dataRow["ID"]);
                            WebProject.DataQuerier?.ExecuteNonQuery(
                                "UPDATE [PageItem] SET [Active]=$(false) WHERE [ID]=@ID",
                                WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", id)),
                                new DataCacheInformation("PageItem"));
                            setArticleDirty(id, storeInformation, "Aktiv/inaktiv wurde geändert.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the page that holds the article dirty without touching the menu cache. An empty
        /// article is ignored.
        /// </summary>
        private void setArticleDirty(WebArticle item, StoreInformation storeInformation, string reason)
        {
            if (!EmptyHelper.IsNullOrEmpty(item))
            {
                internalSetPageDirty(item.PageID, PageDirtyOption.Unknown, storeInformation, reason,
                    MenuCacheRelevance.DoesNotAffectMenuCache);
            }
        }

        /// <summary>
        /// ID 0 is skipped. Otherwise the article is loaded, and a missing article is ignored by
        /// the overload.
        /// </summary>
        private void setArticleDirty(int itemID, StoreInformation storeInformation, string reason)
        {
            if (itemID != 0)
            {
                WebArticle article = WebProject.ArticleManager.GetArticleByID(itemID);
                setArticleDirty(article, storeInformation, reason);
            }
        }

        #endregion

        #region ContainerManager

        /// <summary>
        /// Handles containers by mode. Each mode first notifies container symlink propagation, then
        /// updates images, colors and font usage, or marks a page dirty when the container moves.
        /// Nothing happens while Enabled is off or the item is empty.
        /// </summary>
        public void CheckDependencies(WebContainer item,
            DependencyCheckMode checkMode, StoreInformation storeInformation, Cancelable cancelable = null)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            if (Enabled && !EmptyHelper.IsNullOrEmpty(item))
            {
                switch (checkMode)
                {
                    case DependencyCheckMode.BeforeDelete:
                        item.WebProject.SymlinkContainerPropagationManager.NotifyContainerChanged(
                            storeInformation, item, ContainerSymlinkNotifyMode.BeforeDelete, SymlinkWhatChanged.Full);
                        break;
                    case DependencyCheckMode.AfterDelete:
                        item.WebProject.SymlinkContainerPropagationManager.NotifyContainerChanged(
                            storeInformation,
                            item, ContainerSymlinkNotifyMode.AfterDelete, SymlinkWhatChanged.Full);
                        // wasSymlink is true for a container that is not a symlink, and isSymlink
                        // holds IsTarget. Images are deleted when either is true, with -1 passed
                        // in place of an article ID.
                        bool wasSymlink = !item.IsSymlink;
                        bool isSymlink = item.IsTarget;
                        if (wasSymlink || isSymlink)
                        {
                            ImageAssetDeletionHelper.DeleteReferedImages(WebProject, -1, item.Values, isSymlink, cancelable);
                        }
                        _usedColorsStorage.RemoveColors(item);
                        if (storeInformation == null || storeInformation.SymlinkRelated.WantFontUsageChecking)
                        {
                            new ContainerFontUsageHandler(WebProject).HandleDeleted(item);
                        }
                        break;
                    case DependencyCheckMode.AfterStore:
                        item.WebProject.SymlinkContainerPropagationManager.NotifyContainerChanged(
                            storeInformation,
                            item, ContainerSymlinkNotifyMode.AfterStore, SymlinkWhatChanged.Full);
                        if (storeInformation == null || storeInformation.SymlinkRelated.WantProjectColorCollecting)
                        {
                            _usedColorsStorage.SetColors(item);
                        }
                        if (storeInformation == null || storeInformation.SymlinkRelated.WantFontUsageChecking)
                        {
                            new ContainerFontUsageHandler(WebProject).HandleModified(item);
                        }
                        break;
                    case DependencyCheckMode.BeforeStore:
                        item.WebProject.SymlinkContainerPropagationManager.NotifyContainerChanged(
                            storeInformation,
                            item, ContainerSymlinkNotifyMode.BeforeStore, SymlinkWhatChanged.Full);

                        // When the stored container belongs to another page, the page in
                        // item.PageID is marked dirty.
                        WebContainer storedItem = WebProject.ContainerManager.GetContainerByID(item.ID);
                        if (storedItem != null && storedItem.PageID != item.PageID)
                        {
                            internalSetPageDirty(item.PageID, PageDirtyOption.Unknown, storeInformation, "Container „" + item.ToShortLogInfo() + "“ der Seite wird gleich gespeichert.",
                                MenuCacheRelevance.DoesNotAffectMenuCache);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// A BeforeStore order change marks the container's page dirty. AfterStore notifies symlink
        /// propagation with OrderPositionOnly.
        /// </summary>
        public void CheckDependenciesPosition(WebContainer item, DependencyCheckMode checkMode,
            StoreInformation storeInformation)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            if (Enabled && !EmptyHelper.IsNullOrEmpty(item))
            {
                switch (checkMode)
                {
                    case DependencyCheckMode.BeforeStore:
                        internalSetPageDirty(item.PageID, PageDirtyOption.Unknown, storeInformation, "Container-OrderPosition „" + item.ToShortLogInfo() + "“ der Seite wird gleich gespeichert.",
                            MenuCacheRelevance.DoesNotAffectMenuCache);
                        break;
                    case DependencyCheckMode.AfterStore:
                        item.WebProject.SymlinkContainerPropagationManager.NotifyContainerChanged(
                            storeInformation,
                            item, ContainerSymlinkNotifyMode.AfterStore, SymlinkWhatChanged.OrderPositionOnly);
                        break;
                }
            }
        }

        #endregion

        #region ParagraphManager

        /// <summary>
        /// Same flow as for containers, using the paragraph propagation manager and paragraph font
        /// usage. After a font usage update, WebFontsAfterItemStoreHandler also runs. No images are
        /// deleted for paragraphs.
        /// </summary>
        public void CheckDependencies(WebParagraph item, DependencyCheckMode checkMode,
            StoreInformation storeInformation)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            if (Enabled && !EmptyHelper.IsNullOrEmpty(item))
            {
                switch (checkMode)
                {
                    case DependencyCheckMode.BeforeDelete:
                        item.WebProject.SymlinkParagraphPropagationManager.NotifyParagraphChanged(
                            storeInformation, item, ParagraphSymlinkNotifyMode.BeforeDelete, SymlinkWhatChanged.Full);
                        break;
                    case DependencyCheckMode.AfterDelete:
                        item.WebProject.SymlinkParagraphPropagationManager.NotifyParagraphChanged(
                            storeInformation,
                            item, ParagraphSymlinkNotifyMode.AfterDelete, SymlinkWhatChanged.Full);
                        _usedColorsStorage.RemoveColors(item);
                        if (storeInformation == null || storeInformation.SymlinkRelated.WantFontUsageChecking)
                        {
                            new ParagraphFontUsageHandler(WebProject).HandleDeleted(item);
                            new WebFontsAfterItemStoreHandler(WebProject, storeInformation).CheckHandle();
                        }
                        break;
                    case DependencyCheckMode.AfterStore:
                        item.WebProject.SymlinkParagraphPropagationManager.NotifyParagraphChanged(
                            storeInformation, item, ParagraphSymlinkNotifyMode.AfterStore, SymlinkWhatChanged.Full);
                        if (storeInformation == null || storeInformation.SymlinkRelated.WantProjectColorCollecting)
                        {
                            _usedColorsStorage.SetColors(item);
                        }
                        if (storeInformation == null || storeInformation.SymlinkRelated.WantFontUsageChecking)
                        {
                            new ParagraphFontUsageHandler(WebProject).HandleModified(item);
                            new WebFontsAfterItemStoreHandler(WebProject, storeInformation).CheckHandle();
                        }
                        break;
                    case DependencyCheckMode.BeforeStore:
                        item.WebProject.SymlinkParagraphPropagationManager.NotifyParagraphChanged(
                            storeInformation,
                            item, ParagraphSymlinkNotifyMode.BeforeStore, SymlinkWhatChanged.Full);

                        // A paragraph moved to another page marks the page in item.PageID dirty.
                        WebParagraph storedItem = WebProject.ParagraphManager.GetParagraphByID(item.ID);
                        if (storedItem != null && storedItem.PageID != item.PageID)
                        {
                            internalSetPageDirty(item.PageID, PageDirtyOption.Unknown, storeInformation, "Paragraph „" + item.ToShortLogInfo() + "“ der Seite wird gleich gespeichert.",
                                MenuCacheRelevance.DoesNotAffectMenuCache);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Order changes of a paragraph: BeforeStore marks its page dirty, and AfterStore notifies
        /// symlink propagation with OrderPositionOnly.
        /// </summary>
        public void CheckDependenciesPosition(WebParagraph item, DependencyCheckMode checkMode, StoreInformation storeInformation)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            if (Enabled && !EmptyHelper.IsNullOrEmpty(item))
            {
                switch (checkMode)
                {
                    case DependencyCheckMode.BeforeStore:
                        internalSetPageDirty(item.PageID, PageDirtyOption.Unknown, storeInformation, "Paragraph-OrderPosition „" + item.ToShortLogInfo() + "“ der Seite wird gleich gespeichert.",
                            MenuCacheRelevance.DoesNotAffectMenuCache);
                        break;
                    case DependencyCheckMode.AfterStore:
                        item.WebProject.SymlinkParagraphPropagationManager.NotifyParagraphChanged(
                            storeInformation,
                            item, ParagraphSymlinkNotifyMode.AfterStore, SymlinkWhatChanged.OrderPositionOnly);
                        break;
                }
            }
        }

        #endregion

        #region ParagraphColumnManager

        /// <summary>
        /// Same flow as for paragraphs, using the paragraph column propagation manager and
        /// paragraph column font usage handler.
        /// </summary>
        public void CheckDependencies(WebParagraphColumn item, DependencyCheckMode checkMode,
            StoreInformation storeInformation)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            if (Enabled && !EmptyHelper.IsNullOrEmpty(item))
            {
                switch (checkMode)
                {
                    case DependencyCheckMode.BeforeDelete:
                        item.WebProject.SymlinkParagraphColumnPropagationManager.
                            NotifyParagraphColumnChanged(
                            storeInformation, item, ParagraphColumnSymlinkNotifyMode.BeforeDelete,
                                SymlinkWhatChanged.Full);
                        break;
                    case DependencyCheckMode.AfterDelete:
                        item.WebProject.SymlinkParagraphColumnPropagationManager.
                            NotifyParagraphColumnChanged(
                                storeInformation,
                            item, ParagraphColumnSymlinkNotifyMode.AfterDelete, SymlinkWhatChanged.Full);
                        _usedColorsStorage.RemoveColors(item);
                        if (storeInformation == null || storeInformation.SymlinkRelated.WantFontUsageChecking)
                        {
                            new ParagraphColumnFontUsageHandler(WebProject).HandleDeleted(item);
                            new WebFontsAfterItemStoreHandler(WebProject, storeInformation).CheckHandle();
                        }
                        break;
                    case DependencyCheckMode.AfterStore:
                        item.WebProject.SymlinkParagraphColumnPropagationManager.
                            NotifyParagraphColumnChanged(
                                storeInformation,
                                item, ParagraphColumnSymlinkNotifyMode.AfterStore, SymlinkWhatChanged.Full);
                        if (storeInformation == null || storeInformation.SymlinkRelated.WantProjectColorCollecting)
                        {
                            _usedColorsStorage.SetColors(item);
                        }
                        if (storeInformation == null || storeInformation.SymlinkRelated.WantFontUsageChecking)
                        {
                            new ParagraphColumnFontUsageHandler(WebProject).HandleModified(item);
                            new WebFontsAfterItemStoreHandler(WebProject, storeInformation).CheckHandle();
                        }
                        break;
                    case DependencyCheckMode.BeforeStore:
                        item.WebProject.SymlinkParagraphColumnPropagationManager.
                            NotifyParagraphColumnChanged(
                            storeInformation,
                            item, ParagraphColumnSymlinkNotifyMode.BeforeStore, SymlinkWhatChanged.Full);

                        // A paragraph column moved to another page marks the page in item.PageID
                        // dirty.
                        WebParagraphColumn storedItem = WebProject.ParagraphColumnManager.GetParagraphColumnByID(item.ID);
                        if (storedItem != null && storedItem.PageID != item.PageID)
                        {
                            internalSetPageDirty(item.PageID, PageDirtyOption.Unknown, storeInformation, "Paragraph-Column „" + item.ToShortLogInfo() + "“ der Seite wird gleich gespeichert.",
                                MenuCacheRelevance.DoesNotAffectMenuCache);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Order changes of a paragraph column: BeforeStore marks its page dirty, and AfterStore
        /// notifies symlink propagation with OrderPositionOnly.
        /// </summary>
        public void CheckDependenciesPosition(WebParagraphColumn item, DependencyCheckMode checkMode,
            StoreInformation storeInformation)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            if (Enabled && !EmptyHelper.IsNullOrEmpty(item))
            {
                switch (checkMode)
                {
                    case DependencyCheckMode.BeforeStore:
                        internalSetPageDirty(item.PageID, PageDirtyOption.Unknown, storeInformation, "Paragraph-Column-OrderPosition „" + item.ToShortLogInfo() + "“ der Seite wird gleich gespeichert.",
                            MenuCacheRelevance.DoesNotAffectMenuCache);
                        break;
                    case DependencyCheckMode.AfterStore:
                        item.WebProject.SymlinkParagraphColumnPropagationManager.NotifyParagraphColumnChanged(
                            storeInformation,
                            item, ParagraphColumnSymlinkNotifyMode.AfterStore, SymlinkWhatChanged.OrderPositionOnly);
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets BuildState and PreviewBuildState to Changed for all pages with this ProjectFolderID
        /// and leaves PreviewDelayedBuildState alone. An empty folder falls back to
        /// SetAllPagesDirty for the whole project.
        /// </summary>
        private void SetAllProjectFolderPagesDirty(WebProjectFolder projectFolder, string reason)
        {
            if (EmptyHelper.IsNullOrEmpty(projectFolder))
            {
                SetAllPagesDirty(reason, PageSetDirtyMode.All);
                return;
            }
            clearMenuCache(MenuCacheRelevance.AffectsMenuCache, reason + " - setAllProjectFolderPagesDirty() called on project folder „" + projectFolder.ToShortLogInfo() + "“.");
            WebProject.DataQuerier?.ExecuteNonQuery(
                $@"UPDATE [Page] 
                        SET [BuildState]={(int)PageBuildState.Changed}, [PreviewBuildState]={(int)PageBuildState.Changed}
                        WHERE [ProjectFolderID]={projectFolder.ID}",
                new DataCacheInformation("Page"));
            WebProject.ModifyDate = DateTime.Now;
            WebProject.BuildStateModified = true;
            projectFolder.BuildStateModified = true;
            LogCentral.Current["WebDep"].Info("[WebDep] Setze und speichere bei allen Seiten im Projektordner „{0}“ den Build-Status auf „{1}“ wegen „{2}“.", projectFolder.ID, PageBuildState.Changed, reason);
        }

        /// <summary>
        /// newPrefix must equal the folder's current ObjectID, or an exception is thrown. The only
        /// caller passes pf.ObjectID, so that holds there. When the prefix changed, each descendant
        /// page except the folder itself is reloaded and stored again.
        /// </summary>
        private void PropagateProjectFolderPrefix(WebProjectFolder pf, string oldPrefix, string newPrefix, StoreInformation storeInformation)
        {
            if (pf.ObjectID != newPrefix)
            {
                throw new ZpRuntimeBusinessLogicException($"Project folder „{pf}“ with object ID „{pf.ObjectID}“ should have object ID „{newPrefix}“.");
            }
            if (oldPrefix != newPrefix)
            {
                IntCollection pageIDs = WebProject.PageManager.GetAllChildPageIDsDeep(pf.ID, PageActiveMode.All, PageDirtyMode.All, storeInformation);
                if (pageIDs != null)
                {
                    foreach (int pageID in pageIDs)
                    {
                        if (pageID != pf.ID)
                        {
                            WebPage? p = WebProject.PageManager.GetPageByID(pageID);
                            p?.Store(storeInformation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only pages of this folder that have no template of their own depend on the folder
        /// template, so only they are set to Changed. Their PreviewDelayedBuildState is not
        /// touched.
        /// </summary>
        private void PropagateProjectFolderTemplate(WebProjectFolder pf)
        {
            WebProject.DataQuerier?.ExecuteNonQuery(
                $@"UPDATE [Page] 
                    SET [BuildState]={(int)PageBuildState.Changed}, [PreviewBuildState]={(int)PageBuildState.Changed}
                    WHERE ([Template] IS NULL OR [Template]='')
                    AND [ProjectFolderID]={pf.ID}",
                    new DataCacheInformation("Page"));
        }

        /// <summary>
        /// Routes project folder changes to the before-update or after-update handling. Nothing
        /// happens while Enabled is off or the folder is empty.
        /// </summary>
        public void CheckDependencies(WebProjectFolder item, DependencyCheckMode checkMode, StoreInformation storeInformation)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            if (Enabled && !EmptyHelper.IsNullOrEmpty(item))
            {
                bool isBeforeStoreOrBeforeDelete = checkMode == DependencyCheckMode.BeforeStore || checkMode == DependencyCheckMode.BeforeDelete;
                if (isBeforeStoreOrBeforeDelete)
                {
                    checkDependenciesBeforeUpdate(item, checkMode, storeInformation);
                }
                else
                {
                    checkDependenciesAfterUpdate(item, storeInformation, checkMode);
                }
            }
        }

        private void checkDependenciesBeforeUpdate(WebProjectFolder projectFolder, DependencyCheckMode checkMode,
            StoreInformation storeInformation)
        {
            WebProjectFolder storedProjectFolder = WebProject.PageManager.GetProjectFolderByID(projectFolder.ID);

            // A folder with no stored version makes the before phase throw, with the folder ID in
            // the message.
            if (EmptyHelper.IsNullOrEmpty(storedProjectFolder))
            {
                throw new ApplicationException(string.Format(
                    Resources.Str_WebDependencyManager_PageWasDeletedByAnotherUser, projectFolder.ID));
            }

            // The folder first goes through the normal page comparison. Its old ObjectID and
            // TemplateFile are then remembered for the after phase.
            checkDependenciesBeforeUpdate((WebPage)projectFolder, checkMode, storeInformation);
            _projectFolderObjectIDs[projectFolder.ID] = storedProjectFolder?.ObjectID;
            _projectFolderTemplateFiles[projectFolder.ID] = storedProjectFolder?.TemplateFile;
        }

        private void checkDependenciesAfterUpdate(WebProjectFolder projectFolder, StoreInformation storeInformation, DependencyCheckMode checkMode)
        {
            // The page after-update runs with null data, so the folder is not treated as newly
            // added.
            WebPage p = projectFolder;
            checkDependenciesAfterUpdate(p, null, storeInformation, checkMode);
            if (_projectFolderObjectIDs.TryGetValue(projectFolder.ID, out string oldObjectID))
            {
                PropagateProjectFolderPrefix(projectFolder, oldObjectID, projectFolder.ObjectID, storeInformation);
            }
            // A template change is applied only when a stored value was recorded and differs from
            // the new TemplateFile.
            if (_projectFolderTemplateFiles.TryGetValue(projectFolder.ID, out string oldTemplateFile)
                && oldTemplateFile != projectFolder.TemplateFile)
            {
                PropagateProjectFolderTemplate(projectFolder);
            }
        }

        // ReSharper disable once UnusedParameter.Local
        public void CheckDependenciesPosition(WebProjectFolder item, DependencyCheckMode checkMode,
            StoreInformation storeInformation)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            // A position change of a project folder gets the same handling as a full change.
            CheckDependencies(item, checkMode, storeInformation);
        }

        #region Asset

        /// <summary>
        /// Dispatches on the runtime type: image assets first, then file assets. Any other type,
        /// and also a null item, throws ZpRuntimeBusinessLogicException.
        /// </summary>
        public void CheckDependencies(WebAsset item, DependencyCheckMode checkMode, StoreInformation storeInformation)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            WebImageAsset webImageAsset = item as WebImageAsset;
            WebFileAsset webFileAsset;
            if (webImageAsset != null)
            {
                CheckDependencies(webImageAsset, checkMode, storeInformation);
            }
            else
            {
                webFileAsset = item as WebFileAsset;
                if (webFileAsset != null)
                {
                    CheckDependencies(webFileAsset, checkMode, storeInformation);
                }
                else
                {
                    throw new ZpRuntimeBusinessLogicException($"Asset is of unexpected type „{item}“.");
                }
            }
        }

        /// <summary>
        /// Keeps a file asset's published copy in step with the asset. BeforeDelete removes it, and
        /// AfterDelete has nothing to do here.
        /// </summary>
        public void CheckDependencies(WebFileAsset item, DependencyCheckMode checkMode, StoreInformation storeInformation)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            if (Enabled && !EmptyHelper.IsNullOrEmpty(item))
            {
                using (RenderFileOperationManager rfom = new RenderFileOperationManager(WebProject, storeInformation))
                {
                    if (checkMode == DependencyCheckMode.BeforeDelete)
                    {
                        rfom.AddTodoJobDeleteFileAsset(item);
                    }
                    else
                    {
                        if (checkMode == DependencyCheckMode.BeforeStore)
                        {
                            // Object ID propagation is forced for assets. The old file is queued
                            // for deletion when the output file name or alternative folder differs
                            // case-insensitively. Pages that use the stored category are marked
                            // dirty.
                            WebFileAsset storedItem = WebProject.AssetManager.GetFileAssetByID(item.ID);
                            if (storedItem != null)
                            {
                                PropagateObjectID(storedItem.BuildObjectIDString(), item.BuildObjectIDString(), true, storeInformation);
                                if (!item.IntelliVisualOutputFileName.EqualsNoCase(storedItem.IntelliVisualOutputFileName)
                                    || !(item.AlternativeVirtualRelativeOutputFolder ?? string.Empty).EqualsNoCase(storedItem.AlternativeVirtualRelativeOutputFolder ?? string.Empty))
                                {
                                    rfom.AddTodoJobDeleteFileAsset(storedItem);
                                }
                                markPagesWithAssetCategoryDirty(storedItem.Category, storeInformation);
                            }
                        }
                        // The file is copied in BeforeStore, and in AfterStore only for an asset
                        // that was empty before. A changed folder or category first queues
                        // deletion of the old copy.
                        if (checkMode == DependencyCheckMode.BeforeStore
                            || checkMode == DependencyCheckMode.AfterStore && item.WasEmpty
                            )
                        {
                            WebFileAsset storedItem = WebProject.AssetManager.GetFileAssetByID(item.ID);
                            string oldVirtualRelativeOutputFolder = (storedItem?.AlternativeVirtualRelativeOutputFolder ?? string.Empty);
                            string newVirtualRelativeOutputFolder = (item.AlternativeVirtualRelativeOutputFolder ?? string.Empty);
                            if (storedItem != null)
                            {
                                if (!oldVirtualRelativeOutputFolder.EqualsNoCase(newVirtualRelativeOutputFolder)
                                    || storedItem.CategoryID != item.CategoryID)
                                {
                                    rfom.AddTodoJobDeleteFileAsset(storedItem);
                                }
                            }
                            rfom.AddTodoJobCopyFileAsset(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// check dependencries for an specified asset
        /// </summary>
        /// <param name="item">asset for which dependencies must be checked</param>
        /// <param name="checkMode">check mode</param>
        /// <param name="cancelable">allows canceling the process</param>
        public void CheckDependencies(WebImageAsset item, DependencyCheckMode checkMode, StoreInformation storeInformation, Cancelable cancelable = null)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            if (Enabled && !EmptyHelper.IsNullOrEmpty(item))
            {
                using (RenderFileOperationManager rfom = new RenderFileOperationManager(WebProject, storeInformation))
                {
                    if (checkMode == DependencyCheckMode.BeforeDelete)
                    {
                        rfom.AddTodoJobDeleteImageAsset(item);
                    }
                    else
                    {
                        bool wantCheck = true;
                        switch (checkMode)
                        {
                            case DependencyCheckMode.BeforeStore:
                                WebImageAsset storedItem = WebProject.AssetManager.GetImageAssetByID(item.ID);
                                if (storedItem != null)
                                {
                                    // This check runs before the stored asset is compared further,
                                    // so AfterStore knows whether changed texts must reach the
                                    // articles that use the image.
                                    checkPropagateImageAssetAltTextAndDescriptionBeforeStore(storedItem, item);
                                    PropagateObjectID(storedItem.BuildObjectIDString(), item.BuildObjectIDString(), true, storeInformation);
                                    string oldName = storedItem.GetVisualOutputFileNameWithoutPrefix(ImageFileVersion.ContentCopy);
                                    string newName = item.GetVisualOutputFileNameWithoutPrefix(ImageFileVersion.ContentCopy);
                                    if (oldName != newName)
                                    {
                                        rfom.AddTodoJobDeleteImageAsset(storedItem);
                                        wantCheck = false;
                                        _wantCopyImageAssets.Add(item.ID);
                                    }
                                    // Pages that use the stored category are marked dirty on every
                                    // BeforeStore of an existing asset.
                                    markPagesWithAssetCategoryDirty(storedItem.Category, storeInformation);
                                }
                                break;
                            case DependencyCheckMode.AfterStore:
                                checkPropagateImageAssetAltTextAndDescriptionAfterStore(item, cancelable);
                                break;
                        }
                        if (wantCheck)
                        {
                            // In AfterStore, the copy is made for an asset that was empty before
                            // or whose copy was postponed by a rename.
                            if (checkMode == DependencyCheckMode.BeforeStore
                                || (checkMode == DependencyCheckMode.AfterStore && (item.WasEmpty || _wantCopyImageAssets.Contains(item.ID)))
                                )
                            {
                                rfom.AddTodoJobCopyImageAsset(item);
                                _wantCopyImageAssets.Remove(item.ID);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records the asset when its dynamic descriptions or alt texts differ from the stored
        /// ones, and clears the record when they match. Nothing happens if either asset is null.
        /// </summary>
        private void checkPropagateImageAssetAltTextAndDescriptionBeforeStore(WebImageAsset storedAsset,
            WebImageAsset newAsset)
        {
            if (storedAsset == null || newAsset == null)
            {
                return;
            }
            if (!storedAsset.GetAllDynamicDescriptions().IsSame(newAsset.GetAllDynamicDescriptions())
                || !storedAsset.GetAllDynamicAltTexts().IsSame(newAsset.GetAllDynamicAltTexts()))
            {
                _imageAssetPropagateTextsNeeds.Add(storedAsset.ID);
            }
            else
            {
                _imageAssetPropagateTextsNeeds.Remove(storedAsset.ID);
            }
        }

        /// <summary>
        /// If the asset is recorded, a work item finds the image's usages and stores each referring
        /// article again with StoreInformation.All, so the changed texts appear in them. The time
        /// taken by both steps is logged.
        /// </summary>
        private void checkPropagateImageAssetAltTextAndDescriptionAfterStore(WebImageAsset newAsset,
            Cancelable cancelable)
        {
            if (_imageAssetPropagateTextsNeeds.Contains(newAsset.ID))
            {
                ThreadPoolManager.Instance.
                    QueueWorkItem(
                        "Dependency manager: Propagating changed image asset alt text or description.",
                        a =>
                        {
                            Stopwatch sw = new Stopwatch();
                            sw.Start();
                            ImageAssetUsage[] useges = ImageAssetUsageDeterminationController.
                                GetUsages(new WebImageAssetCollection(new[] { newAsset }), cancelable,
                                    m => { }, false);
                            sw.Stop();
                            LogAndTraceHelper.LogInfo(
                                $"Dependency manager: Propagating changed image asset alt text or description. " +
                                    $"Determining usages took {sw.ElapsedMilliseconds} ms.");
                            sw.Restart();
                            // Only usages with an article ID above 0 are stored again, and
                            // articles that can no longer be found are skipped.
                            useges?.Where(u => u.ArticleID > 0).Select(u => u.ArticleID).ToList().ForEach(id =>
                                WebProject.ArticleManager.GetArticleByID(id)?.Store(StoreInformation.All));
                            sw.Stop();
                            LogAndTraceHelper.LogInfo(
                                $"Dependency manager: Propagating changed image asset alt text or description. " +
                                    $"Storing articles took {sw.ElapsedMilliseconds} ms.");
                        });
            }
        }

        /// <summary>
        /// Marks the page of each usage found for the category dirty, without affecting the menu
        /// cache. A null category does nothing, and usages with page ID 0 are skipped.
        /// </summary>
        private void markPagesWithAssetCategoryDirty(WebAssetCategory category, StoreInformation storeInformation)
        {
            if (category == null)
            {
                return;
            }
            ImageAssetUsageDeterminationController.GetUsages(category).ForEach(u =>
                internalSetPageDirty(u.PageID, PageDirtyOption.Unknown, storeInformation, $"Asset-Kategorie „{category.ID}“ („{category.Name}“) wurde aufgrund eines geänderten Bildes dirty.",
                MenuCacheRelevance.DoesNotAffectMenuCache));
        }

        #endregion

        #region AssetCategoryManager

        public void CheckDependencies(WebAssetCategory item, DependencyCheckMode dependencyCheckMode,
            Cancelable cancelable = null)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            // Only AfterDelete does anything: it queues deletion of the category's album assets.
            // Enabled is not checked here.
            if (dependencyCheckMode == DependencyCheckMode.AfterDelete)
            {
                ThreadPoolManager.Instance.QueueWorkItem("Checking dependencies after asset category delete.",
                    a => AssetCategoryDeletionHelper.DeleteAlbumAssets(WebProject, item.ID, item.Type, cancelable));
            }
        }

        #endregion

        #region AttributeManager

        public void CheckDependencies(WebAttribute item, DependencyCheckMode checkMode,
            StoreInformation storeInformation)
        {
            if (EverythingReallyDisabled)
            {
                return;
            }
            // Only the after modes act: field propagation, dirty marking for inherited attributes,
            // and a layout bundle check that is queued for each store or delete.
            if (Enabled && !EmptyHelper.IsNullOrEmpty(item))
            {
                bool isAfterStoreOrAfterDelete = checkMode == DependencyCheckMode.AfterStore
                                                 || checkMode == DependencyCheckMode.AfterDelete;
                if (isAfterStoreOrAfterDelete)
                {

                    // Copies UIName, CategoryName and a clone of FieldStyle to each other
                    // attribute with the same name, and stores it. Page-mode attributes reach all
                    // such attributes, others only the children of the attribute's page. Font
                    // usage for attributes is handled only inside this work item.
                    if (item.MustPropagateFieldToChildren)
                    {
                        ThreadPoolManager.Instance.QueueWorkItem("Checking dependencies after attribute store or delete.",
                            AsynchronousMode.NotifyStarted,
                            parameters =>
                            {
                                PropagateFieldToChildrenThreadQueueWorkItemCallbackParameters p = (PropagateFieldToChildrenThreadQueueWorkItemCallbackParameters)parameters;
                                List<WebAttribute> attributes = p.Attribute.Mode == AttributeMode.Page
                                    ? p.Attribute.WebProject.AttributeManager.GetAllAttributesWithName(item.Name)
                                    : p.Attribute.WebProject.AttributeManager.GetAllChildAttributesWithName(item.PageID, item.Name);

                                foreach (WebAttribute att in attributes)
                                {
                                    if (att.ID != item.ID)
                                    {
                                        att.UIName = item.UIName;
                                        att.CategoryName = item.CategoryName;
                                        att.FieldStyle = item.FieldStyle.Clone();
                                        att.Store(storeInformation);
                                    }
                                }
                                switch (checkMode)
                                {
                                    case DependencyCheckMode.AfterStore:
                                        if (storeInformation == null ||
                                            storeInformation.SymlinkRelated.WantFontUsageChecking)
                                        {
                                            new AttributeFontUsageHandler(WebProject).HandleModified(item);
                                        }
                                        break;
                                    case DependencyCheckMode.AfterDelete:
                                        if (storeInformation == null ||
                                            storeInformation.SymlinkRelated.WantFontUsageChecking)
                                        {
                                            new AttributeFontUsageHandler(WebProject).HandleDeleted(item);
                                        }
                                        break;
                                }
                            }, new PropagateFieldToChildrenThreadQueueWorkItemCallbackParameters
                            {
                                Attribute = item
                            }, ThreadQueueWorkItemPriority.Lowest);
                    }
                    // An inherited attribute without a page marks all pages dirty. With a page,
                    // its navigation neighbours are marked dirty instead. Both run as work items.
                    if (item.Entail)
                    {
                        WebPage page = item.Page;
                        if (page is null)
                        {
                            ThreadPoolManager.Instance.QueueWorkItem("Setting all pages dirty after inherited page attribute after store or delete.",
                                AsynchronousMode.NotifyStarted,
                                _ => SetAllPagesDirty(
                                    "Vererbtes Seiten-Attribut „" + item.ToShortLogInfo() + "“ wurde gespeichert.",
                                    PageSetDirtyMode.All));
                        } else
                        {
                            ThreadPoolManager.Instance.QueueWorkItem("Setting nav dirty after inherited page attribute after store or delete.",
                                AsynchronousMode.NotifyStarted,
                                _ => setNavDirty(page, storeInformation,
                                    "Vererbtes Seiten-Attribut „" + item.ToShortLogInfo() + "“ wurde gespeichert."));
                        }
                    }

                    // Layout bundles that depend on attributes are regenerated after each
                    // attribute store or delete.
                    ThreadPoolManager.Instance.QueueWorkItem("Checking dependendices for layout after attribute store or delete.",
                        AsynchronousMode.NotifyStarted,
                        _ => checkMarkLayoutAssetsDependingOnAttriutesToRebuild());
                }
            }
        }

        /// <summary>
        /// Loads the attributes whose Value matches the LIKE pattern, replaces whole-word matches
        /// of the old ID with newObjectID, and writes the rows back in one Update call.
        /// </summary>
        private void propagateObjectIDToAttributes(string newObjectID, string oldObjectIDWildcard, Regex rx)
        {
            using (var updater = WebProject.DataQuerier?.CreateUpdater())
            {
                updater?.Open(new DataCacheInformation("Attribute"), "SELECT * FROM [Attribute] WHERE [Value] LIKE '" + oldObjectIDWildcard + "'");
                if (updater != null)
                {
                    foreach (DataRow dataRow in updater.Rows)
                    {
                        string dataString = rx.Replace(DBHelper.ReadFieldString(dataRow["Value"]), newObjectID);
                        dataRow["Value"] = DBHelper.WriteField(dataString);
                    }
                    updater.Update();
                }
            }
        }

        #endregion


        #region Nested Types

        /// <summary>
        /// Unknown writes the Changed build state to the database. DontStore changes only the page
        /// object and leaves storing to the caller.
        /// </summary>
        private enum PageDirtyOption
        {
            Unknown,
            DontStore
        }

        /// <summary>
        /// Tells the dirty-marking helpers whether to clear the menu cache. Navigation-related
        /// changes use AffectsMenuCache, and content-only changes use DoesNotAffectMenuCache.
        /// </summary>
        public enum MenuCacheRelevance
        {
            AffectsMenuCache,
            DoesNotAffectMenuCache
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Carries the article ID and the page ID at queue time into the article work item.
        /// </summary>
        private sealed class UpdateKeywordsThreadQueueWorkItemCallbackParameters : ThreadQueueWorkItemCallbackParameters
        {
            public int ArticleID { get; init; }
            public int PageID { get; init; }
        }

        /// <summary>
        /// Carries the attribute into the propagation work item.
        /// </summary>
        private sealed class PropagateFieldToChildrenThreadQueueWorkItemCallbackParameters : ThreadQueueWorkItemCallbackParameters
        {
            public WebAttribute Attribute { get; init; }
        }

        /// <summary>
        /// Carries the page, the new-page flag in Data, the check mode and the store information
        /// into the after-update work item.
        /// </summary>
        private sealed class CheckDependenciesAfterUpdateWorkItemCallbackParams : ThreadQueueWorkItemCallbackParameters
        {
            public WebPage Page { get; init; }
            public object Data { get; init; }
            public DependencyCheckMode CheckMode { get; init; }
            public StoreInformation StoreInformation { get; init; }
        }

        /// <summary>
        /// Carries the page being saved and its stored version into the before-update work item, so
        /// the comparison runs on a pool thread.
        /// </summary>
        private sealed class CheckDependenciesBeforeUpdateWorkItemCallbackParams : ThreadQueueWorkItemCallbackParameters
        {
            public WebPage Page { get; init; }
            public WebPage StoredPage { get; init; }
            public DependencyCheckMode CheckMode { get; init; }
            public StoreInformation StoreInformation { get; init; }
        }

        #endregion
    }
}
