/*
 * Runs the database upgrade of a web project through WebProjectUpgradeConverter and records
 * whether it changed anything. If the converter reports that no database upgrade is needed, it
 * returns at once, storing no settings and leaving ReallyAnythingDone false.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Core
{
    sealed class CoreUpgradeController
    {
        public bool ReallyAnythingDone { get; private set; }

        public void Upgrade(WebProject webProject, UpgradeInformation upgradeInformation, UpgradeResult result)
        {
            upgradeWebProject(webProject, upgradeInformation, result);
        }

        private void upgradeWebProject(WebProject webProject, UpgradeInformation upgradeInformation, UpgradeResult result)
        {
            using (var converter = new WebProjectUpgradeConverter(webProject, upgradeInformation, result))
            {
                if (converter.NeedUpgradeDatabase == false)
                    return;

                converter.UpgradeDatabase();

                // The general, output and layout settings are stored only after a database upgrade
                // has run.
                webProject.SettingsGeneral.Store();
                webProject.SettingsOutput.Store();
                webProject.SettingsLayout.Store();

                ReallyAnythingDone = converter.ReallyAnythingDone;
            }
        }
    }
}
