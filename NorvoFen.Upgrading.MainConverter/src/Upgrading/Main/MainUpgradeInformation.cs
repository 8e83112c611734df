/*
 * Carries the caller's upgrade options into MainUpgradeController and on to the legacy and new
 * converters. The controller also writes back into it during the upgrade.
 */
using System;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Core;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.Upgrading.MainConverter.Upgrading.Main {
  internal sealed class MainUpgradeInformation {
    public string RootInstallationFolderPath { get; set; }
    /// <summary>
    /// If this folder does not exist, MinimumNewHost falls back to the exe's "PackagingV125"
    /// folder.
    /// </summary>
    public string AlternativePackagingBaseFolderPath { get; set; }
    public Version MainVersion { get; set; }
    public string WebProjectFileOrFolderPath { get; set; }
    /// <summary>
    /// Set by the caller, or made true by the controller from the project's database version.
    /// </summary>
    public bool IsMajorVersionUpgrade { get; set; }
    /// <summary>
    /// Always recomputed by the controller from MainVersion and the database version.
    /// </summary>
    public int MajorUpgradeFromVersion { get; set; }
    public bool Force { get; set; }
    /// <summary>
    /// When true, an upgrade that fails with anything but cancellation keeps its temporary folder.
    /// </summary>
    public bool KeepTemporaryProjectOnError { get; set; }
    public bool IgnoreValidationErrors { get; set; }
    public IExternalFunctionsProvider ExternalFunctionsProvider { get; set; }
    public Cancelable Progress { get; set; }
    public bool NoMoveBeforeAndAfterConverting { get; set; }
    public bool RebuildAtTheEnd { get; set; }
    public bool Validate { get; set; }
    public bool DisableCheckForAllowedLayout { get; set; }
    public string DestinationProjectBaseFolderPath { get; set; }
    public bool UseTemplateAsLayoutIfNoLayout { get; set; }
    public bool NoCreateOrDeleteVariantIfNotPresent { get; set; }
    public bool ForceStartBackup { get; set; }
    public bool ForceRealWebProjectBaseFolder { get; set; }
    public bool CheckRenameLocalWidgetReferences { get; set; }
  }
}
