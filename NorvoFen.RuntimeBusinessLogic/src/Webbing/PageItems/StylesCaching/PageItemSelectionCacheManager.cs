/*
 * Caches the styles, form assets, categories and style names that a page-item selection offers for
 * one web project, and answers lookups and area-permission checks from those lists. Refill queues
 * a background work item that runs syncFill under _thisLock and then sets _allLoadedWait. Most
 * readers wait on that event, then call ensureFilled, which fills on the caller's own thread when
 * hasFilled is still false. syncFill builds the root categories first, because addStyles reads
 * category UI names from them. It then builds the two style lists, the category list derived from
 * the user-selectable styles, and the three name lists. Elements also round-trip through a string
 * dictionary, so a stored selection can be resolved again against the current project.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.LicensingV12;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Styles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.StylesCaching
{
	/// <summary>
	/// One instance serves one WebProject. The license manager decides which styles enter the
	/// lists, and the thread pool runs the background fill started by Refill.
	/// </summary>
	public class PageItemSelectionCacheManager : IActivatableCache
    {
        #region Private member

        private readonly NorvoFen.LicensingV125.LicenseManager _licenseManager;
        private readonly ThreadPoolManager _tpm;
        private readonly WebProject _webProject;

        /// <summary>
        /// Name lists assigned by syncFill. The getters return these arrays themselves, not copies.
        /// </summary>
        private string[] _allArticleStyleNames;
        private PageItemSelectCategoryInformation[] _allCategories;
        private string[] _allDatabaseStyleNames;
        private string[] _allLocalArticleStyleNames;
        private NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleRootCategory[] _allRootStyleCategories;
        /// <summary>
        /// Holds only styles that pass both the user-selectable check and the license check. The
        /// next list skips the user-selectable check but still applies the license check. Both
        /// lists also contain every form asset, and both are sorted by OrderPosition, then by
        /// ordinal Name.
        /// </summary>
        private PageItemSelectElementInformation[] _allStyles;
        private PageItemSelectElementInformation[] _allStylesIncludingNonUserSelectables;
        /// <summary>
        /// Both flags are stored as long so that Interlocked.Read and Interlocked.Exchange give
        /// atomic access through the hasFilled and insideFilling properties. A value of 1 means
        /// true and 0 means false.
        /// </summary>
        private long _hasFilled; // boolean
        private long _insideFilling; // boolean

        /// <summary>
        /// Serializes the background fill, the fill in ensureFilled and ClearCache, so two threads
        /// never run syncFill at the same time. Readers take the lock only inside ensureFilled, not
        /// when they read the fields.
        /// </summary>
        private readonly object _thisLock = new object ();
        /// <summary>
        /// Starts unsignaled and is set only by the work item that Refill queues. Readers pass it
        /// to ThreadingHelper.SafeWaitOne with a 5000 ms limit before they check hasFilled.
        /// </summary>
        private ManualResetEventSlim _allLoadedWait = new ManualResetEventSlim (false);

        #endregion

        /// <summary>
        /// Stores the dependencies only. Nothing is filled until Refill queues a fill or a reader
        /// reaches ensureFilled.
        /// </summary>
        public PageItemSelectionCacheManager(ThreadPoolManager tpm, NorvoFen.LicensingV125.LicenseManager licenseManager, WebProject webProject)
        {
            _tpm = tpm;
            _licenseManager = licenseManager;
            _webProject = webProject;
        }

        /// <summary>
        /// True from the moment Refill decides to queue a fill until syncFill finishes. Refill
        /// reads this flag to decide whether to queue another fill.
        /// </summary>
        private bool insideFilling
        {
            get { return Interlocked.Read (ref _insideFilling)!=0; }
            set { Interlocked.Exchange (ref _insideFilling, value?1:0); }
        }

        /// <summary>
        /// Set only at the very end of a syncFill that completed. An exception partway through
        /// leaves it false, so the next ensureFilled runs the whole fill again.
        /// </summary>
        private bool hasFilled
        {
            get { return Interlocked.Read (ref _hasFilled)!=0; }
            set { Interlocked.Exchange (ref _hasFilled, value?1:0); }
        }

        #region IActivatableCache Members

        /// <summary>
        /// Always reports true and ignores assignments, so this cache cannot be turned off through
        /// the interface.
        /// </summary>
        bool IActivatableCache.IsCacheActive
		{
			get { return true; }
			set {}
		}

		/// <summary>
		/// Nulls the style, category and name lists but leaves _allRootStyleCategories in place.
		/// The next syncFill replaces the root categories first in any case.
		/// </summary>
		void IActivatableCache.ClearCache()
		{
            // The fields are nulled and hasFilled cleared under the lock that every fill takes, so
            // a fill already running finishes before this clear.
            lock (_thisLock)
            {
                // With hasFilled false, the next getter that runs ensureFilled rebuilds every list.
                hasFilled = false;
                _allStyles = null;
                _allStylesIncludingNonUserSelectables = null;
                _allCategories = null;

                _allArticleStyleNames = null;
                _allLocalArticleStyleNames = null;
                _allDatabaseStyleNames = null;
            }

            // Disposes the current wait event. A later Refill assigns a fresh one in its place.
            _allLoadedWait.Dispose();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Flattens the element into string pairs and hands them to DictionarySerializationHelper.
        /// DeserializeFromString reads back the same keys. OrderPosition is cast to int and
        /// formatted with the invariant culture, so the text does not depend on the thread's
        /// culture. Enum values are written by name; for example, ElementType Article is stored as
        /// "Article".
        /// </summary>
        public string SerializeToString(PageItemSelectElementInformation element)
        {
            var sd = new StringDictionary();
            sd["OrderPosition"] = ((int) element.OrderPosition).ToString (System.Globalization.CultureInfo.InvariantCulture);
            sd["Name"] = element.Name;
            sd["UIName"] = element.UIName;
            sd["CategoryInternalName"] = element.CategoryInternalName;
            sd["ElementType"] = element.ElementType.ToString ();
            sd["CategoryType"] = element.CategoryType.ToString();
            sd["Description"] = element.Description;
            sd["RootCategoryInternalName"] = element.RootCategoryInternalName;
            sd["RootCategoryUIName"] = element.RootCategoryUIName;
            sd["CategoryUIName"] = element.CategoryUIName;

            // ElementName holds the key used to find the element again: the style name for Article
            // and Database, and the form's ObjectID for Form. Any other element type, including
            // None, throws, so only these three kinds can be serialized.
            switch (element.ElementType)
            {
                case PageItemSelectElementType.Article:
                    sd["ElementName"] = element.ArticleStyle.Name;
                    break;
                case PageItemSelectElementType.Database:
                    sd["ElementName"] = element.DatabaseStyle.Name;
                    break;
                case PageItemSelectElementType.Form:
                    sd["ElementName"] = element.Form.ObjectID;
                    break;
                default:
                    throw new ArgumentOutOfRangeException ();
            }

            return DictionarySerializationHelper.Serialize(sd);
        }


        /// <summary>
        /// Rebuilds an element from SerializeToString output and looks up its style or form again
        /// in the current project. Null input throws ArgumentNullException and an empty string
        /// throws ArgumentOutOfRangeException. The result is null when the text yields no entries
        /// or when the referenced element cannot be found.
        /// </summary>
        public PageItemSelectElementInformation DeserializeFromString (string rawElement)
        {
            if (rawElement==null)
            {
                throw new ArgumentNullException ("rawElement");
            }
            if (rawElement.Length <= 0)
            {
                throw new ArgumentOutOfRangeException ("rawElement");
            }

            var dic = DictionarySerializationHelper.Deserialize(rawElement);

            // An empty dictionary produces null rather than an exception.
            if (dic.Count <= 0)
            {
                return null;
            }

            // Missing ElementType text falls back to None, which the switch below rejects by
            // throwing. Missing CategoryType text falls back to Article. Enum names are parsed
            // case-insensitively, so "article" and "Article" both give Article.
            var r = new PageItemSelectElementInformation
                        {
                            OrderPosition = ConvertHelper.ToInt32 (dic["OrderPosition"]),
                            Name = dic["Name"],
                            UIName = dic["UIName"],
                            CategoryInternalName = dic["CategoryInternalName"],
                            ElementType = string.IsNullOrEmpty(dic["ElementType"]) ? PageItemSelectElementType.None : (PageItemSelectElementType) Enum.Parse (typeof (PageItemSelectElementType), dic["ElementType"], true),
                            CategoryType = string.IsNullOrEmpty(dic["CategoryType"]) ? PageItemSelectCategoryType.Article : (PageItemSelectCategoryType) Enum.Parse (typeof (PageItemSelectCategoryType), dic["CategoryType"],true),
                            Description = dic["Description"],
                            RootCategoryInternalName = dic["RootCategoryInternalName"],
                            RootCategoryUIName = dic["RootCategoryUIName"],
                            CategoryUIName = dic["CategoryUIName"]
                        };

            // Article and database styles are looked up by name with Bubble lookup, and forms by
            // ObjectID. An empty ElementName leaves Element null, which the check below turns into
            // a null result.
            switch (r.ElementType)
            {
                case PageItemSelectElementType.Article:
                    r.Element = string.IsNullOrEmpty(dic["ElementName"])?null:_webProject.StyleManager.GetArticleStyleByName(dic["ElementName"], Webbing.Styles.WebStyleLookupKind.Bubble);
                    break;
                case PageItemSelectElementType.Database:
                    r.Element = string.IsNullOrEmpty(dic["ElementName"]) ? null : _webProject.StyleManager.GetDatabaseStyleByName(dic["ElementName"], Webbing.Styles.WebStyleLookupKind.Bubble);
                    break;
                case PageItemSelectElementType.Form:
                    r.Element = string.IsNullOrEmpty(dic["ElementName"]) ? null : _webProject.AssetManager.GetFormAssetByObjectID(dic["ElementName"]);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (r.Element == null)
            {
                // element does not exist (anymore)
                return null;
            }

            // Callers receive the object returned by Recalculate, not r itself, just as addStyles
            // stores the Recalculate result.
            PageItemSelectElementInformation r2 = r.Recalculate();
            return r2;
        }

        /// <summary>
        /// Waits for a fill and ensures one has completed, then returns the cached array itself.
        /// Passing true selects the user-selectable list; passing false selects the list that also
        /// holds non-user-selectable styles, which is still license-filtered.
        /// </summary>
        IEnumerable<PageItemSelectElementInformation> getAllStyles(bool onlyUserSelectable)
        {
            ThreadingHelper.SafeWaitOne (_allLoadedWait, 5000); // wait until initial fill has completed
            ensureFilled();

            if (!onlyUserSelectable)
            {
                return _allStylesIncludingNonUserSelectables;
            }
            else
            {
                return _allStyles;
            }
        }

        /// <summary>
        /// Categories are derived from the user-selectable style list only. The value All returns
        /// the cached array directly. Any other value keeps only those categories whose
        /// CategoryType shares at least one set bit with allowedCategoryTypes.
        /// </summary>
        public IEnumerable<PageItemSelectCategoryInformation> GetAllCategories(PageItemSelectCategoryType allowedCategoryTypes)
        {
            ThreadingHelper.SafeWaitOne (_allLoadedWait, 5000); // wait until initial fill has completed
            ensureFilled();

            if (allowedCategoryTypes== PageItemSelectCategoryType.All)
            {
                return _allCategories;
            }

            var query = new List<PageItemSelectCategoryInformation>();

            // The ?? fallback makes a null category list produce an empty array instead of an
            // exception.
            foreach (PageItemSelectCategoryInformation category in _allCategories ?? new PageItemSelectCategoryInformation[0])
            {
                if ((allowedCategoryTypes & category.CategoryType)!=0)
                {
                    query.Add(category);
                }
            }
            return query.ToArray();
        }

        /// <summary>
        /// Null throws ArgumentNullException and an empty name throws ArgumentOutOfRangeException.
        /// Matching ignores case under the invariant culture, and the first hit in the sorted list
        /// wins. So when an article style and a widget style share a name, the one with the lower
        /// OrderPosition is returned.
        /// </summary>
        public PageItemSelectElementInformation GetStyleByName(string styleName, bool onlyUserSelectable)
        {
            if (styleName == null)
            {
                throw new ArgumentNullException("styleName");
            }
            if (string.IsNullOrEmpty(styleName))
            {
                throw new ArgumentOutOfRangeException("styleName");
            }

            return getAllStyles (onlyUserSelectable).FirstOrDefault(delegate(PageItemSelectElementInformation style)
                            {
                                return (string.Compare(style.Name, styleName, StringComparison.InvariantCultureIgnoreCase) == 0);
                            });
        }

        /// <summary>
        /// A style belongs to the category when its CategoryType matches and its
        /// CategoryInternalName equals the category's RawEntryName. That name comparison uses ==
        /// and is therefore case-sensitive. The result is a snapshot array, not a live query.
        /// </summary>
        public IEnumerable<PageItemSelectElementInformation> GetStylesForCategory(PageItemSelectCategoryInformation categoryInformation, bool onlyUserSelectable)
        {
            return getAllStyles (onlyUserSelectable).Where(
                delegate(PageItemSelectElementInformation elementInformation)
                    {
                        return elementInformation.CategoryType == categoryInformation.CategoryType
                               && elementInformation.CategoryInternalName == categoryInformation.RawEntryName;
                    }).ToArray();
        }

        /// <summary>
        /// Queues a background rebuild unless insideFilling is already set. It first swaps in a new
        /// unsignaled event and clears hasFilled, so readers block and then fill if needed. It sets
        /// insideFilling before queuing, so a Refill arriving after that point skips queuing
        /// another fill.
        /// </summary>
        public void Refill()
        {
            if (!insideFilling)
            {
                // From here on, readers wait on this new event until the queued work item sets it.
                _allLoadedWait = new ManualResetEventSlim (false);
                hasFilled = false;

                // start initial fill as loading-thread
                insideFilling = true;
                _tpm.QueueWorkItem(nameof(PageItemSelectionCacheManager), param0 =>
                                       {
                                           try
                                           {
                                               // The lock keeps ensureFilled on other threads from
                                               // running syncFill concurrently. If a reader has
                                               // already filled by the time this runs, syncFill
                                               // still runs again and replaces every list.
                                               lock (_thisLock)
                                               {
                                                   syncFill();
                                               }
                                           }
                                           finally
                                           {
                                               {
                                                   try
                                                   {
                                                       // Set runs in finally, so waiting readers are
                                                       // released even when syncFill throws; they then find
                                                       // hasFilled false and fill on their own thread.
                                                       // ObjectDisposedException is swallowed for an event
                                                       // that ClearCache disposed in the meantime.
                                                       _allLoadedWait.Set();
                                                   }
                                                   catch (ObjectDisposedException)
                                                   {
                                                   }
                                               }
                                           }
                                       });
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Callers must hold _thisLock. Root categories are read first because addStyles looks up
        /// UI names in _allRootStyleCategories, through getRootCategoryUIName and
        /// getChildCategoryUIName. Categories come from _allStyles only, so a category whose styles
        /// are all non-user-selectable does not appear in _allCategories.
        /// </summary>
        void syncFill()
        {
            insideFilling = true;
            try
            {
                // fill out all lists

                _allRootStyleCategories = doGetAllRootStyleCategories(_webProject);
                _allStyles = doGetAllStyles(_webProject, true /* onlyUserSelectable*/);
                _allStylesIncludingNonUserSelectables = doGetAllStyles(_webProject, false /* onlyUserSelectable*/);
                _allCategories = doCreateCategories(_allStyles, _allRootStyleCategories);

                _allArticleStyleNames = doGetAllArticleStyleNames (_webProject);
                _allLocalArticleStyleNames = doGetAllLocalArticleStyleNames (_webProject);
                _allDatabaseStyleNames = doGetAllDatabaseStyleNames (_webProject);
                // Assigned last, after every list has been replaced. An exception on any earlier
                // step leaves it false.
                hasFilled = true;
            }
            finally
            {
                // Cleared in finally, so a failed fill does not stop later Refill calls from
                // queuing a new one.
                insideFilling = false;
            }
        }

        /// <summary>
        /// Copies the widget project's root categories into a new array on each fill. Later changes
        /// to that collection therefore reach this cache only with the next fill.
        /// </summary>
        static NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleRootCategory[] doGetAllRootStyleCategories(WebProject webProject)
        {
            return webProject.WidgetsWebProject.SettingsGeneral.RootStyleCategories.ToArray();
        }

        static string[] doGetAllArticleStyleNames(WebProject webProject)
        {
            return webProject.StyleManager.GetAllArticleStyleNames (Webbing.Styles.WebStyleVisibilityKind.All);
        }

        /// <summary>
        /// Uses DirectOnly lookup, whereas the database names use Bubble.
        /// GetArticleStyleNamesAllowedForPageInArea falls back to these names when the page
        /// template lists no valid styles.
        /// </summary>
        static string[] doGetAllLocalArticleStyleNames(WebProject webProject)
        {
            return webProject.StyleManager.GetAllArticleStyleNames(Webbing.Styles.WebStyleVisibilityKind.All, Webbing.Styles.WebStyleLookupKind.DirectOnly);
        }

        static string[] doGetAllDatabaseStyleNames(WebProject webProject)
        {
            return webProject.StyleManager.GetAllDatabaseStyleNames(Webbing.Styles.WebStyleVisibilityKind.All, Webbing.Styles.WebStyleLookupKind.Bubble);
        }

        /// <summary>
        /// Builds one category for each distinct pair of CategoryType and CategoryInternalName seen
        /// in the styles. Duplicates are found with a linear FindIndex, so the cost grows with the
        /// number of styles times the number of categories. The result is sorted by the numeric
        /// CategoryType, then by CompareItem, then by ordinal internal name.
        /// </summary>
        static PageItemSelectCategoryInformation[] doCreateCategories(IEnumerable<PageItemSelectElementInformation> allStyles, NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleRootCategory[] allRootStyleCategories)
        {
            var result = new List<PageItemSelectCategoryInformation>();
            foreach (PageItemSelectElementInformation style in allStyles)
            {
                var item = new PageItemSelectCategoryInformation
                               {
                                   CategoryType = style.CategoryType,
                                   CategoryInternalName = style.CategoryInternalName
                               };

                // The pair comparison uses ==, so names that differ only in case count as separate
                // categories.
                if (result.FindIndex(delegate(PageItemSelectCategoryInformation x)
                                         {
                                             return x.CategoryType == item.CategoryType && x.CategoryInternalName == item.CategoryInternalName;
                                         }
                        ) < 0)
                {
                    NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleChildCategory childCategoryFound = null;
                    // The child category is matched by InternalName alone, whatever root category
                    // the style belongs to. When two root categories have a child with the same
                    // InternalName, the earlier root's child supplies ThirdOrderPosition. With no
                    // match, ThirdOrderPosition is left unset.
                    foreach (NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleRootCategory rootCategory in allRootStyleCategories)
                    {
                        NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleChildCategoryCollection childCategories = rootCategory.ChildCategories;
                        childCategoryFound = childCategories.FirstOrDefault(
                            cc => cc.InternalName == item.CategoryInternalName
                            );
                        if (childCategoryFound != null)
                        {
                            break;
                        }
                    }

                    if (childCategoryFound != null)
                    {
                        item.ThirdOrderPosition = childCategoryFound.OrderPosition;
                    }

                    result.Add(item);
                }
            }
            result.Sort(delegate(PageItemSelectCategoryInformation x, PageItemSelectCategoryInformation y)
                            {
                                int compareResult = ((int)x.CategoryType).CompareTo((int)y.CategoryType);
                                if (compareResult == 0)
                                {
                                    int compareResult2 = x.CompareItem.CompareTo(y.CompareItem);
                                    if (compareResult2 != 0)
                                    {
                                        return compareResult2;
                                    }

                                    return string.CompareOrdinal(x.CategoryInternalName, y.CategoryInternalName);
                                }
                                else
                                {
                                    return compareResult;
                                }
                            });
            return result.ToArray();
        }

        /// <summary>
        /// Collects entries from five sources into one list: the project's article and database
        /// styles at Normal visibility, the widget project's Internal article and database styles
        /// under the Widget category type, and every form asset. The onlyUserSelectable flag is
        /// passed to the project queries and to addStyles. The widget queries always pass true, so
        /// they return only user-selectable internal styles.
        /// </summary>
        PageItemSelectElementInformation[] doGetAllStyles(WebProject webProject, bool onlyUserSelectable)
        {
            const NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleVisibilityKind visibilityKind = Webbing.Styles.WebStyleVisibilityKind.Normal;

            var collection = new List<PageItemSelectElementInformation>();

            // get all article styles from project
            {
                IEnumerable<NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleBase> allArticleStyles = webProject.PageManager.GetValidArticleStylesIntelli (
                                                WebStyleManager.AllCategoryName,
                                                new string[0],
                                                onlyUserSelectable,
                                                visibilityKind);
                addStyles(collection, allArticleStyles, PageItemSelectCategoryType.Article, PageItemSelectElementType.Article, onlyUserSelectable);
            }

            // get all database styles from project
            {
                IEnumerable<NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleBase> allDatabaseStyles = webProject.PageManager.GetValidDatabaseStylesIntelli (
                                                WebStyleManager.AllCategoryName,
                                                new string[0],
                                                onlyUserSelectable,
                                                visibilityKind);
                addStyles(collection, allDatabaseStyles, PageItemSelectCategoryType.Database, PageItemSelectElementType.Database, onlyUserSelectable);
            }

            {
                // we now get all internal article styles (those are shared widgets for article pages)
                IEnumerable<NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleBase> allWidgetArticleStyles = webProject.WidgetsWebProject.PageManager.GetValidArticleStylesIntelli(
                                                WebStyleManager.AllCategoryName,
                                                new string[0],
                                                true /* onlyUserSelectable - always -> never display internal articles styles*/,
                                                Webbing.Styles.WebStyleVisibilityKind.Internal);
                addStyles(collection, allWidgetArticleStyles, PageItemSelectCategoryType.Widget, PageItemSelectElementType.Article, onlyUserSelectable);
            }

            {
                // get all internal database styles (those are shared widgets for article pages)
                IEnumerable<NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleBase> allWidgetDatabaseStyles = webProject.WidgetsWebProject.PageManager.GetValidDatabaseStylesIntelli(
                                                WebStyleManager.AllCategoryName,
                                                new string[0],
                                                true /* onlyUserSelectable - always -> never display internal databases styles*/,
                                                Webbing.Styles.WebStyleVisibilityKind.Internal);
                addStyles(collection, allWidgetDatabaseStyles, PageItemSelectCategoryType.Widget, PageItemSelectElementType.Database, onlyUserSelectable);
            }

            {
                // get all form assets
                NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms.WebFormAssetCollection allFormAssets = webProject.AssetManager.GetAllFormAssets();
                // Forms go through the static overload, which applies no license or
                // user-selectable filter. Every form asset therefore appears in both style lists.
                addStyles(collection, allFormAssets.ToArray(), PageItemSelectCategoryType.Form, PageItemSelectElementType.Form);
            }

            // sort
            collection.Sort(delegate(PageItemSelectElementInformation x, PageItemSelectElementInformation y)
                                {
                                    int orderPositionCompareResult = x.OrderPosition.CompareTo(y.OrderPosition);
                                    if (orderPositionCompareResult != 0) return orderPositionCompareResult;
                                    return string.CompareOrdinal (x.Name, y.Name);
                                });

            return collection.ToArray();
        }

        /// <summary>
        /// Adds only styles that pass hasSufficientLicenseToInsertStyle. Each one is wrapped with
        /// its ordering, names, category data and the style object itself, and the Recalculate
        /// result is stored. Root and child UI names come from _allRootStyleCategories, which must
        /// be assigned before this runs.
        /// </summary>
        void addStyles(ICollection<PageItemSelectElementInformation> result, IEnumerable<NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleBase> styles, PageItemSelectCategoryType categoryType, PageItemSelectElementType elementType, bool onlyUserSelectable)
        {
            foreach (NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleBase style in styles)
            {
                if (hasSufficientLicenseToInsertStyle(style, onlyUserSelectable))
                {
                    result.Add(
                        new PageItemSelectElementInformation
                            {
                                OrderPosition = style.NormalOrderPosition,
                                Name = style.Name,
                                UIName = style.UINameIntelligent,
                                Description = style.Description,
                                CategoryType = categoryType,
                                ElementType = elementType,
                                Element = style,
                                RootCategoryInternalName =
                                    style.
                                    RootCategoryInternalName,
                                RootCategoryUIName =
                                    getRootCategoryUIName(
                                    style.RootCategoryInternalName),
                                CategoryInternalName =
                                    style.
                                    ChildCategoryInternalName,
                                CategoryUIName =
                                    getChildCategoryUIName(
                                    style.RootCategoryInternalName,
                                    style.
                                        ChildCategoryInternalName)
                            }.Recalculate()
                        );
                }
            }
        }

        /// <summary>
        /// Matches InternalName with a case-insensitive ordinal comparison, and the first match
        /// wins. With no match, the result falls back to WebStyleRootCategory.DefaultName.
        /// </summary>
        string getRootCategoryUIName(string rootCategoryInternalName)
        {
            foreach (NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleRootCategory rootCategory in _allRootStyleCategories)
            {
                if (string.Compare(rootCategory.InternalName, rootCategoryInternalName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return rootCategory.UIName;
                }
            }
            return NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleRootCategory.DefaultName;
        }

        /// <summary>
        /// Finds the root category with a case-insensitive ordinal comparison, keeping the last
        /// match because the loop does not stop early. It then finds the child the same way. A
        /// missing root or a missing child yields WebStyleChildCategory.DefaultName.
        /// </summary>
        string getChildCategoryUIName(string rootCategoryInternalName, string childCategoryInternalName)
        {
            NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleRootCategory rootCategory = null;
            foreach (NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleRootCategory rootCategory2 in _allRootStyleCategories)
            {
                if (string.Compare(rootCategory2.InternalName, rootCategoryInternalName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    rootCategory = rootCategory2;
                }
            }

            if (rootCategory == null)
            {
                return NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleChildCategory.DefaultName;
            }

            foreach (NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleChildCategory childCategory in rootCategory.ChildCategories)
            {
                if (string.Compare(childCategory.InternalName, childCategoryInternalName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return childCategory.UIName;
                }
            }

            return NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleChildCategory.DefaultName;
        }

        /// <summary>
        /// Forms use their Name for both Name and UIName, and their CategoryName for both category
        /// fields. This overload sets no OrderPosition and no root category fields, and it applies
        /// no license check.
        /// </summary>
        static void addStyles(ICollection<PageItemSelectElementInformation> result, IEnumerable<NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms.WebFormAsset> formAssets, PageItemSelectCategoryType categoryType, PageItemSelectElementType elementType)
        {
            foreach (NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms.WebFormAsset form in formAssets)
            {
                result.Add(
                    new PageItemSelectElementInformation
                        {
                            Name = form.Name,
                            UIName = form.Name,
                            Description = form.SummaryIntelligent,
                            CategoryInternalName = form.CategoryName,
                            CategoryUIName = form.CategoryName,
                            CategoryType = categoryType,
                            ElementType = elementType,
                            Element = form
                        }.Recalculate()
                    );
            }
        }

        /// <summary>
        /// A style passes when onlyUserSelectable is false or the style is user-selectable, and
        /// when it requires no feature or the license manager reports that feature. For example,
        /// with onlyUserSelectable false, a non-selectable style that needs FeatureTypes.None is
        /// accepted.
        /// </summary>
        bool hasSufficientLicenseToInsertStyle(NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleBase style, bool onlyUserSelectable)
        {
            return (!onlyUserSelectable || style.IsUserSelectable) &&
                    (style.RequiredFeature == FeatureTypes.None || _licenseManager.HasFeature(style.RequiredFeature));
        }

        /// <summary>
        /// Returns the cached array, not a copy.
        /// </summary>
        public string[] GetAllArticleStyleNames()
        {
            ThreadingHelper.SafeWaitOne (_allLoadedWait, 5000); // wait until initial fill has completed
            ensureFilled();

            return _allArticleStyleNames;
        }

        public string[] GetAllLocalArticleStyleNames()
        {
            ThreadingHelper.SafeWaitOne (_allLoadedWait, 5000); // wait until initial fill has completed
            ensureFilled();

            return _allLocalArticleStyleNames;
        }

        /// <summary>
        /// These names come from a Bubble lookup at all visibilities.
        /// </summary>
        public IEnumerable<string> GetAllDatabaseStyleNames()
        {
            ThreadingHelper.SafeWaitOne (_allLoadedWait, 5000); // wait until initial fill has completed
            ensureFilled();

            return _allDatabaseStyleNames;
        }

        /// <summary>
        /// Waits up to 5 seconds for a background fill, then fills on the calling thread if no fill
        /// has completed yet. If the wait times out while a background fill is still running, the
        /// lock makes this wait for that fill.
        /// </summary>
        void ensureFilled()
        {
            ThreadingHelper.SafeWaitOne(_allLoadedWait, 5000); // wait until initial fill has completed

            lock (_thisLock)
            {
                if (!hasFilled)
                {
                    // re-fill
                    syncFill();
                }
            }
        }

        /// <summary>
        /// A style matches when its root internal name equals the category's InternalName exactly
        /// (case-sensitive), or when the style has no root name and the category is the default
        /// one.
        /// </summary>
        public PageItemSelectElementInformation[] GetStylesForRootCategory(NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleRootCategory rootCategory, bool onlyUserSelectable)
        {
            ThreadingHelper.SafeWaitOne(_allLoadedWait, 5000); // wait until initial fill has completed
            ensureFilled();

            return getAllStyles (onlyUserSelectable).Where(
                delegate(PageItemSelectElementInformation ei)
                    {
                        return ei.RootCategoryInternalName == rootCategory.InternalName || (string.IsNullOrEmpty(ei.RootCategoryInternalName) && rootCategory.IsDefaultCategory);
                    }).ToArray();
        }

        public NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleRootCategory[] GetAllRootStyleCategories()
        {
            ThreadingHelper.SafeWaitOne (_allLoadedWait, 5000); // wait until initial fill has completed
            ensureFilled();

            return _allRootStyleCategories;
        }

        /// <summary>
        /// For each style, takes the child category named by its CategoryInternalName from the
        /// first root category whose name matches the style's root name. That root name comparison
        /// ignores case under the invariant culture. Styles with no match add nothing, while
        /// duplicates are kept, so two styles in the same child category add it twice. This method
        /// reads _allRootStyleCategories without waiting, so a fill must already have run.
        /// </summary>
        public NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleChildCategory[] GetChildCategories(PageItemSelectElementInformation[] styles)
        {
            var styleCategories = new List<NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleChildCategory>();

            if (styles != null)
            {
                foreach (PageItemSelectElementInformation pageItemStyle in styles)
                {
                    foreach (NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleRootCategory rootCategory in _allRootStyleCategories)
                    {
                        if (string.Compare(pageItemStyle.RootCategoryInternalName, rootCategory.InternalName, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleChildCategory childCategory = rootCategory.ChildCategories.GetByInternalName(pageItemStyle.CategoryInternalName);
                            if (childCategory != null)
                            {
                                styleCategories.Add(childCategory);
                                break;
                            }
                        }
                    }
                }
            }

            // Sorts with the child categories' default comparer.
            styleCategories.Sort();
            return styleCategories.ToArray();
        }

        /// <summary>
        /// Resolves each name through GetStyleByName, so every name triggers a scan of the cached
        /// list. Names that resolve to nothing are skipped. A null or empty entry makes
        /// GetStyleByName throw. The root name comparison is case-sensitive, and the check stops at
        /// the first match.
        /// </summary>
        public bool HasValidArticleStylesInRootCategory(NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleRootCategory rootCategory, string[] validArticleStyleNames, bool onlyUserSelectable)
        {
            return validArticleStyleNames.Select(x => GetStyleByName(x, onlyUserSelectable)).Any(
                delegate(PageItemSelectElementInformation articleStyle)
                {
                    return articleStyle != null && articleStyle.RootCategoryInternalName == rootCategory.InternalName;
                });
        }

        /// <summary>
        /// Keeps styles whose CategoryType is Form, Article or Widget and that IsAllowedForArea
        /// accepts, returning their names in sorted order. Widget entries include widget database
        /// styles, because the filter looks at CategoryType, not ElementType.
        /// </summary>
        public string[] GetAllAllowedArticleStyleNamesForArea(string areaName, bool onlyUserSelectable)
        {
            return getAllStyles(onlyUserSelectable).Where(
                delegate(PageItemSelectElementInformation articleStyle)
                {
                    return articleStyle.CategoryType == PageItemSelectCategoryType.Form || articleStyle.CategoryType == PageItemSelectCategoryType.Article || articleStyle.CategoryType == PageItemSelectCategoryType.Widget;
                }).Where(
                delegate(PageItemSelectElementInformation articleStyle)
                {
                    return articleStyle.IsAllowedForArea(areaName);
                }).Select(articleStyle => articleStyle.Name).ToArray();
        }

        /// <summary>
        /// Concatenates name sources, keeping any duplicates. First come either the template's
        /// valid styles for the area or, when the template lists none, the local article style
        /// names. Next come the styles allowed for the beautified area name, and last every
        /// database style name.
        /// </summary>
        public string[] GetArticleStyleNamesAllowedForPageInArea(NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPage page, string areaName, bool onlyUserSelectable)
        {
            NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPageAreaInfoCollection pageAreaInfos = _webProject.SettingsTemplateLink.PrimaryTemplateProject.GetAreaInfos(page);
            NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPageAreaInfo areaInfo = pageAreaInfos.AreaInfos[areaName];
            string[] validArticleStyleNamesFromPageTemplate = areaInfo.ValidArticleStyles.ToArray();

            var validArticleStyleNames = new List<string>();

            if (validArticleStyleNamesFromPageTemplate.Length > 0)
            {
                validArticleStyleNames.AddRange (validArticleStyleNamesFromPageTemplate);
            }

            if (validArticleStyleNamesFromPageTemplate.Length <= 0)
            {
                // also add local article styles in the style folder of the page
                validArticleStyleNames.AddRange (GetAllLocalArticleStyleNames());
            }

            // The template lookup above uses the raw areaName. The allowed-style filter instead
            // gets the name returned by WebPageItem.BeautifyAreaName.
            string editableAreaName = NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common.WebPageItem.BeautifyAreaName (areaName);
            validArticleStyleNames.AddRange(GetAllAllowedArticleStyleNamesForArea(editableAreaName, onlyUserSelectable));
            // Every database style name is added regardless of area. As a result, any database
            // style passes IsArticleStyleAllowedForPageInArea.
            validArticleStyleNames.AddRange(GetAllDatabaseStyleNames());

            return validArticleStyleNames.ToArray();
        }

        /// <summary>
        /// Rebuilds the full name list on every call, then compares names case-insensitively under
        /// the invariant culture. For example, "News" matches an allowed "news".
        /// </summary>
        public bool IsArticleStyleAllowedForPageInArea(NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPage page, string areaName, string styleName, bool onlyUserSelectable)
        {
            string[] validStyleNames = GetArticleStyleNamesAllowedForPageInArea(page, areaName, onlyUserSelectable);
            return validStyleNames.Any(delegate(string name)
            {
                return string.Equals (styleName, name, StringComparison.InvariantCultureIgnoreCase);
            });
        }

        #endregion
    }
}
