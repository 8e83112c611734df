/*
 * Represents a project template folder on disk, gives it a display name, loads its configuration
 * lazily and orders templates by name. Alongside it are plain property bags for exchanges with an
 * online template library: requests carrying environment details and per-template infos, and
 * results carrying content bytes, version text and status flags. InfoValue key/value pairs carry
 * the extra AdditionalInfos on all of them. None of these data classes holds logic.
 */
#nullable enable

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.ProjectTemplates.Configuration;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.ProjectTemplates.Core
{
    [DebuggerDisplay("{DebuggerInfo}")]
    public class ProjectTemplate : IComparable, IComparable<ProjectTemplate>
    {
        /// <summary>
        /// Reading DebuggerInfo builds the configuration, so viewing a template in the debugger
        /// reads project.json.
        /// </summary>
        private string DebuggerInfo =>
            Name + " → " + Configuration.DebuggerInfo;

        public ProjectTemplate(DirectoryInfo baseFolderPath)
          => BaseFolderPath = baseFolderPath;

        [AllowNull]
        [MaybeNull]
        private ProjectTemplateConfiguration bds;

        /// <summary>
        /// After the first successful creation the same configuration is returned, so project.json
        /// is not read again. If the constructor throws, the field stays null and the next access
        /// tries again.
        /// </summary>
        public ProjectTemplateConfiguration Configuration
            => bds ??= new ProjectTemplateConfiguration(this);

        public string Name => FolderNameIntelligent;

        /// <summary>
        /// Unlike Name, this is always the raw folder name and ignores AlternativeFolderName.
        /// </summary>
        public string NameForSorting => BaseFolderPath.Name;

        public DirectoryInfo BaseFolderPath { get; }

        public string FolderName => BaseFolderPath.Name;

        /// <summary>
        /// Falls back to the folder name when AlternativeFolderName is null or empty.
        /// </summary>
        public string FolderNameIntelligent
          => !string.IsNullOrEmpty(AlternativeFolderName)
            ? AlternativeFolderName
            : FolderName;

        private string? AlternativeFolderName { get; set; }

        /// <summary>
        /// ProjectTemplateSelectionController sets this to the scope of the search folder in which
        /// the template was found.
        /// </summary>
        public FolderScope? Scope { get; set; }

        /// <summary>
        /// obj is cast to ProjectTemplate, so comparing with another type throws
        /// InvalidCastException.
        /// </summary>
        int IComparable.CompareTo(object obj)
            => ((IComparable<ProjectTemplate>)this).CompareTo((ProjectTemplate)obj);

        /// <summary>
        /// Compares display names by ordinal, case-sensitive comparison, and a null other orders
        /// before this one. Example: "Alpha" sorts before "alpha" because 'A' (65) is less than 'a'
        /// (97).
        /// </summary>
        int IComparable<ProjectTemplate>.CompareTo(ProjectTemplate other)
            => string.CompareOrdinal(Name, other?.Name);
    }

    public sealed class InfoValue
    {
        public string? Key { get; set; }
        public string? Value { get; set; }
    }

    /// <summary>
    /// Holds culture, bitness, license and version details of the running application. Every value
    /// is filled in by the caller.
    /// </summary>
    public sealed class SafeApplicationEnvironmentInformation
    {
        public int CurrentCultureLCID { get; set; }

        public int CurrentUICultureLCID { get; set; }

        public bool Is64BitOperatingSystem { get; set; }
        public bool Is64BitProcess { get; set; }

        public string? LicenseKey { get; set; } = null;

        public string? LicenseName { get; set; } = null;

        public string? NetVersion { get; set; } = null;

        public string? OS { get; set; } = null;

        public string? PCID { get; set; } = null;

        public string? UsedUILanguage3 { get; set; } = null;

        public DateTime VersionDate { get; set; }

        public string? VersionNo { get; set; }
    }

    public sealed class OnlineProjectTemplateLibraryDownloadProjectTemplateInformation
    {
        public InfoValue[]? AdditionalInfos { get; set; }

        public string? ApiKey { get; set; }

        public bool DontAddNewElements { get; set; }
        public bool DownloadNewElementsMinimalOnly { get; set; }

        public SafeApplicationEnvironmentInformation? EnvironmentInfo { get; set; }

        public bool OnlyCheckForExistNoDownload { get; set; }

        public OnlineProjectTemplateLibrarySingleProjectTemplateInfo[]? ProjectTemplateInfos { get; set; }
        public bool WantSingleElementOnly { get; set; }
    }

    public sealed class OnlineProjectTemplateLibraryDownloadProjectTemplateResult
    {
        public InfoValue[]? AdditionalInfos { get; set; }

        public OnlineProjectTemplateLibrarySingleProjectTemplateResult[]? ProjectTemplateResults { get; set; }
    }

    public sealed class OnlineProjectTemplateLibraryIsUpdatePresentInformation
    {
        public InfoValue[]? AdditionalInfos { get; set; }

        public SafeApplicationEnvironmentInformation? EnvironmentInfo { get; set; }

        public OnlineProjectTemplateLibrarySingleProjectTemplateInfo[]? ProjectTemplateInfos { get; set; }
    }

    public sealed class OnlineProjectTemplateLibrarySingleProjectTemplateInfo
    {
        public InfoValue[]? AdditionalInfos { get; set; }

        public string? HaveProjectTemplateVersionNumber { get; set; }

        public bool IsIncomplete { get; set; }

        public string? ProjectTemplateFolderName { get; set; }

        public string? ProjectTemplateID { get; set; }

        public bool UseOnlyWhileCheckingForNewProjectTemplates { get; set; }
    }

    public sealed class OnlineProjectTemplateLibrarySingleProjectTemplateResult
    {
        public InfoValue[]? AdditionalInfos { get; set; }

        public byte[]? ContentBytes { get; set; }

        public string? ContentFolderName { get; set; }

        public string? DirectDownloadFromUrl { get; set; }

        public string? IsVersionNumber { get; set; }

        public bool NotAllowedToSelectProjectTemplate { get; set; }

        public string? ProjectTemplateID { get; set; }

        public bool YourVersionIsUpToDate { get; set; }
    }
}
