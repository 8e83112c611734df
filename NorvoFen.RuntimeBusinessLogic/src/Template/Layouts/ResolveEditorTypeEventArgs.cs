/*
 * Carries one layout configuration item into the ResolveEditorType event that LayoutManager
 * raises; handlers may set the three Type properties, which stay null until set.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration;


namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
    public class ResolveEditorTypeEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor, so every handler sees the same item.
        /// </summary>
        private readonly LayoutConfigurationItem _layoutItem;

        public LayoutConfigurationItem LayoutItem { get { return _layoutItem; } }

        public Type EditorType { get; set; }

        public Type Type { get; set; }

        public Type TypeConverter { get; set; }


        #region ResolveEditorTypeEventArgs

        public ResolveEditorTypeEventArgs(LayoutConfigurationItem layoutItem)
        {
            _layoutItem = layoutItem;
        }

        #endregion
    }
}
