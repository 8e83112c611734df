using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace NorvoFen.LicensingV12
{
	/// <summary>
	/// A description whose text is read from the given resources class (its ResourceManager), with
	/// the constructor string as the resource name.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class LocalizableDescriptionAttribute : DescriptionAttribute
	{
		private readonly Type _resourcesType;

		public LocalizableDescriptionAttribute(string resourceName, Type resourcesType)
			: base(resourceName)
		{
			_resourcesType = resourcesType;
		}

		public override string Description
		{
			get
			{
				var property = _resourcesType.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				var resourceManager = property == null ? null : property.GetValue(null, null) as ResourceManager;
				return (resourceManager == null ? null : resourceManager.GetString(DescriptionValue)) ?? DescriptionValue;
			}
		}
	}
}
