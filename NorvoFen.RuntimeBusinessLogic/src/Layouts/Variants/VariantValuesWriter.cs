/*
 * Serializes variant values to a JSON array that VariantValuesLoader reads back.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Variants
{
	internal static class VariantValuesWriter
	{
		public static JArray WriteValuesToObject(IEnumerable<LayoutVariantValue> variantValues)
		{
			var values = new JArray();

			if (variantValues != null)
			{
				// Values whose ID starts with "linkTo." are never written; entries with a null ID
				// are kept.
				foreach (var pair in variantValues.Where(v => v.UniqueID?.StartsWith("linkTo.") != true))
				{
					var jo = new JObject
					{
						new JProperty("uniqueID", pair.UniqueID), new JProperty("value", NorvoFenJsonHelper.GetRealTypedForJson(pair.Value))
					};
					// The flag is written only when true, and the loader treats its absence as
					// false.
					if (pair.ManuallyModified)
					{
						jo.Add("manuallyModified", true);
					}

					values.Add(jo);
				}
			}

			return values;
		}
	}
}
