/*
 * Attribute whose description text is used as a resource key: on the first read of Description it
 * fetches the static ResourceManager and Culture properties of the given resource type by
 * reflection, swaps the stored text for the localized string and returns that value from then on.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace SyvaZa.Runtime.Helper
{
    /// <summary>
    /// A localizable <see cref="DescriptionAttribute"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    internal sealed class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Type read by reflection; it needs static ResourceManager and Culture properties, or
        /// InvokeMember throws.
        /// </summary>
        private readonly Type _resourcesType;
        /// <summary>
        /// Marks the lookup as done, so reflection runs at most once per instance.
        /// </summary>
        private bool _isLocalized;

        /// <summary>
        /// Creates a new <see cref="LocalizableDescriptionAttribute"/>.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="resourcesType">The ResX resource type from Visual Studio.</param>
        public LocalizableDescriptionAttribute(string description, Type resourcesType)
            : base(description)
        {
            _resourcesType = resourcesType;
        }

        /// <summary>
        /// The localized description.
        /// </summary>
        public override string Description
        {
            get
            {
                if (!_isLocalized)
                {
                    // The as cast yields null when the property holds no ResourceManager.
                    var mgr = _resourcesType.InvokeMember("ResourceManager",
                                                          BindingFlags.Static | BindingFlags.Public |
                                                          BindingFlags.NonPublic |
                                                          BindingFlags.GetProperty,
                                                          null, null, new object[] {}) as ResourceManager;
                    var cu = _resourcesType.InvokeMember("Culture",
                                                         BindingFlags.Static | BindingFlags.Public |
                                                         BindingFlags.NonPublic | BindingFlags.GetProperty,
                                                         null, null, new object[] {}) as CultureInfo;
                    // Set before the lookup, so a missing manager keeps the original text and is
                    // never retried.
                    _isLocalized = true;      
                    if (mgr != null)
                        DescriptionValue = mgr.GetString(DescriptionValue, cu);
                }
                return DescriptionValue;
            }
        }
    }
}
