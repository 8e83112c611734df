/*
 * Wraps a web page item, either an article or a database, for COM-visible scripting by forwarding
 * informational, navigational, naming, administrative, lifecycle, position and URL properties to
 * the wrapped item on every read. Navigational properties build a new script wrapper around the
 * related object each time and return null when that object is missing. Construct chooses the
 * concrete wrapper from the item's runtime type, and InheritedFromPageItem relies on it.
 * GetWebArticleOverviewArticles turns the article's first overview field definition into an SQL
 * filter, loads the matching items, keeps the active ones, optionally sorts them and wraps the
 * result. Store, Delete and SetInactive write changes back using the script context's store
 * information.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    /// <summary>
    /// PageItems comprises both Article and Databse objects by now.
    /// </summary>
    [ComVisible(true)]
    public class WebPageItemScriptObject: BaseScriptObject
    {
        #region *** Constructors ***

        /// <summary>
        /// The wrapped item, set once; properties read from it on demand, so they reflect changes
        /// made to the item after this wrapper was created.
        /// </summary>
        readonly WebPageItem _associatedObject;

        /// <summary>
        /// Protected, so instances come only from subclasses; Construct picks the subclass matching
        /// the item's runtime type.
        /// </summary>
        protected WebPageItemScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, 
            WebPageItem associatedObject) : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }

        #endregion
        #region *** Own properties ***

        /// <summary>
        /// Gives subclasses access to the wrapped item.
        /// </summary>
        protected WebPageItem AssociatedObject
        {
            get
            {
                return _associatedObject;
            }
        }

        #endregion
        #region *** Script properties - Informational ***

        /// <summary>
        /// Subclasses replace this name; the database wrapper, for example, reports CurrentDatabase
        /// instead.
        /// </summary>
        public override string NameForScript
        {
            get
            {
                return "CurrentPageItem";
            }
        }
        public bool IsEmpty
        {
            get
            {
                return _associatedObject.IsEmpty;
            }
        }
        public string StyleName
        {
            get
            {
                return _associatedObject.StyleName;
            }
        }
        public bool IsNormalOrEntailRootArticle
        {
            get
            {
                return _associatedObject.IsNormalOrEntailRootArticle;
            }
        }
        public bool IsEntailRootArticle
        {
            get
            {
                return _associatedObject.IsEntailRootArticle;
            }
        }
        public bool IsUnghostedGhostArticle
        {
            get
            {
                return _associatedObject.IsUnghostedGhostArticle;
            }
        }
        /// <summary>
        /// Reads IsRealGhostArticle, which the item keeps separate from IsUnghostedGhostArticle
        /// exposed just above.
        /// </summary>
        public bool IsGhostArticle
        {
            get
            {
                return _associatedObject.IsRealGhostArticle;
            }
        }

        #endregion
        #region *** Script properties - Navigational ***

        public SimplifiedWebPageScriptObject Page
        {
            get
            {
                var thePage = _associatedObject.Page;
                if (thePage != null)
                {
                    // A new wrapper is created on each read, so repeated reads return distinct
                    // objects.
                    return new SimplifiedWebPageScriptObject(Host, RealScriptContext, thePage);
                }
                else
                {
                    return null;
                }
            }
        }
        public WebPageItemScriptObject InheritedFromPageItem
        {
            get
            {
                var item = _associatedObject.InheritedFromPageItem;
                if (item != null)
                {
                    // Uses Construct so the inherited item gets the wrapper for its runtime type;
                    // Construct returns null when that type is neither article nor database.
                    return WebPageItemScriptObject.Construct(Host, RealScriptContext, item);
                }
                else
                {
                    return null;
                }
            }
        }
        public WebParagraphScriptObject Paragraph
        {
            get
            {
                var paragraph = _associatedObject.Paragraph;
                if (paragraph != null)
                {
                    return new WebParagraphScriptObject(Host, RealScriptContext, paragraph);
                }
                else
                {
                    return null;
                }
            }
        }
        public WebParagraphColumnScriptObject ParagraphColumn
        {
            get
            {
                var paragraphColumn = _associatedObject.ParagraphColumn;
                if (paragraphColumn != null)
                {
                    return new WebParagraphColumnScriptObject(Host, RealScriptContext, paragraphColumn);
                }
                else
                {
                    return null;
                }
            }
        }
        public bool UseInheritanceFromParent
        {
            get
            {
                return _associatedObject.UseInheritanceFromParent;
            }
        }
        public bool UseInheritanceToChildren
        {
            get
            {
                return _associatedObject.UseInheritanceToChildren;
            }
        }
        public bool IsArticle
        {
            get
            {
                // IsArticle and IsDatabase test the item's Type value, whereas Construct decides
                // by runtime class.
                return _associatedObject.Type == PageItemType.Article;
            }
        }
        public bool IsDatabase
        {
            get
            {
                return _associatedObject.Type == PageItemType.Database;
            }
        }
        public int ID
        {
            get
            {
                return _associatedObject.ID;
            }
        }
        public int PageID
        {
            get
            {
                return _associatedObject.PageID;
            }
        }
        public int ParagraphID
        {
            get
            {
                return _associatedObject.ParagraphID;
            }
        }
        public int ParagraphColumnID
        {
            get
            {
                return _associatedObject.ParagraphColumnID;
            }
        }
        public string AreaName
        {
            get
            {
                return _associatedObject.AreaName;
            }
        }
        public string AreaNameIntelligent
        {
            get
            {
                return _associatedObject.AreaNameIntelligent;
            }
        }
        public PageItemMetaInfo MetaInfo
        {
            get
            {
                return _associatedObject.MetaInfo;
            }
        }

        #endregion
        #region *** Script properties - Name ***

        public string Name
        {
            get
            {
                return _associatedObject.Name;
            }
        }
        public string NameAlign
        {
            get
            {
                return _associatedObject.NameAlign;
            }
        }
        public string NameLevel
        {
            get
            {
                return _associatedObject.NameLevel;
            }
        }
        public string ObjectID
        {
            get
            {
                return _associatedObject.ObjectID;
            }
        }

        #endregion
        #region *** Script properties - Administrative ***

        public DateTime CreateDate
        {
            get
            {
                return _associatedObject.CreateDate;
            }
        }
        public DateTime ModifyDate
        {
            get
            {
                return _associatedObject.ModifyDate;
            }
        }
        public string CreatorName
        {
            get
            {
                return _associatedObject.CreatorName;
            }
        }
        public string LastEditorName
        {
            get
            {
                return _associatedObject.LastEditorName;
            }
        }

        #endregion
        #region *** Script properties - Life ***

        public bool IsActive
        {
            get
            {
                // Evaluated by WebPageItemManager.IsItemActive rather than read from the item, the
                // same test that filters overview articles below.
                return WebPageItemManager.IsItemActive(_associatedObject);
            }
        }
        public DateTime ActiveBegin
        {
            get
            {
                return _associatedObject.ActiveBegin;
            }
        }
        public DateTime ActiveEnd
        {
            get
            {
                return _associatedObject.ActiveEnd;
            }
        }

        #endregion
        #region *** Script properties - Position ***

        public int OrderPosition
        {
            get
            {
                return _associatedObject.OrderPosition;
            }
        }

        #endregion
        #region *** Script properties - Url ***

        public string Url
        {
            get
            {
                // Appends the item's anchor from RenderingHelper.MakeAnchor to the page URL; when
                // the item has no page, Page is null and this read throws a
                // NullReferenceException, as do the two URL properties below.
                return Page.Url + RenderingHelper.MakeAnchor(_associatedObject);
            }
        }
        public string AbsoluteUrl
        {
            get
            {
                return Page.AbsoluteUrl + RenderingHelper.MakeAnchor(_associatedObject);
            }
        }
        public string AbsoluteUrlWithoutServer
        {
            get
            {
                return Page.AbsoluteUrlWithoutServer + RenderingHelper.MakeAnchor(_associatedObject);
            }
        }

        #endregion
        #region *** Script functions ***

        /// <summary>
        /// Persists the item with the store information carried by the current script context;
        /// Delete uses the same information.
        /// </summary>
        public void Store()
        {
            _associatedObject.Store(RealScriptContext.ContextStoreInformation);
        }
        public void Delete()
        {
            _associatedObject.Delete(RealScriptContext.ContextStoreInformation);
        }
        public int GetAbsoluteOutputSiblingIndex()
        {
            return _associatedObject.GetAbsoluteOutputSiblingIndex();
        }
        /// <summary>
        /// Clears the active flag and stores at once, so scripts need no separate Store call for
        /// the change to persist.
        /// </summary>
        public void SetInactive()
        {
            _associatedObject.IsActive = false;
            _associatedObject.Store(RealScriptContext.ContextStoreInformation);
        }

        #endregion
        #region *** Construction functions ***

        /// <summary>
        /// Tries article first, then database; any other item type yields null, and a null pageItem
        /// also yields null because both as casts fail.
        /// </summary>
        public static WebPageItemScriptObject Construct(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
            WebPageItem pageItem)
        {
            #region *** Process articles ***

            var article = pageItem as Webbing.PageItems.Articles.WebArticle;

            if (article == null)
            {
                #region *** Process databases ***

                var database = pageItem as WebDatabase;

                if (database != null)
                {
                    // Scripts receive the simplified database wrapper here, not
                    // WebDatabaseScriptObject.
                    return new SimplifiedWebDatabaseScriptObject(host, scriptContext, database);
                }
                else
                {
                    return null;
                }

                #endregion
            }
            else
            {
                return new SimplifiedWebArticleScriptObject(host, scriptContext, article);
            }

            #endregion
        }
        public WebPageItemCollectionScriptObject GetWebArticleOverviewArticles(string additionalFilterCondition)
        {
            // Overview lookups only apply to articles; a database item makes this throw with the
            // resource message.
            var thisWebArticle = _associatedObject as Webbing.PageItems.Articles.WebArticle;

            if (thisWebArticle == null)
            {
                throw new Exception(Properties.Resources.WebPageItemScriptObject_NoArticle);
            }

            //
            // Find first field definition representing a web article overview field
            //
            var fieldDefinition = thisWebArticle.ElementStyle.FieldDefinitions.
                FirstOrDefault(
                    definition => definition.FieldType ==
                        StyleFieldType.WebArticleOverview);

            // Only the first overview field definition in the element style is used; a style
            // without one makes the call throw.
            if (fieldDefinition == null)
            {
                throw new Exception(Properties.Resources.WebPageItemScriptObject_GetWebArticleOverviewArticles_NoOverview);
            }

            // The calculator combines the project, the chosen field definition and this article's
            // field values to derive the SQL filter and the sort choice used below.
            var calculator = new WebArticleOverviewFilterCalculator(
                _associatedObject.WebProject,
                fieldDefinition,
                thisWebArticle.Values);

            //
            // Get only active articles
            //
            string condition = calculator.GetFullSqlCode(
                additionalFilterCondition);

            // The condition already includes the caller's additional filter, and retrieval is
            // restricted to OnlyActive mode before the activity test that follows.
            var filteredPageItems = _associatedObject.WebProject.
                PageItemManager.GetItemsBySql(condition,
                Webbing.Pages.PageRetrieveActiveMode.OnlyActive);

            //
            // Also apply filter dates to get only active articles
            //
            var returnPageItems = new WebPageItemCollection();

            // A null result from the query leaves an empty collection rather than failing.
            if (filteredPageItems != null)
            {
                returnPageItems.AddRange(filteredPageItems.Where(WebPageItemManager.IsItemActive));
            }

            //
            // Apply sort now
            //
            bool doUseOrderPosition;

            // Sorting happens only when the calculator asks for it; doUseOrderPosition is passed
            // to FullSort to decide whether order position takes part, and otherwise the query
            // order is kept.
            if (calculator.WantSortByOrderPosition(out doUseOrderPosition))
            {
                returnPageItems.FullSort(doUseOrderPosition);
            }

            //
            // Construct the WebPageItemScriptObjectCollection
            //
            var retCollection = new WebPageItemCollectionScriptObject(
                Host,
                RealScriptContext, 
                returnPageItems);

            // The wrapper holds the freshly built WebPageItemCollection, so later changes to it by
            // scripts do not touch the project's items list.
            return retCollection;
        }

        #endregion
    }
}
