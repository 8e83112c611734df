/*
 * Keeps robots.txt state in the project's SettingsDynamic store: a delete flag, the build date of
 * the last generation and extra lines for the file. NeedGenerateRobotsTxt compares that stored
 * date with the project's current build date.
 */
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.RobotsTxt;

public sealed class RobotsTxtController
{
    public RobotsTxtController(WebProject webProject)
    {
        WebProject = webProject;
    }

    public bool WantDeleteRobotsTxt
    {
        get => WebProject.SettingsDynamic["WantDeleteRobotsTxt"].ToBoolean();
        set
        {
            WebProject.SettingsDynamic["WantDeleteRobotsTxt"] = value;
            // Only this setter flushes the store; the other setters just assign the value.
            WebProject.SettingsDynamic.Flush();
        }
    }

    [JsonIgnore]
    private WebProject WebProject { get; }

    /// <summary>
    /// True when the build state is modified, or when the project build date and the stored date
    /// differ by more than DateTimeHelper.ToleranceSeconds in either direction.
    /// </summary>
    public bool NeedGenerateRobotsTxt
        => WebProject.BuildStateModified || Math.Abs((WebProject.BuildDate - LatestBuildDate).TotalSeconds) > DateTimeHelper.ToleranceSeconds;

    public DateTime LatestBuildDate
    {
        // The getter is private, so the stored date is only read through NeedGenerateRobotsTxt.
        private get => WebProject.SettingsDynamic["RobotsTxt.LatestBuildDate"].ToDateTime();
        set => WebProject.SettingsDynamic["RobotsTxt.LatestBuildDate"] = value;
    }

    public string? AdditionalLines
    {
        get => ConvertHelper.ToString(WebProject.SettingsDynamic["RobotsTxt.AdditionalLines"]);
        set => WebProject.SettingsDynamic["RobotsTxt.AdditionalLines"] = value;
    }
}
