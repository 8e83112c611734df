/*
 * Each of the three overloads asks whether a page, a set of containers or a set of paragraphs
 * holds a paragraph that some paragraph row targets through TargetParagraphID. Each one runs a
 * COUNT query over the Paragraph table through the project's DataQuerier, with a "Paragraph" cache
 * entry, and returns true when the count is above zero. Null or empty input returns false without
 * a query.
 */
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper
{
	public sealed class ParagraphSymlinkTargetChecker
	{
		#region Public methods

		/// <summary>
		/// The page ID is put straight into the query text, so a page with ID 12 checks paragraphs
		/// whose PageID is 12.
		/// </summary>
		public bool DoesContainSymlinkTargetParagraphs(WebPage page)
		{
			if (page == null)
			{
				return false;
			}

			// check if any paragraphs with my ID reference exists.
			var cnt = ConvertHelper.ToInt32(page.WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT COUNT(*) 
                        FROM [Paragraph]
                        WHERE [PageID]={0}
                        AND [ID] IN 
                        (
                            SELECT [TargetParagraphID] 
                            FROM [Paragraph]
                        )", page.ID),
			                                                        new DataCacheInformation("Paragraph")));
			// ConvertHelper turns the scalar result into an int; any count of one or more gives
			// true.
			return cnt > 0;
		}

		public bool DoesContainSymlinkTargetParagraphs(WebContainer[] containers)
		{
			if (containers == null || containers.None())
			{
				return false;
			}

			var containerIDs = from WebContainer c in containers
			                   select c.ID;

			// check if any paragraphs with this container ID reference exists
			var cnt = ConvertHelper.ToInt32(containers.First()
			                    .WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT(*) 
                        FROM [Paragraph]
                        WHERE [ContainerID] IN (" + string.Join(",", containerIDs) + @")
                        AND [ID] IN 
                        (
                            SELECT [TargetParagraphID] 
                            FROM [Paragraph]
                        )",
			                                              new DataCacheInformation("Paragraph")));
			return cnt > 0;
		}

		/// <summary>
		/// Same check, but it tests the given paragraph IDs themselves, through the first
		/// paragraph's project.
		/// </summary>
		public bool DoesContainSymlinkTargetParagraphs(WebParagraph[] paragraphs)
		{
			if (paragraphs == null || paragraphs.None())
			{
				return false;
			}

			var paragraphIDs = from WebParagraph c in paragraphs
			                   select c.ID;

			// check if any paragraphs with these paragraph IDs reference exists
			var cnt = ConvertHelper.ToInt32(paragraphs.First()
			                    .WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT(*) 
                        FROM [Paragraph]
                        WHERE [ID] IN (" + string.Join(",", paragraphIDs) + @")
                        AND [ID] IN 
                        (
                            SELECT [TargetParagraphID] 
                            FROM [Paragraph]
                        )",
			                                              new DataCacheInformation("Paragraph")));
			return cnt > 0;
		}

		#endregion
	}
}
