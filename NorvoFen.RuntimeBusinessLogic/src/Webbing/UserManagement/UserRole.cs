/*
 * User roles hold one value each, numbered 0 to 4, and each is labelled through the localized
 * resource entry with the same name as the member.
 */
using System.ComponentModel;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement
{
    public enum UserRole
    {
        /// <summary>
        /// None at 0 is the value an unassigned UserRole field holds by default.
        /// </summary>
        [LocalizableDescription(nameof(Resources.None), typeof(Resources))]
        None = 0,

        [LocalizableDescription(nameof(Resources.Administrator), typeof(Resources))]
        Administrator = 1,

        [LocalizableDescription(nameof(Resources.Webmaster), typeof(Resources))]
        Webmaster = 2,

        [LocalizableDescription(nameof(Resources.Editor), typeof(Resources))]
        Editor = 3,

        /// <summary>
        /// The values are sequential and not powers of two, so roles cannot be combined with
        /// bitwise OR.
        /// </summary>
        [LocalizableDescription(nameof(Resources.Shop), typeof(Resources))]
        Shop = 4
    }
}
