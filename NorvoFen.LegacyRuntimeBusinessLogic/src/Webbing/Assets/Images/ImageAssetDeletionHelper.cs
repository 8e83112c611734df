using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images
{
	using CommonInterfaces;
	using LegacyRuntimeBase.Sys;
	using PageItems.Inheritance.Helper;
	using Projects;
	using Base;

	public static class ImageAssetDeletionHelper
	{
		#region public interface

		public static void DeleteReferedImages(WebProject webProject, int articleID, StringObjectDictionary articleValues, bool isEntailRootArticle)
		{
			string value = makeOneString(articleValues);
			checkDeleteReferedImage(webProject, articleID, value, isEntailRootArticle);
		}

		public static void DeleteReferedDeltaImages(WebProject webProject, int articleID, StringObjectDictionary articleValuesBefore, StringObjectDictionary articleValuesAfter, bool isEntailRootArticle)
		{
			string articleContentBefore = makeOneString(articleValuesBefore);
			string articleContentAfter = makeOneString(articleValuesAfter);

			List<string> imagesBefore = new List<string>();
			List<string> categoriesBefore = new List<string>();
			extractReferences(articleContentBefore, ref imagesBefore, ref categoriesBefore);

			List<string> imagesAfter = new List<string>();
			List<string> categoriesAfter = new List<string>();
			extractReferences(articleContentAfter, ref imagesAfter, ref categoriesAfter);

			// Except yields distinct IDs present before and absent after, e.g. before {A, B, B}
			// and after {B} gives {A}. IDs that the edit only added are never candidates. Unlike
			// the whole-article path, anchor elements are not stripped here.
			IEnumerable<string> imagesDelta = imagesBefore.Except(imagesAfter);
			IEnumerable<string> categoriesDelta = categoriesBefore.Except(categoriesAfter);

			foreach (string imageObjectID in imagesDelta)
			{
				WebImageAsset image = webProject.AssetManager.GetImageAssetByObjectID(imageObjectID);
				if (image == null)
				{
					continue;
				}

				deleteImageIfNoOtherReferences(webProject, image, articleID, isEntailRootArticle);
			}

			foreach (string assetCategoryObjectID in categoriesDelta)
			{
				WebAssetCategory category = webProject.AssetManager.GetAssetCategoryByIDOrObjectID(assetCategoryObjectID);
				// Only image categories are eligible. A category of another asset type, reached
				// through the same link form, is left alone.
				if (category == null || category.Type != AssetType.Image)
				{
					continue;
				}

				deleteImageCategoryIfNoOtherReferences(webProject, category, articleID, isEntailRootArticle);
			}
		}

		#endregion

		#region private Methods

		private static void checkDeleteReferedImage(WebProject webProject, int articleID, string value, bool isEntailRootArticle)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return;
			}

			// Plain substring checks skip both regex passes when neither link kind occurs.
			bool containsImages = value.Contains(@"oid://image/");
			bool containsCategories = value.Contains(@"oid://assetcategory/");
			if (!containsImages && !containsCategories)
			{
				return;
			}
			// Anchor elements are removed before matching, so references that appear only inside
			// <a>…</a> are not deletion candidates.
			value = removeATags(value);

			if (containsImages)
			{
				// The object ID may contain word characters, slashes, $, German umlauts, dots,
				// braces and hyphens. Matching stops at any other character, such as a quote or a
				// space.
				MatchCollection matches = Regex.Matches(value, @"\boid://image/([\w/$ÖÄÜöäüß\.\{\}\-]+)", RegexOptions.IgnoreCase);
				foreach (Match match in matches)
				{
					List<Group> groups = ProducerStringHelper.GetEffectiveMatchGroups(match);
					string objectID = groups[1].Value;

					WebImageAsset asset = webProject.AssetManager.GetImageAssetByObjectID(objectID);
					if (asset == null)
					{
						continue;
					}

					deleteImageIfNoOtherReferences(webProject, asset, articleID, isEntailRootArticle);
				}
			}
			if (containsCategories)
			{
				// Category links are matched by their numeric ID only. The lookup below accepts
				// either an ID or an object ID.
				MatchCollection matches = Regex.Matches(value, @"\boid://assetcategory/([0-9]+)", RegexOptions.IgnoreCase);
				foreach (Match match in matches)
				{
					List<Group> groups = ProducerStringHelper.GetEffectiveMatchGroups(match);
					string assetCategoryID = groups[1].Value;
					
					WebAssetCategory category = webProject.AssetManager.GetAssetCategoryByIDOrObjectID(assetCategoryID);
					if (category == null || category.Type != AssetType.Image)
					{
						continue;
					}

					deleteImageCategoryIfNoOtherReferences(webProject, category, articleID, isEntailRootArticle);
				}
			}
		}

		/// <summary>
		/// Example: article 7 is an inheritance root whose children are {8, 9}. Usages {8, 9} lead
		/// to deletion. Usages {8, 12} keep the image, because 12 does not inherit from 7.
		/// </summary>
		private static void deleteImageIfNoOtherReferences(WebProject webProject, WebImageAsset image, int articleID, bool isEntailRootArticle)
		{
			// The usage lookup takes a collection, so the single image is wrapped in one.
			ImageAssetUsage[] usages = webProject.AssetManager.GetImageAssetsUsages(new WebImageAssetCollection{ image });
			if (usages == null || usages.Length <= 0)
			{
				image.Delete(StoreInformation.All);
				return;
			}
			if (usages.Length == 1 && usages[0].PageItemID == articleID)
			{
				image.Delete(StoreInformation.All);
				return;
			}
			if (isEntailRootArticle)
			{
				int[] children = PageItemInheritanceHelper.GetPageItemIDsThatInheritFromItem(webProject, articleID);
				if (usages.All(usage => children.Contains(usage.PageItemID)))
				{
					image.Delete(StoreInformation.All);
				}
			}
		}

		/// <summary>
		/// Applies the same three-case rule as deleteImageIfNoOtherReferences, but to the
		/// category's usages.
		/// </summary>
		private static void deleteImageCategoryIfNoOtherReferences(WebProject webProject, WebAssetCategory category, int articleID, bool isEntailRootArticle)
		{
			ImageAssetCategoryUsage[] usages = webProject.AssetManager.GetImageAssetCategoryUsages(category);
			if (usages == null || usages.Length <= 0)
			{
				category.Delete(StoreInformation.All);
				return;
			}
			if (usages.Length == 1 && usages[0].PageItemID == articleID)
			{
				category.Delete(StoreInformation.All);
				return;
			}
			if (isEntailRootArticle)
			{
				int[] children = PageItemInheritanceHelper.GetPageItemIDsThatInheritFromItem(webProject, articleID);
				if (usages.All(usage => children.Contains((usage.PageItemID))))
				{
					category.Delete(StoreInformation.All);
				}
			}
		}

		/// <summary>
		/// Null values are skipped, and a space follows each value, e.g. {"a", "b"} becomes "a b ".
		/// The space keeps a link at the end of one value from running into the next value's text,
		/// which would change the captured ID. A null or empty dictionary gives an empty string,
		/// never null.
		/// </summary>
		private static string makeOneString(StringObjectDictionary articleValues)
		{
			if (articleValues != null && articleValues.Count > 0)
			{
				IEnumerable<string> allValuesCombined = articleValues.Values.Cast<object>()
					.Where(x => x != null)
					.Select(o => o.ToString());
				StringBuilder stringBuilder = new StringBuilder();
				foreach (string s in allValuesCombined)
				{
					stringBuilder.Append(s);
					stringBuilder.Append(" ");
				}
				return stringBuilder.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Matches are appended, duplicates included, to lists the caller created. value must not
		/// be null, which makeOneString guarantees.
		/// </summary>
		private static void extractReferences(string value, ref List<string> images, ref List<string> categories)
		{
			if (!value.Contains(@"oid://image/") && !value.Contains(@"oid://assetcategory/"))
			{
				return;
			}

			if (value.Contains(@"oid://image/"))
			{
				MatchCollection matches = Regex.Matches(value, @"\boid://image/([\w/$ÖÄÜöäüß\.\{\}\-]+)", RegexOptions.IgnoreCase);
				foreach (Match match in matches)
				{
					List<Group> groups = ProducerStringHelper.GetEffectiveMatchGroups(match);
					string objectID = groups[1].Value;
					images.Add(objectID);
				}
			}
			if (value.Contains(@"oid://assetcategory/"))
			{
				MatchCollection matches = Regex.Matches(value, @"\boid://assetcategory/([0-9]+)", RegexOptions.IgnoreCase);
				foreach (Match match in matches)
				{
					List<Group> groups = ProducerStringHelper.GetEffectiveMatchGroups(match);
					string assetCategoryID = groups[1].Value;
					categories.Add(assetCategoryID);
				}
			}
		}

		/// <summary>
		/// Removes &lt;a …&gt;…&lt;/a&gt; spans, ignoring case, and leaves the text around them.
		/// </summary>
		private static string removeATags(string value)
		{
			return Regex.Replace(value, @"<a[^>]*>.*</a>", string.Empty, RegexOptions.IgnoreCase);
		}

		#endregion
	}
}
