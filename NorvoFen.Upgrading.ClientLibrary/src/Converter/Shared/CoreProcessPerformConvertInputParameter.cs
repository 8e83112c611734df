/*
 * Carries the settings for one conversion run as plain settable properties, with no defaults
 * beyond the type defaults and no validation; grouped here are paths, version data, behaviour
 * flags and the logging and progress file locations.
 */
using System;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Shared
{
    internal sealed class CoreProcessPerformConvertInputParameter
    {
        public string WebProjectFileOrFolderPath { get; set; }

        public Version MainVersion { get; set; }

        public string AlternativePackagingBaseFolderPath { get; set; }

        public string EntryAssemblyFilePath { get; set; }

        public int ParentProcessID { get; set; }

        /// <summary>
        /// This defaults to IntPtr.Zero when it is not set.
        /// </summary>
        public IntPtr ParentWindowHandle { get; set; }

        public bool IsMajorVersionUpgrade { get; set; }
        public bool NeedLegacyConverter { get; set; }
        public bool KeepTemporaryProjectOnError { get; set; }
        public bool IgnoreValidationErrors { get; set; }
        public int MajorUpgradeFromVersion { get; set; }
        public bool Force { get; set; }
        /// <summary>
        /// Nullable, so "not specified" (null) is kept apart from an explicit false.
        /// </summary>
        public bool? ShowUI { get; set; }
        public bool KeepTemporarySerializedFiles { get; set; }
        public bool NoMoveBeforeAndAfterConverting { get; set; }
        public bool RebuildAtTheEnd { get; set; }
        public bool Validate { get; set; }
        public bool DisableCheckForAllowedLayout { get; set; }
        public bool UseTemplateAsLayoutIfNoLayout { get; set; }
        public bool CheckRenameLocalWidgetReferences { get; set; }
        public string DestinationProjectBaseFolderPath { get; set; }
        public bool NoCreateOrDeleteVariantIfNotPresent { get; set; }
        public bool ForceStartBackup { get; set; }
        public bool ForceRealWebProjectBaseFolder { get; set; }
        public string SkinName { get; set; }
        public bool DoNotCaptureStdio { get; set; }

        #region Logging

        public string RootInstallationFolderPath { get; set; }

        public string LogFolderLocation { get; set; }

        public string TempErrorLogFilePath { get; set; }

        /// <remarks>
        /// Optional sidecar file the converter periodically rewrites with its latest JSON status (see <see cref="ConverterProgressFile"/>).
        /// </remarks>
        public string ProgressFilePath { get; set; }

        #endregion Logging
    }
}
