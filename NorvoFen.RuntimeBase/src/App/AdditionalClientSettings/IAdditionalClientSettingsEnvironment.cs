/*
 * Supplies the folder that holds the additional client settings JSON file.
 */
using System.IO;

namespace NorvoFen.RuntimeBase.App.AdditionalClientSettings;

public interface IAdditionalClientSettingsEnvironment
{
    DirectoryInfo MiscSettingsFolderPath
    {
        get;
    }
}
