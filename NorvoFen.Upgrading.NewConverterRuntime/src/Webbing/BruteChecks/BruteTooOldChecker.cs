/*
 * Decides whether a web project's stored data is new enough to upgrade. If it is not, it throws an
 * exception flagged for display as a warning message box. The decision reads the project's
 * Settings table through a querier built for the project path, so an invalid path fails with the
 * querier's own exception.
 */
using System;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web;

namespace NorvoFen.Upgrading.NewConverterRuntime.Webbing.BruteChecks
{
    public sealed class BruteTooOldChecker
    {
        readonly string _webProjectFileOrFolderPath;

        public BruteTooOldChecker(string webProjectFileOrFolderPath)
        {
            _webProjectFileOrFolderPath = webProjectFileOrFolderPath;
        }

        /// <summary>
        /// On failure the ApplicationException carries the too-old resource text and is marked with
        /// a warning icon and an OK button before it is thrown.
        /// </summary>
        public void CheckV09OrGreater()
        {
            if (!IsV09OrGreater())
            {
                var ex = new ApplicationException(WebUpgradingResources.WebProjectTooOldByAdditionalChecks);
                MessageExceptionBoxHelper.MarkAsMessageBoxPossible(ex, MessageBoxIcon.Warning, MessageBoxButtons.OK);
                throw ex;
            }
        }

        /// <summary>
        /// A project without a Settings table counts as too old. Otherwise it passes when a
        /// WebSettingsXml row mentions RssGenerationOption, or when the DatabaseVersion setting is
        /// at least 47. For example, version 46 without such a row fails.
        /// </summary>
        private bool IsV09OrGreater()
        {
            var querier = WebProjectDataQuerierController.GetQuerier(_webProjectFileOrFolderPath);
            if (querier.ContainsTable("Settings"))
            {
                if (ConvertHelper.ToInt32(querier.ExecuteValue(@"SELECT COUNT(*) FROM [Settings] 
							WHERE [Name]='WebSettingsXml' AND [Value] LIKE '%RssGenerationOption%'")) > 0)
                {
                    // neuere 0.9-Beta im XML gespeichert
                    return true;
                }
                var configSettings = new WebProjectDynamicSettingsHelper(_webProjectFileOrFolderPath);
                return ConvertHelper.ToInt32(configSettings.GetValue("DatabaseVersion")) >= 47;
            }
            return false;
        }
    }
}
