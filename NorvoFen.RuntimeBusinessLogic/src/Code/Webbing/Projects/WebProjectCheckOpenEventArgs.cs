using System;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects
{
    /// <summary>
    /// Defines data of the verify web project open event.
    /// </summary>
    public class WebProjectCheckOpenEventArgs : EventArgs
    {
        #region Private Fields
        private readonly bool _alert = false;
        private readonly bool _select = false;
        /// <summary>
        /// Starts false, so a check that never sets it counts as failed.
        /// </summary>
        private bool _success = false;
        #endregion

        #region Constructor
        /// <summary>
        /// Create a new instance of <see cref="WebProjectCheckOpenEventArgs" /> class.
        /// </summary>
        /// <param name="alert">Show message box when there are any problems.</param>
        /// <param name="select">Select problematic item.</param>
        public WebProjectCheckOpenEventArgs(bool alert, bool select)
        {
            this._alert = alert;
            this._select = select;
        }
        #endregion
        
        #region Alert
        /// <summary>
        /// gets whether the method should show messages boxes to the user or not.
        /// </summary>
        public bool Alert
        {
            get { return this._alert; }
        }
        #endregion

        #region Select
        /// <summary>
        /// Gets whether the method should do selection e.g. if the method fails for a style
        /// the style should be selected and switch to a tab that contains problematic settings.
        /// </summary>
        public bool Select
        {
            get { return this._select; }
        }
        #endregion

        #region Success
        /// <summary>
        /// Gets or sets the value whether the check for an open web project was successful.
        /// </summary>
        public bool Success
        {
            get { return this._success; }
            set { this._success = value; }
        }
        #endregion
    }
}
