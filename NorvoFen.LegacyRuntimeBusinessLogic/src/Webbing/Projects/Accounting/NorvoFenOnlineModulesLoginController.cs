/*
 * Accepts login info only if it is non-null, both values are non-null, the trimmed user name is a
 * non-empty valid e-mail address, and the trimmed password is non-empty.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Accounting
{
    /// <summary>
    /// Movable accounting controller
    /// </summary>
    public static class NorvoFenOnlineModulesLoginController
    {
        public static bool IsSyntacticallyCorrect(INorvoFenOnlineModulesLoginInfo loginInfo)
        {
            return loginInfo != null && loginInfo.NorvoFenOnlineModulesUserName != null &&
                   loginInfo.NorvoFenOnlineModulesPassword != null && loginInfo.NorvoFenOnlineModulesUserName.Trim().Length > 0 &&
                   Ralvenor.VoyagerLibrary.Tools.StringHelper.IsValidEMailAddress(loginInfo.NorvoFenOnlineModulesUserName.Trim()) && !String.IsNullOrEmpty(loginInfo.NorvoFenOnlineModulesPassword.Trim());
        }
    }
}
