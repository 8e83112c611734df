using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Macros
{
	public class RenderObjectIDMacros : RenderMacrosBase
	{
		public const string OidPattern = @"\boid://(?:([^\./]+?)\.)?(\w+?)/([\w/$ÖÄÜöäüß\.\{\}\-]+)";
		/// <summary>
		/// DoProcess matches only with OidPattern. These narrower public patterns each fix one type
		/// and capture just the ID.
		/// </summary>
		public const string OidImagePattern = @"\boid://image/([\w/$ÖÄÜöäüß\.\{\}\-]+)";
		public const string OidAssetCategoryPattern = @"\boid://assetcategory/([0-9]+)";
		public const string OidFilePattern = @"\boid://file/([\w/$ÖÄÜöäüß\.\{\}\-]+)";

		private readonly IRuntimeBusinessLogicHost _host;
		private readonly Regex _rx = new Regex(OidPattern);

		public RenderObjectIDMacros(
			IRuntimeBusinessLogicHost host,
			RenderDispatcher dispatcher,
			RenderingContext context,
			IRenderingInputOutputContexts inputOutputContexts)
			: base(dispatcher, context, inputOutputContexts)
		{
			_host = host;
		}

		public static string CheckAddGeneratedOidRX(string oid)
		{
			const string wordBoundaryPattern = @"\b(?!-)";

			// A null or empty ID still gets the boundary suffix.
			if (string.IsNullOrEmpty(oid))
			{
				return wordBoundaryPattern;
			}

			// Prüfen, ob der letzte Buchstabe im generierten
			// OID noch zum OID gehört oder schon zum folgenden Text.
			bool validIdentifier = ProducerStringHelper.IsValidIdentifier(oid.Substring(oid.Length - 1));
			bool numeric = ConvertHelper.IsNumeric(oid.Substring(oid.Length - 1));

			// When the last character is neither an identifier nor numeric, the empty suffix is
			// returned. A \b after a non-word character would demand a word character next and
			// could make the exact OID fail to match.
			if (validIdentifier == false && numeric == false)
			{
				return string.Empty;
			}

			return wordBoundaryPattern;
		}

		/// <summary>
		/// Replaces the input string to process the NorvoFen Templatizor
		/// tags.
		/// </summary>
		protected override string DoProcess(string textToProcess)
		{
			if (textToProcess.IndexOf("oid://", StringComparison.Ordinal) >= 0)
			{
				Engine.Gui.CheckAsyncStopProcessing();

				MatchCollection matches = _rx.Matches(textToProcess);

				foreach (Match m in matches)
				{
					string webProjectName = null;
					string assetOrPageType;
					string objectIDValue;
					List<Group> matchGroups = ProducerStringHelper.GetEffectiveMatchGroups(m);
					// The code treats three effective groups as "no project prefix" (type, ID) and
					// four as "prefix present" (project, type, ID).
					if (matchGroups.Count == 3)
					{
						// Only internal Web-Project's objects in the current web domain.
						assetOrPageType = matchGroups[1].Value;
						objectIDValue = matchGroups[2].Value;
					}
					else if (matchGroups.Count == 4)
					{
						webProjectName = matchGroups[1].Value;
						assetOrPageType = matchGroups[2].Value;
						objectIDValue = matchGroups[3].Value;
					}
					else
					{
						throw new Exception(string.Format(Resources.RenderObjectIDMacros_DoProcess_Group_count_of__0__is_unexpected_, matchGroups.Count));
					}

					assetOrPageType = assetOrPageType.ToLowerInvariant();

					// Without a prefix, five types are handled. A link of any other type is left
					// in the text unchanged.
					if (string.IsNullOrEmpty(webProjectName))
					{
						if (assetOrPageType == "image")
						{
							// The image asset is looked up in this web project by its object ID.
							// Its content-copy file path, relative to the current page, becomes
							// the replacement.
							WebImageAsset imageAsset = WebProject.AssetManager.GetImageAssetByObjectID(objectIDValue);

							string replaceString = null;
							if (EmptyHelper.IsNullOrEmpty(imageAsset))
							{
								if (Log != null)
								{
									Log.LogWarning(
										string.Format(
											Resources.Str_RenderObjectIDMacros_CannotReplaceImagelink,
											objectIDValue,
											TemplateProject.Settings.Title,
											ZlpPathHelper.GetFileNameFromFilePath(Page.TemplateFileName)));
								}
							}
							else
							{
								replaceString = WebImageAssetFileNameController.GetImageAssetRelativeVirtualFilePath(
									imageAsset,
									TemplateProject,
									ImageFileVersion.ContentCopy,
									WebPage);
							}

							// The regex is the escaped match plus the boundary suffix.
							// Regex.Replace swaps every occurrence, so duplicates are handled on
							// the first match, and a missing image removes the link.
							string regexPattern = StringHelper.EscapeRXPattern(m.Value) + CheckAddGeneratedOidRX(objectIDValue);
							if (string.IsNullOrEmpty(replaceString))
							{
								replaceString = string.Empty;
							}
							textToProcess = Regex.Replace(textToProcess, regexPattern, replaceString);
						}
						else if (assetOrPageType == "file")
						{
							string replaceString = null;

							WebFileAsset fileAsset = WebProject.AssetManager.GetFileAssetByObjectID(objectIDValue);

							if (EmptyHelper.IsNullOrEmpty(fileAsset))
							{
								if (Log != null)
								{
									Log.LogWarning(
										string.Format(
											Resources.Str_RenderObjectIDMacros_CannotReplaceFilelinkToTemplate,
											objectIDValue,
											TemplateProject.Settings.Title,
											ZlpPathHelper.GetFileNameFromFilePath(Page.TemplateFileName)));
								}
							}
							else
							{
								WebFileAssetController fileAssetController = new WebFileAssetController(fileAsset);
								// The file path comes from a controller wrapping the asset and is
								// made relative to the current page.
								replaceString = fileAssetController.GetFileAssetRelativeVirtualFilePath(
									TemplateProject,
									WebPage,
									Engine.StoreInformation);
							}

							string escapedMatchValue = StringHelper.EscapeRXPattern(m.Value) + CheckAddGeneratedOidRX(objectIDValue);
							if (string.IsNullOrEmpty(replaceString))
							{
								replaceString = string.Empty;
							}
							textToProcess = Regex.Replace(textToProcess, escapedMatchValue, replaceString);

						}
						else if (assetOrPageType == "page")
						{
							WebPage objectIDPage = WebProject.PageManager.GetPageByObjectID(objectIDValue);

							if (EmptyHelper.IsNullOrEmpty(objectIDPage))
							{
								if (Log != null)
								{
									Log.LogWarning(string.Format(Resources.Str_RenderObjectIDMacros_PageWasNotFoundOrIsCurrentlyInactive, objectIDValue, TemplateProject.Settings.Title, ZlpPathHelper.GetFileNameFromFilePath(Page.TemplateFileName)));
								}
							}

							// The URL is requested even when the page was not found, with a null
							// target page.
							string replaceString = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(
								WebPage,
								objectIDPage,
								TemplateProject,
								TemplateProject,
								Engine.StoreInformation,
								false);

							if (string.IsNullOrEmpty(replaceString))
							{
								replaceString = string.Empty;
							}
							else
							{
								// An absolute URL needs the site address and a found page. It
								// joins the web project's address with the page's output path.
								if (MakeAllRenderedUrlsAbsolute && objectIDPage != null)
								{
									replaceString = ZlpPathHelper.CombineVirtual(
										WebProject.SettingsGeneral.WwwAddressWithProtocol,
										WebProject.PageManager.GetVirtualRelativePageOutputFilePath(
											objectIDPage,
											TemplateProject,
											true));
								}
								// replaceString is passed by ref, so the URL inserted is whatever
								// the dispatcher leaves in it.
								new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref replaceString);
							}

							string regexPattern = StringHelper.EscapeRXPattern(m.Value) + CheckAddGeneratedOidRX(objectIDValue);
							if (string.IsNullOrEmpty(replaceString))
							{
								replaceString = string.Empty;
							}
							textToProcess = Regex.Replace(textToProcess, regexPattern, replaceString);
						}
						else if (assetOrPageType == "form")
						{
							string replaceString = null;

							WebFormAsset webFormAsset = WebProject.AssetManager.GetFormAssetByObjectID(objectIDValue);

							if (EmptyHelper.IsNullOrEmpty(webFormAsset))
							{
								if (Log != null)
								{
									Log.LogWarning(string.Format(Resources.Str_RenderObjectIDMacros_CannotReplaceFormlinkTemplate, objectIDValue, TemplateProject.Settings.Title, ZlpPathHelper.GetFileNameFromFilePath(Page.TemplateFileName)));
								}
							}
							else
							{
								// A form found by ID is rendered to markup by a FormAssetRenderer
								// that receives this macro instance, and that markup replaces the
								// link.
								FormAssetRenderer renderer = new FormAssetRenderer(
									_host,
									this,
									Dispatcher,
									Context,
									InputOutputContexts);

								replaceString = renderer.RenderFormAsset(webFormAsset);
							}

							string regexPattern = StringHelper.EscapeRXPattern(m.Value) + CheckAddGeneratedOidRX(objectIDValue);
							if (string.IsNullOrEmpty(replaceString))
							{
								replaceString = string.Empty;
							}
							textToProcess = Regex.Replace(textToProcess, regexPattern, replaceString);
						}
						else if (assetOrPageType == "article")
						{
							// A fresh page from FactorNewPage is the fallback link target when the
							// article cannot be used.
							WebPage placeHolderWebPage = WebProject.PageManager.FactorNewPage();

							WebPageItem pageItem = WebProject.PageItemManager.GetPageItemByObjectID(objectIDValue);

							// An article that is missing or inactive gets the same treatment: a
							// warning, then a link to the placeholder page.
							if (EmptyHelper.IsNullOrEmpty(pageItem) || WebPageItemManager.IsItemActive(pageItem) == false)
							{
								// -----------------------------------------------
								// No page found. --> Error or replace with empty
								// -----------------------------------------------

								if (Log != null)
								{
									Log.LogWarning(
										string.Format(
											Resources.Str_RenderObjectIDMacros_ArticledatabaseWasNotFoundOrItIsCurrentlyInactive,
											objectIDValue,
											TemplateProject.Settings.Title,
											ZlpPathHelper.GetFileNameFromFilePath(Page.TemplateFileName)));
								}

								string regexPattern = StringHelper.EscapeRXPattern(m.Value) + CheckAddGeneratedOidRX(objectIDValue);
								// The URL points at the placeholder page, and it is made absolute
								// below when the setting asks for it and the URL is not empty.
								string replaceString = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(
									WebPage,
									placeHolderWebPage,
									TemplateProject,
									TemplateProject,
									Engine.StoreInformation,
									false);

								if (string.IsNullOrEmpty(replaceString))
								{
									replaceString = string.Empty;
								}
								else if (MakeAllRenderedUrlsAbsolute)
								{
									replaceString = ZlpPathHelper.CombineVirtual(
										WebProject.SettingsGeneral.WwwAddressWithProtocol,
										WebProject.PageManager.GetVirtualRelativePageOutputFilePath(
											placeHolderWebPage,
											TemplateProject,
											true));
								}

								textToProcess = Regex.Replace(textToProcess, regexPattern, replaceString);
							}
							else if (pageItem.Type == PageItemType.Normal || pageItem.Type == PageItemType.Database)
							{
								// The article's own page is loaded by its PageID with the cache
								// usage given here, and the URL points at that page.
								placeHolderWebPage = WebProject.PageManager.GetPageByID(
									pageItem.PageID,
									DataCacheUsage.UseNoOtherComponentsCache);

								string replaceString = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(
									WebPage,
									placeHolderWebPage,
									TemplateProject,
									TemplateProject,
									Engine.StoreInformation,
									false);

								if (MakeAllRenderedUrlsAbsolute)
								{
									replaceString = ZlpPathHelper.CombineVirtual(
										WebProject.SettingsGeneral.WwwAddressWithProtocol,
										WebProject.PageManager.GetVirtualRelativePageOutputFilePath(
											placeHolderWebPage,
											TemplateProject,
											true));
								}

								if (replaceString.IndexOf("oid://", StringComparison.Ordinal) == -1 ||
									replaceString.IndexOf("oid://page/", StringComparison.Ordinal) == 0)
								{
									// Wird ein Oid zurückgegeben, so muss der gleiche Anker benutzt werden.

									string anchorPart = RenderingHelper.MakeAnchor(pageItem);
									replaceString += anchorPart;
								}

								string regexPattern = StringHelper.EscapeRXPattern(m.Value) + CheckAddGeneratedOidRX(objectIDValue);
								if (string.IsNullOrEmpty(replaceString))
								{
									replaceString = string.Empty;
								}

								textToProcess = Regex.Replace(textToProcess, regexPattern, replaceString);
							}
						}
					}
					else if (assetOrPageType == "page")
					{
						// The page is still looked up by object ID in this web project's
						// PageManager; the prefix only selects the template project.
						WebPage placeHolderWebPage = WebProject.PageManager.GetPageByObjectID(objectIDValue);

						if (EmptyHelper.IsNullOrEmpty(placeHolderWebPage))
						{
							// -----------------------------------------------
							// No page found. --> Error or replace with empty
							// -----------------------------------------------

							if (Log != null)
							{
								Log.LogWarning(string.Format(Resources.Str_RenderObjectIDMacros_PageWasNotFoundOrIsCurrentlyInactive, objectIDValue, TemplateProject.Settings.Title, ZlpPathHelper.GetFileNameFromFilePath(Page.TemplateFileName)));
							}
						}

						string regexPattern = StringHelper.EscapeRXPattern(m.Value) + CheckAddGeneratedOidRX(objectIDValue);

						TemplateWebbingConnection.WebSettingsTemplateLink templateLink = WebProject.SettingsTemplateLink.GetTemplateLinkBySymbolicName(webProjectName);
						// The prefix must name a template link in this project's settings. If none
						// matches, a warning is logged and this link is left unchanged in the
						// text.
						if (templateLink == null)
						{
							if (Log != null)
							{
								Log.LogWarning(string.Format(Resources.Str_RenderObjectIDMacros_SymbolicNameWasNotFoundTemplate, webProjectName, assetOrPageType, objectIDValue, webProjectName, TemplateProject.Settings.Title, ZlpPathHelper.GetFileNameFromFilePath(Page.TemplateFileName)));
							}
						}
						else
						{
							// The URL runs from the current page under this template project to
							// the target page under the linked template project.
							string replaceString = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(
								WebPage,
								placeHolderWebPage,
								TemplateProject,
								templateLink.GetTemplateProject(),
								Engine.StoreInformation,
								false);

							if (string.IsNullOrEmpty(replaceString))
							{
								replaceString = string.Empty;
							}
							else
							{
								if (MakeAllRenderedUrlsAbsolute)
								{
									// The absolute URL uses this project's base address and,
									// like the relative one, the linked template project.
									replaceString = ZlpPathHelper.CombineVirtual(
										WebProject.SettingsGeneral.WwwAddressWithProtocol,
										WebProject.PageManager.GetVirtualRelativePageOutputFilePath(
											placeHolderWebPage,
											templateLink.GetTemplateProject(),
											true));
								}
							}
							// Every occurrence of the escaped link, followed by the boundary
							// suffix, takes the computed URL, or empty text when none was
							// produced.
							textToProcess = Regex.Replace(textToProcess, regexPattern, replaceString);
						}
					}
				}
			}
			return textToProcess;
		}

		protected override void DoInitialize()
		{
		}
	}
}
