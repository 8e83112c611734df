/*
 * Holds a user name and password given at construction and exposes them through the login-info
 * interface, trimming each value on every read and passing null through unchanged.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using Ralvenor.VoyagerLibrary.Tools;


namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Accounting
{
    /// <summary>
    /// Used after an ad-hoc login.
    /// </summary>
    public class AdHocNorvoFenOnlineModulesLoginInfo : INorvoFenOnlineModulesLoginInfo
    {
        private readonly String _norvoFenOnlineModulesPassword;
        private readonly String _norvoFenOnlineModulesUserName;

        /// <summary>
        /// Values are stored exactly as passed; trimming happens only in the getters.
        /// </summary>
        public AdHocNorvoFenOnlineModulesLoginInfo(string userName, string password)
        {
            _norvoFenOnlineModulesUserName = userName;
		    _norvoFenOnlineModulesPassword = password;
        }

        #region INorvoFenOnlineModulesLoginInfo Members

        String INorvoFenOnlineModulesLoginInfo.NorvoFenOnlineModulesUserName
        {
            get
            {
                if (_norvoFenOnlineModulesUserName != null)
                {
                    return _norvoFenOnlineModulesUserName.Trim();
                }
                return null;
            }
        }

        String INorvoFenOnlineModulesLoginInfo.NorvoFenOnlineModulesPassword
        {
            get
            {
                if (_norvoFenOnlineModulesPassword != null)
                {
                    // A password consisting only of spaces comes back as an empty string, not
                    // null.
                    return _norvoFenOnlineModulesPassword.Trim();
                }
                return null;
            }
        }
		#endregion
	}
}
