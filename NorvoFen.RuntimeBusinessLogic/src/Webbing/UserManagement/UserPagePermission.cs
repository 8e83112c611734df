/*
 * Page permissions are bit flags that combine with bitwise OR, so EditPage | Read gives 5; most
 * members get a localized label from a resource key through LocalizableDescription.
 */
using System;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement
{   
    [Flags]
    public enum UserPagePermission
    {
        /// <summary>
        /// Zero means no bits are set, and Enum.HasFlag(None) returns true for any value, so test
        /// for None with equality instead.
        /// </summary>
        [LocalizableDescription(nameof(Resources.Str_Description_None), typeof(Resources))]
        None = 0,

        [LocalizableDescription(nameof(Resources.Str_Description_EditPage), typeof(Resources))]
        EditPage = 1,

        [LocalizableDescription(nameof(Resources.Str_Description_EditPageItems), typeof(Resources))]
        EditArticles = 2,

        [LocalizableDescription(nameof(Resources.Str_Description_Read), typeof(Resources))]
        Read = 4,

        [LocalizableDescription(nameof(Resources.Str_Description_Audience), typeof(Resources))]
        Audience = 16,

        /// <summary>
        /// 8192 is 2^13, so the bits between 16 and 8192 are unused.
        /// </summary>
        [LocalizableDescription(nameof(Resources.Str_Description_AddSubPages), typeof(Resources))]
        AddSubPages = 8192,

        /// <summary>
        /// Bit 24 (16777216); unlike the other members, it has no LocalizableDescription attribute.
        /// </summary>
        PseudoForward = 16777216,
    }
}
