// Stand-in for the maker's Ralvenor.VoyagerLibrary: gives the focus back to the control that had it, when disposed.
namespace Ralvenor.VoyagerLibrary.WinForms.CommonControls
{
    using System;
    using System.Windows.Forms;

    public sealed class FocusPreserver : IDisposable
    {
        private readonly Control _focused;

        /// <summary>Remembers the focused control of the form that holds the given control.</summary>
        public FocusPreserver(Control control)
        {
            var container = (Control)control?.FindForm() ?? control;
            _focused = container == null ? null : focusedIn(container);
        }

        private static Control focusedIn(Control container)
        {
            var active = (container as ContainerControl)?.ActiveControl;
            while (active is ContainerControl inner && inner.ActiveControl != null) active = inner.ActiveControl;
            return active ?? (container.Focused ? container : null);
        }

        public void Dispose()
        {
            if (_focused != null && !_focused.IsDisposed && _focused.CanFocus && !_focused.Focused) _focused.Focus();
        }
    }
}
