namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Accounting
{
    /// <summary>
    /// Hält die Informationen, die der Benutzer im Norvofen eingibt.
    /// </summary>
    public interface INorvoFenOnlineModulesLoginInfo
    {
        /// <summary>
        /// Gets den eingegebenen RalvenorUserName.
        /// </summary>
        string NorvoFenOnlineModulesUserName { get; }

        /// <summary>
        /// Gets das eingebene RalvenorPassword.
        /// </summary>
        string NorvoFenOnlineModulesPassword { get; }
    }
}
