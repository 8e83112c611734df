/*
 * Makes sure the project's search_location_link global attribute points to a page that holds a
 * search-result article. The current target is accepted when the attribute is a page object ID
 * whose page already has such an article. Otherwise the code finds or creates the page, adds an
 * article in a search-result style if none is there, links it to a paragraph and column, and
 * rewrites the attribute. Search-result articles are recognised by style meta info or by an
 * _internalType default of sitesearch.
 */
using System;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	public sealed class SearchPageController
	{
		private readonly WebProject _project;

		public SearchPageController(WebProject project)
		{
			_project = project;
		}

		/// <summary>
		/// Returns true only when the attribute was written; false means either that the existing
		/// target already qualifies or that no search-result style or page area was available.
		/// </summary>
		public bool CheckEnsureSearchPagePresend()
		{
			String pageObjectID = _project.AttributeManager.GetGlobalAttribute("search_location_link");

			if (!isPageObjectID(pageObjectID) || !doesPageContainSearchResult(pageObjectID))
			{
				// A page object ID is reduced to its page ID; any other value, including null or
				// empty, is passed to the lookup unchanged.
				WebPage page = _project.PageManager.GetPageByObjectIDLazy(isPageObjectID(pageObjectID) ? WebHelper.ExtractObjectIDString(pageObjectID, ObjectType.Page) : pageObjectID);

				if (page == null)	
				{
					WebProjectFolderCollection possibleFolders = _project.PageManager.GetAllProjectFolders();
					// The new page goes into the first project folder, so at least one folder is
					// assumed to exist.
					WebProjectFolder parentFolder = possibleFolders[0];

					page = _project.PageManager.FactorNewPage();
					// New pages are hidden and placed after the folder's current last child, e.g.
					// a highest child position of 4 gives position 5.
					page.ObjectID = String.Empty;
					page.Name = Resources.SearchResults;
					page.IsVisible = false;
					page.OrderPosition = _project.PageManager.GetMaxChildPosition(parentFolder) + 1;				
					page.ParentPage = parentFolder;
					page.Store();
				}

                // A page that already has a search-result article keeps that article and is only
                // re-linked.
                WebArticle searchResultArticle = getSearchResultArticleOnPage(page);

                if (searchResultArticle == null)
                {
                    WebArticleStyle[] articleStyles = _project.StyleManager.GetAllArticleStyles(WebStyleVisibilityKind.All, WebStyleLookupKind.Bubble);
                    // The first style in the bubbled list that qualifies as a search-result style
                    // is used.
                    WebArticleStyle suitableStyle = articleStyles.FirstOrDefault(isSearchResultStyle);

                    if (suitableStyle == null)
                    {
                        return false;
                    }

                    WebPageAreaInfoCollection areaInfos = _project.SettingsTemplateLink.PrimaryTemplateProject.GetAreaInfos(page);

                    if (areaInfos.AreaInfos.Count > 0)
                    {
                        // The article goes into the first of the sorted template areas, after the
                        // highest item position already in that area.
                        WebPageAreaInfo areaInfo = areaInfos.SortedValues[0];

                        searchResultArticle = new WebArticle(page)
                            {
                                PageID = page.ID,
                                AreaName = areaInfo.Name,
                                StyleName = suitableStyle.Name,
                                MetaInfo = suitableStyle.PageItemMetaInfo,
                                DontCache = suitableStyle.DontCachePageItem
                            };

                        searchResultArticle.SetDefaultItemTemplate();
                        searchResultArticle.FillRssFlagFromStyle(suitableStyle.IncludePageItemInRssFeed);

                        searchResultArticle.OrderPosition = _project.PageItemManager.GetHighestPageItemPosition(page, areaInfo.Name) + 1;
                        WebPageItemManager.FillDefaultValuesFromStyle(searchResultArticle, null, WebStyleLookupKind.Bubble);
                        searchResultArticle.Store();

                        ensureColumnAndParagraph(page, searchResultArticle);
                    }
                    else
                    {
                        return false;
                    }
                }

				// The attribute stores the page's object ID URI, so the next check can recognise
				// it as a page object ID.
				pageObjectID = page.ObjectIDUri;
				_project.AttributeManager.SetGlobalAttribute("search_location_link", pageObjectID, null);

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Gives the article a paragraph and a column when it lacks them. It reuses the first
		/// paragraph in the article's area and the first column of that paragraph before creating
		/// new ones. The article is stored only if one of the IDs changed.
		/// </summary>
		private static void ensureColumnAndParagraph(WebPage page, WebArticle article)
		{
			bool somethingChanged = false;
			WebParagraph paragraph = article.Paragraph;

			if (paragraph == null)
			{
				WebParagraphCollection paragraphes = page.GetParagraphs(article.AreaName);

				if (paragraphes.Count <= 0)
				{
					paragraph = new WebParagraph(page.WebProject)
					{
						AreaName = article.AreaName,
						PageID = page.ID
					};

					paragraph.Store();
				}
                else
                {
                    paragraph = paragraphes[0];
                }

				article.ParagraphID = paragraph.ID;
				somethingChanged = true;
			}

			{
				WebParagraphColumn paragraphColumn = article.ParagraphColumn;

				if (paragraphColumn == null)
				{
					WebParagraphColumnCollection columns = paragraph.Columns;

					if (columns.Count <= 0)
					{
						paragraphColumn = new WebParagraphColumn(page.WebProject)
						{
							ParagraphID = paragraph.ID,
							AreaName = article.AreaName,
							PageID = page.ID
						};

						paragraphColumn.Store();
					}
                    else
                    {
                        paragraphColumn = columns[0];
                    }

					article.ParagraphColumnID = paragraphColumn.ID;
					somethingChanged = true;
				}

				if (somethingChanged)
				{
					article.Store();
				}
			}
		}

		private WebArticle getSearchResultArticleOnPage(WebPage page)
		{
			// Items that are not articles become null under the cast, and isSearchResult rejects
			// null.
			WebPageItem webPageItem = _project.PageItemManager.GetPageItems(page).FirstOrDefault(pageItem => isSearchResult(pageItem as WebArticle));

            return webPageItem as WebArticle;
		}

		private bool doesPageContainSearchResult(String pageObjectID)
		{
			// Called only after isPageObjectID succeeded, so the page prefix is known to be
			// present.
			String pageID = WebHelper.ExtractObjectIDString(pageObjectID, ObjectType.Page);
			WebPage page = _project.PageManager.GetPageByObjectIDLazy(pageID);

			if (page == null)
			{
				return false;
			}
			else
			{
				WebPageItemCollection pageItems = _project.PageItemManager.GetPageItems(page);
				return pageItems.OfType<WebArticle>().Any(isSearchResult);
			}
		}

		private static bool isSearchResult(WebArticle article)
		{
			return article != null && isSearchResultStyle(article.ElementStyle);
		}

        private static bool isSearchResultStyle(WebStyleBase style)
        {
            // An article whose style cannot be resolved counts as not a search result.
            if (style == null)
                return false;

            // normally SearchResult have a special PageItemMetaInfo property...
            if (style.PageItemMetaInfo == PageItemMetaInfo.SiteSearch)
                return true;

            // ...but allow extension with _internalType == sitesearch..
            return style.Defaults.Any(y => y.Name == "_internalType" && y.Value == "sitesearch");

        }

		private static bool isPageObjectID(String pageObjectID)
		{
			return !String.IsNullOrEmpty(pageObjectID) && pageObjectID.StartsWith("oid://page/");
		}
	}
}
