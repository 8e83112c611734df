/*
 * Turns a JSON array of tag objects into LayoutVariantTag instances, the inverse of
 * VariantTagsWriter.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Sys.Json;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Variants
{
	internal static class VariantTagsLoader
	{
		/// <summary>
		/// A null list gives an empty array, and a missing orderPosition defaults to 0. Each
		/// element is cast to JObject by the foreach, so other token kinds throw.
		/// </summary>
		public static IEnumerable<LayoutVariantTag> LoadTags(IEnumerable<JToken> xmlVariantList)
		{
			var tagList = new List<LayoutVariantTag>();
			if (xmlVariantList != null)
			{
				foreach (JObject xmlValue in xmlVariantList)
				{
					Debug.Assert(xmlValue != null, nameof(xmlValue) + " != null");
					var xmlTag = xmlValue["tag"];
					var xmlOrderPosition = xmlValue["orderPosition"];

					tagList.Add(
						new LayoutVariantTag
						{
							Tag = xmlTag.ValueLazy<string>(), OrderPosition = xmlOrderPosition.ValueLazy(0)
						});
				}
			}

			return tagList.ToArray();
		}
	}
}
