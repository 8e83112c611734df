/*
 * Deactivates active articles whose picture album setting is empty or cannot be resolved, and adds
 * a warning for each one to the upgrade result. Validate passes only the web project, progress and
 * result on to doValidate1 and ignores its other parameters. For each active article, getAlbumOids
 * collects the values of all image-category fields. The first value that is empty or matches no
 * asset category disables the article, stores it and ends the checks for that article.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup.Targets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.Collections;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Core
{
	internal sealed class DeactivateKnownProjectErrorsController
	{
		public void Validate(IRuntimeBusinessLogicHost host, WebProject webProject, bool force, Cancelable progress, bool isMajorUpgrade, bool reallyAnythingUpgraded, UpgradeResult result)
		{
			doValidate1(webProject, progress, result);
		}

		private static void doValidate1(WebProject webProject, Cancelable progress, UpgradeResult result)
		{
			IEnumerable<WebArticle> articles = webProject.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.OnlyActive);

			// A null article list means there is nothing to check.
			if (articles != null)
			{
				foreach (WebArticle article in articles)
				{
					// Cancellation is checked once per article, not once per album value.
					CancelHelper.CheckThrowCancel(progress);

					IEnumerable<string> albumOids = getAlbumOids(article);
					foreach (string albumOid in albumOids)
					{
						// An empty value is treated as missing without a lookup, and it gets a
						// different message from a value whose album is not found; only the second
						// message includes the value itself.
						WebAssetCategory album = string.IsNullOrEmpty(albumOid)
							? null
							: webProject.AssetManager.GetAssetCategoryByIDOrObjectID(albumOid);

						if (album == null)
						{
							string text = string.IsNullOrEmpty(albumOid) ?
								string.Format(WebUpgradingResources.ArticleDisabledNoAlbum, article.NameIntelligent) :
								string.Format(WebUpgradingResources.ArticleDisabledNoValidAlbum, article.NameIntelligent, albumOid);

							result.ErrorsAndWarnings.Add(new MyTuple<UpgradeResult.EntryType, string>(UpgradeResult.EntryType.Warning, text));

							article.IsActive = false;
							article.Store();
							// Leaving the loop after the first bad album means each article gets
							// at most one warning and one store.
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty sequence when the article, its style or its field definitions are null;
		/// a null field value becomes an empty string, so two image fields with one unset give
		/// ["abc", ""].
		/// </summary>
		private static IEnumerable<string> getAlbumOids(WebArticle article)
		{
			List<string> oids = new List<string>();
			if ((article != null) && (article.ElementStyle != null) && (article.ElementStyle.FieldDefinitions != null))
			{
				object value;
				foreach (WebStyleFieldDefinitionBase definition in article.ElementStyle.FieldDefinitions)
				{
					if (definition.FieldType == StyleFieldType.ImageCategorySelect)
					{
						value = article.ElementValues.GetValue(definition.Name);
						oids.Add((value == null) ? string.Empty : value.ToString());
					}
				}
			}

			return oids.ToArray();
		}
	}
}
