namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Accounting
{
    using Ralvenor.VoyagerLibrary.Tools.Text;

    /// <summary>
    /// Enthaelt alle Funktionen, um das Norvofenlogin zu pruefen.
    /// </summary>
    public static class NorvoFenOnlineModulesLoginController
    {
        /// <summary>
        /// Prueft die Datenstruktur. Eine Pruefung ueber den RalvenorOnlineModules-Server,
        /// ob etwas zu den Informationen passt, ist das nicht.
        /// Es ist also eher eine lokale Information, ob die Daten aussehen wie eine E-Mailadresse
        /// und ob auch ein Password vorhanden ist.
        /// </summary>
        /// <param name="loginInfo"> Die Logindaten. </param>
        /// <returns> True, wenn die Daten syntaktisch korrekt sind, sonst false. </returns>
        public static bool IsSyntacticallyCorrect(INorvoFenOnlineModulesLoginInfo loginInfo)
        {
            // Null checks come first because the chain short-circuits, so Trim is never called on
            // a null name or password. A name or password of only whitespace fails, for example "
            // ". The password is trimmed only for this test, and the name must be a valid e-mail
            // address after trimming.
            return loginInfo != null
                    && loginInfo.NorvoFenOnlineModulesUserName != null
                    && loginInfo.NorvoFenOnlineModulesPassword != null
                    && loginInfo.NorvoFenOnlineModulesUserName.Trim().Length > 0
                    && loginInfo.NorvoFenOnlineModulesUserName.Trim().IsValidEMailAddress()
                    && !string.IsNullOrEmpty(loginInfo.NorvoFenOnlineModulesPassword.Trim());
        }
    }
}
