/*
 * Serializes tags to a JSON array of objects with tag and orderPosition properties, the form
 * VariantTagsLoader reads back. A null input yields an empty array.
 */
using System.Collections.Generic;
using MoreLinq;
using Newtonsoft.Json.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Variants
{
	internal static class VariantTagsWriter
	{
		public static JArray WriteTagsToObject(IEnumerable<LayoutVariantTag> variantValues)
		{
			var values = new JArray();

			if (variantValues != null)
			{
				variantValues.ForEach(
					value =>
					{
						values.Add(
							new JObject
							{
								new JProperty("tag", value.Tag),
								new JProperty("orderPosition", value.OrderPosition),
							});
					});
			}

			return values;
		}
	}
}
