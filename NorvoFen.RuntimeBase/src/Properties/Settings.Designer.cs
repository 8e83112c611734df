using System.CodeDom.Compiler;
using System.Configuration;

namespace NorvoFen.RuntimeBase.Properties
{

    [GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.2.6.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get => defaultInstance;
        }
    }

}
