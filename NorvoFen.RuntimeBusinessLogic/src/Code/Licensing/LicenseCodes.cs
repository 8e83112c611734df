namespace NorvoFen.RuntimeBusinessLogic.Code.Licensing {
    using System;
    using NorvoFen.RuntimeBase.Code.Localization;
    using NorvoFen.RuntimeBusinessLogic.Properties;

    /// <summary>
    /// Flags enum in which each member, None included, is a distinct power of two, so values
    /// combine with bitwise OR; for example, Desktop | Professional is 4 + 8 = 12. No member has
    /// the value 0, so a default-initialized LicenseCodes matches none of them. Every member takes
    /// its display text from a resource key.
    /// </summary>
    [Flags]
    public enum LicenseCodes {
        [LocalizableDescription("Str_Description_LicenseCodeNone", typeof(Resources))]
        None = 1,
        [LocalizableDescription("Str_Description_LicenseCodeFreeware", typeof(Resources))]
        Freeware = 2,
        [LocalizableDescription("Str_Description_LicenseCodeDesktop", typeof(Resources))]
        Desktop = 4,
        [LocalizableDescription("Str_Description_LicenseCodeProfessional", typeof(Resources))]
        Professional = 8,
        [LocalizableDescription("Str_Description_LicenseCodeEnterprise", typeof(Resources))]
        Enterprise = 16,
        [LocalizableDescription("Str_Description_LicenseCodeUniversal", typeof(Resources))]
        Universal = 32
    }
}
