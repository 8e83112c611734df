/*
 * Stores and reads a per-project developer-mode flag as a global project attribute. The flag is
 * written as the text "true" or "false" and read back through ConvertHelper.ToBoolean.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Core;

using System;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

public static class DeveloperModeHelper
{
  private const string DeveloperModeAttributeName = "developer_mode_active";

  private static void setAttributeCheck(WebProject project, string name, bool check)
  {
    // bool.ToString with the invariant culture yields "True" or "False", and lowercasing stores
    // "true" or "false".
    project.AttributeManager.SetGlobalAttribute(name, check.ToString(System.Globalization.CultureInfo.InvariantCulture).ToLowerInvariant());
  }

  private static bool getAttributeCheck(WebProject project, string name)
  {
    // A null or not-loaded project yields false, and the short-circuit keeps AttributeManager from
    // being reached on it.
    return project != null && project.IsLoaded && ConvertHelper.ToBoolean(project.AttributeManager.GetGlobalAttribute(name, "", ignoreSubValues: true));
  }

  public static bool IsDeveloperModeActive(WebProject project) => getAttributeCheck(project, DeveloperModeAttributeName);

  public static void SetDeveloperModeActive(WebProject project, bool value) => setAttributeCheck(project, DeveloperModeAttributeName, value);
}
