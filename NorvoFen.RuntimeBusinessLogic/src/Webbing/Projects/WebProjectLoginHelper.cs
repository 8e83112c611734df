/*
 * Reports whether a login dialog is needed before opening a project path; always false.
 */
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects
{
public static class WebProjectLoginHelper
{
  public static bool NeedWebProjectLogInDialog(ZspFileOrDirectoryInfo path)
  {
	  return false;
  }
}
}
