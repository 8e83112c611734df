/*
 * Treats the display name passed to the constructor as a resource key. On the first read of
 * DisplayName it fetches the static ResourceManager and Culture properties of the given resources
 * type by reflection and replaces the key with the looked-up text. _isLocalized is set before the
 * lookup, so the lookup runs once even when no ResourceManager is found. A key missing from the
 * resources makes GetString return null, and that null becomes the display name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace NorvoFen.RuntimeBase.Code.Localization {
	[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
	public sealed class LocalizableDisplayNameAttribute : DisplayNameAttribute {
		private readonly Type _resourcesType;
		private bool _isLocalized;

		public LocalizableDisplayNameAttribute(string displayName, Type resourcesType) : base(displayName) {
			_resourcesType = resourcesType;
		}

		public override string DisplayName {
			get { 
				if (!_isLocalized)
				{
					ResourceManager resourceManager = _resourcesType.InvokeMember("ResourceManager", 
						BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.Public, 
						null, null, new object[0]) as ResourceManager;
					CultureInfo resourceCulture = _resourcesType.InvokeMember("Culture", 
						BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.Public,
						null, null, new object[0]) as CultureInfo;

					_isLocalized = true;
					if (resourceManager != null)
					{
						DisplayNameValue = resourceManager.GetString(DisplayNameValue, resourceCulture);
					}
				}

				return DisplayNameValue;
			}
		}
	}
}
