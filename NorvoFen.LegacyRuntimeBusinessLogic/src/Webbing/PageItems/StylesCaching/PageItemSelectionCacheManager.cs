/*
 * Builds and serves an in-memory catalog of page-item entries (article styles, database styles and
 * form assets) taken from a web project, together with derived categories and style name lists.
 * Refill queues a fill on the thread pool that runs syncFill under _thisLock and then sets the
 * manual-reset event. Each read accessor first waits on that event for
 * ThreadingHelper.DefaultWaitMilliseconds, then calls ensureFilled, which fills synchronously
 * under the same lock if no completed fill is recorded. syncFill loads root categories first
 * because building entries resolves category UI names against them. ClearCache drops the cached
 * arrays, and SerializeToString/DeserializeFromString round-trip a single entry through a string
 * dictionary, resolving the element again through the project's managers.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.StylesCaching
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Threading;

    using Ralvenor.VoyagerLibrary.Common;

    using NorvoFen.LegacyRuntimeBase;
    using NorvoFen.LegacyRuntimeBase.Caching;
    using NorvoFen.LegacyRuntimeBase.ThreadPooling;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Styles;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
    using NorvoFen.LicensingV12;
    using NorvoFen.LicensingV125;

    /// <summary>
    /// Implements IActivatableCache but always reports itself active, so the only way to invalidate
    /// it through that interface is ClearCache.
    /// </summary>
    public class PageItemSelectionCacheManager : IActivatableCache
    {
        #region Fields

        /// <summary>
        /// Serializes syncFill between the Refill worker and ensureFilled, and guards the nulling
        /// in ClearCache, so a fill and a clear never interleave on the cached arrays.
        /// </summary>
        private readonly object _thisLock = new object();

        private readonly LicenseManager _licenseManager;

        private readonly ThreadPoolManager _tpm;

        private readonly WebProject _webProject;

        private string[] _allArticleStyleNames;

        private PageItemSelectCategoryInformation[] _allCategories;

        private string[] _allDatabaseStyleNames;

        private string[] _allLocalArticleStyleNames;

        private WebStyleRootCategory[] _allRootStyleCategories;

        /// <summary>
        /// User-selectable entries allowed by the license, sorted by OrderPosition and then ordinal
        /// Name; _allCategories is derived from this array only.
        /// </summary>
        private PageItemSelectElementInformation[] _allStyles;

        /// <summary>
        /// Same sources and sort as _allStyles, but the selectability filter is off; the license
        /// feature check in addStyles still applies to styles.
        /// </summary>
        private PageItemSelectElementInformation[] _allStylesIncludingNonUserSelectables;

        /// <summary>
        /// Stored as a long so Interlocked.Read and Interlocked.Exchange can be used; 0 means
        /// false, 1 means true. Set only after all seven arrays of a fill have been assigned.
        /// </summary>
        private long _hasFilled;

        /// <summary>
        /// Nonzero from the moment Refill schedules work until syncFill finishes, so a second
        /// Refill during that window queues nothing.
        /// </summary>
        private long _insideFilling;

        /// <summary>
        /// Created unsignaled; Refill swaps in a fresh unsignaled event before queuing work, and
        /// the worker sets it once the fill attempt ends.
        /// </summary>
        private ManualResetEvent _allLoadedWait = new ManualResetEvent(false);

        #endregion Fields

        #region Constructors and Destructors

        public PageItemSelectionCacheManager(ThreadPoolManager tpm, LicenseManager licenseManager, WebProject webProject)
        {
            this._tpm = tpm;
            this._licenseManager = licenseManager;
            this._webProject = webProject;
        }

        #endregion Constructors and Destructors

        #region Properties

        /// <summary>
        /// Atomic view of _insideFilling; reads and writes go through Interlocked so the
        /// thread-pool worker and callers of Refill see each other's updates.
        /// </summary>
        private bool insideFilling
        {
            get
            {
                return Interlocked.Read(ref this._insideFilling) != 0;
            }

            set
            {
                Interlocked.Exchange(ref this._insideFilling, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Atomic view of _hasFilled; ensureFilled tests it under _thisLock to decide whether a
        /// synchronous fill is still needed.
        /// </summary>
        private bool hasFilled
        {
            get
            {
                return Interlocked.Read(ref this._hasFilled) != 0;
            }

            set
            {
                Interlocked.Exchange(ref this._hasFilled, value ? 1 : 0);
            }
        }

        /// <summary>
        /// The getter is fixed at true and the setter discards its value.
        /// </summary>
        bool IActivatableCache.IsCacheActive
        {
            get
            {
                return true;
            }

            set
            {
            }
        }

        #endregion Properties

        #region Public Methods and Operators

        /// <summary>
        /// Resets hasFilled together with the arrays so the next reader's ensureFilled runs a fresh
        /// synchronous fill. _allRootStyleCategories is not nulled here and keeps its last value
        /// until a fill replaces it.
        /// </summary>
        void IActivatableCache.ClearCache()
        {
            lock (this._thisLock)
            {
                hasFilled = false;
                this._allStyles = null;
                this._allStylesIncludingNonUserSelectables = null;
                this._allCategories = null;
                this._allArticleStyleNames = null;
                this._allLocalArticleStyleNames = null;
                this._allDatabaseStyleNames = null;
            }

            // Closes the event outside the lock; a worker that later calls Set on it hits
            // ObjectDisposedException, which Refill's worker catches.
            this._allLoadedWait.Close();
        }

        /// <summary>
        /// Flattens one entry into string keys; the referenced object is stored only by name (or
        /// form object ID) under ElementName, so deserialization can look up the project's current
        /// object instead of carrying it.
        /// </summary>
        public string SerializeToString(PageItemSelectElementInformation element)
        {
            StringDictionary dictionary = new StringDictionary();

            // Written with the invariant culture so the number is read back by
            // ConvertHelper.ToInt32 regardless of the thread's culture.
            dictionary["OrderPosition"] = element.OrderPosition.ToString(CultureInfo.InvariantCulture);
            dictionary["Name"] = element.Name;
            dictionary["UIName"] = element.UIName;
            dictionary["CategoryInternalName"] = element.CategoryInternalName;
            // Enum values are stored by name and parsed back case-insensitively with Enum.Parse.
            dictionary["ElementType"] = element.ElementType.ToString();
            dictionary["CategoryType"] = element.CategoryType.ToString();
            dictionary["Description"] = element.Description;

            dictionary["RootCategoryInternalName"] = element.RootCategoryInternalName;
            dictionary["RootCategoryUIName"] = element.RootCategoryUIName;
            dictionary["CategoryUIName"] = element.CategoryUIName;

            // Example: a Database entry whose DatabaseStyle is named "S" writes ElementName "S".
            // Any ElementType other than the three listed, including None, throws
            // ArgumentOutOfRangeException.
            switch (element.ElementType)
            {
                case PageItemSelectElementType.Article:
                    dictionary["ElementName"] = element.ArticleStyle.Name;
                    break;
                case PageItemSelectElementType.Database:
                    dictionary["ElementName"] = element.DatabaseStyle.Name;
                    break;
                case PageItemSelectElementType.Form:
                    dictionary["ElementName"] = element.Form.ObjectID;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return DictionarySerializationHelper.Serialize(dictionary);
        }

        /// <summary>
        /// A null string throws ArgumentNullException, an empty one ArgumentOutOfRangeException,
        /// and a string that deserializes to no keys returns null.
        /// </summary>
        public PageItemSelectElementInformation DeserializeFromString(string rawElement)
        {
            if (rawElement == null)
            {
                throw new ArgumentNullException("rawElement");
            }

            if (rawElement.Length <= 0)
            {
                throw new ArgumentOutOfRangeException("rawElement");
            }

            StringDictionary dictionary = DictionarySerializationHelper.Deserialize(rawElement);

            if (dictionary.Count <= 0)
            {
                return null;
            }

            // StringDictionary returns null for a missing key, so absent fields come back null. An
            // absent ElementType becomes None, which the switch below rejects with
            // ArgumentOutOfRangeException; an absent CategoryType defaults to Article.
            PageItemSelectElementInformation elementInformation = new PageItemSelectElementInformation
                                                                      {
                                                                          OrderPosition =
                                                                              ConvertHelper.ToInt32(
                                                                                  dictionary["OrderPosition"]),
                                                                          Name = dictionary["Name"],
                                                                          UIName = dictionary["UIName"],
                                                                          CategoryInternalName =
                                                                              dictionary["CategoryInternalName"],
                                                                          ElementType =
                                                                              string.IsNullOrEmpty(
                                                                                  dictionary["ElementType"])
                                                                                  ? PageItemSelectElementType.None
                                                                                  : (PageItemSelectElementType)
                                                                                    Enum.Parse(
                                                                                        typeof(
                                                                                            PageItemSelectElementType
                                                                                            ),
                                                                                        dictionary["ElementType"],
                                                                                        true),
                                                                          CategoryType =
                                                                              string.IsNullOrEmpty(
                                                                                  dictionary["CategoryType"])
                                                                                  ? PageItemSelectCategoryType.Article
                                                                                  : (PageItemSelectCategoryType)
                                                                                    Enum.Parse(
                                                                                        typeof(
                                                                                            PageItemSelectCategoryType
                                                                                            ),
                                                                                        dictionary["CategoryType"],
                                                                                        true),
                                                                          Description = dictionary["Description"],
                                                                          RootCategoryInternalName =
                                                                              dictionary["RootCategoryInternalName"],
                                                                          RootCategoryUIName =
                                                                              dictionary["RootCategoryUIName"],
                                                                          CategoryUIName = dictionary["CategoryUIName"]
                                                                      };

            // Re-resolves the element against the live project: article and database styles by
            // name with Bubble lookup, forms by object ID. An empty ElementName leaves Element
            // null.
            switch (elementInformation.ElementType)
            {
                case PageItemSelectElementType.Article:
                    elementInformation.Element = string.IsNullOrEmpty(dictionary["ElementName"])
                                                     ? null
                                                     : this._webProject.StyleManager.GetArticleStyleByName(dictionary["ElementName"], WebStyleLookupKind.Bubble);
                    break;
                case PageItemSelectElementType.Database:
                    elementInformation.Element = string.IsNullOrEmpty(dictionary["ElementName"])
                                                     ? null
                                                     : this._webProject.StyleManager.GetDatabaseStyleByName(dictionary["ElementName"], WebStyleLookupKind.Bubble);
                    break;
                case PageItemSelectElementType.Form:
                    elementInformation.Element = string.IsNullOrEmpty(dictionary["ElementName"])
                                                     ? null
                                                     : this._webProject.AssetManager.GetFormAssetByObjectID(dictionary["ElementName"]);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Returns null when the stored name no longer resolves, so a deleted or renamed style
            // or form yields no entry rather than one without an element.
            if (elementInformation.Element == null)
            {
                return null;
            }

            // UIName-/UINameIntelligent, etc. reevaluation.
            PageItemSelectElementInformation recalculatedElement = elementInformation.Recalculate();
            return recalculatedElement;
        }

        /// <summary>
        /// Waits for any pending background fill, ensures data exists, then returns the cached
        /// array itself, not a copy; callers must not modify it.
        /// </summary>
        private IEnumerable<PageItemSelectElementInformation> getAllStyles(bool onlyUserSelectable)
        {
            ThreadingHelper.SafeWaitOne(this._allLoadedWait, ThreadingHelper.DefaultWaitMilliseconds);
            this.ensureFilled();
            return onlyUserSelectable ? this._allStyles : this._allStylesIncludingNonUserSelectables;
        }

        /// <summary>
        /// For All the cached array is returned directly; otherwise the value is used as a bit
        /// mask. Example: passing Article|Form keeps every category whose CategoryType shares a bit
        /// with either. Only categories that occur among user-selectable entries are available.
        /// </summary>
        public IEnumerable<PageItemSelectCategoryInformation> GetAllCategories(PageItemSelectCategoryType allowedCategoryTypes)
        {
            ThreadingHelper.SafeWaitOne(this._allLoadedWait, ThreadingHelper.DefaultWaitMilliseconds);
            this.ensureFilled();

            if (allowedCategoryTypes == PageItemSelectCategoryType.All)
            {
                return this._allCategories;
            }

            List<PageItemSelectCategoryInformation> result = new List<PageItemSelectCategoryInformation>();

            foreach (PageItemSelectCategoryInformation categoryInformation in this._allCategories)
            {
                // Any overlapping bit is enough, so a category type combining several flags
                // matches if one of them is allowed.
                if ((allowedCategoryTypes & categoryInformation.CategoryType) != 0)
                {
                    result.Add(categoryInformation);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Null throws ArgumentNullException and empty throws ArgumentOutOfRangeException. The
        /// search is case-insensitive over the sorted array, so when two entries share a name (for
        /// example a project style and a widget style), the one with the lower OrderPosition is
        /// returned.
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

            return
                this.getAllStyles(onlyUserSelectable).FirstOrDefault(
                    style => string.Compare(style.Name, styleName, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        /// <summary>
        /// Matches on CategoryType plus exact, case-sensitive equality between the entry's
        /// CategoryInternalName and the category's RawEntryName; the result is a new array.
        /// </summary>
        public IEnumerable<PageItemSelectElementInformation> GetStylesForCategory(PageItemSelectCategoryInformation categoryInformation, bool onlyUserSelectable)
        {
            return
                (from elementInformation in this.getAllStyles(onlyUserSelectable)
                 where
                     elementInformation.CategoryType == categoryInformation.CategoryType
                     &&
                     elementInformation.CategoryInternalName == categoryInformation.RawEntryName
                 select elementInformation).ToArray();
        }

        /// <summary>
        /// Does nothing while a fill is pending or running. The flags and the fresh event are set
        /// before queuing, so readers arriving immediately wait on the new event instead of passing
        /// a previously set one.
        /// </summary>
        public void Refill()
        {
            if (!this.insideFilling)
            {
                this._allLoadedWait = new ManualResetEvent(false);
                this.hasFilled = false;
                this.insideFilling = true;

                // The worker takes _thisLock for the fill, and the finally block sets the event
                // even when syncFill throws, so waiting readers are released either way.
                // ObjectDisposedException is swallowed for the case where ClearCache closed the
                // event meanwhile.
                this._tpm.QueueWorkItem(
                    param0 =>
                        {
                            try
                            {
                                lock (this._thisLock)
                                {
                                    this.syncFill();
                                }
                            }
                            finally
                            {
                                try
                                {
                                    this._allLoadedWait.Set();
                                }
                                catch (ObjectDisposedException)
                                {
                                }
                            }
                        });
            }
        }

        /// <summary>
        /// The caller must hold _thisLock. The order of assignments matters: root categories come
        /// first because addStyles reads them through getRootCategoryUIName and
        /// getChildCategoryUIName, and categories come after _allStyles because they are derived
        /// from it. If any step throws, hasFilled stays false so the next ensureFilled retries,
        /// while arrays assigned before the failure keep their new values.
        /// </summary>
        private void syncFill()
        {
            this.insideFilling = true;
            try
            {
                this._allRootStyleCategories = doGetAllRootStyleCategories(this._webProject);
                this._allStyles = this.doGetAllStyles(this._webProject, true);
                this._allStylesIncludingNonUserSelectables = this.doGetAllStyles(this._webProject, false);
                this._allCategories = doCreateCategories(this._allStyles, this._allRootStyleCategories);
                this._allArticleStyleNames = doGetAllArticleStyleNames(this._webProject);
                this._allLocalArticleStyleNames = doGetAllLocalArticleStyleNames(this._webProject);
                this._allDatabaseStyleNames = doGetAllDatabaseStyleNames(this._webProject);

                this.hasFilled = true;
            }
            finally
            {
                this.insideFilling = false;
            }
        }

        /// <summary>
        /// Snapshot of the widget project's root categories as an array.
        /// </summary>
        private static WebStyleRootCategory[] doGetAllRootStyleCategories(WebProject webProject)
        {
            return webProject.WidgetsWebProject.SettingsGeneral.RootStyleCategories.ToArray();
        }

        /// <summary>
        /// Article style names of every visibility, using StyleManager's default lookup kind.
        /// </summary>
        private static string[] doGetAllArticleStyleNames(WebProject webProject)
        {
            return webProject.StyleManager.GetAllArticleStyleNames(WebStyleVisibilityKind.All);
        }

        /// <summary>
        /// Same query restricted to DirectOnly lookup; GetArticleStyleNamesAllowedForPageInArea
        /// falls back to these names when an area lists no valid styles.
        /// </summary>
        private static string[] doGetAllLocalArticleStyleNames(WebProject webProject)
        {
            return webProject.StyleManager.GetAllArticleStyleNames(WebStyleVisibilityKind.All, WebStyleLookupKind.DirectOnly);
        }

        /// <summary>
        /// Database style names of every visibility, looked up with Bubble.
        /// </summary>
        private static string[] doGetAllDatabaseStyleNames(WebProject webProject)
        {
            return webProject.StyleManager.GetAllDatabaseStyleNames(
                WebStyleVisibilityKind.All,
                WebStyleLookupKind.Bubble);
        }

        /// <summary>
        /// Produces one category per distinct (CategoryType, CategoryInternalName) pair found among
        /// the entries, gives each the order position of a matching child category, and sorts the
        /// result.
        /// </summary>
        private static PageItemSelectCategoryInformation[] doCreateCategories(
            IEnumerable<PageItemSelectElementInformation> allStyles,
            ICollection<WebStyleRootCategory> allRootStyleCategories)
        {
            List<PageItemSelectCategoryInformation> result = new List<PageItemSelectCategoryInformation>();

            foreach (PageItemSelectElementInformation styleInfo in allStyles)
            {
                PageItemSelectCategoryInformation potentialCategory = new PageItemSelectCategoryInformation
                                                                          {
                                                                              CategoryType =
                                                                                  styleInfo.CategoryType,
                                                                              CategoryInternalName =
                                                                                  styleInfo.CategoryInternalName
                                                                          };

                // Linear duplicate check. Example: entries with (Article, "n"), (Article, "n") and
                // (Widget, "n") yield two categories, Article/"n" and Widget/"n".
                if (
                    result.FindIndex(
                        x =>
                        x.CategoryType == potentialCategory.CategoryType
                        &&
                        x.CategoryInternalName == potentialCategory.CategoryInternalName) < 0)
                {
                    // OrderPosition is linked to the categories.
                    WebStyleChildCategory webStyleChildCategory = null;

                    // Searches every root category regardless of the entry's own root, with
                    // case-sensitive equality; the first root containing a child of that internal
                    // name supplies the position.
                    foreach (WebStyleRootCategory webStyleRootCategory in allRootStyleCategories)
                    {
                        WebStyleChildCategoryCollection childCategories = webStyleRootCategory.ChildCategories;
                        webStyleChildCategory =
                            childCategories.FirstOrDefault(
                                cc => cc.InternalName == potentialCategory.CategoryInternalName);
                        if (webStyleChildCategory != null)
                        {
                            break;
                        }
                    }

                    // Without a matching child, ThirdOrderPosition stays at its default.
                    if (webStyleChildCategory != null)
                    {
                        potentialCategory.ThirdOrderPosition = webStyleChildCategory.OrderPosition;
                    }

                    result.Add(potentialCategory);
                }
            }

            // Sorted by the numeric value of CategoryType, then by CompareItem, then by ordinal
            // CategoryInternalName so equal positions still give a fixed order.
            result.Sort((x, y) =>
            {
                int xByCategoryType = ((int)x.CategoryType) .CompareTo((int)y.CategoryType);
                if (xByCategoryType == 0)
                {
                    int xByPosition = x.CompareItem.CompareTo(y.CompareItem);
                    if (xByPosition != 0)
                    {
                        return xByPosition;
                    }

                    return string.CompareOrdinal(x.CategoryInternalName, y.CategoryInternalName);
                }

                return xByCategoryType;
            });

            return result.ToArray();
        }

        /// <summary>
        /// Collects five sources in turn: project article styles, project database styles, widget
        /// article styles, widget database styles (both filed under Widget) and form assets, then
        /// sorts them all together.
        /// </summary>
        private PageItemSelectElementInformation[] doGetAllStyles(WebProject webProject, bool onlyUserSelectable)
        {
            List<PageItemSelectElementInformation> result = new List<PageItemSelectElementInformation>();

            // The project queries pass onlyUserSelectable through and ask for Normal visibility.
            IEnumerable<WebStyleBase> validArticleStylesIntelli1 = webProject.PageManager.GetValidArticleStylesIntelli(WebStyleManager.AllCategoryName, new string[] { }, onlyUserSelectable, WebStyleVisibilityKind.Normal);
            this.addStyles(result, validArticleStylesIntelli1, PageItemSelectCategoryType.Article, PageItemSelectElementType.Article, onlyUserSelectable);


            IEnumerable<WebStyleBase> validDatabaseStylesIntelli1 = webProject.PageManager.GetValidDatabaseStylesIntelli(WebStyleManager.AllCategoryName, new string[] { }, onlyUserSelectable, WebStyleVisibilityKind.Normal);
            this.addStyles(
                result,
                validDatabaseStylesIntelli1, 
                PageItemSelectCategoryType.Database,
                PageItemSelectElementType.Database,
                onlyUserSelectable);


            // The widget project is queried with true and Internal visibility whatever
            // onlyUserSelectable is; addStyles still applies the selectability and license filter
            // with the caller's flag.
            IEnumerable<WebStyleBase> validArticleStylesIntelli2 = webProject.WidgetsWebProject.PageManager.GetValidArticleStylesIntelli(WebStyleManager.AllCategoryName, new string[] { }, true, WebStyleVisibilityKind.Internal);
            this.addStyles(
                result,
                validArticleStylesIntelli2, 
                PageItemSelectCategoryType.Widget,
                PageItemSelectElementType.Article,
                onlyUserSelectable);



            IEnumerable<WebStyleBase> validDatabaseStylesIntelli2 = webProject.WidgetsWebProject.PageManager.GetValidDatabaseStylesIntelli(WebStyleManager.AllCategoryName, new string[] { }, true, WebStyleVisibilityKind.Internal);
            this.addStyles(
                result,
                validDatabaseStylesIntelli2, 
                PageItemSelectCategoryType.Widget,
                PageItemSelectElementType.Database,
                onlyUserSelectable);


            // Forms go through the static overload, which does no license or selectability check.
            WebFormAssetCollection allFormAssets = webProject.AssetManager.GetAllFormAssets();
            addStyles(
                result,
                allFormAssets.ToArray(),
                PageItemSelectCategoryType.Form,
                PageItemSelectElementType.Form);
            
            // OrderPosition first, then ordinal Name. List.Sort is not stable, so entries equal in
            // both have no guaranteed relative order.
            result.Sort((x, y) =>
            {
                int xByOrderPosition = x.OrderPosition.CompareTo(y.OrderPosition);
                if (xByOrderPosition != 0)
                {
                    return xByOrderPosition;
                }

                return string.CompareOrdinal(x.Name, y.Name);
            });

            return result.ToArray();
        }

        /// <summary>
        /// Skips styles that fail hasSufficientLicenseToInsertStyle and adds the rest as entries
        /// whose root and child category UI names are resolved against _allRootStyleCategories,
        /// which must already be loaded. The entry added is the one Recalculate returns.
        /// </summary>
        private void addStyles(
            ICollection<PageItemSelectElementInformation> result,
            IEnumerable<WebStyleBase> styles,
            PageItemSelectCategoryType categoryType,
            PageItemSelectElementType elementType,
            bool onlyUserSelectable)
        {
            foreach (WebStyleBase style in styles)
            {
                if (!this.hasSufficientLicenseToInsertStyle(style, onlyUserSelectable))
                {
                    continue;
                }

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
                            // widget root/child category.
                            RootCategoryInternalName = style.RootCategoryInternalName,
                            RootCategoryUIName =
                                this.getRootCategoryUIName(style.RootCategoryInternalName),
                            CategoryInternalName = style.ChildCategoryInternalName,
                            CategoryUIName =
                                this.getChildCategoryUIName(
                                style.RootCategoryInternalName,
                                style.ChildCategoryInternalName)
                        }.Recalculate());
            }
        }

        /// <summary>
        /// First root whose InternalName matches ignoring case (ordinal); with no match, including
        /// a null name, WebStyleRootCategory.DefaultName is returned.
        /// </summary>
        private string getRootCategoryUIName(string rootCategoryInternalName)
        {
            foreach (WebStyleRootCategory styleCategory in this._allRootStyleCategories)
            {
                if (string.Compare(
                        styleCategory.InternalName,
                        rootCategoryInternalName,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return styleCategory.UIName;
                }
            }

            return WebStyleRootCategory.DefaultName;
        }

        /// <summary>
        /// The root loop does not break, so if several roots match ignoring case the last one is
        /// used. An unknown root or an unknown child both give WebStyleChildCategory.DefaultName.
        /// </summary>
        private string getChildCategoryUIName(string rootCategoryInternalName, string childCategoryInternalName)
        {
            WebStyleRootCategory parentCategory = null;

            foreach (WebStyleRootCategory styleCategory in this._allRootStyleCategories)
            {
                if (string.Compare(
                        styleCategory.InternalName,
                        rootCategoryInternalName,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    parentCategory = styleCategory;
                }
            }

            if (parentCategory == null)
            {
                return WebStyleChildCategory.DefaultName;
            }

            foreach (WebStyleChildCategory childCategory in parentCategory.ChildCategories)
            {
                if (string.Compare(
                        childCategory.InternalName,
                        childCategoryInternalName,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return childCategory.UIName;
                }
            }

            return WebStyleChildCategory.DefaultName;
        }

        /// <summary>
        /// Overload for form assets: each form becomes an entry using its Name for both names and
        /// its CategoryName for both category names. OrderPosition and the root category fields are
        /// left at their defaults.
        /// </summary>
        private static void addStyles(
            ICollection<PageItemSelectElementInformation> result,
            IEnumerable<WebFormAsset> formAssets,
            PageItemSelectCategoryType categoryType,
            PageItemSelectElementType elementType)
        {
            foreach (WebFormAsset formAsset in formAssets)
            {
                result.Add(
                    new PageItemSelectElementInformation
                        {
                            Name = formAsset.Name,
                            UIName = formAsset.Name,
                            Description = formAsset.SummaryIntelligent,
                            CategoryInternalName = formAsset.CategoryName,
                            CategoryUIName = formAsset.CategoryName,
                            CategoryType = categoryType,
                            ElementType = elementType,
                            Element = formAsset
                        }.Recalculate());
            }
        }

        /// <summary>
        /// Both parts must hold. Example: onlyUserSelectable false, a non-selectable style with
        /// RequiredFeature None passes; onlyUserSelectable true, a selectable style whose feature
        /// the license manager lacks is rejected.
        /// </summary>
        private bool hasSufficientLicenseToInsertStyle(WebStyleBase style, bool onlyUserSelectable)
        {
            return (!onlyUserSelectable || style.IsUserSelectable)
                   &&
                   (style.RequiredFeature == FeatureTypes.None
                    || this._licenseManager.HasFeature(style.RequiredFeature));
        }

        /// <summary>
        /// Returns the cached array itself; all callers share it.
        /// </summary>
        public string[] GetAllArticleStyleNames()
        {
            ThreadingHelper.SafeWaitOne(this._allLoadedWait, ThreadingHelper.DefaultWaitMilliseconds);
            this.ensureFilled();
            return this._allArticleStyleNames;
        }

        public string[] GetAllLocalArticleStyleNames()
        {
            ThreadingHelper.SafeWaitOne(this._allLoadedWait, ThreadingHelper.DefaultWaitMilliseconds);
            this.ensureFilled();
            return this._allLocalArticleStyleNames;
        }

        /// <summary>
        /// Returns the cached string array typed as a sequence.
        /// </summary>
        public IEnumerable<string> GetAllDatabaseStyleNames()
        {
            ThreadingHelper.SafeWaitOne(this._allLoadedWait, ThreadingHelper.DefaultWaitMilliseconds);
            this.ensureFilled();

            return this._allDatabaseStyleNames;
        }

        /// <summary>
        /// Because the background worker holds _thisLock for the whole fill, a reader whose wait
        /// timed out blocks here until that fill ends and then finds hasFilled set, so it does not
        /// fill a second time.
        /// </summary>
        private void ensureFilled()
        {
            ThreadingHelper.SafeWaitOne(this._allLoadedWait, ThreadingHelper.DefaultWaitMilliseconds);
            lock (this._thisLock)
            {
                if (!this.hasFilled)
                {
                    this.syncFill();
                }
            }
        }

        /// <summary>
        /// The &amp;&amp; binds tighter than ||: an entry matches when its root name equals
        /// rootCategory.InternalName exactly, or when its root name is null or empty and
        /// rootCategory is the default category. Form entries have no root name, so they appear
        /// only under the default category.
        /// </summary>
        public PageItemSelectElementInformation[] GetStylesForRootCategory(WebStyleRootCategory rootCategory, bool onlyUserSelectable)
        {
            ThreadingHelper.SafeWaitOne(this._allLoadedWait, ThreadingHelper.DefaultWaitMilliseconds);
            this.ensureFilled();

            return
                (from ei in this.getAllStyles(onlyUserSelectable) where ei.RootCategoryInternalName == rootCategory.InternalName || string.IsNullOrEmpty(ei.RootCategoryInternalName) && rootCategory.IsDefaultCategory select ei)
                    .ToArray();
        }

        /// <summary>
        /// Returns the cached array itself after the usual wait and fill check.
        /// </summary>
        public WebStyleRootCategory[] GetAllRootStyleCategories()
        {
            ThreadingHelper.SafeWaitOne(this._allLoadedWait, ThreadingHelper.DefaultWaitMilliseconds);
            this.ensureFilled();

            return this._allRootStyleCategories;
        }

        /// <summary>
        /// Does not wait or fill, so it reads _allRootStyleCategories as left by an earlier fill.
        /// Null styles give an empty array. Each entry contributes at most one child, taken from
        /// the first root matching ignoring case that contains its child name, so entries sharing a
        /// category add that child repeatedly. The result is ordered by the child category type's
        /// default comparison.
        /// </summary>
        public WebStyleChildCategory[] GetChildCategories(PageItemSelectElementInformation[] styles)
        {
            List<WebStyleChildCategory> result = new List<WebStyleChildCategory>();

            if (styles != null)
            {
                foreach (PageItemSelectElementInformation styleInfo in styles)
                {
                    foreach (WebStyleRootCategory rootCategory in this._allRootStyleCategories)
                    {
                        if (
                            string.Compare(
                                styleInfo.RootCategoryInternalName,
                                rootCategory.InternalName,
                                StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            WebStyleChildCategory childCategory =
                                rootCategory.ChildCategories.GetByInternalName(styleInfo.CategoryInternalName);

                            if (childCategory != null)
                            {
                                result.Add(childCategory);
                                break;
                            }
                        }
                    }
                }
            }

            result.Sort();
            return result.ToArray();
        }

        /// <summary>
        /// Looks up each name with GetStyleByName, which throws on a null or empty name, and stops
        /// at the first found entry whose root name equals the category's InternalName exactly.
        /// </summary>
        public bool HasValidArticleStylesInRootCategory(WebStyleRootCategory rootCategory, string[] validArticleStyleNames, bool onlyUserSelectable)
        {
            return
                (from x in validArticleStyleNames select this.GetStyleByName(x, onlyUserSelectable)).Any(
                    articleStyle =>
                    articleStyle != null && articleStyle.RootCategoryInternalName == rootCategory.InternalName);
        }

        /// <summary>
        /// Keeps Form, Article and Widget entries, so Database entries never appear, then applies
        /// each entry's IsAllowedForArea check to the given name.
        /// </summary>
        public string[] GetAllAllowedArticleStyleNamesForArea(string areaName, bool onlyUserSelectable)
        {
            return
                (from articleStyle in getAllStyles(onlyUserSelectable)
                 where
                     articleStyle.CategoryType == PageItemSelectCategoryType.Form
                     ||
                     articleStyle.CategoryType == PageItemSelectCategoryType.Article
                     ||
                     articleStyle.CategoryType == PageItemSelectCategoryType.Widget
                 where articleStyle.IsAllowedForArea(areaName)
                 select articleStyle.Name).ToArray();
        }

        /// <summary>
        /// Starts with the area's own valid article styles, or, when that list is empty, all local
        /// article names. It then appends the names allowed for the beautified area name and all
        /// database style names. Duplicates are kept: area list ["A"], area-allowed ["A","B"],
        /// database ["D"] gives ["A","A","B","D"].
        /// </summary>
        public string[] GetArticleStyleNamesAllowedForPageInArea(WebPage page, string areaName, bool onlyUserSelectable)
        {
            WebPageAreaInfoCollection areaInfos = this._webProject.SettingsTemplateLink.PrimaryTemplateProject.GetAreaInfos(page);

            // The area is looked up by its raw name; only the allowed-for-area filter below uses
            // the beautified name.
            WebPageAreaInfo webPageAreaInfo = areaInfos.AreaInfos[areaName];

            string[] validArticleStyleNames = webPageAreaInfo.ValidArticleStyles.ToArray();

            List<string> result = new List<string>();

            if (validArticleStyleNames.Length > 0)
            {
                result.AddRange(validArticleStyleNames);
            }

            // Complements the check above, so exactly one of the two sources is added.
            if (validArticleStyleNames.Length <= 0)
            {
                result.AddRange(this.GetAllLocalArticleStyleNames());
            }

            // IsAllowedForArea is given the beautified name, not the raw one.
            string beautifiedAreaName = WebPageItem.BeautifyAreaName(areaName);
            result.AddRange(this.GetAllAllowedArticleStyleNamesForArea(beautifiedAreaName, onlyUserSelectable));

            // Add all database styles to make sure the ones embedded within valid article styles are available as well.
            result.AddRange(this.GetAllDatabaseStyleNames());

            return result.ToArray();
        }

        /// <summary>
        /// Rebuilds the full allowed list on every call, then compares names case-insensitively
        /// using the invariant culture.
        /// </summary>
        public bool IsArticleStyleAllowedForPageInArea(
            WebPage page,
            string areaName,
            string styleName,
            bool onlyUserSelectable)
        {
            string[] validStyleNames = this.GetArticleStyleNamesAllowedForPageInArea(page, areaName, onlyUserSelectable);

            return validStyleNames.Any(name => string.Equals(styleName, name, StringComparison.InvariantCultureIgnoreCase));
        }

        #endregion Public Methods and Operators
    }
}
