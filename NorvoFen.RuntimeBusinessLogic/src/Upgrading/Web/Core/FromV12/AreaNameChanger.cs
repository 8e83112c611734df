/*
 * Rewrites the stored area names of page items, paragraphs and paragraph columns into their
 * beautified form when they match an area of the primary template project for their page.
 * ChangeAll walks the pages from GetAllPagesDeep in all active, dirty and store modes. processPage
 * fetches that page's area infos once and checks the three kinds of records against them. A record
 * is stored only when its name actually changes, and cancel is checked per page and per record.
 */
using System;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;


// ReSharper disable RedundantStatementsDelimeter
// ReSharper disable RedundantNameQualifierWarningAspect

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
		public class AreaNameChanger
		{
				private readonly Cancelable _cancelable;
				private readonly WebProject _webProject;

				[DebuggerStepThrough]
				public AreaNameChanger(WebProject webProject, Cancelable cancelable)
				{
						this._webProject = webProject;
						this._cancelable = cancelable;
				}


				public void ChangeAll()
				{
						// Gets pages in every active, dirty and store state, so no page is left
						// with old area names.
						var pages = this._webProject.PageManager.GetAllPagesDeep(
							PageActiveMode.All, 
							PageRetrieveDirtyMode.DirtyAndClean, 
							RuntimeBusinessLogic.Rendering.Flavoring.StoreInformation.All);

						foreach (var item in pages)
						{
								CancelHelper.CheckThrowCancel(this._cancelable, null);
								this.processPage(item);
						}
				}


				private void processPage(WebPage page)
				{
						// Fetched once per page and shared by all three loops below.
						var ais = this._webProject.SettingsTemplateLink.PrimaryTemplateProject.GetAreaInfos(page);

						var pagea = this._webProject.PageManager.GetPageItems(page,
						                                                      PageActiveMode.
						                                                      	ActiveAndInactive);
						foreach (WebPageItem item in pagea)
						{
								CancelHelper.CheckThrowCancel(this._cancelable, null);

								string newCandidate = CheckChangeAreaName(ais, item.AreaName);

								// The comparison is ordinal, so a change of case alone counts as a
								// change and causes a Store.
								if (newCandidate != item.AreaName)
								{
										item.AreaName = newCandidate;
										item.Store();
								}

						}

						var parsa = this._webProject.ParagraphManager.GetParagraphsForPage(page.ID);

						foreach (WebParagraph item in parsa)
						{
								CancelHelper.CheckThrowCancel(this._cancelable, null);

								string newCandidate = CheckChangeAreaName(ais, item.AreaName);

								if (newCandidate != item.AreaName)
								{
										item.AreaName = newCandidate;
										item.Store();
								}

						}


						var paras = this._webProject.ParagraphManager.GetParagraphColumnsForPage(page.ID);
						foreach (WebParagraphColumn item in paras)
						{
								CancelHelper.CheckThrowCancel(this._cancelable, null);

								string newCandidate = CheckChangeAreaName(ais, item.AreaName);

								if (newCandidate != item.AreaName)
								{
										item.AreaName = newCandidate;
										item.Store();
								}

						}
				}

				
				/// <summary>
				/// Returns the beautified name when the raw name equals an area's Name, ignoring
				/// case. Otherwise it tries the raw name against NameIntelligent and the beautified
				/// name against both Name and NameIntelligent. For example, raw "main" with an area
				/// named "MAIN" matches in the first loop. Both loops return the same beautified
				/// value.
				/// </summary>
				internal static string CheckChangeAreaName(WebPageAreaInfoCollection ais, string areaName)
				{
						string beautified = WebPageItem.BeautifyAreaName(areaName);

						foreach (var item in ais.SortedValues)
						{
								if (string.Equals(areaName, item.Name, StringComparison.InvariantCultureIgnoreCase))
								{
										return beautified;
								}
						}

						foreach (var item in ais.SortedValues)
						{
								if (string.Equals(areaName, item.NameIntelligent,  StringComparison.InvariantCultureIgnoreCase) 
									||
								    string.Equals(beautified, item.Name,  StringComparison.InvariantCultureIgnoreCase)
									||
								    string.Equals(beautified, item.NameIntelligent, StringComparison.InvariantCultureIgnoreCase))
								{
										return beautified;
								}
						}

						// No area matched, including when the collection is empty, so the name is
						// returned unchanged and the caller skips the Store.
						return areaName;

				}

		}
}
