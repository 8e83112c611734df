/*
 * Exposes the shop backend settings to scripts as read-only strings taken from the wrapped
 * ShopBackendSettings: the version, server folders, configuration file name and database names.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class ShopBackendSettingsScriptObject : BaseScriptObject
    {
        private readonly ShopBackendSettings _associatedObject;

        internal ShopBackendSettingsScriptObject(RenderingContext renderingContext, ShopBackendSettings associatedObject) : base(renderingContext)
        {
            _associatedObject = associatedObject;
        }

        /// <summary>
        /// Version is converted with ToString, so a null version gives null rather than throwing.
        /// </summary>
        public string version => _associatedObject.Version?.ToString();
        public string serverDataFolder => _associatedObject.ServerDataFolder;
        public string serverCodeFolder => _associatedObject.ServerCodeFolder;
        public string serverConfigurationFileName => _associatedObject.ServerConfigurationFileName;
        public string serverLocalDatabaseName => _associatedObject.ServerLocalDatabaseName;
        public string serverWebDatabaseName => _associatedObject.ServerWebDatabaseName;
    }
}
