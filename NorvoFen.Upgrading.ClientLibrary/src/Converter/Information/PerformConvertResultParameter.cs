/*
 * Outcome of a conversion run as returned through CheckPerformConvert. None of the arrays or
 * strings is initialised here, so each can be null when the producer leaves it unset.
 */
namespace NorvoFen.Upgrading.ClientLibrary.Converter.Information;

public sealed class PerformConvertResultParameter
{
    public bool Cancelled { get; set; }
    public bool WantBuild { get; set; }
    public bool WantRebuild { get; set; }

    public string TemporaryProjectOnErrorFolderPath { get; set; }

    public string[] AdditionalFilesToSendDuringProjectReporting { get; set; }

    public string[] Errors { get; set; }
    public Exception[] Exceptions { get; set; }
    public Exception[] IgnoredValidationExceptions { get; set; }
    public string[] Warnings { get; set; }
    public string[] Infos { get; set; }
    public string ProjectBasePath { get; set; }
    public string OriginalSourceProjectBasePath { get; set; }

    /// <summary>
    /// These four properties record how the external process was started and its exit code.
    /// </summary>
    public string ExternalProcessPath { get; set; }
    public string ExternalProcessArguments { get; set; }
    public string ExternalProcessWorkingDirectory { get; set; }
    public int ExternalProcessExitCode { get; set; }
}
