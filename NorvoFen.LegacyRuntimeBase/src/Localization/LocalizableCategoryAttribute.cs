using System;
using System.ComponentModel;

namespace NorvoFen.LegacyRuntimeBase.Localization
{
	/// <summary>
	/// A category whose name is a resource key of the given resources class (ResourceManager and
	/// Culture properties), as 015's NorvoFen.RuntimeBase.Localization attribute of the same name.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
	public sealed class LocalizableCategoryAttribute : CategoryAttribute
	{
		private readonly Type _resourcesType;

		public LocalizableCategoryAttribute(string category, Type resourcesType)
			: base(category)
		{
			_resourcesType = resourcesType;
		}

		protected override string GetLocalizedString(string value)
		{
			return LocalizableResourceReader.GetString(_resourcesType, value);
		}
	}
}
