/*
 * Ties an object to one WebUser given at construction; the internal constructor and private setter
 * keep that link fixed.
 */
#region using
using System.Data.Common;
using System.Timers;
using Ralvenor.VoyagerLibrary.Common;
#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement
    {
    public class WebUserSettings
        {

        internal WebUserSettings(WebUser user)
            {
            this.User = user;
            }

        public WebUser User
            {
            get;
            private set;
            }

        } // class
    } // ns
