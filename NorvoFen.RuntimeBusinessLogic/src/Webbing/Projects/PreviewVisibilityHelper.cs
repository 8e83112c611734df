/*
 * Treats two global project attributes, preview_show_empty_article_areas and
 * preview_show_inactive_articles, as one switch for the preview. The setter writes both, and the
 * getter reads both.
 */
using System;
using System.Globalization;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects
{
    #region public sealed class PreviewVisibilityHelper
    public sealed class PreviewVisibilityHelper
    {
        #region private readonly WebProject _project
        private readonly WebProject _project;
        #endregion
        #region public PreviewVisibilityHelper(WebProject project)
        public PreviewVisibilityHelper(WebProject project)
        {
            _project = project;
        }
        #endregion
        #region public bool AllVisible
        public bool AllVisible
        {
            // The getter is true if either attribute is true, so a project where only one was set
            // still reports true. The setter always writes both to the same value.
            get { return getAttributeCheck("preview_show_empty_article_areas") || getAttributeCheck("preview_show_inactive_articles"); }
            set
            {
                setAttributeCheck("preview_show_empty_article_areas", value);
                setAttributeCheck("preview_show_inactive_articles", value);
            }
        }
        #endregion

        #region private void setAttributeCheck(String name, Boolean check)
        private void setAttributeCheck(String name, Boolean check)
        {
            // Stores "true" or "false" in lower case for all output flavors, with dependency
            // checks turned off.
            _project.AttributeManager.SetGlobalAttribute(name, check.ToString(CultureInfo.InvariantCulture).ToLowerInvariant(), null, new StoreInformation(OutputFlavor.All) { MustCheckDependencies = false });
        }
        #endregion
        #region private Boolean getAttributeCheck(String name)
        private Boolean getAttributeCheck(String name)
        {
            // Returns false when there is no project or it is not loaded, without touching the
            // attribute manager. Otherwise it reads the attribute with an empty default and lets
            // ConvertHelper turn the stored text into a bool.
            return _project != null && _project.IsLoaded && ConvertHelper.ToBoolean(_project.AttributeManager.GetGlobalAttribute(name, "", true, true));
        }
        #endregion
    }
    #endregion
}
