using System;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration
{
    /// <summary>
    /// Specifies where an layout element is visible or not and with we behaviour.
    /// </summary>
    [Flags]
    public enum LayoutElementVisibility
    {
        /// <summary>
        /// Ok, its here only for the edge: in this case the <see cref="LayoutElement"/>
        /// is therefor only visible for layout template script binding.
        /// </summary>
        None = 0x0001,
        
        /// <summary>
        /// Sets the <see cref="LayoutElement"/> visible for template script binding and
        /// the simple designer.
        /// </summary>
        Simple = 0x0002,
        
        /// <summary>
        /// Sets the <see cref="LayoutElement"/> visible for template script binding and
        /// the fulleditor.
        /// </summary>
        Full = 0x0004,
        
        /// <summary>
        /// Makes the <see cref="LayoutElement"/> visible for the template script bindings
        /// and the GUI editing the layout itself (editor and designer).
        /// </summary>
        All = Simple | Full,
    }
}
