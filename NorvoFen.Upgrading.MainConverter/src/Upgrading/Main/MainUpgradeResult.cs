/*
 * Collects what the legacy and new converters report from one upgrade run.
 */
using System;

namespace NorvoFen.Upgrading.MainConverter.Upgrading.Main {
  internal sealed class MainUpgradeResult {
    public Exception[] Exceptions { get; set; }
    public Exception[] IgnoredValidationExceptions { get; set; }
    public string[] Errors { get; set; }
    public string[] Warnings { get; set; }
    public string[] Infos { get; set; }
    public bool WantBuild { get; set; }
    public bool WantRebuild { get; set; }
    public string TemporaryProjectOnErrorFolderPath { get; set; }
    public string[] AdditionalFilesToSendDuringProjectReporting { get; set; }
    public string ProjectBasePath { get; set; }
    /// <summary>
    /// MainUpgradeController deletes this folder after the run, except after a failure when
    /// KeepTemporaryProjectOnError is set.
    /// </summary>
    public string TemporaryFolderPath { get; set; }
  }
}
