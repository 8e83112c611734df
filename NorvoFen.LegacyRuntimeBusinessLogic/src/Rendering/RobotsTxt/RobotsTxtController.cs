/*
 * Keeps the robots.txt state of a web project in the project's dynamic settings and decides
 * whether the file must be regenerated.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.RobotsTxt
{
  public sealed class RobotsTxtController
  {
    public RobotsTxtController(WebProject webProject)
    {
      _webProject = webProject;
    }

    private WebProject WebProject
    {
      get { return _webProject; }
    }

    /// <summary>
    /// True when the build state is modified, or when the project's build date and the stored
    /// latest build date are more than 10 seconds apart; for example, a 5 second gap gives false
    /// and a 12 second gap gives true.
    /// </summary>
    public bool NeedGenerateRobotsTxt
    {
      get
      {
        if (WebProject.BuildStateModified)
        {
          return true;
        }
        return Math.Abs((WebProject.BuildDate - LatestBuildDate).TotalSeconds) > 10;
      }
    }

    /// <summary>
    /// The getter is private, so outside code can only record a new build date, which
    /// NeedGenerateRobotsTxt compares against.
    /// </summary>
    public DateTime LatestBuildDate
    {
      private get { return ConvertHelper.ToDateTime(WebProject.SettingsDynamic["RobotsTxt.LatestBuildDate"]); }
      set { WebProject.SettingsDynamic["RobotsTxt.LatestBuildDate"] = value; }
    }

    /// <summary>
    /// Free text added to the generated file between the header and the sitemap block.
    /// </summary>
    public string AdditionalLines
    {
      get {return ConvertHelper.ToString(WebProject.SettingsDynamic["RobotsTxt.AdditionalLines"]); }
      set { WebProject.SettingsDynamic["RobotsTxt.AdditionalLines"] = value; }
    }

    #region Private

    private readonly WebProject _webProject;

    #endregion
  }
}
