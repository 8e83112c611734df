using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace NorvoFen.LegacyRuntimeBase.Localization
{
	/// <summary>
	/// Reads a resource key through the static ResourceManager and Culture properties of a designer
	/// resources class; the key itself when there is no manager or no entry.
	/// </summary>
	internal static class LocalizableResourceReader
	{
		public static string GetString(Type resourcesType, string key)
		{
			const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty;
			var resourceManager = resourcesType.InvokeMember("ResourceManager", flags, null, null, new object[0]) as ResourceManager;
			var culture = resourcesType.InvokeMember("Culture", flags, null, null, new object[0]) as CultureInfo;
			return resourceManager?.GetString(key, culture) ?? key;
		}
	}
}
