/*
 * Swaps the static WebProject.TemporaryNonWidgetsWebProject for the lifetime of an instance. The
 * constructor saves the current value and installs the new one, and disposing or finalizing puts
 * the saved value back. Nested switchers restore correctly when the inner ones are disposed first.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects {
    public sealed class TemporaryNonWidgetsWebProjectSwitcher : IDisposable {
        private readonly WebProject _oldNonWidgetsWebProject;

        private bool _didDispose;

        public TemporaryNonWidgetsWebProjectSwitcher(WebProject newNonWidgetsWebProject) {
            _oldNonWidgetsWebProject = WebProject.TemporaryNonWidgetsWebProject;
            WebProject.TemporaryNonWidgetsWebProject = newNonWidgetsWebProject;
        }

        #region IDisposable Members

        void IDisposable.Dispose() {
            doDispose();
        }

        ~TemporaryNonWidgetsWebProjectSwitcher() {
            doDispose();
        }

        private void doDispose() {
            // The flag makes the restore happen once, so a finalizer run after Dispose does not
            // overwrite a value set since then.
            if (!_didDispose) {
                _didDispose = true;
                WebProject.TemporaryNonWidgetsWebProject = _oldNonWidgetsWebProject;
            }
        }
        #endregion
    }
}
