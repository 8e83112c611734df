/*
 * Pairs a configuration item, which supplies the formula and default, with its user item, whose
 * value can override them.
 */
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.UserItems;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting
{
    public class LayoutScriptInformation
    {
        public LayoutConfigurationItem LayoutConfigItem { get; set; }

        public LayoutUserItemDefinition LayoutUserItem { get; set; }
    }
}
