/*
 * Works out from two timestamps kept in the web project's dynamic settings whether favicons and
 * related files must be rebuilt. Callers write the import and build dates through the public
 * setters, but can read them back only through the derived flags.
 */
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FaviconsEtAl;

public sealed class FaviconsEtAlController
{
    public FaviconsEtAlController(WebProject webProject)
    {
        WebProject = webProject;
    }

    /// <summary>
    /// Keeps the owning project out of any JSON serialization of the controller.
    /// </summary>
    [JsonIgnore]
    private WebProject WebProject { get; }

    public bool NeedGenerateFaviconsEtAl
    {
        get
        {
            // Negative when the last import is older than the last publish, so the result is then
            // false.
            var seconds = (LatestImportDate - WebProject.PublishDate).TotalSeconds;
            // Rebuilding is needed only when the import is newer than the publish by more than
            // DateTimeHelper.ToleranceSeconds, so small clock differences do not trigger it.
            return seconds > DateTimeHelper.ToleranceSeconds;
        }
    }

    public DateTime LatestBuildDate
    {
        // Stored under the settings key "FaviconsEtAl.LatestBuildDate" and converted back to a
        // DateTime on each read.
        private get { return ConvertHelper.ToDateTime(WebProject.SettingsDynamic["FaviconsEtAl.LatestBuildDate"]); }
        set { WebProject.SettingsDynamic["FaviconsEtAl.LatestBuildDate"] = value; }
    }

    public DateTime LatestImportDate
    {
        private get { return ConvertHelper.ToDateTime(WebProject.SettingsDynamic["FaviconsEtAl.LatestImportDate"]); }
        set { WebProject.SettingsDynamic["FaviconsEtAl.LatestImportDate"] = value; }
    }

    /// <summary>
    /// Any stored import date earlier than the fixed cutoff here counts as no import ever having
    /// happened.
    /// </summary>
    public bool DidEverSetNewFavicons => LatestImportDate >= new DateTime(2000, 1, 1);
}
