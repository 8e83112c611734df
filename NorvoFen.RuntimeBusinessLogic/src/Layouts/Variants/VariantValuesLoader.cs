/*
 * Reads a JSON array of variant value objects into LayoutVariantValue instances, the counterpart
 * of VariantValuesWriter.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Json;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Variants
{
	internal static class VariantValuesLoader
	{
		/// <summary>
		/// A null list gives an empty array. Each entry's value, whatever its JSON type, is turned
		/// into a string by the helper, and an absent manuallyModified flag counts as false.
		/// </summary>
		public static IEnumerable<LayoutVariantValue> LoadValues(IEnumerable<JToken> xmlVariantList)
		{
			var valueList = new List<LayoutVariantValue>();
			if (xmlVariantList != null)
			{
				foreach (JObject xmlValue in xmlVariantList)
				{
					Debug.Assert(xmlValue != null, nameof(xmlValue) + " != null");
					var xmlUniqueId = xmlValue["uniqueID"];
					var xmlValueValue = xmlValue["value"];
					var xmlManuallyModified = xmlValue["manuallyModified"];

					valueList.Add(
						new LayoutVariantValue
						{
							UniqueID = xmlUniqueId.ValueLazy<string>(),
							Value = NorvoFenJsonHelper.GetStringFromRealType(xmlValueValue.ValueLazy<object>()),
							ManuallyModified = xmlManuallyModified.ValueLazy(false)
						});
				}
			}

			return valueList.ToArray();
		}
	}
}
