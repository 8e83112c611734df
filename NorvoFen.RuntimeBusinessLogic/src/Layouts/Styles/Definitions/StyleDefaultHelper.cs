/*
 * Builds StyleDefault lists from raw text and reads values from them by name. MakeDefaults turns a
 * JSON object into one default per property. Text that is not valid JSON becomes a single unnamed
 * default holding the raw string. The lookup methods take the first default whose Name matches
 * case-insensitively. They return it as trimmed text, as a list of key and value pairs, or
 * deserialized into a typed list.
 */
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Json;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;

public static class StyleDefaultHelper
{
	public static readonly string SimpleArraySeparator = Environment.NewLine;

	/// <summary>
	/// Null or empty text gives an empty array. Valid JSON is parsed with JObject.Parse, so it must
	/// be an object: for example "[1]" is valid JSON but makes JObject.Parse throw.
	/// </summary>
	public static IEnumerable<StyleDefault> MakeDefaults(string rawJson)
	{
		var lst = new List<StyleDefault>();
		if (!string.IsNullOrEmpty(rawJson))
		{
			if (NorvoFenJsonHelper.IsValidJson(rawJson))
			{
				var jsonObject = JObject.Parse(rawJson);
				foreach (var jProperty in jsonObject.Properties())
				{
					var name = jProperty.Name;
					var value = jProperty.Value;
					lst.Add(new(name, value));
				}
			}
			else
			{
				lst.Add(new(null, new JValue(rawJson)));
			}
		}

		return lst.ToArray();
	}

	public static string? GetDefault(this IEnumerable<StyleDefault> styleDefaults, string name)
	{
		// Only the first match counts, so a later default with the same name differing only in
		// case is ignored.
		var hit = styleDefaults.FirstOrDefault(t => t.Name.EqualsNoCase(name));

		return hit?.Value?.ValueLazy<string>()?.TrimIntelligent()!;
	}

	public static string? GetDefault(this IStyleDefaultHolder styleDefaultHolder, string name)
	{
		var hit = styleDefaultHolder.Defaults.FirstOrDefault(t => t.Name.EqualsNoCase(name));

		return hit?.Value?.ValueLazy<string>()?.TrimIntelligent()!;
	}

	/// <summary>
	/// The default must be a JSON array of objects, and each property of each object becomes one
	/// pair. For example [{"a":"1"},{"b":"2"}] gives ("a","1") and ("b","2"). A missing or
	/// non-array default gives an empty list, and an element that is not an object makes the cast
	/// throw.
	/// </summary>
	public static IEnumerable<Tuple<string, string?>> GetDefaultList(this IStyleDefaultHolder styleDefaultHolder, string name)
	{
		var hit = styleDefaultHolder.Defaults.FirstOrDefault(t => t.Name.EqualsNoCase(name));

		if (hit?.Value is not JArray jArray)
		{
			return [];
		}

		var result = new List<Tuple<string, string?>>();
		foreach (var jToken in jArray)
		{
			var innerDict = (JObject)jToken;
			foreach (var jProperty in innerDict.Properties())
			{
				var key = jProperty.Name;
				var value = jProperty.Value.ValueLazy<string>();
				result.Add(new MyTuple<string, string?>(key, value));
			}
		}

		return result.ToArray();
	}

	public static IEnumerable<T> GetDefaultObjectList<T>(this IStyleDefaultHolder styleDefaultHolder, string name)
		=> styleDefaultHolder.Defaults.GetDefaultObjectList<T>(name);

	/// <summary>
	/// The matched value is deserialized with ToObject into List&lt;T&gt;. A missing default or a
	/// null value gives an empty list.
	/// </summary>
	public static IEnumerable<T> GetDefaultObjectList<T>(this IEnumerable<StyleDefault> styleDefaults, string name)
	{
		var hit = styleDefaults.FirstOrDefault(t => t.Name.EqualsNoCase(name));

		return hit?.Value?.ToObject<List<T>>() ?? [];
	}
}
