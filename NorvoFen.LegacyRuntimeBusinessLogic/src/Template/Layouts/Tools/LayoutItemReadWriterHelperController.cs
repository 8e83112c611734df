/*
 * Reads and writes layout item values by unique ID for one project and layout. A read prefers the
 * primary template project's text template with that ID, then falls back to the layout's user
 * item, then to the item's configured default. A write goes only to the layout's user items,
 * flagged as manually modified and stored at once.
 */
using System.Diagnostics;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Tools
{
    public class LayoutItemReadWriterHelperController
    {
        #region private fields
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;
        private readonly Layout _layout;
        #endregion

        [DebuggerStepThrough]
        public LayoutItemReadWriterHelperController(
            IRuntimeBusinessLogicHost host,
            WebProject project,
            Layout layout)
        {
            _host = host;
            _project = project;
            _layout = layout;
        }

        /// <summary>
        /// Returns null when no source has a value, including when the layout is null, the ID is
        /// unknown or the default value is null.
        /// </summary>
        public object GetItemFromTemplateOrLayout(string uniqueID)
        {
            bool hasPrimaryTemplateProject = _project.TemplateProjectsManager.HasPrimaryTemplateProject(_project);
            TextTemplate curTemplate =
                hasPrimaryTemplateProject ? _project.TemplateProjectsManager.GetPrimaryTemplateProject(_project).TextTemplateManager.GetTextTemplate(uniqueID) : null;

            if (curTemplate != null)
            {
                return curTemplate.Value;
            }
            else
            {

                #region Laden des Werts aus der Layoutkonfiguration

                var itemdefinition =
                    this._layout == null ? null :
                    this._layout.Configuration.GetItemByUniqueID(uniqueID, false);

                if (itemdefinition != null)
                {
                    // The item's formula is calculated before the user value is read, so a
                    // formula-backed value is current.
                    _layout.CalculateFormula(itemdefinition);
                    var userItem = _layout.UserItemDefinitions[itemdefinition];

                    // A missing user item falls back to the configuration default, while an
                    // existing user item wins even when its value is null.
                    if (userItem == null)
                    {
                        var defaultValue = _layout.Configuration.GetItemByUniqueID(uniqueID, false).DefaultValue;

                        if (defaultValue != null)
                        {
                            return defaultValue;
                        }
                    }
                    else
                    {
                        return userItem.Value;
                    }
                }

                #endregion

            }

            return null;
        }

        /// <summary>
        /// Unknown IDs and a null layout are ignored without error. Otherwise the value is written,
        /// marked as manually modified and persisted right away.
        /// </summary>
        public void SetItemToLayout(string uniqueID, object value)
        {
            #region Speichern des Werts in die Layoutkonfiguration

            var itemdefinition =
                this._layout == null ? null :
                this._layout.Configuration.GetItemByUniqueID(uniqueID, false);

            if (itemdefinition != null)
            {
                this._layout.UserItemDefinitions[itemdefinition].Value = value;
                this._layout.UserItemDefinitions[itemdefinition].ManuallyModified = true;
                this._layout.UserItemDefinitions.Store();
            }

            #endregion
        }
    }
}
