/*
 * Plain holder describing one external process run: remarks, path, arguments, working directory
 * and exit code, all freely settable without checks.
 */
using Ralvenor.VoyagerLibrary.Tools;








namespace NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject
{
  public sealed class WebProjectUpgradePerformResultExternalProcessInfos
  {
    public string ExternalProcessRemarks { get; set; }
    public string ExternalProcessPath { get; set; }
    public string ExternalProcessArguments { get; set; }
    public string ExternalProcessWorkingDirectory { get; set; }
    public int ExternalProcessExitCode { get; set; }
  }
}
