#region Using

using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    /// <summary>
    /// Represents the project cache.
    /// </summary>
    public sealed class WebProjectCacheScriptObject : BaseScriptObject
    {
        #region Fields & Constructor

        private readonly WebProject _associatedObject;


        internal WebProjectCacheScriptObject(RenderingContext renderingContext, WebProject associatedObject)
            : base(renderingContext)
        {
            _associatedObject = associatedObject;
        }

        #endregion

        #region Methods & Properties

        /// <summary>
        /// Gets a value from the cache.
        /// </summary>
        /// <param name="key">The name of the key set.</param>
        /// <param name="fallback">The value to use instead if it has any of the following values: <see langword="null" />, <see langword="empty" />, <see langword="undefined" />, <see langword="invalid" />.</param>
        /// <returns>Returns the default fallback value if unset or having one of the aforementioned values.</returns>
        public string get(string key, string fallback = null)
        {
            // All cache calls go through the shared rendering central, so every rendering context
            // that shares it sees the same entries. _associatedObject is not used for lookup.
            return RenderingContext.Shared.RenderingCentral.ProjectCacheController.Get(key, fallback);
        }


        /// <summary>
        /// Sets a value in the cache
        /// </summary>
        /// <param name="key">The name of the key set.</param>
        /// <param name="value">The value to set.</param>
        public void set(string key, string value)
        {
            // Values are stored as strings only, so scripts must serialize anything richer
            // themselves.
            RenderingContext.Shared.RenderingCentral.ProjectCacheController.Set(key, value);
        }


        /// <summary>
        /// Removes a value from the cache.
        /// </summary>
        /// <param name="key">The name of the key set.</param>
        public void remove(string key)
        {
            RenderingContext.Shared.RenderingCentral.ProjectCacheController.Remove(key);
        }


        /// <summary>
        /// Clears the cache completely for all key sets.
        /// </summary>
        public void clear()
        {
            // Clears every key, not just those set by scripts. The reason text is passed along so
            // the clear can be told apart from other causes.
            RenderingContext.Shared.RenderingCentral.ProjectCacheController.ClearCache("Called 'clear()' from scripting.");
        }

        #endregion
    }
}
