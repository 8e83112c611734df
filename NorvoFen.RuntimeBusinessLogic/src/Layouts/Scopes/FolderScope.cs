using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;

/// <summary>
/// Folder scope levels. Each member has a localized display text.
/// </summary>
public enum FolderScope
{
    /// <summary>
    /// Global kind can always be synchronized back into the user profile, because folders are always existing there
    /// </summary>
    [LocalizableDescription(nameof(Resources.FolderScope_Global), typeof(Resources))]
    Global = 0,
    
    /// <summary>
    /// Lokale in User-Verzeichnis
    /// </summary>
    [LocalizableDescription(nameof(Resources.FolderScope_Layout), typeof(Resources))]
    Layout = 1,
    
    /// <summary>
    /// Lokale im User-Verzeichnis (Programm oder globale User Ebene)
    /// </summary>
    [LocalizableDescription(nameof(Resources.FolderScope_User), typeof(Resources))]
    User = 2,

    /// <summary>
    /// Lokale im Projekt
    /// </summary>
    [LocalizableDescription(nameof(Resources.FolderScope_Project), typeof(Resources))]
    Project = 3,
}
