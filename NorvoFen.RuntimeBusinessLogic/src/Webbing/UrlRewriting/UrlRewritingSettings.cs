/*
 * Holds whether URL rewriting is switched on for a project, persisted as one dynamic setting. The
 * constructor sets false and then loads, so a new instance reflects the stored value; Store writes
 * the value and flushes the settings at once.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting
{
    public class UrlRewritingSettings
    {
        private readonly WebProject _project;

        public UrlRewritingSettings(WebProject project)
        {
            _project = project;
            IsActive = false;
            Load();
        }
        public bool IsActive { get; set; }
        public void Load()
        {
            IsActive = ConvertHelper.ToBoolean(_project.SettingsDynamic["UrlRewritingSettings-IsActive"], IsActive);
        }

        public void Store()
        {
            _project.SettingsDynamic["UrlRewritingSettings-IsActive"] = IsActive;
            _project.SettingsDynamic.Flush();
        }

    }
}
